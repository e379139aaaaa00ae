/*
 * Adapts game code that works in a fixed logical coordinate space to the engine's lower-level
 * drawing, sound, file and texture calls, and also supplies the game's seeded random numbers. Most
 * drawing wrappers follow one path: double the position when draw_pos_bai_flg is set, double the
 * source rectangle when draw_cut_bai_flg is set, add shared_data.sys_2d_ofs_x/y, then forward to
 * drawImage, a fill, a line or a string primitive. Blending is chosen through shared state: while
 * shared_data.alpha_mode is 1, fillRectRGB and fillRectGradationRGB draw additively, so any caller
 * that sets it must set it back to 0 afterwards. Sound requests are gated by flags in
 * app.sys_save, random numbers come from four-word state arrays in GameLib that set_seed
 * initialises, and save records are whole files under mem_path, each read or written with up to
 * five attempts.
 */
using System.IO;
using System;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Draws the whole texture held in image slot idx at 1:1 scale, with no rotation and a white
	/// tint. Empty slots, marked -1, draw nothing.
	/// </summary>
	private void java__drawImageNum(int idx,int x,int y)
	{
		// Only the position is doubled here; the source rectangle is always the full texture size.
		if(draw_pos_bai_flg != 0) { x = x*2; y = y*2; }
        x = x+shared_data.sys_2d_ofs_x; 
        y = y+shared_data.sys_2d_ofs_y; 
		if(shared_data.all_img[(idx)] != -1){
			Color col = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			drawImage(shared_data.all_img[(idx)], x, y, 0, 0, tex_getWidth(shared_data.all_img[(idx)]), tex_getHeight(shared_data.all_img[(idx)]), 1.0f, 1.0f, 0.0f, 0, 0, col, col, col, col, 0, shared_data.sprite_hanten_flg);
		}
	}

	private void fillRoundRect(int x,int y,int sx,int sy,int aw,int ah)
	{
	}

	//=========================================================================
	//　四角を描画
	//=========================================================================
	private void fillRect(
		int x1,
		int y1,
		int sx,
		int dankai_sz
	)
	{
		// Forwards the values unchanged, so unlike _fillRect this applies no full-screen
		// substitution, no doubling and no sys_2d offset.
		__fillRect(x1, y1, sx, dankai_sz);
	}
	//=========================================================================
	//	sin値取得
	//=========================================================================
	private int cos_get(int ang)
	{
		// Uses cos(a) = sin(90 - a). For example, 120 becomes -30, which the next line turns into
		// 330; sin_get then returns -sin90_tbl[30].
		ang = 90-ang;
		if(ang < 0) ang = ang+360;
		return sin_get(ang);
	}
	private int sin_get(int ang)
	{
		
		int ret = 1;
		// Wraps by 360 only once, so only inputs from -360 to 719 end up in 0..359.
		if(ang < 0) ang += 360;
		else if(ang >= 360) ang -= 360;
		// 0<=ang
		if(ang > 180){
			// Angles past 180 use sin(a) = -sin(a - 180). For example, 200 reads sin90_tbl[20] and
			// negates it.
			ang -= 180;
			ret = -1;
		}
		// The table covers only 0..90, so angles from 91 to 180 are mirrored through sin(180 - a).
		// For example, 150 reads index 30.
		if(ang <= 90){
			ret = (ret*((int)(sin90_tbl[ang])));
		}else if(ang <= 180)
			ret = (ret*((int)(sin90_tbl[180-ang])));
		return ret;
	}

	//=========================================================================
	//　四角描画：_fillRect
	//=========================================================================
	private void _fillRect(int x,int y,int sx,int sy)
	{
		// A 720x480 rectangle at the origin is treated as a full-screen fill. On each axis with a
		// nonzero screen offset, it is widened to the real screen size and shifted back by that
		// offset so that it covers the whole screen.
		if(x == 0 && y == 0 && sx == 720 && sy == 480){
			if(screen_ofx != 0){
				x = -screen_ofx;
				sx = screen_width;
			}
			if(screen_ofy != 0){
				y = -screen_ofy;
				sy = screen_height;
			}
		}
		// Doubling happens after the full-screen substitution, so screen_width and screen_height
		// are doubled as well when draw_pos_bai_flg is set.
		if(draw_pos_bai_flg != 0){ x *= 2; y *= 2; sx *= 2; sy *= 2; }
		x = x+shared_data.sys_2d_ofs_x;
		y = y+shared_data.sys_2d_ofs_y;
		__fillRect(x, y, sx, sy);
	}
	//=========================================================================
	//　線の描画：drawLine
	//=========================================================================
	private void _drawLine(int sx, int sy, int ex, int ey)
	{
		drawLine(sx, sy, ex, ey);
	}
	//=========================================================================
	// QV info: file_read
	// ファイルを読み込む処理
	//=========================================================================
	private int file_read(String fname, sbyte[] data, int sta_idx, int data_size)
	{
		int read_sz;
		// Reads the whole file at once; read_sz receives the number of bytes obtained.
		byte[] read_data = sysFile.fread_buff(fname, out read_sz);

		// A read size of zero, whether from an empty or an unreadable file, returns -1 and leaves
		// data untouched.
		if(read_sz == 0){ return -1; }
		// Copies at most the file length. For example, a 100-byte file with data_size 256 copies
		// 100 bytes and returns 100.
		if(data_size > read_sz){ data_size = read_sz; }

		// BlockCopy counts in bytes, and sbyte is one byte wide, so sta_idx works directly as an
		// element index into data.
		Buffer.BlockCopy(read_data, 0, data, sta_idx, data_size);
		read_data = null;
		return data_size;
	}
	//=========================================================================
	// QV info: drawStringCenter
	// 文字列を描画する
	//=========================================================================
	private int _drawStringWidthCenter(
		String str,
		int    x, 
		int    y
	)
	{
		// Applies the same doubling and offset as _drawStringWidth, but centres the text. It
		// always returns 0.
		if(draw_pos_bai_flg != 0){ x*=2; y*=2; }
        x = x+shared_data.sys_2d_ofs_x; 
        y = y+shared_data.sys_2d_ofs_y; 

		_drawStringCenter(str , x , y);
		return 0;
	}
	//=========================================================================
	// QV info: drawString
	// 文字列を描画する
	//=========================================================================
	private void _drawStringWidth(
		String str,
		int    x, 
		int    y
	)
	{
		if(draw_pos_bai_flg != 0){ x*=2; y*=2; }
        x = x+shared_data.sys_2d_ofs_x; 
        y = y+shared_data.sys_2d_ofs_y; 

		drawString(str , x , y);
	}

	private void drawAtPointMapBuff_Write(
		int tex_idx,
		int x,
		int y,
		int wx,
		int wy,
		int szx,
		int szy,
		int mode
	)
	{
		// Only the destination position is doubled here; the source rectangle is doubled
		// separately by draw_cut_bai_flg.
		if(draw_pos_bai_flg != 0){ x = x*2; y = y*2; }
		if(draw_cut_bai_flg != 0){ wx *= 2; wy *= 2; szx *= 2; szy *= 2; }
		// When mode is 0, the position is used as given, without sys_2d_ofs or offwidth/offheight.
		// Any nonzero mode adds both offsets.
		if(mode != 0) {
			x = x+shared_data.sys_2d_ofs_x + shared_data.offwidth;
			y = y+shared_data.sys_2d_ofs_y + shared_data.offheight;
		}
		if(tex_idx != -1) {
            Color col = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			// In mode 2, the source rectangle is divided by 4 and drawn at 4x scale, so the
			// on-screen size still equals szx by szy. For example, szx 64 reads 16 texels and
			// stretches them back to 64 pixels.
			if(mode == 2){
				drawImage(
					tex_idx,
					x,
					y,
					(float)wx/4.0f,
					(float)wy/4.0f,
					(float)szx/4.0f,
					(float)szy/4.0f,
					4.0f,
					4.0f,
					0.0f,
                    0, 0, col, col, col, col,
                    0,
                    0
				);
			}else{
				drawImage(
					tex_idx,
					x,
					y,
					(float)wx,
					(float)wy,
					(float)szx,
					(float)szy,
					1.0f,
					1.0f,
					0.0f,
                    0, 0, col, col, col, col,
                    0,
                    0
				);
			}
		}
	}
	private void drawAtPointMapBuff_WriteScale(
		int tex_idx,
		int x,
		int y,
		int wx,
		int wy,
		int szx,
		int szy,
		int dsx,
		int dsy,
		int mode
	)
	{
		// Same path as drawAtPointMapBuff_Write, except that the destination size dsx by dsy can
		// differ from the source size, and mode 2 gets no special case here.
		if(draw_pos_bai_flg != 0){ x = x*2; y = y*2; }
		if(draw_cut_bai_flg != 0){ wx *= 2; wy *= 2; szx *= 2; szy *= 2; dsx *= 2; dsy *= 2; }
		if(mode != 0) {
			x = x+shared_data.sys_2d_ofs_x + shared_data.offwidth;
			y = y+shared_data.sys_2d_ofs_y + shared_data.offheight;
		}
		if(tex_idx != -1) {
		    float sx, sy;
			sx = sy = 1.0f;
            // Scale is target size over source size: szx 32 with dsx 48 gives 1.5. dsx and dsy are
            // doubled along with szx and szy under draw_cut_bai_flg, so the same call still gives 1.5.
            // A zero szx with a different dsx yields an infinite float, not an exception.
            if (szx != dsx || szy != dsy)
            {
                sx = (float)dsx / (float)szx;
                sy = (float)dsy / (float)szy;
            }
            Color col = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            drawImage(
				tex_idx,
				x,
				y,
				wx,
				wy,
				szx,
				szy,
				sx,
				sy,
				0.0f,
                0, 0, col, col, col, col,
				0,
				0
			);
		}
	}
	private void drawRoundRect(int x, int y, int sx, int sy, int aw, int ah)
	{
		// Passes the size first and the position after it, in the order drawRoundRectPoly expects,
		// and uses the current shared colour. No doubling or sys_2d offset is applied.
		drawRoundRectPoly(sx, sy, aw, ah, x, y, 0, shared_data.now_col, 1); 
	}
	//=========================================================================
	//　塗れている四角の描画
	//=========================================================================
	private void fillRectPolyAng(int x ,int y ,int z ,int wh ,int ht ,int color ,int flg ,int ang){
		if(flg == 1){
			// Keeps only the three colour bytes, at shifts 0, 8 and KEY_DIR_2, and ORs in
			// 0x80000000. fillRectRGB then reads its alpha back from the high bits through its
			// KEY_DIR_10 shift. Any flg other than 1 or 2 draws nothing.
			fillRectRGB(x, y, wh, ht, (int)(((color & 0xff) & 0xff) | ((((color>>8) & 0xff) & 0xff)<<8) | ((((color>>KEY_DIR_2) & 0xff) & 0xff)<<KEY_DIR_2))|unchecked((int)0x80000000),0,1);

		}else if(flg == 2){


			// Setting alpha_mode to 1 makes fillRectRGB use additive blending for this single
			// fill. Here the high bits are 0xff000000.
			shared_data.alpha_mode = 1;
			fillRectRGB(x, y, wh, ht, (int)(((color & 0xff) & 0xff) | ((((color>>8) & 0xff) & 0xff)<<8) | ((((color>>KEY_DIR_2) & 0xff) & 0xff)<<KEY_DIR_2))|unchecked((int)0xff000000),0,1);

			// Resetting alpha_mode here is needed; otherwise every later fillRectRGB and
			// fillRectGradationRGB would keep drawing additively.
			shared_data.alpha_mode = 0;
		}
	}
	//=========================================================================
	//　塗れている四角の描画
	//=========================================================================
	private void drawPoly_col(int x, int y, int szx, int szy, int deg, int[] col, int col_cnt, int blend_mode){
		if(blend_mode == 1){
			// Uses the same colour packing as fillRectPolyAng, but only col[0] is read. Blend mode
			// 1 gives 0x80000000 in the high bits, blend mode 2 gives additive drawing with
			// 0xff000000, and any other mode draws nothing.
			fillRectRGB(x, y, szx, szy, (int)(((col[0] & 0xff) & 0xff) | ((((col[0]>>8) & 0xff) & 0xff)<<8) | ((((col[0]>>KEY_DIR_2) & 0xff) & 0xff)<<KEY_DIR_2))|unchecked((int)0x80000000),0,1);
		}else if(blend_mode == 2){
			shared_data.alpha_mode = 1;
			fillRectRGB(x, y, szx, szy, (int)(((col[0] & 0xff) & 0xff) | ((((col[0]>>8) & 0xff) & 0xff)<<8) | ((((col[0]>>KEY_DIR_2) & 0xff) & 0xff)<<KEY_DIR_2))|unchecked((int)0xff000000),0,1);

			shared_data.alpha_mode = 0;
		}
	}
	//=========================================================================
	//　三角で描画
	//=========================================================================
	private void drawTriangle_col(int[] point, int point_cnt, int deg, int[] col, int col_cnt, int blend_mode)
	{
        
		int i;
		int color_mode = 100;
		int sp_blend_mode = Glb.Def.SPR_BLEND_NORMAL;

		// Doubles the caller's array in place, so after the call the caller sees the doubled
		// values. Only the first point_cnt entries are scaled.
		if(draw_pos_bai_flg != 0){
			for(i=0; i<point_cnt; i++){
				point[i] = point[i]*2;
			}
		}
		// Blend mode 1 draws at half alpha with normal blending. Blend mode 2 draws additively at
		// full alpha. Any other value draws opaque with normal blending.
		if(blend_mode == 1){
			color_mode = 50;
		}else if(blend_mode == 2){
			sp_blend_mode = Glb.Def.SPR_BLEND_ADD;
		}
		// Red is read from the KEY_DIR_2 shift, green from bits 8..15 and blue from the low byte,
		// each divided by 255. The first six point entries give the three vertices as x,y pairs.
		Color c = new Color((col[0]>>KEY_DIR_2 & 0xff)/255.0f,(col[0]>>8 & 0xff)/255.0f,(col[0] & 0xff)/255.0f,color_mode/100.0f);
		fillTriangle((float)point[0], (float)point[1], (float)point[2], (float)point[3], (float)point[4], (float)point[5], sp_blend_mode,c,c,c);
	}

	private void setColor(int r,int g,int b,int a)
	{
		// Packs each channel masked to 8 bits into one int: blue in the low byte, green at shift 8
		// and red at KEY_DIR_2. Values above 255 keep only their low 8 bits.
		setColor((r&0xff) << KEY_DIR_2 | (g&0xff) << 8 | b&0xff);
	}
	//=========================================================================
	//　Unity 版ではゲーム起動からの累積時間をミリ秒で returnする.
	//=========================================================================
	public long currentTimeMillis()
	{
		// Time.realtimeSinceStartup is a float in seconds and is not affected by Time.timeScale.
		// Multiplying by 1000 and truncating gives whole milliseconds, so precision drops as the
		// session grows longer.
		return (long)(Time.realtimeSinceStartup * 1000f);
	}
	private void setFont(int fno ,int size){
        set_font_type2(size);
	}
	//=========================================================================
	//　ソフトラベル名格納
	//=========================================================================	
	private void _setSoftLabel(GameLib app, int mode, string msg)
	{
		// Mode 0 writes slot 0 and every other mode writes slot 1. The label text is stored
		// whatever it is.
		if(mode == 0)
		{
			app.soft_label[0] = msg;
            for (int i = 0; i < KEY_DIR_28; i++)
            {
                // Looks for an exact string match (C# == compares string values) among the first
                // KEY_DIR_28 entries of sftKeyTbl and records the first matching index. If nothing
                // matches, c_menu_return keeps its previous value.
                if (msg == gameSystem.sftKeyTbl[i])
                {
                    app.c_menu_return[0] = (sbyte)i;
                    break;
                }
            }
		}
		else
		{
			app.soft_label[1] = msg;
            for (int i = 0; i < KEY_DIR_28; i++)
            {
                if (msg == gameSystem.sftKeyTbl[i])
                {
                    app.c_menu_return[1] = (sbyte)i;
                    break;
                }
            }
		}
	}
	//=========================================================================
	//　効果音をリクエストを実行するメソッド
	//=========================================================================
	private void snd_req_sub(GameLib app, int no, int ch)
	{
		// The BGM channel is gated by sys_save[2] and every other channel by sys_save[KEY_DIR_12].
		int j = 2;
		if(ch != Slb.AudioTable.CH_BGM)
			j = KEY_DIR_12;
	 	// The request is sent only when the chosen gate is nonzero and sys_save[KEY_DIR_6] is
	 	// zero; otherwise it is dropped silently.
	 	if(app.sys_save[j] != 0 && app.sys_save[KEY_DIR_6] == 0)
            Slb.SndDrv.se_req(no, ch);
	}
	//=========================================================================
	// QV info: fillRectRGB
	// RGB指定された矩形配置を描画する
	//=========================================================================
	public void fillRectRGB(
		int sx, int sy,
		int szx,int szy,
		int col,
		int pri,
		int buff_mode
	)
	{
		// Uses the same full-screen substitution as _fillRect, which covers the whole real screen
		// when the screen is offset.
		if(sx == 0 && sy == 0 && szx == 720 && szy == 480){
			if(screen_ofx != 0){
				sx = -screen_ofx;
				szx = screen_width;
			}
			if(screen_ofy != 0){
				sy = -screen_ofy;
				szy = screen_height;
			}
		}
		// The size is doubled together with the position, but only the position gets the sys_2d
		// offset.
		if(draw_pos_bai_flg != 0){ sx *= 2; sy *= 2; szx *= 2; szy *= 2; }
		sx = sx+shared_data.sys_2d_ofs_x;
		sy = sy+shared_data.sys_2d_ofs_y;
		// The low 24 bits carry the RGB value and (col >> KEY_DIR_10) & 0xff carries the alpha.
		// alpha_mode only picks additive or normal blending.
		if(shared_data.alpha_mode == 1){
			fillRect_halfRGB(
				sx,
				sy,
				szx,
				szy,
				(col & 0xffffff),
				(int)((col >> KEY_DIR_10)&0xff),
				Glb.Def.SPR_BLEND_ADD
			);
		}else{

			fillRect_halfRGB(
				sx,
				sy,
				szx,
				szy,
				(col & 0xffffff),
				(col>>KEY_DIR_10)&0xff,
				Glb.Def.SPR_BLEND_NORMAL
			);
		}
	}
	//=========================================================================
	// QV info: fillRectGradationRGB
	// RGB指定されたグラデーション矩形配置を描画する
	//=========================================================================
	private void fillRectGradationRGB(
		int sx, int sy,
		int szx,int szy,
		int rgb0,
		int rgb1,
		int alpha0,
		int alpha1,
		int vec
	)
	{
		// Has no full-screen substitution, unlike fillRectRGB. The two colours, the two alphas and
		// vec are passed through unchanged, and blending follows alpha_mode as in fillRectRGB.
		if(draw_pos_bai_flg != 0){ sx *= 2; sy *= 2; szx *= 2; szy *= 2; }
		sx = sx+shared_data.sys_2d_ofs_x;
		sy = sy+shared_data.sys_2d_ofs_y;
		if(shared_data.alpha_mode == 1){

			fill_gradation(
				sx,
				sy,
				szx,
				szy,
				rgb0,
				rgb1,
				alpha0,
				alpha1,
				Glb.Def.SPR_BLEND_ADD,
				vec
			);
		}else{

			fill_gradation(
				sx,
				sy,
				szx,
				szy,
				rgb0,
				rgb1,
				alpha0,
				alpha1,
				Glb.Def.SPR_BLEND_NORMAL,
				vec
			);

		}
	}
    private void java_string_field_get(
        String      field_name,
        int         static_flg,
        string      data
        )
    {
    }
    //=========================================================================
    //　サウンドをストップする
    //=========================================================================
    private void snd_stop(GameLib app, int ch)
    {
        // Stops whatever is playing on channel ch. No sys_save gate is checked when stopping.
        Slb.SndDrv.se_stop(ch);
    }
    //========================================================================
    //　BGMをリクエスト
    //========================================================================
    private void bgm_req(GameLib app,int no)
    {
        // Uses the same sys_save[2] and sys_save[KEY_DIR_6] gate as snd_req_sub applies to the BGM
        // channel.
        if(app.sys_save[2] != 0 && app.sys_save[KEY_DIR_6] == 0)
            Slb.SndDrv.bgm_req(no);
        // The number is recorded even when the gate blocks playback, so shared_data.bgm_no holds
        // the last requested track, not the one that is actually playing.
        shared_data.bgm_no = no;
    }

    private void jingle_play_chk()
    {
        // Reads gameLibWork.sys_save directly because this method has no app parameter. The gate
        // matches the one snd_req_sub uses for non-BGM channels.
        if(gameLibWork.sys_save[KEY_DIR_12] != 0 && gameLibWork.sys_save[KEY_DIR_6] == 0 )
			Slb.SndDrv.jingle_play_chk();
    }

    private void voi_stop(GameLib app)
    {
    }

    private void voice_req_trans(String name, int no)
    {
    }

    private int boss_voi_tbl_idx_get(int boss_idx)
    {
        return -1;
    }

    private void voice_req(int no)
    {
    }

    private void btl_voi_all_release()
    {
    }

    private void btl_voi_data_set(GameLib app, int btl_no)
    {
    }
	//=========================================================================
	//　文字の描画(drawString)
	//=========================================================================
	private void _drawString(String str , int x , int y)
	{
		if(draw_pos_bai_flg != 0){ x*=2; y*=2; }
        x = x+shared_data.sys_2d_ofs_x; 
        y = y+shared_data.sys_2d_ofs_y; 

		drawString(str , x , y);
	}
	//=========================================================================
	//　文字の描画(drawStringCenter)
	//=========================================================================
	private void drawStringCenter(String str , int x , int y)
	{
		if(draw_pos_bai_flg != 0){ x*=2; y*=2; }
        x = x+shared_data.sys_2d_ofs_x; 
        y = y+shared_data.sys_2d_ofs_y;
        _drawStringCenter(str , x , y);
	}

	//=========================================================================
	// QV info: _drawStringRight
	// 文字列を右詰描画する
	//=========================================================================
	private void _drawStringRight(
		String str,
		int    x, 
		int    y
	)
	{
		if(draw_pos_bai_flg != 0){ x*=2; y*=2; }
		x = x+shared_data.sys_2d_ofs_x; 
		y = y+shared_data.sys_2d_ofs_y;

		drawStringRight(str , x , y);
	}

	//=========================================================================
	//　文字列右詰描画詳細
	//=========================================================================
	private void drawStringRight_sub(GameLib app, String str , int x , int y , int type)
	{
		// Bit 0x08 of type selects shadowed text. The shadow is drawn first, one pixel right and
		// down, so the main text lands on top of it. Both draws are moved down by app.fonty, which
		// the plain path does not do.
		if((((type)&0x08) != 0)){
			_setColor(app.shadow_col);
			_drawStringRight(str , x+1 , y+1+app.fonty);
			// Restores the current shared colour after the shadow colour was set, so the main text
			// and any later drawing use shared_data.now_col.
			__setColor(app , shared_data.now_col);
			_drawStringRight(str , x , y+app.fonty);
		}else{
			_drawStringRight(str , x , y);
		}
	}
	private void str_canvas_flush()
	{
	}
	//=========================================================================
	//　乱数生成
	//=========================================================================
	private int srnd(GameLib app)
	{
		// Advances a four-word shift-and-xor generator: the words move down one place (x gets y, y
		// gets z, z gets w), and the new w mixes the old w with the shifted old x. Masking the
		// left shift to 32 bits keeps t inside 32 bits in a long.
		long t = app.srnd_x[0] ^ ((app.srnd_x[0] << 11) & 0xFFFFFFFFL);
		app.srnd_x[0] = app.srnd_y[0];
		app.srnd_y[0] = app.srnd_z[0];
		app.srnd_z[0] = app.srnd_w[0];

		app.srnd_w[0] = (app.srnd_w[0] ^ ((app.srnd_w[0] >> KEY_DIR_5) & 0x1fff)) ^ (t ^ ((t >> 8) & 0xffffff));
		// Returns the low 31 bits of the new w, so the result is never negative.
		return (int)((app.srnd_w[0])&0x7fffffff);
	}
	//=========================================================================
	//　範囲指定で乱数生成
	//=========================================================================
	private int srnd_i(GameLib app, long max)
	{
		// Makes the same state step as srnd, on slot 0 of the state arrays.
		long t = app.srnd_x[0] ^ ((app.srnd_x[0] << 11) & 0xFFFFFFFFL);
		app.srnd_x[0] = app.srnd_y[0];
		app.srnd_y[0] = app.srnd_z[0];
		app.srnd_z[0] = app.srnd_w[0];

		app.srnd_w[0] = (app.srnd_w[0] ^ ((app.srnd_w[0] >> KEY_DIR_5) & 0x1fff)) ^ (t ^ ((t >> 8) & 0xffffff));
		// The result is the remainder of the new w divided by max. A max of 0 throws
		// DivideByZeroException, because this is long arithmetic.
		return (int)(app.srnd_w[0] % max);
	}
	//=========================================================================
	// QV info: set_seed
	// 乱数のシードを設定する
	//=========================================================================
	private void set_seed(GameLib app, int idx, int seed)
	{
		// An idx past the end of the state arrays leaves the state unchanged.
		if(idx >= app.srnd_x.Length){return;}

		// Each of the four words is built from the one before it: multiply by 1812433253 after
		// xor-ing in a right shift, keep 32 bits, then add 0, 1, 2 or 3. For example, seed 0 gives
		// x = 0, y = 1 and z = 1812433255.
		app.srnd_x[idx] = ((1812433253L * ((seed) ^ ((seed)>>KEY_DIR_16)))	& 0xffffffff);
		app.srnd_y[idx] = (((1812433253 * ((app.srnd_x[idx]) ^ ((app.srnd_x[idx])>>KEY_DIR_16))) & 0xffffffff) + 1);
		app.srnd_z[idx] = (((1812433253 * ((app.srnd_y[idx]) ^ ((app.srnd_y[idx])>>KEY_DIR_16))) & 0xffffffff) + 2);
		app.srnd_w[idx] = (((1812433253 * ((app.srnd_z[idx]) ^ ((app.srnd_z[idx])>>KEY_DIR_16))) & 0xffffffff) + 3);
	}
	//=========================================================================
	// QV info: set_seed2
	// 乱数のシードを設定する
	//=========================================================================
	private void set_seed(GameLib app, int idx, long seed_x, long seed_y, long seed_z, long seed_w)
	{
		// Restores a state saved earlier, word for word. This lets a sequence continue exactly
		// where it stopped.
		if(idx >= app.srnd_x.Length){return;}

		app.srnd_x[idx] = seed_x;
		app.srnd_y[idx] = seed_y;
		app.srnd_z[idx] = seed_z;
		app.srnd_w[idx] = seed_w;
	}
	//=========================================================================
	// QV info: srnd_i2
	// 乱数を取得する
	//=========================================================================
	private int srnd_i(GameLib app, int idx, long max)
	{

		// Returns 0 without advancing any state when idx is past the end of the state arrays.
		if(idx >= app.srnd_x.Length){return 0;}

		long t = app.srnd_x[idx] ^ ((app.srnd_x[idx] << 11) & 0xFFFFFFFFL);
		app.srnd_x[idx] = app.srnd_y[idx];
		app.srnd_y[idx] = app.srnd_z[idx];
		app.srnd_z[idx] = app.srnd_w[idx];

		app.srnd_w[idx] = (app.srnd_w[idx] ^ ((app.srnd_w[idx] >> KEY_DIR_5) & 0x1fff)) ^ (t ^ ((t >> 8) & 0xffffff));
		
		// The state in slot 1 is written back into sys_save after every draw, as four 4-byte
		// fields at offsets 110, 114, 118 and 122. This keeps the saved state in step with the
		// generator.
		if(idx == 1){
			bdat_set(app,app.sys_save,110,(int)(app.srnd_x[1] & 0xffffffff),4);
			bdat_set(app,app.sys_save,114,(int)(app.srnd_y[1] & 0xffffffff),4);
			bdat_set(app,app.sys_save,118,(int)(app.srnd_z[1] & 0xffffffff),4);
			bdat_set(app,app.sys_save,122,(int)(app.srnd_w[1] & 0xffffffff),4);
		}

		return (int)(app.srnd_w[idx] % max);
	}
	//=========================================================================
	//　BGM停止
	//=========================================================================
    private void bgm_stop(GameLib app)
    {
        // BGM is stopped through the general stop call on the BGM channel. bgm_no is then set to
        // -1 to mark that no track is requested.
        Slb.SndDrv.se_stop(Slb.AudioTable.CH_BGM);
		shared_data.bgm_no = -1;
    }

	//=========================================================================
	//　文字列の幅を取得
	//=========================================================================
	private int get_str_width(string str)
	{
		return str_getWidth(str);
	}

	//****************************************************************************
	// 数値計算
	//****************************************************************************
	//=========================================================================
	//　平方根を取得
	//=========================================================================
	private int get_sqrt(GameLib app, long r)
	{
		// Delegates to the get_sqrt overload that takes only the long; app is not passed on.
		return (get_sqrt(r));
	}

	void data_move_byte2byte(sbyte[] dbuf, sbyte[] sbuf, int dofs, int sofs, int size)
	{
		// Copies size elements from sofs to dofs, moving forward. When both arrays are the same,
		// this order matters if the ranges overlap.
		var i_dofs = dofs;
		for(int i=sofs; i<(sofs+size); i++) {
			dbuf[i_dofs++] = sbuf[i];
		}
	}

	void data_move_short2byte(sbyte[] bbuf, short[] sbuf, int bofs, int sofs, int size)
	{
		var i_bofs = bofs;
		for(int i=sofs; i<(sofs+size); i++) {
			// Writes each short as two bytes, low byte first. For example, 0x1234 becomes 0x34
			// then 0x12, so size shorts fill 2*size bytes.
			bbuf[i_bofs++] = (sbyte)(sbuf[i] & 255);
			bbuf[i_bofs++] = (sbyte)((sbuf[i] >> 8) & 255);
		}
	}

	void data_move_byte2short(short[] sbuf, sbyte[] bbuf, int sofs, int bofs, int size)
	{
		var i_bofs = bofs;
		for(int i=sofs; i<(sofs+size); i++) {
			// C# evaluates left to right, so the first i_bofs++ reads the low part and the second
			// reads the part scaled by SYS_KEY_BUTTON_ON. The & 255 treats each sbyte as 0..255.
			sbuf[i] = (short)((bbuf[i_bofs++]&255)+(bbuf[i_bofs++] & 255)*SYS_KEY_BUTTON_ON);
		}
	}

	public int setRecordName(GameLib app, string name, sbyte[] data, int len)
	{
		// Copies the first len bytes of data into a byte buffer for FileStream.Write. data must
		// hold at least len bytes, or BlockCopy throws before any file is opened.
		byte[] tmp_save = new byte[len];
		var tmp = name;
		Buffer.BlockCopy(data, 0, tmp_save, 0, len);

		int retry, flg;
		FileStream fout = null;
		// Makes up to five attempts. An exception from opening, writing or closing marks the
		// attempt as failed and the loop tries again.
		for(retry = 0; retry < 5; retry++){
			flg = 0;
			try{
				// OpenOrCreate does not truncate, so if an existing file is longer than len, its
				// bytes after len stay in the file.
				fout = new FileStream(mem_path+tmp,FileMode.OpenOrCreate,FileAccess.Write);
				fout.Write(tmp_save,0,len);
			}catch (System.Exception /*e*/) {
				flg = 1;
			} finally {
				try{
					if(fout != null){ fout.Close(); fout.Dispose();}
				}catch (System.Exception /*e*/) {
					flg = 1;
				}
			}
			if(flg == 0){break;}
		}
        // retry reaches 5 only when all five attempts failed, because a successful attempt leaves
        // the loop earlier through break.
        if( retry >= 5 )
        	return -1;

		return len;
	}

	public int getRecordName(GameLib app, string name, sbyte[] data, int len)
	{
		byte[] tmp_save = null;
		int retry, off, rlen, flg, save_len;

		var tmp = name;
		FileStream fin = null;
        for( retry = 0; retry < 5; retry++ ) {
            flg = 0;
            try {
            	fin = new FileStream(mem_path+tmp,FileMode.Open,FileAccess.Read);
            	// The buffer is sized to the whole file. The loop below keeps calling Read,
            	// because a single Read may return fewer bytes than requested.
            	save_len = (int)fin.Length;
            	if(tmp_save != null)
            		tmp_save = null;
				tmp_save = new byte[save_len];
                off = 0;
                while (save_len > 0) {
                    rlen = fin.Read(tmp_save, off, save_len);
                    off += rlen;
                    save_len -= rlen;
                }
            } catch (System.Exception /*e*/) {
                flg = 1;
            } finally {
            	if(fin != null){ fin.Close(); fin.Dispose(); }
            }
            if( flg == 0 ) break;
        }

        // All five attempts failed, for example because the file does not exist, so -1 is returned
        // and data is not touched.
        if( retry >= 5 ){
        	return -1;	/* データ不正 */
        }

		/* コピー */
		if(len > tmp_save.Length) {
			// Copies at most the file length, so the returned count is the smaller of len and the
			// file size.
			len = tmp_save.Length;
		}
		Buffer.BlockCopy(tmp_save, 0, data, 0, len);
		return len;
	}

	private int setRecord(GameLib app, int num, sbyte[] data, int len)
	{
		FileStream fout = null;
		byte[] tmp_save = new byte[len];
        int retry, flg;
		// The record number becomes part of the file name. For example, num 3 writes mem_path +
		// "savedata3".
		var tmp =  string.Format("savedata{0}", num);
		Buffer.BlockCopy(data, 0, tmp_save, 0, len);

        for( retry = 0; retry < 5; retry++ ) {
            flg = 0;
            try {
				fout = new FileStream(mem_path+tmp,FileMode.OpenOrCreate,FileAccess.Write);
				fout.Write(tmp_save,0,len);
            } catch (System.Exception /*e*/) {
                flg = 1;
            } finally {
            	try{
					if(fout != null){ fout.Close(); fout.Dispose();}
            	}catch (System.Exception /*e*/) {
                	flg = 1;
            	}
            }
            if( flg == 0 ) break;
        }
        if( retry >= 5 )
        	return -1;
		return len;
	}
	private int getRecord(GameLib app, int num, sbyte[] data, int len)
	{
		FileStream fin = null;
		byte[] tmp_save = null;
        int retry, flg, save_len;
        int off, rlen;

		// Reads the same file name that setRecord writes for this num. Retries, clamping and the
		// -1 result work as in getRecordName.
		var tmp = string.Format("savedata{0}", num);

        for( retry = 0; retry < 5; retry++ ) {
            flg = 0;
            try {
            	fin = new FileStream(mem_path+tmp,FileMode.Open,FileAccess.Read);
            	save_len = (int)fin.Length;
            	if(tmp_save != null)
            		tmp_save = null;

            	tmp_save = new byte[save_len];
                off = 0;
                while (save_len > 0) {
                    rlen = fin.Read(tmp_save, off, save_len);
                    off += rlen;
                    save_len -= rlen;
                }
            } catch (System.Exception /*e*/) {
                flg = 1;
            } finally {
            	if(fin != null){ fin.Close(); fin.Dispose(); }
            }
            if( flg == 0 ) break;
        }

        if( retry >= 5 ){
        	return -1;	/* データ不正 */
        }

		/* コピー */
		if(len > tmp_save.Length) {
			len = tmp_save.Length;
		}
		Buffer.BlockCopy(tmp_save, 0, data, 0, len);
		return len;
	}

	private int java_get_bar_data(GameLib app , int name , sbyte[] buff, int pack, int ofs)
	{
		return 0;
	}
	private void drawAtPointMapBuff_Write_id(
		int tex_idx,
		int x,
		int y,
		int wx,
		int wy,
		int szx,
		int szy,
		int mode
	)
	{
		// Same as drawAtPointMapBuff_Write, but without the mode 2 quarter-scale branch, so every
		// nonzero mode draws at 1:1.
		if(draw_pos_bai_flg != 0){ x = x*2; y = y*2; }
		if(draw_cut_bai_flg != 0){ wx *= 2; wy *= 2; szx *= 2; szy *= 2; }
		if(mode != 0) {
			x = x+shared_data.sys_2d_ofs_x + shared_data.offwidth;
			y = y+shared_data.sys_2d_ofs_y + shared_data.offheight;
		}
		if(tex_idx != -1){
            Color col = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            drawImage(
				tex_idx,
				x,
				y,
				wx,
				wy,
				szx,
				szy,
				1.0f,
				1.0f,
				0.0f,
                0, 0, col, col, col, col,
                0,
				0
			);
		}
	}
	//=========================================================================
	// QV info: _drawRect
	// 矩形描画をする
	//=========================================================================
	private void _drawRect(
		int x, 
		int y, 
		int sx, 
		int sy
	)
	{
		if(draw_pos_bai_flg != 0){ x*=2; y*=2; sx*=2; sy*=2; }
        x = x+shared_data.sys_2d_ofs_x; 
        y = y+shared_data.sys_2d_ofs_y; 

		drawRect(x , y , sx , sy);
	}
	//=========================================================================
	//　画像を解放する
	//=========================================================================
	private void Iimage_free(int num)
	{
		// A slot holding -1 is already empty, so calling this again on the same slot does nothing.
		if( shared_data.all_img[num] != -1 ) {
			// Textures loaded with type 1 are released through deleteTexture2 and all others
			// through deleteTexture. Choosing the wrong one here would release them the wrong way.
			if( img_load_type[num] == 1 ) {
				deleteTexture2(shared_data.all_img[num]);
			}
			else {
				deleteTexture(shared_data.all_img[num]);
			}
			// Marks the slot as empty and resets its load type so that a later load starts clean.
			shared_data.all_img[num] = -1;
			img_load_type[num] = 0;
			// Raises the global flag asking for resources to be unloaded after a texture has been
			// freed.
			GSYS.res_unload_req_flg = 1;
		}
	}
	private void spr_req_font_set(int no)
	{
    }
	private void set_tex_pofs(float _pofs)
	{
		pofs = _pofs;
	}
    private void tex_req_start(int num)
    {
    }
    private void tex_req_end()
    {
    }
    private void java_image_ptn_set_sub(
        GameLib app,
        int name,
        int imgIdx,
        short[] ptnTbl,
        int ptnIdx,
        int num,
        int pal,
        int pat_cnt,
        int cen_flg
    )
    {
    }
	//=========================================================================
	//　イメージデータを設定する
	//=========================================================================
	private int java_image_set(sbyte[] buf, int imgIdx, int size)
	{
		// Frees any texture already in the slot before replacing it, so the old handle is released
		// and not simply overwritten.
		Iimage_free(imgIdx);

		byte[] tmp = new byte[size];
		Buffer.BlockCopy(buf, 0, tmp, 0, size);

		// Builds the texture from the first size bytes of buf and stores the returned handle in
		// the slot. The same handle is returned to the caller.
		shared_data.all_img[imgIdx] = makeTexture(imgIdx, tmp, 1);

		return shared_data.all_img[imgIdx];
	}

	private int Iget_image_width(int no)
	{
        // no is a texture handle, not a slot index. -1 returns 0 without querying the texture.
        if (no != -1)
            return tex_getWidth(no);
		return 0;
	}
	private int Iget_image_height(int no)
	{
        if (no != -1)
            return tex_getHeight(no);
        return 0;

	}
    
    //SPR_REQ
    private void SprReq(
        int     no,
        int     x,
        int     y,
        int     cutx,
        int     cuty,
        int     sizex,
        int     sizey,
        int     cenx,
        int     ceny,
        int     zoomx,
        int     zoomy,
        int     turn,
        int     pri,
        int     flg
    )
    {
        // The position is doubled and offset before the -1 check, but only the drawing below
        // depends on that check.
        if (draw_pos_bai_flg != 0) { x *= 2; y *= 2; }
        x = x + shared_data.sys_2d_ofs_x;
        y = y + shared_data.sys_2d_ofs_y;

        if (no != -1)
        {
            // A cutx of -1 selects the whole texture as the source rectangle, and cuty, sizex and
            // sizey are replaced as well.
            if (cutx == -1)
            {
                cutx = 0;
                cuty = 0;
                sizex = tex_getWidth(no);
                sizey = tex_getHeight(no);
            }
            // The texture size read above is doubled too, so the whole-texture case also grows
            // under draw_cut_bai_flg.
            if (draw_cut_bai_flg != 0) { cutx *= 2; cuty *= 2; sizex *= 2; sizey *= 2; cenx *= 2; ceny *= 2; }
            Color col = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            // Zoom is given in percent: 100 draws at 1.0 and 150 at 1.5. This path always draws
            // with no rotation, a white tint and draw flag 0.
            drawImage(no, x, y, cutx, cuty, sizex, sizey, ((float)zoomx / 100), ((float)zoomy / 100), 0, 0, 0,
                col, col, col, col,
                0,
                shared_data.sprite_hanten_flg
            );
        }
    } 

    //SPR_REQ_SUB
    private void SprReqSub(
        int no,
        int x,
        int y,
        int cutx,
        int cuty,
        int sizex,
        int sizey,
        int cenx,
        int ceny,
        int zoomx,
        int zoomy,
        int turn,
        int pri,
        int flg,
		int alpha,
		int rgb_alpha
    )
    {
        if (draw_pos_bai_flg != 0) { x *= 2; y *= 2; }
        x = x + shared_data.sys_2d_ofs_x;
        y = y + shared_data.sys_2d_ofs_y;

        if (no != -1) {
            if (cutx == -1) {
                cutx = 0;
                cuty = 0;
                sizex = tex_getWidth(no);
                sizey = tex_getHeight(no);
            }
            if (draw_cut_bai_flg != 0) {
                cutx *= 2;
                cuty *= 2;
                sizex *= 2;
                sizey *= 2;
                cenx *= 2;
                ceny *= 2;
            }
			
			float alpha_ratio = 1.0f;
			float rgb_ratio = 1.0f;
			float ratio = 1.0f;

			float f_rgb_r = ratio;
			float f_rgb_g = ratio;
			float f_rgb_b = ratio;
			
			// rgb_alpha is a percentage applied to all three colour channels alike. For example,
			// 50 darkens the sprite to half brightness.
			if(rgb_alpha != 100 ) rgb_ratio = rgb_alpha/100.0f;
			f_rgb_r = rgb_ratio;
			f_rgb_g = rgb_ratio;
			f_rgb_b = rgb_ratio;

			// alpha is a percentage of opacity: 100 is opaque and 25 gives col.a = 0.25.
			if(alpha != 100 ){	// 半透明
				alpha_ratio = (float)alpha/100.0f;
			}
			// Draw flag 4096 becomes 16 and 8192 dims all channels to 0.3, overriding rgb_alpha
			// while flg itself stays 8192. Every other flag becomes 0. For example, alpha 50 with
			// flg 4096 gives col (1,1,1,0.5) and flag 16.
			if(flg == 4096){
				flg = 16;
			}else if(flg == 8192){
                f_rgb_r =
                f_rgb_g =
                f_rgb_b = 0.3f;
			}else{
				flg = 0;
			}

			Color col = new Color(1.0f, 1.0f, 1.0f, 1.0f);

			col.r = f_rgb_r;
			col.b = f_rgb_b;
			col.g = f_rgb_g;
			col.a = alpha_ratio;

			// Rotation by turn is about the centre of the source rectangle, taken after any
			// doubling. Zoom is converted from percent.
			drawImage(
				no,
				x,
				y,
				cutx,
				cuty,
				sizex,
				sizey,
				((float)zoomx/100),
				((float)zoomy/100),
				turn,
				sizex/2,	//rotate cx
				sizey/2,	//rotate cy
				col,
				col,
				col,
				col,
				flg,
				shared_data.sprite_hanten_flg
			);
		}
	}
	//SPR_REQ_SUB
	private void SprReqSubF(
		int    no,
		int    x,
		int    y,
		int    cutx,
		int    cuty,
		int    sizex,
		int    sizey,
		int    cenx,
		int    ceny,
		float   zoomx,
		float   zoomy,
		int    turn,
		int    pri,
		int    flg,
		int alpha,
		int rgb_alpha
	)
	{
		if(draw_pos_bai_flg != 0){ x*=2; y*=2; }
		x = x+shared_data.sys_2d_ofs_x;
		y = y+shared_data.sys_2d_ofs_y;

		if(no != -1){
			if(cutx == -1){
				cutx = 0;
				cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}
			if(draw_cut_bai_flg != 0){ cutx*=2; cuty*=2; sizex*=2; sizey*=2;cenx*=2;ceny*=2; }
			
			float alpha_ratio = 1.0f;
			float rgb_ratio = 1.0f;
			float ratio = 1.0f;

			float f_rgb_r = ratio;
			float f_rgb_g = ratio;
			float f_rgb_b = ratio;
			
			if(rgb_alpha != 100 ) rgb_ratio = rgb_alpha/100.0f;
			f_rgb_r = rgb_ratio;
			f_rgb_g = rgb_ratio;
			f_rgb_b = rgb_ratio;

			// Unlike SprReqSub, here the flag is remapped only when the sprite is opaque. With
			// alpha other than 100, flg is passed to drawImage unchanged and the 0.3 dimming does
			// not apply. zoomx and zoomy are already scale factors, not percentages.
			if(alpha != 100 ){	// 半透明
				alpha_ratio = (float)alpha/100.0f;
			}else{			// 不透明
				if(flg == 4096){
					flg = 16;
				}else if(flg == 8192){
                    f_rgb_r =
                    f_rgb_g =
                    f_rgb_b = 0.3f;
				}else{
					flg = 0;
				}
			}

			Color col = new Color(1.0f, 1.0f, 1.0f, 1.0f);

			col.r = f_rgb_r;
			col.b = f_rgb_b;
			col.g = f_rgb_g;
			col.a = alpha_ratio;
			drawImage(
				no,
				x,
				y,
				cutx,
				cuty,
				sizex,
				sizey,
				zoomx,
				zoomy,
				turn,
				sizex/2,//rotate cx
				sizey/2,//rotate cy
				col,
				col,
				col,
				col,
				flg,
				shared_data.sprite_hanten_flg
			);
		}
	}
	//SPR_REQ_SUB_RGB
	private void SprReqSubRGB(
		int    no,
		int    x,
		int    y,
		int    cutx,
		int    cuty,
		int    sizex,
		int    sizey,
		int    cenx,
		int    ceny,
		float   zoomx,
		float   zoomy,
		int    turn,
		int    pri,
		int    flg,
		int alpha,
		int rgb
	)
	{
		if(draw_pos_bai_flg != 0){ x*=2; y*=2; }
		x = x+shared_data.sys_2d_ofs_x;
		y = y+shared_data.sys_2d_ofs_y;

		if(no != -1){
			if(cutx == -1){
				cutx = 0;
				cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}
			if(draw_cut_bai_flg != 0){ cutx*=2; cuty*=2; sizex*=2; sizey*=2;cenx*=2;ceny*=2; }
			
			float alpha_ratio = 1.0f;

			// The tint comes from a packed RGB value: red from the KEY_DIR_2 shift, green from
			// bits 8..15 and blue from the low byte. For example, a blue byte of 0x80 gives
			// 128/255, about 0.502.
			float f_rgb_r = (rgb >> KEY_DIR_2 & 0xff) / 255.0f;
			float f_rgb_g = (rgb >>	8 & 0xff) / 255.0f;
			float f_rgb_b = (rgb	  & 0xff) / 255.0f;
			
			if(alpha != 100 ){	// 半透明
				alpha_ratio = (float)alpha/100.0f;
			}else{			// 不透明
				// When opaque, only flag 4096 is remapped (to 16) and every other flag becomes 0.
				// There is no 8192 dimming in this variant.
				if(flg == 4096){
					flg = 16;
				}else{
					flg = 0;
				}
			}

			Color col = new Color(1.0f, 1.0f, 1.0f, 1.0f);

			col.r = f_rgb_r;
			col.b = f_rgb_b;
			col.g = f_rgb_g;
			col.a = alpha_ratio;
			drawImage(
				no,
				x,
				y,
				cutx,
				cuty,
				sizex,
				sizey,
				zoomx,
				zoomy,
				turn,
				sizex/2,	//rotate cx
				sizey/2,	//rotate cy
				col,
				col,
				col,
				col,
				flg,
				shared_data.sprite_hanten_flg
			);
		}
	}
}
