/*
 * Handles touch dragging for drag regions and scrolls lists with inertia and snapping, keeping all
 * state in parallel arrays indexed by drag_id. drag_ctrl reads the three touch slots each frame
 * and ties one finger to an id. It reports one of four results: dead-zone or drag movement, a tap
 * on a key grid cell, a key-input cancel, or a flick direction code. drag_button_ctrl calls
 * drag_ctrl and turns the pixel movement into a first-shown list index plus an in-item pixel
 * offset. It also runs inertia decay and the snap animation, then keeps a selected index inside
 * the visible rows. It stores the per-frame add count and offsets, which drag_button_draw_ctrl
 * reads, so the draw call sees this frame's values only if it comes after the control call.
 * drag_button_init and dram_roll_init configure an id's list, and dram_area_set registers a roll's
 * touch areas from that configuration.
 */
using UnityEngine;
using System.Xml.Serialization;

public partial class gameSystem {
    /// <summary>
    /// Per-frame drag reader for one id. It returns 0 when idle, within the dead zone, or after a
    /// plain release. While dragging it returns the current drag mode; KEY_DIR_4 means a tap on a
    /// key cell, KEY_DIR_5 means key input, and the other values are flick codes. The out values
    /// default to 0 for movement and -1 for the key cell and the offsets.
    /// </summary>
    public int drag_ctrl(int drag_id, out int move_add_pos_x, out int move_add_pos_y, out int key_on_area, out int move_ofs_x, out int move_ofs_y, bool flick_on, int flick_time, int dist)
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
        int v;
        int w;
        // x carries the return value and stays 0 unless a branch below sets it.
        int x = 0;
        move_add_pos_x = 0;
        move_add_pos_y = 0;
        key_on_area = -1;
        move_ofs_x = -1;
        move_ofs_y = -1;
        // While either interstitial flag is set, it returns 0 with the outputs at their defaults
        // and leaves every per-id drag array as it was.
        if (this.admob_show_interstitial_flg != 0 || this.cb_show_interstitial_flg != 0)
        {
            return 0;
        }
        if (drag_set_flg[drag_id] == 0)
        {
            return 0;
        }
        // A positive wait count skips that many calls, counting down one per call, before touches
        // are read.
        if (drag_wait[drag_id] > 0)
        {
            drag_wait[drag_id]--;
            return 0;
        }
        // f, g, h, i are the primary rectangle's origin and size; l, p, r, u are the secondary
        // rectangle, which is tested only once a touch slot is bound to this id.
        f = drag_area_x[drag_id];
        g = drag_area_y[drag_id];
        h = drag_area_wh[drag_id];
        i = drag_area_ht[drag_id];
        l = drag_area_x2[drag_id];
        p = drag_area_y2[drag_id];
        r = drag_area_wh2[drag_id];
        u = drag_area_ht2[drag_id];
        drag_reset_flg[drag_id] = 0;
        // Any key input cancels the drag by clearing the start, the slot binding, the mode and the
        // timer. The KEY_DIR_5 result is then handled specially by drag_button_ctrl.
        if ((gameLibWork.joy & DEF_KEY_MOVE) != 0L)
        {
            drag_start_x[drag_id] = -1;
            drag_start_y[drag_id] = -1;
            drag_idx[drag_id] = -1;
            drag_mode[drag_id] = 0;
            drag_time[drag_id] = 0;
            return KEY_DIR_5;
        }
        a = 0;
        // Scans the three touch slots. A slot qualifies when touch_pos_x is set, last_touch_pos_x
        // is -1, and the id is unbound or bound to that slot. Its first-touch point must lie
        // strictly inside the primary rectangle or, once bound, its current point strictly inside
        // the secondary one. If no slot matches, a ends at 3.
        while (a < 3) {
            if (touch_pos_x[a] != -1 && last_touch_pos_x[a] == -1)
            {
                if (drag_idx[drag_id] == -1 || drag_idx[drag_id] == a)
                {
                    if (first_touch_pos_x[a] > f && first_touch_pos_x[a] < f + h && first_touch_pos_y[a] > g && first_touch_pos_y[a] < g + i)
                    {
                        break;
                    }
                    if (drag_idx[drag_id] != -1 && touch_pos_x[a] > l && touch_pos_x[a] < l + r && touch_pos_y[a] > p && touch_pos_y[a] < p + u)
                    {
                        break;
                    }
                }
            }
            ++a;
        }
        if (a < 3) {
            // Binding the slot makes later frames follow the same finger. drag_time counts frames
            // up to 100 and is used for the flick time test on release.
            drag_idx[drag_id] = a;
            if (drag_time[drag_id] < 100)
            {
                drag_time[drag_id]++;
            }
            c = touch_pos_x[a];
            d = touch_pos_y[a];
            drag_end_x[drag_id] = c;
            drag_end_y[drag_id] = d;
            // move_ofs is measured from the primary rectangle's origin, not from the drag start.
            move_ofs_x = c - f;
            move_ofs_y = d - g;
            // On the first frame only the start is recorded, so the movement outputs stay zero.
            if (drag_start_x[drag_id] == -1)
            {
                drag_start_x[drag_id] = c;
                drag_start_y[drag_id] = d;
            }
            else {
                move_add_pos_x = c - drag_start_x[drag_id];
                move_add_pos_y = d - drag_start_y[drag_id];
                // In mode 0, movement is held at zero until the distance from the start reaches
                // dist; the mode then becomes 1 and the full delta is reported. Example with dist
                // 10: a 6 px move reports 0,0, then a 12 px move reports 12 and stays in mode 1.
                if (drag_mode[drag_id] == 0)
                {
                    if (get_distance(drag_start_x[drag_id], drag_start_y[drag_id], c, d) >= dist)
                    {
                        drag_mode[drag_id] = 1;
                    }
                    else {
                        move_add_pos_x = 0;
                        move_add_pos_y = 0;
                    }
                }
            }
            // Returns 0 while inside the dead zone and 1 after leaving it.
            x = drag_mode[drag_id];
        }
        else {
            // No qualifying touch means the finger was released. Mode 0 with a recorded start is a
            // tap.
            if (drag_mode[drag_id] == 0 && drag_start_x[drag_id] != -1)
            {
                move_ofs_x = drag_end_x[drag_id] - f;
                move_ofs_y = drag_end_y[drag_id] - g;
                // Cell b of the key grid sits at column b % xlen and row b / xlen. Its origin is
                // shifted by ofx/ofy, cells step by addx/addy and each is width x height, with
                // strict bounds. Example: xlen 3 and b 4 give column 1, row 1. The first hit wins
                // and makes the call return KEY_DIR_4; with no hit, key_on_area stays -1.
                if (drag_key_area_max[drag_id] > 0)
                {
                    f += drag_key_area_ofx[drag_id];
                    g += drag_key_area_ofy[drag_id];
                    e = drag_key_area_max[drag_id];
                    b = 0;
                    while (b < e)
                    {
                        if (drag_end_x[drag_id] > f + b % drag_key_area_xlen[drag_id] * drag_key_area_addx[drag_id] && drag_end_x[drag_id] < f + b % drag_key_area_xlen[drag_id] * drag_key_area_addx[drag_id] + drag_key_area_width[drag_id] && drag_end_y[drag_id] > g + b / drag_key_area_xlen[drag_id] * drag_key_area_addy[drag_id] && drag_end_y[drag_id] < g + b / drag_key_area_xlen[drag_id] * drag_key_area_addy[drag_id] + drag_key_area_height[drag_id])
                        {
                            key_on_area = b;
                            break;
                        }
                        ++b;
                    }
                    if (key_on_area >= 0)
                    {
                        x = KEY_DIR_4;
                    }
                }
            }
            else if (flick_on && drag_time[drag_id] < flick_time && drag_mode[drag_id] == 1)
            {
                // The release point is the last position of the bound slot.
                a = 0;
                while (a < 3) {
                    if (last_touch_pos_x[a] != -1 && drag_idx[drag_id] == a)
                    {
                        break;
                    }
                    ++a;
                }
                if (a < 3)
                {
                    // v and w are the absolute x and y distances from the start to the release
                    // point, each reduced by its drag_sub_dist value when that is nonzero.
                    v = drag_start_x[drag_id] - last_touch_pos_x[a];
                    if (v < 0)
                    {
                        v *= -1;
                    }
                    w = drag_start_y[drag_id] - last_touch_pos_y[a];
                    if (w < 0)
                    {
                        w *= -1;
                    }
                    if (drag_sub_dist_x[drag_id] != 0)
                    {
                        v -= drag_sub_dist_x[drag_id];
                    }
                    if (drag_sub_dist_y[drag_id] != 0)
                    {
                        w -= drag_sub_dist_y[drag_id];
                    }
                    // If neither axis exceeds KEY_DIR_6, x stays 0. Otherwise the larger axis
                    // decides the direction, and a tie goes to horizontal.
                    if (v > KEY_DIR_6 || w > KEY_DIR_6)
                    {
                        if (v >= w)
                        {
                            // The base codes are 10 for leftward (release not right of start), 2
                            // for rightward, 6 for upward and 14 for downward. A tier is then
                            // added: +3 beyond 100 px, +2 beyond 70, +1 beyond KEY_DIR_16. This
                            // gives 2–5, 10–13, 6–9 and 14–17. Example: a horizontal leftward 80
                            // px gives 12.
                            x = 10;
                            if (drag_start_x[drag_id] - last_touch_pos_x[a] < 0)
                            {
                                x = 2;
                            }
                            if (v > 100)
                            {
                                x += 3;
                            }
                            else if (v > 70)
                            {
                                x += 2;
                            }
                            else if (v > KEY_DIR_16)
                            {
                                x += 1;
                            }
                        }
                        else {
                            x = 6;
                            if (drag_start_y[drag_id] - last_touch_pos_y[a] < 0)
                            {
                                x = 14;
                            }
                            if (w > 100)
                            {
                                x += 3;
                            }
                            else if (w > 70)
                            {
                                x += 2;
                            }
                            else if (w > KEY_DIR_16)
                            {
                                x += 1;
                            }
                        }
                    }
                }
                // The full drag from start to last end position is reported whether or not a flick
                // code was produced.
                move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
                move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
            }
            else if (drag_mode[drag_id] == 1)
            {
                // A plain release after a drag reports the final delta and offset, and x stays 0.
                move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
                move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
                move_ofs_x = drag_end_x[drag_id] - f;
                move_ofs_y = drag_end_y[drag_id] - g;
            }
            // Every release path clears the binding, timer, start, sub distances and mode, so the
            // next touch starts a fresh drag.
            drag_idx[drag_id] = -1;
            drag_time[drag_id] = 0;
            drag_start_x[drag_id] = -1;
            drag_start_y[drag_id] = -1;
            drag_sub_dist_x[drag_id] = 0;
            drag_sub_dist_y[drag_id] = 0;
            drag_mode[drag_id] = 0;
        }
        return x;
    }

    /// <summary>
    /// Configures an id's button list and zeroes all inertia, snap and offset state so no earlier
    /// motion carries over. Mode 0 scrolls by single items of width; any other mode scrolls rows of
    /// retu items of height. dsp_max is stored as gyo and idx as the first shown item.
    /// drag_button_ctrl also needs drag_set_flg for the id, which this does not set.
    /// </summary>
    private void drag_button_init(int drag_id, int mode, int width, int height, int list_all_num, int dsp_max, int retu, int idx)
    {
        drag_btn_mode[drag_id] = mode;
        drag_btn_width[drag_id] = width;
        drag_btn_height[drag_id] = height;
        drag_btn_list_all_num[drag_id] = list_all_num;
        drag_btn_retu[drag_id] = retu;
        drag_btn_gyo[drag_id] = dsp_max;
        drag_btn_stat[drag_id] = 0;
        drag_btn_idx[drag_id] = idx;
        drag_btn_add_idx[drag_id] = 0;
        drag_btn_spdx[drag_id] = 0;
        drag_btn_spdy[drag_id] = 0;
        drag_btn_addx[drag_id] = 0;
        drag_btn_addy[drag_id] = 0;
        drag_btn_hoseix[drag_id] = 0;
        drag_btn_hoseiy[drag_id] = 0;
        drag_btn_hosei_addx[drag_id] = 0;
        drag_btn_hosei_addy[drag_id] = 0;
        drag_btn_add_posx[drag_id] = 0;
        drag_btn_add_posy[drag_id] = 0;
    }

    /// <summary>
    /// Adopts an outside list_start only when the id is idle: stat 0 and no inertia speed or snap
    /// offset. During a drag, inertia or snap, the index that drag_button_ctrl is driving is kept.
    /// </summary>
    private void drag_button_idx_chk(int drag_id, int list_start)
    {
        if (drag_set_flg[drag_id] == 0)
        {
            return;
        }
        if (drag_btn_stat[drag_id] == 0 && drag_btn_spdx[drag_id] == 0 && drag_btn_spdy[drag_id] == 0 && drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0 && list_start != drag_btn_idx[drag_id])
        {
            drag_btn_idx[drag_id] = list_start;
        }
    }

    /// <summary>
    /// Returns 1 while the list is moving and 0 otherwise. Moving means stat is nonzero and not
    /// KEY_DIR_4 (a key tap does not count), or any inertia speed or snap offset is nonzero.
    /// &amp;&amp; binds tighter than ||.
    /// </summary>
    private int drag_button_stat_chk(int drag_id)
    {
        int a;

        a = 0;
        if (drag_set_flg[drag_id] == 0)
        {
            return 0;
        }
        if (drag_btn_stat[drag_id] != 0 && drag_btn_stat[drag_id] != KEY_DIR_4 || (drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0))
        {
            a = 1;
        }
        return a;
    }

    /// <summary>
    /// Per-frame list scroller built on drag_ctrl, with a 7-frame flick window. It updates
    /// drag_btn_idx, the inertia speeds and the snap offsets. It writes the first shown index to
    /// list_start, pulls list_idx into view once movement settles, and stores the add count and
    /// pixel offsets for drag_button_draw_ctrl. It returns the tapped key cell index, or -1.
    /// </summary>
    private int drag_button_ctrl(int drag_id, ref int list_start, ref int list_idx, bool flick_on, int dist)
    {
        int move_add_pos_x;
        int move_add_pos_y;
        int i_ret_work1;
        int i_ret_work2;
        int i_ret_work3;
        int i_ret_work4;
        int i_ret;
        int i_ret2;
        int i_ret_key;
        int width;
        int height;
        int all_num;
        int retu;
        int gyo;
        int flick_idx_add;
        int flick_x;
        int i_work;
        int i_work2;
        int i_work3;
        int i_work4;
        int i_work5;

        i_ret_work1 = 0;
        i_ret_key = -1;
        i_ret2 = 0;
        flick_idx_add = 0;
        flick_x = 0;
        if (drag_set_flg[drag_id] == 0)
        {
            return -1;
        }
        width = drag_btn_width[drag_id];
        height = drag_btn_height[drag_id];
        all_num = drag_btn_list_all_num[drag_id];
        retu = drag_btn_retu[drag_id];
        gyo = drag_btn_gyo[drag_id];
        // stat is cleared first so that the early returns below leave it at 0.
        drag_btn_stat[drag_id] = 0;
        // i_ret_work3 receives the key cell and i_ret the y offset. i_ret_work4 receives the x
        // offset but is overwritten below.
        i_ret_work2 = drag_ctrl(drag_id, out move_add_pos_x, out move_add_pos_y, out i_ret_work3, out i_ret_work4, out i_ret, flick_on, 7, dist);

        // Returns -1 in three cases. The first is key input with no snap pending. The second is a
        // list that fits (all_num <= gyo * retu) unless the result is a tap. The third is a tap on
        // a cell past the list end: for example, all_num 10, idx 8 and cell 2 give 10, so the tap
        // is ignored.
        if (i_ret_work2 == KEY_DIR_5 && drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0 || (all_num <= gyo * retu && i_ret_work2 != KEY_DIR_4 || i_ret_work2 == KEY_DIR_4 && drag_btn_idx[drag_id] + i_ret_work3 >= all_num))
        {
            return -1;
        }
        // Key input while a snap is pending is treated as 0, so the snap branch below keeps
        // running.
        if (i_ret_work2 == KEY_DIR_5)
        {
            i_ret_work2 = 0;
        }
        drag_btn_stat[drag_id] = i_ret_work2;
        // From here i_ret_work4 counts items to add to drag_btn_idx when drawing; in vertical mode
        // it is rows times retu.
        i_ret_work4 = 0;
        // Inertia speeds are fixed point, with 65535 per pixel per frame.
        if (drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0)
        {
            // A new touch during inertia stops it and moves the accumulated offset into the i_ret2
            // path below.
            if (drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1)
            {
                i_ret_work1 = 1;
                i_ret2 = 1;
                flick_idx_add = drag_btn_addx[drag_id];
                flick_x = drag_btn_addy[drag_id];
                drag_btn_spdx[drag_id] = 0;
                drag_btn_spdy[drag_id] = 0;
                drag_btn_addx[drag_id] = 0;
                drag_btn_addy[drag_id] = 0;
            }
            else if (drag_btn_spdx[drag_id] != 0)
            {
                // Each frame adds the whole-pixel speed to the offset and decays the speed to 85%.
                // Example: 30*65535 adds 30, then the next frame adds 25.
                drag_btn_addx[drag_id] += drag_btn_spdx[drag_id] / 65535;
                drag_btn_spdx[drag_id] = drag_btn_spdx[drag_id] * 85 / 100;
                move_add_pos_x = drag_btn_addx[drag_id];
                // Once the speed is under 5 px per frame, the offset becomes whole items plus a
                // snap. With a negative offset, idx grows by |offset| / width. A remainder over
                // half the width steps one more item and snaps back with -10; otherwise it snaps
                // with +10. With width 100, -230 gives idx +2 and hoseix -30; -270 gives idx +3
                // and hoseix 30. C# % keeps the dividend's sign.
                if (drag_btn_spdx[drag_id] / 65535 < 5 && drag_btn_spdx[drag_id] / 65535 > -5)
                {
                    drag_btn_addx[drag_id] = 0;
                    drag_btn_spdx[drag_id] = 0;
                    i_work2 = move_add_pos_x;
                    move_add_pos_x = 0;
                    if (i_work2 < 0 && drag_btn_idx[drag_id] < all_num - gyo)
                    {
                        drag_btn_idx[drag_id] += i_work2 * -1 / width;
                        // Past the last start (all_num - gyo), the index is clamped and no snap is
                        // set.
                        if (drag_btn_idx[drag_id] > all_num - gyo)
                        {
                            drag_btn_idx[drag_id] = all_num - gyo;
                        }
                        else
                        {
                            if (i_work2 * -1 % width > width / 2)
                            {
                                drag_btn_idx[drag_id]++;
                                i_work2 = width + i_work2 % width;
                                drag_btn_hosei_addx[drag_id] = -10;
                            }
                            else {
                                drag_btn_hosei_addx[drag_id] = 10;
                            }
                            drag_btn_hoseix[drag_id] = i_work2 % width;
                            move_add_pos_x = drag_btn_hoseix[drag_id];
                            i_ret_work1 = 1;
                        }
                    }
                    else if (i_work2 > 0 && drag_btn_idx[drag_id] > 0)
                    {
                        // A positive offset lowers idx by one more than the whole items, and the
                        // remainder becomes remainder minus width before the same half-width rule.
                        // With width 100, 230 gives idx -3 and -70; since 70 > 50, idx returns to
                        // -2 with hoseix 30 and step -10. 270 gives idx -3 and hoseix -30 with
                        // step +10.
                        drag_btn_idx[drag_id] += i_work2 * -1 / width - 1;
                        i_work2 = i_work2 % width - width;
                        if (drag_btn_idx[drag_id] < 0)
                        {
                            drag_btn_idx[drag_id] = 0;
                        }
                        else
                        {
                            if (i_work2 * -1 % width > width / 2)
                            {
                                drag_btn_idx[drag_id]++;
                                i_work2 = width + i_work2 % width;
                                drag_btn_hosei_addx[drag_id] = -10;
                            }
                            else {
                                drag_btn_hosei_addx[drag_id] = 10;
                            }
                            drag_btn_hoseix[drag_id] = i_work2 % width;
                            move_add_pos_x = drag_btn_hoseix[drag_id];
                            i_ret_work1 = 1;
                        }
                    }
                }
                else {
                    // Still above the threshold, so the offset is applied this frame.
                    i_ret_work1 = 1;
                }
            }
            else {
                drag_btn_addy[drag_id] += drag_btn_spdy[drag_id] / 65535;
                drag_btn_spdy[drag_id] = drag_btn_spdy[drag_id] * 85 / 100;
                move_add_pos_y = drag_btn_addy[drag_id];
                if (drag_btn_spdy[drag_id] / 65535 < 5 && drag_btn_spdy[drag_id] / 65535 > -5)
                {
                    // The vertical snap step is the remaining speed's absolute pixel value, with a
                    // minimum of 1. For example, a residual of -3 gives a step of 3.
                    i_work4 = drag_btn_spdy[drag_id] / 65535;
                    if (i_work4 < 0)
                    {
                        i_work4 *= -1;
                    }
                    else if (i_work4 == 0)
                    {
                        i_work4 = 1;
                    }
                    drag_btn_addy[drag_id] = 0;
                    drag_btn_spdy[drag_id] = 0;
                    i_work3 = move_add_pos_y;
                    move_add_pos_y = 0;
                    if (i_work3 < 0 && drag_btn_idx[drag_id] < all_num - gyo * retu)
                    {
                        // With a negative vertical offset, whole rows times retu are added, then
                        // always one more row. hoseiy becomes height plus the remainder and moves
                        // toward 0 by -step. Example with height 50, retu 2 and offset -120: idx
                        // +4, then +2, and hoseiy 30.
                        drag_btn_idx[drag_id] += i_work3 * -1 / height * retu;
                        if (drag_btn_idx[drag_id] > all_num - gyo * retu)
                        {
                            drag_btn_idx[drag_id] = all_num - gyo * retu;
                        }
                        else
                        {
                            drag_btn_idx[drag_id] += retu;
                            i_work3 = height + i_work3 % height;
                            drag_btn_hosei_addy[drag_id] = -i_work4;
                            drag_btn_hoseiy[drag_id] = i_work3 % height;
                            move_add_pos_y = drag_btn_hoseiy[drag_id];
                        }
                        i_ret_work1 = 1;
                    }
                    else if (i_work3 > 0 && drag_btn_idx[drag_id] > 0)
                    {
                        // A positive vertical offset moves idx back by the whole rows plus one
                        // row, and hoseiy becomes the remainder minus height, moving by +step.
                        // Example: offset 120 gives idx -6 and hoseiy -30.
                        drag_btn_idx[drag_id] += i_work3 * -1 / height * retu - retu;
                        i_work3 = i_work3 % height - height;
                        if (drag_btn_idx[drag_id] < 0)
                        {
                            drag_btn_idx[drag_id] = 0;
                        }
                        else
                        {
                            drag_btn_hosei_addy[drag_id] = i_work4;
                            drag_btn_hoseiy[drag_id] = i_work3 % height;
                            move_add_pos_y = drag_btn_hoseiy[drag_id];
                        }
                        i_ret_work1 = 1;
                    }
                }
                else {
                    i_ret_work1 = 1;
                }
            }
        }
        else if (drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0)
        {
            // A touch during a snap cancels it and carries the remaining offset through i_ret2 =
            // 2.
            if (drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1)
            {
                i_ret_work1 = 1;
                i_ret2 = 2;
                flick_idx_add = drag_btn_hoseix[drag_id];
                flick_x = drag_btn_hoseiy[drag_id];
                drag_btn_hoseix[drag_id] = 0;
                drag_btn_hoseiy[drag_id] = 0;
                drag_btn_hosei_addx[drag_id] = 0;
                drag_btn_hosei_addy[drag_id] = 0;
            }
            else {
                if (drag_btn_hoseix[drag_id] != 0)
                {
                    // The horizontal snap advances by its step each frame and ends once |hoseix|
                    // is under 10 or reaches width. Example: -30 goes to -20, then -10, then 0,
                    // which clears it.
                    drag_btn_hoseix[drag_id] += drag_btn_hosei_addx[drag_id];
                    i_work = drag_btn_hoseix[drag_id];
                    if (i_work < 0)
                    {
                        i_work *= -1;
                    }
                    if (i_work < 10 || i_work >= width)
                    {
                        drag_btn_hoseix[drag_id] = 0;
                        drag_btn_hosei_addx[drag_id] = 0;
                    }
                    move_add_pos_x = drag_btn_hoseix[drag_id];
                    i_ret_work1 = 1;
                }
                if (drag_btn_hoseiy[drag_id] != 0)
                {
                    // The vertical snap ends once its size is below one step or reaches height.
                    drag_btn_hoseiy[drag_id] += drag_btn_hosei_addy[drag_id];
                    i_work = drag_btn_hoseiy[drag_id];
                    if (i_work < 0)
                    {
                        i_work *= -1;
                    }
                    i_work5 = drag_btn_hosei_addy[drag_id];
                    if (i_work5 < 0)
                    {
                        i_work5 *= -1;
                    }
                    if (i_work < i_work5 || i_work >= height)
                    {
                        drag_btn_hoseiy[drag_id] = 0;
                        drag_btn_hosei_addy[drag_id] = 0;
                    }
                    move_add_pos_y = drag_btn_hoseiy[drag_id];
                    i_ret_work1 = 1;
                }
            }
        }
        else if (i_ret_work2 == 0)
        {
            // A result of 0 with movement is a drag released without a flick, since drag_ctrl
            // reports end minus start on release. The offset is turned into items plus a snap, as
            // when inertia ends, but with a fixed step of 10.
            if (move_add_pos_x != 0 || move_add_pos_y != 0)
            {
                i_work2 = move_add_pos_x;
                i_work5 = move_add_pos_y;
                move_add_pos_x = 0;
                move_add_pos_y = 0;
                if (drag_btn_mode[drag_id] == 0)
                {
                    if (i_work2 < 0 && drag_btn_idx[drag_id] < all_num - gyo)
                    {
                        drag_btn_idx[drag_id] += i_work2 * -1 / width;
                        if (drag_btn_idx[drag_id] > all_num - gyo)
                        {
                            drag_btn_idx[drag_id] = all_num - gyo;
                        }
                        else
                        {
                            if (i_work2 * -1 % width > width / 2)
                            {
                                drag_btn_idx[drag_id]++;
                                i_work2 = width + i_work2 % width;
                                drag_btn_hosei_addx[drag_id] = -10;
                            }
                            else {
                                drag_btn_hosei_addx[drag_id] = 10;
                            }
                            drag_btn_hoseix[drag_id] = i_work2 % width;
                            move_add_pos_x = drag_btn_hoseix[drag_id];
                            i_ret_work1 = 1;
                        }
                    }
                    else if (i_work2 > 0 && drag_btn_idx[drag_id] > 0)
                    {
                        drag_btn_idx[drag_id] += i_work2 * -1 / width - 1;
                        i_work2 = i_work2 % width - width;
                        if (drag_btn_idx[drag_id] < 0)
                        {
                            drag_btn_idx[drag_id] = 0;
                        }
                        else
                        {
                            if (i_work2 * -1 % width > width / 2)
                            {
                                drag_btn_idx[drag_id]++;
                                i_work2 = width + i_work2 % width;
                                drag_btn_hosei_addx[drag_id] = -10;
                            }
                            else {
                                drag_btn_hosei_addx[drag_id] = 10;
                            }
                            drag_btn_hoseix[drag_id] = i_work2 % width;
                            move_add_pos_x = drag_btn_hoseix[drag_id];
                            i_ret_work1 = 1;
                        }
                    }
                }
                else if (i_work5 < 0 && drag_btn_idx[drag_id] < all_num - gyo * retu)
                {
                    drag_btn_idx[drag_id] += i_work5 * -1 / height * retu;
                    if (drag_btn_idx[drag_id] > all_num - gyo * retu)
                    {
                        drag_btn_idx[drag_id] = all_num - gyo * retu;
                    }
                    else
                    {
                        drag_btn_idx[drag_id] += retu;
                        i_work5 = height + i_work5 % height;
                        drag_btn_hosei_addy[drag_id] = -10;
                        drag_btn_hoseiy[drag_id] = i_work5 % height;
                        move_add_pos_y = drag_btn_hoseiy[drag_id];
                        i_ret_work1 = 1;
                    }
                }
                else if (i_work5 > 0 && drag_btn_idx[drag_id] > 0)
                {
                    drag_btn_idx[drag_id] += i_work5 * -1 / height * retu - retu;
                    i_work5 = i_work5 % height - height;
                    if (drag_btn_idx[drag_id] < 0)
                    {
                        drag_btn_idx[drag_id] = 0;
                    }
                    else
                    {
                        drag_btn_hosei_addy[drag_id] = 10;
                        drag_btn_hoseiy[drag_id] = i_work5 % height;
                        move_add_pos_y = drag_btn_hoseiy[drag_id];
                        i_ret_work1 = 1;
                    }
                }
            }
        }
        else if (i_ret_work2 >= 2 && i_ret_work2 <= KEY_DIR_3)
        {
            i_ret_work1 = 3;
        }
        else if (i_ret_work2 == 1)
        {
            i_ret_work1 = 2;
        }
        else if (i_ret_work2 == KEY_DIR_4)
        {
            i_ret_key = i_ret_work3;
        }
        // Folds the saved inertia or snap offset into drag_btn_idx as whole items. It passes the
        // negated remainder to drag_ctrl_start_pos_set, and stat takes the drag mode.
        if (i_ret2 != 0)
        {
            i_work2 = flick_idx_add;
            i_work5 = flick_x;
            i_ret_work1 = 1;
            if (drag_btn_mode[drag_id] == 0)
            {
                drag_btn_idx[drag_id] += i_work2 * -1 / width;
                move_add_pos_x = i_work2 % width;
                drag_ctrl_start_pos_set(drag_id, -move_add_pos_x, 0);
            }
            else
            {
                drag_btn_idx[drag_id] += i_work5 * -1 / height * retu;
                move_add_pos_y = i_work5 % height;
                drag_ctrl_start_pos_set(drag_id, 0, -move_add_pos_y);
            }
            drag_btn_stat[drag_id] = drag_mode[drag_id];
        }
        // Splits the total pixel offset into an item add count and an in-item offset. drag_btn_idx
        // changes only when clamped at an end.
        if (i_ret_work1 != 0)
        {
            i_work2 = move_add_pos_x;
            i_work5 = move_add_pos_y;
            if (drag_btn_mode[drag_id] == 0)
            {
                if (move_add_pos_x < 0)
                {
                    // A negative offset gives add = |offset| / width. Example: width 100 and -230
                    // give add 2 and offset -30. At or beyond all_num - gyo, the index is clamped
                    // and the offset and inertia are cleared. When dragging (2), the start is
                    // moved by the drag delta, which makes it equal the finger's position, so
                    // pulling past the end does not build up.
                    i_ret_work4 = move_add_pos_x * -1 / width;
                    move_add_pos_x %= width;
                    if (drag_btn_idx[drag_id] + i_ret_work4 >= all_num - gyo)
                    {
                        move_add_pos_x = 0;
                        drag_btn_idx[drag_id] = all_num - gyo;
                        i_ret_work4 = 0;
                        drag_btn_addx[drag_id] = 0;
                        drag_btn_spdx[drag_id] = 0;
                        if (i_ret_work1 == 2)
                        {
                            drag_start_x[drag_id] = i_work2 + drag_start_x[drag_id];
                            drag_start_y[drag_id] = i_work5 + drag_start_y[drag_id];
                        }
                    }
                }
                else if (move_add_pos_x > 0)
                {
                    // A positive offset shows the previous item shifted left. Example: width 100
                    // and 30 give add -1 and offset -70.
                    i_ret_work4 = move_add_pos_x * -1 / width - 1;
                    move_add_pos_x = move_add_pos_x % width - width;
                    if (drag_btn_idx[drag_id] + i_ret_work4 < 0)
                    {
                        move_add_pos_x = 0;
                        drag_btn_idx[drag_id] = 0;
                        i_ret_work4 = 0;
                        drag_btn_addx[drag_id] = 0;
                        drag_btn_spdx[drag_id] = 0;
                        if (i_ret_work1 == 2)
                        {
                            drag_start_x[drag_id] = i_work2 + drag_start_x[drag_id];
                            drag_start_y[drag_id] = i_work5 + drag_start_y[drag_id];
                        }
                    }
                }
                // A flick seeds inertia. Codes from 10 up to KEY_DIR_SC_DN get a negative speed
                // and 2–5 a positive one, of KEY_DIR_6 plus 10 per tier pixels per frame. addx
                // starts from the drag offset. Example: code 12 gives -(KEY_DIR_6 + 20) * 65535.
                if (i_ret_work2 >= 10 && i_ret_work2 <= KEY_DIR_SC_DN)
                {
                    drag_btn_spdx[drag_id] = -(KEY_DIR_6 + (i_ret_work2 - 10) * 10) * 65535;
                    drag_btn_addx[drag_id] = i_work2;
                }
                else if (i_ret_work2 >= 2 && i_ret_work2 <= 5)
                {
                    drag_btn_spdx[drag_id] = (KEY_DIR_6 + (i_ret_work2 - 2) * 10) * 65535;
                    drag_btn_addx[drag_id] = i_work2;
                }
            }
            else
            {
                if (move_add_pos_y < 0)
                {
                    i_ret_work4 = move_add_pos_y * -1 / height * retu;
                    move_add_pos_y %= height;
                    // The bottom limit rounds all_num up to whole rows: all_num 7 and retu 3 give
                    // 9, so the last start is 9 - gyo * 3.
                    i_work = (all_num + (retu - 1)) / retu * retu;
                    if (drag_btn_idx[drag_id] + i_ret_work4 >= i_work - gyo * retu)
                    {
                        move_add_pos_y = 0;
                        drag_btn_idx[drag_id] = i_work - gyo * retu;
                        i_ret_work4 = 0;
                        drag_btn_addy[drag_id] = 0;
                        drag_btn_spdy[drag_id] = 0;
                        if (i_ret_work1 == 2)
                        {
                            drag_start_x[drag_id] = i_work2 + drag_start_x[drag_id];
                            drag_start_y[drag_id] = i_work5 + drag_start_y[drag_id];
                        }
                    }
                }
                else if (move_add_pos_y > 0)
                {
                    i_ret_work4 = move_add_pos_y * -1 / height * retu - retu;
                    move_add_pos_y = move_add_pos_y % height - height;
                    if (drag_btn_idx[drag_id] + i_ret_work4 < 0)
                    {
                        move_add_pos_y = 0;
                        drag_btn_idx[drag_id] = 0;
                        i_ret_work4 = 0;
                        drag_btn_addy[drag_id] = 0;
                        drag_btn_spdy[drag_id] = 0;
                        if (i_ret_work1 == 2)
                        {
                            drag_start_x[drag_id] = i_work2 + drag_start_x[drag_id];
                            drag_start_y[drag_id] = i_work5 + drag_start_y[drag_id];
                        }
                    }
                }
                // Upward codes 6–9 seed a negative speed and downward codes 14 to KEY_DIR_3 a
                // positive one.
                if (i_ret_work2 >= 6 && i_ret_work2 <= 9)
                {
                    drag_btn_spdy[drag_id] = -(KEY_DIR_6 + (i_ret_work2 - 6) * 10) * 65535;
                    drag_btn_addy[drag_id] = i_work5;
                }
                else if (i_ret_work2 >= 14 && i_ret_work2 <= KEY_DIR_3)
                {
                    drag_btn_spdy[drag_id] = (KEY_DIR_6 + (i_ret_work2 - 14) * 10) * 65535;
                    drag_btn_addy[drag_id] = i_work5;
                }
            }
        }
        list_start = drag_btn_idx[drag_id];
        // Only once no pixel offset remains is list_idx pulled inside the visible rows.
        if (move_add_pos_x == 0 && move_add_pos_y == 0)
        {
            // Above the view, list_idx moves to the first visible row and keeps its column
            // list_idx % retu. Below the view, it moves up by enough whole rows. Example: view
            // start 0, gyo 3 and retu 2 show items 0–5, so 9 moves up (9 - 6) / 2 + 1 = 2 rows to
            // 5.
            if (list_idx < list_start + i_ret_work4)
            {
                list_idx = list_start + i_ret_work4 + list_idx % retu;
            }
            else if (list_idx >= list_start + i_ret_work4 + gyo * retu)
            {
                list_idx = list_idx - ((list_idx - (list_start + i_ret_work4 + gyo * retu)) / retu + 1) * retu;
            }
        }
        // These three values are what drag_button_draw_ctrl reads.
        drag_btn_add_idx[drag_id] = i_ret_work4;
        drag_btn_add_posx[drag_id] = move_add_pos_x;
        drag_btn_add_posy[drag_id] = move_add_pos_y;
        return i_ret_key;
    }

    /// <summary>
    /// While stat is 1 or inertia or a snap is active, it adds the stored offset to x in mode 0 or
    /// to y otherwise. It then sets list_start to drag_btn_idx plus the add count and returns 1.
    /// When nothing is moving, it returns 0 and leaves all three refs unchanged.
    /// </summary>
    private int drag_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int list_start)
    {
        int i_ret2;
        int i_ret3;
        int i_ret4;
        int all_num;
        int retu;
        int dram_kesu_x;
        int dram_kesu_y;
        int gyo;

        i_ret2 = 0;
        if (drag_set_flg[drag_id] == 0)
        {
            return 0;
        }
        all_num = drag_btn_list_all_num[drag_id];
        retu = drag_btn_retu[drag_id];
        gyo = drag_btn_gyo[drag_id];
        i_ret3 = drag_btn_idx[drag_id];
        i_ret3 += drag_btn_add_idx[drag_id];
        if (drag_btn_mode[drag_id] == 0)
        {
            i_ret4 = gyo;
            if (drag_btn_add_posx[drag_id] != 0 || drag_btn_add_posy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0)
            {
                i_ret4++;
            }
        }
        else
        {
            i_ret4 = gyo * retu;
            if (drag_btn_add_posx[drag_id] != 0 || drag_btn_add_posy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0)
            {
                i_ret4 += retu;
            }
        }
        // Only the axis of the list's mode receives an offset; the other stays 0.
        dram_kesu_y = dram_kesu_x = 0;
        if (drag_btn_stat[drag_id] == 1 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0)
        {
            if (drag_btn_mode[drag_id] == 0)
            {
                dram_kesu_x = drag_btn_add_posx[drag_id];
            }
            else
            {
                dram_kesu_y = drag_btn_add_posy[drag_id];
            }
            i_ret2 = 1;
        }
        if (i_ret2 != 0 || drag_btn_stat[drag_id] == 1)
        {
            x = x + dram_kesu_x;
            y = y + dram_kesu_y;
            list_start = drag_btn_idx[drag_id] + drag_btn_add_idx[drag_id];
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Sets up a single-column roll (retu 1) over caller-owned item arrays, otherwise like
    /// drag_button_init. If the count is not above dsp_max, the first j items are appended
    /// repeatedly until it is. Example: 2 items with dsp_max 5 grow 2, then 4, then 6. The arrays
    /// need room for this, and the string and icon lists may be null.
    /// </summary>
    private void dram_roll_init(int drag_id, int mode, int dram_width, int dram_height, short[] dram_list, string[] dram_str_list, short[] dram_icon_list, int width, int height, int list_all_num, int dsp_max, int idx, int select_idx)
    {
        int i;
        int j;
        int all_num;

        all_num = list_all_num;
        if (list_all_num <= dsp_max)
        {
            j = list_all_num;
            while (list_all_num <= dsp_max)
            {
                // Each pass copies the original first j entries, so the appended blocks repeat the
                // list in order.
                for (i = 0; i < j; ++i)
                {
                    dram_list[i + list_all_num] = dram_list[i];
                    if (dram_str_list != null)
                    {
                        dram_str_list[i + list_all_num] = dram_str_list[i];
                    }
                    if (dram_icon_list != null)
                    {
                        dram_icon_list[i + list_all_num] = dram_icon_list[i];
                    }
                }
                list_all_num += (short) j;
            }
        }
        drag_btn_mode[drag_id] = mode;
        drag_btn_width[drag_id] = width;
        drag_btn_height[drag_id] = height;
        drag_btn_list_all_num[drag_id] = list_all_num;
        drag_btn_retu[drag_id] = 1;
        drag_btn_gyo[drag_id] = dsp_max;
        // A negative idx is counted once from the end: -1 with 6 items becomes 5.
        if (idx < 0)
        {
            idx += list_all_num;
        }
        drag_btn_stat[drag_id] = 0;
        drag_btn_idx[drag_id] = idx;
        drag_btn_add_idx[drag_id] = 0;
        drag_btn_spdx[drag_id] = 0;
        drag_btn_spdy[drag_id] = 0;
        drag_btn_addx[drag_id] = 0;
        drag_btn_addy[drag_id] = 0;
        drag_btn_hoseix[drag_id] = 0;
        drag_btn_hoseiy[drag_id] = 0;
        drag_btn_hosei_addx[drag_id] = 0;
        drag_btn_hosei_addy[drag_id] = 0;
        drag_btn_add_posx[drag_id] = 0;
        drag_btn_add_posy[drag_id] = 0;
        drag_btn_select_idx[drag_id] = select_idx;
        drag_btn_select_roll_cnt[drag_id] = 0;
        // The array references are stored, so the duplicated entries live in the caller's arrays.
        this.dram_roll_list[drag_id] = dram_list;
        this.dram_roll_str_list[drag_id] = dram_str_list;
        this.dram_roll_icon_list[drag_id] = dram_icon_list;
        this.dram_roll_width[drag_id] = dram_width;
        this.dram_roll_height[drag_id] = dram_height;
        this.dram_roll_move_flg[drag_id] = 0;
        // all_num is the count before duplication, so the move flag is set only for a list that
        // originally had 1 entry.
        if (all_num == 1)
        {
            this.dram_roll_move_flg[drag_id] = 1;
        }
    }

    public void dram_area_set(int drag_id, int x, int y, int x2, int y2, int wh2, int ht2)
    {
        // Reads the sizes stored by dram_roll_init, so that must run first. (dram_roll_width -
        // item width) / 2 is half the horizontal slack. The vertical value puts the middle of gyo
        // items at the roll's vertical center: height 300, item 60 and gyo 5 give 150 - 30 - 120 =
        // 0.
        drag_area_set_sub(drag_id, x, y, dram_roll_width[drag_id], dram_roll_height[drag_id], x2, y2, wh2, ht2, (dram_roll_width[drag_id] - drag_btn_width[drag_id]) / 2, dram_roll_height[drag_id] / 2 - drag_btn_height[drag_id] / 2 - drag_btn_height[drag_id] * (drag_btn_gyo[drag_id] / 2), drag_btn_gyo[drag_id], 1, drag_btn_width[drag_id], drag_btn_height[drag_id], 0, drag_btn_height[drag_id]);
    }
}
