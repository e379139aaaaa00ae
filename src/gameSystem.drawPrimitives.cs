/*
 * Partial-class drawing helpers plus the app's start-up and per-frame paint entry points. Texture
 * calls check that the texture is loaded, work out a source rectangle and position, hand them to
 * drawTex_base and usually call i3d_flush. The "Half" shape wrappers turn shared_data.alpha_mode
 * into a poly flag of 1, 2 or 3. Rectangles and circles are built from drawLinePoly segments and
 * fillTrianglePoly wedges, and gradients are painted in merged bands through __setColor, which
 * also records the colour in shared_data.now_col. appCanvas must run before paint draws anything:
 * paint returns early until _init_flg is set, unless an error code is pending.
 */
using UnityEngine;

public partial class gameSystem
{
	private void drawTex3D_img(GameLib app, int tex_idx, int img_idx, int x, int y, int z, int alpha_flg, int size)
	{
		// Zero clip values are passed, so the full pattern entry is drawn.
		drawTex3D_img_sub(app, tex_idx, img_idx, x, y, z, alpha_flg, size, 0, 0, 0, 0);
	}

	private void drawTex3D_img_sub(GameLib app, int tex_idx, int img_idx, int x, int y, int z, int alpha_flg, int size, int cx, int cy, int cw, int ch)
	{
		// Each pattern takes four consecutive all_ptn slots, read below as source x, source y,
		// width and height, each masked to its low 16 bits. For example, img_idx 3 reads slots 12
		// to 15.
		int img_max = img_idx * 4;
		int img_wsize = (app.all_ptn[img_max + 2] & 0xffff);
		int img_hsize = (app.all_ptn[img_max + 3] & 0xffff);
		// size is a percentage: a 40-pixel-wide pattern at size 150 gives a draw width of 60, with
		// integer division truncating.
		int draw_wsize = (img_wsize * size) / 100;
		int draw_hsize = (img_hsize * size) / 100;

		// A negative index or an unloaded texture draws nothing and skips the flush.
		if ((tex_idx >= 0)
		&& (app.texture_load_flg[tex_idx] == true))
		{
			// rx and ry keep the caller's position before the negative-coordinate clamps below
			// change x and y.
			int rx = x;
			int ry = y;
			// Odd trans_mode values 1, 3, 5 and 7 swap the draw width and height, using img_wsize
			// as the temporary, so img_wsize no longer holds the pattern width after this.
			if ((app.trans_mode == 1)
			|| (app.trans_mode == 3)
			|| (app.trans_mode == 5)
			|| (app.trans_mode == 7))
			{
				img_wsize = draw_wsize;
				draw_wsize = draw_hsize;
				draw_hsize = img_wsize;
			}
			// A negative x shrinks the width by the overhang and clamps x to 0, so x = -10 with
			// width 60 gives width 50 at x 0. The y clamp below works the same way.
			if (x < 0)
			{
				draw_wsize += x;
				x = 0;
			}
			if (y < 0)
			{
				draw_hsize += y;
				y = 0;
			}

			// drawTex_base gets the pre-clamp position rx/ry, the table rectangle as the cut
			// source, and size as the scale.
			drawTex_base(app, tex_idx, rx, ry, z, alpha_flg, app.all_ptn[img_max + 0] & 0xffff, app.all_ptn[img_max + 1] & 0xffff, app.all_ptn[img_max + 2] & 0xffff, app.all_ptn[img_max + 3] & 0xffff, size);
			i3d_flush(app);
		}
	}

	private void drawTex(GameLib app, int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg)
	{
		if ((tex_idx >= 0)
		&& (app.texture_load_flg[tex_idx] == true))
		{
			// The whole texture is drawn, using its size from _tex_size as the cut rectangle.
			int cx = app._tex_size[tex_idx][0];
			int cy = app._tex_size[tex_idx][1];
			// Centring subtracts half the size with integer division, so a 33-pixel width shifts x
			// left by 16.
			if (center_flg != 0)
			{
				x -= (cx / 2);
				y -= (cy / 2);
			}

			drawTex_base(app, tex_idx, x, y, 0, alpha_flg, 0, 0, cx, cy, app.draw_tex_scale);
			// clip_flg 2 skips the flush; any other value flushes straight after the draw.
			if (clip_flg != 2)
			{
				i3d_flush(app);
			}
		}
	}

	/// <summary>
	/// cut_tbl is read as source x, source y, width and height, so it needs at least four entries.
	/// The scale is fixed at 100.
	/// </summary>
	private void drawTex_cut(GameLib app, int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg, int[] cut_tbl)
	{
		if ((tex_idx >= 0)
		&& (app.texture_load_flg[tex_idx] == true))
		{
			if (center_flg != 0)
			{
				x -= (cut_tbl[2] / 2);
				y -= (cut_tbl[3] / 2);
			}

			drawTex_base(app, tex_idx, x, y, 0, alpha_flg, cut_tbl[0], cut_tbl[1], cut_tbl[2], cut_tbl[3], 100);
			i3d_flush(app);
		}
	}

	private void drawTex_base(GameLib app, int tex_idx, int x, int y, int z, int alpha_flg, int cut_x, int cut_y, int cut_wh, int cut_ht, int size)
	{
	}

	// 表示位置半ピクセル
	private void drawTexHalf(GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int ang, int hanten)
	{
		// Only when both ang and hanten are zero is the plain poly path used. Any rotation or
		// nonzero hanten goes through drawTexPolyAng. alpha_mode 0 maps to flag 1, 1 to 2, and any
		// other value, including negatives, to 3.
		if ((ang == 0) && (hanten == 0))
		{
			if (shared_data.alpha_mode == 0)
			{
				drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 1);
			}
			else if (shared_data.alpha_mode == 1)
			{
				drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 2);
			}
			else
			{
				drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 3);
			}
		}
		else
		{
			if (shared_data.alpha_mode == 0)
			{
				drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 1, ang, hanten);
			}
			else if (shared_data.alpha_mode == 1)
			{
				drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 2, ang, hanten);
			}
			else
			{
				drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 3, ang, hanten);
			}
		}
	}

	// 表示位置半ピクセル
	private void drawTexNorHalf(GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th)
	{
		// Same alpha_mode-to-flag mapping as drawTexHalf, without a rotation path.
		if (shared_data.alpha_mode == 0)
		{
			drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 1);
		}
		else if (shared_data.alpha_mode == 1)
		{
			drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 2);
		}
		else
		{
			drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 3);
		}
	}

	// 表示位置半ピクセル
	private void drawTexPoly(GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg)
	{
	}

	// 表示位置半ピクセル
	private void drawTexPolyAng(GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg, int ang, int hanten)
	{
	}


	// 表示位置半ピクセル
	private void drawTexNorPoly(GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg)
	{
	}

	// 表示位置半ピクセル

	private void drawRectHalf(GameLib app, int x, int y, int z, int w, int h, int color, int ang)
	{
		// A zero angle draws the outline axis-aligned. Otherwise drawRectPolyAng rotates the
		// corners first. The flag mapping matches the other Half wrappers.
		if (ang == 0)
		{
			if (shared_data.alpha_mode == 0)
			{
				drawRectPoly(app, x, y, z, w, h, color, 1);
			}
			else if (shared_data.alpha_mode == 1)
			{
				drawRectPoly(app, x, y, z, w, h, color, 2);
			}
			else
			{
				drawRectPoly(app, x, y, z, w, h, color, 3);
			}
		}
		else
		{
			if (shared_data.alpha_mode == 0)
			{
				drawRectPolyAng(app, x, y, z, w, h, color, 1, ang);
			}
			else if (shared_data.alpha_mode == 1)
			{
				drawRectPolyAng(app, x, y, z, w, h, color, 2, ang);
			}
			else
			{
				drawRectPolyAng(app, x, y, z, w, h, color, 3, ang);
			}
		}
	}

	// 表示位置半ピクセル
	private void drawRectPoly(GameLib app, int x, int y, int z, int w, int h, int color, int flg)
	{
		// The outline is four segments, walked from (x,y) through (x+w,y), (x+w,y+h) and (x,y+h)
		// back to the start.
		drawLinePoly(x, y, x + w, y, z, color, flg);
		drawLinePoly(x + w, y, x + w, y + h, z, color, flg);
		drawLinePoly(x + w, y + h, x, y + h, z, color, flg);
		drawLinePoly(x, y + h, x, y, z, color, flg);
	}
	// 表示位置半ピクセル
	private void drawRectPolyAng(GameLib app, int x, int y, int z, int w, int h, int color, int flg, int ang)
	{
		// Corners are interleaved x,y pairs. Unlike drawRectPoly they extend to y - h, so x=10,
		// y=50, w=20, h=10 gives (10,50), (30,50), (30,40), (10,40).
		int[] x_tbl = new int[] { x, y, (x + w), y, (x + w), (y - h), x, (y - h) };
		if (ang != 0)
		{
			// 周り回っている方向が逆だったため、符号を逆に
			ang *= -1;
			// After the sign flip, the angle is folded into 0..359. An input of 30 becomes -30 and
			// then 330; an input of -400 becomes 400 and then 40.
			while (ang >= 360)
			{
				ang -= 360;
			}
			while (ang < 0)
			{
				ang += 360;
			}

			// Each corner is copied into the shared scratch app.e_pos, rotated in place by
			// spr_rotate2 about (x + w/2, y - h/2) computed with shifts, and copied back. Any
			// earlier contents of e_pos are overwritten.
			app.e_pos[0] = x_tbl[(0) * 2 + 0];
			app.e_pos[1] = x_tbl[(0) * 2 + 1];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			x_tbl[(0) * 2 + 0] = app.e_pos[0];
			x_tbl[(0) * 2 + 1] = app.e_pos[1];

			app.e_pos[0] = x_tbl[(1) * 2 + 0];
			app.e_pos[1] = x_tbl[(1) * 2 + 1];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			x_tbl[(1) * 2 + 0] = app.e_pos[0];
			x_tbl[(1) * 2 + 1] = app.e_pos[1];

			app.e_pos[0] = x_tbl[(2) * 2 + 0];
			app.e_pos[1] = x_tbl[(2) * 2 + 1];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			x_tbl[(2) * 2 + 0] = app.e_pos[0];
			x_tbl[(2) * 2 + 1] = app.e_pos[1];

			app.e_pos[0] = x_tbl[(3) * 2 + 0];
			app.e_pos[1] = x_tbl[(3) * 2 + 1];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			x_tbl[(3) * 2 + 0] = app.e_pos[0];
			x_tbl[(3) * 2 + 1] = app.e_pos[1];
		}
		// The segments join corners 0-1-2-3 and back to 0, so they form a closed outline whether
		// or not it was rotated.
		drawLinePoly(x_tbl[(0) * 2 + 0], x_tbl[(0) * 2 + 1], x_tbl[(1) * 2 + 0], x_tbl[(1) * 2 + 1], z, color, flg);
		drawLinePoly(x_tbl[(1) * 2 + 0], x_tbl[(1) * 2 + 1], x_tbl[(2) * 2 + 0], x_tbl[(2) * 2 + 1], z, color, flg);
		drawLinePoly(x_tbl[(2) * 2 + 0], x_tbl[(2) * 2 + 1], x_tbl[(3) * 2 + 0], x_tbl[(3) * 2 + 1], z, color, flg);
		drawLinePoly(x_tbl[(3) * 2 + 0], x_tbl[(3) * 2 + 1], x_tbl[(0) * 2 + 0], x_tbl[(0) * 2 + 1], z, color, flg);
	}

	// 表示位置半ピクセル
	private void drawLineHalf(GameLib app, int x, int y, int x2, int y2, int z, int color)
	{
		// Same alpha_mode-to-flag mapping as the other Half wrappers, for a single segment.
		if (shared_data.alpha_mode == 0)
		{
			drawLinePoly(x, y, x2, y2, z, color, 1);
		}
		else if (shared_data.alpha_mode == 1)
		{
			drawLinePoly(x, y, x2, y2, z, color, 2);
		}
		else
		{
			drawLinePoly(x, y, x2, y2, z, color, 3);
		}
	}
	// 表示位置半ピクセル
	private void drawLinePoly(int x, int y, int x2, int y2, int z, int color, int flg)
	{
		// color is packed with red shifted by KEY_DIR_2, green by 8 and blue in the low byte. The
		// last setColor argument is 0.
		setColor(((color >> KEY_DIR_2) & 0xff), ((color >> 8) & 0xff), (color & 0xff), 0);
		_drawLine(x, y, x2, y2);
	}

	// 表示位置半ピクセル
	private void drawCircleHalf(GameLib app, int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
	{
		// Same flag mapping, for an elliptical outline or arc.
		if (shared_data.alpha_mode == 0)
		{
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
		}
		else if (shared_data.alpha_mode == 1)
		{
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
		}
		else
		{
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 3);
		}
	}
	// 表示位置半ピクセル
	// angle 0～359
	private void drawCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max, int flg)
	{
		// Each pass draws a chord from angle to angle + KEY_DIR_4, with both ends inclusive, so
		// the last chord can end past angle_max. A fast_angle above angle_max draws nothing.
		// cos_get and sin_get results are scaled by rx and ry and divided by _KEY_DIR_2, so
		// unequal radii give an ellipse.
		int angle, angle2, cos_tmp, sin_tmp, rx_tmp, ry_tmp;

		for (angle = fast_angle; angle <= angle_max; angle += KEY_DIR_4)
		{
			angle2 = angle + KEY_DIR_4;
			cos_tmp = cos_get(angle);
			sin_tmp = sin_get(angle);
			cos_tmp = (int)((cos_tmp * (rx)) / _KEY_DIR_2);
			sin_tmp = (int)((sin_tmp * (ry)) / _KEY_DIR_2);
			rx_tmp = cos_tmp;
			ry_tmp = sin_tmp;
			cos_tmp = cos_get(angle2);
			sin_tmp = sin_get(angle2);
			cos_tmp = (int)((cos_tmp * (rx)) / _KEY_DIR_2);
			sin_tmp = (int)((sin_tmp * (ry)) / _KEY_DIR_2);
			drawLinePoly(rx_tmp + cen_x, ry_tmp + cen_y, cos_tmp + cen_x, sin_tmp + cen_y, z, color, flg);
		}
	}

	// 表示位置半ピクセル
	private void fillCircleHalf(GameLib app, int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
	{
		// Same flag mapping, for a filled sector.
		if (shared_data.alpha_mode == 0)
		{
			fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
		}
		else if (shared_data.alpha_mode == 1)
		{
			fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
		}
		else
		{
			fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 3);
		}
	}
	// 表示位置半ピクセル
	// angle 0～359
	private void fillCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max, int flg)
	{
		// Same angle stepping as drawCirclePoly, but each step fills the triangle between two rim
		// points and the centre, building a pie slice.
		int angle, angle2, cos_tmp, sin_tmp, rx_tmp, ry_tmp;

		for (angle = fast_angle; angle <= angle_max; angle += KEY_DIR_4)
		{
			angle2 = angle + KEY_DIR_4;
			cos_tmp = cos_get(angle);
			sin_tmp = sin_get(angle);
			cos_tmp = (int)((cos_tmp * (rx)) / _KEY_DIR_2);
			sin_tmp = (int)((sin_tmp * (ry)) / _KEY_DIR_2);
			rx_tmp = cos_tmp;
			ry_tmp = sin_tmp;
			cos_tmp = cos_get(angle2);
			sin_tmp = sin_get(angle2);
			cos_tmp = (int)((cos_tmp * (rx)) / _KEY_DIR_2);
			sin_tmp = (int)((sin_tmp * (ry)) / _KEY_DIR_2);
			fillTrianglePoly(rx_tmp + cen_x, ry_tmp + cen_y, cos_tmp + cen_x, sin_tmp + cen_y, cen_x, cen_y, z, color, flg);
		}
	}

	// 表示位置半ピクセル
	// angle 0～359
	private void fillCirclePoly2(int rx, int ry, int cen_x, int cen_y, int z, int col, int col2, float fast_angle, float angle_max, int flg)
	{
		float angle, angle2, angle_d;
		int cos_tmp, sin_tmp, rx_tmp, ry_tmp;

		// Both colours are unpacked with the same channel layout as drawLinePoly, so the wedges
		// can be interpolated per channel.
		int r1 = (((col >> KEY_DIR_2) & 0xff));
		int g1 = (((col >> 8) & 0xff));
		int b1 = ((col) & 0xff);
		int r2 = (((col2 >> KEY_DIR_2) & 0xff));
		int g2 = (((col2 >> 8) & 0xff));
		int b2 = ((col2) & 0xff);

		// Both bounds move back by 90 degrees before use. For example, 0..360 becomes -90..270.
		fast_angle -= 90f;
		angle_max -= 90f;

		// The span is split into twentieths, so 0..360 gives steps of 18 degrees.
		angle_d = (angle_max - fast_angle) / 20;
		int step = 0;
		for (angle = fast_angle; angle <= angle_max; angle += angle_d)
		{
			angle2 = angle + angle_d;
			// The end of the last wedge is clamped so it doesn't pass angle_max.
			if (angle2 > angle_max)
			{
				angle2 = angle_max;
			}

			// The colour moves from col toward col2 by step / KEY_DIR_6 per channel, with integer
			// division.
			int c_r = (r1 + (((r2 - r1) * step) / KEY_DIR_6));
			int c_g = (g1 + (((g2 - g1) * step) / KEY_DIR_6));
			int c_b = (b1 + (((b2 - b1) * step) / KEY_DIR_6));

			// Angles are truncated to int before the table lookup.
			cos_tmp = cos_get((int)angle);
			sin_tmp = sin_get((int)angle);
			cos_tmp = (int)((cos_tmp * rx) / _KEY_DIR_2);
			sin_tmp = (int)((sin_tmp * ry) / _KEY_DIR_2);
			rx_tmp = cos_tmp;
			ry_tmp = sin_tmp;
			cos_tmp = cos_get((int)angle2);
			sin_tmp = sin_get((int)angle2);
			cos_tmp = (int)((cos_tmp * rx) / _KEY_DIR_2);
			sin_tmp = (int)((sin_tmp * ry) / _KEY_DIR_2);
			fillTrianglePoly(rx_tmp + cen_x, ry_tmp + cen_y, cos_tmp + cen_x, sin_tmp + cen_y, cen_x, cen_y, z, ((c_r << KEY_DIR_2) + (c_g << 8) + c_b), flg);
			step++;
		}
	}

	// 表示位置半ピクセル
	private void fillRoundRectPoly(GameLib app, int w, int h, int rw, int rh, int x, int y, int z, int color, int flg)
	{
		// Corner sizes larger than the box are clamped to the box. rw_y is half of rw, used
		// horizontally, and rh_x is half of rh, used vertically.
		if (rw > w)
		{
			rw = w;
		}
		if (rh > h)
		{
			rh = h;
		}
		int rw_y = rw / 2;
		int rh_x = rh / 2;

		// Three rectangles form a cross shape: a top strip between the corners, a full-width
		// middle, and a bottom strip. For w=100, h=40, rw=20, rh=10: the top strip is at x+10, 80
		// wide and 5 high; the middle is at y+5, 30 high; the bottom strip is at y+35.
		fillRectPoly(x + rw_y, y, z, w - rw, rh_x, color, flg);
		fillRectPoly(x, y + rh_x, z, w, h - rh, color, flg);
		fillRectPoly(x + rw_y, y + h - rh_x, z, w - rw, rh_x, color, flg);

		// Quarter-pies fill the four corners: 180-269 top-left, 270-359 top-right, 0-89
		// bottom-right, 90-179 bottom-left. The bottom centres sit at y + h - 1 - rh_x.
		fillCirclePoly(rw_y, rh_x, x + rw_y, y + rh_x, z, color, 180, 269, flg);
		fillCirclePoly(rw_y, rh_x, x + w - rw_y, y + rh_x, z, color, 270, 359, flg);
		fillCirclePoly(rw_y, rh_x, x + w - rw_y, y + h - 1 - rh_x, z, color, 0, 89, flg);
		fillCirclePoly(rw_y, rh_x, x + rw_y, y + h - 1 - rh_x, z, color, 90, 179, flg);
	}

	private void i3d_flush(GameLib app)
	{
	}

	private void __setColor(GameLib app, int col)
	{
		// The chosen colour is also recorded in shared_data.now_col.
		_setColor(col);
		shared_data.now_col = col;
	}

	private void setHutiColor(GameLib app, int col)
	{
		app.huti_col = col;
	}

	private void setShadowColor(GameLib app, int col)
	{
		app.shadow_col = col;
	}

	/// <summary>
	/// Rows fade from col at the top to col2 at the bottom and are painted in bands with _fillRect
	/// rather than one line per row. A band is emitted on the second colour change since the last
	/// one and filled with the colour recorded at the latest change. For a red channel running 0 to
	/// 40 over h=5, rows get 0, 0, 20, 20, 40. An h of 0 or less draws nothing.
	/// </summary>
	private void gradation(GameLib app, int x, int y, int w, int h, int col, int col2)
	{
		int r1 = (((col >> KEY_DIR_2) & 0xff));
		int g1 = (((col >> 8) & 0xff));
		int b1 = ((col) & 0xff);
		int r2 = (((col2 >> KEY_DIR_2) & 0xff));
		int g2 = (((col2 >> 8) & 0xff));
		int b2 = ((col2) & 0xff);
		int i;
		int r = 0;
		int g = 0;
		int b = 0;
		int col_box = -1;
		int kind_posy = 0;
		int kind_height = 0;
		int kind_cnt = 0;

		for (i = 0; i < h; i++)
		{
			// Per-row interpolation with integer division by h-1, so the last row reaches col2
			// exactly.
			r = r1 + ((r2 - r1) * i) / (h - 1);
			g = g1 + ((g2 - g1) * i) / (h - 1);
			b = b1 + ((b2 - b1) * i) / (h - 1);

			kind_height++;
			if (col_box != ((r << KEY_DIR_2) + (g << 8) + b))
			{
				if (kind_cnt >= 1)
				{
					if (col_box != -1)
					{
						__setColor(app, col_box);
						_fillRect(x, y + kind_posy, w, kind_height);
					}
					else
					{
						__setColor(app, ((r << KEY_DIR_2) + (g << 8) + b));
						_drawLine(x, y, x + w - 1, y);
					}
					kind_posy = i + 1;
					kind_height = 0;
					kind_cnt = 0;
				}
				else
				{
					kind_cnt++;
				}

				col_box = ((r << KEY_DIR_2) + (g << 8) + b);
			}
		}
		// The leftover rows after the loop are filled with the last row's colour.
		if (kind_height != 0)
		{
			__setColor(app, ((r << KEY_DIR_2) + (g << 8) + b));
			_fillRect(x, y + kind_posy, w, kind_height);
		}
	}

	/// <summary>
	/// Same banding as gradation but across columns, fading left to right over w.
	/// </summary>
	private void gradationV(GameLib app, int x, int y, int w, int h, int col, int col2)
	{
		int r1 = (((col >> KEY_DIR_2) & 0xff));
		int g1 = (((col >> 8) & 0xff));
		int b1 = ((col) & 0xff);
		int r2 = (((col2 >> KEY_DIR_2) & 0xff));
		int g2 = (((col2 >> 8) & 0xff));
		int b2 = ((col2) & 0xff);
		int i;
		int r = 0;
		int g = 0;
		int b = 0;
		int col_box = -1;
		int kind_posy = 0;
		int kind_height = 0;
		int kind_cnt = 0;

		for (i = 0; i < w; i++)
		{
			r = r1 + ((r2 - r1) * i) / (w - 1);
			g = g1 + ((g2 - g1) * i) / (w - 1);
			b = b1 + ((b2 - b1) * i) / (w - 1);

			kind_height++;
			if (col_box != ((r << KEY_DIR_2) + (g << 8) + b))
			{
				if (kind_cnt >= 1)
				{
					if (col_box != -1)
					{
						__setColor(app, col_box);
						_fillRect(x + kind_posy, y, kind_height, h);
					}
					else
					{
						__setColor(app, ((r << KEY_DIR_2) + (g << 8) + b));
						_drawLine(x, y, x, y + h - 1);
					}
					kind_posy = i + 1;
					kind_height = 0;
					kind_cnt = 0;
				}
				else
				{
					kind_cnt++;
				}

				col_box = ((r << KEY_DIR_2) + (g << 8) + b);
			}
		}
		if (kind_height != 0)
		{
			__setColor(app, ((r << KEY_DIR_2) + (g << 8) + b));
			_fillRect(x + kind_posy, y, kind_height, h);
		}
	}

	// プログラム管理で使用しているキーのボタンを描画
	private void draw_ptn_key2(GameLib app, string str, int x, int y, int key, int idx, int csr, int sel)
	{
		// The fixed button size is 184 wide and USER_KEY_BUTTON_MAX high, with the selection state
		// passed through.
		draw_ptn_key_sub(app, str, x, y, 184, USER_KEY_BUTTON_MAX, key, idx, csr, sel);
	}

	// プログラム管理で使用しているキーのボタンを描画
	private void draw_ptn_key(GameLib app, string str, int x, int y, int key, int idx, int csr)
	{
		// Same as draw_ptn_key2 with sel forced to 0.
		draw_ptn_key_sub(app, str, x, y, 184, USER_KEY_BUTTON_MAX, key, idx, csr, 0);
	}

	// プログラム管理で使用しているキーのボタンを描画
	private void draw_ptn_key_sub(GameLib app, string str, int x, int y, int w, int h, int key, int idx, int csr, int sel)
	{
		// The colour is chosen in order: white by default, yellow when the cursor is on this idx
		// and sys_save[KEY_DIR_17] is set, and grey for sel last. A selected button stays grey
		// even under the cursor. For sel, flag becomes KEY_DIR_2 keeping only the 0x4000 highlight
		// bit, and col_par drops to 60.
		int flag, frame;
		int col_par = 100;
		int font_par = 100;
		__setColor(app, 0x00FFFFFF);
		setShadowColor(app, 0x00000000);
		if (icade_active && (csr == idx) && (app.sys_save[KEY_DIR_17] != 0))
		{
			font_par = icade_col_par_get();
		}

		flag = 4;
		frame = 1;
		if ((csr == idx) && (app.sys_save[KEY_DIR_17] != 0))
		{
			flag |= 0x4000;
			__setColor(app, 0x00FFFF00);
		}

		if (sel != 0)
		{
			flag = (KEY_DIR_2 | (flag & 0x4000));
			col_par = (60);
			__setColor(app, (0x00B4B4B4));
		}
		// ウィンドウ
		window_draw(app, x, y, w, h, flag, frame, col_par);
		// The label is centred horizontally at x + w/2 and placed KEY_DIR_6 below the top edge.
		drawString_sub(app, str, x + (w / 2), y + KEY_DIR_6, 9);

		// カーソル用
		sys_key_req_num_tag(idx, 1);
		sys_key_req(key, x, y, w, h, 1, (2));
	}
	// プログラム管理で使用しているキーのボタンを描画
	private void draw_ptn_key_sub2(GameLib app, string str, int x, int y, int w, int h, int key, int idx, int csr, int sel, int font)
	{
		// Differs from draw_ptn_key_sub: a csr of -1 never highlights, the frame is drawn only
		// when highlighted, and sel adds the 0x8000 bit instead of replacing the flags.
		int flag, frame;
		int col_par = 100;
		__setColor(app, 0x00FFFFFF);
		setShadowColor(app, 0x00000000);
		if (icade_active && (csr == idx) && (app.sys_save[KEY_DIR_17] != 0))
		{
			col_par = icade_col_par_get();
		}

		flag = 4;
		frame = 0;
		if ((csr == idx) && (app.sys_save[KEY_DIR_17] != 0) && (csr != -1))
		{
			flag = 0x4000 + 4;
			frame = 1;
			__setColor(app, 0x00FFFF00);
		}

		if (sel != 0)
		{
			flag |= (0x8000);
			__setColor(app, (0x00B4B4B4));
		}
		// ウィンドウ
		window_draw(app, x, y, w, h, flag, frame, 100);
		// The font is switched to the requested size for this label and reset to KEY_DIR_6
		// afterwards. Subtracting font/2 centres the text vertically.
		setFont(0, font);
		drawString_sub(app, str, x + (w / 2), y + (h / 2) - (font / 2), 9);
		setFont(0, KEY_DIR_6);

		// カーソル用
		if (key != -1)
		{
			// A key of -1 draws the button without registering an input area.
			sys_key_req(key, x, y, w, h, 1, (2));
		}
	}

	public void appCanvas(GameLib app)
	{
			// Memory init runs first, then screen sizes, input state, random state and flags are
			// set on the app.
			app.init_flg = 0;

			app_mem_init(app);
			gctrl_mem_init(app);
			app.offWidth = (int)app._offwidth;
			app.offHeight = (int)app._offheight;

			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg2 = -1;
			app.sftKeyNum2 = 0;
			_setSoftLabel(app, 1, string.Empty);

			app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyPad = (0);
			app.key_stat = (0);
			app.srnd_num = (13);
			// Slot 0 of the random state gets fixed seeds. set_seed then seeds slot 1 from the
			// current millisecond plus one, a value from 1 to 1000.
			app.srnd_x[0] = 123456789;
			app.srnd_y[0] = 362436069;
			app.srnd_z[0] = 521288629;
			app.srnd_w[0] = 88675123;
			set_seed(app, (int)1, (int)(System.DateTime.Now.Millisecond + 1));
			app.sysTim = (0);
			app.gamPha = (0);
			app.gamMod = (0);
			app.errNum = (0);
			app.datIni = (0);
			app.fonty = (0);
			app.fontHeight = (15);
			app.get_res_mode = (0);
			app.get_res_mode_idx = (0);
			setHutiColor(app, 0);
			setFont(0, KEY_DIR_10);

			app.scrn_width = app.width;
			app.scrn_height = app.height;

			app.trans_mode = (0);
			app.nearest_mode = (0);
			app.color_kye_mode = (1);
			app.sync_time = 90;
			app.cut_cancel_flg = (0);

			// テクスチャロード用
			int i;
			// Exactly 79 img_type_tbl entries are cleared.
			for (i = 0; i < 79; i++)
			{
				app.img_type_tbl[i] = 0;
			}

			app.intFlg = app._intEve = false;

			// フラグセット
			for (i = 0; i < SYS_KEY_BUTTON_ON; i++)
			{
				app.sys_save[i] = 0;
			}
			app.sys_save[2] = KEY_DIR_ANA_ALL;
			app.sys_save[KEY_DIR_12] = KEY_DIR_ANA_ALL;
			app.sys_save[KEY_DIR_13] = KEY_DIR_ANA_ALL;
			app.sys_save[4] = 0;
			app.sys_save[3] = 1;
			app.sys_save[6] = 1;
			app.sys_save[KEY_DIR_5] = 0;
			app.sys_save[KEY_DIR_6] = 0;
			app.sys_save[KEY_DIR_7] = 1;
			app.sys_save[KEY_DIR_8] = 1;
			app.sys_save[KEY_DIR_9] = 0;
			app.sys_save[KEY_DIR_10] = 0;
			app.sys_save[KEY_DIR_11] = 1;
			app.sys_save[KEY_DIR_15] = 1;
			app.sys_save[KEY_DIR_30] = 100;
			app.sys_save[KEY_DIR_MENU] = 1;
			app.sys_save[KEY_DIR_23] = 1;
			app.sys_save[KEY_DIR_ANA_ALL4] = 0;
			app.sys_save[KEY_SENSOR_INIT] = 2;
			app.sys_save[KEY_DIR_ALL] = 1;
			app.sys_save[KEY_DIR_MAX] = 1;
			app.sys_save[61] = 1;
			app.sys_save[65] = 1;
			// The low 32 bits of each slot-1 random word are stored as 4 bytes at offsets 110,
			// 114, 118 and 122. set_seed above must already have run.
			bdat_set(app, app.sys_save, 110, (int)(app.srnd_x[1] & 0x00000000ffffffff), 4);
			bdat_set(app, app.sys_save, 114, (int)(app.srnd_y[1] & 0x00000000ffffffff), 4);
			bdat_set(app, app.sys_save, 118, (int)(app.srnd_z[1] & 0x00000000ffffffff), 4);
			bdat_set(app, app.sys_save, 122, (int)(app.srnd_w[1] & 0x00000000ffffffff), 4);
			app.sys_save[72] = 1;

			icade_btn_data_init();
			// From here paint stops returning early, unless an error code is already set.
			app._init_flg = 1;
			app.item_chk_cnt = 1;
			app.map_reload_flg = 0;
			app.draw_tex_scale = 100;
			app.enco_chk_flg = 0;
			app.keep_data_chk_start = 0;
			app.gage_disp_flg = 0;

			app.map_op_del_flg = false;
			app.gamPhaMem = 0;
			app.draw_req_alpha = 100;
			kakin_point_henkou = false;

			// All image handles are reset to -1 and load types to 0, for the same count as
			// sys_save.
			for (i = 0; i < SYS_KEY_BUTTON_ON; i++)
			{
				shared_data.all_img[i] = -1;
				img_load_type[i] = 0;
			}

			font_init();

			app.shadow_use_flg = false;
			// The scene must contain an object named "Directional light" with a Light component,
			// or GetComponent is called on null.
			app.light_obj = GameObject.Find("Directional light");
			app.d_light = app.light_obj.GetComponent<Light>();
			// When hard_shadow_chk(0) returns 0, shadows are turned off and the light's intensity
			// is set to zero.
			if (hard_shadow_chk(0) == 0)
			{
				app.d_light.shadows = LightShadows.None;
				app.d_light.intensity = (0f);
				app.shadow_use_flg = false;
			}

			app.efe_end_next_pha = 0;

			for (i = 0; i < KEY_DIR_13; i++)
			{
				app.ply_name_tbl[i] = chr_name_tbl[i];
			}

			movie_loop_cnt = (0);
			back_draw_cnt = (0);

			menu_stat_img_set_flg = (0);

			party_soubi_idx_tbl_idx = 0;
			// The storage paths and package name are read between the plugin's init and end calls.
			Binding.exe_plugin_init();
			sdcard_path = Binding.sdcard_path;
			mem_path = Binding.mem_path;
			pack_name = Binding.package_name;
			Binding.exe_plugin_end();

			g2d_init(screen_width, screen_height);

			ios_flg = 0;

			otoiawase_wait = 0;

			// お知らせ用ウィンドウの初期化
			news_window_init();

			// ゲームセンター用処理初期化
			game_center_ctrl_init(app);

			// Analytics start, an interstitial is cached and requested, and a banner is requested
			// and then hidden.
			analytics_init();
			ChartboostMain.GetInstance().cb_cache_interstitial();
			ChartboostMain.GetInstance().RequestInterstitial();
			ChartboostMain.GetInstance().RequestBanner(0);
			ChartboostMain.GetInstance().HideBanner();
		}
		public void paint(GameLib app)
		{
			// On resume, startGameTime moves forward by the time spent suspended, so suspended
			// time isn't counted. For example, a start of 1000, a suspend at 5000 and now at 8000
			// give a new start of 4000. Negative results fall back to the old start and then to
			// the current time.
			if ((app.startGameTime != 0)
			&& (app.suspendTime != 0))
			{
				long tmp_time = currentTimeMillis();
				tmp_time -= app.suspendTime;
				if (tmp_time < 0)
				{
					tmp_time = 0;
				}
				tmp_time += app.startGameTime;
				if (tmp_time < 0)
				{
					tmp_time = app.startGameTime;
					if (tmp_time < 0)
					{
						tmp_time = currentTimeMillis();
					}
				}

				app.startGameTime = tmp_time;
				app.suspendTime = 0;
				// The key buffer and all joystick state are cleared, so no input from before the
				// suspend is seen.
				key_buf_clear();

				app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyNowTrg = app.joyPad = (0);
			}

			// Once ending has reached stage 2, each frame only blanks the 720x480 area and draws
			// the end dialog.
			if (app.game_end_flg > 1)
			{
				__setColor(app, (0x00000000));
				_fillRect(0, 0, 720, 480);
				req_flush( (1) );
				g2d_req_init( layer_zoom[cam_layer] );
				draw_end_dialog(app);
				return;
			}

			// ポーズの時
			if ((shared_data.err_code == 0) && app.Pause_flg != 0)
			{
				// The pause request is consumed here: the map is marked for redraw, input waits 5
				// frames, and BGM pause is flagged in phase 10. The frame then returns without
				// normal drawing.
				app.map_rewrite_flg = 1;
				app.joy_wait = 5;
				app.Pause_flg = 0;
				if (app.gamPha == 10)
				{
					app.pause_bgm_flg = 1;
				}
				vib_time_set(app, 99);

				if ((app.ret_title != 0) || (app.draw_gage_flg != 0) || (app.dialogFlg != 0))
				{
					// A pending title return moves to stage 2. The screen is blanked only when no
					// title return, gauge or dialog is active.
					if (app.ret_title != 0)
					{
						app.ret_title = 2;
					}
					return;
				}
				else
				{
					__setColor(app, (0x00000000));
					_fillRect(0, 0, 720, 480);

					return;
				}
			}
			if ((shared_data.err_code == 0) && app._init_flg == 0)
			{
				return;
			}

			if (shared_data.err_code == 0)
			{
				// paint_sub_flg guards against paint_sub re-entering itself. A dialog takes
				// priority over the gauge.
				int sv_flag = app.dialogFlg;

				if ((app.dialogFlg != 0) || (app.draw_gage_flg == 0))
				{
					if (app.paint_sub_flg == 0)
					{
						app.paint_sub_flg = (1);
						paint_sub(app);
						app.paint_sub_flg = 0;
					}
				}
				else
				{
					draw_gage(app, app.draw_gage_len);
				}
			}
			else
			{
				app.not_flip_cnt = (0);
				_paint_err(app);
			}

			// Ending stage 1 fills the screen once and moves to stage 2, so the next frame takes
			// the end-dialog branch.
			if (app.game_end_flg == 1)
			{
				fillRectRGB(0, 0, 720, 480, int.MinValue, 0, 1);
				app.game_end_flg = 2;
			}

			// Clipping is off while four black strips are drawn around the 720x480 area, extended
			// by screen_ofx and screen_ofy, and it is turned back on afterwards.
			clip_enable_flg = false;

			// 外側の描画
			__setColor(app, (0x00000000));
			_fillRect(-screen_ofx - 10, -screen_ofy - 10, screen_width + KEY_DIR_6, 10);
			_fillRect(-screen_ofx - 10, 480 + screen_ofy, screen_width + KEY_DIR_6, 10);
			_fillRect(-screen_ofx - 10, -screen_ofy, 11, screen_height);
			_fillRect(720 + screen_ofx, -screen_ofy, 10, screen_height);

			clip_enable_flg = true;

			// Interstitial state: 1 requests, or goes to 9999 when offline. 2 keeps showing while
			// the ad status is 1 and resets to 0 otherwise. 9999 draws a full-screen image with a
			// tap area until show_interstitial_end_flg is set. Because 2 is tested after 1 without
			// else, the show can start in the same frame as the request.
			if (admob_show_interstitial_flg != 0)
			{
				if (interstitial_request_wait > 0)
				{
					interstitial_request_wait -= 1;
				}
				else
				{
					if (admob_show_interstitial_flg == 1)
					{
						if (network_act_chk(0) == false)
						{
							admob_show_interstitial_flg = 9999;
						}
						else
						{
							ChartboostMain.GetInstance().ShowReqInterstitial();

							admob_show_interstitial_flg = 2;
						}
					}
					if (admob_show_interstitial_flg == 2)
					{
						if (ChartboostMain.GetInstance().get_ad_interstitial_stat() != 1)
						{
							admob_show_interstitial_flg = 0;
						}
						else
						{
							ChartboostMain.GetInstance().ShowInterstitial();
						}
					}
					else if (admob_show_interstitial_flg == 9999)
					{
						SprReqSubF(shared_data.all_img[KEY_DIR_24], -208, -144, -1, -1, -1, -1, 0, 0, 1.109375f, 1.5f, 0, -1, 0, 100, 100);
						sys_key_req(KEY_DIR_31, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, (2));
						if (show_interstitial_end_flg != 0)
						{
							admob_show_interstitial_flg = 0;
							show_interstitial_end_flg = 0;
						}
					}
				}
			}
			// A second interstitial path with the same states. Its else branch resets any state
			// other than 9999 once the status isn't 1. Both paths decrement the shared
			// interstitial_request_wait, so it falls twice per frame when both are active.
			if (cb_show_interstitial_flg != 0)
			{
				if (interstitial_request_wait > 0)
				{
					interstitial_request_wait -= 1;
				}
				else
				{
					if (cb_show_interstitial_flg == 1)
					{
						if (network_act_chk(0) == false)
						{
							cb_show_interstitial_flg = 9999;
						}
						else
						{
							ChartboostMain.GetInstance().cb_show_interstitial();
							cb_show_interstitial_flg = 2;
						}
					}
					if (cb_show_interstitial_flg == 9999)
					{
						SprReqSubF(shared_data.all_img[KEY_DIR_24], -208, -144, -1, -1, -1, -1, 0, 0, 1.109375f, 1.5f, 0, -1, 0, 100, 100);
						sys_key_req(KEY_DIR_31, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, (2));
						if (show_interstitial_end_flg != 0)
						{
							cb_show_interstitial_flg = 0;
							show_interstitial_end_flg = 0;
						}
					}
					else
					{
						if (ChartboostMain.GetInstance().get_cb_interstitial_stat() != 1)
						{
							cb_show_interstitial_flg = 0;
						}
					}
				}
			}
			// The banner is updated at the end of every frame that reaches this point; the early
			// returns above skip it.
			ad_banner_show(app);
		}

	}
