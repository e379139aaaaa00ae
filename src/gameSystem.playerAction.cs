/*
 * Runs player-driven character actions as a small state machine held in app.ply_act_flg, with
 * app.ply_act_num naming the character that owns the action. ply_act_chk picks an action code from
 * the carry bit of scr_hensu[3700] and the characters' positions. ply_act_init prepares targets,
 * speeds and flag bits for one code, ply_act_go advances the current state one step per call, and
 * ply_act_end tears it down. Targets live in ply_act_mov_pos and ply_act_mov_sub at slot (num + 1)
 * * 2 for indices 0 and 1, and at slot 0 for every other index. Most state, including the bit
 * flags in scr_hensu[3700], is shared through app and shared_data, so the order of init, per-frame
 * go and end calls matters.
 */
using UnityEngine;


public partial class gameSystem {

	//------------------------------------------------------------------------------
	//	プレイヤー キャラ移動チェック
	//------------------------------------------------------------------------------
	int ply_act_chk(GameLib app, int num)
	{
		// Returns an action code for character num. -1 means nothing applies, 2 means index 1 is
		// close enough to pick up, and 3 means any other index with a non-zero char type. Either
		// of those becomes 4 when the player faces 1. While carrying, 5 means the carried
		// character can be released and 100 means it cannot.
		int		old_act;
		short	tx, ty;

		int		ret = -1;

		if (num < 2)
			old_act = (num + 1) * 2;
		else
			old_act = (0) * 2;

		if ((app.scr_hensu[3700] & KEY_DIR_SC_UP) == 0 && app.ply_fal_flg != 2)
		{
			// 小魔法使い運搬状態ではない
			if (app.plyIdx == 0)
			{
				if (num == 1)
				{
					tx = sub_deg_get(app, app.gchr_x[ app.plyIdx ], app.gchr_y[ app.plyIdx ], app.gchr_x[num], app.gchr_y[num]);
					// The angle from sub_deg_get is bucketed by KEY_DIR_31, shifted by one,
					// wrapped to 0..7 by the mask and halved. This gives a facing in 0..3, which
					// is stored for the player only when the pickup succeeds.
					ty = (short)((((int)tx / KEY_DIR_31 + 1) & 7) / 2);

					// Two tests must pass: chr_dis_get must report at most 0x44, and the
					// horizontal gap must be under 0x40. The KEY_DIR_18 added to both x values
					// cancels out.
					if (chr_dis_get(app, app.plyIdx, num, 1) <= 0x44)
					{
						int		tex;
						tex = app.gchr_x[ app.plyIdx ] + KEY_DIR_18 - (app.gchr_x[num] + KEY_DIR_18);
						if (tex < 0)
							tex *= -1;
						if (tex < 0x40)
						{
							app.scr_hensu[3700] &= ~0x0002;		// プレイヤー運搬キャンセル
							ret = 2;
							app.gchr_muki[ app.plyIdx ] = app.gchr_move_muki[ app.plyIdx ] = app.ply_fmov_muki[ app.plyIdx ] = (sbyte)ty;
						}
					}
				}
				else
				{
					if (app.gchr_char_type[num] != 0)
						ret = 3;
				}
				// Facing 1 turns either pickup result, 2 or 3, into 4.
				if (app.gchr_muki[ app.plyIdx ] == 1)
				{
					if (ret == 2 || ret == 3)
						ret = 4;
				}
			}
		}
		else if ((app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0)
		{
			// After ply_status_init, release is tried with chr_throw_chk in up to three passes.
			// The first uses the range ply_act_kyori_tbl gives for the carried character's weight
			// modulo 10. The second, for indices 2 and above only, uses the same range with an
			// offset of -(USER_KEY_BUTTON_MAX / cel_move_cnt). The last uses range 0 and runs only
			// for the sub character or the current bomb character.
			ply_status_init(app);
			ret = chr_throw_chk(app, app.ply_act_num, ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num] % 10], 0);

			if (ret <= 0)
			{
				if (app.ply_act_num >= 2)
					ret = chr_throw_chk(app, app.ply_act_num, ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num] % 10], -(USER_KEY_BUTTON_MAX / cel_move_cnt));
				if (ret <= 0)
				{
					if (app.ply_act_num == app.ply_sub_num || (app.bomb_chr_idx != -1 && app.ply_act_num == app.bomb_chr_idx))
						ret = chr_throw_chk(app, app.ply_act_num, 0, 0);
				}
			}

			// A positive result from any pass counts as success, and the one mask clears bits
			// 0x400, 0x8 and 0x4.
			if (ret > 0)
			{
				ret = 5;
				app.scr_hensu[3700] &= ~0x40C;		// プレイヤー運搬モードをOFF
			}
			else
				ret = 100;
		}

		return (ret);
	}

	//------------------------------------------------------------------------------
	//	プレイヤー キャラ移動設定
	//------------------------------------------------------------------------------
	void ply_act_init(GameLib app, int num, int act)
	{
		// Every call lengthens the key wait by 4 first, including calls that return early below.
		shared_data.syswindow_key_on_wait += 4;

		int		old_act, mx, my, muki, py;

		// old_act selects this character's pair of slots: index 0 uses 2 and 3, index 1 uses 4 and
		// 5, and all other indices share 0 and 1.
		if (num < 2)
		{
			// Act 10 is ignored for the sub character while bit 0x4 is set, and no action starts
			// for the player at zero hp.
			if (act == 10 && num == app.ply_sub_num && (app.scr_hensu[3700] & 0x0004) != 0)
				return;
			old_act = (num + 1) * 2;
			if (num == app.plyIdx && app.gchr_hp[num] == 0)
				return;
		}
		else
			old_act = (0) * 2;
		// Resetting the timeout makes the 0x28-call limits in ply_act_go count from the start of
		// the new action.
		app.ply_act_time_out = 0;

		if (act == 4)
		{
			// 着弾演出時の上昇行動設定
			app.ply_act_flg = act;
			app.ply_act_num = num;
			app.gchr_flg[num] |= 0x0040;
			// Only the y slot is written. ply_act_go adds 10 to this character's y each call until
			// it reaches this value, then switches to act 2 or 3 and calls back into this method.
			app.ply_act_mov_pos[old_act + 1] = (short)(app.gchr_object_y[ app.plyIdx ] - app.gchr_atr_size_y[num] / 4);
		}
		else if (act == 2 || act == 3)
		{
			// Acts 2 and 3 do nothing while a carry is active. The mover's foot point (horizontal
			// centre, bottom row) is aimed at the player's horizontal centre, 8 units below the
			// player's y. The speed magnitude is 10 * KEY_DIR_18, and ply_act_go divides each
			// component by KEY_DIR_18 before applying it.
			if ((app.scr_hensu[3700] & KEY_DIR_SC_UP) == 0)
			{
				app.ply_act_flg = act;
				app.ply_act_num = num;
				if (act == 2)
					app.scr_hensu[3700] |= 0x4;			// ネガ掴み演出セット
				else
					app.scr_hensu[3700] |= 0x8;			// ネガ掴み演出セット(強制終了時の補正)
				mx = app.gchr_object_x[ num ] + (app.gchr_atr_size_x[ num ] / 2);
				my = app.gchr_object_y[ num ] + (app.gchr_atr_size_y[ num ] - 1);
				app.ply_act_mov_pos[old_act]	= (short)(app.gchr_object_x[ app.plyIdx ] + (app.gchr_atr_size_x[ app.plyIdx ] / 2));
				app.ply_act_mov_pos[old_act + 1]= (short)(app.gchr_object_y[ app.plyIdx ] + 8);

				muki = sub_deg_get(app, mx, my, app.ply_act_mov_pos[old_act], app.ply_act_mov_pos[old_act + 1]);

				py = 10;
				chr_spd_set(app, num, muki, py * KEY_DIR_18);
				app.ply_fmov_muki[ app.plyIdx ] = app.gchr_muki[ app.plyIdx ];
				app.ply_fmov_muki[ app.ply_sub_num ] = app.gchr_muki[ app.ply_sub_num ];
			}
		}
		else if (act == 5 || act == 10)
		{
			// Throwing (act 5) and spitting out (act 10) keep the key wait at KEY_DIR_8 or more.
			// Odd player facings set up an upward arc (state 6), and even facings set up a stepped
			// sideways throw toward an NPC (state 7).
			if (shared_data.syswindow_key_on_wait < KEY_DIR_8)
				shared_data.syswindow_key_on_wait = KEY_DIR_8;
			snd_req_sub(app, KEY_DIR_10, 1);

			muki = app.gchr_muki[ app.plyIdx ];
			app.throw_ofs = 0;
			if ((muki & 1) == 1)
			{
				//	プレイヤー
				app.ply_act_flg = 6;
				if (muki == 1)
				{
					// In state 6 the peak height goes into ply_act_mov_sub, but the landing point
					// is read from ply_act_mov_pos. This branch never writes that slot, so it must
					// already hold the target. Spitting out uses the highest peak,
					// USER_KEY_BUTTON_MAX plus twice USER_KEY_BUTTON_MAX / cel_move_cnt above the
					// player.
					if (act == 10)
					{
						// 口から吐く時
						app.ply_act_mov_sub[old_act + 1] = (short)(app.gchr_y[ app.plyIdx ] - USER_KEY_BUTTON_MAX - USER_KEY_BUTTON_MAX / cel_move_cnt * 2);
						app.ply_act_mov_sub[old_act]	= (short)(app.gchr_x[ app.plyIdx ]);
						app.gchr_spd_y[num] = -10;
					}
					else if (num == app.ply_sub_num)
					{
						int		tex, tey;
						// The sub character is compared with the point stored in its own slot
						// pair. If that point is more than 8 from the player on either axis, it
						// gets the high arc at speed -10; otherwise it gets a short hop of
						// USER_KEY_BUTTON_MAX / cel_move_cnt at speed -5.
						tex = app.ply_act_mov_pos[(num + 1) * 2] - app.gchr_x[ app.plyIdx ];
						tey = app.ply_act_mov_pos[(num + 1) * 2 + 1] - app.gchr_y[ app.plyIdx ];
						if (tex < 0)
							tex *= -1;
						if (tey < 0)
							tey *= -1;

						if (tex > 0x8 || tey > 0x8)
						{
							app.ply_act_mov_sub[old_act + 1] = (short)(app.gchr_y[ app.plyIdx ] - 0x80 - USER_KEY_BUTTON_MAX / cel_move_cnt);
							app.ply_act_mov_sub[old_act]	= (short)(app.gchr_x[ app.plyIdx ]);
							app.gchr_spd_y[num] = -10;
						}
						else
						{
							app.ply_act_mov_sub[old_act]	= (short)(app.gchr_x[ app.plyIdx ]);
							app.ply_act_mov_sub[old_act + 1] = (short)(app.gchr_y[ app.plyIdx ] - USER_KEY_BUTTON_MAX / cel_move_cnt);
							app.gchr_spd_y[num] = -5;
						}
					}
					else
					{
						app.ply_act_mov_sub[old_act + 1] = (short)(app.gchr_y[ app.plyIdx ] - 0x80 - USER_KEY_BUTTON_MAX / cel_move_cnt);
						app.ply_act_mov_sub[old_act]	= (short)(app.gchr_x[ app.plyIdx ]);
						app.gchr_spd_y[num] = -10;
					}
				}
				else if (muki == 3)
				{
					// Facing 3 always gets the short hop at speed -5.
					app.ply_act_mov_sub[old_act]		= (short)(app.gchr_x[ app.plyIdx ]);
					app.ply_act_mov_sub[old_act + 1]		= (short)(app.gchr_y[ app.plyIdx ] - USER_KEY_BUTTON_MAX / cel_move_cnt);

					app.gchr_spd_y[num] = -5;
				}
			}
			else
			{
				//	NPCへの投てき
				app.throw_ofs = app.gchr_y[ app.plyIdx ] - app.gchr_y[num];		// Ｙ座標の差を取る
				// State 7 runs ply_act_ach_max + 1 table-driven steps. The count grows with
				// horizontal distance in whole USER_KEY_BUTTON_MAX units: under 3 units gives 5, 3
				// gives 6, and 4 or more gives 7, while the player itself always gets 4. For
				// example, a gap of 3.5 units truncates to 3 and selects 6.
				app.ply_act_flg = 7;
				app.ply_act_ach_cnt = 0;
				if (num == app.plyIdx)
				{
					app.ply_act_ach_max = 4;
				}
				else
				{
					mx = app.gchr_x[ num ] - app.ply_act_mov_pos[old_act];
					if (mx < 0)
						mx *= -1;
					mx /= USER_KEY_BUTTON_MAX;
					app.ply_act_ach_max = 5;
					if (mx >= 4)
						app.ply_act_ach_max = 7;
					else if (mx >= 3)
						app.ply_act_ach_max = 6;
				}
				// The horizontal speed is the gap between the target and the player's x, not the
				// thrown character's x, divided by the step count. Integer division drops any
				// remainder, which the final snap in ply_act_go absorbs.
				app.gchr_spd_x[num] = (short)((app.ply_act_mov_pos[old_act] - app.gchr_object_x[app.plyIdx]) / app.ply_act_ach_max);
			}
		}
		else if (act == 9)
		{
			app.ply_act_flg = act;
		}
		else if (act == 8)
		{
			// プレイヤー座標待避
			muki = app.scr_hensu[269 + app.ply_sub_num];
			app.scr_hensu[3700] |= 0x0002;			// プレイヤー交換
			// Bit 0x2 marks a player swap. The packed value shifts the low six bits of
			// scr_hensu[299] up by two and ORs in scr_hensu[300] unshifted, so the two parts
			// separate cleanly only while [300] is 0..3. For example, 5 and 3 give (5 << 2) | 3 =
			// 23. Both party members get the same packed value.
			app.scr_hensu[3730 + app.plyIdx] = (short)(((app.scr_hensu[299] & 0x3f) << 2) | app.scr_hensu[300]);
			app.scr_hensu[3730 + app.ply_sub_num] = app.scr_hensu[3730 + app.plyIdx];
			// The sub's hp is saved only when scr_hensu[269 + ply_sub_num] is 0 or 1, choosing
			// slot 3718 or 3719. Its object position is always saved.
			if (muki >= 0 && muki < 2)
				app.scr_hensu[3718 + muki] = app.gchr_hp[ app.ply_sub_num ];
			app.scr_hensu[3714 + app.ply_sub_num] = app.gchr_object_x[ app.ply_sub_num ];
			app.scr_hensu[3716 + app.ply_sub_num] = app.gchr_object_y[ app.ply_sub_num ];
		}
		else if (act >= 11 && act <= KEY_DIR_SC_DN)
		{
			// 落ちる座標に行く(タイガ穴落ち行動設定)
			if (num != app.ply_act_num || app.ply_act_flg != act)
			{
				shared_data.sys_key_req_wait = KEY_DIR_1;		// キー入力無効待ち時間
				// The fall sound plays unless a party member joins a fall already in state 11. In
				// that case, if another character owns the fall, bit 0x1000 marks a joint fall.
				if (num >= 2 || app.ply_act_flg != 11)
					snd_req_sub(app, 0x000e, 1);
				else
				{
					if (num != app.ply_act_num)
					{
						// 小魔法使い以外が落ちる場合、小魔法使いは落ちない
						app.scr_hensu[3700] |= 0x1000;		// セット演出フラグ
					}
				}

				app.ply_act_mov_pos[old_act]	= app.chr_eve_pos_x;
				app.ply_act_mov_pos[old_act + 1]= app.chr_eve_pos_y;

				// This test must run before ply_act_flg is overwritten below. A party member
				// joining another character's state-11 fall takes its own point from
				// chr_eve_pos_fall_x/y, which also replaces the shared chr_eve_pos target.
				if (num < 2 && app.ply_act_flg == 11 && num != app.ply_act_num)
				{
					app.chr_eve_pos_x = app.ply_act_mov_pos[old_act] = app.chr_eve_pos_fall_x[num];
					app.chr_eve_pos_y = app.ply_act_mov_pos[old_act + 1] = app.chr_eve_pos_fall_y[num];
				}

				app.ply_act_flg = act;

				mx = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.chr_eve_pos_x, app.chr_eve_pos_y);
				// The speed magnitude is USER_KEY_BUTTON_MAX / cel_move_cnt * KEY_DIR_18, which
				// ply_act_go scales back down by KEY_DIR_18 each call.
				chr_spd_set(app, num, mx, USER_KEY_BUTTON_MAX / cel_move_cnt * KEY_DIR_18);

				// The fall effects restart here: zoom 100 and no fall line. chr_eve_fal_siz starts
				// at -1 so the first sinking step adds 0, and inhala_dis starts at 100 as the
				// previous distance that ply_act_go compares against.
				app.draw_chr_zoom = 100;
				app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100;
				app.draw_fall_line = 0;
				app.draw_fall_line_fall[0] = app.draw_fall_line_fall[1] = 0;
				app.chr_eve_fal_siz = -1;
				app.inhala_dis = 100;
				// Outside a joint fall, the character takes over ply_act_num and remembers the
				// previous owner in old_ply_act_num only while bit 0x8 is set. In a joint fall a
				// non-player becomes the owner, while the player only sets bit 0x20 and leaves the
				// owner unchanged.
				if ((app.scr_hensu[3700] & 0x1000) == 0)
				{
					// セット演出フラグ
					if ((app.scr_hensu[3700] & 0x8) != 0)
						app.old_ply_act_num = app.ply_act_num;
					else
						app.old_ply_act_num = -1;
					app.ply_act_num = num;
					app.scr_hensu[3700] |= 0x20;
				}
				else if (num != app.plyIdx)
					app.ply_act_num = num;
				else
					app.scr_hensu[3700] |= 0x20;
			}
		}
	}

	//------------------------------------------------------------------------------
	//	プレイヤー キャラ移動
	//------------------------------------------------------------------------------
	int ply_act_go(GameLib app, int num)
	{
		// Advances the current state one step for character num. Returns 0 normally, and 1 when
		// num must not move this call or after certain party landings. Returns 2 when a landing
		// started a map event.
		int		old_act,act, mx, my, ret;
		int		mag, spsit;

		ret = 0;
		if (num < 2)
		{
			old_act = (num + 1) * 2;
			if (num == app.plyIdx && app.gchr_hp[num] == 0)
				return (1);
		}
		else
			old_act = 0;

		spsit = 0;
		// ply_act_time_out counts calls since init, and most states force completion once it
		// passes 0x28 (40).
		app.ply_act_time_out++;
		// Characters above index 2 freeze while bit 0x10 is set, and during a joint fall (bit
		// 0x1000) only the player advances.
		if (num > 2 && (app.scr_hensu[3700] & 0x0010) != 0)
			return (1);
		if ((app.scr_hensu[3700] & 0x1000) != 0 && num != app.plyIdx)
			return (1);

		if (app.ply_act_flg == 4)
		{
			// 着弾演出時の上昇行動設定
			if (app.gchr_y[ num ] >= app.ply_act_mov_pos[old_act + 1])
			{
				// Once y reaches the stored target, the state becomes 2 for index 1 and 3
				// otherwise. ply_act_init is re-entered at once, so the pull's target and speed
				// are set on this same call.
				if (num == 1)
				{
					// ネガ
					app.ply_act_flg = 2;
				}
				else
				{
					// プレイヤー
					app.ply_act_flg = 3;
				}
				ply_act_init(app, num, (int) app.ply_act_flg);
			}
			else
			{
				my = 10;
				app.gchr_y[num] = app.gchr_object_y[num] += (short)my;
			}
		}
		else if (app.ply_act_flg == 2 || app.ply_act_flg == 3)
		{
			// 移動
			mx = app.gchr_x[num] + (app.gchr_atr_size_x[num] / 2);
			my = app.gchr_y[num] + (app.gchr_atr_size_y[num] - 1);
			// Arrival is tested on the foot point with a ±8 box around the target on both axes. On
			// arrival the top-left position is rebuilt from the target, and party members refresh
			// ply_fmov_x/y as 16.16 fixed point (value * 65536).
			if (mx >= (app.ply_act_mov_pos[old_act] - 8)
				&& mx <= (app.ply_act_mov_pos[old_act] + 8) && my >= (app.ply_act_mov_pos[old_act + 1] - 8)
				&& my <= (app.ply_act_mov_pos[old_act + 1] + 8))
			{
				// 移動完了
				app.gchr_x[num] = app.gchr_object_x[num] = (short)(app.ply_act_mov_pos[old_act] - (app.gchr_atr_size_x[num] / 2));
				app.gchr_y[num] = app.gchr_object_y[num] = (short)(app.ply_act_mov_pos[old_act + 1] - (app.gchr_atr_size_y[num] - 1));
				if (num < 2)
				{
					app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
					app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
				}
				app.gchr_spd_x[num] = app.gchr_spd_y[num] = 0;
				app.ply_act_flg = -1;
			}
			else
			{
				// 移動中
				if (mx < (app.ply_act_mov_pos[old_act] - 8)
					|| mx > (app.ply_act_mov_pos[old_act] + 8))
				{
					// Each axis outside its tolerance moves on its own. When speed / KEY_DIR_18
					// truncates to 0, that axis jumps straight to the target instead of stepping.
					app.gchr_x[num] = app.gchr_object_x[num] += (short)(app.gchr_spd_x[num] / KEY_DIR_18);
					if (app.gchr_spd_x[num] / KEY_DIR_18 == 0)
						app.gchr_x[num] = (short)(app.ply_act_mov_pos[old_act] - (app.gchr_atr_size_x[num] / 2));
					if (num < 2)
						app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
				}
				if (my < (app.ply_act_mov_pos[old_act + 1] - 8)
					|| my > (app.ply_act_mov_pos[old_act + 1] + 8))
				{
					app.gchr_y[num] = app.gchr_object_y[num] += (short)(app.gchr_spd_y[num] / KEY_DIR_18);
					if (app.gchr_spd_y[num] / KEY_DIR_18 == 0)
						app.gchr_y[num] = (short)(app.ply_act_mov_pos[old_act + 1] - (app.gchr_atr_size_y[num] - 1));
					if (num < 2)
						app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
				}
			}
		}
		else if (app.ply_act_flg == 6)
		{
			// 投げられ演出
			if (num == app.ply_sub_num && (app.scr_hensu[3700] & 4) != 0)
				return (1);

			// throw_ofs, the starting y gap from the thrower, shrinks by the absolute vertical
			// speed each call and is clamped at 0.
			if (app.throw_ofs > 0)
			{
				// Ｙ座標の差のオフセットスキップ
				if (app.gchr_spd_y[num] > 0)
					app.throw_ofs -= (short)app.gchr_spd_y[num];
				else
					app.throw_ofs += (short)app.gchr_spd_y[num];
			}
			if (app.throw_ofs < 0)
				app.throw_ofs = 0;

			//	投げ上げ
			app.gchr_y[num] = app.gchr_object_y[num] += (short)app.gchr_spd_y[num];

			// 通常
			if (app.ply_act_mov_sub[old_act + 1] != 0)
			{
				// While rising (the peak in ply_act_mov_sub is non-zero), x closes on the landing
				// x by at most 0x10 per call. For example, a gap of -40 moves 16 to the left.
				mx = app.ply_act_mov_pos[old_act] - app.gchr_x[num];
				if (mx < 0)
				{
					mx *= -1;
					if (mx > 0x10)
						mx = 0x10;
					app.gchr_x[num] -= (short)mx;
					app.gchr_object_x[num] = app.gchr_x[num];
					if (num < 2)
						app.ply_fmov_x[num] = (app.gchr_x[num] * 65536);
				}
				else if (mx > 0)
				{
					if (mx > 0x10)
						mx = 0x10;
					app.gchr_x[num] += (short)mx;
					app.gchr_object_x[num] = app.gchr_x[num];
					if (num < 2)
						app.ply_fmov_x[num] = (app.gchr_x[num] * 65536);
				}

				// At the peak, or after 0x28 calls, the character snaps to the peak height and the
				// peak is zeroed to mark the descent. The speed then reverses: facing 1 halves it
				// (-10 becomes 5), and other facings double it (-5 becomes 10).
				if (app.ply_act_time_out > 0x28 || app.gchr_y[ num] <= app.ply_act_mov_sub[old_act + 1])
				{
					app.ply_act_time_out = 0;
					app.gchr_y[num] = app.gchr_object_y[num] = app.ply_act_mov_sub[old_act + 1];
					app.ply_act_mov_sub[old_act + 1] = 0;
					if (app.gchr_muki[ app.plyIdx ] == 1)
						app.gchr_spd_y[num] = (short)((app.gchr_spd_y[num] * -1) / 2);
					else
						app.gchr_spd_y[num] = (short)((app.gchr_spd_y[num] * -1) * 2);
				}
			}
			else
			{
				// The descent repeats the capped horizontal approach until y reaches the landing y
				// or the timeout passes.
				mx = app.ply_act_mov_pos[old_act] - app.gchr_x[num];
				if (mx < 0)
				{
					mx *= -1;
					if (mx > 0x10)
						mx = 0x10;
					app.gchr_x[num] -= (short)mx;
					app.gchr_object_x[num] = app.gchr_x[num];
					if (num < 2)
						app.ply_fmov_x[num] = (app.gchr_x[num] * 65536);
				}
				else if (mx > 0)
				{
					if (mx > 0x10)
						mx = 0x10;
					app.gchr_x[num] += (short)mx;
					app.gchr_object_x[num] = app.gchr_x[num];
					if (num < 2)
						app.ply_fmov_x[num] = (app.gchr_x[num] * 65536);
				}

				if (app.ply_act_time_out > 0x28 || app.gchr_y[ num] >= app.ply_act_mov_pos[old_act + 1])
				{
					app.ply_act_time_out = 0;
					// The flag word is saved before ply_act_end clears bits 0x30 or 0x40C, so the
					// tests below see the bits as they stood during the throw.
					int		bak_scr = app.scr_hensu[3700];
					app.gchr_x[num] = app.gchr_object_x[num] = app.ply_act_mov_pos[old_act];
					app.gchr_y[num] = app.gchr_object_y[num] = app.ply_act_mov_pos[old_act + 1];
					if (num < 2)
					{
						app.ply_fmov_x[num] = (app.gchr_x[num] * 65536);
						app.ply_fmov_y[num] = (app.gchr_y[num] * 65536);
					}
					// 99 requests the landing event and hit checks at the end of this method. A
					// type 0 character then either swaps in through ply_main_chg, or, when bit
					// 0x10 was set, calls ply_buf_update three times and ply_trace. In that second
					// case it returns 0, or 1 if bit 0x2 was set, which skips those checks.
					ret = 99;
					ply_act_end(app, num);
					if (app.gchr_char_type[num] == 0)
					{
						if ((bak_scr & 0x10) == 0)
						{
							app.scr_hensu[3700] |= 0x0002;		// プレイヤー交換
							ply_main_chg(app);
						}
						else
						{
							ply_buf_update(app);
							ply_buf_update(app);
							ply_buf_update(app);
							ply_trace(app);
							ret = 0x0;
							if ((bak_scr & 2) != 0)
								ret = 0x1;
						}
					}
					else if (app.gchr_char_type[num] == 1
					        && app.gchr_dmg[num] == -1)
					{
						// ネガ 投げイベント後の最初の着地
						app.gchr_dmg[num] = 0;
					}
				}
			}
		}
		else if (app.ply_act_flg == 7)
		{
			// 小プレイヤーへの投てき
			if (num == app.ply_sub_num && (app.scr_hensu[3700] & 4) != 0)
				return (1);
			if (app.throw_ofs > 0)
			{
				// Ｙ座標の差のスキップ
				if (app.gchr_spd_y[num] > 0)
					app.throw_ofs -= (short)app.gchr_spd_y[num];
				else
					app.throw_ofs += (short)app.gchr_spd_y[num];
			}
			if (app.throw_ofs < 0)
				app.throw_ofs = 0;

			//	投げ上げ
			mag = 0;
			// The row of ply_act_ach_tbl follows the step count: 5, 6 and 7 select rows 1 to 3,
			// and any other count, including the player's 4, uses row 0. ply_act_ach_cnt runs from
			// 0 to ply_act_ach_max, so each row needs ply_act_ach_max + 1 entries.
			switch (app.ply_act_ach_max)
			{
				case 5:
					mag = 1;
					break;
				case 6:
					mag = 2;
					break;
				case 7:
					mag = 3;
					break;
			}
			app.gchr_x[num] = app.gchr_object_x[num] += (short)app.gchr_spd_x[num];
			app.gchr_y[num] = app.gchr_object_y[num]
				+= (short)ply_act_ach_tbl[mag][app.ply_act_ach_cnt];
			if (num < 2)
			{
				app.ply_fmov_x[num] = (app.gchr_x[num] * 65536);
				app.ply_fmov_y[num] = (app.gchr_y[num] * 65536);
			}
			app.ply_act_ach_cnt++;

			// The throw ends after ply_act_ach_max + 1 steps or at the timeout, snapping to the
			// target. Unlike state 6, a type 0 character with bit 0x10 just returns 0 or 1,
			// without the ply_buf_update calls.
			if (app.ply_act_time_out > 0x28 || app.ply_act_ach_cnt > app.ply_act_ach_max)
			{
				app.ply_act_time_out = 0;
				int		bak_scr = app.scr_hensu[3700];
				app.gchr_x[num] = app.gchr_object_x[num] = app.ply_act_mov_pos[old_act];
				app.gchr_y[num] = app.gchr_object_y[num] = app.ply_act_mov_pos[old_act + 1];
				if (num < 2)
				{
					app.ply_fmov_x[num] = (app.gchr_x[num] * 65536);
					app.ply_fmov_y[num] = (app.gchr_y[num] * 65536);
				}
				ret = 99;
				ply_act_end(app, num);
				if (app.gchr_char_type[num] == 0)
				{
					if ((bak_scr & 0x10) == 0)
					{
						app.scr_hensu[3700] |= 0x0002;		// プレイヤー交換
						ply_main_chg(app);
					}
					else
					{
						ret = 0x0;
						if ((bak_scr & 2) != 0)
							ret = 0x1;
					}
				}
				else if (app.gchr_char_type[num] == 1
				        && app.gchr_dmg[num] == -1)
				{
					// ネガ 投げイベント後の最初の着地
					app.gchr_dmg[num] = 0;
				}
			}
		}
		else if (app.ply_act_flg == 9)
		{
			// 飲み込まれ
			mag = app.gchr_spd[ num ];
			// A zero gchr_spd falls back to 5 per call. The character drops until it is level with
			// the player's object y.
			if (mag == 0)
				mag = 5;
			app.gchr_y[num] = app.gchr_object_y[num] += (short)mag;

			if (app.ply_act_time_out > 0x28 || app.gchr_y[ num] >= app.gchr_object_y[app.plyIdx])
			{
				app.ply_act_time_out = 0;
				app.gchr_y[num] = app.gchr_object_y[num] = app.gchr_object_y[app.plyIdx];
				ret = 99;
				spsit = 9;
				// Types 0 and 1, and move type KEY_DIR_4, end with 0. Anything else keeps 99 and,
				// when bit 0x8 is set, is lifted here with chr_lift_save mode 0. spsit = 9 stops
				// the landing block below from lifting it a second time.
				if (app.gchr_char_type[num] == 0)
					ret = 0;
				else if (app.gchr_char_type[num] == 1)
				{
					if (app.gchr_dmg[num] == -1)
						app.gchr_dmg[num] = 0;
					ret = 0;
				}
				else if (app.gchr_move_type[ num ] == KEY_DIR_4)
				{
					// 空破壊に吸い込まれた時
					bomb_mag_reset(app, num);
					ret = 0;
				}
				if (ret != 0 && (app.scr_hensu[3700] & 8) != 0)
				{
					// 持ち上げた
					chr_lift_save(app, app.scr_hensu[299], app.scr_hensu[300], num, 0);
				}
				ply_act_end(app, num);
			}
		}
		else if (app.ply_act_flg >= 11 && app.ply_act_flg <= KEY_DIR_SC_DN)
		{
			// 落ちる座標に移動(演出)
			act = sub_dis_get(app, app.gchr_x[num], app.gchr_y[num], app.ply_act_mov_pos[old_act], app.ply_act_mov_pos[old_act + 1]);
			if (num < 2)
				app.draw_fall_line = app.draw_fall_line_fall[num];

			if (app.ply_act_time_out > 0x28 || act <= KEY_DIR_2 || act >= app.inhala_dis
			        || app.draw_fall_line != 0)
			{
				// Only the owner, or a party member in a joint fall, completes here. For index 0
				// with bit 0x4, or bit 0x8 plus a remembered owner, the partner (old_ply_act_num,
				// or else index 1) moves along and keeps its vertical offset to num. A type 1
				// partner is released instead and forgotten.
				if (app.ply_act_num == num || (num < 2 && (app.scr_hensu[3700] & 4096) != 0))
				{
					int		sub_idx = -1;
					if (num == 0)
					{
						if ((app.scr_hensu[3700] & 4) != 0 || ((app.scr_hensu[3700] & 8) != 0 && app.old_ply_act_num != -1))
						{
							if (app.old_ply_act_num != -1)
							{
								sub_idx = app.old_ply_act_num;
								if (app.gchr_char_type[ sub_idx ] == 1)
								{
									// ネガ投げ完了大の処理
									if (app.gchr_dmg[ sub_idx ] == -1)
										app.gchr_dmg[ sub_idx ] = 0;
									sub_idx = app.old_ply_act_num = -1;
								}
							}
							else
								sub_idx = 1;
							if (sub_idx != -1)
							{
								int		ty;
								mx = app.ply_act_mov_pos[old_act];
								ty = app.gchr_y[ sub_idx ] - app.gchr_y[num];
								ty += app.ply_act_mov_pos[old_act + 1];
								app.gchr_x[ sub_idx ] = app.gchr_object_x[ sub_idx ] = (short)mx;
								app.gchr_y[ sub_idx ] = app.gchr_object_y[ sub_idx ] = (short)ty;
							}
						}
					}

					app.ply_act_time_out = 0;
					app.gchr_x[num] = app.gchr_object_x[num] = (app.ply_act_mov_pos[old_act]);
					app.gchr_y[num] = app.gchr_object_y[num] = (app.ply_act_mov_pos[old_act + 1]);
					if (num < 2)
					{
						app.ply_fmov_x[num] = (app.gchr_x[num] * 65536);
						app.ply_fmov_y[num] = (app.gchr_y[num] * 65536);
					}

					// Outside state KEY_DIR_SC_DN the character sinks in growing steps as
					// chr_eve_fal_siz goes 0, 1, 2 and so on. By the time it reaches 10 and ends
					// the fall, the character has dropped 0+1+…+10 = 55 units over 11 calls.
					// draw_fall_line is set to the bottom edge plus 2.
					if (app.ply_act_flg != KEY_DIR_SC_DN)
					{
						app.chr_eve_num = num;
						app.draw_fall_line = app.gchr_y[num] + app.gchr_atr_size_y[num] + 2;
						app.chr_eve_fal_siz++;
						app.gchr_y[num] = app.gchr_object_y[num] += app.chr_eve_fal_siz;
						if (sub_idx != -1)
						{
							app.chr_eve_num_sub = sub_idx;
							app.gchr_y[ sub_idx ] = app.gchr_object_y[ sub_idx ] += app.chr_eve_fal_siz;
						}
						if (num < 2)
							app.draw_fall_line_fall[num] = app.draw_fall_line;
					}

					if (app.draw_fall_line == 0 || app.chr_eve_fal_siz >= 10)
					{
						// 落ちる座標に移動完了⇒終了
						if (sub_idx != -1)
						{
							if (app.gchr_move_type[ sub_idx ] == KEY_DIR_4)
							{
								// 空破壊に吊り上げられた時
								bomb_mag_reset(app, sub_idx);
								sub_idx = app.old_ply_act_num = -1;
							}
						}
						ply_act_end(app, num);
						if (num == app.plyIdx)
							app.separate_flg = 1;
						// With a player swap (bit 0x2) and bit 0x80 set, both party members' spawn
						// points come from scr_hensu[3732..3735], and the value packed into 3730
						// by act 8 becomes worpMap. scr_hensu[6] = 6 then requests the map change.
						// Otherwise only num's warp parameters are set, and a falling player also
						// sets mapEV_clr_cansel to 2.
						if (num < 2 && (app.scr_hensu[3700] & 2) != 0
						        && (app.scr_hensu[3700] & 0x80) != 0)
						{
							app.worpPosX = (app.scr_hensu[3732 + app.plyIdx]);
							app.worpPosY = (app.scr_hensu[3734 + app.plyIdx]);
							app.scr_hensu[3714 + app.plyIdx] = app.gchr_make_x[ app.plyIdx ] = (short)app.worpPosX;
							app.scr_hensu[3716 + app.plyIdx] = app.gchr_make_y[ app.plyIdx ] = (short)app.worpPosY;
							app.scr_hensu[3714 + app.ply_sub_num] = app.gchr_make_x[ app.ply_sub_num ]
								= (app.scr_hensu[3732 + app.ply_sub_num]);
							app.scr_hensu[3716 + app.ply_sub_num] = app.gchr_make_y[ app.ply_sub_num ]
								= (app.scr_hensu[3734 + app.ply_sub_num]);
							worp_pos_para_set(app, app.plyIdx);
							app.worpPosX = (app.scr_hensu[3732 + app.plyIdx]);
							app.worpPosY = (app.scr_hensu[3734 + app.plyIdx]);
							app.worpMuki = app.gchr_muki[ app.plyIdx ];
							app.worpMap = (app.scr_hensu[3730 + app.plyIdx]);
							app.scr_hensu[6] = 6;		// マップ切り替えシーンを呼び出す
							app.local_map_jmp = -1;
						}
						else
						{
							if (num == app.plyIdx)
								app.mapEV_clr_cansel = 2;
							worp_pos_para_set(app, num);
						}
					}
				}
			}
			else
			{
				// 移動中
				app.gchr_x[num] = app.gchr_object_x[num] += (short)(app.gchr_spd_x[num] / KEY_DIR_18);
				app.gchr_y[num] = app.gchr_object_y[num] += (short)(app.gchr_spd_y[num] / KEY_DIR_18);
				if (num < 2)
				{
					app.ply_fmov_x[num] = (app.gchr_x[num] * 65536);
					app.ply_fmov_y[num] = (app.gchr_y[num] * 65536);
				}
			}
			app.inhala_dis = act;
		}

		// While a carry is active, the carried character rides on whichever character is being
		// stepped: same x, with y raised by num's height less 8.
		if (num != app.ply_act_num && (app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0)
		{
			app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[num];
			app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num]
				= (short)(app.gchr_y[num] - app.gchr_atr_size_y[num] + 8);
			if (app.ply_act_num < 2)
			{
				app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
				app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
			}
		}

		if (ret == 99)
		{
			int		evt_go = 0;
			int		hit;

			ret = 0;
			my = 0;

			// ダメージ消滅直前
			// ※ネガ飲みを追加
			mag = squ_hit_chk(app, (int) num, app.gchr_object_x[num], app.gchr_object_y[num], 2);
			// squ_hit_chk looks for a character at the landing point. The warp character, indices
			// below 2 and move type 5 are all ignored.
			if (mag == app.worp_chr_idx)
				mag = -1;
			if (mag < 2 || (mag != -1 && app.gchr_move_type[ mag ] == 5))
				mag = -1;

			if (mag != -1)
			{
				// 座標にIDが入っていた場合
				if (app.squ_hit_cnt > 1 || app.gchr_muki[ mag ] != 127
						|| chr_succes_chk(app, num, (int) mag, 0) != 0)
				{
					// 座標キャラとの直接反応可能か？
					if (map_floor_chk(app, num, app.gchr_object_x[ num ], app.gchr_object_y[ num ], app.gchr_muki[ num ], 2) != 0 )
					{
						mag = -1;
					}
					else
					{
						if (app.gchr_char_type[num] == 1)
							app.scr_hensu[KEY_DIR_SC_DN] = 4;
						app.scr_hensu[11] = (short)num;
						if (Scr_event_go_chk(app, (short)mag))
							ret = 2;
						else
							app.scr_hensu[11] = 0;
					}
					evt_go = 1;
				}
			}

			if (evt_go == 0)
			{
				// Here mag is either -1 or a rejected index of 2 or more, so the facing for the
				// hit test comes from the sub character or the player respectively. lif_thw_flg is
				// raised only for the duration of the talk_chk call.
				if (mag <= 1)
					act = app.ply_sub_num;
				else
					act = app.plyIdx;
				app.gchr_move_muki[ num ] = app.gchr_muki[ act ];
				app.lif_thw_flg = 1;

				//	攻撃判定
				hit = talk_chk(app, num, app.gchr_x[ num ], app.gchr_y[ num ], app.gchr_muki[ act ], 3);

				app.lif_thw_flg = 0;
				// A hit value from 0 to atrWlk[3] starts a fall (act 11) for anything that is not
				// type 1 or move type KEY_DIR_4. my = 1 then suppresses the lift below.
				if (hit >= 0 && hit <= app.atrWlk[3]
						&& app.gchr_char_type[ num ] != 1 && app.gchr_move_type[ num ] != KEY_DIR_4 )
				{
					ply_act_init(app, num, 11);
					if (num == 1)
					{
						ply_efe_draw_clr(app);
						app.map_name_pha = 0;
					}
					my = 1;
				}
			}

			if (spsit != 9)
			{
				// Non-party characters that neither fell nor came from the swallow state are
				// lifted with chr_lift_save mode 1.
				if (app.gchr_char_type[num] != 0 && my == 0)
				{
					// 持ち上げた
					chr_lift_save(app, app.scr_hensu[299], app.scr_hensu[300], num, 1);
				}
			}
		}

		return (ret);
	}

	//------------------------------------------------------------------------------
	//	プレイヤー キャラ移動終了
	//------------------------------------------------------------------------------
	void ply_act_end(GameLib app, int num)
	{
		// Adds 2 to the key wait and clears the action bits for this kind of character. It also
		// stops movement, clears gchr_flg bit 0x40 set by act 4, and resets ply_act_flg to -1.
		shared_data.syswindow_key_on_wait += 2;

		if (num == app.plyIdx)
		{
			// Ending the player's own action sets joy_wait to 3 when bit 0x10 was set, and leaves
			// ply_act_num unchanged.
			if ((app.scr_hensu[3700] & 0x0010) != 0)
				app.joy_wait = (long) 0x0003;
			app.scr_hensu[3700] &= ~0x0030;	// プレイヤー落とし・投げキャンセル
		}
		else
		{
			// Any other character releases ownership, and index 1 also calls ply_buf_chg at the
			// player's position. Bit 0x20 is cleared only for indices above 2, so index 2 leaves
			// it set.
			app.scr_hensu[3700] &= ~0x40C;		// プレイヤー運搬モードをOFF
			if (num == 1)
				ply_buf_chg(app, app.gchr_object_x[ app.plyIdx ], app.gchr_object_y[ app.plyIdx ], 0);
			if (num > 2)
				app.scr_hensu[3700] &= ~0x20;		// プレイヤー投げキャンセル
			app.ply_act_num = -1;
		}
		app.gchr_spd_x[num] = app.gchr_spd_y[num] = 0;
		chr_height_set(app, num);
		app.gchr_flg[num] &= ~0x0040;
		app.ply_act_flg = -1;
		app.worpWalk = app.worpWalkOld = 0;
	}

}
