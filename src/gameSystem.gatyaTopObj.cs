public partial class gameSystem{
	/// <summary>
	/// Builds one gacha result into wep_data and returns the rarity tier it drew. When
	/// kakin_gatya_mode is 0 it makes a weapon from per-rank tables with up to
	/// gatya_op_num_tbl[rank] options. Otherwise it picks an item package. gatya_play reads the two
	/// output layouts that the end of each branch writes.
	/// </summary>
	int gatya_item_generate(GameLib app,int wep_type,int rank,short[] wep_data)
	{
		int gatya_pkg;
		int i;
		int j;
		int k;
		int l;
		int opt_max;
		int m;
		int item_rare;
		short item_no;
		short item_atk;
		short pkg_no;
		short work_s;
		short[,] gatya_op_work=new short[4,2];
		short[,] gatya_op_ctrl_tbl=new short[3,KEY_DIR_6];
		int[] gatya_op_ctrl_max=new int[3];
		int[] pkg_ref_tbl=new int[KEY_DIR_6];
		// One roll serves as the rarity roll in both branches; the item branch at the else reuses
		// it rather than rolling again.
		m=srnd_i(app,1,100);
		if(app.kakin_gatya_mode==0)
		{
			item_rare=0;
			// Walks the weights, subtracting each miss. With weights {60,30,10} and m=75: 75 is
			// not below 60, so m becomes 15; 15 is below 30, so item_rare is 1.
			for(;item_rare<gatya_rare_tbl[0][rank].Length;++item_rare)
			{
				if(m<gatya_rare_tbl[0][rank][item_rare])
				{
					break;
				}
				m-=gatya_rare_tbl[0][rank][item_rare];
			}
			if(app.gatya_event_flg!=0)
			{
				// While an event flag is set, the weapon is always drawn from rarity tier 0,
				// whatever the roll gave.
				item_rare=0;
			}
			opt_max=gatya_item_tbl[rank][wep_type][item_rare].Length;
			m=srnd_i(app,1,opt_max);
			item_no=gatya_item_tbl[rank][wep_type][item_rare][m];
			item_atk=gatya_atk_tbl[rank][item_rare];
			// Copies the three option tiers for this rank into a working table, padding unused
			// slots with -1 and counting the real entries in gatya_op_ctrl_max. Picks below then
			// only touch this copy.
			j=0;
			for(;j<3;++j)
			{
				opt_max=gatya_op_tbl[rank][j].Length;
				gatya_op_ctrl_max[j]=0;
				i=0;
				for(;i<KEY_DIR_6;++i)
				{
					if(i<opt_max)
					{
						gatya_op_ctrl_tbl[j,i]=gatya_op_tbl[rank][j][i];
						++gatya_op_ctrl_max[j];
					}
					else
					{
						gatya_op_ctrl_tbl[j,i]=-1;
					}
				}
			}
			gatya_pkg=0;
			i=0;
			// Each option attempt first picks a tier by the same weight walk. If the roll passes
			// every weight, that attempt adds no option, so fewer options than
			// gatya_op_num_tbl[rank] can result. gatya_op_work has room for four.
			for(;i<gatya_op_num_tbl[rank];++i)
			{
				m=srnd_i(app,1,100);
				j=0;
				for(;j<gatya_rare_tbl[1][rank].Length;++j)
				{
					if(m<gatya_rare_tbl[1][rank][j])
					{
						k=srnd_i(app,1,gatya_op_ctrl_max[j]);
						gatya_op_work[gatya_pkg,0]=gatya_op_ctrl_tbl[j,k];
						pkg_no=gatya_op_ctrl_tbl[j,k];
						// Removes the chosen option id from all three tiers, so one weapon never
						// gets the same option twice. The slot is set to -1, swapped along to the
						// end of the live entries, and the tier count shrinks by one.
						l=0;
						for(;l<3;++l)
						{
							k=0;
							for(;k<gatya_op_ctrl_max[l];++k)
							{
								if(gatya_op_ctrl_tbl[l,k]==pkg_no)
								{
									break;
								}
							}
							if(k<gatya_op_ctrl_max[l])
							{
								gatya_op_ctrl_tbl[l,k]=-1;
								while(k<gatya_op_ctrl_max[l]-1)
								{
									work_s=gatya_op_ctrl_tbl[l,k];
									gatya_op_ctrl_tbl[l,k]=gatya_op_ctrl_tbl[l,k+1];
									gatya_op_ctrl_tbl[l,k+1]=work_s;
									++k;
								}
								--gatya_op_ctrl_max[l];
							}
						}
						// Rolls the option level with the weights in gatya_rare_tbl[2]. If no
						// weight matches, the level slot keeps whatever an earlier call left in
						// that row.
						m=srnd_i(app,1,100);
						l=0;
						for(;l<gatya_rare_tbl[2][rank].Length;++l)
						{
							if(m<gatya_rare_tbl[2][rank][l])
							{
								gatya_op_work[gatya_pkg,1]=gatya_op_lv_tbl[rank][l];
								break;
							}
							m-=gatya_rare_tbl[2][rank][l];
						}
						// Option KEY_DIR_8 gets a quarter of the rolled level, with a floor of 1.
						// For example, 10 becomes 2, and 3 becomes 0 and is raised to 1.
						if(gatya_op_work[gatya_pkg,0]==KEY_DIR_8)
						{
							gatya_op_work[gatya_pkg,1]/=4;
							if(gatya_op_work[gatya_pkg,1]==0)
							{
								gatya_op_work[gatya_pkg,1]=1;
							}
						}
						++gatya_pkg;
						break;
					}
					m-=gatya_rare_tbl[1][rank][j];
				}
			}
			// Weapon layout: [0] item number, [1] attack, [2] option count, then (option id,
			// level) pairs from index 3. Pairs past the count are filled with -1.
			wep_data[0]=item_no;
			wep_data[1]=item_atk;
			wep_data[2]=(short)gatya_pkg;
			j=0;
			i=3;
			for(;i<wep_data.Length;i+=2)
			{
				if(j<gatya_pkg)
				{
					wep_data[i+0]=gatya_op_work[j,0];
					wep_data[i+1]=gatya_op_work[j,1];
					++j;
				}
				else
				{
					wep_data[i+0]=-1;
					wep_data[i+1]=-1;
				}
			}
		}
		else
		{
			item_rare=0;
			for(;item_rare<gatya_rare_tbl[3][rank].Length;++item_rare)
			{
				if(m<gatya_rare_tbl[3][rank][item_rare])
				{
					break;
				}
				m-=gatya_rare_tbl[3][rank][item_rare];
			}
			opt_max=gatya_seed_item_tbl[rank][item_rare].Length;
			// Collects the indices of the packages that may be drawn into pkg_ref_tbl. A package
			// whose first entry is 325 or more names a party character (KEY_DIR_5 + entry - 325).
			// If chk_all_party_chr returns nonzero for it, the slot is taken back and opt_max
			// shrinks, so that package cannot be drawn.
			gatya_pkg=0;
			i=0;
			for(;i<gatya_seed_item_tbl[rank][item_rare].Length;++i)
			{
				pkg_ref_tbl[gatya_pkg++]=i;
				if(gatya_seed_item_tbl[rank][item_rare][i][0]>=325)
				{
					if(chk_all_party_chr(app,(KEY_DIR_5+gatya_seed_item_tbl[rank][item_rare][i][0])-325)!=0)
					{
						--opt_max;
						--gatya_pkg;
					}
				}
			}
			// The random value indexes the filtered list, then is mapped back to the package's
			// real index in the table.
			pkg_no=(short)srnd_i(app,1,opt_max);
			pkg_no=(short)pkg_ref_tbl[pkg_no];
			i=0;
			for(;i<wep_data.Length;++i)
			{
				wep_data[i]=0;
			}
			// Item layout: everything zeroed, [0] pair count, [1] package index counted across all
			// rarities of the rank, then (item number, count) pairs from index 2.
			wep_data[0]=(short)(gatya_seed_item_tbl[rank][item_rare][pkg_no].Length/2);
			gatya_pkg=0;
			// Adds the package counts of the lower rarities. If tiers 0 and 1 hold 4 and 3
			// packages and pkg_no is 2 in tier 2, wep_data[1] is 9.
			i=0;
			for(;i<item_rare;++i)
			{
				gatya_pkg+=gatya_seed_item_tbl[rank][i].Length;
			}
			wep_data[1]=(short)(gatya_pkg+pkg_no);
			i=0;
			for(;i<gatya_seed_item_tbl[rank][item_rare][pkg_no].Length;++i)
			{
				wep_data[2+i]=gatya_seed_item_tbl[rank][item_rare][pkg_no][i];
			}
		}
		return item_rare;
	}
	/// <summary>
	/// Runs a single or an 11-draw gacha, grants the results, charges the cost and saves. mode 1
	/// draws with type 0 and rank 0 and pays through item 321. Other modes use selOdr and selOpt+1
	/// and subtract a price through sint_add on kakin_hensu. With test_flg set it only generates
	/// results. The returned rarity and ret_wep_idx are those of the first draw.
	/// </summary>
	short gatya_play(GameLib app,byte mode,out int ret_wep_idx,bool test_flg)
	{
		short item_rare;
		long time_now;
		int j;
		int k;
		if(test_flg==false)
		{
			if(app.gatya_renzoku_flg!=0)
			{
				app.gatya_renzoku_idx=1;
				app.gatya_rare_cnt=0;
				draw_2d_req_init(app);
				if(app.kakin_gatya_mode==0)
				{
					j=0;
					// The 11-draw fills renzoku_wep_rare_save and renzoku_wep_idx_save, and counts
					// draws of rarity 2 or more in gatya_rare_cnt.
					for(;j<11;++j)
					{
						if(mode==1)
						{
							app.renzoku_wep_rare_save[j]=(short)gatya_item_generate(app,0,0,app.generate_data);
						}
						else
						{
							app.renzoku_wep_rare_save[j]=(short)gatya_item_generate(app,app.selOdr,app.selOpt+1,app.generate_data);
						}
						// The option count in generate_data[2] decides how many (id, level) pairs
						// are passed after the attack value. One option gives 3 values. Any other
						// count, including 0, falls to the last case and passes all four pairs.
						if(app.generate_data[2]==1)
						{
							app.renzoku_wep_idx_save[j]=add_have_wep_item(app,app.generate_data[0],0,new short[]{app.generate_data[1],app.generate_data[3],app.generate_data[4]});
						}
						else if(app.generate_data[2]==2)
						{
							app.renzoku_wep_idx_save[j]=add_have_wep_item(app,app.generate_data[0],0,new short[]{app.generate_data[1],app.generate_data[3],app.generate_data[4],app.generate_data[5],app.generate_data[6]});
						}
						else if(app.generate_data[2]==3)
						{
							app.renzoku_wep_idx_save[j]=add_have_wep_item(app,app.generate_data[0],0,new short[]{app.generate_data[1],app.generate_data[3],app.generate_data[4],app.generate_data[5],app.generate_data[6],app.generate_data[7],app.generate_data[8]});
						}
						else
						{
							app.renzoku_wep_idx_save[j]=add_have_wep_item(app,app.generate_data[0],0,new short[]{app.generate_data[1],app.generate_data[3],app.generate_data[4],app.generate_data[5],app.generate_data[6],app.generate_data[7],app.generate_data[8],app.generate_data[9],app.generate_data[10]});
						}
						if(app.renzoku_wep_rare_save[j]>=2)
						{
							++app.gatya_rare_cnt;
						}
					}
					item_rare=app.renzoku_wep_rare_save[0];
					ret_wep_idx=app.renzoku_wep_idx_save[0];
					if(mode==1)
					{
						// Paying with item 321 puts the cost in item_chk_cnt first, because
						// item_chk takes its amount from that field.
						app.item_chk_cnt=gatya_10_price_tbl[0];
						item_chk(app,321,0);
					}
					else
					{
						sint_add(app,app.kakin_hensu,0,gatya_10_price_tbl[1]*-1);
						analytics_send_idx(app,68+app.selOdr,1L);
					}
					// The graphic id is offset by the rarity of the first draw only.
					draw_2d_req(app,(5106+item_rare),360+screen_ofx,240+screen_ofy);
				}
				else
				{
					j=0;
					for(;j<11;++j)
					{
						if(mode==1)
						{
							app.renzoku_wep_rare_save[j]=(short)gatya_item_generate(app,0,0,app.generate_data);
						}
						else
						{
							app.renzoku_wep_rare_save[j]=(short)gatya_item_generate(app,0,app.selOpt+1,app.generate_data);
						}
						if(app.renzoku_wep_rare_save[j]>=2)
						{
							++app.gatya_rare_cnt;
						}
						// In item mode renzoku_wep_idx_save holds the pair count of each draw, not
						// a weapon index. The pairs themselves go to renzoku_item_no_save and
						// renzoku_item_num_save.
						app.renzoku_wep_idx_save[j]=app.generate_data[0];
						k=0;
						for(;k<app.generate_data[0];++k)
						{
							app.renzoku_item_no_save[j,k]=app.generate_data[2+k*2];
							app.renzoku_item_num_save[j,k]=app.generate_data[3+k*2];
							// Entries of 325 and above are party characters and are added with
							// add_party. The rest are granted through item_chk with their count in
							// item_chk_cnt.
							if(app.generate_data[2+k*2]>=325)
							{
								add_party(app,(KEY_DIR_5+app.generate_data[2+k*2])-325,-1);
							}
							else
							{
								app.item_chk_cnt=app.generate_data[3+k*2];
								item_chk(app,app.generate_data[2+k*2],1);
							}
						}
					}
					item_rare=app.renzoku_wep_rare_save[0];
					ret_wep_idx=0;
					sint_add(app,app.kakin_hensu,0,gatya_10_price_tbl[2]*-1);
					analytics_send_idx(app,68,1L);
					draw_2d_req(app,(5106+item_rare),360+screen_ofx,240+screen_ofy);
				}
				time_now=now_get_game_time(app);
				app.startGameTime=currentTimeMillis();
				// The save slot number skips 3: a value in sys_save[4] of 3 or more is written to
				// the next slot up, because slot 3 is written right after. For example, 3 saves to
				// slot 4 and then to slot 3.
				if(app.sys_save[4]<3)
				{
					game_save(app,time_now,app.sys_save[4]);
				}
				else
				{
					game_save(app,time_now,app.sys_save[4]+1);
				}
				game_save(app,time_now,3);
				data_idx_save_short(app,app.kakin_hensu,6,0,app.kakin_hensu.Length);
			}
			else
			{
				draw_2d_req_init(app);
				if(app.kakin_gatya_mode==0)
				{
					if(mode==1)
					{
						item_rare=(short)gatya_item_generate(app,0,0,app.generate_data);
						item_chk(app,321,0);
						analytics_send_idx(app,66,1L);
					}
					else
					{
						item_rare=(short)gatya_item_generate(app,app.selOdr,app.selOpt+1,app.generate_data);
						// During an event the weapon draw in this mode charges nothing, and the
						// save at the end of this branch is also skipped.
						if(app.gatya_event_flg==0)
						{
							sint_add(app,app.kakin_hensu,0,gatya_price_tbl[app.selOpt]*-1);
							analytics_send_idx(app,66+app.selOdr,1L);
						}
					}
					draw_2d_req(app,(5106+item_rare),360+screen_ofx,240+screen_ofy);
					if(app.generate_data[2]==1)
					{
						ret_wep_idx=add_have_wep_item(app,app.generate_data[0],0,new short[]{app.generate_data[1],app.generate_data[3],app.generate_data[4]});
					}
					else if(app.generate_data[2]==2)
					{
						ret_wep_idx=add_have_wep_item(app,app.generate_data[0],0,new short[]{app.generate_data[1],app.generate_data[3],app.generate_data[4],app.generate_data[5],app.generate_data[6]});
					}
					else if(app.generate_data[2]==3)
					{
						ret_wep_idx=add_have_wep_item(app,app.generate_data[0],0,new short[]{app.generate_data[1],app.generate_data[3],app.generate_data[4],app.generate_data[5],app.generate_data[6],app.generate_data[7],app.generate_data[8]});
					}
					else
					{
						ret_wep_idx=add_have_wep_item(app,app.generate_data[0],0,new short[]{app.generate_data[1],app.generate_data[3],app.generate_data[4],app.generate_data[5],app.generate_data[6],app.generate_data[7],app.generate_data[8],app.generate_data[9],app.generate_data[10]});
					}
				}
				else
				{
					if(mode==1)
					{
						item_rare=(short)gatya_item_generate(app,0,0,app.generate_data);
						item_chk(app,321,0);
						analytics_send_idx(app,66,1L);
					}
					else
					{
						item_rare=(short)gatya_item_generate(app,0,app.selOpt+1,app.generate_data);
						// A single item-mode draw always uses the fourth price entry, whatever
						// selOpt is.
						sint_add(app,app.kakin_hensu,0,gatya_price_tbl[3]*-1);
						analytics_send_idx(app,67,1L);
					}
					draw_2d_req(app,(5106+item_rare),360+screen_ofx,240+screen_ofy);
					j=0;
					for(;j<app.generate_data[0];++j)
					{
						if(app.generate_data[2+j*2]>=325)
						{
							add_party(app,(KEY_DIR_5+app.generate_data[2+j*2])-325,-1);
						}
						else
						{
							app.item_chk_cnt=app.generate_data[3+j*2];
							item_chk(app,app.generate_data[2+j*2],1);
						}
					}
					ret_wep_idx=0;
				}
				if(app.gatya_event_flg==0)
				{
					time_now=now_get_game_time(app);
					app.startGameTime=currentTimeMillis();
					if(app.sys_save[4]<3)
					{
						game_save(app,time_now,app.sys_save[4]);
					}
					else
					{
						game_save(app,time_now,app.sys_save[4]+1);
					}
					game_save(app,time_now,3);
					data_idx_save_short(app,app.kakin_hensu,6,0,app.kakin_hensu.Length);
				}
			}
		}
		else
		{
			if(app.kakin_gatya_mode==0)
			{
				if(mode==1)
				{
					item_rare=(short)gatya_item_generate(app,0,0,app.generate_data);
				}
				else
				{
					item_rare=(short)gatya_item_generate(app,app.selOdr,app.selOpt+1,app.generate_data);
				}
			}
			else
			{
				if(mode==1)
				{
					item_rare=(short)gatya_item_generate(app,0,0,app.generate_data);
				}
				else
				{
					item_rare=(short)gatya_item_generate(app,0,app.selOpt+1,app.generate_data);
				}
			}
			// Test draws add no weapons or items and charge nothing, but in item mode
			// (kakin_gatya_mode != 0) party members (entries 325 and up) are still added.
			j=0;
			for(;app.kakin_gatya_mode!=0&&j<app.generate_data[0];++j)
			{
				if(app.generate_data[2+j*2]>=325)
				{
					add_party(app,(KEY_DIR_5+app.generate_data[2+j*2])-325,-1);
				}
			}
			ret_wep_idx=-1;
		}
		return item_rare;
	}
	/// <summary>
	/// Sets the horizontal wind used by the type 1 objects in map_top_obj_draw. vec 0 and 2 give
	/// strength 5 when scr_hensu[299] is above 0, otherwise 4 or 8 by the flag. vec 0 flips the
	/// sign, and any other vec gives no wind.
	/// </summary>
	void map_top_obj_wind_set(GameLib app,int vec)
	{
		app.map_top_obj_wind=0;
		if(vec==0||vec==2)
		{
			if(app.scr_hensu[299]>0)
			{
				app.map_top_obj_wind=5;
			}
			else
			{
				if(app.scr_flg[KEY_DIR_23]==0)
				{
					app.map_top_obj_wind=4;
				}
				else
				{
					app.map_top_obj_wind=8;
				}
			}
			if(vec==0)
			{
				app.map_top_obj_wind*=-1;
			}
		}
	}
	/// <summary>
	/// Returns 1 if the point is inside any row of world_snow_area_tbl, read as {x0, y0, x1, y1}.
	/// The lower edges are inside and the upper edges outside.
	/// </summary>
	int snow_area_chk(GameLib app,int x,int y)
	{
		int i;
		int l;
		int ret;
		ret=0;
		l=world_snow_area_tbl.GetLength(0);
		i=0;
		for(;i<l;++i)
		{
			if((x>=world_snow_area_tbl[i,0]&&x<world_snow_area_tbl[i,2])&&(y>=world_snow_area_tbl[i,1]&&y<world_snow_area_tbl[i,3]))
			{
				ret=1;
				break;
			}
		}
		return ret;
	}
	/// <summary>
	/// Returns the index of the first stop area holding the point. It also returns 0 when none
	/// matches, so a miss cannot be told apart from area 0.
	/// </summary>
	int map_stop_area_chk(GameLib app,int x,int y)
	{
		int i;
		int ret;
		ret=0;
		i=0;
		for(;i<app.scr_stop_cnt;++i)
		{
			if((x>=app.scr_stop[i][0]&&x<app.scr_stop[i][2])&&(y>=app.scr_stop[i][1]&&y<app.scr_stop[i][3]))
			{
				ret=i;
				break;
			}
		}
		return ret;
	}
	/// <summary>
	/// Clears all 400 object slots and the spawn timers and modes, then lets map_top_obj_chk decide
	/// whether objects run in the current area.
	/// </summary>
	void map_top_obj_init(GameLib app)
	{
		int i;
		app.map_top_obj_on=0;
		app.map_top_obj_make_time=0;
		app.map_top_obj_make_time_max=0;
		app.map_top_obj_type=0;
		app.map_top_obj_mode=0;
		app.map_top_obj_sub_time=0;
		i=0;
		for(;i<400;++i)
		{
			app.map_top_obj_use[i]=-1;
			app.map_top_obj_x[i]=0;
			app.map_top_obj_y[i]=0;
			app.map_top_obj_ptn[i]=-1;
		}
		map_top_obj_chk(app);
	}
	/// <summary>
	/// Takes the first free slot (use == -1) and returns its index, or -1 when all 400 are busy.
	/// Callers pass positions and speeds scaled by 65535; draw code divides by 65535 to get pixels.
	/// Alpha starts at 100.
	/// </summary>
	int map_top_obj_make(GameLib app,int type,int x,int y,int ptn,int spdx,int spdy)
	{
		int i;
		i=0;
		for(;i<400;++i)
		{
			if(app.map_top_obj_use[i]==-1)
			{
				break;
			}
		}
		if(i<400)
		{
			app.map_top_obj_use[i]=(sbyte)type;
			app.map_top_obj_x[i]=x;
			app.map_top_obj_y[i]=y;
			app.map_top_obj_ptn[i]=ptn;
			app.map_top_obj_spdx[i]=spdx;
			app.map_top_obj_spdy[i]=spdy;
			app.map_top_obj_time[i]=0;
			app.map_top_obj_alpha[i]=100;
			app.map_top_obj_work[i]=0;
			return i;
		}
		return -1;
	}
	/// <summary>
	/// scr_hensu[299] picks a row of top_obj_make_area_tbl, counting from 1. Element 0 of the row
	/// is the object type, and the rest are stop area indices where objects are on. Because a miss
	/// in map_stop_area_chk also gives 0, a row listing 0 also matches outside every area.
	/// </summary>
	void map_top_obj_chk(GameLib app)
	{
		int work;
		int i;
		sbyte ret;
		ret=0;
		if(app.scr_hensu[299]<=0)
		{
			app.map_top_obj_on=0;
			app.map_top_obj_type=0;
			return;
		}
		work=map_stop_area_chk(app,app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx]);
		i=1;
		for(;i<top_obj_make_area_tbl[app.scr_hensu[299]-1].Length;++i)
		{
			if(top_obj_make_area_tbl[app.scr_hensu[299]-1][i]==work)
			{
				ret=1;
				app.map_top_obj_type=top_obj_make_area_tbl[app.scr_hensu[299]-1][0];
				break;
			}
		}
		app.map_top_obj_on=ret;
	}
	/// <summary>
	/// Runs once per frame: spawns, moves, expires and draws the objects. Type 0 and 3 spawn every
	/// 600 frames, type 2 every 600 frames too. Type 3 also runs a mode cycle 0→1→2→3→0 that
	/// map_top_obj_draw2 shows as a darkening overlay. Spawning, and most movement, pause while
	/// rireki_disp_flg is set.
	/// </summary>
	void map_top_obj_draw(GameLib app)
	{
		int i;
		int j;
		int x=0;
		int y=0;
		int sp=0;
		int idx=-1;
		int[] wind_tbl={-32767,0,32767};
		int wind;
		int spdx;
		int r;
		int c;
		int u;
		int[] ofs=new int[3];
		if(app.map_top_obj_on!=0)
		{
			if(app.scr_flg[139]==0)
			{
				if(app.rireki_disp_flg==0)
				{
					app.map_top_obj_make_time++;
					if(app.map_top_obj_type==0||app.map_top_obj_type==3)
					{
						if(app.map_top_obj_make_time%600==0)
						{
							// A type 3 area may start its event every 600 frames, with a
							// KEY_DIR_16 percent chance. It starts only when Scr_lock_chk is false
							// and no message is waiting.
							if(app.map_top_obj_type==3&&app.map_top_obj_mode==0)
							{
								if(srnd(app)%100<KEY_DIR_16)
								{
									if(!Scr_lock_chk(app)&&app.scr_msg_wait==0)
									{
										app.map_top_obj_mode=1;
									}
								}
							}
							if(app.map_top_obj_type==0||app.map_top_obj_mode==0)
							{
								sp=srnd(app)&7;
								idx=top_obj_make_tbl[sp,1]+srnd(app)%3;
								// When zoomed or zoom_normal_flg is set, the spawn offsets are
								// doubled and the view is taken as centered. This keeps new
								// objects just above the visible area.
								if(layer_zoom[1]!=1.0f||zoom_normal_flg!=0)
								{
									x=(((app.scr_x-screen_width/2)+top_obj_make_tbl[sp,0]*2)+srnd(app)%128)-USER_KEY_BUTTON_MAX;
									y=(app.scr_y-240)-get_ptn_height(app,idx)*2;
								}
								else
								{
									x=((app.scr_x+top_obj_make_tbl[sp,0])+srnd(app)%128)-USER_KEY_BUTTON_MAX;
									y=app.scr_y-get_ptn_height(app,idx)*2;
								}
								map_top_obj_make(app,0,x*65535,y*65535,idx,top_obj_make_tbl[sp,2],top_obj_make_tbl[sp,3]);
							}
						}
						if(app.map_top_obj_type==3&&app.map_top_obj_mode>=1)
						{
							// Mode 1 lasts 10 frames before mode 2. Mode 3 lasts KEY_DIR_6 frames
							// before going back to 0.
							if(app.map_top_obj_mode==3)
							{
								app.map_top_obj_sub_time++;
								if(app.map_top_obj_sub_time>=KEY_DIR_6)
								{
									app.map_top_obj_mode=0;
									app.map_top_obj_sub_time=0;
								}
							}
							else if(app.map_top_obj_mode==1)
							{
								app.map_top_obj_sub_time++;
								if(app.map_top_obj_sub_time>=10)
								{
									app.map_top_obj_mode=2;
									app.map_top_obj_sub_time=0;
								}
							}
							else if(app.map_top_obj_mode==2)
							{
								// Mode 2 ends at once on a script lock or a waiting message.
								// Otherwise, every 300 frames it ends with a KEY_DIR_26 percent
								// chance.
								if(Scr_lock_chk(app))
								{
									app.map_top_obj_mode=3;
									app.map_top_obj_sub_time=0;
								}
								else if(app.scr_msg_wait!=0)
								{
									app.map_top_obj_mode=3;
									app.map_top_obj_sub_time=0;
								}
								else
								{
									if(app.map_top_obj_make_time%300==0)
									{
										if(srnd(app)%100<KEY_DIR_26)
										{
											app.map_top_obj_mode=3;
											app.map_top_obj_sub_time=0;
										}
									}
								}
								// Every 5 frames, mode 2 spawns a row of KEY_DIR_10 type 3 objects
								// across 1.5 screen widths above the top edge. The row is shifted
								// by the frame count so successive rows do not line up. Their
								// positions are screen coordinates, and their pattern is -1, so
								// this routine never draws them.
								if(app.map_top_obj_make_time%5==0)
								{
									idx=app.map_top_obj_make_time%10;
									j=KEY_DIR_10;
									i=0;
									for(;i<j;++i)
									{
										x=(-screen_ofx+(-screen_width/2+(screen_width+screen_width/2)/j*i))+srnd(app)%KEY_DIR_6-10-((screen_width+screen_width/2)/j/10*idx);
										y=(-screen_ofy-KEY_DIR_ANA_ALL)+srnd(app)%KEY_DIR_16;
										sp=map_top_obj_make(app,3,x*65535,y*65535,-1,(KEY_DIR_6-(srnd(app)%KEY_DIR_6-10))*65535,(KEY_DIR_26-(srnd(app)%KEY_DIR_6-10))*65535);
										if(sp>=0)
										{
											app.map_top_obj_work[sp]=330;
										}
									}
								}
							}
						}
					}
					else if(app.map_top_obj_type==2)
					{
						if(app.map_top_obj_make_time%600==0)
						{
							// Type 2 uses spawn rows 8 to 15. A random variant 0 to 7 is packed
							// into the pattern value with shift KEY_DIR_10 and read back the same
							// way when drawn; the pattern number is taken with the 16777215 mask.
							sp=(srnd(app)&7)+8;
							idx=(top_obj_make_tbl[sp,1]|((srnd(app)&7)<<KEY_DIR_10));
							if(layer_zoom[1]!=1.0f||zoom_normal_flg!=0)
							{
								x=(((app.scr_x-screen_width/2)+top_obj_make_tbl[sp,0]*2)+srnd(app)%128)-USER_KEY_BUTTON_MAX;
								y=(app.scr_y-240)-get_ptn_height(app,idx&16777215);
							}
							else
							{
								x=((app.scr_x+top_obj_make_tbl[sp,0])+srnd(app)%128)-USER_KEY_BUTTON_MAX;
								y=(app.scr_y+0)-get_ptn_height(app,idx&16777215);
							}
							map_top_obj_make(app,2,x*65535,y*65535,idx,top_obj_make_tbl[sp,2],top_obj_make_tbl[sp,3]);
						}
					}
				}
				wind=app.map_top_obj_wind*65535;
				// Clipping is turned off while the objects are drawn and turned back on
				// afterwards.
				clip_enable_flg=false;
				i=0;
				for(;i<400;++i)
				{
					if(app.map_top_obj_use[i]>=0)
					{
						if(app.map_top_obj_use[i]==0)
						{
							app.map_top_obj_x[i]+=app.map_top_obj_spdx[i];
							app.map_top_obj_y[i]+=app.map_top_obj_spdy[i];
							x=app.map_top_obj_x[i]/65535-app.scr_x;
							y=app.map_top_obj_y[i]/65535-app.scr_y;
							// While the type 3 event is active, type 0 objects lose 10 alpha per
							// frame. From 100 they reach 0 in 10 frames and are then freed.
							if(app.map_top_obj_mode>=1)
							{
								app.map_top_obj_alpha[i]-=10;
								if(app.map_top_obj_alpha[i]<=0)
								{
									app.map_top_obj_alpha[i]=0;
								}
							}
						}
						else if(app.map_top_obj_use[i]==1)
						{
							if(app.rireki_disp_flg==0)
							{
								// Type 1 objects jitter left or right by up to half a pixel
								// (±32767 of 65535) and drift down. Only while on screen do they
								// get the wind. With wind set, one that crosses an edge by less
								// than 10 pixels wraps to the other side.
								spdx=wind_tbl[srnd(app)%3];
								app.map_top_obj_x[i]+=spdx;
								app.map_top_obj_y[i]+=((srnd(app)%3)*65535+app.map_top_obj_spdy[i]);
								if(app.map_top_obj_x[i]/65535>=-screen_ofx&&app.map_top_obj_x[i]/65535<720+screen_ofx)
								{
									app.map_top_obj_x[i]+=wind;
								}
							}
							x=app.map_top_obj_x[i]/65535;
							y=app.map_top_obj_y[i]/65535;
							if(app.map_top_obj_wind!=0)
							{
								if(app.map_top_obj_x[i]/65535>=720+screen_ofx&&app.map_top_obj_x[i]/65535<720+screen_ofx+10)
								{
									app.map_top_obj_x[i]=(-screen_ofx*65535);
								}
								else if(app.map_top_obj_x[i]/65535<-screen_ofx&&app.map_top_obj_x[i]/65535>-screen_ofx-10)
								{
									app.map_top_obj_x[i]=((720+screen_ofx-1)*65535);
								}
							}
						}
						else if(app.map_top_obj_use[i]==2)
						{
							if(app.rireki_disp_flg==0)
							{
								app.map_top_obj_x[i]+=app.map_top_obj_spdx[i];
								app.map_top_obj_y[i]+=app.map_top_obj_spdy[i];
							}
							x=app.map_top_obj_x[i]/65535-app.scr_x;
							y=app.map_top_obj_y[i]/65535-app.scr_y;
						}
						else if(app.map_top_obj_use[i]==3)
						{
							app.map_top_obj_x[i]+=app.map_top_obj_spdx[i];
							app.map_top_obj_y[i]+=app.map_top_obj_spdy[i];
							x=app.map_top_obj_x[i]/65535;
							y=app.map_top_obj_y[i]/65535;
						}
						if(app.rireki_disp_flg==0)
						{
							app.map_top_obj_time[i]++;
						}
						// Type 3 objects are freed past the bottom or right edge. Every type is
						// freed below 1.5 screen heights or at alpha 0.
						if((app.map_top_obj_use[i]==3&&((y>=480+screen_ofy||x>=720+screen_ofx))||(y>=screen_height+screen_height/2||app.map_top_obj_alpha[i]==0)))
						{
							app.map_top_obj_use[i]=-1;
						}
						else
						{
							if(app.map_top_obj_ptn[i]>=0)
							{
								if(app.map_top_obj_use[i]==2)
								{
									r=app.map_top_obj_ptn[i]>>KEY_DIR_10&255;
									idx=app.map_top_obj_ptn[i]&16777215;
									j=0;
									// Each of the three kumo2_ctrl_tbl entries {from, to, period}
									// gives a triangle wave over map_top_obj_time. With from 80,
									// to 100, period 40 and time 30: c=30 is past the half (20),
									// so c=10 and ofs = 100 + (80-100)*10/20 = 90.
									for(;j<3;++j)
									{
										c=app.map_top_obj_time[i]%kumo2_ctrl_tbl[r,j,2];
										u=kumo2_ctrl_tbl[r,j,2];
										if(c<u/2)
										{
											ofs[j]=kumo2_ctrl_tbl[r,j,0]+((kumo2_ctrl_tbl[r,j,1]-kumo2_ctrl_tbl[r,j,0])*c)/(u/2);
										}
										else
										{
											c-=u/2;
											ofs[j]=kumo2_ctrl_tbl[r,j,1]+((kumo2_ctrl_tbl[r,j,0]-kumo2_ctrl_tbl[r,j,1])*c)/(u/2);
										}
									}
									r=app.all_idx[idx];
									c=idx*0x00000004;
									j=kumo2_col_tbl[app.scr_hensu[299]-1];
									// ofs[2] and ofs[1] are the horizontal and vertical scale in
									// percent, and the draw position moves back by half the growth
									// so the cloud scales about its middle. ofs[0] is passed as a
									// further drawing parameter.
									SprReqSubRGB(shared_data.all_img[r],x-(app.all_ptn[c+2]*ofs[2])/100/2,y-(app.all_ptn[c+3]*ofs[1])/100/2,app.all_ptn[c+0],app.all_ptn[c+1],app.all_ptn[c+2],app.all_ptn[c+3],0,0,(float)ofs[2]/100,(float)ofs[1]/100,0,0,0,ofs[0],j);
								}
								else if(app.map_top_obj_use[i]==0)
								{
									draw_ptn_sub2(app,app.map_top_obj_ptn[i],x,y,200,200,0,app.map_top_obj_alpha[i],100,0,0,0,0,0,0);
								}
								else
								{
									draw_ptn(app,app.map_top_obj_ptn[i],x,y);
								}
							}
						}
					}
				}
				clip_enable_flg=true;
			}
		}
	}
	/// <summary>
	/// Draws the full-screen overlay for the type 3 event modes. Mode 1 fades in as sub_time rises,
	/// with alpha (sub_time/2)*10*255/100, up to 102 at sub_time 8 or 9. Mode 3 holds that level
	/// for 10 frames and then fades it back down. Mode 2 uses a fixed color value.
	/// </summary>
	void map_top_obj_draw2(GameLib app)
	{
		int i;
		int x;
		int y;
		x=0;
		y=0;
		if(app.map_top_obj_on!=0)
		{
			if(app.scr_flg[139]==0)
			{
				if(app.map_top_obj_mode==1)
				{
					i=app.map_top_obj_sub_time/2;
					fillRectRGB(-screen_ofx,-screen_ofy,screen_width,screen_height,0|((i*10*255)/100)<<KEY_DIR_10,0,1);
				}
				else if(app.map_top_obj_mode==3)
				{
					i=0;
					if(app.map_top_obj_sub_time>=10)
					{
						i=(app.map_top_obj_sub_time-10)/2;
					}
					fillRectRGB(-screen_ofx,-screen_ofy,screen_width,screen_height,0|(((5-i)*10*255)/100)<<KEY_DIR_10,0,1);
				}
				else if(app.map_top_obj_mode==2)
				{
					fillRectRGB(-screen_ofx,-screen_ofy,screen_width,screen_height,2130706432,0,1);
				}
				clip_enable_flg=false;
				i=0;
				for(;i<400;++i)
				{
					if(app.map_top_obj_use[i]>=0)
					{
						if(app.map_top_obj_use[i]==3)
						{
							x=app.map_top_obj_x[i]/65535;
							y=app.map_top_obj_y[i]/65535;
						}
					}
				}
				clip_enable_flg=true;
			}
		}
	}
	/// <summary>
	/// Shifts type 0 objects by a pixel offset, scaled to the 65535 units, so they keep their world
	/// place. It does nothing unless scr_hensu[299] is 0 or less.
	/// </summary>
	void map_top_obj_ofs_add(GameLib app,int ofx,int ofy)
	{
		int i;
		if(app.scr_hensu[299]<=0)
		{
			if(app.map_top_obj_on!=0)
			{
				if(app.scr_flg[139]==0)
				{
					i=0;
					for(;i<400;++i)
					{
						if(app.map_top_obj_use[i]>=0)
						{
							if(app.map_top_obj_use[i]==0)
							{
								app.map_top_obj_x[i]+=ofx*65535;
								app.map_top_obj_y[i]+=ofy*65535;
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Fills the screen with one tinted layer when the player stands in a listed stop area. Each
	/// top_half_area_tbl row holds: a flag index (negative means no flag needed), the
	/// scr_hensu[299] value it applies to, color, alpha percent, alpha mode, then stop area
	/// indices. Only the first matching row is drawn, and alpha_mode is reset to 0 afterwards.
	/// </summary>
	void top_half_draw(GameLib app)
	{
		int i;
		int j;
		int idx;
		idx=map_stop_area_chk(app,app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx]);
		i=0;
		for(;i<top_half_area_tbl.Length;++i)
		{
			if(top_half_area_tbl[i][1]==app.scr_hensu[299])
			{
				if(top_half_area_tbl[i][0]<0||app.scr_flg[top_half_area_tbl[i][0]]!=0)
				{
					j=5;
					for(;j<top_half_area_tbl[i].Length;++j)
					{
						if(top_half_area_tbl[i][j]==idx)
						{
							break;
						}
					}
					if(j<top_half_area_tbl[i].Length)
					{
						shared_data.alpha_mode=(sbyte)top_half_area_tbl[i][4];
						fillRectRGB(-screen_ofx,-screen_ofy,screen_width,screen_height,top_half_area_tbl[i][2]|((top_half_area_tbl[i][3]*255)/100)<<KEY_DIR_10,0,1);
						shared_data.alpha_mode=0;
						break;
					}
				}
			}
		}
	}
	/// <summary>
	/// Characters below 3 map to patterns 82 to 84, and those from KEY_DIR_5 up start at 93. The
	/// others derive a pattern from two script variables in a 130-wide block per character. For
	/// chr=3 the block starts at 4391, giving 82 + (a*2+b)%11.
	/// </summary>
	short get_ply_ptn(GameLib app,int chr)
	{
		short ret;
		int idx;
		idx=4001+chr*130;
		if(chr<3)
		{
			ret=(short)(82+chr);
		}
		else if(chr>=KEY_DIR_5)
		{
			ret=(short)(93+(chr-KEY_DIR_5));
		}
		else
		{
			ret=(short)(82+((app.scr_hensu[idx+KEY_DIR_7]*2+app.scr_hensu[idx+107])%11));
		}
		return ret;
	}
	int item_icon_ptn_get(GameLib app,int item_no)
	{
		int ret;
		ret=get_item_icon(item_no);
		return ret;
	}
	/// <summary>
	/// Sets up three title background objects at random positions and speeds. The random state is
	/// saved first and restored at the end, so the main random sequence is left as it was. Burning
	/// millisecond%100 calls varies the layout between launches.
	/// </summary>
	void draw_title_init(GameLib app)
	{
		int i;
		int j;
		int[] bg_x={200,400,600,800};
		long a;
		long x;
		long y;
		long z;
		System.DateTime time;
		time=System.DateTime.Now;
		app.title_bg_cnt=0;
		app.title_bg_cnt2=0;
		app.title_bg_add=32767;
		i=0;
		for(;i<10;++i)
		{
			app.title_bg_use[i]=0;
		}
		a=app.srnd_x[0];
		x=app.srnd_y[0];
		y=app.srnd_z[0];
		z=app.srnd_w[0];
		j=time.Millisecond%100;
		i=0;
		for(;i<j;++i)
		{
			srnd(app);
		}
		i=0;
		for(;i<3;++i)
		{
			app.title_bg_use[i]=1;
			// x is in 65535 units like the map objects. Each object is also pushed right by
			// i*KEY_DIR_16 pixels.
			app.title_bg_x[i]=(bg_x[srnd(app)%4]+i*KEY_DIR_16)*65535;
			app.title_bg_y[i]=title_bg_y_tbl[srnd(app)%4];
			app.title_bg_spd[i]=title_bg_spd_tbl[srnd(app)%3];
		}
		app.srnd_x[0]=a;
		app.srnd_y[0]=x;
		app.srnd_z[0]=y;
		app.srnd_w[0]=z;
	}
}
