public partial class gameSystem {
	/// <summary>
	/// Applies or checks stock of item num according to flg: 1 adds item_chk_cnt units, 0 removes
	/// them, 2 tests whether at least item_chk_cnt are held, and 3 tests whether adding
	/// item_chk_cnt would pass 99. It returns 1 when the item is held (and, for flg 2, held in the
	/// wanted amount), else 0. It also writes a stock state to scr_flg[2]: 0 for none, 1 for some,
	/// 2 for full or would overflow. It resets item_chk_cnt to 1, so a caller must set the count
	/// again before each call.
	/// </summary>
	private int item_chk(gameSystem.GameLib app, int num, int flg) {
		int typeIdx;
		int itemNo = num;
		int result = 1;
		int count = 0;
		int stockState = 0;
		// Counts live in scr_flg at 660 + item number; numbers from 295 up are rebased to 600 +
		// (num - 295), e.g. item 300 lands in scr_flg[605]. itemNo keeps the unrebased number for
		// names and the have list.
		int flgBase = 660;
		if (flg == 1) {
			if (num == 0) {
				// Takes the item number from scr_hensu[302] and clears it, so the stored value is
				// used once. itemNo takes the same number.
				num = app.scr_hensu[302];
				itemNo = num;
				app.scr_hensu[302] = (short)0;
			}
		}
		if (num >= 295) {
			flgBase = 600;
			num -= 295;
		}
		if (flg == 1) {
			if (app.item_chk_cnt > 0) {
				// Only items below 115 or from 295 up go on the have list, and only when the
				// stored count is zero or the list lacks them, so an item is not listed twice.
				if (app.scr_flg[flgBase + num] == 0 || have_item_list_chk(app, itemNo) == 0) {
					if (itemNo < 115 || itemNo >= 295) {
						have_item_list_add(app, itemNo);
					}
				}
				// The & 255 reads the sbyte count as unsigned before adding; the sum is capped at
				// 99 so it fits back into an sbyte.
				int newCount = (int)(app.scr_flg[flgBase + num] & 255) + app.item_chk_cnt;
				if (newCount > 99) {
					newCount = 99;
				}
				app.scr_flg[flgBase + num] = (sbyte)newCount;
			}
		} else {
			if (flg == 0 && app.item_chk_cnt > 0) {
				int newCount = (int)(app.scr_flg[flgBase + num] & 255) - app.item_chk_cnt;
				// Reaching zero or less stores 0 rather than a negative count, and for listed item
				// ranges rebuilds the have list through have_item_list_reset.
				if (newCount <= 0) {
					app.scr_flg[flgBase + num] = (sbyte)0;
					if (itemNo < 115 || itemNo >= 295) {
						have_item_list_reset(app);
					}
				} else {
					if (newCount > 99) {
						newCount = 99;
					}
					app.scr_flg[flgBase + num] = (sbyte)newCount;
				}
			}
		}
		// The two check modes leave the name and type outputs untouched; adding and removing
		// publish the item name to code_put_work_str[0] and a packed type code to scr_hensu[288].
		if (flg != 2 && flg != 3) {
			app.chrMakChk = true;
			app.code_put_work_str[0] = gameSystem.item_nam_tbl[itemNo];
			typeIdx = 0;
			// typeIdx ends as the count of item_base_tbl entries (at most 5) that itemNo reaches,
			// so typeIdx - 1 selects the range the item falls in.
			while (typeIdx < 5 && itemNo >= (int)this.item_base_tbl[typeIdx]) {
				typeIdx++;
			}
			// High byte holds the range index, low byte the offset within that range; an item 3
			// past the start of the third range gives (2 << 8) | 3 = 515.
			app.scr_hensu[288] = (short)(typeIdx - 1 << 8 | itemNo - (int)this.item_base_tbl[typeIdx - 1]);
		}
		if (app.scr_flg[flgBase + num] >= 99) {
			stockState = 2;
		} else {
			if (app.scr_flg[flgBase + num] <= 0) {
				result = 0;
			} else {
				stockState = 1;
			}
		}
		count = (int)app.scr_flg[flgBase + num];
		if (flg == 2 && count < app.item_chk_cnt) {
			result = 0;
		} else {
			// For flg 3 only the state changes to 2; the return value still reflects whether any
			// units are held now.
			if (flg == 3 && (int)app.scr_flg[flgBase + num] + app.item_chk_cnt > 99) {
				stockState = 2;
			}
		}
		app.scr_flg[2] = (sbyte)stockState;
		app.item_chk_cnt = 1;
		return result;
	}
	private void draw_item_bar_sub(gameSystem.GameLib gameLib, int num_x, int num_y, int idx, int dsp_max, int line_max, int retu, int all_ht) {
	}
	private void cur_disp(gameSystem.GameLib gameLib, int num_x, int num_y, int wh, int ht, int mode) {
	}
	/// <summary>
	/// Returns the result of a per-item equip check. Outside battle, idx from 30 up selects a party
	/// member from scr_hensu[7901 + idx - 30] and lower values select a shop list entry, both
	/// passed to chk_equ_party. In battle the item number chooses the check: below 175 weapon,
	/// below 245 armour, else ace_soubi_chk.
	/// </summary>
	private int chr_soubi_chk(gameSystem.GameLib gameLib, int idx, int item_no) {
		int result = 0;
		if (!gameLib.battle_flg) {
			if (idx >= 30) {
				idx -= 30;
				result = chk_equ_party(gameLib, (int)gameLib.scr_hensu[7901 + idx], item_no);
			} else {
				result = chk_equ_party(gameLib, (int)gameLib.shop_item_list[idx], item_no);
			}
		} else {
			if (item_no < 175) {
				result = this.chr_wep_chk(gameLib, idx, item_no);
			} else {
				if (item_no < 245) {
					result = this.chr_amr_chk(gameLib, idx, item_no);
				} else {
					result = ace_soubi_chk(gameLib, idx, item_no);
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Returns 1 when the character in battle slot idx, whose character index is scr_hensu[269 +
	/// idx], has wep_no in its weapon slot scr_hensu[514 + character], else 0. In battle, slots at
	/// or past btl_ply_max always give 0.
	/// </summary>
	private int chr_wep_chk(gameSystem.GameLib gameLib, int idx, int wep_no) {
		int count = 0;
		if (!gameLib.battle_flg || idx < gameLib.btl_ply_max) {
			if ((int)gameLib.scr_hensu[514 + (int)gameLib.scr_hensu[269 + idx]] == wep_no) {
				count++;
			}
		}
		return count;
	}
	/// <summary>
	/// Same test as chr_wep_chk against the armour slot scr_hensu[522 + character].
	/// </summary>
	private int chr_amr_chk(gameSystem.GameLib gameLib, int idx, int amr_no) {
		int count = 0;
		if (!gameLib.battle_flg || idx < gameLib.btl_ply_max) {
			if ((int)gameLib.scr_hensu[522 + (int)gameLib.scr_hensu[269 + idx]] == amr_no) {
				count++;
			}
		}
		return count;
	}
	/// <summary>
	/// Starts a screen effect of type flg that efe_draw paints each frame and disp_efe_ctrl counts
	/// down. time is doubled, so efe_set(…, 4, …) runs for 8 ticks. The meaning of spd and bg
	/// depends on the type; for 11 and 12 they are the x and y of the point the bars close on or
	/// open from.
	/// </summary>
	private void efe_set(gameSystem.GameLib gameLib, int flg, int time, int spd, int bg, int key_wait) {
		time *= 2;
		// 9999 means the default point 360, 240, the centre of a 720 by 480 area.
		if ((flg == 12 || flg == 11) && spd == 9999) {
			spd = 360;
		}
		if ((flg == 12 || flg == 11) && bg == 9999) {
			bg = 240;
		}
		gameLib.efe_draw_flg = flg;
		gameLib.efe_draw_st_time = gameLib.efe_draw_time = time;
		gameLib.efe_draw_spd = spd;
		gameLib.efe_draw_next_bg = bg;
		if (bg == 9) {
			gameLib.efe_draw_next_bg = (int)gameLib.scr_hensu[1090];
		}
		gameLib.efe_draw_key_wait = key_wait;
		int i;
		// Types 4 and 5 give each of 32 rows a random start between -40 and -185 in steps of 5,
		// and a speed in 1/32 pixel per tick that brings the row to x 808 when the time runs out.
		// For x = -40 and time 20: (848 * 32) / 20 = 1356, and -40 + 20 * 1356 / 32 = 807.
		if (flg == 5 || flg == 4) {
			for (i = 0; i < 32; i++) {
				gameLib.efe_draw_slide_x[i] = (short)(-(40 + srnd(gameLib) % 30 * 5));
				gameLib.efe_draw_slide_spd[i] = (short)((808 - gameLib.efe_draw_slide_x[i]) * 32 / time);
			}
		} else {
			// Types 19 and 20 stagger the rows: rows 0–15 start 8 pixels further left each, rows
			// 16–31 start at -128 and move 8 right each, all at 1080 / time pixels per tick.
			if (flg == 20 || flg == 19) {
				for (i = 0; i < 16; i++) {
					gameLib.efe_draw_slide_x[i] = (short)(-(8 * i));
					gameLib.efe_draw_slide_spd[i] = (short)(1080 / time);
				}
				for (i = 16; i < 32; i++) {
					gameLib.efe_draw_slide_x[i] = (short)(-128 + 8 * (i - 16));
					gameLib.efe_draw_slide_spd[i] = (short)(1080 / time);
				}
			} else {
				if (flg == 12 || flg == 11) {
					// spd and next_bg are cleared after being used as the point; the four bar
					// growth rates are kept in 20.12 fixed point so that at the last tick each bar
					// reaches the point. With bg 240 and time 8: top rate (240 << 12) / 8 =
					// 122880, and 122880 * 8 / 4096 = 240.
					gameLib.efe_draw_spd = gameLib.efe_draw_next_bg = 0;
					if (time <= 0) {
						time = 1;
					}
					gameLib.efe_para_fix[0] = (bg << 12) / time;
					// With a screen offset the real screen size replaces 720 by 480 for the bottom
					// and right bars.
					if (this.screen_ofy != 0) {
						gameLib.efe_para_fix[1] = (this.screen_height - (bg + this.screen_ofy) << 12) / time;
					} else {
						gameLib.efe_para_fix[1] = (480 - bg << 12) / time;
					}
					gameLib.efe_para_fix[2] = (spd << 12) / time;
					if (this.screen_ofx != 0) {
						gameLib.efe_para_fix[3] = (this.screen_width - (spd + this.screen_ofx) << 12) / time;
					} else {
						gameLib.efe_para_fix[3] = (720 - spd << 12) / time;
					}
				} else {
					// Type 21 stores the zoom start in para_fix[0] and the per-tick change in
					// next_bg, both 16.16 fixed point, towards a target zoom of spd / 100.
					if (flg == 21) {
						gameLib.efe_draw_next_bg = (int)(((float)spd / 100.0f - this.layer_zoom[1]) * 65536.0f / (float)time);
						gameLib.efe_para_fix[0] = (int)(this.layer_zoom[1] * 65536.0f);
					}
				}
			}
		}
	}
	/// <summary>
	/// Paints one frame of the active effect from efe_draw_flg, with progress taken as elapsed
	/// ticks (efe_draw_st_time - efe_draw_time) or remaining ticks (efe_draw_time). ox and oy
	/// cancel the screen offset so fills start at the visible corner, and the area takes the real
	/// screen size when an offset is set.
	/// </summary>
	private void efe_draw(gameSystem.GameLib gameLib) {
		int i;
		int ox;
		int oy;
		int fillHt;
		int areaHt;
		int work;
		int size;
		int work2;
		ox = 0;
		oy = 0;
		fillHt = 166;
		int areaWd = 720;
		areaHt = 480;
		if (this.screen_ofx != 0) {
			ox = -this.screen_ofx;
			areaWd = this.screen_width;
		}
		if (this.screen_ofy != 0) {
			oy = -this.screen_ofy;
			areaHt = this.screen_height;
		}
		if (gameLib.gamPha == 34) {
			str_canvas_flush();
		}
		switch (gameLib.efe_draw_flg) {
		case 10:
		case 1:
			fillHt = this.screen_height;
			// Flash: the fill shows on a cycle of spd * 2 half-ticks, on for the first two; with
			// spd 3 the area is filled for 4 ticks out of every 12.
			if (gameLib.efe_draw_time / 2 % (gameLib.efe_draw_spd * 2) < 2) {
				this.__setColor(gameLib, this.col_tbl[gameLib.efe_draw_next_bg]);
				this._fillRect(ox, oy, areaWd, fillHt);
			}
			gameLib.map_rewrite_flg = 1;
			break;
		case 2:
			this.__setColor(gameLib, 0);
			// Twelve black strips, each ending at the right edge of its 20 pixel column, shrink by
			// spd pixels per tick down to zero width; a non-zero next_bg sets their height.
			size = areaWd / 12 - (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_spd - 2;
			if (size < 0) {
				size = 0;
			}
			if (gameLib.efe_draw_next_bg != 0) {
				areaHt = gameLib.efe_draw_next_bg;
			}
			for (i = 0; i < 12; i++) {
				this._fillRect(ox + (i * 20 + 20 - size), oy, size, areaHt);
			}
			gameLib.map_rewrite_flg = 1;
			break;
		case 3:
			this.__setColor(gameLib, 0);
			// Opposite of type 2: strips grow from the left edge of each column, starting at 2
			// pixels and capped at a twelfth of the area width.
			size = (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_spd + 2;
			if (size > areaWd / 12) {
				size = areaWd / 12;
			}
			if (gameLib.efe_draw_next_bg != 0) {
				areaHt = gameLib.efe_draw_next_bg;
			}
			for (i = 0; i < 12; i++) {
				this._fillRect(ox + i * 20, oy, size, areaHt);
			}
			gameLib.map_rewrite_flg = 1;
			break;
		case 5:
			for (i = 0; i < 32; i++) {
				this.__setColor(gameLib, 0);
				// work is the row's current x from efe_set's start and 1/32 pixel speed; the seven
				// rectangles build a 20 pixel tall pointed head, widest (32) in the middle, and
				// the last fill covers the trail behind it.
				work = (int)gameLib.efe_draw_slide_x[i] + 8 + (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * (int)gameLib.efe_draw_slide_spd[i] / 32;
				this._fillRect(ox + work, i * 20, 8, 2);
				this._fillRect(ox + work, i * 20 + 2, 16, 3);
				this._fillRect(ox + work, i * 20 + 5, 24, 3);
				this._fillRect(ox + work, i * 20 + 8, 32, 4);
				this._fillRect(ox + work, i * 20 + 12, 24, 3);
				this._fillRect(ox + work, i * 20 + 15, 16, 3);
				this._fillRect(ox + work, i * 20 + 18, 8, 2);
				this._fillRect((int)gameLib.efe_draw_slide_x[i], ox + i * 20, 8 + (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * (int)gameLib.efe_draw_slide_spd[i] / 32, 20);
			}
			break;
		case 4:
			for (i = 0; i < 32; i++) {
				this.__setColor(gameLib, 0);
				// Rows here are 8 pixels tall; the point sits left of work, and black fills from
				// work to the right edge, the width clamped at 0 once work passes the area.
				work = (int)gameLib.efe_draw_slide_x[i] + (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * (int)gameLib.efe_draw_slide_spd[i] / 32;
				this._fillRect(ox + work - 8, i * 8, 8, 1);
				this._fillRect(ox + work - 16, i * 8 + 1, 16, 1);
				this._fillRect(ox + work - 24, i * 8 + 2, 24, 1);
				this._fillRect(ox + work - 32, i * 8 + 3, 32, 1);
				this._fillRect(ox + work - 24, i * 8 + 4, 24, 1);
				this._fillRect(ox + work - 16, i * 8 + 5, 16, 1);
				this._fillRect(ox + work - 8, i * 8 + 6, 8, 1);
				this._fillRect(ox + work, i * 8, areaWd - work >= 0 ? areaWd - work : 0, 8);
			}
			break;
		case 6:
			this.__setColor(gameLib, 0);
			// Number of stripe pairs, screen height over 40 rounded up; pair i first shows once i
			// ticks have passed, so stripes start one after another.
			work = (this.screen_height + 39) / 40;
			for (i = 0; i < work; i++) {
				if (1 + gameLib.efe_draw_st_time - gameLib.efe_draw_time <= i) {
					break;
				}
				// A stripe grows 2 pixels per tick since it began, up to 20, while all stripes
				// shift up by the elapsed ticks, up to 14; after 3 ticks stripe 0 is 7 pixels and
				// stripe 2 is 3. Bottom stripes mirror the top ones.
				size = 1 + (1 + gameLib.efe_draw_st_time - gameLib.efe_draw_time - i - 1) * 2;
				if (size > 20) {
					size = 20;
				}
				areaHt = 1 + gameLib.efe_draw_st_time - gameLib.efe_draw_time - 1;
				if (areaHt > 14) {
					areaHt = 14;
				}
				this._fillRect(ox, -this.screen_ofy + 14 + i * 20 - areaHt, areaWd, size);
				this._fillRect(ox, 480 + this.screen_ofy - 6 - i * 20 - areaHt, areaWd, size);
			}
			break;
		case 8:
			this.__setColor(gameLib, 0);
			// 7864320 is 120 << 16, so the border is 120 pixels thick at the start and thins to 0
			// as efe_draw_time runs out.
			size = gameLib.efe_draw_time * (7864320 / gameLib.efe_draw_st_time) / 65536;
			for (i = 0; i < 2; i++) {
				this._fillRect(ox, 0, areaWd, size);
				this._fillRect(ox, 480 - size, areaWd, size);
			}
			for (i = 0; i < 2; i++) {
				this._fillRect(ox, size, size, 480 - size * 2);
				this._fillRect(ox + areaWd - size, size, size, 480 - size * 2);
			}
			gameLib.map_rewrite_flg = 1;
			break;
		case 9:
			this.__setColor(gameLib, 0);
			// Reverse of type 8: the border thickens from 0 to 120 as ticks pass.
			size = (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * (7864320 / gameLib.efe_draw_st_time) / 65536;
			for (i = 0; i < 2; i++) {
				this._fillRect(ox, 0, areaWd, size);
				this._fillRect(ox, 480 - size, areaWd, size);
			}
			for (i = 0; i < 2; i++) {
				this._fillRect(ox, size, size, 480 - size * 2);
				this._fillRect(ox + areaWd - size, size, size, 480 - size * 2);
			}
			gameLib.map_rewrite_flg = 1;
			break;
		case 11:
		case 12:
			this.__setColor(gameLib, 0);
			// Type 12 uses elapsed ticks so the four bars close on the point; type 11 uses
			// remaining ticks so they open from it. The +1 gives the bars one step of size on the
			// first frame.
			if (gameLib.efe_draw_flg == 12) {
				work = gameLib.efe_draw_st_time - gameLib.efe_draw_time;
			} else {
				work = gameLib.efe_draw_time;
			}
			work++;
			work2 = (int)((float)(gameLib.efe_para_fix[1] * work) / 4096.0f);
			size = (int)((float)(gameLib.efe_para_fix[3] * work) / 4096.0f);
			this._fillRect(ox, oy, areaWd, (int)((float)(gameLib.efe_para_fix[0] * work) / 4096.0f));
			this._fillRect(ox, areaHt - work2, areaWd, work2);
			this._fillRect(ox, oy, (int)((float)(gameLib.efe_para_fix[2] * work) / 4096.0f), areaHt);
			this._fillRect(ox + (areaWd - size), oy, size, areaHt);
			break;
		case 13:
		case 14:
			if (gameLib.efe_draw_flg == 13) {
				// Alpha steps by 255 / st_time per tick, dividing first; with st_time 10 it steps
				// by 25, so type 13 fades black out from 250 and type 14 fades it in up to 250,
				// clamped at 255.
				work = 255 / gameLib.efe_draw_st_time * gameLib.efe_draw_time;
			} else {
				work2 = gameLib.efe_draw_st_time - gameLib.efe_draw_time;
				work = 255 / gameLib.efe_draw_st_time * work2;
				if (work > 255) {
					work = 255;
				}
			}
			// alpha_mode is set only for this fill and cleared straight after, then i3d_flush
			// sends the draw.
			this.shared_data.alpha_mode = 2;
			if (gameLib.efe_draw_next_bg != 0) {
				areaHt = gameLib.efe_draw_next_bg;
			}
			this.fillRectRGB(ox, oy, areaWd, areaHt, 0 | (work & 255) << 24, 0, 1);
			this.shared_data.alpha_mode = 0;
			this.i3d_flush(gameLib);
			break;
		case 15:
		case 16:
			if (gameLib.efe_draw_flg == 15) {
				work = 255 / gameLib.efe_draw_st_time * gameLib.efe_draw_time;
			} else {
				work2 = gameLib.efe_draw_st_time - gameLib.efe_draw_time;
				work = 255 / gameLib.efe_draw_st_time * work2;
				if (work > 255) {
					work = 255;
				}
			}
			// Same as 13 and 14 with a white fill under alpha_mode 1.
			this.shared_data.alpha_mode = 1;
			if (gameLib.efe_draw_next_bg != 0) {
				areaHt = gameLib.efe_draw_next_bg;
			}
			this.fillRectRGB(ox, oy, areaWd, areaHt, 16777215 | (work & 255) << 24, 0, 1);
			this.shared_data.alpha_mode = 0;
			this.i3d_flush(gameLib);
			break;
		case 17:
		case 18:
			// Angle runs from 0 to about 180 over the effect, so the alpha rises to spd at the
			// midpoint and falls back; sin_get's result is scaled down by 65536.
			work = 180 / gameLib.efe_draw_st_time * (gameLib.efe_draw_st_time - gameLib.efe_draw_time);
			work = gameLib.efe_draw_spd * sin_get(work) / 65536;
			if (gameLib.efe_draw_flg == 17) {
				this.shared_data.alpha_mode = 2;
				// Type 17 takes its colour from the RGB packed in next_bg; type 18 uses white.
				work2 = (gameLib.efe_draw_next_bg & 255 & 255) | (gameLib.efe_draw_next_bg >> 8 & 255 & 255) << 8 | (gameLib.efe_draw_next_bg >> 16 & 255 & 255) << 16 | (work & 255) << 24;
			} else {
				this.shared_data.alpha_mode = 1;
				work2 = 16777215 | (work & 255) << 24;
			}
			this.fillRectRGB(ox, oy, areaWd, areaHt, work2, 0, 1);
			this.shared_data.alpha_mode = 0;
			this.i3d_flush(gameLib);
			break;
		case 20:
			this.__setColor(gameLib, 0);
			// Even rows grow from the left and odd rows from the right edge; each row is three
			// bands whose widths step by 4 so the edge is jagged, with the step direction reversed
			// between the upper 16 and lower 16 rows.
			for (i = 0; i < 32; i += 2) {
				if (i < 16) {
					this._fillRect((int)gameLib.efe_draw_slide_x[i], ox + i * 20, (gameLib.efe_draw_st_time - gameLib.efe_draw_time + 1) * gameLib.efe_draw_slide_spd[i] + 8, 7);
					this._fillRect((int)gameLib.efe_draw_slide_x[i], ox + i * 20 + 7, (gameLib.efe_draw_st_time - gameLib.efe_draw_time + 1) * gameLib.efe_draw_slide_spd[i] + 4, 7);
					this._fillRect((int)gameLib.efe_draw_slide_x[i], ox + i * 20 + 14, (gameLib.efe_draw_st_time - gameLib.efe_draw_time + 1) * gameLib.efe_draw_slide_spd[i], 6);
				} else {
					this._fillRect((int)gameLib.efe_draw_slide_x[i], ox + i * 20, (gameLib.efe_draw_st_time - gameLib.efe_draw_time + 1) * gameLib.efe_draw_slide_spd[i], 6);
					this._fillRect((int)gameLib.efe_draw_slide_x[i], ox + i * 20 + 6, (gameLib.efe_draw_st_time - gameLib.efe_draw_time + 1) * gameLib.efe_draw_slide_spd[i] + 4, 7);
					this._fillRect((int)gameLib.efe_draw_slide_x[i], ox + i * 20 + 13, (gameLib.efe_draw_st_time - gameLib.efe_draw_time + 1) * gameLib.efe_draw_slide_spd[i] + 8, 7);
				}
			}
			for (i = 1; i < 32; i += 2) {
				if (i < 16) {
					this._fillRect(ox + areaWd + (int)gameLib.efe_draw_slide_x[i] * -1 - (gameLib.efe_draw_st_time - gameLib.efe_draw_time + 1) * gameLib.efe_draw_slide_spd[i] - 8, i * 20, (gameLib.efe_draw_st_time - gameLib.efe_draw_time + 1) * gameLib.efe_draw_slide_spd[i] + 8, 7);
					this._fillRect(ox + areaWd + (int)gameLib.efe_draw_slide_x[i] * -1 - (gameLib.efe_draw_st_time - gameLib.efe_draw_time + 1) * gameLib.efe_draw_slide_spd[i] - 4, i * 20 + 7, (gameLib.efe_draw_st_time - gameLib.efe_draw_time + 1) * gameLib.efe_draw_slide_spd[i] + 4, 7);
					this._fillRect(ox + areaWd + (int)gameLib.efe_draw_slide_x[i] * -1 - (gameLib.efe_draw_st_time - gameLib.efe_draw_time + 1) * gameLib.efe_draw_slide_spd[i], i * 20 + 14, (gameLib.efe_draw_st_time - gameLib.efe_draw_time + 1) * gameLib.efe_draw_slide_spd[i], 6);
				} else {
					this._fillRect(ox + areaWd + (int)gameLib.efe_draw_slide_x[i] * -1 - (gameLib.efe_draw_st_time - gameLib.efe_draw_time + 1) * gameLib.efe_draw_slide_spd[i], i * 20, (gameLib.efe_draw_st_time - gameLib.efe_draw_time + 1) * gameLib.efe_draw_slide_spd[i], 6);
					this._fillRect(ox + areaWd + (int)gameLib.efe_draw_slide_x[i] * -1 - (gameLib.efe_draw_st_time - gameLib.efe_draw_time + 1) * gameLib.efe_draw_slide_spd[i] - 4, i * 20 + 6, (gameLib.efe_draw_st_time - gameLib.efe_draw_time + 1) * gameLib.efe_draw_slide_spd[i] + 4, 7);
					this._fillRect(ox + areaWd + (int)gameLib.efe_draw_slide_x[i] * -1 - (gameLib.efe_draw_st_time - gameLib.efe_draw_time + 1) * gameLib.efe_draw_slide_spd[i] - 8, i * 20 + 13, (gameLib.efe_draw_st_time - gameLib.efe_draw_time + 1) * gameLib.efe_draw_slide_spd[i] + 8, 7);
				}
			}
			break;
		case 19:
			this.__setColor(gameLib, 0);
			for (i = 0; i < 32; i += 2) {
				if (i < 16) {
					// Reverse of type 20: rows start wider than the area (areaWd + 120, or 840
					// from the right) and retreat as elapsed ticks times the row speed grows.
					this._fillRect(ox + (int)gameLib.efe_draw_slide_x[i], i * 20, areaWd + 120 - (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_slide_spd[i] + 8, 7);
					this._fillRect(ox + (int)gameLib.efe_draw_slide_x[i], i * 20 + 7, areaWd + 120 - (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_slide_spd[i] + 4, 7);
					this._fillRect(ox + (int)gameLib.efe_draw_slide_x[i], i * 20 + 14, areaWd + 120 - (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_slide_spd[i], 6);
				} else {
					this._fillRect(ox + (int)gameLib.efe_draw_slide_x[i], i * 20, areaWd + 120 - (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_slide_spd[i], 6);
					this._fillRect(ox + (int)gameLib.efe_draw_slide_x[i], i * 20 + 6, areaWd + 120 - (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_slide_spd[i] + 4, 7);
					this._fillRect(ox + (int)gameLib.efe_draw_slide_x[i], i * 20 + 13, areaWd + 120 - (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_slide_spd[i] + 8, 7);
				}
			}
			for (i = 1; i < 32; i += 2) {
				if (i < 16) {
					this._fillRect(ox - 120 + (int)gameLib.efe_draw_slide_x[i] * -1 + (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_slide_spd[i], i * 20, 840 - (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_slide_spd[i], 7);
					this._fillRect(ox - 120 + (int)gameLib.efe_draw_slide_x[i] * -1 + (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_slide_spd[i] + 4, i * 20 + 7, 840 - (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_slide_spd[i] - 4, 7);
					this._fillRect(ox - 120 + (int)gameLib.efe_draw_slide_x[i] * -1 + (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_slide_spd[i] + 8, i * 20 + 14, 840 - (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_slide_spd[i] - 8, 6);
				} else {
					this._fillRect(ox - 120 + (int)gameLib.efe_draw_slide_x[i] * -1 + (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_slide_spd[i] + 8, i * 20, 840 - (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_slide_spd[i] - 8, 6);
					this._fillRect(ox - 120 + (int)gameLib.efe_draw_slide_x[i] * -1 + (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_slide_spd[i] + 4, i * 20 + 6, 840 - (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_slide_spd[i] - 4, 7);
					this._fillRect(ox - 120 + (int)gameLib.efe_draw_slide_x[i] * -1 + (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_slide_spd[i], i * 20 + 13, 840 - (gameLib.efe_draw_st_time - gameLib.efe_draw_time) * gameLib.efe_draw_slide_spd[i], 7);
				}
			}
			break;
		case 21:
			// Zoom moves linearly from the start value in para_fix[0] by next_bg per elapsed tick.
			this.layer_zoom[1] = (float)gameLib.efe_para_fix[0] / 65536.0f + (float)gameLib.efe_draw_next_bg / 65536.0f * (float)(gameLib.efe_draw_st_time - gameLib.efe_draw_time);
			break;
		case 22:
			// One frame of the sequence per two ticks: frames 1–7 pick a 256 by 128 cell from
			// image 39, two cells per row, stretched over the area; from frame 8 the full 720 by
			// 480 screen is black, and frame 0 draws nothing.
			work = (gameLib.efe_draw_st_time - gameLib.efe_draw_time) / 2;
			if (work >= 1) {
				if (work < 8) {
					this.SprReqSubF(this.shared_data.all_img[39], ox, oy, work % 2 * 256, work / 2 * 128, 256, 128, 0, 0, (float)(areaWd + 2) / 256.0f, (float)(areaHt + 2) / 128.0f, 0, -1, 0, 100, 100);
				} else {
					this.__setColor(gameLib, 0);
					this._fillRect(0, 0, 720, 480);
				}
			}
			break;
		}
	}
	/// <summary>
	/// Advances the active effect by one tick and returns true on the tick it ends. On the first
	/// tick of effects that begin with the screen covered it clears scr_flg[59]; on the last tick
	/// of effects that end covered it sets scr_flg[59] (3 for the white fade, 1 otherwise). It then
	/// drives the wait phases begun by efe_wait_set and any queued game phase change.
	/// </summary>
	private bool disp_efe_ctrl(gameSystem.GameLib gameLib) {
		bool flag = false;
		if (gameLib.efe_draw_time == gameLib.efe_draw_st_time && (gameLib.efe_draw_flg == 2 || gameLib.efe_draw_flg == 4 || gameLib.efe_draw_flg == 8 || gameLib.efe_draw_flg == 11 || gameLib.efe_draw_flg == 13 || gameLib.efe_draw_flg == 15 || gameLib.efe_draw_flg == 19)) {
			gameLib.scr_flg[59] = (sbyte)0;
			if (gameLib.scr_flg[177] == 2) {
				gameLib.scr_flg[177] = (sbyte)0;
			}
		}
		// efe_draw_time must be decremented after the first-tick test above, since that test
		// compares it with efe_draw_st_time.
		gameLib.efe_draw_time -= 1;
		if (gameLib.efe_draw_time == 0) {
			flag = true;
			if (gameLib.efe_draw_flg == 3 || gameLib.efe_draw_flg == 6 || gameLib.efe_draw_flg == 5 || gameLib.efe_draw_flg == 9 || gameLib.efe_draw_flg == 12 || gameLib.efe_draw_flg == 14 || gameLib.efe_draw_flg == 16 || gameLib.efe_draw_flg == 20 || gameLib.efe_draw_flg == 22) {
				gameLib.not_flip_cnt = 1;
				if (gameLib.efe_draw_flg != 16) {
					gameLib.scr_flg[59] = (sbyte)1;
				} else {
					gameLib.scr_flg[59] = (sbyte)3;
				}
			} else {
				if (gameLib.efe_draw_flg == 21) {
					// The zoom snaps to the exact target so rounding in the per-tick steps does
					// not remain.
					this.layer_zoom[1] = (float)gameLib.efe_draw_spd / 100.0f;
					if (gameLib.efe_draw_spd == 100) {
						this.zoom_normal_flg = (byte)1;
					}
				}
			}
			// Bit 128 marks the effect as finished while keeping its type in the low 7 bits, as
			// the & 127 test below relies on.
			gameLib.efe_draw_flg |= 128;
			if (gameLib.game_end_flg <= 1) {
				// Phase 1 (closing iris) ends by performing any pending warp, marked by
				// efe_wait_worp_x not being -1, then opens the iris again through phase 3 when
				// scr_hensu[6] is 0. The end of phase 3 clears the effect entirely.
				if (gameLib.efe_wait_pha == 1) {
					gameLib.efe_wait_pha = 2;
					if (gameLib.efe_wait_worp_x != -1) {
						chara_worp(gameLib, gameLib.efe_wait_worp_x, gameLib.efe_wait_worp_y, gameLib.efe_wait_worp_muki);
						gameLib.efe_wait_worp_x = -1;
					}
					if (gameLib.scr_hensu[6] == 0) {
						this.efe_wait_set(gameLib, 3);
					}
				} else {
					if (gameLib.efe_wait_pha == 3) {
						gameLib.efe_wait_pha = 0;
						gameLib.efe_draw_flg = 0;
					}
				}
				if (gameLib.efe_end_next_pha > 0) {
					gameLib.gamPha = gameLib.efe_end_next_pha;
					gameLib.efe_end_next_pha = -1;
					// A finished fade to black (type 14) is followed by a fade back in over 10
					// ticks.
					if ((gameLib.efe_draw_flg & 127) == 14) {
						this.efe_set(gameLib, 13, 5, 0, 0, 0);
					}
				}
			}
		}
		return flag;
	}
	/// <summary>
	/// Starts an iris effect centred on the player's on-screen position. pha 1 closes it and sets
	/// wait phase 1, pha 3 opens it and sets phase 3, pha 4 closes it without a phase; other values
	/// only compute the position.
	/// </summary>
	private void efe_wait_set(gameSystem.GameLib gameLib, int pha) {
		int posX;
		int posY;
		// When scr_hensu[290] is positive, the list at scr_hensu[291…] is searched from that index
		// down for the player's entry, and that entry's scroll and offset give the position;
		// otherwise the main scroll and v2_scr_chr's position are used.
		if (gameLib.scr_hensu[290] > 0) {
			int plyIdx = gameLib.plyIdx;
			int scrIdx;
			for (scrIdx = (int)gameLib.scr_hensu[290]; scrIdx >= 0 && (int)gameLib.scr_hensu[291 + scrIdx] != plyIdx; scrIdx--) {
			}
			posX = (int)(gameLib.gchr_x[plyIdx] - gameLib.v2_scr_x[scrIdx] + 32 + (int)gameLib.v2_scr_ofs_x[scrIdx]);
			posY = (int)(gameLib.gchr_y[plyIdx] - gameLib.v2_scr_y[scrIdx] + 32 + (int)gameLib.v2_scr_ofs_y[scrIdx]);
		} else {
			posX = (int)(gameLib.gchr_x[(int)gameLib.v2_scr_chr] - gameLib.scr_now_x + 32);
			posY = (int)(gameLib.gchr_y[(int)gameLib.v2_scr_chr] - gameLib.scr_now_y + 32);
		}
		switch (pha) {
		case 1: {
			gameLib.efe_wait_pha = 1;
			this.efe_set(gameLib, 12, 4, posX, posY, 0);
			break;
		}
		case 3: {
			gameLib.efe_wait_pha = 3;
			this.efe_set(gameLib, 11, 4, posX, posY, 0);
			break;
		}
		case 4: {
			this.efe_set(gameLib, 12, 4, posX, posY, 0);
			break;
		}
		}
	}
	/// <summary>
	/// Returns the first event in table row chk_num whose flag scr_flg[230 + event] is still 0 and
	/// whose conditions all hold, or 9999 if none does. Each entry is an event number followed by
	/// condition words; a negative event number ends the row.
	/// </summary>
	private short chk_event(gameSystem.GameLib gameLib, int place, int chk_num) {
		short[][][] table = this.eve_field_map_tbl;
		int entryCount = (table[chk_num]).Length;
		short result = 9999;
		for (short entryIdx = 0; entryIdx < entryCount; entryIdx += 1) {
			short eventNo = (table[chk_num][(int)entryIdx])[0];
			if (eventNo < 0) {
				break;
			}
			if ((int)gameLib.scr_flg[230 + eventNo] == 0) {
				short blocked = 0;
				if ((table[chk_num][(int)entryIdx]).Length > 1) {
					short condIdx = 1;
					int condCount = (table[chk_num][(int)entryIdx]).Length;
					while (condIdx < condCount) {
						// A condition word keeps its kind in the top 7 bits and a target index in
						// the low 9 bits; kinds with any bit of 32256 set read the next word as
						// the value. The words 8197, 3 mean kind 8192 on scr_flg[5] with value 3.
						short condKind = (short)((int)(table[chk_num][(int)entryIdx])[(int)condIdx] & 65024);
						short condTarget = (short)((int)(table[chk_num][(int)entryIdx])[(int)condIdx] & 511);
						short condValue = 0;
						if ((condKind & 32256) != 0) {
							condIdx += 1;
							condValue = (table[chk_num][(int)entryIdx])[(int)condIdx];
						}
						// Kinds hold when: 4096 flag < value, 8192 flag >= value, 512 variable >=
						// value, 1024 variable == value, 2048 variable <= value, 16384 items held
						// >= value. Unknown kinds never block.
						switch (condKind) {
						case 4096: {
							if (gameLib.scr_flg[condTarget] >= condValue) {
								blocked = 1;
							}
						}
						break;
						case 8192: {
							if (gameLib.scr_flg[condTarget] < condValue) {
								blocked = 1;
							}
						}
						break;
						case 512: {
							if (gameLib.scr_hensu[(int)condTarget] < condValue) {
								blocked = 1;
							}
						}
						break;
						case 1024: {
							if (gameLib.scr_hensu[(int)condTarget] != condValue) {
								blocked = 1;
							}
						}
						break;
						case 2048: {
							if (gameLib.scr_hensu[(int)condTarget] > condValue) {
								blocked = 1;
							}
						}
						break;
						case 16384: {
							short haveNum = (short)get_have_item_num(gameLib, condTarget, 0);
							if (haveNum < condValue) {
								blocked = 1;
							}
						}
						break;
						}
						// The first failed condition stops the scan of this entry, so later
						// conditions are not read.
						if (blocked != 0) {
							break;
						}
						condIdx += 1;
					}
				}
				if (blocked == 0) {
					result = eventNo;
					break;
				}
			}
		}
		return result;
	}
	private void item_soubi(gameSystem.GameLib gameLib, int mode, int item_no, int soubi_chr, int ini_soubi, int hp_mode) {
		this.item_soubi_sub(gameLib, mode, item_no, soubi_chr, ini_soubi, hp_mode, 0);
	}
	/// <summary>
	/// Puts item_no, or ini_soubi when that is 0 or more, in the equipment slot for mode of
	/// character soubi_chr, then recalculates stats through all_stat_add. 9999 empties the slot,
	/// stored as -1. With list_mode 0 the stock counts are updated: the removed item goes back to
	/// stock, and an item not given by ini_soubi is taken from it.
	/// </summary>
	private void item_soubi_sub(gameSystem.GameLib gameLib, int mode, int item_no, int soubi_chr, int ini_soubi, int hp_mode, int list_mode) {
		int itemType = this.item_type_tbl[(int)this.soubi_type_tbl[mode]];
		// Calls must stay paired: the slot index is read after get_party_soubi_idx for soubi_chr,
		// and restore_party_soubi_idx runs at the end on every path.
		backup_party_soubi_idx(gameLib);
		get_party_soubi_idx(gameLib, soubi_chr);
		int equipNo;
		if (ini_soubi >= 0) {
			equipNo = ini_soubi;
		} else {
			equipNo = item_no;
		}
		int prevEquip = (int)gameLib.scr_hensu[(int)this.party_soubi_idx_tbl[mode]];
		if (equipNo == 9999) {
			gameLib.scr_hensu[(int)this.party_soubi_idx_tbl[mode]] = (short)(-1);
		} else {
			gameLib.scr_hensu[(int)this.party_soubi_idx_tbl[mode]] = (short)equipNo;
		}
		if (itemType == 4) {
			ace_soubi_hensu_chk(gameLib);
		}
		all_stat_add(gameLib, soubi_chr, hp_mode);
		if (list_mode == 0) {
			if (prevEquip >= 0) {
				gameLib.scr_flg[660 + prevEquip]++;
			}
			if (ini_soubi < 0 && equipNo != 9999) {
				gameLib.scr_flg[660 + equipNo]--;
			}
		}
		restore_party_soubi_idx(gameLib);
	}
	/// <summary>
	/// Returns the weapon strength for items 115–174 or armour defence for items 175–244, indexed
	/// from each range's start; item 120 reads wep_str_tbl[5]. Other items give 0.
	/// </summary>
	private int get_soubi_dat(gameSystem.GameLib gameLib, int item_no) {
		int value = 0;
		if (item_no >= 115 && item_no < 175) {
			value = (int)this.wep_str_tbl[item_no - 115];
		} else {
			if (item_no >= 175 && item_no < 245) {
				value = (int)this.amr_def_tbl[item_no - 175];
			}
		}
		return value;
	}
}
