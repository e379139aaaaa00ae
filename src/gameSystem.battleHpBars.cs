public partial class gameSystem
	{
		/// <summary>
		/// Sets Attack_Target to idx and draws a bobbing target marker over that character, but
		/// only in the battle phases tested below. Drawing runs with the draw offset at zero; the
		/// screen offset is restored at the end whether or not anything was drawn.
		/// </summary>
		private void tag_area_draw(gameSystem.GameLib app, int idx)
		{
			set_draw_ofs((float)(0), (float)(0));
			// Phases 7 and KEY_DIR_9 always qualify. Phase 6 needs the current skill's table
			// entries to differ from -2 and 2. Phase 4 needs bit 2048 of btl_moji_flg.
			if (app.btl_pha == 7 || app.btl_pha == KEY_DIR_9 || app.btl_pha == 6 && (int)this.skill_data_tbl[(int)app.skillIdxSta][KEY_DIR_SC_UP] != -2 && (int)this.skill_data_tbl[(int)app.skillIdxSta][4] != 2 || app.btl_pha == 4 && ((int)app.btl_moji_flg & 2048) != 0)
			{
				app.Attack_Target = (sbyte)idx;
				if (app.btl_pha == 7 || app.btl_pha == KEY_DIR_9 || app.btl_pha == 6)
				{
					// This runs once, because setting SYS_KEY_BUTTON_OFF presumably sets bit 8192
					// so later calls skip it. It is skipped entirely in phase KEY_DIR_9.
					if (((int)app.btl_moji_flg & 8192) == 0 && app.btl_pha != KEY_DIR_9)
					{
						app.btl_moji_flg |= gameSystem.SYS_KEY_BUTTON_OFF;
						app.moji_time = 1;
					}
					int x;
					int y;
					// Indices below btl_ply_max are player characters. Higher indices are enemies,
					// whose tap area comes from btl_mon_tap_aera_ofs_tbl by image number.
					if (idx < (int)app.btl_ply_max)
					{
						x = pos_x_get(app, idx, (int)app.btl_chr_down_x[idx]);
						y = pos_y_get(app, idx, (int)app.btl_chr_down_y[idx]);
						// Lifts the marker by half the extra height from vertical scale, e.g.
						// height 100 at scale 1.5 gives (int)50 / 2 = 25 pixels up.
						y -= (int)((float)app.btl_chr_height[idx] * (app.btl_chr_scale[idx, 1] - (float)(1))) / 2;
					}
					else
					{
						x = app.btl_chr_down_x[idx] - ((int)app.btl_chr_width[idx] >> 1) * emy_draw_rate_get(app, idx) / 100 + this.shared_data.btl_scr_ofs_x + (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[idx]][0];
						y = app.btl_chr_down_y[idx] - (int)app.btl_chr_height[idx] * emy_draw_rate_get(app, idx) / 100 + (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[idx]][1] - KEY_DIR_16;
						int width_ofs = (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[idx]][2];
						int height_ofs = (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[idx]][3];
						// Shifts x across the enemy's scaled width plus the table's width offset.
						// This puts the marker at the right-hand side of the tap area.
						x = x - (int)((app.btl_chr_scale[idx, 0] - (float)(1)) * ((float)app.btl_chr_width[idx] + (float)width_ofs)) / 2 + (int)app.btl_chr_width[idx] + width_ofs + (int)((app.btl_chr_scale[idx, 0] - (float)(1)) * ((float)app.btl_chr_width[idx] + (float)width_ofs));
						y = y - (int)((app.btl_chr_scale[idx, 1] - (float)(1)) * ((float)app.btl_chr_height[idx] + (float)height_ofs)) / 2 - (int)(app.btl_chr_pos_ofsz[idx] * (float)(90)) + ((int)app.btl_chr_height[idx] + height_ofs + (int)((app.btl_chr_scale[idx, 1] - (float)(1)) * ((float)app.btl_chr_height[idx] + (float)height_ofs))) / 2;
					}
					if (y < 0)
					{
						y = 0;
					}
					if (idx < (int)app.btl_ply_max)
					{
						// sysTim % KEY_DIR_6 / 10 * 4 steps the offset by 4 pixels every 10 ticks,
						// so the marker bobs. Player markers use pattern 61 and enemy markers use
						// pattern 60, moving in opposite directions.
						draw_ptn(app, 61, x - KEY_DIR_26 + app.sysTim % KEY_DIR_6 / 10 * 4, y - KEY_DIR_SC_UP);
					}
					else
					{
						draw_ptn(app, 60, x + 14 - app.sysTim % KEY_DIR_6 / 10 * 4, y);
					}
				}
				// A tone of 1 reapplies the character's own colour and current alpha unchanged.
				float tone = (float)(1);
				g3d_col_set_chr(app, idx, app.btl_chr_col[idx, 0] * tone, app.btl_chr_col[idx, 1] * tone, app.btl_chr_col[idx, 2] * tone, app.btl_chr_alpha_now[idx], 0);
			}

			set_draw_ofs((float)(this.screen_ofx), (float)(this.screen_ofy));
		}

		/// <summary>
		/// Returns 1 plus the position of the lowest set bit among bits 0–3 of zoku. It returns 0
		/// when none of those bits is set. For example, zoku 6 gives 2.
		/// </summary>
		private int emy_zoku_icon_idx_get(int zoku)
		{
			int idx;
			int icon_idx = 0;
			if (zoku != 0)
			{
				for (idx = 0; idx < 4; idx++)
				{
					if ((zoku & 1 << idx) != 0)
					{
						icon_idx = idx + 1;
						break;
					}
				}
			}

			return icon_idx;
		}

		/// <summary>
		/// Draws a 76×8 backing rectangle, an element icon (pattern 241 plus the icon index) and
		/// the gauge. A zoku of 0 yields pattern 241 in both branches.
		/// </summary>
		private void stat_emy_hp_draw(gameSystem.GameLib app, int num, int num_max, int zoku, int x, int y, int idx)
		{
			int num_x_ofs;
			int num_alpha_base = 100;
			int num_alpha_mul = 100;
			num_x_ofs = 0;
			if (x < 0)
			{
				x = 0;
			}

			if (zoku != 0)
			{
				__setColor(app, 0);
				_fillRect(x + 4, y + KEY_DIR_SC_UP, 76, 8);
				draw_ptn_sub(app, 241 + this.emy_zoku_icon_idx_get(zoku), x - KEY_DIR_6, y + 4, 100, 100, 0);

				stat_gage_draw_sub(app, num, num_max, x + num_x_ofs, y, 0, num_alpha_base, num_alpha_mul);
			}
			else
			{
				__setColor(app, 0);
				_fillRect(x + 4, y + KEY_DIR_SC_UP, 76, 8);
				draw_ptn_sub(app, 241, x - KEY_DIR_6, y + 4, 100, 100, 0);
				stat_gage_draw_sub(app, num, num_max, x + num_x_ofs, y, 0, num_alpha_base, num_alpha_mul);
			}

		}

		/// <summary>
		/// idx must be an enemy index, because btl_mst_zoku is read at idx - btl_ply_max.
		/// </summary>
		private void emy_hp_bar_draw(gameSystem.GameLib app, int idx, int x, int y)
		{
			x -= KEY_DIR_28;
			int width_ofs = (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[idx]][2];
			int height_ofs = (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[idx]][3];
			// The height and flag adjustments apply only when horizontal scale is at most 1.
			if (app.btl_chr_scale[idx, 0] <= (float)(1))
			{
				y -= (int)(app.btl_chr_pos_ofsz[idx] * (float)(90));
				if ((app.btl_chr_flg2[idx] & 33554432) != 0)
				{
					y += KEY_DIR_26;
				}
			}
			// The icon is drawn at x - KEY_DIR_6, so this keeps it from going off the left edge.
			if (x - KEY_DIR_6 < 0)
			{
				x = KEY_DIR_6;
			}
			if (y < 0)
			{
				y = 0;
			}
			else if (y > 325 + this.screen_ofy)
			{
				y = 325 + this.screen_ofy;
			}
			// When either flag bit is set and no combo is running, the gauge is drawn with a value
			// of 0 instead of the shown HP.
			if (((app.btl_chr_flg2[idx] & 2097152) != 0 || (app.btl_chr_flg[idx] & 131072) != 0) && !app.bcombo_ply_flg)
			{
				this.stat_emy_hp_draw(app, 0, (int)app.btl_chr_hp_max[idx], (int)app.btl_mst_zoku[idx - (int)app.btl_ply_max], x, y, idx);
			}
			else
			{
				this.stat_emy_hp_draw(app, (int)app.btl_chr_hp_write[idx], (int)app.btl_chr_hp_max[idx], (int)app.btl_mst_zoku[idx - (int)app.btl_ply_max], x, y, idx);
			}

			// Adding KEY_DIR_28 cancels the earlier shift, but after clamping.
			btl_stat_ptn_draw(app, idx, x + KEY_DIR_28, y + KEY_DIR_10, (int)app.btl_chr_stat[idx]);

		}
		private void btl_skl_motion_reset(gameSystem.GameLib app)
		{
			if (app.btl_act_que_tbl[0] < app.btl_ply_max && (app.other_flg & KEY_DIR_2) == 0)
			{
				if ((int)this.skl_hatudou_motion_type[(int)app.skillIdxSta] == 0)
				{
					// Integer threshold example: hp_max 500 gives 100, so 99 HP selects motion 7.
					// An hp_max below 5 gives a threshold of 0, which current HP is never below.
					if (((int)app.btl_chr_stat[(int)app.btl_act_que_tbl[0]] & 48896) != 0 || app.btl_chr_hp_write[(int)app.btl_act_que_tbl[0]] < app.btl_chr_hp_max[(int)app.btl_act_que_tbl[0]] / 5)
					{
						btl_animation_req(app.scr_hensu[269 + (int)app.btl_act_que_tbl[0]], 7, (float)(0), 0);
					}
					else
					{
						btl_animation_req(app.scr_hensu[269 + (int)app.btl_act_que_tbl[0]], motion_chg_chk(app, (int)app.btl_act_que_tbl[0], 0), (float)(0), 0);
					}
				}
				else if (((int)app.btl_chr_stat[(int)app.btl_act_que_tbl[0]] & 48896) != 0 || app.btl_chr_hp_write[(int)app.btl_act_que_tbl[0]] < app.btl_chr_hp_max[(int)app.btl_act_que_tbl[0]] / 5)
				{
					btl_animation_req(app.scr_hensu[269 + (int)app.btl_act_que_tbl[0]], 7, (float)(0), 0);
				}
				else
				{
					btl_animation_req(app.scr_hensu[269 + (int)app.btl_act_que_tbl[0]], motion_chg_chk(app, (int)app.btl_act_que_tbl[0], 0), (float)(0), 0);
				}
			}
		}

		private void cha_btl_trans_obj_reset(gameSystem.GameLib app, int chr)
		{
		}

		/// <summary>
		/// Returns 1 if btl_chr_flg2 has either bit of 2304 set (bits 8 and 11) or equipment effect
		/// KEY_DIR_8 applies. Otherwise it returns 0.
		/// </summary>
		private int berserker_chk(gameSystem.GameLib app, int idx)
		{
			int ret = 0;
			if ((app.btl_chr_flg2[idx] & 2304) != 0 || this.soubi_kouka_chk(app, idx, KEY_DIR_8) != 0)
			{
				ret = 1;
			}

			return ret;
		}

		private void ran_critical_flash_req(gameSystem.GameLib app, int wait)
		{
			// The value is stored as a byte, so waits above 255 wrap around.
			app.ran_critical_flash_wait = (byte)wait;
		}

		/// <summary>
		/// Called once per tick. For example, a wait of 2 fires on the second call, setting the
		/// SYS_KEY_BUTTON_OFF bits and a 3-tick vibration. A wait of 0 does nothing.
		/// </summary>
		private void ran_critical_flash_chk(gameSystem.GameLib app)
		{
			if ((int)app.ran_critical_flash_wait != 0)
			{
				app.ran_critical_flash_wait--;
				if ((int)app.ran_critical_flash_wait == 0)
				{
					app.other_flg |= gameSystem.SYS_KEY_BUTTON_OFF;
					vib_time_set(app, 3);
				}
			}

		}
	}
