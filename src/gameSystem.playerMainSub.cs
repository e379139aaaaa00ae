public partial class gameSystem
{
	/// <summary>
	/// Returns 0 whatever app and num hold; it reads and changes no state.
	/// </summary>
	private int player_main_sub(GameLib app, int num)
	{
		int ret = 0;
		return ret;
	}
    /// <summary>
    /// Returns 1 when sys_save[9] is non-zero, boots_chk reports active boots, or the active timed
    /// item has a positive value in column 2; otherwise 0. The || chain short-circuits, so when
    /// sys_save[9] is non-zero boots_chk is not called and boots_time is not refreshed on that
    /// call.
    /// </summary>
    private int speed_max_chk(GameLib app)
	{
		int ret = 0;
		if (app.sys_save[9] != 0 || boots_chk(app) || bos_war_item_spc_chk(app, 2) > 0)
		{
			ret = 1;
		}
		return ret;
	}
	/// <summary>
	/// Drives the boots timer once per call and spends the pool at scr_hensu[3722 + slot], where
	/// the slot comes from scr_hensu[269 + plyIdx]. Trace with status 3: the first call reloads
	/// boots_time to 18. The next 18 calls count it down to 0, and the call that reaches 0 takes
	/// one unit from the pool. The call after that reloads 18, so one unit goes every 19 calls
	/// while the status stays 3.
	/// </summary>
	private void boots_ctrl(GameLib app)
	{
		int CMOV_CNT;
		int item_num = app.scr_hensu[269 + app.plyIdx];
		if (app.scr_hensu[3722 + item_num] > 0)
		{
			CMOV_CNT = app.boots_time;
			if (CMOV_CNT > 0)
			{
				// A zero status from soubi_status_chk means the boots are no longer active, so the
				// timer is dropped without charging the pool.
				if (soubi_status_chk(app, app.plyIdx, 61440) == 0)
				{
					CMOV_CNT = 0;
				}
				else
				{
					--CMOV_CNT;
					// The pool is not charged while the active timed item's column 2 is non-zero;
					// the timer still runs out and is reloaded on the next call.
					if (CMOV_CNT <= 0 && bos_war_item_spc_chk(app, 2) == 0)
					{
						app.scr_hensu[3722 + item_num]--;
						if (app.scr_hensu[3722 + item_num] < 0)
						{
							app.scr_hensu[3722 + item_num] = 0;
						}
					}
				}
			}
			else
			{
				CMOV_CNT = soubi_status_chk(app, app.plyIdx, 61440);
				CMOV_CNT *= 6;
			}
			app.boots_time = CMOV_CNT;
		}
	}
	/// <summary>
	/// Does the same reload and clear of boots_time as boots_ctrl but never decrements it or spends
	/// the pool, so a check does not drain anything. The result is true only while the pool is
	/// positive and either the timer is running or chk_ply_spc flag 8 is set. It is then forced
	/// false while scr_msg_wait is 3 or Scr_lock_chk holds, the same pause rule that
	/// bos_war_item_ctrl_now uses.
	/// </summary>
	private bool boots_chk(GameLib app)
	{
		bool ret = false;
		int CMOV_CNT;
		int item_num = app.scr_hensu[269 + app.plyIdx];
		if (app.scr_hensu[3722 + item_num] > 0)
		{
			CMOV_CNT = app.boots_time;
			if (CMOV_CNT > 0)
			{
				if (soubi_status_chk(app, app.plyIdx, 61440) == 0)
				{
					CMOV_CNT = 0;
				}
			}
			else
			{
				CMOV_CNT = soubi_status_chk(app, app.plyIdx, 61440);
				CMOV_CNT *= 6;
			}
			app.boots_time = CMOV_CNT;
			if (CMOV_CNT > 0 || chk_ply_spc(app, app.plyIdx, 8) != 0)
			{
				ret = true;
			}
		}
		if (ret == true)
		{
			if (app.scr_msg_wait == 3 || Scr_lock_chk(app) == true)
			{
				ret = false;
			}
		}
		return ret;
	}
	/// <summary>
	/// Charges the spike cost up front when no spike timer is running. The cost is status * 5,
	/// taken from the same pool as the boots. Example with status 2: the cost is 10; a pool of 25
	/// drops to 15, spike_time becomes 10 and is ticked to 9 before returning, so the result is
	/// true. With a pool of 8 the cost becomes 0, nothing is charged, and the timer stays 0.
	/// </summary>
	private bool spike_chk(GameLib app)
	{
		bool ret = false;
		int tim;
		int item_num = app.scr_hensu[269 + app.plyIdx];
		if (app.spike_time == 0)
		{
			tim = soubi_status_chk(app, app.plyIdx, 53248);
			if (tim > 0)
			{
				tim *= 5;
				if (app.scr_hensu[3722 + item_num] < tim)
				{
					tim = 0;
				}
				app.scr_hensu[3722 + item_num] -= (short)tim;
				if (app.scr_hensu[3722 + item_num] < 0)
				{
					app.scr_hensu[3722 + item_num] = 0;
				}
			}
			app.spike_time = tim;
		}
		else
		{
			// A timer that was already non-zero on entry makes the result true, even if it is
			// cleared below on this call.
			ret = true;
		}
		tim = app.spike_time;
		if (tim > 0)
		{
			if (soubi_status_chk(app, app.plyIdx, 53248) == 0)
				app.spike_time = tim = 0;
			else
			{
				--tim;
				app.spike_time = tim;
			}
		}
		// chk_ply_spc flag 6 keeps spikes active without any timer or cost.
		if (tim > 0 || chk_ply_spc(app, app.plyIdx, 6) != 0)
		{
			ret = true;
		}
		return ret;
	}
	/// <summary>
	/// Rebuilds the movement keys from the current facing when the player has no input of its own,
	/// feeding them to spc_key_set. It does nothing while worpWalkOld is positive. Facing 127
	/// leaves wk_key at 0.
	/// </summary>
	private void srip_spc_key_set(GameLib app)
	{
		app.not_srip_cnt = 0;
		if (app.worpWalkOld <= 0)
		{
			long wk_key = 0L;
			switch (app.gchr_move_muki[app.plyIdx])
			{
				case 127:
					break;
				case 0:
					wk_key = 64L;
					break;
				case 1:
					wk_key = 1L;
					break;
				case 2:
					wk_key = 128L;
					break;
				case 3:
					wk_key = 8L;
					break;
				// The diagonal facings 4 to 7 use the OR of the keys of their two component
				// facings: 4 = 0|1, 5 = 2|1, 6 = 2|3 and 7 = 0|3. This matches move_muki_get2's
				// diagonal numbering.
				case 4:
					wk_key = 65L;
					break;
				case 5:
					wk_key = 129L;
					break;
				case 6:
					wk_key = 136L;
					break;
				case 7:
					wk_key = 72L;
					break;
			}
			if (app.joy_memo != -1L)
			{
				// Remembered movement keys in joy_memo take priority over the facing-derived key.
				// When joy_memo holds none, the facing key is only used if joy_chk or joySripKey
				// carries movement bits, and joy_chk wins over the facing key.
				if ((app.joy_memo & DEF_KEY_MOVE) != 0L)
				{
					spc_key_set(app, (long)(app.joy_memo & DEF_KEY_MOVE), 128 / (USER_KEY_BUTTON_MAX / cel_move_cnt), 1);
					app.joySripKey = 0L;
				}
				else
				{
					if (wk_key != 0L)
					{
						if ((app.joy_chk & DEF_KEY_MOVE) != 0L || (app.joySripKey & DEF_KEY_MOVE) != 0L)
						{
							if ((app.joy_chk & DEF_KEY_MOVE) != 0L)
							{
								spc_key_set(app, (long)(app.joy_chk & DEF_KEY_MOVE), 128 / (USER_KEY_BUTTON_MAX / cel_move_cnt), 1);
								app.joy = app.joy_chk;
								app.joySripKey = 0L;
							}
							else
							{
								spc_key_set(app, (long)(wk_key & DEF_KEY_MOVE), 128 / (USER_KEY_BUTTON_MAX / cel_move_cnt), 1);
								app.joy = wk_key;
								app.joySripKey = 0L;
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Snaps a character's position down to a multiple of spd, after capping spd at
	/// USER_KEY_BUTTON_MAX / cel_move_cnt. Example: spd 4 and x 13 give a remainder of 1, so x
	/// becomes 12. The remainder is taken from gchr_x but subtracted from gchr_object_x, and gchr_x
	/// then takes that result.
	/// </summary>
	private void ply_pos_correct(GameLib app, int num, int spd)
	{
		if (spd > USER_KEY_BUTTON_MAX / cel_move_cnt)
		{
			spd = USER_KEY_BUTTON_MAX / cel_move_cnt;
		}
		int a = app.gchr_x[num] % spd;
		int b = app.gchr_y[num] % spd;
		if (a != 0)
		{
			app.gchr_x[num] = app.gchr_object_x[num] -= (short)(a);
			// ply_fmov holds the position multiplied by 65536, so it must be rewritten whenever
			// the pixel position changes.
			app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
		}
		if (b != 0)
		{
			app.gchr_y[num] = app.gchr_object_y[num] -= (short)(b);
			app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
		}
	}
	/// <summary>
	/// Returns the side on which chkNum lies as seen from num, in move_muki_get's numbering: 0
	/// right, 1 up, 2 left, 3 down, or -1. It tests num's box against chkNum's centre. Example: num
	/// at x 10 with width 16 spans 10..25 and holds the centre x 20 of chkNum; if chkNum's bottom
	/// edge is 15 and num's y is 20, the result is 1. When the horizontal span holds the centre but
	/// the boxes overlap vertically, -1 is returned without testing the other axis.
	/// </summary>
	private sbyte line_hit_chk(GameLib app, int num, int chkNum)
	{
		int a = app.gchr_atr_size_x[num] - 1;
		int b = app.gchr_atr_size_y[num] - 1;
		int c = app.gchr_object_x[chkNum] + (app.gchr_atr_size_x[chkNum] / 2);
		int d = app.gchr_object_y[chkNum] + (app.gchr_atr_size_y[chkNum] / 2);
		if ((app.gchr_x[num] <= c) && (app.gchr_x[num] + a >= c))
		{
			if (app.gchr_y[num] >= app.gchr_object_y[chkNum] + (app.gchr_atr_size_y[chkNum] - 1)) return (sbyte)1;
			if (app.gchr_y[num] + b <= app.gchr_object_y[chkNum]) return (sbyte)3;
		}
		else
		{
			if ((app.gchr_y[num] <= d) && (app.gchr_y[num] + b >= d))
			{
				if (app.gchr_x[num] >= app.gchr_object_x[chkNum] + (app.gchr_atr_size_x[chkNum] - 1)) return (sbyte)2;
				if (app.gchr_x[num] + a <= app.gchr_object_x[chkNum]) return (sbyte)0;
			}
		}
		return (sbyte)-1;
	}
	/// <summary>
	/// Four-way direction from src to dst: the larger absolute step decides the axis, and a tie
	/// goes to the horizontal axis. Example: dst-src = (3,-5) gives 1; (5,5) gives 0; identical
	/// points give 0.
	/// </summary>
	private sbyte move_muki_get(GameLib app, short srcX, short srcY, short dstX, short dstY)
	{
		short wkStepX = (short)(dstX - srcX);
		short wkStepY = (short)(dstY - srcY);
		if (wkStepX < 0)
		{
			wkStepX *= -1;
		}
		if (wkStepY < 0)
		{
			wkStepY *= -1;
		}
		sbyte WK_MUKI;
		if (wkStepX < wkStepY)
		{
			if (dstY > srcY)
			{
				WK_MUKI = 3;
			}
			else
			{
				WK_MUKI = 1;
			}
		}
		else
		{
			if (dstX < srcX)
			{
				WK_MUKI = 2;
			}
			else
			{
				WK_MUKI = 0;
			}
		}
		return WK_MUKI;
	}
	/// <summary>
	/// Eight-way variant: any step with both axes non-zero gives a diagonal 4 to 7 whatever the
	/// ratio. 4 is up-right, 5 up-left, 6 down-left and 7 down-right. Pure axis steps follow
	/// move_muki_get's rules.
	/// </summary>
	private sbyte move_muki_get2(GameLib app, short srcX, short srcY, short dstX, short dstY)
	{
		short wkStepX = (short)(dstX - srcX);
		short wkStepY = (short)(dstY - srcY);
		if (wkStepX < 0)
		{
			wkStepX *= -1;
		}
		if (wkStepY < 0)
		{
			wkStepY *= -1;
		}
		sbyte WK_MUKI;
		if (wkStepX != 0 && wkStepY != 0)
		{
			if (dstY > srcY) {
				if (dstX < srcX) {
					WK_MUKI = 6;
				} else {
					WK_MUKI = 7;
				}
			} else {
				if (dstX < srcX) {
					WK_MUKI = 5;
				} else {
					WK_MUKI = 4;
				}
			}
		}
	else {
		if (wkStepX < wkStepY) {
			if (dstY > srcY) {
				WK_MUKI = 3;
			} else {
				WK_MUKI = 1;
			}
		} else {
			if (dstX < srcX) {
				WK_MUKI = 2;
			} else {
				WK_MUKI = 0;
			}
		}
	}
	return WK_MUKI;
	}
    /// <summary>
    /// Decides where a character goes after falling. If its map cell lies in a fall_area_tbl
    /// rectangle, the matching fall_worp_tbl row can queue a scripted transfer. Otherwise the
    /// character is returned to a saved or spawn point with a penalty.
    /// </summary>
    private void worp_pos_para_set(GameLib app, int num)
	{
		if (num < 2 && app.scr_hensu[269 + num] < 0)
		{
			return;
		}
		
		if (num == app.old_ply_act_num)
		{
			app.old_ply_act_num = -1;
		}
		
		int x = app.gchr_x[num] / USER_KEY_BUTTON_MAX;
		int y = app.gchr_y[num] / USER_KEY_BUTTON_MAX;
		
		// Packs the map id as the low 6 bits of scr_hensu[299] shifted left by 2, ORed with
		// scr_hensu[300]. Example: 5 and 2 give 22.
		int MAPNO = (int)(app.scr_hensu[299] & 63) << 2 | app.scr_hensu[300];
		int wkMax = 0;
		// The table ends at the first row whose column 0 is -1.
		while(fall_area_tbl[wkMax][0] != -1) {
			wkMax++;
		}
		
		int i = 0;
		// Takes the first row whose column 4 matches the map, whose rectangle in columns 0..3
		// holds the cell inclusively, and whose column 5 is 0. When nothing matches, i ends equal
		// to wkMax, so the fall_worp_tbl row at the terminator's index is read.
		for(; i < wkMax; i++){
			if (MAPNO == fall_area_tbl[i][4] &&
			    x >= fall_area_tbl[i][0] &&
			    y >= fall_area_tbl[i][1] &&
			    x <= fall_area_tbl[i][2] &&
			    y <= fall_area_tbl[i][3] &&
			    fall_area_tbl[i][5] == 0){
				
				break;
			}
		}
		
		app.makParCnt = fall_worp_tbl[i][0];
		
		int c = 0;
		if (app.scr_hensu[3703] != 0) {
			
			app.scr_hensu[3703] = 0;
			if ((app.scr_hensu[3700] & 64) == 0) {
				app.scr_hensu[3700] &= ~2;
			}
			c = 1;
		}
		
		if (app.makParCnt > 0) {
			int j = 0;
			for(; j < 3; j++) {
				app.makParDat[j] = fall_worp_tbl[i][j + 1];
			}
			
			// After the copy loop, j is 3, so column 4 is read here. Its low 2 bits go to
			// makParDat[4] and bits 2..7 go to makParDat[3]. Example: 90 gives 2 and 22. The count
			// is then fixed at 5.
			if (app.makParCnt > 3) {
				int wk = fall_worp_tbl[i][j + 1];
				int wk2 = wk & 3;
				int no = wk >> 2 & 63;
				app.makParDat[3] = no;
				app.makParDat[4] = wk2;
				app.makParCnt = 5;
			}
			
			if (app.gchr_char_type[num] == 0) {
				
				if ((app.scr_hensu[3700] & 8) != 0) {
					
					app.gchr_flg[app.ply_act_num] |= KEY_DIR_2;
					lift_chr_flg_set(app, app.old_ply_act_num);
					app.old_ply_act_num = -1;
				}
				// Queues the transfer through scr_hensu[3] and scr_hensu[0], the same pair of
				// slots that the event and item code in this class write to start a script.
				app.scr_hensu[11] = (short)num;
				app.scr_hensu[3] = KEY_DIR_MENU;
				app.scr_hensu[0] = 1;
				if (c != 0) {
					app.mst_lok_fall = 1;
				}
			} else{
				app.gchr_flg[num] |= KEY_DIR_2;
				lift_chr_flg_set(app, num);
			}
				
		} else {
			
			app.ply_ent_flg = 0;
			x = (short)app.gchr_make_x[num];
			y = (short)app.gchr_make_y[num];
			
			if (app.gchr_char_type[num] == 0) {
				
				app.ply_ent_flg = 3;
				x = (short)app.scr_hensu[3732 + num];
				y = (short)app.scr_hensu[3734 + num];
				
				// The penalty is 5% of scr_hensu[3720 + slot], the value bos_war_item_get treats
				// as the HP ceiling, using integer division. Example: 250 gives 12. HP never drops
				// below 1.
				int dam = 0;
				int item_num = app.scr_hensu[269 + num];
                if (item_num >= 0 && item_num < 2)
                {
                    dam = app.scr_hensu[3720 + item_num] * 5 / 100;
                }
                app.gchr_hp[num] -= (short)dam;
                if (app.gchr_hp[num] <= 0)
                {
                    app.gchr_hp[num] = 1;
                }
				
				if ((app.scr_hensu[3700] & 128) != 0) {
					
					// (num + 1) & 1 swaps 0 and 1, because + binds tighter than &. Bit 128 of
					// scr_hensu[3700] extends the penalty to the partner.
					int wk_num = num + 1 & 1;
					item_num = app.scr_hensu[269 + wk_num];
					
					if (item_num >= 0 && item_num < 2) {
						
						dam = app.scr_hensu[3720 + item_num] * 5 / 100;
						app.gchr_hp[wk_num] -= (short)dam;
						if (app.gchr_hp[wk_num] <= 0) {
							app.gchr_hp[wk_num] = 1;
						}
					}
				}
				app.cptDrw |= 2;
				// For the controlled player, the warp is only stored in worpPos*, worpMap and
				// scr_hensu[6] to be carried out later. Other characters are moved at once.
				if (num == app.plyIdx) {
					
					app.worpPosX = x;
					app.worpPosY = y;
					app.worpMuki = app.gchr_muki[num];
					app.worpMap = app.scr_hensu[3730 + app.plyIdx];
					app.scr_hensu[6] = 6;
					app.local_map_jmp = -1;
				} else {
					
					gctrl_chara_worp(app, num, (short)x, (short)y, app.gchr_muki[num]);
				}
			} else {
				gctrl_chara_worp(app, num, (short)x, (short)y, app.gchr_muki[num]);
			}
			sp_chr_hensu_set(app, num);
		}
	}
	/// <summary>
	/// Places character num at (chipx, chipy) facing muki and resets the scroll and related
	/// per-character state. For characters 0 and 1 it also keeps the saved position records at
	/// scr_hensu[3732/3734 + n]. Their facings are packed in scr_hensu[3873]: character 0 in the
	/// low byte and character 1 in the high byte.
	/// </summary>
	private void gctrl_chara_worp(GameLib app, int num, short chipx, short chipy, short muki)
	{
		if (num == app.plyIdx)
		{
			app.ms_lock_cnt = 0;
			fukidasi_ctrl(app, -1);
		}
		if (num < 2)
		{
			app.ply_dam[num] = 0;
			app.old_speed = -1;
			if (num == app.plyIdx)
			{
				app.first_suberi_flg = 0;
			}
			app.chr_ptn_lock_wait[num] = 0;
		}
		app.scr_hensu[3700] &= (~32);
		app.next_sroll_init = 2;
		app.scr_x = app.scr_y = -9999;
		app.add_scr_x = app.add_scr_y = 0;
		// Only the low byte of muki is kept, because each facing is stored as one byte of
		// scr_hensu[3873].
		muki &= 255;
		if (num == app.plyIdx)
		{
			spc_key_init(app);
		}
		app.gchr_x[num] = app.gchr_object_x[num] = chipx;
		app.gchr_y[num] = app.gchr_object_y[num] = chipy;
		if (num < 2)
		{
			app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
			app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
			// When bit 2048 of scr_hensu[3700] is clear, an entry flag of 2 or more records this
			// spot as the saved point. When the bit is set, the saved point instead overrides the
			// arguments below.
			if ((app.scr_hensu[3700] & 2048) == 0)
			{
				if (app.ply_ent_flg >= 2)
				{
					app.scr_hensu[3732 + num] = chipx;
					app.scr_hensu[3734 + num] = chipy;
					if (num == 0)
					{
						// Example: with scr_hensu[3873] = 0x0203, num 1 and muki 1, the result is
						// (0x0203 & 255) | (1 << 8) = 0x0103.
						app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 65280) | (muki & 255));
					}
					else
					{
						app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 255) | ((muki & 255) << 8));
					}
					if (app.plyIdx == num && (app.scr_hensu[3700] & 2) == 0)
					{
						short wkMuki = muki;
						short wkMukiX = chipx;
						short wkMukiY = chipy;
						// worpMukiSub and worpPosXSub/YSub are one-shot overrides for the
						// partner's record. Each is reset to -1 once used.
						if (app.worpMukiSub != -1)
						{
							wkMuki = app.worpMukiSub;
							app.worpMukiSub = -1;
						}
						if (app.worpPosXSub != -1)
						{
							wkMukiX = (short)app.worpPosXSub;
							wkMukiY = (short)app.worpPosYSub;
							app.worpPosXSub = app.worpPosYSub = -1;
						}
						// num is swapped to the partner and then back, so the code after this
						// block still works on the original character.
						num = num + 1 & 1;
						app.scr_hensu[3732 + num] = wkMukiX;
						app.scr_hensu[3734 + num] = wkMukiY;
						if (num == 0)
						{
							app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 65280) | (wkMuki & 255));
						}
						else
						{
							app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 255) | ((wkMuki & 255) << 8));
						}
						app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)wkMuki;
						num = num + 1 & 1;
					}
				}
			}
			else
			{
				// The saved record wins over chipx, chipy and muki, except for ply_sub_num while
				// bit 2 of scr_hensu[3700] is set.
				if (num != app.ply_sub_num || (app.scr_hensu[3700] & 2) == 0)
				{
					app.gchr_x[num] = app.gchr_object_x[num] = chipx = app.scr_hensu[3732 + num];
					app.gchr_y[num] = app.gchr_object_y[num] = chipy = app.scr_hensu[3734 + num];
					if (num == 0)
					{
						muki = (short)(app.scr_hensu[3873] & 255);
					}
					else
					{
						muki = (short)((app.scr_hensu[3873] >> 8) & 255);
					}
				}
			}
		}
		// ply_ent_flg is consumed here and reset to 0, so each entry mode applies to one warp
		// only. Mode 1 repeats the record writes because the block above only handles 2 and
		// higher.
		if (app.ply_ent_flg > 0)
		{
			// 2176 is 2048 | 128; the four-step walk starts only when both of those bits are
			// clear.
			if (num == app.plyIdx && app.ply_ent_flg <= 2 && (app.scr_hensu[3700] & 2176) == 0)
			{
				app.worpWalkOld = app.worpWalk = (sbyte)4;
			}
			if (app.ply_ent_flg < 2 && num == app.plyIdx)
			{
				if ((app.scr_hensu[3700] & 2048) == 0)
				{
					app.scr_hensu[3732 + num] = chipx;
					app.scr_hensu[3734 + num] = chipy;
					if (num == 0)
					{
						app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 65280) | (muki & 255));
					}
					else
					{
						app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 255) | ((muki & 255) << 8));
					}
					if ((app.scr_hensu[3700] & 2) == 0)
					{
						short wkMuki = muki;
						short wkMukiX = chipx;
						short wkMukiY = chipy;
						if (app.worpMukiSub != -1)
						{
							wkMuki = app.worpMukiSub;
							app.worpMukiSub = -1;
						}
						if (app.worpPosXSub != -1)
						{
							wkMukiX = (short)app.worpPosXSub;
							wkMukiY = (short)app.worpPosYSub;
							app.worpPosXSub = app.worpPosYSub = -1;
						}
						num = num + 1 & 1;
						app.scr_hensu[3732 + num] = wkMukiX;
						app.scr_hensu[3734 + num] = wkMukiY;
						if (num == 0)
						{
							app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 65280) | (wkMuki & 255));
						}
						else
						{
							app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 255) | ((wkMuki & 255) << 8));
						}
						app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)wkMuki;
						num = num + 1 & 1;
					}
				}
				ply_buf_chg(app, (int)chipx, (int)chipy, 0);
			}
			app.ply_ent_flg = 0;
		}
		app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)muki;
		chr_height_set(app, num);
		// When num is the character in scr_hensu[3701], the view is rebuilt. If scr_hensu[290] is
		// set, the partner is applied first and num last, so the final view is num's.
		if (num == app.scr_hensu[3701])
		{
			if (app.scr_hensu[290] != 0)
			{
				app.scr_now_x = app.gchr_x[num + 1 & 1];
				app.scr_now_y = app.gchr_y[num + 1 & 1];
				gctrl_char_view_change(app, num + 1 & 1);
			}
			app.scr_now_x = app.gchr_x[num];
			app.scr_now_y = app.gchr_y[num];
			gctrl_char_view_change(app, num);
			app.player_walk_end_flg = app.player_walk_end_flg_bk;
			app.player_walk_end_flg_bk = 0;
			app.map_rewrite_flg = 1;
			app.view_char = -1;
			app.scr_flg[KEY_DIR_SC_DN] = 0;
			app.flo_ply_sub_flg = 0;
			app.ply_slw_cnt[0] = app.ply_slw_cnt[1] = 0;
			if (app.mag_atk_cnt > 0)
			{
				app.mag_atk_cnt = 0;
			}
			app.cptDrw |= 2;
			if (app.ply_efe_num == 5)
			{
				app.worpWalkOld = app.worpWalk = 0;
			}
			if (app.scr_flg[KEY_DIR_3] != 0)
			{
				app.scr_flg[KEY_DIR_3] = 0;
			}
			// Type 1 characters with flag bit 1 set go back to their spawn points, unless
			// scr_flg[KEY_DIR_1] is set.
			for (int i = app.eveChrCnt - 1; i >= 0; i--) {
				if (app.gchr_char_type[i] == 1 &&
				    app.scr_flg[KEY_DIR_1] == 0 &&
				    (app.gchr_flg[i] & 1) != 0) {
					
					app.gchr_x[i] = app.gchr_object_x[i] = app.gchr_make_x[i];
					app.gchr_y[i] = app.gchr_object_y[i] = app.gchr_make_y[i];
					chr_height_set(app, i);
				}
			}
			
			for (int j = 0; j < 1; j++) {
				app.tama_flg[j] = 0;
			}
		}

		if (num == 0)
		{
			if (app.scr_hensu[3701] == 0)
			{
				app.ply_efe_num = app.ply_efe_cnt = -1;
				app.gchr_flg[num] &= ~524288;
			}
			// A pending old_ply_act_num is restored as ply_act_num and marked by setting bit 8.
			if (app.old_ply_act_num != -1)
			{
				app.scr_hensu[3700] |= 8;
				app.ply_act_num = app.old_ply_act_num;
				app.old_ply_act_num = -1;
			}
			if ((app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0)
			{
				if (app.ply_act_num > 0)
				{
					// The accompanying character is placed with its bottom 8 pixels below the
					// player's y. Example: player y 100 and height 16 give 100 + 8 - 15 = 93. Its
					// facing is forced to 3 unless ply_act_num is 1.
					chipy = (short)(app.gchr_y[num] + 8 - (app.gchr_atr_size_y[app.ply_act_num] - 1));
					app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = chipx;
					app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = chipy;
					if (app.ply_act_num != 1)
					{
						muki = 3;
					}
					app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = (sbyte)muki;
					if (app.ply_act_num < 2)
					{
						app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
						app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
						app.ply_fmov_muki[app.ply_act_num] = app.gchr_muki[app.ply_act_num];
					}
				}
				else
				{
					if (app.old_ply_act_num == -1)
					{
						// 1036 is 1024 | 8 | 4; those bits are cleared when no accompanying
						// character exists.
						app.scr_hensu[3700] &= ~1036;
					}
					else
					{
						app.scr_hensu[3700] |= 8;
						app.ply_act_num = app.old_ply_act_num;
						app.old_ply_act_num = -1;
					}
				}
			}
		}

		if (app.draw_fall_line != 0)
		{
			app.draw_fall_line = 0;
			app.draw_chr_zoom = 100;
			app.chr_eve_num = app.chr_eve_num_sub = app.chr_eve_fal_siz = -1;
			if (num < 2)
			{
				app.draw_fall_line_fall[num] = 0;
				app.draw_chr_zoom_fall[num] = 100;
			}
		}
		
		app.now_chr_worp_flg = 1;

		if (num == app.plyIdx)
		{
			map_top_obj_chk(app);
		}

	}
	/// <summary>
	/// Scans characters from the highest index down, skipping num, any outside the screen area,
	/// dead ones and those with KEY_DIR_18 set. It returns the first whose distance from (x, y) is
	/// below num's width minus KEY_DIR_2. The loop ends at -1 when none qualifies.
	/// </summary>
	private int chr_touch_chk(GameLib app, int num, short x, short y)
	{
		int i;
		for (i = app.eveChrCnt - 1; i >= 0; i--)
		{
			if (i != num)
			{
				if (chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0) && gchr_chk_life(app, i) && (app.gchr_flg[i] & KEY_DIR_18) == 0)
				{
					int dis = sub_dis_get_light(app, (int)x, (int)y, app.gchr_x[i], app.gchr_y[i]);
					if (dis < app.gchr_atr_size_x[num] - KEY_DIR_2)
					{
						break;
					}
				}
			}
		}
		return i;
	}
	/// <summary>
	/// Ends a looping route for num if move_chr_chk finds one. It moves the route index to its
	/// count and makes the current position the target, so no further step is taken.
	/// </summary>
	private void move_lop_end_set(GameLib app, int num)
	{
		int i;
		if ((i = move_chr_chk(app, num)) >= 0)
		{
			app.move_pos_idx[i] = app.move_pos_cnt[i];
			app.gchr_object_x[num] = app.gchr_x[num];
			app.gchr_object_y[num] = app.gchr_y[num];
			app.move_lop_flg[i] = 0;
			app.move_lop_chr = -1;
			if (num < 2)
			{
				app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
				app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
			}
		}
	}
	private bool gctrl_Scr_event_go_chk(GameLib app, short ev_num)
	{
		return gctrl_Scr_event_go_chk_sub(app, ev_num, 0);
	}
	/// <summary>
	/// Tries to start the event of character ev_num. scr_move_flg is set to 4 on every call. The
	/// scr_hensu writes before the lookup happen even when no event starts. scr_flg[KEY_DIR_22] and
	/// scr_hensu[3] must be clear, and setting them on success blocks another start until they are
	/// cleared. A mode other than 0 only reports whether an event would start.
	/// </summary>
	private bool gctrl_Scr_event_go_chk_sub(GameLib app, short ev_num, sbyte mode)
	{
		bool ret = false;
		app.scr_move_flg = 4;
		if ((app.gchr_flg[(int)ev_num] & 536870912) == 0 &&
		    app.scr_flg[KEY_DIR_22] == 0 && app.scr_hensu[3] == 0 &&
		    app.gchr_char_type[(int)ev_num] != 1)
		{
			app.scr_hensu[2] = app.scr_hensu[KEY_DIR_1];
			app.scr_hensu[10] = ev_num;
			app.scr_hensu[3714 + app.plyIdx] = app.gchr_object_x[app.plyIdx];
			app.scr_hensu[3716 + app.plyIdx] = app.gchr_object_y[app.plyIdx];
			int adr_eve = scr_action_chk_sub(app, app.scr_label[(int)app.scr_hensu[KEY_DIR_1]], tbl_make_base[1], tbl_make_makFlg[1], mode);
			if (adr_eve >= 0)
			{
				// The byte after the event address gives the event type; 0 means there is nothing
				// to run.
				int type = get_byte_code(app, adr_eve + 1);
				if (type != 0)
				{
					int ok_flg = 1;
					if (type == KEY_DIR_8 && !eve_msg_go_chk(app))
					{
						ok_flg = 0;
					}
					if (ok_flg == 1)
					{
						if (type == 4 && app.set_par_flg == 0)
						{
							app.makParCnt = 0;
						}
						if (mode == 0)
						{
							app.movKey = 0;
							app.eve_chr_num = ev_num;
							app.scr_hensu[3] = (short)type;
							app.scr_hensu[0] = 2;
							app.scr_flg[KEY_DIR_22] = 1;
							app.scr_hensu[3704] = (short)app.plyIdx;
							scr_eve_move_suikomi_init(app);
							app.scr_msg_next_cnt = 0;
						}
						ret = true;
					}
				}
			}
		}
		return ret;
	}
	/// <summary>
	/// Picks up an item when the point, offset by KEY_DIR_SC_UP, falls inside the player's box. The
	/// box edges are included, so it is one pixel wider and taller than its size. num only indexes
	/// itemDspCnt.
	/// </summary>
	private void ply_getItem_chk(GameLib app, int num, int x, int y, int item)
	{
		x += KEY_DIR_SC_UP;
		y += KEY_DIR_SC_UP;
		if (x >= app.gchr_x[app.plyIdx] &&
		    x <= app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] &&
		    y >= app.gchr_y[app.plyIdx] &&
		    y <= app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx])
		{
			// Bit 16384 marks a timed item: the low 12 bits index bos_war_item_stat_tbl.
			if ((item & 16384) != 0)
			{
				item &= 4095;
				bos_war_item_get(app, item);
				snd_req_sub(app, KEY_DIR_SC_UP, 1);
				app.itemDspCnt[num] = 0;
			}
			else
			{
				int item_work = item_dat_tbl[item][0];
				if ((item_work & KEY_DIR_2) != 0)
				{
					int item_status = item_dat_tbl[item][2];
					app.selUse = 0;
				}
				else
				{
					item_chk(app, item, 1);
					app.scr_hensu[3] = 59;
					app.scr_hensu[0] = 1;
				}
				snd_req_sub(app, KEY_DIR_SC_UP, 1);
				app.itemDspCnt[num] = 0;
			}
		}
	}
	private void bos_war_item_init(GameLib app)
	{
		app.bosWarItemGetNum = (short)-1;
		app.bosWarItemGetTim = (short)(app.bosWarItemGetTimMax = (short)0);
	}
	/// <summary>
	/// Columns of bos_war_item_stat_tbl used here: 9 is the duration, 7 the HP restore percent and
	/// 8 the pool change percent. A duration of 0 clears any active timed item, so
	/// bos_war_item_spc_chk returns 0 afterwards.
	/// </summary>
	private void bos_war_item_get(GameLib app, int item)
	{
		int wkTim = bos_war_item_stat_tbl[item][9];
		if (wkTim > 0)
		{
			app.bosWarItemGetNum = (short)item;
			app.bosWarItemGetTim = (short)(app.bosWarItemGetTimMax = (short)wkTim);
		}
		else
		{
			bos_war_item_init(app);
		}
		int val = bos_war_item_stat_tbl[item][7];
		if (val != 0)
		{
			if (val > 0)
			{
				int i, wk1, wk2, hp, set;
				int fCalc = 0;
				set = val;
				i = app.plyIdx;
				wk1 = app.scr_hensu[269 + i];
				if (wk1 >= 0 && wk1 < 2)
				{
					wk2 = app.scr_hensu[3720 + wk1];
					hp = wk2;
					val = app.scr_hensu[3720 + wk1];
					if (app.gchr_hp[i] < hp)
					{
						// Heals by a percentage of the ceiling and caps at the ceiling. Example:
						// ceiling 200, HP 150 and 50% give 100, capped to 50, so HP becomes 200;
						// it is mirrored into scr_hensu[3718 + slot]. A negative column 7 does
						// nothing.
						val = val * set / 100;
						wk2 = app.gchr_hp[i];
						if (wk2 + val > hp)
						{
							val = hp - wk2;
						}
						wk2 += val;
						app.gchr_hp[i] = (short)wk2;
						app.scr_hensu[3718 + wk1] = app.gchr_hp[i];
						fCalc = 1;
					}
				}
				if (fCalc != 0)
				{
					snd_req_sub(app, 14, 1);
				}
			}
		}
		val = bos_war_item_stat_tbl[item][8];
		if (val != 0)
		{
			if (val > 0)
			{
				int i, wk1, wk2, fp, set;
				int fCalc = 0;
				set = val;
				i = app.plyIdx;
				wk1 = app.scr_hensu[269 + i];
				if (wk1 >= 0 && wk1 < 2)
				{
					wk2 = app.scr_hensu[3724 + wk1];
					fp = wk2;
					val = app.scr_hensu[3724 + wk1];
					if (app.scr_hensu[3722 + wk1] < fp)
					{
						val = val * set / 100;
						wk2 = app.scr_hensu[3722 + wk1];
						if (wk2 + val > fp)
						{
							val = fp - wk2;
						}
						wk2 += val;
						app.scr_hensu[3722 + wk1] = (short)wk2;
						fCalc = 1;
					}
				}
				if (fCalc != 0)
				{
					snd_req_sub(app, 14, 1);
				}
			}
			else
			{
				int calc;
				int Discharge = 0;
				calc = val * -1;
				int i = app.plyIdx;
				int fp = app.scr_hensu[269 + i];
				if (fp >= 0 && fp < 2 && app.scr_hensu[3722 + fp] > 0)
				{
					val = app.scr_hensu[3724 + fp];
					// A negative column 8 drains the pool by that percentage of the ceiling, with
					// a floor of 0. Example: ceiling 80 and -25 remove 20. It only applies when
					// the pool is positive.
					val = val * calc / 100;
					int scrFp = app.scr_hensu[3722 + fp];
					scrFp -= val;
					if (scrFp < 0)
					{
						scrFp = 0;
					}
					app.scr_hensu[3722 + fp] = (short)scrFp;
					Discharge = 1;
				}
				if (Discharge != 0)
				{
					snd_req_sub(app, 14, 1);
				}
			}
		}
	}
	/// <summary>
	/// The timer runs and the HUD shows only outside message wait 3 and script lock.
	/// </summary>
	private int bos_war_item_ctrl_now(GameLib app)
	{
		int fCtrl = 0;
		if (app.bosWarItemGetTim > 0 && app.scr_msg_wait != 3 && !Scr_lock_chk(app))
		{
			fCtrl = 1;
		}
		return fCtrl;
	}
	private void bos_war_item_ctrl(GameLib app)
	{
		if (bos_war_item_ctrl_now(app) != 0)
		{
			app.bosWarItemGetTim--;
			if (app.bosWarItemGetTim <= 0)
			{
				// When the timer reaches 0, the init clears the item number, so its column effects
				// stop.
				bos_war_item_init(app);
			}
		}
	}
	private void bos_war_item_ckpt_draw(GameLib app)
	{
		if (bos_war_item_ctrl_now(app) != 0)
		{
			int barW, barH, posX, posY, i, j, k, w, px, py, num, p, sx, sy;
			int zoom = 75;
			int u = 72 * zoom / KEY_DIR_22 * 1, v = 72 * zoom / KEY_DIR_22 * 1;
			int x = KEY_DIR_22 * zoom / 100 + 4;
			int y = KEY_DIR_22 * zoom / 100 - 8;
			barW = USER_KEY_BUTTON_MAX;
			barH = 4;
			posX = (screen_width - barW + x) / 2;
			posY = screen_height - KEY_DIR_10;
			// The filled length is about remaining * barW / max, using integer division. A bar
			// that rounds to 0 while time remains is drawn 1 pixel wide.
			i = app.bosWarItemGetTim * SYS_KEY_BUTTON_ON / (app.bosWarItemGetTimMax * SYS_KEY_BUTTON_ON / barW);
			if (app.bosWarItemGetTim > 0 && i == 0)
			{
				i = 1;
			}

			// draw background
			__setColor(app, 16777215);
			_fillRect(posX - 2, posY - 2, barW + 4, barH + 4);

			// draw timer bar
			__setColor(app, 65535);
			_fillRect(posX, posY, i, barH);

			// draw bar remains
			__setColor(app, 0);
			_fillRect(posX + i, posY, barW - i, barH);
			num = app.bosWarItemGetNum;
			p = 2;
			w = 7;
			px = bos_war_item_stat_tbl[num][10];
			// Column 10 is a cell index in a sheet 7 cells wide. Example: 9 gives column 2, row 1,
			// each cell KEY_DIR_22 pixels.
			j = px % w * KEY_DIR_22 / 1;
			k = px / w * KEY_DIR_22 / 1;
			sx = posX - x;
			sy = posY - y + barH;
			SprReq(shared_data.sys_tex_font[p], sx, sy, j, k, KEY_DIR_22, KEY_DIR_22, 0, 0, u, v, 0, -1, 0);
			__setColor(app, 16777215);
			py = bos_war_item_stat_tbl[num][KEY_DIR_SC_UP];
			// A negative name index skips the label.
			if (py >= 0)
			{
				sx = posX;
				sy = posY - KEY_DIR_18;
				_drawString(bos_war_item_name_tbl[py], sx, sy);
			}
		}
	}
	/// <summary>
	/// Reads column chk_item_work of the active timed item. It returns 0 when no item is active
	/// (index -1) or the index is outside 0..4.
	/// </summary>
	private int bos_war_item_spc_chk(GameLib app, int chk_item_work)
	{
		int i, DEF_JUMP = 0;
		i = app.bosWarItemGetNum;
		if (i >= 0 && i < 5)
		{
			DEF_JUMP = bos_war_item_stat_tbl[i][chk_item_work];
		}
		return DEF_JUMP;
	}
	/// <summary>
	/// Scales dmg by the active item's percentage and floors the result at 0. Example: dmg 40 with
	/// 25 gives 50; with -150 it gives 40 - 60, clamped to 0.
	/// </summary>
	private int bos_war_item_spc_calc(GameLib app, int dmg, int chk_item_work)
	{
		int calc = bos_war_item_spc_chk(app, chk_item_work);
		if (calc != 0)
		{
			dmg += dmg * calc / 100;
			if (dmg < 0)
			{
				dmg = 0;
			}
		}
		return dmg;
	}
}
