/*
 * Runs a share-to-Twitter prompt, a once-per-day date check, the map loading coroutine and the
 * data file download and hash checks. twitter_ctrl moves twitter_req_stat from 1 (opening
 * animation) to 2 (choice) and back to 0, twitter_draw draws whichever state is current, and
 * twitter_url_req opens the finished tweet in the browser. coroutine_map_res_read rebuilds map
 * graphics, scenario data, scroll views and per-map flags in steps, freeing memory and yielding a
 * frame between steps. The download coroutines write files under the storage path and report
 * through data_download_progress_add (0–100) and data_download_end_flg (1 success, 2 network or
 * size error, 3 write error).
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Collections;

public partial class gameSystem{

	/// <summary>
	/// Called each frame while the prompt is up; all pad state is cleared on exit so input never
	/// reaches the game beneath it.
	/// </summary>
	void twitter_ctrl(GameLib app){
		int i,flg=0,key=0;
		string url;
		string url2;
		string[] yen_str_tbl={"１０００００００","５０００００００","１００００００００","５００００００００",};
		int[] shin_tbl={5,5,10,20,};

		// Key sprites are hidden only outside a menu, and the same condition restores them when
		// the prompt closes.
		if(app.mnuFlg==0){
			shared_data.key_spr_not_draw=1;
		}

		switch(twitter_req_stat){
		case 1:
			twitter_req_time++;
			if(twitter_req_time>=5){
				twitter_req_stat=2;
			}
			break;

		case 2:
			// A trigger in the 49152 mask, with none of the 1225 bits held, picks the button under
			// the touch through get_sc_key_idx and counts as a confirm.
			if((app.joyCnt&1225L)==0
			 &&(app.joyTrg&49152L)!=0){
				twitter_sel_idx=get_sc_key_idx(app.joyTrg&49152L);
				flg=1;
			}
			// Cancel wins over everything, including a touch confirm in the same frame, because
			// flg is still 1 and index 0 is not checked here.
			if((app.joyTrg&_KEY_DIR_SOFT1)!=0){			//やめる
				snd_req_sub(app,KEY_DIR_1,1);
				flg=1;
			}else if((app.joyTrg&_KEY_DIR_SELECT)!=0 || flg!=0){	//つぶやく
				snd_req_sub(app,14,1);
				flg=1;
				// Index 1 is the "つぶやく" button in twitter_draw's sel_str, so only it leads to a
				// tweet (flg 2).
				if(twitter_sel_idx!=0){
					flg=2;
				}
			}else if((app.joyCnt & 9L)!=0){
				snd_req_sub(app,KEY_DIR_SC_DN,1);
				// Toggles between the two buttons: (0+1)&1 = 1 and (1+1)&1 = 0.
				twitter_sel_idx=(twitter_sel_idx+1)&1;
			}
			if(flg>=1){
				twitter_req_stat=0;
				if(app.mnuFlg==0){
					shared_data.key_spr_not_draw=0;
				}
				if(flg==2){
					// daily_chk with mode 1 both tests and stamps today's date, so the 10 points
					// come with the first tweet of the day only, while the analytics event and the
					// tweet happen every time.
					if(twitter_req_mode==0){
						if(daily_chk(app,1)!=0){
							kakin_point_add(app,10);
						}
						analytics_send_idx(app,93,(long)1);
						url=string.Format("【ドラゴンシンカー】現在{0}を冒険中です。",map_str[app.scr_hensu[260]]);
						twitter_url_req(app,new string[]{url,"エンディングまで遊べる無料版も好評配信中！ #PRIRITEC #ドラゴンシンカー "});
					}else if(twitter_req_mode==1 || twitter_req_mode==2){
						analytics_send_idx(app,95,(long)1);
						kakin_point_add(app,10);
						// Modes 1 and 2 read gatya_rare_str_tbl at mode+1, so mode 1 uses entry 2
						// and mode 2 entry 3.
						url=string.Format("【ドラゴンシンカー】うんだめしで{0}が当たりました！",gatya_rare_str_tbl[twitter_req_mode-1+2]);
						twitter_url_req(app,new string[]{url,"エンディングまで遊べる無料版も好評配信中！ #PRIRITEC #ドラゴンシンカー "});
					}else if(twitter_req_mode==3){
						analytics_send_idx(app,95,(long)1);
						// Points scale with the win count: 3 wins give 30, matching the figure
						// twitter_draw shows.
						kakin_point_add(app,10*app.gatya_rare_cnt);
						url=string.Format("【ドラゴンシンカー】うんだめしで、１等・２等が合わせて{0}回、当たりました！",get_str_large_num(app,app.gatya_rare_cnt,1));
						twitter_url_req(app,new string[]{url,"エンディングまで遊べる無料版も好評配信中！ #PRIRITEC #ドラゴンシンカー "});
					}else if(twitter_req_mode>=4 && twitter_req_mode<=7){
					}
				}else{
					if(twitter_req_mode>=4 && twitter_req_mode<=7){
						// Declining in modes 4–7 clears one flag each, mode 4 clearing
						// scr_flg[223] through mode 7 clearing scr_flg[226].
						app.scr_flg[223+(twitter_req_mode-4)]=0;
					}
				}
			}

			break;
		}
		app.joy=0;
		app.joyTrg=0;
		app.joyOld=0;
		app.joyCnt=0;
		app.joyCntPad=0;
		app.joyCntPadCnt=0;
		app.joy_wait=0;
		app.joy_mem=0;
		app.joyNowTrg=0;
		app.joyPad=0;
	}

	/// <summary>
	/// Draws the same states twitter_ctrl advances, so it must read twitter_req_stat and
	/// twitter_req_time after they are updated.
	/// </summary>
	void twitter_draw(GameLib app){
		int i,j,k,l,clr;
		string str;
		string[] sel_str={"やめる","つぶやく",};

		string[] yen_str_tbl={"１０００００００","５０００００００","１００００００００","５００００００００",};
		int[] shin_tbl={5,5,10,20,};

		switch(twitter_req_stat){
		case 1:
			if(twitter_req_time<5){
				// The window grows 20% a frame about the point (360,240); at time 2 it is x 220, y
				// 164, 280 by 152, and the full size 10,50,700,380 is where time 5 would land.
				window_draw(app,360-350*twitter_req_time*20/100,240-190*twitter_req_time*20/100,700*twitter_req_time*20/100,380*twitter_req_time*20/100,1,0,100);
			}else{
				window_draw(app,10,50,700,380,128,2,100);
			}
			break;
		case 2:
			window_draw(app,10,50,700,380,1,0,100);

			__setColor(app,0x00ffffff);
			setShadowColor(app,0x00000000);

			// Text lines start at y 70 and step by 28 pixels, all centred on x 360.
			i=70;
			if(twitter_req_mode==0){
				drawString_sub(app,(string)"Twitterで冒険の内容を皆とシェアしてみませんか？",720/2,i,9);
				drawString_sub(app,(string)"メニューからのツイートで、便利なアイテムを購入できる",720/2,i+28*2,9);
				drawString_sub(app,(string)"ＤＲＰ（ドラゴンポイント）が",720/2,i+42*2,9);
				drawString_sub(app,(string)"1日１０ポイントもらえます！",720/2,i+56*2,9);
			}else if(twitter_req_mode==1 || twitter_req_mode==2){
				drawString_sub(app,(string)"おめでとうございます！",720/2,i,9);
				str=string.Format("うんだめしで{0}が当たりました！",gatya_rare_str_tbl[twitter_req_mode-1+2]);
				drawString_sub(app,(string)str,720/2,i+14*2,9);
				drawString_sub(app,(string)"結果をツイートする事で、便利アイテムを購入できる",720/2,i+42*2,9);
				drawString_sub(app,(string)"ＤＲＰ（ドラゴンポイント）が１０Ｐ貰えます！",720/2,i+56*2,9);
			}else if(twitter_req_mode==3){
				drawString_sub(app,(string)"おめでとうございます！",720/2,i,9);
				str=string.Format("１等・２等が合わせて{0}回、当たりました！",get_str_large_num(app,app.gatya_rare_cnt,1));
				drawString_sub(app,(string)str,720/2,i+14*2,9);
				drawString_sub(app,(string)"結果をツイートする事で、便利アイテムを購入できる",720/2,i+42*2,9);
				// Shows gatya_rare_cnt*10 so the promised points equal what twitter_ctrl adds on
				// tweeting.
				str=string.Format("ＤＲＰ（ドラゴンポイント）が{0}Ｐ貰えます！",get_str_large_num(app,app.gatya_rare_cnt*10,1));
				drawString_sub(app,(string)str,720/2,i+56*2,9);
			}else if(twitter_req_mode>=4 && twitter_req_mode<=7){

			}
			drawString_sub(app,(string)"※ツイッター連携を使用しない場合、オプション画面で",720/2,i+84*2,9);
			drawString_sub(app,(string)"設定を切り替えられます。",720/2,i+98*2,9);

			// Button i is drawn at y 308+(1-i)*60, so "つぶやく" (i=1) sits at 308 above "やめる" at 368.
			for(i=0;i<2;i++){
				// Colour is reset each pass so the yellow of a highlighted button does not carry
				// to the next one.
				__setColor(app,0x00ffffff);
				j=1;
				k=0x0004;
				l=100;
				// The cursor highlight (flag 0x4000 and yellow) appears only when
				// sys_save[KEY_DIR_17] is nonzero.
				if(i==twitter_sel_idx && app.sys_save[KEY_DIR_17]!=0){
					k|=0x4000;
					__setColor(app,0x00ffff00);
				}
				draw_win_cur_area(app,203,308+(1-i)*60,314,48,k,j,l,(long)(14+i));
				drawString_sub(app,(string)sel_str[i],720/2,308+(1-i)*60+12,9);
			}

			menu_ckpt_item_draw(app,0,644,414,2,0,8);

			break;
		}
	}

	/// <summary>
	/// Each part is URL-escaped and joined by "%0a", an escaped line feed, so each part becomes its
	/// own line of the tweet text.
	/// </summary>
	void twitter_url_req(GameLib app,params string[] para){
		string url="https://twitter.com/intent/tweet?&text={0}";
		System.Text.StringBuilder sb=new System.Text.StringBuilder();
		string main_str;

		for(int i=0;i<para.Length;i++){
			if(i>0){
				sb.Append("%0a");
			}
			sb.Append(WWW.EscapeURL(para[i]));
		}

		// The share link is chosen by the japan flag and appended straight after the last part
		// with no separator, so the last part should end in a space.
		if(japan){
			sb.Append(WWW.EscapeURL("http://share.example/j/jF6gL"));
		}else{
			sb.Append(WWW.EscapeURL("http://share.example/j/eF6gL"));
		}
		main_str=string.Format(url,sb.ToString());
		Application.OpenURL(main_str);
	}

	//デイリーチェック
	//戻り値 1:１日経過した　0:１日経過していない
	int daily_chk(GameLib app,int mode){
		int now_y,now_m,now_d;
		int old_y,old_m,old_d;
		int flg=0;

		// Uses local time, so the day boundary follows the device clock and time zone.
		System.DateTime d=System.DateTime.Now;
		now_y=d.Year;
		now_m=d.Month;
		now_d=d.Day;

		// The year is stored as two bytes at offset 73, with month and day in single bytes at 75
		// and 76.
		old_y=bdat_get(app,app.sys_save,73,2);	//year %65536
		old_m=app.sys_save[75];					//month
		old_d=app.sys_save[76];					//day

		// A stored year of 0 means no date was ever saved, which counts as a day elapsed.
		if(old_y!=0){
			System.DateTime old=new System.DateTime(old_y,old_m,old_d);
			System.TimeSpan span=(d-old);
			// The stored date is taken at midnight, so any time on a later calendar day gives Days
			// ≥ 1; stored day 5 and now day 6 at 00:10 gives 1 day 10 minutes.
			if(span.Days>=1){
				flg=1;
			}
		}else{
			flg=1;
		}

		// Mode 0 only asks; any other mode also records today and saves sys_save at once.
		if(flg!=0 && mode!=0){
			bdat_set(app,app.sys_save,73,(short)(now_y&0xffff),2);
			app.sys_save[75]=(sbyte)now_m;
			app.sys_save[76]=(sbyte)now_d;
			data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);
		}
		return flg;
	}

	// マップ情報の読み込み
	public IEnumerator coroutine_map_res_read(GameLib app){

		// Loading waits until neither interstitial flag is set, checking once a frame.
		while(admob_show_interstitial_flg!=0 || cb_show_interstitial_flg!=0){
			if(admob_show_interstitial_flg==0 && cb_show_interstitial_flg==0){
				break;
			}
			yield return 0;
		}

		// The collect, wait for finalizers, collect, unload, yield sequence repeats between steps
		// so each heavy load starts with freed memory and the work is spread across frames.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		// Graphics are reloaded only in phase 1; phase 2 skips to the scenario and scroll setup.
		if(coroutine_pha==1){
			// Map images and the enemy table reload only when field or plane differs from what is
			// loaded; otherwise only the fonts are rebuilt, and only if map_op_del_flg is set.
			if(app.fldNum != app.scr_hensu[299] || app.plaNum != app.scr_hensu[300]){
				if(app.scr_hensu[299] <= 0){	// 地表
					// Ceiling division into 64-pixel cells: a 720 by 480 screen gives 12 by 8
					// cells.
					app.map_put_size_x = (short)((screen_width+64-1)/64);
					app.map_put_size_y = (short)((screen_height+64-1)/64);
					app.map_cel_size   = 64;
					app.map_cel_line_x = (short)((screen_width+64-1)/64); // 2^nじゃなきゃだめ
					app.mini_map_put_size_x = (short)24;
					app.mini_map_put_size_y = (short)24;
				}else{							// ダンジョン
					app.map_put_size_x = (short)((screen_width+64-1)/64);
					app.map_put_size_y = (short)((screen_height+64-1)/64);
					app.map_cel_size   = 64;
					app.map_cel_line_x = (short)((screen_width+64-1)/64);
					app.mini_map_put_size_x = (short)48;
					app.mini_map_put_size_y = (short)48;
				}
				mov_yuka_chk_init(app);
				app.enco_chk_flg = 0;

				gctrl_map_png_set(app,app.scr_hensu[299], app.scr_hensu[300]);
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				System.GC.Collect();
				Resources.UnloadUnusedAssets();
				yield return 0;

				map_emy_tbl_get(app,app.scr_hensu[299], app.scr_hensu[300]);

				// The loaded field and plane are recorded after their data is in place, which is
				// what lets the check above skip the reload next time.
				app.fldNum = (sbyte)app.scr_hensu[299];
				app.plaNum = (sbyte)app.scr_hensu[300];

				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				System.GC.Collect();
				Resources.UnloadUnusedAssets();
				yield return 0;

				if(app.scr_hensu[299] <= 0){	// 地表
					char_font_set(app,32);
				}else{							// ダンジョン
					char_font_set(app,64);
				}
				app.map_op_del_flg=false;
			}else if(app.map_op_del_flg){
				if(app.scr_hensu[299] <= 0){	// 地表
					char_font_set(app,32);
				}else{							// ダンジョン
					char_font_set(app,64);
				}
				app.map_op_del_flg=false;
			}

			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;

			// Each image slot is filled from a named set, at most three per frame before the next
			// memory release.
			image_ptn_set_name_png(app, (String)("set"),  0, null, ((-1)),  2,KEY_ALL_WORK_IDX);
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;

			image_ptn_set_name_png(app, (String)("set1"), 12, null, ((-1)),  20,KEY_ALL_WORK_IDX);
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;

			image_ptn_set_name_png(app, (String)("set1"), 13, null, ((-1)), 85,KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, (String)("set1"), 14, null, ((-1)), 86,KEY_ALL_WORK_IDX);
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;

			image_ptn_set_name_png(app, (String)("set1"), 15, null, ((-1)), 87,KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, (String)("set1"), 16, null, ((-1)), 88,KEY_ALL_WORK_IDX);
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;

			image_ptn_set_name_png(app, (String)("set1"), 58, null, ((-1)), 89,KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, (String)("set1"), 59, null, ((-1)), 90,KEY_ALL_WORK_IDX);
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;

			image_ptn_set_name_png(app, (String)("set1"), 60, null,((-1)), 91,KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, (String)("set1"), 61, null, ((-1)), 92,KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, (String)("set1"), 62, null, ((-1)), 93,KEY_ALL_WORK_IDX);
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;

			map_chr_img_set2(app, app.scr_hensu[299]);
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
		}
		coroutine_pha=2;

		// Packs field and plane as field*4+plane, e.g. field 2 plane 1 gives 9.
		app.mapNum = (app.scr_hensu[299]<<2)+app.scr_hensu[300];
		gctrl_gchr_init(app);
		gchr_init(app);
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;

		// The shared scenario file "mstr_000" is read into scr_data first.
		string buff=string.Format("{0}_{1:000}", "mstr", 0);
		int scr_size=file_read(buff,app.scr_data,0,app.scr_data.Length);

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;

		// The map's own file, "mstr_" plus the field+1 in three digits (field 2 gives "mstr_003"),
		// is appended at scr_size so scr_init parses both as one block.
		buff=string.Format("{0}_{1:000}","mstr",app.scr_hensu[299]+1);
		scr_size+=file_read(buff,app.scr_data,scr_size,app.scr_data.Length);
		scr_init(app, 0, scr_size);	// シナリオデータ解析初期化
		app.scr_hensu[0] = 3;	// マップシナリオ中

		effect_work_init();		// エフェクトワーク初期化
		app.air_ship_ofy=0;
		app.air_ship_addy=0;
		// 飛空艇作成
		if(app.scr_flg[62]!=0){
			if(app.scr_hensu[299]<=0){
				app.air_ship_ofy=96;
				app.scr_flg[62]=0;
				app.scr_flg[KEY_DIR_23]=(sbyte)airship_typ_get(app);
				app.scr_flg[58]=0;

				if(app.scr_flg[KEY_DIR_ANA_ALL4]==3){
					efe_set(app,11,4,360,240,0);
					app.scr_flg[KEY_DIR_ANA_ALL4]=0;
				}
			}
		}
		// On continue, airship types 2 and 5 keep the 96 offset, and a nonzero scr_flg[60] cancels
		// the map name display; this must run before scr_flg[60] is cleared further down.
		if(app.continue_flg!=0){
			if(app.scr_flg[KEY_DIR_23]==2 || app.scr_flg[KEY_DIR_23]==5){
				app.air_ship_ofy=96;
			}
			if(app.scr_flg[60]!=0){
				app.map_name_cancel=1;
			}
		}

		// アンワチェックルーチンの初期化
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		// A fresh entry clears scr_hensu[100] up to KEY_DIR_6 entries, keeping the first two when
		// niku_reset_cancel_flg is set; that flag is cleared near the end, so it applies to one
		// load.
		if(app.continue_flg==0){
			int i;
			for(i=0; i<KEY_DIR_6; ++i){
				if(app.niku_reset_cancel_flg!=0 && i<2)continue;
				app.scr_hensu[100 + i] = 0;  // no regist
			}
			app.encounter_init_flg=1;
			app.scr_hensu[763]=0;		//ハンター追跡モード解除

			sp_chr_init(app);
		}else{
			// On continue, when 310 and 1094 are zero and 1106 is 0–3, 310 gets a random value
			// from 1 to 4 via srnd%4+1.
			if(app.scr_hensu[310]==0 && app.scr_hensu[1094]==0 && (app.scr_hensu[1106]>=0 && app.scr_hensu[1106]+1<5)){
				app.scr_hensu[310]=(short)((srnd(app)%4)+1);
			}
		}

		// 初期化,操作キー閉じる
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		app.scr_hensu[261]=0;
		app.mnuFlg=0;						// メニューフラグ
		app.selMnu=0;
		app.map_rewrite_flg=1;
		app.joy_wait=8;
		app.map_effect_mode=0;

		app.null_parts_map_num=app.scr_hensu[299];

		int idx=app.scr_hensu[300];
		app.OldmapNum = app.mapNum;
		// Only the low four bits of the plane select the pattern tables, so plane 18 uses 2.
		idx&=15;
		gctrl_map_ptn_tbl_get(app,app.scr_hensu[299],idx);	// マップパターンの取得
		map_ex_ptn_tbl_get(app,app.scr_hensu[299],idx);		// エキストラパターンの取得

		app.scr_min_x=app.scr_min_y=0;
		app.scr_max_x=app.map_size_x*USER_KEY_BUTTON_MAX;
		app.scr_max_y=app.map_size_y*USER_KEY_BUTTON_MAX;

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;

		// With scr_hensu[290] zero one view covers the screen; otherwise two half-width views sit
		// side by side, each with (cells+1)/2 columns, e.g. 12 cells give 6, and the second starts
		// at x screen_width/2.
		if(app.scr_hensu[290]==0){
			gctrl_v2_scr_data_set(app,0,app.scr_hensu[3701],0,0,
						(short)((screen_width+64-1)/64),
						(short)((screen_height+64-1)/64),
						screen_width,
						screen_height);
			gctrl_v2_scr_stop_set(app,0,app.scr_min_x,app.scr_min_y,app.scr_max_x,app.scr_max_y);
		}else{
			v2_scr_cnt_set(app,1);
			gctrl_v2_scr_data_set(app,0,0,0,0,
						(short)(((screen_width+64-1)/64+1)/2),
						(short)((screen_height+64-1)/64),
						screen_width/2,
						screen_height);
			gctrl_v2_scr_stop_set(app,0,app.scr_min_x,app.scr_min_y,app.scr_max_x,app.scr_max_y);

			gctrl_v2_scr_data_set(app,1,1,screen_width/2,0,
						(short)(((screen_width+64-1)/64+1)/2),
						(short)((screen_height+64-1)/64),
						screen_width/2,
						screen_height);
			gctrl_v2_scr_stop_set(app,1,app.scr_min_x,app.scr_min_y,app.scr_max_x,app.scr_max_y);
		}
		gctrl_v2_scr_push(app,0);
		gctrl_map_height_get(app,app.scr_hensu[299],idx);	// マップ高さ設定

		// マップ停止データの取得
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		gctrl_map_stop_get(app,app.scr_hensu[299],idx);

		gctrl_map_worp_get(app,app.scr_hensu[299],idx);			// ワープポイントの取得

		// スクロールの頭出し
		app.map_scroll_hosei_flg=1;								// スクロール最初へ移動
		// Copies scr_flg[60] into scr_flg[59] as 0→0, 1→1 and any other value→3, then clears 60 so
		// it acts once.
		if(app.scr_flg[60]==0){
			app.scr_flg[59]=0;
		}else{
			if(app.scr_flg[60]==1){
				app.scr_flg[59]=1;
			}else{
				app.scr_flg[59]=3;
			}
			app.scr_flg[60]=0;
		}
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;

		// 地名
		app.scr_btl_field=-1;
		map_name_chk(app,app.scr_hensu[260]);
		app.map_name_floor_flg=map_name_floor_chk(app,app.scr_hensu[260]);		// 地名フォントの設定

		// Any value of 2 or more fires the effect here; the airship step earlier handled only 3
		// and already cleared it.
		if(app.scr_flg[KEY_DIR_ANA_ALL4]>=2){
			efe_set(app,11,4,360,240,0);
			app.scr_flg[KEY_DIR_ANA_ALL4]=0;
		}
		// 特殊マップのチェック
		if(map_escape_tbl[app.scr_hensu[260]][0]!=9999){
			// scr_hensu[268] is reset on every map whose map_escape_tbl entry starts with anything
			// other than 9999.
			app.scr_hensu[268]=0;
		}

		app.niku_reset_cancel_flg=0;

		btl_wait_jyoken_reset(app);
		btl_eve_work_init(app);
		cock_half_wait_init(app);
		map_top_obj_init(app);

		// Phase 0 marks loading as finished.
		coroutine_pha=0;
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();

		// Negative counters are clamped to zero.
		if(app.scr_hensu[1094]<0){
			app.scr_hensu[1094]=0;
		}
		if(app.scr_hensu[1096]<0){
			app.scr_hensu[1096]=0;
		}
	}

	public IEnumerator coroutine_data_download(GameLib app){

		String url="http://downloads.example/apk_files/AD01000000/";

		String path;
		// Files go to the SD card path when storage_mode is 1, otherwise to internal memory.
		if(storage_mode==1){
			path=sdcard_path;
		}else{
			path=mem_path;
		}

		// The remote name uses dl_fname, the local one "data", both with a two-digit number from
		// data_download_tbl; entry 7 gives "data07_hs.bin".
		String fname=string.Format("{0}{1, 2:d2}_hs.bin" ,dl_fname,data_download_tbl[data_download_idx]);
		String local_fname=string.Format("{0}{1, 2:d2}_hs.bin" ,"data",data_download_tbl[data_download_idx]);
					
		WWW www = new WWW(url+fname);
		yield return www;

		// データチェック
		if(www.error==null){
			down_file_write(path+local_fname,www.bytes);
			// down_file_write sets the flag to 1 only when the hash file was written, so the main
			// file is fetched only then; a write failure leaves 3.
			if(data_download_end_flg==1){
				data_download_end_flg=0;
				// The main file's extension comes from download_file_ext_tbl by the same number.
				fname=string.Format("{0}{1, 2:d2}.{2}" ,dl_fname,data_download_tbl[data_download_idx],download_file_ext_tbl[data_download_tbl[data_download_idx]]);
				local_fname=string.Format("{0}{1, 2:d2}.{2}" ,"data",data_download_tbl[data_download_idx],download_file_ext_tbl[data_download_tbl[data_download_idx]]);
				www = new WWW(url+fname);
				while(!www.isDone){
					if(www.error==null){
						// Progress is stored as 0–100 while the request runs, skipping frames that
						// report an error.
						data_download_progress_add=(short)(www.progress*100);
					}
					yield return 0;
				}
				if(www.error==null){
					data_download_progress_add=(short)(www.progress*100);
				}

				yield return www;

				if(www.error==null){
					data_download_progress_add=100;
					// 100 stays on screen for one frame before the write, which sets 1 or 3.
					yield return 0;
					down_file_write(path+local_fname,www.bytes);
				}else{
					data_download_end_flg=2;
					data_download_progress_add=0;
				}
			}else{
				data_download_end_flg=3;
				data_download_progress_add=0;
			}
		}else{
			data_download_end_flg=2;
			data_download_progress_add=0;
		}
		www.Dispose();
		www=null;
	}

	/// <summary>
	/// Uses data_download_idx itself as the file number, not an entry of data_download_tbl.
	/// </summary>
	public IEnumerator coroutine_data_chk(GameLib app){

		String url="http://downloads.example/apk_files/AD01000000/";

		String fname=string.Format("{0}{1, 2:d2}_hs.bin" ,dl_fname,data_download_idx);
		String local_fname=string.Format("{0}{1, 2:d2}_hs.bin" ,"data",data_download_idx);
					
		WWW www = new WWW(url+fname);
		while(!www.isDone){
			if(www.error==null){
				data_download_progress_add=(short)(www.progress*100);
			}
			yield return 0;
		}
		if(www.error==null){
			data_download_progress_add=(short)(www.progress*100);
		}

		yield return www;

		// データチェック
		if(www.error==null){
			data_download_progress_add=100;
			yield return 0;
			String path;
			if(storage_mode==1){
				path=sdcard_path;
			}else{
				path=mem_path;
			}
			// Only a 16-byte reply, the size of an MD5 digest, is kept; any other size reports 2.
			if(www.bytes.Length==16){
				ver_file_write(path+local_fname,www.bytes);
			}else{
				data_download_end_flg=2;
				data_download_progress_add=0;
			}
		}else{
			data_download_end_flg=2;
			data_download_progress_add=0;
		}
		www.Dispose();
		www=null;
	}

	void down_file_write(string path,byte[] data){
		try{
			System.IO.File.WriteAllBytes(path,data);
			data_download_end_flg=1;
		}catch (System.Exception e) {
			data_download_end_flg=3;
		}
	}

	/// <summary>
	/// Sets the flag to 1 and leaves the file unchanged when the stored bytes match the new ones
	/// over the stored length; it rewrites when a byte differs or the stored file is longer than
	/// 16.
	/// </summary>
	void ver_file_write(string path,byte[] data){
		byte[] old_data=null;

		try{
			old_data=System.IO.File.ReadAllBytes(path);
			int i;
			for(i=0;i<old_data.Length;i++){
				if(i>=16 || old_data[i]!=data[i]){
					i=9999;
					break;
				}
			}
			data_download_end_flg=1;
			if(i==9999){
				System.IO.File.WriteAllBytes(path,data);
			}
		}catch (System.Exception e) {
			// A null old_data means the read failed, taken as no file yet, so a fresh write is
			// tried; a failure after a successful read reports 3.
			if(old_data==null){
				try{
					System.IO.File.WriteAllBytes(path,data);
					data_download_end_flg=1;
				}catch (System.Exception e2) {
					data_download_end_flg=3;
				}
			}else{
				data_download_end_flg=3;
			}
		}
	}

	/// <summary>
	/// True when both files exist and the MD5 of fname matches the first 16 bytes of fname_hs; with
	/// data_download_hash_chk_flg set, existence alone gives true, and a short or unreadable hash
	/// file gives false.
	/// </summary>
	bool chk_md5(string fname,string fname_hs){
		bool rt=false;
		if(System.IO.File.Exists(fname)){
		  if(System.IO.File.Exists(fname_hs)){
			if(data_download_hash_chk_flg==0){
				try{
					int i;
					byte[] data=System.IO.File.ReadAllBytes(fname);
					byte[] data_hs=System.IO.File.ReadAllBytes(fname_hs);
					System.Security.Cryptography.MD5CryptoServiceProvider md5es = new System.Security.Cryptography.MD5CryptoServiceProvider();
					byte[] hash_data = md5es.ComputeHash(data);
					rt=true;
					for(i=0;i<hash_data.Length;i++){
						if(data_hs[i]!=hash_data[i]){
							rt=false;
							break;
						}
					}
				}catch (System.Exception e) {
					rt=false;
				}
			}else{
				rt=true;
			}
		  }
		}
		return rt;
	}

	int get_all_data_download_max(){
		int rt;
		rt=data_download_max;
		return rt;
	}

	int get_all_data_download_idx(int mode){
		int rt;
		rt=data_download_idx;
		return rt;
	}

	void get_kakin_event_flg(GameLib app){
	}

	void set_kakin_event_flg(GameLib app){
	}

	/// <summary>
	/// Deletes the map image slots; phases KEY_DIR_SC_DN and KEY_DIR_27 also drop the slots filled
	/// by coroutine_map_res_read, such as 58–62, and KEY_DIR_27 also drops slots 1 and 2.
	/// </summary>
	public  void  map_img_free(GameLib app){
		image_delete(app,KEY_DIR_25);
		image_delete(app,KEY_DIR_31);
		image_delete(app,KEY_DIR_ANA_ALL3);
		image_delete(app,KEY_DIR_30);
		image_delete(app,KEY_DIR_ANA_ALL4);
		image_delete(app,KEY_DIR_24);
		if(app.gamPha==KEY_DIR_SC_DN){
			app_image_delate(app);
		}
		image_delete(app,KEY_DIR_21);
		image_delete(app,KEY_DIR_22);
		image_delete(app,KEY_DIR_MENU);
		image_delete(app,KEY_DIR_ASTER);
		image_delete(app,KEY_SENSOR_INIT);
		image_delete(app,KEY_DIR_ALL);
		image_delete(app,KEY_DIR_MAX);

		if(app.gamPha==KEY_DIR_SC_DN || app.gamPha==KEY_DIR_27){
			image_delete(app, 0);
			image_delete(app, KEY_DIR_SC_UP);
			image_delete(app, KEY_DIR_SC_DN);
			image_delete(app, 14);
			image_delete(app, KEY_DIR_1);
			image_delete(app, KEY_DIR_2);
			image_delete(app,58);
			image_delete(app,59);
			image_delete(app,60);
			image_delete(app,61);
			image_delete(app,62);
			image_delete(app,11);
			image_delete(app, KEY_DIR_MOVE);
			image_delete(app,9);
			image_delete(app,KEY_DIR_ANA_ALL2);
			image_delete(app,KEY_DIR_ANA_ALL);
			image_delete(app,57);
			if(app.gamPha==KEY_DIR_27){
				image_delete(app, 1);
				image_delete(app, 2);
			}
		}

		// Unloads both font textures and clears their tex_tbl entries 0xc6 and 0xc7 so no stale
		// reference remains.
		for(int i=0;i<2;i++){
			Resources.UnloadAsset(tex_font_res[i]);
			tex_font_res[i]=null;
			tex_tbl[0xc6+i]=null;
		}

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}

}
