/*
 * Draws each frame's queued battle number popups and, once per entry, applies the HP or SP change
 * that entry carries. It also keeps combo counts, damage totals and record flags up to date, and
 * counts each entry's display timer down until the entry goes idle. Each popup lives in a row of
 * app.req_dam_tbl, with its signed amount in app.req_dam_tbl_num at the same index. Two smaller
 * helpers follow: one starts a box-opening gimmick on one enemy slot, and one turns equipment
 * effects into a range bonus.
 */
using UnityEngine;

public partial class gameSystem {
	//============================================================
	private void dam_draw( GameLib app ){
		//追加ダメージ処理はダメージフラグ処理内に入れること
		
		int dam_ketua, i, j, pos_x, pos_y, dam_keta=0, m_pos_x=0, m_pos_y=0;

		//ダメージ数値表示チェック初期化
		app.draw_dam_num_chk = false;
		
		// Each row is read as follows. Column 0 is the target index, or -1 when the row is empty.
		// Column 2 is the kind code, column 3 counts down the display frames (-1 means idle), and
		// column 4 counts down the frames to wait before display. Column 5 picks a pair in
		// multi_dam_pos, and column 7 counts the frames shown so far.
		for( i=0; i<app.dam_req_idx_max; i++ ){
			//ダメージ
			if( app.req_dam_tbl[ i ][ 0 ] != -1 && app.req_dam_tbl[ i ][ 3 ] != -1 ){
				// This flag is set for every active row, including rows whose target is already
				// down and rows still in their wait delay.
				app.draw_dam_num_chk = true;

				//生存している対象
				if( app.btl_chr_hp[app.req_dam_tbl[ i ][ 0 ]] > 0 ){
					// A row only draws or applies anything once its wait counter in column 4 has
					// reached 0.
					if( app.req_dam_tbl[ i ][ 4 ] == 0 ){
						//表示待ち終了後の初回表示
						if( app.req_dam_tbl[ i ][ 2 ] == 9 ){
							// For kind 9, the row ORs SYS_KEY_BUTTON_OFF into other_flg and
							// empties itself without drawing. Column 3 is still decremented
							// further down, but with column 0 at -1 the row fails the activity
							// test from the next frame on.
							app.other_flg |= SYS_KEY_BUTTON_OFF;
							app.req_dam_tbl[ i ][ 0 ] = -1;
							app.req_dam_tbl_num[ i ] = 0;
							app.req_dam_tbl[ i ][ 2 ] = 0;
						}else{
							// Screen x comes from the target's center x, shifted by the battle
							// scroll offset and then by screen_ofx. Screen y is the bottom y minus
							// half the scaled height; for example, height 100 at scale 1.2 gives
							// 120>>1 = 60 pixels up.
							pos_x = pos_x_get( app, app.req_dam_tbl[ i ][ 0 ], (int)app.btl_chr_cen_x[app.req_dam_tbl[ i ][ 0 ]] )+shared_data.btl_scr_ofs_x-(int)screen_ofx;
							pos_y = pos_y_get( app, app.req_dam_tbl[ i ][ 0 ], (int)app.btl_chr_down_y[app.req_dam_tbl[ i ][ 0 ]] )-((int)(app.btl_chr_height[app.req_dam_tbl[ i ][ 0 ]]*app.btl_chr_scale[app.req_dam_tbl[ i ][ 0 ],1])>>1);
							
							dam_ketua = app.req_dam_tbl_num[ i ];
							if( dam_ketua < 0 ){
								dam_ketua *= -1;
							}
							
							// This HP value is captured before anything changes. The survival rule
							// checked later uses it to tell a hit taken at 2 or more HP from one
							// taken at exactly 1.
							int btl_chr_hp_write = (int)app.btl_chr_hp_write[app.req_dam_tbl[ i ][ 0 ]];
							// The sign of the amount picks the branch: negative is damage,
							// positive is recovery, and zero is a miss or a status popup.
							if( app.req_dam_tbl_num[ i ] < 0 ){
							
								//対象が味方である場合
								if( app.req_dam_tbl[ i ][ 2 ] != KEY_DIR_11 && app.req_dam_tbl[ i ][ 0 ] >= app.btl_ply_max ){
									// Rows indexed at or above btl_ply_max map to
									// dam_bar_write_flg after subtracting btl_ply_max, so the
									// slots run from 0.
									app.dam_bar_write_flg[ app.req_dam_tbl[ i ][ 0 ]-app.btl_ply_max ] = true;
									Update_Counter( app, 1103, dam_ketua );
									if( app.btl_damage_max < dam_ketua ){
										app.btl_damage_max = (int)dam_ketua;
									}
								}
								
								// The digit count drives both the horizontal spread and the choice
								// between static and animated drawing.
								dam_keta = kazu_keta_get( app, dam_ketua );
								
								// The x offset scales with the digit count through integer
								// division. For example, a table value of 8 with 3 digits gives
								// 8/4*3 = 6.
								m_pos_x = multi_dam_pos[app.req_dam_tbl[ i ][ 5 ]*2]/4*dam_keta;
								m_pos_y = multi_dam_pos[app.req_dam_tbl[ i ][ 5 ]*2+1];
								
								int add_num = 0;
								if( app.req_dam_tbl[ i ][ 2 ] == 6 ){
									add_num = 1;
								}
								
								//ダメージ
								if( app.req_dam_tbl[ i ][ 2 ] != KEY_DIR_11 && app.req_dam_tbl[ i ][ 2 ] != KEY_DIR_15 && app.req_dam_tbl[ i ][ 2 ] != KEY_DIR_14  ){
									// Numbers under 4 digits are drawn statically, and so is every
									// number in either auto mode. Longer numbers get the per-digit
									// animation, which is keyed by row index i.
									if( dam_keta < 4 || app.btl_auto_flg || app.btl_auto_flg_chg_chk_flg ){
										// Column 3 is capped at 14 so that the index 14-column3
										// into dam_move never goes negative. For example, a column
										// value of 20 becomes 14 and reads dam_move[0].
										if( 14 < app.req_dam_tbl[ i ][ 3 ] ){
											app.req_dam_tbl[ i ][ 3 ] = 14;
											app.req_dam_tbl[ i ][ 6 ] = (sbyte)app.req_dam_tbl[ i ][ 3 ];
										}
										draw_btl_kazu_img( app, dam_ketua, 1, pos_x+m_pos_x, pos_y-KEY_DIR_6-dam_move[14-app.req_dam_tbl[ i ][ 3 ]]+m_pos_y, add_num, 0, 0 );
									}else{
										btl_kazu_ani_draw( app, i, pos_x+m_pos_x, pos_y+5+m_pos_y, dam_keta, add_num, 0 );
									}
								}
								// In auto mode, a row reaching 2 is set to 0. The decrement below
								// then takes it to -1 in this same frame, ending the display
								// early.
								if( app.btl_auto_flg == true && app.req_dam_tbl[ i ][ 3 ] == 2 ){
									app.req_dam_tbl[ i ][ 3 ] = 0;
								}
								
								//追加ダメージ以外であれば以下の処理を行う
								if( app.req_dam_tbl[ i ][ 7 ] == 0 ){
									//スペシャルＢＲ回数の更新
									if( app.req_dam_tbl[ i ][ 0 ] < app.btl_ply_max ){
									
										//追加ダメージではない
										//ダメージ獲得
										if( app.req_dam_tbl[ i ][ 2 ] != KEY_DIR_11 && app.req_dam_tbl[ i ][ 2 ] != KEY_DIR_15 && app.req_dam_tbl[ i ][ 2 ] != KEY_DIR_14 ){
											Update_Counter( app, 1010, dam_ketua );
										}
										
										//お祈りと回復以外のときには対象者にアニメフラグを付ける　
										if( app.req_dam_tbl[ i ][ 2 ] != KEY_DIR_10 && app.req_dam_tbl[ i ][ 2 ] != 7 ){
											// The animation requests go to the object number
											// stored at scr_hensu[269+target].
											btl_animation_req( app.scr_hensu[269+app.req_dam_tbl[ i ][ 0 ]], 2, 0, 0 );
											btl_animation_req2( app, app.scr_hensu[269+app.req_dam_tbl[ i ][ 0 ]], cobj_ani_type[0+app.scr_hensu[269+app.req_dam_tbl[ i ][ 0 ]]], 0, 0, 15 );
									
											// Two transform requests are queued. The first moves
											// the target to 0.2 left of its base x, and the second
											// brings it back to the base x. Both include the
											// btl_chr_pos*-0.64 offset, and they carry different
											// mode arguments (1,0 and 3,5).
											btl_chr_trans_req_set( app, app.req_dam_tbl[ i ][ 0 ], new Vector3( app.btl_chr_pos_dat[ app.req_dam_tbl[ i ][ 0 ], 0]-0.2f+app.btl_chr_pos[app.req_dam_tbl[ i ][ 0 ]]*-0.64f, app.btl_chr_pos_dat[ app.req_dam_tbl[ i ][ 0 ], 1], app.btl_chr_pos_dat[ app.req_dam_tbl[ i ][ 0 ], 2]), btl_cam_dat[ 11, 6], 1, 0 );
											btl_chr_trans_req_set( app, app.req_dam_tbl[ i ][ 0 ], new Vector3( app.btl_chr_pos_dat[ app.req_dam_tbl[ i ][ 0 ], 0]+app.btl_chr_pos[app.req_dam_tbl[ i ][ 0 ]]*-0.64f, app.btl_chr_pos_dat[ app.req_dam_tbl[ i ][ 0 ], 1], app.btl_chr_pos_dat[ app.req_dam_tbl[ i ][ 0 ], 2]), btl_cam_dat[ 11, 6], 3, 5 );
										}
									}else{
									}
									
									// The combo count goes up for every kind except KEY_DIR_10, 7,
									// 8 and KEY_DIR_6, and it is capped at 999.
									if( app.req_dam_tbl[ i ][ 2 ] != KEY_DIR_10 && app.req_dam_tbl[ i ][ 2 ] != 7 && app.req_dam_tbl[ i ][ 2 ] != 8 && app.req_dam_tbl[ i ][ 2 ] != KEY_DIR_6 ){
										app.skl_combo_draw_num_sub++;
										if( 999 < app.skl_combo_draw_num_sub ){
											app.skl_combo_draw_num_sub = 999;
										}
										
										app.skl_combo_num_flg = true;
										app.dam_draw_num++;
										
										// The highest combo is recorded only when the first entry
										// in the action queue is below btl_ply_max.
										if( app.btl_act_que_tbl[0] < app.btl_ply_max && app.skl_combo_draw_num_max < app.skl_combo_draw_num_sub ){
											app.skl_combo_draw_num_max = app.skl_combo_draw_num_sub;
											Update_Counter( app, 1012, app.skl_combo_draw_num_max );
										}
										
									}
									// Damage kinds outside this list change HP, while kinds 1,
									// KEY_DIR_6 and KEY_DIR_15 change SP instead. Kinds
									// KEY_DIR_13, 10 and KEY_DIR_14 change neither.
									if( app.req_dam_tbl[ i ][ 2 ] != 1 && app.req_dam_tbl[ i ][ 2 ] != KEY_DIR_13 && app.req_dam_tbl[ i ][ 2 ] != KEY_DIR_6 && app.req_dam_tbl[ i ][ 2 ] != 10 && app.req_dam_tbl[ i ][ 2 ] != KEY_DIR_14 && app.req_dam_tbl[ i ][ 2 ] != KEY_DIR_15 ){
										//HP更新

										if( app.btl_chr_hp_write[app.req_dam_tbl[ i ][ 0 ]] > 0 ){
											// HP is only reduced while it is still above 0, so a
											// target that is already down is not pushed further
											// negative here.
											app.btl_chr_hp_write[app.req_dam_tbl[ i ][ 0 ]] += app.req_dam_tbl_num[ i ];
											
											if( app.btl_chr_hp_write[app.req_dam_tbl[ i ][ 0 ]] <= 0 ){
												// At 0 or below, HP is held at 1 in any of these
												// cases. The kind is 8. non_death_chk reports
												// nonzero. The index is below btl_ply_max, had more
												// than 1 HP before the hit, and has skill 220. Or
												// kyousei_end_emy_chk returns something other than
												// -1. Failing all of those, if the target is the
												// current actor during a combo, the combo index
												// jumps to its maximum.
												if( app.req_dam_tbl[ i ][ 2 ] == 8 || non_death_chk( app, app.req_dam_tbl[ i ][ 0 ] ) != 0 ){
													app.btl_chr_hp_write[app.req_dam_tbl[ i ][ 0 ]] = 1;
												}else if( 1 < btl_chr_hp_write && app.req_dam_tbl[ i ][ 0 ] < app.btl_ply_max && skill_syuutoku_chk( app, app.scr_hensu[7931+app.btl_active_party*4+app.req_dam_tbl[ i ][ 0 ]], 220 ) != 0 ){
													app.btl_chr_hp_write[app.req_dam_tbl[ i ][ 0 ]] = 1;
												}else if( kyousei_end_emy_chk( app, app.req_dam_tbl[ i ][ 0 ] ) != -1 ){
													app.btl_chr_hp_write[app.req_dam_tbl[ i ][ 0 ]] = 1;

												}else if( app.req_dam_tbl[ i ][ 0 ] == app.btl_act_que_tbl[0] && app.bcombo_ply_flg == true ){
													app.bcombo_num_idx = app.bcombo_num_max;//超連鎖を強制終了
												}
											}
										}
										
										//プレイヤーの場合、強制終了していたらトータルダメージに代入してHPを全回復
										if( app.req_dam_tbl[ i ][ 0 ] >= app.btl_ply_max && app.scr_hensu[317] == 999 ){
											app.btl_total_dam += app.req_dam_tbl_num[ i ]*-1;
											
											// The stored record at 1079 only grows. Flag 204 is
											// set on every new record, and flag 203 is set once
											// the total reaches 100,000,000.
											if( slong_get( app, app.scr_hensu, 1079 ) < app.btl_total_dam ){
												slong_set( app, app.scr_hensu, 1079, app.btl_total_dam );
												if( 100000000 <= app.btl_total_dam ){
													app.scr_flg[203] = 1;
												}
												app.scr_flg[204] = 1;
												trophy_data_chk( app, 1079 );
												//トロフィー取得時にタウンワーク指示書最低ダメージ条件を取得している場合
												if( app.btl_tw_flg_set == false ){
													if( app.scr_flg[223] == 0 && app.sys_save[77] == 0 && 10000000 <= app.btl_total_dam ){
														app.scr_flg[223] = 1;
														app.btl_tw_flg_set = true;
													}else if( app.scr_flg[224] == 0 && app.sys_save[78] == 0 && 50000000 <= app.btl_total_dam ){
														app.scr_flg[224] = 1;
														app.btl_tw_flg_set = true;
													}else if( app.scr_flg[225] == 0 && app.sys_save[79] == 0 && 100000000 <= app.btl_total_dam ){
														app.scr_flg[225] = 1;
														app.btl_tw_flg_set = true;
													}else if( app.scr_flg[226] == 0 && app.sys_save[80] == 0 && 500000000 <= app.btl_total_dam ){
														app.scr_flg[226] = 1;
														app.btl_tw_flg_set = true;
													}
												}
											}
											app.btl_chr_hp_write[app.req_dam_tbl[ i ][ 0 ]] = app.btl_chr_hp_max[app.req_dam_tbl[ i ][ 0 ]];
										}
										
										
										//敵に与えたダメージ保存
										if( app.req_dam_tbl[ i ][ 2 ] != 8 ){
											// This total counts every HP-damaging kind except 8,
											// capped at 999,999,999.
											app.btl_total_dam2 += app.req_dam_tbl_num[ i ]*-1;
											if( 999999999 < app.btl_total_dam2 ){
												app.btl_total_dam2 = 999999999;
											}
										}
									}else if( app.req_dam_tbl[ i ][ 2 ] == 1 || app.req_dam_tbl[ i ][ 2 ] == KEY_DIR_6 || app.req_dam_tbl[ i ][ 2 ] == KEY_DIR_15 ){
										//SP更新
										app.btl_chr_sp_write[app.req_dam_tbl[ i ][ 0 ]] += app.req_dam_tbl_num[ i ];
										// Unlike the SP recovery branch, SP loss is floored at 0
										// and has no upper cap.
										if( app.btl_chr_sp_write[app.req_dam_tbl[ i ][ 0 ]] < 0 ){
											app.btl_chr_sp_write[app.req_dam_tbl[ i ][ 0 ]] = 0;
										}
									}
								}
								
							}else if( 0 < app.req_dam_tbl_num[ i ] ){
								//回復
								if( app.req_dam_tbl[ i ][ 2 ] == KEY_DIR_13 ){
								}else if( app.req_dam_tbl[ i ][ 2 ] == 1 || app.req_dam_tbl[ i ][ 2 ] == 10 || app.req_dam_tbl[ i ][ 2 ] == KEY_DIR_15 ){
									//SP回復
									draw_btl_kazu_img( app, dam_ketua, 1, pos_x, pos_y-((10-app.req_dam_tbl[ i ][ 3 ])<<1), 3, 0, 0 );
									//追加ダメージ以外であれば以下の処理を行う
									if( app.req_dam_tbl[ i ][ 7 ] == 0 ){
										app.btl_chr_sp_write[app.req_dam_tbl[ i ][ 0 ]] += app.req_dam_tbl_num[ i ];
										// SP recovery is capped at btl_chr_sp_max.
										if( app.btl_chr_sp_write[app.req_dam_tbl[ i ][ 0 ]] > app.btl_chr_sp_max[app.req_dam_tbl[ i ][ 0 ]] ){
											app.btl_chr_sp_write[app.req_dam_tbl[ i ][ 0 ]] = app.btl_chr_sp_max[app.req_dam_tbl[ i ][ 0 ]];
										}
									}
								}else{
									//HP
									if( app.req_dam_tbl[ i ][ 2 ] != KEY_DIR_11 && app.req_dam_tbl[ i ][ 2 ] != KEY_DIR_15 && app.req_dam_tbl[ i ][ 2 ] != KEY_DIR_14 ){
										draw_btl_kazu_img( app, dam_ketua, 1, pos_x, pos_y-((10-app.req_dam_tbl[ i ][ 3 ])<<1), 2, 0, 0 );
									}
									
									//対象が味方である場合
									if( app.req_dam_tbl[ i ][ 0 ] >= app.btl_ply_max && app.btl_chr_hp_write[app.req_dam_tbl[ i ][ 0 ]] > 0 ){
										app.dam_bar_write_flg[ app.req_dam_tbl[ i ][ 0 ]-app.btl_ply_max ] = true;
									}
									//追加ダメージ以外であれば以下の処理を行う
									if( app.req_dam_tbl[ i ][ 7 ] == 0 ){
									
										//お祈りと回復ではないとき
										if( app.req_dam_tbl[ i ][ 2 ] != 1 && app.req_dam_tbl[ i ][ 2 ] != 10 && app.req_dam_tbl[ i ][ 2 ] != KEY_DIR_15 ){
											// HP recovery only applies to targets that are still
											// above 0, so this path never revives a downed target.
											if( app.btl_chr_hp_write[app.req_dam_tbl[ i ][ 0 ]] > 0 ){
												app.btl_chr_hp_write[app.req_dam_tbl[ i ][ 0 ]] += app.req_dam_tbl_num[ i ];
											}
										}
									}
								}

							}else{
								//ミス
								if( app.req_dam_tbl[ i ][ 2 ] == 3 ){
									//ミス
									draw_ptn_sub( app, 248, pos_x-110+multi_dam_pos[app.req_dam_tbl[ i ][ 5 ]*2], pos_y+(-10+app.req_dam_tbl[ i ][ 3 ])*4+multi_dam_pos[app.req_dam_tbl[ i ][ 5 ]*2+1]+8, 100, 100, 0 );
									// Column 3 is 0 on the last frame before expiry. That frame
									// sets the button-off bit, but only while skill_act_flg is
									// true.
									if( app.req_dam_tbl[ i ][ 3 ] == 0 ){
										if( app.skill_act_flg == true ){
											app.other_flg |= SYS_KEY_BUTTON_OFF;
										}
									}
								}else if( app.req_dam_tbl[ i ][ 2 ] == 4  ){
									//抵抗
									
								}else if( app.req_dam_tbl[ i ][ 2 ] == 11 ){
									//防御
									draw_ptn_sub( app, 62, pos_x, pos_y-(up_move[10-app.req_dam_tbl[ i ][ 3 ]]), 100, 100, 0 );
									draw_ptn_sub( app, 87, pos_x-KEY_DIR_14, pos_y-(up_move[10-app.req_dam_tbl[ i ][ 3 ]]), 100, 100, 0 );
								}else if( app.req_dam_tbl[ i ][ 2 ] == KEY_DIR_SC_UP ){
									//上昇
									draw_ptn_sub( app, 62, pos_x, pos_y-(up_move[10-app.req_dam_tbl[ i ][ 3 ]]), 100, 100, 0 );
									draw_ptn_sub( app, 85, pos_x-KEY_DIR_14, pos_y-(up_move[10-app.req_dam_tbl[ i ][ 3 ]]), 100, 100, 0 );
								}else if( app.req_dam_tbl[ i ][ 2 ] == KEY_DIR_SC_DN ){
									//下降
									draw_ptn_sub( app, 62, pos_x, pos_y-(up_move[10-app.req_dam_tbl[ i ][ 3 ]]), 100, 100, 0 );
									draw_ptn_sub( app, 86, pos_x-KEY_DIR_14, pos_y-(up_move[10-app.req_dam_tbl[ i ][ 3 ]]), 100, 100, 0 );

								}else if( app.req_dam_tbl[ i ][ 2 ] == 14 ){
									//封印
									draw_ptn_sub( app, 62, pos_x, pos_y-(up_move[10-app.req_dam_tbl[ i ][ 3 ]]), 100, 100, 0 );
									draw_ptn_sub( app, 88, pos_x-KEY_DIR_14, pos_y-(up_move[10-app.req_dam_tbl[ i ][ 3 ]]), 100, 100, 0 );
								}else if( app.req_dam_tbl[ i ][ 2 ] == 5 ){
									//魅了
									
								}else if( app.req_dam_tbl[ i ][ 2 ] == KEY_DIR_1 ){
									//攻撃↑
									draw_ptn_sub( app, 63, pos_x, pos_y-KEY_DIR_16+((10-app.req_dam_tbl[ i ][ 3 ])*3), 100, 100, 0 );
									draw_ptn_sub( app, 87, pos_x-KEY_DIR_14, pos_y-KEY_DIR_16+((10-app.req_dam_tbl[ i ][ 3 ])*3), 100, 100, 0 );
		
								}else if( app.req_dam_tbl[ i ][ 2 ] == KEY_DIR_2 ){
									//防御↑
									draw_ptn_sub( app, 63, pos_x, pos_y-KEY_DIR_16+((10-app.req_dam_tbl[ i ][ 3 ])*3), 100, 100, 0 );
									draw_ptn_sub( app, 85, pos_x-KEY_DIR_14, pos_y-KEY_DIR_16+((10-app.req_dam_tbl[ i ][ 3 ])*3), 100, 100, 0 );
								}else if( app.req_dam_tbl[ i ][ 2 ] == KEY_DIR_3 ){
									//攻撃↓
									draw_ptn_sub( app, 63, pos_x, pos_y-KEY_DIR_16+((10-app.req_dam_tbl[ i ][ 3 ])*3), 100, 100, 0 );
									draw_ptn_sub( app, 86, pos_x-KEY_DIR_14, pos_y-KEY_DIR_16+((10-app.req_dam_tbl[ i ][ 3 ])*3), 100, 100, 0 );

								}else if( app.req_dam_tbl[ i ][ 2 ] == KEY_DIR_4 ){
									//防御↓
									draw_ptn_sub( app, 63, pos_x, pos_y-KEY_DIR_16+((10-app.req_dam_tbl[ i ][ 3 ])*3), 100, 100, 0 );
									draw_ptn_sub( app, 88, pos_x-KEY_DIR_14, pos_y-KEY_DIR_16+((10-app.req_dam_tbl[ i ][ 3 ])*3), 100, 100, 0 );
								}else{
									// Any other kind with a zero amount draws pattern 247, using
									// the same multi_dam_pos offset.
									draw_ptn_sub( app, 247, pos_x-KEY_DIR_16+multi_dam_pos[app.req_dam_tbl[ i ][ 5 ]*2], pos_y-((10-app.req_dam_tbl[ i ][ 3 ])<<1)+multi_dam_pos[app.req_dam_tbl[ i ][ 5 ]*2+1], 100, 100, 0 );
								}
							}
							
							// After every branch, negative HP is clamped to 0 and the same
							// survival checks run again, except the kind-8 case. This catches any
							// path that left HP at or below 0.
							if( app.btl_chr_hp_write[app.req_dam_tbl[ i ][ 0 ]] <= 0 ){
								app.btl_chr_hp_write[app.req_dam_tbl[ i ][ 0 ]] = 0;
								
								if( non_death_chk( app, app.req_dam_tbl[ i ][ 0 ] ) != 0 ){
									app.btl_chr_hp_write[app.req_dam_tbl[ i ][ 0 ]] = 1;
								}else if( 1 < btl_chr_hp_write && app.req_dam_tbl[ i ][ 0 ] < app.btl_ply_max && skill_syuutoku_chk( app, app.scr_hensu[7931+app.btl_active_party*4+app.req_dam_tbl[ i ][ 0 ]], 220 ) != 0 ){
									app.btl_chr_hp_write[app.req_dam_tbl[ i ][ 0 ]] = 1;
								}else if( kyousei_end_emy_chk( app, app.req_dam_tbl[ i ][ 0 ] ) != -1 ){
									app.btl_chr_hp_write[app.req_dam_tbl[ i ][ 0 ]] = 1;
								}
							}
							
							// Recovery can overshoot, so HP is capped at btl_chr_hp_max here.
							if( app.btl_chr_hp_write[app.req_dam_tbl[ i ][ 0 ]] > (int)app.btl_chr_hp_max[app.req_dam_tbl[ i ][ 0 ]] ){
								app.btl_chr_hp_write[app.req_dam_tbl[ i ][ 0 ]] = app.btl_chr_hp_max[app.req_dam_tbl[ i ][ 0 ]];
							}
						}
						
						app.req_dam_tbl[ i ][ 3 ]--;	//表示中フラグの常態を更新
						// Column 7 is incremented so that the once-per-row block is skipped from
						// the second displayed frame onward.
						app.req_dam_tbl[ i ][ 7 ]++;
						
						// Once the countdown passes 0, the row goes idle and column 7 is reset.
						// All 6 character slots held for this row in btl_dam_moji are cleared as
						// well.
						if( app.req_dam_tbl[ i ][ 3 ] < 0 ){
							app.req_dam_tbl[ i ][ 3 ] = -1;
							app.req_dam_tbl[ i ][ 7 ] = 0;	//追加ダメージは0にする
							app.req_dam_tbl[ i ][ 4 ] = 0;
							
							//文字初期化
							for( j=0; j<6; j++ ){
								app.btl_dam_moji[ i ][ j ][ 0 ] = -1;
								app.btl_dam_moji[ i ][ j ][ 1 ] = -1;
								app.btl_dam_moji[ i ][ j ][ 2 ] = 0;
							}
						}
						
						
					}else{
						//表示待ち
						app.req_dam_tbl[ i ][ 4 ]--;
					}
				}else{
					// A target already at 0 in btl_chr_hp has its row made idle at once with
					// nothing drawn. Column 0 is left as it was.
					app.req_dam_tbl[ i ][ 3 ] = -1;
					app.req_dam_tbl[ i ][ 6 ] = -1;
					app.req_dam_tbl[ i ][ 4 ] = 0;
				}
				
			}
		}
	}
	
	/// <summary>
	/// Starts the box-opening gimmick for one enemy slot, and only if the slot has the
	/// SYS_KEY_BUTTON_ON bit in monster column KEY_DIR_7. The slot must also not be opened yet,
	/// have enemy number 999 (both bounds are 999) and have btl_chr_agl at 0. On success it plays
	/// the animation, gives the slot the takara_spd speed, decrements takara_num and sets a wait.
	/// It then marks the slot as opened, so the same slot never triggers twice.
	/// </summary>
	private void hako_break_chk( GameLib app, int idx ){
		//箱を開けようとする仕草
		if( idx >= app.btl_ply_max && (app.monster_dat_tbl[ idx-app.btl_ply_max ][KEY_DIR_7] & SYS_KEY_BUTTON_ON ) != 0 && app.kibako_open_chr_flg[ idx-app.btl_ply_max ] == false 
		&& app.btl_emy_no[ idx-app.btl_ply_max ] >= 999 && app.btl_emy_no[ idx-app.btl_ply_max ] <= 999 && app.btl_chr_agl[ idx ] == 0 ){
			btl_obj_animation_req( KEY_DIR_19+idx-app.btl_ply_max, emy_anime_name_tbl[2], 0, 0 );
			app.btl_chr_agl[ idx ] = app.takara_spd[ idx-app.btl_ply_max ];
			app.takara_num--;
			app.takara_op_ani_wait = KEY_DIR_16;
			app.kibako_open_chr_flg[ idx-app.btl_ply_max ] = true;	//箱を開けるギミック
		}
	}
	
	/// <summary>
	/// Returns a range bonus of 1, 2 or 3 from equipment effects 5, 4 or 6, selected by mode 0, 1
	/// or 2. Mode -1 tests all three in order, and a later match overwrites an earlier one; with
	/// effects 5 and 4 both present, for example, it returns 2. Any other mode, or no matching
	/// effect, returns 0.
	/// </summary>
	private int atk_hani_chg_soubi_chk( GameLib app, int idx, int mode ){
		int mode_plus = 0;
		if( mode == -1 || mode == 0 ){
			if( soubi_kouka_chk( app, idx, 5 ) != 0 ){
				//壱之型
				mode_plus = 1;
			}
		}
		if( mode == -1 || mode == 1 ){
			if( soubi_kouka_chk( app, idx, 4 ) != 0 ){
				//二之型
				mode_plus = 2;
			}
		}
		if( mode == -1 || mode == 2 ){
			if( soubi_kouka_chk( app, idx, 6 ) != 0 ){
				//参之型
				mode_plus = 3;
			}
		}
		
		return mode_plus;
	}
}
