public partial class gameSystem {
    /// <summary>
    /// Returns 0 when no button fires, otherwise the chosen button index plus one. The buttons are
    /// max boxes of width by KEY_DIR_14, set in a row centred on x, one every ofx pixels. Two
    /// fields carry state between calls, and both are -1 when idle: page_window_touch_id is the
    /// touch point being followed and page_window_touch_idx is the button it pressed.
    /// </summary>
    private int page_window_touch_ctrl(gameSystem.GameLib app, int x, int y, int width, int ofx, int max, int sel) {
        int a;
        int b = 0;
        int c;
        int d = 0;
        x += screen_ofx;
        y += screen_ofy;
        a = 0;
        for (; a < 3; a++) {
            // A touch point counts as a new press only if it has a position now and had none (-1)
            // in last_touch_pos_x.
            if (touch_pos_x[a] != -1 && last_touch_pos_x[a] == -1) {
                if (page_window_touch_id == -1 || page_window_touch_id == a) {
                    b = 0;
                    for (; b < max; b++) {
                        // This is the left edge of button b. Example with x=100, width=40, ofx=50
                        // and max=3: b=0 gives 100-20-50=30, b=1 gives 80 and b=2 gives 130.
                        c = x - width / 2 - (max - 1) * (ofx / 2) + b * ofx;
                        // The edges are exclusive, so a press exactly on a border hits no button.
                        if (first_touch_pos_x[a] > c && first_touch_pos_x[a] < c + width && first_touch_pos_y[a] > y && first_touch_pos_y[a] < y + KEY_DIR_14) {
                            break;
                        }
                        // Once a touch is being followed, its current position is tested as well
                        // as the point where it first came down.
                        if (page_window_touch_id != -1 && touch_pos_x[a] > c && touch_pos_x[a] < c + width && touch_pos_y[a] > y && touch_pos_y[a] < y + KEY_DIR_14) {
                            break;
                        }
                    }
                    // When b is below max, this touch hit button b, so the touch scan stops with
                    // both a and b kept.
                    if (b < max) {
                        break;
                    }
                }
            }
        }
        if (a < 3) {
            // On a first hit, the code starts following this touch and remembers its button, but
            // nothing fires yet.
            if (page_window_touch_id == -1) {
                page_window_touch_id = a;
                page_window_touch_idx = b;
            } else if (page_window_touch_idx != -1 && page_window_touch_idx != b) {
                // A fresh hit on a different button cancels the pending press. Nothing fires
                // before the state is cleared.
                page_window_touch_idx = -1;
            }
        } else {
            // There was no new hit this call. If a press is pending, the code checks whether the
            // followed touch's previous position still lies on the same button.
            if (page_window_touch_idx != -1) {
                a = 0;
                for (; a < 3; a++) {
                    if (last_touch_pos_x[a] != -1 && page_window_touch_id == a) {
                        b = 0;
                        for (; b < max; b++) {
                            c = x - width / 2 - (max - 1) * (ofx / 2) + b * ofx;
                            if (last_touch_pos_x[a] > c && last_touch_pos_x[a] < c + width && last_touch_pos_y[a] > y && last_touch_pos_y[a] < y + KEY_DIR_14) {
                                break;
                            }
                        }
                        if (b < max && page_window_touch_idx == b) {
                            break;
                        }
                    }
                }
                if (a < 3) {
                    // The button fires as its index plus one, so button 0 returns 1 and 0 keeps
                    // meaning no action.
                    d = page_window_touch_idx + 1;
                }
            }
            // The state resets on every call without a new hit, whether or not a button fired.
            page_window_touch_id = -1;
            page_window_touch_idx = -1;
        }
        return d;
    }
    /// <summary>
    /// Empties the roster by setting KEY_DIR_16 slots from 7901 to -1, the marker every roster scan
    /// treats as free. It also zeroes scr_hensu[4000].
    /// </summary>
    private void party_data_init(gameSystem.GameLib app) {
        for (int a = 0; a < KEY_DIR_16; a++) {
            app.scr_hensu[7901 + a] = -1;
        }
        app.scr_hensu[4000] = 0;
    }
    /// <summary>
    /// Builds the starting state of KEY_DIR_12 characters. Each owns a 130-short block at 4001 +
    /// id*130 inside scr_hensu. Character 0 is then put into the roster and a party.
    /// </summary>
    private void init_make_party(gameSystem.GameLib app) {
        int a, b, c;
        a = 0;
        for (; a < KEY_DIR_12; a++) {
            c = 4001 + a * 130;
            b = 0;
            for (; b < 130; b++) {
                // The whole block is cleared first, so no earlier value survives before the fields
                // below are filled.
                app.scr_hensu[c + b] = 0;
            }
            app.ply_name_tbl[a] = chr_name_tbl[a];
            name_data_set(app, app.ply_name_tbl[a], a);
            app.scr_hensu[c + KEY_DIR_SC_UP] = ini_ply_data[a][0];
            // Offsets 68 to 71 are the four slots that get_party_soubi_idx points at and
            // chk_equ_party compares item numbers with. The value -1 leaves them empty until
            // item_soubi fills them.
            app.scr_hensu[c + 68] = -1;
            app.scr_hensu[c + 69] = -1;
            app.scr_hensu[c + 70] = -1;
            app.scr_hensu[c + 71] = -1;
            app.scr_hensu[c + KEY_DIR_7] = ini_ply_data[a][1];
            app.scr_hensu[c + 108] = ini_ply_data[a][2];
            app.scr_hensu[c + 107] = ini_ply_data[a][3];
            app.scr_hensu[c + 109] = 2;
            b = 0;
            for (; b < KEY_DIR_3; b++) {
                // These are per-index copies. Offset 72+b takes ini_zoku_data, and offset 89+b
                // takes the value job_next_exp_get returns for index b with 0, cast to short.
                app.scr_hensu[c + 72 + b] = ini_zoku_data[a][b];
                app.scr_hensu[c + 89 + b] = (short)job_next_exp_get(app, a, 0, b);
            }
            b = 7;
            // Columns 7 to KEY_DIR_SC_DN of ini_ply_data list numbers to mark, and a negative
            // entry is skipped. Entry n sets bit n+1 in the bit field at offset KEY_DIR_13, the
            // same field chk_party_skill and ace_equ_para_hosei read with number+1.
            for (; b <= KEY_DIR_SC_DN; b++) {
                if (ini_ply_data[a][b] >= 0) {
                    sint_bit_set(app, app.scr_hensu, c + KEY_DIR_13, KEY_DIR_7, ini_ply_data[a][b] + 1, 1);
                }
            }
            bskill_master_chk(app, a, 1);
            lvup_dat_set(app, a, 2);
        }
        // Equipping runs as its own pass after every block has been cleared and filled, so the
        // clearing loop cannot wipe what item_soubi writes. Only the first three characters get
        // columns 4, 5 and 6, passed as kinds 0, 1 and 2. A negative column means nothing to
        // equip.
        a = 0;
        for (; a < 3; a++) {
            if (ini_ply_data[a][4] >= 0) {
                item_soubi(app, 0, -1, a, ini_ply_data[a][4], 0);
            }
            if (ini_ply_data[a][5] >= 0) {
                item_soubi(app, 1, -1, a, ini_ply_data[a][5], 0);
            }
            if (ini_ply_data[a][6] >= 0) {
                item_soubi(app, 2, -1, a, ini_ply_data[a][6], 0);
            }
        }
        // Mode 0 with a character below 3 places it in the first party whose first slot is -1.
        add_party(app, 0, 0);
    }
    /// <summary>
    /// Fills party_soubi_idx_tbl with the absolute scr_hensu indices of offsets 68 to 71 in the
    /// block of character chr, so callers can read or write those slots directly. Example chr=2:
    /// the block starts at 4001+260=4261, giving indices 4329 to 4332.
    /// </summary>
    private void get_party_soubi_idx(gameSystem.GameLib app, int chr) {
        for (int a = 0; a < 4; a++) {
            party_soubi_idx_tbl[a] = -1;
        }
        int b = 4001 + chr * 130;
        party_soubi_idx_tbl[0] = b + 68;
        party_soubi_idx_tbl[1] = b + 69;
        party_soubi_idx_tbl[2] = b + 70;
        party_soubi_idx_tbl[3] = b + 71;
    }
    /// <summary>
    /// Pushes the four current indices onto bk_party_soubi_idx_tbl at row party_soubi_idx_tbl_idx
    /// and moves the row up. restore_party_soubi_idx pops them in reverse, so calls must pair up
    /// like a stack.
    /// </summary>
    private void backup_party_soubi_idx(gameSystem.GameLib app) {
        bk_party_soubi_idx_tbl[party_soubi_idx_tbl_idx, 0] = party_soubi_idx_tbl[0];
        bk_party_soubi_idx_tbl[party_soubi_idx_tbl_idx, 1] = party_soubi_idx_tbl[1];
        bk_party_soubi_idx_tbl[party_soubi_idx_tbl_idx, 2] = party_soubi_idx_tbl[2];
        bk_party_soubi_idx_tbl[party_soubi_idx_tbl_idx, 3] = party_soubi_idx_tbl[3];
        party_soubi_idx_tbl_idx++;
    }
    private void restore_party_soubi_idx(gameSystem.GameLib app) {
        // The row steps back before the read, so this returns the entry pushed by the latest
        // unmatched backup call.
        party_soubi_idx_tbl_idx--;
        party_soubi_idx_tbl[0] = bk_party_soubi_idx_tbl[party_soubi_idx_tbl_idx, 0];
        party_soubi_idx_tbl[1] = bk_party_soubi_idx_tbl[party_soubi_idx_tbl_idx, 1];
        party_soubi_idx_tbl[2] = bk_party_soubi_idx_tbl[party_soubi_idx_tbl_idx, 2];
        party_soubi_idx_tbl[3] = bk_party_soubi_idx_tbl[party_soubi_idx_tbl_idx, 3];
    }
    /// <summary>
    /// Adds chr to the roster and, when mode is 0 or more, to a party. It returns the party index 0
    /// to 2 if chr was placed, 3 if chr was only newly added to the roster, and -1 if chr was
    /// already listed and not placed. It also returns -1 if a character below 3 is already in some
    /// party. Membership is stored twice: as the id in the 3 by 4 table at 7931, and as the party
    /// number plus one at offset KEY_DIR_6 of the character's block.
    /// </summary>
    private int add_party(gameSystem.GameLib app, int chr, int mode) {
        int a, b;
        int c = -1;
        a = 0;
        int d;
        for (; a < KEY_DIR_12; a++) {
            // A match ends the scan with c still -1. A free slot met before any match takes chr.
            // Only KEY_DIR_12 roster slots are scanned here.
            if (app.scr_hensu[7901 + a] == chr) {
                break;
            }
            if (app.scr_hensu[7901 + a] < 0) {
                app.scr_hensu[7901 + a] = (short)chr;
                c = 3;
                d = 4001 + chr * 130;
                // A value of 0 at offset KEY_DIR_6 means the character is in no party.
                app.scr_hensu[d + KEY_DIR_6] = 0;
                break;
            }
        }
        if (mode >= 0) {
            // Characters below 3 only go into a party's first slot (index a*4), at most one per
            // party.
            if (chr < 3) {
                a = 0;
                for (; a < 3; a++) {
                    b = 0;
                    for (; b < 4; b++) {
                        if (app.scr_hensu[7931 + a * 4 + b] == chr) {
                            break;
                        }
                    }
                    if (b < 4) {
                        // If the character is already in some party, the result is -1, even if the
                        // roster step just added it.
                        c = -1;
                        break;
                    }
                }
                if (a >= 3) {
                    a = 0;
                    for (; a < 3; a++) {
                        // The first party whose first slot is -1 gets chr. If all three first
                        // slots are filled, c keeps the roster result.
                        if (app.scr_hensu[7931 + a * 4] == -1) {
                            app.scr_hensu[7931 + a * 4] = (short)chr;
                            c = a;
                            d = 4001 + chr * 130;
                            app.scr_hensu[d + KEY_DIR_6] = (short)(a + 1);
                            break;
                        }
                    }
                }
            } else {
                a = 0;
                for (; a < 3; a++) {
                    b = 0;
                    for (; b < 4; b++) {
                        if (app.scr_hensu[7931 + a * 4 + b] == chr) {
                            break;
                        }
                    }
                    // Characters from 3 up are never placed twice. If one is found in a party, c
                    // keeps the roster result.
                    if (b < 4) {
                        break;
                    }
                }
                if (a >= 3) {
                    // Modes 0 to 2 name the target party, and the first free slot of its four is
                    // taken, including the first slot. Example mode=1 with slots 7935 to 7938
                    // holding 0, 5, -1, -1: chr goes to 7937 and offset KEY_DIR_6 gets 2.
                    if (mode < 3) {
                        a = 0;
                        for (; a < 4; a++) {
                            if (app.scr_hensu[7931 + mode * 4 + a] < 0) {
                                app.scr_hensu[7931 + mode * 4 + a] = (short)chr;
                                c = mode;
                                d = 4001 + chr * 130;
                                app.scr_hensu[d + KEY_DIR_6] = (short)(mode + 1);
                                break;
                            }
                        }
                    } else {
                        // Mode 3 or more picks the first party that has its first slot filled and
                        // a free slot among the other three.
                        a = 0;
                        for (; a < 3; a++) {
                            b = 1;
                            for (; b < 4; b++) {
                                if (app.scr_hensu[7931 + a * 4] != -1 && app.scr_hensu[7931 + a * 4 + b] == -1) {
                                    app.scr_hensu[7931 + a * 4 + b] = (short)chr;
                                    c = a;
                                    d = 4001 + chr * 130;
                                    app.scr_hensu[d + KEY_DIR_6] = (short)(a + 1);
                                    break;
                                }
                            }
                            if (b < 4) {
                                break;
                            }
                        }
                    }
                }
            }
        }
        // scr_hensu[7943] holds the current party index. If it points at a party whose first slot
        // is empty, it moves to the lowest-numbered party that has one. If no party has one, it
        // stays unchanged.
        if (app.scr_hensu[7931 + app.scr_hensu[7943] * 4] == -1) {
            a = 0;
            for (; a < 3; a++) {
                if (app.scr_hensu[7931 + a * 4] != -1) {
                    app.scr_hensu[7943] = (short)a;
                    break;
                }
            }
        }
        return c;
    }
    /// <summary>
    /// Takes chr out of every party slot and out of the roster, and closes the gaps by shifting
    /// later entries down.
    /// </summary>
    private void remove_party(gameSystem.GameLib app, int chr) {
        int a, b;
        a = 0;
        for (; a < 3; a++) {
            b = 0;
            for (; b < 4; b++) {
                // When the removed id is in slot b, slots b+1 to 3 move down one and slot 3
                // becomes -1. Removing a first slot promotes the next member, so 0, 5, 7, -1
                // becomes 5, 7, -1, -1.
                if (app.scr_hensu[7931 + a * 4 + b] == chr) {
                    int d = 4001 + chr * 130;
                    app.scr_hensu[d + KEY_DIR_6] = 0;
                    for (; b < 3; b++) {
                        app.scr_hensu[7931 + a * 4 + b] = app.scr_hensu[7931 + a * 4 + b + 1];
                    }
                    app.scr_hensu[7931 + a * 4 + b] = -1;
                    // This break only leaves the slot scan, so the remaining parties are still
                    // searched.
                    break;
                }
            }
        }
        a = 0;
        for (; a < KEY_DIR_12; a++) {
            if (app.scr_hensu[7901 + a] == chr) {
                b = a;
                // Roster slots shift down through index KEY_DIR_11, and that last slot is then set
                // to -1.
                for (; b < KEY_DIR_11; b++) {
                    app.scr_hensu[7901 + b] = app.scr_hensu[7901 + b + 1];
                }
                app.scr_hensu[7901 + b] = -1;
                break;
            }
        }
        // This repairs the current party index the same way add_party does.
        if (app.scr_hensu[7931 + app.scr_hensu[7943] * 4] == -1) {
            a = 0;
            for (; a < 3; a++) {
                if (app.scr_hensu[7931 + a * 4] != -1) {
                    app.scr_hensu[7943] = (short)a;
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Writes character ids into list and returns how many it wrote. mode chooses the filter and
    /// sort_mode the ordering, and list must hold every id written.
    /// </summary>
    private int party_list_set(gameSystem.GameLib app, short[] list, int sort_mode, int mode) {
        int a, b, c, d, e;
        int f = 0;
        int g = 0;
        // Modes 4 and up, other than 7 and 8, reserve entry 0 for the 9999 marker. Setting g=1
        // then keeps every sort below away from that entry.
        if (mode >= 4 && mode != 7 && mode != 8) {
            list[f++] = 9999;
            g = 1;
        }
        int h = mode;
        if (mode >= 4 && mode != 7 && mode != 8) {
            // h is the party number plus one that members are compared with. Modes 4, 5 and 6 map
            // to 1, 2 and 3, and modes 1 to 3 keep their own value, so mode 3 and mode 6 both give
            // 3. Modes 7 and 8 keep 7 or 8, which fails the h < 4 test below.
            h -= 3;
        }
        a = 0;
        for (; a < KEY_DIR_16; a++) {
            if (app.scr_hensu[7901 + a] >= 0) {
                d = 4001 + app.scr_hensu[7901 + a] * 130;
                // Roster filter: mode 0 takes every id. Mode 7 takes ids from 3 to below
                // KEY_DIR_5, and mode 8 takes ids below 3. The h-based modes take ids from 3 up
                // whose party field is not h, meaning they are not in party h-1.
                if (h == 0 || (mode == 7 && app.scr_hensu[7901 + a] >= 3 && app.scr_hensu[7901 + a] < KEY_DIR_5 || (mode == 8 && app.scr_hensu[7901 + a] < 3 || h < 4 && app.scr_hensu[7901 + a] >= 3 && app.scr_hensu[d + KEY_DIR_6] != h))) {
                    list[f++] = app.scr_hensu[7901 + a];
                }
            }
        }
        switch (sort_mode) {
        case 0:
            // Sort mode 0 discards the list just built and rebuilds it in party order, re-adding
            // the marker for the same modes.
            f = 0;
            if (mode >= 4 && mode != 7 && mode != 8) {
                list[f++] = 9999;
            }
            a = 0;
            for (; a < 3; a++) {
                // Parties are visited starting from the current one and wrapping around. With
                // scr_hensu[7943]=2, the order is 2, 0, 1.
                c = app.scr_hensu[7943] + a;
                if (c >= 3) {
                    c -= 3;
                }
                // Modes other than 0, 7 and 8 skip party h-1 itself.
                if (mode == 0 || mode == 7 || mode == 8 || c + 1 != h) {
                    b = 0;
                    for (; b < 4; b++) {
                        if (app.scr_hensu[7931 + c * 4 + b] >= 0) {
                            // Member filter: mode 0 takes all, mode 8 takes ids below 3, and every
                            // other mode takes ids from 3 up. Mode 7 also requires ids below
                            // KEY_DIR_5.
                            if (mode == 0 || (mode == 8 && app.scr_hensu[7931 + c * 4 + b] < 3 || mode != 8 && app.scr_hensu[7931 + c * 4 + b] >= 3 && (mode != 7 || app.scr_hensu[7931 + c * 4 + b] < KEY_DIR_5))) {
                                list[f++] = app.scr_hensu[7931 + c * 4 + b];
                            }
                        }
                    }
                }
            }
            // After the party members come roster characters whose party field is 0, under the
            // same filter. Mode 8 adds none of them.
            if (mode != 8) {
                a = 0;
                for (; a < KEY_DIR_16; a++) {
                    if (app.scr_hensu[7901 + a] >= 0) {
                        if (mode == 0 || app.scr_hensu[7901 + a] >= 3 && (mode != 7 || app.scr_hensu[7901 + a] < KEY_DIR_5)) {
                            d = 4001 + app.scr_hensu[7901 + a] * 130;
                            if (app.scr_hensu[d + KEY_DIR_6] == 0) {
                                list[f++] = app.scr_hensu[7901 + a];
                            }
                        }
                    }
                }
            }
            break;
        case 1:
            // Cases 1 to 4 are exchange sorts over entries g to f-1: each position a swaps with
            // any later entry that should come before it. Equal values keep no guaranteed order.
            // Case 1 sorts by chr_para_get field 6, highest first.
            a = g;
            short i;
            for (; a < f - 1; a++) {
                b = a + 1;
                for (; b < f; b++) {
                    if (chr_para_get(app, list[a], 6) < chr_para_get(app, list[b], 6)) {
                        i = list[a];
                        list[a] = list[b];
                        list[b] = i;
                    }
                }
            }
            break;
        case 2:
            // Sorts highest first by the short at offset KEY_DIR_SC_UP of each block, the field
            // init_make_party seeds from column 0 of ini_ply_data.
            a = g;
            for (; a < f - 1; a++) {
                b = a + 1;
                for (; b < f; b++) {
                    d = 4001 + list[a] * 130;
                    e = 4001 + list[b] * 130;
                    if (app.scr_hensu[d + KEY_DIR_SC_UP] < app.scr_hensu[e + KEY_DIR_SC_UP]) {
                        i = list[a];
                        list[a] = list[b];
                        list[b] = i;
                    }
                }
            }
            break;
        case 3:
            // Sorts by chr_para_get field 7, highest first.
            a = g;
            for (; a < f - 1; a++) {
                b = a + 1;
                for (; b < f; b++) {
                    if (chr_para_get(app, list[a], 7) < chr_para_get(app, list[b], 7)) {
                        i = list[a];
                        list[a] = list[b];
                        list[b] = i;
                    }
                }
            }
            break;
        case 4:
            // Entries whose KEY_DIR_7 field equals KEY_DIR_2 move to the front, and the rest
            // follow in ascending order. Example values 3, KEY_DIR_2, 1: at a=0 the 3 swaps with
            // the KEY_DIR_2 entry, then at a=1 the 3 and the 1 swap, giving KEY_DIR_2, 1, 3.
            a = g;
            for (; a < f - 1; a++) {
                b = a + 1;
                for (; b < f; b++) {
                    d = 4001 + list[a] * 130;
                    e = 4001 + list[b] * 130;
                    if (app.scr_hensu[d + KEY_DIR_7] != KEY_DIR_2) {
                        if (app.scr_hensu[e + KEY_DIR_7] == KEY_DIR_2 || app.scr_hensu[d + KEY_DIR_7] > app.scr_hensu[e + KEY_DIR_7]) {
                            i = list[a];
                            list[a] = list[b];
                            list[b] = i;
                        }
                    }
                }
            }
            break;
        case 5:
            // Sort mode 5 keeps the roster order from the first pass.
            break;
        }
        return f;
    }
    /// <summary>
    /// Returns the first id below 3 in the party that lies party_idx steps after the current party,
    /// wrapping past 2. Returns -1 if that party has no such id. Example: with current party 2 and
    /// party_idx 2, party 1 is read.
    /// </summary>
    private int get_party_main_chr(gameSystem.GameLib app, int party_idx) {
        int a, b;
        int c = -1;
        a = app.scr_hensu[7943] + party_idx;
        if (a >= 3) {
            a -= 3;
        }
        for (b = 0; b < 4; b++) {
            if (app.scr_hensu[7931 + a * 4 + b] >= 0 && app.scr_hensu[7931 + a * 4 + b] < 3) {
                c = app.scr_hensu[7931 + a * 4 + b];
                break;
            }
        }
        return c;
    }
    /// <summary>
    /// Counts the parties whose first slot is filled.
    /// </summary>
    private int get_party_num(gameSystem.GameLib app) {
        int a;
        int b = 0;
        for (a = 0; a < 3; a++) {
            if (app.scr_hensu[7931 + a * 4] >= 0) {
                b++;
            }
        }
        return b;
    }
    /// <summary>
    /// Counts roster entries with id 3 or more. Free slots hold -1 and are never counted.
    /// </summary>
    private int get_party_sub_chr(gameSystem.GameLib app) {
        int a;
        int b = 0;
        for (a = 0; a < KEY_DIR_16; a++) {
            if (app.scr_hensu[7901 + a] >= 3) {
                b++;
            }
        }
        return b;
    }
    /// <summary>
    /// Returns 1 if chr appears anywhere in the roster, else 0.
    /// </summary>
    private int chk_all_party_chr(gameSystem.GameLib app, int chr) {
        int a;
        int b = 0;
        for (a = 0; a < KEY_DIR_16; a++) {
            if (app.scr_hensu[7901 + a] == chr) {
                b = 1;
                break;
            }
        }
        return b;
    }
    /// <summary>
    /// Returns a two-bit result for skill_no, tested as bit skill_no+1 of each character's field at
    /// offset KEY_DIR_13. Bit 2 is set if any party member has it, and bit 1 if any roster
    /// character has it. Example: a roster character outside every party gives 1, and the same
    /// character placed in a party gives 3.
    /// </summary>
    private int chk_party_skill(gameSystem.GameLib app, int skill_no) {
        int a, b, c;
        int d = 0;
        a = 0;
        for (; a < 3; a++) {
            for (b = 0; b < 4; b++) {
                if (app.scr_hensu[7931 + a * 4 + b] >= 0) {
                    c = 4001 + app.scr_hensu[7931 + a * 4 + b] * 130;
                    if (sint_bit_get(app, app.scr_hensu, c + KEY_DIR_13, KEY_DIR_7, skill_no + 1) != 0) {
                        d |= 2;
                        break;
                    }
                }
            }
            // One party hit is enough for bit 2, so the outer scan stops as well.
            if (d != 0) {
                break;
            }
        }
        a = 0;
        for (; a < KEY_DIR_16; a++) {
            if (app.scr_hensu[7901 + a] >= 0) {
                c = 4001 + app.scr_hensu[7901 + a] * 130;
                if (sint_bit_get(app, app.scr_hensu, c + KEY_DIR_13, KEY_DIR_7, skill_no + 1) != 0) {
                    d |= 1;
                    break;
                }
            }
        }
        return d;
    }
    /// <summary>
    /// Adds up the per-character count over the whole roster, giving how many times item_no sits in
    /// those slots across all listed characters.
    /// </summary>
    private int chk_equ_party(gameSystem.GameLib app, int item_no) {
        int a = 0;
        int b = 0;
        a = 0;
        for (; a < KEY_DIR_16; a++) {
            if (app.scr_hensu[7901 + a] >= 0) {
                b += chk_equ_party(app, app.scr_hensu[7901 + a], item_no);
            }
        }
        return b;
    }
    /// <summary>
    /// The item number picks the slots to compare: 115 to 174 uses offset 68, 175 to 244 uses
    /// offset 69, and 245 to 294 uses offsets 70 and 71. Any other number returns 0. Example:
    /// item_no 250 held in both 70 and 71 gives 2.
    /// </summary>
    private int chk_equ_party(gameSystem.GameLib app, int chr, int item_no) {
        int a = 0;
        if (item_no >= 115 && item_no < 295) {
            int b = 4001 + chr * 130;
            if (item_no < 175) {
                if (app.scr_hensu[b + 68] == item_no) {
                    a++;
                }
            } else if (item_no < 245) {
                if (app.scr_hensu[b + 69] == item_no) {
                    a++;
                }
            } else {
                if (app.scr_hensu[b + 70] == item_no) {
                    a++;
                }
                if (app.scr_hensu[b + 71] == item_no) {
                    a++;
                }
            }
        }
        return a;
    }
    /// <summary>
    /// Collects, in slot order, the KEY_DIR_7 field of each member of party active_party whose id
    /// lies from 3 to below KEY_DIR_5. Unused positions of the three stay -1, and the values go to
    /// get_party_effect_sub.
    /// </summary>
    private void get_party_effect(gameSystem.GameLib app, int active_party, short[] ret_jinkei) {
        int a, b, c;
        int d = 0;
        int[] e = new int[3];
        a = 0;
        for (; a < 3; a++) {
            e[a] = -1;
        }
        a = 0;
        for (; a < 4; a++) {
            c = app.scr_hensu[7931 + active_party * 4 + a];
            if (c >= 0 && c >= 3 && c < KEY_DIR_5) {
                b = 4001 + c * 130;
                e[d++] = app.scr_hensu[b + KEY_DIR_7];
            }
        }
        get_party_effect_sub(app, e[0], e[1], e[2], ret_jinkei);
    }
    /// <summary>
    /// Matches three values against rows of jinkei_shokugyou_tbl and writes row numbers into
    /// ret_jinkei[0] and ret_jinkei[1], leaving -1 where nothing matches. A value of -1 never
    /// matches.
    /// </summary>
    private void get_party_effect_sub(gameSystem.GameLib app, int syoku1, int syoku2, int syoku3, short[] ret_jinkei) {
        int a, b, c, d;
        bool[] e = new bool[3];
        int[] f = new int[3];
        f[0] = syoku1;
        f[1] = syoku2;
        f[2] = syoku3;
        ret_jinkei[0] = -1;
        ret_jinkei[1] = -1;
        a = 0;
        // Rows below KEY_DIR_ANA_ALL must match all three columns. Each value claims one unclaimed
        // column equal to it, so a repeated value must appear as often in the row. Example: values
        // 4, 2, 4 against row 2, 4, 4 claim columns 1, 0 and 2, a count of 3 and a match. Values
        // 4, 4, 2 against row 4, 2, 2 reach only 2.
        for (; a < KEY_DIR_ANA_ALL; a++) {
            d = 0;
            e[0] = false;
            e[1] = false;
            e[2] = false;
            b = 0;
            for (; b < 3; b++) {
                if (f[b] >= 0) {
                    c = 0;
                    for (; c < 3; c++) {
                        if (f[b] == jinkei_shokugyou_tbl[a][c] && !e[c]) {
                            e[c] = true;
                            d++;
                            break;
                        }
                    }
                }
            }
            // The first full three-column match is the only result, and ret_jinkei[1] stays -1.
            if (d == 3) {
                ret_jinkei[0] = (short)a;
                break;
            }
        }
        // With no three-column match, rows KEY_DIR_ANA_ALL to 69 are tried on their first two
        // columns, so one of the three values may be left over.
        if (ret_jinkei[0] == -1) {
            a = KEY_DIR_ANA_ALL;
            for (; a < 70; a++) {
                d = 0;
                e[0] = false;
                e[1] = false;
                b = 0;
                for (; b < 3; b++) {
                    if (f[b] >= 0) {
                        c = 0;
                        for (; c < 2; c++) {
                            if (f[b] == jinkei_shokugyou_tbl[a][c] && !e[c]) {
                                e[c] = true;
                                d++;
                                break;
                            }
                        }
                    }
                }
                if (d == 2) {
                    ret_jinkei[0] = (short)a;
                    break;
                }
            }
            // After one two-column row is found, the search resumes at the next row for a second.
            // The two results are therefore distinct and in row order.
            if (ret_jinkei[0] != -1) {
                a++;
                for (; a < 70; a++) {
                    d = 0;
                    e[0] = false;
                    e[1] = false;
                    b = 0;
                    for (; b < 3; b++) {
                        if (f[b] >= 0) {
                            c = 0;
                            for (; c < 2; c++) {
                                if (f[b] == jinkei_shokugyou_tbl[a][c] && !e[c]) {
                                    e[c] = true;
                                    d++;
                                    break;
                                }
                            }
                        }
                    }
                    if (d == 2) {
                        ret_jinkei[1] = (short)a;
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns a name from zoku_name_tbl. For ids 0 to 2, the choice depends on the global values
    /// scr_hensu[KEY_DIR_8] and scr_hensu[KEY_DIR_6], not on the character's block. Ids from
    /// KEY_DIR_5 up get a fixed entry, and the rest use the KEY_DIR_7 field of their own block.
    /// </summary>
    private string get_chr_job_name(gameSystem.GameLib app, int chr) {
        string a;
        int b = 4001 + chr * 130;
        if (chr < 3) {
            if (chr == 0) {
                if (app.scr_hensu[KEY_DIR_8] >= 5) {
                    a = zoku_name_tbl[KEY_DIR_3];
                } else {
                    a = zoku_name_tbl[KEY_DIR_2];
                }
            } else if (chr == 1) {
                // This check comes before the KEY_DIR_6 test, so a value of 5 or more here wins
                // even when scr_hensu[KEY_DIR_6] has also reached 65.
                if (app.scr_hensu[KEY_DIR_8] >= 5) {
                    a = zoku_name_tbl[KEY_DIR_5];
                } else if (app.scr_hensu[KEY_DIR_6] >= 65) {
                    a = zoku_name_tbl[KEY_DIR_4];
                } else {
                    a = zoku_name_tbl[KEY_DIR_7];
                }
            } else if (app.scr_hensu[KEY_DIR_6] >= 95) {
                a = zoku_name_tbl[KEY_DIR_6];
            } else {
                a = zoku_name_tbl[KEY_DIR_7];
            }
        } else if (chr >= KEY_DIR_5) {
            // Each such id maps to its own entry: id KEY_DIR_5 gets entry KEY_DIR_8, and each
            // following id the next entry.
            a = zoku_name_tbl[KEY_DIR_8 + chr - KEY_DIR_5];
        } else {
            a = zoku_name_tbl[app.scr_hensu[b + KEY_DIR_7]];
        }
        return a;
    }
    /// <summary>
    /// Draws num and returns the colour it used. A col of -1 picks a colour from num against max,
    /// and any other col is used as given.
    /// </summary>
    private int hp_mp_kazu_draw(gameSystem.GameLib app, int num, int max, int x, int y, int mode, int col, int font_size, int w_size) {
        if (col == -1) {
            // Mode 0 has four levels: at or below zero, below a fifth of max, full, and otherwise
            // normal. Example with max=100: num 19 is below 100/5=20 and gets the low colour,
            // while num 20 gets the normal one. The zero test runs first, so num=max=0 gets the
            // zero colour. Font size 0 uses 8 for zero, 7 for low, 10 for full and 5 for normal;
            // other sizes use 3, 2, 4 and 0.
            if (mode == 0) {
                if (font_size == 0) {
                    col = 5;
                    if (num <= 0) {
                        col = 8;
                    } else if (max / 5 > num) {
                        col = 7;
                    } else if (max == num) {
                        col = 10;
                    }
                } else {
                    col = 0;
                    if (num <= 0) {
                        col = 3;
                    } else if (max / 5 > num) {
                        col = 2;
                    } else if (max == num) {
                        col = 4;
                    }
                }
            } else if (font_size == 0) {
                // Other modes only mark a full value.
                col = 5;
                if (max == num) {
                    col = 10;
                }
            } else {
                col = 0;
                if (max == num) {
                    col = 4;
                }
            }
        }
        // A w_size of 0 takes the plain draw. Otherwise draw_kazu_img_sub receives 100 and 100
        // along with w_size.
        if (w_size == 0) {
            draw_kazu_img(app, num, 1, x, y, col, font_size);
        } else {
            draw_kazu_img_sub(app, num, 1, x, y, 100, 100, col, font_size, w_size);
        }
        return col;
    }
    /// <summary>
    /// Recomputes the bonus fields at the offsets in u for every roster character with id 3 or
    /// more. It clears them all, fills them from item and skill percentages for party members, and
    /// applies caps. It then lowers the fields at offset 14 and offset KEY_DIR_4 where chr_para_get
    /// reports lower limits. p, r and u hold parallel block offsets: the two fields that are added
    /// up and the field the bonus goes into. v gives the skill type that feeds each of the six
    /// positions.
    /// </summary>
    private void ace_equ_para_hosei(gameSystem.GameLib app) {
        int a, b, c, d, e, f, g;
        int[] h = new int[8];
        int[] i = new int[8];
        int[] l = new int[8];
        int[] p = new int[]{KEY_DIR_2, KEY_DIR_5, KEY_DIR_SHARP, KEY_DIR_MOVE, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL2};
        int[] r = new int[]{KEY_DIR_ANA_ALL3, KEY_SENSOR_INIT, KEY_DIR_ALL, KEY_DIR_MAX, 57, 58};
        int[] u = new int[]{59, 61, 62, 63, USER_KEY_BUTTON_MAX, 65};
        int[] v = new int[]{KEY_DIR_SC_DN, 14, KEY_DIR_1, KEY_DIR_2, KEY_DIR_3, KEY_DIR_4};
        a = 0;
        for (; a < KEY_DIR_16; a++) {
            if (app.scr_hensu[7901 + a] >= 3) {
                g = app.scr_hensu[7901 + a];
                e = 4001 + g * 130;
                b = 0;
                for (; b < u.Length; b++) {
                    // Position 0 is a two-short value written with sint_set2 across offsets 59 and
                    // 60. The other five positions are single shorts.
                    if (b == 0) {
                        sint_set2(app, app.scr_hensu, e + u[b], e + u[b] + 1, 0);
                    } else {
                        app.scr_hensu[e + u[b]] = 0;
                    }
                }
            }
        }
        a = 0;
        for (; a < 3; a++) {
            if (app.scr_hensu[7931 + a * 4] >= 0) {
                // The item percentages l come from offsets 70 and 71 of block 4001 + a*130, with
                // the party index a used as the block number.
                e = 4001 + a * 130;
                b = 0;
                for (; b < 8; b++) {
                    l[b] = 0;
                }
                b = 0;
                for (; b < 2; b++) {
                    // Only item numbers 280 to 286 count. Each adds its row of equ_up_stat_tbl,
                    // indexed by item minus 115, to all eight percentages.
                    if (app.scr_hensu[e + 70 + b] >= 280 && app.scr_hensu[e + 70 + b] <= 286) {
                        c = 0;
                        for (; c < 8; c++) {
                            l[c] += equ_up_stat_tbl[app.scr_hensu[e + 70 + b] - 115][c];
                        }
                    }
                }
                b = 0;
                for (; b < 4; b++) {
                    if (app.scr_hensu[7931 + a * 4 + b] >= 3) {
                        g = app.scr_hensu[7931 + a * 4 + b];
                        e = 4001 + g * 130;
                        c = 0;
                        for (; c < 8; c++) {
                            // Every member starts from the party's item percentages, and i
                            // collects skill percentages separately.
                            h[c] = l[c];
                            i[c] = 0;
                        }
                        d = 0;
                        for (; d < 322; d++) {
                            // Scans all 322 skill numbers. A skill counts if the member has bit
                            // d+1 set and its column 3 type lies from KEY_DIR_SC_DN to KEY_DIR_4.
                            if (sint_bit_get(app, app.scr_hensu, e + KEY_DIR_13, KEY_DIR_7, d + 1) != 0 && skill_data_tbl[d][3] >= KEY_DIR_SC_DN && skill_data_tbl[d][3] <= KEY_DIR_4) {
                                c = 0;
                                for (; c < 6; c++) {
                                    // The first position whose type matches and whose item
                                    // percentage is below column 8 takes column 8 as its skill
                                    // bonus. A later matching skill overwrites an earlier one.
                                    if (v[c] == skill_data_tbl[d][3] && h[c] < skill_data_tbl[d][8]) {
                                        i[c] = skill_data_tbl[d][8];
                                        break;
                                    }
                                }
                            }
                        }
                        d = 0;
                        for (; d < 8; d++) {
                            // The skill and item percentages are then added together.
                            h[d] += i[d];
                        }
                        d = 0;
                        for (; d < 8; d++) {
                            // A percentage below -100 is raised to -100, so a bonus can at most
                            // cancel the whole base.
                            if (h[d] < -100) {
                                h[d] = -100;
                            }
                            if (d < 6) {
                                if (d == 0) {
                                    // The base f is the p and r fields added together. Position 0
                                    // reads both as two-short values.
                                    f = sint_get2(app, app.scr_hensu, p[d] + e, p[d] + e + 1) + sint_get2(app, app.scr_hensu, r[d] + e, r[d] + e + 1);
                                    // This rounding keeps a nonzero percentage from vanishing.
                                    // Base 30 at 3% gives 90/100=0, so f becomes 1. At -3%, C#
                                    // division also gives 0, so f becomes -1. A base of 0 with a
                                    // nonzero percentage gives ±1 too, and a zero percentage
                                    // always stores 0.
                                    if (h[d] != 0 && f * h[d] / 100 == 0) {
                                        if (h[d] > 0) {
                                            f = 1;
                                        } else {
                                            f = -1;
                                        }
                                    } else {
                                        f = f * h[d] / 100;
                                    }
                                    sint_set2(app, app.scr_hensu, u[d] + e, u[d] + e + 1, f);
                                } else {
                                    f = app.scr_hensu[p[d] + e] + app.scr_hensu[r[d] + e];
                                    if (h[d] != 0 && f * h[d] / 100 == 0) {
                                        if (h[d] > 0) {
                                            f = 1;
                                        } else {
                                            f = -1;
                                        }
                                    } else {
                                        f = f * h[d] / 100;
                                    }
                                    app.scr_hensu[u[d] + e] = (short)f;
                                }
                                // If chr_para_get field 8 reaches 9999, the position 0 bonus is
                                // reset so that the two base fields plus the bonus make exactly
                                // 9999. Then, when field 8 is below field 6, offsets 14 and 15 are
                                // set to field 8.
                                if (d == 0) {
                                    f = chr_para_get(app, g, 8);
                                    if (f >= 9999) {
                                        sint_set2(app, app.scr_hensu, u[d] + e, u[d] + e + 1, 9999 - (sint_get2(app, app.scr_hensu, p[d] + e, p[d] + e + 1) + sint_get2(app, app.scr_hensu, r[d] + e, r[d] + e + 1)));
                                    }
                                    if (chr_para_get(app, g, 8) < chr_para_get(app, g, 6)) {
                                        sint_set2(app, app.scr_hensu, e + 14, e + 14 + 1, chr_para_get(app, g, 8));
                                    }
                                } else if (d == 1) {
                                    // For position 1, the bonus is trimmed so that p+r+bonus is at
                                    // most 999. The field at KEY_DIR_4 is lowered to that total if
                                    // it is higher.
                                    f = app.scr_hensu[p[d] + e] + app.scr_hensu[r[d] + e] + app.scr_hensu[u[d] + e];
                                    if (f > 999) {
                                        app.scr_hensu[u[d] + e] = (short)(999 - (app.scr_hensu[p[d] + e] + app.scr_hensu[r[d] + e]));
                                    }
                                    if (app.scr_hensu[p[d] + e] + app.scr_hensu[r[d] + e] + app.scr_hensu[u[d] + e] < app.scr_hensu[e + KEY_DIR_4]) {
                                        app.scr_hensu[e + KEY_DIR_4] = (short)(app.scr_hensu[p[d] + e] + app.scr_hensu[r[d] + e] + app.scr_hensu[u[d] + e]);
                                    }
                                } else {
                                    // Positions 2 to 5 cap p+r+bonus at 9999 the same way.
                                    f = app.scr_hensu[p[d] + e] + app.scr_hensu[r[d] + e] + app.scr_hensu[u[d] + e];
                                    if (f > 9999) {
                                        app.scr_hensu[u[d] + e] = (short)(9999 - (app.scr_hensu[p[d] + e] + app.scr_hensu[r[d] + e]));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // A final pass covers every roster character from id 3 up, including those in no party
        // whose bonuses were just cleared. Offsets 14 and 15 are set to chr_para_get field 8 when
        // it is below field 6. The KEY_DIR_4 field is set to field 9 when that is below field 7.
        a = 0;
        for (; a < KEY_DIR_16; a++) {
            if (app.scr_hensu[7901 + a] >= 3) {
                g = app.scr_hensu[7901 + a];
                e = 4001 + g * 130;
                if (chr_para_get(app, g, 8) < chr_para_get(app, g, 6)) {
                    sint_set2(app, app.scr_hensu, e + 14, e + 14 + 1, chr_para_get(app, g, 8));
                }
                if (chr_para_get(app, g, 9) < chr_para_get(app, g, 7)) {
                    app.scr_hensu[e + KEY_DIR_4] = (short)chr_para_get(app, g, 9);
                }
            }
        }
    }
}
