public partial class gameSystem
{
    /// <summary>
    /// Fires a burst of projectiles around the character's centre while bit KEY_DIR_2 of gchr_flg
    /// is clear, then calls bomb_mag_reset. The burst happens only when bit 0x10000 of gchr_flg is
    /// clear and ply_act_num is -1. Each mag_bom_tbl row supplies an x and y offset from the
    /// centre, a value passed through to time_tama_make, an angle in column 3 and a speed in column
    /// 4.
    /// </summary>
    private void bomb_chr_think(gameSystem.GameLib app, int num)
    {
        if ((app.gchr_flg[num] & KEY_DIR_2) == 0) {
            int plyChr = -1;
            int plyTama = 0;
            // Only this branch sets plyChr, so the burst needs both conditions; plyTama then adds
            // 0x40 to the flag word passed to time_tama_make.
            if ((app.gchr_flg[num] & 0x10000) == 0 && app.ply_act_num == -1) {
                plyChr = app.plyIdx;
                plyTama = 0x40;
            }
            if (plyChr != -1) {
                int i = 0;
                int f;
                int v;
                int a;
                int b;
                int tama;
                // a stays 0, so only the first table of mag_bom_tbl is walked, row by row, until a
                // row whose first column is -1.
                for (a = 0, f = 0; this.mag_bom_tbl[a][f][0] != -1; f++) {
                    b = app.gchr_x[num] + (app.gchr_atr_size_x[num] / 2) + this.mag_bom_tbl[a][f][0];
                    v = app.gchr_y[num] + (app.gchr_atr_size_y[num] / 2) + this.mag_bom_tbl[a][f][1];
                    tama = this.time_tama_make(app, (short)b, (short)v, 0x80, 0x80, app.gchr_str[num],
                        this.mag_bom_tbl[a][f][2], plyTama | 0x50608);
                    // time_tama_make returns -1 when it makes no projectile; that row is skipped
                    // and the rest of the loop still runs.
                    if (tama != -1) {
                        app.tama_efe[tama] = 11;
                        app.tama_img[tama] = KEY_DIR_19;
                        app.tama_img_pat[tama] = 0x18B;
                        app.tama_ofs_chr[tama] = -1;
                        // Rows after the first get a wait of 4, while the first row keeps whatever
                        // wait time_tama_make set.
                        if (f != 0) {
                            app.tama_wait[tama] = 4;
                        }
                        app.tama_deg[tama] = this.mag_bom_tbl[a][f][3];
                        int spd = this.mag_bom_tbl[a][f][4];
                        // A table speed of 0 becomes 1, and any other speed is scaled, so a table
                        // speed of 3 becomes 3 * KEY_DIR_18.
                        if (spd == 0) {
                            spd = 1;
                        } else {
                            spd *= KEY_DIR_18;
                        }
                        app.tama_spd[tama] = spd;
                        // tama_spd_set receives the angle and speed only after both are stored on
                        // the projectile.
                        this.tama_spd_set(app, tama, app.tama_deg[tama], app.tama_spd[tama]);
                        // i makes the sound and the effect fire once per burst, on the first
                        // projectile actually created rather than on the first table row.
                        if (i == 0) {
                            this.snd_req_sub(app, KEY_DIR_3, 1);
                            this.efe_set(app, 7, 10, 0, 0, 0);
                            i = 1;
                        }
                    }
                }
                // Runs whenever the burst was attempted, even if every time_tama_make call
                // returned -1.
                this.bomb_mag_reset(app, num);
            }
        }
    }

    /// <summary>
    /// Counts gchr_think_cnt down by one per call while it is positive and clears bit 0x20 each
    /// time. Below 6, even counts set KEY_DIR_18, which this method never clears. At zero it sets
    /// KEY_DIR_2, and the first test then makes later calls do nothing. Starting from 8, the counts
    /// go 7 to 0, and KEY_DIR_18 is set at 4, 2 and 0.
    /// </summary>
    private void tbox_tmp_think(gameSystem.GameLib app, int num)
    {
        if ((app.gchr_flg[num] & KEY_DIR_2) == 0) {
            if (app.gchr_think_cnt[num] > 0) {
                app.gchr_think_cnt[num]--;
                app.gchr_flg[num] &= ~0x20;
                if (app.gchr_think_cnt[num] < 6) {
                    if ((app.gchr_think_cnt[num] & 1) == 0) {
                        app.gchr_flg[num] |= KEY_DIR_18;
                    }
                }
                if (app.gchr_think_cnt[num] == 0) {
                    app.gchr_flg[num] |= KEY_DIR_2;
                }
            }
        }
    }

    /// <summary>
    /// Pixel coordinates become cell indexes by dividing by 0x40 and go straight into map_data with
    /// no range check, so callers must pass points inside the map. The result is false when the low
    /// 12 bits of the tile fall in atrWlk[KEY_DIR_7]..atrWlk[3] inclusive, and true otherwise.
    /// </summary>
    private bool nul_floor_chk(gameSystem.GameLib app, int x, int y)
    {
        int cx;
        int cy;
        int data;
        cx = x / 0x40;
        cy = y / 0x40;
        data = app.map_data[cx][cy] & 0xFFF;
        if (data >= app.atrWlk[KEY_DIR_7] && (data <= app.atrWlk[3])) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Searches living move-type-5 characters from the highest index down and returns the first one
    /// whose box holds a probe point. The probe x is the centre plus ofsx. A negative ofsy probes
    /// above the top and sets ey to -1, so the ey limits below always pass. Otherwise the probe
    /// sits one move step (0x40 / cel_move_cnt) above the bottom edge plus ofsy, and ey is the
    /// bottom edge.
    /// </summary>
    private int mov_flo_dis_chk(gameSystem.GameLib app, int num, int ofsx, int ofsy)
    {
        int i;
        int x = app.gchr_x[num] + (app.gchr_atr_size_x[num] / 2) + ofsx;
        int y;
        int ey;
        if (ofsy < 0) {
            y = app.gchr_y[num] + ofsy;
            ey = -1;
        } else {
            y = app.gchr_y[num] + (app.gchr_atr_size_y[num] - (0x40 / cel_move_cnt)) + ofsy;
            ey = app.gchr_y[num] + app.gchr_atr_size_y[num];
        }
        // When nothing matches, the loop leaves i at -1, which is what the final return yields.
        for (i = app.eveChrCnt - 1; i >= 0; i--) {
            if (app.gchr_move_type[i] != 5 || !this.gchr_chk_life(app, i)) {
                continue;
            }
            int w;
            int h;
            // For the player, the probe must lie inside the box. The bottom edge ey may also reach
            // three move steps below the floor's bottom when now_mov_flg is 0, or only one step
            // otherwise.
            if (app.plyIdx == num) {
                w = app.gchr_atr_size_x[i];
                h = app.gchr_atr_size_y[i];
                if (x >= app.gchr_x[i] && x <= app.gchr_x[i] + w && y >= app.gchr_y[i] && y <= app.gchr_y[i] + h) {
                    if (app.now_mov_flg == 0) {
                        if (ey <= app.gchr_y[i] + h + ((0x40 / cel_move_cnt) * 3)) {
                            return i;
                        }
                    } else {
                        if (ey <= app.gchr_y[i] + h + ((0x40 / cel_move_cnt) * 1)) {
                            return i;
                        }
                    }
                }
            } else if (app.lif_thw_flg == 0) {
                w = app.gchr_atr_size_x[i];
                h = app.gchr_atr_size_y[i];
                if (x >= app.gchr_x[i] && x <= app.gchr_x[i] + w) {
                    if (num == app.plyIdx || num == app.ply_sub_num) {
                        // With no offset, the probe is compared with the floor's vertical middle.
                        // In the upper half, one step down must land inside the floor. In the
                        // lower half, one step up must lie between the top and the middle plus two
                        // steps.
                        if (ofsy == 0 && ofsx == 0) {
                            if (y <= app.gchr_y[i] + h / 2) {
                                if (y + 0x40 / cel_move_cnt >= app.gchr_y[i] && y + 0x40 / cel_move_cnt <= app.gchr_y[i] + h) {
                                    return i;
                                }
                            } else {
                                if (y - 0x40 / cel_move_cnt >= app.gchr_y[i] &&
                                    y - 0x40 / cel_move_cnt <= app.gchr_y[i] + h / 2 +
                                    ((0x40 / cel_move_cnt) * 2)) {
                                    return i;
                                }
                            }
                        } else {
                            if (y + 0x40 / cel_move_cnt >= app.gchr_y[i] && y + 0x40 / cel_move_cnt <= app.gchr_y[i] + h) {
                                return i;
                            }
                        }
                    } else {
                        if (y + 0x40 / cel_move_cnt >= app.gchr_y[i] && y + 0x40 / cel_move_cnt <= app.gchr_y[i] + h) {
                            return i;
                        }
                    }
                }
            } else if (app.gchr_char_type[num] == 0) {
                w = app.gchr_atr_size_x[i];
                h = app.gchr_atr_size_y[i];
                if (x > app.gchr_x[i] && x < app.gchr_x[i] + w && y > app.gchr_y[i] && y < app.gchr_y[i] + h) {
                    return i;
                }
            } else {
                return -1;
            }
        }

        return i;

    }

    /// <summary>
    /// Returns 1 when the tile under the centre and the tile at three-quarter height both fall in
    /// atrWlk[KEY_DIR_7]..atrWlk[3] and cobweb_pos_chk finds nothing at the centre cell. Otherwise
    /// it returns 0, and it also returns 0 early when scr_hensu[3] equals KEY_DIR_MENU or
    /// ply_ent_flg is set. For y 0x80 and height 0x40, the centre y 0xA0 and the three-quarter y
    /// 0xB0 both give row 2.
    /// </summary>
    private int map_fal_chk(gameSystem.GameLib app, int num)
    {
        if (app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0) {
            return 0;
        }
        int cx = (app.gchr_x[num] + (app.gchr_atr_size_x[num] / 2)) / 0x40;
        int cy = (app.gchr_y[num] + (app.gchr_atr_size_y[num] / 2)) / 0x40;
        int mt = this.map_hit_get(app, num, cx, cy);
        if (mt >= app.atrWlk[KEY_DIR_7] && mt <= app.atrWlk[3]) {
            int jy = ((app.gchr_y[num] + ((app.gchr_atr_size_y[num] * 3) / 4)) / 0x40);
            int jt = this.map_hit_get(app, num, cx, jy);
            if (jt < app.atrWlk[KEY_DIR_7] || jt > app.atrWlk[3]) {
                return 0;
            }
            // cobweb_pos_chk is given the pixel position of the centre cell's top-left corner, not
            // the character's own position.
            if (this.cobweb_pos_chk(app, cx * 0x40, cy * 0x40) != -1) {
                return 0;
            }
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// mod 0 uses the move direction and samples the cell under the body centre after a step of
    /// spd. It returns spd on tiles above atrWlk[3] and up to atrWlk[5], and spd / 2 elsewhere. Any
    /// other mod uses the facing direction and samples the leading edge, returning how far the
    /// character can go before a blocking cell.
    /// </summary>
    private int mov_srp_chk(gameSystem.GameLib app, int num, int spd, int mod)
    {
        int xp;
        int yp;
        int x;
        int y;
        int data;
        int muki = mod == 0 ? app.gchr_move_muki[num] : app.gchr_muki[num];
        // muki_pos_get2 returns the stepped coordinate, with axis 0 for x and axis 1 for y.
        xp = this.muki_pos_get2(app, 0, app.gchr_x[num], (sbyte)muki, spd);
        yp = this.muki_pos_get2(app, 1, app.gchr_y[num], (sbyte)muki, spd);
        // The probe is nudged by one unit: up for muki 1, 5 and 4, and left for 2, 5 and 6. Muki 4
        // also adds one to x, so its net shift is only upward.
        if (mod == 0) {
            if (muki == 1 || muki == 5 || muki == 4) {
                yp -= 1;
            }
            if (muki == 2 || muki == 5 || muki == 6) {
                xp -= 1;
            }
            if (muki == 4) {
                xp += 1;
            }
            x = xp + (app.gchr_atr_size_x[num] / 2);
            y = yp + (app.gchr_atr_size_y[num] / 2);
        } else {
            // Directions 0 and 2 move along x (mov_flor_think moves 0 right and 2 left), so their
            // probe sits at mid-height; 1 and 3 probe at mid-width. Directions 0 and 3 then shift
            // to the right and bottom edges.
            if ((muki & 1) == 0) {
                yp += app.gchr_atr_size_y[num] / 2;
            } else {
                xp += app.gchr_atr_size_x[num] / 2;
            }
            if (muki == 0) {
                xp += app.gchr_atr_size_x[num] - 1;
            }
            if (muki == 3) {
                yp += app.gchr_atr_size_y[num] - 1;
            }
            x = xp;
            y = yp;
        }
        x /= 0x40;
        y /= 0x40;
        // The mask keeps the low 8 bits and bit 0x2000 of the tile.
        data = app.map_data[x][y] & 0x20FF;
        if (mod == 0) {
            if (data > app.atrWlk[3] && (data <= app.atrWlk[5])) {
                return spd;
            }
        } else {
            // When blocked, spd becomes the distance from the position back to its cell start. For
            // right and down (0 and 3) this is turned into the distance left to the next boundary.
            // For example, x 0x50 moving right gives 0x10, then 0x40 - 0x10 = 0x30. An aligned
            // position stays 0.
            if (data > app.atrWlk[3]) {
                if ((muki & 1) == 0) {
                    spd = (app.gchr_x[num] / 0x40) * 0x40 - app.gchr_x[num];
                } else {
                    spd = (app.gchr_y[num] / 0x40) * 0x40 - app.gchr_y[num];
                }
                if (spd < 0) {
                    spd *= -1;
                }
                if (muki == 0 || muki == 3) {
                    if (spd > 0) {
                        spd = 0x40 - spd;
                    }
                }
            }
            return spd;
        }
        // Reached only in mod 0 when the tile is outside the sliding range.
        return spd / 2;
    }

    /// <summary>
    /// Returns pos - 0x40 in two cases: when cod is 0, the move direction is odd and pos lies right
    /// of gchr_x, or when cod is 1, the direction is even and pos lies below gchr_y. In every other
    /// case it returns 0, not pos. For example, pos 0x100 with x 0xC0 gives 0xC0.
    /// </summary>
    private int bos_correc_pos(gameSystem.GameLib app, int num, int cod, int pos)
    {
        int ret = 0;
        if (cod == 0 && (app.gchr_move_muki[num] & 1) == 1) {
            if (pos - app.gchr_x[num] > 0) {
                ret = pos - 0x40;
            }
        } else if (cod == 1 && (app.gchr_move_muki[num] & 1) == 0) {
            if (pos - app.gchr_y[num] > 0) {
                ret = pos - 0x40;
            }
        }
        return ret;
    }

    /// <summary>
    /// Samples the height map at the four corners of the box at gchr_object_x/y: index 0 top-left,
    /// 1 top-right, 2 bottom-left and 3 bottom-right. Each value is masked with KEY_DIR_1. A corner
    /// outside the map keeps its earlier value, and the whole method does nothing while
    /// SYS_KEY_BUTTON_MOVE_END is set in gchr_flg2.
    /// </summary>
    private void chr_height_set(gameSystem.GameLib app, int num)
    {
        if ((app.gchr_flg2[num] & SYS_KEY_BUTTON_MOVE_END) != 0) {
            return;
        }
        int i;
        int x;
        int y;
        int sx = app.gchr_atr_size_x[num] - 1;
        int sy = app.gchr_atr_size_y[num] - 1;
        for (i = 0; i < 4; i++) {
            x = app.gchr_object_x[num];
            y = app.gchr_object_y[num];
            switch (i) {
                case 1:
                    x += sx;
                    break;
                case 2:
                    y += sy;
                    break;
                case 3:
                    x += sx;
                    y += sy;
                    break;
                default:
                    break;
            }
            int cx = x / 0x40;
            int cy = y / 0x40;
            if (cx >= 0 && cx < app.map_size_x && cy >= 0 && cy < app.map_size_y) {
                app.gchr_height[num][i] = (sbyte)(app.map_dat_height[cx][cy] & KEY_DIR_1);
            }
        }
    }

    /// <summary>
    /// Sums map_flo_max_tbl[map][0..pla-1] when mod is 0, so pla 2 gives row[0] + row[1]. Any other
    /// mod, or a pla of 0 or less, gives 0.
    /// </summary>
    private int get_map_item_num2(gameSystem.GameLib app, int map, int pla, int mod)
    {
        int i;
        int ret = 0;
        for (i = 0; i < pla; i++) {
            if (mod == 0) {
                ret += this.map_flo_max_tbl[map][i];
            }
        }
        return ret;
    }

    /// <summary>
    /// The special-character table in scr_hensu keeps one slot per character. Each slot holds the
    /// number at 3780+idx, x at 3740, y at 3760, image at 3800, direction at 3820, and the used
    /// count is at 3736. Only the numbers and the count are reset, since readers never look past
    /// the count.
    /// </summary>
    private void sp_chr_init(gameSystem.GameLib app)
    {
        int i;
        for (i = 0; i < KEY_DIR_6; i++) {
            app.scr_hensu[3780 + i] = 0;
        }
        app.scr_hensu[3736] = 0;
    }

    /// <summary>
    /// If num already has a slot, the saved position, image and direction are copied into both the
    /// live and object fields. Otherwise a new slot is appended, and a break in the loop leaves i
    /// below cnt, which blocks the append. With cnt 2 and num in slot 1, i stops at 1 and nothing
    /// is appended.
    /// </summary>
    private void sp_chr_req(gameSystem.GameLib app, int num)
    {
        int i;
        int idx = 0;
        int cnt;
        cnt = app.scr_hensu[3736];
        for (i = 0; i < cnt; i++) {
            idx = i;
            if (app.scr_hensu[3780 + idx] == num) {
                app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[3740 + idx];
                app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[3760 + idx];
                app.gchr_image_num[num] = (short)(app.scr_hensu[3800 + idx] & 0xFF);
                app.gchr_move_muki[num] = app.gchr_muki[num] = (sbyte)(app.scr_hensu[3820 + idx] & 0xFF);
                break;
            }
        }
        // Once the count reaches KEY_DIR_6, an unknown character is neither restored nor recorded.
        if (i == cnt && i < KEY_DIR_6) {
            idx = i;
            app.scr_hensu[3780 + idx] = (short)num;
            // A new slot is filled from the object position, while sp_chr_hensu_set later writes
            // the live gchr_x/y.
            app.scr_hensu[3740 + idx] = app.gchr_object_x[num];
            app.scr_hensu[3760 + idx] = app.gchr_object_y[num];
            app.scr_hensu[3800 + idx] = (short)(app.gchr_image_num[num] & 0xFF);
            app.scr_hensu[3820 + idx] = (short)(app.gchr_muki[num] & 0xFF);
            app.scr_hensu[3736]++;
        }
    }

    /// <summary>
    /// Returns the first slot holding num, or -1. Slots holding 0 never match, so num 0 always
    /// gives -1.
    /// </summary>
    private int sp_chr_idx_get(gameSystem.GameLib app, int num)
    {
        int i;
        int ret = -1;
        {
            int max = app.scr_hensu[3736];
            for (i = 0; i < max; i++) {
                int chk = app.scr_hensu[3780 + i];
                if (chk != 0 && chk == num) {
                    ret = i;
                    break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Copies the live position, image and direction into num's slot, and does nothing when num has
    /// no slot.
    /// </summary>
    private void sp_chr_hensu_set(gameSystem.GameLib app, int num)
    {
        int idx = this.sp_chr_idx_get(app, num);
        if (idx >= 0) {
            app.scr_hensu[3740 + idx] = app.gchr_x[num];
            app.scr_hensu[3760 + idx] = app.gchr_y[num];
            app.scr_hensu[3800 + idx] = (short)(app.gchr_image_num[num] & 0xFF);
            app.scr_hensu[3820 + idx] = (short)(app.gchr_muki[num] & 0xFF);
        }
    }

    /// <summary>
    /// Returns 1 at the first difference between saved and live state, and 0 when everything
    /// matches. It checks the moving floors of the map and place in scr_hensu[299] and [300], then
    /// every nonzero special slot.
    /// </summary>
    private int sp_chr_save_chk(gameSystem.GameLib app)
    {
        int i, cnt, plyNum;
        int map;
        int ret = 0;
        int idx = 0;
        map = app.scr_hensu[299];
        plyNum = app.scr_hensu[300];
        cnt = this.map_flo_max_tbl[map][plyNum];
        if (cnt > 0) {
            // Indexes 0 and 1 are skipped, and at most flo_idx_max living floors are compared.
            for (i = 2; i < app.eveChrCnt; i++) {
                if (app.gchr_move_type[i] == 5 && this.gchr_chk_life(app, i)) {
                    if (ret == app.flo_idx_max) {
                        break;
                    }
                    // A floor's record is the three words from 3737+idx, with idx built the same
                    // way mov_flor_init builds it. The third word packs speed in the high byte and
                    // move direction in the low byte, so speed 6 with direction 2 gives 0x0602.
                    idx = app.flo_start_idx + this.flo_thk_tbl[app.gchr_think_val[i]][1];
                    if (app.scr_hensu[3737 + idx] != app.gchr_x[i] ||
                        app.scr_hensu[3738 + idx] != app.gchr_y[i] ||
                        app.scr_hensu[3739 + idx] != (short)((app.gchr_spd[i] << 8) | app.gchr_move_muki[i])) {
                        return 1;
                    }
                    ret++;
                }
            }
        }
        cnt = app.scr_hensu[3736];
        for (i = 0; i < cnt; i++) {
            idx = i;
            int num = app.scr_hensu[3780 + idx];
            // Slots holding 0 are ignored.
            if (num > 0) {
                if (app.scr_hensu[3740 + idx] != app.gchr_x[num] ||
                    app.scr_hensu[3760 + idx] != app.gchr_y[num] ||
                    app.scr_hensu[3800 + idx] != (short)(app.gchr_image_num[num] & 0xFF) ||
                    app.scr_hensu[3820 + idx] != (short)(app.gchr_muki[num] & 0xFF)) {
                    return 1;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Writes the same floor records and special slots that sp_chr_save_chk compares, for the given
    /// map and place. Special characters are written only while bit 1 of gchr_flg is set, whereas
    /// the check compares every nonzero slot.
    /// </summary>
    private void sp_chr_save(gameSystem.GameLib app, int map, int pla)
    {
        int i;
        int cnt;
        int ret = 0;
        int idx = 0;
        cnt = this.map_flo_max_tbl[map][pla];
        if (cnt > 0) {
            for (i = 2; i < app.eveChrCnt; i++) {
                if (app.gchr_move_type[i] == 5 && this.gchr_chk_life(app, i)) {
                    if (ret == app.flo_idx_max) {
                        break;
                    }
                    idx = app.flo_start_idx + this.flo_thk_tbl[app.gchr_think_val[i]][1];
                    app.scr_hensu[3737 + idx] = app.gchr_x[i];
                    app.scr_hensu[3738 + idx] = app.gchr_y[i];
                    app.scr_hensu[3739 + idx] = (short)((app.gchr_spd[i] << 8) | app.gchr_move_muki[i]);
                    ret++;
                }
            }
        }
        cnt = app.scr_hensu[3736];
        for (i = 0; i < cnt; i++) {
            idx = i;
            int num = app.scr_hensu[3780 + idx];
            if (num > 0 && (app.gchr_flg[num] & 1) != 0) {
                app.scr_hensu[3740 + idx] = app.gchr_x[num];
                app.scr_hensu[3760 + idx] = app.gchr_y[num];
                app.scr_hensu[3800 + idx] = (short)(app.gchr_image_num[num] & 0xFF);
                app.scr_hensu[3820 + idx] = (short)(app.gchr_muki[num] & 0xFF);
            }
        }
    }

    /// <summary>
    /// Mode 0 refreshes every nonzero slot from its live character. Any other mode refreshes only
    /// the slot holding num and stops there.
    /// </summary>
    private void chr_lift_save(gameSystem.GameLib app, int map, int pla, int num, int mode)
    {
        int i;
        {
            int cnt = app.scr_hensu[3736];
            for (i = 0; i < cnt; i++) {
                int idx = i;
                int chk = app.scr_hensu[3780 + idx];
                if (mode == 0) {
                    if (chk != 0) {
                        app.scr_hensu[3740 + idx] = app.gchr_x[chk];
                        app.scr_hensu[3760 + idx] = app.gchr_y[chk];
                        app.scr_hensu[3800 + idx] = (short)(app.gchr_image_num[chk] & 0xFF);
                        app.scr_hensu[3820 + idx] = (short)(app.gchr_muki[chk] & 0xFF);
                    }
                } else {
                    if (chk != 0 && chk == num) {
                        app.scr_hensu[3740 + idx] = app.gchr_x[chk];
                        app.scr_hensu[3760 + idx] = app.gchr_y[chk];
                        app.scr_hensu[3800 + idx] = (short)(app.gchr_image_num[chk] & 0xFF);
                        app.scr_hensu[3820 + idx] = (short)(app.gchr_muki[chk] & 0xFF);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false when the box from (x, y) to (x+sizX, y+sizY), ends included, touches another
    /// registered character's saved 0x40 square. It also returns false when the box touches the
    /// player's live box, unless num is the player. True means the box is free. Registered
    /// characters are tested at their saved positions, not their live ones.
    /// </summary>
    private bool lift_suc_chk(gameSystem.GameLib app, int num, int x, int y, int sizX, int sizY)
    {
        int i, cnt, idx, chk;
        int sx = x;
        int ex;
        int sy = y;
        ex = sx + sizX;
        int ey = sy + sizY;
        int gchrSx;
        int gchrSy;
        int gchrEx;
        int gchrEy;
        for (cnt = app.scr_hensu[3736], i = 0; i < cnt; i++) {
            idx = i;
            chk = app.scr_hensu[3780 + idx];
            if (chk != 0 && chk != num) {
                gchrSx = app.scr_hensu[3740 + idx];
                gchrSy = app.scr_hensu[3760 + idx];
                gchrEx = gchrSx + 0x3F;
                gchrEy = gchrSy + 0x3F;
                if (sx <= gchrEx && ex >= gchrSx && sy <= gchrEy && ey >= gchrSy) {
                    return false;
                }
            }
        }
        if (num != app.plyIdx) {
            gchrSx = app.gchr_x[app.plyIdx];
            gchrSy = app.gchr_y[app.plyIdx];
            gchrEx = gchrSx + (app.gchr_atr_size_x[app.plyIdx] - 1);
            gchrEy = gchrSy + (app.gchr_atr_size_y[app.plyIdx] - 1);
            if (sx <= gchrEx && ex >= gchrSx && sy <= gchrEy && ey >= gchrSy) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Empties all KEY_DIR_2 fixed-floor slots by setting them to -1 and zeroes the count.
    /// </summary>
    private void kotei_flo_init(gameSystem.GameLib app)
    {
        int i;
        app.kotei_flo_cnt = 0;
        for (i = 0; i < KEY_DIR_2; i++) {
            app.kotei_flo_num[i] = -1;
        }
    }

    /// <summary>
    /// The scan remembers the first free slot but keeps looking for num. Finding num breaks early,
    /// leaving i below KEY_DIR_2, so a floor is never added twice. A full table leaves idx at -1
    /// and records nothing.
    /// </summary>
    private void kotei_flo_req(gameSystem.GameLib app, int num)
    {
        int i;
        int idx = -1;
        for (i = 0; i < KEY_DIR_2; i++) {
            if (app.kotei_flo_num[i] == -1 && idx == -1) {
                idx = i;
            } else if (app.kotei_flo_num[i] == num) {
                idx = i;
                break;
            }
        }
        if (i == KEY_DIR_2 && idx != -1) {
            app.kotei_flo_num[idx] = (short)num;
            // Position and size are kept in cells. A size of 0x80 becomes 2, and a size under 0x40
            // becomes 0, which kotei_flo_chk can never match.
            app.kotei_flo_x[idx] = (short)(app.gchr_x[num] / 0x40);
            app.kotei_flo_y[idx] = (short)(app.gchr_y[num] / 0x40);
            app.kotei_flo_sx[idx] = (short)(app.gchr_atr_size_x[num] / 0x40);
            app.kotei_flo_sy[idx] = (short)(app.gchr_atr_size_y[num] / 0x40);
            app.kotei_flo_cnt++;
        }
    }

    /// <summary>
    /// Frees num's slot if present, and resets the whole table if the count drops below zero.
    /// </summary>
    private void kotei_flo_free(gameSystem.GameLib app, int num)
    {
        int i;
        int idx = -1;
        for (i = 0; i < KEY_DIR_2; i++) {
            if (app.kotei_flo_num[i] == num) {
                idx = i;
                break;
            }
        }
        if (idx != -1) {
            app.kotei_flo_num[idx] = -1;
            app.kotei_flo_cnt--;
            if (app.kotei_flo_cnt < 0) {
                this.kotei_flo_init(app);
            }
        }
    }

    /// <summary>
    /// mx and my are cell indexes. The method returns 1 when they fall in the half-open rectangle
    /// of any used slot, so x 3 with width 2 covers cells 3 and 4. i counts used slots, so the scan
    /// stops after kotei_flo_cnt of them.
    /// </summary>
    private int kotei_flo_chk(gameSystem.GameLib app, int mx, int my)
    {
        int idx, i;
        int ret = 0;
        for (idx = 0, i = 0; i < app.kotei_flo_cnt && idx < KEY_DIR_2; idx++) {
            if (app.kotei_flo_num[idx] != -1) {
                if (mx >= app.kotei_flo_x[idx] &&
                    mx < app.kotei_flo_x[idx] + app.kotei_flo_sx[idx] &&
                    my >= app.kotei_flo_y[idx] &&
                    my < app.kotei_flo_y[idx] + app.kotei_flo_sy[idx]) {
                    ret = 1;
                    break;
                }
                i++;
            }
        }
        return ret;
    }

    /// <summary>
    /// Builds a key from the low 6 bits of scr_hensu[299] shifted left by 2, ORed with
    /// scr_hensu[300]; values 5 and 1 give 0x15. It then takes the flo_thk_tbl row whose column 0
    /// equals the key and column 1 equals flo_idx_max, so a map's floors claim rows in the order
    /// they are set up. If no row matches, the character is registered as a fixed floor instead.
    /// </summary>
    private void mov_flor_init(gameSystem.GameLib app, int num)
    {
        int i, hitFlg, px, pidx, pdir, savSpd;
        int bnum = 0;
        px = (app.scr_hensu[299] & 0x3F) << 2 | app.scr_hensu[300];
        for (i = 0; this.flo_thk_tbl[i][0] != -1; i++) {
            if (this.flo_thk_tbl[i][0] == px && this.flo_thk_tbl[i][1] == app.flo_idx_max) {
                bnum = 1;
                app.gchr_think_val[num] = (short)i;
                app.gchr_think_cnt[num] = (sbyte)this.flo_thk_tbl[i][5];
                app.gchr_bas_spd[num] = (short)(this.flo_thk_tbl[i][6] * 2);
                app.gchr_flg[num] |= 0x80;
                app.gchr_spd[num] = app.gchr_bas_spd[num];
                // Column 7 names a scr_flg that must be set before the floor moves, with 999
                // meaning none. Until then speed is 0, and mov_flor_flg_chk restores it later.
                if (this.flo_thk_tbl[i][7] != 999 && app.scr_flg[this.flo_thk_tbl[i][7]] == 0) {
                    app.gchr_spd[num] = 0;
                }
                // An even column 2 gives a horizontal floor: direction 2 (left) when column 3
                // exceeds column 4, else 0 (right). An odd value gives 1 (up) or 3 (down) the same
                // way, so the floor starts heading for the column 4 cell, stored in pdir.
                if ((this.flo_thk_tbl[i][2] & 1) == 0) {
                    if (this.flo_thk_tbl[i][3] > this.flo_thk_tbl[i][4]) {
                        hitFlg = 2;
                    } else {
                        hitFlg = 0;
                    }
                } else {
                    if (this.flo_thk_tbl[i][3] > this.flo_thk_tbl[i][4]) {
                        hitFlg = 1;
                    } else {
                        hitFlg = 3;
                    }
                }
                app.gchr_move_muki[num] = (sbyte)hitFlg;
                pdir = this.flo_thk_tbl[i][4] * 0x40;
                pidx = app.flo_start_idx + app.flo_idx_max;
                // If the saved x is -1 or the saved speed byte is 0 or less, the start position is
                // recorded. Otherwise the saved position and direction are restored, and a
                // direction that differs from the default means the floor was returning, so its
                // target becomes column 3.
                savSpd = (app.scr_hensu[3739 + pidx] >> 8) & 0xFF;
                if (app.scr_hensu[3737 + pidx] == -1 || savSpd <= 0) {
                    app.scr_hensu[3737 + pidx] = app.gchr_object_x[num];
                    app.scr_hensu[3738 + pidx] = app.gchr_object_y[num];
                } else {
                    app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[3737 + pidx];
                    app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[3738 + pidx];
                    app.gchr_move_muki[num] = (sbyte)(app.scr_hensu[3739 + pidx] & 0xFF);
                    app.gchr_think_cnt[num] = 0;
                    if (hitFlg != app.gchr_move_muki[num]) {
                        pdir = this.flo_thk_tbl[i][3] * 0x40;
                    }
                }
                // The target goes to gchr_bef_x only when column 2 is exactly 0; any other value
                // uses gchr_bef_y.
                if (this.flo_thk_tbl[i][2] == 0) {
                    app.gchr_bef_x[num] = (short)pdir;
                } else {
                    app.gchr_bef_y[num] = (short)pdir;
                }
                // Advancing flo_idx_max makes the next floor on this map match the next row.
                app.flo_idx_max++;
                break;
            }
        }
        if (bnum == 0) {
            this.kotei_flo_req(app, num);
        }
    }

    /// <summary>
    /// Returns 1 only on the call where a stopped floor's start flag has become nonzero, restoring
    /// its base speed. It returns 0 for floors with no flag and for floors already moving.
    /// </summary>
    private int mov_flor_flg_chk(gameSystem.GameLib app, int num)
    {
        int ret = 0;
        int cnt = app.gchr_think_val[num];
        if (this.flo_thk_tbl[cnt][7] != 999 && app.gchr_spd[num] == 0 &&
            app.scr_flg[this.flo_thk_tbl[cnt][7]] != 0) {
            app.gchr_spd[num] = app.gchr_bas_spd[num];
            ret = 1;
        }
        return ret;
    }

    /// <summary>
    /// The floor's box is a fixed 0x40 square from its position. A rider is any living character
    /// without KEY_DIR_18 whose point at x+KEY_DIR_18 and one move step above y+0x40 lies inside. A
    /// nonzero mode returns 1 at the first rider. Mode 0 carries every rider in the floor's
    /// direction at its speed and returns 0.
    /// </summary>
    private int mov_flor_hit_chk(gameSystem.GameLib app, int num, int x, int y, int mode)
    {
        int i;
        int sx;
        int sy;
        int ex;
        int ey;
        int plyY;
        sbyte muki = app.gchr_move_muki[num];
        sx = app.gchr_x[num] + 0x3F;
        sy = app.gchr_y[num] + 0x3F;
        for (i = app.eveChrCnt - 1; i >= 0; i--) {
            // The floor itself, ply_act_num, other floors, and char 0 during an active ply_efe_num
            // 1 effect are never carried. ply_sub_num is carried only when bit 2 of
            // scr_hensu[3700] is set.
            if (i == num || i == app.ply_act_num ||
                app.gchr_move_type[i] == 5 ||
                (i == app.ply_sub_num && (app.scr_hensu[3700] & 2) == 0) ||
                (i == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0)) {
                continue;
            }
            if (this.gchr_chk_life(app, i) && ((app.gchr_flg[i] & KEY_DIR_18) == 0)) {
                ex = app.gchr_x[i] + KEY_DIR_18;
                ey = app.gchr_y[i] + (0x40 - (0x40 / cel_move_cnt));
                if (ex >= app.gchr_x[num] && ex <= sx && ey >= app.gchr_y[num] && ey <= sy) {
                    if (mode != 0) {
                        return 1;
                    }
                    app.now_mov_flg = 4;
                    app.gchr_flg[i] |= 0x80;
                    if (app.plyIdx == i) {
                        app.flo_ply_sub_flg = 2;
                    }
                    this.gctrl_gchr_move(app, i, muki, app.gchr_spd[num], 4, app.gchr_spd[num], 1);
                    app.gchr_flg[i] &= ~0x80;
                    // When char 0 is carried and ply_status_chk(app, 0) holds, the ply_act_num
                    // character is moved onto it at the same x. Its bottom edge lands at char 0's
                    // y + 8, and for indexes below 2 the ply_fmov values are kept in step, scaled
                    // by 0x10000.
                    if (i == 0 && this.ply_status_chk(app, 0)) {
                        plyY = app.gchr_y[i] - (app.gchr_atr_size_y[app.ply_act_num] - 1) + 8;
                        app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[i];
                        app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)plyY;
                        if (app.ply_act_num < 2) {
                            app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 0x10000;
                            app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 0x10000;
                        }
                    }
                    if (i == app.ply_sub_num) {
                        app.ply_sub_mov_flg = 1;
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// x and y are the floor's new position. Once it reaches or passes the target cell on its axis,
    /// it snaps there and targets the other endpoint, reloading gchr_think_cnt from column 5. The
    /// direction is reversed with (muki+2)&amp;3. With columns 3 and 4 set to 2 and 6, a
    /// right-moving floor snaps at 0x180, then targets 0x80 moving left.
    /// </summary>
    private void mov_flor_think(gameSystem.GameLib app, int num, int x, int y)
    {
        int xy;
        int cnt = app.gchr_think_val[num];
        sbyte muki = app.gchr_move_muki[num];
        if (this.flo_thk_tbl[cnt][2] == 0) {
            xy = app.gchr_bef_x[num];
            if ((muki == 2 && x <= xy) || (muki == 0 && x >= xy)) {
                app.gchr_x[num] = app.gchr_object_x[num] = (short)xy;
                xy /= 0x40;
                xy = xy == this.flo_thk_tbl[cnt][3] ? this.flo_thk_tbl[cnt][4] : this.flo_thk_tbl[cnt][3];
                app.gchr_think_cnt[num] = (sbyte)this.flo_thk_tbl[cnt][5];
                app.gchr_bef_x[num] = (short)(xy * 0x40);
                app.gchr_move_muki[num] = (sbyte)((app.gchr_move_muki[num] + 2) & 3);
            }
        } else {
            xy = app.gchr_bef_y[num];
            if ((muki == 1 && y <= xy) || (muki == 3 && y >= xy)) {
                app.gchr_y[num] = app.gchr_object_y[num] = (short)xy;
                xy /= 0x40;
                xy = xy == this.flo_thk_tbl[cnt][3] ? this.flo_thk_tbl[cnt][4] : this.flo_thk_tbl[cnt][3];
                app.gchr_think_cnt[num] = (sbyte)this.flo_thk_tbl[cnt][5];
                app.gchr_bef_y[num] = (short)(xy * 0x40);
                app.gchr_move_muki[num] = (sbyte)((app.gchr_move_muki[num] + 2) & 3);
            }
        }
    }

    /// <summary>
    /// mod 0 returns 1 when sub_dis_get puts the two centres within KEY_DIR_2, with sizes of 0 or
    /// less treated as 0x40 before halving. Any other mod returns 1 when the inclusive boxes
    /// overlap and idx is alive without KEY_DIR_18.
    /// </summary>
    private int chr_succes_chk(gameSystem.GameLib app, int num, int idx, int mod)
    {
        int len;
        int ox;
        int oy;
        int ex;
        int ey;
        if (mod == 0) {
            int sx = app.gchr_atr_size_x[num] > 0 ? app.gchr_atr_size_x[num] - 1 : 0x40;
            int sy = app.gchr_atr_size_y[num] > 0 ? app.gchr_atr_size_y[num] - 1 : 0x40;
            ox = app.gchr_x[num] + sx / 2;
            oy = app.gchr_y[num] + sy / 2;
            sx = app.gchr_atr_size_x[idx] > 0 ? app.gchr_atr_size_x[idx] - 1 : 0x40;
            sy = app.gchr_atr_size_y[idx] > 0 ? app.gchr_atr_size_y[idx] - 1 : 0x40;
            ex = app.gchr_x[idx] + sx / 2;
            ey = app.gchr_y[idx] + sy / 2;
            len = this.sub_dis_get(app, ox, oy, ex, ey);
            if (len <= KEY_DIR_2) {
                return 1;
            }
        } else {
            ox = app.gchr_x[num] + (app.gchr_atr_size_x[num] - 1);
            oy = app.gchr_y[num] + (app.gchr_atr_size_y[num] - 1);
            if (this.gchr_chk_life(app, idx) && ((app.gchr_flg[idx] & KEY_DIR_18) == 0)) {
                ex = app.gchr_x[idx] + (app.gchr_atr_size_x[idx] - 1);
                ey = app.gchr_y[idx] + (app.gchr_atr_size_y[idx] - 1);
                if (app.gchr_x[num] <= ex && ox >= app.gchr_x[idx] &&
                    app.gchr_y[num] <= ey && oy >= app.gchr_y[idx]) {
                    return 1;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Adds sikake_wit[weight % 10] for each character overlapping the region x 0x1B0–0x240, y
    /// 0x120–0x1B0 by at least KEY_DIR_18 on both axes. Each sikake object then moves one unit per
    /// call toward sikake_pos[i] plus that total, with object 1 moving the opposite way. Once flag
    /// 1650 is set, the last object resting at the midpoint of the two base positions with a total
    /// of KEY_DIR_4 on two calls in a row sets scr_hensu[0] to 3 and latches flag 1657.
    /// </summary>
    private void eve_sikake_ctrl(gameSystem.GameLib app)
    {
        int i;
        int val = 0;
        int cnt = 0;
        for (i = app.eveChrCnt - 1; i >= 0; i--) {
            // Characters of char type 0, those whose weight has a ones digit of 0 or less, and
            // ply_act_num add no weight.
            if (app.gchr_char_type[i] == 0 || app.gchr_weight[i] % 10 <= 0 || i == app.ply_act_num) {
                continue;
            }
            int fat;
            int sx = 0;
            int sy = 0;
            int ex = app.gchr_x[i] + (app.gchr_atr_size_x[i] - 1);
            int ey = app.gchr_y[i] + (app.gchr_atr_size_y[i] - 1);
            // If the right edge is inside the region, the overlap is how far it reaches in;
            // otherwise, if the left edge is inside, it is the distance to the region's far side.
            // For x 0x1A0 and width 0x40, ex is 0x1DF and sx is 0x2F. A character with both edges
            // outside gets 0.
            if (ex > 0x1B0 && ex < 0x240) {
                sx = ex - 0x1B0;
            } else if ((app.gchr_x[i] > 0x1B0) && (app.gchr_x[i] < 0x240)) {
                sx = 0x240 - app.gchr_x[i];
            }
            if (ey > 0x120 && ey < 0x1B0) {
                sy = ey - 0x120;
            } else if (app.gchr_y[i] > 0x120 && app.gchr_y[i] < 0x1B0) {
                sy = 0x1B0 - app.gchr_y[i];
            }
            if (sx >= KEY_DIR_18 && sy >= KEY_DIR_18) {
                fat = app.gchr_weight[i] % 10;
                val += this.sikake_wit[fat];
            }
        }
        for (i = 0; i < app.sikake_idx_max; i++) {
            cnt = app.sikake_num[i];
            if (val > 0) {
                int idx = val;
                if (i == 1) {
                    idx *= -1;
                }
                app.sikake_chk_y[i] = (short)(this.sikake_pos[i] + idx);
            } else {
                app.sikake_chk_y[i] = this.sikake_pos[i];
            }
            // gchr_object_y moves one unit per call, so a change in weight takes several frames to
            // show.
            if (app.gchr_y[cnt] != app.sikake_chk_y[i]) {
                if (app.gchr_y[cnt] < app.sikake_chk_y[i]) {
                    app.gchr_y[cnt] = app.gchr_object_y[cnt]++;
                } else {
                    app.gchr_y[cnt] = app.gchr_object_y[cnt]--;
                }
            }
        }
        // cnt still holds the last object's index from the loop above, and the early return also
        // guards the case where that loop never ran.
        if (app.scr_flg[1657] != 0 || app.sikake_idx_max == 0 || app.scr_flg[1650] == 0) {
            return;
        }
        app.omori_wit = val;
        // omori_wit_old still holds the previous call's total here, since it is only updated after
        // this test and not at all on the success path.
        if (app.scr_flg[1657] == 0 && app.gchr_y[cnt] == (this.sikake_pos[0] + this.sikake_pos[1]) / 2 &&
            app.omori_wit_old == app.omori_wit && app.omori_wit == KEY_DIR_4) {
            if (this.ply_status_chk(app, 2)) {
                this.ply_act_end(app, app.ply_act_num);
            }
            app.scr_hensu[0] = 3;
            app.scr_flg[1657] = 1;
            return;
        }
        app.omori_wit_old = app.omori_wit;
    }
}
