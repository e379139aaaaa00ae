/*
 * Runs the name-editing screen for a party member as a state machine keyed on app.selGrp. State 0
 * picks the character from a party list, 1 is the on-screen keypad or its symbol page, 2 and 3 are
 * yes/no dialogs for finishing or leaving, and 4 is a popup shown when no more characters fit.
 * name_input_ctrl reads key and touch triggers and edits app.input_name, an array of character
 * codes where -1 marks an empty slot and any code of 67 or more takes two slots, the second held
 * at -1. name_input_draw renders the same fields and registers touch areas through sys_key_req in
 * the same row and column order the control code uses for app.itemIdx. get_input_info classifies a
 * code and finds its keypad button so repeated presses can cycle one key's characters, and on
 * finishing the codes become text through name_str_tbl before name_data_set stores them.
 */
using UnityEngine;
using System;
using System.IO.Compression;
using System.Text;

public partial class gameSystem
{
    // ここからが、パーソナルデータ名入力
    private void name_input_ctrl(GameLib app, int input_mode)
    {
        // Each call handles one step of input for the state in app.selGrp and counts the genCnt
        // timer down by one; all drawing is left to name_input_draw, which reads the same fields.
        // input_mode 0 is the rename screen with its leave dialog and saving, while any other
        // input_mode closes the screen directly through bcombo_name_end when SOFT1 is pressed on
        // the keypad.
        int moji_idx, moji_in;
        // dakuten_alter_flg starts every call at 0 and is reused: touch handling sets it so a
        // touched cell acts like a select press, and inside the character-key code it is cleared
        // and then set again to mark a press that has no character or no room left.
        int dakuten_alter_flg = 0;
        int i, j, num, idx, info1, info2, info3, btn_max, moji_idx_len;

        // moji_idx_len is the number of name slots the editor may fill: 10 for input_mode 0,
        // otherwise KEY_DIR_4. Every capacity check and the text built on confirmation use it,
        // while loading a stored name always reads ten slots.
        moji_idx_len = 10;
        if (input_mode == 0)
        {
            app.cptDrw |= 0x00010000;	// 自分が操作するシステムだけなら、フリップ同期まで待つ
        }
        else
        {
            moji_idx_len = KEY_DIR_4;
        }

        // Character list: party_sort_ctrl moves the list cursor and returns -1 until a member is
        // chosen, after which app.show_chr indexes app.shop_item_list to give that member's
        // number. SOFT1 is checked first, so it wins over a choice made in the same call.
        if (app.selGrp == 0)
        {
            // タッチパネル処理
            num = party_sort_ctrl(app, app.shop_item_list, app.mnuMax, 8, 2, ref app.menu_idx_start, ref app.show_chr, 0);
            // キー処理
            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
            {
                // SOFT1 in the list leaves the screen without editing. The same four assignments
                // (scr_hensu entries 276 and 277, not_flip_cnt and key_spr_not_draw) appear at
                // every point where this screen closes.
                snd_req_sub(app, KEY_DIR_1, 1);
                app.scr_hensu[276 /*HENSU_MAP_IN_KAISOU*/] = 1;
                app.scr_hensu[277 /*HENSU_FLG_BACK_CITY*/] = 0;
                app.not_flip_cnt = 1;
                shared_data.key_spr_not_draw = 0;
            }
            else if (num != -1)
            {
                // 次ページへ（キャラ選択）
                app.selGrp = 1;
                // Entering the keypad puts the cursor on cell 0 and sets itemIdxSta to 0.
                // name_input_draw numbers the character-key labels from itemIdxSta while this
                // method computes button numbers without it, so the labels and the buttons line up
                // only while it stays 0.
                app.selEqu = 0;
                app.itemIdx = 0;
                app.itemIdxSta = 0;
                // Each character's record in app.scr_hensu starts at 4001 plus 130 per character
                // number, and its first ten entries hold the stored name codes; for character 2
                // that is entries 4261 to 4270. name_input_draw uses the same base to choose the
                // portrait.
                idx = 4001 + app.shop_item_list[app.show_chr] * 130; // PAR_TOTAL_MAX;					
                app.name_input_idx = 0;
                for (i = 0; i < 10; i++)
                {
                    app.input_name[i] = app.scr_hensu[idx + i];
                    // name_input_idx ends at the first free slot after the stored name. A slot
                    // counts when it holds a code, or when the slot before it holds a code of 67
                    // or more, because that padding slot belongs to the two-slot character.
                    // Example: codes 5, 70, -1, -1 give 3, since slot 2 counts as padding for 70
                    // and slot 3 does not.
                    if ((i > 0 && app.input_name[i - 1] >= 67) || app.input_name[i] != -1)
                    {
                        app.name_input_idx++;
                    }
                }
                // japan selects the starting keypad table: mode 3 in the Japanese layout, mode 0
                // otherwise. Modes 0 to 2 are chosen with the left column buttons and modes 3 to 5
                // with the right column.
                if (japan == true)
                {
                    // 漢字入力が先頭のページの方がいいかしらねぇん、
                    // じゃけど、カーソルが合っているなら合わしときますか」
                    app.name_input_mode = 3;
                }
                else
                {
                    app.name_input_mode = 0;
                }
                app.name_input_end_chk = 1;	// 大した意味はないのだが、これがあると操作感がよくなる
                // selOpt and menu_idx_start are reused on the keypad pages, where menu_idx_start
                // holds the previous keypad mode while the symbol page is open. The list's own
                // values are parked in selOdr and selMnu and put back when the leave dialog
                // returns to the list.
                app.selOdr = app.selOpt;
                app.selMnu = app.menu_idx_start;
            }
        }
        else if (app.selGrp == 1)
        {

            // 汎用キー入力処理（四方向ブロック）
            // タッチパネル処理
            // 自動キー入力処理なら、無視する。
            if ((app.joyCnt & 1225L) == 0 &&
                app.selOptSta == 0 && (app.joyTrg & 549755797504L) != 0)
            {
                // Touch on a keypad cell is taken only on the keypad page and only while none of
                // the keys in mask 1225 are held. Touching a new cell moves the cursor, with the
                // move sound when touch_mode is 0. Touching the cell already under the cursor, or
                // any cell when touch_mode is not 0, sets dakuten_alter_flg so the cell is entered
                // in this same call as if select were pressed.
                num = get_sc_key_idx(app.joyTrg & 549755797504L);
                if (num != app.itemIdx)
                {
                    app.itemIdx = (sbyte)num;
                    if (touch_mode == 0)
                    {
                        snd_req_sub(app, KEY_DIR_SC_DN, 1);
                    }
                    else
                    {
                        dakuten_alter_flg = 1;
                    }
                }
                else
                {
                    //この形だと、対象のタッチがあったときに、タッチパネルの場合、
                    //「とりけし」などが上下ではなくスライドのみで実施できるのを防げる
                    dakuten_alter_flg = 1;
                }
            }

            // 同じ文字の再選択
            idx = 0;
            // Pending character timer: a freshly entered character stays at name_input_idx while
            // genCnt counts down, so pressing the same key again replaces it with that key's next
            // character. When the count reaches 0 the character is committed by moving the index
            // past it, by two slots for a code of 67 or more, unless the index is already at
            // moji_idx_len.
            if (app.genCnt > 0)
            {
                app.genCnt--;
                if (app.genCnt == 0)
                {
                    // name_input_cnt restarts so the next press of any key begins with that key's
                    // first character.
                    app.name_input_cnt = 0;
                    moji_idx = app.input_name[app.name_input_idx];
                    if (app.name_input_idx < moji_idx_len) //!!
                    {
                        app.name_input_idx++;
                        if (moji_idx >= 67)
                        {
                            app.name_input_idx++;
                        }
                    }
                    // Committing a character on the keypad page enables the finish button;
                    // name_input_draw greys that button while name_input_end_chk is 0.
                    if (app.selOptSta == 0 && app.name_input_idx > 0)
                    {
                        app.name_input_end_chk = 1;
                    }
                    // idx 1 records that this call committed a character, and all other input is
                    // skipped until the next call.
                    idx = 1;
                }
            }

            if (idx == 0)
            {
                // SOFT1 on the keypad page opens the leave dialog (selGrp 3) in input_mode 0, or
                // in other modes closes the screen through bcombo_name_end. On the symbol page it
                // returns to the keypad instead, restoring the cursor from menu_csr and the keypad
                // mode from menu_idx_start, both saved when the symbol page was opened.
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    // 操作終了
                    if (input_mode == 0)
                    {
                        snd_req_sub(app, KEY_DIR_1, 1);
                    }
                    if (app.selOptSta == 0)
                    {
                        if (input_mode == 0)
                        {
                            app.selGrp = 3; // 終了選択
                            app.selAsk = 1;
                        }
                        else
                        {
                            app.not_flip_cnt = 1;
                            app.bcombo_name_end = 1; // パーソナルデータ生成画面から抜ける！
                        }
                    }
                    else
                    {
                        app.genFlg = 0;
                        app.selOptSta = 0;
                        app.itemIdx = app.menu_csr;
                        app.itemIdxSta = 0;
                        app.name_input_mode = (short)app.menu_idx_start;
                        if (app.name_input_idx > 0)
                        {
                            // キャラクター選択画面に移行した場合は、抜けると終了になる
                            app.name_input_end_chk = 1;
                        }
                    }
                }
                else if (app.genFlg != 0 && (app.joyCnt & DEF_KEY_MOVE) != 0)
                {
                    // 上下キー入力
                    if (app.genFlg == 1)
                    {
                        // 右側のボタン
                        if ((app.joyCnt & 0x80) != 0)
                        {
                            // genFlg 1 means the cursor is on the single button in the left column
                            // of the symbol page (selUse 3); genFlg 0 means it is in the symbol
                            // grid. Bit 0x80 moves it to the bottom right button (selUse 2, genFlg
                            // 2), and bit 0x40 returns it to grid cell 9, the first cell of row 3
                            // in a grid three wide.
                            app.selUse = 2;
                            app.genFlg = 2;
                            snd_req_sub(app, KEY_DIR_SC_DN, 1); //カーソル移動
                        }
                        else if ((app.joyCnt & 0x40) != 0)
                        {
                            // 「おわる」で終了
                            app.itemIdx = 9;
                            app.genFlg = 0;
                            snd_req_sub(app, KEY_DIR_SC_DN, 1); //カーソル移動
                        }
                    }
                    else
                    {
                        // 左側のボタン
                        if ((app.joyCnt & 0x01) != 0)
                        {
                            // genFlg 2 means the cursor is in the right column, where selUse 0, 1
                            // and 2 are the buttons on rows 1 to 3. Bits 0x01 and 0x08 step selUse
                            // down or up and wrap around within 0 to 2.
                            app.selUse--;
                            if (app.selUse < 0)
                            {
                                app.selUse = 2;
                            }
                        }
                        else if ((app.joyCnt & 0x08) != 0)
                        {
                            app.selUse++;
                            if (app.selUse >= 3)
                            {
                                app.selUse = 0;
                            }
                        }
                        else if ((app.joyCnt & 0x80) != 0)
                        {
                            // Bit 0x80 enters the grid at its last column on the same row: 3 *
                            // (selUse + 2) - 1 gives 5, 8 or 11 for selUse 0, 1 or 2, which are
                            // rows 1, 2 and 3 of the three-wide grid.
                            app.itemIdx = 3 * (app.selUse + 2) - 1;
                            app.genFlg = 0;
                        }
                        else if (app.selUse == 2)
                        {
                            // Any other move from the bottom right button wraps to the left column
                            // button, selUse 3.
                            app.selUse = 3;
                            app.genFlg = 1;
                        }
                        else
                        {
                            // From the top two buttons any other move enters the grid at column 0
                            // of row selUse + 1, so selUse 0 gives itemIdx 3 and selUse 1 gives 6.
                            app.itemIdx = 3 * (app.selUse + 1);
                            app.genFlg = 0;
                        }
                        snd_req_sub(app, KEY_DIR_SC_DN, 1); //カーソル移動
                    }
                }
                else if (app.selOptSta == 0)
                {
                    // 四方向ブロック
                    if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || dakuten_alter_flg != 0)
                    {
                        // 文章を入力する、
                        moji_idx = app.itemIdx % 5;
                        // On the keypad page itemIdx is row * 5 + column in a 5 by 5 grid. Column
                        // 0 holds the mode buttons on rows 0 to 2 and delete on row 3; column 4
                        // holds modes 3 to 5 and the finish button; columns 1 to 3 are character
                        // keys.
                        if (moji_idx == 0)
                        {
                            idx = app.itemIdx / 5;
                            if (idx < 3)
                            {
                                // ひらがな漢字
                                app.name_input_mode = (short)idx;
                                snd_req_sub(app, 14, 1);	// SDS_SE_BTN_OK 1
                                app.name_input_on_flg = 1;
                            }
                            else if (idx == 3 && app.name_input_idx > 0)
                            {
                                // Delete: with no pending character it removes the last committed
                                // one, stepping back once more over a code of 67 or more so both
                                // of its slots are cleared. Example: codes 5, 70, -1 with index 3
                                // become 5, -1, -1 with index 1. With a character pending it only
                                // stops the timer and clears that slot, leaving the index in
                                // place. Nothing happens while name_input_idx is 0.
                                if (app.genCnt == 0)
                                {
                                    app.name_input_idx--;
                                    app.input_name[app.name_input_idx] = -1;
                                    if ((app.name_input_idx > 0 && app.input_name[app.name_input_idx - 1] >= 67))
                                    {
                                        app.name_input_idx--;
                                        app.input_name[app.name_input_idx] = -1;
                                    }
                                }
                                else
                                {
                                    app.genCnt = 0;	// 待ち処理キャンセル
                                    app.input_name[app.name_input_idx] = -1;
                                }
                                if (app.name_input_idx == 0)
                                {
                                    // An emptied name disables the finish button again.
                                    app.name_input_end_chk = 0;
                                }
                                snd_req_sub(app, 14, 1);	// SDS_SE_SIZ_OK
                                app.name_input_on_flg = 1;
                            }
                        }
                        else if (moji_idx == 4)
                        {
                            idx = app.itemIdx / 5;
                            if (idx < 3)
                            {
                                // Right column rows 0 to 2 select modes 3 to 5, with i keeping the
                                // mode that was active before. Row 2 (mode 5) also opens the
                                // symbol page: selOptSta becomes 1, the keypad cursor is kept in
                                // menu_csr, the previous mode in menu_idx_start, and the grid
                                // cursor, selOpt and the finish flag are reset.
                                i = app.name_input_mode;
                                app.name_input_mode = (short)(idx + 3);
                                snd_req_sub(app, 14, 1);	// SDS_SE_BTN_OK 1
                                app.name_input_on_flg = 1;
                                if (idx == 2)
                                {
                                    app.selOptSta = 1;
                                    app.menu_csr = app.itemIdx;
                                    app.itemIdx = 0;
                                    app.selOpt = 0;
                                    app.menu_idx_start = i;
                                    app.name_input_on_flg = 0;
                                    app.name_input_end_chk = 0;
                                }
                            }
                            else if (app.name_input_end_chk != 0)
                            {
                                // The finish button opens the confirm dialog (selGrp 2) only after
                                // name_input_end_chk has been set, which happens on entering the
                                // keypad, on committing a character, or on returning from a popup
                                // or dialog with a non-empty name.
                                snd_req_sub(app, 14, 1);	// SDS_SE_BTN_OK 1
                                app.selGrp = 2;
                                app.selAsk = 1;
                            }
                        }
                        else
                        {
                            // Character keys: idx becomes the button number, counting three per
                            // row from column 1. Example: itemIdx 13 is row 2, column 3, so
                            // moji_idx is 2 and idx = 2 * 3 + 2 = 8.
                            idx = app.itemIdx / 5;
                            moji_idx = app.itemIdx % 5 - 1;

                            idx = idx * 3 + moji_idx;
                            btn_max = name_input_btn_tbl[app.name_input_mode].Length;

                            // The select meaning of dakuten_alter_flg ends here; from this point
                            // it marks a press that cannot be entered.
                            dakuten_alter_flg = 0;
                            // A button is unusable when idx is past the end of the mode's table,
                            // when in mode 2 its first entry is -1, or in mode 5 when idx reaches
                            // KEY_DIR_1; such a press changes nothing and opens no popup.
                            if (
                                    // btn_tbl[][idx]には、要素数に限界値を持っていないので、ケアを追加
                                    (app.name_input_mode == 0 && idx >= btn_max) ||
                                    (app.name_input_mode == 1 && idx >= btn_max) ||
                                    (app.name_input_mode == 2 && (idx >= btn_max || name_input_btn_tbl[app.name_input_mode][idx][0] == -1)) ||
                                    ((app.name_input_mode >= 3 && app.name_input_mode < 5 && idx >= btn_max)) ||
                                    (app.name_input_mode == 5 && idx >= KEY_DIR_1)
                                     )
                            {
                                dakuten_alter_flg = 1;
                            }

                            // Room check: modes 0 to 2 need name_input_idx below moji_idx_len,
                            // modes 3 to 5 need one slot more. Without room the beep popup opens.
                            if (dakuten_alter_flg == 0)
                            {
                                // 出力できない場合は、何も動かない
                                if (((app.name_input_mode < 3 && app.name_input_idx < moji_idx_len)) ||
                                    ((app.name_input_mode >= 3 && app.name_input_idx + 1 < moji_idx_len)))
                                {
                                    // btn_max now holds how many characters this key cycles
                                    // through.
                                    btn_max = name_input_btn_tbl[app.name_input_mode][idx].Length;
                                    info1 = info2 = -1; //0:非表示文字、直前の文字にくっつける 1:漢字 2:文字符号
                                    // moji_in is whatever sits in the cursor slot: the pending
                                    // character while genCnt is running, or -1 for an empty slot.
                                    moji_in = app.input_name[app.name_input_idx]; // 前の入力
                                    if (moji_in != -1)
                                    {
                                        // get_input_info gives the pending code's type in info1
                                        // and its button number in info2, so the code below can
                                        // tell whether this press is on the same key as the
                                        // pending character.
                                        info1 = get_input_info(app, moji_in, out info2);
                                    }
                                    if (moji_in == -1)
                                    {
                                        // Empty slot: the key's first character goes here, unless
                                        // it is a code of 67 or more whose padding slot would fall
                                        // at or past moji_idx_len.
                                        app.name_input_cnt = 0;
                                        if ((app.name_input_mode < 3 &&
                                        name_input_btn_tbl[app.name_input_mode][idx][app.name_input_cnt] >= 67) &&
                                        (app.name_input_idx + 1 >= moji_idx_len))
                                        {
                                            dakuten_alter_flg = 1;
                                        }
                                    }
                                    else
                                    {

                                        // name_input_cnt may be left over from a longer key, so it
                                        // wraps to 0 before it indexes this key's characters.
                                        if (app.name_input_cnt >= btn_max)
                                        {
                                            app.name_input_cnt = 0;
                                        }
                                        num = get_input_info(app, name_input_btn_tbl[app.name_input_mode][idx][app.name_input_cnt],
                                                                    out info3);
                                        // Same key again: when the key's current character has the
                                        // same type and button as the pending one, the pending
                                        // character is replaced by the key's next one, wrapping
                                        // after the last. Types 2 and 5 are excluded because
                                        // get_input_info gives them no button. Example: four
                                        // presses on a three-character key show its first, second,
                                        // third and then first character.
                                        if (num != 2 && num != 5 && info1 == num && info3 == info2)
                                        {
                                            app.name_input_cnt++;
                                            if (app.name_input_cnt >= btn_max)
                                            {
                                                app.name_input_cnt = 0;
                                            }
                                        }
                                        else
                                        {
                                            // 一文字目
                                            app.name_input_cnt = 0;
                                            // Different key: the pending character is committed by
                                            // moving past it, two slots for a code of 67 or more,
                                            // and the new key starts at its first character. If
                                            // that position, or the padding slot of a two-slot
                                            // character, would reach moji_idx_len, the press fails
                                            // and name_input_idx stays put. Example with length
                                            // 10: a pending one-slot code at 8 gives 9, which fits
                                            // a one-slot character but not a two-slot one.
                                            btn_max = app.name_input_idx;
                                            if (btn_max < moji_idx_len)
                                            {
                                                btn_max++;
                                                if (moji_in >= 67)
                                                {
                                                    btn_max++;
                                                }
                                            }
                                            if (btn_max >= moji_idx_len ||
                                                (name_input_btn_tbl[app.name_input_mode][idx][app.name_input_cnt] >= 67 &&
                                                (btn_max + 1 >= moji_idx_len)))
                                            {
                                                dakuten_alter_flg = 1;
                                            }
                                            else
                                            {
                                                app.name_input_idx = (short)btn_max;
                                            }

                                        }
                                    }

                                    if (dakuten_alter_flg == 0)
                                    {
                                        // The chosen character is written at name_input_idx, and a
                                        // code of 67 or more also clears the next slot as its
                                        // padding. genCnt restarts, so every accepted press opens
                                        // a new pending window.
                                        app.input_name[app.name_input_idx] = name_input_btn_tbl[app.name_input_mode][idx][app.name_input_cnt];
                                        if (app.input_name[app.name_input_idx] >= 67) {
                                            app.input_name[app.name_input_idx + 1] = -1;
                                        }
                                        snd_req_sub(app, 14, 1);	// SDS_SE_BTN_OK 1
                                        app.genCnt = KEY_DIR_6;
                                        app.name_input_on_flg = 1;
                                    }
                                    else
                                    {
                                        // A rejected press switches to selGrp 4, the popup that
                                        // tells the player no more characters fit.
                                        snd_req_sub(app, 14, 1);	// SDS_SE_BTN_BACK 1
                                        app.selGrp = 4;	// ビープ表示
                                    }
                                }
                                else
                                {
                                    snd_req_sub(app, 14, 1);	// SDS_SE_BTN_BACK 1
                                    app.selGrp = 4;	// ビープ表示
                                }
                            }
                        }
                    }
                    else
                    {
                        // カーソル移動左右
                        idx = app.itemIdx;
                        // Outside Japan only row 3 of column 4 is drawn, so with the cursor in
                        // column 4 a move carrying bit 0x01 or 0x08 is dropped entirely.
                        if (japan == false && idx % 5 == 4 && (app.joyCnt & 0x09) != 0)
                        {
                            // 海外は下二行だけど、入力を受け付けないように、
                            // さらに上に二行目を追加したから、その対応ね。
                        }
                        else
                        {
                            // item_csr_ctrl moves itemIdx in the five-column grid first; i and j
                            // keep the cell from before the move, and the checks below correct the
                            // result.
                            item_csr_ctrl(app, 5, KEY_DIR_11, 5);
                            i = idx / 5; //縦（タテ）
                            j = idx % 5; //横（ヨコ）
                            if (japan == true)
                            {
                                // Column 0 has no cell on row 4: a 0x01 move that lands there is
                                // pulled back to row 3, and a 0x08 move that lands there goes to
                                // cell 0. In the Japanese layout column 4 behaves the same way,
                                // wrapping to cell 4.
                                if (j == 0)
                                {
                                    if ((app.joyCnt & 0x01) != 0 && app.itemIdx / 5 == 4)
                                    {
                                        app.itemIdx -= 5;
                                    }
                                    else if ((app.joyCnt & 0x08) != 0 && app.itemIdx / 5 == 4)
                                    {
                                        app.itemIdx = 0;
                                    }
                                }
                                else if (j == 4)
                                {
                                    if ((app.joyCnt & 0x01) != 0 && app.itemIdx / 5 == 4)
                                    {
                                        app.itemIdx -= 5;
                                    }
                                    else if ((app.joyCnt & 0x08) != 0 && app.itemIdx / 5 == 4)
                                    {
                                        app.itemIdx = 4;
                                    }
                                }
                                else if (i == 4)
                                {
                                    // 半角空白はデリートへ、あっちをむいてぇ〜〜
                                    if ((app.joyCnt & 0x80) != 0 && app.itemIdx % 5 == 0)
                                    {
                                        // Row 4 uses only columns 1 to 3: a 0x80 move that lands
                                        // on column 0 goes to column 3, and a 0x40 move that lands
                                        // on column 4 goes to column 1, so the cursor wraps within
                                        // the row. Example: from cell 21 a 0x80 move lands on 20
                                        // and becomes 23.
                                        app.itemIdx = app.itemIdx / 5 * 5 + 3;
                                    }
                                    else if ((app.joyCnt & 0x40) != 0 && app.itemIdx % 5 == 4)
                                    {
                                        app.itemIdx = app.itemIdx / 5 * 5 + 1;
                                    }
                                }
                            }
                            else
                            {
                                // 空白が削除スペースにあるから、あっちから挿入
                                if (j == 0)
                                {
                                    // 「日本語」を入れたからYだけのカーソルとなって左となっちゃったから、左右動かないよう修正
                                    if ((app.joyCnt & 0x01) != 0 && app.itemIdx / 5 == 4)
                                    {
                                        app.itemIdx -= 5;
                                    }
                                    else if ((app.joyCnt & 0x08) != 0 && app.itemIdx / 5 == 4)
                                    {
                                        app.itemIdx = 0;
                                    }
                                }
                                else if (i == 4)
                                {
                                    // 半角空白はデリートへ、あっちをむいてぇ〜〜
                                    if ((app.joyCnt & 0x80) != 0 && app.itemIdx % 5 == 0)
                                    {
                                        app.itemIdx = app.itemIdx / 5 * 5 + 3;
                                    }
                                    else if ((app.joyCnt & 0x40) != 0 && app.itemIdx % 5 == 4)
                                    {
                                        app.itemIdx = app.itemIdx / 5 * 5 + 1;
                                    }
                                }
                                else if ((app.joyCnt & 0x80) != 0 && app.itemIdx % 5 == 4)
                                {
                                    // In the other layout a horizontal move onto column 4 from
                                    // rows 0 to 3 always goes to cell KEY_DIR_5, while row 4 wraps
                                    // to column 1 as above.
                                    app.itemIdx = KEY_DIR_5; // x
                                }
                                else if ((app.joyCnt & 0x40) != 0 && app.itemIdx % 5 == 4)
                                {
                                    if (app.itemIdx / 5 == 4)
                                    {
                                        app.itemIdx = app.itemIdx / 5 * 5 + 1;
                                    }
                                    else
                                    {
                                        app.itemIdx = KEY_DIR_5;// x
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // システムボタン
                    // ボタン系キーか、それとも、詳細キー処理
                    if ((app.joyCnt & 1225L) == 0)
                    {
                        // キャンセルを押したときは飛ばす
                        if ((app.joyTrg & 245760L) != 0)
                        {
                            // Touch on a system button: the touched button becomes selUse,
                            // dakuten_alter_flg makes it act at once, and genFlg becomes 1 when
                            // _KEY_DIR_3 is held in joyCnt, otherwise 2. The select code below
                            // treats any nonzero genFlg as a button press.
                            app.selUse = get_sc_key_idx(app.joyTrg & 245760L);
                            dakuten_alter_flg = 1;
                            if ((app.joyCnt & _KEY_DIR_3) != 0)
                            {
                                app.genFlg = 1;	// <>
                            }
                            else
                            {
                                app.genFlg = 2; // 左右
                            }
                        }
                        else if ((app.joyTrg & 8589672448L) != 0)
                        {
                            // Touch on the symbol grid: subtracting 4 follows the numbering in
                            // name_input_draw, where the four system buttons take touch numbers 14
                            // to 17 and the grid starts at 18.
                            app.itemIdx = get_sc_key_idx(app.joyTrg & 8589672448L) - 4;
                            app.genFlg = 0;
                            dakuten_alter_flg = 1;
                        }
                    }
                    if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || dakuten_alter_flg != 0)
                    {
                        if (app.genFlg == 0)
                        {
                            // Symbol entries always clear the following slot, so two free slots
                            // are needed. For example, with a length of 10, entry stops at cursor
                            // 9.
                            // A character still pending is passed over, as on the keypad.
                            btn_max = app.name_input_idx;
                            if (app.genCnt > 0)
                            {
                                btn_max += app.input_name[btn_max] >= 67 ? 2 : 1;
                            }
                            if (btn_max + 1 < moji_idx_len) //!!
                            {
                                // The symbol index is the page start selSys plus the grid cell,
                                // read from table name_input_mode + selOpt, the same sum
                                // name_input_draw uses for the labels. An index past the end of
                                // the table enters nothing and opens no popup.
                                idx = app.selSys + app.itemIdx;
                                app.name_input_cnt = 0;
                                if (idx < (name_input_btn_tbl[app.name_input_mode + app.selOpt].Length))
                                {
                                    // Jumping name_input_idx to btn_max is what commits a pending
                                    // character here; genCnt restarts, so the symbol becomes the
                                    // new pending character.
                                    app.name_input_idx = (short)btn_max;
                                    app.input_name[app.name_input_idx] = name_input_btn_tbl[app.name_input_mode + app.selOpt][idx][app.name_input_cnt];
                                    app.input_name[app.name_input_idx + 1] = -1;
                                    snd_req_sub(app, 14, 1);	// SDS_SE_BTN_OK 1
                                    app.genCnt = KEY_DIR_6;
                                    app.name_input_on_flg = 1;

                                }
                            }
                            else
                            {
                                snd_req_sub(app, 14, 1);	// SDS_SE_BTN_BACK 1
                                app.selGrp = 4;	// ビープ表示
                            }
                            app.genFlg = 0;
                        }
                        else
                        {
                            // <>
                            snd_req_sub(app, 14, 1);	// SDS_SE_BTN_OK 1
                            // selUse 0 and 1 page the symbol grid back or forward by KEY_DIR_1,
                            // wrapping from below 0 to KEY_DIR_16 and from KEY_DIR_31 or more to
                            // 0.
                            if (app.selUse == 0)
                            {
                                app.selSys -= KEY_DIR_1;
                                if (app.selSys < 0)
                                {
                                    app.selSys = KEY_DIR_16;
                                }
                                app.name_input_on_flg = 1;
                            }
                            else if (app.selUse == 1)
                            {
                                app.selSys += KEY_DIR_1;
                                if (app.selSys >= KEY_DIR_31)
                                {
                                    app.selSys = 0;
                                }
                                app.name_input_on_flg = 1;
                            }
                            else if (app.selUse == 2)
                            {
                                // 文字変キー
                                app.genFlg = 0;
                                // selUse 2 returns to the keypad the way SOFT1 does, and also
                                // resets the page start selSys to 0.
                                app.selOptSta = 0;
                                app.itemIdx = app.menu_csr;
                                app.selSys = 0;
                                app.name_input_mode = (short)app.menu_idx_start;
                                if (app.name_input_idx > 0)
                                {
                                    app.name_input_end_chk = 1;
                                }
                            }
                            else
                            {
                                // デリート系
                                if (app.name_input_idx > 0)
                                {
                                    // selUse 3 deletes by the same rule as the keypad's delete
                                    // button: a pending character is cleared in place, a committed
                                    // one is removed together with the padding of a two-slot code.
                                    if (app.genCnt == 0)
                                    {
                                        app.name_input_idx--;
                                        app.input_name[app.name_input_idx] = -1;
                                        if ((app.name_input_idx > 0 && app.input_name[app.name_input_idx - 1] >= 67))
                                        {
                                            app.name_input_idx--;
                                            app.input_name[app.name_input_idx] = -1;
                                        }
                                    }
                                    else
                                    {
                                        app.genCnt = 0;	// 待ち処理キャンセル
                                        app.input_name[app.name_input_idx] = -1;
                                    }
                                    app.name_input_on_flg = 1;
                                }
                            }
                        }
                    }
                    else
                    {
                        // カーソル移動
                        idx = app.itemIdx;
                        // In the symbol grid item_csr_ctrl moves within three columns; a 0x80 move
                        // from column 0 or a 0x40 move from column 2 instead leaves the grid for a
                        // button, chosen from the row the cursor was on.
                        item_csr_ctrl(app, 5, KEY_DIR_1, 3);
                        if (((app.joyCnt & 0x80) != 0 && idx % 3 == 0) ||
                             ((app.joyCnt & 0x40) != 0 && idx % 3 == 2))
                        {
                            if (idx % 3 == 0)
                            {
                                // From column 0 the only button to the left is selUse 3.
                                app.genFlg = 1; // <>
                                app.selUse = 3;
                            }
                            else
                            {
                                app.genFlg = 2; // 左右
                                // From column 2 the right button is picked by row: rows 0 and 1
                                // give selUse 0, row 2 gives 1, rows 3 and 4 give 2. Example:
                                // itemIdx 8 is row 2, so selUse becomes 1.
                                if ((idx / 3) < 2)
                                {
                                    app.selUse = 0;
                                }
                                else if ((idx / 3) >= 3)
                                {
                                    app.selUse = 2;
                                }
                                else
                                {
                                    app.selUse = 1;
                                }
                            }
                        }
                    }
                }
            }
        }
        else if (app.selGrp == 4)
        {
            // The popup closes on any trigger in mask 17664 and returns to the keypad; a non-empty
            // name keeps finishing enabled.
            if ((app.joyTrg & 17664L) != 0)
            {
                snd_req_sub(app, 14, 1);	// SDS_SE_BTN_BACK 1
                app.selGrp = 1;
                if (app.name_input_idx > 0)
                {
                    // ビープ表示で抜けると、終了になるようにする
                    app.name_input_end_chk = 1;
                }
            }
        }
        else
        {
            // 終了選択
            if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 49152L) != 0)
            {
                // selGrp 2 (finish) and 3 (leave) share this yes/no handling. Touching an answer
                // other than the selected one moves selAsk; touching the selected one, or any
                // answer when touch_mode is not 0, confirms it through dakuten_alter_flg.
                num = get_sc_key_idx(app.joyTrg & 49152L);
                if (num != app.selAsk)
                {
                    app.selAsk = (sbyte)num;
                    if (touch_mode == 0)
                    {
                        snd_req_sub(app, KEY_DIR_SC_DN, 1);
                    }
                    else
                    {
                        dakuten_alter_flg = 1;
                    }
                }
                else
                {
                    dakuten_alter_flg = 1;
                }
            }
            if ((app.joyTrg & (_KEY_DIR_SELECT | _KEY_DIR_SOFT1)) != 0 || dakuten_alter_flg != 0)
            {
                snd_req_sub(app, 14, 1);	// SDS_SE_BTN_BACK 1
                // Only selAsk 1 with select or touch acts on the dialog; SOFT1 also enters this
                // block but always goes to the cancel branch.
                if ((app.joyTrg & _KEY_DIR_SOFT1) == 0 && app.selAsk == 1)
                {
                    if (app.selGrp == 3)
                    {
                        // Leaving: with input_chr_no -1 the screen goes back to the character list
                        // and restores the list state kept in selOdr and selMnu; any other value
                        // closes the screen.
                        if (app.input_chr_no == -1)
                        {
                            app.selGrp = 0;
                            app.name_input_end_chk = 0;
                            app.selOpt = app.selOdr;
                            app.menu_idx_start = app.selMnu;
                        }
                        else
                        {
                            app.scr_hensu[276 /*HENSU_MAP_IN_KAISOU*/] = 1;
                            app.scr_hensu[277 /*HENSU_FLG_BACK_CITY*/] = 0;
                            app.not_flip_cnt = 1;
                            shared_data.key_spr_not_draw = 0;
                        }
                    }
                    else if (input_mode == 0)
                    {
                        // Finishing in input_mode 0: the codes are turned into text through
                        // name_str_tbl, skipping the padding slot after each code of 67 or more.
                        // Example: codes 5, 70, -1, 12 append entries 5, 70 and 12. The text is
                        // then stored for the chosen character by name_data_set and name_str_set.
                        StringBuilder buff = new StringBuilder();
                        // この内部処理はSBの方とだぶっておるでよね・・
                        for (i = 0; i < moji_idx_len; i++)
                        {
                            if (app.input_name[i] != -1)
                            {
                                buff.Append(this.name_str_tbl[app.input_name[i]].ToString());  //NanjStrにインデックスをつけるとマルチバイト文字を返してくれる
                                if (app.input_name[i] >= 67)
                                {
                                    i++;
                                }
                            }
                        }
                        name_data_set(app, buff.ToString(), app.shop_item_list[app.show_chr]);
                        name_str_set(app, app.shop_item_list[app.show_chr]);
                        // After saving, input_chr_no -1 restarts the screen through
                        // name_input_init(app, -1); any other value closes it.
                        if (app.input_chr_no == -1)
                        {
                            name_input_init(app, -1);
                        }
                        else
                        {
                            app.scr_hensu[276 /*HENSU_MAP_IN_KAISOU*/] = 1;
                            app.scr_hensu[277 /*HENSU_FLG_BACK_CITY*/] = 0;
                            app.not_flip_cnt = 1;
                            shared_data.key_spr_not_draw = 0;
                        }
                    }
                }
                else
                {
                    // キャンセルやH/Sの場合は違うNO
                    app.selGrp = 1;
                    // Cancel returns to the keypad; a non-empty name keeps finishing enabled.
                    if (app.name_input_idx > 0)
                    {
                        // 終了選択でキャンセルすると、終了になるようにする
                        app.name_input_end_chk = 1;
                    }
                }
            }
            else if ((app.joyCnt & 9L) != 0)
            {
                // Bits 0x01 and 0x08 in joyCnt flip selAsk between 0 and 1.
                snd_req_sub(app, KEY_DIR_SC_DN, 1);
                app.selAsk = (app.selAsk + 1) & 1;
            }
        }
    }

    /// <summary>
    /// Draws whichever selGrp state name_input_ctrl left. Touch areas are registered with
    /// sys_key_req only while selGrp is 1, or for the popup, with sys_key_req_hosei_flg set to 1
    /// around them. Outside the list state it ends by clearing name_input_on_flg, which the control
    /// code sets after each change.
    /// </summary>
    private void name_input_draw(GameLib app, int input_mode)
    {
        int i, j, num, idx, sp_no, window_sp_no, cur_flg, chr_type, moji_cnt;
        int cy_of, ws_flg, stx;
        // moji_idx_len must match the value name_input_ctrl derives from input_mode, since it sets
        // how many slots the name line shows and where the line starts.
        int moji_idx_len = 10;

        if (input_mode != 0)
        {
            moji_idx_len = KEY_DIR_4;
        }

        draw_menu_back(app);
        // List state: a title window, a prompt and the party list, whose cursor uses the same
        // menu_idx_start and show_chr that party_sort_ctrl updates.
        if (app.selGrp == 0)
        {
            //ウインドウの枠の描画
            window_draw(app, 254,
                                4,
                                208,
                                48,
                                4,
                                0,
                                100);
            __setColor(app, 0xffffff);
            setShadowColor(app, 0);
            drawString_sub(app, "なまえへんこう",
                                 360,
                                 16,
                                 9);

            draw_ptn(app, 2,
                            8,
                            356);

            drawString_sub(app, "名前を変更したいキャラクターを",
                                 360,
                                 378,
                                 9);
            drawString_sub(app, "選んでください",
                                 360,
                                 406,
                                 9);

            party_sort_draw(app, app.shop_item_list,
                                  app.mnuMax,
                                  8,
                                  app.menu_idx_start,
                                  app.show_chr,
                                  20);

        }
        else
        {
            // chr_type is the chosen member's number, used below for the portrait and its type
            // label.
            chr_type = app.shop_item_list[app.show_chr];
            app.sys_key_req_hosei_flg = 1;
            // num and stx are the x positions of the left button column and of the first character
            // key; the right column sits 520 to the right of num, key columns are 126 apart, and
            // rows are 70 apart from y 102.
            num = 44;	// システムボタン用のX座標
            stx = 186;
            if (app.selOptSta == 0)
            {
                // moji_cnt counts labels across the character keys only, row by row through
                // columns 1 to 3, starting at itemIdxSta. With itemIdxSta 0 the key at row 1,
                // column 2 shows label 4, the same button number name_input_ctrl computes for it.
                moji_cnt = app.itemIdxSta;
                for (i = 0; i < 5; i++)
                {
                    for (j = 0; j < 5; j++)
                    {
                        window_sp_no = 4;
                        ws_flg = 1;
                        cy_of = 0;
                        // The highlight bit 0x4000 is set only for the cursor cell, only while no
                        // dialog is open (selGrp below 2), and only while sys_save[31] is nonzero.
                        if (app.itemIdx == (i * 5 + j) && app.selGrp < 2)
                        {
                            // カーソルあり
                            if (app.sys_save[31] != 0)
                            {
                                window_sp_no |= 0x4000; // カーソル表示ON
                            }
                        }

                        if (j == 0 || j == 4)
                        {
                            if (j == 0)
                            {
                                if (i < name_input_str_tbl.Length)
                                {
                                    if (cy_of == 0)
                                    {
                                        window_draw(app, num,
                                                          102 + i * 70,
                                                          112,
                                                          48,
                                                          window_sp_no,
                                                          ws_flg,
                                                          100);
                                    }
                                    else
                                    {
                                        window_draw(app, num,
                                                          102 + i * 70,
                                                          112,
                                                          48,
                                                          4,
                                                          2,
                                                          100);
                                    }
                                    // Touch numbers are 14 plus row * 5 + column, so the cells are
                                    // registered in the same order as itemIdx.
                                    if (app.selGrp == 1)
                                    {
                                        sys_key_req(14 + i * 5 + j,
                                                          num,
                                                          102 + i * 70,
                                                          112,
                                                          48,
                                                          1,
                                                          2);
                                    }
                                    __setColor(app, 0xffffff);
                                    if ((window_sp_no & 0x4000) != 0)
                                    {
                                        __setColor(app, 0xffff00);
                                    }
                                    if (name_input_str_tbl[i] == "ret")
                                    {
                                        drawString_sub(app, "削除",
                                                             num + KEY_DIR_MAX,
                                                             114 + i * 70,
                                                             9);
                                    }
                                    else
                                    {
                                        drawString_sub(app, name_input_str_tbl[i],
                                                             num + KEY_DIR_MAX,
                                                             114 + i * 70,
                                                             9);
                                    }
                                }
                            }
                            else
                            {
                                if (i < name_input_str2_tbl.Length)
                                {
                                    // The right column is drawn on every row in the Japanese
                                    // layout, but only on row 3, the finish button, otherwise.
                                    if (japan == true || i == 3)
                                    {
                                        if (app.selGrp == 1)
                                        {
                                            sys_key_req(14 + i * 5 + j,
                                                              num + 520,
                                                              102 + i * 70,
                                                              112,
                                                              48,
                                                              1,
                                                              2);
                                        }
                                        __setColor(app, 0xffffff);
                                        if ((window_sp_no & 0x4000) != 0)
                                        {
                                            __setColor(app, 0xffff00);
                                        }
                                        // The finish button is greyed with sprite 8 and ws_flg 3
                                        // while name_input_end_chk is 0, the same flag
                                        // name_input_ctrl checks before opening the finish dialog;
                                        // the highlight bit is kept.
                                        if (i == 3 && app.name_input_end_chk == 0)
                                        {
                                            __setColor(app, 0x949494);
                                            window_sp_no = (short)((8) | (window_sp_no & 0x4000));
                                            ws_flg = 3;
                                        }
                                        if (cy_of == 0)
                                        {
                                            window_draw(app, num + 520,
                                                              102 + i * 70,
                                                              112,
                                                              48,
                                                              window_sp_no,
                                                              ws_flg,
                                                              100);
                                        }
                                        else
                                        {
                                            window_draw(app, num + 520,
                                                              102 + i * 70,
                                                              112,
                                                              48,
                                                              4,
                                                              2,
                                                              100);
                                        }
                                        drawString_sub(app, name_input_str2_tbl[i],
                                                             num + 520 + KEY_DIR_MAX,
                                                             114 + i * 70,
                                                             9);

                                    }
                                }
                            }
                        }
                        else
                        {
                            if (cy_of == 0)
                            {
                                window_draw(app, stx + (j - 1) * 126,
                                                  102 + i * 70,
                                                  96,
                                                  48,
                                                  window_sp_no,
                                                  ws_flg,
                                                  100);
                            }
                            else
                            {
                                window_draw(app, stx + (j - 1) * 126,
                                                  102 + i * 70,
                                                  96,
                                                  48,
                                                  4,
                                                  2,
                                                  100);
                            }
                            if (app.selGrp == 1)
                            {
                                sys_key_req(14 + i * 5 + j,
                                                  stx + (j - 1) * 126,
                                                  102 + i * 70,
                                                  96,
                                                  48,
                                                  1,
                                                  2);
                            }
                            // Labels come from the table of the current mode, except that mode 5
                            // on the keypad page shows table 3's labels.
                            idx = app.name_input_mode;
                            if (app.name_input_mode == 5 && app.selOptSta == 0)
                            {
                                idx = 3; //!!
                            }
                            if (moji_cnt < name_input_btn_str_tbl[idx].Length)
                            {
                                __setColor(app, 0xffffff);
                                if ((window_sp_no & 0x4000) != 0)
                                {
                                    __setColor(app, 0xffff00);
                                }
                                drawString_sub(app, name_input_btn_str_tbl[idx][moji_cnt],
                                                     stx + 48 + (j - 1) * 126,
                                                     114 + i * 70,
                                                     9);
                            }
                            moji_cnt++;
                        }
                    }
                }
            }
            else
            {
                // Symbol page: the left column keeps the three mode labels and the right column
                // its first label, drawn without cursor or touch areas.
                for (i = 0; i < 5; i++)
                {
                    for (j = 0; j < 2; j++)
                    {
                        if (j == 0 && i < 3)
                        {
                            window_draw(app, num,
                                              102 + i * 70,
                                              96,
                                              48,
                                              4,
                                              1,
                                              100);
                            if (i < name_input_str_tbl.Length)
                            {
                                __setColor(app, 0xffffff);
                                if (name_input_str_tbl[i] == "ret")
                                {
                                    drawString_sub(app, "削除",
                                                         num + 48,
                                                         114 + i * 70,
                                                         9);

                                }
                                else
                                {
                                    drawString_sub(app, name_input_str_tbl[i],
                                                         num + 48,
                                                         114 + i * 70,
                                                         9);
                                }
                            }
                        }
                        else if (i == 0)
                        {
                            window_draw(app, num + 520,
                                              102 + i * 70,
                                              112,
                                              48,
                                              4,
                                              1,
                                              100);
                            if (i < name_input_str2_tbl.Length)
                            {
                                __setColor(app, 0xffffff);
                                drawString_sub(app, name_input_str2_tbl[i],
                                                     num + 520 + KEY_DIR_MAX,
                                                     114 + i * 70,
                                                     9);

                            }
                        }
                    }
                }
                draw_menu_back(app);
                // Four system buttons indexed like selUse: 0 to 2 in the right column on rows 1 to
                // 3, and 3 in the left column on row 3. The highlighted one is selUse while genFlg
                // is nonzero, and their touch numbers are 14 to 17.
                for (i = 0; i < 4; i++)
                {
                    window_sp_no = 4;
                    ws_flg = 1;
                    cy_of = 0;
                    if (app.selUse == i && app.genFlg != 0 && app.sys_save[31] != 0)
                    {
                        window_sp_no |= 0x4000; // カーソル表示ON
                    }
                    if (i < 3)
                    {
                        j = i + 1;
                        idx = num + 520;
                    }
                    else
                    {
                        j = 3;
                        idx = num;
                    }
                    if (cy_of == 0)
                    {
                        window_draw(app, idx,
                                          102 + j * 70,
                                          112,
                                          48,
                                          window_sp_no,
                                          ws_flg,
                                          100);
                    }
                    else
                    {
                        window_draw(app, idx,
                                          102 + j * 70,
                                          112,
                                          48,
                                          4,
                                          2,
                                          100);
                    }
                    __setColor(app, 0xffffff);
                    if ((window_sp_no & 0x4000) != 0)
                    {
                        __setColor(app, 0xffff00);
                    }
                    drawString_sub(app, name_input_str3_tbl[i],
                                         idx + KEY_DIR_MAX,
                                         114 + j * 70,
                                         9);

                    if (app.selGrp == 1)
                    {
                        sys_key_req(14 + i,
                                          idx,
                                          102 + j * 70,
                                          112,
                                          48,
                                          1,
                                          2);
                    }
                }
                // The 5 by 3 symbol grid starts its labels at selSys in table name_input_mode +
                // selOpt, as the control code does when it enters a symbol. Touch numbers run from
                // 18 in itemIdx order, and the grid cursor shows only while genFlg is 0.
                moji_cnt = app.selSys;
                for (i = 0; i < 5; i++)
                {
                    for (j = 0; j < 3; j++)
                    {
                        window_sp_no = 4;
                        ws_flg = 1;
                        cy_of = 0;
                        if (app.itemIdx == (i * 3 + j) && app.selGrp < 2 &&
                            app.genFlg == 0 && app.sys_save[31] != 0)
                        {
                            // カーソルあり
                            window_sp_no |= 0x4000; // カーソル表示ON
                        }

                        if (cy_of == 0)
                        {
                            window_draw(app, stx + j * 126,
                                              102 + i * 70,
                                              96,
                                              48,
                                              window_sp_no,
                                              ws_flg,
                                              100);
                        }
                        else
                        {
                            window_draw(app, stx + j * 126,
                                              102 + i * 70,
                                              96,
                                              48,
                                              16,
                                              4,
                                              100);
                        }
                        if (app.selGrp == 1)
                        {
                            sys_key_req(18 + i * 3 + j,
                                              stx + j * 126,
                                              102 + i * 70,
                                              96,
                                              48,
                                              1,
                                              2);
                        }
                        if (moji_cnt < name_input_btn_str_tbl[app.name_input_mode + app.selOpt].Length)
                        {
                            __setColor(app, 0xffffff);
                            if ((window_sp_no & 0x4000) != 0)
                            {
                                __setColor(app, 0xffff00);
                            }
                            drawString_sub(app, name_input_btn_str_tbl[app.name_input_mode + app.selOpt][moji_cnt],
                                                 stx + 48 + j * 126,
                                                 114 + i * 70,
                                                 9);

                        }
                        moji_cnt++;
                    }
                }
            }

            window_draw(app, 194,
                              4,
                              332,
                              88,
                              4,
                              0,
                              100);
            // Portrait: members below 3 use sprite 400 + number, members from 19 use 499 + (number
            // - 19), and the rest build it from their record at 4001 + number * 130 as 403 + entry
            // 108 * 32 + entry 21 * 2 + entry 107. Example: entries 1, 3 and 1 give 403 + 32 + 6 +
            // 1 = 442.
            cur_flg = chr_type;
            if (cur_flg < 3)
            {
                sp_no = 400 + cur_flg;
            }
            else if (cur_flg >= 19)
            {
                sp_no = 499 + cur_flg - 19;
            }
            else
            {
                moji_cnt = 4001 + cur_flg * 130;
                sp_no = 403 + app.scr_hensu[moji_cnt + 108] * 16 * 2 +
                            app.scr_hensu[moji_cnt + 21] * 2 +
                            app.scr_hensu[moji_cnt + 107];
            }
            draw_ptn_sub2(app, sp_no,
                                224,
                                8,
                                400,
                                400,
                                0,
                                100,
                                100,
                                0,
                                0,
                                0,
                                0,
                                0,
                                0);

            drawString_sub(app, type_name_tbl[cur_flg],
                                 388,
                                 16,
                                 9);

            __setColor(app, 0xffffff);
            setShadowColor(app, 0);
            // cy_of now holds the x where the name line starts, 360 - 24 * moji_idx_len / 4,
            // evaluated left to right in integers: for 10 slots 240 / 4 = 60, so x is 300.
            cy_of = 360 - 24 * moji_idx_len / 4; //!!

            for (i = 0; i < moji_idx_len; i++)
            {
                __setColor(app, 0xffffff);
                // The cursor slot shows a block while sysTim / 10 is even, switching on and off
                // every 10 counts; while it shows, the colour becomes 0 so a character in that
                // slot is drawn over it in black.
                if (app.name_input_idx == i && (app.sysTim / 10) % 2 == 0)
                {
                    drawString_sub(app, "■",
                                         cy_of,
                                         48,
                                         8);
                    __setColor(app, 0);
                }
                // Each code is looked up in name_str_tbl and x advances by its drawn width; codes
                // of 67 or more skip their padding slot, and empty slots add no width, so the
                // block for an empty slot sits right after the last character.
                if (app.input_name[i] != -1)
                {
                    string buff = this.name_str_tbl[app.input_name[i]].ToString();  //NanjStrにインデックスをつけるとマルチバイト文字を返してくれる
                    drawString_sub(app, buff,
                                         cy_of,
                                         48,
                                         8);
                    if (app.input_name[i] >= 67)
                    {
                        i++;
                    }
                    cy_of += get_str_width(buff);
                }
            }
            app.sys_key_req_hosei_flg = 0;
            app.name_input_on_flg = 0;
            // The popup dims the 720 by 480 area, shows its message with an icon stepping through
            // five heights by sysTim / 4, and registers one touch area offset by -screen_ofx and
            // -screen_ofy and sized by screen_width and screen_height.
            if (app.selGrp == 4)
            {
                // ビープ表示!!
                fillRectRGB(0,
                                  0,
                                  720,
                                  480,
                                  0x7f000000,
                                  0,
                                  1);
                window_draw(app, 14,
                                  128,
                                  696,
                                  204,
                                  4,
                                  0,
                                  100);
                __setColor(app, 0xffffff);
                drawString_sub(app, "これ以上入力できません！",
                                     360,
                                     217,
                                     9);
                draw_ptn(app, 63,
                             664,
                             (294 + (app.sysTim / 4) % 5));
                sys_key_req(14,
                                  -screen_ofx,
                                  -screen_ofy,
                                  screen_width,
                                  screen_height,
                                  1,
                                  2);
            }
            else if (app.selGrp >= 2)
            {
                fillRectRGB(0,
                                  0,
                                  720,
                                  480,
                                  0x7f000000,
                                  0,
                                  1);
                // The finish dialog uses entry 31 of the question and answer tables and the leave
                // dialog entry 32. The highlighted answer is (selAsk + 1) & 1, since + binds
                // tighter than &, so selAsk 1 highlights answer 0.
                if (app.selGrp == 2)
                {
                    sel_window_draw(app, 14,
                                          128,
                                          this.menu_sel_str_tbl[31],
                                          this.menu_sel_ans_str_tbl[31],
                                          2,
                                          app.selAsk + 1 & 1,
                                          15,
                                          1);
                }
                else
                {
                    sel_window_draw(app, 14,
                                          128,
                                          this.menu_sel_str_tbl[32],
                                          this.menu_sel_ans_str_tbl[32],
                                          2,
                                          app.selAsk + 1 & 1,
                                          15,
                                          1);
                }
            }
        }
    }

    // 入力データから、入力種別と表示位置を調べる
    int get_input_info(GameLib app, int moji_idx, out int btn_pos)
    {
        // Classifies a code by the bounds in moji_type_tbl and, for types other than 2 and 5,
        // finds which button of name_input_btn_tbl[type] holds it. Codes 229 to 252 count as type
        // 0 and 253 to 276 as type 1 ahead of the bounds; otherwise the type is the index of the
        // first bound the code is below. Examples: 30 is type 1, 100 type 3, 200 type 4, 240 type
        // 0.
        int i, j, idx, num;
        int moji_type = 0;

        int[] moji_type_tbl = { 12, 52, 67, 148, 277, 9999 };

        idx = moji_type_tbl.Length;
        for (i = 0; i < idx; i++)
        {
            if ((i == 0 && moji_idx >= 230 - 1 && moji_idx < 230 + 24 - 1) ||
                (i == 1 && moji_idx >= 230 + 24 - 1 && moji_idx < 230 + 48 - 1) ||
                  moji_idx < moji_type_tbl[i])
            {
                break;
            }
        }
        moji_type = i;

        // btn_pos stays -1 for types 2 and 5, and for a code found on no button of its table.
        btn_pos = -1;
        if (moji_type != 2 && moji_type != 5) // dakuouは検索しなくていい、moji_typeは返したい
        {
            idx = name_input_btn_tbl[moji_type].Length; // NAME_INPUT_BTN_MAXの意味
            for (i = 0; i < idx; i++)
            {
                num = name_input_btn_tbl[moji_type][i].Length;
                for (j = 0; j < num; j++)
                {
                    if (name_input_btn_tbl[moji_type][i][j] == moji_idx)
                    {
                        btn_pos = i;
                        // Setting i to idx ends the outer loop once break leaves the inner one, so
                        // the first button that holds the code is the one returned.
                        i = idx;
                        break;
                    }
                }
            }
        }
        return moji_type;
    }

    int get_char_to_idx(char moji)
    {
        // Reverse of the name_str_tbl lookups used to show and save names: the position of the
        // first entry equal to moji, as IndexOf reports it.
        return this.name_str_tbl.IndexOf(moji);
    }
}
