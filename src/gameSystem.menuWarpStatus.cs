/*
 * Drives two in-game menus and starts a third: a warp list of visited towns opened by an item or
 * skill, a party status screen with a skill sub-screen, and the setup of a tactics menu. Each menu
 * registers a control, draw and return delegate through add_menu. app.genFlg is the menu's
 * sub-state; the return handler steps it back a level before kill_menu removes the menu. For a
 * warp, warp_list_init fills shop_item_list with map ids, warp_list_ctrl reports a pick,
 * menu_item_warp_ctrl asks for confirmation, plays an effect, then pays the cost and writes the
 * warp target and vehicle positions. Shared fields such as selOpt, itemIdx, itemIdxSta, selEqu and
 * selGrp are saved and restored between menus.
 */
using System;
using UnityEngine;
public partial class gameSystem
{
    /// <summary>
    /// Per-frame warp controller. A non-zero genCnt only counts down. With no effect running,
    /// genFlg 0 browses the list and a pick opens a yes/no prompt with selAsk preset to 1. In the
    /// prompt, choice 0 calls menu_item_warp_ret, which sets genFlg back to 0 and returns to the
    /// list. Choice 1 starts effect 14; later frames take the effect branch until bit 128 of
    /// efe_draw_flg appears, and then the warp is applied.
    /// </summary>
    private void menu_item_warp_ctrl(GameLib app)
    {
        int foundit = 0;
        if (app.genCnt == 0)
        {
            if (app.efe_draw_flg == 0)
            {
                if (app.genFlg == 0)
                {
                    if (warp_list_ctrl(app) != 0)
                    {
                        app.genFlg = 1;
                        app.selAsk = 1;
                    }
                }
                else
                {
                    // Shortcut: when no joyCnt bit in mask 1225 is held and a joyTrg bit in 49152
                    // fires, get_sc_key_idx picks the answer directly. foundit then confirms it in
                    // the same frame, as a select press would.
                    if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 49152) != 0)
                    {
                        app.selAsk = get_sc_key_idx(app.joyTrg & 49152);
                        foundit = 1;
                    }
                    if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || foundit != 0)
                    {
                        snd_req_sub(app, 14, 1);
                        if (app.selAsk == 0)
                        {
                            menu_item_warp_ret(app);
                        }
                        else
                        {
                            efe_set(app, 14, 10, 0, 0, 0);
                            app.sftKeyChg = 0;
                            snd_req_sub(app, KEY_DIR_12, 1);
                        }
                    }
                    else if ((app.joyCnt & 9) != 0)
                    {
                        // Adding 1 and masking with 1 flips the answer, 1 to 0 and 0 to 1, on any
                        // frame where a joyCnt bit in mask 9 is set.
                        app.selAsk = (app.selAsk + 1) & 1;
                        snd_req_sub(app, KEY_DIR_SC_DN, 1);
                    }
                }
            }
            else
            {
                disp_efe_ctrl(app);
                // Bit 128 marks the effect's end. Clearing efe_draw_flg to 0 here lets this branch
                // apply the warp on only that frame.
                if ((app.efe_draw_flg & 128) != 0)
                {
                    app.efe_draw_flg = 0;
                    // item_use_mode 1 means an item paid for the warp and item_chk handles it. Any
                    // other mode is a skill: the SP cost comes from the caster's battle-order
                    // index and column 1 of the skill's skill_data_tbl row. That cost is
                    // subtracted from scr_hensu[410 + use_item_chr], and counter 1101 is bumped by
                    // 1.
                    if (app.item_use_mode == 1)
                    {
                        item_chk(app, app.use_item_num, 0);
                    }
                    else
                    {
                        int sp = ace_shouhi_sp_get(app, btl_narabi_idx_get(app, app.use_item_chr), skill_data_tbl[app.use_item_num][1], app.use_item_num);
                        Update_Counter(app, 1101, 1);
                        app.scr_hensu[410 + app.use_item_chr] -= (short)sp;
                    }
                    // wid is the map id of the chosen town; warp_list_init stored it in
                    // shop_item_list at the cursor row. It indexes every jump table below.
                    int wid = app.shop_item_list[app.selOpt];
                    kill_menu_ret_all(app);
                    app.gamPha = 11;
                    // Table coordinates are scaled by USER_KEY_BUTTON_MAX, so a table x of 12
                    // becomes 12 * USER_KEY_BUTTON_MAX.
                    app.worpPosX = map_jump_pos_tbl[wid][0] * USER_KEY_BUTTON_MAX;
                    app.worpPosY = map_jump_pos_tbl[wid][1] * USER_KEY_BUTTON_MAX;
                    app.worpMuki = 3;
                    app.scr_hensu[260] = (short)get_now_world(app);
                    // The destination map number is the current world shifted left by 2, so world
                    // 3 gives 12. The world itself is kept in scr_hensu[260].
                    app.worpMap = get_now_world(app) << 2;
                    app.worpFlg = 2;
                    app.scr_hensu[6] = 6;
                    efe_set(app, KEY_DIR_SC_DN, 10, 0, 0, 0);
                    app.map_effect_mode = 2;
                    // Each vehicle block runs if that vehicle is already placed on the map or
                    // scr_flg[KEY_DIR_23] names it as ridden. Chained assignments give the vehicle
                    // and the player the spot from that vehicle's table, and world_ride_pos_set
                    // records x, y and state for ride slot 0, 1 or 2. The three ifs are
                    // independent, so when more than one runs, the player's gchr coordinates end
                    // at the last block's table.
                    if (world_flg_ride_map_get(app, 1) != 0 || app.scr_flg[KEY_DIR_23] == 1)
                    {
                        app.scr_flg[KEY_DIR_25] = 3;
                        app.scr_flg[KEY_SENSOR_INIT] = 1;
                        app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx] = (short)(ship_jump_pos_tbl[wid][0] * USER_KEY_BUTTON_MAX);
                        app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx] = (short)(ship_jump_pos_tbl[wid][1] * USER_KEY_BUTTON_MAX);
                        world_flg_ride_map_set(app, 1, 1);
                        world_ride_pos_set(app, 0, 0, app.scr_hensu[253]);
                        world_ride_pos_set(app, 0, 1, app.scr_hensu[254]);
                        world_ride_pos_set(app, 0, 2, app.scr_flg[KEY_DIR_25]);
                        // A ridden value of 1 also re-runs fairy_init, and sets scr_flg[80] when
                        // get_party_sub_chr is positive.
                        if (app.scr_flg[KEY_DIR_23] == 1)
                        {
                            fairy_init(app);
                            if (get_party_sub_chr(app) > 0)
                            {
                                app.scr_flg[80] = 1;
                            }
                        }
                    }
                    // scr_flg[KEY_DIR_23] values 2 to 4 select this block and 5 the next. Both
                    // blocks write gchr_x[999] and gchr_y[999] and zero the air_ship offsets.
                    if (world_flg_ride_map_get(app, 2) != 0 || app.scr_flg[KEY_DIR_23] == 2 || app.scr_flg[KEY_DIR_23] == 3 || app.scr_flg[KEY_DIR_23] == 4)
                    {
                        app.air_ship_addy = 0;
                        app.air_ship_ofy = 0;
                        app.scr_flg[KEY_DIR_26] = 3;
                        app.scr_flg[58] = 1;
                        app.scr_hensu[93] = app.gchr_x[999] = app.gchr_x[app.plyIdx] = (short)(air_ship_jump_pos_tbl[wid][0] * USER_KEY_BUTTON_MAX);
                        app.scr_hensu[94] = app.gchr_y[999] = app.gchr_y[app.plyIdx] = (short)(air_ship_jump_pos_tbl[wid][1] * USER_KEY_BUTTON_MAX);
                        world_flg_ride_map_set(app, 2, 1);
                        world_ride_pos_set(app, 1, 0, app.scr_hensu[93]);
                        world_ride_pos_set(app, 1, 1, app.scr_hensu[94]);
                        world_ride_pos_set(app, 1, 2, app.scr_flg[KEY_DIR_26]);
                    }
                    if (world_flg_ride_map_get(app, 3) != 0 || app.scr_flg[KEY_DIR_23] == 5)
                    {
                        app.air_ship_addy = 0;
                        app.air_ship_ofy = 0;
                        app.scr_flg[KEY_DIR_17] = 3;
                        app.scr_flg[65] = 1;
                        app.scr_hensu[95] = app.gchr_x[999] = app.gchr_x[app.plyIdx] = (short)(rikka_jump_pos_tbl[wid][0] * USER_KEY_BUTTON_MAX);
                        app.scr_hensu[96] = app.gchr_y[999] = app.gchr_y[app.plyIdx] = (short)(rikka_jump_pos_tbl[wid][1] * USER_KEY_BUTTON_MAX);
                        world_flg_ride_map_set(app, 3, 1);
                        world_ride_pos_set(app, 2, 0, app.scr_hensu[95]);
                        world_ride_pos_set(app, 2, 1, app.scr_hensu[96]);
                        world_ride_pos_set(app, 2, 2, app.scr_flg[KEY_DIR_17]);
                    }
                    // The ridden marker is cleared after all three blocks have read it, so it is
                    // consumed by this single warp.
                    app.scr_flg[KEY_DIR_23] = 0;
                    shared_data.key_spr_not_draw = 0;
                }
            }
        }
        else
        {
            app.genCnt--;
        }
    }

    /// <summary>
    /// Back handler for the warp menu. While an effect plays it only sets menu_ret_snd_cancel_flg.
    /// In the prompt it drops back to the list. From the list it clears bit 20 of mnuFlg, resets
    /// the use_item fields to -1, restores the item menu's genFlg, itemIdx and itemIdxSta from
    /// selOptSta, selEqu and selSubMnu, then pops the menu.
    /// </summary>
    private void menu_item_warp_ret(GameLib app)
    {
        if (app.efe_draw_flg == 0)
        {
            if (app.genFlg == 0)
            {
                image_delete(app, 1);
                app.mnuFlg &= ~(1 << 20);
                app.use_item_num = -1;
                app.item_use_mode = -1;
                app.use_item_chr = -1;
                app.menu_title = "アイテム";
                app.genFlg = (sbyte)app.selOptSta;
                app.itemIdx = app.selEqu;
                app.itemIdxSta = app.selSubMnu;
                app.sub_cock_draw_cancel_flg = 0;
                kill_menu();
            }
            else
            {
                app.genFlg = 0;
            }
        }
        else
        {
            menu_ret_snd_cancel_flg = 1;
        }
    }

    /// <summary>
    /// Each town point of the current world has up to two bit numbers in map_bit_tbl; negative
    /// entries are skipped. The town is listed if bit (number + 1) of the bit field read by
    /// sint_bit_get from scr_hensu at 312 is set. The break stops a town being added twice when
    /// both of its bits are set. mnuMax ends as the list length.
    /// </summary>
    private void warp_list_init(GameLib app)
    {
        app.menu_idx_start = 0;
        app.mnuMax = 0;
        int now_world = get_now_world(app);
        for (int j = 0; j < mini_map_town_point[now_world].Length; j++)
        {
            for (int k = 0; k < 2; k++)
            {
                if (map_bit_tbl[mini_map_town_point[now_world][j]][k] >= 0 && sint_bit_get(app, app.scr_hensu, 312, 3, map_bit_tbl[mini_map_town_point[now_world][j]][k] + 1) != 0)
                {
                    app.shop_item_list[app.mnuMax] = (short)mini_map_town_point[now_world][j];
                    app.menu_one_page_data[app.mnuMax++] = mini_map_str[mini_map_town_point[now_world][j]];
                    break;
                }
            }
        }
        // The drag control is sized from mnuMax and the 5 that warp_list_ctrl also passes as its
        // row count.
        drag_button_init(0, 1, 180, KEY_DIR_SHARP, app.mnuMax, 5, 1, app.menu_idx_start);
    }

    /// <summary>
    /// Returns 1 only on a frame where select fires in the non-analog path; every other frame
    /// returns 0. The cursor helpers work on itemIdx and itemIdxSta, so selOpt and menu_idx_start
    /// are copied into them before each call and read back afterwards.
    /// </summary>
    private int warp_list_ctrl(GameLib app)
    {
        int ret = 0;
        if ((app.joy & _KEY_DIR_ANA_ALL3) != 0 && drag_button_stat_chk(0) == 0)
        {
            // Analog scrolling moves the page start but keeps the cursor's row on screen. With
            // selOpt 7 and start 5 the offset is 2; if the start moves to 10, selOpt becomes 12.
            int old_csr = app.selOpt - app.menu_idx_start;
            analog_item_start_idx_move(app, 2, KEY_DIR_10, 272, KEY_DIR_MAX, 0, app.mnuMax, 5, 1, ref app.menu_idx_start);
            app.selOpt = app.menu_idx_start + old_csr;
            drag_button_idx_chk(0, app.menu_idx_start);
        }
        else
        {
            app.itemIdx = app.selOpt;
            app.itemIdxSta = app.menu_idx_start;
            // itemIdxSta is copied back afterwards, so any change the helper made to it reaches
            // menu_idx_start.
            app.itemIdx = item_list_ctrl(app, app.selOpt, app.menu_idx_start, 0, 5, 0);
            app.selOpt = app.itemIdx;
            app.menu_idx_start = app.itemIdxSta;
            // Select is tested after item_list_ctrl has updated selOpt, so the pick is the row
            // under the cursor on this frame.
            if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
            {
                snd_req_sub(app, 14, 1);
                ret = 1;
            }
            else
            {
                app.itemIdx = app.selOpt;
                app.itemIdxSta = app.menu_idx_start;
                item_csr_ctrl(app, 5, app.mnuMax, 1);
                app.selOpt = app.itemIdx;
                app.menu_idx_start = app.itemIdxSta;
                drag_button_idx_chk(0, app.menu_idx_start);
            }
        }
        return ret;
    }

    /// <summary>
    /// Opens the status screen in sub-state 0 (choosing a character). party_list_set fills
    /// shop_item_list with party character ids and returns their count as mnuMax.
    /// </summary>
    private void menu_stat_init(GameLib app)
    {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.show_chr_sel = 1;
        app.show_chr = 0;
        app.selGrp = 0;
        app.selSys = 0;
        app.selOpt = 0;
        app.selOptSta = 1;
        app.genFlg = 0;
        sel_ctrl_init(app, 0, app.selSys, 2);
        app.sub_cock_draw_cancel_flg = 1;
        app.mnuMax = (short)party_list_set(app, app.shop_item_list, 0, 0);
        app.menu_idx_start = 0;
        app.item_dust_flg = 0;
        app.selItm = 0;
        app.menu_title = "つよさ";
        menu_flick_init(app);
        add_menu(new Delegate(this.menu_stat_ctrl), new Delegate(this.menu_stat_draw), new Delegate(this.menu_stat_ret));
    }

    /// <summary>
    /// genFlg 0: party_sort_ctrl returns -1 until a character is chosen, then show_chr indexes
    /// shop_item_list. genFlg 1 is the button choice and is skipped while scr_hensu[305] is 1.
    /// Button 0 sets genFlg 2, the rank panel drawn by menu_stat_draw; button 1 pushes the skill
    /// menu.
    /// </summary>
    private void menu_stat_ctrl(GameLib app)
    {
        int ret;
        int foundit = 0;
        if (app.genFlg == 0)
        {
            ret = party_sort_ctrl(app, app.shop_item_list, app.mnuMax, 8, 2, ref app.menu_idx_start, ref app.show_chr, 0);
            if (ret != -1)
            {
                app.genFlg = 1;
                app.selSys = 0;
                // Ids below 3 or at KEY_DIR_5 and above start on button 1. sel_ctrl only runs for
                // ids in between, so these characters cannot move to button 0 with it.
                if (app.shop_item_list[app.show_chr] < 3 || app.shop_item_list[app.show_chr] >= KEY_DIR_5)
                {
                    app.selSys = 1;
                }
                sel_ctrl_init(app, 0, app.selSys, 2);
                app.menu_title = get_chr_name(app, app.shop_item_list[app.show_chr]);
            }
        }
        else if (app.genFlg == 1 && app.scr_hensu[305] != 1)
        {
            // Same shortcut as the warp prompt, but here the chosen index also re-initialises the
            // selection control before confirming.
            if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 49152) != 0)
            {
                app.selSys = get_sc_key_idx(app.joyTrg & 49152);
                sel_ctrl_init(app, 0, app.selSys, 2);
                foundit = 1;
            }
            if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || foundit == 1)
            {
                snd_req_sub(app, 14, 1);
                if (app.selSys == 0)
                {
                    app.genFlg = 2;
                }
                else
                {
                    menu_stat_skill_init(app);
                }
            }
            else if (app.shop_item_list[app.show_chr] >= 3 && app.shop_item_list[app.show_chr] < KEY_DIR_5)
            {
                app.selSys = sel_ctrl(app);
            }
        }
    }

    /// <summary>
    /// Draws the character list in sub-state 0. Otherwise it draws the chosen character's page from
    /// a 130-entry block of scr_hensu. Within that block, +12 is shown plus one and +13 sets the
    /// status icons. The current job slot is +21; it picks the rank at +72+slot and the stored
    /// amount at +89+slot.
    /// </summary>
    private void menu_stat_draw(GameLib app)
    {
        int a;
        int wk;
        int c;
        int idx;
        int b;
        int oy;
        int fy;
        int ax;
        int ay;
        int[] itick = new int[] { 22, 23, 24, 24 };
        int[] ity = new int[] { 115, 175, 245, 295 };
        if (app.genFlg == 0)
        {
            draw_ptn(app, 2, 8, 356);
            __setColor(app, 16777215);
            drawString_sub(app, "つよさを確認したい", 360, 378, 9);
            drawString_sub(app, "キャラクターを選んでください", 360, 406, 9);
            party_sort_draw(app, app.shop_item_list, app.mnuMax, 8, app.menu_idx_start, app.show_chr, KEY_DIR_6);
        }
        else
        {
            idx = app.shop_item_list[app.show_chr];
            oy = 0;
            fy = 28;
            // The block starts at 4001 + idx * 130; idx 2 gives 4261.
            wk = 4001 + idx * 130;
            // Portrait pattern: 400 + idx for ids below 3 and 499 + (idx - KEY_DIR_5) from
            // KEY_DIR_5 up. Other ids use 403 + v108*32 + v21*2 + v107, so values 1, 3 and 1 give
            // 403 + 32 + 6 + 1 = 442.
            if (idx < 3)
            {
                c = 400 + idx;
            }
            else if (idx >= KEY_DIR_5)
            {
                c = 499 + idx - KEY_DIR_5;
            }
            else
            {
                c = 403 + app.scr_hensu[wk + 108] * 16 * 2 + app.scr_hensu[wk + 21] * 2 + app.scr_hensu[wk + 107];
            }
            draw_ptn_sub2(app, c, oy + 118, fy + 44, 400, 400, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn(app, 67, oy + 172 + 188, fy + 46);
            draw_kazu_img(app, app.scr_hensu[wk + 12] + 1, 1, oy + 218 + 188, fy + 48, 0, 1);
            sys_stat_ico_draw_sub(app, oy + 138 + 103, fy + 100, app.scr_hensu[wk + 13], 0, 100);
            draw_ptn(app, 193, oy + 236 + 188, fy + 46);
            draw_kazu_img(app, sint_get2(app, app.scr_hensu, wk + 24, wk + 25, wk + 26), 1, oy + 366 + 188, fy + 48, 0, 1);
            draw_ptn(app, 70, oy + 236 + 188, fy + 66);
            // Once the value at +12 reaches 98, a minus-style glyph replaces the number built from
            // +22.
            if (app.scr_hensu[wk + 12] < 98)
            {
                draw_kazu_img(app, sint_get(app, app.scr_hensu, wk + 22), 1, oy + 366 + 188, fy + 68, 0, 1);
            }
            else
            {
                minus_draw(app, oy + 366 + 188, fy + 68, 7, 0, 1);
            }
            draw_ptn(app, 68, oy + 28 + 178, fy + 88 - 36 - 6);
            // Parameters 6 and 8, then 7 and 9, are drawn as pairs in rows 20 pixels apart. b
            // holds the second value of each pair for both hp_mp_kazu_draw and the plain number
            // after pattern 105.
            b = chr_para_get(app, idx, 8);
            a = 0;
            if (b / 5 > chr_para_get(app, idx, 6))
            {
                a = 2;
            }
            hp_mp_kazu_draw(app, chr_para_get(app, idx, 6), b, oy + 88 + 178, fy + 90 - 36 - 6, 0, -1, 1, 0);
            draw_ptn(app, 105, oy + 102 + 178, fy + 90 - 36 - 6);
            draw_kazu_img(app, b, 1, oy + 150 + 178, fy + 90 - 36 - 6, 0, 1);
            draw_ptn(app, 69, oy + 28 + 178, fy + 110 - 36 - 6);
            b = chr_para_get(app, idx, 9);
            hp_mp_kazu_draw(app, chr_para_get(app, idx, 7), b, oy + 88 + 178, fy + 110 - 36 - 6, 1, -1, 1, 0);
            draw_ptn(app, 105, oy + 102 + 178, fy + 110 - 36 - 6);
            draw_kazu_img(app, b, 1, oy + 150 + 178, fy + 110 - 36 - 6, 0, 1);
            draw_ptn(app, 194, oy + 168 + 188, fy + 88 + 20 - 14);
            draw_kazu_img(app, app.scr_hensu[wk + 72 + app.scr_hensu[wk + 21]] + 1, 1, oy + 218 + 188, fy + 90 + 20 - 14, 0, 1);
            // The shown rank caps at 20 for ids below 3 and at 10 for the rest; at the cap pattern
            // 245 replaces the gauge. Otherwise the gauge shows job_next_exp_get minus the stored
            // amount at +89+slot, out of job_next_exp_get.
            if ((idx < 3 && app.scr_hensu[wk + 72 + app.scr_hensu[wk + 21]] + 1 >= 20) || (idx >= 3 && app.scr_hensu[wk + 72 + app.scr_hensu[wk + 21]] + 1 >= 10))
            {
                draw_ptn(app, 245, oy + 234 + 296, fy + 92 + 20 - 14);
            }
            else
            {
                stat_gage_draw(app, job_next_exp_get(app, idx, 0, -1) - app.scr_hensu[wk + 89 + app.scr_hensu[wk + 21]], job_next_exp_get(app, idx, 0, -1), oy + 234 + 298, fy + 92 + 20 - 14, 2);
            }
            setFont(0, KEY_DIR_6);
            set_font_kind(1);
            __setColor(app, 16777215);
            drawString_sub(app, type_name_tbl[idx], oy + 28 + 178, fy + 110 - 22 + 2, 8);
            drawString_sub(app, get_chr_job_name(app, idx), oy + 168 + 259, fy + 110 - 22 + 4, 8);
            setFont(0, KEY_DIR_10);
            set_font_kind(0);
            a = 0;
            // Six stats in two rows of three: a % 3 is the column and a / 3 the row. a = 4 puts
            // the label at x 74 + 210 = 284, one 32-pixel row down.
            while (a < 6)
            {
                drawString_sub(app, stat_str_tbl[a], oy + 74 + a % 3 * 210, fy + 54 + 88 + a / 3 * 32, 8);
                draw_kazu(app, chr_para_get(app, idx, stat_idx_tbl[a]), 1, oy + 74 + 180 + 16 + a % 3 * 186, fy + 54 + 92 + a / 3 * 32);
                a++;
            }
            draw_ptn(app, 2, oy + 24, fy + 136 + 72);
            // Ids below 3 or from KEY_DIR_5 up show four equipment slots; the rest show the rank
            // button instead. b clamps the slot to 2, so slot 0 accepts ids 115 to 174, slot 1 175
            // to 244, and slots 2 and 3 both 245 to 294. An id outside its range shows the
            // unequipped text, so a value of 200 in slot 1 prints its name.
            if (idx < 3 || idx >= KEY_DIR_5)
            {
                a = 0;
                while (a < 4)
                {
                    draw_ptn_sub(app, itick[a], oy + 74 + a % 2 * 316, fy + 156 + 72 + a / 2 * 52, 100, 100, 0);
                    b = a;
                    if (b >= 2)
                    {
                        b = 2;
                    }
                    if (idx >= KEY_DIR_5)
                    {
                        drawString_sub(app, spe_chr_soubi_tbl[idx - KEY_DIR_5, a], oy + 126 + a % 2 * 316, fy + 164 + 72 + a / 2 * 52, 8);
                    }
                    else if (app.scr_hensu[wk + 68 + a] >= ity[b] && app.scr_hensu[wk + 68 + a] < ity[b + 1])
                    {
                        drawString_sub(app, item_nam_tbl[app.scr_hensu[wk + 68 + a]], oy + 126 + a % 2 * 316, fy + 164 + 72 + a / 2 * 52, 8);
                    }
                    else
                    {
                        drawString_sub(app, "未装備", oy + 126 + a % 2 * 316, fy + 164 + 72 + a / 2 * 52, 8);
                    }
                    a++;
                }
            }
            else
            {
                c = 4;
                b = 1;
                __setColor(app, 16777215);
                setShadowColor(app, 0);
                // The selected button is drawn in colour 16776960 and gets flag 16384 when
                // sys_save[KEY_DIR_17] is non-zero. Both buttons pass 0 in their last argument
                // while the rank panel (genFlg 2) is open.
                if (app.selSys == 0)
                {
                    __setColor(app, 16776960);
                    b = 1;
                    if (app.sys_save[KEY_DIR_17] != 0)
                    {
                        c |= 16384;
                    }
                }
                draw_win_cur_area(app, oy + 216, fy + 172 + 64, 288, 64, 0, 0, c, b, 100, app.genFlg != 2 ? 14 : 0);
                drawString_sub(app, "Ｊｏｂ．ランク確認", oy + 216 + (288 / 2), fy + 172 + 64 + 20, 9);
            }
            c = 4;
            b = 1;
            __setColor(app, 16777215);
            setShadowColor(app, 0);
            if (app.selSys == 1)
            {
                __setColor(app, 16776960);
                b = 1;
                if (app.sys_save[KEY_DIR_17] != 0)
                {
                    c |= 16384;
                }
            }
            draw_win_cur_area(app, oy + 216, fy + 336, 288, 64, 0, 0, c, b, 100, app.genFlg != 2 ? 15 : 0);
            drawString_sub(app, "スキル確認", oy + 216 + (288 / 2), fy + 336 + 20, 9);
            // The rank panel lists 16 entries in two columns: a % 2 picks a column 298 pixels
            // apart and a / 2 a 28-pixel row. Here every entry caps at a shown rank of 10.
            if (app.genFlg == 2)
            {
                window_draw(app, 40, 88, 640, 264, 4, 0, 100);
                a = 0;
                while (a < 16)
                {
                    ax = 40 + a % 2 * 298;
                    ay = 88 + a / 2 * 28;
                    __setColor(app, 16777215);
                    drawString_sub(app, zoku_name_tbl[a], ax + 100, ay + 30 - 6, 9);
                    drawString_sub(app, "：", ax + 162, ay + 30 - 6, 8);
                    draw_ptn(app, 194, ax + 188, ay + 32 - 2);
                    draw_kazu(app, app.scr_hensu[wk + 72 + a] + 1, 1, ax + 238, ay + 34 - 6);
                    if (app.scr_hensu[wk + 72 + a] + 1 >= 10)
                    {
                        draw_ptn(app, 245, ax + 258, ay + 36 - 4);
                    }
                    else
                    {
                        stat_gage_draw(app, job_next_exp_get(app, idx, 0, a) - app.scr_hensu[wk + 89 + a], job_next_exp_get(app, idx, 0, a), ax + 254 + 10, ay + 36 - 6, 2);
                    }
                    a++;
                }
            }
        }
    }

    /// <summary>
    /// In sub-state 0, item_dust_flg 2 absorbs the back press by setting the flag to 0 or 1 from
    /// backKeyOnFlg instead of closing. Otherwise it restores the main menu's selection and pops
    /// the menu. In a deeper sub-state it steps back one level: 2 to 1 keeps the character's name
    /// as title, and 1 to 0 restores the list title.
    /// </summary>
    private void menu_stat_ret(GameLib app)
    {
        if (app.genFlg == 0)
        {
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
            else
            {
                app.sftKeyChg2 = 0;
                app.selOpt = 0;
                app.show_chr_sel = 0;
                sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                image_delete(app, 4);
                app.sub_cock_draw_cancel_flg = 0;
                app.genFlg = 0;
                app.menu_title = "MENU";
                kill_menu();
            }
        }
        else
        {
            app.genFlg--;
            if (app.genFlg == 0)
            {
                app.menu_title = "つよさ";
            }
        }
    }

    /// <summary>
    /// selGrp is saved in selEqu so menu_stat_skill_ret can restore it. use_skill_list_set fills
    /// the list for the chosen character, after have_item_list_max is reset to 0.
    /// </summary>
    private void menu_stat_skill_init(GameLib app)
    {
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.have_item_list_max = 0;
        app.selUse = 0;
        app.selPos = 1;
        app.selEqu = app.selGrp;
        app.selGrp = 0;
        app.selOpt = app.show_chr;
        app.bcombo_list_show = 0;
        app.menu_title = "スキル";
        menu_flick_init(app);
        app.selPos = 0;
        use_skill_list_set(app, -1, app.shop_item_list[app.show_chr], 2);
        add_menu(new Delegate(this.menu_stat_skill_ctrl), new Delegate(this.menu_stat_skill_draw), new Delegate(this.menu_stat_skill_ret));
    }

    /// <summary>
    /// Skill list controller with pages of d = 6 rows. A key from mask 133693440 maps to a row: the
    /// index minus 5 plus the page start, so index 7 with itemIdxSta 12 gives 14. If the cursor is
    /// already on that row, foundit skips the rest of this frame's navigation.
    /// </summary>
    private void menu_stat_skill_ctrl(GameLib app)
    {
        int old_idx;
        int b;
        int foundit = 0;
        int d = 6;
        int key_foundit = 0;
        if ((app.joyCnt & 1225) == 0 && app.menu_pos_add_x == 0 && (app.joyTrg & 133693440) != 0)
        {
            old_idx = (get_sc_key_idx(app.joyTrg & 133693440) - 5) + app.itemIdxSta;
            if (app.itemIdx != old_idx)
            {
                snd_req_sub(app, KEY_DIR_SC_DN, 1);
                app.itemIdx = old_idx;
            }
            else
            {
                foundit = 1;
            }
            app.selPos = 1;
        }
        if (foundit == 0)
        {
            int end_page;
            // end_page is the first index of the last page. 14 items give 14/6*6 = 12; 12 items
            // give 12, equal to the count, so 6; 0 items give -6.
            end_page = app.have_item_list_max / d * d;
            if (end_page == app.have_item_list_max)
            {
                end_page -= d;
            }
            // Flick result 2 jumps to the first page and 3 to page end_page / d.
            b = menu_flick_chk(app, app.itemIdxSta, end_page);
            if (b == 2)
            {
                menu_flick_set(app, 0, app.itemIdxSta, d, 1);
            }
            else if (b == 3)
            {
                menu_flick_set(app, end_page / d, app.itemIdxSta, d, 1);
            }
            // The cursor keys move the selection only on frames with no flick and no select press.
            // item_csr_mode is 3 during the call and 2 afterwards.
            if (b == 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0 && key_foundit == 0)
            {
                app.item_csr_mode = 3;
                item_csr_ctrl3(app, 3, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
                app.item_csr_mode = 2;
            }
            old_idx = app.itemIdxSta;
            // A pending jump sets the page start and optionally the cursor, then both jump fields
            // reset to -1. A plain flick shifts the cursor by the same amount as the page start,
            // so a start moving 0 to 6 takes cursor 2 to 8.
            b = menu_flick_ctrl(app, ref app.itemIdxSta, d);
            if (b != 0)
            {
                if (app.menu_flick_jump_idx >= 0)
                {
                    app.itemIdxSta = app.menu_flick_jump_idx;
                    app.itemIdx = app.itemIdxSta;
                    if (app.menu_flick_jump_csr >= 0)
                    {
                        app.itemIdx = app.menu_flick_jump_csr;
                    }
                    app.menu_flick_jump_idx = -1;
                    app.menu_flick_jump_csr = -1;
                }
                else
                {
                    app.itemIdx += app.itemIdxSta - old_idx;
                }
                // Keeps the cursor on a real entry: with 10 items a cursor of 13 becomes 9.
                if (app.itemIdx >= app.have_item_list_max)
                {
                    app.itemIdx = app.have_item_list_max - 1;
                }
            }
        }
    }

    private void menu_stat_skill_draw(GameLib app)
    {
        if (app.battle_flg)
        {
            chr_skill_draw(app, 1);
        }
        else
        {
            chr_skill_draw(app, 4);
        }
    }

    /// <summary>
    /// Restores selGrp from selEqu and the character's name as title, matching the status screen's
    /// genFlg 1 state it returns to.
    /// </summary>
    private void menu_stat_skill_ret(GameLib app)
    {
        app.selPos = 0;
        app.selGrp = app.selEqu;
        app.menu_title = get_chr_name(app, app.shop_item_list[app.show_chr]);
        kill_menu();
    }

    /// <summary>
    /// Counts the non-negative entries of a four-entry group at scr_hensu[7931 + selUse / 2 * 4];
    /// selUse 3 reads 7935 to 7938. The selection control gets player_max + 1 entries, and
    /// have_item_list holds the five values 0 to 4.
    /// </summary>
    private void menu_tactics_init(GameLib app)
    {
        app.sftKeyChg = 3;
        app.selSys = 0;
        app.selGrp = 0;
        app.selOpt = 0;
        app.player_max = 0;
        int a = 0;
        while (a < 4)
        {
            if (app.scr_hensu[7931 + app.selUse / 2 * 4 + a] >= 0)
            {
                app.player_max++;
            }
            a++;
        }
        sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);
        app.have_item_list_max = 0;
        a = 0;
        while (a < 5)
        {
            app.have_item_list[app.have_item_list_max++] = (short)a;
            a++;
        }
        app.list_camera_cancel = 0;
        app.menu_title = "めいれい";
        tactics_cur_init(app);
        add_menu(new Delegate(this.menu_tactics_ctrl), new Delegate(this.menu_tactics_draw), new Delegate(this.menu_tactics_ret));
    }
}
