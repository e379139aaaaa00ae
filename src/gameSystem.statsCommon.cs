//*****************************************************************************//
//	ゲーム共通処理
//*****************************************************************************//

using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Turns a cell index into a source rectangle on the map sheet. The column is idx modulo
	/// map_cel_line_x and the row is idx divided by it, each scaled by map_cel_size. With 16 cells
	/// per line, idx 35 gives column 3, row 2. Indices at or above SYS_KEY_BUTTON_ON draw nothing.
	/// It differs from drawImageNum only in calling drawAtPointMapBuff_Write_id.
	/// </summary>
	void id_drawImageNum(GameLib app, int idx, int x, int y)
	{
		if( idx >= SYS_KEY_BUTTON_ON )return;
		int x1 = idx % app.map_cel_line_x;
		int y1 = idx / app.map_cel_line_x;
		drawAtPointMapBuff_Write_id(shared_data.map_write_texture, (int)x, (int)y,  x1 * app.map_cel_size, y1 * app.map_cel_size,  app.map_cel_size, app.map_cel_size, 1);
	}

	// レベルに応じた基本ステータス
	int lv_base_data_get(gameSystem.GameLib app, int get_stat, int idx, int lv)
	{
		// Computes one base stat (get_stat 0–5) for the given level. The level's value in stat_tbl
		// is scaled by a growth percentage, a flat per-member correction is added, and the result
		// is scaled again by a second percentage. All divisions truncate.
		int val, uv;
		// Each member's data is a 130-slot block of scr_hensu starting at 4001, so member 2 starts
		// at 4261. Every method here derives its base the same way.
		int chr = 4001 + idx*130;
		
		// Members 0–2 use their own row of chr_up_rank. Any later member reads a rank value stored
		// in its block at KEY_DIR_7 and uses that row plus 3.
		if( idx < 3 )
		{
			// With a table value of 200, growth percent 110 and correction 5, this gives
			// 200*110/100+5 = 225.
			val = stat_tbl[lv][get_stat] * lvup_par_tbl[ chr_up_rank[idx][get_stat] ] / 100 + chr_stat_hosei[idx][get_stat];
		}
		else
		{
			val = stat_tbl[lv][get_stat] * lvup_par_tbl[ chr_up_rank[app.scr_hensu[chr+KEY_DIR_7] + 3][get_stat] ] / 100 + chr_stat_hosei[idx][get_stat];
		}
		// The multiplier starts at 100 and adds adjustments from two tables, indexed by the values
		// at chr+107 and chr+108. Adjustments of +10 and -5 give uv 105, so 225 becomes
		// 225*105/100 = 236.
		uv = 100 + seibetu_hosei_tbl[ (app.scr_hensu[chr+107]) ][get_stat] + syuzoku_hosei_tbl[ (app.scr_hensu[chr+108]) ][get_stat];
		val = ( val * uv ) / 100;
		return val;
	}

	// idx = int -> メンバーのIndex  chr
	void lvup_dat_set(gameSystem.GameLib app, int idx, int exp_flg)
	{
		// Rebuilds all six base stats for the member's current level, read from KEY_DIR_SC_UP.
		// After each write it calls stat_add_set in mode 1 with num 0. That call adds nothing, but
		// it re-clamps the stat and reruns all_stat_add before the next stat is written. exp_flg
		// selects how current values and the next-level counter are treated.
		int up,uv;
		int chr = 4001 + idx*130;
		
		// Max HP spans two slots (KEY_DIR_2 and the one after), so it goes through sint_set2. The
		// other five stats each occupy a single short.
		sint_set2(app,app.scr_hensu,chr+KEY_DIR_2 ,chr+KEY_DIR_2 +1,lv_base_data_get(app, 0,idx,app.scr_hensu[chr+KEY_DIR_SC_UP]));	//最大HP
		stat_add_set(app,idx,0,0,1);
		app.scr_hensu[chr+ KEY_DIR_5] = (short)(lv_base_data_get(app, 1,idx,app.scr_hensu[chr+KEY_DIR_SC_UP]));	//攻撃力
		stat_add_set(app,idx,1,0,1);
		app.scr_hensu[chr+KEY_DIR_SHARP] = (short)(lv_base_data_get(app, 2,idx,app.scr_hensu[chr+KEY_DIR_SC_UP]));//守備力
		stat_add_set(app,idx,2,0,1);
		app.scr_hensu[chr+KEY_DIR_MOVE] = (short)(lv_base_data_get(app, 3,idx,app.scr_hensu[chr+KEY_DIR_SC_UP]));	//素早さ
		stat_add_set(app,idx,3,0,1);
		app.scr_hensu[chr+KEY_DIR_ANA_ALL] = (short)(lv_base_data_get(app, 4,idx,app.scr_hensu[chr+KEY_DIR_SC_UP]));	//命中率
		stat_add_set(app,idx,4,0,1);
		app.scr_hensu[chr+KEY_DIR_ANA_ALL2] = (short)(lv_base_data_get(app, 5,idx,app.scr_hensu[chr+KEY_DIR_SC_UP]));	//回避率
		stat_add_set(app,idx,5,0,1);
		// With exp_flg 1, current HP and current attack are left as they are. Otherwise current HP
		// (the slot pair at chr+14) is set to chr_para_get(...,8). Current attack is set to base
		// attack plus the slots at KEY_SENSOR_INIT and 61.
		if( exp_flg != 1 )
		{
			sint_set2(app,app.scr_hensu,chr+14 ,chr+14+1,chr_para_get(app,idx,8));	//今HP
			app.scr_hensu[chr+KEY_DIR_4] = (short)(app.scr_hensu[chr+KEY_DIR_5] + app.scr_hensu[chr+KEY_SENSOR_INIT] + app.scr_hensu[chr+61]);	//今攻撃力
		}
		
		// Below level 98, exp_flg 0 adds ply_next_lv for this level to the counter at KEY_DIR_8,
		// exp_flg 2 overwrites the counter, and exp_flg 1 leaves it. At level 98 or above the
		// counter is zeroed whatever the flag.
		if( app.scr_hensu[chr+KEY_DIR_SC_UP] < 98 )
		{
			if( exp_flg == 0)			//exp_flg  0 = 普通に経験値を足す
			{
				sint_add(app,app.scr_hensu,chr+KEY_DIR_8,ply_next_lv[app.scr_hensu[chr+KEY_DIR_SC_UP]]); 			//次のレベルまで
			}
			else if( exp_flg == 2)		//2 = 経験値を０から再計算
			{
				sint_set(app,app.scr_hensu,chr+KEY_DIR_8,ply_next_lv[app.scr_hensu[chr+KEY_DIR_SC_UP]]); 			//次のレベルまで
			}
		}
		else
		{
			//最大レベルのとき
			sint_set(app,app.scr_hensu,chr+KEY_DIR_8,0); 			//次のレベルまで
		}
	}


	/// <summary>
	/// Recomputes one member's percentage bonuses from equipment and skills. Percentages are
	/// gathered into up_tbl. For each of the six stats, (base + modifier) * percent / 100 is
	/// written into the tbl2 slot and the total is capped. Entries 6 and 7 are written into tbl3
	/// slots 66 and 67.
	/// </summary>
	void all_stat_add(gameSystem.GameLib app, int chr, int hp_mode)
	{
		int i, j, up, k;
		// Eight percentage adjustments: one per tbl4 stat, plus the two extra entries.
		int[] up_tbl = new int[8];
		// アクセサリー４＋装備１２＋合計
		int[] tbl2 = new int[]{ 59, 61, 62, 63, USER_KEY_BUTTON_MAX,  65 };
		// Only entries 6 and 7 use the last two offsets. The six main stats use the same first six
		// as stat_add_set.
		int[] tbl3 = new int[]{ 52, 54, 55, 56, 57,  58 , 66, 67 };
		// Base-stat offsets in the order lvup_dat_set writes them: max HP, attack, defence, speed,
		// hit, evasion.
		int[] tbl4 = new int[]{KEY_DIR_2, KEY_DIR_5, KEY_DIR_SHARP, KEY_DIR_MOVE, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL2 };
		
		int max_idx;
		// Only the first four equipment slots are scanned.
		max_idx = 4;	// アクセサリー３つ（足が早くなるやつー）
		for(i = 0; i < 8; i++)
		{
			up_tbl[i] = 0;
		}
		// party_soubi_idx_tbl is shared state that get_party_soubi_idx fills for this member. It
		// is backed up here and restored at the end, so the caller's table is unchanged
		// afterwards.
		backup_party_soubi_idx(app);
		get_party_soubi_idx(app, chr);

		int chr2 = 4001 + chr * 130;
		
		// Slot 0 counts item ids 115–174, and slots 1–3 count ids 115–294. Ids outside those
		// ranges add nothing. The id minus 115 is the row of equ_up_stat_tbl.
		for(i = 0; i < max_idx; i++)
		{
			//アクセサリの判定
			if(i == 0)
			{
				if(app.scr_hensu[party_soubi_idx_tbl[i] ] >= 115 &&
				   app.scr_hensu[party_soubi_idx_tbl[i] ] < 175)
				{
					for(j = 0; j < 8; j++)
						up_tbl[j] += equ_up_stat_tbl[app.scr_hensu[party_soubi_idx_tbl[i] ]- 115][j];
				}
			}
			else
			{
				if(app.scr_hensu[ party_soubi_idx_tbl[i] ] >= 115 &&
				   app.scr_hensu[party_soubi_idx_tbl[i] ] < 295)
				{
					for(j = 0; j < 8; j++)
						up_tbl[j] += equ_up_stat_tbl[app.scr_hensu[party_soubi_idx_tbl[i] ]- 115][j];
				}
			}
		}

		//スキル
		get_skill_per_up(app, chr, up_tbl);
		
		for(j = 0; j < 8; j++)
		{
			// Percentages are floored at -100, so a penalty can remove at most the whole stat.
			if(up_tbl[j] < -100) up_tbl[j] = -100;
			
			if(j < 6)
			{
				if(j == 0)
				{
					// HP is a two-slot value, so base and modifier are read with sint_get2 and the
					// bonus is written with sint_set2.
					k = sint_get2(app,app.scr_hensu, tbl4[j]+chr2, tbl4[j]+chr2 + 1)
						+ sint_get2(app,app.scr_hensu, tbl3[j]+chr2, tbl3[j]+chr2 + 1);
					// A nonzero percent that truncates to zero is forced to ±1. A stat of 30 at
					// +3% gives 90/100 = 0, so the bonus becomes 1; at -3% it becomes -1.
					if(up_tbl[j] != 0 && (k*up_tbl[j])/100 == 0)
					{
						if(up_tbl[j] > 0) k = 1;
						else k = -1;
					}
					else
					{
						k = (k*up_tbl[j])/100;
					}
					sint_set2(app, app.scr_hensu, tbl2[j]+chr2, tbl2[j]+chr2 + 1 ,k);
				}
				else
				{
					k = app.scr_hensu[tbl4[j]+chr2] + app.scr_hensu[tbl3[j]+chr2];
					if(up_tbl[j] != 0 && (k*up_tbl[j])/100 == 0)
					{
						if(up_tbl[j] > 0) k = 1;
						else k = -1;
					}
					else
					{
						k = (k*up_tbl[j])/100;
					}
					app.scr_hensu[tbl2[j]+chr2] = (short)k;
				}
				//カンスト
				if(j == 0)
				{
					// If the HP total from chr_para_get(...,8) reaches 9999, the bonus is cut to
					// 9999 minus base and modifier, holding the total at 9999.
					k = chr_para_get(app,chr,8);
					if(k >= 9999) sint_set2(app, app.scr_hensu, tbl2[j] + chr2, tbl2[j] + chr2 + 1 ,9999 -( sint_get2(app,app.scr_hensu, tbl4[j]+chr2, tbl4[j]+chr2 + 1) + sint_get2(app,app.scr_hensu, tbl3[j]+chr2, tbl3[j]+chr2 + 1) ));
					// With hp_mode 0, the pair at chr2+14 (written as current HP by lvup_dat_set)
					// is lowered to chr_para_get(...,8) when that is below chr_para_get(...,6).
					if(hp_mode == 0 && chr_para_get(app,chr,8) < chr_para_get(app,chr,6))
						sint_set2(app, app.scr_hensu,chr2+14 ,chr2+14+1,chr_para_get(app,chr,8));
				}
				else if(j == 1)
				{
					// The attack total is capped at 999 by shrinking the bonus. With hp_mode 0,
					// current attack at KEY_DIR_4 is lowered to the new total if it was higher.
					k =  ( app.scr_hensu[tbl4[j]+chr2] + app.scr_hensu[tbl3[j]+chr2] + app.scr_hensu[tbl2[j]+chr2]);
					if( k > 999 )app.scr_hensu[tbl2[j]+chr2] = (short)( 999 - ( app.scr_hensu[tbl4[j]+chr2] + app.scr_hensu[tbl3[j]+chr2]));
					if(hp_mode == 0 && ( app.scr_hensu[tbl4[j]+chr2] + app.scr_hensu[tbl3[j]+chr2] + app.scr_hensu[tbl2[j]+chr2]) < app.scr_hensu[chr2+KEY_DIR_4])
						app.scr_hensu[chr2+KEY_DIR_4] = (short)( app.scr_hensu[tbl4[j]+chr2] + app.scr_hensu[tbl3[j]+chr2] + app.scr_hensu[tbl2[j]+chr2]);
				}
				else
				{
					// Defence, speed, hit and evasion are capped at 9999 through their bonus slot
					// only; no current value is adjusted.
					k =  app.scr_hensu[tbl4[j]+chr2] + app.scr_hensu[tbl3[j]+chr2] + app.scr_hensu[tbl2[j]+chr2];
					if( k > 9999 )app.scr_hensu[tbl2[j]+chr2] = (short)( 9999 - ( app.scr_hensu[tbl4[j]+chr2] + app.scr_hensu[tbl3[j]+chr2]));
				}
			}
			else
			{
					// Entry 6 starts from the defence total and entry 7 from the speed total, each
					// including its bonus. If equipment slot 0 (for 6) or slot 1 (for 7) holds
					// item 115–294, get_chr_equ_param with selector 0 or 1 is added.
					k = app.scr_hensu[tbl4[2+(j-6)]+chr2] + app.scr_hensu[tbl3[2+(j-6)]+chr2] + app.scr_hensu[tbl2[2+(j-6)]+chr2];
					if(	app.scr_hensu[ party_soubi_idx_tbl[j-6] ] >= 115 &&   
						app.scr_hensu[party_soubi_idx_tbl[j-6] ] < 295)
					{
						if( j == 6)
						{
							k += get_chr_equ_param(app,chr,0);
						}
						else
						{
							k += get_chr_equ_param(app,chr,1);
						}
					}
					if( up_tbl[j] != 0 && (k*up_tbl[j])/100==0)
					{
						if(up_tbl[j] > 0)k = 1;
						else k = -1;
					}
					else
					{
						k = (k*up_tbl[j])/100;
					}
					// These entries store only the percentage result, not a sum, so a zero percent
					// writes 0.
					app.scr_hensu[tbl3[j]+chr2] = (short)(k);
			}
		}
		restore_party_soubi_idx(app);
	}


	/// <summary>
	/// Changes one of the six stats (idx 0–5) for a member; idx 6 or more returns at once. Mode 0
	/// overwrites the tbl3 modifier with num. Mode 1 adds num to it, lowers the base so base plus
	/// modifier stays within 9999 (999 for attack), then reruns all_stat_add. Any other mode
	/// recomputes the base from its level, for idx 2 and above only. Every mode then runs the
	/// shared cap below.
	/// </summary>
	void stat_add_set(gameSystem.GameLib app, int chr, int idx, int num, int mode)
	{
		int up,k,l,uv;
		// アクセサリー４＋装備１２＋合計
		int[] tbl2 = new int[]{ 59, 61, 62, 63, USER_KEY_BUTTON_MAX,  65 };
		int[] tbl3 = new int[]{ 52, 54, 55, 56, 57,  58 };
		int[] tbl4 = new int[]{ KEY_DIR_2, KEY_DIR_5, KEY_DIR_SHARP, KEY_DIR_MOVE, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL2 };
		int chr2 = 4001 + chr * 130;
		
		if(idx >= 6)
		{
			return;
		}
		
		if(mode == 0)
		{
			if(idx == 0)
				sint_set2(app, app.scr_hensu, tbl3[idx]+chr2, tbl3[idx] + 1 + chr2, num);
			else
				app.scr_hensu[tbl3[idx]+chr2] = (short)num;
		}
		else if(mode == 1)
		{
			if(idx == 0)
			{
				sint_add2(app, app.scr_hensu, tbl3[idx]+chr2, tbl3[idx]+1+chr2,num);
				k = ( sint_get2(app,app.scr_hensu, tbl4[idx]+chr2,tbl4[idx]+1+ chr2) + sint_get2(app,app.scr_hensu,tbl3[idx]+chr2,tbl3[idx]+1+chr2));
				// With modifier 500 and base 9700 the sum is 10200, so the base becomes 9999-500 =
				// 9499.
				if( k > 9999 )sint_set2(app,app.scr_hensu,tbl4[idx]+chr2, tbl4[idx]+1+chr2, (int)(9999 - sint_get2(app,app.scr_hensu, tbl3[idx]+chr2, tbl3[idx]+1+chr2)) );
			}else if(idx == 1)
			{
				app.scr_hensu[tbl3[idx]+chr2] += (short)num;
				k =  (app.scr_hensu[tbl4[idx]+chr2] + app.scr_hensu[tbl3[idx]+chr2]);
				if( k > 999 )app.scr_hensu[tbl4[idx]+chr2] = (short)( 999 - app.scr_hensu[tbl3[idx]+chr2]);
			}
			else
			{
				app.scr_hensu[tbl3[idx]+chr2] += (short)num;
				k =  (app.scr_hensu[tbl4[idx]+chr2] + app.scr_hensu[tbl3[idx]+chr2]);
				if( k > 9999 )app.scr_hensu[tbl4[idx]+chr2] = (short)( 9999 - app.scr_hensu[tbl3[idx]+chr2]);
			}
			// This runs only in mode 1. Mode 0 writes the modifier without refreshing the bonuses.
			all_stat_add(app,chr,0);
		}
		else
		{
			if(idx >= 2)
			{
				app.scr_hensu[tbl4[idx]+chr2] = (short)lv_base_data_get(app, idx,chr,app.scr_hensu[chr2+KEY_DIR_SC_UP]);
			}
		}
		
		//最大HPが今HPより低くなったら今HPを最大HPに合わせる
		if(idx == 0)
		{
			// The final cap includes the bonus slot. Base 9000, modifier 600 and bonus 800 total
			// 10400, so the base becomes 9999-1400 = 8599.
			k =  sint_get2(app,app.scr_hensu,tbl4[idx]+chr2, tbl4[idx]+1+ chr2 ) + sint_get2(app,app.scr_hensu,tbl3[idx]+chr2,tbl3[idx]+1+chr2) + sint_get2(app,app.scr_hensu,tbl2[idx]+chr2,tbl2[idx]+1+ chr2);
			if( k > 9999 )sint_set2(app,app.scr_hensu,tbl4[idx]+chr2, tbl4[idx]+1+chr2, (int)(9999 - ( sint_get2(app,app.scr_hensu, tbl3[idx]+chr2, tbl3[idx]+1+chr2) 
																									 + sint_get2(app,app.scr_hensu, tbl2[idx]+chr2, tbl2[idx]+1+chr2) )) );
			// Current HP at chr2+14 is then pulled down to the new total if it exceeds it.
			if(sint_get2(app,app.scr_hensu, tbl4[idx]+chr2, tbl4[idx]+1+chr2) +
					   sint_get2(app,app.scr_hensu, tbl3[idx]+chr2, tbl3[idx]+1+chr2) + 
					   sint_get2(app,app.scr_hensu, tbl2[idx]+chr2, tbl2[idx]+1+chr2) < sint_get2(app,app.scr_hensu,chr2+14 ,chr2+14+1) )
			{
				sint_set2(app,app.scr_hensu,chr2+14 ,chr2+14+1,sint_get2(app,app.scr_hensu, tbl4[idx]+chr2, tbl4[idx]+1+chr2) + 
															   sint_get2(app,app.scr_hensu, tbl3[idx]+chr2, tbl3[idx]+1+chr2) + 
															   sint_get2(app,app.scr_hensu, tbl2[idx]+chr2, tbl2[idx]+1+chr2));
			}
		}
		else if(idx == 1)
		{
			k =  ( app.scr_hensu[tbl4[idx]+chr2] + app.scr_hensu[tbl3[idx]+chr2] + app.scr_hensu[tbl2[idx]+chr2]);
			if( k > 999 )app.scr_hensu[tbl4[idx]+chr2] = (short)( 999 - ( app.scr_hensu[tbl3[idx]+chr2] + app.scr_hensu[tbl2[idx]+chr2]));
			// Current attack at KEY_DIR_4 is likewise clipped to the new attack total.
			if(app.scr_hensu[tbl4[idx]+chr2] + app.scr_hensu[tbl3[idx]+chr2] + app.scr_hensu[tbl2[idx]+chr2] < app.scr_hensu[chr2+KEY_DIR_4])
				app.scr_hensu[chr2+KEY_DIR_4] = (short)( app.scr_hensu[tbl4[idx]+chr2] + app.scr_hensu[tbl3[idx]+chr2] + app.scr_hensu[tbl2[idx]+chr2]);
		}
		else
		{
			k =  app.scr_hensu[tbl4[idx]+chr2] + app.scr_hensu[tbl3[idx]+chr2] + app.scr_hensu[tbl2[idx]+chr2];
			if( k > 9999 )app.scr_hensu[tbl4[idx]+chr2] = (short)( 9999 - ( app.scr_hensu[tbl3[idx]+chr2] + app.scr_hensu[tbl2[idx]+chr2]));
		}
	}

	/// <summary>
	/// Reads one stat (idx 0–5) in one of three modes. Mode 0 returns base + modifier + bonus as
	/// stored. Mode 2 returns that same sum with all four equipment slots emptied for the read. Any
	/// other mode returns the level base from lv_base_data_get plus the modifier, leaving out the
	/// tbl2 bonus.
	/// </summary>
	int get_stat(gameSystem.GameLib app, int chr, int idx, int mode)
	{
		// アクセサリー４＋装備１２＋合計
		int[] tbl2 = new int[]{ 59, 61, 62, 63, USER_KEY_BUTTON_MAX,  65 };
		int[] tbl3 = new int[]{ 52, 54, 55, 56, 57,  58 };
		int[] tbl4 = new int[]{KEY_DIR_2, KEY_DIR_5, KEY_DIR_SHARP, KEY_DIR_MOVE, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL2 };
		int chr2 = 4001 + chr * 130;
		if(mode == 0)
		{
			if(idx == 0)
			{
				return sint_get2(app,app.scr_hensu, tbl4[idx]+chr2, tbl4[idx]+1+chr2) + sint_get2(app,app.scr_hensu, tbl3[idx]+chr2, tbl3[idx]+1+chr2) + sint_get2(app,app.scr_hensu, tbl2[idx]+chr2, tbl2[idx]+1+chr2);
			}
			return app.scr_hensu[tbl4[idx]+chr2] + app.scr_hensu[tbl3[idx]+chr2] + app.scr_hensu[tbl2[idx]+chr2];
		}else if(mode == 2)
		{
			int[] wep_tbl = new int[4];
			int j;
			int ret = 0;
			//装備を全部外す
			backup_party_soubi_idx(app);
			get_party_soubi_idx(app, chr);
			for( j=0; j<4; j++ )
			{
				wep_tbl[j] = app.scr_hensu[ party_soubi_idx_tbl[j] ];
				// Each slot's item id is saved before item_soubi_sub is called with 9999. That
				// call is what the comment above calls taking everything off.
				item_soubi_sub(app, j, 9999, chr, -1, 1, 1);
			}

			if(idx == 0)
			{
				ret = sint_get2(app,app.scr_hensu, tbl4[idx]+chr2, tbl4[idx]+1+chr2) + sint_get2(app,app.scr_hensu, tbl3[idx]+chr2, tbl3[idx]+1+chr2) + sint_get2(app,app.scr_hensu, tbl2[idx]+chr2, tbl2[idx]+1+chr2);
			}
			else
			{
				ret = app.scr_hensu[tbl4[idx]+chr2] + app.scr_hensu[tbl3[idx]+chr2] + app.scr_hensu[tbl2[idx]+chr2];
			}
			
			for( j = 0; j < 4; j++ ) {
				// Only saved ids of 0 or more are re-equipped, in slot order. The equipment index
				// table is then restored.
				if( wep_tbl[ j ] >= 0 )item_soubi_sub( app, j, wep_tbl[ j ], chr, -1, 1, 1 );
			}
			
			restore_party_soubi_idx(app);
			
			return ret;
		}
		else
		{
			if(idx == 0)
			{
				return lv_base_data_get(app, idx, chr, app.scr_hensu[chr2 + KEY_DIR_SC_UP])+ sint_get2(app,app.scr_hensu, tbl3[idx]+chr2, tbl3[idx]+1+chr2);
			}
			return lv_base_data_get(app, idx, chr, app.scr_hensu[chr2 + KEY_DIR_SC_UP])+ app.scr_hensu[tbl3[idx]+chr2];
		}
	}



	
	/// <summary>
	/// Picks a box count for the player's current cell. The cell is the pixel position divided by
	/// map_cel_size. The group comes from monster_group_get, or from sea_monster_group_get when
	/// scr_flg[KEY_DIR_23] is 1. Each group owns a pair in tbl: a maximum count, and a value stored
	/// in emy_takara_num. A negative group with the flag off returns -1 and leaves emy_takara_num
	/// untouched.
	/// </summary>
	int haichi_kibako_idx(gameSystem.GameLib app)
	{
		int param = -1;
		int i, j, k, l, m;
		
		sbyte[] tbl = new sbyte[]{	// 箱の数
									-1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1,
									-1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1,
									-1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1,
									-1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1
								};

		k = app.gchr_x[ app.plyIdx ] / app.map_cel_size;
		l = app.gchr_y[ app.plyIdx ] / app.map_cel_size;
		m = monster_group_get(app,k,l);

		sbyte get_sbyte;
		if( m >= 0 || app.scr_flg[ KEY_DIR_23 ] == 1 )
		{
			if( app.scr_flg[ KEY_DIR_23 ] == 1 )
			{
				m = sea_monster_group_get( app, k, l );
			}
 			get_sbyte = tbl[ m * 2 ];
			param = get_sbyte;
			
			i = get_sbyte;    // 箱の数
			// Starting at the maximum, each pass stops with 75% odds or else drops one, never
			// below 0. For a maximum of 2, the result is 2 at 75%, 1 at 18.75% and 0 at 6.25%.
			for(j = 0; j < i; j++)	// 箱は最大の箱ループ
			{
				if(srnd( app ) % 100 < 75 || param == 0) break;
				param--;
			}
			app.emy_takara_num = tbl[ m * 2 + 1 ];
		}

		return param;
	}
	
	
	/// <summary>
	/// Same draw as haichi_kibako_idx, but the group is read straight from map_emy_data without
	/// monster_group_get's remapping. The pair's second value goes to emy_iwa_num.
	/// </summary>
	int haichi_iwa_idx(gameSystem.GameLib app)
	{
		int param = -1;
		int i, j, k, l, m;
		
		sbyte[] iwa_tbl = new sbyte[]{	
									-1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1,
									-1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1,
									-1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1,
									-1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1, -1,-1
								};

		k = app.gchr_x[ app.plyIdx ] / app.map_cel_size;
		l = app.gchr_y[ app.plyIdx ] / app.map_cel_size;
		m = app.map_emy_data[ k ][ l ];

		sbyte get_sbyte;
		if( m >= 0 || app.scr_flg[ KEY_DIR_23 ] == 1 )
		{		
			if( app.scr_flg[ KEY_DIR_23 ] == 1 )
			{
				m = sea_monster_group_get( app, k, l );
			}
 			get_sbyte = iwa_tbl[ m * 2 ];
			param = get_sbyte;
			
			i = get_sbyte;    // 箱の数
			for(j = 0; j < i; j++)	// 箱は最大の箱ループ
			{
				if(srnd( app ) % 100 < 75 || param == 0) break;
				param--;
			}
			app.emy_iwa_num = iwa_tbl[ m * 2 + 1 ];
		}
		return param;
	}
	
	/// <summary>
	/// Returns 0 when the active party's average level meets the area's scaled threshold, and 1
	/// otherwise. It also returns 1 when the area is negative or past the table. At sea with
	/// scr_hensu[299] at 0 or below, the area is replaced by the sea group.
	/// </summary>
	int monster_lv_chk(gameSystem.GameLib app, int area)
	{
		int ret = 1; 
		int i;
		int num = 0;
		int sum = 0;
		
		if( app.scr_flg[ KEY_DIR_23 ] == 1 && app.scr_hensu[ 299 ] <= 0 )
		{
			area = sea_monster_group_get( app, app.gchr_x[ app.plyIdx ] / app.map_cel_size,
											   app.gchr_y[ app.plyIdx ] / app.map_cel_size );
		}
																   
		if(area >= 0)
		{
			for(i = 0; i < 4; i++)
			{
				// scr_hensu[7943] selects a four-entry row starting at 7931, each entry a member
				// index. Negative entries are skipped.
				if( app.scr_hensu[ 7931 + app.scr_hensu[ 7943 ] * 4 + i ] >= 0 )
				{
					int chr = 4001 + app.scr_hensu[ 7931 + app.scr_hensu[ 7943 ] * 4 + i ] * 130;
					sum += app.scr_hensu[ chr + KEY_DIR_SC_UP] + 1;
					num++;
				}
			}
			sum /= num;
			// Stored levels count one higher here. Stored 9 and 11 give (10+12)/2 = 11; against
			// threshold 10 at slv_late 100, 11 ≥ 10 returns 0.
			if(area < map_monster_lv_tbl.Length && sum >= map_monster_lv_tbl[ area ] * slv_late[ (int)app.scr_flg[ 140 ] ] / 100 ) ret = 0;
		}
		return ret;
	}
	
	
	/// <summary>
	/// Returns the party's average stored level minus the area's scaled threshold, without the +1.
	/// Stored 9 and 11 against threshold 12 at 100% give 10-12 = -2. A negative area, or one past
	/// the table, gives 0.
	/// </summary>
	int monster_lv_chk_sub(gameSystem.GameLib app, int area)
	{
		int ret = 0; 
		int i;
		int num = 0;
		int sum = 0;
		if( app.scr_flg[ KEY_DIR_23 ] == 1 && app.scr_hensu[ 299 ] <= 0 )
		{
			area = sea_monster_group_get( app, app.gchr_x[ app.plyIdx ] / app.map_cel_size,
											   app.gchr_y[ app.plyIdx ] / app.map_cel_size );
		}
																   
		if(area >= 0)
		{
			for(i = 0; i < 4; i++)
			{
				if( app.scr_hensu[ 7931 + app.scr_hensu[ 7943 ] * 4 + i ] >= 0 )
				{
					int chr = 4001 + app.scr_hensu[ 7931 + app.scr_hensu[ 7943 ] * 4 + i ] * 130;
					sum += app.scr_hensu[ chr + KEY_DIR_SC_UP];
					num++;
				}
			}
			sum /= num;
			if(area < map_monster_lv_tbl.Length) ret = sum - map_monster_lv_tbl[ area ] * slv_late[ (int)app.scr_flg[ 140 ] ] / 100;
		}
		return ret;
	}
	
	/// <summary>
	/// Picks the sea group. The conversion table's four entries are all KEY_DIR_25, so
	/// scr_hensu[299] (0–3) yields KEY_DIR_25 - 1. If the KEY_DIR_6 slot is 230 or more, the result
	/// becomes KEY_DIR_25. With scr_flg[480] set, two cell rectangles override it to KEY_DIR_SHARP.
	/// Later checks win.
	/// </summary>
	int sea_monster_group_get( gameSystem.GameLib app, int emx, int emy )
	{
		int[] monster_lv_conv_tbl = { KEY_DIR_25, KEY_DIR_25, KEY_DIR_25, KEY_DIR_25 };
		int ret = monster_lv_conv_tbl[ app.scr_hensu[ 299 ] ] - 1;
		
		if( app.scr_hensu[ KEY_DIR_6 ] >= 230 ) ret = KEY_DIR_25;
		
		// 不思議な洞窟
		if( app.scr_flg[ 480 ] == 1 )
		{
			if( emx >= 70 && emx <= 106 && emy >= 107 && emy <= 136 ) ret = KEY_DIR_SHARP; 
			if( emx >= 107 && emx <= 153 && emy >= 101 && emy <= 127 ) ret = KEY_DIR_SHARP; 
		}
		
		return ret;
	}	
	
	/// <summary>
	/// Reads the cell's group from map_emy_data, so emx and emy must lie inside it. It then remaps
	/// one group when flag 469 is set and another when flag 480 is set.
	/// </summary>
	int monster_group_get(gameSystem.GameLib app, int emx, int emy)
	{
		int ret = app.map_emy_data[ emx ][ emy ];
		
		// 奇妙な洞窟倉庫
		if(app.scr_flg[ 469 ] == 1 && ret == KEY_DIR_6) ret = KEY_DIR_ASTER;
		
		// 幻の洞窟倉庫
		if(app.scr_flg[ 480 ] == 1 && ret == 12) ret = KEY_DIR_MOVE;
		
		return ret;
	}
	
	
	/// <summary>
	/// Flips the sign of negative input; app is not read.
	/// </summary>
	int abs(gameSystem.GameLib app, int num)
	{
		if(num < 0)
		{
			num *= -1;
		}
		return num;
	}
	
	
	/// <summary>
	/// Fixed-point multiply: the 64-bit product is shifted right by KEY_DIR_2 bits. For negative
	/// products the shift rounds toward negative infinity, unlike division.
	/// </summary>
	int fixmul(gameSystem.GameLib app, long x, long y)
	{
		return (int)((x * y) >> KEY_DIR_2);
	}
	
	/// <summary>
	/// Fixed-point divide: the dividend is shifted left by the same KEY_DIR_2 bits before the
	/// 64-bit division. A zero y throws DivideByZeroException.
	/// </summary>
	int fixdiv(gameSystem.GameLib app, long x, long y)
	{
		return (int)((x << KEY_DIR_2) / y);
	}
	
	
	
	/// <summary>
	/// Only bit 0 of flg matters: set means centred drawing, clear means drawing from x.
	/// </summary>
	void j_drawString(gameSystem.GameLib app, string str, int x, int y, int flg)
	{
			if((flg & 1) != 0)
			{
				//中心全寄せ
				_drawStringWidthCenter(str, (int)(x), (int)(y));
			}
			else
			{
				_drawStringWidth(str, (int)(x), (int)(y));
			}
	}
	
	//文字列描画
	void drawString_sub(gameSystem.GameLib app, string str, int x, int y, int type)
	{
		
		// Bit 1 of type requests centring. Of bits 2, 4 and 8 only the first set is applied,
		// checked in that order. Text is drawn app.fonty below y.
		int j_flg = 0;
		if((type & 1) != 0)j_flg |= 1;
		
		if((type & 2) != 0)
		{
			//のっぺり
			j_drawString(app, str, x, y + app.fonty, j_flg);
			// Drawing the same string one pixel apart gives a thicker stroke.
			j_drawString(app, str, x+1, y + app.fonty, j_flg);
		}
		else if((type & 4) != 0)
		{
			//縁取り
			_setColor(app.huti_col);
			j_drawString(app, str, x - 2, y + app.fonty, j_flg);
			j_drawString(app, str, x    , y + app.fonty - 2, j_flg);
			j_drawString(app, str, x + 2, y + app.fonty, j_flg);
			j_drawString(app, str, x    , y + app.fonty + 2, j_flg);
			
			// The outline and shadow branches finish on shared_data.now_col, so that is the colour
			// left in effect afterwards.
			__setColor(app,shared_data.now_col);
			j_drawString(app, str, x    , y + app.fonty, j_flg);
		}
		else if((type & 8) != 0)
		{
			//影付き
			_setColor(app.shadow_col);
			j_drawString(app, str, x + 1, y + 1 + app.fonty, j_flg);
			__setColor(app,shared_data.now_col);
			j_drawString(app, str, x    , y     + app.fonty, j_flg);
		}
		else
		{
			//あたりまえ
			j_drawString(app, str, x, y + app.fonty, j_flg);
		}
	}
	
	/// <summary>
	/// Draws one character at a time, each ofx pixels right of the last. Centring shifts x left by
	/// half the total width instead of using centred drawing, so j_flg stays 0. Five characters at
	/// ofx 12 move x left by 30.
	/// </summary>
	void drawString_sub(gameSystem.GameLib app, string str, int x, int y, int type, int ofx)
	{
		int i;
		int j_flg = 0;		//横
		if((type & 1) != 0)
		{
			//中心
			x -= str.Length * ofx /2;
		}
		for (i = 0; i < str.Length; i++)
		{
			if((type & 2) != 0)
			{
				//のっぺり
				j_drawString(app, str.Substring(i,1), x, y + app.fonty, j_flg);
				j_drawString(app, str.Substring(i,1), x+1, y + app.fonty, j_flg);
			}
			else if((type & 4) != 0)
			{
				//縁取り
				_setColor(app.huti_col);
				j_drawString(app, str.Substring(i,1), x - 2, y + app.fonty, j_flg);
				j_drawString(app, str.Substring(i,1), x    , y + app.fonty - 2, j_flg);
				j_drawString(app, str.Substring(i,1), x + 2, y + app.fonty, j_flg);
				j_drawString(app, str.Substring(i,1), x    , y + app.fonty + 2, j_flg);
				
				__setColor(app,shared_data.now_col);
				j_drawString(app, str.Substring(i,1), x    , y + app.fonty, j_flg);
			}
			else if((type & 8) != 0)
			{
				//影付き
				_setColor(app.shadow_col);
				j_drawString(app, str.Substring(i,1), x + 1, y + 1 + app.fonty, j_flg);
				__setColor(app,shared_data.now_col);
				j_drawString(app, str.Substring(i,1), x    , y     + app.fonty, j_flg);
			}
			else
			{
				//あたりまえ
				j_drawString(app, str.Substring(i,1), x, y + app.fonty, j_flg);
			}
			x += ofx;
		}
	}		
		
	

	/// <summary>
	/// Same cell-to-rectangle lookup as id_drawImageNum, drawn with drawAtPointMapBuff_Write.
	/// </summary>
	void drawImageNum(gameSystem.GameLib app, int idx, int x,int y)
	{
		if( idx >= SYS_KEY_BUTTON_ON )return;
		
		int x1 = idx % app.map_cel_line_x;
		int y1 = idx / app.map_cel_line_x;
		drawAtPointMapBuff_Write(shared_data.map_write_texture, (int)x, (int)y,  x1 * app.map_cel_size, y1 * app.map_cel_size,  app.map_cel_size, app.map_cel_size, 1);
	}

	void _drawImageNum(gameSystem.GameLib app, int idx, int x,int y)
	{
		// Only idx and the position are passed on.
		java__drawImageNum(idx,x,y);
	}
	

	
	/// <summary>
	/// Fills an ellipse centred on (x, y) as a rounded rectangle whose corner arcs span the full
	/// width and height. Centre (50,40) with rx 10 and ry 5 fills a 20x10 box at (40,35).
	/// </summary>
	void fillCircle(gameSystem.GameLib app, int x, int y, int rx, int ry)
	{
		fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}
	
	void drawCircle(gameSystem.GameLib app, int x, int y, int rx, int ry)
	{
		// Outline counterpart of fillCircle, with the same box arithmetic.
		drawRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}	
	
	
	//縦グラデーション
	void fillRectGradationY(gameSystem.GameLib app, int x1, int y1, int sx, int sy, int col, int col2, int dankai)
	{
		// Paints a top-to-bottom gradient from col to col2 in bands of sy/dankai rows, at least 1.
		// Each 0xRRGGBB channel is interpolated by ofs/(sy-1), and bits above the low 24 are
		// ignored.
		int y_end, step;
		
		int r1 = (col >> 16) & 0xff;
		int g1 = (col >> 8) & 0xff;
		int b1 = (col ) & 0xff;
		
		int r2 = (col2 >> 16) & 0xff;
		int g2 = (col2 >> 8) & 0xff;
		int b2 = (col2 ) & 0xff;
		
		y_end = y1 + sy;
		step = sy / dankai;
		if(step < 1)step = 1;
		// A 1-dot fill is one band at ofs 0; the divisor sy - 1 must not be 0.
		if(sy < 2)sy = 2;
		int r, g, b;
		int ofs = 0;
		for(; y1 <= y_end - step; y1 += step)
		{
			// With red going from 0 to 255, sy 100 and step 25, the band at ofs 50 gets 255*50/99
			// = 128. The last band starts at ofs 75, so its colour stops short of col2.
			r = r1 + (r2 - r1) * ofs / (sy - 1);
			g = g1 + (g2 - g1) * ofs / (sy - 1);
			b = b1 + (b2 - b1) * ofs / (sy - 1);
			
			__setColor(app, (r << 16) + (g << 8) + b);
			_fillRect(x1, y1, sx, step);
			ofs += step;
		}
	}
	
	//灰色レクト作成
	void fillRectHalf(gameSystem.GameLib app, int x, int y, int z, int wh, int ht, int color)
	{
		// shared_data.alpha_mode 0, 1 or anything else becomes draw flag 1, 2 or 3. The comments
		// name these 3d, 2d and 2d half.
		if(shared_data.alpha_mode == 0)		//3d
		{
			fillRectPoly(x, y, z, wh, ht, color, 1);
		}
		else if(shared_data.alpha_mode == 1)	//2d_
		{
			fillRectPoly(x, y, z, wh, ht, color, 2);
		}
		else	//2d_half
		{
			fillRectPoly(x, y, z, wh, ht, color, 3);
		}
	}
	
	/// <summary>
	/// Same mode-to-flag mapping as fillRectHalf, with the angle passed on to fillRectPolyAng.
	/// </summary>
	void fillRectHalfAng(gameSystem.GameLib app, int x, int y, int z, int wh, int ht, int color, int ang)
	{
		if(shared_data.alpha_mode == 0)		//3d
		{
			fillRectPolyAng(x, y, z, wh, ht, color, 1, ang);
		}
		else if(shared_data.alpha_mode == 1)	//2d_
		{
			fillRectPolyAng(x, y, z, wh, ht, color, 2, ang);
		}
		else	//2d_half
		{
			fillRectPolyAng(x, y, z, wh, ht, color, 3, ang);
		}
	}	
	
	void fillRectPoly(int x, int y, int z, int wh, int ht, int color, int flg)
	{
		// The single colour is wrapped in a one-element array, and its length (1) is passed as the
		// colour count.
		int[] col = new int[] {color};
		drawPoly_col(x,y,wh,ht,0,col,col.Length,flg);
	}
	
	
	void fillTriangleHalf(gameSystem.GameLib app, int x1, int y1, int x2, int y2, int x3, int y3, int z, int color)
	{
		// Same mode-to-flag mapping as fillRectHalf, for triangles.
		if(shared_data.alpha_mode == 0) {		//3d
			fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 1);
		} else if(shared_data.alpha_mode == 1) {	//2d_
			fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 2);
		} else {	//2d_half
			fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 3);
		}
	}
	
	void fillTrianglePoly(int x1, int y1, int x2, int y2, int x3, int y3, int z, int color, int flg)
	{
		int[] col = new int[] {color};
		// The vertices are packed as x,y pairs, so the count passed is 6.
		int[] point = new int[] {x1,y1,x2,y2,x3,y3};
		
		drawTriangle_col(point, point.Length, 0, col, col.Length, flg);

	}
	
	void drawTex3D(gameSystem.GameLib app, int img_idx, int x, int y, int z, int alpha_flg, int size)
	{
		// Passes drawTex3D_img both the entry of app.all_idx for img_idx and img_idx itself.
		drawTex3D_img(app,app.all_idx[img_idx],img_idx, x, y, z, alpha_flg, size);
	}	
	
}
