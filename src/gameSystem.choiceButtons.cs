/*
 * Draws a choice window with prompt lines and a set of buttons, and runs the per-frame overlay
 * pass of cock_disp. sel_window_draw_sub2 draws the window and prompt text, then draws each choice
 * as either a player portrait (when the first label is "%P" or "%P2") or a text button, and
 * registers a touch area for each enabled one through sys_key_req. cock_disp hands pending draw
 * bits to cock_wrt and requeues any it did not write. It then applies a full or partial screen
 * fill and draws the overlays in a fixed order.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    private void sel_window_draw_sub2(gameSystem.GameLib app, int x, int y, int h, int btn_w, string[] str_tbl, string[] btn_str_tbl, int[] btn_enable_tbl, int sel_max, int sel, int key_start, int key_add, int cur_use, int idx)
    {
        int i;
        int par;
        int col;
        int flags;
        string[] btn_str_array = new string[5];
        // A "%P" or "%P2" first label replaces the labels with one portrait entry per player.
        // Under "%P2", players whose scr_hensu[0x10d + i] is zero become "%P0" and are drawn
        // greyed. Adding 5 to idx selects the portrait layout rows of sel_btn_pos_tbl.
        if (btn_str_tbl[0] == "%P" || btn_str_tbl[0] == "%P2")
        {
            par = this.player_num_get(app);
            i = 0;
            while (i < par)
            {
                if (btn_str_tbl[0] == "%P2" && app.scr_hensu[0x10d + i] == 0)
                {
                    btn_str_array[i] = "%P0";
                }
                else
                {
                    btn_str_array[i] = "%P";
                }
                i++;
            }
            btn_str_tbl = btn_str_array;
            idx += 5;
        }
        if (sel_max <= 2)
        {
            this.window_draw(app, x, y, 0x2b8, h, 1, 0, 100);
        }
        else
        {
            this.window_draw(app, x, y, 0x2b8, h, 1, 0, 100);
        }
        this.__setColor(app, 0xffffff);
        this.setShadowColor(app, 0);
        i = 0;
        // Prompt lines are stacked 0x1c (28) pixels apart, starting at y + 12, so the third line
        // lands at y + 68.
        while (i < str_tbl.Length)
        {
            this.drawString_sub(app, str_tbl[i], 360, (y + 12) + (i * 0x1c), 9);
            i++;
        }
        i = 0;
        while (i < sel_max)
        {
            this.__setColor(app, 0xffffff);
            col = 1;
            flags = 4;
            par = 100;
            // The selected entry is highlighted with flag 0x4000 and yellow only when
            // sys_save[0x1f] or cur_use is nonzero.
            if ((i == sel) && ((app.sys_save[0x1f] != 0) || (cur_use != 0)))
            {
                flags |= 0x4000;
                this.__setColor(app, 0xffff00);
            }
            // A disabled entry drops to level 60, flags 0x10 and grey, but keeps the 0x4000
            // highlight if it is selected.
            if ((btn_enable_tbl != null) && (btn_enable_tbl[i] != 0))
            {
                par = 60;
                flags = 0x10;
                if (i == sel)
                {
                    if ((app.sys_save[0x1f] != 0) || (cur_use != 0))
                    {
                        flags |= 0x4000;
                    }
                }
                this.__setColor(app, 0x949494);
            }
            if (btn_str_tbl[i].IndexOf("%P") >= 0)
            {
                if (btn_str_tbl[i] == "%P0")
                {
                    par = 60;
                    flags = 0x10;
                    this.__setColor(app, 0x949494);
                }
                // The level is mapped to a portrait state. Highlighted entries map 100 to 2 and
                // anything else to 3. Others keep col as the level and map 100 to 0 and 60 to 1.
                if ((flags & 0x4000) != 0)
                {
                    col = this.icade_col_par_get();
                    if (par == 100)
                    {
                        par = 2;
                    }
                    else
                    {
                        par = 3;
                    }
                }
                else
                {
                    col = par;
                    if (par == 100)
                    {
                        par = 0;
                    }
                    else
                    {
                        par = 1;
                    }
                }
                this.draw_ptn_sub2(app, 0xe2, x + this.sel_btn_pos_tbl[idx, 0] + (i * this.sel_btn_pos_tbl[idx, 2]), y + 0x7c, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
                this.menu_bup_draw_sub(app, x + this.sel_btn_pos_tbl[idx, 0] + (i * this.sel_btn_pos_tbl[idx, 2]), y + 0x7c, app.scr_hensu[0x10d + i], 7, 0, par, 0, -1);
                // Here flags is reused as a shape marker, 1 for portrait and 0 for text, which
                // picks the hit-area form below.
                flags = 1;
            }
            else
            {
                // Text buttons are centred on x 360 with width btn_w. Row i sits at y + tbl[idx,0]
                // + i * tbl[idx,2]; for example, offset 40 and step 50 put i = 2 at y + 140.
                this.window_draw(app, 360 - (btn_w / 2), (y + this.sel_btn_pos_tbl[idx, 0]) + (i * this.sel_btn_pos_tbl[idx, 2]), btn_w, this.sel_btn_pos_tbl[idx, 1], flags, col, par);
                this.drawString_sub(app, btn_str_tbl[i], (x + 190) + 0x9d, ((y + this.sel_btn_pos_tbl[idx, 0]) + (i * this.sel_btn_pos_tbl[idx, 2])) + 12, 9);
                flags = 0;
            }
            // A key_start of -1 skips registration, and disabled entries are never registered. A
            // key_add of zero numbers keys upward from key_start, otherwise downward: with
            // key_start 10 and i = 2, the key is 12 or 8.
            if (key_start != -1)
            {
                if ((btn_enable_tbl == null) || (btn_enable_tbl[i] == 0))
                {
                    if (flags == 0)
                    {
                        if (key_add == 0)
                        {
                            this.sys_key_req(key_start + i, 360 - (btn_w / 2), (y + this.sel_btn_pos_tbl[idx, 0]) + (i * this.sel_btn_pos_tbl[idx, 2]), btn_w, this.sel_btn_pos_tbl[idx, 1], 1, 2);
                        }
                        else
                        {
                            this.sys_key_req(key_start - i, 360 - (btn_w / 2), (y + this.sel_btn_pos_tbl[idx, 0]) + (i * this.sel_btn_pos_tbl[idx, 2]), btn_w, this.sel_btn_pos_tbl[idx, 1], 1, 2);
                        }
                    }
                    else if (key_add == 0)
                    {
                        // Portrait hit areas are a fixed 90 wide at x + 190, using the same row
                        // formula as text buttons.
                        this.sys_key_req(key_start + i, x + 190, (y + this.sel_btn_pos_tbl[idx, 0]) + (i * this.sel_btn_pos_tbl[idx, 2]), 90, this.sel_btn_pos_tbl[idx, 1], 1, 2);
                    }
                    else
                    {
                        this.sys_key_req(key_start - i, x + 190, (y + this.sel_btn_pos_tbl[idx, 0]) + (i * this.sel_btn_pos_tbl[idx, 2]), 90, this.sel_btn_pos_tbl[idx, 1], 1, 2);
                    }
                }
            }
            i++;
        }
    }

    private void cock_disp(gameSystem.GameLib app)
    {
        if (app.map_rewrite_flg != 0)
        {
            app.map_rewrite_flg = 0;
        }
        // cptDrw is cleared before cock_wrt runs. Requested bits that cock_wrt did not report as
        // written are OR-ed back, and bits set during the call survive. For example, draw_req
        // 0b101 with written 0b001 leaves 0b100 queued.
        int draw_req = app.cptDrw;
        app.cptDrw = 0;
        int written = this.cock_wrt(app, draw_req);
        app.cptDrw |= draw_req & ~written;
        // Values 1 and 5 fill black and values 3 and 6 fill white. Values 5 and 6 cover only the
        // top 0x144 + screen_ofy rows, while 1 and 3 cover the whole 720x480. Other nonzero values
        // draw nothing.
        if (app.scr_flg[0x3b] != 0)
        {
            this.__setColor(app, 0);
            if ((app.scr_flg[0x3b] == 1) || (app.scr_flg[0x3b] == 5))
            {
                if (app.scr_flg[0x3b] == 5)
                {
                    this._fillRect(0, 0, 720, 0x144 + this.screen_ofy);
                }
                else
                {
                    this._fillRect(0, 0, 720, 480);
                }
            }
            else if ((app.scr_flg[0x3b] == 3) || (app.scr_flg[0x3b] == 6))
            {
                this.__setColor(app, 0xffffff);
                if (app.scr_flg[0x3b] == 6)
                {
                    this._fillRect(0, 0, 720, 0x144 + this.screen_ofy);
                }
                else
                {
                    this._fillRect(0, 0, 720, 480);
                }
            }
        }
        if (app.btl_pha == 0x11)
        {
            this.str_canvas_flush();
        }
        // Effects draw only while efe_draw_flg is nonzero with bit 0x80 clear.
        if ((app.efe_draw_flg != 0) && ((app.efe_draw_flg & 0x80) == 0))
        {
            this.efe_draw(app);
        }
        // The frame is skipped in gamPha 0x22 and while the rireki view is shown.
        if ((app.gamPha != 0x22) && (app.rireki_disp_flg == 0))
        {
            this.cock_waku_draw(app, 0);
        }
        this.map_name_ctrl(app);
        if (app.top_msg_tbl_cnt > 0)
        {
            this.top_msg_draw(app);
        }
        if (app.rireki_disp_flg != 0)
        {
            this.rireki_draw(app);
        }
        // The twitter overlay is drawn last, so it sits above everything drawn earlier in this
        // pass.
        if (this.twitter_req_stat != 0)
        {
            this.twitter_draw(app);
        }
    }
}
