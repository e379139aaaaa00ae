public partial class gameSystem
{
    /// <summary>
    /// Draws the skill screen for the character chosen through show_chr. It first reads the
    /// character and picks list settings from m_mode. Then it draws the header or the tab row, the
    /// description of the selected entry, and the list with its page counter. Scroll arrows follow,
    /// and the world map last. Mode 1 takes the character from the party slots in scr_hensu; every
    /// other mode takes it from shop_item_list.
    /// </summary>
    private void chr_skill_draw(GameLib app, int m_mode)
    {
        int idx, val, num, ptn, chr, posX, posY;
        int offsY;
        int listActive = 0;
        int listMode = 1;
        int pageLines = 6;
        int listFlg = 0;
        // Icon pattern numbers for the tab row. Tab 0 indexes typeIconTbl by character, and every
        // later tab indexes zokuIconTbl by the value in use_zoku_tbl.
        int[] zokuIconTbl = { 147, 148, 149, 151, 367 };
        int[] typeIconTbl = { 152, 153, 154, 155, 366, 147, 148, 149, 151, 367 };
        if (m_mode == 1)
        {
            chr = app.scr_hensu[269 + app.show_chr];
        }
        else
        {
            chr = (int)app.shop_item_list[(int)app.show_chr];
        }
        // offsY moves the description and list block upward. It stays 0 except in mode 14 and mode
        // KEY_DIR_1.
        offsY = 0;
        // Each branch sets four values that item_list_draw2 receives later: whether the list takes
        // input (listActive), its layout (listMode), the rows per page (pageLines), and listFlg.
        // In modes 0 and 4, bit 8192 of mnuFlg turns input off.
        if (m_mode == 0 || m_mode == 1)
        {
            listActive = 1;
            if (m_mode == 0)
            {
                listMode = 2;
                if ((app.mnuFlg & 8192) != 0)
                {
                    listActive = 0;
                }
            }
            else if (m_mode == 1)
            {
                chr = app.scr_hensu[269 + app.show_chr];
                listFlg = 1;
                pageLines = 6;
            }
        }
        else if (m_mode == 4)
        {
            listMode = 3;
            listActive = 1;
            if ((app.mnuFlg & 8192) != 0)
            {
                listActive = 0;
            }
        }
        else if (m_mode == 14)
        {
            listMode = 10;
            pageLines = 6;
            listActive = 1;
            offsY = gameSystem.KEY_DIR_6;
        }
        else if (m_mode == gameSystem.KEY_DIR_1)
        {
            listMode = gameSystem.KEY_DIR_3;
            pageLines = 8;
            listActive = 1;
            offsY = gameSystem.KEY_DIR_6;
        }
        if (m_mode == 1)
        {
            draw_ptn_sub2(app, 0, 0, gameSystem.KEY_DIR_14, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            window_draw(app, 186, 4, 348, gameSystem.KEY_DIR_SHARP, 4, 0, 100);
            setFont(0, gameSystem.KEY_DIR_10);
            set_font_kind(0);
            __setColor(app, 16777215);
            drawString_sub(app, "スキルのせんたく", 360, 14, 1);
        }
        else if (m_mode == gameSystem.KEY_DIR_1)
        {
            idx = 0;
            for (; idx < app.bcombo_skl_type_max; idx++)
            {
                val = 100;
                num = 100;
                // Spreads the tabs 95 pixels apart and moves the first one left by KEY_DIR_ASTER
                // for each extra tab. For example, with three tabs the first sits at 448 -
                // 2*KEY_DIR_ASTER.
                posX = 448 - ((app.bcombo_skl_type_max - 1) * gameSystem.KEY_DIR_ASTER);
                posY = gameSystem.KEY_DIR_6;
                if (idx == app.selGrp)
                {
                    // The selected tab's icon is tinted by icade_col_par_get only when
                    // sys_save[KEY_DIR_17] is set and selSys is 0. Otherwise it stays at full
                    // value 100.
                    if (app.sys_save[gameSystem.KEY_DIR_17] != 0 && app.selSys == 0)
                    {
                        val = icade_col_par_get();
                    }
                    window_draw(app, posX + idx * 95 - 6, posY - 6, 80, 80, gameSystem.SYS_KEY_BUTTON_ON, 11, 100);
                }
                if (idx == 0)
                {
                    ptn = typeIconTbl[chr];
                }
                else
                {
                    ptn = zokuIconTbl[(int)app.use_zoku_tbl[idx - 1]];
                }
                draw_ptn_sub2(app, ptn, posX + idx * 95, posY, num, num, 0, 100, val, 0, 0, 0, 0, 0, 0);
                // Touch areas are registered only while menu_pos_spd_x is 0. Each tab gets key
                // KEY_DIR_13 + idx, sized to the icon's pattern size scaled by num percent.
                if (app.menu_pos_spd_x == 0)
                {
                    sys_key_req(gameSystem.KEY_DIR_13 + idx, posX + idx * 95, posY, get_ptn_width(app, ptn) * num / 100, get_ptn_height(app, ptn) * num / 100, 1, 2);
                }
            }
        }
        if (m_mode != 1)
        {
            draw_ptn(app, 2, 8, 284);
            draw_ptn(app, 2, 8, 356);
        }
        // Sets drag area 0 to the whole screen, offset by the negative screen origin.
        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        if (app.have_item_list_max > 0 && app.menu_pos_spd_x == 0)
        {
            // Skips the description panel when there are no entries. In modes 10 and 11 it also
            // skips it when the current list entry is 0, unless the first clause (not mode 4 and
            // selSys 1) holds.
            if (m_mode != 4 && app.selSys == 1 || (listMode != 11 && listMode != 10 || app.have_item_list[app.itemIdx] != 0))
            {
                __setColor(app, 16777215);
                setShadowColor(app, 0);
                if (listMode == 11 || listMode == 10)
                {
                    if (app.have_item_list[app.itemIdx] != 0)
                    {
                        idx = (short)((app.have_item_list[app.itemIdx] & 4095) - 1);
                        val = 0;
                        for (; val < 2; val++)
                        {
                            drawString_sub(app, skill_setumei_tbl[idx * 2 + val], gameSystem.KEY_DIR_22, 111 + val * gameSystem.KEY_DIR_18 - offsY, 8);
                        }
                        // The scr_hensu word for this character and row packs two skill_name_tbl
                        // indices: the high byte is the left one and the low byte the right one.
                        // For example, 0x0305 shows name 3 on the left and name 5 on the right.
                        idx = app.scr_hensu[3074 + chr * 6 + app.itemIdx] >> 8 & 255;
                        val = app.scr_hensu[3074 + chr * 6 + app.itemIdx] & 255;
                        drawString_sub(app, skill_name_tbl[idx], 160, 175 - offsY, 9);
                        drawString_sub(app, "＋", 360, 175 - offsY, 9);
                        drawString_sub(app, skill_name_tbl[val], 560, 175 - offsY, 9);
                        // One bit taken from the entry, above bit KEY_DIR_SC_UP, picks the
                        // stat_bup_start_tbl icon for the right-hand name. The left-hand name uses
                        // the character's own icon.
                        num = (short)(app.have_item_list[app.itemIdx] >> gameSystem.KEY_DIR_SC_UP & gameSystem.KEY_DIR_1);
                        // Each name is drawn centred on x 160 or 560. Its icon goes just left of
                        // the text: the centre minus half the string width, minus KEY_DIR_ANA_ALL.
                        draw_ptn_sub(app, 226, 160 - get_str_width(skill_name_tbl[idx]) / 2 - gameSystem.KEY_DIR_ANA_ALL, 171 - offsY, gameSystem.KEY_DIR_18, gameSystem.KEY_DIR_18, 0);
                        draw_ptn_sub(app, stat_bup_start_tbl[chr], 160 - get_str_width(skill_name_tbl[idx]) / 2 - gameSystem.KEY_DIR_ANA_ALL, 171 - offsY, gameSystem.KEY_DIR_18, gameSystem.KEY_DIR_18, 0);
                        draw_ptn_sub(app, 226, 560 - get_str_width(skill_name_tbl[val]) / 2 - gameSystem.KEY_DIR_ANA_ALL, 171 - offsY, gameSystem.KEY_DIR_18, gameSystem.KEY_DIR_18, 0);
                        draw_ptn_sub(app, stat_bup_start_tbl[num], 560 - get_str_width(skill_name_tbl[val]) / 2 - gameSystem.KEY_DIR_ANA_ALL, 171 - offsY, gameSystem.KEY_DIR_18, gameSystem.KEY_DIR_18, 0);
                    }
                }
                else if (listMode != gameSystem.KEY_DIR_4 || app.have_item_list[app.itemIdx] >= 0)
                {
                    val = 0;
                    for (; val < 2; val++)
                    {
                        if (m_mode != 1)
                        {
                            // sp_skill_setumei_chk turns the character and entry into a
                            // description row, and skl_setumei_chk then adjusts that text for the
                            // entry. Mode 1 looks the character up through the active party block
                            // at scr_hensu[7931 + btl_active_party*4], and draws 17 pixels higher
                            // than the other modes.
                            drawString_sub(app, skl_setumei_chk(app, skill_setumei_tbl[sp_skill_setumei_chk(app, app.shop_item_list[(int)app.show_chr], app.have_item_list[app.itemIdx]) * 2 + val], app.have_item_list[app.itemIdx]), gameSystem.KEY_DIR_22, 300 + val * gameSystem.KEY_DIR_14, 8);
                        }
                        else
                        {
                            drawString_sub(app, skl_setumei_chk(app, skill_setumei_tbl[sp_skill_setumei_chk(app, app.scr_hensu[7931 + app.btl_active_party * 4 + app.show_chr], app.have_item_list[app.itemIdx]) * 2 + val], app.have_item_list[app.itemIdx]), gameSystem.KEY_DIR_22, 283 + val * gameSystem.KEY_DIR_14, 8);
                        }
                    }
                }
            }
        }
        // Cursor state handed to item_list_draw2: 2 when the list is inactive, 1 when the cursor
        // is elsewhere (selSys not 1, or the mode 14 option cursor is active), and 0 otherwise.
        idx = 0;
        if (listActive == 0)
        {
            idx = 2;
        }
        else if (m_mode != 4 && m_mode != 14 && app.selSys != 1 || m_mode == 14 && app.selOptSta != 0)
        {
            idx = 1;
        }
        if (m_mode != 1)
        {
            if (listMode != 11 && listMode != 10)
            {
                item_list_draw2(app, gameSystem.KEY_DIR_ANA_ALL, gameSystem.KEY_DIR_MAX, 300, gameSystem.USER_KEY_BUTTON_MAX, 318, 68, app.have_item_list, skill_name_tbl, app.itemIdxSta, pageLines, app.have_item_list_max, 2, app.itemIdx, idx, listMode, listFlg, gameSystem.KEY_DIR_5);
            }
            else
            {
                item_list_draw2(app, 57, 221 - offsY, 400, 102, 404, 111, app.have_item_list, skill_name_tbl, app.itemIdxSta, pageLines, app.have_item_list_max, 2, app.itemIdx, idx, listMode, listFlg, gameSystem.KEY_DIR_5);
            }
            if (app.have_item_list_max > 0)
            {
                // Page counter written as current/total. The current page is itemIdxSta /
                // pageLines + 1, and the total rounds up. For example, 13 entries at 6 per page
                // give (13+5)/6 = 3 pages, and itemIdxSta 6 shows page 2.
                draw_kazu(app, app.itemIdxSta / pageLines + 1, 1, 638, 260);
                draw_ptn(app, 105, 652, 262);
                draw_kazu(app, (app.have_item_list_max + pageLines - 1) / pageLines, 1, 680, 260);
            }
        }
        else
        {
            item_list_draw2(app, gameSystem.KEY_DIR_ANA_ALL, gameSystem.KEY_DIR_MAX, 300, gameSystem.USER_KEY_BUTTON_MAX, 318, 68, app.have_item_list, skill_name_tbl, app.itemIdxSta, pageLines, app.have_item_list_max, 2, app.itemIdx, idx, listMode, listFlg, gameSystem.KEY_DIR_5);
            if (app.have_item_list_max > 0)
            {
                draw_kazu(app, app.itemIdxSta / pageLines + 1, 1, 638, 260);
                draw_ptn(app, 105, 652, 260);
                draw_kazu(app, (app.have_item_list_max + pageLines - 1) / pageLines, 1, 680, 260);
            }
        }
        // Scroll arrows appear only when the list holds more than one page. sysTim / 4 % 4 moves
        // each arrow 0 to 3 pixels, one step every 4 ticks. The arrows are tied to keys
        // KEY_DIR_SC_UP and KEY_DIR_SC_DN.
        if (app.have_item_list_max > pageLines)
        {
            if (m_mode == 14 && (app.selAsk != 0 || app.selEqu != 0) || (m_mode == 0 || m_mode == 4 || m_mode == 1))
            {
                if (m_mode == 1)
                {
                    draw_ptn_sub2(app, 60, gameSystem.KEY_DIR_14 - app.sysTim / 4 % 4, 144, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                    sys_key_req(gameSystem.KEY_DIR_SC_UP, 5, 128, gameSystem.KEY_DIR_ANA_ALL, 60, 1, 2);
                    draw_ptn_sub2(app, 61, 670 + app.sysTim / 4 % 4, 144, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                    sys_key_req(gameSystem.KEY_DIR_SC_DN, 665, 128, gameSystem.KEY_DIR_ANA_ALL, 60, 1, 2);
                }
                else
                {
                    draw_ptn_sub2(app, 60, gameSystem.KEY_DIR_14 - app.sysTim / 4 % 4, 144, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                    sys_key_req(gameSystem.KEY_DIR_SC_UP, 5, 128, gameSystem.KEY_DIR_ANA_ALL, 60, 1, 2);
                    draw_ptn_sub2(app, 61, 670 + app.sysTim / 4 % 4, 144, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                    sys_key_req(gameSystem.KEY_DIR_SC_DN, 665, 128, gameSystem.KEY_DIR_ANA_ALL, 60, 1, 2);
                }
            }
        }
        // When mnuFlg bit 1048576 is set, the world map is drawn over the skill screen last, and
        // then effects if efe_draw_flg is set.
        if ((app.mnuFlg & 1048576) != 0)
        {
            world_map_show(app);
            if (app.efe_draw_flg != 0)
            {
                efe_draw(app);
            }
        }
    }
    /// <summary>
    /// Returns an icon number for a skill, or -1. Field 3 of skill_data_tbl at or above
    /// KEY_DIR_SC_UP wins first, then a btl_com_dat_get result of 2. Only after those does the
    /// number range decide.
    /// </summary>
    private int get_skill_icon(int skill_no)
    {
        int idx;
        int icon = -1;
        // Each row holds an icon and a half-open skill range [start, end). Skills 0 to
        // KEY_DIR_24-1 get KEY_DIR_13, and KEY_DIR_24 to 321 get KEY_DIR_14. A skill number at 322
        // or above falls through to -1.
        int[,] rangeTbl = { {gameSystem.KEY_DIR_13, 0, gameSystem.KEY_DIR_24}, {gameSystem.KEY_DIR_14, gameSystem.KEY_DIR_24, 322}};
        if (skill_data_tbl[skill_no][3] >= gameSystem.KEY_DIR_SC_UP)
        {
            icon = gameSystem.KEY_DIR_12;
        }
        else if (btl_com_dat_get(skill_no) == 2)
        {
            icon = gameSystem.KEY_DIR_13;
        }
        else
        {
            for (idx = 0; idx < rangeTbl.GetLength(0); idx++)
            {
                if (skill_no >= rangeTbl[idx, 1] && skill_no < rangeTbl[idx, 2])
                {
                    icon = rangeTbl[idx, 0];
                    break;
                }
            }
        }
        return icon;
    }
    /// <summary>
    /// Counts the party slots scr_hensu[269] to [274] that hold a character, meaning a value of 0
    /// or more. An empty slot is negative.
    /// </summary>
    private int player_num_get(GameLib app)
    {
        int idx;
        int num = 0;
        for (idx = 0; idx < 6; idx++)
        {
            if (app.scr_hensu[269 + idx] >= 0)
            {
                num++;
            }
        }
        return num;
    }
    /// <summary>
    /// Draws the stat preview for equipping item i_idx on character chr in slot mode. It shows a
    /// label if the item is already equipped or the character cannot equip it. Otherwise it equips
    /// the item for a trial, compares attack, defence, speed and intelligence, and puts the
    /// previous item back. The party equipment indices are saved first and restored at the end, so
    /// the caller's view of them is unchanged.
    /// </summary>
    private void soubi_para_draw(GameLib app, int chr, int i_idx, int x, int y, int mode)
    {
        int line, val, color, prevIdx;
        int oldAtk, oldDef, oldInt, oldSpd, diff;
        if (chr < 0)
        {
            return;
        }
        backup_party_soubi_idx(app);
        get_party_soubi_idx(app, chr);
        __setColor(app, 16777215);
        setShadowColor(app, 0);
        // party_soubi_idx_tbl[mode] is the scr_hensu slot holding the item currently in this
        // mode's slot for the character loaded by get_party_soubi_idx.
        if (i_idx == app.scr_hensu[party_soubi_idx_tbl[mode]])
        {
            __setColor(app, 65535);
            drawString_sub(app, "装備中", x + 98, y + gameSystem.KEY_DIR_30, 9);
        }
        else if ((item_dat_tbl[i_idx][3] & (1 << chr)) == 0)
        {
            __setColor(app, 16711680);
            drawString_sub(app, "装備×", x + 98, y + gameSystem.KEY_DIR_30, 9);
        }
        else
        {
            // Reads the stats before the trial equip, because item_soubi_sub changes the values
            // that chr_para_get and get_equ_wep_atk return.
            oldAtk = get_equ_wep_atk(app, chr, 0);
            oldDef = chr_para_get(app, chr, 11);
            oldSpd = chr_para_get(app, chr, 5);
            oldInt = chr_para_get(app, chr, 4);
            prevIdx = app.scr_hensu[party_soubi_idx_tbl[mode]];
            item_soubi_sub(app, mode, i_idx, chr, -1, 1, 1);
            line = 0;
            val = get_equ_wep_atk(app, chr, 0);
            setFont(0, gameSystem.KEY_DIR_6);
            set_font_kind(1);
            __setColor(app, 16777215);
            setShadowColor(app, 0);
            // The attack row is forced to show for mode 0 and the defence row for mode 1, even
            // with no change. The speed and intelligence rows appear only when they change. Each
            // shown row moves the next one down by KEY_DIR_8.
            if (val - oldAtk != 0 || mode == 0)
            {
                diff = val - oldAtk;
                if (diff < 0)
                {
                    diff *= -1;
                }
                // A drop draws pattern 136 with number colour 2, and a rise or no change draws 121
                // with colour 1. For example, attack 30 falling to 25 shows 5 with the drop
                // marker.
                if (val < oldAtk)
                {
                    draw_ptn(app, 136, x + 70 + gameSystem.KEY_DIR_28, y + gameSystem.KEY_DIR_24);
                    color = 2;
                }
                else
                {
                    draw_ptn(app, 121, x + 70 + gameSystem.KEY_DIR_28, y + gameSystem.KEY_DIR_24);
                    color = 1;
                }
                draw_kazu_img(app, diff, 1, x + 70 + 84, y + gameSystem.KEY_DIR_22, color, 1);
                drawString_sub(app, "こうげき", x + 6 + gameSystem.KEY_DIR_10, y + gameSystem.KEY_DIR_18, 8);
                line++;
            }
            val = chr_para_get(app, chr, 11);
            if (val - oldDef != 0 || mode == 1)
            {
                diff = val - oldDef;
                if (diff < 0)
                {
                    diff *= -1;
                }
                if (val < oldDef)
                {
                    draw_ptn(app, 136, x + 70 + gameSystem.KEY_DIR_28, y + gameSystem.KEY_DIR_24 + (line * gameSystem.KEY_DIR_8));
                    color = 2;
                }
                else
                {
                    draw_ptn(app, 121, x + 70 + gameSystem.KEY_DIR_28, y + gameSystem.KEY_DIR_24 + (line * gameSystem.KEY_DIR_8));
                    color = 1;
                }
                draw_kazu_img(app, diff, 1, x + 70 + 84, y + gameSystem.KEY_DIR_22 + (line * gameSystem.KEY_DIR_8), color, 1);
                drawString_sub(app, "ぼうぎょ", x + 6 + gameSystem.KEY_DIR_10, y + gameSystem.KEY_DIR_18 + (line * gameSystem.KEY_DIR_8), 8);
                line++;
            }
            val = chr_para_get(app, chr, 5);
            if (val - oldSpd != 0)
            {
                diff = val - oldSpd;
                if (diff < 0)
                {
                    diff *= -1;
                }
                if (val < oldSpd)
                {
                    draw_ptn(app, 136, x + 70 + gameSystem.KEY_DIR_28, y + gameSystem.KEY_DIR_24 + (line * gameSystem.KEY_DIR_8));
                    color = 2;
                }
                else
                {
                    draw_ptn(app, 121, x + 70 + gameSystem.KEY_DIR_28, y + gameSystem.KEY_DIR_24 + (line * gameSystem.KEY_DIR_8));
                    color = 1;
                }
                draw_kazu_img(app, diff, 1, x + 70 + 84, y + gameSystem.KEY_DIR_22 + (line * gameSystem.KEY_DIR_8), color, 1);
                drawString_sub(app, "すばやさ", x + gameSystem.KEY_DIR_10 + 6, y + gameSystem.KEY_DIR_18 + (line * gameSystem.KEY_DIR_8), 8);
                line++;
            }
            val = chr_para_get(app, chr, 4);
            if (val - oldInt != 0)
            {
                diff = val - oldInt;
                if (diff < 0)
                {
                    diff *= -1;
                }
                if (val < oldInt)
                {
                    draw_ptn(app, 136, x + 70 + gameSystem.KEY_DIR_28, y + gameSystem.KEY_DIR_24 + (line * gameSystem.KEY_DIR_8));
                    color = 2;
                }
                else
                {
                    draw_ptn(app, 121, x + 70 + gameSystem.KEY_DIR_28, y + gameSystem.KEY_DIR_24 + (line * gameSystem.KEY_DIR_8));
                    color = 1;
                }
                draw_kazu_img(app, diff, 1, x + 70 + 84, y + gameSystem.KEY_DIR_22 + (line * gameSystem.KEY_DIR_8), color, 1);
                drawString_sub(app, "かしこさ", x + 6 + gameSystem.KEY_DIR_10, y + gameSystem.KEY_DIR_18 + (line * gameSystem.KEY_DIR_8), 8);
            }
            setFont(0, gameSystem.KEY_DIR_10);
            set_font_kind(0);
            // Re-equips the item that was there before. 9999 is passed when the slot held nothing,
            // which is a negative index.
            if (prevIdx >= 0)
            {
                item_soubi_sub(app, mode, prevIdx, chr, -1, 1, 1);
            }
            else
            {
                item_soubi_sub(app, mode, 9999, chr, -1, 1, 1);
            }
        }
        restore_party_soubi_idx(app);
    }
    /// <summary>
    /// Equips, for each slot kind, the list item with the highest get_soubi_dat value. Both kinds 0
    /// and 1 are handled when mode is 0, and only kind 0 otherwise. The party equipment indices are
    /// saved before and restored after.
    /// </summary>
    private void saikyou_soubi_set(GameLib app, int chr, int mode)
    {
        int kind, best, idx, bestVal, val;
        int kindMax = 2;
        if (mode != 0)
        {
            kindMax--;
        }
        backup_party_soubi_idx(app);
        get_party_soubi_idx(app, chr);
        for (kind = 0; kind < kindMax; kind++)
        {
            soubi_list_set_sub(app, chr, kind);
            if (app.have_item_list_max > 0)
            {
                // The comparison starts from the value of the item already equipped, so only a
                // strictly higher value replaces it. On a tie the current item is kept, and among
                // equal candidates the earliest list position wins. For example, with current 12
                // and candidates 10, 15, 15, the first 15 is equipped.
                bestVal = get_soubi_dat(app, app.scr_hensu[party_soubi_idx_tbl[kind]]);
                best = -1;
                idx = 0;
                for (; idx < app.have_item_list_max; idx++)
                {
                    // Entries of 9999 in the list are skipped as candidates.
                    if (app.have_item_list[idx] != 9999)
                    {
                        val = get_soubi_dat(app, app.have_item_list[idx]);
                        if (val > bestVal)
                        {
                            best = idx;
                            bestVal = val;
                        }
                    }
                }
                if (best >= 0)
                {
                    idx = app.have_item_list[best];
                    item_soubi(app, soubi_type_tbl2[kind], idx, chr, -1, 0);
                }
            }
        }
        restore_party_soubi_idx(app);
    }
    /// <summary>
    /// Draws the field menu. Unless a bit of 532496 is set in flg, it draws either the ten-button
    /// grid with the team and tweet buttons, or the character selection window. It then chooses
    /// which party member to highlight, and in mode 0 draws the time and gold panel and the party
    /// status strip.
    /// </summary>
    private void menu_main_draw(GameLib app, int mode, int flg)
    {
        int idx, val, key, dispOfs, frame, posX, posY, scale, line;
        int partyFlg = 0;
        int baseX, baseY, winType;
        int[] selTbl = { -1, 0, 1, -1, -1, gameSystem.KEY_DIR_19, 3, -1, -1, -1, gameSystem.KEY_DIR_11, -1 };
        frame = 0;
        draw_menu_back(app);
        baseX = 0;
        baseY = 0;
        if ((flg & 532496) == 0)
        {
            if (app.show_chr_sel == 0)
            {
                frame = 0;
                setFont(0, gameSystem.KEY_DIR_6);
                set_font_kind(1);
                for (idx = 0; idx < 10; idx++)
                {
                    // Ten buttons in two rows of five: x steps by KEY_ALL_WORK_IDX and y by 94.
                    // For example, button 7 sits in column 2 of row 1, at y 154 plus baseY.
                    posX = 69 + idx % 5 * gameSystem.KEY_ALL_WORK_IDX + baseX;
                    posY = 60 + idx / 5 * 94 + baseY;
                    scale = 100;
                    val = 100;
                    winType = 4;
                    __setColor(app, 16777215);
                    // The highlighted button uses window type 16388, a pulsing icon value and a
                    // yellow label. It is shown only when the menu is idle, sys_save[KEY_DIR_17]
                    // is set, and neither the tweet nor the team button holds the focus.
                    if (idx == app.selMnu && app.menu_act_time == 0 && app.sys_save[gameSystem.KEY_DIR_17] != 0 && twitter_button_flg == 0 && app.btl_team_chg_flg == 0)
                    {
                        val = icade_col_par_get();
                        winType = 16388;
                        __setColor(app, 16776960);
                    }
                    // Locked buttons are dimmed to value KEY_DIR_ANA_ALL, and so is button 9 when
                    // shared_data.crack_flg is set. If such a button is also selected, the pulse
                    // factor is applied on top as a percentage.
                    if (shared_data.crack_flg != 0 && idx == 9 || main_menu_lock_chk(app, idx) == 0)
                    {
                        val = gameSystem.KEY_DIR_ANA_ALL;
                        if (idx == app.selMnu && app.sys_save[gameSystem.KEY_DIR_17] != 0 && twitter_button_flg == 0 && app.btl_team_chg_flg == 0)
                        {
                            val = val * icade_col_par_get() / 100;
                        }
                    }
                    key = app.show_chr_sel == 0 ? 14 + idx : gameSystem.KEY_DIR_6 + idx;
                    // Key 0 means no touch area is registered. This is the case while a dialog is
                    // open, the menu is animating, or a tweet request is pending.
                    if (app.dialogFlg != 0 || app.menu_act_time != 0)
                    {
                        key = 0;
                    }
                    if (twitter_req_stat != 0)
                    {
                        key = 0;
                    }
                    window_draw(app, posX, posY, 102, 82, winType, 1, 100);
                    if (key != 0)
                    {
                        sys_key_req(key, posX, posY, 102, 82, 1, 2);
                    }
                    draw_menu_icon_button(app, fld_menu_idx_tbl[idx], posX + gameSystem.KEY_DIR_16, posY + 8, 100, 0, scale, val, 0, 0, 0, 0);
                    drawString_sub(app, main_menu_str_tbl[idx], posX + gameSystem.KEY_DIR_ANA_ALL3, posY + gameSystem.KEY_DIR_ANA_ALL3, 9);
                }
                setFont(0, gameSystem.KEY_DIR_10);
                set_font_kind(0);
                draw_ptn(app, 2, 8, 284);
                draw_ptn(app, 3, 216, 296);
                draw_ptn(app, 2, 8, 356);
                idx = 4;
                val = 1;
                __setColor(app, 16777215);
                setShadowColor(app, 0);
                // Setting bit 16384 in the window style marks the team button as focused.
                if (app.btl_team_chg_flg != 0 && app.sys_save[gameSystem.KEY_DIR_17] != 0)
                {
                    __setColor(app, 16776960);
                    idx |= 16384;
                }
                draw_win_cur_area(app, gameSystem.KEY_DIR_14, 308, 184, gameSystem.KEY_DIR_22, 0, 0, idx, val, 100, (app.menu_act_time == 0 ? gameSystem.KEY_DIR_21 : 0));
                // The team number shown is scr_hensu[7943] plus one, so stored team 0 is displayed
                // as 1.
                drawString_sub(app, "チーム" + get_str_large_num(app, app.scr_hensu[7943] + 1, 1), gameSystem.KEY_ALL_WORK_IDX, 314, 9);
                key = 0;
                // Counts the three team blocks, spaced 4 apart from scr_hensu[7931], whose first
                // slot holds a character. The team change hint is shown only when more than one
                // team exists.
                for (idx = 0; idx < 3; idx++)
                {
                    if (app.scr_hensu[7931 + idx * 4] >= 0)
                    {
                        key++;
                    }
                }
                if (key > 1)
                {
                    __setColor(app, 16777215);
                    drawString_sub(app, "左のボタンをタッチするとメインとなる", 468, 300, 9);
                    drawString_sub(app, "チームの変更ができます。", 468, 328, 9);
                }
                if (app.sys_save[72] != 0)
                {
                    idx = 4;
                    val = 1;
                    __setColor(app, 16777215);
                    setShadowColor(app, 0);
                    if (twitter_button_flg != 0 && app.sys_save[gameSystem.KEY_DIR_17] != 0 && twitter_req_stat == 0)
                    {
                        __setColor(app, 16776960);
                        idx |= 16384;
                    }
                    draw_win_cur_area(app, 262, 244, 184, gameSystem.KEY_DIR_22, 0, 0, idx, val, 100, (app.menu_act_time == 0 ? gameSystem.KEY_DIR_20 : 0));
                    drawString_sub(app, "ツイートする", 354, 250, 9);
                }
            }
            else
            {
                window_draw(app, 0, 0, 720, 480, gameSystem.KEY_DIR_18, 11, 100);
                // selTbl turns the selected menu index into a row of menu_sel_str_tbl and
                // menu_sel_ans_str_tbl. The window takes key 14 only when no dialog is open.
                sel_window_draw_sub(app, 8, 205, menu_sel_str_tbl[selTbl[app.selMnu]], menu_sel_ans_str_tbl[selTbl[app.selMnu]], null, app.player_max, app.show_chr, app.dialogFlg == 0 ? 14 : -1, 0, 0);
            }
        }
        // idx and val are passed to party_stat_draw; -1 means none. For menu 1 and menu KEY_DIR_3,
        // val keeps the shown character, while idx keeps it only when that menu's cursor (selSys 2
        // or selOptSta) is active and sys_save[KEY_DIR_17] is set.
        val = idx = -1;
        if (app.show_chr_sel != 0)
        {
            idx = app.show_chr;
            if (app.selMnu == 1)
            {
                val = idx;
                if (app.selSys != 2 || app.sys_save[gameSystem.KEY_DIR_17] == 0)
                {
                    idx = -1;
                }
            }
            else if (app.selMnu == gameSystem.KEY_DIR_3)
            {
                val = idx;
                if (app.selOptSta == 0 || app.sys_save[gameSystem.KEY_DIR_17] == 0)
                {
                    idx = -1;
                }
            }
        }
        if (mode == 0 && app.sub_cock_draw_cancel_flg == 0)
        {
            if ((flg & gameSystem.KEY_DIR_2) == 0 && app.show_chr_sel == 0 || app.selMnu == 8)
            {
                time_gold_draw(app, gameSystem.KEY_DIR_22, 370);
            }
            if ((flg & gameSystem.KEY_DIR_2) == 0)
            {
                // The slide offset of the status strip is frame * 4, capped at 106.
                dispOfs = frame * 4;
                if (dispOfs > 106)
                {
                    dispOfs = 106;
                }
                window_draw(app, 76, 390, 556, 90, 4, 0, 100);
                __setColor(app, 16777215);
                for (line = 0; line < 3; line++)
                {
                    // Three 4-pixel vertical dividers, 138 apart, split the strip into four member
                    // columns.
                    _fillRect(214 + line * 138, 398, 4, 74);
                }
                party_stat_draw(app, idx, val, 0, 0, dispOfs);
            }
            else
            {
                if ((app.mnuFlg & 8320) != 0 && app.dialogFlg == 0)
                {
                    // Item use modes 6 and 2 pass 99 as the highlight index. Other modes pass the
                    // selected target selUse.
                    if (app.item_use_mode == 6 || app.item_use_mode == 2)
                    {
                        idx = 99;
                    }
                    else
                    {
                        idx = app.selUse;
                    }
                }
                else if (app.selMnu == 1 && app.dialogFlg == 0)
                {
                    partyFlg = 1;
                }
                else if (app.selMnu == gameSystem.KEY_DIR_3 && app.dialogFlg == 0)
                {
                    partyFlg = 1;
                }
                // The strip is hidden while any bit of 268443776 is set in mnuFlg, unless
                // item_use_mode is 6 or 2.
                if ((app.mnuFlg & 268443776) == 0 || app.item_use_mode == 6 || app.item_use_mode == 2)
                {
                    window_draw(app, 76, 390, 556, 90, 4, 0, 100);
                    __setColor(app, 16777215);
                    for (line = 0; line < 3; line++)
                    {
                        _fillRect(214 + line * 138, 398, 4, 74);
                    }
                    party_stat_draw(app, idx, val, 0, partyFlg, 0);
                }
            }
        }
    }
    /// <summary>
    /// Returns the list position, not the quest number, of the first listed quest whose flag at
    /// scr_flg[400 + quest] is 1. If none has flag 1, it looks for flag 3, then flag 2, and returns
    /// -1 if none match.
    /// </summary>
    private short get_top_quest_no(GameLib app)
    {
        int idx;
        short top = -1;
        for (idx = 0; idx < app.have_item_list_max; idx++)
        {
            if (app.scr_flg[400 + app.have_item_list[idx]] == 1)
            {
                top = (short)idx;
                break;
            }
        }
        if (top == -1)
        {
            for (idx = 0; idx < app.have_item_list_max; idx++)
            {
                if (app.scr_flg[400 + app.have_item_list[idx]] == 3)
                {
                    top = (short)idx;
                    break;
                }
            }
            if (top == -1)
            {
                for (idx = 0; idx < app.have_item_list_max; idx++)
                {
                    if (app.scr_flg[400 + app.have_item_list[idx]] == 2)
                    {
                        top = (short)idx;
                        break;
                    }
                }
            }
        }
        return top;
    }
    /// <summary>
    /// Walks quest_narabi_tbl in its stored order and returns the first quest number whose flag in
    /// flg at 400 + quest is 1, or -1. Mode 0 searches entries 0 to 66, and any other mode searches
    /// from 67 to the end.
    /// </summary>
    private short get_now_quest(GameLib app, sbyte[] flg, int mode)
    {
        int start = 0;
        int end = 67;
        if (mode != 0)
        {
            start = 67;
            end = quest_narabi_tbl.Length;
        }
        int idx;
        short quest = -1;
        for (idx = start; idx < end; idx++)
        {
            if (flg[400 + quest_narabi_tbl[idx]] == 1)
            {
                quest = quest_narabi_tbl[idx];
                break;
            }
        }
        return quest;
    }
    /// <summary>
    /// Returns 0 (locked) when menu_idx's pair in lockTbl names a scr_hensu index and that value is
    /// below the pair's threshold. A -1 index means the entry is never locked, so with every entry
    /// at -1 each menu returns 1.
    /// </summary>
    private int main_menu_lock_chk(GameLib app, int menu_idx)
    {
        int[] lockTbl = { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
        if (lockTbl[menu_idx * 2] != -1 && app.scr_hensu[lockTbl[menu_idx * 2]] < lockTbl[menu_idx * 2 + 1])
        {
            return 0;
        }
        return 1;
    }
    /// <summary>
    /// Resets both tracking slots: offsets go to zero and the character is set to 200, which marks
    /// a free slot. The player is then put in slot 0.
    /// </summary>
    private void mov_yuka_chk_init(GameLib app)
    {
        for (int idx = 0; idx < 2; idx++)
        {
            app.mov_yuka_x[idx] = 0;
            app.mov_yuka_y[idx] = 0;
            app.mov_yuka_chk_chr[idx] = 200;
        }
        app.mov_yuka_chk_chr[0] = (short)app.plyIdx;
    }
    private int mov_yuka_ctrl_idx_get(GameLib app, int cidx)
    {
        for (int idx = 0; idx < 2; idx++)
        {
            if (app.mov_yuka_chk_chr[idx] == cidx)
            {
                return idx;
            }
        }
        return -1;
    }
    /// <summary>
    /// Returns the slot already holding cidx if there is one, otherwise claims the first free slot.
    /// It returns -1 when both slots hold other characters. A match found after a free slot still
    /// takes priority, so a character is never stored twice.
    /// </summary>
    private int mov_yuka_ctrl_chr_set(GameLib app, int cidx)
    {
        int idx;
        int slot = -1;
        for (idx = 0; idx < 2; idx++)
        {
            if (app.mov_yuka_chk_chr[idx] == 200)
            {
                if (slot == -1)
                {
                    slot = idx;
                }
            }
            else if (app.mov_yuka_chk_chr[idx] == cidx)
            {
                slot = idx;
                break;
            }
        }
        if (slot != -1)
        {
            app.mov_yuka_chk_chr[slot] = (short)cidx;
        }
        return slot;
    }
    /// <summary>
    /// Frees the slot holding cidx and zeroes its offsets. It returns that slot, or -1 if cidx is
    /// not tracked.
    /// </summary>
    private int mov_yuka_ctrl_chr_clr(GameLib app, int cidx)
    {
        for (int idx = 0; idx < 2; idx++)
        {
            if (app.mov_yuka_chk_chr[idx] == cidx)
            {
                app.mov_yuka_chk_chr[idx] = 200;
                app.mov_yuka_x[idx] = 0;
                app.mov_yuka_y[idx] = 0;
                return idx;
            }
        }
        return -1;
    }
    /// <summary>
    /// Returns 1 when character cidx is on or moving along one of the tile kinds that MyukaTbl and
    /// KyukaTbl describe for the current map, and 0 otherwise. The player always uses slot 0. Any
    /// other character needs a slot from mov_yuka_ctrl_chr_set, or the result is 0.
    /// </summary>
    private int mov_yuka_chk(GameLib app, int cidx)
    {
        int ofs, result, ptn;
        int slot = 0;
        if (cidx != app.plyIdx)
        {
            slot = mov_yuka_ctrl_idx_get(app, cidx);
            if (slot == -1)
            {
                return 0;
            }
        }
        result = 0;
        // Nothing is checked unless scr_hensu[299] is positive. For the player, scr_hensu[304] and
        // scr_hensu[1109] must also be 0.
        if (app.scr_hensu[299] > 0)
        {
            if (cidx != app.plyIdx || app.scr_hensu[304] == 0 && app.scr_hensu[1109] == 0)
            {
                int mapIdx = gctrl_map_png_idx_get(app);
                ptn = map_ptn_no_get(app, app.gchr_x[cidx], app.gchr_y[cidx], MyukaTbl[mapIdx][2]);
                if (MyukaTbl[mapIdx][0] != -1 && ptn >= MyukaTbl[mapIdx][0] && ptn <= MyukaTbl[mapIdx][1] || (app.mov_yuka_x[slot] != 0 || app.mov_yuka_y[slot] != 0))
                {
                    // Tiles are tested only when both coordinates are multiples of
                    // USER_KEY_BUTTON_MAX, that is, on a cell boundary. Only the first four
                    // pattern numbers from MyukaTbl's start count. For example, with start 40,
                    // pattern 42 matches at ofs 2.
                    if (app.gchr_x[cidx] % USER_KEY_BUTTON_MAX == 0 && app.gchr_y[cidx] % USER_KEY_BUTTON_MAX == 0)
                    {
                        for (ofs = 0; ofs < 4; ofs++)
                        {
                            if (ptn == MyukaTbl[mapIdx][0] + ofs)
                            {
                                result = 1;
                                break;
                            }
                        }
                        if (result != 0)
                        {
                            return result;
                        }
                    }
                }
                if (KyukaTbl[mapIdx][0] != -1 || app.mov_yuka_x[slot] != 0 || app.mov_yuka_y[slot] != 0)
                {
                    ptn = map_ptn_no_get(app, app.gchr_x[cidx], app.gchr_y[cidx], KyukaTbl[mapIdx][1]);
                    // A KyukaTbl hit needs the exact pattern in column 0, read from the layer
                    // given in column 1.
                    if (app.gchr_x[cidx] % USER_KEY_BUTTON_MAX == 0 && app.gchr_y[cidx] % USER_KEY_BUTTON_MAX == 0 && ptn == KyukaTbl[mapIdx][0])
                    {
                        result = 1;
                    }
                }
                if (result == 0)
                {
                    // A character still in motion also counts. This covers a nonzero slot offset,
                    // or an object position that differs from its current position.
                    if (app.mov_yuka_x[slot] != 0 || app.mov_yuka_y[slot] != 0 || app.gchr_object_x[cidx] != app.gchr_x[cidx] || app.gchr_object_y[cidx] != app.gchr_y[cidx])
                    {
                        result = 1;
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// For each tracked character whose object position has caught up with its position,
    /// jidou_yuka_mov_chk_sub runs with that character and its slot.
    /// </summary>
    private void jidou_yuka_mov_chk(GameLib app)
    {
        for (int slot = 0; slot < 2; slot++)
        {
            int chr = app.mov_yuka_chk_chr[slot];
            if (chr != 200 && app.gchr_object_x[chr] == app.gchr_x[chr] && app.gchr_object_y[chr] == app.gchr_y[chr])
            {
                jidou_yuka_mov_chk_sub(app, chr, slot);
            }
        }
    }
}
