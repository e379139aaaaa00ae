/*
 * Finds what a map point touches (a warp zone or another character) and supplies small movement
 * and matching helpers, all reading and writing shared GameLib arrays indexed by character or warp
 * number. gctrl_chr_idx_search_sub asks gctrl_worp_hit_chk about warps first. A warp hit copies
 * that warp's position, facing, height and parameters onto the slot app.worp_chr_idx and sets
 * worp_on_flg and worp_hit_idx. Without a warp hit, event characters are scanned for overlap. Talk
 * targets are matched by centre distance, and the method calls itself with nudge bits to settle
 * edge ties. Other helpers handle paired picks, nearest-monster search, facing-to-speed conversion
 * and per-frame clearing.
 */
using UnityEngine;

public partial class gameSystem {

/// <summary>
/// Handles picks in pairs. When mst_eve_cnt is even, a new pair starts. When it is odd, the pick
/// must have the same img as the previous one. Example: a pick with img 5 at count 0 is stored,
/// then another img 5 at count 1 matches, so mst_eve_suc becomes 1 and the count becomes 2. Four
/// matches set scr_hensu[3702]=4 and scr_hensu[0]=3. A mismatch sets scr_hensu[3702]=2 and undoes
/// every pick recorded so far.
/// </summary>
void eve_sinkei_ctrl(GameLib app, int num, int img, sbyte thk) {

	if (app.mst_eve_cnt%2 ==0  || img == app.mst_eve_pat[(app.mst_eve_cnt-1)]) {
		app.mst_eve_num[app.mst_eve_cnt] = num;
		app.mst_eve_thk[app.mst_eve_cnt] = thk;
		app.mst_eve_pat[app.mst_eve_cnt] = img;
		app.gchr_move_type[num] = 1;
		app.gchr_think_val[num] = 0;
		// Reached only on the matching second pick of a pair; the first pick of a pair only
		// records.
		if (app.mst_eve_cnt%2 != 0) {
			snd_req_sub(app, 14, 1);
			app.mst_eve_suc++;
			if (app.mst_eve_suc >= 4) {
				app.scr_hensu[3702] = 4;
				app.scr_hensu[0] = 3;
			}
		}
		app.mst_eve_cnt++;
	}
	else {
		int a;
		app.scr_hensu[3702] = 2;
		a = app.mst_eve_cnt-1;
		// Walks back from the newest recorded pick and restores each character's saved think
		// value, with a move type looked up from mst_think_tbl.
		while(a>=0){
			app.gchr_think_val[app.mst_eve_num[a]] = app.mst_eve_thk[a];
			app.gchr_move_type[app.mst_eve_num[a]] = mst_think_tbl[app.mst_eve_thk[a]][0];
			app.mst_mov_typ[app.mst_eve_num[a]] = 0;
			a--;
		}
		// Both counters and the first 20 stored patterns are cleared, so the next pick starts a
		// fresh pair.
		app.mst_eve_cnt = app.mst_eve_suc = 0;
		a = 0;
		while(a < 20){
			app.mst_eve_pat[a] = 0;
			a++;
		}
	}
}

/// <summary>
/// Tests one bit of scr_hensu[3700] chosen by flg: 0 tests KEY_DIR_SC_UP, 1 tests 4, 2 tests 8, 3
/// tests 2 and 4 tests 128; any other flg returns false.
/// </summary>
bool ply_status_chk(GameLib app, int flg) {
	if (flg == 0) {
		if ((app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0) {
			return true;
		}
	}else if (flg == 1) {
		if ((app.scr_hensu[3700] & 4) != 0) {
			return true;
		}
	}else if (flg == 2) {
		if ((app.scr_hensu[3700] & 8) != 0) {
			return true;
		}
	}else if (flg == 3) {
		if ((app.scr_hensu[3700] & 2) != 0) {
			return true;
		}
	}else if (flg == 4) {
		if ((app.scr_hensu[3700] & 128) != 0) {
			return true;
		}
	}
	return false;
}
/*************************************
* マップ範囲外か?
*************************************/
bool map_over_chk(GameLib app, int num, int x, int y)
{
	// Returns true when (x,y) is outside the map. If character num has a view area (index >= 0),
	// the test uses that area's bounds instead, divided by USER_KEY_BUTTON_MAX into the same units
	// as map_size. Maximum bounds are exclusive.
	int view_idx;
	int min_x,min_y,max_x,max_y;

	min_x = min_y = 0;
	max_x = app.map_size_x;
	max_y = app.map_size_y;
	view_idx = gctrl_v2_chr_view_idx_area_get(app,num);
	if (view_idx >= 0 ) {
		min_x = app.v2_scr_min_x[view_idx] / USER_KEY_BUTTON_MAX;
		min_y = app.v2_scr_min_y[view_idx] / USER_KEY_BUTTON_MAX;
		max_x = app.v2_scr_max_x[view_idx] / USER_KEY_BUTTON_MAX;
		max_y = app.v2_scr_max_y[view_idx] / USER_KEY_BUTTON_MAX;
	}
	if (x < min_x || x >= max_x || y < min_y || y >= max_y) {
		return true;
	}
	return false;
}

bool worp_area_in_chk(GameLib app, int num, int i)
{
	bool flg;
	int dx;
	int dy;
	int out_x;
	int out_y;

	flg = false;
	out_x = out_y = 0;
	// dx,dy is the origin of the character's last USER_KEY_BUTTON_MAX-wide span, so each axis test
	// asks whether that final span lies wholly inside warp i.
	dx = app.gchr_x[num] + app.gchr_atr_size_x[num] - USER_KEY_BUTTON_MAX;
	dy = app.gchr_y[num] + app.gchr_atr_size_y[num] - USER_KEY_BUTTON_MAX;
	
	if (dx >= app.worp_x[i] && dx + USER_KEY_BUTTON_MAX <= app.worp_x[i] + app.worp_atr_size_x[i]) {
		out_x = 1;
	}
	if (dy >= app.worp_y[i] && dy+ USER_KEY_BUTTON_MAX <= app.worp_y[i] + app.worp_atr_size_y[i]) {
		out_y = 1;
	}
	if (out_x == 1 && out_y == 1) {
		flg = true;
	}else if (out_x != 0) {
		// Fully inside on x only. The warp is still accepted if dy sits exactly half a span above
		// the warp top and the map hit image in the row below is within the atrWlk[9] range of
		// atrWlkCnt[9] entries.
		if (dy == app.worp_y[i] - USER_KEY_BUTTON_MAX/2) {
			int idx,cnt,img;
			/* 1/2マスだけはみ出ている場合 */
			idx = app.atrWlk[9];
			cnt = app.atrWlkCnt[9];
			if (cnt > 0) {
				int map_x,map_y;

				map_x = dx/USER_KEY_BUTTON_MAX;
				// Adding USER_KEY_BUTTON_MAX-1 rounds up, so a half-span overhang maps to the
				// warp's top row whenever worp_y is a multiple of USER_KEY_BUTTON_MAX.
				map_y = (dy + USER_KEY_BUTTON_MAX-1)/USER_KEY_BUTTON_MAX;
				img = map_hit_get(app,num,map_x,map_y);
				if (img >= idx && img < idx+cnt) {
					flg = true;
				}
			}
		}
	}
	return flg;
}

/// <summary>
/// Returns -1 for no warp. A hit by a char_type 1 character returns the warp index. A hit by the
/// player returns app.worp_chr_idx after filling that slot. Any other character is rejected at once
/// and the warp slot's flag is set to KEY_DIR_3.
/// </summary>
int gctrl_worp_hit_chk(GameLib app, int num, short x, short y, int mode)
{
	int i,worp_idx;
	int flg,stop;

	flg = 0;
	/* 移動物は何もできない */
	if (num != app.plyIdx && app.gchr_char_type[num] != 1) {
		app.gchr_flg[app.worp_chr_idx] = gameSystem.KEY_DIR_3;
		return -1;
	}

	// Scans from the last warp down, so a later warp entry wins where warps overlap; flg records
	// that at least one warp is active.
	for (i = app.worp_chr_cnt-1; i >= 0; i--) {
		if (app.worp_flg[i] != 0) {
			flg = 1;
			// Inside the rectangle counts only when worp_para_cnt is 3, bit 8 of scr_hensu[3700]
			// is clear, or the character is type 1; mode 1 also accepts worp_hani_chk.
			if ((x >= app.worp_x[i] && x < app.worp_x[i]+app.worp_atr_size_x[i] &&
					y >= app.worp_y[i] && y < app.worp_y[i]+app.worp_atr_size_y[i] &&
					(app.worp_para_cnt[i] == 3 || (app.scr_hensu[3700] & 8) == 0 || app.gchr_char_type[num] == 1)) 
						|| (mode == 1 && worp_hani_chk(app,x,y,i))) {
				if (app.gchr_char_type[num] == 1) {
					return i;
				}
				/* ワープ出力しきれないならワープ確定させない */
				if (!worp_area_in_chk(app,num,i))
					return -1;
				/* 動く物体の押し出しの為ワープ禁止の場合 */
				if (num == app.plyIdx && app.scr_flg[gameSystem.KEY_DIR_23] != 0 && app.scr_hensu[3871] > 0) {
					// Refuses the warp when an alive gchr_spc==2 object without KEY_DIR_18 covers
					// the point and the player is moving against its facing. Only the first such
					// object found is checked; the break leaves the scan.
					int j;
					for (j = app.eveChrCnt-1; j >= 2; j--) {
						if (app.gchr_spc[j] == 2 && gchr_chk_life(app,j)) {
							if ((app.gchr_flg[j] &  gameSystem.KEY_DIR_18) == 0) {
								if (x >= app.gchr_x[j] && x < app.gchr_x[j]+app.gchr_atr_size_x[j] &&
									y >= app.gchr_y[j] && y < app.gchr_y[j]+app.gchr_atr_size_y[j]) {
									int check = 0;
									// For each facing (muki&3), three player move directions count
									// as pushing. Facing 0 matches 2, 5 and 6; facing 2 matches 0,
									// 4 and 7; facing 3 matches 1, 5 and 4; facing 1 matches 3, 6
									// and 7.
									switch (app.gchr_muki[j]& 3) {
									case 0:
										if (app.gchr_move_muki[num] == 2 ||
											app.gchr_move_muki[num] == 5 || app.gchr_move_muki[num] == 6) {
											check = 1;
										}
										break;
									case 2:
										if (app.gchr_move_muki[num] == 0 ||
											app.gchr_move_muki[num] == 4 || app.gchr_move_muki[num] == 7) {
											check = 1;
										}
										break;
									case 3:
										if (app.gchr_move_muki[num] == 1 ||
											app.gchr_move_muki[num] == 5 || app.gchr_move_muki[num] == 4) {
											check = 1;
										}
										break;
									case 1:
										if (app.gchr_move_muki[num] == 3 ||
											app.gchr_move_muki[num] == 6 || app.gchr_move_muki[num] == 7) {
											check = 1;
										}
										break;
									}
									if (check != 0) {
										return -1;
									}
									break;
								}
							}
						}
					}
				}
				worp_idx = app.worp_chr_idx;
				app.worp_on_flg = 1;
				app.worp_hit_idx = i;
				// Mode 4 only records worp_on_flg and worp_hit_idx; it leaves the warp slot and
				// make parameters untouched.
				if (mode != 4) {
					app.gchr_flg[worp_idx] = 1;
					app.gchr_make_x[worp_idx] =
					app.gchr_old_x[worp_idx] =
					app.gchr_object_x[worp_idx] =
					app.gchr_x[worp_idx] = app.worp_x[i];
					app.gchr_make_y[worp_idx] =
					app.gchr_old_y[worp_idx] =
					app.gchr_object_y[worp_idx] =
					app.gchr_y[worp_idx] = app.worp_y[i];
					app.gchr_muki[worp_idx] = app.worp_muki[i];
					// Facings 4–7 are folded to 0–3 by one subtraction of 4.
					if (app.gchr_muki[worp_idx] > 3) {
						app.gchr_muki[worp_idx] -= 4;
					}
					if (worp_idx < 2) {
						// Slots 0 and 1 also keep a 16.16 fixed-point copy of position and facing,
						// which must agree with the new gchr_x/gchr_y.
						app.ply_fmov_x[worp_idx] = app.gchr_x[worp_idx]*65536;
						app.ply_fmov_y[worp_idx] = app.gchr_y[worp_idx]*65536;
						app.ply_fmov_muki[worp_idx] = app.gchr_muki[worp_idx];
					}

					for (stop = 0; stop < 4; stop++) {
						app.gchr_height[worp_idx][stop] = app.worp_height[i];
					}
					app.makParCnt = app.worp_para_cnt[i];
					for (stop = 0; stop < app.makParCnt; stop++) {
						app.makParDat[stop] = app.worp_para[i][stop];
					}
					/* 保険 */
					if (app.worp_para[i][2] > 3) {
						// Folds the copied facing parameter into 0–3 in the same way, keyed on the
						// warp's own value.
						app.makParDat[2] -= 4;
					}
					// Only the first set flag applies. 0x02 replaces destination X with the
					// character's current column, and 0x04 does the same for Y. 0x08 shifts both
					// coordinates along the destination facing by muki_pos_get with step stop.
					if ((app.worp_flg[i] & 0x02) != 0) {
						app.makParDat[0] = (app.gchr_object_x[num]/USER_KEY_BUTTON_MAX);
					}else if ((app.worp_flg[i] & 0x04) != 0) {
						app.makParDat[1] = (app.gchr_object_y[num]/USER_KEY_BUTTON_MAX);
					}else if ((app.worp_flg[i] & 0x08) != 0) {
						stop = USER_KEY_BUTTON_MAX;
						if ((app.makParDat[2] == 2 || app.makParDat[2] == 0) &&
								app.worp_target_atr_size_x[i] > USER_KEY_BUTTON_MAX) {
							// Example: a target 3×USER_KEY_BUTTON_MAX wide with facing 0 gives
							// stop = (3U+U)/2 = 2U, half its width plus half a span.
							stop = (app.worp_target_atr_size_x[i]+USER_KEY_BUTTON_MAX)/2;
						}else if ((app.makParDat[2] == 1 || app.makParDat[2] == 3) &&
								app.worp_target_atr_size_y[i] > USER_KEY_BUTTON_MAX) {
							stop = (app.worp_target_atr_size_y[i]+USER_KEY_BUTTON_MAX)/2;
						}
						app.makParDat[0] = muki_pos_get(app,0,(short)app.makParDat[0], (sbyte)app.makParDat[2],stop);
						app.makParDat[1] = muki_pos_get(app,1,(short)app.makParDat[1], (sbyte)app.makParDat[2],stop);
					}
					app.gchr_atr_size_x[worp_idx] = app.worp_atr_size_x[i];
					app.gchr_atr_size_y[worp_idx] = app.worp_atr_size_y[i];
					app.worpPosAddX = app.worp_x_ofs[i];
					app.worpPosAddY = app.worp_y_ofs[i];
					// The stored name is biased by one, so 0 leaves worp_name_bk unchanged;
					// worp_bit_bk likewise changes only for positive values.
					if (app.worp_map_name[i] > 0) {
						app.worp_name_bk = (sbyte)(app.worp_map_name[i]-1);
					}
					if (app.worp_bit_num[i] > 0) {
						app.worp_bit_bk = app.worp_bit_num[i];
					}
				}
				return worp_idx;
			}else {
				if (app.not_worp_dialog_flg == 0 && x >= app.worp_x[i] && x < app.worp_x[i]+app.worp_atr_size_x[i] &&
					y >= app.worp_y[i] && y < app.worp_y[i]+app.worp_atr_size_y[i]) {
					// Inside a warp that the condition above rejected. not_worp_dialog_flg moves
					// from 0 to 1 only, and values of 4 or more are cleared after the loop, but
					// only when no warp was active.
					if (app.worp_para_cnt[i] == 3 || (app.scr_hensu[3700] & 8) != 0) {
						app.not_worp_dialog_flg = 1;
					}
				}
			}
		}
	}
	/* ワープ禁止ならその予約を解除する */
	if (flg == 0 && app.not_worp_dialog_flg >= 4) {
		app.not_worp_dialog_flg = 0;
	}
	return -1;
}

int gctrl_ex_worp_hit_chk(GameLib app, int num, short x, short y)
{
	int i;
	int r;

	r = -1;
	// Returns 0 only if no warp is already hit and the point overlaps a warp with facing above 3.
	// The joy input must also have no DEF_KEY_MOVE bits, and ply_next_talk_id-1000 must not equal
	// that warp's index; otherwise -1.
	if (app.now_worp_hit != 0) {
		return -1;
	}

	i = gctrl_worp_idx_search(app,num,x,y);
	if (i >= 0) {
		if (app.worp_muki[i] > 3 &&
				(app.joy & DEF_KEY_MOVE) == 0 && 
				(app.ply_next_talk_id-1000) != i) {
			r = 0;
		}
	}
	return r;
}

/*************************************
*	指定された座標に対してワープが当たっているかをチェック
*************************************/
int gctrl_worp_idx_search(GameLib app, int num, short x, short y)
{
	// Overlap uses >= on the character's far edge, so a character just touching a warp's left or
	// top side also counts; the highest-numbered match is returned.
	int i;

	for (i = app.worp_chr_cnt-1; i >= 0; i--) {
		if (app.worp_flg[i] != 0 &&
				x+app.gchr_atr_size_x[num] >= app.worp_x[i] && x < app.worp_x[i]+app.worp_atr_size_x[i] &&
				y+app.gchr_atr_size_y[num] >= app.worp_y[i] && y < app.worp_y[i]+app.worp_atr_size_y[i]) {
			return i;
		}
	}
	return -1;
}

/*************************************
*	指定された座標に対してワープが当たっているかをチェック
*************************************/
public int map_worp_chk(GameLib app, short x, short y)
{
	// Same test as gctrl_worp_idx_search but with a fixed one-span size instead of a character's
	// size.
	int i;

	for (i = app.worp_chr_cnt-1; i >= 0; i--) {
		if (app.worp_flg[i] != 0 &&
				x+USER_KEY_BUTTON_MAX >= app.worp_x[i] && x < app.worp_x[i]+app.worp_atr_size_x[i] &&
				y+USER_KEY_BUTTON_MAX >= app.worp_y[i] && y < app.worp_y[i]+app.worp_atr_size_y[i]) {
			return i;
		}
	}
	return -1;
}

/*************************************
*	indexと指定された座標に対して何かしら当たっているかをチェック
*************************************/
int gctrl_chr_idx_search(GameLib app, int num, short x, short y, int mode)
{
	// Entry point with no nudge bits (sub 0), which also enables the warp check.
	return gctrl_chr_idx_search_sub(app,num,x,y,mode,0);
}
int gctrl_chr_idx_search_sub(GameLib app, int num, short x, short y, int mode, int sub)
{
	// Returns a character index, a warp result or -1. ax,ay is the centre of num's first span, and
	// sub bits 1/2/4/8 nudge it by +x/-x/+y/-y. A nonzero sub limits matches to the talk-target
	// centre test.
	int i,ofs,end,j;
	int work;
	int ax,ay,center_x,center_y,idx_x,idx_y,thic_flg;
	int now_mode;
	int talk2_flg = 0;		/* コンシェルジュ対策 */

	now_mode = mode;
	ax = app.gchr_x[num]+USER_KEY_BUTTON_MAX/2;
	ay = app.gchr_y[num]+USER_KEY_BUTTON_MAX/2;
	// Bit 128 of mode makes the overlap test use the point only instead of num's full size;
	// SYS_KEY_BUTTON_ON/OFF set talk2_flg to 1 or 2 and skip the warp check.
	if ((mode & 128) != 0) {
		mode &= ~128;
		thic_flg = 1;
	}else {
		thic_flg = 0;
	}
	if ((mode & SYS_KEY_BUTTON_ON) != 0) {
		mode &= ~SYS_KEY_BUTTON_ON;
		talk2_flg = 1;
	}
	if ((mode & SYS_KEY_BUTTON_OFF) != 0) {
		mode &= ~SYS_KEY_BUTTON_OFF;
		talk2_flg = 2;
	}

	/* ワープという物体か */
	if (sub == 0 && talk2_flg == 0) {
		// A warp hit by a type 1 character returns SYS_KEY_BUTTON_ON rather than the warp index,
		// and worp_ret marks the result as a warp.
		i = gctrl_worp_hit_chk(app,num,x,y,0);
		if (i >= 0) {
			if (app.gchr_char_type[num] == 1) {
				i = SYS_KEY_BUTTON_ON;
			}
			app.worp_ret = 1;
			return i;
		}
	}
	// mode 1 scans characters upward from 0; other modes scan downward, so mode decides which of
	// two overlapping characters is found.
	if (mode == 1) {
		i = 0;
		ofs = 1;
		end = app.eveChrCnt;
	}else {
		i = app.eveChrCnt-1;
		ofs = -1;
		end = -1;
	}
	idx_x = x;
	idx_y = y;
	if (thic_flg == 0) {
		idx_x += app.gchr_atr_size_x[num]-1;
		idx_y += app.gchr_atr_size_y[num]-1;
	}
	/* 相手中心チェック用代入 */
	center_x = app.gchr_x[num] + app.gchr_atr_size_x[num]/2;
	center_y = app.gchr_y[num] + app.gchr_atr_size_y[num]/2;
	if ((sub & 1) != 0) {
		ax++;
	}else if ((sub & 2) != 0) {
		ax--;
	}
	if ((sub & 4) != 0) {
		ay++;
	}else if ((sub & 8) != 0) {
		ay--;
	}
	while(true) {
		// num itself, ply_act_num, the warp slot, dead characters and those flagged KEY_DIR_18 are
		// never returned.
		if (i != num &&  i != app.ply_act_num && i != app.worp_chr_idx &&
			gchr_chk_life(app,i) && (app.gchr_flg[i]&KEY_DIR_18) == 0) {
			// Move type 5 matches only when num's centre lies inside it, and only on the unnudged
			// pass.
			if (app.gchr_move_type[i] == 5) {
				if (sub == 0) {
				if (center_x >= app.gchr_x[i] && center_x <= app.gchr_x[i]+(app.gchr_atr_size_x[i]-1) &&
					center_y >= app.gchr_y[i] && center_y <= app.gchr_y[i]+(app.gchr_atr_size_y[i]-1)) {
						return i;
					}
				}
			}else if (app.gchr_char_type[i] == 2 || app.gchr_char_type[i] == 9 || 
					app.gchr_char_type[i] == 11 || app.gchr_char_type[i] == gameSystem.KEY_DIR_SC_UP || 
					app.gchr_char_type[i] == gameSystem.KEY_DIR_1) {
				/* 目標が話し相手だった場合は中心からの距離でチェック */
				if (num < 2) {
					int idx_half_x,idx_half_y,difx,dify;
					int bak_difx,bak_dify;

					work = app.gchr_atr_size_x[i]/2;
					idx_half_x = app.gchr_x[i] + work;
					// difx and dify are absolute centre distances; bak_difx and bak_dify keep the
					// signs for picking nudge directions. A match needs both distances strictly
					// under half the target's size, and talk2_flg 2 skips type 2 targets.
					bak_difx = difx = ax - idx_half_x;
					if (difx < 0) {
						difx *= -1;
					}
					work = app.gchr_atr_size_y[i]/2;
					idx_half_y = app.gchr_y[i] + work;
					bak_dify = dify = ay - idx_half_y;
					if (dify < 0) {
						dify *= -1;
					}
					if (difx < (app.gchr_atr_size_x[i]/2) && dify < (app.gchr_atr_size_y[i]/2)) {
						if (talk2_flg != 2 || app.gchr_char_type[i] != 2) {
							return i;
						}
					}
					/* まっすぐ向いてないと話かけられないように修正 */
					if (sub == 0) {
						if (difx <= (app.gchr_atr_size_x[i]/2) && dify <= (app.gchr_atr_size_y[i]/2)) {
							// The probe sits exactly on this target's edge. The nudge pushes it
							// one unit further out on each tied axis, away from the target centre,
							// so a neighbour sharing that edge can be found.
							if (difx == (app.gchr_atr_size_x[i]/2) || dify == (app.gchr_atr_size_y[i]/2)) {
								if (difx == (app.gchr_atr_size_x[i]/2) && dify == (app.gchr_atr_size_y[i]/2)) {
									if (bak_difx < 0) {
										sub |= (1<<1);
									}else {
										sub |= (1<<0);
									}
									if (bak_dify < 0) {
										sub |= (1<<3);
									}else {
										sub |= (1<<2);
									}
								}else if (difx == (app.gchr_atr_size_x[i]/2)) {
									if (bak_difx < 0) {
										sub |= (1<<1);
									}else {
										sub |= (1<<0);
									}
								}else if (bak_dify < 0) {
									sub |= (1<<3);
								}else {
									sub |= (1<<2);
								}
							}
						}
						if (sub != 0) {
							// The recursive call runs with sub set, so it does not recurse again.
							// A different hit is returned; otherwise sub is reset and the scan
							// goes on.
							j = gctrl_chr_idx_search_sub(app,num,(short)x,(short)y,now_mode,sub);
							if (j != -1 && j != i) {
								return j;
							}
							sub = 0;
						}
					}
				}else {
					if (sub == 0 && ax >= app.gchr_x[i] && ax <= app.gchr_x[i]+(app.gchr_atr_size_x[i]-1) &&
							ay >= app.gchr_y[i] && ay <= app.gchr_y[i]+(app.gchr_atr_size_y[i]-1)) {
						return i;
					}
				}
			}else {
				// Other characters match by rectangle overlap between [x,idx_x]×[y,idx_y] and the
				// character's box, on the unnudged pass only.
				if (x <= app.gchr_x[i]+(app.gchr_atr_size_x[i]-1) && idx_x >= app.gchr_x[i] && 
					y <= app.gchr_y[i]+(app.gchr_atr_size_y[i]-1) && idx_y >= app.gchr_y[i]) {
					if (sub == 0) {
						return i;
					}
				}
			}
		}
		i += ofs;
		if (i == end) {
			break;
		}
	}
	return -1;
}

int near_mst_get(GameLib app, short posX, short posY, int height, short disChk)
{
	int r,i;
	int difX,difY,dis;
	int fix_flg;

	fix_flg = 0;
	// Bit 16 of height turns off the height match; the low four bits are the height compared
	// against each monster's current-facing height.
	if ((height & 16) != 0) {
		fix_flg = 1;
	}
	height &= 15;
	r = -1;
	dis = 0x7fffffff;
	// A positive disChk caps the search, so only monsters strictly closer than it qualify.
	if (disChk > 0) {
		dis = disChk;
	}
	for (i = app.mst_idx_sta; i <= app.mst_idx_max; i++) {
		/* 一般モンスター？ */
		if (gchr_chk_life(app,i) && scroll_area_chk(app,app.gchr_x[i],app.gchr_y[i]) != 0 &&
				chk_scr_area(app,i,app.gchr_x[i],app.gchr_y[i],0,0) && 
				app.gchr_hp[i] > 0 && app.gchr_char_type[i] == 1) {
			if (fix_flg != 0 || app.gchr_height[i][app.gchr_muki[i]&3] == height) {
				/*	プレイヤー座標とモンスターの距離取得 */
				difX = app.gchr_x[i] - posX;
				difY = app.gchr_y[i] - posY;
				if (difX < 0) {
					difX *= -1;
				}
				if (difY < 0) {
					difY *= -1;
				}
				// Manhattan distance. Example: a monster at (40,30) from (10,10) gives 30+20=50.
				// The strict comparison keeps the lower index on ties.
				difX += difY;
				if (dis > difX) {
					dis = difX;
					r = i;
				}
			}
		}
	}
	return r;
}

bool char_atr_chk(GameLib app, int num, int muki, int chk)
{
	bool result;
	sbyte hitMap;

	result = false;
	hitMap = app.gchr_mtk_cnt[chk];
	// True only when chk's gchr_mtk_cnt and num's gchr_act_cnt are both 0 and their current-facing
	// heights match, and either muki is 9999 or the width-range check with 8 passes.
	if (hitMap == 0 && app.gchr_act_cnt[num] == 0) {
		if (app.gchr_height[num][app.gchr_muki[num]&3] != 
				app.gchr_height[chk][app.gchr_muki[chk]&3]) {
			return false;
		}
		if (muki == 9999) {
			return true;
		}
		if (chr_wid_range_chk(app,num,chk,muki,8) != 0) {
			return true;
		}
	}
	return result;
}

int char_atr_chk2(GameLib app, int num, int tarDis)
{
	int i;

	// Returns the highest-index live type 1 character at num's height within range tarDis. When
	// nothing qualifies the loop runs out and -1 is returned.
	for (i = app.eveChrCnt-1; i >= 0; i--) {
		if (app.gchr_char_type[i] == 1 && i != num && i != app.ply_act_num && i != app.ply_sub_num) {
			if (app.gchr_height[i][app.gchr_muki[i]&3] == 
				app.gchr_height[num][app.gchr_muki[num]&3]) {
				if (chk_scr_area(app,i,app.gchr_x[i],app.gchr_y[i],0,0) && gchr_chk_life(app,i) &&
				(app.gchr_flg[i] & KEY_DIR_18) == 0) {
					if (chr_wid_range_chk(app,num,i,0x7f,tarDis) != 0) {
						break;
					}
				}
			}
		}
	}
	return i;
}

/*********************************
* 処理前クリア項目
*********************************/
void run_scr_work_clr(GameLib app)
{
	int i,j;

	app.spd_mul = 0;
	app.gchr_main_sub_flg = 0;
	if (app.scr_move_flg > 0) {
		app.scr_move_flg--;
	}
	// Countdowns stop at 0.
	if (app.move_add_lock > 0) {
		app.move_add_lock--;
	}
	/* マップ上のビットを先にクリア */
	for (i = 0; i < app.map_size_x; i++) {
		for (j = 0; j < app.map_size_y; j++) {
			// Bit 8192 is cleared only where the attribute count is still 0. The count is read
			// here before being zeroed below, so the two steps cannot swap.
			if ((app.map_data[i][j] & 8192) != 0 && app.map_atr_cnt[i][j] == 0) {	/* iosでのエリアチェンジ(continue)時のクラッシュ対処 */
				app.map_data[i][j] &= ~8192;
			}
			app.map_atr_cnt[i][j] = 0;
		}
	}
	/* 描画制御 */
	app.map_top_obj_wind_flg = 0;
	ship_btn_ctrl_init(app);
}
/*********************************
* 対向してるかチェック
*********************************/
int talk_dir_chk(GameLib app, int chr_id, int ply_id)
{
	int i_muki,chk_x,chk_y,dif_x,dif_y;

	i_muki = -1;
	// Returns -1 while flag 0x0080 is set or the image number is outside 0..KEY_DIR_MAX.
	if ((app.gchr_flg[chr_id] & 0x0080) == 0 && app.gchr_image_num[chr_id] >= 0 && app.gchr_image_num[chr_id] <= KEY_DIR_MAX) {	/* 行動中は抜ける */
		if (app.gchr_atr_size_x[chr_id] == USER_KEY_BUTTON_MAX && app.gchr_atr_size_y[chr_id] == USER_KEY_BUTTON_MAX) {
			chk_x = dif_x = app.gchr_x[chr_id] - app.gchr_x[ply_id];
			chk_y = dif_y = app.gchr_y[chr_id] - app.gchr_y[ply_id];
			if (chk_x < 0) {
				chk_x *= -1;
			}
			if (chk_y < 0) {
				chk_y *= -1;
			}
			// Single-span characters face along the larger axis, and a tie goes to y. Example: the
			// character 5 right and 2 below the player gives facing 2, the direction
			// muki_spd_x_get moves in -x, toward the player. Equal positions give -1.
			if (chk_x > chk_y) {
				dif_y = 0;
			}else {
				dif_x = 0;
			}
			if (dif_x > 0) {
				i_muki = 2;
			}else if (dif_x < 0) {
				i_muki = 0;
			}
			if (dif_y > 0) {
				i_muki = 1;
			}else if (dif_y < 0) {
				i_muki = 3;
			}
		}else {
			// Larger characters keep their current facing.
			i_muki = app.gchr_muki[chr_id];
		}
	}
	return i_muki;
}
/*****************************
* 向きごとの移動量算出
*****************************/
int muki_spd_x_get(GameLib app, int muki, int spd)
{
	int	ret;

	ret = 0;
	// Facing 0 gives +x and 2 gives -x. Diagonals use 49152/65536 = 3/4, so spd 100 gives 75: +x
	// for 4 and 7, -x for 5 and 6. Integer division truncates toward zero before negation.
	switch (muki) {
	case 0:
		ret = spd;
		break;
	case 2:
		ret = -spd;
		break;
	case 4:
	case 7:
		ret = (spd * 49152)/65536;
		break;
	case 5:
	case 6:
		ret = -((spd * 49152)/65536);
		break;
	}
	return ret;
}
int muki_spd_y_get(GameLib app, int muki, int spd)
{
	int	ret;

	ret = 0;
	// Facing 3 gives +y and 1 gives -y. Diagonals get 3/4 of spd: +y for 6 and 7, -y for 4 and 5.
	switch (muki) {
	case 3:
		ret = spd;
		break;
	case 1:
		ret = -spd;
		break;
	case 6:
	case 7:
		ret = (spd * 49152)/65536;
		break;
	case 4:
	case 5:
		ret = -((spd * 49152)/65536);
		break;
	}
	return ret;
}
/********************************
* スイッチのON/OFF物体が同じ位置にあるかの判定
********************************/
int swt_on_off_chr_chk(GameLib app, int talk_id, int bk_talk_id)
{
	int ret;

	ret = 0;
	// Returns 1 only for two valid ids whose images are 121 and 122 in either order and whose
	// positions are identical.
	if (talk_id != -1 && bk_talk_id != -1) {
		if (app.gchr_image_num[talk_id] == 121 &&
				app.gchr_image_num[bk_talk_id] == 122 ||
				app.gchr_image_num[talk_id] == 122 &&
				app.gchr_image_num[bk_talk_id] == 121) {
			if (app.gchr_x[talk_id] == app.gchr_x[bk_talk_id] &&
					app.gchr_y[talk_id] == app.gchr_y[bk_talk_id]) {
				ret = 1;
			}
		}
	}
	return ret;
}

bool hp_history_btn_chk(int mode)
{
	bool ret;

	ret = false;
	// Mode 0 reads right Shift and mode 1 reads left Shift, via xplay_key_down_chk. Mode 2 reads
	// button 5; other modes return false.
	if (mode == 0) {
		ret = xplay_key_down_chk(KeyCode.RightShift);
	}else if (mode == 1) {
		ret = xplay_key_down_chk(KeyCode.LeftShift);
	}else if (mode == 2) {
		ret = Input_GetButtonDown(5);
	}
	return ret;
}


}
