/*
 * Runs one step of the script engine on a GameLib state, taking one of two paths depending on
 * whether a message is active. With no message pending, it interprets bytecode at scr_idx. Those
 * opcodes set flags, variables and work slots, branch, call and return through the ret_idx stack,
 * or start effects, warps, sounds and messages. The interpreter loop runs until an opcode stops it
 * or a message address lands in scr_msg_idx. With a message active, it decodes Shift-JIS text and
 * inline control sequences from scr_data into scr_msg and a_msg. It then uses scr_msg_wait to
 * drive page breaks, choice menus, effect and movement waits, the skip and history buttons, and
 * the gradual text reveal; the interpreter resumes only on a call where scr_msg_idx is -1 and
 * scr_msg_wait is 0.
 */
using System.Text;
using UnityEngine;

public partial class gameSystem {
  /// <summary>
  /// Returns 1 when the message path ran, including its early exits, and 0 when the bytecode path
  /// ran. mode 1 keeps reading message bytes while scr_msg_idx is not -1, without checking reveal
  /// speed or the wait counter, and skips all input handling below. mode 0 is the interactive
  /// per-call path.
  /// </summary>
  private int scr_go_sub (gameSystem.GameLib app, int mode) {
    // Armed by an escape followed by a digit-range byte. It makes the next zero byte clear the
    // current line instead of moving down, and it is reset after every zero byte.
    int lineReset = 0;
    // Scratch builder shared by several concatenations; its Length is set back to 0 after each use
    // so the next use starts empty.
    StringBuilder stringBuilder = new StringBuilder();
    int result = 0;
    // A message counts as active while a read position exists or a wait state is pending;
    // otherwise the else branch runs the bytecode interpreter.
    if (app.scr_msg_idx != -1 || app.scr_msg_wait != 0) {
      // While map_name_pha is nonzero and scr_flg[71] is 0, no text is read. Only a running effect
      // is advanced, and bit 128 of efe_draw_flg marks an effect to be cleared instead of drawn.
      if (app.map_name_pha != 0 && app.scr_flg[71] == 0) {
        if (app.efe_draw_flg != 0) {
          if ((app.efe_draw_flg & 128) == 0) {
            this.disp_efe_ctrl(app);
          } else {
            app.efe_draw_flg = 0;
          }
        }
        return 1;
      }
      // Per-pass state. msgEmpty stays 1 until a visible character is added, and hasCode becomes 1
      // on any inline code. onlyJumpCode stays 1 while every inline code used type byte 106, and
      // msgProcessed records that some byte was consumed. topMsgState is 1 when this pass set
      // top-message mode and 2 once a code was rewound.
      int msgEmpty;
      int onlyJumpCode;
      int hasCode;
      int msgProcessed;
      int topMsgState;
      int repeat;
      // The outer loop repeats the whole read only when the page ended in wait state 6, after the
      // next message has been loaded.
      do {
        msgEmpty = 1;
        onlyJumpCode = 1;
        hasCode = 0;
        msgProcessed = 0;
        topMsgState = 0;
        do {
          if (app.scr_msg_idx != -1) {
            // & 255 yields the unsigned 0–255 value of the stored byte.
            int msgChar = (int)app.scr_data[app.scr_msg_idx] & 255;
            // A 255 byte followed by a byte of 252 or more ends the message. The position is saved
            // in scr_msg_idx_mem, and scr_msg_idx becomes -1, which ends the inner loop. Wait
            // state 1 is set only when old_scr_msg_wait is 0.
            if (msgChar == 255 && ((int)app.scr_data[app.scr_msg_idx + 1] & 255) >= 252) {
              if (app.old_scr_msg_wait == 0) {
                app.scr_msg_wait = 1;
              }
              app.scr_msg_idx_mem = app.scr_msg_idx;
              app.scr_msg_idx = -1;
            }
            // Bytes are consumed only while no wait state is pending; with scr_msg_wait nonzero
            // the reader stays on the current byte.
            if (app.scr_msg_idx != -1 && app.scr_msg_wait == 0) {
              msgProcessed = 1;
              // Each consumed byte lowers by one the pause loaded by escape selector 87.
              if (app.scr_msg_wait_cnt != 0) {
                app.scr_msg_wait_cnt--;
              }
              if (msgChar == 0) {
                if (app.old_scr_msg_wait == 0) {
                  if (app.scr_msg_line < 3) {
                    if (lineReset == 0) {
                      app.scr_msg_line++;
                    } else {
                      // After a line-reset escape, the current line's text and builder are emptied
                      // instead of advancing. When that line is 0, the page counts as empty again,
                      // so the code-only checks start over.
                      app.scr_msg[app.scr_msg_line] = string.Empty;
                      app.a_msg[app.scr_msg_line].Length = 0;
                      if (app.scr_msg_line == 0) {
                        msgEmpty = 1;
                        hasCode = 0;
                        msgProcessed = 0;
                        onlyJumpCode = 1;
                      }
                    }
                  } else {
                    app.scr_msg_wait = 1;
                  }
                }
                app.scr_msg_idx++;
                lineReset = 0;
              } else {
                // str gathers what will be appended to the scr_msg line, and charCount counts the
                // reveal units it adds. codeStartIdx lets a top-message rewind come back to this
                // byte.
                string str = string.Empty;
                int charCount = 0;
                int codeStartIdx = app.scr_msg_idx;
                app.scr_msg_idx++;
                // Peeks at the byte after msgChar. The escape branches use it as a selector and
                // advance scr_msg_idx past it themselves.
                int nextChar = (int)app.scr_data[app.scr_msg_idx] & 255;
                // Shift-JIS lead bytes (0x80–0x9F, and 0xE0 and above) start a two-byte character.
                // It is decoded from the lead byte and its follower, counted as one visible unit,
                // and also appended to a_msg.
                if (msgChar >= 128 && (msgChar < 160 || msgChar >= 224)) {
                  str = this.sjis_to_unicode(
                              app.scr_data, app.scr_msg_idx - 1, 2);
                  app.scr_msg_idx++;
                  msgEmpty = 0;
                  app.msg_null_flg = 0;
                  charCount = 1;
                  app.a_msg[app.scr_msg_line].Append(str);
                } else {
                  // Byte 92 starts an escape, and nextChar picks the command. Each branch steps
                  // scr_msg_idx over its own operands; an unmatched selector leaves only the
                  // escape byte consumed.
                  if (msgChar == 92) {
                    if (nextChar == 71) {
                      // Selector 71 hands off to msg_game_set and parks in wait state 5. That
                      // state keeps the soft-key labels below and is resolved through
                      // scr_hensu[276].
                      this.msg_game_set(app);
                      app.scr_msg_wait = 5;
                    } else if (nextChar == 80) {
                      // Selector 80 marks a choice line. '%@' goes into the text, and sel_cnt
                      // counts the markers. rnd_line_sta and rnd_line_end widen to span every line
                      // holding a marker, for a later shuffle.
                      str = "%@";
                      app.scr_msg_idx++;
                      app.sel_cnt++;
                      if (app.rnd_line_sta > app.scr_msg_line) {
                        app.rnd_line_sta = app.scr_msg_line;
                      }
                      if (app.rnd_line_end < app.scr_msg_line) {
                        app.rnd_line_end = app.scr_msg_line;
                      }
                    } else if (nextChar == 85) {
                      // Selector 85 opens the choice menu. An optional digit-range byte gives the
                      // depth as its offset from KEY_DIR_SHARP, and after the increment uin_sindo
                      // is 1 without such a byte and offset+1 with one. Wait state 2 then runs the
                      // selection, and not_flip_cnt takes shop_sel_wait when that is nonzero.
                      int depthChar = ((int)app.scr_data[app.scr_msg_idx + 1]
                                       & 255);
                      app.uin_sindo = 0;
                      if (depthChar >= KEY_DIR_SHARP &&
                          depthChar <= 57) {
                        app.uin_sindo = (short)(depthChar - KEY_DIR_SHARP);
                        app.scr_msg_idx++;
                      }
                      app.uin_sindo++;
                      app.scr_msg_wait = 2;
                      app.scr_msg_idx++;
                      app.not_flip_cnt = 1;
                      if (app.shop_sel_wait != 0) {
                        app.not_flip_cnt = app.shop_sel_wait;
                      }
                    } else if (nextChar == 67) {
                      // Selector 67 reads one decimal digit as can_idx, the choice used when the
                      // cancel mapping confirms.
                      app.can_idx = int.Parse(this.sjis_to_unicode(
                                          app.scr_data, app.scr_msg_idx + 1,
                                          1));
                      app.scr_msg_idx += 2;
                    } else if (nextChar == 82) {
                      int lineCnt =
                          app.rnd_line_end - app.rnd_line_sta + 1;
                      for (int i = 0; i < lineCnt; i++) {
                        app.rnd_msg_tmp[i] = app.scr_msg[
                            app.rnd_line_sta + i];
                      }
                      if (lineCnt == 2) {
                        app.rnd_idx = (this.srnd(app) & 1);
                      } else {
                        app.rnd_idx = (this.srnd(app) & 7);
                      }
                      for (int j = 0; j < lineCnt; j++) {
                        app.scr_msg[app.rnd_line_sta + j] =
                            app.rnd_msg_tmp[this.rnd_sel_tbl[app.rnd_idx][j]];
                      }
                      app.scr_msg_idx++;
                    } else if (nextChar == 84) {
                      // Selector 84 starts a timed choice. A three-digit number divided by 10
                      // becomes kaiwa_time_add, capped at KEY_DIR_16, so 120 gives 12. When
                      // kaiwa_time reaches 270 the choice is confirmed.
                      app.kaiwa_sel_flg = 1;
                      app.kaiwa_time = 0;
                      app.kaiwa_time_add = (sbyte)(int.Parse(
                          this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1,
                                               3)) / 10);
                      if (app.kaiwa_time_add > KEY_DIR_16) {
                        app.kaiwa_time_add = KEY_DIR_16;
                      }
                      app.scr_msg_idx += 4;
                    } else if (nextChar == 83) {
                      // Selector 83 presets sel_idx from one digit and zeroes entry 2 of that
                      // choice's uin_posi row.
                      app.sel_idx = (sbyte)(int.Parse(this.sjis_to_unicode(
                          app.scr_data, app.scr_msg_idx + 1, 1)));
                      app.scr_msg_idx += 2;
                      app.uin_posi[(int)app.sel_idx][2] = 0;
                    } else if (nextChar == 75 || nextChar == 78 || nextChar == 66) {
                      if (nextChar == 78) {
                        app.mov_next_chk = true;
                      } else if (nextChar == 66) {
                        app.bup_not_clr = true;
                      }
                      app.scr_msg_idx++;
                      // Outside top-message mode the page waits in state 1. A page with no visible
                      // text but some inline code goes to state 4 instead, or to state 6 if every
                      // code had type 106; the outer loop then loads the next message at once.
                      if (app.top_msg_flg == 0) {
                        app.scr_msg_wait = 1;
                        if (msgEmpty != 0 && hasCode != 0) {
                          app.scr_msg_wait = 4;
                          if (onlyJumpCode == 1) {
                            app.scr_msg_wait = 6;
                          }
                        }
                      } else {
                        StringBuilder stringBuilder3 =
                            new StringBuilder();
                        this.del_msg_com(
                            app, app.scr_msg[app.scr_msg_line]);
                        this.del_msg_str(
                            app, stringBuilder3, app.scr_msg[app.scr_msg_line]);
                        app.scr_msg[app.scr_msg_line] = stringBuilder3.ToString();
                        if (app.scr_msg_line > 0) {
                          app.scr_msg[app.scr_msg_line - 1] +=
                              app.scr_msg[app.scr_msg_line];
                          app.scr_msg[app.scr_msg_line] = string.Empty;
                          app.scr_msg_line = 0;
                        }
                        app.top_msg_flg = 2;
                        topMsgState = 0;
                      }
                    } else if (nextChar == 87) {
                      // Selector 87 sets wait state 1 and loads scr_msg_wait_cnt with KEY_DIR_16.
                      // While that counter is nonzero, the mode 0 inner loop stops after each
                      // byte, and each consumed byte lowers it by one.
                      app.scr_msg_wait_cnt = KEY_DIR_16;
                      app.scr_msg_wait = 1;
                      app.scr_msg_idx++;
                    } else if (nextChar == 77) {
                      // Selector 77 sets uin_cnt_max from one digit.
                      app.uin_cnt_max = (sbyte)(int.Parse(this.sjis_to_unicode(
                          app.scr_data, app.scr_msg_idx + 1, 1)));
                      app.scr_msg_idx += 2;
                    } else if (nextChar == 69) {
                      // Selector 69 ends the message like the 255 terminator, but moves to state 4
                      // when the page had codes and no visible text.
                      app.scr_msg_idx_mem = app.scr_msg_idx;
                      app.scr_msg_idx = -1;
                      if (app.old_scr_msg_wait == 0) {
                        app.scr_msg_wait = 1;
                      }
                      if (msgEmpty != 0 && hasCode != 0) {
                        app.scr_msg_wait = 4;
                      }
                    } else if (nextChar >= KEY_DIR_SHARP &&
                               nextChar <= 57) {
                      // An escape followed by a digit-range byte arms lineReset for the next zero
                      // byte.
                      lineReset = 1;
                    }
                  } else {
                    // Any other byte is decoded alone; if it equals KEY_DIR_23 it opens an inline
                    // code.
                    str = this.sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1,
                                               1);
                    if (msgChar == KEY_DIR_23) {
                      // The byte after the opener gives the code type: 110 is a name, 84 starts
                      // top-message mode, 98 reads a buffer, and 81 and 113 print numbers. For 81
                      // the number is formatted through get_str_large_num; for 113 it is written
                      // as plain decimal. Any type other than 106 clears onlyJumpCode.
                      int codeEnd = 0;
                      int nameCode = 0;
                      int bufCode = 0;
                      int numCode = 0;
                      msgChar = ((int)app.scr_data[app.scr_msg_idx] & 255);
                      hasCode = 1;
                      if (msgChar != 106) {
                        onlyJumpCode = 0;
                      }
                      if (msgChar == 110) {
                        nameCode = 1;
                      } else if (msgChar == 84) {
                        app.top_msg_flg = 1;
                        topMsgState = 1;
                      } else if (msgChar == 98) {
                        bufCode = 1;
                      } else if (msgChar == 81) {
                        numCode = 1;
                      } else if (msgChar == 113) {
                        numCode = 2;
                      }
                      // Appends bytes to str until the closing KEY_DIR_23, which is consumed but
                      // not kept, or until a 0 or 255 byte, which is left unread. str then holds
                      // the opener, the type byte and the operands.
                      do {
                        msgChar = ((int)app.scr_data[app.scr_msg_idx] & 255);
                        if (msgChar != 0 && msgChar != 255) {
                          if (msgChar != KEY_DIR_23) {
                            stringBuilder.Append(str);
                            stringBuilder.Append(this.sjis_to_unicode(
                                app.scr_data, app.scr_msg_idx, 1));
                            str = stringBuilder.ToString();
                            stringBuilder.Length = 0;
                          } else {
                            codeEnd = 1;
                          }
                          app.scr_msg_idx++;
                        } else {
                          codeEnd = 1;
                        }
                      } while (codeEnd == 0);
                      // Name code: characters 2–3 give an index and character 4 a length, where
                      // 'A' means 10. Operands '035' give up to 5 characters of ply_name_tbl[3],
                      // clamped to its length. Index KEY_DIR_16 prints scr_hensu[155]+1 or
                      // btl_toppa_klv+1, chosen by flags 221 and 222; larger indices read
                      // tougijyou_emy_grp_name.
                      if (nameCode != 0) {
                        msgChar = int.Parse(str.Substring(2, 2));
                        string lenStr = str.Substring(4, 1);
                        if (lenStr == "A") {
                          nextChar = 10;
                        } else {
                          nextChar = int.Parse(lenStr);
                        }
                        if (msgChar < KEY_DIR_16) {
                          if (nextChar > app.ply_name_tbl[msgChar].Length) {
                            nextChar = app.ply_name_tbl[msgChar].Length;
                          }
                          str =
                              app.ply_name_tbl[msgChar].Substring(0, nextChar);
                        } else if (msgChar == KEY_DIR_16) {
                          if (app.scr_flg[221] != 0) {
                            str =
                                this.get_str_large_num(
                                    app, app.scr_hensu[155] + 1, 1);
                          } else if (app.scr_flg[222] != 0) {
                            str = this.get_str_large_num(
                                app, app.btl_toppa_klv + 1, 1);
                          }
                        } else {
                          // Flat index into groups of three rows of four: scr_hensu[KEY_DIR_4]*12
                          // + scr_hensu[KEY_DIR_5]*4 + scr_hensu[KEY_DIR_SHARP].
                          str =
                              this.tougijyou_emy_grp_name[
                                  app.scr_hensu[KEY_DIR_4] * 4 * 3 +
                                      app.scr_hensu[KEY_DIR_5] * 4 +
                                      app.scr_hensu[KEY_DIR_SHARP]];
                        }
                        charCount = str.Length;
                        app.a_msg[app.scr_msg_line].Append(str);
                      } else if (bufCode != 0) {
                        // Buffer code: character 2 picks a code_put_work_str slot. When the slot
                        // holds '%C', the text from position 3 up to the next '%C' is printed and
                        // stored back, so '%C1Sword%C' becomes 'Sword'. The scr_msg line receives
                        // '%w2' in place of the text, while a_msg receives the text itself.
                        nextChar = msgChar = int.Parse(str.Substring(2, 1));
                        string putStr = str = app.code_put_work_str[msgChar];
                        charCount = str.Length;
                        if (str.IndexOf("%C") >= 0) {
                          msgChar = str.IndexOf("%C", 3);
                          putStr = str.Substring(3, msgChar - 3);
                          charCount = putStr.Length;
                          app.code_put_work_str[nextChar] = putStr;
                        }
                        str = "%w2";
                        app.a_msg[app.scr_msg_line].Append(putStr);
                      } else if (numCode != 0) {
                        // Number code: character 3 selects scr_flg when it is 0 and scr_hensu
                        // otherwise, and character 4 is a digit added to the value. The characters
                        // from 6 up to, but not including, the last give the index. Any parse or
                        // index failure is caught and a fixed error marker is printed instead.
                        try {
                          msgChar = int.Parse(str.Substring(3, 1));
                          nextChar = int.Parse(str.Substring(4, 1));
                          int workIdx = int.Parse(
                              str.Substring(6, str.Length - 6 - 1));
                          if (msgChar == 0) {
                            if (numCode == 1) {
                              str = this.get_str_large_num(
                                  app, app.scr_flg[workIdx] + nextChar, 1);
                            } else {
                              str = string.Empty +
                                    (app.scr_flg[workIdx] + nextChar);
                            }
                          } else if (numCode == 1) {
                            str = this.get_str_large_num(
                                app, app.scr_hensu[workIdx] + nextChar, 1);
                          } else {
                            str = string.Empty +
                                  (app.scr_hensu[workIdx] + nextChar);
                          }
                          charCount = str.Length;
                          app.a_msg[app.scr_msg_line].Append(str);
                        } catch (System.Exception) {
                          str = "##エラー##";
                          charCount = str.Length;
                          app.a_msg[app.scr_msg_line].Append(str);
                        }
                      }
                    } else {
                      // A plain single-byte character is visible, so the page is no longer empty.
                      msgEmpty = 0;
                      app.msg_null_flg = 0;
                      charCount = 1;
                      app.a_msg[app.scr_msg_line].Append(str);
                    }
                    // A later inline code, met while top-message mode is still on and not set in
                    // this pass, ends that mode. The read position rewinds to this code's first
                    // byte so it is read again after the page. State 4 flushes the page, and
                    // topMsgState 2 keeps this code's text out of scr_msg.
                    if (app.top_msg_flg != 0 && topMsgState == 0) {
                      app.top_msg_flg = 0;
                      app.scr_msg_wait = 4;
                      topMsgState = 2;
                      app.scr_msg_idx = codeStartIdx;
                    }
                  }
                }
                // Any non-zero byte clears old_scr_msg_wait, so later line breaks and terminators
                // act normally again.
                app.old_scr_msg_wait = 0;
                if (app.top_msg_flg != 2 && topMsgState != 2 && app.scr_msg_line < 3) {
                  stringBuilder.Append(app.scr_msg[app.scr_msg_line]);
                  stringBuilder.Append(str);
                  app.scr_msg[app.scr_msg_line] = stringBuilder.ToString();
                  stringBuilder.Length = 0;
                  app.scr_msg_cnt[app.scr_msg_line] += charCount;
                  app.scr_msg_cnt_max += charCount * KEY_DIR_6;
                }
              }
            }
          }
        } while (app.scr_msg_idx != -1 &&
                 (mode == 1 ||
                  (app.scr_msg_spd == 0 && app.scr_msg_wait == 0 &&
                   app.scr_msg_wait_cnt == 0)));
        // State 6 is resolved in the same call: the codes are applied, the next message is loaded
        // and the read repeats.
        repeat = 0;
        if (app.scr_msg_wait == 6) {
          this.scr_msg_code_set(app);
          this.next_msg_set(app, 0);
          repeat = 1;
        }
      } while (repeat != 0);
      // Soft-key labels are cleared on every call except in state 5; the mode 0 branches below set
      // them again where needed.
      if (app.scr_msg_wait != 5) {
        app.sftKeyChg = 0;
        app.sftKeyChg2 = 0;
      }
      app.cptDrw |= app.msgFlg;
      // -521 is ~520, so bits 8 and 512 of cptDrw are dropped in two cases. One is while an effect
      // of type 1–3 runs; the other is while effect requests exceed tefe_lock_cnt outside phase
      // KEY_DIR_MAX. mov_next_flg keeps the bits.
      if ((app.efe_draw_flg & 127) == 2 || (app.efe_draw_flg & 127) == 3 ||
          (app.efe_draw_flg & 127) == 1 ||
          (shared_data.effect_req_cnt > app.tefe_lock_cnt &&
           app.gamPha != KEY_DIR_MAX)) {
        if (!app.mov_next_flg) {
          app.cptDrw &= -521;
        }
      }
      // Input and wait-state handling run only in mode 0.
      if (mode == 0) {
        app.map_rewrite_flg = 1;
        // Skip is offered only when scr_hensu[3] is 4 or KEY_DIR_8 and none of the listed blocking
        // flags is set. A double touch or soft key 1 sets scr_flg[136] to 2, stops the message,
        // drops character movement and calls next_msg_set with 1, then clears any shown top
        // messages and returns.
        if (app.scr_flg[137] == 0 &&
            (app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_8) &&
            app.rireki_disp_flg == 0 && app.mes_worp_flg == 0 &&
            app.scr_hensu[276] == 0 && app.scr_flg[136] == 0) {
          app.sftKeyChg = KEY_DIR_3;
          if (this.double_touch_chk(-1) ||
              (app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
            this.snd_req_sub(app, 14, 1);
            app.scr_flg[136] = 2;
            app.old_scr_msg_wait = 0;
            app.scr_msg_wait = 1;
            app.scr_msg_idx = -1;
            app.move_chr_cnt = 0;
            app.move_act_flg = 0;
            this.next_msg_set(app, 1);
            // Every top_msg_tbl row has entry 6 capped at 2. Rows whose entry 5 is positive get
            // entry 0 set to 9999, and the top_msg text they point to is emptied.
            for (int k = 0; k < KEY_DIR_16; k++) {
              if (app.top_msg_tbl[k][6] > 2) {
                app.top_msg_tbl[k][6] = 2;
              }
              if (app.top_msg_tbl[k][5] > 0) {
                app.top_msg_tbl[k][0] = 9999;
                app.top_msg[(int)app.top_msg_tbl[k][2]] = string.Empty;
              }
            }
            this.double_touch_init(false);
            return 1;
          }
        }
        // History is refused after a skip (scr_flg[136] equal to 2) and in the listed
        // scr_hensu[277] states. Key bit 512 or the history button calls rireki_init. During a
        // choice the count is kept in uin_cnt_copy, and a page in state 3 or 4 has its drawing
        // cleared first.
        if (app.scr_flg[177] == 0 &&
            app.scr_flg[136] != 2) {
          if (app.rireki_disp_flg == 0 &&
              app.yad_plate_flg == 0 &&
              app.scr_hensu[277] != 5 &&
              app.scr_hensu[301] == 0 &&
              app.scr_msg_shop_msg_flg == 0 &&
              app.scr_hensu[277] != 8 &&
              app.scr_hensu[277] != 9 &&
              app.scr_hensu[277] != 4 &&
              app.scr_hensu[277] != 10 &&
              app.scr_hensu[277] != 11 &&
              (app.scr_hensu[276] == 0 ||
               (app.scr_hensu[277] != 0 && app.scr_hensu[277] != 2))) {
            app.sftKeyChg2 = KEY_DIR_27;
            if ((app.joyTrg & 512L) != 0L ||
                this.hp_history_btn_chk(1)) {
              this.snd_req_sub(app, 14, 1);
              this.rireki_init(app);
              if (app.scr_msg_wait == 2) {
                if (app.uin_cnt > 0) {
                  app.uin_cnt_copy = app.uin_cnt;
                }
                app.uin_cnt = 0;
              } else if (app.scr_msg_wait == 3 || app.scr_msg_wait == 4) {
                this.cptDraw_clr(app, app.bup_not_clr);
              }
              return 1;
            }
          }
        }
        // State 2 is the choice menu. uin_cnt holds the registered entry count, and sel_idx ranges
        // over uin_cnt/2 choices.
        if (app.scr_msg_wait == 2) {
          if (app.uin_cnt > 0) {
            bool keyDecide = false;
            int selState = 0;
            // Input is read only when no confirm delay runs. Otherwise scr_msg_sel_wait counts
            // down, and reaching 0 sets selState 2, which commits the choice.
            if (app.scr_msg_sel_wait == 0) {
              // With mnuFlg bit KEY_DIR_2, the button acts as cancel. sel_idx becomes can_idx, or,
              // when can_idx is -1, sel_cnt/2-1 if there are four or more markers (6 markers give
              // 2) and 0 otherwise.
              if ((app.mnuFlg & KEY_DIR_2) != 0) {
                long routeKeyButton =
                    SYS_KEY_BUTTON_ON;
                app.sftKeyChg = 3;
                if ((app.joyTrg & routeKeyButton) != 0L) {
                  if (app.can_idx == -1) {
                    if (app.sel_cnt >= 4) {
                      app.sel_idx = (short)(app.sel_cnt / 2 - 1);
                    } else {
                      app.sel_idx = 0;
                    }
                  } else {
                    app.sel_idx = (short)app.can_idx;
                  }
                  keyDecide = true;
                }
              } else if (app.scr_hensu[3] == KEY_DIR_9 ||
                         app.scr_hensu[3] == KEY_DIR_10 ||
                         app.scr_hensu[3] == KEY_DIR_11 ||
                         app.scr_hensu[3] == KEY_DIR_17 ||
                         app.scr_hensu[3] == KEY_DIR_18 ||
                         app.scr_hensu[3] == KEY_DIR_16 ||
                         app.scr_hensu[3] == KEY_DIR_22) {
                // For these scr_hensu[3] values the button picks a fixed choice: 9 when it is
                // KEY_DIR_16, and 2 otherwise.
                long routeKeyButton =
                    SYS_KEY_BUTTON_ON;
                app.sftKeyChg = 4;
                if ((app.joyTrg & routeKeyButton) != 0L) {
                  if (app.scr_hensu[3] == KEY_DIR_16) {
                    app.sel_idx = 9;
                  } else {
                    app.sel_idx = 2;
                  }
                  keyDecide = true;
                }
              } else if (app.scr_hensu[3] == 4 &&
                         app.scr_flg[KEY_DIR_ALL] != 0) {
                // With scr_hensu[3] equal to 4 and scr_flg[KEY_DIR_ALL] set, soft key 1 picks
                // choice 9.
                app.sftKeyChg = 3;
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
                  app.sel_idx = 9;
                  keyDecide = true;
                }
              }
              // Shortcut keys in mask 114688 select a choice when no bit of 1225 is held and no
              // key decision was made. Pressing the current choice's key confirms it. Otherwise
              // the cursor moves with a sound, except in touch mode outside the listed cases,
              // where the press confirms directly.
              if ((app.joyCnt & 1225L) == 0L && !keyDecide &&
                  (app.joyTrg & 114688L) != 0L) {
                int keyIdx = this.get_sc_key_idx(app.joyTrg & 114688L);
                if (app.sel_idx == keyIdx) {
                  selState = 1;
                } else if (this.touch_mode == 0 ||
                           app.scr_hensu[3] == 4 ||
                           app.scr_hensu[3] == KEY_DIR_8 ||
                           app.scr_hensu[3] == KEY_DIR_9 ||
                           app.scr_hensu[3] == KEY_DIR_10 ||
                           app.scr_hensu[3] == KEY_DIR_16 ||
                           app.scr_hensu[3] == KEY_DIR_11 ||
                           app.scr_hensu[3] == KEY_DIR_22 ||
                           app.scr_hensu[3] == KEY_DIR_18 ||
                           app.yad_plate_flg == 2) {
                  this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                } else {
                  selState = 1;
                }
                app.sel_idx = (short)keyIdx;
              }
            } else {
              app.scr_msg_sel_wait--;
              if (app.scr_msg_sel_wait == 0) {
                selState = 2;
              }
            }
            // The decision path runs once the delay and scr_msg_draw_chk are idle and something
            // decided. That can be a key decision, a shortcut, the select key, or a timed choice
            // reaching 270.
            if (app.scr_msg_sel_wait == 0 &&
                app.scr_msg_draw_chk == 0) {
              if (keyDecide ||
                  selState != 0 ||
                  (app.joyTrg & _KEY_DIR_SELECT) != 0L ||
                  (app.kaiwa_sel_flg != 0 && app.kaiwa_time >= 270)) {
                // With yad_plate_flg 0–2, a first select or shortcut press only plays a sound and
                // starts the scr_msg_sel_wait delay; the commit then arrives through selState 2.
                if (selState != 2 && !keyDecide &&
                    (app.yad_plate_flg == 0 || app.yad_plate_flg == 1 ||
                     app.yad_plate_flg == 2)) {
                  if (!keyDecide) {
                    this.snd_req_sub(app, 14, 1);
                  } else {
                    this.snd_req_sub(app, KEY_DIR_1, 1);
                  }
                  if (selState != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0L) {
                    app.scr_msg_sel_wait = KEY_DIR_1;
                  }
                } else {
                  // Commit: a sound plays unless the commit came from the delay. A shuffled
                  // display index is mapped back through rnd_sel_tbl, stored in scr_hensu[4], and
                  // used to find the answer message.
                  if (keyDecide || selState == 1 ||
                      (selState == 0 &&
                       (app.joyTrg & _KEY_DIR_SELECT) != 0L)) {
                    if (!keyDecide) {
                      this.snd_req_sub(app, 14, 1);
                    } else {
                      this.snd_req_sub(app, KEY_DIR_1, 1);
                    }
                  }
                  app.scr_msg_wait = 0;
                  if (!keyDecide && app.rnd_idx != -1) {
                    app.sel_idx = (short)this.rnd_sel_tbl[app.rnd_idx][
                        (int)app.sel_idx];
                  }
                  app.scr_hensu[4] = app.sel_idx;
                  // Answer labels are 4000 + choice + (depth-1)*10. Depth 1 with choice 2 looks up
                  // 4002, and depth 2 with choice 0 looks up 4010.
                  app.scr_msg_idx = this.chk_scr_msg(
                      app, app.scr_msg_idx, 4000 +
                                            (int)app.sel_idx +
                                            ((int)app.uin_sindo - 1) * 10);
                  this.scr_msg_clr(app);
                  // Per-message request flags are zeroed so none carries into the answer message;
                  // -9 is ~8 and drops bit 8 of cptDrw.
                  app.scr_snd_req_flg = (app.scr_bgm_req_flg = 0);
                  app.mes_gold_flg = (app.mes_medal_flg = (app.mes_vib_flg = 0));
                  app.mes_fuki_bit = 0;
                  app.tefe_set_flg = 0;
                  app.top_msg_set_flg = 0;
                  app.item_clr_flg = 0;
                  app.item_set_flg = 0;
                  app.mes_befe_bit = 0;
                  app.mes_hen_bit = 0;
                  app.mes_flg_bit = 0;
                  app.mes_flg_hen_rnd_cnt = 0;
                  app.mes_flg_hen_rnd_bit = 0;
                  app.mes_kakin_point_flg = 0;
                  app.cptDrw &= -9;
                  if (app.scr_hensu[7] == 0) {
                    app.map_rewrite_flg = 1;
                  }
                  // After a choice, not_flip_cnt is 3 by default. It becomes 0 when scr_hensu[3]
                  // is KEY_DIR_19, and 4 when it is KEY_DIR_9 or KEY_DIR_10.
                  this.bup_set(app, 0, 3);
                  app.not_flip_cnt = 3;
                  if (app.scr_hensu[3] == KEY_DIR_19) {
                    app.not_flip_cnt = 0;
                  } else if (app.scr_hensu[3] == KEY_DIR_9 ||
                             app.scr_hensu[3] == KEY_DIR_10) {
                    app.not_flip_cnt = 4;
                  }
                  // A choice opened with mnuFlg bit USER_KEY_BUTTON_MAX drops bit 64 (-65 is ~64)
                  // from mnuFlg and cptDrw, restores cur_col and requests a map redraw.
                  if ((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0) {
                    app.mnuFlg &= -65;
                    app.cptDrw &= -65;
                    app.cur_col = app.last_cur_col;
                    app.map_rewrite_flg = 1;
                  }
                }
              } else if ((app.joyCnt & 8L) != 0L) {
                // Key bits 8 and 1 step the cursor forward and back, wrapping over uin_cnt/2
                // choices. With uin_cnt 6, index 2 moves on to 0, and index 0 moves back to 2.
                app.sel_idx++;
                app.sel_idx %= (short)(app.uin_cnt / 2);
                this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
              } else if ((app.joyCnt & 1L) != 0L) {
                app.sel_idx--;
                if (app.sel_idx < 0) {
                  app.sel_idx += (short)(app.uin_cnt / 2);
                }
                this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
              }
            }
            // uin_cnt is saved in uin_cnt_copy and zeroed on every pass through state 2.
            app.uin_cnt_copy = app.uin_cnt;
          }
          app.uin_cnt = 0;
        } else if (app.scr_msg_wait == 5) {
          // State 5, entered from escape selector 71, waits for scr_hensu[276] to be 1. It then
          // loads the next message and resets choice state.
          if (app.scr_hensu[276] == 1) {
            app.scr_hensu[276] = 0;
            this.next_msg_set(app, 0);
            this.bup_init(app);
            app.uin_cnt_copy = 0;
            app.uin_cnt_max = 0;
            app.uin_cnt = 0;
            app.sel_idx = 0;
            app.uin_sindo = 0;
            app.map_rewrite_flg = 1;
            app.cptDrw &= -9;
          }
        } else if (app.scr_msg_wait == 3) {
          // State 3 waits for effects, pending effect requests, the fairy return and character
          // movement before loading the next message. bup_not_clr is read on entry, so cptDraw_clr
          // gets the value from before next_msg_set runs.
          bool bup_not_clr = app.bup_not_clr;
          if (app.efe_draw_flg != 0) {
            if ((app.efe_draw_flg & 128) == 0) {
              this.disp_efe_ctrl(app);
            } else {
              app.efe_draw_flg = 0;
            }
          } else {
            if (shared_data.effect_req_cnt <= app.tefe_lock_cnt) {
              // Fairy return: with scr_flg[80] off it simply ends. In step 1 the fairies move
              // three times, all targets take the player's position, and the step becomes 3. Step
              // 3 waits until all three fairies reach their targets, or counts them as arrived
              // when scr_hensu[7932 + scr_hensu[7943]*4] is negative.
              if (app.fairy_end_flg != 0) {
                if (app.scr_flg[80] == 0) {
                  app.fairy_end_flg = 0;
                } else if (app.fairy_end_flg == 1) {
                  this.fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
                  this.fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
                  this.fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
                  app.fairy_obj_x[0] = app.gchr_x[app.plyIdx];
                  app.fairy_obj_y[0] = app.gchr_y[app.plyIdx];
                  app.fairy_obj_x[1] = app.gchr_x[app.plyIdx];
                  app.fairy_obj_y[1] = app.gchr_y[app.plyIdx];
                  app.fairy_obj_x[2] = app.gchr_x[app.plyIdx];
                  app.fairy_obj_y[2] = app.gchr_y[app.plyIdx];
                  app.fairy_end_flg = 3;
                } else {
                  int arrivedCnt = 0;
                  if (app.scr_hensu[
                        7932 + app.scr_hensu[7943] * 4] >= 0) {
                    for (int l = 0; l < 3; l++) {
                      if (app.fairy_x[l] == app.fairy_obj_x[l] &&
                          app.fairy_y[l] == app.fairy_obj_y[l]) {
                        arrivedCnt++;
                      }
                    }
                  } else {
                    arrivedCnt = 3;
                  }
                  if (arrivedCnt >= 3) {
                    app.scr_flg[80] = 0;
                    app.fairy_end_flg = 0;
                  }
                }
              } else if (app.move_chr_cnt == 0 ||
                         (app.move_aft_eve != -1 &&
                          app.move_chr_cnt == 1) ||
                         app.mov_next_chk) {
                if (app.mov_next_chk) {
                  app.mov_next_flg = true;
                  app.mov_next_chk = false;
                }
                this.next_msg_set(app, 0);
              }
            }
          }
          this.cptDraw_clr(app, bup_not_clr);
          shared_data.sys_window_flg |= 1;
        } else if (app.scr_msg_wait == 4) {
          // State 4 applies the page's inline codes and clears the page. It sets old_scr_msg_wait
          // so the next line break and terminator are passed over, then continues as state 3.
          this.scr_msg_code_set(app);
          this.cptDraw_clr(app, app.bup_not_clr);
          app.old_scr_msg_wait = 1;
          this.scr_msg_clr(app);
          app.scr_msg_wait = 3;
          this.mes_chr_make_chk(app);
          shared_data.sys_window_flg |= 1;
        } else {
          // States 0 and 1 reveal and advance. When no byte was consumed in this call and effects
          // are finished, the page may advance; otherwise only the reveal counter moves.
          if (msgProcessed == 0 &&
              (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0) &&
              (shared_data.effect_req_cnt <= app.tefe_lock_cnt ||
               app.gamPha == KEY_DIR_MAX)) {
            // Three things advance the page. One is the select key held on a visible page while
            // mov_next_flg is off. Another is mov_next_flg once movement ends. The third is an
            // empty page whose effect has finished its key wait.
            if ((app.msg_null_flg == 0 && !app.mov_next_flg &&
                 ((app.joyCntPad & _KEY_DIR_SELECT) != 0L ||
                  (app.joyCnt & _KEY_DIR_SELECT) != 0L)) ||
                (app.mov_next_flg &&
                 ((app.move_chr_cnt == 0) ||
                  ((app.move_aft_eve != -1) && (app.move_chr_cnt == 1)))) ||
                ((app.msg_null_flg == 1) && ((app.efe_draw_flg & 128) != 0) &&
                 (app.efe_draw_key_wait == 0))) {
              // joyCntPadCnt is reloaded to 10 when no pad key is held.
              if (app.joyCntPad == 0L) {
                app.joyCntPadCnt = 10L;
              }
              if ((app.efe_draw_flg & 128) != 0 &&
                  app.efe_draw_key_wait == 0) {
                app.scr_msg_put_cnt = app.scr_msg_cnt_max;
              }
              app.mov_next_flg = false;
              // The first advance completes the reveal: scr_msg_put_cnt jumps to its maximum and
              // joy_wait is set to 3. A press after the page is fully shown stops the voice and
              // loads the next message.
              if (app.scr_msg_draw_chk <= 0) {
                if (app.scr_msg_put_cnt < app.scr_msg_cnt_max) {
                  app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                  app.joy_wait = 3L;
                } else {
                  this.snd_stop(app, 1);
                  this.next_msg_set(app, 1);
                }
              }
            } else {
              // scr_msg_put_cnt grows by scr_msg_cnt_add per call unless not_flip_cnt holds it,
              // and it is clamped to the maximum. sys_save[6] equal to 2 shows the whole page at
              // once.
              if (app.not_flip_cnt == 0) {
                app.scr_msg_put_cnt += app.scr_msg_cnt_add;
              }
              if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max ||
                  app.sys_save[6] == 2) {
                app.scr_msg_put_cnt = app.scr_msg_cnt_max;
              }
              // While text is still revealing and a name window is shown, voice_req(KEY_DIR_14)
              // fires at most once per 0.24 seconds of Time.time, timed through time_f.
              if (app.name_win_cod != 999 && app.name_win_idx != 0 &&
                  app.scr_msg_put_cnt < app.scr_msg_cnt_max &&
                  Time.time - app.time_f >= 0.24f) {
                app.time_f = Time.time;
                Slb.SndDrv.voice_req(KEY_DIR_14);
              }
            }
          } else {
            // The same reveal step runs while bytes were read in this call or effects are running.
            // With mov_next_flg set, a running effect is also advanced here.
            if (app.not_flip_cnt == 0) {
              app.scr_msg_put_cnt += app.scr_msg_cnt_add;
            }
            if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max ||
                app.sys_save[6] == 2) {
              app.scr_msg_put_cnt = app.scr_msg_cnt_max;
            }
            if (app.mov_next_flg && app.efe_draw_flg != 0) {
              if ((app.efe_draw_flg & 128) == 0) {
                this.disp_efe_ctrl(app);
              } else {
                app.efe_draw_flg = 0;
              }
            }
            if (app.name_win_cod != 999 && app.name_win_idx != 0 &&
                app.scr_msg_put_cnt < app.scr_msg_cnt_max &&
                Time.time - app.time_f >= 0.24f) {
              app.time_f = Time.time;
              Slb.SndDrv.voice_req(KEY_DIR_14);
            }
          }
        }
      }
      result = 1;
    } else {
      // Interpreter path: opcodes are read one at a time from scr_idx, and uin_sindo starts at 0
      // for any choice that a message opened here will show.
      bool scrStop = false;
      app.uin_sindo = 0;
      do {
        // The opcode takes one position, and its operands follow at scr_idx, scr_idx+2 and so on.
        // Each case moves scr_idx past its own operands, while an unknown opcode moves only past
        // itself.
        int pos = app.scr_idx;
        app.scr_idx = pos + 1;
        int code = this.get_scr_code(app, pos, 0);
        int arg0;
        int arg1;
        switch (code) {
        // Opcode 23 sets flag arg0 to arg1. A nonzero write to flags 230–399 happens only when
        // flg_eve_sys_set_chk accepts event index arg0-230. Flags KEY_SENSOR_INIT and 65 also go
        // through scr_flg_set.
        case 23: {
          arg0 = this.get_scr_code(app, app.scr_idx, 1);
          arg1 = this.get_scr_code(app, app.scr_idx + 2, 1);
          if (arg1 == 0 || arg0 < 230 || arg0 >= 400 ||
              this.flg_eve_sys_set_chk(
                  app, arg0 - 230)) {
            app.scr_flg[arg0] = (sbyte)arg1;
            if (arg0 == KEY_SENSOR_INIT || arg0 == 65) {
              this.scr_flg_set(app, arg0, arg1);
            }
          }
          // Flag 1 turns the event character's facing one step back, wrapping from 0 to 3.
          if (arg0 == 1) {
            app.gchr_muki[app.eve_chr_num]--;
            if (app.gchr_muki[app.eve_chr_num] < 0) {
              app.gchr_muki[app.eve_chr_num] = 3;
            }
          } else {
            // Setting flag KEY_SENSOR_INIT, 58 or 65 to 1 while scr_flg[KEY_DIR_23] is 1, 2 or 5
            // respectively stores the player's facing and calls world_ride_pos_set. Flag
            // KEY_DIR_23 set to 2 with kakoi_hit_chk(999) positive zeroes air_ship_ofy and reloads
            // air_ship_addy.
            if (arg0 == KEY_SENSOR_INIT && arg1 == 1 &&
                app.scr_flg[KEY_DIR_23] == 1) {
              app.scr_flg[KEY_DIR_25] = app.gchr_muki[app.plyIdx];
              this.world_ride_pos_set(
                  app, 0, 2, app.gchr_muki[app.plyIdx]);
            } else if (arg0 == 58 && arg1 == 1 &&
                       app.scr_flg[KEY_DIR_23] == 2) {
              app.scr_flg[KEY_DIR_26] = app.gchr_muki[app.plyIdx];
              this.world_ride_pos_set(
                  app, 1, 2, app.gchr_muki[app.plyIdx]);
            } else if (arg0 == 65 && arg1 == 1 &&
                       app.scr_flg[KEY_DIR_23] == 5) {
              app.scr_flg[KEY_DIR_17] = app.gchr_muki[app.plyIdx];
              this.world_ride_pos_set(
                  app, 2, 2, app.gchr_muki[app.plyIdx]);
            } else if (arg0 == KEY_DIR_23 && arg1 == 2 &&
                       this.kakoi_hit_chk(app, 999) > 0) {
              app.air_ship_ofy = 0;
              app.air_ship_addy = KEY_DIR_SC_UP;
            }
          }
          app.scr_idx += 4;
          // Opcode 23 sets chrMakChk for every flag except KEY_DIR_22, so the next end opcode
          // reruns the character-making check.
          if (arg0 != KEY_DIR_22) {
            app.chrMakChk = true;
          }
          break;
        }
        // Opcode 24 sets variable arg0 to arg1, with 3996–3999 used as commands instead. 3998
        // stages an analytics value, and 3999 sends it for index arg1, using 1 when nothing was
        // staged. 3996 stages a trophy number, and 3997 sets that trophy with arg1. arg0 -1 skips
        // the write.
        case 24: {
          arg0 = this.get_scr_code(app, app.scr_idx, 1);
          arg1 = this.get_scr_code(app, app.scr_idx + 2, 1);
          if (arg0 == 3998) {
            code_analytics_value = arg1;
            arg0 = -1;
          } else if (arg0 == 3999) {
            if (code_analytics_value == 0) {
              code_analytics_value = 1;
            }
            this.analytics_send_idx(app, arg1, code_analytics_value);
            code_analytics_value = 0;
            arg0 = -1;
          } else if (arg0 == 3996) {
            code_trophy_num = arg1;
            arg0 = -1;
          } else if (arg0 == 3997) {
            this.scr_trophy_set(app, code_trophy_num, arg1);
            arg0 = -1;
          } else if (arg0 == KEY_DIR_SC_UP) {
            if (arg1 == 2) {
            } else if (arg1 == 3) {
              arg1 = this.srnd(app) % ((int)app.scr_hensu[298] +
                                        1);
            } else if (arg1 == 14) {
              arg1 = 30000 + app.makParDat[0];
            } else {
              arg1 = 0;
            }
          }
          if (arg0 >= 0) {
            app.scr_hensu[arg0] = (short)arg1;
          }
          // Writing variable 278 runs event checks. With 0, it stores 9999 in scr_hensu[275], runs
          // eve_msg_go_chk_sub and sets flag 230 + map_msg_eve when that is below 2000 and
          // allowed. With 1, it runs eve_msg_go_chk; with 2, it reruns the event stored in
          // scr_hensu[275].
          if (arg0 == 278) {
            if (arg1 == 0) {
              int eventNo = 9999;
              app.scr_hensu[275] = (short)eventNo;
              this.eve_msg_go_chk_sub(app, (short)eventNo);
              if (eventNo == 9999) {
                int flgNo = 230 + app.map_msg_eve;
                if (flgNo < 2000 &&
                    this.flg_eve_sys_set_chk(
                        app, flgNo - 230)) {
                  app.scr_flg[flgNo] = 1;
                }
              }
            } else if (arg1 == 1) {
              this.eve_msg_go_chk(app);
            } else if (arg1 == 2) {
              this.eve_msg_go_chk_sub(
                  app, app.scr_hensu[275]);
            }
          } else if (arg0 == 275 && arg1 == 9998) {
            // Writing 9998 to variable 275 replaces it with chk_event's result, while writing
            // variable 301 builds the shop menu.
            app.scr_hensu[275] = this.chk_event(
                app, 0, app.scr_hensu[1090]);
          } else if (arg0 == 301) {
            this.shop_menu_make(
                app, app.scr_hensu[301], app.makParDat[0]);
          }
          app.scr_idx += 4;
          app.chrMakChk = true;
          break;
        }
        // Opcode 25 jumps to the third operand when flag arg0 equals arg1; otherwise it skips its
        // six operand bytes.
        case 25: {
          arg0 = this.get_scr_code(app, app.scr_idx, 1);
          arg1 = this.get_scr_code(app, app.scr_idx + 2, 1);
          int jumpIdx = this.get_scr_code(app, app.scr_idx + 4, 2);
          if (app.scr_flg[arg0] == arg1) {
            app.scr_idx = jumpIdx;
          } else {
            app.scr_idx += 6;
          }
          break;
        }
        // Opcode 26 hands the test to chk_hensu with its operands passed as (arg1, arg2, arg0) and
        // jumps when the result is nonzero.
        case 26: {
          arg0 = this.get_scr_code(app, app.scr_idx, 1);
          arg1 = this.get_scr_code(app, app.scr_idx + 2, 1);
          int arg2 = this.get_scr_code(app, app.scr_idx + 4, 1);
          int jumpIdx = this.get_scr_code(app, app.scr_idx + 6, 2);
          if (this.chk_hensu(app, arg1, arg2, arg0) !=
              0) {
            app.scr_idx = jumpIdx;
          } else {
            app.scr_idx += 8;
          }
          break;
        }
        // Opcodes 27 and 28 copy a flag or a variable, indexed by the second operand, into work
        // slot arg0; code compared with KEY_DIR_13 picks which array.
        case 27:
        case 28: {
          arg0 = this.get_scr_code(app, app.scr_idx, 2);
          arg1 = this.get_scr_code(app, app.scr_idx + 2, 1);
          arg1 = ((code == KEY_DIR_13)
                       ? ((int)app.scr_flg[arg1])
                       : ((int)app.scr_hensu[arg1]));
          this.set_scr_work(app, arg0, arg1);
          app.scr_idx += 4;
          break;
        }
        // Opcodes 22 and 37 start a message by label. A label above 65535 that opcode 38 parked in
        // scr_work32 replaces the second operand once and is then cleared. A found label sets
        // scr_msg_idx, which ends the loop.
        case 22:
        case 37:
          app.joy_wait = 3L;
          arg0 = this.get_scr_code(app, app.scr_idx,
                                    (code == KEY_DIR_8) ? 2 : 1);
          if (app.scr_work32 != 0) {
            arg1 = app.scr_work32;
            app.scr_work32 = 0;
          } else {
            arg1 = this.get_scr_code(app, app.scr_idx + 2, 1);
          }
          app.scr_msg_idx = this.chk_scr_msg(app, arg0, arg1);
          if (app.scr_msg_idx != -1) {
            this.scr_msg_clr(app);
          }
          app.scr_idx += 4;
          break;
        // Opcodes 21 and 32 store the second operand, read in mode 1 or 2 depending on the opcode,
        // in work slot arg0.
        case 21:
        case 32:
          arg1 = this.get_scr_code(app, app.scr_idx + 2,
                                    (code == KEY_DIR_7) ? 1 : 2);
          arg0 = this.get_scr_code(app, app.scr_idx, 2);
          this.set_scr_work(app, arg0, arg1);
          app.scr_idx += 4;
          break;
        // Opcodes 9–14 compare two operands (==, !=, <, >, <=, >=) and jump to the third on
        // success; otherwise they skip their six operand bytes.
        case 9:
          arg0 = this.get_scr_code(app, app.scr_idx, 1);
          arg1 = this.get_scr_code(app, app.scr_idx + 2, 1);
          if (arg0 == arg1) {
            app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
          } else {
            app.scr_idx += 6;
          }
          break;
        case 10:
          arg0 = this.get_scr_code(app, app.scr_idx, 1);
          arg1 = this.get_scr_code(app, app.scr_idx + 2, 1);
          if (arg0 != arg1) {
            app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
          } else {
            app.scr_idx += 6;
          }
          break;
        case 11:
          arg0 = this.get_scr_code(app, app.scr_idx, 1);
          arg1 = this.get_scr_code(app, app.scr_idx + 2, 1);
          if (arg0 < arg1) {
            app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
          } else {
            app.scr_idx += 6;
          }
          break;
        case 12:
          arg0 = this.get_scr_code(app, app.scr_idx, 1);
          arg1 = this.get_scr_code(app, app.scr_idx + 2, 1);
          if (arg0 > arg1) {
            app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
          } else {
            app.scr_idx += 6;
          }
          break;
        case 13:
          arg0 = this.get_scr_code(app, app.scr_idx, 1);
          arg1 = this.get_scr_code(app, app.scr_idx + 2, 1);
          if (arg0 <= arg1) {
            app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
          } else {
            app.scr_idx += 6;
          }
          break;
        case 14:
          arg0 = this.get_scr_code(app, app.scr_idx, 1);
          arg1 = this.get_scr_code(app, app.scr_idx + 2, 1);
          if (arg0 >= arg1) {
            app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
          } else {
            app.scr_idx += 6;
          }
          break;
        // Opcodes 15–19 read the first operand as a value (mode 1) and combine it with arg1. The
        // result is stored through set_scr_work using the same operand read as an index (mode 2).
        // Division and remainder by zero yield 0 instead of throwing.
        case 15:
        case 16:
        case 17:
        case 18:
        case 19: {
          arg0 = this.get_scr_code(app, app.scr_idx, 1);
          int workIdx = this.get_scr_code(app, app.scr_idx, 2);
          arg1 = this.get_scr_code(app, app.scr_idx + 2, 1);
          switch (code) {
            case 15:
              arg0 += arg1;
              break;
            case 16:
              arg0 -= arg1;
              break;
            case 17:
              arg0 *= arg1;
              break;
            case 18:
              arg0 = ((arg1 != 0)
                           ? (arg0 / arg1)
                           : 0);
              break;
            case 19:
              arg0 = ((arg1 != 0)
                           ? (arg0 % arg1)
                           : 0);
              break;
          }
          this.set_scr_work(app, workIdx, arg0);
          app.scr_idx += 4;
          break;
        }
        // Opcode 255 is skipped together with two following positions.
        case 255:
          app.scr_idx += 2;
          break;
        // Opcode 0 ends the step. If chrMakChk is set and scr_hensu[1] is nonzero, the
        // character-making check runs once and chrMakChk is cleared.
        case 0:
          if (app.chrMakChk && (int)app.scr_hensu[1] != 0) {
            if (this.scr_action_chk(
                app, app.scr_hensu[1],
                this.tbl_make_base[0], this.tbl_make_makFlg[0]) >= 0) {
              this.char_make_ctrl(app);
            }
            app.chrMakChk = false;
          }
          scrStop = true;
          break;
        // Opcode 4 is a jump table. The selector read from the slot named by the second operand
        // indexes two-byte entries, so selector 3 reads its target at tableIdx + 6.
        case 4: {
          int tableIdx = this.get_scr_code(app, app.scr_idx, 2);
          int selWorkIdx = this.get_scr_code(app, app.scr_idx + 2, 2);
          int sel = this.get_scr_code(app, selWorkIdx, 1);
          tableIdx += sel * 2;
          app.scr_idx = this.get_scr_code(app, tableIdx, 2);
          break;
        }
        // Opcode 1 jumps unconditionally to its operand.
        case 1:
          app.scr_idx = this.get_scr_code(app, app.scr_idx, 2);
          break;
        // Opcode 35 is a table call: it works like opcode 4 but first pushes scr_idx+4 as the
        // return address. Calls nest at most 7 deep; at that depth no call is made.
        case 35: {
          if (app.ret_cnt < 7) {
            int tableIdx = this.get_scr_code(app, app.scr_idx, 2);
            int selWorkIdx = this.get_scr_code(app, app.scr_idx + 2, 2);
            int sel = this.get_scr_code(app, selWorkIdx, 1);
            tableIdx += sel * 2;
            app.ret_idx[app.ret_cnt++] = app.scr_idx + 4;
            app.scr_idx = this.get_scr_code(app, tableIdx, 2);
          }
          break;
        }
        // Opcodes 29 and 30 call the address in their operand and push scr_idx+2. Opcode 31 pops
        // that address to return, and does nothing when the stack is empty.
        case 29:
        case 30: {
          if (app.ret_cnt < 7) {
            app.ret_idx[app.ret_cnt++] = app.scr_idx + 2;
            app.scr_idx = this.get_scr_code(
                app, app.scr_idx,
                (code == KEY_DIR_15)
                    ? 2
                    : 1);
          }
          break;
        }
        case 31:
          if (app.ret_cnt > 0) {
            app.ret_cnt--;
            app.scr_idx = app.ret_idx[app.ret_cnt];
          }
          break;
        // Opcode 2 starts a message at a direct address, which ends this loop.
        case 2:
          app.joy_wait = 3L;
          app.scr_msg_idx = this.get_scr_code(app, app.scr_idx, 2);
          app.scr_idx += 2;
          this.scr_msg_clr(app);
          break;
        // Opcode 3 stores its first operand in a work slot, turning 0 into 1; a negative slot
        // index skips the store.
        case 3: {
          int setValue = this.get_scr_code(app, app.scr_idx, 1);
          if (setValue == 0) {
            setValue = 1;
          }
          int workIdx = this.get_scr_code(app, app.scr_idx + 2, 2);
          if (workIdx >= 0) {
            this.set_scr_work(app, workIdx, setValue);
          }
          app.scr_idx += 4;
          break;
        }
        case 6:
        case 7:
        case 8: {
          // Opcodes 6–8 look up action actNo in the make table for their opcode; on a hit, actIdx
          // is moved one past the returned position. 6 runs character making, and 8 starts the
          // message at the address stored there. 7 sets scr_hensu[3] from a byte and, for values 4
          // or KEY_DIR_8 with the player's gchr_flg clear, runs character making and stops.
          int actNo = this.get_scr_code(app, app.scr_idx, 2);
          app.scr_idx += 2;
          int makeBase = this.tbl_make_base[code - 6];
          int actIdx = this.scr_action_chk(
              app, actNo, makeBase, this.tbl_make_makFlg[code - 6]);
          if (actIdx >= 0) {
            actIdx++;
            switch (code) {
              case 6: {
                this.char_make_ctrl(app);
                break;
              }
              case 7: {
                app.scr_hensu[3] = (short)this.get_byte_code(app, actIdx);
                if (app.gchr_flg[app.plyIdx] == 0 &&
                    (app.scr_hensu[3] == 4 ||
                     app.scr_hensu[3] == KEY_DIR_8)) {
                  this.char_make_ctrl(app);
                  scrStop = true;
                }
                break;
              }
              case 8: {
                app.scr_msg_idx = this.get_scr_code(app, actIdx, 2);
                break;
              }
            }
          }
          break;
        }
        case 33: {
          // Opcode 33 warps: helpers are reset first, and nothing further happens when the
          // player's hp is 0. makParCnt picks the form. One value selects a map, with 192–196
          // giving scr_hensu[6] 3. More than three give position, facing and map, while exactly
          // three call chara_worp and refresh the map name. Zero derives the map as
          // scr_hensu[299]*4 + scr_hensu[300].
          this.worp_chr_clr(app);
          this.GSYS.route_ctrl_init(1);
          this.zoom_tx = (this.zoom_ty = -1);
          if (app.gchr_hp[app.plyIdx] == 0) {
            break;
          }
          this.efe_wait_set(app, 1);
          arg0 = this.get_scr_code(app, app.scr_idx, 1);
          app.worpPosX = -1;
          if (arg0 == 99) {
            app.worpFlg = 1;
          } else {
            app.worpFlg = 2;
          }
          if (app.makParCnt == 1) {
            switch (app.makParDat[0]) {
              case 192:
              case 193:
              case 194:
              case 195:
              case 196:
                app.scr_hensu[6] = 3;
                break;
              default:
                app.worpMap = app.makParDat[0];
                app.scr_hensu[6] = 6;
                break;
            }
          } else if (app.makParCnt > 3) {
            app.worpPosX = app.makParDat[0];
            app.worpPosY = app.makParDat[1];
            app.worpMuki = (sbyte)app.makParDat[2];
            app.worpMap = app.makParDat[3];
            app.scr_hensu[6] = 6;
            this.snd_req_sub(app, KEY_DIR_15, 1);
          } else if (app.makParCnt == 3) {
            this.chara_worp(app, (short)app.makParDat[0], (short)app.makParDat[1],
                       (sbyte)app.makParDat[2]);
            if (app.scr_tobi_flg != 0) {
              app.scr_tobi_flg = 2;
            }
            if (app.map_name_floor_flg >= 0) {
              app.map_name_idx = -1;
              app.map_name_cancel = 0;
              this.map_name_chk(app, app.scr_hensu[260]);
              app.scr_flg[71] = 10;
            }
            this.snd_req_sub(app, KEY_DIR_15, 1);
          } else if (app.makParCnt == 0) {
            app.worpMap = (((int)app.scr_hensu[299] << 2) +
                           (int)app.scr_hensu[300]);
            app.scr_hensu[6] = 6;
          }
          app.scr_idx += 2;
          break;
        }
        case 34:
          // Opcode 34 moves a character. While chr_mov_ctrl returns false, scr_idx steps back onto
          // the opcode and the loop stops, so the opcode runs again on the next call.
          arg0 = this.get_scr_code(app, app.scr_idx, 2);
          if (this.chr_mov_ctrl(app, arg0)) {
            app.scr_idx += 2;
          } else {
            app.scr_idx--;
            scrStop = true;
          }
          break;
        case 36:
          // Opcode 36 sets item_chk_cnt and stores item_chk's result in scr_flg[1]; an item value
          // of 65535 skips the check.
          arg0 = this.get_scr_code(app, app.scr_idx, 1);
          arg1 = this.get_scr_code(app, app.scr_idx + 2, 1);
          app.item_chk_cnt = this.get_scr_code(app, app.scr_idx + 4, 1);
          if (arg0 != 65535) {
            app.scr_flg[1] = (sbyte)this.item_chk(app, arg0, arg1);
          }
          app.scr_idx += 6;
          break;
        case 38: {
          arg0 = this.get_scr_code(app, app.scr_idx, 1);
          // With 6666, the stored label is 20000 + high byte*1000 + low byte of scr_hensu[288], so
          // 0x0203 gives 22003.
          if (arg0 == 6666) {
            arg0 = this.get_scr_code(app, app.scr_idx, 2);
            arg1 = 20000 + (((int)app.scr_hensu[288] >> 8) & 255) * 1000 +
                    ((int)app.scr_hensu[288] & 255);
            this.set_scr_work(app, arg0, arg1);
            app.scr_idx += 2;
          } else {
            arg0 = this.get_scr_code(app, app.scr_idx, 2);
            // Otherwise the label starts from scr_hensu[10], with 200 treated as 0.
            arg1 = (int)app.scr_hensu[10];
            if (arg1 == 200) {
              arg1 = 0;
            }
            sbyte talkEnable = 1;
            // A fourth makParDat value gates the label on flag makParDat[2]. Mode 0 needs that
            // flag to be 0, and other modes need 1, 2 or 4; a failed gate gives 8888.
            if (app.makParCnt >= 4) {
              if (app.makParDat[3] == 0) {
                if (app.scr_flg[app.makParDat[2]] != 0) {
                  talkEnable = 0;
                }
              } else if (app.scr_flg[app.makParDat[2]] != 1 &&
                         app.scr_flg[app.makParDat[2]] != 2 &&
                         app.scr_flg[app.makParDat[2]] != 4) {
                talkEnable = 0;
              }
            }
            if (talkEnable != 0) {
              // Three values give 30000 + a*10000 + b*100 + c%100, so [1, 2, 345] gives 40245.
              // Fewer give b%1000 + a*1000, so [3, 1234] gives 3234. Results above 65535 go to
              // scr_work32 for opcodes 22 and 37.
              if (app.makParCnt >= 3) {
                arg1 = app.makParDat[2] % 100;
                arg1 += 30000 + app.makParDat[0] * 10000 +
                         app.makParDat[1] * 100;
              } else {
                if (app.makParCnt >= 2) {
                  arg1 = app.makParDat[1];
                }
                arg1 %= 1000;
                if (app.makParCnt >= 1) {
                  arg1 += app.makParDat[0] * 1000;
                }
              }
            } else {
              arg1 = 8888;
            }
            app.scr_work32 = 0;
            if (arg1 > 65535) {
              app.scr_work32 = arg1;
            } else {
              this.set_scr_work(app, arg0, arg1);
            }
            app.scr_idx += 2;
            break;
          }
          break;
        }
        case 39: {
          arg0 = this.get_scr_code(app, app.scr_idx, 2);
          // Opcode 39 takes a box's contents from makParDat, which holds three values per box
          // (kind, index, count) at chkChrHit*3. scr_flg[3] equal to 99 means report only, with no
          // change to state.
          if (app.chkChrHit >= 0) {
            bool checkOnly = false;
            int itemNo = -1;
            int itemKind = ((int)app.makParDat[app.chkChrHit * 3] & 255);
            int itemIdx = ((int)app.makParDat[app.chkChrHit * 3 + 1] & 255);
            int itemNum = ((int)app.makParDat[app.chkChrHit * 3 + 2] & 255);
            if (app.scr_flg[3] == 99) {
              checkOnly = true;
            }
            // Kind 5 is gold worth count times index. It is added to the value read by sint_get at
            // scr_hensu[308] unless the total would pass 99999999. scr_flg[2] reports 1 when it
            // fits and 2 when it does not.
            if (itemKind == 5) {
              itemNum *= itemIdx;
              int gold = this.sint_get(app, app.scr_hensu, 308);
              gold += itemNum;
              if (gold <= 99999999) {
                if (!checkOnly) {
                  this.sint_set(app, app.scr_hensu, 308, gold);
                }
                app.scr_flg[2] = 1;
              } else {
                app.scr_flg[2] = 2;
              }
              app.item_col_idx2 = -1;
              app.item_col_idx = 10;
              app.code_put_work_str[0] = string.Format(
                  "{0} GOLD", itemNum);
              app.code_put_work[0] = 1;
            } else {
              // Other kinds map to item_base_tbl[kind] + index, and item_chk is called in mode 3
              // with item_chk_cnt set to the count.
              itemNo = this.item_base_tbl[itemKind] + itemIdx;
              app.item_col_idx2 = this.item_icon_ptn_get(
                  app, itemNo);
              app.item_col_idx = 10 + itemKind;
              app.item_chk_cnt = itemNum;
              this.item_chk(app, itemNo, 3);
              app.code_put_work_str[0] = item_nam_tbl[itemNo];
              app.code_put_work[0] = itemNum;
            }
            app.scr_hensu[318] = (short)app.code_put_work[0];
            app.scr_flg[3] = (sbyte)itemKind;
            if (!checkOnly) {
              if (app.scr_flg[3] == 0) {
                this.snd_req_sub(app, KEY_DIR_13, 1);
              } else {
                this.snd_req_sub(app, KEY_DIR_SC_UP, 3);
              }
              int chrNo = app.eve_chr_num;
              int itemTop = this.get_map_item_num(
                  app, app.scr_hensu[299], app.scr_hensu[300]);
              // The box number is the character's offset from tboxIdx plus the map's first item
              // number. A box below KEY_DIR_18 and inside the map's item count gets its open bit
              // set and counter 1105 bumped. Its mini-map point is also updated.
              int boxNo = chrNo - app.tboxIdx + itemTop;
              int itemCnt = this.get_map_item_cnt(
                  app, app.scr_hensu[299], app.scr_hensu[300]);
              if (boxNo < KEY_DIR_18 &&
                  itemCnt > 0 &&
                  chrNo - app.tboxIdx < itemCnt) {
                this.sint_bit_set(
                    app, app.scr_hensu, this.tbx_open_hen_idx_get(
                        app, app.scr_hensu[299]),
                    2, boxNo + 1, 1);
                this.Update_Counter(app, 1105, 1);
                this.tbx_open_set(app, chrNo);
                this.mini_map_point_set(
                    app, app.gchr_x[chrNo], app.gchr_y[chrNo],
                    app.gchr_atr_size_x[chrNo],
                    app.gchr_atr_size_y[chrNo], -1);
              }
            }
            if (!checkOnly) {
              arg1 = itemNo;
              this.set_scr_work(app, arg0, arg1);
            }
          }
          app.scr_idx += 2;
          break;
        }
        case 40: {
          // Opcode 40 is a value table: like opcode 4, but the selected two-byte entry is stored
          // in work slot arg0 instead of being jumped to.
          arg0 = this.get_scr_code(app, app.scr_idx, 2);
          int tableIdx = this.get_scr_code(app, app.scr_idx + 2, 2);
          int selWorkIdx = this.get_scr_code(app, app.scr_idx + 4, 2);
          int sel = this.get_scr_code(app, selWorkIdx, 1);
          tableIdx += sel * 2;
          arg1 = this.get_scr_code(app, tableIdx, 2);
          this.set_scr_work(app, arg0, arg1);
          app.scr_idx += 6;
          break;
        }
        case 41:
          // Opcode 41 copies makParDat[arg1] into a work slot only when makParCnt exceeds arg1.
          arg1 = this.get_scr_code(app, app.scr_idx, 1);
          if (app.makParCnt > arg1) {
            arg0 = this.get_scr_code(app, app.scr_idx + 2, 2);
            this.set_scr_work(app, arg0, app.makParDat[arg1]);
          }
          app.scr_idx += 4;
          break;
        case 42:
          // Opcode 42 runs an effect across calls. With efe_draw_flg 0 it calls efe_set and stalls
          // on the opcode. Later calls advance the effect through disp_efe_ctrl and, once that
          // returns true, skip the ten operand bytes and clear efe_draw_flg.
          arg0 = this.get_scr_code(app, app.scr_idx, 1);
          if (app.efe_draw_flg == 0) {
            arg1 = this.get_scr_code(app, app.scr_idx + 2, 1);
            int arg2 = this.get_scr_code(app, app.scr_idx + 4, 1);
            int arg3 = this.get_scr_code(app, app.scr_idx + 6, 1);
            int arg4 = this.get_scr_code(app, app.scr_idx + 8, 1);
            this.efe_set(app, arg0, arg1, arg2, arg3, arg4);
            app.scr_idx--;
            scrStop = true;
          } else if (this.disp_efe_ctrl(app)) {
            app.scr_idx += 10;
            app.efe_draw_flg = 0;
          } else {
            app.scr_idx--;
            scrStop = true;
          }
          break;
        case 45:
          // Opcode 45 plays a sound. 5555 takes the id from makParDat[0], and ids of KEY_DIR_27 or
          // more are ignored.
          arg0 = this.get_scr_code(app, app.scr_idx, 1);
          if (arg0 == 5555) {
            arg0 = ((int)app.makParDat[0] & 255);
          }
          if (arg0 < KEY_DIR_27) {
            this.snd_req_sub(app, arg0, 1);
          }
          app.scr_idx += 2;
          break;
        case 43:
          // Opcode 43 controls music: 9999 stops it, 9998 requests the map's music, and any other
          // value requests that track.
          arg0 = this.get_scr_code(app, app.scr_idx, 1);
          if (arg0 == 9999) {
            this.snd_stop(app, 0);
          } else if (arg0 == 9998) {
            this.map_bgm_req_set(app);
          } else {
            this.bgm_req(app, arg0);
          }
          app.scr_idx += 2;
          break;
        case 44:
          // Opcode 44 is skipped together with its operand.
          app.scr_idx += 2;
          break;
        default: { break; }
        }
      } while (app.scr_msg_idx == -1 && !scrStop);
      // scr_flg[KEY_DIR_21] is cleared each time the interpreter loop ends.
      app.scr_flg[KEY_DIR_21] = 0;
    }
    return result;
  }
}
