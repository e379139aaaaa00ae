/*
 * Runs the arena entry menu, the message history buffer with its scrolling viewer, and a
 * purchase-limit check. tougijyou_ctrl advances a small state machine held in app.selGrp (0 arena
 * list, 1 rank list, 2 pay-and-join question, 3 not-enough-gold notice), and tougijyou_draw
 * renders whichever state is current from the same selEqu, selMnu and selAsk cursors.
 * msg_rireki_set moves non-blank lines into a bounded history array that msg_rireki_init empties.
 * rireki_init positions the view, and rireki_draw is called each frame to draw it and scroll it by
 * drag, flick inertia, the analog bar or keys.
 */
using UnityEngine;

public partial class gameSystem {

	// 闘技場情報制御
	void tougijyou_ctrl(GameLib app) {
		// In every state, a direct-pick trigger on the row that is already selected sets tmp2,
		// which is then treated like the select key.
		int tmp1;
		int tmp2=0;

		app.cptDrw |= 1 << 18;

		if (app.selGrp == 0){
			// Direct picks are honoured only while none of the 0x04C9 held bits are down. In touch
			// mode, tapping a different row moves the cursor and also confirms it in the same
			// frame.
			if (0 == (app.joyCnt & 0x04C9) &&
			    (app.joyTrg & 0x7C000) != 0) {

			   tmp1 = get_sc_key_idx(app.joyTrg & 0x7C000);

				if (app.selEqu != tmp1) {
					app.selEqu = tmp1;
					sel_ctrl_init(app, 0, app.selEqu, app.selMax);

					// スクロールメニューの場合は、
					if (touch_mode == 0) {
						snd_req_sub(app, KEY_DIR_SC_DN, 1);
					} else {
						tmp2 = 1;
					}
				} else {
					tmp2 = 1;
				}
			}

			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0){
				snd_req_sub(app, KEY_DIR_1, 1);
				// Leaving the menu stores 99 in scr_hensu[KEY_DIR_4], where a completed entry
				// would store the arena index instead.
				app.scr_hensu[KEY_DIR_4] = 99;
				app.scr_hensu[276] = 1; // アイテム画面終了
				app.scr_hensu[277] = 0;
				app.not_flip_cnt = 1;
			} else if ((app.joyTrg & _KEY_DIR_SELECT) !=0 || tmp2 !=0){
				// Arena 0 is always open. Arena n needs the flag at 122 + (n-1)*3; for example,
				// arena 2 checks scr_flg[125]. The draw routine greys rows out from the same
				// flags.
				if (app.selEqu == 0 || app.scr_flg[122 + (app.selEqu - 1) * 3] !=0) {
					snd_req_sub(app, 14, 1);
					app.selGrp++;
					app.selMnu = 0;
					sel_ctrl_init(app, 1, app.selMnu, 3);
				}
			} else {
				tmp1 = app.selEqu;
				app.selEqu = sel_ctrl(app);
			}
		} else if (app.selGrp == 1){
			if (0 == (app.joyCnt & 0x04C9) &&
			    (app.joyTrg & 0x1C000) != 0) {
			   tmp1 = get_sc_key_idx(app.joyTrg & 0x1C000);

				if (app.selMnu != tmp1) {
					app.selMnu = tmp1;
					sel_ctrl_init(app, 1, app.selMnu, app.selMax);
					snd_req_sub(app, KEY_DIR_SC_DN, 1);
				} else {
					tmp2 = 1;
				}
			}
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0){
				snd_req_sub(app, KEY_DIR_1, 1);
				app.selGrp--;
				// 勝利してブレストラブルに進んだ場合は、選択メニューを戻すチェックを実施しない
				tmp1 = 4;
				// The arena list has a fourth row only while scr_flg[128] is set, so the cursor
				// range restored here must match what tougijyou_draw shows.
				if (app.scr_flg[128]==0) {tmp1=3;}
				sel_ctrl_init(app, 0, app.selEqu, tmp1);

			} else if ((app.joyTrg & _KEY_DIR_SELECT) !=0 || tmp2 !=0){
				// Rank 0 is always open. Rank r of arena e needs scr_flg[KEY_ALL_WORK_IDX + e*3 +
				// r-1]; for example, arena 1 rank 2 checks offset 4.
				if (app.selMnu == 0 || app.scr_flg[KEY_ALL_WORK_IDX + app.selEqu * 3 + app.selMnu - 1] !=0) {
					snd_req_sub(app, 14, 1);
					app.selGrp++;
					app.selAsk = 0;
					sel_ctrl_init(app, 1, app.selAsk, 2);
				}
			} else {
				tmp1 = app.selMnu;
				app.selMnu = sel_ctrl(app);
			}

		} else if (app.selGrp == 3){
			// The notice is closed only by the 0x4400 trigger bits, and the cursor returns to the
			// rank list.
			if ((app.joyTrg & 0x4400) !=0){
				snd_req_sub(app, 14, 1);
				app.sftKeyChg = 3;
				app.selGrp = 1;
				sel_ctrl_init(app, 1, app.selMnu, 3);
			}
		} else {
			if (0 == (app.joyCnt & 0x04C9) &&
			    (app.joyTrg & 0xC000) != 0) {
			   tmp1 = get_sc_key_idx(app.joyTrg & 0xC000);

				if (app.selAsk != tmp1) {
					app.selAsk = tmp1;
					sel_ctrl_init(app, 1, app.selAsk, 2);
					// スクロールメニューの場合は、
					if (touch_mode == 0) {
						snd_req_sub(app, KEY_DIR_SC_DN, 1);
					} else {
						tmp2 = 1;
					}
				} else {
					tmp2 = 1;
				}
			}
			// Back, or choosing selAsk 0, returns to the rank list. Only selAsk 1 attempts
			// payment.
			if ((app.joyTrg & _KEY_DIR_SOFT1) !=0 || (app.joyTrg & _KEY_DIR_SELECT) !=0 || tmp2 !=0){
				if ((app.joyTrg & _KEY_DIR_SOFT1) !=0) {
					snd_req_sub(app, KEY_DIR_1, 1);
				} else {
					snd_req_sub(app, 14, 1);
				}

				if ((app.joyTrg & _KEY_DIR_SOFT1) !=0 || app.selAsk == 0) {
					app.selGrp--;
					sel_ctrl_init(app, 1, app.selMnu, 3);
				} else {
					// The fee is column 1 of row selEqu*3+selMnu. When the gold read from
					// scr_hensu at 308 is below the fee, the state switches to the notice instead
					// of charging.
					if (sint_get(app, app.scr_hensu, 308) < (int)tougijyou_info_tbl[app.selEqu*3+app.selMnu,1]) { // 所持金足りない場合
						app.sftKeyChg = 0;
						app.selGrp = 3;
					} else {

						// ＭＡＰに戻る
						app.scr_hensu[KEY_DIR_4] = (short)app.selEqu;
						// The chosen arena and rank are left in scr_hensu for the map side. The
						// fee is then deducted by adding its negation.
						app.scr_hensu[KEY_DIR_5] =(short)app.selMnu;
						app.scr_hensu[276] = 1;  // 主人公のパラメータを葉更新を強制するために実施
						app.scr_hensu[277] = 0;
						app.scr_flg[142] = 1;
						app.scr_hensu[KEY_DIR_14] = 0;
						hen_gold_add(app, (int)(tougijyou_info_tbl[app.selEqu*3+app.selMnu,1] * -1));
						app.not_flip_cnt = 1;
					}
				}
			} else {
				app.selAsk = sel_ctrl(app);
			}
		}
	}

	// 闘技場情報表示
	void tougijyou_draw(GameLib app) {
		// Every row starts unlocked. ng[i] = 1 marks a row drawn as closed, using the same flag
		// tests as tougijyou_ctrl.
		int i;
		int max = 3;
		int[] ng = new int[4];	// 1:まだ開いていない
		string[] str = new string[4];

		draw_menu_back(app);
		menu_title_draw(app, 254, 4);

		if (app.selGrp == 0) {
			// 闘技場の一覧（前の闘技場のランク３に勝つと開く）
			if (app.scr_flg[128] != 0) {max = 4;}
			for (i=0; i<max; i++) {
				str[i] = "闘技場" + get_str_large_num(app, i + 1, 1);
				if (i > 0 && app.scr_flg[122 + (i - 1) * 3] == 0) {ng[i] = 1;}
			}
			sel_window_draw_sub(app, 14, 70, new string[] { "参加する闘技場を選んでください" }, str, ng, max, app.selEqu, 14, 0, 1);
		} else if (app.selGrp == 1) {
			// ランクと参加費（前のランクに勝つと開く）
			for (i=0; i<3; i++) {
				// Each row shows the rank number and that rank's fee from the same table column
				// that tougijyou_ctrl charges.
				str[i] = "ランク" + get_str_large_num(app, i + 1, 1) + "　" + get_str_large_num(app, tougijyou_info_tbl[app.selEqu*3+i,1], 1) + "ゴールド";
				if (i > 0 && app.scr_flg[KEY_ALL_WORK_IDX + app.selEqu * 3 + i - 1] == 0) {ng[i] = 1;}
			}
			sel_window_draw_sub(app, 14, 70, new string[] { "闘技場" + get_str_large_num(app, app.selEqu + 1, 1), "ランクを選んでください" }, str, ng, 3, app.selMnu, 14, 0, 1);

			// 選んでいるランクの対戦相手（４グループ）
			draw_ptn(app, 2, 8, 356);
			__setColor(app, 0xffffff);
			for (i=0; i<2; i++) {
				drawString_sub(app, tougijyou_emy_grp_name[app.selEqu*12 + app.selMnu*4 + i*2] + "　" + tougijyou_emy_grp_name[app.selEqu*12 + app.selMnu*4 + i*2 + 1], 360, 378 + i * 28, 9);
			}
		} else if (app.selGrp == 2) {
			// The cursor is passed as (selAsk+1)&1, so selAsk 0 and 1 appear on displayed rows 1
			// and 0.
			sel_window_draw(app, 14, 70, new string[] { "参加費" + get_str_large_num(app, tougijyou_info_tbl[app.selEqu*3+app.selMnu,1], 1) + "ゴールドを払って", "参加しますか？" }, menu_sel_ans_str_tbl[2], 2, (app.selAsk + 1) & 1, KEY_DIR_1, 1);
		} else {
			// 所持金が足りない（タッチでも閉じる）
			sel_window_draw(app, 14, 70, new string[] { "ゴールドが足りません" }, menu_sel_ans_str_tbl[2], 0, 0, -1, 0);
			sys_key_req(14, 14, 70, 696, 202, 1, 2);
		}
	}

	// メッセージ履歴初期化
	void msg_rireki_init(GameLib app) {
		int i;

		// A name index of -1 marks an ordinary line. A count of zero means rireki_draw shows
		// nothing.
		for (i=0; i<KEY_DIR_ANA_ALL; i++) {
			app.scr_keep_msg[i] = string.Empty;
			app.scr_keep_name_idx[i] = -1;
		}

		app.keep_scr_name = string.Empty;
		app.scr_keep_msg_idx = 0;
	}

	// メッセージ履歴保管
	void msg_rireki_set(GameLib app) {
		int i, j;

		// Only lines that are neither empty nor a single space are stored; blank lines are
		// skipped. now_scr_msg is cleared for all four lines either way.
		for (i=0; i<4; i++) {

			// 空白行でない場合は、
			if (app.save_now_scr_msg[i] != string.Empty && app.save_now_scr_msg[i] != " ") {

				// 履歴管理がいっぱいの場合は、先頭を捨てて上に詰める
				if (app.scr_keep_msg_idx == KEY_DIR_ANA_ALL) {
					// When the buffer is full, every entry shifts down one slot and the oldest is
					// dropped. This keeps scr_keep_msg_idx at or below KEY_DIR_ANA_ALL.
					for (j=1; j<KEY_DIR_ANA_ALL; j++) {
						app.scr_keep_msg[j-1] = app.scr_keep_msg[j];
						app.scr_keep_name_idx[j-1] = app.scr_keep_name_idx[j];
					}

					app.scr_keep_msg_idx--;
				}

				app.scr_keep_msg[app.scr_keep_msg_idx] = app.save_now_scr_msg[i];
				app.scr_keep_name_idx[app.scr_keep_msg_idx] = -1;

				// １行目は名前行
				// ＊課金対応で、２行目の場合は「＠＠」になるので、強制的に1に変更
				if (i == 0) {
					app.scr_keep_name_idx[app.scr_keep_msg_idx] = 1;
					app.keep_scr_name = app.save_now_scr_msg[i];
				}

				app.save_now_scr_msg[i] = string.Empty;

				app.scr_keep_msg_idx++;
			}

			app.now_scr_msg[i] = string.Empty;
			app.key_zero_cnt_time = 0;
		}
	}

	// 履歴表示初期化
	void rireki_init(GameLib app) {
		app.itemIdx = 0;
		// The scroll position is in pixels at 32 per line, with 14 lines visible. With 20 stored
		// lines it starts at (20-14)*32 = 192, so the newest 14 lines show; with fewer than 14
		// lines it clamps to 0. genFlg 10 starts a fade-in.
		app.itemIdxSta = (app.scr_keep_msg_idx - 14) * 32;

		if (app.itemIdxSta < 0) {
			app.itemIdxSta = 0;
		}

		app.sftKeyChg2 = 0;
		app.sftKeyChg = 0;
		app.rireki_disp_flg = 1;
		app.genCnt = 0;
		app.genFlg = 10;
		app.menu_title = "履歴";
	}

	// 履歴表示
	void rireki_draw(GameLib app) {
		int i, linemsgs, idx, ofs_y, i2;
		int rate;
		int ypos, xs, ys, ye, ride;
		int operationType;
		int clk_x, clk_y, btnnum, dpd_x, dpd_y;

		ys = 106;
		ye = 268;

		app.not_key_zero_cnt_time = 3;
		app.key_zero_cnt_time = 0;
		app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt = 0;

		shared_data.sys_window_flg &= ~1;
		shared_data.sys_window_flg |= (1 << 5);
		linemsgs = 14;

		// During the first ten frames the background brightens by 7 per frame, reaching the static
		// value of 70. Touch handling is reset on the last fade frame.
		if (app.genFlg > 0) {
			app.genFlg--;

			fillRectGradationRGB((int)-screen_ofx, (int)-screen_ofy, (int)screen_width, (int)screen_height, 0, 0, (10 - app.genFlg) * 7, (10 - app.genFlg) * 7, 0);

			if (app.genFlg == 0) {
				double_touch_init(false);
			}
		} else {

			// 背景表示
			fillRectGradationRGB((int)-screen_ofx, (int)-screen_ofy, (int)screen_width, (int)screen_height, 0, 0, 70, 70, 0);

			// テキスト表示
			idx = app.itemIdxSta + app.itemIdx;
			ofs_y = idx / 32;
			rate = idx % 32;

			// 下に表示する余白
			i2 = 0;
			if (rate != 0) {i2 = 1;}

			setClipPush();
			setClip(70, 24, 650, 440);
			for (i = 0; i < linemsgs + i2; i++) {
				if (i >= app.scr_keep_msg_idx) {
					break;
				}

				// 通常色を白に戻す
				__setColor(app, 16777215);

				// 名前が入っているときは、別色表示
				if (app.scr_keep_name_idx[i + ofs_y] != -1) {
					// Name lines are drawn yellow and all others white.
					__setColor(app, 16776960);
				}

				_drawString(app.scr_keep_msg[i + ofs_y], 74, 24 + (int)((i) * 32) - rate);
			}
			setClipPop();

			// 右側バーバー表示
			if (app.scr_keep_msg_idx >= linemsgs) {
				// 座標計算
				xs = 664;
				// The bar is given the full content height (count*32), the visible height (14*32)
				// and the current offset. The drag area covers the screen left of the bar.
				ride = linemsgs * 32;

				draw_item_bar_analog(app
				, xs
				, ys
				, ye
				, (int)app.scr_keep_msg_idx * 32
				, (int)ride
				, (int)(app.itemIdxSta + app.itemIdx)
				);

				drag_area_set(0
				, -screen_ofx
				, -screen_ofy
				, (int)(xs + screen_ofx)
				, (int)(screen_height)
				, 0
				, 0
				, 0
				, 0
				, 0
				, 0
				, 0
				, 0
				);
			}

			app.sftKeyChg = 3;

			// 確定キー
			if ((app.joyTrg & _KEY_DIR_SOFT1) !=0) {
				snd_req_sub(app, 14, 1);
				app.rireki_disp_flg = 0;

				// ロック状態の時は、リフレッシュに遷移させずに、次のジャンプに強制的に遷移させる
				if (Scr_lock_chk(app)) {
					app.sftKeyChg = 0;
					app.sftKeyChg2 = KEY_DIR_27;
				}
			} else {

				// ドラッグ制御
				operationType = drag_ctrl(0
				, out dpd_x
				, out dpd_y
				, out clk_x
				, out clk_y
				, out btnnum
				, true
				, (short)7
				, (short)6
				);


				// Inertia is kept in genCnt scaled by 0xffff. Each frame the offset moves by
				// -genCnt/0xffff pixels, then genCnt decays to 85% and stops once that quotient is
				// within ±5. A flick of -20*0xffff moves 20, then 17, then 14 pixels, and so on.
				if (dpd_y != 0 || app.genCnt !=0) {
					if (app.genCnt != 0) {
						ypos = drag_start_y[0];
						if (ypos != -1) {
							// 指を話すと慣性移動処理が取り消されてしまうので補正
							app.genCnt = 0;
						} else {
							app.itemIdxSta += app.genCnt * -1/ ((int)0xffff);
							app.genCnt = (int)(app.genCnt *85/100);
							if (app.genCnt / ((int)0xffff) <= 5 && app.genCnt / ((int)0xffff) >= -5) {
								app.genCnt = 0;
							}
						}

						// Inertia overshooting either end snaps to 0 or to (count-14)*32 and
						// stops.
						if( app.itemIdxSta + app.itemIdx < 0) {
							app.itemIdxSta = 0;
							app.itemIdx = 0;
							app.genCnt = 0;
							drag_ctrl_start_pos_set(0, 0, 0);
						} else if (
							app.itemIdxSta + app.itemIdx + 14 * 32
							>
							app.scr_keep_msg_idx * 32
						) {
							app.itemIdxSta = app.scr_keep_msg_idx * 32 - 14 * 32;
							app.itemIdx = 0;
							app.genCnt = 0;
							drag_ctrl_start_pos_set(0, 0, 0);
						}
					} else {
	                        // The drag distance is negated so dragging reverses the scroll. Type 1
	                        // keeps it pending in itemIdx, type 0 folds it into itemIdxSta, and
	                        // types 6–9 and 14–17 commit it and start inertia of 20 to 50 pixels
	                        // per frame in opposite directions.
	                        dpd_y *= -1;
                        app.itemIdx = (short)dpd_y;

						if (operationType == 0) {
							app.itemIdxSta += app.itemIdx;
							app.itemIdx = 0;

							// 表示個数データの大きさに合わせてオーバーした時、修正を掛ける
							if (app.itemIdxSta < 0) { app.itemIdxSta = 0; }
							else if ( app.itemIdxSta + 14 * 32	> app.scr_keep_msg_idx * 32
							) { app.itemIdxSta = app.scr_keep_msg_idx * 32 - 14 * 32; }
						} else if (operationType == 1) {
							if (
									   app.itemIdxSta + app.itemIdx
									   < 0
									) {
									app.itemIdxSta = 0;
									app.itemIdx        = 0;
									drag_ctrl_start_pos_set(0, 0, 0);
							} else if ( app.itemIdxSta + app.itemIdx + 14 * 32	> app.scr_keep_msg_idx * 32
									) {
									app.itemIdxSta = app.scr_keep_msg_idx * 32 - 14 * 32;
									app.itemIdx        = 0;
									drag_ctrl_start_pos_set(0, 0, 0);
							}
						} else if (
								operationType >= 6
							&& operationType <= 9
						) {
							app.genCnt = (-(20 + (operationType - 6) * 10))*((int)0xffff);
							app.itemIdxSta += app.itemIdx;
							app.itemIdx = 0;
						} else if (
								operationType >= 14
							&& operationType <= 17
						) {
							app.genCnt = ((20 + (operationType - 14) * 10))*((int)0xffff);
							app.itemIdxSta += app.itemIdx;
							app.itemIdx = 0;
						}
					}

				} else if ((app.joy & _KEY_DIR_ANA_ALL3) !=0) {
					// The bar position is scaled to 0..0xffff over the bar's height, then mapped
					// proportionally onto the range 0 to (count-14)*32.
					i = get_analog_item_bar_cur_pos(app
						, ys + 32
						, ye - 65
						, 0
						, 2
					);

                    // 位置を特定する
                    dpd_y = i * ((int)0xffff) / (ye - 65);

                    app.itemIdxSta = ((int)app.scr_keep_msg_idx - 14) * 32 * dpd_y / ((int)0xffff);
                    if(app.itemIdxSta<0) {
                    	app.itemIdxSta = 0;
					}
				} else {
					// Key scrolling works only beyond 14 lines. It moves one line per press and
					// wraps: up from the top jumps to the bottom, and down from the bottom returns
					// to the top.
					if (app.scr_keep_msg_idx > 14) {
						if ((app.joyCnt & 0x01)!=0) {
							if (app.itemIdxSta > 0) {
								app.itemIdxSta -= 32;
								if (app.itemIdxSta < 0) {
									app.itemIdxSta = 0;
								}
							} else {
								app.itemIdxSta = (int)(app.scr_keep_msg_idx - linemsgs) * 32;

								// 表示個数がない場合は丸める
								if (app.itemIdxSta < 0) {app.itemIdxSta = 0;}
							}

							app.itemIdx = 0;
						} else if ((app.joyCnt & 0x08) !=0) {
							if (app.itemIdxSta + 14 * 32 == app.scr_keep_msg_idx * 32) {
								app.itemIdxSta = 0;
							} else {
								app.itemIdxSta += 32;
								if (
									app.itemIdxSta + 14 * 32
									>
									app.scr_keep_msg_idx * 32
									) {
									app.itemIdxSta = (int)(app.scr_keep_msg_idx * 32) - 14 * 32;
								}
							}

							app.itemIdx = 0;
						}
					}
				}
			}
		}

		// 枠描画
		cock_waku_draw((gameSystem.GameLib)app, 0);
	}

	// 課金答え欄のカーソル制御初期化
	void kakin_sel_ctrl_init(GameLib app, int sel) {
		int sel_max = 4;
		// The answer menu has four entries, with the cursor starting at sel.
		sel_ctrl_sub_init(app, 2, sel, sel_max
		                    , 2 //［ア］項目から表示
		                    , 1 //１行の画面表示（左右捨て処理を１行単位で行うのでここでは 1 ）
		);
	}

	// 課金購買アイテムチェック
	int kakin_buy_item_chk(GameLib app, int item_no, int add, int kakin_tbl_idx) {
		// Returns 1 only while the owned count plus add stays below the limit in column 4 of
		// kakin_item_para. Otherwise it returns 0.
		int i, chk;
		int result = 0;
		int item_num = get_have_item_num(app, item_no, 0) + add;    // 今持っているアイテムの数
		int item_max = kakin_item_para[kakin_tbl_idx, 4];          // 購入上限数
		int work1;
		// 鍵という名前がつくアイテムは、複数持っていることはないので、
		// フラグで判断する
		if(item_no >= KEY_DIR_25 && item_no <= KEY_SENSOR_INIT) {
		for(i=0; i<3; i++) {
		    // Three blocks at 4001, 4131 and 4261 are checked. Each block whose bit for the item
		    // is set lowers the limit by one; for example, a limit of 1 with one bit set drops to
		    // 0 and the check returns 0.
		    work1 = 4001 + i * 130;
	        chk = sint_bit_get(app, app.scr_hensu, work1+ KEY_DIR_13, KEY_DIR_7, (int)(item_dat_tbl[item_no][1]) + 1);
		    if (chk != 0) {
				item_max--;
			}
		}
		}
		// 今あるアイテム数が上限数以上の場合は０を返す
		if (item_num < item_max) result = 1;
		return result;
	}
} // gameSystem
