/*
 * Maps packed key bitmasks to directions, runs the forced slide on slippery floors, and drives the
 * iCade button settings screen, on top of key, touch and pad state fields shared across the
 * partial class. Key state is a long bitmask: the four direction bits 1, 8, 64 and 128 feed
 * key_vect_get, and the numbered _KEY_DIR_ bits begin at bit 14. A slide starts with spc_key_set
 * mode 1, loses one step per spc_key_chk call and ends through mode 4, while chk_ply_spc_ctrl
 * counts the per-slot timers down on its own. icade_config_init prepares the settings screen, and
 * icade_config_ctrl then runs it each frame: it reads input, writes sys_save and draws the rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// 0xC9 is 128 + 64 + 8 + 1, the four bits that key_vect_tbl lists as right, up, left and down;
	/// any other bit is dropped before a direction is looked up.
	/// </summary>
	public const long DEF_KEY_MOVE = 0xC9;
	public const int E_TOUCH_REQ_KEY_DISABLE = 0;	// sys_key_req proc_prog: no key_on_proc call
	/// <summary>
	/// Each int KEY_DIR_ value is the bit position of the _KEY_DIR_ mask of the same name, so
	/// KEY_DIR_9 = 23 pairs with _KEY_DIR_9 = 1L &lt;&lt; 23 and KEY_DIR_MENU = 46 with
	/// _KEY_DIR_MENU.
	/// </summary>
	public const int KEY_DIR_7 = 21;
	public const int KEY_DIR_9 = 23;
	public const int KEY_DIR_13 = 27;
	public const int KEY_DIR_15 = 29;
	public const int KEY_DIR_26 = 40;
	public const int KEY_DIR_27 = 41;
	public const int KEY_DIR_28 = 42;
	public const int KEY_DIR_29 = 43;
	public const int KEY_DIR_30 = 44;
	public const int KEY_DIR_ALL = 55;
	public const int KEY_DIR_ANA_ALL2 = 51;
	public const int KEY_DIR_ANA_ALL3 = 52;
	public const int KEY_DIR_ANA_ALL4 = 53;
	public const int KEY_DIR_ASTER = 47;
	public const int KEY_DIR_MAX = 56;	// keys below it are the 0L-padded key_idx_flg_tbl range; also 56 as a number
	public const int KEY_DIR_MENU = 46;
	public const long KEY_LADDER = 24;	// key index of the sort button (joyTrg 1L << 24); KEY_LADDER - 10 + i = keys 14..
	public const int KEY_SENSOR_INIT = 54;
	public const int SYS_KEY_BUTTON_MOVE = 768;	// ON | OFF: key_on_proc mode 768
	/// <summary>
	/// ON (256), OFF (512) and MOVE_END (1024) are separate bits, so a mode value can carry several
	/// of them at once.
	/// </summary>
	public const int SYS_KEY_BUTTON_MOVE_END = 1024;
	public const int SYS_KEY_BUTTON_OFF = 512;
	public const int SYS_KEY_BUTTON_ON = 256;
	/// <summary>
	/// The digit masks run from bit 14 upward (bit 14 + n for _KEY_DIR_n), and _KEY_DIR_14 to
	/// _KEY_DIR_29 keep that same offset.
	/// </summary>
	public const long _KEY_DIR_0 = 1L << 14;
	public const long _KEY_DIR_1 = 1L << 15;
	public const long _KEY_DIR_2 = 1L << 16;
	public const long _KEY_DIR_3 = 1L << 17;
	public const long _KEY_DIR_4 = 1L << 18;
	public const long _KEY_DIR_5 = 1L << 19;
	public const long _KEY_DIR_6 = 1L << 20;
	public const long _KEY_DIR_7 = 1L << 21;
	public const long _KEY_DIR_8 = 1L << 22;
	public const long _KEY_DIR_9 = 1L << 23;
	public const long _KEY_DIR_14 = 1L << 28;
	public const long _KEY_DIR_15 = 1L << 29;
	public const long _KEY_DIR_16 = 1L << 30;
	public const long _KEY_DIR_17 = 1L << 31;
	public const long _KEY_DIR_18 = 1L << 32;
	public const long _KEY_DIR_19 = 1L << 33;
	public const long _KEY_DIR_20 = 1L << 34;
	public const long _KEY_DIR_21 = 1L << 35;
	public const long _KEY_DIR_22 = 1L << 36;
	public const long _KEY_DIR_23 = 1L << 37;
	public const long _KEY_DIR_24 = 1L << 38;
	public const long _KEY_DIR_25 = 1L << 39;
	public const long _KEY_DIR_26 = 1L << 40;
	public const long _KEY_DIR_27 = 1L << 41;
	public const long _KEY_DIR_28 = 1L << 42;
	public const long _KEY_DIR_29 = 1L << 43;
	public const long _KEY_DIR_31 = 1L << 45;
	public const long _KEY_DIR_ANA_ALL = 1L << 50;
	public const long _KEY_DIR_ANA_ALL2 = 1L << 51;
	public const long _KEY_DIR_ANA_ALL3 = 1L << 52;
	public const long _KEY_DIR_ANA_ALL4 = 1L << 53;
	public const long _KEY_DIR_ASTER = 1L << 47;
	public const long _KEY_DIR_CANCEL = 1L << 11;
	public const long _KEY_DIR_MENU = 1L << 46;
	public const long _KEY_DIR_MOVE = 1L << 49;
	public const long _KEY_DIR_NUM = 0xFFC000L;	// _KEY_DIR_0 .. _KEY_DIR_9
	public const long _KEY_DIR_SC_DN = 1L << 13;
	public const long _KEY_DIR_SC_UP = 1L << 12;
	public const long _KEY_DIR_SHARP = 1L << 48;
	public const long _KEY_DIR_SOFT1 = 1L << 8;
	public const long _KEY_SENSOR_INIT = 1L << 54;
	public static long BFIXED;
	public static int E_DIR_4DIR;
	public static int E_DIR_8DIR;
	public static int J_DIR_4DIR;
	public static int J_DIR_8DIR;
	public static int SYS_TOUCH_MAX;
	public static int TOUCH_CTRL_MAX;
	public static KATAMUKI_KEY _katamuki_key_work;
	public static KATAMUKI _sys_katamuki;
	public static KATAMUKI _sys_now_katamuki;
	public static long backKeyChk;
	public static byte backKeyPadFlg;
	public static long backKeyTrg;
	public int back_enable_flg;
	public int[] bk_touch_pos_x = { -1, -1, -1 };	// -1: 保存したタップなし
	public int[] bk_touch_pos_y = { -1, -1, -1 };
	public int calac_key_x = -9999;	// -9999: mirrored origin not worked out yet
	public int calac_key_y;
	public int check_dim_key_csr_num;
	public int check_dim_key_csr_num_chg_wait;
	public int check_dim_key_csr_x;
	public int check_dim_key_csr_y;
	public int check_key_dim_min_idx;
	public int check_key_dim_min_x;
	public int check_key_dim_min_y;
	public int check_key_dim_sx;
	public int check_key_dim_sy;
	/// <summary>
	/// The ten rows start out null, so each must be assigned before it is read.
	/// </summary>
	public int[][] check_key_dim_tbl = new int[10][];
	public int check_key_dim_x;
	public int check_key_dim_x_max;
	public int check_key_dim_y;
	public int check_key_dim_y_max;
	public long chk_real_ana_key;
	public long chk_real_ana_key_old;
	public long chk_real_ana_key_trg;
	public bool code_escape_on;
	public int dim_key_flg;
	public bool double_touch_chk_flg;
	public float[] double_touch_chk_time = new float[3];
	public int[] double_touch_stat = new int[3];
	public int[] drag_area_ht = new int[3];
	public int[] drag_area_ht2 = new int[3];
	public int[] drag_area_wh = new int[3];
	public int[] drag_area_wh2 = new int[3];
	public int[] drag_area_x = new int[3];
	public int[] drag_area_x2 = new int[3];
	public int[] drag_area_y = new int[3];
	public int[] drag_area_y2 = new int[3];
	public int[] drag_btn_add_idx = new int[3];
	public int[] drag_btn_add_posx = new int[3];
	public int[] drag_btn_add_posy = new int[3];
	public int[] drag_btn_addx = new int[3];
	public int[] drag_btn_addy = new int[3];
	public int[] drag_btn_hosei_addx = new int[3];
	public int[] drag_btn_hosei_addy = new int[3];
	public int[] drag_btn_hoseix = new int[3];
	public int[] drag_btn_hoseiy = new int[3];
	public int[] drag_btn_idx = new int[3];
	public int[] drag_btn_mode = new int[3];
	public int[] drag_btn_retu = new int[3];
	public int[] drag_btn_select_roll_cnt = new int[3];
	public int[] drag_btn_spdx = new int[3];
	public int[] drag_btn_spdy = new int[3];
	public int[] drag_btn_stat = new int[3];
	public int[] drag_btn_width = new int[3];
	public int[] drag_end_x = new int[3];
	public int[] drag_end_y = new int[3];
	public int[] drag_idx = new int[3];
	public int[] drag_key_area_addx = new int[3];
	public int[] drag_key_area_addy = new int[3];
	public int[] drag_key_area_height = new int[3];
	public int[] drag_key_area_max = new int[3];
	public int[] drag_key_area_ofx = new int[3];
	public int[] drag_key_area_width = new int[3];
	public int[] drag_key_area_xlen = new int[3];
	public int[] drag_mode = new int[3];
	public int[] drag_reset_flg = new int[3];
	public int[] drag_set_flg = new int[3];
	public int[] drag_start_x = new int[3];
	public int[] drag_start_y = new int[3];
	public int[] drag_sub_dist_x = new int[3];
	public int[] drag_sub_dist_y = new int[3];
	public int[] drag_time = new int[3];
	public int[] drag_wait = new int[3];
	public long end_off_key;
	public static string[] eng_icade_opt_btn_str;
	public static string[] eng_icade_opt_str;
	public static string[] eng_sftKeyTbl;
	public static int first_ms_chk;
	public int[] first_touch_pos_x = new int[3];
	public int[] first_touch_pos_y = new int[3];
	public int flick_end_flg;
	public int[] flick_start_x = new int[4];
	public int[] flick_start_y = new int[4];
	public int[] flick_time = new int[4];
	public long global_joy;
	public long global_trg;
	public bool icade_active;
	public int icade_btn_num;
	public int icade_btn_num_trg;
	public int icade_btn_on_cnt;
	public bool[] icade_button_selected = new bool[12];
	public short[] icade_button_type = new short[12];
	public short icade_button_type_now;
	public int icade_cur_loop_typ;
	public int icade_cur_snd_ok;
	public sbyte[] icade_joy_act = new sbyte[12];
	public sbyte[] icade_joy_act_chk = new sbyte[12];
	public sbyte[] icade_joy_data_idx = { 0, 0, 0, 0, 0, 0, 11, 0, 0, 0, 0, 0 };	// ボタンＣ（既定で役なし）はフィールドアクション
	public long icade_joy_mem;
	// icade_joy_data_idx rows: 0..3 the direction buttons (up, right, down, left), 4..10 the
	// sys_save[102..108] roles, 11 the field action (lift, throw: key index 26). Column = action
	// type (short/long press) for rows 7..10.
	// -2 is the escape (back) code and -3 the menu code (icade_joy_data_get).
	public long[][] icade_joy_tbl = new long[][] {
		new long[]{ 1L, 1L }, new long[]{ 64L, 64L }, new long[]{ 8L, 8L }, new long[]{ 128L, 128L },
		new long[]{ _KEY_DIR_SELECT, _KEY_DIR_SELECT }, new long[]{ -2L, -3L }, new long[]{ -3L, -3L },
		new long[]{ _KEY_DIR_SOFT1, _KEY_DIR_SOFT1 }, new long[]{ 512L, 512L },
		new long[]{ _KEY_DIR_SC_UP, _KEY_DIR_SC_UP }, new long[]{ _KEY_DIR_SC_DN, _KEY_DIR_SC_DN },
		new long[]{ 67108864L, 67108864L },
	};
	public static short[][] icade_key_code_tbl;
	public int icade_not_flip_flg;
	public static string[] icade_opt_btn_str;
	public int icade_opt_chg_btn;
	public int icade_opt_chg_num;
	public static string[] icade_opt_str;
	public int icade_page_over;
	public int icade_page_over_x;
	public int icade_page_over_y;
	public long in_key_work;
	public static int[] iphone_key_tbl;
	public int key_ctrl_move_flg;
	public static int[] key_flgp;
	public static long[] key_idx_flg_tbl;
	public static int[] key_newidx;
	public static int[] key_newx;
	public static int[] key_newy;
	public static int[] key_reset_buff;
	public int key_reset_buff_idx;
	public static int key_up_down_flg;
	public static int l2r2_flg;
	public bool l_code_escape_on;
	public static long[] last_sys_key_buff;
	public int[] last_touch_pos_x = new int[3];
	public int[] last_touch_pos_y = new int[3];
	public int map_trb_button_ret;
	public static long menuKeyTrg;
	public long new_gpad_key;
	public int not_game_pad_time;
	public static long old_ev_time;
	public long old_gpad_key;
	public static long old_key;
	public int[] old_mv_x = new int[3];
	public int[] old_mv_x2 = new int[3];
	public int[] old_mv_y = new int[3];
	public int[] old_mv_y2 = new int[3];
	public int old_select_out_flg;
	public long out_key_work;
	public int page_window_touch_id;
	public int page_window_touch_idx;
	public float pinch_dist;
	public int pinch_flg;
	public float pinch_old_dist;
	public long real_ana_key;
	public long real_ana_key_old;
	public long real_ana_key_trg;
	public static short[] rendou_tbl_L;
	public static short[] rendou_tbl_R;
	public long reset_gpad_key;
	public static long[] sc_key_tbl;
	public int sensor_data_in;
	public static string[] sftKeyTbl;
	/// <summary>
	/// All eight rows start out null. spc_key_set and spc_key_chk index row 0 directly, so it must
	/// be allocated first, and spc_key_init clears six entries of every allocated row, so rows need
	/// at least six.
	/// </summary>
	public long[][] spc_key_buff = new long[8][];
	public long st_select_key;
	public static int[,] sys_buton_old_posi;
	public static long[,] sys_button_key;
	public static int[] sys_button_set_idx;
	public static int[,,] sys_button_set_move;
	public static int[,] sys_key_ana;
	public int sys_key_buff_idx;
	public static int sys_key_clr_time;
	public static int[] sys_key_draw_proc;
	public int sys_key_flg;
	public static long sys_key_old_cnt;
	public static long sys_key_old_cnt_w;
	public static int[] sys_key_proc;
	public int sys_key_req_num;
	public int sys_key_req_tag;
	public int sys_key_spd_x;
	public int sys_key_spd_y;
	public int sys_key_wait;
	public int sys_menu_csr_add_x;
	public int sys_menu_csr_add_x_old;
	public int sys_menu_csr_add_y;
	public int sys_menu_csr_add_y_old;
	public int sys_menu_csr_select;
	public int sys_menu_csr_select_idx;
	public int sys_move_key_timer;
	public int sys_touch_now_idx;
	public static int[,,] sys_touch_off_buff;
	public static int[] sys_touch_off_cnt;
	public static int[,,] sys_touch_on_buff;
	public static int[] sys_touch_on_cnt;
	public static int sys_touch_swap;
	public int touch_offheight;
	public int touch_offwidth;
	public int[] touch_pos_x = new int[3];
	public int[] touch_pos_y = new int[3];
	public static long[,] touch_posi_work;
	public int touch_screen_height;
	public int touch_screen_width;
	public static long touch_time;
	public int trb_button_ret;
	public static long[] up_sys_key_buff;
	public int zoom_down_flg;
	public byte zoom_normal_flg;
	public int zoom_tx;
	public int zoom_ty;
	public int zoom_up_down_flg_old;
	public int zoom_up_flg;
	// Special-state timers per player slot (0, 1) and type: 4 is the slide on ice, set by
	// spc_key_set; the others count down in chk_ply_spc_ctrl like it.
	int[,] ply_spc_time = new int[2, 10];

	//-----------------------------------------------------------------
	// 方向キー → 向き（0:右 1:上 2:左 3:下 4..7:斜め）、無ければ -1
	//-----------------------------------------------------------------
	static long[] key_vect_tbl = { 64L, 1L, 128L, 8L, 65L, 129L, 136L, 72L };
	/// <summary>
	/// Returns 0 to 7 as listed in key_vect_tbl, or -1 when no direction bit is held. Only an exact
	/// two-bit combination counts as a diagonal.
	/// </summary>
	public int key_vect_get(long key)
	{
		// Non-direction bits such as 512 are masked away, so a key holding only those gives -1.
		key &= DEF_KEY_MOVE;
		if (key == 0) {
			return -1;
		}
		// An exact diagonal first, then the first straight bit held.
		for (int i = 4; i < 8; i++) {
			// Only an exact match counts: 65 (right + up) gives 4, but 73 (right + up + down) has
			// no diagonal and falls through to the straight check.
			if (key == key_vect_tbl[i]) {
				return i;
			}
		}
		// Straight bits are tried in table order (right, up, left, down). 73 therefore gives 0
		// (right), and 9 (up + down) gives 1 (up).
		for (int i = 0; i < 4; i++) {
			if ((key & key_vect_tbl[i]) != 0) {
				return i;
			}
		}
		return -1;
	}

	//-----------------------------------------------------------------
	// 特殊状態
	//-----------------------------------------------------------------
	public int chk_ply_spc(GameLib app, int idx, int type)
	{
		// An out-of-range slot reads as timer 0 instead of throwing. type is not checked and must
		// lie in 0..9, the width of ply_spc_time.
		if (idx < 0 || idx >= 2) {
			return 0;
		}
		return ply_spc_time[idx, type];
	}
	// Counts the timers of the controlled player down once per idle frame.
	public void chk_ply_spc_ctrl(GameLib app)
	{
		int idx = app.plyIdx;
		if (idx < 0 || idx >= 2) {
			return;
		}
		// Timers stop at zero rather than going negative, so a value of 0 always means the state
		// is off.
		for (int i = 0; i < 10; i++) {
			if (ply_spc_time[idx, i] > 0) {
				ply_spc_time[idx, i]--;
			}
		}
	}

	//-----------------------------------------------------------------
	// 滑る床の強制キー：spc_key_buff[0] = { キー, 残り歩数, モード }
	//-----------------------------------------------------------------
	public void spc_key_init(GameLib app)
	{
		// Rows left null are skipped.
		for (int i = 0; i < spc_key_buff.Length; i++) {
			if (spc_key_buff[i] != null) {
				for (int j = 0; j < 6; j++) {
					spc_key_buff[i][j] = 0;
				}
			}
		}
		app.spc_key_on = 0;
		app.suberi_key[0] = app.suberi_key[1] = 0;
		// Only the slide timer (type 4) is cleared, for both slots; the other special-state timers
		// keep running.
		ply_spc_time[0, 4] = ply_spc_time[1, 4] = 0;
	}
	// mode 1: start sliding with key for cnt steps. mode 2: a walk end (every fifth) drops a
	// slide that has run out. mode 4: the slide hit something and stops.
	public void spc_key_set(GameLib app, long key, int cnt, int mode)
	{
		// The & 1 folds any plyIdx into slot 0 or 1 (3 gives 1), so the per-slot arrays never
		// overflow.
		int idx = app.plyIdx & 1;
		switch (mode) {
			case 1:
				// Buffer row 0 is shared by both slots, so only one slide runs at a time: a mode 1
				// call for the other slot overwrites the key and step count.
				spc_key_buff[0][0] = key;
				spc_key_buff[0][1] = cnt;
				spc_key_buff[0][2] = mode;
				app.spc_key_on = 1;
				app.suberi_key[idx] = key;
				// The slide timer starts at the same step count but is counted down by
				// chk_ply_spc_ctrl, not by spc_key_chk, so the two counts can drift apart.
				ply_spc_time[idx, 4] = cnt;
				break;
			case 2:
				// A slide is dropped here only once its remaining steps have reached zero; a slide
				// with steps left goes on. Mode values other than 1, 2 and 4 do nothing.
				if (app.spc_key_on != 0 && spc_key_buff[0][1] <= 0) {
					spc_key_set(app, 0L, 0, 4);
				}
				break;
			case 4:
				spc_key_buff[0][0] = 0;
				spc_key_buff[0][1] = 0;
				spc_key_buff[0][2] = 0;
				app.spc_key_on = 0;
				app.suberi_key[idx] = 0;
				ply_spc_time[idx, 4] = 0;
				break;
		}
	}
	// While pushed against a wall, each check uses up one step of the slide.
	public void spc_key_chk(GameLib app)
	{
		if (app.spc_key_on == 0) {
			return;
		}
		// With a count of 3, the calls leave 2, then 1, then 0, and the third call ends the slide
		// through mode 4.
		spc_key_buff[0][1]--;
		if (spc_key_buff[0][1] <= 0) {
			spc_key_set(app, 0L, 0, 4);
		}
	}
	public int spc_key_info(GameLib app)
	{
		return app.spc_key_on;
	}

	//-----------------------------------------------------------------
	// iCade 設定画面（gamPha 58/59）：0 iCade 使用、1 決定/攻撃、2 戻る/メニュー
	//-----------------------------------------------------------------
	static sbyte[] icade_cfg_cnt_tbl = { 2, 8, 8 };
	/// <summary>
	/// The fourth entries of the index and type tables are never reached by the three drawn rows.
	/// Rows 1 and 2 point at sys_save[102] and [103], and row 0 at sys_save[31].
	/// </summary>
	static sbyte[] icade_cfg_idx_tbl = { 31, 102, 103, 0 };
	static sbyte[] icade_cfg_typ_tbl = { 0, 1, 1, 0 };
	public void icade_config_init(GameLib app)
	{
		app.selMnu = 0;
		check_dim_key_init();
		icade_joy_data_work_set();
	}
	public void icade_config_ctrl(GameLib app)
	{
		icade_opt_chk(icade_cfg_cnt_tbl, icade_cfg_idx_tbl, icade_cfg_typ_tbl);
		// 7L << 14 covers bits 14 to 16, the _KEY_DIR_0 to _KEY_DIR_2 masks, one per settings row.
		if ((app.joyTrg & (7L << 14)) != 0) {
			// Row 0 toggles; rows 1, 2 step through buttons A..H (button numbers 4..11).
			int row = get_sc_key_idx(app.joyTrg & (7L << 14));
			int sv = icade_cfg_idx_tbl[row];
			app.selMnu = (sbyte)row;
			if (row == 0) {
				app.sys_save[sv] = (sbyte)(app.sys_save[sv] != 0 ? 0 : 1);
			} else {
				// Button values cycle through 4 to 11: 4 becomes 5, and 11 becomes (11 - 4 + 1) %
				// 8 + 4 = 4.
				app.sys_save[sv] = (sbyte)((app.sys_save[sv] - 4 + 1) % 8 + 4);
			}
			snd_req_sub(app, 14, 1);
			// The setting is saved on every change, and the work data is then rebuilt, as in
			// icade_config_init, so the rest of the input code follows the new value at once.
			data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			icade_joy_data_work_set();
		} else if (backKeyTrg != 0 || (app.joyTrg & _KEY_DIR_CANCEL) != 0) {
			snd_req_sub(app, KEY_DIR_SC_DN, 1);
			app.gamPha = app.bk_gamPha;
			// Returning here skips the drawing below for this frame.
			return;
		}
		window_draw(app, 60, 40, 600, 400, 1, 0, 100);
		for (int i = 0; i < 3; i++) {
			// Rows sit 110 pixels apart at y = 80, 190 and 300, each 80 high inside the 600 by 400
			// window.
			int y = 80 + i * 110;
			string val;
			if (i == 0) {
				val = app.sys_save[icade_cfg_idx_tbl[i]] != 0 ? "ON" : "OFF";
			} else {
				// Subtracting 4 turns button values 4 to 11 into indexes 0 to 7, and & 7 keeps the
				// index inside the eight names.
				val = icade_opt_btn_str[(app.sys_save[icade_cfg_idx_tbl[i]] - 4) & 7];
			}
			// The row equal to selMnu is drawn with style 2 and the others with 1, so the last
			// changed row stays marked.
			draw_win_cur_area(app, 100, y, 520, 80, 4, app.selMnu == i ? 2 : 1, 100, 14 + i);
			drawString_sub(app, icade_opt_str[i], 120, y + 28, 8);
			drawString_sub(app, val, 460, y + 28, 8);
		}
	}
}
