/*
 * Draws and runs the in-game help and item menus. The help screen has two phases chosen by
 * app.sys_menu_pha: a grid of eight topics, and a scrolled text view of one topic that reads small
 * inline markup codes. The item menu is registered through add_menu with its ctrl, draw and ret
 * handlers. Its control flow goes from a four-group picker (genFlg 0) to an item list (genFlg 1),
 * and from there to item use, weapon discard marking or a discard confirmation held in mnuFlg bit
 * 0x08000000. While marking, app.shop_price_list serves as the per-row discard flags.
 * menu_item_warp_init stores the list position and pushes a warp submenu.
 */
using System;
using System.Text;
using System.Linq;
using UnityEngine;

public partial class gameSystem
{
/// <summary>
/// Phase 0 draws the topic picker and highlights help_sub_idx. Any other phase draws the lines of
/// help[help_sub_idx], scrolled by the pixel offset help_idx_sta and clipped to the text band.
/// </summary>
private void menu_help_draw(GameLib app)
{
	// y starts at KEY_DIR_MAX, the top of the clip band and of the first text row. sta stays 0 and
	// only adds to the row index. col is the palette used by the '@' colour code.
	int x = 300, y = KEY_DIR_MAX, sta = 0;
	var col = new int[] { 0xF3D700, 0x815E2D, 0x9AE200, 0x110BBFF, 0xFF080E, 0x4BECFF, };

	int idx, flg, i, j, k, p, l, up, uv;
	var s = new StringBuilder();


	snd_on_off_chk(app);
	if (app.sys_menu_pha == 0)
	{
		for (i = 0; i < 8; i++)
		{
			// Topics sit in two columns of four rows; for example i=5 goes to column 1 (x =
			// KEY_DIR_ANA_ALL+320) and row 2 (y = 74+136 = 210).
			x = KEY_DIR_ANA_ALL + (i % 2) * 320; /*50*/
			y = 74 + (i / 2) * 68;
			idx = 4;
			flg = 1;
			__setColor(app, 0xffffff);
			setShadowColor(app, 0x000000);
			if (i == app.help_sub_idx)
			{
				// The 0x4000 bit on idx, together with yellow text, marks the window of the
				// selected topic.
				idx |= 0x4000;
				__setColor(app, 0xffff00);
			}
			draw_win_cur_area(app, x, y, 300, KEY_DIR_ANA_ALL3, idx, flg, 100, (14 + i));
			drawString_sub(app, help_head[i], x + 150, y + 14, 9);
		}

		draw_ptn(app, 2, 8 /*8*/, 356 /*356*/);
		__setColor(app, 0xffffff);
		setShadowColor(app, 0x000000);
		for (i = 0; i < 2; i++)
		{
			// Each topic has two description lines in help_head_setumei; topic 3, for example,
			// uses entries 6 and 7.
			drawString_sub(app, help_head_setumei[app.help_sub_idx * 2 + i], 360, 372 + (i * KEY_DIR_14), 9);
		}
	}
	else
	{
		// p is the first text row to draw and l is the pixel remainder taken off every row's y. If
		// KEY_DIR_16 is 30, a scroll of 75 gives p=2 and l=15.
		p = app.help_idx_sta / KEY_DIR_16 /*30*/;
		l = app.help_idx_sta % KEY_DIR_16 /*30*/;
		drag_area_set(0, 0, KEY_DIR_14 /*28*/, 620, 424, 0, 0, 0, 0, 0, 0, 0, 0);
		// The clip is pushed here and popped after the loop, so rows that are only partly scrolled
		// in get cut at the band edges.
		setClipPush();
		setClip(0, y, 720, 364);
		up = KEY_DIR_SC_DN; /*13*/
		// A non-zero remainder means one extra row shows partly at the bottom, so one more row is
		// drawn.
		if (l != 0)
		{
			up++;
		}

		uv = x;

		setFont(0, KEY_DIR_6 /*20*/);
		set_font_kind(1);
		for (i = 0; i < up; i++)
		{
			if (i >= help[app.help_sub_idx].Length)
			{
				break;
			}

			j = 0;

			x = uv;

			if (help[app.help_sub_idx][i + sta + p].Length > 0)
			{
				__setColor(app, 0xffffff);
				// Each '#NNN' names a three-digit row of help_ptn_tbl to draw as [pattern, x, y
				// offset], and a negative pattern is skipped. Codes can chain: "#012#003text"
				// draws 12 and 3 and leaves j at 8.
				while (help[app.help_sub_idx][i + sta + p][j] == '#')
				{
					k = int.Parse(help[app.help_sub_idx][i + sta + p].Substring(j + 1, 3));
					if (help_ptn_tbl[k][0] >= 0)
					{
						draw_ptn(app, help_ptn_tbl[k][0], help_ptn_tbl[k][1], y + help_ptn_tbl[k][2] - l);
					}

					j += 4;
				}

				// '$n$' moves the line right by n pixels. The scan for the closing '$' stops at
				// the string end. For example "$40$abc" adds 40 to x and leaves j at 4, on 'a'.
				if (help[app.help_sub_idx][i + sta + p][j] == '$')
				{
					idx = 1;
					while (help[app.help_sub_idx][i + sta + p][j + idx] != '$')
					{
						idx++;

						if (j + idx >= help[app.help_sub_idx][i + sta + p].Length)
						{
							break;
						}
					}

					k = int.Parse(help[app.help_sub_idx][i + sta + p].Substring(j + 1, idx - 1));

					x += k;
					j += idx + 1;
				}

				// '@d' takes one digit and sets the colour from col, so d has to be 0 to 5. j then
				// skips both characters.
				if (help[app.help_sub_idx][i + sta + p][j] == '@')
				{
					k = int.Parse(help[app.help_sub_idx][i + sta + p].Substring(j + 1, 1));
					__setColor(app, col[k]);
					j += 2;
				}

				// '*' draws the rest of the line centred on x 359, after the get_pname_chg
				// substitution.
				if (help[app.help_sub_idx][i + sta + p][j] == '*')
				{
					drawStringCenter(get_pname_chg(app, help[app.help_sub_idx][i + sta + p].Substring(j + 1)), 359, y - l);
				}
				else if (help[app.help_sub_idx][i + sta + p][j] == '&')
				{
					// '&' begins text with inline '%Cd' colour switches. Characters collect in s
					// until such a code is met.
					int idx2 = j + 1;
					s.Length = 0;
					while (idx2 < help[app.help_sub_idx][i + sta + p].Length)
					{
						if (help[app.help_sub_idx][i + sta + p][idx2] == '%' && help[app.help_sub_idx][i + sta + p][idx2 + 1] == 'C')
						{
							// For "&ab%C2cd", "ab" is drawn at x, x moves on by its width, and the
							// colour becomes col_tbl[2].
							_drawString(get_pname_chg(app, s.ToString()), x, y - l);
							x += get_str_width(s.ToString());
							s.Length = 0;


							k = int.Parse(help[app.help_sub_idx][i + sta + p].Substring(idx2 + 2, 1));
							__setColor(app, col_tbl[k]);
							// Adding 2 here plus the increment below skips '%', 'C' and the digit.
							idx2 += 2;
						}
						else
						{
							s.Append(help[app.help_sub_idx][i + sta + p][idx2]);
						}
						idx2++;
					}
				}
				else
				{
					// With no '*' or '&' code, the rest of the line from j is drawn at the x that
					// '$' may have shifted.
					_drawString(get_pname_chg(app, help[app.help_sub_idx][i + sta + p].Substring(j)), x, y - l);
				}
			}

			y += KEY_DIR_14; /*28*/
		}

		// The font and clip go back to their menu defaults, and the pop balances setClipPush
		// above.
		setFont(0, KEY_DIR_10);
		set_font_kind(0);
		setClipPop();
		// The scroll bar gets total content height (line count times KEY_DIR_16) and the current
		// offset help_idx_sta.
		draw_item_bar_analog(app, 690, 62, 338, help[app.help_sub_idx].Length * KEY_DIR_16 /*30*/, 390, app.help_idx_sta);
	}
}

/// <summary>
/// From the topic grid this leaves help for the main menu: it restores the selMnu cursor, sets the
/// title to "Menu" and calls kill_menu. From a topic it frees image slot KEY_DIR_26 and goes back
/// to the grid.
/// </summary>
private void menu_help_ret(GameLib app)
{
	if (app.sys_menu_pha == 0)
	{
		sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
		app.sub_cock_draw_cancel_flg = 0;
		app.genCnt = 0;
		app.menu_title = "メニュー";
		kill_menu();
	}
	else
	{
		image_delete(app, KEY_DIR_26 /*40*/);
		app.menu_title = "ヘルプ";
		app.sys_menu_pha = 0;
	}
}

/// <summary>
/// The list for group 0 is built first so that selSys can start at 1 when items exist. All state is
/// reset before add_menu installs the handlers, so the first ctrl and draw calls see a clean menu.
/// </summary>
private void menu_item_init(GameLib app)
{
	app.sftKeyChg = 3;
	app.sftKeyChg2 = 0;
	app.have_item_list_max = 0;
	app.show_item_sel = 0;
	app.selGrp = 0;
	app.selSys = 0;
	app.selItm = 0;
	app.itemIdx = 0;
	app.itemIdxSta = 0;
	// player_max is later passed to sel_ctrl_init when a target party member is picked.
	app.player_max = (sbyte)player_num_get(app);
	item_list_make(app, 0);

	if (app.have_item_list_max > 0)
	{
		app.selSys = 1;
	}
	sel_ctrl_sub_init(app, 2, app.selGrp, 4, 2, 1);
	GSYS.res_unload_req_flg = 1;

	app.genCnt = 0;
	app.menu_title = "アイテム";
	menu_flick_init(app);
	page_window_touch_init(app);
	app.item_dust_flg = 0;
	app.genFlg = 0;
	app.selOdr = 0;

	add_menu(new Delegate(this.menu_item_ctrl), new Delegate(this.menu_item_draw), new Delegate(this.menu_item_ret));
}

/// <summary>
/// Called each frame. genFlg 0 picks an item group. Otherwise it handles the discard dialog when
/// mnuFlg bit 0x08000000 is set, or list input, item use, discard marking and flick paging.
/// </summary>
private void menu_item_ctrl(GameLib app)
{
	int idx;
	int j;
	int up;
	string msg;
	int not_flick_flg = 0;
	int not_csr_move_flg = 0;
	// Six rows per page, the same as scr_max in menu_item_draw.
	int flick_scr_page = 6;

	if (app.genFlg == 0)
	{
		// Key indices are only read while no bits of 1225 are held in joyCnt. Pressing a group key
		// selects that group, and because not_csr_move_flg is set, it also acts as confirm below.
		if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 245760) != 0)
		{
			idx = get_sc_key_idx(app.joyTrg & 245760);

			if (app.selGrp != idx)
			{
				app.selGrp = idx;
				sel_ctrl_sub_init(app, 2, app.selGrp, 4, 2, 1);
				not_csr_move_flg = 1;
			}
			else
			{
				not_csr_move_flg = 1;
			}
		}

		if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || not_csr_move_flg != 0)
		{
			snd_req_sub(app, 14, 1);
			// Entering the list resets its cursor, rebuilds it for item_grp_tbl[selGrp] and clears
			// every discard mark.
			app.genFlg = 1;
			app.itemIdx = 0;
			app.itemIdxSta = 0;
			item_list_make(app, item_grp_tbl[app.selGrp]);
			Array.Clear(app.shop_price_list, 0, app.shop_price_list.Length);	// 捨てる印 (お店の値段と共用)
		}
		else
		{
			app.selGrp = sel_ctrl(app);
		}
	}
	else
	{
		if (app.selGrp == 1)
		{
			flick_scr_page = 6;
		}

		// 134217728 is 0x08000000, the confirmation bit set at 366 and cleared at 330 and 345.
		if ((app.mnuFlg & 134217728) != 0)
		{

			// genCnt 0 is the yes/no question; a non-zero value is the result message.
			if (app.genCnt == 0)
			{
				if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 49152) != 0)
				{
					// A key index from mask 49152 picks an answer. A new answer plays the cursor
					// sound when touch_mode is 0, and otherwise confirms right away, as picking
					// the current answer does.
					idx = get_sc_key_idx(app.joyTrg & 49152);

					if (app.selAsk != idx)
					{
						app.selAsk = idx;
						/*デバイスはタッチか*/
						if (touch_mode == 0)
						{
							snd_req_sub(app, KEY_DIR_SC_DN /*13*/, 1);
						}
						else
						{
							not_csr_move_flg = 1;
						}
					}
					else
					{
						not_csr_move_flg = 1;
					}
				}
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || not_csr_move_flg != 0)
				{
					snd_req_sub(app, 14, 1);

					if (app.selAsk == 1)
					{
						// The dialog now switches to the result message. Each marked row is passed
						// to del_have_wep_item_list with flag 0 first, and only then the final
						// call with -1 and 1 is made.
						app.genCnt++;
						// 捨てるアイテム一覧作成
						for (idx = 0; idx < app.have_item_list_max; idx++)
						{
							if (app.shop_price_list[idx] != 0)
							{
								del_have_wep_item_list(app, idx, 0);
							}
						}
						del_have_wep_item_list(app, -1, 1);

						// The marks are cleared up to the list length after deletion, so none
						// carry over onto rows that moved up.
						for (idx = 0; idx < app.have_item_list_max; idx++)
						{
							app.shop_price_list[idx] = 0;
						}

						// Keeps the first visible row inside the shorter list. For example, with
						// 12 items and start 12, 12/6*6 = 12 equals the count, so start becomes 6
						// and the cursor moves back one; with 10 items and start 12, start becomes
						// 6.
						if (app.have_item_list_max <= 6)
						{
							app.itemIdxSta = 0;
						}
						else
						{
							if (app.itemIdxSta + 6 > app.have_item_list_max)
							{
								app.itemIdxSta = app.have_item_list_max / 6 * 6;
								if (app.itemIdxSta == app.have_item_list_max)
								{
									app.itemIdxSta -= 6;
									app.itemIdx--;
								}
							}
						}

						// The cursor is pulled onto the last item; if the list is now empty it is
						// left unchanged.
						while (app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max)
						{
							app.itemIdx--;
						}
					}
					else
					{
						// Answering no closes the dialog and deletes nothing.
						app.mnuFlg &= ~0x08000000;
						app.use_item_num = -1;
					}
				}
				else if ((app.joyTrg & 192) != 0)
				{
					snd_req_sub(app, KEY_DIR_SC_DN /*13*/, 1);
					// Mask 192 flips the answer between 0 and 1.
					app.selAsk = (app.selAsk + 1) & 1;
				}
			}
			else
			{
				// Keys in mask 17408 close the result. If nothing is left, focus returns to the
				// group selector.
				if ((app.joyTrg & 17408) != 0)
				{
					snd_req_sub(app, 14, 1);
					app.mnuFlg &= ~0x08000000;
					app.use_item_num = -1;
					app.genCnt = 0;
					if (app.have_item_list_max <= 0)
					{
						app.selSys = 0;
						sel_ctrl_init(app, 1, app.selGrp, 5);
					}
				}
			}
		}
		else
		{
			// List input runs only while neither bit 0x10000000 nor bit 128 of mnuFlg is set
			// (268435584 is their sum) and item_chg_flg is 0.
			if ((app.mnuFlg & 268435584) == 0 && app.item_chg_flg == 0)
			{
				// ぶき: 印を付けたものがあれば 捨てる のキーで確認へ
				idx = app.selGrp == 1 ? Array.FindIndex(app.shop_price_list, 0, app.have_item_list_max, p => p != 0) : -1;
				// sftKeyChg2 becomes 22 while any weapon is marked, and 0 otherwise.
				app.sftKeyChg2 = idx >= 0 ? 22 : 0;
				// Key bit 512 opens the confirmation. The return skips the rest of list handling
				// this frame.
				if (idx >= 0 && (app.joyTrg & 512) != 0)
				{
					snd_req_sub(app, 14, 1);
					app.mnuFlg |= 0x08000000;
					app.selAsk = 0;
					app.genCnt = 0;
					app.sftKeyChg2 = 0;
					return;
				}
				if ((app.joyCnt & 1225) == 0 && app.menu_pos_add_x == 0 && (app.joyTrg & 133693440) != 0)
				{
					// List keys start at index 5, so index minus 5 is the slot on the page. For
					// example index 7 on the page starting at 6 selects item 8.
					idx = get_sc_key_idx(app.joyTrg & 133693440) - 5 + app.itemIdxSta;
					if (app.itemIdx != idx)
					{
						snd_req_sub(app, (int)KEY_DIR_SC_DN /*13*/, 1);
						app.itemIdx = (int)idx;
					}
					else
					{
						not_csr_move_flg = 1;
					}

					app.selSys = 1;
				}


				if (not_flick_flg == 0)
				{
					// up is the start index of the last page: 14 items give 12, and 12 items give
					// 12 and then 6, since a full last page must not leave an empty one.
					up = app.have_item_list_max / flick_scr_page * flick_scr_page;

					if (up == app.have_item_list_max)
					{
						up -= flick_scr_page;
					}

					// Result 2 jumps to page 0 and result 3 to the last page (up / 6). The other
					// input below runs only when the result is 0.
					idx = menu_flick_chk(app, app.itemIdxSta, up);

					if (idx == 0)
					{
					}
					else if (idx == 2)
					{
						menu_flick_set(app, 0, app.itemIdxSta, flick_scr_page, 1);
					}
					else if (idx == 3)
					{
						menu_flick_set(app, up / flick_scr_page, app.itemIdxSta, flick_scr_page, 1);
					}

					if (idx == 0)
					{
						// && binds tighter than ||, so this is (item_dust_flg != 2 and select
						// pressed) or a direct key hit at 374.
						if (app.item_dust_flg != 2 && (app.joyTrg & _KEY_DIR_SELECT) != 0 || not_csr_move_flg == 1)
						{
							if (app.item_dust_flg >= 2)
							{
								app.item_dust_flg = 1;
							}

							if (app.have_item_list_max > 0)
							{
								if (app.selGrp == 0)
								{
									app.joy_wait = 3;
									if (app.battle_flg)
									{
										// In battle, column 2 of item_dat_tbl equal to KEY_DIR_13
										// lets the item be used only when living_chr_get plus
										// jyogai_chk differs from btl_ply_max. Any other value
										// passes.
										if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] != KEY_DIR_13/*0x1b*/ ||
											(item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_25/*0x27*/ || living_chr_get(app, 0) + jyogai_chk(app, 0) != app.btl_ply_max))
										{
											if (exp_up_item_use_chk(app,app.have_item_list[app.itemIdx]) != 0)
											{
												// The current battle phase is saved and pushed onto
												// ret_btl_pha after switching to phase 6, or 7 for
												// KEY_DIR_15. The list cursor is kept in the Keep
												// fields.
												j = app.btl_pha;
												app.btl_pha = 6;
												app.btl_com_dat = 3;
												app.tag_set_flg = false;
												app.not_flip_cnt = 1;
												app.itemIdxKeep = app.itemIdx;
												app.itemIdxStaKeep = app.itemIdxSta;
												if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_15/*0x1d*/)
												{
													app.area_check = 0;
													app.btl_pha = 7;
													app.skillIdxSta = item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];
													fast_tag_set_sub(app,1, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
												}
												else
												{
													fast_tag_set_sub(app,0, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
													btl_alpha_pos_reset(app);
												}
												snd_req_sub(app,14, 1);
												app.ret_btl_pha[app.ret_btl_pha_idx++] = j;
											}
										}
									}
									else
									{
										// The owned-flag index is 660+id for ids below 295 and
										// 600+(id-295) from 295 up; id 300, for example, checks
										// scr_flg[605]. menu_item_draw uses the same mapping.
										idx = 660;
										j = (int)app.have_item_list[app.itemIdx];
										if (app.have_item_list[app.itemIdx] >= 295)
										{
											idx = 600;
											j -= 295;
										}
										if (app.scr_flg[idx + j] != 0 &&
											(item_dat_tbl[app.have_item_list[app.itemIdx]][0] & KEY_DIR_2 /*0x10*/) != 0)
										{
											// An item whose column-2 value is KEY_DIR_29 does
											// nothing here while scr_hensu[299] is above 0.
											if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] != KEY_DIR_29 /*0x2b*/ || app.scr_hensu[299] <= 0)
											{
												snd_req_sub(app,14, 1);
												app.sftKeyChg2 = 0;
												app.max_use_flg = 0;
												app.use_item_num = app.have_item_list[app.itemIdx];
												app.use_item_wait_cnt = 0;
												app.last_cur_col = app.cur_col;
												app.max_use_mode = 0;
												// These column-2 values use item_use_mode 2 with a
												// party list. KEY_DIR_26 is refused when
												// map_escape_tbl[scr_hensu[260]][0] is negative or
												// scr_hensu[264] is set, and KEY_DIR_24 is refused
												// when scr_flg[183] is set.
												if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_24 /*0x26*/ ||
													item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_26 /*0x28*/ || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_27 /*0x29*/ ||
													(item_dat_tbl[app.have_item_list[app.itemIdx]][2] >= 6 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= 8 ||
													(item_dat_tbl[app.have_item_list[app.itemIdx]][2] >= KEY_DIR_4/*0x12*/ && item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= KEY_DIR_5 /*0x13*/ ||
													(item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 62 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_25/*0x27*/ || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 73))))
												{
													if ((item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_26 /*0x28*/
														&& (map_escape_tbl[app.scr_hensu[260]][0] < 0 || app.scr_hensu[264] != 0)) ||
													    (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_24/*0x26*/ && app.scr_flg[183] != 0))
													{
														app.sftKeyChg = 0;
														app.dialogFlg = 2;
														dialog(app, "使用できませんでした｡");
													}
													else
													{
														app.item_use_mode = 2;
														app.selUse = 1;
														sel_ctrl_init(app, 0, app.selUse, 2);
														app.mnuFlg |= 128;
														if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= KEY_DIR_5 /*0x13*/)
														{
															app.max_use_flg = 1;
														}
														app.mnuMax = (short)party_list_set(app,app.shop_item_list, 0, 0);
														app.menu_idx_start = 0;
														app.selItm = 0;
													}
												}
												else if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_29 /*0x2b*/)
												{
													if (app.scr_hensu[/*256*/SYS_KEY_BUTTON_ON] == 0 && app.scr_hensu[299] <= 0)
													{
														// Bit 1048576 (0x100000) makes menu_item_draw show
														// the world map while the warp submenu runs.
														app.mnuFlg |= 1048576;
														menu_item_warp_init(app, new Delegate(this.menu_item_draw));
														app.item_use_mode = 1;
													}
													else
													{
														app.sftKeyChg = 0;
														app.dialogFlg = 2;
														if (app.scr_hensu[299] > 0)
														{
															msg = "フィールドでのみ使用できます。";
														}
														else
														{
															msg = "今は使用できません。";
														}
														dialog(app, msg);
													}
												}
												else
												{
													// All other usable items pick one party member.
													// Values 58 and 59 set mnuFlg bit 0x10000000 instead
													// of 128, and value 57 passes 8 to party_list_set.
													app.item_use_mode = 1;
													app.selUse = 0;
													sel_ctrl_init(app, 1, app.selUse, app.player_max);
													if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 58 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 59)
													{
														app.mnuFlg |= 268435456;
													}
													else
													{
														app.mnuFlg |= 128;
													}
													if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= KEY_DIR_5 /*0x13*/
														|| (item_dat_tbl[app.have_item_list[app.itemIdx]][2] >= KEY_DIR_17/*0x1f*/ && item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= KEY_DIR_22 /*0x24*/
														|| (item_dat_tbl[app.have_item_list[app.itemIdx]][2] >= 66 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= 69
														|| (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_23/*0x25*/ || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 71))))
													{
														app.max_use_flg = 1;
													}
													if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 57/*0x39*/)
													{
														app.mnuMax = (short)party_list_set(app,app.shop_item_list, 0, 8);
													}
													else
													{
														app.mnuMax = (short)party_list_set(app,app.shop_item_list, 0, 0);
													}
													app.menu_idx_start = 0;
													app.menu_title_cancel = 1;
													app.item_dust_flg = 0;
													app.selItm = 0;
												}
											}
										}
									}

								}
								else if (app.selGrp == 1)
								{
									snd_req_sub(app, 14, 1);
									// In the weapon group a row whose column 0 has any
									// USER_KEY_BUTTON_MAX bit shows a refusal dialog. Otherwise
									// its mark toggles, for example 1 becomes (1+1)&1 = 0.
									if ((item_dat_tbl[app.have_item_list[app.itemIdx]][0] & USER_KEY_BUTTON_MAX) != 0)
									{
										app.sftKeyChg = 0;
										app.dialogFlg = 2;
										dialog(app, "このアイテムは捨てられません｡");
									}
									else
									{
										app.shop_price_list[app.itemIdx] = (byte)((app.shop_price_list[app.itemIdx]+1) & 1);
									}
								}
							}
						}
						else
						{
							idx = app.itemIdx;

							if (app.item_dust_flg != 2)
							{
								// item_csr_mode is 3 only during the cursor move over the
								// two-column list, then set to 2.
								app.item_csr_mode = 3;

								item_csr_ctrl3(app, flick_scr_page / 2, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
								app.item_csr_mode = 2;
							}
						}
					}

					// When a flick changes the page, a pending jump target is used once and reset
					// to -1. Otherwise the cursor moves by the same amount as the page start, so a
					// cursor at 2 with the start going from 0 to 6 lands on 8.
					idx = app.itemIdxSta;
					up = menu_flick_ctrl(app, ref app.itemIdxSta, flick_scr_page);

					if (up != 0)
					{

						if (app.menu_flick_jump_idx >= 0)
						{
							app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
							if (app.menu_flick_jump_csr >= 0)
							{
								app.itemIdx = app.menu_flick_jump_csr;
							}
							app.menu_flick_jump_idx = -1;
							app.menu_flick_jump_csr = -1;
						}
						else
						{
							app.itemIdx += (app.itemIdxSta - idx);/*カーソル位置調整*/
						}
						// The cursor is then clamped to the last item.
						if (app.itemIdx >= app.have_item_list_max)
						{
							app.itemIdx = app.have_item_list_max - 1;
						}
					}
				}
			}
		}
	}
}

/// <summary>
/// Draws one of three screens: the world map while a warp is being picked, the four group windows,
/// or the item list. The list screen adds the description, stat bonus, page counter, arrows,
/// discard marks and dialogs.
/// </summary>
private void menu_item_draw(GameLib app)
{
	int idx;
	int flg;
	int mode;
	int i;
	int scr_max = 6;
	int x, y, w, h;
	int item_csr = 0;
	int[] key_tbl = { KEY_DIR_7, KEY_DIR_8, KEY_DIR_9, KEY_DIR_10, };

	if ((app.mnuFlg & 1048576) != 0)
	{
		world_map_show(app);

		/* エフェクト */
		if (app.efe_draw_flg != 0)
		{
			efe_draw(app);
		}
	}
	else if (app.genFlg == 0)
	{
		draw_ptn(app, 2, 8, 284);
		draw_ptn(app, 3, 216, 296);
		draw_ptn(app, 2, 8, 356);
		__setColor(app, 0xffffff);
		drawString_sub(app, "アイテム", KEY_ALL_WORK_IDX /*0x78*/, 314, 9);
		drawString_sub(app, "確認したい項目を選択してください", /*315+153*/468, 314, 9);
		for (i = 0; i < 4; i++)
		{
			idx = 4;
			flg = 100;
			__setColor(app, 0xffffff);
			// The highlight and the icade_col_par_get alpha apply only when sys_save[KEY_DIR_17]
			// is non-zero.
			if (i == app.selGrp && app.sys_save[/*31*/KEY_DIR_17] != 0)
			{
				idx |= 0x4000;
				__setColor(app, 0xffff00);
				flg = icade_col_par_get();
			}

			// The groups form a 2x2 grid; i=3 sits at x KEY_DIR_30+328, y 172.
			window_draw(app, /*44*/KEY_DIR_30 + (i % 2) * 328, 92 + (i / 2) * 80, 300, USER_KEY_BUTTON_MAX,
			idx, 1, flg);

			drawString_sub(app, item_grp_str_tbl[i], /*44*/KEY_DIR_30 + (i % 2) * 328 + 62 + 100, 92 + (i / 2) * 80 + KEY_DIR_6/*20*/, 9);

			draw_ptn_sub2(app, key_tbl[i], /*44*/KEY_DIR_30 + (i % 2) * 328 + KEY_DIR_SC_UP + KEY_DIR_14, 92 + (i / 2) * 80 + KEY_DIR_SC_UP/*12*/,
				100, 100, 0, 100, flg, 0, 0, 0, 0, 0, 0);
			// Key 14+i is registered over the same rectangle as its window.
			sys_key_req(14 + i, /*44*/KEY_DIR_30 + (i % 2) * 328, 92 + (i / 2) * 80, 300, USER_KEY_BUTTON_MAX, 1, 2);
		}
	}
	else
	{
		x = 62;
		y = 290;
		h = USER_KEY_BUTTON_MAX;
		w = 308;
		mode = 68;

		if (app.battle_flg)
		{
			draw_ptn_sub2(app, 0, 0, KEY_DIR_14, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);


			window_draw(app, 186 /*x*/, 4 /*y*/, 348 /*w*/, KEY_DIR_SHARP /*h*/, 4, 0/*透過ウィンドウ*/, 100/*不透明*/);


			setFont(0, KEY_DIR_10);
			set_font_kind(0);
			__setColor(app, 0xffffff);
			drawString_sub(app, "アイテム", 360, 14, 1);
		}

 		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		// While a party member is being picked in item_use_mode 1, the list itself is not drawn.
		if ((app.mnuFlg & (0x10000000 | 128)) != 0
			&& app.item_use_mode == 1)
		{
			return;
		}

		// idx is the item whose description is shown, or -1 for none. Outside the dialog a
		// non-weapon item must have its owned flag, and a weapon group item must have an id from
		// 115 to 174. While bit 128 is set, the item being used is shown instead.
		idx = -1;
		if ((app.mnuFlg & 134217728) == 0)
		{
			if (app.have_item_list_max > 0)
			{
				if (app.selGrp != 1 && (app.have_item_list[app.itemIdx] < 295 && app.scr_flg[660 + app.have_item_list[app.itemIdx]] != 0 ||
					app.have_item_list[app.itemIdx] >= 295 && app.scr_flg[600 + app.have_item_list[app.itemIdx] - 295] != 0) ||
					app.selGrp == 1 && app.have_item_list[app.itemIdx] >= 115 && app.have_item_list[app.itemIdx] < 175)
				{
					if ((app.mnuFlg & 128) == 0)
					{
						idx = (int)app.have_item_list[app.itemIdx];
					}
					else
					{
						idx = (int)app.use_item_num;
					}
				}
			}
			else if (app.use_item_num > 0)
			{
				idx = (int)app.use_item_num;
			}
		}
		else
		{
			if (app.have_item_list_max > 0)
			{
				idx = (int)app.have_item_list[app.itemIdx];
			}
		}
		if(!app.battle_flg)
		{
			draw_ptn(app, 2, 8, 284);
			draw_ptn(app, 2, 8, 356);
		}

		// Descriptions are only drawn for ids below 331, and only while menu_pos_spd_x is 0.
		if (idx >= 0 && idx < 331 && app.menu_pos_spd_x == 0)
		{
			__setColor(app, 0xffffff);
			setShadowColor(app, 0x000000);
			for (i = 0; i < 2; i++)
			{
				if (!app.battle_flg) { 
					// Two description lines per item, at 2*idx and 2*idx+1. In battle they sit 17
					// pixels higher.
					drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[((idx << 1) + i)]), /*360*/360, 300 + i * KEY_DIR_14, 9); }
				else {
					drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[((idx << 1) + i)]), /*360*/360, 283 + i * KEY_DIR_14, 9); }
			}

			// If column 0 has either of its two low bits set, ids 115 to 174 show attack from
			// wep_str_tbl[id-115], and ids 175 to 244 show defence from amr_def_tbl[id-175]; id
			// 180, for example, uses amr_def_tbl[5].
			if ((item_dat_tbl[idx][0] & 3) != 0)
			{
				if (idx < 175)
				{
					drawString_sub(app, "こうげき＋" + get_str_large_num(app, wep_str_tbl[idx - 115], 1), 576, 328, 9);
				}
				else if (idx < 245)
				{
					drawString_sub(app, "ぼうぎょ＋" + get_str_large_num(app, amr_def_tbl[idx - 175], 1), 576, 328, 9);
				}
			}
		}
		item_csr = 0;
		// Cursor style 2 applies in use, warp, or confirmation when sys_save[31] is 0. Style 1
		// applies when the list lacks focus or item_dust_flg is 2.
		if ((app.mnuFlg & 128) != 0 || (app.mnuFlg & 1048576) != 0 ||
			(app.mnuFlg & 134217728) != 0 && app.sys_save[31] == 0)
		{
			item_csr = 2;
		}
		else if (app.selSys == 0 || app.item_dust_flg == 2)
		{
			item_csr = 1;
		}

		if (app.battle_flg) {
			item_list_draw2(app, x + 2, KEY_DIR_MAX, y, h/*USER_KEY_BUTTON_MAX*/, w, mode,
				app.have_item_list, item_nam_tbl, app.itemIdxSta, scr_max,
				app.have_item_list_max, 2, app.itemIdx, item_csr, (int)0, (int)0, KEY_DIR_5); }
		else
		{
			item_list_draw2(app, x, KEY_DIR_MAX, y, h/*USER_KEY_BUTTON_MAX*/, w, mode,
				app.have_item_list, item_nam_tbl, app.itemIdxSta, scr_max,
				app.have_item_list_max, 2, app.itemIdx, item_csr, (int)0, (int)0, KEY_DIR_5);
		}
		// Page arrows show only when there is more than one page and no overlay or item change is
		// active. They bob by sysTim/4%4, which is 0 to 3 pixels.
		if (app.have_item_list_max > scr_max && (app.mnuFlg & (0x10000000 | 0x08000000 | 128)) == 0 &&
			app.item_chg_flg == 0 && app.item_dust_flg != 2)
		{
			if (app.battle_flg)
			{
				draw_ptn_sub2(app, 0x3c, KEY_DIR_14 - app.sysTim / 4 % 4, 144, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				sys_key_req(12, 5, 128, KEY_DIR_ANA_ALL, 60, 1, 2);

				draw_ptn_sub2(app, 0x3d, 670 + app.sysTim / 4 % 4, 144, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				sys_key_req(13, 665, 128, KEY_DIR_ANA_ALL, 60, 1, 2);
			}
			else
			{
				draw_ptn_sub2(app, 0x3c, KEY_DIR_14 - app.sysTim / 4 % 4, 144, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				sys_key_req(12, 5, 128, KEY_DIR_ANA_ALL, 60, 1, 2);

				draw_ptn_sub2(app, 0x3d, 670 + app.sysTim / 4 % 4, 144, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				sys_key_req(13, 665, 128, KEY_DIR_ANA_ALL, 60, 1, 2);
			}
		}


		if (app.have_item_list_max > 0)
		{
			if (app.battle_flg)
			{
				// Start 6 shows page 2; 13 items give (13+5)/6 = 3 pages.
				draw_kazu(app, app.itemIdxSta / scr_max + 1, 1, 638, 260);
				draw_ptn(app, 105, 652, 260);
				draw_kazu(app, (app.have_item_list_max + scr_max - 1) / scr_max, 1, 680, 260);
			}
			else
			{
				draw_kazu(app, app.itemIdxSta / scr_max + 1, 1, 638, 260);
				draw_ptn(app, 105, 655, 262);
				draw_kazu(app, (app.have_item_list_max + scr_max - 1) / scr_max, 1, 680, 260);
			}
		}
		// ぶきの 捨てる 印、確認と結果
		for (i = app.itemIdxSta; app.selGrp == 1 && i < app.itemIdxSta + scr_max && i < app.have_item_list_max; i++)
		{
			if (app.shop_price_list[i] != 0)
			{
				__setColor(app, 0xff7676);
				drawString_sub(app, "捨", x + 220 + (i - app.itemIdxSta) % 2 * w, KEY_DIR_MAX + KEY_DIR_6 + (i - app.itemIdxSta) / 2 * mode, 8);
			}
		}
		if ((app.mnuFlg & 0x08000000) != 0)
		{
			if (app.genCnt == 0)
			{
				sel_window_draw(app, 14, 70, new string[] { "印を付けたぶきを捨てますか？", "" }, ask_str, 2, app.selAsk, 14, 0);
			}
			else
			{
				sel_window_draw(app, 14, 70, new string[] { "ぶきを捨てました。", "" }, new string[] { "ＯＫ" }, 1, 0, 14, 0);
			}
		}
	}
}

/// <summary>
/// Backs out one level at a time: the confirmation is cancelled, the list returns to the group
/// picker, and the group picker restores the main menu cursor and calls kill_menu.
/// </summary>
private void menu_item_ret(GameLib app)
{
	if ((app.mnuFlg & 134217728) == 0)
	{
		if (app.genFlg == 0)
		{
			app.selSys = 0;
			sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
			app.sftKeyChg2 = 0;
			app.item_dust_flg = 0;
			app.menu_title = "MENU";
			GSYS.res_unload_req_flg = 1;
			kill_menu();
		}
		else
		{
			app.genFlg = 0;
			sel_ctrl_sub_init(app, 2, app.selGrp, 4, 2, 1);
		}
	}
	else
	{
		app.mnuFlg &= ~0x08000000;
		app.use_item_num = -1;
	}
}

private void menu_item_warp_init(GameLib app, Delegate func_draw)
{
	world_map_show_init(app);

	// genFlg is saved in selOptSta before it is cleared for the warp submenu.
	app.selOptSta = app.genFlg;

	app.genCnt = 0;
	app.genFlg = 0;

	app.selOpt = 0;

	app.not_flip_cnt = 1;

	// The title is read while itemIdx still points at the chosen item, so this must come before
	// the reset below.
	app.menu_title = item_nam_tbl[(int)app.have_item_list[app.itemIdx]];

	app.sub_cock_draw_cancel_flg = 1;

	app.menu_idx_start = 0;

	// The list cursor and page start are kept in selEqu and selSubMnu before being zeroed for the
	// warp list.
	app.selEqu = app.itemIdx;
	app.selSubMnu = app.itemIdxSta;
	app.itemIdx = 0;
	app.itemIdxSta = 0;

	app.mnuMax = 0;

	warp_list_init(app);

	// The warp handlers are paired with the caller's draw delegate.
	add_menu(new Delegate(this.menu_item_warp_ctrl), func_draw, new Delegate(this.menu_item_warp_ret));

}
}
