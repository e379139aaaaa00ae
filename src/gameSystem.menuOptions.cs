public partial class gameSystem {
	/// <summary>
	/// Draws one page of four option rows, or two neighbouring pages while a horizontal slide is in
	/// progress (menu_pos_add_x nonzero). It also registers the touch areas for the rows, the page
	/// arrows and the version text, and draws the yes/no dialog when selSubMnu is 1. Each row index
	/// maps through opt_dat_idx to a data index, and that index selects the label, the value
	/// strings and the save slot.
	/// </summary>
	private void menu_option_draw(gameSystem.GameLib app) {
		int i;
		int i5;
		int i6;
		int num = 1;
		int selOptSta = 0;
		int i10 = 0;
		int i11 = 1;
		this.snd_on_off_chk(app);
		int num2 = 20;
		int i12 = app.selOptSta;
		this.draw_ptn(app, 2, 16, 320);
		this.setFont(0, 20);
		this.set_font_kind(1);
		this.__setColor(app, 16777215);
		this.setShadowColor(app, 0);
		// The three-line description of the selected entry is drawn only while the page is not
		// sliding. Entry 7 shows a fixed message instead when title_jump is set.
		if (app.menu_pos_add_x == 0) {
			if (app.selOpt == 7 && app.title_jump != 0) {
				this.drawString_sub(app, "タイトルでは変更できません。", 360, 364, 9);
			} else {
				i = 0;
				while (i < 3) {
					// opt_setumei_tbl holds three strings per data index, so data index 5 uses
					// rows 15, 16 and 17.
					this.drawString_sub(app, this.opt_setumei_tbl[(int)(this.opt_dat_idx[app.selOpt] * 3 + i)], 360, 336 + i * 28, 9);
					i++;
				}
			}
		}
		this.bgm_req(app, app.bk_bgm);
		this.drag_area_set(0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		// While sliding, queued draws are flushed and the layer transform is re-initialised with
		// clipping off so that two pages can be drawn 720 px apart. Both settings are restored
		// after the loop. The local selOptSta here is a pixel origin, not app.selOptSta.
		if (app.menu_pos_add_x != 0) {
			req_flush(1);
			this.g2d_req_init(this.layer_zoom[this.cam_layer], (float)(selOptSta + this.screen_ofx), (float)(i10 - this.screen_ofy), 720f, 480f, 360f, 240f);
			this.clip_enable_flg = false;
			selOptSta -= 0 + this.screen_ofx;
			i10 -= 0 + this.screen_ofy;
			num = 2;
		}
		for (i5 = 0; i5 < num; i5++) {
			int num3 = selOptSta + app.menu_pos_add_x;
			// The second pass (i5 = 1) draws the neighbour on the side the page is moving toward.
			// A positive offset draws the previous page at -720, otherwise the next page at +720.
			// For example, page start 8 with offset 100 draws start 4 at x = 100 - 720 = -620. A
			// pending flick jump overrides the neighbour's start index.
			if (i5 != 0 && app.menu_pos_add_x > 0) {
				i11 = -1;
			}
			if (app.menu_flick_jump_idx >= 0 && i5 > 0) {
				i12 = app.menu_flick_jump_idx;
			} else {
				i12 += 4 * i5 * i11;
			}
			num3 += 720 * (i5 * i11);
			int num4 = i10;
			int num5 = 4;
			// Only the last page can hold fewer than four rows. With 10 entries num8 is 8, so the
			// page starting at 8 draws 10 % 4 = 2 rows. With 12 entries every page keeps four
			// rows.
			int num6 = this.opt_dat_idx.Length;
			int num8 = num6 / 4 * 4;
			if (num8 == num6) {
				num8 -= 4;
			} else if (i12 >= num8) {
				num5 = num6 % 4;
			}
			for (num6 = 0; num6 < num5; num6++) {
				int num9 = i12 + num6;
				int num10 = (int)this.opt_dat_idx[num9];
				int num11 = 3;
				if (app.selOpt == num9 && (app.selGrp != 0 || app.title_jump != 0)) {
					num11 = 0;
				}
				// i6 stays zero, so rows are placed only by their slot on the page at 60 px
				// spacing.
				int num12 = i6 = 0;
				int i13 = 16;
				int num13 = 0;
				if (app.menu_pos_add_x == 0) {
					// Touch areas are registered only when the page is still and no dialog is
					// open. Entries 0 to 2 use keys 51 to 53 at fixed heights, and the other
					// entries use key 16 plus the row slot. A selected row's area shrinks to the
					// value box on the right so the label side stays free.
					if (app.selSubMnu == 0) {
						if (num9 == 0) {
							if (app.selOpt == num9) {
								this.sys_key_req(51, 334, 64 + i6, 316, 64, 1, 2);
							} else {
								this.sys_key_req(51, 100, 64 + i6, 520, 64, 1, 2);
							}
						} else if (num9 == 1) {
							if (app.selOpt == num9) {
								this.sys_key_req(52, 334, 124 + i6, 316, 64, 1, 2);
							} else {
								this.sys_key_req(52, 100, 124 + i6, 520, 64, 1, 2);
							}
						} else if (num9 == 2) {
							if (app.selOpt == num9) {
								this.sys_key_req(53, 334, 208 + i6, 316, 42, 1, 2);
							} else {
								this.sys_key_req(53, 0, 208 + i6, 720, 42, 1, 2);
							}
						} else {
							int y_pos = 92;
							int wh = 534;
							if (app.selOpt == num9) {
								y_pos = 366;
								wh = 248;
							}
							this.sys_key_req(16 + num6, y_pos, 64 + num6 * 60 + i6, wh, 64, 1, 2);
						}
					}
					// The selected row gets a highlighted window whose intensity comes from
					// icade_col_par_get while no dialog is open.
					if (app.selOpt == num9) {
						i13 |= 16384;
						num13 = 1;
						num11 = 100;
						if (app.selSubMnu == 0) {
							num11 = (int)this.icade_col_par_get();
						} else {
							num13 = 1;
						}
						if (num9 >= 0 && num9 <= 2) {
							this.window_draw(app, num3 + 100 - 6, num4 + 76 - 12 + num6 * 60 + i6, 532, 64, i13, 0, num11);
						} else {
							this.window_draw(app, num3 + 100 - 6, num4 + 76 - 12 + num6 * 60 + i6, 532, 64, i13, 0, num11);
						}
					}
				}
				this.__setColor(app, 16777215);
				this.setShadowColor(app, 0);
				num11 = 100;
				// Entry 7 is greyed and drawn at half intensity during battle or title access. Its
				// value is later replaced by dashes.
				if (num9 == 7 && (app.btl_jump != 0 || app.title_jump != 0)) {
					this.__setColor(app, 9737364);
					num11 = 50;
				}
				// Entries 0 to 2 show only a label, because their value is a volume gauge. The
				// other entries also get a value box.
				if (num9 >= 0 && num9 <= 2) {
					this.drawString_sub(app, this.opt_idx_str[num10], num3 + 108 - 6, num4 + 84 + 60 * num6 + i6, 8);
				} else {
					this.window_draw(app, num3 + 366 + 2, num4 + 76 + num6 * 60 + i6, 248, 40, i13, num13, num11);
					this.drawString_sub(app, this.opt_idx_str[num10], num3 + 108 - 4, num4 + 84 + 60 * num6 + i6, 8);
				}
				num11 = 9;
				this.setShadowColor(app, 0);
				if (app.selOpt == num9 && (app.selGrp != 0 || app.title_jump != 0)) {
					this.__setColor(app, 16776960);
				} else {
					this.__setColor(app, 16777215);
				}
				if (num9 == 7 && (app.btl_jump != 0 || app.title_jump != 0)) {
					this.__setColor(app, 9737364);
				}
				if (num9 < 0 || num9 > 2) {
					int num14 = 470;
					int i14 = 84 + 60 * num6 + i6;
					int num15 = 0;
					// sys_sav_tbl gives the save slot for the data index. A negative slot leaves
					// value index 0, so the first value string is shown.
					num12 = (int)this.sys_sav_tbl[num10];
					if (num12 >= 0) {
						num15 = (int)app.sys_save[num12];
					}
					if (num9 == 7 && (app.btl_jump != 0 || app.title_jump != 0)) {
						this.drawString_sub(app, "－－－", num3 + num14 + 24, num4 + i14, num11);
					} else {
						this.drawString_sub(app, gameSystem.opt_dat_str[num10][num15], num3 + num14 + 24, num4 + i14, num11);
					}
				}
				// The three volume gauges read sys_save slots 2, 26 and 27 on a 0 to 100 scale.
				// They are placed at fixed y offsets of 88, 148 and 208.
				if (num9 == 0) {
					num12 = (int)app.sys_save[2];
					this.vol_gage_draw(app, num12, 100, num3 + 348 + 36, num4 + 88 + i6, 216);
				}
				if (num9 == 1) {
					num12 = (int)app.sys_save[26];
					this.vol_gage_draw(app, num12, 100, num3 + 348 + 36, num4 + 88 + 60 + i6, 216);
				}
				if (num9 == 2) {
					num12 = (int)app.sys_save[27];
					this.vol_gage_draw(app, num12, 100, num3 + 348 + 36, num4 + 88 + 120 + i6, 216);
				}
			}
		}
		if (app.menu_pos_add_x != 0) {
			req_flush(1);
			this.g2d_req_init(this.layer_zoom[this.cam_layer]);
			this.clip_enable_flg = true;
		}
		// The page arrows bob by sysTim/4 % 4, which gives 0 to 3 px and changes every four ticks.
		// Keys 12 and 13 cover them.
		this.draw_ptn_sub2(app, 60, 40 - app.sysTim / 4 % 4, 166, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		this.sys_key_req(12, 40, 150, 50, 60, 1, 2);
		this.draw_ptn_sub2(app, 61, 660 + app.sysTim / 4 % 4, 166, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		this.sys_key_req(13, 655, 150, 50, 60, 1, 2);
		// The current page is app.selOptSta/4 + 1. The total comes from the fixed num2 of 20: (20
		// + 3) / 4 = 5 pages.
		this.draw_kazu(app, app.selOptSta / 4 + 1, 1, 638, 296);
		this.draw_ptn(app, 105, 655, 298);
		this.draw_kazu(app, (num2 + 4 - 1) / 4, 1, 680, 296);
		this.setFont(0, 24);
		this.set_font_kind(0);
		this.__setColor(app, 16777215);
		this.setShadowColor(app, 0);
		string text = string.Empty;
		if (this.shared_data.crack_flg != 0) {
			text += "a";
		}
		// selEqu toggles between the version text and the build text. The touch key 25 area widens
		// for the longer build string.
		if (app.selEqu == 0) {
			this.drawString_sub(app, this.ver_str + text, 40, 415, 8);
			this.sys_key_req(25, 30, 400, 150, 46, 1, 2);
		} else {
			this.drawString_sub(app, "Build:2016/04/18 19:41", 40, 415, 8);
			this.sys_key_req(25, 30, 400, 306, 46, 1, 2);
		}
		// The confirmation dialog dims the whole screen. Entry 3 uses question table 8. Other
		// entries use table 9, with the cursor flipped by (selAsk + 1) & 1 so that 0 and 1 swap.
		if (app.selSubMnu != 0 && app.selSubMnu == 1) {
			this.fillRectRGB(0, 0, 720, 480, 2130706432, 0, 1);
			if (app.selOpt == 3) {
				this.sel_window_draw(app, 14, 70, this.menu_sel_str_tbl[8], this.menu_sel_ans_str_tbl[8], 2, app.selAsk, 14, 0);
			} else {
				this.sel_window_draw(app, 14, 70, this.menu_sel_str_tbl[9], this.menu_sel_ans_str_tbl[9], 2, app.selAsk + 1 & 1, 15, 1);
			}
		}
	}
	
	/// <summary>
	/// Closes an open dialog first. Otherwise it commits the options: it saves 256 bytes of
	/// sys_save and applies analytics, vibration and text speed. Then it returns to the system menu
	/// (selMnu 8) with cursors reset and pops this menu.
	/// </summary>
	private void menu_option_ret(gameSystem.GameLib app) {
		if (app.selSubMnu == 0) {
			this.data_idx_save(app, app.sys_save, 0, 0, 256);
			this.analytics_setting(app);
			this.analytics_option_change_chk_exec(app);
			this.vib_time_set(app, 99);
			this.txt_spd_chg(app);
			// scr_flg[140] keeps the previous difficulty as an sbyte. A change is reported with
			// only the low 8 bits of sys_save[25] before the copy is updated.
			if (app.scr_flg[140] != (int)app.sys_save[25]) {
				int i = this.get_story_quest_num(app);
				this.analytics_gameLV_change(app, (int)(app.sys_save[25] & 255), i, 1);
			}
			app.scr_flg[140] = (sbyte)app.sys_save[25];
			app.chrMakChk = true;
			app.selMnu = 8;
			this.sel_ctrl_sub_init(app, 1, app.selSys, 5, 5, 1);
			app.sub_cock_draw_cancel_flg = 0;
			app.menu_title = "システム";
			app.selGrp = 0;
			app.selOpt = 0;
			app.genCnt = 0;
			app.selEqu = 0;
			kill_menu();
		} else {
			app.selSubMnu = 0;
		}
	}
	
	/// <summary>
	/// Opens the pad position editor. selEqu and genCnt are reused as the pad's X and Y offsets,
	/// loaded from key_disp_ofs[0]. From the title it raises sub_menu_flg instead of pushing a new
	/// menu.
	/// </summary>
	private void menu_setting_init(gameSystem.GameLib app) {
		app.selAsk = 0;
		app.genFlg = 0;
		app.selEqu = (int)this.shared_data.key_disp_ofs[0].ofsX;
		app.genCnt = (int)this.shared_data.key_disp_ofs[0].ofsY;
		app.selItm = 0;
		app.selUse = 0;
		app.menu_title = "位置設定";
		if (app.title_jump != 0) {
			app.sub_menu_flg = 1;
		} else {
			add_menu(new gameSystem.Delegate(this.menu_setting_ctrl), new gameSystem.Delegate(this.menu_setting_draw), new gameSystem.Delegate(this.menu_setting_ret));
		}
	}
	
	private void menu_setting_ctrl(gameSystem.GameLib app) {
		// num and num2 are the pad origin inside the editing area. menu_setting_draw uses the same
		// 30 and 250 when placing the pad sprite.
		int sc = 0;
		int num = 30;
		int num2 = 250;
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0 && (app.selGrp != 0 || app.title_jump != 0)) {
			int num3;
			int num4;
			// A tap on one of the three buttons selects it. Tapping the already-selected button,
			// or any button in touch mode, sets sc so the confirm branch below runs at once.
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 114688L) != 0L) {
				num3 = (int)this.get_sc_key_idx(app.joyTrg & 114688L);
				if (num3 != app.selAsk) {
					app.selAsk = num3;
					if (this.touch_mode == 0) {
						this.snd_req_sub(app, 13, 1);
					} else {
						sc = 1;
					}
				} else {
					sc = 1;
				}
			}
			// The pad moves on a drag or, in move mode (selItm set), on directional input. Its
			// size is scaled to 120% under the same sys_save[28]/sys_save[42] test the draw uses.
			if ((app.joy & 2251799813685248L) != 0L || (app.selItm != 0 && (app.joy & 201L) != 0L)) {
				num3 = (int)get_sys_image_size(2, 0);
				num4 = (int)get_sys_image_size(2, 1);
				if (app.sys_save[28] == 3 || app.sys_save[42] == 1) {
					num3 = num3 * 120 / 100;
					num4 = num4 * 120 / 100;
				}
				if ((app.joy & 2251799813685248L) != 0L) {
					// A drag centres the pad image on the touch point, expressed relative to the
					// origin with the vertical screen offset removed twice.
					app.selEqu = (int)(this.shared_data.analog_gage_x_w[1] - (short)(num3 / 2) - (short)num);
					app.genCnt = (int)(this.shared_data.analog_gage_y_w[1] - (short)(num4 / 2) - (short)num2 - (short)this.screen_ofy * 2);
				} else {
					if ((app.joy & 1L) != 0L) {
						// Held directions accelerate. The step is 10 + selUse, and selUse is
						// capped at 10, so moves go 10, 11, ... up to 20 px per frame.
						app.genCnt -= 10 + app.selUse;
						app.selUse++;
						if (app.selUse > 10) {
							app.selUse = 10;
						}
					}
					if ((app.joy & 8L) != 0L) {
						app.genCnt += 10 + app.selUse;
						app.selUse++;
						if (app.selUse > 10) {
							app.selUse = 10;
						}
					}
					if ((app.joy & 128L) != 0L) {
						app.selEqu -= 10 + app.selUse;
						app.selUse++;
						if (app.selUse > 10) {
							app.selUse = 10;
						}
					}
					if ((app.joy & 64L) != 0L) {
						app.selEqu += 10 + app.selUse;
						app.selUse++;
						if (app.selUse > 10) {
							app.selUse = 10;
						}
					}
				}
				// Keeps the whole pad inside the 330 px area: x from 22 to 352 and y from 130 to
				// 460. For example, a 100 px image with selEqu 300 gives 30 + 300 + 100 = 430 >
				// 352, so selEqu becomes 222.
				if (num + app.selEqu < 22) {
					app.selEqu = 22 - num;
				} else if (num + app.selEqu + num3 > 352) {
					app.selEqu = 352 - num - num3;
				}
				if (num2 + app.genCnt < 130) {
					app.genCnt = 100 - num2 + 30;
				} else if (num2 + app.genCnt + num4 > 460) {
					app.genCnt = 460 - num2 - num4;
				}
			} else if (app.selItm != 0 && sc != 1) {
				if ((app.joy & 201L) == 0L) {
					app.selUse = 0;
				}
			} else if ((app.joyTrg & 1024L) != 0L || sc == 1) {
				this.snd_req_sub(app, 14, 1);
				if (app.selAsk == 0) {
					app.genFlg = 1;
					if (app.title_jump != 0) {
						app.genFlg = 0;
						app.sub_menu_flg = 0;
						app.selItm = 0;
						app.selUse = 0;
						this.key_pos_chg(app.selEqu, app.genCnt);
						this.key_pos_save(app, app.selEqu, app.genCnt);
					} else {
						app.selItm = 0;
						app.selUse = 0;
						this.menu_setting_ret(app);
					}
				} else if (app.selAsk == 1) {
					app.selEqu = 0;
					app.genCnt = 0;
				} else {
					app.sys_save[44] += 10;
					if (app.sys_save[44] > 100) {
						app.sys_save[44] = 10;
					}
					this.data_idx_save(app, app.sys_save, 0, 0, 256);
				}
			} else if ((app.joyCnt & 128L) != 0L) {
				this.snd_req_sub(app, 13, 1);
				app.selItm = 1;
			} else if ((app.joyCnt & 9L) != 0L) {
				this.snd_req_sub(app, 13, 1);
				if ((app.joyCnt & 8L) != 0L) {
					app.selAsk++;
					if (app.selAsk > 2) {
						app.selAsk = 0;
					}
				} else {
					app.selAsk--;
					if (app.selAsk < 0) {
						app.selAsk = 2;
					}
				}
			}
		}
		// In title mode an end request clears the editor and hands control back to
		// menu_option_ctrl. Cancel first leaves move mode, and a second cancel closes the editor
		// without saving.
		if (app.title_jump != 0 && app.menu_act_time == 0) {
			if (app.title_menu_end_flg != 0) {
				app.sub_menu_flg = 0;
				app.genFlg = 0;
				app.genCnt = 0;
				this.menu_option_ctrl(app);
			} else if ((app.joyTrg & 256L) != 0L) {
				if ((app.joyTrg & 256L) != 0L) {
					this.snd_req_sub(app, 15, 1);
					if (app.selItm != 0) {
						app.selItm = 0;
					} else {
						app.genFlg = 0;
						app.genCnt = 0;
						app.selEqu = 0;
						app.sub_menu_flg = 0;
						app.menu_title = "せってい";
					}
				} else {
					this.snd_req_sub(app, 15, 1);
					app.title_menu_end_flg = 1;
				}
			}
		}
	}
	
	/// <summary>
	/// Draws the 330 px editing area and the pad sprite at the same origin-based offsets
	/// menu_setting_ctrl clamps. The sprite uses sys_save[44] as its transparency value. The
	/// transparency box uses key 16 and the two buttons use keys 14 and 15, matching the touch
	/// indices read by the controller.
	/// </summary>
	private void menu_setting_draw(gameSystem.GameLib app) {
		string[] btn_str = new string[]{"けっていする", "やりなおす"};
		int x = 22 - this.disp_size_ofs;
		int y = 100 + this.screen_ofy + 30;
		this.fillRectRGB(x, y, 330, 330, -8421505, 0, 1);
		int x2 = 30 + app.selEqu - this.disp_size_ofs;
		int y2 = 250 + app.genCnt + this.screen_ofy;
		int num = 100;
		if (app.sys_save[28] == 3 || app.sys_save[42] == 1) {
			num = num * 120 / 100;
		}
		SprReqSub(this.shared_data.sys_tex_font[2], x2, y2, -1, -1, -1, -1, 0, 0, num, num, 0, -1, 0, (int)app.sys_save[44], 100);
		this.sys_key_req(51, 22 - this.disp_size_ofs, 100 + this.screen_ofy + 30, 330, 330, 1, 2);
		this.__setColor(app, 16777215);
		this.setShadowColor(app, 0);
		this.drawString_sub(app, "操作パッド", 532, 150, 9);
		this.drawString_sub(app, "ボタンの透明度設定", 532, 178, 9);
		int opt = 4;
		int opt2 = 1;
		this.__setColor(app, 16777215);
		// Highlights appear only when sys_save[31] is nonzero and move mode is off.
		if (app.selAsk == 2 && app.sys_save[31] != 0 && app.selItm == 0) {
			opt |= 16384;
			this.__setColor(app, 16776960);
		}
		this.draw_win_cur_area(app, 446, 208, 170, 48, opt, opt2, 100, 16L);
		this.drawString_sub(app, string.Empty + this.get_str_large_num(app, (int)app.sys_save[44], 1) + "％", 531, 220, 9);
		this.__setColor(app, 16777215);
		this.drawString_sub(app, "左の四角いエリア内であれば自由に配置ができます。", 360, 56, 9);
		this.setFont(0, 20);
		this.set_font_kind(1);
		this.drawString_sub(app, "画面左下の操作パッドを移動させるには", 360, 82, 9);
		this.drawString_sub(app, "好みの位置をタップするか、ドラッグしてください。", 360, 106, 9);
		this.setFont(0, 24);
		this.set_font_kind(0);
		for (int i = 0; i < 2; i++) {
			x2 = 374;
			y2 = 316 + i * 60;
			opt = 4;
			opt2 = 1;
			this.__setColor(app, 16777215);
			if (i == app.selAsk && app.sys_save[31] != 0 && app.selItm == 0) {
				opt |= 16384;
				this.__setColor(app, 16776960);
			}
			this.draw_win_cur_area(app, x2 + 72, y2 - 2, 170, 48, opt, opt2, 100, (long)(14 + i));
			this.drawString_sub(app, btn_str[i], x2 + 157, y2 + 8, 9);
		}
	}
	
	/// <summary>
	/// Leaves move mode if it is active. Otherwise it applies and saves the position only when
	/// genFlg was set by a commit, then resets the shared fields and pops the menu.
	/// </summary>
	private void menu_setting_ret(gameSystem.GameLib app) {
		if (app.selItm != 0) {
			app.selItm = 0;
		} else {
			if (app.genFlg != 0) {
				this.key_pos_chg(app.selEqu, app.genCnt);
				this.key_pos_save(app, app.selEqu, app.genCnt);
			}
			app.menu_title = "せってい";
			app.genFlg = 0;
			app.genCnt = 0;
			app.selEqu = 0;
			kill_menu();
		}
	}
	
	/// <summary>
	/// Opens help on the topic list with group 3 focused and requests a resource unload. In game it
	/// pushes the help menu. From the title it switches gamPha to 18 instead.
	/// </summary>
	private void menu_help_init(gameSystem.GameLib app) {
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.help_idx = app.help_sub_idx = 0;
		app.help_idx_sta = 0;
		app.selGrp = 3;
		GSYS.res_unload_req_flg = 1;
		if (app.title_jump == 0) {
			add_menu(new gameSystem.Delegate(this.menu_help_ctrl), new gameSystem.Delegate(this.menu_help_draw), new gameSystem.Delegate(this.menu_help_ret));
			app.sub_cock_draw_cancel_flg = 1;
		} else {
			app.sftKeyChg2 = 31;
			app.gamPha = 18;
		}
		this.sel_ctrl_sub_init(app, 2, (int)app.help_sub_idx, 8, 2, 1);
		app.sys_menu_pha = 0;
		app.help_idx_ana_y = -1;
		app.help_idx_ana_spd = 0;
		app.genCnt = 0;
		app.menu_title = "ヘルプ";
	}
	
	/// <summary>
	/// sys_menu_pha 0 is the topic list and 1 is a scrolling page. help_idx_sta is the pixel offset
	/// at 30 px per line with 13 lines visible (390 px), so the maximum offset is (lines - 13) *
	/// 30. For example, 20 lines give a maximum of 210.
	/// </summary>
	private void menu_help_ctrl(gameSystem.GameLib app) {
		int num = 0;
		int idx = 0;
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0 && (app.selGrp != 0 || app.title_jump != 0)) {
			if (app.sys_menu_pha == 0) {
				// Tapping the current topic opens it. Tapping another only moves the cursor and
				// resets the list selection.
				if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 16760832L) != 0L) {
					int num2 = (int)this.get_sc_key_idx(app.joyTrg & 16760832L);
					if (num2 == (int)app.help_sub_idx) {
						idx = 1;
					} else {
						this.snd_req_sub(app, 13, 1);
						num = 1;
						app.help_sub_idx = (sbyte)num2;
						this.sel_ctrl_sub_init(app, 2, (int)app.help_sub_idx, 8, 2, 1);
					}
				}
				if (num == 0) {
					if ((app.joyTrg & 1024L) != 0L || idx != 0) {
						this.snd_req_sub(app, 14, 1);
						app.sys_menu_pha = 1;
						app.help_idx = 0;
						app.help_idx_sta = 0;
						app.menu_title = gameSystem.help_head[(int)app.help_sub_idx];
						// The image count passed for the page comes from this table indexed by
						// topic, so topics are limited to ten.
						int[] array = new int[]{4, 4, 4, 12, 12, 13, 13, 13, 14, 14};
						this.image_ptn_set_name_png(app, "set", 40, this.help_ptn, 1547, array[(int)app.help_sub_idx], 120);
					} else {
						app.help_sub_idx = (sbyte)this.sel_ctrl(app);
					}
				}
			} else {
				if ((app.joyCnt & 1225L) == 0L) {
					if ((app.joyTrg & 262144L) != 0L) {
						idx = 1;
					} else if ((app.joyTrg & 524288L) != 0L) {
						idx = 2;
					} else if ((app.joyCnt & 4096L) != 0L) {
						idx = 3;
					} else if ((app.joyCnt & 8192L) != 0L) {
						idx = 4;
					}
				}
				int num3;
				// drag_ctrl yields the drag delta in num3 and a flick direction. The other outputs
				// are discarded into num.
				int dir = this.drag_ctrl(0, out num, out num3, out num, out num, out num, true, 7, 6);
				if (num3 != 0 || app.help_idx_ana_spd != 0) {
					// Fling speed is stored scaled by 65535. Each frame the offset moves by
					// -speed/65535 and the speed decays to 85%, stopping once below 6 px per
					// frame. A new touch during a fling stops it and makes the current offset the
					// drag base.
					if (app.help_idx_ana_spd != 0) {
						if (this.drag_start_y[0] != -1) {
							app.help_idx_ana_y = 0;
							app.help_idx_sta_bk = app.help_idx_sta;
							app.help_idx_ana_spd = 0;
						} else {
							app.help_idx_sta += (short)(app.help_idx_ana_spd * -1 / 65535);
							app.help_idx_ana_spd = app.help_idx_ana_spd * 85 / 100;
							if (app.help_idx_ana_spd / 65535 <= 5 && app.help_idx_ana_spd / 65535 >= -5) {
								app.help_idx_ana_spd = 0;
							}
						}
					} else {
						num3 *= -1;
						// The first drag frame records the base offset. Later frames set the
						// offset to base minus the delta, and directions 6 to 9 or 14 to 17 set a
						// fling of 20, 35, 50 or 65 px per frame.
						if (app.help_idx_ana_y == -1) {
							app.help_idx_ana_y = 0;
							app.help_idx_sta_bk = app.help_idx_sta;
							app.help_idx_ana_spd = 0;
						} else {
							app.help_idx_sta = (short)(app.help_idx_sta_bk + num3);
							if (dir >= 6 && dir <= 9) {
								app.help_idx_ana_spd = -(20 + (dir - 6) * 15) * 65535;
							} else if (dir >= 14 && dir <= 17) {
								app.help_idx_ana_spd = (20 + (dir - 14) * 15) * 65535;
							}
						}
					}
					// Clamping also resets the drag start so further dragging continues from the
					// limit.
					if (app.help_idx_sta < 0) {
						app.help_idx_sta = 0;
						app.help_idx_sta_bk = app.help_idx_sta;
						app.help_idx_ana_spd = 0;
						this.drag_ctrl_start_pos_set(0, 0, 0);
					} else if (app.help_idx_sta > (short)((gameSystem.help[(int)app.help_sub_idx].Length - 13) * 30)) {
						app.help_idx_sta = (short)((gameSystem.help[(int)app.help_sub_idx].Length - 13) * 30);
						app.help_idx_sta_bk = app.help_idx_sta;
						app.help_idx_ana_spd = 0;
						this.drag_ctrl_start_pos_set(0, 0, 0);
					}
				} else {
					app.help_idx_ana_y = -1;
					if ((app.joy & 4503599627370496L) != 0L) {
						// The analog bar maps its 0 to 340 position onto 0 to 65535 and then onto
						// the offset range. For example, 170 gives about half the maximum.
						num = (int)this.get_analog_item_bar_cur_pos(app, 62, 340, 0, 2);
						num3 = num * 65535 / 340;
						app.help_idx_sta = (short)((gameSystem.help[(int)app.help_sub_idx].Length - 13) * 30 * num3 / 65535);
					} else if ((app.joyCnt & 1L) != 0L || idx == 3) {
						// Held up or down accelerates by 6 * genCnt, with genCnt rising by 2 up to
						// 14, so steps go 12, 24, ... up to 84 px. At the top or bottom the offset
						// wraps to the other end.
						app.genCnt += 2;
						if (app.genCnt > 14) {
							app.genCnt = 14;
						}
						if (app.help_idx_sta > 0) {
							app.help_idx_sta -= (short)(6 * app.genCnt);
							if (app.help_idx_sta < 0) {
								app.help_idx_sta = 0;
							}
						} else {
							// With fewer than 13 lines the maximum is negative, so it is clamped
							// to 0.
							app.help_idx_sta = (short)((gameSystem.help[(int)app.help_sub_idx].Length - 13) * 30);
							if (app.help_idx_sta < 0) {
								app.help_idx_sta = 0;
							}
						}
					} else if ((app.joyCnt & 8L) != 0L || idx == 4) {
						app.genCnt += 2;
						if (app.genCnt > 14) {
							app.genCnt = 14;
						}
						if (app.help_idx_sta + 390 == gameSystem.help[(int)app.help_sub_idx].Length * 30) {
							app.help_idx_sta = 0;
						} else {
							app.help_idx_sta += (short)(6 * app.genCnt);
							if (app.help_idx_sta + 390 > gameSystem.help[(int)app.help_sub_idx].Length * 30) {
								app.help_idx_sta = (short)(gameSystem.help[(int)app.help_sub_idx].Length * 30 - 390);
							}
						}
					} else if ((app.joyCnt & 128L) != 0L || idx == 1) {
						// Page moves jump 210 px, which is seven lines, with the same wrapping.
						if (app.help_idx_sta > 0) {
							app.help_idx_sta -= 210;
							if (app.help_idx_sta < 0) {
								app.help_idx_sta = 0;
							}
						} else {
							app.help_idx_sta = (short)((gameSystem.help[(int)app.help_sub_idx].Length - 13) * 30);
							if (app.help_idx_sta < 0) {
								app.help_idx_sta = 0;
							}
						}
					} else if ((app.joyCnt & 64L) != 0L || idx == 2) {
						if (app.help_idx_sta + 390 == gameSystem.help[(int)app.help_sub_idx].Length * 30) {
							app.help_idx_sta = 0;
						} else {
							app.help_idx_sta += 210;
							if (app.help_idx_sta + 390 > gameSystem.help[(int)app.help_sub_idx].Length * 30) {
								app.help_idx_sta = (short)(gameSystem.help[(int)app.help_sub_idx].Length * 30 - 390);
							}
						}
					}
					if ((app.joy & 9L) == 0L) {
						app.genCnt = 0;
					}
				}
			}
		}
		// From the title, an end request restores gamPha, the BGM and the soft keys, clears
		// title_jump and requests an unload. Cancel ends from the list, or from a page deletes
		// image slot 40 and returns to the list.
		if (app.title_jump != 0 && app.menu_act_time == 0) {
			if (app.title_menu_end_flg != 0) {
				app.gamPha = (short)app.bk_gamPha;
				this.bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				app.not_flip_cnt = 1;
				if (app.title_jump != 0) {
					app.sftKeyChg2 = 0;
					app.sftKeyChg2 = 7;
				}
				this.sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
				app.title_jump = 0;
				app.sys_menu_pha = 0;
				app.title_menu_end_flg = 0;
				GSYS.res_unload_req_flg = 1;
			} else if ((app.joyTrg & 256L) != 0L) {
				this.snd_req_sub(app, 15, 1);
				if (app.sys_menu_pha == 0 || (app.joyTrg & 256L) == 0L) {
					app.title_menu_end_flg = 1;
					app.sftKeyChg = 0;
				} else {
					this.image_delete(app, 40);
					app.menu_title = "ヘルプ";
					app.sys_menu_pha = 0;
				}
			}
		}
	}
}
