using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

public partial class gameSystem {

	void wep_name_draw(GameLib app, int list_idx, int x, int y, int col_mode, int mode)
	{
	}
	
	/// <summary>
	/// Returns the fixed limit 150 whatever state app holds.
	/// </summary>
	int get_now_wep_have_max(GameLib app)
	{
		return(150);
	}
	
	int add_have_wep_item(GameLib app, int item, int mode, params short[] para)
	{
		return -1;
	}
	
	int get_wep_param(GameLib app, int param_idx, int mode)
	{
		return -1;
	}
	
	int get_wep_param_chk(GameLib app, int param_idx, int mode)
	{
		return -1;
	}

	string get_have_wep_name_code(GameLib app, int list_idx, int mode)
	{
		return string.Empty;
	}
	
	void wep_option_draw(GameLib app, int x, int y, int param_idx, int mode)
	{
	}
	
	void wep_sort_list(GameLib app, short[] list, int start_idx, int sort_max)
	{
	}

	int get_have_wep_atk(GameLib app, int list_idx, int mode)
	{
		return(0);
	}
	
	/// <summary>
	/// Each character record starts at scr_hensu[4001 + chr*130], and slot 68 of it holds the
	/// equipped weapon id. Ids 115 to 174 take their base from wep_str_tbl. Characters 3 and up
	/// without such a weapon use the job formula instead. Characters 0 to 2 without one get no
	/// base. Mode 2 leaves out the base, and mode 0 adds four bonus slots on top.
	/// </summary>
	int get_equ_wep_atk(GameLib app, int chr, int mode)
	{
		int wep, up;
		int ret = 0;
		// For example, chr 1 gives cptr 4131, so the weapon id is read from scr_hensu[4199].
		int cptr=4001+chr*130;
			
		wep = app.scr_hensu[cptr+68];
		if((wep >= 115 && wep < 175) || chr >= 3) {
			if(mode != 2) {
				if(wep >= 115 && wep < 175) {
					ret += wep_str_tbl[wep-115];
				} else {
					// The job stat is scaled as a percentage, and integer division truncates: a
					// stat of 50 and a factor of 130 give 65. The value at slot 21 and the mode
					// select the factor through job_equ_rank.
					ret += job_equ_stat_tbl[app.scr_hensu[cptr+12]] * equ_par_tbl[job_equ_rank[app.scr_hensu[cptr+21]][mode]] / 100;
				}
			}
		}
		// Only mode 0 adds these bonus slots (48, 55, 62 and 66), so mode 1 is the base alone and
		// mode 2 is the bonuses alone.
		if(mode==0) {
			ret += app.scr_hensu[cptr+48]+app.scr_hensu[cptr+55]+app.scr_hensu[cptr+62]+app.scr_hensu[cptr+66];
		}
		return(ret);	
	}
	
	/// <summary>
	/// This variant reads flat per-character arrays: the weapon id at scr_hensu[514+chr] and the
	/// bonus values at 474, 562, 936 and 968 plus chr. The weapon range and the mode rules match
	/// the record-based version.
	/// </summary>
	int get_equ_wep_atk(GameLib app, int chr, int mode, int add_lv)
	{
		int wep, up;
		int ret = 0;
		
		wep = app.scr_hensu[514+chr];
		if(wep >= 115 && wep < 175 && mode != 2) {
			ret += wep_str_tbl[wep-115];
		}
		if(mode == 0) {
			ret += app.scr_hensu[474+chr] + app.scr_hensu[562+chr] + app.scr_hensu[936+chr] + app.scr_hensu[968+chr];
		}
		return(ret);
	}
	
	/// <summary>
	/// Gives the table strength of a weapon id that is passed in directly, so no character is read.
	/// The result is 0 for ids outside 115 to 174, and 0 for mode 2.
	/// </summary>
	int get_wep_atk(GameLib app, int wep, int param, int mode, int add_lv)
	{
		int up;
		int ret = 0;
		
		if(wep >= 115 && wep < 175 && mode != 2) {
			ret += wep_str_tbl[wep-115];
		}
		return(ret);	
	}
	
	/// <summary>
	/// In mode 0, characters 0 to 2 get the weapon base from slot 68. In any other mode they get
	/// armour defence from slot 69, where ids 175 to 244 index amr_def_tbl. Characters 3 and up
	/// always use the job formula, with mode choosing the column of job_equ_rank. A negative chr
	/// returns 0 without reading its record.
	/// </summary>
	int get_chr_equ_param(GameLib app, int chr, int mode)
	{
		int cptr = 4001+chr*130;
		int ret = 0;
		
		if(mode == 0) {
			if(chr >= 3) {
				ret = job_equ_stat_tbl[app.scr_hensu[cptr+12]] * equ_par_tbl[job_equ_rank[app.scr_hensu[cptr+21]][mode]] / 100;
			} else {
				if(chr >= 0) {
					if(app.scr_hensu[cptr+68] >= 115 && app.scr_hensu[cptr+68] < 175) {
						ret = wep_str_tbl[app.scr_hensu[cptr+68]-115];
					}
				}
			}
		} else {
			if(chr >= 3) {
				ret = job_equ_stat_tbl[app.scr_hensu[cptr+12]] * equ_par_tbl[job_equ_rank[app.scr_hensu[cptr+21]][mode]] / 100;
			} else {
				if(chr >= 0) {
					if(app.scr_hensu[cptr+69] >= 175 && app.scr_hensu[cptr+69] < 245) {
						ret = amr_def_tbl[app.scr_hensu[cptr+69]-175];
					}
				}
			}
		}
		
		return(ret);
	}
	
	/// <summary>
	/// Result codes: 0 means nothing happened. 1 means a slide was started, or one is already
	/// running while menu_pos_spd_x is non-zero. 2 means a forward flick on the last entry (sel ==
	/// max). 3 means a backward flick on entry 0. Callers turn 2 and 3 into a wrap through
	/// menu_flick_set. When max is 0 or less, flicks are ignored.
	/// </summary>
	int menu_flick_chk(GameLib app, int sel, int max)
	{
		int key, csr, trg, dir;
		int ret = 0;
		
		if(app.menu_pos_spd_x == 0) {
			key=drag_ctrl(0, out csr, out trg, out trg, out dir, out trg, true, KEY_DIR_1, 6);
			// A zero or KEY_DIR_5 result means no flick, so any leftover drag offset is snapped
			// back.
			if(key == 0 || key == KEY_DIR_5) {
				app.menu_pos_add_x = 0;
			} else if(max > 0) {
				if(key >= 10 && key <= KEY_DIR_SC_DN) {
					if(sel == max) {
						ret = 2;
					} else {
						app.menu_pos_add_x = 0;
						// A negative speed slides the page left, and menu_flick_ctrl then moves
						// sel forward by one step.
						app.menu_pos_spd_x = -1;
						ret = 1;
					}
				} else if(key >= 2 && key <= 5) {
					if(sel == 0) {
						ret = 3;
					} else {
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = 1;
						ret = 1;
					}
				} else {
				}
			}
		} else {
			ret = 1;
		}
		return(ret);
	}
	
	/// <summary>
	/// Each frame moves menu_pos_add_x toward the full page width of 720 in the menu_pos_spd_x
	/// direction. It returns 1 only on the frame the slide lands, after it has shifted sel.
	/// </summary>
	int menu_flick_ctrl(GameLib app, ref int sel, int add)
	{
		int ret = 0;
		
		if(app.menu_pos_spd_x != 0) {
			// a is the distance left to travel. The step is 85% of it, clamped to ±100. Tracing
			// spd -1 from offset 0: a=-720 gives a step of -100. Later, at offset -660, a=-60
			// gives -51, so the offset becomes -711. Next, a=-9 gives -7 by truncation, and
			// because -9 > -10 the slide finishes.
			int a = 720 * app.menu_pos_spd_x - app.menu_pos_add_x;
			int b = a * 85 / 100;
			if(b > 100) {
				b = 100;
			} else if(b < -100) {
				b = -100;
			}
			app.menu_pos_add_x += (short)b;
			// The test uses a from before this frame's step, so the last partial step is followed
			// by an immediate reset to 0.
			if((app.menu_pos_spd_x < 0 && a > -10) || (app.menu_pos_spd_x > 0 && a < 10)) {
				// Subtracting spd*add means speed -1 with add 1 raises sel by one, and speed +1
				// lowers it.
				sel = sel - (short)(app.menu_pos_spd_x * add);
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 0;
				ret = 1;
			}
		}
		
		return(ret);
	}
	
	/// <summary>
	/// Sets a jump target of jump_idx*disp_max and picks a slide direction. Without loop, the slide
	/// moves toward the target. With loop, the direction is reversed so the wrap keeps the user's
	/// flick direction. For example, flicking forward past the last slot calls this with target 0
	/// and loop 1: 0 is not above idx_start, so the speed becomes -1, a forward slide.
	/// </summary>
	void menu_flick_set(GameLib app, int jump_idx, int idx_start, int disp_max, int loop)
	{
		app.menu_flick_jump_idx = jump_idx * disp_max;
		if(app.menu_flick_jump_idx > idx_start) {
			if(loop == 0) {
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x= -1;
			} else {
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x= +1;
			}
		} else {
			if(loop == 0) {
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x= +1;
			} else {
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x= -1;
			}
		}
	}
	
	void menu_flick_init(GameLib app)
	{
		app.menu_pos_add_x = 0;
		app.menu_pos_spd_x = 0;
		// The value -1 marks that no wrap target is pending. menu_save_ctrl and menu_save_draw
		// both test for a value of 0 or more.
		app.menu_flick_jump_idx = -1;
		app.menu_flick_jump_csr = -1;
	}
	
	void draw_menu_back(GameLib app)
	{
		draw_menu_back_sub(app, 0);
	}
	
	/// <summary>
	/// Both modes draw the same two patterns. They differ only in the y position of the second one,
	/// 296 or 320.
	/// </summary>
	void draw_menu_back_sub(GameLib app, int mode)
	{
		if(mode==0) {
			draw_ptn_sub2(app,0,0,0x1C,100,100,0,100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app,1,0,296,100,100,0,100, 100, 0, 0, 0, 0, 0, 0);
		} else {
			draw_ptn_sub2(app,0,0,0x1C,100,100,0,100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app,1,0,320,100,100,0,100, 100, 0, 0, 0, 0, 0, 0);
		}
	}
	
	void title_menu_back(GameLib app)
	{
		// The backdrop is drawn while the menu is still animating or the title menu has not
		// finished.
		if(app.menu_act_time!=0 || app.title_menu_end_flg == 0){
			draw_menu_back(app);
		}
	}
	
	void title_menu_back_end(GameLib app)
	{
int tim = 0x2D;
	
	    // Phases KEY_DIR_11 and KEY_DIR_7 mean save or load was entered from the title, and then no menu
	    // title is drawn.
	    if(app.gamPha!=KEY_DIR_11 && app.gamPha!=KEY_DIR_7){
	    	menu_title_draw(app,254,4);
	    }
	}

	/* 前の画面情報を保存 */
	void menu_save_init(GameLib app)
	{
		// The selection state is backed up here so that menu_save_ret, or cancelling back to the
		// title in menu_save_ctrl, can restore the screen that opened this menu.
		app.sftKeyChg=3;
		app.bk_selNum=app.selNum;
		app.bk_selVec=app.selVec;
		app.bk_selMax=app.selMax;
		app.bk_selXlen=app.selXlen;
		app.bk_selLoopMode=app.selLoopMode;
		app.selSys=0;

		// The cursor starts from the stored value in sys_save[4]. It is reset to 0 below if it is
		// not below selEqu.
		app.menu_csr = app.sys_save[4];
		app.menu_idx_start = app.menu_csr;
		// Slot summaries are built before the first draw, and they are rebuilt after each save.
		save_item_make(app);
		if(app.title_jump==0){
			add_menu(menu_save_ctrl,menu_save_draw,menu_save_ret);
			app.sub_cock_draw_cancel_flg=1;
		} else {
			app.sftKeyChg2=0;
			// Coming from the title, the screen runs as a game phase instead of a pushed menu.
			// title_menu_back_end tests for this KEY_DIR_11 value.
			app.gamPha=KEY_DIR_11;
		}
		
		if(app.clr_save_flg!=0){
			app.sftKeyChg=9;
			app.sftKeyChg2=0;
		}
		if(app.taiken_save_flg!=0){		// 体験版セーブ
			app.sftKeyChg=9;
			app.sftKeyChg2=0;
		}

		app.genCnt=0;
		app.genFlg=0;
		
		app.selGrp = 1;
		app.selEqu = 3;
		
		// With selEqu set to 3, only cursor values 0 to 2 survive. A stored 3 or more starts at
		// slot 0.
		if(app.menu_csr >= app.selEqu) {
			app.menu_csr = 0;
		}

		app.menu_title="セーブ";
		menu_flick_init(app);
		page_window_touch_init(app);
		
		// Phase 0x0B is slot selection. menu_save_ctrl moves to 0x0C to confirm, then to 0x0D
		// after a successful save or 0x0E after a failed one.
		app.sys_menu_pha=0x0B;
	}
	
	/// <summary>
	/// Per-frame input handler for the save screen. It does nothing while the menu is animating or
	/// the title menu has ended. It branches on sys_menu_pha: selection with flick paging and an
	/// optional warning window, yes/no confirmation, and the result messages. The final block
	/// handles leaving back to the title.
	/// </summary>
	void menu_save_ctrl(GameLib app)
	{
		int ans=0,key,csr;
		long gtim,sgtim;
		int c, ret;
		int kflg = 0;
		int back_flg = 0;

		if(app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 || app.kakin_gatya_flg > 0) {
			app.cptDrw |= 0x4000000; // 特定メッセージ表示抑止
		}

		if(app.menu_act_time==0 && app.title_menu_end_flg == 0){
		    if(app.sys_menu_pha == 0x0B) {
				// The maximum passed is selEqu-1, which is 2. A flick past slot 2 wraps to slot 0,
				// and a flick before slot 0 wraps to slot 2.
				c = menu_flick_chk(app, app.menu_csr, app.selEqu-1);
				if(c == 0) {
				} else if(c == 2) {
					menu_flick_set(app, 0, app.menu_idx_start, 1, 1);
				} else if(c == 3) {
					menu_flick_set(app, app.selEqu-1, app.menu_idx_start, 1, 1);
				}
			
                // genCnt counts open warning windows. While one is shown, or while selGrp is 0
                // outside a title visit, no slot can be chosen and menu_sel stays -1.
                if(app.genCnt==0){ // 警告ウインドウは表示されていない
					if(app.selGrp!=0 || app.title_jump!=0) {
	            		app.menu_sel = menu_proc(app, app.menu_one_page_data,app.selEqu,app.selEqu,
		                            -1,-1,95,0,-1/*ｲﾆｼｬﾙ行*/,app.cur_col,-1,USER_KEY_BUTTON_MAX,0x03);
					} else {
		            	app.menu_sel = -1;
					}
                } else {
                	app.menu_sel = -1;
                }
                
                // This runs after menu_proc, so a slide that lands this frame moves menu_csr after
                // normal cursor input.
                c = menu_flick_ctrl(app, ref app.menu_csr, 1);
				
				if(c != 0) {
					if(app.menu_flick_jump_idx >= 0) {
						// On a wrap, the target index replaces the ±1 step that menu_flick_ctrl
						// already applied to menu_csr.
						app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
						app.menu_flick_jump_idx = -1;
					} else {
						app.menu_idx_start = app.menu_csr;
					}
				}
				
                // コマンド選択
				if(app.selGrp!=0 || app.title_jump!=0 || app.clr_save_flg!=0 || app.taiken_save_flg!=0 || app.genCnt!=0){
		            // Choosing a slot opens the confirmation with selAsk 1. That is the answer
		            // that does not save, because only selAsk 0 saves.
		            if(app.menu_sel!=-1 && (app.joyTrg & (0x100+0x200))==0 && app.genCnt==0){ // 警告ウインドウは今は表示しない
		                app.selAsk=1;
		                sel_ctrl_init(app,0,app.selAsk,2)  ;
		                app.sys_menu_pha = 0x0C;
						app.sftKeyChg = 3;
						app.sftKeyChg2 = 0;
		                app.joy_wait=3;
		            }

				    else if(app.genCnt!=0){ // 警告ウインドウ表示中
						// Touch input maps a screen-control key to answer index 0 or 1 by
						// subtracting 4. The first touch on the other answer only moves the cursor
						// (with a sound when touch_mode is 0). Touching the current answer, or any
						// change in touch mode, sets kflg and acts like a select press.
						if((app.joyCnt & (1+8+64+128+1024))==0 && (app.joyTrg & (0xC0000/*画面ｺﾝﾄﾛｰﾙ中心*/))!=0) {
						    ans=get_sc_key_idx(app.joyTrg & (0xC0000))-4;
							if(app.genFlg!=ans) {
								app.genFlg=(sbyte)ans;
								if(touch_mode == 0) {
								snd_req_sub(app,13,1);
								} else {
									kflg = 1;
								}
							} else {
								kflg = 1;
							}
						}
		                if((app.joyTrg & (0x100+0x400))!=0 || kflg!=0) {

		                    if((app.joyTrg & 0x400/*KEY_SELECT*/)!=0 || kflg!=0){
		                        snd_req_sub(app,0x0E,1);
		                        // Confirming answer 0 on the first warning sets gamPha to 5. Any
		                        // other answer closes one warning level, and the count is clamped
		                        // so it never goes below 0.
		                        if(app.genCnt==1 && app.genFlg==0){
		                           	app.gamPha=0x05;
		                        } else {
			                        if(app.clr_save_flg==0){
										app.sftKeyChg = 3;
									} else {
										app.sftKeyChg = 9;
										app.sftKeyChg2 = 0;
									}
			                        if(app.taiken_save_flg!=0){		// 体験版セーブ
										app.sftKeyChg=9;
										app.sftKeyChg2=0;
									}
									app.genCnt--;
									if(app.genCnt < 0) app.genCnt = 0;
		                        }
		                    } else {
		                        snd_req_sub(app,0x0F,1);
		                        if(app.clr_save_flg==0){
									app.sftKeyChg = 3;
								} else {
									app.sftKeyChg = 9;
									app.sftKeyChg2 = 0;
								}
		                        if(app.taiken_save_flg!=0){		// 体験版セーブ
									app.sftKeyChg=9;
									app.sftKeyChg2=0;
								}
								app.genCnt--;
								if(app.genCnt < 0) app.genCnt = 0;
		                    }
		                    
						} else if((app.joyCnt & (1+8))!=0 && app.genCnt<=2) {
							// Incrementing and masking with 1 toggles genFlg between 0 and 1.
							app.genFlg+=1;
							app.genFlg &= 1;
							snd_req_sub(app,13,1);
						}
						// Returning here skips the title-exit check at the end, so a press that
						// was used inside a deeper warning cannot also leave the screen.
						if(app.genCnt!=1) return; // 続けさせない
					}	
				}
		    } else if(app.sys_menu_pha == 0x0C) {
		    	// The game time is read once, and that snapshot is passed to both game_save calls.
		    	gtim=sgtim=now_get_game_time(app);
				if((app.joyTrg & (0xC0000/*画面ｺﾝﾄﾛｰﾙ中心*/))!=0) {
				    ans=get_sc_key_idx(app.joyTrg & (0xC0000))-4;
					if(app.selAsk!=ans) {
						app.selAsk=ans;
    					sel_ctrl_init(app,0,app.selAsk,2)  ;
						if(touch_mode == 0) {
						snd_req_sub(app,13,1);
						} else {
							kflg = 1;
						}
					} else {
						kflg = 1;
					}
				} else {
	                app.selAsk=sel_ctrl(app);
	            }
				if((app.joyTrg & 0x100/*KEY_SOFT1*/)!=0){
				    snd_req_sub(app,0x0f,1);
				    app.sys_menu_pha = 0x0B;
					// back_flg stops the title-exit block at the end from treating this same 0x100
					// press as a request to leave the save screen.
					back_flg = 1;
					if(app.clr_save_flg!=0){
						app.sftKeyChg=9;
					}
					app.sftKeyChg2=0;
				} else if((app.joyTrg & 0x400/*KEY_SELECT*/)!=0 || kflg!=0){
					app.sys_menu_pha = 0x0B;
					back_flg = 1;

					app.joy_wait=3;
					snd_req_sub(app,0x0e,1);
					if(app.clr_save_flg!=0 || app.taiken_save_flg!=0) {	// クリア後 or 体験版セーブ
						app.sftKeyChg=9;
					}
				    if(app.selAsk==0){
						// For shop or review visits outside the shop, these scr_hensu values are
						// cleared or set before saving. The values kept in keep_msg_game are
						// written back right after, so only the saved copy holds the temporary
						// values.
						if(app.kakin_jump_flg!=0 || app.review_flg != 0) {
							if(app.kakin_shop_flg == 0) {
								app.scr_hensu[7] = 1;
								app.scr_hensu[276] = 0;
								app.scr_hensu[277] = 0;
							}
						}

						app.startGameTime = currentTimeMillis();
						// Selections 0 to 2 save to slots 0 to 2, and higher selections are
						// shifted up by one. Slot 3 is then written unconditionally by the next
						// call.
						if(app.menu_sel < 3) {
					    	ret = game_save(app, sgtim, app.menu_sel);
						} else {
					    	ret = game_save(app, sgtim, app.menu_sel + 1);
						}
					    game_save(app, sgtim, 3);
					    save_item_make(app);
					    // A positive result from the chosen slot leads to the success message in
					    // phase 0x0D and sends analytics. Otherwise phase 0x0E shows the failure
					    // message.
					    if(ret > 0) {
					    	app.sys_menu_pha = 0x0D;
					    	analytics_item_send(app);
					    } else {
					    	app.sys_menu_pha = 0x0E;
					    }
					    menu_ret_cancel_flg = 1;

						if(app.kakin_jump_flg!=0 || app.review_flg != 0) {
							if(app.kakin_shop_flg == 0) {
								app.scr_hensu[276] = app.keep_msg_game[0];
								app.scr_hensu[277] = app.keep_msg_game[1];
								app.scr_hensu[7] = app.keep_msg_game[2];
							} else {
								app.kakin_shop_flg = 3;
							}
						}

				    } else {
					}
				}
			} else if(app.sys_menu_pha == 0x0E) {
				// Any of these keys closes the failure message and returns to slot selection. The
				// cancel key plays sound 0x0F, and the others play 0x0E.
				if((app.joyTrg & (_KEY_DIR_SOFT1 | _KEY_DIR_SELECT | 0x4000))!=0){
					if((app.joyTrg & 0x100/*KEY_SOFT1*/)!=0){
				        snd_req_sub(app,0x0f,1);
				    } else {
				        snd_req_sub(app,0x0e,1);
				    }
					if(app.clr_save_flg==0){
						app.sftKeyChg = 3;
					} else {
						app.sftKeyChg = 9;
					}
					if(app.taiken_save_flg!=0){		// 体験版セーブ
						app.sftKeyChg=9;
					}
			    	app.genCnt=0;
					app.sftKeyChg2=0;
				    app.sys_menu_pha = 0x0B;
					app.joy_wait=3;
					menu_ret_cancel_flg = 0;
					back_flg = 1;
					
					if(app.kakin_jump_flg!=0 || app.review_flg != 0) {
						if(app.kakin_shop_flg != 0) {
							app.kakin_shop_flg = 2;
						}
					}
				}
			} else {
				// This closes the success message. For shop or review visits, the phase is set to
				// 0x0B before menu_save_ret runs, so that it takes its exit branch and closes the
				// menu.
				if((app.joyTrg & (_KEY_DIR_SOFT1 | _KEY_DIR_SELECT | 0x4000))!=0){
					if((app.joyTrg & 0x100/*KEY_SOFT1*/)!=0){
				        snd_req_sub(app,0x0f,1);
				    } else {
				        snd_req_sub(app,0x0e,1);
				    }
					if(app.clr_save_flg==0){
						app.sftKeyChg = 3;
					} else {
						app.sftKeyChg = 9;
					}
					if(app.taiken_save_flg!=0){		// 体験版セーブ
						app.sftKeyChg=9;
					}
			    	app.genCnt=0;
					app.sftKeyChg2=0;
				    app.sys_menu_pha = 0x0B;
					app.joy_wait=3;
					menu_ret_cancel_flg = 0;
					back_flg = 1;
					
					if(app.kakin_jump_flg!=0 || app.review_flg != 0) {
						if(app.review_flg == 0) {
						interstitial_request_cancel_flg = 1;
						}
				    	menu_save_ret(app);
				    	if(app.review_flg == 0 && app.kakin_jump_flg != 3) {
							// For example, kakin_jump_flg 1 requests 6. A jump flag of 3, or a
							// review visit, requests nothing.
							kakin_req_flg = app.kakin_jump_flg+5;
							back_draw_cnt = 3;
						}
						app.selSys = 0;
						app.selGrp = 0;
						app.kakin_jump_flg = 0;
						if(app.kakin_shop_flg == 0) {
							app.mnuFlg = 0;
							app.cptDrw &= ~0x20;
							app.scr_hensu[7] = 0;
						} else {
							app.kakin_shop_flg = 1;
						}
						app.sftKeyChg = 3;
						app.sftKeyChg2 = 0;
						if(app.review_flg != 0) {
							review_jump_set(app);
						} else {
							app.menu_title = "ＤＲＰショップ";
						}
				    	kakin_sel_ctrl_init(app,app.selGrp);
					} else if(app.kakin_gatya_flg > 0) {
						// selItm 7 makes menu_save_ret keep kakin_gatya_flg, because it clears
						// that flag only when selItm is not 7.
						app.selItm = 7;
						interstitial_request_cancel_flg = 1;
				    	menu_save_ret(app);
						app.selOpt = 0;
						app.selEqu = 0;
						app.sftKeyChg = 3;
						app.sftKeyChg2 = 0;
						app.menu_title = "ＤＲＰショップ";
					}
				}
			}
		}
	
		// Cancelling back to the title applies only in the selection phase, with no warning open
		// and no sub-phase having used the press. After a clear save or a trial save, the press
		// instead opens the return-to-title warning, with genFlg 1 preselected.
		if(app.title_jump!=0 && app.menu_act_time==0 && back_flg == 0 && app.sys_menu_pha==0x0B && app.genCnt==0 && (app.joyTrg & 0x100/*KEY_SOFT1*/)!=0){
	        snd_req_sub(app,0x0F,1); 
			if(app.clr_save_flg==0 && app.taiken_save_flg==0){
				app.selNum=app.bk_selNum;
				app.selVec=app.bk_selVec;
				app.selMax=app.bk_selMax;
				app.selXlen=app.bk_selXlen;
				app.selLoopMode=app.bk_selLoopMode;
				// The saved game phase and music are restored, because a title visit runs as a
				// game phase rather than as a pushed menu.
				app.gamPha=app.bk_gamPha;
				bgm_req(app,app.bk_bgm);
			
				app.sftKeyChg=3;
				app.sftKeyChg2=0;

				if(app.title_jump!=0){
					app.sftKeyChg2=0x14;
					app.sync_time=0x37;
					app.mnuFlg&=~0x30;
					app.map_rewrite_flg=1;
					app.scr_hensu[7]=0;
				} 
				sel_ctrl_sub_init(app,1,app.selSys,5,1,1);

				app.title_jump=0;
			} else {
				app.genCnt=1;
				app.genFlg=1;

				app.sftKeyChg=3;
				app.sftKeyChg2=0;
			}
		}
	}
	
	/// <summary>
	/// Draws the header, the current save slot and the paging arrows. It then draws the overlay for
	/// the current phase: the warning, the confirmation, the failure or the success message.
	/// </summary>
	void menu_save_draw(GameLib app)
	{
		string[] ask_str = new string[2];
		int i, j, up;
		int c, d, dd, key;
		int max = 1;
		int dm = 0;
		int dm2 = 0;
		int xx, yy;

		int rank = 1;

		snd_on_off_chk(app);

		dd=app.menu_csr;
		menu_title_draw(app,254,4);
		window_draw(app, 76, 390, 556, 90, 4, 0, 100);
		__setColor(app, 0xFFFFFF);
		for(i=0; i<3; i++){
			_fillRect(214+i*138, 398, 4, 74);
		}
		draw_ptn(app,2,8,284);
		draw_ptn(app,3,216,296);
		draw_ptn(app,2,8,356);
		drawString_sub(app, "セーブ", KEY_ALL_WORK_IDX, 314, 9);
		drawString_sub(app, "使用したいデータを選んでください", 468, 314, 9);
		
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		
		// While a slide is in progress, drawing switches to a full-screen layer without clipping
		// and two slots are drawn: the current one and its neighbour, 720 pixels away.
		if(app.menu_pos_add_x != 0) {
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer], screen_ofx + dm, -screen_ofy + dm2, 720f, 480f, 360f, 240f);
			clip_enable_flg = false;
			dm -= 0 + screen_ofx;
			dm2 -= 0 + screen_ofy;
			max = 2;
		}
		
		for(j = 0; j < max; j++) {
			xx = dm + 360 + app.menu_pos_add_x;
			// A positive offset means the page slides right, so the neighbour is the previous
			// slot, drawn to the left. For example, cursor 1 at offset +300 draws slot 1 at 660
			// and slot 0 at -60, before screen offsets.
			if(j != 0 && app.menu_pos_add_x > 0) {
				rank = -1;
			}
			// During a wrap, the neighbour is the jump target rather than cursor ±1.
			if(app.menu_flick_jump_idx >= 0 && j > 0) {
				dd = app.menu_flick_jump_idx;
			} else {
				dd+=j*rank;
			}
			xx+=720*(j*rank);
			yy = dm2 + 0x1C+4;
			d=dd;
			save_item_draw(app, d, xx, yy, d);
		}
		
		if(app.menu_pos_add_x != 0) {
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer]);
			clip_enable_flg = true;
		}

		// The arrows sway by 0 to 3 pixels, changing every 4 ticks of sysTim. Each one gets a
		// touch region, 12 for the left arrow and 13 for the right.
		draw_ptn_sub2(app,0x3C,64-((app.sysTim/4)%4),100+40+16,100,100,0,100, 100,0, 0, 0, 0, 0, 0);
		sys_key_req(12,59,100+40,50, 60, 1, 2);
		
		draw_ptn_sub2(app,0x3D,636+((app.sysTim/4)%4),100+40+16,100,100,0,100, 100,0, 0, 0, 0, 0, 0);
		sys_key_req(13,631,100+40,50, 60, 1, 2);

		if(app.sys_menu_pha==0x0B) {
                // 警告ウインドウ表示中
			if(app.genCnt!=0) {
				// Only the first warning level has a window here.
				if(app.genCnt==1) {
		            /* ｳｨﾝﾄﾞｳ */
		            ask_str[0]="タイトルに戻りますか？";
		            ask_str[1]=string.Empty; // 空にすると終り

					fillRectRGB(0,0,720,480,0x7F000000,0,1);
		            sel_window_draw(app,14,70,ask_str,ask_str2,2,app.genFlg,KEY_DIR_4,0);
				}
			}
		} else if(app.sys_menu_pha==0x0C) {
		    /* ｳｨﾝﾄﾞｳ */
			if(app.sav_tmp_dat[app.menu_sel][0]!=0) {
				ask_str[0]="データ．"+get_str_large_num(app,app.menu_sel+1,1)+"を上書きしてセーブしますか？";
			} else {
				ask_str[0]="データ．"+get_str_large_num(app,app.menu_sel+1,1)+"にセーブしますか？";
			}
			ask_str[1]=string.Empty; // 空にすると終り
			fillRectRGB(0,0,720,480,0x7F000000,0,1);
		    sel_window_draw(app,8,138,ask_str,menu_sel_ans_str_tbl[6],2,app.selAsk,KEY_DIR_4,0);
		    // For gacha visits, a note is added under the question.
		    if(app.kakin_gatya_flg != 0) {
				__setColor(app,0xFFFFFF);
		    	drawString_sub(app,"(　　　　　　　　　　　　　　　　　　　　)",360,180,9);
				__setColor(app,0xFF7676);
		    	drawString_sub(app,"挑戦１回ごとにこのデータにセーブされます",360,180,9);
			}
		} else if(app.sys_menu_pha==0x0E) {
		    /* ｳｨﾝﾄﾞｳ */
		    fillRectRGB(0,0,720,480,0x7F000000,0,1);
		    window_draw(app,8,138,696,202,4,0,100);
			__setColor(app,0xFFFFFF);
			setShadowColor(app,0);			// 影色指定(ﾊﾟｯｹｰｼﾞ)
		    ask_str[0]="データ．"+get_str_large_num(app,app.menu_sel+1,1)+"にセーブできませんでした｡";
		    drawString_sub(app,ask_str[0],360,213,9);
		    
		    drawString_sub(app,"空き容量や設定等をご確認ください。",360,239,9);
				
			draw_ptn(app,63,664,304+((app.sysTim/4)%5));
			// The whole screen becomes touch region 14, so a tap anywhere closes the message.
			sys_key_req(14,-screen_ofx,-screen_ofy,screen_width,screen_height, 1, 2);
		} else {
		    /* ｳｨﾝﾄﾞｳ */
		    fillRectRGB(0,0,720,480,0x7F000000,0,1);
		    window_draw(app,8,138,696,202,4,0,100);
			__setColor(app,0xFFFFFF);
			setShadowColor(app,0);			// 影色指定(ﾊﾟｯｹｰｼﾞ)
			if(app.kakin_gatya_flg == 0) {
				ask_str[0]="データ．"+get_str_large_num(app,app.menu_sel+1,1)+"にセーブしました｡";
		    	drawString_sub(app,ask_str[0],360,226,9);
			} else {
				ask_str[0]="データ．"+get_str_large_num(app,app.menu_sel+1,1)+"にセーブしました｡";
		    	drawString_sub(app,ask_str[0],360,198,9);
		    	drawString_sub(app,"(　　　　　　　　　　　　　　　　　　　　　　　　　",360,226,9);
		    	drawString_sub(app,"　　　　　　　　　　　)",360,286,9);
				__setColor(app,0xFF7676);
				drawString_sub(app,"うんだめしに１回挑戦するたびにセーブが行われます。",360,226,9);
				drawString_sub(app,"データ破損を防ぐため、うんだめし中は電源を切ったり",360,SYS_KEY_BUTTON_ON,9);
				drawString_sub(app,"しないようお願いします ",360,286,9);
			}
			draw_ptn(app,63,664,304+((app.sysTim/4)%5));
			sys_key_req(14,-screen_ofx,-screen_ofy,screen_width,screen_height, 1, 2);
		}
	}
	
	/// <summary>
	/// Close handler for the save screen. In selection phase it restores the backed-up selection
	/// state, picks the next menu title and state (shop, review, gacha or system menu), requests an
	/// interstitial and closes the menu. In confirmation phase it only returns to selection. Other
	/// phases are left unchanged.
	/// </summary>
	void menu_save_ret(GameLib app)
	{
		kakin_point_henkou =false;

		if(app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 || app.kakin_gatya_flg > 0) {
			app.cptDrw |= 0x4000000; // 特定メッセージ表示抑止
		}

		if(app.sys_menu_pha==0x0B) {
		    app.selNum=app.bk_selNum;
		    app.selVec=app.bk_selVec;
			app.selMax=app.bk_selMax;
		    app.selXlen=app.bk_selXlen;
		    app.selLoopMode=app.bk_selLoopMode;
		    sel_ctrl_sub_init(app,1,app.selSys,5,5,1);

			app.sub_cock_draw_cancel_flg=0;

			// A shop flag of 2 returns to the shop with the selection kept in selOpt, selUse and
			// selSubMnu. selUse 0 chooses the purchase title.
			if(app.kakin_shop_flg == 2) {
				app.kakin_shop_flg = 1;
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if(app.selUse == 0) {
					app.menu_title = "購入";
				} else {
					app.menu_title = "ＤＲＰショップ";
				}
				app.review_flg = 0;
				app.kakin_jump_flg = 0;
				app.map_rewrite_flg = 1;

				app.selSys = app.selOpt;
				app.selGrp = app.selUse;
				app.selAsk = app.selSubMnu;
				kakin_sel_ctrl_init(app,app.selGrp);
				interstitial_request_cancel_flg = 1;
			} else if(app.review_flg != 0) {
				app.menu_title = "レビュー";
			} else if(app.kakin_gatya_flg > 0) {
				app.selSys = app.selOpt;
				app.selGrp = app.selUse;
				app.selAsk = app.selSubMnu;
				if(app.selItm != 7){
					app.kakin_gatya_flg=0;
				}
				app.menu_title = "ＤＲＰショップ";
				kakin_sel_ctrl_init(app,app.selGrp);
				interstitial_request_cancel_flg = 1;
			} else {
				app.menu_title="システム";
				app.selMnu=8;
				// The system menu reopens on entry 8, or on entry 9 when the shop flag is 3.
				if(app.kakin_shop_flg == 3) {
					app.selMnu=9;
				}
			}
			interstitial_request_flg = 1;
			interstitial_req(app, -1);
		    kill_menu();
		} else if(app.sys_menu_pha == 0x0C) {
			app.sys_menu_pha = 0x0B;
			
			if(app.clr_save_flg!=0){
				app.sftKeyChg = 9;
			}
			app.sftKeyChg2=0;
		}
	}
	
	/* 前の画面情報を保存 */
	void menu_load_init(GameLib app)
	{
		// The selection state is backed up for the load screen to restore, as on the save screen.
		app.bk_selNum=app.selNum;
		app.bk_selVec=app.selVec;
		app.bk_selMax=app.selMax;
		app.bk_selXlen=app.selXlen;
		app.bk_selLoopMode=app.selLoopMode;
		
		app.menu_csr = app.sys_save[4];
		// Unlike save, load uses selSys 1 and phase KEY_DIR_7, and from the title it runs as game phase
		// KEY_DIR_7.
		app.selSys=1;
		app.menu_idx_start = app.menu_csr;
		save_item_make(app);
		app.sftKeyChg = 3;
		app.genFlg=0;
		app.selGrp=1;

		if(app.title_jump==0){
			add_menu(menu_load_ctrl,menu_load_draw,menu_load_ret);
			app.sub_cock_draw_cancel_flg=1;
		} else {
			app.sftKeyChg2=0;
			app.gamPha=KEY_DIR_7;
			// Title visits run as game phase KEY_DIR_7, so menu_bup_img_set is called here instead
			// of pushing the menu.
			menu_bup_img_set(app);
		}

		app.selEqu = 3;
		
		// As with saving, a stored cursor of 3 or more starts at slot 0.
		if(app.menu_csr >= app.selEqu) {
			app.menu_csr = 0;
		}
		
		app.menu_title="ロード";
		menu_flick_init(app);
		// The load screen starts in phase 0x07, where the save screen starts in 0x0B.
		app.sys_menu_pha=0x07;
	}
}
