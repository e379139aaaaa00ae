public partial class gameSystem {
    /// <summary>
    /// Runs one frame of a paged, multi-column list that also has a sort button and a sort-method
    /// window. app.item_dust_flg tracks where focus is: 0 means the cursor is in the list, 1 means
    /// it is on the sort button, 2 means the sort window is open. idx_start is the first entry of
    /// the visible page and idx is the cursor; both are updated by reference. Returns 0 when an
    /// entry of a non-empty list is chosen, otherwise -1.
    /// </summary>
    private int party_sort_ctrl(GameLib app, short[] list, int list_max, int disp_max, int disp_retu, ref int idx_start, ref sbyte idx, int mode) {
        int ret;
        int flick;
        int f3;
        int i3;
        // i3 records how direct shortcut input arrived: 0 means none, 1 means an entry or sort
        // option was picked directly, 2 means the sort window was requested.
        ret = -1;
        i3 = 0;
        // Shortcut keys are read only when no key in the 0x4c9 mask is held and the menu has no
        // horizontal offset. get_sc_key_idx turns a triggered bit from bit 14 upward into an
        // index.
        if ((app.joyCnt & 0x4c9L) == 0 && app.menu_pos_add_x == 0) {
            if (app.item_dust_flg == 2) {
                if ((app.joyTrg & (0x3fL << 14)) != 0) {
                    // While the sort window is open, six shortcut bits pick a sort option
                    // directly.
                    app.selItm = get_sc_key_idx(app.joyTrg & (0x3fL << 14));
                    i3 = 1;
                }
            } else if ((app.joyTrg & (_KEY_DIR_SOFT1 | _KEY_DIR_SELECT)) == 0 && (app.joyTrg & (0xffL << 14)) != 0) {
                // Outside the window, eight shortcut bits map to the entries of the visible page,
                // so the page start is added to the index. Picking one also pulls focus back from
                // the sort button.
                idx = (sbyte)(get_sc_key_idx(app.joyTrg & (0xffL << 14)) + idx_start);
                i3 = 1;
                app.item_dust_flg = 0;
            } else if ((app.joyTrg & (1L << 24)) != 0) {
                // Bit 24 requests the sort window; it is handled further down.
                i3 = 2;
            }
        }
        // Start index of the last page: list_max rounded down to a multiple of disp_max, then one
        // page lower when it divides evenly. With disp_max 8, list_max 10 gives 8, and list_max 16
        // also gives 8.
        f3 = list_max / disp_max * disp_max;
        if (f3 == list_max) {
            f3 -= disp_max;
        }
        // A result of 2 jumps to page 0 and a result of 3 jumps to the last page. Any non-zero
        // result also skips the cursor handling below for this frame.
        flick = menu_flick_chk(app, idx_start, f3);
        if (flick != 0) {
            switch (flick) {
                case 2:
                    menu_flick_set(app, 0, idx_start, disp_max, 1);

                    break;
                case 3:
                    menu_flick_set(app, f3 / disp_max, idx_start, disp_max, 1);

                    break;
            }
        }
        if (flick == 0) {
            // Sort window open: confirming applies the highlighted option through party_list_set.
            // A select press returns focus to the sort button, while a shortcut pick returns it to
            // the list.
            if (app.item_dust_flg == 2) {
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || i3 != 0) {
                    snd_req_sub(app, 14, 1);
                    if (i3 == 0) {
                        app.item_dust_flg = 1;
                    } else {
                        app.item_dust_flg = 0;
                    }
                    party_list_set(app, list, app.selItm, mode);
                } else {
                    // With no confirmation, the window's own selection logic moves selItm.
                    app.selItm = sel_ctrl(app);
                }
            } else {
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || i3 != 0) {
                    // The sort window opens on select while the sort button has focus, or on the
                    // bit-24 shortcut. selOpt keeps the option that was highlighted at opening, so
                    // the draw can mark it separately.
                    if (((app.joyTrg & _KEY_DIR_SELECT) != 0 && app.item_dust_flg == 1) || i3 == 2) {
                        snd_req_sub(app, 14, 1);
                        app.item_dust_flg = 2;
                        app.selOpt = app.selItm;
                        sel_ctrl_sub_init(app, 2, app.selItm, 6, 2, 1);
                    } else if (list_max > 0) {
                        if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || i3 == 1) {
                            snd_req_sub(app, 14, 1);
                            ret = 0;
                        }
                    }
                } else if (app.item_dust_flg == 0) {
                    // item_csr_ctrl3 takes an int by reference, so the sbyte cursor is copied into
                    // i3 and back; f3 keeps the old value for comparison.
                    sbyte i = idx;
                    f3 = i;
                    i3 = i;
                    item_csr_ctrl3(app, disp_max / disp_retu, list_max, disp_retu, ref i3, ref idx_start);
                    idx = (sbyte)i3;
                    // If the cursor did not move and a key in mask 9 was triggered, the cursor is
                    // at an edge of the list, so focus moves to the sort button.
                    if (f3 == idx && (app.joyTrg & 9) != 0) {
                        snd_req_sub(app, KEY_DIR_SC_DN, 1);
                        app.item_dust_flg = 1;
                    }
                } else if ((app.joyTrg & 1) != 0) {
                    snd_req_sub(app, KEY_DIR_SC_DN, 1);
                    app.item_dust_flg = 0;
                    idx = (sbyte)(idx_start + disp_max - 1);
                    if (idx >= list_max) {
                        idx = (sbyte)(list_max - 1);
                    }
                } else if ((app.joyTrg & 8) != 0) {
                    snd_req_sub(app, KEY_DIR_SC_DN, 1);
                    app.item_dust_flg = 0;
                    idx = (sbyte)(idx_start + 1);
                    if (idx >= list_max) {
                        idx = (sbyte)(list_max - 1);
                    }
                }
            }
        }
        // menu_flick_ctrl may move idx_start; f3 keeps the old start so the cursor can follow by
        // the same amount. Example: the start moves from 0 to 8 with the cursor at 3, so the
        // cursor becomes 11, then is clamped to 9 when list_max is 10.
        f3 = idx_start;
        i3 = menu_flick_ctrl(app, ref idx_start, disp_max);
        if (i3 != 0) {
            // A pending jump target sets both the start and the cursor, with an optional separate
            // cursor target. Both targets are reset to -1 so the jump is applied only once.
            if (app.menu_flick_jump_idx >= 0) {
                idx = (sbyte)(idx_start = app.menu_flick_jump_idx);
                if (app.menu_flick_jump_csr >= 0) {
                    idx = (sbyte)app.menu_flick_jump_csr;
                }
                app.menu_flick_jump_idx = -1;
                app.menu_flick_jump_csr = -1;
            } else {
                idx += (sbyte)(idx_start - f3);
            }
            if (idx >= list_max) {
                idx = (sbyte)(list_max - 1);
            }
        }

        return ret;
    }

    /// <summary>
    /// Draws what party_sort_ctrl manages: the list page, page arrows, a page counter, and either
    /// the sort button or the sort-method window.
    /// </summary>
    private void party_sort_draw(GameLib app, short[] list, int list_max, int disp_max, int idx_start, int idx, int draw_mode) {
        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        int i3 = 0;
        // The list gets 2 instead of 0 in item_list_draw2's argument after idx while focus is off
        // the list, or while the sys_save flag at KEY_DIR_17 is clear.
        if ((app.item_dust_flg != 0) || ((app.sys_save[KEY_DIR_17]) == 0)) {
            i3 = 2;
        }
        item_list_draw2(app, KEY_DIR_SC_UP + 50, KEY_DIR_SC_UP + 51, KEY_DIR_SC_UP + 278, USER_KEY_BUTTON_MAX, KEY_DIR_SC_UP + 294, KEY_DIR_SC_UP + 56, list, null, idx_start, disp_max, list_max, 2, idx, i3, draw_mode, 0, 14);
        // Page arrows and their key areas appear only when there is more than one page and focus
        // is in the list. sysTim / 4 % 4 shifts each arrow by 0 to 3, changing every four ticks.
        if ((list_max > disp_max) && (app.item_dust_flg == 0)) {
            draw_ptn_sub2(app, KEY_DIR_SC_UP + 48, KEY_DIR_14 - app.sysTim / 4 % 4, 184, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            sys_key_req(KEY_DIR_SC_UP, 5, KEY_DIR_ANA_ALL * 3 + 18, KEY_DIR_ANA_ALL, 5 * KEY_DIR_SC_UP, 1, 2);
            draw_ptn_sub2(app, 61, 670 + app.sysTim / 4 % 4, 184, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            sys_key_req(KEY_DIR_SC_DN, 665, 168, KEY_DIR_ANA_ALL, 5 * KEY_DIR_SC_UP, 1, 2);
        }
        if (list_max > 0) {
            // The page counter shows current/total, with the total rounded up. With disp_max 8 and
            // list_max 10, idx_start 8 shows 2, and the total is (10 + 7) / 8 = 2.
            draw_kazu(app, idx_start / disp_max + 1, 1, 638, 334);
            draw_ptn(app, 105, 655, 336);
            draw_kazu(app, (list_max + disp_max - 1) / disp_max, 1, 680, 334);
        }
        int f3;
        // Outside the sort window only the sort button is drawn. It turns yellow and gains bit 14
        // in its style when it has focus and the sys_save flag is set.
        if (app.item_dust_flg != 2) {
            i3 = 4;
            f3 = 1;
            __setColor(app, 0xffffff);
            setShadowColor(app, 0);
            if ((app.item_dust_flg == 1 && app.sys_save[KEY_DIR_17] != 0)) {
                __setColor(app, 0xffff00);
                i3 |= 1 << 14;
            }
            draw_win_cur_area(app, 556, 6, 146, KEY_DIR_SHARP, 0, 0, i3, f3, 100, KEY_LADDER);
            drawString_sub(app, "ならびかえ", 569, KEY_DIR_4, 8);
        } else {
            window_draw(app, 14, 94, 694, 236, 1, 0, 100);
            __setColor(app, 0xffffff);
            drawString_sub(app, "ならびかえる方法を選択してください。", 360, 106, 9);
            i3 = 0;
            for (; i3 < sort_str_tbl.Length; i3++) {
                int i4;
                // Options are laid out in two columns 214 apart and rows 60 apart, so option 3
                // lands at x 382, y 204.
                int f4 = 168 + i3 % 2 * 214;
                int f5 = 144 + i3 / 2 * 60;
                i4 = 4;
                f3 = 1;
                __setColor(app, 0xffffff);
                setShadowColor(app, 0);
                // The highlighted option is drawn yellow. The option that was current when the
                // window opened (selOpt) gets frame style 2, which overrides the highlight's style
                // 1 when both are the same option.
                if ((app.selItm == i3)) {
                    __setColor(app, 0xffff00);
                    f3 = 1;
                    if ((app.sys_save[KEY_DIR_17]) != 0) {
                        i4 |= 1 << 14;
                    }
                }
                if ((app.selOpt == i3)) {
                    f3 = 2;
                }
                draw_win_cur_area(app, f4, f5, 168, KEY_DIR_SHARP, 0, 0, i4, f3, 100, KEY_LADDER - 10 + i3);
                drawString_sub(app, sort_str_tbl[i3], f4 + 84, f5 + KEY_DIR_SC_UP, 9);
            }
        }
    }

    /// <summary>
    /// Runs the job-change screen as three stages in app.genFlg: 0 picks a party member through
    /// party_sort_ctrl, 1 picks a job from a paged list, and 2 asks for yes/no confirmation. Soft
    /// key 1 steps back one stage. At stage 0 it instead sets the same scr_hensu[276]/[277] and
    /// not_flip_cnt values that a confirmed change sets.
    /// </summary>
    private void tensyoku_ctrl(GameLib app) {
        int i3, f3, f4;
        int f5 = 0;
        app.cptDrw |= 0x20000;
        if ((app.genFlg) == 0) {
            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
                snd_req_sub(app, KEY_DIR_1, 1);
                app.scr_hensu[276] = 1;
                app.scr_hensu[277] = 0;
                app.not_flip_cnt = 1;
            } else {
                // Party list with eight entries per page in two columns; the chosen member's list
                // position is kept in app.show_chr.
                i3 = party_sort_ctrl(app, app.shop_item_list, app.mnuMax, 8, 2, ref app.menu_idx_start, ref app.show_chr, 7);
                if (i3 != -1) {
                    // A member was chosen: reset the job cursor and rebuild have_item_list from
                    // scratch.
                    app.genFlg = 1;
                    app.itemIdx = 0;
                    app.itemIdxSta = 0;
                    app.have_item_list_max = 0;
                    i3 = 0;
                    for (; i3 < KEY_DIR_2; i3++) {
                        // Each character has a 130-entry record starting at scr_hensu[4001], and
                        // offset KEY_DIR_7 holds the current job. A job below KEY_DIR_2 is offered
                        // when its bit is set in scr_hensu[170] and it differs from that current
                        // job, so the member's own job is never listed.
                        if ((app.scr_hensu[170] & (1 << i3)) != 0 && app.scr_hensu[4001 + app.shop_item_list[app.show_chr] * 130 + KEY_DIR_7] != i3) {
                            app.have_item_list[app.have_item_list_max++] = (short)i3;
                        }
                    }
                }
            }
        } else if ((app.genFlg) == 2) {
            // Shortcut bits 14 and 15 pick yes or no directly and count as a confirmation.
            if ((app.joyCnt & 0x4c9L) == 0 && (app.joyTrg & (3L << 14)) != 0) {
                app.selAsk = get_sc_key_idx(app.joyTrg & (3L << 14));
                f5 = 1;
            }
            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
                snd_req_sub(app, KEY_DIR_1, 1);
                app.genFlg--;
            } else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || f5 != 0) {
                snd_req_sub(app, 14, 1);
                // selAsk 0 is yes: the job is written into the character record, then skill
                // mastery and level data are refreshed for that character before image_ptn[1] is
                // reloaded.
                if ((app.selAsk) == 0) {
                    app.scr_hensu[276] = 1;
                    app.scr_hensu[277] = 0;
                    app.not_flip_cnt = 1;
                    f3 = 4001 + app.shop_item_list[app.show_chr] * 130;
                    app.scr_hensu[f3 + KEY_DIR_7] = app.have_item_list[app.itemIdx];
                    bskill_master_chk(app, app.shop_item_list[app.show_chr], 1);
                    lvup_dat_set(app, app.shop_item_list[app.show_chr], 3);
                    app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[7931 + app.scr_hensu[7943] * 4]);
                    app.scr_hensu[169] = 1;
                    Update_Counter(app, 1037, 1);
                } else {
                    app.genFlg--;
                }
            } else if ((app.joyCnt & 9) != 0) {
                // Addition binds tighter than &, so this is (selAsk + 1) & 1, which toggles 0 to 1
                // and 1 to 0.
                app.selAsk = app.selAsk + 1 & 1;
                snd_req_sub(app, KEY_DIR_SC_DN, 1);
            }
        } else {
            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
                snd_req_sub(app, KEY_DIR_1, 1);
                app.genFlg--;
            } else {
                f5 = 0;
                if ((app.joyCnt & 0x4c9L) == 0
                 && app.menu_pos_add_x == 0
                 && (app.joyTrg & (_KEY_DIR_SOFT1 | _KEY_DIR_SELECT)) == 0
                 && (app.joyTrg & (0xffL << 14)) != 0) {
                    // A shortcut on a job other than the one under the cursor moves the cursor
                    // there; a shortcut on the job already under it confirms it through f5.
                    i3 = get_sc_key_idx(app.joyTrg & (0xffL << 14)) + app.itemIdxSta;
                    if ((i3 != app.itemIdx)) {
                        app.itemIdx = i3;
                        snd_req_sub(app, KEY_DIR_SC_DN, 1);
                    } else {
                        f5 = 1;
                    }
                }
                // Start of the last page for eight jobs per page, computed as in party_sort_ctrl.
                f3 = app.have_item_list_max / 8 * 8;
                if ((f3 == app.have_item_list_max)) {
                    f3 -= 8;
                }
                i3 = menu_flick_chk(app, app.itemIdxSta, f3);
                if (i3 != 0) {
                    switch (i3) {
                        case 2:
                            menu_flick_set(app, 0, app.itemIdxSta, 8, 1);

                            break;
                        case 3:
                            menu_flick_set(app, f3 / 8, app.itemIdxSta, 8, 1);

                            break;
                    }
                }
                if (i3 == 0) {
                    if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || f5 != 0) {
                        snd_req_sub(app, 14, 1);
                        app.genFlg++;
                    } else {
                        // The cursor mode is 3 only for this call and is then set to 2.
                        app.item_csr_mode = 3;
                        // Four rows of two columns, giving eight jobs per page.
                        item_csr_ctrl3(app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
                        app.item_csr_mode = 2;
                    }
                }
                // Same page-flick follow-up as in party_sort_ctrl: the cursor moves by the page
                // start's change, or to a pending jump target, then is clamped to the last job.
                f5 = app.itemIdxSta;
                i3 = menu_flick_ctrl(app, ref app.itemIdxSta, 8);
                if (i3 != 0) {
                    if (app.menu_flick_jump_idx >= 0) {
                        app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                        if (app.menu_flick_jump_csr >= 0) {
                            app.itemIdx = app.menu_flick_jump_csr;
                        }
                        app.menu_flick_jump_idx = -1;
                        app.menu_flick_jump_csr = -1;
                    } else {
                        app.itemIdx += app.itemIdxSta - f5;
                    }
                    if (app.itemIdx >= app.have_item_list_max) {
                        app.itemIdx = app.have_item_list_max - 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws the job-change screen for each genFlg stage: the party list at stage 0, otherwise the
    /// job list with its description and, at stage 2, the confirmation window.
    /// </summary>
    private void tensyoku_draw(GameLib app) {
        draw_menu_back(app);
        menu_title_draw(app, KEY_DIR_SC_UP + 242, 4);
        draw_ptn(app, 2, KEY_DIR_2 - 8, 356);
        if ((app.genFlg) == 0) {
            __setColor(app, 0xffffff);
            drawString_sub(app, "Ｊｏｂ．を変更したいキャラクターを", 360, 378, 9);
            drawString_sub(app, "選んでください", 360, 406, 9);
            party_sort_draw(app, app.shop_item_list, app.mnuMax, 8, app.menu_idx_start, app.show_chr, KEY_DIR_6);
        } else {
            // The two-line job description comes from job_setumei_str_tbl at job * 2 and job * 2 +
            // 1. It is skipped while the menu has a horizontal offset.
            if ((app.menu_pos_add_x) == 0) {
                __setColor(app, 0xffffff);
                drawString_sub(app, job_setumei_str_tbl[app.have_item_list[app.itemIdx] * 2], 360, 378, 9);
                drawString_sub(app, job_setumei_str_tbl[app.have_item_list[app.itemIdx] * 2 + 1], 360, 406, 9);
            }
            drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
            int i3 = 0;
            // Unlike party_sort_draw, style 2 is used here only on the confirmation stage with the
            // sys_save flag set.
            if ((app.genFlg) == 2 && (app.sys_save[KEY_DIR_17]) != 0) {
                i3 = 2;
            }
            item_list_draw2(app, KEY_DIR_SC_UP + 50, KEY_DIR_SC_UP + 51, KEY_DIR_SC_UP + 278, USER_KEY_BUTTON_MAX, KEY_DIR_SC_UP + 294, KEY_DIR_SC_UP + 56,
                        app.have_item_list, null, app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, i3, KEY_DIR_8, 0, 14);
            if (app.have_item_list_max > 8) {
                draw_ptn_sub2(app, KEY_DIR_SC_UP + 48, KEY_DIR_14 - app.sysTim / 4 % 4, 184, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                sys_key_req(KEY_DIR_SC_UP, 5, KEY_DIR_ANA_ALL * 3 + 18, KEY_DIR_ANA_ALL, 5 * KEY_DIR_SC_UP, 1, 2);
                draw_ptn_sub2(app, 61, 670 + app.sysTim / 4 % 4, 184, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                sys_key_req(KEY_DIR_SC_DN, 665, 168, KEY_DIR_ANA_ALL, 5 * KEY_DIR_SC_UP, 1, 2);
            }
            if (app.have_item_list_max > 0) {
                draw_kazu(app, app.itemIdxSta / 8 + 1, 1, 638, 334);
                draw_ptn(app, 105, 655, 336);
                draw_kazu(app, (app.have_item_list_max + 8 - 1) / 8, 1, 680, 334);
            }
            if ((app.genFlg) == 2) {
                // The first line of the question is filled in with the job's name from
                // zoku_name_tbl.
                string[] i5 = new string[2];
                i5[0] = string.Format(menu_sel_str_tbl[KEY_DIR_ANA_ALL][0], zoku_name_tbl[app.have_item_list[app.itemIdx]]);
                i5[1] = menu_sel_str_tbl[KEY_DIR_ANA_ALL][1];
                sel_window_draw(app, 14, 70, i5, menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL], 2, app.selAsk, 14, 0);
            }
        }
    }

    /// <summary>
    /// Returns a special skill index for characters from KEY_DIR_5 upward. (chr - KEY_DIR_5) % 3
    /// picks one of three source ranges, and an index inside that range is moved to the same offset
    /// in a block starting at 427, 441 or 455. Example: with chr KEY_DIR_5 + 1, skill 210 becomes
    /// 441 + 4 = 445. Other characters and indexes are returned unchanged.
    /// </summary>
    private int sp_skill_name_chk(GameLib app, int chr, int skill_idx) {
        if (chr >= KEY_DIR_5) {
            if ((chr - KEY_DIR_5) % 3 == 0) {
                if (skill_idx >= KEY_DIR_ANA_ALL3 && skill_idx < 66) {
                    skill_idx = 427 + (skill_idx - KEY_DIR_ANA_ALL3);
                }
            } else if ((chr - KEY_DIR_5) % 3 == 1) {
                if (skill_idx >= 206 && skill_idx < 220) {
                    skill_idx = 441 + (skill_idx - 206);
                }
            } else if ((chr - KEY_DIR_5) % 3 == 2) {
                if (skill_idx >= 136 && skill_idx < 150) {
                    skill_idx = 455 + (skill_idx - 136);
                }
            }
        }
        return skill_idx;
    }

    /// <summary>
    /// Same mapping as sp_skill_name_chk, but into blocks starting at 322, 336 and 350. With chr
    /// KEY_DIR_5 + 2, skill 140 becomes 350 + 4 = 354.
    /// </summary>
    private int sp_skill_setumei_chk(GameLib app, int chr, int skill_idx) {
        if (chr >= KEY_DIR_5) {
            if ((chr - KEY_DIR_5) % 3 == 0) {
                if (skill_idx >= KEY_DIR_ANA_ALL3 && skill_idx < 66) {
                    skill_idx = 322 + (skill_idx - KEY_DIR_ANA_ALL3);
                }
            } else if ((chr - KEY_DIR_5) % 3 == 1) {
                if (skill_idx >= 206 && skill_idx < 220) {
                    skill_idx = 336 + (skill_idx - 206);
                }
            } else if ((chr - KEY_DIR_5) % 3 == 2) {
                if (skill_idx >= 136 && skill_idx < 150) {
                    skill_idx = 350 + (skill_idx - 136);
                }
            }
        }
        return skill_idx;
    }

    private void set_3d_camera(GameLib app, int type, int mode, int time, int wait) {
        set_3d_camera_sub(app, type, mode, time, wait, UnityEngine.Vector3.zero);
    }
    /// <summary>
    /// Loads camera preset row type from btl_cam_dat: columns 0 to 2 give the position in _cam, 3
    /// to 5 the Euler angles in _rot, and 6 the field of view. Nothing happens when that preset is
    /// already current, so repeated calls do not undo later camera moves.
    /// </summary>
    private void set_3d_camera_sub(GameLib app, int type, int mode, int time, int wait, UnityEngine.Vector3 ofs_tvec) {
        float f5, f6, f7;
        if ((app.btl_gcam_type) != type) {
            int i3, i4;
            int w5 = 0;
            int w6 = 0;
            float f2 = 0.0f;
            f7 = f2;
            f6 = f2;
            f5 = f2;
            _cam = new UnityEngine.Vector3(btl_cam_dat[type, 0] + f5, btl_cam_dat[type, 1] + f6, btl_cam_dat[type, 2] + f7);
            _rot = UnityEngine.Quaternion.Euler(btl_cam_dat[type, 3], btl_cam_dat[type, 4], btl_cam_dat[type, 5]);
            field_of_view = btl_cam_dat[type, 6];
            app.btl_gcam_type = type;
        }
    }

    /// <summary>
    /// Area numbers start at 4, and the table is read as a grid three cells wide: +1 is the next
    /// cell in a row and +3 is the cell below. Size 4 fills a vertical pair, 3 a horizontal pair, 8
    /// a 2x2 block, 2 all nine cells, and any other size a single cell.
    /// </summary>
    private void area_emy_idx_set(GameLib app, int area, int idx, int size) {
        area -= 4;
        if ((size) == 4) {
            app.area_emy_idx_tbl[area] = (sbyte)idx;
            app.area_emy_idx_tbl[area + 3] = (sbyte)idx;
        } else if ((size) == 3) {
            app.area_emy_idx_tbl[area] = (sbyte)idx;
            app.area_emy_idx_tbl[area + 1] = (sbyte)idx;
        } else if ((size) == 8) {
            app.area_emy_idx_tbl[area] = (sbyte)idx;
            app.area_emy_idx_tbl[area + 1] = (sbyte)idx;
            app.area_emy_idx_tbl[area + 3] = (sbyte)idx;
            app.area_emy_idx_tbl[area + 3 + 1] = (sbyte)idx;
        } else if ((size) == 2) {
            for (int i3 = 0; i3 < 9; i3++) {
                app.area_emy_idx_tbl[i3] = (sbyte)idx;
            }
        } else {
            app.area_emy_idx_tbl[area] = (sbyte)idx;
        }
    }

    /// <summary>
    /// Returns 1 if a spot for the size class is free, else 0. Only cells outside column 2 and row
    /// 1 are tried as anchors, and the scan stops at 6 cells for sizes 4 and 2. A cell counts as
    /// free when area_chr_chk returns 0 for area 4 + cell.
    /// </summary>
    private int area_free_chk(GameLib app, int size, int cnt) {
        int ret = 0;
        int f3, f4;
        int i3 = 9;
        if ((size) == 4 || (size) == 2) {
            i3 = 6;
        }
        f3 = 0;
        for (; f3 < i3; f3++) {
            if (f3 % 3 != 2 && f3 / 3 != 1) {
                if ((size) == 4) {
                    // Size 4 also needs the cell below to be free and cannot anchor in row 2. With
                    // the limit of 6, only cells 0 and 1 qualify, which checks areas 4 and 7 or
                    // areas 5 and 8.
                    if (f3 / 3 != 2 && area_chr_chk(app, 4 + f3, 1) == 0 && area_chr_chk(app, 4 + f3 + 3, 1) == 0) {
                        break;
                    }
                } else if ((size) == 3) {
                    // Size 3 also needs the cell to its right to be free and anchors only in
                    // column 0, checking cells 0 and 1 or cells 6 and 7.
                    if (f3 % 3 != 1 && area_chr_chk(app, 4 + f3, 1) == 0 && area_chr_chk(app, 4 + f3 + 1, 1) == 0) {
                        break;
                    }
                } else if ((size) == 1) {
                    // Size 1 may use cells 0, 1 and 6, but never 7.
                    if (f3 != 7 && area_chr_chk(app, 4 + f3, 1) == 0) {
                        break;
                    }
                } else if (area_chr_chk(app, 4 + f3, 1) == 0) {
                    break;
                }
            }
        }
        // The loop stops early only on a free spot, so reaching the limit means none was found.
        if ((f3) != i3) {
            ret = 1;
        }
        return ret;
    }

    /// <summary>
    /// Clears entries 0 to 3 of area_emy_idx_tbl that hold idx, or all four when idx is -1, by
    /// setting them to -1.
    /// </summary>
    private void area_data_del(GameLib app, int idx) {
        for (int i3 = 0; i3 < 4; i3++) {
            if ((app.area_emy_idx_tbl[i3] == idx) || idx == -1) {
                app.area_emy_idx_tbl[i3] = -1;
            }
        }
    }

    /// <summary>
    /// Queues a colour fade for character idx in the first free slot of btl_chr_color_req, where -1
    /// in column 0 marks a free slot. Columns 1 to 3 hold the target RGB on a 0 to 255 scale, 4 the
    /// duration, 5 the frames to wait, and 6 the frames elapsed. If every slot is taken, the
    /// request is not stored.
    /// </summary>
    private void btl_chr_color_req_set(GameLib app, int idx, int r, int g, int b, int time, int wait) {
        for (int f3 = 0; f3 < KEY_DIR_16; f3++) {
            if ((app.btl_chr_color_req[f3, 0] == -1)) {
                app.btl_chr_color_req[f3, 0] = (short)idx;
                app.btl_chr_color_req[f3, 1] = (short)r;
                app.btl_chr_color_req[f3, 2] = (short)g;
                app.btl_chr_color_req[f3, 3] = (short)b;
                app.btl_chr_color_req[f3, 4] = (short)time;
                app.btl_chr_color_req[f3, 5] = (short)wait;
                app.btl_chr_color_req[f3, 6] = 0;

                break;
            }
        }
    }

    /// <summary>
    /// Advances each queued colour fade by one frame. The wait counter counts down first; then the
    /// colour is blended from btl_chr_col toward the target by elapsed / duration. btl_chr_col is
    /// written only at the end, so every frame blends from the same start colour: with duration 10
    /// and 3 frames elapsed, the result is 30% of the way.
    /// </summary>
    private void btl_chr_color_req_chk(GameLib app) {
        for (int f3 = 0; f3 < KEY_DIR_16; f3++) {
            if ((app.btl_chr_color_req[f3, 0] != -1)) {
                if (app.btl_chr_color_req[f3, 5] == 0) {
                    int r, g;
                    int idx = app.btl_chr_color_req[f3, 0];
                    float f4 = 1.0f / app.btl_chr_color_req[f3, 4];
                    float f5 = f4 * app.btl_chr_color_req[f3, 6];
                    UnityEngine.Color s7 = new UnityEngine.Color(app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], app.btl_chr_alpha[idx] / 100.0f);
                    UnityEngine.Color s6 = new UnityEngine.Color(app.btl_chr_color_req[f3, 1] / 255.0f, app.btl_chr_color_req[f3, 2] / 255.0f, app.btl_chr_color_req[f3, 3] / 255.0f, app.btl_chr_alpha[idx] / 100.0f);
                    s7 = UnityEngine.Color.Lerp(s7, s6, f5);
                    // When the fade ends, the target colour is stored for characters below
                    // btl_chr_max and the slot is reset to free.
                    if (app.btl_chr_color_req[f3, 6] >= app.btl_chr_color_req[f3, 4]) {
                        if (idx < app.btl_chr_max) {
                            app.btl_chr_col[idx, 0] = s6.r;
                            app.btl_chr_col[idx, 1] = s6.g;
                            app.btl_chr_col[idx, 2] = s6.b;
                        }
                        app.btl_chr_color_req[f3, 0] = -1;
                        app.btl_chr_color_req[f3, 1] = -1;
                        app.btl_chr_color_req[f3, 2] = -1;
                        app.btl_chr_color_req[f3, 3] = -1;
                        app.btl_chr_color_req[f3, 4] = -1;
                        app.btl_chr_color_req[f3, 5] = -1;
                        app.btl_chr_color_req[f3, 6] = 0;
                    } else {
                        app.btl_chr_color_req[f3, 6]++;
                    }
                    g3d_col_set_chr(app, idx, s7.r, s7.g, s7.b, app.btl_chr_alpha[idx] / 100.0f, 0);
                } else {
                    app.btl_chr_color_req[f3, 5]--;
                }
            }
        }
    }

    /// <summary>
    /// Queues an alpha fade in the first free slot of btl_chr_alpha_req. The columns hold the
    /// index, target alpha in percent, duration, wait and frames elapsed. If every slot is taken,
    /// the request is not stored.
    /// </summary>
    private void btl_chr_alpha_req_set(GameLib app, int idx, int alpha, int time, int wait) {
        for (int f3 = 0; f3 < KEY_DIR_16; f3++) {
            if ((app.btl_chr_alpha_req[f3, 0] == -1)) {
                app.btl_chr_alpha_req[f3, 0] = (short)idx;
                app.btl_chr_alpha_req[f3, 1] = (short)alpha;
                app.btl_chr_alpha_req[f3, 2] = (short)time;
                app.btl_chr_alpha_req[f3, 3] = (short)wait;
                app.btl_chr_alpha_req[f3, 4] = 0;

                break;
            }
        }
    }

    /// <summary>
    /// Advances each queued alpha fade by one frame once its wait runs out. Alpha moves linearly in
    /// integer percent from the stored value, which is written only at the end: from 100 toward 0
    /// over 10 frames, 3 frames elapsed gives 100 - 30 = 70, or 0.7. Indexes at or above
    /// btl_chr_max start from 100 and keep no stored alpha.
    /// </summary>
    private void btl_chr_alpha_req_chk(GameLib app) {
        for (int f3 = 0; f3 < KEY_DIR_16; f3++) {
            if ((app.btl_chr_alpha_req[f3, 0] != -1)) {
                if (app.btl_chr_alpha_req[f3, 3] == 0) {
                    int i3;
                    int idx = app.btl_chr_alpha_req[f3, 0];
                    float f4;
                    if (idx < app.btl_chr_max) {
                        i3 = (app.btl_chr_alpha_req[f3, 1] - app.btl_chr_alpha[idx]) * app.btl_chr_alpha_req[f3, 4] / app.btl_chr_alpha_req[f3, 2];
                        f4 = (app.btl_chr_alpha[idx] + i3) / 100.0f;
                    } else {
                        i3 = (app.btl_chr_alpha_req[f3, 1] - 100) * app.btl_chr_alpha_req[f3, 4] / app.btl_chr_alpha_req[f3, 2];
                        f4 = (100 + i3) / 100.0f;
                    }
                    if (app.btl_chr_alpha_req[f3, 4] >= app.btl_chr_alpha_req[f3, 2]) {
                        f4 = app.btl_chr_alpha_req[f3, 1] / 100.0f;
                        if (idx < app.btl_chr_max) {
                            app.btl_chr_alpha[idx] = app.btl_chr_alpha_req[f3, 1];
                        }
                        app.btl_chr_alpha_req[f3, 0] = -1;
                        app.btl_chr_alpha_req[f3, 1] = -1;
                        app.btl_chr_alpha_req[f3, 2] = -1;
                        app.btl_chr_alpha_req[f3, 3] = -1;
                        app.btl_chr_alpha_req[f3, 4] = 0;
                    } else {
                        app.btl_chr_alpha_req[f3, 4]++;
                    }
                    g3d_col_set_chr(app, idx, app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], f4, 0);
                } else {
                    app.btl_chr_alpha_req[f3, 3]--;
                }
            }
        }
    }

    /// <summary>
    /// Queues a move for a character, or for the camera when idx is KEY_DIR_8. The target goes into
    /// btl_chr_trans_reqf column 0 and the start is captured when the move begins. fov is kept
    /// multiplied by 100 and truncated to a short. chr_move_flg marks that movement is pending. If
    /// no slot is free, the request is not stored.
    /// </summary>
    private void btl_chr_trans_req_set(GameLib app, int idx, UnityEngine.Vector3 vec, float fov, int time, int wait) {
        for (int f3 = 0; f3 < KEY_DIR_16; f3++) {
            if ((app.btl_chr_trans_req[f3, 0] == -1)) {
                app.btl_chr_trans_req[f3, 0] = (short)idx;
                app.btl_chr_trans_req[f3, 1] = (short)time;
                app.btl_chr_trans_req[f3, 2] = (short)wait;
                app.btl_chr_trans_req[f3, 4] = (short)(fov * 100);
                app.btl_chr_trans_req[f3, 3] = 0;
                app.btl_chr_trans_reqf[f3, 0] = vec;
                app.btl_chr_trans_reqf[f3, 1].x = 0.0f;
                app.btl_chr_trans_reqf[f3, 1].y = 0.0f;
                app.btl_chr_trans_reqf[f3, 1].z = 0.0f;
                app.chr_move_flg = true;

                break;
            }
        }
    }

    /// <summary>
    /// Advances each queued move by one frame. Index KEY_DIR_8 moves _cam and steps field_of_view.
    /// Other indexes pick an object in GSYS.cobj_data_obj: indexes from KEY_DIR_9 up map to 8
    /// onward, party members go through scr_hensu[269 + idx], and the rest map from KEY_DIR_19
    /// onward.
    /// </summary>
    private void btl_chr_trans_req_chk(GameLib app) {
        int i, f3, f4, f5;
        int obj_idx = 0;
        float f6, f7;
        UnityEngine.Vector3 tvec = new UnityEngine.Vector3(0, 0, 0);
        for (i = 0; i < KEY_DIR_16; i++) {
            if ((app.btl_chr_trans_req[i, 0] != -1)) {
                app.chr_move_flg = true;
                if ((app.btl_chr_trans_req[i, 2]) == 0) {
                    f5 = app.btl_chr_trans_req[i, 0];
                    if ((f5 == KEY_DIR_8)) {
                        // On the first frame the start point is captured. For the camera, a
                        // per-frame fov step in hundredths is also computed: (target*100 -
                        // current*100) / duration, truncated.
                        if ((app.btl_chr_trans_req[i, 3]) == 0) {
                            app.btl_chr_trans_reqf[i, 1] = app.kp_cam;
                            app.btl_chr_trans_req[i, 5] = (short)((app.btl_chr_trans_req[i, 4] - field_of_view * 100) / app.btl_chr_trans_req[i, 1]);
                        }
                    } else {
                        if ((f5) >= KEY_DIR_9) {
                            obj_idx = 8 + (f5 - KEY_DIR_9);
                        } else if ((f5) < app.btl_ply_max) {
                            obj_idx = 0 + app.scr_hensu[269 + f5];
                        } else {
                            obj_idx = KEY_DIR_19 + (f5) - app.btl_ply_max;
                        }
                        if ((app.btl_chr_trans_req[i, 3]) == 0) {
                            if ((GSYS.cobj_data_obj[obj_idx]) != null) {
                                app.btl_chr_trans_reqf[i, 1] = GSYS.cobj_data_obj[obj_idx].transform.position;
                            }
                        }
                    }
                    f7 = 1.0f / app.btl_chr_trans_req[i, 1];
                    f6 = 0.0f;
                    // Progress is a sum of steps that shrink each frame, so the motion slows near
                    // the end. With duration 4, progress is 0.375 after 1 frame elapsed and 0.6875
                    // after 2; Vector3.Lerp clamps anything over 1.
                    for (f3 = 0; f3 < app.btl_chr_trans_req[i, 3]; f3++) {
                        f6 += f7 * 1.5f - f7 * (f3) / app.btl_chr_trans_req[i, 1];
                    }
                    tvec = UnityEngine.Vector3.Lerp(app.btl_chr_trans_reqf[i, 1], app.btl_chr_trans_reqf[i, 0], f6);
                    if ((f5) == KEY_DIR_8 && app.btl_chr_trans_req[i, 5] != 0) {
                        f7 = app.btl_chr_trans_req[i, 5] / 100.0f;
                        field_of_view = field_of_view + f7;
                    }
                    // On the last frame the exact target position and fov are set and the slot is
                    // cleared, so rounding in the steps leaves no drift.
                    if ((app.btl_chr_trans_req[i, 3]) >= app.btl_chr_trans_req[i, 1]) {
                        tvec = app.btl_chr_trans_reqf[i, 0];
                        if ((f5) == KEY_DIR_8) {
                            field_of_view = app.btl_chr_trans_req[i, 4] / 100.0f;
                        }
                        app.btl_chr_trans_req[i, 0] = -1;
                        app.btl_chr_trans_req[i, 1] = -1;
                        app.btl_chr_trans_req[i, 2] = -1;
                        app.btl_chr_trans_req[i, 3] = -1;
                        app.btl_chr_trans_reqf[i, 0].x = 0.0f;
                        app.btl_chr_trans_reqf[i, 0].y = 0.0f;
                        app.btl_chr_trans_reqf[i, 0].z = 0.0f;
                        app.btl_chr_trans_reqf[i, 1].x = 0.0f;
                        app.btl_chr_trans_reqf[i, 1].y = 0.0f;
                        app.btl_chr_trans_reqf[i, 1].z = 0.0f;
                    } else {
                        app.btl_chr_trans_req[i, 3]++;
                    }
                    if ((f5) == KEY_DIR_8) {
                        _cam = tvec;
                    } else {
                        if ((GSYS.cobj_data_obj[obj_idx]) != null) {
                            GSYS.cobj_data_obj[obj_idx].transform.position = tvec;
                        }
                    }
                } else {
                    app.btl_chr_trans_req[i, 2]--;
                }
            }
        }
    }

    /// <summary>
    /// Queues a rotation toward the Euler angles vec in the first free slot of btl_chr_rotate_req,
    /// with identity as the placeholder start. If no slot is free, the request is not stored.
    /// </summary>
    private void btl_chr_rotate_req_set(GameLib app, int idx, UnityEngine.Vector3 vec, int time, int wait) {
        for (int i = 0; i < KEY_DIR_16; i++) {
            if ((app.btl_chr_rotate_req[i, 0] == -1)) {
                app.btl_chr_rotate_req[i, 0] = (short)idx;
                app.btl_chr_rotate_req[i, 1] = (short)time;
                app.btl_chr_rotate_req[i, 2] = (short)wait;
                app.btl_chr_rotate_req[i, 3] = 0;
                app.btl_chr_rotate_reqf[i, 0] = UnityEngine.Quaternion.Euler(vec);
                app.btl_chr_rotate_reqf[i, 1] = UnityEngine.Quaternion.identity;
                app.chr_move_flg = true;

                break;
            }
        }
    }

    /// <summary>
    /// Same as btl_chr_rotate_req_set, but takes the target as a quaternion.
    /// </summary>
    private void btl_chr_rotate_req_set2(GameLib app, int idx, UnityEngine.Quaternion qua, int time, int wait) {
        for (int i = 0; i < KEY_DIR_16; i++) {
            if ((app.btl_chr_rotate_req[i, 0] == -1)) {
                app.btl_chr_rotate_req[i, 0] = (short)idx;
                app.btl_chr_rotate_req[i, 1] = (short)time;
                app.btl_chr_rotate_req[i, 2] = (short)wait;
                app.btl_chr_rotate_req[i, 3] = 0;
                app.btl_chr_rotate_reqf[i, 0] = qua;
                app.btl_chr_rotate_reqf[i, 1] = UnityEngine.Quaternion.identity;
                app.chr_move_flg = true;

                break;
            }
        }
    }
}
