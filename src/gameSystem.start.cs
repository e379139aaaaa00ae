/*
 * Handles the Unity lifecycle and per-frame flow for gameSystem. Awake sets the global references
 * and creates the library, shared data, GSYS and save-file objects. Start relies on them when it
 * sets the screen size, initialises the game and loads the boot images. Each Update runs one game
 * frame, then handles requests that game code raised by setting flags. Those are the map resource
 * coroutine and the unused asset unload. A pause stamps the suspend time into the library.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// *********************************************************************************
//	起動・フレーム処理（Unityメッセージ）
// *********************************************************************************
public partial class gameSystem
{
	public GSYS GSYS;
	public static int first_exec_flg;
	public GameLib gameLibWork;
	public static GameWork gameWork;
	public static bool japan;
	public int[] logo_cnt_tim = { 60 };			// ロゴ表示フレーム数
	public int[] logo_pha_chg = { 5 };			// ロゴ終了後のフェーズ
	public int[] title_bg_spd_tbl = { 1, 2, 3 };	// タイトル背景の速度
	public int[] title_bg_y_tbl = { 40, 100, 160, 220 };	// タイトル背景のY座標

	void Awake()
	{
		Glb.Wk.game_system = this;
		Glb.Wk.main_camera = camera;
		gcam = camera;
		gameLibWork = new GameLib();
		shared_data = new SHARED_DATA();
		GSYS = new GSYS();
		sysFile = new SysFile();
	}

	void Start()
	{
		set_screen_size();
		game_sys_init();
		// 起動画面はapp_image_loadの外で読み込む
		image_set_tbl(10);
	}

	void Update()
	{
		not_flip_cnt_ctrl();
		game_exec();
		// マップリソース読み込み要求
		if (coroutine_make_flg != 0)
		{
			// The flag's value is handed over as coroutine_pha and the flag is cleared before the
			// coroutine starts, so one request starts exactly one coroutine.
			coroutine_pha = coroutine_make_flg;
			coroutine_make_flg = 0;
			StartCoroutine(coroutine_map_res_read(gameLibWork));
		}
		// 未使用リソースの解放要求
		if (GSYS.res_unload_req_flg != 0)
		{
			// Cleared first so a single request gives a single UnloadUnusedAssets call, even if
			// game_exec set it again earlier this frame.
			GSYS.res_unload_req_flg = 0;
			Resources.UnloadUnusedAssets();
		}
	}

	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			gameLibWork.Pause_flg = 1;
			gameLibWork.suspendTime = currentTimeMillis();
		}
	}

	//	エラー画面
	public void _paint_err(GameLib app)
	{
		__setColor(app, 0);
		_fillRect(0, 0, 720, 480);
		__setColor(app, WHITE);
		// 1:空き容量不足（セーブ不可）　2:空き容量不足（起動不可）
		drawString_sub(app, "ERROR " + shared_data.err_code, 360, 200, 9);
		drawString_sub(app, "Not enough free space to save data.", 360, 240, 9);
	}

	//	ゲーム開始時の初期化
	public void gctrl_game_init(GameLib app)
	{
		app.startGameTime = currentTimeMillis();
		app.suspendTime = 0;
		bos_war_item_init(app);
	}

	//	ゲーム進行時間（1/1000秒）：セーブ済み時間＋今回のプレイ時間
	public long now_get_game_time(GameLib app)
	{
		// Saved play time is four 16-bit words, low word first. The ushort casts stop sign
		// extension, so scr_hensu[280] = -1 with [281] = 1 and the rest 0 gives 0xFFFF + 0x10000 =
		// 131071 ms, before the time elapsed since startGameTime is added.
		long timew = (ushort)app.scr_hensu[280] | ((long)(ushort)app.scr_hensu[281] << 16) | ((long)(ushort)app.scr_hensu[282] << 32) | ((long)(ushort)app.scr_hensu[283] << 48);
		return timew + currentTimeMillis() - app.startGameTime;
	}
}
