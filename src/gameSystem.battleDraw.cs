/*
 * Drives per-frame battle visuals: it steps player and enemy sprite-sheet animations by shifting
 * texture offsets on Unity materials, queues and later fires delayed 2D effects, and draws the
 * battle command, target, party-change and prompt windows. The player animation step picks a
 * pattern from per-player play flags, walks its frame table and hands each frame to
 * chr_mat_tex_ofs_set, which converts the frame number into a UV offset on the character's
 * material. The 2D effect queue is a fixed table of 10 slots in app: draw_2d_req_init clears it,
 * draw_2d_req fills free slots, and draw_2d_req_draw fires or counts them down on each call. All
 * state is read from and written back to the GameLib instance passed in, mostly through scr_hensu,
 * so these methods keep nothing between calls apart from the shared req_efe_idx counter and
 * cam_layer, which is changed and then restored.
 */
using UnityEngine;

public partial class gameSystem {

    //
    // Methods
    //
    private void btl_ply_tex_chk(global::gameSystem.GameLib app)
    {
        // Player characters occupy indices 0 to btl_ply_max - 1; each index is mapped through
        // scr_hensu[269 + chr] to the player number that keys the play-flag array and the object
        // table.
        for (int chr = 0; chr < app.btl_ply_max; chr++)
        {
            // Starting at -1 lets any active pattern win, even one whose layer value is 0.
            int topLayer = -1;
            // If no pattern flag is set, pattern 0 stays selected.
            app.btl_chr_ptn_chg[chr] = 0;
            int plyNo = app.scr_hensu[269 + chr];
            // Of all flagged patterns, the one with the highest anime_layer_tbl value wins;
            // because the test is <=, a later pattern wins a tie.
            for (int ptn = 0; ptn < KEY_DIR_8; ptn++)
            {
                if (app.btl_ply_animation_ply_flg[plyNo, ptn] && topLayer <= anime_layer_tbl[ptn])
                {
                    topLayer = anime_layer_tbl[ptn];
                    app.btl_chr_ptn_chg[chr] = (short)ptn;
                }
            }
            // A pattern switch restarts the frame index and tick counter, so the new table is
            // played from its first pair.
            if (app.btl_chr_now_ptn[chr] != app.btl_chr_ptn_chg[chr])
            {
                // -1 in btl_chr_now_ptn means no pattern has been played yet, so there is no old
                // table to look at.
                if (app.btl_chr_now_ptn[chr] != -1)
                {
                    short[] oldPtnTbl = btl_anime_ptn_tbl[app.btl_chr_now_ptn[chr]];
                    // A table whose last entry is 102 is one-shot; its flag is cleared when
                    // another pattern takes over, so it does not resume later from frame 0.
                    if (oldPtnTbl[oldPtnTbl.Length - 1] == 102)
                    {
                        app.btl_ply_animation_ply_flg[plyNo, app.btl_chr_now_ptn[chr]] = false;
                    }
                }
                app.btl_chr_now_ptn[chr] = app.btl_chr_ptn_chg[chr];
                app.btl_chr_ptn_chg_time[chr] = 0;
                app.btl_chr_ptn_chg_idx[chr] = 0;
            }
            int nowPtn = app.btl_chr_now_ptn[chr];
            if (app.btl_ply_animation_ply_flg[plyNo, nowPtn])
            {
                // A pattern table is a list of (frame, duration) pairs; a pair whose first value
                // is 100, 101 or 102 is a control code rather than a frame.
                short[] ptnTbl = btl_anime_ptn_tbl[nowPtn];
                // The current frame is applied on every call; chr_mat_tex_ofs_set skips the
                // material work when the frame has not changed.
                chr_mat_tex_ofs_set(app, chr, ptnTbl[app.btl_chr_ptn_chg_idx[chr] * 2]);
                app.btl_chr_ptn_chg_time[chr]++;
                // The tick counter is bumped before the compare, so a frame with duration 3 is
                // shown for 4 calls: the counter reads 1, 2, 3, and at 4 it exceeds 3 and the
                // index moves on.
                if (app.btl_chr_ptn_chg_time[chr] > ptnTbl[app.btl_chr_ptn_chg_idx[chr] * 2 + 1])
                {
                    app.btl_chr_ptn_chg_time[chr] = 0;
                    app.btl_chr_ptn_chg_idx[chr]++;
                    int code = ptnTbl[app.btl_chr_ptn_chg_idx[chr] * 2];
                    // Code 100 loops the table back to its first pair.
                    if (code == 100)
                    {
                        app.btl_chr_ptn_chg_idx[chr] = 0;
                    }
                    else if (code == 101)
                    {
                        // Code 101 steps back onto the last real frame, which then holds: each
                        // time its duration expires, the index reaches 101 again and steps back.
                        app.btl_chr_ptn_chg_idx[chr]--;
                    }
                    else if (code == 102)
                    {
                        // Code 102 ends a one-shot pattern; with the flag cleared, the next call's
                        // search picks the highest remaining flagged pattern, or pattern 0.
                        app.btl_ply_animation_ply_flg[plyNo, nowPtn] = false;
                        app.btl_chr_ptn_chg_idx[chr] = 0;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Enemies use indices btl_ply_max to btl_chr_max - 1, and their objects sit at KEY_DIR_19 plus
    /// the enemy's position among the enemies.
    /// </summary>
    private void btl_emy_tex_chk(global::gameSystem.GameLib app)
    {
        for (int chr = app.btl_ply_max; chr < app.btl_chr_max; chr++)
        {
            var obj = GSYS.cobj_data_obj[KEY_DIR_19 + (chr - app.btl_ply_max)];
            if (obj != null)
            {
                // Only the material named after the enemy's model type is animated; every other
                // material on the object gets zero offset and zero scale, so each of its UVs maps
                // to the texture's origin.
                Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
                for (int r = 0; r < renderers.Length; r++)
                {
                    for (int m = 0; m < renderers[r].materials.Length; m++)
                    {
                        if ("mon_" + btl_mon_model_type[app.btl_chr_img_no[chr]] + " (Instance)" == renderers[r].materials[m].name)
                        {
                            // The enemy sheet is a horizontal strip of 4 frames, each a quarter of
                            // the width wide: index 2 gives an x offset of 0.5.
                            renderers[r].materials[m].mainTextureOffset = new Vector2(app.btl_chr_ptn_chg_idx[chr] % 4 * 0.25f, 0f);
                            renderers[r].materials[m].mainTextureScale = new Vector2(1f, 1f);
                        }
                        else
                        {
                            renderers[r].materials[m].mainTextureOffset = new Vector2(0f, 0f);
                            renderers[r].materials[m].mainTextureScale = new Vector2(0f, 0f);
                        }
                    }
                }
                // Timing only advances while the object exists; each frame lasts KEY_DIR_1 + 1
                // calls, and the index wraps from 3 back to 0.
                app.btl_chr_ptn_chg_time[chr]++;
                if (app.btl_chr_ptn_chg_time[chr] > KEY_DIR_1)
                {
                    app.btl_chr_ptn_chg_time[chr] = 0;
                    app.btl_chr_ptn_chg_idx[chr]++;
                    if (app.btl_chr_ptn_chg_idx[chr] >= 4)
                    {
                        app.btl_chr_ptn_chg_idx[chr] = 0;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Maps a frame number to a cell on a sheet 8 cells wide, where each row is a quarter of the
    /// texture high: ptn 11 is column 3, row 1, giving offset (0.375, -0.25). The row offset is
    /// negative, so later rows lie lower on the sheet.
    /// </summary>
    private void chr_mat_tex_ofs_set(global::gameSystem.GameLib app, int idx, int ptn)
    {
        int plyNo = app.scr_hensu[269 + idx];
        // now_ani_ptn_idx caches the last frame applied to this character, so materials are only
        // touched when the frame changes. The cache is updated even when the object is missing.
        if (app.now_ani_ptn_idx[idx] != ptn)
        {
            var obj = GSYS.cobj_data_obj[0 + plyNo];
            if (obj != null)
            {
                Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
                for (int r = 0; r < renderers.Length; r++)
                {
                    for (int m = 0; m < renderers[r].materials.Length; m++)
                    {
                        // Unity names materials taken through Renderer.materials with an "
                        // (Instance)" suffix, so the compare has to include it.
                        if ("cha_surf (Instance)" == renderers[r].materials[m].name)
                        {
                            renderers[r].materials[m].mainTextureOffset = new Vector2(ptn % 8 * 0.125f, ptn / 8 * -0.25f);
                            renderers[r].materials[m].mainTextureScale = new Vector2(1f, 1f);
                        }
                        else
                        {
                            renderers[r].materials[m].mainTextureOffset = new Vector2(0f, 0f);
                            renderers[r].materials[m].mainTextureScale = new Vector2(0f, 0f);
                        }
                    }
                }
            }
            app.now_ani_ptn_idx[idx] = (sbyte)ptn;
        }
    }
    
    /// <summary>
    /// Does the same frame-to-cell mapping as chr_mat_tex_ofs_set, but for any object index, with
    /// no player-number lookup and no cache, so it writes the materials on every call.
    /// </summary>
    private void obj_mat_tex_ofs_set(global::gameSystem.GameLib app, int obj_idx, int ptn)
    {
        var obj = GSYS.cobj_data_obj[obj_idx];
        if (obj != null)
        {
            Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
            for (int r = 0; r < renderers.Length; r++)
            {
                for (int m = 0; m < renderers[r].materials.Length; m++)
                {
                    if ("cha_surf (Instance)" == renderers[r].materials[m].name)
                    {
                        renderers[r].materials[m].mainTextureOffset = new Vector2(ptn % 8 * 0.125f, ptn / 8 * -0.25f);
                        renderers[r].materials[m].mainTextureScale = new Vector2(1f, 1f);
                    }
                    else
                    {
                        renderers[r].materials[m].mainTextureOffset = new Vector2(0f, 0f);
                        renderers[r].materials[m].mainTextureScale = new Vector2(0f, 0f);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Numbers of 5100 and above name a linked group: 5103 reads row 3 of anime_link_tbl, whose
    /// (effect, delay) pairs run until an effect value of -1.
    /// </summary>
    private void draw_2d_req(global::gameSystem.GameLib app, int efe_no, int x, int y)
    {
        if (efe_no >= 5100)
        {
            int link = efe_no - 5100;
            for (int i = 0; anime_link_tbl[link][i * 2] != -1; i++)
            {
                efe_no = anime_link_tbl[link][i * 2];
                // Negative effect numbers in a link row are turned positive before queuing, so
                // they count as ordinary effects here.
                if (efe_no < 0)
                {
                    efe_no *= -1;
                }
                // Each entry takes the first free slot of the 10; when all slots are in use, the
                // entry is dropped without notice.
                for (int slot = 0; slot < 10; slot++)
                {
                    if (app.draw_2d_req_efe_tbl[slot][0] == -1)
                    {
                        app.draw_2d_req_efe_tbl[slot][0] = efe_no;
                        app.draw_2d_req_efe_tbl[slot][1] = x;
                        app.draw_2d_req_efe_tbl[slot][2] = y;
                        // The delay from the link row is stored in column 3, and draw_2d_req_draw
                        // counts it down before firing.
                        app.draw_2d_req_efe_tbl[slot][3] = anime_link_tbl[link][1 + i * 2];
                        req_efe_idx++;
                        break;
                    }
                }
            }
        }
        else
        {
            // A plain effect is queued with delay 0, so it fires on the next draw_2d_req_draw.
            for (int slot = 0; slot < 10; slot++)
            {
                if (app.draw_2d_req_efe_tbl[slot][0] == -1)
                {
                    app.draw_2d_req_efe_tbl[slot][0] = efe_no;
                    app.draw_2d_req_efe_tbl[slot][1] = x;
                    app.draw_2d_req_efe_tbl[slot][2] = y;
                    app.draw_2d_req_efe_tbl[slot][3] = 0;
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// A slot counts as free when column 0 is -1; this must run before draw_2d_req is used, or no
    /// slot will be free.
    /// </summary>
    private void draw_2d_req_init(global::gameSystem.GameLib app)
    {
        for (int slot = 0; slot < 10; slot++)
        {
            app.draw_2d_req_efe_tbl[slot][0] = -1;
            app.draw_2d_req_efe_tbl[slot][1] = -1;
            app.draw_2d_req_efe_tbl[slot][2] = -1;
            app.draw_2d_req_efe_tbl[slot][3] = 0;
        }
        req_efe_idx = 0;
    }
    
    /// <summary>
    /// Effects are placed on camera layer 3 while the result screen is active and on layer 2
    /// otherwise; the previous layer is restored at the end so other drawing is not affected.
    /// </summary>
    private void draw_2d_req_draw(global::gameSystem.GameLib app)
    {
        int oldLayer = cam_layer;
        if (app.result_start_flg)
        {
            cam_layer = 3;
        }
        else
        {
            cam_layer = 2;
        }
        for (int slot = 0; slot < 10; slot++)
        {
            if (app.draw_2d_req_efe_tbl[slot][0] != -1)
            {
                // A slot with delay n fires on the (n + 1)th call: delay 2 becomes 1, then 0, and
                // then fires and frees the slot.
                if (app.draw_2d_req_efe_tbl[slot][3] == 0)
                {
                    efe_particle_set(app.draw_2d_req_efe_tbl[slot][0], app.draw_2d_req_efe_tbl[slot][1], app.draw_2d_req_efe_tbl[slot][2], 0f, 0f, 1f, 1f, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), "2D");
                    app.draw_2d_req_efe_tbl[slot][0] = -1;
                }
                else
                {
                    app.draw_2d_req_efe_tbl[slot][3]--;
                }
            }
        }
        cam_layer = oldLayer;
    }
    
    /// <summary>
    /// Lists every party other than the active one in its own column 350 pixels wide, one row 62
    /// pixels high per member, with a change button under the first member.
    /// </summary>
    private void btl_change_draw(global::gameSystem.GameLib app)
    {
        int column = 0;
        draw_ptn_sub2(app, 0, 0, KEY_DIR_14, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        for (int i = 0; i < 6; i++)
        {
            draw_ptn(app, 4, 352, KEY_DIR_30 + i * KEY_DIR_SHARP);
        }
        window_draw(app, SYS_KEY_BUTTON_ON, 4, 208, KEY_DIR_SHARP, 4, 0, 100);
        setFont(0, KEY_DIR_10);
        set_font_kind(0);
        __setColor(app, 16777215);
        drawString_sub(app, "チームの交代", 360, 14, 1);
        setFont(0, KEY_DIR_6);
        set_font_kind(1);
        for (int party = 0; party < app.btl_party_max; party++)
        {
            if (app.btl_active_party != party)
            {
                for (int member = 0; member < 4; member++)
                {
                    // Party membership is stored in scr_hensu as 4 entries per party starting at
                    // 7931; -1 marks an empty slot.
                    int chrNo = app.scr_hensu[7931 + party * 4 + member];
                    if (chrNo != -1)
                    {
                        // Each character has a block of 130 scr_hensu values starting at 4001, and
                        // the fields read below are offsets from top.
                        int top = 4001 + chrNo * 130;
                        int hp = chr_para_get(app, chrNo, 6);
                        int maxHp = chr_para_get(app, chrNo, 7);
                        int px = 0 + column * 350;
                        int py = KEY_DIR_14 + member * 62;
                        __setColor(app, 16777215);
                        drawString_sub(app, get_chr_name(app, chrNo), px + 172, py + KEY_DIR_11, 1);
                        drawString_sub(app, get_chr_job_name(app, chrNo), px + 280, py + KEY_DIR_11, 1);
                        int iconCount = 0;
                        for (int s = 0; s < stat_darw_list.Length; s++)
                        {
                            // Status icons are shown for each entry of stat_darw_list whose bits
                            // are also set both in the character's status word and in the mask
                            // 9728; they are placed left to right with spacing KEY_DIR_7.
                            if ((app.scr_hensu[top + KEY_DIR_SC_DN] & 9728 & stat_darw_list[s]) != 0)
                            {
                                draw_ptn_sub(app, stat_darw_icon_tbl[s], px + 96 + iconCount * KEY_DIR_7, py + USER_KEY_BUTTON_MAX, 100, 100, 0);
                                iconCount++;
                            }
                        }
                        draw_ptn(app, 67, px + 70, py + KEY_DIR_13);
                        draw_kazu_img_sub(app, app.scr_hensu[top + KEY_DIR_SC_UP] + 1, 1, px + 108, py + KEY_DIR_15, 100, 100, 0, 1, KEY_DIR_SC_UP);
                        draw_ptn(app, 68, px + 80, py + KEY_DIR_MENU);
                        draw_ptn(app, 69, px + 154, py + KEY_DIR_MENU);
                        int hpColor = 0;
                        // The current HP value uses color 3 at zero or below, and color 2 when HP
                        // is less than a fifth of parameter 8 (with parameter 8 at 100, HP 19
                        // gives 20 > 19 and so color 2).
                        if (hp <= 0)
                        {
                            hpColor = 3;
                        }
                        else if (chr_para_get(app, chrNo, 8) / 5 > hp)
                        {
                            hpColor = 2;
                        }
                        draw_kazu_img_sub(app, hp, 1, px + 138, py + KEY_DIR_SHARP, 100, 100, hpColor, 1, KEY_DIR_SC_UP);
                        // The max HP value reuses the color only when the character is down;
                        // otherwise it is drawn in color 0.
                        if (hpColor != 3)
                        {
                            hpColor = 0;
                        }
                        draw_kazu_img_sub(app, maxHp, 1, px + 202, py + KEY_DIR_SHARP, 100, 100, hpColor, 1, KEY_DIR_SC_UP);
                        draw_ptn(app, 194, px + 218, py + KEY_DIR_MENU);
                        int jobLvMax = 10;
                        if (app.scr_hensu[top + KEY_DIR_7] == KEY_DIR_2)
                        {
                            jobLvMax = KEY_DIR_6;
                        }
                        int faceNo;
                        // Characters 0 to 2 and those from KEY_DIR_5 up have fixed face numbers;
                        // the others get a face computed from three fields of their block, one of
                        // them the job field.
                        if (chrNo < 3)
                        {
                            faceNo = 400 + chrNo;
                        }
                        else if (chrNo >= KEY_DIR_5)
                        {
                            faceNo = 499 + (chrNo - KEY_DIR_5);
                        }
                        else
                        {
                            faceNo = 403 + app.scr_hensu[top + 108] * KEY_DIR_2 * 2 + app.scr_hensu[top + KEY_DIR_7] * 2 + app.scr_hensu[top + 107];
                        }
                        // A downed character's face passes KEY_DIR_ANA_ALL where a living one
                        // passes 100.
                        if (hp <= 0)
                        {
                            draw_ptn_sub2(app, faceNo, px + KEY_DIR_22, py + KEY_DIR_22, 200, 200, 0, 100, KEY_DIR_ANA_ALL, 0, 0, 0, 0, 0, 0);
                        }
                        else
                        {
                            draw_ptn_sub2(app, faceNo, px + KEY_DIR_22, py + KEY_DIR_22, 200, 200, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                        }
                        int jobIdx = app.scr_hensu[top + KEY_DIR_7];
                        draw_kazu_img_sub(app, app.scr_hensu[top + 72 + jobIdx] + 1, 1, px + 268, py + KEY_DIR_SHARP, 100, 100, 0, 1, KEY_DIR_SC_UP);
                        // The level shown is the stored job level plus 1; once that, plus
                        // lvup_cnt[1] for the party, reaches the cap (10, or KEY_DIR_6 for job
                        // KEY_DIR_2), icon 245 replaces the experience gauge.
                        if (app.scr_hensu[top + 72 + jobIdx] + app.lvup_cnt[1][party] + 1 >= jobLvMax)
                        {
                            draw_ptn(app, 245, px + 280, py + KEY_DIR_ANA_ALL);
                        }
                        else
                        {
                            stat_gage_draw(app, job_next_exp_get(app, chrNo, 0, -1) - app.scr_hensu[top + 89 + jobIdx], job_next_exp_get(app, chrNo, 0, -1), px + 280, py + KEY_DIR_ANA_ALL, 2);
                        }
                        // One change button per column, labelled with change_party_idx[column] +
                        // 1; its key id is 14 + column, and it is passed 1 in place of 0 when
                        // death_party_flg is set for the party.
                        if (member == 0)
                        {
                            if (app.death_party_flg[party])
                            {
                                draw_ptn_key_sub2(app, "チーム" + get_str_large_num(app, app.change_party_idx[column] + 1, 1) + "と交代", px + 90 + KEY_DIR_3 + screen_ofx, py + 264 + screen_ofy, 166, KEY_DIR_26, 14 + column, column, app.genFlg, 1, KEY_DIR_6);
                            }
                            else
                            {
                                draw_ptn_key_sub2(app, "チーム" + get_str_large_num(app, app.change_party_idx[column] + 1, 1) + "と交代", px + 90 + KEY_DIR_3 + screen_ofx, py + 264 + screen_ofy, 166, KEY_DIR_26, 14 + column, column, app.genFlg, 0, KEY_DIR_6);
                            }
                        }
                    }
                }
                // column only advances for parties that were drawn, so skipping the active party
                // leaves no gap.
                column++;
            }
        }
    }
    
    /// <summary>
    /// Nothing is drawn while bit 2048 of cptDrw is set; otherwise the window drawn depends on
    /// btl_pha, and only when auto battle is off.
    /// </summary>
    private void btl_cock_draw(global::gameSystem.GameLib app)
    {
        if ((app.cptDrw & 2048) != 0)
        {
            return;
        }
        if (!app.btl_auto_flg)
        {
            int slot, sel, chr, offset, disabled, keyId, skillIdx;
            // Integer division makes blink a multiple of 4 that steps as sysTim advances, and it
            // nudges the cursor sideways.
            int blink = app.sysTim % KEY_DIR_6 / 10 * 4;
            if (app.btl_pha == 2 && !app.bcombo_ply_flg && !app.btl_start_mov)
            {
                if (berserker_chk(app, app.btl_act_que_tbl[0]) == 0)
                {
                    // The command menu is only drawn when the first actor in the action queue is a
                    // player without bit 4 set in btl_chr_flg.
                    if (app.btl_act_que_tbl[0] < app.btl_ply_max && (app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0)
                    {
                        // btl_menu_move_time, which runs from 0 to 3, slides the menu down 162
                        // pixels per step.
                        offset = app.btl_menu_move_time * 162;
                        // The six commands form a 3 by 2 grid, 114 pixels apart in x and
                        // KEY_SENSOR_INIT apart in y.
                        for (slot = 0; slot < 6; slot++)
                        {
                            disabled = 0;
                            keyId = KEY_DIR_1 + slot;
                            // Slot 3 is disabled when no commands beyond btl_hirumu_set_num have
                            // been set and either there is at most one party or btl_change_flg is
                            // set.
                            if (!app.btl_esc_flg && slot == 6 || slot == 3 && app.btl_command_set_idx - app.btl_hirumu_set_num == 0 && (app.btl_party_max <= 1 || app.btl_change_flg))
                            {
                                disabled = 1;
                                keyId = -1;
                            }
                            sel = app.selBtlBk;
                            // Passing 6 as the selection while a sub-phase is open means no button
                            // in this loop is drawn as selected.
                            if (app.btl_com_pha != 0)
                            {
                                sel = 6;
                            }
                            // Once a command has been set for an earlier character, slot 3 is
                            // labelled "もどる" in place of its normal label.
                            if (slot == 3 && app.btl_command_set_idx - app.btl_hirumu_set_num > 0)
                            {
                                draw_ptn_key_sub2(app, "もどる", 384 + slot % 3 * 114 + screen_ofx, 372 + slot / 3 * KEY_SENSOR_INIT + screen_ofy + offset, 100, KEY_DIR_SHARP, keyId, slot, sel, disabled, KEY_DIR_6);
                            }
                            else
                            {
                                draw_ptn_key_sub2(app, btl_command_str[slot], 384 + slot % 3 * 114 + screen_ofx, 372 + slot / 3 * KEY_SENSOR_INIT + screen_ofy + offset, 100, KEY_DIR_SHARP, keyId, slot, sel, disabled, KEY_DIR_6);
                            }
                            if (slot == app.selBtlBk && app.btl_com_pha == 0)
                            {
                                draw_ptn(app, 61, 372 + slot % 3 * 114 + screen_ofx + blink, 382 + slot / 3 * KEY_SENSOR_INIT + screen_ofy + offset);
                            }
                        }
                        // The escape button at the top slides upward by KEY_DIR_4 per step of the
                        // same timer.
                        offset = app.btl_menu_move_time * KEY_DIR_4;
                        if (app.btl_esc_flg)
                        {
                            if (app.btl_com_pha == 1)
                            {
                                draw_ptn_key_sub2(app, btl_command_str[6], 612 + screen_ofx, 8 - screen_ofy - offset, 100, KEY_DIR_SHARP, KEY_DIR_7, 6, 6, 0, KEY_DIR_6);
                                draw_ptn(app, 61, 600 + screen_ofx + blink, KEY_DIR_4 - screen_ofy);
                            }
                            else
                            {
                                draw_ptn_key_sub2(app, btl_command_str[6], 612 + screen_ofx, 8 - screen_ofy - offset, 100, KEY_DIR_SHARP, KEY_DIR_7, 0, 6, 0, KEY_DIR_6);
                            }
                        }
                        // The pointer above the acting character is placed in world coordinates,
                        // so the screen offset is cleared for that call and then put back.
                        set_draw_ofs(0f, 0f);
                        int actChr = app.btl_act_que_tbl[0];
                        int cursorX = pos_x_get(app, actChr, (int)app.btl_chr_down_x[actChr]);
                        int cursorY = pos_y_get(app, actChr, (int)app.btl_chr_down_y[actChr]);
                        // A character scaled up vertically grows upward, so the pointer is raised
                        // by half of the extra height: height 80 at y-scale 1.5 gives (int)(80 *
                        // 0.5) / 2 = 20 pixels.
                        cursorY -= (int)(app.btl_chr_height[actChr] * (app.btl_chr_scale[actChr, 1] - 1f)) / 2;
                        draw_ptn(app, 61, cursorX - KEY_DIR_26 + blink - screen_ofx, cursorY - KEY_DIR_SC_UP);
                        set_draw_ofs(screen_ofx, screen_ofy);
                    }
                    // The timer moves one step per call toward 3 while btl_menu_move_set_flg is
                    // set and toward 0 otherwise, which animates the slide.
                    if (!app.btl_menu_move_set_flg)
                    {
                        if (app.btl_menu_move_time != 0)
                        {
                            app.btl_menu_move_time--;
                        }
                    }
                    else if (app.btl_menu_move_time < 3)
                    {
                        app.btl_menu_move_time++;
                    }
                }
                else
                {
                    // When berserker_chk returns non-zero, the menu is snapped back to its rest
                    // position with no animation.
                    app.btl_menu_move_time = 0;
                }
            }
            else if (app.btl_pha == KEY_DIR_ANA_ALL4)
            {
                string[] msg = new string[2];
                int[] btnOff = new int[4];
                msg[0] = "メンバー全員が倒れました。";
                msg[1] = string.Empty;
                btnOff[0] = 0;
                btnOff[1] = 0;
                // The first choice, the revive of q_select, needs at least 100 of stored currency plus
                // btl_shouhi_agp_num. The same sum is printed below.
                if (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num < 100)
                {
                    // btnOff[0] set to 1 is passed to sel_window_draw_sub2 for the first choice.
                    btnOff[0] = 1;
                }
                btnOff[2] = 0;
                btnOff[3] = 0;
                setFont(0, KEY_DIR_10);
                set_font_kind(0);
                if (app.btl_esc_flg)
                {
                    // Which option text list is used depends on btl_esc_flag: btl_death_msg when
                    // it is set, btl_death_msg2 when it is not.
                    sel_window_draw_sub2(app, KEY_DIR_SC_UP, 4, 352, 434, msg, btl_death_msg, btnOff, 3, app.genFlg, KEY_DIR_4, 0, 0, 1);
                }
                else
                {
                    sel_window_draw_sub2(app, KEY_DIR_SC_UP, 4, 352, 434, msg, btl_death_msg2, btnOff, 3, app.genFlg, KEY_DIR_4, 0, 0, 1);
                }
                setShadowColor(app, 0);
                __setColor(app, 16777215);
                drawString_sub(app, "現在の所持ＤＲＰ：" + (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num), 360, 4 + sel_btn_pos_tbl[1, 0] + sel_btn_pos_tbl[1, 2] * 4, 9);
            }
            else if (app.btl_pha == KEY_SENSOR_INIT)
            {
                string[] msg = new string[2];
                // btl_death_ask_msg holds two lines per question, chosen by q_active2.
                msg[0] = btl_death_ask_msg[app.q_active2 * 2];
                msg[1] = btl_death_ask_msg[app.q_active2 * 2 + 1];
                setFont(0, KEY_DIR_10);
                set_font_kind(0);
                // Only bit 0 of selAsk is passed as the selection, so it picks between the 2
                // choices.
                sel_window_draw(app, KEY_DIR_SC_UP, 135, msg, ask_str2, 2, app.selAsk & 1, KEY_DIR_4, 0);
            }
            else if (app.btl_pha == KEY_DIR_MOVE)
            {
                string[] msg = new string[2];
                msg[0] = "戦闘から離脱しますか？";
                msg[1] = string.Empty;
                setFont(0, KEY_DIR_10);
                set_font_kind(0);
                sel_window_draw(app, KEY_DIR_SC_UP, 135, msg, esc_ask_str, 2, app.genFlg & 1, KEY_DIR_4, 0);
            }
            else if (app.btl_pha == KEY_DIR_ANA_ALL2)
            {
                btl_change_draw(app);
            }
            else if (app.btl_pha == 6)
            {
                // Ally target list: a shorter party is moved down by KEY_DIR_13 for each missing
                // member out of 4.
                int heroIdx = yuusya_idx_get(app);
                window_draw(app, 365 + screen_ofx, 240 + screen_ofy, 200, 234, 4, 0, 100);
                skillIdx = app.skillIdxSta;
                offset = KEY_DIR_13 * (4 - app.btl_ply_max);
                for (slot = 0; slot < app.btl_ply_max; slot++)
                {
                    disabled = 0;
                    keyId = 14 + slot;
                    // An item whose type is KEY_DIR_25 only excludes members with flag 524288;
                    // every other item or skill goes through the rules below, in order.
                    if (app.btl_com_dat != 3 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] != KEY_DIR_25)
                    {
                        // Items of type KEY_DIR_13 or KEY_DIR_14, and skills whose field 9 is
                        // KEY_DIR_8, may only target members with HP at or below 0 and without
                        // flag 524288.
                        if (app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_13 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_14) || app.btl_com_dat != 3 && skill_data_tbl[skillIdx][9] == KEY_DIR_8)
                        {
                            if (app.btl_chr_hp[slot] > 0 || (app.btl_chr_flg[slot] & 524288) != 0)
                            {
                                disabled = 1;
                                keyId = -1;
                            }
                        }
                        else if (app.btl_chr_hp[slot] <= 0 && skill_data_tbl[skillIdx][9] != 92 && skill_data_tbl[skillIdx][9] != KEY_DIR_21)
                        {
                            disabled = 1;
                            keyId = -1;
                        }
                        else if (skill_data_tbl[skillIdx][KEY_DIR_SC_UP] == -6 && slot == app.btl_act_que_tbl[0])
                        {
                            disabled = 1;
                            keyId = -1;
                        }
                        else if (skill_data_tbl[skillIdx][4] == 3 && slot != heroIdx)
                        {
                            disabled = 1;
                            keyId = -1;
                        }
                    }
                    else if ((app.btl_chr_flg[slot] & 524288) != 0)
                    {
                        disabled = 1;
                        keyId = -1;
                    }
                    // The cursor and highlight are only drawn for an enabled member that
                    // target_set_chk accepts; other rows pass -1 as the selection.
                    if (disabled == 0 && target_set_chk(app, slot) != 0)
                    {
                        draw_ptn_key_sub2(app, get_chr_name(app, app.scr_hensu[7931 + app.btl_active_party * 4 + slot]), 385 + screen_ofx, 247 + slot * 57 + screen_ofy + offset, 160, KEY_DIR_SHARP, keyId, slot, slot, disabled, KEY_DIR_6);
                        draw_ptn(app, 61, 365 + screen_ofx + blink, 260 + slot * 57 + screen_ofy + offset);
                    }
                    else
                    {
                        draw_ptn_key_sub2(app, get_chr_name(app, app.scr_hensu[7931 + app.btl_active_party * 4 + slot]), 385 + screen_ofx, 247 + slot * 57 + screen_ofy + offset, 160, KEY_DIR_SHARP, keyId, slot, -1, disabled, KEY_DIR_6);
                    }
                }
            }
            else if (app.btl_pha == 7)
            {
                skillIdx = app.skillIdxSta;
                window_draw(app, 365 + screen_ofx, 240 + screen_ofy, 276, 234, 4, 0, 100);
                // An enemy in area 8 takes a single tall button (height 192) that replaces the
                // four rows.
                chr = area_emy_idx_get(app, 8);
                if (chr != -1 && app.btl_chr_hp[chr] > 0)
                {
                    draw_ptn_key_sub2(app, emy_name_get(app, chr), 385 + screen_ofx, 261 + screen_ofy, 236, 192, KEY_DIR_5, chr, chr, 0, KEY_DIR_6);
                    draw_ptn(app, 61, 365 + screen_ofx + blink, 344 + screen_ofy);
                }
                else
                {
                    bool[] selectable = new bool[4];
                    for (slot = 0; slot < 4; slot++)
                    {
                        selectable[slot] = false;
                        chr = area_emy_idx_get(app, b_chk_area[slot]);
                        if (chr != -1 && app.btl_chr_hp[chr] > 0)
                        {
                            // A size-3 enemy is listed only at an area where (area - 4) is a
                            // multiple of 3, with a button of height 104; its other areas are
                            // skipped and get no row at all.
                            if (app.btl_chr_size[chr] == 3 && (b_chk_area[slot] - 4) % 3 != 0)
                            {
                                continue;
                            }
                            disabled = 0;
                            // The key id is tied to the board area, not the row, so the same enemy
                            // keeps the same key whatever order b_chk_area gives.
                            keyId = KEY_DIR_5 + (b_chk_area[slot] - 4);
                            // For items whose effect number is 4 to 6, a target that is not size 2
                            // and whose btl_chr_pos is non-zero is disabled.
                            if (app.btl_com_dat == 3 && app.btl_chr_size[chr] != 2 && item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] >= 4 && item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] <= 6 && app.btl_chr_pos[chr] != 0)
                            {
                                disabled = 1;
                                keyId = -1;
                            }
                            else if ((app.btl_com_dat == 1 || skill_data_tbl[skillIdx][4] == 5) && btl_atk_chk(app, chr) == 0 || app.btl_com_dat != 1 && app.btl_chr_size[chr] != 2 && (skill_data_tbl[skillIdx][4] == 4 || skill_data_tbl[skillIdx][4] == 6) && app.btl_chr_pos[chr] != 0)
                            {
                                disabled = 1;
                                keyId = -1;
                            }
                            if (disabled == 0 && target_set_chk(app, chr) != 0)
                            {
                                if (app.btl_chr_size[chr] == 3)
                                {
                                    draw_ptn_key_sub2(app, emy_name_get(app, chr), 385 + screen_ofx, 247 + slot * 57 + screen_ofy, 236, 104, keyId, chr, chr, disabled, KEY_DIR_6);
                                }
                                else
                                {
                                    draw_ptn_key_sub2(app, emy_name_get(app, chr), 385 + screen_ofx, 247 + slot * 57 + screen_ofy, 236, KEY_DIR_SHARP, keyId, chr, chr, disabled, KEY_DIR_6);
                                }
                                selectable[slot] = true;
                            }
                            else if (app.btl_chr_size[chr] == 3)
                            {
                                draw_ptn_key_sub2(app, emy_name_get(app, chr), 385 + screen_ofx, 247 + slot * 57 + screen_ofy, 236, 104, keyId, chr, -1, disabled, KEY_DIR_6);
                            }
                            else
                            {
                                draw_ptn_key_sub2(app, emy_name_get(app, chr), 385 + screen_ofx, 247 + slot * 57 + screen_ofy, 236, KEY_DIR_SHARP, keyId, chr, -1, disabled, KEY_DIR_6);
                            }
                        }
                        else
                        {
                            // Empty or defeated areas show a dash placeholder with key id -1.
                            draw_ptn_key_sub2(app, "－－－－", 385 + screen_ofx, 247 + slot * 57 + screen_ofy, 236, KEY_DIR_SHARP, -1, chr, -1, 0, KEY_DIR_6);
                        }
                    }
                    // Cursors are drawn in a second pass, after every button; a size-3 enemy's
                    // cursor is moved down by KEY_DIR_14 to sit beside its taller button.
                    for (slot = 0; slot < 4; slot++)
                    {
                        if (selectable[slot])
                        {
                            if (app.btl_chr_size[area_emy_idx_get(app, b_chk_area[slot])] == 3)
                            {
                                draw_ptn(app, 61, 365 + screen_ofx + blink, 260 + slot * 57 + screen_ofy + KEY_DIR_14);
                            }
                            else
                            {
                                draw_ptn(app, 61, 365 + screen_ofx + blink, 260 + slot * 57 + screen_ofy);
                            }
                        }
                    }
                }
            }
        }
        // In auto battle, or while bit 131072 of btl_moji_flg is set, a key request covering the
        // whole screen is issued, offset by -screen_ofx and -screen_ofy.
        if (app.btl_auto_flg || (app.btl_moji_flg & 131072) != 0)
        {
            sys_key_req(KEY_DIR_4, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
        }
    }
    
    private void btl_moji_disp(global::gameSystem.GameLib app)
    {
        // Nothing here runs once the result screen has started, including the message log's
        // control step.
        if (!app.result_start_flg)
        {
            setFont(0, KEY_DIR_6);
            set_font_kind(1);
            btl_msg_log_draw(app);
            btl_msg_log_ctrl(app);
            if (app.moji_time != 0)
            {
                setFont(0, KEY_DIR_6);
                set_font_kind(1);
                // While this bit of btl_moji_flg is set, the target name is drawn from the item's
                // effect number, or 0 for an actor with flag 2097152 during target selection, or
                // else from field 4 of the skill.
                if ((app.btl_moji_flg & SYS_KEY_BUTTON_OFF) != 0)
                {
                    if (app.btl_com_dat == 3)
                    {
                        skill_target_name_draw(app, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
                    }
                    else if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 2097152) != 0 && (app.btl_pha == 7 || app.btl_pha == 6))
                    {
                        skill_target_name_draw(app, 0);
                    }
                    else
                    {
                        skill_target_name_draw(app, skill_data_tbl[app.skillIdxSta][4]);
                    }
                }
                // When moji_time reaches 0, every btl_moji_flg bit is cleared as well, so the name
                // display and the full-screen key request both end.
                app.moji_time--;
                if (app.moji_time <= 0)
                {
                    app.moji_time = 0;
                    app.btl_moji_flg = 0;
                }
                // In auto battle, outside conversation and unless auto_moji_non_kasoku_flg is set,
                // the remaining time is capped at 4 calls, so messages are shown for at most 4
                // more calls.
                if (app.btl_auto_flg && !app.kaiwa_flg && !app.auto_moji_non_kasoku_flg && app.moji_time > 4)
                {
                    app.moji_time = 4;
                }
            }
        }
    }
}
