/*
 * Holds title-screen drawing, save and load of the game state, and a set of smaller field helpers:
 * an automatic party HP heal, food and icon tables, the loading spinner, bust-up portraits,
 * vehicle position lookups, the map spotlight and a posting request. Saving and loading move the
 * flag array scr_flg (2000 bytes) and the variable array scr_hensu (8000 shorts) through the
 * shared any_buff into numbered save files, and keep the copies mem_flg and mem_hensu in step.
 * Most helpers read or write fixed indices of scr_hensu and scr_flg, so these two arrays are the
 * state the methods share.
 */
using System;

public partial class gameSystem
{
	//タイトル画面描画
	private void draw_title(GameLib app)
	{
		int x, y, img_w, ptn_cg_id, alpha, done;
		
		y = 10;
		
		// Clipping is turned off only for the background call and turned back on right after it.
		clip_enable_flg = false;
		// The background is stretched to 1136x720 and shifted by (-208, -120), so it covers a
		// 720x480 screen centred inside that area.
		SprReqSubF(shared_data.all_img[2], -(1136 - 720) / 2, 0 - (720 - 480) / 2, -1, -1, -1, -1, 0, 0, (1136.0f / Iget_image_width(2)), (720.0f / Iget_image_height(2)), 0, -1, 0, 100, 100);
		clip_enable_flg = true;
		
		// logo_cnt counts calls while the logo is being revealed and is -1 once the reveal is
		// finished; after that the whole logo is drawn in one call.
		if (app.logo_cnt != -1)
		{
			// all_ptn holds four ints per pattern; from how they are used here, +0 and +1 are the
			// source x and y, +2 is the width and +3 is the height.
			ptn_cg_id = 727 * 4;
			app.logo_cnt++;
			
			done = 0;
			// The logo is split into 10-pixel columns, rounding up. Column x starts fading in once
			// logo_cnt passes x, at 2 alpha per call, so each column starts one call after the one
			// to its left.
			for (x = 0; x < (app.all_ptn[ptn_cg_id + 2] + 9) / 10; x++)
			{
				if (app.logo_cnt > x)
				{
					alpha = (app.logo_cnt - x) * 2;
					// Columns whose alpha is over 100 always form a run from the left, because
					// alpha falls as x rises. For example, with logo_cnt 60, columns 0 to 9 have
					// alpha 120 down to 102, so done becomes 10, and column 10 is drawn at alpha
					// 100.
					if (alpha > 100)
					{
						done = x + 1;
						if (done * 10 >= app.all_ptn[ptn_cg_id + 2])
						{
							// When the opaque run covers the full width, the reveal ends.
							app.logo_cnt = -1;
						}
					}
					else
					{
						img_w = 10;
						// The last column is narrowed to whatever width is left over when the logo
						// width is not a multiple of 10.
						if (x * 10 + 10 > app.all_ptn[ptn_cg_id + 2])
						{
							img_w = app.all_ptn[ptn_cg_id + 2] - x * 10;
						}
						SprReqSub(shared_data.all_img[app.all_idx[727]], 360 - app.all_ptn[ptn_cg_id + 2] / 2 + x * 10, (0 - screen_ofy) + y, app.all_ptn[ptn_cg_id] + x * 10, app.all_ptn[ptn_cg_id + 1], img_w, app.all_ptn[ptn_cg_id + 3], 0, 0, 100, 100, 0, -1, 0, alpha, 100);
					}
				}
			}
			if (done > 0)
			{
				// All finished columns are drawn as one opaque strip that is done*10 pixels wide,
				// instead of one strip per column.
				SprReqSub(shared_data.all_img[app.all_idx[727]], 360 - app.all_ptn[ptn_cg_id + 2] / 2, (0 - screen_ofy) + y, app.all_ptn[ptn_cg_id], app.all_ptn[ptn_cg_id + 1], done * 10, app.all_ptn[ptn_cg_id + 3], 0, 0, 100, 100, 0, -1, 0, 100, 100);
			}
		}
		else
		{
			draw_ptn(app, 727, 360 - get_ptn_width(app, 727) / 2, (0 - screen_ofy) + y);
		}
		
		// Patterns 724 and 726 are placed side by side, centred as a pair on x = 360.
		x = get_ptn_width(app, 724) + get_ptn_width(app, 726);
		draw_ptn(app, 724, 360 - x / 2, 444 + screen_ofy);
		draw_ptn(app, 726, 360 - x / 2 + get_ptn_width(app, 724), 444 + screen_ofy);
	}
	
	//ゲームデータセーブ
	private int game_save(GameLib app, long timew, int save_no)
	{
		int					i, f_no, ret;
		int orizuru_no = 1;
		
		// Slots up to 3 map to file numbers 0 to 3. Slot 4 and above map to 5 and higher; for
		// example, slot 4 gives f_no 5, which is saved as file index 7 because of the +2 below.
		int[] f_no_tbl = new int[]{0, 5};//セーブファイルNO
		//ファイルの番号確定
		if(save_no <= 3) {
			f_no = f_no_tbl[0] + save_no;
		}else{
			f_no = f_no_tbl[1] + (save_no - 3 - 1);
		}
		
		app.startGameTime = currentTimeMillis();
		//ゲーム進行時間を保存　1/1000秒
		app.scr_hensu[280] = (short)(timew & 0xffff);
		// The 64-bit play time in milliseconds is split into four 16-bit pieces, lowest first, at
		// variables 280 to 283.
		app.scr_hensu[281] = (short)((timew >> 16) & 0xffff);
		app.scr_hensu[282] = (short)((timew >> 32) & 0xffff);
		app.scr_hensu[283] = (short)((timew >> 48) & 0xffff);
		
		//セーブデータ表示用に、１秒以下は捨ててから、保存
		timew = timew / 1000;
		// The display time is kept as whole hours at 284 and the leftover seconds at 285. For
		// example, 3,725,400 ms gives 3725 s, stored as 1 hour and 125 seconds, so 285 always
		// stays within 0 to 3599.
		app.scr_hensu[284] = (short)(timew / 3600);
		timew = timew % 3600;
		app.scr_hensu[285] = (short)timew;
		
		//スプライト情報を変数へ格納
		sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
		
		//床ダメージ＆位置保存（ヘンスウ保存前に！）
		if(app.yuka_dam_ptn != -1) {
			// These values, the quest and the map area are written before the bulk copy below so
			// that they go into mem_hensu and into the file.
			app.scr_hensu[1083] = app.yuka_dam_posx;
			app.scr_hensu[1084] = app.yuka_dam_posy;
			app.scr_hensu[1082] = app.yuka_dam_ptn;
		}
		
		//現在のクエスト情報（ヘンスウ保存前に！）
		if(save_no != 3) {
			app.scr_hensu[765] = get_now_quest(app, app.scr_flg, 0);
		}
		
		app.scr_hensu[1108] = (short)map_stop_area_chk(app, app.scr_hensu[294], app.scr_hensu[295]);		//地図のセーブエリア保存
		
		//フラグとヘンスウを、ごそっとコピー
		for(i = 0; i < 2000; i++) {
			app.mem_flg[i] = app.scr_flg[i];
		}
		for(i = 0; i < 8000; i++) {
			app.mem_hensu[i] = app.scr_hensu[i];
		}
		
		// In slot 3, the player's live position and facing are written into both arrays after the
		// copy, unless clr_save_flg is set. Every other slot passes the stored position to q_save
		// instead.
		if(save_no == 3) {
			if(app.clr_save_flg == 0) {
				app.mem_hensu[294] = app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
				app.mem_hensu[295] = app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
				app.mem_hensu[1110] = app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
			}
		} else {
			q_save(app, app.scr_hensu[294], app.scr_hensu[295], app.scr_hensu[1110]);
		}
		
		//ファイルにデータ書き込み
		data_move_byte2byte(app.any_buff, app.scr_flg, 0, 0, 2000);
		// The buffer holds the 2000 flag bytes followed by the 8000 variables from offset 2000.
		// The 18000-byte length matches 2000 + 8000 × 2 bytes.
		data_move_short2byte(app.any_buff, app.scr_hensu, 2000, 0, 8000);
		ret = data_idx_save(app, app.any_buff, 2 + f_no, 0, 18000);
		
		//システム情報ファイルに書き込み
		if(save_no < 3 || save_no > 3) {
			// sys_save[4] records the slot with 3 skipped. For example, slot 4 is stored as 3, so
			// slot numbers above 3 shift down by one.
			if(save_no < 3) {
				app.sys_save[4] = (sbyte)save_no;
			} else {
				app.sys_save[4] = (sbyte)(save_no - 1);
			}

			data_idx_save(app, app.sys_save, 0, 0, 256);
			
			//課金
			data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
			if (kakin_point_henkou)
			{
				kakin_point_henkou = false;
				kakin_point_update(app);
			}
			
		} else if(save_no == 3 && ret > 0) {
			app.sys_save[17] = 1;	//おりづるセーブ済みフラグ
			data_idx_save(app, app.sys_save, 0, 0, 256);
		}
		
		//エラー処理 //両方0以上の値じゃないと、保存に判定しない
		if(ret < 0 || orizuru_no < 0) {
			ret = -1;
		}
		
		return ret;
	}
	
	//ゲームデータロード
	private void game_load(GameLib app, int load_no)
	{
		int i;
		int f_no;
		short world;
		int[] f_no_tbl = new int[]{0, 5};//セーブファイルNO
		//ファイルの番号確定
		if(load_no <= 3) {
			f_no = f_no_tbl[0] + load_no;
		}else{
			f_no = f_no_tbl[1] + (load_no - 3 - 1);
		}
		
		//変数クリア
		for(i = 0; i < 2000; i++) {
			app.mem_flg[i] = app.scr_flg[i] = 0;
		}
		for(i = 0; i < 8000; i++) {
			app.mem_hensu[i] = app.scr_hensu[i] = 0;
		}
		//ファイルから読み込み
		data_idx_load(app, app.any_buff, 2 + f_no, 18000);
		data_move_byte2byte(app.scr_flg, app.any_buff, 0, 0, 2000);
		data_move_byte2short(app.scr_hensu, app.any_buff, 0, 2000, 8000);
		
		//セーブファイルの場合、セーブデータフラグを見たり、２周目フラグを見たりするので
		if(shared_data.crack_flg == 0) {
			app.scr_flg[29] = 0;//クラックされていない。
		} else {
			app.scr_flg[29] = 1;//クラックされている。
		}
		app.scr_hensu[53] = 0;
		if(shared_data.crack_flg != 0) {
			app.scr_flg[185] = 2;		//不正コピー
		} else {
			if(app.sys_save[32] != 0) {
				app.scr_flg[185] = 1;		//２周目
			} else {
				app.scr_flg[185] = 0;		//オリジナル
			}
		}

		// If variable 25 is below 10 and flag 330 is set, it is raised to a value taken from a
		// chain of progress checks, each of which needs the one before it. For example, flags 330
		// and 331 set, entry 174 passing and entry 154 failing gives 30.
		if(app.scr_hensu[25] < 10 && app.scr_flg[330] != 0) {
			world = 15;
			if(app.scr_flg[331] != 0) {
				world = 20;
				if(chk_data(app, 174, 1, 1) == 1) {
					world = 30;
					if(chk_data(app, 154, 1, 1) == 1) {
						world = 40;
						if(chk_data(app, 134, 1, 1) == 1) {
							world = 50;
							if(chk_data(app, 234, 1, 1) == 1) {
								world = 60;
								if(app.scr_hensu[140] == 3) {
									world = 75;
								}
							}
						}
					}
				}
			}
			app.scr_hensu[25] = world;
		}

		//ロード時の処理
		if(load_no < 3 || load_no > 3) {
			// Every slot except 3 calls load_set with false and leaves the mem arrays zeroed. Slot
			// 3 first copies the loaded data into them and then calls load_set with true.
			load_set(app, false);
		} else {
			//おりづるロード
			for(i = 0; i < 2000; i++) {
				app.mem_flg[i] = app.scr_flg[i];
			}
			for(i = 0; i < 8000; i++) {
				app.mem_hensu[i] = app.scr_hensu[i];
			}
			load_set(app, true);
		}

		game_q_save_flg = 1;//クイックセーブ、クイックロードをゲームごとに１回にするため
		app.bk_layer_zoom = 0.0f;
		app.game_load_flg = 1;
		trophy_data_chk(app, -1);
	}
	
	
	
	//クイックセーブがあるかどうかをチェック
	private int quick_save_chk(GameLib app)
	{
		int ret = 0;
		// Returns 1 only if the file savedata5 exists under mem_path, and 0 otherwise; the file is
		// not read.
		string path = mem_path + string.Format("savedata{0}", 5);
		if( System.IO.File.Exists( path ) ) {
			ret = 1;
		}
		return ret;
	}
	
	//カーソル処理が安定するまでの時間
	private void cock_half_wait_init(GameLib app)
	{
		// With a direction key held or an external key active, the settle delay is skipped.
		// Otherwise a count of 40 is set and the cursor is drawn fully opaque.
		if(shared_data.key_deg != -1 || icade_move_key_on()) {
			app.cock_half_wait = 0;
		} else {
			app.cock_half_wait = 40;
			app.cock_draw_alpha = 100;
		}
	}
	
	//マップデータ読み込み
	private int map_data_read(GameLib app, int type, int idx, sbyte[] data)
	{
		int ret = -1;
		// While flag 78 is set, map index 0 is redirected to entry 32 of the file table.
		if(idx == 0 && app.scr_flg[78] != 0) {
			idx = 32;
		}
		// A table entry with an empty file name reads nothing and returns 1. Otherwise up to
		// 524288 bytes are read and file_read's result is returned.
		if(map_ptn_file_tbl[idx][type].Length > 0) {
			ret = file_read(map_ptn_file_tbl[idx][type], data, 0, 524288);
		} else {
			ret = 1;
		}
		return ret;
	}
	
	//拡大縮小禁止エリア条件チェック
	private int map_zoom_limit_chk(GameLib app)
	{
		int i;
		int zoom = 10;
		int chr;
		// Variable 299 is a 1-based map number; 0 or less leaves the default zoom of 10. Each row
		// of the table holds pairs of (area, zoom), and the first pair whose area matches the
		// player's current area wins.
		if(app.scr_hensu[299] > 0) {
			chr = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
			for(i = 0; i < map_zoom_limit_tbl[app.scr_hensu[299] - 1].Length; i += 2) {
				if(map_zoom_limit_tbl[app.scr_hensu[299] - 1][i] == chr) {
					zoom = map_zoom_limit_tbl[app.scr_hensu[299] - 1][i + 1];
					break;
				}
			}
		}
		return zoom;
	}
	
	//キー配置変更描画
	private void pad_chg_draw(GameLib app, int alpha)
	{
		int z = 100;
		int x, y;
		int zx = 0;
		int zy = 0;
		if(app.key_pad_chg_draw != 0) {//0:なし 1:見るだけ 2:操作
			if(app.pad_chg_wait > 0) {
				window_draw(app, 646 + screen_ofx, 264 - screen_ofy, 56, 56, 64, 1, alpha);
				draw_ptn_sub2(app, 55, 653 + screen_ofx, 272 - screen_ofy, 100, 100, 0, alpha, 100);
			} else {
				// While the key is held in mode 2, the button is drawn at 120%. The offset keeps
				// it centred: 56*120/100 = 67, so zx = zy = (56-67)/2 = -5.
				if((app.joy & key_idx_flg_tbl[KEY_DIR_21]) != 0 && app.key_pad_chg_draw == 2) {
					z = 120;
					x = 56;
					y = 56;
					zx = (x - x * z / 100) / 2;
					zy = (y - y * z / 100) / 2;
				}
				window_draw(app, 646 + screen_ofx + zx, 264 - screen_ofy + zy, 56 * z / 100, 56 * z / 100, 64, 1, alpha);
				draw_ptn_sub2(app, 55, 653 + screen_ofx + zx, 272 - screen_ofy + zy, z, z, 0, alpha, 100);
				// The touch area is always registered at the unscaled 56x56 size. The correction
				// flag is set to 0 only for that registration call.
				app.sys_key_req_hosei_flg = 0;
				sys_key_req(KEY_DIR_21, 646 + screen_ofx, 264 - screen_ofy, 56, 56, 1, 2);
				app.sys_key_req_hosei_flg = 1;
			}
		}
	}
	
	//キーによるキー配置変更（遊びながら）
	private void pad_chg_chk(GameLib app)
	{
		if(app.key_pad_chg_draw != 0 && (app.joyTrg & _KEY_DIR_21) != 0) {
			// Switching only happens in mode 2, when no wait is running and no movement target is
			// pending. Pending movement and route state are cleared so that the new layout starts
			// clean.
			if(app.pad_chg_wait == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && app.key_pad_chg_draw == 2) {
				snd_req_sub(app, 14, 1);
				ply_next_pos_init(app);
				GSYS.route_ctrl_init(1);
				zoom_tx = zoom_ty = -1;
				// Toggles the layout: a value of 1 or less becomes sys_save[42]+2, and any other
				// value is restored from sys_save[62].
				if(app.sys_save[28] <= 1) {
					app.sys_save[28] = (sbyte)(app.sys_save[42] + 2);
				} else {
					app.sys_save[28] = app.sys_save[62];
				}
				app.pad_chg_wait = 5;//キー受け付けスキマ時間（ゆっくり移動するときのためにＷＡＩＴ入れてます）
			}
		}
	}
	
	//HP自動回復
	private int hp_auto_heal(GameLib app)
	{
		int i, v1, v2_1, v2_2, cnt;
		int sts = 3;
		int chr;
		int cnt_all = 0;
		int vidx;
		int idx;
		int hp_max;
		int b, bb, bbb, bbbb, bbbbb;
		float eff1, eff2;
		// The first row lists the skill numbers for the single-target group; the second row is for
		// the other group. A row with no skill numbers leaves that group's cost and heal at -1, so
		// no character joins it.
		int[][] kais_dat = new int[][]{new int[]{19, 24, 28, 33, 36}, new int[]{}};//回復スキル番号
		int[,,] kais_dat2 = new int[KEY_DIR_16, 2, 2];//スキルごとの消費値と回復量
		int pritai = 0;//回復候補1のキャラ数
		int pritai2 = 0;//回復候補2のキャラ数
		int[] dorw1 = new int[KEY_DIR_16];//回復候補1のキャラ
		int[] dorw2 = new int[KEY_DIR_16];//回復候補2のキャラ
		
		//２周回す
		for(bb = 0; bb < 2; bb++) {
			cnt_all = 0;
			pritai = 0;
			pritai2 = 0;
			for(i = 0; i < KEY_DIR_16; i++) {
				// Party slots are at variables 7901 onward, with -1 meaning empty. Each
				// character's data is a block of 130 variables starting at 4001 + chr*130; HP is
				// at +14/+15 and the resource spent on skills is at +18.
				chr = app.scr_hensu[7901 + i];
				if(chr != -1) {
					use_skill_list_set(app, 7, chr, 0);
					vidx = 4001 + chr * 130;
					for(b = 0; b < kais_dat.Length; b++) {
						for(bbb = 0; bbb < kais_dat[b].Length; bbb++) {
							// A skill counts for a character only if its number appears in
							// have_item_list, which use_skill_list_set filled for that character
							// just before.
							for(bbbb = 0; bbbb < app.have_item_list_max; bbbb++) {
								bbbbb = app.have_item_list[bbbb];
								if(kais_dat[b][bbb] == bbbbb) {
									app.shop_item_list[0] = (short)chr;
									kais_dat2[chr, b, 0] = ace_shouhi_sp_get(app, 0, skill_data_tbl[bbbbb][1], bbbbb);//消費値
									kais_dat2[chr, b, 1] = heel_hp_damage_get(app, app.scr_hensu[vidx + 50] + app.scr_hensu[vidx + 57] + app.scr_hensu[vidx + 64], bbbbb, btl_narabi_idx_get(app, chr));//回復するＨＰ
									break;
								}
							}
							if(bbbb < app.have_item_list_max) {
								break;
							}
						}
						if(bbb >= kais_dat[b].Length) {
							kais_dat2[chr, b, 0] = -1;
							kais_dat2[chr, b, 1] = -1;
						}
					}
					// A character becomes a caster only if it is alive, bit 0x0400 of +13 is
					// clear, and it can pay the cost. Group 1 is preferred over group 2.
					if(sint_get2(app, app.scr_hensu, vidx + 14, vidx + 14 + 1) > 0 && (app.scr_hensu[vidx + 13] & 0x0400) == 0) {
						if(kais_dat2[chr, 0, 0] >= 0 && app.scr_hensu[vidx + 18] >= kais_dat2[chr, 0, 0]) {
							dorw1[pritai++] = chr;
						} else if(kais_dat2[chr, 1, 0] >= 0 && app.scr_hensu[vidx + 18] >= kais_dat2[chr, 1, 0]) {
							dorw2[pritai2++] = chr;
						}
					}
					if(sint_get2(app, app.scr_hensu, vidx + 14, vidx + 14 + 1) > 0) {
						// cnt_all adds up the missing HP of living characters only.
						cnt_all += chr_para_get(app, chr, 8) - sint_get2(app, app.scr_hensu, vidx + 14, vidx + 14 + 1);
					}
				}
			}
			if(cnt_all == 0 || pritai > 0 || pritai2 > 0) {
				break;
			}
		}
		if(cnt_all == 0) {
			return 1;//☆全員ＨＰマックス
		}
		if(pritai == 0 && pritai2 == 0) {
			return 2;//☆回復できない
		}
		//回復効率で並べ替え
		for(i = 0; i < pritai-1; i++) {
			for(b = pritai-1; b > i; b--) {
				eff1 = (float)kais_dat2[dorw1[b], 0, 1] / kais_dat2[dorw1[b], 0, 0];
				eff2 = (float)kais_dat2[dorw1[b-1], 0, 1] / kais_dat2[dorw1[b-1], 0, 0];
				if(eff2 < eff1) {
					cnt = dorw1[b];
					dorw1[b] = dorw1[b-1];
					dorw1[b-1] = cnt;
				}
			}
		}
		// The group-2 list is sorted with the comparison reversed, so the lowest ratio comes
		// first.
		for(i = 0; i < pritai2-1; i++) {
			for(b = pritai2-1; b > i; b--) {
				eff1 = (float)kais_dat2[dorw2[b], 1, 1] / kais_dat2[dorw2[b], 1, 0];
				eff2 = (float)kais_dat2[dorw2[b-1], 1, 1] / kais_dat2[dorw2[b-1], 1, 0];
				if(eff1 < eff2) {
					cnt = dorw2[b];
					dorw2[b] = dorw2[b-1];
					dorw2[b-1] = cnt;
				}
			}
		}
		//回復開始
		vidx = 0;
		do {
			//回復が必要なものがいるかどうか
			cnt = 0;
			v1 = -1;
			for(i = 0; i < KEY_DIR_16; i++) {
				chr = app.scr_hensu[7901 + i];
				if(chr != -1) {
					v2_1 = 4001 + chr * 130;
					v2_2 = chr_para_get(app, chr, 8) - sint_get2(app, app.scr_hensu, v2_1 + 14, v2_1 + 14 + 1);
					if(sint_get2(app, app.scr_hensu, v2_1 + 14, v2_1 + 14 + 1) <= 0) {
						v2_2 = 0;
					}
					cnt += v2_2;
					// v1 ends up as the first character in party order who is alive and missing
					// HP; a group-1 heal targets only that character.
					if(v2_2 != 0 && v1 < 0) {
						v1 = chr;
					}
				}
			}
			//回復が必要なものがいないので終了
			if(cnt == 0) {
				// Returns 0 once nobody is missing HP. If the casters run out first, sts keeps its
				// starting value of 3.
				sts = 0;//正常終了
				break;
			}
			//回復スキルを順番に使用
			cnt = 0;
			idx = -1;
			v2_1 = 0;
			if(pritai > 0) {
				idx = dorw1[vidx];
				v2_1 = kais_dat2[idx, 0, 0];//消費値
				cnt = kais_dat2[idx, 0, 1];//回復するＨＰ
			} else if(pritai2 > 0) {
				idx = dorw2[vidx];
				v2_1 = kais_dat2[idx, 1, 0];//消費値
				cnt = kais_dat2[idx, 1, 1];//回復するＨＰ
			}
			if(cnt > 0) {
				v2_2 = 0;
				if(pritai > 0) {
					// Group 1 heals the single slot bb up to bb+1. Group 2 heals slots 0 up to the
					// number of occupied slots.
					bb = get_party_idx(app, v1);
					v2_2 = bb + 1;
				} else if(pritai2 > 0) {
					bb = 0;
					for(i = 0; i < KEY_DIR_16; i++) {
						if(app.scr_hensu[7901 + i] != -1) {
							v2_2++;
						}
					}
				}
				for(i = bb; i < v2_2; i++) {//回復する人たち
					chr = app.scr_hensu[7901 + i];
					v1 = 4001 + chr * 130;
					if(sint_get2(app, app.scr_hensu, v1 + 14, v1 + 14 + 1) > 0) {
						hp_max = chr_para_get(app, chr, 8);
						// The cap is 9999 even if the computed maximum is higher. A character
						// already at or above the cap gets no heal, and a heal that goes past the
						// cap is clamped back to it.
						if (hp_max > 9999)
						{
							hp_max = 9999;
						}
						if (chr_para_get(app, chr, 6) < hp_max)//すでに、ＭＡＸＨＰ以上回復しないように
						{
							sint_add2(app, app.scr_hensu, v1 + 14, v1 + 14 + 1, cnt);
							if (chr_para_get(app, chr, 6) > hp_max)//回復して、ＭＡＸＨＰを超えているならば。
							{
								sint_set2(app, app.scr_hensu, v1 + 14, v1 + 14 + 1, hp_max);
							}
						}
					}
				}
				Update_Counter(app, 1101, 1);
				// The caster pays after the heal. A caster who can no longer pay the same cost
				// again is removed from the list.
				app.scr_hensu[4001 + idx * 130 + 18] -= (short)v2_1;
				if(app.scr_hensu[4001 + idx * 130 + 18] < v2_1) {//次に使えなくなったら候補から除く
					if(pritai > 0) {
						for(i = vidx; i < pritai-1; i++) {
							dorw1[i] = dorw1[i+1];
						}
						pritai--;
						if(pritai == 0) {
							vidx = -1;
						}
					} else if(pritai2 > 0) {
						for(i = vidx; i < pritai2-1; i++) {
							dorw2[i] = dorw2[i+1];
						}
						pritai2--;
					}
					// Moving vidx back one makes the increment below land on the caster who
					// shifted into the removed caster's place. When the list empties, vidx is -1
					// and is reset to 0.
					if(vidx >= 0) {
						vidx--;
					}
				}
			}
			if(vidx >= 0) {
				// Casters take turns in list order, wrapping back to the first.
				vidx++;
				if(pritai > 0) {
					if(vidx >= pritai) {
						vidx = 0;
					}
				} else if(pritai2 > 0) {
					if(vidx >= pritai2) {
						vidx = 0;
					}
				}
			}else {
				vidx = 0;
			}
		}while(pritai > 0 || pritai2 > 0);
		
		return sts;
	}
	
	//食べ物データ初期化
	private void eat_data_init(GameLib app)
	{
		for(int i = 0; i < app.eat_keep_data.GetLength(0); i++) {
			app.eat_keep_data[i, 0] = -1;
			app.eat_keep_data[i, 1] = -1;
		}
		app.eat_keep_max = 0;
	}
	
	//食べ物データ登録
	private void set_eat_data(GameLib app, int mode, int idx)
	{
		// Once the table is full, further entries are silently dropped.
		if(app.eat_keep_max < app.eat_keep_data.GetLength(0)) {
			app.eat_keep_data[app.eat_keep_max, 0] = mode;
			app.eat_keep_data[app.eat_keep_max, 1] = idx;
			app.eat_keep_max++;
		}
	}
	
	//アイテムＮＯによるアイテムのアイコンのスプライトＮＯを取得
	private int get_item_icon(int item_no)
	{
		int i;
		int ret = -1;
		// Each row holds an icon sprite and a range [start, end) of item numbers. For example,
		// item 120 falls in 115 to 135 and gives 22. Rows whose start equals their end never
		// match, and item numbers outside 0 to 330 return -1.
		int[,] dorw = new int[,]{
		    {21, 0, 115},
			{22, 115, 135},
			{22, 135, 155},
			{22, 155, 175},
			{22, 175, 175},
			{23, 175, 245},
			{24, 245, 295},
			{24, 295, 295},
			{25, 295, 331}
		};
		
		for(i = 0; i < dorw.GetLength(0); i++) {
			if(item_no >= dorw[i, 1] && item_no < dorw[i, 2]) {
				ret = dorw[i, 0];
				break;
			}
		}
		
		return ret;
	}
	
	//属性値が最大かどうか
	private int all_zoku_max_chk(GameLib app, int chr)
	{
		int i;
		int ret = 1;
		int[] idx_tbl = new int[]{896, 904, 912, 920};
		
		// Returns 1 only if the values at idx_tbl[0]+chr and idx_tbl[1]+chr are both at least 98;
		// the loop reads only those two entries.
		for(i = 0; i < 2; i++) {
			if(app.scr_hensu[idx_tbl[i] + chr] < 98) {
				ret = 0;
				break;
			}
		}
		
		return ret;
	}
	
	//今ローディング中表示
	private void draw_now_loading(GameLib app, int time, int alpha)
	{
	    //ロード中表示（くるくる表示）
		if(app.now_loading_type == 0) {
			// A style from 1 to 3 is picked only while now_loading_type is 0, using the current
			// seconds. For example, second 25 gives (2 % 3) + 1 = 3. The style then stays fixed
			// until the type is reset to 0.
			app.now_loading_type = (byte)((System.DateTime.Now.Second / 10) % 3 + 1);
		}
		draw_ptn_sub2(app, 185, 440, 408 + screen_ofy, 100, 100, 0, 100, 100);
		if(app.now_loading_type == 1) {
			// Each style alternates between two frames, switching every 3 units of time: time 0 to
			// 2 shows the first frame, 3 to 5 the second.
			draw_ptn_sub2(app, 505 + (time / 3) % 2, 350, 372 + screen_ofy, 400, 400, 0, 100, 100);
		} else if(app.now_loading_type == 2) {
			draw_ptn_sub2(app, 507 + (time / 3) % 2, 350, 372 + screen_ofy, 400, 400, 0, 100, 100);
		} else {
			draw_ptn_sub2(app, 509 + (time / 3) % 2, 350, 372 + screen_ofy, 400, 400, 0, 100, 100);
		}
		
	}
	
	//プロローグ前スペシャルＢＵＰ設定
	private void prologue_img_set(GameLib app, int mode)
	{
		int i;
		int cnt = 0;
		
		// Up to 15 images are loaded into slots 63 to 77, one slot per table entry, skipping
		// entries whose first value is -1. prologue_img_clr deletes the same 15 slots.
		for(i = 0; i < prologue_img_tbl[mode].Length && cnt < 15; i++) {
			if(prologue_img_tbl[mode][i][0] != -1) {
				image_ptn_set_name_png(app, "set1", 63 + cnt, null, -1,  prologue_img_tbl[mode][i][0] + 0, 120);
				cnt++;
			}
		}
		
		app.pro_img_pha_idx = 0;
		app.pro_img_idx = -1;
		app.pro_img_old_idx = -1;
	}
	
	//プロローグ前スペシャルＢＵＰ終了
	private void prologue_img_clr(GameLib app)
	{
		for(int i = 0; i < 15; i++) {
			image_delete(app, 63 + i);
		}
	}
	
	//バストアップ描画
	private void msg_bup_draw(GameLib app, int x, int y, int bup_chr, int base_ptn, int face_type, int mouth_type, int tere_type, int bup_cnt, int rgb_alpha)
	{
		int wk_x, wk_y;
		int face_ptn = -1;
		int mouth_ptn = -1;
		
		draw_ptn_sub2(app, base_ptn, x, y, 100, 100, 0, 100, rgb_alpha);
		
		//顔
		if(tere_type != 0) {
			// When tere_type is non-zero, the face offset comes from entry 30+face_type, so
			// face_type 0 is allowed there. Otherwise only face_type 1 and up draw a face, from
			// entries 0 onward. Mouths use entries 15 onward.
			face_ptn = base_ptn + face_ptn_ofs_tbl[30 + face_type];
		} else if(face_type > 0)
			face_ptn = base_ptn + face_ptn_ofs_tbl[0 + (face_type - 1)];
		
		
		if(face_ptn >= 0) {
			wk_x = x + face_pos_tbl[bup_chr][0];
			wk_y = y + face_pos_tbl[bup_chr][1];
			
			if (shared_data.sprite_hanten_flg == 1)
			{
				// When the sprite is mirrored, the part is placed the same distance from the
				// base's right edge. For example, base width 200, offset 50 and part width 40 give
				// x+110.
				wk_x = x + get_ptn_width(app, base_ptn) - face_pos_tbl[bup_chr][0] - get_ptn_width(app, face_ptn);
			}

			draw_ptn_sub2(app, face_ptn, wk_x, wk_y, 100, 100, 0, 100, rgb_alpha);
		}
		
		//口
		if(mouth_type > 0) {
			mouth_ptn = base_ptn + face_ptn_ofs_tbl[15 + (mouth_type - 1)];
		}
		
		if(mouth_ptn >= 0) {
			wk_x = x + face_pos_tbl[bup_chr][2];
			wk_y = y + face_pos_tbl[bup_chr][3];

			if (shared_data.sprite_hanten_flg == 1)
			{
				wk_x = x + get_ptn_width(app, base_ptn) - face_pos_tbl[bup_chr][2] - get_ptn_width(app, mouth_ptn);
			}

			draw_ptn_sub2(app, mouth_ptn, wk_x, wk_y, 100, 100, 0, 100, rgb_alpha);
		}
	}
	
	//今いる世界取得
	private int get_now_world(GameLib app)
	{
		int[] cnv_dorw = new int[41];
		// The index must be between 0 and 40.
		return cnv_dorw[app.scr_hensu[299]];
	}
	
	//今いる世界判定フラグ
	private int world_flg_ride_map_get(GameLib app, int mode)
	{
		int ret = 0;
		
		int world = get_now_world(app);
	
		if(world <= 0) {
			// Each world column holds a flag index, or -1 when there is nothing to read; in that
			// case 0 is returned.
			if(world_ride_map_flg_idx_tbl[mode, world] != -1) {
				ret = app.scr_flg[world_ride_map_flg_idx_tbl[mode, world]];
			}
		}
		
		return ret;
	}
	
	//今いる世界判定フラグset
	private void world_flg_ride_map_set(GameLib app, int mode, int value)
	{
		int world = get_now_world(app);
		
		if(world <= 0) {
			if(world_ride_map_flg_idx_tbl[mode, world] != -1) {
				app.scr_flg[world_ride_map_flg_idx_tbl[mode, world]] = (sbyte)value;
			}
		}
	}
	
	//今いる世界の乗り物位置取得
	private short world_ride_pos_get(GameLib app, int mode, int pos_mode)
	{
		short ret = 0;
		
		int world = get_now_world(app);
		
		if(world <= 0) {
			// Position modes 0 and 1 read variable row mode*2+pos_mode. Mode 2 reads a flag from
			// row 6+mode instead. World is the column in both cases.
			if(pos_mode != 2) {
				if(world_ride_pos_idx_tbl[mode * 2 + pos_mode, world] != -1) {
					ret = app.scr_hensu[world_ride_pos_idx_tbl[mode * 2 + pos_mode, world]];
				}
			} else {
				if(world_ride_pos_idx_tbl[6 + mode, world] != -1) {
					ret = app.scr_flg[world_ride_pos_idx_tbl[6 + mode, world]];//外部フラグ
				}
			}
		}
		
		return ret;
	}
	
	//今いる世界の乗り物位置セット
	private void world_ride_pos_set(GameLib app, int mode, int pos_mode, int value)
	{
		int world = get_now_world(app);
		
		if(world <= 0) {
			if(pos_mode != 2) {
				// Uses the same row layout as world_ride_pos_get, so a value set here can be read
				// back there.
				if(world_ride_pos_idx_tbl[mode * 2 + pos_mode, world] != -1) {
					app.scr_hensu[world_ride_pos_idx_tbl[mode * 2 + pos_mode, world]] = (short)value;
				}
			} else {
				if(world_ride_pos_idx_tbl[6 + mode, world] != -1) {
					app.scr_flg[world_ride_pos_idx_tbl[6 + mode, world]] = (sbyte)value;//外部フラグ
				}
			}
		}
	}
	
	//地点丸
	private void map_circle_draw(GameLib app)
	{
		if(app.scr_hensu[299] > 0 && map_circle_tbl[app.scr_hensu[299] - 1][0] != -1) {
			int i;
			int c = map_stop_area_chk(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr]);
			for(i = 0; i < map_circle_tbl[app.scr_hensu[299] - 1].Length; i++) {
				// The circle is drawn only when the followed character's area is in this map's
				// list, or when the list contains 9999.
				if(map_circle_tbl[app.scr_hensu[299] - 1][i] == c || map_circle_tbl[app.scr_hensu[299] - 1][i] == 9999) {//9999は全エリア
					c = -1;
					break;
				}
			}
			if(c == -1) {
				i = chk_party_skill(app, 122);
				// Bit 2 of the party skill result turns the circle off. Bit 1 picks the wider 850%
				// size instead of 600%.
				if((i & 2) == 0) {
					int dest_zoom = 850;
					int x, y, w, h;
					if((i & 1) == 0) {
						dest_zoom = 600;
					}
					w = Iget_image_width(shared_data.all_img[9]) * dest_zoom / 100;
					h = Iget_image_height(shared_data.all_img[9]) * dest_zoom / 100;
					// The image is centred on the character's tile centre, 32 pixels in, relative
					// to the scroll.
					x = app.gchr_x[app.v2_scr_chr] + 32 - app.scr_x - w / 2 - screen_ofx;
					y = app.gchr_y[app.v2_scr_chr] + 32 - app.scr_y - h / 2 - screen_ofy;
					// Four black rectangles cover the screen above, below, left and right of the
					// circle image, each overlapping the image by 2 pixels so that no gap shows.
					if(y > 0 - screen_ofy) {
						fillRectRGB(0 - screen_ofx, 0 - screen_ofy, screen_width, screen_ofy + y + 2, unchecked((int)0xff000000), 0, 1);
					}
					if(y + h < 480 + screen_ofy) {
						fillRectRGB(0 - screen_ofx, y + h - 2, screen_width, 480 + screen_ofy - (y + h - 2), unchecked((int)0xff000000), 0, 1);
					}
					if(x > 0 - screen_ofx) {
						fillRectRGB(0 - screen_ofx, y, screen_ofx + x + 2, h, unchecked((int)0xff000000), 0, 1);
					}
					if(x + w < 720 + screen_ofx) {
						fillRectRGB(x + w - 2, y, 720 + screen_ofx - (x + w - 2), h, unchecked((int)0xff000000), 0, 1);
					}
					SprReqSub(shared_data.all_img[9], x, y, -1, -1, -1, -1, 0, 0, dest_zoom, dest_zoom, 0, -1, 0, 100, 100);
				}
			}
		}
	}
	
	//現在いる地域名を参照する地域を検索
	private int map_name_floor_chk(GameLib app, int place)
	{
		int ret = -1;
		
		// place is 1-based. It returns place-1 only when that table row starts with a non-zero
		// value, and -1 otherwise.
		if(place > 0 && map_floor_tbl[place - 1][0] != 0) {//0はスキップ
			ret = place - 1;
		}
		
		return ret;
	}
	
	//Twitter投稿リクエスト
	private void twitter_req(GameLib app, int mode)
	{
		// The request is only made when the setting at sys_save[72] is non-zero. It resets the
		// request state and selection.
		if (app.sys_save[72] != 0) {
			twitter_req_mode = mode;
			twitter_req_stat = 1;
			twitter_req_time = 0;
			twitter_sel_idx = 0;
			app.not_flip_cnt = 1;
		}
	}
}
