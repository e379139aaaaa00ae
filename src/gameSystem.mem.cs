/*
 * Allocates the working arrays that the menus, map, battle and event-movement code index into. It
 * covers key display offsets, layer zoom, drag-list and drum state, window colours, the title
 * entries, map layers, warps, save previews, battle counters, damage display and event moves.
 * app_mem_init fills outer arrays that the GameLib it receives already holds, so those outer
 * arrays must exist with enough slots before it runs. Calling it again replaces every inner array
 * and drops whatever was stored in them. The lengths chosen here fix the index ranges the rest of
 * the program may use.
 */
using System;
using UnityEngine;

// *********************************************************************************
//	ワーク確保
// *********************************************************************************
public partial class gameSystem
{
	//	アプリ用ワークの確保
	public void app_mem_init(GameLib app)
	{
		// Each slot gets its own KeyOfs object, so writing one key's offset never changes
		// another's.
		for (int i = 0; i < shared_data.key_disp_ofs.Length; i++)
		{
			shared_data.key_disp_ofs[i] = new KeyOfs();
		}
		layer_zoom = new float[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f };	// 等倍
		// ドラッグリスト・ドラム（drag_id 0～2）
		drag_key_area_ofy = new int[3];
		drag_btn_height = new int[3];
		drag_btn_list_all_num = new int[3];
		drag_btn_gyo = new int[3];
		drag_btn_select_idx = new int[3];
		// The three drum lists get only their outer array here; each row stays null until a list
		// is assigned to it.
		dram_roll_list = new short[3][];
		dram_roll_str_list = new string[3][];
		dram_roll_icon_list = new short[3][];
		dram_roll_width = new int[3];
		dram_roll_height = new int[3];
		dram_roll_move_flg = new sbyte[3];
		// Five single-entry colour rows, each a 24-bit RGB value written in hex.
		win_col_tbl = new int[][] { new int[] { 0x000000 }, new int[] { 0x202020 }, new int[] { 0x400000 }, new int[] { 0x004000 }, new int[] { 0x000040 } };
		// Array assignment shares the sc_key_tbl array itself, so writes through either name
		// change both.
		key_def_tbl = sc_key_tbl;
		// タイトルの項目（title_menu の selNum 順）
		title_str_tbl = new string[] { "はじめから", "つづきから", "ロード", "設定", "ヘルプ", "レビュー" };
		// マップ追加層・敵出現エリア（256x256セル、gctrl_mem_init の map_data と同じ）
		for (int i = 0; i < 256; i++)
		{
			// Every one of the 256 rows gets 256 cells; the hit layer stores a short per cell
			// while the other two layers store an sbyte.
			app.map_ex_data[i] = new sbyte[256];
			app.map_ex_data_hit[i] = new short[256];
			app.map_emy_data[i] = new sbyte[256];
		}
		// ワープ先パラメータ（キャラワープもマップワープも x,y,向き,予備 の4つ）
		for (int i = 0; i < app.worp_para.Length; i++)
		{
			app.worp_para[i] = new int[4];
		}
		// セーブ一覧（5件、最大添字 113+3）と名前（パーティ4人）
		for (int i = 0; i < 5; i++)
		{
			app.sav_tmp_dat[i] = new short[117];
			app.sav_tmp_dat_name[i] = new string[4];
		}
		// 宝箱取得数（場所, 個数）
		for (int i = 0; i < 4; i++)
		{
			app.map_item_max_keep_tbl[i] = new sbyte[2];
		}
		// テクスチャサイズ（幅, 高さ）
		for (int i = 0; i < app._tex_size.Length; i++)
		{
			app._tex_size[i] = new short[2];
		}
		// 選択肢の位置（2項目x(x,y)）
		for (int i = 0; i < app.uin_posi.Length; i++)
		{
			app.uin_posi[i] = new short[4];
		}
		// 上部メッセージ
		for (int i = 0; i < app.top_msg_tbl.Length; i++)
		{
			app.top_msg_tbl[i] = new short[8];
		}
		// バトル：敵4体分
		for (int i = 0; i < 4; i++)
		{
			// These lengths come from the KEY_DIR_8 and KEY_DIR_6 constants, so the valid index
			// range per enemy follows those constants.
			app.monster_dat_tbl[i] = new int[KEY_DIR_8];
			app.lvup_cnt[i] = new sbyte[12];
			app.lvup_ani[i] = new sbyte[12];
			app.btl_mon_ev_cnt[i] = new sbyte[KEY_DIR_6];
			app.btl_mon_ev_chk[i] = new bool[KEY_DIR_6];
			app.steal_end_chk[i] = new bool[3];
			app.btl_emy_skill[i] = new short[5];
		}
		// バトル：キャラ12人分（状態カウンタは46種）
		for (int i = 0; i < 12; i++)
		{
			app.btl_get_skill[i] = new short[30];
			app.btl_chr_stat_counter[i] = new sbyte[46];
			app.btl_stat_chk_start_cnt[i] = new sbyte[46];
			app.btl_stat_chk_max_cnt[i] = new sbyte[46];
		}
		// バトル：2Dエフェクト予約（番号, x, y, 待ち）
		for (int i = 0; i < app.draw_2d_req_efe_tbl.Length; i++)
		{
			app.draw_2d_req_efe_tbl[i] = new int[4];
		}
		// バトル：ダメージ表示予約（8項目、数字6桁x3）
		for (int i = 0; i < 4000; i++)
		{
			app.req_dam_tbl[i] = new short[8];
			app.btl_dam_moji[i] = new sbyte[6][];
			for (int j = 0; j < 6; j++)
			{
				app.btl_dam_moji[i][j] = new sbyte[3];
			}
		}
		// イベント移動の作業（経由点20、エフェクト7、音2、フラグ・変数・コマンド）
		for (int n = 0; n < 20; n++)
		{
			app.wk_move_efe_para[n] = new sbyte[7];
			app.wk_move_snd_para[n] = new sbyte[2];
			app.wk_move_fset_para[n] = new short[4][];
			app.wk_move_hset_para[n] = new short[4][];
			app.wk_move_cmd_para[n] = new short[4][];
			for (int k = 0; k < 4; k++)
			{
				app.wk_move_fset_para[n][k] = new short[2];
				app.wk_move_hset_para[n][k] = new short[2];
				app.wk_move_cmd_para[n][k] = new short[6];
			}
		}
		// イベント移動（16キャラx経由点20）
		for (int i = 0; i < 16; i++)
		{
			app.move_pos_x[i] = new short[20];
			app.move_pos_y[i] = new short[20];
			app.move_spd[i] = new short[20];
			app.move_wait[i] = new short[20];
			app.move_muki[i] = new sbyte[20];
			app.move_jmp[i] = new sbyte[20];
			app.move_pyon_cnt[i] = new sbyte[20];
			app.move_flg_set[i] = new int[20];
			app.move_flg_clr[i] = new int[20];
			app.move_pyon_rot[i] = new sbyte[20];
			app.move_ang[i] = new sbyte[20];
			app.move_ang_cnt[i] = new sbyte[20];
			app.move_alpha[i] = new sbyte[20];
			app.move_alpha_time[i] = new sbyte[20];
			app.move_pyon_rot_frame[i] = new sbyte[20];
			app.move_draw_ofx[i] = new sbyte[20];
			app.move_draw_ofy[i] = new sbyte[20];
			app.move_blend_add[i] = new sbyte[20];
			app.move_blend_add_cnt[i] = new sbyte[20];
			app.move_blend_add_time[i] = new sbyte[20];
			app.move_pos_z[i] = new int[20];
			app.move_zspd[i] = new int[20];
			app.move_pru_cnt[i] = new sbyte[20];
			app.move_ptn_num[i] = new short[20];
			// Unlike the wk_move_* buffers, which hold four rows per waypoint, each waypoint here
			// gets one row, so only index 0 exists at the third level.
			app.move_efe_para[i] = new sbyte[20][];
			app.move_snd_para[i] = new sbyte[20][];
			app.move_fset_para[i] = new short[20][][];
			app.move_hset_para[i] = new short[20][][];
			app.move_cmd_para[i] = new short[20][][];
			for (int n = 0; n < 20; n++)
			{
				app.move_efe_para[i][n] = new sbyte[7];
				app.move_snd_para[i][n] = new sbyte[2];
				app.move_fset_para[i][n] = new short[][] { new short[2] };
				app.move_hset_para[i][n] = new short[][] { new short[2] };
				app.move_cmd_para[i][n] = new short[][] { new short[6] };
			}
		}
	}
}
