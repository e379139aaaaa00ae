/*
 * Handles swapping between two controlled characters, linking an NPC to the player, measuring
 * distance and overlap between characters, and checking where a character may move or what it
 * faces. mov_hit_chk samples two or three corners of the character's box at the destination
 * through move_point_tbl. It combines map attributes, per-corner heights, other characters and
 * special tiles into one attribute value, which callers compare against the app.atrWlk thresholds.
 * talk_chk_sub samples points ahead of a character and collects warp, floor and other tile events,
 * or characters. It then keeps the candidate whose centre is nearest and filters it by kind. All
 * state is shared through the GameLib object, mainly the scr_hensu array and the per-character
 * gchr_* arrays indexed by character number.
 */
using UnityEngine;

public partial class gameSystem {

	/**
	 * 操作キャラの入れ替え
	 *
	 * @param app
	 * @return void
	 */
	private void ply_main_chg( gameSystem.GameLib app )
	{
		int		i;
		int		old_x, old_y;
		int		old_muki;
		// chr_no is read through the outgoing plyIdx before plyIdx changes. It only chooses
		// whether slot 3718 or 3719 receives the current HP, and only when it is 0 or 1.
		int		chr_no	= app.scr_hensu[ 269 + app.plyIdx ];

		// A nonzero scr_hensu[305] turns the whole swap into a no-op.
		if( app.scr_hensu[ 305 ] != 0 )
			return;

		// While continue_flg is 0 and the two stored values at 3730 and 3731 differ, the method
		// only sets gamPha and continue_flg and returns. The swap itself happens on a later call,
		// once continue_flg is nonzero.
		if( app.continue_flg == 0 && app.scr_hensu[ 3730 ] != app.scr_hensu[ 3731 ] )
		{
			app.gamPha			= KEY_DIR_SC_UP;
			app.continue_flg	= 2;
			return;
		}

		// Packs the low 6 bits of scr_hensu[299], shifted left by 2, with scr_hensu[300] into the
		// outgoing character's slot. For example, 299 = 5 and 300 = 2 give (5 << 2) | 2 = 22.
		app.scr_hensu[ 3730 + app.plyIdx ]	= (short)( ( ( app.scr_hensu[ 299 ] & 63 ) << 2 ) | app.scr_hensu[ 300 ] );
		if( chr_no >= 0 && chr_no < 2 )
			app.scr_hensu[ 3718 + chr_no ]	= app.gchr_hp[ app.plyIdx ];
		// The outgoing character's position is saved into 3714/3716 + plyIdx. These saved pairs
		// are the positions the scroll-area test at the end of the method reads.
		app.scr_hensu[ 3714 + app.plyIdx ]	= app.gchr_object_x[ app.plyIdx ];
		app.scr_hensu[ 3716 + app.plyIdx ]	= app.gchr_object_y[ app.plyIdx ];

		// If the two characters' packed values still differ after the save, the swap also becomes
		// a map warp. worpMap takes the sub character's value, and both continue_flg and
		// ply_chg_flg are raised.
		if( app.scr_hensu[ 3730 ] != app.scr_hensu[ 3731 ] )
		{
			app.scr_hensu[ 6 ]		= 6;
			app.worpMap				= app.scr_hensu[ 3730 + app.ply_sub_num ];
			app.continue_flg		= 2;
			app.ply_chg_flg			= 1;
			app.ply_sub_mov_flg		= 0;
		}

		// With bit 2 of scr_hensu[3700] clear, characters 0 and 1 exchange positions. Each value
		// is written to gchr_x/y, gchr_object_x/y and gchr_old_x/y, so all three coordinate sets
		// agree after the swap.
		if( ( app.scr_hensu[ 3700 ] & 2 ) == 0 )
		{
			// 二人の位置と向きを入れ替える
			old_x	= app.gchr_object_x[ 0 ];
			old_y	= app.gchr_object_y[ 0 ];
			app.gchr_x[ 0 ]	= app.gchr_object_x[ 0 ]	= app.gchr_old_x[ 0 ]	= app.gchr_object_x[ 1 ];
			app.gchr_y[ 0 ]	= app.gchr_object_y[ 0 ]	= app.gchr_old_y[ 0 ]	= app.gchr_object_y[ 1 ];
			app.gchr_x[ 1 ]	= app.gchr_object_x[ 1 ]	= app.gchr_old_x[ 1 ]	= (short)old_x;
			app.gchr_y[ 1 ]	= app.gchr_object_y[ 1 ]	= app.gchr_old_y[ 1 ]	= (short)old_y;

			// Facing is swapped between plyIdx and ply_sub_num, both muki and move_muki. At this
			// point both still hold their pre-swap values.
			old_muki	= app.gchr_muki[ app.plyIdx ];
			app.gchr_muki[ app.plyIdx ]			= app.gchr_move_muki[ app.plyIdx ]		= app.gchr_muki[ app.ply_sub_num ];
			app.gchr_muki[ app.ply_sub_num ]	= app.gchr_move_muki[ app.ply_sub_num ]	= (sbyte)old_muki;
			chr_height_set( app, app.ply_sub_num );

			// Slot 0's ply_fmov values are rebuilt from the new position in 16.16 fixed point. For
			// example, gchr_x 40 becomes 40 * 65536 = 2621440.
			app.ply_fmov_x[ 0 ]		= app.gchr_x[ 0 ] * 65536;
			app.ply_fmov_y[ 0 ]		= app.gchr_y[ 0 ] * 65536;
			app.ply_fmov_muki[ 0 ]	= app.gchr_muki[ 0 ];
		}
		else
		{
			app.gchr_muki[ app.plyIdx ]	= 3;
		}

		// This runs before ply_sub_num is reassigned, so it resets the speed of the character that
		// was the sub before the swap. The new speed is one step of USER_KEY_BUTTON_MAX /
		// cel_move_cnt.
		app.gchr_spd[ app.ply_sub_num ]	= (short)( USER_KEY_BUTTON_MAX / cel_move_cnt );
		// ply_sub_num takes the old scr_hensu[3701], and 3701 toggles through (v + 1) & 1. For
		// example, 3701 = 0 gives ply_sub_num 0 and 3701 = 1, and plyIdx becomes 1 below.
		app.ply_sub_num				= (sbyte)app.scr_hensu[ 3701 ];
		app.scr_hensu[ 3701 ]		= (short)( ( app.scr_hensu[ 3701 ] + 1 ) & 1 );

		// With scr_hensu[290] at 0, only slot 291 is kept, and it holds the new active index.
		// Otherwise the two slots 291 and 292 are maintained by the loop.
		if( app.scr_hensu[ 290 ] == 0 )
		{
			app.scr_hensu[ 291 ]	= app.scr_hensu[ 3701 ];
		}
		else
		{
			int		slot	= -1;

			// The loop remembers which slot holds ply_sub_num. It breaks early if a slot already
			// holds the new active index, which leaves i below 2 so nothing is written.
			for( i = 0; i < 2; i++ )
			{
				if( app.scr_hensu[ 291 + i ] == app.ply_sub_num )
					slot	= i;
				else if( app.scr_hensu[ 291 + i ] == app.scr_hensu[ 3701 ] )
					break;
			}
			// When neither slot holds the new index, it replaces the slot that held the previous
			// one. If no slot matched, slot 291 is used.
			if( i == 2 )
			{
				if( slot == -1 )
					slot	= 0;
				app.scr_hensu[ 291 + slot ]	= app.scr_hensu[ 3701 ];
			}
		}

		// The view switches to the new active index before plyIdx is updated. The magic, hit and
		// jump counters are then cleared, so no state carries over from the previous character.
		gctrl_char_view_change( app, app.scr_hensu[ 3701 ] );
		app.cptDrw		|= 2;
		app.plyIdx		= (sbyte)app.scr_hensu[ 3701 ];
		app.mag_atk_cnt	= 0;
		app.not_mag_cnt	= 0;
		app.ply_hit_mst	= 0;
		app.ply_jmp_cnt	= 0;

		// どちらかが画面外ならスクロールを初期化
		if( scroll_area_chk( app, app.scr_hensu[ 3714 ], app.scr_hensu[ 3716 ] ) == 0 || scroll_area_chk( app, app.scr_hensu[ 3715 ], app.scr_hensu[ 3717 ] ) == 0 )
			app.next_sroll_init	= 3;
	}

	private int scroll_area_chk( gameSystem.GameLib app, int x, int y )
	{
		// The rectangle is half-open on both axes. A point exactly at scr_max_x or scr_max_y
		// counts as outside and returns 0.
		if( x >= app.scr_min_x && x < app.scr_max_x && y >= app.scr_min_y && y < app.scr_max_y )
			return 1;
		return 0;
	}

	private void ply_trace( gameSystem.GameLib app )
	{
	}

	private void ply_npc_init( gameSystem.GameLib app )
	{
		// A ply_npc_num of 0 means no NPC. ply_npc_get and ply_npc_chk both report none until it
		// is set to a positive value.
		app.ply_npc_num		= 0;
		app.ply_npc_img		= 0;
		app.ply_npc_muki	= 3;
	}

	private int ply_npc_get( gameSystem.GameLib app )
	{
		int		npc	= 0;

		// Returns the NPC number only when scr_hensu[3705] is positive and equals ply_npc_img, and
		// ply_npc_num is positive; otherwise it returns 0.
		if( app.scr_hensu[ 3705 ] > 0 && app.ply_npc_num > 0 && app.scr_hensu[ 3705 ] == app.ply_npc_img )
			npc	= app.ply_npc_num;
		return npc;
	}

	private int ply_npc_chk( gameSystem.GameLib app )
	{
		int		ret	= 0;

		// Uses the same three conditions as ply_npc_get, but answers 1 or 0 instead of the NPC
		// number.
		if( app.scr_hensu[ 3705 ] > 0 && app.ply_npc_num > 0 && app.scr_hensu[ 3705 ] == app.ply_npc_img )
			ret	= 1;
		return ret;
	}

	private int ply_npc_act_chk( gameSystem.GameLib app )
	{
		int		ret	= 0;
		int		npc	= ply_npc_get( app );

		if( npc > 0 )
		{
			// An NPC counts as able to act when bit 2 of scr_hensu[3700] is clear, or when
			// character 0 is the active one.
			if( ( app.scr_hensu[ 3700 ] & 2 ) == 0 || app.plyIdx == 0 )
				ret	= 1;
		}
		return ret;
	}

	/**
	 * キャラ同士の中心間の距離
	 */
	private int chr_dis_get( gameSystem.GameLib app, int num1, int num2, int mod )
	{
		// Centres use the object position plus half the attribute size, with integer division, so
		// a width of 15 gives an offset of 7. mod 0 selects sub_dis_get; any other value selects
		// sub_dis_get_light.
		int		cen_x	= app.gchr_object_x[ num1 ] + app.gchr_atr_size_x[ num1 ] / 2;
		int		cen_y	= app.gchr_object_y[ num1 ] + app.gchr_atr_size_y[ num1 ] / 2;
		int		trg_x	= app.gchr_object_x[ num2 ] + app.gchr_atr_size_x[ num2 ] / 2;
		int		trg_y	= app.gchr_object_y[ num2 ] + app.gchr_atr_size_y[ num2 ] / 2;
		int		dis;

		if( mod == 0 )
			dis	= sub_dis_get( app, cen_x, cen_y, trg_x, trg_y );
		else
			dis	= sub_dis_get_light( app, cen_x, cen_y, trg_x, trg_y );
		return dis;
	}

	/**
	 * 指定方向に広げた範囲に対象キャラが入っているか
	 */
	private int chr_wid_range_chk( gameSystem.GameLib app, int num, int trg, int vec, int siz )
	{
		// The box uses gchr_x/gchr_y, not the object position, with inclusive right and bottom
		// edges at x + size - 1.
		int		left	= app.gchr_x[ num ];
		int		top		= app.gchr_y[ num ];
		int		right	= app.gchr_x[ num ] + ( app.gchr_atr_size_x[ num ] - 1 );
		int		bottom	= app.gchr_y[ num ] + ( app.gchr_atr_size_y[ num ] - 1 );
		int		trg_left, trg_top, trg_right, trg_bottom;

		// vec 0 widens the right edge, 1 the top, 2 the left and 3 the bottom. Values 4 to 7 widen
		// two edges, and any other value widens all four.
		switch( vec )
		{
		case	0:	right	+= siz;					break;
		case	1:	top		-= siz;					break;
		case	2:	left	-= siz;					break;
		case	3:	bottom	+= siz;					break;
		case	4:	right	+= siz;	top		-= siz;	break;
		case	5:	left	-= siz;	top		-= siz;	break;
		case	6:	left	-= siz;	bottom	+= siz;	break;
		case	7:	right	+= siz;	bottom	+= siz;	break;
		default:
			left	-= siz;
			top		-= siz;
			right	+= siz;
			bottom	+= siz;
			break;
		}

		trg_left	= app.gchr_x[ trg ];
		trg_top		= app.gchr_y[ trg ];
		trg_right	= app.gchr_x[ trg ] + ( app.gchr_atr_size_x[ trg ] - 1 );
		trg_bottom	= app.gchr_y[ trg ] + ( app.gchr_atr_size_y[ trg ] - 1 );

		// The comparisons are strict, so overlapping by a single pixel is not enough. For example,
		// num spans x 0..15 and trg spans 16..31 with vec 0: siz 1 gives right 16 > 16, which is
		// false, while siz 2 gives 17 > 16 (the vertical test must also pass).
		if( left < trg_right && right > trg_left && top < trg_bottom && bottom > trg_top )
			return 1;
		return 0;
	}

	/**
	 * 移動先のあたりチェック
	 */
	private int mov_hit_chk( gameSystem.GameLib app, int num, short x, short y, sbyte vec, int mod )
	{
		int		i;
		int		chk_x, chk_y;
		int		old_x, old_y;
		int		point_cnt;
		int		cell_x, cell_y;
		int		size_x, size_y;
		int		free_height;
		int		atr;
		int		height;
		int		hit_chr;
		int[]	point_atr		= new int[3];
		int[]	point_height	= new int[3];

		// Characters with gchr_move_type 5 skip every check and get 0.
		if( app.gchr_move_type[ num ] == 5 )
			return 0;

		// Cardinal directions (vec 0 to 3) test two corners and diagonals test three, taken from
		// move_point_tbl[vec]. Point code 0 is the (x, y) corner, 1 adds the width, 2 adds the
		// height and 3 adds both.
		point_cnt	= 2;
		if( vec >= 4 )
			point_cnt	= 3;
		// Sizes are reduced by one so corner offsets land on the last pixel inside the box. For
		// example, a width of 16 at x 32 tests x 32 and 47.
		size_x		= app.gchr_atr_size_x[ num ] - 1;
		size_y		= app.gchr_atr_size_y[ num ] - 1;
		atr			= 0;
		free_height	= 0;
		if( app.gchr_move_type[ num ] == 11 )
			free_height	= 1;

		for( i = 0; i < point_cnt; i++ )
		{
			chk_x	= x;
			chk_y	= y;
			// old_x/old_y are the same corner at the current object position. They are used for
			// the descending-step re-read and for the hedge and L checks.
			old_x	= app.gchr_object_x[ num ];
			old_y	= app.gchr_object_y[ num ];
			switch( move_point_tbl[ vec ][ i ] )
			{
			case	1:
				chk_x	+= size_x;
				old_x	+= size_x;
				break;
			case	2:
				chk_y	+= size_y;
				old_y	+= size_y;
				break;
			case	3:
				chk_x	+= size_x;
				chk_y	+= size_y;
				old_x	+= size_x;
				old_y	+= size_y;
				break;
			}

			// Negative coordinates are tested explicitly because C# integer division truncates
			// toward zero: -1 would otherwise land in cell 0. Off-map corners end the scan with
			// atrWlk[1].
			cell_x	= chk_x / USER_KEY_BUTTON_MAX;
			cell_y	= chk_y / USER_KEY_BUTTON_MAX;
			if( chk_x < 0 || chk_y < 0 || map_over_chk( app, num, cell_x, cell_y ) )
			{
				atr	= app.atrWlk[ 1 ];
				break;
			}

			// base_atr is copied from app.map_hit_base right after map_hit_get, and copied again
			// after the second call at the old corner below.
			atr	= point_atr[ i ]	= map_hit_get( app, num, cell_x, cell_y );
			int		base_atr	= app.map_hit_base;

			// 高さチェック
			height				= app.map_dat_height[ cell_x ][ cell_y ] & KEY_DIR_1;
			point_height[ i ]	= app.gchr_height[ num ][ move_point_tbl[ vec ][ i ] ];
			// When the corner's stored height differs from the tile's height (unless the move type
			// is 11), the difference is stored minus tile. If it is negative, the attribute is
			// re-read at the old corner and the difference is made positive. Anything other than a
			// difference of 1 that passes toti_kaidan_chk yields atrWlk[1]; an accepted step
			// adopts the tile's height. For example, stored 2 and tile 1 checks the destination,
			// while stored 1 and tile 2 checks the old corner.
			if( point_height[ i ] != height && free_height == 0 )
			{
				height	= point_height[ i ] - height;
				if( height < 0 )
				{
					point_atr[ i ]	= map_hit_get( app, num, old_x / USER_KEY_BUTTON_MAX, old_y / USER_KEY_BUTTON_MAX );
					base_atr		= app.map_hit_base;
					height			*= -1;
				}
				if( height != 1 || !toti_kaidan_chk( app, point_atr[ i ] ) )
				{
					atr			= app.atrWlk[ 1 ];
					base_atr	= atr;
				}
				else
				{
					point_height[ i ]	= app.map_dat_height[ cell_x ][ cell_y ] & KEY_DIR_1;
				}
			}

			// Character type 4 stops at the first corner whose attribute or base attribute is
			// below atrWlk[KEY_DIR_9], and marks it with bit 8192.
			if( app.gchr_char_type[ num ] == 4 )
			{
				if( atr < app.atrWlk[ KEY_DIR_9 ] || base_atr < app.atrWlk[ KEY_DIR_9 ] )
				{
					atr	|= 8192;
					break;
				}
			}

			if( atr > app.atrWlk[ KEY_DIR_8 ] )
			{
				// hedge_max is atrWlk[11] when it is nonzero. Otherwise it is the first nonzero
				// value of atrWlk[10] and then atrWlk[9]. For example, 0, 0 and 40 give 40.
				int		hedge_max	= app.atrWlk[ 11 ];

				if( hedge_max == 0 )
				{
					for( int k = 10; hedge_max == 0 && k > 8; k-- )
						hedge_max	= app.atrWlk[ k ];
				}
				// The hedge, L and blk tests are tried in that order. Each runs only when its
				// atrCnt counter is positive, and only a negative result changes atr.
				if( atr <= hedge_max && app.atrCnt_hedge_hit > 0 )
				{
					if( hedge_hit_chk( app, atr, move_point_tbl[ vec ][ i ], old_x, old_y, chk_x, chk_y, cell_x, cell_y ) < 0 )
						atr	&= 8192;
				}
				else if( atr <= app.atrWlk[ KEY_DIR_1 ] && app.atrCnt_L_hit > 0 )
				{
					if( L_hit_chk( app, atr, move_point_tbl[ vec ][ i ], old_x, old_y, chk_x, chk_y, cell_x, cell_y ) < 0 )
						atr	&= 8192;
				}
				else if( atr <= app.atrWlk[ KEY_DIR_5 ] && app.atrCnt_blk_hit > 0 && blk_hit_chk( app, atr, move_point_tbl[ vec ][ i ], x, y, size_x, size_y, cell_x, cell_y ) < 0 )
				{
					atr	&= 8192;
				}
			}

			// A blocking attribute or bit 8192 ends the scan. For character type 0 on the first
			// corner of a cardinal move, the second corner is then probed: a character there sets
			// ply_hit_mst and atr becomes exactly 8192. Otherwise, a zero from
			// gctrl_ex_worp_hit_chk adds bit 8192.
			if( atr >= app.atrWlk[ 1 ] || ( atr & 8192 ) != 0 )
			{
				if( app.gchr_char_type[ num ] == 0 && ( atr & 8192 ) == 0 && i == 0 && vec <= 3 )
				{
					chk_x	= x;
					chk_y	= y;
					switch( move_point_tbl[ vec ][ 1 ] )
					{
					case	1:
						chk_x	+= size_x;
						break;
					case	2:
						chk_y	+= size_y;
						break;
					case	3:
						chk_x	+= size_x;
						chk_y	+= size_y;
						break;
					}
					if( chr_hit_chk( app, num, (short)chk_x, (short)chk_y, 0 ) > 0 )
					{
						app.ply_hit_mst	= 1;
						atr				= 8192;
					}
					else if( gctrl_ex_worp_hit_chk( app, num, (short)chk_x, (short)chk_y ) == 0 )
					{
						atr	|= 8192;
					}
				}
				break;
			}

			// クモの巣
			if( app.gchr_char_type[ num ] == 1 && app.gchr_move_type[ num ] != 9 && app.atrWlk[ KEY_DIR_7 ] <= atr && app.atrWlk[ 3 ] > 0 && atr <= app.atrWlk[ 3 ] )
			{
				// For type-1 characters not of move type 9, attributes from atrWlk[KEY_DIR_7] up
				// to a positive atrWlk[3] block. A cobweb at that cell whose ptn is already set
				// returns atrWlk[KEY_DIR_9] at once, skipping the height commit. Otherwise, when
				// gchr_spc is 0, the cobweb's ptn is loaded from ptn_mem.
				atr	= app.atrWlk[ 1 ];
				gameSystem.COBWEB_TCB	cobweb	= pos_cobweb_tcb_get( app, cell_x * USER_KEY_BUTTON_MAX, cell_y * USER_KEY_BUTTON_MAX );
				if( cobweb != null && cobweb.ptn_mem != -1 )
				{
					if( cobweb.ptn != -1 )
						return app.atrWlk[ KEY_DIR_9 ];
					if( app.gchr_spc[ num ] == 0 )
						cobweb.ptn	= cobweb.ptn_mem;
				}
				break;
			}

			// Mode 2 of chr_hit_chk yields an index of 0 or more when a character occupies the
			// point. Only the controlled character bumping a type-1 character sets ply_hit_mst.
			if( ( hit_chr = chr_hit_chk( app, num, (short)chk_x, (short)chk_y, 2 ) ) >= 0 )
			{
				if( num == app.plyIdx && app.gchr_char_type[ hit_chr ] == 1 )
					app.ply_hit_mst	= 1;
				atr	|= 8192;
				break;
			}

			if( gctrl_ex_worp_hit_chk( app, num, (short)chk_x, (short)chk_y ) == 0 )
			{
				atr	|= 8192;
				break;
			}
		}

		// Only a result below atrWlk[1] without bit 8192 reaches the height logic. If the first
		// corner and another corner are both at or above atrWlk[KEY_DIR_9] but at different
		// heights, the method returns 63.
		if( atr < app.atrWlk[ 1 ] && ( atr & 8192 ) == 0 )
		{
			for( i = 1; i < point_cnt; i++ )
			{
				if( point_atr[ 0 ] >= app.atrWlk[ KEY_DIR_9 ] && point_atr[ i ] >= app.atrWlk[ KEY_DIR_9 ] && point_height[ 0 ] != point_height[ i ] )
					return 63;
			}
			// mod 0 commits the per-corner heights, including heights adopted on a one-step climb.
			// Other mod values only test.
			if( mod == 0 )
			{
				for( i = 0; i < point_cnt; i++ )
					app.gchr_height[ num ][ move_point_tbl[ vec ][ i ] ] = (sbyte)point_height[ i ];
			}
		}
		// Bit 16384 is cleared from every result that reaches this line.
		return atr & ~16384;
	}

	private void gchr_hig_get( gameSystem.GameLib app, int num, short x, short y )
	{
		int		i;
		// All four corner heights take the height of the single cell containing (x, y).
		sbyte	height	= (sbyte)( app.map_dat_height[ x / USER_KEY_BUTTON_MAX ][ y / USER_KEY_BUTTON_MAX ] & KEY_DIR_1 );

		for( i = 0; i < 4; i++ )
			app.gchr_height[ num ][ i ]	= height;
	}

	private int talk_chk( gameSystem.GameLib app, int num, short x, short y, sbyte vec, int mode )
	{
		// Calls talk_chk_sub with not_chk and dist both -1. The event position is copied into the
		// per-character fall slots only for characters 0 and 1, only when mode is not 99, and only
		// for a positive result.
		int		ret	= talk_chk_sub( app, num, x, y, vec, mode, -1, -1 );

		if( mode != 99 && ret > 0 && num < 2 )
		{
			app.chr_eve_pos_fall_x[ num ]	= app.chr_eve_pos_x;
			app.chr_eve_pos_fall_y[ num ]	= app.chr_eve_pos_y;
		}
		return ret;
	}

	/**
	 * 目の前の話しかけ対象・ワープ・床イベントを探す
	 */
	private int talk_chk_sub( gameSystem.GameLib app, int num, short x, short y, sbyte vec, int mode, int not_chk, int dist )
	{
		int		i;
		int		hit_kind;
		int		chk_x, chk_y;
		int		tgt_x, tgt_y, tgt_w, tgt_h;
		int		found;
		int		pos_cnt;
		int		cell_x, cell_y;
		int		cen_x	= 0;
		int		cen_y	= 0;
		int		size_x, size_y;
		int		worp_cnt;
		int		floor_cnt;
		int		efe_flg;
		int		hit_flg;
		int		flo_dis;
		int		min_dis;
		int		dis;
		int		point_cnt;
		int		point;
		int		eve_x, eve_y;
		int		key_flg	= 0;
		// Each hit_tbl row holds found, x, y and kind. Tile hits store cell indices with kind 0.
		// Character hits store pixel coordinates with kind 1, or kind 2 when the character equals
		// worp_chr_idx. point_tbl records the point codes of accepted warp hits in order.
		int[][]	hit_tbl		= new int[4][];
		sbyte[]	point_tbl	= new sbyte[4];

		for( i = 0; i < 4; i++ )
			hit_tbl[ i ]	= new int[4];

		eve_x		= 0;
		eve_y		= 0;
		size_x		= app.gchr_atr_size_x[ num ] - 1;
		size_y		= app.gchr_atr_size_y[ num ] - 1;
		efe_flg		= 0;
		pos_cnt		= 0;
		floor_cnt	= 0;
		worp_cnt	= 0;
		hit_flg		= 0;
		flo_dis		= -1;
		point_cnt	= 2;

		// The key bits are removed from mode and kept in key_flg for gctrl_chr_idx_search, so the
		// comparisons that follow see the bare mode value.
		if( ( mode & SYS_KEY_BUTTON_ON ) != 0 )
		{
			mode	&= ~SYS_KEY_BUTTON_ON;
			key_flg	= SYS_KEY_BUTTON_ON;
		}
		if( ( mode & SYS_KEY_BUTTON_OFF ) != 0 )
		{
			mode	&= ~SYS_KEY_BUTTON_OFF;
			key_flg	|= SYS_KEY_BUTTON_OFF;
		}

		// Mode 1 looks one step ahead by moving the probe origin by gchr_spd in direction vec.
		if( mode == 1 )
		{
			x	= muki_pos_get2( app, 0, x, vec, app.gchr_spd[ num ] );
			y	= muki_pos_get2( app, 1, y, vec, app.gchr_spd[ num ] );
		}
		if( num == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0 )
			efe_flg	= 1;

		// Mode 3 or higher, including 99, gchr_flg bit 32768, or the player effect all switch to
		// four points from move_point_tbl2. vec is reduced to the facing's low two bits, and
		// flo_dis is taken from mov_flo_dis_chk.
		if( mode >= 3 || ( app.gchr_flg[ num ] & 32768 ) != 0 || efe_flg != 0 )
		{
			point_cnt	= 4;
			vec			= (sbyte)( app.gchr_muki[ num ] & 3 );
			flo_dis		= mov_flo_dis_chk( app, num, 0, 0 );
		}
		else if( vec >= 4 && mode != 0 )
		{
			// A diagonal vec with a nonzero mode uses three points.
			point_cnt	= 3;
		}

		for( i = 0; i < point_cnt; i++ )
		{
			chk_x				= x;
			chk_y				= y;
			hit_tbl[ i ][ 0 ]	= -1;
			point_tbl[ i ]		= 4;
			point	= ( point_cnt == 4 ) ? move_point_tbl2[ vec & 3 ][ i ] : move_point_tbl[ vec ][ i ];
			switch( point )
			{
			case	1:
				chk_x	+= size_x;
				break;
			case	2:
				chk_y	+= size_y;
				break;
			case	3:
				chk_x	+= size_x;
				chk_y	+= size_y;
				break;
			}

			// Points whose cell falls outside map_size are skipped, and their row stays at -1.
			cell_x	= chk_x / USER_KEY_BUTTON_MAX;
			cell_y	= chk_y / USER_KEY_BUTTON_MAX;
			if( cell_x < 0 || cell_x >= app.map_size_x || cell_y < 0 || cell_y >= app.map_size_y )
				continue;						// マップ外

			if( mode == 3 || mode == 99 )
			{
				found	= map_hit_get( app, num, cell_x, cell_y );
				if( found <= 0 )
					continue;
				// Tile attributes must lie from atrWlk[KEY_DIR_7] to atrWlk[7]. When atrWlk[7] is
				// 0, the upper bound is atrWlk[3] or atrWlk[5] instead.
				if( !( found >= app.atrWlk[ KEY_DIR_7 ] && found <= app.atrWlk[ 7 ] || app.atrWlk[ 7 ] == 0 && found >= app.atrWlk[ KEY_DIR_7 ] && ( found <= app.atrWlk[ 3 ] || found <= app.atrWlk[ 5 ] ) ) )
					continue;

				if( mode != 99 )
				{
					// Mode 99 measures from the passed x/y, while other modes use the character's
					// current gchr position. The centre is then lowered by a quarter of the
					// height. For example, a 16x16 box at (32, 48) has its centre at (40, 56) and
					// then 60.
					cen_x	= app.gchr_x[ num ] + ( size_x + 1 ) / 2;
					cen_y	= app.gchr_y[ num ] + ( size_y + 1 ) / 2;
				}
				else
				{
					cen_x	= x + ( size_x + 1 ) / 2;
					cen_y	= y + ( size_y + 1 ) / 2;
				}
				cen_y	+= ( size_y + 1 ) / 4;

				int		dis_x	= sub_dis_get2( app, cen_x, 0, cell_x * USER_KEY_BUTTON_MAX + KEY_DIR_18, 0 );
				int		dis_y	= sub_dis_get2( app, 0, cen_y, 0, cell_y * USER_KEY_BUTTON_MAX + KEY_DIR_18 );

				if( found <= app.atrWlk[ 3 ] )
				{
					// ワープ
					app.worp_on_flg	= 1;
					// A warp at the second point after a floor hit clears the first row. A
					// positive flo_dis ends the scan without recording the warp.
					if( i == 1 && floor_cnt > 0 )
						hit_tbl[ 0 ][ 0 ]	= -1;
					if( flo_dis > 0 )
						break;

					int		lim_x, lim_y;

					// While the controlled character is moving, the limits shrink by one step of
					// USER_KEY_BUTTON_MAX / cel_move_cnt. Once one warp is accepted, later warp
					// points are accepted regardless of distance.
					if( num < 2 && app.now_mov_flg > 0 )
					{
						lim_x	= KEY_DIR_18 - USER_KEY_BUTTON_MAX / cel_move_cnt;
						lim_y	= KEY_DIR_18 - USER_KEY_BUTTON_MAX / cel_move_cnt;
					}
					else
					{
						lim_x	= KEY_DIR_18;
						lim_y	= KEY_DIR_18;
					}

					if( dis_x <= lim_x && dis_y <= lim_y || worp_cnt > 0 )
					{
						point_tbl[ pos_cnt ]	= (sbyte)point;
						pos_cnt++;
						hit_tbl[ i ][ 0 ]	= found;
						hit_tbl[ i ][ 1 ]	= cell_x;
						hit_tbl[ i ][ 2 ]	= cell_y;
						hit_tbl[ i ][ 3 ]	= 0;
						hit_flg	= 1;
						worp_cnt++;
						// For the active character, a first warp found at a point other than the
						// first counts twice, so worp_cnt reaches 2 from a single hit.
						if( num == app.plyIdx && i > 0 && worp_cnt < 2 )
							worp_cnt++;
					}
				}
				else if( found <= app.atrWlk[ 5 ] )
				{
					// 床イベント
					if( i == 0 && point_cnt != 4 )
					{
						// A floor event at the first point of a two- or three-point scan restarts
						// the loop with four points: i becomes -1 and then 0. Later floor points
						// are kept only at i 0 or while a run continues. A gap resets floor_cnt,
						// and also clears hit_flg when no warp has been seen.
						if( vec >= 4 )
							vec	= (sbyte)( app.gchr_muki[ num ] & 3 );
						point_cnt	= 4;
						i			= -1;
					}
					else if( i == 0 || floor_cnt > 0 )
					{
						hit_tbl[ i ][ 0 ]	= found;
						hit_tbl[ i ][ 1 ]	= cell_x;
						hit_tbl[ i ][ 2 ]	= cell_y;
						hit_tbl[ i ][ 3 ]	= 0;
						hit_flg	= 1;
						floor_cnt++;
					}
					else
					{
						if( worp_cnt == 0 )
							hit_flg	= 0;
						floor_cnt	= 0;
					}
				}
				else if( found <= app.atrWlk[ 7 ] )
				{
					bool	in_range;

					// Mode 3 with warp_chk_flg uses a KEY_DIR_10 by KEY_DIR_26 window; otherwise
					// the window is KEY_DIR_2 square. The first in-range hit ends the scan.
					if( mode == 3 && warp_chk_flg != 0 )
						in_range	= ( dis_x <= KEY_DIR_10 && dis_y <= KEY_DIR_26 );
					else
						in_range	= ( dis_x <= KEY_DIR_2 && dis_y <= KEY_DIR_2 );

					if( in_range )
					{
						hit_tbl[ i ][ 0 ]	= found;
						hit_tbl[ i ][ 1 ]	= cell_x;
						hit_tbl[ i ][ 2 ]	= cell_y;
						hit_tbl[ i ][ 3 ]	= 0;
						hit_flg	= 1;
						break;
					}
				}
			}
			else
			{
				// worp_ret is reset before the search so that a value other than -1 afterwards
				// comes from this search.
				app.worp_ret	= -1;
				if( mode == 0 || ( app.map_data[ cell_x ][ cell_y ] & 8192 ) != 0 )
				{
					found	= gctrl_chr_idx_search( app, num, (short)chk_x, (short)chk_y, 128 | key_flg | mode );
					if( found != -1 )
					{
						bool	obj_type	= ( app.gchr_char_type[ found ] == 2 || app.gchr_char_type[ found ] == 9 || app.gchr_char_type[ found ] == 11 || app.gchr_char_type[ found ] == KEY_DIR_SC_UP || app.gchr_char_type[ found ] == KEY_DIR_1 );

						// Mode 0 accepts only the listed object types, and other modes accept only
						// the remaining types. Either way, chk_scr_area must hold for the found
						// character.
						if( ( mode != 0 && !obj_type || mode == 0 && obj_type ) && chk_scr_area( app, found, app.gchr_x[ found ], app.gchr_y[ found ], 0, 0 ) )
						{
							hit_flg				= 1;
							hit_tbl[ i ][ 3 ]	= 1;
							if( app.worp_ret != -1 && app.worp_chr_idx == found )
								hit_tbl[ i ][ 3 ]	= 2;
							hit_tbl[ i ][ 0 ]	= found;
							hit_tbl[ i ][ 1 ]	= chk_x;
							hit_tbl[ i ][ 2 ]	= chk_y;
						}
					}
				}
				else if( ( found = chr_hit_chk_sub( app, num, (short)chk_x, (short)chk_y, 0, 0, not_chk ) ) > 0 )
				{
					// chr_hit_chk_sub must return above 0 here, so character 0 is never taken on
					// this path.
					hit_flg				= 1;
					hit_tbl[ i ][ 3 ]	= 1;
					if( app.worp_ret != -1 && app.worp_chr_idx == found )
						hit_tbl[ i ][ 3 ]	= 2;
					hit_tbl[ i ][ 0 ]	= found;
					hit_tbl[ i ][ 1 ]	= chk_x;
					hit_tbl[ i ][ 2 ]	= chk_y;
				}
			}
		}

		// With no recorded hit, the method returns -1.
		if( hit_flg <= 0 )
			return -1;

		// 一番近いものを選ぶ
		min_dis		= dist;
		found		= -1;
		hit_kind	= -1;
		cen_x		= app.gchr_x[ num ] + app.gchr_atr_size_x[ num ] / 2;
		cen_y		= app.gchr_y[ num ] + app.gchr_atr_size_y[ num ] / 2;
		for( i = 0; i < point_cnt; i++ )
		{
			int		idx	= hit_tbl[ i ][ 0 ];

			if( idx == -1 )
				continue;

			if( mode == 99 || mode == 3 || hit_tbl[ i ][ 3 ] == 0 )
			{
				tgt_x	= hit_tbl[ i ][ 1 ] * USER_KEY_BUTTON_MAX;
				tgt_y	= hit_tbl[ i ][ 2 ] * USER_KEY_BUTTON_MAX;
				tgt_w	= USER_KEY_BUTTON_MAX;
				tgt_h	= USER_KEY_BUTTON_MAX;
			}
			else
			{
				tgt_x	= app.gchr_object_x[ idx ];
				tgt_y	= app.gchr_object_y[ idx ];
				tgt_w	= app.gchr_atr_size_x[ idx ];
				tgt_h	= app.gchr_atr_size_y[ idx ];
			}

			// When dist is -1, the limit becomes the distance at which the two boxes' centres
			// touch, from half of each size summed. A strict comparison keeps the earlier point on
			// ties and rejects a candidate exactly at the limit.
			if( min_dis == -1 )
				min_dis	= sub_dis_get( app, 0, 0, app.gchr_atr_size_x[ num ] / 2 + tgt_w / 2, app.gchr_atr_size_y[ num ] / 2 + tgt_h / 2 );

			dis	= sub_dis_get( app, cen_x, cen_y, tgt_x + tgt_w / 2, tgt_y + tgt_h / 2 );
			if( dis >= 0 && dis < min_dis )
			{
				min_dis		= dis;
				found		= idx;
				hit_kind	= hit_tbl[ i ][ 3 ];
				// Mode 3 publishes the chosen target's pixel corner. eve_x/eve_y are kept in every
				// mode for the cobweb check.
				if( mode == 3 )
				{
					app.chr_eve_pos_x	= (short)tgt_x;
					app.chr_eve_pos_y	= (short)tgt_y;
				}
				eve_x	= tgt_x;
				eve_y	= tgt_y;
			}
		}

		if( mode == 3 || mode == 99 )
		{
			if( found <= app.atrWlk[ 3 ] )
			{
				// A cobweb at the chosen warp position cancels the result with -1.
				if( cobweb_pos_chk( app, eve_x, eve_y ) != -1 )
					return -1;
				if( mode == 3 )
				{
					// Four or more warp counts put the event at the character itself. With two
					// recorded warp points, chr_ver_chk_tbl[first][second] selects one axis to
					// snap down to a cell boundary: the right or bottom edge's cell for cases 0
					// and 3, or the left or top for cases 2 and 1.
					if( worp_cnt >= 4 )
					{
						app.chr_eve_pos_x	= app.gchr_x[ num ];
						app.chr_eve_pos_y	= app.gchr_y[ num ];
					}
					else if( worp_cnt > 1 && point_tbl[ 0 ] < 4 && point_tbl[ 1 ] < 4 )
					{
						app.chr_eve_pos_x	= app.gchr_x[ num ];
						app.chr_eve_pos_y	= app.gchr_y[ num ];
						switch( chr_ver_chk_tbl[ point_tbl[ 0 ] ][ point_tbl[ 1 ] ] )
						{
						case	0:
							app.chr_eve_pos_x	= (short)( ( app.gchr_x[ num ] + size_x ) / USER_KEY_BUTTON_MAX * USER_KEY_BUTTON_MAX );
							break;
						case	1:
							app.chr_eve_pos_y	= (short)( app.gchr_y[ num ] / USER_KEY_BUTTON_MAX * USER_KEY_BUTTON_MAX );
							break;
						case	2:
							app.chr_eve_pos_x	= (short)( app.gchr_x[ num ] / USER_KEY_BUTTON_MAX * USER_KEY_BUTTON_MAX );
							break;
						case	3:
							app.chr_eve_pos_y	= (short)( ( app.gchr_y[ num ] + size_y ) / USER_KEY_BUTTON_MAX * USER_KEY_BUTTON_MAX );
							break;
						}
					}
				}
			}
			else if( found <= app.atrWlk[ 5 ] )
			{
				// Floor events need every one of the four points on floor when vec is 0 or 2, and
				// at least two points otherwise; fewer gives -1.
				if( vec == 2 || vec == 0 )
				{
					if( floor_cnt < 4 )
						found	= -1;
				}
				else if( floor_cnt < 2 )
				{
					found	= -1;
				}
			}
		}
		else if( found != -1 && hit_kind > 0 )
		{
			if( app.gchr_char_type[ found ] == 2 || app.gchr_char_type[ found ] == 9 || app.gchr_char_type[ found ] == 11 || app.gchr_char_type[ found ] == KEY_DIR_SC_UP || app.gchr_char_type[ found ] == KEY_DIR_1 )
			{
				// Touching an object of move type 5 sets bit 32768 on the active character, which
				// makes the next call scan four points. A kind-2 hit is dropped unless the
				// searcher's centre lies within the target's half-size on both axes.
				if( app.gchr_move_type[ found ] == 5 )
				{
					if( num == app.plyIdx )
						app.gchr_flg[ num ]	|= 32768;
				}
				else if( hit_kind == 2 )
				{
					int		half_x	= app.gchr_atr_size_x[ found ] / 2;
					int		half_y	= app.gchr_atr_size_y[ found ] / 2;
					int		diff_x	= cen_x - ( app.gchr_x[ found ] + half_x );
					int		diff_y	= cen_y - ( app.gchr_y[ found ] + half_y );

					if( diff_x < 0 )
						diff_x	*= -1;
					if( diff_y < 0 )
						diff_y	*= -1;
					if( diff_x > half_x || diff_y > half_y )
						found	= -1;
				}
			}
			else if( app.gchr_char_type[ found ] != 1 && min_dis > app.gchr_atr_size_x[ found ] + USER_KEY_BUTTON_MAX / cel_move_cnt / 2 && min_dis > app.gchr_atr_size_y[ found ] + USER_KEY_BUTTON_MAX / cel_move_cnt / 2 && app.gchr_weight[ found ] % 10 == 0 )
			{
				// Characters other than type 1 are also dropped when the distance exceeds each of
				// their sizes plus half a step, and gchr_weight % 10 is 0.
				found	= -1;
			}
		}
		return found;
	}

	private int map_floor_chk( gameSystem.GameLib app, int num, int x, int y, int vec, int flg )
	{
		int		i;
		int		chk_x, chk_y;
		int		floor_cnt	= 0;
		int		atr;
		int		size_x		= app.gchr_atr_size_x[ num ] - 1;
		int		size_y		= app.gchr_atr_size_y[ num ] - 1;

		// All four corners at (x, y) are read from map_data masked to 12 bits. Warp-range
		// attributes are skipped. flg 1 returns 1 once all four corners are floor, and flg 2
		// returns 1 at the first corner in the third range, unless atrWlk[7] read as a signed byte
		// is -1.
		for( i = 0; i < 4; i++ )
		{
			chk_x	= x;
			chk_y	= y;
			switch( move_point_tbl2[ vec & 3 ][ i ] )
			{
			case	1:
				chk_x	+= size_x;
				break;
			case	2:
				chk_y	+= size_y;
				break;
			case	3:
				chk_x	+= size_x;
				chk_y	+= size_y;
				break;
			}

			atr	= app.map_data[ chk_x / USER_KEY_BUTTON_MAX ][ chk_y / USER_KEY_BUTTON_MAX ] & 4095;
			if( atr >= app.atrWlk[ KEY_DIR_7 ] && atr <= app.atrWlk[ 7 ] || app.atrWlk[ 7 ] == 0 && atr >= app.atrWlk[ KEY_DIR_7 ] && ( atr <= app.atrWlk[ 3 ] || atr <= app.atrWlk[ 5 ] ) )
			{
				if( atr <= app.atrWlk[ 3 ] )
					continue;
				if( atr <= app.atrWlk[ 5 ] )
				{
					floor_cnt++;
					if( flg == 1 && floor_cnt >= 4 )
						return 1;
				}
				else if( (sbyte)app.atrWlk[ 7 ] != -1 && atr <= app.atrWlk[ 7 ] && flg == 2 )
				{
					return 1;
				}
			}
		}
		return 0;
	}

	/**
	 * 生垣のあたりチェック
	 */
	private int hedge_hit_chk( gameSystem.GameLib app, int toti, int point, int souX, int souY, int disX, int disY, int mapX, int mapY )
	{
		int		tmp;

		// Each axis is reordered so that sou is the smaller and dis the larger end of the swept
		// span, and the cell is converted to pixels.
		if( souX > disX )
		{
			tmp		= disX;
			disX	= souX;
			souX	= tmp;
		}
		if( souY > disY )
		{
			tmp		= disY;
			disY	= souY;
			souY	= tmp;
		}
		mapX	*= USER_KEY_BUTTON_MAX;
		mapY	*= USER_KEY_BUTTON_MAX;

		// The bands for atrWlk[8] to atrWlk[11] are tried in order, each only when its atrWlkCnt
		// is positive. Range 8 is a one-step band along the top of the cell, 9 a two-step band
		// along the bottom, 10 a band on the left and 11 a band on the right. A span missing the
		// band returns -1, except for corners on the matching side within one cell; otherwise toti
		// comes back unchanged.
		if( toti <= app.atrWlk[ 8 ] && app.atrWlkCnt[ 8 ] > 0 )
		{
			if( souY > mapY + USER_KEY_BUTTON_MAX / cel_move_cnt || disY < mapY )
			{
				if( ( point & 2 ) == 0 || souY - ( mapY + USER_KEY_BUTTON_MAX / cel_move_cnt ) > USER_KEY_BUTTON_MAX )
					return -1;
			}
		}
		else if( toti <= app.atrWlk[ 9 ] && app.atrWlkCnt[ 9 ] > 0 )
		{
			if( souY > mapY + USER_KEY_BUTTON_MAX || disY < mapY + ( USER_KEY_BUTTON_MAX - USER_KEY_BUTTON_MAX / cel_move_cnt * 2 ) )
			{
				if( ( point & 2 ) == 2 || mapY + ( USER_KEY_BUTTON_MAX - USER_KEY_BUTTON_MAX / cel_move_cnt * 2 ) - souY > USER_KEY_BUTTON_MAX )
					return -1;
			}
		}
		else if( toti <= app.atrWlk[ 10 ] && app.atrWlkCnt[ 10 ] > 0 )
		{
			if( souX > mapX + USER_KEY_BUTTON_MAX / cel_move_cnt || disX < mapX )
			{
				if( ( point & 1 ) == 0 || souX - ( mapX + USER_KEY_BUTTON_MAX / cel_move_cnt ) > USER_KEY_BUTTON_MAX )
					return -1;
			}
		}
		else if( toti <= app.atrWlk[ 11 ] && app.atrWlkCnt[ 11 ] > 0 )
		{
			if( souX > mapX + USER_KEY_BUTTON_MAX || disX < mapX + ( USER_KEY_BUTTON_MAX - USER_KEY_BUTTON_MAX / cel_move_cnt * 2 ) )
			{
				if( ( point & 1 ) == 1 || mapX + ( USER_KEY_BUTTON_MAX - USER_KEY_BUTTON_MAX / cel_move_cnt * 2 ) - souX > USER_KEY_BUTTON_MAX )
					return -1;
			}
		}
		return toti;
	}
}
