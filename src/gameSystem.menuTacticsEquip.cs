public partial class gameSystem {
    private void menu_tactics_ctrl(gameSystem.GameLib app)
    {
        // Runs one frame of input for the tactics screen. While selGrp is 0 the cursor moves over
        // member rows: row 0 is the whole team and rows 1..player_max are members. selOpt 1 moves
        // focus to the team button. While selGrp is non-zero the cursor moves in the three-row
        // tactic list instead. The local action records what a touch key decided this frame, so
        // that the branches below can treat it like a button press.
        int keyIdx;
        int prevTeam;
        int prevSel;
        int action = 0;
        // Touch keys are only read when no joyCnt bit in mask 1225 is held, so a held button
        // always wins over a tap in the same frame.
        if ((app.joyCnt & 1225L) == 0L)
        {
            if ((app.joyTrg & 1032192L) != 0L)
            {
                // get_sc_key_idx turns the touched key into a row index. Tapping a new row moves
                // the cursor there (action 2), and tapping the row already selected acts as a
                // select press (action 1).
                keyIdx = this.get_sc_key_idx(app.joyTrg & 1032192L);
                if (app.selSys != keyIdx)
                {
                    app.selSys = keyIdx;
                    // The selector is sized player_max + 1 because the row list is the "all" row
                    // plus one row per member.
                    this.sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);
                    this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                    action = 2;
                }
                else
                {
                    action = 1;
                }
                app.selOpt = 0;
            }
            else if ((app.joyTrg & _KEY_DIR_8) != 0L)
            {
                // Action 3 stands for a tap on the team button, which takes the same path as
                // selecting the team button with the cursor.
                action = 3;
                app.selOpt = 0;
            }
        }
        if (action == 2)
        {
            // After a tap moves the cursor, the tactic list is re-aimed at the tactic stored for
            // the newly chosen row.
            this.tactics_cur_init(app);
        }
        if ((app.selGrp == 0) || (action == 3))
        {
            if (action != 2)
            {
                if ((((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (action == 1)) || (action == 3))
                {
                    this.snd_req_sub(app, 14, 1);
                    if ((action == 3) || (((app.joyTrg & _KEY_DIR_SELECT) != 0L) && (app.selOpt == 1)))
                    {
                        int team;
                        // selUse holds the team as team * 2 + 1, so halving it gives the team
                        // index. For example, selUse 3 gives team 1.
                        team = prevTeam = app.selUse / 2;
                        // Moves to the next team modulo 3, skipping any team whose first party
                        // slot (scr_hensu[7931 + team * 4]) is -1. If the loop comes back to the
                        // starting team, prevTeam equals team and nothing is reset.
                        do
                        {
                            team++;
                            if (team >= 3)
                            {
                                team -= 3;
                            }
                        }
                        while (app.scr_hensu[7931 + (team * 4)] == -1);
                        if (prevTeam != team)
                        {
                            this.snd_req_sub(app, 14, 1);
                            app.selUse = (team * 2) + 1;
                            app.player_max = 0;
                            // Recounts the members of the new team as the slots among its four
                            // that hold a non-negative value. The row selector is then rebuilt
                            // from row 0 for that count.
                            for (int i = 0; i < 4; i++)
                            {
                                if (app.scr_hensu[7931 + (((app.selUse / 2) * 4) + i)] >= 0)
                                {
                                    app.player_max++;
                                }
                            }
                            app.selGrp = 0;
                            app.selSys = 0;
                            this.sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);
                        }
                    }
                    else
                    {
                        // Select on a member row, or a tap on the row already selected, opens the
                        // tactic list for that row.
                        app.selGrp = 1;
                        this.tactics_cur_init(app);
                    }
                }
                else if (action == 0)
                {
                    // With focus on the rows, a wrap of the selector switches focus to the team
                    // button. This happens when the cursor wraps from row 0 to the last row while
                    // joyCnt bit 1 is held, or from the last row to row 0 while bit 8 is held. Any
                    // other move only re-aims the tactic list.
                    if (app.selOpt == 0)
                    {
                        prevSel = app.selSys;
                        app.selSys = this.sel_ctrl(app);
                        if (prevSel != app.selSys)
                        {
                            if (((prevSel == 0) && (app.selSys == app.player_max)) && ((app.joyCnt & 1L) != 0L))
                            {
                                app.selOpt = 1;
                            }
                            else if (((prevSel == app.player_max) && (app.selSys == 0)) && ((app.joyCnt & 8L) != 0L))
                            {
                                app.selOpt = 1;
                            }
                            else
                            {
                                this.tactics_cur_init(app);
                            }
                        }
                    }
                    else if ((app.joyTrg & 1L) != 0L)
                    {
                        app.selOpt = 0;
                        app.selSys = app.player_max;
                        this.sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);
                        this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                    }
                    else if ((app.joyTrg & 8L) != 0L)
                    {
                        app.selOpt = 0;
                        app.selSys = 0;
                        this.sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);
                        this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                    }
                }
            }
        }
        else if (action == 0)
        {
            // Analog scrolling is handled only while drag button 0 is not being dragged. Otherwise
            // the normal list cursor runs.
            if (((app.joy & _KEY_DIR_ANA_ALL3) != 0L) && (this.drag_button_stat_chk(0) == 0))
            {
                // Keeps the cursor at the same visible row while the analog stick moves the
                // window. For example, itemIdx 3 with itemIdxSta 1 gives offset 2. If the window
                // moves to 2, the cursor becomes 4.
                int offset = app.itemIdx - app.itemIdxSta;
                this.analog_item_start_idx_move(app, 2, KEY_DIR_24, 0xcc, 0x41, 0, app.have_item_list_max, 3, 1, ref app.itemIdxSta);
                app.itemIdx = app.itemIdxSta + offset;
                this.drag_button_idx_chk(0, app.itemIdxSta);
            }
            else
            {
                app.itemIdx = this.item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 3, 0);
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
                {
                    int member;
                    int grp;
                    int chrBase;
                    this.snd_req_sub(app, 14, 1);
                    // Row 0 writes the chosen tactic index to every member of the team. Any other
                    // row writes only to member selSys - 1. Selecting a tactic always returns to
                    // the member rows.
                    if (app.selSys == 0)
                    {
                        member = 0;
                        while (member < app.player_max)
                        {
                            grp = app.scr_hensu[7931 + (((app.selUse / 2) * 4) + member)];
                            // Each character owns a 130-entry block of scr_hensu starting at
                            // 0xfa1, and offset 0x6d in that block holds the tactic index. For
                            // example, character 2 gives 4001 + 260 + 109 = 4370.
                            chrBase = 0xfa1 + (grp * 130);
                            app.scr_hensu[chrBase + 0x6d] = (short) app.itemIdx;
                            member++;
                        }
                    }
                    else
                    {
                        grp = app.scr_hensu[7931 + (((app.selUse / 2) * 4) + (app.selSys - 1))];
                        chrBase = 0xfa1 + (grp * 130);
                        app.scr_hensu[chrBase + 0x6d] = (short) app.itemIdx;
                    }
                    app.selGrp = 0;
                }
                else
                {
                    this.item_csr_ctrl(app, 3, app.have_item_list_max, 1);
                    this.drag_button_idx_chk(0, app.itemIdxSta);
                }
            }
        }
    }
    /// <summary>
    /// Draws the tactics screen from the same selSys, selOpt, selGrp and itemIdx state that
    /// menu_tactics_ctrl updates. Nothing in the game state changes here.
    /// </summary>
    private void menu_tactics_draw(gameSystem.GameLib app)
    {
        // Holds three strings per tactic, so tactic n uses entries n * 3 to n * 3 + 2. Fifteen
        // entries give five tactics, and itemIdx must stay in 0..4.
        string[] tacticsText = new string[] { 
            "全力で戦え！", "攻撃○　スキル◎　道具Ｘ", "スキルを多用し戦う。", "バランス重視で！", "攻撃○　スキル○　道具△", "攻守バランス良く戦う。", "殴りに専念しろ！", "攻撃◎　スキルＸ　道具Ｘ", "物理こうげきのみで戦う。", "体力に気をつけろ！", "攻撃△　スキル○　道具○", "ＨＰを良くみて、戦う。", "防御重視で！", "攻撃△　スキル○　道具○", "サポート・回復行動重視。"
         };
        this.setFont(0, KEY_DIR_6);
        this.set_font_kind(1);
        for (int i = 0; i < (app.player_max + 1); i++)
        {
            int flg = 4;
            int curtp = 1;
            this.__setColor(app, 0xffffff);
            this.setShadowColor(app, 0);
            // The selected row is drawn in yellow. Flag 0x4000 is set only while the rows have
            // focus. Once the tactic list is open, the flag is cleared again (-16385 is ~0x4000)
            // and cursor type 2 marks the row whose tactic is being chosen.
            if ((i == app.selSys) && (app.selOpt == 0))
            {
                flg |= 0x4000;
                if (app.selGrp != 0)
                {
                    flg &= -16385;
                    curtp = 2;
                }
                this.__setColor(app, 0xffff00);
            }
            // The last argument, 14 + i, gives each row its own touch id, which lines up with the
            // touch-key indices read in menu_tactics_ctrl.
            this.draw_win_cur_area(app, 60, KEY_DIR_SHARP + (i * KEY_DIR_SHARP), 0xa6, KEY_DIR_26, flg, curtp, 100, (long) (14 + i));
            if (i == 0)
            {
                this.drawString_sub(app, "ぜんいん", 0x8f, 0x3a + (i * KEY_DIR_MAX), 9);
            }
            else
            {
                int chr = app.scr_hensu[7931 + (((app.selUse / 2) * 4) + (i - 1))];
                this.drawString_sub(app, this.get_chr_name(app, chr), 0x8f, 0x3a + (i * KEY_DIR_SHARP), 9);
            }
        }
        this.draw_ptn(app, 2, 8, 0x11c);
        this.draw_ptn(app, 3, 0xd8, 0x128);
        this.draw_ptn(app, 2, 8, 0x164);
        int teamFlg = 4;
        int teamCurtp = 1;
        this.__setColor(app, 0xffffff);
        this.setShadowColor(app, 0);
        // The team button is highlighted only when it has focus (selOpt non-zero) and the sys_save
        // setting at KEY_DIR_17 is non-zero.
        if ((app.selOpt != 0) && (app.sys_save[KEY_DIR_17] != 0))
        {
            this.__setColor(app, 0xffff00);
            teamFlg |= 0x4000;
        }
        this.draw_win_cur_area(app, KEY_DIR_14, 0x134, 0xb8, KEY_DIR_22, 0, 0, teamFlg, teamCurtp, 100, (long) 0x16L);
        this.__setColor(app, 0xffffff);
        // The team number is shown 1-based, so selUse 3 (team 1) is drawn as team 2.
        this.drawString_sub(app, "チーム" + this.get_str_large_num(app, (app.selUse / 2) + 1, 1), KEY_ALL_WORK_IDX, 0x13a, 9);
        this.drawString_sub(app, tacticsText[app.itemIdx * 3] + tacticsText[(app.itemIdx * 3) + 1], 260, 300, 8);
        this.drawString_sub(app, tacticsText[(app.itemIdx * 3) + 2], 260, 328, 8);
        this.drag_area_set(0, 0x110, KEY_DIR_4, 390, 0x124, 0, KEY_DIR_ANA_ALL, 3, 1, 390, 0x44, 0, USER_KEY_BUTTON_MAX);
        int endx = -1;
        // item_list_draw receives an endx of -2 while the rows have focus and -1 while the tactic
        // list is being used.
        if (app.selGrp == 0)
        {
            endx = -2;
        }
        this.item_list_draw(app, 0x110, 0x44, 390, USER_KEY_BUTTON_MAX, 0, 0x44, app.have_item_list, tacticsText, ref app.itemIdxSta, 3, app.have_item_list_max, 1, app.itemIdx, endx, 0, -1);
        // The scroll bar range is the list length minus 2, and never less than 0, at 65 pixels per
        // step. For example, 5 tactics give a range of 195 pixels, with the thumb at 65 *
        // itemIdxSta.
        int barMax = app.have_item_list_max - 2;
        if (barMax < 0)
        {
            barMax = 0;
        }
        this.draw_item_bar_analog(app, 690, 0x42, 0xcc, 65 * barMax, 0x41, 65 * app.itemIdxSta);
        this.setFont(0, KEY_DIR_10);
        this.set_font_kind(0);
    }
    /// <summary>
    /// Handles back on the tactics screen. If the tactic list is open, it closes the list and keeps
    /// the row cursor where it was. Otherwise it sets the main menu cursor to entry 3 and pops this
    /// menu with kill_menu.
    /// </summary>
    private void menu_tactics_ret(gameSystem.GameLib app)
    {
        if (app.selGrp != 0)
        {
            app.selGrp = 0;
            this.sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);
        }
        else
        {
            app.sftKeyChg2 = 0;
            app.sub_cock_draw_cancel_flg = 0;
            app.menu_title = "さくせん";
            app.selMnu = 3;
            this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);	// メインメニューのカーソルに戻す
            kill_menu();
        }
    }
    /// <summary>
    /// Points itemIdx at the tactic stored for the current row. Row 0 always starts at tactic 0,
    /// while a member row reads offset 0x6d of that member's block. It then moves the three-row
    /// window so that the cursor is visible.
    /// </summary>
    private void tactics_cur_init(gameSystem.GameLib app)
    {
        int grp = app.scr_hensu[7931 + ((app.selUse / 2) * 4) + (app.selSys - 1)];
        int chrBase = 0xfa1 + (grp * 130);
        if (app.selSys == 0)
        {
            app.itemIdx = 0;
        }
        else
        {
            app.itemIdx = app.scr_hensu[chrBase + 0x6d];
        }
        // If the cursor is below the window, the window moves so that the cursor is on its bottom
        // row. For example, itemIdx 4 with itemIdxSta 0 makes itemIdxSta 2, showing 2..4. If the
        // cursor is above the window, the window starts at the cursor.
        if (app.itemIdx >= (app.itemIdxSta + 3))
        {
            app.itemIdxSta = (app.itemIdx - 3) + 1;
        }
        else if (app.itemIdx < app.itemIdxSta)
        {
            app.itemIdxSta = app.itemIdx;
        }
        // The drag button is rebuilt on every re-aim so that its position matches the new
        // itemIdxSta.
        this.drag_button_init(0, 1, 390, USER_KEY_BUTTON_MAX, app.have_item_list_max, 3, 1, app.itemIdxSta);
    }
    /// <summary>
    /// Opens the equipment menu. It builds shop_item_list as the list of characters to show, resets
    /// the cursors and pushes the control, draw and back handlers.
    /// </summary>
    private void menu_soubi_init(gameSystem.GameLib app)
    {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.show_chr_sel = 1;
        app.show_chr = 0;
        app.show_equ_sel = 0;
        app.selEqu = 0;
        app.selAsk = 0;
        app.genCnt = 0;
        app.selOptSta = 1;
        app.mnuMax = 0;
        // For each of the three teams, only the first slot holding a value from 0 to 2 is added,
        // and break moves on to the next team. The list therefore has at most three entries, and
        // mnuMax counts them.
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                if ((app.scr_hensu[7931 + (i * 4) + j] >= 0) && (app.scr_hensu[7931 + (i * 4) + j] < 3))
                {
                    short count = app.mnuMax;
                    app.mnuMax = (short) (count + 1);
                    app.shop_item_list[count] = app.scr_hensu[7931 + (i * 4) + j];
                    break;
                }
            }
        }
        app.sub_cock_draw_cancel_flg = 1;
        app.menu_title = "そうび";
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.genFlg = 0;
        // show_chr indexes shop_item_list, and sel_ctrl_init bounds the selector to mnuMax
        // entries.
        this.sel_ctrl_init(app, 0, app.show_chr, app.mnuMax);
        add_menu(new gameSystem.Delegate(this.menu_soubi_ctrl), new gameSystem.Delegate(this.menu_soubi_draw), new gameSystem.Delegate(this.menu_soubi_ret));
    }
    /// <summary>
    /// Runs the equipment screen in three states. When genFlg is 0 the player picks a character.
    /// When genFlg is 1 the cursor moves over the four slots and the two auto-equip buttons. When
    /// mnuFlg bit 0x80000 is set, the auto-equip confirmation dialog is open.
    /// </summary>
    private void menu_soubi_ctrl(gameSystem.GameLib app)
    {
        int action = 0;
        int skip = 0;
        int prevChr = app.show_chr;
        // Holds the next selEqu for each selEqu (rows 0..5) and each direction (columns 0..3).
        // Value 6 leaves the grid for the character header. For example, slot 2 with direction 0
        // goes to slot 0, and slot 0 with direction 0 goes to the header.
        int[,] moveTbl = new int[,] { { 6, 2, 1, 1 }, { 6, 3, 0, 0 }, { 0, 4, 3, 3 }, { 1, 5, 2, 2 }, { 2, 6, 5, 5 }, { 3, 6, 4, 4 } };
        if (app.genFlg == 0)
        {
            if (((app.joyCnt & 1225L) == 0L) && ((app.joyTrg & 0x1c000L) != 0L))
            {
                app.show_chr = (sbyte) this.get_sc_key_idx(app.joyTrg & 0x1c000L);
                this.sel_ctrl_init(app, 0, app.show_chr, app.mnuMax);
                action = 1;
            }
            // Choosing a character, by select or by a tap, loads that character's equipment
            // indices with get_party_soubi_idx before genFlg switches to the slot screen.
            if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (action == 1))
            {
                this.snd_req_sub(app, 14, 1);
                this.get_party_soubi_idx(app, app.shop_item_list[app.show_chr]);
                app.genFlg = 1;
            }
            else
            {
                app.show_chr = (sbyte) this.sel_ctrl(app);
            }
        }
        else if ((app.mnuFlg & 0x80000) == 0)
        {
            if (app.dialogFlg == 0)
            {
                action = 0;
                if ((app.joyCnt & 1225L) == 0L)
                {
                    if ((app.joyTrg & 1032192L) != 0L)
                    {
                        int keyIdx = this.get_sc_key_idx(app.joyTrg & 1032192L);
                        skip = 1;
                        app.selEqu = keyIdx;
                        this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                        app.selOptSta = 1;
                        action = 1;
                        skip = 0;
                    }
                    else if ((app.joyTrg & _KEY_DIR_6) != 0L)
                    {
                        action = 2;
                        app.selOptSta = 1;
                    }
                }
                if (skip == 0)
                {
                    // selOptSta 0 means the character header has focus. There, select or a tap on
                    // the header (action 2) moves to the next character and wraps to 0 at mnuMax.
                    // joyCnt bits 1 and 8 drop into the grid at selEqu 4 or selEqu 0.
                    if ((app.selOptSta == 0) || (action == 2))
                    {
                        if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (action == 2))
                        {
                            app.show_chr = (sbyte) (app.show_chr + 1);
                            if (app.show_chr >= app.mnuMax)
                            {
                                app.show_chr = 0;
                            }
                        }
                        else if ((app.joyCnt & 1L) != 0L)
                        {
                            this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                            app.selOptSta = 1;
                            app.selEqu = 4;
                        }
                        else if ((app.joyCnt & 8L) != 0L)
                        {
                            this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                            app.selOptSta = 1;
                            app.selEqu = 0;
                        }
                        // When the character changes, the selector and the equipment indices are
                        // reloaded, so that the slot grid shows the new character.
                        if (prevChr != app.show_chr)
                        {
                            this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                            this.sel_ctrl_init(app, 0, app.show_chr, app.mnuMax);
                            this.get_party_soubi_idx(app, app.shop_item_list[app.show_chr]);
                        }
                    }
                    else if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (action == 1))
                    {
                        // selEqu 4 and 5 are the auto-equip buttons, which open the confirmation
                        // dialog with option 1 preselected. Slots 0..3 open the item list for that
                        // slot.
                        if (app.selEqu >= 4)
                        {
                            this.snd_req_sub(app, 14, 1);
                            app.selAsk = 1;
                            app.selOdr = 1;
                            app.mnuFlg |= 0x80000;
                        }
                        else
                        {
                            this.snd_req_sub(app, 14, 1);
                            this.menu_soubi_sub_init(app);
                        }
                    }
                    else
                    {
                        // The held bits 1, 8, 0x80 and 0x40 are checked in that order, so only the
                        // first one held counts as the direction this frame.
                        int dir = -1;
                        if ((app.joyCnt & 1L) != 0L)
                        {
                            dir = 0;
                        }
                        else if ((app.joyCnt & 8L) != 0L)
                        {
                            dir = 1;
                        }
                        else if ((app.joyCnt & 0x80L) != 0L)
                        {
                            dir = 2;
                        }
                        else if ((app.joyCnt & 0x40L) != 0L)
                        {
                            dir = 3;
                        }
                        if (dir >= 0)
                        {
                            dir = moveTbl[app.selEqu, dir];
                            if (dir == 6)
                            {
                                this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                                app.selOptSta = 0;
                            }
                            else if (dir != -1)
                            {
                                app.selEqu = dir;
                                this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            action = 0;
            if ((app.joyCnt & 1225L) == 0L)
            {
                if (app.selAsk == 1)
                {
                    if ((app.joyTrg & 0x600000L) != 0L)
                    {
                        // The two dialog options use touch indices 7 and 8, and subtracting 7 maps
                        // them to selOdr 0 and 1. With touch_mode non-zero, a tap on either option
                        // confirms at once. Otherwise the first tap only moves the choice.
                        int odr = this.get_sc_key_idx(app.joyTrg & 0x600000L) - 7;
                        if (app.selOdr != odr)
                        {
                            app.selOdr = odr;
                            if (touch_mode == 0)
                            {
                                this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                            }
                            else
                            {
                                action = 1;
                            }
                        }
                        else
                        {
                            action = 1;
                        }
                    }
                }
                else if ((app.joyTrg & _KEY_DIR_9) != 0L)
                {
                    action = 1;
                }
            }
            if (((app.joyTrg & 1280L) != 0L) || (action != 0))
            {
                if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (action != 0))
                {
                    this.snd_req_sub(app, 14, 1);
                    // On selAsk 1, option 0 closes the dialog (-524289 is ~0x80000). Any other
                    // option auto-equips the current character for button 4, or every listed
                    // character for button 5, and then shows the result page (selAsk 2). A further
                    // confirm on the result page closes the dialog and clears both fields.
                    if (app.selAsk == 1)
                    {
                        if (app.selOdr == 0)
                        {
                            app.mnuFlg &= -524289;
                        }
                        else
                        {
                            if (app.selEqu == 4)
                            {
                                int chr = app.shop_item_list[app.show_chr];
                                this.saikyou_soubi_set(app, chr, 0);
                            }
                            else
                            {
                                for (int m = 0; m < app.mnuMax; m++)
                                {
                                    int chr = app.shop_item_list[m];
                                    this.saikyou_soubi_set(app, chr, 0);
                                }
                            }
                            app.selAsk = 2;
                        }
                    }
                    else if (app.selAsk == 2)
                    {
                        app.mnuFlg &= -524289;
                        app.selAsk = 0;
                        app.selOdr = 0;
                    }
                }
                else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                {
                    this.snd_req_sub(app, KEY_DIR_1, 1);
                    app.mnuFlg &= -524289;
                }
                // Any confirm or cancel in the dialog sets bit 2 of cptDrw.
                app.cptDrw |= 2;
            }
            else if (((app.joyCnt & 9L) != 0L) && (app.selAsk == 1))
            {
                this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                // While selAsk is 1, a held bit 1 or bit 8 toggles selOdr between 0 and 1.
                app.selOdr = (app.selOdr + 1) & 1;
            }
        }
    }
    /// <summary>
    /// Draws one of two layouts, picked by genFlg. When genFlg is 0 it shows the character list.
    /// When genFlg is 1 it shows the stats, the 2x2 slot grid and the auto buttons of one
    /// character. When mnuFlg bit 0x80000 is set, the dialog is drawn on top.
    /// </summary>
    private void menu_soubi_draw(gameSystem.GameLib app)
    {
        // The slot icons are indexed by slot number, and slots 2 and 3 share one pattern.
        int[] iconPtn = new int[] { KEY_DIR_8, KEY_DIR_9, KEY_DIR_10, KEY_DIR_10 };
        int idx;
        int flg;
        int chr;
        int chrBase;
        if (app.genFlg == 0)
        {
            idx = 0;
            while (idx < app.mnuMax)
            {
                flg = 4;
                this.__setColor(app, 0xffffff);
                this.setShadowColor(app, 0);
                if ((idx == app.show_chr) && (app.sys_save[KEY_DIR_17] != 0))
                {
                    flg |= 0x4000;
                    this.__setColor(app, 0xffff00);
                }
                // Character rows are 0x44 pixels apart starting at y 0x4c, and each row's touch id
                // is 14 + idx to match menu_soubi_ctrl.
                this.draw_win_cur_area(app, 0xd6, 0x4c + (idx * 0x44), 300, USER_KEY_BUTTON_MAX, flg, 1, 100, (long) (14 + idx));
                this.drawString_sub(app, this.get_chr_name(app, app.shop_item_list[idx]), 370, (0x4c + (idx * 0x44)) + KEY_DIR_6, 9);
                this.draw_ptn_sub2(app, 400 + app.shop_item_list[idx], SYS_KEY_BUTTON_ON, (0x4c + (idx * 0x44)) + KEY_DIR_SC_UP, 200, 200, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                idx++;
            }
            this.draw_ptn(app, 2, 8, 0x11c);
            this.draw_ptn(app, 3, 0xd8, 0x128);
            this.draw_ptn(app, 2, 8, 0x164);
            this.__setColor(app, 0xffffff);
            this.drawString_sub(app, "そうび", KEY_ALL_WORK_IDX, 0x13a, 9);
            this.drawString_sub(app, "そうびを変更する", 0x1d4, 300, 9);
            this.drawString_sub(app, "キャラクターを選んでください", 0x1d4, 328, 9);
        }
        else
        {
            chr = app.shop_item_list[app.show_chr];
            // Uses the same per-character block layout as the tactics code: 0xfa1 + chr * 130.
            chrBase = 0xfa1 + (chr * 130);
            this.draw_ptn(app, 2, 8, 0x164);
            this.draw_ptn(app, 3, 0xd8, 0x170);
            this.draw_ptn(app, 3, 0xd8, 0x188);
            this.__setColor(app, 0xffffff);
            this.drawString_sub(app, "", 360, 380, 9);
            flg = 4;
            int curtp = 1;
            this.__setColor(app, 0xffffff);
            this.setShadowColor(app, 0);
            if ((app.selOptSta == 0) && (app.sys_save[KEY_DIR_17] != 0))
            {
                this.__setColor(app, 0xffff00);
                flg |= 0x4000;
            }
            this.draw_win_cur_area(app, KEY_DIR_14, 378, 184, KEY_DIR_28, 0, 0, flg, curtp, 100, (long) 0x14L);
            this.drawString_sub(app, this.get_chr_name(app, app.shop_item_list[app.show_chr]), KEY_ALL_WORK_IDX, 386, 9);
            this.__setColor(app, 0xffffff);
            this.drawString_sub(app, "変更したいそうびを選択してください", 0x1d4, 386, 9);
            this.draw_ptn_sub2(app, 400 + chr, 0x44, KEY_DIR_MAX, 400, 400, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            this.draw_ptn(app, 0x43, 0x96, 0x3e);
            // The level entry of the block is stored 0-based and is drawn plus one.
            this.draw_kazu(app, app.scr_hensu[chrBase + KEY_DIR_SC_UP] + 1, 1, 0xc4, USER_KEY_BUTTON_MAX);
            this.draw_ptn(app, 0x44, 0x96, 0x58);
            this.hp_mp_kazu_draw(app, this.chr_para_get(app, chr, 6), this.chr_para_get(app, chr, 8), 0xda, 0x58, 0, -1, 0, 0);
            this.draw_ptn(app, 0x69, 0xea, 0x58);
            this.draw_kazu(app, this.chr_para_get(app, chr, 8), 1, 0x11e, 0x58);
            this.draw_ptn(app, 0x45, 0x96, 0x70);
            this.hp_mp_kazu_draw(app, this.chr_para_get(app, chr, 7), this.chr_para_get(app, chr, 9), 0xda, 0x70, 1, -1, 0, 0);
            this.draw_ptn(app, 0x69, 0xea, 0x70);
            this.draw_kazu(app, this.chr_para_get(app, chr, 9), 1, 0x11e, 0x70);
            this.setFont(0, KEY_DIR_6);
            this.set_font_kind(1);
            this.__setColor(app, 0xffffff);
            for (int i = 0; i < 6; i++)
            {
                // Six stats are drawn in a grid of two columns and three rows. Their labels and
                // parameter indices come from soubi_str_tbl and soubi_stat_idx_tbl.
                this.drawString_sub(app, soubi_str_tbl[i], 0x144 + ((i % 2) * 0xc0), 0x3e + ((i / 2) * KEY_DIR_10), 8);
                this.draw_kazu(app, this.chr_para_get(app, chr, soubi_stat_idx_tbl[i]), 1, 0x1dc + ((i % 2) * 0xac), 0x3e + ((i / 2) * KEY_DIR_10));
            }
            this.setFont(0, KEY_DIR_10);
            this.set_font_kind(0);
            for (int j = 0; j < 4; j++)
            {
                // Slots form a 2x2 grid. Slot j has column j % 2 and row j / 2, so slot 3 sits at
                // KEY_DIR_30 + 0x148, 0x90 + 0x44.
                int rxpx = KEY_DIR_30 + ((j % 2) * 0x148);
                int rypx = 0x90 + ((j / 2) * 0x44);
                int slotFlg = 4;
                int slotCurtp = 1;
                this.__setColor(app, 0xffffff);
                this.setShadowColor(app, 0);
                if (((j == app.selEqu) && (app.selOptSta != 0)) && (app.sys_save[KEY_DIR_17] != 0))
                {
                    // While the dialog is open, the selected slot stays yellow but loses flag
                    // 0x4000. Its touch id becomes 0, so the grid cannot be tapped under the
                    // dialog.
                    if ((app.mnuFlg & 0x80000) == 0)
                    {
                        slotFlg |= 0x4000;
                    }
                    this.__setColor(app, 0xffff00);
                }
                this.draw_win_cur_area(app, rxpx, rypx, 300, USER_KEY_BUTTON_MAX, slotFlg, slotCurtp, 100, (long) ((app.mnuFlg & 0x80000) == 0 ? (14 + j) : 0));
                this.draw_ptn_sub(app, iconPtn[j], ((KEY_DIR_30 + ((j % 2) * 0x148)) + KEY_DIR_SC_UP) + KEY_DIR_2, (0x90 + ((j / 2) * 0x44)) + KEY_DIR_SC_UP, 100, 100, 0);
                // party_soubi_idx_tbl gives the scr_hensu entry for each slot. A value of 0x73 or
                // more is drawn from item_nam_tbl, and anything lower gets placeholder text.
                int grp = app.scr_hensu[party_soubi_idx_tbl[j]];
                if (grp >= 0x73)
                {
                    this.drawString_sub(app, item_nam_tbl[grp], (rxpx + 0x3e) + KEY_DIR_6, rypx + KEY_DIR_6, 8);
                }
                else
                {
                    this.drawString_sub(app, "未装備", (rxpx + 0x3e) + KEY_DIR_6, rypx + KEY_DIR_6, 8);
                }
            }
            // The two auto buttons are drawn as selEqu 4 and 5 on one row at y 280. Their touch
            // ids are KEY_DIR_4 + k, which become 0 while the dialog is open.
            for (int k = 0; k < 2; k++)
            {
                int autoFlg = 4;
                int autoCurtp = 1;
                this.__setColor(app, 0xffffff);
                this.setShadowColor(app, 0);
                if ((((k + 4) == app.selEqu) && (app.selOptSta != 0)) && (app.sys_save[KEY_DIR_17] != 0))
                {
                    if ((app.mnuFlg & 0x80000) == 0)
                    {
                        autoFlg |= 0x4000;
                    }
                    this.__setColor(app, 0xffff00);
                }
                this.draw_win_cur_area(app, KEY_DIR_30 + ((k % 2) * 0x148), 280, 300, USER_KEY_BUTTON_MAX, autoFlg, autoCurtp, 100, (long) ((app.mnuFlg & 0x80000) == 0 ? (KEY_DIR_4 + k) : 0));
                if (k == 0)
                {
                    this.drawString_sub(app, this.get_chr_name(app, app.shop_item_list[app.show_chr]) + "自動装備", (KEY_DIR_30 + ((k % 2) * 0x148)) + 150, 300, 9);
                }
                else
                {
                    this.drawString_sub(app, "全員自動装備", (KEY_DIR_30 + ((k % 2) * 0x148)) + 150, 300, 9);
                }
            }
            if ((app.mnuFlg & 0x80000) != 0)
            {
                // Dims the whole 720x480 screen with translucent black before drawing the dialog.
                this.fillRectRGB(0, 0, 720, 480, 0x7f000000, 0, 1);
                if (app.selAsk == 1)
                {
                    if (app.selEqu == 4)
                    {
                        // Passing (selOdr + 1) & 1 inverts the order of the shown options relative
                        // to selOdr.
                        this.sel_window_draw(app, 14, 70, menu_sel_str_tbl[KEY_DIR_SC_DN], menu_sel_ans_str_tbl[KEY_DIR_SC_DN], 2, (app.selOdr + 1) & 1, KEY_DIR_8, 1);
                    }
                    else
                    {
                        this.sel_window_draw(app, 14, 70, menu_sel_str_tbl[14], menu_sel_ans_str_tbl[14], 2, (app.selOdr + 1) & 1, KEY_DIR_8, 1);
                    }
                }
                else if (app.selAsk == 2)
                {
                    this.window_draw(app, 14, 70, 0x2b8, 0xca, 4, 0, 100);
                    this.__setColor(app, 0xffffff);
                    this.setShadowColor(app, 0);
                    if (app.selEqu == 4)
                    {
                        this.drawString_sub(app, "装備を自動で行いました", 360, 0x9e, 9);
                    }
                    else
                    {
                        this.drawString_sub(app, "全員の装備を自動で行いました", 360, 0x9e, 9);
                    }
                    // The prompt pattern steps through five y offsets, advancing one step every
                    // four sysTim ticks.
                    this.draw_ptn(app, 0x3f, 664, 0xec + ((app.sysTim / 4) % 5));
                    this.sys_key_req(KEY_DIR_9, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                }
                app.clrDrw |= 0x80000;
            }
        }
    }
    /// <summary>
    /// Draws six stats of chr at (x, y) in three columns 200 pixels apart and two rows. When the
    /// equipment list is open, it previews the highlighted item. The preview equips that item,
    /// compares each stat with the value first drawn, and then puts the old item back.
    /// </summary>
    private void soubi_param_draw(gameSystem.GameLib app, int x, int y, int chr)
    {
        int[] paraIdx = new int[] { 8, 0, 4, 9, 1, 5 };
        int[] oldPara = new int[8];
        string[] paraName = new string[] { "　　ＨＰ", "こうげき", "かしこさ", "　　ＭＰ", "ぼうぎょ", "すばやさ" };
        this.setFont(0, KEY_DIR_6);
        this.set_font_kind(1);
        this.__setColor(app, 0xffffff);
        this.setShadowColor(app, 0);
        for (int i = 0; i < 6; i++)
        {
            int value;
            this.drawString_sub(app, paraName[i], ((x - 6) + ((i % 3) * 200)) - KEY_DIR_6, (y + 14) + ((i / 3) * KEY_DIR_28), 8);
            if (i == 0)
            {
                value = this.chr_para_get(app, chr, 8);
            }
            else
            {
                value = this.chr_para_get(app, chr, paraIdx[i]);
                // Every stat except the first (index 8) is clamped to 9999 (0x270f) before it is
                // drawn and kept as the old value.
                if (value > 0x270f)
                {
                    value = 0x270f;
                }
            }
            oldPara[i] = value;
            this.draw_kazu_img(app, value, 1, (((x - 6) + 0x76) + ((i % 3) * 200)) - KEY_DIR_6, (y + KEY_DIR_4) + ((i / 3) * KEY_DIR_28), 0, 1);
        }
        this.setFont(0, KEY_DIR_10);
        this.set_font_kind(0);
        // The preview runs only when the list has items, the equipment list is open and
        // menu_pos_add_x is 0.
        if (((app.have_item_list_max > 0) && (app.show_equ_sel != 0)) && (app.menu_pos_add_x == 0))
        {
            // The slot's current contents are read before the trial equip, because item_soubi_sub
            // overwrites that slot.
            int grp = app.scr_hensu[party_soubi_idx_tbl[app.selEqu]];
            int item = app.have_item_list[app.itemIdx];
            this.item_soubi_sub(app, app.selEqu, item, app.shop_item_list[app.show_chr], -1, 1, 1);
            for (int j = 0; j < 6; j++)
            {
                int value;
                if (j == 0)
                {
                    value = this.chr_para_get(app, chr, 8);
                }
                else
                {
                    value = this.chr_para_get(app, chr, paraIdx[j]);
                    if (value > 0x270f)
                    {
                        value = 0x270f;
                    }
                }
                // Only changed stats get a marker and a number. Pattern 0x79 marks a gain and 0x88
                // a loss, and para_num_draw receives both the new value and the old one.
                if ((value - oldPara[j]) != 0)
                {
                    if ((value - oldPara[j]) > 0)
                    {
                        this.draw_ptn(app, 0x79, ((((x + 8) - 6) + 0x7c) + ((j % 3) * 200)) - KEY_DIR_6, (y + KEY_DIR_4) + ((j / 3) * KEY_DIR_28));
                    }
                    else
                    {
                        this.draw_ptn(app, 0x88, ((((x + 8) - 6) + 0x7c) + ((j % 3) * 200)) - KEY_DIR_6, (y + KEY_DIR_4) + ((j / 3) * KEY_DIR_28));
                    }
                    this.para_num_draw(app, value, oldPara[j], ((((x + 8) - 6) + 0xa4) + ((j % 3) * 200)) - 10, (y + KEY_DIR_4) + ((j / 3) * KEY_DIR_28), 1);
                }
            }
            // Restores the slot after the preview. A negative old value is restored as 0x270f.
            // Without this step, the highlighted item would stay equipped after the frame.
            if (grp >= 0)
            {
                this.item_soubi_sub(app, app.selEqu, grp, app.shop_item_list[app.show_chr], -1, 1, 1);
            }
            else
            {
                this.item_soubi_sub(app, app.selEqu, 0x270f, app.shop_item_list[app.show_chr], -1, 1, 1);
            }
        }
    }
    /// <summary>
    /// Handles back on the equipment screen, most inner state first. The dialog closes first. On
    /// the character list, an open item list closes with the selector reset to five entries.
    /// Otherwise the menu exits, deletes image 4, calls ace_equ_para_hosei and pops. On the slot
    /// screen, back returns to the character list.
    /// </summary>
    private void menu_soubi_ret(gameSystem.GameLib app)
    {
        if ((app.mnuFlg & 0x80000) != 0)
        {
            app.mnuFlg &= -524289;
        }
        else if (app.genFlg == 0)
        {
            if (app.show_equ_sel != 0)
            {
                app.show_equ_sel = 0;
                this.sel_ctrl_init(app, 0, app.selEqu, 5);
            }
            else
            {
                app.sftKeyChg2 = 0;
                app.genCnt = 0;
                this.image_delete(app, 4);
                app.sub_cock_draw_cancel_flg = 0;
                app.menu_title = "MENU";
                app.show_chr_sel = 0;
                this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                this.ace_equ_para_hosei(app);
                kill_menu();
            }
        }
        else
        {
            app.genFlg = 0;
        }
    }
    /// <summary>
    /// Opens the item list for slot selEqu of the current character. It fills have_item_list with
    /// soubi_list_set, sets up flick paging, shows the character name as the title and pushes the
    /// sub-menu handlers. joy_wait 5 makes input wait a few frames after opening.
    /// </summary>
    private void menu_soubi_sub_init(gameSystem.GameLib app)
    {
        app.joy_wait = 5L;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.genCnt = 0;
        app.show_equ_sel = 1;
        this.soubi_list_set(app, app.shop_item_list[app.show_chr], app.selEqu);
        this.menu_flick_init(app);
        app.menu_title = this.get_chr_name(app, app.shop_item_list[app.show_chr]);
        add_menu(new gameSystem.Delegate(this.menu_soubi_sub_ctrl), new gameSystem.Delegate(this.menu_soubi_sub_draw), new gameSystem.Delegate(this.menu_soubi_sub_ret));
    }
    /// <summary>
    /// Runs the item list for one slot in pages of six. Flick gestures, touch rows, the select
    /// button and the cursor keys all move itemIdx and itemIdxSta.
    /// </summary>
    private void menu_soubi_sub_ctrl(gameSystem.GameLib app)
    {
        // Computes the start index of the last six-item page. For example, 14 items give 12.
        // Exactly 12 items give 6, because a start of 12 would be an empty page.
        int lastPage = app.have_item_list_max / 6;
        lastPage *= 6;
        if (lastPage == app.have_item_list_max)
        {
            lastPage -= 6;
        }
        // A flick result of 2 jumps to the first page and 3 to the last. The direct input below
        // runs only when the result is 0.
        int flick = this.menu_flick_chk(app, app.itemIdxSta, lastPage);
        if (flick == 2)
        {
            this.menu_flick_set(app, 0, app.itemIdxSta, 6, 1);
        }
        else if (flick == 3)
        {
            this.menu_flick_set(app, lastPage / 6, app.itemIdxSta, 6, 1);
        }
        if (flick == 0)
        {
            int decide = 0;
            if (((app.joyCnt & 1225L) == 0L) && ((app.joyTrg & 0x3fc000L) != 0L))
            {
                // The touched row is an offset within the current page, so itemIdxSta is added.
                // Tapping the highlighted row confirms it.
                int keyIdx = this.get_sc_key_idx(app.joyTrg & 0x3fc000L) + app.itemIdxSta;
                if (app.itemIdx != keyIdx)
                {
                    this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                    app.itemIdx = keyIdx;
                }
                else
                {
                    decide = 1;
                }
            }
            if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (decide != 0))
            {
                if (app.have_item_list_max > 0)
                {
                    // The choice is accepted if any of these holds: the entry is 0x270f, selEqu is
                    // below 2, the item's item_dat_tbl field 2 is non-zero, chr_soubi_chk returns
                    // 0, or the slot already holds this item. Otherwise select does nothing.
                    if (((app.have_item_list[app.itemIdx] == 0x270f) || (app.selEqu < 2)) || ((item_dat_tbl[app.have_item_list[app.itemIdx]][2] != 0) || ((this.chr_soubi_chk(app, app.show_chr, app.have_item_list[app.itemIdx]) == 0) || (app.scr_hensu[party_soubi_idx_tbl[app.selEqu]] == app.have_item_list[app.itemIdx]))))
                    {
                        this.snd_req_sub(app, 14, 1);
                        int item = app.have_item_list[app.itemIdx];
                        // After equipping, the list is rebuilt for the new state and reset to the
                        // top, and the sub-menu closes with kill_menu. Control returns to the slot
                        // grid.
                        this.item_soubi(app, app.selEqu, item, app.shop_item_list[app.show_chr], -1, 0);
                        this.soubi_list_set(app, app.shop_item_list[app.show_chr], app.selEqu);
                        app.itemIdx = 0;
                        app.itemIdxSta = 0;
                        app.menu_title = "そうび";
                        app.show_equ_sel = 0;
                        app.joy_wait = 5L;
                        kill_menu();
                    }
                }
            }
            else
            {
                // item_csr_mode is switched to 3 only for this cursor call and then set back to 2.
                app.item_csr_mode = 3;
                this.item_csr_ctrl3(app, 3, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
                app.item_csr_mode = 2;
            }
        }
        // The start is saved so that a plain flick scroll can move the cursor by the same amount.
        // For example, a start moving from 0 to 6 takes itemIdx 2 to 8.
        int prevSta = app.itemIdxSta;
        if (this.menu_flick_ctrl(app, ref app.itemIdxSta, 6) != 0)
        {
            // A pending jump puts both indices at the jump start, or moves the cursor to a
            // separate target if one is given. The jump is then cleared to -1 so that it is used
            // only once.
            if (app.menu_flick_jump_idx >= 0)
            {
                app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                if (app.menu_flick_jump_csr >= 0)
                {
                    app.itemIdx = app.menu_flick_jump_csr;
                }
                app.menu_flick_jump_idx = -1;
                app.menu_flick_jump_csr = -1;
            }
            else
            {
                app.itemIdx += app.itemIdxSta - prevSta;
            }
            // The cursor is clamped to the last item, because a scroll onto the last page can
            // overshoot. For example, with 7 items, itemIdx 8 becomes 6.
            if (app.itemIdx >= app.have_item_list_max)
            {
                app.itemIdx = app.have_item_list_max - 1;
            }
        }
    }
}
