/*
 * Draws 2D graphics at once through Unity: text goes through GUI.Label, and images and solid fills
 * go through Graphics.DrawTexture. g2d_init must run first, because it fits the logical screen
 * into the camera's pixels and creates the 1×1 texture that every fill tints. A point passes
 * through the draw offset, then the zoom of the current draw area, then the view scale and margin.
 * Clipping is kept in offset-applied coordinates, with a small push/pop stack. Lines, triangles
 * and gradations are drawn as one filled bounding rectangle in a single colour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// *********************************************************************************
//	2D描画の最下層：要求は描いた時点でUnityへ渡す（テキストはGUI.Label、画像はGraphics.DrawTexture）
//	座標の流れ：呼び出し側の座標 → 表示オフセット(draw_ofx/y) → 描画エリア・拡大(g2d_req_init) → 画面(view)
// *********************************************************************************
public partial class gameSystem
{
	public const float PI = 3.1415927f;
	public const int RED = 0xFF0000;
	public const int WHITE = 0xFFFFFF;
	public const int YELLOW = 0xFFFF00;
	public static int APL_SIZE_PAR;
	public int SysScreenSizeX;
	public int SysScreenSizeY;
	public int back_draw_cnt;
	public int canvas_rotate;
	public float canvas_scale = 1.0f;
	// 文字色テーブル（code_string_draw の色番号 0-15）
	public int[] col_tbl = {
		0xffffff, 0xff4040, 0x40ff40, 0x4080ff, 0xffff00, 0x00ffff, 0xffa000, 0xff40ff,
		0x808080, 0x000000, 0xc0c0c0, 0xff8080, 0x80ff80, 0x80c0ff, 0xffe080, 0xa0ffa0
	};
	public int disp_height;
	public int disp_size_ofs;
	public int disp_width;
	public int draw_cut_bai_flg;
	public int draw_pos_bai_flg;
	public float draw_ofx;
	public float draw_ofy;
	public float draw_pofs;
	public int[][] face_pos_tbl = tbl2_make(16, 4);
	public int[] face_ptn_ofs_tbl = new int[48];
	public int font_size = KEY_DIR_10;
	public int font_kind;
	public Camera gcam;
	public int not_render_flg;
	// NumKeta 用：桁数9までの空白詰め
	public string nums = "        ";
	public float pofs;
	public int[] ptn_img_tbl = new int[768];
	public int[] ptn_top_tbl = new int[32];
	public int screen_height;
	public int screen_rotate;
	public int screen_width;
	// sin(0..90度)×65536
	public int[] sin90_tbl = sin90_make();
	public int sys_height;
	public int sys_width;
	public int[] tbl_make_base = { 16, 2, 3 };		// スクリプトのキャラ/イベント表の1件のサイズ
	public int[] tbl_make_makFlg = { 1, 2, 0 };	// 作成フラグ
	// フォント用テクスチャ（tex_tbl[198],[199]に対応）
	public UnityEngine.Object[] tex_font_res = new UnityEngine.Object[2];
	// 0-78:画像スロット 79-196:フォント/システム 100-:キャラ 197:キャプチャ 198-199:フォント
	public Texture2D[] tex_tbl = new Texture2D[200];
	public bool[] tex_res_flg = new bool[200];		// true: Resources から読んだ
	// システム画像（image_set_tbl／FontReq）。10 は起動画面で名前に "1" が付く
	public string[] texture_tbl = {
		"sys_00", "sys_01", "sys_02", "sys_03", "sys_04", "sys_05", "sys_06", "sys_07",
		"sys_08", "sys_09", "start"
	};
	public Dictionary<int, char> uni = new Dictionary<int, char>();

	Color now_color = new Color(1.0f, 1.0f, 1.0f, 1.0f);	// setColor の色
	Texture2D fill_tex;										// 塗りつぶし用
	float req_zoom = 1.0f;									// 描画エリア（g2d_req_init）
	float req_x, req_y, req_cx, req_cy;
	int clip_x, clip_y, clip_w, clip_h;						// クリップ（表示オフセット後）
	int[] clip_stack = new int[4 * 8];
	int clip_sp;

	/// <summary>
	/// Builds 91 entries so that both 0 and 90 degrees are included.
	/// </summary>
	static int[] sin90_make()
	{
		int[] tbl = new int[91];
		for (int i = 0; i <= 90; i++) {
			tbl[i] = (int)(Math.Sin(i * Math.PI / 180) * 65536);
		}
		return tbl;
	}

	/// <summary>
	/// Returns a jagged array of n zero-filled rows of length m; face_pos_tbl gets 16 rows of 4.
	/// </summary>
	static int[][] tbl2_make(int n, int m)
	{
		int[][] tbl = new int[n][];
		for (int i = 0; i < n; i++) {
			tbl[i] = new int[m];
		}
		return tbl;
	}

	//=========================================================================
	//　2D初期化：画面サイズ、カメラ画素への拡大、クリップ
	//=========================================================================
	public void g2d_init(int w, int h)
	{
		sys_width = (int)camera.pixelWidth;
		sys_height = (int)camera.pixelHeight;
		disp_width = w;
		disp_height = h;
		canvas_scale = 1.0f;
		// 画面(w×h)をカメラ画素に収めて中央に置く
		view_scale = Math.Min(sys_width / (float)w, sys_height / (float)h);
		view_x = (sys_width - w * view_scale) / 2;
		view_y = (sys_height - h * view_scale) / 2;
		// A 1×1 texture is enough, because fills stretch it over the whole target and colour it
		// through the tint passed to DrawTexture.
		fill_tex = new Texture2D(1, 1);
		fill_tex.name = "fill";
		clip_sp = 0;
		clip_enable_flg = true;
		// Emptying the stack and clipping to the whole logical screen gives every later push a
		// known base.
		setClip2(0, 0, w, h);
		g2d_req_init(1.0f);
	}

	// 描画エリア：画面全体を中心で拡大
	public void g2d_req_init(float zoom)
	{
		req_zoom = zoom;
		req_x = 0;
		req_y = 0;
		// The centre comes from halving screen_width and screen_height as integers before the
		// result becomes a float.
		req_cx = screen_width / 2;
		req_cy = screen_height / 2;
	}

	// 描画エリア：(x,y)に置いた w×h の領域、(cx,cy)を中心に拡大
	public void g2d_req_init(float zoom, float x, float y, float w, float h, float cx, float cy)
	{
		req_zoom = zoom;
		req_x = x;
		req_y = y;
		req_cx = cx;
		req_cy = cy;
	}

	// 要求は描いた時点でUnityへ渡しているので、ここでは区切りとして描画エリアを画面全体に戻す
	public void req_flush(int mode)
	{
		// Resets the position and centre of the draw area but keeps the zoom that is currently
		// set.
		g2d_req_init(req_zoom);
	}

	public void set_draw_ofs(float x, float y)
	{
		draw_ofx = x;
		draw_ofy = y;
	}

	//=========================================================================
	//　クリップ
	//=========================================================================
	// ゲーム座標（表示オフセット前）で指定
	public void setClip(int x, int y, int w, int h)
	{
		// The draw offsets are truncated to int before they are added, so a fractional offset is
		// dropped.
		setClip2(x + (int)draw_ofx, y + (int)draw_ofy, w, h);
	}

	// 画面座標で指定
	public void setClip2(int x, int y, int w, int h)
	{
		clip_x = x;
		clip_y = y;
		clip_w = w;
		clip_h = h;
	}

	public void setClipPush()
	{
		// Each level takes four ints at clip_sp × 4, so each push needs a matching setClipPop,
		// which restores the saved box through setClip2.
		clip_stack[clip_sp * 4 + 0] = clip_x;
		clip_stack[clip_sp * 4 + 1] = clip_y;
		clip_stack[clip_sp * 4 + 2] = clip_w;
		clip_stack[clip_sp * 4 + 3] = clip_h;
		clip_sp++;
	}

	public void setClipPop()
	{
		clip_sp--;
		setClip2(clip_stack[clip_sp * 4 + 0], clip_stack[clip_sp * 4 + 1], clip_stack[clip_sp * 4 + 2], clip_stack[clip_sp * 4 + 3]);
	}

	//=========================================================================
	//　座標変換：表示オフセット後の矩形 → 画面（カメラ画素）
	//=========================================================================
	Rect g2d_rect(float x, float y, float w, float h)
	{
		// Scales about (req_cx, req_cy) and then shifts by (req_x, req_y). With zoom 2, centre 320
		// and x = 400, the result is 320 + 80 × 2 = 480, which the view mapping turns into view_x
		// + 480 × view_scale.
		x = req_x + req_cx + (x - req_cx) * req_zoom;
		y = req_y + req_cy + (y - req_cy) * req_zoom;
		w *= req_zoom;
		h *= req_zoom;
		return new Rect(view_x + x * view_scale, view_y + y * view_scale, w * view_scale, h * view_scale);
	}

	// クリップ外なら false
	bool g2d_clip_chk(float x, float y, float w, float h)
	{
		if (!clip_enable_flg) {
			return true;
		}
		// The comparisons are strict, so a box that only touches a clip edge counts as outside.
		return x < clip_x + clip_w && y < clip_y + clip_h && x + w > clip_x && y + h > clip_y;
	}

	Color g2d_col(int rgb, float a)
	{
		// Splits 0xRRGGBB into channels from 0 to 1; for example 0xFF8000 gives (1, 128/255, 0).
		return new Color(((rgb >> 16) & 0xff) / 255.0f, ((rgb >> 8) & 0xff) / 255.0f, (rgb & 0xff) / 255.0f, a);
	}

	//=========================================================================
	//　画像描画：tex_tbl[no] の (cx,cy,cw,ch) を (x,y) へ拡大・回転して描く
	//=========================================================================
	public void drawImage(int no, int x, int y, float cx, float cy, float cw, float ch, float zoomx, float zoomy, float deg, int rcx, int rcy, Color c0, Color c1, Color c2, Color c3, int flg, int hanten)
	{
		Texture2D tex = tex_tbl[no];
		// An empty texture slot draws nothing and reports nothing.
		if (tex == null) {
			return;
		}
		float dx = x + draw_ofx;
		float dy = y + draw_ofy;
		float dw = cw * zoomx;
		float dh = ch * zoomy;
		// 回転中心(x+rcx,y+rcy)の周りで回した外接矩形（90度単位）
		int turn = ((int)deg % 360 + 360) % 360;
		float ra = rcx * zoomx, rb = rcy * zoomy;
		if (turn == 90) {
			// For a 32×16 source at zoom 1 with the pivot at the origin, this moves dx by −16, and
			// the swap below makes the box 16 wide and 32 tall.
			dx += ra + rb - dh;
			dy += rb - ra;
		} else if (turn == 180) {
			dx += ra * 2 - dw;
			dy += rb * 2 - dh;
		} else if (turn == 270) {
			dx += ra - rb;
			dy += ra + rb - dw;
		}
		if (turn == 90 || turn == 270) {
			float t = dw; dw = dh; dh = t;
		}
		if (clip_enable_flg && turn == 0) {
			// クリップ：はみ出した分だけ切り出し範囲も削る
			float l = Math.Max(dx, clip_x), t = Math.Max(dy, clip_y);
			float r = Math.Min(dx + dw, clip_x + clip_w), b = Math.Min(dy + dh, clip_y + clip_h);
			if (r <= l || b <= t) {
				return;
			}
			// The zero checks keep a zero-size destination from dividing by zero.
			if (dw != 0) { cx += (l - dx) * cw / dw; cw = cw * (r - l) / dw; }
			if (dh != 0) { cy += (t - dy) * ch / dh; ch = ch * (b - t) / dh; }
			dx = l; dy = t; dw = r - l; dh = b - t;
		} else if (!g2d_clip_chk(dx, dy, dw, dh)) {
			return;
		}
		// 切り出し範囲（UV、下が原点）。反転は幅を負に
		float tw = tex.width, th = tex.height;
		// Unity's texture coordinates start at the bottom, so y is flipped: cy = 0, ch = 16 and a
		// texture height of 64 give v = 0.75.
		Rect src = new Rect(cx / tw, 1.0f - (cy + ch) / th, cw / tw, ch / th);
		if (hanten != 0) {
			// Moving x to the right edge and negating the width mirrors the image horizontally.
			src = new Rect(src.x + src.width, src.y, -src.width, src.height);
		}
		// The four zero borders make the source stretch evenly over the destination rectangle.
		Graphics.DrawTexture(g2d_rect(dx, dy, dw, dh), tex, src, 0, 0, 0, 0, c0);
	}

	//=========================================================================
	//　塗りつぶし（座標は表示オフセット前）
	//=========================================================================
	void g2d_fill(float x, float y, float w, float h, Color col)
	{
		x += draw_ofx;
		y += draw_ofy;
		// Boxes with zero or negative size are dropped before the clip test.
		if (w <= 0 || h <= 0 || !g2d_clip_chk(x, y, w, h)) {
			return;
		}
		Graphics.DrawTexture(g2d_rect(x, y, w, h), fill_tex, new Rect(0, 0, 1, 1), 0, 0, 0, 0, col);
	}

	// setColor の色で塗る
	public void __fillRect(int x, int y, int w, int h)
	{
		g2d_fill(x, y, w, h, now_color);
	}

	// rgb と alpha(0-255) で塗る。blend は加算/通常（記録には色だけ残る）
	public void fillRect_halfRGB(int x, int y, int w, int h, int rgb, int alpha, int blend)
	{
		// An alpha of 128 becomes about 0.502.
		g2d_fill(x, y, w, h, g2d_col(rgb, alpha / 255.0f));
	}

	// グラデーションは始点の色で代表する
	public void fill_gradation(int x, int y, int w, int h, int rgb0, int rgb1, int alpha0, int alpha1, int blend, int vec)
	{
		g2d_fill(x, y, w, h, g2d_col(rgb0, alpha0 / 255.0f));
	}

	// 三角形は外接矩形で記録
	public void fillTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int blend, Color c0, Color c1, Color c2)
	{
		float l = Math.Min(x0, Math.Min(x1, x2)), t = Math.Min(y0, Math.Min(y1, y2));
		float r = Math.Max(x0, Math.Max(x1, x2)), b = Math.Max(y0, Math.Max(y1, y2));
		g2d_fill(l, t, r - l, b - t, c0);
	}

	public void drawLine(int sx, int sy, int ex, int ey)
	{
		drawLine(sx, sy, ex, ey, now_color, 1.0f, Glb.Def.SPR_BLEND_NORMAL);
	}

	// 枠（setColor の色、1 ドット）
	public void drawRect(int x, int y, int w, int h)
	{
		// The right and bottom edges lie at x + w and y + h, so the 1-dot outline covers (w + 1) ×
		// (h + 1) dots.
		drawLine(x, y, x + w, y);
		drawLine(x, y + h, x + w, y + h);
		drawLine(x, y, x, y + h);
		drawLine(x + w, y, x + w, y + h);
	}

	// 線は太さ分の外接矩形で記録
	public void drawLine(int sx, int sy, int ex, int ey, Color col, float width, int blend)
	{
		// Lines from (10, 5) to (4, 5) with width 1 fill the box (4, 5, 7, 1); a diagonal fills
		// its whole bounding box.
		g2d_fill(Math.Min(sx, ex), Math.Min(sy, ey), Math.Abs(ex - sx) + width, Math.Abs(ey - sy) + width, col);
	}

	//=========================================================================
	//　色
	//=========================================================================
	// 0xRRGGBB
	private void setColor(int col)
	{
		now_color = g2d_col(col, 1.0f);
	}

	private void __setColor(GameLib app, uint col)
	{
		// The int cast keeps the bits of the value, so values with the top bit set become negative
		// before they reach the int overload.
		__setColor(app, (int)col);
	}

	//=========================================================================
	//　文字（座標は倍化・2Dオフセット済み、表示オフセット前）
	//=========================================================================
	void drawString(string str, int x, int y)
	{
		float fx = x + draw_ofx;
		float fy = y + draw_ofy;
		// The text box is str_getWidth wide and font_size high; like all GUI calls, the label only
		// shows when it is drawn during OnGUI.
		int w = str_getWidth(str);
		if (!g2d_clip_chk(fx, fy, w, font_size)) {
			return;
		}
		// GUI.color is global, so this tint stays on for any later GUI call until something
		// changes it.
		GUI.color = now_color;
		GUI.Label(g2d_rect(fx, fy, w, font_size), str);
	}

	public void _drawStringCenter(string str, int x, int y)
	{
		// The half width is found by integer division, so an odd width leaves the text one dot to
		// the left.
		drawString(str, x - str_getWidth(str) / 2, y);
	}

	public void drawStringRight(string str, int x, int y)
	{
		drawString(str, x - str_getWidth(str), y);
	}

	// 色番号・センタリング・縁取り指定付きの制御コード文字列
	public void _code_drawString2(GameLib app, string str, int x, int y, int col, int cen, int bold)
	{
		// Packs the options into one word: bit 15 is set, bold sits in bits 12–14, the colour
		// number in bits 8–11 and the centring value in bits 0–7. For col 4, cen 1 and bold 0 the
		// word is 0x8401.
		_code_drawString(app, str, 0, 0, x, y, 0x8000 | ((bold & 7) << 12) | ((col & 0xf) << 8) | (cen & 0xff), 0xffff);
	}

	//=========================================================================
	//　フォント
	//=========================================================================
	public void font_init()
	{
		font_kind = 0;
		font_size = KEY_DIR_10;
	}

	// 0:通常 1:数字・強調
	public void set_font_kind(int kind)
	{
		font_kind = kind;
	}

	// 文字の大きさ（ドット）
	public void set_font_type2(int size)
	{
		font_size = size;
	}

	// 半角は半分の幅
	public int str_getWidth(string str)
	{
		int w = 0;
		for (int i = 0; i < str.Length; i++) {
			char c = str[i];
			// Characters below 0x80 and halfwidth katakana (U+FF61–FF9F) count half of font_size,
			// which is truncated. With size 16, "A漢" measures 8 + 16 = 24.
			if (c < 0x80 || (c >= 0xff61 && c <= 0xff9f)) {
				w += font_size / 2;
			} else {
				w += font_size;
			}
		}
		return w;
	}

	public int str_getHeight()
	{
		return font_size;
	}
}
