/*
 * Sprite, shape, text and texture helpers for the game's 2D layer, plus the end-of-game dialog,
 * text-code conversion and ad selection. Most drawing methods scale caller coordinates by two when
 * draw_pos_bai_flg (and draw_cut_bai_flg for source rectangles) is set, add the shared sys_2d
 * offsets, and then hand off to the lower-level draw calls. The pattern loaders fill app.all_idx
 * and app.all_ptn, and draw_ptn_sub2 and draw_ptn_sub2f later read them back as four shorts per
 * pattern. Texture slots are shared through shared_data.all_img, sys_tex_font and tex_tbl, so a
 * load, its draw and its free must agree on the same index.
 */
using UnityEngine;
using System;
using System.Text;

public partial class gameSystem
{
	/// <summary>
	/// The second pair of colour arguments is only used when alpha is not 100: in that case alpha
	/// and alpha2 become the two alpha values and flg passes through unchanged. At alpha 100,
	/// alpha2 is ignored and both alphas stay 1.0. Flag 0x1000 is then turned into 0x10, flag
	/// 0x2000 dims all six channels to 0.3, and any other flag is cleared. For example, rgb_alpha
	/// 50 gives 0.5 in each channel of the first colour, and alpha 60 with alpha2 20 gives alphas
	/// of 0.6 and 0.2.
	/// </summary>
	void SprReqSubGrad(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg, int alpha, int alpha2, int rgb_alpha, int rgb_alpha2)
	{
		if (draw_pos_bai_flg != 0) {
			x <<= 1;
			y <<= 1;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		if (no != -1) {
			// A cutx of -1 means "whole texture": the cut origin goes to 0,0 and the size comes
			// from the texture, so cuty and the size arguments are ignored.
			if (cutx == -1) {
				cutx = 0;
				cuty = 0;
				sizex = (int)tex_getWidth(no);
				sizey = (int)tex_getHeight(no);
			}
			if (draw_cut_bai_flg != 0) {
				cutx <<= 1;
				cuty <<= 1;
				sizex <<= 1;
				sizey <<= 1;
				cenx <<= 1;
				ceny <<= 1;
			}
			Color color;
			Color color2;
			float alpha1 = 1.0f;
			float alpha2_2 = 1.0f;
			float rgb = 1.0f;
			
			float vr, vg, vb,vr2, vg2, vb2;
			
			vb= vg= vr= rgb;
			vb2= vg2= vr2= rgb;
			if (rgb_alpha != 100) {
				float rgb_a = ((float)rgb_alpha)/100.0f;
				vb = rgb_a;
				vg = rgb_a;
				vr = rgb_a;
			}
			if (rgb_alpha2 != 100) {
				float rgb_a2 = ((float)rgb_alpha2)/100.0f;
				vb2 = rgb_a2;
				vg2 = rgb_a2;
				vr2 = rgb_a2;
			}

			if (alpha != 100) {
				alpha1 = (float)alpha/100;
				alpha2_2 = (float)alpha2/100;
			} else {
				if (flg != 0) {
					if (flg == 0x1000) {
						flg = 0x10;
					} else if (flg == 0x2000) {
						rgb = 0.3f;
						vb = rgb;
						vg = rgb;
						vr = rgb;
						vr2 = rgb;
						vg2 = rgb;
						vb2 = rgb;
					} else {
						flg = 0;
					}
				}
			}
			color = new Color(vr,vg,vb,alpha1);
			color2 = new Color(vr2,vg2,vb2,alpha2_2);
			// color fills the first two colour arguments and color2 the last two, and the pivot is
			// always the centre of the (possibly doubled) cut size.
			drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx / 100.0f, zoomy / 100.0f, turn, sizex / 2, sizey / 2, color, color, color2, color2,flg, shared_data.sprite_hanten_flg);
		}
	}
	
	/// <summary>
	/// Draws a cut of the image in slot all_img[num]. The rotation comes from the low two bits of
	/// trans_mode, so 0 to 3 becomes 0, 90, 180 or 270 degrees. For example, with a turn, sx 64 and
	/// sy 128 give a pivot of ofx 32 and ofy 16.
	/// </summary>
	private void IdrawImageNumCut(int num, int x, int y, int px, int py, int sx, int sy)
	{
		
		int turn, ofx, ofy;
		Color color;
		float zoom = 1.0f;
		
		if (draw_pos_bai_flg != 0) {
			x <<= 1;
			y <<= 1;
		}
		if (draw_cut_bai_flg != 0) {
			px <<= 1;
			py <<= 1;
			sx <<= 1;
			sy <<= 1;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		ofx = ofy = 0;
		turn = gameLibWork.trans_mode & 3;
		// The pivot is taken from sx and sy after any doubling but before the half-scale step
		// below changes sy.
		if (turn != 0) {
			turn *= 90;
			ofx = sx / 2;
			ofy = sy / 4 / 2;
		}
		if (shared_data.all_img[num] != -1) {
			color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			// In half-scale mode only a quarter of the source height is cut, and both axes are
			// drawn at zoom 4.
			if (chr_draw_scale_half_flg != 0) {
				zoom = 4.0f;
                sy /= 4;
            }
			drawImage(shared_data.all_img[num], x, y, px, py, sx, sy, zoom, zoom, turn, ofx, ofy, color, color, color, color, 0, shared_data.sprite_hanten_flg);
		}
	}
	
	/// <summary>
	/// Frees the slot, loads the file bytes, optionally overlays a palette file, builds the texture
	/// and then records the pattern table. If the file comes back empty, the slot stays freed and
	/// all_img is not reassigned. Any exception ends the load with nothing rethrown.
	/// </summary>
	private void java_image_ptn_set_file(GameLib app, string file, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen_flg)
	{
		
		int i, ptn_len, cnt1, cnt2;
		int len;
		int cut_cen_idx = shared_data.cut_cen_idx;
		
		try {
			
			Iimage_free(imgIdx);

			byte[] buf = sysFile.fread_buff(file, out len);

            if (len > 0)
            {

                // When pal is not KEY_ALL_WORK_IDX, the bytes of the file named from 9999+pal are
                // copied over buf starting at offset KEY_DIR_27, before the texture is made from
                // buf.
                if (pal != KEY_ALL_WORK_IDX)
                {
                    string fname = string.Format("set_{0:D3}", 9999 + pal);
                    byte[] buf2 = sysFile.fread_buff(fname, out len);
                    if (len > 0)
                    {
                        for (i = 0; i < len; i++)
                        {
                            buf[KEY_DIR_27 + i] = buf2[i];
                        }
                    }
                }

                shared_data.all_img[imgIdx] = makeTexture(imgIdx, buf, 1);
                // Only the starting ptnIdx is compared with 0x694; the table length decides how
                // far the writes run past it.
                if (shared_data.all_img[imgIdx] != -1 && ptnTbl != null && ptnIdx != -1 && ptnIdx < 0x694)
                {
                    // Pattern n of the table lands at all_idx[ptnIdx+n] and all_ptn[(ptnIdx+n)*4
                    // .. +3], which is the layout draw_ptn_sub2 reads with ptn<<2.
                    cnt1 = ptnIdx;
                    cnt2 = ptnIdx * 4;
                    ptn_len = ptnTbl.Length;
                    for (i = 0; i < ptn_len; i++)
                    {
                        // With cen_flg set, each entry is six shorts: four rectangle values, then
                        // two centre values that are halved into efe_tex_center. For example,
                        // ptnIdx 10 with twelve shorts fills all_idx[10..11] and all_ptn[40..47],
                        // plus four centre slots. Without cen_flg, each entry is four shorts.
                        if (cen_flg != 0)
                        {
                            if (i % 6 == 0)
                            {
                                app.all_idx[cnt1++] = (sbyte)imgIdx;
                            }
                            if (i % 6 < 4)
                            {
                                app.all_ptn[cnt2++] = ptnTbl[i];
                            }
                            else
                            {
                                // cut_cen_idx is a local copy, so shared_data.cut_cen_idx itself
                                // is not advanced by this loop.
                                shared_data.efe_tex_center[cut_cen_idx++] = (short)(ptnTbl[i] / 2);
                            }
                        }
                        else
                        {
                            if (i % 4 == 0)
                            {
                                app.all_idx[cnt1++] = (sbyte)imgIdx;
                            }
                            app.all_ptn[cnt2++] = ptnTbl[i];
                        }
                    }
                }
            }
		}catch(Exception e){
            
		}

	}
	
	/// <summary>
	/// The PNG variant of the pattern loader: there is no palette overlay and no length check, the
	/// texture comes straight from the file name, and img_load_type marks the slot as loaded this
	/// way. The pattern table is recorded exactly as in java_image_ptn_set_file.
	/// </summary>
	private void java_image_ptn_set_file_png(GameLib app, string file, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen_flg)
	{
		
		int i, ptn_len, cnt1, cnt2;
		int cut_cen_idx = shared_data.cut_cen_idx;

		try {
			
			Iimage_free(imgIdx);
			
			shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, file, 1);
            img_load_type[imgIdx] = (sbyte)1;
			if (shared_data.all_img[imgIdx] != -1 && ptnTbl != null && ptnIdx != -1 && ptnIdx < 0x694) {
				cnt1 = ptnIdx;
				cnt2 = ptnIdx * 4;
				ptn_len = ptnTbl.Length;
				for (i=0; i<ptn_len; i++) {
					if (cen_flg != 0) {
						if (i % 6 == 0) {
							app.all_idx[cnt1++] = (sbyte)imgIdx;
						}
						if (i % 6 < 4) {
							app.all_ptn[cnt2++] = ptnTbl[i];
						} else {
							shared_data.efe_tex_center[cut_cen_idx++] =(short)(ptnTbl[i]/2);
						}
					} else {
						if (i % 4 == 0) {
							app.all_idx[cnt1++] = (sbyte)imgIdx;
						}
						app.all_ptn[cnt2++] = ptnTbl[i];
					}
				}
			}
		}catch(Exception e){
			
		}
		
	}

	
	/// <summary>
	/// Maps a file name to its bundle path under sdcard_path or mem_path (storage_mode 1 selects
	/// the former). Row i of data_in_bundle_tbl names "data" followed by i+1 in two digits and
	/// ".bin", so a hit in row 0 gives data01.bin. If nothing matches, the result is null.
	/// </summary>
	public string get_data_bundle_name(string fname)
	{
		string retval;
		int i;
		int j;

        if (storage_mode == 1)
        {
            retval= sdcard_path;

        }
        else
        {
            retval = mem_path;
        }

		for (i=0;i<data_in_bundle_tbl.Length;i++){
			for (j=0;j<data_in_bundle_tbl[i].Length;j++){
				if (data_in_bundle_tbl[i][j] == fname) {
                    return retval+"data"+string.Format("{0:D2}.bin", i+1);
                }
				// Entries that start with '@' are substring patterns: the rest of the entry only
				// has to appear somewhere in fname. They never match names that contain "png".
				if (data_in_bundle_tbl[i][j][0] == '@' && fname.IndexOf("png")<0) {
					if (fname.IndexOf(data_in_bundle_tbl[i][j].Substring(1)) >= 0) {
                        return retval + "data" + string.Format("{0:D2}.bin", i + 1);
                    }
				}
			}
		}

        return null;
	}
	
	
	/// <summary>
	/// The BGM bundle is index 0, giving data00.bin under the same storage root.
	/// </summary>
	public string get_bgm_bundle_name()
	{
		string fname_path;
		string fname = "data" + string.Format("{0:D2}.bin", 0);
        if (storage_mode == 1)
        {
            fname_path = sdcard_path;
        }
        else
        {
            fname_path = mem_path;
        }
		return fname_path+fname;
	}
	
	/// <summary>
	/// The voice bundle is the fixed name data06.bin under the same storage root.
	/// </summary>
	public string get_bvoice_bundle_name()
	{
		string fname_path;
		string fname = "data" + string.Format("{0:D2}.bin", 6);
        if (storage_mode == 1)
        {
            fname_path = sdcard_path;
        }
        else
        {
            fname_path = mem_path;
        }
		return fname_path+fname;
	}

	void vib_set()
	{
		gameLibWork.vib_cnt = 1;
	}

	bool drawAtPointMapBuff_Write_id_init()
	{
		return true;
	}
	
	void drawAtPointMapBuff_Write_id_end()
	{
	}

	void SprReqSort(int st, int ed)
	{
	}
	
	void SprReqTrans(int st, int ed, int mode)
	{
	}
	
	
	/// <summary>
	/// Pads str with spaces up to keta characters. A keta of 10 or more switches to padding on the
	/// right, using keta mod 10 as the width. For example, "ab" with 5 gives "   ab", and with 15
	/// gives "ab   ". Strings already at or beyond the width are returned unchanged.
	/// </summary>
	string StrKeta(GameLib app, string str,int keta)
	{
		
		int i;
		int plus = 0;
		
		if (keta >= 10) {
			plus = 1;
			keta %= 10;
		}
		for (i=str.Length;i<keta;i++) {
			if (plus != 0) {
				str += " ";
			} else {
				str = " "+str;
			}
		}
		return str;
	}


	/// <summary>
	/// Formats num to keta characters, with the same rule that 10 or more selects the second mode.
	/// In the first mode, num_keta_tbl[keta] is added and the first character of the sum's text is
	/// dropped. A negative number gives up one width for the sign, and the '-' replaces that first
	/// character.
	/// </summary>
	string NumKeta(GameLib app, int num, int keta)
	{
		
		int plus = 0;
		string str;

		if (keta >= 10) {
			plus = 1;
			keta %= 10;
		}

		if (plus == 0) {
			if (num < 0) {
                num *= -1;
				keta--;
				str = "" + (num + num_keta_tbl[keta]);
				str = "-" + str.Substring(1);
			} else {
				str = "" + (num + num_keta_tbl[keta]);
				if (keta != 0) {
					str = str.Substring(1);
				}
			}
		} else {
			if (num < 0) {
				keta--;
			}
			// In the second mode, nums is prefixed and the text is kept from index 9-keta onward.
			// A negative number shortens keta by one before that cut.
			str = nums+num;
			str = str.Substring(9-keta);
		}
		return str;
	}
	
	
	void key_make(GameLib app)
	{
		
		
		
	}
	
	/// <summary>
	/// pri and buff_mode do not affect the result; only the position is doubled and offset before
	/// the three-argument drawString is called.
	/// </summary>
	void drawString(string str, int x, int y, int pri, int buff_mode)
	{
		
		if (draw_pos_bai_flg != 0) {
			x <<= 1;
			y <<= 1;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawString(str,x,y);
	}

	/// <summary>
	/// Loads texture_tbl[idx] into texture slot 79+idx and stores its width and height at
	/// image_file_size[idx*2] and [idx*2+1]. For example, idx 3 uses slot 82 and sizes [6] and [7].
	/// Index 10 loads the name with "1" appended.
	/// </summary>
	public void image_set_tbl(int idx)
	{
		string pngname = texture_tbl[idx];
		if (idx == 10)
		{
			pngname = pngname + "1";
		}
		shared_data.sys_tex_font[idx] = makeTexture_png(79 + idx, pngname, 1);
		image_file_size[idx * 2] = Iget_image_width(shared_data.sys_tex_font[idx]);
		image_file_size[idx * 2 + 1] = Iget_image_height(shared_data.sys_tex_font[idx]);
	}
	void app_image_load()
	{
        // Only indices 0 to 9 are loaded here; index 10 is drawn by init_start_draw and freed by
        // init_start_end.
        for (int i = 0; i < 10; i++)
		{
			image_set_tbl(i);
		}
	}
	
	/// <summary>
	/// Deletes the ten textures that app_image_load created, marks each slot -1 so later checks see
	/// it as empty, and raises the resource-unload request.
	/// </summary>
	void app_image_delate(GameLib app) {
		int i;
		for (i=0;i<10;i++) {
			deleteTexture2(shared_data.sys_tex_font[i]);
			shared_data.sys_tex_font[i] = -1;
			GSYS.res_unload_req_flg = 1;
		}
	}
	
	/// <summary>
	/// Finds the first empty tex_tbl slot from 79 to 196 and loads texture_tbl[idx] there. If all
	/// of them are taken, it returns -1 without loading. Slot 197 lies outside this range and is
	/// used by screen_capture.
	/// </summary>
	int FontReq(int idx)
	{
		
		int i;
		int retval = -1;
		
		for (i=79;i<197;i++) {
			if (tex_tbl[i] == null) {
				break;
			}
		}
		if (i<197){
			retval = makeTexture_png(i,texture_tbl[idx],1);
		}
		return retval;
		
	}
	
	void FontFree(int no)
	{
		
		deleteTexture(no);
		
	}
	
	
	void drawTex3D_old(GameLib _p_app, int img_idx, int x, int y, int z, int alpha_flg, int size, int ang, int hanten, int pri)
	{
		int ptn;
		int img;

		ptn = img_idx * 4;
		img = _p_app.all_idx[img_idx];

		int cx;
		int cy;
		int flg = 0;
		int alpha = 100;
		
		cx = x;
		cy = y;
		
		// alpha_flg 1 draws at 50 percent alpha, and alpha_flg 2 passes flag 0x1000 instead; size
		// is used as the zoom for both axes.
		if (alpha_flg == 1) {
			alpha = 50;
		}
		
		if (alpha_flg == 2) {
			flg = 0x1000;
		}
		
		// The mirror flag is global, so it is raised only around this one draw and then set back
		// to 0, not to whatever value it held before.
		if(hanten != 0)
		{
			shared_data.sprite_hanten_flg = 1;
		}
		draw_ptn_sub2(_p_app, img_idx, cx, cy, size, size, flg, alpha, 100, 0, 0, 0, 0, ang, pri);
		if(hanten != 0)
		{
			shared_data.sprite_hanten_flg = 0;
		}
	}
	
	/// <summary>
	/// Looks up the image slot for pattern ptn in all_idx and its rectangle in all_ptn[ptn*4 ..
	/// +3], adds the offsets to x, y, w and h, and draws it. For example, ptn 5 reads
	/// all_ptn[20..23]. Nothing is drawn when that image slot is -1.
	/// </summary>
	void draw_ptn_sub2(GameLib _p_app, int ptn, int x, int y, int zoomx, int zoomy, int flg, int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh, int deg, int pri)
	{
		
		int pat, pat_x, pat_y, pat_w, pat_h;
		int pat_num;
		int draw_idx=0;
		
		pat_num = _p_app.all_idx[ptn];
		
		if (shared_data.all_img[pat_num] != -1) {
			pat = ptn << 2;
			draw_idx = 1;
			pat_x = (int)_p_app.all_ptn[pat];
			pat_y = (int)_p_app.all_ptn[pat + 1];
			pat_w = (int)_p_app.all_ptn[pat + 2];
			pat_h = (int)_p_app.all_ptn[pat + 3];
			pat_x += ofx;
			pat_y += ofy;
			pat_w += ofw;
			pat_h += ofh;

			SprReqSub(shared_data.all_img[pat_num], x, y, pat_x, pat_y, pat_w, pat_h, 0, 0, zoomx * draw_idx, zoomy * draw_idx, deg, pri, flg, alpha, rgb_alpha);
		}
	}
	
	/// <summary>
	/// Same lookup as draw_ptn_sub2, but the float zoom values are passed through to SprReqSubF
	/// untouched.
	/// </summary>
	void draw_ptn_sub2f(GameLib _p_app, int ptn, int x, int y, float zoomx, float zoomy, int flg, int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh, int deg, int pri)
	{
		
		int pat, pat_x, pat_y, pat_w, pat_h;
		int pat_num;
		int draw_idx=0;
		
		pat_num = _p_app.all_idx[ptn];
		
		if (shared_data.all_img[pat_num] != -1) {
			pat = ptn << 2;
			draw_idx = 1;
			pat_x = (int)_p_app.all_ptn[pat];
			pat_y = (int)_p_app.all_ptn[pat + 1];
			pat_w = (int)_p_app.all_ptn[pat + 2];
			pat_h = (int)_p_app.all_ptn[pat + 3];
			pat_x += ofx;
			pat_y += ofy;
			pat_w += ofw;
			pat_h += ofh;
			
			SprReqSubF(shared_data.all_img[pat_num], x, y, pat_x, pat_y, pat_w, pat_h, 0, 0, zoomx, zoomy, deg, pri, flg, alpha, rgb_alpha);
		}
	}
	
	/// <summary>
	/// Picks the poly flag from alpha_mode: 0 gives 1, 1 gives 2, and any other value gives 3.
	/// </summary>
	void fillRectHalfAng(int x, int y, int z, int wh, int ht, int color, int ang)
	{
		if (shared_data.alpha_mode == 0)
		{
			fillRectPolyAng(x, y, z, wh, ht, color, 1, ang);
		}
		else if (shared_data.alpha_mode == 1)
		{
			fillRectPolyAng(x, y, z, wh, ht, color, 2, ang);
		}
		else
		{
			fillRectPolyAng(x, y, z, wh, ht, color, 3, ang);
		}
	}

	void drawRectHalf(int x, int y, int z, int w, int h, int color, int ang)
	{
		drawRectPolyAng(x, y, z, w, h, color, 1, ang);
	}
	
	void drawRectPolyAng(int x, int y, int z, int w, int h, int color, int flg, int ang)
	{
		// The corners are listed clockwise from top-left, and the edges below join them in that
		// order.
		int [] p_tbl = new int[]{
			x,y,
			x + w,y,
			x + w, y + h,
			x, y + h
		};

		// The angle is first normalised into 0 to 359 (for example, -90 becomes 270 and 450
		// becomes 90). Each corner is then rotated about the rectangle's centre through the shared
		// e_pos buffer. A multiple of 360 still goes through the rotation, at 0 degrees.
		if (ang != 0) {
			for (;ang >= 360;) {
				ang -= 360;
			}
			for (;ang < 0;) {
				ang += 360;
			}
			e_pos[0] = p_tbl[0];
			e_pos[1] = p_tbl[1];
			spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
			p_tbl[0] = e_pos[0];
			p_tbl[1] = e_pos[1];
			e_pos[0] = p_tbl[2];
			e_pos[1] = p_tbl[3];
			spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
			p_tbl[2] = e_pos[0];
			p_tbl[3] = e_pos[1];
			e_pos[0] = p_tbl[4];
			e_pos[1] = p_tbl[5];
			spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
			p_tbl[4] = e_pos[0];
			p_tbl[5] = e_pos[1];
			e_pos[0] = p_tbl[6];
			e_pos[1] = p_tbl[7];
			spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
			p_tbl[6] = e_pos[0];
			p_tbl[7] = e_pos[1];
		}

		drawLinePoly(p_tbl[0], p_tbl[1], p_tbl[2], p_tbl[3], z, color, flg);
		drawLinePoly(p_tbl[2], p_tbl[3], p_tbl[4], p_tbl[5], z, color, flg);
		drawLinePoly(p_tbl[4], p_tbl[5], p_tbl[6], p_tbl[7], z, color, flg);
		drawLinePoly(p_tbl[6], p_tbl[7], p_tbl[0], p_tbl[1], z, color, flg);
	}

	/// <summary>
	/// Only alpha_mode 0 and 1 draw anything; any other mode leaves the circle undrawn.
	/// drawCircleHalf follows the same rule.
	/// </summary>
	void fillCircleHalf(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
	{
		if (shared_data.alpha_mode == 0)
		{
			fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
		}
		else if (shared_data.alpha_mode == 1)
		{
			fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
		}
	}
	/// <summary>
	/// Corner radii equal to the full width and height turn the round rectangle into an ellipse
	/// that fills the box from x-rx, y-ry.
	/// </summary>
	void _fillCircle(int x, int y, int rx, int ry)
	{
		fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}

	void drawCircleHalf(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
	{
		if (shared_data.alpha_mode == 0)
		{
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
		}
		else if (shared_data.alpha_mode == 1)
		{
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
		}
	}
	void _drawCircle(int x, int y, int rx, int ry)
	{
		drawRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}
    

	void fillRoundRectHalf(int w, int h, int rw, int rh, int x, int y, int z, int color)
	{
		fillRoundRectPoly(w, h, rw, rh, x, y, z, color, 1);
	}
	/// <summary>
	/// The radii are clamped to the box, and their halves hw and hh form each corner. Three bands
	/// (top strip, full-width middle, bottom strip) cover the body, and four quarter ellipses fill
	/// the corners. For example, w 100, h 60 and radius 20 give strips 80 wide by 10 high and a
	/// middle band 100 by 40. The lower arc centres sit one pixel higher than y+h-hh.
	/// </summary>
	void fillRoundRectPoly(int w, int h, int rw, int rh, int x, int y, int z, int color, int flg)
	{
		if (rw > w) rw = w;
		if (rh > h) rh = h;
		int hw = rw / 2;
		int hh = rh / 2;
		fillRectPoly(x + hw, y, z, w - rw, hh, color, flg);
		fillRectPoly(x, y + hh, z, w, h - rh, color, flg);
		fillRectPoly(x + hw, y + h - hh, z, w - rw, hh, color, flg);
		fillCirclePoly(hw, hh, x + hw, y + hh, z, color, 180, 269, flg);
		fillCirclePoly(hw, hh, x + w - hw, y + hh, z, color, 270, 359, flg);
		fillCirclePoly(hw, hh, x + w - hw, y + h - hh - 1, z, color, 0, 89, flg);
		fillCirclePoly(hw, hh, x + hw, y + h - hh - 1, z, color, 90, 179, flg);
	}

	void drawRoundRectHalf(int w, int h, int rw, int rh, int x, int y, int z, int color)
	{
		drawRoundRectPoly(w, h, rw, rh, x, y, z, color, 1);
	}

	/// <summary>
	/// Draws four straight edges shortened by the half radii, then the four corner arcs, using the
	/// same angle ranges and centres as fillRoundRectPoly.
	/// </summary>
	void drawRoundRectPoly(int w, int h, int rw, int rh, int x, int y, int z, int color, int flg)
	{
		if (rw > w) rw = w;
		if (rh > h) rh = h;
		int hw = rw / 2;
		int hh = rh / 2;
		drawLinePoly(x + hw, y, x + w - hw, y, z, color, flg);
		drawLinePoly(x + w, y + hh, x + w, y + h - hh, z, color, flg);
		drawLinePoly(x + w - hw, y + h, x + hw, y + h, z, color, flg);
		drawLinePoly(x, y + h - hh, x, y + hh, z, color, flg);
		drawCirclePoly(hw, hh, x + hw, y + hh, z, color, 180, 269, flg);
		drawCirclePoly(hw, hh, x + w - hw, y + hh, z, color, 270, 359, flg);
		drawCirclePoly(hw, hh, x + w - hw, y + h - hh - 1, z, color, 0, 89, flg);
		drawCirclePoly(hw, hh, x + hw, y + h - hh - 1, z, color, 90, 179, flg);
	}
		
	/// <summary>
	/// color is read as 0xRRGGBB, so 0xff8000 gives (1, 0.502, 0). alpha_mode 0 draws at half alpha
	/// with normal blending; any other mode draws at full alpha with additive blending.
	/// </summary>
	void drawLineHalf(int x, int y, int x2, int y2, int z, int color)
	{
		if (shared_data.alpha_mode == 0)
		{
			drawLine(x,y,x2,y2,new Color((float)((color >> 16) & 0xff) / 255,(float)((color >> 8) & 0xff) / 255, (float)(color & 0xff) / 255, (float)0.5), (float)1.0, Glb.Def.SPR_BLEND_NORMAL);
		}
		else
		{
			drawLine(x, y, x2, y2, new Color((float)((color >> 16) & 0xff) / 255, (float)((color >> 8) & 0xff) / 255, (float)(color & 0xff) / 255, (float)1.0), (float)1.0, Glb.Def.SPR_BLEND_ADD);
		}
	}
	
	/// <summary>
	/// Unlike the int overloads, doubling here also scales the width and height. The result is
	/// truncated to int after the offset is added.
	/// </summary>
	void drawRect(float x, float y, float w, float h)
	{
		if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
			w *= 2;
			h *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawRect((int)x,(int)y,(int)w,(int)h);
	}

	
	/// <summary>
	/// Reads a little-endian 16-bit value; bytes 0x34, 0x12 give 0x1234. The high byte is left
	/// unmasked and the sum is cast to short, so bytes 0xFF, 0xFF give -1.
	/// </summary>
	short get_s_data_buff(byte[] buff, int pos)
	{
		return (short)((buff[pos] & 0xff) + (buff[pos + 1] << 8));
	}
	
	/// <summary>
	/// Writes the low two bytes of data, low byte first, so that get_s_data_buff reads them back.
	/// </summary>
	void set_s_data_buff(int data, byte[] buff, int pos)
	{
		int i;
		for	(i = 0;i < 2;i++) {
			buff[pos + i] = (byte)((data >> (i << 3)) & 0xff);
		}
	}
	
	/// <summary>
	/// Reads a little-endian 32-bit value; bytes 0x78, 0x56, 0x34, 0x12 give 0x12345678. A top byte
	/// of 0x80 or more makes the result negative.
	/// </summary>
	int get_i_data_buff(byte[] buff, int pos)
	{
		
		return (buff[pos] & 0xff) + ((buff[pos+1] & 0xff) << 8) + ((buff[pos+2] & 0xff) << 16) + ((buff[pos+3])<<24);
		
	}
	
	void set_i_data_buff(int data, byte[] buff, int pos)
	{
		
		int i;
		for	(i = 0;i < 4;i++) {
			buff[pos + i] = (byte)((data >> (i << 3)) & 0xff);
		}
	}

	
	float toRadians(float f)
	{
		return (float)(f * Math.PI / 180);
	}
	
	/// <summary>
	/// In an unchecked context, int.MinValue has no positive counterpart and stays negative after
	/// *= -1.
	/// </summary>
	int j_abs(int num)
	{
		if (num < 0) {
			num *= -1;
		}
		return num;
	}
	
	
	/// <summary>
	/// Builds the uni map from the "sjis" file, which holds hex tokens separated by tab, CR or LF.
	/// Tokens alternate between a code (key) and a character (value), so text "A1\t41\n" maps key
	/// 0xA1 to char 0x41. Runs of separators are skipped because an empty token is ignored, and a
	/// token that is not valid hex makes Convert.ToInt32 throw.
	/// </summary>
	public void sjis_tbl_set()
	{
		int ct;
		int unicode_mode = 0;
		int length;
		byte[] buff = sysFile.fread_buff("sjis", out length);
		StringBuilder sb = new StringBuilder();
		int pt = 0;
		char val = '\0';
		for (ct = 0; ct < length; ct++)
		{
			if (buff[ct] != 0x09 && buff[ct] != 0x0d && buff[ct] != 0x0a)
			{
				sb.Append((char)buff[ct]);
			}
			else if (sb.Length > 0)
			{
				if (unicode_mode == 0)
				{
					pt = Convert.ToInt32(sb.ToString(), 16);
					unicode_mode = 1;
				}
				else
				{
					val = (char)Convert.ToInt32(sb.ToString(), 16);
					uni.Add(pt, val);
					unicode_mode = 0;
				}
				sb.Length = 0;
			}
		}
		// A final token with no separator after it is stored as the value for the last key read.
		if (sb.Length > 0)
		{
			val = (char)Convert.ToInt32(sb.ToString(), 16);
			uni.Add(pt, val);
		}
	}

	
	/// <summary>
	/// Bytes 0x80 to 0x9F and 0xE0 and above are lead bytes, joined with the next byte into one key
	/// (0x88 then 0x9F gives 0x889F). All other bytes, including 0xA0 to 0xDF, are looked up on
	/// their own. Codes missing from uni are dropped from the output.
	/// </summary>
	string sjis_to_unicode(sbyte[] buff, int start, int length)
	{
		
		int ct, pt;
		byte c, c2;
		StringBuilder sb = new StringBuilder();
		
		for (ct = 0; ct < length && (start + ct) < buff.Length; ct++)
		{
			c = (byte)buff[start + ct];
			if (c >= 0x80)
			{
				if (c < 0xa0 || c >= 0xe0)
				{
					c2 = (byte)buff[start + ct + 1];
					ct++;
					pt = c << 8 | c2;
					if (uni.ContainsKey(pt))
					{
						char ch1 = (char)uni[pt];
						sb.Append(ch1);
					}
					continue;
				}
			}
			pt = c;
			if (uni.ContainsKey(pt))
			{
			sb.Append(uni[pt]);
			}
		}
		return sb.ToString();
	}
	
	
	int end_bk_sel_num;	// ダイアログを開く前の selNum
	/// <summary>
	/// Runs the end/return dialog as a state machine on game_end_flg. State 2 sets it up and moves
	/// to 3, state 3 draws it and handles input, state 5 plays the closing effect, and state 4
	/// closes it. The question depends on gamPha: phases 5, 6 and 7 ask to quit the app, and any
	/// other phase asks to go back to the title.
	/// </summary>
	void draw_end_dialog(GameLib app)
	{
		
		int i;
		int j;
		int flg;
		int down_flg = 0;

		if (gameLibWork.game_end_flg == 2)
		{
			news_window_release();
			gameLibWork.end_idx = 1;
			icade_key_csr_init();
			end_bk_sel_num = app.selNum;
		}
		// 4 (いいえ, back, or the title effect done) closes the dialog; the cursor keys of the
		// dialog moved selNum, so the one from before it comes back
		if (gameLibWork.game_end_flg == 4) {
			gameLibWork.game_end_flg = 0;
			app.selNum = end_bk_sel_num;
			if (app.gamPha == 7) icade_key_csr_set(app.selNum);
			return;
		}

		if (gameLibWork.game_end_flg >= 2) {
			// sysTim advances once per frame while the dialog is open, and curTim cycles 0, 1, 2
			// from it.
			app.sysTim++;
			app.curTim = app.sysTim % 3;
			
			if (gameLibWork.game_end_flg > 2) {
				
				__setColor(app, 0x000000);
				_fillRect(0, 0, 720, 480);

				int csr_x = 150;
				int csr_y = 90;

				window_draw(app, 14, 70, 696, 202, 1, 0, 100);
				
				app.end_idx = (byte)icade_key_csr_get(app.end_idx);
				__setColor(app, 0xffffff);
				if (app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6)
				{
					drawStringCenter("ゲームを終了しますか？", 360, 82);
				}
				else
				{
					drawStringCenter("タイトルに戻りますか？", 360, 82);
					__setColor(app, 0xff0000);
					drawStringCenter("ご利用端末や端末内環境によって、", 360, 82 + 218);
					drawStringCenter("アプリの動作が一時的に止まるケースがあります。", 360, 82 + 246);
					drawStringCenter("その場合はお手数ですが、アプリを一旦終了し、", 360, 82 + 274);
					drawStringCenter("コンティニューからゲームの再開をお願い致します。", 360, 82 + 302);
				}
				// Button i shows ask_str[1-i]. The highlight (flag 0x4000 and yellow text) appears
				// only when sys_save[31] is non-zero.
				for (i=0;i<2;i++) {
					j = 1;
					flg = 0x0004;
					__setColor(app,0xffffff);
					if (i == app.end_idx && app.sys_save[31] != 0) {
						flg |= 0x4000;
						__setColor(app,0xffff00);
					}
					sys_key_req_num_tag(i, 1);
					window_draw(app, 204, 70 + (int)sel_btn_pos_tbl[0, 0] + (i * (int)sel_btn_pos_tbl[0, 2]), 314, (int)sel_btn_pos_tbl[0, 1], flg, j, 100);
					drawString_sub(app, ask_str[(1 - i)], 361, 70 + (int)sel_btn_pos_tbl[0,0] + (i * (int)sel_btn_pos_tbl[0,2]) + 12, 9);
					app.sys_key_req_hosei_flg = 0;
					sys_key_req(14 + i, 207, 70 + (int)sel_btn_pos_tbl[0, 0] + (i * (int)sel_btn_pos_tbl[0, 2]), 314, (int)sel_btn_pos_tbl[0, 1], 1, 2);
					app.sys_key_req_hosei_flg = 1;
				}
				// When a key press picks the button that is not selected, the first press only
				// moves the cursor. With touch_mode 0 it also plays a sound and sets down_flg,
				// which blocks confirming on that frame. With touch_mode non-zero, the same press
				// confirms at once.
				if (app.game_end_flg != 5) {
					if ((app.joyTrg & 0xC000L) != 0)
					{
						i = get_sc_key_idx(app.joyTrg & 0xC000L);
						if (app.end_idx != i) {
							app.end_idx = (byte)i;
							icade_key_csr_set(app.end_idx);
							if (touch_mode == 0) {
								snd_req_sub(app, KEY_DIR_SC_DN, 1);
								down_flg = 1;
							}
						}
						if (app.end_idx == i && down_flg == 0) {
							snd_req_sub(app,14,1);
							if (i == 0) {
								// Before leaving a battle, btl_shouhi_agp_num is added back into
								// kakin_hensu, saved and refreshed, and then zeroed so it is not
								// returned twice.
								if (app.battle_flg && app.btl_shouhi_agp_num != 0) {
									sint_add(app,app.kakin_hensu, 0, app.btl_shouhi_agp_num);
									data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
									kakin_point_update(app);
									app.btl_shouhi_agp_num = 0;
								}

								if (app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6)
								{
									Application.Quit();
								}
								else
								{
									efe_set(app, 14, 5, 0, 0, 0);
									app.game_end_flg = 5;
								}
							} else {
								app.game_end_flg = 4;
								if (app.gamPha == 7) {
									sys_key_work_init();
									check_dem_key_csr_pos_set(app.selNum, -1);
								}
							}
						}
					}
				} else {
					// State 5 plays the effect until bit 0x80 of efe_draw_flg is set. Then the
					// screen is blanked, any open menu is reset, the phase becomes 5 and the
					// dialog closes through state 4.
					disp_efe_ctrl(app);
					if ((app.efe_draw_flg & 0x80) != 0) {
						__setColor(app, 0x000000);
						_fillRect(0, 0, 720, 480);
						if (app.mnuFlg != 0) {
							menu_work_init();
						}
						app.gamPha = 5;
						app.game_end_flg = 4;
						app.efe_draw_flg = 0;
					} else {
						efe_draw(app);
					}
				}
			} else {
				gameLibWork.game_end_flg = 3;
			}
		}
		
	}
	
	void set_draw_pofs(float _pofs)
	{
		draw_pofs = _pofs;
	}
	
	
	
	public void init_start_draw()
	{
		
		__setColor(gameLibWork, 0x000000);
		_fillRect(0, 0, 720, 480); 

		clip_enable_flg = false;
		// Clipping is turned off just for this draw so that the 1136x768 image can overhang the
		// 720x480 area. The offsets of -208 and -144 are half of the 416 and 288 overhangs, which
		// centres it; a 568-wide texture gets an x zoom of 2.0.
		SprReqSubF(shared_data.sys_tex_font[10],-208,-144,-1,-1,-1,-1,0,0,1136.0f / Iget_image_width(shared_data.sys_tex_font[10]),768.0f / Iget_image_height(shared_data.sys_tex_font[10]),0,-1,0,100,100);
		clip_enable_flg = true;

	}
	public void init_start_end()
	{

		deleteTexture2(shared_data.sys_tex_font[10]);
		shared_data.sys_tex_font[10] = -1;
		GSYS.res_unload_req_flg = 1;
	}

	/// <summary>
	/// mv_nexus_flg selects Fill instead of AspectFill as the scaling mode for the full-screen
	/// movie.
	/// </summary>
	public void play_movie(string fname)
	{
		Glb.Wk.mv_req_flg = 1;
		if (Glb.Wk.mv_nexus_flg == 0) {
	        Handheld.PlayFullScreenMovie(fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
	        Handheld.PlayFullScreenMovie(fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
		} else {
	        Handheld.PlayFullScreenMovie(fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill);
	        Handheld.PlayFullScreenMovie(fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill);
		}
	}

	public void screen_capture()
	{
		// Copies the current frame's pixels into a new ARGB32 texture the size of the camera and
		// keeps it in slot 197, which FontReq never hands out.
		Texture2D tex = new Texture2D((int)camera.pixelWidth, (int)camera.pixelHeight, TextureFormat.ARGB32, false);
		tex.ReadPixels(new Rect(0, 0, camera.pixelWidth, camera.pixelHeight), 0, 0);
		tex.Apply();
		tex_tbl[197] = tex;
	}

	/// <summary>
	/// Points gcam at the whole viewport, with an orthographic size of half the pixel height and
	/// centred on the pixel area, so one unit maps to one pixel. Call it before drawing into the
	/// capture, and call capture_draw_end afterward.
	/// </summary>
	public void capture_draw_start()
	{
		gcam.camera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
		gcam.camera.orthographicSize = camera.pixelHeight / 2;
		gcam.camera.transform.position = new Vector3(camera.pixelWidth / 2, camera.pixelHeight / 2, 5000.0f);
		
		setClip2(0, 0, (int)camera.pixelWidth, (int)camera.pixelHeight);
	}

	public void capture_draw_end()
	{
		float x, y, w, h;
		int sc_num = 0;

		// Pending draws are flushed first so they render with the capture camera before the view
		// changes back.
		req_flush(1);

		g2d_req_init(layer_zoom[cam_layer]);

		// Restores the letterboxed game view, centred in the pixel area. For example, a 1280-pixel
		// width with screen_width 720 and view_scale 1.5 gives w 1080 and x 100, and the rect is
		// then given as fractions of the pixel size.
		w = screen_width * view_scale;
		h = screen_height * view_scale;
		x = (camera.pixelWidth - w) / 2f;
        y = (camera.pixelHeight - h) / 2f;
		gcam.camera.rect = new Rect(x / camera.pixelWidth, y / camera.pixelHeight, w / camera.pixelWidth, h / camera.pixelHeight);
		gcam.camera.orthographicSize = screen_height / 2;
        gcam.camera.transform.position = new Vector3((float)(screen_width / 2), (float)(screen_height / 2), 5000.0f);

		setClip(sc_num, 0, (int)screen_width, (int)screen_height);
	}

	public void screen_capture_delete()
	{
		tex_tbl[197] = null;
	}

    /// <summary>
    /// Runs at most once until interstitial_request_end_flg is cleared elsewhere. A pending cancel
    /// clears the request and returns without setting that end flag.
    /// </summary>
    void interstitial_req(GameLib app, int interstitial_type)
    {
        if (interstitial_request_end_flg !=0) return;
        
        admob_show_interstitial_flg = 0;
        cb_show_interstitial_flg = 0;
        show_interstitial_end_flg = 0;

        interstitial_request_wait = 0;
        if (interstitial_request_cancel_flg !=0) {
            interstitial_request_flg = 0;
            interstitial_request_cancel_flg = 0;
            return;
        }

        if (app.sys_save[70] != 0 || interstitial_request_flg !=0) {
            if(!ad_disable_chk())
            {
                // The chosen ad type is kept in sys_save[71]: 0 when srnd_i returns below 80, and
                // 1 otherwise. An interstitial_type other than -1 overrides the random pick. Type
                // 0 raises the admob flag, and any other type raises the cb flag.
                if (srnd_i(app,100) < 80) {
                    app.sys_save[71] = 0;
                } else {
                    app.sys_save[71] = 1;
                }

                if (interstitial_type != -1) {
                    app.sys_save[71] = (sbyte)interstitial_type;
                }

                if (app.sys_save[71] == 0) {
                    admob_show_interstitial_flg = 1;
                } else {
                    cb_show_interstitial_flg = 1;
                }
            }
        }

        interstitial_request_flg = 0;
        interstitial_request_end_flg = 1;

    }
    /// <summary>
    /// Returns the purchase check for the listed item; true means no interstitial is shown.
    /// </summary>
    bool ad_disable_chk()
    {
        bool is_buy = Binding.priritec_buy_item_chk("kemcoit01000005");

        return is_buy;
    }

}
