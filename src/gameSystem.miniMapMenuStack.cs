/*
 * Helpers for one partial class that works on the GameLib state passed in as app and on a few
 * fields of its own. The mini-map code first turns a map cell into a marker position with
 * mini_map_obj_pos_set, and mini_map_pos_draw then draws the blinking player square and that
 * marker. The floor label is built in three steps: map_floor_num_get fills the app fields,
 * map_floor_num_sp_get may override them, and map_floor_num_draw renders the result. Menus are a
 * stack of control, draw and return delegates in menu_func_tbl with delegate_idx as its depth.
 * Other helpers resolve animated map tiles, select-button icons, character portraits and item-cap
 * checks.
 */
using UnityEngine;
using System;
using Pnt;
using glb_Def;

public partial class gameSystem
{
	/// <summary>
	/// Turns cell (mx, my) on map mapNum into a marker offset inside the mini-map picture and sets
	/// mini_map_obj_act to 1 when the map is listed. Example: map_size_x 40, pngSize 80, mx 10
	/// gives ofsX = 10*U*80/(40*U) = 20, added to the table's baseX.
	/// </summary>
	private void mini_map_obj_pos_set(GameLib app, int mapNum, int mx, int my)
	{
		// The marker is cleared first, so each early return and each unlisted map leaves it
		// hidden.
		app.mini_map_obj_act = 0;
		if (mx == 0 && my == 0)
		{
			return;
		}
		if (app.scr_flg[KEY_DIR_23] == 0)
		{
			return;
		}
		int i = 0;
		// The table ends at a row whose first value is -1. The first row that matches mapNum wins.
		while (mini_map_png_data_tbl[i][0] != -1)
		{
			if (mini_map_png_data_tbl[i][0] == mapNum)
			{
				int pngIdx = mini_map_png_data_tbl[i][1];
				int pngSize = mini_map_png_size_tbl[pngIdx];
				int baseX = mini_map_png_data_tbl[i][2];
				int baseY = mini_map_png_data_tbl[i][3];
				int mapW = app.map_size_x * USER_KEY_BUTTON_MAX;
				int mapH = app.map_size_y * USER_KEY_BUTTON_MAX;
				int ofsX = mx * USER_KEY_BUTTON_MAX * pngSize / mapW;
				int ofsY = my * USER_KEY_BUTTON_MAX * pngSize / mapH;
				app.mini_map_obj_px = (short)(baseX + ofsX);
				app.mini_map_obj_py = (short)(baseY + ofsY);
				app.mini_map_obj_act = 1;
				break;
			}
			else
			{
				i++;
			}
		}
	}

	/// <summary>
	/// Draws the player's position on the mini-map at window origin (wx, wy). gchr_x and gchr_y are
	/// used here in the same units as map_size*USER_KEY_BUTTON_MAX, so they are scaled by
	/// mini_map_png_siz over the full map width.
	/// </summary>
	private void mini_map_pos_draw(GameLib app, int wx, int wy)
	{
		// fill_tex_no is set to -1 for the solid fill and restored afterwards, so later fills keep
		// their texture.
		int saveTexNo = shared_data.fill_tex_no;
		int mapW = app.map_size_x * USER_KEY_BUTTON_MAX;
		int mapH = app.map_size_y * USER_KEY_BUTTON_MAX;
		int ofsX = app.gchr_x[app.v2_scr_chr] * app.mini_map_png_siz / mapW;
		int ofsY = app.gchr_y[app.v2_scr_chr] * app.mini_map_png_siz / mapH;
		int px = wx + ofsX + app.mini_map_png_px;
		int py = wy + ofsY + app.mini_map_png_py;
		// The colour alternates every 4 ticks of sysTim, which makes the square blink.
		if ((app.sysTim >> 2 & 1) != 0)
		{
			shared_data.fill_tex_no = -1;
			__setColor(app, 16718311u);
		}
		else
		{
			__setColor(app, 0u);
			shared_data.fill_tex_no = -1;
		}
		// The square is one map cell wide at mini-map scale, with a minimum of 8 pixels that stays
		// centred. Example: size 4 gives adjust 2, so the square moves up-left by 2 and grows to
		// 8.
		int size = USER_KEY_BUTTON_MAX * app.mini_map_png_siz / mapW;
		if (size < 8)
		{
			int adjust = (8 - size) / 2;
			px -= adjust;
			py -= adjust;
			size = 8;
		}
		_fillRect(px, py, size, size);
		__setColor(app, 0u);
		shared_data.fill_tex_no = saveTexNo;
		// The marker uses the stored offset from mini_map_obj_pos_set and the same size as the
		// player square.
		if (app.mini_map_obj_act != 0)
		{
			px = wx + app.mini_map_obj_px;
			py = wy + app.mini_map_obj_py;
			mini_map_obj_pos_draw(app, px, py, size);
		}
	}

	/// <summary>
	/// Draws three nested squares, each inset by step on every side, with colours from one row of
	/// colorTbl. Example: ww 12 gives step 2 and squares of 12, 8 and 4.
	/// </summary>
	private void mini_map_obj_pos_draw(GameLib app, int wx, int wy, int ww)
	{
		int[][] colorTbl = new int[4][]
		{
			new int[3] { 16711680, 16777215, 16744833 },
			new int[3] { 16744833, 16744833, 16777215 },
			new int[3] { 16777215, 16711680, 16744833 },
			new int[3] { 16744833, 16744833, 16711680 }
		};
		// The row advances every 4 ticks, so one full colour cycle takes 16 ticks.
		int colorIdx = (app.sysTim >> 2) % 4;
		int step = ww / 3 / 2;
		// For very small squares step would be 0. Forcing 1 keeps the insets visible, and ww is
		// clamped to at least 1.
		if (step <= 0)
		{
			step = 1;
		}
		__setColor(app, (uint)colorTbl[colorIdx][0]);
		_fillRect(wx, wy, ww, ww);
		for (int j = 0; j < 2; j++)
		{
			wx += step;
			wy += step;
			ww -= step * 2;
			if (ww <= 0)
			{
				ww = 1;
			}
			__setColor(app, (uint)colorTbl[colorIdx][j + 1]);
			_fillRect(wx, wy, ww, ww);
		}
	}

	/// <summary>
	/// Draws rings of width 2 outward around the rectangle (x, y, w, h), inner ring first. Each
	/// ring starts outside the last: w 100 gives outer widths 104 and then 108. The -1 row ends the
	/// loop.
	/// </summary>
	private void mini_map_waku_draw(GameLib app, int x, int y, int w, int h)
	{
		int[][] frameTbl = new int[3][]
		{
			new int[2] { 2, 8421504 },
			new int[2] { 2, 16777215 },
			new int[1] { -1 }
		};
		for (int i = 0; frameTbl[i][0] != -1; i++)
		{
			int width = frameTbl[i][0];
			x -= width;
			y -= width;
			w += width * 2;
			h += width * 2;
			__setColor(app, (uint)frameTbl[i][1]);
			// Top, left, bottom and right strips; the corners overlap.
			_fillRect(x, y, w, width);
			_fillRect(x, y, width, h);
			_fillRect(x, y + h - width, w, width);
			_fillRect(x + w - width, y, width, h);
		}
	}

	private void scr_go_pause_init(GameLib app)
	{
		scr_go_pause_req(app, 0);
	}

	/// <summary>
	/// Mode 2 only raises the kill flag and keeps the current mode, so the running mode can clean
	/// up on its next step. Any other mode replaces the current one and clears the flag.
	/// </summary>
	private void scr_go_pause_req(GameLib app, int mode)
	{
		if (mode == 2)
		{
			app.scr_go_pause_kill = 1;
			return;
		}
		app.scr_go_pause_mode = (short)mode;
		app.scr_go_pause_kill = 0;
	}

	/// <summary>
	/// Only mode 1, the shop, has per-frame work. Mode 0 and other values do nothing.
	/// </summary>
	private void scr_go_pause_ctrl(GameLib app)
	{
		int scr_go_pause_mode = app.scr_go_pause_mode;
		if (scr_go_pause_mode == 1)
		{
			scr_go_pause_shop_exec(app);
		}
	}

	/// <summary>
	/// Runs the shop on the selection held in scr_hensu[303]. A kill request clears that selection,
	/// returns to mode 0 and clears both key-change flags. When select_shop_item leaves the
	/// selection at 0, the pause also returns to mode 0.
	/// </summary>
	private void scr_go_pause_shop_exec(GameLib app)
	{
		if (app.scr_go_pause_kill != 0)
		{
			app.scr_hensu[303] = 0;
			scr_go_pause_init(app);
			app.chg_key_flg = (app.chg_key_flgw = 0L);
			return;
		}
		app.sftKeyChg = 3;
		select_shop_item(app, app.scr_hensu[303]);
		if (app.scr_hensu[303] == 0)
		{
			scr_go_pause_init(app);
		}
	}

	/// <summary>
	/// Splits the map number into a floor column (low 2 bits) and a table row (bits 2 to 7, so rows
	/// 0 to 63). Example: mapNum 22 gives floorIdx 2 and tblIdx 5. Column 9 of each row holds the
	/// name index.
	/// </summary>
	private void map_floor_num_get(GameLib app, int mapNum)
	{
		int floorIdx = mapNum & 3;
		int tblIdx = mapNum >> 2 & 0x3F;
		app.map_floor_num_flo = map_floor_num_tbl[tblIdx][floorIdx];
		app.map_floor_num_nam = map_floor_num_tbl[tblIdx][9];
		app.map_floor_num_typ = 0;
		app.map_floor_num_idx = 0;
		// A special entry, found by a scan that stops at the -1 sentinel, records a type and data
		// index that map_floor_num_sp_get uses. Without one both stay 0.
		for (int i = 0; map_floor_num_sp_tbl[i][0] != -1; i++)
		{
			if (map_floor_num_sp_tbl[i][0] == mapNum)
			{
				app.map_floor_num_typ = map_floor_num_sp_tbl[i][1];
				app.map_floor_num_idx = map_floor_num_sp_tbl[i][2];
				break;
			}
		}
	}

	/// <summary>
	/// Overrides the floor and name from map_floor_num_sp_data when the map has a special type.
	/// Type 1 picks the entry by scr_stop_idx. Type 2 picks it by the player's gchr_height in its
	/// facing direction (gchr_muki &amp; 3).
	/// </summary>
	private void map_floor_num_sp_get(GameLib app)
	{
		int type = app.map_floor_num_typ;
		int dataIdx = app.map_floor_num_idx;
		int entryIdx = -1;
		int entryCnt = 0;
		if (type != 0 && dataIdx >= 0)
		{
			// Entries are counted up to the first one whose floor value is 99, so that value ends
			// the list.
			while (map_floor_num_sp_data[dataIdx][entryCnt][0] != 99)
			{
				entryCnt++;
			}
		}
		switch (type)
		{
		case 1:
			entryIdx = app.scr_stop_idx;
			break;
		case 2:
			entryIdx = app.gchr_height[app.plyIdx][app.gchr_muki[app.plyIdx] & 3];
			break;
		}
		// An index outside the counted entries, or type 0 (entryIdx stays -1), keeps the values
		// from map_floor_num_get.
		if (entryIdx >= 0 && entryIdx < entryCnt)
		{
			app.map_floor_num_flo = map_floor_num_sp_data[dataIdx][entryIdx][0];
			app.map_floor_num_nam = map_floor_num_sp_data[dataIdx][entryIdx][1];
		}
	}

	/// <summary>
	/// Draws the floor label centred at the top of the screen. It is hidden for floor 0, message
	/// wait 3, a screen lock, or a nonzero scr_flg[KEY_DIR_1].
	/// </summary>
	private void map_floor_num_draw(GameLib app)
	{
		int show = 1;
		if (app.map_floor_num_flo == 0 || app.scr_msg_wait == 3 || Scr_lock_chk(app) || app.scr_flg[KEY_DIR_1] != 0)
		{
			show = 0;
		}
		if (show <= 0)
		{
			return;
		}
		int map_floor_num_flo = app.map_floor_num_flo;
		int map_floor_num_nam = app.map_floor_num_nam;
		// The language flag picks between two string tables that share the same name index.
		string text = ((!japan) ? eng_map_str[map_floor_num_nam] : map_str[map_floor_num_nam]);
		// A negative floor is printed with a B prefix: -2 gives "name : B2F".
		if (map_floor_num_flo > 0)
		{
			text = text + " : " + map_floor_num_flo + "F";
		}
		else
		{
			map_floor_num_flo *= -1;
			text = text + " : B" + map_floor_num_flo + "F";
		}
		shared_data.sys_2d_ofs_x = 0;
		shared_data.sys_2d_ofs_y = 0;
		int boxW = get_str_width(text) + KEY_DIR_18;
		int boxH = KEY_DIR_26;
		int boxX = (screen_width - boxW) / 2;
		int boxY = cock_draw_alpha - 100;
		// The label's bottom edge is stored in map_name_pos_y for other code to read.
		map_name_pos_y = boxY + boxH;
		fillRectRGB(boxX, boxY, boxW, boxH, -2145378272, -1, 1);
		int u = 0;
		int texV = 0;
		int texW = 160;
		int texH = KEY_DIR_ANA_ALL;
		// End caps come from the same font texture, one at v 0 and the other at v texH. Each cap
		// is centred on a box edge by shifting it half its width.
		SprReqSub(shared_data.sys_tex_font[2], boxX - texW / 2, boxY, u, texV, texW, texH, 0, 0, 100, 100, 0, -1, 0, 100, 100);
		texV = texH;
		SprReqSub(shared_data.sys_tex_font[2], boxX + boxW - texW / 2, boxY, u, texV, texW, texH, 0, 0, 100, 100, 0, -1, 0, 100, 100);
		__setColor(app, 16777215u);
		drawString_sub(app, text, boxX + boxW / 2, boxY + 4, 1);
	}

	/// <summary>
	/// Records mapNum as the home map in scr_hensu[3707] only while scr_flg[1660] is 0 and the map
	/// appears in home_map_pos_tbl.
	/// </summary>
	private void home_map_set(GameLib app, int mapNum)
	{
		if (app.scr_flg[1660] == 0 && home_map_idx_get(app, mapNum) != -1)
		{
			app.scr_hensu[3707] = (short)mapNum;
		}
	}

	/// <summary>
	/// Linear scan up to the -1 sentinel. It returns the first matching row or -1.
	/// </summary>
	private int home_map_idx_get(GameLib app, int mapNum)
	{
		int result = -1;
		int i = 0;
		while (home_map_pos_tbl[i][0] != -1)
		{
			int homeMap = home_map_pos_tbl[i][0];
			if (homeMap == mapNum)
			{
				result = i;
				break;
			}
			i++;
		}
		return result;
	}

	/// <summary>
	/// Allocates the inner arrays of app's jagged tables and spc_key_buff. The outer arrays must
	/// already exist, and this must run before any code indexes them. The map tables are square,
	/// SYS_KEY_BUTTON_ON in each dimension, and indexed [x][y].
	/// </summary>
	private void gctrl_mem_init(GameLib app)
	{
		int i = 0;
		while (i < 180)
		{
			app.gchr_height[i] = (new sbyte[4]);
			i++;
		}
		i = 0;
		while (i < KEY_DIR_SC_UP)
		{
			app.ply_pos_buf[i] = (new short[2]);
			i++;
		}
		i = 0;
		while (i < SYS_KEY_BUTTON_ON)
		{
			app.map_data[i] = (new int[SYS_KEY_BUTTON_ON]);
			app.map_data_put[i] = (new int[SYS_KEY_BUTTON_ON]);
			app.map_atr_cnt[i] = (new sbyte[SYS_KEY_BUTTON_ON]);
			app.map_dat_height[i] = (new sbyte[SYS_KEY_BUTTON_ON]);
			i++;
		}
		i = 0;
		while (i < 8)
		{
			spc_key_buff[i] = (new long[6]);
			i++;
		}
		i = 0;
		while (i < 2)
		{
			app.hako_nose_chr[i] = (new sbyte[9]);
			i++;
		}
	}

	/// <summary>
	/// Reads up to 524288 bytes into the shared any_buff. file_cash_buff then refers to that same
	/// array, so later writes to any_buff change the cached data. Only slot 0 of the size table is
	/// set. Returns 0 on success or -1 when the read gives no bytes.
	/// </summary>
	private int file_cash_set(string fname)
	{
		sbyte[] any_buff = Glb.Wk.game_system.gameLibWork.any_buff;
		int size = file_read(fname, any_buff, 0, 524288);
		int result = -1;
		if (size > 0)
		{
			result = 0;
			file_cash_buff = any_buff;
			file_cash_buff_size[result] = size;
		}
		return result;
	}

	private sbyte[] file_cash_buff_get(int fidx)
	{
		sbyte[] result = file_cash_buff;
		return result;
	}

	private int file_cash_size_get(int fidx)
	{
		return file_cash_buff_size[fidx];
	}

	/// <summary>
	/// Returns the tile pattern at pixel (x, y) on the given layer, advanced by any tile animation
	/// for the current map. Cells outside the scroll bounds give 0. Layer 0 takes the low 16 bits
	/// of map_data_put. Other layers take the low 8 bits of map_ex_data but keep -1 as it is.
	/// </summary>
	private int map_ptn_no_get(GameLib app, int x, int y, int layer)
	{
		int minX = app.scr_min_x / USER_KEY_BUTTON_MAX;
		int maxX = app.scr_max_x / USER_KEY_BUTTON_MAX;
		int minY = app.scr_min_y / USER_KEY_BUTTON_MAX;
		int maxY = app.scr_max_y / USER_KEY_BUTTON_MAX;
		// 9999 means no animation table applies. A group is used only when its first entry for the
		// layer is not -1.
		int aniIdx = 9999;
		int work = gctrl_map_png_idx_get(app);
		if (work >= 0 && work < map_ani_ofs_tbl.Length && map_ani_ofs_tbl[work][layer][0][0] != -1)
		{
			aniIdx = work;
		}
		int cellX = x / USER_KEY_BUTTON_MAX;
		int cellY = y / USER_KEY_BUTTON_MAX;
		int ptnNo;
		if (cellY < minY || cellY >= maxY || cellX < minX || cellX >= maxX)
		{
			ptnNo = 0;
		}
		else if (layer == 0)
		{
			ptnNo = (app.map_data_put[cellX][cellY] & 0xFFFF);
		}
		else
		{
			ptnNo = app.map_ex_data[cellX][cellY];
			if (ptnNo != -1)
			{
				ptnNo &= 255;
			}
		}
		if (aniIdx != 9999)
		{
			for (int i = 0; i < map_ani_ofs_tbl[aniIdx][layer].Length; i++)
			{
				// An entry is {base, wait, alt1..altN} and has N+1 frames, where frame 0 shows
				// base. Example: {10, 8, 11, 12} at sysTim 20 gives 20/8 % 3 = 2, which selects
				// index 3, pattern 12.
				int frameCnt = map_ani_ofs_tbl[aniIdx][layer][i].Length - 2 + 1;
				int basePtn = map_ani_ofs_tbl[aniIdx][layer][i][0];
				int wait = map_ani_ofs_tbl[aniIdx][layer][i][1];
				if (basePtn != ptnNo)
				{
					continue;
				}
				work = app.sysTim / wait % frameCnt;
				if (work != 0)
				{
					ptnNo = map_ani_ofs_tbl[aniIdx][layer][i][2 + work - 1];
					break;
				}
			}
		}
		return ptnNo;
	}

	/// <summary>
	/// Finds the map_png_name_tbl group containing the current map's file name, taken from column 1
	/// of map_atr_file_table for scr_hensu[299]. Setting i to Length also ends the outer loop.
	/// Returns -1 when no group matches.
	/// </summary>
	private int gctrl_map_png_idx_get(GameLib app)
	{
		int result = -1;
		for (int i = 0; i < map_png_name_tbl.Length; i++)
		{
			for (int j = 0; j < map_png_name_tbl[i].Length; j++)
			{
				if (map_atr_file_table[(int)app.scr_hensu[299]][1] == map_png_name_tbl[i][j])
				{
					result = i;
					i = map_png_name_tbl.Length;
					break;
				}
			}
		}
		return result;
	}

	private void ship_btn_ctrl_init(GameLib app)
	{
		app.ship_btn_ctrl_typ = 0;
	}

	/// <summary>
	/// Sets ship_btn_ctrl_typ for the select button. It works only while the map number is 0 or
	/// less and resets the value elsewhere. Not riding: tid 999 gives 2 and tid 1 gives 3. Riding
	/// types 1, 2 and 5 give 1 when their matching get-off check passes. Everything else gives 0.
	/// </summary>
	private void ship_btn_ctrl(GameLib app, int tid)
	{
		if (app.scr_hensu[299] > 0)
		{
			if (app.ship_btn_ctrl_typ != 0)
			{
				app.ship_btn_ctrl_typ = 0;
			}
			return;
		}
		int ride = app.scr_flg[KEY_DIR_23] & 0xFF;
		app.ship_btn_ctrl_typ = 0;
		if (ride == 0)
		{
			if (tid == 999)
			{
				app.ship_btn_ctrl_typ = 2;
			}
			else if (tid == 1)
			{
				app.ship_btn_ctrl_typ = 3;
			}
		}
		else if (ride == 1)
		{
			if (ship_oriru_chk(app) != 0)
			{
				app.ship_btn_ctrl_typ = 1;
			}
		}
		else if (ride == 2)
		{
			if (airship_oriru_chk(app, 2) != 0)
			{
				app.ship_btn_ctrl_typ = 1;
			}
		}
		else if (ride == 5 && rikka_oriru_chk(app, 2) != 0)
		{
			app.ship_btn_ctrl_typ = 1;
		}
	}

	/// <summary>
	/// Maps the ride state and ship_btn_ctrl_typ to a button type for select_btn_draw. The base is
	/// 1 when sys_save[KEY_DIR_14] &gt; 1 and sys_save[KEY_DIR_17] is 0. Ride 2 with typ 1 gives 5,
	/// ride 1 or 5 with typ 1 gives 7, and otherwise typ 2 gives 2 and typ 3 gives 6.
	/// </summary>
	private int select_btn_typ_get(GameLib app)
	{
		int result = 0;
		if (app.sys_save[KEY_DIR_14] > 1 && app.sys_save[KEY_DIR_17] == 0)
		{
			result = 1;
		}
		switch (app.scr_flg[KEY_DIR_23] & 0xFF)
		{
		case 2:
			if (app.ship_btn_ctrl_typ == 1)
			{
				result = 5;
			}
			break;
		case 1:
		case 5:
			if (app.ship_btn_ctrl_typ == 1)
			{
				result = 7;
			}
			break;
		default:
			if (app.ship_btn_ctrl_typ == 2)
			{
				result = 2;
			}
			else if (app.ship_btn_ctrl_typ == 3)
			{
				result = 6;
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// btnTyp must be 0 to 7 for the table lookup. Type 0 draws nothing. Type 1 swaps to the second
	/// texture while select is held and the frame is flipping.
	/// </summary>
	private void select_btn_draw(GameLib app, int btnTyp, int wx, int wy, int alpha)
	{
		int pressed = 0;
		if (app.not_flip_cnt == 0 && (app.joy & _KEY_DIR_SELECT) != 0L)
		{
			pressed = 1;
		}
		if (btnTyp == 1)
		{
			int u;
			if (pressed != 0)
			{
				u = shared_data.sys_tex_font[1];
			}
			else
			{
				u = shared_data.sys_tex_font[0];
			}
			SprReqSub(u, wx, wy, 0, 0, 128, 128, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
			return;
		}
		if (btnTyp == 0)
		{
			return;
		}
		// Types 2 and 6 add overlay 400 (u 0, v 128), types 5 and 7 add overlay 402 (u 128, v
		// 128), and types 3 and 4 draw nothing.
		int[] iconTbl = new int[8] { -1, -1, 400, -1, -1, 402, 400, 402 };
		int icon = iconTbl[btnTyp];
		if (icon != -1)
		{
			SprReqSub(shared_data.sys_tex_font[0], wx, wy, 0, 0, 128, 128, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
			if (icon == 400)
			{
				SprReqSub(shared_data.sys_tex_font[0], wx, wy, 0, 128, 128, 128, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
			}
			else
			{
				SprReqSub(shared_data.sys_tex_font[0], wx, wy, 128, 128, 128, 128, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
			}
		}
	}

	/// <summary>
	/// Returns the first group, from 0 to 11 in the order tested, whose threshold hit does not
	/// exceed and whose count is positive. Every test also needs hit above atrWlk[KEY_DIR_8].
	/// Returns -1 when none matches.
	/// </summary>
	public int map_hit_grp_chk(GameLib app, int hit)
	{
		if (hit > app.atrWlk[KEY_DIR_8] && hit <= app.atrWlk[8] && app.atrWlkCnt[8] > 0)
		{
			return 0;
		}
		if (hit > app.atrWlk[KEY_DIR_8] && hit <= app.atrWlk[9] && app.atrWlkCnt[9] > 0)
		{
			return 1;
		}
		if (hit > app.atrWlk[KEY_DIR_8] && hit <= app.atrWlk[10] && app.atrWlkCnt[10] > 0)
		{
			return 2;
		}
		if (hit > app.atrWlk[KEY_DIR_8] && hit <= app.atrWlk[11] && app.atrWlkCnt[11] > 0)
		{
			return 3;
		}
		if (hit > app.atrWlk[KEY_DIR_8] && hit <= app.atrWlk[KEY_DIR_SC_UP] && app.atrWlkCnt[KEY_DIR_SC_UP] > 0)
		{
			return 4;
		}
		if (hit > app.atrWlk[KEY_DIR_8] && hit <= app.atrWlk[KEY_DIR_SC_DN] && app.atrWlkCnt[KEY_DIR_SC_DN] > 0)
		{
			return 5;
		}
		if (hit > app.atrWlk[KEY_DIR_8] && hit <= app.atrWlk[14] && app.atrWlkCnt[14] > 0)
		{
			return 6;
		}
		if (hit > app.atrWlk[KEY_DIR_8] && hit <= app.atrWlk[KEY_DIR_1] && app.atrWlkCnt[KEY_DIR_1] > 0)
		{
			return 7;
		}
		if (hit > app.atrWlk[KEY_DIR_8] && hit <= app.atrWlk[KEY_DIR_2] && app.atrWlkCnt[KEY_DIR_2] > 0)
		{
			return 8;
		}
		if (hit > app.atrWlk[KEY_DIR_8] && hit <= app.atrWlk[KEY_DIR_3] && app.atrWlkCnt[KEY_DIR_3] > 0)
		{
			return 9;
		}
		if (hit > app.atrWlk[KEY_DIR_8] && hit <= app.atrWlk[KEY_DIR_4] && app.atrWlkCnt[KEY_DIR_4] > 0)
		{
			return 10;
		}
		if (hit > app.atrWlk[KEY_DIR_8] && hit <= app.atrWlk[KEY_DIR_5] && app.atrWlkCnt[KEY_DIR_5] > 0)
		{
			return 11;
		}
		return -1;
	}

	/// <summary>
	/// The map number lives in scr_hensu[299], the same slot that ship_btn_ctrl and
	/// gctrl_map_png_idx_get read.
	/// </summary>
	public int map_num_get(GameLib app)
	{
		return app.scr_hensu[299];
	}

	public int get_ride_num(GameLib app)
	{
		return app.scr_flg[KEY_DIR_23];
	}

	/// <summary>
	/// Shifts the stored route points when the map wraps. Bits 1 and 4 of flg select the horizontal
	/// direction (bit 1 wins), and bits 2 and 8 the vertical. Example: flg 1, norisiro 3 and
	/// scr_max_x 1000 add -6+1000 = 994 to each x.
	/// </summary>
	public void route_search_loop(GameLib app, int flg, int norisiro)
	{
		if (app.sys_save[KEY_DIR_14] == 1)
		{
			return;
		}
		int loopX = 0;
		int loopY = 0;
		int shiftX = 0;
		int shiftY = 0;
		norisiro *= 2;
		if ((flg & 1) != 0)
		{
			shiftX = -norisiro;
			loopX = app.scr_max_x;
		}
		else if ((flg & 4) != 0)
		{
			shiftX = norisiro;
			loopX = -app.scr_max_x;
		}
		if ((flg & 2) != 0)
		{
			shiftY = -norisiro;
			loopY = app.scr_max_y;
		}
		else if ((flg & 8) != 0)
		{
			shiftY = norisiro;
			loopY = -app.scr_max_y;
		}
		// No target (x is -1) means nothing to shift. Other points holding -1 are skipped below so
		// the sentinel is kept.
		if (app.ply_next_pos_x == -1)
		{
			return;
		}
		app.ply_next_pos_x += (short)(shiftX + loopX);
		app.ply_next_pos_y += (short)(shiftY + loopY);
		app.ply_next_pos_start_x += (short)(shiftX + loopX);
		app.ply_next_pos_start_y += (short)(shiftY + loopY);
		if (app.ply_next_pos_disp_x != -1)
		{
			app.ply_next_pos_disp_x += (short)(shiftX + loopX);
			app.ply_next_pos_disp_y += (short)(shiftY + loopY);
		}
		if (app.ply_next_pos_old_x != -1)
		{
			app.ply_next_pos_old_x += (short)(shiftX + loopX);
			app.ply_next_pos_old_y += (short)(shiftY + loopY);
		}
		if (app.ply_next_hosei_x != -1)
		{
			app.ply_next_hosei_x += (short)(shiftX + loopX);
			app.ply_next_hosei_y += (short)(shiftY + loopY);
		}
		Point2D pos = new Point2D(0, 0);
		pos = GSYS.next_map_posi_get(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.ply_next_pos_disp_x, app.ply_next_pos_disp_y, app.ply_next_talk_id);
		// A negative result carries a negated position: both parts are flipped back and the target
		// is rebuilt through ply_next_pos_set with -2. Otherwise next_map_posi_ctrl supplies the
		// new target.
		if (pos.x < 0)
		{
			pos.x *= -1;
			pos.y *= -1;
			app.ply_next_pos_x = -1;
			app.ply_next_pos_y = -1;
			ply_next_pos_set(app, pos.x, pos.y, -2);
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			return;
		}
		pos = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
		int nextX = pos.x;
		int nextY = pos.y;
		app.ply_next_pos_x = (short)nextX;
		app.ply_next_pos_y = (short)nextY;
	}

	/// <summary>
	/// Allocates a row of three slots (control, draw, return) per stack level. menu_work_init later
	/// clears the slots without reallocating them.
	/// </summary>
	private void menu_init()
	{
		for (int i = 0; i < menu_func_tbl.Length; i++)
		{
			menu_func_tbl[i] = new Delegate[3];
		}
		delegate_idx = 0;
		menu_ret_snd_cancel_flg = 0;
		menu_ret_cancel_flg = 0;
		menu_ret_req_flg = 0;
	}

	private void menu_work_init()
	{
		for (int i = 0; i < menu_func_tbl.Length; i++)
		{
			menu_func_tbl[i][0] = null;
			menu_func_tbl[i][1] = null;
			menu_func_tbl[i][2] = null;
		}
		delegate_idx = 0;
		menu_ret_snd_cancel_flg = 0;
		menu_ret_cancel_flg = 0;
		menu_ret_req_flg = 0;
	}

	/// <summary>
	/// Pushes a menu only when a level is free. A full stack ignores the push without any signal.
	/// </summary>
	private void add_menu(Delegate func_ctrl, Delegate func_draw, Delegate func_ret)
	{
		if (delegate_idx < menu_func_tbl.Length && menu_func_tbl[delegate_idx][0] == null)
		{
			menu_func_tbl[delegate_idx][0] = func_ctrl;
			menu_func_tbl[delegate_idx][1] = func_draw;
			menu_func_tbl[delegate_idx][2] = func_ret;
			delegate_idx++;
		}
	}

	private void kill_menu()
	{
		if (delegate_idx > 0)
		{
			menu_func_tbl[delegate_idx - 1][0] = null;
			menu_func_tbl[delegate_idx - 1][1] = null;
			menu_func_tbl[delegate_idx - 1][2] = null;
			delegate_idx--;
		}
	}

	/// <summary>
	/// idx selects the top menu's delegate: 0 control, 1 draw, 2 return. Does nothing when the
	/// stack is empty.
	/// </summary>
	private void menu_exec(GameLib app, int idx)
	{
		if (delegate_idx > 0)
		{
			menu_func_tbl[delegate_idx - 1][idx](app);
		}
	}

	private void kill_menu_all()
	{
		while (delegate_idx > 0)
		{
			kill_menu();
		}
	}

	/// <summary>
	/// Calls the top menu's return delegate until the stack is empty, so each return delegate must
	/// pop its own level. It then clears mnuFlg bit 16, requests a map redraw and resets the
	/// soft-key states.
	/// </summary>
	private void kill_menu_ret_all(GameLib app)
	{
		while (delegate_idx > 0)
		{
			menu_func_tbl[delegate_idx - 1][2](app);
		}
		app.mnuFlg &= -17;
		app.map_rewrite_flg = 1;
		app.sftKeyChg = 0;
		app.sftKeyChg2 = 0;
	}

	/// <summary>
	/// Draws the size of the difference between num and num2, with colour type 1 when num is larger
	/// and 2 when smaller. When they are equal it draws num itself with type 5. Example: 30 and 25
	/// draw 5 with type 1.
	/// </summary>
	private void para_num_draw(GameLib app, int num, int num2, int x, int y, int size)
	{
		int colorType = 5;
		if (num - num2 < 0)
		{
			colorType = 2;
			num = num2 - num;
		}
		else if (num - num2 > 0)
		{
			colorType = 1;
			num -= num2;
		}
		draw_kazu_img(app, num, 1, x, y, colorType, size);
	}

	/// <summary>
	/// Same rule as para_num_draw, but with a text colour in place of a colour type.
	/// </summary>
	private void para_num_str_draw(GameLib app, int num, int num2, int x, int y, int size, int mode, int ofx)
	{
		int col = 16777215;
		if (num - num2 < 0)
		{
			col = 16711680;
			num = num2 - num;
		}
		else if (num - num2 > 0)
		{
			col = 255;
			num -= num2;
		}
		__setColor(app, (uint)col);
		draw_kazu_str_sub(app, num, 1, x, y, size, mode, ofx);
	}

	/// <summary>
	/// Draws a character portrait with separate face (f_hyoujyou) and mouth (m_hyoujyou)
	/// expressions, where 0 means none. gray_flg 1 uses KEY_DIR_ANA_ALL as the colour percent.
	/// Values of 2 or more take icade_col_par_get, and 3 also scales it by KEY_DIR_ANA_ALL/100.
	/// </summary>
	private void menu_bup_draw_sub2(GameLib app, int x, int y, int chr, int mode, int f_hyoujyou, int m_hyoujyou, int gray_flg, int ofs_w, int sin)
	{
		int faceIdx = -1;
		int mouthIdx = -1;
		int colPar = 100;
		int sinVal = 0;
		int imgIdx = app.all_idx[stat_bup_start_tbl[chr]];
		if (shared_data.all_img[imgIdx] == -1)
		{
			return;
		}
		if (gray_flg == 1)
		{
			colPar = KEY_DIR_ANA_ALL;
		}
		else if (gray_flg >= 2)
		{
			colPar = icade_col_par_get();
			if (gray_flg == 3)
			{
				colPar = colPar * KEY_DIR_ANA_ALL / 100;
			}
		}
		int ptnNo = stat_bup_start_tbl[chr];
		switch (mode)
		{
		case 6:
			ptnNo += KEY_DIR_SC_UP;
			break;
		case 5:
			ptnNo += KEY_DIR_SC_DN;
			break;
		case 0:
			ptnNo += 14;
			break;
		case 2:
			ptnNo++;
			break;
		}
		int ptnOfs = ptnNo * 4;
		// all_ptn holds 4 values per pattern. The first two are the anchor, so baseX and baseY
		// give the pattern's top-left for placing the parts.
		int baseX = x - (app.all_ptn[ptnOfs] - ofs_w / 2);
		int baseY = y - app.all_ptn[ptnOfs + 1];
		draw_ptn_sub2(app, ptnNo, x, y, 100, 100, 0, 100, colPar, ofs_w / -2, 0, ofs_w, 0, 0, 0);
		if (f_hyoujyou != 0)
		{
			faceIdx = f_hyoujyou - 1;
		}
		if (m_hyoujyou != 0)
		{
			mouthIdx = 7 + (m_hyoujyou - 1);
		}
		// When chr > 0, sin -1 reads the stored value, -2 keeps 0, and any other value is used as
		// it is. A value of 85 or more moves the face 4 patterns on, or forces face 3 when no face
		// was asked for. Example: face 2 with sin 90 draws face index 5.
		if (chr > 0)
		{
			if (sin == -1)
			{
				sinVal = app.scr_hensu[KEY_DIR_25 + chr - 1];
			}
			else if (sin != -2)
			{
				sinVal = sin;
			}
			if (sinVal >= 85)
			{
				if (faceIdx >= 0)
				{
					faceIdx += 4;
				}
				else
				{
					faceIdx = 3;
				}
			}
		}
		if (faceIdx >= 0)
		{
			draw_ptn_sub2(app, stat_hyoujyou_start_tbl[chr] + faceIdx, baseX + stat_hyoujyou_ofs_tbl[chr, 0], baseY + stat_hyoujyou_ofs_tbl[chr, 1], 100, 100, 0, 100, colPar, 0, 0, 0, 0, 0, 0);
		}
		if (mouthIdx >= 0)
		{
			draw_ptn_sub2(app, stat_hyoujyou_start_tbl[chr] + mouthIdx, baseX + stat_hyoujyou_ofs_tbl[chr, 2], baseY + stat_hyoujyou_ofs_tbl[chr, 3], 100, 100, 0, 100, colPar, 0, 0, 0, 0, 0, 0);
		}
	}

	/// <summary>
	/// Same as menu_bup_draw_sub2, but one expression sets both parts: face hyoujyou-1 and mouth
	/// 7+hyoujyou-1.
	/// </summary>
	private void menu_bup_draw_sub(GameLib app, int x, int y, int chr, int mode, int hyoujyou, int gray_flg, int ofs_w, int sin = 0)
	{
		int faceIdx = -1;
		int mouthIdx = -1;
		int colPar = 100;
		int sinVal = 0;
		int imgIdx = app.all_idx[stat_bup_start_tbl[chr]];
		if (shared_data.all_img[imgIdx] == -1)
		{
			return;
		}
		if (gray_flg == 1)
		{
			colPar = KEY_DIR_ANA_ALL;
		}
		else if (gray_flg >= 2)
		{
			colPar = icade_col_par_get();
			if (gray_flg == 3)
			{
				colPar = colPar * KEY_DIR_ANA_ALL / 100;
			}
		}
		int ptnNo = stat_bup_start_tbl[chr];
		switch (mode)
		{
		case 6:
			ptnNo += KEY_DIR_SC_UP;
			break;
		case 5:
			ptnNo += KEY_DIR_SC_DN;
			break;
		case 0:
			ptnNo += 14;
			break;
		case 2:
			ptnNo++;
			break;
		}
		int ptnOfs = ptnNo * 4;
		int baseX = x - (app.all_ptn[ptnOfs] - ofs_w / 2);
		int baseY = y - app.all_ptn[ptnOfs + 1];
		draw_ptn_sub2(app, ptnNo, x, y, 100, 100, 0, 100, colPar, ofs_w / -2, 0, ofs_w, 0, 0, 0);
		if (hyoujyou != 0)
		{
			faceIdx = hyoujyou - 1;
			mouthIdx = 7 + (hyoujyou - 1);
		}
		if (chr > 0)
		{
			if (sin == -1)
			{
				sinVal = app.scr_hensu[KEY_DIR_25 + chr - 1];
			}
			else if (sin != -2)
			{
				sinVal = sin;
			}
			if (sinVal >= 85)
			{
				if (faceIdx >= 0)
				{
					faceIdx += 4;
				}
				else
				{
					faceIdx = 3;
				}
			}
		}
		if (faceIdx >= 0)
		{
			draw_ptn_sub2(app, stat_hyoujyou_start_tbl[chr] + faceIdx, baseX + stat_hyoujyou_ofs_tbl[chr, 0], baseY + stat_hyoujyou_ofs_tbl[chr, 1], 100, 100, 0, 100, colPar, 0, 0, 0, 0, 0, 0);
		}
		if (mouthIdx >= 0)
		{
			draw_ptn_sub2(app, stat_hyoujyou_start_tbl[chr] + mouthIdx, baseX + stat_hyoujyou_ofs_tbl[chr, 2], baseY + stat_hyoujyou_ofs_tbl[chr, 3], 100, 100, 0, 100, colPar, 0, 0, 0, 0, 0, 0);
		}
	}

	/// <summary>
	/// Draws portrait chr (0 to 3), skipping it when its image is not loaded. hyoujyou must be 0 to
	/// 3. A nonzero tere takes the face from offsets starting at KEY_DIR_16. Otherwise a face is
	/// drawn only for hyoujyou above 0: hyoujyou 2 uses face_ptn_ofs_tbl[1].
	/// </summary>
	private void menu_bup_draw(GameLib app, int x, int y, int chr, int hyoujyou, int tere, int alpha)
	{
		int[] bupTbl = new int[4] { 1047, 1094, 1141, 1188 };
		int[,] faceTbl = new int[4, 2]
		{
			{
				0,
				0
			},
			{
				1,
				1
			},
			{
				2,
				2
			},
			{
				3,
				3
			}
		};
		int facePtn = -1;
		int mouthPtn = -1;
		int ptnNo = bupTbl[chr];
		int imgIdx = app.all_idx[ptnNo];
		if (shared_data.all_img[imgIdx] == -1)
		{
			return;
		}
		draw_ptn_sub2(app, ptnNo, x, y, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
		if (chr == 1)
		{
			int ptnOfs = ptnNo * 4;
			int ptnX = app.all_ptn[ptnOfs];
			int ptnY = app.all_ptn[ptnOfs + 1];
			ptnOfs = 4376;
			x -= ptnX - app.all_ptn[ptnOfs];
			y -= ptnY - app.all_ptn[ptnOfs + 1];
			ptnNo = 1094;
		}
		if (tere != 0)
		{
			facePtn = ptnNo + face_ptn_ofs_tbl[KEY_DIR_16 + faceTbl[hyoujyou, 0]];
		}
		else if (faceTbl[hyoujyou, 0] > 0)
		{
			facePtn = ptnNo + face_ptn_ofs_tbl[0 + (faceTbl[hyoujyou, 0] - 1)];
		}
		if (faceTbl[hyoujyou, 1] > 0)
		{
			mouthPtn = ptnNo + face_ptn_ofs_tbl[KEY_DIR_1 + (faceTbl[hyoujyou, 1] - 1)];
		}
		if (facePtn >= 0)
		{
			int wx = x + face_pos_tbl[chr][0];
			int wy = y + face_pos_tbl[chr][1];
			draw_ptn_sub2(app, facePtn, wx, wy, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
		if (mouthPtn >= 0)
		{
			int wx2 = x + face_pos_tbl[chr][2];
			int wy2 = y + face_pos_tbl[chr][3];
			draw_ptn_sub2(app, mouthPtn, wx2, wy2, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
	}

	/// <summary>
	/// Checks whether play_num draws in gacha mode could push any seed item past 99. It gathers the
	/// (item, count) pairs of each rarity whose gatya_rare_tbl[3] weight is positive. The result is
	/// the first such item combined with the count of items over the cap, or 0 when none goes over.
	/// </summary>
	private int get_have_seed_max(GameLib app, int mode, int play_num)
	{
		int result = 0;
		int[,] itemTbl = new int[KEY_DIR_ANA_ALL, 2];
		for (int i = 0; i < itemTbl.GetLength(0); i++)
		{
			itemTbl[i, 0] = -1;
			itemTbl[i, 1] = 0;
		}
		for (int j = 0; j < gatya_seed_item_tbl[mode].Length; j++)
		{
			if (gatya_rare_tbl[3][mode][j] <= 0)
			{
				continue;
			}
			for (int k = 0; k < gatya_seed_item_tbl[mode][j].Length; k++)
			{
				for (int l = 0; l < gatya_seed_item_tbl[mode][j][k].Length; l += 2)
				{
					for (int m = 0; m < itemTbl.GetLength(0); m++)
					{
						// For each pair, the scan stops at the first slot that holds the same item
						// with a smaller count, or at the first empty slot, and writes the pair
						// there.
						if ((itemTbl[m, 0] == gatya_seed_item_tbl[mode][j][k][l] && itemTbl[m, 1] < gatya_seed_item_tbl[mode][j][k][l + 1]) || (itemTbl[m, 0] != gatya_seed_item_tbl[mode][j][k][l] && itemTbl[m, 0] == -1))
						{
							itemTbl[m, 0] = gatya_seed_item_tbl[mode][j][k][l];
							itemTbl[m, 1] = gatya_seed_item_tbl[mode][j][k][l + 1];
							break;
						}
					}
				}
			}
		}
		int overCnt = 0;
		for (int n = 0; n < itemTbl.GetLength(0); n++)
		{
			if (itemTbl[n, 0] == -1)
			{
				continue;
			}
			int haveNum = get_have_item_num(app, itemTbl[n, 0], 1);
			for (int l = 0; l < play_num; l++)
			{
				haveNum += itemTbl[n, 1];
			}
			if (haveNum > 99)
			{
				if (result == 0)
				{
					result = itemTbl[n, 0];
				}
				overCnt++;
			}
		}
		if (result != 0)
		{
			// Example: two items over the cap, the first being 57, give (2 << KEY_DIR_2) | 57.
			result = (overCnt << KEY_DIR_2) | result;
		}
		return result;
	}

	private int get_have_wep_num(GameLib app)
	{
		return get_now_wep_have_max(app);
	}

	private string get_wep_name_code(GameLib app, int item_no, int atk_lv, int slot_num, int mode)
	{
		return string.Empty;
	}

	private int get_wep_slot_num(GameLib app, int param_idx)
	{
		return 0;
	}

	private void wep_work_err_chk(GameLib app)
	{
	}

	// 捨てる: mode 0 は一覧の list_idx 番目を袋から消す, mode 1 で一覧を作り直す
	private void del_have_wep_item_list(GameLib app, int list_idx, int mode)
	{
		if (mode == 0) {
			// Mode 0 clears only the owned flag at 660 plus the item number. The list keeps its
			// old entry until a mode 1 call rebuilds it for the current group selGrp.
			app.scr_flg[660 + app.have_item_list[list_idx]] = 0;
		} else {
			have_item_list_reset(app);
			item_list_make(app, item_grp_tbl[app.selGrp]);
		}
	}
}
