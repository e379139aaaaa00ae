/*
 * Battle helpers for gameSystem: stat buffs and debuffs, random ailments, action-queue ordering,
 * default target choice, target dimming and a two-line battle message log. Most routines read and
 * write per-character arrays on the GameLib passed in, with party members at indices below
 * btl_ply_max and enemies after them. para_chg_dat_set and rand_ijyou_set clear the shared
 * app.attack_hit_flg, then read it after calling setters to learn whether anything took effect.
 * Messages are stored by btl_msg_log_set or btl_msg_log_set2, counted down by btl_msg_log_ctrl and
 * shown by btl_msg_log_draw. Target selection resets targets and colours, sets targets through
 * skl_target_set or btl_target_set, then draws them with tag_area_draw_sub.
 */
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Changes one stat bonus of character idx. Modes 0–3 raise agl, str, def or mnd. Modes 4–7
	/// lower them. A blocking check or a random roll can stop the change. A change that takes
	/// effect sets attack_hit_flg, updates the paired status bits, restarts the stat counter and
	/// requests a damage display. When nothing changes, a display is requested only if miss_flg is
	/// set and mode is 4 or above.
	/// </summary>
	void para_chg_dat_set(GameLib app, int idx, int chg_num, int wait, int mode, int s_tim, int e_tim, int d_flg, int max, int miss_flg){
		// Any blocking check below clears set_ok, and the stat is touched only while it stays 1.
		int set_ok = 1;
		// Cleared first so the caller can read afterwards whether this call changed a stat.
		app.attack_hit_flg = false;
		if(soubi_kouka_chk(app, idx, KEY_DIR_ALL) != 0){
			set_ok = 0;
		}
		else if(soubi_kouka_chk(app, idx, 60) != 0 && chg_num < 0){
			set_ok = 0;
		}
		else if(mode == 4 && (app.btl_chr_flg[idx] & 671088640) != 0){
			set_ok = 0;
		}
		else if(idx < app.btl_ply_max && chg_num < 0){
			int i;
			int idx2 = yuusya_idx_get(app);
			int per = 0;
			for(i = 0; i < app.btl_ply_max; i++){
			    // Only members with positive btl_chr_hp_write count toward the resist chance.
			    if (app.btl_chr_hp_write[i] > 0 && app.btl_chr_syuzoku[i] == 1){
				    if(i == idx2){
					    per += KEY_DIR_ANA_ALL;
				    }
				    else{
					    per += KEY_DIR_11;
				    }
			    }
			}
			if((srnd(app) % 100) < per){
				set_ok = 0;
			}
		}
		// A btl_chr_def of -1 skips the stat change and goes to the miss-display branch at the
		// end.
		if(app.btl_chr_def[idx] != -1 && set_ok != 0){
			switch(mode){
			// Raising modes clamp chg_num down to max and apply it only if it exceeds the current
			// bonus. A weaker buff therefore never replaces a stronger one. For example, current
			// 10, chg_num 30 and max 20 give 20, and a later call with 15 leaves 20.
			case 0:
				if(chg_num > max){
					chg_num = max;
				}
				if(app.btl_chr_add_agl[idx] < chg_num){
					app.btl_chr_add_agl[idx] = (short)chg_num;
					app.attack_hit_flg = true;
					// The sign of the new bonus decides which of the two paired bits gets 0 and
					// which gets 1. When the bonus is zero, both get 1. Each stat has its own
					// pair, here 1 and KEY_DIR_2.
					if(app.btl_chr_add_agl[idx] > 0){
						btl_stat_flg_set(app, idx, 1, 0);
						btl_stat_flg_set(app, idx, KEY_DIR_2, 1);
					}
					else if(app.btl_chr_add_agl[idx] < 0){
						btl_stat_flg_set(app, idx, 1, 1);
						btl_stat_flg_set(app, idx, KEY_DIR_2, 0);
					}
					else{
						btl_stat_flg_set(app, idx, 1, 1);
						btl_stat_flg_set(app, idx, KEY_DIR_2, 1);
					}
					// Counter slot 10 belongs to agl. The other cases use 8 for str, 9 for def and
					// 11 for mnd.
					stat_counter_set(app, idx, 10, s_tim, e_tim);
				}
				break;
			case 1:
				if(chg_num > max){
					chg_num = max;
				}
				if(app.btl_chr_add_str[idx] < chg_num){
					app.btl_chr_add_str[idx] = (short)chg_num;
					app.attack_hit_flg = true;
					if(app.btl_chr_add_str[idx] > 0){
						btl_stat_flg_set(app, idx, 2, 0);
						btl_stat_flg_set(app, idx, KEY_DIR_18, 1);
					}
					else if(app.btl_chr_add_str[idx] < 0){
						btl_stat_flg_set(app, idx, 2, 1);
						btl_stat_flg_set(app, idx, KEY_DIR_18, 0);
					}
					else{
						btl_stat_flg_set(app, idx, 2, 1);
						btl_stat_flg_set(app, idx, KEY_DIR_18, 1);
					}
					stat_counter_set(app, idx, 8, s_tim, e_tim);
				}
				break;
			case 2:
				if(chg_num > max){
					chg_num = max;
				}
				if(app.btl_chr_add_def[idx] < chg_num){
					app.btl_chr_add_def[idx] = (short)chg_num;
					app.attack_hit_flg = true;
					if(app.btl_chr_add_def[idx] > 0){
						btl_stat_flg_set(app, idx, 4, 0);
						btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
					}
					else if(app.btl_chr_add_def[idx] < 0){
						btl_stat_flg_set(app, idx, 4, 1);
						btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 0);
					}
					else{
						btl_stat_flg_set(app, idx, 4, 1);
						btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
					}
					stat_counter_set(app, idx, 9, s_tim, e_tim);
				}
				break;
			case 3:
				if(chg_num > max){
					chg_num = max;
				}
				if(app.btl_chr_add_mnd[idx] < chg_num){
					app.btl_chr_add_mnd[idx] = (short)chg_num;
					app.attack_hit_flg = true;
					if(app.btl_chr_add_mnd[idx] > 0){
						btl_stat_flg_set(app, idx, 8, 0);
						btl_stat_flg_set(app, idx, 128, 1);
					}
					else if(app.btl_chr_add_mnd[idx] < 0){
						btl_stat_flg_set(app, idx, 8, 1);
						btl_stat_flg_set(app, idx, 128, 0);
					}
					else{
						btl_stat_flg_set(app, idx, 8, 1);
						btl_stat_flg_set(app, idx, 128, 1);
					}
					stat_counter_set(app, idx, 11, s_tim, e_tim);
				}
				// mdef is copied from mnd after every mode 3 call, even when mnd did not change.
				app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
				break;
			// Lowering modes clamp chg_num up to max and apply it only if it is below the current
			// bonus. For example, current -5, chg_num -40 and max -30 give -30.
			case 4:
				if(chg_num < max){
					chg_num = max;
				}
				if(app.btl_chr_add_agl[idx] > chg_num){
					app.btl_chr_add_agl[idx] = (short)chg_num;
					app.attack_hit_flg = true;
					if(app.btl_chr_add_agl[idx] > 0){
						btl_stat_flg_set(app, idx, 1, 0);
						btl_stat_flg_set(app, idx, KEY_DIR_2, 1);
					}
					else if(app.btl_chr_add_agl[idx] < 0){
						btl_stat_flg_set(app, idx, 1, 1);
						btl_stat_flg_set(app, idx, KEY_DIR_2, 0);
					}
					else{
						btl_stat_flg_set(app, idx, 1, 1);
						btl_stat_flg_set(app, idx, KEY_DIR_2, 1);
					}
					stat_counter_set(app, idx, 10, s_tim, e_tim);
					
					// Unless btl_esc_flg is set, a debuff's start and max counts become a third
					// plus one, using integer division. For example, 9 becomes 4 and 10 becomes 4.
					if(!app.btl_esc_flg){
						app.btl_stat_chk_start_cnt[idx][10] = (sbyte)((app.btl_stat_chk_start_cnt[idx][10] / 3) + 1);
						app.btl_stat_chk_max_cnt[idx][10] = (sbyte)((app.btl_stat_chk_max_cnt[idx][10] / 3) + 1);
					}
				}
				break;
			case 5:
				if(chg_num < max){
					chg_num = max;
				}
				if(app.btl_chr_add_str[idx] > chg_num){
					app.btl_chr_add_str[idx] = (short)chg_num;
					app.attack_hit_flg = true;
					if(app.btl_chr_add_str[idx] > 0){
						btl_stat_flg_set(app, idx, 2, 0);
						btl_stat_flg_set(app, idx, KEY_DIR_18, 1);
					}
					else if(app.btl_chr_add_str[idx] < 0){
						btl_stat_flg_set(app, idx, 2, 1);
						btl_stat_flg_set(app, idx, KEY_DIR_18, 0);
					}
					else{
						btl_stat_flg_set(app, idx, 2, 1);
						btl_stat_flg_set(app, idx, KEY_DIR_18, 1);
					}
					stat_counter_set(app, idx, 8, s_tim, e_tim);
					
					if(!app.btl_esc_flg){
						app.btl_stat_chk_start_cnt[idx][8] = (sbyte)((app.btl_stat_chk_start_cnt[idx][8] / 3) + 1);
						app.btl_stat_chk_max_cnt[idx][8] = (sbyte)((app.btl_stat_chk_max_cnt[idx][8] / 3) + 1);
					}
				}
				break;
			case 6:
				if(chg_num < max){
					chg_num = max;
				}
				if(app.btl_chr_add_def[idx] > chg_num){
					app.btl_chr_add_def[idx] = (short)chg_num;
					app.attack_hit_flg = true;
					if(app.btl_chr_add_def[idx] > 0){
						btl_stat_flg_set(app, idx, 4, 0);
						btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
					}
					else if(app.btl_chr_add_def[idx] < 0){
						btl_stat_flg_set(app, idx, 4, 1);
						btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 0);
					}
					else{
						btl_stat_flg_set(app, idx, 4, 1);
						btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
					}
					stat_counter_set(app, idx, 9, s_tim, e_tim);
					
					if(!app.btl_esc_flg){
						app.btl_stat_chk_start_cnt[idx][9] = (sbyte)((app.btl_stat_chk_start_cnt[idx][9] / 3) + 1);
						app.btl_stat_chk_max_cnt[idx][9] = (sbyte)((app.btl_stat_chk_max_cnt[idx][9] / 3) + 1);
					}
				}
				break;
			case 7:
				if(chg_num < max){
					chg_num = max;
				}
				if(app.btl_chr_add_mnd[idx] > chg_num){
					app.btl_chr_add_mnd[idx] = (short)chg_num;
					app.attack_hit_flg = true;
					if(app.btl_chr_add_mnd[idx] > 0){
						btl_stat_flg_set(app, idx, 8, 0);
						btl_stat_flg_set(app, idx, 128, 1);
					}
					else if(app.btl_chr_add_mnd[idx] < 0){
						btl_stat_flg_set(app, idx, 8, 1);
						btl_stat_flg_set(app, idx, 128, 0);
					}
					else{
						btl_stat_flg_set(app, idx, 8, 1);
						btl_stat_flg_set(app, idx, 128, 1);
					}
					stat_counter_set(app, idx, 11, s_tim, e_tim);
					
					if(!app.btl_esc_flg){
						app.btl_stat_chk_start_cnt[idx][11] = (sbyte)((app.btl_stat_chk_start_cnt[idx][11] / 3) + 1);
						app.btl_stat_chk_max_cnt[idx][11] = (sbyte)((app.btl_stat_chk_max_cnt[idx][11] / 3) + 1);
					}
					
				}
				app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
				break;
			}
			// Reached after every mode. A miss is displayed only for the lowering modes and only
			// when miss_flg is set.
			if(!app.attack_hit_flg){
				if(miss_flg != 0){
					if(mode >= 4){
						dam_draw_req(app, idx, 0, 0, 10, wait);
					}
				}
			}
			else{ 
				dam_draw_req(app, idx, 0, d_flg, 10, wait);
				// For enemies, the icon timer is indexed from 0 by subtracting btl_ply_max.
				if(idx >= app.btl_ply_max){
					app.stat_icon_draw_time[idx-app.btl_ply_max] = KEY_DIR_ANA_ALL;
				}
			}
		}
		else if(miss_flg != 0){
			if(mode >= 4){
				dam_draw_req(app, idx, 0, 0, 10, wait);
			}
		}
	}
	/// <summary>
	/// Returns 1 if idx is among the first tag_set_idx_max entries of btl_tag_set_tbl, otherwise 0.
	/// </summary>
	int target_set_chk(GameLib app, int idx){
		int i;
		int flg = 0;
		for(i = 0; i < app.tag_set_idx_max; i++){
			if(app.btl_tag_set_tbl[i] == idx){
				flg = 1;
				break;
			}
		}
		return flg;
	}
	/// <summary>
	/// Both position getters return their coordinate unchanged and ignore app and idx.
	/// </summary>
	int pos_x_get(GameLib app, int idx, int x){
		return x;
	}
	int pos_y_get(GameLib app, int idx, int y){
		return y;
	}
	/// <summary>
	/// Re-inserts idx into btl_act_que_tbl after btl_que_chr_del removes it. The loop covers the
	/// btl_chr_max - btl_chr_death slots. Walking from the last slot toward the front, it shifts
	/// back each entry whose btl_act_que_time_cnt is lower than idx's. The walk also stops at
	/// old_idx, so the character can never land ahead of its previous position. A negative HP
	/// returns before any change, but an HP of 0 is still sorted.
	/// </summary>
	void btl_que_chr_sort(GameLib app, int idx){
		if(app.btl_chr_hp[idx] < 0) return;
		
		int i;
		int old_idx = que_tbl_pos_get(app, idx);
		btl_que_chr_del(app, idx);
		for(i = app.btl_chr_max - app.btl_chr_death - 1; i > 0; i--){
			if(app.btl_act_que_time_cnt[idx] > app.btl_act_que_time_cnt[app.btl_act_que_tbl[i-1]] && i != old_idx){
				app.btl_act_que_tbl[i] = (short)((int)app.btl_act_que_tbl[i-1]);
			}
			else{
				app.btl_act_que_tbl[i] = (short)idx;
				break;
			}
		}
		// If the walk reaches slot 0 without placing idx, idx becomes the head of the queue.
		if(i == 0){
			app.btl_act_que_tbl[0] = (short)idx;
		}
	}
	
	/// <summary>
	/// Inflicts num2 different random ailments on idx, drawn from the first num kinds. Mode 1 draws
	/// one from 3 kinds, mode 2 one from 4, mode 3 two from all 7, and any other mode one from 6.
	/// flg marks kinds already drawn so the do-while rerolls repeats, and a free kind always
	/// remains. Each kind calls btl_status_set with 100. Only when that sets attack_hit_flg does
	/// the kind start a 5,5 counter, set any extra flags and request its effect.
	/// </summary>
	void rand_ijyou_set(GameLib app, int idx, int mode, int wait){
		int i, j, idx2, num;	
		bool[] flg = new bool[7];
		for(i = 0; i < flg.Length; i++){
			flg[i] = false;
		}
		num = 6;
		int num2 = 1;
		if(mode == 1){
			num = 3;
		}
		else if(mode == 2){
			num = 4;
		}
		else if(mode == 3){
			num = 7;
			num2 = 2;
		}
		idx2 = 0;
		
		i = idx;
		// efe_pos is filled once here and reused by every effect request below.
		efe_pos_set(app, idx, 0);
		for(j = 0; j < num2; j++){
			do{
				idx2 = (int)((srnd(app) % num));
			}while(flg[idx2]);
			// Cleared for each pick so that every kind reports only its own result.
			app.attack_hit_flg = false;		
	
			if(idx2 == 0){
				btl_status_set(app, i, KEY_DIR_1, 100);
				if(app.attack_hit_flg){
					stat_counter_set(app, i, 5, 5, 5);
					app.btl_chr_flg[i] |= 65536;
					effect_request(244, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], (i+1), wait, btl_efe_size_get(app, i), new Vector3(0, 0, 0), new Vector3(0, 0, 0));
				}
			}
			else if(idx2 == 1){
				btl_status_set(app, i, 10, 100);
				if(app.attack_hit_flg){
					stat_counter_set(app, i, 2, 5, 5);
					effect_request(242, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], (i+1), wait, btl_efe_size_get(app, i), new Vector3(0, 0, 0), new Vector3(0, 0, 0));
				}
			}
			else if(idx2 == 2){
				btl_status_set(app, i, 11, 100);
				if(app.attack_hit_flg){
					stat_counter_set(app, i, 4, 5, 5);
					app.btl_chr_flg[i] |= 262144;
					effect_request(243, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], (i+1), wait, btl_efe_size_get(app, i), new Vector3(0, 0, 0), new Vector3(0, 0, 0));
				}
			}
			else if(idx2 == 3){
				btl_status_set(app, i, 9, 100);
				if(app.attack_hit_flg){
					stat_counter_set(app, i, 1, 5, 5);
					effect_request(241, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], (i+1), wait, btl_efe_size_get(app, i), new Vector3(0, 0, 0), new Vector3(0, 0, 0));
				}
			}
			else if(idx2 == 4){
				btl_status_set(app, i, KEY_DIR_SC_UP, 100);
				if(app.attack_hit_flg){
					stat_counter_set(app, i, 6, 5, 5);
					effect_request(245, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], (i+1), wait, btl_efe_size_get(app, i), new Vector3(0, 0, 0), new Vector3(0, 0, 0));
				}
			}
			else if(idx2 == 5){
				// Kind 5 clears bits 65536 and 256 of btl_chr_stat before setting the status, and
				// it requests no effect.
				app.btl_chr_stat[i] &= ~(65536 | 256);
				btl_status_set(app, i, 8, 100);
				if(app.attack_hit_flg){
					stat_counter_set(app, i, 3, 5, 5);
				}
			}
			else if(idx2 == 6){
				// If bit 8192 is already set, the status call is skipped and attack_hit_flg stays
				// false. The halving below then does not happen again.
				if((app.btl_chr_stat[i] & 8192) == 0){
					btl_status_set(app, i, KEY_DIR_SC_DN, 100);
				}
				if(app.attack_hit_flg){
					stat_counter_set(app, i, KEY_DIR_18, 5, 5);
					effect_request(246, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], (i+1), wait, btl_efe_size_get(app, i), new Vector3(0, 0, 0), new Vector3(0, 0, 0));
					// Max HP and SP are halved with integer division, so 151 becomes 75. Current
					// values above the new max are lowered to it. For party members, the lowered
					// values are also written to scr_hensu at slots offset by scr_hensu[269+i].
					app.btl_chr_hp_max[i] = app.btl_chr_hp_max[i] / 2;
					app.btl_chr_sp_max[i] = app.btl_chr_sp_max[i] / 2;
					
					if(app.btl_chr_hp_max[i] < app.btl_chr_hp_write[i]){
						app.btl_chr_hp_write[i] = app.btl_chr_hp_max[i];
						app.btl_chr_hp[i] = app.btl_chr_hp_max[i];
						if(i < app.btl_ply_max) sint_set2(app, app.scr_hensu, 394+app.scr_hensu[269+i], 1115+app.scr_hensu[269+i], app.btl_chr_hp[i]);
					}
					if(app.btl_chr_sp_max[i] < app.btl_chr_sp_write[i]){
						app.btl_chr_sp_write[i] = app.btl_chr_sp_max[i];
						app.btl_chr_sp[i] = app.btl_chr_sp_max[i];
						if(i < app.btl_ply_max) app.scr_hensu[410+app.scr_hensu[269+i]] = (short)app.btl_chr_sp[i];
					}
				}
			}
			flg[idx2] = true;
		}
		// The message uses idx2 and attack_hit_flg from the last pick only, and is logged only in
		// phase KEY_DIR_12.
		if(app.btl_pha == KEY_DIR_12 && app.attack_hit_flg){
			btl_msg_log_set2(app, "ウィルスによって" +  ran_ijyou_str[idx2] + "を発症…", KEY_DIR_16);
			app.stat_msg_set = true;
		}
	}
	/// <summary>
	/// Writes msg followed by msg2 into the first log line. A positive time gets 5 extra ticks, and
	/// moji_time becomes 5 + time.
	/// </summary>
	void btl_msg_log_set(GameLib app, string msg, string msg2, int time){
		app.btl_msg_log_tbl = string.Format ("{0}{1}", msg, msg2);
		app.btl_msg_log_time = (short)time;
		if(time > 0){
			app.btl_msg_log_time += 5;
		}
		app.btl_skl_msg_flg = false;
		app.moji_time = 5 + time;
	}
	/// <summary>
	/// In auto battle the whole log is cleared and the message goes to the first line. Otherwise
	/// only the second line is replaced and the first line is kept.
	/// </summary>
	void btl_msg_log_set2(GameLib app, string msg, int time){
		if(app.btl_auto_flg){
			btl_msg_log_clear(app);
			btl_msg_log_set(app, msg, string.Empty, time);
		}
		else{
			app.btl_msg_log_tbl2 = msg;
			app.btl_msg_log_time2 = (short)time;
			if(time > 0){
				app.btl_msg_log_time2 += 5;
			}
			app.moji_time = time = 5 + time;
		}
	}
	/// <summary>
	/// Call once per tick. Each line's timer counts down on its own and clears its text when it
	/// reaches zero. Timers that are zero or negative are left unchanged.
	/// </summary>
	void btl_msg_log_ctrl(GameLib app){
		if(app.btl_msg_log_time > 0){
			app.btl_msg_log_time--;
			if(app.btl_msg_log_time == 0){
				app.btl_msg_log_tbl = string.Empty;
				app.btl_skl_msg_flg = false;
			}
		}
		if(app.btl_msg_log_time2 > 0){
			app.btl_msg_log_time2--;
			if(app.btl_msg_log_time2 == 0){
				app.btl_msg_log_tbl2 = string.Empty;
			}
		}
	}
	/// <summary>
	/// The window is KEY_DIR_SHARP tall, plus KEY_DIR_14 when both lines are active. In that case
	/// the second line is drawn KEY_DIR_14 lower.
	/// </summary>
	void btl_msg_log_draw(GameLib app){
		int i;
		int y_num = 0;
		int y = 4 - screen_ofy;
		int x = 130;
		int col_ofs = 0;

		if(app.btl_msg_log_time != 0 || app.btl_msg_log_time2 != 0){
			y_num = KEY_DIR_SHARP;
			if(app.btl_msg_log_time != 0 && app.btl_msg_log_time2 != 0) y_num += KEY_DIR_14;
			// req_col2 is saved and restored around window_draw, so any change window_draw makes
			// to it does not reach the text drawing.
			Color col = req_col2;
			window_draw(app, x, y, 20*23, y_num, 4, 0, 100);
			req_col2 = col;
		}
		if(app.btl_msg_log_time != 0){
			col_ofs = 0;
			// A skill message on the first line is drawn with colour offset 6.
			if(app.btl_skl_msg_flg){
				col_ofs = 6;
			}		
			i = 0;
			_code_drawString2(app, app.btl_msg_log_tbl, 360, 4 - screen_ofy + 14 + i, col_ofs, 1, 0 );
		}
		if(app.btl_msg_log_time2 != 0){
			i = 0;
			if(app.btl_msg_log_time != 0) i = KEY_DIR_14;

			col_ofs = 0;
			_code_drawString2(app, app.btl_msg_log_tbl2, 360, 4 - screen_ofy + 14 + i, 0, 1, 0 );
		}
	}
	void btl_msg_log_clear(GameLib app){
		app.btl_msg_log_tbl = string.Empty;
		app.btl_msg_log_time = 0;
		app.btl_msg_log_tbl2 = string.Empty;
		app.btl_msg_log_time2 = 0;
		app.btl_skl_msg_flg = false;
		app.btl_code_msg_draw_flg = false;
		app.auto_moji_non_kasoku_flg = false;
	}
	
	/// <summary>
	/// Mode 0 returns -1. Otherwise it scans areas 4 up to KEY_DIR_4 and returns the first enemy
	/// with bit 131072 clear that passes the HP test. hp_chk_mode 0 wants HP above 0 and 1 wants HP
	/// at or below 0. When forward_chk_flg is set, btl_chr_pos must also be 0. If nothing matches
	/// it returns btl_ply_max, which callers turn into offset 0.
	/// </summary>
	int fast_area_tag_get(GameLib app, int mode, int hp_chk_mode, int forward_chk_flg){
		int area, idx;
		
		int ret_num = -1;
		if(mode == 0){
			;
		}
		else{
			ret_num = app.btl_ply_max;
			for(area = 4; area < KEY_DIR_4; area++){
				idx = area_emy_idx_get(app, area);
				if(idx != -1 && (app.btl_chr_flg[idx] & 131072) == 0 ){
					if(hp_chk_mode == 0 && app.btl_chr_hp[idx] > 0 || hp_chk_mode == 1 && app.btl_chr_hp[idx] <= 0){
						if(forward_chk_flg == 0 || app.btl_chr_pos[idx] == 0){
							ret_num = idx;
							break;
						}
					}
				}
			}
		}
		return ret_num;
	}
	
	void fast_tag_set(GameLib app, int mode){
		// The target type comes from column 4 of the current skill.
		fast_tag_set_sub(app, mode, 0, skill_data_tbl[app.skillIdxSta][4]);
	}
	/// <summary>
	/// Mode 0 picks a party target and any other mode picks an enemy. With sel_mode 0 the routine
	/// chooses selUse itself; with other values it keeps the existing selUse. Targets are reset and
	/// area_check zeroed first.
	/// </summary>
	void fast_tag_set_sub(GameLib app, int mode, int sel_mode, int target){
		int i;

		btl_target_reset(app);
		app.area_check = 0;
		if(mode == 0){
			if(sel_mode == 0){
				i = 0;
				while(true){
					// Target type 2, or a skill with -2 in column KEY_DIR_SC_UP, picks the head of
					// the action queue. Type 3 picks the member from yuusya_idx_get.
					if(target == 2 || skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] == -2){
						app.selUse = (sbyte)app.btl_act_que_tbl[0];
						break;
					}
					else if(target == 3){
						app.selUse = (sbyte)yuusya_idx_get(app);
						break;
					}
					else{
						// Scans party members from 0, skipping any with a bit of 17301504 set.
						// Items of type KEY_DIR_25 take the first such member. Items of type
						// KEY_DIR_13 or KEY_DIR_14, and skills with KEY_DIR_8 in column 9, take
						// the first member with HP at or below 0 and bit 524288 clear. All other
						// cases take the first living member, and target types 4, 5 and 6 also
						// require btl_chr_pos 0.
						if(i >= 0
						&& (app.btl_chr_flg[i] & 17301504) == 0){
							if(app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_25){
								app.selUse = i;
								break;
							}
							else if(app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_13 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_14)
										|| (app.btl_com_dat == 2 || app.btl_com_dat == 10) && skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_8){
								if(app.btl_chr_hp[i] <= 0 && (app.btl_chr_flg[i] & 524288) == 0){
									app.selUse = i;
									break;
								}
							}
							else{
								if(app.btl_chr_hp[i] > 0){
									if(target == 4 || target == 6 || target == 5){ 
										if(app.btl_chr_pos[i] == 0){
											app.selUse = i;
											break;
										}
									}
									else{
										app.selUse = i;
										break;
									}
								}
							}
						}
					}
					i++;
					// If the scan passes the last member without a match, it falls back to the
					// first living member without those flags. If there is none, selUse keeps its
					// previous value.
					if(i >= app.btl_ply_max){
						i = 0;
						for(i = 0; i < app.btl_ply_max; i++){
							if(app.btl_chr_hp[i] > 0
							&& (app.btl_chr_flg[i] & 17301504) == 0){
								app.selUse = i;
								break;
							}
						}
						break;
					}
				}
			}
			// The same item and skill tests as the scan decide between btl_target_set on selUse
			// alone and skl_target_set, which takes the target type.
			if(app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_25){
				btl_target_set(app, app.selUse);
			}
			else if(app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_13 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_14)
						|| (app.btl_com_dat == 2 || app.btl_com_dat == 10) && skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_8){
				btl_target_set(app, app.selUse);
			}
			else{
				skl_target_set(app, app.selUse, target);
			}
			app.area_check = (sbyte)app.btl_chr_area[app.selUse];
		}
		else{
			if(sel_mode == 0){
				// Types 4 and 6 require an enemy with btl_chr_pos 0.
				if(target == 4 || target == 6){
					app.selUse = fast_area_tag_get(app, 1, 0, 1) - app.btl_ply_max;
				}
				else{
					app.selUse = fast_area_tag_get(app, 1, 0, 0) - app.btl_ply_max;
				}
			}
			if(app.selUse >= 0){
				app.area_check = (sbyte)(app.btl_chr_area[app.selUse + app.btl_ply_max] - 4);
				// Applies to type 7 on a size-3 enemy when more than one enemy is alive. It checks
				// the areas 3 and 6 beyond the current area. If both are empty or dead, it moves
				// area_check by one and checks again, switching selUse to a living enemy found
				// there. For example, area_check 0 checks areas 7 and 10, then 8 and 11.
				if(target == 7
				&& app.btl_chr_size[app.selUse + app.btl_ply_max] == 3
				&& living_chr_get(app, 1) > 1
				){
					int idx = area_emy_idx_get(app, app.area_check + 4 + 3);
					if(idx == -1 || app.btl_chr_hp[idx] <= 0){
						idx = area_emy_idx_get(app, app.area_check + 4 + 6);
						if(idx == -1 || app.btl_chr_hp[idx] <= 0){
							app.area_check++;
							idx = area_emy_idx_get(app, app.area_check + 4 + 3);
							if(idx == -1 || app.btl_chr_hp[idx] <= 0){
								idx = area_emy_idx_get(app, app.area_check + 4 + 6);
								if(idx != -1 && app.btl_chr_hp[idx] > 0){
									app.selUse = idx - app.btl_ply_max;
									app.area_check = (sbyte)(app.btl_chr_area[idx] - 4);
								}
							}
							else{
								app.selUse = idx - app.btl_ply_max;
								app.area_check = (sbyte)(app.btl_chr_area[idx] - 4);
							}
						}
					}
				}
			}
			else{
				// A negative selUse is reset to enemy slot 0.
				app.selUse = 0;
				app.area_check = 0;
			}
			skl_target_set(app, app.selUse + app.btl_ply_max, target);
		}
	}
	/// <summary>
	/// Phase 6 sets party targets, phase 7 sets enemy targets, and phases 4 and 23 only redraw.
	/// tag_set_flg is set whatever the phase.
	/// </summary>
	void tag_sel_draw(GameLib app){
		switch(app.btl_pha){
		case 6:
			btl_pha_com_sel_chr_set(app);
			break;
		case 7:
			btl_pha_com_sel_emy_set(app);
			break;
		case 4:
		case 23:
			tag_area_draw_sub(app);
			break;
		}
		app.tag_set_flg = true;
	}
	void btl_pha_com_sel_chr_set(GameLib app){
		btl_target_reset(app);
		btl_chr_icade_reset(app);
		// Items take their target type from column 1 of item_effect_no_tbl; skills take it from
		// column 4 of skill_data_tbl.
		if(app.btl_com_dat == 3){
			skl_target_set(app, app.selUse, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
			tag_area_draw_sub(app);
		}
		else{
			skl_target_set(app, app.selUse, skill_data_tbl[app.skillIdxSta][4]);
			tag_area_draw_sub(app);
		}
	}
	/// <summary>
	/// Dims enemies that cannot be chosen to half their base colour, then sets targets. For items
	/// of type 4–6 and skills of type 4 or 6, enemies not of size 2 with a non-zero btl_chr_pos are
	/// dimmed. For command 1 or skill type 5, enemies for which btl_atk_chk returns 0 are dimmed.
	/// </summary>
	void btl_pha_com_sel_emy_set(GameLib app){
		int i;

		btl_target_reset(app);
		btl_chr_icade_reset(app);
		if(app.btl_com_dat == 3){
			for(i = app.btl_ply_max; i < app.btl_chr_max; i++){
				if(app.btl_chr_size[i] != 2){
					if(item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] >= 4 && item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] <= 6){
						if(app.btl_chr_pos[i] != 0){
							g3d_col_set_chr(app, i, app.btl_chr_col[i, 0]*0.5f, app.btl_chr_col[i, 1]*0.5f, app.btl_chr_col[i, 2]*0.5f, app.btl_chr_alpha_now[i], 0);
						}
					}
				}
			}
			skl_target_set(app, app.selUse + app.btl_ply_max, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
		}
		else{
			for(i = app.btl_ply_max; i < app.btl_chr_max; i++){
				if(app.btl_com_dat == 1 || skill_data_tbl[app.skillIdxSta][4] == 5){
					if(btl_atk_chk(app, i) == 0){
						g3d_col_set_chr(app, i, app.btl_chr_col[i, 0]*0.5f, app.btl_chr_col[i, 1]*0.5f, app.btl_chr_col[i, 2]*0.5f, app.btl_chr_alpha_now[i], 0);
					}
				}
				else if(app.btl_com_dat != 1 && app.btl_chr_size[i] != 2){
					if(skill_data_tbl[app.skillIdxSta][4] == 4 || skill_data_tbl[app.skillIdxSta][4] == 6){
						if(app.btl_chr_pos[i] != 0){
							g3d_col_set_chr(app, i, app.btl_chr_col[i, 0]*0.5f, app.btl_chr_col[i, 1]*0.5f, app.btl_chr_col[i, 2]*0.5f, app.btl_chr_alpha_now[i], 0);
						}
					}
				}
			}
			skl_target_set(app, app.selUse + app.btl_ply_max, skill_data_tbl[app.skillIdxSta][4]);
		}
		tag_area_draw_sub(app);
	}
	/// <summary>
	/// Draws the area of each btl_tag_set_tbl entry that is not -1.
	/// </summary>
	void tag_area_draw_sub(GameLib app){
		int i;
		for(i = 0; i < app.tag_set_idx_max; i++){
			if(app.btl_tag_set_tbl[i] != -1){
				tag_area_draw(app, app.btl_tag_set_tbl[i]);
			}
		}
	}

	/// <summary>
	/// Restores each character's base colour with its current alpha. Party members are always
	/// restored, but enemies only while btl_short_cut_num is below KEY_DIR_2.
	/// </summary>
	void btl_chr_icade_reset(GameLib app){
	    for(int i=0;i<app.btl_chr_max;i++){
	        if(app.btl_short_cut_num<KEY_DIR_2 || i<app.btl_ply_max){
	            g3d_col_set_chr(app,i,app.btl_chr_col[i,0],app.btl_chr_col[i,1],app.btl_chr_col[i,2],app.btl_chr_alpha_now[i],0);
	        }
	    }
	}
}
