/******************************************************
 * 	ゲーム用システムライブラリ
 *******************************************************/

using UnityEngine;

public partial class gameSystem
{
	#region 移動チェックルーチン

/// <summary>
/// L_hit_chk.
/// </summary>
/// <returns>The hit_chk.</returns>
/// <param name="app">app.</param>
/// <param name="toti">toti.</param>
/// <param name="point">point.</param>
/// <param name="souX">sou x座標.</param>
/// <param name="souY">sou y座標.</param>
/// <param name="disX">dis x座標.</param>
/// <param name="disY">dis y座標.</param>
/// <param name="mapX">map x座標.</param>
/// <param name="mapY">map y座標.</param>
int L_hit_chk( GameLib app ,int toti, int point, int souX, int souY, int disX, int disY, int mapX, int mapY )
{
	// Sorts each axis so souX/souY hold the smaller end and disX/disY the larger; the caller
	// passes the snapped start corner as sou and the probed corner as dis, so the pair spans the
	// swept path.
	if( souX > disX ){
		int ch = souX;
		souX = disX;
		disX = ch;
	}
	if( souY > disY ){
		int ch = souY;
		souY = disY;
		disY = ch;
	}
	// Tiles are 64 pixels square, so the cell indices become the pixel position of the tile's
	// top-left corner.
	mapX *= 64;
	mapY *= 64;
	// toti is the tile attribute. Each branch applies only while its atrWlk threshold is not
	// exceeded and its atrWlkCnt entry is positive; otherwise toti comes back unchanged.
	if( toti <= app.atrWlk[KEY_DIR_SC_DN] && app.atrWlkCnt[KEY_DIR_SC_DN] > 0 ){					//たから
		// Tests whether the swept span misses the tile's top strip, which is 64 / cel_move_cnt
		// pixels tall; with cel_move_cnt 4 that is mapY to mapY + 16.
		if( souY > mapY + 64 / cel_move_cnt || disY < mapY ){
			// point is the corner code from move_point_tbl, where bit 1 means the right edge
			// offset was added and bit 2 means the bottom edge offset was added. A miss only
			// counts for a top-edge corner, or when the start lies more than a tile below the
			// strip.
			if( (point & 2) == 0 ||
				souY - (mapY + 64 / cel_move_cnt) > 64){
				if( toti <= app.atrWlk[KEY_DIR_SC_UP] ){											//地形
					if( souX > mapX + 64 / cel_move_cnt || disX < mapX ){
						if( (point & 1) == 0 ||
							souX - (mapX + 64 / cel_move_cnt) >  64){
							// A negative result makes chr_throw_chk_sub clear its blocked flag for
							// this corner, so the tile lets the move through.
							return -1;
						}
					}
				}else{
					// This strip is the right-hand band two steps wide: with cel_move_cnt 4 it
					// runs from mapX + 32 to mapX + 64.
					if((souX > mapX + 64) || 
						(disX < mapX + (64 - 64 / cel_move_cnt * 2))){
						if( (point & 1) == 1 ||
							(mapX + (64 - 64 / cel_move_cnt * 2)) - souX > 64){
							return -1;
						}
					}
				}
			}
		}
	}else if( toti <= app.atrWlk[KEY_DIR_1] && app.atrWlkCnt[KEY_DIR_1] > 0 )	{					//穴落とし
		// The bottom band, two steps tall, is tested with the same arithmetic as the right band
		// above.
		if(souY > mapY + 64 ||
			disY < mapY + (64 - 64 / cel_move_cnt * 2)){
			if( (point & 2) == 2 ||
				mapY + (64 - 64 / cel_move_cnt * 2) - souY > 64){
				if( toti <= app.atrWlk[14] ){											//地形
					if( souX > mapX + 64 / cel_move_cnt || disX < mapX ){
						if( (point & 1) == 0 || souX - (mapX + 64 / cel_move_cnt) > 64){
							return -1;
						}
					}
				}else{
					if(souX > mapX + 64 ||
						disX < mapX + (64 - 64 / cel_move_cnt * 2)){
						if( (point & 1) == 1 || mapX + (64 - 64 / cel_move_cnt * 2) - souX > 64){
							return -1;
						}
					}
				}
			}
		}
	}
	return toti;
}



/// <summary>
/// ブロックチェック.
/// </summary>
/// <returns>The hit_chk.</returns>
/// <param name="app">app.</param>
/// <param name="toti">toti.</param>
/// <param name="point">point.</param>
/// <param name="x">x座標.</param>
/// <param name="y">y座標.</param>
/// <param name="sizX">サイズx.</param>
/// <param name="sizY">サイズy.</param>
/// <param name="mapX">map x座標.</param>
/// <param name="mapY">map y座標.</param>
int blk_hit_chk( GameLib app ,int toti, int point, int x, int y, int sizX, int sizY, int mapX, int mapY )
{
	// Each branch below marks one step-sized zone of the tile as solid and returns -1 when the box
	// x..x+sizX, y..y+sizY does not overlap it. The first atrWlk threshold that toti does not
	// exceed picks the zone.
	mapX *= 64;
	mapY *= 64;
	if( toti <= app.atrWlk[KEY_DIR_2] && app.atrWlkCnt[KEY_DIR_2] > 0 ){						//ブロック中央に移動禁止
		// The zone spans mapX to mapX + 64 / cel_move_cnt and mapY to mapY + 64 / cel_move_cnt,
		// the tile's top-left step.
		if( x > mapX + 64 / cel_move_cnt || x + sizX < mapX ||
			y > mapY + 64 / cel_move_cnt || y + sizY < mapY ){
			return -1;
		}
	}else if( toti <= app.atrWlk[KEY_DIR_3] && app.atrWlkCnt[KEY_DIR_3] > 0 ){					//ブロック中央右に移動禁止
		// Same test, but x is checked against the right band, two steps wide, as in L_hit_chk.
		if( x > mapX + 64 || 
			x + sizX < mapX + (64 - 64 / cel_move_cnt * 2) ||
			y > mapY + 64 / cel_move_cnt || y + sizY < mapY ){
			return -1;
		}
	}else if( toti <= app.atrWlk[KEY_DIR_4] && app.atrWlkCnt[KEY_DIR_4] > 0 ){					//ブロック中央上に移動禁止
		// Left step on x, bottom two-step band on y.
		if( x > mapX + 64 / cel_move_cnt || x + sizX < mapX ||
			y > mapY + 64 ||
			y + sizY < mapY + (64 - 64 / cel_move_cnt * 2)){
			return -1;
		}
	}else if( toti <= app.atrWlk[KEY_DIR_5] && app.atrWlkCnt[KEY_DIR_5] > 0 ){					//ブロック中央右下に移動禁止
		// Right band on x and bottom band on y.
		if( x > mapX + 64 ||
			x + sizX < mapX + (64 - 64 / cel_move_cnt * 2) ||
			y > mapY + 64 ||
			y + sizY < mapY + (64 - 64 / cel_move_cnt * 2)){
			return -1;
		}
	}

	return toti;
}


/// <summary>
/// ジャンプチェック.
/// </summary>
/// <returns>The jump_chk.</returns>
/// <param name="app">app.</param>
/// <param name="x">x座標.</param>
/// <param name="y">y座標.</param>
/// <param name="vec">ベクトル.</param>
int ply_jump_chk( GameLib app, int x, int y, sbyte vec )
{
	
	// Mode 0 lets a successful check also write the landing position into ply_act_mov_pos.
	return
		ply_jump_chk_sub
		(
			app,
			x,
			y,
			vec,
			0
		);
}


public int ply_jump_chk_sub( GameLib app, int x, int y, sbyte vec, int mode )
{
	int i;
	int b;
	int c;
	int d;
	int ex;
	int ey;
	int cx;
	int cy;
	int hc;
	int chk_mg;
	int ply_height;
	int map_height;
	int hosei;
	int[] dan = new int[2];
	int ret = -1;
	
	// While ply_efe_num is 0 or more, the character at index 0 cannot jump.
	if(app.plyIdx == 0 && app.ply_efe_num >= 0){
		return -1;
	}
	
	// Extents are size minus one, so adding them to a position lands on the last pixel inside the
	// character rather than on the next tile.
	cx = app.gchr_atr_size_x[app.plyIdx] - 1;
	cy = app.gchr_atr_size_y[app.plyIdx] - 1;
	
	chk_mg = 0;
	hc = 0;
	// Tests the two leading corners that move_point_tbl[vec] gives for the direction.
	for( i=0; i<2; i++ ){
		b = x;
		c = y;
		// d counts how many tiles ahead the probe has gone, and chk_mg is the jump length in
		// tiles; both restart at one for each corner.
		d = chk_mg = 1;
		switch( move_point_tbl[vec][i] ){
			case -1:
				break;
			case 0:
				break;
			case 1:
				b += cx;
				break;
			case 2:
				c += cy;
				break;
			case 3:
				b += cx;
				c += cy;
				break;
		}
		//ジャンプ先のマスの情報
		int jxMsx = b / 64;
		int jyMsx = c / 64;
		ex = b;
		ey = c; 
		// An off-map corner ends the scan and keeps ret as it is: -1 on the first corner, or
		// whatever the earlier corner left.
		if( b<0 || c<0 || map_over_chk( app, app.plyIdx, jxMsx, jyMsx ) ){
			break;
		}
		
		// The low 12 bits of map_data hold the tile attribute.
		int map_data = app.map_data[jxMsx][jyMsx] & 4095;   // ブロック
		// An atrWlk[KEY_DIR_6] of 599, a tile above it, or an even vec onto a tile at or above
		// atrWlk[1] all give -2.
		if( app.atrWlk[KEY_DIR_6] == 599 || map_data > app.atrWlk[KEY_DIR_6] || ((vec & 1)==0 && map_data>=app.atrWlk[1])){
			ret = -2;
			break;
		}
		
		// The low 4 bits hold the tile height, compared with the character's stored height at the
		// same corner.
		map_height = app.map_dat_height[jxMsx][jyMsx] & 15;
		dan[i] = app.gchr_height[app.plyIdx][move_point_tbl[vec][i]];
		
		if( dan[i] != map_height ){
			map_height = dan[i] - map_height;
			if( map_height < 0 ){
				// A higher tile is only jumpable for an odd vec when its attribute lies between
				// atrWlk[1] and atrWlk[KEY_DIR_6]; any other higher tile gives -1.
				if( (vec & 1)==1 && map_data>=app.atrWlk[1] && map_data <= app.atrWlk[KEY_DIR_6] ){
					// Probes 64 * d pixels ahead of the character origin. For the second corner
					// the origin is shifted by jmp_chk_hosei_tbl[vec], and the variables
					// ply_height and hosei carry those x and y values.
					while(true){
						ret = 0;
						ply_height = app.gchr_object_x[app.plyIdx];
						hosei = app.gchr_object_y[app.plyIdx];
						if( i > 0 ){
							ply_height += jmp_chk_hosei_tbl[vec][0];
							hosei += jmp_chk_hosei_tbl[vec][1];
						}
						ex = muki_pos_get( app, 0, (short)ply_height, vec, 64 * d );
						ey = muki_pos_get( app, 1, (short)hosei, vec, 64 * d );
						
						jxMsx = ex / 64;
						jyMsx = ey / 64;
						if( ex<0 || ey<0 || map_over_chk( app, app.plyIdx, jxMsx, jyMsx ) ){
							ret = -2;
							break;
						}
						map_data = app.map_data[jxMsx][jyMsx] & 4095;
						// Another tile in the jumpable range pushes the probe one tile further; d
						// may reach 2 at most, so a third such tile gives -2.
						if( map_data>=app.atrWlk[1] ){
							if( map_data<=app.atrWlk[KEY_DIR_6] ){
								d++;
								if( d<=2 ){
									continue;
								}
							}
							ret = -2;
							break;
						}
						// A landing tile lower than the character adds one to hc. An equal or
						// higher one gives -1.
						if( dan[i]-(app.map_dat_height[jxMsx][jyMsx]&15) > 0 ){
							hc++;
							break;
						}else{
							ret = -1;
							break;
						}
					}
					
					if( ret < 0 ){
						break;
					}
					
					// ex/ey move to the last obstacle tile, so the character scan below starts
					// there.
					ex = muki_pos_get( app, 0, (short)b, vec, 64 * (d-1) );
					ey = muki_pos_get( app, 1, (short)c, vec, 64 * (d-1) );
					// hc's ones digit counts corners that found a lower landing; when it reaches 2
					// on the second corner, both corners agree, and the jump becomes d tiles long
					// with ret 1.
					if( hc%10==2 ){
						chk_mg = d;
						ret = 1;
					}
				}else{
					ret = -1;
					break;
				}
			}else{
				// The tens digit counts corners where the tile is lower than the character. A
				// second such corner (hc 10 before this step) yields ret 2.
				if( hc/10 == 1){
					ret = 2; 
				}
				hc += 10;
			}
		}
		d = 0;
		// Walks cel_move_cnt steps of 64 / cel_move_cnt pixels, one tile in all, from ex/ey. Any
		// character there gives -3 and ends the corner loop.
		for( ; d<64/(64/cel_move_cnt); d++ ){
			b = muki_pos_get( app, 0, (short)ex, vec, 64 / cel_move_cnt*d );
			c = muki_pos_get( app, 1, (short)ey, vec, 64 / cel_move_cnt*d );
			if( chr_hit_chk( app, app.plyIdx,(short)b,(short)c,0 ) >= 0 ){
				ret = -3;
				break;
			}
		}
		if( ret==-3 ){
			break;
		}
	}
	// A step down with ret 2 needs both corners at the same character height.
	if( ret == 2 && dan[0] != dan[1]){
		ret = -1;
	}
	if( ret>0 && mode == 0 ){
		// The landing slot is (plyIdx + 1) * 2 and the next index, so plyIdx 0 writes slots 2 and
		// 3. The position is moved 64 * chk_mg pixels along vec.
		app.ply_act_mov_pos[(app.plyIdx+1)*2] = muki_pos_get( app, 0, app.gchr_object_x[app.plyIdx], vec, 64*chk_mg );
		app.ply_act_mov_pos[(app.plyIdx+1)*2+1] = muki_pos_get( app, 1, app.gchr_object_y[app.plyIdx], vec, 64*chk_mg );
	}
	return ret;
}

/// <summary>
/// 投げモードチェック.
/// </summary>
/// <returns>The throw_chk.</returns>
/// <param name="app">app.</param>
/// <param name="num">キャラクター番号.</param>
/// <param name="masu">ブロック数.</param>
/// <param name="ofsy">オフセットy.</param>
int chr_throw_chk(GameLib app, int num, int masu, int ofsy)
{
	// The throw is always aimed along the current player's facing.
	int wk = chr_throw_chk_sub(app, num, masu, ofsy, app.plyIdx);
	if(wk == 1){
		// Characters 0 and 1 fill their own slot pair, (num + 1) * 2; num 1 writes slots 4 and 5.
		// Any other num writes slots 0 and 1.
		if(num < 2){
			app.ply_act_mov_pos[(num+1)*2] = app.throw_chk_pos[0];
			app.ply_act_mov_pos[(num+1)*2+1] = app.throw_chk_pos[1];
		}else{
			app.ply_act_mov_pos[0] = app.throw_chk_pos[0];
			app.ply_act_mov_pos[1] = app.throw_chk_pos[1];
		}
	}
	return wk;
}


int chr_throw_chk_sub(GameLib app, int num, int masu, int ofsy, int oya)
{
	int a,b,c,d,e,h,i;
	int x, y, z;
	int r, v;
	int w;
	int count;
	int ht;
	int hc;
	int gravity_mod;
	int err_mode;
	bool dan_chk;
	
	int hPs;
	int[] map_height = new int[]{0, 0};
	int[] map_height2 = new int[]{0, 0};
	int[] map_atr = new int[]{0, 0};
	int[] chk_ret = new int[]{0, 0};
	
	x = y = 0;
	z = r = hc = 0;
	hPs = w = count = gravity_mod = err_mode = v = 0;
	
	// a is the thrower's direction, used both for stepping and for choosing corners from
	// move_point_tbl.
	a = app.gchr_muki[oya];
	int cx = app.gchr_atr_size_x[num] - 1;
	int cy = app.gchr_atr_size_y[num] - 1;

	int ex = app.gchr_object_x[oya];
	int ey = app.gchr_object_y[oya];

// ブロックの位置をブロックリセット
	int hp = 32;
	if( num == (int)app.ply_sub_num ){
		hp = 32;
	}
	// Snaps the thrower's x to the nearer multiple of 32, with ties going up: 70 becomes 64 and 80
	// becomes 96. h then holds the last accepted x, starting from this value.
	int dx = ex - ex / hp * hp;
	if( dx < 0 ){
		dx *= -1;
	}
	int ed = (ex / hp + 1) * hp - ex;
	if( ed < 0 ){
		ed *= -1;
	}
	if( dx < ed ){
		if( dx < hp ){
			ex = ex / hp * hp;
		}
	}else{
		if( ed < hp ){
			ex = (ex+hp-1) / hp * hp;
		}		
	}
	h = ex;
// ブロックの位置をブロックリセット
	ey += ofsy;
	int dy = ey - ey / hp * hp;
	if( dy < 0 ){
		dy *= -1;
	}
	int ev = (ey / hp + 1) * hp - ey;
	if( ev < 0 ){
		ev *= -1;
	}
	if( dy < ev ){
		if( dy < hp ){
			ey = ey / hp * hp;
		}
	}else{
		if( ev < hp ){
			ey = ( ey+hp-1 ) / hp * hp;
		}		
	}
	i = ey;


	// A zero-tile throw of character 0 or 1, or of the active bomb, lands on the thrower's own
	// gchr position at once.
	if( masu == 0 ){
		if( num < 2 || (app.bomb_chr_idx != -1 && num == app.bomb_chr_idx) ){									//キャラ・爆弾
			app.throw_chk_pos[0] = app.gchr_x[oya];
			app.throw_chk_pos[1] = app.gchr_y[oya];
			return 1;
		}
	}
	
	// Each iteration advances z by one step, capped at masu tiles. With masu 1 and cel_move_cnt 4,
	// count is 8 and z runs 0, 16, 32, 48 and then stays at 64. Setting count to v stops the loop
	// after the current iteration, and err_mode records why.
	count = masu * 6 + 2;
	for( v=0; v<count; v++ ){
		z = 64 / cel_move_cnt * (v+w);
		if( z >= masu * 64 ){
			z = masu * 64;
		}
		x = muki_pos_get( app, 0, (short)ex, (sbyte)a, z );
		y = muki_pos_get( app, 1, (short)ey, (sbyte)a, z );
		err_mode = 0;
		chk_ret[0] = chk_ret[1] = 0;
		for( r=0; r<2; r++ ){
			b = x;
			c = y;
			d = h;
			e = i;
			// b/c is the probed corner, and d/e is the same corner at the snapped start; the
			// partial-tile helpers need both to know the swept span.
			switch( move_point_tbl[a][r] ){
				case 1:
					b += cx;
					d += cx;
					break;
				case 2:
					c += cy;
					e += cy;
					break;
				case 3:
					b += cx;
					c += cy;
					d += cx;
					e += cy;
					break;
			}
			
			int jxMsx = b / 64;
			int jyMsx = c / 64;
			// Off-map on the very first step sets hc to -1 and breaks the corner loop, which makes
			// the function return at once. Later, it only ends the walk.
			if( b<0 || c<0 || map_over_chk( app, num, jxMsx, jyMsx ) ){			//マップオーバー
				if( v == 0 ){
					chk_ret[r] = hc = -1;
					break;
				}else{
					count = v;
					err_mode = -1;
				}
			}else{
				map_atr[r] = app.map_data[jxMsx][jyMsx] & 4095;								//地形
				// Tiles above atrWlk[KEY_DIR_6] block, except that those above atrWlk[KEY_DIR_8]
				// are partial tiles. hedge_hit_chk, L_hit_chk or blk_hit_chk handles them by
				// attribute range and can clear the block.
				if( map_atr[r] > app.atrWlk[KEY_DIR_6] ){
					chk_ret[r] = -2;
					if( map_atr[r] > app.atrWlk[KEY_DIR_8] ){
						if( map_atr[r] <= app.atrWlk[11] ){
							if( hedge_hit_chk( app, map_atr[r], move_point_tbl[a][r], d, e, b, c, jxMsx, jyMsx ) < 0 ){
								chk_ret[r] = 0;
							}
						}else{
							if( map_atr[r] <= app.atrWlk[KEY_DIR_1] ){
								if( L_hit_chk( app, map_atr[r], move_point_tbl[a][r], d, e, b, c, jxMsx, jyMsx ) < 0 ){
									chk_ret[r] = 0;
								}
							}else{
								if( map_atr[r] <= app.atrWlk[KEY_DIR_5] ){
									if( blk_hit_chk( app, map_atr[r], move_point_tbl[a][r], x, y, cx, cy, jxMsx, jyMsx ) < 0 ){
										chk_ret[r] = 0;
									}
								}
							}
						}
					}
					if( chk_ret[r] < 0 ){
						count = v;
						err_mode = -1;
					}
				}
				// Characters from index 2 up ignore hits on the thrower, the sub character and
				// char_type 1. Step 0 is skipped so the start position never collides.
				if( num >= 2 ){
					if( v > 0 ){
						ht = chr_hit_chk_throw( app, num, (short)b, (short)c, 1 );
						if( ht >= 0 ){
							if( ht != oya && ht != (int)app.ply_sub_num && app.gchr_char_type[ht] != 1 ){
								count = v;
								err_mode = -2;
							}
						}
					}
				}else{
					if( v > 0 ){
						if( chr_hit_chk_throw( app, num, (short)b, (short)c, 1 ) >= 0 ){
							count = v;
							err_mode = -2;
						}
					}
				}
				
				map_height[r] = app.map_dat_height[jxMsx][jyMsx] & 15;
				// Height changes are judged against the thrower's corner height. They are ignored
				// once gravity_mod has latched at 888 or this step already failed.
				if( map_height[r] != app.gchr_height[oya][move_point_tbl[a][r]] && gravity_mod != 888 && chk_ret[r] >= 0 && err_mode >= 0 ){
					gravity_mod = map_height[r] - app.gchr_height[oya][move_point_tbl[a][r]];
					if( gravity_mod > 0 ){
						// A higher tile in the jumpable range becomes a pass-over (99) only for an
						// odd direction with at least six steps left; otherwise the walk stops
						// with -3.
						if( map_atr[r] >= app.atrWlk[1] && map_atr[r] <= app.atrWlk[KEY_DIR_6] ){
							if( count-v>=6 && (a&1)==1 ){
								chk_ret[r] = 99;
							}else{
								count = v;
								err_mode = -3;
							}
						}else{
							// Any other higher tile stops the walk with -4, unless it is one level
							// up and reached within the first two steps. A one-level rise then
							// marks 888.
							if( v>1 || gravity_mod != 1 ){
								count = v;
								err_mode = -4;
							}
						}
						if( gravity_mod==1 ){
							chk_ret[r] = 888;
						}
					}else{
						// oldMapX/oldMapY remember the last tile seen per corner across calls;
						// ply_status_init zeroes them. Entering a new tile at another height with
						// fewer than six steps left stops the walk with -5, and hPs restarts.
						if( app.oldMapX[r] != jxMsx || app.oldMapY[r] != jyMsx ){
							if( map_height2[r] != map_height[r] ){
								if( count-v<6 ){
									count = v;
									err_mode = -5;
								}
							}
							app.oldMapX[r] = jxMsx;
							app.oldMapY[r] = jyMsx;
							map_height2[r] = map_height[r];
							hPs = 0;
						}
						chk_ret[r] = 999;
					}
				}
			}
		}
		if( r < 2 ){
			x = h;
			y = i;
			return chk_ret[r];
		}
		// c now holds the atrWlk[KEY_DIR_9] threshold. It keeps that exact value only when no tile
		// is below it or the step failed.
		c = app.atrWlk[KEY_DIR_9];
		if(err_mode>=0){
			if( map_atr[0] < app.atrWlk[KEY_DIR_9] || map_atr[1] < app.atrWlk[KEY_DIR_9] ){
				c = app.atrWlk[KEY_DIR_9] - 1;
			}
		}
		// Once either corner reports 888, the walk is latched as falling.
		if( err_mode >= 0 ){
			if( chk_ret[0] == 888 || chk_ret[1] == 888 ){
				gravity_mod = 888;
			}
		}
		if( chk_ret[0] == 999 || chk_ret[1] == 999 ){
			hPs++;
		}
		dan_chk = false;
		// Corners at different heights end the walk at the last accepted point when the threshold
		// test or the 888 latch holds, with -4 in the latched case. Otherwise dan_chk stops the
		// point from being accepted.
		if( map_height[0] != map_height[1] ){
			if( count-v < 6 || map_atr[0] < app.atrWlk[KEY_DIR_9] && map_atr[1] < app.atrWlk[KEY_DIR_9] ){
				if( c == app.atrWlk[KEY_DIR_9] || gravity_mod == 888 ){
					x = h;
					y = i;
					if( gravity_mod == 888 ){
						hc = -4;
					}
					break;
				}
				dan_chk = true;
			}
		}
		if( !dan_chk ){
			// On an error the result reverts to h/i; a latched fall aborts with -4.
			if( err_mode < 0 ){
				x = h;
				y = i;
				if(gravity_mod == 888){
					gravity_mod = 0;
					hc = -4;
					break;
				}
			}else{
				if(map_height[0] == map_height[1]){
					if(chk_ret[0] != 99 && chk_ret[1] != 99){
					    // A point is accepted only when both corners are level and not passing
					    // over. hPs must also be 0, or at least 6 steps past a lower tile.
					    if( hPs==0 || hPs>=6 ){
					        h = x;
					        i = y;
					    }
					}
				}
			}
		}
		if( chk_ret[0] == 99 || chk_ret[1] == 99 ){
			// For directions 1 and 3, w grows while v and count both drop by one. z still moves a
			// step, but count - v and the remaining budget stay the same.
			if( a==1 || a==3 ){
				w++;
				count--;
				v--;
			}
		}else{
			if( gravity_mod == 888 ){
				// A latched fall caps the walk at seven iterations.
				count = 7;
			}
		}
	}
	if(hc < 0){
		return hc;
	}
	// Fewer steps than one tile's worth return -5; with a step of 16, count must be at least 4.
	if( count * (64 / cel_move_cnt) < 64 ){
		return -5;
	}

	// Landing back on the thrower's own position also counts as failure.
	if( x == app.gchr_object_x[oya] && y == app.gchr_object_y[oya] ){
		return -5;
	}
	app.throw_chk_pos[0] = (short)x;
	app.throw_chk_pos[1] = (short)y;
	return 1;
}





/// <summary>
/// プレイヤー状態初期化.
/// </summary>
/// <param name="app">app.</param>
void ply_status_init( GameLib app )
{
	// Clears the per-corner tile memory read by chr_throw_chk_sub, plus six ply_act_mov_sub
	// entries.
	int i = 0;
	for( ; i < 2; i++ ){
		app.oldMapX[i]=app.oldMapY[i]=0;
	}
	i = 0;
	for( ; i < 6; i++ ){
		app.ply_act_mov_sub[i]=0;
	}
}

/// <summary>
/// プッシュチェック.
/// </summary>
/// <returns><c>true</c>, if chk was pshed, <c>false</c> otherwise.</returns>
/// <param name="app">app.</param>
/// <param name="num">キャラクター番号.</param>
bool  psh_chk( GameLib app, int num )
{
    // Always reports true; neither parameter is read.
    return true;
}

public int chr_hit_chk( GameLib app, int num, short x, short y, int mod)
{
	// Mode 0 scans characters in ascending index order and excludes none.
	return chr_hit_chk_sub(app, num, x, y, mod, 0, -1);
}

int chr_hit_chk_throw( GameLib app, int num, short x, short y, int mod)
{
	// Mode 1 scans from the top index down and skips move_type 9 characters.
	return chr_hit_chk_sub(app, num, x, y, mod, 1, -1);
}



/// <summary>
/// Chrs the hit_chk.
/// </summary>
/// <returns>The hit_chk.</returns>
/// <param name="app">app.</param>
/// <param name="num">キャラクター番号.</param>
/// <param name="x">x座標.</param>
/// <param name="y">y座標.</param>
/// <param name="mod">モード.</param>
/// <param name="chk_mode">チェックモード.</param>
/// <param name="not_chk">not_chk.</param>
int chr_hit_chk_sub( GameLib app, int num, short x, short y, int mod, int chk_mode, int not_chk)
{
	int ct;
	int gx;
	int gy;
	int ss=0;
	int mg=0;
	
	// gx/gy are the start and end indices and mg is the step. ss records the start index, and the
	// area and life checks below are skipped whenever it is 1.
	if( chk_mode == 1 ){
		gx = app.eveChrCnt - 1;
		gy = 0;
		mg = -1;
		ss = gx;
	}else{
		gx = 0;
		gy = app.eveChrCnt - 1;
		mg = 1;
		ss = gy;
	}
	// For move_type 11 only indices 1 and 0 are scanned, and since ss becomes 1 the area and life
	// checks are skipped.
	if( app.gchr_move_type[num]==11 ){					//アヤメならば床チェックはしない
		gx = 1;
		gy = 0;
		mg = -1;
		ss = gx;
	}
	for( ct=gx; ( mg>0 && !(ct>gy) ) || ( mg<0 && !(ct<gy) ); ct+=mg ){
		
		if( ct == not_chk ){
			continue;
		}
		if( app.gchr_move_type[ct] == 9 && chk_mode != 0 ){				//パーツはチェック外
			continue;
		}
		if( ct == num ||								//あたり判定先が、自分
			ct == app.ply_act_num ||					//または、入れ替わったメインキャラクター
			(num == app.ply_sub_num && ct == app.plyIdx) ||			//自分がサブキャラクターで、あたり判定先がメインキャラクター
			(ply_npc_chk( app ) != 0 && ply_npc_get( app ) == ct && num == app.plyIdx)
		){
			continue;
		}
		// The sub character is skipped unless num is move_type 5 or char_type 4, or mod is neither
		// 0 nor 2 and bit 2 of scr_hensu[3700] is set.
		if( ct == app.ply_sub_num && 					//サブキャラクター
			app.gchr_move_type[num] != 5 &&
			app.gchr_char_type[num] != 4 &&
			( mod==0 || mod==2 || ( app.scr_hensu[3700] & 2 ) == 0 )
		){
			continue;
		}

		
		if( (app.gchr_flg[num] & 0x00020000) != 0 && app.gchr_bur_chr[num] == ct ){		//対象キャラクターが吹き飛ばされている	
			continue;
		}
		if( (app.gchr_flg2[num] & 0x00000080) != 0){										//いない
			continue;
		}
		
		if( ss != 1 ){ 				// 広さチェック
		 if( !chk_scr_area( app, ct, app.gchr_x[ct], app.gchr_y[ct], 128, 0 ) ){
		  continue;
		 }
		 if( !gchr_chk_life( app, ct ) || (app.gchr_flg[ct] & 0x00000020) != 0 || (app.gchr_flg2[ct] & 0x00000080) != 0){
		  continue;
		 }
		}
		
		// For move_type 9 the point is first corrected by bos_correc_pos on one axis. A nonzero
		// corrected x is tested with the raw y, or else a nonzero corrected y with the raw x.
		if( app.gchr_move_type[num] == 9 ){
			int bx = bos_correc_pos( app, num, 0, x);
			int by = bos_correc_pos( app, num, 1, y);
			int cx = app.gchr_x[ct] + app.gchr_atr_size_x[ct];
			if( bx != 0 ){
				if( bx >= app.gchr_x[ct] && bx < cx && y >= app.gchr_y[ct] && y < (app.gchr_y[ct] + app.gchr_atr_size_y[ct]) ){
					break;
				}
			}else{
			    if (by != 0 && x >= app.gchr_x[ct] && x < cx && by >= app.gchr_y[ct] && by < (app.gchr_y[ct] + app.gchr_atr_size_y[ct])){
			    break;
			    }
			}
		}
		// Types 2, 9, 11, 12 and 15 are excluded from the plain point-in-box test, as is type 14
		// against a type 4 checker. Boxes are half-open, so x at gchr_x plus the width misses.
		if( app.gchr_char_type[ct] != 2 &&
			app.gchr_char_type[ct] != 9 &&
				app.gchr_char_type[ct] != 11 &&
					app.gchr_char_type[ct] != 12 &&
						app.gchr_char_type[ct] != 15){
			if( app.gchr_char_type[ct] != 14 ||
				app.gchr_char_type[num] != 4){
					if(x >= app.gchr_x[ct] && x < (app.gchr_x[ct] + app.gchr_atr_size_x[ct]) 
								&& y >= app.gchr_y[ct] && y < (app.gchr_y[ct] + app.gchr_atr_size_y[ct])){
						
						bool ret = false;
						// If either side has flag 0x200 set, a hit also needs one of num's four
						// corner heights to equal one of ct's.
						if( (app.gchr_flg2[num] & 0x00000200) != 0 || (app.gchr_flg2[ct] & 0x00000200) != 0 ){					//画面外判定
							for( int convert_hikitai_num = 0; convert_hikitai_num < 4; convert_hikitai_num++ ){
								for( int tai_num = 0; tai_num < 4; tai_num++ ){
									if( app.gchr_height[num][convert_hikitai_num] == app.gchr_height[ct][tai_num] ){
										ret = true;
									}
								}
							}
						}else{
							ret = true;
						}
						if( ret && ((app.gchr_image_num[ct] != 0) || app.gchr_char_type[ct]==3
						                                                || app.gchr_char_type[ct]==10 || nul_floor_chk(app, app.gchr_x[ct],app.gchr_y[ct])  == true)){
							break;
						}
					}
				}
		}
		// A char_type 1 checker in mod 2 also hits the types excluded above.
		if( app.gchr_char_type[num] == 1 && mod == 2 && (app.gchr_char_type[ct]==2 ||
				                                                                                 app.gchr_char_type[ct]==9 ||
				                                                                                 app.gchr_char_type[ct]==11 ||
				                                                                                 app.gchr_char_type[ct]==12 ||
				                                                                                 app.gchr_char_type[ct]==15) &&
				(x >= app.gchr_x[ct] && x < (app.gchr_x[ct] + app.gchr_atr_size_x[ct])
					                                    && y >= app.gchr_y[ct] && y < (app.gchr_y[ct] + app.gchr_atr_size_y[ct])) ){
			break;
		}
	}
	// The ascending loop ends at gy + 1 without a hit and is mapped to -1. The descending loop
	// already ends at -1.
	if( mg>0 && ct>gy ){
		ct = -1;
	}
	// While air_ship_ofy is positive and scr_flg[37] is 2, the player only collides with char_type
	// 10.
	if( app.air_ship_ofy>0 && num==app.plyIdx && app.scr_flg[37] == 2 ){
		if( ct>=0 && app.gchr_char_type[ct] == 10 ){
			return ct;
		}
		return -1;
	}
	return ct;
}










int chr_hit_chk2( GameLib app, int num, int x, int y)
{
    int gx;
	int ct;
	int sx;
	int sy;
	int ex;
	int ey;
	
	// Overlap is strict on both axes, so boxes that only touch edges do not count. Scanning runs
	// from the top index, and -1 results when the loop runs out.
	sx = x + app.gchr_atr_size_x[num];		//右へ向かう
	sy = y + app.gchr_atr_size_y[num];		
	gx = app.eveChrCnt - 1;
	for( ct=gx; ct>=0; ct-- ){
		
		if( ct == num ||								//自分
			ct == app.ply_act_num ||					//入れ替わった表キャラクター
			ct == app.ply_sub_num	//サブキャラクター
		){
			continue;
		}
		ex = sx;
		ey = sy;									//x,yは指定位置からずれることがあるので、再設定
		if( !gchr_chk_life( app, ct ) || (app.gchr_flg[ct] & 32) != 0 ||
			app.gchr_char_type[ct] == 2 ||
			app.gchr_char_type[ct] == 9 ||
			app.gchr_char_type[ct] == 11 ||
				app.gchr_char_type[ct] == 12 ||
				app.gchr_char_type[ct] == 15){
			continue;
		}
		int bx = app.gchr_x[ct] + app.gchr_atr_size_x[ct];
		int by = app.gchr_y[ct] + app.gchr_atr_size_y[ct];
		if( x < bx && ex > app.gchr_x[ct] &&					//比較
			y < by && ey > app.gchr_y[ct] ){
			break;
		}
	}
	
	return ct;
}




/// <summary>
/// Chr_boxs the hit_chk.
/// </summary>
/// <returns>The hit_chk.</returns>
/// <param name="app">app.</param>
/// <param name="num">キャラクター番号.</param>
/// <param name="x">x座標.</param>
/// <param name="y">y座標.</param>
public int chr_box_hit_chk( GameLib app, int num, int x, int y)
{
	int mo;
	
	// Both boxes are a fixed 64 pixels square, whatever the characters' sizes.
	int cx = x + 64;
	int cy = y + 64;
	for( int ct = app.eveChrCnt - 1; ct >= 0; ct-- ){
		
		if( ct == num ||								//この数字の時の自分の番地と同じになるまで
			ct == app.ply_act_num ||					//入れ替わった表キャラクター
			ct == app.ply_sub_num		//サブキャラクター
		){
			continue;
		}
		mo = 0;
		int dx = cx;
		int dy = cy;
		if( gchr_chk_life( app, ct ) ){
			// Only living characters with image numbers 113 through 122 qualify. The highest
			// matching index is returned, or -1 if none match.
			switch (app.gchr_image_num[ct]){
            case 113:        //赤い宝箱類
					mo = 1;
					break;
            case 114:         //赤ポチ
					mo = 1;
					break;
            case 115:         //5点類
					mo = 1;
					break;
            case 116:        //10点類
					mo = 1;
					break;
            case 117:        //1000年
					mo = 1;
					break;
            case 118:        //2000点
					mo = 1;
					break;
            case 119:        //豆腐
					mo = 1;
					break;
            case 120:         //キャンディ
					mo = 1;
					break;
            case 121:           //黄色味の宝箱
					mo = 1;
					break;
            case 122:		//青色の宝箱
					mo = 1;
					break;
			}
			if( mo != 0 ){
				int ex = app.gchr_x[ct] + 64;
				int ey = app.gchr_y[ct] + 64;
				if( x < ex && dx > app.gchr_x[ct] &&					//比較
					y < ey && dy > app.gchr_y[ct] ){
					return ct;
				}
			}
		}
	}
	
	return -1;
}



/// <summary>
/// Chr_hit_chk3.
/// </summary>
/// <returns>The hit_chk3.</returns>
/// <param name="app">app.</param>
/// <param name="num">キャラクター.</param>
/// <param name="x">x座標.</param>
/// <param name="y">y座標.</param>
public int chr_hit_chk3( GameLib app, int num, int x, int y)
{
	int ct;
	int gx;
	int sx;
	int sy;
	int ex;
	int ey;
	
	// Works like chr_hit_chk2, but both boxes are fixed at 64 pixels.
	sx = x + 64;		//右へ向かう
	sy = y + 64;		
	gx = app.eveChrCnt - 1;
	for( ct=gx; ct>=0; ct-- ){
		
		if( ct == num ||								//この数字の時の自分の番地と同じになるまで
			ct == app.ply_act_num ||					//入れ替わった表キャラクター
			ct == app.ply_sub_num		//サブキャラクター
		){
			continue;
		}
		ex = sx;
		ey = sy;									//x,yは指定位置からずれることがあるので、再設定
		if( gchr_chk_life( app, ct ) && (app.gchr_flg[ct] & 0x00000020) == 0 && 
			app.gchr_char_type[ct] != 2 &&
			app.gchr_char_type[ct] != 9 && 
			app.gchr_char_type[ct] != 11 && 
			app.gchr_char_type[ct] != 12 && 
				app.gchr_char_type[ct] != 15){
			
			int bx = app.gchr_x[ct] + 64;
			int by = app.gchr_y[ct] + 64;
			if( x < bx && ex > app.gchr_x[ct] &&
				y < by && ey > app.gchr_y[ct] ){
				break;
			}
		}
	}
	
	return ct;
}





int chr_area_hit_chk( GameLib app, int num, int x, int y, int chk, int par)
{
	int mx;
	int my;
	int cx;
	int cy;
	int	ret = -1;
	int mgn;
	int sub;
	
	if( gchr_chk_life( app, chk ) && (app.gchr_flg[chk] & 0x00000020) == 0 && 
		app.gchr_char_type[chk] != 2 &&
		app.gchr_char_type[chk] != 9 && 
		app.gchr_char_type[chk] != 11 &&
			app.gchr_char_type[chk] != 12 && 
				app.gchr_char_type[chk] != 15 ){
		
		// The reach is the average of the two widths scaled by par percent: widths 64 and 32 with
		// par 80 give 48 * 80 / 100 = 38. Centers are compared using sub_dis_get's distance.
		mgn = (app.gchr_atr_size_x[num] + app.gchr_atr_size_x[chk]) / 2;
		mgn = (mgn * par) / 100;
		
		mx = x + app.gchr_atr_size_x[num] / 2;
		my = y + app.gchr_atr_size_y[num] / 2;
		cx = app.gchr_x[chk] + app.gchr_atr_size_x[chk] / 2;
		cy = app.gchr_y[chk] + app.gchr_atr_size_y[chk] / 2;
		sub = sub_dis_get( app, mx, my, cx, cy );
		if( sub <= mgn ){
			ret = chk;
		}
	}
	return ret;
}



void switch_on_chr_chk( GameLib app , int num)
{
    int ct;
    int dt = 0;
    int chk_flg = 0;
    int mg = 6;
    int sc = app.scr_hensu[269 + (int)app.ply_sub_num];
    // The player's gchr position is multiplied by 65536 to compare with ply_fmov_x/y, so the test
    // runs only when they match exactly.
    int ed = app.gchr_x[app.plyIdx] * 65536;
    int sd = app.gchr_y[app.plyIdx] * 65536;
    if( app.ply_fmov_x[app.plyIdx]==ed && app.ply_fmov_y[app.plyIdx]==sd){
        for(ct = 0; ct < 2; ct++){
            // The sub character is tested only when scr_hensu[269 + ply_sub_num] is 0 or 1 and bit
            // 2 of scr_hensu[3700] is set.
            if( ct==app.plyIdx || (sc>=0 && sc<2 && (app.scr_hensu[3700] & 2)>0) ){
                int ax = KEY_DIR_ANA_ALL;
                // Once a character's bit is set in scr_flg[6], its contact is tested with par 80
                // instead of KEY_DIR_ANA_ALL.
                if( (app.scr_flg[mg] & (1<<(1+ct))) != 0 ){
                    ax = 80;
                }
                if( chr_area_hit_chk( app, num, app.gchr_x[num], app.gchr_y[num], ct, ax ) != -1 ){
                    // Character 0 sets bit 2 of dt and character 1 sets bit 4.
                    dt |=(1<<(1+ct));
                }
                chk_flg = 1;
            }
        }
    }
    if( chk_flg!=0 ){
        int so = -1;
        // The event fires only when scr_flg[6] goes from zero to nonzero or back. A change such as
        // 2 to 6 stores the new mask without firing.
        if(app.scr_flg[mg]==0){
            if(dt!=0){
                so = num;
            }
        }else{
            if(dt==0){
                so = num;
            }
        }
        app.scr_flg[mg] = (sbyte)dt;
        if(so!=-1){
            app.scr_hensu[13] = 1;
            Scr_event_go_chk(app, (short)num);
        }
    }
}


void bomb_mag_reset( GameLib app , int num)
{
	// Clears flag 0x10000 and sets 0x10 on the same character.
	app.gchr_flg[num] &= (~0x00010000);						//爆弾の持続消去
	app.gchr_flg[num] |= 0x00000010;						//消去予約
}
	#endregion
}
