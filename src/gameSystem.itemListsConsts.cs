// *********************************************************************************
//	リスト系
// *********************************************************************************
public partial class gameSystem
{
    /// <summary>
    /// These constants are plain integers, and this class uses several of them as sizes rather than
    /// keys: KEY_DIR_SC_DN is the sound played on a selection change, KEY_DIR_2 is the extra left
    /// margin for draw_type 9, KEY_DIR_14 and KEY_DIR_6 go to setFont, KEY_DIR_5 goes to
    /// draw_kazu_str_sub, and KEY_DIR_SHARP is the title bar height.
    /// </summary>
    public const int KEY_DIR_SC_UP = 12;
    public const int KEY_DIR_SC_DN = 13;
    public const int KEY_DIR_2 = 16;
    public const int KEY_DIR_3 = 17;
    public const int KEY_DIR_5 = 19;
    public const int KEY_DIR_6 = 20;
    public const int KEY_DIR_10 = 24;
    public const int KEY_DIR_14 = 28;
    public const int KEY_DIR_16 = 30;
    public const int KEY_DIR_17 = 31;
    public const int KEY_DIR_22 = 36;
    public const int KEY_DIR_SHARP = 48;
    public const int KEY_DIR_ANA_ALL = 50;
    /// <summary>
    /// This mask is ORed into app.joyTrg to set the select bit when a tap or key confirms the entry
    /// that is already chosen. It is declared long so it combines with the long masks in
    /// key_def_tbl.
    /// </summary>
    public const long _KEY_DIR_SELECT = 0x00000400;

    public int cam_layer;
    int screen_ofx;
    int screen_ofy;
    public float[] layer_zoom;
    /// <summary>
    /// Set to false while a list draws inside its translated camera, and set back to true once the
    /// camera is reset.
    /// </summary>
    bool clip_enable_flg;
    public static byte backKeyOnFlg;

    /// <summary>
    /// The drag_* and dram_roll_* arrays are indexed by drag_id, one slot per list.
    /// drag_key_area_ofy is the offset from the drum top to its first row, drag_btn_height is the
    /// row height, and drag_btn_list_all_num is the item count that indices wrap around.
    /// drag_btn_gyo is the number of rows shown, and drag_btn_select_idx is the highlighted row
    /// inside that window, where -1 highlights every row.
    /// </summary>
    int[] drag_key_area_ofy;
    int[] drag_btn_height;
    int[] drag_btn_list_all_num;
    int[] drag_btn_gyo;
    int[] drag_btn_select_idx;
    short[][] dram_roll_list;
    string[][] dram_roll_str_list;
    short[][] dram_roll_icon_list;
    int[] dram_roll_width;
    int[] dram_roll_height;
    /// <summary>
    /// Nonzero while the drum is moving: only its middle row is drawn, and the background and frame
    /// shrink to the selected row.
    /// </summary>
    sbyte[] dram_roll_move_flg;
    int[][] win_col_tbl;
    /// <summary>
    /// Key masks tested against app.joyTrg in item_list_ctrl, read from index chk_key_str onward.
    /// </summary>
    long[] key_def_tbl;
    /// <summary>
    /// Header strings for list entries of -2 and below: entry -2 reads index 0, and -3 reads index
    /// 1.
    /// </summary>
    string[] zukan_kasira_str;
    string[] title_str_tbl;

    // -------------------------------------------------------------
    // メンバー選択から戻る処理
    // -------------------------------------------------------------
    void menu_team_ret(GameLib app)
    {
        // State 2 of item_dust_flg takes priority. Backing out only lowers it to 0 or 1, depending
        // on backKeyOnFlg, and leaves genFlg unchanged.
        if (app.item_dust_flg == 2)
        {
            if (backKeyOnFlg == 0)
            {
                app.item_dust_flg = 0;
            }
            else
            {
                app.item_dust_flg = 1;
            }
        }
        else if (app.genFlg == 0)
        {
            /*--カーソル対応ポインタ更新--*/
            sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
            // At genFlg 0 the cursor is re-initialised, these assignment fields are zeroed, and
            // kill_menu closes the menu.
            app.selOdr = 0;                                /* 割り当て送り */
            app.selSys = 0;                                /* 割り当て受け */
            app.selGrp = 0;                                /* 割り当て代入フラグ */
            app.selOptSta = 0;
            /*--カーソル対応ポインタ更新ここまで--*/
            kill_menu();
        }
        else
        {
            // Deeper levels step genFlg down by one. Only the step from level 1 to level 0
            // restores the member cursor over have_item_list_max entries.
            if (app.genFlg == 1)
            {
                /* メンバー選択メニューに戻る時はカーソル復活 */
                app.sub_cock_draw_cancel_flg = 0;
                sel_ctrl_init(app, 1, app.selUse, app.have_item_list_max);
            }
            app.genFlg--;
        }
    }
    // -------------------------------------------------------------
    // アイテムリストの描画
    // -------------------------------------------------------------
    void item_list_draw(GameLib app, int x, int y, int wh, int ht, int xwh, int wht, short[] list, string[] draw_str_tbl, ref int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type,
                        int sys_key_st)
    {
        // Draws draw_dip_max cells, x_line to a row, starting at list index draw_idx_sta. xwh and
        // wht are the column and row pitch, and wh and ht are the cell size. Example: with x_line
        // 2, cell i 5 lands in column 1, row 2, so it is drawn at x + xwh, y + 2 * wht.
        int xx, yy, draw_ww, h;
        int i, dy, val, idx_long, col_long, en_flg = 1;
        int c_ofs_x;
        int c_ofs_y;
        int TEX_A;
        string col_str;
        bool save_flg = clip_enable_flg;
        int col_rgb_ue_r = 0, col_rgb_ue_g = 0, col_rgb_ue_b = 0;
        int col_rgb_si_r = 0, col_rgb_si_g = 0, col_rgb_si_b = 0;

        int window_alpha = 0;
        int window_num = 9;
        int window_ptn = 8;

        xx = x;
        yy = y;
        // val keeps the original visible count for the clip height, before draw_dip_max may grow
        // by one row below.
        val = draw_dip_max;
        /*****************************************/
        /* リストボタン処理主体移動              */
        /*****************************************/
        dy = drag_button_draw_ctrl(0, ref x, ref y, ref draw_idx_sta);
        // A nonzero dy means the list is scrolling: x, y and draw_idx_sta may have been moved
        // through ref. One more row of x_line cells is drawn unless the window already reaches the
        // end of the list, and en_flg 0 turns off the highlight.
        if (dy != 0)
        {
            if (draw_idx_sta < list_max - draw_dip_max)
            {
                draw_dip_max += x_line;
            }
            en_flg = 0;
        }
        // draw_type 9 widens the clip region by KEY_DIR_2 pixels on the left: the origin moves
        // left and the width grows by the same amount.
        if (draw_type == 9)
        {
            c_ofs_x = KEY_DIR_2;
        }
        else
        {
            c_ofs_x = 0;
        }
        /* ドラッグボタンカメラ処理 */
        if (app.list_camera_cancel == 0)
        {
            // draw_ww is the column pitch used for the clip width; a zero xwh falls back to the
            // cell width wh.
            draw_ww = xwh;
            if (xwh == 0)
            {
                draw_ww = wh;
            }
            /* カメラトランスレート要求 */
            req_flush(1);
            // The clip spans x_line columns by val / x_line rows, less the gap under the last row
            // (wht - ht), and its centre is half of each size. Example: wht 40, ht 36, val 6 and
            // x_line 2 give a height of 40 * 6 / 2 - 4 = 116.
            g2d_req_init(layer_zoom[cam_layer], (float)(xx - c_ofs_x + screen_ofx), (float)(yy - screen_ofy),
                (float)(draw_ww * x_line + c_ofs_x), (float)(wht * val / x_line - (wht - ht)), (float)((draw_ww * x_line + c_ofs_x) / 2), (float)((wht * val / x_line - (wht - ht)) / 2));
            clip_enable_flg = false;
            // x and y become offsets from the translated origin, so the cell loop draws in camera
            // space.
            x -= (xx - c_ofs_x + screen_ofx);
            y -= (yy + screen_ofy);
        }

        // h walks the list index in step with the cell counter i.
        h = draw_idx_sta;
        i = 0;
        while (i < draw_dip_max)
        {
            xx = x + ((i % x_line) * xwh);
            yy = y + ((i / x_line) * wht);

            window_alpha = 100;

            int window_ofs_x, window_ofs_y;
            int window_grd_sw = 0;
            window_ofs_x = 4;
            window_ofs_y = 1;
            window_num = 8;
            __setColor(app, 0xffffff);
            setShadowColor(app, 0x000000);

            // The current selection gets bit 16384 in its frame style and yellow text, except
            // while dragging or when stop_sel is -2.
            if (h == now_sel && en_flg != 0 && stop_sel != -2)
            {
                window_ofs_x |= 16384;
                __setColor(app, 0xffff00);
            }
            // For draw_type 0 during an assignment (selSys nonzero, selOpt 0), the row that
            // matches a stored value gets frame style 4 / 2 and keeps the selection bit. The
            // record starts at 4001 + 130 * n, where n is scr_hensu[7931 + (selUse / 2) * 4 +
            // selSys - 1]. Example: selUse 3 and selSys 2 read index 7936.
            if (draw_type == 0 && app.selSys != 0 && app.selOpt == 0)
            {


                col_long = 4001 + (app.scr_hensu[7931 + (app.selUse / 2) * 4 + (app.selSys - 1)] * 130);
                if (h == app.scr_hensu[col_long + 109])
                {
                    window_ofs_x = 4 | (window_ofs_x & 16384);
                    window_ofs_y = 2;
                }
            }
            // Cells past list_max are drawn as plain frames of style 4, with no text and no key
            // area.
            if (h >= list_max)
            {
                if (window_grd_sw == 0)
                {
                    window_draw(app, xx, yy, wh, ht, 4, 0, window_alpha);
                }
                else
                {
                    fillRectGradationRGB(xx, yy, wh, ht, (col_rgb_si_b & 0xff) | ((col_rgb_si_g & 0xff) << 8) | ((col_rgb_si_r & 0xff) << 16),
                                       (col_rgb_ue_b & 0xff) | ((col_rgb_ue_g & 0xff) << 8) | ((col_rgb_ue_r & 0xff) << 16),
                                       window_alpha, window_alpha, 0);
                }
            }
            else
            {
                if (window_grd_sw == 0)
                {
                    window_draw(app, xx, yy, wh, ht, window_ofs_x, window_ofs_y, window_alpha);
                }
                else
                {
                    fillRectGradationRGB(xx, yy, wh, ht, (col_rgb_si_b & 0xff) | ((col_rgb_si_g & 0xff) << 8) | ((col_rgb_si_r & 0xff) << 16),
                                       (col_rgb_ue_b & 0xff) | ((col_rgb_ue_g & 0xff) << 8) | ((col_rgb_ue_r & 0xff) << 16),
                                       window_alpha, window_alpha, 0);
                }
                // Key areas are numbered sys_key_st + i, so their ids follow the visible slot, not
                // the list index.
                if (sys_key_st >= 0)
                {
                    sys_key_req(sys_key_st + i, xx, yy, wh, ht, 1, 2);
                }
                // Each entry has three strings in draw_str_tbl, starting at list[h] * 3. The first
                // is drawn on the left and the second lower and to the right.
                if (draw_type == 0)
                {
                    // 左
                    drawString_sub(app, draw_str_tbl[list[h] * 3], xx + 14, yy + 6, window_num);
                    // 右
                    drawString_sub(app, draw_str_tbl[list[h] * 3 + 1], xx + 134, yy + 36, window_num);
                }
                else if (draw_type == 9)
                {
                    // List values code the entry state: a non-negative value shows
                    // draw_str_tbl[h], plus pattern 378 when shop_price_list[h] is nonzero. -1
                    // shows a placeholder, and -2 or below shows a bracketed header. The last two
                    // are placed from x rather than xx, so they sit at the first column, 4 pixels
                    // lower.
                    if (list[h] > -1)
                    {
                        drawString_sub(app, draw_str_tbl[h], xx + 31, yy + 17, window_num);
                        if (app.shop_price_list[h] != 0)
                        {
                            draw_ptn(app, 378, xx, yy);
                        }
                    }
                    else if (list[h] == -1)
                    {
                        drawString_sub(app, "？？？？？？？？？", x + 31, yy + 17 + 4, window_num);
                    }
                    else
                    {
                        col_str = string.Format("【{0}】", zukan_kasira_str[(list[h] * -1) - 2]);
                        drawString_sub(app, col_str, x + 31, yy + 17 + 4, window_num);
                    }
                }
                else if (draw_type == 10)
                {
                    // draw_type 10 passes 9 where the other types pass window_num, which is 8
                    // here.
                    drawString_sub(app, draw_str_tbl[h], xx + 90, yy + 14, 9);
                }
            }
            i++;
            h++;
        }
        /* カメラ戻し */
        if (app.list_camera_cancel == 0)
        {
            /* カメラトランスレート要求 */
            req_flush(1);
            // Resets the camera to the untranslated view at the same zoom and turns clipping back
            // on.
            g2d_req_init(layer_zoom[cam_layer]);
            clip_enable_flg = true;
        }

    }

    // -------------------------------------------------------------
    // アイテムリストコントロール
    // -------------------------------------------------------------
    int item_list_ctrl(GameLib app, int now_sel, int sel_sta, int chk_key_str, int chk_key_max, int sel_mode)
    {
        // Returns the new selection. A tap moves it to sel_sta plus the tapped offset. Tapping the
        // entry already chosen, or any tap when sel_mode is nonzero, also sets the select bit.
        // With no tap, the selection takes app.itemIdx and then the key table is scanned.
        int i, idx;

        /******************/
        /* ドラッグボタン */
        /******************/
        idx = drag_button_ctrl(0, ref app.itemIdxSta, ref app.itemIdx, true, 10);

        // -1 means no drag button was hit this frame.
        if (idx != -1)
        {
            i = sel_sta + idx;
            if (sel_mode == 0)
            {
                if (now_sel != i)
                {
                    // A move to a different entry plays the KEY_DIR_SC_DN sound.
                    snd_req_sub(app, KEY_DIR_SC_DN, 1);
                    now_sel = i;
                }
                else
                {
                    app.joyTrg |= _KEY_DIR_SELECT;
                }
            }
            else
            {
                now_sel = i;
                app.joyTrg |= _KEY_DIR_SELECT;
            }
        }
        else
        {
            if (now_sel != app.itemIdx)
            {
                now_sel = app.itemIdx;
            }
            // Table slots chk_key_str to chk_key_str + chk_key_max - 1 map to list offsets.
            // get_sc_key_idx turns the pressed mask back into a table index, and subtracting
            // chk_key_str gives the offset. The scan stops at once while any key in mask 0x4c9 is
            // held in joyCnt, and stops after the first match.
            for (i = 0; i < chk_key_max; i++)
            {
                if ((app.joyCnt & 0x000004c9L) != 0)
                {
                    break;
                }
                if ((app.joyTrg & key_def_tbl[chk_key_str + i]) != 0)
                {
                    idx = get_sc_key_idx(app.joyTrg & key_def_tbl[chk_key_str + i]) - chk_key_str;
                    if (now_sel != sel_sta + idx)
                    {
                        snd_req_sub(app, KEY_DIR_SC_DN, 1);
                        now_sel = sel_sta + idx;
                    }
                    else
                    {
                        app.joyTrg |= _KEY_DIR_SELECT;
                    }
                    break;
                }
            }
        }
        return now_sel;
    }
    // -------------------------------------------------------------
    // ドラムロールの描画
    // -------------------------------------------------------------
    void dram_roll_item_draw(GameLib app, int drag_id, int x, int y, ref int draw_idx_sta, int stop_sel, int draw_type)
    {
        // Draws drum drag_id at x, y in this order: background, visible rows wrapped around the
        // item count, then fades, frame and selection bar. The font is switched here and set to
        // KEY_DIR_6 at the end.
        setFont(0, KEY_DIR_14);
        int xx, yy, draw_ww, h;
        int i, dy, val, idx_long, col_long, en_flg = 1;
        int c_ofs_x;
        int c_ofs_y;
        int TEX_A;
        string col_str;
        bool save_flg = clip_enable_flg;
        int col_rgb_ue_r = 0, col_rgb_ue_g = 0, col_rgb_ue_b = 0;
        int col_rgb_si_r = 0, col_rgb_si_g = 0, col_rgb_si_b = 0;

        int window_alpha;
        int window_num = 9;
        int window_ptn = 8;
        int window_grd_col = 100;
        // sys_save[63] picks the background opacity, 100 percent when nonzero and 75 otherwise.
        // The percentage becomes the top byte of the colour: 255 * 75 / 100 = 191.
        if (app.sys_save[63] != 0)
        {
            window_grd_col = 100;
        }
        else
        {
            window_grd_col = 75;
        }

        /* ドラム枠が止まっている */
        if (dram_roll_move_flg[drag_id] == 0)
        {
            // While the drum is still, the whole drum inside a one-pixel border is filled.
            fillRectRGB(x + 1, y + 1,
              dram_roll_width[drag_id] - 2, dram_roll_height[drag_id] - 2,
              win_col_tbl[4][0] | ((((255 * window_grd_col) / 100) & 0xff) << 24),
              0, 1);
        }
        /* ドラム枠が動いている */
        else
        {
            // While it moves, only the strip of the selected row is filled, at drag_key_area_ofy +
            // select row * row height.
            fillRectRGB(x + 1, y + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id] * drag_btn_height[drag_id] + 1,
                                dram_roll_width[drag_id] - 2, drag_btn_height[drag_id] - 2,
                                 win_col_tbl[4][0] | ((((255 * window_grd_col) / 100) & 0xff) << 24),
                                 0, 1);
        }

        // _x and _y keep the drum's top-left for the overlays drawn after the camera reset,
        // because x and y change below.
        int _x, _y, _yy;
        xx = x;
        _x = x;
        _y = y;
        yy = y;
        // val is the number of rows to draw, and y moves down to the first row.
        val = drag_btn_gyo[drag_id];
        y += drag_key_area_ofy[drag_id];
        /*****************************************/
        /* リストボタン処理主体移動              */
        /*****************************************/
        dy = dram_button_draw_ctrl(drag_id, ref x, ref y, ref draw_idx_sta);
        // While dram_button_draw_ctrl reports movement, one extra row is drawn and the highlight
        // is turned off.
        if (dy != 0)
        {
            val += 1;
            en_flg = 0;
        }
        /* ドラッグボタンカメラ処理 */
        if (app.list_camera_cancel == 0)
        {
            /* カメラトランスレート要求 */
            req_flush(1);
            // Clips to the drum area, inset by one pixel at the top and the bottom.
            g2d_req_init(layer_zoom[cam_layer], (float)(xx + screen_ofx), (float)(yy + 1 - screen_ofy),
                (float)(dram_roll_width[drag_id]), (float)(dram_roll_height[drag_id] - 2), (float)((dram_roll_width[drag_id]) / 2), (float)((dram_roll_height[drag_id] - 2) / 2));
            clip_enable_flg = false;
            x -= (xx + screen_ofx);
            y -= (yy + 1 + screen_ofy);
        }

        h = draw_idx_sta;
        i = 0;
        for (; i < val; i++, h++)
        {
            // While moving, every row but the middle one (val / 2) is skipped. h still advances,
            // so the middle row shows its matching entry.
            if (dram_roll_move_flg[drag_id] != 0)
            {
                if (i != val / 2)
                {
                    continue;
                }
            }
            xx = x;
            yy = y + (i * drag_btn_height[drag_id]);
            // h is wrapped into the range 0 to count - 1 so the drum loops. Example: with count
            // 12, h 14 becomes 2 and h -1 becomes 11. The wrapped h carries into h++, so the
            // following rows continue from it.
            if (h >= drag_btn_list_all_num[drag_id])
            {
                for (h -= drag_btn_list_all_num[drag_id]; h >= drag_btn_list_all_num[drag_id]; h -= drag_btn_list_all_num[drag_id])
                {
                }
            }
            else if (h < 0)
            {
                h += drag_btn_list_all_num[drag_id];
                while (h < 0)
                {
                    h += drag_btn_list_all_num[drag_id];
                }
            }
            window_alpha = 100;
            window_ptn = 0;
            window_num = 9;
            __setColor(app, 0xffffff);
            setShadowColor(app, 0x000000);

            // The selected row is highlighted, or every row when the select index is -1.
            if (drag_btn_select_idx[drag_id] == -1 || i == drag_btn_select_idx[drag_id])
            {
                if (en_flg != 0 && stop_sel != -2)
                {
                    __setColor(app, 0xffff00);
                }
            }
            // draw_type 1 shows title strings. An entry whose value is 2 is greyed while
            // app.ttlDsp is 0.
            if (draw_type == 1)
            {
                if (dram_roll_list[drag_id][h] == 2)
                {
                    if (app.ttlDsp == 0)
                    {
                        __setColor(app, 0x949494);
                        window_alpha = 50;
                    }
                }
                drawString_sub(app, "" + title_str_tbl[dram_roll_list[drag_id][h]], x + dram_roll_width[drag_id] / 2, yy + drag_btn_height[drag_id] / 2 - 13, window_num);
            }
            else if (draw_type == 2)
            {
                // draw_type 2 shows shop items. The list value indexes both the name and icon
                // tables, while the sold-out style check reads shop_item_list[h]; a value of 1
                // greys the name and draws the icon at alpha 50.
                if (app.shop_item_list[h] == 1)
                {
                    __setColor(app, 0x949494);
                    window_alpha = 50;
                }

                col_str = dram_roll_str_list[drag_id][dram_roll_list[drag_id][h]];
                col_long = dram_roll_icon_list[drag_id][dram_roll_list[drag_id][h]];
                drawString_sub(app, "" + col_str, x + dram_roll_width[drag_id] / 2, yy + drag_btn_height[drag_id] / 2 - 13, window_num);
                // アイテム
                draw_ptn_sub2(app, col_long, x + 30 - 5, yy + 5, 100, 100, 0, 100, window_alpha, 0, 0, 0, 0, 0, 0);
            }
            else if (draw_type == 3)
            {
                // draw_type 3 indexes the strings by the wrapped row index h directly.
                drawString_sub(app, "" + dram_roll_str_list[drag_id][h], x + dram_roll_width[drag_id] / 2, yy + drag_btn_height[drag_id] / 2 - 13, window_num);
            }
            else if (draw_type == 4)
            {
                // draw_type 4 draws the number stored in the list instead of a string.
                draw_kazu_str_sub(app, dram_roll_list[drag_id][h], 1,
                                           x + dram_roll_width[drag_id] / 2 - 0, yy + drag_btn_height[drag_id] / 2 - 13, 1, window_num, KEY_DIR_5);
            }
            else if (draw_type == 5)
            {
                // draw_type 5 uses the same value coding as draw_type 9 of item_list_draw, centred
                // in the row.
                if (dram_roll_list[drag_id][h] > -1)
                {
                    drawString_sub(app, dram_roll_str_list[drag_id][h], x + dram_roll_width[drag_id] / 2, yy + drag_btn_height[drag_id] / 2 - 13, window_num);
                }
                else if (dram_roll_list[drag_id][h] == -1)
                {
                    drawString_sub(app, "？？？？？？？？？", x + dram_roll_width[drag_id] / 2, yy + drag_btn_height[drag_id] / 2 - 13, window_num);
                }
                else
                {
                    col_str = string.Format("【{0}】", zukan_kasira_str[(dram_roll_list[drag_id][h] * -1) - 2]);
                    drawString_sub(app, col_str, x + dram_roll_width[drag_id] / 2, yy + drag_btn_height[drag_id] / 2 - 13, window_num);
                }
            }
            else
            {
                // したの文字関係
                drawString_sub(app, "" + dram_roll_str_list[drag_id][h], x + dram_roll_width[drag_id] / 2, yy + drag_btn_height[drag_id] / 2 - 13, window_num);
            }

            if (h >= drag_btn_list_all_num[drag_id])
            {
                continue;
            }
        }
        /* カメラ戻し */
        if (app.list_camera_cancel == 0)
        {
            /* カメラトランスレート要求 */
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer]);
            clip_enable_flg = true;
        }
        // While still, dark gradients over the top and bottom 30 percent fade the outer rows; a
        // height of 200 gives 60-pixel fades. Frame style 8 / 11 then surrounds the drum, or only
        // the selected row while moving.
        if (dram_roll_move_flg[drag_id] == 0)
        {
            i = dram_roll_height[drag_id] * 30 / 100;
            fillRectGradationRGB(_x + 2, _y + 2, dram_roll_width[drag_id] - 4, i, 0x28170d, 0x28170d, 100, 0, 0);
            fillRectGradationRGB(_x + 2, _y + dram_roll_height[drag_id] - 2 - i, dram_roll_width[drag_id] - 4, i, 0x28170d, 0x28170d, 0, 100, 0);
            window_draw(app, _x, _y, dram_roll_width[drag_id], dram_roll_height[drag_id], 8, 11, 100); // 詳細
        }
        else
        {
            window_draw(app, _x, _y + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id] * drag_btn_height[drag_id],
                           dram_roll_width[drag_id], drag_btn_height[drag_id], 8, 11, 100); // 詳細
        }
        // yy is the top of the selected row, used for the bar and both side patterns.
        yy = _y + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id] * drag_btn_height[drag_id];

        // These steps set the horizontal stretch of bar pattern 318. Example: width 98 gives TEX_A
        // 1310700 and idx_long (131070000 + 0xE666) / 0xffff = 2000. The bar alpha comes from
        // icade_col_par_get_sub with app.sysTim.
        TEX_A = (dram_roll_width[drag_id] + 2) * 0xffff / 5;
        idx_long = (TEX_A * 100 + 0x0000E666) / 0xffff;
        draw_ptn_sub2(app, 318, _x - 1, yy, idx_long, 90, 0, 100, icade_col_par_get_sub(2, app.sysTim), 0, 0, 0, 0, 0, 0);

        // Patterns 178 and 179 mark the left and right edges of the selected row.
        draw_ptn(app, 178, _x - 12, yy);
        draw_ptn(app, 179, _x + dram_roll_width[drag_id] - 13, yy);
        setFont(0, KEY_DIR_6);
    }
    // -------------------------------------------------------------
    // ドラムロールコントロール
    // -------------------------------------------------------------
    int dram_item_list_ctrl(GameLib app, int drag_id, long key)
    {
        // Returns the selected item of drum drag_id. A tap gives start + tapped row, wrapped once
        // past the count, and sets the select bit; otherwise it returns the index that
        // dram_button_ctrl writes to sel_idx_work. Example: count 10, start 8 and row 3 give 11,
        // which wraps to 1.
        int i, idx;

        /******************/
        /* ドラッグボタン */
        /******************/
        idx = drag_btn_gyo[drag_id];
        // Both work values start at 0 and are filled through ref by dram_button_ctrl, which also
        // receives key.
        int draw_idx_sta_work = 0, sel_idx_work = 0, val;


        val = dram_button_ctrl(drag_id, ref draw_idx_sta_work, ref sel_idx_work, true, key);

        if (val != -1)
        {
            i = draw_idx_sta_work + val;
            // A single subtraction brings an index just past the end back to the front of the
            // list.
            if (i >= drag_btn_list_all_num[drag_id])
            {
                i -= drag_btn_list_all_num[drag_id];
            }
            idx = i;
            app.joyTrg |= _KEY_DIR_SELECT;
        }
        else
        {
            idx = sel_idx_work;
        }
        return idx;
    }
    // -------------------------------------------------------------
    // メニュー用素材生成
    // -------------------------------------------------------------
    void menu_title_draw(GameLib app, int x, int y)
    {
        /* タイトルバー */
        if (app.menu_title_cancel == 0)
        {
            // Skipped while menu_title_cancel is nonzero. The bar is 256 - 48 = 208 pixels wide
            // and KEY_DIR_SHARP high, and app.menu_title is drawn in white with a black shadow at
            // x + 108.
            window_draw(app, x + 3, y, 256 - 48, KEY_DIR_SHARP, 4, 0, 100); /* メニュータイトルバー */
            __setColor(app, 0xffffff);
            setShadowColor(app, 0x000000);

            drawString_sub(app, app.menu_title, x + 108, y + 12, 9);
        }
    }
} // gameSystem
