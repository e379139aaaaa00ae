/*
 * Turns raw input into game key bits. Tilt-sensor readings become direction bits measured against
 * a calibrated base angle, touches on an on-screen analog pad become eight-way direction bits, and
 * buffered touch events are replayed into the button handlers. key_ctrl is the per-frame entry: it
 * derives menu return and exit flags from the soft-key labels, runs the tilt pass, merges the
 * analog bits with the sys_key_ctrl output and passes the result through _key_set and then
 * _key_make, which work out the press, release and held edges. The back and menu event handlers
 * set backKeyTrg and menuKeyTrg, which _key_make folds into joyTrg for one call and then clears.
 * Drag areas are three slots that drag_area_set fills and that drag_area_init, or drag_area_reset
 * followed by drag_area_clr, empties.
 */
using UnityEngine;
using Microsoft.Win32.SafeHandles;
using System.Security.Cryptography;

public partial class gameSystem
{
	//----------------------------------------------------------------------
	public void sys_katamuki_init( int asobix, int asobiy )
	{
		int i;

		// Putting the reference reading at the 9999 sentinel with init_wait 10 makes
		// sys_katamui_sensor_ctrl recapture the base angles on each of its next 10 calls that have
		// sensor data.
		_sys_katamuki.x = 9999.0f;
		_sys_katamuki.init_wait = 10;
		for ( i = 0; _sys_katamuki.x == 9999.0f && i < 5000; i++ )
		{
		}
		_katamuki_key_work.now_degx = _katamuki_key_work.now_degy = _katamuki_key_work.now_degz = (short)( 0 );
		_katamuki_key_work.base_degx = _katamuki_key_work.base_degy = _katamuki_key_work.base_degz = (short)( 0 );
		_katamuki_key_work.mv_degx = _katamuki_key_work.mv_degy = _katamuki_key_work.mv_degz = (short)( 0 );
		_katamuki_key_work._katamuki_key = 0;
		// asobix and asobiy are the dead-zone thresholds that sys_katamui_sensor_ctrl later
		// compares with the sizes of the x and z angle offsets.
		_katamuki_key_work._key_asobix = asobix;
		_katamuki_key_work._key_asobiy = asobiy;
		_katamuki_key_work._katamuki_key_pos.x = _katamuki_key_work._katamuki_key_pos.y = _katamuki_key_work._katamuki_key_pos.z = 9999.0f;
		_katamuki_key_work._katamuki_key_pos_old.x = _katamuki_key_work._katamuki_key_pos_old.y = _katamuki_key_work._katamuki_key_pos_old.z = 9999.0f;
		_katamuki_key_work._katamuki_key_move_spd.x = _katamuki_key_work._katamuki_key_move_spd.y = _katamuki_key_work._katamuki_key_move_spd.z = 0.0f;
		_katamuki_key_work._katamuki_power_right_left = 0;
		_katamuki_key_work._katamuki_power_up_down = 0;
		// Runs one control pass at once; it only clears _katamuki_key and returns while
		// sensor_data_in is 0.
		sys_katamui_sensor_ctrl();
	}

	//----------------------------------------------------------------------
	public float line_rad_get( int sx	// 開始座標(Ｘ) 
			           ,int sy	// 開始座標(Ｙ) 
			           ,int ex	// 終了座標(Ｘ) 
			           ,int ey	// 終了座標(Ｙ) 
)
	{	// atan2 は 引数が X，Y の順序なので遊び画面とは 反対の数値になる。 
		//	double atan2(double, double)(cmath)
		//	値	        意味
		//	正の Y の方向に固定した -πから +πのラジアン単位での角度。 
		//	引数	        意味
		//	double より2番目の引数で割った1番目の引数により返される角度です。 

		sx = ex - sx;
		sy = ey - sy;
		return ( Mathf.Atan2( sx, ey ) );
	}

	//----------------------------------------------------------------------
	public void sys_katamuki_deg_calc( KATAMUKI katamuki, short[] degxyz )
	{
		int ex, ey, ez;
		int rat;
		int sax, saz;

		// Each axis is scaled by 1000 and truncated toward zero, so the angles come from integer
		// components; a component smaller than 0.001 in size becomes 0.
		ex = (int)( katamuki.x * 1000.0f );
		ey = (int)( katamuki.y * 1000.0f );
		ez = (int)( katamuki.z * 1000.0f );
		sax = ( ex < 0 ) ? -1 : 1;
		rat = ( ey < 0 ) ? -1 : 1;
		saz = ( ez < 0 ) ? -1 : 1;
		//＝＝＝＝＝
		degxyz[0] = (short)( ( line_rad_get( 0, 0, ex, (int)( rat * Mathf.Sqrt( ex * ex + ez * ez ) ) ) * 180 ) / PI );
		// Adding 180 moves a value in -180..180 into 0..360, and % 360 folds 360 back to 0, so
		// each slot ends in 0..359; for example -90 becomes 90 and 180 becomes 0.
		degxyz[0] += 180;
		for ( ; degxyz[0] < 0; )
		{
			degxyz[0] += 360;
		}
		degxyz[0] = (short)( degxyz[0] % 360 );
		//＝＝＝＝＝
		degxyz[1] = (short)( ( line_rad_get( 0, 0, ex, ez ) * 180 ) / PI );
		degxyz[1] += 180;
		for ( ; degxyz[1] < 0; )
		{
			degxyz[1] += 360;
		}
		degxyz[1] = (short)( degxyz[1] % 360 );
		//＝＝＝＝＝
		degxyz[2] = (short)( ( line_rad_get( 0, 0, ez, ey ) * 180 ) / PI );
		degxyz[2] += 180;
		for ( ; degxyz[2] < 0; )
		{
			degxyz[2] += 360;
		}
		degxyz[2] = (short)( degxyz[2] % 360 );
	}

	//----------------------------------------------------------------------
	public void sys_katamuki_deg_calc2( KATAMUKI katamuki, short[] degxyz )
	{
		int ex, ey, ez;
		int sax, saz;
		int rat;

		ex = (int)( katamuki.x * 1000.0f );
		ey = (int)( katamuki.y * 1000.0f );
		ez = (int)( katamuki.z * 1000.0f );
		sax = ( ex < 0 ) ? -1 : 1;
		rat = ( ey < 0 ) ? -1 : 1;
		saz = ( ez < 0 ) ? -1 : 1;

		//＝＝＝＝＝
		degxyz[0] = (short)( ( line_rad_get( 0, 0, ex, ey ) * 180 ) / PI );
		degxyz[0] += 180;
		for ( ; degxyz[0] < 0; )
		{
			degxyz[0] += 360;
		}
		degxyz[0] = (short)( degxyz[0] % 360 );
		//＝＝＝＝＝
		degxyz[1] = (short)( ( line_rad_get( 0, 0, ex, ez ) * 180 ) / PI );
		degxyz[1] += 180;
		for ( ; degxyz[1] < 0; )
		{
			degxyz[1] = 360;
		}
		degxyz[1] = (short)( degxyz[1] % 360 );
		//＝＝＝＝＝
		degxyz[2] = (short)( ( line_rad_get( 0, 0, ez, ey ) * 180 ) / PI );
		degxyz[2] += 180;
		for ( ; degxyz[2] < 0; )
		{
			degxyz[2] += 360;
		}
		degxyz[2] = (short)( degxyz[2] % 360 );
	}

	//----------------------------------------------------------------------
	public void sys_katamuki_nor_deg_calc( KATAMUKI katamuki, short[] degxyz )
	{
		int ex, ey, ez;
		int sax, saz;
		int rat;

		ex = (int)( katamuki.x * 1000.0f );
		ey = (int)( katamuki.y * 1000.0f );
		ez = (int)( katamuki.z * 1000.0f );
		sax = ( ex < 0 ) ? -1 : 1;
		rat = ( ey < 0 ) ? -1 : 1;
		saz = ( ez < 0 ) ? -1 : 1;

		//＝＝＝＝＝
		degxyz[0] = (short)( ( line_rad_get( 0, 0, ex, ey ) * 180 ) / PI );
		degxyz[0] += 180;
		for ( ; degxyz[0] < 0; )
		{
			degxyz[0] += 360;
		}
		degxyz[0] = (short)( degxyz[0] % 360 );
		//＝＝＝＝＝
		degxyz[1] = (short)( ( line_rad_get( 0, 0, ex, ez ) * 180 ) / PI );
		degxyz[1] += 180;
		for ( ; degxyz[1] < 0; )
		{
			degxyz[1] += 360;
		}
		degxyz[1] = (short)( degxyz[1] % 360 );
		//＝＝＝＝＝
		degxyz[2] = (short)( ( line_rad_get( 0, 0, ez, ey ) * 180 ) / PI );
		degxyz[2] += 180;
		for ( ; degxyz[2] < 0; )
		{
			degxyz[2] += 360;
		}
		degxyz[2] = (short)( degxyz[2] % 360 );
	}

	//----------------------------------------------------------------------
	public int deg_ofs_calc( int sdeg, int ddeg )
	{
		int rdg_r, rdg_l;

		// Returns the shorter signed turn from sdeg to ddeg for angles in 0..359. rdg_r is the
		// distance going down from sdeg and is returned negated; rdg_l is the distance going up
		// and is returned positive. Example: sdeg 350 and ddeg 10 give rdg_r 340 and rdg_l 20, so
		// 20; sdeg 10 and ddeg 350 give rdg_r 20 and rdg_l 340, so -20.
		if ( sdeg > ddeg )
		{
			rdg_r = sdeg - ddeg;
			rdg_l = 360 - sdeg + ddeg;
			if ( rdg_r < rdg_l )
			{
				return -rdg_r;
			}
			return rdg_l;
		}
		// Equal angles also land here: rdg_r becomes 360 and rdg_l becomes 0, so the result is 0.
		// A tie at 180 returns +180 from either branch.
		rdg_r = sdeg + ( 360 - ddeg );
		rdg_l = ddeg - sdeg;
		if ( rdg_r < rdg_l )
		{
			return -rdg_r;
		}
		return rdg_l;
	}

	//----------------------------------------------------------------------
	public int abs_deg_ofs_calc( int sdeg, int ddeg )
	{
		int rdg_r, rdg_l;

		// Picks the shorter way round like deg_ofs_calc but returns only its size, in 0..180; for
		// example 350 and 10 give 20 in either order.
		if ( sdeg > ddeg )
		{
			rdg_r = sdeg - ddeg;
			rdg_l = 360 - sdeg + ddeg;
			if ( rdg_r < rdg_l )
			{
				return ( rdg_r < 0 ) ? -rdg_r : rdg_r;
			}
			return ( rdg_l < 0 ) ? -rdg_l : rdg_l;
		}
		rdg_r = sdeg + ( 360 - ddeg );
		rdg_l = ddeg - sdeg;
		if ( rdg_r < rdg_l )
		{
			return ( rdg_r < 0 ) ? -rdg_r : rdg_r;
		}
		return ( rdg_l < 0 ) ? -rdg_l : rdg_l;
	}

	//----------------------------------------------------------------------
	public void sys_katamuki_deg_init()
	{
		// Makes the next sys_katamui_sensor_ctrl calls return early until sensor_data_in is set
		// again; after that the base is recalibrated over 10 calls.
		sensor_data_in = 0;
		_sys_katamuki.x = 9999.0f;
		_sys_katamuki.init_wait = 10;
	}

	//----------------------------------------------------------------------
	public int sys_katamui_sensor_init_chk()
	{
		// Returns 1 while the calibration countdown started by sys_katamuki_init or
		// sys_katamuki_deg_init is still running, and 0 otherwise.
		if ( _sys_katamuki.init_wait > 0 )
		{
			return ( 1 );
		}
		return ( 0 );
	}

	//----------------------------------------------------------------------
	public int chk_sensor_deg(
		int degx,	// I	degX
		int degy,	// I	degY
		int degz	// I	degZ
)
	{
		// Returns 1 only when degx is 0..90 or 270 and above, degy lies outside the open range
		// KEY_DIR_31..295, and degz lies inside KEY_DIR_16..70 inclusive.
		if ( degx > 90 && degx < 270 )
		{
			return ( 0 );
		}

		if ( degy > KEY_DIR_31 && degy < 295 )
		{
			return ( 0 );
		}

		if ( degz < KEY_DIR_16 || degz > 70 )
		{
			return ( 0 );
		}

		return ( 1 );
	}

	//----------------------------------------------------------------------
	public void sys_katamui_sensor_ctrl(	// なし
)
	{
		int asobix;
		short[] degxyz = new short[3];

		// The key is cleared first, so any call that returns early reports no tilt direction.
		_katamuki_key_work._katamuki_key = 0;

		if ( sensor_data_in == 0 )
		{
			return;
		}

		// While the sentinel is set or init_wait is running, the current reading becomes the
		// reference, and the base, now and mv angles are all taken from it, so the offsets
		// computed later start from zero.
		if ( _sys_katamuki.x == 9999.0f || _sys_katamuki.init_wait > 0 )
		{
			_sys_katamuki = _sys_now_katamuki;
			sys_katamuki_deg_calc( _sys_katamuki, degxyz );
			_katamuki_key_work.base_degx = degxyz[0];
			_katamuki_key_work.base_degy = degxyz[1];
			_katamuki_key_work.base_degz = degxyz[2];

			sys_katamuki_deg_calc( _sys_now_katamuki, degxyz );
			_katamuki_key_work.now_degx = degxyz[0];
			_katamuki_key_work.now_degy = degxyz[1];
			_katamuki_key_work.now_degz = degxyz[2];

			_katamuki_key_work.mv_degx = _katamuki_key_work.now_degx;
			_katamuki_key_work.mv_degy = _katamuki_key_work.now_degy;
			_katamuki_key_work.mv_degz = _katamuki_key_work.now_degz;

			sys_katamuki_deg_calc2( _sys_now_katamuki, degxyz );
			_katamuki_key_work.nor_degx = degxyz[0];
			_katamuki_key_work.nor_degy = degxyz[1];
			_katamuki_key_work.nor_degz = degxyz[2];

			chk_sensor_deg( _katamuki_key_work.nor_degx, _katamuki_key_work.nor_degy, _katamuki_key_work.nor_degz );
		}

		// Each calibration call uses up one wait step and stops here, so the base that is used
		// afterwards is the one captured on the last call of the countdown.
		if ( _sys_katamuki.init_wait > 0 )
		{
			_sys_katamuki.init_wait--;
			return;
		}

		if ( _sys_katamuki.x != 9999.0f ) 
		{
			int mdx;
			int mdy;
			int mdz;
			int deg;
			int ndx;
			int ndy;
			int ndz;

			sys_katamuki_deg_calc( _sys_now_katamuki, degxyz );
			_katamuki_key_work.now_degx = degxyz[0];
			_katamuki_key_work.now_degy = degxyz[1];
			_katamuki_key_work.now_degz = degxyz[2];

			// Each md value is the shorter signed offset from the current angle to its base, in
			// -180..180 (see deg_ofs_calc); the nd copies are made positive and keep only the
			// size.
			mdx = ndx = deg = deg_ofs_calc( _katamuki_key_work.now_degx, _katamuki_key_work.base_degx );
			mdy = ndy = deg = deg_ofs_calc( _katamuki_key_work.now_degy, _katamuki_key_work.base_degy );
			mdz = ndz = deg = deg_ofs_calc( _katamuki_key_work.now_degz, _katamuki_key_work.base_degz );

			if ( ndx < 0 )
			{
				ndx *= -1;
			}
			if ( ndy < 0 )
			{
				ndy *= -1;
			}
			if ( ndz < 0 )
			{
				ndz *= -1;
			}
			_katamuki_key_work._katamuki_key = 0;

			// The z offset is tested first, against _key_asobiy. Its sign picks bit 1 or bit 8,
			// and its size goes into _katamuki_power_up_down, which keeps its previous value while
			// the offset stays under the threshold.
			if ( ndz >= _katamuki_key_work._key_asobiy )
			{
				_katamuki_key_work._katamuki_key |= ( mdz < 0 ) ? 1 : 8;
				_katamuki_key_work._katamuki_power_up_down = (short)( ndz );
			}
			asobix = _katamuki_key_work._key_asobix;
			// When bit 1 or bit 8 is already set, the x dead zone is scaled to KEY_ALL_WORK_IDX
			// percent using integer division, so a combined tilt uses a different x threshold.
			if ( ( _katamuki_key_work._katamuki_key & ( 1 | 8 ) ) != 0 )
			{
				asobix = asobix * KEY_ALL_WORK_IDX / 100;
			}
			// The x offset sets bit 128 or bit 64 by its sign and stores its size in
			// _katamuki_power_right_left; both axes can set bits in the same call.
			if ( ndx >= asobix )
			{
				_katamuki_key_work._katamuki_key |= ( mdx < 0 ) ? 128 : 64;
				_katamuki_key_work._katamuki_power_right_left = (short)( ndx );
			}
		}
		else
		{
			_katamuki_key_work._katamuki_key = 0;
		}
	}

	//=============================================================================
	public void key_on_proc( int key_idx, int key_mode )
	{
		int anlg_mode;
		int anlg_idx;

		anlg_idx = 0;
		gameWork.msg = "";
		anlg_mode = 0;
		// Only modes 256 and 768 with key_idx in KEY_DIR_ANA_ALL..KEY_DIR_ANA_ALL4 act, and the
		// offset from KEY_DIR_ANA_ALL picks the gauge slot; modes 512 and 1024, and any other
		// value, leave the gauges as they are.
		switch ( key_mode )
		{
		case 256:
			if ( key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4 )
			{
				anlg_mode = 1;
				anlg_idx = key_idx - KEY_DIR_ANA_ALL;
			}
			break;
		case 512:
			break;
		case 1024:
			break;
		case 768:
			if ( key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4 )
			{
				anlg_mode = 1;
				anlg_idx = key_idx - KEY_DIR_ANA_ALL;
			}
			break;
		}
		if ( anlg_mode != 0 )
		{
			// Copies the x and y values from row 2 of the button's move table into that gauge
			// slot.
			shared_data.analog_gage_x_w[anlg_idx] = sys_button_set_move[key_idx, 2, 0];
			shared_data.analog_gage_y_w[anlg_idx] = sys_button_set_move[key_idx, 2, 1];
		}
	}

	//=============================================================================
	public void key_on_proc_menu( int key_idx, int key_mode )
	{
	}

	//=============================================================================
	public void key_on_proc_ana( int key_idx, int key_mode )
	{
		int drag_mode;
		int rx;
		int ry;
		int adist;
		int dist;
		int deg;
		long key;
		int e_dir;
		int e_base_dir;
		int uj_dist_proc;

		drag_mode = 0;
		uj_dist_proc = 0;

		// key_mode picks the row of sys_button_set_move that serves as the reference point: row 0
		// for _KEY_DIR_SOFT1 and row 2 for 768. Modes 512 and _KEY_DIR_SELECT only clear the
		// analog direction state.
		if ( key_mode == _KEY_DIR_SOFT1 )
		{
			drag_mode = 1;
			uj_dist_proc = 0;
		}
		else if ( key_mode == 768 )
		{
			drag_mode = 2;
			uj_dist_proc = 2;
		}
		else if ( key_mode == 512 || key_mode == _KEY_DIR_SELECT )
		{
			shared_data.analog_key_dir_flg = 0;
			shared_data.analog_key_dir_flg_old = 0;
			shared_data.analog_key_dir_idx_old = 0;
		}
		if ( drag_mode != 0 )
		{
			// In integer arithmetic, rx is column 4 minus column 8 plus half of (column 6 plus
			// column 8) of the button's sys_button_key row; ry is built the same way from columns
			// 5, 9 and 7.
			rx = (int)( sys_button_key[key_idx, 4] - sys_button_key[key_idx, 8] + ( sys_button_key[key_idx, 6] + sys_button_key[key_idx, 8] ) / 2 );
			ry = (int)( sys_button_key[key_idx, 5] - sys_button_key[key_idx, 9] + ( sys_button_key[key_idx, 7] + sys_button_key[key_idx, 9] ) / 2 );
			dist = sys_button_set_move[key_idx, uj_dist_proc, 0] - rx;
			if ( dist < 0 )
			{
				dist *= -1;
			}
			adist = sys_button_set_move[key_idx, uj_dist_proc, 1] - ry;
			if ( adist < 0 )
			{
				adist *= -1;
			}
			// Euclidean distance from the reference point, truncated to int; only a touch within
			// column 6 of the button row counts as on the pad.
			dist = (int)Mathf.Sqrt( ( dist * dist ) + ( adist * adist ) );

			if ( dist >= 0 && dist <= sys_button_key[key_idx, 6] )
			{
				int deg_max;

				key = 0;
				deg_max = 8;
				dist = get_distance( rx, ry, sys_button_set_move[key_idx, uj_dist_proc, 0], sys_button_set_move[key_idx, uj_dist_proc, 1] );

				// Inside the inner dead zone (KEY_DIR_6 or KEY_DIR_8, chosen by japan) no new
				// direction is worked out. The flags take old_key and old_key is then cleared, so
				// the last direction is reported once more and is 0 on the next such call.
				if( japan )
				{
					if ( dist < KEY_DIR_6 )
					{
						shared_data.analog_key_dir_flg = old_key;
						shared_data.analog_key_dir_flg_old = old_key;
						old_key = 0;
						return;
					}
				}
				else
				{
					if ( dist < KEY_DIR_8 )
					{
						shared_data.analog_key_dir_flg = old_key;
						shared_data.analog_key_dir_flg_old = old_key;
						old_key = 0;
						return;
					}
				}
				// deg is an angle in 4096 units from search_deg4096; shared_data.key_deg keeps it
				// as it is before the sector shift below.
				deg = search_deg4096( rx, ry, sys_button_set_move[key_idx, uj_dist_proc, 0], sys_button_set_move[key_idx, uj_dist_proc, 1] );

				shared_data.key_deg = deg;
				gameWork.key_dis = 1000;

				if ( deg_max == 4 )
				{
					int kofs;
					int kuni;

					kuni = 4096 / deg_max / 2;
					deg += kuni;
					for ( ; deg < 0; )
					{
						deg += 4096;
					}
					for ( ; deg >= 4096; )
					{
						deg -= 4096;
					}
					kofs = deg % ( 4096 / deg_max );
					deg = deg / ( 4096 / deg_max );
					if ( deg_max == 4 )
					{
						deg = ( deg * 2 );
					}
					switch ( deg )
					{
					case 0:
						key |= 64;
						break;
					case 1:
						key |= 64 | 8;
						break;
					case 2:
						key |= 8;
						break;
					case 3:
						key |= 8 | 128;
						break;
					case 4:
						key |= 128;
						break;
					case 5:
						key |= 128 | 1;
						break;
					case 6:
						key |= 1;
						break;
					case 7:
						key |= 1 | 64;
						break;
					}
				}
				else
				{
					// The angle is shifted by half of E_DIR_4DIR and wrapped into 0..4095. It is
					// then walked through alternating widths, E_DIR_4DIR for a single bit and
					// E_DIR_8DIR for a pair, in the order 64, 64|8, 8, 8|128, 128, 128|1, 1, 1|64;
					// these are the same bit values the tilt code sets for its two axes. Anything
					// past the seventh boundary falls into 1|64.
					e_dir = E_DIR_8DIR;
					e_base_dir = E_DIR_4DIR;
					deg += e_base_dir / 2;
					for ( ; deg < 0; )
					{
						deg += 4096;
					}
					for ( ; deg >= 4096; )
					{
						deg -= 4096;
					}
					if ( deg < e_base_dir )
					{
						key |= 64;
					}
					else if ( deg < e_base_dir + e_dir )
					{
						key |= 64 | 8;
					}
					else if ( deg < e_base_dir + e_dir + e_base_dir )
					{
						key |= 8;
					}
					else if ( deg < e_base_dir + e_dir + e_base_dir + e_dir )
					{
						key |= 8 | 128;
					}
					else if ( deg < e_base_dir + e_dir + e_base_dir + e_dir + e_base_dir )
					{
						key |= 128;
					}
					else if ( deg < e_base_dir + e_dir + e_base_dir + e_dir + e_base_dir + e_dir )
					{
						key |= 128 | 1;
					}
					else if ( deg < e_base_dir + e_dir + e_base_dir + e_dir + e_base_dir + e_dir + e_base_dir )
					{
						key |= 1;
					}
					else
					{
						key |= 1 | 64;
					}
				}
				// old_key keeps this direction for the dead-zone case above;
				// analog_key_dir_idx_old stores the shifted and wrapped angle, not the raw one.
				old_key = key;
				shared_data.analog_key_dir_flg = key;
				shared_data.analog_key_dir_flg_old = key;
				shared_data.analog_key_dir_idx_old = deg;
			}
			else
			{
				if ( shared_data.analog_key_dir_idx_old != -1 )
				{
					shared_data.analog_key_dir_flg = shared_data.analog_key_dir_flg_old;
				}
				// A touch outside the pad leaves every direction flag at 0 and marks
				// analog_key_dir_idx_old as -1.
				old_key = 0;
				shared_data.analog_key_dir_idx_old = -1;
				shared_data.analog_key_dir_flg = 0;
				shared_data.analog_key_dir_flg_old = 0;
			}
		}
	}

	//=============================================================================
	private int last_move_chk( int sx, int sy, int ex, int ey )
	{
		int i;

		// Returns 1 when any active pointer slot (old_mv_x not -1) has its old_mv_x2/old_mv_y2
		// point inside the half-open box sx..ex by sy..ey, and 0 otherwise.
		for ( i = 0; i < 3; i++ )
		{
			if ( ( old_mv_x[i] != -1 ) && sx <= old_mv_x2[i] && ex > old_mv_x2[i] && sy <= old_mv_y2[i] && ey > old_mv_y2[i] )
			{
				return ( 1 );
			}
		}
		return ( 0 );
	}

	//=============================================================================
	private int getPointerId( int x, int y, int ofs, int ofs_add )
	{
		int i;
		int dx;
		int dy;
		int mdist;
		int mdist_work;
		int mdist_id;
		int mid;
		int ofs_all;

		// (0, 0) stands for no touch, and the result is -1.
		if ( x == 0 && y == 0 )
		{
			return ( -1 );
		}

		mdist = 9999;
		mdist_id = -1;
		mid = -1;
		ofs_all = ofs + ofs_add;
		// Scans the three slots. The first free slot (old_mv_x -1) is kept in mid, the first slot
		// within ofs + ofs_add on both axes is returned at once, and otherwise the nearest slot by
		// dx + dy is kept. Example: a touch at (100, 100), slot 0 at (104, 98), ofs 3 and ofs_add
		// 2 give dx 4 and dy 2, both within 5, so the result is 0.
		for ( i = 0; i < 3; i++ )
		{
			if ( old_mv_x[i] == -1 )
			{
				if ( mid == -1 )
				{
					mid = i;
				}
				continue;
			}
			dx = old_mv_x[i] - x;
			if ( dx < 0 )
			{
				dx *= -1;
			}
			dy = old_mv_y[i] - y;
			if ( dy < 0 )
			{
				dy *= -1;
			}
			if ( dx <= ofs_all && dy <= ofs_all )
			{
				return ( i );
			}

			mdist_work = dx + dy;
			if ( mdist > mdist_work )
			{
				mdist_id = i;
				mdist = mdist_work;
			}
		}
		// With ofs 0 the nearest active slot is returned, or -1 if all slots are free; otherwise a
		// free slot is preferred, and the nearest one is used only when no slot is free.
		if ( ofs == 0 )
		{
			return ( mdist_id );
		}
		if ( mid == -1 )
		{
			return ( mdist_id );
		}
		return ( mid );
	}

	//=============================================================================
	private void sys_touch_ctrl()
	{
		int i;
		old_ev_time++;

		key_up_down_flg = 0;
		// key_ctrl_move_flg is 1 only while the buffered events are being replayed.
		key_ctrl_move_flg = 1;
		// Two event buffers alternate. This call replays the buffer that was filled since the
		// previous call, while new events go into the other buffer, whose counts are zeroed here.
		sys_touch_now_idx = sys_touch_swap;
		sys_touch_swap++;
		sys_touch_swap &= 1;
		sys_touch_on_cnt[sys_touch_swap] = 0;
		sys_touch_off_cnt[sys_touch_swap] = 0;
		in_key_work = out_key_work = 0;
		key_reset_buff_idx = 0;

		// Event type 0 calls the on handler, 1 the move handler and 2 the off handler with the
		// stored x and y; any other type is skipped.
		for ( i = 0; i < sys_touch_on_cnt[sys_touch_now_idx]; i++ )
		{
			if ( sys_touch_on_buff[sys_touch_now_idx, i, 0] == 0 )
			{
				sys_key_button_on( sys_touch_on_buff[sys_touch_now_idx, i, 1], sys_touch_on_buff[sys_touch_now_idx, i, 2], 1 );
			}
			else if ( sys_touch_on_buff[sys_touch_now_idx, i, 0] == 1 )
			{
				sys_key_button_move( sys_touch_on_buff[sys_touch_now_idx, i, 1], sys_touch_on_buff[sys_touch_now_idx, i, 2], 1 );
			}
			else if ( sys_touch_on_buff[sys_touch_now_idx, i, 0] == 2 )
			{
				sys_key_button_off( sys_touch_on_buff[sys_touch_now_idx, i, 1], sys_touch_on_buff[sys_touch_now_idx, i, 2], 1 );
			}
		}

		// When the KEY_DIR_MOVE button has a position, its rectangle takes its origin from columns
		// 4 and 5 and its size from columns 6 and 7. If no tracked pointer lies inside it and an
		// analog direction is still set, the analog state and both sys_on_key_buff entries are
		// cleared.
		if ( sys_button_key[KEY_DIR_MOVE, 4] != -1 )
		{
			int sx;
			int sy;
			int ex;
			int ey;
			int up_r;

			sx = (int)sys_button_key[KEY_DIR_MOVE, 4];
			sy = (int)sys_button_key[KEY_DIR_MOVE, 5];
			ex = sx + (int)sys_button_key[KEY_DIR_MOVE, 6];
			ey = sy + (int)sys_button_key[KEY_DIR_MOVE, 7];

			up_r = last_move_chk( sx, sy, ex, ey );
			if ( up_r == -1 || ( up_r == 0 && shared_data.analog_key_dir_flg != 0 ) )
			{
				{
					shared_data.analog_key_dir_flg = 0;
					shared_data.analog_key_dir_flg_old = 0;
					shared_data.analog_key_dir_idx_old = 0;
					for ( i = 0; i < 2; i++ )
					{
						sys_on_key_buff[i] = 0;
					}
				}
			}
		}
		key_ctrl_move_flg = 0;
	}

	//=============================================================================
	private void key_ctrl(	// なし
)
	{
		long knum1;
		long knum2;
		int outkey_num;

		shared_data.analog_gage_y = shared_data.analog_gage_y_w[0];
		gameLibWork.menu_return[0] = gameLibWork.menu_return[1] = 0;
		gameLibWork.menu_end[0] = gameLibWork.menu_end[1] = 0;
		// The soft-key labels set menu_return and menu_end for each slot; slot 0 also accepts a
		// second return label that slot 1 does not, and a null label leaves both flags at 0.
		if ( gameLibWork.soft_label[0] != null )
		{
			if ( gameLibWork.soft_label[0] == "戻る" || gameLibWork.soft_label[0] == "やめる" )
			{
				gameLibWork.menu_return[0] = 1;
			}
			if ( gameLibWork.soft_label[0] == "終了" )
			{
				gameLibWork.menu_end[0] = 1;
			}
			if ( gameLibWork.soft_label[0] == "BACK" )
			{
				gameLibWork.menu_return[0] = 1;
			}
			if ( gameLibWork.soft_label[0] == "EXIT" )
			{
				gameLibWork.menu_end[0] = 1;
			}
		}
		if ( gameLibWork.soft_label[1] != null )
		{
			if ( gameLibWork.soft_label[1] == "戻る" )
			{
				gameLibWork.menu_return[1] = 1;
			}
			if ( gameLibWork.soft_label[1] == "終了" )
			{
				gameLibWork.menu_end[1] = 1;
			}
			if ( gameLibWork.soft_label[1] == "BACK" )
			{
				gameLibWork.menu_return[1] = 1;
			}
			if ( gameLibWork.soft_label[1] == "EXIT" )
			{
				gameLibWork.menu_end[1] = 1;
			}
		}

		// The analog flags are cleared when chk_key_req_ana returns 0, and after the tilt pass
		// they are copied into gameWork.key; sys_key_ctrl later takes outkey_num from
		// sys_key_buff_idx_chg.
		outkey_num = sys_key_buff_idx_chg();

		if ( chk_key_req_ana() == 0 )
		{
			shared_data.analog_key_dir_flg = 0;
		}
		sys_katamui_sensor_ctrl();

		gameWork.key = shared_data.analog_key_dir_flg;

		// sys_key_ctrl returns the held bits and, through knum2, the released bits; a return of -1
		// wipes all key state for this frame so that nothing is pressed.
		if ( ( knum1 = sys_key_ctrl( outkey_num, out knum2 ) ) == -1 )
		{
			shared_data.analog_key_dir_flg = 0;
			gameWork.key = gameWork.key_trg = gameLibWork.joyTrg = gameLibWork.joyNowTrg = knum1 = knum2 = 0;
		}
		gameWork.key |= knum1;
		gameWork.up_key = knum2;
		// _key_set has to run before _key_make, because _key_make derives the edges from the joy
		// value just stored.
		_key_set( gameLibWork, gameWork.key, gameWork.up_key );
		_key_make( gameLibWork );
		gameWork.key_trg = gameLibWork.joyTrg;
		// not_sel_cnt counts down by one per frame and stops at 0.
		if ( shared_data.not_sel_cnt > 0 )
		{
			shared_data.not_sel_cnt--;
		}

		// Any held DEF_KEY_MOVE bit clears old_key, so the analog dead-zone case no longer repeats
		// the previous direction.
		if ( ( gameLibWork.joy & DEF_KEY_MOVE ) != 0 )
		{
			old_key = 0;
		}
	}

	//=============================================================================
	//	_key_set :	key処理		
	public void _key_set(
		GameLib app,
		long now_key,
		long up_key
)
	{
		// Moves the previous joy into joyKeyOld, then stores this frame's held bits in joy and the
		// released bits in joyOffTrg.
		app.joyKeyOld = app.joy;
		app.joy = now_key;
		app.joyOffTrg = up_key;
	}

	//=============================================================================
	//	_key_make :	key処理		
	public void _key_make(
		GameLib app
)
	{
		long joynow;

		joynow = app.joy;
		// Press edge: bits that are set now and were not set last call. Example: joyOld 0101 and
		// joy 0110 give 0011 & 0110 = 0010.
		app.joyTrg = ( joynow ^ app.joyOld ) & joynow;

		//press
		app.joyAdd = ( joynow | app.joyOld );
		// joyAdd holds the bits held this call or last call, and joyAddTrg is the press edge of
		// joyAdd itself.
		app.joyAddTrg = ( ( app.joyAdd ^ app.joyAddOld ) & app.joyAdd );

		//先に戻るキーの処理（Tegra2で何もしないで戻るキーを押すと、OFFのイベントが先に来てしまう対策)
		backKeyOnFlg = 0;
		// backKeyOnFlg is 1 only when a back trigger is pending and onKeyEventBack has set
		// backKeyPadFlg since the previous call; the pad flag is then cleared.
		if ( backKeyTrg != 0 && backKeyPadFlg != 0 )
		{
			backKeyOnFlg = 1;
		}
		backKeyPadFlg = 0;

		//normal
		app.joyNowTrg = app.joyTrg;

		//up
		app.joyTrg = ( app.joyOffTrg & app.joy );

		//backKeyの処理
		app.joyTrg = ( app.joyTrg | backKeyTrg );
		// joyNowTrg keeps the press edge, while joyTrg now holds the released bits that are also
		// in joy, plus the back trigger. The back and menu triggers are cleared once they are
		// folded in, so each one appears in a single call.
		backKeyTrg = 0;

		//menuKeyの処理
		app.joyTrg = ( app.joyTrg | menuKeyTrg );
		menuKeyTrg = 0;
		// While either not_flip count is nonzero, all input is zeroed and joy_wait is set to 2.
		// Once both counts are 0, joy_wait counts down and input stays zeroed while joy_wait is
		// still above 0 after the decrement; a joy_wait of 2 therefore blanks one more call.
		if ( gameLibWork.not_flip_cnt != 0 || gameLibWork.not_flip_cnt_w != 0 )
		{
			app.joyTrg = 0;
			app.joy = 0;
			app.joy_wait = 2;
			app.joyAdd = 0;
			app.joyAddTrg = 0;
			app.joyNowTrg = 0;
		}
		else
		{
			if ( app.joy_wait > 0 )
			{
				app.joy_wait--;
				if ( app.joy_wait > 0 )
				{
					app.joyTrg = 0;
					app.joy = 0;
					app.joyAdd = 0;
					app.joyAddTrg = 0;
					app.joyNowTrg = 0;
				}
			}
		}
		// =================================================
		app.joyAddOld = app.joyAdd;
		// joyOld takes joynow, the value read before any zeroing, so a key held through the
		// suppression gives no new press edge when input resumes.
		app.joyOld = joynow;
		// =================================================
	}

	//=============================================================================
	public void onKeyEventBack(
		int mode
)
	{
		int check;

		check = 0;
		// Only the first matching case in this chain adds a back trigger: a slot 0 return label
		// gives _KEY_DIR_SOFT1, slot 1 gives 512, an open dialog or return selection gives
		// _KEY_DIR_SELECT, and after those any pending backKeyChk is used and consumed.
		if ( gameLibWork.menu_return[0] == 1 )
		{
			backKeyTrg |= _KEY_DIR_SOFT1;
			check = 1;
		}
		else if ( gameLibWork.menu_return[1] == 1 )
		{
			backKeyTrg |= 512;
			check = 1;
		}
		else if ( gameLibWork.dialogFlg != 0 || gameLibWork.ret_sel_flg != 0 )
		{
			backKeyTrg |= _KEY_DIR_SELECT;
			check = 1;
		}
		else if ( backKeyChk != 0 )
		{
			backKeyTrg |= backKeyChk;
			backKeyChk = 0;
			check = 1;
		}
		else if ( mode == 0 )
		{
			// With mode 0, an active social request or interstitial ad turns the back press into
			// _KEY_DIR_SOFT1; only when neither is active does the press advance the end-of-game
			// state.
			var check_flag = 0;

			//ソーシャルアプリ制御
			if ( twitter_req_stat != 0 )
			{
				backKeyTrg |= _KEY_DIR_SOFT1;
				check_flag = 1;
			}

			//ビデオリワード制御
			if ( admob_show_interstitial_flg != 0 || cb_show_interstitial_flg != 0 )
			{
				backKeyTrg |= _KEY_DIR_SOFT1;
				check_flag = 1;
			}

			if ( check_flag == 0 )
			{

				// A game_end_flg of 0 with back enabled moves to 1 and holds input through
				// joy_wait. A value above 2 other than 5 moves to 4, and in phase 7 the key work
				// and the cursor are reset as well.
				if ( gameLibWork.game_end_flg == 0 && back_enable_flg != 0 )
				{
					gameLibWork.game_end_flg = 1;
					gameLibWork.joy_wait = 3;	//３フレーム放置
				}
				else if ( gameLibWork.game_end_flg > 2 && gameLibWork.game_end_flg != 5 )
				{
					gameLibWork.game_end_flg = 4;
					if ( gameLibWork.gamPha == 7 )
					{
						sys_key_work_init();
						check_dem_key_csr_pos_set( gameLibWork.selNum, -1 );
					}
				}
			}
		}
		// Set on every call so that _key_make can confirm the back trigger through backKeyOnFlg.
		backKeyPadFlg = 1;
	}

	//=============================================================================
	public void onKeyEventMenu(
)
	{
		// Moves a pending menu request into menuKeyTrg and clears it, so _key_make reports it
		// once.
		if ( shared_data.menuKeyChk != 0 )
		{
			menuKeyTrg |= shared_data.menuKeyChk;
			//再度リクエスト生成時に初期化
			shared_data.menuKeyChk = 0;
		}
	}

	//=============================================================================
	public void drag_area_init()
	{
		int i;

		// Empties all three drag slots: positions and drag_idx become -1; flags, mode, time, area
		// count and sub distances become 0; drag_wait becomes 5.
		for ( i = 0; i < 3; i++ )
		{
			drag_set_flg[i] = 0;
			drag_reset_flg[i] = 0;
			drag_start_x[i] = -1;
			drag_start_y[i] = -1;
			drag_end_x[i] = -1;
			drag_end_y[i] = -1;
			drag_idx[i] = -1;
			drag_mode[i] = 0;
			drag_time[i] = 0;
			drag_key_area_max[i] = 0;
			drag_wait[i] = 5;
			drag_sub_dist_x[i] = 0;
			drag_sub_dist_y[i] = 0;
		}
	}

	//=============================================================================
	public void drag_area_reset()
	{
		int i;

		// Only marks the slots; drag_area_clr does the clearing, and a drag_area_set between the
		// two calls removes the mark, so that slot survives.
		for ( i = 0; i < 3; i++ )
		{
			drag_reset_flg[i] = 1;
		}
	}

	//=============================================================================
	//drag指を初期化してしまう
	//再度drag_area_setで再生成必要
	//SPが使用する
	public void drag_area_clr()
	{
		int i;
		for ( i = 0; i < 3; i++ )
		{
			// Clears only slots that are both set and marked for reset; unlike drag_area_init, it
			// leaves drag_reset_flg at 1.
			if ( drag_set_flg[i] == 1 && drag_reset_flg[i] == 1 )
			{
				drag_set_flg[i] = 0;
				drag_start_x[i] = -1;
				drag_start_y[i] = -1;
				drag_end_x[i] = -1;
				drag_end_y[i] = -1;
				drag_idx[i] = -1;
				drag_mode[i] = 0;
				drag_time[i] = 0;
				drag_key_area_max[i] = 0;
				drag_wait[i] = 5;
				drag_sub_dist_x[i] = 0;
				drag_sub_dist_y[i] = 0;
			}
		}
	}

	//=============================================================================
	public void drag_ctrl_wait_set( int drag_id, int wait )
	{
		// drag_id indexes the slot arrays, which every loop over the slots walks as 0..2.
		drag_wait[drag_id] = wait;
	}

	//=============================================================================
	public void drag_ctrl_start_pos_set( int drag_id, int ofx, int ofy )
	{
		int i;
		int x;
		int y;
		int wh;
		int ht;

		// Only a drag already under way (start_x not -1) is moved. It looks for a touch that went
		// down in this call, meaning its current x is set and its last x is -1.
		if ( drag_start_x[drag_id] != -1 )
		{
			x = drag_area_x[drag_id];
			y = drag_area_y[drag_id];
			wh = drag_area_wh[drag_id];
			ht = drag_area_ht[drag_id];
			for ( i = 0; i < 3; i++ )
			{
				if ( touch_pos_x[i] != -1 && last_touch_pos_x[i] == -1 )
				{
					// The combined test accepts only the touch index already stored in drag_idx,
					// and only when that touch lies strictly inside the slot's first area
					// rectangle.
					if ( ( drag_idx[drag_id] == -1 || drag_idx[drag_id] == i )
					     && ( drag_idx[drag_id] != -1 && ( touch_pos_x[i] > x && touch_pos_x[i] < x + wh && touch_pos_y[i] > y && touch_pos_y[i] < y + ht ) ) )
					{
						break;
					}
				}
			}
			// i stays 3 when no touch matched, and then nothing changes.
			if ( i < 3 )
			{
				drag_start_x[drag_id] = touch_pos_x[i] + ofx;
				drag_start_y[drag_id] = touch_pos_y[i] + ofy;
				drag_sub_dist_x[drag_id] = drag_sub_dist_y[drag_id] = 0;
				// When the offset moves the start point by a get_distance of 5 or more, drag_mode
				// becomes 1 and drag_sub_dist keeps the offset's absolute values; a smaller offset
				// leaves drag_mode unchanged and the sub distances at 0.
				if ( ofx != 0 || ofy != 0 )
				{
					if ( get_distance( drag_start_x[drag_id], drag_start_y[drag_id], touch_pos_x[i], touch_pos_y[i] ) >= 5 )
					{
						drag_mode[drag_id] = 1;
						drag_sub_dist_x[drag_id] = ofx;
						if ( drag_sub_dist_x[drag_id] < 0 )
						{
							drag_sub_dist_x[drag_id] *= -1;
						}
						drag_sub_dist_y[drag_id] = ofy;
						if ( drag_sub_dist_y[drag_id] < 0 )
						{
							drag_sub_dist_y[drag_id] *= -1;
						}
					}
				}
			}
		}
	}

	//=============================================================================
	public void drag_area_set( int drag_id, int x, int y, int wh, int ht, int key_area_ofx, int key_area_ofy, int key_area_max, int key_area_xlen, int key_area_width, int key_area_height, int key_area_addx, int key_area_addy )
	{
		// Passes the same rectangle for both the first and the second area.
		drag_area_set_sub( drag_id, x, y, wh, ht, x, y, wh, ht, key_area_ofx, key_area_ofy, key_area_max, key_area_xlen, key_area_width, key_area_height, key_area_addx, key_area_addy );
	}

	//=============================================================================
	public void drag_area_set_sub( int drag_id, int x, int y, int wh, int ht, int x2, int y2, int wh2, int ht2, int key_area_ofx, int key_area_ofy, int key_area_max, int key_area_xlen, int key_area_width, int key_area_height, int key_area_addx, int key_area_addy )
	{
		// Marks the slot as set and clears any pending reset, so a following drag_area_clr keeps
		// it; screen_ofx and screen_ofy shift both areas' positions but not their sizes.
		drag_set_flg[drag_id] = 1;
		drag_reset_flg[drag_id] = 0;
		drag_area_x[drag_id] = x + screen_ofx;
		drag_area_y[drag_id] = y + screen_ofy;
		drag_area_wh[drag_id] = wh;
		drag_area_ht[drag_id] = ht;
		drag_area_x2[drag_id] = x2 + screen_ofx;
		drag_area_y2[drag_id] = y2 + screen_ofy;
		drag_area_wh2[drag_id] = wh2;
		drag_area_ht2[drag_id] = ht2;
		drag_key_area_max[drag_id] = key_area_max;
		drag_key_area_xlen[drag_id] = key_area_xlen;
		drag_key_area_addx[drag_id] = key_area_addx;
		drag_key_area_addy[drag_id] = key_area_addy;
		drag_key_area_width[drag_id] = key_area_width;
		drag_key_area_height[drag_id] = key_area_height;
		drag_key_area_ofx[drag_id] = key_area_ofx;
		drag_key_area_ofy[drag_id] = key_area_ofy;
	}
}
