/*
 * Holds the field-map tables and the map-side routines of the game. Map files are little-endian
 * blocks; `map_blk_get` and `map_s16` parse them into `GameLib` arrays. The pattern loader sets
 * `map_size_x`/`y`, and the extra-layer loader and `map_stop_set` depend on those sizes, so
 * patterns must load first. The same part places and resets characters, scrolls one or more views
 * inside stop areas, and draws tile layers and the whole-map overlay. It also runs the place-name
 * banner and draws paged script messages. All shared state lives on `app` or at fixed `scr_hensu`
 * indices, such as 290–293 for the view count and the character each view follows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Used by `v2_scr_data_set` to turn a view's cell counts into dots, so a view 10 cells wide
	/// becomes 640 dots.
	/// </summary>
	public const int MAP_OFS = 64;
	public const int MAX_PARTY_NUM = 30;
	public const int MAX_USE_CHAR = MAX_PARTY_NUM;	// 仲間キャラIDの上限（CSET）
	public int[][] KyukaTbl = { new int[] { 9, 0 } };	// [画像群]{氷床のパターン -1:無し, 層}（洞窟21の氷 9）
	public int[][] MyukaTbl = { new int[] { 5, 8, 0 } };	// [画像群]{自動床パターン 最初, 最後 -1:無し, 層}（洞窟21: 5右 6上 7左 8下）
	public int[][] air_ship_jump_pos_tbl;
	public int[] b_chk_area = { 4, 5, 6, 7 };	// 敵選択の4行の戦闘エリア (btl_emy_make の並び)
	/// <summary>
	/// Only row 20 has a second column; every other row is `{0}`, so readers must check `Length`
	/// before reading the group column.
	/// </summary>
	public int[][] map_emy_tbl = map_emy_make(33);	// [マップ番号]{敵出現 0/1, グループ1の始まる列}
	/// <summary>
	/// Divisor for the default walking speed in `gchr_Chara`; `gctrl_gchr_init` uses 8 instead when
	/// this is not positive.
	/// </summary>
	public static short cel_move_cnt;
	public int chr_draw_scale_half_flg;
	// [キャラ画像(image_ptn と同じ165)]{chr_ptn_tbl行 (0x8000|コマ:固定), パターン基準}　1:主人公 2:村人 3:宝箱(閉) 4:宝箱(開)
	public short[][] chr_ptn_idx_tbl = chr_ptn_idx_make(165);
	/// <summary>
	/// Built by `map_rows`, so all 200 rows are the same array. `gchr_cnt_ctrl` reads index `muki*4
	/// + cnt/6`. For example, facing left (2) with counter 7 gives index 9, which holds frame 5.
	/// </summary>
	public int[][] chr_ptn_tbl = map_rows(200, new int[] { 0, 1, 0, 1, 2, 3, 2, 3, 4, 5, 4, 5, 6, 7, 6, 7 });	// [行][向き*4+コマ] シート上のコマ（向き 0右1上2左3下、2コマ歩き）
	public int[][] chr_ver_chk_tbl;
	/// <summary>
	/// Number of leading `cobweb_ctrl` entries that `pos_cobweb_tcb_get` scans; `gchr_init` sets it
	/// back to 0 for each map.
	/// </summary>
	public int cobweb_ctrl_cnt;
	public int cock_draw_alpha;
	public short[][][] eve_field_map_tbl;
	public int fairy_last_jump_flg;
	public int fairy_rechk_dir;
	public int fairy_rechk_distance;
	public int[][] fall_area_tbl;
	public int[][] fall_worp_tbl;
	public int[][] flo_thk_tbl = { new int[] { -1 } };	// {マップ<<2|地名内, マップ内の番号, 軸 0:x 1:y, 始めのセル, 終わりのセル, 端の待ち, 速さ/2, 動き出すフラグ 999:無条件}、-1 で終わり。行の無い床は固定床
	/// <summary>
	/// `set_map_pos` multiplies columns 1 and 2 by `USER_KEY_BUTTON_MAX` to get dots.
	/// `gctrl_gchr_init` reads column 3 as the facing direction after a warp that has no position.
	/// </summary>
	public int[][] home_map_pos_tbl = { new int[] { 1, 8, 8, 1 }, new int[] { 0, 7, 2, 3 }, new int[] { 2, 3, 5, 1 }, new int[] { 11, 2, 9, 1 }, new int[] { 12, 2, 9, 1 }, new int[] { 13, 2, 9, 1 }, new int[] { 14, 2, 9, 1 }, new int[] { 15, 2, 9, 1 }, new int[] { -1 } };	// {地名, x, y(セル), 位置の無いワープで着いた時の向き（着いてからの4歩が出口や壁に向かわない向き）}, -1 で終わり
	public int[][] jmp_chk_hosei_tbl = { new int[] { 0, 63 }, new int[] { 63, 0 }, new int[] { 0, 63 }, new int[] { 63, 0 }, new int[] { -63, 0 }, new int[] { 63, 0 }, new int[] { 0, -63 }, new int[] { 0, -63 } };	// [向き]{x, y} 2つ目の角の1つ目の角からのずれ（move_point_tbl、64ドットのキャラ）
	public int[] kumo2_col_tbl = new int[33];	// [マップ-1] 雲の色
	public int[,,] kumo2_ctrl_tbl;
	public short last_move_size;
	public static int last_mv_timer;
	public static int last_mv_x;
	public static int last_mv_y;
	public short[][][] mag_bom_tbl;
	public int mag_trg_cnt;
	public int mag_trg_flg;
	public int[][][][] map_ani_ofs_tbl = { new int[][][] { new int[][] { new int[] { -1 } }, new int[][] { new int[] { -1 } } } };	// [画像群][層][行]{元,待ち,コマ...}
	public int[][] map_bit_tbl = { new int[] { 0, -1 }, new int[] { 1, -1 } };	// [町]{訪れたビット-1 (scr_hensu[312..] のビット番号-1), 2つ目} -1:無し。町0 はビット1（はじめから立つ）
	public int[][] map_circle_tbl = map_rows(33, new int[] { -1 });	// [マップ-1]{円形表示の停止エリア… -1:無し}
	public int[][] map_dmg_ptn_tbl = { new int[] { -1 } };	// [画像群]{ダメージ床パターン 最初, 最後, 層}… -1:無し
	public int[] map_escape_ex_idx_tbl;
	public short[][] map_escape_ex_tbl;
	/// <summary>
	/// Rows from `map_escape_make(16)`: indices 11–15 point to map 19 at cell 8,8 with place 1, and
	/// the others hold 9999 with zeros.
	/// </summary>
	public short[][] map_escape_tbl = map_escape_make(16);	// [地名]{特殊マップ 9999:無し, ...}、洞窟(地名11-15)は{出口マップ, x, y, 地名}
	public int[][] map_flo_max_tbl = map_rows(33, new int[] { 1 });	// [マップ]{フロアごとの数}
	public short[][][] map_floor_num_sp_data;
	public short[][] map_floor_num_sp_tbl;
	public short[][] map_floor_num_tbl;
	public int[][] map_floor_tbl = map_rows(33, new int[] { 0 });	// [地名-1]{階表示 0:無し}
	public int[][] map_hit_tbl;
	public int[][] map_jump_pos_tbl = { new int[] { 1, 3 }, new int[] { 3, 2 } };	// [町]{世界マップでの x, y(セル)} 虹色のはねの行き先
	public int map_name_pos_y;
	public int[][] map_png_name_tbl = { new int[] { 0, 19, 20, 21, 22, 23, 24, 25, 26 } };	// 画像群ごとのマップ画像番号
	public int[][] map_png_tbl;
	public int[][] map_zoom_limit_tbl = map_rows(33, new int[0]);	// [マップ-1]{停止エリア, 拡大率}…
	public int[][] mini_map_png_data_tbl;
	public int[] mini_map_png_size_tbl;
	public int[][] mini_map_town_point = { new int[] { 0, 1 } };	// [世界]{町番号(mini_map_str)…}
	// 移動先で調べる角（0左上 1右上 2左下 3右下）[向き 0右1上2左3下 4-7斜め]
	public int[][] move_point_tbl = { new int[] { 1, 3 }, new int[] { 0, 1 }, new int[] { 0, 2 }, new int[] { 2, 3 }, new int[] { 1, 0, 3 }, new int[] { 0, 1, 2 }, new int[] { 2, 0, 3 }, new int[] { 3, 1, 2 } };
	public int[][] move_point_tbl2 = { new int[] { 1, 3, 0, 2 }, new int[] { 0, 1, 2, 3 }, new int[] { 0, 2, 1, 3 }, new int[] { 2, 3, 0, 1 } };	// [向き]4角を前から
	public int move_time_cnter;
	public int move_time_cnter_w;
	public int[][][] nuru_chk_tbl;
	/// <summary>
	/// Every direction ends after one step with no offset and keeps its own direction (see
	/// `nuru_tbl_make`).
	/// </summary>
	public int[][][] nuru_chk_tbl_world = nuru_tbl_make();	// すべり無し（{dx,dy,向き}、-1 で終わり）
	public int player_move_flg;
	public int player_old_mov;
	public int ply_move_size;
	public int[][] pyon_spd_tbl;
	public int[][] rikka_jump_pos_tbl;
	public int[][] rnd_sel_tbl;
	public int route_move;
	public short[][] saikoro_ptn_chg_tbl;
	public int search_fixpi;
	public int[][] ship_jump_pos_tbl = { new int[] { 7, 3 }, new int[] { 6, 6 } };	// [町]{船に乗ったまま虹色のはねで来た時の船の x, y(セル)}
	public short[] sikake_pos = new short[2];
	public int[] sikake_wit;
	public int[][] top_half_area_tbl = { };	// {フラグ, マップ, 色, 濃さ, 合成, 停止エリア…}
	public short[][] top_obj_make_area_tbl = map_rows(33, new short[] { 0 });	// [マップ-1]{種類, 停止エリア…}
	public int[,] top_obj_make_tbl;
	public float view_scale;
	public float view_x;
	public float view_y;
	public int warp_chk_flg;
	public int[,] world_ride_map_flg_idx_tbl = { { -1 }, { -1 }, { -1 }, { -1 } };	// [乗り物, 世界]乗っているフラグ番号 -1:無し
	public int[,] world_ride_pos_idx_tbl = { { 253 }, { 254 }, { 93 }, { 94 }, { 95 }, { 96 }, { 39 }, { 40 }, { 31 } };	// [乗り物*2+x/y 0-5, 6+乗り物 向きのフラグ, 世界] 変数番号（船 253,254 向き39 / 飛空艇 93,94 向き40 / 3つ目 95,96 向き31）
	public int[,] world_snow_area_tbl = new int[0, 4];	// {x0,y0,x1,y1} 雪の範囲（無し）
	public int[] flg_eve_sys_set_cancel_tbl = { };	// フラグ230+nを立てないイベント番号
	public int msg_show_flg;
	public int msg_skip_wait;
	public int[][][] prologue_img_tbl = { new int[0][] };	// [0]プロローグの絵 {絵 -1:間, 開始, 長さ, x, y, 0:全画面}（絵なし）
	// 仕掛け蜘蛛の巣
	COBWEB_CTRL[] cobweb_ctrl = new COBWEB_CTRL[8];
	/// <summary>
	/// Image number taken from `map_atr_file_table[map][1]` by `gctrl_map_png_set` and passed as
	/// the file index to `image_ptn_set_name_png`.
	/// </summary>
	int map_png_no;
	/// <summary>
	/// Frame counter of `world_map_show`, cleared by `world_map_show_init`. Its bit 16 drives the
	/// blinking of the player marker.
	/// </summary>
	int world_map_show_cnt;						// 読込中のマップ画像番号
	const int MAP_PTN_NO = 1600;		// マップチップ画像のパターン番号（all_idx の末尾側）
	const int MAP_IMG_NO = 70;			// マップチップ画像のスロット
	const int CHR_IMG_NO = 17;			// マップのキャラ画像（chr_f/chr_d）のスロット
	const int CHR_PTN_NO = 1610;		// キャラ画像のパターン番号（64x64 のコマ 8列x4段）
	/// <summary>
	/// 8 columns by 4 rows gives 32 frames, so 128 shorts, each 64x64.
	/// </summary>
	static readonly short[] chr_cel_ptn = chr_cel_make(8, 4);
	const short FIELD_HP_START = 100;	// 新しいゲームのフィールド体力
	static readonly short[] map_chip_ptn = { 0, 0, 64, 64 };	// 1チップ分。描画時にずらして切り出す

	/// <summary>
	/// Every row stores the same `row` reference, not a copy, so writing through one index changes
	/// all rows of the table.
	/// </summary>
	static T[][] map_rows<T>(int n, T[] row)
	{
		T[][] tbl = new T[n][];
		for (int i = 0; i < n; i++) {
			tbl[i] = row;
		}
		return tbl;
	}
	// キャラ画像の行：シートの段ごとに8コマ。宝箱は固定コマ
	static short[][] chr_ptn_idx_make(int n)
	{
		short[][] tbl = new short[n][];
		for (int i = 0; i < n; i++) {
			// By default a character image uses frames starting one sheet row down, because each
			// row holds 8 frames.
			tbl[i] = new short[] { 0, (short)(CHR_PTN_NO + 8) };
		}
		// The hero uses the first sheet row, and 82 is its `chr_ptn_tbl` row.
		tbl[1] = new short[] { 82, CHR_PTN_NO };
		// Rows 3 and 4 carry the 0x8000 marker with a fixed frame in the low bits. In
		// `gchr_cnt_ctrl` the marker skips the `chr_ptn_tbl` lookup.
		tbl[3] = new short[] { unchecked((short)0x8000), CHR_PTN_NO + 16 };
		tbl[4] = new short[] { unchecked((short)0x8001), CHR_PTN_NO + 16 };
		return tbl;
	}
	// 64x64 のコマを左上から横に並べた切り出し表 (x,y,w,h)
	static short[] chr_cel_make(int w, int h)
	{
		// Frame i is at column i % w and row i / w. With w = 8, frame 11 gives x = 192, y = 64,
		// and a 64x64 size.
		short[] tbl = new short[w * h * 4];
		for (int i = 0; i < w * h; i++) {
			tbl[i * 4] = (short)(i % w * 64);
			tbl[i * 4 + 1] = (short)(i / w * 64);
			tbl[i * 4 + 2] = tbl[i * 4 + 3] = 64;
		}
		return tbl;
	}
	// 角をすべらせて進む表：行0(速い時),行2(遅い時)から。どちらもすぐ終わる
	static int[][][] nuru_tbl_make()
	{
		int[][][] tbl = new int[8][][];
		for (int v = 0; v < 8; v++) {
			// Rows 0 and 2 are the same single step `{0,0,v}`, and rows 1 and 3 are the `-1`
			// terminators, so the fast and slow walks both stop at once without sliding.
			tbl[v] = new int[][] { new int[] { 0, 0, v }, new int[] { -1, -1, 0 }, new int[] { 0, 0, v }, new int[] { -1, -1, 0 } };
		}
		return tbl;
	}
	// 敵が出るマップ：20（最初の村19の外の野原）、列11から東はグループ1
	// 地名 0-10 は特殊マップ無し、洞窟 11-15 の出口は村（マップ19, 8,8, 地名1）
	static short[][] map_escape_make(int n)
	{
		short[][] tbl = new short[n][];
		for (int i = 0; i < n; i++) {
			// With n = 16, index 12 gives `{19,8,8,1}` and index 5 gives `{9999,0,0,0}`.
			tbl[i] = i > 10 ? new short[] { 19, 8, 8, 1 } : new short[] { 9999, 0, 0, 0 };
		}
		return tbl;
	}

	static int[][] map_emy_make(int n)
	{
		int[][] tbl = new int[n][];
		for (int i = 0; i < n; i++) {
			// With n = 33, only map 20 has encounters, with group 1 starting at column 11.
			tbl[i] = i == 20 ? new int[] { 1, 11 } : new int[] { 0 };
		}
		return tbl;
	}

	/*
	 * マップデータファイル（リトルエンディアン）。map_ptn_file_tbl[マップ番号(scr_hensu[299])][種類] が名前。
	 * 各ファイルはフロア(scr_hensu[300]&15)0,1,...の順に並べたブロック。各ブロックは short 幅w, short 高さh で始まる。
	 *  種類0 パターン: w*h セル(y→x順)ごとに short 表示パターン(map_data_put), short 当たり(map_data: 下位12bit 属性, 8192 通行止め)
	 *  種類1 追加層  : w*h セルごとに sbyte パターン(-1 無し), short 当たり(map_ex_data / map_ex_data_hit)　名前が空なら無し
	 *  種類2 高さ    : w*h セルごとに sbyte 高さ(下位4bit)
	 *  種類3 停止    : w,h の後 short 件数n, n*(short x0,y0,x1,y1 ドット) スクロール停止エリア(scr_stop)
	 *  種類4 ワープ  : w,h の後 short 件数n, n*12 sbyte（x,y,向き,幅,高さ,高さ段,行先x,行先y,行先マップ,行先幅,行先高さ,予備 セル単位）
	 *  種類5 属性    : short 件数n(24), n*short atrWlk(属性区分の上限値), n*short atrWlkCnt, short atrWlkStiStart
	 * 敵: map_emy_tbl[マップ番号] = {敵出現あり(0/1)}
	 */
	int map_blk_get(sbyte[] data, int blk, int cel_size, int ofs_add)
	{
		// Skips `blk` blocks to return the offset of the header of block `blk`. Each block is a
		// 4-byte w,h header plus `w*h*cel_size` cell bytes. For list files (`ofs_add` nonzero) it
		// also skips a 2-byte count and count × `ofs_add` record bytes. Example: skipping one stop
		// block with three areas gives 4 + 0 + 3*8 + 2 = 30.
		int ofs = 0;
		for (int i = 0; i < blk; i++) {
			int w = map_s16(data, ofs), h = map_s16(data, ofs + 2);
			ofs += 4 + w * h * cel_size;
			if (ofs_add != 0) {
				ofs += map_s16(data, ofs) * ofs_add + 2;
			}
		}
		return ofs;
	}
	int map_s16(sbyte[] data, int ofs)
	{
		// Little-endian read. Each byte is masked with 0xFF so sign extension does not corrupt the
		// high byte, then the result is cast to `short` so it is signed: bytes FE FF give -2.
		// Callers that need unsigned values mask with 0xFFFF.
		return (short)((data[ofs] & 0xFF) | ((data[ofs + 1] & 0xFF) << 8));
	}

	/// <summary>
	/// Returns 1 at the first nonzero `worp_flg` among the first `worp_chr_cnt` entries; returns 0
	/// when the count is 0.
	/// </summary>
	public int all_warp_use_chk(GameLib app)
	{
		// 使えるワープが一つでもあれば1
		for (int i = 0; i < app.worp_chr_cnt; i++) {
			if (app.worp_flg[i] != 0) {
				return 1;
			}
		}
		return 0;
	}
	// 範囲内に敵キャラがいるか　戦闘エリア番号(b_chk_area)
	public int area_chr_chk(GameLib app, int area, int mode)
	{
		// Returns 1 exactly when `area_emy_idx_get` finds a monster index of 0 or more.
		return area_emy_idx_get(app, area) >= 0 ? 1 : 0;
	}
	// 戦闘エリア 4..12 (3x3) にいる敵の番号 (area_emy_idx_set が書く)、いなければ -1
	public int area_emy_idx_get(GameLib app, int area)
	{
		// Area 4 maps to table index 0, so area 6 reads index 2. Areas below 4 or past the table
		// end return -1.
		return (area >= 4 && area < 4 + app.area_emy_idx_tbl.Length) ? app.area_emy_idx_tbl[area - 4] : -1;
	}
	// キャラの表示画面を切り替える（2画面時）
	public void char_view_change(GameLib app, int num)
	{
		gctrl_char_view_change(app, num);
	}
	public void gctrl_char_view_change(GameLib app, int num)
	{
		// Does nothing unless `num` is the character followed by some view. It rebuilds the scroll
		// limits from the stop area around that character, centers the view on it, stores the
		// result in that view and asks for a map redraw.
		int idx = v2_chr_view_chk(app, num);
		if (idx < 0) {
			return;
		}
		map_stop_set(app, app.gchr_x[num], app.gchr_y[num]);
		scroll_base_pos_get(app, app.gchr_x[num], app.gchr_y[num]);
		app.v2_scr_x[idx] = app.scr_x;
		app.v2_scr_y[idx] = app.scr_y;
		app.map_rewrite_flg = 1;
	}
	// 角度 deg（sub_deg_get: 0右、90上）へ速さ spd の速度
	public void chr_spd_set(GameLib app, int num, int deg, int spd)
	{
		// Y is negated because screen y grows downward. Degree 90 at speed 4 gives (0,-4); degree
		// 45 at speed 4 gives (3,-3) after rounding 2.83.
		app.gchr_spd_x[num] = (short)Math.Round(Math.Cos(deg * Math.PI / 180) * spd);
		app.gchr_spd_y[num] = (short)Math.Round(-Math.Sin(deg * Math.PI / 180) * spd);
	}
	private COBWEB_TCB pos_cobweb_tcb_get(GameLib app, int x, int y)
	{
		// Finds the first active web rectangle that contains the point and returns its cell record
		// in row-major order, with a width of `sizX / USER_KEY_BUTTON_MAX` cells. In a web 3 cells
		// wide, a point 2 cells right and 1 cell down of the corner gives `tcb[5]`.
		for (int i = 0; i < cobweb_ctrl_cnt; i++) {
			COBWEB_CTRL c = cobweb_ctrl[i];
			if (x >= c.posX && x < c.posX + c.sizX && y >= c.posY && y < c.posY + c.sizY) {
				int w = c.sizX / USER_KEY_BUTTON_MAX;
				return c.tcb[(y - c.posY) / USER_KEY_BUTTON_MAX * w + (x - c.posX) / USER_KEY_BUTTON_MAX];
			}
		}
		return null;
	}
	public int cobweb_pos_chk(GameLib app, int x, int y)
	{
		COBWEB_TCB t = pos_cobweb_tcb_get(app, x, y);
		// Returns -1 when no web is there or the web has been cleared; otherwise returns its
		// pattern.
		return (t != null && t.act != 0) ? t.ptn : -1;
	}
	public int cobweb_speed_down_chk(GameLib app, int x, int y)
	{
		// Tests the center of a character whose top-left corner is x,y.
		return cobweb_pos_chk(app, x + USER_KEY_BUTTON_MAX / 2, y + USER_KEY_BUTTON_MAX / 2);
	}
	// 踏んだ巣は時間で消える
	public void cobweb_timer_chk(GameLib app, int x, int y)
	{
		COBWEB_TCB t = pos_cobweb_tcb_get(app, x, y);
		// The timer advances only while the web is active. The call that takes it past 60 clears
		// the web, so a new web lasts 61 calls, and the map is redrawn.
		if (t != null && t.act != 0 && ++t.timer > 60) {
			t.act = 0;
			app.map_rewrite_flg = 1;
		}
	}
	// キャラ画像のパターン基準 bas からコマ ptn を描く（bas -1:無し）
	public void draw_chr_sub(GameLib app, int bas, int x, int y, int ptn, int pri, int alpha, int zoom)
	{
		// A negative base means the character has no image, so nothing is drawn.
		if (bas < 0) {
			return;
		}
		draw_ptn_sub2(app, bas + ptn, x, y, zoom, zoom, 0, alpha, 100, 0, 0, 0, 0, 0, pri);
	}
	// キャラ作成（マップ配置データから）
	public void gchr_Chara(GameLib app, int num, int x, int y, int img, int muki, int typ, int mov, int sx, int sy, int talk, int eve, int spd, int height, int spc, int flg, int think, int weight)
	{
		// Resets first so leftover height, alpha and animation counters do not carry over.
		// `gchr_flg2` is assigned after the reset because the reset clears it.
		gchr_Reset(app, num);
		// 世界(変数299 が0以下)ではキャラ1が船（gameSystem.playerMain.cs・B_OFF が gchr_x[1] に置く）。降りて置いた後(フラグ61)はその場所と向き
		if (app.scr_hensu[299] <= 0 && num == 1 && app.scr_flg[61] != 0) {
			x = world_ride_pos_get(app, 0, 0) / USER_KEY_BUTTON_MAX;
			y = world_ride_pos_get(app, 0, 1) / USER_KEY_BUTTON_MAX;
			muki = world_ride_pos_get(app, 0, 2);
		}
		app.gchr_flg[num] = 1;
		// Current, target, previous and spawn positions all match, so the character starts with no
		// pending step.
		app.gchr_x[num] = app.gchr_object_x[num] = app.gchr_old_x[num] = app.gchr_make_x[num] = (short)(x * USER_KEY_BUTTON_MAX);
		app.gchr_y[num] = app.gchr_object_y[num] = app.gchr_old_y[num] = app.gchr_make_y[num] = (short)(y * USER_KEY_BUTTON_MAX);
		app.gchr_image_num[num] = (short)img;
		app.gchr_muki[num] = app.gchr_make_muki[num] = (sbyte)muki;
		app.gchr_char_type[num] = (sbyte)typ;
		app.gchr_move_type[num] = (sbyte)mov;
		// A size of 0 or less becomes one cell.
		app.gchr_atr_size_x[num] = (sx > 0 ? sx : 1) * USER_KEY_BUTTON_MAX;
		app.gchr_atr_size_y[num] = (sy > 0 ? sy : 1) * USER_KEY_BUTTON_MAX;
		app.gchr_eve[num] = (sbyte)eve;
		// A speed of 0 or less becomes one cell per `cel_move_cnt` frames.
		app.gchr_spd[num] = app.gchr_bas_spd[num] = (short)(spd > 0 ? spd : USER_KEY_BUTTON_MAX / cel_move_cnt);
		// Height is stored with 4096 units per step.
		app.gchr_z[num] = height * 4096;
		app.gchr_spc[num] = (sbyte)spc;
		app.gchr_flg2[num] = flg;
		app.gchr_think_dat[num] = (sbyte)think;
		app.gchr_weight[num] = (sbyte)weight;
		app.gchr_talk_flg[num] = (sbyte)muki;
		if (mov == 5) {
			mov_flor_init(app, num);	// 床: 動き表(flo_thk_tbl)に行が無ければ固定床
		}
	}
	public void gchr_Reset(GameLib app, int num)
	{
		// Clears flags, HP and animation state only. Position, image and type stay until
		// `gchr_Chara` overwrites them, and alpha 100 means fully visible.
		app.gchr_flg[num] = 0;
		app.gchr_flg2[num] = 0;
		app.gchr_hp[num] = 0;
		app.gchr_alpha[num] = 100;
		app.gchr_z[num] = app.gchr_old_z[num] = app.gchr_add_z[num] = 0;
		app.gchr_add_pru_cnt[num] = 0;
		app.gchr_rot_add[num] = 0;
		app.gchr_ang_idx[num] = 0;
		app.gchr_old_move[num] = 0;
		app.gchr_stp_cnt[num] = 0;
		app.gchr_ptn_cnt[num] = 0;
	}
	public bool gchr_chk_life(GameLib app, int num)
	{
		// Alive means some flag is set and neither 0x30 bit is set; `move_play_chk` tests the same
		// bits.
		return app.gchr_flg[num] != 0 && (app.gchr_flg[num] & 0x30) == 0;
	}
	// 歩きパターンのカウンタ（6カウントで1コマ、4コマか -1 で最初へ）
	public void gchr_cnt_ctrl(GameLib app, int num)
	{
		// The counter advances one per call and selects frame `cnt/6`. It wraps to 0 at 24, or
		// earlier when the row's next entry is -1. Because `&&` binds tighter than `||`, the table
		// lookup runs only for rows without 0x8000. The rows built here have no -1, so the cycle
		// is always 24.
		int cnt = app.gchr_ptn_cnt[num] + 1;
		int row = app.image_ptn[app.gchr_image_num[num]];
		int muki = app.gchr_muki[num] & 3;
		if (cnt / 6 >= 4 || (row & 0x8000) == 0 && chr_ptn_tbl[row & 0x7fff][muki * 4 + cnt / 6] == -1) {
			cnt = 0;
		}
		app.gchr_ptn_cnt[num] = (sbyte)cnt;
	}
	public void gchr_disp(GameLib app, int num)
	{
		gctrl_gchr_disp(app, num);
	}
	public void gchr_draw_chr(GameLib app, int chr, int x, int y, int ptn, int zx, int zy, int idx, int z)
	{
		// Uses column 1 of `chr_ptn_idx_tbl` as the base and raises the sprite by `z` dots. `zx`
		// is the zoom and `idx` is the priority.
		draw_chr_sub(app, chr_ptn_idx_tbl[chr][1], x, y - z, ptn, idx, 100, zx);
	}
	// 全キャラ消去
	public void gchr_init(GameLib app)
	{
		// The player slot survives so its position can seed the next map.
		for (int i = 0; i < app.gchr_flg.Length; i++) {
			if (i != app.plyIdx) {
				gchr_Reset(app, i);
			}
		}
		app.map_worp_make_flg = 0;
		cobweb_ctrl_cnt = 0;
		app.flo_idx_max = 0;	// 床はマップごとに数え直す（mov_flor_init）
		// Runs after `flo_idx_max` is reset, so fixed floors are counted from zero.
		kotei_flo_init(app);
	}
	public void gchr_ptn_ctrl_draw(GameLib app, int idx, int x, int y, int pri, int alpha, int zoom)
	{
		draw_chr_sub(app, idx, x, y, 0, pri, alpha, zoom);
	}
	// 主人公を操作用のパターン（一枚絵）で描くときのパターン番号　-1:普通の歩き絵
	// このマップデータのキャラ画像は歩き絵だけなので、常に -1
	public int gchr_ptn_ctrl_idx_get(GameLib app, int num)
	{
		return -1;
	}
	// 持ち上げられたキャラ（頭上の高さ分だけ上へ）
	public void gchr_up_disp(GameLib app, int bas, int x, int y, int ptn, int pri, int alpha, int zoom)
	{
		// Draws the sprite higher by `gchr_up_disp_y[0]`.
		draw_chr_sub(app, bas, x, y - app.gchr_up_disp_y[0], ptn, pri, alpha, zoom);
	}
	// 主人公の初期化　ワープ先（worpPos）に置く。位置の無いワープと新しいゲーム（出発点 251,252 が未設定）は地名の出発点(set_map_pos)
	public void gctrl_gchr_init(GameLib app)
	{
		// Chooses where the player starts. A warp with a position uses that position. A load with
		// no warp uses the saved position. A warp without a position (`worpPosX < 0`), or a new
		// game whose 251/252 are both 0, uses the place's start. Any other case keeps the current
		// position.
		int p = app.plyIdx;
		short x = app.gchr_x[p], y = app.gchr_y[p], muki = app.gchr_muki[p];
		if (app.worpFlg != 0 && app.worpPosX >= 0) {
			x = (short)app.worpPosX;
			y = (short)app.worpPosY;
			muki = (short)app.worpMuki;
		} else if (app.worpFlg == 0 && app.continue_flg != 0) {
			// ロード直後：メニューを開いた時（セーブ時）の位置
			x = app.scr_hensu[294];
			y = app.scr_hensu[295];
			muki = app.scr_hensu[1110];
		} else if (app.worpFlg != 0 || app.continue_flg == 0 && app.scr_hensu[251] == 0 && app.scr_hensu[252] == 0) {
			set_map_pos(app, app.scr_hensu[260]);
			x = app.scr_hensu[251];
			y = app.scr_hensu[252];
			int h = home_map_idx_get(app, app.scr_hensu[260]);
			if (app.worpFlg != 0 && h >= 0) muki = (short)home_map_pos_tbl[h][3];	// 位置の無いワープは地名の向きで着く
		}
		// Cleared after use so the next initialization is not taken as a warp.
		app.worpFlg = 0;
		// フィールドの体力は 3718+キャラ（最大 3720+キャラ）に預けてある。新しいゲームでは最初の値
		int c = app.scr_hensu[269 + p];
		if (c >= 0 && c < 2) {
			if (app.scr_hensu[3720 + c] == 0) {
				app.scr_hensu[3720 + c] = app.scr_hensu[3718 + c] = FIELD_HP_START;
			}
			app.gchr_hp[p] = app.scr_hensu[3718 + c];
		}
		// OR keeps the other flag bits.
		app.gchr_flg[p] |= 1;
		app.gchr_image_num[p] = 1;	// 主人公の絵は image_ptn[1]（get_ply_ptn）
		// 穴に落ちる縮小表示は無し（対象キャラ -1、拡大率 100）
		app.draw_chr_zoom_idx = app.draw_chr_zoom_idx_sub = app.chr_eve_num = app.chr_eve_num_sub = -1;
		app.draw_chr_zoom = app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100;
		app.ply_act_flg = app.ply_act_num = -1;	// 動作（持ち上げ等）無し
		app.worp_name_bk = -1;	// ワープ床の地名は使い終えた（-1:無し。0 だと次のワープで地名0に戻る）
		app.worp_chr_idx = app.gchr_flg.Length - 1;	// ワープ床の当たりを受け持つキャラ枠（キャラ表の外の最後。0 のままだと主人公が書き換えられる: worp_hit_chk）
		app.gchr_char_type[app.worp_chr_idx] = 9;	// 踏むワープの種類（talk_chk が足元で拾う種類 2,9,11..）
		app.gchr_atr_size_x[p] = USER_KEY_BUTTON_MAX;
		app.gchr_atr_size_y[p] = USER_KEY_BUTTON_MAX;
		if (app.gchr_spd[p] == 0) {
			app.gchr_spd[p] = (short)(USER_KEY_BUTTON_MAX / (cel_move_cnt > 0 ? cel_move_cnt : 8));	// 最初の読込では未設定
		}
		// 置く（固定小数点の位置、スクロール、主人公の効果の解除）。タップの行き先は捨てる（ワープと同じ）
		gctrl_chara_worp(app, p, x, y, muki);
		app.gchr_old_x[p] = x;
		app.gchr_old_y[p] = y;
		ply_next_pos_init(app);
		fairy_init(app);	// お供も主人公の所から（chara_worp と同じ）
	}
	// マップ読込：高さ
	public void gctrl_map_height_get(GameLib app, int map, int pla)
	{
		sbyte[] buf = app.any_buff;
		// A missing height file returns here and leaves the previous heights unchanged.
		if (map_data_read(app, 2, map, buf) <= 1) {
			return;
		}
		// One byte per cell; each cell reads its own `w`,`h` from the block.
		int ofs = map_blk_get(buf, pla, 1, 0);
		int w = map_s16(buf, ofs), h = map_s16(buf, ofs + 2);
		ofs += 4;
		for (int y = 0; y < h; y++) {
			for (int x = 0; x < w; x++) {
				app.map_dat_height[x][y] = buf[ofs++];
			}
		}
		chr_height_set(app, app.plyIdx);	// 主人公は高さを読む前に置いたので、新しいマップの高さで
	}
	// マップチップ画像
	public void gctrl_map_png_set(GameLib app, int map, int pla)
	{
		// The chip sheet is loaded into slot `MAP_IMG_NO` at pattern `MAP_PTN_NO`, and
		// `gctrl_v2_ctrl_draw` cuts it into chips.
		map_png_no = map_atr_file_table[map][1];
		image_ptn_set_name_png(app, "map", MAP_IMG_NO, map_chip_ptn, MAP_PTN_NO, map_png_no, KEY_ALL_WORK_IDX);
	}
	// マップ読込：パターンと当たり、属性区分
	public void gctrl_map_ptn_tbl_get(GameLib app, int map, int pla)
	{
		sbyte[] buf = app.any_buff;
		// A missing attribute file keeps the previous `atrWlk` values. Layout: count at 0, limits
		// at 2+2i, counts at 2+2n+2i, start at 2+4n; with n = 24 the start value is at byte 98.
		if (map_data_read(app, 5, map, buf) > 1) {
			int n = map_s16(buf, 0);
			for (int i = 0; i < n; i++) {
				app.atrWlk[i] = (short)map_s16(buf, 2 + i * 2);
				app.atrWlkCnt[i] = (short)map_s16(buf, 2 + n * 2 + i * 2);
			}
			app.atrWlkStiStart = (short)map_s16(buf, 2 + n * 4);
		}
		// A missing pattern file returns before `map_size_x`/`y` are set, so the previous map's
		// size stays.
		if (map_data_read(app, 0, map, buf) <= 1) {
			return;
		}
		int ofs = map_blk_get(buf, pla, 4, 0);
		int w = map_s16(buf, ofs), h = map_s16(buf, ofs + 2);
		ofs += 4;
		app.map_size_x = (short)w;
		app.map_size_y = (short)h;
		for (int y = 0; y < h; y++) {
			for (int x = 0; x < w; x++) {
				// The mask turns the signed read back into 0–65535.
				app.map_data_put[x][y] = map_s16(buf, ofs) & 0xFFFF;
				app.map_data[x][y] = map_s16(buf, ofs + 2) & 0xFFFF;
				app.map_atr_cnt[x][y] = 0;
				ofs += 4;
			}
		}
	}
	// マップ読込：スクロール停止エリア
	public void gctrl_map_stop_get(GameLib app, int map, int pla)
	{
		sbyte[] buf = app.any_buff;
		// Cleared before reading, so with no file `map_stop_set` falls back to the whole map.
		app.scr_stop_cnt = 0;
		if (map_data_read(app, 3, map, buf) <= 1) {
			return;
		}
		// These blocks have no cell data. The count is 4 bytes after the block start and the
		// records begin 6 bytes in. Areas beyond `scr_stop.Length` are skipped.
		int ofs = map_blk_get(buf, pla, 0, 8);
		int n = map_s16(buf, ofs + 4);
		ofs += 6;
		for (int i = 0; i < n && i < app.scr_stop.Length; i++) {
			app.scr_stop[i] = new short[4];
			for (int j = 0; j < 4; j++) {
				app.scr_stop[i][j] = (short)map_s16(buf, ofs + j * 2);
			}
			ofs += 8;
			app.scr_stop_cnt++;
		}
	}
	// マップ読込：ワープ
	public void gctrl_map_worp_get(GameLib app, int map, int pla)
	{
		sbyte[] buf = app.any_buff;
		// Counts are cleared first, so a map without a warp file has no warps.
		app.map_worp_cnt = 0;
		app.map_worp_make_flg = 0;
		if (map_data_read(app, 4, map, buf) <= 1) {
			return;
		}
		int ofs = map_blk_get(buf, pla, 0, 12);
		int n = map_s16(buf, ofs + 4);
		ofs += 6;
		for (int i = 0; i < n && i < app.map_worp.Length; i++) {
			app.map_worp[i] = new sbyte[12];
			// Copies each 12-byte record raw. The parameter slot at `makWorpCnt + i` is allocated
			// only when empty, so existing arrays are reused.
			Array.Copy(buf, ofs, app.map_worp[i], 0, 12);
			if (app.worp_para[app.makWorpCnt + i] == null) {
				app.worp_para[app.makWorpCnt + i] = new int[4];
			}
			ofs += 12;
			app.map_worp_cnt++;
		}
	}
	// キャラがどちらの画面に映るか（1画面なら0）
	public int gctrl_v2_chr_view_idx_area_get(GameLib app, int num)
	{
		// The view loops run from 0 to `scr_hensu[290]` inclusive, so 0 means one view. The first
		// view whose rectangle contains the character wins, with the minimum edge inclusive and
		// the maximum exclusive.
		for (int i = 0; i <= app.scr_hensu[290]; i++) {
			if (app.gchr_x[num] >= app.v2_scr_min_x[i] && app.gchr_x[num] < app.v2_scr_max_x[i] &&
				app.gchr_y[num] >= app.v2_scr_min_y[i] && app.gchr_y[num] < app.v2_scr_max_y[i]) {
				return i;
			}
		}
		return -1;
	}
	// フィールド描画：画面ごとにマップ2層、その上にキャラ
	public void gctrl_v2_ctrl_draw(GameLib app)
	{
		// Each view is clipped to its own screen rectangle. Layer 0 is always drawn; layer 1 skips
		// -1 and 255. The cell loops include the last partly visible cell.
		for (int v = 0; v <= app.scr_hensu[290]; v++) {
			int sx = app.v2_scr_x[v], sy = app.v2_scr_y[v];
			setClipPush();
			setClip(app.v2_scr_ofs_x[v], app.v2_scr_ofs_y[v], app.v2_scr_put_dot_size_x[v], app.v2_scr_put_dot_size_y[v]);
			for (int layer = 0; layer < 2; layer++) {
				for (int cy = sy / USER_KEY_BUTTON_MAX; cy <= (sy + app.v2_scr_put_dot_size_y[v]) / USER_KEY_BUTTON_MAX; cy++) {
					for (int cx = sx / USER_KEY_BUTTON_MAX; cx <= (sx + app.v2_scr_put_dot_size_x[v]) / USER_KEY_BUTTON_MAX; cx++) {
						int p = map_ptn_no_get(app, cx * USER_KEY_BUTTON_MAX, cy * USER_KEY_BUTTON_MAX, layer);
						if (layer != 0 && (p == -1 || p == 255)) {
							continue;
						}
						// Chip `p` is taken from column `p % 16` and row `p / 16` of the sheet, so
						// chip 35 is column 3, row 2.
						draw_ptn_sub2(app, MAP_PTN_NO, cx * USER_KEY_BUTTON_MAX - sx + app.v2_scr_ofs_x[v], cy * USER_KEY_BUTTON_MAX - sy + app.v2_scr_ofs_y[v],
							100, 100, 0, 100, 100, (p % 16) * USER_KEY_BUTTON_MAX, (p / 16) * USER_KEY_BUTTON_MAX, 0, 0, 0, 0);
					}
				}
			}
			setClipPop();
		}
		// Characters are drawn once, after every view's clip has been popped.
		char_disp(app);
	}
	// 画面(idx)のスクロール設定　view:表示キャラ番号
	public void gctrl_v2_scr_data_set(GameLib app, int idx, int view, int ofx, int ofy, int cel_x, int cel_y, int dot_x, int dot_y)
	{
		// Replaces the dot sizes that `v2_scr_data_set` derives from cells × `MAP_OFS`.
		v2_scr_data_set(app, idx, view, ofx, ofy, cel_x, cel_y);
		app.v2_scr_put_dot_size_x[idx] = dot_x;
		app.v2_scr_put_dot_size_y[idx] = dot_y;
	}
	// 画面(idx)を現在のスクロールとして使う
	public void gctrl_v2_scr_push(GameLib app, int idx)
	{
		// Copies the view into the single-scroll fields that `scroll_base_pos_get` and the drawing
		// code read.
		app.scr_x = app.v2_scr_x[idx];
		app.scr_y = app.v2_scr_y[idx];
		app.scr_put_size_x = (short)app.v2_scr_put_size_x[idx];
		app.scr_put_size_y = (short)app.v2_scr_put_size_y[idx];
		app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
		app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
	}
	public void gctrl_v2_scr_stop_set(GameLib app, int idx, int min_x, int min_y, int max_x, int max_y)
	{
		v2_scr_stop_set(app, idx, min_x, min_y, max_x, max_y);
	}
	public void v2_scr_cnt_set(GameLib app, int cnt)
	{
		app.scr_hensu[290] = (short)cnt;
	}
	public void v2_scr_data_set(GameLib app, int idx, int view, int ofx, int ofy, int cel_x, int cel_y)
	{
		// The followed character goes into `scr_hensu[291+idx]`, where `v2_chr_view_chk` and
		// `view_scrl_ctrl` look for it.
		app.scr_hensu[291 + idx] = (short)view;
		app.v2_scr_ofs_x[idx] = ofx;
		app.v2_scr_ofs_y[idx] = ofy;
		app.v2_scr_put_size_x[idx] = cel_x;
		app.v2_scr_put_size_y[idx] = cel_y;
		app.v2_scr_put_dot_size_x[idx] = cel_x * MAP_OFS;
		app.v2_scr_put_dot_size_y[idx] = cel_y * MAP_OFS;
	}
	public void v2_scr_stop_set(GameLib app, int idx, int min_x, int min_y, int max_x, int max_y)
	{
		app.v2_scr_min_x[idx] = min_x;
		app.v2_scr_min_y[idx] = min_y;
		app.v2_scr_max_x[idx] = max_x;
		app.v2_scr_max_y[idx] = max_y;
	}
	// キャラが映っている画面　-1:どこにも無い
	public int v2_chr_view_chk(GameLib app, int num)
	{
		for (int i = 0; i <= app.scr_hensu[290]; i++) {
			if (app.scr_hensu[291 + i] == num) {
				return i;
			}
		}
		return -1;
	}
	// 停止エリアからスクロール範囲を決める
	public void map_stop_set(GameLib app, int x, int y)
	{
		// The default range is the whole map in dots. With stop areas, the area chosen by
		// `map_stop_area_chk` replaces it.
		app.scr_min_x = app.scr_min_y = 0;
		app.scr_max_x = app.map_size_x * USER_KEY_BUTTON_MAX;
		app.scr_max_y = app.map_size_y * USER_KEY_BUTTON_MAX;
		if (app.scr_stop_cnt > 0) {
			int i = map_stop_area_chk(app, x, y);
			app.scr_min_x = app.scr_stop[i][0];
			app.scr_min_y = app.scr_stop[i][1];
			app.scr_max_x = app.scr_stop[i][2];
			app.scr_max_y = app.scr_stop[i][3];
		}
	}
	// (x,y)を画面中央にしたスクロール位置（範囲内に収める）
	public void scroll_base_pos_get(GameLib app, int x, int y)
	{
		// Centers the cell under x,y: sx = x + half a cell − half the view width. The upper clamp
		// runs before the lower one, so in an area narrower than the view the lower bound wins and
		// the view aligns to the area's left or top edge.
		int w = app.scr_put_dot_size_x > 0 ? app.scr_put_dot_size_x : screen_width;
		int h = app.scr_put_dot_size_y > 0 ? app.scr_put_dot_size_y : screen_height;
		int sx = x + USER_KEY_BUTTON_MAX / 2 - w / 2;
		int sy = y + USER_KEY_BUTTON_MAX / 2 - h / 2;
		if (sx > app.scr_max_x - w) sx = app.scr_max_x - w;
		if (sy > app.scr_max_y - h) sy = app.scr_max_y - h;
		if (sx < app.scr_min_x) sx = app.scr_min_x;
		if (sy < app.scr_min_y) sy = app.scr_min_y;
		app.scr_x = sx;
		app.scr_y = sy;
		// The same scroll in cells, for the mini map.
		app.mini_scr_x = sx / USER_KEY_BUTTON_MAX;
		app.mini_scr_y = sy / USER_KEY_BUTTON_MAX;
	}
	// 毎フレーム：各画面を映しているキャラに合わせてスクロール
	public void view_scrl_ctrl(GameLib app)
	{
		// An out-of-range followed character falls back to the player. Each view is pushed first
		// so centering uses that view's size, and the result is stored back. Pushing view 0 at the
		// end leaves the global scroll equal to the first view.
		for (int i = 0; i <= app.scr_hensu[290]; i++) {
			int n = app.scr_hensu[291 + i];
			if (n < 0 || n >= app.gchr_x.Length) {
				n = app.plyIdx;
			}
			gctrl_v2_scr_push(app, i);
			scroll_base_pos_get(app, app.gchr_x[n], app.gchr_y[n]);
			app.v2_scr_x[i] = app.scr_x;
			app.v2_scr_y[i] = app.scr_y;
		}
		gctrl_v2_scr_push(app, 0);
	}
	// 1歩進めた位置を主人公たちの固定小数点位置(ply_fmov)へ写す。行き先(object)はそのまま（歩きの途中で呼ばれる: gchr_move_add）
	public void gctrl_play_pos_set(GameLib app, int num)
	{
		// Only slots 0 and 1 have 16.16 fixed-point positions; x = 128 becomes 8388608.
		if (num < 2) {
			app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
			app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
		}
	}
	public void gctrl_play_muki_set(GameLib app, int num)
	{
		app.gchr_move_muki[num] = app.gchr_muki[num];
		if (num < 2) {
			app.ply_fmov_muki[num] = app.gchr_muki[num];
		}
	}
	// 影の描画を使うか　0:使う
	public int hard_shadow_chk(int mode)
	{
		// Returns 0 when the platform reports shadow support, otherwise 1.
		return SystemInfo.supportsShadows ? 0 : 1;
	}
	// リフトに乗ったキャラ
	public void lift_chr_flg_set(GameLib app, int num)
	{
		// Bit 4 of `gchr_flg2` marks riding a lift.
		app.gchr_flg2[num] |= 4;
	}
	public void map_chr_img_free(GameLib app)
	{
		image_delete(app, KEY_ALL_WORK_IDX);
	}
	public void map_chr_img_set(GameLib app, int map)
	{
		map_chr_img_set2(app, map);
	}
	// マップのキャラ画像
	public void map_chr_img_set2(GameLib app, int map)
	{
		// Map numbers 0 or below load the `chr_f` sheet and others load `chr_d`, cut into the 32
		// frames of `chr_cel_ptn` starting at `CHR_PTN_NO`.
		image_ptn_set_name_png(app, map <= 0 ? "chr_f" : "chr_d", CHR_IMG_NO, chr_cel_ptn, CHR_PTN_NO, 1, KEY_ALL_WORK_IDX);
	}
	public void map_emy_tbl_get(GameLib app, int map, int pla)
	{
		// Map numbers outside the table get no encounters.
		app.map_emy_flg = (short)(map >= 0 && map < map_emy_tbl.Length ? map_emy_tbl[map][0] : 0);
		// セルごとの敵グループ（monster_group_get が読む）: 列 map_emy_tbl[map][1] から東はグループ1
		int col = app.map_emy_flg != 0 && map_emy_tbl[map].Length > 1 ? map_emy_tbl[map][1] : 999;
		for (int x = 0; x < app.map_emy_data.Length; x++) {
			for (int y = 0; y < app.map_emy_data[x].Length; y++) {
				app.map_emy_data[x][y] = (sbyte)(x >= col ? 1 : 0);
			}
		}
	}
	// マップ読込：追加層
	public void map_ex_ptn_tbl_get(GameLib app, int map, int pla)
	{
		sbyte[] buf = app.any_buff;
		bool has = map_data_read(app, 1, map, buf) > 1;
		// The block header is skipped and the cells are walked with `map_size_x`/`y` from the
		// pattern file. Each cell is 3 bytes: a signed pattern byte, then a 2-byte hit value
		// starting at the next byte. With no file every cell becomes pattern -1 and hit 0.
		int ofs = has ? map_blk_get(buf, pla, 3, 0) + 4 : 0;
		for (int y = 0; y < app.map_size_y; y++) {
			for (int x = 0; x < app.map_size_x; x++) {
				app.map_ex_data[x][y] = has ? buf[ofs] : (sbyte)-1;
				app.map_ex_data_hit[x][y] = (short)(has ? map_s16(buf, ofs + 1) : 0);
				ofs += 3;
			}
		}
	}
	// 地名表示開始
	public void map_name_chk(GameLib app, int idx)
	{
		app.map_name_idx = idx;
		// A pending cancel suppresses one banner (phase 0) and is then consumed.
		app.map_name_pha = (sbyte)(app.map_name_cancel != 0 ? 0 : 1);
		app.map_name_cnt = 0;
		app.map_name_alpha = 0;
		app.map_name_cancel = 0;
	}
	// 地名フェード　1:出る 2:待つ 3:消える
	public void map_name_ctrl(GameLib app)
	{
		// Fade in at +10 per frame reaches 100 on the 10th frame, the hold lasts 60 frames, and
		// the fade out takes 10 more, about 80 frames in all.
		switch (app.map_name_pha) {
		case 1:
			app.map_name_alpha += 10;
			if (app.map_name_alpha >= 100) { app.map_name_alpha = 100; app.map_name_pha = 2; }
			break;
		case 2:
			if (++app.map_name_cnt >= 60) { app.map_name_pha = 3; }
			break;
		case 3:
			app.map_name_alpha -= 10;
			if (app.map_name_alpha <= 0) { app.map_name_alpha = 0; app.map_name_pha = 0; }
			break;
		}
		// Set before the early return so the position stays current while the banner is hidden.
		map_name_pos_y = app.map_name_y;
		if (app.map_name_pha == 0 || app.map_name_idx < 0 || app.map_name_idx >= map_str.Length) {
			return;
		}
		// 画面上の中央に帯と地名（フロアのある地名は階も）
		string text = japan ? map_str[app.map_name_idx] : eng_map_str[app.map_name_idx];
		if (app.map_name_floor_flg >= 0) {
			// The floor is the low 4 bits of `scr_hensu[300]`.
			text += " " + map_name_floor_chg(app, app.map_name_idx, app.scr_hensu[300] & 15, 0);
		}
		int w = get_str_width(text) + KEY_DIR_18;
		int x = (screen_width - w) / 2;
		app.map_name_y = 24;
		map_name_pos_y = app.map_name_y + KEY_DIR_26;
		// Alpha 100 gives 127 in the top byte, so the band reaches at most half opacity.
		fillRectRGB(x, app.map_name_y, w, KEY_DIR_26, (app.map_name_alpha * 255 / 200) << 24, -1, 1);
		__setColor(app, 16777215u);
		drawString_sub(app, text, x + w / 2, app.map_name_y + 4, 1);
	}
	// 地名にフロア数を付ける
	public string map_name_floor_chg(GameLib app, int idx, int floor, int w)
	{
		// Floors count from 0, so floor 2 is shown as "3F".
		return string.Format("{0}F", floor + 1);
	}
	public bool move_char_chk(GameLib app, int num)
	{
		return move_chr_chk(app, num) >= 0;
	}
	// 移動ルートを持つキャラの移動番号　-1:無し
	public int move_chr_chk(GameLib app, int num)
	{
		// A slot is active when its route count is positive and it belongs to `num`; the first
		// match wins.
		for (int i = 0; i < app.MoveChr.Length; i++) {
			if (app.move_pos_cnt[i] > 0 && app.MoveChr[i] == num) {
				return i;
			}
		}
		return -1;
	}
	public void move_chr_kill(GameLib app, int num)
	{
		// Clears the slot and lowers `move_chr_cnt`; does nothing if `num` has no route.
		int i = move_chr_chk(app, num);
		if (i >= 0) {
			app.move_pos_cnt[i] = 0;
			app.move_pos_idx[i] = 0;
			app.MoveChr[i] = -1;
			app.move_chr_cnt--;
		}
	}
	// 空いている移動番号（既にあればそれ）
	public int move_chr_make_idx_get(GameLib app, int num)
	{
		// A character that already has a slot keeps it. The slot counts as taken in `move_chr_chk`
		// only after the caller gives `move_pos_cnt` a positive value.
		int i = move_chr_chk(app, num);
		if (i >= 0) {
			return i;
		}
		for (i = 0; i < app.MoveChr.Length; i++) {
			if (app.move_pos_cnt[i] == 0) {
				app.MoveChr[i] = num;
				app.move_chr_cnt++;	// 動いているキャラの数（move_chr_kill で減る）
				return i;
			}
		}
		return -1;
	}
	// 主人公が動けない状態か
	public bool move_play_chk(GameLib app, int num)
	{
		// Blocked when either 0x30 flag bit is set, or when route-acting is on and this character
		// has a route.
		return (app.gchr_flg[num] & 0x30) != 0 || app.move_act_flg != 0 && move_chr_chk(app, num) >= 0;
	}
	// 向き(0右 1上 2左 3下、4以上は斜め)に spd 進めた座標（mode 0:x 1:y）
	public short muki_pos_get2(GameLib app, int mode, int pos, int muki, int spd)
	{
		// Direction 5 (up-left) at speed 4 moves x by −4 and y by −4. `muki & 7` keeps any value
		// within the 8 rows.
		int[,] tbl = { { 1, 0 }, { 0, -1 }, { -1, 0 }, { 0, 1 }, { 1, -1 }, { -1, -1 }, { -1, 1 }, { 1, 1 } };
		return (short)(pos + tbl[muki & 7, mode] * spd);
	}
	// 地名番号から主人公位置
	public void set_map_pos(GameLib app, int idx)
	{
		// Nothing changes when the place is not in `home_map_pos_tbl`.
		int i = home_map_idx_get(app, idx);
		if (i >= 0) {
			app.scr_hensu[251] = (short)(home_map_pos_tbl[i][1] * USER_KEY_BUTTON_MAX);
			app.scr_hensu[252] = (short)(home_map_pos_tbl[i][2] * USER_KEY_BUTTON_MAX);
		}
	}
	// (x1,y1)から(x2,y2)への角度（0右、90上）
	public short sub_deg_get(GameLib app, int x1, int y1, int x2, int y2)
	{
		// Uses `y1 - y2` because screen y grows downward. Straight up gives 90 and left gives 180;
		// straight down gives −90, which the +360 % 360 turns into 270.
		int d = (int)(Math.Atan2(y1 - y2, x2 - x1) * 180 / Math.PI);
		return (short)((d + 360) % 360);
	}
	public int sub_dis_get(GameLib app, int x1, int y1, int x2, int y2)
	{
		// Computed in `double` so squaring large differences cannot overflow `int`.
		return (int)Math.Sqrt((double)(x2 - x1) * (x2 - x1) + (double)(y2 - y1) * (y2 - y1));
	}
	// マス数（縦横の大きい方）
	public int sub_dis_get2(GameLib app, int x1, int y1, int x2, int y2)
	{
		// The larger of the x and y gaps in dots, divided by the cell size and truncated.
		return Math.Max(Math.Abs(x2 - x1), Math.Abs(y2 - y1)) / USER_KEY_BUTTON_MAX;
	}
	public int sub_dis_get_light(GameLib app, int x1, int y1, int x2, int y2)
	{
		// The sum of the x and y gaps, in dots.
		return Math.Abs(x2 - x1) + Math.Abs(y2 - y1);
	}
	public void tama_spd_set(GameLib app, int idx, int deg, int spd)
	{
		// Velocity in 16.16 fixed point, matching `tama_x`/`tama_y`.
		app.tama_spd_x[idx] = (int)(Math.Cos(deg * Math.PI / 180) * spd * 65536);
		app.tama_spd_y[idx] = (int)(-Math.Sin(deg * Math.PI / 180) * spd * 65536);
	}
	public int time_tama_make(GameLib app, int x, int y, int typ, int deg, int spd, int lv, int chr)
	{
		// Takes the first slot with `tama_cnt` 0 and returns its index, or -1 when all slots are
		// busy.
		for (int i = 0; i < app.tama_cnt.Length; i++) {
			if (app.tama_cnt[i] == 0) {
				app.tama_cnt[i] = 1;
				app.tama_lv[i] = (sbyte)lv;
				app.tama_x[i] = x * 65536;
				app.tama_y[i] = y * 65536;
				tama_spd_set(app, i, deg, spd);
				return i;
			}
		}
		return -1;
	}
	public void world_map_show_init(GameLib app)
	{
		world_map_show_cnt = 0;
	}
	// 全体地図：いまのマップ全体を縮めて画面の中央に、主人公の位置を点滅表示
	public void world_map_show(GameLib app)
	{
		world_map_show_cnt++;
		// Cell size is the largest whole size at which the map fits the width minus one margin and
		// the height minus two margins. Tiles are zoomed to `cel*100/USER_KEY_BUTTON_MAX` percent.
		// Sizes are clamped to at least 1 to avoid dividing by zero.
		int w = Math.Max(1, (int)app.map_size_x), h = Math.Max(1, (int)app.map_size_y);
		int cel = Math.Min((screen_width - KEY_DIR_26) / w, (screen_height - KEY_DIR_26 * 2) / h);
		int ox = (screen_width - cel * w) / 2, oy = (screen_height - cel * h) / 2;
		fillRectRGB(0, 0, screen_width, screen_height, unchecked((int)0xC0000000), -1, 1);
		for (int y = 0; y < h; y++) {
			for (int x = 0; x < w; x++) {
				int p = map_ptn_no_get(app, x * USER_KEY_BUTTON_MAX, y * USER_KEY_BUTTON_MAX, 0);
				draw_ptn_sub2(app, MAP_PTN_NO, ox + x * cel, oy + y * cel, cel * 100 / USER_KEY_BUTTON_MAX, cel * 100 / USER_KEY_BUTTON_MAX, 0, 100, 100,
					(p % 16) * USER_KEY_BUTTON_MAX, (p / 16) * USER_KEY_BUTTON_MAX, 0, 0, 0, 0);
			}
		}
		// 主人公（16フレームごとに点滅）
		if ((world_map_show_cnt & 16) == 0) {
			fillRectRGB(ox + app.gchr_x[app.plyIdx] / USER_KEY_BUTTON_MAX * cel, oy + app.gchr_y[app.plyIdx] / USER_KEY_BUTTON_MAX * cel, cel, cel, unchecked((int)0xFFFF0000), -1, 1);
		}
		// 町の一覧（虹色のはね: mnuFlg bit 20、warp_list_init が作る）5行ずつ、選択中の行を明るく。genFlg 1 で問い
		if ((app.mnuFlg & 1048576) != 0) {
			window_draw(app, 16, 16, 240, 5 * 48 + 16, 4, 0, 100);
			for (int i = 0; i < 5 && app.menu_idx_start + i < app.mnuMax; i++) {
				if (app.menu_idx_start + i == app.selOpt) {
					fillRectRGB(24, 24 + i * 48, 224, 44, unchecked((int)0x80FFFFFF), -1, 1);
				}
				drawString_sub(app, app.menu_one_page_data[app.menu_idx_start + i], 40, 34 + i * 48, 0);
			}
			if (app.genFlg == 1) {
				// `+` binds before `&`, so `(selAsk + 1) & 1` swaps 0 and 1.
				sel_window_draw(app, 14, 128, new string[] { "移動しますか？", "" }, menu_sel_ans_str_tbl[2], 2, app.selAsk + 1 & 1, 15, 1);
			}
		}
	}
	public void worp_char_make_set(GameLib app)
	{
		app.map_worp_make_flg = 0;
	}
	public void del_msg_com(GameLib app, string com)
	{
		// Removes every occurrence of `com` from the dialog text.
		app.diaStr = app.diaStr.Replace(com, "");
	}
	public void del_msg_str(GameLib app, System.Text.StringBuilder sb, string str)
	{
		sb.Replace(str, "");
	}
	// 吹き出し（キャラの頭上）　chk 100:範囲チェック無し
	public void fukidasi_ctrl(GameLib app, int chk)
	{
		for (int i = 0; i < app.eveChrCnt; i++) {
			// Each balloon timer counts down by 1 per call and stops at 0.
			if (app.gchr_fuk[i] > 0) {
				app.gchr_fuk[i]--;
			}
		}
	}
	public void scr_eve_move_para_set(GameLib app, string str, string sep, int c, int x, int y, int spd)
	{
		app.chr_mov_x = (short)x;
		app.chr_mov_y = (short)y;
		app.chr_mov_spd = (sbyte)spd;
	}
	public void scr_eve_move_suikomi_init(GameLib app)
	{
		// -1 means no pull-in request is pending.
		app.scr_eve_move_suikomi_eve = -1;
		app.scr_eve_move_suikomi_chr = -1;
	}
	public void scr_eve_move_suikomi_req(GameLib app, int eve, int chr)
	{
		app.scr_eve_move_suikomi_eve = (short)eve;
		app.scr_eve_move_suikomi_chr = (short)chr;
	}
	public void scr_flg_set(GameLib app, int idx, int val)
	{
		// The value is truncated to `sbyte`; `scr_hensu_set` truncates to `short`.
		app.scr_flg[idx] = (sbyte)val;
	}
	public void scr_hensu_set(GameLib app, int idx, int val)
	{
		app.scr_hensu[idx] = (short)val;
	}
	public void scr_msg_code_set(GameLib app)
	{
		msg_show_flg = 0;
		msg_skip_wait = 0;
	}
	// スクリプトのメッセージ：窓(msg_window_draw の位置)の中に3行、出し終えた文字数(scr_msg_put_cnt / KEY_DIR_6)まで
	public void scr_msg_draw(GameLib app)
	{
		if (app.scr_msg_wait == 2) {
			// Wait state 2 shows the full text at once.
			app.scr_msg_put_cnt = app.scr_msg_cnt_max;	// 選択肢が開いたら全文を出し終えた事に（%@ の部分描画と同じ）
		}
		int put = app.scr_msg_put_cnt / KEY_DIR_6;
		for (int i = 0; i < app.scr_msg.Length && put > 0; i++) {
			if (!string.IsNullOrEmpty(app.scr_msg[i])) {
				// 履歴(now_scr_msg)はこの行に一度だけ足される。出し終えた行はまとめて描く
				app.scr_keep_msg_idx2 = (short)i;
				app.scr_keep_msg_line[i] = 0;
				if (app.scr_msg_wait != 2) app.now_scr_msg[i] = string.Empty;	// 今のフレームに見えている分を集め直す
				_code_drawString(app, app.scr_msg[i], 0, 0, KEY_DIR_ANA_ALL3 + 32, 324 + screen_ofy + 16 + i * 40, 0, put >= app.scr_msg_cnt[i] ? 0xffff : put);
			}
			put -= app.scr_msg_cnt[i];
		}
		// 描いた回数（scr_go の入力止め）と、全文を描き終えた印（scr_msg_draw_chk 0 で次へ進める）
		app.scr_msg_draw_cnt++;
		msg_show_flg = 2;	// 出ている間は msg_skip_wait を戻さない（paint_sub）
		// When every character is out and a history record was requested (999), the name row and
		// the three shown lines are saved. Clearing the flag to 0 lets the script advance.
		if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max) {
			// 999: 出し終えたページを履歴へ（名前行＋3行、scr_go_sub の記録要求）
			if (app.scr_msg_draw_chk == 999) {
				// The name row is empty when the speaker code is past the table.
				app.save_now_scr_msg[0] = app.name_win_cod < chr_name_tbl.Length ? chr_name_tbl[app.name_win_cod] : string.Empty;
				for (int i = 0; i < 3; i++) {
					app.save_now_scr_msg[i + 1] = app.now_scr_msg[i] ?? string.Empty;
				}
				msg_rireki_set(app);
			}
			app.scr_msg_draw_chk = 0;
		}
	}
	// 話し手の名前（%N の番号、999:無し）を窓の上に
	public void scr_name_draw(GameLib app)
	{
		// Code 999 or a code past the name table draws no name window.
		if (app.name_win_cod == 999 || app.name_win_cod >= chr_name_tbl.Length) {
			return;
		}
		name_window_draw(app, KEY_DIR_ANA_ALL3, 324 + screen_ofy - 48, 224, 48);
		_drawString(chr_name_tbl[app.name_win_cod], KEY_DIR_ANA_ALL3 + 24, 324 + screen_ofy - 40);
	}
}
