public partial class gameSystem {

    /// <summary>
    /// Draws one page of a grid of list cells, or two pages while menu_pos_add_x is non-zero, and
    /// registers a key region for each filled slot. For each slot it reads list[i], chooses the
    /// frame flags and the value m (100, or 60 to dim the row), draws the frame, and then draws the
    /// content for draw_type. The checks run before window_draw because they decide how the frame
    /// and text look.
    /// </summary>
    private void item_list_draw2(GameLib app, int sx, int sy, int wh, int ht, int xwh, int yht, short[] list, string[] draw_str_tbl, int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int option, int sys_key_st) {
        int i, j, k, n, cnt, x, y = 0, z;
        int m;
        int chr = -1;
        int chr2 = -1;

        int l;
        int graph_drw, window_drw, frame_drw;
        int dx, dy;
        int offset_idx;
        int page_x;
        int draw_y_sta;

        int scr_cnt = 1;
        int scr_add_draw_idx;
        int scr_cnt_add = 1;

        int dy2 = 0;

        // When graph_drw ends up 1, no key regions are registered at 476. Each draw_type tests its
        // own state flags, and an open dialog always forces it on.
        graph_drw = 0;
        if (draw_type == 0 || draw_type == 9) {
            if ((app.mnuFlg & 403710080) != 0) {
                graph_drw = 1;
            }
        } else if (draw_type == 2 || draw_type == 1 || draw_type == 3 || draw_type == 11) {
            if ((app.mnuFlg & 8320) != 0) {
                graph_drw = 1;
            }

            // chr is a character number: in battle it comes from scr_hensu, otherwise from
            // shop_item_list, in both cases indexed by show_chr. The skill checks and the
            // skill-link names read it later.
            if (app.battle_flg) {
                chr = app.scr_hensu[269 + app.show_chr];
            } else {
                chr = app.shop_item_list[app.show_chr];
            }
            chr2 = app.show_chr;
        } else if (draw_type == 6) {
            if (app.shop_sel_flg != 0) {
                graph_drw = 1;
            }
        } else if (draw_type == 10) {
            if (app.selOpt > 0) {
                graph_drw = 1;
            }
            chr = app.scr_hensu[269 + app.show_chr];
            chr2 = app.show_chr;
        } else if (draw_type == KEY_DIR_1 || draw_type == KEY_DIR_2) {
            if (app.selSys != 0) {
                graph_drw = 1;
            }
        } else if (draw_type == KEY_DIR_3) {
            // The value put in dy here is overwritten at 108 before it is read.
            dy = app.now_max_cost - combo_cost_get(app, app.scr_hensu[269 + app.show_chr], -1);
        } else if (draw_type == KEY_DIR_5 || draw_type == KEY_DIR_6) {
            if (app.item_dust_flg == 2 || app.use_item_wait_cnt > 0 || ((app.mnuFlg & 268435456) != 0 && app.selOdr != 0)) {
                graph_drw = 1;
            }
        } else if (draw_type == KEY_DIR_7) {
            if (app.item_dust_flg == 2 || app.genFlg == 3) {
                graph_drw = 1;
            }
        } else if (draw_type == KEY_DIR_8) {
            if (app.genFlg == 2) {
                graph_drw = 1;
            }
        }

        // A non-zero dialogFlg overrides every draw_type, so slots never register key regions
        // while a dialog is up.
        if (app.dialogFlg != 0) {
            graph_drw = 1;
        }

        // offset_idx and x both start at sx. offset_idx is the horizontal origin of the page; x is
        // recomputed for each slot as the key-region position.
        sx = offset_idx = x = sx;
        y = sy;

        // While the page slides, pending draws are flushed and a 720-wide g2d request is opened.
        // Its height is yht times the row count (draw_dip_max / x_line, integer division).
        // Example: draw_dip_max 8, x_line 2, yht 100 gives height 400 and a centre at (360, 200).
        // Clipping is switched off so the neighbouring page can be drawn outside the list area.
        if (app.menu_pos_add_x != 0) {
            req_flush(1);
            g2d_req_init(this.layer_zoom[this.cam_layer], 0 + this.screen_ofx, y - this.screen_ofy, 720, yht * (draw_dip_max / x_line), 360, (yht * (draw_dip_max / x_line)) / 2);
            clip_enable_flg = false;
            //仮の座標を指定して描画位置をずらす
            offset_idx = x - (0 + screen_ofx);
            // This makes y equal to -screen_ofy, so drawing is relative to the request origin set
            // up above. The key-region coordinates are rebuilt from sy and are not affected.
            y -= sy + screen_ofy;
            scr_cnt = 2;
            graph_drw = 1;
        }
        // draw_y_sta is the top edge for drawing on both passes. x and y, rebuilt from sx and sy
        // for every slot, are used only for key regions.
        draw_y_sta = y;
        // k gets the same start here, but it is overwritten at 100 and used inside the loop only
        // as scratch.
        scr_add_draw_idx = (k = draw_idx_sta);

        // Pass 0 draws the current page at offset_idx + menu_pos_add_x. Pass 1 draws the
        // neighbouring page 720 pixels away. When the slide offset is positive, scr_cnt_add
        // becomes -1, so the previous page goes on the left. Example: draw_idx_sta 16,
        // draw_dip_max 8, menu_pos_add_x 50 makes pass 1 start at index 8, at page_x = offset_idx
        // + 50 - 720. With a negative offset it starts at 24, at +720.
        for (n = 0; n < scr_cnt; n++) {
            page_x = offset_idx + app.menu_pos_add_x;
            if (n != 0 && app.menu_pos_add_x > 0) {
                scr_cnt_add = -1;
            }
            // A flick jump index of 0 or more replaces the computed start of the second pass with
            // that index.
            if ((app.menu_flick_jump_idx >= 0) && n > 0) {
                scr_add_draw_idx = app.menu_flick_jump_idx;
            } else {
                scr_add_draw_idx += draw_dip_max * n * scr_cnt_add;
            }
            page_x += (720 * (n * scr_cnt_add));
            i = k = scr_add_draw_idx;

            for (j = 0; j < draw_dip_max; j++) {
                // Slots fill row by row: column = j % x_line, row = j / x_line. Example: x_line 2,
                // j 5 gives column 1, row 2, so dx = xwh and dy2 = 2 * yht.
                dx = (j % x_line) * xwh;
                dy2 = (j / x_line) * yht;
                x = sx + dx;
                y = sy + dy2;
                dx = page_x + dx;
                dy = draw_y_sta + dy2;

                // Slots past list_max get an empty frame only and no key region. i still advances
                // at 480.
                if (i >= list_max) {
                    //枠打ち
                    window_draw(app, dx, dy, wh, ht, 4, 0, 100);
                } else {
                    // m starts at 100. The checks below may lower it to 60. It is passed to
                    // window_draw and the icon calls, and any value other than 100 switches the
                    // text colour at 245.
                    m = 100;
                    cnt = list[i];
                    window_drw = 4;
                    frame_drw = 1;
                    __setColor(app, 16777215);
                    setShadowColor(app, 0);
                    // The selection highlight appears only for stop_sel 0 or 2 and only while not
                    // sliding. The 16384 bit is added only for stop_sel 0.
                    if (i == now_sel) {
                        if (stop_sel == 0 || stop_sel == 2) {
                            if (app.menu_pos_add_x == 0) {
                                frame_drw = 1;
                                //enchaseにしてないのは長押し時に0になるので白枠に出来ない為
                                if (stop_sel == 0) {
                                    window_drw |= 16384;
                                }
                                __setColor(app, 16776960);
                            }
                        }
                    }
                    if (draw_type == 0) {
                        // Because & binds tighter than |, the expression 16 | window_drw & 16384
                        // keeps only the 16384 selection bit and sets 16, dropping the 4 set at
                        // 116. Here a row is dimmed in two cases: outside battle with selGrp 0
                        // when bit 16 of the item flags is clear, or for item kind 43 when either
                        // script value tested is set.
                        if ((item_dat_tbl[cnt][0] & 16) == 0 && app.selGrp == 0 && !app.battle_flg || (item_dat_tbl[cnt][2] == 43 && (app.scr_hensu[299] > 0 || app.scr_hensu[256] != 0))) {
                            window_drw = 16 | window_drw & 16384;
                            m = 60;
                        }

                        // Kind 39 skips these battle checks. The kind 27/28 test dims when the
                        // living count plus jyogai_chk equals btl_ply_max.
                        if (app.battle_flg && item_dat_tbl[cnt][2] != 39) {
                            if ((item_dat_tbl[cnt][2] == 27 || item_dat_tbl[cnt][2] == 28) && living_chr_get(app, 0) + jyogai_chk(app, 0) == app.btl_ply_max) {
                                window_drw = 16 | window_drw & 16384;
                                m = 60;
                            } else if (exp_up_item_use_chk(app, cnt) == 0) {
                                window_drw = 16 | window_drw & 16384;
                                m = 60;
                            } else if ((item_effect_no_tbl[cnt][2] & 65536) != 0) {
                                if (non_result_btl_chk(app) != -1) {
                                    window_drw = 16 | window_drw & 16384;
                                    m = 60;
                                }
                            }
                        }
                    } else if (draw_type == 2 || draw_type == 1) {
                        z = 0;
                        // For option 0 the check uses character parameters 8 and 7. For option 1
                        // it uses the battle hp/sp values of btl_act_que_tbl[0], and
                        // bcombo_ply_flg forces z to 0. A non-zero z dims the row. Any other
                        // option leaves z at 0.
                        if (option == 0) {
                            z = skill_use_chk(app, chr, cnt, chr_para_get(app, chr, 8), chr_para_get(app, chr, 7), 0);
                        } else if (option == 1) {
                            z = 1;
                            if (app.bcombo_ply_flg || skill_use_chk(app, chr, cnt, app.btl_chr_hp_write[app.btl_act_que_tbl[0]], app.btl_chr_sp_write[app.btl_act_que_tbl[0]], 1) == 0) {
                                z = 0;
                            }
                        }
                        if (z != 0) {
                            m = 60;
                            window_drw = 16 | window_drw & 16384;
                        }
                        // These battle-only tests read columns 9, 4 and 10 of skill_data_tbl. Only
                        // the first matching branch runs, and every branch dims in the same way.
                        if (app.battle_flg) {
                            if (skill_data_tbl[cnt][9] == 22 && living_chr_get(app, 0) + jyogai_chk(app, 0) == app.btl_ply_max) {
                                m = 60;
                                window_drw = 16 | window_drw & 16384;
                            } else if (skill_data_tbl[cnt][9] == 58 && (chr_forward_get(app, 1) == 0 || living_chr_get(app, 0) == 1)) {
                                m = 60;
                                window_drw = 16 | window_drw & 16384;
                            } else if (skill_data_tbl[cnt][9] == 57 && living_chr_get(app, 0) == 1) {
                                m = 60;
                                window_drw = 16 | window_drw & 16384;
                            } else if (skill_data_tbl[cnt][9] == 262 && app.scr_flg[660 + skill_data_tbl[cnt][12]] == 0) {
                                m = 60;
                                window_drw = 16 | window_drw & 16384;
                            } else if (skill_data_tbl[cnt][9] == 255 && app.scr_flg[660 + skill_data_tbl[cnt][14]] == 0) {
                                m = 60;
                                window_drw = 16 | window_drw & 16384;
                            } else if (skill_data_tbl[cnt][4] == 3 && !yuusya_living_chk(app)) {
                                m = 60;
                                window_drw = 16 | window_drw & 16384;
                            } else if (skill_data_tbl[cnt][10] == 154 && (app.btl_chr_stat[app.btl_act_que_tbl[0]] & 8192) != 0) { /* ドーピングスキル */
                                m = 60;
                                window_drw = 16 | window_drw & 16384;
                            }
                        }
                    } else if (draw_type == 6) {
                        // A negative price always dims the row. Mode 0 also dims when sint_cmp on
                        // scr_hensu from 308 is below 0 or owned plus queued reaches 99. Mode 4
                        // dims when scr_hensu[255] is less than the price or on the same 99 limit.
                        // Mode 8 dims on the kakin_hensu balance or when kakin_buy_item_chk
                        // returns 0.
                        if (app.shop_price_list[i] < 0 || (app.shop_mode == 0 && (sint_cmp(app, app.scr_hensu, 308, app.shop_price_list[i]) < 0 || (get_have_item_num(app, cnt, 0) + app.shop_buy_num_list[i]) >= 99)
                                                           || app.shop_mode == 4 && (app.scr_hensu[255] - app.shop_price_list[i] < 0 || (get_have_item_num(app, cnt, 0) + app.shop_buy_num_list[i]) >= 99)
                                                           || app.shop_mode == 8 && (sint_get(app, app.kakin_hensu, 0) - app.shop_price_list[i] < 0 || kakin_buy_item_chk(app, cnt, app.shop_buy_num_list[i], i) == 0))) {
                            m = 60;
                            window_drw = 16 | window_drw & 16384;
                        }
                    } else if (draw_type == 5) {
                        // The 9999 entry is the row that gets the fixed label at 263, so it is
                        // never dimmed here.
                        if (cnt != 9999 && app.selEqu >= 2 && item_dat_tbl[cnt][2] == 0 && chr_soubi_chk(app, app.show_chr, cnt) != 0 && app.scr_hensu[party_soubi_idx_tbl[app.selEqu]] != cnt) {
                            m = 60;
                            window_drw = 16 | window_drw & 16384;
                        }
                    } else if (draw_type == 10) {
                        if (app.selOpt > 0) {
                            window_drw &= ~16384;
                        }
                    } else if (draw_type == 11) {
                        // Entries here hold the skill number plus one in the low 12 bits. Example:
                        // 0x2005 gives skill 4, and bits 12 to 15 give 2, the value that 233 and
                        // 353 pass on. A zero entry is skipped. This branch changes only m, so the
                        // frame keeps its flags.
                        if (app.battle_flg) {
                            if (cnt > 0) {
                                if (skill_data_tbl[(short)((cnt & 4095) - 1)][9] == 22 && living_chr_get(app, 0) + jyogai_chk(app, 0) == app.btl_ply_max) {
                                    m = 60;
                                } else if (skill_data_tbl[(short)((cnt & 4095) - 1)][9] == 58 && (chr_forward_get(app, 1) == 0 || living_chr_get(app, 0) == 1)) {
                                    m = 60;
                                } else if (skill_data_tbl[(short)((cnt & 4095) - 1)][9] == 57 && living_chr_get(app, 0) == 1) {
                                    m = 60;
                                } else if (skill_data_tbl[(short)((cnt & 4095) - 1)][9] == 262 && app.scr_flg[660 + skill_data_tbl[(short)((cnt & 4095) - 1)][12]] == 0) {
                                    m = 60;
                                } else if (skill_data_tbl[(short)((cnt & 4095) - 1)][9] == 255 && app.scr_flg[660 + skill_data_tbl[(short)((cnt & 4095) - 1)][14]] == 0) {
                                    m = 60;
                                } else if (skill_data_tbl[(short)((cnt & 4095) - 1)][4] == 3 && !yuusya_living_chk(app)) {
                                    m = 60;
                                } else if (skill_data_tbl[(short)((cnt & 4095) - 1)][10] == 154 && (app.btl_chr_stat[app.btl_act_que_tbl[0]] & 8192) != 0) { /* ドーピングスキル */
                                    m = 60;
                                }
                            }
                        }
                    } else if (draw_type == 12) {
                        // With both selAsk and selEqu at 0, the highlight bit, the frame and the
                        // highlight colour are all removed.
                        if (app.selAsk == 0 && app.selEqu == 0) {
                            window_drw &= ~16384;
                            frame_drw = 0;
                            __setColor(app, 16777215);
                        }
                    } else if (draw_type == 13) {
                        // The skill_gousei[0] entry is decoded the same way (low 12 bits minus
                        // one). The attribute check applies only when that value is below 38.
                        if (((short) ((app.skill_gousei[0] & 4095) - 1)) < 38 && chr_zoku_chk(app, (short) (cnt >> 12 & 0xf), (short) ((cnt & 4095) - 1)) == 0) {
                            m = 60;
                        }
                    } else if (draw_type == KEY_DIR_1 || draw_type == KEY_DIR_2) {
                        if (app.selOpt != 0 && app.sys_save[31] != 0) {
                            window_drw &= ~16384;
                            frame_drw = 0;
                            __setColor(app, 16777215);
                        }
                    }

                    // The frame is drawn before the contents so that icons and text land on top.
                    // The colour switch comes afterwards, so only the text is affected.
                    window_draw(app, dx, dy, wh, ht, window_drw, frame_drw, m);
                    if (m != 100) {
                        __setColor(app, 9737364);
                    }

                    if (draw_type == 0 || draw_type == 5) {
                        if (draw_type == 0 || cnt != 9999) {
                            // The icon is drawn first because m is reused below for the count,
                            // which replaces the dimming value. Counts come from scr_flg: cnt
                            // below 295 reads 660 + cnt, otherwise 600 + (cnt - 295). Example: cnt
                            // 300 reads scr_flg[605].
                            z = get_item_icon(cnt);
                            if (z >= 0) {
                                draw_ptn_sub2(app, z, dx + KEY_DIR_SC_UP, dy + KEY_DIR_SC_UP, 100, 100, 0, 100, m, 0, 0, 0, 0, 0, 0);
                            }
                            if (cnt < 295) {
                                m = app.scr_flg[660 + cnt];
                            } else {
                                m = app.scr_flg[600 + cnt - 295];
                            }
                            draw_kazu(app, m, 1, dx + 272 - 6, dy + KEY_DIR_10);
                            drawString_sub(app, draw_str_tbl[cnt], dx + 62 - 6, dy + KEY_DIR_6, 8);
                        } else {
                            drawString_sub(app, "装備を外す", dx + 88, dy + KEY_DIR_6, 8);
                        }
                    } else if (draw_type == 9) {
                        // The name and option use shop_item_list[i] rather than cnt. The option
                        // byte is bits 8 to 15 of scr_hensu[1700 + id]. wep_str_tbl is indexed by
                        // cnt - 115, so entries must be at least 115.
                        z = get_item_icon(cnt);
                        if (z >= 0) {
                            draw_ptn_sub2(app, z, dx + KEY_DIR_SC_DN, dy + KEY_DIR_17, 60, 60, 0, 100, m, 0, 0, 0, 0, 0, 0);
                        }
                        wep_name_draw(app, app.shop_item_list[i], dx + 60, dy + 10, 0, 8);
                        wep_option_draw(app, dx + 58, dy + KEY_DIR_24, (short) (app.scr_hensu[1700 + app.shop_item_list[i]] >> 8 & 255), 0);

                        drawString_sub(app, "ＡＴＫ", dx + 189 - KEY_DIR_2, dy + 72, 8);
                        draw_kazu_str_sub(app, wep_str_tbl[cnt - 115], 1, dx + 366 - 80, dy + 72, 1, 8, KEY_DIR_2);
                        // k is reused for the value from get_have_wep_atk; a plus sign and that
                        // value are drawn only when it is positive.
                        k = get_have_wep_atk(app, app.shop_item_list[i], 2);
                        if (k > 0) {
                            drawString_sub(app, "＋", dx + 366 + 6 - USER_KEY_BUTTON_MAX, dy + 72, 8);
                            draw_kazu_str_sub(app, k, 1, dx + 366, dy + 72, 1, 8, KEY_DIR_2);
                        }
                        if (app.shop_price_list[i] != 0) {
                            //売却済みの印をつける
                            __setColor(app, 16713472);
                            _fillRect(dx + 390 + 6, dy + KEY_DIR_23 + 6, KEY_DIR_2, KEY_DIR_2);
                        }
                        // Pattern 238 is drawn after the fill, so it sits on top of the marker.
                        draw_ptn(app, 238, dx + 390, dy + KEY_DIR_23);
                    } else if (draw_type == 2 || draw_type == 1 || draw_type == 3 || draw_type == KEY_DIR_4) {
                        // A -1 entry under KEY_DIR_4 shows only the fixed string. Otherwise the
                        // cost shown is SP when column 1 is non-zero, else HP when column 0 is
                        // non-zero, else the special icon or remaining counts. The 3 or 0 argument
                        // follows m, so dimmed rows draw their numbers differently.
                        if (draw_type == KEY_DIR_4 && cnt == -1) {
                            drawString_sub(app, "？？？？？？？？", dx + 60 - 8, dy + KEY_DIR_11, 8);
                        } else {
                            draw_ptn_sub2(app, get_skill_icon(cnt), dx + KEY_DIR_SC_UP - 4, dy + KEY_DIR_SC_UP, 100, 100, 0, 100, m, 0, 0, 0, 0, 0, 0);
                            setFont(0, KEY_DIR_6);
                            set_font_kind(1);
                            if (skill_data_tbl[cnt][1] != 0) {
                                draw_ptn(app, 69, dx + 246, dy + 10);
                                if (m != 100) {
                                    draw_kazu_img_sub(app, ace_shouhi_sp_get(app, app.show_chr, skill_data_tbl[cnt][1], cnt), 1, dx + 272, dy + KEY_DIR_20, 100, 100, 3, 1, KEY_DIR_SC_UP);
                                } else {
                                    draw_kazu_img_sub(app, ace_shouhi_sp_get(app, app.show_chr, skill_data_tbl[cnt][1], cnt), 1, dx + 272, dy + KEY_DIR_20, 100, 100, 0, 1, KEY_DIR_SC_UP);
                                }
                            } else if (skill_data_tbl[cnt][0] != 0) {
                                draw_ptn(app, 68, dx + 246, dy + 10);
                                k = ace_shouhi_hp_get(app, app.show_chr, skill_data_tbl[cnt][0], cnt);
                                // HP costs of four or more digits are shifted 10 pixels right.
                                if (kazu_keta_get(app, k) >= 4) {
                                    if (m != 100) {
                                        draw_kazu_img_sub(app, k, 1, dx + 272 + 10, dy + KEY_DIR_20, 100, 100, 3, 1, KEY_DIR_SC_UP);
                                    } else {
                                        draw_kazu_img_sub(app, k, 1, dx + 272 + 10, dy + KEY_DIR_20, 100, 100, 0, 1, KEY_DIR_SC_UP);
                                    }
                                } else {
                                    if (m != 100) {
                                        draw_kazu_img_sub(app, k, 1, dx + 272, dy + KEY_DIR_20, 100, 100, 3, 1, KEY_DIR_SC_UP);
                                    } else {
                                        draw_kazu_img_sub(app, k, 1, dx + 272, dy + KEY_DIR_20, 100, 100, 0, 1, KEY_DIR_SC_UP);
                                    }
                                }
                            } else if (skill_data_tbl[cnt][10] == 154) {
                                draw_ptn(app, 59, dx + 246, dy + 14);
                            } else if (skill_data_tbl[cnt][9] == 255) {
                                drawString_sub(app, "残", dx + 224 + 10 + 10, dy + KEY_DIR_10, 8);
                                draw_kazu_img_sub(app, app.scr_flg[660 + skill_data_tbl[cnt][14]], 1, dx + 272 + 10, dy + KEY_DIR_20 - 10 + 4, 100, 100, 0, 1, KEY_DIR_SC_UP);
                            } else if (skill_data_tbl[cnt][9] == 262) {
                                drawString_sub(app, "残", dx + 224 + 10 + 10, dy + KEY_DIR_10, 8);
                                draw_kazu_img_sub(app, app.scr_flg[660 + skill_data_tbl[cnt][12]], 1, dx + 272 + 10, dy + KEY_DIR_20 - 10 + 4, 100, 100, 0, 1, KEY_DIR_SC_UP);
                            }
                            // The font and font kind are put back to the defaults used by the name
                            // text and later slots.
                            setFont(0, KEY_DIR_10);
                            set_font_kind(0);
                            // With option 1 the name lookup takes the character from
                            // scr_hensu[7931 + btl_active_party * 4 + chr]. Otherwise it uses
                            // shop_item_list[show_chr].
                            if (option == 1) {
                                drawString_sub(app, draw_str_tbl[sp_skill_name_chk(app, app.scr_hensu[7931 + app.btl_active_party * 4 + chr], cnt)], dx + KEY_DIR_MAX - 4, dy + KEY_DIR_6, 8);
                            } else {
                                drawString_sub(app, draw_str_tbl[sp_skill_name_chk(app, app.shop_item_list[app.show_chr], cnt)], dx + KEY_DIR_MAX - 4, dy + KEY_DIR_6, 8);
                            }
                        }
                    } else if (draw_type == 11 || draw_type == 10) {
                        //スキル連携
                        if (cnt != 0) {
                            // The two linked skill names come from the high and low bytes of
                            // scr_hensu[3074 + chr * 6 + i]. Example: 0x0305 gives names 3 and 5.
                            // The small font is set only around that line and restored afterwards.
                            k = (short) ((cnt & 4095) - 1);
                            draw_ptn_sub2(app, get_skill_icon(k), dx + KEY_DIR_SC_DN - 4, dy + KEY_DIR_3, 60, 60, 0, 100, m, 0, 0, 0, 0, 0, 0);
                            drawString_sub(app, "ＭＰ", dx + 291 - KEY_DIR_2 + KEY_DIR_SC_UP, dy + KEY_DIR_11, 8, KEY_DIR_6);
                            draw_kazu_str_sub(app, ace_shouhi_sp_get(app, app.show_chr, skill_data_tbl[k][1], k), 1, dx + 360 - KEY_DIR_2 + KEY_DIR_6, dy + KEY_DIR_11, 1, 8, KEY_DIR_2);
                            drawString_sub(app, draw_str_tbl[k], dx + 60, dy + KEY_DIR_11, 8);
                            setFont(0, KEY_DIR_4);
                            string str = string.Format("{0}＋{1}", skill_name_tbl[app.scr_hensu[3074 + chr * 6 + i] >> 8 & 255], skill_name_tbl[app.scr_hensu[3074 + chr * 6 + i] & 255]);
                            drawString_sub(app, str, dx + 200, dy + 65, 9);
                            setFont(0, KEY_DIR_6);
                        } else {
                            drawString_sub(app, "未設定", dx + 60, dy + KEY_DIR_11, 8);
                        }
                    } else if (draw_type == KEY_DIR_SC_UP || draw_type == KEY_DIR_SC_DN) {
                        //スキル適性
                        k = (short) ((cnt & 4095) - 1);
                        draw_ptn_sub2(app, get_skill_icon(k), dx + KEY_DIR_SC_DN - 4, dy + KEY_DIR_3, 60, 60, 0, 100, m, 0, 0, 0, 0, 0, 0);
                        if (draw_type == KEY_DIR_SC_DN) {
                            menu_bup_draw_sub(app, dx + 209, dy + 8, (short) (cnt >> 12 & 0xf), 6, 0, m == 100 ? 0 : 1, 0, -1);
                        }
                        drawString_sub(app, draw_str_tbl[k], dx + 60, dy + KEY_DIR_11, 8);
                    } else if (draw_type == 6) {
                        z = get_item_icon(cnt);
                        setFont(0, KEY_DIR_6);
                        set_font_kind(1);
                        if (z >= 0) {
                            draw_ptn_sub2(app, z, dx + 6, dy + KEY_DIR_SC_UP, 100, 100, 0, 100, m, 0, 0, 0, 0, 0, 0);
                        }
                        // In shop mode 8 the name moves up. For cnt == KEY_DIR_5 an extra note is
                        // drawn in a separate colour, and the colour saved from
                        // shared_data.now_col is restored afterwards.
                        if (app.shop_mode == 8) {
                            drawString_sub(app, draw_str_tbl[i], dx + KEY_DIR_ANA_ALL, dy + 8, 8);
                            if (cnt == KEY_DIR_5) {
                                z = shared_data.now_col;
                                __setColor(app, 16711680);
                                drawString_sub(app, "＊店売りあり", dx + KEY_DIR_ANA_ALL + 65, dy + 8, 8, KEY_DIR_6);
                                __setColor(app, z);
                            }
                        } else {
                            drawString_sub(app, draw_str_tbl[i], dx + KEY_DIR_ANA_ALL, dy + KEY_DIR_8, 8);
                        }
                        setFont(0, KEY_DIR_10);
                        set_font_kind(0);

                        // When either of the two low flag bits is set, k is the count from
                        // get_have_item_num(..., 0) and l the count from (..., 1). Mode 8 prints k
                        // - l next to one label and k next to the other; other modes draw both
                        // numbers around pattern 105.
                        if ((item_dat_tbl[cnt][0] & 3) != 0) {
                            if ((item_dat_tbl[cnt][0] & 1) != 0) {
                                k = get_have_item_num(app, cnt, 0);
                                l = get_have_item_num(app, cnt, 1);
                            } else {
                                k = get_have_item_num(app, cnt, 0);
                                l = get_have_item_num(app, cnt, 1);
                            }

                            if (app.shop_mode == 8) {
                                setFont(0, KEY_DIR_6);
                                set_font_kind(1);
                                drawString_sub(app, "装備中", dx + KEY_DIR_ANA_ALL, dy + 10 + KEY_DIR_12, 8);
                                draw_kazu_str_sub(app, k - l, 1, dx + KEY_DIR_ANA_ALL + 76, dy + 10 + KEY_DIR_12, 1, 8, KEY_DIR_2);
                                drawString_sub(app, "総数", dx + KEY_DIR_ANA_ALL + 76 + KEY_DIR_16, dy + 10 + KEY_DIR_12, 8);
                                draw_kazu_str_sub(app, k, 1, dx + KEY_DIR_ANA_ALL + 76 + KEY_DIR_16 + KEY_DIR_MAX, dy + 10 + KEY_DIR_12, 1, 8, KEY_DIR_2);
                                setFont(0, KEY_DIR_10);
                                set_font_kind(0);
                            } else {
                                if ((item_dat_tbl[cnt][0] & 1) != 0) {
                                    draw_kazu(app, k, 1, dx + 266, dy + KEY_DIR_22);
                                    draw_ptn(app, 105, dx + 266 - KEY_DIR_14 + 4, dy + KEY_DIR_24);
                                    draw_kazu(app, l, 1, dx + 266 - KEY_DIR_28 + 2, dy + KEY_DIR_22);
                                } else {
                                    draw_kazu(app, k, 1, dx + 266, dy + KEY_DIR_22);
                                    draw_ptn(app, 105, dx + 266 - KEY_DIR_14 + 4, dy + KEY_DIR_24);
                                    draw_kazu(app, l, 1, dx + 266 - KEY_DIR_28 + 2, dy + KEY_DIR_22);
                                }
                            }
                        } else {
                            setFont(0, KEY_DIR_6);
                            set_font_kind(1);

                            // The same layout is used for items flagged 4 or 256, with the counts
                            // fetched directly. Mode 8 items without those flags may show a set
                            // size from kakin_item_para[i, 3] when it exceeds 1.
                            if (app.shop_mode == 8 && (item_dat_tbl[cnt][0] & (4 | 256)) != 0) {
                                drawString_sub(app, "装備中", dx + KEY_DIR_ANA_ALL, dy + 8 + KEY_DIR_12, 8);
                                draw_kazu_str_sub(app, get_have_item_num(app, cnt, 0) - get_have_item_num(app, cnt, 1), 1, dx + KEY_DIR_ANA_ALL + 76, dy + 8 + KEY_DIR_12, 1, 8, KEY_DIR_2);
                                drawString_sub(app, "総数", dx + KEY_DIR_ANA_ALL + 76 + KEY_DIR_16, dy + 8 + KEY_DIR_12, 8);
                                draw_kazu_str_sub(app, get_have_item_num(app, cnt, 0), 1, dx + KEY_DIR_ANA_ALL + 76 + KEY_DIR_16 + KEY_DIR_MAX, dy + 8 + KEY_DIR_12, 1, 8, KEY_DIR_2);
                            } else {
                                draw_kazu(app, get_have_item_num(app, cnt, 0), 1, dx + 266, dy + KEY_DIR_22);
                                if ((item_dat_tbl[cnt][0] & (4 | 256)) != 0) {
                                    draw_ptn(app, 105, dx + 266 - KEY_DIR_14 + 3, dy + KEY_DIR_22);
                                    draw_kazu(app, get_have_item_num(app, cnt, 1), 1, dx + 266 - KEY_DIR_28 - 8, dy + KEY_DIR_22);
                                } else {
                                    if (app.shop_mode == 8) {
                                        if (kakin_item_para[i, 3] > 1) {
                                            drawString_sub(app, kakin_item_para[i, 3] + "個セット", dx + KEY_DIR_ANA_ALL, dy + 8 + KEY_DIR_12, 8);
                                        }
                                    }
                                }
                            }
                            setFont(0, KEY_DIR_10);
                            set_font_kind(0);
                        }

                        // A negative price, which was already dimmed at 191, is drawn through
                        // minus_draw in place of digits.
                        if (app.shop_price_list[i] >= 0) {
                            draw_kazu_img(app, app.shop_price_list[i], 1, dx + 266 - KEY_DIR_SC_UP, dy + 14, 0, 1);
                        } else {
                            minus_draw(app, dx + 266 - KEY_DIR_SC_UP, dy + 14, 5, 0, 1);
                        }

                        setFont(0, KEY_DIR_6);
                        set_font_kind(1);
                        // The currency mark depends on the mode. Mode 8 only changes the colour,
                        // mode 4 adds a text label, and every other mode draws pattern 65.
                        if (app.shop_mode == 8) {
                            __setColor(app, 16759296);
                        } else if (app.shop_mode == 4) {
                            __setColor(app, 16759296);
                            drawString_sub(app, "枚", dx + 372 + KEY_DIR_2 + 7, dy + KEY_DIR_13, 8);
                        } else if (app.shop_mode != 8) {
                            draw_ptn(app, 65, dx + 266, dy + KEY_DIR_SC_UP);
                        }
                        setFont(0, KEY_DIR_10);
                        set_font_kind(0);
                    } else if (draw_type == KEY_DIR_3) {
                        draw_ptn_sub2(app, get_skill_icon(cnt), dx + KEY_DIR_SC_DN, dy + KEY_DIR_3, 60, 60, 0, 100, m, 0, 0, 0, 0, 0, 0);
                        drawString_sub(app, draw_str_tbl[cnt], dx + KEY_DIR_SHARP + 5, dy + 11, 8);
                    } else if (draw_type == KEY_DIR_5) {
                        if (app.item_use_mode == 6 || app.item_use_mode == 2) {
                            ply_stat_one_draw(app, dx, dy, cnt, 6, 1);
                        } else {
                            ply_stat_one_draw(app, dx, dy, cnt, 6, (i == now_sel ? 1 : 0));
                        }
                    } else if (draw_type == KEY_DIR_6 || draw_type == KEY_DIR_7) {
                        if (draw_type == KEY_DIR_7 && cnt == 9999) {
                            drawString_sub(app, "チームから外す", dx + 60, dy + KEY_DIR_6, 8);
                        } else {
                            ply_stat_one_draw(app, dx, dy, cnt, 6, (i == now_sel && app.sys_save[31] != 0 ? 1 : 0));
                        }
                    } else if (draw_type == KEY_DIR_8) {
                        // Each character owns a 130-value block starting at 4001. Level is stored
                        // at +72 + cnt and shown plus one; experience is at +89 + cnt. Example:
                        // character 2, cnt 3 gives l = 4261, level at 4336 and experience at 4353.
                        // A displayed level of 10 or more draws pattern 245 in place of the gauge.
                        l = 4001 + app.shop_item_list[app.show_chr] * 130;
                        drawString_sub(app, zoku_name_tbl[cnt], dx + KEY_DIR_4 + KEY_DIR_2, dy + KEY_DIR_6, 8);
                        draw_ptn(app, 194, dx + 180 + KEY_DIR_2, dy + 14);
                        draw_kazu_img(app, app.scr_hensu[l + 72 + cnt] + 1, 1, dx + 180 + KEY_DIR_2 + KEY_DIR_ANA_ALL, dy + 14 + 2, 0, 1);
                        if (app.scr_hensu[l + 72 + cnt] + 1 >= 10) {
                            draw_ptn(app, 245, dx + KEY_ALL_WORK_IDX + KEY_DIR_2 + 66, dy + KEY_DIR_20 + 4);
                        } else {
                            stat_gage_draw(app, (job_next_exp_get(app, app.shop_item_list[app.show_chr], 0, cnt) - app.scr_hensu[l + 89 + cnt]), job_next_exp_get(app, app.shop_item_list[app.show_chr], 0, cnt), dx + KEY_ALL_WORK_IDX + KEY_DIR_2 + 66, dy + KEY_DIR_20 + 4, 2);
                        }
                    }
                    // Key regions use screen coordinates x and y rather than the page-shifted dx
                    // and dy, with the id sys_key_st + j. Sliding sets graph_drw, so no regions
                    // are registered while a page moves.
                    if (sys_key_st >= 0 && graph_drw == 0) {
                        sys_key_req(sys_key_st + j, x, y, wh, ht, 1, 2);
                    }
                }
                // i advances for empty slots too, so slot j always maps to start + j.
                i++;
            }
        }

        // After sliding, the default g2d request and clipping are restored. This must match the
        // setup at 76, or later drawing stays unclipped.
        if (app.menu_pos_add_x != 0) {
            req_flush(1);
            g2d_req_init(this.layer_zoom[this.cam_layer]);
            clip_enable_flg = true;
        }
    }

    private int skl_star_num_get(GameLib app, int skl_no, int pow_mode, int chr_idx) {
        int ret = 0;
        return ret;
    }

    /// <summary>
    /// Returns 1 when the skill's attribute equals the character's slot at 872 + chr * 3. It also
    /// returns 1 when the attribute equals the slot at 873 or 874 and the level computed for that
    /// slot reaches skill_data_tbl[skill_no][7]. Otherwise it returns 0.
    /// </summary>
    private int chr_zoku_chk(GameLib app, int chr, int skill_no) {
        int[] zoku_exp = {896, 904, 912, 920, 928};
        int chr_no = btl_narabi_idx_get(app, chr);
        int ret = 0;
        int skill_zoku = skill_zoku_get(skill_no);

        int tmpA = 0;
        int tmpB = 0;
        // A slot holding -1 leaves its level at 0. Any other slot value indexes zoku_exp, so it
        // must be 0 to 4. The level is the stored value plus one, capped by scr_hensu[848 + chr]
        // for this slot. Example: chr 1, slot value 2 reads index 913; a stored 4 gives 5, and a
        // cap of 3 lowers it to 3, which passes a requirement of 3.
        if (app.scr_hensu[873 + chr * 3] != -1) {
            tmpA = app.scr_hensu[zoku_exp[(short) app.scr_hensu[873 + chr * 3]] + chr] + 1;
            if (tmpA > app.scr_hensu[848 + chr]) {
                tmpA = app.scr_hensu[848 + chr];
            }
        }

        // Same computation for the slot at 874 + chr * 3, capped by scr_hensu[856 + chr].
        if (app.scr_hensu[874 + chr * 3] != -1) {
            tmpB = app.scr_hensu[zoku_exp[(short) app.scr_hensu[874 + chr * 3]] + chr] + 1;
            if (tmpB > app.scr_hensu[856 + chr]) {
                tmpB = app.scr_hensu[856 + chr];
            }
        }

        if (skill_zoku == app.scr_hensu[872 + chr * 3] || (skill_zoku == app.scr_hensu[873 + chr * 3] && tmpA >= skill_data_tbl[skill_no][7]) || (skill_zoku == app.scr_hensu[874 + chr * 3] && tmpB >= skill_data_tbl[skill_no][7])) {
            ret = 1;
        }
        return ret;
    }

    private void page_window_draw(GameLib app, int x, int y, int width, int ofx, int max, int sel, int add, int dist) {
    }

    private void page_window_touch_init(GameLib app) {
        // Both touch fields are set to -1, the same value used for "none" elsewhere in this code.
        this.page_window_touch_id = -1;
        this.page_window_touch_idx = -1;
    }
}
