/*
 * Manages the texture slots in tex_tbl and builds per-map file-name tables. It also draws patterns
 * and zero-padded numbers and checks free space under mem_path. Each slot carries two markers:
 * tex_res_flg says whether its texture came from Resources, and keep_read_tex_name caches the name
 * it was loaded under. makeTexture and makeTexture_png set both markers. makeTexture_png uses the
 * cached name to skip reloads, and deleteTexture2 uses the flag to choose between unloading and
 * destroying.
 */
using System;
using System.IO;
using UnityEngine;

// *********************************************************************************
//	テクスチャ表・パターン描画・数字描画・保存先の空き容量
// *********************************************************************************
public partial class gameSystem
{
	public sbyte[] file_cash_buff;
	public int[] file_cash_buff_size;
	public int[] image_file_size = new int[22];	// システム画像 0-10 の幅, 高さ (image_set_tbl)
	public sbyte[] img_load_type = new sbyte[SYS_KEY_BUTTON_ON];
	// マップ番号(0-32)ごと：[1] マップチップ画像番号（map_nnn）
	public int[][] map_atr_file_table = map_atr_file_make(33);
	// マップ番号(0-32)ごと：{パターン, 追加層(無し), 高さ, 停止, ワープ, 属性} のファイル名
	public string[][] map_ptn_file_tbl = map_ptn_file_make(33);
	public string mem_path;
	public string sdcard_path;
	public int storage_mode;
	public SysFile sysFile;
	// スロットごとに読み込んだテクスチャ名（同じ名前なら読み直さない）
	string[] keep_read_tex_name = new string[200];

	static int[][] map_atr_file_make(int n)
	{
		int[][] tbl = new int[n][];
		for (int i = 0; i < n; i++) {
			tbl[i] = new int[] { i, i };
		}
		return tbl;
	}

	static string[][] map_ptn_file_make(int n)
	{
		string[][] tbl = new string[n][];
		for (int i = 0; i < n; i++) {
			// D3 pads the map number to three digits, so map 12 gives the prefix map012_ and names
			// such as map012_ptn and map012_atr.
			string m = string.Format("map{0:D3}_", i);
			tbl[i] = new string[] { m + "ptn", "", m + "hgt", m + "stp", m + "wrp", m + "atr" };
		}
		return tbl;
	}

	//=========================================================================
	//　テクスチャ作成：tex_tbl[idx] に置いて idx を返す（失敗は -1）
	//=========================================================================
	public int makeTexture(int idx, byte[] buf, int mode)
	{
		// The 2x2 size is only a placeholder; LoadImage resizes the texture to the decoded image.
		// A failed decode returns -1 and leaves the slot as it was.
		Texture2D tex = new Texture2D(2, 2);
		if (!tex.LoadImage(buf)) {
			return -1;
		}
		tex.name = "img" + idx;
		tex_tbl[idx] = tex;
		// The flag is cleared so deleteTexture2 destroys this texture instead of unloading it. The
		// name is cleared so a later makeTexture_png on this slot always reloads.
		tex_res_flg[idx] = false;
		keep_read_tex_name[idx] = null;
		return idx;
	}

	// Resources の画像を読む。無い時は名前だけの白紙テクスチャ
	public int makeTexture_png(int idx, string name, int mode)
	{
		// Cache hit: the same name already sits in this slot, so nothing is reloaded or freed.
		if (tex_tbl[idx] != null && keep_read_tex_name[idx] == name) {
			return idx;
		}
		deleteTexture2(idx);
		Texture2D tex = Resources.Load<Texture2D>(name);
		// A missing asset still fills the slot with a 1x1 texture under the requested name. The
		// slot is therefore never null afterwards, and the cached name means a missing file is not
		// retried until keep_read_tex_name_reset.
		tex_res_flg[idx] = (tex != null);
		if (tex == null) {
			tex = new Texture2D(1, 1);
			tex.name = name;
		}
		tex_tbl[idx] = tex;
		keep_read_tex_name[idx] = name;
		return idx;
	}

	// テクスチャを読んでモデル cobj_data_obj[obj_idx] のマテリアルに貼る
	public void makeTexture_png_sub(int obj_idx, int tex_idx, string name, int mat_idx, int mode, int rend_idx)
	{
		makeTexture_png(tex_idx, name, mode);
		GameObject obj = GSYS.cobj_data_obj[obj_idx];
		if (obj != null) {
			// The search includes obj itself and its children. If rend_idx is past the last
			// renderer, the assignment is skipped without error.
			Renderer[] rend = obj.GetComponentsInChildren<Renderer>();
			if (rend.Length > rend_idx) {
				rend[rend_idx].materials[mat_idx].mainTexture = tex_tbl[tex_idx];
			}
		}
	}

	// makeTexture で作ったテクスチャを捨てる
	public void deleteTexture(int no)
	{
		// Negative indexes and empty slots are ignored, so deleting twice is harmless.
		if (no < 0 || tex_tbl[no] == null) {
			return;
		}
		UnityEngine.Object.Destroy(tex_tbl[no]);
		tex_tbl[no] = null;
		keep_read_tex_name[no] = null;
	}

	// makeTexture_png で読んだテクスチャを捨てる（Resources のものはアンロード）
	public void deleteTexture2(int no)
	{
		if (no < 0 || tex_tbl[no] == null) {
			return;
		}
		// Textures from Resources are assets, so they are unloaded rather than destroyed;
		// runtime-made ones, including the 1x1 placeholder, are destroyed.
		if (tex_res_flg[no]) {
			Resources.UnloadAsset(tex_tbl[no]);
		} else {
			UnityEngine.Object.Destroy(tex_tbl[no]);
		}
		tex_tbl[no] = null;
		tex_res_flg[no] = false;
		keep_read_tex_name[no] = null;
	}

	// モデル用テクスチャ
	public void deleteTexRec(int idx)
	{
		deleteTexture2(idx);
	}

	public void deleteGameObjectRec(int idx)
	{
		if (GSYS.cobj_data_obj[idx] != null) {
			UnityEngine.Object.Destroy(GSYS.cobj_data_obj[idx]);
			GSYS.cobj_data_obj[idx] = null;
		}
	}

	public void keep_read_tex_name_reset()
	{
		// Only forgets the names; the textures stay in tex_tbl, and the next makeTexture_png on
		// each slot reloads even under the same name.
		for (int i = 0; i < keep_read_tex_name.Length; i++) {
			keep_read_tex_name[i] = null;
		}
	}

	public int tex_getWidth(int no)
	{
		// An empty slot reports 0 instead of throwing.
		return tex_tbl[no] == null ? 0 : tex_tbl[no].width;
	}

	public int tex_getHeight(int no)
	{
		return tex_tbl[no] == null ? 0 : tex_tbl[no].height;
	}

	//=========================================================================
	//　画像スロット：name_nnn を読み、パターン表（x,y,w,h）を ptnIdx から登録
	//=========================================================================
	public void image_ptn_set_name_png(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
	{
		// For example, name "chr" with num 5 reads the file chr_005.
		string file = string.Format("{0}_{1:D3}", name, num);
		// 中心データ付き（6個ずつ）は cut_cen_data_flg の間だけ
		java_image_ptn_set_file_png(app, file, imgIdx, ptnTbl, ptnIdx, pal, app.cut_cen_data_flg ? 1 : 0);
	}

	public void image_delete(GameLib app, int imgIdx)
	{
		Iimage_free(imgIdx);
	}

	//=========================================================================
	//　パターン描画（不透明度は draw_req_alpha）
	//=========================================================================
	public void draw_ptn(GameLib app, int ptn, int x, int y)
	{
		// The same as draw_ptn_sub with zoom 100/100 and flg 0; rgb_alpha is 100 and the trailing
		// arguments are 0.
		draw_ptn_sub2(app, ptn, x, y, 100, 100, 0, app.draw_req_alpha, 100, 0, 0, 0, 0, 0, 0);
	}

	public void draw_ptn_sub(GameLib app, int ptn, int x, int y, int zoomx, int zoomy, int flg)
	{
		draw_ptn_sub2(app, ptn, x, y, zoomx, zoomy, flg, app.draw_req_alpha, 100, 0, 0, 0, 0, 0, 0);
	}

	// 切り出し補正・回転なし
	void draw_ptn_sub2(GameLib app, int ptn, int x, int y, int zoomx, int zoomy, int flg, int alpha, int rgb_alpha)
	{
		draw_ptn_sub2(app, ptn, x, y, zoomx, zoomy, flg, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
	}

	//=========================================================================
	//　数字描画：右詰め（一の位が x、桁は左へ）、keta 桁まで0埋め
	//=========================================================================
	void kazu_draw(int num, int keta, int x, int y, int w)
	{
		// Trace: num -42, keta 4 gives "0042", then "-0042". Characters are drawn from the last
		// one leftward: 2 at x, 4 at x-w, 0 at x-2w and x-3w, and the minus at x-4w. A keta
		// shorter than the digit count never truncates.
		string str = Math.Abs(num).ToString().PadLeft(keta, '0');
		if (num < 0) {
			str = "-" + str;
		}
		for (int i = 0; i < str.Length; i++) {
			_drawString(str.Substring(str.Length - 1 - i, 1), x - i * w, y);
		}
	}

	public void draw_kazu(GameLib app, int num, int keta, int x, int y)
	{
		kazu_draw(num, keta, x, y, 14);
	}

	public void draw_kazu_img(GameLib app, int num, int keta, int x, int y, int col, int font)
	{
		draw_kazu_img_sub(app, num, keta, x, y, 100, 100, col, font, 0);
	}

	// col:色番号(col_tbl) font:0 小 1 大 w_size:桁の間隔（0は文字の大きさ通り）
	public void draw_kazu_img_sub(GameLib app, int num, int keta, int x, int y, int zoomx, int zoomy, int col, int font, int w_size)
	{
		int w = w_size;
		// Default spacing is 14 for font 1 and 10 for font 0, then scaled by zoomx. For example,
		// font 1 at zoomx 150 spaces the digits 21 apart.
		if (w == 0) {
			w = (font != 0) ? 14 : 10;
		}
		_setColor(col_tbl[col]);
		kazu_draw(num, keta, x, y, w * zoomx / 100);
		// Restores the colour from shared_data.now_col so later drawing is not left in the digit
		// colour.
		_setColor(shared_data.now_col);
	}

	// mode は drawString_sub の種類（1:中央 8:影付き…）、ofx は桁の間隔
	public void draw_kazu_str_sub(GameLib app, int num, int keta, int x, int y, int size, int mode, int ofx)
	{
		string str = Math.Abs(num).ToString().PadLeft(keta, '0');
		if (num < 0) {
			str = "-" + str;
		}
		// With mode bit 0 clear, x is moved left so the string ends at the given x. For example,
		// "0042" with ofx 10 starts 30 to the left. With bit 0 set, x is passed through unchanged.
		if ((mode & 1) == 0) {
			x -= (str.Length - 1) * ofx;
		}
		drawString_sub(app, str, x, y, mode, ofx);
	}

	//=========================================================================
	//　保存先（mem_path）の空き容量
	//=========================================================================
	// 空きバイト数（intに収める）
	public int file_free_size(GameLib app)
	{
		string path = Path.GetFullPath(mem_path);
		// mem_path may not exist yet, so the path climbs to the nearest existing folder before
		// asking its drive for free space.
		while (!Directory.Exists(path)) {
			path = Path.GetDirectoryName(path);
		}
		long free = new DriveInfo(path).AvailableFreeSpace;
		// Clamped so any drive with more than int.MaxValue bytes free reports int.MaxValue.
		return (int)Math.Min(free, int.MaxValue);
	}

	// size バイト空いていれば 1、足りなければ 0
	public int check_free_size(GameLib app, int size)
	{
		// A request for 0 bytes always gives 1, since the free size is never negative.
		return (file_free_size(app) >= size) ? 1 : 0;
	}

	// 保存先フォルダを用意する。作れない・空きが無ければ err_code 1
	public void _initRecordStore(GameLib app)
	{
		try {
			Directory.CreateDirectory(mem_path);
		} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
			// Code 1 is the "not enough space to save" error that _paint_err shows.
			// CreateDirectory succeeds when the folder already exists, and otherwise err_code is
			// left as it was.
			shared_data.err_code = 1;
			return;
		}
		if (file_free_size(app) == 0) {
			shared_data.err_code = 1;
		}
	}
}
