/*
 * Runs one frame of the game. paint_sub first handles a one-time start frame and any pending blank
 * frames. It then reads input and sends control down one of three paths: an open dialog, a staged
 * loading script driven by get_res_mode, or the main state machine switched on app.gamPha. Most
 * phases come in pairs: an init case sets fields and jumps with goto into its per-frame case, so
 * both run in the same frame. Other phase changes are written to gamPha and run on the next call.
 * State is shared through the GameLib instance (frame counters, fade counters, the sys_save bytes
 * persisted with data_idx_save) and this object's fields, and soft-key label requests are applied
 * once at the end of the phase path.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;

public partial class gameSystem
{
	/// <summary>
	/// Draws and advances exactly one frame of the given GameLib. Returns taken on storage errors,
	/// or when a quick save is continued, leave the method before the soft-key and equipment checks
	/// at its end.
	/// </summary>
	private void paint_sub(gameSystem.GameLib app)
	{
		// msg_show_flg counts down one step per call, and msg_skip_wait is put back to 5 only once
		// that countdown has reached zero.
		if (this.msg_show_flg > 0)
		{
			this.msg_show_flg--;
		}
		else
		{
			this.msg_skip_wait = 5;
		}
		// The first call only marks init_flg and draws the start screen. No input is read and no
		// phase runs on that frame.
		if (app.init_flg == 0)
		{
			app.init_flg = 1;
			this.init_start_draw();
		}
		else if (this.back_draw_cnt > 0)
		{
			// While back_draw_cnt is positive, each call blanks the whole 720x480 screen and stops
			// there, using up one count per frame.
			this.__setColor(app, 0);
			this._fillRect(0, 0, 720, 480);
			this.back_draw_cnt--;
		}
		else if (this.game_center_ctrl(app) == 0)
		{
			// Everything below runs only when game_center_ctrl returns 0. Input is processed here,
			// before the dialog, loading and phase branches that test app.joyTrg.
			this.setFont(0, KEY_DIR_10);
			this.key_proc(app);
			if (app.keep_data_chk_start != 0)
			{
				this.chr_soubi_keep(app);
			}
			// These three flags are cleared at the start of every frame, so a phase that needs one
			// (phase 12 sets ad_banner_request_cancel) has to set it again in the same frame.
			this.zoom_normal_flg = 0;
			this.ad_banner_request_cancel = 0;
			this.interstitial_request_end_flg = 0;
			// An open dialog takes the whole frame. No phase case runs, sysTim does not advance,
			// and the soft-key update after the switch is skipped until the dialog closes.
			if (app.dialogFlg != 0)
			{
				this.dialog(app, "rewrite");
				// A press in mask 33792 closes the dialog. The block clears the dialog text,
				// redraws the map, and holds input for 5 frames through joy_wait.
				if ((app.joyTrg & 33792L) != 0L)
				{
					// For the map phase KEY_DIR_SC_DN and for phase 10, not_flip_cnt is set to 2
					// as well.
					if (app.gamPha == KEY_DIR_SC_DN || app.gamPha == 10)
					{
						app.not_flip_cnt = 2;
					}
					app.diaSubStr = string.Empty;
					for (int i = 0; i < app.dia_sub_str.Length; i++)
					{
						app.dia_sub_str[i] = string.Empty;
					}
					app.dia_sub_str_col_num = 0;
					app.map_rewrite_flg = 1;
					app.dialogFlg = 0;
					app.dialog_disp_flg = 0;
					app.joy_wait = 5L;
					// sysTim is put back to the value saved in diaTim, and sound 14 is requested
					// for the close.
					app.sysTim = app.diaTim;
					this.snd_req_sub(app, 14, 1);
					// With mnuFlg bit 524288 set, both soft-key requests become KEY_DIR_7 and
					// selection is restarted with mode 2 and player_max as the count.
					if ((app.mnuFlg & 524288) != 0)
					{
						// Moving sftKeyNum into the request and zeroing sftKeyNum makes the label
						// update on a later normal frame see a difference, so the left label is
						// set again for any nonzero request.
						app.sftKeyChg = (int)app.sftKeyNum;
						app.sftKeyNum = 0;
						app.sftKeyChg2 = KEY_DIR_7;
						app.sftKeyNum2 = KEY_DIR_7;
						this.sel_ctrl_init(app, 2, (int)app.selUse, (int)app.player_max);
						this.drag_ctrl_wait_set(0, 5);
					}
					else
					{
						// The right key takes its previous number back as a new request, with the
						// same zeroing trick as the left key.
						app.sftKeyChg = (int)app.sftKeyNum;
						app.sftKeyNum = 0;
						app.sftKeyChg2 = app.sftKeyNum2;
						app.sftKeyNum2 = 0;
						this.drag_ctrl_wait_set(0, 5);
						// A nonzero item_use_mode means an item or skill use was in progress under
						// the dialog. flag records whether that use stays active afterwards.
						if (app.item_use_mode != 0)
						{
							bool flag = false;
							// Modes 1, 2 and 7 stay active only while get_have_item_num still
							// reports the item. Mode 2 restarts a two-entry selection and then
							// ends the use. Modes 1 and 7 restart selection over the party and
							// keep the use.
							if (app.item_use_mode == 1 || app.item_use_mode == 2 || app.item_use_mode == 7)
							{
								if (this.get_have_item_num(app, app.use_item_num, 0) != 0)
								{
									flag = true;
									if (app.item_use_mode == 2)
									{
										this.sel_ctrl_init(app, 0, (int)app.selUse, 2);
										flag = false;
									}
									else
									{
										this.sel_ctrl_init(app, 1, (int)app.selUse, (int)app.player_max);
									}
								}
							}
							else if (app.item_use_mode == 5 || app.item_use_mode == 6)
							{
								// For modes 5 and 6 the acting character is
								// shop_item_list[show_chr]. The use is kept, with no new
								// selection, when that character's parameter 6 is zero or below,
								// or when its status word has any of bits 263168. Status words sit
								// in 130-entry blocks from 4001, so character 3 reads index 4391 +
								// KEY_DIR_SC_DN.
								if (this.chr_para_get(app, (int)app.shop_item_list[(int)app.show_chr], 6) <= 0 || (app.scr_hensu[4001 + (int)app.shop_item_list[(int)app.show_chr] * 130 + KEY_DIR_SC_DN] & 263168) != 0)
								{
									flag = true;
								}
								else if (this.chr_para_get(app, (int)app.use_item_chr, 7) >= this.ace_shouhi_sp_get(app, this.btl_narabi_idx_get(app, (int)app.use_item_chr), (int)this.skill_data_tbl[(int)app.use_item_num][1], app.use_item_num))
								{
									flag = true;
									if (app.item_use_mode == 6)
									{
										this.sel_ctrl_init(app, 0, (int)app.selUse, 2);
										flag = false;
									}
									else
									{
										this.sel_ctrl_init(app, 1, (int)app.selUse, (int)app.player_max);
									}
								}
							}
							// selOdr is cleared whenever bit 268435456 is set, whether or not the
							// use continues.
							if ((app.mnuFlg & 268435456) != 0)
							{
								app.selOdr = 0;
							}
							// When the use ends, ANDing with -268443777 (the complement of
							// 268443776) clears mnuFlg bits 268435456, 8192 and 128. The item,
							// user, mode and wait are then reset, and an empty held-item list also
							// sends selSys back to 0.
							if (!flag)
							{
								app.mnuFlg &= -268443777;
								app.use_item_num = -1;
								app.use_item_chr = -1;
								app.item_use_mode = 0;
								app.use_item_wait_cnt = 0;
								if (app.have_item_list_max <= 0)
								{
									app.selSys = 0;
								}
							}
						}
					}
				}
			}
			else if (app.get_res_mode != 0)
			{
				// A nonzero get_res_mode runs one step of a loading script per frame. The mode
				// picks a row of get_res_mode_tbl (1 from boot, 2 from phase 11) and
				// get_res_mode_idx walks along it. draw_gage_len is set to 0, 90, 180, 270 and 360
				// by steps 1, 2, 3, 7 and 9.
				this.shared_data.sys_window_flg = KEY_DIR_18;
				int num = (int)this.get_res_mode_tbl[app.get_res_mode - 1][(int)app.get_res_mode_idx];
				switch (num)
				{
				case 1:
					// Step 1 starts curTim from sysTim. The exit test below relies on this to line
					// up the two counters.
					app.curTim = app.sysTim;
					app.draw_gage_len = 0;
					break;
				case 2:
					app.draw_gage_len = 90;
					break;
				case 3:
					// If check_free_size fails, err_code becomes 2 and the method returns before
					// the index or curTim advance.
					if (this.check_free_size(app, 409600) == 0)
					{
						this.shared_data.err_code = 2;
						return;
					}
					// Steps 5, 6 and 10 have no work here. Step 3 also loads font sets 1 and 2 and
					// sets datIni.
					this.char_font_set(app, 1);
					this.char_font_set(app, 2);
					app.datIni = 1;
					app.draw_gage_len = 180;
					break;
				case 5:
					break;
				case 6:
					break;
				case 7:
					app.draw_gage_len = 270;
					break;
				case 8:
					// While coroutine_pha is 1, step 8 steps the index back one. If the entry
					// before it is not 4, the increment below restores the index, so step 8
					// repeats every frame until the coroutine phase changes.
					if (this.coroutine_pha == 1)
					{
						app.get_res_mode_idx -= 1;
					}
					break;
				case 9:
					app.draw_gage_len = 360;
					break;
				case 10:
					break;
				}
				// The test uses the index as it stands after the step ran. Every value except 4
				// advances the index, and an entry of 4 holds it, so 4 marks the end of the row.
				if (this.get_res_mode_tbl[app.get_res_mode - 1][(int)app.get_res_mode_idx] != 4)
				{
					app.get_res_mode_idx += 1;
				}
				// Row 1 redraws the start screen. Other rows clear to white when scr_flg[101] is 2
				// and to black otherwise, and draw the loading indicator only when scr_flg[101] is
				// 0.
				if (app.get_res_mode == 1)
				{
					this.init_start_draw();
				}
				else
				{
					if (app.scr_flg[101] == 2)
					{
						this.__setColor(app, 16777215);
					}
					else
					{
						this.__setColor(app, 0);
					}
					this._fillRect(0, 0, 720, 480);
					if (app.scr_flg[101] == 0)
					{
						this.draw_now_loading(app, app.curTim, this.icade_col_par_get_sub(1, app.curTim));
					}
				}
				// The script ends only when the index rests on a 4 and sysTim and curTim agree
				// modulo 8. After step 1 set curTim = sysTim = 100, the exit can only happen when
				// curTim is 108, 116 and so on. sysTim then takes curTim's value, and ANDing with
				// -33 clears bit 32 of sys_window_flg.
				if (this.get_res_mode_tbl[app.get_res_mode - 1][(int)app.get_res_mode_idx] == 4 && app.sysTim % 8 == app.curTim % 8)
				{
					app.get_res_mode = 0;
					app.get_res_mode_idx = 0;
					this.shared_data.sys_window_flg &= -33;
					app.sysTim = app.curTim;
				}
				// curTim counts loading frames here. The normal branch overwrites it with an
				// animation phase.
				app.curTim++;
			}
			else
			{
				// sysTim advances only on normal frames, never while a dialog is open or loading
				// runs.
				app.sysTim++;
				// curTim and curTim2 cycle through 0, 1 and 2, changing every 2 and every 4
				// frames. For example, sysTim 10 gives 5 % 3 = 2 and 2 % 3 = 2, and sysTim 13
				// gives 6 % 3 = 0 and 3 % 3 = 0.
				app.curTim = app.sysTim / 2 % 3;
				app.curTim2 = app.sysTim / 4 % 3;
				app.key_pad_chg_draw = 0;
				// While pad_chg_wait is nonzero, touch positions and the queued move target are
				// cleared every frame.
				if (app.pad_chg_wait != 0)
				{
					this.touch_pos_clr();
					this.ply_next_pos_init(app);
					app.pad_chg_wait--;
				}
				// twitter_ctrl is driven only while twitter_req_stat is nonzero.
				if (this.twitter_req_stat != 0)
				{
					this.twitter_ctrl(app);
				}
				int num;
				// num is declared outside the switch because several cases reuse it: as a loop
				// counter in case 5, and to hold draw_pos_bai_flg around cases 43 and 59.
				switch (app.gamPha)
				{
				case 0:
				{
					// Phase 0 is the boot sequence. It clears both soft labels and redraws the
					// start screen, then steps the gamMod sub-state once per frame.
					this._setSoftLabel(app, 0, string.Empty);
					app.sftKeyChg = -1;
					app.sftKeyNum = 0;
					this._setSoftLabel(app, 1, string.Empty);
					app.sftKeyChg2 = -1;
					app.sftKeyNum2 = 0;
					this.__setColor(app, 0);
					this._fillRect(0, 0, 720, 480);
					this.init_start_draw();
					this.__setColor(app, 16777215);
					int gamMod = (int)app.gamMod;
					// The sub-states run in this order: 0 checks free space and moves to
					// KEY_DIR_6, 20 opens the record store, 3 loads saved data, 1 marks the first
					// run, and 2 leaves for loading and the next phase.
					switch (gamMod)
					{
					case 0:
						this.shared_data.sys_window_flg = 2;
						// A zero file_free_size raises err_code 1 only when no earlier error is
						// set, and the frame then stops.
						if (this.shared_data.err_code == 0 && this.file_free_size(app) == 0)
						{
							this.shared_data.err_code = 1;
							return;
						}
						app.gamMod = KEY_DIR_6;
						break;
					case 1:
						// sys_save[0] is set to 1 and saved once, so later boots that load the
						// stored block skip this sub-state.
						if (app.sys_save[0] != 1)
						{
							app.sys_save[0] = 1;
							this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
						}
						app.gamMod = 2;
						break;
					case 2:
					{
						// Loading script row 1 starts on the next frame, and fade_cnt -1 seeds the
						// fade in phase 9.
						app.get_res_mode = 1;
						app.get_res_mode_idx = 0;
						app.draw_gage_len = 0;
						// The analytics question (phases 78 to 111) appears only while
						// sys_save[KEY_DIR_MOVE] is 0. Phase 111 sets it to 1 once the player
						// answers.
						if (app.sys_save[KEY_DIR_MOVE] == 0)
						{
							app.gamPha = 78;
						}
						else
						{
							app.gamPha = 9;
						}
						app.gage_disp_flg = 0;
						app.fade_cnt = -1;
						this.shared_data.key_spr_not_draw = 1;
						this.analytics_setting(app);
						if (this.icade_btn_data_init_chk())
						{
							this.icade_btn_data_init();
						}
						this.icade_joy_data_work_set();
						// icade_active follows the sys_save[101] setting, and the cursor is reset
						// after it.
						if (app.sys_save[101] != 0)
						{
							this.icade_active = true;
						}
						else
						{
							this.icade_active = false;
						}
						this.icade_key_csr_init();
						break;
					}
					case 3:
						// The stored block is read into any_buff first. sys_save is overwritten
						// only when the stored block's first byte is nonzero and no reset is
						// pending through gamIniFlg.
						this.data_idx_load(app, app.any_buff, 0, app.sys_save.Length);
						if (app.gamIniFlg || app.any_buff[0] == 0)
						{
							app.gamIniFlg = false;
							// A reset or empty store zeroes 2000 scr_flg entries, 8000 scr_hensu
							// entries, five 121-entry tmp_hensu blocks and all of kakin_hensu,
							// then goes to sub-state 1.
							for (int i = 0; i < 2000; i++)
							{
								app.scr_flg[i] = 0;
							}
							for (int i = 0; i < 8000; i++)
							{
								app.scr_hensu[i] = 0;
							}
							for (int i = 0; i < 5; i++)
							{
								for (int j = 0; j < 121; j++)
								{
									app.tmp_hensu[i * 121 + j] = 0;
								}
							}
							for (int i = 0; i < app.kakin_hensu.Length; i++)
							{
								app.kakin_hensu[i] = 0;
							}
							app.gamMod = 1;
							this.snd_vol_chg(app);
						}
						else
						{
							this.data_idx_load(app, app.sys_save, 0, app.sys_save.Length);
							this.snd_vol_chg(app);
							// Each key position is a 16-bit value stored low byte first. Bytes
							// 0x34 at 200 and 0x12 at 201 give 0x1234 (4660).
							this.key_pos_chg(((int)app.sys_save[201] & 255) << 8 | ((int)app.sys_save[200] & 255), ((int)app.sys_save[203] & 255) << 8 | ((int)app.sys_save[202] & 255));
							// Four 32-bit seed words are kept at offsets 110, 114, 118 and 122 of
							// sys_save and restored into random stream 1.
							long num2 = this.bdat_get(app, app.sys_save, 110, 4) & 4294967295L;
							long num3 = this.bdat_get(app, app.sys_save, 114, 4) & 4294967295L;
							long num4 = this.bdat_get(app, app.sys_save, 118, 4) & 4294967295L;
							long num5 = this.bdat_get(app, app.sys_save, 122, 4) & 4294967295L;
							// All four words being zero means no seed was ever stored. A new one
							// is made from the current millisecond plus 1 (so 1 to 1000), and its
							// state is written back and saved.
							if (num2 == 0L && num3 == 0L && num4 == 0L && num5 == 0L)
							{
								this.set_seed(app, 1, DateTime.Now.Millisecond + 1);
								this.bdat_set(app, app.sys_save, 110, (int)(app.srnd_x[1] & 4294967295L), 4);
								this.bdat_set(app, app.sys_save, 114, (int)(app.srnd_y[1] & 4294967295L), 4);
								this.bdat_set(app, app.sys_save, 118, (int)(app.srnd_z[1] & 4294967295L), 4);
								this.bdat_set(app, app.sys_save, 122, (int)(app.srnd_w[1] & 4294967295L), 4);
								this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
							}
							else
							{
								this.set_seed(app, 1, num2, num3, num4, num5);
							}
							if (app.sys_save[0] == 0)
							{
								app.gamMod = 1;
							}
							else
							{
								app.gamMod = 2;
							}
						}
						// Sub-state 2 is taken when sys_save[0] is nonzero, and sub-state 1
						// otherwise.
						app.gage_disp_flg = 1;
						break;
					case 20:
						// If _initRecordStore sets an error, the frame ends and the sub-state
						// stays at 20.
						this._initRecordStore(app);
						if (this.shared_data.err_code != 0)
						{
							return;
						}
						app.gamMod = 3;
						break;
					}
					break;
				}
				case 78:
					// Phase 78 records the start time and falls into 79, which shows the intro
					// message screen.
					this._setSoftLabel(app, 0, string.Empty);
					app.sftKeyChg = -1;
					app.sftKeyNum = 0;
					app.time_f = UnityEngine.Time.time;
					app.gamPha = 79;
					app.genCnt = 0;
					app.gamIniFlg2 = false;
					goto case 79;
				case 79:
				{
					int num2 = KEY_DIR_16;
					int num3 = KEY_DIR_26;
					this.window_draw(app, num2, num3, 670, 260, 8, 4, 100);
					this.__setColor(app, 16776960);
					this.setShadowColor(app, 0);
					// Entry 0 of shokai_msg_str is the heading. The remaining entries are drawn
					// one per row of height KEY_DIR_18, and from entry 10 on they use colour
					// 16711680.
					this.drawString_sub(app, this.shokai_msg_str[0], 360, KEY_DIR_MAX, 9);
					int num4 = this.shokai_msg_str.Length;
					for (int i = 1; i < num4; i++)
					{
						this.__setColor(app, 16777215);
						if (i >= 10)
						{
							this.__setColor(app, 16711680);
						}
						this.drawString_sub(app, this.shokai_msg_str[i], 360, KEY_DIR_10 + i * KEY_DIR_18, 9);
					}
					// Input is ignored for the first 3 seconds after phase 78 stored time_f.
					if (UnityEngine.Time.time - app.time_f >= 3f)
					{
						if (app.genCnt == 0)
						{
							// A screen-sized tap area is registered, and the prompt bobs 0 to 4
							// pixels as sysTim/4 % 5 cycles.
							this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
							this.draw_ptn(app, 63, 640, 260 + app.sysTim / 4 % 5);
							// A press in mask 17408 starts a five-frame fade-out by setting genCnt
							// to 5.
							if ((app.joyTrg & 17408L) != 0L)
							{
								app.genCnt = 5;
							}
						}
						else
						{
							// The overlay alpha is 255*(5-genCnt)/5, drawn before genCnt drops.
							// Frames draw 0, 51, 102, 153 and 204, and then the phase moves to
							// 110.
							this.fillRectRGB(0, 0, 720, 480, 0 | (255 * (5 - app.genCnt) / 5 & 255) << KEY_DIR_10, 0, 1);
							app.genCnt--;
							if (app.genCnt == 0)
							{
								app.gamPha = 110;
							}
						}
					}
					break;
				}
				case 110:
					// Phase 110 sets up the analytics consent screen with two choices and falls
					// into 111.
					this._setSoftLabel(app, 0, string.Empty);
					app.sftKeyChg = -1;
					app.sftKeyNum = 0;
					app.gamPha = 111;
					app.genFlg = 1;
					app.genCnt = 5;
					app.selAsk = 0;
					this.sel_ctrl_init(app, 0, (int)app.selAsk, 2);
					goto case 111;
				case 111:
				{
					// genFlg drives 111. At 1 the screen fades in. At 2 the first input is
					// awaited. At 0 the cursor moves freely. At 3 and above, the confirmed choice
					// is held highlighted. genCnt counts the fades.
					int num2 = 0;
					long num3 = 0L;
					int num4 = -this.screen_ofx;
					int num5 = 0;
					int num6 = this.screen_width;
					int num7 = 480;
					this.window_draw(app, num4, num5, num6, num7, 8, 4, 100);
					int num8 = 10;
					int num9 = KEY_DIR_12;
					this.__setColor(app, 16777215);
					this.setShadowColor(app, 0);
					int num10 = this.analytics_qes_msg_str.Length;
					for (int i = 0; i < num10; i++)
					{
						this.drawString_sub(app, this.analytics_qes_msg_str[i], 360, num8 + i * num9, 9);
					}
					// The privacy link sits on the row after seven text rows. Its tap box is the
					// text width plus 10 pixels each side, centred: a 300-pixel text gives a
					// 320-wide box at x 200.
					int num11 = num8 + 7 * num9;
					int num12 = 10;
					int num13 = 4;
					int num14 = this.get_str_width(this.analytics_privacy_url);
					num6 = num14 + num12 * 2;
					num7 = num9;
					int num15 = (720 - num6) / 2;
					int num16 = num11 - num13;
					// Key area KEY_DIR_10 covers the link text. A press on it is tested below as
					// bit 16777216.
					this.sys_key_req(KEY_DIR_10, num15, num16, num6, num7, 1, 2);
					this.__setColor(app, 65535);
					this.drawString_sub(app, this.analytics_privacy_url, 360, num11, 9);
					num6 = num14;
					num7 = 2;
					num13 = 4;
					num15 = (720 - num6) / 2;
					// A 2-pixel underline is drawn 4 pixels below the text, using the text's own
					// width.
					num16 = num11 + this.str_getHeight() + num13;
					this._fillRect(num15, num16, num6, num7);
					for (int i = 0; i < app.selMax; i++)
					{
						int num17 = 4;
						int num18 = 0;
						this.__setColor(app, 16777215);
						if (i == app.selAsk)
						{
							// The cursor highlight is shown only at genFlg 0 or 3 and above.
							// genFlg 3 and above adds bit 1048576 to the box style.
							if (app.genFlg == 0 || app.genFlg >= 3)
							{
								num17 = 16388;
								if (app.genFlg >= 3)
								{
									num17 |= 1048576;
								}
								this.__setColor(app, 16776960);
								num18 = 1;
							}
						}
						// Key ids 14 and 15 are given to the boxes only when no fade is running.
						// During a fade, num3 stays 0 and the boxes take no taps.
						if (app.genCnt == 0)
						{
							num3 = 14 + i;
						}
						num6 = 684;
						num7 = KEY_DIR_28;
						// Each choice box is 684 wide, starting at x 18. Rows start at y 380 and
						// are KEY_DIR_28 + 8 apart.
						num15 = (720 - num6) / 2;
						num16 = 380 + i * (num7 + 8);
						this.draw_win_cur_area(app, num15, num16, num6, num7, num17, num18, 100, num3);
						this.drawString_sub(app, this.analytics_qes_str[i], num15 + num6 / 2, num16 + num7 / 2 - 10 - 4, 9);
					}
					if (app.genCnt == 0)
					{
						// A tap counts only when no bits of 1225 are held. Tapping the current
						// choice confirms it, and at genFlg 2 tapping either choice confirms it at
						// once.
						if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L)
						{
							int num19 = (int)app.selAsk;
							app.selAsk = this.get_sc_key_idx(app.joyTrg & 49152L);
							if (num19 == app.selAsk)
							{
								num2 = 1;
							}
							else
							{
								this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
								this.sel_ctrl_init(app, 0, (int)app.selAsk, app.selMax);
								if (app.genFlg == 2)
								{
									num2 = 1;
								}
							}
						}
						if ((app.joyTrg & _KEY_DIR_SELECT) != 0L && app.genFlg == 0)
						{
							num2 = 1;
						}
						// Confirming stores the answer in sys_save[KEY_DIR_SHARP] (0 for the first
						// choice, 1 for the second), marks the question answered and saves. It
						// then re-applies analytics settings and starts the hold at genFlg 3.
						if (num2 != 0)
						{
							this.snd_req_sub(app, 14, 1);
							if (app.selAsk == 0)
							{
								app.sys_save[KEY_DIR_SHARP] = 0;
							}
							else
							{
								app.sys_save[KEY_DIR_SHARP] = 1;
							}
							app.sys_save[KEY_DIR_MOVE] = 1;
							this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
							app.genCnt = 5;
							this.analytics_setting(app);
							app.genFlg = 3;
						}
						else if ((app.joyTrg & 16777216L) != 0L)
						{
							// The link opens through Unity's Application.OpenURL.
							UnityEngine.Application.OpenURL(this.analytics_privacy_url);
						}
						else if (app.genFlg == 2)
						{
							// At genFlg 2, key bit 1 or 8 picks the first or second choice without
							// confirming and switches to cursor mode (genFlg 0).
							if ((app.joyTrg & 1L) != 0L)
							{
								app.selAsk = 0;
								app.genFlg = 0;
							}
							else if ((app.joyTrg & 8L) != 0L)
							{
								app.selAsk = 1;
								app.genFlg = 0;
							}
							if (app.genFlg == 0)
							{
								this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
								this.sel_ctrl_init(app, 0, (int)app.selAsk, 2);
							}
						}
						else if (app.genFlg == 0)
						{
							app.selAsk = (short)this.sel_ctrl(app);
						}
					}
					else if (app.genFlg == 1)
					{
						// The fade-in alpha is 255*genCnt/5: 255, 204, 153, 102, 51. At genCnt 0,
						// input opens at genFlg 2.
						this.fillRectRGB(0, 0, 720, 480, 0 | (255 * app.genCnt / 5 & 255) << KEY_DIR_10, 0, 1);
						app.genCnt--;
						if (app.genCnt == 0)
						{
							app.genFlg = 2;
						}
					}
					else if (app.genFlg >= 3)
					{
						// The highlight is held until genFlg reaches KEY_DIR_2. Going back to 0
						// with genCnt still 5 then runs the fade-out below.
						app.genFlg++;
						if (app.genFlg >= KEY_DIR_2)
						{
							app.genFlg = 0;
						}
					}
					else
					{
						// This fade-out draws 0 to 204 over five frames and then enters phase 9.
						this.fillRectRGB(0, 0, 720, 480, 0 | (255 * (5 - app.genCnt) / 5 & 255) << KEY_DIR_10, 0, 1);
						app.genCnt--;
						if (app.genCnt == 0)
						{
							app.gamPha = 9;
						}
					}
					break;
				}
				case 9:
				{
					// Phase 9 counts fade_cnt up from -1. Font set 128 is loaded on the frame that
					// reads 0, overlays of 51 to 204 follow, and at 5 the phase moves to 2 without
					// drawing.
					int num2 = 1;
					if (app.fade_cnt == 0)
					{
						this.char_font_set(app, 128);
					}
					app.fade_cnt++;
					if (app.fade_cnt >= 5)
					{
						app.gamPha = 2;
						num2 = 0;
					}
					if (num2 != 0)
					{
						this.init_start_draw();
						if (app.fade_cnt > 0)
						{
							this.fillRectRGB(0, 0, 720, 480, 0 | (255 * app.fade_cnt / 5 & 255) << KEY_DIR_10, 0, 1);
						}
					}
					break;
				}
				case 2:
					// game_q_save_data -1 makes phase 7 check again for a quick save.
					this.game_q_save_data = -1L;
					this._setSoftLabel(app, 0, string.Empty);
					app.sftKeyChg = -1;
					app.sftKeyNum = 0;
					app.logo_idx = 0;
					app.fade_cnt = 0;
					this.ver_str = "Ver:" + Binding.ver_str_get();
					this.init_start_end();
					goto case 3;
				case 3:
				{
					// The logo table has one entry, so only logo_idx 0 is a valid index here.
					int[] array = new int[]
					{
						1
					};
					this.image_ptn_set_name_png(app, "set", 1, null, -1, array[(int)app.logo_idx], KEY_ALL_WORK_IDX);
					// logo_cnt is the number of frames the logo shows, and fade_cnt 5 starts it
					// fully covered.
					app.logo_cnt = this.logo_cnt_tim[(int)app.logo_idx];
					app.fade_cnt = 5;
					app.gamPha = 4;
					break;
				}
				case 4:
				{
					this.__setColor(app, 16777215);
					this._fillRect(0, 0, 720, 480);
					this.clip_enable_flg = false;
					// The logo is stretched to 1136x480 at x -208, which centres it on the
					// 720-wide screen because (720 - 1136) / 2 = -208.
					this.SprReqSubF(this.shared_data.all_img[1], -208, 0, -1, -1, -1, -1, 0, 0, 1136f / (float)this.Iget_image_width(1), 480f / (float)this.Iget_image_height(1), 0, -1, 0, 100, 100);
					this.clip_enable_flg = true;
					this.fillRectRGB(0, 0, 720, 480, 0 | (255 * app.fade_cnt / 5 & 255) << KEY_DIR_10, 0, 1);
					this.i3d_flush(app);
					// When the count runs out, the next phase comes from logo_pha_chg and logo_idx
					// moves on.
					if (app.logo_cnt == 0)
					{
						app.gamPha = (short)this.logo_pha_chg[(int)app.logo_idx];
						app.logo_idx += 1;
						if (app.gamPha == 5)
						{
							// Values 0 to 2 of sys_save[KEY_DIR_23] cycle 0 to 2, 2 to 1, 1 to 0
							// on each pass and are saved. Values above 2 are left alone and not
							// saved.
							if ((int)app.sys_save[KEY_DIR_23] <= 2)
							{
								if (app.sys_save[KEY_DIR_23] == 0)
								{
									app.sys_save[KEY_DIR_23] = 2;
								}
								else
								{
									app.sys_save[KEY_DIR_23]--;
								}
								this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
							}
							this.__setColor(app, 0);
							this._fillRect(0, 0, 720, 480);
							app.gamPha = 5;
							app.genCnt = 0;
							string text = string.Empty;
							// ver_str is sent to analytics with an "a" suffix when crack_flg is
							// set.
							if (this.shared_data.crack_flg != 0)
							{
								text += "a";
							}
							this.analytics_send_idx(app, 63, this.ver_str + text, 1L);
						}
					}
					else
					{
						// The frame where logo_cnt still equals its table value loads battle
						// materials and sys_save[KEY_DIR_29] character models, slots 8 and up.
						// Each texture name is built from the index, ini_ply_data[i][3] and a job
						// string.
						if (app.logo_cnt == this.logo_cnt_tim[(int)app.logo_idx])
						{
							this.btl_chr_material_load();
							app.def_chr_obj_num = (int)app.sys_save[KEY_DIR_29];
							for (int i = 0; i < (int)app.sys_save[KEY_DIR_29]; i++)
							{
								this.GSYS.fbx_data_read(8 + i, "cha/cha");
								this.makeTexture_png_sub(8 + i, 100 + i, string.Concat(new object[]
								{
									"cha/cha",
									i,
									string.Empty,
									this.ini_ply_data[i][3],
									this.chr_obj_job_str[KEY_DIR_2]
								}), 0, 1, 0);
							}
						}
						this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
						// After the fade-in ends, a press cuts logo_cnt to 5, which starts the
						// fade-out.
						if (app.fade_cnt == 0 && (app.joyTrg & 17408L) != 0L)
						{
							app.logo_cnt = 5;
						}
						// With 60 frames, fade_cnt falls 5 to 0 during the first five frames. From
						// logo_cnt 4 down to 0 it rises 1 to 5, so the phase changes under a full
						// overlay.
						app.logo_cnt--;
						if ((int)app.logo_cnt < 5)
						{
							app.fade_cnt += 1;
						}
						else if (app.fade_cnt != 0)
						{
							app.fade_cnt -= 1;
						}
					}
					break;
				}
				case 100:
					// Phase 100 releases the news window and goes straight to 102.
					this.news_window_release();
					app.gamPha = 102;
					goto case 102;
				case 101:
				{
					// Phase 101 shows a panel with two choices. Index 0 opens the page and index 1
					// goes back. selNum 2 or 3 records which choice was confirmed.
					this.clip_enable_flg = false;
					this.SprReqSubF(this.shared_data.all_img[2], -208, -144, -1, -1, -1, -1, 0, 0, 1136f / (float)this.Iget_image_width(2), 768f / (float)this.Iget_image_height(2), 0, -1, 0, 100, 100);
					this.clip_enable_flg = true;
					int num2 = 700;
					int num3 = 250;
					// The panel is 700x250, centred at x 10 and placed KEY_DIR_2 above the bottom.
					// Three inset rectangles draw its border.
					int num4 = (720 - num2) / 2;
					int num5 = 480 - num3 - KEY_DIR_2;
					this.fillRectRGB(num4, num5, num2, num3, -2147192900, 0, 1);
					this.__setColor(app, 2434341);
					this._drawRect(num4, num5, num2, num3);
					this.__setColor(app, 13618653);
					this._drawRect(num4 + 1, num5 + 1, num2 - 2, num3 - 2);
					this.__setColor(app, 7828625);
					this._drawRect(num4 + 2, num5 + 2, num2 - 4, num3 - 4);
					int num6 = num5 + KEY_DIR_2;
					int num7 = KEY_DIR_16;
					this.__setColor(app, 16777215);
					this.setHutiColor(app, 0);
					this.drawString_sub(app, "KEMCOのFacebookページを「いいね！」して", 360, num6, 5);
					this.drawString_sub(app, "最新情報やセール情報をゲット！", 360, num6 + num7, 5);
					int num8 = 660;
					int num9 = 80;
					int num10 = (720 - num8) / 2;
					int num11 = num5 + 76;
					int num12 = 90;
					for (int i = 0; i < 2; i++)
					{
						int num13 = KEY_DIR_18;
						if (app.selNum == i)
						{
							num13 = 16448;
						}
						this.draw_win_cur_area(app, num10, num11 + i * num12, num8, num9, num13, (long)(14 + i));
						this.__setColor(app, 16777215);
						int num14 = 1;
						if (app.selNum == i)
						{
							this.__setColor(app, 16776960);
							this.setHutiColor(app, 0);
							num14 |= 4;
						}
						if (i == 0)
						{
							this.drawString_sub(app, "KEMCOのFacebookページへ", 360, num11 + i * num12 + (num9 - KEY_DIR_6) / 2, num14);
						}
						else
						{
							this.drawString_sub(app, "戻る", 360, num11 + i * num12 + (num9 - KEY_DIR_6) / 2, num14);
						}
					}
					this.shared_data.key_spr_not_draw = 1;
					this.cock_waku_draw(app, 0);
					// num15 marks a confirmed choice. Tapping the current choice confirms it,
					// tapping the other only moves the cursor, soft key 1 always means back, and
					// select confirms the current choice.
					int num15 = 0;
					if ((app.joyTrg & this.tap_key_get(14, 2)) != 0L)
					{
						int num16 = this.get_tap_key_idx(app.joyTrg, 14, 2);
						if (num16 == app.selNum)
						{
							num15 = 1;
							if (app.selNum == 0)
							{
								app.selNum = 2;
							}
							else
							{
								app.selNum = 3;
							}
						}
						else
						{
							app.selNum = (short)num16;
							this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
						}
					}
					else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
					{
						num15 = 1;
						app.selNum = 3;
					}
					else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
					{
						num15 = 1;
						if (app.selNum == 0)
						{
							app.selNum = 2;
						}
						else
						{
							app.selNum = 3;
						}
					}
					else
					{
						this.sel_ctrl(app);
					}
					if (num15 != 0)
					{
						this.snd_req_sub(app, 14, 1);
						// selNum 2 opens the page through phase 102. Anything else returns to the
						// title setup in phase 5.
						if (app.selNum == 2)
						{
							app.gamPha = 102;
						}
						else
						{
							app.gamPha = 5;
						}
					}
					break;
				}
				case 102:
					// Phase 102 returns to title setup next frame. It passes a pair of page
					// addresses, picked by the japan flag, to jump_web_page2.
					app.gamPha = 5;
					this.__setColor(app, 0);
					this._fillRect(0, 0, 720, 480);
					if (japan)
					{
						string url = "fb://profile/000000000000000";
						string url_web = "http://www.facebook.com/gamestudio.japan";
						this.jump_web_page2(url, url_web);
					}
					else
					{
						string url = "fb://profile/000000000000001";
						string url_web = "http://www.facebook.com/gamestudio.global";
						this.jump_web_page2(url, url_web);
					}
					break;
				case 106:
					this.news_window_release();
					// Phases 106 and 107 call otoiawase_req and go back to the title. For 8
					// frames, otoiawase_wait hides that button and discards input.
					app.gamPha = 107;
					goto case 107;
				case 107:
					app.gamPha = 7;
					this.otoiawase_wait = 8;
					this.otoiawase_req();
					goto case 7;
				case 5:
				{
					// Coming back from a game, map_op_del_flg restores title resources. Any
					// battle-consumed points in btl_shouhi_agp_num are first added to kakin_hensu,
					// saved and refreshed, then zeroed so they are counted once.
					if (app.map_op_del_flg)
					{
						this.ad_banner_request(app, 0);
						this.btl_model_return(app);
						if (app.btl_shouhi_agp_num != 0)
						{
							this.sint_add(app, app.kakin_hensu, 0, (int)app.btl_shouhi_agp_num);
							this.data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
							this.kakin_point_update(app);
							app.btl_shouhi_agp_num = 0;
						}
						this.image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
						this.menu_bup_img_reset(app);
						this.app_image_load();
						app.map_op_del_flg = false;
						this.shared_data.draw_counter = 0;
						this.setFont(0, KEY_DIR_10);
						this.set_font_kind(0);
					}
					this.game_q_save_data = -1L;
					// Phase 5 is the title setup. It reloads kakin_hensu from storage and stops
					// sound, images, battle and map resources before loading the title images.
					this.data_idx_load_short(app, app.kakin_hensu, 6, app.kakin_hensu.Length * 2);
					this.shared_data.sys_window_flg = 4;
					app.joy_wait = 6L;
					app.joyTrg = 0L;
					app.selOpt = 0;
					app.selOptSta = 0;
					this.snd_stop(app, 0);
					this.snd_stop(app, 1);
					this.ctl_img_free(app);
					this.btl_chr_img_init(app);
					this.map_chr_img_free(app);
					this.btl_voi_all_release();
					this.GSYS.game_btl_flg = false;
					this.GSYS.game_btbg_flg = false;
					app.fldNum = -1;
					app.plaNum = -1;
					app.startGameTime = (app.suspendTime = 0L);
					app.cur_col = 0;
					app.clr_save_flg = 0;
					if (this.icade_btn_data_init_chk())
					{
						this.icade_btn_data_init();
					}
					this.icade_joy_data_work_set();
					// If check_free_size fails, err_code becomes 2 and the frame ends, and phase 5
					// is tried again on the next call.
					if (this.check_free_size(app, 307200) == 0)
					{
						this.shared_data.err_code = 2;
						return;
					}
					app.keep_data_chk_start = 0;
					this.image_ptn_set_name_png(app, "set", 1, this.title_new_ptn, 727, 0, KEY_ALL_WORK_IDX);
					this.image_ptn_set_name_png(app, "set", 2, null, -1, 3, KEY_ALL_WORK_IDX);
					this.image_ptn_set_name_png(app, "set", 3, this.copy_ptn, 724, 10, -1);
					this.image_ptn_set_name_png(app, "set", 10, null, -1, 8, KEY_ALL_WORK_IDX);
					app.title_bg_cnt = 0;
					app.title_bg_cnt2 = 0;
					app.title_bg_add = 32767;
					app.title_bg_add_hugo = 1;
					this.draw_title_init(app);
					// logo_cnt 0 starts the title in its press-to-start state, and the menu
					// appears only after select sets it to -1 in phase 7.
					app.logo_cnt = 0;
					app.fade_cnt = 5;
					// Zoom layers 1 to 6 are reset to 1. num is reused as the counter here.
					for (num = 1; num < 7; num++)
					{
						this.layer_zoom[num] = 1f;
					}
					app.bk_layer_zoom = 0f;
					app.game_load_flg = 0;
					app.kakin_shop_flg = 0;
					app.review_flg = 0;
					app.kakin_jump_flg = 0;
					this.menu_ret_cancel_flg = 0;
					this.chr_draw_scale_half_flg = 0;
					this.back_enable_flg = 1;
					this.cock_half_wait_init(app);
					// A full collection waits for finalizers after the large frees above.
					GC.Collect();
					GC.WaitForPendingFinalizers();
					app.now_loading_type = 0;
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = 0;
					app.soft_key_ret_hide = 0;
					app.zukan_jump_flg = 0;
					app.kakin_gatya_flg = 0;
					app.emy_call_flg = 0;
					app.emy_call_btl_flg = 0;
					this.menu_work_init();
					this.btl_ad_banner_show_flg = 0;
					goto case 6;
				}
				case 6:
				{
					// Phase 6 builds the title menu state, then falls into 7.
					this.game_q_save_flg = 1L;
					this.game_q_save_data = -1L;
					int num2 = 0;
					int num3 = 0;
					app.ttlDsp = 0;
					app.worpWalk = 0;
					app.mini_map_wait = 0;
					app.mini_map_pos = 255;
					int num4 = 0;
					// save_item_make fills sav_tmp_dat. Any of the five slots with a nonzero first
					// entry turns on ttlDsp, which enables loading a save, and moves the starting
					// cursor to 2.
					this.save_item_make(app);
					for (int i = 0; i < 5; i++)
					{
						if (app.sav_tmp_dat[i][0] != 0)
						{
							num4 = 1;
							break;
						}
					}
					if (num4 != 0)
					{
						app.ttlDsp = 1;
						num3 = 2;
						num2 = 2;
					}
					this.sel_ctrl_init(app, 0, num3, 5);
					// An existing quick save moves the cursor to entry 1 instead.
					if (this.quick_save_chk(app) != 0)
					{
						app.selNum = 1;
						num2 = 1;
					}
					if (app.sys_save[101] != 0)
					{
						this.icade_active = true;
					}
					else
					{
						this.icade_active = false;
					}
					this.icade_key_csr_init();
					app.endFlg = 0;
					app.genFlg = 0;
					app.genCnt = 0;
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;
					app.taiken_save_flg = 0;
					app.efe_wait_pha = 0;
					app.efe_wait_worp_x = -1;
					app.debComIdx = 0;
					app.bk_bgm = 0;
					app.bk_gamPha = 6;
					app.gamPha = 7;
					app.keep_data_chk_start = 0;
					this.shared_data.sys_window_flg = KEY_DIR_2;
					this.shared_data.key_spr_not_draw = 1;
					app.menu_act_time = 0;
					this.gctrl_game_init(app);
					app.review_flg = 0;
					this.movie_loop_cnt = UnityEngine.Time.realtimeSinceStartup;
					app.mnuFlg = 0;
					app.efe_end_next_pha = 0;
					// With a quick save, the list holds items 0 to 5. Without one it holds 0, 2,
					// 3, 4 and 5. When crack_flg is set, either list is one item shorter.
					if (this.quick_save_chk(app) != 0)
					{
						for (int i = 0; i < 6; i++)
						{
							app.have_item_list[i] = (short)i;
						}
						app.have_item_list_max = 6;
						if (this.shared_data.crack_flg != 0)
						{
							app.have_item_list_max--;
						}
					}
					else
					{
						app.have_item_list[0] = 0;
						app.have_item_list[1] = 2;
						app.have_item_list[2] = 3;
						app.have_item_list[3] = 4;
						app.have_item_list[4] = 5;
						app.have_item_list_max = 5;
						if (num2 != 0)
						{
							num2 = 1;
						}
						if (this.shared_data.crack_flg != 0)
						{
							app.have_item_list_max--;
						}
					}
					app.itemIdxSta = 0;
					app.itemIdx = 0;
					// The last argument is num2 - 2. A quick save gives 1, so -1. With no quick
					// save, a used slot collapses 2 to 1, giving -1, and no saves gives -2.
					this.dram_roll_init(0, 1, 300, 262, app.have_item_list, null, null, 300, 60, app.have_item_list_max, 5, num2 - 2, 2);
					this.daily_bonus_flg = 0;
					goto case 7;
				}
				case 7:
				{
					// -1 means unknown. The quick save is checked once and cached as 0 or 1.
					if (this.game_q_save_data == -1L)
					{
						this.game_q_save_data = 0L;
						if (this.quick_save_chk(app) != 0)
						{
							this.game_q_save_data = 1L;
						}
					}
					this.shared_data.enable_vol = 1;
					app.title_jump = 0;
					app.btl_jump = 0;
					app.kakin_jump_flg = 0;
					app.sync_time = 90;
					this.bgm_req(app, 0);
					// The cursor passes through icade_key_csr_get each frame, so the
					// external-controller cursor can override selNum.
					app.selNum = (short)this.icade_key_csr_get((int)app.selNum);
					this.__setColor(app, 786487);
					this.draw_title(app);
					this.i3d_flush(app);
					this.__setColor(app, 16776960);
					this.setHutiColor(app, 0);
					int num2 = 0;
					// logo_cnt -1 is the menu state. The layout without crack_flg has three lower
					// buttons, including index 5. With crack_flg set, only two are drawn, at other
					// positions.
					if (app.logo_cnt == -1)
					{
						if (this.shared_data.crack_flg == 0)
						{
							this.draw_ptn_key(app, "ヘルプ", KEY_DIR_6, 370, KEY_DIR_1, 4, (int)app.selNum);
							this.draw_ptn_key(app, "せってい", 260, 370, KEY_DIR_3, 3, (int)app.selNum);
							this.draw_ptn_key(app, "レビュー", 500, 370, KEY_DIR_5, 5, (int)app.selNum);
						}
						else
						{
							this.draw_ptn_key(app, "ヘルプ", 140, 370, KEY_DIR_1, 4, (int)app.selNum);
							this.draw_ptn_key(app, "せってい", 380, 370, KEY_DIR_3, 3, (int)app.selNum);
						}
						// The last argument greys out a button: continue when no quick save
						// exists, load when ttlDsp is 0.
						this.draw_ptn_key2(app, "コンティニュー", KEY_DIR_6, 292, KEY_DIR_12, 1, (int)app.selNum, (this.game_q_save_data != 0L) ? 0 : 1);
						this.draw_ptn_key(app, "はじめから", 260, 292, 14, 0, (int)app.selNum);
						this.draw_ptn_key2(app, "つづきから", 500, 292, KEY_DIR_2, 2, (int)app.selNum, (app.ttlDsp != 0) ? 0 : 1);
						if (app.fade_cnt == 0)
						{
							this.news_window_ctrl();
						}
						// The top-right button is 220 wide and drawn KEY_DIR_1 + 4 pixels in from
						// the screen edge. Its highlight needs cursor 6 and sys_save[KEY_DIR_17]
						// nonzero.
						if (this.otoiawase_wait == 0)
						{
							int num3 = 220;
							int num4 = KEY_DIR_26;
							int num5 = this.screen_ofx + (720 - (num3 + 4 + KEY_DIR_1));
							int num6 = 2 - this.screen_ofy;
							int num7 = 4;
							int num8 = 1;
							this.__setColor(app, 16777215);
							this.setShadowColor(app, 0);
							if (app.selNum == 6 && app.sys_save[KEY_DIR_17] != 0)
							{
								num7 |= 16384;
								this.__setColor(app, 16776960);
							}
							this.sys_key_req_num_tag(6, 1);
							this.draw_win_cur_area(app, num5, num6, num3, num4, num7, num8, 100, KEY_LADDER);
							this.setFont(0, KEY_DIR_6);
							this.drawString_sub(app, "攻略／お問い合わせ", num5 + num3 / 2, num6 + (num4 - this.font_size) / 2, 9);
							this.setFont(0, KEY_DIR_10);
						}
						else
						{
							this.otoiawase_wait--;
							app.joyTrg = 0L;
						}
						// The corner image button at index 7 is highlighted the same way, and its
						// brightness pulses from icade_col_par_get.
						int num15 = KEY_DIR_5 - this.screen_ofx;
						int num16 = 2 - this.screen_ofy;
						this.__setColor(app, 16777215);
						this.setShadowColor(app, 0);
						int num17 = 100;
						if (app.selNum == 7 && app.sys_save[KEY_DIR_17] != 0)
						{
							num17 = this.icade_col_par_get();
							this.__setColor(app, 16776960);
						}
						this.sys_key_req_num_tag(7, 1);
						this.SprReqSub(this.shared_data.all_img[10], num15, num16, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, 100, num17);
						this.sys_key_req(KEY_DIR_11, num15, num16, 150, KEY_DIR_ANA_ALL, 1, 2);
					}
					else
					{
						// Before the menu appears, a screen-sized key area waits for select. num2
						// 1 blocks menu input on that frame.
						num2 = 1;
						this.sys_key_req(10, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
						if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
						{
							app.logo_cnt = -1;
						}
					}
					bool flag = false;
					if (app.menu_act_time == 0)
					{
						// Menu input is read only when no menu transition is running, no daily
						// bonus is showing, and endFlg is set or a press in mask 68141056 comes
						// with no fade.
						if (app.endFlg != 0 || ((app.joyTrg & 68141056L) != 0L && app.fade_cnt == 0 && num2 == 0))
						{
							if (this.daily_bonus_flg == 0)
							{
								flag = true;
								// num19 is 0 to act on the current selection, 1 to only move the
								// cursor, and 2 for a greyed-out button.
								int num19 = 0;
								if ((app.joyTrg & _KEY_DIR_0) != 0L)
								{
									if (app.selNum != 0)
									{
										app.selNum = 0;
										this.shared_data._selNum = 0;
										num19 = 1;
									}
								}
								else if ((app.joyTrg & _KEY_DIR_1) != 0L)
								{
									if (app.selNum != 4)
									{
										app.selNum = 4;
										this.shared_data._selNum = 4;
										num19 = 1;
									}
								}
								else if ((app.joyTrg & _KEY_DIR_2) != 0L)
								{
									if (app.selNum != 2)
									{
										app.selNum = 2;
										this.shared_data._selNum = 2;
										num19 = 1;
									}
									if (app.ttlDsp == 0)
									{
										num19 = 2;
									}
								}
								else if ((app.joyTrg & _KEY_DIR_3) != 0L)
								{
									if (app.selNum != 3)
									{
										app.selNum = 3;
										this.shared_data._selNum = 3;
										num19 = 1;
									}
								}
								else if ((app.joyTrg & _KEY_DIR_5) != 0L)
								{
									if (app.selNum != 5)
									{
										app.selNum = 5;
										this.shared_data._selNum = 5;
										num19 = 1;
									}
								}
								else if ((app.joyTrg & 67108864L) != 0L)
								{
									if (app.selNum != 1)
									{
										app.selNum = 1;
										this.shared_data._selNum = 1;
										num19 = 1;
									}
									// The continue button (1) and the load button (2) give 2 when
									// they are greyed out, even if just selected, so nothing
									// happens.
									if (this.game_q_save_data == 0L)
									{
										num19 = 2;
									}
								}
								// In touch_mode, the first press on a button acts at once instead
								// of only selecting it.
								if (this.touch_mode != 0 && num19 == 1)
								{
									num19 = 0;
								}
								if (num19 == 0)
								{
									this.news_window_release();
									this._setSoftLabel(app, 1, string.Empty);
									app.sftKeyChg2 = -1;
									app.sftKeyNum2 = 0;
									this._setSoftLabel(app, 0, string.Empty);
									app.sftKeyChg = -1;
									app.sftKeyNum = 0;
									app.joy_wait = 2L;
									this.snd_req_sub(app, 14, 1);
									app.continue_flg = 0;
									app.con_mst_flg = 0;
									app.worpFlg = 0;
									app.efe_draw_flg = 0;
									// Continuing a quick save frees the title images and calls
									// game_load with 3. It returns before the soft-key update.
									if (app.selNum == 1)
									{
										this.bgm_stop(app);
										this.snd_stop(app, 0);
										this.image_delete(app, 1);
										this.image_delete(app, 2);
										this.image_delete(app, 9);
										this.image_delete(app, 3);
										this.image_delete(app, 10);
										this.game_load(app, 3);
										app.not_flip_cnt = 2;
										return;
									}
									// Button 3 opens settings, 4 opens help, 2 opens the load menu
									// and 5 opens review. Each sets title_jump so the menu comes
									// back to the title.
									if (app.selNum == 3)
									{
										app.sftKeyChg = 0;
										app.selOpt = 0;
										app.selOptSta = 0;
										app.gamPha = KEY_DIR_3;
										app.selMnu = 8;
										app.title_jump = 1;
										app.selGrp = (app.selSys = 4);
									}
									else if (app.selNum == 4)
									{
										app.help_idx = (app.help_sub_idx = 0);
										app.help_idx_sta = 0;
										app.sftKeyChg = 0;
										app.selMnu = 8;
										app.gamPha = 14;
										app.title_jump = 1;
										app.selGrp = (app.selSys = 3);
									}
									else if (app.selNum == 2)
									{
										app.gamPha = KEY_DIR_6;
										app.selMnu = 8;
										app.title_jump = 1;
										app.selGrp = (app.selSys = 1);
									}
									else if (app.selNum == 5)
									{
										app.gamPha = 80;
										app.title_jump = 1;
									}
									else
									{
										// Button 0 goes to difficulty selection in phase 57, with
										// a two-entry selection starting at 1.
										app.gamPha = 57;
										app.sftKeyChg = 3;
										this.icade_key_csr_init();
										this.sel_ctrl_init(app, 1, 1, 2);
									}
								}
								else if (num19 == 1)
								{
									this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
								}
							}
						}
					}
					if (!flag)
					{
						if (app.fade_cnt == 0)
						{
							if (app.gamPha == 7)
							{
								// Only while still in phase 7 and not fading, bit 16777216 or
								// select on index 6 opens phase 106, and bit 33554432 or select on
								// index 7 opens phase 100.
								if ((app.joyTrg & 16777216L) != 0L || (app.selNum == 6 && (app.joyTrg & _KEY_DIR_SELECT) != 0L && this.daily_bonus_flg == 0))
								{
									this.snd_req_sub(app, 14, 1);
									app.gamPha = 106;
								}
								else if ((app.joyTrg & 33554432L) != 0L || (app.selNum == 7 && (app.joyTrg & _KEY_DIR_SELECT) != 0L && this.daily_bonus_flg == 0))
								{
									this.snd_req_sub(app, 14, 1);
									app.gamPha = 100;
								}
							}
							this.snd_on_off_chk(app);
						}
						if (app.fade_cnt != 0)
						{
							// A positive fade_cnt counts down with an overlay of 255*fade_cnt/5,
							// so the title fades in over 5 frames.
							if (app.fade_cnt > 0)
							{
								this.str_canvas_flush();
								this.fillRectRGB(0, 0, 720, 480, 0 | (255 * app.fade_cnt / 5 & 255) << KEY_DIR_10, 0, 1);
								this.i3d_flush(app);
								app.fade_cnt -= 1;
							}
							else
							{
								this.str_canvas_flush();
								this.fillRectRGB(0, 0, 720, 480, 0 | (255 * (5 + app.fade_cnt) / 5 & 255) << KEY_DIR_10, 0, 1);
								this.i3d_flush(app);
								app.fade_cnt += 1;
								if (app.fade_cnt == 0)
								{
									app.fade_cnt = 9999;
								}
							}
						}
					}
					if (app.menu_act_time != 0)
					{
						// While a menu transition runs, the title menu background is drawn around
						// it.
						this.title_menu_back(app);
						this.title_menu_back_end(app);
					}
					break;
				}
				case 57:
				{
					// Phase 57 lets the player pick one of four difficulties, 0 to 3. A press
					// selects and a second press confirms, as on the title menu.
					this.bgm_req(app, 0);
					app.selNum = (short)this.icade_key_csr_get((int)app.selNum);
					this.__setColor(app, 786487);
					this.draw_title(app);
					this.draw_menu_back(app);
					this.window_draw(app, SYS_KEY_BUTTON_ON, 4, 208, KEY_DIR_SHARP, 4, 0, 100);
					this.__setColor(app, 16777215);
					this.setShadowColor(app, 0);
					this.drawString_sub(app, "難易度選択", 364, KEY_DIR_2, 9);
					this.draw_ptn_key_sub(app, "かんたん", KEY_DIR_22, 260, 138, 66, 14, 0, (int)app.selNum, 0);
					this.draw_ptn_key_sub(app, "ふつう", 206, 260, 138, 66, KEY_DIR_1, 1, (int)app.selNum, 0);
					this.draw_ptn_key_sub(app, "むずかしい", 376, 260, 138, 66, KEY_DIR_2, 2, (int)app.selNum, 0);
					this.draw_ptn_key_sub(app, "げきむず", 546, 260, 138, 66, KEY_DIR_3, 3, (int)app.selNum, 0);
					this.__setColor(app, 16774950);
					this.drawStringCenter("敵の強さが変化します。", 360, USER_KEY_BUTTON_MAX);
					this.__setColor(app, 16777215);
					this.drawStringCenter("ふつうが、バランスのよい設定です。", 360, 104);
					this.drawStringCenter("かんたん：レベルが上がるとＨＰとＭＰが回復。", 360, 134);
					this.__setColor(app, 16746649);
					this.drawStringCenter("むずかしい：獲得けいけんちとＧＯＬＤが２５％アップ。", 360, 164);
					this.__setColor(app, 16724804);
					this.drawStringCenter("げきむず：獲得けいけんちとＧＯＬＤが５０％アップ。", 360, 194);
					this.__setColor(app, 16777215);
					this.drawStringCenter("ゲーム中「せってい」で変更可能です。", 360, 224);
					this.__setColor(app, 16777215);
					this.drawStringCenter("ゲーム中の選択によって、会話がすこし変化しますが、", 360, 336);
					this.drawStringCenter("つよさの成長などに影響しませんので気軽に選んでください。", 360, 366);
					if ((app.joyTrg & 245760L) != 0L)
					{
						int num21 = 0;
						if ((app.joyTrg & _KEY_DIR_0) != 0L)
						{
							if (app.selNum != 0)
							{
								app.selNum = 0;
								this.shared_data._selNum = 0;
								num21 = 1;
							}
						}
						else if ((app.joyTrg & _KEY_DIR_1) != 0L)
						{
							if (app.selNum != 1)
							{
								app.selNum = 1;
								this.shared_data._selNum = 1;
								num21 = 1;
							}
						}
						else if ((app.joyTrg & _KEY_DIR_2) != 0L)
						{
							if (app.selNum != 2)
							{
								app.selNum = 2;
								this.shared_data._selNum = 2;
								num21 = 1;
							}
						}
						else if ((app.joyTrg & _KEY_DIR_3) != 0L && app.selNum != 3)
						{
							app.selNum = 3;
							this.shared_data._selNum = 3;
							num21 = 1;
						}
						if (this.touch_mode != 0 && num21 == 1)
						{
							num21 = 0;
						}
						// Confirming resets game data and stores the difficulty in scr_flg[140]
						// and sys_save[KEY_DIR_11], then saves. It then starts the prologue (phase
						// KEY_DIR_29, proPha 1) and the play timer.
						if (num21 == 0)
						{
							this.snd_req_sub(app, 14, 1);
							this.snd_stop(app, 0);
							this.image_delete(app, 1);
							app.sync_time = KEY_DIR_ALL;
							this.image_delete(app, 2);
							this.image_delete(app, 9);
							this.image_delete(app, 3);
							this.image_delete(app, 10);
							this.__setColor(app, 0);
							this._fillRect(0, 0, 720, 480);
							this.game_data_init(app);
							app.scr_flg[140] = (sbyte)app.selNum;
							app.sys_save[KEY_DIR_11] = app.scr_flg[140];
							this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
							this.analytics_gameLV_change(app, (int)app.selNum, 0, 0);
							app.map_name_idx = (int)app.scr_hensu[260];
							app.map_name_cancel = 0;
							app.battle_flg = false;
							app.jskl_set_flg = false;
							app.sftKeyChg = 0;
							app.gamPha = KEY_DIR_29;
							this.prologue_img_set(app, 0);
							app.pro_fill_ht = 240;
							app.proPha = 1;
							app.genCnt = 0;
							app.genFlg = 0;
							app.image_ptn[1] = this.get_ply_ptn(app, (int)app.scr_hensu[269]);
							app.startGameTime = this.currentTimeMillis();
							app.suspendTime = 0L;
							this.msg_rireki_init(app);
						}
						else if (num21 == 1)
						{
							this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
						}
					}
					else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
					{
						// Soft key 1 goes back to phase 6, which rebuilds the title menu.
						this.snd_req_sub(app, KEY_DIR_1, 1);
						app.gamPha = 6;
						app.sftKeyChg = 0;
					}
					this.cock_waku_draw(app, 0);
					break;
				}
				case 42:
					// Phase 42 restarts the prologue at proPha 1.
					app.gamPha = KEY_DIR_29;
					app.proPha = 1;
					goto case 43;
				case 43:
				{
					// draw_pos_bai_flg is held at 0 while the prologue draws, and its value is put
					// back at the end of the case.
					num = this.draw_pos_bai_flg;
					this.draw_pos_bai_flg = 0;
					this.snd_on_off_chk(app);
					this.__setColor(app, 0);
					this._fillRect(0, 0, 720, 480);
					this.sys_key_req(10, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
					// Holding select adds KEY_DIR_2 per frame instead of 1, which fast-forwards
					// the prologue timing.
					if ((app.joy & _KEY_DIR_SELECT) != 0L || (app.joyPad & _KEY_DIR_SELECT) != 0L)
					{
						app.genCnt += KEY_DIR_2;
					}
					else
					{
						app.genCnt += 1;
					}
					int proPha = (int)app.proPha;
					switch (proPha)
					{
					case 0:
						// proPha 0 starts music and an effect and goes to 5. proPha 1 starts music
						// 8, and proPha 2 resets the timers before the scrolling text of proPha 3.
						this.bgm_req(app, 0);
						app.proPha = 5;
						app.pro_fill_ht = KEY_DIR_26;
						this.efe_set(app, KEY_DIR_SC_DN, 10, 0, 0, 0);
						goto case 5;
					case 1:
						this.bgm_req(app, 8);
						app.proPha = 2;
						goto case 2;
					case 2:
						app.genCnt = 0;
						app.pro_str_idx = -9;
						app.proPha = 3;
						goto case 3;
					case 3:
					{
						this.__setColor(app, 0);
						this.__setColor(app, 16777215);
						// The image table is read with genCnt/2 as time. Entries give a flag (-1
						// means none) in [0], a start time in [1], a duration in [2], a position
						// in [3] and [4], and a draw type in [5].
						if ((int)app.pro_img_pha_idx < this.prologue_img_tbl[0].Length)
						{
							// Reaching an entry's start time makes the shown image the old one and
							// the entry the new one, so an outgoing and an incoming image can
							// overlap.
							if (app.genCnt / 2 >= (int)this.prologue_img_tbl[0][(int)app.pro_img_pha_idx][1])
							{
								app.pro_img_old_idx = (sbyte)app.pro_img_idx;
								if (this.prologue_img_tbl[0][(int)app.pro_img_pha_idx][0] != -1)
								{
									app.pro_img_idx = (sbyte)app.pro_img_pha_idx;
									app.pro_img_pha_idx += 1;
								}
								else
								{
									app.pro_img_idx = -1;
									app.pro_img_pha_idx += 1;
								}
							}
							// Only indices below KEY_DIR_1 are drawn, from image slot 63 plus the
							// index.
							if (app.pro_img_old_idx >= 0 && (int)app.pro_img_old_idx < KEY_DIR_1)
							{
								// Opacity ramps up by 3 per time unit from the start and down by 3
								// per unit near the end, capped at 100. For example, 10 units into
								// the ramp gives 30.
								int num22 = app.genCnt / 2 - (int)this.prologue_img_tbl[0][(int)app.pro_img_old_idx][1];
								if (num22 < (int)this.prologue_img_tbl[0][(int)app.pro_img_old_idx][2])
								{
									int num23 = 100;
									if (num22 < KEY_DIR_19)
									{
										num23 = num22 * 3;
									}
									else if (num22 > (int)this.prologue_img_tbl[0][(int)app.pro_img_old_idx][2] - KEY_DIR_19)
									{
										num23 -= (num22 - ((int)this.prologue_img_tbl[0][(int)app.pro_img_old_idx][2] - KEY_DIR_19)) * 3;
									}
									if (num23 > 0)
									{
										// Type 0 is stretched to 1136x768 and offset by half that
										// size (568, 384). Other types are drawn unscaled, centred
										// on the position.
										if (this.prologue_img_tbl[0][(int)app.pro_img_old_idx][5] == 0)
										{
											int num24 = (int)this.prologue_img_tbl[0][(int)app.pro_img_old_idx][3] - 568;
											int num25 = (int)this.prologue_img_tbl[0][(int)app.pro_img_old_idx][4] - 384;
											this.SprReqSubF(this.shared_data.all_img[63 + (int)app.pro_img_old_idx], num24, num25, -1, -1, -1, -1, 0, 0, 1136f / (float)this.Iget_image_width(63 + (int)app.pro_img_old_idx), 768f / (float)this.Iget_image_height(63 + (int)app.pro_img_old_idx), 0, -1, 0, num23, 100);
										}
										else
										{
											int num24 = (int)this.prologue_img_tbl[0][(int)app.pro_img_old_idx][3] - this.Iget_image_width(63 + (int)app.pro_img_old_idx) / 2;
											int num25 = (int)this.prologue_img_tbl[0][(int)app.pro_img_old_idx][4] - this.Iget_image_height(63 + (int)app.pro_img_old_idx) / 2;
											this.SprReqSub(this.shared_data.all_img[63 + (int)app.pro_img_old_idx], num24, num25, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, num23, 100);
										}
									}
								}
							}
							if (app.pro_img_idx >= 0 && (int)app.pro_img_idx < KEY_DIR_1)
							{
								int num26 = app.genCnt / 2 - (int)this.prologue_img_tbl[0][(int)app.pro_img_idx][1];
								if (num26 < (int)this.prologue_img_tbl[0][(int)app.pro_img_idx][2])
								{
									int num27 = 100;
									if (num26 < KEY_DIR_19)
									{
										num27 = num26 * 3;
									}
									else if (num26 > (int)this.prologue_img_tbl[0][(int)app.pro_img_idx][2] - KEY_DIR_19)
									{
										num27 -= (num26 - ((int)this.prologue_img_tbl[0][(int)app.pro_img_idx][2] - KEY_DIR_19)) * 3;
									}
									if (num27 > 0)
									{
										if (this.prologue_img_tbl[0][(int)app.pro_img_idx][5] == 0)
										{
											int num24 = (int)this.prologue_img_tbl[0][(int)app.pro_img_idx][3] - 568;
											int num25 = (int)this.prologue_img_tbl[0][(int)app.pro_img_idx][4] - 384;
											this.SprReqSubF(this.shared_data.all_img[63 + (int)app.pro_img_idx], num24, num25, -1, -1, -1, -1, 0, 0, 1136f / (float)this.Iget_image_width(63 + (int)app.pro_img_idx), 768f / (float)this.Iget_image_height(63 + (int)app.pro_img_idx), 0, -1, 0, num27, 100);
										}
										else
										{
											int num24 = (int)this.prologue_img_tbl[0][(int)app.pro_img_idx][3] - this.Iget_image_width(63 + (int)app.pro_img_idx) / 2;
											int num25 = (int)this.prologue_img_tbl[0][(int)app.pro_img_idx][4] - this.Iget_image_height(63 + (int)app.pro_img_idx) / 2;
											this.SprReqSub(this.shared_data.all_img[63 + (int)app.pro_img_idx], num24, num25, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, num27, 100);
										}
									}
								}
							}
						}
						else if (app.pro_img_old_idx >= 0)
						{
							// Once the table is exhausted, only the outgoing image keeps fading.
							int num22 = app.genCnt / 2 - (int)this.prologue_img_tbl[0][(int)app.pro_img_old_idx][1];
							if (num22 < (int)this.prologue_img_tbl[0][(int)app.pro_img_old_idx][2])
							{
								int num23 = 100;
								if (num22 < KEY_DIR_19)
								{
									num23 = num22 * 3;
								}
								else if (num22 > (int)this.prologue_img_tbl[0][(int)app.pro_img_old_idx][2] - KEY_DIR_19)
								{
									num23 -= (num22 - ((int)this.prologue_img_tbl[0][(int)app.pro_img_old_idx][2] - KEY_DIR_19)) * 3;
								}
								if (num23 > 0)
								{
									if (this.prologue_img_tbl[0][(int)app.pro_img_old_idx][5] == 0)
									{
										int num24 = (int)this.prologue_img_tbl[0][(int)app.pro_img_old_idx][3] - 568;
										int num25 = (int)this.prologue_img_tbl[0][(int)app.pro_img_old_idx][4] - 384;
										this.SprReqSubF(this.shared_data.all_img[63 + (int)app.pro_img_old_idx], num24, num25, -1, -1, -1, -1, 0, 0, 1136f / (float)this.Iget_image_width(63 + (int)app.pro_img_old_idx), 768f / (float)this.Iget_image_height(63 + (int)app.pro_img_old_idx), 0, -1, 0, num23, 100);
									}
									else
									{
										int num24 = (int)this.prologue_img_tbl[0][(int)app.pro_img_old_idx][3] - this.Iget_image_width(63 + (int)app.pro_img_old_idx) / 2;
										int num25 = (int)this.prologue_img_tbl[0][(int)app.pro_img_old_idx][4] - this.Iget_image_height(63 + (int)app.pro_img_old_idx) / 2;
										this.SprReqSub(this.shared_data.all_img[63 + (int)app.pro_img_old_idx], num24, num25, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, num23, 100);
									}
								}
							}
						}
						this.setClipPush();
						// The text is clipped to rows 115 to 394.
						this.setClip(0, 115, 720, 279);
						this.__setColor(app, 16777215);
						this.setHutiColor(app, 0);
						// The top line index advances every KEY_DIR_12 time units. It starts at
						// -9, so lines enter from below and negative indices are skipped.
						if (app.genCnt / 2 >= (app.pro_str_idx + 10) * KEY_DIR_12)
						{
							app.pro_str_idx += 1;
						}
						for (int i = 0; i < 9; i++)
						{
							if (i + (int)app.pro_str_idx >= 0 && i + (int)app.pro_str_idx < prologue_str.Length)
							{
								// Each line's y falls as time grows, wraps every KEY_DIR_12 units,
								// is doubled, and is shifted up by 150.
								this.drawString_sub(app, prologue_str[i + (int)app.pro_str_idx], 360, (USER_KEY_BUTTON_MAX + i * KEY_DIR_12 - app.genCnt / 2 % KEY_DIR_12) * 2 - 150, 1);
							}
						}
						this.setClipPop();
						// Once all lines plus 8 spare rows and KEY_DIR_16 units have scrolled, the
						// closing effect starts.
						if (app.genCnt / 2 > (prologue_str.Length + 8) * KEY_DIR_12 + KEY_DIR_16)
						{
							app.proPha = 4;
							this.efe_set(app, 14, 10, 2, 0, 0);
						}
						break;
					}
					case 4:
						// When effect bit 128 reports the effect done, the image is freed and
						// phase 11 loads the game.
						this.disp_efe_ctrl(app);
						if ((int)(app.efe_draw_flg & 128) != 0)
						{
							this.__setColor(app, 0);
							this._fillRect(0, 0, 720, 480);
							this.image_delete(app, 1);
							app.gamPha = 11;
							app.efe_draw_flg = 0;
							this.snd_stop(app, 0);
							app.sftKeyChg = 0;
						}
						else
						{
							this.efe_draw(app);
						}
						break;
					case 5:
						// proPha 5 and 6 show the second text, which is timed on genCnt itself,
						// not genCnt/2.
						this.SprReqSubF(this.shared_data.all_img[1], -208, -144, -1, -1, -1, -1, 0, 0, 1136f / (float)this.Iget_image_width(1), 768f / (float)this.Iget_image_height(1), 0, -1, 0, 100, 100);
						this.disp_efe_ctrl(app);
						if ((int)(app.efe_draw_flg & 128) != 0)
						{
							app.genCnt = 0;
							app.pro_str_idx = -9;
							app.proPha = 6;
						}
						else
						{
							this.efe_draw(app);
						}
						break;
					case 6:
						this.SprReqSubF(this.shared_data.all_img[1], -208, -144, -1, -1, -1, -1, 0, 0, 1136f / (float)this.Iget_image_width(1), 768f / (float)this.Iget_image_height(1), 0, -1, 0, 100, 100);
						this.setClipPush();
						this.setClip(0, 115, 720, 429);
						if (app.genCnt >= (app.pro_str_idx + 10) * KEY_DIR_12)
						{
							app.pro_str_idx += 1;
						}
						for (int i = 0; i < 9; i++)
						{
							if (i + (int)app.pro_str_idx >= 0 && i + (int)app.pro_str_idx < prologue2_str.Length)
							{
								// Each entry of prologue2_str holds a col_tbl index in [0] and the
								// text in [1].
								int num28 = int.Parse(prologue2_str[i + (int)app.pro_str_idx][0]);
								this.__setColor(app, this.col_tbl[num28]);
								this.drawString_sub(app, prologue2_str[i + (int)app.pro_str_idx][1], 360, (USER_KEY_BUTTON_MAX + i * KEY_DIR_12 - app.genCnt % KEY_DIR_12) * 2, 1);
							}
						}
						this.setClipPop();
						if (app.genCnt > (prologue2_str.Length + 8) * KEY_DIR_12 + KEY_DIR_16)
						{
							app.proPha = 7;
							this.efe_set(app, 14, 10, 0, 0, 0);
						}
						break;
					case 7:
						this.SprReqSubF(this.shared_data.all_img[1], -208, -144, -1, -1, -1, -1, 0, 0, 1136f / (float)this.Iget_image_width(1), 768f / (float)this.Iget_image_height(1), 0, -1, 0, 100, 100);
						this.disp_efe_ctrl(app);
						if ((int)(app.efe_draw_flg & 128) != 0)
						{
							this.__setColor(app, 0);
							this._fillRect(0, 0, 720, 480);
							this.image_delete(app, 1);
							// After the second text, zero in scr_hensu[90] or
							// scr_hensu[KEY_DIR_ALL] goes to phase KEY_DIR_30, the phase that case
							// 50 sets up with credit counters. Otherwise it returns to the title.
							if (app.scr_hensu[90] == 0 || app.scr_hensu[KEY_DIR_ALL] == 0)
							{
								app.gamPha = KEY_DIR_30;
								app.sftKeyChg = KEY_DIR_4;
								app.sftKeyChg2 = 0;
							}
							else
							{
								app.gamPha = 5;
							}
							app.efe_draw_flg = 0;
							this.snd_stop(app, 0);
							app.sftKeyChg = 0;
						}
						else
						{
							this.efe_draw(app);
						}
						break;
					case 8:
						// proPha 8 jumps straight to loading the game.
						this.__setColor(app, 0);
						this._fillRect(0, 0, 720, 480);
						this.image_delete(app, 1);
						app.gamPha = 11;
						app.efe_draw_flg = 0;
						this.snd_stop(app, 0);
						app.sftKeyChg = 0;
						break;
					}
					this.draw_pos_bai_flg = num;
					break;
				}
				case 44:
					this.__setColor(app, 0);
					this._fillRect(0, 0, 720, 480);
					// Phase 44 explains clear saves. Select then opens save phase KEY_DIR_10 with
					// clr_save_flg set, builds the clear save and saves sys_save[KEY_DIR_5] as 1.
					this.msg_window_draw(app, KEY_DIR_ANA_ALL3, 324 + this.screen_ofy, 0);
					this.__setColor(app, 16777215);
					this.drawStringCenter("クリアデータをセーブすると「◆」マークがつきます。", 360, 324 + this.screen_ofy + KEY_DIR_24 - KEY_DIR_SC_UP);
					this.drawStringCenter("このセーブデータをロードすると", 360, 324 + this.screen_ofy + KEY_DIR_24 - KEY_DIR_SC_UP + KEY_DIR_28);
					this.drawStringCenter("新たなお話の展開があるかもしれません。", 360, 324 + this.screen_ofy + KEY_DIR_24 - KEY_DIR_SC_UP + 84);
					this.draw_ptn(app, 281, 624, 324 + this.screen_ofy + KEY_ALL_WORK_IDX - KEY_DIR_SC_UP + app.sysTim / 4 % 5);
					this.sys_key_req(10, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
					{
						this.snd_req_sub(app, 14, 1);
						app.gamPha = KEY_DIR_10;
						app.clr_save_flg = 1;
						app.title_jump = 1;
						this.clear_save_make(app);
						app.sys_save[KEY_DIR_5] = 1;
						this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
						app.sftKeyChg = 9;
					}
					break;
				case 20:
					// Phases 20 and 21 run the load menu. The ctrl routine may change gamPha, so
					// drawing happens only if it is still KEY_DIR_7.
					this.menu_load_init(app);
					goto case 21;
				case 21:
					this.draw_title(app);
					this.menu_load_ctrl(app);
					if (app.gamPha == KEY_DIR_7)
					{
						this.title_menu_back(app);
						// The menu itself is drawn while a transition runs or until
						// title_menu_end_flg is set.
						if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
						{
							this.menu_load_draw(app);
						}
						this.title_menu_back_end(app);
						if (app.title_jump != 0)
						{
							this.cock_waku_draw(app, 0);
						}
					}
					break;
				case 24:
					// Phases 24 and 25 run the save menu in the same way. Its frame is also drawn
					// for clear saves and taiken saves.
					this.menu_save_init(app);
					goto case 25;
				case 25:
					this.__setColor(app, 0);
					this._fillRect(0, 0, 720, 480);
					this.menu_save_ctrl(app);
					if (app.gamPha == KEY_DIR_11)
					{
						this.title_menu_back(app);
						if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
						{
							this.menu_save_draw(app);
						}
						this.title_menu_back_end(app);
						if (app.title_jump != 0 || app.clr_save_flg != 0 || app.taiken_save_flg != 0)
						{
							this.cock_waku_draw(app, 0);
						}
					}
					break;
				case 11:
					// Phase 11 starts loading into play. It frees battle, map and menu images,
					// runs loading script row 2, and then waits in phase KEY_DIR_SC_UP.
					this.ctl_img_free(app);
					this.btl_chr_img_init(app);
					this.btl_voi_all_release();
					this.map_chr_img_free(app);
					this.image_delete(app, KEY_DIR_ANA_ALL);
					this.image_delete(app, KEY_DIR_ANA_ALL2);
					this.image_delete(app, 57);
					this.image_delete(app, 11);
					this.image_delete(app, KEY_DIR_MOVE);
					this.image_delete(app, 9);
					// When continuing with scr_flg[60] zero, walking is cancelled and efe_wait_pha
					// 2 is set.
					if (app.continue_flg != 0 && app.scr_flg[60] == 0)
					{
						app.worpWalk = 0;
						app.efe_wait_pha = 2;
					}
					app.get_res_mode = 2;
					app.get_res_mode_idx = 0;
					app.draw_gage_len = 0;
					app.gamPha = KEY_DIR_SC_UP;
					app.sftKeyChg = 0;
					app.bk_sftKeyChg2 = (app.bk_sftKeyChg = -1);
					app.niku_reset_cancel_flg = 0;
					this.shared_data.key_spr_not_draw = 0;
					app.sub_cock_draw_cancel_flg = 0;
					app.game_load_flg = 0;
					this.layer_zoom[1] = 1f;
					this.GSYS.res_unload_req_flg = 1;
					// Collection runs twice, around the finalizer wait, after res_unload_req_flg
					// asks for resources to be unloaded.
					GC.Collect();
					GC.WaitForPendingFinalizers();
					GC.Collect();
					this.key_buf_clear();
					if (app.scr_flg[101] == 2)
					{
						this.__setColor(app, 16777215);
					}
					else
					{
						this.__setColor(app, 0);
					}
					this._fillRect(0, 0, 720, 480);
					// coroutine_make_flg 1 hands work to the coroutine, and phase 12 waits until
					// it clears. scr_flg[134] set skips the interstitial request.
					this.coroutine_make_flg = 1;
					if (app.scr_flg[134] == 0)
					{
						this.interstitial_req(app, -1);
					}
					break;
				case 12:
					this.layer_zoom[1] = 1f;
					if (app.scr_flg[101] == 2)
					{
						this.__setColor(app, 16777215);
					}
					else
					{
						this.__setColor(app, 0);
					}
					this._fillRect(0, 0, 720, 480);
					if (app.scr_flg[101] == 0)
					{
						this.draw_now_loading(app, app.sysTim, this.icade_col_par_get());
					}
					// Phase 12 waits for coroutine_pha and coroutine_make_flg to both be 0, then
					// enters the map phase KEY_DIR_SC_DN with route control reset.
					if (this.coroutine_pha == 0 && this.coroutine_make_flg == 0)
					{
						this.GSYS.route_ctrl_init(1);
						this.zoom_tx = (this.zoom_ty = -1);
						app.gamPha = KEY_DIR_SC_DN;
						app.scr_flg[KEY_DIR_14] = KEY_DIR_2;
						app.scr_flg[63] = 0;
						app.now_loading_type = 0;
						// cel_move_cnt is 8 when scr_hensu[299] is zero or below and 4 otherwise.
						// Party equipment 277 overrides it with 2.
						if (app.scr_hensu[299] <= 0)
						{
							cel_move_cnt = 8;
							this.nuru_chk_tbl = this.nuru_chk_tbl_world;
						}
						else
						{
							cel_move_cnt = 4;
							this.nuru_chk_tbl = this.nuru_chk_tbl_world;
						}
						if (this.chk_equ_party(app, 277) != 0)
						{
							cel_move_cnt = 2;
						}
						this.map_bgm_req_set(app);
						this.ad_banner_request_cancel = 1;
					}
					this.shared_data.sys_window_flg = KEY_DIR_2;
					break;
				case 32:
					// The battle phases hand each frame to their own routines. Phase 32 also
					// resets routing and the move target.
					this.ad_banner_request(app, 0, 1);
					this.btl_ad_banner_show_flg = 0;
					this.pha_btl_ini(app);
					this.GSYS.route_ctrl_init(1);
					this.zoom_tx = (this.zoom_ty = -1);
					this.ply_next_pos_init(app);
					break;
				case 49:
					this.pha_btl_retry_ini(app);
					break;
				case 33:
					this.pha_btl_ini_map(app);
					break;
				case 52:
					this.pha_btl_ini_map2(app);
					break;
				case 75:
					// Phase 75 shows loading for KEY_DIR_SC_UP frames, counting in
					// ply_fbx_load_idx, before phase 76.
					this.char_font_set(app, KEY_DIR_2);
					this.__setColor(app, 0);
					this._fillRect(0, 0, 720, 480);
					this.draw_now_loading(app, app.sysTim, this.icade_col_par_get());
					app.ply_fbx_load_idx += 1;
					if (app.ply_fbx_load_idx >= KEY_DIR_SC_UP)
					{
						app.gamPha = 76;
						app.ply_fbx_load_idx = 0;
					}
					break;
				case 76:
					this.pha_btl_ini2(app);
					break;
				case 77:
					this.pha_btl_ini3(app);
					break;
				case 34:
					this.pha_btl(app);
					break;
				case 13:
				{
					// Phase 13 is the map frame. Script and movement run only when the log display
					// (rireki_disp_flg) is off.
					this.player_move_flg = 0;
					this.shared_data.sys_window_flg |= KEY_DIR_2;
					this.snd_on_off_chk(app);
					app.sync_time = KEY_DIR_ALL;
					if (app.rireki_disp_flg != 0)
					{
						app.cptDrw |= app.msgFlg;
						// With the log shown, cptDrw takes msgFlg. Bits 512 and 8 are then cleared
						// during effect types 1 to 3 or pending effect requests, unless
						// mov_next_flg is set.
						if (((int)(app.efe_draw_flg & 127) == 2 || (int)(app.efe_draw_flg & 127) == 3 || (int)(app.efe_draw_flg & 127) == 1 || (this.shared_data.effect_req_cnt > (long)app.tefe_lock_cnt && (int)app.gamPha != KEY_DIR_MAX)) && !app.mov_next_flg)
						{
							app.cptDrw &= -521;
						}
						if (app.scr_msg_wait == 2)
						{
							if (app.uin_cnt > 0)
							{
								app.uin_cnt_copy = app.uin_cnt;
							}
							app.uin_cnt = 0;
						}
						if (app.scr_msg_wait == 3 || app.scr_msg_wait == 4)
						{
							this.cptDraw_clr(app, app.bup_not_clr);
						}
					}
					else
					{
						if (app.sys_save[KEY_DIR_17] == 0)
						{
							app.key_pad_chg_draw = 1;
						}
						// Routing pauses and resets while the script is locked, a message waits,
						// an effect runs or a menu is open. Effect type 1 leaves it untouched.
						if (this.Scr_lock_chk(app) || app.scr_msg_wait != 0 || (app.efe_draw_flg != 0 && (app.efe_draw_flg & 128) == 0) || app.mnuFlg != 0)
						{
							if ((app.efe_draw_flg & 127) != 1)
							{
								this.GSYS.route_ctrl_init(1);
								this.ply_next_pos_init(app);
							}
						}
						else
						{
							this.GSYS.route_ctrl_exec();
							if (app.sys_save[KEY_DIR_17] == 0)
							{
								app.key_pad_chg_draw = 2;
							}
							// Automatic healing also cancels the route and the zoom target.
							if (app.heal_auto_pha != 0)
							{
								this.GSYS.route_ctrl_init(1);
								this.ply_next_pos_init(app);
								this.zoom_tx = (this.zoom_ty = -1);
							}
						}
						this.run_scr(app);
						// A load started by the script ends the frame before paint_scr.
						if (app.game_load_flg != 0)
						{
							app.game_load_flg = 0;
							break;
						}
						// sync_time is 90 with a menu or cptDrw bits 5128, 60 while locked or
						// waiting, and otherwise KEY_DIR_ALL as set above.
						if (app.mnuFlg != 0 || (app.cptDrw & 5128) != 0)
						{
							app.sync_time = 90;
						}
						else if (this.Scr_lock_chk(app) || app.scr_msg_wait != 0)
						{
							app.sync_time = 60;
						}
					}
					this.paint_scr(app);
					this.game_end_chk(app);
					// cock_half_wait counts idle frames up to KEY_DIR_26 and resets to 0 on any
					// move input or queued target.
					if (this.player_move_flg == 0 && this.shared_data.key_deg == -1 && !this.icade_move_key_on())
					{
						if ((int)app.cock_half_wait < KEY_DIR_26)
						{
							app.cock_half_wait += 1;
						}
					}
					else if (this.shared_data.key_deg != -1 || this.icade_move_key_on() || app.ply_next_pos_x >= 0 || app.ply_next_pos_y >= 0)
					{
						app.cock_half_wait = 0;
					}
					if (app.emy_call_flg != 0)
					{
						// An enemy call starts an encounter only when scr_hensu[317] is not
						// negative. The request is always cleared.
						if (app.scr_hensu[317] >= 0)
						{
							this.efe_set(app, KEY_DIR_8, KEY_DIR_SC_UP, 0, 0, 0);
							app.map_effect_mode = 1;
							this.snd_req_sub(app, KEY_DIR_2, 1);
							app.emy_call_btl_flg = 1;
						}
						app.emy_call_flg = 0;
					}
					break;
				}
				case 47:
					this.pha_btl_end_ini(app);
					break;
				case 37:
					this.pha_btl_end(app);
					break;
				case 71:
					// Phase 71 returns to the map. It shows loading while genCnt counts down, then
					// reloads map characters and fonts.
					this.__setColor(app, 0);
					this._fillRect(0, 0, 720, 480);
					if (app.genCnt > 0)
					{
						app.genCnt--;
						this.draw_now_loading(app, app.sysTim, this.icade_col_par_get());
					}
					else
					{
						this.ad_banner_request(app, 0);
						this.map_chr_img_set(app, (int)app.scr_hensu[299]);
						if (app.map_op_del_flg)
						{
							if (app.scr_hensu[299] <= 0)
							{
								this.char_font_set(app, KEY_DIR_18);
							}
							else
							{
								this.char_font_set(app, USER_KEY_BUTTON_MAX);
							}
							app.map_op_del_flg = false;
						}
						// scr_hensu[261] equal to 2 also triggers an entry effect once and is
						// reset.
						if (app.scr_hensu[261] == 2)
						{
							app.scr_hensu[261] = 0;
							this.efe_set(app, KEY_DIR_SC_DN, 5, 0, 0, 0);
						}
						app.mnuFlg = 0;
						app.selMnu = 0;
						app.map_rewrite_flg = 1;
						app.gamPha = KEY_DIR_SC_DN;
						app.bk_gamPha = KEY_DIR_SC_DN;
						this.shared_data.sys_window_flg &= -33;
						this.shared_data.key_spr_not_draw = 0;
						// A zoom saved in bk_layer_zoom is put back and then cleared.
						if (app.bk_layer_zoom != 0f)
						{
							this.layer_zoom[1] = app.bk_layer_zoom;
							app.bk_layer_zoom = 0f;
						}
						this.key_buf_clear();
						// Battle-consumed points are committed here the same way as in phase 5.
						if (app.btl_shouhi_agp_num != 0)
						{
							this.sint_add(app, app.kakin_hensu, 0, (int)app.btl_shouhi_agp_num);
							this.data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
							this.kakin_point_update(app);
							app.btl_shouhi_agp_num = 0;
						}
						app.emy_call_btl_flg = 0;
					}
					break;
				case 38:
					// Phases 38 and 40 only set up state for the next phase. Phase 40 also
					// prepares the world map view.
					app.gamPha = KEY_DIR_25;
					app.genCnt = 0;
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;
					app.q_active = (app.q_active2 = 0);
					break;
				case 39:
					break;
				case 40:
					app.gamPha = KEY_DIR_27;
					app.sftKeyChg2 = 0;
					app.sftKeyChg = 3;
					app.map_name_pha = 0;
					if (this.all_warp_use_chk(app) == 0)
					{
						app.sftKeyChg2 = 0;
					}
					app.player_max = (sbyte)this.player_num_get(app);
					app.selCurPos = (app.show_chr = 0);
					this.world_map_show_init(app);
					this.shared_data.key_spr_not_draw = 1;
					app.selEqu = 0;
					app.genCnt = 0;
					app.selOpt = 0;
					app.selMnu = 0;
					break;
				case 41:
				{
					// Phase 41 shows the world map. It also offers a warp using item KEY_DIR_24
					// when scr_hensu[299] is zero or below.
					app.sync_time = 90;
					this.snd_on_off_chk(app);
					for (int i = 0; i < (int)app.eveChrCnt; i++)
					{
						if ((int)app.gchr_flg[i] != 0 && ((int)app.gchr_flg[i] & KEY_DIR_SHARP) == 0)
						{
							this.gchr_cnt_ctrl(app, i);
						}
					}
					this.paint_scr(app);
					this.world_map_show(app);
					this.cock_waku_draw(app, 0);
					if (app.efe_draw_flg == 0)
					{
						// Soft key 1 dismisses a message (genFlg), closes the warp list, or
						// otherwise starts the exit effect toward bk_gamPha.
						if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
						{
							this.snd_req_sub(app, KEY_DIR_1, 1);
							if (app.genFlg == 0)
							{
								if (app.selMnu == 0)
								{
									this.efe_set(app, 14, 5, 0, 0, 0);
									app.efe_end_next_pha = (short)app.bk_gamPha;
									app.sync_time = KEY_DIR_ALL;
								}
								else
								{
									app.selMnu = 0;
									app.mnuFlg = 0;
								}
							}
							else
							{
								app.genFlg = 0;
							}
						}
						else if (app.selMnu == 0)
						{
							if (app.genFlg == 0)
							{
								// With the item held, a press in mask 17408 opens the warp list,
								// or shows message state 2 when scr_hensu[SYS_KEY_BUTTON_ON] is
								// nonzero.
								if (this.get_have_item_num(app, KEY_DIR_24, 0) != 0 && (app.joyTrg & 17408L) != 0L && app.scr_hensu[299] <= 0)
								{
									this.snd_req_sub(app, 14, 1);
									app.selMnu = 1;
									app.selAsk = 1;
									if (app.scr_hensu[SYS_KEY_BUTTON_ON] != 0)
									{
										app.genFlg = 2;
										app.selMnu = 0;
									}
									else if (app.scr_hensu[299] <= 0)
									{
										app.mnuFlg = 1048576;
										this.warp_list_init(app);
									}
									else
									{
										app.genFlg = 1;
										app.selMnu = 0;
									}
								}
							}
							else if ((app.joyTrg & 17408L) != 0L)
							{
								this.snd_req_sub(app, 14, 1);
								app.genFlg = 0;
							}
						}
						else if (app.selMnu == 1)
						{
							if (app.genFlg == 0)
							{
								// Picking a destination asks for confirmation, with the cursor on
								// the second answer.
								if (this.warp_list_ctrl(app) != 0)
								{
									app.genFlg = 1;
									app.selAsk = 1;
								}
							}
							else
							{
								int num29 = 0;
								if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L)
								{
									// A tap on an answer confirms it at once. The first answer
									// goes back to the list, and the second starts the warp
									// effect.
									app.selAsk = this.get_sc_key_idx(app.joyTrg & 49152L);
									num29 = 1;
								}
								if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || num29 != 0)
								{
									this.snd_req_sub(app, 14, 1);
									if (app.selAsk == 0)
									{
										app.genFlg = 0;
									}
									else
									{
										this.efe_set(app, 14, 10, 0, 0, 0);
										app.sftKeyChg = 0;
										this.snd_req_sub(app, KEY_DIR_12, 1);
									}
								}
								else if ((app.joyCnt & 9L) != 0L)
								{
									// Bits 9 of joyCnt toggle the answer, since (0+1)&1 is 1 and
									// (1+1)&1 is 0.
									app.selAsk = (short)((int)app.selAsk + 1 & 1);
									this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
								}
							}
						}
					}
					else
					{
						this.disp_efe_ctrl(app);
						// A negative efe_end_next_pha marks the exit effect's hand-off. Its image
						// and menu selections are reset, and the value is cleared after the
						// switch.
						if ((int)app.efe_end_next_pha < 0)
						{
							this.image_delete(app, 1);
							this.shared_data.key_spr_not_draw = 0;
							app.sftKeyChg = 2;
							app.sftKeyChg2 = 5;
							app.selEqu = 0;
							app.genCnt = 0;
							app.selOpt = 0;
							app.selMnu = 0;
							app.selSys = 0;
							app.selGrp = 0;
						}
						if ((int)(app.efe_draw_flg & 128) != 0)
						{
							// An effect of kind KEY_DIR_SC_DN only clears. Any other finished
							// effect with mnuFlg bit 1048576 set performs the warp.
							if ((int)(app.efe_draw_flg & 127) == KEY_DIR_SC_DN)
							{
								app.efe_draw_flg = 0;
							}
							else if ((app.mnuFlg & 1048576) != 0)
							{
								app.mnuFlg = 0;
								app.efe_draw_flg = 0;
								// The item is consumed, and the destination index comes from
								// shop_item_list[selOpt]. Map coordinates from map_jump_pos_tbl
								// are multiplied by USER_KEY_BUTTON_MAX.
								this.item_chk(app, KEY_DIR_24, 0);
								int num29 = (int)app.shop_item_list[app.selOpt];
								app.gamPha = 11;
								app.worpPosX = this.map_jump_pos_tbl[num29][0] * USER_KEY_BUTTON_MAX;
								app.worpPosY = this.map_jump_pos_tbl[num29][1] * USER_KEY_BUTTON_MAX;
								app.worpMuki = 3;
								app.scr_hensu[260] = (short)this.get_now_world(app);
								// worpMap is the world number shifted left 2, so world 3 gives 12.
								app.worpMap = this.get_now_world(app) << 2;
								app.worpFlg = 2;
								app.scr_hensu[6] = 6;
								this.efe_set(app, KEY_DIR_SC_DN, 10, 0, 0, 0);
								app.map_effect_mode = 2;
								// Each ride already on the map, or named by scr_flg[KEY_DIR_23],
								// is moved to the matching destination table and recorded with
								// world_ride_pos_set.
								if (this.world_flg_ride_map_get(app, 1) != 0 || app.scr_flg[KEY_DIR_23] == 1)
								{
									app.scr_flg[KEY_DIR_25] = 3;
									app.scr_flg[KEY_SENSOR_INIT] = 1;
									app.scr_hensu[253] = (app.gchr_x[1] = (app.gchr_x[(int)app.plyIdx] = (short)(this.ship_jump_pos_tbl[num29][0] * USER_KEY_BUTTON_MAX)));
									app.scr_hensu[254] = (app.gchr_y[1] = (app.gchr_y[(int)app.plyIdx] = (short)(this.ship_jump_pos_tbl[num29][1] * USER_KEY_BUTTON_MAX)));
									this.world_flg_ride_map_set(app, 1, 1);
									this.world_ride_pos_set(app, 0, 0, (int)app.scr_hensu[253]);
									this.world_ride_pos_set(app, 0, 1, (int)app.scr_hensu[254]);
									this.world_ride_pos_set(app, 0, 2, (int)app.scr_flg[KEY_DIR_25]);
									if (app.scr_flg[KEY_DIR_23] == 1)
									{
										this.fairy_init(app);
										if (this.get_party_sub_chr(app) > 0)
										{
											app.scr_flg[80] = 1;
										}
									}
								}
								if (this.world_flg_ride_map_get(app, 2) != 0 || app.scr_flg[KEY_DIR_23] == 2 || app.scr_flg[KEY_DIR_23] == 3 || app.scr_flg[KEY_DIR_23] == 4)
								{
									app.air_ship_addy = 0;
									app.air_ship_ofy = 0;
									app.scr_flg[KEY_DIR_26] = 3;
									app.scr_flg[58] = 1;
									app.scr_hensu[93] = (app.gchr_x[999] = (app.gchr_x[(int)app.plyIdx] = (short)(this.air_ship_jump_pos_tbl[num29][0] * USER_KEY_BUTTON_MAX)));
									app.scr_hensu[94] = (app.gchr_y[999] = (app.gchr_y[(int)app.plyIdx] = (short)(this.air_ship_jump_pos_tbl[num29][1] * USER_KEY_BUTTON_MAX)));
									this.world_flg_ride_map_set(app, 2, 1);
									this.world_ride_pos_set(app, 1, 0, (int)app.scr_hensu[93]);
									this.world_ride_pos_set(app, 1, 1, (int)app.scr_hensu[94]);
									this.world_ride_pos_set(app, 1, 2, (int)app.scr_flg[KEY_DIR_26]);
								}
								if (this.world_flg_ride_map_get(app, 3) != 0 || app.scr_flg[KEY_DIR_23] == 5)
								{
									app.air_ship_addy = 0;
									app.air_ship_ofy = 0;
									app.scr_flg[KEY_DIR_17] = 3;
									app.scr_flg[65] = 1;
									app.scr_hensu[95] = (app.gchr_x[999] = (app.gchr_x[(int)app.plyIdx] = (short)(this.rikka_jump_pos_tbl[num29][0] * USER_KEY_BUTTON_MAX)));
									app.scr_hensu[96] = (app.gchr_y[999] = (app.gchr_y[(int)app.plyIdx] = (short)(this.rikka_jump_pos_tbl[num29][1] * USER_KEY_BUTTON_MAX)));
									this.world_flg_ride_map_set(app, 3, 1);
									this.world_ride_pos_set(app, 2, 0, (int)app.scr_hensu[95]);
									this.world_ride_pos_set(app, 2, 1, (int)app.scr_hensu[96]);
									this.world_ride_pos_set(app, 2, 2, (int)app.scr_flg[KEY_DIR_17]);
								}
								// scr_flg[KEY_DIR_23] is cleared after the rides are placed.
								app.scr_flg[KEY_DIR_23] = 0;
								this.shared_data.key_spr_not_draw = 0;
							}
						}
						else
						{
							this.efe_draw(app);
						}
					}
					this.game_end_chk(app);
					break;
				}
				case 58:
					this.icade_config_init(app);
					app.gamPha = 59;
					goto case 59;
				case 59:
					// Phases 58 and 59 run the controller setup with draw_pos_bai_flg held at 0,
					// restoring it afterwards.
					num = this.draw_pos_bai_flg;
					this.draw_pos_bai_flg = 0;
					this.icade_config_ctrl(app);
					this.draw_pos_bai_flg = num;
					break;
				case 14:
					// Phases 14 and 18 run help and phases 17 and 19 run options, both with the
					// same check that the phase is unchanged before drawing.
					this.menu_help_init(app);
					goto case 18;
				case 18:
					this.draw_title(app);
					this.menu_help_ctrl(app);
					if (app.gamPha == KEY_DIR_4)
					{
						this.title_menu_back(app);
						if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
						{
							this.menu_help_draw(app);
						}
						this.title_menu_back_end(app);
						if (app.title_jump != 0)
						{
							this.cock_waku_draw(app, 0);
						}
					}
					break;
				case 17:
					this.menu_option_init(app);
					goto case 19;
				case 19:
					this.draw_title(app);
					// sub_menu_flg picks the options page (0) or the settings page (1) for both
					// control and drawing.
					if (app.sub_menu_flg == 0)
					{
						this.menu_option_ctrl(app);
					}
					else if (app.sub_menu_flg == 1)
					{
						this.menu_setting_ctrl(app);
					}
					if (app.gamPha == KEY_DIR_5)
					{
						this.title_menu_back(app);
						if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
						{
							if (app.sub_menu_flg == 0)
							{
								this.menu_option_draw(app);
							}
							else if (app.sub_menu_flg == 1)
							{
								this.menu_setting_draw(app);
							}
						}
						this.title_menu_back_end(app);
						if (app.title_jump != 0)
						{
							this.cock_waku_draw(app, 0);
						}
					}
					break;
				case 80:
					// Phases 80 and 81 show the review menu. Drawing happens only while
					// kakin_chk_ctrl leaves the phase at 81.
					app.selGrp = 5;
					app.selSys = 1;
					app.sftKeyChg = 4;
					app.sftKeyChg2 = 0;
					app.gamPha = 81;
					app.menu_title = "レビュー";
					goto case 81;
				case 81:
					this.draw_title(app);
					this.kakin_chk_ctrl(app);
					if (app.gamPha == 81)
					{
						this.kakin_menu_draw(app, 0);
						this.cock_waku_draw(app, 0);
					}
					break;
				case 50:
					// Phase 50 resets the credit counters, with credit_timer starting at -6, and
					// stops music before phase KEY_DIR_30.
					app.gamPha = KEY_DIR_30;
					app.sftKeyChg = KEY_DIR_4;
					app.sftKeyChg2 = 0;
					app.credit_timer = -6;
					app.credit_img_idx = 0;
					app.credit_img_idx2 = 0;
					app.credit_idx = 0;
					this.__setColor(app, 0);
					this._fillRect(0, 0, 720, 480);
					this.bgm_stop(app);
					break;
				}
				// These steps run after every normal-path frame, whatever phase ran. They are
				// skipped by the early returns.
				this.pad_chg_chk(app);
				if (this.back_draw_cnt > 0)
				{
					this.__setColor(app, 0);
					this._fillRect(0, 0, 720, 480);
				}
				// A -1 left by a finished effect is cleared here.
				if (app.efe_end_next_pha == -1)
				{
					app.efe_end_next_pha = 0;
				}
				if (this.soft_all_chg_chk(app) != 0)
				{
					this._setSoftLabel(app, 1, sftKeyTbl[0]);
					this._setSoftLabel(app, 0, sftKeyTbl[0]);
				}
				// -1 means no label request. A request replaces the label only when it differs
				// from sftKeyNum, and is then consumed.
				if (app.sftKeyChg != -1)
				{
					if (app.sftKeyNum != app.sftKeyChg)
					{
						this._setSoftLabel(app, 0, sftKeyTbl[app.sftKeyChg]);
						app.sftKeyNum = (short)app.sftKeyChg;
					}
					app.sftKeyChg = -1;
				}
				if (app.sftKeyChg2 != -1)
				{
					// During a battle tutorial, a right-key request for label 6 becomes 0.
					if (app.btl_tut_flg != 0 && app.sftKeyChg2 == 6)
					{
						app.sftKeyChg2 = 0;
					}
					if (app.sftKeyNum2 != app.sftKeyChg2)
					{
						this._setSoftLabel(app, 1, sftKeyTbl[app.sftKeyChg2]);
						app.sftKeyNum2 = (short)app.sftKeyChg2;
					}
					app.sftKeyChg2 = -1;
				}
				if (app.keep_data_chk_start != 0)
				{
					// ijyou_soubi_chk runs only after keep_data_chk_start is set; phases 5 and 6
					// clear that flag.
					this.ijyou_soubi_chk(app);
				}
			}
		}
	}
}
