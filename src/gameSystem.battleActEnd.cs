public partial class gameSystem
{
    /// <summary>
    /// Runs with btl_pha set to 5. Once the combo is over (bcombo_num_idx has reached
    /// bcombo_num_max) or bcombo_ply_flg is false, it empties the whole request table. Each used
    /// slot applies one HP or SP change, then gets cleared. While doing this it picks at most one
    /// index, num, to pass to btl_tuigeki_chk. Calling btl_tuigeki_chk can set btl_pha to 4, and
    /// that skips the cleanup block near the end.
    /// </summary>
    private void btl_act_end(GameLib app, int mode)
    {
        int i;
        // num stays -1 until an entry picks a follow-up index. sw records how it was picked: 0
        // means nothing yet, 1 means picked by the earlier branches, which a later entry may still
        // override, and 2 means picked through the status or flg2 branches, which locks the
        // choice.
        int num = -1;
        byte sw = 0;
        byte emy_dead = 0;
        app.btl_pha = 5;
        if (app.bcombo_num_idx >= app.bcombo_num_max || app.bcombo_ply_flg == false)
        {
            // Every slot is scanned, not just the first dam_req_idx_max. A slot is in use when
            // column 0 holds a character index. Column 2 holds the request kind, and
            // req_dam_tbl_num holds the signed amount.
            for (i = 0; i < 40 * 10 * 10; i++)
            {
                if (app.req_dam_tbl[i][0] != -1)
                {
                    // Saves the HP from before this entry is applied. The survive-at-1 test
                    // further down uses it, so a player who already had exactly 1 HP cannot be
                    // saved through that branch.
                    int x_hp = app.btl_chr_hp[(int)app.req_dam_tbl[i][0]];
                    // The main branch only handles targets that still have HP and have flag 131072
                    // clear. KEY_DIR_6 requests fall through to the SP-only branch below, which
                    // runs whatever the target's HP. KEY_DIR_14 requests change nothing here, but
                    // they still take part in target picking and get cleared.
                    if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] > 0 && ((app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 131072) == 0) && app.req_dam_tbl[i][2] != KEY_DIR_6 && app.req_dam_tbl[i][2] != KEY_DIR_14)
                    {
                        // Kinds other than 1, KEY_DIR_13 and KEY_DIR_15 change HP. The else-if
                        // sends kinds 1 and KEY_DIR_15 to SP. KEY_DIR_13 changes neither value.
                        if (app.req_dam_tbl[i][2] != 1 && app.req_dam_tbl[i][2] != KEY_DIR_13 && app.req_dam_tbl[i][2] != KEY_DIR_15)
                        {
                            {app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] += app.req_dam_tbl_num[i];  }
                            // HP is clamped into 0..max after adding the amount. Example: 30 HP
                            // with max 100 and an amount of -50 gives -20, stored as 0. An amount
                            // of +90 gives 120, stored as 100.
                            if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] > app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]])
                            {
                                app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]];
                            }
                            if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] < 0)
                            {
                                app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = 0;
                            }
                            // Enemy slots are indexed by target minus btl_ply_max. When
                            // scr_hensu[317] is 999, or this enemy's number is 999 or 213, the
                            // change is undone by restoring full HP.
                            if (app.req_dam_tbl[i][0] >= app.btl_ply_max)
                            {
                                if (app.scr_hensu[317] == 999 || app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 999 || app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 999 || app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 999 || app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 213)
                                {
                                    app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]];
                                }
                            }
                            // Only a negative amount counts as damage. It is added to
                            // btl_damage_keep, so that total runs negative as hits build up.
                            if (app.req_dam_tbl_num[i] < 0)
                            {
                                {app.btl_damage_keep[(int)app.req_dam_tbl[i][0]] += app.req_dam_tbl_num[i];  }
                                if ((app.other_flg & USER_KEY_BUTTON_MAX) == 0)
                                {
                                    // 34816 is the 2048 and 32768 status bits together. Taking
                                    // damage clears each of them through btl_statu_reset, unless
                                    // the matching guard flag is set: 262144 guards 2048, and
                                    // 65536 guards 32768.
                                    if ((app.btl_chr_stat[(int)app.req_dam_tbl[i][0]] & 34816) != 0)
                                    {
                                        if ((app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 262144) == 0)
                                        {
                                            btl_statu_reset(app, app.req_dam_tbl[i][0], 2048);
                                        }
                                        if ((app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 65536) == 0)
                                        {
                                            btl_statu_reset(app, app.req_dam_tbl[i][0], 32768);
                                        }
                                    }
                                    // This reads btl_chr_hp_write before it is updated below, so
                                    // it uses the HP shown before this hit. Players are rescaled
                                    // through their object slot scr_hensu[269+idx]. Enemies use
                                    // KEY_DIR_19 plus their enemy slot.
                                    if ((app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 32768) == 0 && app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] > 0 && app.btl_chr_vector[(int)app.req_dam_tbl[i][0]] != 0)
                                    {
                                        app.btl_chr_vector[(int)app.req_dam_tbl[i][0]] = 0;
                                        if (app.req_dam_tbl[i][0] < app.btl_ply_max)
                                        {
                                            M_postScale(0 + app.scr_hensu[269 + app.req_dam_tbl[i][0]], app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 0], app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 1], app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 2]);
                                        }
                                        else
                                        {
                                            M_postScale(KEY_DIR_19 + app.req_dam_tbl[i][0] - app.btl_ply_max, app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 0], app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 1], app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 2]);
                                        }
                                    }
                                }
                                // Any damage to an enemy cancels its queued item by setting
                                // emy_req_use_item to -1.
                                if (app.req_dam_tbl[i][0] >= app.btl_ply_max)
                                {
                                    app.emy_req_use_item[app.req_dam_tbl[i][0] - app.btl_ply_max] = -1;
                                }
                                // The monster_dat_tbl row here is the enemy slot (target minus
                                // btl_ply_max), not the character index.
                                if (app.req_dam_tbl[i][2] != 8 && app.req_dam_tbl[i][0] >= app.btl_ply_max && (app.monster_dat_tbl[(int)(app.req_dam_tbl[i][0] - app.btl_ply_max)][KEY_DIR_7] & SYS_KEY_BUTTON_ON) != 0 && app.kibako_open_chr_flg[(int)(app.req_dam_tbl[i][0] - app.btl_ply_max)] == false)
                                {
                                    hako_break_chk(app, app.req_dam_tbl[i][0]);
                                }
                            }
                            // The display copy is synced only after clamping and the 999/213
                            // restore, so it never shows a value outside 0..max.
                            app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = app.btl_chr_hp[(int)app.req_dam_tbl[i][0]];
                        }
                        else if (app.req_dam_tbl[i][2] != KEY_DIR_13)
                        {
                            {app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] += app.req_dam_tbl_num[i];  }
                            // Same clamp as HP: an SP of 40 with max 30 becomes 30, and a negative
                            // result becomes 0.
                            if (app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] > app.btl_chr_sp_max[(int)app.req_dam_tbl[i][0]])
                            {
                                app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] = app.btl_chr_sp_max[(int)app.req_dam_tbl[i][0]];
                            }
                            if (app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] < 0)
                            {
                                app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] = 0;
                            }
                            app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] = app.btl_chr_sp[(int)app.req_dam_tbl[i][0]];
                        }
                        // Only an HP change can reach this point. The SP kinds leave HP above 0
                        // because the guard at the top of the branch required it. The saves are
                        // tried in order: kind 8, non_death_chk, skill 220 for a player who had
                        // more than 1 HP, then kyousei_end_emy_chk. If none applies, btl_death_set
                        // runs.
                        if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] <= 0)
                        {
                            if (app.req_dam_tbl[i][2] == 8)
                            {
                                app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = 1;
                                app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 1;
                            }
                            else if (non_death_chk(app, app.req_dam_tbl[i][0]) != 0)
                            {
                                app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = 1;
                                app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 1;
                            }
                            else if (x_hp > 1 && app.req_dam_tbl[i][0] < app.btl_ply_max && skill_syuutoku_chk(app, app.scr_hensu[7931 + app.btl_active_party * 4 + app.req_dam_tbl[i][0]], 220) != 0)
                            {
                                app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = 1;
                                app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 1;
                            }
                            else if (kyousei_end_emy_chk(app, app.req_dam_tbl[i][0]) != -1)
                            {
                                app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = 1;
                                app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 1;
                            }
                            else
                            {
                                btl_death_set(app, app.req_dam_tbl[i][0], 0);
                                if (app.req_dam_tbl[i][0] >= app.btl_ply_max)
                                {
                                    emy_dead = 1;
                                }
                            }
                        }
                        // Player results are copied back through the slot scr_hensu[269+idx]. HP
                        // goes through sint_set2 with bases 394 and 1115. SP is cast to short into
                        // base 410.
                        if (app.req_dam_tbl[i][0] < app.btl_ply_max)
                        {
                            sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[269 + app.req_dam_tbl[i][0]], 1115 + app.scr_hensu[269 + app.req_dam_tbl[i][0]], app.btl_chr_hp[(int)app.req_dam_tbl[i][0]]);
                            app.scr_hensu[410 + app.scr_hensu[269 + app.req_dam_tbl[i][0]]] = (short)app.btl_chr_sp[(int)app.req_dam_tbl[i][0]];
                        }
                    }
                    else if (app.req_dam_tbl[i][2] == KEY_DIR_6)
                    {
                        {app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] += app.req_dam_tbl_num[i];  }
                        // This branch only clamps SP at 0 from below. It writes the script copy
                        // for players, but does not update btl_chr_sp_write.
                        if (app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] < 0)
                        {
                            app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] = 0;
                        }
                        if (app.req_dam_tbl[i][0] < app.btl_ply_max)
                        {
                            app.scr_hensu[410 + app.scr_hensu[269 + app.req_dam_tbl[i][0]]] = (short)app.btl_chr_sp[(int)app.req_dam_tbl[i][0]];
                        }
                    }
                    // nor_atk_heel_flg is cleared at the end of this block. That lets it admit
                    // only the first used slot the loop reaches, while kinds 2 and 6 qualify on
                    // every slot.
                    if (app.req_dam_tbl[i][2] == 2 || app.nor_atk_heel_flg == true || app.req_dam_tbl[i][2] == 6)
                    {
                        if (app.btl_com_dat == 1)
                        {
                            // The actor (btl_act_que_tbl[0]) and the target must be on opposite
                            // sides of btl_ply_max. A pending atk_tuigeki_flg waives this side
                            // test.
                            if ((app.btl_act_que_tbl[0] < app.btl_ply_max && app.req_dam_tbl[i][0] >= app.btl_ply_max) || (app.btl_act_que_tbl[0] >= app.btl_ply_max && app.req_dam_tbl[i][0] < app.btl_ply_max) || app.atk_tuigeki_flg == true)
                            {
                                if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], -1) != 0)
                                {
                                    // A down target remembered by an earlier call is used first
                                    // and consumed. This can only happen while sw is 0, so it
                                    // fires at most once per call.
                                    if (sw == 0 && app.atk_tuigeki_flg == true)
                                    {
                                        num = app.keep_tuigeki_idx;
                                        app.other_flg &= ~32;
                                        sw = 1;
                                        app.atk_tuigeki_flg = false;
                                    }
                                    else if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] <= 0 || (app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 131072) != 0)
                                    {
                                        if (sw == 0)
                                        {
                                            num = app.req_dam_tbl[i][0];
                                            app.other_flg &= ~32;
                                            sw = 1;
                                        }
                                        app.keep_tuigeki_idx = (sbyte)(app.req_dam_tbl[i][0]);
                                        app.atk_tuigeki_flg = true;
                                    }
                                    else if (sw != 2 && (app.other_flg & 8) == 0 && (app.btl_chr_stat[(int)app.req_dam_tbl[i][0]] & 3328) == 0 && (app.btl_chr_stat[(int)app.req_dam_tbl[i][0]] & 65536) != 0)
                                    {
                                        num = app.req_dam_tbl[i][0];
                                        app.Attack_Target = (short)num;
                                        app.other_flg &= ~32;
                                        sw = 2;
                                    }
                                }
                                else if (sw == 0)
                                {
                                    num = app.req_dam_tbl[i][0];
                                    app.other_flg &= ~32;
                                    sw = 1;
                                }
                            }
                        }
                        app.nor_atk_heel_flg = false;
                    }
                    // This is a fallback used only when nothing was picked. It requires the
                    // KEY_DIR_16 kind, the KEY_DIR_2 flag in flg2, opposite sides, and none of the
                    // 3328 status bits.
                    if (num == -1 && app.req_dam_tbl[i][2] == KEY_DIR_16 && (app.btl_chr_flg2[(int)app.req_dam_tbl[i][0]] & KEY_DIR_2) != 0)
                    {
                        if ((app.btl_act_que_tbl[0] < app.btl_ply_max && app.req_dam_tbl[i][0] >= app.btl_ply_max) || (app.btl_act_que_tbl[0] >= app.btl_ply_max && app.req_dam_tbl[i][0] < app.btl_ply_max))
                        {
                            if ((app.btl_chr_stat[(int)app.req_dam_tbl[i][0]] & 3328) == 0)
                            {
                                num = app.req_dam_tbl[i][0];
                                app.Attack_Target = (short)num;
                                app.other_flg &= ~32;
                                sw = 2;
                            }
                        }
                    }
                    // Resetting column 0 to -1 is what marks the slot free for the next batch of
                    // requests.
                    app.req_dam_tbl[i][0] = -1;
                    app.req_dam_tbl[i][1] = 0;
                    app.req_dam_tbl_num[i] = 0;
                    app.req_dam_tbl[i][2] = 0;
                }
            }
            app.dam_req_idx_max = 0;
            app.stan_chk_dam_idx = -1;
            // btl_tuigeki_chk runs at most once per call, after all HP changes, so it sees the
            // final HP of the chosen index.
            if (num != -1)
            {
                btl_tuigeki_chk(app, num);
            }
            // The pose check covers only player indices whose displayed HP is positive and whose
            // flag 16777216 is clear.
            for (i = 0; i < app.btl_chr_max; i++)
            {
                if (app.btl_chr_hp_write[i] > 0 && i < app.btl_ply_max)
                {
                    if ((app.btl_chr_flg[i] & 16777216) == 0)
                    {
                        if (cobj_ani_type[0 + app.scr_hensu[269 + i]] == motion_chg_chk(app, i, 0))
                        {
                            // The HP threshold uses integer division. With max 103 the limit is
                            // 20, so 19 HP switches to motion 7 and 20 HP does not. Motion 7 is
                            // only requested while the character is in the motion that
                            // motion_chg_chk returns.
                            if ((app.btl_chr_stat[i] & 48896) != 0 || app.btl_chr_hp[i] < app.btl_chr_hp_max[i] / 5)
                            {
                                btl_animation_req(app.scr_hensu[269 + i], 7, 0.0f, 0);
                            }
                        }
                        // This is the reverse switch: once neither condition holds, motion 7 goes
                        // back to the motion_chg_chk result.
                        if (cobj_ani_type[0 + app.scr_hensu[269 + i]] == 7 && (app.btl_chr_stat[i] & 48896) == 0 && app.btl_chr_hp[i] >= app.btl_chr_hp_max[i] / 5)
                        {
                            btl_animation_req(app.scr_hensu[269 + i], motion_chg_chk(app, i, 0), 0.0f, 0);
                        }
                    }
                }
            }
        }
        // This block is skipped when mode is 1, or when btl_tuigeki_chk has moved btl_pha away
        // from 5.
        if (mode != 1 && app.btl_pha == 5)
        {
            if ((app.other_flg & KEY_DIR_2) == 0)
            {
                app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] &= ~4;
            }
            for (i = 0; i < app.btl_chr_max; i++)
            {
                // 268435458 is bit 268435456 plus bit 2. Bit 2 is the one btl_tuigeki_chk sets on
                // a player index that strikes back, and it is cleared here for everyone.
                app.btl_chr_flg[i] &= ~268435458;
            }
            app.other_flg &= ~256;
            nor_atk_flg_reset(app);
            if (app.bcombo_num_idx >= app.bcombo_num_max || app.bcombo_ply_flg == false)
            {
                app.dam_req_idx_max = 0;
            }
        }
        // This is set on every call, including mid-combo calls that skip the request loop.
        app.ply_stat_draw_flg = 1;
    }


    /// <summary>
    /// Returns 1 when both indices are below btl_ply_max, or both are at or above it, and 0
    /// otherwise. Example: with btl_ply_max 4, indices 2 and 5 give 0, and indices 5 and 6 give 1.
    /// </summary>
    private int chr_grp_chk(GameLib app, int idx, int idx2)
    {
        int f = 0;
        if ((idx < app.btl_ply_max && idx2 < app.btl_ply_max) || (idx >= app.btl_ply_max && idx2 >= app.btl_ply_max))
        {
            f = 1;
        }
        return (f);
    }

    /// <summary>
    /// Clears the given status bits through btl_stat_flg_set mode 1. The same mask then picks which
    /// counters to zero, so one call can reset several of them. Example: flg 2048 clears that bit
    /// and zeroes counter 4.
    /// </summary>
    private void btl_statu_reset(GameLib app, int idx, int flg)
    {
        btl_stat_flg_set(app, idx, flg, 1);
        if ((flg & SYS_KEY_BUTTON_OFF) != 0)
        {
            stat_counter_set(app, idx, 1, 0, 0);
        }
        if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0)
        {
            stat_counter_set(app, idx, 2, 0, 0);
        }
        if ((flg & 2048) != 0)
        {
            stat_counter_set(app, idx, 4, 0, 0);
        }
        if ((flg & 4096) != 0)
        {
            stat_counter_set(app, idx, 6, 0, 0);
        }
        if ((flg & 8192) != 0)
        {
            stat_counter_set(app, idx, KEY_DIR_18, 0, 0);
        }
        if ((flg & 32768) != 0)
        {
            stat_counter_set(app, idx, 5, 0, 0);
        }
        if ((flg & KEY_DIR_3) != 0)
        {
            app.btl_chr_add_agl[idx] = 0;
        }
        if ((flg & KEY_DIR_20) != 0)
        {
            app.btl_chr_add_str[idx] = 0;
        }
        // 68 is bits 64 and 4, so either bit zeroes the def bonus. Likewise 136 is bits 128 and 8,
        // and either one zeroes the mnd bonus.
        if ((flg & 68) != 0)
        {
            app.btl_chr_add_def[idx] = 0;
        }
        if ((flg & 136) != 0)
        {
            app.btl_chr_add_mnd[idx] = 0;
        }
    }

    /// <summary>
    /// There are two exclusive paths. If idx is alive, and meets one of the four qualifiers plus
    /// the guards, it strikes back at the acting character btl_act_que_tbl[0]: btl_pha becomes 4,
    /// other_flg bit 8 is set, and the method returns. Otherwise, when idx is down, a random roll
    /// may retarget the actor's attack to another enemy.
    /// </summary>
    private void btl_tuigeki_chk(GameLib app, int idx)
    {
        int i, n, j;
        if (app.btl_chr_hp[idx] > 0 && (app.other_flg & KEY_DIR_2) == 0)
        {
            if ((app.btl_chr_flg[idx] & 1050624) != 0 || soubi_kouka_chk(app, idx, 77) != 0 || (app.btl_chr_stat[idx] & 65536) != 0 || (app.btl_chr_flg2[idx] & KEY_DIR_2) != 0)
            {
                if ((app.other_flg & 8) == 0 && app.btl_chr_vector[idx] == 0 && (app.btl_chr_stat[idx] & 3328) == 0)
                {
                    app.skl_combo_num = 0;
                    app.skl_combo_draw_num_sub = app.skl_combo_draw_num = 0;

                    app.btl_total_dam2 = 0;

                    app.btl_pha = 4;

                    // Bit 8 marks this path as running. Both the guard above and btl_act_end's
                    // status branch test it, so a second one cannot start while it is set.
                    app.other_flg |= 8;

                    // keep_Target is read back by the down-target path below, which then uses it
                    // in place of idx.
                    app.keep_Target = app.Attack_Target;

                    app.btl_act_chr_idx = app.Attack_Target;

                    app.btl_com_dat = 1;
                    app.moji_time = 6;
                    // Range modes: 1 hits every enemy that passes zen_tag_chk, 0 hits the actor's
                    // column, 2 hits the actor's row position, and otherwise only the actor is
                    // hit. For the column test, areas 5 and 8 both give (area-4)%3 = 1.
                    if (atk_hani_chg_soubi_chk(app, idx, 1) != 0)
                    {
                        for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
                        {
                            app.nor_atk_hit_flg[i] = false;
                            if (zen_tag_chk(app, i) != 0)
                            {
                                atk_hit_chk(app, idx, i, 1);
                                app.nor_atk_hit_flg[i] = app.attack_hit_flg;
                            }
                        }
                    }
                    else if (atk_hani_chg_soubi_chk(app, idx, 0) != 0)
                    {
                        for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
                        {
                            app.nor_atk_hit_flg[i] = false;
                            if ((app.btl_chr_area[(int)app.btl_act_que_tbl[0]] - 4) % 3 == (app.btl_chr_area[i] - 4) % 3 && zen_tag_chk(app, i) != 0)
                            {
                                atk_hit_chk(app, idx, i, 1);
                                app.nor_atk_hit_flg[i] = app.attack_hit_flg;
                            }
                        }
                    }
                    else if (atk_hani_chg_soubi_chk(app, idx, 2) != 0)
                    {
                        for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
                        {
                            app.nor_atk_hit_flg[i] = false;
                            if (app.btl_chr_pos[i] == app.btl_chr_pos[(int)app.btl_act_que_tbl[0]] && zen_tag_chk(app, i) != 0)
                            {
                                atk_hit_chk(app, idx, i, 1);
                                app.nor_atk_hit_flg[i] = app.attack_hit_flg;
                            }
                        }
                    }
                    else
                    {
                        // In the single-target case, the acting character itself is the only index
                        // tested for a hit.
                        atk_hit_chk(app, idx, app.btl_act_que_tbl[0], 1);
                        app.nor_atk_hit_flg[(int)app.btl_act_que_tbl[0]] = app.attack_hit_flg;
                    }
                    // Auto battle keeps the start time at 8 but shortens btlaniTime to 4 and
                    // removes the attack wait.
                    app.btlaniTime = 8;
                    app.startbtlaniTime = 8;
                    app.atk_btl_wait = 10;
                    if (app.btl_auto_flg == true)
                    {
                        app.startbtlaniTime = 8;
                        app.btlaniTime = 4;
                        app.atk_btl_wait = 0;
                    }
                    if (idx < app.btl_ply_max)
                    {
                        app.btl_chr_flg[idx] |= 2;
                        app.btl_effect = KEY_DIR_SC_DN;
                        // With a multi-target range, one hit effect is made per enemy whose
                        // nor_atk_hit_flg is set. battle_efe_idx keeps only the last one.
                        if (app.attack_hit_flg == true)
                        {
                            if (atk_hani_chg_soubi_chk(app, idx, -1) != 0)
                            {
                                for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
                                {
                                    if (app.nor_atk_hit_flg[i] == true)
                                    {
                                        app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, idx, i + 1, 0);
                                    }
                                }
                            }
                            else
                            {
                                app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, idx, app.btl_act_que_tbl[0] + 1, 0);
                            }
                        }
                        app.btl_keep_sp = app.btl_chr_sp_write[idx];
                        {
                            string s2 = string.Format("{0}の", (get_chr_name(app, app.scr_hensu[7931 + app.btl_active_party * 4 + idx])));
                            btl_msg_log_set(app, s2, "カウンター！", KEY_DIR_6);
                        }
                        i = app.scr_hensu[269 + idx];
                        app.act_chr_idx = (short)idx;
                        app.non_pos_reset_flg = false;
                        // Saves the current motion so the third request, with the largest last
                        // argument, can return to it after motions 11 and KEY_DIR_SC_UP.
                        i = cobj_ani_type[0 + app.scr_hensu[269 + idx]];
                        btl_animation_req2(app, app.scr_hensu[269 + idx], 11, 0.0f, 0, 0);
                        btl_animation_req2(app, app.scr_hensu[269 + idx], KEY_DIR_SC_UP, 0.0f, 0, 3);
                        btl_animation_req2(app, app.scr_hensu[269 + idx], i, 0.0f, 0, 10);
                    }
                    else
                    {
                        // When idx is an enemy, bit 2 is cleared on the actor rather than set on
                        // idx. The enemy timer is 4, or 2 in auto battle.
                        app.btl_effect = KEY_DIR_6;
                        app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] &= ~2;
                        app.btlemyTime = 4;
                        if (app.btl_auto_flg == true)
                        {
                            app.btlemyTime = 2;
                        }
                        if (app.attack_hit_flg == true)
                        {
                            app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, idx, app.btl_act_que_tbl[0] + 1, 0);
                        }
                        {
                            string s2 = string.Format("{0}の", (emy_name_get(app, idx)));
                            btl_msg_log_set(app, s2, "カウンター！", KEY_DIR_6);
                        }
                        app.act_chr_idx = (short)idx;
                    }
                    // The return keeps the down-target path from running in the same call.
                    app.btl_counter_use_idx = (short)idx;
                    return;
                }
            }
        }
        if (app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 131072) != 0)
        {
            // Skipped while other_flg has KEY_DIR_SHARP. Otherwise it passes when srnd % 100 is
            // below datk_rand_get for the actor. Example: a value of 30 lets results 0 to 29 pass.
            if ((app.other_flg & KEY_DIR_SHARP) == 0 && srnd(app) % 100 < datk_rand_get(app, app.btl_act_que_tbl[0]))
            {
                // Starts from the number of enemies with HP above 0. Each enemy marked in
                // kibako_open_chr_flg is then subtracted, except one with enemy number 999 whose
                // btl_chr_agl is nonzero.
                i = living_chr_get(app, 1);
                if (app.kibako_open_flg == true)
                {
                    for (j = app.btl_ply_max; j < app.btl_chr_max; j++)
                    {
                        if (app.kibako_open_chr_flg[j - app.btl_ply_max] == true)
                        {
                            if (app.btl_emy_no[j - app.btl_ply_max] >= 999 && app.btl_emy_no[j - app.btl_ply_max] <= 999)
                            {
                                if (app.btl_chr_agl[j] == 0)
                                {
                                    i--;
                                }
                            }
                            else
                            {
                                i--;
                            }
                        }
                    }
                }
                // A count of zero means no enemy is left to move to, so nothing changes.
                if (i != 0)
                {
                    // Fades idx to alpha 0 and shrinks its x scale to 0 while doubling y.
                    btl_chr_alpha_req_set(app, idx, 0, KEY_DIR_7, 0);
                    btl_chr_scale_req_set2(app, idx, 0.0f, app.btl_chr_scale[idx, 1] * 2.0f, app.btl_chr_scale[idx, 2], KEY_DIR_7, 0);
                    app.btl_chr_flg3[idx] |= KEY_DIR_18;
                    for (i = 0; i < app.btl_chr_max; i++)
                    {
                        // Both tallies are zeroed for every index before btl_attack_dat_set
                        // rebuilds the attack data.
                        app.dam_keep_tbl[i] = 0;
                        app.over_kill_num[i] = 0;
                    }
                    btl_attack_dat_set(app);
                    app.other_flg |= KEY_DIR_18;
                    app.other_flg &= ~8;
                    app.atk_tuigeki_flg = false;
                    {
                        // A target saved by the strike-back path takes priority over the index
                        // passed in.
                        if (app.keep_Target != -1)
                        {
                            idx = app.keep_Target;
                        }
                        app.atk_btl_wait = 0;
                        app.damage_wait = 0;
                        app.keep_Target = -1;
                        n = idx;
                        // If the target is down, fast_tag_set picks a new one on that target's
                        // side. selUse is then a slot on that side, so enemies get btl_ply_max
                        // added.
                        if (app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 131072) != 0)
                        {
                            if (idx < app.btl_ply_max)
                            {
                                fast_tag_set(app, 0);
                                app.Attack_Target = (short)app.selUse;
                            }
                            else
                            {
                                fast_tag_set(app, 1);
                                app.Attack_Target = (short)(app.selUse + app.btl_ply_max);
                            }
                        }
                        app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] |= 2;
                        app.Attack_Target = (short)nor_atk_tag_set(app, app.btl_act_que_tbl[0], app.Attack_Target);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mode 0 means a reflected target gets no reflect effect.
    /// </summary>
    private short btl_target_set(GameLib app, int idx)
    {
        return (btl_target_set_sub(app, idx, 0));
    }

    /// <summary>
    /// Applies cover and reflect redirection to idx, stores the final index in the first free slot
    /// of btl_tag_set_tbl, and returns it. If no slot holds -1, nothing is stored but idx is still
    /// returned. btl_target_reset must run first, because free slots are recognised only by -1.
    /// </summary>
    private short btl_target_set_sub(GameLib app, int idx, int mode)
    {
        int i;
        int x;
        bool tflg = false;
        // Only btl_target_reset clears this flag, and only when btl_pha is not 5.
        if (idx >= app.btl_ply_max && app.btl_act_que_tbl[0] < app.btl_ply_max)
        {
            app.emy_attack_flg = true;
        }
        for (i = 0; i < 40 * 10 * 10; i++)
        {
            if (app.btl_tag_set_tbl[i] == -1)
            {
                // No redirection happens in phases 7, 6 or KEY_DIR_8. The target is stored as
                // given.
                if (app.btl_pha != 7 && app.btl_pha != 6 && app.btl_pha != KEY_DIR_8)
                {
                    if (idx < app.btl_ply_max && idx != app.btl_act_que_tbl[0])
                    {
                        if (app.btl_com_dat == 9 || app.btl_com_dat == 2 || app.btl_com_dat == 1)
                        {
                            // Cover applies to every normal attack (btl_com_dat 1). For commands 9
                            // and 2 it applies only when column 3 of skill_data_tbl[skillIdxSta]
                            // is below 10.
                            if (app.btl_com_dat == 1 || skill_data_tbl[app.skillIdxSta][3] < 10)
                            {
                                x = idx;
                                {
                                    x = (short)btl_chr_kabau_get(app, x);
                                }
                                if (x != -1 && idx != x)
                                {
                                    kabau_set(app, idx, x);
                                    idx = x;
                                }
                            }
                        }
                    }
                    // A reflected target becomes the actor itself. Each reflection adds 5 to
                    // reflect_cnt and sets the reflect draw time to 3.
                    if (idx != app.btl_act_que_tbl[0] && reflect_chk(app, idx) != 0)
                    {
                        if (mode != 0)
                        {
                            efe_pos_set(app, idx, 0);
                            if (idx < app.btl_ply_max)
                            {
                                effect_request(247, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                            }
                            else
                            {
                                effect_request(247, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                            }
                        }
                        app.btl_ref_draw_time[idx] = 3;
                        idx = app.btl_act_que_tbl[0];
                        {
                            app.reflect_cnt += 5;
                        }
                        tflg = true;
                    }
                }
                app.btl_tag_set_tbl[i] = (short)idx;
                // tag_set_idx_max ends up one past the highest slot used.
                if (app.tag_set_idx_max < i + 1)
                {
                    app.tag_set_idx_max = (short)(i + 1);
                }
                // Keeps the target with the lowest column, (area-4)%3. Example: area 4 gives 0 and
                // area 6 gives 2. On a tie the earlier target stays.
                if (app.top_tag_idx == -1 || (app.btl_chr_area[idx] - 4) % 3 < (app.btl_chr_area[(int)app.top_tag_idx] - 4) % 3)
                {
                    app.top_tag_idx = (sbyte)idx;
                }
                break;
            }
        }
        return ((short)idx);
    }

    /// <summary>
    /// Must run before building a new target list. It empties all slots and clears the counts and
    /// top target. emy_attack_flg is kept while btl_pha is 5.
    /// </summary>
    private void btl_target_reset(GameLib app)
    {
        int i;
        app.reflect_cnt = 0;
        app.reflect_cnt_keep = 0;
        if (app.btl_pha != 5)
        {
            app.emy_attack_flg = false;
        }
        for (i = 0; i < 40 * 10 * 10; i++)
        {
            app.btl_tag_set_tbl[i] = -1;
        }
        app.tag_set_idx_max = 0;
        app.top_tag_idx = -1;
    }

    /// <summary>
    /// Mode 0 means reflected targets play no effect.
    /// </summary>
    private void skl_target_set(GameLib app, int idx, int tag)
    {
        skl_target_set_sub(app, idx, tag, 0);
    }

    /// <summary>
    /// Turns a range code, tag, into a set of target indices and adds each one through
    /// btl_target_set_sub. sta and end start as idx's side of btl_ply_max.
    /// </summary>
    private void skl_target_set_sub(GameLib app, int idx, int tag, int mode)
    {
        int i, ww;
        int sta = 0;
        int end = app.btl_ply_max;
        if (idx >= app.btl_ply_max)
        {
            sta = app.btl_ply_max;
            end = app.btl_chr_max;
        }
        // For a player's normal attack, the range code from the caller is replaced: 1 becomes
        // KEY_DIR_SC_UP, 0 becomes 7, 2 becomes 10, and no match becomes 0. Flag 2097152 on the
        // actor forces single target in phases 7 and 6.
        if (app.btl_com_dat == 1 && app.btl_act_que_tbl[0] < app.btl_ply_max)
        {
            tag = 0;
            if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 1) != 0)
            {
                tag = KEY_DIR_SC_UP;
            }
            else if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 0) != 0)
            {
                tag = 7;
            }
            else if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 2) != 0)
            {
                tag = 10;
            }
        }
        else if ((app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & 2097152) != 0)
        {
            if (app.btl_pha == 7 || app.btl_pha == 6)
            {
                tag = 0;
            }
        }
        // These codes target idx alone, though cover or reflect may still redirect it.
        if (tag == 0 || tag == 2 || tag == 5 || tag == 1 || tag == 3)
        {
            btl_target_set_sub(app, idx, mode);
        }
        else if (tag == 14 || tag == KEY_DIR_1)
        {
            for (i = 0; i < app.btl_chr_max; i++)
            {
                if (zen_tag_chk(app, i) != 0)
                {
                    btl_target_set_sub(app, i, mode);
                }
            }
        }
        else if (tag >= KEY_DIR_SC_UP)
        {
            // Whichever way this test goes, sta and end come out as idx's side of btl_ply_max, the
            // same range set above.
            if (skill_data_tbl[app.skillIdxSta][3] >= 10)
            {
                if (idx < app.btl_ply_max)
                {
                    sta = 0;
                    end = app.btl_ply_max;
                }
                else
                {
                    sta = app.btl_ply_max;
                    end = app.btl_chr_max;
                }
            }
            for (i = sta; i < end; i++)
            {
                if (zen_tag_chk(app, i) != 0)
                {
                    btl_target_set_sub(app, i, mode);
                }
            }
        }
        else if (tag == 10 || tag == 11)
        {
            for (i = sta; i < end; i++)
            {
                // Includes anyone in the same btl_chr_pos as idx, any size-2 character, and size-4
                // characters whose area shifted by 3 is in idx's area row. Example: idx at area 7
                // gives (7-4)/3 = 1, and a size-4 character at area 4 gives (4+3-4)/3 = 1, so it
                // is included.
                if (app.btl_chr_pos[idx] == app.btl_chr_pos[i] || app.btl_chr_size[i] == 2 || (app.btl_chr_size[i] == 4 && (app.btl_chr_area[i] + 3 - 4) / 3 == (app.btl_chr_area[idx] - 4) / 3))
                {
                    if (zen_tag_chk(app, i) != 0)
                    {
                        btl_target_set_sub(app, i, mode);
                    }
                }
            }
        }
        else if (tag == 7 || tag == 8)
        {
            // A player-side idx is targeted alone. For enemies, the column of idx is ww.
            if (idx < app.btl_ply_max)
            {
                btl_target_set_sub(app, idx, mode);
            }
            else if (tag == 7 || tag == 8)
            {
                for (i = sta; i < end; i++)
                {
                    ww = (app.btl_chr_area[idx] - 4) % 3;
                    // The previous column (ww-1) also counts for size 3 or 8 characters. Example:
                    // idx at area 6 gives ww = 2, so a size-3 character at area 5, column 1, is
                    // included. At ww = 0 there is no previous column.
                    if (ww == (app.btl_chr_area[i] - 4) % 3 || (ww != 0 && ww - 1 == (app.btl_chr_area[i] - 4) % 3 && (app.btl_chr_size[i] == 3 || app.btl_chr_size[i] == 8)))
                    {
                        if (zen_tag_chk(app, i) != 0)
                        {
                            btl_target_set_sub(app, i, mode);
                        }
                    }
                }
            }
        }
        else if (tag == 4 || tag == 6)
        {
            for (i = sta; i < end; i++)
            {
                // Unlike the other branches, this one skips zen_tag_chk. It checks HP, the
                // 17301504 flag bits and the kibako_idx exclusion directly.
                if (app.btl_chr_pos[i] == 0 || app.btl_chr_size[i] == 2)
                {
                    if (app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 17301504) == 0)
                    {
                        if (app.kibako_open_flg == false || app.kibako_idx != i)
                        {
                            btl_target_set_sub(app, i, mode);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mode 0 sets the bits, and on enemies also restarts the status icon display time. Any other
    /// mode clears the bits.
    /// </summary>
    private void btl_stat_flg_set(GameLib app, int idx, int flg, int mode)
    {
        if (mode == 0)
        {
            app.btl_chr_stat[idx] |= flg;
            if (idx >= app.btl_ply_max)
            {
                app.stat_icon_draw_time[idx - app.btl_ply_max] = KEY_DIR_26;
            }
        }
        else
        {
            app.btl_chr_stat[idx] &= ~flg;
        }
    }

    /// <summary>
    /// Counts skill ids until the first 0, up to KEY_DIR_16. Example: 5, 9, 0, 7 gives 2, because
    /// entries after a 0 are ignored.
    /// </summary>
    private int now_get_skill_max(GameLib app, int idx)
    {
        int i;
        for (i = 0; i < KEY_DIR_16; i++)
        {
            if (app.btl_get_skill[idx][i] == 0)
            {
                break;
            }
        }
        return (i);
    }

    /// <summary>
    /// Counts characters with HP above 0. Mode 1 counts enemies. Mode 2 counts players and leaves
    /// out any with the 265216 status bits, and any other mode counts all living players.
    /// </summary>
    private int living_chr_get(GameLib app, int mode)
    {
        int i;
        int sta = 0;
        int end = app.btl_ply_max;
        int cnt = 0;
        if (mode == 1)
        {
            sta = app.btl_ply_max;
            end = app.btl_chr_max;
        }
        for (i = sta; i < end; i++)
        {
            if (app.btl_chr_hp[i] > 0)
            {
                if (mode != 2 || (app.btl_chr_stat[i] & 265216) == 0)
                {
                    cnt++;
                }
            }
        }
        return (cnt);
    }

    /// <summary>
    /// Counts indices with flag 524288 set, on the enemy side for mode 1 and on the player side
    /// otherwise. HP is not checked.
    /// </summary>
    private int jyogai_chk(GameLib app, int mode)
    {
        int i;
        int sta = 0;
        int end = app.btl_ply_max;
        int cnt = 0;
        if (mode == 1)
        {
            sta = app.btl_ply_max;
            end = app.btl_chr_max;
        }
        for (i = sta; i < end; i++)
        {
            if ((app.btl_chr_flg[i] & 524288) != 0)
            {
                cnt++;
            }
        }
        return (cnt);
    }
}
