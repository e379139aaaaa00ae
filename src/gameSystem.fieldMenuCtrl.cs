/*
 * Runs one field-menu frame. It reads this frame's input masks (app.joyTrg and app.joyCnt), moves
 * the menu state kept in app fields forward, and reports results as sounds through snd_req_sub,
 * messages through dialog with dialogFlg set to 2, and redraw bits in app.cptDrw. app.mnuFlg picks
 * the mode, and item_dust_flg (0 for the list, 2 while selItm is being chosen, 1 between them) and
 * item_use_mode refine it. selUse, menu_idx_start and mnuMax describe the paged list, eight rows
 * per page. Item and skill effects edit 130-entry character records in app.scr_hensu starting at
 * 4001, with limits read through chr_para_get and get_stat.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Runs once per frame while the field menu is up. Branches are tried in order: the open/close
    /// countdown, item use (bit 28 or 7), skill use (bit 13), an open submenu (KEY_DIR_2), and then
    /// the top-level menu grid.
    /// </summary>
    void menu_ctrl(GameLib app)
    {
        // i1–i5 are scratch values whose meaning changes from branch to branch. As C# locals, they
        // are assigned before every read.
        int i1, i2, i3, i4, i5;
        int ax;
        int b, h;
        // g holds a message string built before it is passed to dialog.
        string g;

        // The soft-key layout is set to 3 only when bit 20 of mnuFlg is clear and the shop flag is
        // 0 or 2. It drops to 0 while menu 8 shows an effect or the menu is sliding.
        if ((app.mnuFlg & 1048576) == 0)
        {
            if (app.kakin_shop_flg == 0 || app.kakin_shop_flg == 2)
            {
                // This runs before the state branches, so any branch below that writes sftKeyChg
                // overrides this value for the frame.
                app.sftKeyChg = 3;

                // && binds tighter than ||, so this reads as (menu 8 with an effect drawing) or
                // (the menu moving horizontally).
                if (app.selMnu == 8 && app.efe_draw_flg != 0 || app.menu_pos_spd_x != 0)
                {
                    app.sftKeyChg = 0;
                }
            }
        }

        // The flag packs a frame countdown in its upper field and a portrait number (0–3) in its
        // lower field. The portrait loads when the countdown reaches zero, and other numbers just
        // clear the flag.
        if (menu_stat_img_set_flg != 0)
        {
            // Both fields are masked with KEY_DIR_1, and the countdown field is taken after a
            // 4-bit shift.
            i1 = (menu_stat_img_set_flg >> 4) & KEY_DIR_1;
            i3 = menu_stat_img_set_flg & KEY_DIR_1;

            // Pre-decrement means a stored count of 1 loads the portrait on the very next frame.
            if (--i1 == 0)
            {
                // The four portraits differ only in pattern table, numeric argument (1047 plus 47
                // per portrait) and slot index.
                if (i3 == 0)
                    image_ptn_set_name_png(app, "set1", 4, bup00_ptn, 1047, 0, KEY_ALL_WORK_IDX);
                else if (i3 == 1)
                    image_ptn_set_name_png(app, "set1", 4, bup01_ptn, 1094, 1, KEY_ALL_WORK_IDX);
                else if (i3 == 2)
                    image_ptn_set_name_png(app, "set1", 4, bup02_ptn, 1141, 2, KEY_ALL_WORK_IDX);
                else if (i3 == 3)
                    image_ptn_set_name_png(app, "set1", 4, bup03_ptn, 1188, 3, KEY_ALL_WORK_IDX);

                menu_stat_img_set_flg = 0;
            }
            else
                menu_stat_img_set_flg = (sbyte)(((i1 & KEY_DIR_1) << 4) | (i3 & KEY_DIR_1));
        }

        // A nonzero menu_act_time is a transition, and soft keys stay hidden while it runs.
        // Negative values count up with no action, and positive ones close the menu when they
        // reach zero.
        if (app.menu_act_time != 0)
        {
            // Forces the hidden layout over the value chosen at the top of the frame.
            app.sftKeyChg = 0;

            if (app.menu_act_time < 0)
            {
                // A negative count only delays, so -3 holds the menu inert for three frames before
                // the other branches run again.
                app.menu_act_time++;
            }
            else if (app.menu_act_time > 0)
            {
                app.menu_act_time--;
                if (app.menu_act_time == 0)
                {
                    // Zeroing mnuFlg leaves every menu mode at once. Because cptDrw |= mnuFlg runs
                    // last, no menu draw bit is added this frame.
                    app.map_rewrite_flg = 1;
                    app.mnuFlg = 0;

                    shared_data.key_spr_not_draw = 0;
                    // Clears bit 5 of the draw request. The kakin/jump close path below clears the
                    // same bit.
                    app.cptDrw &= ~32;
                    app.scr_hensu[7] = 0;
                    // Clearing this trigger bit keeps code that runs later in the frame from
                    // seeing the key that closed the menu.
                    app.joyTrg &= ~((long)1 << 8);
                    // The layout value on close is 2, different from the 3 used while the menu is
                    // open.
                    app.sftKeyChg = 2;

                    if (app.gamPha == KEY_DIR_SC_DN)
                    {
                        // The world-phase close resets menu return state before the player's
                        // sprite and movement speed are recomputed.
                        kill_menu_ret_all(app);

                        app.sftKeyChg2 = 0;
                        // On a ride map the second soft-key layout becomes 5 rather than 0.
                        if (world_flg_ride_map_get(app, 0) != 0)
                            app.sftKeyChg2 = 5;

                        // ply_next_pos_wait is set to 5 frames before the player may move again.
                        app.ply_next_pos_wait = 5;
                        // The active party index in scr_hensu[7943] (0–2) selects a block of four
                        // entries from 7931. The first entry of that block picks the player
                        // sprite.
                        app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[7931 + app.scr_hensu[7943] * 4]);

                        // A move count of 2 is restored to 8 or 4 by the sign of scr_hensu[299]
                        // when equipment 277 is no longer in the party. The check below runs
                        // afterwards, so 277 always forces 2.
                        if (cel_move_cnt == 2 && chk_equ_party(app, 277) == 0)
                        {
                            if (app.scr_hensu[299] <= 0)
                            {
                                cel_move_cnt = 8;
                                nuru_chk_tbl = nuru_chk_tbl_world;
                            }
                            else
                            {
                                cel_move_cnt = 4;
                                nuru_chk_tbl = nuru_chk_tbl_world;
                            }
                        }

                        if (chk_equ_party(app, 277) != 0)
                            cel_move_cnt = 2;
                    }
                    else if (app.btl_jump != 0)
                    {
                        kill_menu_ret_all(app);

                        app.btl_jump = 0;
                        app.sftKeyChg = 0;
                        app.sftKeyChg2 = 0;

                        // selBtlBk holds the battle cursor that is restored here.
                        sel_ctrl_sub_init(app, 2, app.selBtlBk, 6, 3, 1);
                        app.ply_stat_draw_flg = 1;
                        app.sync_time = 0x50;
                        app.ply_stat_draw_flg = 2;
                        // Setting key_spr_not_draw and the KEY_DIR_18 window bit puts the battle
                        // display state back before the portrait images are freed.
                        shared_data.key_spr_not_draw = 1;
                        shared_data.sys_window_flg |= KEY_DIR_18;
                        menu_bup_sub_img_del(app);
                    }
                }
            }
        }
        else if ((app.mnuFlg & ((1 << 28) | (1 << 7))) != 0)
        {
            // After the last item is used, the counter runs down to KEY_DIR_1 and then waits for a
            // key before item use ends. An empty inventory also resets the system cursor.
            if (app.use_item_wait_cnt != 0)
            {
                // use_item_wait_cnt is armed with KEY_DIR_6 after the last copy is used. It loses
                // one per frame until it reaches KEY_DIR_1, and then waits.
                if (app.use_item_wait_cnt > KEY_DIR_1)
                {
                    app.use_item_wait_cnt--;
                }
                // The wait ends only on a key in mask 34048. The sound differs between SOFT1 and
                // the other keys.
                if (app.use_item_wait_cnt <= KEY_DIR_1 && (app.joyTrg & 34048) != 0)
                {
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_1, 1);
                    }
                    else
                    {
                        snd_req_sub(app, 14, 1);
                    }

                    // Resetting the use state to -1/0 matches the cancel path further down. Only
                    // bit 7 is cleared here.
                    app.use_item_wait_cnt = 0;
                    app.use_item_num = -1;
                    app.use_item_chr = -1;
                    app.item_use_mode = 0;

                    app.mnuFlg &= ~(1 << 7);

                    efe_all_reset(0, 0);

                    // With the inventory empty, the system cursor and group selector restart at
                    // row 0.
                    if (app.have_item_list_max <= 0)
                    {
                        app.selSys = 0;
                        sel_ctrl_init(app, 1, app.selGrp, 5);
                    }

                    app.sub_cock_draw_cancel_flg = 0;
                    app.menu_title_cancel = 0;
                    app.sftKeyChg2 = 0;
                }
            }
            else
            {
                // Bit 28 with selOdr set is the job-experience fill animation that item effects
                // 58–60 start. selOdr holds the character index plus one, so zero means no
                // animation. selEqu counts a start delay down, and 9999 marks the fill as
                // finished.
                if ((app.mnuFlg & (1 << 28)) != 0 && app.selOdr != 0)
                {
                    // 9999 is excluded so the finished marker is never counted down.
                    if (app.selEqu != 9999 && app.selEqu > 0)
                    {
                        app.selEqu--;
                    }

                    // The test follows the decrement, so a start value of 10 reaches zero on the
                    // tenth frame and adds the first point on that same frame.
                    if (app.selEqu == 0)
                    {
                        // genCnt is the amount applied so far and selOpt is the target. Each frame
                        // adds one point, and a key press applies the whole remainder at once.
                        if (app.genCnt != app.selOpt)
                        {
                            // i1 is the amount handed to skl_point_add this frame. The default is
                            // one point.
                            i1 = 1;
                            if ((app.joyTrg & 34048) != 0)
                            {
                                // Pressing a key adds the full difference, so every point is still
                                // applied exactly once. With a target of 40 and 13 applied, this
                                // adds 27 and sets genCnt to 40.
                                i1 = app.selOpt - app.genCnt;
                                app.genCnt = app.selOpt;
                            }
                            else if (app.selOpt < 0)
                            {
                                app.genCnt--;
                            }
                            else if (app.selOpt > 0)
                            {
                                app.genCnt++;
                            }

                            // selOdr - 1 recovers the character index stored as index + 1.
                            skl_point_add(app, app.selOdr - 1, i1, 1);
                        }
                        else
                        {
                            // Marks the fill as done, so later frames go to the key-wait branch
                            // below.
                            app.selEqu = 9999;

                            // Job level achievements are checked only once, on the frame the
                            // target is reached, because selEqu then moves to 9999.
                            job_lv_acv_chk(app, app.selOdr - 1);
                        }
                    }
                    else if (app.selEqu == 9999 && app.genCnt == app.selOpt && ((app.joyTrg & 34048) != 0))
                    {
                        snd_req_sub(app, 14, 1);
                        // The first learned skill goes in g, the second in diaSubStr and any
                        // further ones in dia_sub_str from index 0. btl_get_skill stores skill
                        // numbers one-based, hence the minus one.
                        if (app.get_skill_tbl_idx[0] > 0)
                        {
                            // sp_skill_name_chk gets the character in the selected row and a skill
                            // number. Its result indexes skill_name_tbl.
                            g = string.Format("{0}をおぼえた！", skill_name_tbl[sp_skill_name_chk(app, app.shop_item_list[app.selUse], (app.btl_get_skill[0][0]) - 1)]);

                            if (app.get_skill_tbl_idx[0] >= 2)
                            {
                                app.diaSubStr = string.Format("{0}をおぼえた！", skill_name_tbl[sp_skill_name_chk(app, app.shop_item_list[app.selUse], (app.btl_get_skill[0][1]) - 1)]);
                                i5 = 0;
                                while (i5 < app.get_skill_tbl_idx[0] - 2)
                                {
                                    app.dia_sub_str[i5] = string.Format("{0}をおぼえた！", skill_name_tbl[sp_skill_name_chk(app, app.shop_item_list[app.selUse], (app.btl_get_skill[0][i5 + 2]) - 1)]);
                                    i5++;
                                }
                            }

                            // not_flip_cnt 1 and dialogFlg 2 are set together before dialog, the
                            // same pattern used for every message in this method.
                            app.not_flip_cnt = 1;
                            app.dialogFlg = 2;
                            dialog(app, g);
                        }
                        else
                        {
                            // No skill was learned, so the animation just ends. If the item count
                            // reached zero, item use is left entirely by clearing bits 28, 13 and
                            // 7 together.
                            app.selOdr = 0;
                            // Item use is dropped only when no copies remain. Otherwise the list
                            // stays in item mode for another use.
                            if (get_have_item_num(app, app.use_item_num, 0) == 0)
                            {
                                app.use_item_num = -1;
                                app.use_item_chr = -1;
                                app.item_use_mode = 0;
                                app.mnuFlg &= ~((1 << 28) | (1 << 13) | (1 << 7));
                                if (app.have_item_list_max <= 0)
                                {
                                    app.selSys = 0;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // i2 is the touch action: 1 confirms the touched row, and 2 (bit 24) opens
                    // state 2. Touches are ignored while keys in the joyCnt mask are held or the
                    // menu is sliding.
                    i2 = 0;
                    // joyCnt mask 1225 and menu_pos_add_x block touch handling while keys are held
                    // or the list is moving.
                    if ((app.joyCnt & 1225) == 0 && app.menu_pos_add_x == 0)
                    {
                        // In state 2, a touch in mask 1032192 picks the row directly through
                        // get_sc_key_idx.
                        if (app.item_dust_flg == 2)
                        {
                            if ((app.joyTrg & 1032192) != 0)
                            {
                                app.selItm = get_sc_key_idx(app.joyTrg & 1032192);
                                i2 = 1;
                            }
                        }
                        else if ((app.joyTrg & 1280) == 0 && (app.joyTrg & 4177920) != 0)
                        {
                            // The touched row plus the page start gives the list index. Touching a
                            // new row only moves the cursor, except in mode 2, while touching the
                            // same row confirms it.
                            ax = get_sc_key_idx(app.joyTrg & 4177920) + app.menu_idx_start;

                            if (app.selUse != ax)
                            {
                                app.selUse = ax;
                                if (app.item_use_mode == 2)
                                {
                                    i2 = 1;
                                }
                            }
                            else
                            {
                                i2 = 1;
                            }
                            // Any list touch puts focus back on the list (state 0).
                            app.item_dust_flg = 0;
                        }
                        else if ((app.joyTrg & 16777216) != 0)
                        {
                            i2 = 2;
                        }
                    }

                    // Flick paging is checked only in the plain list state and not in modes 6 or
                    // 2, which use sel_ctrl.
                    if (app.item_use_mode != 6 && app.item_use_mode != 2 && app.item_dust_flg == 0)
                    {
                        // i3 is the start of the last page of 8. With mnuMax 20 it is 16. A full
                        // last page (mnuMax 16) gives 8, so no empty page follows.
                        i3 = app.mnuMax / 8 * 8;
                        if (i3 == app.mnuMax)
                            i3 -= 8;

                        // menu_flick_chk returns 2 to jump to the first page and 3 to jump to the
                        // last. On those frames all other input below is skipped.
                        i1 = menu_flick_chk(app, app.menu_idx_start, i3);

                        // Page numbers are start indices divided by 8, so a last-page start of 16
                        // is page 2.
                        if (i1 == 2)
                            menu_flick_set(app, 0, app.menu_idx_start, 8, 1);
                        else if (i1 == 3)
                            menu_flick_set(app, i3 / 8, app.menu_idx_start, 8, 1);
                    }
                    else
                        i1 = 0;

                    // i1 is zero when no flick jump was requested, and only then is key input
                    // processed.
                    if (i1 == 0)
                    {
                        if (app.item_dust_flg == 2)
                        {
                            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                            {
                                snd_req_sub(app, KEY_DIR_1, 1);

                                // backKeyOnFlg decides whether cancelling from state 2 returns to
                                // state 0 or to state 1.
                                if (backKeyOnFlg == 0)
                                    app.item_dust_flg = 0;
                                else
                                    app.item_dust_flg = 1;
                            }
                            else if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || i2 != 0)
                            {
                                snd_req_sub(app, 14, 1);

                                if (i2 == 0)
                                    app.item_dust_flg = 1;
                                else
                                    app.item_dust_flg = 0;

                                // Skill-teaching items (effect 57) build the party list in mode 8,
                                // and every other item uses mode 0.
                                if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 57)
                                    party_list_set(app, app.shop_item_list, app.selItm, 8);
                                else
                                    party_list_set(app, app.shop_item_list, app.selItm, 0);
                            }
                            else
                            {
                                // With no confirm or cancel, sel_ctrl moves the row cursor of
                                // state 2.
                                app.selItm = sel_ctrl(app);
                            }
                        }
                        else if ((app.joyTrg & 1280) != 0 || i2 != 0)
                        {
                            // t is never changed here, so the redraw request at the end of this
                            // branch always happens.
                            int t = 0;
                            // hu starts at one application. hy stays 0 until the first effect
                            // sound of this use.
                            int hu = 1;
                            int hy = 0;

                            // The select key in state 1, or a bit-24 touch, opens state 2 and
                            // saves the current selItm in selOpt.
                            if (((app.joyTrg & _KEY_DIR_SELECT) != 0 && app.item_dust_flg == 1) || i2 == 2)
                            {
                                snd_req_sub(app, 14, 1);
                                app.item_dust_flg = 2;
                                app.selOpt = app.selItm;
                                sel_ctrl_sub_init(app, 2, app.selItm, 6, 2, 1);
                            }
                            else if ((((app.joyTrg & _KEY_DIR_SELECT) != 0 && app.max_use_flg != 2) || i2 == 1)
                                && (app.item_use_mode == 1 || (app.selUse != 0 && app.item_use_mode == 2)))
                            {
                                // Any nonzero max_use_flg drops to 1 once an item is used.
                                if (app.max_use_flg != 0)
                                    app.max_use_flg = 1;

                                // hu is the repeat count. With max_use_mode on, the item is
                                // applied once per owned copy (scr_flg[660 + item]). Each effect
                                // loop stops early when a pass changes nothing and hu > 1.
                                if (app.max_use_mode != 0)
                                {
                                    hu = app.scr_flg[660 + app.have_item_list[app.itemIdx]];
                                }

                                // cw nonzero means the item is consumed. cx2 counts targets
                                // changed in the current pass, and cc counts passes that changed
                                // something. cy records that an effect sound played, and cz marks
                                // items whose used-up wait is skipped.
                                var cw = 1;
                                var cx2 = 0;
                                var cy = 0;
                                var cz = 0;
                                var cc = 0;

                                // joy_wait 3 is set before any effect runs, whatever the outcome.
                                app.joy_wait = 3;

                                // Column 0 holds flag bits. KEY_DIR_2 allows use, and KEY_DIR_18
                                // with USER_KEY_BUTTON_MAX decides consumption further down.
                                var cg = (sbyte)item_dat_tbl[app.have_item_list[app.itemIdx]][0];

                                // In mode 4 no effect runs. The item is then consumed only when
                                // selUse is 0, because cw keeps its starting 1.
                                if (app.item_use_mode != 4)
                                {
                                    if ((cg & KEY_DIR_2) != 0)    // 使用できる
                                    {
                                        // Column 2 is the effect code. The branches form an
                                        // else-if chain over ranges, so changing their order
                                        // changes which branch catches a code.
                                        int cm = item_dat_tbl[app.have_item_list[app.itemIdx]][2];

                                        var co = 0;
                                        var cp = 0;
                                        short cq;
                                        var cr = 100;
                                        var cs = 0;
                                        int ct;
                                        int cu = 1;

                                        // b is the character id in the chosen party row. The
                                        // multi-target loops re-read it per row and skip rows
                                        // whose id is negative.
                                        b = app.shop_item_list[app.selUse];

                                        // Effect codes are tried from low to high. Codes 1–8 are
                                        // caught here before any later range test.
                                        if (cm <= 8)         // HP回復
                                        {
                                            // Effect codes 6–8 heal every row of the list (cu =
                                            // mnuMax). Lower codes heal only the selected row.
                                            if (cm >= 6)
                                                cu = app.mnuMax;

                                            i3 = 0;
                                            while (i3 < hu)
                                            {
                                                cx2 = 0;

                                                // One pass visits every listed row (cu = mnuMax) or
                                                // only the selected one (cu = 1).
                                                for (i4 = 0; i4 < cu; i4++)
                                                {
                                                    // With many targets, the row is the loop index. With
                                                    // one target, it is selUse.
                                                    if (cu > 1)
                                                        i2 = i4;
                                                    else
                                                        i2 = app.selUse;

                                                    b = app.shop_item_list[i2];
                                                    if (b < 0)
                                                        continue;

                                                    // co holds parameter 8, the limit healing may reach.
                                                    co = chr_para_get(app, b, 8);

                                                    // Each character's record is 130 entries starting at
                                                    // 4001. HP is the two-entry value at +14 and +15.
                                                    // For b = 2 the record starts at 4261, with HP at
                                                    // 4275–4276.
                                                    h = 4001 + b * 130;
                                                    // Parameter 6 is capped by parameter 8. Healing
                                                    // needs a value above zero and below the cap, and
                                                    // anyone at zero or at the cap sets cw to 0.
                                                    if (chr_para_get(app, b, 6) < co)
                                                    {
                                                        if (chr_para_get(app, b, 6) > 0)
                                                        {
                                                            // The table index is cm - 1, so code 1 reads entry 0
                                                            // and code 8 reads entry 7.
                                                            cq = (short)item_heal_hp_add_tbl[cm - 1];
                                                            // HP is stored split across two entries, so it is
                                                            // added with sint_add2 and never through a single
                                                            // scr_hensu write.
                                                            sint_add2(app, app.scr_hensu, h + 14, h + 14 + 1, cq);
                                                            // The table amount is added first and then clamped,
                                                            // so overshoot is cut back to the cap.
                                                            if (chr_para_get(app, b, 6) > co)
                                                                sint_set2(app, app.scr_hensu, h + 14, h + 14 + 1, co);

                                                            // cptDrw bit 1 requests a redraw. It is set each
                                                            // time a value changes.
                                                            app.cptDrw |= 2;
                                                            // hy makes the heal sound play once per use, however
                                                            // many members or repeats are affected.
                                                            if (hy == 0)
                                                            {
                                                                snd_req_sub(app, KEY_DIR_12, 1);
                                                                hy = 1;
                                                            }

                                                            cy = 1;
                                                            cx2++;
                                                        }
                                                        else
                                                        {
                                                            cw = 0;
                                                        }
                                                    }
                                                    else
                                                        cw = 0;
                                                }

                                                // With hu 3 and a heal that reaches the cap on pass
                                                // 2, pass 3 changes nothing and the break leaves cc
                                                // at 2.
                                                if (cx2 != 0)
                                                    cc++;
                                                else if (hu > 1)
                                                    break;

                                                i3++;
                                            }

                                            // The message appears only when no pass changed
                                            // anything. Partial success stays silent.
                                            if (cc == 0)
                                            {
                                                app.dialogFlg = 2;
                                                dialog(app, "すでに最大値なので使用できません！");
                                            }
                                        }
                                        else if (cm <= KEY_DIR_SC_DN)   // MP回復
                                        {
                                            // The MP branch is single-target and needs parameter 6
                                            // above zero. MP is the single entry at h + KEY_DIR_4,
                                            // capped by parameter 9, and the table index is cm -
                                            // 9.
                                            if (chr_para_get(app, b, 6) > 0)
                                            {
                                                i3 = 0;
                                                while (i3 < hu)
                                                {
                                                    cx2 = 0;
                                                    h = 4001 + b * 130;
                                                    // The cap is narrowed to short because MP is a
                                                    // single short entry, not a split value like HP.
                                                    co = (short)chr_para_get(app, b, 9);
                                                    if (chr_para_get(app, b, 7) < co)
                                                    {
                                                        cq = (short)item_heal_mp_add_tbl[cm - 9];
                                                        // MP is added and then clamped, the same pattern as
                                                        // HP, so overshoot past parameter 9 is cut back.
                                                        app.scr_hensu[h + KEY_DIR_4] += cq;
                                                        if (chr_para_get(app, b, 7) > co)
                                                            app.scr_hensu[h + KEY_DIR_4] = (short)co;

                                                        app.cptDrw |= 2;
                                                        if (hy == 0)
                                                        {
                                                            snd_req_sub(app, KEY_DIR_12, 1);
                                                            hy = 1;
                                                        }

                                                        cy = 1;
                                                        cx2++;
                                                    }
                                                    else
                                                        cw = 0;

                                                    // Each pass here targets the same single character,
                                                    // so the loop stops as soon as MP is full when hu >
                                                    // 1.
                                                    if (cx2 != 0)
                                                        cc++;
                                                    else if (hu > 1)
                                                        break;

                                                    i3++;
                                                }

                                                if (cc == 0)
                                                {
                                                    app.dialogFlg = 2;
                                                    dialog(app, "すでに最大値なので使用できません！");
                                                }
                                            }
                                            else
                                            {
                                                cw = 0;
                                                app.dialogFlg = 2;
                                                dialog(app, "使用できません！");
                                            }
                                        }
                                        else if (cm <= KEY_DIR_5)   // HP、MP回復
                                        {
                                            // Codes from KEY_DIR_4 up to KEY_DIR_5 restore HP and
                                            // MP for every row. Lower codes in this range restore
                                            // them for the selected row only.
                                            if (cm >= KEY_DIR_4)
                                                cu = app.mnuMax;

                                            i3 = 0;
                                            while (i3 < hu)
                                            {
                                                cx2 = 0;

                                                for (i4 = 0; i4 < cu; i4++)
                                                {
                                                    if (cu > 1)
                                                        i2 = i4;
                                                    else
                                                        i2 = app.selUse;

                                                    b = app.shop_item_list[i2];
                                                    if (b < 0)
                                                        continue;

                                                    h = 4001 + b * 130;

                                                    // A member whose parameter 6 is zero is skipped
                                                    // without touching cw or cx2.
                                                    if (chr_para_get(app, b, 6) > 0)
                                                    {
                                                        // cw starts at 2 and drops by one for each of HP and
                                                        // MP already at its cap. Anything left means at
                                                        // least one value rose, and it is then normalised to
                                                        // 1.
                                                        cw = 2;

                                                        co = chr_para_get(app, b, 8);
                                                        if (chr_para_get(app, b, 6) < co)
                                                        {
                                                            // Both HP and MP amounts come from row 0 and row 1
                                                            // of the same table column, cm - 14.
                                                            cp = item_heal_hmp_add_tbl[0][cm - 14];
                                                            sint_add2(app, app.scr_hensu, h + 14, h + 14 + 1, cp);
                                                            if (chr_para_get(app, b, 6) > co)
                                                                sint_set2(app, app.scr_hensu, h + 14, h + 14 + 1, co);
                                                        }
                                                        else
                                                            cw--;

                                                        // The MP half uses parameter 9 as its cap, like the
                                                        // MP-only branch.
                                                        co = (short)chr_para_get(app, b, 9);
                                                        if (chr_para_get(app, b, 7) < co)
                                                        {
                                                            cq = (short)item_heal_hmp_add_tbl[1][cm - 14];
                                                            app.scr_hensu[h + KEY_DIR_4] += cq;
                                                            if (chr_para_get(app, b, 7) > co)
                                                                app.scr_hensu[h + KEY_DIR_4] = (short)co;
                                                        }
                                                        else
                                                            cw--;

                                                        if (cw != 0)
                                                        {
                                                            cw = 1;

                                                            app.cptDrw |= 2;
                                                            if (hy == 0)
                                                            {
                                                                snd_req_sub(app, KEY_DIR_12, 1);
                                                                hy = 1;
                                                            }

                                                            cy = 1;
                                                            cx2++;
                                                        }
                                                    }
                                                }

                                                // A pass counts when any member gained HP or MP.
                                                // With hu > 1, a pass that changes nothing ends the
                                                // repeats.
                                                if (cx2 != 0)
                                                    cc++;
                                                else if (hu > 1)
                                                    break;

                                                i3++;
                                            }

                                            if (cc == 0)
                                            {
                                                app.dialogFlg = 2;
                                                dialog(app, "すでに最大値なので使用できません！");
                                            }
                                        }
                                        else if (cm == KEY_DIR_7)  // 混乱
                                        {
                                            h = 4001 + b * 130;
                                            // The test uses SYS_KEY_BUTTON_OFF and the clear uses
                                            // bit 9. Both must refer to the same bit for the cure
                                            // to take effect.
                                            if ((app.scr_hensu[h + KEY_DIR_SC_DN] & SYS_KEY_BUTTON_OFF) != 0)
                                            {
                                                app.scr_hensu[h + KEY_DIR_SC_DN] &= ~(1 << 9);
                                                app.cptDrw |= 2;
                                                snd_req_sub(app, KEY_DIR_10, 1);
                                                cy = 1;
                                            }
                                            else
                                            {
                                                cw = 0;
                                                app.dialogFlg = 2;
                                                dialog(app, "使用できません！");
                                            }
                                        }
                                        else if (cm == KEY_DIR_8)  // 暗闇
                                        {
                                            h = 4001 + b * 130;
                                            // The test uses SYS_KEY_BUTTON_MOVE_END and the clear
                                            // uses bit 10. Both must name the same bit.
                                            if ((app.scr_hensu[h + KEY_DIR_SC_DN] & SYS_KEY_BUTTON_MOVE_END) != 0)
                                            {
                                                app.scr_hensu[h + KEY_DIR_SC_DN] &= ~(1 << 10);
                                                app.cptDrw |= 2;
                                                snd_req_sub(app, KEY_DIR_10, 1);
                                                cy = 1;
                                            }
                                            else
                                            {
                                                cw = 0;
                                                app.dialogFlg = 2;
                                                dialog(app, "使用できません！");
                                            }
                                        }
                                        else if (cm == KEY_DIR_6)  // 毒
                                        {
                                            h = 4001 + b * 130;
                                            if ((app.scr_hensu[h + KEY_DIR_SC_DN] & 48640) != 0)
                                            {
                                                // This keeps only bit 14 of the status word and
                                                // clears every other ailment bit at once, not only
                                                // the one tested. For example 0x4200 becomes 0x4000.
                                                app.scr_hensu[h + KEY_DIR_SC_DN] &= (1 << 14);
                                                app.cptDrw |= 2;
                                                snd_req_sub(app, KEY_DIR_10, 1);
                                                cy = 1;

                                                // dialogFlg goes up before the used-up check so the
                                                // two-line message is shown in the same dialog.
                                                app.dialogFlg = 2;

                                                // The item has not been removed yet at this point,
                                                // so a count of 1 or less means this use takes the
                                                // last one.
                                                if (get_have_item_num(app, app.use_item_num, 0) <= 1)
                                                    app.diaSubStr = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);

                                                // The used-up line in diaSubStr, if set, appears
                                                // together with this main message.
                                                dialog(app, "状態異常が回復しました。");
                                            }
                                            else
                                            {
                                                cw = 0;
                                                app.dialogFlg = 2;
                                                dialog(app, "使用できません！");
                                            }
                                        }
                                        else if (cm == KEY_DIR_MAX)  // 麻痺
                                        {
                                            h = 4001 + b * 130;
                                            if ((app.scr_hensu[h + KEY_DIR_SC_DN] & 40448) != 0)
                                            {
                                                // Only bits 13 and 14 (24576) survive, so every
                                                // other bit in the status word is cleared along with
                                                // the one the test matched.
                                                app.scr_hensu[h + KEY_DIR_SC_DN] &= 24576;
                                                app.cptDrw |= 2;
                                                snd_req_sub(app, KEY_DIR_10, 1);
                                                cy = 1;

                                                app.dialogFlg = 2;

                                                if (get_have_item_num(app, app.use_item_num, 0) <= 1)
                                                    app.diaSubStr = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);

                                                dialog(app, "状態異常が回復しました。");
                                            }
                                            else
                                            {
                                                cw = 0;
                                                app.dialogFlg = 2;
                                                dialog(app, "使用できません！");
                                            }
                                        }
                                        else if (cm == 72)  // 石化
                                        {
                                            h = 4001 + b * 130;
                                            if ((app.scr_hensu[h + KEY_DIR_SC_DN] & (1 << 13)) != 0)
                                            {
                                                app.scr_hensu[h + KEY_DIR_SC_DN] &= ~(1 << 13);
                                                app.cptDrw |= 2;
                                                snd_req_sub(app, KEY_DIR_10, 1);
                                                cy = 1;
                                            }
                                            else
                                            {
                                                cw = 0;
                                                app.dialogFlg = 2;
                                                dialog(app, "使用できません！");
                                            }
                                        }
                                        else if (cm == 57)  // スキル
                                        {
                                            h = 4001 + b * 130;
                                            // Learned skills are bits in the field at h +
                                            // KEY_DIR_13. The bit number is the item's column 1
                                            // plus one, so skill 0 uses bit 1.
                                            if (sint_bit_get(app, app.scr_hensu, h + KEY_DIR_13, KEY_DIR_7, item_dat_tbl[app.have_item_list[app.itemIdx]][1] + 1) == 0)
                                            {
                                                // The skill bit is set in the same field and with
                                                // the same bit number that the test above read.
                                                sint_bit_set(app, app.scr_hensu, h + KEY_DIR_13, KEY_DIR_7, item_dat_tbl[app.have_item_list[app.itemIdx]][1] + 1, 1);
                                                app.cptDrw |= 2;
                                                snd_req_sub(app, KEY_DIR_10, 1);
                                                cy = 1;

                                                app.dialogFlg = 2;

                                                // Scans every skill-teaching item from KEY_DIR_25 to
                                                // KEY_SENSOR_INIT. The index passes the end only
                                                // when every one of those skills is learned, which
                                                // awards the trophy.
                                                for (i3 = KEY_DIR_25; i3 <= KEY_SENSOR_INIT; i3++)
                                                {
                                                    if (sint_bit_get(app, app.scr_hensu, h + KEY_DIR_13, KEY_DIR_7, item_dat_tbl[i3][1] + 1) == 0)
                                                        break;
                                                }
                                                if (i3 > KEY_SENSOR_INIT)
                                                {
                                                    // The trophy check runs right after a skill is
                                                    // learned, so the trophy is granted on the use that
                                                    // completes the set.
                                                    scr_trophy_set(app, 0, KEY_DIR_8);
                                                }

                                                if (get_have_item_num(app, app.use_item_num, 0) <= 1)
                                                    app.diaSubStr = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);

                                                // Column 1 of the item data gives both the skill bit
                                                // (plus one) and the name index.
                                                dialog(app, string.Format("{0}を習得しました。", skill_name_tbl[item_dat_tbl[app.have_item_list[app.itemIdx]][1]]));
                                            }
                                            else
                                            {
                                                cw = 0;
                                                app.dialogFlg = 2;
                                                // A skill already learned keeps the item (cw = 0)
                                                // and shows its own message.
                                                dialog(app, "すでに習得しています！");
                                            }
                                        }
                                        else if (cm >= 58 && cm <= 60)
                                        {
                                            // cz marks the job-experience items, so the used-up
                                            // wait below is not armed and the fill animation is
                                            // not interrupted.
                                            cz = 1;

                                            h = 4001 + b * 130;
                                            if (chr_para_get(app, b, 6) > 0)
                                            {
                                                // The job level is read at h + 72 plus the current
                                                // job index. Members 0–2 stop below KEY_DIR_5 and
                                                // later members stop below 9.
                                                if ((b < 3 && app.scr_hensu[h + 72 + app.scr_hensu[h + KEY_DIR_7]] < KEY_DIR_5)
                                                    || (b >= 3 && app.scr_hensu[h + 72 + app.scr_hensu[h + KEY_DIR_7]] < 9))
                                                {
                                                    // Clearing the learned-skill table means the message
                                                    // after the fill lists only skills gained during
                                                    // this fill.
                                                    get_skill_tbl_clear(app);

                                                    app.selEqu = 10;
                                                    // The fill target is a table percentage of the
                                                    // experience needed for the next job level, plus one
                                                    // when that base is odd. For a base of 51 at 50%, 25
                                                    // becomes 26. A base of 50 gives 25.
                                                    app.selOpt = job_next_exp_get(app, b, 0, -1);
                                                    if (app.selOpt % 2 == 0)
                                                        app.selOpt = app.selOpt * item_skill_gage_add_tbl[cm - 58] / 100;
                                                    else
                                                        app.selOpt = app.selOpt * item_skill_gage_add_tbl[cm - 58] / 100 + 1;
                                                    // Storing b + 1 keeps zero free to mean no fill in
                                                    // progress. selEqu 10 is the delay before filling
                                                    // begins.
                                                    app.selOdr = (sbyte)(b + 1);
                                                    // genCnt starts from zero and climbs toward selOpt
                                                    // one point per frame in the fill branch at the top.
                                                    app.genCnt = 0;
                                                }
                                                else
                                                {
                                                    cw = 0;
                                                    app.dialogFlg = 2;
                                                    dialog(app, "すでに最大値なので使用できません！");
                                                }
                                            }
                                            else
                                            {
                                                cw = 0;
                                                app.dialogFlg = 2;
                                                dialog(app, "使用できません！");
                                            }
                                        }
                                        else if (cm == 61)   // 透明薬
                                        {
                                            // The two-entry value at 394 + b / 1115 + b must be
                                            // positive. Bit 14 of 864 + b is then set if clear, or
                                            // cleared only when fly_down_chk allows it.
                                            if (sint_get2(app, app.scr_hensu, 394 + b, 1115 + b) > 0)
                                            {
                                                // Setting bit 14 also resets the entry at 1029 + b
                                                // to 0.
                                                if ((app.scr_hensu[864 + b] & (16384)) == 0)
                                                {
                                                    app.scr_hensu[864 + b] |= (16384);
                                                    app.scr_hensu[1029 + b] = 0;
                                                    app.cptDrw |= 2;
                                                    snd_req_sub(app, KEY_DIR_10, 1);
                                                }
                                                else if (fly_down_chk(app, btl_narabi_idx_get(app, b)) != 0)
                                                {
                                                    // The mask ~(16384 & 0xffff) equals ~16384, so only
                                                    // bit 14 is cleared.
                                                    app.scr_hensu[864 + b] &= ~(16384 & 0xffff);
                                                    app.scr_hensu[1029 + b] = 0;
                                                    app.cptDrw |= 2;
                                                    snd_req_sub(app, KEY_DIR_10, 1);
                                                }
                                                else
                                                {
                                                    cw = 0;
                                                    app.dialogFlg = 2;
                                                    dialog(app, "効果がありませんでした!");
                                                }
                                            }
                                            else
                                            {
                                                cw = 0;
                                                app.dialogFlg = 2;
                                                dialog(app, "使用できません!");
                                            }
                                        }
                                        else if (cm == KEY_DIR_24)    // ルーラ
                                        {
                                            app.scr_hensu[1095] = 0;
                                            app.scr_hensu[1094] = 200;
                                            app.scr_hensu[1094] *= cel_move_cnt;
                                            app.scr_hensu[1094] /= cel_move_cnt;
                                            snd_req_sub(app, KEY_DIR_10, 1);
                                            cy = 1;

                                            // scr_hensu[3] and [0] are written before the menu is
                                            // torn down. mnuFlg is cleared directly, so the
                                            // closing countdown is skipped and the menu shuts this
                                            // frame.
                                            app.scr_hensu[3] = KEY_DIR_23;
                                            app.scr_hensu[0] = 1;
                                            app.map_rewrite_flg = 1;
                                            app.mnuFlg = 0;
                                            app.scr_hensu[7] = 0;
                                            app.sftKeyChg = 0;
                                            app.sftKeyChg2 = 0;
                                            app.not_flip_cnt = 2;
                                            // The item version sets encount_off_mode to 0, while
                                            // the matching skill effect 250 sets it to 1.
                                            app.encount_off_mode = 0;

                                            kill_menu_ret_all(app);

                                            menu_bup_img_delete(app);

                                            shared_data.key_spr_not_draw = 0;
                                        }
                                        else if ((cm >= KEY_DIR_17 && cm < KEY_DIR_24) || (cm == 71 || (cm >= 74 && cm <= 80)))    // ステータスアップ
                                        {
                                            h = 4001 + b * 130;
                                            if (chr_para_get(app, b, 6) > 0)
                                            {
                                                // co is the cap checked against both stat views.
                                                // Codes KEY_DIR_18 and 75 stop at 999, and every
                                                // other code stops at 9999.
                                                co = 9999;
                                                if (cm == KEY_DIR_17 || cm == 74)
                                                    co = 9999;
                                                else if (cm == KEY_DIR_18 || cm == 75)
                                                    co = 999;

                                                // ct counts stats already at their limit, which
                                                // picks the failure message.
                                                ct = 0;

                                                // Codes KEY_DIR_23, 71 and 80 raise stats 2–5 by cq
                                                // (5, or KEY_DIR_ANA_ALL for 80) and stat 0 by cr
                                                // (10, or 100 for 80). The raise is repeated once
                                                // per pass.
                                                if (cm == KEY_DIR_23 || cm == 71 || cm == 80)
                                                {
                                                    int cp2 = 0;
                                                    int cs2 = 0;
                                                    int cw2 = 0;

                                                    i3 = 0;
                                                    while (i3 < hu)
                                                    {
                                                        cx2 = 0;
                                                        cw2 = 0;
                                                        // cq is reset every pass because code 80 raises it
                                                        // to KEY_DIR_ANA_ALL on each pass.
                                                        cq = 5;

                                                        if (cm == 80)
                                                            cq = KEY_DIR_ANA_ALL;

                                                        i4 = 0;
                                                        while (i4 < 4)
                                                        {
                                                            // A stat is raised only if both its view 0 and view
                                                            // 2 are below the cap. ct counts stats whose view 2
                                                            // has reached the cap, for the message below.
                                                            if (get_stat(app, b, 2 + i4, 0) < co && get_stat(app, b, 2 + i4, 2) < co)
                                                                cw2 = 1;
                                                            else
                                                                if (get_stat(app, b, 2 + i4, 2) >= co)
                                                                    ct++;
                                                            i4++;
                                                        }

                                                        if (cw2 != 0)
                                                        {
                                                            i4 = 0;
                                                            while (i4 < 4)
                                                            {
                                                                // Once any stat qualifies, each of the four is
                                                                // raised when its view 2 is under co, with view 0
                                                                // not checked again.
                                                                cp = get_stat(app, b, 2 + i4, 2);
                                                                if (cp < co)
                                                                {
                                                                    stat_add_set(app, b, 2 + i4, cq, 1);

                                                                    cx2++;
                                                                }
                                                                i4++;
                                                            }
                                                        }

                                                        // cr is the HP gain per pass, and the sum of cr over
                                                        // effective passes is what the message reports.
                                                        cr = 10;
                                                        if (cm == 80)
                                                            cr = 100;

                                                        // Stat 0 always uses 9999 as its cap here, whatever
                                                        // co holds.
                                                        if (get_stat(app, b, 0, 0) < 9999 && get_stat(app, b, 0, 2) < 9999)
                                                            cw2 = 1;
                                                        else
                                                            if (get_stat(app, b, 0, 2) >= 9999)
                                                                ct++;

                                                        if (cw2 != 0)
                                                        {
                                                            // Stat 0 is raised only while its view 2 is under
                                                            // 9999, even if cw2 was set by one of the four
                                                            // stats.
                                                            if (get_stat(app, b, 0, 2) < 9999)
                                                            {
                                                                stat_add_set(app, b, 0, cr, 1);
                                                                cx2++;
                                                            }
                                                        }

                                                        // A pass counts when any stat rose. Gains are
                                                        // totalled only for passes that counted.
                                                        if (cx2 != 0)
                                                        {
                                                            cc++;
                                                            // cp2 and cs2 total the gains for the message. Three
                                                            // effective passes of code 23 give 15 and 30.
                                                            cp2 += cq;
                                                            cs2 += cr;
                                                        }
                                                        else if (hu > 1)
                                                            break;

                                                        i3++;
                                                    }

                                                    // Every outcome of this branch shows a dialog, so
                                                    // dialogFlg is set once for all of them.
                                                    app.dialogFlg = 2;
                                                    if (cc == 0)
                                                    {
                                                        cw = 0;
                                                        // ct reaches 5 only when all four stats and stat 0
                                                        // have view 2 at the cap, and that case gets the
                                                        // two-line message.
                                                        if (ct < 5)
                                                            dialog(app, "すでに最大値なので使用できません！");
                                                        else
                                                        {
                                                            app.diaSubStr = "使用できません！";
                                                            dialog(app, "全ステータスの基本値が最大値なので");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        snd_req_sub(app, KEY_DIR_10, 1);
                                                        cy = 1;

                                                        app.cptDrw |= 2;

                                                        // The main line reports the four-stat gain, and
                                                        // diaSubStr the HP gain. get_str_large_num formats
                                                        // both totals.
                                                        g = string.Format("ちから、じょうぶ、かしこさ、すばやさが{0}増加しました。", get_str_large_num(app, cp2, 1));
                                                        app.diaSubStr = string.Format("ＨＰが{0}増加しました。", get_str_large_num(app, cs2, 1));

                                                        // The used-up line goes to dia_sub_str[0] because
                                                        // diaSubStr already holds the HP line.
                                                        if (get_have_item_num(app, app.use_item_num, 0) <= 1)
                                                            app.dia_sub_str[0] = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);

                                                        dialog(app, g);
                                                    }
                                                }
                                                else
                                                {
                                                    // The stat index is cm - p6, with p6 being
                                                    // KEY_DIR_17 or 74. The same index picks the name
                                                    // from p4. Code 76 gives index 2, ちから.
                                                    var p4 = new string[] { "最大ＨＰ", "最大ＭＰ", "ちから", "じょうぶ", "かしこさ", "すばやさ" };
                                                    var p5 = 0;
                                                    var p6 = KEY_DIR_17;

                                                    // With p6 = 74, code 74 is index 0 (最大ＨＰ), 75 is
                                                    // index 1 and 76–79 are indices 2–5. Lower codes
                                                    // count from KEY_DIR_17.
                                                    if (cm >= 74)
                                                        p6 = 74;

                                                    i3 = 0;
                                                    while (i3 < hu)
                                                    {
                                                        cx2 = 0;

                                                        // cr and cs here hold view 0 and view 2 of the
                                                        // single stat, not the HP gain as in the branch
                                                        // above.
                                                        cr = get_stat(app, b, 0 + cm - p6, 0);

                                                        cs = get_stat(app, b, 0 + cm - p6, 2);

                                                        if (cr < co && cs < co)
                                                        {
                                                            // Per-use gain: 14 for KEY_DIR_17, 5–8 at random for
                                                            // KEY_DIR_18, KEY_DIR_16 for 76–79, 140 for 74, and
                                                            // 3 for the others.
                                                            cq = 3;
                                                            if (cm == KEY_DIR_17)
                                                                cq = 14;
                                                            else if (cm == KEY_DIR_18)
                                                                cq = (short)(srnd(app) % 4 + 5);
                                                            else if (cm >= 76 && cm <= 79)
                                                                cq = KEY_DIR_16;
                                                            else if (cm == 74)
                                                                cq = 140;

                                                            stat_add_set(app, b, 0 + cm - p6, cq, 1);
                                                            app.cptDrw |= 2;
                                                            if (hy == 0)
                                                            {
                                                                snd_req_sub(app, KEY_DIR_10, 1);
                                                                hy = 1;
                                                            }

                                                            cy = 1;
                                                            cx2++;
                                                            // p5 sums the actual gains, so random KEY_DIR_18
                                                            // amounts add up correctly in the message.
                                                            p5 += cq;
                                                        }
                                                        else
                                                        {
                                                            // A failed pass keeps the item for that pass.
                                                            // Earlier effective passes still cause consumption
                                                            // through cc.
                                                            cw = 0;

                                                            // ct = 1 when view 0 is under the cap but view 2 is
                                                            // not. That case shows the base-value message
                                                            // instead of the plain one.
                                                            if (cr < co && cs >= co)
                                                                ct = 1;
                                                        }

                                                        if (cx2 != 0)
                                                            cc++;
                                                        else if (hu > 1)
                                                            break;

                                                        i3++;
                                                    }

                                                    app.dialogFlg = 2;
                                                    if (cc == 0)
                                                    {
                                                        // ct stays 0 unless the base-value case was seen,
                                                        // which selects the short message.
                                                        if (ct == 0)
                                                            dialog(app, "すでに最大値なので使用できません！");
                                                        else
                                                        {
                                                            app.diaSubStr = "使用できません！";
                                                            dialog(app, string.Format("{0}の基本値が最大値なので", p4[cm - p6]));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The message names the stat through the same index
                                                        // that picked it above.
                                                        g = string.Format("{0}が{1}増加しました。", p4[cm - p6], get_str_large_num(app, p5, 1));

                                                        // The used-up message subtracts cc because that many
                                                        // copies are about to be consumed. With 3 owned and
                                                        // 3 effective passes, the message shows.
                                                        if (get_have_item_num(app, app.use_item_num, 0) - cc <= 0)
                                                            app.diaSubStr = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);

                                                        dialog(app, g);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                cw = 0;
                                                app.dialogFlg = 2;
                                                dialog(app, "使用できません！");
                                            }
                                        }
                                        else if (cm == KEY_DIR_26)
                                        {
                                            // If this map's escape entry is negative,
                                            // scr_hensu[264] is set to 2 when it was zero. A
                                            // nonzero 264 keeps the item from being consumed.
                                            app.scr_hensu[3] = KEY_DIR_19;
                                            app.scr_hensu[0] = 1;
                                            app.map_rewrite_flg = 1;
                                            app.mnuFlg = 0;
                                            app.scr_hensu[7] = 0;
                                            app.sftKeyChg = 0;
                                            app.sftKeyChg2 = 0;
                                            app.not_flip_cnt = 2;

                                            if (map_escape_tbl[app.scr_hensu[260]][0] < 0)
                                            {
                                                if (app.scr_hensu[264] == 0)
                                                    app.scr_hensu[264] = 2;

                                                cw = 0;
                                            }

                                            // item_use_mode is reset before the checks below,
                                            // whatever they decide.
                                            app.item_use_mode = 0;

                                            // When 264 is zero, the current event and talk ids are
                                            // reset to -1. Otherwise the item is not consumed.
                                            if (app.scr_hensu[264] == 0)
                                            {
                                                app.ply_atr_now_eve = -1;
                                                app.bk_talk_id = -1;
                                            }
                                            else
                                                cw = 0;

                                            kill_menu_ret_all(app);

                                            menu_bup_img_delete(app);

                                            shared_data.key_spr_not_draw = 0;
                                        }
                                        else if (cm == 65)     // 精神下げろ薬
                                        {
                                            // Code 65 sets the entry at 800 + b to zero and fails
                                            // when it is already zero or below.
                                            if (app.scr_hensu[800 + b] > 0)
                                            {
                                                app.scr_hensu[800 + b] = 0;
                                                app.cptDrw |= 2;
                                                snd_req_sub(app, KEY_DIR_10, 1);
                                                cy = 1;
                                            }
                                            else
                                            {
                                                cw = 0;
                                                app.dialogFlg = 2;
                                                dialog(app, "これ以上下げられません！");
                                            }
                                        }
                                        else if (cm >= 66 && cm <= 69)    // スキルゲージ上昇
                                        {
                                            // The gauge items use the same eligibility test as the
                                            // invisibility item: the split value at 394 + b / 1115
                                            // + b must be positive.
                                            if (sint_get2(app, app.scr_hensu, 394 + b, 1115 + b) > 0)
                                            {
                                                i3 = 0;
                                                while (i3 < hu)
                                                {
                                                    cx2 = 0;
                                                    // co is the member's gauge limit at 792 + b, and the
                                                    // gauge itself is at 800 + b.
                                                    co = app.scr_hensu[792 + b];
                                                    if (app.scr_hensu[800 + b] < co)
                                                    {
                                                        // Codes 66–69 read entries 0–3. The same table gives
                                                        // the job-fill percentages with index cm - 58.
                                                        cq = (short)item_skill_gage_add_tbl[cm - 66];
                                                        app.scr_hensu[800 + b] += cq;
                                                        if (app.scr_hensu[800 + b] > co)
                                                            app.scr_hensu[800 + b] = (short)co;

                                                        app.cptDrw |= 2;
                                                        if (hy == 0)
                                                        {
                                                            snd_req_sub(app, KEY_DIR_12, 1);
                                                            hy = 1;
                                                        }

                                                        cy = 1;
                                                        cx2++;
                                                    }
                                                    else
                                                        cw = 0;

                                                    if (cx2 != 0)
                                                        cc++;
                                                    else if (hu > 1)
                                                        break;

                                                    i3++;
                                                }

                                                if (cc == 0)
                                                {
                                                    app.dialogFlg = 2;
                                                    dialog(app, "すでに最大値なので使用できません！");
                                                }
                                            }
                                            else
                                            {
                                                cw = 0;
                                                app.dialogFlg = 2;
                                                dialog(app, "使用できません！");
                                            }
                                        }
                                        else if (cm == KEY_DIR_27)    // 宝箱探知機
                                        {
                                            var db = 0;
                                            // dc is the number of chests on this map. Each chest
                                            // slot whose map matches and whose bit is set in de is
                                            // counted as opened in db, over KEY_DIR_18 slots.
                                            var dc = map_item_max_get(app, app.scr_hensu[260]);
                                            // With no chests on this map the result code is 10.
                                            // The else branch works out KEY_DIR_16 or KEY_DIR_6
                                            // from the opened count.
                                            if (dc == 0)
                                                app.scr_hensu[1093] = 10;
                                            else
                                            {
                                                // de holds one opened bit per chest slot, read for
                                                // the area in scr_hensu[299].
                                                var de = tbx_bit_data_get(app, app.scr_hensu[299]);

                                                i1 = 0;
                                                while (i1 < KEY_DIR_18)
                                                {
                                                    // With dc = 3 and two matching slots whose bits are
                                                    // set, db = 2 and one unopened chest is reported.
                                                    if (app.tbox_map_idx_tbl[i1] == app.scr_hensu[260])
                                                        if ((de & (1 << i1)) != 0)
                                                            db += 1;
                                                    i1++;
                                                }

                                                if ((dc - db) > 0)
                                                {
                                                    // The unopened count is stored for the dialog string
                                                    // because scr_hensu[1093] only carries the result
                                                    // kind.
                                                    app.code_put_work[0] = dc - db;
                                                    app.scr_hensu[1093] = KEY_DIR_16;
                                                }
                                                else
                                                    app.scr_hensu[1093] = KEY_DIR_6;
                                            }
                                            app.dialogFlg = 2;

                                            var dg = 0;
                                            if (app.scr_hensu[1093] == KEY_DIR_26)
                                            {
                                                cw = 0;
                                                dialog(app, "ここでは使用できません！");
                                            }
                                            else
                                            {
                                                // dg picks the message: 3 when all are collected, 4
                                                // when some are unopened (with the count), and 0 for
                                                // any other result code.
                                                if (app.scr_hensu[1093] == KEY_DIR_6)
                                                    dg = 3;
                                                else if (app.scr_hensu[1093] == KEY_DIR_16)
                                                    dg = 4;

                                                if (dg == 0)
                                                    dialog(app, "ここには､宝箱はありません･･");
                                                else if (dg == 3)
                                                    dialog(app, "ここの宝箱は全て収集済みです！");
                                                else if (dg == 4)
                                                    dialog(app, string.Format("ここには､開けていない宝箱が{0}個あります！", app.code_put_work[0]));
                                            }
                                        }
                                        else if (cm == 62)    // ロマリア製オーブ
                                        {
                                            // The orb writes 1096 where the travel item writes
                                            // 1094, and leaves encount_off_mode unchanged.
                                            app.scr_hensu[1095] = 0;
                                            app.scr_hensu[1096] = 200;
                                            app.scr_hensu[1096] *= cel_move_cnt;
                                            snd_req_sub(app, KEY_DIR_10, 1);
                                            cy = 1;

                                            // scr_hensu[3] becomes KEY_DIR_28 before the menu
                                            // closes on this frame, the same teardown as the
                                            // travel item.
                                            app.scr_hensu[3] = KEY_DIR_28;
                                            app.scr_hensu[0] = 1;
                                            app.map_rewrite_flg = 1;
                                            app.mnuFlg = 0;
                                            app.scr_hensu[7] = 0;
                                            app.sftKeyChg = 0;
                                            app.sftKeyChg2 = 0;
                                            app.not_flip_cnt = 2;

                                            kill_menu_ret_all(app);

                                            menu_bup_img_delete(app);

                                            shared_data.key_spr_not_draw = 0;
                                        }
                                        else if (cm == KEY_DIR_25 || cm == 73)    // 万能薬
                                        {
                                            h = 4001 + b * 130;
                                            // Effect codes KEY_DIR_25 and 73 cover all rows when
                                            // the code is at least KEY_DIR_4. Restoration is a
                                            // percentage of the cap taken from column 1. A 300 cap
                                            // at 50 gives 150.
                                            if (cm >= KEY_DIR_4)
                                                cu = app.mnuMax;

                                            i3 = 0;
                                            while (i3 < hu)
                                            {
                                                cx2 = 0;

                                                for (i4 = 0; i4 < cu; i4++)
                                                {
                                                    if (cu > 1)
                                                        i2 = i4;
                                                    else
                                                        i2 = app.selUse;

                                                    b = app.shop_item_list[i2];
                                                    if (b < 0)
                                                        continue;

                                                    h = 4001 + b * 130;

                                                    if (chr_para_get(app, b, 6) > 0)
                                                    {
                                                        // cw starts at 3, one for each of status, HP and MP.
                                                        // Each part with nothing to fix takes one off, and
                                                        // any remainder counts as an effect.
                                                        cw = 3;

                                                        // The status part uses the same masks as the poison
                                                        // cure: any of bits 9–13 or 15 set, after which only
                                                        // bit 14 is kept.
                                                        if ((app.scr_hensu[h + KEY_DIR_SC_DN] & 48640) != 0)
                                                            app.scr_hensu[h + KEY_DIR_SC_DN] &= 16384;
                                                        else
                                                            cw--;

                                                        co = chr_para_get(app, b, 8);
                                                        if (chr_para_get(app, b, 6) < co)
                                                        {
                                                            cp = co * item_dat_tbl[app.have_item_list[app.itemIdx]][1] / 100;
                                                            sint_add2(app, app.scr_hensu, h + 14, h + 14 + 1, cp);
                                                            if (chr_para_get(app, b, 6) > co)
                                                                sint_set2(app, app.scr_hensu, h + 14, h + 14 + 1, co);
                                                        }
                                                        else
                                                            cw--;

                                                        co = (short)chr_para_get(app, b, 9);
                                                        if (chr_para_get(app, b, 7) < co)
                                                        {
                                                            // The MP part uses the same column-1 percentage
                                                            // applied to the MP cap from parameter 9.
                                                            cq = (short)(co * item_dat_tbl[app.have_item_list[app.itemIdx]][1] / 100);
                                                            app.scr_hensu[h + KEY_DIR_4] += cq;
                                                            if (chr_para_get(app, b, 7) > co)
                                                                app.scr_hensu[h + KEY_DIR_4] = (short)co;
                                                        }
                                                        else
                                                            cw--;

                                                        // Any remainder of the three parts counts as an
                                                        // effect for this member and is normalised to cw =
                                                        // 1.
                                                        if (cw != 0)
                                                        {
                                                            cw = 1;

                                                            app.cptDrw |= 2;
                                                            if (hy == 0)
                                                            {
                                                                snd_req_sub(app, KEY_DIR_12, 1);
                                                                hy = 1;
                                                            }

                                                            cy = 1;
                                                            cx2++;
                                                        }
                                                    }
                                                }

                                                if (cx2 != 0)
                                                    cc++;
                                                else if (hu > 1)
                                                    break;

                                                i3++;
                                            }

                                            if (cc == 0)
                                            {
                                                app.dialogFlg = 2;
                                                dialog(app, "すでに最大値なので使用できません！");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Items without KEY_DIR_2 in their flag byte reach no
                                        // effect code and are kept.
                                        cw = 0;
                                        app.dialogFlg = 2;
                                        dialog(app, "使用できません！");
                                    }
                                }
                                else if (app.selUse != 0)
                                {
                                    // In mode 4, any row other than the first keeps the item.
                                    cw = 0;
                                }

                                // The generic sound plays only when no effect branch played its
                                // own.
                                if (cy == 0)
                                    snd_req_sub(app, 14, 1);

                                // Consumption happens if any target or pass took effect, even when
                                // cw was zeroed for another member who could not be helped.
                                if (cw != 0 || cx2 > 0 || cc > 0)    // 効果があったら消費
                                {
                                    // Only items whose flag byte has KEY_DIR_18 clear, or
                                    // USER_KEY_BUTTON_MAX set, are removed. Any other item only
                                    // shows a message and is kept.
                                    if ((cg & KEY_DIR_18) == 0 || (cg & USER_KEY_BUTTON_MAX) != 0)
                                    {
                                        // cc passes each used one copy, so item_chk is told to
                                        // remove cc of them. A single use leaves item_chk_cnt
                                        // untouched.
                                        if (cc > 0)
                                            app.item_chk_cnt = cc;

                                        // The count check below runs after item_chk and
                                        // item_reset, so it sees the inventory after removal.
                                        item_chk(app, app.have_item_list[app.itemIdx], 0);
                                        item_reset(app, 3, 2, 1);

                                        // When the last copy is gone, the wait counter holds the
                                        // menu until a key is pressed. It is armed only when no
                                        // dialog was raised and the item is not a job-experience
                                        // one.
                                        if (get_have_item_num(app, app.use_item_num, 0) == 0)
                                        {
                                            if (cz == 0)
                                            {
                                                // The wait is armed only if the menu is still open
                                                // and no dialog was raised this frame, so a message
                                                // is never hidden behind it.
                                                if (app.mnuFlg != 0 && app.dialogFlg == 0)
                                                    app.use_item_wait_cnt = KEY_DIR_6;
                                            }
                                            // The second soft-key layout is reset whenever the
                                            // last copy is gone, whether or not the wait was
                                            // armed.
                                            app.sftKeyChg2 = 0;
                                        }
                                    }
                                    else
                                    {
                                        // Consumable effects on an item whose flags block removal
                                        // end with this message instead.
                                        app.dialogFlg = 2;
                                        dialog(app, "捨てられません！");
                                    }
                                }

                                // not_flip_cnt 1 is set when any message came up during the use.
                                if (app.dialogFlg != 0)
                                {
                                    app.not_flip_cnt = 1;
                                }
                            }
                            else if (i2 >= 2 || (app.max_use_flg == 2 && (app.joyTrg & _KEY_DIR_SOFT1) == 0))
                            {
                                if (i2 == 2)
                                {
                                    snd_req_sub(app, 14, 1);
                                    app.max_use_mode = 0;
                                }
                                else if (i2 == 3)
                                {
                                    snd_req_sub(app, 14, 1);
                                    app.max_use_mode = 1;
                                }
                            }
                            else
                            {
                                // Cancelling clears the selected item and character.
                                snd_req_sub(app, KEY_DIR_1, 1);
                                app.use_item_num = -1;
                                app.use_item_chr = -1;
                                app.item_use_mode = 0;
                                // Without bit 28, cancelling leaves item use and the second
                                // layout. With bit 28 set, only that bit is dropped and bit 7
                                // stays.
                                if ((app.mnuFlg & (1 << 28)) == 0)
                                {
                                    app.mnuFlg &= ~(1 << 7);
                                    app.sftKeyChg2 = 0;
                                }
                                else
                                    app.mnuFlg &= ~(1 << 28);

                                // efe_all_reset is called on every cancel, as on the other exits
                                // from item use.
                                efe_all_reset(0, 0);

                                app.sub_cock_draw_cancel_flg = 0;
                                app.menu_title_cancel = 0;
                            }

                            if (t == 0)
                                app.cptDrw |= 2;
                        }
                        else if (app.item_use_mode != 6 && app.item_use_mode != 2)
                        {
                            // A key in mask 9 that does not move the cursor switches to state 1.
                            // From state 1, key 1 goes back to the last row on the page and key 8
                            // to the second row.
                            if (app.item_dust_flg == 0)
                            {
                                i2 = app.selUse;
                                // item_csr_ctrl3 updates both the row and the page start through
                                // ref, with 4 columns and mnuMax rows.
                                item_csr_ctrl3(app, 4, app.mnuMax, 2, ref app.selUse, ref app.menu_idx_start);

                                if (i2 == app.selUse && (app.joyTrg & 9) != 0)
                                {
                                    snd_req_sub(app, KEY_DIR_SC_DN, 1);
                                    app.item_dust_flg = 1;
                                }
                            }
                            else if ((app.joyTrg & 1) != 0)
                            {
                                snd_req_sub(app, KEY_DIR_SC_DN, 1);
                                app.item_dust_flg = 0;
                                // The page may be short, so the row is clamped to the last entry.
                                app.selUse = app.menu_idx_start + 8 - 1;
                                if (app.selUse >= app.mnuMax)
                                    app.selUse = app.mnuMax - 1;
                            }
                            else if ((app.joyTrg & 8) != 0)
                            {
                                snd_req_sub(app, KEY_DIR_SC_DN, 1);
                                app.item_dust_flg = 0;
                                // Mask 8 from state 1 returns to the second row of the current
                                // page, index menu_idx_start + 1.
                                app.selUse = app.menu_idx_start + 1;
                            }
                        }
                        else
                        {
                            // Modes 6 and 2 skip paging and let sel_ctrl move selUse directly.
                            app.selUse = sel_ctrl(app);
                        }
                    }

                    // A flick keeps the cursor's offset within the page. A pending jump overrides
                    // that offset and is then cleared to -1.
                    if (app.item_use_mode != 6 && app.item_use_mode != 2)
                    {
                        i2 = app.menu_idx_start;

                        i3 = menu_flick_ctrl(app, ref app.menu_idx_start, 8);

                        // A nonzero result means the page moved. Going from start 8 to 16 moves
                        // selUse from 11 to 19, and with mnuMax 18 it is then clamped to 17.
                        if (i3 != 0)
                        {
                            if (app.menu_flick_jump_idx >= 0)
                            {
                                app.selUse = app.menu_idx_start = app.menu_flick_jump_idx;
                                if (app.menu_flick_jump_csr >= 0)
                                    app.selUse = app.menu_flick_jump_csr;
                                app.menu_flick_jump_idx = -1;
                                app.menu_flick_jump_csr = -1;
                            }
                            else
                                app.selUse += (app.menu_idx_start - i2);

                            // Scrolling past a short final page can put the cursor beyond the
                            // list, so it is clamped.
                            if (app.selUse >= app.mnuMax)
                                app.selUse = app.mnuMax - 1;
                        }
                    }
                }
            }
        }
        else if ((app.mnuFlg & 8192) != 0)
        {
            // Skill use has the same armed wait as item use, set when the caster's MP falls below
            // one more cast.
            if (app.use_item_wait_cnt != 0)
            {
                if (app.use_item_wait_cnt > KEY_DIR_1)
                {
                    app.use_item_wait_cnt--;
                }
                if (app.use_item_wait_cnt <= KEY_DIR_1 && (app.joyTrg & 34048) != 0)
                {
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_1, 1);
                    }
                    else
                    {
                        snd_req_sub(app, 14, 1);
                    }

                    app.use_item_wait_cnt = 0;
                    app.use_item_chr = -1;
                    app.use_item_num = -1;
                    app.item_use_mode = 0;

                    // Only bit 13 is cleared, so item-use bits set elsewhere are left alone.
                    app.mnuFlg &= ~(1 << 13);

                    efe_all_reset(0, 0);

                    // Except for menu 6, cancelling returns to character selection and restores
                    // the row and page saved in selOptSta and selEqu.
                    if (app.selMnu != 6)
                    {
                        // selOptSta and selEqu hold the row and page that were active before the
                        // skill list opened.
                        app.show_chr_sel = 1;
                        app.selItm = app.selOptSta;
                        app.menu_idx_start = app.selEqu;
                    }

                    app.menu_title_cancel = 0;
                }
            }
            else
            {
                // Touch handling mirrors the item list, except that a new row confirms at once in
                // mode 6 rather than mode 2.
                i2 = 0;
                if ((app.joyCnt & 1225) == 0 && app.menu_pos_add_x == 0)
                {
                    if (app.item_dust_flg == 2)
                    {
                        if ((app.joyTrg & 1032192) != 0)
                        {
                            app.selItm = get_sc_key_idx(app.joyTrg & 1032192);
                            i2 = 1;
                        }
                    }
                    else if (((app.joyTrg & 1280) == 0) && (app.joyTrg & 4177920) != 0)
                    {
                        ax = get_sc_key_idx(app.joyTrg & 4177920) + app.menu_idx_start;

                        if (app.selUse != ax)
                        {
                            app.selUse = ax;
                            if (app.item_use_mode == 6)
                            {
                                i2 = 1;
                            }
                        }
                        else
                        {
                            i2 = 1;
                        }
                        app.item_dust_flg = 0;
                    }
                    else if ((app.joyTrg & 16777216) != 0)
                    {
                        i2 = 2;
                    }
                }

                // Flick paging follows the same page arithmetic as the item list, with pages of 8
                // and a last-page start in i3.
                if (app.item_use_mode != 6 && app.item_use_mode != 2 && app.item_dust_flg == 0)
                {
                    i3 = app.mnuMax / 8 * 8;
                    if (i3 == app.mnuMax)
                        i3 -= 8;

                    i1 = menu_flick_chk(app, app.menu_idx_start, i3);

                    if (i1 == 2)
                        menu_flick_set(app, 0, app.menu_idx_start, 8, 1);
                    else if (i1 == 3)
                        menu_flick_set(app, i3 / 8, app.menu_idx_start, 8, 1);
                }
                else
                    i1 = 0;

                if (i1 == 0)
                {
                    // State 2 here picks a target row for the skill, with the same back and
                    // confirm rules as the item picker.
                    if (app.item_dust_flg == 2)
                    {
                        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_1, 1);
                            if (backKeyOnFlg == 0)
                                app.item_dust_flg = 0;
                            else
                                app.item_dust_flg = 1;
                        }
                        else if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || i2 != 0)
                        {
                            snd_req_sub(app, 14, 1);

                            if (i2 == 0)
                                app.item_dust_flg = 1;
                            else
                                app.item_dust_flg = 0;

                            // Skill targets come from shop_buy_num_list rather than from the item
                            // list.
                            party_list_set(app, app.shop_buy_num_list, app.selItm, 0);
                        }
                        else
                        {
                            // sel_ctrl moves the target cursor while no confirm or cancel is
                            // pressed.
                            app.selItm = sel_ctrl(app);
                        }
                    }
                    else if (((app.joyTrg & 1280) != 0) || i2 != 0)
                    {
                        // A select key in state 1, or a bit-24 touch, enters state 2 and saves
                        // selItm in selOpt.
                        if (((app.joyTrg & _KEY_DIR_SELECT) != 0 && app.item_dust_flg == 1) || i2 == 2)
                        {
                            snd_req_sub(app, 14, 1);
                            app.item_dust_flg = 2;
                            app.selOpt = app.selItm;
                            sel_ctrl_sub_init(app, 2, app.selItm, 6, 2, 1);
                        }
                        else if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || i2 != 0)
                        {
                            // Skills run in mode 5, or in mode 6 on a row other than the first.
                            if (app.item_use_mode == 5 || ((app.selUse != 0 && app.item_use_mode == 6)))
                            {
                                // ct is the cost of one cast, taken from the caster's MP only on
                                // success or in effects 250 and 178.
                                int ct = 0;

                                int ci;
                                int cw;
                                int cy;
                                int dc;
                                int dd;

                                int cg;

                                int cn = 0;
                                int ck;
                                int cc;

                                app.joy_wait = 3;
                                // In skill mode, have_item_list holds skill ids, so ci indexes
                                // skill_data_tbl.
                                ci = app.have_item_list[app.itemIdx];
                                // Skill table columns used here: 3 is the kind (10 heals), 9 and
                                // 10 are effect codes, 1 feeds the cost, and 4 selects all rows.
                                // ct is the cost and dd the base heal.
                                cw = skill_data_tbl[ci][3];
                                cy = skill_data_tbl[ci][9];
                                dc = skill_data_tbl[ci][10];
                                // The cost comes from the caster's battle position, column 1 of
                                // the skill and the skill id.
                                ct = ace_shouhi_sp_get(app, btl_narabi_idx_get(app, app.use_item_chr), skill_data_tbl[ci][1], ci);
                                // dd is the base heal, computed from the caster's parameter 4. A
                                // later step may replace it with a percentage or with the full
                                // cap.
                                dd = heel_hp_damage_get(app, chr_para_get(app, app.use_item_chr, 4), ci, btl_narabi_idx_get(app, app.use_item_chr));

                                // Heals and the listed cure codes target the selected row, or
                                // every row when column 4 is nonzero. Any other skill runs once
                                // for row 0.
                                if (cw == 10 || cy == KEY_DIR_6 || dc == KEY_DIR_6 || cy == 133 || dc == 133)
                                {
                                    // With column 4 zero and selUse 2, b = 2 and cg = 3, so the
                                    // loop runs once for row 2. Otherwise it covers rows 0 to
                                    // mnuMax - 1.
                                    if (skill_data_tbl[ci][4] == 0)
                                    {
                                        b = app.selUse;
                                        cg = b + 1;
                                    }
                                    else
                                    {
                                        b = 0;
                                        cg = app.mnuMax;
                                    }
                                }
                                else
                                {
                                    b = 0;
                                    cg = 1;
                                }

                                // cn counts targets changed by this cast, and it decides between
                                // the success and failure paths below.
                                cn = 0;

                                i1 = b;
                                while (i1 < cg)
                                {
                                    // shop_buy_num_list maps each row to a character id, and dh is
                                    // that character's 130-entry record.
                                    ck = app.shop_buy_num_list[i1];

                                    var dh = 4001 + ck * 130;

                                    // Code KEY_DIR_6 cures one ailment per target per cast: the
                                    // SYS_KEY_BUTTON_MOVE_END bit if set, otherwise the
                                    // SYS_KEY_BUTTON_OFF bit.
                                    if (cy == KEY_DIR_6 || dc == KEY_DIR_6)
                                    {
                                        if ((app.scr_hensu[dh + KEY_DIR_SC_DN] & SYS_KEY_BUTTON_MOVE_END) != 0)
                                        {
                                            app.scr_hensu[dh + KEY_DIR_SC_DN] &= ~(1 << 10);
                                            cn++;
                                        }
                                        else if ((app.scr_hensu[dh + KEY_DIR_SC_DN] & SYS_KEY_BUTTON_OFF) != 0)
                                        {
                                            app.scr_hensu[dh + KEY_DIR_SC_DN] &= ~(1 << 9);
                                            cn++;
                                        }
                                    }
                                    else if (cy == KEY_DIR_5 || dc == KEY_DIR_5)
                                    {
                                        // This uses the same 40448 mask and 24576 keep-mask as the
                                        // paralysis item.
                                        if ((app.scr_hensu[dh + KEY_DIR_SC_DN] & 40448) != 0)
                                        {
                                            app.scr_hensu[dh + KEY_DIR_SC_DN] &= 24576;
                                            cn++;
                                        }
                                    }
                                    else if (cy == KEY_DIR_3 || dc == KEY_DIR_3)
                                    {
                                        // KEY_DIR_3 cures only the SYS_KEY_BUTTON_OFF ailment,
                                        // clearing bit 9.
                                        if ((app.scr_hensu[dh + KEY_DIR_SC_DN] & SYS_KEY_BUTTON_OFF) != 0)
                                        {
                                            app.scr_hensu[dh + KEY_DIR_SC_DN] &= ~(1 << 9);
                                            cn++;
                                        }
                                    }
                                    else if (cy == KEY_DIR_4 || dc == KEY_DIR_4)
                                    {
                                        // KEY_DIR_4 cures only the SYS_KEY_BUTTON_MOVE_END
                                        // ailment, clearing bit 10.
                                        if ((app.scr_hensu[dh + KEY_DIR_SC_DN] & SYS_KEY_BUTTON_MOVE_END) != 0)
                                        {
                                            app.scr_hensu[dh + KEY_DIR_SC_DN] &= ~(1 << 10);
                                            cn++;
                                        }
                                    }
                                    else if (cy == KEY_DIR_21 || dc == KEY_DIR_21)
                                    {
                                        // KEY_DIR_21 clears bit 13, matching the item with code
                                        // 72.
                                        if ((app.scr_hensu[dh + KEY_DIR_SC_DN] & (1 << 13)) != 0)
                                        {
                                            app.scr_hensu[dh + KEY_DIR_SC_DN] &= ~(1 << 13);
                                            cn++;
                                        }
                                    }
                                    else if (cy == 92 || dc == 92)
                                    {
                                        if ((app.scr_hensu[dh + KEY_DIR_SC_DN] & 48640) != 0)
                                        {
                                            // As with the item version, only bit 14 is kept. Every
                                            // other status bit on the target is cleared, not just
                                            // the ones in the tested mask.
                                            app.scr_hensu[dh + KEY_DIR_SC_DN] &= (1 << 14);
                                            cn++;
                                        }
                                    }
                                    else if (cy == 133)
                                    {
                                        if ((app.scr_hensu[864 + ck] & (1 << 14)) == 0)
                                        {
                                            app.scr_hensu[864 + ck] |= (16384);
                                            // The skill version stores 5 in 1029 + ck when setting
                                            // bit 14. The item version stores 0.
                                            app.scr_hensu[1029 + ck] = 5;
                                            cn++;
                                        }
                                        else if (fly_down_chk(app, btl_narabi_idx_get(app, ck)) != 0)
                                        {
                                            app.scr_hensu[864 + ck] &= ~(16384 & 0xffff);
                                            app.scr_hensu[1029 + ck] = 0;
                                            cn++;
                                        }
                                    }
                                    else
                                    {
                                        // Effect 250 closes the menu at once and returns. The cost
                                        // comes from the member shown at show_chr, and the rest of
                                        // this frame is skipped.
                                        if (cy == 250 || dc == 250)
                                        {
                                            // Matches the travel item except that encount_off_mode
                                            // becomes 1, the caster pays ct and counter 1101 is
                                            // bumped.
                                            app.scr_hensu[1095] = 0;
                                            app.scr_hensu[1094] = 200;
                                            app.scr_hensu[1094] *= cel_move_cnt;
                                            app.scr_hensu[1094] /= cel_move_cnt;
                                            snd_req_sub(app, KEY_DIR_10, 1);

                                            app.scr_hensu[3] = KEY_DIR_23;
                                            app.scr_hensu[0] = 1;
                                            app.map_rewrite_flg = 1;
                                            app.mnuFlg = 0;
                                            app.scr_hensu[7] = 0;
                                            app.sftKeyChg = 0;
                                            app.sftKeyChg2 = 0;
                                            app.not_flip_cnt = 2;
                                            app.encount_off_mode = 1;
                                            // MP sits at record offset KEY_DIR_4. With ct 8 and 20
                                            // MP, 12 remains. The caster row is read from
                                            // shop_item_list, not from shop_buy_num_list.
                                            app.scr_hensu[4001 + app.shop_item_list[(int)app.show_chr] * 130 + KEY_DIR_4] -= (short)ct;

                                            Update_Counter(app, 1101, 1);

                                            kill_menu_ret_all(app);

                                            menu_bup_img_delete(app);

                                            shared_data.key_spr_not_draw = 0;
                                            // Returning ends the frame here, so the rest of the
                                            // target loop and the tail of menu_ctrl do not run.
                                            return;
                                        }
                                        else if (cy == 178 || dc == 178)
                                        {
                                            // The cost is taken before the encounter check, so it
                                            // is spent even when no monster is found.
                                            app.scr_hensu[4001 + app.shop_item_list[(int)app.show_chr] * 130 + KEY_DIR_4] -= (short)ct;
                                            Update_Counter(app, 1101, 1);

                                            app.scr_hensu[317] = -1;
                                            // scr_hensu[317] is reset to -1 first, so any value of
                                            // 0 or more afterwards means encounter_chk_sub chose
                                            // an enemy.
                                            encounter_chk_sub(app, 1);
                                            // Only a found enemy closes the menu and sets
                                            // emy_call_flg. Otherwise the loop goes on with cn
                                            // unchanged, which leads to the no-monster message.
                                            if (app.scr_hensu[317] >= 0)
                                            {
                                                snd_req_sub(app, KEY_DIR_10, 1);
                                                app.map_rewrite_flg = 1;
                                                app.mnuFlg = 0;
                                                app.scr_hensu[7] = 0;
                                                app.sftKeyChg = 0;
                                                app.sftKeyChg2 = 0;
                                                app.not_flip_cnt = 2;

                                                kill_menu_ret_all(app);

                                                menu_bup_img_delete(app);

                                                shared_data.key_spr_not_draw = 0;
                                                // emy_call_flg 1 is set after the menu teardown, so
                                                // the encounter starts with the menu already closed.
                                                app.emy_call_flg = 1;

                                                app.menu_title_cancel = 0;
                                                return;
                                            }
                                        }
                                    }

                                    // Healing needs kind 10, a positive base amount, no KEY_DIR_5
                                    // effect code and a target whose HP is above zero. The cap is
                                    // clamped to 9999.
                                    if (cw == 10 && dd > 0 && cy != KEY_DIR_5 && dc != KEY_DIR_5 && sint_get2(app, app.scr_hensu, dh + 14, dh + 14 + 1) > 0)
                                    {
                                        // The heal cap is parameter 8, limited to 9999 even if the
                                        // parameter is larger.
                                        cc = chr_para_get(app, ck, 8);

                                        if (cc > 9999)
                                            cc = 9999;

                                        // Effect 59 heals a percentage of the cap from column 8,
                                        // so a cap of 480 at 30 gives 144. Effect 92 heals up to
                                        // the full cap.
                                        if (skill_data_tbl[ci][9] == 59)
                                            dd = cc * skill_data_tbl[ci][8] / 100;
                                        else
                                        {
                                            if (skill_data_tbl[ci][9] == 92)
                                                dd = cc;
                                        }

                                        // Healing runs only below the cap. A target already full
                                        // adds nothing to cn.
                                        if (sint_get2(app, app.scr_hensu, dh + 14, dh + 14 + 1) < cc)
                                        {
                                            sint_add2(app, app.scr_hensu, dh + 14, dh + 14 + 1, dd);

                                            // HP 470 with cap 480 and dd 50 reaches 520 and is cut
                                            // back to 480, which still counts as a change.
                                            if (sint_get2(app, app.scr_hensu, dh + 14, dh + 14 + 1) > cc)
                                                sint_set2(app, app.scr_hensu, dh + 14, dh + 14 + 1, cc);

                                            cn++;
                                        }
                                    }
                                    i1++;
                                }

                                // A redraw is requested after every cast attempt, successful or
                                // not.
                                app.cptDrw |= 2;
                                if (cn == 0)
                                {
                                    app.dialogFlg = 2;

                                    // The cure codes report "cannot use" only when the skill has
                                    // no heal amount. Effect 178 reports no monster nearby, and
                                    // any other failure reports values already at maximum.
                                    if ((cy == 133 || cy == KEY_DIR_5 || cy == KEY_DIR_6 || cy == KEY_DIR_3 || cy == KEY_DIR_4 || cy == KEY_DIR_21) && dd == 0)
                                        dialog(app, "使用できません！");
                                    else if (cy == 178)
                                        dialog(app, "近くに魔物はいないようです｡");
                                    else
                                        dialog(app, "すでに最大値なので使用できません！");

                                    // The failure sound is requested after the message.
                                    snd_req_sub(app, 14, 1);
                                }
                                else
                                {
                                    snd_req_sub(app, KEY_DIR_12, 1);

                                    // Counter 1101 goes up once per successful cast here. Effects
                                    // 250 and 178 bump it on their own paths.
                                    Update_Counter(app, 1101, 1);

                                    app.use_item_wait_cnt = 0;
                                    // The cost is taken only on success. If what remains is below
                                    // one more cast, the wait is armed so the skill cannot be
                                    // chosen again.
                                    app.scr_hensu[4001 + app.shop_item_list[(int)app.show_chr] * 130 + KEY_DIR_4] -= (short)ct;
                                    if (app.scr_hensu[4001 + app.shop_item_list[(int)app.show_chr] * 130 + KEY_DIR_4] < ct)
                                    {
                                        if (app.mnuFlg != 0 && app.dialogFlg == 0)
                                        {
                                            app.use_item_wait_cnt = KEY_DIR_6;
                                        }
                                    }
                                }

                                // not_flip_cnt 1 is set when any message came up during the cast.
                                if (app.dialogFlg != 0)
                                {
                                    app.not_flip_cnt = 1;
                                }
                            }
                        }

                        // This runs after a use as well, so mode 6 with the first row leaves skill
                        // mode on the same frame.
                        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0 || ((app.selUse == 0 && app.item_use_mode == 6)))
                        {
                            // Back from skill mode clears bit 13 and resets item_use_mode, and the
                            // restore below returns to character selection.
                            snd_req_sub(app, KEY_DIR_1, 1);
                            app.mnuFlg &= ~(1 << 13);

                            app.item_use_mode = 0;

                            efe_all_reset(0, 0);

                            if (app.selMnu != 6)
                            {
                                app.show_chr_sel = 1;
                                app.selItm = app.selOptSta;
                                app.menu_idx_start = app.selEqu;
                            }

                            app.menu_title_cancel = 0;
                        }

                        // The redraw is requested whether the frame confirmed, cast, cancelled or
                        // did nothing.
                        app.cptDrw |= 2;
                    }
                    else if (app.item_use_mode != 6 && app.item_use_mode != 2)
                    {
                        if (app.item_dust_flg == 0)
                        {
                            i2 = app.selUse;
                            item_csr_ctrl3(app, 4, app.mnuMax, 2, ref app.selUse, ref app.menu_idx_start);

                            if (i2 == app.selUse && (app.joyTrg & 9) != 0)
                            {
                                snd_req_sub(app, KEY_DIR_SC_DN, 1);
                                app.item_dust_flg = 1;
                            }
                        }
                        else if ((app.joyTrg & 1) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_SC_DN, 1);
                            app.item_dust_flg = 0;
                            app.selUse = app.menu_idx_start + 8 - 1;
                            if (app.selUse >= app.mnuMax)
                                app.selUse = app.mnuMax - 1;
                        }
                        else if ((app.joyTrg & 8) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_SC_DN, 1);
                            app.item_dust_flg = 0;
                            app.selUse = app.menu_idx_start + 1;
                        }
                    }
                    else
                    {
                        app.selUse = sel_ctrl(app);
                    }
                }

                // After any cursor change, flick paging keeps selUse on the same offset within the
                // page and clamps it to the list.
                if (app.item_use_mode != 6 && app.item_use_mode != 2)
                {
                    i2 = app.menu_idx_start;

                    i3 = menu_flick_ctrl(app, ref app.menu_idx_start, 8);
                    if (i3 != 0)
                    {
                        if (app.menu_flick_jump_idx >= 0)
                        {
                            app.selUse = app.menu_idx_start = app.menu_flick_jump_idx;
                            if (app.menu_flick_jump_csr >= 0)
                                app.selUse = app.menu_flick_jump_csr;
                            app.menu_flick_jump_idx = -1;
                            app.menu_flick_jump_csr = -1;
                        }
                        else
                            app.selUse += (app.menu_idx_start - i2);

                        if (app.selUse >= app.mnuMax)
                            app.selUse = app.mnuMax - 1;
                    }
                }
            }
        }
        else if ((app.mnuFlg & KEY_DIR_2) != 0)
        {
            // An open submenu requests a redraw every frame.
            app.cptDrw |= 2;

            // Back can also be requested through menu_ret_req_flg. It is blocked while
            // menu_ret_cancel_flg is set or the menu is sliding.
            if (((app.joyTrg & _KEY_DIR_SOFT1) != 0 || menu_ret_req_flg != 0)
                && menu_ret_cancel_flg == 0 && app.menu_pos_spd_x == 0)
            {
                // The request flag is consumed here, so one request triggers only one back step.
                menu_ret_req_flg = 0;

                // With USER_KEY_BUTTON_MAX set, back only closes that inner layer. In the battle
                // phase it also hands control back to battle.
                if ((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0)
                {
                    snd_req_sub(app, KEY_DIR_1, 1);
                    // The test uses USER_KEY_BUTTON_MAX and the clear uses bit 6. Both must name
                    // the same bit for the inner layer to close.
                    app.mnuFlg &= ~(1 << 6);
                    if (app.gamPha == KEY_DIR_20)
                    {
                        app.battle_flg = true;
                    }
                }
                else
                {
                    // In phase 10, bit 3 of cptDrw is requested before the submenu handles back.
                    if (app.gamPha == 10)
                        app.cptDrw |= 8;

                    // menu_exec with 2 passes the back request to the active submenu, and
                    // menu_exec with 0 gives its normal frame.
                    menu_exec(app, 2);

                    // menu_ret_snd_cancel_flg suppresses the back sound once and is then cleared.
                    if (menu_ret_snd_cancel_flg == 0)
                        snd_req_sub(app, KEY_DIR_1, 1);
                    else
                        menu_ret_snd_cancel_flg = 0;

                    // delegate_idx 0 after menu_exec means the submenu has fully closed. What
                    // follows depends on how it was entered.
                    if (delegate_idx == 0)
                    {
                        // In the battle phase, closing the submenu closes the whole menu and
                        // restores the battle cursor and status display, as the btl_jump close
                        // does.
                        if (app.gamPha == KEY_DIR_20)
                        {
                            app.mnuFlg = 0;
                            app.map_rewrite_flg = 1;
                            app.scr_hensu[7] = 0;

                            // Clearing this trigger bit stops the key that closed the menu from
                            // reaching later code this frame.
                            app.joyTrg &= ~((long)1 << 8);
                            app.not_flip_cnt = 2;
                            app.btl_jump = 0;
                            app.sftKeyChg = 0;
                            app.sftKeyChg2 = 0;

                            sel_ctrl_sub_init(app, 2, app.selBtlBk, 6, 3, 1);
                            app.ply_stat_draw_flg = 1;
                            app.sync_time = 0x50;
                            app.ply_stat_draw_flg = 2;

                            menu_bup_sub_img_del(app);
                        }
                        else if (app.kakin_jump_flg != 0 || app.review_flg != 0)
                        {
                            app.sftKeyChg = 3;
                            app.sftKeyChg2 = 0;
                            app.review_flg = 0;
                            app.kakin_jump_flg = 0;
                            app.map_rewrite_flg = 1;
                            app.mnuFlg = 0;
                            app.cptDrw &= ~32;
                            app.scr_hensu[7] = 0;
                            app.joyTrg &= ~((long)1 << 8);

                            // The selections saved in selEqu, selUse and selSubMnu are restored
                            // before the purchase screen starts.
                            app.selSys = app.selEqu;
                            app.selGrp = app.selUse;
                            app.selAsk = app.selSubMnu;
                            kakin_sel_ctrl_init(app, app.selGrp);
                        }
                        else if (app.scut_save_flg != 0)
                        {
                            app.scut_save_flg = 0;
                            // Setting menu_act_time to 1 closes the whole menu on the next frame
                            // through the countdown branch.
                            app.menu_act_time = 1;
                            app.not_flip_cnt = 1;
                        }
                        else if (app.scut_kakin_flg != 0)
                        {
                            app.scut_kakin_flg = 0;
                            app.menu_act_time = 1;
                            app.not_flip_cnt = 1;
                        }
                        else
                        {
                            // This clears bit 4, while the branch is entered on KEY_DIR_2. Both
                            // must name the same bit for control to return to the top-level grid.
                            app.mnuFlg &= ~(1 << 4);
                            app.map_rewrite_flg = 1;
                            app.sftKeyChg2 = 0;
                        }
                    }
                }
            }
            else
            {
                // Without a back request, the submenu gets its normal frame.
                menu_exec(app, 0);
            }
        }
        else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
        {
            snd_req_sub(app, KEY_DIR_1, 1);

            // Back from character selection returns to the menu grid. Otherwise menu_act_time 1
            // closes the menu on the next frame.
            if (app.show_chr_sel != 0)
            {
                app.show_chr_sel = 0;
                sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                app.sftKeyChg2 = 0;
            }
            else
                app.menu_act_time = 1;
        }
        else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || ((app.joyTrg & 52613332992L) != 0 && app.menu_act_time == 0))
        {
            // x2 becomes 1 when the chosen menu is locked, which stops it from opening.
            int x2 = 0;
            i1 = 0;
            // Without the select key, touches choose the share button (i1 2), the party switch (i1
            // 3) or a menu tile.
            if ((app.show_chr_sel == 0) && (app.joyTrg & _KEY_DIR_SELECT) == 0)
            {
                if ((app.joyTrg & _KEY_DIR_20) != 0)
                {
                    i1 = 2;
                }
                else if ((app.joyTrg & _KEY_DIR_21) != 0)
                {
                    i1 = 3;
                }
                else
                {
                    // A grid tile touch clears both the share and the team-switch focus before
                    // moving to the tile.
                    i2 = get_sc_key_idx(app.joyTrg & _KEY_DIR_NUM);
                    twitter_button_flg = 0;
                    app.btl_team_chg_flg = 0;
                    if (app.selMnu != i2)
                    {
                        app.selMnu = i2;

                        sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                    }
                }
            }
            else if ((app.show_chr_sel != 0) && (app.joyTrg & _KEY_DIR_SELECT) == 0)
            {
                // With touch_mode 0, a touch on a new character only moves focus (i1 = 1).
                // Otherwise i1 stays 0 and the submenu opens for that character below.
                if ((app.joyTrg & 1032192) != 0)
                {
                    i2 = get_sc_key_idx(app.joyTrg & 1032192);
                    if (app.show_chr != i2)
                    {
                        app.show_chr = (sbyte)i2;

                        if (touch_mode == 0)
                        {
                            snd_req_sub(app, KEY_DIR_SC_DN, 1);
                            i1 = 1;
                        }
                    }
                }
                else if ((app.joyTrg & 1072693248) != 0)
                {
                    // Tiles in this mask are offset by 6 from their menu index.
                    i2 = get_sc_key_idx(app.joyTrg & 1072693248) - 6;
                    if (app.selMnu != i2)
                    {
                        app.selMnu = i2;

                        sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                        app.show_chr_sel = 0;

                        if (touch_mode == 0)
                        {
                            i1 = 1;
                            snd_req_sub(app, KEY_DIR_SC_DN, 1);
                        }
                    }
                    else
                    {
                        // Touching the tile that is already selected sets i1 = 1, so nothing opens
                        // this frame.
                        i1 = 1;
                    }
                }
            }

            // i1 = 1 means a touch only moved focus, so nothing is opened this frame.
            if (i1 == 0 || i1 == 2 || i1 == 3)
            {
                // The order must match selMnu values 0–9, because the array is indexed by selMnu
                // directly.
                var p7 = new gameSystem.Delegate[]{menu_item_init, menu_skill_init, menu_team_init, menu_senryaku_init,
                menu_memo_init, menu_soubi_init, menu_stat_init, menu_help_init, menu_sys_init, menu_kakin_init};

                // Opening from the grid needs no transition running and focus on the grid rather
                // than on characters.
                if (app.show_chr_sel == 0 && app.menu_act_time == 0)
                {
                    // The share action runs from a select key while twitter_button_flg has focus,
                    // or from its touch (i1 = 2), and sends analytics index 92.
                    if ((twitter_button_flg != 0 && i1 == 0) || i1 == 2)
                    {
                        snd_req_sub(app, 14, 1);
                        twitter_req(app, 0);
                        analytics_send_idx(app, 92, 1);
                    }
                    else if ((app.btl_team_chg_flg != 0 && i1 == 0) || i1 == 3)
                    {
                        // Cycles the lead party through the three slots, skipping any slot whose
                        // first entry is -1. At least one slot must be filled or this loop never
                        // ends.
                        i2 = app.scr_hensu[7943];
                        do
                        {
                            app.scr_hensu[7943]++;
                            if (app.scr_hensu[7943] >= 3)
                                app.scr_hensu[7943] -= 3;

                        } while (app.scr_hensu[7931 + app.scr_hensu[7943] * 4] == -1);

                        // The sound plays only if the lead slot changed, so a single filled slot
                        // cycles back to itself silently.
                        if (i2 != app.scr_hensu[7943])
                        {
                            snd_req_sub(app, 14, 1);
                        }
                    }
                    else
                    {
                        // x2 = 1 blocks opening. That happens for menu 9 when crack_flg is set, or
                        // when main_menu_lock_chk returns 0.
                        if ((app.selMnu == 9 && shared_data.crack_flg != 0) || main_menu_lock_chk(app, app.selMnu) == 0)
                        {
                            x2 = 1;
                        }

                        if (x2 == 0)
                        {
                            snd_req_sub(app, 14, 1);

                            // Clearing cptDrw bit 3 and setting KEY_DIR_2 moves the next frame
                            // into the submenu branch.
                            app.cptDrw &= ~(1 << 3);
                            app.mnuFlg |= KEY_DIR_2;

                            // Submenu cursors and item state are reset before the init delegate
                            // runs, so each submenu opens fresh.
                            app.itemIdxSta = 0;
                            app.itemIdx = 0;

                            app.show_stat_sel = 0;

                            app.show_chr = 0;
                            app.selGrp = 0;
                            app.selSys = 0;

                            app.selCurPos = -1;
                            app.selCurSubPos = -1;

                            app.item_use_mode = 0;
                            app.use_item_num = -1;
                            app.use_item_chr = -1;

                            app.selEqu = 0;
                            app.selUse = 0;
                            app.selSubMnu = 0;
                            app.sftKeyChg2 = 0;

                            if (app.gamPha == 10)
                                app.cptDrw |= 2;

                            // selMnu indexes the ten-entry p7 directly, so it must be 0–9 when
                            // this runs.
                            p7[app.selMnu](app);
                        }
                    }
                }
                else if (app.show_chr_sel != 0)
                {
                    // Opening from character selection skips the lock check and the cursor reset,
                    // so the submenu keeps the current show_chr.
                    snd_req_sub(app, 14, 1);

                    app.mnuFlg |= KEY_DIR_2;
                    p7[app.selMnu](app);
                }
            }
        }
        else if (app.show_chr_sel == 0 && app.menu_act_time == 0)
        {
            // With no key or touch this frame, held keys in joyCnt move focus between the grid,
            // the share button and the team switch.
            if (twitter_button_flg != 0)
            {
                if ((app.joyCnt & 1) != 0)
                {
                    snd_req_sub(app, KEY_DIR_SC_DN, 1);
                    // Mask 1 from the share button moves focus to menu 7, and mask 8 moves it to
                    // the team switch.
                    app.selMnu = 7;
                    sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                    twitter_button_flg = 0;
                }
                else if ((app.joyCnt & 8) != 0)
                {
                    snd_req_sub(app, KEY_DIR_SC_DN, 1);
                    twitter_button_flg = 0;
                    app.btl_team_chg_flg = 1;
                }
            }
            else if (app.btl_team_chg_flg != 0)
            {
                if ((app.joyCnt & 1) != 0)
                {
                    snd_req_sub(app, KEY_DIR_SC_DN, 1);

                    // When sys_save[72] is nonzero, mask 1 from the team switch moves focus to the
                    // share button. Otherwise it goes to menu 5.
                    if (app.sys_save[72] != 0)
                    {
                        twitter_button_flg = 1;
                        app.btl_team_chg_flg = 0;
                    }
                    else
                    {
                        app.selMnu = 5;
                        sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                        app.btl_team_chg_flg = 0;
                    }
                }
                else if ((app.joyCnt & 8) != 0)
                {
                    snd_req_sub(app, KEY_DIR_SC_DN, 1);
                    // Mask 8 from the team switch returns focus to menu 0.
                    app.selMnu = 0;
                    sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                    app.btl_team_chg_flg = 0;
                }
            }
            else
            {
                // i2 keeps the selection from before sel_ctrl, so i2 / 5 is its row: 0 for menus
                // 0–4 and 1 for 5–9.
                i2 = app.selMnu;
                app.selMnu = sel_ctrl(app);
                if (app.sys_save[72] != 0)
                {
                    if (i2 / 5 == 1 && ((app.joyCnt & 8) != 0))
                    {
                        twitter_button_flg = 1;
                    }
                    else if (i2 / 5 == 0 && ((app.joyCnt & 1) != 0))
                    {
                        app.btl_team_chg_flg = 1;
                    }
                }
                else if ((i2 / 5 == 0 && ((app.joyCnt & 1) != 0)) || (i2 / 5 == 1 && ((app.joyCnt & 8) != 0)))
                {
                    app.btl_team_chg_flg = 1;
                }
            }
        }
        else if (app.show_chr_sel != 0 && (app.joyCnt & 192) != 0)
        {
            // While focus is on characters, joyCnt mask 192 lets sel_ctrl pick show_chr.
            app.show_chr = (sbyte)sel_ctrl(app);
        }

        // In phase 10, with mnuFlg exactly equal to KEY_DIR_18, bit 0 of cptDrw is also requested.
        if (app.gamPha == 10 && app.mnuFlg == KEY_DIR_18)
        {
            app.cptDrw |= 1;
        }

        // Every mnuFlg bit is copied into cptDrw each frame, so any open menu state also requests
        // its drawing.
        app.cptDrw |= app.mnuFlg;
    }
}
