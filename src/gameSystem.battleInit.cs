/*
 * Prepares the battle state held on the shared GameLib object and adds the combatants to it.
 * btl_init returns the per-combatant arrays, the request tables and the scalar battle flags to
 * their starting values; when btl_retry_flg is non-zero, a few treasure, TAG-effect and opening
 * flags are kept. btl_chr_make then appends one combatant at slot btl_chr_max: it clamps the stats
 * and copies them into the keep arrays, restores status counters for party members, loads the
 * model for image-backed entries through btl_emy_model_set, and works out draw positions.
 * btl_chr_pos_set runs last and gives each party member and each live enemy a position row.
 * btl_init must run before the first btl_chr_make, because it zeroes the counters that
 * btl_chr_make uses as its slot index.
 */
using UnityEngine;
/// <summary>
/// Game system.
/// </summary>
public partial class gameSystem
{
	/// <summary>
	/// Btls the init.
	/// </summary>
	/// <param name="app">App.</param>
	private void btl_init(GameLib app)
	{
		int i, j;
	
		// Clears each combatant slot below KEY_DIR_SC_UP; btl_chr_pos_set skips enemy slots whose
		// btl_chr_ptn stays at -1.
		for (i = 0; i < KEY_DIR_SC_UP; i++){		// バトルキャラパラメータ
			app.btl_chr_ptn[i] = -1;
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
			app.btl_chr_pos[i] = 0;
			app.btl_chr_ptn_chg[i] = app.btl_chr_now_ptn[i] = (short)-1;
			app.btl_chr_ptn_chg_time[i] = 0;
			app.btl_chr_ptn_chg_idx[i] = 0;
			app.btl_act_que_time_cnt[i] = 0;
			app.btl_act_que_tbl[i] = 0;
			app.btl_chr_turn[i] = 0;
			app.btl_ref_draw_time[i] = 0;
			app.btl_chr_vector[i] = 0;
			app.over_kill_num[i] = 0;
			app.btl_chr_lv[i] = 0;
			app.skl_count[i] = 0;
			app.btl_chr_ptn_chg_req[i] = -1;
			app.btl_damage_keep[i] = 0;
			// btl_chr_clear runs in the middle of the loop, so flg2, flg3 and the fields after it
			// are reset here whatever that call leaves in them.
			btl_chr_clear(app, i);
			app.btl_chr_flg2[i] = 0;
			app.btl_chr_flg3[i] = 0;
			app.nor_atk_hit_flg[i] = false;
			app.nor_atk_cri_flg[i] = false;
			app.action_two_flg[i] = false;
			app.btl_chr_drain_damage[i] = 0;

			// The three colour multipliers start at 1.0; btl_emy_model_set passes these values to
			// g3d_col_set_chr when a model is loaded.
			app.btl_chr_col[i, 0] = 1.0f;
			app.btl_chr_col[i, 1] = 1.0f;
			app.btl_chr_col[i, 2] = 1.0f;

			app.btl_up_damage[i] = 0;
		}

		for (i = 0; i < 8; i++){			// バトル中に出現する戦闘エフェクトのＩＤテーブル
			app.btl_efe_obj_id[i] = null;
			app.btl_efe_obj_id_ijou[i] = null;
		}

		for ( i = 0; i < KEY_DIR_SC_UP; i++ ){
			app.lvup_cnt[0][i] = 0;
			app.lvup_cnt[1][i] = 0;
			app.lvup_cnt[2][i] = 0;
			app.lvup_ani[0][i] = 0;
			app.lvup_ani[1][i] = 0;
			app.lvup_ani[2][i] = 0;
			app.lvup_flg[i] = false;
			app.job_lvup_flg[i] = false;
			app.skl_get_flg[i] = false;
		}

		for ( i = 0; i < 4; i++ ){
			app.kabau_dam_draw_wait[i] = 0;
			app.now_ani_ptn_idx[i] = -1;
			app.steal_kaisuu[i] = 0;
			app.hard_skin_num[i] = 0;
			app.mamoru_num[i] = 0;
			app.kenbutu_num[i] = 0;
			app.brain_action_time[i] = 0;
			app.auto_brain_hosei_chk[i] = 0;
			app.btl_chr_shokugyou[i] = 0;
			app.btl_chr_syuzoku[i] = 0;
			app.kabaware_chr_idx[i] = 0;
			app.money_dream_use_flg[i] = false;
		}

		for ( i = 0; i < 4; i++ ){		// エネミー側思考ルーチン用スキルテーブル
			app.btl_emy_skill[i][0] = -120;
			app.btl_emy_skill[i][1] = -120;
			app.btl_emy_skill[i][2] = -120;
			app.btl_emy_skill[i][3] = -120;
			app.btl_emy_skill[i][4] = -120;	// 共通スキルは必ずバトル開始時に1回は使うので使わないときは-120で埋めとく。
			app.btl_mst_skl_tbl_no[i] = 0;
			app.emy_req_use_item[i] = -1;

			app.btl_chr_death_turn[i] = 0;		// 死亡したターン数
			app.skill_fore_use_flg[i] = 0;
			app.tag_lock_idx[i] = -1;
			app.btl_emy_atk_tag[i] = 0;
			app.takara_spd[i] = 0;
			app.takara_item_idx[i] = -1;
			app.takara_kara_flg[i] = false;
			app.btl_emy_item_sell_flg[i] = false;
			app.dam_bar_write_flg[i] = false;
			app.steal_end_chk[i][0] = false;
			app.steal_end_chk[i][1] = false;
			app.steal_end_chk[i][2] = false;
			app.kibako_open_chr_flg[i] = false;
			app.btl_mon_name[i] = string.Empty;
			app.keep_death_hp[i] = 0;
			app.stat_icon_draw_time[i] = 0;
			app.btl_efe_obj_id_emy[i] = null;
			// On a fresh battle the kept treasure values are reset; on a retry they are kept so
			// the chests repeat, except that the two listed item values are replaced by 0 (for
			// example, a kept 323 becomes 0).
			if( app.btl_retry_flg == 0 ){
				app.takara_item_idx_kp[i] = -1;
				app.takara_kara_flg_kp[i] = false;
			} else {
				if( app.takara_item_idx_kp[i] == 323 ||			// ゲールド、CP宝箱はリトライしてしまったら中身０にする
					app.takara_item_idx_kp[i] == 324 ){
					app.takara_item_idx_kp[i] = 0;
				}
			}
		}

		for ( i = 0; i < 9; i++ ){
			app.area_emy_idx_tbl[i] = -1;
		}

		for ( i = 0; i < KEY_DIR_6; i++ ){
			app.btbg_act_koma[i] = 0;
		}

		// TAG effect IDs are cleared only on a fresh battle, so they survive a retry.
		if( app.btl_retry_flg == 0 ){
			for ( i = 0; i < 8; i++ ){		// バトル中に出現するTAG用戦闘エフェクトのＩＤテーブル
				app.btl_efe_obj_id_tag[i] = null;
			}
		}

		for ( i = 0; i < KEY_DIR_6; i++ ) {
			for ( j = 0; j < 4; j++ ) {
				app.btl_mon_ev_cnt[j][i] = 0;
				app.btl_mon_ev_chk[j][i] = false;
			}
		}
	
		get_skill_tbl_clear(app);

		for ( j = 0; j < KEY_DIR_8; j++ ){
			for ( i = 0; i < 4; i++ ){	// バトルに表示されるモンスターのデータを保管テーブル
				app.monster_dat_tbl[i][j] = 0;
			}
		}

		// Each of the 4000 damage request entries gets -1 in columns 0, 3 and 6 and 0 in columns
		// 2, 4, 5 and 7, and its six btl_dam_moji slots get -1, -1, 0.
		for ( i = 0; i < 4000; i++ ){
			app.req_dam_tbl[i][0] = -1;
			app.req_dam_tbl_num[i] = 0;
			app.req_dam_tbl[i][2] = 0;
			app.req_dam_tbl[i][3] = -1;
			app.req_dam_tbl[i][6] = -1;
			app.req_dam_tbl[i][4] = 0;
			app.req_dam_tbl[i][5] = 0;
			app.req_dam_tbl[i][7] = 0;
			app.btl_tag_set_tbl[i] = -1;
			
			for ( j = 0; j < 6; j++ ){
				app.btl_dam_moji[i][j][0] = -1;
				app.btl_dam_moji[i][j][1] = -1;
				app.btl_dam_moji[i][j][2] = 0;
			}
		}
	
		// Every slot gets a new ObjAniReq with obj_idx -1, so no request object from the previous
		// battle is reused.
		for ( i = 0; i < KEY_DIR_8; i++ ){
			app.btl_obj_ani_req[i] = null;
			app.btl_obj_ani_req[i] = new ObjAniReq();
			app.btl_obj_ani_req[i].obj_idx = -1;
			app.btl_obj_ani_req[i].mode = 0;
			app.btl_obj_ani_req[i].wait = 0;
			app.btl_obj_ani_req[i].fade_time = 0;
			app.btl_obj_ani_req[i].ani_name = string.Empty;
			app.obj_ani_end_req_dat[i, 0] = -1;
			app.obj_ani_end_req_dat[i, 1] = 0;
			app.obj_ani_end_req_name[i] = string.Empty;
			app.chr_ani_end_req[i, 0] = -1;
			app.chr_ani_end_req[i, 1] = 0;
			app.chr_ani_end_req[i, 2] = 0;			
		}
	
		for ( i = 0; i < KEY_DIR_16; i++ ){
			for ( j = 0; j < 5; j++ ){
				app.btl_chr_alpha_req[i, j] = -1;			// キャラクターαリクエスト
			}
		}
	
		for ( i = 0; i < KEY_DIR_16; i++ ){
			for ( j = 0; j < 7; j++ ){
				app.btl_chr_color_req[i, j] = -1;			// キャラクター色変化リクエスト
			}
		}
	
		for ( i = 0; i < KEY_DIR_16; i++ ){
			for ( j = 0; j < 6; j++ ){
				app.btl_chr_scale_req[i, j] = -1;			// キャラクター拡大率リクエスト
			}
		}

		for ( i = 0; i < KEY_DIR_16; i++ ){
			for ( j = 0; j < 4; j++ ){
				app.btl_chr_scale_req2[i, j] = -1;			// キャラクター関係描画リクエスト
			}
		}
	
		for ( i = 0; i < KEY_DIR_16; i++ ){
			for ( j = 0; j < 2; j++ ){
				app.btl_chr_scale_req2f[i, j] = Vector3.zero;			// キャラクター関係描画リクエスト
			}
		}

		for ( i = 0; i < 10; i++ ){		// jobチェンジ済みの２D描画時のエフェクト位置格納場所
			app.draw_2d_req_efe_tbl[i][0] = -1;
			app.draw_2d_req_efe_tbl[i][1] = -1;
			app.draw_2d_req_efe_tbl[i][2] = -1;
			app.draw_2d_req_efe_tbl[i][3] = 0;
		}

		for( i = 0; i < 3; i++ ){
			app.result_skl_get_win_flg[ i ] = false;
			app.result_skl_get_win_time[ i ] = 0;
			app.death_party_flg[ i ] = false;
		}

		mov_rol_req_reset(app);			// バトル中に使う動き回転で使用するリクエスト	
		btl_msg_log_clear(app);			// バトルメッセージログ用リクエスト初期化
		efe_all_reset(0, 0);
	
		app.req_sound[0] = -1;
		app.req_sound[1] = 0;
		// These counters must be zero before the first btl_chr_make: btl_chr_max is the next free
		// slot, and the ply/emy counts give the offset for enemy-relative indexes.
		app.btl_ply_max = 0;
		app.btl_emy_max = 0;
		app.btl_chr_max = 0;
		app.btl_mst_max = 0;
		app.btl_chr_death = 0;
		app.btl_ply_death = 0;
		app.btlemyTime = 0;
		app.btlaniTime = 0;
		app.btldeathTime = 0;
		app.btl_moji_flg = 0;
		// Unlike most fields, btl_act_stn_time, atk_dam_late and draw_req_alpha start at the
		// non-zero values 1, 1 and 100.
		app.btl_act_stn_time = 1;
		app.btl_damage_point = 0;
		app.forward_cnt = 0;
		app.back_cnt = 0;
		app.other_flg = 0;
		app.Attack_Target = 0;
		app.get_item_cnt = 0;
		app.efe_draw_flg = 0;
		app.battle_efe_idx = -1;
		app.moji_time = 0;
		app.dam_ani_time = 0;
		app.loop_exp_point = 0;
		app.rare_percentage_up = 0;
		app.rare_percentage_up2 = 0;
		shared_data.alpha_mode = 0;
		app.dam_draw_position = 0;

		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;

		app.btl_get_exp = 0;
		app.btl_get_gold = 0;
		app.btl_get_skill_point = 0;
		app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;

		app.keep_get_sp = 0;
		app.skl_combo_num = 0;
		app.skl_combo_draw_num = app.skl_combo_draw_num_sub = 0;
		app.double_atk_death_time = -1;
		app.atk_dam_late = 1;
		app.result_wait = 0;
		app.get_item_wait = 0;
		app.btl_all_trun = 0;
		app.use_zoku_max = 0;
		shared_data.btl_scr_ofs_x = 0;
		shared_data.btl_scr_ofs_spd = 0;
		shared_data.btl_scr_ofs_x_sub = 0;
		app.btl_scr_mode = 0;
		app.keep_bgm_wait = 0;
		app.get_bskill_num = -1;
		app.dam_req_idx_max = app.tag_set_idx_max = 0;
		app.draw_req_alpha = 100;
		app.skl_combo_draw_num_max = 0;
		app.result_phase = 0;
		app.result_sget_end = false;
		app.result_iget_end = false;
		app.takara_op_ani_wait = 0;
		app.takara_op_end = false;
		app.btl_menu_flg = false;
		app.btl_esc_flg = false;
		app.btl_all_esc_flg = false;
		app.btl_end_flg = false;
		app.ncall_flg = false;			// プレイヤー側のノーマルコールスキル
		shared_data.back_shake = 0;
		app.attack_hit_flg = false;
		app.draw_dam_num_chk = false;
		app.battle_flg = true;			// バトル中にオートのON,OFFを使えるように使っていないところでは判定していない
		app.btl_auto_flg = app.btl_auto_flg_keep = false;
		app.battle_end_flg = false;
		shared_data.now_effect_draw_flg = 0;
		app.chr_move_flg = false;
		app.flash_req_flg = false;
		app.btl_ranaway_flg = false;
		app.btl_auto_flg_chg_chk_flg = false;
		app.kaiwa_flg = false;
		app.auto_moji_non_kasoku_flg = false;
		// sensei_flg and fuiuchi_flg are cleared only on a fresh battle, so a retry keeps them.
		if( app.btl_retry_flg == 0 ){
			app.sensei_flg = app.fuiuchi_flg = false;
		}
		app.kakuri_chk_flg = false;
		app.act_chr_flg = false;
		app.btl_result_flg = false;
		app.res_bonus_end_flg = false;
		app.btl_skl_msg_flg = false;
		app.bcombo_ply_flg = false;
		app.hoshoku_flg = false;
		app.repeat_flg = false;
		app.repeat_end_flg = false;
		app.skill_eisyou_flg = false;
		app.dam_ref_cnt = 0;
		app.auto_lock_flg = false;
		app.skill_dam_up_flg = false;
		app.atk_critical_flg = false;
		app.btl_turn_cnt = 0;

		app.command_ini_wait_time = 0;
		app.btl_act_chr_idx = -1; 
		app.ncall_idx = 0;
		app.btl_counter_use_idx = -1;
		app.btl_emy_sum_damage = 0;
		app.btl_skill_idx_bak = -1;
		app.btl_exp_up_flg = app.btl_exp_up_flg2 = false;
		app.btl_gold_up_flg = app.btl_gold_up_flg2 = false;
		app.btl_sp_up_flg = app.btl_sp_up_flg2 = false;
		app.btl_emy_efe_idx = -1;
		app.emy_draw_add_cnt = 0;
		app.ambient_light_chg_tim = 0;
		app.skl_effect_on = false;
		app.boss_cam_flg = false;
		app.bcombo_num_idx = 0;
		app.btl_shouhi_agp_num = 0;
		app.b_menu_act_time_now = app.b_menu_act_time = 0;
		GSYS.emy_tex_png_flg = false;
		app.effect_set_flg = false;
		app.stan_button_draw_time = 0;
		app.btl_total_dam = 0;
		app.btl_toppa_klv = 0;
		app.btl_toppa_klv_max_flg = false;
		app.btl_get_kp = 0;
		app.draw_stat_str_chg_tim = 0;
		app.emy_draw_stat_str_chg_tim = 0;
		app.btl_high_total_dam2 = app.btl_total_dam2 = 0;
		app.voice_req_dat = -1;
		app.voice_req_wait = 0;
		app.auto_chg_wait = 0;
		app.rupi_dam_goukei = 0;
		app.moshasu_chr_idx = -1;
		app.btl_death_party_count = 0;
		app.change_ani_time = 0;
		app.chr_hanten_reset_flg = false;
		app.stan_moji_draw_flg = false;
		app.stan_button_draw_flg = false;
		app.non_tex_load_flg = false;
		app.battle_kyousei_end_flg = false;
		app.resist_flg = false;
		app.ijyou_fuyo_flg = false;
		app.non_escape_flg = false;
		app.stat_msg_set = false;
		app.eizoku_doku_flg = false;
		app.eizoku_doku_msg_flg = false;
		app.eizoku_virus_flg = false;
		app.eizoku_virus_msg_flg = false;
		app.eizoku_taida_flg = false;
		app.eizoku_taida_msg_flg = false;
		app.eizoku_hirou_flg = false;
		app.eizoku_hirou_msg_flg = false;
		app.kiri_msg_draw_flg = false;
		app.llboss_death_flg = false;
		app.btl_tw_flg_set = false;
	}
	/// <summary>
	/// Btls the chr make.
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="chr_flg">0:味方キャラ 1:モンスター.</param>
	/// <param name="hpmax">Hpmax.</param>
	/// <param name="hp">Hp.</param>
	/// <param name="spmax">Spmax.</param>
	/// <param name="sp">Sp.</param>
	/// <param name="str">Str.</param>
	/// <param name="def">Def.</param>
	/// <param name="vit">Vit.</param>
	/// <param name="mnd">Mnd.</param>
	/// <param name="mdef">Mdef.</param>
	/// <param name="agl">Agl.</param>
	/// <param name="img">Img.</param>
	/// <param name="ptn">Ptn.</param>
	/// <param name="stat">Stat.</param>
	/// <param name="size">Size.</param>
	/// <param name="area">Area.</param>
	/// <param name="lv">Lv.</param>
	/// <param name="flg">Flg.</param>
	private void btl_chr_make(GameLib app, int chr_flg, int hpmax, int hp, int spmax, int sp, int str, int str2, int def, int vit, int mnd, int mdef, int agl, int img, int ptn, int stat, int size, int area, int lv, int flg)
	{
		int i;
		// The new combatant takes the next free slot. btl_chr_max only goes up at the end, so
		// every write below uses the same idx. Enemy-relative indexes (idx - btl_ply_max) match
		// the enemy order only when all party members were made first.
		int idx = app.btl_chr_max;

		// A chr_flg of 0 counts as a party member; any other value counts as an enemy.
		if (chr_flg == 0){		// 味方キャラ又はモンスター？
			app.btl_ply_max++;
		} else {
			app.btl_emy_max++;
		}

		// Lower clamps raise zero or negative stats to 1. def is tested with == 0 alone, so a def
		// of -5 stays -5, while a str of -5 becomes 1.
		if (agl <= 0){			// ステータステーブルの数値が０になっていないかどうかチェック
			agl = 1;
		}
	
		if (str <= 0){
			str = 1;
		}
	
		if (def == 0){
			def = 1;
		}
	
		if (vit <= 0){
			vit = 1;
		}
	
		if (mnd <= 0){
			mnd = 1;
		}
	
		if (mdef <= 0){
			mdef = 1;
		}
	
		// Upper clamps keep these stats within 32000, so the (short) casts below cannot wrap; HP
		// is capped at 99999999 and stored without a short cast.
		if (agl >= 32000){
			agl = 32000;
		}
	
		if (str >= 32000){
			str = 32000;
		}
	
		if (def >= 32000){
			def = 32000;
		}
	
		if (vit >= 32000){
			vit = 32000;
		}
	
		if (mnd >= 32000){
			mnd = 32000;
		}
	
		if (mdef >= 32000){
			mdef = 32000;
		}
	
		if (hpmax >= 99999999){
			hpmax = 99999999;
		}
	
		if (hp >= 99999999){
			hp = 99999999;
		}
	
		if (spmax >= 32000){
			spmax = 32000;
		}
	
		if (sp >= 32000){
			sp = 32000;
		}
	
		app.btl_chr_ptn[idx] = ptn;
		app.btl_chr_hp_max[idx] = hpmax;
		if( chr_flg == 0 ){
			// For a party member the kept HP max comes from chr_para_get with parameter 12. The
			// member ID at scr_hensu[269+idx] is offset into the block that starts at 7931 +
			// btl_active_party*4; for example, active party 1 and ID 2 read scr_hensu[7937]. An
			// enemy keeps hpmax.
			app.btl_chr_hp_max_kp[idx] = chr_para_get(app, app.scr_hensu[(7931+app.btl_active_party * 4) + app.scr_hensu[269+idx]], 12);
		} else {
			app.btl_chr_hp_max_kp[idx] = hpmax;
		}

		app.btl_chr_hp[idx] = hp;
		// The displayed (write) HP and SP start equal to the real values.
		app.btl_chr_hp_write[idx] = hp;
		app.btl_chr_sp_max[idx] = spmax;
		if( chr_flg == 0 ){
			app.btl_chr_sp_max_kp[idx] = chr_para_get(app, app.scr_hensu[(7931+app.btl_active_party * 4) + app.scr_hensu[269+idx]], 13);
		} else {
			app.btl_chr_sp_max_kp[idx] = spmax;
		}

		app.btl_chr_sp[idx] = sp;
		app.btl_chr_sp_write[idx] = sp;
		app.btl_chr_str[idx] = (short)str;
		app.btl_chr_str2[idx] = (short)str2;
		app.btl_chr_def[idx] = (short)def;
		app.btl_chr_vit[idx] = (short)vit;
		app.btl_chr_mnd[idx] = (short)mnd;
		app.btl_chr_mdef[idx] = (short)mdef;
		app.btl_chr_agl[idx] = (short)agl;
		// The keep arrays hold the clamped base stats as they are at creation.
		app.btl_chr_str_keep[idx] = app.btl_chr_str[idx];
		app.btl_chr_def_keep[idx] = app.btl_chr_def[idx];
		app.btl_chr_mnd_keep[idx] = app.btl_chr_mnd[idx];
		app.btl_chr_mdef_keep[idx] = app.btl_chr_mdef[idx];
		app.btl_chr_agl_keep[idx] = app.btl_chr_agl[idx];
		app.btl_chr_size[idx] = (short)size;
		app.btl_chr_area[idx] = (short)area;
		app.btl_chr_lv[idx] = (sbyte)lv;

		btl_chr_clear(app, idx);

		// For party members, each status bit that is set calls stat_counter_set and then
		// overwrites that counter with a value from scr_hensu indexed by the member ID, so the
		// counters continue from the stored script values.
		app.btl_chr_stat[idx] = (short)stat;
		if( chr_flg == 0 ){
			if( (app.btl_chr_stat[idx] & SYS_KEY_BUTTON_OFF) != 0 ){
				stat_counter_set(app, idx, 1, 5, 8);
				app.btl_chr_stat_counter[idx][1] = (sbyte)app.scr_hensu[840+app.scr_hensu[269+idx]];
			}
			if( (app.btl_chr_stat[idx] & SYS_KEY_BUTTON_MOVE_END) != 0 ){
				stat_counter_set(app, idx, 2, 5, 8);
				app.btl_chr_stat_counter[idx][2] = (sbyte)app.scr_hensu[824+app.scr_hensu[269+idx]];
			}
			// With bit 8192 set, HP and SP above their max are cut down to it and written back to
			// scr_hensu. For example, hp_max 500 and hp 620 set both hp and hp_write to 500, which
			// sint_set2 then stores at 394+ID and 1115+ID.
			if( (app.btl_chr_stat[idx] & 8192) != 0 ){
				stat_counter_set(app, idx, 32, 5, 8);
				app.btl_chr_stat_counter[idx][32] = (sbyte)app.scr_hensu[1021+app.scr_hensu[269+idx]];
				if( app.btl_chr_hp_max[idx] < app.btl_chr_hp_write[idx] ){
					app.btl_chr_hp_write[idx] = app.btl_chr_hp_max[idx];
					app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx];
					sint_set2(app, app.scr_hensu, (394+app.scr_hensu[269+idx]), (1115+app.scr_hensu[269+idx]), app.btl_chr_hp[idx]);
				}
				if( app.btl_chr_sp_max[idx] < app.btl_chr_sp_write[idx] ){
					app.btl_chr_sp_write[idx] = app.btl_chr_sp_max[idx];
					app.btl_chr_sp[idx] = app.btl_chr_sp_max[idx];
					app.scr_hensu[(410+app.scr_hensu[269+idx])] = (short)app.btl_chr_sp[idx];
				}
			}
			if( (app.btl_chr_stat[idx] & 16384) != 0 ){		// 恐怖
				app.btl_chr_flg2[idx] |= 4;		// 恐怖フラグ
				stat_counter_set(app, idx, 31, 5, 5);
				app.btl_chr_stat_counter[idx][31] = (sbyte)app.scr_hensu[1029+app.scr_hensu[269+idx]];
			}
		}

		// img packs the image number in its low 8 bits and the colour in bits 8–15: 0x0317 gives
		// image 0x17 and colour 3. A negative img gives image -1, and for img -1 the shifted
		// colour is 255.
		app.btl_chr_img_no[idx] = (short)((img >= 0) ? (img & 0xff) : -1);
		app.btl_chr_col_no[idx] = (short)((img >> 8) & 0xff);

		// A negative img is stored as the image index and loads no model. A non-negative img loads
		// only while btl_short_cut_num is under 16, and btl_chr_ptn is rebased from the image
		// index: an index of 25 gives ptn 811.
		if( img < 0 ) {
			app.btl_chr_img_idx[idx] = (short)img;
		} else if( app.btl_short_cut_num < 16 ) {
			app.btl_chr_img_idx[idx] = btl_chr_img_set(app, img, 0, idx);
			app.btl_chr_ptn[idx] = 809 + ( app.btl_chr_img_idx[idx] - 23 ); 	// 敵キャラクター看板の参照テーブルを変えている
			btl_emy_model_set( app, idx, area, flg );
		}

		// i starts as the area and indexes btl_chr_cen_pos_tbl. For enemies, the model size shifts
		// it: size 1 adds 9 (area 5 becomes row 14), sizes 2, 4 and 6 add 18, size 3 adds 27 and
		// size 8 adds 36; other sizes keep the area.
		i = area;
		if( chr_flg != 0 ){ 		// キャラクター中心位置計算
			app.btl_chr_width[idx] = 20;
			app.btl_chr_height[idx] = 25;
			app.btl_chr_pos_ofsz[idx] = 0;

			switch( btl_mon_model_size[(int)app.btl_chr_img_no[idx]] ){
				case 1:
					i = i - 4 + 13;
					break;
				case 2:
				case 4:
				case 6:
					i = i - 4 + 22;
					break;
				case 3:
					i = i - 4 + 31;
					break;
				case 8:
					i = i - 4 + 40;
					break;
				default:
					break;
			}
		} else {
			app.btl_chr_width[idx] = 15;
			app.btl_chr_height[idx] = 17;
			app.btl_chr_pos_ofsz[idx] = 0;
		}

		// 立ち位置を高さにあわせます
		if( chr_flg == 0 ){
			// A party member's foot y is its centre y plus half its height (17>>1 = 8).
			app.btl_chr_down_x[idx] = btl_chr_cen_pos_tbl[i][0];
			app.btl_chr_down_y[idx] = (short)( btl_chr_cen_pos_tbl[i][1] + (app.btl_chr_height[idx] >> 1) );
			app.btl_chr_cen_x[idx] = btl_chr_cen_pos_tbl[i][0];
			app.btl_chr_cen_y[idx] = btl_chr_cen_pos_tbl[i][1];
		} else {
			app.btl_chr_down_x[idx] = btl_chr_cen_pos_tbl[i][0];
			// For an enemy, half the height is scaled by the percent from emy_draw_rate_get, using
			// integer maths: height 25 gives 12, and at 150 percent 12*150/100 = 18, so the foot
			// is centre+18 and the top is centre-18.
			app.btl_chr_down_y[idx] = (short)( btl_chr_cen_pos_tbl[i][1] + ((app.btl_chr_height[idx] >> 1) * emy_draw_rate_get(app, idx)/100) );
			app.btl_chr_top_y[idx] = (short)( btl_chr_cen_pos_tbl[i][1] - ((app.btl_chr_height[idx] >> 1) * emy_draw_rate_get(app, idx)/100) );
			app.btl_chr_cen_x[idx] = btl_chr_cen_pos_tbl[i][0];
			app.btl_chr_cen_y[idx] = btl_chr_cen_pos_tbl[i][1];
		}

		// The slot count goes up only after the slot is fully written, so the next call starts at
		// the following index.
		app.btl_chr_max++;
	}
	/// <summary>
	/// btl_emy_model_set
	/// </summary>
	/// <param name="app">GameLib</param>
	/// <param name="idx">キャラIDX</param>
	/// <param name="area">敵位置</param>
	/// <param name="flg">旧モンスターデータFLG7</param>
	void btl_emy_model_set(GameLib app, int idx, int area, int flg)
	{
		int i, j;

		// When this btl_chr_flg2 bit is set, the colour given to btl_mon_fbx_road is replaced
		// instead of using the combatant's own colour.
		if ((app.btl_chr_flg2[idx] & 134217728) != 0){
			//-------------------------------
			//sepia化 start
			//-------------------------------
			if (app.btl_chr_img_no[idx] == 13){
				// The table is read as (match, replacement) pairs, and j is the number of pairs.
				// If the search finds no first value equal to btl_chr_col_no, i ends equal to j
				// and the colour falls back to 13.
				j = mon_hako_kachin_col_tbl.Length / 2;//開始位置半分
				for (i = 0; i < j; i++){ //開始位置を調べる
					if (mon_hako_kachin_col_tbl[i * 2] == app.btl_chr_col_no[idx]){
						break;
					}
				}
				if (i != j){
					btl_mon_fbx_road(app, (int)app.btl_chr_img_no[idx], mon_hako_kachin_col_tbl[i * 2 + 1], idx - app.btl_ply_max, area - 4);
				}
				else{
					btl_mon_fbx_road(app, (int)app.btl_chr_img_no[idx], 13, idx - app.btl_ply_max, area - 4);
				}
			}
			else{
				// Image numbers other than 13 always get colour 13 on this path.
				btl_mon_fbx_road(app, (int)app.btl_chr_img_no[idx], 13, idx - app.btl_ply_max, area - 4);
			}
			//-------------------------------
			//sepia化 end
			//-------------------------------
		}
		else{
			// The last two arguments are the enemy-relative index and area minus 4.
			btl_mon_fbx_road(app, (int)app.btl_chr_img_no[idx], app.btl_chr_col_no[idx], idx - app.btl_ply_max, area - 4);
		}
		//アルファ関係初期化
		g3d_col_set_chr(app, idx, app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], 1.0f, 0);

		// The model object lives at slot 33 plus the enemy-relative index; with four party
		// members, idx 6 uses slot 35. Each block checks the slot for null first, because the load
		// may leave it empty.
		if ( GSYS.cobj_data_obj[33+(idx-app.btl_ply_max)] != null ){
			// モンスターのアニメーション再生
			GSYS.cobj_data_obj[33+(idx-app.btl_ply_max)].animation.playAutomatically = false;
			// Turns off automatic playback and stops the first entry of anime_name_tbl, so only
			// animations played explicitly below will run.
			GSYS.cobj_data_obj[33+(idx-app.btl_ply_max)].animation.Stop(anime_name_tbl[0]);
		}
		
		// レイヤー設定
		if ( GSYS.cobj_data_obj[33+(idx-app.btl_ply_max)] != null ){
			//全アニメーションに対してレイヤーを1つ下げる
			for (j = 0; j < 2; j++)
      		{
				// The first two enemy animations take their layers from emy_anime_layer_tbl.
				GSYS.cobj_data_obj[33 + (idx - app.btl_ply_max)].animation[emy_anime_name_tbl[j]].layer = emy_anime_layer_tbl[j];
			}

			// If flg has either bit of 0x4100 set, animations 2 and 3 also take the layer of entry
			// 1.
			if ((flg & 0x4100) != 0){ //通常弱体 
				GSYS.cobj_data_obj[33 + (idx - app.btl_ply_max)].animation[emy_anime_name_tbl[2]].layer = emy_anime_layer_tbl[1];
				GSYS.cobj_data_obj[33 + (idx - app.btl_ply_max)].animation[emy_anime_name_tbl[3]].layer = emy_anime_layer_tbl[1];
			}
      			
		}
		
		//level 1のアニメが再生されているので、もとに戻す		
		if ( GSYS.cobj_data_obj[33+(idx-app.btl_ply_max)] != null ){
			// Plays animation 0 so the model starts from its base animation.
			GSYS.cobj_data_obj[33+(idx-app.btl_ply_max)].animation.Play( emy_anime_name_tbl[ 0 ] );
		}
	}
	/// <summary>
	/// Pos set.
	/// </summary>
	/// <param name="app">App.</param>
	void btl_chr_pos_set(GameLib app)
	{
		int i;

		// A party member's row comes from scr_hensu[538+ID]: 0 stays 0 and any non-zero value
		// becomes 1.
		for (i = 0; i < app.btl_ply_max; i++){
			if (app.scr_hensu[538+app.scr_hensu[269+i]] == 0){
				app.btl_chr_pos[i] = 0;
			} else {
				app.btl_chr_pos[i] = 1;
			}
		}

		// An enemy with ptn >= 0 is placed by area: 6 or below gives row 0, 7–9 give row 1 (area 8
		// gives 1), and higher areas give row 2. An enemy with negative ptn keeps its earlier row,
		// which btl_init set to 0.
		for (i = 0; i < app.btl_emy_max; i++){
			if (app.btl_chr_ptn[i + app.btl_ply_max] >= 0){
				if (app.btl_chr_area[i + app.btl_ply_max] <= 6){
					app.btl_chr_pos[i + app.btl_ply_max] = 0;
				} else if (app.btl_chr_area[i + app.btl_ply_max] <= 9){
					app.btl_chr_pos[i + app.btl_ply_max] = 1;
				} else {
					app.btl_chr_pos[i + app.btl_ply_max] = 2;
				}
			}
		}
	}
}
