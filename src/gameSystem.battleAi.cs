/*
 * Chooses and issues the automatic battle command for one party member, together with helpers that
 * rank skills, find hurt or afflicted allies, pick healing items and skills, and return
 * tactic-dependent numbers. auto_brain_set is the entry point. It rolls an action from the job's
 * weighted brain table and then tries to carry it out as an attack, guard, skill or item; when
 * nothing usable fits, it rerolls. The helpers share state through GameLib fields: have_item_list
 * holds usable skills or items, bh_item_list holds indexes into it, and Attack_Target, itemIdx,
 * k_skl_idx and skillIdxSta carry the current choice until btl_command_set receives it. Several
 * helpers overwrite Attack_Target or itemIdx as a side effect, so the order of calls matters.
 */
using UnityEngine;



public partial class gameSystem : MonoBehaviour
{
	/// <summary>
	/// Picks one action code (koudou) for chr_idx and issues it: 0 attack, 6 guard, 2 a healing
	/// skill, 1 and 3 skills from two different list builds, and 5 an item. The outer loop repeats
	/// until a case keeps koudou set. A case that finds nothing usable sets koudou back to -1, and
	/// a replacement is rolled after the switch. At the end, two per-character counters are
	/// updated, and these steer later calls.
	/// </summary>
	private void auto_brain_set (GameLib app, int chr_idx)
	{
		int koudou;
		int abc;
		int skouka;
		int m = 4;
		int job;
		int job_up;
		int tsnd;
		
		// Job index of this character. It selects the job_brain_tbl row and, through
		// scr_hensu[1013 + job], the tactic value read throughout.
		job = app.scr_hensu [(269 + chr_idx)];
		app.skillIdxSta = 0;
		app.k_skl_idx = 0;
		koudou = -1;
		
		btl_target_reset (app);
		job_up = 4;
		short target = -1;
		int kzok_1 = -1;
		use_zoku_set (app, job, 0);
		for ( int aq = 0; aq < app.use_zoku_max; aq++ ) {
			kzok_1 |= 1 << (app.use_zoku_tbl [aq] & KEY_DIR_17);
		}
		// Calls area_emy_idx_get with 4, 5, 6 and 7 in turn until one returns a target. Once
		// job_up passes 8, the loop stops with btl_ply_max, the first index after the party
		// members, as the default target.
		do {
			target = (short)area_emy_idx_get (app, job_up);
			job_up++;
			if (job_up > 8) {
				job_up = 4;
				target = app.btl_ply_max;
				break;
			}
		} while (target == -1);
		short tag_sv;
		// target and tag_sv keep this resolved target so it can be put back into Attack_Target
		// when a case fails.
		app.Attack_Target = tag_sv = target_reset (app, target, 0);
		target = tag_sv;
		// Left only through the break after the switch, when a case kept its koudou. Every other
		// pass rerolls.
		while (true) {
			// Under tactic 0 or 6, if the previous call chose something other than the column-1
			// action of the brain row, that action is forced now. The counter is cleared, so the
			// force applies once. The forced action is downgraded to a plain attack when
			// btl_chr_flg2 bit 25 is set or the scr_flg[142] condition matches.
			if (!app.bcombo_ply_flg) {
				if (app.scr_hensu [(1013 + job)] == 0 || app.scr_hensu [(1013 + job)] == 6) {
					if (app.auto_brain_hosei_chk [chr_idx] > 0) {
						koudou = app.job_brain_tbl [job, 1];
						app.auto_brain_hosei_chk [chr_idx] = 0;
						if ((!app.bcombo_ply_flg && koudou == 3) && ((app.btl_chr_flg2 [chr_idx] & 33554432) != 0 || (app.scr_flg [142] != 0 && (app.scr_hensu [KEY_DIR_4] * 3 + app.scr_hensu [KEY_DIR_5]) == 2)))
							koudou = 0;
						if (!app.bcombo_ply_flg && (koudou == 1 || koudou == 2) && ((app.btl_chr_flg2 [chr_idx] & 33554432) != 0 || (app.scr_flg [142] != 0 && (app.scr_hensu [KEY_DIR_4] * 3 + app.scr_hensu [KEY_DIR_5]) == 5)))
							koudou = 0;
					}
				}
			}
			// Weighted roll over the seven (chance, action) pairs of the brain row, in order,
			// where the first roll that succeeds wins. The chance is multiplied by
			// sakusen_num_chg_get mode 4. Example: chance 30 with multiplier 1 passes on rolls 1
			// to 29, which is 29 percent; with multiplier 10 it becomes 300 and always passes. A
			// vetoed pick still breaks the for loop, so the while loop restarts the scan from the
			// first pair.
			while (koudou == -1) {
				for ( int aq = 0; aq < 7; aq++ ) {
					abc = app.job_brain_tbl [job, aq * 2];
					skouka = app.job_brain_tbl [job, aq * 2 + 1];
					abc = abc * sakusen_num_chg_get (app, skouka, 4, chr_idx);
					if ((srnd (app) % 100 + 1) < abc) {
						koudou = skouka;
						if (koudou == 3 && (app.scr_flg [142] != 0 && (app.scr_hensu [KEY_DIR_4] * 3 + app.scr_hensu [KEY_DIR_5]) == 2))
							koudou = -1;
						else if ((koudou == 1 || koudou == 2) && (app.scr_flg [142] != 0 && (app.scr_hensu [KEY_DIR_4] * 3 + app.scr_hensu [KEY_DIR_5]) == 5))
							koudou = -1;
						break;
					}
				}
			}
			// This flag turns any choice, including a forced one, into a plain attack.
			if ((app.btl_chr_flg2 [chr_idx] & 33554432) != 0)
				koudou = 0;
			if (koudou != -1) {
				// Clears the item cursor and the list length so each case builds its own list from
				// empty.
				app.itemIdx = app.itemIdxSta = app.have_item_list_max = 0;
				bool atk_force = false;
				switch (koudou) {
				case 0:
					// Enemy targets are stored as selUse plus btl_ply_max, and target_reset
					// resolves the final index.
					btl_target_reset (app);
					fast_tag_set (app, 1);
					app.Attack_Target = target_reset (app, (short)(app.selUse + app.btl_ply_max), 0);
					btl_command_set (app, (int)Game_info.TYPE_ATTACK, 0, app.Attack_Target);
					break;
				case 6:
					btl_command_set (app, (int)Game_info.TYPE_GUARD, 0, 0);
					break;
				case 2:
					app.have_item_list_max = 0;
					// Builds the usable skill list with mode value m = 4. The scr_hensu slot is
					// indexed by the active party and by the acting character at the head of
					// btl_act_que_tbl.
					use_skill_list_set (app, kzok_1, app.scr_hensu [(7931 + app.btl_active_party * 4 + app.btl_act_que_tbl [0])], m);
					if (app.have_item_list_max != 0) {
						// Keeps only skills whose type column is 10 or 11. bh_item_list then holds
						// indexes into have_item_list.
						have_skill_list_data_get (app, 10, 11);
						if (app.bh_item_list_max != 0) {
							app.skillIdxSta = app.k_skl_idx = -1;
							abc = -1;
							// Single-pass priority chain, where the first branch that finds a
							// skill and target breaks out. The order is: an ally at or below
							// KEY_DIR_16 percent HP, an ally at 0 HP with a KEY_DIR_22 or
							// KEY_DIR_18 entry, a status cure, an ally below the tactic threshold,
							// then skill_all_up_kouka_tag_chk. abc ends as a have_item_list index
							// or -1.
							while (true) {
								skouka = hp_down_chr_get (app, KEY_DIR_16, -1);
								if (skouka != -1) {
									abc = best_heel_skill_get (app, skouka, 0, chr_idx);
									if (abc != -1) {
										target = (short)skouka;
										app.Attack_Target = tag_sv = target;
										target = tag_sv;
										break;
									}
								}
								// Percent 0 with dat -1 returns the first member whose HP is 0,
								// because only 0 HP passes a zero threshold and 0 percent is below
								// the starting 100.
								skouka = hp_down_chr_get (app, 0, -1);
								if (skouka != -1 && abc == -1) {
									abc = have_item_list_idx_get (app, KEY_DIR_22, 0);
									if (abc != -1) {
										target = (short)skouka;
										app.Attack_Target = tag_sv = target;
										target = tag_sv;
										break;
									}
									abc = have_item_list_idx_get (app, KEY_DIR_18, 0);
									if (abc != -1) {
										target = (short)skouka;
										app.Attack_Target = tag_sv = target;
										target = tag_sv;
										break;
									}
								}
								// stat_abnormal_chr_get sets Attack_Target and itemIdx itself, so
								// only the index is copied. On failure it leaves Attack_Target at
								// -1, which is why the saved target is restored after the switch.
								if (stat_abnormal_chr_get (app, 1) != -1) {
									abc = app.itemIdx;
									break;
								}
								// The threshold comes from sakusen_num_chg_get mode 1: KEY_DIR_26
								// percent, or 60 under tactic 3 or 6.
								skouka = hp_down_chr_get (app, sakusen_num_chg_get (app, 0, 1, chr_idx), -1);
								if (skouka != -1) {
									abc = best_heel_skill_get (app, skouka, 0, chr_idx);
									if (abc != -1) {
										target = (short)skouka;
										app.Attack_Target = tag_sv = target;
										target = tag_sv;
										break;
									}
								}
								skouka = skill_all_up_kouka_tag_chk (app, 0);
								if (skouka != -1) {
									target = (short)skouka;
									app.Attack_Target = tag_sv = target;
									target = tag_sv;
									abc = app.itemIdx;
									break;
								}
								break;
							}
							// Both skill fields must be set before koudou_ply_chk, which reads
							// k_skl_idx and skillIdxSta. In combo play a passing check still ends
							// the case with koudou 2, but no command is issued here.
							if (abc != -1) {
								app.k_skl_idx = (short)app.have_item_list [abc];
								app.skillIdxSta = (short)app.have_item_list [abc];
								if (koudou_ply_chk (app, koudou, (int)app.Attack_Target, chr_idx) != 0) {
									if (!app.bcombo_ply_flg) {
										app.selUse = app.Attack_Target;
										btl_target_set (app, app.Attack_Target);
										btl_skill_use_dat_set (app, abc, app.Attack_Target, 0);
										btl_command_set (app, 1, (int)app.skillIdxSta, app.Attack_Target);
									}
									break;
								}
							}
						}
					}
					// Reached when no healing skill applies or the check vetoed it. koudou -1
					// sends control to the reroll after the switch.
					app.k_skl_idx = 0;
					app.skillIdxSta = 0;
					koudou = -1;
					break;
				case 1:
				case 3:
					// Action 1 passes the kzok_1 value with mode 6, and action 3 passes -1 with
					// mode 5.
					if (koudou == 1) {
						app.have_item_list_max = 0;
						use_skill_list_set (app, kzok_1, app.scr_hensu [(7931 + app.btl_active_party * 4 + app.btl_act_que_tbl [0])], 6);
					} else {
						app.have_item_list_max = 0;
						use_skill_list_set (app, -1, app.scr_hensu [(7931 + app.btl_active_party * 4 + app.btl_act_que_tbl [0])], 5);
					}
					if (app.have_item_list_max != 0) {
						job_up = 6;
						bool man = false;
						// Support mode is chosen outside combo when btl_chr_turn is 1 or after at
						// least six counted actions, with a 60 percent roll and no escape flag, or
						// always under tactic 4. It lists type 11 skills from sup_skill_tbl,
						// resets the counter and later targets the caster. Otherwise, skills of
						// types 0 to 8 are listed strongest first.
						if ((!app.bcombo_ply_flg && (app.brain_action_time [chr_idx] >= job_up || app.btl_chr_turn [chr_idx] == 1) && (!app.btl_esc_flg && srnd (app) % 100 < 60)) || app.scr_hensu [(1013 + job)] == 4) {
							have_skill_list_data_get_sub (app, koudou, 0, chr_idx);
							app.brain_action_time [chr_idx] = 0;
							man = true;
						} else {
							have_skill_list_data_get_sub (app, koudou, 1, chr_idx);
						}
						if (app.bh_item_list_max != 0) {
							app.k_skl_idx = app.skillIdxSta = -1;
							// tsnd is how many list entries may be tried: 4, or the whole list
							// under tactic 0 or 6, and never more than the list length.
							tsnd = sakusen_num_chg_get (app, 0, 2, chr_idx);
							for ( int aq = 0; aq < tsnd; aq++ ) {
								job_up = sakusen_num_chg_get (app, aq, 0, chr_idx);
								// Each entry passes with its mode 0 chance, and the entry at the
								// list's last index always passes when tsnd reaches it. Example:
								// chance 100 always passes, so the first usable entry in strength
								// order wins; chance 0 on the first turn skips entries whose
								// column 5 is not 10.
								if ((srnd (app) % 100) < job_up || aq == app.bh_item_list_max - 1) {
									app.k_skl_idx = (short)app.have_item_list [app.bh_item_list [aq]];
									app.skillIdxSta = (short)app.have_item_list [app.bh_item_list [aq]];
									if (app.Attack_Target != -1 && koudou_ply_chk (app, koudou, (int)app.Attack_Target, chr_idx) != 0 && skill_data_tbl [app.skillIdxSta][9] != KEY_DIR_8) {
										if (!app.bcombo_ply_flg) {
											if (man == false) {
												// For an ordinary skill, the target from setup is
												// kept, and selUse stores it relative to the first
												// enemy index.
												app.selUse = (short)(app.Attack_Target - app.btl_ply_max);
											} else {
												app.Attack_Target = tag_sv = (short)chr_idx;
												app.selUse = tag_sv;
											}
											btl_skill_use_dat_set (app, app.bh_item_list [aq], app.Attack_Target, 0);
											btl_command_set (app, 1, app.skillIdxSta, app.Attack_Target);
										}
										break;
									} else {
										// A vetoed entry clears the choice, so the walk continues
										// and the test after the loop sees -1.
										app.k_skl_idx = app.skillIdxSta = -1;
									}
								}
							}
							if (app.skillIdxSta != -1) {
								break;
							}
						} else if (app.scr_hensu [(1013 + job)] != 3 && app.scr_hensu [(1013 + job)] != 9) {
							// With nothing to list, tactics other than 3 and 9 make the reroll
							// pick a plain attack.
							atk_force = true;
						}
					} else if (app.scr_hensu [(1013 + job)] != 3 && app.scr_hensu [(1013 + job)] != 9) {
						atk_force = true;
					}
					app.k_skl_idx = 0;
					app.skillIdxSta = 0;
					koudou = -1;
					break;
				case 5:
					app.have_item_list_max = 0;
					// Builds the usable battle item list. itemIdx -1 marks that no item is chosen
					// yet.
					btl_item_list_set (app, 115, 1, KEY_DIR_13);
					app.itemIdx = -1;
					if (app.have_item_list_max != 0) {
						// Priority chain like the skill case, where each branch that finds an item
						// and target breaks out. The order is: an ally at or below KEY_DIR_16
						// percent HP, a status cure, SP at or below KEY_DIR_ANA_ALL percent, HP
						// below the tactic threshold, an ally at 0 HP with a ZEN_ABS_KAI or
						// THE_ABS_KAI item, then a support item.
						while (true) {
							skouka = hp_down_chr_get (app, KEY_DIR_16, -1);
							if (skouka != -1) {
								app.itemIdx = best_heel_item_get (app, skouka, 0);
								if (app.itemIdx != -1) {
									target = (short)skouka;
									app.Attack_Target = tag_sv = target;
									target = tag_sv;
									break;
								}
							}
							if (stat_abnormal_chr_get (app, 0) != -1) {        //アイテム消費
								break;
							}
							skouka = sp_down_chr_get (app, KEY_DIR_ANA_ALL, -1);
							if (skouka != -1) {
								app.itemIdx = best_heel_item_get (app, skouka, 1);
								if (app.itemIdx != -1) {
									target = (short)skouka;
									app.Attack_Target = tag_sv = target;
									target = tag_sv;
									break;
								}
							}
							skouka = hp_down_chr_get (app, sakusen_num_chg_get (app, 0, 1, chr_idx), -1);
							if (skouka != -1) {
								app.itemIdx = best_heel_item_get (app, skouka, 0);
								if (app.itemIdx != -1) {
									target = (short)skouka;
									app.Attack_Target = tag_sv = target;
									target = tag_sv;
									break;
								}
							}
							//PC全滅の可能性大と判断したので「全体回復」ツェンを先に使用させるように変更
							skouka = hp_down_chr_get (app, 0, -1);
							if (skouka != -1) {
								app.itemIdx = have_item_list_idx_get (app, (int)Game_info.ITEM_TYPE_ZEN_ABS_KAI, 1);
								if (app.itemIdx == -1) {                            //全体回復(ツェン)
									app.itemIdx = have_item_list_idx_get (app, (int)Game_info.ITEM_TYPE_THE_ABS_KAI, 1);
								}
								if (app.itemIdx != -1) {                            //全体回復(テ)
									target = (short)skouka;
									app.Attack_Target = tag_sv = target;
									target = tag_sv;
									break;
								}
							}
							// Support items need at least 2 counted non-attack, non-guard actions,
							// or 4 when btl_esc_flg is set.
							abc = 4;
							if(!app.btl_esc_flg) abc = 2;
							if (app.brain_action_time [chr_idx] >= abc) {
								app.itemIdx = support_item_tag_set (app);
								if (app.itemIdx != -1) {
									target = app.Attack_Target;
									tag_sv = target;
									break;
								}
							}
							if (app.itemIdx == -1)  //戦法ミスだった場合ループを終了
								break;
						}
						// The item is identified by have_item_list[itemIdx], and itemIdxKeep
						// stores that index. Unlike the skill cases, this branch does not check
						// bcombo_ply_flg.
						if (app.itemIdx != -1) {
								app.selUse = app.Attack_Target;
								btl_target_set (app, app.Attack_Target);
								btl_item_use_dat_set (app, app.have_item_list [app.itemIdx], 1, (int)app.Attack_Target, 0);
								btl_command_set (app, (int)Game_info.TYPE_ITEM, app.have_item_list [app.itemIdx], (int)app.Attack_Target);
								app.itemIdxKeep = app.itemIdx;
								break;
						}
					}
					koudou = -1;
					break;
				default:
					break;
				}
				// A kept action ends the search, and target mirrors the final Attack_Target.
				if (koudou != -1) {
					target = app.Attack_Target;
					break;
				}
				// Restores the target found at setup, because failed cases may have cleared or
				// changed Attack_Target.
				app.Attack_Target = target;
				if (!app.bcombo_ply_flg) {
					// Reroll: attack on 90 percent of rolls or when atk_force is set. Otherwise
					// guard on two further rolls under 5 and under 50, about 2.5 percent; failing
					// both, koudou stays -1 and the weighted roll runs again. When mode 4 for
					// action 6 returns 2, the mode 5 chance can still turn the result into guard.
					if ((srnd (app) % 100) < 90 || atk_force) {
						koudou = 0;
					} else if ((srnd (app) % 100) < 5 && (srnd (app) % 100) < 50) {
						koudou = 6;
					}
					if (sakusen_num_chg_get (app, 6, 4, chr_idx) == 2) {
						abc = sakusen_num_chg_get (app, 0, 5, chr_idx);
						if ((srnd (app) % 100) < abc) {
							koudou = 6;
						}
					}
				}
			}
		}
		
		// brain_action_time counts actions other than attack and guard. It gates support skills
		// and support items.
		if (!app.bcombo_ply_flg && koudou != 0 && koudou != 6) {
			app.brain_action_time [chr_idx]++;
		}
		
		// Under tactic 0 or 6, straying from the column-1 action arms auto_brain_hosei_chk, which
		// forces that action at the start of the next call.
		if (!app.bcombo_ply_flg) {
			if (app.scr_hensu [(1013 + job)] == 0 || app.scr_hensu [(1013 + job)] == 6) {
				if (koudou != app.job_brain_tbl [job, 1]) {
					app.auto_brain_hosei_chk [chr_idx]++;
				}
			}
		}
	}
	
	/// <summary>
	/// Estimates a skill's strength: base power in column 8 times the hit count, then adjusted by
	/// the effect codes in columns 9 and 10. HP and SP come from script variables outside battle
	/// and from battle arrays inside it. Mode 2 enables the two effects that apply column 14 as a
	/// bonus or a percentage; bh_item_list_sort passes mode 0.
	/// </summary>
	private int skl_pw_data_get (GameLib app, int skl_no, int chr_idx, int mode)
	{
		int atk_num = 1;
		int pw;
		int jno;
		int phpw1, phpwm1, pmpw1, pmpwm1;
		
		jno = app.scr_hensu [(269 + chr_idx)];
		if (!app.battle_flg) {
			// Outside battle, current HP is read with sint_get2, and maximum HP is the sum of
			// three such values.
			phpw1 = sint_get2 (app, app.scr_hensu, (394 + jno), (1115 + jno));
			phpwm1 = sint_get2 (app, app.scr_hensu, (402 + jno), (1123 + jno)) + sint_get2 (app, app.scr_hensu, (546 + jno), (1131 + jno)) + sint_get2 (app, app.scr_hensu, (722 + jno), (1139 + jno));
			pmpw1 = app.scr_hensu [(410 + jno)];
			pmpwm1 = app.scr_hensu [(418 + jno)];
		} else {
			phpw1 = app.btl_chr_hp_write [chr_idx];
			phpwm1 = app.btl_chr_hp_max [chr_idx];
			pmpw1 = app.btl_chr_sp_write [chr_idx];
			pmpwm1 = app.btl_chr_sp_max [chr_idx];
		}
		
		
		
		// The hit count is computed only for these type and target codes; otherwise one hit is
		// assumed.
		if (skill_data_tbl [skl_no][3] == 2 || skill_data_tbl [skl_no][4] == KEY_DIR_SC_DN || skill_data_tbl [skl_no][4] == 11 || skill_data_tbl [skl_no][4] == 8 || skill_data_tbl [skl_no][4] == 6 || skill_data_tbl [skl_no][3] == 1)
			atk_num = skl_atk_num_get (app, skl_no, phpw1, pmpw1, mode, chr_idx);
		
		pw = 0;
		pw = (int)skill_data_tbl [skl_no][8] * atk_num;         //攻撃力 * 攻撃回数
		
		if (skill_data_tbl [skl_no][9] == 112) {
			if (mode == 2)
				pw += skill_data_tbl [skl_no][14];
		} else if (skill_data_tbl [skl_no][9] == 143) {
			if (mode == 2)
				pw = pw * skill_data_tbl [skl_no][14] / 100;
		} else {
			// The ratios are computed in long so that pw times HP or SP cannot overflow int before
			// the division.
			if (skill_data_tbl [skl_no][9] == KEY_DIR_26)
				pw = (int)((long)pw * phpw1 / phpwm1);
			else if (skill_data_tbl [skl_no][9] == 132)
				pw = (int)((long)pw * pmpw1 / pmpwm1);
			else if (skill_data_tbl [skl_no][9] == 169)
				pw = skill_data_tbl [skl_no][14];
			else if (skill_data_tbl [skl_no][9] == 233) {
				// Example: pw 100 at 300 of 1000 HP gives 100 * 700 / 1000 = 70, so power grows as
				// HP drops.
				pw = (int)((long)pw * (phpwm1 - phpw1) / phpwm1);
			} else if (skill_data_tbl [skl_no][9] == 247) {
				// Doubles power when current HP is even.
				if (phpw1 % 2 == 0)
					pw *= 2;
			} else if (skill_data_tbl [skl_no][9] == 121 && chr_idx < app.btl_ply_max) {
				// For party members, adds scr_hensu[738 + job] times column 12, capped at column
				// 14 times 100.
				pw += app.scr_hensu [(738 + app.scr_hensu [(269 + chr_idx)])] * skill_data_tbl [skl_no][12];
				if (pw > skill_data_tbl [skl_no][14] * 100)
					pw = skill_data_tbl [skl_no][14] * 100;
			}
		}
		
		// Column 10 code 122 at full HP and full SP replaces every earlier result with the flat
		// column 14 value.
		if (skill_data_tbl [skl_no][10] == 122 && phpw1 == phpwm1 && pmpw1 == pmpwm1) {
			pw = skill_data_tbl [skl_no][14];
		}
		return pw;
	}

	/// <summary>
	/// Sorts bh_item_list in place by descending power. Each outer pass swaps later, stronger
	/// entries into position aq and raises jbn, so position aq ends with the strongest remaining
	/// entry. Example: powers 30, 50, 40 become 50, 30, 40 after the first pass and 50, 40, 30
	/// after the second.
	/// </summary>
	private void bh_item_list_sort (GameLib app, int chr_idx)
	{
		for ( int aq = 0; aq < app.bh_item_list_max - 1; aq++ ) {
			int aw, ar;
			int kekka;
			int jbn = skl_pw_data_get (app, app.have_item_list [app.bh_item_list [aq]], chr_idx, 0);
			for (aw = aq + 1; aw < app.bh_item_list_max; aw++) {
				kekka = skl_pw_data_get (app, app.have_item_list [app.bh_item_list [aw]], chr_idx, 0);
				if (jbn < kekka) {
					ar = app.bh_item_list [aq];
					app.bh_item_list [aq] = app.bh_item_list [aw];
					app.bh_item_list [aw] = (short)ar;
					jbn = kekka;
				}
			}
		}
	}

	/// <summary>
	/// Mode 0 lists only type 11 support skills. Mode 1 lists types 0 to 8 and sorts them strongest
	/// first. Other modes leave bh_item_list unchanged.
	/// </summary>
	private void have_skill_list_data_get_sub (GameLib app, int koudou, int mode, int chr_idx)
	{
		if (mode == 0) {
			have_skill_list_data_get (app, 11, 11);
		} else if (mode == 1) {
			have_skill_list_data_get (app, 0, 8);
			bh_item_list_sort (app, chr_idx);
		}
	}

	/// <summary>
	/// Fills bh_item_list with indexes into have_item_list, not skill numbers, for skills whose
	/// type column lies in the inclusive range. The walk runs backwards, so an unsorted list comes
	/// out in reverse order. Type 11 skills are kept only if their number appears in sup_skill_tbl.
	/// </summary>
	private void have_skill_list_data_get (GameLib app, int type_min, int type_max)
	{
		app.bh_item_list_max = 0;
		for ( int aq = app.have_item_list_max - 1; aq >= 0; aq-- ) {
			if (skill_data_tbl [app.have_item_list [aq]][3] >= type_min && skill_data_tbl [app.have_item_list [aq]][3] <= type_max) {
				if (skill_data_tbl [app.have_item_list [aq]][3] != 11)
					app.bh_item_list [app.bh_item_list_max++] = (short)aq;
				else {
					for ( int aw = 0; aw < this.sup_skill_tbl.Length; aw++ ) {
						if (this.sup_skill_tbl [aw] == app.have_item_list [aq]) {
							app.bh_item_list [app.bh_item_list_max++] = (short)aq;
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Column 1 of the skill row, which best_heel_skill_get compares against the caster's current
	/// SP.
	/// </summary>
	private int btl_skl_sp_get (GameLib app, int skl_no)
	{
		return skill_data_tbl [skl_no][1];
	}

	/// <summary>
	/// Returns 1 to allow the planned action and 0 to veto it. koudou -1 is always vetoed, and
	/// actions other than 1, 2 and 3 always pass. For skills it reads k_skl_idx and skillIdxSta, so
	/// both must be set first. It then checks usability for the acting character at the head of
	/// btl_act_que_tbl, targeting, column 4 codes, effects 58 and 57 against living_chr_get, and
	/// jidou_non_use_skill_kouka_list in columns 9 and 10.
	/// </summary>
	private int koudou_ply_chk (GameLib app, int koudou, int tag, int chr_idx)
	{
		int ret = 1;
		if (koudou == -1)
			return (0);
		
		if (koudou == 1 || koudou == 2 || koudou == 3) {
			if (skill_use_chk (app, app.scr_hensu [(269 + app.btl_act_que_tbl [0])], (int)app.k_skl_idx, app.btl_chr_hp_write [(int)app.btl_act_que_tbl [0]], app.btl_chr_sp_write [(int)app.btl_act_que_tbl [0]], 1) != 0)
				ret = 0;
			
			if (skill_kouka_tag_chk (app, (int)app.skillIdxSta, tag, chr_idx) != 0)
				ret = 0;
			if (skill_data_tbl [app.skillIdxSta][4] == 14 || skill_data_tbl [app.skillIdxSta][4] == KEY_DIR_1)
				ret = 0;
			
			if (skill_data_tbl [app.skillIdxSta][9] == 58) {
				if (chr_forward_get (app, 1) == 0 || living_chr_get (app, 0) == 1) {
					ret = 0;
				}
			} else if (skill_data_tbl [app.skillIdxSta][9] == 57) {
				if (living_chr_get (app, 0) == 1)
					ret = 0;
			}
			
			
			for ( int aq = 0; aq < this.jidou_non_use_skill_kouka_list.Length; aq++ ) {
				if ((skill_data_tbl [app.skillIdxSta][9] == this.jidou_non_use_skill_kouka_list [aq]) || (skill_data_tbl [app.skillIdxSta][10] == this.jidou_non_use_skill_kouka_list [aq])) {
					ret = 0;
					break;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Counts party members with the same btl_chr_pos value as idx whose HP is at or below percent
	/// of their maximum; idx itself counts too. Members at 0 HP count only when percent is 0.
	/// </summary>
	private int hp_down_chr_tate_get (GameLib app, int percent, int idx)
	{
		int target;
		int can_target = 0;
		for ( target = 0; target < app.btl_ply_max; target++ ) {
			if (app.btl_chr_pos [idx] == app.btl_chr_pos [target]) {
				int wk_hp = app.btl_chr_hp_max [target] * percent / 100;
				if (wk_hp >= app.btl_chr_hp_write [target]) {
					if (app.btl_chr_hp_write [target] != 0 || percent == 0)
						can_target++;
				}
			}
		}
		return (can_target);
	}

	/// <summary>
	/// Tests party HP against percent of each maximum. dat 0 returns how many members qualify. dat
	/// -1 returns the qualifying member with the lowest HP percentage, or -1. Any other dat tests
	/// only member dat - 1. Members at 0 HP are skipped unless percent is 0. Example: percent 50
	/// with max 400 gives a threshold of 200, so HP 150 qualifies at 37 percent.
	/// </summary>
	private int hp_down_chr_get (GameLib app, int percent, int dat)
	{
		int wk_hp;
		int abc = 100;
		int hpp = 0;
		int target;
		int can_target = -1;
		if (dat == 0) {
			can_target = 0;
			for ( target = 0; target < app.btl_ply_max; target++ ) {
				wk_hp = app.btl_chr_hp_max [target] * percent / 100;
				if (wk_hp >= app.btl_chr_hp_write [target]) {
					if (app.btl_chr_hp_write [target] != 0 || percent == 0)
						can_target++;
				}
			}
		} else if (dat == -1) {
			for ( target = 0; target < app.btl_ply_max; target++ ) {
				wk_hp = app.btl_chr_hp_max [target] * percent / 100;
				// hpp is an integer percent. The strict comparison against abc, which starts at
				// 100, means a member at full HP is never picked and earlier members win ties.
				hpp = app.btl_chr_hp_write [target] * 100 / app.btl_chr_hp_max [target];
				
				if (wk_hp >= app.btl_chr_hp_write [target] && hpp < abc) {
					if (app.btl_chr_hp_write [target] != 0 || percent == 0) {
						can_target = target;
						abc = hpp;
					}
				}
			}
		} else {
			wk_hp = app.btl_chr_hp_max [(dat - 1)] * percent / 100;
			if (wk_hp >= app.btl_chr_hp_write [(dat - 1)]) {
				if (app.btl_chr_hp_write [(dat - 1)] != 0 || percent == 0)
					can_target = (dat - 1);
			}
		}
		return can_target;
	}

	/// <summary>
	/// SP counterpart of hp_down_chr_get with the same dat modes, but members at 0 SP are not
	/// excluded.
	/// </summary>
	private int sp_down_chr_get (GameLib app, int percent, int dat)
	{
		int wk_hp;
		int abc = 100;
		int hpp = 0;
		int target;
        int can_target = -1;
		if (dat == 0) {
			can_target = 0;
			for ( target = 0; target < app.btl_ply_max; target++ ) {
				wk_hp = app.btl_chr_sp_max [target] * percent / 100;
				if (wk_hp >= app.btl_chr_sp_write [target]) {
                    can_target++;
                }
			}
		} else if (dat == -1) {
			for ( target = 0; target < app.btl_ply_max; target++ ) {
				wk_hp = app.btl_chr_sp_max [target] * percent / 100;
				hpp = app.btl_chr_sp_write [target] * 100 / app.btl_chr_sp_max [target];
				
				if (wk_hp >= app.btl_chr_sp_write [target] && hpp < abc) {
					can_target = target;
					abc = hpp;
				}
			}
		} else {
			wk_hp = app.btl_chr_sp_max [(dat - 1)] * percent / 100;
			if (wk_hp >= app.btl_chr_sp_write [(dat - 1)]) {
				can_target = (dat - 1);
			}
		}
		return can_target;
	}

	/// <summary>
	/// Walks ijyou_tbl in order and stops at the first status for which a cure is owned
	/// (heel_item_tbl items in mode 0, heel_skill_tbl skills in mode 1) and some party member has
	/// that status. On success it returns 1 with Attack_Target and itemIdx set. Otherwise it
	/// returns -1 and leaves Attack_Target at -1, overwriting the caller's value.
	/// </summary>
	private int stat_abnormal_chr_get (GameLib app, int mode)
	{
		int can_use = -1;
        int ijn = this.ijyou_tbl.Length;
		int pl_num;
		int item_idx = -1;
		int idn;
		app.Attack_Target = -1;
		if (app.Attack_Target == -1) {
			for ( idn = 0; idn < ijn; idn++ ) {
				if (mode == 0) {
					item_idx = have_item_list_idx_get (app, this.heel_item_tbl [(int)idn], 1);
					if (item_idx != -1) {
						for ( pl_num = 0; pl_num < app.btl_ply_max; pl_num++ ) {
							if ((app.btl_chr_stat [pl_num] & this.ijyou_tbl [(int)idn]) != 0) {
								app.Attack_Target = (short)pl_num;
								break;
							}
						}
					}
				} else {
					item_idx = have_item_list_idx_get (app, this.heel_skill_tbl [(int)idn], 0);
					if (item_idx != -1) {
						for ( pl_num = 0; pl_num < app.btl_ply_max; pl_num++ ) {
							if ((app.btl_chr_stat [pl_num] & this.ijyou_tbl [(int)idn]) != 0) {
								app.Attack_Target = (short)pl_num;
								break;
							}
						}
					}
				}
				if (app.Attack_Target != -1) {
					can_use = 1;
					app.itemIdx = item_idx;
					// For statuses other than bit 13, a general cure is looked up: ALLCURE in mode
					// 0; in mode 1, ALLSKILL, then NEWLIFE, then REVIVE, and ESCAPE only when the
					// target is the acting character. The general cure replaces the specific one
					// only if the target also has a status listed later in ijyou_tbl.
					if (this.ijyou_tbl [(int)idn] != (1 << 13)) {
						//EｘキュアかEｘケアルスキルアイテムがあるかどうかを判定
						if (mode == 0) {
							item_idx = have_item_list_idx_get (app, (int)Game_info.ITEM_TYPE_ALLCURE, 1);
						} else {
							item_idx = have_item_list_idx_get (app, (int)Game_info.ITEM_TYPE_ALLSKILL, 0);
							if (item_idx == -1) {
							    item_idx = have_item_list_idx_get(app, (int)Game_info.ITEM_TYPE_NEWLIFE, 0);
							    if (item_idx == -1)
							    {
							        item_idx = have_item_list_idx_get(app, (int)Game_info.ITEM_TYPE_REVIVE, 0);
							        if (item_idx == -1 && app.Attack_Target == app.btl_act_que_tbl[0])
							        {
							            item_idx = have_item_list_idx_get(app, (int)Game_info.ITEM_TYPE_ESCAPE, 0);
							        }
							    }
							}
						}
						if (item_idx != -1) {
							for ( pl_num = idn + 1; pl_num < ijn; pl_num++ ) {
								if ((app.btl_chr_stat [(int)app.Attack_Target] & this.ijyou_tbl [(int)pl_num]) != 0) {
									app.itemIdx = item_idx;
									break;
								}
							}
						}
					}
					break;
				}
			}
		}
		return (can_use);
	}

	/// <summary>
	/// Returns numbers that depend on the tactic in scr_hensu[1013 + job]. Mode 0 gives a selection
	/// chance for bh_item_list[dat]. Modes 1 and 3 give an HP threshold percent. Mode 2 gives how
	/// many list entries to try. Mode 4 gives a weight multiplier for action dat. Mode 5 gives a
	/// guard chance. Other modes return 0.
	/// </summary>
	private int sakusen_num_chg_get (GameLib app, int dat, int mode, int chr_idx)
	{
		int ret = 0;
		if (mode == 0) {
			ret = 100;
			// Skills whose column 5 is 10 keep chance 100. Others get 0 when btl_chr_turn is 1
			// outside combo, and otherwise KEY_DIR_ANA_ALL unless the tactic is 0 or 6.
			if (skill_data_tbl [app.have_item_list [app.bh_item_list [dat]]][5] != 10) {
				if (!app.bcombo_ply_flg && app.btl_chr_turn [chr_idx] == 1)
					ret = 0;
				else if (app.scr_hensu [(1013 + app.scr_hensu [(269 + chr_idx)])] != 0 && app.scr_hensu [(1013 + app.scr_hensu [(269 + chr_idx)])] != 6)
					ret = KEY_DIR_ANA_ALL;
			}
		} else if (mode == 1) {
			ret = KEY_DIR_26;
			if (app.scr_hensu [(1013 + app.scr_hensu [(269 + chr_idx)])] == 3 || app.scr_hensu [(1013 + app.scr_hensu [(269 + chr_idx)])] == 6)
				ret = 60;
		} else if (mode == 2) {
			ret = 4;
			if (app.scr_hensu [(1013 + app.scr_hensu [(269 + chr_idx)])] == 0 || app.scr_hensu [(1013 + app.scr_hensu [(269 + chr_idx)])] == 6)
				ret = app.bh_item_list_max;
			if (ret > app.bh_item_list_max)
				ret = app.bh_item_list_max;
		} else if (mode == 3) {
			ret = KEY_DIR_26;
			if (app.scr_hensu [(1013 + app.scr_hensu [(269 + chr_idx)])] == 3 || app.scr_hensu [(1013 + app.scr_hensu [(269 + chr_idx)])] == 6)
				ret = 60;
		} else if (mode == 4) {
			ret = 1;
			// Under tactics other than 0 and 6, the guard weight becomes 2 when the acting
			// character is at or below KEY_DIR_6 percent HP. Actions 2 and 5 weigh ten times as
			// much when any member is at or below that level.
			if (dat == 2 || dat == 5 || dat == 6) {
				if (app.scr_hensu [(1013 + app.scr_hensu [(269 + chr_idx)])] != 0 && app.scr_hensu [(1013 + app.scr_hensu [(269 + chr_idx)])] != 6) {
					if (dat == 6) {
						if (hp_down_chr_get (app, KEY_DIR_6, (int)app.btl_act_que_tbl [0] + 1) != -1)
							ret = 2;
					} else if (hp_down_chr_get (app, KEY_DIR_6, 0) > 0)
						ret = 10;
				}
			}
		} else if (mode == 5) {
			ret = KEY_DIR_6;
			if (app.scr_hensu [(1013 + app.scr_hensu [(269 + chr_idx)])] == 3 || app.scr_hensu [(1013 + app.scr_hensu [(269 + chr_idx)])] == 6)
				ret = KEY_DIR_26;
		}
		return (ret);
	}

	/// <summary>
	/// Picks an owned healing item for chr_idx: mode 0 walks hp_heel_item_tbl against missing HP,
	/// and mode 1 walks sp_heel_item_tbl against missing SP. It stops at the first owned item that
	/// covers the gap. Types from ITEM_TYPE_MP10 upward also need the target's other stat at or
	/// below KEY_DIR_ANA_ALL percent. Example: with 300 missing and owned items covering 100 and
	/// then 250, neither covers the gap, so the 250 item is returned if it is the last owned entry.
	/// </summary>
	private int best_heel_item_get (GameLib app, int chr_idx, int mode)
	{
		int itep;
		int item_idx = -1;
		int save_idx2 = -1;
		int max;
		if (mode == 0) {
			max = this.hp_heel_item_tbl.Length;
			int hosei;
			hosei = app.btl_chr_hp_max [chr_idx] - app.btl_chr_hp [chr_idx];
			for ( itep = 0; itep < max; itep++ ) {
				item_idx = have_item_list_idx_get (app, this.hp_heel_item_tbl [(int)itep], 1);
				if (item_idx != -1) {
					save_idx2 = item_idx;
					if ((hosei <= this.item_effect_no_tbl [(int)this.hp_heel_item_tbl [(int)itep]][3]) && (this.hp_heel_item_tbl [(int)itep] < (int)Game_info.ITEM_TYPE_MP10 || sp_down_chr_get (app, KEY_DIR_ANA_ALL, chr_idx + 1) != -1))
						break;
				}
			}
		} else {
			max = this.sp_heel_item_tbl.Length;
			int hosei;
			hosei = app.btl_chr_sp_max [chr_idx] - app.btl_chr_sp_write [chr_idx];
			for ( itep = 0; itep < max; itep++ ) {
				item_idx = have_item_list_idx_get (app, this.sp_heel_item_tbl [(int)itep], 1);
				if (item_idx != -1) {
					save_idx2 = item_idx;
					if (this.sp_heel_item_tbl [(int)itep] < (int)Game_info.ITEM_TYPE_MP10) {
						if ((hosei <= this.item_effect_no_tbl [(int)this.sp_heel_item_tbl [(int)itep]][3]))
							break;
					} else if ((hosei <= this.item_heal_hmp_add_tbl [1][this.sp_heel_item_tbl [(int)itep] - (int)Game_info.ITEM_TYPE_MP10]) && hp_down_chr_get (app, KEY_DIR_ANA_ALL, chr_idx + 1) != -1)
						break;
				}
			}
		}
		// After a full walk, item_idx holds the last lookup. If that entry is not owned, the last
		// owned entry seen is used instead.
		if (item_idx == -1 && save_idx2 != -1)
			item_idx = save_idx2;
		return (item_idx);
	}

	/// <summary>
	/// Skill counterpart of best_heel_item_get, where chr_idx is the patient and chr_idx2 the
	/// caster. It walks hp_heel_item_tbl_num, or zen_hp_heel_item_tbl in mode 1. Outside combo, it
	/// drops entries whose column-1 cost exceeds the caster's current SP. It stops at the first
	/// entry whose heel_hp_damage_get amount, based on the caster's mnd plus mnd2, covers the
	/// patient's missing HP. Otherwise it falls back to the last affordable owned entry.
	/// </summary>
	private int best_heel_skill_get (GameLib app, int chr_idx, int mode, int chr_idx2)
	{
		int itep;
		int item_idx = -1;
		int save_idx = -1;
		int damage;
		int max;
		int item_type = 0;
		
		max = this.hp_heel_item_tbl_num.Length;
		if (mode == 1)
			max = this.zen_hp_heel_item_tbl.Length;
		int hosei;
		hosei = app.btl_chr_hp_max [chr_idx] - app.btl_chr_hp [chr_idx];
		for ( itep = 0; itep < max; itep++ ) {
			if (mode == 1) {
				item_idx = have_item_list_idx_get (app, this.zen_hp_heel_item_tbl [(int)itep], 1);
				item_type = this.zen_hp_heel_item_tbl [(int)itep];
			} else {
				item_idx = have_item_list_idx_get (app, this.hp_heel_item_tbl_num [(int)itep], 1);
				item_type = this.hp_heel_item_tbl_num [(int)itep];
			}
			if (item_idx != -1 && app.btl_chr_sp_write [chr_idx2] < btl_skl_sp_get (app, (int)app.have_item_list [(int)item_idx]) && !app.bcombo_ply_flg) {
				item_idx = -1;
			}
			if (item_idx != -1) {
				save_idx = item_idx;
				damage = heel_hp_damage_get (app, app.btl_chr_mnd [chr_idx2] + app.btl_chr_mnd2 [chr_idx2], item_type , chr_idx2);
				if (hosei <= damage)
					break;
			}
		}
		if (item_idx == -1 && save_idx != -1)
			item_idx = save_idx;
		return (item_idx);
	}
}
