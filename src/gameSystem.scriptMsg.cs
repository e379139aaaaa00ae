public partial class gameSystem {
	/// <summary>
	/// Searches the script forward from start for a label marker: the position that chk_scr_dat
	/// returns for code 92, followed by ASCII digits and a 0 byte. It returns the index just past
	/// that 0 byte, or -1 if chk_scr_dat goes negative first. A label matches if its number equals
	/// chknum or is 9999, so 9999 matches any request. Example: marker at p, digits "12", 0 at p+3,
	/// chknum 12 gives p+4. scr_now_chk_msg holds the matched number, or -1 if none matched.
	/// </summary>
	private int chk_scr_msg(GameLib app, int start, int chknum) {
		int num;
		int num2 = -1;
		int num3;
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(string.Empty);
		app.scr_now_chk_msg = -1;
		// A negative start is masked to its low 16 bits before the search.
		if (start < 0) {
			start &= 65535;
		}
		do {
			start = chk_scr_dat(app, start, (int)92);
			if (start >= 0) {
				num = 1;
				stringBuilder.Length = 0;
				bool flag = false;
				do {
					// Reads ASCII digits '0'..'9' after the marker. The first other byte ends the
					// label and is left in num3.
					num3 = get_scr_code(app, start + num, 0);
					if (num3 >= 48 && num3 <= 57) {
						stringBuilder.Append((char)num3);
						num++;
					} else {
						flag = true;
					}
				} while (!flag);
				// A label counts only when a 0 byte ends the digits. An empty digit run makes
				// int.Parse throw, so it is read as label 0.
				if (num3 == 0) {
					try {
						num3 = int.Parse(stringBuilder.ToString());
					} catch (System.Exception) {
						num3 = 0;
					}
					if (num3 == chknum || num3 == 9999) {
						num2 = start + num + 1;
						app.scr_now_chk_msg = num3;
					}
				}
				// Steps past this marker so the next chk_scr_dat call does not return it again.
				start++;
			}
		}
		while (!((num2 != -1) || (start < 0)));
		return num2;
	}

	/// <summary>
	/// Reads one name=value pair per call from script bytes, using a small state machine. State 0
	/// waits for '(' or ','. State 1 takes the name up to '=' into get_cmd. State 2 takes text up
	/// to ',' or ')' and passes it to str_num_get for get_dat. State 3, after ')', looks for '\' or
	/// '('. It returns 0 when another pair follows and 1 when a '\' closes the list. str_num_idx is
	/// left on the delimiter where the next call begins. Example: "(G=3,P=1)\" gives G,3,0 and then
	/// P,1,1.
	/// </summary>
	private int cmd_dat_get(GameLib app, sbyte[] str, int idx) {
		string @string = string.Empty;
		int pos;
		app.str_num_idx = (pos = idx);
		app.str_end_cod = '\0';
		int num = 0;
		int num2 = 1;
		while (num < 4) {
			sbyte b = str[idx];
			int num3 = num;
			if (num3 != 0) {
				if (num3 != 1) {
					if (num3 != 2) {
						if (num3 == 3) {
							if (b == 92) {
								app.str_num_idx = idx;
								num = 4;
							} else if (b == 40) {
								app.str_num_idx = idx;
								num = 4;
								num2 = 0;
							}
						}
					} else if (b == 44 || b == 41) {
							// The length includes the delimiter, which str_num_get is told to stop
							// at through ",)".
							@string = sjis_to_unicode(str, pos, idx - pos + 1);
							app.get_dat = str_num_get(app, @string, 0, ",)");
							if (b == 44) {
								app.str_num_idx = idx;
								num2 = 0;
								num = 4;
							} else {
								num = 3;
							}
						}
				} else if (b == 61) {
					app.get_cmd = sjis_to_unicode(str, pos, idx - pos);
					pos = idx + 1;
					num = 2;
				}
			} else {
				// pos++ runs on every state-0 byte. After a '(' or ',' it therefore points one
				// byte past that delimiter, where the name starts.
				if (b == 40 || b == 44) {
					pos = idx;
					num = 1;
				}
				pos++;
			}
			idx++;
		}
		return num2;
	}

	/// <summary>
	/// Runs one parameter block from the script at scr_msg_idx, calling cmd_dat_get until it
	/// returns 1. Each name sets a game or battle value. Afterwards the index sits on the closing
	/// '\'.
	/// </summary>
	private void msg_game_set(GameLib app) {
		btl_wait_jyoken_reset(app);
		app.scr_msg_idx++;
		app.scr_hensu[276] = 2;
		int num = 0;
		while (num == 0) {
			num = cmd_dat_get(app, app.scr_data, app.scr_msg_idx);
			// Branch order matters for wait entries. W moves to a new slot, and any D, C or L
			// after it fills that same slot.
			if (app.get_cmd == "G") {
				app.scr_hensu[277] = (short)app.get_dat;
			} else if (app.get_cmd == "P") {
				app.scr_hensu[317] = (short)app.get_dat;
			} else if (app.get_cmd == "F") {
				app.scr_btl_field = (short)app.get_dat;
			} else if (app.get_cmd == "W") {
				app.scr_btl_wait_idx++;
				app.scr_btl_wait[app.scr_btl_wait_idx] = (short)app.get_dat;
			} else if (app.get_cmd == "D") {
				app.scr_btl_wait_dat[app.scr_btl_wait_idx] = app.get_dat;
			} else if (app.get_cmd == "C") {
				app.scr_btl_wait_chr[app.scr_btl_wait_idx] = (short)btl_chr_idx_get(app, app.get_dat);
			} else if (app.get_cmd == "L") {
				app.scr_btl_wait_label[app.scr_btl_wait_idx] = app.get_dat;
			} else if (app.get_cmd == "K" || app.get_cmd == "TOP" || app.get_cmd == "NXT") {
				// Only values 210..223 are placed. The slot is 0 for K/TOP and 1 for NXT, plus one
				// more when btl_pha is 5.
				if (210 <= app.get_dat && app.get_dat <= 223) {
					int btl_que_chr_pos_ini;
					btl_que_chr_pos_ini = btl_chr_idx_get(app, app.get_dat);
					int num3 = 0;
					if (app.get_cmd == "NXT") {
						num3 = 1;
					}
					if (app.btl_pha == 5) {
						num3++;
					}
					app.btl_que_chr_pos_ini[num3] = btl_que_chr_pos_ini;
					btl_que_chr_pos_set(app, btl_que_chr_pos_ini, num3);
				}
			} else if (app.get_cmd == "COM") {
				switch (app.get_dat) {
				case 4:
					app.btl_tut_flg = 1;
					app.scr_btl_sakusen_lock = 1;
					break;
				case 2:
					app.scr_btl_sakusen_lock = 1;
					break;
				case 9:
					app.btl_tut_flg = 0;
					app.scr_btl_sakusen_lock = 0;
					break;
				case 3:
					app.scr_btl_sakusen_lock = 0;
					break;
				case 5:
				case 6:
					app.btl_last_flg = (short)app.get_dat;
					break;
				case 7:
					app.que_irekae_lock = 1;
					break;
				}
			} else if (app.get_cmd == "US") {
				app.btl_skl_use_select = (short)app.get_dat;
			} else if (app.get_cmd == "ND") {
				int num4 = btl_chr_idx_get(app, app.get_dat);
				// ND, OD and SC set one bit per character index. The index is masked to 0..31 so
				// the shift stays inside an int.
				app.btl_chr_no_death |= 1 << (num4 & 0x1F);
			} else if (app.get_cmd == "OD") {
				int num5 = btl_chr_idx_get(app, app.get_dat);
				app.btl_chr_one_death |= 1 << (num5 & 0x1F);
			} else if (app.get_cmd == "EC") {
				int num6 = btl_chr_idx_get(app, app.get_dat);
				app.btl_end_chr = num6;
			} else if (app.get_cmd == "TGT") {
				int num7 = btl_chr_idx_get(app, app.get_dat);
				app.btl_eve_target = (short)num7;
			} else if (app.get_cmd == "SC") {
				int num8 = btl_chr_idx_get(app, app.get_dat);
				app.btl_menu_sel_chr |= 1 << (num8 & 0x1F);
			} else if (app.get_cmd == "TK0US") {
				app.toki_btl_skl_use_select[0] = (short)app.get_dat;
			} else if (app.get_cmd == "TK1US") {
				app.toki_btl_skl_use_select[1] = (short)app.get_dat;
			}
			app.scr_msg_idx = app.str_num_idx;
		}
		// The byte after the closing '\' decides what happens next. Value 75 skips both bytes and
		// keeps reading. Value 69 saves the index in scr_msg_idx_mem and sets scr_msg_idx to -1,
		// which next_msg_set treats as the end of the message and msg_jmp_chk undoes.
		int num9 = app.scr_data[app.scr_msg_idx + 1] & 0xFF;
		if (num9 == 75) {
			app.scr_msg_idx += 2;
		} else if (num9 == 69) {
				app.scr_msg_idx_mem = app.scr_msg_idx;
				app.scr_msg_idx = -1;
			}
		// The name window code is reset unless G set scr_hensu[277] to 5.
		if (app.scr_hensu[277] != 5) {
			app.name_win_cod = 999;
		}
		bup_set(app, 0, 3);
		app.sftKeyChg = 0;
		app.sftKeyChg2 = 0;
	}

	/// <summary>
	/// Turns a pending choice result or jump request into a move. If the target map equals
	/// scr_hensu[299], it moves within the script. Otherwise it schedules a warp to another map.
	/// </summary>
	private void msg_jmp_chk(GameLib app) {
		if (app.msg_if_jyoken != -1) {
			// A choice index of 0 or 1 becomes a jump only if it is below msg_if_jmp_cnt and its
			// label is positive. A nonzero label address chooses flag 3, a direct index, over flag
			// 1, a label search.
			if (app.msg_if_jyoken >= 0 && app.msg_if_jyoken <= 1 && app.msg_if_jyoken < app.msg_if_jmp_cnt && app.msg_if_jmp_lavel[app.msg_if_jyoken] > 0) {
				if (app.msg_if_jmp_lavel_adr[app.msg_if_jyoken] != 0) {
					app.msg_jmp_flg = 3;
				} else {
					app.msg_jmp_flg = 1;
				}
				app.msg_jmp_lavel = app.msg_if_jmp_lavel[app.msg_if_jyoken];
				app.msg_jmp_map = app.msg_if_jmp_map[app.msg_if_jyoken];
				app.msg_jmp_x = app.msg_if_jmp_x[app.msg_if_jyoken];
				app.msg_jmp_y = app.msg_if_jmp_y[app.msg_if_jyoken];
				app.msg_jmp_muki = app.msg_if_jmp_muki[app.msg_if_jyoken];
			}
			app.msg_if_jyoken = -1;
			// Choice input counters are cleared even when the choice does not lead to a jump.
			app.uin_cnt_max = (app.sel_idx = (app.uin_cnt = (app.uin_sindo = 0)));
		}
		if (app.msg_jmp_flg != 0) {
			// Labels 10000..10169 also act as event numbers 0..169. flg_eve_sys_set receives the
			// old scr_hensu[275] before it is replaced.
			int num = app.msg_jmp_lavel - 10000;
			if (num >= 0 && num < 170) {
				flg_eve_sys_set(app, (int)app.scr_hensu[275]);
				app.map_msg_eve = (app.scr_hensu[275] = (short)num);
			}
			app.scr_hensu[293] = (short)app.msg_jmp_lavel;
			if (app.msg_jmp_map == app.scr_hensu[299]) {
				// Restores the index that msg_game_set saved when it ended the message with -1.
				if (app.scr_msg_idx == -1) {
					app.scr_msg_idx = app.scr_msg_idx_mem;
				}
				if (app.msg_jmp_flg == 3) {
					// Flag 3 uses the label value itself as the script index. Flag 2 searches from
					// scr_hensu[306]. Any other flag searches forward from the current index.
					app.scr_msg_idx = app.msg_jmp_lavel;
				} else if (app.msg_jmp_flg == 2) {
						app.scr_msg_idx = chk_scr_msg(app, (int)app.scr_hensu[306], app.msg_jmp_lavel);
					} else {
						app.scr_msg_idx = chk_scr_msg(app, app.scr_msg_idx, app.msg_jmp_lavel);
					}
				if (app.msg_jmp_x >= 0) {
					// Jump coordinates are in tiles and are scaled by 64 for chara_worp. x is then
					// set to -1 so the warp happens only once.
					chara_worp(app, (short)(app.msg_jmp_x * 64), (short)(app.msg_jmp_y * 64), (sbyte)app.msg_jmp_muki);
					app.msg_jmp_x = -1;
				}
				app.scr_hensu[293] = 9999;
			} else {
				// On another map the jump only fills the worp fields and flags, and the map change
				// happens elsewhere.
				app.scr_hensu[6] = 6;
				app.worpPosX = app.msg_jmp_x * 64;
				app.worpPosY = app.msg_jmp_y * 64;
				app.worpMuki = (sbyte)app.msg_jmp_muki;
				app.worpMap = app.msg_jmp_map;
				app.worpFlg = 2;
				app.mes_worp_flg = 1;
			}
			app.msg_jmp_flg = 0;
			app.uin_cnt_max = (app.sel_idx = (app.uin_cnt = (app.uin_sindo = 0)));
		}
	}

	/// <summary>
	/// Builds the shop list arrays, with mnuMax as the shared count. num 1 is buying, 2 selling, 7
	/// exchange and 9 the kakin_item_para list. Any other num leaves an empty list but still resets
	/// the cursor state.
	/// </summary>
	private void shop_menu_make(GameLib app, int num, int shop_no) {
		app.mnuMax = 0;
		app.scr_hensu[301] = (short)num;
		if (num == 1) {
			for (int i = 0; i < 115; i++) {
				// Three ID ranges are scanned in this order: 0..114, wep_list_idx_tbl, then
				// 175..294. An item qualifies if its bit for shop_no is set in item_shop_tbl and
				// its item_dat_tbl flags match scr_hensu[303]: mask 0xB0 for 0, mask 7 for 1.
				if ((item_shop_tbl[i] & 1 << shop_no) != 0 && ((app.scr_hensu[303] == 0 && (item_dat_tbl[i][0] & 0xB0) != 0) || (app.scr_hensu[303] == 1 && (item_dat_tbl[i][0] & 7) != 0))) {
					app.menu_one_page_data[app.mnuMax] = item_nam_tbl[i];
					app.shop_item_list[app.mnuMax] = (short)i;
					app.shop_price_list[app.mnuMax] = item_price_tbl[i];
					app.shop_buy_num_list[app.mnuMax] = 0;
					app.mnuMax++;
				}
			}
			for (int j = 0; j < wep_list_idx_tbl.Length; j++) {
				if ((item_shop_tbl[(int)wep_list_idx_tbl[j]] & 1 << shop_no) != 0 && ((app.scr_hensu[303] == 0 && (item_dat_tbl[(int)wep_list_idx_tbl[j]][0] & 0xB0) != 0) || (app.scr_hensu[303] == 1 && (item_dat_tbl[(int)wep_list_idx_tbl[j]][0] & 7) != 0))) {
					app.menu_one_page_data[app.mnuMax] = item_nam_tbl[(int)wep_list_idx_tbl[j]];
					app.shop_item_list[app.mnuMax] = wep_list_idx_tbl[j];
					app.shop_price_list[app.mnuMax] = item_price_tbl[(int)wep_list_idx_tbl[j]];
					app.shop_buy_num_list[app.mnuMax] = 0;
					app.mnuMax++;
				}
			}
			for (int k = 175; k < 295; k++) {
				if ((item_shop_tbl[k] & 1 << shop_no) != 0 && ((app.scr_hensu[303] == 0 && (item_dat_tbl[k][0] & 0xB0) != 0) || (app.scr_hensu[303] == 1 && (item_dat_tbl[k][0] & 7) != 0))) {
					app.menu_one_page_data[app.mnuMax] = item_nam_tbl[k];
					app.shop_item_list[app.mnuMax] = (short)k;
					app.shop_price_list[app.mnuMax] = item_price_tbl[k];
					app.shop_buy_num_list[app.mnuMax] = 0;
					app.mnuMax++;
				}
			}
			app.shop_mode = 0;
			app.shop_all_price = 0;
			app.selSubMnu = 0;
			app.menu_title = "購入";
		} else if (num == 2) {
				app.selGrp = 0;
				app.selOdr = 0;
				for (int l = 0; l < 115; l++) {
					// Owned items are found through scr_flg[660 + id]. The sell price is half the
					// table price with integer division, so 75 sells for 37. A negative table
					// price becomes -1.
					if (app.scr_flg[660 + l] != 0) {
						app.menu_one_page_data[app.mnuMax] = item_nam_tbl[l];
						app.shop_item_list[app.mnuMax] = (short)l;
						if (item_price_tbl[l] >= 0) {
							app.shop_price_list[app.mnuMax] = item_price_tbl[l] / 2;
						} else {
							app.shop_price_list[app.mnuMax] = -1;
						}
						app.shop_buy_num_list[app.mnuMax] = 0;
						app.mnuMax++;
					}
				}
				for (int m = 0; m < wep_list_idx_tbl.Length; m++) {
					if (app.scr_flg[660 + wep_list_idx_tbl[m]] != 0) {
						app.menu_one_page_data[app.mnuMax] = item_nam_tbl[(int)wep_list_idx_tbl[m]];
						app.shop_item_list[app.mnuMax] = wep_list_idx_tbl[m];
						if (item_price_tbl[(int)wep_list_idx_tbl[m]] >= 0) {
							app.shop_price_list[app.mnuMax] = item_price_tbl[(int)wep_list_idx_tbl[m]] / 2;
						} else {
							app.shop_price_list[app.mnuMax] = -1;
						}
						app.shop_buy_num_list[app.mnuMax] = 0;
						app.mnuMax++;
					}
				}
				for (int n = 175; n < 295; n++) {
					if (app.scr_flg[660 + n] != 0) {
						app.menu_one_page_data[app.mnuMax] = item_nam_tbl[n];
						app.shop_item_list[app.mnuMax] = (short)n;
						if (item_price_tbl[n] >= 0) {
							app.shop_price_list[app.mnuMax] = item_price_tbl[n] / 2;
						} else {
							app.shop_price_list[app.mnuMax] = -1;
						}
						app.shop_buy_num_list[app.mnuMax] = 0;
						app.mnuMax++;
					}
				}
				// scr_flg[600..635] marks the 36 items with IDs 295..330.
				for (int num2 = 0; num2 < 36; num2++) {
					if (app.scr_flg[600 + num2] != 0) {
						app.shop_item_list[app.mnuMax] = (short)(num2 + 295);
						app.menu_one_page_data[app.mnuMax] = item_nam_tbl[(int)app.shop_item_list[app.mnuMax]];
						if (item_price_tbl[(int)app.shop_item_list[app.mnuMax]] >= 0) {
							app.shop_price_list[app.mnuMax] = item_price_tbl[(int)app.shop_item_list[app.mnuMax]] / 2;
						} else {
							app.shop_price_list[app.mnuMax] = -1;
						}
						app.shop_buy_num_list[app.mnuMax] = 0;
						app.mnuMax++;
					}
				}
				app.shop_mode = 1;
				app.shop_all_price = 0;
				app.sftKeyChg2 = 30;
				app.menu_title = "売却";
			} else if (num == 7) {
					// item_guild_shop_tbl holds pairs of price then item ID. While scr_hensu[90]
					// is 0, only the first 50 pairs are listed.
					int num3 = item_guild_shop_tbl.Length / 2;
					if (app.scr_hensu[90] == 0) {
						num3 = 50;
					}
					for (int num4 = 0; num4 < num3; num4++) {
						app.menu_one_page_data[app.mnuMax] = item_nam_tbl[(int)item_guild_shop_tbl[num4 * 2 + 1]];
						app.shop_item_list[app.mnuMax] = item_guild_shop_tbl[num4 * 2 + 1];
						app.shop_price_list[app.mnuMax] = item_guild_shop_tbl[num4 * 2];
						app.shop_buy_num_list[app.mnuMax] = 0;
						app.mnuMax++;
					}
					app.shop_mode = 4;
					app.shop_all_price = 0;
					app.menu_title = "交換";
				} else if (num == 9) {
						int length = kakin_item_para.GetLength(0);
						for (int num5 = 0; num5 < length; num5++) {
							app.menu_one_page_data[app.mnuMax] = item_nam_tbl[(int)kakin_item_para[num5, 2]];
							app.shop_item_list[app.mnuMax] = kakin_item_para[num5, 2];
							app.shop_price_list[app.mnuMax] = kakin_item_para[num5, 0];
							app.shop_buy_num_list[app.mnuMax] = 0;
							app.mnuMax++;
						}
						app.shop_mode = 8;
						app.shop_all_price = 0;
						app.selSubMnu = 0;
						// scr_hensu[301] is reset to 0 here, replacing the 9 written at the start
						// of the method.
						app.scr_hensu[301] = 0;
						analytics_item_init();
						app.menu_title = "購入";
					}
		app.shop_sel_flg = 0;
		app.shop_sel_wait = 0;
		app.menu_csr = 0;
		app.menu_idx_start = 0;
		app.player_max = (sbyte)get_party_num(app);
		menu_flick_init(app);
	}

	/// <summary>
	/// Called to move past the current message. When scr_msg_wait is nonzero it clears the message
	/// state. When scr_msg_idx is -1 it also tears down the event scene. It then runs the warp and
	/// jump checks in that order.
	/// </summary>
	private void next_msg_set(GameLib app, int snd_flg) {
		app.scr_voice_req_flg_bk = app.scr_voice_req_flg;
		app.scr_voice_req_flg = (app.scr_bgm_req_flg = (app.scr_snd_req_flg = 0));
		app.mes_vib_flg = 0;
		app.mes_gold_flg = 0;
		app.mes_medal_flg = 0;
		app.mes_clear_save_flg = 0;
		app.mes_kakin_point_flg = 0;
		app.bup_not_clr = false;
		if (!app.mov_next_flg) {
			app.efe_draw_flg = 0;
			app.efe_draw_key_wait = 0;
		}
		app.msg_null_flg = 1;
		// With no wait pending, the only step left is dropping a positive message speed back to 0.
		if (app.scr_msg_wait == 0) {
			if (app.scr_msg_spd > 0) {
				app.scr_msg_spd = 0;
			}
		} else {
			if (app.gamPha == 13) {
				app.joy_wait = 3L;
			} else {
				app.not_flip_cnt = 2;
			}
			app.mes_fuki_bit = 0;
			app.mes_flg_bit = (app.mes_hen_bit = (app.mes_befe_bit = (app.item_set_flg = (app.item_clr_flg = (app.top_msg_set_flg = (app.tefe_set_flg = 0))))));
			app.mes_flg_hen_rnd_bit = (app.mes_flg_hen_rnd_cnt = 0);
			app.old_scr_msg_wait = 1;
			scr_msg_clr(app);
			if (app.scr_msg_idx == -1) {
				// -9 clears only the bit worth 8 in cptDrw. In the same way, -33 further down
				// clears only the bit worth 32.
				app.cptDrw &= -9;
				if (app.scr_hensu[7] == 0) {
					app.map_rewrite_flg = 1;
				}
				app.name_win_cod = 999;
				bup_set(app, 0, 3);
				app.scr_hensu[286] = 0;
				app.yad_plate_flg = 0;
				app.scr_msg_disp_up_flg = 0;
				app.scr_msg_win_put_flg = 0;
				fukidasi_ctrl(app, 253);
				app.scr_hensu[84] = -1;
				app.scr_msg_fuki_cancel_flg = 0;
				app.scr_msg_fuki_pos_x = 0;
				// The event character gets back its original facing only if it is not the player,
				// has neither 0xC0 flag bit set, and has an image number from 0 to 56.
				if (app.eve_chr_num != app.plyIdx && (app.gchr_flg[app.eve_chr_num] & 0xC0) == 0 && app.gchr_image_num[app.eve_chr_num] >= 0 && app.gchr_image_num[app.eve_chr_num] <= 56) {
					app.gchr_muki[app.eve_chr_num] = app.gchr_make_muki[app.eve_chr_num];
				}
				if (app.gamPha == 10) {
					app.not_flip_cnt = 3;
					image_delete(app, 4);
				} else if (app.gamPha == 13) {
					ctl_img_free(app);
					if (shared_data.all_img[34] != -1) {
						image_delete(app, 34);
					}
					if (shared_data.all_img[8] != -1) {
						image_delete(app, 8);
					}
				}
				// If characters are still moving, scr_msg_wait becomes 3 instead of ending the
				// scene fully.
				if (app.move_chr_cnt > 0 && (app.move_aft_eve == -1 || app.move_chr_cnt > 1)) {
					app.scr_msg_wait = 3;
				} else {
					if (app.scr_flg[13] != 0) {
						app.scr_flg[13] = 0;
					}
				}
				app.scr_unprotect_flg = 0;
				shared_data.sys_window_flg &= -33;
				app.ply_next_pos_wait = 5;
				app.scr_hensu[318] = 0;
				// An automatic save runs here only when sp_chr_save_chk is nonzero and
				// scr_hensu[261] is 0.
				if (sp_chr_save_chk(app) != 0 && app.scr_hensu[261] == 0) {
					game_q_save_flg = 0L;
					game_save(app, now_get_game_time(app), 3);
				}
				app.player_walk_end_flg_bk = 0;
				app.player_walk_end_flg = 0;
				app.bk_talk_id = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 0);
				app.scr_voice_req_flg = 0;
				app.scr_tbox_msg_flg = 0;
				app.scr_msg_sel_center_cancel_flg = 0;
			}
			// msg_jmp_chk runs after the teardown, so a jump can restore scr_msg_idx from
			// scr_msg_idx_mem. scr_now_chk_msg is cleared after any label search it causes.
			mes_worp_chk(app);
			msg_jmp_chk(app);
			app.scr_now_chk_msg = -1;
		}
	}

	private void cptDraw_clr(GameLib app, bool bupNotClr) {
		// Clears the msgFlg bits from cptDrw. If bupNotClr is true it sets the bit worth 512.
		app.cptDrw &= ~app.msgFlg;
		if (bupNotClr) {
			app.cptDrw |= 512;
		}
	}

	/// <summary>
	/// Calls scr_go_sub while hiding key input under several countdowns. The caller's joyTrg and
	/// joyCnt are saved first and put back after. The masking therefore affects only scr_go_sub.
	/// </summary>
	private int scr_go(GameLib app, int mode) {
		// When drawing starts after a call with no drawing, input is hidden for the next 3 calls.
		if (app.scr_msg_draw_cnt_old == 0 && app.scr_msg_draw_cnt != 0) {
			app.spc_key_zero_cnt_time = 3;
		}
		int num;
		long num2 = app.joyTrg;
		long num3 = app.joyCnt;
		if (app.not_key_zero_cnt_time > 0) {
			app.not_key_zero_cnt_time--;
			// While nothing was drawn last call, this countdown is capped at 10.
			if (app.scr_msg_draw_cnt_old == 0 && app.not_key_zero_cnt_time > 10) {
				app.not_key_zero_cnt_time = 10;
			}
		}
		if (app.scr_msg_draw_cnt_old == 0) {
			if (app.not_scr_msg_draw_cnt < 2) {
				app.not_scr_msg_draw_cnt++;
			}
		} else {
			app.not_scr_msg_draw_cnt = 0;
		}
		num = app.scr_msg_put_cnt;
		// If no characters are placed yet and drawing happened within the last two calls, input is
		// hidden for 2 calls.
		if (app.scr_msg_put_cnt <= 0 && app.not_key_zero_cnt_time == 0 && app.not_scr_msg_draw_cnt < 2) {
			app.key_zero_cnt_time = 2;
		}
		if (app.key_zero_cnt_time > 0 || (app.scr_msg_draw_flg_cnt != 0 && app.scr_msg_draw_flg_cnt_max > 0)) {
			if (app.scr_msg_draw_flg_cnt_max > 0) {
				app.scr_msg_draw_flg_cnt_max--;
			}
			app.key_zero_cnt_time--;
			app.joyTrg = (app.joyCnt = 0L);
		}
		if (app.spc_key_zero_cnt_time > 0) {
			app.spc_key_zero_cnt_time--;
			app.joyTrg = (app.joyCnt = 0L);
		}
		if (app.msg_null_flg == 0 && msg_skip_wait > 0) {
			msg_skip_wait--;
			app.joyTrg = (app.joyCnt = 0L);
		}
		int result = scr_go_sub(app, mode);
		// If the text became complete during this call, msg_skip_wait grows by 2. This hides input
		// for two more calls while msg_null_flg is 0, so the press that completes the text is not
		// also read as a skip.
		if (num != app.scr_msg_cnt_max && app.scr_msg_put_cnt == app.scr_msg_cnt_max) {
			msg_skip_wait += 2;
		}
		// Marks the line as recorded once it is fully shown with a nonzero count. draw_chk is set
		// to 999 so this happens only once.
		if ((app.scr_msg_record == 0 || num != app.scr_msg_cnt_max) && app.scr_msg_put_cnt != 0 && app.scr_msg_put_cnt == app.scr_msg_cnt_max && app.scr_msg_draw_chk == 0) {
			app.scr_msg_record = 1;
			app.scr_msg_draw_chk = 999;
		}
		app.joyTrg = num2;
		app.joyCnt = num3;
		// The draw count is moved to the old value and zeroed. The next call then sees only what
		// was drawn after this one.
		app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt;
		app.scr_msg_draw_cnt = 0;
		return result;
	}
}
