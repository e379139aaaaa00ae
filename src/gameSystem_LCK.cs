public partial class gameSystem
{
    /// <summary>
    /// Runs one frame for character num in two phases. The first phase advances whatever is still
    /// pending: the walk toward gchr_object_x/y, hops, pulses, spins, angle cycles, fades and
    /// vertical offsets. The second phase, when ready is set and bit 2 of gchr_flg is clear,
    /// finishes a push or reads the next step of the movement script. It returns 0 when nothing was
    /// pending and gchr_move_add's result (2 on arrival, 255 while moving or held) otherwise. It
    /// returns 2 early when a push starts an event.
    /// </summary>
    private int gchr_think(GameLib app, int num, int flg)
    {
        int delta, work, viewIdx, moveResult;
        short deg;
        int moveIdx;
        // Starts at 1 so a character with nothing pending skips the busy block and can take its
        // next script step in the same frame.
        int ready = 1;
        // The lifted or thrown character moves by ply_act_go and rides on the player, both in gctrl_gchr_think.
        if (num == app.ply_act_num && num != app.plyIdx)
            return gctrl_gchr_think(app, num, flg);
        // A value of -1 means the character has no movement script; every move_* array access
        // below sits behind a check for -1.
        moveIdx = move_chr_chk(app, num);

        // Saves the position from before any step is taken this frame.
        app.gchr_bef_x[num] = app.gchr_x[num];
        app.gchr_bef_y[num] = app.gchr_y[num];
        // Stays 0, and is returned as 0, when the busy block below is skipped.
        moveResult = 0;

        sub_dis_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
        // The character counts as busy if any of these holds: it is off its target cell, a hop is
        // encoded in gchr_old_z, a pulse count remains, a spin or angle cycle is running, an alpha
        // or blend fade is active, or a vertical offset is still left to apply.
        if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num] || app.gchr_old_z[num] != 0 || app.gchr_add_pru_cnt[num] != 0 || app.gchr_rot_add[num] != 0 || app.gchr_ang_idx[num] != 0 || move_char_exec_chk(app, moveIdx, num) != 0 || app.gchr_add_z[num] != 0)
        {
            // Cleared so the script does not advance while work is pending; only a finished push
            // or the fully idle branch further down sets it again.
            ready = 0;
            moveResult = gchr_move_add(app, num);
            // gchr_move raises this blocked-step counter toward 80; any frame spent moving resets
            // it.
            app.gchr_stp_cnt[num] = 0;
            // For the player, this applies only when the step moved the character, no script lock
            // or message wait is active, the save settings at KEY_DIR_ANA_ALL2 and KEY_DIR_14
            // allow it, and a direction key was triggered this frame.
            if (num == app.plyIdx && moveResult != 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.sys_save[KEY_DIR_ANA_ALL2] != 0 && app.sys_save[KEY_DIR_14] > 1 && (app.joyTrg & _KEY_DIR_SELECT) != 0)
            {
                app.jidou_muki = -1;
            }

            // The character pushed by gchr_move has reached its target. Setting ready lets the
            // push-completion code in the second phase run in this same frame.
            if (app.pshChr == num && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num])
            {
                if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6)
                {
                    sai_change_set(app, num);
                }

                sp_chr_hensu_set(app, num);
                ready = 1;
            }

            // gchr_add_pru toggles between 3 and 0, and the count drops on each frame that starts
            // at 0. Trace with count 2 and pru 3: the frames give 0, then 3 (count 1), then 0,
            // then 0 (count 0). A count of n therefore lasts 2n frames.
            if (app.gchr_add_pru_cnt[num] != 0)
            {
                if (app.gchr_add_pru[num] == 0)
                {
                    app.gchr_add_pru_cnt[num]--;
                    if (app.gchr_add_pru_cnt[num] == 0)
                    {
                        app.gchr_add_pru[num] = 0;
                    }
                    else
                    {
                        app.gchr_add_pru[num] = 3;
                    }
                }
                else
                {
                    app.gchr_add_pru[num] = 0;
                }
            }

            if (app.gchr_rot_add[num] != 0)
            {
                // A value of 1 turns the character one quarter counter to facing order; any other
                // nonzero value turns it the other way.
                delta = 1;
                if (app.gchr_rot_add[num] == 1)
                {
                    delta = -1;
                }

                // When gchr_rot_add_frame is nonzero, the quarter turn happens only on the frame
                // where the counter reaches it. The script sets the counter equal to the frame
                // value, so with a value of 3 the first turn is immediate and later turns come
                // every third frame.
                work = 0;
                if (app.gchr_rot_add_frame[num] != 0)
                {
                    work = 1;
                    app.gchr_rot_add_frame_add[num]++;
                    if (app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num])
                    {
                        work = 0;
                        app.gchr_rot_add_frame_add[num] = 0;
                    }
                }

                if (work == 0)
                {
                    app.gchr_muki[num] += (sbyte)delta;
                }

                // Masking with 3 keeps the facing in 0..3, so stepping past 3 or below 0 wraps
                // around.
                app.gchr_muki[num] = (sbyte)(app.gchr_muki[num] & 3);
                // gchr_talk_flg follows the facing unless it holds -1.
                if (app.gchr_talk_flg[num] != -1)
                {
                    app.gchr_talk_flg[num] = app.gchr_muki[num];
                }

                // The spin stops once the facing returns to gchr_rot_muki. The script sets that
                // value to the starting facing, so a spin completes a full turn.
                if (app.gchr_muki[num] == app.gchr_rot_muki[num])
                {
                    app.gchr_rot_add[num] = 0;
                    app.gchr_rot_add_frame[num] = 0;
                }
            }

            // gchr_ang_idx 1 steps the angle up and 2 steps it down. Each time the angle wraps
            // back to 0 counts as one cycle of four frames, and the effect ends when gchr_ang_cnt
            // reaches 0.
            if (app.gchr_ang_idx[num] != 0)
            {
                delta = 1;
                if (app.gchr_ang_idx[num] != 1)
                {
                    delta = -1;
                }

                app.gchr_ang[num] += (sbyte)delta;
                app.gchr_ang[num] = (sbyte)(app.gchr_ang[num] & 3);
                if (app.gchr_ang[num] == 0)
                {
                    app.gchr_ang_cnt[num]--;
                    if (app.gchr_ang_cnt[num] <= 0)
                    {
                        app.gchr_ang_idx[num] = 0;
                    }
                }
            }

            // Advances at most one running fade (alpha or blend) for this script by a single
            // frame.
            move_char_exec(app, moveIdx, num);
            // gchr_old_z holds type*10+count; for example, 23 selects row 2 of pyon_spd_tbl for 3
            // bounces. The row's column 0 is the starting upward speed and column 1 is subtracted
            // from it on each hop frame.
            if (app.gchr_old_z[num] != 0)
            {
                int pyonType = app.gchr_old_z[num] / 10;
                int pyonCnt = app.gchr_old_z[num] % 10;

                work = 0;
                // Physics runs only on frames where the counter was 0 before this increment. With
                // the default gchr_rot_add_frame of 1 the counter goes 0→1→0, so that is every
                // frame; with 2 it is every other frame.
                if (app.gchr_rot_add_frame_add[num] == 0)
                {
                    work = 1;
                }

                app.gchr_rot_add_frame_add[num]++;
                if (app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num])
                {
                    app.gchr_rot_add_frame_add[num] = 0;
                }

                if (work != 0)
                {
                    // gchr_bef_z, set from the step's pyon rotation, turns the character one
                    // quarter per hop frame during the hop; 1 turns one way and any other nonzero
                    // value turns the other.
                    if (app.gchr_bef_z[num] != 0)
                    {
                        delta = 1;
                        if (app.gchr_bef_z[num] == 1)
                        {
                            delta = -1;
                        }

                        app.gchr_muki[num] += (sbyte)delta;
                        app.gchr_muki[num] = (sbyte)(app.gchr_muki[num] & 3);
                    }

                    app.gchr_object_z[num] -= pyon_spd_tbl[pyonType][1];
                    app.gchr_z[num] += app.gchr_object_z[num];
                    // On landing, the height is clamped to 0. If bounces remain, the vertical
                    // speed is restored to the saved starting speed gchr_make_z for the next
                    // bounce. Otherwise the type, count and frame counter are cleared, which ends
                    // the hop.
                    if (app.gchr_z[num] <= 0)
                    {
                        app.gchr_z[num] = 0;
                        pyonCnt--;
                        if (pyonCnt > 0)
                        {
                            app.gchr_object_z[num] = app.gchr_make_z[num];
                        }
                        else
                        {
                            pyonType = pyonCnt = 0;
                            app.gchr_rot_add_frame_add[num] = 0;
                        }

                        // Writes the updated type and count back, so 23 becomes 22 after the first
                        // landing and 0 after the last.
                        app.gchr_old_z[num] = pyonType * 10 + pyonCnt;
                    }
                }
            }
            else if (app.gchr_add_z[num] != 0)
            {
                // The character rises or falls by gchr_add_zspd per frame until gchr_add_z is used
                // up. If a full step would overshoot, only the remainder is applied. Example: 10
                // at speed 4 adds 4, then 4, then 2, and leaves 0.
                delta = app.gchr_add_z[num] - app.gchr_add_zspd[num];
                work = app.gchr_add_zspd[num];

                if (work > 0 && delta < 0)
                {
                    work = app.gchr_add_z[num];
                    delta = 0;
                }
                else if (work < 0 && delta > 0)
                {
                    work = app.gchr_add_z[num];
                    delta = 0;
                }

                app.gchr_z[num] += work;
                app.gchr_add_z[num] = delta;
            }
            else if (moveIdx != -1 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0 && app.gchr_ang_idx[num] == 0)
            {
                // This branch runs only when the character is at its target with no pulse, spin or
                // angle cycle pending. If it stands on a moving floor that has motion, the script
                // entry at the current index is overwritten with the current target, so the next
                // step read points at the cell already held.
                int yukaIdx = mov_yuka_ctrl_idx_get(app, num);
                if (yukaIdx != -1)
                {
                    if (app.mov_yuka_x[yukaIdx] != 0 || app.mov_yuka_y[yukaIdx] != 0)
                    {
                        app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]] = app.gchr_object_x[num];
                        app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]] = app.gchr_object_y[num];
                    }
                }

                // The script may advance only once no alpha or blend fade is running.
                if (move_char_exec_chk(app, moveIdx, num) == 0)
                {
                    ready = 1;
                }
            }

            // The encounter check runs for the player only when resting exactly on the target cell
            // and not standing on a moving floor; gchr_move runs the same check after a step that
            // arrives at once.
            if (num == app.plyIdx && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && mov_yuka_chk(app, app.plyIdx) == 0)
            {
                encounter_chk(app);
            }
        }

        if (ready != 0 && (app.gchr_flg[num] & 2) == 0)
        {
            // Move types from 10 up to KEY_DIR_SC_DN keep walking in the last move direction at
            // the current speed.
            if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= KEY_DIR_SC_DN)
            {
                gctrl_gchr_move(app, num, app.gchr_move_muki[num], USER_KEY_BUTTON_MAX, 1, app.gchr_spd[num], USER_KEY_BUTTON_MAX);
            }

            // Finishes a push. A pushed character facing 1 is set to face 0, and pshChr is cleared
            // so the push is handled once. Any event at the target cell then receives the push
            // kind in scr_hensu[KEY_DIR_SC_DN] and the character number in scr_hensu[11].
            if (app.pshChr == num)
            {
                if (app.gchr_muki[num] == 1)
                {
                    app.gchr_muki[num] = 0;
                }

                app.pshChr = -1;
                int eventIdx = chr_idx_search(app, num, app.gchr_object_x[num], app.gchr_object_y[num], 0);
                if (eventIdx != -1)
                {
                    app.scr_flg[10] = 2;
                    if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6)
                    {
                        // Special characters 5 and 6 report 5 plus their image offset from 165;
                        // for example, image 167 gives 7. Other characters report 3.
                        int imageOfs = app.gchr_image_num[num] - 165;
                        app.scr_hensu[KEY_DIR_SC_DN] = (short)(5 + imageOfs);
                    }
                    else
                    {
                        app.scr_hensu[KEY_DIR_SC_DN] = 3;
                    }

                    app.scr_hensu[11] = (short)num;
                    // If the event starts, the method returns 2 and skips the script step for this
                    // frame.
                    if (Scr_event_go_chk(app, (short)eventIdx))
                    {
                        return 2;
                    }
                }
            }

            // -513 equals ~512, so this clears only the 512 bit of gchr_flg.
            app.gchr_flg[num] = (short)(app.gchr_flg[num] & -513);
            // The script does not advance while the character stands on a moving floor.
            if (moveIdx != -1 && mov_yuka_chk(app, num) == 0)
            {
                // A wait set by the previous step is counted down by one on each ready frame
                // before the next step is read.
                if (app.move_wait_time[moveIdx] > 0)
                {
                    app.move_wait_time[moveIdx]--;
                }
                else if (app.move_pos_idx[moveIdx] < app.move_pos_cnt[moveIdx])
                {
                    // Records whether this step started anything; the auto-removal check after the
                    // step depends on it.
                    int changed = 0;
                    int step = app.move_pos_idx[moveIdx];
                    // The step's position becomes the target, and gchr_move_add walks there at the
                    // speed set below over the following frames.
                    app.gchr_object_x[num] = app.move_pos_x[moveIdx][step];
                    app.gchr_object_y[num] = app.move_pos_y[moveIdx][step];
                    if (num == app.plyIdx)
                    {
                        app.ply_old_x = app.gchr_object_x[num];
                        app.ply_old_y = app.gchr_object_y[num];
                    }

                    // A jump step places the character on the target at once instead of walking.
                    // For the player this also sets q_save_flg when scr_hensu[261] is 0. If the
                    // character is tied to a view whose bounds no longer contain it,
                    // scr_flg[KEY_DIR_SC_DN] is cleared before char_view_change.
                    if (app.move_jmp[moveIdx][step] != 0)
                    {
                        app.gchr_x[num] = app.move_pos_x[moveIdx][step];
                        app.gchr_y[num] = app.move_pos_y[moveIdx][step];
                        gctrl_play_pos_set(app, num);
                        if (num == app.plyIdx && app.scr_hensu[261] == 0)
                        {
                            app.q_save_flg = true;
                        }

                        viewIdx = v2_chr_view_chk(app, num);
                        if (viewIdx != -1)
                        {
                            if (app.v2_scr_min_x[viewIdx] > app.gchr_x[num] || app.v2_scr_max_x[viewIdx] < app.gchr_x[num] || app.v2_scr_min_y[viewIdx] > app.gchr_y[num] || app.v2_scr_max_y[viewIdx] < app.gchr_y[num])
                            {
                                app.scr_flg[KEY_DIR_SC_DN] = 0;
                            }

                            char_view_change(app, num);
                            changed = 1;
                        }
                    }

                    app.gchr_spd[num] = app.move_spd[moveIdx][step];
                    app.gchr_ang[num] = app.move_ang[moveIdx][step];
                    // Bit 128 of gchr_flg keeps the facing fixed, and bit 8 of gchr_flg2 overrides
                    // that lock.
                    if ((app.gchr_flg[num] & 128) == 0 || (app.gchr_flg2[num] & 8) != 0)
                    {
                        // The value 127 means "face the target". The facing is computed only when
                        // the character is not already on the step's cell, so after a jump step it
                        // stays unchanged.
                        if (app.move_muki[moveIdx][step] == 127)
                        {
                            if (app.gchr_x[num] != app.move_pos_x[moveIdx][step] || app.gchr_y[num] != app.move_pos_y[moveIdx][step])
                            {
                                deg = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_object_x[num], app.gchr_object_y[num]);
                                // Because / binds tighter than &, the angle is offset by
                                // KEY_DIR_31, divided into quarter turns, and then wrapped into
                                // 0..3.
                                app.gchr_muki[num] = (sbyte)((deg + KEY_DIR_31) / 90 & 3);
                                if (app.gchr_talk_flg[num] != -1)
                                {
                                    app.gchr_talk_flg[num] = app.gchr_muki[num];
                                }

                                gctrl_play_muki_set(app, num);
                                changed = 1;
                            }
                        }
                        else
                        {
                            app.gchr_muki[num] = app.move_muki[moveIdx][step];
                            if (app.gchr_talk_flg[num] != -1)
                            {
                                app.gchr_talk_flg[num] = app.gchr_muki[num];
                            }

                            gctrl_play_muki_set(app, num);
                            changed = 1;
                        }
                    }

                    // Loads this step's wait, which is counted down before the following step is
                    // read.
                    app.move_wait_time[moveIdx] = app.move_wait[moveIdx][step];
                    if (app.move_flg_set[moveIdx][step] != 0)
                    {
                        app.gchr_flg[num] |= app.move_flg_set[moveIdx][step];
                        // When the set bits include KEY_DIR_18, set_hit_atr is called with false
                        // for the character's old position.
                        if ((app.move_flg_set[moveIdx][step] & KEY_DIR_18) != 0)
                        {
                            set_hit_atr(app, app.gchr_old_x[num], app.gchr_old_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], false);
                            changed = 1;
                        }
                    }

                    if (app.move_flg_clr[moveIdx][step] != 0)
                    {
                        app.gchr_flg[num] &= (short)(~app.move_flg_clr[moveIdx][step]);
                        changed = 1;
                    }

                    int val, pyonIdx;
                    sbyte alpha, alphaTime;
                    // Starts a hop encoded as type*10+count. Both the current and the saved
                    // vertical speed come from column 0 of the table row. The default frame
                    // divider of 1 makes every frame a hop frame unless the step gives its own
                    // value.
                    if (app.move_pyon_cnt[moveIdx][step] != 0)
                    {
                        app.gchr_old_z[num] = app.move_pyon_cnt[moveIdx][step];
                        pyonIdx = app.gchr_old_z[num] / 10;
                        app.gchr_object_z[num] = app.gchr_make_z[num] = pyon_spd_tbl[pyonIdx][0];
                        app.gchr_bef_z[num] = app.move_pyon_rot[moveIdx][step];
                        app.gchr_rot_add_frame[num] = 1;
                        app.gchr_rot_add_frame_add[num] = 0;
                        if (app.move_pyon_rot_frame[moveIdx][step] != 0)
                        {
                            app.gchr_rot_add_frame[num] = app.move_pyon_rot_frame[moveIdx][step];
                        }

                        changed = 1;
                    }
                    else if (app.move_pyon_rot[moveIdx][step] != 0)
                    {
                        // Starts a spin. The stop facing is the facing at the start, taken from
                        // gchr_talk_flg when that is not -1, so the spin ends after a full turn.
                        // Setting the counter equal to the frame divider makes the first quarter
                        // turn happen on the next tick.
                        app.gchr_rot_add[num] = app.move_pyon_rot[moveIdx][step];
                        if (app.gchr_talk_flg[num] != -1)
                        {
                            app.gchr_rot_muki[num] = app.gchr_talk_flg[num];
                            app.gchr_muki[num] = app.gchr_talk_flg[num];
                        }
                        else
                        {
                            app.gchr_rot_muki[num] = app.gchr_muki[num];
                        }

                        app.gchr_rot_add_frame[num] = 0;
                        if (app.move_pyon_rot_frame[moveIdx][step] != 0)
                        {
                            app.gchr_rot_add_frame[num] = app.move_pyon_rot_frame[moveIdx][step];
                            app.gchr_rot_add_frame_add[num] = app.gchr_rot_add_frame[num];
                        }

                        changed = 1;
                    }

                    // Draw offsets add to the current offsets rather than replace them, so they
                    // accumulate across steps.
                    if (app.move_draw_ofx[moveIdx][step] != 0)
                    {
                        app.gchr_ofs_x[num] += app.move_draw_ofx[moveIdx][step];
                        changed = 1;
                    }

                    if (app.move_draw_ofy[moveIdx][step] != 0)
                    {
                        app.gchr_ofs_y[num] += app.move_draw_ofy[moveIdx][step];
                        changed = 1;
                    }

                    // Starts gchr_ang_cnt four-frame angle cycles, counting down when move_ang is
                    // 3 and up otherwise. The angle is reset to 0 here, replacing the value copied
                    // from the script a few lines above.
                    if (app.move_ang_cnt[moveIdx][step] != 0)
                    {
                        app.gchr_ang_cnt[num] = app.move_ang_cnt[moveIdx][step];
                        app.gchr_ang_idx[num] = 1;
                        if (app.move_ang[moveIdx][step] == 3)
                        {
                            app.gchr_ang_idx[num] = 2;
                        }

                        app.gchr_ang[num] = 0;
                        changed = 1;
                    }

                    // Starts a pulse of 2n frames for a count of n, as traced in the pulse
                    // handling in the first phase.
                    if (app.move_pru_cnt[moveIdx][step] != 0)
                    {
                        app.gchr_add_pru_cnt[num] = app.move_pru_cnt[moveIdx][step];
                        app.gchr_add_pru[num] = 3;
                        changed = 1;
                    }

                    // An alpha of -1 leaves transparency alone. Clearing the speed first stops any
                    // fade already running. A time of 0 or less applies the alpha at once, and an
                    // alpha equal to the current one starts nothing.
                    if (app.move_alpha[moveIdx][step] != -1)
                    {
                        alpha = app.move_alpha[moveIdx][step];
                        alphaTime = app.move_alpha_time[moveIdx][step];
                        app.move_alpha_spd[moveIdx] = 0;
                        if (alphaTime <= 0)
                        {
                            app.gchr_alpha[num] = alpha;
                        }
                        else if (app.gchr_alpha[num] != alpha)
                        {
                            // The fade runs in values shifted left by KEY_DIR_SC_UP, and
                            // move_char_exec divides by 4096 to convert back. The per-frame speed
                            // is the shifted difference divided by the frame count, so a fade over
                            // 4 frames moves a quarter of the difference each frame.
                            app.move_alpha_obj[moveIdx] = alpha << KEY_DIR_SC_UP;
                            app.move_alpha_now[moveIdx] = app.gchr_alpha[num] << KEY_DIR_SC_UP;
                            app.move_alpha_spd[moveIdx] = (app.move_alpha_obj[moveIdx] - app.move_alpha_now[moveIdx]) / alphaTime;
                            changed = 1;
                        }
                    }

                    // Works like the alpha block: a time of 0 or less applies the blend count and
                    // number at once; otherwise the count fades from its current shifted value
                    // toward the step's value.
                    if (app.move_blend_add[moveIdx][step] != -1)
                    {
                        app.move_blend_add_base[moveIdx] = app.move_blend_add[moveIdx][step];
                        val = app.move_blend_add_time[moveIdx][step];
                        app.move_blend_add_cnt_max[moveIdx] = app.move_blend_add_cnt[moveIdx][step] << KEY_DIR_SC_UP;
                        app.move_blend_add_cnt_now[moveIdx] = 0;
                        app.move_blend_add_spd[moveIdx] = 0;
                        if (val <= 0)
                        {
                            app.gchr_blend_add_cnt[num] = app.move_blend_add_cnt[moveIdx][step];
                            app.gchr_blend_add_num[num] = app.move_blend_add[moveIdx][step];
                        }
                        else
                        {
                            app.move_blend_add_cnt_now[moveIdx] = app.gchr_blend_add_cnt[num] << KEY_DIR_SC_UP;
                            app.move_blend_add_spd[moveIdx] = (app.move_blend_add_cnt_max[moveIdx] - (app.gchr_blend_add_cnt[num] << KEY_DIR_SC_UP)) / val;
                            changed = 1;
                        }
                    }

                    // Sets the total vertical offset and its per-frame speed, which the first
                    // phase uses up over later frames.
                    if (app.move_pos_z[moveIdx][step] != 0)
                    {
                        app.gchr_add_z[num] = app.move_pos_z[moveIdx][step];
                        app.gchr_add_zspd[num] = app.move_zspd[moveIdx][step];
                        changed = 1;
                    }

                    // Effects are skipped while scr_flg[136] is 2. Each parameter is masked to its
                    // low byte.
                    if (app.move_efe_para[moveIdx][step][0] != 0 && app.scr_flg[136] != 2)
                    {
                        if ((app.move_efe_para[moveIdx][step][0] & 255) == KEY_DIR_3)
                        {
                            // For effect kind KEY_DIR_3, parameters 6, 5 and 3 are packed into
                            // bits 16–23, 8–15 and 0–7; for example, 1, 2 and 3 give 0x010203.
                            val = ((app.move_efe_para[moveIdx][step][6] & 255) << 16) | ((app.move_efe_para[moveIdx][step][5] & 255) << 8) | (app.move_efe_para[moveIdx][step][3] & 255);
                        }
                        else
                        {
                            val = app.move_efe_para[moveIdx][step][3] & 255;
                        }

                        efe_set(app, app.move_efe_para[moveIdx][step][0] & 255, app.move_efe_para[moveIdx][step][1] & 255, app.move_efe_para[moveIdx][step][2] & 255, val, app.move_efe_para[moveIdx][step][4] & 255);
                    }

                    // A sound id of 99 means the step plays no sound.
                    if (app.move_snd_para[moveIdx][step][0] != 99)
                    {
                        scr_snd_req(app, app.move_snd_para[moveIdx][step][0] & 255, app.move_snd_para[moveIdx][step][1] & 255);
                    }

                    val = 0;
                    for (; val < 1; val++)
                    {
                        // A first entry of -1 means this slot sets no script flag; the variable
                        // slot below uses the same rule.
                        if (app.move_fset_para[moveIdx][step][val][0] != -1)
                        {
                            scr_flg_set(app, app.move_fset_para[moveIdx][step][val][0], app.move_fset_para[moveIdx][step][val][1]);
                        }

                        if (app.move_hset_para[moveIdx][step][val][0] != -1)
                        {
                            scr_hensu_set(app, app.move_hset_para[moveIdx][step][val][0], app.move_hset_para[moveIdx][step][val][1]);
                        }
                    }

                    val = 0;
                    for (; val < 1; val++)
                    {
                        short cmdCode = app.move_cmd_para[moveIdx][step][val][0];
                        // Only command code 86 is acted on, and it passes its argument to
                        // vib_time_set.
                        if (cmdCode != 86)
                        {
                            continue;
                        }

                        vib_time_set(app, app.move_cmd_para[moveIdx][step][val][1]);
                    }

                    // Marks the step as consumed. The wait above applies before the next one is
                    // read.
                    app.move_pos_idx[moveIdx]++;

                    // The character is removed at once if the step that just ended the script
                    // started nothing, the script does not loop, no wait is pending and the
                    // character already stands on the target. Otherwise the loop or kill branches
                    // handle it on a later ready frame.
                    if (changed == 0 && app.move_lop_flg[moveIdx] == 0 && app.move_wait_time[moveIdx] == 0 && app.move_pos_idx[moveIdx] >= app.move_pos_cnt[moveIdx] && app.gchr_object_x[num] == app.gchr_x[num] && app.gchr_object_y[num] == app.gchr_y[num])
                    {
                        move_chr_kill(app, num);
                    }

                    // Runs after every step that is read from the script.
                    sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
                }
                else if (app.move_lop_flg[moveIdx] != 0)
                {
                    // A looping script starts again from its first step.
                    app.move_pos_idx[moveIdx] = 0;
                }
                else
                {
                    move_chr_kill(app, num);
                }
            }
        }

        return moveResult;
    }

    /// <summary>
    /// Returns 1 while an alpha or blend fade is active for script moveChrIdx and 0 otherwise,
    /// including when there is no script (-1). The busy test at the top of gchr_think and the idle
    /// branch both use it.
    /// </summary>
    private int move_char_exec_chk(GameLib app, int moveChrIdx, int num)
    {
        int busy = 0;
        if (moveChrIdx != -1)
        {
            if (app.move_alpha_spd[moveChrIdx] != 0)
            {
                busy = 1;
            }
            else if (app.move_blend_add_spd[moveChrIdx] != 0)
            {
                busy = 1;
            }
        }

        return busy;
    }

    /// <summary>
    /// Advances one fade by one frame. Alpha is handled first, so a blend fade waits until any
    /// alpha fade ends. Reaching or passing the target in either direction clamps the value and
    /// sets the speed to 0, which ends the fade. The shifted value is divided by 4096 and cast to
    /// sbyte; for example, 8192 becomes 2.
    /// </summary>
    private void move_char_exec(GameLib app, int moveChrIdx, int num)
    {
        if (moveChrIdx != -1)
        {
            if (app.move_alpha_spd[moveChrIdx] != 0)
            {
                app.move_alpha_now[moveChrIdx] += app.move_alpha_spd[moveChrIdx];
                if ((app.move_alpha_spd[moveChrIdx] < 0 && app.move_alpha_now[moveChrIdx] <= app.move_alpha_obj[moveChrIdx]) || (app.move_alpha_spd[moveChrIdx] > 0 && app.move_alpha_now[moveChrIdx] >= app.move_alpha_obj[moveChrIdx]))
                {
                    app.move_alpha_now[moveChrIdx] = app.move_alpha_obj[moveChrIdx];
                    app.move_alpha_spd[moveChrIdx] = 0;
                }

                app.gchr_alpha[num] = (sbyte)(app.move_alpha_now[moveChrIdx] / 4096f);
            }
            else if (app.move_blend_add_spd[moveChrIdx] != 0)
            {
                app.move_blend_add_cnt_now[moveChrIdx] += app.move_blend_add_spd[moveChrIdx];
                if ((app.move_blend_add_spd[moveChrIdx] < 0 && app.move_blend_add_cnt_now[moveChrIdx] <= app.move_blend_add_cnt_max[moveChrIdx]) || (app.move_blend_add_spd[moveChrIdx] > 0 && app.move_blend_add_cnt_now[moveChrIdx] >= app.move_blend_add_cnt_max[moveChrIdx]))
                {
                    app.move_blend_add_cnt_now[moveChrIdx] = app.move_blend_add_cnt_max[moveChrIdx];
                    app.move_blend_add_spd[moveChrIdx] = 0;
                }

                app.gchr_blend_add_cnt[num] = (sbyte)(app.move_blend_add_cnt_now[moveChrIdx] / 4096f);
                app.gchr_blend_add_num[num] = app.move_blend_add_base[moveChrIdx];
            }
        }
    }

    /// <summary>
    /// Tries to set up a one-cell step of movesize in direction code and start walking it. A
    /// negative code repeats gchr_old_move, and -2 also zeroes the size and speed so only the
    /// facing changes. If code has the KEY_DIR_2 bit, no offset is applied and no passability check
    /// runs.
    /// </summary>
    private void gchr_move(GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
    {
        int hitAtr = 0;
        int mukiAtr = 0;
        int hitAtr2;
        int hitChr;
        short nextX, nextY;
        short distX, distY;
        if (code < 0)
        {
            if (code == -2)
            {
                movesize = 0;
                speed = 0;
            }

            code = app.gchr_old_move[num];
        }

        app.gchr_spd[num] = (short)speed;
        nextX = app.gchr_x[num];
        nextY = app.gchr_y[num];
        if ((code & KEY_DIR_2) == 0)
        {
            switch (code & KEY_DIR_1)
            {
                case 0:
                    nextX += movesize;
                    break;
                case 1:
                    nextY -= movesize;
                    break;
                case 2:
                    nextX -= movesize;
                    break;
                case 3:
                    nextY += movesize;
                    break;
                // For the diagonals 4–7, both axes move, and the code collapses to 0 or 2 so the
                // facing stays horizontal; for example, 5 moves up-left and faces 2.
                case 4:
                    nextX += movesize;
                    nextY -= movesize;
                    code = 0;
                    break;
                case 5:
                    nextX -= movesize;
                    nextY -= movesize;
                    code = 2;
                    break;
                case 6:
                    nextX -= movesize;
                    nextY += movesize;
                    code = 2;
                    break;
                case 7:
                    nextX += movesize;
                    nextY += movesize;
                    code = 0;
                    break;
            }
        }

        // gchr_move_muki always takes the direction, while the visible facing changes only when
        // the 128 lock bit is clear, the same bit gchr_think checks.
        app.gchr_move_muki[num] = (sbyte)(code & KEY_DIR_1);
        if ((app.gchr_flg[num] & 128) == 0)
        {
            app.gchr_muki[num] = (sbyte)(code & KEY_DIR_1);
        }

        if ((code & KEY_DIR_2) == 0 && speed != 0)
        {
            code = (sbyte)(code & KEY_DIR_1);
            // Collision checks run only for sizes of 1 or less. Larger sizes leave both attributes
            // at 0, so only the character-type checks and the hitAtr tests below can affect the
            // step.
            if (chrSiz <= 1)
            {
                hitAtr = hit_chk(app, nextX, nextY, 0, 0);
                mukiAtr = get_muki_atr(app, hitAtr, app.gchr_move_muki[num]);
                // While scr_flg[KEY_DIR_23] is set, the player ignores normal terrain. In mode 1,
                // the player may step only where no character, or a character of type 2, 11 or
                // KEY_DIR_SC_UP, stands and hit_chk2 returns a value in
                // KEY_DIR_ASTER..KEY_DIR_ANA_ALL. In other modes, a hit_chk2 value of 60 blocks.
                // In both modes, 85 is the blocking value, since 85 & 85 is nonzero.
                if (num == app.plyIdx && app.scr_flg[KEY_DIR_23] != 0)
                {
                    if (app.scr_flg[KEY_DIR_23] == 1)
                    {
                        int chrIdx = chr_idx_search(app, app.plyIdx, nextX, nextY, 0);
                        if (chrIdx == -1 || app.gchr_char_type[chrIdx] == 2 || app.gchr_char_type[chrIdx] == 11 || app.gchr_char_type[chrIdx] == KEY_DIR_SC_UP)
                        {
                            hitAtr2 = hit_chk2(app, nextX, nextY, 0, 0);
                            if (hitAtr2 >= KEY_DIR_ASTER && hitAtr2 <= KEY_DIR_ANA_ALL)
                            {
                                hitAtr = mukiAtr = 0;
                            }
                            else
                            {
                                hitAtr = 85;
                            }
                        }
                        else
                        {
                            hitAtr = 85;
                        }
                    }
                    else
                    {
                        hitAtr = hit_chk2(app, nextX, nextY, 0, 0);
                        if (hitAtr >= 60 && hitAtr <= 60)
                        {
                            hitAtr = 85;
                        }
                        else
                        {
                            hitAtr = mukiAtr = 0;
                        }
                    }
                }

                // A type-1 character whose attribute has none of the 170 bits adds them when
                // chr_idx_search returns SYS_KEY_BUTTON_ON or finds a character of type 2 or
                // KEY_DIR_SC_UP at the target.
                if (app.gchr_char_type[num] == 1 && (hitAtr & 170) == 0)
                {
                    hitChr = chr_idx_search(app, num, nextX, nextY, 0);
                    if (hitChr == SYS_KEY_BUTTON_ON || (hitChr != -1 && (app.gchr_char_type[hitChr] == 2 || app.gchr_char_type[hitChr] == KEY_DIR_SC_UP)))
                    {
                        hitAtr |= 170;
                    }
                }
            }

            // Directional blocking (mukiAtr & 10) is ignored when flg is 2 or when the character
            // is of type 2, 9, 11 or KEY_DIR_SC_UP. Cell blocking (hitAtr & 85) is ignored when
            // flag bit 262144 is set.
            if ((mukiAtr & 10) == 0 || flg == 2 || app.gchr_char_type[num] == 2 || app.gchr_char_type[num] == 9 || app.gchr_char_type[num] == 11 || app.gchr_char_type[num] == KEY_DIR_SC_UP)
            {
                if ((hitAtr & 85) == 0 || (app.gchr_flg[num] & 262144) != 0)
                {
                    // This result makes the step quietly give up, without counting a block.
                    if (hitAtr == SYS_KEY_BUTTON_ON)
                    {
                        return;
                    }

                    if (num == app.plyIdx)
                    {
                        app.player_walk_end_flg |= 2;
                    }

                    // Commits the step. gchr_old_move is stored so a later negative code can
                    // repeat it. Cells are marked for every type except 2, 11 and KEY_DIR_SC_UP.
                    // The first increment of the walk is taken right away.
                    app.gchr_old_move[num] = code;
                    app.gchr_object_x[num] = nextX;
                    app.gchr_object_y[num] = nextY;
                    if (app.gchr_char_type[num] != 2 && app.gchr_char_type[num] != 11 && app.gchr_char_type[num] != KEY_DIR_SC_UP)
                    {
                        set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
                    }

                    gchr_move_add(app, num);
                    if (num == app.plyIdx && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && mov_yuka_chk(app, app.plyIdx) == 0)
                    {
                        encounter_chk(app);
                    }
                }
                else
                {
                    // A blocked step counts toward a cap of 80. For the player it also clears
                    // movKey, and a nonzero worpWalk is forced to 1 with bit 4 of
                    // player_walk_end_flg set.
                    if (app.gchr_stp_cnt[num] < 80)
                    {
                        app.gchr_stp_cnt[num] += 1;
                    }

                    if (num == app.plyIdx)
                    {
                        app.movKey = 0;
                        if (app.worpWalk != 0)
                        {
                            app.worpWalk = 1;
                            app.player_walk_end_flg |= 4;
                        }
                    }
                }
            }
            else if (app.gchr_hp[num] > 0)
            {
                if (app.gchr_stp_cnt[num] < 80)
                {
                    app.gchr_stp_cnt[num] += 1;
                }

                if (num == app.plyIdx)
                {
                    app.movKey = 0;
                    // When the player is blocked by the facing, the character it faces may be
                    // pushed. Nothing happens if the player has flag bits 192 set or if the target
                    // is a living type-1 character.
                    int talkIdx = talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
                    if (talkIdx != -1 && (app.gchr_flg[app.plyIdx] & 192) == 0)
                    {
                        if (app.gchr_char_type[talkIdx] == 1 && app.gchr_hp[talkIdx] > 0)
                        {
                        }
                        else if (app.gchr_char_type[talkIdx] == 4 && app.gchr_muki[talkIdx] != 0)
                        {
                            // Pushing needs a type-4 character with a nonzero facing within a
                            // Manhattan distance of 64; for example, dx -32 and dy 16 give 48,
                            // which qualifies.
                            distX = (short)(app.gchr_x[talkIdx] - app.gchr_x[app.plyIdx]);
                            if (distX < 0)
                            {
                                distX *= -1;
                            }

                            distY = (short)(app.gchr_y[talkIdx] - app.gchr_y[app.plyIdx]);
                            if (distY < 0)
                            {
                                distY *= -1;
                            }

                            distX = (short)(distX + distY);
                            if (distX <= 64)
                            {
                                short plyNextX = muki_pos_get(app, 0, app.gchr_x[app.plyIdx], code, USER_KEY_BUTTON_MAX);
                                short plyNextY = muki_pos_get(app, 1, app.gchr_y[app.plyIdx], code, USER_KEY_BUTTON_MAX);
                                nextX = muki_pos_get(app, 0, app.gchr_x[talkIdx], code, USER_KEY_BUTTON_MAX);
                                nextY = muki_pos_get(app, 1, app.gchr_y[talkIdx], code, USER_KEY_BUTTON_MAX);
                                hitAtr = hit_chk(app, nextX, nextY, 0, 0);
                                // Both characters move one cell only if the pushed one's next cell
                                // is free. The pushed character waits one frame through its think
                                // count, then walks at 64/cel_move_cnt per frame; for example, 8
                                // frames when cel_move_cnt is 8. gchr_think finishes the push when
                                // it arrives.
                                if (hitAtr == 0)
                                {
                                    app.player_walk_end_flg |= 2;
                                    app.gchr_old_move[num] = code;
                                    app.gchr_object_x[num] = plyNextX;
                                    app.gchr_object_y[num] = plyNextY;
                                    set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
                                    app.gchr_think_cnt[num] = 1;
                                    app.pshChr = talkIdx;
                                    app.gchr_think_cnt[app.pshChr] = 1;
                                    app.gchr_spd[app.pshChr] = (short)(64 / cel_move_cnt);
                                    app.gchr_ang[app.pshChr] = 0;
                                    app.gchr_old_move[app.pshChr] = code;
                                    app.gchr_object_x[app.pshChr] = nextX;
                                    app.gchr_object_y[app.pshChr] = nextY;
                                    set_hit_atr(app, app.gchr_object_x[app.pshChr], app.gchr_object_y[app.pshChr], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves the character one frame toward its target with each axis clamped to gchr_spd on its
    /// own. Example: from (0,0) to (64,-20) at speed 8, y arrives after 3 frames (8, 8, 4) and x
    /// after 8. It returns 2 when the target is reached, which also sets player bit 4, and 255
    /// otherwise. A pushed character with think count left returns 255 without moving and uses up
    /// one count.
    /// </summary>
    private int gchr_move_add(GameLib app, int num)
    {
        int result = 2;
        if (app.pshChr == num && app.gchr_think_cnt[num] != 0)
        {
            app.gchr_think_cnt[num]--;
            return 255;
        }

        short diffX = (short)(app.gchr_object_x[num] - app.gchr_x[num]);
        short diffY = (short)(app.gchr_object_y[num] - app.gchr_y[num]);
        short stepX = (short)(diffX);
        short stepY = (short)(diffY);
        if (stepX < 0)
        {
            stepX *= -1;
        }

        if (stepY < 0)
        {
            stepY *= -1;
        }

        if (stepX > app.gchr_spd[num])
        {
            stepX = app.gchr_spd[num];
        }

        if (stepY > app.gchr_spd[num])
        {
            stepY = app.gchr_spd[num];
        }

        if (diffX < 0)
        {
            stepX *= -1;
        }

        if (diffY < 0)
        {
            stepY *= -1;
        }

        app.gchr_x[num] += stepX;
        app.gchr_y[num] += stepY;
        gctrl_play_pos_set(app, num);
        if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
        {
            result = 255;
        }

        if (result == 2)
        {
            if (num == app.plyIdx)
            {
                app.player_walk_end_flg |= 4;
            }
        }

        return result;
    }

    /// <summary>
    /// Picks from a cell's attribute bits the ones that matter for facing muki, using a different
    /// shift and mask for each of the four facings. Any other muki gives 0, which never blocks at
    /// gchr_move's (mukiAtr &amp; 10) test.
    /// </summary>
    private int get_muki_atr(GameLib app, int hit, int muki)
    {
        int atr = 0;
        switch (muki)
        {
            case 0:
                atr = ((hit >> 2) & KEY_DIR_SC_UP) | (hit & 3);
                break;
            case 1:
                atr = (hit >> 4) & KEY_DIR_1;
                break;
            case 2:
                atr = ((hit >> 4) & KEY_DIR_SC_UP) | ((hit >> 2) & 3);
                break;
            case 3:
                atr = hit & KEY_DIR_1;
                break;
        }

        return atr;
    }

    private void set_hit_atr(GameLib app, short x, short y, int sizX, int sizY, bool flg)
    {
    }
}
