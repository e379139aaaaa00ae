/*
 * Draws the overlay layers of one frame, chosen by the bits of flg, and returns a bitmask of the
 * layers it handled. The layers are checked in a fixed order: battle status, script messages,
 * fades and full-screen covers, menus, the item-target list, battle result, name input, shop,
 * busts, message window, text lines and menu title. Later layers therefore paint over earlier
 * ones. Several early layers clear bits of flg (mostly 8, the message window bit) to suppress a
 * later layer. All of them share the GameLib state passed in. app.clrDrw is zeroed on entry and
 * merged into the result on exit.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using Random = System.Random;

public partial class gameSystem
{
	private int cock_wrt(gameSystem.GameLib app, int flg)
	{
		// Collects one bit per layer handled; the caller gets this back together with any bits
		// that drawing calls set in app.clrDrw.
		int result = 0;
		// Zeroing clrDrw here means the final OR only carries bits set during this call, not bits
		// left over from an earlier frame.
		app.clrDrw = 0;
		app.draw_name_flg = false;
		if ((flg & 1) != 0)
		{
			result |= 1;
		}
		if ((flg & 2) != 0)
		{
			if (app.gamPha == KEY_DIR_20 || app.gamPha == KEY_DIR_ALL || app.gamPha == KEY_DIR_MAX)
			{
				// The status panel is skipped while a battle result, jump or end state is active;
				// only the bit in result is still set.
				if (!app.btl_result_flg && app.btl_jump != 1 && !app.btl_end_flg)
				{
					// statX cancels the horizontal screen offset. statY slides the panel down 70
					// px per unit of command_ini_wait_time, so a wait of 2 puts it at 368 +
					// screen_ofy + 140.
					int statX = 0 - this.screen_ofx;
					int statY = 368 + this.screen_ofy + app.command_ini_wait_time * 70;
					this.window_draw(app, statX, statY, 362, 112, 4, 0, 100);
					this.draw_ptn(app, 76, statX + KEY_DIR_22, statY - 8);
					this.draw_ptn(app, 77, statX + 146 + 4, statY - 8);
					this.draw_ptn(app, 78, statX + 206 + 4, statY - 8);
					this.ply_stat_one_draw_sub(app, statX, statY, 1);
					// The status string change timer counts down once per drawn frame and stops at
					// zero.
					if (app.draw_stat_str_chg_tim != 0)
					{
						app.draw_stat_str_chg_tim--;
					}
				}
			}
			// With the status layer and KEY_DIR_2 both requested, bit 8 is removed from flg so the
			// message window is not drawn, yet it is still reported in result as handled.
			if ((flg & KEY_DIR_2) != 0)
			{
				flg &= -9;
				result |= 8;
			}
			result |= 2;
		}
		if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0)
		{
			this.scr_msg_code_set(app);
			// Only the low 7 bits of efe_draw_flg are compared here; bit 128 is tested separately
			// in the text-line layer. For the listed effect codes the message window is suppressed
			// unless mov_next_flg is set.
			if ((app.efe_draw_flg & 127) == 2 || (app.efe_draw_flg & 127) == 3 || (app.efe_draw_flg & 127) == 1 || (app.efe_draw_flg & 127) == 14 || (app.efe_draw_flg & 127) == KEY_DIR_SC_DN || (app.efe_draw_flg & 127) == KEY_DIR_2 || (app.efe_draw_flg & 127) == KEY_DIR_1)
			{
				if (!app.mov_next_flg)
				{
					flg &= -9;
				}
			}
			result |= SYS_KEY_BUTTON_MOVE_END;
		}
		if (app.scr_flg[KEY_DIR_MAX] != 0)
		{
			if (app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_26)
			{
				if ((app.cptDrw & 4096) == 0)
				{
					// alpha_mode is set from the fade slot value minus one only for the fill
					// below, and it is reset before i3d_flush so the flush and the mini map are
					// drawn without it.
					shared_data.alpha_mode = (sbyte)(0 + (app.scr_flg[KEY_DIR_MAX] - 1));
					int fadeColor = this.sint_get(app, app.scr_hensu, 262);
					// Packs three channel bytes taken from fadeColor with an alpha byte scaled
					// from a 0–100 percentage; a value of 50 gives 50 * 255 / 100 = 127.
					this.fillRectRGB(0, 0, 720, 480, (fadeColor & 255 & 255) | ((fadeColor >> 8 & 255 & 255) << 8) | ((fadeColor >> KEY_DIR_2 & 255 & 255) << KEY_DIR_2) | ((app.scr_flg[USER_KEY_BUTTON_MAX] * 255 / 100 & 255) << KEY_DIR_10), 0, 1);
					// Runs a timed alpha transition. data_FlgHalfDrawAlphaWork is fixed point with
					// 4096 per percent unit, and it grows by data_FlgHalfDrawAlphaAdd each frame
					// until the wait counter runs out. For example, Work 0 and Add 40960 step the
					// alpha 10, 20, 30 over three frames.
					if (app.data_FlgHalfDrawAlphaWait > 0)
					{
						// On the last frame the alpha snaps to the target value
						// data_FlgHalfDrawAlphaObj. A target of zero also switches the fade layer
						// off.
						if (app.data_FlgHalfDrawAlphaWait == 1)
						{
							app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)app.data_FlgHalfDrawAlphaObj;
							if (app.scr_flg[USER_KEY_BUTTON_MAX] == 0)
							{
								app.scr_flg[KEY_DIR_MAX] = 0;
							}
						}
						else
						{
							app.data_FlgHalfDrawAlphaWork += app.data_FlgHalfDrawAlphaAdd;
							app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)(app.data_FlgHalfDrawAlphaWork / 4096f);
						}
						app.data_FlgHalfDrawAlphaWait--;
					}
					shared_data.alpha_mode = 0;
					this.i3d_flush(app);
					// The mini map is drawn only with no menu open, no script lock, no pending
					// message wait and scr_hensu[301] at zero.
					if (app.mnuFlg == 0 && !this.Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.scr_hensu[301] == 0)
					{
						this.mini_map_draw(app);
					}
				}
			}
		}
		// scr_flg[59] set to 2 covers the screen in black and set to 4 covers it in white, only
		// during the two listed game phases and only with no menu open.
		if (app.scr_flg[59] == 2 || app.scr_flg[59] == 4)
		{
			if (app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_26)
			{
				if (app.mnuFlg == 0)
				{
					if (app.scr_flg[59] == 2)
					{
						this.__setColor(app, 0);
					}
					else
					{
						this.__setColor(app, 16777215);
					}
					_fillRect(0, 0, 720, 480);
				}
			}
		}
		if ((flg & 67108864) != 0)
		{
			// The paid menu takes over the screen: it clears bits 1024, 32 and 8 of flg before
			// drawing so that those later layers are skipped.
			flg &= -1065;
			this.kakin_menu_draw(app, flg);
			result |= 67108864;
		}
		if ((flg & KEY_DIR_18) != 0)
		{
			if (app.kakin_shop_flg == 0)
			{
				this.menu_main_draw(app, 0, flg);
				// The main menu is reported only when KEY_DIR_2 is not also set; in that case the
				// menu_exec step below reports KEY_DIR_2 instead.
				if ((flg & KEY_DIR_2) == 0)
				{
					result |= KEY_DIR_18;
				}
			}
		}
		if ((flg & KEY_DIR_2) != 0)
		{
			this.menu_exec(app, 1);
			result |= KEY_DIR_2;
		}
		// This block answers any of three bits (268435456, 8192, 128). Bit 8192 switches the list
		// source from shop_item_list to shop_buy_num_list.
		if ((flg & 268443776) != 0)
		{
			short[] list = app.shop_item_list;
			if ((flg & 8192) != 0)
			{
				list = app.shop_buy_num_list;
			}
			int listMode = 0;
			// Item use modes 6 and 2 skip the target list and only draw the confirmation dialog
			// further down.
			if (app.item_use_mode != 6 && app.item_use_mode != 2)
			{
				this.window_draw(app, 230, 4, 260, KEY_DIR_MAX, 4, 0, 100);
				this.setFont(0, KEY_DIR_6);
				this.set_font_kind(1);
				this.__setColor(app, 16777215);
				this.setShadowColor(app, 0);
				this.drawString_sub(app, "だれにつかいますか？", 360, 10, 9);
				if (app.item_use_mode == 1 || app.item_use_mode == 2)
				{
					this.drawString_sub(app, item_nam_tbl[(int)app.use_item_num], 360, KEY_DIR_20, 9);
					this.draw_kazu_img(app, this.get_have_item_num(app, app.use_item_num, 0), 1, 465, KEY_DIR_23, 0, 1);
				}
				else
				{
					this.drawString_sub(app, skill_name_tbl[this.sp_skill_name_chk(app, app.use_item_chr, app.use_item_num)], 360, KEY_DIR_20, 9);
				}
				this.setFont(0, KEY_DIR_10);
				this.set_font_kind(0);
				listMode = 0;
				// listMode 2 is passed to the list drawer while discarding, while the used-up
				// notice is pending, or while a sorting selection is active in the 268435456 mode.
				if (app.item_dust_flg != 0 || app.use_item_wait_cnt > 0 || ((app.mnuFlg & 268435456) != 0 && app.selOdr != 0))
				{
					listMode = 2;
				}
				this.item_list_draw2(app, 62, 63, 290, USER_KEY_BUTTON_MAX, 306, 68, list, null, app.menu_idx_start, 8, app.mnuMax, 2, app.selUse, listMode, KEY_DIR_5, 0, 14);
				// Scroll arrows appear only when there are more than one page of 8 entries. They
				// bob 0–3 px, changing every 4 ticks of sysTim. Their key regions are registered
				// only while no wait, dialog or selection is pending.
				if (app.mnuMax > 8 && app.item_dust_flg == 0)
				{
					this.draw_ptn_sub2(app, 60, KEY_DIR_26 - app.sysTim / 4 % 4, 166, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					this.draw_ptn_sub2(app, 61, 660 + app.sysTim / 4 % 4, 166, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					if (app.use_item_wait_cnt == 0 && app.dialogFlg == 0 && app.selOdr == 0)
					{
						sys_key_req(KEY_DIR_SC_UP, KEY_DIR_26, 150, KEY_DIR_ANA_ALL, 60, 1, 2);
						sys_key_req(KEY_DIR_SC_DN, 655, 150, KEY_DIR_ANA_ALL, 60, 1, 2);
					}
				}
				if (app.mnuMax > 0)
				{
					// Page display: menu_idx_start / 8 + 1 is the current page, and (mnuMax + 7) /
					// 8 rounds the page count up. With 17 entries and a start index of 8, this
					// shows page 2 of 3.
					this.draw_kazu(app, app.menu_idx_start / 8 + 1, 1, 638, 334);
					this.draw_ptn(app, 105, 655, 336);
					this.draw_kazu(app, (app.mnuMax + 8 - 1) / 8, 1, 680, 334);
				}
				this.draw_ptn(app, 2, 8, 356);
				if (app.menu_pos_add_x == 0)
				{
					// Each entry of the list owns a block of 130 values in scr_hensu starting at
					// 4001, so entry 2 starts at 4261.
					int chrBase = 4001 + list[app.selUse] * 130;
					if ((app.mnuFlg & 268435456) == 0)
					{
						// Without the 268435456 mode flag, shows the current and maximum values of
						// stats 6/8 and 7/9 from chr_para_get for the selected entry, plus stats 2
						// to 5.
						int current = this.chr_para_get(app, list[app.selUse], 6);
						int maximum = this.chr_para_get(app, list[app.selUse], 8);
						this.hp_mp_kazu_draw(app, current, maximum, 160, 378, 0, -1, 0, 0);
						this.draw_ptn(app, 105, 178, 378);
						this.draw_kazu(app, maximum, 1, 230, 378);
						current = this.chr_para_get(app, list[app.selUse], 7);
						maximum = this.chr_para_get(app, list[app.selUse], 9);
						this.hp_mp_kazu_draw(app, current, maximum, 160, 406, 1, -1, 0, 0);
						this.draw_ptn(app, 105, 178, 406);
						this.draw_kazu(app, maximum, 1, 230, 406);
						this.draw_kazu_img(app, this.chr_para_get(app, list[app.selUse], 2), 1, 412, 378, 5, 0);
						this.draw_kazu_img(app, this.chr_para_get(app, list[app.selUse], 3), 1, 412, 406, 5, 0);
						this.draw_kazu_img(app, this.chr_para_get(app, list[app.selUse], 5), 1, 604, 378, 5, 0);
						this.draw_kazu_img(app, this.chr_para_get(app, list[app.selUse], 4), 1, 604, 406, 5, 0);
						this.__setColor(app, 16777215);
						this.setShadowColor(app, 0);
						this.drawString_sub(app, "ＨＰ", 70, 375, 8);
						this.drawString_sub(app, "ＭＰ", 70, 403, 8);
						this.drawString_sub(app, "ちから", 272, 374, 8);
						this.drawString_sub(app, "じょうぶ", 272, 402, 8);
						this.drawString_sub(app, "すばやさ", 464, 374, 8);
						this.drawString_sub(app, "かしこさ", 464, 402, 8);
					}
					else
					{
						this.__setColor(app, 16777215);
						this.drawString_sub(app, this.get_chr_name(app, list[app.selUse]), 169, 375, 8);
						this.setFont(0, KEY_DIR_6);
						this.set_font_kind(1);
						this.drawString_sub(app, this.get_chr_job_name(app, list[app.selUse]), 407, 378, 8);
						this.setFont(0, KEY_DIR_10);
						this.set_font_kind(0);
						this.draw_ptn(app, 194, 336, 380);
						// The level shown is the value at chrBase + 72 plus one, offset by the
						// index stored at chrBase + KEY_DIR_7, so each index has its own counter.
						this.draw_kazu_img(app, app.scr_hensu[chrBase + 72 + app.scr_hensu[chrBase + KEY_DIR_7]] + 1, 1, 386, 382, 0, 1);
						// Entries below 3 are capped at KEY_DIR_6 and the others at 10. At the
						// cap, pattern 245 replaces the gauge. Otherwise the gauge shows the next
						// threshold minus the value stored at chrBase + 89 for the same index.
						if ((list[app.selUse] < 3 && app.scr_hensu[chrBase + 72 + app.scr_hensu[chrBase + KEY_DIR_7]] + 1 >= KEY_DIR_6) || (list[app.selUse] >= 3 && app.scr_hensu[chrBase + 72 + app.scr_hensu[chrBase + KEY_DIR_7]] + 1 >= 10))
						{
							this.draw_ptn(app, 245, 510, 384);
						}
						else
						{
							this.stat_gage_draw(app, this.job_next_exp_get(app, list[app.selUse], 0, -1) - app.scr_hensu[chrBase + 89 + app.scr_hensu[chrBase + KEY_DIR_7]], this.job_next_exp_get(app, list[app.selUse], 0, -1), SYS_KEY_BUTTON_OFF, 384, 2);
						}
					}
				}
				if (app.item_dust_flg != 2)
				{
					int winFlag = 4;
					int winKind = 1;
					this.__setColor(app, 16777215);
					this.setShadowColor(app, 0);
					// The button turns yellow with flag 16384 only while discarding and when
					// sys_save[KEY_DIR_17] is set.
					if (app.item_dust_flg == 1 && app.sys_save[KEY_DIR_17] != 0)
					{
						this.__setColor(app, 16776960);
						winFlag |= 16384;
					}
					this.draw_win_cur_area(app, 556, 6, 146, KEY_DIR_SHARP, 0, 0, winFlag, winKind, 100, KEY_LADDER);
					this.drawString_sub(app, "ならびかえ", 569, KEY_DIR_4, 8);
				}
			}
			else
			{
				this.draw_ptn(app, 2, 8, 356);
			}
			// The used-up notice takes priority over the dialog. It names the item in item modes 1
			// and 2 and otherwise shows the not-enough-MP line, and it registers the whole screen
			// as key region KEY_DIR_1 to dismiss it.
			if (app.use_item_wait_cnt != 0)
			{
				this.window_draw(app, 14, 94, 694, 236, 1, 0, 100);
				this.__setColor(app, 16777215);
				this.setShadowColor(app, 0);
				if (app.item_use_mode == 1 || app.item_use_mode == 2)
				{
					string text = string.Format("{0}を使い切りました｡", item_nam_tbl[(int)app.use_item_num]);
					this.drawString_sub(app, text, 360, 200, 9);
				}
				else
				{
					this.drawString_sub(app, "ＭＰが足りなくなりました。", 360, 200, 9);
				}
				this.draw_ptn(app, 63, 664, 294 + app.sysTim / 4 % 5);
				sys_key_req(KEY_DIR_1, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
			}
			else if (app.dialogFlg == 0)
			{
				if (app.item_use_mode == 6 || app.item_use_mode == 2)
				{
					// 2130706432 is passed as a packed colour for a translucent full-screen
					// backdrop behind the dialog.
					this.fillRectRGB(0, 0, 720, 480, 2130706432, 0, 1);
					// Flips the selection for the dialog cursor: selUse 0 gives 1 and 1 gives 0.
					// max_use_flg 2 hides the cursor with -1.
					int selCursor = app.selUse + 1 & 1;
					if (app.max_use_flg == 2)
					{
						selCursor = -1;
					}
					// Items whose third data value equals KEY_DIR_27 use the question at table row
					// KEY_DIR_SC_UP instead of row 11.
					if (app.item_use_mode == 2 && this.item_dat_tbl[(int)app.use_item_num][2] == KEY_DIR_27)
					{
						this.sel_window_draw(app, 14, 94, this.menu_sel_str_tbl[KEY_DIR_SC_UP], this.menu_sel_ans_str_tbl[KEY_DIR_SC_UP], 2, selCursor, KEY_DIR_1, 1);
					}
					else
					{
						this.sel_window_draw(app, 14, 94, this.menu_sel_str_tbl[11], this.menu_sel_ans_str_tbl[11], 2, selCursor, KEY_DIR_1, 1);
					}
				}
				else
				{
					if ((flg & 268435456) != 0 && app.selOdr != 0)
					{
						this.fillRectRGB(0, 0, 720, 480, 2130706432, 0, 1);
						this.window_draw(app, 14, 165, 692, KEY_ALL_WORK_IDX, 4, 0, 100);
						int chrBase = 4001 + list[app.selUse] * 130;
						int facePtn;
						// The face pattern depends on the entry. Entries below 3 map directly to
						// 400 + n, and entries from KEY_DIR_5 up map to 499 + n - KEY_DIR_5. The
						// rest are computed from three values in the entry's scr_hensu block.
						if (list[app.selUse] < 3)
						{
							facePtn = 400 + list[app.selUse];
						}
						else if (list[app.selUse] >= KEY_DIR_5)
						{
							facePtn = 499 + list[app.selUse] - KEY_DIR_5;
						}
						else
						{
							facePtn = 403 + app.scr_hensu[chrBase + 108] * KEY_DIR_2 * 2 + app.scr_hensu[chrBase + KEY_DIR_7] * 2 + app.scr_hensu[chrBase + 107];
						}
						this.draw_ptn_sub2(app, facePtn, 111, 198, 200, 200, 0, 100, 100, 0, 0, 0, 0, 0, 0);
						this.__setColor(app, 16777215);
						this.drawString_sub(app, this.get_chr_name(app, list[app.selUse]), 189, 209, 8);
						this.setFont(0, KEY_DIR_6);
						this.set_font_kind(1);
						this.drawString_sub(app, this.get_chr_job_name(app, list[app.selUse]), 427, 212, 8);
						this.setFont(0, KEY_DIR_10);
						this.set_font_kind(0);
						this.draw_ptn(app, 194, 356, 214);
						this.draw_kazu_img(app, app.scr_hensu[chrBase + 72 + app.scr_hensu[chrBase + KEY_DIR_7]] + 1, 1, 406, 216, 0, 1);
						if ((list[app.selUse] < 3 && app.scr_hensu[chrBase + 72 + app.scr_hensu[chrBase + KEY_DIR_7]] + 1 >= KEY_DIR_6) || (list[app.selUse] >= 3 && app.scr_hensu[chrBase + 72 + app.scr_hensu[chrBase + KEY_DIR_7]] + 1 >= 10))
						{
							this.draw_ptn(app, 245, 530, 218);
						}
						else
						{
							this.stat_gage_draw(app, this.job_next_exp_get(app, list[app.selUse], 0, -1) - app.scr_hensu[chrBase + 89 + app.scr_hensu[chrBase + KEY_DIR_7]], this.job_next_exp_get(app, list[app.selUse], 0, -1), 532, 218, 2);
						}
						// The prompt arrow blinks only when selEqu holds the 9999 value and genCnt
						// matches selOpt.
						if (app.selEqu == 9999 && app.genCnt == app.selOpt)
						{
							this.draw_ptn(app, 63, 664, 255 + app.sysTim / 4 % 5);
						}
						sys_key_req(KEY_DIR_1, -this.screen_ofx, 0, this.screen_width, 480, 1, 2);
					}
					if (app.item_dust_flg == 2)
					{
						this.window_draw(app, 14, 94, 694, 236, 1, 0, 100);
						this.__setColor(app, 16777215);
						this.drawString_sub(app, "ならびかえる方法を選択してください。", 360, 106, 9);
						int i = 0;
						// Lays out the sort choices on a two-column grid, 214 px apart and 60 px
						// per row. Choice 3 lands at x 382, y 204. The cursor row is drawn in
						// yellow and the row matching selOpt uses window kind 2.
						while (i < this.sort_str_tbl.Length)
						{
							int sortX = 168 + i % 2 * 214;
							int sortY = 144 + i / 2 * 60;
							int winFlag = 4;
							int winKind = 1;
							this.__setColor(app, 16777215);
							this.setShadowColor(app, 0);
							if (app.selItm == i)
							{
								this.__setColor(app, 16776960);
								winKind = 1;
								if (app.sys_save[KEY_DIR_17] != 0)
								{
									winFlag |= 16384;
								}
							}
							if (app.selOpt == i)
							{
								winKind = 2;
							}
							this.draw_win_cur_area(app, sortX, sortY, 168, KEY_DIR_SHARP, 0, 0, winFlag, winKind, 100, 14 + i);
							this.drawString_sub(app, this.sort_str_tbl[i], sortX + 84, sortY + KEY_DIR_SC_UP, 9);
							i++;
						}
					}
				}
			}
			// All three list bits are reported together, whichever one triggered the block.
			result |= 268443776;
		}
		if ((flg & 2048) != 0)
		{
			this.btl_draw_result(app);
			// The battle result clears bit 16384 of flg so that the bust layer is not drawn over
			// it.
			flg &= -16385;
			result |= 2048;
		}
		if ((flg & 4) != 0)
		{
			this.btl_skill_item_menu(app);
			result |= 4;
		}
		if ((flg & 262144) != 0)
		{
			// The arena, name input and class change screens each clear bits 1024 and 8,
			// suppressing the busts and the message window.
			flg &= -1033;
			this.tougijyou_draw(app);
			result |= 262144;
		}
		if ((flg & 65536) != 0)
		{
			flg &= -1033;
			this.name_input_draw(app, 0);
			result |= 65536;
		}
		if ((flg & 131072) != 0)
		{
			flg &= -1033;
			this.tensyoku_draw(app);
			result |= 131072;
		}
		if ((flg & 4096) != 0)
		{
			// Labels indexed by shop_mode for modes 0 to 5. Mode 8 is outside this array, so every
			// later use checks for mode 8 first and uses its own text.
			string[] modeNames = new string[]
			{
				"購入",
				"売却",
				"強化",
				"生成",
				"交換",
				string.Empty
			};
			int pageSize = 6;
			string text2 = string.Empty;
			int buyStep = 0;
			this.draw_menu_back(app);
			this.draw_ptn(app, 2, 8, 284);
			this.__setColor(app, 16777215);
			this.setShadowColor(app, 0);
			// The balance header depends on the mode. Modes 0 and 1 show money from the scr_hensu
			// pair at 308, mode 4 shows coins from scr_hensu[255], and mode 8 shows the first
			// kakin_hensu value.
			if (app.shop_mode == 0 || app.shop_mode == 1)
			{
				this.window_draw(app, 510, 4, 190, KEY_DIR_SHARP, 4, 0, 100);
				this.setFont(0, KEY_DIR_6);
				this.set_font_kind(1);
				this.setShadowColor(app, 0);
				this.drawString_sub(app, "所持金", 520, KEY_DIR_2, 8);
				this.draw_kazu_img(app, this.sint_get(app, app.scr_hensu, 308), 1, 666, KEY_DIR_6, 0, 1);
				this.draw_ptn(app, 192, 680, KEY_DIR_4);
				this.setFont(0, KEY_DIR_10);
				this.set_font_kind(0);
			}
			else if (app.shop_mode == 4)
			{
				this.__setColor(app, 16759296);
				this.drawString_sub(app, "所持コイン", 520, KEY_DIR_2, 8);
				this.__setColor(app, 16777215);
				this.draw_kazu_str_sub(app, app.scr_hensu[255], 1, 660, KEY_DIR_6, 1, 8, KEY_DIR_2);
				this.__setColor(app, 16759296);
				this.drawString_sub(app, "枚", 680, KEY_DIR_2, 8);
			}
			else if (app.shop_mode == 8)
			{
				this.window_draw(app, 490, 4, 210, KEY_DIR_SHARP, 4, 0, 100);
				this.setFont(0, KEY_DIR_6);
				this.set_font_kind(1);
				this.drawString_sub(app, "所持ＤＲＰ", 500, KEY_DIR_4, 8);
				this.__setColor(app, 16777215);
				this.draw_kazu_str_sub(app, this.sint_get(app, app.kakin_hensu, 0), 1, 674, KEY_DIR_4, 1, 8, KEY_DIR_2);
				this.setFont(0, KEY_DIR_10);
				this.set_font_kind(0);
			}
			this.menu_title_draw(app, 254, 4);
			if (app.mnuMax > 0)
			{
				drag_area_set(0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
				// The same page arithmetic as the item list, with 6 entries per page.
				this.draw_kazu(app, app.menu_idx_start / pageSize + 1, 1, 638, 260);
				this.draw_ptn(app, 105, 655, 262);
				this.draw_kazu(app, (app.mnuMax + pageSize - 1) / pageSize, 1, 680, 260);
			}
			int listMode = 0;
			if (app.shop_sel_flg != 0)
			{
				listMode = 2;
			}
			this.item_list_draw2(app, 62, KEY_DIR_MAX, 290, USER_KEY_BUTTON_MAX, 308, 68, app.shop_item_list, app.menu_one_page_data, app.menu_idx_start, pageSize, app.mnuMax, 2, app.menu_csr, listMode, 6, 0, 14);
			if (app.mnuMax > pageSize && app.shop_sel_flg == 0)
			{
				this.draw_ptn_sub2(app, 60, KEY_DIR_14 - app.sysTim / 4 % 4, 144, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				sys_key_req(KEY_DIR_SC_UP, 5, 128, KEY_DIR_ANA_ALL, 60, 1, 2);
				this.draw_ptn_sub2(app, 61, 670 + app.sysTim / 4 % 4, 144, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				sys_key_req(KEY_DIR_SC_DN, 665, 128, KEY_DIR_ANA_ALL, 60, 1, 2);
			}
			if (app.mnuMax > 0 && app.menu_pos_spd_x == 0)
			{
				// For mode 8 the holding limit comes from column 4 of kakin_item_para. The row is
				// the cursor position, not the item id. For items in the
				// KEY_DIR_25..KEY_SENSOR_INIT range, the limit drops by one for each of the three
				// characters whose bit for this item is set.
				int haveLimit = 0;
				if (app.shop_mode == 8)
				{
					haveLimit = kakin_item_para[app.menu_csr, 4];
					if (app.shop_item_list[app.menu_csr] >= KEY_DIR_25 && app.shop_item_list[app.menu_csr] <= KEY_SENSOR_INIT)
					{
						for (int i = 0; i < 3; i++)
						{
							if (this.sint_bit_get(app, app.scr_hensu, 4001 + i * 130 + KEY_DIR_13, KEY_DIR_7, this.item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][1] + 1) != 0)
							{
								haveLimit--;
							}
						}
					}
				}
				if (app.shop_mode == 8 && this.get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) >= haveLimit)
				{
					this.__setColor(app, 16711680);
					// The over-limit message is shown only for item ids below 331. The second hint
					// line needs a non-negative entry in item_price_tbl.
					if (app.shop_item_list[app.menu_csr] < 331)
					{
						this.drawString_sub(app, "所持限界数を超えるため購入する事が出来ません。", 360, 300, 9);
						if (this.item_price_tbl[(int)app.shop_item_list[app.menu_csr]] >= 0)
						{
							this.drawString_sub(app, "購入するには一定個数を売却または消費してください。", 360, 328, 9);
						}
					}
				}
				else
				{
					this.__setColor(app, 16777215);
					if (app.shop_item_list[app.menu_csr] < 331 && app.menu_pos_spd_x == 0)
					{
						for (int i = 0; i < 2; i++)
						{
							// item_setumei_tbl stores two description lines per item, at id * 2
							// and id * 2 + 1.
							this.drawString_sub(app, this.get_quest_setumei_chg(app, item_setumei_tbl[(app.shop_item_list[app.menu_csr] << 1) + i]), 360, 300 + i * KEY_DIR_14, 9);
						}
						if ((this.item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 3) != 0)
						{
							// When the item has either of the low two flag bits, ids 115–174 show
							// an attack bonus from wep_str_tbl (offset 115) and ids 175–244 show a
							// defence bonus from amr_def_tbl (offset 175).
							if (app.shop_item_list[app.menu_csr] < 175)
							{
								this.drawString_sub(app, "こうげき＋" + this.get_str_large_num(app, this.wep_str_tbl[app.shop_item_list[app.menu_csr] - 115], 1), 576, 328, 9);
							}
							else if (app.shop_item_list[app.menu_csr] < 245)
							{
								this.drawString_sub(app, "ぼうぎょ＋" + this.get_str_large_num(app, this.amr_def_tbl[app.shop_item_list[app.menu_csr] - 175], 1), 576, 328, 9);
							}
						}
					}
				}
			}
			if (app.shop_sel_flg != 0)
			{
				// Values of shop_sel_flg below KEY_DIR_7 are the quantity and confirm states.
				// Higher values show the completion notice in the else branch.
				if (app.shop_sel_flg < KEY_DIR_7)
				{
					this.window_draw(app, 14, 62, 696, 232, 1, 0, 100);
					this.__setColor(app, 16777215);
					this.setShadowColor(app, 0);
					this.drawString_sub(app, "合計金額", 240, 140, 8);
					if (app.shop_mode == 8)
					{
						this.draw_ptn(app, 75, 464, 144);
					}
					else if (app.shop_mode == 4)
					{
						this.__setColor(app, 16759296);
						this.drawString_sub(app, "枚", 827, 326, 8);
					}
					else
					{
						this.draw_ptn(app, 65, 464, 144);
					}
					this.__setColor(app, 16777215);
					if (app.shop_sel_flg >= 11 || drag_button_stat_chk(2) == 0)
					{
						this.draw_kazu(app, app.shop_all_price, 1, 444, 144);
					}
					if (app.shop_sel_flg < KEY_DIR_7)
					{
						// step is how many units one press adds; it is 1 except in mode 8, where
						// column 3 of kakin_item_para supplies it.
						int step = 1;
						int maxHave = 99;
						if (app.shop_mode == 8)
						{
							step = kakin_item_para[app.menu_csr, 3];
							maxHave = kakin_item_para[app.menu_csr, 4];
							if (app.shop_item_list[app.menu_csr] >= KEY_DIR_25 && app.shop_item_list[app.menu_csr] <= KEY_SENSOR_INIT)
							{
								for (int i = 0; i < 3; i++)
								{
									if (this.sint_bit_get(app, app.scr_hensu, 4001 + i * 130 + KEY_DIR_13, KEY_DIR_7, this.item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][1] + 1) != 0)
									{
										maxHave--;
									}
								}
							}
							// Widens the ceiling so that a whole step fits once holdings are below
							// the limit. With step 5 and a limit of 10, maxHave becomes 14. The
							// test below then reduces to have + pending being less than 10.
							maxHave = step + maxHave - 1;
						}
						// canBuy checks whether one more step is possible in this mode. Mode 0
						// checks money and a 99 cap, mode 1 checks owned stock minus pending, mode
						// 4 checks coins and the 99 cap, and mode 8 checks the paid balance
						// against the step-adjusted ceiling.
						int canBuy = 0;
						if (app.shop_mode == 0)
						{
							if (this.sint_cmp(app, app.scr_hensu, 308, app.shop_all_price + app.shop_price_list[app.menu_csr] * step) >= 0 && this.get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + (app.shop_buy_num_list[app.menu_csr] + step) <= 99)
							{
								canBuy = 1;
							}
						}
						else if (app.shop_mode == 1)
						{
							if (this.get_have_item_num(app, app.shop_item_list[app.menu_csr], 1) - (app.shop_buy_num_list[app.menu_csr] + step) >= 0)
							{
								canBuy = 1;
							}
						}
						else if (app.shop_mode == 4)
						{
							if (app.scr_hensu[255] >= app.shop_all_price + app.shop_price_list[app.menu_csr] * step && this.get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + (app.shop_buy_num_list[app.menu_csr] + step) <= 99)
							{
								canBuy = 1;
							}
						}
						else if (app.shop_mode == 8 && this.sint_get(app, app.kakin_hensu, 0) >= app.shop_all_price + app.shop_price_list[app.menu_csr] && this.get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + (app.shop_buy_num_list[app.menu_csr] + step) <= maxHave)
						{
							// In mode 8 the purchase also requires scr_hensu[90] to be nonzero or
							// the cursor to lie within the rows of kakin_item_para.
							if (app.scr_hensu[90] != 0 || app.menu_csr < kakin_item_para.GetLength(0))
							{
								canBuy = 1;
							}
						}
						// buyStep is nonzero only when no further step is possible and the pending
						// count is at most one step. The prompt then asks about the fixed amount
						// instead of "how many".
						if (canBuy == 0)
						{
							buyStep = step;
						}
						if (app.shop_buy_num_list[app.menu_csr] > step)
						{
							buyStep = 0;
						}
						this.draw_kazu(app, app.shop_buy_num_list[app.menu_csr], 1, 360, 112);
						this.__setColor(app, 16777215);
						if (buyStep == 0)
						{
							if (app.shop_mode == 8)
							{
								text2 = "いくつ購入しますか？";
							}
							else
							{
								text2 = string.Format("いくつ{0}しますか？", modeNames[(int)app.shop_mode]);
							}
						}
						else if (step == 1)
						{
							if (app.shop_mode == 8)
							{
								text2 = "１つ購入しますか？";
							}
							else
							{
								text2 = string.Format("１つ{0}しますか？", modeNames[(int)app.shop_mode]);
							}
						}
						else if (app.shop_mode == 8)
						{
							text2 = string.Format("{0}個購入しますか？", this.get_str_large_num(app, step, 1));
						}
						else
						{
							text2 = string.Format("１つ{0}しますか？", modeNames[(int)app.shop_mode]);
						}
						this.drawString_sub(app, text2, 360, 76, 9);
						for (int i = 0; i < 2; i++)
						{
							int winFlag = 4;
							int winKind = 1;
							this.__setColor(app, 16777215);
							if (i == app.selMnu && app.sys_save[KEY_DIR_17] != 0)
							{
								winFlag |= 16384;
								this.__setColor(app, 16776960);
							}
							// Button 0 ("やめる") is placed 60 px below button 1 because of (1 - i);
							// both share key regions 14 + i.
							this.window_draw(app, 206, 172 + (1 - i) * 60, 312, KEY_DIR_SHARP, winFlag, winKind, 100);
							sys_key_req(14 + i, 206, 172 + (1 - i) * 60, 312, KEY_DIR_SHARP, 1, 2);
							string text3;
							if (i == 0)
							{
								text3 = "やめる";
							}
							else if (app.shop_mode == 8)
							{
								text3 = "購入";
							}
							else
							{
								text3 = modeNames[(int)app.shop_mode];
							}
							this.drawString_sub(app, text3, 362, 184 + (1 - i) * 60, 9);
						}
						// The quantity arrows are registered as key regions KEY_DIR_2 and
						// KEY_DIR_3, and only when have_item_list_max exceeds 1.
						if (app.have_item_list_max > 1)
						{
							this.draw_ptn_sub2(app, 60, 266 - app.sysTim / 4 % 4, 106, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
							sys_key_req(KEY_DIR_2, 266, 101, KEY_DIR_ANA_ALL, 60, 1, 2);
						}
						if (app.have_item_list_max > 1)
						{
							this.draw_ptn_sub2(app, 61, 434 + app.sysTim / 4 % 4, 106, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
							sys_key_req(KEY_DIR_3, 429, 101, KEY_DIR_ANA_ALL, 60, 1, 2);
						}
					}
					// From state 11 upward, the confirmation dialog is drawn over the quantity
					// view. It uses a question row chosen by mode, and its cursor is flipped the
					// same way as selCursor above.
					if (app.shop_sel_flg >= 11)
					{
						if (app.shop_mode == 1)
						{
							this.sel_window_draw(app, 14, 77, this.menu_sel_str_tbl[KEY_DIR_5], this.menu_sel_ans_str_tbl[KEY_DIR_5], 2, app.selAsk + 1 & 1, KEY_DIR_1, 1);
						}
						else if (app.shop_mode == 4)
						{
							this.sel_window_draw(app, 14, 77, this.menu_sel_str_tbl[KEY_DIR_6], this.menu_sel_ans_str_tbl[KEY_DIR_6], 2, app.selAsk + 1 & 1, KEY_DIR_1, 1);
						}
						else
						{
							this.sel_window_draw(app, 14, 77, this.menu_sel_str_tbl[KEY_DIR_4], this.menu_sel_ans_str_tbl[KEY_DIR_4], 2, app.selAsk + 1 & 1, KEY_DIR_1, 1);
						}
						this.__setColor(app, 16777215);
						this.setShadowColor(app, 0);
						if (app.shop_mode == 4)
						{
							this.drawString_sub(app, "合計", 214, 116, 8);
						}
						else
						{
							this.drawString_sub(app, "合計金額", 214, 116, 8);
						}
						this.draw_kazu(app, app.shop_all_price, 1, 434, 121);
						this.__setColor(app, 16759296);
						if (app.shop_mode == 8)
						{
							this.draw_ptn(app, 75, 464, 121);
						}
						else if (app.shop_mode == 4)
						{
							this.drawString_sub(app, "枚", 423, 291, 8, KEY_DIR_4);
						}
						else
						{
							this.draw_ptn(app, 65, 464, 121);
						}
					}
				}
				else
				{
					this.fillRectRGB(0, 0, 720, 480, 2130706432, 0, 1);
					this.window_draw(app, 14, 62, 696, 232, 1, 0, 100);
					this.__setColor(app, 16777215);
					// The completion text depends on the state value. Any other value at or above
					// KEY_DIR_7 shows only the prompt arrow and the full-screen key region 14.
					if (app.shop_sel_flg == KEY_DIR_7 || app.shop_sel_flg == KEY_DIR_14)
					{
						this.drawString_sub(app, "購入しました。", 360, 170, 9);
					}
					else if (app.shop_sel_flg == KEY_DIR_10)
					{
						this.drawString_sub(app, "交換しました。", 360, 170, 9);
					}
					else if (app.shop_sel_flg == KEY_DIR_8)
					{
						this.drawString_sub(app, "売却しました。", 360, 170, 9);
					}
					this.draw_ptn(app, 63, 664, 262 + app.sysTim / 4 % 5);
					sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
				}
			}
			int statusX = KEY_DIR_ANA_ALL3;
			this.window_draw(app, statusX, 368, 580, 112, 4, 0, 100);
			this.__setColor(app, 16777215);
			for (int i = 0; i < 3; i++)
			{
				// Draws three 4 px dividers at x 244, 436 and 628 across the party status panel.
				_fillRect(244 + i * 192, 376, 4, 96);
			}
			this.ply_stat_one_draw_sub(app, statusX, 390, 7);
			// Equipment comparisons appear for item ids below 295 whose data flags share a bit
			// with 263.
			if (app.mnuMax > 0 && app.shop_item_list[app.menu_csr] < 295 && app.menu_pos_spd_x == 0 && (this.item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 263) != 0)
			{
				for (int i = 0; i < app.player_max; i++)
				{
					// The equipment kind follows the same id boundaries as the bonus lines: 245
					// and up is kind 2, 175 to 244 is kind 1, and lower ids are kind 0.
					int equipKind = 0;
					if (app.shop_item_list[app.menu_csr] >= 245)
					{
						equipKind = 2;
					}
					else if (app.shop_item_list[app.menu_csr] >= 175)
					{
						equipKind = 1;
					}
					this.soubi_para_draw(app, this.get_party_main_chr(app, i), app.shop_item_list[app.menu_csr], statusX + i * 192, 368, equipKind);
				}
			}
			result |= 4096;
		}
		if ((flg & SYS_KEY_BUTTON_OFF) != 0)
		{
			// Bust slots are drawn from 2 down to 0, so slot 0 ends up on top.
			for (int i = 2; i >= 0; i--)
			{
				int alpha = 100;
				if (app.bupNum[i] != 0)
				{
					int bupX = app.bupPosX[i];
					int bupY = app.bupPosY[i];
					if (app.bupImg[i] >= 11)
					{
						this._drawImageNum(app, 4, bupX, bupY);
					}
					else
					{
						// Slot 2 is shifted right and slot 1 left by screen_ofx. Slot 1 is also
						// mirrored through sprite_hanten_flg, which is cleared after every bust so
						// that the mirroring only applies to that slot.
						if (i == 2)
						{
							bupX += this.screen_ofx;
						}
						else if (i == 1)
						{
							bupX -= this.screen_ofx;
						}
						if (i == 1)
						{
							shared_data.sprite_hanten_flg = 1;
						}
						// The active slot is drawn at alpha 100 and the other slots at
						// KEY_DIR_ANA_ALL.
						if (app.bup_active_pos == i)
						{
							alpha = 100;
						}
						else
						{
							alpha = KEY_DIR_ANA_ALL;
						}
						this.msg_bup_draw(app, bupX, bupY, app.bupChr[i], app.bupNum[i], app.face_type[i], app.mouth_type[i], app.tere_type[i], app.bupCnt[i], alpha);
						shared_data.sprite_hanten_flg = 0;
					}
				}
			}
		}
		// The message window is drawn when bit 8 survived the earlier layers, or whenever
		// scr_msg_win_put_flg forces it.
		if ((flg & 8) != 0 || app.scr_msg_win_put_flg != 0)
		{
			// The text box variant skips its frame while scr_msg_wait is 2.
			if (app.scr_tbox_msg_flg != 0)
			{
				if (app.scr_msg_wait != 2)
				{
					this.window_draw(app, 80, 160, 800, 242, 8, 5, 100);
				}
			}
			else
			{
				this.msg_window_draw(app, KEY_DIR_ANA_ALL3, 324 + this.screen_ofy, 0);
			}
			result |= 8;
		}
		if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0)
		{
			this.scr_msg_draw(app);
			// Merges app.cptDrw into flg after the script message is drawn, so that capture bits
			// can switch on the name, text-line and title layers that follow.
			flg |= app.cptDrw;
			result |= SYS_KEY_BUTTON_MOVE_END;
		}
		if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0)
		{
			this.scr_name_draw(app);
			result |= SYS_KEY_BUTTON_MOVE_END;
		}
		if ((flg & 32768) != 0)
		{
			for (int i = 0; i < 4; i++)
			{
				this._code_drawString(app, app.any_str[i], 0, 65535, USER_KEY_BUTTON_MAX, 186 + i * app.fontHeight, 0, 65535);
			}
			// The text-line prompt arrow is drawn only when no effect is active or bit 128 of
			// efe_draw_flg is set.
			if (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0)
			{
				this.draw_ptn(app, 281, 624, 324 + this.screen_ofy + KEY_ALL_WORK_IDX + app.sysTim / 4 % 5);
			}
			result |= 32768;
		}
		if ((flg & KEY_DIR_18) != 0)
		{
			if (app.kakin_shop_flg == 0)
			{
				// The menu title is drawn last so it sits above the message layers. It is skipped
				// when bit 1048576 of mnuFlg is set, and for selMnu KEY_DIR_7 while selSys is
				// zero.
				if ((app.mnuFlg & 1048576) == 0 && (app.mnuFlg & KEY_DIR_2) != 0 && (app.selMnu != KEY_DIR_7 || app.selSys != 0))
				{
					this.menu_title_draw(app, 254, 4);
				}
			}
		}
		// The mini map delay counts down once per call and stops at zero.
		if (app.mini_map_wait > 0)
		{
			app.mini_map_wait--;
		}
		// Returns the layer bits together with the bits that drawing calls added to clrDrw, then
		// clears clrDrw so the next call starts empty.
		result |= app.clrDrw;
		app.clrDrw = 0;
		return result;
	}
}
