/*
 * Draws map characters and fairies in depth order, tests whether a character's box overlaps any
 * visible screen area, starts player warps, loads image sets, and draws UI window frames.
 * char_disp draws most live, on-screen characters at once, collects the rest into a list sorted by
 * y, and then draws that list. char_disp_sub draws, in a separate pass, the two kinds of character
 * that char_disp skips. window_draw builds a frame from filled rectangles and corner patterns
 * chosen by mode bits, and restores the current colour when it ends. The name, message and
 * selection helpers call the general routines with fixed sizes.
 */
using UnityEngine;

public partial class gameSystem {
	// --------------------------------------------------------
	//	char_disp
	//	概要:生きているキャラをソートして表示する
	//	引数:なし
	//	戻値:なし
	void char_disp(GameLib app)
	{
		// cnt counts used entries in char_pri; values below 9999 are character indexes and 9999+j
		// marks fairy slot j.
		int cnt = 0;
		short[] char_pri = new short[183];
		// Walks characters from the last index down to 0, skipping dead or off-screen ones before
		// anything is queued.
		for(int i=app.eveChrCnt-1;i>=0;i--)
		{
			if(!gchr_chk_life(app, i))
			{
				continue;
			}
			if(!chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0))
			{
				continue;
			}
			// Image 165 and the player while scr_flg[KEY_DIR_23] is 2 are left out here;
			// char_disp_sub draws them after its own life and area checks.
			if(app.gchr_image_num[i] == 165)	// 窓を開けた時のピョンピョンコウモリ
			{
				continue;
			}
			if(i == app.plyIdx && app.scr_flg[KEY_DIR_23] == 2)
			{
				continue;
			}
			// Only characters whose gchr_atr_size_x is 64 to 127 (so size/64 is 1), and whose type
			// is not 2, KEY_DIR_SC_UP or 11, join the sort; e.g. size 32 gives 0 and size 128
			// gives 2, so both are drawn at once in index order, before every sorted entry.
			if(app.gchr_atr_size_x[i] / 64 == 1 
			&& app.gchr_char_type[i] != 2			// 煙りを除く
			&& app.gchr_char_type[i] != KEY_DIR_SC_UP		// 影
			&& app.gchr_char_type[i] != 11)		// 画像移動時
			{
				// With scr_flg[80] set, up to three fairy markers are queued just before the
				// player, for slots 2, 1, 0 whose scr_hensu entry is non-negative; e.g.
				// scr_hensu[7943] = 1 checks indexes 7938, 7937 and 7936.
				if(i == app.plyIdx && app.scr_flg[80] != 0)
				{
					for(int j=2;j>=0;j--)
					{
						if(app.scr_hensu[7932+app.scr_hensu[7943]*4 +j] >= 0)
						{
							char_pri[cnt++] = (short)(9999+j);
						}
					}
				}
				char_pri[cnt++] = (short)i;
			}
			else
			{
				gchr_disp(app, i);
			}
		}
		// Bubble sort that carries smaller y toward the front, so entries with larger y are drawn
		// later and cover the ones above them; strict < keeps equal-y entries in queue order.
		for(int i=0;i<cnt-1;i++)
		{
			for(int j=cnt-1;j>i;j--)
			{
				int a,b;
				// A marker of 9999 or more reads its y from fairy_y[j]; a character index reads
				// gchr_y.
				if(char_pri[j] >= 9999)
				{
					a = app.fairy_y[char_pri[j] - 9999];
				}
				else
				{
					a = app.gchr_y[char_pri[j]];
				}
				if(char_pri[j-1] >= 9999)
				{
					b = app.fairy_y[char_pri[j-1] - 9999];
				}
				else
				{
					b = app.gchr_y[char_pri[j-1]];
				}
				if(a < b || (char_pri[j-1] < 9999 && app.gchr_image_num[char_pri[j-1]] == 165))	// 窓を開けた時のピョンピョンコウモリ
				{
					int wk;
					wk = char_pri[j];
					char_pri[j] = char_pri[j-1];
					char_pri[j-1] = (short)wk;
				}
			}
		}
		// Draws in sorted order, sending each marker to fairy_draw with its slot number and each
		// character index to gchr_disp.
		for(int i=0;i<cnt;i++)
		{
			if(char_pri[i] >= 9999)
			{
				fairy_draw(app, char_pri[i]-9999);
			}
			else
			{
				gchr_disp(app, char_pri[i]);
			}
		}
	}
	// --------------------------------------------------------
	//	char_disp_sub
	//	概要:生きているキャラを表示する
	//	引数:なし
	//	戻値:なし
	//	備考:キャラの画像と影の画像だけ表示
	void char_disp_sub(GameLib app)
	{
		// Draws only image-165 characters and the player in the scr_flg[KEY_DIR_23] == 2 state,
		// with the same life and screen-area checks as char_disp. The caller decides whether this
		// runs before or after char_disp.
		for(int i=app.eveChrCnt-1;i>=0;i--)
		{
			if(app.gchr_image_num[i] == 165			// 窓を開けた時のピョンピョンコウモリ
			|| (i == app.plyIdx && app.scr_flg[KEY_DIR_23] == 2))	// 頭を持っている時だけ
			{
				if(!gchr_chk_life(app, i))
				{
					continue;
				}
				if(!chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0))
				{
					continue;
				}
				gchr_disp(app, i);
			}
		}
	}
	// --------------------------------------------------------
	//	chara_worp
	//	概要:プレイヤーをワープさせる
	//	引数:チップ座標、向き
	//	戻値:なし
	void chara_worp(GameLib app, short chipx, short chipy, sbyte muki)
	{
		// The quick-save flag is raised only when scr_hensu[261] is 0; the warp itself follows in
		// either case.
		if(app.scr_hensu[261] == 0)		// マップが視界外だと?のような動作を行っているためのIF文
		{
			app.q_save_flg = true;		// クイックセーブする
		}
		// While efe_wait_pha is 1, the target chip position and facing are only stored in the
		// efe_wait_worp fields and the player does not move yet.
		if(app.efe_wait_pha == 1)
		{
			app.efe_wait_worp_x = chipx;
			app.efe_wait_worp_y = chipy;
			app.efe_wait_worp_muki = muki;
		}
		else
		{
			// Moves the player now, then resets the next-position state and the fairies at the new
			// place and sets scr_flg[KEY_DIR_14] to KEY_DIR_2.
			gctrl_chara_worp(app, app.plyIdx, chipx, chipy, muki);
			ply_next_pos_init(app);
			fairy_init(app);
			app.scr_flg[KEY_DIR_14] = KEY_DIR_2;
		}
	}
	/// <summary>
	/// Fills a three-value parameter block with the player's gchr_make x, y and facing, and sets
	/// makParCnt to 3 to match.
	/// </summary>
	void worp_pos_para_set(GameLib app)
	{
		app.makParCnt = 3;
		app.makParDat[0]	= app.gchr_make_x[app.plyIdx];
		app.makParDat[1] 	= app.gchr_make_y[app.plyIdx];
		app.makParDat[2] 	= app.gchr_make_muki[app.plyIdx];
	}
	// --------------------------------------------------------
	//	chk_scr_area
	//	概要:指定した座標がマップの範囲内かをチェック
	//	引数:キャラ番号、座標、オフセット
	//	戻値:true / false
	bool chk_scr_area(GameLib app, int num, int x, int y, int ofs, int mode = 0)
	{
		// The box size comes from the character's attribute size; a width of 0 or less replaces
		// both width and height with USER_KEY_BUTTON_MAX.
		int siz_x = app.gchr_atr_size_x[num];
		int siz_y = app.gchr_atr_size_y[num];
		if(siz_x <= 0)
		{
			siz_x = siz_y = USER_KEY_BUTTON_MAX;
		}
		// The <= bound checks scr_hensu[290]+1 sub-screen rectangles, from index 0 up to and
		// including that value.
		for(int i=0;i<=app.scr_hensu[290];i++)
		{
			int mx = app.v2_scr_x[i];
			int my = app.v2_scr_y[i];
			int mx2 = app.v2_scr_put_dot_size_x[i];
			int my2 = app.v2_scr_put_dot_size_y[i];
			// With a zoomed layer or zoom_normal_flg set, each rectangle grows: its origin moves
			// left by half the screen width and up by 304, and its size grows by screen_width and
			// 480. The result is then clamped to the scroll limits, and width and height are
			// clamped after the origin.
			if(layer_zoom[1] != 1.0f || zoom_normal_flg != 0)	//ズームアウト画像がある場合
			{
				mx = app.v2_scr_x[i] - screen_width / 2;
				my = app.v2_scr_y[i] - 304;
				mx2 = app.v2_scr_put_dot_size_x[i] + screen_width;
				my2 = app.v2_scr_put_dot_size_y[i] + 480;
				if(mx < app.scr_min_x)
				{
					mx = app.scr_min_x;
				}
				if(my < app.scr_min_y)
				{
					my = app.scr_min_y;
				}
				if(mx + mx2 > app.scr_max_x)
				{
					mx2 = app.scr_max_x - mx;
				}
				if(my + my2 > app.scr_max_y)
				{
					my2 = app.scr_max_y - my;
				}
			}
			// Overlap test with a margin of ofs + USER_KEY_BUTTON_MAX on every side; the first
			// rectangle that overlaps returns true.
			if(x + siz_x > mx - ofs - USER_KEY_BUTTON_MAX
			&& x < mx + ofs + mx2 + USER_KEY_BUTTON_MAX
			&& y + siz_y > my - ofs - USER_KEY_BUTTON_MAX
			&& y < my + ofs + my2 + USER_KEY_BUTTON_MAX)
			{
				return true;
			}
		}
		// When scr_flg[KEY_DIR_SC_DN] is set, the main scroll view is also tried with the same
		// margins.
		if(app.scr_flg[KEY_DIR_SC_DN] != 0)
		{
			if(x + siz_x > app.scr_x - ofs - USER_KEY_BUTTON_MAX
			&& x < app.view_x + ofs + app.scr_put_dot_size_x + USER_KEY_BUTTON_MAX
			&& y + siz_y > app.scr_y - ofs - USER_KEY_BUTTON_MAX
			&& y < app.scr_y + ofs + app.scr_put_dot_size_y + USER_KEY_BUTTON_MAX)
			{
				return true;
			}
		}
		// Reached only when no tested rectangle overlaps the character's box.
		return false;
	}
	// --------------------------------------------------------
	//	bonus_status_up
	//	引数:アップ番号、エネミーインデックス
	//	戻値:なし
	void bonus_status_up(GameLib app, int up_no, int idx)
	{
		// Each up_no from 0 to 5 makes one stat_add_set call: the second argument runs 2, 3, 5, 0,
		// 4, 1 and the third is 2 for up_no 3 and 5 and 1 otherwise. Any other value changes
		// nothing.
		switch(up_no)
		{
		case 0:
			stat_add_set(app, idx, 2, 1, 1);
			break;
		case 1:
			stat_add_set(app, idx, 3, 1, 1);
			break;
		case 2:
			stat_add_set(app, idx, 5, 1, 1);
			break;
		case 3:
			stat_add_set(app, idx, 0, 2, 1);
			break;
		case 4:
			stat_add_set(app, idx, 4, 1, 1);
			break;
		case 5:
			stat_add_set(app, idx, 1, 2, 1);
			break;
		}
	}
	// --------------------------------------------------------
	//	char_font_set
	//	概要:キャラ・フォントの画像読み込み
	//	引数:画像読み込みフラグ
	//	戻値:なし
	void char_font_set(GameLib app, int flg)
	{
		// The flag bits are independent, so one call can run several blocks in this order: 0x01,
		// 0x80, KEY_DIR_2, 0x02, KEY_DIR_18, 0x40.
		if((flg & 0x01) != 0)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_ANA_ALL3, sys00_ptn, 0, 6, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", KEY_DIR_30, sys01_ptn, 400, 5, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", KEY_DIR_31, sys02_ptn, 723, KEY_DIR_4, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", KEY_DIR_24, null, -1, 9, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
		}
		if((flg & 0x80) != 0)
		{
			// (screen_width+63)/64 rounds up to whole 64-pixel cells; e.g. 1280 gives 20 and 1290
			// gives 21.
			app.map_put_size_x = (short)((screen_width+63) / 64);
			app.map_put_size_y = (short)((screen_height+63) / 64);
			app.map_cel_size = 64;
			app.map_cel_line_x = (short)((screen_width + 63) / 64);
			mov_yuka_chk_init(app);
			app_image_load();
			menu_bup_img_set(app);
		}
		if((flg & KEY_DIR_2) != 0)
		{
			// cut_cen_data_flg is true only for the span of the btl_chr_fbx_road_idx call and is
			// cleared straight after it.
			shared_data.cut_cen_idx = 0;
			app.cut_cen_data_flg = true;
			// Uses mode 2 when the scr_hensu entry for the load index is not -1 and is at least
			// sys_save[KEY_DIR_29]; otherwise uses mode 1.
			if(app.scr_hensu[7931+app.ply_fbx_load_idx] != -1 
			&& app.scr_hensu[7931+app.ply_fbx_load_idx] >= app.sys_save[KEY_DIR_29])	// ハマリン系
			{
				btl_chr_fbx_road_idx(app, 0, app.ply_fbx_load_idx, 2);	// 詳細指標
			}
			else
			{
				btl_chr_fbx_road_idx(app, 0, app.ply_fbx_load_idx, 1);	// 詳細指標
			}
			app.cut_cen_data_flg = false;
		}
		if((flg & 0x02) != 0)
		{
			int i;
			int tbl_num = chr_ptn_idx_tbl.Length;	// テーブル要素数取得
			// The copy starts at index 1, so image_ptn[0] keeps its value; index 1 is then
			// overwritten with 82 after the loop.
			for(i=1;i<tbl_num;i++)
			{
				app.image_ptn[i] = chr_ptn_idx_tbl[i][0];
			}
			app.image_ptn[1] = 82;	// system00_x29_y4		
		}
		if((flg & KEY_DIR_18) != 0)
		{
			image_ptn_set_name_png(app, "set1", 11, null, -1, KEY_DIR_5, KEY_ALL_WORK_IDX);
			// When map_op_del_flg is set, the KEY_DIR_25 set and the menu images are reloaded as
			// well.
			if(app.map_op_del_flg)
			{
				image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
				menu_bup_img_reset(app);
				app_image_load();
			}
		}
		if((flg & 0x40) != 0)
		{
			image_ptn_set_name_png(app, "set1", 11, null, -1, KEY_DIR_5, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", 9, null, -1, 7, KEY_ALL_WORK_IDX);	// system01_x18_y10
			if(app.map_op_del_flg)
			{
				image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
				menu_bup_img_reset(app);
				app_image_load();
			}
		}
	}
	// --------------------------------------------------------
	//	window_draw
	//	概要:ウインドウの描画
	//	引数:座標、サイズ、モード、色設定番号
	//		モード：0x00...通常の半透明（タイマーの時可変色）
	//			    0x01...否透明
	//			    0x04... "最初の頃に使われてた色見本"
	//			    0x08... "最初の頃に使われてた色見本の枠"
	//			    0x40...窓枠なし
	//			    0x08...ステータスのキー説明
	//			    0x10...タイマーの時可変色
	//			    0x20...タイマーの時固定色
	//			    0x0100... X キャラセレ
	//			    0x0200... Y キャラセレ
	//			    0x0400... Z キャラセレ
	//			    0x0800... ？キャラセレ
	//	戻値:なし
	void window_draw(GameLib app, int x, int y, int wh, int ht, int mode, int col_num, int rgb_alpha)
	{
		// alpha is a percent (100 means full strength) that scales both the frame colours and the
		// corner pattern strength below.
		int alpha = 100;		//50.0+50.0 窓の中が更に半透明
		int alpha_per = 0;
		int red = 0;
		int gre = 0;
		int blu = 0;
		int wk_red,wk_gre,wk_blu, wk_blu2;
		int ii = 0;
		// The caller's current colour is saved here and restored at the very end, so the colour
		// changes below do not last past this call.
		int bak_col = shared_data.now_col;	// 現在の色保存

		// The timer bit switches alpha between KEY_DIR_ANA_ALL and twice that value as bit 0 of
		// sysTim/2 flips; e.g. sysTim 0 or 1 gives the base value and 2 or 3 gives the doubled
		// one.
		if((mode & 0x100000) != 0)			// タイマーの時
		{
			alpha = KEY_DIR_ANA_ALL + (app.sysTim / 2 & 1) * KEY_DIR_ANA_ALL;	// 色変化（0.5秒毎100←→50）
		}
		else if((mode & 0x4000) != 0)		// ステータスの時
		{
			alpha = icade_col_par_get();			// （0.1秒毎の変化は下の方で実施)
		}
		// Bit 0x8000 overrides any alpha set by the timer or status bits.
		if((mode & 0x8000) != 0)			// ターンステータスウィンドウ描画の時（半透明＋回転）
		{
			alpha = KEY_DIR_16;				// 窓の中とキャラアイコン描画用半透明（32.0%）
		}
		// Only one branch runs, tested in order: 0x01, then any of 0xfc, 0x08, then 0x600. This
		// branch draws a black body as a centre and two side strips, white 4-pixel edges, and
		// corner patterns 5 to 8.
		if((mode & 0x01) != 0)			// 文章の時
		{
			__setColor(app, 0x000000);
			_fillRect(x + KEY_DIR_14, y + 4, wh - KEY_DIR_MAX, ht - 8);
			_fillRect(x + 4,  y + KEY_DIR_14, 24, ht - KEY_DIR_MAX);
			_fillRect(x + wh - KEY_DIR_14, y + KEY_DIR_14, 24, ht - KEY_DIR_MAX);
			__setColor(app, 0xffffff);
			_fillRect(x + KEY_DIR_14, y, wh - KEY_DIR_MAX, 4);
			_fillRect(x + KEY_DIR_14, y + ht - 4, wh - KEY_DIR_MAX, 4);
			_fillRect(x, y + KEY_DIR_14, 4, ht - KEY_DIR_MAX);
			_fillRect(x + wh - 4, y + KEY_DIR_14, 4, ht - KEY_DIR_MAX);

			draw_ptn_sub2(app, 5, 			x,        y,			100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 6, x + wh - KEY_DIR_14, y,			100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 8, x + wh - KEY_DIR_14, y + ht - KEY_DIR_14,100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 7, 			x, y + ht - KEY_DIR_14,100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
		else if((mode & 0xfc) != 0)				// キャラ選択の時
		{
			// Splits the table colour into channels and, when alpha is not 100, scales each
			// channel by alpha/100 with an opaque top byte (-16777216); e.g. 0x804020 at alpha 50
			// becomes 0x402010.
			if(alpha != 100)
			{
				red = (win_col_ptn_tbl[col_num] >> 16 & 0xff) * alpha / 100;
				gre = (win_col_ptn_tbl[col_num] >>  8 & 0xff) * alpha / 100;
				blu = (win_col_ptn_tbl[col_num]       & 0xff) * alpha / 100;

				__setColor(app, (((red & 0xff) << 16) | ((gre & 0xff) << 8) | ((blu & 0xff)) | -16777216));
			}
			else
			{
				red = win_col_ptn_tbl[col_num] >> 16 & 0xff;
				gre = win_col_ptn_tbl[col_num] >>  8 & 0xff;
				blu = win_col_ptn_tbl[col_num]       & 0xff;
				__setColor(app, win_col_ptn_tbl[col_num]);
			}
			// The body is drawn in one of three ways: with the current colour under the
			// KEY_DIR_SC_UP bit; with the alpha byte set to 255*rgb_alpha/100 under 0x40
			// (rgb_alpha 50 gives 127); or, when 0x80 is clear, with the channels scaled by
			// rgb_alpha and kept opaque.
			if((mode & KEY_DIR_SC_UP) != 0)			// タイマーの時
			{
				_fillRect(x + KEY_DIR_SC_UP, y + 4,  wh - KEY_DIR_10, ht - 8);
				_fillRect(x + 4,  y + KEY_DIR_SC_UP, 8, ht - KEY_DIR_10);
				_fillRect(x + wh - KEY_DIR_SC_UP, y + KEY_DIR_SC_UP, 8, ht - KEY_DIR_10);
			}
			else if((mode & 0x40) != 0)		// 窓枠なしの時
			{
				fillRectRGB(x + KEY_DIR_SC_UP, y + 4,  wh - KEY_DIR_10, ht - 8 , (((red     & 0xff) << 16) | 
						                     ((gre     & 0xff) <<  8) | 
											 ((blu     & 0xff)      ) |
											 ((255*rgb_alpha/100 & 0xff)<< 24)), 0, 1);

				fillRectRGB(x + 4,  y + KEY_DIR_SC_UP, 8, ht - KEY_DIR_10, (((red     & 0xff) << 16) | 
						                     ((gre     & 0xff) <<  8) | 
											 ((blu     & 0xff)      ) |
											 ((255*rgb_alpha/100 & 0xff)<< 24)), 0, 1);

				fillRectRGB(x + wh - KEY_DIR_SC_UP, y + KEY_DIR_SC_UP, 8, ht - KEY_DIR_10, (((red     & 0xff) << 16) | 
						                     ((gre     & 0xff) <<  8) | 
											 ((blu     & 0xff)      ) |
											 ((255*rgb_alpha/100 & 0xff)<< 24)), 0, 1);
			}
			else if((mode & 0x80) == 0)		// 枠線なしの時
			{
				fillRectRGB(x + KEY_DIR_SC_UP, y + 4,  wh - KEY_DIR_10, ht - 8 , (((red * rgb_alpha/100    & 0xff) << 16) | 
						                     ((gre * rgb_alpha/100    & 0xff) <<  8) | 
											 ((blu * rgb_alpha/100    & 0xff)      ) |
											 ((255)<< 24)), 0, 1);
				fillRectRGB(x + 4,  y + KEY_DIR_SC_UP, 8, ht - KEY_DIR_10, (((red  * rgb_alpha/100   & 0xff) << 16) | 
						                     ((gre  * rgb_alpha/100   & 0xff) <<  8) | 
											 ((blu  * rgb_alpha/100   & 0xff)      ) |
											 ((255)<< 24)), 0, 1);
				fillRectRGB(x + wh - KEY_DIR_SC_UP, y + KEY_DIR_SC_UP, 8, ht - KEY_DIR_10, (((red * rgb_alpha/100    & 0xff) << 16) | 
						                     ((gre * rgb_alpha/100    & 0xff) <<  8) | 
											 ((blu * rgb_alpha/100    & 0xff)      ) |
											 ((255)<< 24)), 0, 1);
			}
			// The border is white, dimmed by the same alpha percent as the body colour.
			if(alpha != 100)	// 方向キーボタンはマイルドに
			{
				red = (255*alpha/100);
				gre = (255*alpha/100);
				blu = (255*alpha/100);
				__setColor(app, (((red & 0xff) << 16) | ((gre & 0xff) << 8) | ((blu & 0xff)) | -16777216));
			}
			else
			{
				red = 255;
				gre = 255;
				blu = 255;
				__setColor(app, 0xffffff);
			}
			// The border has the same three variants, but its last one runs even when 0x80 is set,
			// unlike the body.
			if((mode & KEY_DIR_SC_UP) != 0)
			{
				_fillRect(x + KEY_DIR_SC_UP, y,        wh - KEY_DIR_10, 4);
				_fillRect(x + KEY_DIR_SC_UP, y + ht - 4, wh - KEY_DIR_10, 4);
				_fillRect(x ,    y + KEY_DIR_SC_UP,        4, ht - KEY_DIR_10);
				_fillRect(x + wh - 4, y + KEY_DIR_SC_UP, 4, ht - KEY_DIR_10);
			}
			else if((mode & 0x40) != 0)
			{
				fillRectRGB(x + KEY_DIR_SC_UP, y,        wh - KEY_DIR_10, 4, (((red     & 0xff) << 16) | 
						                     ((gre     & 0xff) <<  8) | 
											 ((blu     & 0xff)      ) |
											 ((255*rgb_alpha/100 & 0xff)<< 24)), 0, 1);

				fillRectRGB(x + KEY_DIR_SC_UP, y + ht - 4, wh - KEY_DIR_10, 4, (((red     & 0xff) << 16) | 
						                     ((gre     & 0xff) <<  8) | 
											 ((blu     & 0xff)      ) |
											 ((255*rgb_alpha/100 & 0xff)<< 24)), 0, 1);

				fillRectRGB(x,    y + KEY_DIR_SC_UP,        4, ht - KEY_DIR_10, (((red     & 0xff) << 16) | 
						                     ((gre     & 0xff) <<  8) | 
											 ((blu     & 0xff)      ) |
											 ((255*rgb_alpha/100 & 0xff)<< 24)), 0, 1);

				fillRectRGB(x + wh - 4, y + KEY_DIR_SC_UP, 4, ht - KEY_DIR_10, (((red     & 0xff) << 16) | 
						                     ((gre     & 0xff) <<  8) | 
											 ((blu     & 0xff)      ) |
											 ((255*rgb_alpha/100 & 0xff)<< 24)), 0, 1);
			}
			else
			{
				fillRectRGB(x + KEY_DIR_SC_UP, y, wh - KEY_DIR_10, 4, (((red   * rgb_alpha/100    & 0xff) << 16) | 
						                     ((gre   * rgb_alpha/100     & 0xff) <<  8) | 
											 ((blu   * rgb_alpha/100     & 0xff)      ) |
											 ((255)       << 24)), 0, 1);
				fillRectRGB(x + KEY_DIR_SC_UP, y + ht - 4, wh - KEY_DIR_10, 4, (((red * rgb_alpha/100     & 0xff) << 16) | 
						                     ((gre * rgb_alpha/100     & 0xff) <<  8) | 
											 ((blu * rgb_alpha/100     & 0xff)      ) |
											 ((255)       << 24)), 0, 1);
				fillRectRGB(x,    y + KEY_DIR_SC_UP, 4, ht - KEY_DIR_10, (((red * rgb_alpha/100     & 0xff) << 16) | 
						                     ((gre * rgb_alpha/100     & 0xff) <<  8) | 
											 ((blu * rgb_alpha/100     & 0xff)     ) |
											 ((255)       << 24)), 0, 1);

				fillRectRGB(x + wh - 4, y + KEY_DIR_SC_UP, 4, ht - KEY_DIR_10, (((red * rgb_alpha/100     & 0xff) << 16) | 
						                     ((gre * rgb_alpha/100     & 0xff) <<  8) | 
											 ((blu * rgb_alpha/100     & 0xff)     ) |
											 ((255)       << 24)), 0, 1);
			}
			// 84 is 0x54, so bits 0x04, 0x10 or 0x40 pick corner patterns 9+col_num*4 onward; e.g.
			// col_num 2 uses 17 to 20. The KEY_DIR_6 bit moves the scaled alpha into a different
			// argument position.
			if((mode & 84) != 0)	//通常　支給品　アイテム
			{
				ii = col_num * 4;
				if((mode & KEY_DIR_6) != 0)
				{
					draw_ptn_sub2(app, 9+ii, x, y,	 100, 100, 0, 100, alpha * rgb_alpha/100, 0, 0, 0, 0, 0, 0);
					draw_ptn_sub2(app, 10+ii, x + wh - KEY_DIR_SC_UP, y, 100, 100, 0, 100, alpha * rgb_alpha/100, 0, 0, 0, 0, 0, 0);
					draw_ptn_sub2(app, KEY_DIR_SC_UP+ii, x + wh - KEY_DIR_SC_UP, y + ht - KEY_DIR_SC_UP, 100, 100, 0, 100, alpha * rgb_alpha/100, 0, 0, 0, 0, 0, 0);
					draw_ptn_sub2(app, 11+ii, x, y + ht - KEY_DIR_SC_UP, 100, 100, 0, 100, alpha * rgb_alpha/100, 0, 0, 0, 0, 0, 0);
				}
				else
				{
					draw_ptn_sub2(app, 9+ii, x, y,	 100, 100, 0, alpha * rgb_alpha/100, 100, 0, 0, 0, 0, 0, 0);
					draw_ptn_sub2(app, 10+ii, x + wh - KEY_DIR_SC_UP, y, 100, 100, 0, alpha * rgb_alpha/100, 100, 0, 0, 0, 0, 0, 0);
					draw_ptn_sub2(app, KEY_DIR_SC_UP+ii, x + wh - KEY_DIR_SC_UP, y + ht - KEY_DIR_SC_UP, 100, 100, 0, alpha * rgb_alpha/100, 100, 0, 0, 0, 0, 0, 0);
					draw_ptn_sub2(app, 11+ii, x, y + ht - KEY_DIR_SC_UP, 100, 100, 0, alpha * rgb_alpha/100, 100, 0, 0, 0, 0, 0, 0);
				}
			}
			else if((mode & KEY_DIR_26) != 0)	// 指定武器　アビリティ
			{
				// This group starts at col_num 3, so col_num 3 maps to patterns 205 to 208.
				ii = (col_num - 3 ) * 4;
				if((mode & 8) != 0)
				{
					draw_ptn_sub2(app, 205+ii, x, y,	 100, 100, 0, 100, alpha * rgb_alpha/100, 0, 0, 0, 0, 0, 0);
					draw_ptn_sub2(app, 206+ii, x + wh - KEY_DIR_SC_UP, y, 100, 100, 0, 100, alpha * rgb_alpha/100, 0, 0, 0, 0, 0, 0);
					draw_ptn_sub2(app, 208+ii, x + wh - KEY_DIR_SC_UP, y + ht - KEY_DIR_SC_UP, 100, 100, 0, 100, alpha * rgb_alpha/100, 0, 0, 0, 0, 0, 0);
					draw_ptn_sub2(app, 207+ii, x, y + ht - KEY_DIR_SC_UP, 100, 100, 0, 100, alpha * rgb_alpha/100, 0, 0, 0, 0, 0, 0);
				}
				else
				{
					draw_ptn_sub2(app, 205+ii, x, y,	 100, 100, 0, alpha * rgb_alpha/100, 100, 0, 0, 0, 0, 0, 0);
					draw_ptn_sub2(app, 206+ii, x + wh - KEY_DIR_SC_UP, y, 100, 100, 0, alpha * rgb_alpha/100, 100, 0, 0, 0, 0, 0, 0);
					draw_ptn_sub2(app, 208+ii, x + wh - KEY_DIR_SC_UP, y + ht - KEY_DIR_SC_UP, 100, 100, 0, alpha * rgb_alpha/100, 100, 0, 0, 0, 0, 0, 0);
					draw_ptn_sub2(app, 207+ii, x, y + ht - KEY_DIR_SC_UP, 100, 100, 0, alpha * rgb_alpha/100, 100, 0, 0, 0, 0, 0, 0);
				}
			}
			else if((mode & 0x80) != 0)		// ターンステータスの画面
			{
				// Uses the fixed corner patterns 256 to 259, whatever col_num is.
				draw_ptn_sub2(app, 256, x,	      y,	 100, 100, 0, alpha * rgb_alpha/100, 100, 0, 0, 0, 0, 0, 0);
				draw_ptn_sub2(app, 257, x + wh - KEY_DIR_SC_UP, y, 100, 100, 0, alpha * rgb_alpha/100, 100, 0, 0, 0, 0, 0, 0);
				draw_ptn_sub2(app, 259, x + wh - KEY_DIR_SC_UP, y + ht - KEY_DIR_SC_UP, 100, 100, 0, alpha * rgb_alpha/100, 100, 0, 0, 0, 0, 0, 0);
				draw_ptn_sub2(app, 258, x,	      y + ht - KEY_DIR_SC_UP, 100, 100, 0, alpha * rgb_alpha/100, 100, 0, 0, 0, 0, 0, 0);
			}
		}
		else if((mode & 0x08) != 0)		// 色見本の時
		{
			if(col_num != 11)
			{
				if(col_num == 6)
				{
					// Scale factors are fixed-point with 65535 as one; e.g. wh 28 against a
					// 10-pixel piece gives 131070, and (131070*100+58982)/65535 gives 200 percent.
					// Colour 6 measures pattern 258 instead of 10 by 62.
					wk_red = (wh- 8) * 65535 / get_ptn_width(app, 258);
					wk_gre = (ht- 8) * 65535 / get_ptn_height(app, 258);
				}
				else
				{
					wk_red = (wh- 8) * 65535 / 10;
					wk_gre = (ht- 8) * 65535 / 62;
				}
				wk_blu  = (wk_red * 100 + 58982) / 65535;
				wk_blu2 = (wk_gre * 100 + 58982) / 65535;
				draw_ptn_sub2(app, win_col_ptn_tbl[col_num] , x + 4, y + 4, wk_blu, wk_blu2,
						      0, 100, alpha * rgb_alpha/100, 0, 0, 0, 0, 0, 0);

			}
			// Edge pieces use a 22-pixel base, and each edge is stretched along its own length
			// only.
			wk_red = (wh- 8) * 65535 / 22;
			wk_gre = (ht- 8) * 65535 / 22;
			wk_blu  = (wk_red * 100 + 58982) / 65535;
			wk_blu2 = (wk_gre * 100 + 58982) / 65535;
			draw_ptn_sub2(app, 228 , x + 4, y, wk_blu, 100,
					      0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 234 , x + 4, y + ht - 22, wk_blu, 100,
					      0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 230 , x, y + 4, 100, wk_blu2,
					      0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 232 , x + wh - 22, y + 4, 100, wk_blu2,
					      0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);

			draw_ptn_sub2(app, 9 , x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 10 , x + wh - 22, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 12 , x + wh - 22, y + ht - 22, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 11 , x, y + ht - 22, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
		else if((mode & 0x600) != 0)				// キャラセレ、方向キーの時
		{
			// The MOVE_END bit extends the left strip and the top and left edges to the corner and
			// leaves out the top-left pattern; the OFF bit does the same for the right and bottom
			// edges and the bottom-right pattern.
			__setColor(app, win_col_ptn_tbl[col_num]);
			_fillRect(x + KEY_DIR_SC_UP, y + 4, wh - KEY_DIR_10, ht - 8);
			if((mode & SYS_KEY_BUTTON_MOVE_END) != 0)
			{
				_fillRect(x + 4,  y, 8, ht - KEY_DIR_SC_UP);
			}
			else
			{
				_fillRect(x + 4,  y + KEY_DIR_SC_UP, 8, ht - KEY_DIR_10);
			}
			if((mode & SYS_KEY_BUTTON_OFF) != 0)
			{
				_fillRect(x + wh - KEY_DIR_SC_UP, y + KEY_DIR_SC_UP, 8, ht - KEY_DIR_SC_UP);
			}
			else
			{
				_fillRect(x + wh - KEY_DIR_SC_UP,y + KEY_DIR_SC_UP, 8, ht - KEY_DIR_10);
			}
			__setColor(app, 0xffffff);
			if((mode & SYS_KEY_BUTTON_MOVE_END) != 0)
			{
				_fillRect(x, y, wh - KEY_DIR_SC_UP, 4);
				_fillRect(x, y, 4, ht - KEY_DIR_SC_UP);
			}
			else
			{
				_fillRect(x + KEY_DIR_SC_UP, y, wh - KEY_DIR_10, 4);
				_fillRect(x, y + KEY_DIR_SC_UP, 4, ht - KEY_DIR_10);
			}
			if((mode & SYS_KEY_BUTTON_OFF) != 0)
			{
				_fillRect(x + KEY_DIR_SC_UP, y + ht - 4, wh - KEY_DIR_SC_UP, 4);
				_fillRect(x + wh - 4, y + KEY_DIR_SC_UP, 4, ht - KEY_DIR_SC_UP);
			}
			else
			{
				_fillRect(x + KEY_DIR_SC_UP, y + ht - 4, wh - KEY_DIR_10, 4);
				_fillRect(x + wh - 4, y + KEY_DIR_SC_UP, 4, ht - KEY_DIR_10);
			}
			// Corner patterns start at 209 for col_num 4.
			ii = (col_num - 4) * 4;
			if((mode & SYS_KEY_BUTTON_MOVE_END) == 0)
			{
				draw_ptn_sub2(app, 209+ii,      x,      y, 100, 100, 0, 100, alpha * rgb_alpha/100, 0, 0, 0, 0, 0, 0);
			}
			draw_ptn_sub2(app, 210+ii, x + wh - KEY_DIR_SC_UP, y, 100, 100, 0, 100, alpha * rgb_alpha/100, 0, 0, 0, 0, 0, 0);
			if((mode & SYS_KEY_BUTTON_OFF) == 0)
			{
				draw_ptn_sub2(app, 212+ii, x + wh - KEY_DIR_SC_UP, y + ht - KEY_DIR_SC_UP, 100, 100, 0, 100, alpha * rgb_alpha/100, 0, 0, 0, 0, 0, 0);
			}
			draw_ptn_sub2(app, 211+ii,      x, y + ht - KEY_DIR_SC_UP, 100, 100, 0, 100, alpha * rgb_alpha/100, 0, 0, 0, 0, 0, 0);
		}
		__setColor(app, bak_col);
	}
	// --------------------------------------------------------
	//	name_window_draw
	//	概要:名前ウインドウの大きさで枠を描画
	//	引数:座標、サイズ
	//	戻値:なし
	void name_window_draw(GameLib app, int x, int y, int wh, int ht)
	{
		// Always draws a 224 by 48 frame in mode 4 with colour 0, whatever wh and ht are passed.
		window_draw(app, x, y, 224, 48, 4, 0, 100);
	}
	// --------------------------------------------------------
	//	msg_window_draw
	//	概要:メッセージウインドウの大きさで枠を描画
	//	引数:座標、モード
	//	戻値:なし
	void msg_window_draw(GameLib app, int x, int y, int mode)
	{
		// Always draws a 618 by 144 frame in mode 1 (black body, white edge); the mode parameter
		// is not passed on.
		window_draw(app, x, y,
				618,
				144,
				1,
				0,
				100);	// 窓の透明度を100％
	}
	// --------------------------------------------------------
	//	sel_window_draw
	//	概要:選択ウインドウの描画
	//	引数:座標、表示する文字、選択数、選択した数、キースタート、キー数
	//	戻値:なし
	void sel_window_draw(GameLib app, int x, int y, string[] str_tbl, string[] btn_str_tbl, int sel_max, int sel, int key_start, int key_add)
	{
		// Passes a null enable table and cur_use 0 through to the full routine.
		sel_window_draw_sub(app, x, y, str_tbl, btn_str_tbl, null, sel_max,  sel, key_start, key_add, 0);
	}
	// --------------------------------------------------------
	//	sel_window_draw_sub
	//	概要:選択ウインドウの描画
	//	引数:座標、表示する文字、選択数、選択した数、キースタート、キー数
	//	戻値:なし
	void sel_window_draw_sub(GameLib app, 
							 int x, int y,
							 string[] str_tbl, 		// 文字テーブル
							 string[] btn_str_tbl, 	// ボタン文字テーブル
							 int[] btn_enable_tbl, 	// ボタンの押し方の情報テーブル
							 int sel_max, 		// 選択肢の数
							 int sel, 			// 現在の項目
							 int key_start, 		// 決定キーがスタートの時の位置
							 int key_add,
							 int cur_use)			// カーソルを使用するか
	{
		// Two or fewer choices get a window 202 pixels wide (292-90), otherwise 292; the height is
		// 314 in both cases, and the last argument is the highest choice index, sel_max-1.
		if(sel_max <= 2)
		{
			sel_window_draw_sub2(app, x, y, 292-90, 314, str_tbl, btn_str_tbl, btn_enable_tbl, sel_max,  sel, key_start, key_add, cur_use, sel_max - 1);
		}
		else
		{
			sel_window_draw_sub2(app, x, y, 292, 314, str_tbl, btn_str_tbl, btn_enable_tbl, sel_max,  sel, key_start, key_add, cur_use, sel_max - 1);
		}
	}
}
