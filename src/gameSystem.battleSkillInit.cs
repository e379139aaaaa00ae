/*
 * Runs battle progression for characters and the start-up of a battle scene. Experience and job
 * points are subtracted from per-character countdowns in the shared scr_hensu array, where each
 * character's record starts at 4001 + id*130. Each underflow either counts a pending level in
 * lvup_cnt for a character with a party index, or raises the stored level at once. Job levels
 * unlock skills through bskill_master_chk into btl_get_skill. The pha_ methods free or load
 * resources, reset battle state and set gamPha to a next phase number.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
	/// <summary>
	/// Sets learned-skill bits in the 21-entry field at record offset 27 for the job index at
	/// offset 21. It compares the zero-based job level at offset 72+job, plus 1, with each skill's
	/// requirement in skill_data_tbl[b][7]. Mode 2 lists new skills in row 0 of btl_get_skill and
	/// advances get_skill_tbl_idx. Mode 0 lists them in the character's party row only when
	/// btl_party_idx gives one. Other modes only set bits.
	/// </summary>
	private void bskill_master_chk(GameLib app, int chr, int mode)
	{
		int a;
		int b;
		int c;
		int d;
		int e;
		if (mode != 2)
		{
			e = this.btl_party_idx(app, chr);
		}
		else
		{
			e = 0;
		}
		int f = 4001 + chr * 130;
		short i = app.scr_hensu[f + 21];
		int g;
		int h = (int)i;
		g = (int)i;
		// For ids 3 and above in modes other than 0 and 2, the bits are rebuilt. All 21 entries
		// are cleared, then the skill at skl_start_tbl[2+a] is set again for every job a whose
		// level entry is 9 or more.
		if (chr >= 3 && mode != 0 && mode != 2)
		{
			a = 0;
			while (a < 21)
			{
				app.scr_hensu[f + 21 + 6 + a] = 0;
				a++;
			}
			a = 0;
			while (a < 17)
			{
				if ((int)app.scr_hensu[f + 72 + a] + 1 >= 10)
				{
					if (this.sint_bit_get(app, app.scr_hensu, f + 21 + 6, 21, this.skl_start_tbl[2 + a] + 1) == 0)
					{
						this.sint_bit_set(app, app.scr_hensu, f + 21 + 6, 21, this.skl_start_tbl[2 + a] + 1, 1);
					}
				}
				a++;
			}
		}
		// For ids 0 to 2 the skill-range row is shifted by the id, while g keeps the unshifted job
		// for reading the level. Example: chr 1 with job 5 scans row 2+6 but reads the level at
		// offset 77.
		if (chr < 3)
		{
			h += chr;
		}
		b = this.skl_start_tbl[2 + h];
		while (b < this.skl_start_tbl[2 + h] + this.skl_max_tbl[2 + h])
		{
			if ((int)app.scr_hensu[f + 72 + g] + 1 >= (int)this.skill_data_tbl[b][7])
			{
				if (this.sint_bit_get(app, app.scr_hensu, f + 21 + 6, 21, b + 1) == 0)
				{
					this.sint_bit_set(app, app.scr_hensu, f + 21 + 6, 21, b + 1, 1);
					if (mode == 0 && e != -1)
					{
						d = this.now_get_skill_max(app, e);
						// Rows hold 30 slots, the count get_skill_tbl_clear resets. Skills past a
						// full row still get their bit but are not listed.
						if (d < 30)
						{
							app.btl_get_skill[e][d] = (short)(b + 1);
						}
					}
					else if (mode == 2)
					{
						d = this.now_get_skill_max(app, e);
						if (d < 30)
						{
							app.btl_get_skill[e][d] = (short)(b + 1);
							app.get_skill_tbl_idx[e]++;
						}
					}
					// Types 19, 20 and 21 grant a set: skill_data_tbl[b][8] is a 1-based index
					// into the matching set table. Every skill listed in that set gets its bit but
					// is not added to btl_get_skill.
					if ((int)this.skill_data_tbl[b][3] == 19)
					{
						c = this.hikari_magic_set_tbl[this.skill_data_tbl[b][8] - 1].Length;
						a = 0;
						while (a < c)
						{
							if (this.sint_bit_get(app, app.scr_hensu, f + 21 + 6, 21, (int)this.hikari_magic_set_tbl[this.skill_data_tbl[b][8] - 1][a] + 1) == 0)
							{
								this.sint_bit_set(app, app.scr_hensu, f + 21 + 6, 21, (int)this.hikari_magic_set_tbl[this.skill_data_tbl[b][8] - 1][a] + 1, 1);
							}
							a++;
						}
					}
					else if ((int)this.skill_data_tbl[b][3] == 20)
					{
						c = this.yami_magic_set_tbl[this.skill_data_tbl[b][8] - 1].Length;
						a = 0;
						while (a < c)
						{
							if (this.sint_bit_get(app, app.scr_hensu, f + 21 + 6, 21, (int)this.yami_magic_set_tbl[this.skill_data_tbl[b][8] - 1][a] + 1) == 0)
							{
								this.sint_bit_set(app, app.scr_hensu, f + 21 + 6, 21, (int)(this.yami_magic_set_tbl[this.skill_data_tbl[b][8] - 1][a] + 1), 1);
							}
							a++;
						}
					}
					else if ((int)this.skill_data_tbl[b][3] == 21)
					{
						c = this.hika_yami_magic_set_tbl[this.skill_data_tbl[b][8] - 1].Length;
						a = 0;
						while (a < c)
						{
							if (this.sint_bit_get(app, app.scr_hensu, f + 21 + 6, 21, (int)this.hika_yami_magic_set_tbl[this.skill_data_tbl[b][8] - 1][a] + 1) == 0)
							{
								this.sint_bit_set(app, app.scr_hensu, f + 21 + 6, 21, (int)this.hika_yami_magic_set_tbl[this.skill_data_tbl[b][8] - 1][a] + 1, 1);
							}
							a++;
						}
					}
				}
			}
			b++;
		}
	}

	/// <summary>
	/// Gives job points to the character whose id is at scr_hensu[7901 + i], only if its parameter
	/// 6 is above zero.
	/// </summary>
	private void skl_point_dat_set(GameLib app, int i, int num)
	{
		int a;
		a = (int)app.scr_hensu[7901 + i];
		int c = this.btl_party_idx(app, a);
		int d = 4001 + a * 130;
		if (this.chr_para_get(app, a, 6) > 0)
		{
			if (app.battle_end_flg)
			{
				num += num * this.jp_up_jinkei_chk(app, (int)app.scr_hensu[d + 21]);
				// When offset 20 is positive, it holds another character's id plus one. Each of
				// that character's slots at offsets 70 and 71 with a value of at least 245 indexes
				// soubi_kouka_tbl at value minus 115. Effect 44 there adds the already multiplied
				// amount again. Example: 10 points with multiplier result 1 and both slots at
				// effect 44 gives 20 + 20 + 20 = 60.
				if ((int)app.scr_hensu[d + 20] > 0)
				{
					int e;
					int f = 0;
					e = 4001 + ((int)app.scr_hensu[d + 20] - 1) * 130;
					if ((int)app.scr_hensu[e + 70] >= 245)
					{
						if ((int)this.soubi_kouka_tbl[(int)app.scr_hensu[e + 70] - 115][0] == 44)
						{
							f += num;
						}
					}
					if ((int)app.scr_hensu[e + 71] >= 245)
					{
						if ((int)this.soubi_kouka_tbl[(int)app.scr_hensu[e + 71] - 115][0] == 44)
						{
							f += num;
						}
					}
					num += f;
				}
			}
			this.skl_point_add(app, a, num, 0);
		}
	}

	/// <summary>
	/// Spends add from the countdown at offset 89+job. The job level stops at 9 stored, or 19 for
	/// job 16, and the countdown is then pinned at 0. With mode 0 and a party index, level-ups are
	/// only counted in lvup_cnt[1]. Otherwise the stored level rises at once, skills are checked
	/// and job_lv_acv_chk runs.
	/// </summary>
	private void skl_point_add(GameLib app, int chr, int @add, int mode)
	{
		int b;
		if (mode == 0)
		{
			b = this.btl_party_idx(app, chr);
		}
		else
		{
			b = -1;
		}
		int c = 4001 + chr * 130;
		app.scr_hensu[c + 89 + (int)app.scr_hensu[c + 21]] -= (short)@add;
		// Loops so one large award can cross several levels. Each pass adds the next threshold
		// back onto the negative remainder.
		while ((int)app.scr_hensu[c + 89 + (int)app.scr_hensu[c + 21]] <= 0)
		{
			int d = 10;
			if ((int)app.scr_hensu[c + 21] == 16)
			{
				d = 20;
			}
			if (b != -1)
			{
				if ((int)app.scr_hensu[c + 72 + (int)app.scr_hensu[c + 21]] + app.lvup_cnt[1][b] >= d - 1)
				{
					app.scr_hensu[c + 89 + (int)app.scr_hensu[c + 21]] = 0;
					break;
				}
				app.lvup_cnt[1][b]++;
				app.scr_hensu[c + 89 + (int)app.scr_hensu[c + 21]] += (short)this.job_next_exp_get(app, (int)chr, (int)app.lvup_cnt[1][b], -1);
			}
			else
			{
				if ((int)app.scr_hensu[c + 72 + (int)app.scr_hensu[c + 21]] >= d - 1)
				{
					app.scr_hensu[c + 89 + (int)app.scr_hensu[c + 21]] = 0;
					break;
				}
				app.scr_hensu[c + 72 + (int)app.scr_hensu[c + 21]]++;
				app.scr_hensu[c + 89 + (int)app.scr_hensu[c + 21]] += (short)this.job_next_exp_get(app, (int)chr, 0, -1);
				if (mode == 0)
				{
					this.bskill_master_chk(app, chr, 0);
				}
				else
				{
					this.bskill_master_chk(app, chr, 2);
				}
				this.job_lv_acv_chk(app, chr);
			}
		}
	}

	/// <summary>
	/// Gives experience to the character at scr_hensu[7901 + i], gated like skl_point_dat_set. The
	/// partner's slots add one base share each for effect 42 and two for effect 122. Example: 100
	/// points with 42 in one slot and 122 in the other gives 100 + 100 + 200 = 400.
	/// </summary>
	private void exp_dat_set(GameLib app, int i, int num)
	{
		int a;
		a = (int)app.scr_hensu[7901 + i];
		int d = this.btl_party_idx(app, a);
		int e = 4001 + a * 130;
		if (this.chr_para_get(app, a, 6) > 0)
		{
			if ((int)app.scr_hensu[e + 20] > 0)
			{
				int f;
				int g = 0;
				f = 4001 + ((int)app.scr_hensu[e + 20] - 1) * 130;
				if ((int)app.scr_hensu[f + 70] >= 245)
				{
					if ((int)this.soubi_kouka_tbl[(int)app.scr_hensu[f + 70] - 115][0] == 42)
					{
						g += num;
					}
				}
				if ((int)app.scr_hensu[f + 71] >= 245)
				{
					if ((int)this.soubi_kouka_tbl[(int)app.scr_hensu[f + 71] - 115][0] == 42)
					{
						g += num;
					}
				}
				if ((int)app.scr_hensu[f + 70] >= 245)
				{
					if ((int)this.soubi_kouka_tbl[(int)app.scr_hensu[f + 70] - 115][0] == 122)
					{
						g += num * 2;
					}
				}
				if ((int)app.scr_hensu[f + 71] >= 245)
				{
					if ((int)this.soubi_kouka_tbl[(int)app.scr_hensu[f + 71] - 115][0] == 122)
					{
						g += num * 2;
					}
				}
				num += g;
			}
			this.sint_add(app, app.scr_hensu, e + 22, -num);
			while (this.sint_get(app, app.scr_hensu, e + 22) <= 0)
			{
				if (d != -1)
				{
					// With a party index, offset 12 is left unchanged and the gain is counted in
					// lvup_cnt[0]. A mark is drawn in a grid four wide, 162 by 122 pixels apart.
					// Example: index 5 draws at 282, 233 before screen offsets. The cap is 98
					// either way.
					if ((int)app.scr_hensu[e + 12] + app.lvup_cnt[0][d] >= 98)
					{
						this.sint_set(app, app.scr_hensu, e + 22, 0);
						break;
					}
					app.lvup_cnt[0][d]++;
					this.draw_2d_req(app, 250, 120 + d % 4 * 162 + this.screen_ofx, 111 + d / 4 * 122 + this.screen_ofy);
					this.sint_add(app, app.scr_hensu, e + 22, (int)this.ply_next_lv[(int)app.scr_hensu[e + 12] + app.lvup_cnt[0][d]]);
				}
				else
				{
					if ((int)app.scr_hensu[e + 12] >= 98)
					{
						this.sint_set(app, app.scr_hensu, e + 22, 0);
						break;
					}
					app.scr_hensu[e + 12]++;
					this.sint_add(app, app.scr_hensu, e + 22, (int)this.ply_next_lv[(int)app.scr_hensu[e + 12]]);
					this.lvup_dat_set(app, a, 1);
				}
			}
			// The total at offset 24 grows by the amount after bonuses and is clamped to
			// 999999999.
			this.slong_add(app, app.scr_hensu, e + 24, (long)num);
			if (this.slong_get(app, app.scr_hensu, e + 24) > 999999999L)
			{
				this.slong_set(app, app.scr_hensu, e + 24, 999999999L);
			}
		}
	}

	private void get_skill_tbl_clear(GameLib app)
	{
		for (int a = 0; a < 12; a++)
		{
			app.get_skill_tbl_idx[a] = 0;
			for (int b = 0; b < 30; b++)
			{
				app.btl_get_skill[a][b] = 0;
			}
		}
	}

	/// <summary>
	/// Frees map and menu images and requests a resource unload. A non-default layer 1 zoom is
	/// saved to bk_layer_zoom before being reset to 1.
	/// </summary>
	private void pha_btl_ini(GameLib app)
	{
		this.btl_chr_obj_layer_reset();
		this.GSYS.route_ctrl_init(1);
		this.ply_next_pos_init(app);
		this.shared_data.sys_window_flg |= 32;
		this.shared_data.key_spr_not_draw = 1;
		this.btl_retry_data_init(app);
		this.ctl_img_free(app);
		this.map_chr_img_free(app);
		this.keep_read_tex_name_reset();
		this.image_delete(app, 11);
		this.image_delete(app, 49);
		this.image_delete(app, 39);
		this.menu_bup_sub_img_del(app);
		this.app_image_delate(app);
		app.map_op_del_flg = true;
		this.GSYS.res_unload_req_flg = 1;
		if (this.layer_zoom[1] != 1f)
		{
			app.bk_layer_zoom = this.layer_zoom[1];
			this.layer_zoom[1] = 1f;
		}
		this.draw_now_loading(app, app.sysTim, this.icade_col_par_get());
		app.gamPha = 49;
		// The second collection reclaims objects whose finalizers ran during the wait.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		int a;
		// Matches loaded character models to the sys_save[43] count, pairing object slot 8+a with
		// texture 100+a. Surplus models are deleted, missing ones are loaded, and def_chr_obj_num
		// stores the new count.
		if (app.def_chr_obj_num > (int)app.sys_save[43])
		{
			a = (int)app.sys_save[43];
			while (a < app.def_chr_obj_num)
			{
				this.deleteGameObjectRec(8 + a);
				this.deleteTexRec(100 + a);
				a++;
			}
		}
		else if (app.def_chr_obj_num < (int)app.sys_save[43])
		{
			a = app.def_chr_obj_num;
			while (a < (int)app.sys_save[43])
			{
				this.GSYS.fbx_data_read(8 + a, "cha/cha");
				this.makeTexture_png_sub(8 + a, 100 + a, string.Concat(new object[]
				{
					"cha/cha",
					a,
					"#",
					this.ini_ply_data[a][3],
					this.chr_obj_job_str[16]
				}), 0, 1, 0);
				a++;
			}
		}
		app.def_chr_obj_num = (int)app.sys_save[43];
	}

	/// <summary>
	/// scr_hensu[261] defaults to 2 when zero. Battle images and voices are reset only when
	/// btl_retry_flg is 0.
	/// </summary>
	private void pha_btl_retry_ini(GameLib app)
	{
		app.jidou_muki = -1;
		if (app.scr_hensu[261] == 0)
		{
			app.scr_hensu[261] = 2;
		}
		app.scr_flg[59] = 0;
		app.snow_btl_map_flg = false;
		app.btl_pause_flg = 0;
		app.gamPha = 33;
		app.sftKeyChg = 0;
		app.ply_stat_draw_flg = 1;
		if (app.btl_retry_flg == 0)
		{
			this.btl_chr_img_init(app);
			this.btl_voi_all_release();
		}
		this.draw_now_loading(app, app.sysTim, this.icade_col_par_get());
		// Touches only slots 8 to 11 that are within the sys_save[43] count and loaded, handing
		// each to g3d_del_req.
		for (int a = 0; a < 4; a++)
		{
			if (a < (int)app.sys_save[43])
			{
				if (this.GSYS.cobj_data_obj[8 + a] != null)
				{
					this.GSYS.cobj_data_obj[8 + a].transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
					this.GSYS.cobj_data_obj[8 + a].transform.position.Set(0f, 0f, 0f);
					this.g3d_del_req(this.GSYS.cobj_data_obj[8 + a]);
				}
			}
		}
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
	}

	/// <summary>
	/// Picks field type a and layout btbg_kousei_tbl_idx. A forced scr_btl_field applies once,
	/// since it is reset to -1, and uses the first layout of its list. Otherwise the type comes
	/// from scr_hensu[299] or the player's tile, and the layout is drawn at random from that type's
	/// list.
	/// </summary>
	private void pha_btl_ini_map(GameLib app)
	{
		app.sftKeyChg2 = 0;
		if (app.btl_retry_flg != 0)
		{
			app.sftKeyChg2 = 0;
		}
		int a = 3;
		if (app.scr_btl_field < 0)
		{
			// The player's pixel position divided by 64 gives the map cell, whose low 16 bits pick
			// the type. scr_flg[37] equal to 1 forces type 7. Example: (200, 130) is cell (3, 2),
			// and a value of 5 matches no range, giving 3.
			if (app.scr_hensu[299] < 1)
			{
				int b;
				int c = app.gchr_x[app.plyIdx] / 64;
				int d = app.gchr_y[app.plyIdx] / 64;
				b = ((int)app.map_data_put[c][d] & 65535);
				if (app.scr_flg[37] == 1)
				{
					a = 7;
				}
				else if (b >= 2 && b <= 3)
				{
					a = 6;
				}
				else if (b == 4)
				{
					a = 10;
				}
				else if (b == 8 || (b >= 25 && b <= 27) || (b >= 41 && b <= 43) || (b >= 57 && b <= 59))
				{
					a = 8;
				}
				else if (b >= 6 && b <= 7 || (b >= 19 && b <= 21) || (b >= 35 && b <= 37) || (b >= 51 && b <= 53))
				{
					a = 4;
				}
				else if (b >= 22 && b <= 24 || (b >= 38 && b <= 40) || (b >= 54 && b <= 56))
				{
					a = 5;
				}
				else
				{
					a = 3;
				}
				app.btbg_kousei_tbl_idx = (sbyte)this.bt_map_kousei_dat_sub[a][(int)this.srnd(app) % this.bt_map_kousei_dat_sub[a].Length];
			}
			else
			{
				// If btl_map_num_set returns the map's own btl_btbg_tbl entry, the layout comes
				// from bt_map_kousei_dat_sub2 for that map.
				a = this.btl_map_num_set(app, (int)app.scr_hensu[299] - 1);
				if (a != (int)this.btl_btbg_tbl[(int)app.scr_hensu[299] - 1])
				{
					app.btbg_kousei_tbl_idx = (sbyte)this.bt_map_kousei_dat_sub[a][(int)this.srnd(app) % this.bt_map_kousei_dat_sub[a].Length];
				}
				else
				{
					app.btbg_kousei_tbl_idx = (sbyte)this.bt_map_kousei_dat_sub2[(int)app.scr_hensu[299] - 1][(int)this.srnd(app) % this.bt_map_kousei_dat_sub2[(int)app.scr_hensu[299] - 1].Length];
				}
			}
		}
		else
		{
			a = 0 + app.scr_btl_field;
			app.scr_btl_field = -1;
			app.btbg_kousei_tbl_idx = (sbyte)this.bt_map_kousei_dat_sub[a][0];
		}
		app.keep_btl_field = (short)a;
		// The map image for the chosen type is loaded only when not retrying.
		if (app.btl_retry_flg == 0)
		{
			this.btl_chr_img_init(app);
			this.btl_voi_all_release();
			this.btl_map_png_set(app, a);
		}
		this.GSYS.game_btbg_flg = true;
		app.gamPha = 52;
		this.draw_now_loading(app, app.sysTim, this.icade_col_par_get());
	}

	/// <summary>
	/// gamPha is set to 34 before btl_init and ends at 75. The resets that follow btl_init
	/// overwrite anything it set in those fields.
	/// </summary>
	private void pha_btl_ini_map2(GameLib app)
	{
		this.req_efe_idx = 0;
		this.req_efe_speed = 1f;
		this.req_efe_delay = 0f;
		this.req_efe_size = 1f;
		this.cam_shake_flg = false;
		app.now_def_cam_type = 0;
		app.mnuFlg = 0;
		app.selMnu = 0;
		app.selBtl = 2;
		app.map_rewrite_flg = 1;
		app.gamPha = 34;
		app.btl_pha = 0;
		app.joy_wait = 2L;
		app.btl_mst_max = 0;
		app.efe_draw_flg = 0;
		app.worpWalk = 0;
		app.player_max = (sbyte)this.player_num_get(app);
		app.btl_jinkei_type = -1;
		app.btl_jinkei_type2 = -1;
		this.btl_init(app);
		app.btl_esc_flg = false;
		// btl_esc_flg is set when scr_hensu[276] is 0, or when scr_hensu[277] is neither 0 nor 2.
		if (app.scr_hensu[276] == 0 || (app.scr_hensu[277] != 0 && app.scr_hensu[277] != 2))
		{
			app.btl_esc_flg = true;
		}
		app.btl_short_cut_num = 0;
		app.btl_chr_lv_ave = 0;
		app.btl_emy_max_lv = 0;
		app.emy_iwa_num = 0;
		app.emy_takara_num = 0;
		app.gamPha = 75;
		app.ply_fbx_load_idx = 0;
		this.draw_now_loading(app, app.sysTim, this.icade_col_par_get());
	}
}
