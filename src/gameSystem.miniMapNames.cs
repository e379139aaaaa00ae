public partial class gameSystem{

	/****************************************
		キャラ名取得						*/
	private string get_chr_name(gameSystem.GameLib app, int chr_no){
		if(chr_no < KEY_DIR_12) {
			return app.ply_name_tbl [chr_no];
		} else {
			string name_tmp=get_pname_chg(app,chr_name_tbl[chr_no]);
			return name_tmp;
		}
	}
	private void name_str_set(gameSystem.GameLib app, int chr_no){
		// Starts from an empty string so the appends below rebuild the name instead of adding to
		// the old one.
		app.ply_name_tbl[chr_no]=string.Empty;
		// Reads the ten name slots for this character from scr_hensu. They start at 4001 +
		// chr_no*130. Each slot other than -1 indexes name_str_tbl. This is the reverse of
		// name_data_set, so both must keep the same base, stride and two-slot rule.
		for(int i=0; i<10; i++) {
			short dat=app.scr_hensu[4001+chr_no*130+i];
			if(dat!=-1) {
				app.ply_name_tbl[chr_no]+=name_str_tbl[dat];
				// An index of 67 or more takes two slots, so the next slot is skipped. For
				// example, slots {5, 70, x, 3} give name_str_tbl[5] + name_str_tbl[70] +
				// name_str_tbl[3], and x is never read.
				if(dat>=67){	i++;	}
			}
		}
	}
	private void name_data_set(gameSystem.GameLib app, string name, int chr_no){
		int i=0, tmp=0, pos=0;

		//クリア
		for(i=0; i<10; i++) {
			// All ten slots are set to -1 first, the empty marker name_str_set skips, so a shorter
			// name leaves nothing of an older one behind.
			app.scr_hensu[4001+chr_no*130+i]=-1;
		}

		// Characters not found in name_str_tbl are dropped. Writing stops once pos reaches 10, so
		// longer names are cut off.
		for(i=0; i<name.Length && pos<10; i++) {
			tmp=name_str_tbl.IndexOf(name[i].ToString());
			if(tmp>=0){
				app.scr_hensu[4001+chr_no*130+pos]=(short)tmp;
				pos++;
				// Same two-slot rule as name_str_set: an index of 67 or more moves pos by 2 and
				// leaves the second slot at -1. For example, indices 2, 70, 4 fill slots 0=2,
				// 1=70, 2=-1, 3=4.
				if(tmp>=67){
					pos++;
				}
			}
		}
	}
	/// <summary>
	/// Copies name one character at a time and replaces "%P" plus two digits with a player name. An
	/// empty input returns string.Empty without entering the loop.
	/// </summary>
	private string get_quest_setumei_chg(gameSystem.GameLib app, string name){
		System.Text.StringBuilder sb=new System.Text.StringBuilder();
		string ret=string.Empty, tmp;
		int  num=0;
		
		if(name!=string.Empty) {
			for(int i=0; i< name.Length; i++) {
				tmp=name.Substring(i, 1);
				if(tmp=="%") {
					i++;
					switch(name[i]){
					case 'P':
						i++;
						// For "%P03", i moves from '%' to 'P' to the first digit, "03" parses as
						// 3, and i++ lands on the last digit so the loop's own i++ moves past it.
						// If the number is not below KEY_DIR_16, only "%" is appended and the four
						// characters are still consumed.
						num=int.Parse(name.Substring(i, 2));
						i++;
						if(num<KEY_DIR_16) {
							tmp=app.ply_name_tbl[num];
						}
						break;
					// After '%' followed by anything but 'P', i steps back so that character is
					// handled normally next time, and the '%' itself is appended.
					default:	i--;	break;
					}
				}
				sb.Append (tmp);
			}
			ret=sb.ToString ();
		}
		return ret;
	}
	/// <summary>
	/// Replaces "&amp;P" plus one digit with a player name, but only while title_jump is 0, the
	/// digit does not exceed scr_hensu[KEY_DIR_17], and the digit is below 4. Otherwise the marker
	/// becomes "？？？".
	/// </summary>
	private string get_tut_pname_chg(gameSystem.GameLib app, string name){
		System.Text.StringBuilder sb=new System.Text.StringBuilder();
		string ret=string.Empty, tmp;
		int  num=0;
		
		if(name!=string.Empty) {
			for(int i=0; i< name.Length; i++) {
				tmp=name.Substring(i, 1);
				if(tmp=="&") {
					i++;
					if(name[i]=='P') {
						i++;
						num=int.Parse(name.Substring(i, 1));
					}

					// If '&' is not followed by 'P', the next character is consumed and num keeps
					// its previous value (0 at first), and the same check then decides the
					// replacement.
					if(app.title_jump==0 && num<=app.scr_hensu[KEY_DIR_17]){
						if(num<4) {
							tmp=app.ply_name_tbl[num];
						} else {
							tmp="？？？";
						}
					 } else {
							tmp="？？？";
					}
				}
				sb.Append (tmp);
			}
			ret=sb.ToString ();
		}
		return ret;
	}
	
	private void mini_map_draw(gameSystem.GameLib app){
		int k,px, py, sizex, sizey, ofx, ofy;
		int[][] league	= new[]{new[]{ 12, 148 },new[]{ 12, 148 },new[]{ 12, 148 },new[]{ 12, 148 }};
		int[][] seed	= new[]{new[]{ -1,  0,  3,-1},new[]{  3,  2, -1, -1},new[]{  1, -1, -1, 2},new[]{ -1, -1, 1, 0}};
		int x_base, y_base, x_bas_tmp, y_bas_tmp;
		int sizex_base, sizey_base, x_base_tmp, y_base_tmp;
		int sizex_max, sizey_max;
		
		//現状は画面サイズ無視で、最大マップサイズで計算
		x_base=app.scr_x-(((short)((screen_width+63)/64))/2*64);
		y_base=app.scr_y-(((short)((screen_height+63)/64))/2*64);
		x_base_tmp=((short)((screen_width+63)/64))/2*4*64;
		y_base_tmp=((short)((screen_height+63)/64))/2*4*64;
		sizex_base=((short)((screen_width+63)/64))/2*4;
		sizey_base=((short)((screen_height+63)/64))/2*4;

		// The origin is the scroll minimum and the span is the whole scroll range, so the minimap
		// covers the full map. With scr_min_x 0 and scr_max_x 1920, x_base is 0, x_base_tmp is
		// 1920 and sizex_base is 1920/64 = 30.
		x_base=app.scr_min_x;
		y_base=app.scr_min_y;
		x_base_tmp=app.scr_max_x-x_base;
		y_base_tmp=app.scr_max_y-y_base;
		sizex_base=x_base_tmp/64;
		sizey_base=y_base_tmp/64;

		// Keeps x_base within [scr_min_x, scr_max_x - span], and the minimum wins when that upper
		// bound is negative or below it. Because span equals max - min here, the upper bound
		// equals scr_min_x.
		if(x_base<app.scr_min_x) {
			x_base=app.scr_min_x;
		}
		else if(x_base>app.scr_max_x-x_base_tmp) {
			if(app.scr_max_x-x_base_tmp<0) {
				x_base=app.scr_min_x;
			} else if(app.scr_max_x-x_base_tmp<app.scr_min_x) {
				x_base=app.scr_min_x;
			} else {
				x_base=app.scr_max_x-x_base_tmp;
			}
		}
		if(y_base<app.scr_min_y) {
			y_base=app.scr_min_y;
		}
		else if(y_base>app.scr_max_y-y_base_tmp) {
			if(app.scr_max_y-y_base_tmp<0) {
				y_base=app.scr_min_y;
			} else if(app.scr_max_y-y_base_tmp<app.scr_min_y) {
				y_base=app.scr_min_y;
			} else {
				y_base=app.scr_max_y-y_base_tmp;
			}
		}

		ofx=ofy=0;
		sizex_max=sizex_base;
		sizey_max=sizey_base;
		// Caps the cell counts at the map range divided by map_cel_size, so a map narrower than
		// the computed size is not overrun.
		if(((app.scr_max_x-app.scr_min_x)/app.map_cel_size)<sizex_max) {
			sizex_max=((app.scr_max_x-app.scr_min_x)/app.map_cel_size);
		}
		if(((app.scr_max_y-app.scr_min_y)/app.map_cel_size)<sizey_max) {
			sizey_max=((app.scr_max_y-app.scr_min_y)/app.map_cel_size);
		}

		// The wait counter counts down on every call before the early returns, so it keeps running
		// while the minimap is hidden.
		if(app.mini_map_wait >0) {
			app.mini_map_wait--;
		}

		// sys_save[65] picks the minimap mode. 0 draws nothing, 1 and 3 get a frame of up to 30
		// cells, and 2 and 4 a frame of up to 60 cells. Other non-zero values draw the map without
		// a frame.
		if(app.sys_save[65]==0) {
			return;
		}
		
		if(app.efe_draw_flg != 0) {
			return;
		}

		ofx=-screen_ofx;
		ofy=-screen_ofy;

		// The map goes to map_px/map_py = ofx+4, ofy+4, inside the 4-pixel border of the w*4+8
		// frame. The last two zeros are mini_map_write's own ofx/ofy.
		mini_map_write(app, app.map_rewrite_flg, x_base, y_base, sizex_max, sizey_max, ofx+4, ofy+4, 0, 0);

		int w=30;
		int h=30;
		// Frame width is cells times 4 pixels plus 8. A map 20 cells wide gives w = 20 and a width
		// of 88.
		if(app.sys_save[65]==1 || app.sys_save[65]==3) {
			if(((app.scr_max_x-app.scr_min_x)/app.map_cel_size)<w) {
				w=((app.scr_max_x-app.scr_min_x)/app.map_cel_size);
			}
			if(((app.scr_max_y-app.scr_min_y)/app.map_cel_size)<h) {
				h=((app.scr_max_y-app.scr_min_y)/app.map_cel_size);
			}
			window_draw(app, ofx, ofy, w*4+8, h*4+8, 128,0,100);
		} else if(app.sys_save[65]==2 || app.sys_save[65]==4) {
			w=60;
			h=60;
			if(((app.scr_max_x-app.scr_min_x)/app.map_cel_size)<w) {
				w=((app.scr_max_x-app.scr_min_x)/app.map_cel_size);
			}
			if(((app.scr_max_y-app.scr_min_y)/app.map_cel_size)<h) {
				h=((app.scr_max_y-app.scr_min_y)/app.map_cel_size);
			}
			window_draw(app, ofx, ofy,w*4+8, h*4+8, 128,0, 100);
		}
	}
	/// <summary>
	/// Paints a green rectangle for each active warp entry and each active event character of type
	/// KEY_DIR_SC_UP that overlaps the window [sx, sx+size_x) × [sy, sy+size_y). mini_map_write
	/// passes 0, 0 for map_px/map_py and its own map_px/map_py as ofx/ofy, so these last two become
	/// the screen origin.
	/// </summary>
	private void mini_map_parts_set(gameSystem.GameLib app, int sx, int sy, int size_x, int size_y, int map_px, int map_py, int ofx, int ofy){
		int i, x, y, sx2, sy2, size_x2, size_y2, col, tmp;

		for(i=0; i< app.worp_chr_cnt; i++) {
			if(app.worp_flg[i] !=0) {
				// World units become minimap pixels at 4 per cell. With map_cel_size 64, worp_x
				// 320 gives cell 5 and x 20.
				x=app.worp_x[i] / app.map_cel_size *4;
				y=app.worp_y[i] / app.map_cel_size *4;
				size_x2=app.worp_atr_size_x[i] / app.map_cel_size *4;
				size_y2=app.worp_atr_size_y[i] / app.map_cel_size *4;
				
				// The far-edge test uses >=, so a rectangle ending exactly at sx passes and is
				// left with zero width after trimming.
				if(x+size_x2 >= sx && x < sx+size_x && y+size_y2 >= sy && y < sy+size_y) {
					//表示範囲内判定
					if(x < sx) {
						tmp=sx-x;
						x+=tmp;
						size_x2-=tmp;
					}
					else if(x+size_x2 > sx+size_x) {
						tmp=(x+size_x2)-(sx+size_x);
						size_x2-=tmp;
					}
					if(y < sy) {
						tmp=sy-y;
						y+=tmp;
						size_y2-=tmp;
					}
					else if(y+size_y2 > sy+size_y) {
						tmp=(y+size_y2)-(sy+size_y);
						size_y2-=tmp;
					}

					//座標に変換して、色塗り。
					x=x-sx+ofx;
					y=y-sy+ofy;
					int nHutiColorVal=0x00ff00;
					__setColor(app, nHutiColorVal);
					_fillRect(x, y, size_x2, size_y2);
				}
			}
		}
		// Event characters get the same conversion, trimming and green fill as warps, but only
		// when the flag is set and the type equals KEY_DIR_SC_UP.
		for(i=0; i< app.eveChrCnt; i++) {
			if(app.gchr_flg[i] !=0 && app.gchr_char_type[i]==KEY_DIR_SC_UP) {
				x=app.gchr_x[i] / app.map_cel_size *4;
				y=app.gchr_y[i] / app.map_cel_size *4;
				size_x2=app.gchr_atr_size_x[i] / app.map_cel_size *4;
				size_y2=app.gchr_atr_size_y[i] / app.map_cel_size *4;
				
				if(x+size_x2 >= sx && x < sx+size_x && y+size_y2 >= sy && y < sy+size_y) {
					//表示範囲内判定
					if(x < sx) {
						tmp=sx-x;
						x+=tmp;
						size_x2-=tmp;
					}
					else if(x+size_x2 > sx+size_x) {
						tmp=(x+size_x2)-(sx+size_x);
						size_x2-=tmp;
					}
					if(y < sy) {
						tmp=sy-y;
						y+=tmp;
						size_y2-=tmp;
					}
					else if(y+size_y2 > sy+size_y) {
						tmp=(y+size_y2)-(sy+size_y);
						size_y2-=tmp;
					}

					//座標に変換して、色塗り。
					x=x-sx+ofx;
					y=y-sy+ofy;
					int nHutiColorVal=0x00ff00;
					__setColor(app, nHutiColorVal);
					_fillRect(x, y, size_x2, size_y2);
				}
			}
		}
	}
	private void mini_map_write(gameSystem.GameLib app, int mode, int sx_base, int sy_base, int sizex, int sizey,
								int map_px, int map_py, int ofx, int ofy){
		int btl_scr = 498;
		int ene_ms_siz = 22;
		int tile_dat_base=app.scr_hensu[90];
		int sx_tmp, sy_tmp, color=0, color2=0, i, x, y;
		int[] weight=new int[2];
		int bx, by, bz;

		// Nothing is drawn until a map is loaded and image 57 is loaded, since -1 marks it as
		// absent.
		if(app.map_size_x==0 || shared_data.all_img[57]==-1) {
			return;
		}
		
		// Splits the base into whole cells and a remainder. With sx_base 200 and map_cel_size 64,
		// sx is 3 and bsx is 8.
		int sx=sx_base/app.map_cel_size, sy=sy_base/app.map_cel_size;
		int bsx=sx_base%app.map_cel_size, bsy=sy_base%app.map_cel_size;

		int sizex_base=(short)((screen_width+63)/64)/2*4;
		int sizey_base=(short)((screen_height+63)/64)/2*4;
		sizex_base=(app.scr_max_x-app.scr_min_x)/64;
		sizey_base=(app.scr_max_y-app.scr_min_y)/64;
		
		
		int sizex_max=sizex_base;
		int sizey_max=sizey_base;
		int ofx2=100;
		
		// ratio is the minimap pixels per cell. slide = 16 turns a remainder into a sub-cell
		// pixel, so with 64-unit cells a remainder of 0–63 becomes 0–3.
		int ratio=4;
		int slide=64/ratio;
		int map_ofs;
		int dkey_chr=15;
		int key_x=124;
		int key_y=124;
		int tmp;
		
		//マップ＋方向
		//キャラクター位置描画
		if( app.sys_save[65] >2){
			ofx2=75;
		}
		// dkey_chr is half the view in cells: 15 for modes 1 and 3, 30 for 2 and 4. The view is
		// then 120 or 240 pixels, the same as the map area of mini_map_draw's 30- or 60-cell
		// frame.
		if(app.sys_save[65]==2 || app.sys_save[65]==4) {
			dkey_chr=30;
		}
		sizex_max = dkey_chr * 2 * ratio;
		sizey_max= dkey_chr * 2 * ratio;

		// Places the v2_scr_chr character relative to sx_base in minimap pixels. A character 330
		// units from the base with 64-unit cells gives 5*4 + 10/16 = 20, and map_px, screen_ofx
		// and ofx*ratio are added.
		x=map_px+screen_ofx + ofx*ratio + (
        (app.gchr_x[app.v2_scr_chr] - sx_base) / app.map_cel_size)* ratio + (
        (app.gchr_x[app.v2_scr_chr] - sx_base) % app.map_cel_size)/slide ;
		y=map_py+screen_ofy + ofy*ratio + (
        (app.gchr_y[app.v2_scr_chr] - sy_base) / app.map_cel_size)* ratio + (
		(app.gchr_y[app.v2_scr_chr] - sy_base) % app.map_cel_size)/slide ;

		// Moves back by half the view so the window is centred on the character.
		x=x-dkey_chr*ratio;
		y=y-dkey_chr*ratio;

		//ダンジョンマップの場合、キャラの位置を動かさずマップを動かしたいので、ここで補正かけない。
		if( app.scr_hensu[299] > 0) {
			if(x+dkey_chr*2*ratio > (app.scr_max_x - sx_base)/app.map_cel_size*ratio) {
				x=((app.scr_max_x - sx_base)/app.map_cel_size)* ratio - dkey_chr*2*ratio;
			}
			if(y+dkey_chr*2*ratio > ((app.scr_max_y - sy_base)/app.map_cel_size)* ratio ) {
				y=((app.scr_max_y - sy_base)/app.map_cel_size)* ratio  - dkey_chr*2*ratio ;
			}

			//ずれないように位置を調整
			if(x<0) {
				x=0;
			}
			if(y<0) {
				y=0;
			}
			key_x=0;
			key_y=0;
		}

		//方向ポインタ	サイズ補正
		if(sizex_max > ((app.scr_max_x - app.scr_min_x)/app.map_cel_size)*ratio )  {
			sizex_max=((app.scr_max_x - app.scr_min_x)/app.map_cel_size)*ratio;
		}
		if(sizey_max > ((app.scr_max_y - app.scr_min_y)/app.map_cel_size)*ratio )  {
			sizey_max=((app.scr_max_y - app.scr_min_y)/app.map_cel_size)*ratio ;
		}

		//方向ポインタ
		SprReqSub(shared_data.all_img[57], map_px, map_py, 
		          sx*ratio + bsx/slide +x +key_x, sy*ratio + bsy/slide +y +key_y,  
		          sizex_max, sizey_max, 0,0,100,100,0,-1,0, ofx2,100);

		//ミニマップ対象物描画
		mini_map_parts_set(app, sx * ratio + bsx / slide +x, sy * ratio + bsy / slide+y,sizex_max,sizey_max,0,0,map_px,map_py);

		//自分のキャラ（重ねて表示するだけで、実際のオブジェクトはすでに描いてある。そっちでやると拡大表示とかしたくてもむり
		//キャラ座標からミニマップ座標に
			color=0xff0000;
		// With x = map_px + screen_ofx + ofx*ratio + P - dkey_chr*ratio, the expression map_px - x
		// + P cancels P. The red ratio×ratio square therefore stays at a fixed spot while the map
		// scrolls, until clamping changes x or y.
		__setColor(app, color);
		_fillRect(map_px-x+((app.gchr_x[app.v2_scr_chr] - sx_base) / app.map_cel_size)* ratio +((app.gchr_x[app.v2_scr_chr] - sx_base) % app.map_cel_size)/slide,
				  map_py-y +((app.gchr_y[app.v2_scr_chr] - sy_base) / app.map_cel_size)* ratio +((app.gchr_y[app.v2_scr_chr] - sy_base) % app.map_cel_size)/slide, ratio, ratio);
	}
	private void mini_map_point_set(gameSystem.GameLib app, int x, int y, int size_x, int size_y, int mode){
	}
	
	/****************************************
		マイナスの描画						*/
	private void minus_draw(gameSystem.GameLib app, int x, int y, int num, int col, int img_no){
		// img_no must be 0–2. size_tbl sets the spacing, so num copies run leftward from x; for
		// example, num 3 and img_no 0 at x 100 draw at 100, 86 and 72.
		int[] size_tbl=new[]{14, 12, 34};
		int[] scale_tbl=new[]{100, 100, 100};
		minus_draw_sub(app, x, y, num, col, img_no, scale_tbl[img_no], size_tbl[img_no]);
	}
	private void minus_draw_sub(gameSystem.GameLib app, int x, int y, int num, int col, int img_no, int scale, int img_size){
				for(int i=0; i< num; i++) {
					draw_ptn_sub(app, ptn_top_tbl[col+11], x-img_size*i, y, scale, scale, 0);
				}
	}
	private void minus_draw_str(gameSystem.GameLib app, int x, int y, int num, int mode, int type, int ofs){
		int i;
		// mode 0 draws an ASCII hyphen and mode 1 a full-width minus, placed right to left ofs
		// pixels apart.
		string[] str=new[]{"-", "－"};

		for(i=0; i< num; i++) {
			drawString_sub(app, str[mode], x-i*ofs, y, type);
		}
	}
	
	/****************************************
  		ステータス表示数取得
		mode	0:キャラステータス			*/
	private int st_icon_draw_num_get(gameSystem.GameLib app, int stat, int mode){
		// In mode 0 each of four bit groups adds at most 1, so stat with both 0x04 and 0x40 set
		// adds 1 for the 0x44 group. Other modes count each stat_darw_list entry that overlaps
		// stat.
		int ret=0;
		if(mode==0) {
			if((stat&KEY_DIR_3)!=0){	ret++;	}
			if((stat&KEY_DIR_20)!=0){	ret++;	}
			if((stat&0x44)!=0){	ret++;	}
			if((stat&(0x08+128))!=0){	ret++;	}
		} else {
			for(int i=0; i< stat_darw_list.Length; i++) {
				if((stat&stat_darw_list[i])!=0){	ret++;	}
			}
		}
		return ret;
	}
	/****************************************
		アイテムリスト内のアイテム位置確認	*/
	private int have_item_list_idx_get(gameSystem.GameLib app, int item_idx, int mode){
		// Returns the first matching position, or -1 when the item is not in the list.
		int idx=-1, i;
	
		for(i=0; i<app.have_item_list_max; i++) {
			if(app.have_item_list[i]==item_idx){
				idx=i;
				break;
			}
		}
		return idx;
	}
	/****************************************
  		全キャラ装備アイテム確認
		mode	0:場内						
				1:戦闘内					*/
	private int all_chr_soubi_chk(gameSystem.GameLib app, int item_no, int mode){
		int ret=0, i, max;
		
		// Outside battle, checks each of KEY_DIR_16 slots whose scr_hensu[7901+i] is not negative,
		// as index i+KEY_DIR_16. In battle, checks indices below player_num_get for mode 0 or
		// btl_ply_max otherwise. The counts are summed.
		if(app.battle_flg==false) {
			for(i=0; i< KEY_DIR_16; i++) {
				if(app.scr_hensu[7901+i] >= 0)
				{
					ret +=chr_soubi_chk(app, i+KEY_DIR_16, item_no);
				}
			}
		}
		else
		{
			if(mode==0)	{	max = player_num_get(app);	}
			else		{	max = app.btl_ply_max;	}
			for(i=0; i< max ; i++) {
				ret +=chr_soubi_chk(app, i, item_no);
			}
		}
		return ret;
	}
	/*
		アイテムを装備しているキャラを確認	*/
	private int ace_soubi_chk(gameSystem.GameLib app, int idx, int item_no){
		int ret=0;

		// scr_hensu[269+idx] holds the character at party position idx. Each of the tables at 530+
		// and 466+ adds 1 on a match, so the result is 0–2, and 0 in battle for idx at or above
		// btl_ply_max.
		if(app.battle_flg==false || idx < app.btl_ply_max )
		{
			if(app.scr_hensu[(530+app.scr_hensu[(269+idx)])]==item_no) ret ++;
			if(app.scr_hensu[(466+app.scr_hensu[(269+idx)])]==item_no) ret ++;
		}
		return ret;
	}
	/****************************************
		メッセージ表示						*/
	private void top_msg_draw(gameSystem.GameLib app){
		app.not_key_zero_cnt_time = 3;
		app.key_zero_cnt_time = 0;
		app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt = 0;
		for(int i=0; i< KEY_DIR_16; i++) {
			// In each row of top_msg_tbl, [0] is x with 9999 as a free slot, [1] is y, [2] indexes
			// top_msg, [3] indexes top_msg_col_tbl, [4] holds flags, [5] is the start delay and
			// [6] the remaining frames. Both countdowns pause while rireki_disp_flg is set.
			if(app.top_msg_tbl[i][0] != 9999) {
				//出す時間待ち
				if(app.top_msg_tbl[i][5] >0) {
					if(app.rireki_disp_flg==0) {
						app.top_msg_tbl[i][5]--;
					}
				} else {
					if(app.top_msg_tbl[i][6]>0) {

						int bold = 4;
						setHutiColor(app, 0);
						//ボールド文字の例外{ 消さないで }//
						if((app.top_msg_tbl[i][4] & 2) != 0) { bold = 0; }

						//グレー文字のチェック
						if((app.top_msg_tbl[i][4] & 1) == 1) {
							bold |= 0x01;
							setHutiColor(app, 0);
						}
						int r, g, b;
						int a = 96;
						// Fade steps: while ([7]-[6])/3 is 0, or 3 frames or fewer remain, the
						// colour is at 33% with alpha 31. At step 1, or 6 or fewer frames, it is
						// at 66% (0x42) with alpha 63. Otherwise it is full colour with alpha 96.
						// 0xFF at 33% gives 255*33/100 = 84.
						if (((app.top_msg_tbl[i] [7] - app.top_msg_tbl [i] [6]) / 3 == 0) || app.top_msg_tbl[i][6] <= 3) {
							r = ((top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> 16) & 0xFF) * 33 / 100;
							g = ((top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> 8) & 0xFF) * 33 / 100;
							b = (top_msg_col_tbl [(int)app.top_msg_tbl[i][3]] & 0xFF) * 33 / 100;
							__setColor(app, (r << 16) | (g << 8) | (b));
							a = 31;
						} else if (((app.top_msg_tbl [i] [7] - app.top_msg_tbl [i] [6]) / 3 == 1) || app.top_msg_tbl[i][6] <= 6) {
							r = ((top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> 16) & 0xFF) * 0x42 / 100;
							g = ((top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> 8) & 0xFF) * 0x42 / 100;
							b = (top_msg_col_tbl [(int)app.top_msg_tbl[i] [3]] & 0xFF) * 0x42 / 100;
							__setColor(app, (r << 16) | (g << 8) | (b));
							a = 0x3F;
						} else {
							__setColor(app, top_msg_col_tbl[(int)app.top_msg_tbl[i][3]]);
						}

						// Draws a black band 44 pixels tall behind the text, from 4 above its y,
						// with the fade alpha in the top byte. It spans 720 wide from 0, or
						// screen_width from -screen_ofx when the screen is offset.
						if(app.scr_flg[179]==1) {
							int x;
							int wid;
							x=0;
							wid=720;
							if(screen_ofx!=0) {
								x=-screen_ofx;
								wid=screen_width;
							}
							int rgb=0x000000 | ((a & 0xff)<<24);
							fillRectRGB(x, app.top_msg_tbl[i][1]-4, wid, 30+14, rgb, 0, 1);
						}
						drawString_sub(app, get_pname_chg (app, app.top_msg[(int)app.top_msg_tbl[i][2]]), (int)app.top_msg_tbl[i][0], (int)app.top_msg_tbl[i][1], bold);
						//履歴表示中でなければ、確認を再開する
						if(app.rireki_disp_flg==0) {
							app.top_msg_tbl[i][6]--;
						}
					}
					// On expiry, the text is copied into save_now_scr_msg[1] and logged by
					// msg_rireki_set. Only then is top_msg cleared, so this order must hold. The
					// slot is freed with 9999 so it is skipped from the next call on.
					if(app.top_msg_tbl[i][6]	==	0){
							app.keep_scr_name = string.Empty;
							app.save_now_scr_msg [0] = string.Empty;
							app.save_now_scr_msg [1] = get_pname_chg(app, app.top_msg[(int)app.top_msg_tbl[i][2]]);
							for(int j = 2; j < 4; j++) {
								app.save_now_scr_msg [j]=string.Empty;
							}
							msg_rireki_set(app);
							app.not_key_zero_cnt_time = 300;
							app.key_zero_cnt_time = 0;
							app.top_msg_tbl[i][0]	=	9999;
							app.top_msg[(int)app.top_msg_tbl[i][2]]=string.Empty;
							app.top_msg_tbl_cnt --;
					}
				}
			}
		}
	}
	
	/****************************************
		並び替えた位置を取得				*/
	private int btl_narabi_idx_get(gameSystem.GameLib app, int chr){
		int i, idx=0;
		
		// In battle, searches the four party positions at scr_hensu[269..272]. Otherwise it
		// searches shop_item_list up to mnuMax. A missing value returns 0, the same as position 0,
		// whereas btl_narabi_idx_get2 returns -1.
		if(app.battle_flg){
			for(i=0; i< 4; i++) {
				if(app.scr_hensu[269+i]==chr) {
					idx=i;
					break;
				}
			}
		} else {
			for(i=0; i< app.mnuMax; i++) {
				if(app.shop_item_list[i]==chr) {
					idx=i;
					break;
				}
			}
		}
		return idx;
	}
	private int btl_narabi_idx_get2(gameSystem.GameLib app, int chr){
		int idx=-1;
		for(int i=0; i< 4; i++) {
			if(app.scr_hensu[269+i]==chr) {
				idx=i;
				break;
			}
		}
		return idx;
	}
	private void semi_auto_dat_set(gameSystem.GameLib app, int idx, int koudou, int dat){
		// Keyed by the character number at position idx, not by the position, so the stored action
		// and data stay with the character if the order changes.
		app.scr_hensu[984+ app.scr_hensu[269+idx]]=(short)koudou;
		app.scr_hensu[992+ app.scr_hensu[269+idx]]=(short)dat;
	}
	/****************************************
		場所、アイテム等の保存				
			mode	1:場所　0:アイテム	*/
	private void skl_pos_dat_set(gameSystem.GameLib app, int idx, int itemidx, int mode){
		// Mode 0 stores an item ID at 784+character. Any other mode stores a place at
		// 768+character.
		if(mode==0) {
			app.scr_hensu[784+ app.scr_hensu[269+idx]] =(short)itemidx;
		} else {
			app.scr_hensu[768+ app.scr_hensu[269+idx]] =(short)itemidx;
		}
	}
	
	private void skl_pos_dat_get(gameSystem.GameLib app, int idx, int mode){
		int i;
		int item_dat=0, chr=0;
		
		chr= app.scr_hensu[269+idx];
		
		if(mode==0) {
			//アイテムID取得
			item_dat =app.scr_hensu[784+chr];

			//属性ごとの場所に同じIDがあるか確認
			for(i=0; i< app.use_zoku_max; i++) {
				// Attribute 4 builds its list with argument 14 and every other attribute with 1.
				// The loop stops at the first attribute whose list holds the stored item.
				if(app.use_zoku_tbl[i]!=4) {
					use_skill_list_set(app, 1 << app.use_zoku_tbl[i],  chr, 1);
				} else {
					use_skill_list_set(app, 1 << app.use_zoku_tbl[i],  chr, 14);
				}
				if(have_item_list_idx_get(app, item_dat, app.selBtl) != -1) {
					break;
				}
			}

			//場所に無かったら初めの属性で表示
			if(i == app.use_zoku_max) {
				// If no attribute holds it, the first attribute's list is rebuilt and selGrp is
				// left as it was.
				use_skill_list_set(app, 1 << app.use_zoku_tbl[0],  chr, 1);
			} else {
				app.selGrp =i;
			}
			sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
		}
		else
		{
			item_dat =app.scr_hensu[768+chr];
		}
		
		//アイテムタブの何個目に居るか探す
		i = have_item_list_idx_get(app, item_dat, app.selBtl);
		// itemIdx moves only when the item is found, and itemIdxSta becomes the start of its page
		// of six.
		if(i!=-1) {
			app.itemIdx =i;
			app.itemIdxSta=bitem_idx_start_get(app, app.selBtl);
		}
	}
	private void ace_soubi_hensu_chk(gameSystem.GameLib app){
		app.scr_hensu[1077] =0;
	}
	
	private int bitem_idx_start_get(gameSystem.GameLib app, int mode){
		int ret=0;
		// Pages hold 6 items, so itemIdx 13 gives 12 and any index below 6 gives 0.
		if(app.itemIdx>=6) {
			ret=app.itemIdx/6*6;
		}
		return ret;
	}
	private int heel_hp_damage_get(gameSystem.GameLib app, int use_chr_mnd, int skl_no, int idx){
		int damage, chk_num, max;
		int heel_pow=skill_data_tbl[skl_no][8];
		int heel_maxhp=skill_data_tbl[skl_no][12]*10;
		
		chk_num=0;
		// Healing is power times mnd / 100; power 150 and mnd 40 give 60. Column 12 times 10 is
		// the cap and the floor is 0, but column 12 being -1 turns both limits off.
		damage=heel_pow*use_chr_mnd/100;
		if(skill_data_tbl[skl_no][12] !=-1)
		{
			if(damage<chk_num)
			{
				damage=chk_num;
			}
			if(damage>heel_maxhp)
			{
				damage=heel_maxhp;
			}
		}
		return damage;
	}
	
	//スキル説明を作る
	private string skl_setumei_chk(gameSystem.GameLib app,string str, int skl_no){
		// Replaces %n%, #n# and *n* markers with bskill_pw_get values of type 0, 1 or 2, formatted
		// by get_str_large_num, and keeps the text between them. chk_pos_buf first measures a
		// marker, then marks where the next run of plain text starts.
		int chk_pos=0, chk_pos_buf=0, i, len, num;
		string img_str=string.Empty;
		
		len=str.Length;
		for(i=0; i < len; i++) {
			if(str[i] == '%') {
				// chk_pos_buf 0 means no marker has been seen, so the prefix before the first
				// marker is copied. Later, the text since the last marker is copied.
				if(chk_pos_buf != 0) {
					img_str +=str.Substring(chk_pos_buf, i-chk_pos_buf);
				}
				else if(i!=0) {
					img_str=str.Substring(0, i);
				}
				chk_pos_buf =1;
				// For "Deals %3% dmg", i is 6, the scan stops with chk_pos_buf 2 and "3" is
				// parsed. i then becomes 9 and the final copy adds " dmg".
				while ( i+chk_pos_buf < len && str[i+chk_pos_buf] != '%') { chk_pos_buf++; }
				num=bskill_pw_get(app, skl_no, int.Parse(str.Substring(i+1, chk_pos_buf-1)), 0);
				img_str +=get_str_large_num(app,num, 1);
				// i lands just past the closing marker, and the loop's i++ then skips that
				// character for marker checks, though it is still copied as text.
				i=i+chk_pos_buf+1;
				chk_pos_buf =i;
			}
			else if(str[i] == '#') {
				if(chk_pos_buf != 0) {
					img_str +=str.Substring(chk_pos_buf, i-chk_pos_buf);
				}
				else if(i!=0) {
					img_str =str.Substring(0, i);
				}
				chk_pos_buf =1;
				while ( i+chk_pos_buf < len && str[i+chk_pos_buf] != '#') { chk_pos_buf++; }
				num=bskill_pw_get(app, skl_no, int.Parse(str.Substring(i+1, chk_pos_buf-1)), 1);
				img_str +=get_str_large_num(app,num, 1);
				i=i+chk_pos_buf+1;
				chk_pos_buf =i;
			}
			else if(str[i] == '*') {
				if(chk_pos_buf != 0) {
					img_str +=str.Substring(chk_pos_buf, i-chk_pos_buf);
				}
				else if(i!=0) {
					img_str =str.Substring(0, i);
				}
				chk_pos_buf =1;
				while ( i+chk_pos_buf < len && str[i+chk_pos_buf] != '*') { chk_pos_buf++; }
				num=bskill_pw_get(app, skl_no, int.Parse(str.Substring(i+1, chk_pos_buf-1)), 2);
				img_str +=get_str_large_num(app,num, 1);
				i=i+chk_pos_buf+1;
				chk_pos_buf =i;
			}
		}
		// Adds the text after the last marker, or the whole string when there are no markers and
		// chk_pos_buf is still 0.
		img_str +=str.Substring(chk_pos_buf, len-chk_pos_buf);
		return img_str;
	}
}
