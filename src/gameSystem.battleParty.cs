/*
 * Swaps the party fighting in a battle, and turns chosen battle commands into the turn's command
 * list. btl_party_chg clears the outgoing player slots and loads the new party. It then moves
 * every enemy record so enemies still sit directly after the players in the shared per-character
 * arrays, and rebuilds the players, the action queue, positions and stat bonuses. btl_command_set
 * takes the character at the head of btl_act_que_tbl, appends one row to btl_command_dat and
 * rotates the queue; once every living character has a command it calls btl_com_set_end.
 * btl_com_set_end adjusts counters in scr_flg for item-style commands and then calls btl_com_sort.
 * All three methods rely on one layout: indices 0 to btl_ply_max-1 of each per-character array are
 * players, and the enemies follow.
 */
using UnityEngine;

public partial class gameSystem
{

	/// <summary>
	/// Replaces the active party with party party_idx while keeping enemy state. The order of steps
	/// matters. Old player slots are cleared and unregistered first, and btl_party_set runs, after
	/// which scr_hensu[269..272] are read as the new member slots, with -1 meaning empty. Enemy
	/// records are moved to their new indices, and only then is btl_ply_chr_make called, so enemies
	/// are relocated before the player slots are rebuilt.
	/// </summary>
	private void btl_party_chg(gameSystem.GameLib app, int party_idx)
	{
		// Runs before the clearing loop, while scr_hensu[269+i] still holds the outgoing members.
		this.btl_party_return(app, 0);
		int i = 0;
		while (i < (int)app.btl_ply_max)
		{
			// Only occupied slots (member id not -1) have their battle state reset; an already
			// empty slot is skipped but is still marked empty below.
			if (app.scr_hensu[269 + i] != -1)
			{
				app.kabau_dam_draw_wait[i] = 0;
				app.brain_action_time[i] = 0;
				app.auto_brain_hosei_chk[i] = 0;
				app.btl_chr_shokugyou[i] = 0;
				app.btl_chr_syuzoku[i] = 0;
				app.kabaware_chr_idx[i] = 0;
				// Pattern and animation indices reset to -1, while the counters, stats and flags
				// reset to 0.
				app.now_ani_ptn_idx[i] = -1;
				app.btl_chr_ptn[i] = 0;
				app.btl_chr_hp_max[i] = 0;
				app.btl_chr_hp_max_kp[i] = 0;
				app.btl_chr_hp[i] = 0;
				app.btl_chr_hp_write[i] = 0;
				app.btl_chr_sp[i] = 0;
				app.btl_chr_sp_write[i] = 0;
				app.btl_chr_sp_max[i] = 0;
				app.btl_chr_sp_max_kp[i] = 0;
				app.btl_chr_str[i] = 0;
				app.btl_chr_str2[i] = 0;
				app.btl_chr_atk2[i] = 0;
				app.btl_chr_def[i] = 0;
				app.btl_chr_def2[i] = 0;
				app.btl_chr_agl[i] = 0;
				app.btl_chr_agl2[i] = 0;
				app.btl_chr_mnd[i] = 0;
				app.btl_chr_mnd2[i] = 0;
				app.btl_chr_mdef[i] = 0;
				app.btl_chr_mdef2[i] = 0;
				app.btl_chr_str_keep[i] = 0;
				app.btl_chr_def_keep[i] = 0;
				app.btl_chr_mnd_keep[i] = 0;
				app.btl_chr_mdef_keep[i] = 0;
				app.btl_chr_agl_keep[i] = 0;
				app.btl_chr_stat[i] = 0;
				app.btl_chr_size[i] = 0;
				app.btl_chr_area[i] = 0;
				app.btl_chr_skill[i] = 0;
				app.btl_chr_img_no[i] = 0;
				app.btl_chr_col_no[i] = 0;
				app.btl_chr_pos[i] = 0;
				app.btl_chr_ptn_chg[i] = (app.btl_chr_now_ptn[i] = -1);
				app.btl_chr_ptn_chg_time[i] = 0;
				app.btl_chr_ptn_chg_idx[i] = 0;
				app.btl_act_que_time_cnt[i] = 0;
				app.btl_chr_turn[i] = 0;
				app.btl_ref_draw_time[i] = 0;
				app.btl_chr_vector[i] = 0;
				app.over_kill_num[i] = 0;
				app.btl_chr_lv[i] = 0;
				app.skl_count[i] = 0;
				app.btl_chr_ptn_chg_req[i] = -1;
				app.btl_damage_keep[i] = 0;
				app.btl_chr_flg[i] = 0;
				app.btl_chr_flg2[i] = 0;
				app.btl_chr_flg3[i] = 0;
				app.btl_chr_stat[i] = 0;
				app.btl_chr_add_str[i] = 0;
				app.btl_chr_add_def[i] = 0;
				app.btl_chr_add_agl[i] = 0;
				app.btl_chr_add_mnd[i] = 0;
				app.btl_chr_add_mdef[i] = 0;
				app.btl_chr_add_str2[i] = 0;
				app.btl_chr_add_def2[i] = 0;
				app.btl_chr_add_agl2[i] = 0;
				app.btl_chr_add_mnd2[i] = 0;
				app.btl_chr_add_mdef2[i] = 0;
				app.btl_chr_atk2[i] = 0;
				app.btl_chr_mnd2[i] = 0;
				app.btl_chr_mdef2[i] = 0;
				app.btl_chr_alpha[i] = 0;
				app.btl_chr_alpha_now[i] = 0f;
				app.btl_chr_str[i] = 0;
				app.btl_chr_def[i] = 0;
				app.btl_chr_mnd[i] = 0;
				app.btl_chr_mdef[i] = 0;
				app.btl_chr_agl[i] = 0;
				app.btl_chr_str_keep[i] = 0;
				app.btl_chr_def_keep[i] = 0;
				app.btl_chr_mnd_keep[i] = 0;
				app.btl_chr_mdef_keep[i] = 0;
				app.btl_chr_agl_keep[i] = 0;
				app.kp_add_fuyuu_ofs_y[i] = 0f;
				app.btl_up_damage[i] = 0;
				// Each character has 46 status counters; the copy loops below use the same inner
				// count.
				for (int j = 0; j < 46; j++)
				{
					app.btl_chr_stat_counter[i][j] = 0;
					app.btl_stat_chk_start_cnt[i][j] = 0;
					app.btl_stat_chk_max_cnt[i][j] = 0;
				}
				app.nor_atk_hit_flg[i] = false;
				app.nor_atk_cri_flg[i] = false;
				app.action_two_flg[i] = false;
				app.btl_chr_drain_damage[i] = 0;
				// Colour multipliers return to 1 in all three channels rather than 0.
				app.btl_chr_col[i, 0] = 1f;
				app.btl_chr_col[i, 1] = 1f;
				app.btl_chr_col[i, 2] = 1f;
			}
			// Set for every slot below the old btl_ply_max, so none of these slots still holds an
			// outgoing member id when the new party is counted.
			app.scr_hensu[269 + i] = -1;
			i++;
		}
		btl_party_set(app, party_idx);
		// The old player count is kept because btl_ply_max is recomputed next, and the difference
		// between old and new drives every enemy move below.
		int btl_ply_max = (int)app.btl_ply_max;
		app.btl_ply_max = 0;
		// The new player count is the number of the four member slots that are not -1; for
		// example, slots {3, -1, 7, 2} give 3.
		for (i = 0; i < 4; i++)
		{
			if (app.scr_hensu[269 + i] != -1)
			{
				app.btl_ply_max += 1;
			}
		}
		int btl_chr_max = (int)app.btl_chr_max;
		// The enemy count is unchanged, so new total = new players + (old total - old players).
		// For example, 2 players and 3 enemies (total 5) switching to 4 players gives 4 + 3 = 7.
		app.btl_chr_max = (short)((int)app.btl_ply_max + (btl_chr_max - btl_ply_max));
		// Enemy records start right after the players, so they move up by the difference when the
		// party grows and down when it shrinks; equal sizes need no move.
		if (btl_ply_max < (int)app.btl_ply_max)
		{
			// Copies run from the last enemy backwards because source and destination overlap. In
			// the example above, sources 2..4 go to 4..6 in the order 4→6, 3→5, 2→4; a forward
			// copy would overwrite index 4 before reading it.
			for (i = 0; i < btl_chr_max - btl_ply_max; i++)
			{
				app.btl_chr_ptn[(int)app.btl_chr_max - 1 - i] = app.btl_chr_ptn[btl_chr_max - 1 - i];
				app.btl_chr_hp_max[(int)app.btl_chr_max - 1 - i] = app.btl_chr_hp_max[btl_chr_max - 1 - i];
				app.btl_chr_hp_max_kp[(int)app.btl_chr_max - 1 - i] = app.btl_chr_hp_max_kp[btl_chr_max - 1 - i];
				app.btl_chr_hp[(int)app.btl_chr_max - 1 - i] = app.btl_chr_hp[btl_chr_max - 1 - i];
				app.btl_chr_hp_write[(int)app.btl_chr_max - 1 - i] = app.btl_chr_hp_write[btl_chr_max - 1 - i];
				app.btl_chr_sp[(int)app.btl_chr_max - 1 - i] = app.btl_chr_sp[btl_chr_max - 1 - i];
				app.btl_chr_sp_write[(int)app.btl_chr_max - 1 - i] = app.btl_chr_sp_write[btl_chr_max - 1 - i];
				app.btl_chr_sp_max[(int)app.btl_chr_max - 1 - i] = app.btl_chr_sp_max[btl_chr_max - 1 - i];
				app.btl_chr_sp_max_kp[(int)app.btl_chr_max - 1 - i] = app.btl_chr_sp_max_kp[btl_chr_max - 1 - i];
				app.btl_chr_str[(int)app.btl_chr_max - 1 - i] = app.btl_chr_str[btl_chr_max - 1 - i];
				app.btl_chr_str2[(int)app.btl_chr_max - 1 - i] = app.btl_chr_str2[btl_chr_max - 1 - i];
				app.btl_chr_atk2[(int)app.btl_chr_max - 1 - i] = app.btl_chr_atk2[btl_chr_max - 1 - i];
				app.btl_chr_def[(int)app.btl_chr_max - 1 - i] = app.btl_chr_def[btl_chr_max - 1 - i];
				app.btl_chr_def2[(int)app.btl_chr_max - 1 - i] = app.btl_chr_def2[btl_chr_max - 1 - i];
				app.btl_chr_agl[(int)app.btl_chr_max - 1 - i] = app.btl_chr_agl[btl_chr_max - 1 - i];
				app.btl_chr_agl2[(int)app.btl_chr_max - 1 - i] = app.btl_chr_agl2[btl_chr_max - 1 - i];
				app.btl_chr_mnd[(int)app.btl_chr_max - 1 - i] = app.btl_chr_mnd[btl_chr_max - 1 - i];
				app.btl_chr_mnd2[(int)app.btl_chr_max - 1 - i] = app.btl_chr_mnd2[btl_chr_max - 1 - i];
				app.btl_chr_mdef[(int)app.btl_chr_max - 1 - i] = app.btl_chr_mdef[btl_chr_max - 1 - i];
				app.btl_chr_mdef2[(int)app.btl_chr_max - 1 - i] = app.btl_chr_mdef2[btl_chr_max - 1 - i];
				app.btl_chr_str_keep[(int)app.btl_chr_max - 1 - i] = app.btl_chr_str_keep[btl_chr_max - 1 - i];
				app.btl_chr_def_keep[(int)app.btl_chr_max - 1 - i] = app.btl_chr_def_keep[btl_chr_max - 1 - i];
				app.btl_chr_mnd_keep[(int)app.btl_chr_max - 1 - i] = app.btl_chr_mnd_keep[btl_chr_max - 1 - i];
				app.btl_chr_mdef_keep[(int)app.btl_chr_max - 1 - i] = app.btl_chr_mdef_keep[btl_chr_max - 1 - i];
				app.btl_chr_agl_keep[(int)app.btl_chr_max - 1 - i] = app.btl_chr_agl_keep[btl_chr_max - 1 - i];
				app.btl_chr_stat[(int)app.btl_chr_max - 1 - i] = app.btl_chr_stat[btl_chr_max - 1 - i];
				app.btl_chr_size[(int)app.btl_chr_max - 1 - i] = app.btl_chr_size[btl_chr_max - 1 - i];
				app.btl_chr_area[(int)app.btl_chr_max - 1 - i] = app.btl_chr_area[btl_chr_max - 1 - i];
				app.btl_chr_skill[(int)app.btl_chr_max - 1 - i] = app.btl_chr_skill[btl_chr_max - 1 - i];
				app.btl_chr_img_no[(int)app.btl_chr_max - 1 - i] = app.btl_chr_img_no[btl_chr_max - 1 - i];
				app.btl_chr_col_no[(int)app.btl_chr_max - 1 - i] = app.btl_chr_col_no[btl_chr_max - 1 - i];
				app.btl_chr_pos[(int)app.btl_chr_max - 1 - i] = app.btl_chr_pos[btl_chr_max - 1 - i];
				app.btl_chr_ptn_chg[(int)app.btl_chr_max - 1 - i] = app.btl_chr_ptn_chg[btl_chr_max - 1 - i];
				app.btl_chr_now_ptn[(int)app.btl_chr_max - 1 - i] = app.btl_chr_now_ptn[btl_chr_max - 1 - i];
				app.btl_chr_ptn_chg_time[(int)app.btl_chr_max - 1 - i] = app.btl_chr_ptn_chg_time[btl_chr_max - 1 - i];
				app.btl_chr_ptn_chg_idx[(int)app.btl_chr_max - 1 - i] = app.btl_chr_ptn_chg_idx[btl_chr_max - 1 - i];
				app.btl_act_que_time_cnt[(int)app.btl_chr_max - 1 - i] = app.btl_act_que_time_cnt[btl_chr_max - 1 - i];
				app.btl_chr_turn[(int)app.btl_chr_max - 1 - i] = app.btl_chr_turn[btl_chr_max - 1 - i];
				app.btl_ref_draw_time[(int)app.btl_chr_max - 1 - i] = app.btl_ref_draw_time[btl_chr_max - 1 - i];
				app.btl_chr_vector[(int)app.btl_chr_max - 1 - i] = app.btl_chr_vector[btl_chr_max - 1 - i];
				app.over_kill_num[(int)app.btl_chr_max - 1 - i] = app.over_kill_num[btl_chr_max - 1 - i];
				app.btl_chr_lv[(int)app.btl_chr_max - 1 - i] = app.btl_chr_lv[btl_chr_max - 1 - i];
				app.skl_count[(int)app.btl_chr_max - 1 - i] = app.skl_count[btl_chr_max - 1 - i];
				app.btl_chr_ptn_chg_req[(int)app.btl_chr_max - 1 - i] = app.btl_chr_ptn_chg_req[btl_chr_max - 1 - i];
				app.btl_chr_flg[(int)app.btl_chr_max - 1 - i] = app.btl_chr_flg[btl_chr_max - 1 - i];
				app.btl_chr_flg2[(int)app.btl_chr_max - 1 - i] = app.btl_chr_flg2[btl_chr_max - 1 - i];
				app.btl_chr_flg3[(int)app.btl_chr_max - 1 - i] = app.btl_chr_flg3[btl_chr_max - 1 - i];
				app.btl_chr_stat[(int)app.btl_chr_max - 1 - i] = app.btl_chr_stat[btl_chr_max - 1 - i];
				app.btl_chr_add_str[(int)app.btl_chr_max - 1 - i] = app.btl_chr_add_str[btl_chr_max - 1 - i];
				app.btl_chr_add_def[(int)app.btl_chr_max - 1 - i] = app.btl_chr_add_def[btl_chr_max - 1 - i];
				app.btl_chr_add_agl[(int)app.btl_chr_max - 1 - i] = app.btl_chr_add_agl[btl_chr_max - 1 - i];
				app.btl_chr_add_mnd[(int)app.btl_chr_max - 1 - i] = app.btl_chr_add_mnd[btl_chr_max - 1 - i];
				app.btl_chr_add_mdef[(int)app.btl_chr_max - 1 - i] = app.btl_chr_add_mdef[btl_chr_max - 1 - i];
				app.btl_chr_add_str2[(int)app.btl_chr_max - 1 - i] = app.btl_chr_add_str2[btl_chr_max - 1 - i];
				app.btl_chr_add_def2[(int)app.btl_chr_max - 1 - i] = app.btl_chr_add_def2[btl_chr_max - 1 - i];
				app.btl_chr_add_agl2[(int)app.btl_chr_max - 1 - i] = app.btl_chr_add_agl2[btl_chr_max - 1 - i];
				app.btl_chr_add_mnd2[(int)app.btl_chr_max - 1 - i] = app.btl_chr_add_mnd2[btl_chr_max - 1 - i];
				app.btl_chr_add_mdef2[(int)app.btl_chr_max - 1 - i] = app.btl_chr_add_mdef2[btl_chr_max - 1 - i];
				app.btl_chr_atk2[(int)app.btl_chr_max - 1 - i] = app.btl_chr_atk2[btl_chr_max - 1 - i];
				app.btl_chr_mnd2[(int)app.btl_chr_max - 1 - i] = app.btl_chr_mnd2[btl_chr_max - 1 - i];
				app.btl_chr_mdef2[(int)app.btl_chr_max - 1 - i] = app.btl_chr_mdef2[btl_chr_max - 1 - i];
				app.btl_chr_alpha[(int)app.btl_chr_max - 1 - i] = app.btl_chr_alpha[btl_chr_max - 1 - i];
				app.btl_chr_alpha_now[(int)app.btl_chr_max - 1 - i] = app.btl_chr_alpha_now[btl_chr_max - 1 - i];
				app.btl_chr_str[(int)app.btl_chr_max - 1 - i] = app.btl_chr_str[btl_chr_max - 1 - i];
				app.btl_chr_def[(int)app.btl_chr_max - 1 - i] = app.btl_chr_def[btl_chr_max - 1 - i];
				app.btl_chr_mnd[(int)app.btl_chr_max - 1 - i] = app.btl_chr_mnd[btl_chr_max - 1 - i];
				app.btl_chr_mdef[(int)app.btl_chr_max - 1 - i] = app.btl_chr_mdef[btl_chr_max - 1 - i];
				app.btl_chr_agl[(int)app.btl_chr_max - 1 - i] = app.btl_chr_agl[btl_chr_max - 1 - i];
				app.btl_chr_str_keep[(int)app.btl_chr_max - 1 - i] = app.btl_chr_str_keep[btl_chr_max - 1 - i];
				app.btl_chr_def_keep[(int)app.btl_chr_max - 1 - i] = app.btl_chr_def_keep[btl_chr_max - 1 - i];
				app.btl_chr_mnd_keep[(int)app.btl_chr_max - 1 - i] = app.btl_chr_mnd_keep[btl_chr_max - 1 - i];
				app.btl_chr_mdef_keep[(int)app.btl_chr_max - 1 - i] = app.btl_chr_mdef_keep[btl_chr_max - 1 - i];
				app.btl_chr_agl_keep[(int)app.btl_chr_max - 1 - i] = app.btl_chr_agl_keep[btl_chr_max - 1 - i];
				app.kp_add_fuyuu_ofs_y[(int)app.btl_chr_max - 1 - i] = app.kp_add_fuyuu_ofs_y[btl_chr_max - 1 - i];
				app.btl_up_damage[(int)app.btl_chr_max - 1 - i] = app.btl_up_damage[btl_chr_max - 1 - i];
				// The status counters are copied element by element, so each slot keeps its own
				// inner array.
				for (int i2 = 0; i2 < 46; i2++)
				{
					app.btl_chr_stat_counter[(int)app.btl_chr_max - 1 - i][i2] = app.btl_chr_stat_counter[btl_chr_max - 1 - i][i2];
					app.btl_stat_chk_start_cnt[(int)app.btl_chr_max - 1 - i][i2] = app.btl_stat_chk_start_cnt[btl_chr_max - 1 - i][i2];
					app.btl_stat_chk_max_cnt[(int)app.btl_chr_max - 1 - i][i2] = app.btl_stat_chk_max_cnt[btl_chr_max - 1 - i][i2];
				}
				app.nor_atk_hit_flg[(int)app.btl_chr_max - 1 - i] = app.nor_atk_hit_flg[btl_chr_max - 1 - i];
				app.nor_atk_cri_flg[(int)app.btl_chr_max - 1 - i] = app.nor_atk_cri_flg[btl_chr_max - 1 - i];
				app.action_two_flg[(int)app.btl_chr_max - 1 - i] = app.action_two_flg[btl_chr_max - 1 - i];
				app.btl_chr_drain_damage[(int)app.btl_chr_max - 1 - i] = app.btl_chr_drain_damage[btl_chr_max - 1 - i];
				app.btl_chr_col[(int)app.btl_chr_max - 1 - i, 0] = app.btl_chr_col[btl_chr_max - 1 - i, 0];
				app.btl_chr_col[(int)app.btl_chr_max - 1 - i, 1] = app.btl_chr_col[btl_chr_max - 1 - i, 1];
				app.btl_chr_col[(int)app.btl_chr_max - 1 - i, 2] = app.btl_chr_col[btl_chr_max - 1 - i, 2];
			}
		}
		else if (btl_ply_max > (int)app.btl_ply_max)
		{
			// Shrinking party: enemies move down and are copied front to back, which works because
			// each destination index is below its source. For example, 4 players and 3 enemies
			// going to 2 players copy 4→2, 5→3, 6→4. The bound is the enemy count computed from
			// the new totals.
			for (i = 0; i < (int)app.btl_chr_max - (int)app.btl_ply_max; i++)
			{
				app.btl_chr_ptn[(int)app.btl_ply_max + i] = app.btl_chr_ptn[btl_ply_max + i];
				app.btl_chr_hp_max[(int)app.btl_ply_max + i] = app.btl_chr_hp_max[btl_ply_max + i];
				app.btl_chr_hp_max_kp[(int)app.btl_ply_max + i] = app.btl_chr_hp_max_kp[btl_ply_max + i];
				app.btl_chr_hp[(int)app.btl_ply_max + i] = app.btl_chr_hp[btl_ply_max + i];
				app.btl_chr_hp_write[(int)app.btl_ply_max + i] = app.btl_chr_hp_write[btl_ply_max + i];
				app.btl_chr_sp[(int)app.btl_ply_max + i] = app.btl_chr_sp[btl_ply_max + i];
				app.btl_chr_sp_write[(int)app.btl_ply_max + i] = app.btl_chr_sp_write[btl_ply_max + i];
				app.btl_chr_sp_max[(int)app.btl_ply_max + i] = app.btl_chr_sp_max[btl_ply_max + i];
				app.btl_chr_sp_max_kp[(int)app.btl_ply_max + i] = app.btl_chr_sp_max_kp[btl_ply_max + i];
				app.btl_chr_str[(int)app.btl_ply_max + i] = app.btl_chr_str[btl_ply_max + i];
				app.btl_chr_str2[(int)app.btl_ply_max + i] = app.btl_chr_str2[btl_ply_max + i];
				app.btl_chr_atk2[(int)app.btl_ply_max + i] = app.btl_chr_atk2[btl_ply_max + i];
				app.btl_chr_def[(int)app.btl_ply_max + i] = app.btl_chr_def[btl_ply_max + i];
				app.btl_chr_def2[(int)app.btl_ply_max + i] = app.btl_chr_def2[btl_ply_max + i];
				app.btl_chr_agl[(int)app.btl_ply_max + i] = app.btl_chr_agl[btl_ply_max + i];
				app.btl_chr_agl2[(int)app.btl_ply_max + i] = app.btl_chr_agl2[btl_ply_max + i];
				app.btl_chr_mnd[(int)app.btl_ply_max + i] = app.btl_chr_mnd[btl_ply_max + i];
				app.btl_chr_mnd2[(int)app.btl_ply_max + i] = app.btl_chr_mnd2[btl_ply_max + i];
				app.btl_chr_mdef[(int)app.btl_ply_max + i] = app.btl_chr_mdef[btl_ply_max + i];
				app.btl_chr_mdef2[(int)app.btl_ply_max + i] = app.btl_chr_mdef2[btl_ply_max + i];
				app.btl_chr_str_keep[(int)app.btl_ply_max + i] = app.btl_chr_str_keep[btl_ply_max + i];
				app.btl_chr_def_keep[(int)app.btl_ply_max + i] = app.btl_chr_def_keep[btl_ply_max + i];
				app.btl_chr_mnd_keep[(int)app.btl_ply_max + i] = app.btl_chr_mnd_keep[btl_ply_max + i];
				app.btl_chr_mdef_keep[(int)app.btl_ply_max + i] = app.btl_chr_mdef_keep[btl_ply_max + i];
				app.btl_chr_agl_keep[(int)app.btl_ply_max + i] = app.btl_chr_agl_keep[btl_ply_max + i];
				app.btl_chr_stat[(int)app.btl_ply_max + i] = app.btl_chr_stat[btl_ply_max + i];
				app.btl_chr_size[(int)app.btl_ply_max + i] = app.btl_chr_size[btl_ply_max + i];
				app.btl_chr_area[(int)app.btl_ply_max + i] = app.btl_chr_area[btl_ply_max + i];
				app.btl_chr_skill[(int)app.btl_ply_max + i] = app.btl_chr_skill[btl_ply_max + i];
				app.btl_chr_img_no[(int)app.btl_ply_max + i] = app.btl_chr_img_no[btl_ply_max + i];
				app.btl_chr_col_no[(int)app.btl_ply_max + i] = app.btl_chr_col_no[btl_ply_max + i];
				app.btl_chr_pos[(int)app.btl_ply_max + i] = app.btl_chr_pos[btl_ply_max + i];
				app.btl_chr_ptn_chg[(int)app.btl_ply_max + i] = app.btl_chr_ptn_chg[btl_ply_max + i];
				app.btl_chr_now_ptn[(int)app.btl_ply_max + i] = app.btl_chr_now_ptn[btl_ply_max + i];
				app.btl_chr_ptn_chg_time[(int)app.btl_ply_max + i] = app.btl_chr_ptn_chg_time[btl_ply_max + i];
				app.btl_chr_ptn_chg_idx[(int)app.btl_ply_max + i] = app.btl_chr_ptn_chg_idx[btl_ply_max + i];
				app.btl_act_que_time_cnt[(int)app.btl_ply_max + i] = app.btl_act_que_time_cnt[btl_ply_max + i];
				app.btl_chr_turn[(int)app.btl_ply_max + i] = app.btl_chr_turn[btl_ply_max + i];
				app.btl_ref_draw_time[(int)app.btl_ply_max + i] = app.btl_ref_draw_time[btl_ply_max + i];
				app.btl_chr_vector[(int)app.btl_ply_max + i] = app.btl_chr_vector[btl_ply_max + i];
				app.over_kill_num[(int)app.btl_ply_max + i] = app.over_kill_num[btl_ply_max + i];
				app.btl_chr_lv[(int)app.btl_ply_max + i] = app.btl_chr_lv[btl_ply_max + i];
				app.skl_count[(int)app.btl_ply_max + i] = app.skl_count[btl_ply_max + i];
				app.btl_chr_ptn_chg_req[(int)app.btl_ply_max + i] = app.btl_chr_ptn_chg_req[btl_ply_max + i];
				app.btl_chr_flg[(int)app.btl_ply_max + i] = app.btl_chr_flg[btl_ply_max + i];
				app.btl_chr_flg2[(int)app.btl_ply_max + i] = app.btl_chr_flg2[btl_ply_max + i];
				app.btl_chr_flg3[(int)app.btl_ply_max + i] = app.btl_chr_flg3[btl_ply_max + i];
				app.btl_chr_stat[(int)app.btl_ply_max + i] = app.btl_chr_stat[btl_ply_max + i];
				app.btl_chr_add_str[(int)app.btl_ply_max + i] = app.btl_chr_add_str[btl_ply_max + i];
				app.btl_chr_add_def[(int)app.btl_ply_max + i] = app.btl_chr_add_def[btl_ply_max + i];
				app.btl_chr_add_agl[(int)app.btl_ply_max + i] = app.btl_chr_add_agl[btl_ply_max + i];
				app.btl_chr_add_mnd[(int)app.btl_ply_max + i] = app.btl_chr_add_mnd[btl_ply_max + i];
				app.btl_chr_add_mdef[(int)app.btl_ply_max + i] = app.btl_chr_add_mdef[btl_ply_max + i];
				app.btl_chr_add_str2[(int)app.btl_ply_max + i] = app.btl_chr_add_str2[btl_ply_max + i];
				app.btl_chr_add_def2[(int)app.btl_ply_max + i] = app.btl_chr_add_def2[btl_ply_max + i];
				app.btl_chr_add_agl2[(int)app.btl_ply_max + i] = app.btl_chr_add_agl2[btl_ply_max + i];
				app.btl_chr_add_mnd2[(int)app.btl_ply_max + i] = app.btl_chr_add_mnd2[btl_ply_max + i];
				app.btl_chr_add_mdef2[(int)app.btl_ply_max + i] = app.btl_chr_add_mdef2[btl_ply_max + i];
				app.btl_chr_atk2[(int)app.btl_ply_max + i] = app.btl_chr_atk2[btl_ply_max + i];
				app.btl_chr_mnd2[(int)app.btl_ply_max + i] = app.btl_chr_mnd2[btl_ply_max + i];
				app.btl_chr_mdef2[(int)app.btl_ply_max + i] = app.btl_chr_mdef2[btl_ply_max + i];
				app.btl_chr_alpha[(int)app.btl_ply_max + i] = app.btl_chr_alpha[btl_ply_max + i];
				app.btl_chr_alpha_now[(int)app.btl_ply_max + i] = app.btl_chr_alpha_now[btl_ply_max + i];
				app.btl_chr_str[(int)app.btl_ply_max + i] = app.btl_chr_str[btl_ply_max + i];
				app.btl_chr_def[(int)app.btl_ply_max + i] = app.btl_chr_def[btl_ply_max + i];
				app.btl_chr_mnd[(int)app.btl_ply_max + i] = app.btl_chr_mnd[btl_ply_max + i];
				app.btl_chr_mdef[(int)app.btl_ply_max + i] = app.btl_chr_mdef[btl_ply_max + i];
				app.btl_chr_agl[(int)app.btl_ply_max + i] = app.btl_chr_agl[btl_ply_max + i];
				app.btl_chr_str_keep[(int)app.btl_ply_max + i] = app.btl_chr_str_keep[btl_ply_max + i];
				app.btl_chr_def_keep[(int)app.btl_ply_max + i] = app.btl_chr_def_keep[btl_ply_max + i];
				app.btl_chr_mnd_keep[(int)app.btl_ply_max + i] = app.btl_chr_mnd_keep[btl_ply_max + i];
				app.btl_chr_mdef_keep[(int)app.btl_ply_max + i] = app.btl_chr_mdef_keep[btl_ply_max + i];
				app.btl_chr_agl_keep[(int)app.btl_ply_max + i] = app.btl_chr_agl_keep[btl_ply_max + i];
				app.kp_add_fuyuu_ofs_y[(int)app.btl_ply_max + i] = app.kp_add_fuyuu_ofs_y[btl_ply_max + i];
				app.btl_up_damage[(int)app.btl_ply_max + i] = app.btl_up_damage[btl_ply_max + i];
				for (int j = 0; j < 46; j++)
				{
					app.btl_chr_stat_counter[(int)app.btl_ply_max + i][j] = app.btl_chr_stat_counter[btl_ply_max + i][j];
					app.btl_stat_chk_start_cnt[(int)app.btl_ply_max + i][j] = app.btl_stat_chk_start_cnt[btl_ply_max + i][j];
					app.btl_stat_chk_max_cnt[(int)app.btl_ply_max + i][j] = app.btl_stat_chk_max_cnt[btl_ply_max + i][j];
				}
				app.nor_atk_hit_flg[(int)app.btl_ply_max + i] = app.nor_atk_hit_flg[btl_ply_max + i];
				app.nor_atk_cri_flg[(int)app.btl_ply_max + i] = app.nor_atk_cri_flg[btl_ply_max + i];
				app.action_two_flg[(int)app.btl_ply_max + i] = app.action_two_flg[btl_ply_max + i];
				app.btl_chr_drain_damage[(int)app.btl_ply_max + i] = app.btl_chr_drain_damage[btl_ply_max + i];
				app.btl_chr_col[(int)app.btl_ply_max + i, 0] = app.btl_chr_col[btl_ply_max + i, 0];
				app.btl_chr_col[(int)app.btl_ply_max + i, 1] = app.btl_chr_col[btl_ply_max + i, 1];
				app.btl_chr_col[(int)app.btl_ply_max + i, 2] = app.btl_chr_col[btl_ply_max + i, 2];
			}
		}
		// Both counts are zeroed before btl_ply_chr_make runs; the enemy total is added back
		// afterwards from the saved locals.
		app.btl_ply_max = 0;
		app.btl_chr_max = 0;
		this.btl_ply_chr_make(app);
		app.battle_flg = true;
		// btl_chr_max becomes the unchanged enemy count plus whatever btl_ply_max holds after
		// btl_ply_chr_make.
		app.btl_chr_max = (short)(btl_chr_max - btl_ply_max);
		app.btl_chr_max += app.btl_ply_max;
		app.btl_active_party = (sbyte)party_idx;
		// Every used entry (not -1) of the 9-entry area_emy_idx_tbl is shifted by the same offset
		// as the enemy records. For example, going from 4 players to 2, an entry of 5 becomes 5 -
		// (4 - 2) = 3.
		for (i = 0; i < 9; i++)
		{
			if (app.area_emy_idx_tbl[i] != -1)
			{
				app.area_emy_idx_tbl[i] -= (sbyte)(btl_ply_max - (int)app.btl_ply_max);
			}
		}
		// The action queue is rewritten in index order, players first, listing only characters
		// with HP above 0; k ends as the number of entries written.
		i = 0;
		int k = 0;
		while (i < (int)app.btl_chr_max)
		{
			if (app.btl_chr_hp[i] > 0)
			{
				app.btl_act_que_tbl[k++] = (short)i;
			}
			i++;
		}
		// Each occupied player slot takes its 6 position values from the table row for the current
		// party size (btl_ply_max - 1), so a 3-member party reads row 2.
		for (i = 0; i < (int)app.btl_ply_max; i++)
		{
			if (app.scr_hensu[269 + i] >= 0)
			{
				for (k = 0; k < 6; k++)
				{
					app.btl_chr_pos_dat[i, k] = this.btl_chr_pos_dat_sub[(int)(app.btl_ply_max - 1)][i][k];
				}
				// When screen_ofy is positive, component 0 of the position is shifted by 0.4.
				if (this.screen_ofy > 0)
				{
					app.btl_chr_pos_dat[i, 0] += 0.4f;
				}
			}
		}
		// These four calls come after the roster, queue and btl_chr_pos_dat have all been rebuilt.
		this.now_btl_jinkei_type_set(app);
		this.btl_brain_set(app);
		this.btl_chr_pos_set(app);
		this.btl_cam_alpha_tra_reset(app, 0);
		for (i = 0; i < (int)app.btl_ply_max; i++)
		{
			// A player gets animation request 7 if any bit of the 48896 mask is set in its status
			// or its HP is under a fifth of max. The fifth uses integer division: with hp_max 99
			// the limit is 19, so HP 18 triggers the request and HP 19 does not.
			if ((app.btl_chr_stat[i] & 48896) != 0 || app.btl_chr_hp[i] < app.btl_chr_hp_max[i] / 5)
			{
				// The request is keyed by the member id from scr_hensu[269+i], not by the slot
				// index.
				this.btl_animation_req(app.scr_hensu[269 + i], 7, 0f, 0);
			}
			if (app.big_emy_flg)
			{
				// With big_emy_flg, strength gains str2 times the percentage returned by
				// soubi_kouka_chk with 100; for example, str2 200 and a result of 10 add 20. The
				// keep copy is set to the boosted value.
				app.btl_chr_str[i] += (short)(app.btl_chr_str2[i] * (int)this.soubi_kouka_chk(app, i, 100) / 100);
				app.btl_chr_str_keep[i] = app.btl_chr_str[i];
			}
			if (app.small_emy_flg)
			{
				// With small_emy_flg, agility grows by its own current value times the percentage
				// from soubi_kouka_chk with 101; for example, agl 50 and a result of 20 add 10.
				// The keep copy follows.
				app.btl_chr_agl[i] += (short)(app.btl_chr_agl[i] * (int)this.soubi_kouka_chk(app, i, 101) / 100);
				app.btl_chr_agl_keep[i] = app.btl_chr_agl[i];
			}
		}
	}

	/// <summary>
	/// Returns the position 0–11 of chr in the 12-entry list at scr_hensu[7931..7942], or -1 if chr
	/// is absent; if chr appears twice, the first match wins.
	/// </summary>
	private int btl_party_idx(gameSystem.GameLib app, int chr)
	{
		int result = -1;
		for (int i = 0; i < 12; i++)
		{
			if (app.scr_hensu[7931 + i] == chr)
			{
				result = i;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Records one command for the character at the head of btl_act_que_tbl. Each call writes the
	/// row [actor, com, com_dat, com_tag] at btl_command_set_idx, advances that index and sets
	/// btl_pha to 1, so btl_command_set_idx counts rows, not characters.
	/// </summary>
	private void btl_command_set(gameSystem.GameLib app, int com, int com_dat, int com_tag)
	{
		// The actor is read from the queue head before the queue may rotate below.
		int num = (int)app.btl_act_que_tbl[0];
		app.btl_command_dat[(int)app.btl_command_set_idx, 0] = (short)num;
		app.btl_command_dat[(int)app.btl_command_set_idx, 1] = (short)com;
		app.btl_command_dat[(int)app.btl_command_set_idx, 2] = (short)com_dat;
		app.btl_command_dat[(int)app.btl_command_set_idx, 3] = (short)com_tag;
		app.btl_command_set_idx += 1;
		app.btl_pha = 1;
		// A second command is allowed when the actor has flg2 bit 262144 or two_active_flg is on,
		// has not already used its extra action, and status bit 256 is clear. In that case the
		// actor stays at the queue head, so the next call records its second command.
		if (((app.btl_chr_flg2[num] & 262144) != 0 || app.two_active_flg) && !app.action_two_flg[num] && (app.btl_chr_stat[num] & 256) == 0)
		{
			app.action_two_flg[num] = true;
		}
		else
		{
			// Otherwise the flag is cleared and the first btl_chr_max - btl_chr_death queue
			// entries rotate, moving the actor to the end: with 3 living characters, [2, 0, 5]
			// becomes [0, 5, 2].
			app.action_two_flg[num] = false;
			int i;
			for (i = 1; i < (int)(app.btl_chr_max - app.btl_chr_death); i++)
			{
				app.btl_act_que_tbl[i - 1] = app.btl_act_que_tbl[i];
			}
			app.btl_act_que_tbl[i - 1] = (short)num;
		}
		// Only the rotating branch counts toward btl_command_set_max, so an actor with two
		// commands adds two rows but counts once. When the count reaches the number of living
		// characters, command entry ends; for example, 3 living characters with one double action
		// give 4 rows and a count of 3.
		if (!app.action_two_flg[num])
		{
			app.btl_command_set_max += 1;
			if ((int)app.btl_command_set_max >= (int)(app.btl_chr_max - app.btl_chr_death))
			{
				this.btl_com_set_end(app);
			}
		}
	}

	/// <summary>
	/// Finalises the command list once every living character has chosen: it resets the read
	/// position, marks entry as finished, walks every recorded row and then sorts.
	/// </summary>
	private void btl_com_set_end(gameSystem.GameLib app)
	{
		app.btl_command_set_now_idx = 0;
		app.btl_command_set_end = true;
		app.btl_change_flg = false;
		for (int i = 0; i < (int)app.btl_command_set_idx; i++)
		{
			// A com 1 row from a player (actor index below btl_ply_max) requests animation 4 for
			// that member and sets bit 4 in btl_chr_flg. If the skill's column 9 is 255 or 262, it
			// also adjusts a counter.
			if ((int)app.btl_command_dat[i, 0] < (int)app.btl_ply_max && app.btl_command_dat[i, 1] == 1)
			{
				this.btl_animation_req(app.scr_hensu[269 + (int)app.btl_command_dat[i, 0]], 4, 0f, 0);
				app.btl_chr_flg[(int)app.btl_command_dat[i, 0]] |= 4;
				// For column 9 = 255 the counter index comes from column 14 of the skill row, and
				// for 262 from column 12; the counter itself is scr_flg[660 + index].
				if (this.skill_data_tbl[(int)app.btl_command_dat[i, 2]][9] == 255)
				{
					app.scr_flg[660 + (int)this.skill_data_tbl[(int)app.btl_command_dat[i, 2]][14]] += 1;
					// The counter is incremented; have_item_list_reset is called only if the
					// result is exactly 0 and the index is below 115.
					if (app.scr_flg[660 + (int)this.skill_data_tbl[(int)app.btl_command_dat[i, 2]][14]] == 0 && (int)this.skill_data_tbl[(int)app.btl_command_dat[i, 2]][14] < 115)
					{
						this.have_item_list_reset(app);
					}
				}
				else if (this.skill_data_tbl[(int)app.btl_command_dat[i, 2]][9] == 262)
				{
					app.scr_flg[660 + (int)this.skill_data_tbl[(int)app.btl_command_dat[i, 2]][12]] += 1;
					if (app.scr_flg[660 + (int)this.skill_data_tbl[(int)app.btl_command_dat[i, 2]][12]] == 0 && (int)this.skill_data_tbl[(int)app.btl_command_dat[i, 2]][12] < 115)
					{
						this.have_item_list_reset(app);
					}
				}
			}
			else if (app.btl_command_dat[i, 1] == 5)
			{
				// A com 5 row uses com_dat directly as the counter index, with the same rule of 0
				// and below 115. This branch is reached only when the row is not a player's com 1.
				app.scr_flg[660 + (int)app.btl_command_dat[i, 2]] += 1;
				if (app.scr_flg[660 + (int)app.btl_command_dat[i, 2]] == 0 && (int)app.btl_command_dat[i, 2] < 115)
				{
					this.have_item_list_reset(app);
				}
			}
		}
		// Sorting runs last, over all btl_command_set_idx rows, after every row's counters and
		// flags are updated.
		this.btl_com_sort(app);
	}
}
