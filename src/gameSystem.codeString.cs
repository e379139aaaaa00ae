/*
 * Interprets a message string that mixes plain text with `%` escape codes, drawing the text and
 * carrying out the codes. _code_drawString walks the string once, gathering plain characters into
 * a pending run that code_string_draw paints at a moving pen position. Each escape either changes
 * drawing state (color, centering, pen position, font, selection markers) or changes game state
 * (flags, variables, items, party, jumps, movement scripts, effects, warps, sound). The put_cnt
 * argument picks the pass: 0xfffe parses without drawing, 0xffff draws everything, and smaller
 * values draw only that many plain characters; most game-state codes act only when put_cnt is at
 * least 0xfffe. Many codes guard themselves with single-shot flags or per-occurrence bit masks on
 * app, and arguments are read through str_num_get and msg_cmd_get, which share the cursor
 * app.str_num_idx and the delimiter app.str_end_cod with this method.
 */
using UnityEngine;
using System;
using System.Text;

public partial class gameSystem : MonoBehaviour
{

	/// <summary>
	/// Processes menustr from index start for at most len characters, drawing at x, y. put_flg
	/// packs four fields: bits 0-7 the draw index, bits 8-11 the color, bits 12-14 the isNext value
	/// and bit 15 an immediate-draw flag. Returns 1 if an E, e or T code was met, -1 if the scan
	/// reached the end of the string, and 0 if it stopped early.
	/// </summary>
	private int _code_drawString(GameLib app, string menustr, int start, int len, int x, int y, int put_flg, int put_cnt)
	{
		int i, j, k, l, m, n, o;
		char chr, chr2;
		int imgNo, drawIdx, mh, color, isNext, menulen, lvl;
		string work;
		char chr3;

		int x1, ret, num, tmp, num2, num3, num4, num5, b;
		bool dotItrFlag, nextFlag;

		lvl = 0;
		mh = 0;

		string tmp_str;
		// One builder is reused for every append; each use copies the result back into work and
		// sets Length to 0 so the next append starts empty.
		System.Text.StringBuilder tmp_strBuild = new System.Text.StringBuilder();

		// A length of 0 means no limit; 0xffff is larger than any message this loop will walk.
		if(len == 0)
		{
			len = 0xffff;
		}

		ret = 0;
		x1 = x;
		// Worked example: put_flg 0xA312 gives isNext 2, drawIdx 0x12, color 3, and put_flg
		// becomes 0x8000.
		isNext = (put_flg & 0x7000) >> 12;
		drawIdx = put_flg & 0xff;
		color = (put_flg & 0xf00) >> 8;
		// From here put_flg is only tested as zero or nonzero; the C, B and G codes overwrite it
		// with 0x8000 or 0.
		put_flg = put_flg & 0x8000;

		work = String.Empty;

		j = 0;
		// With immediate drawing and a nonzero draw index the pen starts half the string's width
		// to the left, so the text centers on x; x1 keeps the uncentered start for new lines.
		if((put_flg > 0) && (drawIdx != 0))
		{
			x -= get_str_width(menustr) >> 1;
		}

		menulen = menustr.Length;
		tmp_str = menustr;

		i = start;
		// k counts loop steps, not characters: an escape code and all its arguments count as one
		// step because the cases move i forward themselves.
		for(k = 0; (i < menulen) && (k < len); i++, k++)
		{
			chr = tmp_str[i];

			switch(chr)
			{
			// A newline flushes the pending run unless this is the non-drawing pass, then moves
			// down one font height and back to the uncentered start column x1.
			case '\n':
				if((put_cnt != 0xfffe) && (work.Length > 0))
				{
					code_string_draw(app, work, x, (y + mh), color, drawIdx, isNext);
				}
				y += app.fontHeight;
				x = x1;
				work = String.Empty;
				break;
			// An escape is '%', a command letter, then arguments. i is moved onto the letter, and
			// the character after it, if it is a digit, becomes the default argument m (0
			// otherwise).
			case '%':
				chr = tmp_str[++i];
				if((menustr.Length > (i+1)) && (menustr[i+1] >= '0' && menustr[i+1] <= '9'))
				{
					m = (menustr[i+1] - '0');
				}
				else
				{
					m = 0;
				}
				// i now sits on the first character after the letter. Each case leaves i on the
				// last character it consumed so the loop's i++ resumes just after the code.
				++i;

				switch(chr)
				{
				// Records a selection marker at the current pen position, which is the pen x plus
				// the width of the pending run. Markers pair up: two consecutive codes share one
				// row of uin_posi.
				case '@':
					if(put_cnt != 0xfffe)
					{
						mh = 0;
						// Example: uin_cnt 3 gives row 1 and num2 2, so the position lands in
						// uin_posi[1][2] and uin_posi[1][3].
						num2 = (app.uin_cnt & 1) << 1;
						app.uin_posi[app.uin_cnt>>1][num2] = (short)(x + get_str_width(work));
						app.uin_posi[app.uin_cnt>>1][num2+1] = (short)y;

						// On the first marker of the row that matches sel_idx, later runs are
						// drawn with isNext 2.
						if((app.uin_cnt % 2 == 0) && (app.sel_idx == (app.uin_cnt>>1)))
						{
							isNext = 2;
						}
						app.uin_cnt++;
						// In a typewriter pass, reaching a marker jumps the message counter to its
						// maximum and raises the local character limit to 1980, so the rest of the
						// string is drawn in this call.
						if(put_cnt < 0xffff)
						{
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
							put_cnt = 1980;
						}
					}
					// This code takes no digit, so i steps back onto the letter and the loop moves
					// to the very next character.
					--i;
					break;
				// Consumes the three characters after the letter with no effect: i moves two
				// places past the digit slot and the loop's i++ adds one more.
				case '~':
					i += 2;
					break;
				// Flag codes with a parenthesised list: D and U take one number, F and f take a
				// flag number and a value.
				case 'D':
				case 'F':
				case 'U':
				case 'f':
					app.str_num_idx = i + 1;
					tmp = 0;
					if((chr != 'F') && (chr != 'f'))
					{
						m = str_num_get(app, menustr, app.str_num_idx, ")");
					}
					else
					{
						m = str_num_get(app, menustr, app.str_num_idx, ",)");
						tmp = str_num_get(app, menustr, app.str_num_idx, ",)");
					}
					// str_num_get leaves app.str_num_idx just past the delimiter it stopped on;
					// setting i one before it lets the loop's i++ land on that position. The same
					// step follows every parenthesised read below.
					i = app.str_num_idx - 1;
					// Applies only in a pass that may change state and only if bit mes_flg_cnt of
					// the mask is clear. C# masks an int shift count to its low five bits, so the
					// test and the `& 0x1f` set name the same bit. The counter advances only when
					// the code applies, so once its bit is set, later checks against it also fail
					// until the counter or mask changes.
					if((put_cnt >= 0xfffe) && ((app.mes_flg_bit & (1 << app.mes_flg_cnt)) == 0))
					{
						// D writes 0, U writes 1, F writes the given value and f adds it to the
						// current one. Example: %f(5,2) with scr_flg[5] at 3 writes 5.
						if(chr == 'U')
						{
							tmp = 1;
						}
						else if(chr == 'f')
						{
							tmp += app.scr_flg[m];
						}

						scr_flg_set(app, m, tmp);

						app.chrMakChk = true;
						app.mes_flg_bit |= (1 << (app.mes_flg_cnt & 0x1f));
						app.mes_flg_cnt++;
					}

					break;
				// Variable counterpart of the flag codes, guarded by its own mask and counter: H
				// sets scr_hensu[m] to the value and A adds the value to it.
				case 'A':
				case 'H':
					app.str_num_idx = i + 1;
					m = str_num_get(app, menustr, app.str_num_idx, ",)");
					tmp = str_num_get(app, menustr, app.str_num_idx, ",)");
					i = app.str_num_idx - 1;
					if((put_cnt >= 0xfffe) && ((app.mes_hen_bit & (1 << app.mes_hen_cnt)) == 0))
					{
						if(chr == 'A')
						{
							// Example: %A(10,4) with scr_hensu[10] at 6 stores 10 through
							// scr_hensu_set.
							tmp = tmp + app.scr_hensu[m];
						}
						scr_hensu_set(app, m, tmp); 

						app.chrMakChk = true;
						app.mes_hen_bit |= (1 << (app.mes_hen_cnt & 0x1f));
						app.mes_hen_cnt++;
					}

					break;
				// Appends NumKeta's text for slot m of code_put_work to the pending run. j is
				// passed and stays 0 in this method.
				case 'W':
					tmp_strBuild.Append(work);
					tmp_strBuild.Append((NumKeta(app, app.code_put_work[m], j)));
					work = tmp_strBuild.ToString();
					tmp_strBuild.Length = 0;
					break;
				// Appends the string in code_put_work_str. Digits 2 and above pick slot m-2 and
				// keep the pen where it is; 0 and 1 pick the slot directly and shift the pen left
				// by half the run's width.
				case 'w':
					b = 0;
					// Example: %w3 uses slot 1 with no shift; %w0 uses slot 0 and shifts.
					if(m >= 2)
					{
						m -= 2;
						b = 1;
					}

					tmp_strBuild.Append(work);
					tmp_strBuild.Append((StrKeta(app, app.code_put_work_str[m], j)));
					work = tmp_strBuild.ToString();
					tmp_strBuild.Length = 0;

					if(b == 0)
					{
						x -= get_str_width(work) >> 1;
					}

					// While scr_hensu[318] is nonzero, a drawing pass paints the inserted string
					// in the item color.
					if((app.scr_hensu[318] != 0) && (put_cnt != 0xfffe))
					{
						color = app.item_col_idx;
					}
					break;
				// Color change. Pending text is first flushed in the old color, so only characters
				// after the code take the new one.
				case 'C':
					if((put_cnt != 0xfffe) && (put_flg == 0) && (work.Length > 0))
					{
						if(drawIdx != 0)
						{
							// In centered mode the first run is placed at 361 minus half of
							// cur_msg_len (359 under the condition below). Example: cur_msg_len
							// 200 gives x 261. Centered mode is then left by clearing drawIdx.
							x = 361 - (app.cur_msg_len / 2);

							// 上枠非表示 && 上枠あり
							if((app.scr_msg_disp_up_flg == 0) && (app.scr_msg_wait == 2))
							{
								x = 359 - (app.cur_msg_len / 2);
							}
							app.cur_msg_len = 0;
							drawIdx = 0;
						}
						code_string_draw(app, work, x, y + mh, color, drawIdx, isNext);
						x += get_str_width(work);
						work = string.Empty;
					}
					else if(drawIdx != 0)
					{
						// With nothing to flush, centered mode is still left and the pen set, here
						// also allowing the position computed from sel_btn_pos_tbl when the upper
						// frame condition holds and uin_cnt_max is at least 2.
						drawIdx = 0;
						x = 361 - (app.cur_msg_len / 2);
						// 上枠非表示 && 上枠あり
						if((app.scr_msg_disp_up_flg == 0) && (app.scr_msg_wait == 2))
						{
							b = app.uin_cnt_max - 2;
							if(b >= 0)
							{
								x = 203 + sel_btn_pos_tbl[b, 0] + ((app.uin_cnt / 2) * sel_btn_pos_tbl[b, 2]) + (sel_btn_pos_tbl[b, 1] / 2) - (app.cur_msg_len / 2) - (app.cur_msg_len / 2);
							}
						}
						app.cur_msg_len = 0;
					}

					// Color 7 draws the item icon item_col_idx2, when one is set, before the text,
					// moves the pen 44 pixels right and uses item_col_idx. Any other digit becomes
					// the color directly.
					if(m == 7)
					{
						if((put_cnt != 0xfffe) && (app.item_col_idx2 != -1))
						{
							draw_ptn_sub(app, app.item_col_idx2, x, y + mh - 6 - 8 + 14, 60, 60, 0);
							x += 44;
						}
						color = app.item_col_idx;
					}
					else
					{
						color = m;
					}
					// After a color code, every plain character is drawn as soon as it is read,
					// because the check at the end of the loop sees put_flg nonzero with drawIdx
					// 0.
					put_flg = 0x8000;
					break;

				// Enters centered mode: text is held back until a C, B, newline or the end of the
				// string flushes it, starting from column 361 (or 359 when the upper frame
				// condition holds and centering is not cancelled).
				case 'G':
					x = 361;

					// 上枠非表示 && 上枠あり && 中央寄せキャンセルでない
					if((app.scr_msg_disp_up_flg == 0) && (app.scr_msg_wait == 2) && (app.scr_msg_sel_center_cancel_flg == 0))
					{
						x = 359;
					}
					put_flg = 0;
					drawIdx = 1;
					app.cur_center_flg = 1;
					// In a typewriter pass, %G without a digit makes the whole message show at
					// once by jumping the message counter to its maximum.
					if((put_cnt < 0xfffe) && (m == 0))
					{
						app.scr_msg_put_cnt = app.scr_msg_cnt_max;
					}
					break;
				// Flushes pending text, then sets isNext for later runs to the digit and switches
				// to immediate drawing.
				case 'B':
					if((put_cnt != 0xfffe) && (put_flg == 0) && (work.Length > 0))
					{
						code_string_draw(app, work, x, y+mh, color, drawIdx, isNext);
						x += get_str_width(work);
						work = String.Empty;
					}
					isNext = m;
					put_flg = 0x8000;
					break;
				// Adds the signed number in parentheses to scr_hensu[255], at most once while
				// mes_medal_flg is 0, clamping the result to 0..9999.
				case 'K':
					chr3 = tmp_str[i];
					if(chr3 == '(')
					{
						app.str_num_idx = i + 1;

						m = str_num_get(app, menustr, app.str_num_idx, ",)");
						i = app.str_num_idx - 1;

						if((put_cnt >= 0xfffe) && (app.mes_medal_flg == 0))
						{
							// Example: 9990 plus 20 clamps to 9999; 10 plus -30 clamps to 0.
							app.scr_hensu[255] += (short)m;
							if(app.scr_hensu[255] >= 9999)
							{
								app.scr_hensu[255] = 9999;
							}
							else if(app.scr_hensu[255] < 0)
							{
								app.scr_hensu[255] = 0;
							}

							// A negative amount also adds its size to the two-word value at 1007,
							// capped at 99999999.
							if(m < 0)
							{
								sint_add(app, app.scr_hensu, 1007, (m * -1));

								if(sint_get(app, app.scr_hensu, 1007) > 99999999)
								{
									sint_set(app, app.scr_hensu, 1007, 99999999); 
								}

							}
							app.mes_medal_flg = 1;
						}
					}
					break;
				// Fixed-width code: one digit for the position m, then two digits for the image
				// number o, for example %h512 gives m 5 and o 12. Parsing happens only in a state
				// pass, but the digits are always skipped.
				case 'h':
					if(put_cnt >= 0xfffe)
					{
						m = Int32.Parse(menustr.Substring(i, 1));
						o = Int32.Parse(menustr.Substring(i+1, 2));

						// Position 3 clears all three slots and may run only once until
						// bup_all_clr_flg is cleared; other positions clear one slot.
						if((m != 3) || (app.bup_all_clr_flg == 0))
						{
							if(m == 3)
							{
								for(tmp=0; tmp<3; tmp++)
								{
									app.face_type[tmp] = 0;
									app.mouth_type[tmp] = 0;
									app.tere_type[tmp] = 0;
								}
								app.bup_all_clr_flg = 1;
							}
							else
							{
								// Positions above 3 map back onto slots 0-2 with (m - 4) % 3.
								// Example: 5 gives slot 1.
								tmp = m;
								if(tmp > 3)
								{
									tmp = ((tmp - 4) % 3);
								}
								app.face_type[tmp] = 0;
								app.mouth_type[tmp] = 0;
								app.tere_type[tmp] = 0;
							}

							// Positions 4 and up also set tere_type to 1 for slot m - 4, which
							// matches the cleared slot for 4, 5 and 6.
							if(m > 3)
							{
								m = m - 4;
								app.tere_type[m] = 1;
							}

							// bup_set runs for position 3 or when the slot shows a different
							// image; otherwise only redraw bits 0x201 are raised, and the slot
							// becomes active when its image is between 1 and 10.
							if((m == 3) || (app.bupOldNum[m] != o))
							{
								// 0=立ち絵
								// 3=右上全体立ち絵
								bup_set(app, o, m);
							}
							else
							{
								app.cptDrw |= 0x201;
								if((app.bupOldNum[m] != 0) && (app.bupOldNum[m] < 11))
								{
									app.bup_active_pos = (short)m;
								}
							}
						}
					}
					// Two more characters are skipped here and the loop adds one, so all three
					// digits are consumed.
					i += 2;
					break;
				// Like %h but with seven digits: position, two-digit image, two-digit face and
				// two-digit mouth, e.g. %l8120345.
				case 'l':
					if(put_cnt >= 0xfffe)
					{
						m = Int32.Parse(menustr.Substring(i, 1));
						o = Int32.Parse(menustr.Substring(i+1, 2));
						if((m != 3) || (app.bup_all_clr_flg == 0))
						{
							if(m == 3)
							{
								for(tmp=0; tmp<3; tmp++)
								{
									app.face_type[tmp] = 0;
									app.mouth_type[tmp] = 0;
									app.tere_type[tmp] = 0;
									app.face_sub_type[tmp] = 0;
									app.mouth_sub_type[tmp] = 0;
								}

								app.bup_all_clr_flg = 1;
							}
							else
							{
								tmp = m;
								if(tmp > 3)
								{
									tmp = (tmp - 4);
									tmp = (tmp % 3);
								}
								app.face_type[tmp] = 0;
								app.mouth_type[tmp] = 0;
								app.tere_type[tmp] = 0;
								app.face_sub_type[tmp] = 0;
								app.mouth_sub_type[tmp] = 0;

								// Face and mouth are written only for single-slot positions;
								// position 3 leaves them at the cleared 0.
								app.face_type[tmp] = (sbyte)(int.Parse(menustr.Substring(i+3, 2)));
								app.mouth_type[tmp] = (sbyte)(int.Parse(menustr.Substring(i+5, 2)));
							}

							if(m > 3)
							{
								// Positions 7 and up use slot m - 7 with tere_type 2 and split
								// each two-digit value into tens and units. Example: %l8120345
								// gives slot 1, face 3 with sub 0, mouth 5 with sub 4.
								if(m >= 7)
								{
									m = m - 7;
									app.tere_type[m] = 2;
									app.face_sub_type[m] = (sbyte)(app.face_type[m] / 10);
									app.mouth_sub_type[m] = (sbyte)(app.mouth_type[m] / 10);

									app.face_type[m] = (sbyte)(app.face_type[m] % 10);
									app.mouth_type[m] = (sbyte)(app.mouth_type[m] % 10);
								}
								else 
								{
									m = m - 4;
									app.tere_type[m] = 1;
								}
							}

							if((m == 3) || (app.bupOldNum[m] != o))
							{
								// 0=立ち絵
								// 3=右上全体立ち絵
								bup_set(app, o, m);
							}
							else
							{
								app.cptDrw |= 0x201;
								if((app.bupOldNum[m] != 0) && (app.bupOldNum[m] < 11))
								{
									app.bup_active_pos = (short)m;
								}
							}
						}
					}
					// Six more characters plus the loop's step consume all seven digits.
					i += 6;
					break;
				// Effect code; it makes the method return 1 even in a drawing pass. It takes
				// either five numbers in parentheses or nine fixed digits split 1, 2, 2, 2, 2.
				case 'E':
					ret = 1;
					chr3 = tmp_str[i];
					// No effect is running: the arguments go to efe_set in a state pass.
					if(app.efe_draw_flg == 0)
					{
						if(chr3 == '(')
						{
							app.str_num_idx = i + 1;

							n = str_num_get(app, menustr, app.str_num_idx, ",)");
							m = str_num_get(app, menustr, app.str_num_idx, ",)");
							tmp = str_num_get(app, menustr, app.str_num_idx, ",)");
							num = str_num_get(app, menustr, app.str_num_idx, ",)");
							num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
							i = app.str_num_idx - 1;

							if(put_cnt >= 0xfffe)
							{
								efe_set(app, n, m, tmp, num, num2);
							}
						}
						else
						{
							if(put_cnt >= 0xfffe)
							{
								m = Int32.Parse(menustr.Substring(i, 1));
								efe_set(app,
										m, 
										Int32.Parse(menustr.Substring(i+1, 2)),
										Int32.Parse(menustr.Substring(i+3, 2)),
										Int32.Parse(menustr.Substring(i+5, 2)),
										Int32.Parse(menustr.Substring(i+7, 2)));
							}
							// Eight more characters plus the loop's step skip the nine digits.
							i += 8;
						}

						if(put_cnt >= 0xfffe)
						{
							// After an effect is set, a next background of 99 becomes 0 and 9 is
							// replaced by scr_hensu[1090].
							if(app.efe_draw_next_bg == 99)
							{
								app.efe_draw_next_bg = 0;
							}
							else if(app.efe_draw_next_bg == 9)
							{
								app.efe_draw_next_bg = app.scr_hensu[1090];
							}
						}
					}
					else
					{
						// An effect is already running: a state pass steps it with disp_efe_ctrl
						// until bit 7 of efe_draw_flg is set. When that step sets bit 7 and a key
						// wait is pending, the wait is moved to state 2.
						if((put_cnt >= 0xfffe) && ((app.efe_draw_flg & 128) == 0))
						{
							disp_efe_ctrl(app);
							if((((app.efe_draw_flg & 128) != 0)) && (app.efe_draw_key_wait != 0))
							{
								app.efe_draw_key_wait = 2;
							}
						}
						// The arguments are not used again; the parenthesised form is passed over
						// with a single read whose only delimiter is ')'.
						if(chr3 == '(')
						{
							app.str_num_idx = i + 1;
							n = str_num_get(app, menustr, app.str_num_idx, ")");
							i = app.str_num_idx - 1;
						}
						else
						{
							i += 8;
						}
					}
					break;
				// Sound request: one digit for the channel and two for the number (kept in imgNo).
				// Channel 0 uses scr_bgm_req_flg and the others share scr_snd_req_flg, so each
				// kind is requested at most once while its flag stays set.
				case 'M':
					if(put_cnt >= 0xfffe)
					{
						m = Int32.Parse(menustr.Substring(i, 1));
						imgNo = Int32.Parse(menustr.Substring(i+1, 2));

						if(m == 0)
						{
							if(app.scr_bgm_req_flg == 0)
							{
								scr_snd_req(app, m, imgNo) ;
								app.scr_bgm_req_flg = 1;
							}
						}
						else if(app.scr_snd_req_flg == 0)
						{
							scr_snd_req(app, m, imgNo);
							app.scr_snd_req_flg = 1;
						}
					}
					i += 2;
					break;
				// Three-digit name window code. Nothing changes when the code equals the current
				// one.
				case 'N':
					if(put_cnt >= 0xfffe)
					{
						m = Int32.Parse(menustr.Substring(i, 3));
						// Example: %N012 stores 12 in name_win_idx and makes 7 the active number;
						// codes below 10 become the active number; 999 sets it to -1 and leaves
						// name_win_idx untouched.
						if(app.name_win_cod != m)
						{
							app.name_win_cod = (short)m;
							if(app.name_win_cod != 999)
							{
								app.name_win_idx = app.name_win_cod;
								if(app.name_win_cod < 10)
								{
									app.bup_active_num = (short)app.name_win_cod;
								}
								else
								{
									app.bup_active_num = 7;
								}
							}
							else
							{
								app.bup_active_num = -1;
							}
						}
					}
					i += 2;
					break;
				// Item code with (category, index[, count]). The item number is
				// item_base_tbl[category] + index, and the count defaults to 1.
				case 'i':
					chr3 = tmp_str[i];
					if(chr3 == '(')
					{
						app.str_num_idx = i + 1;

						num3 = str_num_get(app, menustr, app.str_num_idx, ",)");
						m = str_num_get(app, menustr, app.str_num_idx, ",)");
						tmp = 1;

						// str_end_cod holds the delimiter the last read stopped on; anything but
						// ')' means a third argument follows.
						if(app.str_end_cod != ')')
						{
							tmp = str_num_get(app, menustr, app.str_num_idx, ",)");
							// A count of 9999 for item 321 is replaced by scr_hensu[154].
							if(tmp == 9999)
							{
								if((item_base_tbl[num3] + m) == 321)
								{
									tmp = app.scr_hensu[154];
								}
							}
						}
						i = app.str_num_idx - 1;

						// Applies once per occurrence through item_set_flg and item_set_cnt: sets
						// the icon, uses color 10 + category, and stores item_chk's result in
						// scr_flg[1]. item_chk gets 1 here and 0 for %I.
						if((put_cnt >= 0xfffe) && ((app.item_set_flg & (1 << app.item_set_cnt)) == 0))
						{
							app.item_col_idx2 = item_icon_ptn_get(app, (item_base_tbl[num3] + m));
							app.item_col_idx = (10 + num3);
							app.item_chk_cnt = tmp;

							app.scr_flg[1] = (sbyte)item_chk(app, (item_base_tbl[num3] + m), 1);

							app.item_set_flg |= (1 << (app.item_set_cnt & 0x1f));
							app.item_set_cnt++;
						}
					}
					else
					{
						// Short form: a two-digit item number. The digits are read only in a state
						// pass but always skipped.
						if((put_cnt >= 0xfffe) && ((app.item_set_flg & (1 << app.item_set_cnt)) == 0))
						{
							m = Int32.Parse(menustr.Substring(i, 2));
							app.scr_flg[1] = (sbyte)item_chk(app, m, 1);

							app.item_set_flg |= (1 << (app.item_set_cnt & 0x1f));
							app.item_set_cnt++;
						}

						++i;
					}
					break;
				// Same layout as %i, but item_chk is called with 0 and the guard uses item_clr_flg
				// and item_clr_cnt; the count has no 9999 special case.
				case 'I':
					chr3 = tmp_str[i];
					if(chr3 == '(')
					{
						app.str_num_idx = i + 1;

						num3 = str_num_get(app, menustr, app.str_num_idx, ",)");
						m = str_num_get(app, menustr, app.str_num_idx, ",)");
						tmp = 1;

						if(app.str_end_cod != ')')
						{
							tmp = str_num_get(app, menustr, app.str_num_idx, ",)");
						}
						i = app.str_num_idx - 1;

						if((put_cnt >= 0xfffe) && ((app.item_clr_flg & (1 << app.item_clr_cnt)) == 0))
						{
							app.item_col_idx2 = item_icon_ptn_get(app, (item_base_tbl[num3] + m));
							app.item_col_idx = (10 + num3);
							app.item_chk_cnt = tmp;

							app.scr_flg[1] = (sbyte)item_chk(app, (item_base_tbl[num3] + m), 0);

							app.item_clr_flg |= (1 << (app.item_clr_cnt & 0x1f));
							app.item_clr_cnt++;
						}
					}
					else
					{
						if(put_cnt >= 0xfffe)
						{
							m = Int32.Parse(menustr.Substring(i, 2));

							if((app.item_clr_flg & (1 << app.item_clr_cnt)) == 0)
							{
								app.scr_flg[1] = (sbyte)item_chk(app, m, 0);

								app.item_clr_flg |= (1 << (app.item_clr_cnt & 0x1f));
								app.item_clr_cnt++;
							}
						}
						++i;
					}
					break;
				// Conditional jump. Conditions joined by '&' are tested, ':' starts the target
				// list, and '#' starts another condition group. tmp becomes 1 as soon as any
				// condition in the group fails, so it ends as 0 when all held.
				case 'j':
					app.str_num_idx = i + 1;
					app.str_end_cod = '\0';

					n = o = tmp = l = 0;

					// Evaluated only in a state pass and only while no branch has been chosen,
					// i.e. msg_if_jyoken is -1.
					if((put_cnt >= 0xfffe) && (app.msg_if_jyoken == -1))
					{
						app.msg_if_jmp_cnt = 0;

						while(app.str_end_cod != ')')
						{
							// l is 0 while reading conditions and 1 while reading targets.
							if(l == 0)
							{
								msg_cmd_get(app, menustr, app.str_num_idx, "&:,)");

								if(app.msg_num_cnt > 0)
								{
									// Each test sets tmp when its condition does not hold: FON
									// fails when bit 0 of the flag is clear, FOF when it is set,
									// FEQ when the flag differs from the value.
									if(app.msg_cmd_str == "FON")
									{
										if((app.scr_flg[app.msg_num[0]] & 0x1) == 0)
										{
											tmp = 1;
										}
									}
									else if(app.msg_cmd_str == "FOF")
									{
										if((app.scr_flg[app.msg_num[0]] & 0x1) != 0)
										{
											tmp = 1;
										}
									}
									else if(app.msg_cmd_str == "FEQ")
									{
										if(app.scr_flg[app.msg_num[0]] != app.msg_num[1])
										{
											tmp = 1;
										}
									}
									else if(app.msg_cmd_str == "FDE")
									{
										// FDE fails when the flag is below the value, so it holds
										// for greater or equal.
										if(app.scr_flg[app.msg_num[0]] < app.msg_num[1])
										{
											tmp = 1;
										}
									}
									else if(app.msg_cmd_str == "FSE")
									{
										// FSE fails when the flag is above the value, so it holds
										// for less or equal.
										if(app.scr_flg[app.msg_num[0]] > app.msg_num[1])
										{
											tmp = 1;
										}
									}
									else if(app.msg_cmd_str == "HEQ")
									{
										// The H tests refresh the variable through hen_calc_chk
										// before comparing hensu_chk_data_get's result; HNE fails
										// when the values are equal.
										hen_calc_chk(app, app.msg_num[0]);
										if(hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) != app.msg_num[1])
										{
											tmp = 1;
										}
									}
									else if(app.msg_cmd_str == "HNE")
									{
										hen_calc_chk(app, app.msg_num[0]);
										if(hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) == app.msg_num[1])
										{
											tmp = 1;
										}
									}		
									else if(app.msg_cmd_str == "HDE")
									{
										hen_calc_chk(app, app.msg_num[0]);
										if(hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) < app.msg_num[1])
										{
											tmp = 1;
										}
									}
									else if(app.msg_cmd_str == "HSE")
									{
										hen_calc_chk(app, app.msg_num[0]);
										if(hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) > app.msg_num[1])
										{
											tmp = 1;
										}
									}		
									else if(app.msg_cmd_str == "HBIT")
									{
										hen_calc_chk(app, app.msg_num[0]);
										// HBIT fails when the given bit of the multi-word value is
										// clear; the bit argument is passed plus one.
										if(sint_bit_get(app, app.scr_hensu, app.msg_num[0], app.msg_num[1], (app.msg_num[2] + 1)) == 0)
										{
											tmp = 1;
										}
									}
									else if(app.msg_cmd_str == "IEQ2")
									{
										// i is borrowed as scratch here; it is restored from the
										// cursor once the whole list has been read.
										i = app.msg_num[0];
										num3 = (item_base_tbl[i] + app.msg_num[1]);
										if(get_have_item_num(app, (short)num3, 0) != app.msg_num[2])
										{
											tmp = 1;
										}
									}
									else if(app.msg_cmd_str == "IDE2")
									{
										i = app.msg_num[0];
										num3 = (item_base_tbl[i] + app.msg_num[1]);
										if(get_have_item_num(app, (short)num3, 0) < app.msg_num[2])
										{
											tmp = 1;
										}
									}
									else if(app.msg_cmd_str == "ISE2")
									{
										i = app.msg_num[0];
										num3 = (item_base_tbl[i] + app.msg_num[1]);
										if(get_have_item_num(app, (short)num3, 0) > app.msg_num[2])
										{
											tmp = 1;
										}
									}
									else if(app.msg_cmd_str == "IEQ")
									{
										i = app.msg_num[0];
										// The IEQ, IDE and ISE tests read a count from scr_flg:
										// item numbers below 295 use 660 + item, the rest 600 +
										// item - 295. Example: item 10 reads scr_flg[670], item
										// 300 reads scr_flg[605]; only the low 8 bits are
										// compared.
										if((item_base_tbl[i] + app.msg_num[1]) < 295)
										{
											num3 = (660 + item_base_tbl[i] + app.msg_num[1]);
										}
										else
										{
											num3 = (600 + item_base_tbl[i] + app.msg_num[1] - 295);
										}

										if((app.scr_flg[num3] & 0xff) != app.msg_num[2])
										{
											tmp = 1;
										}
									}
									else if(app.msg_cmd_str == "IDE")
									{
										i = app.msg_num[0];
										if(((item_base_tbl[i] + app.msg_num[1])) < 295)
										{
											num3 = (660 + item_base_tbl[i] + app.msg_num[1]);
										}
										else
										{
											num3 = (600 + item_base_tbl[i] + app.msg_num[1] - 295);
										}

										if((app.scr_flg[num3] & 0xff) < app.msg_num[2])
										{
											tmp = 1;
										}
									}
									else if(app.msg_cmd_str == "ISE")
									{
										i = app.msg_num[0];
										if((item_base_tbl[i] + app.msg_num[1]) < 295)
										{
											num3 = (660 + item_base_tbl[i] + app.msg_num[1]);
										}
										else
										{
											num3 = (600 + item_base_tbl[i] + app.msg_num[1] - 295);
										}

										if((app.scr_flg[num3] & 0xff) > app.msg_num[2])
										{
											tmp = 1;
										}
									}
									else if(app.msg_cmd_str == "GEQ")
									{
										// The G tests compare the two-word value at scr_hensu[308]
										// with the first number.
										if(sint_get(app, app.scr_hensu, 308) != app.msg_num[0])
										{
											tmp = 1;
										}
									}
									else if(app.msg_cmd_str == "GDE")
									{
										if(sint_get(app, app.scr_hensu, 308) < app.msg_num[0])
										{
											tmp = 1;
										}
									}
									else if(app.msg_cmd_str == "GSE")
									{
										if(sint_get(app, app.scr_hensu, 308) > app.msg_num[0])
										{
											tmp = 1;
										}
									}
									else if(app.msg_cmd_str == "SKLCHK")
									{
										// SKLCHK fails when the skill bit is clear in the block of
										// skl_para_num_i words for that character, starting at
										// 602.
										if(sint_bit_get(app, app.scr_hensu, 602 + (app.msg_num[0] * skl_para_num_i), skl_para_num_i, app.msg_num[1] + 1) == 0)
										{
											tmp = 1;
										}
									}

									// ':' ends the condition group and switches to reading
									// targets.
									if(app.str_end_cod == ':')
									{
										l = 1;
									}
								}
							}
							else
							{
								// A target written with a leading quote is marked 1 in
								// msg_if_jmp_lavel_adr.
								app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 0;
								if(menustr[app.str_num_idx] == '\'')
								{
									app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 1;
								}

								// A bare label jumps within the current map; a ',' after the first
								// number switches to the long form map, x, y, direction, label,
								// with unused parts left at -1.
								n = app.scr_hensu[299];
								o = str_num_get(app, menustr, app.str_num_idx, "#:,)");

								num = num2 = num3 = -1;

								if(app.str_end_cod == ',')
								{
									n = o;
									num = str_num_get(app, menustr, app.str_num_idx, ",)");
									num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
									num3 = str_num_get(app, menustr, app.str_num_idx, ",)");
									o = str_num_get(app, menustr, app.str_num_idx, "#:,)");
								}

								app.msg_if_jmp_map[app.msg_if_jmp_cnt] = n;
								app.msg_if_jmp_lavel[app.msg_if_jmp_cnt] = o;
								app.msg_if_jmp_x[app.msg_if_jmp_cnt] = num;
								app.msg_if_jmp_y[app.msg_if_jmp_cnt] = num2;
								app.msg_if_jmp_muki[app.msg_if_jmp_cnt] = num3;
								app.msg_if_jmp_cnt++;

								// '#' closes a group. If its conditions held and the first
								// target's label is nonzero, the rest of the list is skipped and
								// only that target kept; otherwise the targets are dropped and
								// reading starts again with the next group.
								if(app.str_end_cod == '#')
								{
									if(tmp == 0)
									{
										if(app.msg_if_jmp_lavel[tmp] != 0)
										{
											str_num_get(app, menustr, app.str_num_idx, ")");
											app.msg_if_jmp_cnt = 1;
										}
										else
										{
											o = n = tmp = l = 0;
											app.msg_if_jmp_cnt = 0;
										}
									}
									else
									{
										o = n = tmp = l = 0;
										app.msg_if_jmp_cnt = 0;
									}
								}
							}
						}

						// tmp then indexes the target to take: 0 when the conditions held, 1 when
						// they failed. Example: j(FON5:10:20) keeps labels 10 and 20 and chooses
						// 10 if bit 0 of scr_flg[5] is set, else 20. A chosen label of 0 drops all
						// targets instead.
						if(tmp < app.msg_if_jmp_cnt)
						{
							if(app.msg_if_jmp_lavel[tmp] != 0)
							{
								app.msg_if_jyoken = tmp;
							}
							else 
							{
								app.msg_if_jmp_cnt = 0;
							}
						}
					}
					else
					{
						// Outside an evaluating pass the argument list is only skipped.
						str_num_get(app, menustr, app.str_num_idx, ")");
					}
					// Restores i from the cursor, which also undoes the scratch use of i in the
					// item tests.
					i = app.str_num_idx - 1;
					break;
				// Argument 0 or 2 runs fairy_init and sets scr_flg[80] when get_party_sub_chr is
				// positive; 2 also seeds the first log entry with the player's facing and distance
				// 0xff. Any other value sets fairy_end_flg when scr_flg[80] is set.
				case 'z':
					chr3 = tmp_str[i];
					if(chr3 == '(')
					{
						app.str_num_idx = i + 1;

						m = str_num_get(app, menustr, app.str_num_idx, ",)");
						if(put_cnt >= 0xfffe)
						{
							if((m != 0) && (m != 2))
							{
								if(app.scr_flg[80] != 0)
								{
									app.fairy_end_flg = 1;
								}
							}
							else
							{
								fairy_init(app);
								if(m == 2)
								{
									app.fairy_vec_log[0] = app.gchr_muki[app.plyIdx];
									app.fairy_vec_dis[0] = 0xff;
								}

								if(get_party_sub_chr(app) > 0)
								{
									app.scr_flg[80] = 1;
								}
							}
						}

						i = app.str_num_idx - 1;
					}
					break;
				// Unconditional jump. A leading quote gives msg_jmp_flg 3, otherwise R gives 2 and
				// J gives 1.
				case 'J':
				case 'R':
					chr3 = tmp_str[i];
					if(chr3 == '(')
					{
						o = 0;
						app.str_num_idx = i + 1;
						n = app.scr_hensu[299];

						if(menustr[app.str_num_idx] == '\'')
						{
							o = 1;
						}

						m = str_num_get(app, menustr, app.str_num_idx, ",)");

						tmp = -1;
						num = tmp;
						num2 = tmp;
						num3 = tmp;

						// As in %j, a ',' after the first number means the long form map, x, y,
						// direction, label; the short form keeps the current map from
						// scr_hensu[299] and -1 positions.
						if(app.str_end_cod == ',')
						{
							n = m;
							num = str_num_get(app, menustr, app.str_num_idx, ",)");
							num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
							num3 = str_num_get(app, menustr, app.str_num_idx, ",)");
							m = str_num_get(app, menustr, app.str_num_idx, ",)");
						}
						i = app.str_num_idx - 1;

						// Only the first jump is kept: later ones are ignored while msg_jmp_flg is
						// nonzero.
						if((put_cnt >= 0xfffe) && (app.msg_jmp_flg == 0))
						{
							if(o != 0)
							{
								app.msg_jmp_flg = 3;
							}
							else if(chr == 'R')
							{
								app.msg_jmp_flg = 2;
							}
							else
							{
								app.msg_jmp_flg = 1;
							}

							app.msg_jmp_lavel = m;

							app.msg_jmp_map = n;
							app.msg_jmp_x = num;
							app.msg_jmp_y = num2;
							app.msg_jmp_muki = num3;
						}
					}
					break;
				// Command list: each entry is a name with numbers read by msg_cmd_get up to ',' or
				// ')'. Names are parsed in every pass but act only in a state pass.
				case 'c':
					app.str_num_idx = i + 1;
					app.str_end_cod = '\0';

					while(app.str_end_cod != ')')
					{
						msg_cmd_get(app, menustr, app.str_num_idx, ",)");

						if((put_cnt >= 0xfffe) && (app.msg_num_cnt > 0))
						{
							// Applies once while scr_yad_flg is 0. Party slots live at
							// scr_hensu[7901 + i], negative when empty.
							if(app.msg_cmd_str == "YAD")
							{
								if(app.scr_yad_flg == 0)
								{
									// With no numbers after the name, every party member is
									// processed; otherwise only the listed characters.
									if(app.msg_num_cnt == 1)
									{
										for(i = 0; i < MAX_PARTY_NUM; i++)
										{
											b = app.scr_hensu[7901+i];
											if(b >= 0)
											{
												// Each character's record is 130 words starting at
												// 4001; example: character 2 starts at 4261.
												l = 4001 + (b * 130);
												app.scr_hensu[l+13] &= unchecked((sbyte)0x4000);

												// Stores chr_para_get's parameter 8 across record
												// words 14 and 15 and parameter 9 in word 18.
												sint_set2(app, app.scr_hensu, (l + 14), (l + 14 + 1), chr_para_get(app, b, 8));
												app.scr_hensu[l+18] = (short)chr_para_get(app, b, 9);
											}
										}
									}
									else
									{
										for(o = 1; o < app.msg_num_cnt; o++)
										{
											for(i = 0; i < MAX_PARTY_NUM; i++)
											{
												b = app.scr_hensu[7901+i];
												if((b >= 0) && (b == app.msg_num[o]))
												{
													l = 4001 + (b * 130);
													app.scr_hensu[l+13] &= unchecked((sbyte)0x4000);

													sint_set2(app, app.scr_hensu, (l + 14), (l + 14 + 1), chr_para_get(app, b, 8));
													app.scr_hensu[l+18] = (short)chr_para_get(app, b, 9);
												}
											}
										}
									}
									app.scr_yad_flg = 1;
								}
							}
							else if(app.msg_cmd_str == "CSTC")
							{
								// Clears scr_hensu[864 + i] for the first of the six slots at 269
								// holding the given character.
								for(i = 0; i < 6; i++)
								{
									if(app.scr_hensu[269+i] == app.msg_num[0])
									{
										app.scr_hensu[864 + i] = 0;

										break;
									}
								}
							}
							else if(app.msg_cmd_str == "COF")
							{
								// Removes the character from the six-slot list at 269 by shifting
								// later entries left and writing -1 into the last slot. Example:
								// 3,5,1,-1,-1,-1 without 5 becomes 3,1,-1,-1,-1,-1.
								for(i = 0; i < 6; i++)
								{
									if(app.scr_hensu[269+i] == app.msg_num[0])
									{
										break;
									}
								}

								if(i < 6)
								{
									for(b = i; b < 5; b++)
									{
										app.scr_hensu[269+b] = app.scr_hensu[269 + b + 1];
									}
									app.scr_hensu[269+b] = -1;

									// Counts how many remaining members have a two-word value at
									// most 0; the scan stops at the first empty slot, leaving i as
									// the member count.
									b = 0;
									for(i = 0; i < 6; i++)
									{
										if(app.scr_hensu[269+i] < 0)
										{
											break;
										}

										if(sint_get2(app, app.scr_hensu, (394 + app.scr_hensu[269+i]), (1115 + app.scr_hensu[269+i])) <= 0)
										{
											++b;
										}
									}

									// When every remaining member is at 0 or below, the first one
									// is set to 1.
									if(i == b)
									{
										sint_set2(app, app.scr_hensu, (394 + app.scr_hensu[269]), (1115 + app.scr_hensu[269]), 1);
									}
								}
							}
							else if(app.msg_cmd_str == "CON")
							{
								// Scans for the character or a free slot; finding the character
								// sets i to 6 so nothing is added, and a full list also ends with
								// i at 6.
								for(i = 0; i < 6; i++)
								{
									if(app.scr_hensu[269+i] == app.msg_num[0])
									{
										i = 6;
										break;
									}
									if(app.scr_hensu[269+i] < 0)
									{
										break;
									}
								}

								// The character goes into the first free slot found.
								if(i < 6)
								{
									int[] tbl_equ = new int[3] { 514, 522, 530 };
									app.scr_hensu[269+i] = (short)app.msg_num[0];

									i = 0;
									// For each of the three tables at 514, 522 and 530, an item
									// held more than 99 times is passed to item_chk with 0.
									for(; i < tbl_equ.Length; i++)
									{
										if((app.scr_hensu[tbl_equ[i] + app.msg_num[0]] >= 0) && (get_have_item_num(app, app.scr_hensu[tbl_equ[i] + app.msg_num[0]], 0) > 99))
										{
											item_chk(app, app.scr_hensu[tbl_equ[i] + app.msg_num[0]], 0);
										}
									}
								}
							}
							else if(app.msg_cmd_str == "PSAV")
							{
								// Argument 0 copies the six party slots into scr_flg[27..32] and
								// each member's scr_hensu[538 + member] into scr_flg[42..47], plus
								// scr_hensu[1000] into 1072; argument 1 copies them back. The
								// copies are stored as sbyte.
								if(app.msg_num[0] == 0)
								{
									for(i = 0; i < 6; i++)
									{
										app.scr_flg[27+i] = (sbyte)app.scr_hensu[269+i];
										if(app.scr_hensu[269+i] >= 0)
										{
											app.scr_flg[42+i] = (sbyte)app.scr_hensu[538 + app.scr_hensu[269+i]];
										}
									}

									app.scr_hensu[1072] = app.scr_hensu[1000];
								}
								else if(app.msg_num[0] == 1)
								{
									for(i = 0; i < 6; i++)
									{
										app.scr_hensu[269+i] = app.scr_flg[27+i];
										if(app.scr_hensu[269+i] >= 0)
										{
											app.scr_hensu[538 + app.scr_hensu[269+i]] = app.scr_flg[42+i];
										}
									}

									app.scr_hensu[1000] = app.scr_hensu[1072];
								}
							}
							else if(app.msg_cmd_str == "CSET")
							{
								// Numbers below MAX_USE_CHAR choose that character's pattern;
								// larger ones restore the current player's pattern and clear
								// scr_flg[1437].
								if(app.msg_num[0] < MAX_USE_CHAR)
								{
									app.image_ptn[1] = get_ply_ptn(app, app.msg_num[0]);

									if(app.msg_num[0] < 3)	// 借り
									{
										app.scr_flg[1437] = 1;
									}
									else if(app.msg_num[0] >= 8)	// 旅団祈り子
									{
										app.scr_flg[1437] = 32;
									}
									else	// 仲間一覧
									{
										num = 4001 + app.msg_num[0] * 130;
										app.scr_flg[1437] = (sbyte)(1 + ptn_img_tbl[app.scr_hensu[num+108]*3 + (((app.scr_hensu[num+7]*MAP_OFS*2) + (app.scr_hensu[num+107]*MAP_OFS)) / 176)]);
									}
								}
								else
								{
									app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[7931 + app.scr_hensu[7943]*4]);
									app.scr_flg[1437] = 0;
								}
							}
							else if(app.msg_cmd_str == "VLOCK")
							{
								// Acts only when scr_flg[56] differs from the argument: 0 becomes
								// 1 and the view is pinned to the current scroll position, any
								// other value becomes 0.
								if(app.scr_flg[56] != (sbyte)app.msg_num[0])
								{
									if(app.scr_flg[56] == 0)
									{
										app.scr_flg[56] = 1;
										app.view_x = app.view_object_x = app.scr_x;
										app.view_y = app.view_object_y = app.scr_y;
									}
									else
									{
										app.scr_flg[56] = 0;
									}
								}
							}
							else if(app.msg_cmd_str == "VCHAR")
							{
								// Second number picks the view slot o (default 0). Nothing happens
								// if that slot already follows the character.
								o = 0;
								if(app.msg_num_cnt >= 2)
								{
									o = app.msg_num[1];
								}

								// Centers the stop area on the character, stores the resulting
								// scroll and mini-map scroll for slot o and records the character,
								// then refreshes slot 0's scroll limits.
								if(app.scr_hensu[291+o] != (short)app.msg_num[0])
								{
									n = app.msg_num[0]; 
									map_stop_set(app, app.gchr_x[n], app.gchr_y[n]);
									scroll_base_pos_get(app, app.gchr_x[n], app.gchr_y[n]);
									app.v2_scr_x[o] = app.scr_x;
									app.v2_scr_y[o] = app.scr_y;
									app.v2_mini_scr_x[o] = app.mini_scr_x;
									app.v2_mini_scr_y[o] = app.mini_scr_y;

									app.scr_hensu[291+o] = (short)n;
									v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
								}
							}
							else if(app.msg_cmd_str == "LSET")
							{
								// Sets word 9 of a character record for characters below 8. The
								// second number picks the mode and the third is its argument.
								if(app.msg_num[0] < 8)
								{
									n = app.msg_num[2];
									// Mode 0 finds the highest value among the party. Example:
									// target 10, party highest 15, argument 2 gives 17, clamped to
									// 98; if no member is higher than the target, or the sum is
									// not above it, n becomes -1.
									if(app.msg_num[1] == 0)
									{
										o = app.scr_hensu[4001 + app.msg_num[0] * 130 + 9];
										for(i = 0; i < MAX_PARTY_NUM; i++)
										{
											if((app.scr_hensu[7901+i] >= 0) && (o < app.scr_hensu[4001 + app.scr_hensu[7901+i] * 130 + 9]))
											{
												o = app.scr_hensu[4001 + app.scr_hensu[7901+i] * 130 + 9];
											}
										}

										if(o > app.scr_hensu[4001 + app.msg_num[0] * 130 + 9])
										{
											o = o + n;
											if(o <= app.scr_hensu[4001 + app.msg_num[0] * 130 + 9]) 
											{
												o = -1;
											}
											else if(o >= 98)
											{
												o = 98;
											}
											n = o;
										}
										else
										{
											n = -1;
										}
									}
									else if(app.msg_num[1] == 1)
									{
										// Mode 1 copies the value from character n, unless that is
										// lower than the target's.
										n = app.scr_hensu[4001 + n * 130 + 9];
										if(n < app.scr_hensu[4001 + app.msg_num[0] * 130 + 9])
										{
											n = -1;
										}
									}
									else
									{
										// Other modes use the argument minus one, unless that is
										// lower than the target's.
										--n;
										if(n < app.scr_hensu[4001 + app.msg_num[0] * 130 + 9])
										{
											n = -1;
										}
									}

									// A result of -1 means no change; otherwise the value is
									// written and lvup_dat_set refreshes the record.
									if(n >= 0)
									{
										app.scr_hensu[4001 + app.msg_num[0] * 130 + 9] = (short)n;

										lvup_dat_set(app, app.msg_num[0], 2);

										i = 0;
										for(; i < MAX_PARTY_NUM; i++)
										{
											if(app.scr_hensu[7901+i] == app.msg_num[0])
											{
												break;
											}
										}
									}
								}
							}
							else if(app.msg_cmd_str == "YDPLT")
							{
								app.yad_plate_flg = (sbyte)app.msg_num[0];
							}
							else if(app.msg_cmd_str == "MWIN")
							{
								if(app.scr_msg_disp_up_flg != app.msg_num[0])
								{
									app.scr_msg_disp_up_flg = (sbyte)app.msg_num[0];
								}
							}
							else if(app.msg_cmd_str == "MBIT")
							{
								// Sets the given bit in the three-word bitfield at scr_hensu[312];
								// MBITCLR clears it.
								sint_bit_set(app, app.scr_hensu, 312, 3, app.msg_num[0], 1);
							}
							else if(app.msg_cmd_str == "CLRSAV")
							{
								// Snapshots 2000 flags and 8000 variables into mem_flg and
								// mem_hensu, once while mes_clear_save_flg is 0, then edits the
								// copy only.
								if(app.mes_clear_save_flg == 0)
								{
									for(i = 0; i < 2000; i++)
									{
										app.mem_flg[i] = app.scr_flg[i];
									}
									for(i = 0; i < 8000; i++)
									{
										app.mem_hensu[i] = app.scr_hensu[i];
									}

									// For each of four characters the three two-word values at
									// 402, 546 and 722 are summed into the pair at 394/1115, and
									// the three single words at 418, 554 and 730 into 410.
									for(i = 0; i < 4; i++)
									{
										sint_set2(app, app.mem_hensu, (394 + i), (1115 + i), sint_get2(app, app.mem_hensu, (402 + i), (1123 + i)) + sint_get2(app, app.mem_hensu, (546 + i), (1131 + i)) + sint_get2(app, app.mem_hensu, (722 + i), (1139 + i)));

										app.mem_hensu[410 + i] = (short)(app.mem_hensu[418 + i] + app.mem_hensu[554 + i] + app.mem_hensu[730 + i]);

										app.mem_hensu[864 + i] &= unchecked((sbyte)0x4000);
									}

									// 時間
									app.mem_hensu[3] = 0;
									app.mem_hensu[0] = 0;
									app.mem_hensu[2] = 0;

									app.mem_flg[22] = 0;

									// 画面位置
									app.mem_hensu[10] = app.mem_hensu[11] = 200;

									// 画面位置(物理座標)
									app.mem_hensu[7] = 1;
									//ものすごく強引だけど。とりあえずブラウザ版城城塞スタート時マチでゲームスタートすると
									//背景座標が城塞スタート地点へ飛んで行くバグがあるので、画面位置(物理座標)は
									//0はだめ。デフォルトに戻してやる。
									//城stマチでゲームスタートを選択して死んだ後、城stで生き返ったとき物理座標は飛んで行く。
									app.mem_hensu[294] = 6400;
									app.mem_hensu[295] = 4032;
									app.mem_hensu[1110] = 1;

									// 小地図
									app.mem_hensu[90] = 1;

									app.mes_clear_save_flg = 1;
								}
							}
							else if(app.msg_cmd_str == "TKSAV")
							{
								// Same snapshot as CLRSAV without the summing step and with other
								// position values; it shares the mes_clear_save_flg guard, so only
								// one of the two runs while that flag is set.
								if(app.mes_clear_save_flg == 0)
								{
									for(i = 0; i < 2000; i++)
									{
										app.mem_flg[i] = app.scr_flg[i];
									}
									for(i = 0; i < 8000; i++)
									{
										app.mem_hensu[i] = app.scr_hensu[i];
									}
									// 時間
									app.mem_hensu[3] = 0;
									app.mem_hensu[0] = 0;
									app.mem_hensu[2] = 0;

									app.mem_flg[22] = 0;

									// 画面位置
									app.mem_hensu[10] = app.mem_hensu[11] = 200;

									// 画面位置(物理座標)
									app.mem_hensu[7] = 1;
									//ものすごく強引だけど。とりあえずブラウザ版城城塞スタート時マチでゲームスタートすると
									//背景座標が城塞スタート地点へ飛んで行くバグがあるので、画面位置(物理座標)は
									//0はだめ。デフォルトに戻してやる。
									//城stマチでゲームスタートを選択して死んだ後、城stで生き返ったとき物理座標は飛んで行く。
									app.mem_hensu[294] = 1728;
									app.mem_hensu[295] = 1472;
									app.mem_hensu[1110] = 0;

									app.mes_clear_save_flg = 1;
								}
							}
							else if(app.msg_cmd_str == "SKLSET")
							{
								// Sets the skill bit only when it is clear.
								if(sint_bit_get(app, app.scr_hensu, 602 + (app.msg_num[0] * skl_para_num_i), skl_para_num_i, app.msg_num[1] + 1) == 0)
								{
									sint_bit_set(app, app.scr_hensu, 602 + (app.msg_num[0] * skl_para_num_i), skl_para_num_i, app.msg_num[1] + 1, 1);
								}
							}
							else if(app.msg_cmd_str == "EQU_SET")
							{
								// Equips or removes an item for characters below 8; the slot
								// number 1, 2, 3 or 8 maps to m 0, 1, 2 or 3, and any other value
								// does nothing.
								tmp = app.msg_num[0];
								if(tmp < 8)
								{
									num4 = app.msg_num[2];
									num5 = app.msg_num[1];

									m = -1;

									// 元のコードでは、シナリオ文字列の値によっては他の装備品スロットの値が書き換わってしまうバグが存在する。
									// EQU_SET(キャラ番号, 1or2or3or8, 装備品／消す場合は9999)での指定で正しく使用できることを確認したので、
									// 消す場合の指定が8で入ってきた場合のみ、武器の指定と解釈して、処理を書いておく。
									if(num5 == 1)
									{
										m = 0;
									}
									else if(num5 == 2)
									{
										m = 1;
									}
									else if(num5 == 3)
									{
										m = 2;
									}
									// 消す場合
									else if(num5 == 8)
									{
										m = 3;
										num5 = 3;
									}

									// A value of 9999 removes the item in the slot; otherwise the
									// item number is item_base_tbl[slot] + value, with slot 8
									// reading table row 3.
									if(m != -1)
									{
										if(num4 != 9999)
										{
											num4 = item_base_tbl[num5] + app.msg_num[2];
											item_soubi(app, m, -1, tmp, num4, 0);
										}
										else
										{
											item_soubi(app, m, num4, tmp, -1, 0);
										}
									}
								}
							}
							else if(app.msg_cmd_str == "MSG_UP")
							{
								app.scr_msg_up_flg = 1;
							}
							else if(app.msg_cmd_str == "JIN_SET")
							{
								jinkei_set(app, app.msg_num[0]);
							}
							else if(app.msg_cmd_str == "HALF")
							{
								// Acts only when the mode in scr_flg[KEY_DIR_MAX] changes or, for
								// a nonzero mode, when the value at 262 or the alpha in
								// scr_flg[101] differs from the arguments.
								if((app.scr_flg[KEY_DIR_MAX] != app.msg_num[0])
									|| ((app.msg_num_cnt >= 2) && (app.msg_num[0] >= 1) && ((sint_cmp(app, app.scr_hensu, 262, app.msg_num[1]) != 0) || (app.scr_flg[101] != app.msg_num[2])))
									|| ((app.msg_num[0] >= 1) && (sint_cmp(app, app.scr_hensu, 262, app.msg_num[1]) != 0)))
								{
									app.data_FlgHalfDrawAlphaWait = 0;
									app.scr_flg[KEY_DIR_MAX] = (sbyte)app.msg_num[0];
									// A nonzero mode stores the second number at 262; a third
									// number sets the alpha, clamped to 0..100, otherwise mode 1
									// uses 12 and other modes 100.
									if(app.scr_flg[KEY_DIR_MAX] != 0)
									{
										sint_set(app, app.scr_hensu, 262, app.msg_num[1]);

										if(app.msg_num_cnt > 2)
										{
											app.scr_flg[101] = (sbyte)app.msg_num[2];
											if(app.scr_flg[101] < 0)
											{
												app.scr_flg[101] = 0;
											}
											else if(app.scr_flg[101] > 100)
											{
												app.scr_flg[101] = 100;
											}
											app.data_FlgHalfDrawAlphaObj = app.scr_flg[101];
											// With five numbers the alpha fades from the third to
											// the fourth over the fifth's frames in 8.8 fixed
											// point. Example: 20 to 80 over 30 gives Work 5120 and
											// Add (20480 - 5120) / 30 = 512, i.e. 2 per frame.
											if(app.msg_num_cnt > 4)
											{
												app.data_FlgHalfDrawAlphaWork = app.data_FlgHalfDrawAlphaObj << 8;
												app.data_FlgHalfDrawAlphaObj = app.msg_num[3];
												if(app.data_FlgHalfDrawAlphaObj < 0)
												{
													app.data_FlgHalfDrawAlphaObj = 0;
												}
												else if(app.data_FlgHalfDrawAlphaObj > 100)
												{
													app.data_FlgHalfDrawAlphaObj = 100;
												}
												app.data_FlgHalfDrawAlphaAdd = (app.data_FlgHalfDrawAlphaObj << 8) - app.data_FlgHalfDrawAlphaWork;

												app.data_FlgHalfDrawAlphaWait = app.msg_num[4];
												if(app.data_FlgHalfDrawAlphaWait > 0)
												{
													app.data_FlgHalfDrawAlphaAdd /= app.data_FlgHalfDrawAlphaWait;
												}
												else
												{
													app.data_FlgHalfDrawAlphaWait = 0;
												}
											}
										}
										else if(app.scr_flg[KEY_DIR_MAX] == 1)
										{
											app.scr_flg[101] = 12;
										}
										else
										{
											app.scr_flg[101] = 100;
										}
									}
									else if(app.msg_num_cnt > 1)
									{
										// Mode 0 with a second number fades from the current alpha
										// to 0 over that many frames, keeping mode 1 during the
										// fade. Example: alpha 100 over 25 frames gives Work 25600
										// and Add -1024.
										app.data_FlgHalfDrawAlphaWait = app.msg_num[1];
										if(app.data_FlgHalfDrawAlphaWait > 0)
										{
											app.data_FlgHalfDrawAlphaWork = (app.scr_flg[101] & 0xff) << (8);
											app.data_FlgHalfDrawAlphaObj = 0;
											app.data_FlgHalfDrawAlphaAdd = (0 - app.data_FlgHalfDrawAlphaWork) / app.data_FlgHalfDrawAlphaWait;

											app.scr_flg[KEY_DIR_MAX] = 1;
										}
										else
										{
											app.data_FlgHalfDrawAlphaWait = 0;
										}
									}
								}
							}
							else if(app.msg_cmd_str == "WIN_PUT")
							{
								if(app.scr_msg_win_put_flg != app.msg_num[0])
								{
									app.scr_msg_win_put_flg = (sbyte)app.msg_num[0];
								}
							}
							else if(app.msg_cmd_str == "SH_MSG")
							{
								// Turning the shop message on sets not_flip_cnt to 2; while it is
								// on, the message counter jumps to its maximum so the text shows
								// at once.
								if(app.scr_msg_shop_msg_flg != (sbyte)app.msg_num[0])
								{
									app.scr_msg_shop_msg_flg = (sbyte)app.msg_num[0];
									if(app.scr_msg_shop_msg_flg != 0)
									{
										app.not_flip_cnt = 2;
									}
								}

								if(app.scr_msg_shop_msg_flg != 0)
								{
									app.scr_msg_put_cnt = app.scr_msg_cnt_max;
								}
							}
							else if(app.msg_cmd_str == "ENC_LOK")
							{
								// ENC_LOK, TRE_LOK and ESCNUM store their number in scr_hensu
								// 1088, 1089 and 268; ESCNUM's value picks the entry in the %t
								// escape search.
								if(app.scr_hensu[1088] != app.msg_num[0])
								{
									app.scr_hensu[1088] = (short)app.msg_num[0];
								}
							}
							else if(app.msg_cmd_str == "TRE_LOK")
							{
								if(app.scr_hensu[1089] != app.msg_num[0])
								{
									app.scr_hensu[1089] = (short)app.msg_num[0];
								}
							}
							else if(app.msg_cmd_str == "ESCNUM")
							{
								if(app.scr_hensu[268] != app.msg_num[0])
								{
									app.scr_hensu[268] = (short)app.msg_num[0];
								}
							}
							else if(app.msg_cmd_str == "B_OFF")
							{
								// Leaves the ride kind in scr_flg[23] (1, 2 or other) at the
								// player's position, recording that position and facing in the
								// matching variables and ride table, then clears the kind and
								// restores the player pattern.
								if(app.scr_flg[23] != 0)
								{
									switch(app.scr_flg[23])
									{
									case 1:
										app.scr_flg[61] = 1;
										app.scr_flg[25] = app.gchr_muki[app.plyIdx];

										app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx];
										app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx];

										world_flg_ride_map_set(app, app.scr_flg[23], 1);

										world_ride_pos_set(app, 0, 0, app.scr_hensu[253]);
										world_ride_pos_set(app, 0, 1, app.scr_hensu[254]);
										world_ride_pos_set(app, 0, 2, app.scr_flg[25]);
										break;
									case 2:
										app.air_ship_ofy = 0;

										app.scr_flg[58] = 1;
										app.scr_flg[26] = app.gchr_muki[app.plyIdx];

										app.scr_hensu[93] = app.gchr_x[999] = app.gchr_x[app.plyIdx];
										app.scr_hensu[94] = app.gchr_y[999] = app.gchr_y[app.plyIdx];

										world_flg_ride_map_set(app, app.scr_flg[23], 1);

										world_ride_pos_set(app, 1, 0, app.scr_hensu[93]);
										world_ride_pos_set(app, 1, 1, app.scr_hensu[94]);
										world_ride_pos_set(app, 1, 2, app.scr_flg[26]);
										break;
									default:
										app.scr_flg[65] = 1;
										app.scr_flg[17] = 2;

										app.scr_hensu[95] = app.gchr_x[app.plyIdx];
										app.scr_hensu[96] = app.gchr_y[app.plyIdx];
										world_flg_ride_map_set(app, 3, 1);

										world_ride_pos_set(app, 2, 0, app.scr_hensu[95]);
										world_ride_pos_set(app, 2, 1, app.scr_hensu[96]);
										world_ride_pos_set(app, 2, 2, app.scr_flg[17]);
										break;
									}

									app.scr_flg[23] = 0;

									app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[7931 + app.scr_hensu[7943]*4]);

									app.chrMakChk = true;
								}
							}
							else if(app.msg_cmd_str == "FUKI")
							{
								// Sets a balloon for object indices below 180, with type, mode and
								// a move count of 256; guarded per occurrence by mes_fuki_bit and
								// mes_fuki_cnt.
								if((app.mes_fuki_bit & (1 << app.mes_fuki_cnt)) == 0)
								{
									num3 = app.msg_num[0];

									if(num3 < 180)
									{
										app.gchr_fuk[num3] = (sbyte)app.msg_num[1];
										app.gchr_fuk_mode[num3] = (sbyte)app.msg_num[2];
										app.gchr_fuk_move_cnt[num3] = 256;
									}
									app.mes_fuki_bit |= (1 << (app.mes_fuki_cnt & 0x1f));
									app.mes_fuki_cnt++;
								}
							}
							else if(app.msg_cmd_str == "MCKL")
							{
								// Stops the given object's move script when it has one: clears
								// move_aft_eve if it names the object, kills the script, snaps
								// target positions to the current ones and resets height.
								if(app.move_chr_cnt > 0)
								{
									if(move_chr_chk(app, app.msg_num[0]) != -1)
									{
										if(app.move_aft_eve == app.msg_num[0])
										{
											app.move_aft_eve = -1;
										}

										move_chr_kill(app, app.msg_num[0]);

										if(app.gchr_object_x[app.msg_num[0]] != app.gchr_x[app.msg_num[0]])
										{
											app.gchr_object_x[app.msg_num[0]] = app.gchr_x[app.msg_num[0]];
										}
										if(app.gchr_object_y[app.msg_num[0]] != app.gchr_y[app.msg_num[0]])
										{
											app.gchr_object_y[app.msg_num[0]] = app.gchr_y[app.msg_num[0]];
										}
										if(app.gchr_old_z[app.msg_num[0]] != 0)
										{
											app.gchr_old_z[app.msg_num[0]] = 0;
											app.gchr_z[app.msg_num[0]] = 0;
											app.gchr_object_z[app.msg_num[0]] = app.gchr_make_z[app.msg_num[0]];
										}
									}
								}
							}
							else if(app.msg_cmd_str == "MYCS")
							{
								// MYCS registers the object only when it is not registered yet,
								// and MYCC removes it only when it is.
								if(mov_yuka_ctrl_idx_get(app, app.msg_num[0]) == -1)
								{
									mov_yuka_ctrl_chr_set(app, app.msg_num[0]);
								}
							}
							else if(app.msg_cmd_str == "MYCC")
							{
								if(mov_yuka_ctrl_idx_get(app, app.msg_num[0]) != -1)
								{
									mov_yuka_ctrl_chr_clr(app, app.msg_num[0]);
								}
							}
							else if(app.msg_cmd_str == "MSG_F_POS")
							{
								// Values above 240 cancel the balloon position; others become its
								// x position.
								if(app.msg_num[0] > 240)
								{
									app.scr_msg_fuki_cancel_flg = 1;
								}
								else
								{
									app.scr_msg_fuki_cancel_flg = 0;
									app.scr_msg_fuki_pos_x = (short)app.msg_num[0];
								}
							}
							else if(app.msg_cmd_str == "PTRST")
							{
								// Copies the pattern counter of the second object into the first.
								app.gchr_ptn_cnt[app.msg_num[0]] = app.gchr_ptn_cnt[app.msg_num[1]];
							}
							else if(app.msg_cmd_str == "ICH") // 表示切り替え
							{
								num = app.msg_num[0];	//object
								tmp = app.msg_num[1];	//image

								if(app.gchr_image_num[num] != tmp)
								{
									app.gchr_image_num[num] = (short)tmp;
								}
							}
							else if(app.msg_cmd_str == "KP_ADD")
							{
								// Adds to the value at kakin_hensu 0 at most once while
								// mes_kakin_point_flg is 0, caps it at 99999, saves the array and
								// calls kakin_point_update.
								if(app.mes_kakin_point_flg == 0)
								{
									sint_add(app, app.kakin_hensu, 0, app.msg_num[0]);
									if(sint_get(app, app.kakin_hensu, 0) >= 99999)
									{
										sint_set(app, app.kakin_hensu, 0, 99999);
									}
									data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);

									kakin_point_update(app);

									app.mes_kakin_point_flg = 1;
								}
							}
							else if(app.msg_cmd_str == "FRND" || app.msg_cmd_str == "HRND")
							{
								// FRND passes 0 and HRND -1 to flg_hen_rnd_set; a nonzero fourth
								// number also raises chrMakChk. Guarded per occurrence by its own
								// mask and counter.
								if((app.mes_flg_hen_rnd_bit & (1 << app.mes_flg_hen_rnd_cnt)) == 0)
								{
									flg_hen_rnd_set(app, (app.msg_cmd_str == "FRND" ? 0 : -1), app.msg_num[0], app.msg_num[1], app.msg_num[2]);

									if(app.msg_num[3] != 0)
									{
										app.chrMakChk = true;
									}

									app.mes_flg_hen_rnd_bit |= (1 << (app.mes_flg_hen_rnd_cnt & 0x1f));
									app.mes_flg_hen_rnd_cnt++;
								}
							}
							else if(app.msg_cmd_str == "ENC_RESET")
							{
								if(app.encounter_init_flg == 0)
								{
									app.encounter_init_flg = 1;
								}
							}
							else if(app.msg_cmd_str == "MBITCLR")
							{
								sint_bit_set(app, app.scr_hensu, 312, 3, app.msg_num[0], 0);
							}
							else if(app.msg_cmd_str == "SAVPOS")
							{
								// Saves the player's position and facing into scr_hensu 265-267,
								// which %e and %t read back.
								app.scr_hensu[265] = app.gchr_x[app.plyIdx];
								app.scr_hensu[266] = app.gchr_y[app.plyIdx];
								app.scr_hensu[267] = app.gchr_muki[app.plyIdx];
							}
							else if(app.msg_cmd_str == "MAPOBJCLR")
							{
								map_top_obj_init(app);
							}
							else if(app.msg_cmd_str == "CON_PARTY")
							{
								// Adds the character with the given second number, or 3 when
								// absent; characters below 3 then have their four equipment slots
								// checked for items held more than 99 times.
								if(app.msg_num_cnt > 1)
								{
									add_party(app, app.msg_num[0], app.msg_num[1]);
								}
								else
								{
									add_party(app, app.msg_num[0], 3);
								}

								get_party_soubi_idx(app, app.msg_num[0]);

								if(app.msg_num[0] < 3)
								{
									for(i = 0; i < 4; i++)
									{
										if((app.scr_hensu[party_soubi_idx_tbl[i]] >= 0) && (get_have_item_num(app, app.scr_hensu[party_soubi_idx_tbl[i]], 0) > 99))
										{
											item_chk(app, app.scr_hensu[party_soubi_idx_tbl[i]], 0);
										}
									}
								}

								ace_equ_para_hosei(app);

							}
							else if(app.msg_cmd_str == "COF_PARTY")
							{
								remove_party(app, app.msg_num[0]);
							}

							// Runs after every command in a state pass, including names not
							// matched above.
							ace_soubi_hensu_chk(app);
						}
					}
					// Restores i from the cursor; several commands above use i as their loop
					// counter.
					i = app.str_num_idx - 1;
					break;
				// Vibration for a two-digit time, at most once while mes_vib_flg is 0; one more
				// i++ plus the loop's step skips both digits.
				case 'V':
					if(put_cnt >= 0xfffe)
					{
						m = Int32.Parse(menustr.Substring(i, 2));
						if(app.mes_vib_flg == 0)
						{
							vib_time_set(app, m);

							app.mes_vib_flg = 1;
						}
					}
					i++;
					break;
				// View split, applied in every pass. The digit picks the layout and an optional
				// list after it gives the characters to follow.
				case 'X':
					m = Int32.Parse(menustr.Substring(i, 1));
					chr3 = tmp_str[i+1];
					// Digit 0 makes two views following cnt[0] and cnt[1] (default 0 and 1); the
					// layout is rebuilt only when not already two views on those characters.
					if(m == 0)
					{
						int[] cnt = new int[2] { 0, 1};
						if(chr3 == '(')
						{
							app.str_num_idx = i + 2;
							cnt[0] = str_num_get(app, menustr, app.str_num_idx, ",)");
							cnt[1] = str_num_get(app, menustr, app.str_num_idx, ",)");
							i = app.str_num_idx - 1;
						}

						if(((app.scr_hensu[290] == 0) || (app.scr_hensu[291] != cnt[0])) || (app.scr_hensu[292] != cnt[1]))
						{
							v2_scr_cnt_set(app, 1);
							// Each half is half the screen in map cells, rounded up:
							// ((screen_width + 63) / MAP_OFS + 1) >> 1. The second view starts at
							// x 140.
							v2_scr_data_set(app, 0, cnt[0], 0, 0, (((screen_width + 63) / MAP_OFS) + 1) >> 1, ((screen_height + 63) / MAP_OFS));
							v2_scr_data_set(app, 1, cnt[1], 140, 0, (((screen_width + 63) / MAP_OFS) + 1) >> 1, ((screen_height + 63) / MAP_OFS));
							char_view_change(app, cnt[0]);
							char_view_change(app, cnt[1]);
							app.scr_flg[56] = 0;
							app.map_rewrite_flg = 1;
						}
					}
					else
					{
						// Other digits make one full-width view following character m (default 0),
						// rebuilt only when the layout or character differs.
						m = 0;
						if(chr3 == '(')
						{
							app.str_num_idx = i + 2;
							m = str_num_get(app, menustr, app.str_num_idx, ",)");
							i = app.str_num_idx - 1;
						}

						if(((app.scr_hensu[290] != 0) || (app.scr_hensu[291] != m)))
						{
							v2_scr_cnt_set(app, 0);
							v2_scr_data_set(app, 0, m, 0, 0, (((screen_width + 63) / MAP_OFS)), ((screen_height + 63) / MAP_OFS));
							char_view_change(app, m);
							app.map_rewrite_flg = 1;
						}
					}
					break;
				// Effect lock code with five numbers; it makes the method return 1 in any pass.
				case 'e':
					ret = 1;
					chr3 = tmp_str[i];
					if(chr3 == '(')
					{
						app.str_num_idx = i + 1;

						tmp = str_num_get(app, menustr, app.str_num_idx, ",)");
						m = str_num_get(app, menustr, app.str_num_idx, ",)");
						n = str_num_get(app, menustr, app.str_num_idx, ",)");
						num = str_num_get(app, menustr, app.str_num_idx, ",)");
						num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
						i = app.str_num_idx - 1;

						// -1 for the second or third number means the position saved by SAVPOS.
						if(m == -1)
						{
							m = app.scr_hensu[265];
						}
						if(n == -1)
						{
							n = app.scr_hensu[266];
						}

						if((put_cnt >= 0xfffe) && ((app.tefe_set_flg & (1 << app.tefe_set_cnt)) == 0))
						{
							// A first number of 9999 releases lock slot num2 - 1: the effect there
							// is killed, screen shake reset and the slot freed. Otherwise a
							// positive num2 stores the current battle effect in that slot.
							if(tmp == 9999)
							{
								if(app.tefe_lock_tbl[num2 - 1] >= 0)
								{
									efe_kill(app.tefe_lock_tbl[num2 - 1]);
									shared_data.back_shake = 0;
									app.tefe_lock_tbl[num2 - 1] = -1;
									app.tefe_lock_cnt--;
								}
							}
							else if(num2 > 0)
							{
								app.tefe_lock_tbl[num2 - 1] = app.battle_efe_idx;
								app.tefe_lock_cnt++;
							}

							// Guarded per occurrence by tefe_set_flg and tefe_set_cnt, like the
							// other masked codes.
							app.tefe_set_flg |= (1 << (app.tefe_set_cnt & 0x1f));
							app.tefe_set_cnt++;
						}
					}
					break;
				// Warp code. Tokens until ')' override the defaults: map 207, the player's current
				// cell and facing.
				case 't':
					app.str_num_idx = i + 1;

					num5 = 207;
					num2 = (app.gchr_x[app.plyIdx] / MAP_OFS);
					num3 = (app.gchr_y[app.plyIdx] / MAP_OFS);
					num = num4 = 0;
					o = app.gchr_muki[app.plyIdx];
					app.str_end_cod = '\0';
					while(app.str_end_cod != ')')
					{
						app.str_end_cod = menustr[app.str_num_idx];
						app.str_num_idx++;

						switch(app.str_end_cod)
						{
						// A token starting with '0' is read as a number from the '0' itself, and
						// it becomes the map only when the next character is 'x'.
						case '0':
							chr2 = tmp_str[app.str_num_idx];
							tmp = str_num_get(app, menustr, (app.str_num_idx - 1), ",)");
							if(chr2 == 'x')
							{
								num5 = tmp;
							}
							break;
						// X and Y take a cell number; the fraction reported by the read,
						// str_num_dec over str_num_car, is scaled to MAP_OFS. Example: a fraction
						// of 5 over 10 adds half a cell.
						case 'X':
							num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
							num = (app.str_num_dec * MAP_OFS) / app.str_num_car;
							break;
						case 'Y':
							num3 = str_num_get(app, menustr, app.str_num_idx, ",)");
							num4 = (app.str_num_dec * MAP_OFS) / app.str_num_car;
							break;
						// R, U, L and D set facing 0, 1, 2 or 3 and consume the following
						// delimiter so a ')' there ends the loop.
						case 'R':
							o = 0;
							app.str_end_cod = menustr[app.str_num_idx];
							app.str_num_idx++;
							break;
						case 'U':
							o = 1;
							app.str_end_cod = menustr[app.str_num_idx];
							app.str_num_idx++;
							break;
						case 'L':
							o = 2;
							app.str_end_cod = menustr[app.str_num_idx];
							app.str_num_idx++;
							break;
						case 'D':
							o = 3;
							app.str_end_cod = menustr[app.str_num_idx];
							app.str_num_idx++;
							break;
						}
					}
					i = app.str_num_idx - 1;

					// Applied once while mes_worp_flg is 0. Example: X3 with no fraction gives
					// worpPosX 3 * MAP_OFS.
					if((put_cnt >= 0xfffe) && (app.mes_worp_flg == 0))
					{
						app.worpPosX = (num2 * MAP_OFS) + num;
						app.worpPosY = (num3 * MAP_OFS) + num4;
						app.worpMuki = (sbyte)o;
						app.worpMap = num5;
						app.worpFlg = 2;

						app.mes_worp_flg = 1;

						// When scr_flg[88] is 1, the target comes from map_escape_tbl for the area
						// in scr_hensu[260] instead of the parsed one, and scr_flg[88] becomes 2.
						if(app.scr_flg[88] == 1)	//input worp
						{
							// A first column of 9999 points at a sub-list: its start in column 1,
							// its length in column 2. The entry whose index table value plus one
							// equals scr_hensu[268] is used.
							if(map_escape_tbl[app.scr_hensu[260]][0] == 9999)
							{
								b = map_escape_tbl[app.scr_hensu[260]][1];

								for(m = 0; m < (map_escape_tbl[app.scr_hensu[260]][2]); m++)
								{
									if((map_escape_ex_idx_tbl[b + m] + 1) == app.scr_hensu[268])
									{
										break;
									}
								}
								if(m < (map_escape_tbl[app.scr_hensu[260]][2]))
								{
									// Map numbers from the tables are shifted left by 2. Example:
									// map 5 gives 20.
									app.worpMap = (map_escape_ex_tbl[b + m][0] << 2);
									app.worpPosX = (map_escape_ex_tbl[b + m][1] * MAP_OFS);
									app.worpPosY = (map_escape_ex_tbl[b + m][2] * MAP_OFS);

									// A non-negative fourth column replaces the area number, and
									// areas 1 to 10 are also copied into scr_hensu[1114].
									if(map_escape_ex_tbl[b + m][3] >= 0)
									{
										app.scr_hensu[260] = map_escape_ex_tbl[b + m][3];

										if((app.scr_hensu[260] <= 10) && (app.scr_hensu[260] > 0))
										{
											app.scr_hensu[1114] = app.scr_hensu[260];
										}
									}
								}
								else 
								{
									// With no matching sub-list entry, the warp keeps the player's
									// place, facing and current map.
									app.worpPosX = app.gchr_x[app.plyIdx];
									app.worpPosY = app.gchr_y[app.plyIdx];
									app.worpMuki = app.gchr_muki[app.plyIdx];
									app.worpMap = (app.scr_hensu[299] << 2);
								}
							}
							else
							{
								app.worpMap = (map_escape_tbl[app.scr_hensu[260]][0] << 2);
								app.worpPosX = (map_escape_tbl[app.scr_hensu[260]][1] * MAP_OFS);
								app.worpPosY = (map_escape_tbl[app.scr_hensu[260]][2] * MAP_OFS);

								if(map_escape_tbl[app.scr_hensu[260]][3] >= 0)
								{
									app.scr_hensu[260] = map_escape_tbl[app.scr_hensu[260]][3];

									if((app.scr_hensu[260] <= 10) && (app.scr_hensu[260] > 0))
									{
										app.scr_hensu[1114] = app.scr_hensu[260];
									}
								}
							}
							app.scr_flg[88] = 2;
						}
						else if(app.scr_flg[62] != 0)
						{
							// Otherwise flag 62 or flag 13 sends the warp to the SAVPOS position;
							// flag 62 also sets scr_flg[88] to 3 and flag 13 is cleared.
							app.worpPosX = app.scr_hensu[265];
							app.worpPosY = app.scr_hensu[266];
							app.worpMuki = (sbyte)app.scr_hensu[267];
							app.scr_flg[88] = 3;
						}
						else if(app.scr_flg[13] != 0)
						{
							app.worpPosX = app.scr_hensu[265];
							app.worpPosY = app.scr_hensu[266];
							app.worpMuki = (sbyte)app.scr_hensu[267];
							app.scr_flg[13] = 0;
						}

						// A scr_hensu[275] other than 9999 triggers that event flag.
						if(app.scr_hensu[275] != 9999)
						{
							flg_eve_sys_set(app, app.scr_hensu[275]);
						}
					}
					break;
				// Movement script: a target number, then waypoint lists like (token,token,...)
				// chained with '+('. Parsing runs in every pass so i stays in step; the result is
				// installed only in a state pass.
				case 'm':
					int args = 0;		
					int[] wk_snd_dat = new int[2]{0, 0};	
					int wk_move_cmd_para_cnt, wk_move_efe_flg, rsnd_flg;
					wk_move_cmd_para_cnt = wk_move_efe_flg = rsnd_flg = 0;

					app.str_num_idx = i;
					n = o = num3 = 0;

					// Targets 210-219 are battle positions via btl_narabi_idx_get, 220-223 battle
					// slots directly, 200 and 201 the view, and other numbers object indices.
					num5 = str_num_get(app, menustr, app.str_num_idx, "(");

					dotItrFlag = true;
					// One iteration builds waypoint n; it ends when no '+' chain follows or the
					// string runs out.
					while(dotItrFlag == true)
					{
						// The first waypoint starts at the target's current position and speed;
						// later ones start from the previous waypoint.
						if(n == 0)
						{
							if((num5 >= 210) && (num5 <= 223))
							{
								if(num5 < 220)
								{
									args = btl_narabi_idx_get(app, num5 - 210);
								}
								else
								{
									args = (num5 - 220);
								}

								app.wk_move_pos_x[n] = app.btl_chr_cen_x[args];
								app.wk_move_pos_y[n] = app.btl_chr_cen_y[args];
								app.wk_move_spd[n] = 8;
							}
							else if((num5 == 200) || (num5 == 201))
							{
								app.view_x = app.view_object_x = app.wk_move_pos_x[n] = (short)app.v2_scr_x[0];
								app.view_y = app.view_object_y = app.wk_move_pos_y[n] = (short)app.v2_scr_y[0];
								// The view moves at MAP_OFS / cel_move_cnt per step and is pinned
								// to the first view's scroll position.
								app.wk_move_spd[n] = (short)(MAP_OFS / cel_move_cnt);
							}
							else
							{
								app.wk_move_pos_x[n] = app.gchr_x[num5];
								app.wk_move_pos_y[n] = app.gchr_y[num5];
								app.wk_move_spd[n] = app.gchr_bas_spd[num5];
							}
						}
						else
						{
							app.wk_move_pos_x[n] = app.wk_move_pos_x[n - 1];
							app.wk_move_pos_y[n] = app.wk_move_pos_y[n - 1];
							app.wk_move_spd[n] = app.wk_move_spd[n - 1];
						}

						// Every waypoint field is reset so tokens from one waypoint never leak
						// into the next; 127 stays as the facing when no bare R, U, L or D is
						// given.
						app.wk_move_muki[n] = 127;
						app.wk_move_ang[n] = 0;
						app.wk_move_wait[n] = 0;
						app.wk_move_jmp[n] = 0;
						app.wk_move_flg_set[n] = app.wk_move_flg_clr[n] = 0;
						app.wk_move_pyon_cnt[n] = 0;
						app.wk_move_pyon_rot[n] = 0;
						app.wk_move_pyon_rot_frame[n] = 0;
						app.wk_move_draw_ofx[n] = 0;
						app.wk_move_draw_ofy[n] = 0;
						app.wk_move_ang_cnt[n] = 0;
						app.wk_move_pru_cnt[n] = 0;
						app.wk_move_efe_para[n][0] = 0;
						app.wk_move_snd_para[n][0] = 0x63;
						app.wk_move_alpha[n] = -1;
						app.wk_move_alpha_time[n] = 0;
						app.wk_move_blend_add[n] = -1;
						app.wk_move_blend_add_cnt[n] = 0;
						app.wk_move_blend_add_time[n] = 0;
						app.wk_move_pos_z[n] = 0;
						app.wk_move_zspd[n] = 1;

						for(tmp = 0; tmp < 1; tmp++)
						{
						    app.wk_move_fset_para[n][tmp][0] = -1;
						    app.wk_move_hset_para[n][tmp][0] = -1;
						}

						for(tmp = 0; tmp < 2; tmp++)
						{
							wk_snd_dat[tmp] = 0;
						}

						for(tmp = 0; tmp < 1; tmp++)
						{
							app.wk_move_cmd_para[n][tmp][0] = 0;
						}

						wk_move_cmd_para_cnt = 0;
						app.wk_move_ptn_num[n] = -1;

						// After a PC token an extra waypoint follows at 0,0 with the jump flag;
						// str_end_cod is still ')' so it reads no tokens of its own.
						if(rsnd_flg != 0)
						{
							rsnd_flg = 0;
							app.wk_move_pos_x[n] = app.wk_move_pos_y[n] = 0;
							app.wk_move_jmp[n] = 1;
						}
						else
						{
							app.str_end_cod = '\0';
						}

						// Tokens run until a read leaves ')' as the delimiter; unknown characters
						// are skipped.
						while(app.str_end_cod != ')')
						{
							chr2 = menustr[app.str_num_idx];
							app.str_num_idx++;
							switch(chr2)
							{
							// V places the waypoint beyond a view edge: R and D from the far edge,
							// U and L one cell past the near edge, then the number of cells and
							// the fraction further out.
							case 'V':
								chr2 = menustr[app.str_num_idx];
								app.str_num_idx++;
								l = str_num_get(app, menustr, app.str_num_idx, ",)");
								switch(chr2)
								{
								case 'R':	//V
									app.wk_move_pos_x[n] = (short)(app.scr_x + app.scr_put_dot_size_x);
									app.wk_move_pos_x[n] += (short)(l * MAP_OFS);
									app.wk_move_pos_x[n] += (short)((app.str_num_dec * MAP_OFS) / app.str_num_car);
									break;
								case 'U':	//V
									app.wk_move_pos_y[n] = (short)(app.scr_y - MAP_OFS);
									app.wk_move_pos_y[n] -= (short)(l * MAP_OFS);
									app.wk_move_pos_y[n] -= (short)((app.str_num_dec * MAP_OFS) / app.str_num_car);
									break;
								case 'L':	//V
									app.wk_move_pos_x[n] = (short)(app.scr_x - MAP_OFS);
									app.wk_move_pos_x[n] -= (short)(l * MAP_OFS);
									app.wk_move_pos_x[n] -= (short)((app.str_num_dec * MAP_OFS) / app.str_num_car);
									break;
								case 'D':	//V
									app.wk_move_pos_y[n] = (short)(app.scr_y + app.scr_put_dot_size_y);
									app.wk_move_pos_y[n] += (short)(l * MAP_OFS);
									app.wk_move_pos_y[n] += (short)((app.str_num_dec * MAP_OFS) / app.str_num_car);
									break;
								}
								break;
							// G sets the turn direction: R, U, L, D give 1, 0, 3, 2, and GM
							// followed by those gives 5, 4, 7, 6. An optional number after it
							// becomes the turn count.
							case 'G':
								chr2 = menustr[app.str_num_idx];
								app.str_num_idx++;
								switch(chr2)
								{
								case 'R':	//G
									app.wk_move_ang[n] = 1;
									break;
								case 'U':	//G
									app.wk_move_ang[n] = 0;
									break;
								case 'L':	//G
									app.wk_move_ang[n] = 3;
									break;
								case 'D':	//G
									app.wk_move_ang[n] = 2;
									break;
								case 'M':
									chr2 = menustr[app.str_num_idx];
									app.str_num_idx++;
									switch(chr2)
									{
									case 'R':	//GM
										app.wk_move_ang[n] = 5;
										break;
									case 'U':	//GM
										app.wk_move_ang[n] = 4;
										break;
									case 'L':	//GM
										app.wk_move_ang[n] = 7;
										break;
									case 'D':	//GM
										app.wk_move_ang[n] = 6;
										break;
									}
									break;
								}

								if((menustr[app.str_num_idx] != ',') && (menustr[app.str_num_idx] != ')'))
								{
									app.wk_move_ang_cnt[n] = (sbyte)(str_num_get(app, menustr, app.str_num_idx, ",)"));
								}
								else
								{
									app.str_end_cod = menustr[app.str_num_idx];
									app.str_num_idx++;
								}
								break;
							// X and Y are cells for map targets, pixels for battle targets; 0xff
							// means the player's position on the map or the battle slot's center.
							case 'X':
								num = str_num_get(app, menustr, app.str_num_idx, ",)");
								if((num5 >= 210) && (num5 <= 223))
								{
									if(num != 0xff)
									{
										app.wk_move_pos_x[n] = (short)num;
									}
									else
									{
										app.wk_move_pos_x[n] = app.btl_chr_cen_x[args];
									}
								}
								else if(num != 0xff)
								{
									// Example: X4 with a fraction of 1 over 2 gives 4 * MAP_OFS
									// plus half of MAP_OFS.
									app.wk_move_pos_x[n] = (short)(num * MAP_OFS);
									app.wk_move_pos_x[n] += (short)((app.str_num_dec * MAP_OFS) / app.str_num_car);
								}
								else
								{
									app.wk_move_pos_x[n] = app.gchr_x[app.plyIdx];
								}
								break;
							case 'Y':
								num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
								if((num5 >= 210) && (num5 <= 223))
								{
									if(num2 != 0xff)
									{
										app.wk_move_pos_y[n] = (short)num2;
									}
									else
									{
										app.wk_move_pos_y[n] = app.btl_chr_cen_y[args];
									}
								}
								else if(num2 != 0xff)
								{
									app.wk_move_pos_y[n] = (short)(num2 * MAP_OFS);
									app.wk_move_pos_y[n] += (short)((app.str_num_dec * MAP_OFS) / app.str_num_car);
								}
								else
								{
									app.wk_move_pos_y[n] = app.gchr_y[app.plyIdx];
								}
								break;
							// S and W set the speed and the wait for this waypoint.
							case 'S':
								app.wk_move_spd[n] = (short)(str_num_get(app, menustr, app.str_num_idx, ",)"));
								break;
							case 'W':
								app.wk_move_wait[n] = (short)(str_num_get(app, menustr, app.str_num_idx, ",)"));
								break;
							// R, U, L and D with a number move relative to the waypoint after
							// view_in_hosei_get's correction; alone they only set the facing 0, 1,
							// 2 or 3.
							case 'R':
								if((menustr[app.str_num_idx] != ',') && (menustr[app.str_num_idx] != ')'))
								{
									app.wk_move_pos_x[n] += (short)view_in_hosei_get(app, app.wk_move_pos_x[n], 0);
									num = str_num_get(app, menustr, app.str_num_idx, ",)");
									app.wk_move_pos_x[n] += (short)(num * MAP_OFS);
									app.wk_move_pos_x[n] += (short)((app.str_num_dec * MAP_OFS) / app.str_num_car);
								}
								else
								{
									app.wk_move_muki[n] = 0;
									app.str_end_cod = menustr[app.str_num_idx];
									app.str_num_idx++;
								}
								break;
							case 'U':
								if((menustr[app.str_num_idx] != ',') && (menustr[app.str_num_idx] != ')'))
								{
									app.wk_move_pos_y[n] -= (short)view_in_hosei_get(app, app.wk_move_pos_y[n], 1);
									num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
									app.wk_move_pos_y[n] -= (short)(num2 * MAP_OFS);
									app.wk_move_pos_y[n] -= (short)((app.str_num_dec * MAP_OFS) / app.str_num_car);
								}
								else
								{
									app.wk_move_muki[n] = 1;
									app.str_end_cod = menustr[app.str_num_idx];
									app.str_num_idx++;
								}
								break;
							case 'L':
								if((menustr[app.str_num_idx] != ',') && (menustr[app.str_num_idx] != ')'))
								{
									app.wk_move_pos_x[n] -= (short)view_in_hosei_get(app, app.wk_move_pos_x[n], 2);
									num = str_num_get(app, menustr, app.str_num_idx, ",)");
									app.wk_move_pos_x[n] -= (short)(num * MAP_OFS);
									app.wk_move_pos_x[n] -= (short)((app.str_num_dec * MAP_OFS) / app.str_num_car);
								}
								else
								{
									app.wk_move_muki[n] = 2;
									app.str_end_cod = menustr[app.str_num_idx];
									app.str_num_idx++;
								}
								break;
							case 'D':
								if((menustr[app.str_num_idx] != ',') && (menustr[app.str_num_idx] != ')'))
								{
									app.wk_move_pos_y[n] += (short)view_in_hosei_get(app, app.wk_move_pos_y[n], 3);
									num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
									app.wk_move_pos_y[n] += (short)(num2 * MAP_OFS);
									app.wk_move_pos_y[n] += (short)((app.str_num_dec * MAP_OFS) / app.str_num_car);
								}
								else
								{
									app.wk_move_muki[n] = 3;
									app.str_end_cod = menustr[app.str_num_idx];
									app.str_num_idx++;
								}
								break;
							// F jumps to the position in scr_hensu 1111 and 1112 with the facing
							// in 316, then continues as J.
							case 'F':
								app.wk_move_pos_x[n] = app.scr_hensu[1111];
								app.wk_move_pos_y[n] = app.scr_hensu[1112];
								app.wk_move_muki[n] = (sbyte)app.scr_hensu[316];
								goto case 'J';
							// J marks the waypoint as a jump, consumes the delimiter and sets
							// quick_save_flg to 2.
							case 'J':
								app.wk_move_jmp[n] = 1;

								app.str_end_cod = menustr[app.str_num_idx];
								app.str_num_idx++;

								app.quick_save_flg = 2;
								break;
							// T, Q, C and H turn one bit each on or off: 1 adds it to the set
							// mask, any other value to the clear mask.
							case 'T':
								num = str_num_get(app, menustr, app.str_num_idx, ",)");

								if(num == 1)
								{
									app.wk_move_flg_set[n] |= 0x00000100;
								}
								else
								{
									app.wk_move_flg_clr[n] |= 0x00000100;
								}
								break;
							// PT sets the pattern number, PC queues the extra 0,0 jump waypoint
							// (starting from the player unless followed by N), PO jumps to the
							// player, PR sets the pru count, and P with a number sets the pyon
							// count.
							case 'P':
								chr = menustr[app.str_num_idx];
								if(chr == 'T')	// pat no
								{
									app.str_num_idx++;

									app.wk_move_ptn_num[n] = (short)(str_num_get(app, menustr, app.str_num_idx, ",)"));
								}
								else if(chr == 'C')	// pch
								{
									rsnd_flg = 1;

									if(menustr[app.str_num_idx + 1] == 'N')
									{
										app.str_num_idx++;
									}
									else
									{
										app.wk_move_pos_x[n] = app.gchr_x[app.plyIdx];
										app.wk_move_pos_y[n] = app.gchr_y[app.plyIdx];
									}

									app.str_num_idx++;

									app.str_end_cod = menustr[app.str_num_idx];
									app.str_num_idx++;
								}
								else if(chr == 'O')
								{
									app.wk_move_pos_x[n] = app.gchr_x[app.plyIdx];
									app.wk_move_pos_y[n] = app.gchr_y[app.plyIdx];
									app.wk_move_jmp[n] = 1;

									app.str_num_idx++;

									app.str_end_cod = menustr[app.str_num_idx];
									app.str_num_idx++;
								}
								else if(chr == 'R')
								{
									app.str_num_idx++;

									app.wk_move_pru_cnt[n] = (sbyte)(str_num_get(app, menustr, app.str_num_idx, ",)"));
								}
								else
								{
									app.wk_move_pyon_cnt[n] = (sbyte)(str_num_get(app, menustr, app.str_num_idx, ",)"));
								}
								break;
							case 'K':
								app.wk_move_pyon_rot[n] = (sbyte)(str_num_get(app, menustr, app.str_num_idx, ",)"));
								break;
							case 'k':
								app.wk_move_pyon_rot_frame[n] = (sbyte)(str_num_get(app, menustr, app.str_num_idx, ",)"));
								break;
							case 'Q':
								m = str_num_get(app, menustr, app.str_num_idx, ",)");
								if(m == 1)
								{
									app.wk_move_flg_set[n] |= 0x00000080;
								}
								else
								{
									app.wk_move_flg_clr[n] |= 0x00000080;
								}
								break;
							case 'C':
								m = str_num_get(app, menustr, app.str_num_idx, ",)");
								if(m == 1)
								{
									app.wk_move_flg_set[n] |= 0x00020000;
								}
								else
								{
									app.wk_move_flg_clr[n] |= 0x00020000;
								}
								break;
							// AL sets alpha clamped to 0..100, AS its time, and AAN, AAC, AAS the
							// additive blend level, count and time, with negative values raised to
							// 0.
							case 'A':
								chr = menustr[app.str_num_idx];
								if(chr == 'L')
								{
									app.str_num_idx++;

									m = str_num_get(app, menustr, app.str_num_idx, ",)");
									if(m > 100)
									{
										m = 100;
									}
									else if(m < 0)
									{
										m = 0;
									}
									app.wk_move_alpha[n] = (sbyte)m;
								}
								else if(chr == 'S')
								{
									app.str_num_idx++;

									m = str_num_get(app, menustr, app.str_num_idx, ",)");
									if(m < 0)
									{
										m = 0;
									}
									app.wk_move_alpha_time[n] = (sbyte)m;
								}
								else if(chr == 'A')
								{
									app.str_num_idx++;

									chr = menustr[app.str_num_idx];
									if(chr == 'N')
									{
										app.str_num_idx++;
										m = str_num_get(app, menustr, app.str_num_idx, ",)");
										if(m > 100)
										{
											m = 100;
										}
										else if(m < 0)
										{
											m = 0;
										}
										app.wk_move_blend_add[n] = (sbyte)m;
									}
									else if(chr == 'C')
									{
										app.str_num_idx++;

										m = str_num_get(app, menustr, app.str_num_idx, ",)");
										if(m < 0)
										{
											m = 0;
										}
										app.wk_move_blend_add_cnt[n] = (sbyte)m;
									}
									else if(chr == 'S')
									{
										app.str_num_idx++;

										m = str_num_get(app, menustr, app.str_num_idx, ",)");
										if(m < 0)
										{
											m = 0;
										}
										app.wk_move_blend_add_time[n] = (sbyte)m;
									}
								}
								break;
							case 'H':
								m = str_num_get(app, menustr, app.str_num_idx, ",)");
								if(m == 1)
								{
									app.wk_move_flg_set[n] |= 0x40000000;
								}
								else
								{
									app.wk_move_flg_clr[n] |= 0x40000000;
								}
								break;
							// '*' sub-tokens: E, D, U, F and H go to scr_eve_move_para_set, with
							// wk_snd_dat counting D/U/F entries and H entries separately.
							case '*':
								chr2 = menustr[app.str_num_idx];
								app.str_num_idx++;
								switch(chr2)
								{
								case 'E':
									scr_eve_move_para_set(app, menustr, tmp_str, chr2, n, 0, 5);
									break;
								case 'M':
									// Example: *M1203 stores 12 and 3 as the two sound parameters.
									m = str_num_get(app, menustr, app.str_num_idx, ",)");
									app.wk_move_snd_para[n][0] = (sbyte)(m / 100);
									app.wk_move_snd_para[n][1] = (sbyte)(m % 100);
									break;
								case 'D':
								case 'U':
									scr_eve_move_para_set(app, menustr, tmp_str, chr2, n, wk_snd_dat[0], 1);
									wk_snd_dat[0] += 1;
									break;
								case 'F':
									scr_eve_move_para_set(app, menustr, tmp_str, chr2, n, wk_snd_dat[0], 2);
									wk_snd_dat[0] += 1;
									break;
								case 'H':
									scr_eve_move_para_set(app, menustr, tmp_str, chr2, n, wk_snd_dat[1], 2);
									wk_snd_dat[1] += 1;
									break;
								// *V appends a ('V', value) pair to the waypoint's command
								// parameters.
								case 'V':
									m = str_num_get(app, menustr, app.str_num_idx, ",)");
									app.wk_move_cmd_para[n][wk_move_cmd_para_cnt][0] = (short)chr2;
									app.wk_move_cmd_para[n][wk_move_cmd_para_cnt][1] = (short)m;
									wk_move_cmd_para_cnt++;
									break;
								}
								break;
							case 'O':
								app.wk_move_draw_ofx[n] = (sbyte)(str_num_get(app, menustr, app.str_num_idx, ",)"));
								break;
							case 'o':
								app.wk_move_draw_ofy[n] = (sbyte)(str_num_get(app, menustr, app.str_num_idx, ",)"));
								break;
							// za and zs set height and height speed in 8.8 fixed point. Example:
							// za1.5 reported as 5 over 10 gives 256 + 128 = 384.
							case 'z':
								chr = menustr[app.str_num_idx];
								app.str_num_idx++;
								if(chr == 'a')
								{
									app.wk_move_pos_z[n] = str_num_get(app, menustr, app.str_num_idx, ",)") <<8;
									app.wk_move_pos_z[n] += (app.str_num_dec << 8) / app.str_num_car;
								}
								else if(chr == 's')
								{
									app.wk_move_zspd[n] = str_num_get(app, menustr, app.str_num_idx, ",)") <<8;
									app.wk_move_zspd[n] += (app.str_num_dec << 8) / app.str_num_car;
								}
								break;
							}
						}

						// An object waypoint that moves but has speed 0 gets speed MAP_OFS so it
						// can arrive.
						if(num5 < 180)
						{
							if((app.wk_move_pos_x[n] != app.gchr_x[num5]) || (app.wk_move_pos_y[n] != app.gchr_y[num5]))
							{
								if(app.wk_move_spd[n] == 0)
								{
									app.wk_move_spd[n] = MAP_OFS;
								}
							}
						}
						n++;

						nextFlag = true;
						// Decides whether another waypoint follows: a queued PC waypoint, '+(' for
						// a new list, or '+E', '+A', '+L' markers that skip four characters and
						// keep looking.
						while(nextFlag == true)
						{
							if(rsnd_flg != 0)
							{
								nextFlag = false;
							}
							else if(app.str_num_idx >= menulen)
							{
								dotItrFlag = nextFlag = false;
							}
							else
							{
								chr2 = menustr[app.str_num_idx];

								if(chr2 == '+')
								{
									chr2 = menustr[app.str_num_idx + 1];
									switch(chr2)
									{
									case '(':
										app.str_num_idx += 2;
										nextFlag = false;
										break;
									// +E also runs the event after the move and otherwise acts
									// like +A, which sets the action bit o.
									case 'E':
										wk_move_efe_flg = 1;
										goto case 'A';
									case 'A':
										app.str_num_idx += 4;
										o = 1;
										break;
									// +L makes the script loop.
									case 'L':
										app.str_num_idx += 4;
										num3 = 1;
										break;
									}
								}
								else 
								{
									dotItrFlag = nextFlag = false;
								}
							}
						}
					}

					// Equivalent to setting i to the cursor minus one.
					i += app.str_num_idx - i - 1;

					if(put_cnt >= 0xfffe)
					{
						// move_chr_make_idx_get picks a script slot for the target; a negative
						// result drops the parsed script.
						l = move_chr_make_idx_get(app, num5);
						if(l >= 0)
						{
							if(wk_move_efe_flg != 0)
							{
								app.move_aft_eve = num5;
							}

							app.move_act_flg |= o;
							app.move_lop_flg[l] = num3;
							if(num3 != 0)
							{
								app.move_lop_chr = num5;
							}

							app.move_wait_time[l] = 0;
							app.move_pos_idx[l] = 0;
							app.move_pos_cnt[l] = n;
							// Objects keep their speed in move_chr_spd_mem; view targets set
							// scr_flg[56], the VLOCK flag.
							if(num5 < 180)
							{
								app.move_chr_spd_mem[l] = app.gchr_spd[num5];
							}
							else if((num5 == 200) || (num5 == 201))
							{
								app.scr_flg[56] = 1;
							}

							// Copies all n parsed waypoints from the wk_ work arrays into slot l.
							for(num4 = 0; num4 < n; num4++)
							{
								app.move_pos_x[l][num4] = app.wk_move_pos_x[num4];
								app.move_pos_y[l][num4] = app.wk_move_pos_y[num4];
								app.move_spd[l][num4] = app.wk_move_spd[num4];
								app.move_ang[l][num4] = app.wk_move_ang[num4];
								app.move_ang_cnt[l][num4] = app.wk_move_ang_cnt[num4];
								app.move_muki[l][num4] = app.wk_move_muki[num4];
								app.move_wait[l][num4] = app.wk_move_wait[num4];
								app.move_jmp[l][num4] = app.wk_move_jmp[num4];
								app.move_flg_set[l][num4] = app.wk_move_flg_set[num4];
								app.move_flg_clr[l][num4] = app.wk_move_flg_clr[num4];
								app.move_pyon_cnt[l][num4] = app.wk_move_pyon_cnt[num4];
								app.move_pyon_rot[l][num4] = app.wk_move_pyon_rot[num4];
								app.move_pyon_rot_frame[l][num4] = app.wk_move_pyon_rot_frame[num4];
								app.move_draw_ofx[l][num4] = app.wk_move_draw_ofx[num4];
								app.move_draw_ofy[l][num4] = app.wk_move_draw_ofy[num4];
								app.move_pru_cnt[l][num4] = app.wk_move_pru_cnt[num4];
								app.move_ptn_num[l][num4] = app.wk_move_ptn_num[num4];
								app.move_alpha[l][num4] = app.wk_move_alpha[num4];
								app.move_alpha_time[l][num4] = app.wk_move_alpha_time[num4];
								app.move_blend_add[l][num4] = app.wk_move_blend_add[num4];
								app.move_blend_add_cnt[l][num4] = app.wk_move_blend_add_cnt[num4];
								app.move_blend_add_time[l][num4] = app.wk_move_blend_add_time[num4];
								app.move_pos_z[l][num4] = app.wk_move_pos_z[num4];
								app.move_zspd[l][num4] = app.wk_move_zspd[num4];

								num = 0;
								for(; num < 7; num++)
								{
									app.move_efe_para[l][num4][num] = app.wk_move_efe_para[num4][num];
								}

								num = 0;
								for(; num < 2; num++)
								{
									app.move_snd_para[l][num4][num] = app.wk_move_snd_para[num4][num];
								}

								for(tmp = 0; tmp < 1; tmp++)
								{
									for(num = 0; num < 2; num++)
									{
										app.move_fset_para[l][num4][tmp][num] = app.wk_move_fset_para[num4][tmp][num];
									}
									for(num = 0; num < 2; num++)
									{
										app.move_hset_para[l][num4][tmp][num] = app.wk_move_hset_para[num4][tmp][num];
									}
								}

								for(tmp = 0; tmp < 1; tmp++)
								{
									for(num = 0; num < 2; num++)
									{
										app.move_cmd_para[l][num4][tmp][num] = app.wk_move_cmd_para[num4][tmp][num];
									}
								}
							}
						}
					}
					break;
				// Adds the signed amount through hen_gold_add, once while mes_gold_flg is 0.
				case 'y':
					chr3 = tmp_str[i];
					if(chr3 == '(')
					{
						app.str_num_idx = i + 1;

						m = str_num_get(app, menustr, app.str_num_idx, ",)");
						i = app.str_num_idx - 1;

						if((put_cnt >= 0xfffe) && (app.mes_gold_flg == 0))
						{
							hen_gold_add(app, m);
							app.mes_gold_flg = 1;
						}
					}
					break;
				// Adds a top-message entry from seven numbers, guarded per occurrence by
				// top_msg_set_flg and top_msg_set_cnt.
				case 'T':
					ret = 1; // mes loop
					chr3 = tmp_str[i];
					if(chr3 == '(')
					{
						app.str_num_idx = i + 1;

						tmp = str_num_get(app, menustr, app.str_num_idx, ",)");
						m = str_num_get(app, menustr, app.str_num_idx, ",)");
						n = str_num_get(app, menustr, app.str_num_idx, ",)");
						num = str_num_get(app, menustr, app.str_num_idx, ",)");
						num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
						num3 = str_num_get(app, menustr, app.str_num_idx, ",)");
						num4 = str_num_get(app, menustr, app.str_num_idx, ",)");
						i = app.str_num_idx - 1;

						if((put_cnt >= 0xfffe) && ((app.top_msg_set_flg & (1 << app.top_msg_set_cnt)) == 0))
						{
							// get_top_msg_idx returns a free row or a negative number, in which
							// case the entry is dropped.
							o = get_top_msg_idx(app);
							if(o >= 0)
							{
								app.top_msg_tbl[o][0] = (short)tmp;
								app.top_msg_tbl[o][1] = (short)m;
								// Column 2 stores the entry's own row and column 7 a second copy
								// of the last number.
								app.top_msg_tbl[o][2] = (short)o;
								app.top_msg_tbl[o][3] = (short)num;

								app.top_msg_tbl[o][4] = (short)num2;
								app.top_msg_tbl[o][5] = (short)num3;
								app.top_msg_tbl[o][6] = (short)num4;
								app.top_msg_tbl[o][7] = (short)num4;
								app.top_msg_tbl_cnt++;

								app.top_msg_set_flg |= (1 << (app.top_msg_set_cnt & 0x1f));
								app.top_msg_set_cnt++;

								app.key_zero_cnt_time = 0;
								app.not_key_zero_cnt_time = 200;
							}
						}
					}
					break;
				// Sets the game phase to 5 in any pass.
				case 'd':
					app.gamPha = 5;
					break;
				// Font change through setFont(0, m), done only in drawing passes.
				case 'O':
					chr3 = tmp_str[i];

					if(chr3 == '(')
					{
						app.str_num_idx = i + 1;

						m = str_num_get(app, menustr, app.str_num_idx, ",)");
						if(put_cnt != 0xfffe)
						{
							setFont(0, m);
						}
						i = app.str_num_idx - 1;
					}
					break;
				// Moves the pen to 12 + x and 324 + screen_ofy + y in a state pass and stores the
				// offsets in scr_msg_user_x/y.
				case 'p':
					chr3 = tmp_str[i];
					if(chr3 == '(')
					{
						app.str_num_idx = i + 1;

						m = str_num_get(app, menustr, app.str_num_idx, ",)");
						tmp = str_num_get(app, menustr, app.str_num_idx, ",)");
						if(put_cnt >= 0xfffe)
						{
							app.scr_msg_user_x = m;
							app.scr_msg_user_y = tmp;
							x = (0xc + m);
							y = (324 + screen_ofy + tmp);
						} 
						i = app.str_num_idx - 1;
					}
					break;
				// Voice request for the number in parentheses, once while scr_voice_req_flg is 0;
				// i holds the number until the cursor restores it.
				case 'o':
					chr3 = tmp_str[i];
					if(chr3 == '(')
					{
						app.str_num_idx = i + 1;

						i = str_num_get(app, menustr, app.str_num_idx, ",)");
						if(put_cnt >= 0xfffe)
						{
							if(app.scr_voice_req_flg == 0)
							{
								voice_req_trans("evoi", i);
								app.scr_voice_req_flg = 1;
							}
						}

						i = app.str_num_idx - 1;
					}
					break;
				}
				break;
			// A plain character joins the pending run; lvl counts these characters for the
			// typewriter limit, and text inserted by %W or %w is not counted.
			default:
				tmp_strBuild.Append(work);
				tmp_strBuild.Append(chr);
				work = tmp_strBuild.ToString();
				tmp_strBuild.Length = 0;

				lvl++;
				break;
			}

			// Runs are drawn right away in immediate mode or in a typewriter pass, unless centered
			// mode holds them back.
			if(((put_flg > 0) && (drawIdx == 0)) || ((put_cnt < 0xfffe) && (drawIdx == 0)))
			{
				if((put_cnt != 0xfffe) && (work.Length > 0))
				{
					// Example: put_cnt 5 draws characters up to the fifth and stops the loop on
					// it; 0xffff draws everything.
					if((put_cnt == 0xffff) || (lvl <= put_cnt))
					{
						code_string_draw(app, work, x, (y + mh), color, drawIdx, isNext);
						x += get_str_width(work);
						work = String.Empty;

						if((put_cnt != 0xffff) && (lvl == put_cnt))
						{
							break;
						}
					}
					else if(lvl > put_cnt)
					{
						// Past the limit the pending text is dropped and the loop ends.
						work = String.Empty;
						break;
					}
				}
			}
		}

		// Draws whatever is still pending, such as centered text or a run never flushed, in any
		// drawing pass.
		if(put_cnt != 0xfffe && work.Length > 0)
		{
			code_string_draw(app, work, x, (y + mh), color, drawIdx, isNext);
		}
		// A 1 from E, e or T wins over the end-of-string result.
		if(ret != 0)
		{
			return ret;
		}
		else if(i >= menulen)
		{
			return -1;
		}

		return 0;
	}
}
