  /*
   * Drawing and input helpers for the in-game UI. They cover volume changes, pattern drawing with
   * size and position tweaks, frames built from nine pieces, the per-frame overlay of touch
   * buttons, menu buttons with their hit areas, full-width digit strings, analog scroll bars and
   * small table lookups. Most draw helpers pair a draw_ptn_sub2 or window_draw call with a
   * sys_key_req for the same rectangle, clearing app.sys_key_req_hosei_flg around the request and
   * setting it back to 1 afterwards. cock_waku_draw fades app.cock_draw_alpha in steps of 10 and
   * hands buttons to menu_ckpt_item_draw, which reads that same fade state. Pattern sizes come
   * from app.all_ptn, four ints per pattern.
   */
  using UnityEngine;
  using LNUI;
  using Slb;
  using Slb.AprDrv;

  public partial class gameSystem {
	  /// <summary>
	  /// Sets the volume of one channel, with vol as a percentage from 0 to 100 turned into 0.0 to
	  /// 1.0. idx must be 0, 1 or 2, or the array write throws.
	  /// </summary>
	  void snd_vol_chg_idx(int idx, float vol) {
		  // The two channels that are not being changed are passed to vol_set as -1.0.
		  float[] arr = { -1.0f, -1.0f, -1.0f };
		  arr[idx] = vol / 100.0f;

		  SndDrv.vol_set(arr[0], arr[1], arr[2]);

	      // 効果音のボリュームを下げた際に直後に効果音が再生された場合、prepare_voice()にかかってしまい処理落ちする様子
	      // そこで効果音のボリュームが下がったらしれっと効果音を停止してしまう
	      if (vol == 0.0f && idx == 0) {
	        // 制限付き打ち切り実行
	        SndDrv.se_stop(0);
	      }
    }
	  /// <summary>
	  /// Draws a pattern through draw_ptn with draw_cut_bai_flg and draw_pos_bai_flg forced to 0.
	  /// Both flags are restored afterwards, so callers keep their own settings for the next draw.
	  /// </summary>
	  void draw_ptn2(GameLib app, int ptn, int x, int y) {
	    int old_cut_bai_flg = draw_cut_bai_flg;
	    int old_pos_bai_flg = draw_pos_bai_flg;
	    draw_cut_bai_flg = 0;
	    draw_pos_bai_flg = 0;

	    draw_ptn(app, ptn, x, y);

	    draw_cut_bai_flg = old_cut_bai_flg;
	    draw_pos_bai_flg = old_pos_bai_flg;
	  }
	  /// <summary>
	  /// Centers a pattern horizontally on x. all_ptn holds four ints per pattern, and slot +2 is
	  /// the width (the same slot get_ptn_width reads). Only its low 16 bits are used here.
	  /// Example: a width of 120 moves x left by 60.
	  /// </summary>
	  void draw_ptn_center2(GameLib app, int ptn, int x, int y) {
	    int i = ptn * 4;
	    x -= (int)((app.all_ptn[i + 2] & 0xFFFF) / 2);

	    draw_ptn2(app, ptn, x, y);
	  }
	  /// <summary>
	  /// Draws a frame from pattern pieces: a stretched center block, stretched top, bottom, left
	  /// and right edges, and four corners at 100% scale. mode is a bit set that picks the tint,
	  /// the pattern set and which parts are skipped. Nothing is drawn unless mode shares a bit
	  /// with 6240.
	  /// </summary>
	  void window_draw3(GameLib app, int x, int y, int wh, int ht, int mode) {
	    int rgb_alpha = 100;
	    int color = 0;

	    // The 1048576 bit alternates the tint between KEY_DIR_ANA_ALL and twice that value,
	    // switching every 2 ticks of sysTim. The 32768 bit is checked afterwards, so it overrides
	    // either of the earlier choices.
	    if ((mode & 1048576) != 0) {
	      rgb_alpha = (KEY_DIR_ANA_ALL + (app.sysTim / 2 & 1) * KEY_DIR_ANA_ALL);
	    } else if ((mode & 16384) != 0) {
	      rgb_alpha = icade_col_par_get();
	    }
	    if ((mode & 32768) != 0) {
	      rgb_alpha = KEY_DIR_16;
	    }

        if ((mode & 6240) != 0) {
	      // The center stretches to fill wh-10 by ht-10 from a 52-pixel source, given as a
	      // percentage. The +0.009 guards against float error before truncation. Example: wh=114
	      // gives 104/52=2.0, so (2.009*100) truncates to 200.
	      float scaling_x_f = ((float)wh - 10) / 52;
	      float scaling_y_f = (float)(ht - 10) / 52;
	      int scaling_x = (int)((scaling_x_f + 0.009) * 100);
	      int scaling_y = (int)((scaling_y_f + 0.009) * 100);

	      int offset = 0;
	      int ptn_start = KEY_DIR_SC_DN;
	      // With the USER_KEY_BUTTON_MAX bit set, every edge and corner pattern shifts down by 9
	      // (for example 392 becomes 383) and the center uses 391. The test at 62 needs both the
	      // 16384 and 4096 bits; because 4096 also skips the edges, only the center changes in
	      // that case.
	      if ((mode & USER_KEY_BUTTON_MAX) != 0) {
	        offset = 9;
	        ptn_start = 391;
	      } else if ((mode & 20480) == 20480) {
	        ptn_start = 391;
	      }

	      if ((mode & 2048) == 0) { // 中心ブロック
	        draw_ptn_sub2(app, ptn_start, x + 5, y + 5, scaling_x, scaling_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
	      }

	      if ((mode & 4096) == 0) { // 側面ブロック
	        // Edge pieces stretch along one axis only. The horizontal scale comes from the frame
	        // width minus KEY_DIR_MAX, divided by a 4-pixel source, and the other axis stays at
	        // 100.
	        scaling_x_f = (wh - KEY_DIR_MAX) / 4f;
	        scaling_x = (int)((scaling_x_f + 0.009) * 100);
	        // 上下ブロック
	        draw_ptn_sub2(app, (393 - offset), x + KEY_DIR_14, y, scaling_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
	        draw_ptn_sub2(app, (398 - offset), x + KEY_DIR_14, y + ht - KEY_DIR_14, scaling_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);

	        scaling_y_f = (ht - KEY_DIR_MAX) / 4f;
	        scaling_y = (int)((scaling_y_f + 0.009) * 100);
	        // 左右ブロック
	        draw_ptn_sub2(app, (395 - offset), x, y + KEY_DIR_14, 100, scaling_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
	        draw_ptn_sub2(app, (396 - offset), x + wh - KEY_DIR_14, y + KEY_DIR_14, 100, scaling_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);

	        // 四隅ブロック
	        // 左上
	        draw_ptn_sub2(app, (392 - offset), x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
	        // 右上
	        draw_ptn_sub2(app, (394 - offset), x + wh-KEY_DIR_14, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
	        // 左下
	        draw_ptn_sub2(app, (397 - offset), x, y + (ht - KEY_DIR_14), 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
	        // 右下
	        draw_ptn_sub2(app, (399 - offset), x + (wh-KEY_DIR_14), y + (ht - KEY_DIR_14), 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
	      }
	    }
	  }
	  /// <summary>
	  /// Per-frame overlay: fades the touch buttons, draws the select button, the analog-stick
	  /// indicator, the top-right and A-auto buttons and the heal-all result window, and registers
	  /// their touch keys. It then draws the corner menu buttons chosen by app.c_menu_return[0] and
	  /// [1]. mode==1 takes a reduced branch for those corner buttons.
	  /// </summary>
	  void cock_waku_draw(GameLib app, int mode) {
	    int i;
	    int key_col = 100;
	    int key_waku_col = 100;
	    int key_req_x_ofs = 0;
	    int key_req_y_ofs = 0;
	    int key_req_wh = 0;
	    int key_req_ht = 0;
	    int key_draw_enable = 1;
	    int time_draw_enable = 1;
	    bool key_maskEnable;

	    key_draw_enable = 1;
	    time_draw_enable = 1;
	    // Buttons are hidden while an effect is waiting or running with certain draw_flg values.
	    // In phase KEY_DIR_SC_DN, if the current player has finished moving, the timed overlay is
	    // hidden as well.
	    if (app.efe_wait_pha != 0 || ((app.efe_draw_flg != 0) && (app.efe_draw_flg & 127) == 11) || (app.efe_draw_flg & 127) == KEY_DIR_SC_UP)
	    {
	      key_draw_enable = 0;
	    }
	    else if ((app.gamPha == KEY_DIR_SC_DN) && ((app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) != 0))
	    {
	      key_draw_enable = 0;
	      time_draw_enable = 0;
	    }
	    key_maskEnable = false;
	    // The overlay is drawn outside phase KEY_DIR_SC_DN. In that phase it is drawn only if no
	    // script lock, message wait or airship movement is active, or if scr_hensu[3] holds one of
	    // two values, or if an effect is waiting.
	    if ((app.gamPha != KEY_DIR_SC_DN)
	        || (!Scr_lock_chk(app) && (app.scr_msg_wait == 0)
	            && (app.air_ship_addy == 0) && (app.air_ship_obj_x == 0) && (app.air_ship_obj_y == 0))
	        || ((app.scr_hensu[3] == 14) || (app.scr_hensu[3] == KEY_DIR_1) || (app.efe_wait_pha != 0)))
	    {
          if (shared_data.key_spr_not_draw == 0 && time_draw_enable != 0) {

	        // 画面下部タッチカーソル表示(タッチON中 180px -> 0px)
	        if (app.heal_auto_pha == 0 ) {
	          // Fading runs only while a system-window key wait is pending, or while the window
	          // flags allow it (the bits named in the inline comments are clear and the other flag
	          // tests pass).
	          if ( shared_data.syswindow_key_on_wait > 0 || 
	               ( ((shared_data.sys_window_flg & ( 0x0001 |  //E_SYSWIN_FLG_WAIT
	                                                  0x0100     //E_SYSWIN_FLG_SYO_END
	                                                 )) == 0) &&
	                 ( (((shared_data.sys_window_flg & KEY_DIR_18) == 0) &&
	                    ((shared_data.sys_window_flg & KEY_DIR_2) != 0)) ||
	                   ((shared_data.sys_window_flg & KEY_DIR_ASTER) == 0) )
	                )
	             ) {
	            // Below the half-wait threshold, alpha drops by 10 per frame down to a floor of
	            // KEY_DIR_26. Otherwise it climbs by 10 back to 100. When alpha is already at 100,
	            // key_col keeps its initial 100.
	            if (app.cock_half_wait < KEY_DIR_26) {
	              if (app.cock_draw_alpha > KEY_DIR_26) {
	                app.cock_draw_alpha -= 10;
	              } else {
	                app.cock_draw_alpha = KEY_DIR_26;
	              }
	              key_col = app.cock_draw_alpha;
	            } else {
	              if (app.cock_draw_alpha != 100) {
	                if (app.cock_draw_alpha < 100) {
	                  app.cock_draw_alpha += 10;
	                } else {
	                  app.cock_draw_alpha = 100;
	                }
	                key_col = app.cock_draw_alpha;
	              }
	            }

	            // The user opacity setting in sys_save[KEY_DIR_30] is applied as a percentage.
	            // Example: fade 80 with a setting of 50 gives 40.
	            key_col = (key_col * app.sys_save[KEY_DIR_30]) / 100;

                int select_btn_type = select_btn_typ_get(app);
                if (select_btn_type!=0) {
                  key_req_x_ofs = 586 + disp_size_ofs;
                  key_req_y_ofs = 346 + screen_ofy;
                  select_btn_draw(app, select_btn_type, key_req_x_ofs, key_req_y_ofs, key_col);
                }
                
                // The analog-stick indicator is drawn when the stick setting is above 1 and
                // sys_save[KEY_DIR_17] is 0. A setting of 3 draws it at KEY_ALL_WORK_IDX percent
                // instead of 100.
                if (app.sys_save[KEY_DIR_14] > 1 && app.sys_save[KEY_DIR_17] == 0)
                {
                  key_req_x_ofs = KEY_DIR_16 + shared_data.key_disp_ofs[0].ofsX - disp_size_ofs;
                  key_req_y_ofs = 250 + shared_data.key_disp_ofs[0].ofsY + screen_ofy;
                  key_req_wh = 60;
                  int width = 100;
                  if (app.sys_save[KEY_DIR_14] == 3) {
                    width = KEY_ALL_WORK_IDX;
                  }

                  bool flg = false;
                  if (shared_data.key_deg != -1) { // 0〜7以外は中央表示
                    int anag_ptn = KEY_DIR_26;
                    // The current stick direction flags must equal one of these eight values
                    // exactly. Matching entries pick font sprite 3 to 6, in pairs of two. A
                    // key_deg of -1, or no match, falls back to sprite 2.
                    long[] analog_key_flg_tbl = new long[] { 0x40, 0x41, 0x01, 0x81, 0x80, 0x88, 0x08, 0x48 };
                    int[] dir_id = new int[] { 3, 3, 4, 4, 5, 5, 6, 6 };
                    for (i = 0; i < 8; i++) {
                      if (shared_data.analog_key_dir_flg == analog_key_flg_tbl[i]) {
                        int idx = dir_id[i];
                        SprReqSub(shared_data.sys_tex_font[idx],
                                  key_req_x_ofs, key_req_y_ofs, -1, -1,
                                  -1, -1, 0, 0, width, width, 0, -1, 0, key_col, 100);
                        flg = true;
                        break;
                      }
                    }
                  }
                  if (flg == false) {
                    SprReqSub(shared_data.sys_tex_font[2],
                              key_req_x_ofs, key_req_y_ofs, -1, -1,
                              -1, -1, 0, 0, width, width, 0, -1, 0, key_col, 100);
                  }
                }
	            // The pattern 723 button is drawn when sys_save[70] is set and ad_disable_chk
	            // returns false. Its touch key and iCade mapping are registered only while
	            // crack_flg is 0.
	            if (app.sys_save[70] != 0 && !ad_disable_chk())
                {
	              key_req_x_ofs = 572 + screen_ofx;
	              key_req_y_ofs = 8 - screen_ofy;
	              key_req_wh = key_req_ht = 69;
                  key_waku_col = 100;
                  if (shared_data.crack_flg == 0) {
                    sys_key_req(KEY_DIR_1, key_req_x_ofs, key_req_y_ofs, key_req_wh, key_req_ht, 1, E_TOUCH_REQ_KEY_DISABLE);
                    icase_joy_act_req(/* E_ICADE_RED_BUTTON */108, 0);
                  }

                  int key_ptn_ofs_x_w = 0;
                  int key_ptn_ofs_y_w = 0;
	              // While the key is held, the button shrinks to KEY_ALL_WORK_IDX percent and
	              // shifts by half the lost size so it stays centered. Example with a scale of 90
	              // and a width of 69: 69*90/100=62, then (69-62)/2=3.
	              if ((app.joy & key_idx_flg_tbl[KEY_DIR_1]) != 0) {
                    key_waku_col = KEY_ALL_WORK_IDX;
                    int width = get_ptn_width(app, 723); //E_PTN_IAP_BUTTON;
                    int height = get_ptn_height(app, 723); //E_PTN_IAP_BUTTON;
                    key_ptn_ofs_x_w = (width - width * key_waku_col / 100) / 2; 
                    key_ptn_ofs_y_w = (height - height * key_waku_col / 100) / 2;
                  }
		          draw_ptn_sub2(app, 723,
                                key_req_x_ofs + key_ptn_ofs_x_w, key_req_y_ofs + key_ptn_ofs_y_w,
                                key_waku_col, key_waku_col, 0, key_col,
                                100, 0, 0, 0, 0, 0, 0);
	            }
	            if (key_draw_enable != 0) {

	              // All four conditions must hold: the script flag and script variable are clear,
	              // no battle jump is active and the A-auto setting is on.
	              if ((app.scr_flg[KEY_DIR_1] == 0) //E_SCRES_NOWAY
	                  && (app.scr_hensu[261] == 0) //E_SCRVAR_BTL_JUMP
                      && (app.btl_jump == 0)
	                  && (app.sys_save[KEY_DIR_ALL] != 0)) { // A連
                    menu_ckpt_item_draw(app, 2/*E_MENU_CKPT_A_AUTO*/,
                                        646 + screen_ofx, 8 - screen_ofy, 3, 0, KEY_DIR_2);
                    icase_joy_act_req(/* E_ICADE_BLUE_BUTTON */106, 0);
	              }

		          if (app.sys_save[KEY_DIR_15] != 0) {
		            key_req_x_ofs = 646 + screen_ofx;
		            key_req_y_ofs = 136 - screen_ofy;
		            int key_ptn_ofs_x_w = 0;
		            int key_ptn_ofs_y_w = 0;
		            key_waku_col = 100;
		            if ((app.joy & key_idx_flg_tbl[KEY_DIR_3]) != 0) {
		              key_waku_col = KEY_ALL_WORK_IDX;
		              int width = KEY_DIR_MAX;
		              int height = KEY_DIR_MAX;
		              key_ptn_ofs_x_w = (width - width * key_waku_col / 100) / 2;
		              key_ptn_ofs_y_w = (height - height * key_waku_col / 100) / 2;
		            }
		            // The frame and icon use the same shrink percentage and centering offset. The
		            // touch rectangle stays at the full KEY_DIR_MAX size at the unshifted
		            // position, so pressing never shrinks the hit area.
		            window_draw(app, (key_req_x_ofs + key_ptn_ofs_x_w), (key_req_y_ofs + key_ptn_ofs_y_w), KEY_DIR_MAX * key_waku_col / 100, KEY_DIR_MAX * key_waku_col / 100, USER_KEY_BUTTON_MAX, 1, key_col);
		            draw_ptn_sub2(app, KEY_DIR_ANA_ALL4, (key_req_x_ofs + 7 + key_ptn_ofs_x_w), (key_req_y_ofs + 7 + key_ptn_ofs_y_w), key_waku_col, key_waku_col, 0, key_col, 100, 0, 0, 0, 0, 0, 0);
		            // The flag is cleared only for this one request and set back to 1 straight
		            // after, so later requests in the frame are not affected.
		            app.sys_key_req_hosei_flg = 0;
		            sys_key_req(KEY_DIR_3, key_req_x_ofs, key_req_y_ofs, KEY_DIR_MAX, KEY_DIR_MAX, 1, E_TOUCH_REQ_KEY_DISABLE);
		            app.sys_key_req_hosei_flg = 1;
		          }

	              pad_chg_draw(app, key_col);
	            }
	          }
	        }

	        // 全回復魔法情報表示
	        if (app.heal_auto_pha != 0) {
	          __setColor(app, 0xffffff);
	          if (app.heal_auto_pha == 1) {
	            sel_window_draw(app, 8, 138, menu_sel_str_tbl[5], menu_sel_ans_str_tbl[5], 2, app.selAsk, KEY_DIR_4, 0);
	          } else {
	            window_draw(app, 8, 138, 696, 202, 4, 0, 100);
	            setShadowColor(app, 0);
	            if (app.heal_auto_pha == 2) {
	              drawString_sub(app, "ＨＰを回復しました。", 360, 226, 9);
	            } else if (app.heal_auto_pha == 3) {
	              drawString_sub(app, "全員のＨＰはすでに最大値です！", 360, 226, 9);
	            } else if (app.heal_auto_pha == 4) {
	              drawString_sub(app, "回復魔法スキルを使用できるキャラがいません！", 360, 226, 9);
	            }
	            // sysTim/4%5 moves the OK mark down by 0 to 4 pixels, one step every 4 ticks.
	            draw_ptn(app, 63/*E_PTN_OK*/, 658, 288 + app.sysTim / 4 % 5);
	            sys_key_req(KEY_DIR_4, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, E_TOUCH_REQ_KEY_DISABLE);
	          }
	        }
	      }
	    }
	    // key_maskEnable depends only on key_draw_enable, not on whether the overlay block above
	    // actually ran.
	    if (key_draw_enable == 0) {
	      key_maskEnable = true;
	    }

	    // ゲーム中左上ボタン処理
	    if (key_maskEnable == false && app.air_ship_addy == 0 && app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0) {
	      // In C# && binds tighter than ||, so this reads as (no lock and no message wait) or
	      // (scr_hensu[3] is neither KEY_DIR_12 nor KEY_DIR_13).
	      if (Scr_lock_chk(app) == false && app.scr_msg_wait == 0 || (app.scr_hensu[3] != KEY_DIR_12 && app.scr_hensu[3] != KEY_DIR_13)) {
	        if (mode != 1) {
	          if (app.c_menu_return[0] != 0) {
	            // Outside phase KEY_DIR_20, or with a menu open, the buttons sit at the right-hand
	            // positions. Otherwise the else branch puts them in the top-left corner.
	            if (app.gamPha != KEY_DIR_20 || app.mnuFlg != 0) {
	              if (app.c_menu_return[0] == 3) { // E_CM_SETUMEI
	                if (app.gamPha == 57) {
	                  menu_ckpt_item_draw(app, 0, 644 + screen_ofx, 414, 2, 0, 8);
	                } else {
	                  menu_ckpt_item_draw(app, 0, 644, 414, 2, 0, 8);
	                }
	              } 
	              else if (app.c_menu_return[0] == 2 && twitter_req_stat == 0) { // E_CM_HAIKEI
	                menu_ckpt_item_draw(app, 1, 646 + screen_ofx, 200 - screen_ofy, 2, 0, 8);
	              } else if (app.c_menu_return[0] == 4) { //E_CM_CHG_BLD
	                menu_ckpt_item_draw(app, 0, 644, 414, 0, 0, 8);
	              } else if (app.c_menu_return[0] == 9) { //E_CM_PRESET_CHG
	                menu_ckpt_item_draw(app, 3, 644, 414, 2, 0, 8);
	              } else if (app.c_menu_return[0] == KEY_DIR_3) { // E_CM_PLY_DEBUG
				      // Double-touch detection is started once, the first time this state is
				      // drawn, and the hint text is drawn every frame.
				      if (!double_touch_chk_flg) {
					    double_touch_init(true);
					  }
					  
				      __setColor(app, 0x886688);
					  _drawString("ダブルタップでスキップ", 670, 6);
	              }
	            } else {
	              if (app.c_menu_return[0] == 3) {
	                menu_ckpt_item_draw(app, 0, 14 - disp_size_ofs, 6 - screen_ofy, 0, 0, 8);
	              }
	              else if (app.c_menu_return[0] == 2) {
	                menu_ckpt_item_draw(app, 1, 10 - screen_ofx, 4 - screen_ofy, 0, 0, 8);
	              } else if (app.c_menu_return[0] == 4) {
	                menu_ckpt_item_draw(app, 0, 14 - disp_size_ofs, 6 - screen_ofy, 0, 0, 8);
	              }
	            }
	          }
	          if (app.c_menu_return[1] != 0) {
	            // The value-5 button is shown only when sys_save[KEY_DIR_MAX] is set, and the
	            // iCade yellow button is mapped with it.
	            if (app.c_menu_return[1] == 5) { // E_CM_BNEW
	              if (app.sys_save[KEY_DIR_MAX] != 0) {
	                menu_ckpt_item_draw(app, KEY_DIR_21, 646 + screen_ofx, 72 - screen_ofy, 3, 0, 9);
	                icase_joy_act_req(/* E_ICADE_YELLOW_BUTTON */105, 0);
	              }
	            } else if (app.c_menu_return[1] == KEY_DIR_27) {
	              menu_ckpt_item_draw(app, 5/* E_MENU_CKPT_MNSTR_INFO */, KEY_DIR_4 - screen_ofx, 7 - screen_ofy, 3, 0, 9);
	            } else if (app.c_menu_return[1] == 6) {
	              menu_ckpt_item_draw(app, 7, 685, KEY_DIR_4, 3, 0, 9);
	            } else if (app.c_menu_return[1] == KEY_DIR_2 || app.c_menu_return[1] == 22) { // 22 捨てる
	              menu_ckpt_item_draw(app, 0, 685, KEY_DIR_4, 3, 0, 9);
	            }
	          }

	        } else {

	          if (app.c_menu_return[0] != 0 && app.c_menu_return[0] == 3) {
	            menu_ckpt_item_draw(app, 0, 644 + screen_ofx, 414 + screen_ofy, 2, 0, 8);
	          }
	          if (app.c_menu_return[1] != 0 && app.btl_pha != KEY_DIR_24 && app.btl_pha != 9 && app.btl_pha != 8 && app.btl_pha != KEY_DIR_MOVE) {
	          }
	        }
	      }
	    }
	  }
	  /// <summary>
	  /// Turns an int into a string of num_str_large digit glyphs, left-padded with the zero glyph
	  /// to at least zketa digits. The sign glyph is added in front and does not count toward
	  /// zketa. Trace: -42 with zketa 4 gives digits 2, 4, 0, 0, inserted at the front each time,
	  /// so "0042", then "－0042".
	  /// </summary>
	  string get_str_large_num(GameLib app, int data, int zketa) {
	    int i;
	    int q;
	    int r;
	    int minus = 0;

	    System.Text.StringBuilder numStringBuilder = new System.Text.StringBuilder();
	    if (data < 0) {
	      minus = 1;
	      data *= -1;
	    }
	    // The do-while writes at least one digit, so 0 with zketa 0 gives a single zero glyph.
	    do {
	      i = data % 10;
	      data /= 10;
	      numStringBuilder.Insert(0, num_str_large[i]);
	      if (zketa != 0) {
	        zketa--;
	      }
	    } while (data != 0 || zketa != 0);

	    if (minus != 0) {
	      numStringBuilder.Insert(0, "－");
	    }
	    return numStringBuilder.ToString();
	  }
	  /// <summary>
	  /// Same digit building as get_str_large_num for a long value, without the sign handling.
	  /// </summary>
	  string get_str_large_numL(GameLib app, long data, int zketa) {
	    long i;
	    long q;
	    long r;

	    System.Text.StringBuilder numStringBuilder = new System.Text.StringBuilder();

	    do {
	      i = data % 10;
	      data /= 10;
	      numStringBuilder.Insert(0, num_str_large[i]);
	      if (zketa != 0) {
	        zketa--;
	      }
	    } while (data != 0 || zketa != 0);
	    return numStringBuilder.ToString();
	  }
	  /// <summary>
	  /// Returns the number of decimal digits from 1 to 6. Values of 0 or less return 1, and
	  /// anything above 99999 returns 6, because the loop stops before the last table entry.
	  /// Example: 1234 stops at 9999 with i=3, so it returns 4.
	  /// </summary>
	  int get_num_keta(GameLib app, int data) {
	    int[] cmp = { 9, 99, 999, 9999, 99999, 999999 };
	    int i;

	    for (i = 0; i < cmp.Length - 1; i++) {
	      if (data <= cmp[i]) {
	        break;
	      }
	    }
	    return (i + 1);
	  }
	  /// <summary>
	  /// Draws one corner or menu button chosen by menu_item, and registers its hit area as touch
	  /// key key_req when key_req is non-zero. rgb_alpha here is the press-shrink percentage, not a
	  /// tint. alpha is the overlay fade times the user opacity setting.
	  /// </summary>
	  void menu_ckpt_item_draw(GameLib app, int menu_item, int x, int y, int menu_item_type, int menu_item_sel, int key_req) {
	    // アイテム系処理
	    int[] menu_item_tbl = new int[] { -1, -1, -1, -1, -1, -1 };

	    // Indexed by menu_item. Columns 0 and 1 are patterns chosen by the low bit of
	    // menu_item_sel. Column 2, when non-negative, indexes sftKeyTbl for a text label. Only the
	    // generic branch uses all three columns, and branches 2, 5, 8 and 9 read column 0.
	    int[][] menu_icon_ptn_tbl =
	    { 
	        new int[] {-1, -1, 3},  //E_MENU_CKPT_SETUMEI 
	        new int[] {-1, -1, -1},  //E_MENU_CKPT_HAIKEI 
	        new int[] {KEY_DIR_29, KEY_DIR_29, -1},  //E_MENU_CKPT_A_AUTO 
	        new int[] {-1, -1, -1}, //E_MENU_CKPT_CHG_BLD
	        new int[] {-1, -1, -1},  //E_MENU_CKPT_BNEW 
	        new int[] {KEY_DIR_MAX, KEY_DIR_MAX, KEY_DIR_27},  //E_MENU_CKPT_MNSTR_INFO 
	        new int[] {KEY_DIR_ANA_ALL3, KEY_DIR_ANA_ALL3, -1},  //E_MENU_CKPT_VOL 
	        new int[] {-1, -1, -1},  //E_MENU_CKPT_SP_VOL_DEF, 
	        new int[] {150, 150, KEY_DIR_SC_UP},  //E_MENU_CKPT_G_BTN_ICA_CHK
	        new int[] {118, 118, KEY_DIR_SC_DN},  //E_MENU_CKPT_SKIPBTN
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_09
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_0A
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_0B
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_0C
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_0D
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_0E
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_0F
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_10
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_11
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_12
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_13
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_14
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_15
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_16
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_17
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_18
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_19
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_1A
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_1B
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_1C
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_1D
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_1E
	        new int[] {-1, -1, -1}, // E_MENU_CKPT_1F
	        new int[] {-1, -1, -1}  // E_MENU_CKPT_21
	    };

	    int tmpColor;
	    int tsize;
	    int tsize2;
	    int alpha = 100;
	    int rgb_alpha = 100;
	    int xofs = 0;
	    int yofs = 0;
	    // 透明度とか
	    if (app.cock_half_wait < KEY_DIR_26) {
	      alpha = app.cock_draw_alpha;
	    } else {
	      if (app.cock_draw_alpha != 100) {
	        alpha = app.cock_draw_alpha;
	      }
	    }

	    alpha = (alpha * app.sys_save[KEY_DIR_30]) / 100;
	    // A held key shrinks the button to KEY_ALL_WORK_IDX percent. key_req 0 never shrinks it.
	    if (key_req != 0 && (app.joy & key_idx_flg_tbl[key_req]) != 0) {
	      rgb_alpha = KEY_ALL_WORK_IDX;
	    }

	    // These buttons are skipped entirely while soft_key_ret_hide is set. The icon tint comes
	    // from icade_col_par_get only when controller support is off.
	    if (menu_item == 0 || menu_item == 3) { // おはなしログ
	      if (app.soft_key_ret_hide == 0) {
	        if (rgb_alpha != 100) {
	          tsize = KEY_DIR_MAX;
	          xofs = (tsize - tsize * rgb_alpha / 100) / 2;
	          yofs = (tsize - tsize * rgb_alpha / 100) / 2;
	        }
	        if (app.sys_save[KEY_DIR_17] == 0) { // コントローラサポートと排他
	          tmpColor = icade_col_par_get();
	        } else {
	          tmpColor = 100;
	        }
	        window_draw(app, x + xofs, y + yofs, KEY_DIR_MAX * rgb_alpha / 100, KEY_DIR_MAX * rgb_alpha / 100, 4, 1, 100);
	        draw_ptn_sub2(app, KEY_DIR_ANA_ALL, x + 7 + xofs, y + 5 + yofs, rgb_alpha, rgb_alpha, 0, 100, tmpColor, 0, 0, 0, 0, 0, 0);

	        tsize = KEY_DIR_MAX;
	        tsize2 = KEY_DIR_MAX;
	        if (key_req != 0) {
	          app.sys_key_req_hosei_flg = 0;
	          sys_key_req(key_req, x, y, tsize, tsize2, 1, E_TOUCH_REQ_KEY_DISABLE);
	          app.sys_key_req_hosei_flg = 1;
	        }
	      }
	    } else if (menu_item == KEY_DIR_21) { // つぶやく
	      // With controller support on, the press shrink is cancelled for this button.
	      if (app.sys_save[KEY_DIR_17] != 0) { // コントローラサポートと排他
	        rgb_alpha = 100;
	      }
	      if (rgb_alpha != 100) {
	        tsize = KEY_DIR_MAX;
	        xofs = (tsize - tsize * rgb_alpha / 100) / 2;
	        yofs = (tsize - tsize * rgb_alpha / 100) / 2;
	      }
	      window_draw(app, x + xofs, y + yofs, KEY_DIR_MAX * rgb_alpha / 100, KEY_DIR_MAX * rgb_alpha / 100, USER_KEY_BUTTON_MAX, 1, alpha);
	      draw_ptn_sub2(app, KEY_DIR_ANA_ALL3, x + 7 + xofs, y + 7 + yofs, rgb_alpha, rgb_alpha, 0, alpha, 100, 0, 0, 0, 0, 0, 0); 

	      tsize = KEY_DIR_MAX;
	      tsize2 = KEY_DIR_MAX;
	      if (key_req != 0) {
	        app.sys_key_req_hosei_flg = 0;
	        sys_key_req(key_req, x, y, tsize, tsize2, 1, E_TOUCH_REQ_KEY_DISABLE);
	        app.sys_key_req_hosei_flg = 1;
	      }
        } else if (menu_item == 2) { // A連自動
	      if (rgb_alpha != 100) {
	        tsize = KEY_DIR_MAX;
	        xofs = (tsize - tsize * rgb_alpha / 100) / 2;
	        yofs = (tsize - tsize * rgb_alpha / 100) / 2;
	      }
	      window_draw(app, x + xofs, y + yofs, KEY_DIR_MAX * rgb_alpha / 100, KEY_DIR_MAX * rgb_alpha / 100, USER_KEY_BUTTON_MAX, 1, alpha);
	      draw_ptn_sub2(app, menu_icon_ptn_tbl[menu_item][0], x + 7 + xofs, y + 7 + yofs, rgb_alpha, rgb_alpha, 0, alpha, 100, 0, 0, 0, 0, 0, 0); 

	      tsize = KEY_DIR_MAX;
	      tsize2 = KEY_DIR_MAX;
	      if (key_req != 0) {
	        app.sys_key_req_hosei_flg = 0;
	        sys_key_req(key_req, x, y, tsize, tsize2, 1, E_TOUCH_REQ_KEY_DISABLE);
	        app.sys_key_req_hosei_flg = 1;
	      }
        } else if (menu_item == 5) { // モンスターインフォ
	      if (rgb_alpha != 100) {
	        tsize = KEY_DIR_MAX;
	        xofs = (tsize - tsize * rgb_alpha / 100) / 2;
	        yofs = (tsize - tsize * rgb_alpha / 100) / 2;
	      }
	      // This button ignores the fade and uses only the user opacity setting, so it never dims
	      // with the overlay.
	      window_draw(app, x + xofs, y + yofs, KEY_DIR_MAX * rgb_alpha / 100, KEY_DIR_MAX * rgb_alpha / 100, USER_KEY_BUTTON_MAX, 1, 100 * app.sys_save[KEY_DIR_30] / 100);
	      draw_ptn_sub2(app, menu_icon_ptn_tbl[menu_item][0], x + 7 + xofs, y + 7 + yofs, rgb_alpha, rgb_alpha, 0, 100 * app.sys_save[KEY_DIR_30] / 100, 100, 0, 0, 0, 0, 0, 0); 

	      tsize = KEY_DIR_MAX;
	      tsize2 = KEY_DIR_MAX;
	      if (key_req != 0) {
	        app.sys_key_req_hosei_flg = 0;
	        sys_key_req(key_req, x, y, tsize, tsize2, 1, E_TOUCH_REQ_KEY_DISABLE);
	        app.sys_key_req_hosei_flg = 1;
	      }
	    } else if (menu_item == 9 || menu_item == 8) {
	      // Drawn at 100% with no shrink. The hit area is the pattern's own size, which is 0 by 0
	      // if its image is not loaded.
	      draw_ptn_sub2(app, menu_icon_ptn_tbl[menu_item][0], x, y, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0); 

	      tsize = get_ptn_width(app, menu_icon_ptn_tbl[menu_item][0]);
	      tsize2 = get_ptn_height(app, menu_icon_ptn_tbl[menu_item][0]);

	      if (key_req != 0) {
	        sys_key_req(key_req, x, y, tsize, tsize2, 1, E_TOUCH_REQ_KEY_DISABLE);
	      }
	    } else if (menu_item != 1) { // コンフィグの歯車
	      tsize = tsize2 = 0;
	      if (menu_item_tbl[menu_item_type] >= 0) {
	        draw_ptn(app, menu_item_tbl[menu_item_type], x, y);
	        tsize = get_ptn_width(app, menu_item_tbl[menu_item_type]);
	        tsize2 = get_ptn_height(app, menu_item_tbl[menu_item_type]);
	      }
	      if (menu_icon_ptn_tbl[menu_item][menu_item_sel & 1] >= 0) {
	        draw_ptn(app, menu_icon_ptn_tbl[menu_item][menu_item_sel & 1], x, y);
	        if (menu_icon_ptn_tbl[menu_item][2] >= 0) {
              __setColor(app, 0xffffff);
              setHutiColor(app, 0);
	          drawString_sub(app, sftKeyTbl[menu_icon_ptn_tbl[menu_item][2]], x + KEY_DIR_ANA_ALL, y + KEY_DIR_14, 9);
	        }

	        tsize = get_ptn_width(app, menu_icon_ptn_tbl[menu_item][menu_item_sel & 1]);
	        tsize2 = get_ptn_height(app, menu_icon_ptn_tbl[menu_item][menu_item_sel & 1]);
	      }
	      if (key_req != 0) {
	        sys_key_req(key_req, x, y, tsize, tsize2, 1, E_TOUCH_REQ_KEY_DISABLE);
	      }
	    } else { // 設定等
	      if (rgb_alpha != 100) {
	        tsize = KEY_DIR_MAX;
	        xofs = (tsize - tsize * rgb_alpha / 100) / 2;
	        yofs = (tsize - tsize * rgb_alpha / 100) / 2;
	      }
	      window_draw(app, x + xofs, y + yofs, KEY_DIR_MAX * rgb_alpha / 100, KEY_DIR_MAX * rgb_alpha / 100, USER_KEY_BUTTON_MAX, 1, alpha);
	      draw_ptn_sub2(app, KEY_DIR_ANA_ALL2, x + 7 + xofs, y + 7 + yofs, rgb_alpha, rgb_alpha, 0, alpha, 100, 0, 0, 0, 0, 0, 0);

	      app.sys_key_req_hosei_flg = 0;
	      sys_key_req(8, x, y, KEY_DIR_MAX, KEY_DIR_MAX, 1, E_TOUCH_REQ_KEY_DISABLE);
	      app.sys_key_req_hosei_flg = 1;
	    }
	  }
      /// <summary>
      /// app.all_idx maps a pattern to its image slot. A slot holding -1 in shared_data.all_img
      /// returns 0, which callers use to tell that the image is absent. Otherwise the width is read
      /// from slot +2 of the pattern's four ints in app.all_ptn.
      /// </summary>
      int get_ptn_width(GameLib app, int ptn) {
        int fptn = ptn * 4;
        int al_no = app.all_idx[ptn];
        if (shared_data.all_img[al_no] == -1) {
          return 0; // 0で処理を行うところがあり、使用中かそうでないかの判定を行なっている
        } else {
          return (app.all_ptn[fptn + 2]);
        }
      }
      /// <summary>
      /// Same lookup as get_ptn_width, reading slot +3 for the height.
      /// </summary>
      int get_ptn_height(GameLib app, int ptn) {
        int fptn = ptn * 4;
        int al_no = app.all_idx[ptn];
        if (shared_data.all_img[al_no] == -1) {
          return 0; // 0で処理を行うところがあり、使用中かそうでないかの判定を行なっている
        } else {
          return (app.all_ptn[fptn + 3]);
        }
      }

      /// <summary>
      /// Draws a frame with window_draw3 and registers the same rectangle as a touch key. The long
      /// key is cast to int for sys_key_req.
      /// </summary>
      void draw_win_cur_area(GameLib app, int x, int y, int wh, int ht, int mode, long key_req) {
        window_draw3(app, x, y, wh, ht, mode);

        if (key_req != 0) {
          app.sys_key_req_hosei_flg = 0;
          sys_key_req((int)key_req, x, y, wh, ht, 1, E_TOUCH_REQ_KEY_DISABLE);
          app.sys_key_req_hosei_flg = 1;
        }
      }
	  /// <summary>
	  /// Like the overload above, but the frame comes from window_draw with a color and tint.
	  /// </summary>
	  void draw_win_cur_area(GameLib app, int x, int y, int wh, int ht, int mode, int col, int rgb_alpha, long key_req) {
	    window_draw(app, x, y, wh, ht, mode, col, rgb_alpha);

	    if (key_req != 0) {
	      app.sys_key_req_hosei_flg = 0;
	      sys_key_req((int)key_req, x, y, wh, ht, 1, E_TOUCH_REQ_KEY_DISABLE);
	      app.sys_key_req_hosei_flg = 1;
	    }
	  }
	  /// <summary>
	  /// Moves the touch rectangle by key_ofsx and key_ofsy, while the frame stays at x, y.
	  /// </summary>
	  void draw_win_cur_area(GameLib app,int x, int y, int wh, int ht, int key_ofsx, int key_ofsy, int mode, int col, int rgb_alpha, long key_req)
	  {
	    window_draw(app, x, y, wh, ht, mode, col, rgb_alpha);

	    if( key_req != 0 )
	    {
	      app.sys_key_req_hosei_flg = 0;
	      sys_key_req( (int)key_req, x+key_ofsx, y+key_ofsy, wh, ht, 1, E_TOUCH_REQ_KEY_DISABLE);
	      app.sys_key_req_hosei_flg = 1;
	    }
	  }
	  /// <summary>
	  /// Returns how many of the two status bits SYS_KEY_BUTTON_OFF and SYS_KEY_BUTTON_MOVE_END are
	  /// set. Separately, it draws the ran_ijyou_str name for each of the first two ijyou_tbl bits
	  /// found, side by side. The count does not depend on what was drawn.
	  /// </summary>
	  int sys_stat_ico_draw_sub(GameLib app, int x, int y, int stat, int mode, int scale) {
	    int icon_cnt = 0;
	    if ((stat & SYS_KEY_BUTTON_OFF) != 0) {
	      icon_cnt++;
	    }
	    if ((stat & SYS_KEY_BUTTON_MOVE_END) != 0) {
	      icon_cnt++;
	    }

	    int next_x = x;
	    int next_y = y;
	    // どく, まひ の順に横へ (アイコンの絵がないので ran_ijyou_str の名前)
	    for (int i = 0; i < 2; i++) {
	      if ((stat & ijyou_tbl[i]) != 0) {
	        drawString_sub(app, ran_ijyou_str[i], next_x, next_y, 0);
	        // Names step 48 pixels apart, scaled as a percentage. Example: scale 50 gives 24
	        // pixels.
	        next_x += 48 * scale / 100;
	      }
	    }
	    return (icon_cnt);
	  }
	  /// <summary>
	  /// Returns the index of the first sc_key_tbl entry that shares a bit with key, or -1 if none
	  /// does.
	  /// </summary>
	  int get_sc_key_idx(long key) {
	    int i;
	    int result = -1;

	    for (i = 0; i < sc_key_tbl.Length; i++) {
	      if ((key & sc_key_tbl[i]) != 0) {
	        result = i;
	        break;
	      }
	    }
	    return result;
	  }
	  /// <summary>
	  /// keySta is offset by 14 before it indexes sc_key_tbl. The result ORs keyCnt consecutive
	  /// entries together. Example: keySta 16 with keyCnt 3 combines entries 2, 3 and 4.
	  /// </summary>
	  long tap_key_get(int keySta, int keyCnt) {
	    keySta -= 14;
	    long tap_key = 0;
	    for (int i = keySta; i < (keySta + keyCnt); i++) {
	      tap_key |= sc_key_tbl[i];
	    }
	    return tap_key;
	  }
	  /// <summary>
	  /// Masks trg to the key range, then turns the table index into a 0-based position within that
	  /// range. When no key in the range is pressed, the result is -1-(keySta-14), for example -3
	  /// when keySta is 16, so any negative value means no key.
	  /// </summary>
	  int get_tap_key_idx(long trg, int keySta, int keyCnt) {
	    int idx = get_sc_key_idx(trg & tap_key_get(keySta, keyCnt)) - (keySta - 14);
	    return idx;
	  }
	  /// <summary>
	  /// Each index has two entries, and size_flg 1 picks the second. Any other value picks the
	  /// first.
	  /// </summary>
	  int get_mon_image_size(int idx, int size_flg) {
	    int cpos = 0;
	    if (size_flg == 1) { // high
	      cpos = 1;
	    }
	    return monster_image_size[idx * 2 + cpos];
	  }
	  int get_sys_image_size(int idx, int size_flg) {
	    int cpos = 0;
	    if (size_flg == 1) { // high
	      cpos = 1;
	    }
	    return image_file_size[idx * 2 + cpos];
	  }
	  void menu_bup_img_set(GameLib app) {

      }
	  void menu_bup_sub_img_del(GameLib app) {

	  }
	  void menu_bup_img_reset(GameLib app) {
	    for (int i = 4; i < 6; i++) {
	      int tno = app.scr_hensu[269 + i];
	      switch (tno) {
	      case 0:
	        break;
	      case 1:
	        break;
	      case 2:
	        break;
	      case 3:
	        break;
	        }
	    }
	  }
	  void menu_bup_img_delete(GameLib app) {

	  }
	  /// <summary>
	  /// An rgb_alpha above 100 draws the pattern normally and then adds a second F_COL pass at
	  /// 70/70 over it. The hit area is the pattern size times scale percent, plus the extra ofw
	  /// and ofh. Example: width 80 at scale 150 gives 120+ofw.
	  /// </summary>
	  void draw_menu_icon_button(GameLib app, int ptn, int x, int y, int scale, int key_req, int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh) {
	    if (rgb_alpha <= 100) {
	      draw_ptn_sub2(app, ptn, x, y, scale, scale, (int)E_DRAW_TYPE.DRAW_TYPE_NORMAL,
		                alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
	    } else {
	      draw_ptn_sub2(app, ptn, x, y, scale, scale, (int)E_DRAW_TYPE.DRAW_TYPE_NORMAL,
		                alpha, 100, 0, 0, 0, 0, 0, 0);
	      draw_ptn_sub2(app, ptn, x, y, scale, scale, (int)E_DRAW_TYPE.DRAW_TYPE_F_COL, 
						    70, 70, 0, 0, 0, 0, 0, 0);
	    }

	    if (key_req != 0) {
	      int ptn_width = get_ptn_width(app, ptn) * scale / 100;
	      int ptn_height = get_ptn_height(app, ptn) * scale / 100;

	      sys_key_req(key_req, x + ofx, y + ofy, ptn_width + ofw, ptn_height + ofh, 1, E_TOUCH_REQ_KEY_DISABLE);
	    }
	  }
	  /// <summary>
	  /// Returns the stick gauge position along the bar, y for mode 0 and x otherwise, relative to
	  /// start and the screen offset. It is clamped to the range 0 to dist.
	  /// </summary>
	  int get_analog_item_bar_cur_pos(GameLib app, int start, int dist, int mode, int ana_key_idx) {
	    int now_pos;
	    if (mode == 0) {
	      now_pos = shared_data.analog_gage_y_w[ana_key_idx] - start - screen_ofy;
	    } else {
	      now_pos = shared_data.analog_gage_x_w[ana_key_idx] - start - screen_ofx;
	    }

	    if (now_pos < 0) {
	      now_pos = 0;
	    } else if (now_pos > dist) {
	      now_pos = dist;
	    }

	    return (now_pos);
	  }
	  /// <summary>
	  /// Draws a vertical scroll bar: a top cap, a middle piece stretched to nearly all_ht, and a
	  /// bottom cap 8 pixels from the end. The fill and thumb are scaled with 65535 as fixed point.
	  /// Example: now_pos 50, base_ht-disp_ht 100, all_ht 208 (bar_max 200) gives 32767*200/65535 =
	  /// 99 pixels of fill.
	  /// </summary>
	  void draw_item_bar_analog(GameLib app, int x, int y, int all_ht, int base_ht, int disp_ht, int now_pos) {
	      int bar_max = all_ht - (8);
	      draw_ptn(app, 178/*E_PTN_BAR_UP*/, x, y);
	      draw_ptn_sub2f(app, 179/*E_PTN_BAR_MID*/, x, y + 8, 1.0f, (float)(all_ht - KEY_DIR_2) / get_ptn_height(app, 179/*E_PTN_BAR_MID*/), 0, 100, 100, 0, 0, 0, 0, 0, 0);
	      draw_ptn(app, 180/*E_PTN_BAR_DOWN*/, x, y + all_ht - (8));

	      if (base_ht > disp_ht) {
	        int bar_mul = (now_pos * 65535) / (base_ht - disp_ht);
	        bar_mul *= bar_max;
	        __setColor(app, 0xff9000);
	        _fillRect(x + (4), y + (4), (8), (bar_mul / 65535));

	        draw_ptn_sub(app, 184/*E_PTN_SC_BAR*/, x - 10, y + (bar_mul / 65535) - KEY_DIR_2, 100, 100, 0);
            
            sys_key_req( KEY_DIR_ANA_ALL3, x - KEY_DIR_3, y - KEY_DIR_31, 63, all_ht + 90, 1, E_TOUCH_REQ_KEY_DISABLE);
	      } else {
	        __setColor(app, 0xff9000);
	        _fillRect(x + (4), y + (4), (8), (all_ht - (8)));
	      }
	  }
	  /// <summary>
	  /// Turns the stick position into a first visible list index that is aligned to a row start of
	  /// retu items. dist, retu and next_dist must be non-zero, or the divisions throw.
	  /// </summary>
	  void analog_item_start_idx_move(GameLib app, int ana_key_idx, int start, int dist, int next_dist, int mode, int list_max, int disp_max, int retu, ref int idx_start)
	  {
		int now_pos = get_analog_item_bar_cur_pos(app, start, dist, mode, ana_key_idx);
		now_pos = now_pos * 65535 / dist;

		// lpos counts the items past the first screen, where disp_max-retu is the visible count
		// minus one row. Example: list_max 30, disp_max 12 and retu 3 give 21, so 7 rows can be
		// scrolled.
		int lpos = list_max - (disp_max - retu);
		if (lpos < 0) {
			lpos = 0;
		}
	      
		// The fraction of 65535 scales the scrollable rows times the row pitch, and dividing by
		// the pitch gives a whole row. Example continued: a fraction of 32767 with pitch 40 gives
		// 280*32767/65535=139, so row 3 and index 9.
		now_pos = (lpos / retu) * next_dist * now_pos / 65535;
		idx_start = (now_pos / next_dist) * retu;

		// At full travel the result is 7 rows, index 21, and 21+12 exceeds 30. It is then clamped
		// to (30+2)/3*3-12 = 18, which puts the rounded-up list end at the bottom row. Negative
		// results become 0.
		if (idx_start + disp_max > list_max) {
			idx_start = (list_max + retu - 1) / retu * retu - disp_max;
			if (idx_start < 0) {
				idx_start = 0;
			}
		}
	  }
	  /////////////////////////////////////////////////
	  // 特技系アレンジ表示
	  /////////////////////////////////////////////////

	  int skill_zoku_get(int skill_no) {
	    // Finds which of the three ranges from skl_start_tbl and skl_max_tbl contains skill_no.
	    // The start is inclusive and the end exclusive. If ranges overlap, the last match wins,
	    // and no match returns 0.
	    int i;
	    int zk = 0;
	    for (i = 0; i < 3; i++) {
	      if (skl_start_tbl[i] <= skill_no && skl_start_tbl[i] + skl_max_tbl[i] > skill_no) {
	        zk = i;
	      }
	    }
	    return zk;
	  }

      /// <summary>
      /// Sets the key display offset. 9999 leaves that axis unchanged, and other values are stored
      /// as short.
      /// </summary>
      void key_pos_chg(int ofx, int ofy) {
        if (ofx != 9999) {
          shared_data.key_disp_ofs[0].ofsX = ((short)ofx);
        }
        if (ofy != 9999) {
          shared_data.key_disp_ofs[0].ofsY = ((short)ofy);
        }
      }
  }
