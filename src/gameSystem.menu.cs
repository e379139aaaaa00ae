/*
 * Menu side of gameSystem: lookup tables for items, equipment, gacha and layout, plus cursor,
 * item-list, equipment and status-drawing helpers and the memo, system, history, option, load and
 * shop screens. Sub-screens are pushed with add_menu as a ctrl/draw/ret delegate triple and leave
 * through kill_menu, restoring the selection cursor with sel_ctrl_sub_init first. Bag counts live
 * in app.scr_flg and equipped items in app.scr_hensu. have_item_keep_list records the order in
 * which items were first acquired, so item_list_make can list those first. Cursor helpers read
 * app.joyCnt bits 1 and 8 as a row step and 128 and 64 as a single step, and play the move sound
 * only when the index actually changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class gameSystem
{
	public int[] amr_def_tbl = amr_def_make();	// 防具 175..244 の防御値
	public int[,] bk_party_soubi_idx_tbl = new int[8, 4];
	public short[] bup00_ptn;	// 切り出しデータ (x,y,w,h の並び)、無ければ null
	public short[] bup01_ptn;	// 切り出しデータ (x,y,w,h の並び)、無ければ null
	public short[] bup02_ptn;	// 切り出しデータ (x,y,w,h の並び)、無ければ null
	public short[] bup03_ptn;	// 切り出しデータ (x,y,w,h の並び)、無ければ null
	public short[] bup04_ptn;	// 切り出しデータ (x,y,w,h の並び)、無ければ null
	public short[] bup05_ptn;	// 切り出しデータ (x,y,w,h の並び)、無ければ null
	public short[] bup06_ptn;	// 切り出しデータ (x,y,w,h の並び)、無ければ null
	public short[] bup07_ptn;	// 切り出しデータ (x,y,w,h の並び)、無ければ null
	public short[] bup08_ptn;	// 切り出しデータ (x,y,w,h の並び)、無ければ null
	public short[] bup09_ptn;	// 切り出しデータ (x,y,w,h の並び)、無ければ null
	// 会話の立ち絵 1..10 (11 以上は行 10): 基本パターン番号, 予備, face_pos_tbl の行, 横のずらし
	public short[][] bup_num_tbl = bup_num_make();
	public int[] bup_pos_tbl = { 160, 560, 360, 360 };	// 立ち絵の位置 (左, 右, 中央) の中心 X
	public int[] chk_flg_tbl = new int[8];	// sup_skill_tbl の行ごと: 見るフラグ (0 btl_chr_flg, 1 flg2, 2 stat, 3 flg3)
	public bool code_menu_on;
	public short[] copy_ptn;	// 切り出しデータ (x,y,w,h の並び)、無ければ null
	public int delegate_idx;
	/// <summary>
	/// Entry n holds n, so menu position and menu number coincide as long as the table is left in
	/// this order.
	/// </summary>
	public int[] fld_menu_idx_tbl = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14 };	// 0-9 メインメニュー, 10-14 システム
	// うんだめし: 行 = ランク (0 ふくびきけん, 1-4 種類１-４)
	public short[][] gatya_atk_tbl = gatya_atk_make();		// [ランク][レア度] 武器の攻撃力
	public short[][][][] gatya_item_tbl = gatya_item_make();	// [ランク][武器の種類][レア度] 出る武器
	public short[][] gatya_op_lv_tbl = gatya_op_lv_make();		// [ランク][段階] 付加能力のレベル
	public int[] gatya_op_num_tbl = new int[5];			// [ランク] 付加能力の数 (なし)
	public short[][][] gatya_op_tbl = gatya_op_make();		// [ランク][段階] 付加能力の番号 (なし)
	public int[][][] gatya_rare_tbl = gatya_rare_make();		// [0 武器 1 付加能力 2 レベル 3 種][ランク][段階] 確率(%)
	public short[][][][] gatya_seed_item_tbl = gatya_seed_item_make();	// [ランク][レア度][組] (アイテム, 個数) の並び
	public short[] help_ptn;	// 切り出しデータ (x,y,w,h の並び)、無ければ null
	public int[][] help_ptn_tbl = help_ptn_make();	// ヘルプ文の #nnn: パターン番号 (負で表示なし), X, Y
	/// <summary>
	/// Consecutive entries bound each kind, with the next entry as the end: items 0-114 are tools,
	/// 115-174 weapons, 175-244 armour, 245-294 accessories, and valuables start at 295. The list
	/// builders below rely on this order.
	/// </summary>
	public int[] item_base_tbl = { 0, 115, 175, 245, 295 };	// 道具, 武器, 防具, 装飾品, 貴重品 の先頭番号
	// アイテム: 0 フラグ, 1 スキル番号・割合, 2 効果番号, 3 装備できるキャラのビット (item_dat_make)
	public int[][] item_dat_tbl = item_dat_make();
	public int[] item_grp_tbl = { 0, 1, 2, 3 };	// アイテム画面の分類 → item_list_make の種類
	public short[] item_guild_shop_tbl = item_guild_shop_make();	// 交換所: (メダル数, アイテム) の並び
	// 回復量: ＨＰ 効果 1-8 (6-8 全員), ＭＰ 効果 9-13, ＨＰとＭＰ 効果 14-19 (18,19 全員)
	public int[][] item_heal_hmp_add_tbl = { new int[] { 500, 1000, 3000, 6000, 1000, 3000 }, new int[] { 100, 200, 400, 800, 200, 400 } };
	public int[] item_heal_hp_add_tbl = { 100, 500, 1000, 3000, 6000, 1000, 2250, 5500 };
	public int[] item_heal_mp_add_tbl = { 50, 100, 200, 400, 999 };
	public int[] item_shop_tbl = item_shop_make();	// アイテムごと: 売っている店のビット (1 << 店番号)
	public int[] item_type_tbl = { 0, 1, 2, 4, 5 };	// 種類 → 装備タイプ (4 = 装飾品)
	public int[][] job_equ_rank = job_equ_rank_make();	// [ジョブ][0 こうげき 1 ぼうぎょ] equ_par_tbl の段階
	public int[] job_equ_stat_tbl = job_equ_stat_make();	// [レベル] 装備の基本値 (キャラ 3 以降)
	Delegate[][] menu_func_tbl = new Delegate[16][];
	public int menu_ok_wait;
	public int menu_ret_cancel_flg;
	public int menu_ret_req_flg;
	public int menu_ret_snd_cancel_flg;
	public sbyte menu_stat_img_set_flg;
	// 名前入力: [モード][キー] キーの文字コード (name_str_tbl の添字) と表示
	public short[][][] name_input_btn_tbl = name_btn_make();
	public string[][] name_input_btn_str_tbl = name_btn_str_make();
	public string[] name_input_str2_tbl = { "ひらがな", "カタカナ", "きごう", "決定" };	// 右の列
	public string[] name_input_str3_tbl = { "＜", "＞", "もどる", "けす" };	// 記号ページのボタン
	/// <summary>
	/// kazu_keta_get reads this as ascending thresholds in which entry k is the smallest value
	/// needing k+1 digits; it must be assigned before the first call.
	/// </summary>
	public static int[] num_keta_tbl;
	public static int[][] opt_chg_chk_tbl;
	/// <summary>
	/// Rows 0-2 are the volume rows that option_value_chg steps by 10. Row 7 is locked when entered
	/// from battle or title and is skipped by option_reset. Rows mapping to 5, 3 and 9 open the
	/// setting screen or the reset confirmation instead of changing a value.
	/// </summary>
	public int[] opt_dat_idx = { 0, 1, 2, 3, 4, 5, 26, 11, 8, 20, 12, 24, 6, 13, 15, 21, 22, 14, 17, 9 };	// せってい画面の行 (4行で1ページ) → opt_dat_str の番号
	public int[] party_soubi_idx_tbl = new int[4];
	public int party_soubi_idx_tbl_idx;
	/// <summary>
	/// Quest numbers 0..99 in order; menu_memo_init walks this table, so the memo list follows
	/// whatever order it holds.
	/// </summary>
	public short[] quest_narabi_tbl = new_order_tbl(100);
	// [選択肢数-1 (+5 で顔グラフィック)]: 先頭ボタンの位置, ボタンの高さ, 間隔
	public int[,] sel_btn_pos_tbl = {
		{ 100, 44, 50 }, { 100, 44, 50 }, { 100, 44, 60 }, { 96, 40, 48 }, { 96, 36, 38 },
		{ 279, 0, 138 }, { 210, 0, 138 }, { 141, 0, 138 }, { 72, 0, 138 }, { 3, 0, 138 },
	};
	public int[] sort_mode_tbl = new int[8];	// sup_skill_tbl の行ごと: param_chr_sort_set の並べ方
	public int[][] soubi_kouka_tbl = soubi_kouka_make();	// 装備 115..294: 効果番号, 効果量
	public int[] soubi_stat_idx_tbl = { 10, 11, 2, 3, 4, 5 };	// そうび画面の能力 (chr_para_get の mode)
	public int[] soubi_type_tbl = { 1, 2, 3, 3 };	// 装備欄 → item_base_tbl の種類
	public int[] soubi_type_tbl2 = { 0, 1 };	// さいきょう装備の種類 → 装備欄
	public string[,] spe_chr_soubi_tbl = spe_chr_soubi_make();	// キャラ KEY_DIR_5 以降の固定装備の表示
	public int[] stat_bup_start_tbl = stat_bup_make(0);		// [キャラ] 立ち絵の基本パターン (bupNN_ptn の先頭)
	public int[] stat_darw_icon_tbl = { 90, 91, 92, 93, 94, 95, 96 };	// stat_darw_list の行ごとのアイコンのパターン
	public int[] stat_darw_list = { 512, 1024, 2048, 4096, 8192, 16384, 32768 };	// じょうたい異常のビット
	public int[,] stat_hyoujyou_ofs_tbl = new int[KEY_DIR_12, 4];	// [キャラ] 顔 X,Y, 口 X,Y のずらし
	public int[] stat_hyoujyou_start_tbl = stat_bup_make(15);	// [キャラ] 表情パターンの先頭
	public int[] stat_idx_tbl = { 2, 3, 4, 5, 8, 9 };	// ステータス画面の能力 (stat_str_tbl の順, chr_para_get の mode)
	public short[] sys00_ptn;	// 切り出しデータ (x,y,w,h の並び)、無ければ null
	public short[] sys01_ptn;	// 切り出しデータ (x,y,w,h の並び)、無ければ null
	public short[] sys02_ptn;	// 切り出しデータ (x,y,w,h の並び)、無ければ null
	public short[] title_new_ptn;	// 切り出しデータ (x,y,w,h の並び)、無ければ null
	public int[] top_msg_col_tbl = { 0xFFFFFF, 0xFFFF00, 0xFF7676, 0x76B0FF, 0x76FF76, 0xFFB000, 0x949494, 0xFFFFFF };
	/// <summary>
	/// new_order_tbl(115, 60) yields 115..174, exactly the weapon range of item_base_tbl.
	/// </summary>
	public short[] wep_list_idx_tbl = new_order_tbl(115, 60);	// 店に並べる武器の順
	public int[] wep_str_tbl = wep_str_make();	// 武器 115..174 の攻撃力
	public int[] win_col_ptn_tbl = { 0x102040, 0x204080, 0x402020, 0x204020, 0x404040, 0x102040, 0x102040, 0x102040, 0x102040, 0x102040, 0x102040, 0x000000, 0x102040, 0x102040, 0x102040, 0x102040 };
	// 入手順の所持品 (item_chk が追加し、無くなったら詰める)
	short[] have_item_keep_list = new short[450];
	/// <summary>
	/// Number of valid entries at the front of have_item_keep_list; anything past it is stale and
	/// ignored.
	/// </summary>
	int have_item_keep_max;

	/// <summary>
	/// Builds n separate rows of m zeroed ints, so rows never share storage.
	/// </summary>
	static int[][] new_int_tbl(int n, int m)
	{
		int[][] tbl = new int[n][];
		for (int i = 0; i < n; i++) tbl[i] = new int[m];
		return tbl;
	}

	/// <summary>
	/// Fills n consecutive numbers from start: (115, 60) gives 115, 116, ... 174.
	/// </summary>
	static short[] new_order_tbl(int start, int n)
	{
		short[] tbl = new short[n];
		for (int i = 0; i < n; i++) tbl[i] = (short)(start + i);
		return tbl;
	}

	static short[] new_order_tbl(int n)
	{
		return new_order_tbl(0, n);
	}

	//-----------------------------------------------------------------
	// 選択カーソル
	// vec 0: 上下, 1: 左右(上下も可), 2: xlen 列の格子
	public void sel_ctrl_init(GameLib app, int vec, int sel, int max)
	{
		// Shorthand for a single-column cursor that wraps at the ends.
		sel_ctrl_sub_init(app, vec, sel, max, 1, 1);
	}

	/// <summary>
	/// An xlen below 1 becomes 1, so the grid arithmetic in sel_ctrl never divides by zero; loop 0
	/// makes the cursor stop at the ends instead of wrapping.
	/// </summary>
	public void sel_ctrl_sub_init(GameLib app, int vec, int sel, int max, int xlen, int loop)
	{
		app.selVec = vec;
		app.selNum = sel;
		app.selMax = max;
		app.selXlen = xlen < 1 ? 1 : xlen;
		app.selLoopMode = loop;
	}

	/// <summary>
	/// Turns at most one held direction per call into a step. Bits 1 and 8 have priority and move
	/// by xlen in grid mode 2, otherwise by 1; bits 128 and 64 are ignored in mode 0. It always
	/// returns selNum, moved or not.
	/// </summary>
	public int sel_ctrl(GameLib app)
	{
		int add = 0;
		int sel = app.selNum;
		if ((app.joyCnt & 1) != 0) add = app.selVec == 2 ? -app.selXlen : -1;
		else if ((app.joyCnt & 8) != 0) add = app.selVec == 2 ? app.selXlen : 1;
		else if (app.selVec != 0 && (app.joyCnt & 128) != 0) add = -1;
		else if (app.selVec != 0 && (app.joyCnt & 64) != 0) add = 1;
		// Without a step, or with an empty list, nothing changes; the selMax check also keeps the
		// modulo below from dividing by zero.
		if (add == 0 || app.selMax <= 0) return app.selNum;

		sel += add;
		if (sel < 0 || sel >= app.selMax) {
			if (app.selLoopMode == 0) {
				sel = app.selNum;
			} else if (add == 1 || add == -1) {
				// Single steps wrap: with selMax 5, stepping back from 0 gives (-1 + 5) % 5 = 4,
				// and stepping forward from 4 gives 0.
				sel = (sel + app.selMax) % app.selMax;
			} else if (add < 0) {
				// 格子の上端から同じ列の最下段へ
				sel = (app.selMax - 1) / app.selXlen * app.selXlen + app.selNum % app.selXlen;
				if (sel >= app.selMax) sel -= app.selXlen;
			} else {
				// Stepping down past the last row lands on the top row in the same column.
				sel = app.selNum % app.selXlen;
			}
		}
		// The sound only plays when the cursor really moves, so a blocked step at a non-looping
		// end is silent.
		if (sel != app.selNum) {
			snd_req_sub(app, KEY_DIR_SC_DN, 1);
			app.selNum = sel;
		}
		return app.selNum;
	}

	//-----------------------------------------------------------------
	// リストカーソル (itemIdx / itemIdxSta)  disp 行 x retu 列, 端で折り返す
	public void item_csr_ctrl(GameLib app, int disp, int max, int retu)
	{
		int idx = app.itemIdx;
		if (max <= 0) return;
		if ((app.joyCnt & 1) != 0) idx -= retu;
		else if ((app.joyCnt & 8) != 0) idx += retu;
		else if (retu > 1 && (app.joyCnt & 128) != 0) idx--;
		else if (retu > 1 && (app.joyCnt & 64) != 0) idx++;
		if (idx < 0) idx = max - 1;
		else if (idx >= max) idx = 0;
		if (idx == app.itemIdx) return;
		snd_req_sub(app, KEY_DIR_SC_DN, 1);
		app.itemIdx = idx;
		if (idx < app.itemIdxSta) {
			// Moving above the window puts the cursor's row at the top: idx 5 with retu 2 gives a
			// start of 4.
			app.itemIdxSta = idx / retu * retu;
		} else if (idx >= app.itemIdxSta + disp * retu) {
			// Moving below the window makes the cursor's row the last visible one. With disp 3,
			// retu 2, start 0 and idx 6, the start becomes (3 - 3 + 1) * 2 = 2, showing items 2-7.
			app.itemIdxSta = (idx / retu - disp + 1) * retu;
		}
	}

	// ページ送りリストのカーソル。端では止まる (呼び出し側が端を見て他へ移る)
	// item_csr_mode 3 ではページ単位で表示開始位置を合わせる
	public void item_csr_ctrl3(GameLib app, int rows, int max, int retu, ref int idx, ref int sta)
	{
		int page = rows * retu;
		int n = idx;
		if (max <= 0) return;
		if ((app.joyCnt & 1) != 0) n -= retu;
		else if ((app.joyCnt & 8) != 0) n += retu;
		else if ((app.joyCnt & 128) != 0) n--;
		else if ((app.joyCnt & 64) != 0) n++;
		if (n < 0 || n >= max) return;
		if (n == idx) return;
		snd_req_sub(app, KEY_DIR_SC_DN, 1);
		idx = n;
		if (app.item_csr_mode == 3) {
			// Mode 3 snaps the start to the page holding the cursor: rows 6 and retu 1 with idx 13
			// give 13 / 6 * 6 = 12.
			sta = idx / page * page;
		} else if (idx < sta) {
			sta = idx / retu * retu;
		} else if (idx >= sta + page) {
			// Otherwise the list scrolls just enough: rows 3, retu 2, start 0 and idx 6 give (3 -
			// 3 + 1) * 2 = 2.
			sta = (idx / retu - rows + 1) * retu;
		}
	}

	// セーブ・ロードの頁選択: 決定で現在の頁、それ以外は -1
	public int menu_proc(GameLib app, string[] str_tbl, int max, int disp_max, int x, int y, int wh, int ofs, int ini_line, int col, int sel_max, int ht, int flg)
	{
		// While a slide is still moving (menu_pos_spd_x nonzero), input is ignored and -1 is
		// returned, so one page change finishes before the next starts.
		if (max <= 0 || app.menu_pos_spd_x != 0) return -1;
		if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
			return app.menu_csr;
		}
		if ((app.joyCnt & 128) != 0) {
			snd_req_sub(app, KEY_DIR_SC_DN, 1);
			if (app.menu_csr > 0) {
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 1;
			} else {
				// Stepping back from the first page jumps straight to the last, max - 1, rather
				// than sliding.
				menu_flick_set(app, max - 1, app.menu_idx_start, 1, 1);
			}
		} else if ((app.joyCnt & 64) != 0) {
			snd_req_sub(app, KEY_DIR_SC_DN, 1);
			if (app.menu_csr < max - 1) {
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = -1;
			} else {
				// Stepping forward from the last page jumps back to page 0.
				menu_flick_set(app, 0, app.menu_idx_start, 1, 1);
			}
		}
		return -1;
	}

	//-----------------------------------------------------------------
	// 所持アイテム
	int item_have_cnt(GameLib app, int item)
	{
		if (item < 295) return app.scr_flg[660 + item] & 255;
		return app.scr_flg[600 + item - 295] & 255;
	}

	// mode 1: 袋の中の数, mode 0: 装備中も含めた数
	public int get_have_item_num(GameLib app, int item, int mode)
	{
		int num;
		// A negative item number, such as an empty slot, counts as zero.
		if (item < 0) return 0;
		num = item_have_cnt(app, item);
		if (mode == 0 && item >= 115 && item < 295) {
			// 装備できるのはキャラ 0..2 だけ
			for (int chr = 0; chr < 3; chr++) {
				for (int i = 0; i < 4; i++) {
					// Each character's record in scr_hensu starts at 4001 + chr * 130, with
					// equipment slots at offsets 68-71; character 1's first slot is 4199. An item
					// worn by two characters adds 2.
					if (app.scr_hensu[4001 + chr * 130 + 68 + i] == item) num++;
				}
			}
		}
		return num;
	}

	public void have_item_list_init(GameLib app)
	{
		// Only the count is cleared; old entries stay in the array but are ignored.
		have_item_keep_max = 0;
	}

	public int have_item_list_chk(GameLib app, int item)
	{
		// Linear search over the valid entries; returns 1 when found and 0 otherwise.
		for (int i = 0; i < have_item_keep_max; i++) {
			if (have_item_keep_list[i] == item) return 1;
		}
		return 0;
	}

	// 入手順に並べる
	public void have_item_list_add(GameLib app, int item)
	{
		// Duplicates and anything past 450 entries are dropped silently, so each item keeps the
		// position of its first acquisition.
		if (have_item_list_chk(app, item) == 0 && have_item_keep_max < have_item_keep_list.Length) {
			have_item_keep_list[have_item_keep_max++] = (short)item;
		}
	}

	// 無くなったものを詰める
	public void have_item_list_reset(GameLib app)
	{
		// Compacts in place, keeping in their original order only the items whose bag count is
		// still above zero. Since j never passes i, no unread entry is overwritten.
		int j = 0;
		for (int i = 0; i < have_item_keep_max; i++) {
			if (item_have_cnt(app, have_item_keep_list[i]) > 0) {
				have_item_keep_list[j++] = have_item_keep_list[i];
			}
		}
		have_item_keep_max = j;
	}

	// grp 0 道具, 1 武器, 2 防具と装飾品, 3 貴重品 を have_item_list に並べる
	public void item_list_make(GameLib app, int grp)
	{
		// grp 3 reads item_base_tbl[4], which is 295, because entry 3 starts the accessories; grp
		// 2 already covers those by running from 175 to 295. Valuables run up to 330.
		int sta = item_base_tbl[grp < 3 ? grp : 4];
		int end = grp == 0 ? 115 : grp == 1 ? 175 : grp == 2 ? 295 : 331;
		int i, item;
		app.have_item_list_max = 0;
		// 入手順のものが先、残りは番号順
		for (i = 0; i < have_item_keep_max; i++) {
			item = have_item_keep_list[i];
			if (item >= sta && item < end && item_have_cnt(app, item) > 0) {
				app.have_item_list[app.have_item_list_max++] = (short)item;
			}
		}
		// Remaining items follow in number order, skipping those the first pass already placed, so
		// each held item appears exactly once.
		for (item = sta; item < end; item++) {
			if (item_have_cnt(app, item) > 0 && have_item_list_chk(app, item) == 0) {
				app.have_item_list[app.have_item_list_max++] = (short)item;
			}
		}
	}

	// 使用後に一覧を作り直し、カーソルを範囲内に戻す
	public void item_reset(GameLib app, int disp, int retu, int mode)
	{
		int page = disp * retu;
		// Rebuilds the list for the group chosen through item_grp_tbl[selGrp].
		item_list_make(app, item_grp_tbl[app.selGrp]);
		// Order matters: on an empty list max - 1 is -1, and the next line lifts it to 0.
		if (app.itemIdx >= app.have_item_list_max) app.itemIdx = app.have_item_list_max - 1;
		if (app.itemIdx < 0) app.itemIdx = 0;
		if (mode != 0 && app.itemIdxSta > app.itemIdx) {
			// If the cursor is now above the window, the start returns to the cursor's page: disp
			// 3, retu 2 and idx 4 give 4 / 6 * 6 = 0.
			app.itemIdxSta = app.itemIdx / page * page;
		}
	}

	//-----------------------------------------------------------------
	public int get_map_item_num(GameLib app, int map, int pla)
	{
		return get_map_item_num2(app, map, pla, 0);
	}

	public int get_map_item_cnt(GameLib app, int map, int pla)
	{
		return map_flo_max_tbl[map][pla];
	}

	// %Pnn を名前に置き換える
	public string get_pname_chg(GameLib app, string name)
	{
		return get_quest_setumei_chg(app, name);
	}

	// 進行中のストーリークエスト
	public int get_story_quest_num(GameLib app)
	{
		return get_now_quest(app, app.scr_flg, 0);
	}

	public int kazu_keta_get(GameLib app, int num)
	{
		// Counts the thresholds num reaches, starting from 1 and capped at the table length. If
		// entries 1 and 2 were 10 and 100, then 250 would pass both and give 3, while 0 would give
		// 1.
		int keta = 1;
		while (keta < num_keta_tbl.Length && num >= num_keta_tbl[keta]) keta++;
		return keta;
	}

	//-----------------------------------------------------------------
	// 装備
	// 戦闘 idx のキャラの装飾品にある効果 kouka の量
	public int soubi_kouka_chk(GameLib app, int idx, int kouka)
	{
		int ret = 0;
		int chr, item;
		// In battle, an idx at or past btl_ply_max returns 0 before scr_hensu is read.
		if (app.battle_flg && idx >= app.btl_ply_max) return 0;
		chr = app.scr_hensu[269 + idx];
		// A negative character number marks an empty party slot.
		if (chr < 0) return 0;
		for (int i = 2; i < 4; i++) {
			item = app.scr_hensu[4001 + chr * 130 + 68 + i];
			if (item >= 245 && item < 295 && soubi_kouka_tbl[item - 115][0] == kouka) {
				ret += soubi_kouka_tbl[item - 115][1];
			}
		}
		return ret;
	}

	// 装備品の状態ビット (mask の 12bit 目からの値) を合計して段階を返す
	public int soubi_status_chk(GameLib app, int idx, int mask)
	{
		int ret = 0;
		int chr = app.scr_hensu[269 + idx];
		int item;
		if (chr < 0) return 0;
		for (int i = 0; i < 4; i++) {
			item = app.scr_hensu[4001 + chr * 130 + 68 + i];
			if (item >= 115 && item < 295) {
				// Shifting the masked flags down by 12 turns a field at bit 12 into a number: mask
				// 0x3000 with two items carrying 0x1000 gives 1 + 1 = 2.
				ret += (item_dat_tbl[item][0] & mask) >> 12;
			}
		}
		return ret;
	}

	// chr が装備できる kind 欄の手持ち品
	public void soubi_list_set_sub(GameLib app, int chr, int kind)
	{
		// Kind goes through soubi_type_tbl to an item_base_tbl entry. Kind 0 lists items 115-174,
		// and kinds 2 and 3 both list accessories 245-294. The end is the next base entry, or 295
		// when the type is the last one.
		int sta = item_base_tbl[soubi_type_tbl[kind]];
		int end = soubi_type_tbl[kind] + 1 < item_base_tbl.Length ? item_base_tbl[soubi_type_tbl[kind] + 1] : 295;
		app.have_item_list_max = 0;
		for (int item = sta; item < end; item++) {
			// Bit chr of item_dat_tbl[item][3] decides whether this character may equip the item.
			if (item_have_cnt(app, item) > 0 && (item_dat_tbl[item][3] & (1 << chr)) != 0) {
				app.have_item_list[app.have_item_list_max++] = (short)item;
			}
		}
	}

	// そうび画面の候補: 欄に合う手持ち品すべて、最後に「はずす」(9999)
	public void soubi_list_set(GameLib app, int chr, int kind)
	{
		int sta = item_base_tbl[soubi_type_tbl[kind]];
		int end = item_base_tbl[soubi_type_tbl[kind] + 1];
		app.have_item_list_max = 0;
		// Unlike soubi_list_set_sub, candidates aren't filtered by character.
		for (int item = sta; item < end; item++) {
			if (item_have_cnt(app, item) > 0) {
				app.have_item_list[app.have_item_list_max++] = (short)item;
			}
		}
		// 9999 is appended even when nothing matches, so the list always has at least one entry.
		app.have_item_list[app.have_item_list_max++] = 9999;
	}

	//-----------------------------------------------------------------
	// ステータス表示
	public void stat_gage_draw(GameLib app, int num, int max, int x, int y, int type)
	{
		// Black 76-pixel background first, then the filled part on top at full opacity: 100 * 100
		// / 100 * 255 / 100 = 255.
		__setColor(app, 0);
		_fillRect(x + 4, y + KEY_DIR_SC_UP, 76, 8);
		stat_gage_draw_sub(app, num, max, x, y, type, 100, 100);
	}

	// type 0 HP, 1 SP, 2 経験値
	public void stat_gage_draw_sub(GameLib app, int num, int max, int x, int y, int type, int alpha_base, int alpha_mul)
	{
		// Scales num into 76 pixels: 250 of a max of 1000 gives 19. A max of 0 draws no fill.
		int w = max > 0 ? num * 76 / max : 0;
		int col = type == 0 ? 0x00E040 : type == 1 ? 0x4080FF : 0xFFD000;
		// Both inputs are percentages: 100 and 50 give 100 * 50 / 100 * 255 / 100 = 127.
		int alpha = alpha_base * alpha_mul / 100 * 255 / 100;
		if (w <= 0) return;
		// Clamped so a value above max can't overflow the bar.
		if (w > 76) w = 76;
		// HP at or below a quarter of max turns red: 250 of 1000 gives 1000 <= 1000.
		if (type == 0 && num * 4 <= max) col = 0xFF4040;
		// The alpha goes into the top byte, next to the 24-bit colour, to form one ARGB value.
		fillRectRGB(x + 4, y + KEY_DIR_SC_UP, w, 8, (alpha << 24) | col, 0, 1);
	}

	// 1人分: 名前, HP, SP (mode 10 はパーティ欄の枠)
	public void ply_stat_one_draw(GameLib app, int x, int y, int chr, int mode, int sel)
	{
		// A negative character means an empty slot and draws nothing.
		if (chr < 0) return;
		setShadowColor(app, 0);
		__setColor(app, sel != 0 ? 0xFFFF00 : 0xFFFFFF);
		drawString_sub(app, get_chr_name(app, chr), x + 8, y + 4, 8);
		setFont(0, KEY_DIR_6);
		set_font_kind(1);
		__setColor(app, 0xFFFFFF);
		drawString_sub(app, "ＨＰ", x + 8, y + 34, 8);
		// chr_para_get modes 6 and 8 feed the HP number and gauge, 7 and 9 the SP ones. The font
		// is switched for these rows and set back at the end.
		draw_kazu(app, chr_para_get(app, chr, 6), 1, x + 120, y + 34);
		stat_gage_draw(app, chr_para_get(app, chr, 6), chr_para_get(app, chr, 8), x + 30, y + 38, 0);
		drawString_sub(app, "ＳＰ", x + 8, y + 58, 8);
		draw_kazu(app, chr_para_get(app, chr, 7), 1, x + 120, y + 58);
		stat_gage_draw(app, chr_para_get(app, chr, 7), chr_para_get(app, chr, 9), x + 30, y + 62, 1);
		setFont(0, KEY_DIR_10);
		set_font_kind(0);
	}

	// パーティ全員を横に並べる (mode 7 はショップの 192 幅)
	public void ply_stat_one_draw_sub(GameLib app, int x, int y, int mode)
	{
		int w = mode == 7 ? 192 : 120;
		int max = get_party_num(app);
		// Only the first four members are drawn, even if get_party_num returns more.
		for (int i = 0; i < max && i < 4; i++) {
			ply_stat_one_draw(app, x + i * w, y, get_party_main_chr(app, i), mode, 0);
		}
	}

	// メニュー下のパーティ欄。sel が 99 なら全員、part_flg では val のキャラを強調
	public void party_stat_draw(GameLib app, int sel, int val, int x, int part_flg, int y)
	{
		int max = get_party_num(app);
		int on;
		for (int i = 0; i < max && i < 4; i++) {
			on = (sel == 99 || i == sel || (part_flg != 0 && i == val)) ? 1 : 0;
			// Panels are 138 pixels apart, starting at x + 76 and y + 390.
			ply_stat_one_draw(app, 76 + x + i * 138, 390 + y, get_party_main_chr(app, i), 10, on);
		}
	}

	//-----------------------------------------------------------------
	// そうび: 候補一覧
	public void menu_soubi_sub_draw(GameLib app)
	{
		// The character comes from shop_item_list, which menu_skill_init fills with party
		// character numbers.
		int chr = app.shop_item_list[app.show_chr];
		draw_menu_back(app);
		window_draw(app, 14, 4, 692, 82, 4, 0, 100);
		soubi_param_draw(app, 40, 8, chr);
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		item_list_draw2(app, 62, KEY_DIR_MAX, 290, USER_KEY_BUTTON_MAX, 308, 68, app.have_item_list, item_nam_tbl, app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, 0, 5, 0, 14);
		// The page counter appears only with more than six entries: 13 entries starting at 6 show
		// 2 / 3.
		if (app.have_item_list_max > 6) {
			draw_kazu(app, app.itemIdxSta / 6 + 1, 1, 638, 260);
			draw_ptn(app, 105, 655, 262);
			draw_kazu(app, (app.have_item_list_max + 5) / 6, 1, 680, 260);
		}
	}

	// 候補一覧を閉じて装備欄の選択へ戻る
	public void menu_soubi_sub_ret(GameLib app)
	{
		// The cursor and show_equ_sel are cleared before kill_menu pops this list, so reopening it
		// starts from the first candidate.
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.show_equ_sel = 0;
		app.joy_wait = 5;
		app.menu_title = "そうび";
		kill_menu();
	}

	//-----------------------------------------------------------------
	// スキル: まずメインメニュー上でキャラを選び、2回目でそのキャラのスキル一覧を開く
	public void menu_skill_init(GameLib app)
	{
		// Works in two stages. On the first call it only turns on character choice, with a cursor
		// over the party, and returns. On the next call it copies each member's character number
		// into shop_item_list and opens the skill screen.
		int i;
		app.player_max = (sbyte)get_party_num(app);
		if (app.show_chr_sel == 0) {
			app.show_chr_sel = 1;
			app.show_chr = 0;
			app.mnuFlg &= ~KEY_DIR_2;
			sel_ctrl_init(app, 1, app.show_chr, app.player_max);
			return;
		}
		for (i = 0; i < app.player_max; i++) {
			app.shop_item_list[i] = (short)get_party_main_chr(app, i);
		}
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		menu_stat_skill_init(app);
	}

	// さくせん: 先頭チームの作戦画面
	public void menu_senryaku_init(GameLib app)
	{
		app.sftKeyChg2 = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		// Always odd: 0 gives 1 and 1 gives 3.
		app.selUse = app.scr_hensu[7943] * 2 + 1;
		app.sub_cock_draw_cancel_flg = 1;
		menu_tactics_init(app);
	}

	//-----------------------------------------------------------------
	// メモ: 受けたクエストの一覧 (scr_flg[400+n]: 1 進行中, 2 達成, 3 報告待ち)
	public void menu_memo_init(GameLib app)
	{
		// Walks quest_narabi_tbl so the list follows that order, keeping quests whose scr_flg[400
		// + q] is nonzero. The cursor starts at get_top_quest_no, clamped to 0, and the start is
		// set to its page: 8 gives 6.
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.have_item_list_max = 0;
		for (int i = 0; i < quest_narabi_tbl.Length; i++) {
			if (app.scr_flg[400 + quest_narabi_tbl[i]] != 0) {
				app.have_item_list[app.have_item_list_max++] = quest_narabi_tbl[i];
			}
		}
		app.itemIdx = get_top_quest_no(app);
		if (app.itemIdx < 0) app.itemIdx = 0;
		app.itemIdxSta = app.itemIdx / 6 * 6;
		app.sub_cock_draw_cancel_flg = 1;
		app.menu_title = "メモ";
		menu_flick_init(app);
		add_menu(new Delegate(menu_memo_ctrl), new Delegate(menu_memo_draw), new Delegate(menu_memo_ret));
	}

	void menu_memo_ctrl(GameLib app)
	{
		int old = app.itemIdxSta;
		// Mode 3 is set only around this call, so item_csr_ctrl3 snaps the start to whole pages of
		// six.
		app.item_csr_mode = 3;
		item_csr_ctrl3(app, 6, app.have_item_list_max, 1, ref app.itemIdx, ref app.itemIdxSta);
		app.item_csr_mode = 2;
		// If a flick moved the page start, the cursor moves by the same amount, clamped to the
		// last quest: a start going from 0 to 6 moves cursor 2 to 8.
		if (menu_flick_ctrl(app, ref app.itemIdxSta, 6) != 0) {
			app.itemIdx += app.itemIdxSta - old;
			if (app.itemIdx >= app.have_item_list_max) app.itemIdx = app.have_item_list_max - 1;
		}
	}

	void menu_memo_draw(GameLib app)
	{
		// Indexed by the low two bits of the quest flag; 0 maps to no text.
		string[] stat_str = { "", "進行中", "達成", "報告待ち" };
		int q, f, y;
		draw_menu_back(app);
		setShadowColor(app, 0);
		// An empty list shows a message and returns before the page counter.
		if (app.have_item_list_max == 0) {
			__setColor(app, 0xFFFFFF);
			drawString_sub(app, "受けているクエストはありません", 360, 160, 9);
			return;
		}
		for (int i = 0; i < 6 && app.itemIdxSta + i < app.have_item_list_max; i++) {
			q = app.have_item_list[app.itemIdxSta + i];
			f = app.scr_flg[400 + q] & 3;
			y = KEY_DIR_MAX + i * 40;
			__setColor(app, app.itemIdxSta + i == app.itemIdx ? 0xFFFF00 : 0xFFFFFF);
			drawString_sub(app, get_pname_chg(app, quest_name_tbl[q]), 80, y, 8);
			drawString_sub(app, stat_str[f], 560, y, 8);
		}
		__setColor(app, 0xFFFFFF);
		draw_kazu(app, app.itemIdxSta / 6 + 1, 1, 638, 260);
		draw_ptn(app, 105, 655, 262);
		draw_kazu(app, (app.have_item_list_max + 5) / 6, 1, 680, 260);
	}

	void menu_memo_ret(GameLib app)
	{
		app.sftKeyChg2 = 0;
		app.sub_cock_draw_cancel_flg = 0;
		app.menu_title = "MENU";
		// Restores the main menu as a 5-wide grid of 10 entries at selMnu.
		sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
		kill_menu();
	}

	//-----------------------------------------------------------------
	// システム: セーブ・ロード・履歴・せってい・タイトルへ
	public void menu_sys_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selSys = 0;
		app.selAsk = 0;
		app.genCnt = 0;
		app.selEqu = 0;
		app.menu_title = "システム";
		// The system menu is one row of five that wraps.
		sel_ctrl_sub_init(app, 2, app.selSys, 5, 5, 1);
		add_menu(new Delegate(menu_sys_ctrl), new Delegate(menu_sys_draw), new Delegate(menu_sys_ret));
	}

	// 履歴: 表示は毎フレーム rireki_draw が行う
	public void menu_rireki_init(GameLib app)
	{
		rireki_init(app);
		add_menu(new Delegate(menu_rireki_ctrl), new Delegate(menu_rireki_draw), new Delegate(menu_rireki_ret));
	}

	// rireki_draw が自分で閉じたらメニューも閉じる
	void menu_rireki_ctrl(GameLib app)
	{
		// rireki_disp_flg falls to 0 once the history view closes itself.
		if (app.rireki_disp_flg == 0) {
			menu_ret_snd_cancel_flg = 1;
			menu_rireki_ret(app);
		}
	}

	void menu_rireki_draw(GameLib app)
	{
		snd_on_off_chk(app);
	}

	void menu_rireki_ret(GameLib app)
	{
		app.rireki_disp_flg = 0;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selMnu = 8;
		app.menu_title = "システム";
		sel_ctrl_sub_init(app, 2, app.selSys, 5, 5, 1);
		kill_menu();
	}

	//-----------------------------------------------------------------
	// せってい
	public void menu_option_init(GameLib app)
	{
		// From the main menu, option handlers are pushed with selGrp 1, which menu_option_ctrl
		// needs before it accepts input. From the title, no menu is pushed; only gamPha is
		// switched.
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selOpt = 0;
		app.selOptSta = 0;
		app.selSubMnu = 0;
		app.selAsk = 0;
		app.selEqu = 0;
		app.genCnt = 0;
		app.sub_menu_flg = 0;
		app.menu_title = "せってい";
		menu_flick_init(app);
		if (app.title_jump == 0) {
			app.selGrp = 1;
			app.sub_cock_draw_cancel_flg = 1;
			add_menu(new Delegate(menu_option_ctrl), new Delegate(menu_option_draw), new Delegate(menu_option_ret));
		} else {
			app.sftKeyChg2 = 0;
			app.gamPha = KEY_DIR_5;
		}
	}

	// 行 opt の値を add だけ回す (音量は 10 きざみ)
	void option_value_chg(GameLib app, int opt, int add)
	{
		// Rows 0-2 map through vol_idx to sys_save slots 2, 26 and 27.
		int[] vol_idx = { 2, 26, 27 };
		int no = opt_dat_idx[opt];
		int n;
		if (opt < 3) {
			// Volume moves in steps of 10 and is clamped to 0..100: 95 + 10 gives 100.
			n = app.sys_save[vol_idx[opt]] + add * 10;
			if (n < 0) n = 0;
			if (n > 100) n = 100;
			app.sys_save[vol_idx[opt]] = (sbyte)n;
		} else if (sys_sav_tbl[no] >= 0 && opt_dat_str[no].Length > 1) {
			// When the last text is empty it is not counted: three texts with an empty last give
			// cnt 2, so value 1 plus 1 wraps to 0, and 0 minus 1 gives (0 - 1 + 2) % 2 = 1.
			int cnt = opt_dat_str[no].Length - (opt_dat_str[no][opt_dat_str[no].Length - 1] == "" ? 1 : 0);	// 終わりの空は選べない
			n = (app.sys_save[sys_sav_tbl[no]] + add + cnt) % cnt;
			app.sys_save[sys_sav_tbl[no]] = (sbyte)n;
		}
		// The move sound plays on every call, including rows whose value did not change.
		snd_req_sub(app, KEY_DIR_SC_DN, 1);
	}

	// 確認ウインドウで「はい」: 3 は音量, 9 は１～４ページ (難易度を除く) を最初の値に戻す
	void option_reset(GameLib app)
	{
		int no;
		// The three volumes always go back to KEY_DIR_ANA_ALL, whichever reset was confirmed.
		app.sys_save[2] = app.sys_save[26] = app.sys_save[27] = KEY_DIR_ANA_ALL;
		if (opt_dat_idx[app.selOpt] != 9) {
			return;
		}
		// Rows 3-15 return to their sys_sav_def_tbl values, skipping row 7 and rows without a
		// sys_sav_tbl slot.
		for (int i = 3; i < 16; i++) {
			no = opt_dat_idx[i];
			if (i != 7 && sys_sav_tbl[no] >= 0) {
				app.sys_save[sys_sav_tbl[no]] = (sbyte)sys_sav_def_tbl[no];
			}
		}
	}

	public void menu_option_ctrl(GameLib app)
	{
		int max = opt_dat_idx.Length;
		int no = opt_dat_idx[app.selOpt];
		int touch = 0;
		int i;
		// Row 7 can't be changed while the options were entered from battle or title.
		bool locked = app.selOpt == 7 && (app.btl_jump != 0 || app.title_jump != 0);
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0 && (app.selGrp != 0 || app.title_jump != 0)) {
			if (app.selSubMnu != 0) {
				// A tap counts only when none of the bits in 1225 are held; that mask includes the
				// four direction bits 1, 8, 64 and 128.
				if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 0xC000) != 0) {
					app.selAsk = get_sc_key_idx(app.joyTrg & 0xC000);
					touch = 1;
				}
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || touch != 0) {
					snd_req_sub(app, 14, 1);
					if (app.selAsk != 0) option_reset(app);
					app.selSubMnu = 0;
				} else if ((app.joyCnt & (1 + 8)) != 0) {
					// Up or down flips the answer between 0 and 1.
					app.selAsk = (app.selAsk + 1) & 1;
					snd_req_sub(app, KEY_DIR_SC_DN, 1);
				}
			} else if (app.menu_pos_spd_x == 0) {
				if ((app.joyCnt & 1225) == 0 && (app.joyTrg & tap_key_get(16, 4)) != 0) {
					i = app.selOptSta + get_tap_key_idx(app.joyTrg, 16, 4);
					// A tap on the row already selected confirms it, while a tap on another row
					// only moves the cursor there; taps past the last row are ignored.
					touch = i == app.selOpt ? 1 : 0;
					if (i < max) app.selOpt = i;
				}
				if ((app.joyTrg & tap_key_get(25, 1)) != 0) {
					app.selEqu ^= 1;
				} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || touch != 0) {
					if (!locked) {
						snd_req_sub(app, 14, 1);
						// 5 opens menu_setting_init, and 3 or 9 opens the reset confirmation with
						// answer 0, which resets nothing. Any other row from 3 down steps its
						// value by +1.
						if (no == 5) {
							menu_setting_init(app);
						} else if (no == 3 || no == 9) {
							app.selSubMnu = 1;
							app.selAsk = 0;
						} else if (app.selOpt >= 3) {
							option_value_chg(app, app.selOpt, 1);
						}
					}
				} else if ((app.joyCnt & 1) != 0) {
					// Up and down wrap over all rows: with 20 rows, row 0 goes to 19.
					app.selOpt = (app.selOpt + max - 1) % max;
					snd_req_sub(app, KEY_DIR_SC_DN, 1);
				} else if ((app.joyCnt & 8) != 0) {
					app.selOpt = (app.selOpt + 1) % max;
					snd_req_sub(app, KEY_DIR_SC_DN, 1);
				} else if ((app.joyCnt & (64 + 128)) != 0 && !locked) {
					option_value_chg(app, app.selOpt, (app.joyCnt & 64) != 0 ? 1 : -1);
				}
				// The start follows the cursor in pages of four: row 9 gives 8.
				app.selOptSta = app.selOpt / 4 * 4;
			}
		}
		if (app.title_jump != 0 && app.menu_act_time == 0) {
			if (app.title_menu_end_flg != 0) {
				// タイトルへ戻る: 設定を保存して元の選択を戻す
				data_idx_save(app, app.sys_save, 0, 0, 256);
				txt_spd_chg(app);
				// The phase and music kept in bk_gamPha and bk_bgm are put back, and a vertical
				// 5-entry cursor is set up.
				app.gamPha = (short)app.bk_gamPha;
				bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 7;
				app.not_flip_cnt = 1;
				sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
				app.title_jump = 0;
				app.sub_menu_flg = 0;
				app.title_menu_end_flg = 0;
			} else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				snd_req_sub(app, 15, 1);
				if (app.selSubMnu != 0) {
					app.selSubMnu = 0;
				} else {
					app.title_menu_end_flg = 1;
					app.sftKeyChg = 0;
				}
			}
		}
	}

	//-----------------------------------------------------------------
	// ロード (セーブ画面と同じ作り: 0x07 一覧, 0x08 確認)
	public void menu_load_ctrl(GameLib app)
	{
		// Phase 0x07 is the slot list and 0x08 the yes/no confirmation. Picking a slot that holds
		// data opens the confirmation, and answer 0 loads.
		int c, ans;
		int kflg = 0;
		int back_flg = 0;
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0) {
			if (app.sys_menu_pha == 0x07) {
				// A flick check result of 2 or 3 jumps the list to the first or last slot.
				c = menu_flick_chk(app, app.menu_csr, app.selEqu - 1);
				if (c == 2) {
					menu_flick_set(app, 0, app.menu_idx_start, 1, 1);
				} else if (c == 3) {
					menu_flick_set(app, app.selEqu - 1, app.menu_idx_start, 1, 1);
				}
				app.menu_sel = menu_proc(app, app.menu_one_page_data, app.selEqu, app.selEqu, -1, -1, 95, 0, -1, app.cur_col, -1, USER_KEY_BUTTON_MAX, 0x03);
				c = menu_flick_ctrl(app, ref app.menu_csr, 1);
				if (c != 0) {
					// A pending flick jump takes priority and is consumed by resetting it to -1.
					if (app.menu_flick_jump_idx >= 0) {
						app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
						app.menu_flick_jump_idx = -1;
					} else {
						app.menu_idx_start = app.menu_csr;
					}
				}
				// データのある枠だけ確認へ進む
				if (app.menu_sel != -1) {
					// A slot whose first saved value is 0 holds no data; it plays the refusal
					// sound and stays in the list.
					if (app.sav_tmp_dat[app.menu_sel][0] != 0) {
						snd_req_sub(app, 14, 1);
						// The answer starts at 1, so confirming at once does not load; the cursor
						// must first move to 0.
						app.selAsk = 1;
						sel_ctrl_init(app, 0, app.selAsk, 2);
						app.sys_menu_pha = 0x08;
						app.joy_wait = 3;
					} else {
						snd_req_sub(app, 0x0F, 1);
					}
				}
			} else if (app.sys_menu_pha == 0x08) {
				if ((app.joyTrg & 0xC0000) != 0) {
					// A tapped answer is the key index minus 4. Tapping the other answer selects
					// it, and in touch_mode also confirms it; tapping the current answer confirms.
					ans = get_sc_key_idx(app.joyTrg & 0xC0000) - 4;
					if (app.selAsk != ans) {
						app.selAsk = ans;
						sel_ctrl_init(app, 0, app.selAsk, 2);
						if (touch_mode == 0) {
							snd_req_sub(app, 13, 1);
						} else {
							kflg = 1;
						}
					} else {
						kflg = 1;
					}
				} else {
					app.selAsk = sel_ctrl(app);
				}
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
					snd_req_sub(app, 0x0F, 1);
					app.sys_menu_pha = 0x07;
					back_flg = 1;
				} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || kflg != 0) {
					snd_req_sub(app, 0x0E, 1);
					app.sys_menu_pha = 0x07;
					back_flg = 1;
					app.joy_wait = 3;
					if (app.selAsk == 0) {
						// 枠 3 は中断データなので、3 以降は 1 つずれる
						kill_menu_all();
						app.mnuFlg = 0;
						app.sub_cock_draw_cancel_flg = 0;
						app.menu_title = "MENU";
						bgm_stop(app);
						// menu_sel 2 loads save 2, while 3 loads save 4.
						game_load(app, app.menu_sel < 3 ? app.menu_sel : app.menu_sel + 1);
						app.not_flip_cnt = 2;
						// Returns at once, so the title-return check below can't also act on this
						// frame.
						return;
					}
				}
			}
		}
		// タイトルから来たときは戻るでタイトルへ
		if (app.title_jump != 0 && app.menu_act_time == 0 && back_flg == 0 && app.sys_menu_pha == 0x07 && (app.joyTrg & _KEY_DIR_SOFT1) != 0) {
			snd_req_sub(app, 0x0F, 1);
			app.selNum = app.bk_selNum;
			app.selVec = app.bk_selVec;
			app.selMax = app.bk_selMax;
			app.selXlen = app.bk_selXlen;
			app.selLoopMode = app.bk_selLoopMode;
			app.gamPha = app.bk_gamPha;
			bgm_req(app, app.bk_bgm);
			app.sftKeyChg = 3;
			app.sftKeyChg2 = 0x14;
			app.title_jump = 0;
		}
	}

	public void menu_load_draw(GameLib app)
	{
		string[] ask_str = new string[2];
		snd_on_off_chk(app);
		menu_title_draw(app, 254, 4);
		window_draw(app, 76, 390, 556, 90, 4, 0, 100);
		draw_ptn(app, 2, 8, 284);
		draw_ptn(app, 3, 216, 296);
		draw_ptn(app, 2, 8, 356);
		__setColor(app, 0xFFFFFF);
		drawString_sub(app, "ロード", KEY_ALL_WORK_IDX, 314, 9);
		drawString_sub(app, "使用したいデータを選んでください", 468, 314, 9);
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		save_item_draw(app, app.menu_csr, 360 + app.menu_pos_add_x, 0x1C + 4, app.menu_csr);
		// The arrows bob outward by 0-3 pixels, following (sysTim / 4) % 4.
		draw_ptn_sub2(app, 0x3C, 64 - ((app.sysTim / 4) % 4), 100 + 40 + 16, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(12, 59, 100 + 40, 50, 60, 1, 2);
		draw_ptn_sub2(app, 0x3D, 636 + ((app.sysTim / 4) % 4), 100 + 40 + 16, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(13, 631, 100 + 40, 50, 60, 1, 2);
		if (app.sys_menu_pha == 0x08) {
			// menu_sel + 1 so that slots read from 1.
			ask_str[0] = "データ．" + get_str_large_num(app, app.menu_sel + 1, 1) + "をロードしますか？";
			ask_str[1] = string.Empty;
			// The whole 720 x 480 screen is dimmed with half-alpha black before the question
			// window is drawn.
			fillRectRGB(0, 0, 720, 480, 0x7F000000, 0, 1);
			sel_window_draw(app, 8, 138, ask_str, menu_sel_ans_str_tbl[6], 2, app.selAsk, KEY_DIR_4, 0);
		}
	}

	public void menu_load_ret(GameLib app)
	{
		// From the confirmation, ret only steps back to the list; from the list it closes the load
		// screen and returns to the system menu.
		if (app.sys_menu_pha == 0x07) {
			app.selNum = app.bk_selNum;
			app.selVec = app.bk_selVec;
			app.selMax = app.bk_selMax;
			app.selXlen = app.bk_selXlen;
			app.selLoopMode = app.bk_selLoopMode;
			sel_ctrl_sub_init(app, 1, app.selSys, 5, 5, 1);
			app.sub_cock_draw_cancel_flg = 0;
			app.menu_title = "システム";
			app.selMnu = 8;
			kill_menu();
		} else {
			app.sys_menu_pha = 0x07;
		}
	}

	//-----------------------------------------------------------------
	// ショップ (shop_menu_make で作った一覧)
	// shop_sel_flg: 0 一覧, 1..10 個数, 11..20 確認, 21 以上 結果
	int shop_step_get(GameLib app)
	{
		// Mode 8 buys in the step given by column 3 of kakin_item_para for the row; every other
		// mode steps by 1.
		return app.shop_mode == 8 ? kakin_item_para[app.menu_csr, 3] : 1;
	}

	// 今の個数に step を足せるか (draw と同じ条件)
	int shop_add_chk(GameLib app, int step)
	{
		int csr = app.menu_csr;
		int item = app.shop_item_list[csr];
		int num = app.shop_buy_num_list[csr] + step;
		int price = app.shop_all_price + app.shop_price_list[csr] * step;
		// Buying needs enough money for the new total, with the bag plus equipped count staying at
		// 99 or below. With price 50, two already chosen and 97 held, adding one gives 97 + 3 =
		// 100, which is refused.
		if (app.shop_mode == 0) return sint_cmp(app, app.scr_hensu, 308, price) >= 0 && get_have_item_num(app, item, 0) + num <= 99 ? 1 : 0;
		// Selling only needs the bag to hold at least the new amount; equipped items don't count.
		if (app.shop_mode == 1) return get_have_item_num(app, item, 1) - num >= 0 ? 1 : 0;
		// Mode 4 pays with the value kept in scr_hensu[255].
		if (app.shop_mode == 4) return app.scr_hensu[255] >= price && get_have_item_num(app, item, 0) + num <= 99 ? 1 : 0;
		if (app.shop_mode == 8) return sint_get(app, app.kakin_hensu, 0) >= price && kakin_buy_item_chk(app, item, num - 1, csr) != 0 ? 1 : 0;
		return 0;
	}

	void shop_exec(GameLib app)
	{
		int csr = app.menu_csr;
		int item = app.shop_item_list[csr];
		// item_chk_cnt is set to the chosen amount before item_chk runs.
		app.item_chk_cnt = app.shop_buy_num_list[csr];
		if (app.shop_mode == 1) {
			hen_gold_add(app, app.shop_all_price);
			item_chk(app, item, 0);
			// KEY_DIR_8 marks a sale, which makes select_shop_item rebuild the list when the
			// result closes.
			app.shop_sel_flg = KEY_DIR_8;
		} else {
			if (app.shop_mode == 0) {
				hen_gold_add(app, -app.shop_all_price);
				app.shop_sel_flg = KEY_DIR_7;
			} else if (app.shop_mode == 4) {
				app.scr_hensu[255] -= (short)app.shop_all_price;
				app.shop_sel_flg = KEY_DIR_10;
			} else {
				sint_add(app, app.kakin_hensu, 0, -app.shop_all_price);
				// The balance is saved right after it is reduced.
				data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
				// 解析用: 行は kakin_item_para と同じ並び (analytics_item_send がセーブ後に送る)
				if (analytics_item_cnt < analytics_item_req_idx.Length) {
					analytics_item_req_idx[analytics_item_cnt] = analytics_item_send_idx_tbl[csr][2];
					analytics_item_req_val[analytics_item_cnt] = app.shop_buy_num_list[csr];
					analytics_item_cnt++;
				}
				kakin_point_update(app);
				app.shop_sel_flg = KEY_DIR_14;
			}
			item_chk(app, item, 1);
		}
		// Count and total are cleared whichever mode ran.
		app.shop_buy_num_list[csr] = 0;
		app.shop_all_price = 0;
	}

	public void select_shop_item(GameLib app, int num)
	{
		int idx, step;
		int touch = 0;
		// Bit 4096 of cptDrw stays set while the shop runs and is cleared on leaving.
		app.cptDrw |= 4096;
		if (app.shop_sel_flg == 0) {
			if (app.menu_pos_spd_x == 0 && (app.joyCnt & 1225) == 0 && (app.joyTrg & tap_key_get(14, 6)) != 0) {
				// Taps map onto the six visible entries counted from menu_idx_start.
				idx = app.menu_idx_start + get_tap_key_idx(app.joyTrg, 14, 6);
				if (idx < app.mnuMax) {
					touch = idx == app.menu_csr ? 1 : 0;
					app.menu_csr = idx;
				}
			}
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				// 店を出る
				snd_req_sub(app, 15, 1);
				app.scr_hensu[301] = 0;
				app.scr_hensu[303] = 0;
				// \G1 の店: メッセージへ戻す (闘技場と同じ)
				if (app.scr_hensu[276] == 3 && app.scr_hensu[277] == 1) {
					app.scr_hensu[276] = 1;
					app.scr_hensu[277] = 0;
				}
				app.cptDrw &= ~4096;
				app.map_rewrite_flg = 1;
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
			} else if (((app.joyTrg & _KEY_DIR_SELECT) != 0 || touch != 0) && app.mnuMax > 0) {
				step = shop_step_get(app);
				// A negative price means the row can't be chosen. Otherwise the first press sets
				// the count to one step and the total to price times step.
				if (app.shop_price_list[app.menu_csr] >= 0 && shop_add_chk(app, step) != 0) {
					snd_req_sub(app, 14, 1);
					app.shop_buy_num_list[app.menu_csr] = (short)step;
					app.shop_all_price = app.shop_price_list[app.menu_csr] * step;
					app.selMnu = 1;
					app.shop_sel_flg = 1;
				} else {
					snd_req_sub(app, 0x0F, 1);
				}
			} else {
				idx = app.menu_idx_start;
				// Three rows of two entries make a page of six. A flick shifts the cursor by the
				// same amount as the page, clamped to the last entry.
				item_csr_ctrl3(app, 3, app.mnuMax, 2, ref app.menu_csr, ref app.menu_idx_start);
				if (menu_flick_ctrl(app, ref app.menu_idx_start, 6) != 0) {
					app.menu_csr += app.menu_idx_start - idx;
					if (app.menu_csr >= app.mnuMax) app.menu_csr = app.mnuMax - 1;
				}
			}
		} else if (app.shop_sel_flg < 11) {
			step = shop_step_get(app);
			if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 0xC000) != 0) {
				app.selMnu = get_sc_key_idx(app.joyTrg & 0xC000);
				touch = 1;
			}
			// Cancel, or confirming while on choice 0, drops the count and total and goes back to
			// the list.
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0 || (((app.joyTrg & _KEY_DIR_SELECT) != 0 || touch != 0) && app.selMnu == 0)) {
				snd_req_sub(app, 15, 1);
				app.shop_buy_num_list[app.menu_csr] = 0;
				app.shop_all_price = 0;
				app.shop_sel_flg = 0;
			} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || touch != 0) {
				snd_req_sub(app, 14, 1);
				app.selAsk = 1;
				app.shop_sel_flg = 11;
			} else if ((app.joyCnt & 64) != 0 || (app.joyTrg & tap_key_get(KEY_DIR_3, 1)) != 0) {
				if (shop_add_chk(app, step) != 0) {
					app.shop_buy_num_list[app.menu_csr] += (short)step;
					app.shop_all_price += app.shop_price_list[app.menu_csr] * step;
					snd_req_sub(app, KEY_DIR_SC_DN, 1);
				}
			} else if ((app.joyCnt & 128) != 0 || (app.joyTrg & tap_key_get(KEY_DIR_2, 1)) != 0) {
				// The count can't go below one step, since it must exceed the step before it is
				// reduced.
				if (app.shop_buy_num_list[app.menu_csr] > step) {
					app.shop_buy_num_list[app.menu_csr] -= (short)step;
					app.shop_all_price -= app.shop_price_list[app.menu_csr] * step;
					snd_req_sub(app, KEY_DIR_SC_DN, 1);
				}
			} else if ((app.joyCnt & (1 + 8)) != 0) {
				app.selMnu = (app.selMnu + 1) & 1;
				snd_req_sub(app, KEY_DIR_SC_DN, 1);
			}
		} else if (app.shop_sel_flg < KEY_DIR_7) {
			if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 0xC000) != 0) {
				app.selAsk = get_sc_key_idx(app.joyTrg & 0xC000);
				touch = 1;
			}
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				snd_req_sub(app, 15, 1);
				app.shop_sel_flg = 1;
			} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || touch != 0) {
				snd_req_sub(app, 14, 1);
				// A nonzero answer carries out the deal; 0 returns to choosing the count.
				if (app.selAsk != 0) {
					shop_exec(app);
				} else {
					app.shop_sel_flg = 1;
				}
			} else if ((app.joyCnt & (1 + 8)) != 0) {
				app.selAsk = (app.selAsk + 1) & 1;
				snd_req_sub(app, KEY_DIR_SC_DN, 1);
			}
		} else if ((app.joyTrg & (_KEY_DIR_SOFT1 | _KEY_DIR_SELECT | 0x4000)) != 0) {
			snd_req_sub(app, 14, 1);
			// 売ったあとは一覧を作り直す
			if (app.shop_sel_flg == KEY_DIR_8) {
				idx = app.menu_csr;
				shop_menu_make(app, num, 0);
				// After a sale the cursor is clamped to the rebuilt list: index 5 with four
				// entries left gives 3, with a page start of 0.
				app.menu_csr = idx < app.mnuMax ? idx : app.mnuMax - 1;
				if (app.menu_csr < 0) app.menu_csr = 0;
				app.menu_idx_start = app.menu_csr / 6 * 6;
			}
			app.shop_sel_flg = 0;
			app.sftKeyChg = 3;
		}
	}
}
