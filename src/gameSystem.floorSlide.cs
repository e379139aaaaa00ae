public partial class gameSystem
{
//-----------------------------------------------------------------
// 移動床処理
	void jidou_yuka_mov_chk_sub( GameLib app, int cidx, int midx ) {
		// Handles the push tiles for one character; cidx picks the character and midx the slot in
		// mov_yuka_x/mov_yuka_y that holds its push vector. The tile under the character's centre
		// is looked up in the MyukaTbl row for the current map. Column 0 is the first of four
		// consecutive push tiles, or -1 when the map has none. Column 1 is the last accepted tile
		// number, and column 2 is passed through to map_ptn_no_get. Offsets 0 to 3 from column 0
		// give pushes of (64,0), (0,-64), (-64,0) and (0,64), with gchr_move_muki set to the
		// offset.
		int			yk_no, yk_idx, wk2 ;
		sbyte		muki_f = 0;
		// yuka_siz is the grid cell size used by every snap in this method and in
		// ice_yuka_mov_chk_sub, taken from USER_KEY_BUTTON_MAX.
		int yuka_siz = USER_KEY_BUTTON_MAX;
		
		yk_idx = gctrl_map_png_idx_get( app ) ;
		
		// Adding half a cell to the top-left position samples the tile under the character's
		// centre rather than its corner.
		yk_no = map_ptn_no_get( app, app.gchr_x[ cidx ] + yuka_siz / 2, app.gchr_y[ cidx ] + yuka_siz / 2, (int)MyukaTbl[ yk_idx ][ 2 ] ) ;

		// Entered when the character stands on a tile in the table range, or when this slot
		// already holds a push, so a push that has started keeps being handled even after the
		// character leaves the tile range.
		if( ( MyukaTbl[ yk_idx ][ 0 ] != -1 && yk_no >= MyukaTbl[ yk_idx ][ 0 ] && yk_no <= MyukaTbl[ yk_idx ][1] ) || ( app.mov_yuka_x[ midx ] != 0 || app.mov_yuka_y[ midx ] != 0 ) ) {
			// Route control and the next-position state are reset before the floor takes over the
			// character's movement.
			GSYS.route_ctrl_init( 1 );
			ply_next_pos_init( app );
		
			wk2 = 0;

			// The alignment check applies only when no push is active yet; a push already under
			// way skips it.
			if( app.mov_yuka_x[ midx ] == 0 && app.mov_yuka_y[ midx ] == 0 ) {
				// Tiles at offsets 0 and 2 push along x, so the target y is snapped to the nearest
				// cell, e.g. with a cell size of 64, y=100 gives (100+32)/64*64 = 128.
				if( yk_no == MyukaTbl[ yk_idx ][ 0 ] || yk_no == (MyukaTbl[ yk_idx ][ 0 ] + 2) ) {	//上下の場合
					app.gchr_object_y[ cidx ] = (short)( ( app.gchr_y[ cidx ] + yuka_siz / 2 ) / yuka_siz * yuka_siz ) ;	//現在いるセルの中央に位置するように
				}
				else if( yk_no == ( MyukaTbl[ yk_idx ][ 0 ] + 1 ) || yk_no == ( MyukaTbl[ yk_idx ][ 0 ] + 3 ) ) {	//左右の場合？
					// Tiles at offsets 1 and 3 push along y, so the target x is snapped to the
					// nearest cell in the same way.
					app.gchr_object_x[ cidx ] = (short)( ( app.gchr_x[ cidx ] + yuka_siz / 2 ) / yuka_siz * yuka_siz ) ;	//現在いるセルの中央に位置するように
				}

				// A push starts only once the real position is exactly on the grid across the push
				// axis; until then wk2 stays 0 and the snap above pulls the character into line.
				if( ( ( yk_no == ( MyukaTbl[ yk_idx ][ 0 ] + 1 ) || yk_no == ( MyukaTbl[ yk_idx ][ 0 ] + 3 ) ) && app.gchr_x[ cidx ] % yuka_siz == 0 ) ||
					( ( yk_no == MyukaTbl[ yk_idx ][ 0 ] || yk_no == ( MyukaTbl[ yk_idx ][ 0 ] + 2 ) ) && app.gchr_y[ cidx ] % yuka_siz == 0 ) ) { 
					wk2 = 1 ;
				}
			}
			else {
				// A push stored from an earlier call is continued without the grid check.
				wk2 = 1 ;
			}
	
			if( wk2 != 0 ) {
				if( yk_no == MyukaTbl[ yk_idx ][ 0 ] ) {
					app.mov_yuka_x[ midx ] = 64 ;
					app.mov_yuka_y[ midx ] = 0 ;

					app.gchr_move_muki[ cidx ] = 0 ;

					// Bit 2048 in gchr_flg would normally block the apply step at the end; muki_f
					// records that a floor push was chosen, so the step still runs.
					if( ( app.gchr_flg[ cidx ] & 2048 ) != 0 ) {	muki_f = 1 ;};
				}
				else if( yk_no == MyukaTbl[ yk_idx ][ 0 ] + 1 ) {
					app.mov_yuka_x[ midx ] = 0 ;
					app.mov_yuka_y[ midx ] = -64 ;

					app.gchr_move_muki[ cidx ] = 1 ;

					if( ( app.gchr_flg[ cidx ] & 2048 ) != 0 ) {	muki_f = 1 ;};
				}
				else if( yk_no == MyukaTbl[ yk_idx ][ 0 ] + 2 ) {
					app.mov_yuka_x[ midx ] = -64 ;
					app.mov_yuka_y[ midx ] = 0 ;
			
					app.gchr_move_muki[ cidx ] = 2 ;

					if( ( app.gchr_flg[ cidx ] & 2048 ) != 0 ) {	muki_f = 1 ;};
				}
				else if( yk_no == MyukaTbl[ yk_idx ][ 0 ] + 3 ) {
					app.mov_yuka_x[ midx ] = 0 ;
					app.mov_yuka_y[ midx ] = 64 ;
			
					app.gchr_move_muki[ cidx ] = 3 ;

					if( ( app.gchr_flg[ cidx ] & 2048 ) != 0 ) {	muki_f = 1 ;};
				}
				else if( ( app.gchr_flg[ cidx ] & SYS_KEY_BUTTON_MOVE_END ) != 0 ) {	//移動終了していたら
					app.mov_yuka_x[ midx ] = 0 ;
					app.mov_yuka_y[ midx ] = 0 ;

					// -1 ^ 1024 ^ 64 is a mask with every bit set except 1024 and 64, so only
					// those two flags are cleared. They are the two flags that are set when a push
					// is applied.
					app.gchr_flg[ cidx ] &= (-1 ^ 1024 ^ 64);	

					// If get_party_sub_chr returns a positive count, scr_flg[80] is set and
					// fairy_init runs, which brings the fairy display back when the push ends.
					if( get_party_sub_chr( app ) > 0 ) {
						app.scr_flg[ 80 ] = 1 ;
						fairy_init( app ) ;
					}
				}
	
				// While a move is still in progress, genCnt is reset on every call.
				if( ( app.gchr_flg[ cidx ] & SYS_KEY_BUTTON_MOVE_END ) == 0 ) {	//移動中だったら
					app.genCnt = 0;

					if( app.mov_yuka_x[ midx ] != 0 || app.mov_yuka_y[ midx ] != 0 ) {
						if( cidx == app.plyIdx && app.scr_flg[ 80 ] != 0 ) {
							for( int i = 2 ; i >= 0 ; i-- ) {
								// For the player with fairies shown, each of the three fairy slots
								// whose scr_hensu entry is not negative gets a negative rotation
								// counter. The entry is at 7932 + scr_hensu[7943]*4 + i.
								if( app.scr_hensu[ 7932 + app.scr_hensu[ 7943 ] * 4 + i ] >= 0 ) {
									// The counters start at -4, -8 and -12 for i = 0, 1 and 2.
									// fairy_ctrl counts each one up to 2 before turning that
									// fairy, so the three fairies start rotating at staggered
									// times.
									app.fairy_rot_cnt[ i ] = (sbyte)( ( i + 1 ) * -4 ) ;
								}
							}
						}
					}
				}
			}
		}

		// The apply step runs when bit 2048 is clear, or when it is set but this call chose a
		// floor push (muki_f).
		if( ( app.gchr_flg[ cidx ] & 2048 ) == 0 || muki_f == 1 ) {
			if( app.mov_yuka_x[ midx ] != 0 || app.mov_yuka_y[ midx ] != 0 ) {
				// The target before the push is kept in ply_old_x/ply_old_y, so the previous cell
				// can still be read after the target moves on.
				app.ply_old_x = app.gchr_object_x[ cidx ] ;
				app.ply_old_y = app.gchr_object_y[ cidx ] ;

				// The target moves one push vector ahead of the current target, not of the current
				// position.
				app.gchr_object_x[ cidx ] += app.mov_yuka_x[ midx ] ;
				app.gchr_object_y[ cidx ] += app.mov_yuka_y[ midx ] ;
			
				// Both axes are rounded to the nearest cell multiple, so the target always lands
				// on the grid even if it was off-grid before.
				app.gchr_object_x[ cidx ] = (short)( ( app.gchr_object_x[ cidx ] + yuka_siz / 2 ) / yuka_siz * yuka_siz );
				app.gchr_object_y[ cidx ] = (short)( ( app.gchr_object_y[ cidx ] + yuka_siz / 2 ) / yuka_siz * yuka_siz );

				// The integer division is done before the *2, so a cell size that cel_move_cnt
				// does not divide evenly loses its remainder before doubling.
				app.gchr_spd[ cidx ] = (short)( USER_KEY_BUTTON_MAX / cel_move_cnt * 2 );

				// mov_yuka_wait and, with fairies shown, fairy_end_flg are raised only while a
				// move is unfinished. fairy_ctrl then waits for the fairies to catch up.
				if( ( app.gchr_flg[ cidx ] & SYS_KEY_BUTTON_MOVE_END ) == 0 ) {
					app.mov_yuka_wait = 1 ;

					if( app.scr_flg[ 80 ] != 0 ) {
						app.fairy_end_flg = 1 ;
					}
				}
				
				// Bits 1024 and 64 mark the character as being carried; they are cleared again at
				// the tile-exit branch above.
				app.gchr_flg[cidx] |= (1024 | 64);

				// For the player, shift-key state is dropped and jidou_muki is set to -1 so that
				// no automatic turn is applied while being carried.
				if(cidx == app.plyIdx)
				{
					app.sftKeyChg = 0x00000000;
					app.sftKeyChg2 = 0x00000000;
					app.jidou_muki = -1;	//自動方向転換ナシ
				}
			}
		}
	}

// 氷床処理
	void ice_yuka_mov_chk(GameLib app)
	{
		// Ice handling runs only when scr_hensu[299] is positive.
		if(app.scr_hensu[299] <= 0)//氷床効果(0でなし1であり)
		{
			return;
		}

		// mov_yuka_chk_chr holds two character indices, and the slot number i is passed on as the
		// push-vector index.
		for(int i = 0 ; i < 2 ; i++)
		{
			int cidx = app.mov_yuka_chk_chr[ i ] ;

			// 200 marks an empty slot.
			if( cidx != 200 ) {
				// For the slot whose number equals plyIdx, handling also requires scr_hensu[304]
				// and scr_hensu[1109] to both be 0.
				if( i != app.plyIdx || ( app.scr_hensu[ 304 ] == 0 && app.scr_hensu[ 1109 ] == 0 ) ) {
					// The sub-step is only run when the character has reached its target, so a new
					// slide is decided once per finished cell step.
					if(app.gchr_object_x[cidx] == app.gchr_x[cidx] && app.gchr_object_y[cidx] == app.gchr_y[cidx])//移動がなければ
					{
						ice_yuka_mov_chk_sub(app, cidx, i);
					}
				}
			}
		}
	}

	/// <summary>
	/// Slides a character over ice in its current facing. It tests how far that direction is
	/// passable, and for diagonals it falls back to one axis. The result is stored in the push
	/// slot, added to the target, and bits 2048 and 64 are set. Leaving the ice or being blocked
	/// clears the push and those bits.
	/// </summary>
	void ice_yuka_mov_chk_sub( GameLib app, int cidx, int midx ) {
		// Nothing is done while mnuFlg has the KEY_DIR_18 bit set.
		if( ( app.mnuFlg & KEY_DIR_18 ) == 0 ) {	// リセット移動中は処理キャンセル
			int	yk_no, yk_idx, wk4, wk6, wk7, wk8, wk9, wk10, wk11, wk12 ;
			int yuka_siz = USER_KEY_BUTTON_MAX;

			// The ice gate is checked again here, so the method also respects it when called
			// directly.
			if(app.scr_hensu[299] <= 0)//氷床効果(0でなし1であり)
			{
				return;
			}			
			
			yk_idx = gctrl_map_png_idx_get( app ) ;
				
			// KyukaTbl column 0 is the ice tile number (or -1) and column 1 is passed through to
			// map_ptn_no_get. The tile is again sampled at the character's centre.
			yk_no = map_ptn_no_get( app, app.gchr_x[ cidx ] + yuka_siz / 2, app.gchr_y[ cidx ] + yuka_siz / 2, (int)KyukaTbl[ yk_idx ][ 1 ] ) ;

			wk10 = wk11 = wk12 = 0 ;

			// Entered when the map has an ice tile, or when a push is still stored for this slot.
			if( KyukaTbl[ yk_idx ][ 0 ] != -1 || app.mov_yuka_x[ midx ] != 0 || app.mov_yuka_y[ midx ] != 0 ) {
				//氷床指定を調べ
				if( yk_no == KyukaTbl[ yk_idx ][ 0 ] || wk10 == KyukaTbl[ yk_idx ][ 0 ] || wk11 == KyukaTbl[ yk_idx ][ 0 ] || wk12 == KyukaTbl[ yk_idx ][ 0 ] ) {
					// Facings 0 to 3 map to the same vectors as the push tiles, and 4 to 7 map to
					// the four diagonals with both components at ±64.
					int mv_x = 0, mv_y = 0 ;

					GSYS.route_ctrl_init( 1 );
					ply_next_pos_init( app );

					//移動方向に応じて
					if( app.gchr_move_muki[ cidx ] == 0 ) {	// 右
						mv_x = 64 ;
						mv_y = 0 ;
					}
					else if( app.gchr_move_muki[ cidx ] == 1 ) {	//下
						mv_x = 0 ;
						mv_y = -64 ;
					}
					else if( app.gchr_move_muki[ cidx ] == 2 ) {	//左
						mv_x = -64 ;
						mv_y = 0 ;
					}
					else if( app.gchr_move_muki[ cidx ] == 3 ) {	//上
						mv_x = 0 ;
						mv_y = 64 ;
					}
					else if( app.gchr_move_muki[ cidx ] == 4 ) {	//右下
						mv_x = 64 ;
						mv_y = -64 ;
					}
					else if( app.gchr_move_muki[ cidx ] == 7 ) {	//右上
						mv_x = 64 ;
						mv_y = 64 ;
					}
					else if( app.gchr_move_muki[ cidx ] == 5 ) {	//左下
						mv_x = -64 ;
						mv_y = -64 ;
					}
					else if( app.gchr_move_muki[ cidx ] == 6 ) {	//左上
						mv_x = -64 ;
						mv_y = 64 ;
					}
		
					wk4 = 0 ;

					// At most cel_move_cnt lengths are tried. A target is accepted when
					// mov_hit_chk returns less than atrWlk[1] with bit 8192 clear. Otherwise each
					// non-zero component shrinks toward zero by yuka_siz / cel_move_cnt. For
					// example, with a cell size of 64 and cel_move_cnt 4, the lengths 64, 48, 32
					// and 16 are checked.
					for( int i = 0 ; i < cel_move_cnt ; i++ ) {
						wk4 = mov_hit_chk( app, cidx, (short)( app.gchr_x[ cidx ] + mv_x ), (short)( app.gchr_y[ cidx ] + mv_y ), app.gchr_move_muki[ cidx ], 0 ) ;
						if(( wk4 < app.atrWlk[ 1 ]) && ((wk4 & 8192) == 0)){ wk4 = 0 ; break; } else{	wk4 = 1 ; } 

						if( wk4 != 0 ) {
							if( mv_x != 0 ) {
								if( mv_x > 0 ) { 
									mv_x -= yuka_siz / cel_move_cnt ;
								}
								else { 
									mv_x += yuka_siz / cel_move_cnt ;
								}
							}

							if( mv_y != 0 ) {
								if( mv_y > 0 ) {
									mv_y -= yuka_siz / cel_move_cnt ;
								}
								else {
									mv_y += yuka_siz / cel_move_cnt ;
								}
							}
						}
					}

					// A blocked diagonal is retried along one axis. The x axis is tried first with
					// a one-sub-step probe, then y, and the facing is rewritten to the matching
					// straight direction.
					if( wk4 != 0 && app.gchr_move_muki[ cidx ] >= 4 && app.gchr_move_muki[ cidx ] <= 7 ) {	//斜め移動のチェック
						wk4 = 0 ;
					
						// wk8 is the vertical facing (1 or 3) and wk9 the horizontal facing (0 or
						// 2) that share the diagonal's signs, e.g. facing 4, moving +x and -y,
						// pairs with 1 (0,-64) and 0 (64,0).
						if( app.gchr_move_muki[ cidx ] == 4 ) {
							mv_x = yuka_siz ;
							mv_y = -yuka_siz ;

							wk6 = yuka_siz / cel_move_cnt ;
							wk7 = -( yuka_siz / cel_move_cnt ) ;

							wk8 = 1 ;
							wk9 = 0 ;
						}
						else if( app.gchr_move_muki[ cidx ] == 7 ) {
							mv_x = yuka_siz ;
							mv_y = yuka_siz ;

							wk6 = yuka_siz / cel_move_cnt ;
							wk7 = yuka_siz / cel_move_cnt ;

							wk8 = 3 ;
							wk9 = 0 ;
						}
						else if( app.gchr_move_muki[ cidx ] == 5 ) {
							mv_x = -yuka_siz ;
							mv_y = -yuka_siz ;

							wk6 = -( yuka_siz / cel_move_cnt ) ;
							wk7 = -( yuka_siz / cel_move_cnt ) ;

							wk8 = 1 ;
							wk9 = 2 ;
						}
						else {
							mv_x = -yuka_siz ;
							mv_y = yuka_siz ;

							wk6 = -( yuka_siz / cel_move_cnt ) ;
							wk7 = yuka_siz / cel_move_cnt ;

							wk8 = 3 ;
							wk9 = 2 ;
						}

						wk4 = mov_hit_chk( app, cidx, (short)( app.gchr_x[ cidx ] + wk6 ), (short)( app.gchr_y[ cidx ] ), app.gchr_move_muki[ cidx ], 0 ) ;
						// If x is passable the slide becomes horizontal (facing wk9, mv_y = 0);
						// otherwise y is probed and, if passable, the slide becomes vertical
						// (facing wk8, mv_x = 0).
						if(( wk4 >= app.atrWlk[ 1 ]) || ((wk4 & 8192) != 0)){
							wk4 = mov_hit_chk( app, cidx, (short)( app.gchr_x[ cidx ] ), (short)( app.gchr_y[ cidx ] + wk7 ), app.gchr_move_muki[ cidx ], 0 ) ;
							if(( wk4 >= app.atrWlk[ 1 ]) || ((wk4 & 8192) != 0)){ wk4 = 1; } else {wk4 = 0 ; app.gchr_move_muki[ cidx ] = (sbyte)wk8 ; mv_x = 0; }
						}
						else {	wk4 = 0 ; app.gchr_move_muki[ cidx ] = (sbyte)wk9 ; mv_y = 0 ;  }
		
						// The remaining single-axis vector starts at a full cell and shrinks in
						// the same way as the straight case.
						if( wk4 == 0 ) {

						    for( int i = 0 ; i < cel_move_cnt ; i++ ) {
								wk4 = mov_hit_chk( app, cidx, (short)( app.gchr_x[ cidx ] + mv_x ), (short)( app.gchr_y[ cidx ] + mv_y ), app.gchr_move_muki[ cidx ], 0 ) ;
								if(( wk4 < app.atrWlk[ 1 ])  && ((wk4 & 8192) == 0)){	wk4 = 0 ; break; } else{ wk4 = 1 ; }

								if( wk4 != 0 ) {
									if( mv_x != 0 ) {
										if( mv_x > 0 ) {
											mv_x -= yuka_siz / cel_move_cnt ;
										}
										else {
											mv_x += yuka_siz / cel_move_cnt ;
										}
									}

									if( mv_y != 0 ) {
										if( mv_y > 0 ) {
											mv_y -= yuka_siz / cel_move_cnt ;
										}
										else {
											mv_y += yuka_siz / cel_move_cnt ;
										}
									}
								}
							}
						}
					}
	
					// wk4 of 0 means some length was passable. A blocked slide clears
					// route_key_wait, zeroes the push and clears bits 2048 and 64, which stops the
					// slide.
					if( wk4 == 0 ) {
						app.mov_yuka_x[ midx ] = (short)mv_x ;
						app.mov_yuka_y[ midx ] = (short)mv_y ;
					}
					else {
						GSYS.route_key_wait = 0 ;

						app.mov_yuka_x[ midx ] = 0 ;
						app.mov_yuka_y[ midx ] = 0 ;

						app.gchr_flg[ cidx ] &= (-1 ^ 2048 ^ 64) ;	// 氷床制御中解除
					}
				}
				else if( ( app.gchr_flg[ cidx ] & 2048 ) != 0 ) {	// 移動前が氷床だったら
					app.mov_yuka_x[ midx ] = 0 ;
					app.mov_yuka_y[ midx ] = 0 ;

					app.gchr_flg[ cidx ] &= (-1 ^ 2048 ^ 64) ;	// 氷床制御中解除

					app.ply_old_x = app.gchr_object_x[ cidx ] ;
					app.ply_old_y = app.gchr_object_y[ cidx ] ;
				}
			}

			// As with the push tiles, the vector is applied to the target only while the move-end
			// flag is clear.
			if( ( app.gchr_flg[ cidx ] & SYS_KEY_BUTTON_MOVE_END ) == 0 ) {	// 移動終了してなかったら
				if( app.mov_yuka_x[ midx ] != 0 || app.mov_yuka_y[ midx ] != 0 ) {
					app.gchr_object_x[ cidx ] += app.mov_yuka_x[ midx ] ;
					app.gchr_object_y[ cidx ] += app.mov_yuka_y[ midx ] ;
			
					// Only straight slides snap their moving axis to the grid; diagonal targets
					// keep the raw sum.
					if( app.gchr_move_muki[ cidx ] == 0 || app.gchr_move_muki[ cidx ] == 2 ) {	//左右移動の場合
						app.gchr_object_x[ cidx ] = (short)( ( app.gchr_object_x[ cidx ] + yuka_siz / 2 ) / yuka_siz * yuka_siz );
					}
					else if( app.gchr_move_muki[ cidx ] == 1 || app.gchr_move_muki[ cidx ] == 3 ) {	//上下移動の場合
						app.gchr_object_y[ cidx ] = (short)( ( app.gchr_object_y[ cidx ] + yuka_siz / 2 ) / yuka_siz * yuka_siz );
					}
			
					// Bit 2048 marks an active ice slide; it is what jidou_yuka_mov_chk_sub checks
					// to keep push tiles from acting mid-slide.
					app.gchr_flg[ cidx ] |= (2048 | 64) ;	//移動中、氷床制御中
					app.sftKeyChg = 0x00000000;
					app.sftKeyChg2 = 0x00000000;
				}
			}
		}
	}

//-----------------------------------------------------------------
// 消費プラス減算率取得
	int ace_shouhi_sp_get( GameLib app,int idx, int sp, int skl_idx ){
		// An sp of -1 means the base cost is read directly: from btl_chr_sp_write in battle, or
		// from the character record (130 entries per character from 4001) outside battle. Any
		// other sp is scaled as a percentage, e.g. sp 20 with a rate of 150 gives 30.
		if( sp == -1 ){
			if( app.battle_flg ){
				sp = app.btl_chr_sp_write[ idx ];
			}else{
				//	スキル習得
				int ofs = 4001 + app.shop_item_list[ idx ]*130;
				sp = app.scr_hensu[ ofs + 18 ];	//actor.SP
			}
		}else{
			if( app.battle_flg ){
				sp = sp * app.btl_chr_sp_max_kp[ idx ] / 100;
			}else{
				sp = sp * chr_para_get( app, app.shop_item_list[ idx ], KEY_DIR_SC_DN )/100;
			}
		}
		
		// Equipment effect 63 is a percentage cut, e.g. 30 with 20 gives 30 - 6 = 24.
		sp -= sp * soubi_kouka_chk( app, idx, 63 )/100;
		
		// Only negative results become 1 here; a zero cost stays 0 outside battle.
		if( sp < 0 ) sp = 1;	//負数回避
		
		// The remaining reductions apply only to allies in battle (idx below btl_ply_max).
		if( app.battle_flg &&  	//味方側
			idx < app.btl_ply_max )
		{
			//陣形補正	//現状リュリュPTのみ
			if( app.btl_jinkei_type == KEY_DIR_12 ){		//魔術師の陣
				// Each 25% cut uses integer division, so 24 becomes 18, and costs below 4 are not
				// reduced.
				if( ( skill_data_tbl[ skl_idx ][2 ] & 0x01 ) != 0 ) //サポート
					sp -= sp / 4;
			}else if( app.btl_jinkei_type == KEY_DIR_13 ){	//守護の陣
				if( ( skill_data_tbl[ skl_idx ][2 ] & 0x02 ) != 0 ) //輔助
					sp -= sp / 4;
			}
			//ハブロwSP節約
			if( btl_com_dat_get( skl_idx ) == 2 &&	//精霊魔法
				skill_syuutoku_chk( app, app.scr_hensu[ 7931 + app.btl_active_party*4 + idx ], 136 ) != 0 ) //ハブロw存在チェック  //気合い付与
			{
				// Another 25% cut applies when the skill's command type is 2 and the party member
				// has learned skill 136. The cuts stack, so 24 can fall to 18 and then to 14.
				sp -= sp / 4;	//25%減
			}

			//吸収系状態		
			if( ( app.btl_chr_flg3[ idx ] & 0x4000000 ) !=0 ){
				sp /= 2;
			}
			
			// The floor of 1 is applied before the 0x80000 check, so that state can still make the
			// cost 0.
			if( sp <= 0 ) sp = 1;	//SP消費最低は1
			
			if( ( app.btl_chr_flg3[ idx ] & 0x80000 ) !=0 ){	//魔封	//消えゆく魔力
				sp = 0 ;	//無料
			}
		}


		return sp;
	}

	//ＨＰ消費プラス減軽率取得
	int ace_shouhi_hp_get( GameLib app, int idx, int hp, int skl_idx ) {
		if( app.battle_flg ){
			// In battle, hp is a percentage of btl_chr_hp_max_kp, e.g. 40 at 100 stays 40. The
			// four KEY_DIR_16 to 19 formations cut it to 30, and either bit of mask 0x4800000
			// halves it to 15.
			hp = hp * app.btl_chr_hp_max_kp[ idx ] / 100;

			if( idx < app.btl_ply_max ) {	//味方側
				//陣形補正	//現状リュリュPTのみ
				if( app.btl_jinkei_type == KEY_DIR_16 || app.btl_jinkei_type == KEY_DIR_17 ||
					app.btl_jinkei_type == KEY_DIR_18 || app.btl_jinkei_type == KEY_DIR_19 ) {	//双竜の陣
					hp -= hp / 4;
				}

				//吸収系状態		
				if( ( app.btl_chr_flg3[ idx ] & 0x4800000 ) !=0 ){
					hp /= 2;
				}
				
				// The minimum of 1 is applied only to allies; enemy costs can reach 0.
				if( hp <= 0 ) hp = 1;	//HP消費最低は1
			}
		}
		else {
			// Outside battle, the percentage comes from chr_para_get mode 8, which is halved when
			// the character's 0x2000 state bit is set.
			hp = hp * chr_para_get( app, app.shop_item_list[ idx ], 8 ) / 100 ;
		}

		return(hp);
	}

//-----------------------------------------------------------------
// 残り時間
	void time_draw( GameLib app, int x, int y, int mode, int hour, int minute, int second ) {
		// Draws hours:minutes:seconds right-aligned so that the seconds end at x, with fields 42
		// pixels apart and pattern 106 as the separator. An hour of -1 draws placeholder pattern
		// 108 in every field: three cells for hours and two each for minutes and seconds, 14
		// pixels apart. In that case the minute and second arguments are ignored.
		__setColor(app, 0xffffff );

		if( hour == -1 ) {
			for( int i = 0 ; i < 3 ; i++ ) {
				draw_ptn( app, 108, x - 84 - i * 14, y ) ;
			}
		}
		else {
			draw_kazu( app, (int)hour, 1, x - 84, y ) ;
		}

		draw_ptn( app, 106, x - 70 + 2, y + 1 ) ;

		if( hour == -1 ) {
			for( int i = 0 ; i < 2 ; i++ ) {
				draw_ptn( app, 108, x - 42 - i * 14, y ) ;
			}
		}
		else {
			draw_kazu( app, (int)minute, 2, x - 42, y ) ;
		}

		draw_ptn( app, 106, x - 28+2, y+1 ) ;

		if( hour == -1 ) {
			for( int i = 0 ; i < 2 ; i++ ) {
				draw_ptn( app, 108, x - i * 14, y ) ;
			}
		}
		else {
			draw_kazu( app, (int)second, 2, x, y ) ;
		}
	}

	void mini_time_draw( GameLib app, int x, int y, int mode, int hour, int minute, int second )
	{
		// Same layout as time_draw, but it uses draw_kazu_img for the digits and raises the
		// separators one pixel instead of shifting them.
		__setColor(app, 0xffffff );

		if( hour == -1 ) {
			for( int i = 0 ; i < 3 ; i++ ) {
				draw_ptn( app, 108, x - 84 - i * 14, y ) ;
			}
		}
		else {
			draw_kazu_img( app, (int)hour, 1, x - 84, y, 0, 1 ) ;
		}
		draw_ptn( app, 106, x - 70, y - 1 ) ;

		if( hour == -1 ) {
			for( int i = 0 ; i < 2 ; i++ ) {
				draw_ptn( app, 108, x - 42 - i * 14, y ) ;
			}
		}
		else {
			draw_kazu_img( app, (int)minute, 2, x - 42, y, 0, 1 ) ;
		}

		draw_ptn( app, 106, x - 28, y - 1 ) ;

		if( hour == -1 ) {
			for( int i = 0 ; i < 2 ; i++ ) {
				draw_ptn( app, 108, x - i * 14, y ) ;
			}
		}
		else {
			draw_kazu_img( app, (int)second, 2, x, y, 0, 1 ) ;
		}
	}
	
	/// <summary>
	/// Draws one status line: KP, a label, gold, and the play time. KP is the first kakin_hensu
	/// value plus btl_shouhi_agp_num during battle.
	/// </summary>
	void time_gold_draw(GameLib app, int x, int y)
	{
		int hour, minute;
		int wk1 = 0 ;
		int wk2 = 0 ;
		
		// The font is switched to size 20, kind 1 and restored to 24, kind 0 at the end; callers
		// see the default font afterwards.
		setFont(0, 20);
		set_font_kind(1);
		
		//所持KP	
		if(!app.battle_flg){
			draw_kazu_img( app, sint_get( app, app.kakin_hensu, 0 ), 1, x + 332, y + 2, 0, 1 ) ;
		}else{
			draw_kazu_img( app, sint_get( app, app.kakin_hensu, 0 ) + app.btl_shouhi_agp_num, 1, x + 332, y + 2, 0, 1 ) ;
		}

		draw_ptn( app, 75, x + 346, y ) ;
		

		__setColor(app, 0xffffff);
		setShadowColor(app, 0);
		drawString_sub(app, "所持金", x, y-2, 8);

		//所持G
		draw_kazu_img( app, sint_get( app,app.scr_hensu, 308 ), 1, x + 146, y + 2, 0, 1 ) ;
		
		draw_ptn( app, 192, x + 158, y ) ;

		draw_ptn( app, 186, x + 498, y ) ;	//G ptn


		long time = now_get_game_time(app);

		// The game time is in milliseconds, e.g. 3,723,000 ms becomes 3723 s, which gives hour 1,
		// then remainder 123, which gives minute 2 and second 3. Hours are not wrapped at 24.
		time /= (long)1000 ;
		hour = (int)( time / ( long )3600 );
		time %= (long)3600 ;
		minute = (int)( time / ( long )60 ) ;
		time %= (long)60 ;

		int alp = 0 ;
		alp *= alp ;
		alp *= 4 ;
		if( alp > 200 ) { alp = 200 ;}

		mini_time_draw( app, x + 646, y+1, 0, hour, minute,(int)time ) ;
		
		setFont(0, 24);
		set_font_kind(0);
	}

//-----------------------------------------------------------------
// 装備アイテム情報チェック

	void ijyou_soubi_chk(GameLib app)
	{
		// For six slots, the weapon, armour and accessory ids must lie in [115,175), [175,245) and
		// [245,295). A negative id means an empty slot and is left alone.
		for( int i = 0 ; i < 6 ; i++ ) {
			//武器部が変わっていたら
			if( app.scr_hensu[ 514 + i ] >= 0 ) {
				// An out-of-range id is replaced by the value saved by chr_soubi_keep if that
				// value is in range, or by -1 otherwise. For example, a weapon slot holding 300
				// with a saved 120 is restored to 120.
				if( app.scr_hensu[ 514 + i ] < 115 || app.scr_hensu[ 514 + i ] >= 175 ) {
					if( app.keep_wep_tbl[ i ] < 115 || app.keep_wep_tbl[ i ] >= 175 ) {
						app.scr_hensu[ 514 + i ] = -1 ;
					}
					else {
						app.scr_hensu[ 514 + i ] =  app.keep_wep_tbl[ i ] ;
					}
				}
			}

			//防具部が変わっていたら
			if( app.scr_hensu[ 522 + i ] >= 0 ) {
				if( app.scr_hensu[ 522 + i ] < 175 || app.scr_hensu[ 522 + i ] >= 245 ) {
					if( app.keep_amr_tbl[ i ] < 175 || app.keep_amr_tbl[ i ] >= 245 ) {
						app.scr_hensu[ 522 + i ] = -1 ;
					}
					else {
						app.scr_hensu[ 522 + i ] =  app.keep_amr_tbl[ i ] ;
					}
				}
			}

			//アクセサリ部が変わっていたら
			if( app.scr_hensu[ 530 + i ] >= 0 ) {
				if( app.scr_hensu[ 530 + i ] < 245 || app.scr_hensu[ 530 + i ] >= 295 ) {
					if( app.keep_ace_tbl[ i ] < 245 || app.keep_ace_tbl[ i ] >= 295 ) {
						app.scr_hensu[ 530 + i ] = -1 ;
					}
					else {
						app.scr_hensu[ 530 + i ] =  app.keep_ace_tbl[ i ] ;
					}
				}
			}
		}
	}

	/// <summary>
	/// Snapshots the three equipment blocks; ijyou_soubi_chk can only restore what was saved here
	/// beforehand.
	/// </summary>
	void chr_soubi_keep(GameLib app)
	{
		
		for( int i = 0 ; i < 6 ; i++ ) {
			app.keep_wep_tbl[ i ] = app.scr_hensu[514 + i];
			app.keep_amr_tbl[ i ] = app.scr_hensu[522 + i];
			app.keep_ace_tbl[ i ] = app.scr_hensu[530 + i];
		}
	}

//-----------------------------------------------------------------
// パラメータ取得
	int chr_para_get( GameLib app, int chr, int mode ) 
	{
		// Reads a parameter from the character's 130-entry block at 4001 + chr*130; a mode not
		// handled below returns 0.
		int	param;
		int ofs = 4001 + chr * 130 ;

		param = 0;

		// Modes 6, 8 and KEY_DIR_SC_UP read paired entries through sint_get2, and mode 8 or
		// KEY_DIR_SC_UP sums three such pairs.
		if( mode == 6 ) {
			param = sint_get2( app, app.scr_hensu, ofs + 14, ofs + 15 ) ;
		}
		else if( mode == 8 || mode == KEY_DIR_SC_UP ) {
			param = sint_get2( app, app.scr_hensu, ofs + 16, ofs + 17 ) + sint_get2( app, app.scr_hensu, ofs + 52, ofs + 53 ) + sint_get2( app, app.scr_hensu, ofs + 59, ofs+60 ) ;

			// Bit 0x2000 of ofs+13 halves modes 8 and 9; KEY_DIR_SC_UP and KEY_DIR_SC_DN return
			// the same sums without halving.
			if( ( app.scr_hensu[ ofs+13 ] & 0x2000 ) != 0 && mode != KEY_DIR_SC_UP ) { param /= 2 ;}
		}
		else if( mode == 7 ) {
			param = app.scr_hensu[ ofs+18 ];
		}
		else if( mode == 9 || mode == KEY_DIR_SC_DN ) {
			param = app.scr_hensu[ ofs+19 ] + app.scr_hensu[ ofs+54 ] + app.scr_hensu[ ofs+61 ];
			if( ( app.scr_hensu[ ofs+13 ] & 0x2000 ) != 0 && mode != KEY_DIR_SC_DN ) {	param /= 2 ;}
		}
		else if( mode == 0 || mode == 2 || mode == 10 ) {
			// Modes 2 and 3 sum three stored entries, 0 and 1 add get_chr_equ_param, and 10 and 11
			// add that plus one more entry.
			param = app.scr_hensu[ ofs+48 ] + app.scr_hensu[ ofs+55] + app.scr_hensu[ ofs+62] ;

			if( mode == 0 || mode == 10 ) {
				param += get_chr_equ_param( app, chr, 0 ) ;
			}

			if( mode == 10 ) {
				param += app.scr_hensu[ofs+66];
			}
		}
		else if( mode == 1 || mode == 3 || mode == 11) {
			param = app.scr_hensu[ofs+49] + app.scr_hensu[ofs+56] + app.scr_hensu[ofs+63] ;

			if( mode == 1 || mode == 11 ) {
				param +=  get_chr_equ_param( app, chr, 1 ) ;
			}

			if( mode == 11 ) {
				param += app.scr_hensu[ofs+67] ;
			}
		}
		else if( mode == 4 ) {
			param = app.scr_hensu[ ofs+50] + app.scr_hensu[ ofs+57] + app.scr_hensu[ ofs+64 ] ;
		}
		else if( mode == 5 ) {
			param = app.scr_hensu[ ofs+51] + app.scr_hensu[ ofs+58] + app.scr_hensu[ ofs+65] ;
		}

		//上限値セット
		if( mode == 2 || mode == 3 || mode == 4 || mode == 5 ) {
			// Every mode except 6 and 7 is capped at 9999; the three branches apply the same cap.
			if( param > 9999 ) { param = 9999 ;}
		}
		else if( mode == 8 ) {
			if( param > 9999 ) { param = 9999 ;}
		}
		else {
			if( mode != 6 && mode != 7 && param > 9999 ) { param = 9999 ;}
		}

		return( param );
	}

//-----------------------------------------------------------------
// 状態異常アイコン表示
	int sys_stat_ico_draw( GameLib app, int x, int y, int stat ) {
		// Forwards to the sub-function with the fixed extra arguments 0 and 100.
		return( sys_stat_ico_draw_sub( app, x, y, stat, 0, 100 ) ) ;
	}

//-----------------------------------------------------------------
// 宝箱取得数記録（パーティ出現数による判断用)
	void map_item_max_add( GameLib app, int tbox_pla_no, int tbox_idx )
	{
		// map_item_max_keep_tbl holds four (place number, count) pairs. A chest counts toward the
		// first slot that is empty (place 0) or already holds its place. If all four hold other
		// places, nothing is recorded.
		for( int i = 0 ; i < 4 ; i++ ) {
			if( app.map_item_max_keep_tbl[ i ][ 0 ] == 0 || app.map_item_max_keep_tbl[ i ][ 0 ] == tbox_pla_no || tbox_pla_no == -1 ) {
				// A place number of -1 matches the first slot at once and is then replaced by
				// scr_hensu[260] before being stored.
				if( tbox_pla_no == -1 ){ tbox_pla_no = app.scr_hensu[ 260 ] ;}

				// Place numbers are stored as sbyte in both tables.
				app.tbox_map_idx_tbl[ tbox_idx ] = (sbyte)tbox_pla_no ;

				app.map_item_max_keep_tbl[ i ][ 0 ] =(sbyte) tbox_pla_no ;
				app.map_item_max_keep_tbl[ i ][ 1 ] ++ ;

				break ;
			}
		}
	}

	int map_item_max_get( GameLib app, int sav_pla_no ) {
		int cnt ;

		cnt = 0 ;
		// Returns the count of the first slot matching the place, or 0 if none does.
		for( int i = 0 ; i < 4 ; i++ ) {
			if( app.map_item_max_keep_tbl[ i ][ 0 ] == sav_pla_no ) {
				cnt = app.map_item_max_keep_tbl[ i ][ 1 ] ;
				break ;
			}
		}

		return( cnt );
	}
	
//	G増減関数
	void hen_gold_add(GameLib app, int gold)
	{
		// Gold is read from scr_hensu 308 with sint_get and capped at 99999999 after adding.
		int gld = sint_get( app, app.scr_hensu, 308 ) ;

		gld += gold ;
		if( gld >= 99999999 ){ gld = 99999999 ;}

		//減算時（通常齢は増加のみ）
		if( gold < 0 ) {
			// A loss larger than the gold held empties the purse and is reduced to what was there,
			// e.g. holding 500 with gold -800 gives 0 and a recorded spend of 500.
			if( gld <= 0 ) {
				gld = 0 ;
				gold = ( sint_get( app, app.scr_hensu, 308 ) ) * -1 ;
			}
			
			// Only losses add to the running total at 1005, which is capped and then passed to
			// trophy_data_chk.
			sint_add( app,app.scr_hensu, 1005, gold * -1 ) ;
			if( sint_get( app,app.scr_hensu, 1005 ) > 99999999){ sint_set( app,app.scr_hensu, 1005, 99999999 ) ;}
			trophy_data_chk(app,1005);
		}
		
		sint_set( app,app.scr_hensu, 308, gld ) ;
	}
	
//-----------------------------------------------------------------
// 図鑑登録
	void mon_zukan_set( GameLib app, int mon_num, int flg ) {
		// Each monster uses the bit at mon_num*2 of the flag region that starts at 1331.
		byte_bit_set( app, app.scr_flg, 1331, 100, mon_num * 2, 1 ) ;
	}

//-----------------------------------------------------------------
// 	テレポート位置保存
	void q_save( GameLib app, int x, int y, int muki )
	{
		// Copies the first 2000 flags and 8000 variables into the q snapshot, then overwrites
		// entries 294, 295 and 1110 of the copy with x, y and muki; the live arrays are not
		// changed.
		int	i ;

		for( i = 0 ; i < 2000 ; i++ ) {
			app.mem_flg_q[ i ] = app.scr_flg[ i ] ;
		}

		for( i = 0 ; i < 8000 ; i++ ) {
			app.mem_hensu_q[ i ] = app.scr_hensu[ i ] ;
		}

		app.mem_hensu_q[ 294 ] = (short)x ;
		app.mem_hensu_q[ 295 ] = (short)y ;

		app.mem_hensu_q[ 1110 ] = (short)muki ;
	}

//-----------------------------------------------------------------
// 妖精表示
	void fairy_ctrl(GameLib app)
	{
		int i, wk1, up, uv, uaa, uab, uac, uad, uae ;
		int cnt = 0 ;
		int muki = 0 ;

		// Nothing is done unless scr_flg[80] is set.
		if( app.scr_flg[80]!=0 ) {
			// While fairy_end_flg is 1 or 2, the next fairy step is planned only after all three
			// fairies have reached their targets.
			if( app.fairy_end_flg != 0 && app.fairy_end_flg != 3 ) {
				wk1 = 0 ;
				for( i = 0 ; i < 3 ; i++ ) {
					if( app.fairy_x[ i ] == app.fairy_obj_x[ i ] && app.fairy_y[i] == app.fairy_obj_y[ i ] ) {
						wk1 ++ ;
					}
				}

				if( wk1 >= 3 ) {
					// fairy_vec_log is shifted one place toward the end, dropping its last entry,
					// and -1 is put at the front before fairy_move_chk plans the next targets from
					// the player's speed.
					for( i = 2 ; i >= 0 ; i-- ) {
						app.fairy_vec_log[ i + 1 ] = app.fairy_vec_log[ i ] ;
					}	
					app.fairy_vec_log[ 0 ] = -1 ;

					fairy_move_chk( app, app.gchr_spd[app.plyIdx],ply_move_size);

					// At flag 2, if the new targets are already reached, the flag returns to 0,
					// which ends the catch-up.
					if( app.fairy_end_flg == 2 ) {
						wk1 = 0 ;
						for( i = 0 ; i < 3 ; i++ ) {
							if( app.fairy_x[ i ] == app.fairy_obj_x[ i ] && app.fairy_y[i] == app.fairy_obj_y[ i ] ) {
								wk1 ++ ;
							}
						}

						if( wk1 >= 3 ) {
							app.fairy_end_flg = 0 ;
						}
					}
				}
			}
	
			// Fairies move only in fairy_stat 4.
			for( i = 0 ; i < 3 ; i++ ) {
				if( app.fairy_stat == 4 ) {
					fairy_move( app, i )  ;

					// While the player has bit 1024 set or catch-up is ending, each fairy turns
					// one step (mod 4 via &3) every third frame: rot_cnt counts 0, 1, 2 and then
					// resets. Negative starting counts add a delay.
					if( ( app.gchr_flg[ app.plyIdx ] & 1024 ) != 0 || app.fairy_end_flg == 2 ) {
						wk1 = 1 ;
						if( app.fairy_rot_cnt[ i ] >= 2 ) {
							app.fairy_disp_muki[ i ] += (sbyte)wk1 ;
							app.fairy_disp_muki[ i ] &= 3 ;
							app.fairy_rot_cnt[ i ] = 0 ;
						}
						else {
							app.fairy_rot_cnt[ i ] ++ ;
						}
					}
				}
			}
	
			// fairy_cnt runs from 0 to 23, and fairy_cnt/2/3 picks animation column 0 to 3 within
			// the four entries for fairy_muki[0]. A -1 entry in chr_ptn_tbl restarts the cycle
			// early.
			app.fairy_cnt = (sbyte)(( app.fairy_cnt + 1 ) % 24) ;
			//アニメTBLが終わっていたらリセット
			if( chr_ptn_tbl[ app.image_ptn[ 2 ] ][ app.fairy_muki[ 0 ] * 4 + app.fairy_cnt / 2 / 3 ] == -1 ) { 	app.fairy_cnt = 0 ; } 
		
		}
	}

	void fairy_move(GameLib app, int num)
	{
		// Each axis closes on its target by at most fairy_move_spd while keeping its sign, e.g. dx
		// -10 with speed 4 moves -4. Axes are limited separately, so a diagonal step can be longer
		// than the speed.
		if( app.fairy_obj_x[ num ] != app.fairy_x[ num ] || app.fairy_obj_y[ num ] != app.fairy_y[ num ] ) {
			short XDis = (short)(app.fairy_obj_x[ num ] - app.fairy_x[ num ]) ;
			int wx ;
			int  kx = XDis ;

			wx = XDis ;

			short YDis = (short)( app.fairy_obj_y[ num ] - app.fairy_y[ num ] ) ;
			
			int wy ;
			int ky = YDis ;

			wy = YDis ;			

			if( wx < 0 ) { wx *= -1 ;}
			if( wy < 0 ) { wy *= -1 ;}

			if( wx > app.fairy_move_spd ) { wx = app.fairy_move_spd ;}
			if( wy > app.fairy_move_spd ) { wy = app.fairy_move_spd ;}

			if( kx < 0 )   { wx *= -1; }
			if( ky < 0 )   { wy *= -1;}

			app.fairy_x[ num ] += (short)wx ;
			app.fairy_y[ num ] += (short)wy ;
		}
	}

	int chk_ply_move_dir(GameLib app)
	{
		// Returns the stored movement direction for the current player index.
		return app.ply_fmov_muki[app.plyIdx];
	}

}
