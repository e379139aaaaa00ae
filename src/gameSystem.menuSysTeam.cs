/*
 * Runs the system menu, the entry and exit of the shop menu, a magic-list filter and the team
 * editor, with shared state kept on the GameLib fields. Each menu is registered through add_menu
 * as a control, draw and return delegate triple and removed through kill_menu. Within a menu, a
 * phase field (genCnt for the system menu, genFlg for the team menu) chooses both the input
 * handling and the drawing. The team editor works on the stored roster at scr_hensu[7931 + team *
 * 4 + slot], where -1 is an empty slot. It rebuilds have_item_list from that roster after every
 * change.
 */
using System;
using Random = System.Random;
using UnityEngine;
using Asyncoroutine;

public partial class gameSystem{
	/// <summary>
	/// genCnt 0 is the five-button grid and any other value is a two-choice prompt. Touch triggers
	/// are turned into button indices by get_sc_key_idx and are read only while none of the listed
	/// held keys are down. Setting flg makes a touch act like the select key.
	/// </summary>
	void menu_sys_ctrl( GameLib app ){
		int flg = 0;
		if( app.efe_draw_flg == 0 ){
			if( ( app.joyCnt & ( _KEY_DIR_SELECT + 128 + 64 + 8 + 1 ) ) == 0 ){
				int i;
				if( app.genCnt == 0 ){
					if( ( app.joyTrg & ( 16384 + 32768 + 65536 + 131072 + 262144 ) ) != 0 ){
						i = get_sc_key_idx( app.joyTrg & ( 16384 + 32768 + 65536 + 131072 + 262144 ) );
						// Tapping a new button moves the cursor and confirms it in the same frame.
						// Tapping the button that is already selected just confirms.
						if( app.selSys != i ){
							app.selSys = i;
							sel_ctrl_sub_init( app,2,app.selSys,5,3,1 );
							flg = 1;
						}
						else{
							flg = 1;
						}
					}
				}
				else if( ( app.joyTrg & 49152 ) != 0 ){
					i = get_sc_key_idx( app.joyTrg & 49152 );
					// In the prompt, tapping the other choice only moves the cursor when
					// touch_mode is 0. Otherwise it confirms at once.
					if( app.selAsk != i ){
						app.selAsk = i;
						if( touch_mode == 0 ){
							snd_req_sub( app,KEY_DIR_SC_DN,1 );
						}
						else{
							flg = 1;
						}
					}
					else{
						flg = 1;
					}
				}
			}
			if( ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 ) || flg != 0 ){
				// Button 1 is refused while ttlDsp is 0 and button 0 is refused while
				// scr_hensu[261] is nonzero. menu_sys_draw dims these same two cases.
				if( ( app.selSys != 1 ) || ( app.ttlDsp != 0 ) ){
					if( ( app.selSys != 0 ) || ( app.scr_hensu[261] == 0 ) ){
						snd_req_sub( app,14,1 );
						if( app.genCnt == 0 ){
							// Buttons 0 to 3 open a sub-menu through the delegate table and set
							// selMnu to 11 to 14. Button 4 opens the prompt instead, starting on
							// choice 0.
							if( app.selSys < 4 ){
								app.not_flip_cnt = 1;
								app.selMnu = 11 + app.selSys;
								Delegate[] def = {new Delegate( menu_save_init )
												  ,new Delegate( menu_load_init )
												  ,new Delegate( menu_rireki_init )
												  ,new Delegate( menu_option_init )
												 };
												 def[app.selSys]( app );
							}
							else{
								app.selAsk = 0;
								app.genCnt = 1;
							}
						}
						else if( app.selAsk != 0 ){
							efe_set( app,14,10,0,0,0 );
						}
						else{
							app.genCnt = 0;
						}
					}
				}
			}
			else if( app.genCnt == 0 ){
				app.selSys = sel_ctrl( app );
			}
			else if( ( app.joyCnt & ( 1 + 8 ) ) != 0 ){
				// Toggles the choice between 0 and 1. From 1 it becomes (2 & 1) = 0.
				app.selAsk = ( app.selAsk + 1 ) & 1;
				snd_req_sub( app,KEY_DIR_SC_DN,1 );
			}
		}
		else{
			// While an effect runs, bit 128 of efe_draw_flg marks its end. If selEqu is 1, only
			// that flag is cleared. Otherwise any pending btl_shouhi_agp_num is added into
			// kakin_hensu[0], saved and zeroed, then every menu is closed and gamPha becomes 5.
			disp_efe_ctrl( app );
			if( ( app.efe_draw_flg & 128 ) != 0 ){
				app.efe_draw_flg = 0;
				if( app.selEqu == 1 ){
					app.selEqu = 0;
				}
				else{
					if( ( app.btl_jump != 0 ) && ( app.btl_shouhi_agp_num != 0 ) ){
						sint_add( app,app.kakin_hensu,0,app.btl_shouhi_agp_num );
						data_idx_save_short( app,app.kakin_hensu,6,0,app.kakin_hensu.Length );
						kakin_point_update( app );
						app.btl_shouhi_agp_num = 0;
					}
					kill_menu_ret_all( app );
					app.gamPha = 5;
				}
			}
		}
	}
	void menu_sys_draw( GameLib app ){
		if( app.genCnt == 0 ){
			setFont( 0,KEY_DIR_6 );
			set_font_kind( 1 );
			// Five buttons 120 pixels apart, so x runs from 69 to 549. The highlight and the
			// icade_col_par_get alpha apply only while sys_save[KEY_DIR_17] is nonzero.
			for( int i = 0;i < 5;i++ ){
				int x = 69 + i * 120;
				int y = 126;
				int alpha = 100;
				int cl = KEY_DIR_2;
				__setColor( app,0xffffff );
				if( ( i == app.selSys ) && ( app.sys_save[KEY_DIR_17] != 0 ) ){
					cl = 16400;
					alpha = icade_col_par_get();
					__setColor( app,0xffff00 );
				}
				if( ( ( i == 1 ) && ( app.ttlDsp == 0 ) ) || ( ( i == 0 ) && ( app.scr_hensu[261] != 0 ) ) ){
					// Halves the alpha of the buttons refused in menu_sys_ctrl, so 100 becomes 50.
					alpha = alpha * 50 / 100;
				}
				// Touch areas 14 to 18 are requested for the buttons, and none are requested while
				// a dialog is open.
				int mode = 10 + 4 + i;
				if( app.dialogFlg != 0){
					mode = 0;
				}
				window_draw( app,x,y,102,82,cl,1,alpha );
				if( mode != 0 ){
					sys_key_req( mode,x,y,102,82,1,2 );
				}
				draw_menu_icon_button( app,fld_menu_idx_tbl[10 + i],x + KEY_DIR_16,y + 8,100,0,100,alpha,0,0,0,0 );
				drawString_sub( app,sys_menu_str_tbl[i],x + 52,y + 52,9 );
			}
			setFont( 0,KEY_DIR_10 );
			set_font_kind( 0 );
			draw_ptn( app,2,8,284 );
			draw_ptn( app,3,216,296 );
			draw_ptn( app,2,8,356 );
			__setColor( app,0xffffff );
			drawString_sub( app,"システム",KEY_ALL_WORK_IDX,314,9 );
			drawString_sub( app,"操作したい項目を選択してください",468,314,9 );
		}
		else{
			// Passes (selAsk + 1) & 1, so choice 0 is drawn at window index 1 and choice 1 at
			// index 0.
			sel_window_draw( app,14,70,menu_sel_str_tbl[4],menu_sel_ans_str_tbl[4],2,( app.selAsk + 1 ) & 1,KEY_DIR_1,1 );
			draw_ptn( app,2,8,284 );
			draw_ptn( app,3,216,296 );
			draw_ptn( app,2,8,356 );
			__setColor( app,0xffffff );
			drawString_sub( app,"システム",KEY_ALL_WORK_IDX,314,9 );
			drawString_sub( app,"操作したい項目を選択してください",468,314,9 );
		}
		if( app.efe_draw_flg != 0 ){
			efe_draw( app );
		}
	}
	/// <summary>
	/// Back first closes an open prompt. Otherwise it restores either the main menu cursor (selMnu)
	/// or, when btl_jump is set, the battle menu cursor (selBtlBk) with its display flags, and then
	/// unregisters this menu. While an effect is playing, it only sets menu_ret_snd_cancel_flg.
	/// </summary>
	void menu_sys_ret( GameLib app ){
		if( app.efe_draw_flg == 0 ){
			if( app.genCnt != 0 ){
				app.genCnt = 0;
			}
			else{
				if( app.btl_jump == 0 ){
					app.sftKeyChg2 = 0;
					sel_ctrl_sub_init( app,2,app.selMnu,10,5,1 );
					app.selSys = 0;
					app.selGrp = 0;
					app.selOpt = 0;
				}
				else{
					app.btl_jump = 0;
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 6;
					sel_ctrl_sub_init( app,2,app.selBtlBk,6,3,1 );
					app.ply_stat_draw_flg = 1;
					app.sync_time = 80;
					app.ply_stat_draw_flg = 2;
					shared_data.key_spr_not_draw = 1;
					shared_data.sys_window_flg |= KEY_DIR_18;
					menu_bup_sub_img_del( app );
				}
				app.menu_title = "MENU";
				kill_menu(); // menu の登録解除
			}
		}
		else{
			menu_ret_snd_cancel_flg = 1;
		}
	}
	void menu_kakin_init( GameLib app ){
		// Keeps the system cursor in selOptSta so that menu_kakin_ret can put it back.
		app.selOptSta = app.selSys;
		app.selGrp = 0;
		app.selSys = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.sftKeyChg = 4;
		app.sftKeyChg2 = 0;
		app.player_max = (sbyte)player_num_get( app);
		kakin_sel_ctrl_init( app,0 );
		app.kakin_shop_flg = 1;
		app.gatya_event_flg = 0;
		app.cptDrw |= (int)0x4000000;
		add_menu( new Delegate(menu_kakin_ctrl),new Delegate(menu_kakin_draw),new Delegate(menu_kakin_ret) );
		analytics_send_idx( app,61,1 );
		app.selEqu = 0;
		app.menu_title = "ＤＲＰショップ";
		app.sub_cock_draw_cancel_flg = 1;
	}
	void menu_kakin_ctrl( GameLib app ){
		kakin_chk_ctrl( app );
	}
	void menu_kakin_draw( GameLib app ){
		app.cptDrw |= (int)0x4000000;
		// Rewritten every frame, with bit 0x4000000 of cptDrw set again, so sftKeyChg becomes 3
		// whenever these three conditions hold.
		if( ( app.kakin_shop_flg == 1 ) && ( app.scut_kakin_flg != 0 ) && ( app.selSys == 0 ) ){
			app.sftKeyChg = 3;
		}
	}
	/// <summary>
	/// Back is passed to kakin_chk_ctrl, and the menu closes only once kakin_shop_flg has reached
	/// 99.
	/// </summary>
	void menu_kakin_ret( GameLib app ){
		kakin_chk_ctrl( app );
		menu_ret_snd_cancel_flg = 1;
		if( app.kakin_shop_flg == 99 ){
			app.selOpt = 1;
			app.kakin_shop_flg = 0;
			app.selSys = app.selOptSta;
			sel_ctrl_sub_init( app,2,app.selMnu,10,5,1 );
			app.sub_cock_draw_cancel_flg = 0;
			kill_menu();
		}
	}
	void bcom_name_set( GameLib app,int chr_no,int bcom_idx ){
	}
	/// <summary>
	/// Returns 0 for every argument, as do the other value-returning methods down to
	/// combo_skill_use_chk.
	/// </summary>
	int bcom_set_max_get( GameLib app,int chr ){
		int i = 0;
		return( i );
	}
	int bcom_parts_set_max_get( GameLib app,int chr,int combo_no ){
		int i = 0;
		return( i );
	}
	void bskill_data_chk( GameLib app ){
	}
	int combo_cost_get( GameLib app,int chr,int combo_sel ){
		int ans = 0;
	return( ans );
	}
	void combo_setumei_draw( GameLib app,int chr,int combo_sel,int x,int y ){
	}
	int combo_skill_use_chk( GameLib app,int chr,int skl_no ){
		int ans = 0;
	return( ans );
	}
	/// <summary>
	/// Fills have_item_list with the skill indices whose bit i + 1 is set in the 21-short bit field
	/// at scr_hensu[602 + mag_chr * 21]. have_item_list_max ends as the count. zoku 4 scans indices
	/// 370 to 379 only.
	/// </summary>
	void magic_list_set( GameLib app,int mag_chr,int zoku,int mode ){
		app.have_item_list_max = 0;
		if( zoku == 4 ){
			for( int i = 370;i < 380;i++ ){
				if( sint_bit_get( app,app.scr_hensu,602 + mag_chr * 21,21,i + 1 ) != 0 ){
					app.have_item_list[app.have_item_list_max] = (short)i;
					app.have_item_list_max++;
				}
			}
		}
		else{
			for( int i = 0;i < 38;i++ ){
				if( sint_bit_get( app,app.scr_hensu,602 + mag_chr * 21,21,i + 1 ) != 0 ){
					// Rows with skill_data_tbl[i][3] of 12 or more pass only when mode is nonzero.
					// Column 2 is a mask tested at bit zoku - 1, so zoku 2 tests mask 2.
					if( ( skill_data_tbl[i][3] < 12 ) || ( mode != 0 ) ){
						if( ( ( ( skill_data_tbl[i][2] & ( 1 << ( zoku - 1 ) ) ) != 0 ) && ( i < 999 ) ) || ( ( zoku == 3 ) && ( i >= 999 ) ) ){
							// The skill is kept in four cases. The first is when zoku equals the
							// character's first value at 872 + mag_chr * 3. The second is when
							// mode is 1. The third is when zoku equals the second value at 873 and
							// scr_hensu[848 + mag_chr] reaches skill_data_tbl[i][7]. The fourth is
							// when zoku equals the third value at 874 and scr_hensu[856 + mag_chr]
							// reaches skill_data_tbl[i][7].
							if( ( i >= 999 ) || ( zoku == app.scr_hensu[872 + (mag_chr) * 3] ) || ( mode == 1 ) || ( ( zoku == app.scr_hensu[873 + (mag_chr) * 3] ) && ( app.scr_hensu[848 + (mag_chr)] >= skill_data_tbl[i][7] ) ) || ( ( zoku == app.scr_hensu[874 + (mag_chr) * 3] ) && ( app.scr_hensu[856 + (mag_chr)] >= skill_data_tbl[i][7] ) ) ){
								app.have_item_list[app.have_item_list_max] = (short)i;
								app.have_item_list_max++;
							}
						}
					}
				}
			}
		}
	}
	void menu_team_init( GameLib app ){
		app.selUse = 0;
		app.genFlg = 0;
		app.selGrp = 0;
		app.selOptSta = 0;
		app.have_item_list_max = 0;
		app.menu_title = "チーム";
		// have_item_list is used as 3 teams of 4 entries. Entry 0 holds the team's member below 3,
		// and entries 1 to 3 hold the other members in roster order.
		for( int i = 0;i < 12;i++ ){
			app.have_item_list[i] = -1;
		}
		for( int i = 0;i < 3;i++ ){
			int tmp=1;
			for( int j = 0;j < 4;j++ ){
				// A stored team {5,1,-1,7} becomes {1,5,7,-1}. have_item_list_max counts the teams
				// that have a member below 3.
				if( app.scr_hensu[7931 + i * 4 + j] >= 0 ){
					if( app.scr_hensu[7931 + i * 4 + j] < 3 ){
						app.have_item_list[i * 4 + 0] = (short)app.scr_hensu[7931 + i * 4 + j];
						app.have_item_list_max++;
					}
					else{
						app.have_item_list[i * 4 + tmp] = (short)app.scr_hensu[7931 + i * 4 + j];
						tmp++;
					}
				}
			}
		}
		sel_ctrl_init( app,1,app.selUse,app.have_item_list_max );
		add_menu( new Delegate(menu_team_ctrl),new Delegate(menu_team_draw),new Delegate(menu_team_ret) );
	}
	/// <summary>
	/// genFlg 0 picks a team and genFlg 1 picks a slot or the next-team button (selSys 1). genFlg 2
	/// picks a character from a list, and genFlg 3 confirms moving a character out of another team.
	/// flg3 requests the repack and rebuild at the end.
	/// </summary>
	void menu_team_ctrl( GameLib app ){
		int i;
		int flg = 0;
		int flg2 = 0;
		int b;
		int c;
		int idx;
		int idx3;
		int flg3 = 0;
		short chr_idx;
		short sel_char;
		short[] dt = new short[2];
		if( app.genFlg == 0 ){
			if( ( ( app.joyCnt & ( _KEY_DIR_SELECT + 128 + 64 + 8 + 1 ) ) == 0 ) && ( ( app.joyTrg & ( 16384 + 32768 + 65536 ) ) != 0 ) ){
				app.selUse = get_sc_key_idx( app.joyTrg & ( 16384 + 32768 + 65536 ) );
				flg = 1;
			}
			if( ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 ) || ( flg != 0 ) ){
				snd_req_sub( app,14,1 );
				app.selOdr = 0;
				app.selSys = 0;
				app.sub_cock_draw_cancel_flg = 1;
				app.genFlg = 1;
				// get_party_effect fills dt, and both values are stored for menu_team_draw's two
				// team-effect lines. A negative value is drawn as none.
				get_party_effect( app,app.selUse,dt );
				app.selGrp = dt[0];
				app.selOptSta = dt[1];
			}
			else{
				app.selUse = sel_ctrl( app );
			}
		}
		else if( app.genFlg == 1 ){
			if( ( ( app.joyCnt & ( _KEY_DIR_SELECT + 128 + 64 + 8 + 1 ) ) == 0 ) ){
				if( ( app.joyTrg & ( 16384 + 32768 + 65536 ) ) != 0 ){
					i = get_sc_key_idx( app.joyTrg & ( 16384 + 32768 + 65536 ) );
					// A slot can be touched if it is the first slot, if it is filled, or if the
					// slot before it is filled. This way only the first empty slot after the
					// members can be chosen.
					if( ( i == 0 ) || ( app.have_item_list[app.selUse * 4 + 1 + i] >= 0 ) || ( app.have_item_list[app.selUse * 4 + 1 + i - 1] >= 0 ) ){
						app.selOdr = i;
						flg = 1;
						app.selSys = 0;
					}
				}
				else if( ( app.joyTrg & _KEY_DIR_3 ) != 0 ){
					// _KEY_DIR_3 acts like pressing the next-team button.
					flg = 2;
					app.selSys = 0;
				}
			}
			if( ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 ) || ( flg != 0 ) ){
				if( ( ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 ) && ( app.selSys == 0 ) ) || ( flg == 1 ) ){
					snd_req_sub( app,14,1 );
					// The list mode is 1 + team for an empty slot or 4 + team for a filled one.
					// party_list_set fills shop_item_list and returns its length, and a length of
					// 0 shows a dialog instead.
					b = 1 + app.selUse;
					if( app.have_item_list[app.selUse * 4 + 1 + app.selOdr] >= 0 ){
						b = 4 + app.selUse;
					}
					app.mnuMax = (short)party_list_set( app,app.shop_item_list,0,b );
					if( app.mnuMax == 0 ){
						app.dialogFlg = 2;
						dialog( app,"選択できる従者がいません！" );
					}
					else{
						app.menu_idx_start = 0;
						app.item_dust_flg = 0;
						app.selItm = 0;
						app.show_chr = 0;
						app.genFlg = 2;
					}
				}
				else if( ( ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 ) && ( app.selSys == 1 ) ) || ( flg == 2 ) ){
					i = app.selUse;
					// Steps to the next team whose first stored entry is not -1, wrapping from 2
					// to 0. With no such other team it comes back to the same team and nothing
					// changes.
					do{
						app.selUse++;
						if( app.selUse >= 3 ){
							app.selUse -= 3;
						}
					}while( app.scr_hensu[7931 + app.selUse * 4] == -1 );
					if( i != app.selUse ){
						snd_req_sub( app,14,1 );
						get_party_effect( app,app.selUse,dt );
						app.selGrp = dt[0];
						app.selOptSta = dt[1];
					}
				}
			}
			else{
				i = app.selOdr;
				if( app.selSys == 0 ){
					// Moves up past slots that fail the rule used for touch above. When the new
					// index is not below the old one, the cursor has wrapped or stayed put, so
					// focus goes to the button. For example, 0 becomes -1, then 2, and 2 >= 0
					// selects the button.
					if( ( app.joyCnt & 1 ) != 0 ){
						do{
							app.selOdr--;
							if( app.selOdr < 0 ){
								app.selOdr += 3;
							}
						}while( ( app.selOdr != 0 )&&( ( app.have_item_list[app.selUse * 4 + 1 + app.selOdr] == -1 )&&( app.have_item_list[app.selUse * 4 + 1 + app.selOdr - 1] == -1 ) ) );
						if( i != app.selOdr ){
							flg2 = 1;
						}
						if( app.selOdr >= i ){
							app.selSys = 1;
							flg2 = 1;
						}
						if( flg2 != 0 ){
							snd_req_sub( app,KEY_DIR_SC_DN,1 );
						}
					}
					else if( ( app.joyCnt & 8 ) != 0 ){
						do{
							app.selOdr++;
							if( app.selOdr >= 3 ){
								app.selOdr = 0;
							}
						}while( ( app.selOdr != 0 )&&( ( app.have_item_list[app.selUse * 4 + 1 + app.selOdr] == -1 )&&( app.have_item_list[app.selUse * 4 + 1 + app.selOdr - 1] == -1 ) ) );
						if( i != app.selOdr ){
							flg2 = 1;
						}
						if( app.selOdr <= i ){
							app.selSys = 1;
							flg2 = 1;
						}
						if( flg2 != 0 ){
							snd_req_sub( app,KEY_DIR_SC_DN,1 );
						}
					}
				}
				else{
					// From the button, up lands on the lowest selectable slot by stepping up from
					// 3, and down lands on slot 0.
					if( ( app.joyCnt & 1 ) != 0 ){
						snd_req_sub( app,KEY_DIR_SC_DN,1 );
						app.selSys = 0;
						app.selOdr = 3;
						do{
							app.selOdr--;
							if( app.selOdr < 0 ){
								app.selOdr += 3;
							}
						}while( ( app.selOdr != 0 )&&( ( app.have_item_list[app.selUse * 4 + 1 + app.selOdr] == -1 )&&( app.have_item_list[app.selUse * 4 + 1 + app.selOdr - 1] == -1 ) ) );
					}
					else if( ( app.joyCnt & 8 ) != 0 ){
						snd_req_sub( app,KEY_DIR_SC_DN,1 );
						app.selSys = 0;
						app.selOdr = 0;
					}
				}
			}
		}
		else if( app.genFlg == 2 ){
			b = 1 + app.selUse;
			if( app.have_item_list[app.selUse * 4 + 1 + app.selOdr] >= 0 ){
				b = 4 + app.selUse;
			}
			// Returns -1 until a choice is made. Each character record starts at 4001 + index *
			// 130, and offset 20 holds its team number plus 1, with 0 meaning no team.
			c = party_sort_ctrl(app,app.shop_item_list,app.mnuMax,8,2,ref app.menu_idx_start,ref app.show_chr,b );
			if( c != -1 ){
				chr_idx = app.shop_item_list[(int)app.show_chr];
				sel_char = app.have_item_list[app.selUse * 4 + 1 + app.selOdr];
				// 9999 in the list removes the slot's member. Its team number is cleared and its
				// roster entry is set to -1.
				if( chr_idx == 9999 ){
					idx = 4001 + sel_char * 130;
					app.scr_hensu[idx + 20] = 0;
					for( i = 0;i < 4;i++ ){
						if( app.scr_hensu[7931 + app.selUse * 4 + i] == sel_char ){
							app.scr_hensu[7931 + app.selUse * 4 + i] = -1;
							break;
						}
					}
				}
				else{
					idx = 4001 + chr_idx * 130;
					// A character already in another team needs confirmation in phase 3 before it
					// is moved.
					if( ( app.scr_hensu[idx + 20] != 0 ) && ( ( app.scr_hensu[idx + 20] - 1 ) != ( app.selUse ) ) ){
						app.genFlg = 3;
						app.selAsk = 0;
					}
					else if( sel_char == -1 ){
						// Writes into the selOdr-th roster entry that is -1 or 3 and above,
						// skipping the member below 3. With roster {1,5,-1,-1} and selOdr 1, entry
						// 1 is counted down and entry 2 receives the character.
						b = app.selOdr;
						for( int ii = 0;ii < 4;ii++ ){
							if( ( app.scr_hensu[7931 + app.selUse * 4 + ii] == -1 ) || ( app.scr_hensu[7931 + app.selUse * 4 + ii] >= 3 ) ){
								if( b == 0 ){
									app.scr_hensu[7931 + app.selUse * 4 + ii] = chr_idx;
									break;
								}
								b--;
							}
						}
						app.scr_hensu[idx + 20] = (short)(app.selUse + 1);
					}
					else{
						// Replacing a member clears the old member's team number and puts the new
						// character in its roster position.
						idx3 = 4001 + sel_char * 130;
						app.scr_hensu[idx3 + 20] = 0;
						for( i = 0;i < 4;i++ ){
							if( app.scr_hensu[7931 + app.selUse * 4 + i] == sel_char ){
								app.scr_hensu[7931 + app.selUse * 4 + i] = chr_idx;
								break;
							}
						}
						app.scr_hensu[idx + 20] = (short)(app.selUse + 1);
					}
				}
				flg3 = 1;
				// Returns to slot selection after a change. Phase 3 stays in place so the prompt
				// can show.
				if( app.genFlg != 3 ){
					app.genFlg--;
				}
			}
		}
		else{
			if( ( ( app.joyCnt & ( _KEY_DIR_SELECT + 128 + 64 + 8 + 1 ) ) == 0 ) && ( ( app.joyTrg & ( 16384 + 32768 ) ) != 0 ) ){
				app.selAsk = get_sc_key_idx( app.joyTrg & ( 16384 + 32768 ) );
				flg = 1;
			}
			if( ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 ) || ( flg != 0 ) ){
				snd_req_sub( app,14,1 );
				// Choice 0 takes the character out of its old team, found from offset 20 minus 1,
				// and then places it as in phase 2. Any other choice returns to the list.
				if( app.selAsk == 0 ){
					chr_idx = app.shop_item_list[(int)app.show_chr];
					sel_char = app.have_item_list[app.selUse * 4 + 1 + app.selOdr];
					idx = 4001 + chr_idx * 130;
					for( i = 0;i < 4;i++ ){
						if( app.scr_hensu[7931 + (app.scr_hensu[idx + 20]-1) * 4 + i] == chr_idx ){
							app.scr_hensu[7931 + (app.scr_hensu[idx + 20]-1) * 4 + i] = -1;
							break;
						}
					}
					app.scr_hensu[idx + 20] = (short)(app.selUse + 1);
					if( sel_char == -1 ){
						b = app.selOdr;
						for( int ii = 0;ii < 4;ii++ ){
							if( ( app.scr_hensu[7931 + app.selUse * 4 + ii] == -1 ) || ( app.scr_hensu[7931 + app.selUse * 4 + ii] >= 3 ) ){
								if( b == 0 ){
									app.scr_hensu[7931 + app.selUse * 4 + ii] = chr_idx;
									break;
								}
								b--;
							}
						}
					}
					else{
						idx3 = 4001 + sel_char * 130;
						app.scr_hensu[idx3 + 20] = 0;
						for( i = 0;i < 4;i++ ){
							if( app.scr_hensu[7931 + app.selUse * 4 + i] == sel_char ){
								app.scr_hensu[7931 + app.selUse * 4 + i] = chr_idx;
								break;
							}
						}
					}
					flg3 = 1;
					app.genFlg = 1;
				}
				else{
					app.genFlg--;
				}
			}
			else if( ( app.joyCnt & ( 1 + 8 ) ) != 0 ){
				app.selAsk = ( app.selAsk + 1 ) & 1;
				snd_req_sub( app,KEY_DIR_SC_DN,1 );
			}
		}
		if( flg3 != 0 ){
			// Moves each empty entry behind the next filled one. {-1,4,-1,6} becomes {4,-1,-1,6}
			// and then {4,6,-1,-1}.
			for( i = 0;i < 3;i++ ){
				for( int j = 0;j < 4;j++ ){
					if( app.scr_hensu[7931 + i * 4 + j] == -1 ){
						for( int k = j + 1;k < 4;k++ ){
							if( app.scr_hensu[7931 + i * 4 + k] != -1 ){
								chr_idx = app.scr_hensu[7931 + i * 4 + j];
								app.scr_hensu[7931 + i * 4 + j] = app.scr_hensu[7931 + i * 4 + k];
								app.scr_hensu[7931 + i * 4 + k] = chr_idx;
								break;
							}
						}
					}
				}
			}
			// Rebuilds have_item_list the same way menu_team_init does, then refreshes the team
			// effects and calls ace_equ_para_hosei.
			for( i = 0;i < 12;i++ ){
				app.have_item_list[i] = -1;
			}
			app.have_item_list_max = 0;
			for( i = 0;i < 3;i++ ){
				int tmp=1;
				for( int j = 0;j < 4;j++ ){
					if( app.scr_hensu[7931 + i * 4 + j] >= 0 ){
						if( app.scr_hensu[7931 + i * 4 + j] < 3 ){
							app.have_item_list[i * 4 + 0] = (short)app.scr_hensu[7931 + i * 4 + j];
							app.have_item_list_max++;
						}
						else{
							app.have_item_list[i * 4 + tmp] = (short)app.scr_hensu[7931 + i * 4 + j];
							tmp++;
						}
					}
				}
			}
			get_party_effect( app,app.selUse,dt );
			app.selGrp = dt[0];
			app.selOptSta = dt[1];
			ace_equ_para_hosei(app);
		}
	}
	void menu_team_draw( GameLib app ){
		int i,j,x,y,w,pngid,pos,idx;
		if( app.genFlg == 0 ){
			draw_ptn( app,2,8,284 );
			draw_ptn( app,3,216,296 );
			draw_ptn( app,2,8,356 );
			// Three panels 224 pixels apart at x 48, 272 and 496. A panel index at or past
			// have_item_list_max draws an empty frame.
			for( i = 0;i < 3;i++ ){
				x = 48 + i * 224;
				y = 70;
				if( i < app.have_item_list_max ){
					__setColor( app,0xffffff );
					w = 1;
					pos = 4;
					if( ( i == app.selUse ) && ( app.sys_save[KEY_DIR_17] != 0 ) ){
						pos |= 16384;
						__setColor( app,0xffff00 );
					}
					draw_win_cur_area( app,x,y,174,200,pos,w,100,14 + i );
					drawString_sub( app,"チーム：" + get_str_large_num( app,i + 1,1 ),x + 88,y + KEY_DIR_2,9 );
					drawString_sub( app,get_chr_name( app,app.have_item_list[i * 4] ),x + 88,y + KEY_DIR_2 + 28,9 );
					draw_ptn_sub2( app,app.have_item_list[i * 4] + 400,x + 72,y + 78,200,200,0,100,100,0,0,0,0,0,0 );
					for( j = 1;j < 4;j++ ){
						if( app.have_item_list[i * 4 + j] >= 0 ){
							// Indices 19 and above use image 499 + (index - 19). Lower indices
							// compute the image from record fields 108, 21 and 107.
							if( app.have_item_list[i * 4 + j] >= 19 ){
								pngid = 499 + app.have_item_list[i * 4 + j] - 19;
							}
							else{
								idx = 4001 + app.have_item_list[i * 4 + j] * 130;
								pngid = 403 + app.scr_hensu[idx + 108] * KEY_DIR_2 * 2 + app.scr_hensu[idx + 21] * 2 + app.scr_hensu[idx + 107];
							}
							draw_ptn_sub2( app,pngid,x + KEY_DIR_8 + (j - 1) * KEY_DIR_ANA_ALL,y + 136,200,200,0,100,100,0,0,0,0,0,0 );
						}
					}
				}
				else{
					draw_win_cur_area( app,x,y,174,200,4,0,100,0 );
				}
			}
			__setColor( app,0xffffff );
			drawString_sub( app,"チーム",KEY_ALL_WORK_IDX,314,9 );
			drawString_sub( app,"確認したいチームを選択してください",468,314,9 );
		}
		else if( app.genFlg == 1){
			draw_ptn( app,2,8,284 );
			draw_ptn( app,3,216,296 );
			draw_ptn( app,2,8,356 );
			for( i = 1;i < 4;i++ ){
				x = 54;
				// Rows are 74 pixels apart at y 64, 138 and 212. A row whose slot and previous
				// slot are both empty gets pos 0, which matches the slot rule in menu_team_ctrl.
				y = 64 + ( i - 1 ) * ( 64 + 10 );
				int cl = 0;
				int pllId = app.have_item_list[app.selUse * 4 + i];
				w = 4;
				pos = 1;
				__setColor( app,0xffffff );
				setShadowColor( app,0 );
				if( ( app.selOdr == (i-1) ) && ( app.selSys == 0 ) && ( app.sys_save[KEY_DIR_17] != 0 ) ){
					__setColor( app,0xffff00 );
					w |= 16384;
				}
				if( ( pllId < 0 )&&( app.have_item_list[app.selUse * 4 + i - 1] < 0 ) ){
					pos = 0;
				}
				draw_win_cur_area( app,x,y,620,64,cl,0,w,pos,100,( app.dialogFlg == 0 ) ? 14 + ( i - 1 ) : 0 );
				if( pllId >= 0 ){
					idx = 4001 + pllId * 130;
					if( pllId >= 19 ){
						pngid = 499 + pllId - 19;
					}
					else{
						pngid = 403 + app.scr_hensu[idx + 108] * KEY_DIR_2 * 2 + app.scr_hensu[idx + 21] * 2 + app.scr_hensu[idx + 107];
					}
					draw_ptn_sub2( app,pngid,x + 76,y + KEY_DIR_SC_UP,200,200,0,100,100,0,0,0,0,0,0 );
					drawString_sub( app,get_chr_name( app,pllId ),x + 186,y + 20,9 );
					draw_ptn( app,67,x + 266,y + 24);
					draw_kazu( app,app.scr_hensu[idx + 12] + 1,1,x + 312,y + 26 );
					draw_ptn( app,68,x + 332,y + KEY_DIR_SC_UP );
					hp_mp_kazu_draw( app,chr_para_get( app,pllId,6 ),chr_para_get( app,pllId,8 ),x + 400,y + KEY_DIR_SC_UP,0,-1,0,0 );
					draw_ptn( app,69,x + 332,y + KEY_DIR_22 );
					hp_mp_kazu_draw( app,chr_para_get( app,pllId,7 ),chr_para_get( app,pllId,9 ),x + 400,y + KEY_DIR_22,1,-1,0,0 );
					setFont( 0,KEY_DIR_6 );
					set_font_kind( 1 );
					drawString_sub( app,get_chr_job_name( app,pllId ),x + 480,y + 10,9 );
					setFont( 0,KEY_DIR_10 );
					set_font_kind( 0 );
					draw_ptn( app,194,x + 418,y + KEY_DIR_24 );
					// The level for the current class is read at offset 72 plus the class at
					// offset 21. From 10 upward, pattern 245 is drawn instead of the experience
					// gauge, which shows the next requirement minus the value at offset 89 plus
					// the class.
					draw_kazu_img( app,app.scr_hensu[idx + 72 + app.scr_hensu[idx + 21]] + 1,1,x + 468,y + KEY_DIR_26,0,1 );
					if( app.scr_hensu[idx + 72 + app.scr_hensu[idx + 21]] + 1 >= 10 ){
						draw_ptn( app,245,x + 484,y + KEY_DIR_28 );
					}
					else{
						stat_gage_draw( app,job_next_exp_get( app,pllId,0,(int)-1 ) - app.scr_hensu[idx + 89 + app.scr_hensu[idx + 21]],job_next_exp_get( app,pllId,0 ,(int)-1 ),x + 484,y + KEY_DIR_28,2 );
					}
				}
				else if( ( pllId < 0 )&&( app.have_item_list[app.selUse * 4 + i - 1] >= 0 ) ){
					drawString_sub( app,"空き",x + 310,y + 20,9 );
				}
			}
			w = 4;
			pos = 1;
			__setColor( app,0xffffff );
			setShadowColor( app,0 );
			// The next-team button is highlighted when selSys is nonzero.
			if( ( app.selSys != 0 ) && ( app.sys_save[KEY_DIR_17] != 0 ) ){
				__setColor( app,0xffff00 );
				w |= 16384;
			}
			draw_win_cur_area( app,28,308,184,36,0,0,w,pos,100,17 );


			drawString_sub( app,"チーム" + get_str_large_num( app,app.selUse + 1,1 ),KEY_ALL_WORK_IDX,314,9 );
			__setColor( app,0xffffff );
			drawString_sub( app,"キャラクターを選択してください",468,314,9 );
			setFont( 0,KEY_DIR_6 );
			set_font_kind( 1 );
			if( app.selGrp >= 0 ){
				drawString_sub( app,"チーム効果：" + jinkei_setumei_tbl[app.selGrp],KEY_DIR_24,378,8 );
			}
			else{
				drawString_sub( app,"チーム効果：なし",KEY_DIR_24,378,8 );
			}
			if( app.selOptSta >= 0 ){
				drawString_sub( app,"チーム効果：" + jinkei_setumei_tbl[app.selOptSta],KEY_DIR_24,406,8 );
			}
			else{
				drawString_sub( app,"チーム効果：なし",KEY_DIR_24,406,8 );
				setFont( 0,KEY_DIR_10 );
				set_font_kind( 0 );
			}
		}
		else{
			// Phases 2 and 3 draw the candidate list. The phase 3 confirm window is drawn over it.
			draw_ptn( app,2,8,356 );
			draw_ptn( app,3,216,368 );
			draw_ptn( app,3,216,392 );
			__setColor( app,0xffffff );
			drawString_sub( app,"入れ替えるキャラクターを",468,372,9 );
			drawString_sub( app,"選んでください",468,400,9 );
			if( app.have_item_list[app.selUse * 4 + 1 + app.selOdr] >= 0 ){
				drawString_sub( app,get_chr_name( app,app.have_item_list[app.selUse * 4 + 1 + app.selOdr] ),KEY_ALL_WORK_IDX,386,9 );
			}
			party_sort_draw( app,app.shop_item_list,app.mnuMax,8,app.menu_idx_start,app.show_chr,KEY_DIR_7 );
			if( app.genFlg == 3 ){
				sel_window_draw( app,14,70,menu_sel_str_tbl[KEY_DIR_MOVE],menu_sel_ans_str_tbl[KEY_DIR_MOVE],2,app.selAsk,14,0 );
			}
		}
	}
}
