public partial class gameSystem
{
	/// <summary>
	/// Runs one frame of a scrolling "drum" list for slot drag_id. Input comes from drag_ctrl, and
	/// the method takes one of three states: inertia (a nonzero drag_btn_spdx/spdy), snapping (a
	/// nonzero drag_btn_hoseix/hoseiy), or idle. It writes the top index to list_start, and the
	/// selected index to list_idx when nothing is offset. It also stores the pending index shift
	/// and pixel offset in drag_btn_add_idx/add_posx/add_posy, which dram_button_draw_ctrl reads.
	/// The return value is ans only when a KEY_DIR_4 result reaches the idle branch; in every other
	/// case it is -1.
	/// </summary>
	int dram_button_ctrl(int drag_id, ref int list_start, ref int list_idx, bool flick_on, long key)
	{
		int dir;
		int ans = 0;
		int sx, sy;
		int wh, ht;
		int all_num;
		int max_retu;
		int max_gyo;
		int tmp_x;
		int tmp_y;
		int tmp2_x;
		int tmp2_y;
		int tmp;
		int line_num;
		int scroll_flg = 0;
		int ret = -1;

		int end_tmp_mode = 0;
		int end_tmp_x = 0;

		int set_mode = 0;
		int page_flg = 0;

		// An unset slot returns before any ref parameter is written, so the caller's list_start
		// and list_idx keep their old values.
		if (drag_set_flg[drag_id] == 0)
		{
			return -1;
		}

		wh = drag_btn_width[drag_id];
		ht = drag_btn_height[drag_id];
		all_num = drag_btn_list_all_num[drag_id];
		max_retu = drag_btn_retu[drag_id];
		max_gyo = drag_btn_gyo[drag_id];

		// The status is cleared before drag_ctrl runs, so every early return below leaves the
		// status at 0.
		drag_btn_stat[drag_id] = 0;

		dir = drag_ctrl(drag_id, out tmp_x, out tmp_y, out ans, out sx, out sy, flick_on, 7, 6);
		
		// A list that fits on screen cannot scroll, and neither can one whose roll flag is set;
		// only KEY_DIR_4 passes through. For example, 6 items shown as 2 columns by 3 rows exit
		// here on a drag.
		if ((all_num <= (max_gyo * max_retu) && dir != KEY_DIR_4) ||
			(dram_roll_move_flg[drag_id] != 0 && dir != KEY_DIR_4))
		{
			return -1;
		}

		// This filters a KEY_DIR_4 against the current selection. With the roll flag set, ans must
		// equal the selection. Otherwise ans must be within one of it. For example, with a
		// selection of 3, an ans of 2, 3 or 4 keeps the input, while 5 turns it into no input.
		if (dir == KEY_DIR_4 && drag_btn_select_idx[drag_id] != -1)
		{
			if ((dram_roll_move_flg[drag_id] != 0 && drag_btn_select_idx[drag_id] != ans) ||
				(dram_roll_move_flg[drag_id] == 0 &&
				(drag_btn_select_idx[drag_id] - 1 > ans || drag_btn_select_idx[drag_id] + 1 < ans)))
			{
				dir = 0;
			}
		}
		else if (dir == KEY_DIR_5)
		{
			dir = 0;
		}

		drag_btn_stat[drag_id] = dir;

		tmp = 0;

		// Inertia state. If a new drag has started, the inertia stops and the current offsets are
		// stashed, x in end_tmp_mode and y in end_tmp_x. set_mode=1 hands them to the fold-in step
		// further down.
		if (drag_btn_spdx[drag_id] != 0 ||
			drag_btn_spdy[drag_id] != 0)
		{
			if (drag_start_x[drag_id] != -1 ||
				drag_start_y[drag_id] != -1)
			{
				scroll_flg = 1;
				set_mode = 1;
				end_tmp_mode = drag_btn_addx[drag_id];
				end_tmp_x = drag_btn_addy[drag_id];
				drag_btn_spdx[drag_id] = 0;
				drag_btn_spdy[drag_id] = 0;
				drag_btn_addx[drag_id] = 0;
				drag_btn_addy[drag_id] = 0;
				drag_btn_select_roll_cnt[drag_id] = 0;
			}
			else if (drag_btn_spdx[drag_id] != 0)
			{
				// Horizontal inertia adds the speed to the offset each frame and moves the speed 5
				// toward zero. A start speed of 30 runs 30, 25, ... 5, 0.
				drag_btn_addx[drag_id] += drag_btn_spdx[drag_id];

				if (drag_btn_spdx[drag_id] > 0)
				{
					drag_btn_spdx[drag_id] -= 5;
				}
				else if (drag_btn_spdx[drag_id] < 0)
				{
					drag_btn_spdx[drag_id] += 5;
				}

				tmp_x = drag_btn_addx[drag_id];

				// Once the speed is below 5 in size, the accumulated offset is settled into whole
				// items plus a snap remainder.
				if (drag_btn_spdx[drag_id] < 5 &&
					drag_btn_spdx[drag_id] > -5)
				{
					drag_btn_addx[drag_id] = 0;
					drag_btn_spdx[drag_id] = 0;
					tmp2_x = tmp_x;
					tmp_x = 0;

					// With a leftward offset, the index advances by whole widths, clamped to
					// all_num-max_gyo. A remainder over half a width advances one more item and
					// snaps back. With wh=100 and an offset of -250, the index goes up 2, hoseix
					// is -50 and the step is +10. With -280, the index goes up 3, hoseix is 20 and
					// the step is -10.
					if (tmp2_x < 0 && drag_btn_idx[drag_id] < all_num-max_gyo )
					{
						drag_btn_idx[drag_id] += tmp2_x * -1/wh;
						if ( drag_btn_idx[drag_id] > all_num-max_gyo )
						{
							drag_btn_idx[drag_id] = all_num-max_gyo;
						}
						else
						{
							if ( tmp2_x*-1%wh > wh/2 )
							{
								drag_btn_idx[drag_id] += 1;
								tmp2_x = wh + tmp2_x%wh;
								drag_btn_hosei_addx[drag_id] = -10;
							}
							else
							{
								drag_btn_hosei_addx[drag_id] = 10;
							}

							drag_btn_hoseix[drag_id] = tmp2_x%wh;
							tmp_x = drag_btn_hoseix[drag_id];
							scroll_flg = 1;
						}
					}
					else if (tmp2_x > 0 && drag_btn_idx[drag_id] > 0)
					{
						drag_btn_idx[drag_id] += tmp2_x*-1/wh -1;
						tmp2_x = tmp2_x%wh - wh;
						if (drag_btn_idx[drag_id] < 0)
						{
							drag_btn_idx[drag_id] = 0;
						}
						else
						{
							if ( tmp2_x*-1%wh > wh/2 )
							{
								drag_btn_idx[drag_id] += 1;
								tmp2_x = wh + tmp2_x%wh;
								drag_btn_hosei_addx[drag_id] = -10;
							}
							else
							{
								drag_btn_hosei_addx[drag_id] = 10;
							}

							drag_btn_hoseix[drag_id] = tmp2_x%wh;
							tmp_x = drag_btn_hoseix[drag_id];
							scroll_flg = 1;
						}
					}
				}
				else
				{
					scroll_flg = 1;
				}
			}
			else
			{
				// Vertical speed is scaled by 65535. Each frame the offset moves by the whole part
				// of the speed, and the speed then decays to 85%.
				drag_btn_addy[drag_id] += drag_btn_spdy[drag_id]/65535;
				drag_btn_spdy[drag_id] = drag_btn_spdy[drag_id] * 85/100;

				tmp_y = drag_btn_addy[drag_id];

				if (drag_btn_spdy[drag_id]/65535 < 5 &&
					drag_btn_spdy[drag_id]/65535 > -5)
				{
					// pls is the size of the speed that is left, but at least 1. It becomes the
					// per-frame step of the vertical snap.
					int pls;
					pls = drag_btn_spdy[drag_id]/65535;
					if (pls < 0) pls*=-1;
					else if (pls == 0) pls=1;

					drag_btn_addy[drag_id] = 0;
					drag_btn_spdy[drag_id] = 0;

					tmp2_y = tmp_y;
					tmp_y = 0;

					// An upward offset advances by whole rows of max_retu items, and a partial row
					// counts as one more. The index wraps past all_num, so the vertical list is
					// circular. With ht=50, max_retu=2 and an offset of -120, the index goes up 6
					// and hoseiy is 30, which shrinks by pls each frame.
					if (tmp2_y < 0)
					{
						drag_btn_idx[drag_id] += tmp2_y*-1/ht*max_retu;
						if ( tmp2_y%ht != 0)
						{
							drag_btn_idx[drag_id] += max_retu;
						}

						tmp2_y = ht + tmp2_y%ht;
						drag_btn_hosei_addy[drag_id] = -pls;

						if (drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id])
						{
							drag_btn_idx[drag_id] -= drag_btn_list_all_num[drag_id];
						}

						drag_btn_hoseiy[drag_id] = tmp2_y%ht;
						tmp_y = drag_btn_hoseiy[drag_id];
						scroll_flg = 1;
					}
					else if (tmp2_y > 0)
					{
						// A downward offset moves back by whole rows plus one for a partial row,
						// wrapping below zero by all_num. With ht=50, max_retu=2 and an offset of
						// 70, the index drops 4 and hoseiy is -30, which climbs by pls.
						if ( drag_btn_idx[drag_id] > 0 || drag_btn_add_idx[drag_id] < 0 )
						{
							if (tmp2_y % ht == 0)
							{
								drag_btn_idx[drag_id] += tmp2_y*-1/ht*max_retu;
							}
							else
							{
								drag_btn_idx[drag_id] += tmp2_y*-1/ht*max_retu - max_retu;
							}

							tmp2_y = tmp2_y%(ht) - ht;

							if (drag_btn_idx[drag_id] < 0)
							{
								drag_btn_idx[drag_id] += drag_btn_list_all_num[drag_id];
							}

							drag_btn_hosei_addy[drag_id] = pls;
							drag_btn_hoseiy[drag_id] = tmp2_y%ht;
							tmp_y = drag_btn_hoseiy[drag_id];
							scroll_flg = 1;
						}
					}
				}
				else
				{
					scroll_flg = 1;
				}
			}
		}
		else if (drag_btn_hoseix[drag_id] != 0 ||
				 drag_btn_hoseiy[drag_id] != 0)
		{
			if (drag_start_x[drag_id] != -1 ||
				drag_start_y[drag_id] != -1)
			{
				scroll_flg = 1;
				set_mode = 2;
				end_tmp_mode = drag_btn_hoseix[drag_id];
				end_tmp_x = drag_btn_hoseiy[drag_id];
				drag_btn_hoseix[drag_id] = 0;
				drag_btn_hoseiy[drag_id] = 0;
				drag_btn_hosei_addx[drag_id] = 0;
				drag_btn_hosei_addy[drag_id] = 0;
				drag_btn_select_roll_cnt[drag_id] = 0;
			}
			else
			{
				if (drag_btn_hoseix[drag_id] != 0)
				{
					// The x snap stops once its size falls below 10 or reaches a full width. That
					// means the step of ±10 always lands at or past zero.
					drag_btn_hoseix[drag_id] += drag_btn_hosei_addx[drag_id];
					tmp_x = drag_btn_hoseix[drag_id];

					if (tmp_x < 0)
					{
						tmp_x*=-1;
					}

					if (tmp_x < 10 || tmp_x >= wh)
					{
						drag_btn_hoseix[drag_id] = 0;
						drag_btn_hosei_addx[drag_id] = 0;
					}

					tmp_x = drag_btn_hoseix[drag_id];
					scroll_flg = 1;
				}

				if (drag_btn_hoseiy[drag_id] != 0)
				{
					// The y snap stops once its size is below the step size or reaches a full row
					// height.
					drag_btn_hoseiy[drag_id] += drag_btn_hosei_addy[drag_id];
					tmp_y = drag_btn_hoseiy[drag_id];

					if (tmp_y < 0)
					{
						tmp_y*=-1;
					}

					tmp2_y = drag_btn_hosei_addy[drag_id];
					if (tmp2_y < 0)
					{
						tmp2_y*=-1;
					}

					if (tmp_y < tmp2_y || tmp_y >= ht)
					{
						drag_btn_hoseiy[drag_id] = 0;
						drag_btn_hosei_addy[drag_id] = 0;
					}

					tmp_y = drag_btn_hoseiy[drag_id];
					scroll_flg = 1;
				}
			}
		}
		else
		{
			// Idle state. A roll that was started by tapping a neighbour item (see the roll count
			// set below) ends here. The selection is re-issued as a KEY_DIR_4 tap, so the return
			// value becomes drag_btn_select_idx.
			if (drag_btn_select_roll_cnt[drag_id] > 0)
			{
				drag_btn_select_roll_cnt[drag_id] = 0;
				ans = drag_btn_select_idx[drag_id];

				drag_btn_stat[drag_id] = KEY_DIR_4;
				dir = KEY_DIR_4;
			}

			if (dir == 0 ||
				(dir == KEY_DIR_4 && drag_btn_select_idx[drag_id] != -1 &&
				(drag_btn_select_idx[drag_id] - 1 >= ans ||
				 drag_btn_select_idx[drag_id] + 1 <= ans)))
			{
				// A key bit of 1 or 8 with no offset pending pages one row, +10 for bit 1 and -10
				// otherwise. page_flg forces a whole-row step further down.
				if ((key & 9L) != 0 && tmp_x == 0 && tmp_y == 0)
				{
					if ((key & 1L) != 0) tmp_y = 10;
					else tmp_y = -10;

					page_flg = 1;
				}
				else if (dir == KEY_DIR_4 &&
							drag_btn_select_idx[drag_id] != -1)
				{
					if (drag_btn_select_idx[drag_id] - 1 >= ans)
					{
						tmp_y = 10;
					}
					else if (drag_btn_select_idx[drag_id] + 1 <= ans)
					{
						tmp_y = -10;
					}

					page_flg = 1;
					dir = 0;

					drag_btn_stat[drag_id] = dir;
					drag_btn_select_roll_cnt[drag_id] = 1;
				}

				if (tmp_x != 0 || tmp_y != 0)
				{
					tmp2_x = tmp_x;
					tmp2_y = tmp_y;
					tmp_x = 0;
					tmp_y = 0;
					// 通常リスト(横)
					if (drag_btn_mode[drag_id] == 0)
					{
						if (tmp2_x < 0 && drag_btn_idx[drag_id] < all_num-max_gyo )
						{
							drag_btn_idx[drag_id] += tmp2_x * -1/wh;
							if (drag_btn_idx[drag_id] > all_num-max_gyo)
							{
								drag_btn_idx[drag_id] = all_num-max_gyo;
							}
							else
							{
								if ( tmp2_x*-1%wh > wh/2 )
								{
									drag_btn_idx[drag_id] += 1;
									tmp2_x = wh + tmp2_x%wh;
									drag_btn_hosei_addx[drag_id] = -10;
								}
								else
								{
									drag_btn_hosei_addx[drag_id] = 10;
								}

								drag_btn_hoseix[drag_id] = tmp2_x%wh;
								tmp_x = drag_btn_hoseix[drag_id];
								scroll_flg = 1;
							}
						}
						else if (tmp2_x > 0 && drag_btn_idx[drag_id] > 0)
						{
							drag_btn_idx[drag_id] += tmp2_x*-1/wh -1;
							tmp2_x = tmp2_x%wh - wh;
							if (drag_btn_idx[drag_id] < 0)
							{
								drag_btn_idx[drag_id] = 0;
							}
							else
							{
								if ( tmp2_x*-1%wh > wh/2 )
								{
									drag_btn_idx[drag_id] += 1;
									tmp2_x = wh + tmp2_x%wh;
									drag_btn_hosei_addx[drag_id] = -10;
								}
								else
								{
									drag_btn_hosei_addx[drag_id] = 10;
								}

								drag_btn_hoseix[drag_id] = tmp2_x%wh;
								tmp_x = drag_btn_hoseix[drag_id];
								scroll_flg = 1;
							}
						}
					}
					//	縦リスト
					else
					{
						if (tmp2_y < 0)
						{
							drag_btn_idx[drag_id] += tmp2_y*-1/ht*max_retu;
							// In the vertical list, a remainder over half a row, or any page step,
							// moves a full row. A page of -10 with ht=50 and max_retu=2 moves the
							// index 2 ahead and sets hoseiy to 40. The snap then animates 40, 30,
							// 20, 10, 0.
							if (tmp2_y*-1%ht > ht/2 || page_flg != 0)
							{
								if ( tmp2_y%ht != 0)
								{
									drag_btn_idx[drag_id] += max_retu;
								}

								if (drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id])
								{
									drag_btn_idx[drag_id] -= drag_btn_list_all_num[drag_id];
								}

								tmp2_y = ht + tmp2_y%ht;
								drag_btn_hosei_addy[drag_id] = -10;
							}
							else
							{
								drag_btn_hosei_addy[drag_id] = 10;
							}

							drag_btn_hoseiy[drag_id] = tmp2_y%ht;
							tmp_y = drag_btn_hoseiy[drag_id];
							scroll_flg = 1;
						}
						else if (tmp2_y > 0)
						{
							if (tmp2_y % ht == 0)
							{
								drag_btn_idx[drag_id] += tmp2_y*-1/ht*max_retu;
							}
							else
							{
								drag_btn_idx[drag_id] += tmp2_y*-1/ht*max_retu - max_retu;
							}

							tmp2_y = tmp2_y%(ht) - ht;
							if (drag_btn_idx[drag_id] < 0)
							{
								drag_btn_idx[drag_id] += drag_btn_list_all_num[drag_id];
							}

							// Without paging, a remainder over half a row gives one row back and
							// snaps the other way. A page of +10 instead moves the index 2 back
							// and leaves hoseiy at -40.
							if (tmp2_y*-1%ht > ht/2 && page_flg == 0)
							{
								drag_btn_idx[drag_id] += max_retu;

								tmp2_y = ht + tmp2_y%ht;
								drag_btn_hosei_addy[drag_id] = -10;
							}
							else
							{
								drag_btn_hosei_addy[drag_id] = 10;
							}

							drag_btn_hoseiy[drag_id] = tmp2_y%ht;
							tmp_y = drag_btn_hoseiy[drag_id];
							scroll_flg = 1;
						}
					}
				}
			}
			else if (dir >= 2 && dir <= 17)
			{
				scroll_flg = 3;
			}
			else if (dir == 1)
			{
				scroll_flg = 2;
			}
			else if (dir == KEY_DIR_4)
			{
				ret = ans;
			}
		}

		// A drag that interrupted inertia or a snap folds the stashed offset into the index. The
		// negated remainder goes to drag_ctrl_start_pos_set so the drag picks up from the spot
		// that was on screen. The wrap below adds or subtracts all_num only once.
		if (set_mode != 0)
		{
			tmp2_x = end_tmp_mode;
			tmp2_y = end_tmp_x;

			scroll_flg = 1;

			if (drag_btn_mode[drag_id] == 0)
			{
				drag_btn_idx[drag_id] += tmp2_x*-1/wh;
				tmp_x = tmp2_x%wh;
				drag_ctrl_start_pos_set(drag_id,-tmp_x,0);
			}
			else
			{
				drag_btn_idx[drag_id] += tmp2_y*-1/ht*max_retu;
				tmp_y = tmp2_y%ht;
				drag_ctrl_start_pos_set(drag_id,0,-tmp_y);
			}

			if (drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id])
			{
				drag_btn_idx[drag_id] -= drag_btn_list_all_num[drag_id];
			}
			else if (drag_btn_idx[drag_id] < 0)
			{
				drag_btn_idx[drag_id] += drag_btn_list_all_num[drag_id];
			}

			drag_btn_stat[drag_id] = drag_mode[drag_id];
		}

		// The live offset is turned into an index shift (tmp) plus a pixel offset for drawing, and
		// the ends are clamped. With scroll_flg 2, the drag origin moves by the offset so the
		// finger stays pinned at a clamp.
		if (scroll_flg != 0)
		{
			tmp2_x = tmp_x;
			tmp2_y = tmp_y;

			if (drag_btn_mode[drag_id] == 0)
			{
				if (tmp_x < 0)
				{
					tmp = tmp_x*-1/wh;
					tmp_x %= wh;

					if (drag_btn_idx[drag_id]+tmp >= all_num-max_gyo)
					{
						tmp_x = 0;
						drag_btn_idx[drag_id] = all_num-max_gyo;
						tmp = 0;
						if (scroll_flg == 2)
						{
							drag_start_x[drag_id] = tmp2_x + drag_start_x[drag_id];
							drag_start_y[drag_id] = tmp2_y + drag_start_y[drag_id];
						}
					}
				}
				else if (tmp_x > 0)
				{
					tmp = tmp_x*-1/wh -1;
					tmp_x = tmp_x%wh - wh;
					if (drag_btn_idx[drag_id]+tmp < 0)
					{
						tmp_x = 0;
						drag_btn_idx[drag_id] = 0;
						tmp = 0;
						if (scroll_flg == 2)
						{
							drag_start_x[drag_id] = tmp2_x + drag_start_x[drag_id];
							drag_start_y[drag_id] = tmp2_y + drag_start_y[drag_id];
						}
					}
				}

				// Flick codes 10 to 13 start leftward inertia at -30, and code 11 doubles it to
				// -60. Codes 2 to 5 mirror this at +30, and code 3 gives 60. The current offset
				// seeds drag_btn_addx.
				if (dir >= 10 && dir <= 13)
				{
					drag_btn_spdx[drag_id] = -30;
					if ( dir == 11 )
					{
						drag_btn_spdx[drag_id]*=2;
					}
					drag_btn_addx[drag_id] = tmp2_x;
				}
				else if (dir >= 2 && dir <= 5)
				{
					drag_btn_spdx[drag_id] = 30;
					if ( dir == 3 )
					{
						drag_btn_spdx[drag_id]*=2;
					}
					drag_btn_addx[drag_id] = tmp2_x;
				}
			}
			else
			{
				// 縦リスト
				if (tmp_y < 0)
				{
					tmp = tmp_y*-1/ht*max_retu;
					tmp_y %= ht;
					// line_num rounds all_num up to whole rows, so 7 items in 2 columns give 8.
					// The vertical clamps act only while inertia is running.
					line_num = ((all_num + (max_retu-1)) / max_retu) * max_retu;

					if ( drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0)
					{
						// The upper stop lets the list run until about half a screen of rows
						// remains. With line_num=8, max_gyo=5 and max_retu=2, inertia stops at an
						// index of 8-3*2=2.
						if (drag_btn_idx[drag_id]+tmp >= line_num-(max_gyo-(max_gyo/2))*max_retu &&
							drag_btn_idx[drag_id] < line_num-(max_gyo-(max_gyo/2))*max_retu-max_retu)
						{
							tmp_y = 0;
							drag_btn_idx[drag_id] = line_num-(max_gyo-(max_gyo/2))*max_retu;
							tmp = 0;
							drag_btn_addy[drag_id] = 0;
							drag_btn_spdy[drag_id] = 0;
							if (scroll_flg == 2)
							{
								drag_start_x[drag_id] = tmp2_x + drag_start_x[drag_id];
								drag_start_y[drag_id] = tmp2_y + drag_start_y[drag_id];
							}
						}
					}
				}
				else if (tmp_y > 0)
				{
					tmp = tmp_y*-1/ht*max_retu - max_retu;
					tmp_y = tmp_y%ht - ht;

					if ( drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 )
					{
						// The lower stop is (max_gyo/2) rows before the start, and it lands at
						// that value plus all_num. With max_gyo=5, max_retu=2 and all_num=7, that
						// is -4+7=3.
						if (drag_btn_idx[drag_id]+tmp < (max_gyo/2*max_retu*-1) )
						{
							tmp_y = 0;
							drag_btn_idx[drag_id] = (max_gyo/2*max_retu*-1)+all_num;
							tmp = 0;
							drag_btn_addy[drag_id] = 0;
							drag_btn_spdy[drag_id] = 0;
							if (scroll_flg == 2)
							{
								drag_start_x[drag_id] = tmp2_x + drag_start_x[drag_id];
								drag_start_y[drag_id] = tmp2_y + drag_start_y[drag_id];
							}
						}
					}
				}

				if (dir >= 6 && dir <= 9)
				{
					// Flick codes 6 to 9 give upward speeds of 20, 30, 40 and 50 pixels per frame,
					// and codes 14 to 17 give the same downward, in the 65535 scale.
					drag_btn_spdy[drag_id] = -(20+((dir-6)*10))*65535;
					drag_btn_addy[drag_id] = tmp2_y;
				}
				else if (dir >= 14 && dir <= 17)
				{
					drag_btn_spdy[drag_id] = (20+((dir-14)*10))*65535;
					drag_btn_addy[drag_id] = tmp2_y;
				}
			}
		}

		list_start = drag_btn_idx[drag_id];

		// The selected index is refreshed only when the list is at rest, and it wraps once. With
		// all_num=10, a start of 8 and a selection of 3, the result is 11-10=1.
		if (tmp_x == 0 && tmp_y == 0)
		{
			list_idx = list_start + drag_btn_select_idx[drag_id];
			if (list_idx >= all_num)
			{
				list_idx = list_idx - all_num;
			}
		}

		drag_btn_add_idx[drag_id] = tmp;
		drag_btn_add_posx[drag_id] = tmp_x;
		drag_btn_add_posy[drag_id] = tmp_y;

		return ret;
	}

	//【1=起動中 0=起動してない】
	int dram_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int list_start)
	{
		// This returns 1 while the list is being dragged (status 1) or has inertia or a snap
		// running. In that case it shifts x or y by the offset from the last dram_button_ctrl call
		// and returns the shifted start index. When it returns 0, x and y are untouched and
		// list_start is the plain index, so dram_button_ctrl must run first in the frame.
		int add_x = 0;
		int add_y = 0;
		int ret = 0;

		if (drag_set_flg[drag_id] == 0)
		{
			return 0;
		}

		add_x = add_y = 0;

		if (drag_btn_stat[drag_id] == 1 ||
			drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 ||
			drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0)
		{
			if (drag_btn_mode[drag_id] == 0)
			{
				add_x = drag_btn_add_posx[drag_id];
			}
			else
			{
				add_y = drag_btn_add_posy[drag_id];
			}

			ret = 1;
		}

		if (ret != 0 || drag_btn_stat[drag_id] == 1)
		{
			x = x + add_x;
			y = y + add_y;

			list_start = drag_btn_idx[drag_id] + drag_btn_add_idx[drag_id];

			return 1;
		}

		list_start = drag_btn_idx[drag_id];

		return 0;
	}


	/// <summary>
	/// This detects a flick on the control at st_x/st_y/st_wh/st_ht. key_idx-KEY_DIR_ANA_ALL picks
	/// the per-control slot, so key_idx must not be below KEY_DIR_ANA_ALL. It returns -1, or on
	/// release 0 for a rightward move, 2 for leftward, 1 when y decreased and 3 when y increased.
	/// </summary>
	public int flick_chk(int key_idx, int x, int y, int wh, int ht, int st_x, int st_y, int st_wh, int st_ht)
	{
		int sx, sy, ex, ey;
		int dir = -1;
		//	フリックフラグ
		flick_end_flg = 0;

		//	パッドの操作をしている場合タッチは効かなくする
		if ((gameLibWork.joy & DEF_KEY_MOVE) != 0)
		{
			flick_start_x[key_idx-KEY_DIR_ANA_ALL] = -1;
			flick_start_y[key_idx-KEY_DIR_ANA_ALL] = -1;
			flick_time[key_idx-KEY_DIR_ANA_ALL] = 0;
			return -1;
		}

		//	現在のタッチ状態をチェック
		if (touch_pos_x[0] != -1)
		{
			// The hit test uses strict bounds after removing screen_ofx/ofy, so a touch exactly on
			// the edge is outside. While the finger is inside, the count stays at 1. Each frame
			// spent outside adds 1, up to 10.
			sx = touch_pos_x[0];
			sy = touch_pos_y[0];
			//	コントロール内を押したかをチェック
			if (sx-screen_ofx > st_x && sx-screen_ofx < st_x+st_wh &&
				sy-screen_ofy > st_y && sy-screen_ofy < st_y+st_ht)
			{
				//	フリック開始をチェック
				if (flick_time[key_idx-KEY_DIR_ANA_ALL] == 0)
				{
					flick_start_x[key_idx-KEY_DIR_ANA_ALL] = sx;
					flick_start_y[key_idx-KEY_DIR_ANA_ALL] = sy;
				}
				flick_time[key_idx-KEY_DIR_ANA_ALL] = 1;
			}
			else if (flick_time[key_idx-KEY_DIR_ANA_ALL] < 10)
			{
				flick_time[key_idx-KEY_DIR_ANA_ALL]++;
			}
		}
		else	//	タッチを離した
		{
			//	最初にタッチした位置がマイナスではなく、移動したフレーム数が10未満（移動とみなす）
			if (flick_start_x[key_idx-KEY_DIR_ANA_ALL] >= 0 && flick_time[key_idx-KEY_DIR_ANA_ALL] < 10 && last_touch_pos_x[0] != -1)
			{
				// A move counts as a flick when either axis moved more than 20 pixels, with the
				// larger axis deciding and a tie going horizontal. For example, going from
				// (100,200) to (60,210) gives 40 against 10, so dir is 2. flick_end_flg is set
				// even when dir stays -1.
				ex = flick_start_x[key_idx-KEY_DIR_ANA_ALL] - last_touch_pos_x[0];
				if (ex < 0) ex*=-1;
				ey = flick_start_y[key_idx-KEY_DIR_ANA_ALL] - last_touch_pos_y[0];
				if (ey < 0) ey*=-1;
				if (ex > 20 || ey > 20)
				{
					if (ex >= ey)
					{
						dir = 2;
						if (flick_start_x[key_idx-KEY_DIR_ANA_ALL] - last_touch_pos_x[0] < 0)
						{
							dir = 0;
						}
					}
					else
					{
						dir = 1;
						if (flick_start_y[key_idx-KEY_DIR_ANA_ALL] - last_touch_pos_y[0] < 0)
						{
							dir = 3;
						}
					}
				}

				flick_end_flg = 1;
			}

			
			//	開始位置を初期化
			flick_start_x[key_idx-KEY_DIR_ANA_ALL] = -1;
			flick_start_y[key_idx-KEY_DIR_ANA_ALL] = -1;
			flick_time[key_idx-KEY_DIR_ANA_ALL] = 0;
		}

		return dir;
	}

	//-------------------------------------
	//	キー情報初期化
	//-------------------------------------
	private void key_buf_clear()
	{
		// Resets the analog, buffered, per-slot and touch key state. Afterwards check_dim_csr_idx
		// returns -1 for every slot until its KEY_DIR_SC_UP entry is set again.
		shared_data.analog_key_dir_flg = 0;
		shared_data.analog_key_dir_flg_old = 0;
		shared_data.analog_key_dir_idx_old = 0;

		sys_key_old_cnt = 0;
		sys_key_old_cnt_w = 0;

		touch_ctrl_init();

		sys_on_key_buff[0] = 0;
		sys_off_key_buff[0] = -1;

		sys_on_key_buff[1] = 0;
		sys_off_key_buff[1] = -1;

		last_sys_key_buff[0] = 0;
		last_sys_key_buff[1] = 0;

		up_sys_key_buff[0] = 0;
		up_sys_key_buff[1] = 0;

		sys_key_buff_idx = 0;

		for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
		{
			for (int k = 0; k < 8; k++)
			{
				sys_button_key[i,k] = -1;
			}

			sys_key_ana[i,0] = 0;
			sys_key_ana[i,1] = 0;
			for (int k = 0; k < 3; k++)
			{
				for (int l = 0; l < 2; l++)
				{
					sys_button_set_move[i,k,l] = -1;
				}
			}

			sys_key_proc[i] = 0;
			sys_key_draw_proc[i] = 0;

			sys_button_set_idx[i] = -1;
			sys_button_key[i, KEY_DIR_SC_UP] = -1;
		}

		for (int i = 0; i < 3; i++)
		{
			old_mv_x[i] = -1;
			old_mv_y[i] = -1;
			old_mv_x2[i] = -1;
			old_mv_y2[i] = -1;
		}
	}

	//-------------------------------------
	//	２本指	初期化
	//-------------------------------------
	void double_touch_init(bool mode)
	{
		// The three slots match the fingerId values 0 to 2 that double_touch_ctrl tracks.
		double_touch_chk_flg = mode;

		for (int i = 0; i < 3; i++)
		{
			double_touch_chk_time[i] = 0;
			double_touch_stat[i] = 0;
		}
	}

	//-------------------------------------
	//	２本指	判定
	//-------------------------------------
	bool double_touch_chk(int tid)
	{
		// This returns false whenever detection is off. A tid from 0 to 2 tests that one finger,
		// and any other value tests all three.
		bool ret = false;

		if (double_touch_chk_flg)
		{
			if (tid >= 0 && tid < 3)
			{
				if (double_touch_stat[tid] == 2)
				{
					ret = true;
				}
			}
			else
			{
				for (int i = 0; i < 3; i++)
				{
					if (double_touch_stat[i] ==2)
					{
						ret = true;
						break;
					}
				}
			}
		}

		return ret;
	}

	//-------------------------------------
	//	２本指判定	毎フレームコントロール
	//-------------------------------------
	void double_touch_ctrl()
	{
		// This must run once per frame. State 2 lasts only the frame after it is set, because it
		// is cleared at the start of this method. A finger that begins twice within 0.3 seconds of
		// real time reaches state 2. A state-1 slot older than that falls back to 0 the next time
		// that finger is listed.
		if (double_touch_chk_flg)
		{
			int i;
			int k;

			float time;
			UnityEngine.TouchPhase phase;

			for (i = 0; i < 3; i++)
			{
				if (double_touch_stat[i] == 2)
				{
					double_touch_stat[i] = 0;
				}
			}

			i = UnityEngine.Input.touchCount;
			time = UnityEngine.Time.realtimeSinceStartup;
			for (k = 0; k < i; k++)
			{
				UnityEngine.Touch touch;
				touch = UnityEngine.Input.GetTouch(k);
				int id;
				id = touch.fingerId;

				if (id < 3)
				{
					if (double_touch_stat[id] == 1)
					{
						if ((time - double_touch_chk_time[id]) < 0.3f)
						{
							phase = touch.phase;
							if (phase == UnityEngine.TouchPhase.Began)
							{
								double_touch_stat[id] = 2;
								double_touch_chk_time[id] = 0;
							}
						}
						else
						{
							double_touch_stat[id] = 0;
							double_touch_chk_time[id] = 0;
						}
					}
					else
					{
						phase = touch.phase;
						if (phase == UnityEngine.TouchPhase.Began)
						{
							double_touch_stat[id] = 1;
							double_touch_chk_time[id] = time;
						}
					}					
				}
			}
		}
	}

	//--------------------------------------------------------------
	/**
	 * @brief   キー配置テーブル作成
	 * @param	none
	 * @retval  none
	 */
	//--------------------------------------------------------------

	void dim_key_work_init()
	{
		// check_key_dim_tbl must already hold at least 10 rows. Each row is a new 10-int array, so
		// every entry starts at 0.
		for (int i = 0; i < 10; i++)
		{
			check_key_dim_tbl[i] = new int[10];
		}
	}

	//--------------------------------------------------------------
	/**
	 * @brief	キー配置テーブル消去
	 * @param	none
	 * @retval	none
	 */
	//--------------------------------------------------------------

	void dim_key_work_free()
	{
		for (int i = 0; i < 10; i++)
		{
			// After this, check_dim_csr_idx cannot be used until dim_key_work_init runs again.
			check_key_dim_tbl[i] = null;
		}
	}

	//--------------------------------------------------------------
	/**
	 * @brief	エリアリセット
	 * @param	none
	 * @retval	none
	 */
	//--------------------------------------------------------------

	void dim_key_reset()
	{
		sys_key_flg = sys_key_wait = 0;
		sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
		sys_menu_csr_add_x_old = sys_menu_csr_add_y_old = 0;
	}


	//--------------------------------------------------------------
	/**
	 * @brief	エリアチェック初期化
	 * @param	none
	 * @retval	none
	 */
	//--------------------------------------------------------------

	void check_dim_key_init()
	{
		check_key_dim_sx = check_key_dim_sy = 0;
		// The 9999 values and an index of -1 are starting points for a minimum search over key
		// positions.
		check_key_dim_min_x = 9999; check_key_dim_min_y = 9999;
		check_key_dim_min_idx = -1;

		sys_menu_csr_select = 0;
		sys_menu_csr_add_x = 0;
		sys_menu_csr_add_y = 0;
		sys_menu_csr_add_x_old = sys_menu_csr_add_y_old = 0;

		check_dim_key_csr_init();
		dim_key_flg = 0;

		icade_btn_num = icade_btn_num_trg = -1;
		icade_cur_snd_ok = 1;
		icade_cur_loop_typ = 0;

		menu_ok_wait = 0;
	}

	//--------------------------------------------------------------
	/**
	 * @brief	カーソル初期化
	 * @return	none
	 */
	//--------------------------------------------------------------

	void check_dim_key_csr_init()
	{
		check_dim_key_csr_x = check_dim_key_csr_y = 0;
		check_dim_key_csr_num = -1;
		check_dim_key_csr_num_chg_wait = 0;
	}

	/// <summary>
	/// Sets a target cursor number and a wait count, which check_dim_key_csr_init clears back to -1
	/// and 0.
	/// </summary>
	void check_dem_key_csr_pos_set(int num, int wait)
	{
		check_dim_key_csr_num = num;
		check_dim_key_csr_num_chg_wait = wait;
	}

	int check_dim_csr_idx()
	{
		int i;

		// This is a two-step lookup. The grid cell at the cursor gives a slot number, and that
		// slot's KEY_DIR_SC_UP entry is the result. The cursor x and y must both be 0 to 9.
		i = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
		i = (int)sys_button_key[i, KEY_DIR_SC_UP];

		return i;
	}
}
