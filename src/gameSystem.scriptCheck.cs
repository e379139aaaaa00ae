/*
 * Runs three follower sprites that trail the player, plus the helpers that read and run script
 * bytecode held in app.scr_data. fairy_init puts every follower on the player and empties an
 * eight-entry trail log. fairy_move_chk pushes the player's position and direction into that log
 * when the player moves or another trigger fires, then retargets each follower from an older
 * entry; fairy_draw turns a follower's world position into a screen position and picks its sprite.
 * scr_init clears message state and indexes label markers, which get_scr_code, chk_scr_dat and
 * scr_action_chk_sub use to resolve label references. scr_action_chk_sub walks condition/action
 * entries, using chk_flg, chk_hensu and chk_data for its tests and writing its results into shared
 * app fields.
 */
using UnityEngine;

public partial class gameSystem
{
	private void fairy_move_chk(gameSystem.GameLib app, int spd, int move_size)
	{
		// The incoming move_size value is discarded, so the newest trail entry always records a
		// distance of 0.
		move_size = 0;
		// Everything is gated by script flag 80; while it is clear the followers neither log nor
		// retarget.
		if (app.scr_flg[80] != 0)
		{
			// The trail advances when flag 37 is clear and the player's cell differs from
			// ply_old_x/ply_old_y, when sys_save[28] is 0 and cel_move_cnt is exactly 2, or
			// whenever fairy_end_flg is nonzero.
			if (((int)app.scr_flg[37] == 0 && (app.ply_old_x != app.gchr_object_x[(int)app.plyIdx] || app.ply_old_y != app.gchr_object_y[(int)app.plyIdx])) || ((app.sys_save[28] == 0 && (int)gameSystem.cel_move_cnt == 2) || app.fairy_end_flg != 0))
			{
				// With fairy_end_flg set the log is not shifted, so followers are retargeted from
				// the entries already stored.
				if (app.fairy_end_flg == 0)
				{
					// Shifts entries 0..2 into 1..3 and drops the old entry 3; slots 4..7 are not
					// touched here. Counting down copies each entry before it is overwritten.
					for (int i = 2; i >= 0; i--)
					{
						app.fairy_vec_log[i + 1] = app.fairy_vec_log[i];
						app.fairy_vec_dis[i + 1] = app.fairy_vec_dis[i];
						app.fairy_log_x[i + 1] = app.fairy_log_x[i];
						app.fairy_log_y[i + 1] = app.fairy_log_y[i];
					}
					app.fairy_log_x[0] = app.gchr_object_x[(int)app.plyIdx];
					app.fairy_log_y[0] = app.gchr_object_y[(int)app.plyIdx];
					app.fairy_vec_log[0] = (sbyte)this.chk_ply_move_dir(app);
					app.fairy_vec_dis[0] = move_size;
				}
				app.fairy_move_spd = (short)spd;
				// Follower i reads log entry i+1, so follower 0 trails the player by one logged
				// step and follower 2 by three.
				for (int i = 0; i < 3; i++)
				{
					// A direction of -1 marks an empty entry, as fairy_init leaves it; that
					// follower keeps its current target and facing.
					if (app.fairy_vec_log[1 + i] >= 0)
					{
						// The distance is consumed: it is cleared after reading, so the same
						// offset is not applied on the next update.
						move_size = app.fairy_vec_dis[i + 1];
						app.fairy_vec_dis[i + 1] = 0;
						if (move_size != 0)
						{
							// Codes 0..3 move the target +x, -y, -x and +y, measured from the
							// follower's current position. Example: a follower at x 100 with code
							// 2 and distance 16 gets target x 84.
							switch (app.fairy_vec_log[1 + i])
							{
							case 0:
								app.fairy_obj_x[i] = (short)(app.fairy_x[i] + (int)move_size);
								break;
							case 1:
								app.fairy_obj_y[i] = (short)(app.fairy_y[i] - (int)move_size);
								break;
							case 2:
								app.fairy_obj_x[i] = (short)(app.fairy_x[i] - (int)move_size);
								break;
							case 3:
								app.fairy_obj_y[i] = (short)(app.fairy_y[i] + (int)move_size);
								break;
							}
						}
						else if (app.fairy_log_x[i + 1] != -1)
						{
							// With no distance the follower heads for the exact player position
							// that was logged, as long as an x was recorded (not -1).
							app.fairy_obj_x[i] = (short)app.fairy_log_x[i + 1];
							app.fairy_obj_y[i] = (short)app.fairy_log_y[i + 1];
						}
						app.fairy_muki[i] = app.fairy_vec_log[1 + i];
						// The displayed facing follows the logical one, except while bit 1024 of
						// the player's gchr_flg is set or fairy_end_flg is 2.
						if ((app.gchr_flg[(int)app.plyIdx] & 1024) == 0 && app.fairy_end_flg != 2)
						{
							app.fairy_disp_muki[i] = app.fairy_muki[i];
						}
					}
				}
			}
		}
	}

	private void fairy_draw(gameSystem.GameLib app, int num)
	{
		int chrNo;
		int ptnIdx = 1;
		if (app.scr_flg[80] != 0)
		{
			// Screen position is world position minus scroll, plus the map write offsets (and the
			// stop offset on x), minus screen_ofx/screen_ofy.
			int x = app.fairy_x[num] - (int)app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - (int)this.screen_ofx;
			int y = app.fairy_y[num] - (int)app.scr_y + app.map_write_ofy - (int)this.screen_ofy;
			// gchr_z is held scaled by 4096; its whole-unit height raises the sprite on screen.
			y -= (int)(app.gchr_z[num] / 4096f);
			x += (int)app.gchr_ofs_x[(int)app.plyIdx];
			y += (int)app.gchr_ofs_y[(int)app.plyIdx];
			// trans_mode 0 and half-scale drawing hold only for this call; both are reset after
			// gchr_draw_chr.
			app.trans_mode = 0;
			this.chr_draw_scale_half_flg = 1;
			// The member id comes from a four-entry slot page chosen by scr_hensu[7943] (slot 7932
			// + page*4 + num). num2 is the start of that member's 130-value record in scr_hensu,
			// from 4001; id 3 gives 4391.
			int num2 = 4001 + (int)app.scr_hensu[7932 + (int)app.scr_hensu[7943] * 4 + num] * 130;
			int ptNum;
			// Ids 0..2 use pattern rows 82..84 with image 0, and ids 19 and up use rows from 93
			// with image 44. Ids 3..18 derive both from fields 21, 107 and 108 of their record.
			if ((int)app.scr_hensu[7932 + (int)app.scr_hensu[7943] * 4 + num] < 3)
			{
				// Column is direction*4 plus the player's animation counter divided by 6, so four
				// frames per direction, each held for six counts. Example: facing 2 and counter 13
				// give column 8+2=10.
				ptNum = (int)this.chr_ptn_tbl[82 + (int)app.scr_hensu[7932 + (int)app.scr_hensu[7943] * 4 + num]][app.fairy_disp_muki[num] * 4 + app.gchr_ptn_cnt[(int)app.plyIdx] / 2 / 3];
				chrNo = 0;
			}
			else if ((int)app.scr_hensu[7932 + (int)app.scr_hensu[7943] * 4 + num] >= 19)
			{
				ptNum = (int)this.chr_ptn_tbl[93 + ((int)app.scr_hensu[7932 + (int)app.scr_hensu[7943] * 4 + num] - 19)][app.fairy_disp_muki[num] * 4 + app.gchr_ptn_cnt[(int)app.plyIdx] / 2 / 3];
				chrNo = 44;
			}
			else
			{
				// Row is 82 plus (field21*2 + field107) mod 11. Image is ptn_img_tbl[field108*3 +
				// (field21*32 + field107*16)/176]. Example: fields 2, 1, 0 give row 87 and entry
				// (64+16)/176 = 0.
				ptNum = (int)this.chr_ptn_tbl[82 + ((int)app.scr_hensu[num2 + 21] * 2 + (int)app.scr_hensu[num2 + 107]) % 11][app.fairy_disp_muki[num] * 4 + app.gchr_ptn_cnt[(int)app.plyIdx] / 2 / 3];
				chrNo = this.ptn_img_tbl[(int)app.scr_hensu[num2 + 108] * 3 + ((int)app.scr_hensu[num2 + 21] * 16 * 2 + (int)app.scr_hensu[num2 + 107] * 16) / 176];
			}
			ptnIdx = 0;
			this.gchr_draw_chr(app, chrNo, x, y, (short)ptNum, 100, 100, ptnIdx, (int)(app.gchr_z[(int)app.plyIdx] / 4096f));
			app.trans_mode = 0;
			this.chr_draw_scale_half_flg = 0;
		}
	}

	/// <summary>
	/// Every follower's position and target are stacked on the player's gchr_x/gchr_y, facing the
	/// player's way. All eight log slots get -1, so fairy_move_chk treats them as empty until real
	/// steps are logged.
	/// </summary>
	private void fairy_init(gameSystem.GameLib app)
	{
		for (int i = 0; i < 3; i++)
		{
			app.fairy_obj_x[i] = (app.fairy_x[i] = (short)app.gchr_x[(int)app.plyIdx]);
			app.fairy_obj_y[i] = (app.fairy_y[i] = (short)app.gchr_y[(int)app.plyIdx]);
			app.fairy_disp_muki[i] = (app.fairy_muki[i] = (sbyte)app.gchr_muki[(int)app.plyIdx]);
			// fairy_stat and fairy_cnt are single shared values; they end as 4 and 0.
			app.fairy_stat = 4;
			app.fairy_cnt = 0;
			app.fairy_rot_cnt[i] = 0;
		}
		for (int i = 0; i < 8; i++)
		{
			app.fairy_vec_log[i] = -1;
			app.fairy_vec_dis[i] = -1;
			app.fairy_log_x[i] = -1;
			app.fairy_log_y[i] = -1;
		}
		// Seeds the reference position that fairy_move_chk compares against to detect a move.
		app.ply_old_x = (short)app.gchr_x[0];
		app.ply_old_y = (short)app.gchr_y[0];
	}

	/// <summary>
	/// Walks the 30 roster slots at scr_hensu[7901..7930], skipping negative (empty) ones, and caps
	/// field 106 of each member's record at 2. Smaller and negative values are left as they are.
	/// </summary>
	private void narabi_chk(gameSystem.GameLib app)
	{
		for (int i = 0; i < 30; i++)
		{
			if ((int)app.scr_hensu[7901 + i] >= 0)
			{
				int num = 4001 + (int)app.scr_hensu[7901 + i] * 130;
				if ((int)app.scr_hensu[num + 106] >= 2)
				{
					app.scr_hensu[num + 106] = 2;
				}
			}
		}
	}

	/// <summary>
	/// Resets message, input, choice and script-run state, then builds the label table for the
	/// script in scr_data; scr_size is its byte count.
	/// </summary>
	private void scr_init(gameSystem.GameLib app, int datIdx, int scr_size)
	{
		// scr_msg_clr reads scr_hensu[7] as it stands to choose the window position; scr_hensu[7]
		// is set to 0 only further down.
		this.scr_msg_clr(app);
		app.top_msg_set_cnt = 0;
		app.item_set_flg = 0;
		app.item_clr_cnt = 0;
		app.item_set_cnt = 0;
		app.item_clr_flg = 0;
		app.tefe_set_cnt = 0;
		app.top_msg_set_flg = 0;
		app.tefe_set_flg = 0;
		app.uin_cnt_max = (app.sel_idx = (app.uin_cnt = (app.uin_sindo = (app.uin_cnt_copy = 0))));
		app.scr_idx = -1;
		app.scr_msg_idx_mem = -1;
		app.scr_msg_idx = -1;
		app.scr_msg_wait_cnt = 0;
		app.scr_msg_wait = (app.old_scr_msg_wait = 0);
		app.scr_msg_spd = 0;
		app.mes_fuki_bit = 0;
		app.mes_fuki_cnt = 0;
		app.mes_flg_bit = (app.mes_hen_bit = (app.mes_befe_cnt = 0));
		app.mes_flg_cnt = (app.mes_hen_cnt = (app.mes_befe_bit = 0));
		app.mes_flg_hen_rnd_bit = (app.mes_flg_hen_rnd_cnt = 0);
		app.mes_vib_flg = (app.mes_medal_flg = (app.mes_gold_flg = 0));
		app.scr_bgm_req_flg = (app.scr_voice_req_flg = (app.scr_voice_req_flg_bk = (app.scr_snd_req_flg = 0)));
		app.mes_clear_save_flg = 0;
		app.mes_kakin_point_flg = 0;
		for (int i = 0; i < 100; i++)
		{
			app.tefe_lock_tbl[i] = -1;
		}
		app.tefe_lock_cnt = 0;
		for (int i = 0; i < 30; i++)
		{
			// 9999 in the first column marks a top-message slot as unused.
			app.top_msg_tbl[i][0] = 9999;
			app.top_msg[i] = string.Empty;
		}
		app.top_msg_tbl_cnt = 0;
		app.top_msg_flg = 0;
		app.top_msg_id = 0;
		app.mes_worp_flg = 0;
		app.msg_null_flg = 1;
		app.mini_map_wait = 0;
		this.txt_spd_chg(app);
		int num = scr_size;
		// The label table is cleared, so a label absent from this script resolves to offset 0.
		for (int i = 0; i < 200; i++)
		{
			app.scr_label[i] = 0;
		}
		for (int i = 0; i < 4; i++)
		{
			app.now_scr_msg[i] = string.Empty;
			app.save_now_scr_msg[i] = string.Empty;
			app.scr_keep_msg_line[i] = 0;
		}
		app.scr_keep_msg_idx2 = 0;
		// Scans for the 3-byte marker 255, 252, n; label n gets the offset just past the marker.
		// Stopping at size-3 keeps i+2 in range. Example: 255,252,5 at offset 10 sets scr_label[5]
		// to 13.
		for (int i = 0; i < num - 3; i++)
		{
			if ((((int)app.scr_data[i] & 255) == 255 && ((int)app.scr_data[i + 1] & 255) == 252))
			{
				// The second byte must equal 252 exactly, so its low two bits are 0 and the label
				// number is just the third byte.
				int num3 = ((int)app.scr_data[i + 1] & 3) * 256 + ((int)app.scr_data[i + 2] & 255);
				app.scr_label[num3] = i + 3;
				// The first label found becomes the starting execution point in both scr_idx and
				// scr_idxw.
				if ((int)app.scr_idx == -1)
				{
					app.scr_idxw = (app.scr_idx = (short)(i + 3));
				}
				// Skips the rest of the marker so its label-number byte is not rescanned as data.
				i += 2;
			}
		}
		app.chrMakChk = false;
		app.mov_next_chk = (app.mov_next_flg = (app.bup_not_clr = false));
		app.ret_cnt = 0;
		// Clears script flags 0, 13, 16, 17 and 36 and the bit-flag group 6..9 that
		// scr_action_chk_sub tests and sets.
		app.scr_flg[36] = (app.scr_flg[0] = (app.scr_flg[13] = (app.scr_flg[16] = (app.scr_flg[17] = 0))));
		for (int i = 6; i <= 9; i++)
		{
			app.scr_flg[i] = 0;
		}
		app.scr_hensu[0] = 0;
		app.scr_hensu[6] = 0;
		app.scr_hensu[7] = 0;
		app.scr_hensu[278] = 9999;
		app.makParCnt = 0;
		app.set_par_flg = 0;
		app.name_win_cod = 999;
		app.yad_plate_flg = 0;
		app.scr_msg_disp_up_flg = 0;
		app.scr_msg_win_put_flg = 0;
		app.msg_jmp_flg = 0;
		app.msg_if_jyoken = -1;
		app.msg_jmp_x = (app.msg_jmp_y = (app.msg_jmp_muki = -1));
		app.ply_atr_now_eve_set_flg = true;
		app.scr_msg_fuki_cancel_flg = 0;
		app.scr_msg_fuki_pos_x = 0;
		app.scr_hensu[250] = 0;
		app.scr_unprotect_flg = 0;
		app.scr_work32 = 0;
		app.scr_hensu[318] = 0;
		app.data_FlgHalfDrawAlphaWait = 0;
		app.rireki_disp_flg = 0;
		app.scr_msg_sel_center_cancel_flg = 0;
		app.scr_flg[25] = 0;
	}

	/// <summary>
	/// Stores num low byte first at idx and idx+1, the order get_scr_code reads words in. Example:
	/// 4660 writes 52, then 18.
	/// </summary>
	private void set_scr_work(gameSystem.GameLib app, int idx, int num)
	{
		app.scr_data[idx] = (sbyte)(num & 255);
		app.scr_data[idx + 1] = (sbyte)(num >> 8 & 255);
	}

	/// <summary>
	/// Mode 0 returns one byte: 255 for a label marker, or the byte at the label for a reference.
	/// Mode 2 returns a reference's label offset, or -1. Other modes return a little-endian word,
	/// read at the label for a reference. A first byte of 252..254 is a reference to label (first
	/// &amp; 3)*256 + second; 253,3 gives 259.
	/// </summary>
	private int get_scr_code(gameSystem.GameLib app, int idx, int mode)
	{
		byte b = (byte)((int)app.scr_data[idx] & 255);
		// get_w, get_w2 and get_lidx are shared fields that stay set after the call.
		app.get_w = (int)b;
		byte b2 = (byte)((int)app.scr_data[idx + 1] & 255);
		app.get_w2 = (int)b2;
		if (mode == 0)
		{
			if (app.get_w == 255 && app.get_w2 == 252)
			{
				return 255;
			}
			if (app.get_w != 255 && app.get_w >= 252)
			{
				app.get_lidx = (app.get_w & 3) * 256 + app.get_w2;
				b = (byte)((int)app.scr_data[app.scr_label[app.get_lidx]] & 255);
				app.get_w = (int)b;
			}
		}
		else if (app.get_w != 255 && app.get_w >= 252)
		{
			app.get_lidx = (app.get_w & 3) * 256 + app.get_w2;
			if (mode == 2)
			{
				return app.scr_label[app.get_lidx];
			}
			b = (byte)((int)app.scr_data[app.scr_label[app.get_lidx]] & 255);
			app.get_w = (int)b;
			app.get_w += ((int)app.scr_data[app.scr_label[app.get_lidx] + 1] & 255) << 8;
			// Keeps the word to 16 bits.
			app.get_w &= 65535;
		}
		else
		{
			if (mode == 2)
			{
				return -1;
			}
			app.get_w += app.get_w2 << 8;
			app.get_w &= 65535;
		}
		return app.get_w;
	}

	/// <summary>
	/// scr_data holds signed bytes; masking gives 0..255, so a stored -1 reads as 255.
	/// </summary>
	private int get_byte_code(gameSystem.GameLib app, int idx)
	{
		return (int)app.scr_data[idx] & 255;
	}

	private void scr_msg_clr(gameSystem.GameLib app)
	{
		// Window x, window y and message flags come from two-entry tables indexed by scr_hensu[7],
		// so it must be 0 or 1 here.
		int[] array = new int[]
		{
			64,
			76
		};
		int[] array2 = new int[]
		{
			186,
			191
		};
		short[] array3 = new short[]
		{
			1544,
			1072
		};
		// Backup fields are reset first, so if every message line is null they stay at 0 and -1.
		app.bk_scr_msg_up_flg = 0;
		app.bk_scr_msg_user_x = -1;
		app.bk_scr_msg_user_y = -1;
		this.msg_skip_wait = 5;
		this.msg_show_flg = 0;
		app.scr_msg_draw_cnt_old = 0;
		app.scr_msg_draw_cnt = 0;
		app.scr_msg_record = 0;
		app.scr_msg_draw_chk = 0;
		app.scr_msg_draw_flg_cnt = 0;
		app.scr_msg_draw_flg_cnt_max = 0;
		for (int i = 0; i < 4; i++)
		{
			app.now_scr_msg[i] = string.Empty;
			app.save_now_scr_msg[i] = string.Empty;
			app.scr_keep_msg_line[i] = 0;
			app.scr_msg_draw_flg[i] = 0;
		}
		for (int i = 0; i < 3; i++)
		{
			app.bk_scr_msg[i] = string.Empty;
			app.bk_a_msg[i] = string.Empty;
			// Each non-null line is copied to bk_scr_msg and bk_a_msg together with the window
			// flag and user position before it is cleared.
			if (app.scr_msg[i] != null)
			{
				app.bk_scr_msg[i] = app.scr_msg[i];
				app.bk_a_msg[i] = app.a_msg[i].ToString();
				app.bk_scr_msg_up_flg = app.scr_msg_up_flg;
				app.bk_scr_msg_user_x = (int)app.scr_msg_user_x;
				app.bk_scr_msg_user_y = (int)app.scr_msg_user_y;
			}
			app.scr_msg[i] = string.Empty;
			app.scr_msg_cnt[i] = 0;
		}
		this.fukidasi_ctrl(app, 254);
		app.scr_msg_put_cnt = 0;
		app.scr_msg_cnt_max = 0;
		app.rnd_line_sta = 10;
		app.rnd_line_end = 0;
		app.rnd_idx = -1;
		app.can_idx = -1;
		app.kaiwa_sel_flg = 0;
		app.sel_cnt = 0;
		app.sel_idx = (app.uin_cnt = (app.uin_cnt_max = 0));
		app.scr_msg_wait_cnt = 0;
		app.scr_msg_wait = 0;
		app.scr_msg_line = 0;
		app.scr_msg_x = array[(int)app.scr_hensu[7]];
		app.scr_msg_y = array2[(int)app.scr_hensu[7]];
		app.uin_posi[0][2] = 0;
		app.msgFlg = (short)array3[(int)app.scr_hensu[7]];
		app.cur_center_flg = 0;
		app.cur_msg_len = 0;
		app.msg_null_flg = 1;
		app.scr_msg_up_flg = 0;
		// a_msg entries are emptied in place by setting Length to 0.
		app.a_msg[0].Length = 0;
		app.a_msg[1].Length = 0;
		app.a_msg[2].Length = 0;
		app.sync_time = 90;
		app.scr_yad_flg = 0;
		app.scr_tp_add_flg = 0;
		app.scr_font_size = -1;
		app.scr_msg_user_x = -1;
		app.scr_work32 = 0;
		app.scr_msg_sel_wait = 0;
		for (int i = 0; i < app.tbox_wep_param.Length; i++)
		{
			app.tbox_wep_param[i] = 0;
		}
		app.bup_all_clr_flg = 0;
		app.time_f = 0f;
	}

	/// <summary>
	/// Returns scr_hensu[hensu_no], except for a few variables whose value is computed here;
	/// chk_hensu compares the result with num.
	/// </summary>
	private int hensu_chk_data_get(gameSystem.GameLib app, int hensu_no, int num)
	{
		int result = (int)app.scr_hensu[hensu_no];
		switch (hensu_no)
		{
		// Variable 32 reads as 1 when ad_disable_chk returns true, else 0.
		case 32:
			result = 1;
			if (!this.ad_disable_chk())
			{
				result = 0;
			}
			break;
		// Variable 91 is a membership test: it returns num if any of scr_hensu[269..274] equals
		// num, otherwise -1.
		case 91:
		{
			result = -1;
			for (int i = 0; i < 6; i++)
			{
				if ((int)app.scr_hensu[269 + i] == num)
				{
					result = num;
					break;
				}
			}
			break;
		}
		// Variable 92 yields the player's current facing rather than the stored value.
		case 92:
			if (result != (int)app.gchr_muki[(int)app.plyIdx])
			{
				result = (int)app.gchr_muki[(int)app.plyIdx] & 255;
			}
			break;
		// Variable 171 is a one-shot query reset to 0 before return: its value picks one of item
		// codes 39..54, or 99 for any. Result is 1 if a member with id 3..18 has record field
		// 72+index at 9 or more while fewer than 3 of that item are counted.
		case 171:
		{
			result = 0;
			int[] array = new int[]
			{
				39,
				40,
				41,
				42,
				43,
				44,
				45,
				46,
				47,
				48,
				49,
				50,
				51,
				52,
				53,
				54
			};
			if (app.scr_hensu[171] == 99)
			{
				for (int i = 0; i < 30; i++)
				{
					if ((int)app.scr_hensu[7901 + i] >= 0 && (int)app.scr_hensu[7901 + i] >= 3 && (int)app.scr_hensu[7901 + i] < 19)
					{
						int num2 = 4001 + (int)app.scr_hensu[7901 + i] * 130;
						int j;
						for (j = 0; j < 16; j++)
						{
							// Count is the owned quantity plus one for each of records 0..2 where
							// sint_bit_get reports bit item_dat_tbl[item][1]+1 in the data at
							// offset 27.
							int num3 = this.get_have_item_num(app, array[0 + j], 0);
							for (int k = 0; k < 3; k++)
							{
								if (this.sint_bit_get(app, app.scr_hensu, 4001 + k * 130 + 27, 21, (int)this.item_dat_tbl[array[0 + j]][1] + 1) != 0)
								{
									num3++;
								}
							}
							// For query 99, scr_flg[518+j] must also be clear. The first item
							// passing all tests ends the loop with j below 16.
							if ((int)app.scr_hensu[num2 + 72 + j] >= 9 && (int)app.scr_flg[518 + j] == 0 && num3 < 3)
							{
								break;
							}
						}
						if (j < 16)
						{
							result = 1;
							break;
						}
					}
				}
			}
			else
			{
				for (int i = 0; i < 30; i++)
				{
					if ((int)app.scr_hensu[7901 + i] >= 0 && (int)app.scr_hensu[7901 + i] >= 3 && (int)app.scr_hensu[7901 + i] < 19)
					{
						int num5 = 4001 + (int)app.scr_hensu[7901 + i] * 130;
						int num3 = this.get_have_item_num(app, array[(int)app.scr_hensu[171]], 0);
						for (int k = 0; k < 3; k++)
						{
							if (this.sint_bit_get(app, app.scr_hensu, 4001 + k * 130 + 27, 21, (int)this.item_dat_tbl[array[(int)app.scr_hensu[171]]][1] + 1) != 0)
							{
								num3++;
							}
						}
						if ((int)app.scr_hensu[num5 + 72 + (int)app.scr_hensu[171]] >= 9 && num3 < 3)
						{
							result = 1;
							break;
						}
					}
				}
			}
			app.scr_hensu[171] = 0;
			break;
		}
		}
		return result;
	}

	/// <summary>
	/// Opcodes 246..251 mean !=, ==, &lt;, &gt;, &lt;=, &gt;= between the looked-up value and num.
	/// Returns 1 when the relation holds, and 0 otherwise or for any other mode. Example: 248 with
	/// value 3 and num 5 gives 1.
	/// </summary>
	private int chk_hensu(gameSystem.GameLib app, int hensu_no, int num, int mode)
	{
		int num2 = this.hensu_chk_data_get(app, hensu_no, num);
		switch (mode)
		{
		case 246:
			if (num2 != num)
			{
				return 1;
			}
			break;
		case 247:
			if (num2 == num)
			{
				return 1;
			}
			break;
		case 248:
			if (num2 < num)
			{
				return 1;
			}
			break;
		case 249:
			if (num2 > num)
			{
				return 1;
			}
			break;
		case 250:
			if (num2 <= num)
			{
				return 1;
			}
			break;
		case 251:
			if (num2 >= num)
			{
				return 1;
			}
			break;
		}
		return 0;
	}

	/// <summary>
	/// Stores cnt in app.item_chk_cnt, then returns 1 only when item_chk in mode 2 returns exactly
	/// param.
	/// </summary>
	private int chk_data(gameSystem.GameLib app, int chk_code, int param, int cnt)
	{
		int result = 0;
		app.item_chk_cnt = cnt;
		if (this.item_chk(app, chk_code, 2) == param)
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Same relations as chk_hensu on opcodes 240..245, applied to scr_flg[flg_no].
	/// </summary>
	private int chk_flg(gameSystem.GameLib app, int flg_no, int num, int mode)
	{
		int num2 = (int)app.scr_flg[flg_no];
		switch (mode)
		{
		case 240:
			if (num2 != num)
			{
				return 1;
			}
			break;
		case 241:
			if (num2 == num)
			{
				return 1;
			}
			break;
		case 242:
			if (num2 < num)
			{
				return 1;
			}
			break;
		case 243:
			if (num2 > num)
			{
				return 1;
			}
			break;
		case 244:
			if (num2 <= num)
			{
				return 1;
			}
			break;
		case 245:
			if (num2 >= num)
			{
				return 1;
			}
			break;
		}
		return 0;
	}

	/// <summary>
	/// Uses chk_mode 0, so the action opcodes of passing entries take effect.
	/// </summary>
	private int scr_action_chk(gameSystem.GameLib app, int start_idx, int base_size, int makFlg)
	{
		return this.scr_action_chk_sub(app, start_idx, base_size, makFlg, 0);
	}

	/// <summary>
	/// Entries are base_size header bytes plus opcodes, ended by 255, 254 or 230, which is also the
	/// next entry's first byte; 254 ends the chain. num3 stays 1 only while every earlier condition
	/// passed, so an action runs only if the conditions before it hold. makFlg 1 records every
	/// entry in the mak* lists; other modes return the first passing entry's offset, or -1.
	/// </summary>
	private int scr_action_chk_sub(gameSystem.GameLib app, int start_idx, int base_size, int makFlg, int chk_mode)
	{
		// Offsets are unsigned 16-bit, so the short saved in scr_hensu[2] reads back intact.
		start_idx &= 65535;
		app.set_par_flg = 0;
		app.makFlgCnt = 0;
		app.makWorpCnt = 0;
		app.makObjCnt = (app.makMstCnt = 0);
		app.makMedalCnt = 0;
		int num = 0;
		int num2 = 0;
		// makFlg 2 resumes from scr_hensu[2], saved by the previous call, so repeated calls step
		// through the chain one match at a time. A saved position on the 254 end byte resets it to
		// 0 and returns -1.
		if (makFlg == 2)
		{
			start_idx = (int)app.scr_hensu[2] & 65535;
			app.scr_hensu[3] = 0;
			// num = 1 when scr_hensu[11] is neither the player nor 200. Entries then pass only if
			// they ran 238 or a mode-0 232, as both set num2.
			if ((int)app.scr_hensu[11] != (int)app.plyIdx && (int)app.scr_hensu[11] != 200)
			{
				num = 1;
			}
		}
		int i = start_idx;
		int item_code = this.get_byte_code(app, start_idx);
		if (makFlg == 2 && item_code == 254)
		{
			app.scr_hensu[2] = 0;
			return -1;
		}
		int num3 = 1;
		int r = 0;
		// r = 1 when the byte after the entry start is 13 and scr_flg[2] is set; it suppresses
		// that entry's 235, 234, 233 and 232 actions.
		if (this.get_byte_code(app, start_idx + 1) == 13 && (int)app.scr_flg[2] != 0)
		{
			r = 1;
		}
		start_idx += base_size;
		for (;;)
		{
			int num4 = this.get_byte_code(app, start_idx);
			if (num4 == 255 || num4 == 254 || num4 == 230)
			{
				if (num3 == 1 && num == 1 && num2 == 0)
				{
					num3 = 0;
				}
				// makFlg 1 always moves on to the next entry. Other modes move on only after a
				// failed entry that is not the last; a pass or the 254 end stops the walk.
				if (makFlg == 1 || (num3 == 0 && num4 != 254))
				{
					if (makFlg == 1)
					{
						// Entries starting with 230 are sorted by the high nibble of their fourth
						// byte: 1 into makMstIdx, 13 into makWorpIdx, others into makObjIdx. Kinds
						// other than 13 are recorded only if num2 was set, and a failed entry is
						// stored as 0. Example: 210 gives nibble 13.
						if (item_code == 230)
						{
							int num5 = this.get_byte_code(app, i + 3) >> 4;
							if (num2 != 0 || num5 == 13)
							{
								switch (num5)
								{
								case 1:
									app.makMstIdx[(int)app.makMstCnt] = ((num3 == 1) ? i : 0);
									app.makMstCnt += 1;
									break;
								case 13:
									app.makWorpIdx[(int)app.makWorpCnt] = ((num3 == 1) ? i : 0);
									app.makWorpCnt += 1;
									break;
								default:
									app.makObjIdx[(int)app.makObjCnt] = ((num3 == 1) ? i : 0);
									app.makObjCnt += 1;
									break;
								}
							}
						}
						else if (app.makFlgCnt < 180)
						{
							app.makFlgIdx[(int)app.makFlgCnt] = ((num3 == 1) ? i : 0);
							app.makFlgCnt += 1;
						}
						if (num4 == 254)
						{
							return 0;
						}
					}
					num2 = 0;
					num3 = 1;
					r = 0;
					if (this.get_byte_code(app, start_idx + 1) == 13 && (int)app.scr_flg[2] != 0)
					{
						r = 1;
					}
					// i marks the terminator as the next entry's start, its header is skipped, and
					// its byte becomes the new item_code.
					i = start_idx;
					start_idx += base_size;
					item_code = num4;
				}
				else
				{
					if (makFlg == 2)
					{
						// Saves the terminator offset, where the next makFlg 2 call resumes.
						app.scr_hensu[2] = (short)start_idx;
					}
					if (num3 != 0)
					{
						return i;
					}
					return -1;
				}
			}
			else
			{
				int result = 0;
				int num6 = 0;
				// Each case sets num6 to the bytes it consumed, added to start_idx after the
				// switch.
				switch (num4)
				{
				case 252:
				case 253:
				{
					// 252 requires each listed flag (bytes below 230) to be 0, and 253 requires it
					// set. For 253, flags 6..9 pass when bit scr_flg[10] is on. Flags 54, 65 and
					// 58 are instead compared with world_flg_ride_map_get 1, 3 and 2. Example:
					// 253,5,7,230 checks flags 5 and 7 for 1.
					if (num4 == 253)
					{
						result = 1;
					}
					else
					{
						result = 0;
					}
					// j starts at -1, so the first pass only reads a flag number; each later pass
					// checks the previous flag, and num6 ends on the list's terminator.
					int j = -1;
					num6 = 1;
					do
					{
						if (j != -1)
						{
							if (result != 0)
							{
								if (j >= 6 && j <= 9)
								{
									result = ((int)app.scr_flg[j] | 1 << (int)app.scr_flg[10]);
								}
								else
								{
									result = 1;
								}
							}
							if (j == 54)
							{
								if (world_flg_ride_map_get(app, 1) != result)
								{
									num3 = 0;
								}
							}
							else if (j == 65)
							{
								if (world_flg_ride_map_get(app, 3) != result)
								{
									num3 = 0;
								}
							}
							else if (j == 58)
							{
								if (world_flg_ride_map_get(app, 2) != result)
								{
									num3 = 0;
								}
							}
							else if ((int)app.scr_flg[j] != result)
							{
								num3 = 0;
							}
						}
						num4 = this.get_byte_code(app, start_idx + num6);
						if (num4 < 230)
						{
							j = this.get_byte_code(app, start_idx + num6);
							num6++;
						}
					}
					while (num4 < 230);
					break;
				}
				case 240:
				case 241:
				case 242:
				case 243:
				case 244:
				case 245:
				{
					// Format: opcode, flag number, value; 3 bytes.
					int num7 = num4;
					num4 = this.get_byte_code(app, start_idx + 1);
					int result2 = this.get_byte_code(app, start_idx + 2);
					if (this.chk_flg(app, num4, result2, num7) == 0)
					{
						num3 = 0;
					}
					num6 = 3;
					break;
				}
				case 246:
				case 247:
				case 248:
				case 249:
				case 250:
				case 251:
				{
					// Format: opcode, variable number, value; 3 bytes, both operands 0..255.
					int i2 = num4;
					num4 = this.get_byte_code(app, start_idx + 1);
					int result3 = this.get_byte_code(app, start_idx + 2);
					if (num4 == 307 && i2 == 247)
					{
						if ((int)app.scr_flg[230 + result3] == 0)
						{
							app.scr_hensu[307] = this.chk_event(app, 4, (int)app.scr_hensu[299]);
						}
						else
						{
							app.scr_hensu[307] = 9999;
						}
					}
					if (this.chk_hensu(app, num4, result3, i2) == 0)
					{
						num3 = 0;
					}
					num6 = 3;
					break;
				}
				case 239:
				{
					// Format: opcode, item category, offset in that category, expected result,
					// then an optional count byte below 230 (default 1). The code checked is
					// item_base_tbl[category] + offset.
					int num8 = 1;
					int result4 = this.get_byte_code(app, start_idx + 1);
					num4 = this.get_byte_code(app, start_idx + 2);
					int result5 = this.get_byte_code(app, start_idx + 3);
					num6 = 4;
					int result6 = this.get_byte_code(app, start_idx + 4);
					if (result6 < 230)
					{
						num8 = result6;
						num6++;
					}
					if (this.chk_data(app, (int)this.item_base_tbl[result4] + num4, result5, num8) == 0)
					{
						num3 = 0;
					}
					break;
				}
				case 237:
				case 238:
				{
					// 237 tests scr_hensu[10] and 238 tests scr_hensu[11] against a byte list.
					// chkChrHit becomes the list position of the last match, or stays -1. A match
					// cannot revive an entry that already failed.
					if (num4 == 238)
					{
						num2 = 1;
					}
					int num9 = num4 - 237;
					num6 = 1;
					int num10 = 0;
					app.chkChrHit = -1;
					for (;;)
					{
						num4 = this.get_byte_code(app, start_idx + num6);
						if (num4 >= 230)
						{
							break;
						}
						if ((int)app.scr_hensu[10 + num9] == num4)
						{
							num10 = 1;
							app.chkChrHit = num6 - 1;
						}
						num6++;
					}
					if (num3 != 0)
					{
						num3 = num10;
						break;
					}
					break;
				}
				case 236:
					// 236 starts a fresh parameter list while the entry still passes; its bytes
					// are copied into makParDat only in chk_mode 0, whatever r is.
					if (num3 != 0)
					{
						app.makParCnt = 0;
						app.set_par_flg = 1;
					}
					num6 = 1;
					for (;;)
					{
						num4 = this.get_byte_code(app, start_idx + num6);
						if (num4 >= 230)
						{
							break;
						}
						if (chk_mode == 0 && num3 != 0)
						{
							app.makParDat[(int)(app.makParCnt++)] = (sbyte)num4;
						}
						num6++;
					}
					break;
				case 235:
					if (chk_mode == 0 && num3 != 0 && r == 0)
					{
						num4 = this.get_byte_code(app, start_idx + 1);
						int result7 = this.get_byte_code(app, start_idx + 2);
						// Flags 6..9 are bit sets: a nonzero value sets bit scr_flg[10] and zero
						// clears it; other flags simply take the value.
						if (num4 >= 6 && num4 <= 9)
						{
							if (result7 != 0)
							{
								result7 = ((int)app.scr_flg[num4] | 1 << (int)app.scr_flg[10]);
							}
							else
							{
								result7 = ((int)app.scr_flg[num4] & ~(1 << (int)app.scr_flg[10]));
							}
						}
						app.scr_flg[num4] = (sbyte)result7;
						app.chrMakChk = true;
					}
					num6 = 3;
					break;
				case 234:
					if (chk_mode == 0 && num3 != 0 && r == 0)
					{
						num4 = this.get_byte_code(app, start_idx + 1);
						int result8 = this.get_byte_code(app, start_idx + 2);
						// Sets scr_hensu[variable] to the operand byte, so only 0..255 can be
						// stored this way.
						app.scr_hensu[num4] = (short)result8;
						app.chrMakChk = true;
					}
					num6 = 3;
					break;
				case 233:
					if (chk_mode == 0 && num3 != 0 && r == 0)
					{
						num4 = this.get_byte_code(app, start_idx + 1);
						int param = this.get_byte_code(app, start_idx + 2);
						this.item_chk(app, num4, param);
					}
					num6 = 3;
					break;
				case 232:
				{
					// Format: opcode, mode, then character indices below 230. Mode 0 clears bit
					// 16, calls gchr_Reset and chr_idx_search, requests a map redraw and sets
					// num2. Mode 1 sets bits 128, 64 and 2 (194); mode 2 ANDs with 61, clearing
					// exactly those bits.
					int param2 = this.get_byte_code(app, start_idx + 1);
					num6 = 2;
					for (;;)
					{
						num4 = this.get_byte_code(app, start_idx + num6);
						if (num4 >= 230)
						{
							break;
						}
						if (chk_mode == 0 && num3 != 0 && r == 0)
						{
							if (param2 == 0)
							{
								app.gchr_flg[num4] = (byte)((int)app.gchr_flg[num4] & -17);
								this.gchr_Reset(app, num4);
								this.chr_idx_search(app, num4, app.gchr_x[num4], app.gchr_y[num4], 1);
								app.map_rewrite_flg = 1;
								num2 = 1;
							}
							else if (param2 == 1)
							{
								app.gchr_flg[num4] |= 194;
							}
							else if (param2 == 2)
							{
								app.gchr_flg[num4] &= 61;
							}
						}
						num6++;
					}
					break;
				}
				case 231:
				{
					num4 = this.get_byte_code(app, start_idx + 1);
					int num11 = num4;
					bool flag = false;
					num6 = 4;
					// Tests scr_hensu[294] and [295]; coordinates are bytes times 64. If the
					// type's low nibble is 1, width and height bytes follow and the rectangle is
					// inclusive; otherwise the match must be exact. Example: x 2, width 1 accepts
					// 128..192.
					int result9 = this.get_byte_code(app, start_idx + 2) * 64;
					int result10 = this.get_byte_code(app, start_idx + 3) * 64;
					if ((num11 & 15) == 1)
					{
						num6 = 6;
						int result11 = this.get_byte_code(app, start_idx + 4) * 64;
						int result12 = this.get_byte_code(app, start_idx + 5) * 64;
						if ((int)app.scr_hensu[294] >= result9 && (int)app.scr_hensu[294] <= result9 + result11 && (int)app.scr_hensu[295] >= result10 && (int)app.scr_hensu[295] <= result10 + result12)
						{
							flag = true;
						}
					}
					else if ((int)app.scr_hensu[294] == result9 && (int)app.scr_hensu[295] == result10)
					{
						flag = true;
					}
					if (!flag)
					{
						num3 = 0;
					}
					break;
				}
				}
				start_idx += num6;
			}
		}
	}

	/// <summary>
	/// Scans forward for the byte chk_dat &amp; 255, using get_scr_code mode 0 so a reference is
	/// checked as the byte at its label. Returns the match offset, or -1 on reaching a 255, 252
	/// label marker.
	/// </summary>
	private int chk_scr_dat(gameSystem.GameLib app, int start_idx, int chk_dat)
	{
		int num = chk_dat & 255;
		for (;;)
		{
			int num2 = this.get_scr_code(app, start_idx, 0);
			if (num2 == 255 && ((int)app.scr_data[start_idx + 1] & 255) == 252)
			{
				break;
			}
			if (num2 == num)
			{
				return start_idx;
			}
			start_idx++;
		}
		return -1;
	}
}
