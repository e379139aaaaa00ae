/*
 * Applies one status or parameter change from a battle action to the combatant at index tag, and
 * flg chooses which change. Four flag values go straight to para_chg_dat_set with a scaled test
 * value. The other handled values first call btl_status_set and act only if app.attack_hit_flg is
 * true afterwards: they start a counter, may set flag bits and usually request an effect. Results
 * go back into app's per-combatant arrays, and for party indexes some also go into app.scr_hensu.
 * Any flg value not matched here changes nothing but the hit flag.
 */
using UnityEngine;

public partial class gameSystem {

	private void kyoutuu_stat_set( GameLib app, int tag, int flg, int num, int rnd, int wait, int miss_flg ){
		int		test_val;
		int		efe_no = 0;
		
		// Cleared before dispatch so that a result left over from an earlier call cannot trigger a
		// hit branch here.
		app.attack_hit_flg = false;
		
		// The four parameter-change flags share one pattern. test_val starts at -50 and becomes
		// -25 when btl_esc_flg is false and tag is at or beyond btl_ply_max. When btl_com_dat is
		// 0x08, the arguments 5,5 are passed instead of 5,8.
		if( flg == 0x04 ){
			test_val = -50;
			if( app.btl_esc_flg == false && tag >= app.btl_ply_max ) test_val = -25;
			if( app.btl_com_dat == 0x08 ) para_chg_dat_set( app, tag, num, wait, 0x04, 5, 5, KEY_DIR_1, test_val, miss_flg );
			else para_chg_dat_set( app, tag, num, wait, 0x04, 5, 8, KEY_DIR_1, test_val, miss_flg );
			app.ply_stat_draw_flg = 0x01;
		} else if( flg == 0x07 ){
			test_val = -50;
			if( app.btl_esc_flg == false && tag >= app.btl_ply_max ) test_val = -25;
			if( app.btl_com_dat == 0x08 ) para_chg_dat_set( app, tag, num, wait, 0x07, 5, 5, KEY_DIR_4, test_val, miss_flg );
			else para_chg_dat_set( app, tag, num, wait, 0x07, 5, 8, KEY_DIR_4, test_val, miss_flg );
			app.ply_stat_draw_flg = 0x01;
		} else if( flg == 0x06 ){
			test_val = -50;
			if( app.btl_esc_flg == false && tag >= app.btl_ply_max ) test_val = -25;
			if( app.btl_com_dat == 0x08 ) para_chg_dat_set( app, tag, num, wait, 0x06, 5, 5, KEY_DIR_3, test_val, miss_flg );
			else para_chg_dat_set( app, tag, num, wait, 0x06, 5, 8, KEY_DIR_3, test_val, miss_flg );
			app.ply_stat_draw_flg = 0x01;
		} else if( flg == 0x05 ){
			test_val = -50;
			if( app.btl_esc_flg == false && tag >= app.btl_ply_max ) test_val = -25;
			if( app.btl_com_dat == 0x08 ) para_chg_dat_set( app, tag, num, wait, 0x05, 5, 5, KEY_DIR_2, test_val, miss_flg );
			else para_chg_dat_set( app, tag, num, wait, 0x05, 5, 8, KEY_DIR_2, test_val, miss_flg );
			app.ply_stat_draw_flg = 0x01;
		} else if( flg == 0x0b ){
			btl_status_set( app, tag, flg, rnd );
			
			if( app.attack_hit_flg == true ){
				// Sets bit 0x40000 in btl_chr_flg next to the counter; the KEY_DIR_1 branch does
				// the same with 0x10000.
				app.btl_chr_flg[tag] = ( app.btl_chr_flg[tag] | 0x40000 );
				stat_counter_set( app, tag, 0x04, 5, 8 );
			
				// efe_pos_set fills app.efe_pos, which the next effect_request reads, so it must
				// run first. The effect is given tag + 1, and efe_no stays 0 all through the
				// method.
				efe_pos_set( app, tag, efe_no );
				effect_request( 243, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, btl_efe_size_get( app, tag ), new Vector3(0.000000f,0.000000f,0.000000f), new Vector3(0.000000f,0.000000f,0.000000f) );
			}
		} else if( flg == KEY_DIR_1 ){
			btl_status_set( app, tag, flg, rnd );
			if( app.attack_hit_flg == true ){
				app.btl_chr_flg[tag] = ( app.btl_chr_flg[tag] | 0x10000 );
				stat_counter_set( app, tag, 0x05, 5, 8 );
			
				efe_pos_set( app, tag, efe_no );
				effect_request( 244, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, btl_efe_size_get( app, tag ), new Vector3(0.000000f,0.000000f,0.000000f), new Vector3(0.000000f,0.000000f,0.000000f) );
			}
		} else if( flg == KEY_DIR_SC_DN ){
			// While bit 0x02000 of btl_chr_stat is set, btl_status_set is skipped, so
			// attack_hit_flg keeps the false from the reset and the whole branch does nothing.
			if( ( app.btl_chr_stat[tag] & 0x02000 ) == 0 ){
				btl_status_set( app, tag, flg, rnd );
			}
			if( app.attack_hit_flg == true ){
				stat_counter_set( app, tag, KEY_DIR_18, 5, 8 );
			
				efe_pos_set( app, tag, efe_no );
				effect_request( 246, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, btl_efe_size_get( app, tag ), new Vector3(0.000000f,0.000000f,0.000000f), new Vector3(0.000000f,0.000000f,0.000000f) );
			
				// Halving uses integer division, so odd maxima round down: 101 becomes 50. A
				// written value above the new maximum is clamped, so HP 80 becomes 50; values
				// already at or below it are left as they are.
				app.btl_chr_hp_max[tag] = app.btl_chr_hp_max[tag] / 2;
				app.btl_chr_sp_max[tag] = app.btl_chr_sp_max[tag] / 2;
				if( app.btl_chr_hp_max[tag] < app.btl_chr_hp_write[tag] ){
					app.btl_chr_hp_write[tag] = app.btl_chr_hp_max[tag];
					app.btl_chr_hp[tag] = app.btl_chr_hp_max[tag];
					// Only for tag below btl_ply_max, the clamped HP is passed to sint_set2 with
					// indices 394 and 1115, each offset by the value stored at scr_hensu[269 +
					// tag].
					if( tag < app.btl_ply_max ) sint_set2( app, app.scr_hensu, 394 + app.scr_hensu[269 + tag], 1115 + app.scr_hensu[269 + tag], app.btl_chr_hp[tag] );
				}
				if( app.btl_chr_sp_max[tag] < app.btl_chr_sp_write[tag] ){
					app.btl_chr_sp_write[tag] = app.btl_chr_sp_max[tag];
					app.btl_chr_sp[tag] = app.btl_chr_sp_max[tag];
					// SP is stored directly as a short at index 410 plus that same stored offset.
					if( tag < app.btl_ply_max ) app.scr_hensu[410 + app.scr_hensu[269 + tag]] = (short)app.btl_chr_sp[tag];
				}
			
			}
		} else if( flg == 0x0a ){
			btl_status_set( app, tag, flg, rnd );
			if( app.attack_hit_flg == true ){
				// When btl_com_dat is 0x08, the counter arguments shrink from 5,8 to 4,4, as in
				// the KEY_DIR_2 branch.
				if( app.btl_com_dat == 0x08 ){
					stat_counter_set( app, tag, 0x02, 4, 4 );
				} else {
					stat_counter_set( app, tag, 0x02, 5, 8 );
				}
			
				efe_pos_set( app, tag, efe_no );
				effect_request( 242, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, btl_efe_size_get( app, tag ), new Vector3(0.000000f,0.000000f,0.000000f), new Vector3(0.000000f,0.000000f,0.000000f) );
			}
		} else if( flg == KEY_DIR_SC_UP ){
			btl_status_set( app, tag, flg, rnd );
			if( app.attack_hit_flg == true ){
				stat_counter_set( app, tag, 0x06, 5, 8 );
			
				efe_pos_set( app, tag, efe_no );
				effect_request( 245, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, btl_efe_size_get( app, tag ), new Vector3(0.000000f,0.000000f,0.000000f), new Vector3(0.000000f,0.000000f,0.000000f) );
			}
		} else if( flg == 0x09 ){
			btl_status_set( app, tag, flg, rnd );
			if( app.attack_hit_flg == true ){
				stat_counter_set( app, tag, 0x01, 5, 8 );
			
				efe_pos_set( app, tag, efe_no );
				effect_request( 241, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, btl_efe_size_get( app, tag ), new Vector3(0.000000f,0.000000f,0.000000f), new Vector3(0.000000f,0.000000f,0.000000f) );
			}
		} else if( flg == KEY_DIR_2 ){
			btl_status_set( app, tag, flg, rnd );
			if( app.attack_hit_flg == true ){
				// If the tested bit is already set, a hit clears bits 0x10100 from btl_chr_stat
				// instead of starting a counter. The 0x08 branch does the same, with 0x10000 as
				// its test bit.
				if( ( app.btl_chr_stat[tag] & SYS_KEY_BUTTON_ON ) != 0 ){
					app.btl_chr_stat[tag] = ( app.btl_chr_stat[tag] & ~0x10100 );
				} else {
					if( app.btl_com_dat == 0x08 ){
						stat_counter_set( app, tag, 0x00, 4, 4 );
					} else {
						stat_counter_set( app, tag, 0x00, 5, 8 );
					}
			
					efe_pos_set( app, tag, efe_no );
				}
			}
		} else if( flg == 0x08 ){
			btl_status_set( app, tag, flg, rnd );
			if( app.attack_hit_flg == true ){
				if( ( app.btl_chr_stat[tag] & 0x10000 ) != 0 ){
					app.btl_chr_stat[tag] = ( app.btl_chr_stat[tag] & ~0x10100 );
				} else {
					stat_counter_set( app, tag, 0x03, 5, 8 );
			
					efe_pos_set( app, tag, efe_no );
				}
			}
		}
		
	}
}
