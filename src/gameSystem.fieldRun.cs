public partial class gameSystem
{
	/***************************************\
	           ゲーム基本処理
	\***************************************/

	//----------------------------------------------------------------------
	//	hit_chk2
	//・説　明：指定位置の取得イベント番号を取得（左上の絶対座標XY指定）
	//・引　数：x,y : 座標
	//・戻り値：イベント番号
	//----------------------------------------------------------------------
	int hit_chk2(GameLib app,
									short x,
									short y,
									sbyte muki, 	//キャラの向き
									short chrDis	//キャラの幅
									)
	{
		//キャラクタの向く方向に移動した際の座標を取得する。
		x = muki_pos_get(app, 0, (short)( x / app.map_cel_size ), muki, chrDis / app.map_cel_size );
		// Both axes go through muki_pos_get with the pixel position and chrDis first divided into
		// map cells, so the probe moves in whole cells. With a cell size of 16, x = 40, muki 0 and
		// chrDis 16, cell 2 becomes 3. With muki 0 and chrDis 0 the probe is just the cell under
		// the point.
		y = muki_pos_get(app, 1, (short)( y / app.map_cel_size ), muki, chrDis / app.map_cel_size );
		// hitX/hitY are set before the bounds test, so callers get the probed cell's top-left
		// pixel position even when it lies off the map.
		app.hitX = (short)( x * app.map_cel_size );
		app.hitY = (short)( y * app.map_cel_size );

		// Bounds are in cells against map_size_x/map_size_y; any probe outside them reports 0xff
		// instead of reading map_data.
		if( x < 0 || x >= app.map_size_x ||
			y < 0 || y >= app.map_size_y		) {
			return 0xff;
		}
		// Only the low byte of the map cell is returned.
		return	app.map_data[x][y] & 0xff;
	}
	//----------------------------------------------------------------------
	//	hit_chk
	//・説　明：指定位置の取得イベント番号を取得（左上の絶対座標XY指定）
	//・引　数：x,y : 座標
	//・戻り値：イベント番号
	//----------------------------------------------------------------------
	int hit_chk(GameLib app,
									short x,
									short y,
									sbyte muki, 	//キャラの向き
									short chrDis	//キャラの幅
									) {
		//キャラクタの向く方向に移動した際の座標を取得する。
		x = muki_pos_get(app, 0, (short)( x / USER_KEY_BUTTON_MAX ), muki, chrDis / USER_KEY_BUTTON_MAX );
		// Same probe as hit_chk2, but the grid unit is USER_KEY_BUTTON_MAX rather than
		// map_cel_size.
		y = muki_pos_get(app, 1, (short)( y / USER_KEY_BUTTON_MAX ), muki, chrDis / USER_KEY_BUTTON_MAX );
		// hitX/hitY are snapped down to a multiple of USER_KEY_BUTTON_MAX before the bounds test.
		app.hitX = (short)( x * USER_KEY_BUTTON_MAX );
		app.hitY = (short)( y * USER_KEY_BUTTON_MAX );

		// The map is treated here as map_size_x*2 by map_size_y*2 units of USER_KEY_BUTTON_MAX;
		// outside that, SYS_KEY_BUTTON_ON is returned in place of cell data.
		if( x < 0 || x >= app.map_size_x * 2 ||
			y < 0 || y >= app.map_size_y * 2		) {
			return SYS_KEY_BUTTON_ON;
		}
		// get_atr_data takes pixel coordinates again, so the unit index is multiplied back out
		// before the call.
		int ret = get_atr_data( app, x * USER_KEY_BUTTON_MAX , y * USER_KEY_BUTTON_MAX );
		return ret;
	}
	/// <summary>
	/// Takes pixel coordinates, reads the map cell through map_data_get, then marks it if a live
	/// standing character covers the point. talk_chk relies on that mark to decide whether to
	/// search for someone ahead.
	/// </summary>
	private short get_atr_data(GameLib app, int x, int y) {
		// マップの当たりに、立っているキャラ（足元で調べる種類以外）の印 0xaa を重ねる
		int hit = map_data_get(app, x / USER_KEY_BUTTON_MAX, y / USER_KEY_BUTTON_MAX);
		// The player slot, dead characters, and the types that are checked underfoot (2, 9, 11,
		// KEY_DIR_SC_UP) never add the mark. Each other character's box runs from gchr_x/gchr_y
		// for gchr_atr_size_x/y pixels, right and bottom edges excluded.
		for( int i = 0; i < app.eveChrCnt; i++ ) {
			int t = app.gchr_char_type[i];
			if( i != app.plyIdx && gchr_chk_life(app, i) && t != 2 && t != 9 && t != 11 && t != KEY_DIR_SC_UP &&
				x >= app.gchr_x[i] && x < app.gchr_x[i] + app.gchr_atr_size_x[i] && y >= app.gchr_y[i] && y < app.gchr_y[i] + app.gchr_atr_size_y[i] ) {
				// OR keeps the map bits, so two overlapping characters give the same result as
				// one.
				hit |= 0xaa;
			}
		}
		// The map value and the mask both fit in a short, so the cast keeps every bit that was
		// built.
		return (short)hit;
	}

	//----------------------------------------------------------------------
	// map_ptn_chk
	//・説　明：マップサイズと合致したパターンのチェック
	//・引　数：x,y     : チップ単位の位置
	//・引　数：size_x  : 横サイズ
	//・引　数：size_y  : 縦サイズ
	//・引　数：ptn     : パターン
	//・引　数：mode    : 0=足下あたり判定、1=１サイズ判定
	//・戻り値：0=なし、1=有り
	//----------------------------------------------------------------------
	int map_ptn_chk(GameLib app, int x, int y, int size_x, int size_y, int ptn, int mode) {

		// x/y arrive in pixels and are turned into map_data indices here. The caller must keep
		// every scanned cell inside map_data, because no bounds test follows.
		x /= app.map_cel_size;
		y /= app.map_cel_size;

		// 足元あたり判定の場合
		if( mode == 0 ){
			// Mode 0 steps across every second column but down every row. With size_x 2 and size_y
			// 1 it reads (x,y), (x,y+1), (x+2,y) and (x+2,y+1).
			for( int i = 0; i < size_x * 2; i += 2 ){
				for( int j = 0; j < size_y * 2; j++ ){
					if( ( app.map_data[x+i][y+j] & 0xff ) == ptn ) {
						// The first cell whose low byte equals ptn ends the scan.
						return 1;
					}
				}
			}
		}
		else {
			// Mode 1 steps every second index on both axes. With size_x 2 and size_y 1 it reads
			// only (x,y) and (x+2,y).
			for( int i = 0; i < size_x * 2;  i += 2 ){
				for( int j = 0; j < size_y * 2;  j += 2 ){
					if( ( app.map_data[x+i][y+j] & 0xff ) == ptn ) {
						return 1;
					}
				}
			}
		}
		// Reached only when no scanned cell matched.
		return 0;
	}



	//----------------------------------------------------------------------
	//	talk_chk
	//・説　明：指定位置のキャラ番号を取得
	//・引　数：x,y : 座標
	//		mode	0,3=足元のキャラを調査
	//				それ以外=向いている方向のキャラを調査
	//----------------------------------------------------------------------
	int talk_chk(GameLib app,
									short x,
									short y,
									sbyte muki,
									int mode)
	{
		int i;

		// Modes 0 and 3 look at the player's own spot. Every other mode first moves the point one
		// USER_KEY_BUTTON_MAX step in the facing direction.
		if( mode != 0 && mode != 3 ) {
			//キャラクタの向く方向に移動した際の座標を取得する。
			x = muki_pos_get(app, 0, x , muki, USER_KEY_BUTTON_MAX );
			y = muki_pos_get(app, 1, y , muki, USER_KEY_BUTTON_MAX );
		}

		// With muki 0 and size 0, hit_chk reads the point itself. Its result only serves as a gate
		// for the search below.
		int hit=hit_chk(app, x, y, (sbyte)0, (short)0);
		// Modes 0, 3 and 5 always search. Other modes search only when get_atr_data left a 0xaa
		// bit at the point, meaning a live standing character may be there.
		if( mode == 0 ||
			mode == 3 ||
			mode == 5 ||
			( hit & 0xaa ) != 0 ){

			// The player's own slot is excluded by chr_idx_search. Modes 0, 3 and 4 scan from the
			// last slot down; the others scan upward.
			i = 	chr_idx_search(app,
									app.plyIdx,
									x,
									y,
									mode );

			if( i != -1 ){
				// The type filter splits the two kinds. Modes 0/3 accept only the underfoot types
				// 2, 11, 9 and KEY_DIR_SC_UP, and every other mode accepts only the remaining
				// types. A hit of the wrong kind gives -1 rather than a search for another
				// character.
				if( (mode != 0 &&
					mode != 3 &&
					app.gchr_char_type[i] != 2 &&
					app.gchr_char_type[i] != 11 &&
					app.gchr_char_type[i] != 9 &&
					app.gchr_char_type[i] != KEY_DIR_SC_UP
					) ||
					( ( mode == 0 || mode == 3)	&&
					  ( app.gchr_char_type[i] == 2 ||
					    app.gchr_char_type[i] == 11 ||
					    app.gchr_char_type[i] == 9 ||
					    app.gchr_char_type[i] == KEY_DIR_SC_UP ))
				){
					return i;
				}
			}
		}
		return -1;
	}

	/***********************************************************/
	/* Function : worp_hani_chk()								*/
	/* 内容     : 範囲チェック                               */
	/***********************************************************/
	bool worp_hani_chk(GameLib app, int x, int y, int i){
		int dx,dy;

		// Only the warp's top-left corner is compared, not its size.
		dx = app.worp_x[i] - x;
		dy = app.worp_y[i] - y;
		// True when both offsets are strictly under 24. With worp_x 100, x 120 gives dx -20 (in
		// range), while x 76 gives dx 24 (out).
		if (dx > -24 && dx < 24 &&
			dy > -24 && dy < 24	) {
			return true;		//有効時
		}
		return false;
	}
	/***********************************************************/
	/* Function : worp_hit_chk()								*/
	/* 内容     : 床当たり判定                               */
	/*          : return値は、床の番号  -1 : 床なし			*/
	/***********************************************************/
	int worp_hit_chk(GameLib app,
							int num_char,
							short x,
							short y,
							int mode) {
		int i;

		// Warps apply only to type-1 characters and to the player while scr_flg[KEY_DIR_23] is
		// clear. Any other caller returns -1, and the warp character's flags are overwritten with
		// KEY_DIR_3 (not OR'd).
		if ((num_char != app.plyIdx 	&&
			 app.gchr_char_type[num_char] != 1) ||
			(num_char == app.plyIdx &&
			 app.scr_flg[KEY_DIR_23] != 0)) {
			app.gchr_flg[ app.worp_chr_idx ] = KEY_DIR_3;
			return -1;
		}

		// Only warps with a nonzero worp_flg are tested. The first in array order wins.
		for (i = 0; i < app.worp_chr_cnt; i++) {
			if (app.worp_flg[i] != 0) {
				// Normal hit: the character's whole box lies inside the warp's box. Mode 1 also
				// accepts a character whose corner is within 24 of the warp corner.
				if ((x >= app.worp_x[i] &&
					 x + app.gchr_atr_size_x[num_char] <= app.worp_x[i] + app.worp_atr_size_x[i] &&
					 y >= app.worp_y[i] &&
					y + app.gchr_atr_size_y[num_char] <= app.worp_y[i] + app.worp_atr_size_y[i]) ||
					( mode == 1 && worp_hani_chk(app,x,y,i))
					) {
					// A type-1 character gets the warp's own index. Any other caller gets the
					// shared warp character slot, with the warp index parked in worp_hit_idx for
					// worp_hit_para_set.
					if (app.gchr_char_type[num_char] == 1) {
						return i;
					}else{
						app.worp_hit_idx = i;
						return app.worp_chr_idx;
					}
				}
			}
		}
		return -1;
	}
	/***********************************************************/
	/* Function : worp_hit_para_set()							*/
	/* 内容     : 当たったワープ床の条件をワープキャラに割り当てる*/
	/***********************************************************/
	void worp_hit_para_set(GameLib app) {
		int j;
		// worp_hit_idx must have been set by worp_hit_chk just before this call, since all copied
		// data is taken from that warp entry.
		int	st = app.worp_hit_idx;

		// Flags are replaced with 1 rather than OR'd, so anything left on this slot, such as the
		// KEY_DIR_3 written by worp_hit_chk, is cleared.
		app.gchr_flg[ app.worp_chr_idx] = 1;
		// Make, old, target and current positions are all set to the warp origin so the slot does
		// not appear to move from a stale spot.
		app.gchr_make_x[ app.worp_chr_idx ] =
		app.gchr_old_x[ app.worp_chr_idx ] = app.gchr_object_x[ app.worp_chr_idx ] =
		app.gchr_x[ app.worp_chr_idx ]     = app.worp_x[st]; //元の位置

		app.gchr_make_y[ app.worp_chr_idx ] =
		app.gchr_old_y[ app.worp_chr_idx ] = app.gchr_object_y[ app.worp_chr_idx ] =
		app.gchr_y[ app.worp_chr_idx ]     = app.worp_y[st];
		app.gchr_muki[ app.worp_chr_idx ] = app.worp_muki[st];

		// The slot takes the warp's box size, so later box tests against this slot use the warp
		// area.
		app.gchr_atr_size_x[ app.worp_chr_idx ] = app.worp_atr_size_x[st]; //活動サイズ
		app.gchr_atr_size_y[ app.worp_chr_idx ] = app.worp_atr_size_y[st];
		app.worp_snd_flg = 1;						//ワープ効果音
		// The warp's parameter list is copied into makParDat, and makParCnt is set to its length.
		app.makParCnt = app.worp_para_cnt[st];
		for (j = 0; j < app.makParCnt; j++) {
			app.makParDat[j] = app.worp_para[st][j];
		}
		// The stored name is one-based. A value of 4 gives scr_hensu[260] = 3, which is also
		// copied to scr_hensu[1114] because it lies in 1..10; a value of 1 gives 0 and is not
		// copied.
		if (app.worp_map_name[st] > 0 ) {		//マップ名表示
			app.scr_hensu[260] = (short)(app.worp_map_name[st] - 1);
			if (app.scr_hensu[260] <= 10 && app.scr_hensu[260] > 0) {
				app.scr_hensu[1114] = app.scr_hensu[260];
			}
		}
		// A nonzero bit number is stored in scr_hensu[268]. Its bit in the table at scr_hensu[312]
		// is set through sint_bit_set only when sint_bit_get reports it clear.
		if (app.worp_bit_num[st] > 0 ) {		//ワープ床での接触ビット
			app.scr_hensu[268] = app.worp_bit_num[st];
			if (sint_bit_get(app, app.scr_hensu, 312, 3, app.worp_bit_num[st]) == 0 ) {
				sint_bit_set(app, app.scr_hensu, 312, 3, app.worp_bit_num[st], 1);
			}
		}
	}
	/***********************************************************/
	/* Function : worp_chr_clr()								*/
	/* 内容     : ワープキャラを消す							*/
	/***********************************************************/
	void worp_chr_clr(GameLib app) {
		// Slot 0 and slots from 180 up are never touched. The OR keeps the slot's other flag bits.
		if (app.worp_chr_idx > 0 && app.worp_chr_idx < 180) {
			app.gchr_flg[app.worp_chr_idx] |= KEY_DIR_2; //消滅
		}
	}

	//----------------------------------------------------------------------
	//	chr_idx_search
	//・説　明：指定位置のキャラ番号を取得
	//・引　数：my      : 自分の番号
	//・引　数：x,y     : 座標
	//・引　数：mode    : 0,1,3,4で四角でサイズチェック、それ以外は距離でチェック
	//・戻り値：キャラ番号 (-1=データ無し)
	//----------------------------------------------------------------------
	int chr_idx_search(GameLib app, int my, short x, short y, int mode) {

		int act, add, end;
		int dis;
		int ret;

		ret = -1;
		// Modes 0 and 4 test warps first, with worp_hit_chk mode 0, so the near-corner test is not
		// used. A type-1 searcher standing on a warp gets SYS_KEY_BUTTON_ON back at once.
		if( mode == 0 || mode == 4 ) {
			ret = worp_hit_chk(app, my, x, y, 0);
			if( ret >= 0 &&
				app.gchr_char_type[my] == 1 ){
				return( SYS_KEY_BUTTON_ON );
			}
		}
		// Modes 0, 3 and 4 scan from the highest slot down, so when several characters match, the
		// last one in the list is returned.
		if( mode != 0 &&
			mode != 3 &&
			mode !=4 ){
			act = 0;
			add = 1;
			end = app.eveChrCnt;
		}
		else {
			act = app.eveChrCnt - 1;
			add = -1;
			end = -1;
		}
		do {
			bool flgCheck = false;
			// Modes 0, 1, 3, 4 (and any negative mode) use a box test. Other modes use the
			// distance between centres.
			if( mode <= 1 ||
				mode == 3 ||
				mode == 4 ) {
				// When the downward scan reaches the slot worp_hit_chk returned, that slot is
				// returned without the life and flag tests. Except in mode 4, and unless the
				// player already stands on it, the warp data is first copied into it.
				if( ret >= 0 &&
					act == ret ){		//worp
					if( mode != 4 &&
						ret != app.ply_atr_now_eve ){
						worp_hit_para_set(app);
					}
					return ret;
				}

				// The searcher's box, sized by its own atr size, must fit wholly inside the
				// candidate's box, placed at the candidate's target position rather than its
				// current one.
				if( x >= app.gchr_object_x[act]									&&
					x + app.gchr_atr_size_x[my] <= app.gchr_object_x[act] + app.gchr_atr_size_x[act]	&&
					y >= app.gchr_object_y[act]									&&
					y + app.gchr_atr_size_y[my] <= app.gchr_object_y[act] + app.gchr_atr_size_y[act] ) {
					flgCheck = true;
				}
			}
			else {
				// Centres are found by adding half a USER_KEY_BUTTON_MAX to both points. The
				// candidate's current position is used here, unlike the box test.
				dis = sub_dis_get(app,
									(x+(USER_KEY_BUTTON_MAX/2)),
									(y+(USER_KEY_BUTTON_MAX/2)),
									(app.gchr_x[act]+(USER_KEY_BUTTON_MAX/2)),
									(app.gchr_y[act]+(USER_KEY_BUTTON_MAX/2)) );
				// A match needs the centres less than one USER_KEY_BUTTON_MAX apart.
				if( dis < USER_KEY_BUTTON_MAX ){
					flgCheck = true;
				}
			}

			// The searcher itself, dead characters and characters with the KEY_DIR_18 flag bit are
			// never returned, even when the position test passed.
			if( act != my &&
				gchr_chk_life(app, act) &&
				(app.gchr_flg[act] & KEY_DIR_18) == 0 &&
				flgCheck ){
				return( act );
			}
			act += add;
		}while( act != end );

		return( -1 );
	}
	//----------------------------------------------------------------------
	//	muki_pos_get()
	//・説　明：キャラクタの向き方向の座標を取得する
	//・引　数：cod,		座標指定 0=x座標 1=y座標
	//・引　数：size,	移動値
	//----------------------------------------------------------------------
	short muki_pos_get(GameLib app, int cod, short pos, sbyte muki, int size) {

		// Even directions move the x coordinate and odd directions move y; the other coordinate
		// comes back unchanged.
		if ( ( muki & 1 ) == cod ) {
			// This parses as (muki + 1) & 2. Directions 0 and 3 add size, and 1 and 2 subtract it.
			// For example, muki 2 gives 3 & 2 = 2, so pos -= size.
			if( ( muki + 1 & 2 ) == 0 ) {
				pos += (short)size;
			}
			else {
				pos -= (short)size;
			}
		}
		return( pos );
	}
	//----------------------------------------------------------------------
	//	run_scr()
	//・説　明：スクリプト処理
	//・引　数：無し
	//----------------------------------------------------------------------
	void run_scr(GameLib app) {
		int i;

		// Script work is cleared and script 0 runs before the empty-map test, so scripts still run
		// when no characters exist.
		run_scr_work_clr(app);
		scr_go(app, 0);

		if( app.eveChrCnt == 0 ) {
			return;
		}

		// While an effect wait is active, only the effect runs this frame. Phase 2 is moved on
		// through efe_wait_set(3), and all movement and scripts below are skipped.
		if ( app.efe_wait_pha != 0 ) {
			if( app.efe_wait_pha == 2 ){
				efe_wait_set(app, 3);
			}
			disp_efe_ctrl(app);
			app.map_rewrite_flg = 1;
			return;
		}

		//自動床・氷床
		if (app.scr_msg_idx == -1 &&	//autoでのメッセージとの兼ね合い
			app.scr_msg_wait == 0 &&	//メッセージ待ちとの兼ね合い
			app.mnuFlg == 0 &&		//メニュー選択中の時は無効
			app.gchr_x[app.plyIdx] % USER_KEY_BUTTON_MAX == 0 && //プレーヤーが動き終わった後で条件の評価
			app.gchr_y[app.plyIdx] % USER_KEY_BUTTON_MAX == 0
			) {
			// Auto and ice floors are evaluated only when no message or menu is up and the player
			// is aligned on the USER_KEY_BUTTON_MAX grid.
			jidou_yuka_mov_chk(app);
			ice_yuka_mov_chk(app);
		}

		// A queued NPC event starts only while scr_hensu[0] is 0 and the player has reached its
		// target position.
		if (app.npc_eve_req != -1 && app.scr_hensu[0] == 0 &&
			app.player_walk_end_flg != 7 &&
			app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx] &&
			app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx] )
		{
			// The requester's index goes into scr_hensu[11], and the request is cleared to -1 so
			// it starts once.
			app.scr_hensu[3] = 0;
			app.scr_hensu[10] = 200;
			app.scr_hensu[11] = (short)app.npc_eve_req;
			app.scr_hensu[0] = 4;
			app.scr_flg[KEY_DIR_22] = 1;
			app.npc_eve_req = -1;
		}

		fukidasi_ctrl(app, 100);	// 100 = チェック無し


		// While scripts are locked or a menu is open, route control, zoom targets and the player's
		// next step are reset, so no queued movement survives.
		if( Scr_lock_chk(app) || app.mnuFlg != 0 ) {
			GSYS.route_ctrl_init( 1 );
			zoom_tx = zoom_ty = -1;
			ply_next_pos_init(app);
		}
		// スクリプト処理
		if( !Scr_lock_chk(app) ) {
			if( app.encounter_init_flg != 0 ) {
				if( app.map_emy_flg != 0 ) {
					// 戦闘に突入する
					encounter_init( app );
				}
				// The encounter request is dropped even when map_emy_flg is 0, so it never carries
				// over to a later frame.
				app.encounter_init_flg = 0;
			}

			// メニュー処理
			if( app.mnuFlg != 0 ) {
				// With a menu open, characters whose flags are nonzero and have bits 0x30 clear
				// still get gchr_cnt_ctrl. The early return then skips all movement and thinking.
				for( i = 0; i < app.eveChrCnt; i++ ) {
					if( app.gchr_flg[i] != 0 &&
							(app.gchr_flg[i] & 0x30) == 0 ) {
						gchr_cnt_ctrl( app,i );
					}
				}
				if( app.mnuFlg == KEY_DIR_18 ) {
					app.map_rewrite_flg = 1;
				}
				menu_ctrl( app );
				return;
			}

			// 表示系には移動入力は通さない
			if( app.scr_msg_wait == 0 ){
				// A running effect (bit 0x80 clear) takes the whole frame and blocks player input.
				// After disp_efe_ctrl, bit 0x80 being set marks it finished; mode 1 then changes
				// gamPha, and both fields are reset.
				if( app.efe_draw_flg != 0 &&
						(app.efe_draw_flg & 0x80) == 0 ) {
					disp_efe_ctrl(app);
					app.map_rewrite_flg = 1;
					app.cptDrw	&= ~8;		// 画面全描画続行用のフラグゼロクリア
					if( (app.efe_draw_flg & 0x80) != 0 ) {
						switch( app.map_effect_mode ) {
						case 1:		// 上昇
							app.gamPha = KEY_DIR_18;
							break;
						case 2:		// 降下
							break;
						}
						app.map_effect_mode = 0;
						app.efe_draw_flg = 0;
					}
					return;
				}
			}
			//ショップ選択
			if( app.scr_hensu[301] != 0 ) {
				// scr_hensu[301] holds the shop selection; it is passed to select_shop_item.
				// sftKeyChg is forced to 3 only while shop_sel_flg is below 21.
				if( app.shop_sel_flg < 21 ) {
					app.sftKeyChg = 3;
				}
				select_shop_item(app, app.scr_hensu[301]);
				return;
			}

			// If the player's handling started a message wait, the pending next step is cleared so
			// the player does not keep walking under it.
			gctrl_player_main(app);
			if( app.scr_msg_wait != 0 ) {
				ply_next_pos_init(app);
			}
		}
		// スクリプト停止→ 移動不可能
		else {
			ply_next_pos_init(app);
		}

		// A menu opened during gctrl_player_main ends the frame here, before characters move.
		if( app.mnuFlg != 0 ) {
			return;
		}

		int c = 0;
		app.map_rewrite_flg = 1;

		// The lock state is read once, so every character in the loop below sees the same value.
		bool @lock = Scr_lock_chk(app);
		view_scrl_ctrl(app);
		// キャラ行動処理
		for( i = 0; i < app.eveChrCnt; i++ ) {
			if( app.gchr_flg[i] != 0 ) {
				int ret = 0;
				// Non-player characters are always allowed to think. The player thinks here only
				// while scripts are locked or move_play_chk holds, the cases where player_main
				// does not drive it.
				if( i != app.plyIdx ||
					@lock ||
					move_play_chk(app, i ))
				{
					// 動ける状態
					ret = 1;
					// Thinking runs when move_char_chk allows it, or when no message is shown or
					// awaited.
					if( move_char_chk(app, i ) ||
						( app.scr_msg_idx == -1 && app.scr_msg_wait == 0 )) {
						ret = gchr_think(app, i,  0 );
						if( i == app.plyIdx ) {
							app.map_rewrite_flg = 1;
						}
					}
				}

				// If thinking did not handle the character (ret 0), a scripted move from
				// chr_mov_code_get is applied. Both coordinates not -1 means an absolute target;
				// otherwise it is a relative move via gchr_move.
				if( ret == 0 && chr_mov_code_get( app,i ) ) {

					if( app.chr_mov_x != -1 &&
						app.chr_mov_y != -1 ) {		// 座標が絶対
						app.gchr_object_x[ i ] = app.chr_mov_x;
						app.gchr_object_y[ i ] = app.chr_mov_y;
						app.gchr_spd[ i ] = app.chr_mov_spd;
					}
					else {
						gchr_move( app, i, app.chr_mov_cod, app.chr_mov_dis, 2, app.chr_mov_spd, 1 );
					}

					// プレイヤーだけは妖精の位置も移動
					if( i == app.plyIdx && app.scr_hensu[3] == KEY_DIR_27 ) {
						fairy_move_chk(app, app.chr_mov_spd, app.chr_mov_dis );
					}
				}

				// For characters with flag bits 0x30 clear, the hit attribute is cleared at the
				// old position and then set again at the target. The map mark therefore follows
				// each character without leaving trails.
				if( (app.gchr_flg[i] & 0x30) == 0 ) {
					if( app.gchr_char_type[i] != 2 &&
						app.gchr_char_type[i] != 11 &&
						app.gchr_char_type[i] != KEY_DIR_SC_UP ) {
						set_hit_atr( app,
									app.gchr_old_x[ i ],
									app.gchr_old_y[ i ],
									app.gchr_atr_size_x[ i ],
									app.gchr_atr_size_y[ i ],
									false );
					}

					if( c == 0 ) {
						gchr_cnt_ctrl(app, i );
					}

					// Types 2, 11 and KEY_DIR_SC_UP never mark the map. A character with flag 0x08
					// and hp at or below 0 leaves no mark unless scr_flg[KEY_DIR_1] is set.
					if( app.gchr_char_type[i] != 2 &&
						app.gchr_char_type[i] != 11 &&
						app.gchr_char_type[i] != KEY_DIR_SC_UP &&
						(app.gchr_flg[i] & 0x30) == 0 ) {
						if( app.scr_flg[KEY_DIR_1] != 0 ||
							( app.gchr_flg[i] & 0x08) == 0 ||
							app.gchr_hp[i] > 0 ) {
							set_hit_atr(app,
										app.gchr_object_x[ i ],
										app.gchr_object_y[ i ],
										app.gchr_atr_size_x[ i ],
										app.gchr_atr_size_y[ i ],
										true );
						}
					}
				}

				// 座標を更新
				app.gchr_old_x[ i ] = app.gchr_object_x[ i ];
				// Old position becomes this frame's target, so next frame's clear removes exactly
				// the mark set above.
				app.gchr_old_y[ i ] = app.gchr_object_y[ i ];
			}
		}
		// The fairy is updated after every character has moved.
		fairy_ctrl(app);
	}
	/***********************************************************/
	/* Function : player_main()									*/
	/* 内容     : プレイヤーの移動処理を行う					*/
	/***********************************************************/
	void player_main(GameLib app) {

		int chr_idx = -1;
		int c;
		int hit;
		int g, h;
		int inx;
		int mov_mode = 0;

		//描画用
		app.map_rewrite_flg = 1;

		// プレイヤーの移動不可状態
		if( move_play_chk(app, app.plyIdx )) {
			// move_play_chk true hands the player to run_scr's character loop instead.
			return;
		}

		// 主人公がＳＣで動いている時
		if( app.move_aft_eve != -1 &&
			app.move_chr_cnt == 1 &&
			( app.scr_msg_wait == 3 || app.mov_next_flg))
		{
			return;
		}

		// プレイヤーの場所
		if( app.ply_atr_now_eve_set_flg ) {
			// Mode 4 finds what the player stands on without running worp_hit_para_set. The flag
			// makes this a one-shot refresh.
			app.ply_atr_now_eve = chr_idx_search( app, 		//更新
							app.plyIdx,
							app.gchr_x[ app.plyIdx ],
							app.gchr_y[ app.plyIdx ], 4 );
			app.ply_atr_now_eve_set_flg = false;
		}
		//飛空挺の高度操作処理
		if (app.air_ship_addy != 0) {

			// While the airship's vertical speed is nonzero, its offset changes each frame and the
			// soft keys are cleared.
			app.air_ship_ofy += app.air_ship_addy;
			app.sftKeyChg  = 0;
			app.sftKeyChg2 = 0;

			// On reaching the ground, landing needs no character underfoot and a map value of at
			// least 12. The value must also be below the first entry of map_hit_tbl for
			// map_png_tbl[0][0] and outside KEY_DIR_23..KEY_DIR_24.
			if (app.air_ship_ofy <= 0) {

				chr_idx = chr_idx_search(app, app.plyIdx, app.gchr_x[ app.plyIdx ], app.gchr_y[ app.plyIdx ], 0);
				c = 0;

				if (chr_idx < 0) {
					hit  = hit_chk2(app, app.gchr_x[ app.plyIdx ], app.gchr_y[ app.plyIdx ],(sbyte) 0, (short)0);
					if (hit < map_hit_tbl[ map_png_tbl[ 0 ][ 0 ] ][ 0 ] && hit >= 12) {
						if (hit < KEY_DIR_23 || hit > KEY_DIR_24) {
							c = 1;
						}
					}
				}

				// An unsuitable spot sends the ship back up at +12. A suitable one ends the
				// descent, starts script 29, records the landing point in scr_hensu[93]/[94] and
				// slot 999, and requests bgm 5.
				if (c == 0) {
					app.air_ship_ofy = 0;
					app.air_ship_addy = 12;
				} else {
					app.air_ship_addy = 0;
					app.air_ship_ofy = 0;
					app.scr_hensu[3]	= 29;
					app.scr_hensu[0]	= 1;
					app.scr_hensu[93]   = app.gchr_x[999] = app.gchr_x[ app.plyIdx ];
					app.scr_hensu[94]   = app.gchr_y[999] = app.gchr_y[ app.plyIdx ];
					bgm_req(app, 5);
				}
			} else if (app.air_ship_ofy >= 0x60) {
				// Climbing is clamped at 0x60 and stops there.
				app.air_ship_ofy = 0x60;
				app.air_ship_addy = 0;
			}
			// During any altitude change the player does nothing else this frame.
			return;
		}//飛空挺処理オワリ

		// Soft key modes are reset only when flag bits 0xc00 are clear. scr_flg[138] selects the
		// alternate second mode.
		if( (app.gchr_flg[app.plyIdx] & 0xc00) == 0 ){
			app.sftKeyChg  = 2;
			app.sftKeyChg2 = 0;
			if( app.scr_flg[138] != 0 ) {
				app.sftKeyChg2 = 5;
			}
		}

		// Everything below runs only when gchr_think leaves the player idle (returns 0).
		if( gchr_think( app, app.plyIdx, 1 ) == 0 ){
			if( app.scr_hensu[299] <= 0 ) {
				app.scr_hensu[251] = app.gchr_x[ app.plyIdx ];
				app.scr_hensu[252] = app.gchr_y[ app.plyIdx ];
			}

			{
				// Bit 7 of the player flags and scr_flg[10] are cleared on each idle frame.
				app.gchr_flg[ app.plyIdx ] &= ~(1<<7);
				app.scr_flg[10] = 0;
			}

			// A pending opening message starts script 4 or, for any other value, script 22 plus
			// eve_msg_go_chk. It is consumed and the frame ends before any movement.
			if( app.iniMesFlg != 0 ) {
				if( app.iniMesFlg == 1 )
					app.scr_hensu[3] = 4;
				else {
					app.scr_hensu[3] = 22;
					eve_msg_go_chk(app);
				}
				app.scr_hensu[0] = 1;
				app.iniMesFlg = 0;
				return;
			}

			if( app.quick_save_flg != 0 ) {
				app.quick_save_flg = 0;
				app.quick_save_cansel = 0;
			}

			// This block runs once per finished step: bit 4 of player_walk_end_flg is set and
			// nothing is being pushed.
			if( app.pshChr == -1 &&
					( app.player_walk_end_flg & 4 ) != 0 ) {

				// worpWalk counts forced steps. On the step that brings it to 0, quick_save_flg is
				// set to 1.
				if( app.worpWalk != 0 ) {
					app.worpWalk -= 1;
					if( app.worpWalk == 0 ) {
						app.quick_save_flg = 1;
					}
				}
				app.player_walk_end_flg = 0;

				if( app.gchr_hp[ app.plyIdx ] <= 0 ) {
					return;
				}

				if( app.worpWalk == 0 ) {		// ワープ歩きは調査しない
					// After a warp walk the underfoot check is skipped. Type 11 counts only while
					// scr_flg[KEY_DIR_23] is 2, and every other type only while it is not.
					chr_idx = talk_chk(
								app,
								app.gchr_x[ app.plyIdx ],
								app.gchr_y[ app.plyIdx ],
								app.gchr_muki[ app.plyIdx ],
								0 );
					if( chr_idx != -1 )
					{
						if( app.scr_flg[KEY_DIR_23] != 2 &&
							app.gchr_char_type[ chr_idx ] == 11 ) {
							chr_idx = -1;
						}
						else if( app.scr_flg[KEY_DIR_23] == 2 &&
							app.gchr_char_type[ chr_idx ] != 11 ) {
							chr_idx = -1;
						}
					}
				}

				if( chr_idx != -1 ) {				// -1 = データ無し

					app.scr_hensu[11] = (short)app.plyIdx;

					// An event fires only when it differs from what the player already stands on,
					// so standing still on one event does not retrigger it. scr_flg[KEY_DIR_20]
					// records whether the player faces the same way as that character.
					if( app.ply_atr_now_eve != chr_idx &&
						Scr_event_go_chk( app,(short)chr_idx )) {

						app.scr_flg[KEY_DIR_20] = 0;
						if( app.gchr_muki[app.plyIdx] ==
							app.gchr_muki[chr_idx]	) {
							app.scr_flg[KEY_DIR_20] = 1;
						}

						if( app.quick_save_flg != 0 ) {
							app.quick_save_flg = 2;
						}
						app.mini_map_wait = 0;
						app.ply_atr_now_eve = chr_idx;
						app.jidou_muki = -1;
					}
					else {
						// A type-9 character keeps chr_idx set, which skips the movement code
						// below for this frame. Others are dropped, and the standing event is
						// reset only when it was a different one.
						if( app.gchr_char_type[chr_idx] != 9 ){
							if( app.ply_atr_now_eve != chr_idx ) {
								app.ply_atr_now_eve = -1;
							}
							chr_idx = -1;
						}
					}
					app.worp_snd_flg = 0;					// ワープ効果音
				}
				else {
					app.ply_atr_now_eve = -1;
				}
			}

			// 主人公の移動処理
			if( chr_idx == -1 ) {
				// Player input is taken only when no effect is drawing or the effect has finished
				// (bit 0x80).
				if( app.efe_draw_flg == 0 ||
					( app.efe_draw_flg & 0x80 ) != 0 ){

					// This reads as think_cnt == 0 || (tnk_act_chk && pshChr == -1). tnk_act_chk,
					// which decrements the action counter, runs only when think_cnt is nonzero.
					if( app.gchr_think_cnt[ app.plyIdx ] == 0 ||
						tnk_act_chk( app,app.plyIdx ) &&
						app.pshChr == -1 ) {
						app.genFlg = 1;
						// During a warp walk genFlg stays 1, so the step below is taken without
						// reading keys.
						if( mov_mode == 0 && app.worpWalk == 0 ) {
							app.genFlg = app.delFlg = 0;
							// The menu key, with no latched movement, opens the main menu. The
							// player's target position and facing are saved in scr_hensu[294],
							// [295] and [1110], and the menu state is reset.
							if( app.movKey == 0 &&
								( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ) {
								snd_req_sub(app, 14,1);
								app.mnuFlg = KEY_DIR_18;
								app.sftKeyChg  = 3;
								app.sftKeyChg2 = 0;
								app.scr_hensu[7] = 1;
								app.selMnu = 0;
								sel_ctrl_sub_init( app, 2, app.selMnu, 10, 5, 1 );
								app.scr_hensu[294] = app.gchr_object_x[ app.plyIdx ];
								app.scr_hensu[295] = app.gchr_object_y[ app.plyIdx ];
								app.scr_hensu[1110] = app.gchr_muki[ app.plyIdx ];
								app.cur_col = 0;
								app.show_stat_sel = 0;
								app.show_chr = 0;
								app.show_skill_flg = 0;
								app.show_chr_sel = 0;
								app.sub_menu_flg = 0;
								app.item_chg_flg = 0;
								app.player_max = (sbyte)player_num_get(app);
								app.map_name_pha = 0;
								app.show_item_sel = 0;
								app.show_quest_sel = 0;
								app.menu_act_time = -10;
							} else if( app.movKey == 0 &&
									( ( app.joyTrg &  _KEY_DIR_SELECT ) != 0 ||
									app.magTrg != 0 || app.mag_atk_cnt != 0 ) ) {

								// Only the select key looks for the character ahead; a magic
								// trigger alone leaves chr_idx at -1.
								chr_idx = -1;
								if( (app.joyTrg & _KEY_DIR_SELECT) != 0 ) {
									chr_idx = talk_chk(
											app,
											app.gchr_x[ app.plyIdx ],
											app.gchr_y[ app.plyIdx ],
											app.gchr_muki[ app.plyIdx ], 1 );
								}
								app.mini_map_wait = 0;
								if( app.scr_flg[KEY_DIR_23] == 0 &&
									chr_idx != -1 &&
									app.gchr_char_type[ chr_idx ] == 8 ) {

									if( Scr_event_go_chk( app, (short)chr_idx ) &&
										(app.gchr_flg[ chr_idx ] & 0xc0 ) == 0 &&
										app.gchr_image_num[ chr_idx ] >= 0 &&
										app.gchr_image_num[ chr_idx ] <= 56 ) {
										// The type-8 character turns to face the player: (muki +
										// 2) & 3 gives the opposite direction, so player 1 becomes
										// 3.
										app.gchr_muki[ chr_idx ] = (sbyte)(app.gchr_muki[ app.plyIdx ] + 2 & 3);
									}

									if( (app.gchr_flg[ chr_idx ] & 0x20000000) == 0 ) {
										snd_req_sub(app,14,1);
									}
								}
								else if( app.scr_hensu[299] <= 0 ) {
									if( app.scr_flg[KEY_DIR_23] == 0 ) {
										// On foot, the player's own spot is checked (mode 3). If
										// nothing is found, the spot one USER_KEY_BUTTON_MAX lower
										// in x is checked, as long as x allows it.
										chr_idx = talk_chk( app, app.gchr_x[ app.plyIdx ], app.gchr_y[ app.plyIdx ], app.gchr_muki[ app.plyIdx ], 3 );
										if( chr_idx < 0 && app.gchr_x[ app.plyIdx ] >= USER_KEY_BUTTON_MAX ) {
											chr_idx = talk_chk( app, (short)(app.gchr_x[ app.plyIdx ] - USER_KEY_BUTTON_MAX), app.gchr_y[ app.plyIdx ], app.gchr_muki[ app.plyIdx ], 3 );
										}
										//飛空挺搭乗
										if( chr_idx == 999 &&
											app.scr_flg[58] != 0 ) {
											app.scr_hensu[3]	= 28;
											app.scr_hensu[0]	= 1;
											app.air_ship_ofy	= 0;
											app.air_ship_addy	= 12;
										}

										//飛空挺搭乗中
									}else if( app.scr_flg[KEY_DIR_23] == 1 ) {
										// While boarded, the cell one step ahead is probed.
										// Leaving is allowed when its map value is below
										// map_hit_tbl[0][0] and it holds no character, a type-11
										// one, or image 159.
										g = muki_pos_get( app, 0, app.gchr_x[ app.plyIdx ], app.gchr_muki[ app.plyIdx ], USER_KEY_BUTTON_MAX );
										h = muki_pos_get( app, 1, app.gchr_y[ app.plyIdx ], app.gchr_muki[ app.plyIdx ], USER_KEY_BUTTON_MAX );
										hit = hit_chk2( app, (short)g, (short)h, 0, 0 );
										if( hit < map_hit_tbl[0][0] ) {

											chr_idx = chr_idx_search( app, app.plyIdx, (short)g, (short)h, 1 );
											if( chr_idx < 0 || app.gchr_char_type[ chr_idx ] == 11 ||
											app.gchr_image_num[ chr_idx ] == 159 ) {
												app.scr_hensu[3] = 27;
												app.scr_hensu[0] = 1;
												// The exit point is kept in scr_hensu[253]/[254] and
												// in slot 1's position.
												app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[ app.plyIdx ];
												app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[ app.plyIdx ];
											}
										}
									}else if( app.scr_flg[KEY_DIR_23] == 2){//飛空挺離陸
										// A negative speed makes the altitude code above descend
										// from the next frame.
										app.air_ship_addy = -12;
									}
								}
							} else if( (app.gchr_flg[app.plyIdx] & 0xc00) == 0 ) {
								app.genFlg = 1;
								// A pending q_save runs once, at the player's current position and
								// facing.
								if( app.q_save_flg ) {
									q_save( app, app.gchr_x[ app.plyIdx ], app.gchr_y[ app.plyIdx ], app.gchr_muki[ app.plyIdx ] );
									app.q_save_flg = false;
								}
							}
						}

						if( app.genFlg == 1 ) {

							app.gchr_think_cnt[ app.plyIdx ] = 0;

							int	movVec		= -1;		// 移動方向
							// Default speed covers one USER_KEY_BUTTON_MAX step in cel_move_cnt
							// frames. It becomes 6 while scr_hensu[299] is 0 or below.
							int	movSpeed	= USER_KEY_BUTTON_MAX/cel_move_cnt;
							int	movDis;
							if( app.scr_hensu[299] <= 0 ) {
								movSpeed = 6;
							}

							if( app.worpWalk != 0 ) {	//ワープ歩き
								movVec	= app.gchr_muki[ app.plyIdx ];
							}
							else if( mov_mode == 0 && app.movKey == 0 ) {
								// inx keeps only movement bits pressed this frame and not last
								// frame. With old 0x40 and joy 0x41, inx is 0x01 and the direction
								// becomes 1.
								inx = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);//新たに押されたキー
								if( ( inx & DEF_KEY_MOVE ) == 0 &&
									( app.joy & DEF_KEY_MOVE ) != 0 &&
									( app.mov_joy_old & DEF_KEY_MOVE ) == ( app.joy & DEF_KEY_MOVE )) {
									//押されているキーが以前と同じ
									movVec = app.mov_vec;
								}
								else {
									// New presses are checked in the order 0x80, 0x40, 0x01, 0x08,
									// so the first bit found sets the direction.
									if( ( inx & 0x80 ) != 0 ) {						//左
										movVec = 2;
									}else if( ( inx & 0x40 ) != 0 ) {				//上
										movVec = 0;
									}else if( ( inx & 0x01 ) != 0 ) {				//右
										movVec = 1;
									}else if( ( inx & 0x08 ) != 0 ) {				//下
										movVec = 3;
									}

									// Quick save: a direction press sets the wait to 1 and bumps
									// the flag. On later frames with no new direction, the wait is
									// spent first, and the next such frame saves once, provided
									// scr_hensu[261] is 0.
									if( movVec == -1 ) {
										if( game_q_save_wait > 0 ) {
											game_q_save_wait -= 1;

										}else if( game_q_save_flg > 0 &&
												  app.scr_hensu[261] == 0 ) {

											game_q_save_flg = 0;
											game_save(app, now_get_game_time(app), 3 );
										}
									}
									else {
										game_q_save_flg++;						//一度でもキーを押したらゼロにならなくなる
										game_q_save_wait = 1;
									}
								}
								// With no new press, a held key still gives a direction, using the
								// same bit order.
								if( movVec == -1 ) {	//押し続けているキーの方向
									if( ( app.joy & 0x80 ) != 0 ) {
										movVec = 2;
									}else if( ( app.joy & 0x40 ) != 0 ) {
										movVec = 0;
									}else if( ( app.joy & 0x01 ) != 0 ) {
										movVec = 1;
									}else if( ( app.joy & 0x08 ) != 0 ) {
										movVec = 3;
									}
								}
								// Stored for the next frame's new-press and same-keys tests.
								app.mov_joy_old = (int)app.joy;
								app.mov_vec = movVec;
							}

							if( movVec >= 0 ) {
								// With scr_flg[KEY_DIR_2] set, any direction latches movKey. From
								// then on, releasing the keys keeps the player running.
								if( app.scr_flg[KEY_DIR_2] != 0 ) {
									app.movKey = 1;
								}
							}
							else if( app.movKey == 1 || mov_mode != 0 ) {
								// While latched, the player runs in the facing direction at double
								// speed, with flag bits 0xc0 set.
								app.gchr_flg[app.plyIdx] |= 0xc0;
								movVec		= app.gchr_muki[ app.plyIdx ];
								movSpeed	*= 2;
							}

							if( movVec >= 0 ) {
								app.debComIdx = 0;
								movDis = USER_KEY_BUTTON_MAX;
								// The sys_save option bit sets double the base speed, before the
								// halving and airship rules below.
								if( (app.sys_save[KEY_DIR_10] & KEY_DIR_1) != 0 ) {
									movSpeed = USER_KEY_BUTTON_MAX/cel_move_cnt*2;
								}

								app.mini_map_wait = 8;
								if( app.mag_atk_cnt == 0 ) {
									if( app.scr_flg[KEY_DIR_3] != 0 ) {
										// scr_flg[KEY_DIR_3] halves the speed, so the default step
										// takes twice as many frames.
										movSpeed /= 2;
									}
									app.player_walk_end_flg = 1;
									// Step start is recorded here, and player_walk_end_flg becomes
									// 1 until the step completes.
									app.ply_old_x = app.gchr_x[ app.plyIdx ];
									app.ply_old_y = app.gchr_y[ app.plyIdx ];

									if( app.scr_flg[KEY_DIR_23] != 0 ) {
										movSpeed = USER_KEY_BUTTON_MAX/cel_move_cnt*2;
										if( (app.sys_save[KEY_DIR_10] & KEY_DIR_1) != 0 ) {
											movSpeed = USER_KEY_BUTTON_MAX/cel_move_cnt*2;
										}
									}
									gchr_move( app, app.plyIdx, (sbyte)movVec, (short)movDis, 0, movSpeed, 1 );
									app.scr_hensu[92] = app.gchr_muki[ app.plyIdx ];
									fairy_move_chk( app, movSpeed, movDis );

								} else {
									// During a magic attack, directions above 3 are folded: 4 and
									// 7 become 0, others become 2. Bit 0x10 is then added to the
									// direction passed to gchr_move.
									if( movVec > 3 ) {
										if( movVec == 4 || movVec == 7 ) {
											movVec = 0;
										}
										else {
											movVec = 2;
										}
									}
									gchr_move( app, app.plyIdx, (sbyte)( movVec | 0x10 ), (short)movDis, 0, movSpeed, 1 );
								}
							}
						}
					}
				}
			}
			// The magic trigger lasts one idle frame and is cleared whether or not it was used.
			app.magTrg = 0;
		}
	}
	bool tnk_act_chk(GameLib app, int num) {
		bool a = false;
		// The action counter is decremented on each call, before the other tests, so each call
		// uses up a frame.
		if( app.gchr_act_cnt[ num ]!=0 ) {
			app.gchr_act_cnt[ num ]--;
		}
		// A character flagged 0x4000 with hp exactly 0 can never act.
		if( (app.gchr_flg[ num ] & 0x4000) != 0 &&			// 死者
			app.gchr_hp[ num ] == 0 ) {
			return a;
		}

		// This reads as flag 0x2000 || (counter at 0 && scripts unlocked). Bit 0x2000 lets the
		// character act even while scripts are locked.
		if( ( app.gchr_flg[ num ] & 0x2000 ) != 0 ||
			app.gchr_act_cnt[ num ] == 0 &&
			!Scr_lock_chk(app) ) {
			a = true;
		}
		return a;
	}

	//描画処理
	void paint_scr(GameLib app) {
		int i;
		int[] draw_order = new int[]{1, 0};
		// With no characters, the whole 720×480 screen is filled: white when scr_flg[101] is 2,
		// black otherwise.
		if (app.eveChrCnt == 0) {
			if (app.scr_flg[101] == 2) {
				__setColor(app, 0xFFFFFF);
			} else {
				__setColor(app, 0);
			}
			_fillRect(0, 0, 720, 480);
			return;
		}
		gctrl_v2_ctrl_draw(app);

		// When msg_game_ctrl returns 0, only cock_disp draws.
		if (msg_game_ctrl(app) != 0) {
			// By default the effects and 3D pass draws before cock_disp. With a menu open the
			// order flips, so cock_disp draws first and the effects draw over it.
			if (app.mnuFlg != 0) {
				draw_order[0] = 0;
				draw_order[1] = 1;
			}

			for (i = 0; i < 2; i++) {
				if (draw_order[i] == 0) {
					cock_disp(app);
				} else {
					efe_control();

					// The 3D flag is cleared before effect layers 0 and 3 are queued and flushed.
					// The draw counter is reset after the flush.
					shared_data.draw_3d_flg = 0;
					draw_req_effect(0, 500);
					draw_req_effect(3, 500);
					i3d_flush(app);

					shared_data.draw_counter = 0;
				}
			}
		} else {
			cock_disp(app);
		}

	}
}
