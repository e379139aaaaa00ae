/*
 * Runs one think step for a field character and resolves map tile hit values for movement.
 * gctrl_gchr_think first decides whether character num is handled this call, then takes one
 * branch: a player action, a type 5 mover, easing toward the object target, or attaching the
 * acting character to the player. If the character has reached its target, it reads the next point
 * of its move route. Finally it keeps the fairy objects in step with the player's 0x400 state.
 * map_data_get writes map_hit_base and map_hit_umi, which toti_kaidan_chk and map_hit_get read
 * afterwards, so it must run first.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Returns ret: 1 when the character is skipped or filtered out, otherwise the result of
	/// ply_act_go or gctrl_gchr_move_add, forced to 0 by a character change or to 1 after the
	/// player's talk check.
	/// </summary>
	private int gctrl_gchr_think(GameLib app, int num, int flg)
	{
		sbyte muki;
		int ret;
		int sizeMul;
		int spd;
		int diffX;
		int diffY;
		int rotDir;
		int rotWait;
		int objY;
		int talkHit;
		int moveLen;
		int viewRet;
		int mukiSetFlg;
		int jumpFlg;
		int npcIdx;
		int rotVal;
		int cmdIdx;
		short deg;
		int skipFlg;
		int result = 1;
		
		// route_move is shared across all calls, so it counts calls rather than frames. While a
		// target is pending it is set back to 3 each call. After the target clears, calls go 3→2,
		// 2→1, 1→0, and the fourth call, seeing 0, resets the fairy recheck state. A negative
		// route_move is left alone.
		if (route_move > 0) {
			route_move--;
		} else if (route_move == 0) {
			fairy_rechk_distance = -1;
			fairy_rechk_dir = -1;
			fairy_last_jump_flg = 0;
		}
		
		if (app.sys_save[KEY_DIR_14] == 0) {
			if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) {
				route_move = 3;
			}
		}
		
		skipFlg = 0;
		// Off-screen characters of char type 1 (num 2 and up) that are not the acting character
		// are skipped. The next test may turn this back into -1.
		if (num >= 2 && app.gchr_move_type[num] != 9 && app.gchr_char_type[num] == 1 && app.ply_act_num != num && scroll_area_chk(app, app.gchr_x[num], app.gchr_y[num]) == 0) {
			skipFlg = 1;
		}
		
		// Characters outside the 128 margin are thought on alternate calls by parity. For example,
		// with game_think_cnt 4, num 6 is skipped and num 7 gets -1 and runs. The -1 also
		// overrides the skip set just above.
		if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 0x10000) == 0 && app.gchr_atr_type[num] != 1 && !chk_scr_area(app, num, app.gchr_x[num], app.gchr_y[num], 128, 0)) {
			if (((app.game_think_cnt & 1) == (num & 1))) {
				skipFlg = 1;
			} else {
				skipFlg = -1;
			}
		}
		
		// moveIdx is -1 when the character has no active move route. That value disables the route
		// step further down.
		int moveIdx = move_chr_chk(app, num);
		
		// Skipped, lifeless, or off-screen characters with no route, no 0x2000 flag and not type 5
		// stop here. A pending out_cnt is turned into flag 0x10 with think_cnt set to
		// KEY_ALL_WORK_IDX.
		if (skipFlg == 1 || !gchr_chk_life(app, num) || ((app.gchr_flg[num] & 0x2000) == 0 && moveIdx == -1 && app.gchr_move_type[num] != 5 && !chk_scr_area(app, num, app.gchr_x[num], app.gchr_y[num], 128, 0))) {
			if (app.gchr_out_cnt[num] > 0) {
				app.gchr_flg[num] |= 0x10;
				app.gchr_think_cnt[num] = KEY_ALL_WORK_IDX;
				app.gchr_out_cnt[num] = 0;
			}
			return 1;
		}
		
		// Type 5 movers keep their earlier bef position.
		if (app.gchr_move_type[num] != 5) {
			app.gchr_bef_x[num] = app.gchr_x[num];
			app.gchr_bef_y[num] = app.gchr_y[num];
		}
		
		ret = 0;
		sizeMul = 1;
		// sizeMul doubles the step passed to gctrl_gchr_move for wide characters with image
		// numbers below 113.
		if (app.gchr_image_num[num] < 113 && app.gchr_atr_size_x[num] > USER_KEY_BUTTON_MAX) {
			sizeMul = 2;
		}
		
		if (app.ply_act_flg > 0) {
			// Action 10 freezes every character from 2 upward except the acting one.
			if (app.ply_act_flg == 10 && num >= 2 && app.ply_act_num != num) {
				return 1;
			}
			
			// When the KEY_DIR_SHARP bit of scr_hensu[3700] is set (outside action 11 for num
			// below 2), only the acting character and the player continue. Otherwise only the
			// acting character continues, unless action 11 runs with move_masu_flg 2. In action
			// 11, characters 2 and up never continue.
			if ((app.ply_act_flg != 11 || num >= 2) && (app.scr_hensu[3700] & KEY_DIR_SHARP) != 0) {
				if (num != app.ply_act_num && num != app.plyIdx) {
					return 1;
				}
			} else {
				if (app.ply_act_flg != 11 || app.move_masu_flg != 2) {
					if (num != app.ply_act_num) {
						return 1;
					}
				}
				
				if (app.ply_act_flg == 11 && num >= 2) {
					return 1;
				}
			}
			
			ret = ply_act_go(app, num);
		} else {
			bool efeWait = false;
			// While effects 3 to 5 run with ply_efe_cnt at 0 or more, everyone but the player
			// returns. The player skips movement but still reaches the tail with result 1.
			if (app.ply_efe_num >= 3 && app.ply_efe_num <= 5) {
				if (app.ply_efe_cnt >= 0) {
					if (num != app.plyIdx) {
						return 1;
					}
					efeWait = true;
				}
			}
			
			if (!efeWait) {
				if (app.gchr_move_type[num] == 5) {
					// Type 5 moves only while plyDth is 0. With positive speed it steps along
					// gchr_move_muki once think_cnt reaches 0, and otherwise counts down clamped
					// at 0. Speed 0 or less hands off to mov_flor_flg_chk.
					if (app.plyDth == 0) {
						spd = app.gchr_spd[num];
						if (spd > 0) {
							if (app.gchr_think_cnt[num] == 0) {
								gctrl_gchr_move(app, num, app.gchr_move_muki[num], (short)spd, 3, app.gchr_spd[num], sizeMul);
							} else {
								app.gchr_think_cnt[num]--;
								if (app.gchr_think_cnt[num] < 0) {
									app.gchr_think_cnt[num] = 0;
								}
							}
						} else {
							mov_flor_flg_chk(app, num);
						}
					}
				} else if ((num == app.plyIdx && (app.ply_fmov_x[num] != app.gchr_object_x[num] * 65536 || app.ply_fmov_y[num] != app.gchr_object_y[num] * 65536)) || (num != app.plyIdx && (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num]) || (app.gchr_old_z[num] != 0 || app.gchr_add_pru_cnt[num] != 0 || app.gchr_rot_add[num] != 0))) {
					// result 0 keeps the tail, including the route step, from running until the
					// character has arrived.
					result = 0;
					
					// For example, target x 200, x 196 and speed 8 give diffX 4 < 8, so the x axis
					// bits 0xC0 are dropped from ply_next_pos_key. This stops a one-step overshoot
					// on that axis.
					if (num == app.plyIdx && app.sys_save[KEY_DIR_14] <= 1 && app.ply_next_pos_key != 0) {
						diffX = app.ply_next_pos_x - app.gchr_x[num];
						diffY = app.ply_next_pos_y - app.gchr_y[num];
						if (diffX < 0) {
							diffX = diffX * -1;
						}
						if (diffY < 0) {
							diffY = diffY * -1;
						}
						
						if (diffX < app.gchr_spd[num]) {
							app.ply_next_pos_key &= ~0xC0L;
						}
						if (diffY < app.gchr_spd[num]) {
							app.ply_next_pos_key &= ~0x9L;
						}
					}
					
					ret = gctrl_gchr_move_add(app, num, 1, moveIdx);
					app.gchr_stp_cnt[num] = 0;
					
					if (num == app.plyIdx) {
						if (app.scr_msg_wait != 3) {
							ply_trace(app);
						}
						
						// chg_key_flgw -1 means a character change may be taken. Both paths set it
						// to 6, so the block does not run again until it is set back to -1. The
						// change itself needs a 0x20C00000 key bit, scr_hensu[269] and [270] in
						// 0..1, no 0x4C bits in scr_hensu[3700] and scr_flg[1652] clear.
						if (app.chg_key_flgw == -1) {
							if ((app.chg_key_flg & 0x20C00000L) != 0 && app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 && app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2) {
								app.chg_key_flgw = 6;
								app.chg_key_flg = 0;
								app.last_sepa_cnt = 6;
								if ((app.scr_hensu[3700] & 76) == 0 && app.scr_flg[1652] == 0) {
									ply_main_chg(app);
									// continue_flg 2 skips sp_chr_save and lengthens last_sepa_cnt
									// to 20.
									if (app.continue_flg != 2) {
										sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
									} else {
										app.last_sepa_cnt = 20;
									}
									app.joyTrg = app.joyAddTrg = app.joyAdd = app.joy = 0;
									snd_req_sub(app, 14, 1);
									ret = 0;
								}
							} else {
								app.chg_key_flgw = 6;
								app.joyTrg = 0;
								app.joy = 0;
								ret = 0;
							}
						}
						
						// With flag 0x400 the player turns one step every third call: genCnt goes
						// 0→1→2, and on 2 it turns and resets.
						if ((app.gchr_flg[num] & 0x400) != 0) {
							rotDir = 1;
							if (app.genCnt >= 2) {
								app.gchr_muki[num] += (sbyte)rotDir;
								app.gchr_muki[num] &= 3;
								app.genCnt = 0;
							} else {
								app.genCnt++;
							}
						}
					}
					
					app.gchr_stp_cnt[num] = 0;
					
					// gchr_add_pru toggles 3, 0, 3, 0. The counter drops only on the calls where
					// it is 0, so a count of 2 lasts four calls and ends with both at 0.
					if (app.gchr_add_pru_cnt[num] != 0) {
						if (app.gchr_add_pru[num] == 0) {
							app.gchr_add_pru_cnt[num]--;
							if (app.gchr_add_pru_cnt[num] == 0) {
								app.gchr_add_pru[num] = 0;
							} else {
								app.gchr_add_pru[num] = 3;
							}
						} else {
							app.gchr_add_pru[num] = 0;
						}
					}
					
					if (app.gchr_rot_add[num] != 0) {
						// rot_add keeps the wait in its units digit and the direction in its
						// range: below 20 turns -1, otherwise +1. With 23, the wait is 3, so
						// facing steps +1 every fourth call until it returns to gchr_rot_muki, one
						// full turn.
						rotWait = app.gchr_rot_add[num] % 10;
						rotDir = 1;
						if (app.gchr_rot_add[num] < 20) {
							rotDir = -1;
						}
						
						if ((app.gchr_rot_cnt[num] & 0xff) >= rotWait) {
							app.gchr_muki[num] += (sbyte)rotDir;
							app.gchr_muki[num] &= 3;
							if (app.gchr_muki[num] == app.gchr_rot_muki[num]) {
								app.gchr_rot_add[num] = 0;
							}
							app.gchr_rot_cnt[num] = 0;
						} else {
							app.gchr_rot_cnt[num]++;
						}
					}
					
					// old_z is the number of hops left and object_z the vertical speed, reduced by
					// SYS_KEY_BUTTON_ON each call. On landing (z at 0 or below), another hop
					// relaunches with make_z. A nonzero bef_z also spins facing each call: 1 turns
					// -1, anything else +1.
					if (app.gchr_old_z[num] != 0) {
						if (app.gchr_bef_z[num] != 0) {
							rotDir = 1;
							if (app.gchr_bef_z[num] == 1) {
								rotDir = -1;
							}
							app.gchr_muki[num] += (sbyte)rotDir;
							app.gchr_muki[num] &= 3;
						}
						app.gchr_object_z[num] -= SYS_KEY_BUTTON_ON;
						app.gchr_z[num] += app.gchr_object_z[num];
						if (app.gchr_z[num] <= 0) {
							app.gchr_z[num] = 0;
							app.gchr_old_z[num]--;
							if (app.gchr_old_z[num] > 0) {
								app.gchr_object_z[num] = app.gchr_make_z[num];
							}
						}
					} else if (moveIdx != -1 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && app.gchr_old_z[num] != 0 && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0) {
						result = 1;
					}
				} else if (app.ply_act_num == num && ply_status_chk(app, 0)) {
					if (app.ply_act_num == 1) {
						app.gchr_muki[num] = app.gchr_move_muki[num] = app.gchr_muki[app.plyIdx];
					}
					// Holds the acting character over the player. For example, player y 300 and
					// size_y 32 give 300 - 31 + 8 = 277, with x copied from the player.
					objY = app.gchr_y[app.plyIdx] - (app.gchr_atr_size_y[app.ply_act_num] - 1) + 8;
					app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[app.plyIdx];
					app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)objY;
					// Indices 0 and 1 also track a 16.16 position, which must be kept equal to the
					// whole pixel position.
					if (app.ply_act_num < 2) {
						app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
						app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
					}
				}
			}
		}
		
		// Tail runs once the character is settled and flag 0x2 is clear.
		if (result != 0 && (app.gchr_flg[num] & 0x2) == 0) {
			app.gchr_flg[num] &= ~0x200;
			
			if ((app.gchr_flg[num] & 0x400) != 0) {
				talkHit = -1;
				app.gchr_flg[num] |= 0xc0;
				// Faces opposite (muki + 2, wrapped to 0..3) and steps back 64 / cel_move_cnt
				// pixels, e.g. 8 when cel_move_cnt is 8.
				muki = (sbyte)((app.gchr_muki[num] + 2) & 3);
				moveLen = 64 / cel_move_cnt;
				gctrl_gchr_move(app, num, muki, (short)moveLen, 1, moveLen, sizeMul);
				
				if (num == app.plyIdx) {
					talkHit = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.gchr_muki[num], 3);
					// The atrWlk[3] range is tested before atrWlk[5], so a hit inside both starts
					// action 11 rather than the srp state.
					if (app.atrWlk[3] > 0 && talkHit >= 0 && talkHit <= app.atrWlk[3]) {
						ply_act_init(app, num, 11);
					} else if (app.atrWlk[5] > 0 && talkHit >= 0 && talkHit <= app.atrWlk[5]) {
						app.ply_srp_flg = 1;
						app.ply_srp_cnt = 8;
					}
					ret = 1;
				}
				
				// A non-player, or a player whose talk check found nothing, with flag 0x100000
				// keeps its 0x1004C0 flags until stp_cnt becomes positive. Otherwise they are
				// cleared at once and the damage count is capped at 6.
				if (talkHit < 0 && (app.gchr_flg[num] & 0x100000) != 0) {
					if (app.gchr_stp_cnt[num] > 0) {
						app.gchr_flg[num] &= ~0x1004C0;
					}
				} else {
					app.gchr_flg[num] &= ~0x1004C0;
					if (app.ply_srp_flg == 0) {
						app.gchr_move_muki[num] = app.gchr_muki[num];
					}
					if (app.gchr_dam_cnt[num] > 6) {
						app.gchr_dam_cnt[num] = 6;
					}
				}
			} else if (app.gchr_out_cnt[num] != 0) {
				// A running out_cnt turns the character one step whenever it is a multiple of 4.
				if ((app.gchr_out_cnt[num] & 3) == 0) {
					app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)((app.gchr_muki[num] + 1) & 3);
				}
			}
			
			if (moveIdx != -1) {
				// While a route point's wait runs, holding select with scr_flg[59] set raises
				// frate_high for character 0.
				if (app.move_wait_time[moveIdx] > 0) {
					app.move_wait_time[moveIdx]--;
					if ((app.joy & _KEY_DIR_SELECT) != 0 && app.scr_flg[59] != 0 && num == 0) {
						shared_data.frate_high = 200;
					}
				} else if (app.move_pos_idx[moveIdx] < app.move_pos_cnt[moveIdx]) {
					mukiSetFlg = 0;
					jumpFlg = 0;
					// The point becomes the new object target, which the movement branch eases
					// toward on later calls.
					app.gchr_object_x[num] = app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]];
					app.gchr_object_y[num] = app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]];
					
					// Jump mode 2 teleports straight onto the point. Other nonzero modes warp the
					// player through local_map_jmp instead of moving it here, and teleport other
					// characters, rechecking their view.
					if (app.move_jmp[moveIdx][app.move_pos_idx[moveIdx]] == 2) {
						app.gchr_x[num] = app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]];
						app.gchr_y[num] = app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]];
						if (num < 2) {
							app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
							app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
						}
					} else if (app.move_jmp[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
						if (app.plyIdx == num) {
							app.player_walk_end_flg_bk = app.player_walk_end_flg;
							app.worpPosX = app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]];
							app.worpPosY = app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]];
							app.worpMuki = app.gchr_muki[num];
							app.worpMap = app.mapNum;
							app.local_map_jmp = 2;
							app.scr_hensu[6] = 6;
							if (app.scr_hensu[261] == 0) {
								app.q_save_flg = true;
							}
						} else {
							app.gchr_x[num] = app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]];
							app.gchr_y[num] = app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]];
							if (num < 2) {
								app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
								app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
							}
							viewRet = v2_chr_view_chk(app, num);
							if (viewRet != -1) {
								gctrl_char_view_change(app, num);
							}
						}
						
						// ply_pos_buf[11] is refreshed only when the player's position differs
						// from it.
						if (num == app.plyIdx) {
							if (app.gchr_x[app.plyIdx] != app.ply_pos_buf[11][0] || app.gchr_y[app.plyIdx] != app.ply_pos_buf[11][1]) {
								ply_buf_chg(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0);
							}
						}
						
						jumpFlg = 1;
					}
					
					app.gchr_spd[num] = app.move_spd[moveIdx][app.move_pos_idx[moveIdx]];
					
					// Route facing is ignored while flag 0x80 is set, unless gchr_flg2 bit 0x8
					// overrides it.
					if ((app.gchr_flg[num] & 0x80) == 0 || (app.gchr_flg2[num] & 0x8) != 0) {
						// Facing 127 means face the target. For example, deg 100 gives (100 + 45)
						// / 90 = 1, and deg 350 gives 395 / 90 = 4, wrapped to 0.
						if (app.move_muki[moveIdx][app.move_pos_idx[moveIdx]] == 127) {
							if (app.gchr_x[num] != app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]] || app.gchr_y[num] != app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]]) {
								deg = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_object_x[num], app.gchr_object_y[num]);
								app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)((deg + 45) / 90 & 3);
								if (num == app.plyIdx) {
									app.worpMuki = app.gchr_move_muki[num];
								}
								app.gchr_talk_flg[num] = -1;
								if (num < 2) {
									app.ply_fmov_muki[num] = app.gchr_move_muki[num];
								}
								mukiSetFlg = 1;
							}
						} else {
							app.gchr_muki[num] = app.gchr_move_muki[num] = app.move_muki[moveIdx][app.move_pos_idx[moveIdx]];
							if (num == app.plyIdx) {
								app.worpMuki = app.gchr_move_muki[num];
								if (app.gchr_talk_id != -1) {
									app.gchr_talk_flg[app.gchr_talk_id] = -1;
									app.gchr_talk_id = -1;
								}
							}
							if (num < 2) {
								app.ply_fmov_muki[num] = app.gchr_move_muki[num];
							}
							mukiSetFlg = 1;
						}
					}
					
					if (jumpFlg != 0) {
						if (num == app.ply_sub_num) {
							app.worpMukiSub = app.gchr_move_muki[num];
							app.worpPosXSub = app.gchr_x[num];
							app.worpPosYSub = app.gchr_y[num];
						}
					}
					
					npcIdx = ply_npc_get(app);
					if (npcIdx > 0 && npcIdx == num) {
						app.ply_npc_muki = app.gchr_muki[num];
					}
					
					// This wait is counted down on later calls before the following point is read.
					app.move_wait_time[moveIdx] = app.move_wait[moveIdx][app.move_pos_idx[moveIdx]];
					
					if (app.move_flg_set[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
						app.gchr_flg[num] |= app.move_flg_set[moveIdx][app.move_pos_idx[moveIdx]];
						if ((app.move_flg_set[moveIdx][app.move_pos_idx[moveIdx]] & 0x20) != 0) {
							mukiSetFlg = 1;
						}
					}
					
					if (app.move_flg_clr[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
						app.gchr_flg[num] &= ~app.move_flg_clr[moveIdx][app.move_pos_idx[moveIdx]];
						mukiSetFlg = 1;
					}
					
					// A hop count starts hops with launch speed 576 and keeps pyon_rot as the spin
					// direction. Without hops, pyon_rot's low byte is a rotation code: values
					// below 10 are scaled, so 1 becomes 10 (wait 0, turn -1) and 2 becomes 20
					// (wait 0, turn +1).
					if (app.move_pyon_cnt[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
						app.gchr_old_z[num] = app.move_pyon_cnt[moveIdx][app.move_pos_idx[moveIdx]];
						app.gchr_object_z[num] = app.gchr_make_z[num] = 576;
						app.gchr_bef_z[num] = app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]];
						mukiSetFlg = 1;
					} else if (app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
						rotVal = app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]] & 0xff;
						if (rotVal < 10) {
							rotVal *= 10;
						}
						app.gchr_rot_add[num] = (sbyte)rotVal;
						app.gchr_rot_cnt[num] = 0;
						app.gchr_rot_muki[num] = app.gchr_muki[num];
						mukiSetFlg = 1;
					}
					
					if (app.move_pru_cnt[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
						app.gchr_add_pru_cnt[num] = app.move_pru_cnt[moveIdx][app.move_pos_idx[moveIdx]];
						app.gchr_add_pru[num] = 3;
						mukiSetFlg = 1;
					}
					
					// Each route point holds one command slot. Its first entry picks the action
					// and the rest are its arguments; other codes do nothing.
					for (cmdIdx = 0; cmdIdx < 1; cmdIdx++) {
						switch (app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmdIdx][0]) {
							case 69:
								efe_set(app, app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmdIdx][1], app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmdIdx][2], app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmdIdx][3], app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmdIdx][4], app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmdIdx][5]);
								break;
							case 77:
								scr_snd_req(app, app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmdIdx][1], app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmdIdx][2]);
								break;
							case 68:
							case 70:
							case 85:
								scr_flg_set(app, app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmdIdx][1], app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmdIdx][2]);
								break;
							case 72:
								scr_hensu_set(app, app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmdIdx][1], app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmdIdx][2]);
								break;
							case 86:
								vib_time_set(app, app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmdIdx][1]);
								break;
						}
					}
					
					app.move_pos_idx[moveIdx]++;
					// A non-looping route whose last point is already reached, with no wait or
					// animation pending, is removed at once. Otherwise the branches below loop it
					// or remove it on a later call.
					if (app.move_lop_flg[moveIdx] == 0 && app.move_wait_time[moveIdx] == 0 && app.move_pos_idx[moveIdx] >= app.move_pos_cnt[moveIdx] && app.gchr_object_x[num] == app.gchr_x[num] && app.gchr_object_y[num] == app.gchr_y[num] && app.gchr_old_z[num] == 0 && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0) {
						move_chr_kill(app, num);
					}
				} else if (app.move_lop_flg[moveIdx] != 0) {
					app.move_pos_idx[moveIdx] = 0;
				} else {
					move_chr_kill(app, num);
				}
			} else if (tnk_act_chk(app, num) && muki_chg_chk(app, num)) {
				if (app.gchr_move_type[num] == 17) {
					switch_on_chr_chk(app, num);
				} else if (app.gchr_move_type[num] == 18) {
					bomb_chr_think(app, num);
				} else if (app.gchr_move_type[num] == 19) {
					tbox_tmp_think(app, num);
				}
			}
		}
		
		if (num == app.plyIdx) {
			// On each change of the player's 0x400 flag, relative to fairy_last_jump_flg, the
			// fairies are advanced three times and then snapped onto the player. Toggling the flag
			// limits this to once per change.
			if ((app.gchr_flg[num] & 0x400) == 0 && fairy_last_jump_flg != 0) {
				fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
				fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
				fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
				
				app.fairy_obj_x[0] = app.gchr_x[num];
				app.fairy_obj_y[0] = app.gchr_y[num];
				app.fairy_obj_x[1] = app.gchr_x[num];
				app.fairy_obj_y[1] = app.gchr_y[num];
				app.fairy_obj_x[2] = app.gchr_x[num];
				app.fairy_obj_y[2] = app.gchr_y[num];
				
				fairy_last_jump_flg = 0;
			} else if ((app.gchr_flg[num] & 0x400) != 0 && fairy_last_jump_flg == 0) {
				fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
				fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
				fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
				
				app.fairy_obj_x[0] = app.gchr_x[num];
				app.fairy_obj_y[0] = app.gchr_y[num];
				app.fairy_obj_x[1] = app.gchr_x[num];
				app.fairy_obj_y[1] = app.gchr_y[num];
				app.fairy_obj_x[2] = app.gchr_x[num];
				app.fairy_obj_y[2] = app.gchr_y[num];
				
				fairy_last_jump_flg = 1;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Returns false and counts gchr_muki_chg down by one while it is nonzero, so n pending counts
	/// block n calls.
	/// </summary>
	private bool muki_chg_chk(GameLib app, int num)
	{
		if (app.gchr_muki_chg[num] != 0) {
			app.gchr_muki_chg[num]--;
			return false;
		}
		
		return true;
	}
	
	private int move_ok_hit_get(GameLib app)
	{
		// One below atrWlk[1], the value map_data_get returns outside the map, clamped to 0.
		int hit = app.atrWlk[1] - 1;
		if (hit < 0) {
			hit = 0;
		}
		return hit;
	}
	
	public bool toti_kaidan_chk(GameLib app, int hit)
	{
		bool result = false;
		
		// Accepts hit in [atrWlkStiStart, atrWlk[23]). Otherwise it retries with map_hit_base, the
		// raw tile from the last map_data_get, so a value rewritten by the extra layer still
		// matches its base tile.
		if (hit >= app.atrWlkStiStart && hit < app.atrWlk[23]) {
			result = true;
		} else if (hit != app.map_hit_base) {
			hit = app.map_hit_base;
			if (hit >= app.atrWlkStiStart && hit < app.atrWlk[23]) {
				result = true;
			}
		}
		
		return result;
	}
	
	public int map_data_get(GameLib app, int mx, int my)
	{
		int hit;
		
		// Outside the map it returns atrWlk[1] without updating map_hit_base or map_hit_umi, which
		// keep their earlier values.
		if (mx < 0 || my < 0 || mx >= app.map_size_x || my >= app.map_size_y) {
			hit = app.atrWlk[1];
			return hit;
		}
		
		// Only the low 12 bits of the tile are the hit value. The map is indexed [x][y].
		hit = app.map_data[mx][my] & 0x0FFF;
		app.map_hit_base = hit;
		app.map_hit_umi = 0;
		
		// map_hit_umi marks tiles in (atrWlk[1], atrWlk[3]], and only when atrWlkCnt[3] is
		// positive.
		if (app.atrWlkCnt[3] > 0 && hit > app.atrWlk[1] && hit <= app.atrWlk[3]) {
			app.map_hit_umi = 1;
		}
		
		if (hit < app.atrWlk[1] || app.map_hit_umi != 0) {
			// For such tiles, or those below atrWlk[1], an extra layer entry whose low byte is not
			// 255 supplies the hit instead.
			if ((app.map_ex_data[mx][my] & 0xFF) != 255) {
				hit = app.map_ex_data_hit[mx][my] & 0x0FFF;
			}
		}
		
		return hit;
	}
	
	public int map_hit_get(GameLib app, int num, int mx, int my)
	{
		int hit = map_data_get(app, mx, my);
		
		// Only the player's hit is adjusted. The kakoi result is applied after the fixed floor
		// check, so it can override it.
		if (num == app.plyIdx) {
			if (kotei_flo_chk(app, mx, my) != 0) {
				hit = move_ok_hit_get(app);
			}
			
			if (app.scr_flg[37] == 0) {
				int kakoi = kakoi_wlk_chk(app, mx, my);
				if (kakoi != -1) {
					if (kakoi != 0) {
						hit = move_ok_hit_get(app);
					} else {
						hit = app.atrWlk[1];
					}
				}
			} else if (app.ship_chk_cancel == 0) {
				// Mode 2 lets every tile through. Mode 5 allows two ranges. Other modes allow
				// [atrWlk[21], atrWlk[3]], remap map_hit_umi tiles through map_toti_hanten, and
				// block the rest with atrWlk[1].
				if (app.scr_flg[37] == 2) {
					hit = move_ok_hit_get(app);
				} else if (app.scr_flg[37] == 5) {
					if ((hit >= app.atrWlk[21] && hit <= app.atrWlk[3]) || (hit >= app.atrWlk[16] && hit <= app.atrWlk[19])) {
						hit = move_ok_hit_get(app);
					}
				} else if (hit >= app.atrWlk[21] && hit <= app.atrWlk[3]) {
					hit = move_ok_hit_get(app);
				} else if (app.map_hit_umi != 0 && hit > app.atrWlk[3] && hit <= app.atrWlk[19]) {
					hit = map_toti_hanten(app, hit);
				} else if (hit < app.atrWlk[1] || (hit > app.atrWlk[1] && app.map_hit_umi == 0)) {
					hit = app.atrWlk[1];
				}
			}
		}
		
		return hit;
	}
	
	/// <summary>
	/// Thresholds are checked in the written order, and the first one not exceeded whose count is
	/// nonzero wins. Pairs 8/9, 10/11, 12/19, 13/18, 14/17 and 15/16 swap. A value past every
	/// threshold is returned unchanged.
	/// </summary>
	private int map_toti_hanten(GameLib app, int hit)
	{
		if (hit <= app.atrWlk[22] && app.atrWlkCnt[22] > 0) {
			hit = move_ok_hit_get(app);
		} else if (hit <= app.atrWlk[8] && app.atrWlkCnt[8] > 0) {
			hit = app.atrWlk[9];
		} else if (hit <= app.atrWlk[9] && app.atrWlkCnt[9] > 0) {
			hit = app.atrWlk[8];
		} else if (hit <= app.atrWlk[10] && app.atrWlkCnt[10] > 0) {
			hit = app.atrWlk[11];
		} else if (hit <= app.atrWlk[11] && app.atrWlkCnt[11] > 0) {
			hit = app.atrWlk[10];
		} else if (hit <= app.atrWlk[12] && app.atrWlkCnt[12] > 0) {
			hit = app.atrWlk[19];
		} else if (hit <= app.atrWlk[13] && app.atrWlkCnt[13] > 0) {
			hit = app.atrWlk[18];
		} else if (hit <= app.atrWlk[14] && app.atrWlkCnt[14] > 0) {
			hit = app.atrWlk[17];
		} else if (hit <= app.atrWlk[15] && app.atrWlkCnt[15] > 0) {
			hit = app.atrWlk[16];
		} else if (hit <= app.atrWlk[16] && app.atrWlkCnt[16] > 0) {
			hit = app.atrWlk[15];
		} else if (hit <= app.atrWlk[17] && app.atrWlkCnt[17] > 0) {
			hit = app.atrWlk[14];
		} else if (hit <= app.atrWlk[18] && app.atrWlkCnt[18] > 0) {
			hit = app.atrWlk[13];
		} else if (hit <= app.atrWlk[19] && app.atrWlkCnt[19] > 0) {
			hit = app.atrWlk[12];
		}
		
		return hit;
	}
	
	private int ship_oriru_chk(GameLib app)
	{
		// ship_chk_cancel is 1 only for the duration of this check and is cleared before
		// returning.
		app.ship_chk_cancel = 1;
		int result = 0;
		int plyNo = app.plyIdx;
		int chrIdx;
		// Tests the point 64 pixels ahead in the player's facing direction.
		int posX = muki_pos_get(app, 0, app.gchr_x[plyNo], app.gchr_muki[plyNo], 64);
		int posY = muki_pos_get(app, 1, app.gchr_y[plyNo], app.gchr_muki[plyNo], 64);
		
		if (land_hit_chk(app, plyNo, posX, posY) != 0) {
			chrIdx = chr_idx_search(app, plyNo, (short)posX, (short)posY, 1);
			// No character there, or only one of char type 11, lets the tile decide.
			if (chrIdx < 0 || app.gchr_char_type[chrIdx] == 11) {
				int mapPut;
				int[,] ngTbl = {{0, 59, 59}};
				result = 1;
				// Dividing by 64 gives the tile, e.g. x 200 is tile 3. Only the low 16 bits of
				// map_data_put are compared.
				mapPut = app.map_data_put[posX / 64][posY / 64] & 0xFFFF;
				// The single ngTbl row makes a put value of exactly 59 return 0. chrIdx is reused
				// here as the row counter.
				for (chrIdx = 0; chrIdx < ngTbl.GetLength(0); chrIdx++) {
					if (ngTbl[chrIdx, 0] == 0 && mapPut >= ngTbl[chrIdx, 1] && mapPut <= ngTbl[chrIdx, 2]) {
						result = 0;
						break;
					}
				}
			}
		}
		
		app.ship_chk_cancel = 0;
		return result;
	}
}
