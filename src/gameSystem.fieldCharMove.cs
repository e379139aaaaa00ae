public partial class gameSystem
{
    /**
     * キャラ着地判定チェック関数(飛行船着地チェック)
     * return: 1=着地可能
     */
    int airship_oriru_chk(GameLib app, int mode)
    {
        // Holds the landing state: 0 means the base tile is in no listed range, 1 means the base
        // tile matched, and 2 means the extra layer also passed. Only state 2 makes the function
        // return 1.
        int airship_oriru_sta = 0; // 着地判定状態
        // マップデータ着地条件指定:配列は順に判定種別, 下限値, 上限値
        int[][] fly_oriru_tbl = {
			new int[] { 0, 22, 47 },
			new int[] { 0, 49, 49 },
			new int[] { 0, 51, 52 },
			new int[] { 0, 54, 54 },
		};

        short px, py; //主人公の絶対位置
        int map_flg, ret_far_get_num;

        // 押下判定初期化
        int keyon = 0;

        // The KEY_DIR_23 flag is saved and set to zero so that land_hit_chk runs with it cleared.
        // It is restored right after that call, before any early return, so every exit leaves the
        // flag as it was found.
        sbyte keyon_get_bkup = app.scr_flg[KEY_DIR_23];
        app.scr_flg[KEY_DIR_23] = 0;

        // By default the test uses the character's top-left absolute position. Other modes keep
        // this raw position.
        px = app.gchr_x[app.plyIdx];
        py = app.gchr_y[app.plyIdx];
        // Mode 2 moves the test point to the character's centre and snaps it down to the cell
        // grid. For example, with a cell size of 16, x = 37 and width 16: (37 + 8) / 16 = 2, and 2
        // * 16 = 32.
        if (mode == 2)
        {
            // 中心キーが押された時はチップの中心から計算する
            px = (short)(((app.gchr_x[app.plyIdx] + (app.gchr_atr_size_x[app.plyIdx] / 2)) / USER_KEY_BUTTON_MAX) * USER_KEY_BUTTON_MAX);
            py = (short)(((app.gchr_y[app.plyIdx] + (app.gchr_atr_size_y[app.plyIdx] / 2)) / USER_KEY_BUTTON_MAX) * USER_KEY_BUTTON_MAX);
        }

        // チップ移動中の場合は着地不可 
        ret_far_get_num = land_hit_chk(app, app.plyIdx, px, py);
        app.scr_flg[KEY_DIR_23] = keyon_get_bkup;
        // The three rejection checks run in order and each returns 0 at once. The next check is
        // reached only when land_hit_chk returned nonzero.
        if (ret_far_get_num == 0)
        {
            return 0;
        }

        // 通常の起降禁止エリア通過判定 
        if (chr_hit_chk2(app, app.plyIdx, px, py) != -1)
        {
            // A nonzero hit from chr_hit_chk2, meaning any result other than -1, blocks landing.
            return 0;
        }

        // 会話施設起動処理判定 
        if (talk_chk(app, app.plyIdx, px, py, app.gchr_move_muki[app.plyIdx], 0) != -1)
        {
            // talk_chk is called with the current move direction and last argument 0. Any found
            // index, meaning any result other than -1, blocks landing.
            return 0;
        }

        int i;
        // These are the cell indices of the test point. The map arrays are indexed as [x][y].
        int px2 = px / USER_KEY_BUTTON_MAX; //主人公の絶対位置
        int py2 = py / USER_KEY_BUTTON_MAX;
        // Only the low 16 bits of the map entry are used as the tile value.
        map_flg = app.map_data_put[px2][py2] & 65535;
        // Ranges are inclusive and the first match wins. With this table, tiles 22–47, 49, 51–52
        // and 54 pass. Tiles 48, 50 and 53 fall in the gaps and fail.
        for (i = 0; i < fly_oriru_tbl.GetLength(0); i++)
        {
            // パターン無関係着地可能値指定
            if (fly_oriru_tbl[i][0] == 0)
            {
                if (map_flg >= fly_oriru_tbl[i][1] && map_flg <= fly_oriru_tbl[i][2])
                {
                    airship_oriru_sta = 1;
                    break;
                }
            }
        }
        if (airship_oriru_sta == 1)
        {
            // The second pass tests the extra map layer at the same cell. It runs only when the
            // base tile was accepted.
            map_flg = app.map_ex_data[px2][py2];
            for (i = 0; i < fly_oriru_tbl.GetLength(0); i++)
            {
                // An extra value of -1 passes on the first row. Otherwise a row must have type 1
                // and contain the value. The rows above are all type 0, so with this table only -1
                // passes.
                if (map_flg == -1 || (fly_oriru_tbl[i][0] == 1 &&
                                    map_flg >= fly_oriru_tbl[i][1] &&
                                    map_flg <= fly_oriru_tbl[i][2]))
                {
                    airship_oriru_sta = 2;
                    break;
                }
            }
            if (airship_oriru_sta == 2)
            {
                keyon = 1;
            }
        }
        // The result is 1 only when both layers passed. Every rejection path returns 0.
        return keyon;
    }

    /**
     * キャラ着地判定チェック関数(魔法騎士着地チェック)
     * return: 1=着地可能
     */
    int rikka_oriru_chk(GameLib app, int mode)
    {
        // Unlike the airship check, this state starts at 1 (landing allowed) and the table lists
        // forbidden tiles. Any match drops the state to 0.
        int rikka_oriru_sta = 0; // 着地判定状態
        // マップデータ着地条件指定:配列は順に判定種別, 下限値, 上限値
        int[][] dragon_oriru_tbl = {
			new int[] { 0, 1, 21 },
			new int[] { 0, 48, 48 },
			new int[] { 0, 50, 50 },
			new int[] { 0, 53, 53 },
			new int[] { 0, 55, 59 },
			new int[] { 0, 110, 115 },
			new int[] { 1, 14, 16 },
			new int[] { 1, 24, 24 },
		};

        short px, py; //主人公の絶対位置
        int px2, py2, map_flg, ret_far_get_num;

        // 押下判定初期化
        int keyon = 0;
        // The KEY_DIR_23 flag is saved, cleared and restored around land_hit_chk exactly as in the
        // airship check.
        sbyte keyon_get_bkup = app.scr_flg[KEY_DIR_23];
        app.scr_flg[KEY_DIR_23] = 0;

        px = app.gchr_x[app.plyIdx];
        py = app.gchr_y[app.plyIdx];
        // Mode 2 snaps the character's centre down to the cell grid, the same way as in the
        // airship check.
        if (mode == 2)
        {
            // 中心キーが押された時はチップの中心から計算する 
            px = (short)(((app.gchr_x[app.plyIdx] + (app.gchr_atr_size_x[app.plyIdx] / 2)) / USER_KEY_BUTTON_MAX) * USER_KEY_BUTTON_MAX);
            py = (short)(((app.gchr_y[app.plyIdx] + (app.gchr_atr_size_y[app.plyIdx] / 2)) / USER_KEY_BUTTON_MAX) * USER_KEY_BUTTON_MAX);
        }

        // チップ移動中の場合は着地不可
        ret_far_get_num = land_hit_chk(app, app.plyIdx, px, py);
        // The flag is restored before any of the early returns below.
        app.scr_flg[KEY_DIR_23] = keyon_get_bkup;
        if (ret_far_get_num == 0)
        {
            // Landing is refused while land_hit_chk reports 0.
            return 0;
        }

        // 通常の起降禁止エリア通過判定
        if (chr_hit_chk2(app, app.plyIdx, px, py) != -1)
        {
            // A hit from chr_hit_chk2 blocks landing.
            return 0;
        }

        // 会話施設起動処理判定
        if (talk_chk(app, app.plyIdx, px, py, app.gchr_move_muki[app.plyIdx], 0) != -1)
        {
            // A talk target found in the facing direction blocks landing.
            return 0;
        }

        // These are the cell indices used to read map_data_put as [x][y].
        px2 = px / USER_KEY_BUTTON_MAX; //主人公の絶対位置
        py2 = py / USER_KEY_BUTTON_MAX;
        // Landing is assumed allowed until a forbidden range matches. The forbidden tiles 48, 50
        // and 53 are exactly the tiles the airship table leaves out, alongside the ranges 1–21,
        // 55–59 and 110–115.
        rikka_oriru_sta = 1;
        {
            int i;
            // The low 16 bits give the tile value. Only rows of type 0 are compared here, and
            // ranges are inclusive.
            map_flg = app.map_data_put[px2][py2] & 65535;
            for (i = 0; i < dragon_oriru_tbl.GetLength(0); i++)
            {
                // パターン無関係着地不可値指定
                if (dragon_oriru_tbl[i][0] == 0)
                {
                    if (map_flg >= dragon_oriru_tbl[i][1] && map_flg <= dragon_oriru_tbl[i][2])
                    {
                        rikka_oriru_sta = 0;
                        break;
                    }
                }
            }
        }

        // 自由着地
        if (rikka_oriru_sta == 1)
        {
            // Landing is allowed on any base tile outside the listed ranges. The extra map layer
            // is not consulted here.
            keyon = 1;
        }

        // The function returns 1 when landing is allowed and 0 otherwise.
        return keyon;
    }

    /**
    * 飛行船型ソフトの種類を返す
    */
    int airship_typ_get(GameLib app)
    {
        // The app argument is not read. The result is always 2.
        int ret_kind = 2;
        return ret_kind;
    }

    // 囲いキャラ登録関連
    void kakoi_init(GameLib app)
    {
        // Only the count is reset. Old entries in kakoi_num stay in place but are ignored, because
        // every reader loops only up to kakoi_cnt.
        app.kakoi_cnt = 0;
    }

    void kakoi_req(GameLib app, int num)
    {
        // The character index is appended at the current count. The number of registrations
        // between resets must stay below the length of kakoi_num.
        int kakoi_cnter = app.kakoi_cnt;
        app.kakoi_num[kakoi_cnter] = num;
        app.kakoi_cnt++;
    }

    // キャラが入っている囲いを取得
    int kakoi_hit_chk(GameLib app, int num)
    {
        // This is -1 when the character is in no enclosure. Otherwise it is the index of the first
        // registered enclosure, in registration order, whose rectangle contains the character's
        // top-left point.
        int ret_num = -1;
        int chr_max, chr_num;
        int px = app.gchr_x[num];
        int py = app.gchr_y[num];
        for (chr_max = 0; chr_max < app.kakoi_cnt; chr_max++)
        {
            chr_num = app.kakoi_num[chr_max];
            // The bounds are half-open. An enclosure at x = 32 with width 48 contains x from 32 to
            // 79, and x = 80 is outside.
            if (px >= app.gchr_x[chr_num] &&
                px < app.gchr_x[chr_num] + app.gchr_atr_size_x[chr_num] &&
                py >= app.gchr_y[chr_num] &&
                py < app.gchr_y[chr_num] + app.gchr_atr_size_y[chr_num])
            {
                ret_num = chr_num;
                break;
            }
        }
        return ret_num;
    }

    // 歩きが可能かどうか判定
    int kakoi_wlk_chk(GameLib app, int mx, int my)
    {
        // The result is -1 when the cell lies in no enclosure, 0 when it is inside one, and 1 at
        // the one allowed cell. Only the first enclosure that contains the cell is examined.
        int walk_flg = -1;
        int chr_max, chr_num;
        int px, py, sx, sy;
        for (chr_max = 0; chr_max < app.kakoi_cnt; chr_max++)
        {
            chr_num = app.kakoi_num[chr_max];
            // The enclosure's position and size are converted to cell units by integer division. A
            // size smaller than one cell gives a width of 0, and then no cell matches.
            px = app.gchr_x[chr_num] / USER_KEY_BUTTON_MAX;
            py = app.gchr_y[chr_num] / USER_KEY_BUTTON_MAX;
            sx = app.gchr_atr_size_x[chr_num] / USER_KEY_BUTTON_MAX;
            sy = app.gchr_atr_size_y[chr_num] / USER_KEY_BUTTON_MAX;
            if (mx >= px && mx < px + sx &&
                my >= py && my < py + sy)
            {
                walk_flg = (0);

                // The only walkable cell is one column right and two rows down from the
                // enclosure's top-left cell. For an enclosure at cell (4,6) with size 3x3, only
                // (5,8) returns 1, and the other eight cells return 0.
                if (mx == px + 1 && my == py + 2)
                {
                    walk_flg = (1);
                }
                break;
            }
        }
        return walk_flg;
    }

    // 補正位置計算
    void airship_ori_pos_hosei(GameLib app)
    {
        // 中心位置に起降位置を計算する
        app.air_ship_obj_x = (short)(((app.gchr_x[app.plyIdx] + (app.gchr_atr_size_x[app.plyIdx] / 2)) / USER_KEY_BUTTON_MAX) * USER_KEY_BUTTON_MAX);
        // The landing position is the centre of the player snapped down to the cell grid, using
        // the same formula as mode 2 of the landing checks.
        app.air_ship_obj_y = (short)(((app.gchr_y[app.plyIdx] + (app.gchr_atr_size_y[app.plyIdx] / 2)) / USER_KEY_BUTTON_MAX) * USER_KEY_BUTTON_MAX);
    }

    // 完全に上昇したかどうか判定
    bool airship_top_chk(GameLib app, int num)
    {
        bool ret_num = false;
        // The player and other characters use different tests. The player is tested by the
        // KEY_DIR_23 flag and the airship offset; others are tested by image and height.
        if (num == app.plyIdx)
        {
            // The player has fully risen when the flag equals 2 and the offset has reached
            // KEY_DIR_SHARP.
            if (app.scr_flg[KEY_DIR_23] == 2 && app.air_ship_ofy >= KEY_DIR_SHARP)
            {
                ret_num = true;
            }
        }
        else
        {
            // gchr_z is divided by 4096 before it is compared. A non-player is at the top when it
            // shows image 159 and that scaled height is at least 48, for example a z of 196608 or
            // more.
            if (app.gchr_image_num[num] == 159 && (app.gchr_z[num] / 4096f) >= 48)
            {
                ret_num = true;
            }
        }
        return ret_num;
    }

    // 種別毎サイコロ参照パターン変更
    void sai_change_set(GameLib app, int num)
    {
        // The row is chosen by gchr_spc minus 5, so gchr_spc must be at least 5 and must index an
        // existing row. The column is the image number's offset from 165.
        int sel = app.gchr_spc[num] - 5;
        int ptn = app.gchr_image_num[num] - 165;
        // An image outside the row's range falls back to column 0. For example, image 167 maps to
        // column 2, but image 160 gives -3 and uses column 0.
        if (ptn < 0 || ptn >= saikoro_ptn_chg_tbl[sel].Length)
        {
            ptn = 0;
        }
        app.gchr_image_num[num] = saikoro_ptn_chg_tbl[sel][ptn];
    }

    // モード0と１の特殊配置：ボタンクリック移動中判定
    int touch_mov_cel_chk(GameLib app, int num, int movflg)
    {
        int ret_num = 0;

        // Whenever sys_save[KEY_DIR_14] is nonzero, this check reports no touch move.
        if (app.sys_save[KEY_DIR_14] != 0)
        {
            return 0;
        }

        // All five conditions must hold: the character index is 0 or 1, movflg is not 4, no
        // message wait is active, and both target coordinates are set (not -1).
        if (num < 2 &&
            movflg != 4 &&
            app.scr_msg_wait == 0 &&
            app.ply_next_pos_x != -1 &&
            app.ply_next_pos_y != -1)
        {
            ret_num = 1; // モード0と１の特殊配置：ボタンクリックの移動中なら1
        }
        return ret_num;
    }

    /// <summary>
    /// キャラクタ移動メイン
    /// </summary>
    int gctrl_gchr_move(GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
    {
        int ret_code;

        int worp_x = 0;
        int worp_y = 0;
        // Only the player's position before the move is captured. All movement work is done by
        // gctrl_gchr_move_sub, whose code is returned unchanged.
        if (num == app.plyIdx)
        {
            worp_x = app.gchr_x[num];
            worp_y = app.gchr_y[num];
        }

        ret_code = gctrl_gchr_move_sub(app,num,code,movesize,flg,speed,chrSiz);

        return ret_code;
    }

    /// <summary>
    /// 移動メイン
    /// </summary>
    int gctrl_gchr_move_sub(GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
    {
        short xx, yy, xxw, yyw;
        short old_x, old_y;
        short pshx = 0, pshy = 0, pshdx, pshdy;
        // org_code keeps the requested direction, including the diagonals 4 to 7. code is later
        // collapsed to 0 or 2 for diagonals, and org_code is still needed for the collision test
        // and the slide table.
        sbyte org_code = code;

        int walk_flg;
        int dist;
        int i, j, intrp, nuru_retsu;
        int mv_flag, przChr, przNum, tempSpeed, sub_numb;
        int ret_code;

        mv_flag = 0;

        // Only character 0 copies the shared timer counter.
        if (num == 0)
        {
            // 独立タイマーカウンタ保存
            move_time_cnter_w = move_time_cnter;
        }

        // キャラクタのリズム同期移動
        przChr = 0;
        // The flag bits 8 and 1024 set przChr. This forces the snap to the sub-cell grid in every
        // direction case below.
        if ((app.gchr_flg[num] & (8 | 1024)) != 0)
        {
            przChr = 1;
        }

        if (num < 2)
        {
            // 主人公移動フラグ設定
            player_move_flg = 1;
        }

        tempSpeed = speed;
        sub_numb = 0;

        // A lock wait of -1 means unset. For characters 0 and 1 it is started at 6.
        if (num < 2 && app.chr_ptn_lock_wait[num] == -1)
        {
            app.chr_ptn_lock_wait[num] = (short)6; // パターンタイマー設定
        }

        // 移動状態初期化
        ret_code = 0;
        // A negative code repeats the last stored move. -2 also zeroes movesize and speed, so the
        // character keeps its direction but does not advance.
        if (code < 0)
        {
            if (code == -2)
            {
                movesize = 0;
                speed = 0;
            }
            code = (sbyte)app.gchr_old_move[num]; // 今までの移動状態を取得
            org_code = code;
        }
        app.gchr_spd[num] = (short)speed;
        // The move direction is the code masked with KEY_DIR_1. Facing in gchr_muki is handled
        // separately below.
        app.gchr_move_muki[num] = (sbyte)(code & KEY_DIR_1);
        xx = app.gchr_x[num];
        yy = app.gchr_y[num];

        // During a touch move the start point is snapped down to multiples of KEY_DIR_18, and the
        // step becomes exactly KEY_DIR_18.
        if (touch_mov_cel_chk(app, num, 0) != 0)
        {
            // タッチ移動中の補正 
            movesize = KEY_DIR_18;
            xx = (short)((xx / KEY_DIR_18) * KEY_DIR_18);
            yy = (short)((yy / KEY_DIR_18) * KEY_DIR_18);
            if (app.ply_next_hosei_x <= 0 && app.ply_next_hosei_y > 0)
            {
                // 今から移動するときは補正をしない 
            }
        }
        // i is the map attribute of the cell under the point offset by KEY_DIR_18. It is compared
        // later against the atrWlk thresholds to decide fast-move rechecks and whether a slide is
        // allowed.
        i = map_hit_get(app, num, (short)((xx + KEY_DIR_18) / USER_KEY_BUTTON_MAX), (short)((yy + KEY_DIR_18) / USER_KEY_BUTTON_MAX));
        app.now_worp_hit = 0;
        // now_worp_hit becomes 1 only for the player, and only when gctrl_ex_worp_hit_chk returns
        // 0 at the start position.
        if (num == app.plyIdx && gctrl_ex_worp_hit_chk(app, num, xx, yy) == 0)
        {
            app.now_worp_hit = 1;
        }

        // 滑り先位置初期化
        app.nuru_xw = (short)-1;
        app.nuru_yw = (short)-1;

        przNum = 0;

        // If either speed or movesize is zero, both are zeroed. This leaves speed at 0, so the
        // collision and commit section below is skipped.
        if (speed == 0 || movesize == 0)
        {
            movesize = 0;
            speed = 0;
        }
        else if (sub_numb == 0 && flg != 4 && movesize == speed)
        {
            // sub_numb is still 0 here, so this applies whenever flg is not 4 and the step equals
            // the speed. Both are rounded up to a multiple of the sub-step USER_KEY_BUTTON_MAX /
            // cel_move_cnt. With a sub-step of 4, 6 becomes 8.
            speed =
            movesize = (short)(((movesize + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
        }

        // 移動量をマス単位に合わせる
        if (app.move_masu_flg == 0 && flg != 4 && touch_mov_cel_chk(app, num, 0) == 0)
        {
            // When the speed is not a multiple of the sub-step, movesize is rounded up to one. The
            // speed is then recomputed as movesize divided by the number of frames needed. With a
            // sub-step of 4 and a speed of 3, movesize is 4, the frames are (4+3-1)/3 = 2, and the
            // speed becomes 4/2 = 2.
            if (speed % (USER_KEY_BUTTON_MAX / cel_move_cnt) != 0)
            {
                movesize = (short)(((speed + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                speed = (short)((movesize + speed - 1) / speed);
                speed = (short)(movesize / speed);
            }
            else
            {
                movesize = (short)speed;
            }
        }

        // The final step size is stored before any direction-specific override.
        last_move_size = movesize;

        // 斜め方向チェック
        if ((code & KEY_DIR_2) == 0)
        {
            // For characters 0 and 1 the raw code is saved as their facing. If the player's
            // speed-change value is set and both bits 2 and 128 of scr_hensu[3700] are on, that
            // value replaces both speed and movesize.
            if (num < 2)
            {
                // 主人公向き保存
                app.ply_fmov_muki[num] = code;
                // 主人公スピード再設定タイミングチェック
                if (num == app.ply_sub_num &&
                    app.ply_spd_chg[num] != 0 &&
                    (app.scr_hensu[3700] & 2) != 0 &&
                    (app.scr_hensu[3700] & 128) != 0)
                {
                    speed = movesize = (short)app.ply_spd_chg[num]; // 再設定
                }
            }

            // Codes 0 to 3 move +x, -y, -x and +y. Straight moves use movesize only when
            // route_move is set; otherwise they advance a full cell. Diagonals always use
            // movesize. pshx and pshy accumulate the displacement. When the snap applies, a
            // coordinate moving in the positive direction is rounded up and all others are rounded
            // down.
            switch ((int)code)
            {
                case 0:
                    if (route_move != 0)
                    {
                        xx += movesize;
                        pshx += movesize;
                    }
                    else
                    {
                        xx += USER_KEY_BUTTON_MAX;
                        pshx += USER_KEY_BUTTON_MAX;
                    }
                    if (przChr != 0 || (app.move_masu_flg == 2 && num < 2) || (sub_numb != 0 && num == app.plyIdx))
                    {
                        // マス単位補正
                        xx = (short)(((xx + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                        yy = (short)(((yy / (USER_KEY_BUTTON_MAX / cel_move_cnt))) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                    }
                    break;
                case 1:
                    if (route_move != 0)
                    {
                        yy -= movesize;
                        pshy -= movesize;
                    }
                    else
                    {
                        yy -= USER_KEY_BUTTON_MAX;
                        pshy -= USER_KEY_BUTTON_MAX;
                    }
                    if (przChr != 0 || (app.move_masu_flg == 2 && num < 2) || (sub_numb != 0 && num == app.plyIdx))
                    {
                        // マス単位補正
                        xx = (short)(((xx / (USER_KEY_BUTTON_MAX / cel_move_cnt))) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                        yy = (short)(((yy / (USER_KEY_BUTTON_MAX / cel_move_cnt))) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                    }
                    break;
                case 2:
                    if (route_move != 0)
                    {
                        xx -= movesize;
                        pshx -= movesize;
                    }
                    else
                    {
                        xx -= USER_KEY_BUTTON_MAX;
                        pshx -= USER_KEY_BUTTON_MAX;
                    }
                    if (przChr != 0 || (app.move_masu_flg == 2 && num < 2) || (sub_numb != 0 && num == app.plyIdx))
                    {
                        // マス単位補正
                        xx = (short)(((xx / (USER_KEY_BUTTON_MAX / cel_move_cnt))) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                        yy = (short)(((yy / (USER_KEY_BUTTON_MAX / cel_move_cnt))) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                    }
                    break;
                case 3:
                    if (route_move != 0)
                    {
                        yy += movesize;
                        pshy += movesize;
                    }
                    else
                    {
                        yy += USER_KEY_BUTTON_MAX;
                        pshy += USER_KEY_BUTTON_MAX;
                    }
                    if (przChr != 0 || (app.move_masu_flg == 2 && num < 2) || (sub_numb != 0 && num == app.plyIdx))
                    {
                        // マス単位補正
                        xx = (short)(((xx / (USER_KEY_BUTTON_MAX / cel_move_cnt))) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                        yy = (short)(((yy + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                    }
                    break;
                case 4:
                    xx += movesize;
                    yy -= movesize;
                    pshx += movesize;
                    pshy -= movesize;
                    // Diagonals collapse the working code. Codes 4 and 7 become 0, and codes 5 and
                    // 6 become 2. Later facing and stored moves use these values, while org_code
                    // keeps the diagonal.
                    code = 0;
                    if (przChr != 0 || (app.move_masu_flg == 2 && num < 2) || (sub_numb != 0 && num == app.plyIdx))
                    {
                        // マス単位補正
                        xx = (short)(((xx + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                        yy = (short)(((yy / (USER_KEY_BUTTON_MAX / cel_move_cnt))) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                    }
                    break;
                case 5:
                    xx -= movesize;
                    yy -= movesize;
                    pshx -= movesize;
                    pshy -= movesize;
                    code = 2;
                    if (przChr != 0 || (app.move_masu_flg == 2 && num < 2) || (sub_numb != 0 && num == app.plyIdx))
                    {
                        // マス単位補正
                        xx = (short)(((xx / (USER_KEY_BUTTON_MAX / cel_move_cnt))) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                        yy = (short)(((yy / (USER_KEY_BUTTON_MAX / cel_move_cnt))) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                    }
                    break;
                case 6:
                    xx -= movesize;
                    yy += movesize;
                    pshx -= movesize;
                    pshy += movesize;
                    code = 2;
                    if (przChr != 0 || (app.move_masu_flg == 2 && num < 2) || (sub_numb != 0 && num == app.plyIdx))
                    {
                        // マス単位補正
                        xx = (short)(((xx / (USER_KEY_BUTTON_MAX / cel_move_cnt))) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                        yy = (short)(((yy + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                    }
                    break;
                case 7:
                    xx += movesize;
                    yy += movesize;
                    pshx += movesize;
                    pshy += movesize;

                    if (przChr != 0 || (app.move_masu_flg == 2 && num < 2) || (sub_numb != 0 && num == app.plyIdx))
                    {
                        // マス単位補正
                        xx = (short)(((xx + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                        yy = (short)(((yy + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                    }

                    code = 0;
                    break;
            }
        }

        // For characters 0 and 1 with a speed change, a speed that is not a whole number of
        // sub-steps makes both coordinates round up to the sub-grid.
        if (num < 2 && app.ply_spd_chg[num] != 0 && (speed % (USER_KEY_BUTTON_MAX / cel_move_cnt)) != 0)
        {
            // 中途半端な速度は補正
            xx = (short)(((xx + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
            yy = (short)(((yy + USER_KEY_BUTTON_MAX / cel_move_cnt - 1) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
        }
        // When the step differs from the speed, it is trimmed down to a multiple of the sub-step.
        // With a sub-step of 4, a step of 10 becomes 8.
        if (movesize != speed && (movesize % (USER_KEY_BUTTON_MAX / cel_move_cnt)) != 0)
        {
            movesize = (short)(((movesize / (USER_KEY_BUTTON_MAX / cel_move_cnt))) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
        }

        // マス位置チェック
        walk_flg = 1;
        // A target that is off the sub-grid gets walk_flg 0. The collision test is then skipped
        // and dist is 0, which counts as passable.
        if ((xx % (USER_KEY_BUTTON_MAX / cel_move_cnt)) != 0 || (yy % (USER_KEY_BUTTON_MAX / cel_move_cnt)) != 0)
        {
            walk_flg = 0;
        }

        // Flag bit 128 locks the displayed facing. Without it, facing follows the collapsed code.
        if ((app.gchr_flg[num] & 128) == 0)
        {
            // 左右方向表示変更
            app.gchr_muki[num] = (sbyte)(code & KEY_DIR_1);
        }

        // Collision and commit run only for codes without the KEY_DIR_2 bit and with a nonzero
        // speed. Anything else changes only the direction fields set above.
        if ((code & KEY_DIR_2) == 0 && speed != 0)
        {

            if (walk_flg == 0)
            {
                dist = 0;
            }
            else
            {
                dist = mov_hit_chk(app, num, xx, yy, org_code, 0);
                // On a fast move (speed above one sub-step) over a cell attribute above
                // atrWlk[22], a passable target is rechecked. The recheck uses the current
                // position shifted by the first nuru_chk_tbl entry for the original direction. If
                // that point is blocked, dist becomes 8192 and the move is treated as blocked.
                if (speed > (USER_KEY_BUTTON_MAX / cel_move_cnt) && i > app.atrWlk[22] && dist < app.atrWlk[1])
                {
                    old_x = (short)(((app.gchr_x[num] + nuru_chk_tbl[org_code][0][0]) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                    old_y = (short)(((app.gchr_y[num] + nuru_chk_tbl[org_code][0][1]) / (USER_KEY_BUTTON_MAX / cel_move_cnt)) * (USER_KEY_BUTTON_MAX / cel_move_cnt));
                    dist = mov_hit_chk(app, num, old_x, old_y, org_code, 0);
                    if (dist >= app.atrWlk[1])
                    {
                        dist = 8192;
                    }
                }
            }

            // A blocked result or the 8192 bit first consumes one pending ply_hit_mst for the
            // player. Otherwise it tries a slide, except when sub_numb is 2 for characters 0 and
            // 1.
            if (dist >= app.atrWlk[1] || (dist & 8192) != 0)
            {
                if (num == app.plyIdx && app.ply_hit_mst != 0)
                {
                    app.ply_hit_mst = 0;
                }
                else if (!(sub_numb == 2 && num < 2))
                {
                    if (sub_numb == 0 || num != app.plyIdx)
                    {
                        przNum = chr_nuru_move_chk(app, num, org_code, speed);
                        if (przNum != 0)
                        {
                            // A slide is refused on cell attributes in the range (atrWlk[3],
                            // atrWlk[5]]. There dist becomes 8192 instead.
                            if (!(i > app.atrWlk[3] && i <= app.atrWlk[5]))
                            {
                                // スピードの合わせこみ
                                if ((app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0)
                                {
                                    // When bit KEY_DIR_SC_UP of scr_hensu[3700] is set, the push
                                    // displacement is recomputed from the slide target, measured
                                    // relative to the current position.
                                    pshx = (short)ply_mov_add_get(app, app.nuru_xw - app.gchr_x[num], speed);
                                    pshy = (short)ply_mov_add_get(app, app.nuru_yw - app.gchr_y[num], speed);
                                }
                                xx = app.nuru_xw;
                                yy = app.nuru_yw;

                                if (speed > USER_KEY_BUTTON_MAX / cel_move_cnt && num < 2 && dist >= app.atrWlk[1])
                                {
                                    // 上り・下り描画変更有効判定
                                    sub_numb = 2;
                                }

                                app.move_add_muki = (sbyte)(app.nuru_vec);
                                if ((app.gchr_flg[num] & (8 + 1024 + 128)) == 0)
                                {
                                    // 左右方向表示変更
                                    app.gchr_muki[num] = (sbyte)(app.nuru_vec & 3);
                                }
                                // dist 3 counts as passable, so the character moves to the slide
                                // target. przNum 2 instead forces the 8192 path, which leads to
                                // the player's talk check below.
                                dist = 3; // 位置補正のみで移動可能
                                if (przNum == 2)
                                {
                                    dist = 8192;
                                }
                            }
                            else
                            {
                                dist = 8192;
                            }
                        }
                    }
                }
            }

            // A type-1 character (other than move type 14) cannot enter a cell where the search
            // returns SYS_KEY_BUTTON_ON or finds a character of type 2, 9, 11, 12 or 15. dist is
            // raised to atrWlk[1] to block it.
            if (app.gchr_char_type[num] == 1 && app.gchr_move_type[num] != 14 && (dist & 8192) == 0)
            {
                // 先キャラが引き寄せ状態かチェック
                nuru_retsu = gctrl_chr_idx_search(app, num, xx, yy, 0);
                if (nuru_retsu == SYS_KEY_BUTTON_ON || (nuru_retsu != -1 && (app.gchr_char_type[nuru_retsu] == 2 || app.gchr_char_type[nuru_retsu] == 9 || app.gchr_char_type[nuru_retsu] == 11 || app.gchr_char_type[nuru_retsu] == 12 || app.gchr_char_type[nuru_retsu] == 15)))
                {
                    dist = app.atrWlk[1];
                }
            }

            // This branch is reached unless the 8192 bit is set. It is also reached when flg is 2
            // or the mover itself is of type 2, 9, 11, 12 or 15. Otherwise the blocked branch for
            // living characters runs.
            if ((dist & 8192) == 0 || flg == 2 || app.gchr_char_type[num] == 2 || app.gchr_char_type[num] == 9 || app.gchr_char_type[num] == 11 || app.gchr_char_type[num] == 12 || app.gchr_char_type[num] == 15)
            {
                // The move is committed if it is passable, if flag bit 18 is set, or if flg is 3.
                // If none of these holds, the move type decides the reaction.
                if (dist < app.atrWlk[1] || (app.gchr_flg[num] & (1 << 18)) != 0 || flg == 3)
                {
                    // 進入可能
                    if (app.gchr_move_type[num] == 0 && app.plyIdx == num)
                    {
                        // 戻る場所に補正
                        app.ply_old_x = app.gchr_x[num];
                        app.ply_old_y = app.gchr_y[num];
                        app.ply_now_x = xx;
                        app.ply_now_y = yy;
                        mv_flag = 1;
                    }

                    // Move type 5 checks the floor at the old position before the new target is
                    // stored. It runs mov_flor_think at the target afterwards, so the order of
                    // these calls matters.
                    if (app.gchr_move_type[num] == 5)
                    {
                        mov_flor_hit_chk(app, num, app.gchr_x[num], app.gchr_y[num], 0);
                    }

                    // The move is stored as a target in gchr_object_x and gchr_object_y. gchr_x
                    // and gchr_y are not changed here.
                    app.gchr_old_move[num] = code;
                    app.gchr_object_x[num] = xx;
                    app.gchr_object_y[num] = yy;

                    chr_height_set(app, num);
                    gctrl_gchr_move_add(app, num, sub_numb, -1);

                    if (app.gchr_move_type[num] == 5)
                    {
                        mov_flor_think(app, num, xx, yy);
                    }
                }
                else if (app.gchr_move_type[num] == 10)
                {
                    // 反射
                    code = (sbyte)((app.gchr_move_muki[num] + 2) & 3);
                    xxw = app.gchr_object_x[num];
                    yyw = app.gchr_object_y[num];

                    for (;;)
                    {
                        if (hit_chk(app, xxw, yyw, code, USER_KEY_BUTTON_MAX) >= app.atrWlk[2])
                        {
                            break;
                        }
                        xxw = app.hitX;
                        yyw = app.hitY;
                    }

                    app.gchr_object_x[num] = app.gchr_x[num] = xxw;
                    app.gchr_object_y[num] = app.gchr_y[num] = yyw;
                    app.genCnt = gctrl_chr_idx_search(app, num, xxw, yyw, 1);
                }
                else if (app.gchr_move_type[num] == 11)
                {
                    // ぶつかる
                    app.gchr_move_muki[num] = (sbyte)((app.gchr_move_muki[num] + 2) & 3);
                }
                else if (app.gchr_move_type[num] == KEY_DIR_SC_UP)
                {
                    // 接触で消える
                    app.gchr_flg[num] |= 16;
                    app.map_rewrite_flg = 1;
                }
                else if (app.gchr_move_type[num] == KEY_DIR_SC_DN)
                {
                    // 接触でキャラ消滅
                    app.gchr_atr_type[num] = 2;
                    app.gchr_move_type[num] = 1;
                    app.gchr_hp[num] = 0;
                    app.gchr_flg[num] &= ~(0x2000000 | 128); // 反射中だったら、反射を解除する
                }
                else
                {
                    // The stop counter saturates at 80.
                    if (app.gchr_stp_cnt[num] < 80)
                    {
                        app.gchr_stp_cnt[num]++; // 連続で止まっていた時間
                    }
                    if (num == app.plyIdx)
                    {
                        // 主人公処理
                    }
                    else
                    {
                        // エネミー表示をチェンジする 
                        if ((app.gchr_flg[num] & ((int)1 << 24)) != 0)
                        {
                            // An enemy with bit 24 set gets out_cnt 16, unless it has move type 9
                            // or bit 26. The bits in mask 0x5080040 are then cleared, along with
                            // the knockback accumulator, and its move type goes back to the main
                            // one.
                            if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & ((int)1 << 26)) == 0)
                            {
                                // 本キャラ復帰演出で通常移動するようにする
                                app.gchr_out_cnt[num] = 16;
                            }
                            // 全てのエフェメラ用フラグをおろす
                            app.gchr_flg[num] &= ~0x5080040;
                            app.gchr_dam_acm[num] = 0; // 攻撃による後退一時無効解除
                            app.mst_mov_typ[num] = 0; // 主タイプに戻す
                        }
                    }
                }
            }
            else if (app.gchr_hp[num] > 0)
            {
                // This is the blocked path for living characters. It covers the 8192 bit, and the
                // case where the mover's type and flg did not allow the other branch.
                if (app.gchr_stp_cnt[num] < 80)
                {
                    app.gchr_stp_cnt[num]++; // 連続で止まっていた時間
                }
                if (num == app.plyIdx)
                {
                    // The player's pending movement key is cleared, and a walk that followed a
                    // warp ends when the block came from the 8192 bit.
                    app.movKey = 0;

                    // ワープ処理後移動で会話した時の強制終了
                    if ((dist & 8192) != 0 && app.worpWalk > 0)
                    {
                        app.worpWalk = app.worpWalkOld = 0;
                    }

                    // 主人公処理
                    intrp = (przNum == 2 ? app.nuru_vec : app.gchr_move_muki[num]);

                    j = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], (sbyte)intrp, 1);
                    if (j != -1 && (app.gchr_flg[app.plyIdx] & (64 + 128)) == 0)
                    {
                        if (app.gchr_char_type[j] == 1 && app.gchr_hp[j] > 0)
                        {
                            // Only character 0 nudges a living type-1 character it bumps into. If
                            // that character is stopped, not exiting and not of move type 9, it is
                            // turned one step left or right of the player's facing at random, and
                            // a forced move is requested.
                            if (num == 0)
                            {
                                if ((app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0 ||
                                        !char_atr_chk(app, num, intrp, j))
                                {
                                    if (app.gchr_stp_cnt[j] != 0 &&
                                        app.gchr_out_cnt[j] == 0 &&
                                        app.gchr_move_type[j] != 9)
                                    {
                                        app.gchr_muki[j] = (sbyte)((app.gchr_muki[app.plyIdx] + (((srnd(app) & 1) != 0) ? 1 : -1)) & 3);
                                        app.gchr_flg[j] |= (1 << 10); // 強制移動
                                        app.gchr_stp_cnt[j] = 0; // 表示換え時間クリア
                                    }
                                }
                            }
                        }
                        else if (num == 0 && app.ply_efe_num < 0 && (app.scr_hensu[3700] & KEY_DIR_SC_UP) == 0 && app.gchr_move_muki[num] < 4 && app.gchr_char_type[j] == 4 && app.gchr_muki[j] != 0)
                        {
                            if (app.pshChr == -1 || app.pshChr == j)
                            {
                                // 押す判定
                                if (speed > USER_KEY_BUTTON_MAX / cel_move_cnt)
                                {
                                    speed = USER_KEY_BUTTON_MAX / cel_move_cnt;
                                }

                                xx = muki_pos_get(app, 0, app.gchr_x[j], code, speed);
                                yy = muki_pos_get(app, 1, app.gchr_y[j], code, speed);
                                dist = mov_hit_chk(app, j, xx, yy, code, 0);
                                // If the pushed character's next position is blocked, or psh_chk
                                // refuses, any active push state is reset to -1.
                                if (dist >= app.atrWlk[1] || (dist & 8192) != 0 || !psh_chk(app, j))
                                {
                                    if (app.pshChr >= 0)
                                    {
                                        app.pshChr = app.pshCnt = -1;
                                    }
                                }
                                else
                                {
                                    pshdx = muki_pos_get(app, 0, app.gchr_x[j], code, USER_KEY_BUTTON_MAX);
                                    pshdy = muki_pos_get(app, 1, app.gchr_y[j], code, USER_KEY_BUTTON_MAX);
                                    pshx = muki_pos_get(app, 0, app.gchr_x[num], code, USER_KEY_BUTTON_MAX);
                                    pshy = muki_pos_get(app, 1, app.gchr_y[num], code, USER_KEY_BUTTON_MAX);
                                    xxw = muki_pos_get(app, 0, app.gchr_x[num], code, speed);
                                    yyw = muki_pos_get(app, 1, app.gchr_y[num], code, speed);

                                    // Codes 0 and 2 move along x, so the y values of both
                                    // characters and both full-cell targets are aligned to the y
                                    // computed for the pushed character. Codes 1 and 3 align the x
                                    // values the same way.
                                    if ((code & 1) == 0)
                                    {
                                        // 縦方向
                                        yyw = yy;
                                        pshdy = yy;
                                        pshy = yy;
                                    }
                                    else
                                    {
                                        // 横方向
                                        xxw = xx;
                                        pshdx = xx;
                                        pshx = xx;
                                    }

                                    ply_trace(app);

                                    // The push sound plays only when a push starts, that is while
                                    // pshChr is still -1.
                                    if (app.pshChr == -1)
                                    {
                                        snd_req_sub(app, KEY_DIR_4, 1); // 音再生呼び出し
                                    }
                                    app.player_walk_end_flg |= 2; // 押す判定フラグ

                                    // 主人公情報保存
                                    app.gchr_old_move[num] = code;
                                    app.gchr_object_x[num] = pshx;
                                    app.gchr_object_y[num] = pshy;
                                    // With either save flag set, both characters are moved at
                                    // once. The player's fixed-point position is set to the same
                                    // value shifted left by 16.
                                    if (app.sys_save[KEY_DIR_14] >= 1 || app.sys_save[KEY_DIR_17] != 0)
                                    {
                                        app.gchr_x[num] = xxw;
                                        app.gchr_y[num] = yyw; // ゲーム画面中の脱落防止用

                                        app.ply_fmov_x[num] = (int)xxw << 16;
                                        app.ply_fmov_y[num] = (int)yyw << 16;
                                    }
                                    app.gchr_think_cnt[num] = 1; // 即実行
                                    app.gchr_spd[num] = (short)speed;

                                    app.pshChr = j;

                                    // 押されているキャラ情報保存
                                    app.gchr_old_move[app.pshChr] = code;
                                    app.gchr_object_x[app.pshChr] = pshdx;
                                    app.gchr_object_y[app.pshChr] = pshdy;
                                    if (app.sys_save[KEY_DIR_14] >= 1 || app.sys_save[KEY_DIR_17] != 0)
                                    {
                                        app.gchr_x[app.pshChr] = xx;
                                        app.gchr_y[app.pshChr] = yy; // ゲーム画面中の脱落防止用
                                    }
                                    app.gchr_think_cnt[app.pshChr] = 1; // 即実行
                                    app.gchr_spd[app.pshChr] = (short)speed;

                                    chr_height_set(app, num);
                                    chr_height_set(app, app.pshChr);

                                    // The push timer starts as the number of steps of this speed
                                    // in one cell, and is never below 1. With a cell of 16 and a
                                    // speed of 4 it is 4. With a speed of 0 it becomes 1.
                                    if (app.pshCnt < 0)
                                    {
                                        // 押すタイマー初期化
                                        if (speed > 0)
                                        {
                                            app.pshCnt = USER_KEY_BUTTON_MAX / speed;
                                        }
                                        if (app.pshCnt < 1)
                                        {
                                            app.pshCnt = 1;
                                        }
                                    }
                                    if (app.sys_save[KEY_DIR_14] >= 1 || app.sys_save[KEY_DIR_17] != 0)
                                    {
                                        fairy_move_chk(app, app.gchr_spd[app.plyIdx], speed);
                                    }
                                }
                            }
                            else if (app.pshChr >= 0)
                            {
                                app.pshChr = app.pshCnt = -1;
                            }
                        }
                    }
                }
                else if ((app.gchr_flg[num] & (1 << 24)) != 0)
                {
                    // エネミー表示をチェンジする
                    if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & (1 << 26)) == 0)
                    {
                        // 本キャラ復帰演出で通常移動するようにする
                        app.gchr_out_cnt[num] = 16;
                    }
                    // 全てのエフェメラ用フラグをおろす
                    app.gchr_flg[num] &= ~0x5080040;
                    app.mst_mov_typ[num] = 0; // 主タイプに戻す
                }
                else if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= KEY_DIR_SC_DN)
                {
                    // 接触による処理
                    app.worp_on_flg = 1;
                    app.genCnt = gctrl_chr_idx_search(app, num, xx, yy, 1);
                    if (app.genCnt != -1)
                    {
                        if (app.gchr_char_type[app.genCnt] == 4)
                        {
                            app.gchr_move_type[num] = 1;
                            app.gchr_hp[num] = 0;
                            app.gchr_flg[num] &= ~(0x2000000 | 128); // 反射中だったら、反射を解除する
                        }

                        if (app.gchr_hp[app.genCnt] > 0)
                        {
                            app.scr_hensu[11] = (short)app.genCnt;
                            Scr_event_go_chk(app, (short)num);
                        }
                    }

                    if (app.gchr_move_type[num] == KEY_DIR_SC_DN)
                    {
                        app.gchr_move_type[num] = 1;
                        app.gchr_hp[num] = 0;
                        app.gchr_flg[num] &= ~(0x2000000 | 128); // 反射中だったら、反射を解除する
                    }
                }
            }
        }

        // ply_trace runs here only when the player committed a move-type-0 step in this call.
        if (mv_flag != 0)
        {
            ply_trace(app);
        }

        // ret_code is set to 0 at the start and is returned as 0 on every path shown.
        return ret_code;
    }
}
