/*
 * Keeps the game state object's save slots, dialogs and screen transitions. load_set and
 * clear_save_make copy the script flag and variable buffers between the scr_ and mem_ arrays in
 * opposite directions. game_data_init builds a new game from zero. save_item_make reads five
 * stored slots into sav_tmp_dat and sav_tmp_dat_name, which save_item_draw then renders, so the
 * list must be built before it is drawn. dialog works in two calls: one with the text stores it,
 * and a later call with "rewrite" draws it. game_end_chk and msg_game_ctrl advance screens from
 * script variables 6, 276 and 277.
 */
using System;

public partial class gameSystem {
	/*================================================================*/
	/* ロードセット													  */
	/*================================================================*/
	private void load_set( GameLib app, bool qflg )
	{
		 int a;
		
		// Refreshes the name string for each index from 0 up to KEY_DIR_12 - 1.
		for( a=0; a<KEY_DIR_12; a++ ) name_str_set( app, a );
		// -1 means no field and no place; game_end_chk writes the same values before it changes
		// map.
		app.fldNum = -1;												/* フィールドの場所			 */
		app.plaNum = -1;												/* プレイスの場所			 */
		app.continue_flg = 1;
		app.gamPha = 11;
		app.mini_map_pos = 255;
		app.mini_map_wait = 0;
		// Copies the loaded flags (2000) and variables (8000) into the mem_ buffers;
		// clear_save_make copies them back with the same counts.
		for( a=0; a<2000; a++ ) app.mem_flg[a] = app.scr_flg[a];			/* フラグをもとに戻す		 */
		for( a=0; a<8000; a++ ) app.mem_hensu[a] = app.scr_hensu[a];		/* 変数をもとに戻す		 */
		app.sftKeyChg = 0;
		app.btl_jump = app.title_jump = 0;
		// scr_hensu[7943] picks a group of four party slots that starts at 7931. For example,
		// group 1 gives 7931 + 4 = 7935, and that slot's first member sets the player pattern.
		app.image_ptn[1] = get_ply_ptn( app, app.scr_hensu[7931 + app.scr_hensu[7943]*4]	);
		// Play time restarts from now, and any suspend period is cleared.
		app.startGameTime = currentTimeMillis();	/* プレイ開始時間取得		 */
		app.suspendTime = 0;// サスペンド開始時間(mSec
		app.map_name_idx = -1;
		app.map_name_cancel = 0;
		app.battle_flg = false;

		// Only when qflg is false, a menu_sel of 0 to 4 is kept in sys_save[4] and written out;
		// values of 5 or more are not stored.
		if( !qflg ) {
			if( app.menu_sel < 5 )	{
				app.sys_save[4] = (sbyte)app.menu_sel;
				data_idx_save( app, app.sys_save, 0, 0, (int)SYS_KEY_BUTTON_ON );
			}
			if( app.bk_gamPha == KEY_DIR_20 ) app.bk_gamPha = KEY_DIR_7;
		}

		
		// Mirrors flag 140 into sys_save. save_item_make reads the same flag back from slot data
		// as the difficulty.
		app.sys_save[KEY_DIR_11] = app.scr_flg[140];
		
		app.keep_data_chk_start = 1;

		app.debComIdx = 0;

		msg_rireki_init( app );

	}
	
	/*================================================================*/
	/* ソフトキーのチェンジが２つ以上あるかどうかをチェック		  */
	/*================================================================*/
	private int soft_all_chg_chk( GameLib app )
	{
		int idx;

		idx = 0;
		// Counts soft keys with a pending change (not -1 and not equal to the current key). For
		// example, sftKeyChg 3 with sftKeyNum 0, and sftKeyChg2 -1, gives a count of 1 and a
		// return of 0; only both pending return 1.
		if( app.sftKeyChg != -1 && app.sftKeyNum != app.sftKeyChg ) idx++;
		if( app.sftKeyChg2 != -1 && app.sftKeyNum2 != app.sftKeyChg2 ) idx++;
		if( idx > 1 ) return( 1 );
		return( 0 );
	}
	
	/*================================================================*/
	/* 吹き出しメッセージ											  */
	/*================================================================*/
	private void dialog( GameLib app, string bstr )
	{
		 string str = string.Empty;
		 int x,wx,h,i;
		 int c = 0;
		
		 // Base y for the text, indexed by dialogFlg - 1. By drawing time dialogFlg is at least 1,
		 // and the table covers flags 1 to 4.
		 int[] hs = {300,200,192,300};	/*高さ*/
         int num = 0;
		 int col = 0xFFFFFF;
		
		
		// On the first call a dialog of kind 1 is opened and now_not_flip_flg is set; a kind
		// already set by the caller is kept.
		if( app.dialogFlg == 0 ) {
			app.now_not_flip_flg = true;
			app.dialogFlg = 1;
		}
		
		_setSoftLabel( app, 1, string.Empty );
		_setSoftLabel( app, 0, string.Empty );
		
		// Any string other than "rewrite" is only stored, with a 5-step input wait and diaTim
		// taken from sysTim. The real drawing happens on a later "rewrite" call.
		if( bstr == "rewrite" ) {
			str = app.diaStr;
			app.dialog_disp_flg = 1;
		}
		else {
			app.diaStr = bstr;
			app.joy_wait = 5;
			app.diaTim = app.sysTim;
			return;
		}
		
		// A sub line makes h differ from KEY_DIR_2. The block then moves up by 16 plus KEY_DIR_2
		// for each non-empty dia_sub_str entry before the first empty one.
		h = KEY_DIR_2;
		if( app.diaSubStr.Length > 0 ) {
			h += KEY_DIR_2;	/*高さ追加*/
			num = -16;
			for ( i = 0; i < app.dia_sub_str.Length; ++i ) {
				if( app.dia_sub_str[i].Length > 0 ) num -= KEY_DIR_2;
				else break;
			}
		}
		
		// In phase 0 the screen is cleared to black and the text is centred horizontally by the
		// wider of the two strings. For example, a width of 200 gives x = (720 - 200) / 2 = 260.
		if( app.gamPha == 0 ) {
			__setColor( app, 0 );
			_fillRect( 0, 0, 720, 480 );
			if( app.draw_gage_flg != 0 ) draw_gage( app, app.draw_gage_len );
			
			x = get_str_width( str );
			if( h != KEY_DIR_10 ) {
				wx = get_str_width( app.diaSubStr );
				if( x < wx ) x = wx;
			}
			
			x = (720 - x) / 2;
			
			__setColor( app, 0xFFFFFF );
		} else {
			// In other phases the scene under the dialog is drawn again first and then dimmed with
			// a translucent fill, so the dialog sits on the current frame.
			if( app.gamPha == KEY_DIR_SC_DN ) {
				gctrl_v2_ctrl_draw( app );
			}
			if( app.mnuFlg != 0 ) app.cptDrw |= app.mnuFlg;
			if( app.scr_hensu[301] != 0 ) {
				select_shop_item( app, app.scr_hensu[301] );
			}
			cock_disp( app );
			
			str_canvas_flush();
			
			// Each dialog kind picks its own window rectangle and icon base. diaTim/4%5 steps
			// through five icon frames, one every 4 calls; for example, diaTim 13 gives frame 3,
			// so pattern 358 for kind 1.
			if( app.dialogFlg == 1 ) {
				fillRectRGB( 0,0,720,480, 0x7f000000, 0, 1 );
				
				window_draw( app, 8,205, 944, 230, 4, 0, 100 );
				draw_ptn( app, 281,868-8,355+app.diaTim/4%5 );
				x = 368-8;
				c = 9;	/* センター */
				
				setShadowColor( app, 0 );
				col = 0xFF0000;
				app.dia_sub_str_col_num = -1;
				sys_key_req( KEY_DIR_1,-screen_ofx,-screen_ofy,screen_width,screen_height, 1, 2 );
			} else if( app.dialogFlg == 2 ) {
				fillRectRGB( 0,0,720,480, 0x7f000000, 0, 1 );
				
				window_draw( app, 14,94, 694,236, 4, 0, 100 );
				draw_ptn( app, 63,664,294+app.diaTim/4%5 );
				x = 360;
				c = 9;	/* センター */
				
				setShadowColor( app, 0 );
				col = 0xFF0000;
				app.dia_sub_str_col_num = -1;
				sys_key_req( KEY_DIR_1,-screen_ofx,-screen_ofy,screen_width,screen_height, 1, 2 );
			} else if( app.dialogFlg == 3 ) {
				fillRectRGB( 0,0,720,304, 0x7f000000, 0, 1 );
				
				window_draw( app, 14,78, 694,268, 4, 0, 100 );
				draw_ptn( app, 63,664,310+app.diaTim/4%5 );
				x = 360;
				c = 9;	/* センター */
				
				setShadowColor( app, 0 );
				col = 0xFF0000;
				app.dia_sub_str_col_num = -1;
				sys_key_req( KEY_DIR_1,-screen_ofx,-screen_ofy,screen_width,screen_height, 1, 2 );
			} else {
				fillRectRGB( 0,0,720,480, 0x7f000000, 0, 1 );
                
                window_draw( app, 8,205, 944,230, 4, 0, 100 );
                draw_ptn( app, 281,860,355+app.diaTim/4%5 );
                x = 360;
                c = 9;	/* センター */
                
                setShadowColor( app, 0 );
                col = 0xFF0000;
                app.dia_sub_str_col_num = -1;
                sys_key_req( KEY_DIR_1,-screen_ofx,-screen_ofy,screen_width,screen_height, 1, 2 );
			    
			}
			// Advances the icon animation only on the scene-overlay path; phase 0 never animates.
			app.diaTim++;
		}
		__setColor( app, col );
		// The main line sits at the base y; the sub line is drawn KEY_DIR_22 lower, and only when
		// h was raised.
		drawString_sub( app, str, x, hs[app.dialogFlg-1]+(int)num, c );
		
		
		if( h != KEY_DIR_2 ) drawString_sub( app, app.diaSubStr, x, hs[app.dialogFlg-1]+KEY_DIR_22+(int)num, c );
		
		
		// Colour index 0 draws the list in yellow and any other index but -1 draws it in white.
		// The overlay path sets -1, so there the list keeps the red col.
		if( app.dia_sub_str_col_num == 0 ) __setColor( app, 0xFFD622 );
		else if( app.dia_sub_str_col_num != -1 ) __setColor( app, 0xFFFFFF );
		
		// Unlike the height count, this loop skips empty entries and goes on, drawing each entry
		// at row i + 2.
		for ( i = 0; i < app.dia_sub_str.Length; ++i )
		{
			if( app.dia_sub_str[i].Length > 0 ) {
				drawString_sub( app, app.dia_sub_str[i], x, hs[app.dialogFlg-1]+(i+2)*KEY_DIR_22+(int)num, c );
			}
		}
	}

	/*================================================================*/
	/* ゲームデータ初期														  */
	/*================================================================*/
	private void game_data_init( GameLib app )
	{
		 int i;
		 int[] strRave0 = {
			896,904,912,920,928
		};
		
		// Resets everything a new game needs; load_set is not involved.
		app.plyIdx = 0;

		for( i=0; i<2000; i++ ) app.scr_flg[i] = 0;		/* フラグバッファ		 */
		for( i=0; i<8000; i++ ) app.scr_hensu[i] = 0;	/* 変数バッファ		 */
		
		// Clears the value at variable 308; save_item_make reads 308 and 309 as the low and high
		// halves of a counter.
		sint_set( app, app.scr_hensu, 308, 0 );

		app.scr_hensu[275] = 9999;
		app.scr_hensu[293] = 9999;
		app.scr_hensu[299] = KEY_DIR_5;
		app.scr_flg[140] = 0;
		
		// Writes the cleared flag 140 into sys_save and saves it at once.
		app.sys_save[KEY_DIR_11] = app.scr_flg[140];
		data_idx_save( app, app.sys_save, 0, 0, (int)SYS_KEY_BUTTON_ON );
		
		// The start place is 1, and 1114 holds the same place number.
		app.scr_hensu[260] = 1;	// 最初の村（地名1 ベージュの街）
		app.scr_hensu[1114] = app.scr_hensu[260];
		sint_bit_set( app, app.scr_hensu, 312, 3, 1, 1 );
		// Of the six entries 269 to 274, only the first is set to 0 and the rest stay -1.
		for( i=0; i<6; i++ ) app.scr_hensu[269 + i] = -1;
		app.scr_hensu[269] = 0;
		app.encounter_init_flg = 1;
		app.scr_hensu[88] = 99;

		app.scr_hensu[258] = -1;
		app.scr_hensu[98] = -1;
		app.scr_hensu[393] = 0;

		app.scr_hensu[762] = 111;
		app.scr_hensu[1000] = 0;

		have_item_list_init( app );
		effect_work_init();
		app.scr_flg[60] = 1;		/* メニュー表示	 */
		app.scr_flg[101] = 0;
		app.keep_data_chk_start = 1;
		app.ship_chk_cancel = 0;

		app.gchr_talk_id = -1;

		// Clears three groups of four party slots (7931, 7935, 7939) to -1, which load_set and
		// save_item_make read as empty.
		for( i=0; i<4; i++ ) {
			app.scr_hensu[7931+i] = -1;
			app.scr_hensu[7935+i] = -1;
			app.scr_hensu[7939+i] = -1;
		}
		party_data_init(app);

		init_make_party( app );
		
		// Flag KEY_DIR_15 follows crack_flg directly. Flag 185 becomes 2 when crack_flg is set,
		// otherwise 1 when sys_save[KEY_DIR_18] is set, otherwise 0.
		if( shared_data.crack_flg == 0 ) app.scr_flg[KEY_DIR_15] = 0; else app.scr_flg[KEY_DIR_15] = 1;
		app.scr_hensu[KEY_DIR_ANA_ALL4] = 0;
		
		app.scr_flg[185] = 0;
		if( shared_data.crack_flg != 0 ) app.scr_flg[185] = 2;
		else if( app.sys_save[KEY_DIR_18] != 0 ) app.scr_flg[185] = 1;
		app.scr_flg[137] = 1;
		app.scr_flg[177] = 1;
	}

	/*================================================================*/
	/* セーブデータをリストに作る												  */
	/*================================================================*/
	private void save_item_make( GameLib app )
	{
		 int i,j,w,c,jmp,idx,len;
		 // Local copies sized to one slot: 2000 flag bytes followed by 8000 variable shorts.
		 sbyte[] _any_buff = new sbyte[2000];
		 short[] _short_buff = new short[8000];
		 // Maps list rows to stored slots: rows 0 to 2 use slots 0 to 2, and rows 3 and 4 use
		 // slots 5 and 6. For example, row 4 gives slot 5 + 1 = 6, loaded as record 8.
		 int[] u = new int[2]{ 0,5 };
		
		/* セーブ情報を取得する */
		for( i=0; i<5; i++ ) {
			if( i < 3 ) {
				app.menu_one_page_data[i] = string.Format("データ．{0}", get_str_large_num( app, i+1, 1 ));
				idx = u[0] + i;
			} else {
				app.menu_one_page_data[i] = string.Format("データ．{0}", get_str_large_num( app, i+1, 1 ));
				idx = u[1] + (i - 3);
			}
			
			// A result above 0 means the record exists. Its bytes hold the flags first and the
			// variables from offset 2000 on.
			if( data_idx_load( app, app.any_buff, 2 + idx, 2000 + 8000*2 ) > 0 ) {
				data_move_byte2byte( _any_buff, app.any_buff, 0, 0, 2000 );
				data_move_byte2short( _short_buff, app.any_buff, 0, 2000, 8000 );
				// Bit 0 marks the slot as used, and bits 1 and 2 take the low two bits of variable
				// 90. Because shifts bind tighter than & and |, a value of 3 gives 1 | 6 = 7;
				// save_item_draw tests bits 1 and 2 for its mark.
				app.sav_tmp_dat[i][0] = (short)(1 | _short_buff[90]<<1 & 6);	/* 進行フラグ */
				
				app.sav_tmp_dat[i][1] = (sbyte)_short_buff[260];	/* 場所番号		 */
				app.sav_tmp_dat[i][2] = (short)_short_buff[284];	/* 所持金		 */
				// Packs play minutes into hours in the high byte and minutes in the low byte. For
				// example, 125 gives 2 << 8 | 5 = 517, and save_item_draw splits it back with >>8
				// and &0xFF.
				app.sav_tmp_dat[i][3] = (short)(_short_buff[285]/60<<8 | _short_buff[285]%60);	/* プレイ時間	 */
				app.sav_tmp_dat[i][4] = (short)_short_buff[765];	/* クエスト名	 */

				app.sav_tmp_dat[i][6] = (short)_short_buff[308];	/* ジェムカウンタ(下位)	 */
				app.sav_tmp_dat[i][7] = (short)_short_buff[309];	/* ジェムカウンタ(上位)	 */
				app.sav_tmp_dat[i][USER_KEY_BUTTON_MAX] = (short)_any_buff[140];	/* 難易度	 */

				// The floor lookup is shifted by 1, so a -1 result becomes 0, meaning no floor.
				// Otherwise the index sits in the high byte and the floor from variable 1108 in
				// the low byte.
				idx = map_name_floor_chk( app, _short_buff[260] ) + 1;
				if( idx > 0 ) app.sav_tmp_dat[i][5] = (short)((idx&0xFF)<<8 | _short_buff[1108]&0xFF);		/* 階数番号	 */
				else app.sav_tmp_dat[i][5] = 0;

				// Reads the four members of the active party group. Each member id c owns a record
				// of 130 shorts starting at 4001 + c * 130; for example, c = 2 gives 4261.
				for( j=0; j<4; j++ ) {
					c = app.sav_tmp_dat[i][8+j] = (short)_short_buff[7931 + _short_buff[7943]*4 + j];
					if( c >= 0 && c < KEY_DIR_12 ) {
						jmp = 4001 + c * 130;
						app.sav_tmp_dat[i][KEY_DIR_2+j] = (short)_short_buff[jmp + KEY_DIR_SC_UP];	/* 職業		 */
						sint_set2( app, app.sav_tmp_dat[i], KEY_DIR_10+j, 89+j, sint_get2( app, _short_buff, jmp + 14, jmp + 14+1 ) );	/* LVフラグ  */
						app.sav_tmp_dat[i][KEY_DIR_18+j] = (short)_short_buff[jmp + KEY_DIR_4];	/* 性別		 */
						app.sav_tmp_dat[i][KEY_DIR_26+j] = (short)_short_buff[jmp + KEY_DIR_SC_DN];	/* うごき	 */
						
						// When bit 0x2000 of the movement value is set, the summed HP and MP are
						// halved; for example, a sum of 300 shows as 150.
						if( (_short_buff[jmp + KEY_DIR_SC_DN] & 0x2000) != 0 ) {
							sint_set2( app, app.sav_tmp_dat[i],KEY_DIR_SHARP+j, 97+j, (sint_get2( app, _short_buff, jmp + KEY_DIR_2, jmp + KEY_DIR_2+1 ) + sint_get2( app, _short_buff, jmp + KEY_DIR_ANA_ALL3, jmp + KEY_DIR_ANA_ALL3+1 ) + sint_get2( app, _short_buff, jmp + 59, jmp + 59+1 ) ) / 2 );	/* 最大HP */
							app.sav_tmp_dat[i][KEY_DIR_MAX+j] = (short)((_short_buff[jmp + KEY_DIR_5] + _short_buff[jmp + KEY_SENSOR_INIT] + _short_buff[jmp + 61])/2);	/* 最大MP */
						} else {
							sint_set2( app, app.sav_tmp_dat[i], KEY_DIR_SHARP+j, 97+j, (sint_get2( app, _short_buff, jmp + KEY_DIR_2, jmp + KEY_DIR_2+1 ) + sint_get2( app, _short_buff, jmp + KEY_DIR_ANA_ALL3, jmp + KEY_DIR_ANA_ALL3+1 ) + sint_get2( app, _short_buff, jmp + 59, jmp + 59+1 ) ) );	/* 最大HP */
							app.sav_tmp_dat[i][KEY_DIR_MAX+j] = (short)((_short_buff[jmp + KEY_DIR_5] + _short_buff[jmp + KEY_SENSOR_INIT] + _short_buff[jmp + 61]));	/* 最大MP */
						}
						app.sav_tmp_dat[i][105+j] = (short)_short_buff[jmp + 108];
						app.sav_tmp_dat[i][113+j] = (short)_short_buff[jmp + KEY_DIR_7];
						app.sav_tmp_dat[i][65+j] = (short)_short_buff[jmp + 107];
						
						app.sav_tmp_dat_name[i][j] = string.Empty;
						// The name is up to 10 table indices starting at the member record.
						// Entries of -1 are skipped, and each other value indexes name_str_tbl.
						for( w=0; w<10; w++ ) {
							len = jmp + w;
							c = _short_buff[len];
							if( c != -1 ) app.sav_tmp_dat_name[i][j] += name_str_tbl[c];
						}
					}
				}
			} else {
				// An empty slot has progress 0, and save_item_draw then shows place KEY_DIR_27 and
				// dashes; the difficulty is set to 1.
				app.sav_tmp_dat[i][0] = 0;	/* 進行フラグ		*/
				app.sav_tmp_dat[i][1] = KEY_DIR_27;	/* 場所番号		 */
				app.sav_tmp_dat[i][USER_KEY_BUTTON_MAX] = 1;	/* 難易度		 */
			}
		}
	}
	
	
	/*================================================================*/
	/* セーブアイテムの描画												  */
	/*================================================================*/
	private void save_item_draw( GameLib app, int idx, int x, int y, int sel )
	{
		 int i,p,q,c,w,uy,ux,h;
		 string cock;
		 int yy = 0;
		
		/* コック */
		if( app.menu_pos_add_x == 0 && app.menu_pos_spd_x == 0 ) {
			p = 8;
			__setColor( app, 0x949494 );
			setShadowColor( app, 0 );
			h = 3;
			
			// The window is grey (p 8, h 3) unless the mode is save (selSys 0) or the selected
			// slot holds data. When sys_save[KEY_DIR_17] is set it turns yellow, and in the two
			// listed menu phases 0x4000 is added to p.
			if( (app.selSys == 0) || (app.sav_tmp_dat[sel][0] != 0) ) {
				__setColor( app, 0xFFFFFF );
				p = 4;
				h = 1;
				if( app.sys_save[KEY_DIR_17] != 0 ) {
					if( app.sys_menu_pha == KEY_DIR_11 || app.sys_menu_pha == KEY_DIR_7 ) p |= 0x4000;
					__setColor( app, 0xFFFF00 );
				}
			}
			
			// An input region is requested only in these phase and menu pairs, and only when
			// genCnt is 0; otherwise the window is drawn without one.
			if( (
				(
					(app.gamPha == KEY_DIR_7 || app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_20) &&	/* ワールド */
					app.sys_menu_pha == KEY_DIR_7 /* セーブ */
				) ||
				(
					(app.gamPha == KEY_DIR_11 || app.gamPha == KEY_DIR_SC_DN) &&	/* タイトル */
					app.sys_menu_pha == KEY_DIR_11	/* ロード */
				) ||
				app.gamPha == KEY_DIR_2	/* ロード */
			) && app.genCnt == 0 ) {
				window_draw( app, 204,y+194,312,KEY_DIR_SHARP,p,h,100 );
				sys_key_req( KEY_DIR_4,204,y+194,312,KEY_DIR_SHARP,1,2 );
			} else {
				window_draw( app, 204,y+194,312,KEY_DIR_SHARP,p,1,100 );
			}
			
			if( app.selSys == 1 ) drawString_sub( app, "ロードをする", 360,y+194+KEY_DIR_SC_UP, 9 );
			else drawString_sub( app, "セーブをする", 360,y+194+KEY_DIR_SC_UP, 9 );
			
			draw_kazu( app, app.menu_csr+1, 1, 760-122,y+228 );	/* 確認セーブ番号		 */
			draw_ptn( app, 105, 655,y+228+2 );
			draw_kazu( app, app.selEqu, 1, 680,y+228 );	/* 確認番号			 */
		}

		/* ちびキャラ */
		__setColor( app, 0xFFFFFF );
		setShadowColor( app, 0 );
		c = 8;
		
		// Party figures are drawn only for the selected row of a used slot, in columns at 76, 214,
		// 352 and 490. save_item_chr_idx is set before each draw so the drawing code knows the
		// column.
		if( app.menu_pos_add_x == 0 && app.menu_pos_spd_x == 0 && idx == sel ) {
			if( app.sav_tmp_dat[sel][0] != 0 ) {
				w = 0;
				for( i=0; i<4; i++ ) {	/* ちびキャラの人数をカウントする */
					if( app.sav_tmp_dat[idx][8+i] >= 0 ) w++;
				}
				for( i=0; i<4; i++ ) {
					ux = 76 + i*138;
					uy = 390 + yy;
					q = (int)app.sav_tmp_dat[idx][8+i];
					if( q >= 0 ) {
						app.save_item_chr_idx = (short)i;
						ply_stat_one_draw( app, ux, uy, q, 10, 0 );
					}
				}
			}
		}
		
		/* 数字 */
		x -= 360;
		__setColor( app, 0xF39700 );
		setShadowColor( app, 0 );
		drawString_sub( app, app.menu_one_page_data[idx]+"：", x+192-10,y+KEY_DIR_18, 8 );
		
		drawString_sub( app, "進行ストーリー", x+96+12,y+60+4, 8 );
		
		drawString_sub( app, "プレイ時間", x+220,y+116+KEY_DIR_SC_UP, 8 );
		
		
		__setColor( app, 0xFFFFFF );
		setShadowColor( app, 0 );
		
		if( app.sav_tmp_dat[idx][0] != 0 ) {
			// The place name comes from map_str and is replaced by a floor name when the packed
			// value is nonzero. That value is unpacked with 1 subtracted from the high byte.
			cock = map_str[app.sav_tmp_dat[idx][1]];
			if( app.sav_tmp_dat[idx][5] != 0 ) {
				i = (short)((app.sav_tmp_dat[idx][5]>>8&0xFF)-1);
				w = (short)(app.sav_tmp_dat[idx][5]&0xFF);
				cock = map_name_floor_chg( app, app.sav_tmp_dat[idx][1], i, w );
			}
			drawString_sub( app, cock, x+324,y+KEY_DIR_18, c);
			
			__setColor( app, 0xFFB000 );
			drawString_sub( app, "所持金：", x+132+252,y+144+KEY_DIR_2, (int)c );
			__setColor( app, 0xFFFFFF );
			// Joins stored halves 7 (high, shifted by KEY_DIR_2) and 6 (low), which came from
			// variables 309 and 308.
			draw_kazu( app, ((app.sav_tmp_dat[idx][7]&0xFFFF)<<KEY_DIR_2 | app.sav_tmp_dat[idx][6]&0xFFFF), 1, x+552+KEY_DIR_16,y+144+4+KEY_DIR_2 );
			__setColor( app, 0xFFBA00 );
			draw_ptn( app, 65, x+576+KEY_DIR_16,y+144+4+KEY_DIR_2 );
			__setColor( app, 0xFFFFFF );
			if( app.sav_tmp_dat[idx][4] >= 0 ) {
				i = Array.IndexOf( quest_narabi_tbl, app.sav_tmp_dat[idx][4] );
				drawString_sub( app, get_pname_chg( app, quest_name_tbl[app.sav_tmp_dat[idx][4]]), x+228,y+88+8, 8 );
			}
			
			time_draw( app, x+486,y+116+3+KEY_DIR_SC_UP, 1, app.sav_tmp_dat[idx][2], app.sav_tmp_dat[idx][3]>>8&0xFF, app.sav_tmp_dat[idx][3]&0xFF );
			
			__setColor( app, 0xFFB000 );
			// The mark is shown when progress bit 1 or 2 is set.
			if( (app.sav_tmp_dat[idx][0]&6) != 0 ) drawString_sub( app, "◆", x+192-10-KEY_DIR_ANA_ALL,y+KEY_DIR_18, (int)c );
		
			// The difficulty text is taken from the opt_dat_str row chosen by opt_dat_idx[7],
			// using the slot's stored difficulty as the column.
			w = opt_dat_idx[7];
			drawString_sub( app, "難易度：", x+132,y+144+KEY_DIR_2, c );
			__setColor( app, 0xFFFFFF );
			drawString_sub( app, opt_dat_str[w][app.sav_tmp_dat[idx][USER_KEY_BUTTON_MAX]], x+228,y+144+KEY_DIR_2, c );
		} else {
			drawString_sub( app, map_str[app.sav_tmp_dat[idx][1]], x+324,y+KEY_DIR_18, c );
			drawString_sub( app, "－－－－－－－－－－", x+228,y+88+8, 8 );
			// Passing -1 for all three time values lets time_draw show an empty time.
			time_draw( app, x+486,y+116+6+KEY_DIR_SC_UP, 1, -1, -1, -1 );
		}
	}
	
	/*================================================================*/
	/* スタート分の変数などのクリア	  */
	/*================================================================*/
	private void clear_save_make( GameLib app )
	{
		 int i;
		
		/* 変数、フラグを初期化する */
		for( i=0; i<2000; i++ ) app.scr_flg[i] = app.mem_flg[i];		/* フラグバッファ		 */
		// The reverse of load_set: flags and variables are rebuilt from the mem_ snapshot, and
		// then the start values below overwrite them.
		for( i=0; i<8000; i++ ) app.scr_hensu[i] = app.mem_hensu[i];	/* 変数バッファ		 */

		/* ずかん・ワールドマップ初期化 */
		mon_zukan_set( app, 0, 1 );
		app.scr_flg[60] = 1;
		/* 戦闘セットをなしにしておく */
		app.scr_hensu[88] = 99;
		app.scr_hensu[294] = 1664;
		app.scr_hensu[295] = 9344;
		app.scr_hensu[1110] = 3;
		app.scr_hensu[299] = KEY_DIR_6;
		app.scr_hensu[260] = KEY_DIR_6;
		app.scr_hensu[300] = 0;
		// Setting variable 90 to 1 gives a progress value of 1 | 2 = 3 when this state is saved
		// and listed.
		app.scr_hensu[90] = 1;
		app.scr_hensu[KEY_DIR_ALL] = 1;
	}
	
	/*================================================================*/
	/* 終了するかのチェック	  */
	/*================================================================*/
	private void game_end_chk( GameLib app )
	{
		 short c,w;
		
		// Does nothing while efe_wait_pha is 1. Variable 6 holds the pending transition, where 0
		// means none and 8 is changed to 3 without any transition on this call.
		if( app.efe_wait_pha == 1 ) return;
		if( app.scr_hensu[6] == 8 ) app.scr_hensu[6] = 3;
		else if( app.scr_hensu[6] != 0 ) {
			_setSoftLabel( app, 1, string.Empty );
			app.sftKeyChg2 = -1;
			app.sftKeyNum2 = 0;
			_setSoftLabel( app, 0, string.Empty );
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			// Sound stops for every value except 6, and except 10 when gamPha is KEY_DIR_SC_DN.
			if( app.gamPha != KEY_DIR_SC_DN || (app.scr_hensu[6] != 10 && app.scr_hensu[6] != 6) ) {
				if( app.scr_hensu[6] != 6 ) {
					snd_stop( app, 0 );
				}
			}
			// Flag 101 set to 2 clears the screen to white; otherwise it clears to black.
			if( app.scr_flg[101] == 2 ) __setColor( app, 0xFFFFFF );
			else __setColor( app, 0 );
			_fillRect( 0, 0, 720, 480 );
			ctl_img_free( app );
			if( app.gamPha == KEY_DIR_SC_DN && app.scr_hensu[6] != 6 ) {
				app.fldNum = -1;
				app.plaNum = -1;
				app.scr_flg[KEY_DIR_1] = 0;
			}
			
			// Values 7, 10, 1, 2 and 6 each pick a new phase. Any other nonzero value only resets
			// not_flip_cnt.
			if( app.scr_hensu[6] == 7 ) {
				app.gamPha = KEY_DIR_30;
				app.sftKeyChg = KEY_DIR_4;
				app.sftKeyChg2 = 0;
				shared_data.sys_window_flg |= KEY_DIR_18;
			} else if( app.scr_hensu[6] == 10 ) {
				app.gamPha = KEY_DIR_29;
				app.proPha = 0;
				shared_data.key_spr_not_draw = 1;
				image_ptn_set_name_png( app, "set1", 1, null, -1, KEY_DIR_13, KEY_ALL_WORK_IDX );
			} else if( app.scr_hensu[6] == 1 ) {
				app.gamPha = 5;
			} else if( app.scr_hensu[6] == 2 ) {
				GSYS.route_ctrl_init( 1 );
				zoom_tx = zoom_ty = -1;
				app.worpWalk = 4;
				app.gamPha = 11;
			} else if( app.scr_hensu[6] == 6 ) {
				// Unpacks the warp target: the low 2 bits go to c and the next 6 bits to w. For
				// example, worpMap 29 gives c = 1 and w = 7.
				c = (short)(app.worpMap & 3);
				w = (short)(app.worpMap>>2 & 0x3F);
				
				worp_char_make_set( app );
				GSYS.route_ctrl_init( 1 );
				zoom_tx = zoom_ty = -1;
				// The same map with no reload request stays in place (phase KEY_DIR_SC_UP) and
				// shows an interstitial unless flag 134 is set. Otherwise the new map is stored
				// and phase 11 reloads it.
				if( app.scr_hensu[299] == w && app.scr_hensu[300] == c && app.map_reload_flg == 0 ) {
					app.gamPha = KEY_DIR_SC_UP;
					app.niku_reset_cancel_flg= 1;
					coroutine_make_flg = 2;
					if( app.scr_flg[134] == 0 ) interstitial_req( app, -1 );
				} else {
					app.scr_flg[KEY_DIR_1] = 0;
					app.scr_hensu[299] = w;
					app.scr_hensu[300] = c;
					app.gamPha = 11;
					app.map_reload_flg = 0;
					if( app.worp_name_bk != -1 ) {
						app.scr_hensu[260] = app.worp_name_bk;
						// Variable 1114 follows the place only for place numbers 1 to 10.
						if( app.scr_hensu[260] <= 10 && app.scr_hensu[260] > 0 ) {
							app.scr_hensu[1114] = app.scr_hensu[260];
						}
					}
					if( app.worp_bit_bk > 0 ) {
						app.scr_hensu[268] = app.worp_bit_bk;
						if( sint_bit_get( app, app.scr_hensu, 312, 3, app.worp_bit_bk ) == 0 ) {
							sint_bit_set( app, app.scr_hensu, 312, 3, app.worp_bit_bk, 1 );
						}
					}
				}
				// The warp backups are cleared after either branch, so a later warp never reuses
				// them.
				app.worp_name_bk = -1;
				app.worp_bit_bk = -1;
				app.scr_flg[59] = 0;
				app.scr_flg[KEY_DIR_MAX] = 0;
				app.worpWalk = 4;
			} else {
				app.not_flip_cnt = 0;
			}
		}
	}

	
	/*================================================================*/
	/* メッセージコマンドコントロール												  */
	/*================================================================*/
	private int msg_game_ctrl( GameLib app )
	{
		 int w = 1;
		
		// Variable 276 set to 2 runs one-time setup for the command in 277, then falls through to
		// state 3, which runs that command every frame. Other values do nothing and return 1.
		switch( app.scr_hensu[276] ) {
		case 2:
			switch( app.scr_hensu[277] ) {
			case 0:
			case 2:
				app.map_rewrite_flg = 1;
				
				efe_set( app, KEY_DIR_8, KEY_DIR_SC_UP, 0, 0, 0 );
				
				app.cptDrw &= ~8;
				snd_req_sub( app, KEY_DIR_2, 1 );
				// Remembers effect kind 0 or 2 so that case 7 can put it back.
				app.bk_HenMsgGamNum = app.scr_hensu[277];
				break;
			case 7:
				app.map_rewrite_flg = 1;
				app.cptDrw &= ~8;
				app.scr_hensu[277] = (short)app.bk_HenMsgGamNum;
				// Case 7 is the only one that returns 0. After the fall-through it runs the effect
				// kind restored into 277.
				w = 0;
				break;
			case 1:					/* ショップ進入	 */
				shop_menu_make( app, app.scr_hensu[317], 0 );
				break;
			case 5:					/* 闘技場  */
				app.selGrp = 0;
				app.selMnu = 0;
				app.selEqu = 0;
				 int itm_max = 4;
				// The arena offers 4 items once flag 128 is set, and 3 before that.
				if( app.scr_flg[128] == 0 ) itm_max = 3;
				sel_ctrl_init( app, 0, app.selEqu, itm_max );
				app.menu_title = "闘技場";
				app.sftKeyChg = 3;
				break;
			case 8:
				app.selGrp = 0;
				app.selSys = 0;
				app.itemIdx = 0;
				app.itemIdxSta = 0;
				app.sftKeyChg = 4;
				app.sftKeyChg2 = 0;
				app.player_max = (sbyte)player_num_get( app );
				kakin_sel_ctrl_init( app, 0 );
				break;
			case 9:					/* レビュー	 */
				break;
			case 4:					/* 名前入力	 */
				name_input_init( app, app.scr_hensu[317] );
				app.scr_hensu[317] = -1;
				break;
			case 10:				/* DRPショップ	 */
				app.selSys = 1;		/* ショップメニューを選択 */
				app.selGrp = 1;
				app.selItm = 7;
				app.selOpt = 0;
				app.selOdr = 0;
				app.genFlg = 0;
				app.kakin_gatya_mode = 0;
				app.kakin_gatya_flg = 2;
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
				app.kakin_shop_flg = 1;
				app.gatya_event_flg = 1;
				app.cptDrw |= 0x4000000;
				app.menu_title = "ＤＲＰショップ";
				app.sub_cock_draw_cancel_flg = 1;
				break;
			case 11:				/* ジョブ変更 */
				app.mnuMax = (short)party_list_set( app, app.shop_item_list, 0, 7 );
				app.menu_idx_start = 0;
				app.item_dust_flg = 0;
				app.selItm = 0;
				app.genFlg = 0;
				app.sftKeyChg = 3;
				app.show_chr = 0;
				app.menu_title = "Ｊｏｂ．へんこう";
				app.scr_hensu[169] = 0;
				break;
			}
			app.scr_hensu[276] = 3;
			// The jump makes the first frame also run the per-frame handler.
			goto case 3;
		case 3:
			switch( app.scr_hensu[277] ) {
			case 0:
			case 2:
				disp_efe_ctrl( app );
				// Bit 0x80 of efe_draw_flg ends the effect and moves the game to phase KEY_DIR_18.
				if( (app.efe_draw_flg & 0x80) != 0 ) {
					app.gamPha = KEY_DIR_18;
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;
				}
				app.cptDrw &= ~8;
				break;
			case 1:			/* ショップ進入	 */
				app.sftKeyChg = 3;
				select_shop_item( app, app.scr_hensu[301] );
				break;
			case 5:			/* 闘技場  */
				tougijyou_ctrl( app );
				break;
			case 8:
				kakin_chk_ctrl( app );
				break;
			case 9:			/* レビュー	 */
				review_jump_set( app );
				break;
			case 4:			/* 名前入力	 */
				name_input_ctrl( app, 0 );
				break;
			case 10:		/* DRPショップ	 */
				app.sftKeyChg = 0;
				if( app.selSys == 1 ) {
					// Soft key 3 is shown in the shop menu unless selItm is 1 or 7 and genFlg is
					// 0.
					if( !(app.selItm == 1 || app.selItm == 7) || app.genFlg != 0 ) app.sftKeyChg = 3;
				}
				kakin_chk_ctrl( app );
				break;
			case 11:		/* ジョブ変更 */
				tensyoku_ctrl( app );
				break;
			}
			break;
		}
		
		return( w );
	}
	
	/*================================================================*/
	/* キー全体の処理	  */
	/*================================================================*/
	private void key_proc( GameLib app )
	{
		// key_stat is 1 only while key_make runs.
		app.key_stat = 1;
		key_make( app );
		app.key_stat = 0;

		// Builds key repeat: joyCnt starts as the new presses, and a held key adds repeats. For
		// example, an ordinary key held from frame 1 repeats at frames 8, 12, 16 and so on,
		// because the counter falls back to 4 after each repeat. The select key first repeats at
		// KEY_DIR_19 and then every KEY_DIR_19 - KEY_DIR_16 frames.
		app.joyCnt = app.joyNowTrg;
		if( app.joy != 0 && app.joy == app.joy_mem ) {
			app.joyCnt_cnt++;
			if( (app.joy&(int)_KEY_DIR_SELECT) != 0 ) {
				if( app.joyCnt_cnt >= KEY_DIR_19 ) {
					app.joyCnt_cnt = KEY_DIR_16;
					app.joyCnt = app.joy;
				}
			} else if( app.joyCnt_cnt >= 8 ) {
				app.joyCnt_cnt = 4;
				app.joyCnt = app.joy;
			}
		} else if( app.not_flip_cnt == 0 && app.joy_wait == 0 ) {
			app.joy_mem = app.joy;
			app.joyCnt_cnt = 0;
		}
		// While select is held and any of the three drag buttons is active, bit 1024 is removed
		// from every key state.
		if( (app.joy&(int)_KEY_DIR_SELECT) != 0 ) {
			for ( int i = 0; i < 3; ++i ) {
				 if( drag_button_stat_chk( i ) != 0 ) {
					app.joy = app.joy & ~1024L;
					app.joyCnt = app.joyCnt & ~1024L;
					app.joyTrg = app.joyTrg & ~1024L;
					app.joyNowTrg = app.joyNowTrg & ~1024L;
					break;
				}	
			}
		}	
		// While either interstitial flag is set, all input and touch state is cleared every call.
		// A value of 9999 with a non-move press sets the end flag.
		if( admob_show_interstitial_flg != 0 || cb_show_interstitial_flg != 0 ) {
			if( admob_show_interstitial_flg == 9999 || cb_show_interstitial_flg == 9999 ) {
				if( (app.joyTrg & DEF_KEY_MOVE) == 0 && app.joyTrg != 0 ) show_interstitial_end_flg = 1;
			}
			app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyNowTrg = app.joyPad = 0;
			// clear button status
			touch_pos_clr();
		}
	}

	/*================================================================*/
	/* ゲージ描画																  */
	/*================================================================*/
	private void draw_gage( GameLib app, int len )
	{
		int h = 280;
		
		// The black screen and the wait text are drawn only when no dialog is open; inside a
		// dialog only the bar is drawn.
		if( app.dialogFlg == 0 ) {
			__setColor( app, 0 );
			_fillRect( 0, 0, 720, 480 );
			__setColor( app, 0xFFFFFF );
			drawStringCenter( "Wait a minute.", 360, 240 );
		}

		__setColor( app, 0xFFFFFF );
		_fillRect( 176, h, 366, 14 );
		__setColor( app, 0 );
		_fillRect( 178, h+2, 362, 10 );
		__setColor( app, 0xFF );
		// The bar is capped at 360 so it fits the 362-wide inner box; for example, len 500 draws
		// 360.
		if( len > 360 ) len = 360;
		_fillRect( 180, h+4, len, 8 );
	}
	
	
	/*================================================================*/
	/* 固定長演算の掛け算  											  */
	/*================================================================*/
	private int mulFX( GameLib app, int a1w, int a2w )
	{
		 int a;
		
		// Both operands are scaled by 8. The second is split into a quotient by SYS_KEY_BUTTON_ON
		// and its low 8 bits, and each part is multiplied by the first.
		int l_WorkW1 = a1w*8;
		int l_WorkW2 = a2w*8;
		
		a = l_WorkW1 * (l_WorkW2 / SYS_KEY_BUTTON_ON);
		// When the whole-part product is 0 and the second operand is negative, the result starts
		// from minus the scaled first operand.
		if( a == 0 && l_WorkW2 < 0 ) a = l_WorkW1*-1;
		a += l_WorkW1/KEY_DIR_2 * (l_WorkW2 & 255)/KEY_DIR_2;
		// The sum is divided back by 8 and cut to short, so results outside the short range wrap.
		return (short)(a / 8);
	}
}
