public partial class gameSystem {
    /// <summary>
    /// Runs one frame of control for the active player character and returns TouchChkRtn. It
    /// returns 0 unless a character change through ply_main_chg sets it to 10 near the end of the
    /// input chain. The queued eat event, a forced move, the post-move event wait, the airship
    /// motion and the fairy end sequence each return before any input is read. Most state lives on
    /// app, and flags set here, such as magTrg, dmg_yuka_chk, jidou_muki and the chg_* counters,
    /// are read again on later frames.
    /// </summary>
    private int gctrl_player_main(GameLib app) {
        int actNum = 0, actChr = 0;
        // Without a script lock or a message wait, scr_flg[KEY_DIR_11] is cleared on each call,
        // before the eat queue gets a chance to return early.
        if (!Scr_lock_chk(app) && app.scr_msg_wait == 0) {
            app.scr_flg[KEY_DIR_11] = 0;
        }

        // プレイヤー強制イベント（食べる実行イベント）
        if (app.eat_keep_max != 0) {
            // eat_keep_data works as a stack, and only its top row, at index eat_keep_max - 1, is
            // handled per call. Column 1 is the name index and column 0 picks the table: 0 reads
            // item_nam_tbl, anything else reads skill_name_tbl. With eat_keep_max at 2, row 1 runs
            // on this call and row 0 on the next, so the last entry queued is shown first.
            app.scr_hensu[1095] = 0;
            if (app.eat_keep_data[app.eat_keep_max - 1, 1] >= 0) {
                if (app.eat_keep_data[app.eat_keep_max - 1, 0] == 0) {
                    app.code_put_work_str[0] = item_nam_tbl[(int)app.eat_keep_data[app.eat_keep_max - 1, 1]];
                } else {
                    app.code_put_work_str[0] = skill_name_tbl[(int)app.eat_keep_data[app.eat_keep_max - 1, 1]];
                }
            } else {
                // A negative name index clears both text slots and sets scr_hensu[1095] to 1, so
                // the event that follows sees no name and a set flag instead of a table entry.
                app.code_put_work_str[0] = string.Empty;
                app.code_put_work_str[1] = string.Empty;
                app.scr_hensu[1095] = 1;
            }
            // Setting scr_hensu[3] and then scr_hensu[0] to 1 is how this method asks for a script
            // event. The same pair is used for boarding, landing and the start message. Returning
            // at once leaves the rest of the player frame for a later call.
            app.eve_chr_num = 0;
            app.scr_hensu[3] = KEY_DIR_24;
            app.scr_hensu[0] = 1;
            app.eat_keep_max--;
            return 0;
        }

        // ply_next_pos_set_wait is clamped to 0..8 and counted down by one each frame. For
        // example, 12 becomes 8 and then 7 on the same frame, and -3 becomes 0.
        if (app.ply_next_pos_set_wait > 8) {
            app.ply_next_pos_set_wait = 8;
        }
        if (app.ply_next_pos_set_wait > 0) {
            app.ply_next_pos_set_wait--;
        }
        if (app.ply_next_pos_set_wait < 0) {
            app.ply_next_pos_set_wait = 0;
        }

        int I, J, muki, ix, rtn, seriMuki, spdWork, work, work2, logIx, addx, x_def_max, y_def_max, slipMove;
        // These flags start at 0 on every frame. floFlg and seaFlg are only raised by the floor
        // and fall checks further down.
        sbyte floFlg = 0, seaFlg = 0, flowFlg = 0, srpFlg = 0;
        int TouchChkRtn;

        I = actChr = -1;
        TouchChkRtn = 0;
        slipMove = 0;
        // game_synch_timer goes up on every call that gets this far. The input section later
        // compares it with game_synch_timer_old to see whether frames were skipped.
        game_synch_timer++;

        // Both flags are cleared here. dmg_yuka_chk can be set to 1 after a finished step or to 2
        // when the player stands still on a tile, and the floor damage block at the end reads it.
        app.map_top_obj_wind = 0;
        app.dmg_yuka_chk = 0;
        if (old_select_out_flg > 0) {
            old_select_out_flg = 0;
        }

        // While a tap destination is set (ply_next_pos_x or ply_next_pos_y is not -1), this
        // frame's pad input is thrown away and joy_wait is set to 5, so keys cannot fight the
        // destination.
        if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) {
            app.joyTrg = app.joy = 0;
            app.joy_wait = 5;
        }
        // This tracks releases of the select bit. A trigger sets mag_trg_flg, and the first frame
        // with the bit neither held nor triggered adds one to mag_trg_cnt, capped at 2.
        if (((app.joyTrg | app.joy) & _KEY_DIR_SELECT) == 0L) {
            if (mag_trg_flg != 0) {
                mag_trg_flg = 0;
                mag_trg_cnt++;
                if (mag_trg_cnt > 1) {
                    mag_trg_cnt = 2;
                }
            }
        } else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L) {
            mag_trg_flg = 1;
        }

        // chg_key_flgw counts down after a key-driven action; this method loads it with 5 or 7.
        // chg_key_flg is cleared only once the countdown is at 0 and neither chg_not_cnt nor
        // last_sepa_cnt is still running. A negative countdown is reset and clears the flag at
        // once.
        if (app.chg_key_flgw == 0) {
            if (app.chg_not_cnt == 0 && app.last_sepa_cnt == 0) {
                app.chg_key_flg = 0;
            }
        } else if (app.chg_key_flgw > 0) {
            app.chg_key_flgw--;
        } else {
            app.chg_key_flgw = 0;
            app.chg_key_flg = 0;
        }

        // now_mov_flg counts down to 0. While it is positive, the push wait against blocks further
        // down is cut to its shortest value.
        if (app.now_mov_flg > 0) {
            app.now_mov_flg--;
        } else {
            app.now_mov_flg = 0;
        }

        if (app.first_suberi_flg > 0) {
            app.first_suberi_flg--;
        }

        // chr_ind_spd is cleared on each frame and read only in the branch where the player cannot
        // act. There, a nonzero value moves the sub character on its own.
        app.chr_ind_spd = 0;
        app.move_masu_flg = 0;

        // When both bits 2 and 128 of scr_hensu[3700] are set, move_masu_flg becomes 2. The same
        // bit pair also blocks the speed doubling and makes the sub character copy the player's
        // step later in this frame.
        if ((app.scr_hensu[3700] & 2) != 0 && (app.scr_hensu[3700] & 128) != 0) {
            app.move_masu_flg = 2;
        }

        // select_cnt keeps counting only while the select bit stays held and drops to 0 as soon as
        // it is released.
        if ((app.joy & _KEY_DIR_SELECT) == 0L) {
            app.select_cnt = 0;
        }

        // not_worp_dialog_flg is a small sequence of states. Values below 3 eat the input and step
        // up, 3 eats input, shows the dialog and becomes 4, and 4 or more resets to 0. Starting
        // from 1, the dialog appears on the third call and the flag clears on the fourth.
        if (app.not_worp_dialog_flg != 0) {
            if (app.not_worp_dialog_flg < 4) {
                if (app.not_worp_dialog_flg < 3) {
                    app.joy = app.joyTrg = 0;
                    app.not_worp_dialog_flg++;
                } else if (app.not_worp_dialog_flg == 3) {
                    app.joy = app.joyTrg = 0;
                    app.not_worp_dialog_flg++;
                    if (japan) {
                        dialog(app, "この先は、物を持ち上げている状態では進めません！");
                    } else {
                        dialog(app, "It is not possible to pass here\n when carrying something. ");
                    }
                }
            } else {
                app.not_worp_dialog_flg = 0;
            }
        }

        // The map is marked for redraw on every frame that gets past the eat queue.
        app.map_rewrite_flg = 1;

        // last_sepa_cnt is the cooldown after a separate, join or character-change action. While
        // it is nonzero, those actions are blocked and chg_key_flg is not cleared.
        if (app.last_sepa_cnt > 0) {
            app.last_sepa_cnt--;
        }

        if (app.ply_next_pos_wait > 0) {
            app.ply_next_pos_wait--;
        }

        // The active player index is reloaded from scr_hensu[3701] on each frame. Code near the
        // end treats the player pair as indexes 0 and 1.
        app.plyIdx = (sbyte)app.scr_hensu[3701];

        // One step is USER_KEY_BUTTON_MAX / cel_move_cnt. If that quotient were 4, a normal step
        // moves 4 units, a doubled step 8, and a full tile takes cel_move_cnt steps. spdWork may
        // later be replaced by the slide distance from mov_srp_chk.
        spdWork = USER_KEY_BUTTON_MAX / cel_move_cnt;
        // A nonzero cx blocks the magTrg set in the branch where the player cannot act. It comes
        // from town_in_flg or from either chk_ply_spc check.
        int cx = app.town_in_flg;

        if (chk_ply_spc(app, app.plyIdx, 0) != 0 || chk_ply_spc(app, app.plyIdx, 4) != 0) {
            cx = 1;
        }

        // プレイヤー強制移動実行中
        if (move_play_chk(app, app.plyIdx)) {
            // While a forced move is running for the player, the rest of the frame, input
            // included, is skipped.
            return TouchChkRtn;
        }

        // The frame is also skipped while a post-move event is pending with exactly one moving
        // character and message wait state 3.
        if (app.move_aft_eve != -1 && app.move_chr_cnt == 1 && app.scr_msg_wait == 3) {
            return TouchChkRtn;
        }

        if (app.scr_flg[59] != 0) {
            app.scr_flg[59] = 0;
        }

        // This one-shot search looks up what lies under the player (mode 4) and stores it in
        // now_hit_chr_num. Storing it stops the touch check below from firing again for something
        // the player already stands on. If the hit is the warp character, its hit index is
        // recorded and a second search with an extra argument of 1 looks for another character
        // instead.
        if (app.ply_atr_now_eve_set_flg) {
            int eveIdx = gctrl_chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);
            if (eveIdx == app.worp_chr_idx) {
                app.now_hit_worp_idx = (short)app.worp_hit_idx;
                eveIdx = gctrl_chr_idx_search_sub(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4, 1);
            }
            if (eveIdx >= 0) {
                app.now_hit_chr_num = (short)eveIdx;
                app.makParCnt = 0;
            }
            app.ply_atr_now_eve_set_flg = false;
        }

        // 飛空艇イベント時、飛空艇移動イベントを行う
        if (app.air_ship_addy != 0 || app.air_ship_obj_x != 0 || app.air_ship_obj_y != 0) {
            // The airship moves on its own here. The soft key modes are cleared and the player
            // moves one step per frame toward air_ship_obj_x, then toward air_ship_obj_y. A target
            // of 0 means no target, so 0 cannot be a destination coordinate. Moving toward smaller
            // x faces 2 and larger x faces 0. For y, smaller faces 1 and larger faces 3.
            app.sftKeyChg = 0;
            app.sftKeyChg2 = 0;
            if (app.air_ship_obj_x != 0) {
                int distX = app.air_ship_obj_x - app.gchr_x[app.plyIdx];
                int newX;
                int addX = USER_KEY_BUTTON_MAX / cel_move_cnt;
                if (distX < 0) {
                    distX *= -1;
                    addX *= -1;
                    app.gchr_muki[app.plyIdx] = 2;
                } else if (distX > 0) {
                    app.gchr_muki[app.plyIdx] = 0;
                }
                // When the distance left is no more than one step, the player snaps onto the
                // target and the target is cleared. With a step of 4, x 100 and a target of 110, x
                // goes 104, 108 and then 110, since the distance left is 2.
                if (distX <= USER_KEY_BUTTON_MAX / cel_move_cnt) {
                    newX = app.air_ship_obj_x;
                    app.air_ship_obj_x = 0;
                } else {
                    newX = app.gchr_x[app.plyIdx] + addX;
                }
                // Position is written three times: the pixel position, the object target, and the
                // 16.16 fixed-point copy in ply_fmov_x. This keeps the fixed-point mover from
                // pulling the player back.
                app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] = (short)newX;
                app.ply_fmov_x[app.plyIdx] = newX << 16;
            }
            // The vertical pass follows the same rules as the horizontal one and runs in the same
            // frame, so diagonal approaches move on both axes at once.
            if (app.air_ship_obj_y != 0) {
                int distY = app.air_ship_obj_y - app.gchr_y[app.plyIdx];
                int newY;
                int addY = USER_KEY_BUTTON_MAX / cel_move_cnt;
                if (distY < 0) {
                    distY *= -1;
                    addY *= -1;
                    app.gchr_muki[app.plyIdx] = 1;
                } else if (distY > 0) {
                    app.gchr_muki[app.plyIdx] = 3;
                }
                if (distY <= USER_KEY_BUTTON_MAX / cel_move_cnt) {
                    newY = app.air_ship_obj_y;
                    app.air_ship_obj_y = 0;
                } else {
                    newY = app.gchr_y[app.plyIdx] + addY;
                }
                app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] = (short)newY;
                app.ply_fmov_y[app.plyIdx] = newY << 16;
            }
            // The vertical offset changes only after both targets are reached. air_ship_ofy moves
            // by air_ship_addy each frame and is clamped to 0..96. A negative addy, such as the
            // -12 set when a landing is asked for, drives it down to 0, where the landing check
            // runs.
            if (app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0) {
                app.air_ship_ofy += app.air_ship_addy;
                if (app.air_ship_ofy <= 0) {
                    app.air_ship_ofy = 0;
                    // If the landing check returns 0, air_ship_addy is set to KEY_DIR_SC_UP
                    // instead of landing. Otherwise the motion stops and a script event is
                    // requested.
                    int landRes = airship_oriru_chk(app, 0);
                    if (landRes == 0) {
                        app.air_ship_addy = KEY_DIR_SC_UP;
                    } else {
                        app.air_ship_addy = 0;
                        // Ride state 5 stores the landing spot in scr_hensu[95]/[96] and ride slot
                        // 2. Other states use scr_hensu[93]/[94] and slot 1 and also request map
                        // music. Both copy the spot into gchr_x/gchr_y[999] and then call
                        // encounter_init.
                        if (app.scr_flg[KEY_DIR_23] == 5) {
                            app.scr_hensu[3] = KEY_DIR_26;
                            app.scr_hensu[0] = 1;
                            app.scr_hensu[95] = app.gchr_x[999] = app.gchr_x[app.plyIdx];
                            app.scr_hensu[96] = app.gchr_y[999] = app.gchr_y[app.plyIdx];
                            world_ride_pos_set(app, 2, 0, app.scr_hensu[95]);
                            world_ride_pos_set(app, 2, 1, app.scr_hensu[96]);
                        } else {
                            app.scr_hensu[3] = KEY_DIR_15;
                            app.scr_hensu[0] = 1;
                            app.scr_hensu[93] = app.gchr_x[999] = app.gchr_x[app.plyIdx];
                            app.scr_hensu[94] = app.gchr_y[999] = app.gchr_y[app.plyIdx];
                            world_ride_pos_set(app, 1, 0, app.scr_hensu[93]);
                            world_ride_pos_set(app, 1, 1, app.scr_hensu[94]);
                            map_bgm_req_set(app);
                        }
                        // エンカウント設定
                        encounter_init(app);
                    }
                } else if (app.air_ship_ofy >= 96) {
                    // At the upper limit of 96 the motion stops and the offset stays there until
                    // another addy is set.
                    app.air_ship_ofy = 96;
                    app.air_ship_addy = 0;
                }
            }
            // As long as any airship field is nonzero, every frame ends here without reading
            // input.
            return TouchChkRtn;
        }

        // Fairy end state 2 freezes player control completely.
        if (app.fairy_end_flg == 2) {
            return TouchChkRtn;
        }

        // Only state 1 and states 3 and up get here when mov_yuka_wait is set. State 1 runs
        // fairy_move_chk three times, sends all three fairies toward the player and moves to 3.
        // Later states count the fairies that have reached their targets, and the sequence ends
        // only once all three have.
        if (app.mov_yuka_wait != 0 && app.fairy_end_flg != 0) {
            if (app.fairy_end_flg != 0) {
                // Once scr_flg[80] is 0, fairy_end_flg is dropped, and with it the wait.
                if (app.scr_flg[80] == 0) {
                    app.fairy_end_flg = 0;
                } else if (app.fairy_end_flg == 1) {
                    fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
                    fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
                    fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
                    app.fairy_obj_x[0] = app.gchr_x[app.plyIdx];
                    app.fairy_obj_y[0] = app.gchr_y[app.plyIdx];
                    app.fairy_obj_x[1] = app.gchr_x[app.plyIdx];
                    app.fairy_obj_y[1] = app.gchr_y[app.plyIdx];
                    app.fairy_obj_x[2] = app.gchr_x[app.plyIdx];
                    app.fairy_obj_y[2] = app.gchr_y[app.plyIdx];
                    app.fairy_end_flg = 3;
                } else {
                    // If the scr_hensu entry at 7932 + 4 * scr_hensu[7943] is negative, the
                    // fairies count as already arrived (I = 3), so the sequence ends on this
                    // frame.
                    I = 0;
                    if (app.scr_hensu[7932 + app.scr_hensu[7943] * 4] >= 0) {
                        for (J = 0; J < 3; J++) {
                            if (app.fairy_x[J] == app.fairy_obj_x[J] && app.fairy_y[J] == app.fairy_obj_y[J]) {
                                I++;
                            }
                        }
                    } else {
                        I = 3;
                    }
                    if (I >= 3) {
                        app.scr_flg[80] = 0;
                        app.fairy_end_flg = 0;
                        app.mov_yuka_wait = 0;
                    }
                }
            }
            // Every frame spent in the fairy sequence returns here, after the flags are updated.
            return TouchChkRtn;
        }

        // When player flag bits 3072 are clear and no auto-heal prompt is open, the soft key modes
        // go back to their walking values. sftKeyChg2 becomes 5 on ride map 0, and scr_flg[219]
        // forces sftKeyChg to 0.
        if ((app.gchr_flg[app.plyIdx] & 3072) == 0 && app.heal_auto_pha == 0) {
            app.sftKeyChg = 2;
            app.sftKeyChg2 = 0;
            if (world_flg_ride_map_get(app, 0) != 0) {
                app.sftKeyChg2 = 5;
            }
            if (app.scr_flg[219] != 0) {
                app.sftKeyChg = 0;
            }
        }

        // Holding select while both listed sys_save settings are on cancels jidou_muki. jidou_muki
        // is the fallback direction used when no key gives one.
        if (!Scr_lock_chk(app) && app.scr_msg_wait == 0 &&
            app.sys_save[KEY_DIR_ANA_ALL2] != 0 && app.sys_save[KEY_DIR_14] > 1 &&
            (app.joy & _KEY_DIR_SELECT) != 0L) {
            app.jidou_muki = -1;
        }

        // Input and movement run only when gctrl_gchr_think reports the player idle (0) and the
        // player's HP is above 0. Otherwise the else branch near the end handles sub-character
        // drift and the ship button.
        if (gctrl_gchr_think(app, app.plyIdx, 1) == 0 &&
             app.gchr_hp[app.plyIdx] > 0) {
            // A queued key state in next_key_trg replaces this frame's joy and joyTrg once and is
            // then cleared to -1.
            if (app.next_key_trg != -1L) {
                app.joy = app.joyTrg = app.next_key_trg;
            }
            app.next_key_trg = -1L;
            // scr_hensu[251]/[252] track the player position only while scr_hensu[299] is 0 or
            // below.
            if (app.scr_hensu[299] <= 0) {
                app.scr_hensu[251] = app.gchr_x[app.plyIdx];
                app.scr_hensu[252] = app.gchr_y[app.plyIdx];
            }
            // Bits 192 of the player flag are cleared while ply_efe_cnt is negative. The slide
            // branch below sets the same bits.
            if (app.ply_efe_cnt < 0) {
                app.gchr_flg[app.plyIdx] &= ~192;
            }
            // scr_flg[10] holds the player index plus one, so index 0 is stored as 1 and index 1
            // as 2.
            app.scr_flg[10] = (sbyte)(app.plyIdx + 1);
            // ply_fal_flg is cleared before map_fal_chk, so a nonzero value in the next test can
            // only come from that call.
            app.ply_fal_flg = 0;
            // The one-shot start message goes out as script event 4 for iniMesFlg 1, or as
            // KEY_DIR_8 after eve_msg_go_chk for any other value. Then the frame ends.
            if (app.iniMesFlg != 0) {
                if (app.iniMesFlg == 1) {
                    app.scr_hensu[3] = 4;
                } else {
                    app.scr_hensu[3] = KEY_DIR_8;
                    eve_msg_go_chk(app);
                }
                app.scr_hensu[0] = 1;
                app.iniMesFlg = 0;
                return TouchChkRtn;
            }
            // A positive distance from mov_flo_dis_chk sets floFlg, which clears sftKeyChg2 and
            // later blocks the action 9 path of the character-change keys.
            if (app.flo_idx_max > 0 && ply_status_chk(app, 2)) {
                work = mov_flo_dis_chk(app, app.plyIdx, 0, 0);
                if (work > 0) {
                    floFlg = 1;
                    app.sftKeyChg2 = 0;
                }
            }
            // When map_fal_chk reports a fall, state 2 is set and bit SYS_KEY_BUTTON_ON is added
            // to scr_hensu[3700] unless bit 2 is already set. A negative floor distance instead
            // raises seaFlg, which starts action 11 further down.
            if (map_fal_chk(app, app.plyIdx) != 0) {
                if (app.ply_fal_flg != 0) {
                    app.ply_fal_flg = 2;
                    if ((app.scr_hensu[3700] & 2) == 0) {
                        app.scr_hensu[3700] |= SYS_KEY_BUTTON_ON;
                    }
                } else if (mov_flo_dis_chk(app, app.plyIdx, 0, 0) < 0) {
                    /* 海、マグマ、毒沼の場合 */
                    seaFlg = 1;
                }
            } else if (app.ply_fal_flg != 0 || (app.ply_slw_cnt[app.plyIdx] <= 0 && app.scr_flg[KEY_DIR_3] != 0)) {
                // The position is snapped back to the step grid by removing the remainder. With a
                // step of 4, x 103 becomes 100 and y 96 is left as it is. The object target is
                // moved along with it so the mover does not walk the player back.
                work = app.gchr_x[app.plyIdx] % (USER_KEY_BUTTON_MAX / cel_move_cnt);
                work2 = app.gchr_y[app.plyIdx] % (USER_KEY_BUTTON_MAX / cel_move_cnt);
                if (work != 0) {
                    app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] -= (short)work;
                }
                if (work2 != 0) {
                    app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] -= (short)work2;
                }
            }
            if (app.ply_slw_cnt[app.plyIdx] <= 0 && app.scr_flg[KEY_DIR_3] != 0) {
                app.scr_flg[2] = 0;
            }
            app.worpWalkOld = app.worpWalk;
            // This block runs once per finished step, when bit 4 of player_walk_end_flg is set and
            // nothing is being pushed. Clearing the flag right away stops it from running again
            // until the next step ends.
            if (app.pshChr == -1 && (app.player_walk_end_flg & 4) != 0) {
                if (app.worpWalk != 0) {
                    // worpWalk counts the forced warp steps left. If touch_mov_cel_chk reports a
                    // hit, more than 2 remaining steps are cut to 2 before the usual decrement.
                    if (touch_mov_cel_chk(app, app.plyIdx, 0) != 0 && app.worpWalk > 2) {
                        app.worpWalk = 2;
                    }
                    app.worpWalk--;
                }
                app.player_walk_end_flg = 0;
                if (app.gchr_hp[app.plyIdx] <= 0) {
                    return TouchChkRtn;
                }
                app.worp_on_flg = 0;
                // While ms_lock_cnt is positive, no touch target is looked for. Otherwise talk_chk
                // tries the SYS_KEY_BUTTON_MOVE mode first and mode 0 as a fallback.
                if (app.ms_lock_cnt > 0) {
                    I = -1;
                } else {
                    I = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_MOVE);
                    if (I == -1) {
                        I = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 0);
                    }
                    // Character type 11 counts as a target only in ride states 2 and 5, and in
                    // those states only type 11 counts. Movers of type KEY_DIR_3 never count.
                    if (I > 0) {
                        if (app.scr_flg[KEY_DIR_23] != 2 && app.scr_flg[KEY_DIR_23] != 5 && app.gchr_char_type[I] == 11) {
                            I = -1;
                        } else if ((app.scr_flg[KEY_DIR_23] == 2 || app.scr_flg[KEY_DIR_23] == 5) && app.gchr_char_type[I] != 11) {
                            I = -1;
                        } else if (app.gchr_move_type[I] == KEY_DIR_3) {
                            I = -1;
                        }
                    }
                }

                // logIx keeps the raw hit so the two memory checks below can clear their records
                // when the player steps off. If the hit is the warp character with the same warp
                // index as before, it is suppressed. Any other hit, or no hit, that differs from
                // now_hit_chr_num clears the recorded warp index.
                logIx = I;
                if (I == app.worp_chr_idx) {
                    if (app.now_hit_worp_idx == app.worp_hit_idx) {
                        I = -1;
                    }
                } else if (logIx < 0 || logIx != app.now_hit_chr_num) {
                    app.now_hit_worp_idx = -1;
                }

                // A target equal to now_hit_chr_num is ignored until the player stands on
                // something else. For example, after arriving on character 5 the value stays 5 and
                // nothing fires; the first frame on a different hit resets it to -1, so character
                // 5 fires again on the next visit.
                if (I == app.now_hit_chr_num) {
                    I = -1;
                } else if (logIx < 0 || logIx != app.worp_chr_idx || app.now_hit_worp_idx != app.worp_hit_idx) {
                    app.now_hit_chr_num = -1;
                }

                if (I < 0) {
                    app.bk_talk_id = I;
                    app.makParCnt = 0;
                } else {
                    app.scr_move_flg = 4;
                    if (I == app.bk_talk_id || swt_on_off_chr_chk(app, I, app.bk_talk_id) != 0) {
                        I = -1;
                    }
                }
                // A new target either starts an event or is dropped. Move type 5 without image 8
                // is dropped and, if it is moving, sets flo_ply_sub_flg to 2. A nonzero
                // map_floor_chk in mode 2 also drops it.
                if (I != -1 && I != app.bk_talk_id) {
                    app.bk_talk_id = I;
                    if (app.gchr_move_type[I] == 5 && app.gchr_image_num[I] != 8) {
                        if (app.gchr_spd[I] > 0) {
                            app.flo_ply_sub_flg = 2;
                        }
                        I = app.bk_talk_id = -1;
                    } else if (map_floor_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 2) != 0) {
                        I = app.bk_talk_id = -1;
                    } else {
                        // Move type KEY_DIR_2 is sent to script event 58 with the target index in
                        // scr_hensu[10]. Any other type goes through Scr_event_go_chk, and a
                        // refusal drops the target.
                        app.scr_hensu[11] = (short)app.plyIdx;
                        if (app.gchr_move_type[I] == KEY_DIR_2) {
                            app.scr_hensu[10] = (short)I;
                            app.scr_hensu[3] = 58;
                            app.scr_hensu[0] = 1;
                        } else if (Scr_event_go_chk(app, (short)I)) {
                            // Once the event is accepted, the message lock is set and the screen
                            // state is reset. Non-warp targets are pulled toward the player by
                            // scr_eve_move_suikomi_req. The warp character gets bk_talk_id reset
                            // to -1 so it can fire again without the player stepping away.
                            app.msg_next_lock = 1;
                            app.ply_plt_cnt = 0;
                            app.map_name_pha = 0;
                            app.jidou_muki = -1;
                            if (I != app.worp_chr_idx) {
                                scr_eve_move_suikomi_req(app, I, app.plyIdx);
                            }
                            if (I == app.worp_chr_idx) {
                                app.bk_talk_id = -1;
                            }
                        } else {
                            I = app.bk_talk_id = -1;
                        }
                    }
                } else if (app.ply_fal_flg == 2) {
                    // In fall state 2 the action is 9 when scr_hensu[3700] has bit 4 without bit
                    // 1, or has bit 8. I = -2 then keeps the talk search below from running.
                    if ((app.scr_hensu[3700] & 5) == 4 || (app.scr_hensu[3700] & 8) != 0) {
                        ply_act_init(app, app.plyIdx, 9);
                        I = -2;
                    }
                } else {
                    // A mode 3 result at or below atrWlk[3] starts an action. If both atrWlk
                    // bounds cover the value, this first range wins. Bit 32768 of the player flag
                    // is cleared before the ranges are tested.
                    J = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 3);
                    app.gchr_flg[app.plyIdx] &= ~32768;
                    if (J >= 0) {
                        // In fall state 1 the action is 9, and only with the same scr_hensu[3700]
                        // bits as above. Otherwise action 11 starts. Either way I = -2 marks that
                        // the floor has already acted.
                        if (app.atrWlk[3] > 0 && J <= app.atrWlk[3]) {
                            if (app.ply_fal_flg == 1) {
                                if ((app.scr_hensu[3700] & 5) == 4 || (app.scr_hensu[3700] & 8) != 0) {
                                    ply_act_init(app, app.plyIdx, 9);
                                    I = -2;
                                }
                            } else {
                                ply_act_init(app, app.plyIdx, 11);
                                I = -2;
                            }
                        } else if (app.atrWlk[5] > 0 && J <= app.atrWlk[5] && !spike_chk(app)) {
                            // A value within atrWlk[5] starts slide keys through srip_spc_key_set,
                            // unless spike_chk is true.
                            srip_spc_key_set(app);
                        }
                    }
                    // With no action running (ply_act_flg -1), the encounter check runs. When the
                    // player stands on a full tile boundary, dmg_yuka_chk is set to 1 so the floor
                    // damage block at the end checks that tile.
                    if (app.ply_act_flg == -1) {
                        encounter_chk(app);
                        if (app.gchr_x[app.plyIdx] % USER_KEY_BUTTON_MAX == 0 &&
                             app.gchr_y[app.plyIdx] % USER_KEY_BUTTON_MAX == 0) {
                            app.dmg_yuka_chk = 1;
                        }
                    }
                }

                // On every fifth finished step spc_key_set is called with mode 2. The counter goes
                // 1, 2, 3, 4, 5 and then resets to 0 at the call.
                app.not_srip_cnt++;
                if (app.not_srip_cnt > 4) {
                    app.not_srip_cnt = 0;
                    spc_key_set(app, 0L, 0, 2);
                }

                // The cobweb timer gets the center of the player's hit box. For x 100 and width
                // 16, the center x is 108.
                int centerX = app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2;
                int centerY = app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2;
                cobweb_timer_chk(app, centerX, centerY);

                // boots_ctrl runs once per finished step, at the end of the step block and after
                // the early HP return.
                boots_ctrl(app);
            }

            if ((app.scr_hensu[3700] & KEY_DIR_SHARP) != 0 || app.ply_sub_jmp_flg != 0) {
                if ((app.scr_hensu[3700] & KEY_DIR_18) == 0) {
                    ply_trace(app);
                    app.ply_buf_chk = 0;
                }
            } else if (seaFlg != 0) {
                app.chr_eve_pos_x = app.gchr_x[app.plyIdx];
                app.chr_eve_pos_y = app.gchr_y[app.plyIdx];
                ply_act_init(app, app.plyIdx, 11);
            } else if (I == -1 && app.map_effect_mode == 0) {
                // A conversation from an earlier frame is closed here, before a new talk target is
                // looked for.
                if (app.gchr_talk_id != -1) {
                    app.gchr_talk_flg[app.gchr_talk_id] = -1;
                    app.gchr_talk_id = -1;
                }
                // The target is searched in the move direction first. If that finds nothing and
                // the player is not sliding, the facing direction is tried. The ship button then
                // gets this target, or, if there is none, a search in mode SYS_KEY_BUTTON_ON.
                I = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 1);
                if (app.ply_srp_cnt == 0 && I == -1) {
                    I = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
                }
                if (I == -1) {
                    ship_btn_ctrl(app, talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON));
                } else {
                    ship_btn_ctrl(app, I);
                }
                // && binds tighter than ||, so this passes when the think counter is 0, or when
                // tnk_act_chk is true and nothing is being pushed.
                if (app.gchr_think_cnt[app.plyIdx] == 0 || tnk_act_chk(app, app.plyIdx) && app.pshChr == -1) {
                    // With a looping mover set and message wait state 3, a select trigger touching
                    // that very mover ends its loop. Nothing else in the input chain runs on such
                    // a frame.
                    if (app.move_lop_chr >= 0 && app.scr_msg_wait == 3 && (app.joyTrg & _KEY_DIR_SELECT) != 0L) {
                        I = chr_touch_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
                        if (I == app.move_lop_chr) {
                            move_lop_end_set(app, app.move_lop_chr);
                        }
                        app.genFlg = 0;
                    } else if (app.scr_msg_wait == 0 && app.play_lock_cnt == 0 && srpFlg == 0 &&
                        app.ply_efe_cnt < 0 && flowFlg == 0) {
                        // Normal input handling. If more than one tick has passed since the last
                        // visit, as on frames that returned early, the timer gets one extra tick,
                        // and the stored value is brought up to date. With old 10 and timer 13,
                        // the timer becomes 14 and old becomes 14.
                        shared_data.sys_window_flg |= KEY_DIR_2;
                        int synchDiff = (int)(game_synch_timer - game_synch_timer_old);
                        if (synchDiff > 1) {
                            game_synch_timer++;
                        }
                        game_synch_timer_old = game_synch_timer;
                        app.genFlg = 0;
                        // For player 1, a trigger in mask 201326592 sets ply_nor_skill_button to 0
                        // and adds _KEY_DIR_17, unless move_add_lock is set.
                        if (app.plyIdx == 1 && (app.joyTrg & 201326592L) != 0L && app.move_add_lock == 0) {
                            app.ply_nor_skill_button = 0;
                            app.joyTrg |= _KEY_DIR_17;
                        }
                        // With sys_save[KEY_DIR_SC_DN] at 0, bit 67108864 in any of the four input
                        // words starts a hold count, and mask 201326592, which includes that bit
                        // and 134217728, is removed from all four words. When ply_up_cnt first
                        // reaches KEY_DIR_6 outside a ride, bit 16777216 is added once.
                        if (app.sys_save[KEY_DIR_SC_DN] == 0) {
                            if ((app.joy & 67108864L) != 0L || (app.joyTrg & 67108864L) != 0L ||
                                (app.joyAddTrg & 67108864L) != 0L || (app.joyAdd & 67108864L) != 0L) {
                                app.joy &= ~201326592L;
                                app.joyTrg &= ~201326592L;
                                app.joyAddTrg &= ~201326592L;
                                app.joyAdd &= ~201326592L;
                                if (app.ply_up_cnt < KEY_DIR_6) {
                                    app.ply_up_cnt++;
                                    if (app.ply_up_cnt == KEY_DIR_6 && app.scr_flg[KEY_DIR_23] == 0) {
                                        app.joy |= 16777216L;
                                        app.joyTrg |= 16777216L;
                                        app.joyAddTrg |= 16777216L;
                                        app.joyAdd |= 16777216L;
                                    }
                                }
                            } else if (app.ply_up_cnt > 0) {
                                // On release, a positive hold count is reset, and player 0 gets
                                // bit 67108864 back as a trigger. A short hold therefore becomes
                                // one trigger on release. A long hold gives the injected bit first
                                // and the trigger afterwards.
                                app.ply_up_cnt = 0;
                                if (app.plyIdx == 0) {
                                    app.joyTrg |= 67108864L;
                                    app.joy |= 67108864L;
                                }
                            }
                        } else {
                            // In the other setting, bit 67108864 is always removed. A 134217728
                            // trigger is turned into 67108864 in all four words, or, failing that,
                            // a _KEY_DIR_14 trigger is turned into 16777216.
                            app.joy &= ~67108864L;
                            app.joyTrg &= ~67108864L;
                            app.joyAddTrg &= ~67108864L;
                            app.joyAdd &= ~67108864L;
                            if ((app.joyTrg & 134217728L) != 0L) {
                                app.joy |= 67108864L;
                                app.joyTrg |= 67108864L;
                                app.joyAddTrg |= 67108864L;
                                app.joyAdd |= 67108864L;
                            } else if ((app.joyTrg & _KEY_DIR_14) != 0L) {
                                app.joy |= 16777216L;
                                app.joyTrg |= 16777216L;
                                app.joyAddTrg |= 16777216L;
                                app.joyAdd |= 16777216L;
                            }
                        }

                        // For player 0 with bit KEY_DIR_SC_UP of scr_hensu[3700] set, a select
                        // trigger swaps bit 1024 for 67108864 in joyTrg.
                        if (app.plyIdx == 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L &&
                             (app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0) {
                            app.joyTrg &= ~1024L;
                            app.joyTrg |= 67108864L;
                        }

                        // While scr_hensu[3700] has any bit of mask 76, or the action is 2 or 3,
                        // or scr_flg[1652] is set, mask 566231040 is stripped and chg_not_cnt is
                        // reloaded to 5. Only the trigger and add words are masked; held joy bits
                        // stay.
                        if ((app.scr_hensu[3700] & 76) != 0 ||
                            app.ply_act_flg == 3 || app.ply_act_flg == 2 || app.scr_flg[1652] != 0) {
                            app.joyTrg &= ~566231040L;
                            app.joyAddTrg &= ~566231040L;
                            app.joyAdd &= ~566231040L;
                            app.chg_not_cnt = 5;
                        }

                        // The mask stays in force while chg_not_cnt counts down. After a reload to
                        // 5, the count is 4 by the end of that frame, so the next four frames are
                        // still masked.
                        if (app.chg_not_cnt > 0) {
                            app.joyTrg &= ~566231040L;
                            app.joyAddTrg &= ~566231040L;
                            app.joyAdd &= ~566231040L;
                        }
                        if (app.chg_not_cnt > 0) {
                            app.chg_not_cnt--;
                        }
                        // menuKeyChk is set to _KEY_DIR_SOFT1 only when nothing is moving the
                        // player: no move key, no warp walk and no held direction.
                        if (app.movKey == 0 && app.worpWalk == 0 &&
                            (app.joy & DEF_KEY_MOVE) == 0L) {
                            shared_data.menuKeyChk = _KEY_DIR_SOFT1;
                        }

                        // While the layer is zoomed (scale not 1), a trigger in mask 230144 only
                        // starts the zoom reset effect, clears pinch_flg and is consumed.
                        if (layer_zoom[1] != 1f && (app.joyTrg & 230144L) != 0L) {
                            efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
                            pinch_flg = 0;
                            app.joyTrg &= ~230144L;
                        }

                        // This is the auto-heal prompt. joyCnt bits 9 flip selAsk between 0 and 1.
                        // In phase 1, a confirm trigger without SOFT1 runs hp_auto_heal when
                        // _KEY_DIR_4 is pressed or selAsk is 0, and otherwise closes the prompt.
                        if (app.heal_auto_pha != 0) {
                            if ((app.joyCnt & 9L) != 0L) {
                                snd_req_sub(app, KEY_DIR_SC_DN, 1);
                                app.selAsk = (app.selAsk + 1) & 1;
                            } else if ((app.joyTrg & 263424L) != 0L) {
                                if ((app.joyTrg & _KEY_DIR_SOFT1) == 0L && app.heal_auto_pha == 1) {
                                    snd_req_sub(app, 14, 1);
                                    // hp_auto_heal's result picks the next phase: 1 gives 3, 2
                                    // gives 4, and any other value gives 2. In phases other than
                                    // 1, a confirm trigger falls to the branch that closes the
                                    // prompt with sound KEY_DIR_1.
                                    if ((app.joyTrg & _KEY_DIR_4) != 0L || app.selAsk == 0) {
                                        work = hp_auto_heal(app);
                                        app.heal_auto_pha = 2;
                                        if (work == 1) {
                                            app.heal_auto_pha = 3;
                                        } else if (work == 2) {
                                            app.heal_auto_pha = 4;
                                        }
                                    } else {
                                        app.heal_auto_pha = 0;
                                    }
                                } else {
                                    snd_req_sub(app, KEY_DIR_1, 1);
                                    app.heal_auto_pha = 0;
                                }
                            } else if (app.heal_auto_pha == 1 && (app.joyTrg & _KEY_DIR_5) != 0L) {
                                snd_req_sub(app, 14, 1);
                                app.heal_auto_pha = 0;
                            }

                            // Closing the prompt brings back the walking soft key modes and holds
                            // back the tap destination for 5 frames.
                            if (app.heal_auto_pha == 0) {
                                app.sftKeyChg = 2;
                                if (world_flg_ride_map_get(app, 0) != 0) {
                                    app.sftKeyChg2 = 5;
                                }
                                app.ply_next_pos_wait = 5;
                            }
                        } else {
                            // do { } while (false) lets each key branch end the input chain with
                            // break. The branches are tried in a fixed order. genFlg was set to 0
                            // above and becomes 1 again only in the action, character-change and
                            // final branches. Any other branch that takes the frame, even one that
                            // only holds a key, therefore stops walking for this frame.
                            do {
                                // Holding SOFT1 with no tap destination takes the frame. Only a
                                // trigger opens the menu, and when scr_flg[219] is set this branch
                                // is skipped and the later checks run.
                                if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 &&
                                    ((app.joy & _KEY_DIR_SOFT1) != 0L || (app.joyTrg & _KEY_DIR_SOFT1) != 0L)) {
                                    // The menu set-up stores the player's object position and
                                    // facing in scr_hensu[294], [295] and [1110], as the two other
                                    // menu branches below do, and clears the destination through
                                    // ply_next_pos_init.
                                    if (app.scr_flg[219] == 0) {
                                        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
                                            snd_req_sub(app, 14, 1);
                                            app.mnuFlg = KEY_DIR_18;
                                            app.sftKeyChg2 = 0;
                                            app.sftKeyChg = 0;
                                            app.scr_hensu[7] = 1;
                                            app.selMnu = 0;
                                            sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                                            app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
                                            app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
                                            app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
                                            app.cur_col = 0;
                                            app.show_stat_sel = 0;
                                            app.show_chr = 0;
                                            app.show_skill_flg = 0;
                                            app.show_chr_sel = 0;
                                            app.sub_menu_flg = 0;
                                            app.item_chg_flg = 0;
                                            app.player_max = (sbyte)player_num_get(app);
                                            app.map_name_pha = 0;
                                            app.show_item_sel = 0;
                                            app.show_quest_sel = 0;
                                            app.jidou_muki = -1;
                                            app.genCnt = 0;
                                            app.menu_act_time = -1;
                                            app.sub_cock_draw_cancel_flg = 0;
                                            app.menu_title = "MENU";
                                            app.menu_title_cancel = 0;
                                            shared_data.key_spr_not_draw = 1;
                                            cock_half_wait_init(app);
                                            ply_next_pos_init(app);
                                            sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
                                            wep_work_err_chk(app);
                                        }
                                        break;
                                    }
                                }

                                // Holding _KEY_DIR_2 with sys_save[KEY_DIR_ALL] set takes the
                                // frame through the if/else structure, without a break. The
                                // menu_save_init path opens only on a trigger with
                                // scr_flg[KEY_DIR_1], scr_hensu[261] and btl_jump all 0.
                                if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 &&
                                     (app.joy & _KEY_DIR_2) != 0L &&
                                     app.sys_save[KEY_DIR_ALL] != 0) {
                                    if ((app.joyTrg & _KEY_DIR_2) != 0L && app.scr_flg[KEY_DIR_1] == 0 && app.scr_hensu[261] == 0 && app.btl_jump == 0) {
                                        snd_req_sub(app, 14, 1);
                                        app.mnuFlg = KEY_DIR_SHARP;
                                        app.sftKeyChg2 = 0;
                                        app.scr_hensu[7] = 1;
                                        app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
                                        app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
                                        app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
                                        app.selMnu = 11;
                                        app.selSys = 0;
                                        app.player_max = (sbyte)player_num_get(app);
                                        app.map_name_pha = 0;
                                        app.itemIdxSta = app.itemIdx = 0;
                                        app.show_stat_sel = 0;
                                        app.show_chr = 0;
                                        app.selGrp = 0;
                                        app.selCurPos = app.selCurSubPos = -1;
                                        app.item_use_mode = 0;
                                        app.use_item_num = app.use_item_chr = -1;
                                        app.selEqu = 0;
                                        app.selUse = 0;
                                        app.selSubMnu = 0;
                                        app.jidou_muki = -1;
                                        app.menu_act_time = -1;
                                        app.sub_cock_draw_cancel_flg = 0;
                                        app.scut_save_flg = 1;
                                        shared_data.key_spr_not_draw = 1;
                                        cock_half_wait_init(app);
                                        ply_next_pos_init(app);
                                        menu_save_init(app);
                                        app.sftKeyChg = 0;
                                    }
                                } else {
                                    // Holding _KEY_DIR_3, or hp_history_btn_chk(1), takes the
                                    // frame even when sys_save[KEY_DIR_15] is off. The auto-heal
                                    // prompt opens in phase 1 with selAsk 0 only on a trigger
                                    // while no prompt is open.
                                    if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 &&
                                        ((app.joy & _KEY_DIR_3) != 0L || hp_history_btn_chk(1))) {
                                        if (app.sys_save[KEY_DIR_15] != 0) {
                                            if ((app.joyTrg & _KEY_DIR_3) != 0L || hp_history_btn_chk(1)) {
                                                if (app.heal_auto_pha == 0) {
                                                    snd_req_sub(app, 14, 1);
                                                    app.heal_auto_pha = 1;
                                                    app.selAsk = 0;
                                                    ply_next_pos_init(app);
                                                    app.sftKeyChg = 3;
                                                    app.sftKeyChg2 = 0;
                                                    app.map_name_pha = 0;
                                                }
                                            }
                                        }
                                        break;
                                    }

                                    // Holding _KEY_DIR_21 also takes the frame. A trigger only
                                    // clears the tap destination.
                                    if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && (app.joy & _KEY_DIR_21) != 0L) {
                                        if ((app.joyTrg & _KEY_DIR_21) != 0L) {
                                            ply_next_pos_init(app);
                                        }
                                    } else {
                                        // Holding _KEY_DIR_1, or hp_history_btn_chk(2), takes the
                                        // frame. The menu_kakin_init path needs sys_save[70] and a
                                        // false ad_disable_chk(). It sets selMnu 9, clears bit 26
                                        // of cptDrw and calls analytics_send_idx with index 62.
                                        if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 &&
                                            ((app.joy & _KEY_DIR_1) != 0L || hp_history_btn_chk(2))) {
                                            if (app.sys_save[70] != 0 && !ad_disable_chk()) {
                                                if ((app.joyTrg & _KEY_DIR_1) != 0L || hp_history_btn_chk(2)) {
                                                    snd_req_sub(app, 14, 1);
                                                    app.mnuFlg = KEY_DIR_SHARP;
                                                    app.sftKeyChg2 = 0;
                                                    app.scr_hensu[7] = 1;
                                                    app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
                                                    app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
                                                    app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
                                                    app.selMnu = 9;
                                                    app.player_max = (sbyte)player_num_get(app);
                                                    app.map_name_pha = 0;
                                                    app.itemIdxSta = app.itemIdx = 0;
                                                    app.show_stat_sel = 0;
                                                    app.show_chr = 0;
                                                    app.selGrp = 0;
                                                    app.selSys = 0;
                                                    app.selCurPos = app.selCurSubPos = -1;
                                                    app.item_use_mode = 0;
                                                    app.use_item_num = app.use_item_chr = -1;
                                                    app.selEqu = 0;
                                                    app.selUse = 0;
                                                    app.selSubMnu = 0;
                                                    app.jidou_muki = -1;
                                                    app.menu_act_time = -1;
                                                    app.sub_cock_draw_cancel_flg = 0;
                                                    app.scut_kakin_flg = 1;
                                                    shared_data.key_spr_not_draw = 1;
                                                    cock_half_wait_init(app);
                                                    ply_next_pos_init(app);
                                                    menu_kakin_init(app);
                                                    app.cptDrw &= ~(1 << 26);
                                                    app.sftKeyChg = 0;
                                                    analytics_send_idx(app, 62, 1L);
                                                }
                                            }
                                            break;
                                        }

                                        // The separate and join key needs bit 16777216 in joyAdd
                                        // or joyAddTrg. It also needs bit 1 of scr_hensu[3700]
                                        // clear, scr_hensu[269] and [270] both in 0..1, no fall
                                        // state 2, no cooldown and no move key.
                                        if (app.movKey == 0 && (app.scr_hensu[3700] & 1) == 0 &&
                                             app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 &&
                                             app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2 &&
                                             app.ply_fal_flg != 2 && app.last_sepa_cnt == 0 &&
                                             ((app.joyAddTrg | app.joyAdd) & 16777216L) == 16777216L) {
                                            // With bit 2 set and the sub character closer than
                                            // USER_KEY_BUTTON_MAX, bit 2 is cleared and
                                            // ply_buf_chg is called. With bit 2 clear, action 8
                                            // starts and the sub character turns to face 3. Both
                                            // start a 7-frame cooldown. Bit 2 set with the sub
                                            // farther away does nothing but the key countdown.
                                            if ((app.scr_hensu[3700] & 2) != 0 && chr_dis_get(app, app.plyIdx, app.ply_sub_num, 0) < USER_KEY_BUTTON_MAX) {
                                                app.scr_hensu[3700] &= ~2;
                                                app.ply_sub_mov_flg = 0;
                                                ply_buf_chg(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], 0);
                                                app.last_sepa_cnt = 7;
                                                snd_req_sub(app, 14, 1);
                                            } else if ((app.scr_hensu[3700] & 2) == 0) {
                                                ply_act_init(app, app.plyIdx, 8);
                                                app.gchr_muki[app.ply_sub_num] = 3;
                                                app.last_sepa_cnt = 7;
                                                snd_req_sub(app, 14, 1);
                                            }
                                            app.chg_key_flg = 0;
                                            app.chg_key_flgw = 7;
                                        } else if (app.movKey == 0 && (app.joyTrg & _KEY_DIR_MENU) != 0L) {
                                            // A _KEY_DIR_MENU trigger starts magic selection
                                            // (magSelFlg). It also clears the player effect
                                            // drawing and bit 4 of the system window flag.
                                            snd_req_sub(app, KEY_DIR_SC_DN, 1);
                                            app.magSelFlg = 1;
                                            ply_efe_draw_clr(app);
                                            app.map_name_pha = 0;
                                            app.sftKeyChg = 3;
                                            app.sftKeyChg2 = 0;
                                            shared_data._selNum = -1;
                                            shared_data.syswindow_key_on_wait = 1;
                                            shared_data.sys_window_flg &= ~(1 << 4);
                                        } else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 &&
                                            (app.joy & 512L) != 0L && app.sys_save[KEY_DIR_MAX] != 0) {
                                            // A trigger of bit 512, held with
                                            // sys_save[KEY_DIR_MAX] set, starts effect 14. It also
                                            // queues phase KEY_DIR_26 for when that effect ends
                                            // and saves the current gamPha in bk_gamPha.
                                            if ((app.joyTrg & 512L) != 0L) {
                                                snd_req_sub(app, 14, 1);
                                                efe_set(app, 14, 5, 0, 0, 0);
                                                app.efe_end_next_pha = KEY_DIR_26;
                                                app.bk_gamPha = app.gamPha;
                                                app.jidou_muki = -1;
                                            }
                                        } else {
                                            // The character-change check needs exactly one of
                                            // _KEY_DIR_8, _KEY_DIR_9 or _KEY_DIR_15 in joyAddTrg
                                            // within mask 566231040. Two of them together match
                                            // none of the three and fall through. Once matched,
                                            // this branch always takes the frame.
                                            if (app.movKey == 0 && app.worpWalk == 0 && app.last_sepa_cnt == 0 &&
                                                ((app.joyAddTrg & 566231040L) == _KEY_DIR_8 ||
                                                (app.joyAddTrg & 566231040L) == _KEY_DIR_9 ||
                                                (app.joyAddTrg & 566231040L) == _KEY_DIR_15)) {
                                                app.chg_key_flg = 0;
                                                app.chg_key_flgw = 5;
                                                // scr_hensu[3700] must have no USER_KEY_BUTTON_MAX
                                                // bit, scr_hensu[269] and [270] must be in 0..1, and
                                                // scr_flg[1652] must be clear. Otherwise the frame
                                                // is only spent on the key countdown.
                                                if ((app.scr_hensu[3700] & USER_KEY_BUTTON_MAX) == 0 && app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 && app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2 && app.scr_flg[1652] == 0) {
                                                    // A 16777216 trigger with bit 4 but not bit 1, or
                                                    // with bit 8, starts action 9 instead of a change,
                                                    // unless the player is on a moving floor. It then
                                                    // clears all four input words.
                                                    if ((app.joyTrg & 16777216L) != 0L &&
                                                        ((app.scr_hensu[3700] & 5) == 4 || (app.scr_hensu[3700] & 8) != 0)) {
                                                        if (floFlg == 0) {
                                                            app.last_sepa_cnt = 6;
                                                            ply_act_init(app, app.plyIdx, 9);
                                                            snd_req_sub(app, 14, 1);
                                                            app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0;
                                                        }
                                                    } else if ((app.scr_hensu[3700] & 1) == 0) {
                                                        // By precedence, player 0 changes on _KEY_DIR_9,
                                                        // player 1 on _KEY_DIR_8, and either player on
                                                        // _KEY_DIR_15. A change saves the character through
                                                        // sp_chr_save, clears input and returns 10 to the
                                                        // caller. When continue_flg is 2, the save is
                                                        // skipped and the cooldown is KEY_DIR_6 instead of
                                                        // 6.
                                                        if (app.plyIdx == 0 && (app.joyAddTrg & _KEY_DIR_9) != 0L ||
                                                            (app.plyIdx == 1 && (app.joyAddTrg & _KEY_DIR_8) != 0L || (app.joyAddTrg & _KEY_DIR_15) != 0L)) {
                                                            app.last_sepa_cnt = 6;
                                                            ply_main_chg(app);
                                                            if (app.continue_flg != 2) {
                                                                sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
                                                            } else {
                                                                app.last_sepa_cnt = KEY_DIR_6;
                                                            }
                                                            app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0;
                                                            snd_req_sub(app, 14, 1);
                                                            TouchChkRtn = 10;
                                                        }
                                                    }
                                                }
                                                break;
                                            }

                                            if (app.movKey == 0) {
                                                if ((app.joyTrg & 2348810240L) != 0L || (app.joy & _KEY_DIR_SELECT) != 0L ||
                                                    (app.ply_next_talk_id != -1 && app.ply_next_talk_id == I && app.gchr_x[app.plyIdx] % USER_KEY_BUTTON_MAX == 0 && app.gchr_y[app.plyIdx] % USER_KEY_BUTTON_MAX == 0) ||
                                                    (app.magTrg != 0 || app.mag_atk_cnt != 0)) {
                                                    // A zoomed view turns this input into a zoom reset.
                                                    // A pending tap destination is dropped as well.
                                                    if (layer_zoom[1] != 1f) {
                                                        efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
                                                        pinch_flg = 0;
                                                        if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) {
                                                            ply_next_pos_init(app);
                                                        }
                                                    } else {
                                                        // genFlg = 1 lets movement run on this frame too,
                                                        // after the break below. eventOn records whether a
                                                        // talk event started, and it blocks the follow-up
                                                        // action.
                                                        bool eventOn = false;
                                                        app.genFlg = 1;
                                                        app.chg_key_flg = 0;
                                                        app.chg_key_flgw = 5;
                                                        // For player 0, a 67108864 trigger picks the touched
                                                        // character as the action target. Allowed types are
                                                        // 3, 8 and 10, or type 1 with flag bit 8 clear and
                                                        // gchr_dmg -1, and in every case gchr_weight % 10
                                                        // must be above 0.
                                                        if ((app.joyTrg & 67108864L) != 0L) {
                                                            if (I != -1 && app.plyIdx == 0) {
                                                                if (app.gchr_char_type[I] == 3 || app.gchr_char_type[I] == 8 || app.gchr_char_type[I] == 10 ||
                                                                    app.gchr_char_type[I] == 1 && (app.gchr_flg[I] & 8) == 0 && app.gchr_dmg[I] == -1) {
                                                                    if (app.gchr_weight[I] % 10 > 0) {
                                                                        actChr = I;
                                                                    }
                                                                }
                                                            }
                                                        } else if ((app.joyNowTrg & _KEY_DIR_SELECT) != 0L || app.ply_next_talk_id != -1 && app.ply_next_talk_id == I) {
                                                            // A select trigger, or the queued talk target,
                                                            // starts the touched character's event when the
                                                            // player is not riding. scr_hensu[11] receives the
                                                            // player index first.
                                                            app.jidou_muki = -1;
                                                            if (I != -1 && app.scr_flg[KEY_DIR_23] == 0) {
                                                                app.scr_hensu[11] = (short)app.plyIdx;
                                                                eventOn = Scr_event_go_chk(app, (short)I);
                                                                if (eventOn) {
                                                                    app.genFlg = 0;
                                                                    app.gchr_talk_id = I;
                                                                    // The player turns toward the speaker.
                                                                    // talk_dir_chk's result plus 2, masked to 0..3, is
                                                                    // the reverse side, so a result of 1 makes the
                                                                    // player face 3. When the result is -1 and the move
                                                                    // direction differs from the facing, the direction
                                                                    // is worked out from the two positions instead.
                                                                    app.gchr_talk_flg[I] = (sbyte)talk_dir_chk(app, I, app.plyIdx);
                                                                    if (app.gchr_talk_flg[I] != -1) {
                                                                        app.gchr_muki[app.plyIdx] = (sbyte)((app.gchr_talk_flg[I] + 2) & 3);
                                                                    } else if (app.gchr_move_muki[app.plyIdx] != app.gchr_muki[app.plyIdx]) {
                                                                        sbyte lv = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[I], app.gchr_y[I]);
                                                                        app.gchr_move_muki[app.plyIdx] = app.gchr_muki[app.plyIdx] = lv;
                                                                    }
                                                                    app.map_name_pha = 0;
                                                                }
                                                            } else if (app.scr_hensu[299] <= 0) {
                                                                // Riding and boarding are handled only while
                                                                // scr_hensu[299] is 0 or below. On foot, hitting
                                                                // index 999 boards through script event KEY_DIR_14
                                                                // when ride map 2 is active, or through KEY_DIR_25
                                                                // for ride map 3. Both start the airship offset at 0
                                                                // with addy KEY_DIR_SC_UP.
                                                                if (app.scr_flg[KEY_DIR_23] == 0) {
                                                                    I = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON);
                                                                    if (I == 999 && world_flg_ride_map_get(app, 2) != 0) {
                                                                        app.scr_hensu[3] = KEY_DIR_14;
                                                                        app.scr_hensu[0] = 1;
                                                                        app.air_ship_ofy = 0;
                                                                        app.air_ship_addy = KEY_DIR_SC_UP;
                                                                        app.jidou_muki = -1;
                                                                    } else if (I == 999 && world_flg_ride_map_get(app, 3) != 0) {
                                                                        app.scr_hensu[3] = KEY_DIR_25;
                                                                        app.scr_hensu[0] = 1;
                                                                        app.air_ship_ofy = 0;
                                                                        app.air_ship_addy = KEY_DIR_SC_UP;
                                                                        app.jidou_muki = -1;
                                                                    }
                                                                } else if (app.scr_flg[KEY_DIR_23] == 1) {
                                                                    // In ride state 1 a successful ship_oriru_chk
                                                                    // requests event KEY_DIR_13. The leaving spot goes
                                                                    // into scr_hensu[253]/[254], gchr_x/gchr_y[1] and
                                                                    // ride slot 0.
                                                                    if (ship_oriru_chk(app) != 0) {
                                                                        app.scr_hensu[3] = KEY_DIR_13;
                                                                        app.scr_hensu[0] = 1;
                                                                        app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx];
                                                                        app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx];
                                                                        world_ride_pos_set(app, 0, 0, app.scr_hensu[253]);
                                                                        world_ride_pos_set(app, 0, 1, app.scr_hensu[254]);
                                                                        app.jidou_muki = -1;
                                                                    }
                                                                } else if (app.scr_flg[KEY_DIR_23] == 2) {
                                                                    // In ride states 2 and 5 a successful check corrects
                                                                    // the position and sets addy to -12. The airship
                                                                    // block above then lowers the offset to 0 over later
                                                                    // frames and runs the landing check there.
                                                                    if (airship_oriru_chk(app, 2) != 0) {
                                                                        airship_ori_pos_hosei(app);
                                                                        app.air_ship_addy = -12;
                                                                        app.jidou_muki = -1;
                                                                    }
                                                                } else if (app.scr_flg[KEY_DIR_23] == 5 && rikka_oriru_chk(app, 2) != 0) {
                                                                    airship_ori_pos_hosei(app);
                                                                    app.air_ship_addy = -12;
                                                                    app.jidou_muki = -1;
                                                                }
                                                            }
                                                        }
                                                        // Without an event and outside fall state 2,
                                                        // ply_act_num takes priority as the action target.
                                                        // If there is none and no target was picked, the sub
                                                        // character becomes the target.
                                                        if (!eventOn && app.ply_fal_flg != 2) {
                                                            if (app.ply_act_num > 0) {
                                                                actChr = app.ply_act_num;
                                                            } else if (actChr < 0) {
                                                                actChr = app.ply_sub_num;
                                                            }
                                                            // The action starts only on a 67108864 trigger, for
                                                            // a player other than index 1, with no magic attack
                                                            // running, and only when ply_act_chk returns a
                                                            // positive action number. spCnt is cleared whenever
                                                            // this follow-up step runs.
                                                            if ((app.joyTrg & 67108864L) != 0L && app.plyIdx != 1 && app.mag_atk_cnt == 0) {
                                                                if ((actNum = ply_act_chk(app, actChr)) > 0) {
                                                                    ply_act_init(app, actChr, actNum);
                                                                }
                                                            }
                                                            app.spCnt = 0;
                                                        }
                                                    }
                                                    break;
                                                }
                                            }
                                            // This is reached only when no earlier branch took the
                                            // frame. While flag bit SYS_KEY_BUTTON_MOVE_END is
                                            // clear, movement is enabled and a pending quick save
                                            // is written at the current position and facing, then
                                            // cleared.
                                            if ((app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) == 0) {
                                                app.genFlg = 1;
                                                if (app.q_save_flg) {
                                                    q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
                                                    app.q_save_flg = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            } while (false);
                        }
                    } else {
                        // When the normal input conditions fail, for example during a message wait
                        // or a play lock, movement still runs. A pending quick save is written
                        // only when the player is not flowing, sliding or moving by key.
                        app.genFlg = 1;
                        if ((app.gchr_flg[app.plyIdx] & 3072) == 0 && app.play_lock_cnt == 0) {
                            if (srpFlg == 0 || app.ply_srp_cnt == 0) {
                                if (flowFlg == 0 && app.movKey == 0 && app.q_save_flg) {
                                    q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
                                    app.q_save_flg = false;
                                }
                            }
                        }
                    }

                    // Movement for this frame. The think counter is cleared and the step is one
                    // unit. It doubles when speed_max_chk passes and nothing is being pushed, no
                    // warp walk runs and no script lock is held, unless both bits 2 and 128 of
                    // scr_hensu[3700] are set.
                    if (app.genFlg == 1) {
                        app.gchr_think_cnt[app.plyIdx] = 0;
                        muki = -1;
                        ix = USER_KEY_BUTTON_MAX / cel_move_cnt;
                        if ((app.scr_hensu[3700] & 2) == 0 || (app.scr_hensu[3700] & 128) == 0) {
                            if (app.worpWalk == 0 &&
                                 !Scr_lock_chk(app) &&
                                 app.pshChr == -1 &&
                                 speed_max_chk(app) != 0) {
                                ix *= 2;
                            }
                        }

                        // Riding overrides the speed with two steps, except ride state 1, whose
                        // low byte of 1 keeps a single step.
                        if (app.scr_flg[KEY_DIR_23] != 0) {
                            ix = USER_KEY_BUTTON_MAX / cel_move_cnt * 2;
                            if ((app.sys_save[KEY_DIR_10] & KEY_DIR_1) != 0) {
                                ix = USER_KEY_BUTTON_MAX / cel_move_cnt * 2;
                            }
                            if ((app.scr_flg[KEY_DIR_23] & 0xff) == 1) {
                                ix = USER_KEY_BUTTON_MAX / cel_move_cnt;
                            }
                        }

                        // ply_srp_cnt is zeroed on every frame without the slide flag.
                        if (srpFlg == 0) {
                            app.ply_srp_cnt = 0;
                        }

                        // A warp walk keeps moving in the current facing without reading keys, and
                        // joy_wait is kept at 3 or more.
                        if (app.worpWalk != 0) {
                            muki = app.gchr_muki[app.plyIdx];
                            if (app.joy_wait < 3) {
                                app.joy_wait = 3;
                            }
                        } else if (app.play_lock_cnt == 0) {
                            if (srpFlg == 0 || app.ply_srp_cnt == 0) {
                                // Directions are read only when not flowing, not moving by key,
                                // not pinching and with mask 50176 clear in joy. rtn holds only
                                // the move bits pressed on this frame. With bit 64 held earlier
                                // and 64|128 held now, rtn is 128.
                                if (flowFlg == 0 && app.movKey == 0 &&
                                    pinch_flg == 0 && (app.joy & 50176L) == 0L) {
                                    app.itemIdx = app.itemIdxSta = 0;
                                    app.player_walk_end_flg_bk = 0;
                                    chk_ply_spc_ctrl(app);
                                    shared_data.sys_window_flg |= KEY_DIR_2;
                                    if (app.sys_save[KEY_DIR_14] > 1) {
                                        rtn = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);
                                    } else {
                                        rtn = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);
                                        // In touch mode (sys_save[KEY_DIR_14] at 1 or below),
                                        // touch_pos_chg_key may rewrite rtn toward the tap
                                        // destination using the current step. A destination also
                                        // cancels jidou_muki.
                                        touch_pos_chg_key(app, ref rtn, ix);
                                        if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) {
                                            app.jidou_muki = -1;
                                        }
                                    }
                                    // In a zoomed view, any direction, or any touch in touch mode,
                                    // resets the zoom instead of moving. joy is cleared and the
                                    // destination is dropped.
                                    if ((rtn != 0 || app.sys_save[KEY_DIR_14] <= 1 && touch_pos_x[0] != -1) && layer_zoom[1] != 1f) {
                                        rtn = 0;
                                        app.joy = 0;
                                        efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
                                        pinch_flg = 0;
                                        if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) {
                                            ply_next_pos_init(app);
                                        }
                                    } else if ((rtn & DEF_KEY_MOVE) == 0L && (app.joy & DEF_KEY_MOVE) != 0L &&
                                        (app.mov_joy_old & DEF_KEY_MOVE) == (app.joy & DEF_KEY_MOVE)) {
                                        // When the held move bits have not changed since last
                                        // frame, the earlier direction in mov_vec is kept, so
                                        // holding two keys keeps the first one's direction.
                                        muki = app.mov_vec;
                                    } else {
                                        // A newly pressed bit picks the direction, checked in a
                                        // fixed order: 128 gives 2, 64 gives 0, 1 gives 1 and 8
                                        // gives 3. These are the same codes the airship block uses
                                        // for smaller x, larger x, smaller y and larger y.
                                        if ((rtn & 128L) != 0L) {
                                            muki = 2;
                                        } else if ((rtn & 64L) != 0L) {
                                            muki = 0;
                                        } else if ((rtn & 1L) != 0L) {
                                            muki = 1;
                                        } else if ((rtn & 8L) != 0L) {
                                            muki = 3;
                                        }
                                        // A newly pressed direction adds one to game_q_save_flg
                                        // and sets the wait to 1. Frames without a new press and
                                        // without an unchanged held key count the wait down and
                                        // then call game_save in mode 3, as long as scr_hensu[261]
                                        // is 0. After a press and a release, the save happens on
                                        // the second idle frame.
                                        if (muki == -1) {
                                            if (game_q_save_wait > 0) {
                                                game_q_save_wait--;
                                            } else if (game_q_save_flg > 0 && app.scr_hensu[261] == 0) {
                                                game_q_save_flg = 0;
                                                game_save(app, now_get_game_time(app), 3);
                                            }
                                        } else {
                                            game_q_save_flg++;
                                            game_q_save_wait = 1;
                                        }
                                    }
                                    // If no new press decided the direction, key_vect_get reads it
                                    // from the full joy state. This can give 4..7, which the code
                                    // below handles as diagonals. The key state and the direction
                                    // are stored for the next frame's comparison.
                                    if (muki == -1) {
                                        muki = key_vect_get(app.joy);
                                    }
                                    app.mov_joy_old = (int)app.joy;
                                    app.mov_vec = muki;
                                }
                            }
                        }

                        // jidou_muki fills in a direction only when the sys_save[KEY_DIR_ANA_ALL2]
                        // setting is on.
                        if (muki == -1 && app.sys_save[KEY_DIR_ANA_ALL2] != 0) {
                            muki = app.jidou_muki;
                        }

                        if (muki >= 0) {
                            if (app.scr_flg[KEY_DIR_2] != 0) {
                                app.movKey = 1;
                            }
                            app.ply_srp_flg = 0;

                            // While falling, diagonals 4..7 are cut to 0..3. Event code
                            // KEY_DIR_MENU in scr_hensu[3], or a set ply_ent_flg, cancels the move
                            // in either case.
                            if (app.ply_fal_flg == 2) {
                                if (muki > 3) {
                                    muki -= 4;
                                }
                                if (app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0) {
                                    muki = -1;
                                }
                            } else if (app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0) {
                                muki = -1;
                            } else if (app.gchr_move_muki[app.plyIdx] != muki) {
                                // A change of direction updates both move directions, and seriMuki
                                // gives the sprite a facing for diagonals: 4 and 7 face 0, and 5
                                // and 6 face 2.
                                seriMuki = muki;
                                if (muki > 3) {
                                    switch (muki) {
                                    case 4:
                                        seriMuki = 0;
                                        break;
                                    case 5:
                                        seriMuki = 2;
                                        break;
                                    case 6:
                                        seriMuki = 2;
                                        break;
                                    case 7:
                                        seriMuki = 0;
                                        break;
                                    }
                                }
                                app.ply_fmov_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = (sbyte)muki;
                                app.gchr_muki[app.plyIdx] = (sbyte)seriMuki;
                                // With player_old_mov at 0, turning takes the whole frame and no
                                // step is taken. A first press only turns the player, and the step
                                // comes on the next frame.
                                if (player_old_mov == 0) {
                                    muki = -1;
                                    app.movKey = 0;
                                }
                            }
                            // Without a tap destination, the direction is remembered in
                            // jidou_muki. After a turn-only frame this stores -1.
                            if (app.sys_save[KEY_DIR_ANA_ALL2] != 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1) {
                                app.jidou_muki = (sbyte)muki;
                            }

                        } else {
                            // With no direction, the player keeps moving only when moving by key,
                            // sliding with count left, or flowing. Flag bits 192 are set and
                            // slipMove marks the frame so ply_srp_cnt goes down at the end.
                            if (app.movKey == 1 || (srpFlg != 0 && app.ply_srp_cnt > 0 || flowFlg != 0)) {
                                app.gchr_flg[app.plyIdx] |= 192;
                                slipMove = 1;
                                // Sliding moves two steps in the move direction. The facing is
                                // turned to the move direction unless it already faces that way or
                                // the exact reverse, given by (move + 2) & 3. Moving 0 while
                                // facing 1 turns the facing to 0, while facing 2 stays.
                                if (srpFlg != 0) {
                                    ix = USER_KEY_BUTTON_MAX / cel_move_cnt;
                                    muki = app.gchr_move_muki[app.plyIdx];
                                    ix *= 2;
                                    if (app.gchr_move_muki[app.plyIdx] <= 3) {
                                        int backMuki = (app.gchr_move_muki[app.plyIdx] + 2) & 3;
                                        if (app.gchr_muki[app.plyIdx] != app.gchr_move_muki[app.plyIdx] &&
                                             app.gchr_muki[app.plyIdx] != backMuki) {
                                            app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx];
                                        }
                                    }
                                } else {
                                    muki = app.gchr_muki[app.plyIdx];
                                    ix = USER_KEY_BUTTON_MAX / cel_move_cnt;
                                }
                                // mov_srp_chk returns the actual distance for this frame, and it
                                // replaces both the step and spdWork. Its last argument is 0 when
                                // sliding and 1 otherwise.
                                spdWork = mov_srp_chk(app, app.plyIdx, ix, srpFlg != 0 ? 0 : 1);
                                ix = spdWork;
                            }
                            // The jump counter is cleared only on frames without a direction, so
                            // it grows only while the player keeps pressing into something.
                            app.gchr_stp_cnt[app.plyIdx] = 0;
                            app.ply_jmp_cnt = 0;
                        }

                        // scr_hensu[92] gets a copy of the player's facing on every movement
                        // frame, even when no step is taken.
                        app.scr_hensu[92] = app.gchr_muki[app.plyIdx];
                        if (muki >= 0) {
                            // On a cobweb tile the step is cut: an even step is halved and an odd
                            // step is divided by 3, rounding down. 8 becomes 4, 6 becomes 3, 5
                            // becomes 1, and a step of 1 becomes 0.
                            if (cobweb_ctrl_cnt > 0 && cobweb_speed_down_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]) != -1) {
                                if (ix / 2 * 2 == ix) {
                                    ix /= 2;
                                } else {
                                    ix /= 3;
                                }
                            }
                            // player_walk_end_flg = 1 marks a step in progress. The step block
                            // above runs only after the flag gets bit 4.
                            app.player_walk_end_flg = 1;
                            // Grid correction is skipped while falling or sliding, where positions
                            // off the grid are expected.
                            if (app.ply_fal_flg == 0 && srpFlg == 0) {
                                ply_pos_correct(app, app.plyIdx, ix);
                            }
                            // mx and my hold the position before the move. The blocked-move and
                            // push checks compare against them and pin the player back to them.
                            int mx = app.gchr_x[app.plyIdx];
                            int my = app.gchr_y[app.plyIdx];
                            app.move_add_muki = (sbyte)muki;
                            int moveRes = gctrl_gchr_move(app, app.plyIdx, (sbyte)muki, (short)spdWork, 0, ix, 1);

                            // A 0 from gctrl_gchr_move together with an unchanged position means
                            // the player was blocked. That calls spc_key_set in mode 4 and counts
                            // toward the jump check.
                            if (moveRes == 0) {
                                if (app.gchr_x[app.plyIdx] == mx && app.gchr_y[app.plyIdx] == my) {
                                    spc_key_set(app, 0L, 0, 4);
                                    // 段差に押し続けるとジャンプ：着地点は ply_jump_chk が書き、自分を投げる動き（5）で跳ぶ
                                    if (app.ply_jmp_cnt < 8) {
                                        // The counter grows to 8 over 8 blocked frames. The ninth
                                        // blocked frame is the first to call ply_jump_chk, and it
                                        // is called again on each further blocked frame until the
                                        // player lets go.
                                        app.ply_jmp_cnt++;
                                    } else if (ply_jump_chk(app, muki_pos_get(app, 0, app.gchr_object_x[app.plyIdx], (sbyte)muki, ix), muki_pos_get(app, 1, app.gchr_object_y[app.plyIdx], (sbyte)muki, ix), (sbyte)muki) > 0) {
                                        app.scr_hensu[3700] |= 0x10;	// プレイヤー落とし
                                        ply_act_init(app, app.plyIdx, 5);
                                    }
                                }
                                // Any horizontal movement stores the direction plus one in
                                // map_top_obj_wind_flg.
                                if (app.gchr_x[app.plyIdx] != mx) {
                                    app.map_top_obj_wind_flg = (sbyte)(muki + 1);
                                }
                                // In touch mode a destination is given up after more than 5
                                // blocked frames in a row, on the sixth. Any frame with movement
                                // resets the count.
                                if (app.sys_save[KEY_DIR_14] == 1 && app.gchr_x[app.plyIdx] == mx && app.gchr_y[app.plyIdx] == my) {
                                    app.ply_next_move_not_cnt++;
                                    if (app.ply_next_move_not_cnt > 5) {
                                        ply_next_pos_init(app);
                                        app.ply_next_move_not_cnt = 0;
                                    }
                                } else {
                                    app.ply_next_move_not_cnt = 0;
                                }
                                // Pushing is checked only when no screen move is running and the
                                // player is not in fall state 2, unless the action is 11. The
                                // player is briefly placed on its target and probed with talk_chk
                                // mode 99. For the probe the speed is two steps, or three for
                                // move_add_muki 6 and 7, and the old speed is put back afterwards.
                                if (app.scr_move_flg == 0) {
                                    if (app.ply_fal_flg != 2 || app.ply_act_flg == 11) {
                                        app.ply_old_x = app.gchr_x[app.plyIdx];
                                        app.ply_old_y = app.gchr_y[app.plyIdx];

                                        int oldSpd = app.gchr_spd[app.plyIdx];
                                        int oldX = app.gchr_x[app.plyIdx];
                                        app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx];
                                        int oldY = app.gchr_y[app.plyIdx];
                                        app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx];
                                        int pushMuki = muki;
                                        int pushSpd;
                                        switch (app.move_add_muki) {
                                        case 3:
                                            pushSpd = app.gchr_spd[app.plyIdx] = (short)(USER_KEY_BUTTON_MAX / cel_move_cnt * 2);
                                            break;
                                        case 6:
                                        case 7:
                                            pushSpd = app.gchr_spd[app.plyIdx] = (short)(USER_KEY_BUTTON_MAX / cel_move_cnt * 3);
                                            break;
                                        default:
                                            pushSpd = app.gchr_spd[app.plyIdx] = (short)(USER_KEY_BUTTON_MAX / cel_move_cnt * 2);
                                            break;
                                        }
                                        int hitIdx = talk_chk(app, app.plyIdx, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], (sbyte)pushMuki, 99);
                                        app.gchr_spd[app.plyIdx] = (short)oldSpd;
                                        // A probe result up to atrWlk[3] means a pushable block.
                                        // The player is pinned at mx,my while ply_hit_mv_cnt
                                        // counts toward the wait. The base wait is 1 while
                                        // now_mov_flg runs, otherwise 6 or 7 depending on japan; a
                                        // special key adds 10, and the total is doubled. Without a
                                        // special key on the japan setting, that is 12 frames.
                                        if (hitIdx >= 0) {
                                            if (app.atrWlk[3] > 0 && hitIdx <= app.atrWlk[3]) {
                                                int pushWait;
                                                if (app.now_mov_flg > 0) {
                                                    pushWait = 1;
                                                } else if (japan) {
                                                    pushWait = 6;
                                                } else {
                                                    pushWait = 7;
                                                }
                                                if (spc_key_info(app) != 0) {
                                                    pushWait += 10;
                                                }
                                                app.gchr_x[app.plyIdx] = (short)mx;
                                                app.gchr_y[app.plyIdx] = (short)my;
                                                app.ply_fmov_x[app.plyIdx] = mx << 16;
                                                app.ply_fmov_y[app.plyIdx] = my << 16;
                                                pushWait *= 2;
                                                if (app.ply_hit_mv_cnt < pushWait) {
                                                    app.ply_hit_mv_cnt++;
                                                    // During the count, a special key may be cleared.
                                                    // Past KEY_DIR_SC_UP this happens on frames where
                                                    // the srnd bit KEY_DIR_1 is clear, and otherwise
                                                    // past 6 through spc_key_chk. A clear takes 10 off
                                                    // the count, floored at 0, so the push takes longer.
                                                    if (app.ply_hit_mv_cnt > KEY_DIR_SC_UP && (srnd(app) & KEY_DIR_1) == 0) {
                                                        if (spc_key_info(app) != 0) {
                                                            spc_key_set(app, 0L, 0, 4);
                                                            if (spc_key_info(app) == 0) {
                                                                app.ply_hit_mv_cnt -= 10;
                                                            }
                                                            if (app.ply_hit_mv_cnt < 0) {
                                                                app.ply_hit_mv_cnt = 0;
                                                            }
                                                        }
                                                    } else if (app.ply_hit_mv_cnt > 6 && spc_key_info(app) != 0) {
                                                        spc_key_chk(app);
                                                        if (spc_key_info(app) == 0) {
                                                            app.ply_hit_mv_cnt -= 10;
                                                        }
                                                        if (app.ply_hit_mv_cnt < 0) {
                                                            app.ply_hit_mv_cnt = 0;
                                                        }
                                                    }
                                                    app.gchr_object_x[app.plyIdx] = (short)mx;
                                                    app.gchr_object_y[app.plyIdx] = (short)my;
                                                } else {
                                                    // Once the wait is reached, the player is moved one
                                                    // step at double push speed with move_masu_flg set
                                                    // to 1 just for that call. The old flag is restored
                                                    // and the count starts over.
                                                    app.gchr_object_x[app.plyIdx] = (short)mx;
                                                    app.gchr_object_y[app.plyIdx] = (short)my;
                                                    int masuBk = app.move_masu_flg;
                                                    app.move_masu_flg = 1;
                                                    gctrl_gchr_move(app, app.plyIdx, (sbyte)pushMuki, (short)(pushSpd * 2), 0, USER_KEY_BUTTON_MAX / cel_move_cnt, 1);
                                                    app.move_masu_flg = masuBk;
                                                    app.ply_hit_mv_cnt = 0;
                                                }
                                            } else if (app.atrWlk[5] > 0 && hitIdx <= app.atrWlk[5]) {
                                                // A probe result up to atrWlk[5] starts slide keys
                                                // from the held move bits with a length of 128
                                                // divided by the step, unless a special key is on or
                                                // spike_chk is true. The player goes back to the
                                                // probe's starting point.
                                                if (app.spc_key_on == 0 && !spike_chk(app)) {
                                                    spc_key_set(app, app.joy & DEF_KEY_MOVE, 128 / (USER_KEY_BUTTON_MAX / cel_move_cnt), 1);
                                                }
                                                app.ply_hit_mv_cnt = 0;
                                                app.gchr_x[app.plyIdx] = (short)oldX;
                                                app.gchr_y[app.plyIdx] = (short)oldY;
                                            } else {
                                                app.ply_hit_mv_cnt = 0;
                                                app.gchr_x[app.plyIdx] = (short)oldX;
                                                app.gchr_y[app.plyIdx] = (short)oldY;
                                            }
                                        } else {
                                            // With no probe hit, the position is restored and
                                            // mini_map_wait is set.
                                            app.ply_hit_mv_cnt = 0;
                                            app.gchr_x[app.plyIdx] = (short)oldX;
                                            app.gchr_y[app.plyIdx] = (short)oldY;
                                            app.mini_map_wait = KEY_DIR_2;
                                        }
                                    } else {
                                        app.ply_hit_mv_cnt = 0;
                                    }
                                } else {
                                    // While a screen move runs, the push count is reset. The mini
                                    // map is marked only if the player really moved.
                                    app.ply_hit_mv_cnt = 0;
                                    if (app.gchr_x[app.plyIdx] != mx || app.gchr_y[app.plyIdx] != my) {
                                        app.mini_map_wait = KEY_DIR_2;
                                    }
                                }
                            } else {
                                app.ply_hit_mv_cnt = 0;
                            }

                            // With bits 2 and 128 both set in scr_hensu[3700], the sub character
                            // gets the same direction, speed and step as the player, and then its
                            // own frame update.
                            if ((app.scr_hensu[3700] & 2) != 0 && (app.scr_hensu[3700] & 128) != 0) {
                                gctrl_gchr_move(app, app.ply_sub_num, (sbyte)muki, (short)spdWork, 0, ix, 1);
                                player_main_sub(app, app.ply_sub_num);
                            }

                            if ((app.scr_hensu[3700] & SYS_KEY_BUTTON_ON) != 0) {
                                ply_buf_chg(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], 0);
                            }
                        }

                        // ply_nor_skill_button counts down while positive. For player 0 this
                        // happens only when ply_nor_skill is 0, and for the other player always.
                        if ((app.ply_nor_skill == 0 && app.ply_nor_skill_button != 0 && app.plyIdx == 0) ||
                             (app.ply_nor_skill_button != 0 && app.plyIdx != 0)) {
                            if (app.ply_nor_skill_button > 0) {
                                app.ply_nor_skill_button--;
                            }
                        }
                    }
                }
            }

            // magTrg lasts one frame. It is set only in the branch where the player cannot act and
            // is read by the action branch on the next frame.
            app.magTrg = 0;
            // Standing still on a full tile with no script lock, no message wait and
            // scr_hensu[304] at 0 sets dmg_yuka_chk to 2. The floor block then checks the tile
            // again on every such frame.
            if (app.scr_hensu[304] == 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 &&
                 app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx] && app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx] &&
                 app.gchr_x[app.plyIdx] % USER_KEY_BUTTON_MAX == 0 && app.gchr_y[app.plyIdx] % USER_KEY_BUTTON_MAX == 0) {

                app.dmg_yuka_chk = 2;
            }

            // When bits 2 and 4 of scr_hensu[3700] are both clear, the sub character's flag bits
            // 192 are cleared first. The pair is taken as indexes 0 and 1: with ply_sub_num 1, the
            // sub is 1 and the main is 0. The sub then gets bits 192 and copies the main's facing
            // when the main has flag bit 8, and also whenever sliding or flowing.
            if ((app.scr_hensu[3700] & 6) == 0) {
                app.gchr_flg[app.ply_sub_num] &= ~192;
                int subIdx = app.ply_sub_num & 1;
                int mainIdx = (subIdx + 1) & 1;
                if ((app.gchr_flg[mainIdx] & 8) != 0) {
                    app.gchr_flg[subIdx] |= 192;
                    app.gchr_muki[subIdx] = app.gchr_muki[mainIdx];
                }
                if (app.ply_srp_cnt > 0 || flowFlg != 0) {
                    app.gchr_flg[app.ply_sub_num] |= 192;
                }
            }

        } else {
            // When the player cannot act, a select trigger at the end of a step sets magTrg, but
            // only outside towns and special states.
            if (cx == 0 && app.player_walk_end_flg != 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L) {
                app.magTrg = 1;
            }

            // A nonzero chr_ind_spd moves the sub character on its own in chr_ind_muki, with that
            // value as both speed and step.
            if (app.chr_ind_spd != 0) {
                gctrl_gchr_move(app, app.ply_sub_num, app.chr_ind_muki, (short)app.chr_ind_spd, 0, app.chr_ind_spd, 1);
                player_main_sub(app, app.ply_sub_num);
            }

            // While riding, the ship button is still updated from a SYS_KEY_BUTTON_ON search in
            // the move direction.
            if (app.scr_flg[KEY_DIR_23] != 0) {
                ship_btn_ctrl(app, talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON));
            }
        }
        // The slide count goes down only on frames where the no-direction slide actually moved the
        // player.
        if (slipMove != 0 && app.ply_srp_cnt > 0) {
            app.ply_srp_cnt--;
        }

        // 床ダメージチェック
        if (app.dmg_yuka_chk != 0) {
            // map_dmg_ptn_tbl holds triples per map image: lowest pattern, highest pattern, and an
            // argument for map_ptn_no_get. A first value of -1 marks a map with no damage floor.
            // The first triple whose range contains the pattern under the player counts as a hit,
            // and the tile coordinates are recorded. With the triple {10, 12, n}, pattern 11 is a
            // hit.
            I = 0;
            x_def_max = 0;
            y_def_max = 0;
            logIx = gctrl_map_png_idx_get(app);
            addx = -1;
            if (map_dmg_ptn_tbl[logIx][0] != -1) {
                for (J = 0; J < map_dmg_ptn_tbl[logIx].Length; J += 3) {
                    addx = map_ptn_no_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], map_dmg_ptn_tbl[logIx][J + 2]);
                    if (addx >= map_dmg_ptn_tbl[logIx][J] && addx <= map_dmg_ptn_tbl[logIx][J + 1]) {
                        I = 1;
                        x_def_max = app.gchr_x[app.plyIdx] / USER_KEY_BUTTON_MAX;
                        y_def_max = app.gchr_y[app.plyIdx] / USER_KEY_BUTTON_MAX;
                        break;
                    }
                    if (I != 0) {
                        break;
                    }
                }
            }
            if (I != 0) {
                // Damage is given once per tile. yuka_dam_ptn at -1 means no tile is recorded yet,
                // so the party is damaged and the tile recorded, but only when party_dmg returns
                // nonzero. Staying on the recorded tile gives no more damage. Moving to another
                // damaging tile clears the record and damages again.
                if (app.yuka_dam_ptn == -1) {
                    if (party_dmg(app, -1, 5) != 0) {
                        snd_req_sub(app, KEY_DIR_4, 1);
                        efe_set(app, 1, 1, 1, 2, 0);
                        app.yuka_dam_ptn = (short)addx;
                        app.yuka_dam_posx = (short)x_def_max;
                        app.yuka_dam_posy = (short)y_def_max;
                    }
                } else {
                    I = 0;
                    if (app.yuka_dam_posx == app.gchr_x[app.plyIdx] / USER_KEY_BUTTON_MAX &&
                         app.yuka_dam_posy == app.gchr_y[app.plyIdx] / USER_KEY_BUTTON_MAX) {
                        I = 1;
                    }
                    if (I == 0) {
                        app.yuka_dam_posx = -1;
                        app.yuka_dam_posy = -1;
                        app.yuka_dam_ptn = -1;
                    }
                    if (I == 0 && party_dmg(app, -1, 5) != 0) {
                        snd_req_sub(app, KEY_DIR_4, 1);
                        efe_set(app, 1, 1, 1, 2, 0);
                        app.yuka_dam_ptn = (short)addx;
                        app.yuka_dam_posx = (short)x_def_max;
                        app.yuka_dam_posy = (short)y_def_max;
                    }
                }
            } else {
                // Leaving damaging floor clears the record, so returning to the same tile damages
                // again.
                app.yuka_dam_ptn = -1;
                app.yuka_dam_posx = -1;
                app.yuka_dam_posy = -1;
            }
            // The request flag is consumed here, so the check runs only on frames that set it.
            app.dmg_yuka_chk = 0;
        }

        // TouchChkRtn is 10 only when a character change went through on this frame, and 0
        // otherwise.
        return TouchChkRtn;
    }
}
