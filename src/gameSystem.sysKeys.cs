/*
 * Turns raw input into per-key press, release and "up" bit masks for the game loop. The Input_*
 * helpers poll Unity axes and buttons under a lazily fetched platform prefix, and use fixed
 * keyboard keys when that prefix is null. Touch handling works on a table of on-screen key
 * rectangles in sys_button_key, filled by sys_key_req and its variants. sys_key_button_on,
 * sys_key_button_move and sys_key_button_off hit-test a touch point against that table, call the
 * key's handler and set bits in the two-slot on/off/up buffers. sys_key_ctrl folds those slots
 * into one frame's result, and sys_key_ctrl_end must follow it to drop keys that were pressed and
 * released in the same window.
 */
using UnityEngine;


public partial class gameSystem{
	// i pod slideパッドキー取得用ライブラリ
	private 		bool Input_GetButtonDown(int no) {
		// The prefix is fetched only while it is still null, so on the keyboard path
		// GetPlatformPrefix is called again on every call until it returns a value.
		if (ama_key_str==null) {
			ama_key_str = GetPlatformPrefix();
		}

		// A null prefix means keyboard input: codes 0-3 are the arrow keys (up, down, right, left)
		// and 4-12 are single letter keys.
		if (ama_key_str==null) {
			switch (no) {
				case 0: if (Input.GetKeyDown(KeyCode.UpArrow))		return true	;		break;
				case 1:	if (Input.GetKeyDown(KeyCode.DownArrow))	return true	;		break;
				case 2:	if (Input.GetKeyDown(KeyCode.RightArrow))	return true	;		break;
				case 3:	if (Input.GetKeyDown(KeyCode.LeftArrow))	return true	;		break;
				case 4:	if (Input.GetKeyDown(KeyCode.A))	return true	;		break;
				case 5:	if (Input.GetKeyDown(KeyCode.B))	return true	;		break;
				case 6:	if (Input.GetKeyDown(KeyCode.X))	return true	;		break;
				case 7:	if (Input.GetKeyDown(KeyCode.Y))	return true	;		break;
				case 8:	if (Input.GetKeyDown(KeyCode.R))	return true	;		break;
				case 9:	if (Input.GetKeyDown(KeyCode.L))	return true	;		break;
				case 10:	if (Input.GetKeyDown(KeyCode.P))	return true	;		break;
				case 11:	if (Input.GetKeyDown(KeyCode.M))	return true	;		break;
				case 12:	if (Input.GetKeyDown(KeyCode.H))	return true	;		break;
			}
			return false;
		}

		// While sys_key_clr_time is above zero every button reads as not pressed.
		if (sys_key_clr_time>0) {
			return false;
		}
		bool		ok;
		// Codes 4 and up, other than 10 and 11, are virtual buttons named by the prefix plus
		// ama_key[no], tested with Unity's edge-triggered GetButtonDown.
		if (no>=4 && no != 11 && no != 10) {
			ok = Input.GetButtonDown(ama_key_str+ama_key[no]);
			if (ok == true) return true;			// 押した時のイベント
			return false;
		} else 
		if (no == 11) {
			return false;
		} else
		if (no == 10) {
			// Code 10 is read as an analog axis. Its magnitude is scaled to percent and counts as
			// pressed at 20 or more while bit 10 of l2r2_flg is clear; for example, a raw -0.25
			// becomes 25 and reports a press.
			float sens = (Input.GetAxisRaw(ama_key_str+ama_key[no]));
			if (sens < 0) sens = -sens;
			sens *= 100;
			if (sens >= 20 && (l2r2_flg&(1<<no)) == 0 ) {
				return true;			// 押した時のイベント
			}
			return false;
		}

		// Directions 0-3 come from the sign of the raw D-pad axes. This is a level test, so it
		// stays true on every call while the pad is held, not only on the first frame.
		float pad_x = Input.GetAxisRaw(ama_key_str+"DpadX");
		float pad_y = Input.GetAxisRaw(ama_key_str+"DpadY");

		switch (no) {
			case 0:	if (pad_y > 0)	return true	;		break;
			case 1:	if (pad_y < 0)	return true	;		break;
			case 2:	if (pad_x > 0)	return true	;		break;
			case 3:	if (pad_x < 0)	return true	;		break;
		}
		return false;
	}
	/// <summary>
	/// Mirror of Input_GetButtonDown for releases; it shares the same prefix cache and code
	/// numbering.
	/// </summary>
	private 		bool Input_GetButtonUp(int no) {
		if (ama_key_str==null) {
			ama_key_str = GetPlatformPrefix();
		}
		if (ama_key_str==null) {
			switch (no) {
				case 0: if (Input.GetKeyUp(KeyCode.UpArrow))		return true	;		break;
				case 1:	if (Input.GetKeyUp(KeyCode.DownArrow))	return true	;		break;
				case 2:	if (Input.GetKeyUp(KeyCode.RightArrow))	return true	;		break;
				case 3:	if (Input.GetKeyUp(KeyCode.LeftArrow))	return true	;		break;
				case 4:	if (Input.GetKeyUp(KeyCode.A))	return true	;		break;
				case 5:	if (Input.GetKeyUp(KeyCode.B))	return true	;		break;
				case 6:	if (Input.GetKeyUp(KeyCode.X))	return true	;		break;
				case 7:	if (Input.GetKeyUp(KeyCode.Y))	return true	;		break;
				case 8:	if (Input.GetKeyUp(KeyCode.R))	return true	;		break;
				case 9:	if (Input.GetKeyUp(KeyCode.L))	return true	;		break;
				case 10:	if (Input.GetKeyUp(KeyCode.P))	return true	;		break;
				case 11:	if (Input.GetKeyUp(KeyCode.M))	return true	;		break;
				case 12:	if (Input.GetKeyUp(KeyCode.H))	return true	;		break;
			}
			return false;
		}

		// While sys_key_clr_time is above zero every code reports a release, which is the opposite
		// of the down check.
		if (sys_key_clr_time>0) {
			return true;
		}
		bool		ok;
		if (no>=4 && no != 11 && no != 10) {
			ok = Input.GetButtonUp(ama_key_str+ama_key[no]);
			if (ok == true) return true;			// 押された時のイベント
			return false;
		} else 
		if (no == 10) {
			// Code 10 reports a release once its magnitude falls below 20 percent with bit 10 of
			// l2r2_flg set, and it clears that bit so the release fires only once. Directions 0-3
			// and code 11 never report a release on the prefixed path.
			float sens = (Input.GetAxisRaw(ama_key_str+ama_key[no]));
			if (sens < 0) sens = -sens;
			sens *= 100;
			if (sens < 20 && (l2r2_flg&(1<<no)) != 0) {
				l2r2_flg &= ~(1<<(no&31));
				return true;			// 押した時のイベント
			}
		}
		return false;
	}
	/// <summary>
	/// Raw left-stick X from the prefixed axis; returns 0 when no platform prefix exists.
	/// </summary>
	private 		float	get_ana_key_x() {
		if (ama_key_str==null) {
			ama_key_str = GetPlatformPrefix();
		}
		if (ama_key_str==null) {
			return 0;
		}
		float x = Input.GetAxisRaw(ama_key_str+"LeftStickX");
		return x;
	}
	/// <summary>
	/// Raw left-stick Y; returns 0 on the keyboard path, like get_ana_key_x.
	/// </summary>
	private 		float	get_ana_key_y() {
		if (ama_key_str==null) {
			ama_key_str = GetPlatformPrefix();
		}
		if (ama_key_str==null) {
			return 0;
		}
		float y = Input.GetAxisRaw(ama_key_str+"LeftStickY");
		return y;
	}
	
	/// <summary>
	/// Two slots per buffer, chosen by sys_key_buff_idx, so that touch events can be written into
	/// one slot while sys_key_ctrl ORs both. Each bit is a key's entry in key_idx_flg_tbl. The
	/// fields are static, so every instance shares them.
	/// </summary>
	public static long[]	sys_on_key_buff		=	new	long[2];
	public static long[] 	sys_off_key_buff	=	new	long[2];

	/// <summary>
	/// Per-key "release pending" marks used by sys_key_req_sub with key_dir -2 and -3. It is
	/// indexed up to KEY_DIR_MAX, so it must be allocated with at least that many entries before
	/// those calls.
	/// </summary>
	public static long[]	sys_req_release_req;

	/// <summary>
	/// Clears the touch slots, the touch counter, the remembered same-window releases, the four
	/// flick trackers and the double-touch state.
	/// </summary>
	public void touch_ctrl_init() {
		for (int idx=0;idx<TOUCH_CTRL_MAX;idx++) {
			touch_posi_work[idx,0] = -1;
		}
		touch_time = 0;
		end_off_key = 0;
		gameLibWork.next_key_trg = 0;
		
		for (int i = 0;i < 4;i++) {
			flick_start_x[i] = -1;
			flick_start_y[i] = -1;
			flick_time[i] = 0;
		}

		double_touch_init(false);
	}
	// 操作ポジションがキー内部なら、キー番号を返す
	public int touch_posi_key_chk(int xw,int yw) {
		for (int i=0;i<KEY_ALL_WORK_IDX;i++) {
			if ((sys_button_key[i,0] != -1)
				&&	(sys_button_key[i,0] <= xw && xw <= sys_button_key[i,0]+sys_button_key[i,2] 
					&& sys_button_key[i,1] <= yw && yw <= sys_button_key[i,1]+sys_button_key[i,3])
					) {
				return i;
			}
		}
		return -1;
	}
	// 操作ポジション番号を返す
	public int touch_posi_idx_chk(int x,int y,int mode) {
		int key_no = touch_posi_key_chk(x,y);
		if (key_no == KEY_DIR_MOVE) {
			return 0;
		} else {
			return 1;
		}
	}
	public void 	touch_posi_idx_free(int idx) {
		touch_posi_work[idx,0] = -1;
		touch_posi_work[idx,1] = -1;		// 押し続けているか
		touch_posi_work[idx,2] = -1;		// x移動量
		touch_posi_work[idx,3] = -1;		// y移動量
		touch_posi_work[idx,4] = -1;		// 直前keyscreenういう
	}
	// 操作ポジションをkeyリピートの状態にする
	public int touch_posi_ctrl() {
		int ret = 1;
		if (sys_key_old_cnt_w == 0 && sys_key_old_cnt == 0) {
			ret = 0;
		}
		sys_key_old_cnt_w = sys_key_old_cnt;
		touch_time +=1;
		return ret;
	}
	/// <summary>
	/// Returns the slot in use and flips sys_key_buff_idx between 0 and 1.
	/// </summary>
	public int     sys_key_buff_idx_chg() {
		int idx = (int)sys_key_buff_idx;
		sys_key_buff_idx = (sys_key_buff_idx+1) & 1;
		return idx;
	}
	public int chk_key_req_ana() {
		if (sys_button_key[KEY_DIR_MOVE,0] != -1) {
			return 1;
		}
		return 0;
	}
	/// <summary>
	/// When no touch was counted for two calls in a row, the analog direction state and both on
	/// slots are cleared before merging.
	/// </summary>
	public long  sys_key_ctrl(int idx,out long up_key) {
		if (touch_posi_ctrl()	== 0) {
			shared_data.analog_key_dir_flg = 0;
			shared_data.analog_key_dir_flg_old = 0;
			shared_data.analog_key_dir_idx_old = 0;
			for (int i=0;i<2;i++) {
				sys_on_key_buff[i] = 0;
			}
		}
		long	on_key,off_key,_up_key;
		on_key = 0;
		off_key = 0;
		_up_key = 0;
		for (int i=0;i<2;i++) {
			on_key |= sys_on_key_buff[i];
			off_key |= sys_off_key_buff[i];
			_up_key |= up_sys_key_buff[i];
		}
		// Keys that were both pressed and released within the window are kept in on_key for this
		// frame and removed from the release set. For example, on=0b0110 and off=0b1010 give
		// end_off=0b0010, off=0b1000 and on=0b0110; the up mask reports only keys that are still
		// on.
		end_off_key = (on_key & off_key);	// 押したと同じで離されたキーを記録しておく
		off_key &= ~end_off_key;
		on_key &= ~off_key;
		up_key = on_key & _up_key;
		for (int i=0;i<2;i++) {
			// Keys that were really released are removed from the on slots, and the off and up
			// slots are emptied, so each event is consumed once.
			sys_on_key_buff[i] &= ~off_key;	// ～が終了したと同時に～した場合は、終了イベントがおかしいので
			sys_off_key_buff[i] = 0;
			up_sys_key_buff[i] = 0;
		}
		// While sys_key_req_wait is positive it counts down and the call returns -1 instead of the
		// key mask. The buffers have still been consumed.
		if (shared_data.sys_key_req_wait>0) {
			shared_data.sys_key_req_wait--;
			return -1;
		}
		return on_key;
	}
	// 押したと同じで離されたキーを記録しておく をクリアする
	public void sys_key_ctrl_end(){
		for (int i=0;i<2;i++) {
			sys_on_key_buff[i] &= ~end_off_key;
		}
	}
	public void sys_key_work_init() {
		touch_ctrl_init();
		sys_on_key_buff[0] 		= 0;
		// -1L sets all 64 bits, so every key starts in the released state.
		sys_off_key_buff[0] 	= -1L;

		sys_on_key_buff[1] 		= 0;
		sys_off_key_buff[1] 	= -1L;

		last_sys_key_buff[0]	= 0;
		last_sys_key_buff[1]	= 0;

		up_sys_key_buff[0]		= 0;
		up_sys_key_buff[1]		= 0;

		sys_key_buff_idx = 0;

		// Every key slot is unregistered: the rectangle and copy columns (0-7), the move tracking,
		// the handler ids, the press state and the KEY_DIR_SC_UP column.
		for (int i=0; i<KEY_ALL_WORK_IDX ; i++) {
			for (int j=0; j<8 ; j++ ) {
				sys_button_key[i,j]	= -1;
			}
			sys_key_ana[i,0] = 0;
			sys_key_ana[i,1] = 0;

			for (int j=0;j<3;j++) {
				for (int k=0;k<2;k++) {
					sys_button_set_move[i,j,k] = -1;
				}
			}

			sys_key_proc[i] = 0;
			sys_key_draw_proc[i] = 0;
			sys_button_set_idx[i] = -1;

			sys_button_key[i,KEY_DIR_SC_UP]	= -1;
		}
		sys_key_req_num_tag(-1,0);
		
		check_dim_key_init();
		check_dim_key_csr_init();
	}
	/// <summary>
	/// The screen size is stored before sys_key_work_init runs. touch_ctrl_init runs here and again
	/// inside sys_key_work_init.
	/// </summary>
	public void sys_key_init(int sx,int sy) {
		dim_key_work_init();
		icade_init();
		touch_ctrl_init();

		SysScreenSizeX = sx;
		SysScreenSizeY = sy;
		
		sys_key_work_init();
		drag_area_init();
		
		sys_key_spd_x = sys_key_spd_y = 0;
		
		sys_katamuki_init(11,9);	// キーの傾きを取る
	}
	public void sys_key_all_draw_proc() {
		for (int i=0; i<KEY_ALL_WORK_IDX; i++ ) {
			switch (sys_key_draw_proc[i]) {
				case 0:		break;
				case 1:		break;
				case 2:		break;
			}
		}
	}
	 
	/// <summary>
	/// With sys_key_req_hosei_flg set, a positive size below USER_KEY_BUTTON_MAX is grown to that
	/// size around the same centre. For example, with a maximum of 80, x=100 and szx=40 become x=80
	/// and szx=80.
	/// </summary>
	public void sys_key_req(int key_dir,int x,int y,int szx,int szy,int draw_prog,int proc_prog) {
		if (gameLibWork.sys_key_req_hosei_flg != 0) {
			int k = USER_KEY_BUTTON_MAX;
			if (szx > 0 && szx < k) {
				x -= ((k - szx)/2);
				szx = k;
			}
			if (szy > 0 && szy < k) {
				y -= ((k - szy)/2);
				szy = k;
			}
		}
		sys_key_req_sub(key_dir,x,y,szx,szy,0,0,draw_prog,proc_prog);
	}
	/// <summary>
	/// Same request with position and size doubled, so callers can pass half-scale coordinates.
	/// </summary>
	public void sys_key_reqS(int key_dir,int x,int y,int szx,int szy,int draw_prog,int proc_prog) {
		sys_key_req(key_dir,x*2,y*2,szx*2,szy*2,draw_prog,proc_prog);
	}
	/// <summary>
	/// Registers a key with extra analog values, which are stored in sys_key_ana. It skips the size
	/// adjustment that sys_key_req applies.
	/// </summary>
	public void sys_key_req_ana(int key_dir,int x,int y,int szx,int szy,int ana_x,int ana_y,int draw_prog,int proc_prog) {
		sys_key_req_sub(key_dir,x,y,szx,szy,ana_x,ana_y,draw_prog,proc_prog);
	}

	/// <summary>
	/// Writes one key slot, or all KEY_DIR_MAX slots when key_dir is negative. The draw offset is
	/// added only for a single non-negative key.
	/// </summary>
	public void sys_key_req_sub(int key_dir,int x,int y,int szx,int szy,int ana_x,int ana_y,int draw_prog,int proc_prog) {
		int		idx,st,ed;
		int 	key_dir_ofs_x = x;
		int 	key_dir_ofs_y = y;
		int 	key_dir_ofs_szx = szx;
		int 	key_dir_ofs_szy = szy;
		int 	key_dir_ofs_ana_x = ana_x;
		int 	key_dir_ofs_ana_y = ana_y;
		
		if (key_dir < 0) {
			st = 0;
			ed = KEY_DIR_MAX;
			switch (key_dir) {
			case -1:
			case -5:
				break;
			// -2 only marks every key for release; nothing else changes until a later -3 call.
			case -2:	// rls_req
				for (int i=0;i<ed;i++) {
					sys_req_release_req[i] = 1;
				}
				return;
			// -3 releases each marked key by re-registering it with an all -1 rectangle, which
			// goes through the release branch below.
			case -3:	// rls_reqs:release実行を行う
				for (int i=0;i<ed;i++) {
					if (sys_req_release_req[i] != 0) {
						sys_req_release_req[i] = 0;
						sys_key_req(i,-1,-1,-1,-1,0,0);
					}
				}
				return;
			}
		} else {
			x += (int)draw_ofx;
			y += (int)draw_ofy;
			key_dir_ofs_x = x;
			key_dir_ofs_y = y;
			
			st = key_dir;
			ed = key_dir+1;
		}
		for (int i=st; i<ed; i++ ) {
			int		left,top;
			left = top = 0;

			// Each slot starts again from the saved request values, because clipping changes x, y,
			// szx and szy inside the loop.
			x= key_dir_ofs_x;
			y= key_dir_ofs_y;
			szx= key_dir_ofs_szx;
			szy= key_dir_ofs_szy;

			ana_x= key_dir_ofs_ana_x;
			ana_y= key_dir_ofs_ana_y;

			sys_req_release_req[i] = 0;
			int on_off = 0;
			// A slot that was unregistered before this call gets its press state reset further
			// down.
			if (sys_button_key[i,0] == -1) {
				on_off = 1;
			}
			if (x != -1 || y != -1 || szx != -1 || szy != -1) {
				// Parts of a rectangle that extend past the screen origin are cut off. For
				// example, with screen_ofx=0, x=-10 and szx=50 become x=0 and szx=40, and column 8
				// records 10.
				if (x < -screen_ofx) {
					szx += (x - (-screen_ofx));
					left = (x - (-screen_ofx));
					x = -screen_ofx;
				}
				if (y < -screen_ofy) {
					szy += (y - (-screen_ofy));
					top = (y - (-screen_ofy));
					y = -screen_ofy;
				}
			} else {
				// An all -1 request is a release: analog keys reset their gauges and the move key
				// resets its direction state.
				if (i >= KEY_DIR_ANA_ALL && i <= KEY_DIR_ANA_ALL4) {
					idx = i - KEY_DIR_ANA_ALL;
					gameWork.analog_gage_x = 0;
					shared_data.analog_gage_y = 0;
					shared_data.analog_gage_x_w[idx] = 0;
					shared_data.analog_gage_y_w[idx] = 0;
					
					sys_button_set_move[i,2,0] = -1;
					sys_button_set_move[i,2,1] = -1;
				} else if (i == KEY_DIR_MOVE) {
					shared_data.analog_key_dir_flg = 0;
					shared_data.analog_key_dir_flg_old = 0;
					shared_data.analog_key_dir_idx_old = 0;
				}
				// Unless key_dir is -5, the key is also marked released in both off slots and
				// dropped from both on slots, so sys_key_ctrl reports it as up.
				if (key_dir != -5 ) {
					sys_off_key_buff[0] |= key_idx_flg_tbl[i];
					sys_off_key_buff[1] |= key_idx_flg_tbl[i];
					sys_on_key_buff[0] &= ~key_idx_flg_tbl[i];
					sys_on_key_buff[1] &= ~key_idx_flg_tbl[i];
				}
			}

			// Columns 0-3 hold the live rectangle used for hit tests and 4-7 a copy. Columns 8 and
			// 9 hold the clipped amounts, column 11 the requested key_dir, and the two KEY_DIR_SC
			// columns the current request number and tag.
			sys_button_key[i,4]= x;
			sys_button_key[i,5]= y;
			sys_button_key[i,6]= szx;
			sys_button_key[i,7]= szy;
			sys_button_key[i,8]= -left;
			sys_button_key[i,9]= -top;
			sys_button_key[i,0]= x;
			sys_button_key[i,1]= y;
			sys_key_ana[i,0]	= ana_x;
			sys_key_ana[i,1]	= ana_y;
			sys_button_key[i,2]= szx;
			sys_button_key[i,3]= szy;
			if (on_off != 0) {
				sys_button_set_idx[i] = -1;
			}

			sys_key_proc[i]= proc_prog;
			sys_key_draw_proc[i] = draw_prog;
			sys_button_key[i,11]= key_dir;
			sys_button_key[i,KEY_DIR_SC_UP]	= sys_key_req_num;
			sys_button_key[i,KEY_DIR_SC_DN]	= sys_key_req_tag;

			sys_button_key[i,14]= 2;
		}
		sys_key_req_num_tag(-1,0);
	}
	/// <summary>
	/// Sends an OFF event to every registered key's handler and then resets the buffers as in
	/// sys_key_work_init, leaving the key rectangles in place. Setting the off slots to -1 makes
	/// every key read as released.
	/// </summary>
	public 		void sys_key_req_init() {
		touch_ctrl_init();
		for (int i=0; i<KEY_ALL_WORK_IDX; i++) {
			if (sys_button_key[i,0] != -1) {
				switch (sys_key_proc[i]) {
					case 0:		break;
					case 1:		key_on_proc_menu(i,SYS_KEY_BUTTON_OFF);		break;
					case 2:		key_on_proc(i,SYS_KEY_BUTTON_OFF);		break;
					case 3:		key_on_proc_ana(i,SYS_KEY_BUTTON_OFF);		break;
				}
			}
		}
		sys_on_key_buff[0] 		= 0;
		sys_off_key_buff[0] 	= -1;

		sys_on_key_buff[1] 		= 0;
		sys_off_key_buff[1] 	= -1;

		last_sys_key_buff[0]	= 0;
		last_sys_key_buff[1]	= 0;

		up_sys_key_buff[0]		= 0;
		up_sys_key_buff[1]		= 0;

		shared_data.sys_key_req_wait = 0;
	}
	
	/// <summary>
	/// Unregisters one key by clearing columns 0-7 and its move tracking. Columns 8 and up, the
	/// draw handler and the press state keep their values. Out-of-range indexes are ignored.
	/// </summary>
	public 		void sys_key_release(int key_dir) {
		int			idx = key_dir;
		if (idx >= 0 && idx < KEY_ALL_WORK_IDX) {
			for (int j=0; j<8 ; j++ ) {
				sys_button_key[idx,j]	= -1;
			}
			for (int j=0;j<3;j++) {
				for (int k=0;k<2;k++) {
					sys_button_set_move[idx,j,k] = -1;
				}
			}
			sys_key_proc[idx] = 0;
		}
	}

	/// <summary>
	/// With mode non-zero, this is a real press: the first key under the point gets an ON event, is
	/// removed from both off slots and is set in the current on slot. With mode zero it only
	/// collects the bits of every key under the point into in_key_work.
	/// </summary>
	public void sys_key_button_on(int x,int y,int mode) {
		int			i,j,k;

		int idx;
		if ((idx = touch_posi_idx_chk(x,y,mode)) == -1) {
			return;
		}
		
		if (shared_data.sys_key_req_wait != 0) {		// 上のキーが押されたら無効(離したというイベントを返す為
			return;
		}
		
		j = x;k = y;
		if (idx != -1) {
			if (mode != 0) {
				// Stores the touch position for this slot. Column 2 is replaced by the pressed key
				// index when a key is hit.
				sys_buton_old_posi[idx,0] = j;
				sys_buton_old_posi[idx,1] = k;
				sys_buton_old_posi[idx,2] = -1;
		
				if (icade_btn_on_cnt > 2) icade_btn_on_cnt = 2;
			}
			for (i=0;i<KEY_ALL_WORK_IDX;i++) {
				if ((sys_button_key[i,0] != -1)
					&&	(sys_button_key[i,0] <= j && j <= sys_button_key[i,0]+sys_button_key[i,2] 
						&& sys_button_key[i,1] <= k && k <= sys_button_key[i,1]+sys_button_key[i,3])
						) {
					if (mode != 0) {
						sys_buton_old_posi[idx,2] = i;
						
						sys_button_set_move[i,0,0] = x;
						sys_button_set_move[i,0,1] = y;
						sys_button_set_move[i,1,0] = -1;
						sys_button_set_move[i,1,1] = -1;
						// The drag origin is set only when the key was not already pressed, so
						// sliding back onto a held key keeps its first origin.
						if (sys_button_set_idx[i] == -1) {
							sys_button_set_move[i,2,0] = x;
							sys_button_set_move[i,2,1] = y;	// 親指でキー押下した時を距離の起点とする
						}
	
						switch (sys_key_proc[i]) {
							case 0:		break;
							case 1:		key_on_proc_menu(i,SYS_KEY_BUTTON_ON);		break;
							case 2:		key_on_proc(i,SYS_KEY_BUTTON_ON);		break;
							case 3:		key_on_proc_ana(i,SYS_KEY_BUTTON_ON);		break;
						}
						
						sys_off_key_buff[(int)sys_key_buff_idx] &= ~key_idx_flg_tbl[i];
						sys_off_key_buff[(int)(sys_key_buff_idx+1)&1] &= ~key_idx_flg_tbl[i];
						sys_on_key_buff[(int)sys_key_buff_idx] |= key_idx_flg_tbl[i];

						last_sys_key_buff[idx] = key_idx_flg_tbl[i];
						sys_button_set_idx[i] = SYS_KEY_BUTTON_ON;
						
						break;
					} else {
						in_key_work |= key_idx_flg_tbl[i];
					}
				}
			}
		}
	}
	public void sys_key_button_move(int x,int y,int mode) {
		int			f;
		int     i1,j,k;
		int			keyidx;
		int			idx,w;
		int			kidx;

		// まず、押されたポジションチェック
		if ((idx = touch_posi_idx_chk(x,y,mode)) == -1) {
			return;
		}
		// 今押された処理
		if (shared_data.sys_key_req_wait != 0) {		// 上のキーが押されたら無効(離したというイベントを返す為
			return;
		}
		// 次に移動先のキーポジションを取る
		j = x;k = y;
		f = 0;
		i1 = 0;
		w = -1;
		keyidx = -1;
		// Finds the first registered key under the new point.
		while (i1<KEY_ALL_WORK_IDX && w == -1) {
			if ((sys_button_key[i1,0] != -1)
				&&	(sys_button_key[i1,0] <= j && j <= sys_button_key[i1,0]+sys_button_key[i1,2] 
					&& sys_button_key[i1,1] <= k && k <= sys_button_key[i1,1]+sys_button_key[i1,3])
					) {
				w = i1;
				keyidx = i1;
			}
			i1++;
		}
		// 移動先にキーが無かったら
		kidx = -1;
		if (keyidx != -1) {
			// kidx is the key this slot was on before, kept only when it differs from the key now
			// under the point.
			if (touch_posi_work[idx,4] == keyidx) {	// 同じでは無いなら
			} else {
				kidx = (int)touch_posi_work[idx,4];
			}
		} else {
			kidx = (int)touch_posi_work[idx,4];
			// When the point is on no key and no key was remembered, every key within 320 of the
			// point on both axes gets an OFF event. The distance along an axis is 0 while the
			// point is inside the key's span; for example, a key spanning x 100-150 with the point
			// at x 400 is 250 away and is released.
			if (kidx != KEY_DIR_MOVE && kidx == -1) {
				for (i1=0;i1<KEY_ALL_WORK_IDX;i1++) {
					if ((sys_button_key[i1,0] != -1)) {
						int				tmp1 = 0;
						int				tmp2 = 0;
						if (j < sys_button_key[i1,0]) {
							tmp1 = (int)(sys_button_key[i1,0] - j);
						} else if (j > (sys_button_key[i1,0]+sys_button_key[i1,2])) {
							tmp1 = (int)(j - (sys_button_key[i1,0]+sys_button_key[i1,2]));
						}
						if (k < sys_button_key[i1,1]) {
							tmp2 = (int)(sys_button_key[i1,1] - k);
						} else if (k > (sys_button_key[i1,1]+sys_button_key[i1,3])) {
							tmp2 = (int)(k - (sys_button_key[i1,1]+sys_button_key[i1,3]));
						}
						if (tmp1 < 320 && tmp2 < 320) {
							sys_button_set_move[i1,1,0] = x;
							sys_button_set_move[i1,1,1] = y;
							sys_button_set_move[i1,2,0] = x;
							sys_button_set_move[i1,2,1] = y;	// y軸成分を含んだ値を返す＞親指でキー押下した時を距離の起点とする
							switch (sys_key_proc[i1]) {
								case 0:		break;
								case 1:		key_on_proc_menu(i1,SYS_KEY_BUTTON_OFF);		break;
								case 2:		key_on_proc(i1,SYS_KEY_BUTTON_OFF);		break;
								case 3:		key_on_proc_ana(i1,SYS_KEY_BUTTON_OFF);		break;
							}
							sys_off_key_buff[(int)sys_key_buff_idx] |= key_idx_flg_tbl[i1] | last_sys_key_buff[idx];
							last_sys_key_buff[idx] = 0;
							sys_button_set_idx[i1] = -1;
							sys_buton_old_posi[idx,2] = -1;
						}
					}
				}				
			}
		}
		
		// 移動先は必ず移動専用キー
		if (kidx == KEY_DIR_MOVE) {
			kidx = -1;
			w = KEY_DIR_MOVE;
		}
		
		// 次の位置を覚えておく
		sys_buton_old_posi[idx,0] = j;
		sys_buton_old_posi[idx,1] = k;
		sys_buton_old_posi[idx,2] = -1;

		// The key the finger left gets an OFF event and its bit plus this slot's last key go into
		// the current off slot.
		if (kidx != -1 && mode != 0 ) {	// 以前にキー押下
			i1 = kidx;
			sys_button_set_move[i1,1,0] = x;
			sys_button_set_move[i1,1,1] = y;
			sys_button_set_move[i1,2,0] = x;
			sys_button_set_move[i1,2,1] = y;	// 親指でキー押下した時を距離の起点とする
			switch (sys_key_proc[i1]) {
				case 0:		break;
				case 1:		key_on_proc_menu(i1,SYS_KEY_BUTTON_OFF);		break;
				case 2:		key_on_proc(i1,SYS_KEY_BUTTON_OFF);		break;
				case 3:		key_on_proc_ana(i1,SYS_KEY_BUTTON_OFF);		break;
			}
			sys_off_key_buff[(int)sys_key_buff_idx] |= key_idx_flg_tbl[i1] | last_sys_key_buff[idx];
			last_sys_key_buff[idx] = 0;
			sys_button_set_idx[i1] = -1;
			sys_buton_old_posi[idx,2] = -1;
		}
		if (w != -1) {
			i1 = w;
			if (sys_button_key[i1,0] <= j && j <= sys_button_key[i1,0]+sys_button_key[i1,2]) {
				if (sys_button_key[i1,1] <= k && k <= sys_button_key[i1,1]+sys_button_key[i1,3]) {
					if (mode != 0) {
						// Entering the move key when it is not yet in MOVE state is handled as a
						// fresh press. If the move key is already moving, or another key already
						// has the MOVE bit, the key is set on and gets a MOVE event.
						if ((key_idx_flg_tbl[i1]&_KEY_DIR_MOVE) != 0 && (sys_button_set_idx[i1] == -1 || (sys_button_set_idx[i1]&SYS_KEY_BUTTON_MOVE) == 0)) {
							sys_key_button_on(j,k,mode);
						} else if ((key_idx_flg_tbl[i1]&_KEY_DIR_MOVE) != 0 || (sys_button_set_idx[i1] != -1 && (sys_button_set_idx[i1]&SYS_KEY_BUTTON_MOVE) != 0)) {
							sys_on_key_buff[(int)sys_key_buff_idx] |= key_idx_flg_tbl[i1];
							last_sys_key_buff[idx] = key_idx_flg_tbl[i1];
							sys_button_set_idx[i1] = SYS_KEY_BUTTON_MOVE;

							sys_button_set_move[i1,2,0] = x;
							sys_button_set_move[i1,2,1] = y;	// 親指でキー押下した時を距離の起点とする

							switch (sys_key_proc[i1]) {
								case 0:		break;
								case 1:		key_on_proc_menu(i1,SYS_KEY_BUTTON_MOVE);		break;
								case 2:		key_on_proc(i1,SYS_KEY_BUTTON_MOVE);		break;
								case 3:		key_on_proc_ana(i1,SYS_KEY_BUTTON_MOVE);		break;
							}
							sys_buton_old_posi[idx,2] = i1;
						}
					} else {
						in_key_work |= key_idx_flg_tbl[i1];
					}
				}
				return;
			}
		}
		if (mode != 0) {
			sys_buton_old_posi[idx,0] = j;
			sys_buton_old_posi[idx,1] = k;
			sys_buton_old_posi[idx,2] = -1;
		}
	}
	/// <summary>
	/// Releases the key under the lifted finger. If there is none, it uses the key remembered for
	/// this touch slot, and failing that it releases any key near the point.
	/// </summary>
	public void sys_key_button_off(int x,int y,int mode) {
		int			i,j,k,w,sd;

		int idx;
		if ((idx = touch_posi_idx_chk(x,y,mode)) == -1) {
			return;
		}

		if (shared_data.sys_key_req_wait != 0) {		// 上のキーが押されたら無効(離したというイベントを返す為
			return;
		}
		
		j = x;k = y;
		
		if (mode != 0) {
			sys_buton_old_posi[idx,0] = j;
			sys_buton_old_posi[idx,1] = k;
		}
		
		i = 0;
		w = -1;
		sd = -1;
		while (i<KEY_ALL_WORK_IDX && w == -1) {
			if ((sys_button_key[i,0] != -1)
				&&	(sys_button_key[i,0] <= j && j <= sys_button_key[i,0]+sys_button_key[i,2] 
					&& sys_button_key[i,1] <= k && k <= sys_button_key[i,1]+sys_button_key[i,3])
					) {
				w = i;
				sd = i;
			}
			i++;
		}

		if (w == -1) {
			w = sys_buton_old_posi[idx,2];
		}
		
		if (w == -1) {
			// tmp1 and tmp2 start at 9999, so a key qualifies only when the point lies outside its
			// span on both axes and within 160 of it on each. For example, for a key spanning x
			// 100-150 and y 200-240, the point (170,260) releases it but (120,260) does not.
			for (i=0;i<KEY_ALL_WORK_IDX;i++) {
				if ((sys_button_key[i,0] != -1)) {
					int			tmp1 = 9999;
					int			tmp2 = 9999;
					if (j < sys_button_key[i,0]) {
						tmp1 = (int)(sys_button_key[i,0] - j);
					} else if (j > (sys_button_key[i,0]+sys_button_key[i,2])) {
						tmp1 = (int)(j - (sys_button_key[i,0]+sys_button_key[i,2]));
					}
					if (k < sys_button_key[i,1]) {
						tmp2 = (int)(sys_button_key[i,1] - k);
					} else if (k > (sys_button_key[i,1]+sys_button_key[i,3])) {
						tmp2 = (int)(k - (sys_button_key[i,1]+sys_button_key[i,3]));
					}
					if (tmp1 < 160 && tmp2 < 160) {
						sys_button_set_move[i,1,0] = x;
						sys_button_set_move[i,1,1] = y;
						sys_button_set_move[i,2,0] = x;
						sys_button_set_move[i,2,1] = y;	// y軸成分を含んだ値を返す＞親指でキー押下した時を距離の起点とする
						switch (sys_key_proc[i]) {
							case 0:		break;
							case 1:		key_on_proc_menu(i,SYS_KEY_BUTTON_OFF);		break;
							case 2:		key_on_proc(i,SYS_KEY_BUTTON_OFF);		break;
							case 3:		key_on_proc_ana(i,SYS_KEY_BUTTON_OFF);		break;
						}
						sys_off_key_buff[(int)sys_key_buff_idx] |= key_idx_flg_tbl[i] | last_sys_key_buff[idx];
						last_sys_key_buff[idx] = 0;
						sys_button_set_idx[i] = -1;
						sys_buton_old_posi[idx,2] = -1;
					}
				}
			}
		} else {
			i = w;
			// ポジション覚えてるのをクリア
			if (idx != -1) {
				touch_posi_idx_free(idx);
			}

			if (mode != 0) {
				sys_button_set_move[i,1,0] = x;
				sys_button_set_move[i,1,1] = y;
				sys_button_set_move[i,2,0] = x;
				sys_button_set_move[i,2,1] = y;	// y軸成分を含んだ値を返す＞親指でキー押下した時を距離の起点とする
				switch (sys_key_proc[i]) {
					case 0:		break;
					case 1:		key_on_proc_menu(i,SYS_KEY_BUTTON_OFF);		break;
					case 2:		key_on_proc(i,SYS_KEY_BUTTON_OFF);		break;
					case 3:		key_on_proc_ana(i,SYS_KEY_BUTTON_OFF);		break;
				}
				sys_off_key_buff[(int)sys_key_buff_idx] |= key_idx_flg_tbl[i] | last_sys_key_buff[idx];
				last_sys_key_buff[idx] = 0;
				sys_button_set_idx[i] = -1;
				sys_buton_old_posi[idx,2] = -1;

				// Only a lift that lands inside a key (sd set) adds the key to up_sys_key_buff.
				// sys_key_ctrl reports it as up_key while the key is still on, so a lift through
				// the remembered-key fallback produces no up event.
				if (sd >= 0) {
					up_sys_key_buff[idx] |= key_idx_flg_tbl[i];
				}
			} else {
				out_key_work |= key_idx_flg_tbl[w];
			}
		}
	}
}
