public partial class gameSystem{
	/// <summary>
	/// Writes a random value into a script flag (typ 0, index below 2000) or a script variable (any
	/// other typ, index below 8000); an index out of range does nothing. The result lies in
	/// 0..rmax-1 and is never equal to rnot.
	/// </summary>
	void flg_hen_rnd_set(GameLib app,int typ,int ridx,int rmax,int rnot)
	{
		int		a;

		if(typ == 0){
			if(ridx < 0 || ridx >= 2000){
				return;
			}
		} else {
			if(ridx < 0 || ridx >= 8000){
				return;
			}
		}
		// A zero or negative range is treated as 1, so the modulo below never divides by zero.
		if(rmax <= 0){
			rmax = 1;
		}
		// With a range of 1 the only possible result is 0, so excluding 0 would loop forever; -1
		// turns the exclusion off.
		if(rmax == 1 && rnot == 0){
			rnot = -1;
		}
		// rnot -2 means "anything but the current value": the stored value is masked to its
		// unsigned width and excluded. For example, rmax 4 with a current value of 2 draws again
		// until it gets 0, 1 or 3.
		if(rnot == -2){
			if(typ == 0){
				rnot = app.scr_flg[ridx] & 0xff;
			} else {
				rnot = app.scr_hensu[ridx] & 0xffff;
			}
			// The same endless-loop guard is applied again after reading the stored value.
			if(rmax == 1 && rnot == 0){
				rnot = -1;
			}
		}
		// Redraws until the value differs from rnot; it ends because at least one value in range
		// differs from rnot.
		do {
			a = srnd(app) % rmax;
		}while(a == rnot);
		if(typ == 0){
			app.scr_flg[ridx] = (sbyte)a;
		} else {
			app.scr_hensu[ridx] = (short)a;
		}
	}
	/// <summary>
	/// Dispatches a script sound command: track 0 is the background music channel, track 1 and
	/// every other track go to snd_req_sub with channel 1 or 3.
	/// </summary>
	void scr_snd_req(GameLib app,int track,int num)
	{
		if(track == 0){				//#BGM,#SE指定
			if(num == 99){			//#BGM 99 τ BGMストップ
				// The playing music number is saved before stopping, so a later #BGM 98 can start
				// it again through bk_bgm.
				app.bk_bgm = shared_data.bgm_no;
				bgm_stop(app);
			} else if(num == 98){	//#BGM 98 τ その場に合ったBGMをかける
				bgm_req(app,app.bk_bgm);
			} else {				//#BGM XX
				bgm_req(app,num);
				// In game phase 10, an explicit music request also sets script variable 259 to 99.
				if(app.gamPha == 10){
					app.scr_hensu[259] = (short)99;
				}
			}
		} else if(track == 1){		//#SE1
			snd_req_sub(app,num,1);
		} else {					//#SE2
			snd_req_sub(app,num,3);
		}
	}
	/// <summary>
	/// Runs the side effect tied to writing a script variable; only index 289 has one, and any
	/// other index does nothing.
	/// </summary>
	void hen_calc_chk(GameLib app,int idx)
	{
		int	a;

		a = idx;
		switch(a){
		//	乱数計算
		case 289:		//	乱数を行う hensu[257]=200 ならhensu[289]=0-199
			// The range in variable 257 is used once and then cleared, so a script must set it
			// again before each draw; while it is 0 no draw happens and 289 keeps its old value.
			if(app.scr_hensu[257] != 0){
				app.scr_hensu[289] = (short)(srnd(app) % app.scr_hensu[257]);
				app.scr_hensu[257] = 0;
			}
			break;
		}
	}
	/// <summary>
	/// Parses a command of the form name=n1,n2,...t from idx: the text before '=' goes to
	/// msg_cmd_str, and each number ended by a character from end is appended to msg_num. For
	/// example, "X=1,0x1F;" with end ",;" gives "X", the values 1 and 31, a count of 2 and
	/// str_end_cod ';'.
	/// </summary>
	void msg_cmd_get(GameLib app,string str,int idx,string end)
	{
		string	tmp;
		int		num,i,j,len,ch_len;
		int		j1;
		char	ch,ttt;
		char	flg;
		
		int start;
		start = idx;
		// Cleared first, so a caller sees '\0' and a count of 0 when no terminator is found.
		// msg_cmd_str is written only when a '=' is present; otherwise it keeps its earlier value.
		app.str_end_cod = '\0';
		app.msg_num_cnt = 0;
		flg = '\0';
		len = str.Length;
		for(idx = idx ; idx < len ; idx++){
			ch = str[idx];
			if(ch == '='){		//	指定のみできる、演算無し
				// Only one '=' is allowed; a second one stops parsing with whatever numbers were
				// already collected.
				if(flg == '\0'){
					app.msg_cmd_str = str.Substring(start,idx-start);
					start = idx+1;
					flg = '\u0001';
				} else {
					return;
				}
			}
			ch_len = end.Length;
			for(i = 0 ; i < ch_len ; i++){
				if(ch == end[i]){
					tmp = str.Substring(start,2);
					// The hex loop also walks over the "0x" prefix; '0' and 'x' both add 0, so
					// they do not change the value.
					if(tmp == "0x"){
						num = 0;
						for(j = start ; j < idx ; j++){
							ttt = str[j];
							j1 = 0;
							if(ttt >= '0' && ttt <= '9'){
								j1 = ttt-'0';
							} else if(ttt >= 'A' && ttt <= 'F'){
								j1 = ttt-'A'+10;
							} else if(ttt >= 'a' && ttt <= 'f'){
								j1 = ttt-'a'+10;
							}
							num *= 16;
							num += j1;
						}
					} else {
						try {
							// A field that is not a valid decimal number becomes 0 rather than
							// stopping the parse.
							num = int.Parse(str.Substring(start,idx-start));
						}catch(System.Exception){
							num = 0;
						}
					}
					// str_num_idx points just past the terminator, so callers can continue
					// scanning from there.
					app.str_num_idx = idx+1;
					app.str_end_cod = ch;
					app.msg_num[app.msg_num_cnt] = num;
					app.msg_num_cnt++;
					// Only a comma goes on to the next number; any other terminator ends the
					// command.
					if(ch == ','){
						start = idx+1;
					} else {
						return;
					}
				}
			}
		}
	}
	/// <summary>
	/// Reads one number at idx, ended by any character in end, and returns it; zero is returned
	/// when no terminator is found. A leading '+' is skipped, a leading quote or "0x" selects base
	/// 16, and a '.' splits off a fraction.
	/// </summary>
	int str_num_get(GameLib app,string str,int idx,string end)
	{
		string	tmp;
		int		num,len,i,j,k,j1,j2,num_top;
		char	now_ch,buf;
		string	to_char;

		to_char = string.Empty;

		len = str.Length;
		i = end.Length;
		if(idx < len && str[idx] == '+'){
			idx++;
		}
		// k marks the start of the digits. It is set before the quote is skipped, but in hex mode
		// the quote adds 0, so the value is unchanged.
		k = idx;
		app.str_end_cod = '\0';
		num_top = 0;
		// Reset on each call: dec 0 and base 10 describe a plain whole number.
		app.str_num_dec = 0;
		app.str_num_car = 10;
		if(idx < len && str[idx] == '\''){		//	'ならば16進数で計算
			app.str_num_car = 16;
			idx++;
		}
		to_char = str;
		for(idx = idx ; idx < len ; idx++){
			now_ch = to_char[idx];
			for(j = 0 ; j < i ; j++){
				// The outer loop runs only when end has at least one character.
				if(now_ch == end[j] || now_ch == '.'){
					tmp = str.Substring(k,2);
					if(tmp == "0x" || app.str_num_car == 16){		//	0xならば16進数
						app.str_num_car = 16;
						num = 0;
						for(j1 = k ; j1 < idx ; j1++){
							buf = to_char[j1];
							j2 = 0;
							if(buf >= '0' && buf <= '9'){
								j2 = buf-'0';
							} else if(buf >= 'A' && buf <= 'F'){
								j2 = buf-'A'+10;
							} else if(buf >= 'a' && buf <= 'f'){
								j2 = buf-'a'+10;
							}
							num *= 16;
							num += j2;
						}
					} else {
						try {
							num = int.Parse(str.Substring(k,idx-k));
						}catch(System.Exception){
							num = 0;
						}
					}
					// At the first '.', the whole part is kept in num_top and scanning goes on
					// with k at the first fraction digit.
					if(now_ch == '.'){		//	小数に出会ったら
						num_top = num;
						k = idx+1;
						app.str_num_dec = 1;
						break;
					}
					// Fraction result: str_num_dec holds the fraction digits as an integer and
					// str_num_car becomes base^(digit count), so the value is num + dec/car. For
					// example, "1.25," gives 1 with dec 25 and car 100; "1.05," gives dec 5 and
					// car 100.
					if(app.str_num_dec != 0){
						app.str_num_dec = num;
						num = num_top;
						num_top = app.str_num_car;
						for(j1 = k+1 ; j1 < idx ; j1++){
							num_top *= app.str_num_car;
						}
						app.str_num_car = num_top;
					}
					app.str_num_idx = idx+1;
					app.str_end_cod = now_ch;
					return num;
				}
			}
		}
		return 0;
	}
	/// <summary>
	/// Draws one piece of message text, also adding it to the kept log of the current message line,
	/// and chooses the color, border and shadow from col and bold.
	/// </summary>
	void code_string_draw(GameLib app,string str,int x,int y,int col,int cen,int bold)
	{
		int		shadow_col;

		shadow_col = 4;
		if(app.scr_msg_wait == 4){	//	全消し待ちならば（次に表示される文字は）表示されない。
			return;
		}
		// Logging is skipped for shop messages and for wait mode 2. The text is added only when
		// the running count has caught up with the stored line length; otherwise it is only
		// counted, so text that is already stored is not added twice.
		if(app.scr_msg_shop_msg_flg == 0 && app.scr_msg_wait != 2 && app.scr_keep_msg_idx2 < app.now_scr_msg.Length){
			if(app.scr_keep_msg_line[app.scr_keep_msg_idx2] >= app.now_scr_msg[app.scr_keep_msg_idx2].Length){
				app.now_scr_msg[app.scr_keep_msg_idx2] = app.now_scr_msg[app.scr_keep_msg_idx2] + str;
			}
			app.scr_keep_msg_line[app.scr_keep_msg_idx2] += str.Length;
		}

		// Default-colored text in a voiced line is switched to color entry 15.
		if(app.scr_voice_req_flg != 0 && col == 0){	//	声優による文字
			col = 15;
		}
		if(app.scr_msg_wait == 2 && col == 0){		//	「もうちょっとはなでさ」用の白でもOK文字
			__setColor(app,0xffffff);
		} else {
			__setColor(app,col_tbl[col]);
		}
		if(bold == 0){					//	枠無し文字
			if(cen != 0){				//	センタリング（中央に表示）
				drawStringCenter(str,x,y);
			} else {
				_drawString(str,x,y);
			}
		} else if(bold == 2 || bold == 3 || bold == 4 || bold == 5 || bold == 6){
			// Style 2 is yellow with a shadow and falls through to the red-orange border below;
			// style 5 is yellow with a black border.
			if(bold == 2){			//	枠付き文字かつ影付き（黄色文字）
				__setColor(app,0xffff00);
				setShadowColor(app,0);
				shadow_col = 8;
			} else if(bold == 5){	//	枠付き文字（黄色文字）
				__setColor(app,0xffff00);
			} 
			if(bold == 3){			//	金文字対策（文字枠を黒に）
				setHutiColor(app,0);
			} else if(bold == 4 || bold == 5 || bold == 6){	//	伝助の文字と星好評価要望文字
				setHutiColor(app,0);
			} else {			//	RPGの文字（枠赤文字）
				setHutiColor(app,0xff6704);
			}
			if(cen != 0){
				drawString_sub(app,str,x,y,shadow_col | 1);
			} else {
				drawString_sub(app,str,x,y,shadow_col | 0);
			}
		} else {
			if(cen != 0){
				drawString_sub(app,str,x,y,3);		//	枠付き文字（中心表示ON）
			} else {
				drawString_sub(app,str,x,y,2);		//	枠付き文字（中心表示OFF）
			}
		}
	}
	/// <summary>
	/// Brings the event characters in line with the make table: a slot whose table offset is 0 is
	/// removed if it is active, and a slot with an offset is built from the script bytes if it is
	/// inactive. The warp, monster and object passes then run, in that order.
	/// </summary>
	void char_make_ctrl(GameLib app)
	{
		int				i,j;
		sbyte			ttt;

		app.eveChrCnt = app.makFlgCnt;
		for(i = 0 ; i < app.eveChrCnt ; i++){
			j = app.makFlgIdx[i];
			short	ii;
			ii = (short)i;
			// Bit 1 of gchr_flg marks an active slot.
			if((app.gchr_flg[ii] & 1) != 0){
				if(j == 0){
					app.gchr_flg[ii] = 0;
					// Removal also calls set_hit_atr with false on the old position and size, and
					// asks for a map redraw.
					set_hit_atr(app,app.gchr_old_x[ii],app.gchr_old_y[ii],app.gchr_atr_size_x[ii],app.gchr_atr_size_y[ii],false);
					app.map_rewrite_flg = 1;
					if(app.gchr_char_type[ii] == 12){
						mini_map_point_set(app,app.gchr_x[ii],app.gchr_y[ii],app.gchr_atr_size_x[ii],app.gchr_atr_size_y[ii],1);
					}
					if(app.gchr_move_type[ii] == 5){
						kotei_flo_free(app,ii);
					}
				}
			} else {
				if(j != 0){
					// Byte j+3 packs two 4-bit fields, high nibble first. The bytes from j+1 to
					// j+15 are passed in the order the gchr_Chara parameters need, with j+14
					// before j+13.
					ttt = (sbyte)get_byte_code(app,j+3);
					gchr_Chara(app,i,(short)get_byte_code(app,j+4),(short)get_byte_code(app,j+5),
					(sbyte)get_byte_code(app,j+1),
					(sbyte)get_byte_code(app,j+2),
					(sbyte)((ttt>>4)&15),
					(sbyte)(ttt&15),
					(short)get_byte_code(app,j+6),
					(short)get_byte_code(app,j+7),
					(short)get_byte_code(app,j+8),
					(short)get_byte_code(app,j+9),
					(short)get_byte_code(app,j+10),
					(sbyte)get_byte_code(app,j+11),
					(sbyte)get_byte_code(app,j+12),
					(sbyte)get_byte_code(app,j+14),
					(short)get_byte_code(app,j+13),
					(sbyte)get_byte_code(app,j+15)
					);
				}
			}
		}
		// The sub-passes run only when the make table has at least one entry.
		app.con_mst_flg = 0;
		if(app.eveChrCnt > 0){
			worp_make_ctrl(app);
			sub_mst_make_ctrl(app);
			sub_obj_make_ctrl(app);
		}
	}
	/// <summary>
	/// Sets up warp slots: script-defined warps come first from the warp make table, then the map's
	/// own warps are appended after them once per map.
	/// </summary>
	void worp_make_ctrl(GameLib app)
	{
		int		i,j,a,b,c,d;
	
		app.worp_chr_cnt = app.makWorpCnt;
		for(i = 0 ; i < app.worp_chr_cnt ; i++){
			j = app.makWorpIdx[i];
			if(app.worp_flg[i] != 0){
				if(j == 0){
					app.worp_flg[i] = 0;
					mini_map_point_set(app,app.worp_x[i],app.worp_y[i],app.worp_atr_size_x[i],app.worp_atr_size_y[i],1);
					if(app.worp_image_num[i] != 0){
						app.map_rewrite_flg = 1;
					}
				}
			} else {
				if(j != 0){
					a = get_byte_code(app,j+4);
					b = get_byte_code(app,j+5);
					app.worp_flg[i] = (sbyte)1;
					// Script warp positions and sizes are in cells of 64 units.
					app.worp_x[i] = (short)(a*64);
					app.worp_y[i] = (short)(b*64);
					app.worp_image_num[i] = (sbyte)get_byte_code(app,j+1);
					app.worp_muki[i] = (sbyte)get_byte_code(app,j+2);
					app.worp_height[i] = (sbyte)(app.map_dat_height[a][b]&15);
					app.worp_atr_size_x[i] = (short)(get_byte_code(app,j+6)*64);
					app.worp_atr_size_y[i] = (short)(get_byte_code(app,j+7)*64);
					// Target offsets are rounded down to a multiple of 16 and clamped at 0, then
					// added to the target cell times 64.
					c = get_byte_code(app,j+12)/16*16;
					d = get_byte_code(app,j+13)/16*16;
					if(c < 0){
						c = 0;
					}
					if(d < 0){
						d = 0;
					}
					app.worp_para[i][0] = get_byte_code(app,j+8)*64+c;
					app.worp_para[i][1] = get_byte_code(app,j+9)*64+d;
					app.worp_para[i][2] = (sbyte)get_byte_code(app,j+10);
					app.worp_para[i][3] = (sbyte)get_byte_code(app,j+11);
					// A fourth parameter of -49 limits the warp to three parameters.
					if(app.worp_para[i][3] == -49){		//	X
						app.worp_para_cnt[i] = 3;
					} else {
						app.worp_para_cnt[i] = 4;
					}
					app.worp_map_name[i] = (sbyte)get_byte_code(app,j+14);
					app.worp_bit_num[i] = (sbyte)get_byte_code(app,j+15);
					if(app.worp_bit_num[i] != 0){
						mini_map_point_set(app,app.worp_x[i],app.worp_y[i],app.worp_atr_size_x[i],app.worp_atr_size_y[i],2);
					}
					app.worp_target_atr_size_x[i] = 64;
					app.worp_target_atr_size_y[i] = 64;
				}
			}
		}
		// Map warps are written only once per map; map_worp_make_flg blocks rewriting them on
		// later calls.
		if(app.map_worp_make_flg == 0){
			j = app.worp_chr_cnt;
			for(i = 0 ; i < app.map_worp_cnt ; i++){
				app.worp_flg[j] = 8;
				app.worp_x[j] = (short)((app.map_worp[i][0]&255)*app.map_cel_size);
				app.worp_y[j] = (short)((app.map_worp[i][1]&255)*app.map_cel_size);
				app.worp_image_num[j] = 0;
				app.worp_muki[j] = (sbyte)app.map_worp[i][2];
				app.worp_height[j] = (sbyte)app.map_worp[i][5];
				app.worp_atr_size_x[j] = (short)(app.map_worp[i][3]*64);
				app.worp_atr_size_y[j] = (short)(app.map_worp[i][4]*64);
				// The offset (size-1)*32 centers a 64-unit point in a target that is size*64 wide.
				// For example, size 3 gives a 192 span and an offset of 64.
				c = (app.map_worp[i][9]-1)*32;
				d = (app.map_worp[i][10]-1)*32;
				if(c < 0){
					c = 0;
				}
				if(d < 0){
					d = 0;
				}
				app.worp_para[j][0] = (app.map_worp[i][6]&255)*app.map_cel_size+c;
				app.worp_para[j][1] = (app.map_worp[i][7]&255)*app.map_cel_size+d;
				app.worp_para[j][2] = (sbyte)app.map_worp[i][2];
				app.worp_para_cnt[j] = 3;
				app.worp_map_name[j] = 0;
				app.worp_bit_num[j] = 0;
				app.worp_target_atr_size_x[j] = (short)(app.map_worp[i][9]*64);
				app.worp_target_atr_size_y[j] = (short)(app.map_worp[i][10]*64);
				mini_map_point_set(app,app.worp_x[j],app.worp_y[j],app.worp_atr_size_x[j],app.worp_atr_size_y[j],2);
				j++;
			}
			app.map_worp_make_flg = 1;
		}
		// The count is extended on every call, so map warps written on an earlier call stay within
		// range.
		app.worp_chr_cnt += app.map_worp_cnt;
	}
	/// <summary>
	/// Matches the monster slots, which start at mst_chr_idx, to the monster make table. A slot
	/// that is no longer listed is kept but turned into an inert guard marked by flg2 bit 2, and
	/// only such guard slots are rebuilt when listed again.
	/// </summary>
	void sub_mst_make_ctrl(GameLib app)
	{
		int		i,j,k;

		sbyte	m;

		app.mst_chr_cnt = app.makMstCnt;
		for(i = 0 ; i < app.mst_chr_cnt ; i++){
			j = app.makMstIdx[i];
			k = i+app.mst_chr_idx;
			if((app.gchr_flg[k] & 1) != 0 && (app.gchr_flg2[k] & 2) == 0){
				if(j == 0){
					// Not freed: the slot stays active with char type 2 and flg2 bit 2, so the
					// rebuild branch can find it later.
					app.gchr_flg[k] = 16|1;
					app.gchr_flg2[k] = 2;
					app.gchr_char_type[k] = 2;	//	char_typeをポリゴンガード
					app.map_rewrite_flg = 1;	//	マップ再描画フラグ
				}
			} else {
				// Active slots that are listed, and inactive slots without the guard bit, are left
				// alone.
				if(j != 0 && (app.gchr_flg2[k] & 2) != 0){
					app.gchr_flg[k] = 0;
					app.gchr_flg2[k] = 0;
					m = (sbyte)get_byte_code(app,j+3);
					gchr_Chara(app,k,(short)get_byte_code(app,j+4),(short)get_byte_code(app,j+5),
					(sbyte)get_byte_code(app,j+1),
					(sbyte)get_byte_code(app,j+2),
					(sbyte)((m>>4)&15),
					(sbyte)(m&15),
					(short)get_byte_code(app,j+6),
					(short)get_byte_code(app,j+7),
					(short)get_byte_code(app,j+8),
					(short)get_byte_code(app,j+9),
					(short)get_byte_code(app,j+10),
					(sbyte)get_byte_code(app,j+11),
					(sbyte)get_byte_code(app,j+12),
					0,-1,0
					);
				}
			}
		}
	}
	/// <summary>
	/// Same process as sub_mst_make_ctrl, for the object slots that start at obj_chr_idx and the
	/// object make table.
	/// </summary>
	void sub_obj_make_ctrl(GameLib app)
	{
		int		i,j,k;

		sbyte	m;

		app.obj_chr_cnt = app.makObjCnt;
		for(i = 0 ; i < app.obj_chr_cnt ; i++){
			j = app.makObjIdx[i];
			k = i+app.obj_chr_idx;
			if((app.gchr_flg[k] & 1) != 0 && (app.gchr_flg2[k] & 2) == 0){
				if(j == 0){
					app.gchr_flg[k] = 16|1;
					app.gchr_flg2[k] = 2;
					app.gchr_char_type[k] = 2;	//	char_typeをポリゴンガード
					app.map_rewrite_flg = 1;	//	マップ再描画フラグ
				}
			} else {
				if(j != 0 && (app.gchr_flg2[k] & 2) != 0){
					app.gchr_flg[k] = 0;
					app.gchr_flg2[k] = 0;
					m = (sbyte)get_byte_code(app,j+3);
					gchr_Chara(app,k,(short)get_byte_code(app,j+4),(short)get_byte_code(app,j+5),
					(sbyte)get_byte_code(app,j+1),
					(sbyte)get_byte_code(app,j+2),
					(sbyte)((m>>4)&15),
					(sbyte)(m&15),
					(short)get_byte_code(app,j+6),
					(short)get_byte_code(app,j+7),
					(short)get_byte_code(app,j+8),
					(short)get_byte_code(app,j+9),
					(short)get_byte_code(app,j+10),
					(sbyte)get_byte_code(app,j+11),
					(sbyte)get_byte_code(app,j+12),
					0,-1,0
					);
				}
			}
		}
	}
	/// <summary>
	/// Checks whether talking to character ev_num starts an event, and if it does, starts it.
	/// </summary>
	bool Scr_event_go_chk(GameLib app,short ev_num)
	{
		return(Scr_event_go_chk_sub(app,ev_num,0));
	}
	/// <summary>
	/// mode 0 starts the found action; any other mode only reports whether it would start, though
	/// the context variables are still written.
	/// </summary>
	bool Scr_event_go_chk_sub(GameLib app,short ev_num,sbyte mode)
	{
		int		i,j,k;
		bool	flg;

		flg = false;
		// No event starts while this character runs a B action, while an event or action mode is
		// active, or when its type is 1.
		if((app.gchr_flg[ev_num] & 0x20000000) != 0){			//	アクション(B)実行中なら
			return(flg);
		}
		if(app.scr_flg[36] != 0){		//	事象実行中なら
			return(flg);
		}
		if(app.scr_hensu[3] != 0){	//	アクションモード中
			return(flg);
		}
		if(app.gchr_char_type[ev_num] == 1){				//	ニュートラルタイプなら
			return(flg);
		}
		// The context is stored before the lookup: variable 15 is copied to 2, the low byte of the
		// character number goes to 10, and the player's target position goes to 294 and 295.
		app.scr_hensu[2] = app.scr_hensu[15];
		app.scr_hensu[10] = (short)(ev_num & 255);
		app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
		app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
		i = scr_action_chk_sub(app,app.scr_hensu[15],tbl_make_base[1],tbl_make_makFlg[1],mode);
		if(i >= 0){
			// The byte after the found entry is the action code; 0 means nothing to run.
			j = get_byte_code(app,i+1);
			if(j != 0){
				k = 1;
				// Action 22 runs only if a map message exists for the current event.
				if(j == 22 && eve_msg_go_chk(app) == false){
					k = 0;
				}
				if(k == 1){
					if(j == 4 && app.set_par_flg == 0){
						app.makParCnt = 0;
					}
					// Starting an action sets action mode (variable 0 = 2), stores the code in
					// variable 3 and raises the event flag 36; from then on the checks above
					// refuse new events.
					if(mode == 0){
						app.movKey = 0;
						app.eve_chr_num = ev_num;
						app.scr_hensu[3] = (short)j;
						app.scr_hensu[0] = 2;         //	アクションモード
						app.scr_flg[36] = 1;        //	事象実行
					}
					flg = true;
				}
			}
		}
		return(flg);
	}
	/// <summary>
	/// Returns true while player input must be locked, setting the key-lock bit in sys_window_flg.
	/// The checks run in order, so a running NPC event takes priority over the page-wait exception.
	/// </summary>
	bool Scr_lock_chk(GameLib app)
	{
		if(app.npc_eve_req != -1 && app.player_walk_end_flg != 7){							//	NPCイベント実行中ならば
			shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;
			return(true);
		}

		// Waiting for the next-page button leaves input free and does not touch the lock bit.
		if (app.scr_msg_wait == 3 && app.mov_next_chk == false) {	//	次ページボタン待ちと次ページボタン後のテキストアクセス待中ならば
			return(false);
		}
		if(app.scr_flg[36] != 0 || app.scr_hensu[3] != 0 || app.chr_mov_flg != 0 || app.scr_msg_idx != -1 || app.scr_msg_wait != 0){
			shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;		//	キーロック
			// Wait mode 2 still counts as locked but clears the key-lock bit.
			if(app.scr_msg_wait == 2){
				shared_data.sys_window_flg &= (~SYS_KEY_BUTTON_ON);		//	キーロック終了
			}
			return(true);
		}
		return(false);
	}
	/// <summary>
	/// Runs a byte-coded movement script at idx, one step per call, and returns true only when the
	/// end code is reached. chr_mov_flg is 0 when idle, 2 when the next code is to be read, and 1
	/// while a step is running.
	/// </summary>
	bool chr_mov_ctrl(GameLib app,int idx)
	{
		bool		flg = false;
		bool		l_end;
		int			j;
		sbyte		mov_dat;

		// First call: the player is the default mover, with one cell of distance and no fixed
		// target (-1,-1).
		if(app.chr_mov_flg == 0){
			app.chr_mov_ply = 0;
			app.chr_mov_idx = 0;
			app.chr_mov_flg = 2;
			app.chr_mov_num = (sbyte)app.plyIdx;
			app.chr_mov_spd = (sbyte)(USER_KEY_BUTTON_MAX / cel_move_cnt);
			app.chr_mov_dis = USER_KEY_BUTTON_MAX;
			app.gchr_flg[app.chr_mov_num] |= 0x40000;
			app.chr_mov_y = (short)(app.chr_mov_x = -1);
		}
		if(app.chr_mov_flg == 2){
			l_end = true;
			while(l_end){
				mov_dat = (sbyte)get_byte_code(app,idx+app.chr_mov_idx);
				switch(mov_dat){
				// The end code waits until the mover reaches its target without moving the index,
				// so later calls retry it; on finishing, a player move sets player_walk_end_flg to
				// 7, which Scr_lock_chk checks.
				case -128:		//	終了
					if(app.gchr_x[app.chr_mov_num] == app.gchr_object_x[app.chr_mov_num] && app.gchr_y[app.chr_mov_num] == app.gchr_object_y[app.chr_mov_num]){
						if(app.chr_mov_ply != 0){
							app.player_walk_end_flg = 7;
						}
						app.gchr_flg[app.chr_mov_num] &= ~(0x40000 | 0xc0);
						app.chr_mov_flg = 0;
						flg = true;
					} else {
						app.map_rewrite_flg = 1;
					}
					l_end = false;
					break;
				// The next byte names the new mover; the old mover loses its movement bits first.
				case -127:		//	キャラ切り替え
					app.gchr_flg[app.chr_mov_num] &= ~(0x40000 | 0xc0);
					app.chr_mov_idx++;
					app.chr_mov_num = (sbyte)get_byte_code(app,idx+app.chr_mov_idx);
					app.gchr_flg[app.chr_mov_num] |= 0x40000;
					app.chr_mov_idx++;
					break;
				case -126:		//	キー入力
					app.gchr_flg[app.chr_mov_num] |= 0xc0;
					app.chr_mov_idx++;
					break;
				case -125:		//	キー入力解除
					app.gchr_flg[app.chr_mov_num] &= ~0xc0;
					app.chr_mov_idx++;
					break;
				// For actions 27 and 41 the mover's facing or speed is set; otherwise it turns
				// toward character 1 and takes that character's target as its goal.
				case -123:		//	話しかける
					if(app.scr_hensu[3] == 27){
						sbyte[] _m = app.gchr_muki;
						_m[1] = mov_dat = app.gchr_muki[app.chr_mov_num];
						app.scr_flg[39] = mov_dat;
						world_ride_pos_set(app,0,2,app.scr_flg[39]);
					} else if(app.scr_hensu[3] == 41){
						app.gchr_muki[app.chr_mov_num] = (sbyte)2;
						if((app.sys_save[24] & 15) != 0){
							app.chr_mov_spd = (sbyte)(USER_KEY_BUTTON_MAX / cel_move_cnt* 2);
						}
						app.ply_old_x = app.gchr_x[app.plyIdx];
						app.ply_old_y = app.gchr_y[app.plyIdx];
					} else {
						j = 1;
						if(app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num]){
							app.gchr_muki[app.chr_mov_num] = (sbyte)move_muki_get(app,app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx],app.gchr_x[j],app.gchr_y[j]);
						}
						app.chr_mov_x = app.gchr_object_x[j];
						app.chr_mov_y = app.gchr_object_y[j];
					}
					app.chr_mov_dis = USER_KEY_BUTTON_MAX;
					app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
					app.map_rewrite_flg = 1;
					app.chr_mov_ply = 1;
					app.chr_mov_flg = 1;
					app.chr_mov_idx++;
					l_end = false;
					break;
				case -122:		//	下を向かせる
				case -121:		//	上を向かせる
					// Actions 29 and 40 store the mover's facing in a flag and pass it to
					// world_ride_pos_set; otherwise talk_chk finds the partner to face and walk
					// to.
					if(app.scr_hensu[3] == 29 || app.scr_hensu[3] == 40){
						if(app.scr_hensu[3] == 40){
							sbyte[] _m = app.gchr_muki;
							app.scr_flg[31] = mov_dat = app.gchr_muki[app.chr_mov_num];
							_m[999] = mov_dat;
							world_ride_pos_set(app,2,2,app.scr_flg[31]);
						} else {
							sbyte[] _m = app.gchr_muki;
							app.scr_flg[40] = mov_dat = app.gchr_muki[app.chr_mov_num];
							_m[999] = mov_dat;
							world_ride_pos_set(app,1,2,app.scr_flg[40]);
						}
					} else {
						j = talk_chk(app,app.plyIdx,app.gchr_x[app.chr_mov_num],app.gchr_y[app.chr_mov_num],app.gchr_move_muki[app.chr_mov_num],256);
						if(app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num]){
							app.gchr_muki[app.chr_mov_num] = (sbyte)move_muki_get(app,app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx],app.gchr_x[j],app.gchr_y[j]);
						}
						app.chr_mov_x = app.gchr_object_x[j];
						app.chr_mov_y = app.gchr_object_y[j];
					}
					app.chr_mov_dis = USER_KEY_BUTTON_MAX;
					app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
					app.map_rewrite_flg = 1;
					app.chr_mov_ply = 1;
					app.chr_mov_flg = 1;
					app.chr_mov_idx++;
					l_end = false;
					break;
				// Uses the direction from the earlier step. Codes 0 and 3 measure to the far
				// screen edge rounded up to whole cells; codes 2 and 1 measure to one cell past
				// the near edge. With, say, a 64-unit cell and width 480, the far edge is 8 cells,
				// or 512 units, from scr_x.
				case -124:		//	場所へ移動
					app.scr_flg[13] = 1;
					app.view_x = app.view_object_x = app.scr_x;
					app.view_y = app.view_object_y = app.scr_y;
					app.chr_mov_spd = (sbyte)(USER_KEY_BUTTON_MAX / cel_move_cnt* 2);
					switch(app.chr_mov_cod){
					case 0:
						app.chr_mov_dis = (short)(app.scr_x + (short)((screen_width + USER_KEY_BUTTON_MAX-1) / USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX - app.gchr_x[app.chr_mov_num]);
						break;
					case 1:
						app.chr_mov_dis = (short)(app.gchr_y[app.chr_mov_num] - app.scr_y + USER_KEY_BUTTON_MAX);
						break;
					case 2:
						app.chr_mov_dis = (short)(app.gchr_x[app.chr_mov_num] - app.scr_x + USER_KEY_BUTTON_MAX);
						break;
					case 3:
						app.chr_mov_dis = (short)(app.scr_y + (short)((screen_height + USER_KEY_BUTTON_MAX-1) / USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX - app.gchr_y[app.chr_mov_num]);
						break;
					}
					app.map_rewrite_flg = 1;
					if(app.chr_mov_num == app.plyIdx){
						app.chr_mov_ply = 1;
					}
					app.chr_mov_flg = 1;
					app.chr_mov_idx++;
					l_end = false;
					break;
				// Any other byte is a direction code for one step.
				default:
					app.map_rewrite_flg = 1;
					if(app.chr_mov_num == app.plyIdx){
						app.chr_mov_ply = 1;
					}
					app.chr_mov_cod = mov_dat;
					app.chr_mov_flg = 1;
					app.chr_mov_idx++;
					l_end = false;
					break;
				}
			}
		}
		return(flg);
	}
	/// <summary>
	/// Returns true while a step of character num is running. When there is no target, or the
	/// target is reached, it sets state 2 so that the next chr_mov_ctrl reads the next code.
	/// </summary>
	bool chr_mov_code_get(GameLib app,int num)
	{
		bool		flg = false;

		if(app.chr_mov_flg == 1 && app.chr_mov_num == num){
			if(app.chr_mov_x == -1 || app.chr_mov_y == -1 || (app.chr_mov_x == app.gchr_x[num] && app.chr_mov_y == app.gchr_y[num])){
				app.chr_mov_flg = 2;
			}
			flg = true;
		}
		return(flg);
	}
	/// <summary>
	/// Finds the map message event for the current area and stores it in map_msg_eve and variable
	/// 275 before checking it.
	/// </summary>
	bool eve_msg_go_chk(GameLib app)
	{
		short	[]wk;

		app.map_msg_eve = app.scr_hensu[275] = chk_event(app,4,app.scr_hensu[299]);
		wk = app.scr_hensu;
		if(eve_msg_go_chk_sub(app,wk[275])){
			return(true);
		}
		return(false);
	}
	bool eve_msg_go_chk_sub(GameLib app, short ev_num)
	{
		int		i,k;

		// 9999 means no event; in that case, and when no message matches, variable 278 is set to
		// 9999.
		if(ev_num != 9999){
			k = map_eve_msg_key_get(app,ev_num);
			i = chk_scr_msg(app,app.scr_hensu[306],k);
			if(i != -1){
                app.scr_hensu[278] = (short)k;
				scr_msg_clr(app);
				return(true);
			}
		}
		app.scr_hensu[278] = 9999;
		return(false);
	}
	int map_eve_msg_key_get(GameLib app,int ev_num)
	{
		int k;
		// Map event messages are keyed from 10000 on, so event 5 gives key 10005.
		k = 10000 + ev_num;
		return(k);
	}
	/// <summary>
	/// Rebuilds characters once after a message when chrMakChk is set; the flag is cleared even
	/// when the action check finds nothing.
	/// </summary>
	void mes_chr_make_chk(GameLib app)
	{
		if(app.chrMakChk && app.scr_hensu[1] != 0){
			if(scr_action_chk(app,app.scr_hensu[1],tbl_make_base[0],tbl_make_makFlg[0]) >= 0){
				char_make_ctrl(app);
			}
			app.chrMakChk = false;
		}
	}
	/// <summary>
	/// Carries out a pending warp: in the same map (or map 207) the character is moved directly
	/// unless flag 1330 is set; otherwise the map is changed through the position in variable 260.
	/// The pending flag is always cleared.
	/// </summary>
	void mes_worp_chk(GameLib app)
	{
		if(app.mes_worp_flg != 0){
			if(app.worpMap == 207 || app.worpMap == app.mapNum){
				if(app.scr_flg[1330] == 0){
					chara_worp(app,(short)app.worpPosX,(short)app.worpPosY,app.worpMuki);
					// Flag 53 set to 2 asks for a one-time effect at the arrival; it is reset
					// after use.
					if(app.scr_flg[53] == 2){
						efe_set(app,11,4,360,240,0);
						app.scr_flg[53] = 0;
					}
				} else {
					set_map_pos(app,app.scr_hensu[260]);
					app.scr_hensu[6] = 6;
					if(app.scr_flg[71] == 0){
						app.map_name_cancel = 1;
					}
					app.worp_name_bk = -1;
					app.worp_bit_bk = -1;
				}
			} else {
				set_map_pos(app,app.scr_hensu[260]);
				app.scr_hensu[6] = 6;
				if(app.scr_flg[71] == 0){
					app.map_name_cancel = 1;
				}
				app.worp_name_bk = -1;
				app.worp_bit_bk = -1;
			}
			app.mes_worp_flg = 0;
		}
	}
	/// <summary>
	/// True only for events 0 to 169 that are not in the cancel table.
	/// </summary>
	bool flg_eve_sys_set_chk(GameLib app,int eve)
	{
		bool		flg;
		int			i,j;

		flg = true;
		if(eve >= 0 && eve < 170){
			j = flg_eve_sys_set_cancel_tbl.Length;
			for(i = 0 ; i < j ; i++){
				if(eve == flg_eve_sys_set_cancel_tbl[i]){
					flg = false;
					break;
				}
			}
		} else {
			flg = false;
		}
		return(flg);
	}
	void flg_eve_sys_set(GameLib app, int eve)
	{
		if(flg_eve_sys_set_chk(app,eve)){
			// Events 0 to 169 map to flags 230 to 399.
			app.scr_flg[230+eve] = 1;
		}
	}
	void txt_spd_chg(GameLib app)
	{
		// Values other than 0 and 1 leave the speed unchanged.
		if(app.sys_save[6] == 1){
			app.scr_msg_cnt_add = 10;
		} else if(app.sys_save[6] == 0){
			app.scr_msg_cnt_add = 5;
		}
	}
	/// <summary>
	/// Returns the first of 30 rows whose first entry is 9999, or -1 when all 30 are in use.
	/// </summary>
	int get_top_msg_idx(GameLib app)
	{
		int		i;
		int		ret_idx;

		ret_idx = -1;
		for(i = 0 ; i < 30 ; i++){
			if(app.top_msg_tbl[i][0] == 9999){
				ret_idx = i;
				break;
			}
		}
		return(ret_idx);
	}
	/// <summary>
	/// Returns the first of 30 message strings that is empty, or -1 when none is.
	/// </summary>
	int get_top_msg_idx2(GameLib app)
	{
		int		i;
		int		ret_idx;

		ret_idx = -1;
		for(i = 0 ; i < 30 ; i++){
			if(app.top_msg[i].Length <= 0){
				ret_idx = i;
				break;
			}
		}
		return(ret_idx);
	}
}
