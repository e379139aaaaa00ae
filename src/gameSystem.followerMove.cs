public partial class gameSystem
{
	/// <summary>
	/// Re-aims follower 0 once it has reached its current goal. The loop bound lets only index 0
	/// run, though the i &gt; 0 branch would follow the previous follower. A goal of -1 in
	/// fairy_obj_x means none is set, and nothing changes until the follower stands exactly on its
	/// goal.
	/// </summary>
	void gctrl_move_chk(gameSystem.GameLib app)
	{
		int nx;
		int ny;
		int i;
		int user_flg = 0;
		int local_x;
		int local_y;
		int diff_x;
		int diff_y;
		int rest_flg = 0;
		int ply = app.plyIdx;

		user_flg = 0;
		for (i = 0; i < 1 && user_flg == 0; i++)
		{
			if (app.fairy_obj_x[i] != -1 && app.fairy_obj_x[i] == app.fairy_x[i] && app.fairy_obj_y[i] == app.fairy_y[i])
			{
				rest_flg = 0;
				if (i == 0)
				{
					nx = app.gchr_x[ply];
					ny = app.gchr_y[ply];
				}
				else
				{
					nx = app.fairy_x[i - 1];
					ny = app.fairy_y[i - 1];
				}
				// diff keeps the sign (leader minus follower) to choose a side, and local holds
				// the absolute gap on each axis.
				diff_x = local_x = nx - app.fairy_x[i];
				diff_y = local_y = ny - app.fairy_y[i];
				if (local_x < 0)
				{
					local_x *= -1;
				}
				if (local_y < 0)
				{
					local_y *= -1;
				}
				if (app.fairy_obj_x[i] == app.fairy_x[i] && app.fairy_obj_y[i] == app.fairy_y[i])
				{
					// A gap strictly between KEY_DIR_18 and USER_KEY_BUTTON_MAX counts as too
					// close. The next test catches gaps strictly above USER_KEY_BUTTON_MAX, so a
					// gap of exactly USER_KEY_BUTTON_MAX triggers neither and the follower stays
					// put.
					if ((local_x != 0 && local_x > KEY_DIR_18 && local_x < USER_KEY_BUTTON_MAX) || (local_y != 0 && local_y > KEY_DIR_18 && local_y < USER_KEY_BUTTON_MAX))
					{
						rest_flg = 1;
					}
				}
				if (rest_flg != 0 || ((local_x != 0 && local_x > USER_KEY_BUTTON_MAX) || (local_y != 0 && local_y > USER_KEY_BUTTON_MAX)))
				{
					// The x gap wins when both are nonzero. The new goal sits exactly
					// USER_KEY_BUTTON_MAX from the leader on the follower's side of that axis, and
					// the other coordinate is copied from the leader. With the leader at X and the
					// follower at X + d, X + d + (USER_KEY_BUTTON_MAX - d) gives X +
					// USER_KEY_BUTTON_MAX, whether d is below or above that spacing.
					if (local_x != 0)
					{
						local_x = USER_KEY_BUTTON_MAX - local_x;
						if (diff_x < 0)
						{
							nx = app.fairy_x[i] + local_x;
						}
						else
						{
							nx = app.fairy_x[i] - local_x;
						}
					}
					else if (local_y != 0)
					{
						local_y = USER_KEY_BUTTON_MAX - local_y;
						if (diff_y < 0)
						{
							ny = app.fairy_y[i] + local_y;
						}
						else
						{
							ny = app.fairy_y[i] - local_y;
						}
					}
					app.fairy_obj_x[i] = ((short)(nx));
					app.fairy_obj_y[i] = ((short)(ny));
					if (i == 0)
					{
						// Only follower 0 logs a direction, taken from the player's current
						// movement.
						app.fairy_vec_log[i] = ((sbyte)(chk_ply_move_dir(app)));
					}
				}
			}
		}
	}

	/// <summary>
	/// For the player only, decides whether the follower goals must be re-aimed this step. It then
	/// always hands the actual move to gctrl_gchr_move_add_sub and returns its result. old_x and
	/// old_y are read before that move, so the tests below see the position at the start of the
	/// step.
	/// </summary>
	int gctrl_gchr_move_add(gameSystem.GameLib app, int num, int mode, int eve)
	{
		int ret;
		int old_x;
		int old_y;
		old_x = app.gchr_x[num];
		old_y = app.gchr_y[num];
		if (num == app.plyIdx)
		{
			// route_move counts down once per player call. It is reset to 3 while
			// sys_save[KEY_DIR_14] is 0 and a route point is pending, so it stays positive for two
			// more calls after the point clears and reaches 0 on the third.
			if (route_move > 0)
			{
				route_move--;
			}
			if (app.sys_save[KEY_DIR_14] == 0)
			{
				if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
				{
					route_move = 3;
				}
			}
		}
		if (num == app.plyIdx)
		{
			int fairy_rechk_flg = 0;
			int distance = 0;
			// distance is the gap to the route point along the axis of travel: y for directions 1
			// and 3, x for 0 and 2. Any other direction leaves it 0. A change from the last
			// recorded direction forces a re-aim.
			if (route_move != 0)
			{
				switch (chk_ply_move_dir(app))
				{
						case 1:
						case 3:
						{
							distance = old_y - app.ply_next_pos_y;
							break;
						}

						case 0:
						case 2:
						{
							distance = old_x - app.ply_next_pos_x;
							break;
						}
				}
				if ((fairy_rechk_dir != -1 && fairy_rechk_dir != chk_ply_move_dir(app)))
				{
					fairy_rechk_flg = 1;
				}
				fairy_rechk_dir = chk_ply_move_dir(app);
				if (distance < 0)
				{
					distance *= -1;
				}
			}
			// Reaching the route point clears the stored direction and remaining distance, as does
			// the move-end flag while a route is active, so the next route starts fresh.
			if (app.ply_next_pos_x == app.gchr_x[num] && app.ply_next_pos_y == app.gchr_y[num])
			{
				fairy_rechk_distance = -1;
				fairy_rechk_dir = -1;
			}
			if (((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0 && route_move > 0))
			{
				fairy_rechk_distance = -1;
				fairy_rechk_dir = -1;
			}
			// Re-aims only when the move-end flag is clear and one of these holds: the direction
			// changed; free movement starts from a position aligned to USER_KEY_BUTTON_MAX with
			// the target not yet reached; the route point differs from the one last aimed at; or
			// the remaining distance has dropped to the stored threshold.
			if ((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) == 0 && (fairy_rechk_flg != 0 || (route_move == 0 && old_x % USER_KEY_BUTTON_MAX == 0 && old_y % USER_KEY_BUTTON_MAX == 0 && (app.gchr_object_x[num] != app.gchr_x[num] || app.gchr_object_y[num] != app.gchr_y[num]) || (route_move > 0 && ((app.ply_next_pos_x != -1 && app.ply_next_pos_x != app.ply_next_pos_before_x) || (app.ply_next_pos_y != -1 && app.ply_next_pos_y != app.ply_next_pos_before_y)) || (fairy_rechk_distance != -1 && distance <= fairy_rechk_distance)))))
			{
				if (route_move != 0)
				{
					int move_x = old_x - app.ply_next_pos_x;
					int move_y = old_y - app.ply_next_pos_y;
					if (move_x < 0)
					{
						move_x *= -1;
					}
					if (move_y < 0)
					{
						move_y *= -1;
					}
					// Only the gap along the travel axis counts. A gap over USER_KEY_BUTTON_MAX is
					// capped and the excess kept as the next threshold: a gap of
					// USER_KEY_BUTTON_MAX + 20 aims over USER_KEY_BUTTON_MAX and stores 20, so a
					// later call whose distance is 20 or less re-aims again. A shorter gap stores
					// 0.
					fairy_rechk_distance = -1;
					switch (chk_ply_move_dir(app))
					{
							case 1:
							case 3:
							{
								move_x = 0;
								break;
							}

							case 0:
							case 2:
							{
								move_y = 0;
								break;
							}
					}
					if (move_x != 0 || move_y != 0)
					{
						if (move_x != 0)
						{
							if (move_x > USER_KEY_BUTTON_MAX)
							{
								fairy_rechk_distance = move_x - USER_KEY_BUTTON_MAX;
								move_x = USER_KEY_BUTTON_MAX;
							}
							else
							{
								fairy_rechk_distance = 0;
							}
						}
						else if (move_y > USER_KEY_BUTTON_MAX)
						{
							fairy_rechk_distance = move_y - USER_KEY_BUTTON_MAX;
							move_y = USER_KEY_BUTTON_MAX;
						}
						else
						{
							fairy_rechk_distance = 0;
						}
						if ((move_x + move_y) == 0)
						{
							fairy_rechk_distance = -1;
						}
						else
						{
							// Goals form a chain: follower 0 heads for the player's current spot,
							// follower 1 for follower 0's, and follower 2 for follower 1's, so
							// these arrays need at least three entries.
							fairy_move_chk(app, app.gchr_spd[app.plyIdx], move_x + move_y);
							app.fairy_obj_x[0] = app.gchr_x[num];
							app.fairy_obj_y[0] = app.gchr_y[num];
							app.fairy_obj_x[1] = app.fairy_x[0];
							app.fairy_obj_y[1] = app.fairy_y[0];
							app.fairy_obj_x[2] = app.fairy_x[1];
							app.fairy_obj_y[2] = app.fairy_y[1];
						}
					}
					// Recorded so that the route-point change test above fires only once per new
					// point.
					app.ply_next_pos_before_x = app.ply_next_pos_x;
					app.ply_next_pos_before_y = app.ply_next_pos_y;
				}
				else
				{
					// Free movement always spreads the followers over a full USER_KEY_BUTTON_MAX.
					fairy_move_chk(app, app.gchr_spd[app.plyIdx], USER_KEY_BUTTON_MAX);
					app.fairy_obj_x[0] = app.gchr_x[num];
					app.fairy_obj_y[0] = app.gchr_y[num];
					app.fairy_obj_x[1] = app.fairy_x[0];
					app.fairy_obj_y[1] = app.fairy_y[0];
					app.fairy_obj_x[2] = app.fairy_x[1];
					app.fairy_obj_y[2] = app.fairy_y[1];
				}
			}
			else if (route_move == 0 && old_x % USER_KEY_BUTTON_MAX == 0 && old_y % USER_KEY_BUTTON_MAX == 0)
			{
				fairy_move_chk(app, app.gchr_spd[app.plyIdx], USER_KEY_BUTTON_MAX);
				app.fairy_obj_x[0] = app.gchr_x[num];
				app.fairy_obj_y[0] = app.gchr_y[num];
				app.fairy_obj_x[1] = app.fairy_x[0];
				app.fairy_obj_y[1] = app.fairy_y[0];
				app.fairy_obj_x[2] = app.fairy_x[1];
				app.fairy_obj_y[2] = app.fairy_y[1];
			}
		}
		ret = gctrl_gchr_move_add_sub(app, num, mode, eve);
		return ret;
	}

	/// <summary>
	/// Advances character num one step toward gchr_object_x/y. Returns 255 while still moving (or
	/// while a pushed character waits), 2 on arrival, and 0 when the player's continued step is
	/// refused. With eve other than -1 it returns right after the move. The player outside events
	/// uses the 16.16 fixed-point ply_fmov_x/y (65536 per pixel), and all other cases move in whole
	/// pixels.
	/// </summary>
	int gctrl_gchr_move_add_sub(gameSystem.GameLib app, int num, int mode, int eve)
	{
		int ret;
		int tmp;
		int bchk;
		short x;
		short y;
		short local_x;
		short local_y;
		int move_x;
		int move_y;
		int spd;
		int nxw = 0;
		int nyw = 0;
		int fmov_add_x = 0;
		int fmov_add_y = 0;
		if (eve == -1 && num == app.plyIdx)
		{
			player_old_mov = 2;
		}
		move_x = move_y = 0;
		spd = app.gchr_spd[num];
		// Outside events the player's speed is stored in old_speed, and the sub character reuses
		// the value from the player's latest call so it keeps pace. A value of -1 there selects
		// half of one USER_KEY_BUTTON_MAX / cel_move_cnt step. A nonzero ply_spd_chg for
		// characters 0 and 1 overrides both.
		if (eve == -1)
		{
			if (app.plyIdx == num)
			{
				app.old_speed = spd;
			}
			if (app.ply_sub_num == num && !Scr_lock_chk(app) && app.move_chr_cnt == 0 && (app.scr_hensu[3700] & 3) == 0)
			{
				if (app.old_speed != -1)
				{
					spd = app.old_speed;
				}
				else
				{
					spd = USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt / 2;
				}
			}
			if (num < 2)
			{
				if (app.ply_spd_chg[num] != 0)
				{
					spd = app.ply_spd_chg[num];
				}
			}
		}
		ret = 2;
		// A pushed character with a think count waits one call per count without moving.
		if (app.pshChr == num && app.gchr_think_cnt[num] != 0)
		{
			app.gchr_think_cnt[num]--;
			return 255;
		}
		// Signed offset to the target, truncated to short, followed by its absolute value on each
		// axis.
		local_x = x = (short)(app.gchr_object_x[num] - app.gchr_x[num]);
		local_y = y = (short)(app.gchr_object_y[num] - app.gchr_y[num]);
		if (local_x < 0)
		{
			local_x *= -1;
		}
		if (local_y < 0)
		{
			local_y *= -1;
		}
		if (num == app.plyIdx && eve == -1)
		{
			int ox = app.gchr_object_x[num] * 65536;
			int oy = app.gchr_object_y[num] * 65536;
			nxw = app.ply_fmov_x[num];
			nyw = app.ply_fmov_y[num];
			int add_x = fmov_add_x = ox - app.ply_fmov_x[num];
			int add_y = fmov_add_y = oy - app.ply_fmov_y[num];
			//滑りなく進む処理
			if (app.ply_fmov_spd[num] != 0)
			{
				// tmp is the step in 16.16: ply_fmov_spd when set, otherwise spd whole pixels.
				tmp = app.ply_fmov_spd[num];
			}
			else
			{
				tmp = spd * 65536;
			}
			//見えない床にいる間とアクション実行中は対象外
			if (!(app.chg_key_flg != 0 || (app.ply_efe_num >= 3 && app.ply_efe_num <= 5) && app.ply_efe_cnt >= 0))
			{
				// A diagonal step is scaled by 49152 / _KEY_DIR_2 in a long so the product cannot
				// overflow int. It never drops below 49152, which is 0.75 pixel at this scale.
				if (fmov_add_x != 0 && fmov_add_y != 0)
				{
					long slow = tmp;
					slow *= 49152;
					slow /= _KEY_DIR_2;
					tmp = (int)slow;
					if (tmp < 49152)
					{
						tmp = 49152;
					}
					app.ply_buf_chk = 0;
				}
			}
			// ply_fmov advances by the full step and may pass the target, while the drawn position
			// below is clamped to land on it. Example: at 10.0 with target 11 and a step of 1.5,
			// ply_fmov becomes 11.5 but gchr_x becomes 11. The leftover 0.5 is what the
			// continuation check after arrival looks for.
			if (fmov_add_x > 0)
			{
				move_x = tmp;
			}
			else if (fmov_add_x < 0)
			{
				move_x = tmp * -1;
			}
			if (fmov_add_y > 0)
			{
				move_y = tmp;
			}
			else if (fmov_add_y < 0)
			{
				move_y = tmp * -1;
			}
			app.ply_fmov_x[num] += move_x;
			app.ply_fmov_y[num] += move_y;
			if (add_x < 0)
			{
				add_x *= -1;
			}
			if (add_y < 0)
			{
				add_y *= -1;
			}
			if (add_x > tmp)
			{
				add_x = tmp;
			}
			if (add_y > tmp)
			{
				add_y = tmp;
			}
			if (fmov_add_x < 0)
			{
				add_x *= -1;
			}
			if (fmov_add_y < 0)
			{
				add_y *= -1;
			}
			nxw += add_x;
			nyw += add_y;
			app.gchr_x[num] = ((short)(nxw / 65536));
			app.gchr_y[num] = ((short)(nyw / 65536));
			// Still short of the target: sets the KEY_DIR_2 bit of the shared window flags. When
			// atrWlk[5] is positive it also tests the ground under the new position with talk_chk
			// mode 3, and values above atrWlk[3] up to atrWlk[5] call srip_spc_key_set unless
			// spike_chk holds.
			if (nxw != ox || nyw != oy)
			{
				shared_data.sys_window_flg |= gameSystem.KEY_DIR_2;
				ret = 255;
				if (app.atrWlk[5] > 0)
				{
					tmp = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.ply_fmov_muki[num], 3);
					if (tmp > app.atrWlk[3] && tmp <= app.atrWlk[5] && !spike_chk(app))
					{
						srip_spc_key_set(app);
					}
				}
			}
			else
			{
				// In mode 2 the overshoot is dropped here, so the continuation check further down
				// does not run.
				if (mode == 2)
				{
					//補正
					app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
					app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
				}
				if (app.chg_key_flg != 0)
				{
					app.chg_key_flgw = -1;
				}
			}
		}
		else
		{
			// Whole-pixel move: each axis is clamped to spd and given back its sign, so an offset
			// of (-10, 3) at speed 4 moves by (-4, 3).
			if (local_x > spd)
			{
				local_x = ((short)(spd));
			}
			if (local_y > spd)
			{
				local_y = ((short)(spd));
			}
			if (x < 0)
			{
				local_x *= -1;
			}
			if (y < 0)
			{
				local_y *= -1;
			}
			app.gchr_x[num] += local_x;
			app.gchr_y[num] += local_y;
			// A sub character still under way outside events clears old_speed. Its next call then
			// uses the fallback speed unless the player's call sets the value again.
			if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
			{
				if (num == app.ply_sub_num && eve == -1)
				{
					app.old_speed = -1;
				}
				ret = 255;
			}
			// Characters 0 and 1 keep the fixed-point mirror in step, so a later fixed-point move
			// starts from the drawn position.
			if (num < 2)
			{
				app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
				app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
			}
		}
		if (eve != -1)
		{
			return ret;
		}
		// Arrival handling, entered while ret is still 2.
		if (ret == 2)
		{
			if (num == app.ply_sub_num && app.move_masu_flg == 2)
			{
				player_main_sub(app, app.ply_sub_num);
			}
			if (num == app.plyIdx)
			{
				// Bit 4 marks the walk as ended, and a continued step below clears it again.
				app.player_walk_end_flg |= 4;
				if (app.scr_hensu[304] == 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.gchr_x[app.plyIdx] % USER_KEY_BUTTON_MAX == 0 && app.gchr_y[app.plyIdx] % USER_KEY_BUTTON_MAX == 0)
				{
					app.dmg_yuka_chk = 1;
				}
				// Runs only when ply_fmov has moved past the arrival point, that is, when a step
				// was left over. px is the requested direction: the stick when
				// sys_save[KEY_DIR_14] exceeds 1 or a move key is held and route_ply_cell_end
				// returns 0 (which also drops any pending route point), otherwise the route's key.
				// It stays -1 while the move-end flag is set.
				if (nxw != app.ply_fmov_x[num] || nyw != app.ply_fmov_y[num])
				{
					int px = -1;
					if ((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) == 0)
					{
						if (app.sys_save[KEY_DIR_14] > 1 || (app.joy & DEF_KEY_MOVE) != 0)
						{
							if (route_ply_cell_end(app) == 0)
							{
								px = key_vect_get(app.joy);
								if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
								{
									ply_next_pos_init(app);
								}
							}
							else
							{
								px = key_vect_get(ply_next_pos_key_get(app));
							}
						}
						else
						{
							px = key_vect_get(ply_next_pos_key_get(app));
						}
					}
					// The player keeps gliding only when asked to go the same way as the current
					// motion. gcx/gcy is the spot one more step ahead and tx/ty the leftover
					// position, both rounded to the grid of USER_KEY_BUTTON_MAX / cel_move_cnt: up
					// when moving in the positive direction, down when moving negatively. With
					// grid g, a position of 3g + 1 moving right rounds to 4g.
					if (px == app.ply_fmov_muki[num])
					{
						int gcx;
						int gcy;
						int wx;
						int wy;
						bool rel;
						int tx = wx = app.ply_fmov_x[num];
						if (move_x != 0)
						{
							wx += move_x;
							gcx = wx / 65536;
						}
						else
						{
							gcx = wx / 65536;
						}
						tx /= 65536;
						if (fmov_add_x > 0)
						{
							gcx = ((((gcx + ((USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt) - 1))) / (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt)) * (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt));
							tx = ((((tx + ((USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt) - 1))) / (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt)) * (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt));
						}
						else if (fmov_add_x < 0)
						{
							gcx = ((gcx / (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt)) * (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt));
							tx = ((tx / (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt)) * (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt));
						}
						int ty = wy = app.ply_fmov_y[num];
						if (move_y != 0)
						{
							wy += move_y;
							gcy = wy / 65536;
						}
						else
						{
							gcy = wy / 65536;
						}
						ty /= 65536;
						if (fmov_add_y > 0)
						{
							gcy = ((((gcy + ((USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt) - 1))) / (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt)) * (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt));
							ty = ((((ty + ((USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt) - 1))) / (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt)) * (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt));
						}
						else if (fmov_add_y < 0)
						{
							gcy = ((gcy / (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt)) * (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt));
							ty = ((ty / (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt)) * (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt));
						}
						// rel marks a refused step. That happens when a character ahead has move
						// type KEY_DIR_2 or passes Scr_event_go_chk_sub, when map_fal_chk is
						// nonzero, or when talk_chk mode 99 gives a value from 0 up to a positive
						// atrWlk[3].
						rel = false;
						bchk = talk_chk(app, num, ((short)(gcx)), ((short)(gcy)), ((sbyte)(px)), 0);
						if (bchk != -1)
						{
							if (app.gchr_move_type[bchk] == KEY_DIR_2)
							{
								rel = true;
							}
							else
							{
								rel = Scr_event_go_chk_sub(app, ((short)(bchk)), 1);
							}
						}
						if (!rel)
						{
							//落下チェック
							if (map_fal_chk(app, num) != 0)
							{
								rel = true;
							}
							else
							{
								bchk = talk_chk(app, num, ((short)(gcx)), ((short)(gcy)), ((sbyte)(px)), 99);
								if (bchk >= 0)
								{
									if (app.atrWlk[3] > 0 && bchk <= app.atrWlk[3])
									{
										rel = true;
									}
								}
							}
						}
						if (!rel)
						{
							bchk = mov_hit_chk(app, num, ((short)(gcx)), ((short)(gcy)), app.ply_fmov_muki[num], 0);
							// For a direction with bit 4 set, a passable step is checked again at
							// the table's slide offset. If that is blocked, 8192 marks the step as
							// blocked.
							if ((app.ply_fmov_muki[num] & 4) != 0 && bchk < app.atrWlk[1] && (bchk & 8192) == 0)
							{
								int slide_x;
								int slide_y;
								sbyte vuki = (sbyte)(app.ply_fmov_muki[num]);
								slide_x = ((((app.gchr_x[num] + nuru_chk_tbl[vuki][0][0])) / (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt)) * (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt));
								slide_y = ((((app.gchr_y[num] + nuru_chk_tbl[vuki][0][1])) / (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt)) * (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt));
								bchk = mov_hit_chk(app, num, ((short)(slide_x)), ((short)(slide_y)), vuki, 0);
								if (bchk >= app.atrWlk[1])
								{
									bchk = 8192;
								}
							}
							// A passable result (below atrWlk[1] and without bit 8192) commits the
							// step, unless the screen is unlocked and a skill button,
							// old_select_out_flg, or (for player index 1) certain trigger bits of
							// joyTrg hold it. A block from mov_hit_chk leaves ret at 2, not 0.
							if (bchk < app.atrWlk[1] && (bchk & 8192) == 0)
							{
								bool skill_hold = !Scr_lock_chk(app) && (app.ply_nor_skill_button != 0 || old_select_out_flg != 0 || (app.plyIdx == 1 && (app.joyTrg & 201326592) != 0));
								if (!skill_hold)
								{
									// The drawn position keeps the leftover, and the rounded
									// leftover position becomes the new target, so the move goes
									// on without stopping.
									app.gchr_x[num] = ((short)(app.ply_fmov_x[num] / 65536));
									app.gchr_y[num] = ((short)(app.ply_fmov_y[num] / 65536));
									app.gchr_object_x[num] = ((short)(tx));
									app.gchr_object_y[num] = ((short)(ty));
									app.player_walk_end_flg &= ~4;
									shared_data.sys_window_flg |= gameSystem.KEY_DIR_2;
									ret = 255;
									if (app.atrWlk[5] > 0)
									{
										bchk = talk_chk(app, num, ((short)(gcx)), ((short)(gcy)), app.ply_fmov_muki[num], 3);
										if (bchk > app.atrWlk[3] && bchk <= app.atrWlk[5] && !spike_chk(app))
										{
											srip_spc_key_set(app);
										}
									}
									boots_ctrl(app);
								}
							}
						}
						else
						{
							// Only a rel refusal gives 0.
							ret = 0;
						}
					}
				}
				// With no continued step, the leftover is discarded by snapping ply_fmov to the
				// drawn pixel. Mode 1 then runs the ground check and boots_ctrl at the arrival
				// spot.
				if (ret != 255)
				{
					app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
					app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
					if (mode == 1)
					{
						if (app.atrWlk[5] > 0)
						{
							bchk = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.ply_fmov_muki[num], 3);
							if (bchk > app.atrWlk[3] && bchk <= app.atrWlk[5] && !spike_chk(app))
							{
								srip_spc_key_set(app);
							}
						}
						boots_ctrl(app);
					}
				}
			}
			else if (app.gchr_char_type[num] == 4 && (app.gchr_flg[num] & 33554432) != 0)
			{
				bchk = hit_chk(app, app.gchr_x[num], app.gchr_y[num], 0, 0);
				if (bchk >= app.atrWlk[5])
				{
					app.gchr_move_type[num] = 1;
					app.gchr_hp[num] = 0;
					app.gchr_flg[num] &= ~(33554432 | 128);
				}
			}
		}
		// 130 is bits 128 and 2. With both set in scr_hensu[3700], the player's speed and
		// direction are copied on each moving step.
		if (ret == 255)
		{
			if (num == app.plyIdx)
			{
				if ((app.scr_hensu[3700] & 130) == 130)
				{
					app.chr_ind_spd = spd;
					app.chr_ind_muki = app.ply_fmov_muki[num];
				}
			}
		}
		// ply_buf_chk is cleared for the player whenever its move type is 0, whatever ret is.
		if (app.gchr_move_type[num] == 0)
		{
			if (num == app.plyIdx)
			{
				ply_buf_update(app);
				app.ply_buf_chk = 0;
			}
		}
		return ret;
	}

	/// <summary>
	/// Scans nuru_chk_tbl[vec] for a way past an obstacle. Returns 1 when a group of rows finds an
	/// opening, and 2 when the spot holds a type-1 character that char_atr_chk accepts for the
	/// player. Otherwise it returns 0, including the early exits for non-type-0 characters, set
	/// flags, falls, and pending route points when sys_save[KEY_DIR_14] is 0. Results also go out
	/// through nuru_xw, nuru_yw and nuru_vec.
	/// </summary>
	int chr_nuru_move_chk(gameSystem.GameLib app, int num, int vec, int speed)
	{
		if (app.sys_save[KEY_DIR_14] == 0 && app.ply_next_pos_x != -1)
		{
			return 0;
		}
		if (app.gchr_char_type[num] != 0 || (app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0 || app.worpWalkOld > 0)
		{
			return 0;
		}
		if (app.gchr_char_type[num] == 0)
		{
			if (app.ply_fal_flg >= 2 || (app.scr_hensu[3700] & 128) != 0)
			{
				return 0;
			}
		}
		if ((app.gchr_flg[num] & 262144) != 0)
		{
			return 0;
		}
		if (app.sys_save[KEY_DIR_14] == 0 && (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1))
		{
			return 0;
		}
		int ret;
		int nx;
		int ny;
		ret = 0;
		app.nuru_vec = 0;
		int i;
		int muki = 0;
		// Speeds above one grid step start at row 0, and slower ones skip the first two rows.
		if (speed > USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt)
		{
			i = 0;
		}
		else
		{
			i = 2;
		}
		int wlk;
		do
		{
			// Each row gives an offset from the character's position, snapped down to the grid of
			// USER_KEY_BUTTON_MAX / cel_move_cnt, plus a direction stored in nuru_vec. From index
			// 1 on, the spot is pushed one grid step along gchr_move_muki when that is 0 to 3,
			// then tested for land and characters.
			if (muki == 0)
			{
				app.nuru_xw = ((short)((((app.gchr_x[num] + nuru_chk_tbl[vec][i][0]) / (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt)) * (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt))));
				nx = app.nuru_xw;
				app.nuru_yw = ((short)((((app.gchr_y[num] + nuru_chk_tbl[vec][i][1]) / (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt)) * (USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt))));
				ny = app.nuru_yw;
				app.nuru_vec = nuru_chk_tbl[vec][i][2];
				if (i > 0)
				{
					if (app.gchr_move_muki[num] <= 3)
					{
						nx = muki_pos_get(app, 0, app.nuru_xw, app.gchr_move_muki[num], USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt);
						ny = muki_pos_get(app, 1, app.nuru_yw, app.gchr_move_muki[num], USER_KEY_BUTTON_MAX / gameSystem.cel_move_cnt);
					}
					if (land_hit_chk(app, num, nx, ny) != 0)
					{
						// squ_hit_chk returns -1 for an empty spot. muki then stays -1 unless
						// gctrl_ex_worp_hit_chk returns 0, which ends the scan with 0. A character
						// found whose gchr_image_num is not 1 is ignored by resetting muki to 0.
						muki = squ_hit_chk(app, num, nx, ny, 0);
						if (muki == -1)
						{
							// エクスパンダーワープ
							if (gctrl_ex_worp_hit_chk(app, num, (short)nx, (short)ny) == 0)
							{
								return 0;
							}
						}
						else if (muki >= 0)
						{
							if (app.gchr_char_type[muki] == 4 || app.scr_flg[KEY_DIR_1] != 0)
							{
								return 0;
							}
							wlk = app.gchr_image_num[muki];
							if (wlk != 1)
							{
								muki = 0;
							}
							else
							{
								if (app.gchr_char_type[num] == 0 && app.gchr_char_type[muki] == 1 && char_atr_chk(app, app.plyIdx, app.nuru_vec, muki))
								{
									return 2;
								}
								return 0;
							}
						}
					}
				}
			}
			// Once muki is nonzero, the rest of the group is skipped up to its marker row, whose
			// first value is -1. A second value of -2 asks mov_hit_chk at the last spot (if
			// nothing was found yet) and returns 1 on a passable result; a pending -1 does not
			// count there. At any other marker a pending -1 returns 1, -1 ends the scan with 0,
			// and other values start the next group. Without a return or an opening, only a -1, -1
			// marker ends the loop.
			i++;
			if (nuru_chk_tbl[vec][i][0] != -1)
			{
				continue;
			}
			if (nuru_chk_tbl[vec][i][1] == -2)
			{
				if (muki == 0)
				{
					muki = mov_hit_chk(app, num, app.nuru_xw, app.nuru_yw, ((sbyte)(vec & 3)), 0);
				}
				if (muki >= 0 && muki < app.atrWlk[1] && (muki & 8192) == 0)
				{
					ret = 1;
					break;
				}
				i++;
				muki = 0;
				continue;
			}
			if (muki < 0)
			{
				ret = 1;
				break;
			}
			if (nuru_chk_tbl[vec][i][1] == -1)
			{
				break;
			}
			i++;
			muki = 0;
		}
		while (true);
		return ret;
	}

	/// <summary>
	/// Finds another character overlapping num's box placed at (x, y). num's box is shrunk by one
	/// pixel on every side, so size 16 at x = 0 tests pixels 1 to 14. The scan runs from the
	/// highest index down and skips num, ply_act_num, ply_sub_num, characters that are off the
	/// scrolled area or not alive, and those with the KEY_DIR_18 flag. Types 2, 9, 11,
	/// KEY_DIR_SC_UP and KEY_DIR_1 use a fixed 64 by 64 box and are skipped entirely in mode 0.
	/// </summary>
	int squ_hit_chk(gameSystem.GameLib app, int num, int x, int y, int mod)
	{
		int ret;
		int ax;
		int ay;
		int ox;
		int oy;
		int nx;
		int ny;
		int width;
		int height;
		int output = -1;
		ax = x + (app.gchr_atr_size_x[num] - 2);
		ay = y + (app.gchr_atr_size_y[num] - 2);
		x++;
		y++;
		app.squ_hit_cnt = 0;
		for (ret = app.eveChrCnt - 1; ret >= 0; ret--)
		{
			if (ret == num || ret == app.ply_act_num || ret == app.ply_sub_num)
			{
				continue;
			}
			ox = ax;
			oy = ay;
			if (!chk_scr_area(app, ret, app.gchr_x[ret], app.gchr_y[ret], 0, 0) || !gchr_chk_life(app, ret) || (app.gchr_flg[ret] & KEY_DIR_18) != 0)
			{
				continue;
			}
			if (mod == 0 && (app.gchr_char_type[ret] == 2 || app.gchr_char_type[ret] == 9 || app.gchr_char_type[ret] == 11 || app.gchr_char_type[ret] == KEY_DIR_SC_UP || app.gchr_char_type[ret] == KEY_DIR_1))
			{
				continue;
			}
			nx = app.gchr_x[ret];
			ny = app.gchr_y[ret];
			if (app.gchr_char_type[ret] != 2 && app.gchr_char_type[ret] != 9 && app.gchr_char_type[ret] != 11 && app.gchr_char_type[ret] != KEY_DIR_SC_UP && app.gchr_char_type[ret] != KEY_DIR_1)
			{
				width = app.gchr_x[ret] + (app.gchr_atr_size_x[ret] - 1);
				height = app.gchr_y[ret] + (app.gchr_atr_size_y[ret] - 1);
			}
			else
			{
				width = app.gchr_x[ret] + 63;
				height = app.gchr_y[ret] + 63;
			}
			if (x > width || ox < nx || y > height || oy < ny)
			{
				continue;
			}
			// Mode 2 keeps the first (highest-index) hit and counts every hit in squ_hit_cnt.
			// Other modes stop at the first hit, and the count stays 0.
			if (mod == 2)
			{
				if (app.squ_hit_cnt == 0)
				{
					output = ret;
				}
				app.squ_hit_cnt++;
				continue;
			}
			break;
		}
		if (mod == 2)
		{
			ret = output;
		}
		// ret ends at -1 when the loop finds no overlap.
		return ret;
	}

	/// <summary>
	/// Returns 1 when all four corners of num's box placed at (x, y) stand on walkable map cells,
	/// else 0. Corners are visited in the order move_point_tbl2 gives for the facing gchr_muki
	/// &amp; 3: code 1 adds the width less one, code 2 the height less one, code 3 both, and others
	/// none. The first blocked corner ends the scan.
	/// </summary>
	int land_hit_chk(gameSystem.GameLib app, int num, int x, int y)
	{
		int i;
		int ret;
		int nax;
		int nay;
		int nox;
		int noy;
		int muki;
		int rch;
		int hchk;
		int px;
		int py;
		int sx;
		int sy;
		int flg = 0;
		px = app.gchr_atr_size_x[num] - 1;
		py = app.gchr_atr_size_y[num] - 1;
		muki = app.gchr_muki[num] & 3;
		for (i = 0; i < 4; i++)
		{
			nax = x;
			nay = y;
			nox = app.gchr_x[num];
			noy = app.gchr_y[num];
			switch (move_point_tbl2[muki][i])
			{
					case 1:
					{
						nax += px;
						nox += px;
						break;
					}

					case 2:
					{
						nay += py;
						noy += py;
						break;
					}

					case 3:
					{
						nax += px;
						nay += py;
						nox += px;
						noy += py;
						break;
					}
			}
			sx = nax / USER_KEY_BUTTON_MAX;
			sy = nay / USER_KEY_BUTTON_MAX;
			// A negative coordinate or an off-map cell counts as fully blocked. The coordinate
			// itself is tested because -5 / USER_KEY_BUTTON_MAX truncates to cell 0.
			if (nax < 0 || nay < 0 || map_over_chk(app, num, sx, sy))
			{
				ret = app.atrWlk[1];
				break;
			}
			ret = map_hit_get(app, num, sx, sy);
			hchk = app.map_dat_height[sx][sy] & gameSystem.KEY_DIR_1;
			//上りを走って落ちないための処理
			rch = map_hit_get(app, num, nox / USER_KEY_BUTTON_MAX, noy / USER_KEY_BUTTON_MAX);
			// When the corner's current and target cells are both at or above atrWlk[KEY_DIR_9], a
			// height other than the one recorded for that corner blocks the move.
			if (rch >= app.atrWlk[KEY_DIR_9] && ret >= app.atrWlk[KEY_DIR_9])
			{
				if (hchk != app.gchr_height[num][move_point_tbl2[muki][i]])
				{
					ret = app.atrWlk[1];
					break;
				}
			}
			// Values above atrWlk[KEY_DIR_8] on cells below height KEY_DIR_1 are partial shapes.
			// The first bound not exceeded picks hedge_hit_chk, L_hit_chk or blk_hit_chk, and a
			// negative answer makes the corner passable; other answers keep the map value.
			// blk_hit_chk gets the box origin and size instead of the corner.
			if (ret > app.atrWlk[KEY_DIR_8] && hchk < KEY_DIR_1)
			{
				if (ret <= app.atrWlk[11])
				{
					if (hedge_hit_chk(app, ret, move_point_tbl2[muki][i], nox, noy, nax, nay, sx, sy) < 0)
					{
						ret = 0;
					}
				}
				else if (ret <= app.atrWlk[KEY_DIR_1])
				{
					if (L_hit_chk(app, ret, move_point_tbl2[muki][i], nox, noy, nax, nay, sx, sy) < 0)
					{
						ret = 0;
					}
				}
				else if (ret <= app.atrWlk[KEY_DIR_5])
				{
					if (blk_hit_chk(app, ret, move_point_tbl2[muki][i], x, y, px, py, sx, sy) < 0)
					{
						ret = 0;
					}
				}
			}
			else
			{
				// A raised cell that toti_kaidan_chk accepts does not stop the scan, but it makes
				// the final result 0.
				if (hchk >= KEY_DIR_1 && toti_kaidan_chk(app, ret))
				{
					flg = 1;
				}
			}
			if (ret >= app.atrWlk[1])
			{
				break;
			}
		}
		// i reaches 4 only if no corner broke out of the loop.
		if (i == 4)
		{
			if (flg != 0)
			{
				return 0;
			}
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Returns 1 when the cell one full USER_KEY_BUTTON_MAX ahead in num's facing has walkable land
	/// and squ_hit_chk in mode 0 finds no character there.
	/// </summary>
	int presence_chk(gameSystem.GameLib app, int num)
	{
		int nx = muki_pos_get(app, 0, app.gchr_x[num], app.gchr_muki[num], USER_KEY_BUTTON_MAX);
		int ny = muki_pos_get(app, 1, app.gchr_y[num], app.gchr_muki[num], USER_KEY_BUTTON_MAX);
		if (land_hit_chk(app, num, nx, ny) != 0 && squ_hit_chk(app, num, nx, ny, 0) < 0)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Clamps pos to at most spd in size while keeping its sign: pos -10 with spd 4 gives -4, and
	/// pos 3 gives 3.
	/// </summary>
	int ply_mov_add_get(gameSystem.GameLib app, int pos, int spd)
	{
		int add;
		int local_add;
		add = local_add = pos;
		if (add < 0)
		{
			add *= -1;
		}
		if (add > spd)
		{
			add = spd;
		}
		if (local_add < 0)
		{
			add *= -1;
		}
		return add;
	}

	/// <summary>
	/// Acts only on a character with flag bit 1. scr_hensu[269 + pidx] picks a slot, and only slot
	/// 0 or 1 stores the hp into scr_hensu[3718 + slot]. The sub character's position is also
	/// stored when bit 2 of scr_hensu[3700] is set, which clears ply_sub_mov_flg.
	/// </summary>
	void ply_status_set(gameSystem.GameLib app, int pidx, int mode)
	{
		int va = app.scr_hensu[269 + pidx];
		if ((app.gchr_flg[pidx] & 1) != 0)
		{
			if (va >= 0 && va < 2)
			{
				app.scr_hensu[3718 + va] = app.gchr_hp[pidx];
			}
			if (pidx == app.ply_sub_num && (app.scr_hensu[3700] & 2) != 0)
			{
				app.scr_hensu[3714 + pidx] = app.gchr_x[pidx];
				app.scr_hensu[3716 + pidx] = app.gchr_y[pidx];
				app.ply_sub_mov_flg = 0;
			}
		}
	}

	/// <summary>
	/// Returns 1 for every character and position.
	/// </summary>
	int gchr_shadow_disp(gameSystem.GameLib app, int num, int ChrX, int ChrY)
	{
		return 1;
	}

	void ply_buf_update(gameSystem.GameLib app)
	{
	}

	void ply_buf_chg(gameSystem.GameLib app, int x, int y, int mod)
	{
	}
}
