using System;
using UnityEngine;
using Pnt;

// フィールド共通ワーク（ルート検索・次マップ位置・モデル読込）
// ルートはマップセル(USER_KEY_BUTTON_MAX)単位、座標の受け渡しはドット単位
public class GSYS
{
	public bool btl_release_tex_flg;
	public bool btl_release_tex_flg2;
	public GameObject[] cobj_data_obj = new GameObject[64];	// 0-7:味方 8-:キャラモデル 33-:敵 48-,56-:武器
	public bool emy_tex_png_flg;
	public bool game_btbg_flg;
	public bool game_btl_flg;
	public int next_pause_on;
	public int next_pause_wait;
	public int res_unload_req_flg;
	public int route_key_wait;

	const int ROUTE_MAX = 256 * 256;
	int[] route_x = new int[ROUTE_MAX];		// 探索結果（スタートの次からゴールまで）
	int[] route_y = new int[ROUTE_MAX];
	int route_cnt;							// ルートのセル数
	int route_idx;							// 次に向かうセル
	int old_x = -1, old_y = -1;				// タップ時の主人公位置（ドット）
	int[] bfs_from = new int[ROUTE_MAX];	// 探索用：直前セル
	int[] bfs_que = new int[ROUTE_MAX];

	static gameSystem gs { get { return Glb.Wk.game_system; } }
	static gameSystem.GameLib app { get { return Glb.Wk.game_system.gameLibWork; } }

	// セルが歩けるか（マップ範囲・当たりデータ）
	bool cel_walk_chk(int mx, int my)
	{
		if (mx < 0 || my < 0 || mx >= app.map_size_x || my >= app.map_size_y) {
			return false;
		}
		int hit = gs.map_hit_get(app, app.plyIdx, mx, my);
		return hit < app.atrWlk[1] && (hit & 8192) == 0;
	}

	// ルート探索用：セルにキャラ（NPC・宝箱など）が立っていないか
	bool cel_chr_chk(int mx, int my)
	{
		int c = gameSystem.USER_KEY_BUTTON_MAX;
		return gs.chr_hit_chk(app, app.plyIdx, (short)(mx * c), (short)(my * c), 0) < 0;
	}

	// 主人公(x,y ドット)が(ax,ay)の向きへ KEY_DIR_18 ドット進めるか　1:進める 0:進めない
	// タッチ移動は半マス(KEY_DIR_18)ずつ進むので、進んだ先で体(1マス)が掛かるセルを全部調べる
	public int easy_map_chk(int x, int y, int ax, int ay)
	{
		int nx = x + ax * gameSystem.KEY_DIR_18;
		int ny = y + ay * gameSystem.KEY_DIR_18;
		int c = gameSystem.USER_KEY_BUTTON_MAX;
		for (int my = cel_floor(ny, c); my <= cel_floor(ny + c - 1, c); my++) {
			for (int mx = cel_floor(nx, c); mx <= cel_floor(nx + c - 1, c); mx++) {
				if (!cel_walk_chk(mx, my)) {
					return 0;
				}
			}
		}
		return 1;
	}
	static int cel_floor(int v, int c)
	{
		return v < 0 ? -1 : v / c;
	}

	// モデルを読み込んで idx に置く
	public void fbx_data_read(int idx, string name)
	{
		UnityEngine.Object res = Resources.Load(name);
		if (res != null) {
			cobj_data_obj[idx] = (GameObject)UnityEngine.Object.Instantiate(res);
		}
	}

	// タップした時の主人公位置を保存
	public void next_map_old_set(int x, int y)
	{
		old_x = x;
		old_y = y;
	}

	// ルートの次のセル（ドット座標）、無ければ(-1,-1)
	public Point2D next_map_posi_ctrl(int x, int y)
	{
		int mx = x / gameSystem.USER_KEY_BUTTON_MAX;
		int my = y / gameSystem.USER_KEY_BUTTON_MAX;
		for (int i = route_idx; i < route_cnt; i++) {
			if (route_x[i] == mx && route_y[i] == my) {
				route_idx = i + 1;
			}
		}
		if (route_idx >= route_cnt) {
			return new Point2D(-1, -1);
		}
		return new Point2D(route_x[route_idx] * gameSystem.USER_KEY_BUTTON_MAX, route_y[route_idx] * gameSystem.USER_KEY_BUTTON_MAX);
	}

	// (x,y)から(tx,ty)へのルートを探す（幅優先）
	// 戻り値: 行き先（ドット）、タップ先に入れない時（話す相手）は符号反転、ルート無しは(-1,-1)
	// hit: -1 歩くだけ、0- キャラ、1000+n ワープn、9999 乗り物で入れない所
	public Point2D next_map_posi_get(int x, int y, int tx, int ty, int hit)
	{
		int w = app.map_size_x;
		int h = app.map_size_y;
		int sx = x / gameSystem.USER_KEY_BUTTON_MAX;
		int sy = y / gameSystem.USER_KEY_BUTTON_MAX;
		int gx = tx / gameSystem.USER_KEY_BUTTON_MAX;
		int gy = ty / gameSystem.USER_KEY_BUTTON_MAX;
		route_ctrl_init(0);
		if (tx < 0 || ty < 0 || gx >= w || gy >= h || (sx == gx && sy == gy) || hit == 9999) {
			return new Point2D(-1, -1);
		}
		bool goal_in = cel_walk_chk(gx, gy) && (hit < 0 || hit >= 1000);
		int[] dx = { 1, 0, -1, 0 };
		int[] dy = { 0, -1, 0, 1 };
		for (int i = 0; i < w * h; i++) {
			bfs_from[i] = -1;
		}
		int head = 0, tail = 0, end = -1;
		bfs_from[sy * w + sx] = sy * w + sx;
		bfs_que[tail++] = sy * w + sx;
		while (head < tail) {
			int c = bfs_que[head++];
			int cx = c % w, cy = c / w;
			for (int d = 0; d < 4; d++) {
				int nx = cx + dx[d], ny = cy + dy[d];
				if (nx < 0 || ny < 0 || nx >= w || ny >= h || bfs_from[ny * w + nx] != -1) {
					continue;
				}
				if (nx == gx && ny == gy && !goal_in) {
					// 入れないゴールの隣まで
					end = c;
					head = tail;
					break;
				}
				if (!cel_walk_chk(nx, ny) || !cel_chr_chk(nx, ny)) {
					continue;
				}
				bfs_from[ny * w + nx] = c;
				if (nx == gx && ny == gy) {
					end = ny * w + nx;
					head = tail;
					break;
				}
				bfs_que[tail++] = ny * w + nx;
			}
		}
		if (end == -1) {
			return new Point2D(-1, -1);
		}
		// ゴールからたどって並べる
		int n = 0;
		for (int c = end; c != sy * w + sx; c = bfs_from[c]) {
			n++;
		}
		route_cnt = n;
		for (int c = end; c != sy * w + sx; c = bfs_from[c]) {
			n--;
			route_x[n] = c % w;
			route_y[n] = c / w;
		}
		int ex = gx * gameSystem.USER_KEY_BUTTON_MAX;
		int ey = gy * gameSystem.USER_KEY_BUTTON_MAX;
		if (!goal_in) {
			// 入れないゴール（話す相手）は最後にそちらへ一歩押して向きを変える
			route_x[route_cnt] = gx;
			route_y[route_cnt] = gy;
			route_cnt++;
			return new Point2D(-ex, -ey);
		}
		return new Point2D(ex, ey);
	}

	// 主人公がセルに揃った時の位置（KEY_DIR_18単位）でルートの進み具合を合わせる
	public void next_map_posi_set_old(int cx, int cy)
	{
		int mx = cx * gameSystem.KEY_DIR_18 / gameSystem.USER_KEY_BUTTON_MAX;
		int my = cy * gameSystem.KEY_DIR_18 / gameSystem.USER_KEY_BUTTON_MAX;
		for (int i = route_idx; i < route_cnt; i++) {
			if (route_x[i] == mx && route_y[i] == my) {
				route_idx = i + 1;
				break;
			}
		}
	}

	// 毎フレーム：ルートから外れたら（キー移動など）ルートを捨てる
	public void route_ctrl_exec()
	{
		if (route_key_wait > 0) {
			route_key_wait--;
		}
		if (route_cnt == 0) {
			return;
		}
		int x = app.gchr_x[app.plyIdx];
		int y = app.gchr_y[app.plyIdx];
		if (x % gameSystem.USER_KEY_BUTTON_MAX != 0 || y % gameSystem.USER_KEY_BUTTON_MAX != 0) {
			return;
		}
		int mx = x / gameSystem.USER_KEY_BUTTON_MAX;
		int my = y / gameSystem.USER_KEY_BUTTON_MAX;
		bool on = route_idx > 0 && route_x[route_idx - 1] == mx && route_y[route_idx - 1] == my;
		if (route_idx == 0 && old_x >= 0) {
			on = mx == old_x / gameSystem.USER_KEY_BUTTON_MAX && my == old_y / gameSystem.USER_KEY_BUTTON_MAX;
		}
		for (int i = route_idx; i < route_cnt && !on; i++) {
			on = route_x[i] == mx && route_y[i] == my;
		}
		if (!on) {
			route_ctrl_init(0);
		}
	}

	// ルート初期化　mode 1:タップ位置も忘れる
	public void route_ctrl_init(int mode)
	{
		route_cnt = 0;
		route_idx = 0;
		if (mode != 0) {
			old_x = old_y = -1;
		}
	}
}
