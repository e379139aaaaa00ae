using System;
using System.Collections.Generic;
using UnityEngine;

// プラットフォーム関連（課金・広告・アナリティクス・ゲームセンター・サウンド設定）
public partial class gameSystem
{
	//=========================================================================
	// サウンド
	//=========================================================================
	public int snd_on_mem = -1;		// last sound on/off state seen by snd_on_off_chk

	// The map's music: #BGM 98 names it bk_bgm ("the BGM fitting the place").
	public void map_bgm_req_set(GameLib app)
	{
		if (shared_data.not_chg_bgm != 0)
		{
			return;
		}
		bgm_req(app, app.bk_bgm);
	}

	// Follows a change of the music setting: off stops the music, on starts the last one again.
	public void snd_on_off_chk(GameLib app)
	{
		int on = (app.sys_save[2] != 0 && app.sys_save[KEY_DIR_6] == 0) ? 1 : 0;
		if (on == snd_on_mem)
		{
			return;
		}
		if (snd_on_mem != -1)
		{
			if (on == 0)
			{
				Slb.SndDrv.se_stop(Slb.AudioTable.CH_BGM);
			}
			else if (shared_data.bgm_no > 0)
			{
				bgm_req(app, shared_data.bgm_no);
			}
		}
		snd_on_mem = on;
	}

	// Levels of music, effects and voice from sys_save[2], [26], [27] (0..100).
	public void snd_vol_chg(GameLib app)
	{
		Slb.SndDrv.vol_set(app.sys_save[2] / 100.0f, app.sys_save[KEY_DIR_12] / 100.0f, app.sys_save[KEY_DIR_13] / 100.0f);
	}

	// Volume bar: val of max, wd wide, frame and dark back then the filled part.
	public void vol_gage_draw(GameLib app, int val, int max, int x, int y, int wd)
	{
		int ht = 12;
		if (max <= 0)
		{
			max = 1;
		}
		if (val < 0) val = 0;
		if (val > max) val = max;
		fillRectRGB(x - 2, y - 2, wd + 4, ht + 4, unchecked((int)0xFFFFFFFF), 0, 1);
		fillRectRGB(x, y, wd, ht, unchecked((int)0xFF202020), 0, 1);
		if (val > 0)
		{
			fillRectRGB(x, y, wd * val / max, ht, unchecked((int)0xFFFFD000), 0, 1);
		}
	}

	//=========================================================================
	// 広告・課金・ネットワーク関連ワーク
	//=========================================================================
	public int ad_banner_request_cancel;
	public int ad_banner_stat;		// 0 hidden, 1 requested (shown by ad_banner_show), 2 shown
	public int ad_banner_pos;
	public int admob_cancel_item_buy_chk;
	public int admob_show_interstitial_flg;
	public static string[] ama_key;
	public string ama_key_str;
	public string ama_key_str_back;
	public int btl_ad_banner_show_flg;
	public int cb_show_interstitial_flg;
	public static string[] cgi_tbl;
	public int coroutine_make_flg;
	public int coroutine_pha;
	public int daily_bonus_flg;
	// データダウンロード（全データは Resources にあるので対象なし）
	public int data_download_end_flg;
	public int data_download_hash_chk_flg;
	public int data_download_idx;
	public int data_download_max = 0;
	public short data_download_progress_add;
	public int[] data_download_tbl = new int[0];
	public string[][] data_in_bundle_tbl = new string[0][];
	public string dl_fname = "data";
	public string[] download_file_ext_tbl = new string[0];
	public int game_synch_timer;
	public int game_synch_timer_old;
	public int interstitial_request_cancel_flg;
	public int interstitial_request_end_flg;
	public int interstitial_request_flg;
	public int interstitial_request_wait;
	public int ios_btag_scut_flg;
	public int ios_flg;
	public int ios_save_scut_flg;
	public int kakin_ans_flg;
	public int kakin_cancel_flg;
	public static short[,] kakin_item_para;
	public bool kakin_point_henkou;
	public int kakin_req_flg;		// 6 buy, 7 point check, 8 waiting for the billing dialog
	public string model_name;
	public float movie_loop_cnt;
	public static string[] nor_ama_key;
	public int otoiawase_wait;
	public string pack_name;
	public int show_interstitial_end_flg;
	public int twitter_button_flg;
	public int twitter_req_mode;
	public int twitter_req_stat;
	public int twitter_req_time;
	public int twitter_sel_idx;
	public string ver_str;
	public int xplay_chk_cnt;
	public int xplay_flg;

	// 攻略／お問い合わせページ
	public string otoiawase_url = "http://www.game-server.example/support/";

	//=========================================================================
	// 不正コピーチェック
	//=========================================================================
	// 1 when the platform cannot vouch for this install (the game then takes its crack_flg path).
	public int crack_chk()
	{
		int ret = 1;
		Binding.exe_plugin_init();
		if (Binding.install_chk() && Binding.package_name == pack_name)
		{
			ret = 0;
		}
		Binding.exe_plugin_end();
		return ret;
	}

	//=========================================================================
	// 広告バナー
	//=========================================================================
	public void ad_banner_request(GameLib app, int pos)
	{
		ad_banner_request(app, pos, 0);
	}

	// mode 0 shows the banner at the next paint; mode 1 only prepares it (kept hidden).
	// No banner while ads are off (sys_save[70]) or the ad-removal item is bought.
	public void ad_banner_request(GameLib app, int pos, int mode)
	{
		if (app.sys_save[70] == 0 || ad_disable_chk())
		{
			return;
		}
		ad_banner_pos = pos;
		if (mode == 0)
		{
			ad_banner_stat = 1;
		}
		else
		{
			ChartboostMain.GetInstance().RequestBanner(pos);
			ChartboostMain.GetInstance().HideBanner();
			ad_banner_stat = 0;
		}
	}

	// Called at the end of every paint.
	public void ad_banner_show(GameLib app)
	{
		if (ad_banner_stat != 1 || ad_banner_request_cancel != 0)
		{
			return;
		}
		if (ad_disable_chk())
		{
			ad_banner_hide(app);
			return;
		}
		ChartboostMain.GetInstance().RequestBanner(ad_banner_pos);
		ad_banner_stat = 2;
	}

	public void ad_banner_hide(GameLib app)
	{
		ChartboostMain.GetInstance().HideBanner();
		ad_banner_stat = 0;
	}

	//=========================================================================
	// アナリティクス
	//=========================================================================
	public static int analytics_item_cnt;
	public static int[] analytics_item_req_idx;
	public static int[] analytics_item_req_val;
	public static int[][] analytics_item_send_idx_tbl;
	public static sbyte[][] analytics_option_mem;
	public static string[][] analytics_send_str;
	public static int code_analytics_value;
	public int code_trophy_num;
	public string analytics_privacy_url = "http://www.game-server.example/privacy/";
	// 起動時の送信許可の質問（７行目にプライバシーポリシーのリンクが入る）
	public string[] analytics_qes_msg_str = {
		"ゲームの改善のため、プレイ状況の統計情報を",
		"送信してもよろしいですか？",
		"個人を特定する情報は送信しません。",
		"",
		"この設定はオプションからいつでも",
		"変更できます。",
		"",
	};
	public string[] analytics_qes_str = { "許可しない", "許可する" };

	public void analytics_init()
	{
		Analytics.enabled = false;
		analytics_item_init();
		for (int i = 0; i < analytics_option_mem.Length; i++)
		{
			analytics_option_mem[i] = new sbyte[] { -1 };
		}
	}

	// The answer to the consent question (sys_save[48], 1 = allowed) turns sending on or off.
	public void analytics_setting(GameLib app)
	{
		Analytics.enabled = app.sys_save[KEY_DIR_SHARP] != 0;
	}

	public void analytics_send_idx(GameLib app, int idx, long val)
	{
		if (idx <= 0 || idx >= analytics_send_str.Length)
		{
			return;
		}
		analytics_send_idx(app, idx, analytics_send_str[idx][2], val);
	}

	// label replaces the row's own label (e.g. the version string for row 63)
	public void analytics_send_idx(GameLib app, int idx, string label, long val)
	{
		if (app.sys_save[KEY_DIR_SHARP] == 0 || idx <= 0 || idx >= analytics_send_str.Length)
		{
			return;
		}
		Analytics.send(analytics_send_str[idx][0], analytics_send_str[idx][1], label, val);
	}

	// Rows whose label holds {0} (enemy_{0}) take num there.
	public void analytics_send_idx_label_num(GameLib app, int idx, long val, int num)
	{
		if (idx <= 0 || idx >= analytics_send_str.Length)
		{
			return;
		}
		analytics_send_idx(app, idx, string.Format(analytics_send_str[idx][2], num), val);
	}

	// Premium shop purchases are gathered in analytics_item_req_idx/val and sent after a save.
	public void analytics_item_init()
	{
		analytics_item_cnt = 0;
		for (int i = 0; i < analytics_item_req_idx.Length; i++)
		{
			analytics_item_req_idx[i] = 0;
			analytics_item_req_val[i] = 0;
		}
	}

	public void analytics_item_send(GameLib app)
	{
		for (int i = 0; i < analytics_item_cnt; i++)
		{
			analytics_send_idx(app, analytics_item_req_idx[i], analytics_item_req_val[i]);
		}
		analytics_item_init();
	}

	// mode 0: level chosen for a new game (rows 84-87), 1: level changed in the options (88-91),
	// sent with the story quest number.
	public void analytics_gameLV_change(GameLib app, int lv, int quest, int mode)
	{
		if (lv < 0 || lv > 3)
		{
			return;
		}
		int idx = (mode == 0) ? 84 : 88;
		analytics_send_idx(app, idx + lv, quest);
	}

	// opt_chg_chk_tbl rows: { sys_save index, first analytics row, choice count, -1 }.
	// A changed option sends the row of its new choice.
	public void analytics_option_change_chk_exec(GameLib app)
	{
		for (int i = 0; i < opt_chg_chk_tbl.Length; i++)
		{
			int[] tbl = opt_chg_chk_tbl[i];
			if (tbl[0] < 0)
			{
				continue;
			}
			sbyte val = app.sys_save[tbl[0]];
			if (analytics_option_mem[i][0] != -1 && analytics_option_mem[i][0] != val && val < tbl[2])
			{
				analytics_send_idx(app, tbl[1] + val, 1L);
			}
			analytics_option_mem[i][0] = val;
		}
	}

	//=========================================================================
	// カウンター・トロフィー（ゲームセンター）
	//=========================================================================
	public int game_center_pha;
	// counters kept as a best record rather than a total
	public static int[] counter_max_tbl = { 1012 };
	// counters sent to the game center by trophy_data_chk(app, -1)
	public static int[] trophy_counter_tbl = { 1005, 1010, 1012, 1037, 1079, 1101, 1103, 1105 };

	// Adds val to the counter at scr_hensu[idx] (two shorts), or keeps the best for record
	// counters, then reports it.
	public void Update_Counter(GameLib app, int idx, int val)
	{
		int now = sint_get(app, app.scr_hensu, idx);
		if (Array.IndexOf(counter_max_tbl, idx) >= 0)
		{
			if (val <= now)
			{
				return;
			}
			now = val;
		}
		else
		{
			now += val;
		}
		if (now > 99999999)
		{
			now = 99999999;
		}
		sint_set(app, app.scr_hensu, idx, now);
		trophy_data_chk(app, idx);
	}

	// Reports a counter to the game center; -1 reports all of them (after a load).
	public void trophy_data_chk(GameLib app, int idx)
	{
		if (idx == -1)
		{
			for (int i = 0; i < trophy_counter_tbl.Length; i++)
			{
				trophy_data_chk(app, trophy_counter_tbl[i]);
			}
			return;
		}
		long val = (idx == 1079) ? slong_get(app, app.scr_hensu, idx) : sint_get(app, app.scr_hensu, idx);
		GameCenter.report_score(idx, val);
	}

	// A trophy set by the story (script code 3997, or directly).
	public void scr_trophy_set(GameLib app, int grp, int no)
	{
		GameCenter.report_achievement(grp, no);
	}

	// Sign-in follows the option (option 0 = sign in).
	public void game_center_ctrl_init(GameLib app)
	{
		game_center_pha = 0;
	}

	// Non-zero while the sign-in takes the frame.
	public int game_center_ctrl(GameLib app)
	{
		switch (game_center_pha)
		{
		case 0:
			game_center_pha = (auto_sign_in_chk() == 0) ? 1 : 9;
			return 0;
		case 1:
			GameCenter.sign_in();
			game_center_pha = 2;
			return 1;
		case 2:
			// the answer came back (signed in or not); the game goes on either way
			game_center_pha = 9;
			return 0;
		}
		return 0;
	}

	//=========================================================================
	// 通知・お知らせ・ＷＥＢ
	//=========================================================================
	public int notify_req_flg;		// 1: the reminders the platform holds are cleared at the next frame
	public int news_window_stat;		// 0 closed, 1 open
	public string news_url = "http://www.game-server.example/news/";

	// At start the reminders left from the last play are cleared.
	public void notify_ctrl_init()
	{
		notify_req_flg = 1;
	}

	// Each frame: a pending clear is handed to the platform once.
	public void notify_ctrl()
	{
		if (notify_req_flg != 0)
		{
			LocalNotification.cancel_all();
			notify_req_flg = 0;
		}
	}

	public void news_window_init()
	{
		news_window_stat = 0;
	}

	// The news page opens in a web view over the title menu when the network is there.
	public void news_window_ctrl()
	{
		if (news_window_stat == 0 && network_act_chk(0))
		{
			NewsView.open(news_url);
			news_window_stat = 1;
		}
	}

	// Leaving the title menu closes it.
	public void news_window_release()
	{
		if (news_window_stat != 0)
		{
			NewsView.close();
		}
		news_window_stat = 0;
	}

	// 攻略／お問い合わせ
	public void otoiawase_req()
	{
		Application.OpenURL(otoiawase_url);
	}

	// url is the app's own link, url_web the same page on the web; the web one is opened.
	public void jump_web_page2(string url, string url_web)
	{
		if (url_web != null && url_web != "")
		{
			Application.OpenURL(url_web);
		}
		else
		{
			Application.OpenURL(url);
		}
	}

	// DRP info page (shop group 4): the page is shown through the web, here a box and a back key.
	public void web_view_ctrl_draw(GameLib app)
	{
		menu_title_draw(app, 254, 4);
		__setColor(app, 16777215);
		drawStringCenter("ＤＲＰ情報を確認しています｡", 360, 134);
		draw_ptn(app, 63, 614, 268 + ((app.sysTim / 4) % 5));
		sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
	}

	public bool network_act_chk(int mode)
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	//=========================================================================
	// 振動・コントローラー
	//=========================================================================
	// n frames of vibration; 99 stops it. Option off (sys_save[3] 0) vibrates never.
	public void vib_time_set(GameLib app, int n)
	{
		if (n == 99 || n < 0 || app.sys_save[3] == 0)
		{
			app.vib_cnt = 0;
			return;
		}
		app.vib_cnt = n;
	}

	// 1 when a game controller is attached.
	public int xplay_chk()
	{
		string[] names = Input.GetJoystickNames();
		for (int i = 0; i < names.Length; i++)
		{
			if (names[i] != null && names[i] != "")
			{
				return 1;
			}
		}
		return 0;
	}

	// 1 when a controller button was pressed.
	public int xplay_key_chk()
	{
		for (KeyCode k = KeyCode.JoystickButton0; k <= KeyCode.JoystickButton19; k++)
		{
			if (xplay_key_down_chk(k))
			{
				return 1;
			}
		}
		return 0;
	}

	//=========================================================================
	// 課金ショップ（ＤＲＰショップ）
	//=========================================================================
	// selSys 0: the shop top (help page first, then the choices selGrp 0-3, 4 review);
	// selSys 1: the chosen screen. A DRP purchase or update goes through a save
	// (kakin_menu_save_init) and then kakin_req_flg 6/7 runs the billing plug-in in game_exec.
	public void kakin_chk_ctrl(GameLib app)
	{
		long back = app.joyTrg & _KEY_DIR_SOFT1;
		if (app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 || app.menu_act_time != 0)
		{
			return;
		}
		if (app.selSys == 0)
		{
			if (app.sys_save[KEY_DIR_ASTER] == 0)
			{
				// help page: OK goes on to the choices
				if ((app.joyTrg & (tap_key_get(14, 1) | _KEY_DIR_SELECT)) != 0L)
				{
					snd_req_sub(app, 14, 1);
					app.sys_save[KEY_DIR_ASTER] = 1;
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					kakin_sel_ctrl_init(app, 0);
				}
				else if (back != 0L)
				{
					kakin_shop_close(app);
				}
				return;
			}
			int sel = -1;
			if ((app.joyTrg & tap_key_get(14, app.selMax)) != 0L)
			{
				int idx = get_tap_key_idx(app.joyTrg, 14, app.selMax);
				if (idx == app.selGrp)
				{
					sel = idx;
				}
				else
				{
					app.selGrp = idx;
					snd_req_sub(app, KEY_DIR_SC_DN, 1);
				}
			}
			else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
			{
				sel = app.selGrp;
			}
			else if (back != 0L)
			{
				kakin_shop_close(app);
				return;
			}
			else
			{
				app.selGrp = sel_ctrl(app);
			}
			// buying DRP is closed while the points are at the limit
			if (sel == 2 && sint_get(app, app.kakin_hensu, 0) >= 13000)
			{
				sel = -1;
			}
			if (sel >= 0)
			{
				snd_req_sub(app, 14, 1);
				kakin_sel_open(app, sel);
			}
			return;
		}
		if (app.selGrp == 0 && app.selItm == 2)
		{
			kakin_item_ctrl(app);
			return;
		}
		if (app.selGrp == 1)
		{
			kakin_gatya_ctrl(app, back);
			return;
		}
		kakin_sub_ctrl(app, back);
	}

	// ＤＲＰのアイテム一覧 (selItm 2): select_shop_item が動かし、一覧で戻ると質問へ戻る
	// (shop_menu_make 9 は scr_hensu[301] を 0 にしておくので、それは見ない)
	void kakin_item_ctrl(GameLib app)
	{
		bool leave = app.shop_sel_flg == 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0L;
		select_shop_item(app, 9);
		if (leave)
		{
			app.selItm = 1;
			app.selAsk = 0;
			sel_ctrl_init(app, 0, 0, 2);
		}
	}

	// 1 回 (renzoku 0) か 11 回の消費ＤＲＰ
	int kakin_gatya_price(GameLib app)
	{
		return app.gatya_renzoku_flg == 0 ? gatya_price_tbl[3] : gatya_10_price_tbl[2];
	}

	// ＤＲＰが足りれば引いて結果 (selItm 5, genCnt 1) へ、足りなければ断って種類選びへ
	void kakin_gatya_start(GameLib app)
	{
		int idx;
		if (sint_get(app, app.kakin_hensu, 0) < kakin_gatya_price(app))
		{
			app.dialogFlg = 2;
			dialog(app, "ＤＲＰが足りません｡");
			kakin_gatya_top(app);
			return;
		}
		app.gatya_rare = gatya_play(app, 2, out idx, false);
		// 手に入れたもの (generate_data: [0] 組の数, [2 + k*2] アイテム, [3 + k*2] 個数)
		for (int k = 0; k < app.generate_data[0] && k < app.code_put_work_str.Length; k++)
		{
			int no = app.generate_data[2 + k * 2];
			app.code_put_work_str[k] = (no < item_nam_tbl.Length ? item_nam_tbl[no] : "") + "×" + app.generate_data[3 + k * 2];
		}
		app.selItm = 5;
		app.genCnt = 1;
	}

	// うんだめしの種類選び (selItm 0) へ
	void kakin_gatya_top(GameLib app)
	{
		app.selItm = 0;
		app.genCnt = 0;
		app.kakin_gatya_flg = 0;
		sel_ctrl_sub_init(app, 2, app.selAsk, 4, 2, 1);
	}

	// うんだめし (selGrp 1): selItm 0 種類, 1 回数, 9 確認, 5 結果 (genCnt 1 表示, 2 続けるか)
	void kakin_gatya_ctrl(GameLib app, long back)
	{
		long dec = app.joyTrg & _KEY_DIR_SELECT;
		if (app.dialogFlg != 0)
		{
			return;
		}
		switch (app.selItm)
		{
		case 0:
			if (back != 0L)
			{
				snd_req_sub(app, 15, 1);
				app.kakin_gatya_mode = 0;
				app.selSys = 0;
				kakin_sel_ctrl_init(app, 1);
			}
			else if (dec != 0L)
			{
				snd_req_sub(app, 14, 1);
				app.selOpt = app.selAsk;
				app.kakin_gatya_flg = 2;
				app.selItm = 1;
				app.selEqu = 0;
				sel_ctrl_init(app, 0, 0, 3);
			}
			else
			{
				app.selAsk = (short)sel_ctrl(app);
			}
			break;
		case 1:
			if (back != 0L || (dec != 0L && app.selEqu == 2))
			{
				snd_req_sub(app, 15, 1);
				kakin_gatya_top(app);
			}
			else if (dec != 0L)
			{
				snd_req_sub(app, 14, 1);
				app.gatya_renzoku_flg = (sbyte)app.selEqu;
				if (sint_get(app, app.kakin_hensu, 0) < kakin_gatya_price(app))
				{
					kakin_gatya_start(app);
					break;
				}
				// 確認は「いいえ」から (selEqu 1 が「は　い」)
				app.selItm = 9;
				app.selEqu = 0;
				sel_ctrl_init(app, 0, 0, 2);
			}
			else
			{
				app.selEqu = (short)sel_ctrl(app);
			}
			break;
		case 9:
			if (back != 0L || (dec != 0L && app.selEqu == 0))
			{
				snd_req_sub(app, 15, 1);
				app.selItm = 1;
				app.selEqu = app.gatya_renzoku_flg;
				sel_ctrl_init(app, 0, app.selEqu, 3);
			}
			else if (dec != 0L)
			{
				snd_req_sub(app, 14, 1);
				kakin_gatya_start(app);
			}
			else if ((app.joyCnt & (1 + 8)) != 0)
			{
				snd_req_sub(app, KEY_DIR_SC_DN, 1);
				app.selEqu = (short)((app.selEqu + 1) & 1);
			}
			break;
		case 5:
			if (app.genCnt == 1)
			{
				if ((app.joyTrg & (_KEY_DIR_SELECT | _KEY_DIR_SOFT1 | tap_key_get(14, 1))) != 0L)
				{
					snd_req_sub(app, 14, 1);
					app.genCnt = 2;
					app.selPos = 1;
				}
			}
			else if (back != 0L || (dec != 0L && app.selPos != 0))
			{
				snd_req_sub(app, 15, 1);
				kakin_gatya_top(app);
			}
			else if (dec != 0L)
			{
				snd_req_sub(app, 14, 1);
				kakin_gatya_start(app);
			}
			else if ((app.joyCnt & (1 + 8)) != 0)
			{
				snd_req_sub(app, KEY_DIR_SC_DN, 1);
				app.selPos = (sbyte)((app.selPos + 1) & 1);
			}
			break;
		}
	}

	// Opens the screen of choice sel.
	void kakin_sel_open(GameLib app, int sel)
	{
		app.selSys = 1;
		app.selGrp = sel;
		app.selAsk = 0;
		app.selItm = 0;
		if (sel == 0)
		{
			// DRP item shop: アイテム購入 / 買い物終了
			app.selItm = 1;
		}
		else if (sel == 1)
		{
			// item うんだめし: the kind first (kakin_gatya_flg 0)
			app.kakin_gatya_mode = 1;
			app.kakin_gatya_flg = 0;
			app.selAsk = 0;
			sel_ctrl_sub_init(app, 2, 0, 4, 2, 1);
			return;
		}
		else if (sel == 4)
		{
			app.selGrp = 5;
		}
		sel_ctrl_init(app, 0, 0, 2);
	}

	void kakin_sub_ctrl(GameLib app, long back)
	{
		int ans = -1;
		// 入ったばかり（タイトルのレビュー等）はカーソルを「はい」に
		if (app.selAsk > 1)
		{
			app.selAsk = 0;
			sel_ctrl_init(app, 0, 0, 2);
		}
		if ((app.joyTrg & tap_key_get(14, 2)) != 0L)
		{
			int idx = get_tap_key_idx(app.joyTrg, 14, 2);
			if (idx == app.selAsk || touch_mode != 0)
			{
				ans = idx;
			}
			else
			{
				snd_req_sub(app, KEY_DIR_SC_DN, 1);
			}
			app.selAsk = (short)idx;
		}
		else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
		{
			ans = app.selAsk;
		}
		else if (back != 0L)
		{
			ans = 1;
		}
		else
		{
			app.selAsk = (short)sel_ctrl(app);
		}
		if (ans < 0)
		{
			return;
		}
		snd_req_sub(app, (ans == 0) ? 14 : 15, 1);
		if (ans == 0)
		{
			switch (app.selGrp)
			{
			case 0:
				// アイテム購入: 一覧 (selItm 2) は kakin_item_ctrl が動かす
				shop_menu_make(app, 9, 0);
				app.shop_sel_flg = 0;
				app.menu_csr = 0;
				app.menu_idx_start = 0;
				app.selItm = 2;
				return;
			case 2:
				// ＤＲＰ購入：セーブ後に課金プラグインへ
				kakin_menu_save_init(app, 1);
				return;
			case 3:
				// ＤＲＰ情報の更新
				kakin_menu_save_init(app, 2);
				return;
			case 5:
				// レビュー：タイトルからはそのまま、ゲーム中はセーブしてから
				if (app.gamPha == 81)
				{
					review_jump_set(app);
					app.gamPha = 5;
				}
				else
				{
					kakin_menu_save_init(app, 0);
				}
				return;
			}
		}
		// 戻る
		if (app.gamPha == 81)
		{
			app.gamPha = 5;
			return;
		}
		app.kakin_gatya_flg = 0;
		app.kakin_gatya_mode = 0;
		app.selSys = 0;
		kakin_sel_ctrl_init(app, app.selGrp == 5 ? 4 : app.selGrp);
	}

	// Leaves the shop: from the menu it closes at 99 (menu_kakin_ret), from an event it ends.
	void kakin_shop_close(GameLib app)
	{
		snd_req_sub(app, 15, 1);
		if (app.kakin_shop_flg == 1)
		{
			app.kakin_shop_flg = 99;
		}
		else
		{
			app.mnuFlg = 0;
			app.cptDrw &= ~0x20;
			app.scr_hensu[7] = 0;
		}
	}
}
