public partial class gameSystem
{
/*
		------------------------------------------------------------
		ディム操作系メイン
		int dim_key_flg					操作形態切り替え
		int sys_key_flg					システムキー操作中
		int check_key_dim_tbl[ 10][ 20]			解析結果
		int check_key_dim_x					解析横数
		int check_key_dim_y					解析縦数
		int check_key_dim_x_max					解析横最大数
		int check_key_dim_y_max					解析縦最大数
		int check_key_dim_min_x				今から調べるメニュー
		int check_key_dim_min_y
		int check_key_dim_sx				１つ前のメニューの
		int check_key_dim_sy
		------------------------------------------------------------
	*/
	void dim_key_move_ctrl()
	{
		// Reads the stick or the four direction buttons into real_ana_key, turns tag confirm and
		// cancel and held iCade buttons into bits in gameLibWork's joy fields, moves the dim
		// cursor with key repeat, and counts down several timers. It reads check_key_dim_tbl,
		// which icade_key_ctrl rebuilds just before calling it. It clears dim_key_flg and
		// tag_typ_flg at the end, so those requests apply to one call only.
		int old_dim_key_flg;
		int fn_key_chk_flg;
		int dat;
		long join;
		long trg = 0, key = 0;
		long now_key = 0;
		int pad = 0;
		int cursw;

		gameSystem.GameLib work = gameLibWork;

		// メニュー決定待ち
		if (menu_ok_wait > 0)
		{
			// This is set to 2 whenever a back or menu event fires below. While it is still
			// positive those events are dropped, so the call right after one that fired cannot
			// fire again.
			menu_ok_wait--;
		}
		// ロングタッチキャンセル
		if (sys_key_clr_time > 0)
		{
			// This is set to 2 when a confirm is taken below and counts down here.
			sys_key_clr_time--;
		}

		l_code_escape_on = false;
		bool	L_code_menu_on = false;
		code_escape_on = false;
		code_menu_on = false;
		int old_l_code_escape_on = 0;

		// The previous bits are kept so that real_ana_key_trg below holds only newly pressed
		// directions. real_ana_key itself is rebuilt from zero on every call.
		real_ana_key_old = real_ana_key;
		real_ana_key = 0;

		old_dim_key_flg = dim_key_flg;

		trb_button_ret = map_trb_button_ret = 0;

		icade_opt_chg_btn = -1;

		icade_page_over = 0;

		icade_joy_mem = 0;

		bool num_pad_setting = false;
		// While kakin_save_flg is nonzero, fn_key_chk_flg is 1 and the stick is not read at all;
		// the buttons below still are.
		if (work.kakin_save_flg != 0)
		{
			fn_key_chk_flg = 1;
		}
		else
		{
			fn_key_chk_flg = 0;
		}

		float keyx, keyy;
		int ax, ay, abs_x, abs_y, dis;
		ay = ax = abs_y = abs_x = 0;
		keyx = 0.0f;
		keyy = 0.0f;
		
		if (fn_key_chk_flg == 0 && keyx == 0.0f && keyy == 0.0f)
		{
			// The stick reading is scaled by 1000, so 0.05 becomes 50. While not_game_pad_time is
			// positive the stick counts as centred.
			keyx = get_ana_key_x() * 1000f;
			keyy = get_ana_key_y() * 1000f;
			if (not_game_pad_time > 0)
			{
				keyx = 0.0f;
				keyy = 0.0f;
			}
			abs_x = ax = (int)keyx;
			abs_y = ay = (int)keyy;
			if (abs_x < 0)
			{
				abs_x *= -1;
			}
			if (abs_y < 0)
			{
				abs_y *= -1;
			}
			// Dead zone: if both scaled axes are under 100 in size, e.g. (60, -80), the stick is
			// ignored. num_pad_setting then stays false, which lets the buttons below take over.
			if (abs_x < 100 && abs_y < 100)
			{
				keyx = keyy = 0.0f;
			}
		}

		if (keyx != 0.0f || keyy != 0.0f)
		{
			if (abs_x >= 100 || abs_y >= 100)
			{
				num_pad_setting = true;
				// (ax + 1000) / 10 maps -1000..1000 onto 0..200, so the angle is measured from the
				// centre point (100, 100). The result is in 4096ths of a turn. It is reversed,
				// shifted by SYS_KEY_BUTTON_OFF, and the two loops below wrap it back into
				// 0..4095.
				dis = search_deg4096(100, 100, (ax + 1000) / 10, (ay + 1000) / 10);
				dis = 4096 - dis;
				dis += SYS_KEY_BUTTON_OFF;

				// The circle is cut into eight sectors: four of 607 units that each give one
				// direction bit, and four of 417 units that each give a pair (4*607 + 4*417 =
				// 4096). The final else covers 3679..4095, which is a 417-unit pair sector.
				int deg45 = 417;
				int deg2d = 607;

				while (dis < 0)
					dis += 4096;
				while (dis >= 4096)
					dis -= 4096;

				// The four direction bits are 1, 8, 64 and 128. Together they make 201, the mask
				// stripped later in this method.
				if (dis < deg2d)
					real_ana_key |= 64L;
				else if (dis < deg2d + deg45)
					real_ana_key |= 64L | 8L;
				else if (dis < deg2d + deg45 + deg2d)
					real_ana_key |= 8L;
				else if (dis < deg2d + deg45 + deg2d + deg45)
					real_ana_key |= 8L | 128L;
				else if (dis < deg2d + deg45 + deg2d + deg45 + deg2d)
					real_ana_key |= 128L;
				else if (dis < deg2d + deg45 + deg2d + deg45 + deg2d + deg45)
					real_ana_key |= 128L | 1L;
				else if (dis < deg2d + deg45 + deg2d + deg45 + deg2d + deg45 + deg2d)
					real_ana_key |= 1L;
				else	// last deg2d
					real_ana_key |= 1L | 64L;
			}
		}

		if (!num_pad_setting)
		{
			// Buttons 0 to 3 set the same four bits as the stick, but only when the stick was
			// inside the dead zone. Button 4 only sets pad, which drives the joyCntPad repeat at
			// the end of the method.
			if (Input_GetButton(0) || Input_GetButtonDown(0))
			{
				real_ana_key |= 1L;
			}
			if (Input_GetButton(1) || Input_GetButtonDown(1))
			{
				real_ana_key |= 8L;
			}
			if (Input_GetButton(2) || Input_GetButtonDown(2))
			{
				real_ana_key |= 64L;
			}
			if (Input_GetButton(3) || Input_GetButtonDown(3))
			{
				real_ana_key |= 128L;
			}
			if (Input_GetButton(4))
			{
				pad = 1;
			}
		}

		// These are the bits set now that were not set on the last call. With old 8 and now 8|64,
		// the trigger is 64.
		real_ana_key_trg = real_ana_key & ~real_ana_key_old;

		chk_real_ana_key_trg = real_ana_key_trg;
		chk_real_ana_key = real_ana_key;
		chk_real_ana_key_old = real_ana_key_old;

		if (battle_auto_wait > 0)
		{
			battle_auto_wait--;
		}
		if (battle_auto_trg > 0)
		{
			battle_auto_trg--;
		}
		if (battle_semi_auto_trg > 0)
		{
			battle_semi_auto_trg--;
		}
		if (battle_waza_trg > 0)
		{
			battle_waza_trg--;
		}
		if (battle_auto_cancel > 0)
		{
			battle_auto_cancel--;
		}
		// This runs when tag_typ_flg bit 4096 is set, fresh cursor input is pending and the iCade
		// button number is 4 or more. If the entry under the cursor holds the value KEY_DIR_SC_UP
		// in its KEY_DIR_SC_DN column, its number and the button are stored in icade_opt_chg_num
		// and icade_opt_chg_btn. Clearing sys_key_flg then skips the cursor move below for this
		// call.
		if ((tag_typ_flg & 4096) != 0 && sys_key_flg == 1 && icade_btn_num >= 4)
		{
			dat = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
			if (dat != -1)
			{
				if ((int)sys_button_key[dat, KEY_DIR_SC_DN] == KEY_DIR_SC_UP)
				{
					cursw = (int)sys_button_key[dat, KEY_DIR_SC_UP];
					icade_opt_chg_num = cursw;
					icade_opt_chg_btn = icade_btn_num;
					sys_key_flg = 0;
				}
			}
		}

		// A value of 1 means a confirm is waiting, and it becomes 2 once handled. In cursor mode,
		// the entry under the cursor is hit-tested at its stored position through sys_key_chk
		// action 1, which raises its bit as a trigger while icade_btn_on_cnt is positive.
		// Otherwise the held iCade button bits become triggers, under the same icade_btn_on_cnt
		// condition.
		if (sys_menu_csr_select == 1)
		{
			//ワンタッチで動いたらキャンセルを効かせないため
			sys_key_clr_time = 2;

			sys_key_flg = 0;
			sys_menu_csr_select = 2;	// ボタンが押された、の状態へ
			if (old_dim_key_flg != 0)
			{
				dat = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
				// The index is kept so that a later cancel can reach the same entry.
				sys_menu_csr_select_idx = dat;
				sys_key_chk((int)sys_button_key[dat, 0], (int)sys_button_key[dat, 1], 1);	// 入替用のカーソル表示だす
			}
			else
			{
				join = icade_joy_data_get(icade_btn_num);
				if (icade_btn_on_cnt > 0)
				{
					gameLibWork.joyTrg |= join;
					gameLibWork.joyNowTrg |= join;
				}
				icade_joy_mem |= join;
			}
			sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
		}
		else if (sys_menu_csr_select < 0)
		{
			sys_key_flg = 0;
			// A negative value cancels and returns the state to 0. In cursor mode, sys_key_chk
			// action 2 is called on the entry saved at confirm time; action 2 only recomputes the
			// enlarged tag rectangles and selects nothing.
			sys_menu_csr_select = 0;
			//スワイプキャンセルしてタグ入れ替え中のタグをタップするとフリーズするバグの対処
			if (old_dim_key_flg != 0)
			{
				sys_key_chk((int)sys_button_key[sys_menu_csr_select_idx, 0], (int)sys_button_key[sys_menu_csr_select_idx, 1], 2);	//入替用のカーソル消す
			}
			sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
		}

		reset_gpad_key = 0;

		old_gpad_key = new_gpad_key;

		ios_save_scut_flg = 0;
		ios_btag_scut_flg = 0;

		// key is now_key with bits 201 removed. trg holds the bits in now_key that were not held
		// on the last call. reset_gpad_key = ~(old & ~key) has every bit set except those held
		// last call and released now, so ANDing it into joy below clears only the released bits.
		global_joy = key = now_key;
		key &= ~201L;	// おとも変更用を削る

		global_trg = trg = (old_gpad_key & now_key ^ -1L) & now_key;
		reset_gpad_key = (old_gpad_key & (key ^ -1L)) ^ -1L;
		new_gpad_key = key;

		// This runs when the select bit is clear and there is a trigger, a back or menu request,
		// or fresh cursor input (sys_key_flg 1). Resetting sys_move_key_timer to 0 makes the
		// cursor move below happen on this same call.
		if ((now_key & _KEY_DIR_SELECT) == 0)
		{
			if (L_code_menu_on || l_code_escape_on || trg != 0 || sys_key_flg == 1)
			{
				sys_move_key_timer = 0;
				if (sys_key_flg == 1)
				{
					sys_key_flg = 2;	//カーソルXYが動いている判定。
				}
				// This combines held iCade button bits with new triggers, then removes each
				// direction blocked by tag_typ_flg bits 8192, 16384, 32768 or 65536 (1<<13 to
				// 1<<16). The icade_joy_data_get call also sets code_escape_on and code_menu_on
				// when a held button maps to -2 or -3; the checks below read those flags.
				join = icade_joy_data_get(icade_btn_num) | trg;
				// 下移動しない場合は、下にいけないように
				if ((tag_typ_flg & 8192) != 0)
				{
					join &= ~64L;
				}
				if ((tag_typ_flg & 16384) != 0)
				{
					join &= ~128L;
				}
				if ((tag_typ_flg & 32768) != 0)
				{
					join &= ~8L;
				}
				if ((tag_typ_flg & 65536) != 0)
				{
					join &= ~1L;
				}
				gameLibWork.joyTrg |= join;
				gameLibWork.joyAddTrg |= join;
				gameLibWork.joyNowTrg |= join;
				icade_joy_mem |= join;

				btntrg_tag_typ_set();

				// メニュー決定待ち
				if (menu_ok_wait > 0)
				{
					// A wait left over from an earlier event drops both requests.
					l_code_escape_on = code_escape_on = false;
					L_code_menu_on = code_menu_on = false;
				}
				if (l_code_escape_on || code_escape_on)
				{
					menu_ok_wait = 2;
					onKeyEventBack(1);
				}
				if (L_code_menu_on || code_menu_on)
				{
					menu_ok_wait = 2;
					onKeyEventMenu();
				}
			}
		}
		// アナログ移動
		join = icade_joy_data_get(KEY_DIR_SC_UP);
		// Together with the line above, this collects bits from every iCade button (a btnNum of
		// KEY_DIR_SC_UP selects all of them), tag-mapped direction buttons and key. 1920 is
		// 128|256|512|1024. Released bits are then masked off.
		join |= dim_key_tag_dir_btn_get(1920);
		join |= key;
		join &= reset_gpad_key;
		// While any of these is set, the four direction bits are dropped from this call's output.
		// ORing DEF_KEY_MOVE into reset_gpad_key keeps those bits from being cleared out of joy
		// and joyAdd below.
		if (trb_button_ret != 0 || old_l_code_escape_on != 0 || zoom_up_down_flg_old != 0)
		{
			join &= ~(64L | 128L | 8L | 1L);
			reset_gpad_key |= DEF_KEY_MOVE;
		}

		// The counter is raised to 2 or 1 here and counts down, so the direction block above also
		// lasts for the next one or two calls.
		if (zoom_up_down_flg_old > 0)
		{
			zoom_up_down_flg_old--;
		}
		if (old_l_code_escape_on != 0)
		{
			zoom_up_down_flg_old = 2;
		}
		else if (trb_button_ret != 0 && zoom_up_down_flg_old == 0)
		{
			zoom_up_down_flg_old = 1;
		}

		// 下移動しない場合は、下にいけないように
		if ((tag_typ_flg & 8192) != 0)
		{
			join &= ~64L;
		}
		if ((tag_typ_flg & 16384) != 0)
		{
			join &= ~128L;
		}
		if ((tag_typ_flg & 32768) != 0)
		{
			join &= ~8L;
		}
		if ((tag_typ_flg & 65536) != 0)
		{
			join &= ~1L;
		}

		// First the bits released since the last call are cleared, then this call's held bits are
		// added. The *Trg fields are only ORed in this method and never cleared here.
		gameLibWork.joy &= reset_gpad_key;
		gameLibWork.joyAdd &= reset_gpad_key;
		gameLibWork.joy |= join;
		gameLibWork.joyAdd |= join;
		icade_joy_mem |= join;

		// Key repeat: a move happens when the timer is 0 (fresh input) and again when it reaches
		// 8, after which it is set back to 4. Because the timer is incremented at the end of the
		// method, a held direction moves on the first call, eight calls later, and then every four
		// calls. Repeats reuse the delta saved in sys_menu_csr_add_x_old and
		// sys_menu_csr_add_y_old.
		if (sys_key_flg != 0)
		{
			if (sys_move_key_timer == 0 || sys_move_key_timer >= 8)
			{
				// ループするため
				if (sys_move_key_timer >= 8)
				{
					sys_move_key_timer = 4;
					sys_menu_csr_add_x = sys_menu_csr_add_x_old;
					sys_menu_csr_add_y = sys_menu_csr_add_y_old;
					btntrg_tag_typ_set();
				}
				else
				{
					sys_menu_csr_add_x_old = sys_menu_csr_add_x;
					sys_menu_csr_add_y_old = sys_menu_csr_add_y;
				}
				dim_key_csr_move(sys_menu_csr_add_x, sys_menu_csr_add_y);
				// The delta is zeroed so it is applied once unless the repeat above replays it.
				sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
			}
		}
		if (sys_key_flg == 3)
		{
			sys_key_flg = 0;
		}

		if (sys_key_flg == 0 && sys_key_wait > 0)
		{
			sys_key_wait--;
		}
		sys_move_key_timer++;
		// These are one-call requests; sys_key_req_num_tag sets them.
		dim_key_flg = 0;
		tag_typ_flg = 0;

		icade_cur_snd_ok = 1;
		icade_cur_loop_typ = 0;
		// Action requests made through icase_joy_act_req_set are cleared here, so each one is seen
		// by at most one round of button reads.
		icase_joy_act_clr();

		// 99999 marks that bits were produced on this call. The countdown skips that value, so
		// only other positive values decay.
		if (icade_joy_mem != 0)
		{
			icade_btn_on_cnt = 99999;
		}
		else if (icade_btn_on_cnt > 0 && icade_btn_on_cnt != 99999)
		{
			icade_btn_on_cnt--;
		}
		if (zoom_down_flg != 0 || zoom_up_flg != 0)
		{
			// While zooming, the four direction bits (201) are stripped from every output.
			global_trg &= ~201L;
			global_joy &= ~201L;
			global_trg &= ~201L;
			gameLibWork.joy &= ~201L;
			gameLibWork.joyAdd &= ~201L;
			gameLibWork.joyTrg &= ~201L;
			gameLibWork.joyAddTrg &= ~201L;
			icade_joy_mem &= ~201L;
		}

		// Button 4 repeat: joyPad follows the button while it is held, and joyCntPad pulses
		// _KEY_DIR_SELECT. Held from rest, it pulses on the first call, again six calls later (the
		// count falls from 10 to 4, then 5 is added), and then every five calls.
		work.joyCntPad = 0L;
		work.joyPad = 0L;
		if (work.joyCntPadCnt > 0L)
		{
			work.joyCntPadCnt--;
		}
		if (pad != 0)
		{
			if (work.joyCntPadCnt == 0L)
			{
				work.joyCntPad = (long)(_KEY_DIR_SELECT);
				work.joyCntPadCnt = 10L;
			}
			else if (work.joyCntPadCnt < 5L)
			{
				work.joyCntPadCnt += 5L;
				work.joyCntPad = (long)(_KEY_DIR_SELECT);
			}
			work.joyPad = (long)(_KEY_DIR_SELECT);
		}
		st_select_key = 0L;

		return;
	}

	// タグ表示関係のパターン通りのボタン押下時動き
	private void btntrg_tag_typ_set()
	{
		// The pending cursor delta picks a side id, with x checked before y: negative x gives 3,
		// positive x 1, negative y 0, positive y 2. With tag_typ_flg bit 2048 set, the id goes
		// into icade_btn_num_trg. If the flag blocking that side is set, the bit of that side's
		// tag button from dim_key_tag_dir_btn_get is raised as a trigger.
		long brit;
		int id;
		gameSystem.GameLib work = gameLibWork;

		id = -1;
		if (sys_menu_csr_add_x < 0)
		{
			id = 3;
		}
		else if (sys_menu_csr_add_x > 0)
		{
			id = 1;
		}
		else if (sys_menu_csr_add_y < 0)
		{
			id = 0;
		}
		else if (sys_menu_csr_add_y > 0)
		{
			id = 2;
		}
		if ((tag_typ_flg & 2048) != 0)
		{
			if (id == 3 || id == 1 || id == 0 || id == 2)
			{
				icade_btn_num_trg = id;
			}
		}

		// 上移動不可能
		if ((tag_typ_flg & 128) != 0 && id == 0)
		{
			brit = dim_key_tag_dir_btn_get(128);
			gameLibWork.joyTrg |= brit;
			gameLibWork.joyAddTrg |= brit;
			gameLibWork.joyNowTrg |= brit;
			icade_joy_mem |= brit;
		}
		// 下移動不可能
		else if ((tag_typ_flg & SYS_KEY_BUTTON_OFF) != 0 && id == 2)
		{
			brit = dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_OFF);
			gameLibWork.joyTrg |= brit;
			gameLibWork.joyAddTrg |= brit;
			gameLibWork.joyNowTrg |= brit;
			icade_joy_mem |= brit;
		}
		// 左移動不可能
		if ((tag_typ_flg & SYS_KEY_BUTTON_MOVE_END) != 0 && id == 3)
		{
			brit = dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_MOVE_END);
			gameLibWork.joyTrg |= brit;
			gameLibWork.joyAddTrg |= brit;
			gameLibWork.joyNowTrg |= brit;
			icade_joy_mem |= brit;
		}
		// 右移動不可能
		else if ((tag_typ_flg & SYS_KEY_BUTTON_ON) != 0 && id == 1)
		{
			brit = dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_ON);
			gameLibWork.joyTrg |= brit;
			gameLibWork.joyAddTrg |= brit;
			gameLibWork.joyNowTrg |= brit;
			icade_joy_mem |= brit;
		}
	}
	// カーソル移動
	private void dim_key_csr_move(int addx, int addy)
	{
		// Moves the cursor in check_key_dim_tbl by (addx, addy). Nothing happens when the table
		// has no rows or the delta is zero.
		if (check_key_dim_y > 0)
		{
			// 移動変化量がある
			if (addx != 0 || addy != 0)
			{
				int dir, dir2;
				int old_select_x = check_dim_key_csr_x;
				int old_select_y = check_dim_key_csr_y;

				check_dim_key_csr_x += addx;
				check_dim_key_csr_y += addy;

				// Rows wrap both ways: with 3 rows, y = -1 becomes 2 and y = 3 becomes 0.
				while (check_dim_key_csr_y < 0)
				{
					check_dim_key_csr_y += check_key_dim_y;
				}
				while (check_dim_key_csr_y >= check_key_dim_y)
				{
					check_dim_key_csr_y = 0;
				}

				// Columns wrap both ways across the 10-column table.
				while (check_dim_key_csr_x < 0)
				{
					check_dim_key_csr_x += 10;
				}
				while (check_dim_key_csr_x >= 10)
				{
					check_dim_key_csr_x = 0;
				}

				dir = dir2 = 0;
				// Empty cells (-1) are skipped. Moving right onto one jumps to column 0; otherwise
				// the cursor steps left until it finds a button. Example: a row has buttons in
				// columns 0 to 2 and the cursor is at 2. With addx = +1, column 3 is empty, so x
				// becomes 0 and dir = 1. From column 0 with addx = -1, x wraps to 9 and steps down
				// to 2 with dir = -1.
				while (check_dim_key_csr_x >= 0 && check_dim_key_csr_y >= 0 && check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y] == -1)
				{
					if (addx > 0)
					{
						check_dim_key_csr_x = 0;
						dir = 1;
					}
					else if ((addx < 0) || (icade_cur_loop_typ == 0))
					{
						check_dim_key_csr_x--;
						dir = -1;
					}
					// With loop type 1, the row is adjusted the same way for vertical moves, and
					// dir2 records the direction.
					if (icade_cur_loop_typ == 1)
					{
						if (addy > 0)
						{
							check_dim_key_csr_y = 0;
							dir2 = 1;
						}
						else if (addy < 0)
						{
							check_dim_key_csr_y--;
							dir2 = -1;
						}
					}
				}
				// マイナスは不味い
				if (check_dim_key_csr_x < 0)
				{
					check_dim_key_csr_x = 0;
				}
				if (check_dim_key_csr_y < 0)
				{
					check_dim_key_csr_y = 0;
				}
				int snd_ok = icade_cur_snd_ok;
				// A wrap paired with its tag_typ_flg bit counts as a page turn. The direction bit
				// that the input path masks out for that flag (64, 128, 8 or 1) is raised as a
				// trigger instead. The landing cell is stored in icade_page_over_x/y, and the
				// cursor sound is muted.
				if (dir != 0 || dir2 != 0)
				{
					gameSystem.GameLib work = gameLibWork;
					long meta = 0L;
					if (dir > 0 && (tag_typ_flg & 8192) != 0)
					{
						meta |= 64L;
					}
					else if (dir < 0 && (tag_typ_flg & 16384) != 0)
					{
						meta |= 128L;
					}
					if (dir2 > 0 && (tag_typ_flg & 32768) != 0)
					{
						meta |= 8L;
					}
					else if (dir2 < 0 && (tag_typ_flg & 65536) != 0)
					{
						meta |= 1L;
					}
					if (meta != 0)
					{
						gameLibWork.joyTrg |= meta;
						gameLibWork.joyAddTrg |= meta;
						gameLibWork.joyNowTrg |= meta;
						icade_joy_mem |= meta;
						icade_page_over = 1;
						icade_page_over_x = check_dim_key_csr_x;
						icade_page_over_y = check_dim_key_csr_y;
						snd_ok = 0;
					}
				}

				// カーソル移動すなわちSND_EFFECT_CURSOR_MOVE
				if (old_select_x != check_dim_key_csr_x || old_select_y != check_dim_key_csr_y)
				{
					// A move selects the button under the new cell only in cursor mode, that is,
					// when dim_key_flg was set for this call.
					if (dim_key_flg != 0)
					{
						icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, snd_ok);
					}
				}
			}
		}
	}

	// ディムチェック
	private void check_dim_key_get()
	{
		// Rebuilds check_key_dim_tbl by visiting buttons in reading order through
		// chk_dim_near_idx. Each button goes into the next column of the current row. A button
		// whose y/4 is larger than the previous one's starts a new row, after the rest of the old
		// row is filled with -1. Example: buttons at (0,0), (8,0) and (0,40) give row 0 = [b0, b1,
		// -1...] and row 1 = [b2, -1...], with x_max 2 and y_max 2.
		int i, j, ret;
		int term = 0;
		check_key_dim_min_idx = -1;
		check_key_dim_x = 0;
		check_key_dim_y = 0;
		check_key_dim_x_max = 0;
		check_key_dim_y_max = 0;
		while (term == 0)
		{
			ret = chk_dim_near_idx(check_key_dim_min_idx);
			if (check_key_dim_min_idx == -1 && ret != -1)
			{
				check_key_dim_sx = 0;
				check_key_dim_sy = 0;
				check_key_dim_min_idx = ret;
			}
			else if (ret != -1)
			{
				i = (int)(sys_button_key[ret, 0] / 4);
				j = (int)(sys_button_key[ret, 1] / 4);
				if (j > check_key_dim_min_y)
				{
					for (i = check_key_dim_x; i < 10; i++)
					{
						check_key_dim_tbl[i][check_key_dim_y] = -1;
					}
					check_key_dim_y++;
					check_key_dim_y_max = check_key_dim_y;
					if (check_key_dim_x_max < check_key_dim_x)
					{
						check_key_dim_x_max = check_key_dim_x;
					}
					check_key_dim_x = 0;
				}
				check_key_dim_min_idx = ret;
			}
			else
			{
				term = 1;
			}
			if (term == 0)
			{
				if (check_key_dim_min_idx != -1)
				{
					check_key_dim_tbl[check_key_dim_x][check_key_dim_y] = check_key_dim_min_idx;
					check_key_dim_min_x = (int)(sys_button_key[check_key_dim_min_idx, 0] / 4);
					check_key_dim_min_y = (int)(sys_button_key[check_key_dim_min_idx, 1] / 4);
					check_key_dim_x++;
				}
			}
		}
		// The last row is closed the same way when the loop ends. If no button was found, the
		// table keeps zero rows.
		if (check_key_dim_x > 0)
		{
			for (i = check_key_dim_x; i < 10; i++)
			{
				check_key_dim_tbl[i][check_key_dim_y] = -1;
			}
			check_key_dim_y++;
			check_key_dim_y_max = check_key_dim_y;
			if (check_key_dim_x_max < check_key_dim_x)
			{
				check_key_dim_x_max = check_key_dim_x;
			}
		}

		//メニュー変更直後でボタンが消えている時はカーソルを移動できない。
		if (check_dim_key_csr_num != -1)	//-1 の時はそのままにしておく．非 -1 ならカーソル移動を実施．
		{
			//XとYがどちらも0の時は、メニュー変更直後。readytimeを-1に設定しておく。
			if (check_dim_key_csr_num_chg_wait < 0 && check_key_dim_x_max > 0 && check_key_dim_y_max > 0)
			{
				// A negative wait is released as soon as the table has buttons. A positive wait
				// delays the cursor restore by that many calls.
				check_dim_key_csr_num_chg_wait = 0;
			}
			if (check_dim_key_csr_num_chg_wait == 0)
			{
				//テーブルマックスが魔っている時にカーソル移動が必要だったら。
				if (check_key_dim_x_max > 0 && check_key_dim_y_max > 0)
				{
					// Looks for the cell whose button number (KEY_DIR_SC_UP column) equals
					// check_dim_key_csr_num. If none matches, x and y stay 0 and the cursor goes
					// to the top-left cell. check_key_dim_min_idx is reused as the scan variable.
					int x, y;
					int dam = 0;
					x = y = 0;
					for (j = 0; j < check_key_dim_y_max; j++)
					{
						for (i = 0; i < check_key_dim_x_max; i++)
						{
							check_key_dim_min_idx = check_key_dim_tbl[i][j];
							if (check_key_dim_min_idx != -1)
							{
								int tmp_num = (int)sys_button_key[check_key_dim_min_idx, KEY_DIR_SC_UP];
								if (tmp_num == check_dim_key_csr_num)
								{
									x = i;
									y = j;
									dam = 1;
									break;
								}
							}
						}
						if (dam != 0)
						{
							break;
						}
					}
					check_dim_key_csr_x = x;
					check_dim_key_csr_y = y;
				}
				else
				{
					check_dim_key_csr_x = check_dim_key_csr_y = 0;
				}
				// -1 marks the restore as done, so it runs once per request.
				check_dim_key_csr_num = -1;
			}
			else if (check_dim_key_csr_num_chg_wait > 0)
			{
				check_dim_key_csr_num_chg_wait--;
			}
		}
	}


	// 一番近いボタンのインデックス番号を返す
	private int chk_dim_near_idx(int idx)
	{
		// Returns the enabled entry of a listed type (column 11 equal to 10 or to 14..44) whose
		// reading-order key, y/4 * SYS_KEY_BUTTON_MOVE_END + x/4, is the smallest one strictly
		// above the key of entry idx (or above -1 when idx is -1). It returns -1 when none is
		// left. When entries share a key, only the lowest-indexed one is ever returned, because
		// the next search needs a strictly larger key.
		int i, nidx;
		int near = 9999999;
		int x, y;
		x = y = 0;
		nidx = -1;

		// 前回のボタン番号
		if (idx != -1)
		{
			x = (int)(sys_button_key[idx, 0] / 4);
			y = (int)(sys_button_key[idx, 1] / 4);
			idx = y * SYS_KEY_BUTTON_MOVE_END + x;	// 極座標みたいなもの
		}
		for (i = 0; i < KEY_ALL_WORK_IDX; i++)
		{
			if (sys_button_key[i, KEY_DIR_SC_UP] != -1)
			{
				int btn_typ = (int)sys_button_key[i, 11];
				switch (btn_typ)
				{
					case 10:
					case 14:
					case 15:
					case 16:
					case 17:
					case 18:
					case 19:
					case 20:
					case 21:
					case 22:
					case 23:
					case 24:
					case 25:
					case 26:
					case 27:
					case 28:
					case 29:
					case 30:
					case 31:
					case 32:
					case 33:
					case 34:
					case 35:
					case 36:
					case 37:
					case 38:
					case 39:
					case 40:
					case 41:
					case 42:
					case 43:
					case 44:
						x = (int)(sys_button_key[i, 0] / 4);
						y = (int)(sys_button_key[i, 1] / 4);
						int tmpnum = y * SYS_KEY_BUTTON_MOVE_END + x;	// 極座標みたいなもの
						if (tmpnum < near && tmpnum > idx)
						{
							near = tmpnum;
							nidx = i;
						}
						break;
				}
			}
		}
		return nidx;
	}

	//フリックがどのタグに乗っているか検索できるように、タグのサイズを広げるための処理
	private void sys_key_resize()
	{
		// Resets each enabled entry's rectangle (columns 0..3: x, y, width, height) from its base
		// copy in columns 4..7, then enlarges it. Each of KEY_DIR_1 passes tries to push every
		// side of every entry out by one unit. A step is kept only if it overlaps no other enabled
		// entry, not counting entries whose KEY_DIR_SC_DN type is 5. Two tags facing a gap
		// therefore grow in turn and meet near its middle.
		int idx = 0;
		int i, j;
		int dir;
		for (; idx < KEY_ALL_WORK_IDX; idx++)
		{
			int dat = (int)sys_button_key[idx, KEY_DIR_SC_UP];
			if (dat != -1)
			{
				sys_button_key[idx, 0] = sys_button_key[idx, 4];
				sys_button_key[idx, 1] = sys_button_key[idx, 5];
				sys_button_key[idx, 2] = sys_button_key[idx, 6];
				sys_button_key[idx, 3] = sys_button_key[idx, 7];
			}
		}
		for (dir = 0; dir < KEY_DIR_1; dir++)
		{
			idx = 0;
			for (; idx < KEY_ALL_WORK_IDX; idx++)
			{
				int dat = (int)sys_button_key[idx, KEY_DIR_SC_UP];
				if (dat != -1)
				{
					for (i = 0; i < 4; i++)
					{
						int x = (int)sys_button_key[idx, 0];
						int y = (int)sys_button_key[idx, 1];
						int w = (int)sys_button_key[idx, 0] + (int)sys_button_key[idx, 2];
						int h = (int)sys_button_key[idx, 1] + (int)sys_button_key[idx, 3];
						bool resize = false;
						switch (i)
						{
							case 0: x--; break;
							case 1: y--; break;
							case 2: w++; break;
							case 3: h++; break;
						}

						for (j = 0; j < KEY_ALL_WORK_IDX; j++)
						{
							int dat2 = (int)sys_button_key[j, KEY_DIR_SC_UP];
							int file = (int)sys_button_key[j, KEY_DIR_SC_DN];
							if (dat2 != -1 && idx != j && file != 5)
							{
								int x2 = (int)sys_button_key[j, 0];
								int y2 = (int)sys_button_key[j, 1];
								int w2 = (int)sys_button_key[j, 0] + (int)sys_button_key[j, 2];
								int h2 = (int)sys_button_key[j, 1] + (int)sys_button_key[j, 3];
								// The test is half-open, so rectangles that only share an edge do
								// not overlap and tags may grow until they touch.
								if (x < w2 && w > x2 && y < h2 && h > y2)
								{
									resize = true;
									break;
								}
							}
						}
						if (!resize)
						{
							sys_button_key[idx, 0] = x;
							sys_button_key[idx, 1] = y;
							sys_button_key[idx, 2] = w - x;
							sys_button_key[idx, 3] = h - y;
						}
					}
				}
			}
		}
	}
	// システム用のキー処理
	//タグを重複させるために、パラメータを増やしまくったため、だいぶ冗長な処理になっている
	private void sys_key_chk(int x, int y, int action)
	{
		// Rebuilds the enlarged rectangles, then, for actions 1 and 3, handles every enabled entry
		// containing (x, y). A type 1 entry also sets selNum from its KEY_DIR_SC_UP column. Each
		// hit's bit is 1 << column 11. While icade_btn_on_cnt is positive the bit is held in
		// joy/joyAdd, and for action 1 only it is also raised as a trigger with menu_select_flg
		// set. After one counted hit, a type 5 entry ends the scan. Action 2 only resizes.
		int i;

		int cnt = 0;

		gameSystem.GameLib work = gameLibWork;
		if (action == 1 || action == 3 || action == 2)
		{
			sys_key_resize();
			for (i = 0; i < KEY_ALL_WORK_IDX; i++)
			{
				int dat = (int)sys_button_key[i, KEY_DIR_SC_UP];
				if (dat != -1 && x >= sys_button_key[i, 0] && x < (sys_button_key[i, 0] + sys_button_key[i, 2])
				    && y >= sys_button_key[i, 1] && y < (sys_button_key[i, 1] + sys_button_key[i, 3]))
				{
					if (action == 1 || action == 3)
					{
						bool selected = false;
						switch ((int)sys_button_key[i, KEY_DIR_SC_DN])
						{
							case 1:	// 箱指定
								work.selNum = shared_data._selNum = dat;
								selected = true;
								break;

							default:
								selected = true;
								break;
						}
						if (cnt > 0 && sys_button_key[i, KEY_DIR_SC_DN] == 5L)
						{
							break;
						}

						if (selected && icade_not_flip_flg == 0)
						{
							long bit = 1L << (int)sys_button_key[i, 11];
							if (icade_btn_on_cnt > 0)
							{
								gameLibWork.joy |= bit;
								gameLibWork.joyAdd |= bit;
								if (action == 1)
								{
									gameLibWork.joyTrg |= bit;
									gameLibWork.joyAddTrg |= bit;
									gameLibWork.joyNowTrg |= bit;
									shared_data.menu_select_flg = 1;
								}
								cnt++;
							}
							icade_joy_mem |= bit;
						}
					}
				}
			}
		}

	}

	// システムキー時間チェック
	private void sys_key_time_chk()
	{
		// Column 14 is a lifetime counted down once per call. At zero or below, the entry is
		// disabled by setting its KEY_DIR_SC_UP column to -1, which every scan here treats as
		// absent.
		for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
		{
			int dat = (int)sys_button_key[i, KEY_DIR_SC_UP];
			if (dat != -1)
			{
				sys_button_key[i, 14]--;
				if (sys_button_key[i, 14] <= 0)
				{
					sys_button_key[i, KEY_DIR_SC_UP] = -1;
				}
			}
		}
	}

	// 移動不可にしていたタグをセットして本来の動きへする
	private void sys_key_req_num_tag(int num, int tag)
	{
		// Tag 1 turns on cursor mode for the next dim_key_move_ctrl call. Any nonzero tag sets bit
		// 1 << (tag & KEY_DIR_17) in tag_typ_flg; the bits tested elsewhere, 2048 to 65536, are
		// 1<<11 to 1<<16. Both flags are cleared at the end of dim_key_move_ctrl.
		if (tag != 0)
		{
			switch (tag)
			{
				case 1:
					dim_key_flg = 1;
					break;
			}
			tag_typ_flg |= 1 << (tag & KEY_DIR_17);
		}
		sys_key_req_num = num;
		sys_key_req_tag = tag;
	}

	/// <summary>
	/// Writes the default button numbers into save slots 102 to 108. The -1 ends the list, so
	/// exactly seven slots are written.
	/// </summary>
	void icade_btn_data_init()
	{
		int idx;
		gameSystem.GameLib work = gameLibWork;

		short[] sys_icade_data_init = new short[] {
			9, 11, 4, 8, 10, 7, 5, -1 };
		for (idx = 0; sys_icade_data_init[idx] != -1; idx++)
		{
			gameLibWork.sys_save[102 + idx] = (sbyte)(sys_icade_data_init[idx]);
		}
	}

	/// <summary>
	/// Reports that the button assignment needs defaults when any of slots 102 to 108 holds 0.
	/// </summary>
	bool icade_btn_data_init_chk()
	{
		bool ret = false;
		if (gameLibWork.sys_save[102] == 0)
		{
			ret = true;
		}
		else
		{
			for (int idx = 102; idx <= 108; idx++)
			{
				if (gameLibWork.sys_save[idx] == 0)
				{
					ret = true;
					break;
				}
			}
		}
		return ret;
	}


	//================================================================
	//ディムキーメイン
	//================================================================
	private void icade_key_ctrl()
	{
		// The table is rebuilt first so the cursor code reads this call's button layout.
		check_dim_key_get();
		dim_key_move_ctrl();
	}

	//================================================================
	// アクションフラグ初期化
	// 引数：なし
	// 返値：なし
	//================================================================
	void icase_joy_act_clr()
	{
		for (int i = 0; i < KEY_DIR_SC_UP; i++)
		{
			icade_joy_act[i] = 0;
		}
	}

	/// <summary>
	/// Turns a key code into a table index and then into a button number. A code with no index (-1)
	/// is ignored.
	/// </summary>
	void xplay_btn_act_req(int keyCode, int type)
	{
		int idx = icade_key_code_tbl_idx_get(keyCode);
		if (idx != -1)
		{
			int btn = icade_key_code_idx_get(idx);
			icase_joy_act_req_set(btn, type);
		}
	}

	//================================================================
	// アクションリクエスト
	// 引数：idx	ボタンタイプ
	//			type	ロングかショートか
	// 返値：なし
	//================================================================
	void icase_joy_act_req(int idx, int type)
	{
		// エラー防止
		if (idx >= 102 && idx <= 108)
		{
			// Only a save slot from 102 to 108 is accepted, and the button number stored in it is
			// the one requested.
			idx = gameLibWork.sys_save[idx];
			icase_joy_act_req_set(idx, type);
		}
	}

	/// <summary>
	/// Only buttons 4 and up whose icade_joy_act_chk is set accept requests. The type is stored
	/// plus 1 so that 0 still means none. Example: type 1 stores 2, and icase_joy_act_chk then
	/// reads column 1 of that button's icade_joy_tbl row.
	/// </summary>
	void icase_joy_act_req_set(int idx, int type)
	{
		// アクションONだったら処理ＯＫ
		if (idx >= 4 && idx < KEY_DIR_SC_UP && icade_joy_act_chk[idx] != 0)
		{
			icade_joy_act[idx] = (sbyte)(type + 1);
		}
	}

	//================================================================
	// アクションチェック
	// 引数：idx
	//================================================================
	long icase_joy_act_chk(int idx)
	{
		int num;
		long brit = 0;

		// A button in request mode yields bits only while a request is pending, from the column
		// that request picks. Other buttons always yield column 0 of their row. The values -2 and
		// -3 are passed up for icade_joy_data_get to treat as back and menu.
		num = icade_joy_data_idx[idx];
		if (icade_joy_act_chk[idx] != 0)
		{
			short tmpasd = icade_joy_act[idx];
			if (tmpasd > 0)
			{
				brit = icade_joy_tbl[num][tmpasd - 1];
			}

		}
		else
		{
			brit = icade_joy_tbl[num][0];
		}
		return brit;
	}

	//================================================================
	// ボタンからデータを得る
	// 引数：なし
	// 返値：なし
	//================================================================
	void icade_joy_data_work_set()
	{
		// Buttons 0 to 3 use their own table rows and never take requests. Each other button is
		// looked up among save slots 102 to 108; the slot found at offset typ gives it row 4 +
		// typ. btn_chk makes the first three slots plain buttons and the last four request-driven.
		// Example: sys_save[105] == 7 gives button 7 row 7 with requests on. A button in no slot
		// keeps its previous values.
		int i, j, data, typ;
		gameSystem.GameLib work = gameLibWork;
		sbyte[] btn_chk = new sbyte[] { 0, 0, 0, 1, 1, 1, 1 };

		// ここだけは固定のため
		icade_joy_data_idx[0] = 0;
		icade_joy_data_idx[1] = 1;
		icade_joy_data_idx[2] = 2;
		icade_joy_data_idx[3] = 3;
		icade_joy_act_chk[0] = 0;
		icade_joy_act_chk[1] = 0;
		icade_joy_act_chk[2] = 0;
		icade_joy_act_chk[3] = 0;
		for (i = 4; i < KEY_DIR_SC_UP; i++)
		{
			data = -1;
			for (j = 102; j <= 108; j++)
			{
				if (gameLibWork.sys_save[j] == i)
				{
					data = j;
					break;
				}
			}
			if (data != -1)
			{
				typ = data - 102;
				icade_joy_data_idx[i] = (sbyte)(4 + typ);
				icade_joy_act_chk[i] = btn_chk[typ];
			}
		}
		icase_joy_act_clr();
	}

	//================================================================
	//キーデータを返す
	//================================================================
	long icade_joy_data_get(int btnNum)
	{
		// Collects the bits of pressed buttons (icade_button_selected) through icase_joy_act_chk.
		// A btnNum of KEY_DIR_SC_UP or more selects every button up to bit 11 (0xfff); a smaller
		// one selects only that button. Results of -2 and -3 set code_escape_on or code_menu_on
		// instead of adding bits; both flags are cleared first, so they reflect only the latest
		// call. A negative btnNum or a set icade_not_flip_flg yields 0.
		int i;
		long ret = 0L;
		code_escape_on = code_menu_on = false;
		if (btnNum < 0 || icade_not_flip_flg != 0)
		{
			return 0L;
		}
		int mask;

		int allsel;
		if (btnNum >= KEY_DIR_SC_UP)
		{
			allsel = 0xfff;
		}
		else
		{
			allsel = 1 << btnNum;
		}

		for (i = 0; i < KEY_DIR_SC_UP; i++)
		{
			mask = 1 << i;
			if ((allsel & mask) != 0 && icade_button_selected[i])
			{
				long ans = icase_joy_act_chk(i);
				if (ans == -2)
				{
					// ESCAPE動作
					code_escape_on = true;
				}
				else if (ans == -3)
				{
					// メニュー指示動作
					code_menu_on = true;
				}
				else if (ans != 0)
				{
					ret |= ans;
				}
				continue;
			}
		}
		return ret;
	}
	//================================================================
	//指定の値を持つボタンのインデックスを返す。
	//================================================================

	int sys_button_key_idx_get(int typ, int dat)
	{
		// Returns the first enabled entry whose column typ equals dat, or -1 if there is none.
		int i;
		int ret = -1;
		for (i = 0; i < KEY_ALL_WORK_IDX; i++)
		{
			if (sys_button_key[i, KEY_DIR_SC_UP] != -1 && sys_button_key[i, typ] == dat)
			{
				ret = i;
				break;
			}
		}
		return ret;
	}
	//================================================================
	//タグに対応するボタンのビットを返す。
	//================================================================
	long dim_key_tag_joy_get(int tag)
	{
		// Maps a tag to the bit 1 << column 11 of the entry carrying that tag in its KEY_DIR_SC_DN
		// column. It returns 0 for tag 0, when there is no such entry, or when column 11 is 0.
		long rtn = 0L;
		if (tag != 0)
		{
			int idx = sys_button_key_idx_get(KEY_DIR_SC_DN, tag);
			if (idx != -1)
			{
				int sbkIdx = (int)sys_button_key[idx, 11];
				if (sbkIdx != 0)
				{
					rtn = (1L << sbkIdx);
				}
			}
		}
		return rtn;
	}

	long dim_key_tag_dir_btn_get(int tagFlg)
	{
		// At most one tag from each pair applies. 128 with button 0 gives tag 7, else
		// SYS_KEY_BUTTON_OFF with button 2 gives 9. SYS_KEY_BUTTON_MOVE_END with button 3 gives
		// 10, else SYS_KEY_BUTTON_ON with button 1 gives 8. The two tags' bits are ORed together.
		long rtn = 0L;
		int tag = 0;
		if ((tagFlg & 128) != 0 && icade_button_selected[0])
		{
			tag = 7;
		}
		else if ((tagFlg & SYS_KEY_BUTTON_OFF) != 0 && icade_button_selected[2])
		{
			tag = 9;
		}
		rtn |= dim_key_tag_joy_get(tag);
		tag = 0;
		if ((tagFlg & SYS_KEY_BUTTON_MOVE_END) != 0 && icade_button_selected[3])
		{
			tag = 10;
		}
		else if ((tagFlg & SYS_KEY_BUTTON_ON) != 0 && icade_button_selected[1])
		{
			tag = 8;
		}
		rtn |= dim_key_tag_joy_get(tag);
		return rtn;
	}

	//================================================================
	//移動先のボタン番号を返す。
	//================================================================
	int icade_pos_num_get(int x, int y)
	{
		// Returns the button number in the KEY_DIR_SC_UP column of the entry at grid cell (x, y),
		// or -1 for an empty cell.
		int idx, n;
		gameSystem.GameLib work = gameLibWork;
		idx = check_key_dim_tbl[x][y];
		n = -1;
		if (idx != -1)
		{
			n = (int)sys_button_key[idx, KEY_DIR_SC_UP];
		}
		return n;
	}

	// 箱指定番号セットして箱指定フラグをセットする

	void icade_csr_move_num_set(int x, int y, int snd)
	{
		int num;
		gameSystem.GameLib work = gameLibWork;
		// Selects the button under the cell by setting selNum in both work and shared_data. An
		// empty cell changes nothing, and a sound is requested only when snd is nonzero.
		num = icade_pos_num_get(x, y);
		if (num >= 0)
		{
			work.selNum = shared_data._selNum = num;
			if (snd != 0)
			{
				snd_req_sub(work, KEY_DIR_SC_DN, 1);
			}
		}
	}

}
