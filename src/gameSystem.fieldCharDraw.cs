public partial class gameSystem
{
    /// <summary>
    /// Draws field character num for the current frame, with its shadow and sprite. It returns
    /// early, leaving chr_disp_off_x/y untouched, when the character sits at (0,0), when the skip
    /// rule below applies to party slots 0 and 1, or on even sysTim frames while SYS_KEY_BUTTON_ON
    /// is set in gchr_flg, which makes it blink. Images numbered 113 and up take the table-driven
    /// branch. Lower numbers take the party/NPC branch, which picks a pattern set through the
    /// shared slot image_ptn[1].
    /// </summary>
    private void gctrl_gchr_disp(GameLib app, int num)
    {
        int a;
        int b;
        int c;
        int d;
        int e;
        int f;
        int g;
        int h;
        int i;
        int l;
        int p;
        int r;
        int u;
        int w;
        int x;
        int y;
        int z;
        int ah;
        int @as;
        int aw;
        int bg;
        int by;
        int ch;
        int cw;
        int cx;
        int cy;
        int @do;
        int dx;
        int dy;
        int ed;
        int ev;
        int ex;
        int ey;
        // h decides whether the sprite is drawn in the low-image branch. A path may set it to 1 to
        // force drawing or to 0 to suppress it; the starting value of 2 already counts as "draw".
        h = 2;
        x = 0;
        w = 0;
        b = c = 0;
        if (app.gchr_x[num] == 0 && app.gchr_y[num] == 0)
        {
            return;
        }
        // 世界(変数299 が0以下)のキャラ1は船で、パーティの枠1ではない
        if (num < 2 && app.scr_hensu[269 + num] < 0 && (num == 0 || app.scr_hensu[299] > 0))
        {
            return;
        }
        // Blinks the character: with the flag set, every even sysTim frame is skipped.
        if ((app.gchr_flg[num] & SYS_KEY_BUTTON_ON) != 0 && (app.sysTim & 0x0001) == 0)
        {
            return;
        }
        // The offsets are cleared before drawing and cleared again at the end, so nothing left in
        // them carries over to the next character.
        app.chr_disp_off_y = app.chr_disp_off_x = 0;
        u = monster_shadow_disp_chk(app, num);
        i = 0;
        l = 0;
        g = -1;
        e = app.gchr_muki[num];
        // A facing of 127 is drawn as direction 3.
        if (e == 127)
        {
            e = 3;
        }
        // f is the zoom value passed to every draw call. It stays 100 unless a zoom line is active
        // for this character.
        f = 100;
        a = 0;
        p = 0;
        // Party slots 0 and 1 each have their own fall line and lock-wait counter. Every other
        // character shares draw_fall_line.
        if (num < 2)
        {
            if (app.chr_ptn_lock_wait[num] > 0)
            {
                app.chr_ptn_lock_wait[num]--;
            }
            r = app.draw_fall_line_fall[num];
        }
        else
        {
            r = app.draw_fall_line;
        }
        // The acting character gets a visibility margin of USER_KEY_BUTTON_MAX on the left, right
        // and top, but not on the bottom.
        if (app.ply_act_num == num)
        {
            p = USER_KEY_BUTTON_MAX;
        }
        if (app.draw_chr_line != 0)
        {
            if (app.draw_chr_zoom_idx == num || app.draw_chr_zoom_idx_sub == num || (num < 2 && (app.scr_hensu[3700] & 4096) != 0))
            {
                if (num < 2)
                {
                    f = app.draw_chr_zoom_fall[num];
                }
                else
                {
                    f = app.draw_chr_zoom;
                }
            }
        }
        // A talk direction other than -1 overrides the stored facing.
        if (app.gchr_talk_flg[num] != -1)
        {
            e = app.gchr_talk_flg[num];
        }
        // i marks that the position is inside the visible rectangle, widened by the margin p.
        // Shadows and patterns are still set up when i is 0, but the sprite is drawn only when i
        // is 1.
        if (app.gchr_x[num] >= (app.scr_min_x - p) && app.gchr_x[num] < (app.scr_max_x + p) && app.gchr_y[num] >= (app.scr_min_y - p) && app.gchr_y[num] < (app.scr_max_y))
        {
            i = 1;
        }
        // l records whether chk_ply_spc(plyIdx, 0) is nonzero. When it is, the sprite is drawn
        // with alpha KEY_DIR_ANA_ALL instead of 100.
        if (num < 2)
        {
            g = num;
            if (chk_ply_spc(app, app.plyIdx, 0) != 0)
            {
                l = 1;
            }
        }
        // Nothing is drawn when the KEY_DIR_18 bit of gchr_flg is set, when there is no image, or
        // when chk_scr_area rejects the position.
        if ((app.gchr_flg[num] & KEY_DIR_18) == 0 && app.gchr_image_num[num] != 0 && chk_scr_area(app, num, app.gchr_x[num], app.gchr_y[num], USER_KEY_BUTTON_MAX, 0))
        {
            b = app.gchr_x[num] - app.scr_x;
            c = app.gchr_y[num] - app.scr_y;
            // Height lifts the sprite: each KEY_DIR_18 units of gchr_z moves it up one unit on
            // screen.
            c -= app.gchr_z[num] / KEY_DIR_18;
            // While gchr_add_pru_cnt is nonzero, gchr_add_pru shifts the sprite sideways.
            if (app.gchr_add_pru_cnt[num] != 0)
            {
                b += app.gchr_add_pru[num];
            }
            // Drawing a shadow forces the sprite to be drawn as well.
            if (gchr_shadow_disp(app, num, app.gchr_x[num], app.gchr_y[num]) > 0)
            {
                h = 1;
            }
            if (app.gchr_image_num[num] >= 113)
            {
                d = app.image_ptn[app.gchr_image_num[num]];
                // With bit 0x8000 clear, the low bits select a row of chr_ptn_tbl. Each facing
                // owns 4 columns, and (ptn_cnt/2)/3 equals ptn_cnt/6. For example, facing 2 with
                // ptn_cnt 7 gives column 2*4+1=9. With the bit set, the low 15 bits are used as
                // the frame directly.
                if ((d & 0x8000) == 0)
                {
                    d = chr_ptn_tbl[d & 0x7fff][e * 4 + (app.gchr_ptn_cnt[num] / 2) / 3];
                }
                else
                {
                    d &= 0x7fff;
                }
                if (num == app.chr_eve_num || num == app.chr_eve_num_sub)
                {
                    // For an event character with a fall line, this records which zoom index it
                    // owns, clears its damage counter and sets the draw line relative to the
                    // scroll. It then shrinks the zoom while the zoom is above 10.
                    if (r != 0)
                    {
                        z = -1;
                        y = app.draw_chr_zoom;
                        if (num == app.chr_eve_num_sub)
                        {
                            // For the sub event character, when the main event character is slot
                            // 0, the zoom is read from slot 0's fall zoom and shrinks by 7 per
                            // frame. Otherwise it is read from draw_chr_zoom and shrinks by 3, so
                            // 100 becomes 97. In both cases the result is written to
                            // draw_chr_zoom.
                            if (app.chr_eve_num == 0)
                            {
                                z = app.chr_eve_num;
                                y = app.draw_chr_zoom_fall[z];
                            }
                            app.draw_chr_zoom_idx_sub = num;
                        }
                        else
                        {
                            app.draw_chr_zoom_idx = num;
                        }
                        app.draw_chr_line = r - (app.scr_y + app.chr_eve_fal_siz);
                        app.gchr_dam_cnt[num] = 0;
                        if (z != -1)
                        {
                            app.draw_chr_line = r - app.scr_y;
                            if (y > 10)
                            {
                                y -= 7;
                            }
                        }
                        else
                        {
                            app.draw_chr_line = r - app.scr_y;
                            if (y > 10)
                            {
                                y -= 3;
                            }
                        }
                        app.draw_chr_zoom = y;
                        h = 1;
                    }
                }
                if (i != 0)
                {
                    ah = app.gchr_image_num[num];
                    // Column 1 of chr_ptn_idx_tbl gives the value passed as draw_chr_sub's first
                    // argument.
                    @as = chr_ptn_idx_tbl[ah][1];
                    draw_chr_sub(app, @as, b, c, d, -100, 100, f);
                }
                // The draw line is restored to the screen height once the sprite has been handled.
                app.draw_chr_line = app.scr_put_dot_size_y;
            }
            else
            {
                bg = ply_npc_get(app);
                aw = 0;
                // The sub player and the NPC returned by ply_npc_get get aw = -2, which is added
                // to c in the fifth argument of their draw calls.
                if (num == app.ply_sub_num || (bg > 0 && bg == num))
                {
                    aw = -2;
                }
                // Listed character and move types always pass this check. Any other character is
                // drawn only while gchr_dam_cnt is even, so a character taking damage flickers.
                if (app.gchr_char_type[num] == 1 || app.gchr_move_type[num] == 9 || app.gchr_char_type[num] == 3 || app.gchr_char_type[num] == 8 || app.gchr_char_type[num] == 10 || (app.gchr_dam_cnt[num] & 0x0001) == 0)
                {
                    // With scr_flg[KEY_DIR_23] set, a party slot follows a separate route. Only
                    // plyIdx is drawn, using image 158 with pattern row KEY_DIR_11 and offset by
                    // -KEY_DIR_18 on both axes. h = 0 then stops the normal sprite, and w = 1
                    // skips the pattern setup below.
                    if (num < 2 && app.scr_flg[KEY_DIR_23] != 0)
                    {
                        if (num == app.plyIdx || (app.scr_hensu[3700] & 0x0002) == 0)
                        {
                            if (num == app.plyIdx)
                            {
                                by = 158;
                                d = chr_ptn_tbl[KEY_DIR_11][e * 4 + (app.gchr_ptn_cnt[num] / 2) / 3];
                                ch = chr_ptn_idx_tbl[by][1];
                                draw_chr_sub(app, ch, b - KEY_DIR_18, c - KEY_DIR_18, d, c + aw, 100, f);
                            }
                            h = 0;
                            // Bit 1 of a marks a pending damage value for any character other than
                            // the one in scr_hensu[11]. Bit 2 marks a pending change, and bit 4
                            // marks a party slot.
                            if (app.gchr_dmg[num] >= 0 && app.scr_hensu[11] != num)
                            {
                                a |= 1;
                            }
                            if (app.gchr_change[num] >= 0)
                            {
                                a |= 2;
                            }
                            if (g != -1)
                            {
                                a |= 4;
                            }
                            w = 1;
                        }
                    }
                    if (w == 0)
                    {
                        // In the same mode, the partner NPC is hidden while ply_npc_act_chk
                        // reports it acting.
                        if (app.scr_flg[KEY_DIR_23] != 0 && bg > 0 && bg == num && ply_npc_act_chk(app) != 0)
                        {
                            h = 0;
                        }
                        else if (app.gchr_move_type[num] == 0)
                        {
                            // Slot 1 of image_ptn is shared, so it is rewritten on each call to
                            // pick the pattern set for this character. The default is KEY_DIR_18 +
                            // num.
                            app.image_ptn[1] = (short)(KEY_DIR_18 + num);
                            // Slot 1 checks bit 4 of scr_hensu[3700], and every other character
                            // checks bit KEY_DIR_SC_UP.
                            cw = KEY_DIR_SC_UP;
                            if (num == 1)
                            {
                                cw = 4;
                            }
                            if ((app.scr_hensu[3700] & cw) != 0)
                            {
                                app.image_ptn[1] = (short)(KEY_DIR_20 + num);
                                if (num == app.ply_act_num)
                                {
                                    // When the alternate set is active, the acting character
                                    // copies plyIdx's animation counter so that both stay in step.
                                    app.gchr_ptn_cnt[num] = app.gchr_ptn_cnt[app.plyIdx];
                                    h = 1;
                                }
                            }
                            else if ((app.ply_fmov_muki[num] & 4) != 0)
                            {
                                app.image_ptn[1] = (short)(KEY_DIR_22 + num);
                                // When bit 4 of ply_fmov_muki is set, its low two bits give the
                                // facing used with set KEY_DIR_22 + num.
                                e = app.ply_fmov_muki[num] & 3;
                            }
                            if (num == app.chr_eve_num || num == app.chr_eve_num_sub)
                            {
                                // This repeats the event zoom handling above, except that party
                                // slots read and store their own draw_chr_zoom_fall entry. Slots 0
                                // and 1 shrink by 7 per frame and the rest by 3.
                                if (r != 0)
                                {
                                    cx = app.draw_chr_zoom;
                                    if (num < 2)
                                    {
                                        cx = app.draw_chr_zoom_fall[num];
                                    }
                                    if (num == app.chr_eve_num_sub)
                                    {
                                        app.draw_chr_zoom_idx_sub = num;
                                    }
                                    else
                                    {
                                        app.draw_chr_zoom_idx = num;
                                    }
                                    app.gchr_dam_cnt[num] = 0;
                                    if (num < 2)
                                    {
                                        app.draw_chr_line = r - app.scr_y;
                                        if (cx > 10)
                                        {
                                            cx -= 7;
                                        }
                                    }
                                    else
                                    {
                                        app.draw_chr_line = r - app.scr_y;
                                        if (cx > 10)
                                        {
                                            cx -= 3;
                                        }
                                    }
                                    if (num < 2)
                                    {
                                        app.draw_chr_zoom_fall[num] = cx;
                                    }
                                    else
                                    {
                                        app.draw_chr_zoom = cx;
                                    }
                                    h = 1;
                                }
                            }
                        }
                    }
                    if (h > 0)
                    {
                        cy = 0;
                        if (i != 0)
                        {
                            @do = app.gchr_image_num[num];
                            d = app.image_ptn[@do];
                            // A non-party NPC with gchr_spc 9 and an image below 113 switches to
                            // pattern row 1 while ply_npc_chk is nonzero and bit 4 of ply_npc_muki
                            // is set.
                            if (num >= 2 && @do < 113 && app.gchr_spc[num] == 9 && ply_npc_chk(app) != 0 && (app.ply_npc_muki & 4) != 0)
                            {
                                d = 1;
                            }
                            if (cy != 0 && chk_ply_spc(app, app.plyIdx, 4) != 0)
                            {
                                app.gchr_ptn_cnt[num] = 0;
                                e = 3;
                            }
                            if (num < 2)
                            {
                                // suberi_key takes precedence over chr_ptn_lock. A lock value of
                                // -1 alone changes nothing.
                                if (app.chr_ptn_lock[num] != 0 || app.suberi_key[num] != 0)
                                {
                                    if (app.chr_ptn_lock[num] != -1 || app.suberi_key[num] != 0)
                                    {
                                        if (app.suberi_key[num] != 0)
                                        {
                                            dy = (int)app.suberi_key[num];
                                        }
                                        else
                                        {
                                            dy = (int)app.chr_ptn_lock[num];
                                        }
                                        dx = key_vect_get(dy);
                                        // key_vect_get returns -1 when there is no direction, and
                                        // the current facing is then kept.
                                        if (dx != -1)
                                        {
                                            if ((app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0)
                                            {
                                                dx &= 3;
                                            }
                                            else if ((dx & 4) != 0)
                                            {
                                                app.image_ptn[1] = (short)(KEY_DIR_22 + num);
                                                dx &= 3;
                                            }
                                            else
                                            {
                                                app.image_ptn[1] = (short)(KEY_DIR_18 + num);
                                            }
                                            // The pattern is read again because image_ptn[1] may
                                            // have just changed. The new facing is written back to
                                            // gchr_muki so that it persists.
                                            d = app.image_ptn[app.gchr_image_num[num]];
                                            e = dx & KEY_DIR_1;
                                            app.gchr_muki[num] = (sbyte)e;
                                        }
                                    }
                                }
                            }
                            if ((d & 0x8000) == 0)
                            {
                                d = chr_ptn_tbl[d & 0x7fff][e * 4 + (app.gchr_ptn_cnt[num] / 2) / 3];
                            }
                            else
                            {
                                d &= 0x7fff;
                            }
                            ev = 100;
                            if (l != 0)
                            {
                                ev = KEY_DIR_ANA_ALL;
                            }
                            // While gchr_mtk_cnt is positive, alpha drops to 75 percent on frames
                            // where bit 1 of sysTim is set, which is two frames out of every four.
                            // For example, 100 becomes 75.
                            if (app.gchr_mtk_cnt[num] > 0 && (((app.sysTim >> 1) & 0x0001) != 0))
                            {
                                ev = (ev * 75) / 100;
                            }
                            ed = 1;
                            if (cy != 0 && chk_ply_spc(app, app.plyIdx, 4) > 0 && chk_ply_spc(app, app.plyIdx, 4) < 10 && (((app.sysTim >> 1) & 0x0001) != 0))
                            {
                                c++;
                            }
                            if (ed != 0)
                            {
                                if (ed == 2)
                                {
                                    draw_chr_sub(app, -1, b, c, d, c + aw, 100, f);
                                }
                                else
                                {
                                    ex = -1;
                                    // Only plyIdx can use a pattern controller.
                                    // gchr_ptn_ctrl_idx_get returns -1 when there is none, and the
                                    // normal sprite is drawn instead.
                                    if (num == app.plyIdx)
                                    {
                                        ex = gchr_ptn_ctrl_idx_get(app, num);
                                    }
                                    if (ex != -1)
                                    {
                                        gchr_ptn_ctrl_draw(app, ex, b + KEY_DIR_18, c + 63, c + aw, 100, f);
                                    }
                                    else
                                    {
                                        ey = chr_ptn_idx_tbl[app.gchr_image_num[num]][1];
                                        // With the KEY_DIR_18 bit of gchr_flg2 set, the
                                        // character's own gchr_alpha replaces the computed alpha
                                        // ev.
                                        if ((app.gchr_flg2[num] & KEY_DIR_18) != 0)
                                        {
                                            draw_chr_sub(app, ey, b, c, d, c + aw, app.gchr_alpha[num], f);
                                        }
                                        else if (x != 0)
                                        {
                                            gchr_up_disp(app, ey, b, c, d, c + aw, ev, f);
                                        }
                                        else
                                        {
                                            draw_chr_sub(app, ey, b, c, d, c + aw, ev, f);
                                        }
                                    }
                                }
                            }
                            if (app.gchr_dmg[num] >= 0 && app.scr_hensu[11] != num)
                            {
                                a |= 1;
                            }
                            if (app.gchr_change[num] >= 0)
                            {
                                a |= 2;
                            }
                            if (g != -1)
                            {
                                a |= 4;
                            }
                        }
                    }
                    // The draw line is restored to the screen height, as in the other branch.
                    app.draw_chr_line = app.scr_put_dot_size_y;
                }
            }
        }
        app.chr_disp_off_y = app.chr_disp_off_x = 0;
    }
    /// <summary>
    /// Resets ply_plt_cnt to 0.
    /// </summary>
    private void ply_efe_draw_clr(GameLib app)
    {
        app.ply_plt_cnt = 0;
    }
}
