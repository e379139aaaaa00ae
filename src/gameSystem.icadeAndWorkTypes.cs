/*
 * Turns keyboard keys, analog-key bits and gamepad buttons into a pad of twelve virtual button
 * slots, then drives menu cursors and saved button assignments from it. It also declares plain
 * data classes. Each call to icade_key_event_chk picks the first row of icade_key_code_tbl whose
 * key edge fired, resolves that row to a slot, and routes it through icade_buttonDown or
 * icade_buttonUp into icade_setState. When no row fires, icade_key_err_release_chk releases slots
 * whose keys are no longer held. icade_setState updates icade_button_selected, icade_button_type
 * and the shared sys_key_flg and sys_menu_csr_* fields. icade_opt_chk consumes icade_btn_num_trg
 * and icade_opt_chg_btn to move an option cursor and swap assignments stored in
 * gameLibWork.sys_save.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// idx_cnt_tbl gives the column count of each row and syssave_idx_tbl gives each row's sys_save
    /// slot; the swap loop below stops at the first 0 entry in syssave_idx_tbl. typ_tbl may be
    /// null, which treats every row as type 0 for the cursor reset and skips the swap step
    /// entirely.
    /// </summary>
    private void icade_opt_chk(sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl, sbyte[] typ_tbl)
    {
        int num;
        int num2;
        // A value of -1 means no cursor button is pending; the reset at the end of this block
        // makes each trigger act only once.
        if (this.icade_btn_num_trg != -1)
        {
            if (this.icade_btn_num_trg == 1)
            {
                // Only at the left edge does this method change x itself, wrapping to the last
                // column; for a row with 4 entries x becomes 3.
                if (this.check_dim_key_csr_x == 0)
                {
                    this.check_dim_key_csr_x = idx_cnt_tbl[this.check_dim_key_csr_y] - 1;
                }
                else
                {
                    // Away from the edge, the current x and y are handed to icade_csr_move_num_set
                    // with 0 as its third argument.
                    this.icade_csr_move_num_set(this.check_dim_key_csr_x, this.check_dim_key_csr_y, 0);
                }
            }
            else if (this.icade_btn_num_trg == 3)
            {
                // This is the mirror case: at the last column, trigger 3 wraps x back to 0.
                if (this.check_dim_key_csr_x == (idx_cnt_tbl[this.check_dim_key_csr_y] - 1))
                {
                    this.check_dim_key_csr_x = 0;
                }
                else
                {
                    this.icade_csr_move_num_set(this.check_dim_key_csr_x, this.check_dim_key_csr_y, 0);
                }
            }
            // Triggers 0 and 2 re-derive x for the current row instead of keeping the old column.
            if ((this.icade_btn_num_trg == 0) || (this.icade_btn_num_trg == 2))
            {
                num = 0;
                if (typ_tbl != null)
                {
                    num = typ_tbl[this.check_dim_key_csr_y];
                }
                num2 = syssave_idx_tbl[this.check_dim_key_csr_y];
                // Type-1 rows always start at column 0; other rows start at the column stored in
                // that row's sys_save slot.
                if (num == 1)
                {
                    this.check_dim_key_csr_x = 0;
                }
                else
                {
                    // The saved value is used directly as a column, so it has to lie within 0 to
                    // the row's count minus 1 for the cursor to land on an entry.
                    this.check_dim_key_csr_x = this.gameLibWork.sys_save[num2];
                }
                this.icade_csr_move_num_set(this.check_dim_key_csr_x, this.check_dim_key_csr_y, 0);
            }
            this.icade_btn_num_trg = -1;
        }
        // Remapping happens only when a button value is pending and a type table was passed.
        if ((this.icade_opt_chg_btn != -1) && (typ_tbl != null))
        {
            GameLib gameLibWork = this.gameLibWork;
            int num4 = 0;
            int num5 = 0;
            int num6 = 0;
            // This loop finds the row that owns the flat index icade_opt_chg_num by adding up row
            // counts. With counts {2, 3, ...} and index 3, row 0 covers 0–1, num5 becomes 2, and 3
            // < 2+3 selects row 1. The loop has no other exit, so the index must be below the
            // total of all counts.
            while (true)
            {
                num6 = idx_cnt_tbl[num4];
                if (this.icade_opt_chg_num < (num5 + num6))
                {
                    break;
                }
                num5 += num6;
                num4++;
            }
            int idx = num4;
            int num8 = syssave_idx_tbl[idx];
            int num9 = this.gameLibWork.sys_save[num8];
            // Nothing happens if the selected row already holds the requested button value.
            if (num9 != this.icade_opt_chg_btn)
            {
                int index = 0;
                // Every other type-1 row is scanned up to the 0 terminator for a row that already
                // uses the requested value.
                while (syssave_idx_tbl[index] != 0)
                {
                    if (idx != index)
                    {
                        if (typ_tbl[index] == 1)
                        {
                            int num11 = syssave_idx_tbl[index];
                            int num12 = this.gameLibWork.sys_save[num11];
                            // On a clash, the two rows exchange values so that the button moves to
                            // the selected row and the old value moves to the other row. The
                            // change is then confirmed with sound request 14, the first 0x100
                            // sys_save entries are saved, and the joy data is rebuilt through
                            // icade_joy_data_work_set.
                            if (num12 == this.icade_opt_chg_btn)
                            {
                                this.gameLibWork.sys_save[num11] = (sbyte) num9;
                                this.gameLibWork.sys_save[num8] = (sbyte) this.icade_opt_chg_btn;
                                snd_req_sub(gameLibWork, 14, 1);
                                data_idx_save(gameLibWork, this.gameLibWork.sys_save, 0, 0, 0x100);
                                this.icade_joy_data_work_set();
                            }
                        }
                    }
                    index++;
                }
            }
        }
    }

    /// <summary>
    /// Returns a zoom value that cycles through the table in step with gameLibWork.sysTim, one
    /// entry per tick.
    /// </summary>
    private int icade_csr_zoom_get()
    {
        int index;
        int[] numArray = new int[] { 100, 0x65, 0x66, 0x67, 0x68, 0x69, 0x69, 0x68, 0x67, 0x66, 0x65, 100, -1 };
        GameLib gameLibWork = this.gameLibWork;
        // The empty loop counts entries up to the -1 sentinel, which gives 12 here; the sentinel
        // itself is never returned.
        for (index = 0; numArray[index] != -1; index++)
        {
        }
        // When sysTim is 5, 5 % 12 = 5 selects 0x69 (105). The value rises from 100 to 105 and
        // falls back over 12 ticks.
        return numArray[gameLibWork.sysTim % index];
    }

    /// <summary>
    /// Uses a hold of 2 ticks per table entry, which gives the cycle a period of 16 ticks.
    /// </summary>
    private int icade_col_par_get()
    {
        return this.icade_col_par_get_sub(2, this.gameLibWork.sysTim);
    }

    /// <summary>
    /// wait must not be zero because it divides time; each table entry is returned for wait
    /// consecutive time values.
    /// </summary>
    private int icade_col_par_get_sub(int wait, int time)
    {
        int index;
        int[] numArray = new int[] { 100, 100, 0x4b, 0x4b, 0x4b, 0x4b, 100, 100, -1 };
        for (index = 0; numArray[index] != -1; index++)
        {
        }
        // When wait is 2 and time is 5, 5/2 = 2, and 2 % 8 = 2 selects 0x4b (75). The entries at
        // 0, 1, 6 and 7 give 100.
        return numArray[(time / wait) % index];
    }

    /// <summary>
    /// Returns a packed value whose three bytes are equal. It steps from 0xffffff down to 0x808080
    /// and back over 10 ticks of sysTim.
    /// </summary>
    private int icade_fnt_col_get()
    {
        int index;
        int[] numArray = new int[] { 0xffffff, 0xe0e0e0, 0xc0c0c0, 0xa0a0a0, 0x808080, 0x808080, 0xa0a0a0, 0xc0c0c0, 0xe0e0e0, 0xffffff, -1 };
        GameLib gameLibWork = this.gameLibWork;
        for (index = 0; numArray[index] != -1; index++)
        {
        }
        // When sysTim is 14, 14 % 10 = 4 selects 0x808080.
        return numArray[gameLibWork.sysTim % index];
    }

    /// <summary>
    /// Reports whether any of slots 0–3 is held, which are the only slots icade_setState turns into
    /// cursor deltas.
    /// </summary>
    private bool icade_move_key_on()
    {
        bool flag = false;
        for (int i = 0; i <= 3; i++)
        {
            if (this.icade_button_selected[i])
            {
                flag = true;
                return flag;
            }
        }
        return flag;
    }

    /// <summary>
    /// The value -1 in _selNum means no key cursor has been chosen yet; icade_key_csr_get fills it
    /// lazily.
    /// </summary>
    private void icade_key_csr_init()
    {
        this.shared_data._selNum = -1;
    }

    /// <summary>
    /// On first use after init, the caller's csr becomes the stored cursor and is also pushed to
    /// check_dem_key_csr_pos_set. Later calls ignore csr until the next init.
    /// </summary>
    private int icade_key_csr_get(int csr)
    {
        if (this.shared_data._selNum == -1)
        {
            this.icade_key_csr_set(csr);
        }
        return this.shared_data._selNum;
    }

    /// <summary>
    /// Stores the cursor and places it through check_dem_key_csr_pos_set, with -1 as the second
    /// argument.
    /// </summary>
    private void icade_key_csr_set(int csr)
    {
        this.shared_data._selNum = csr;
        this.check_dem_key_csr_pos_set(csr, -1);
    }

    /// <summary>
    /// Clears all twelve slots and their source bits, and sets icade_button_type_now to -1 so that
    /// no source bits are recorded until the next key event sets it.
    /// </summary>
    private void icade_init()
    {
        for (int index = 0; index < 12; index++)
        {
            this.icade_button_selected[index] = false;
            this.icade_button_type[index] = 0;
        }
        this.dim_key_reset();
        this.code_escape_on = this.code_menu_on = false;
        this.icade_button_type_now = -1;
        this.icade_btn_on_cnt = 0;
        this.icade_joy_mem = 0L;
    }

    /// <summary>
    /// button is a one-bit mask; state true means pressed and false means released.
    /// </summary>
    private void icade_setState(bool state, int button)
    {
        int index = -1;
        // Only masks 1<<n for n from 0 to 11 map to slot n. Zero, several bits or higher bits
        // leave index at -1, and the call does nothing.
        switch (button)
        {
            case 1:
                index = 0;
                break;

            case 2:
                index = 1;
                break;

            case 4:
                index = 2;
                break;

            case 8:
                index = 3;
                break;

            case 0x10:
                index = 4;
                break;

            case 0x20:
                index = 5;
                break;

            case 0x40:
                index = 6;
                break;

            case 0x80:
                index = 7;
                break;

            case 0x100:
                index = 8;
                break;

            case 0x200:
                index = 9;
                break;

            case 0x400:
                index = 10;
                break;

            case 0x800:
                index = 11;
                break;
        }
        // Input is ignored until icade_key_event_chk has set icade_active.
        if ((index >= 0) && this.icade_active)
        {
            // A press ORs in the bit of the current source, so type_now 2 adds 4. A release clears
            // every source bit of the slot. icade_key_err_release_chk later reads these bits.
            if (this.icade_button_type_now != -1)
            {
                if (state)
                {
                    this.icade_button_type[index] = (short) (this.icade_button_type[index] | ((short) (((int) 1) << this.icade_button_type_now)));
                }
                else
                {
                    this.icade_button_type[index] = 0;
                }
            }
            // The cursor and menu state change only on a real transition, so repeated presses or
            // releases of an already-held or already-free slot only touch the source bits.
            if (this.icade_button_selected[index] != state)
            {
                this.icade_button_selected[index] = state;
                // A press is accepted only while sys_key_flg is 0. It sets the flag to 1, sets a
                // wait of 8 and records the slot in icade_btn_num.
                if (state && (this.sys_key_flg == 0))
                {
                    this.sys_key_flg = 1;
                    this.sys_key_wait = 8;
                    this.icade_btn_num = index;
                    // Slots 4 to 11 mark a selection only when the slot equals the value saved in
                    // sys_save[0x66]; any other slot has no effect here.
                    if (index >= 4)
                    {
                        if (index == this.gameLibWork.sys_save[0x66])
                        {
                            this.sys_menu_csr_select = 1;
                        }
                    }
                    else
                    {
                        // Slots 0–3 set a one-step cursor delta: slot 0 gives y -1, slot 2 gives y
                        // +1, slot 3 gives x -1 and slot 1 gives x +1.
                        switch (index)
                        {
                            case 0:
                                this.sys_menu_csr_add_x = 0;
                                this.sys_menu_csr_add_y = -1;
                                break;

                            case 2:
                                this.sys_menu_csr_add_x = 0;
                                this.sys_menu_csr_add_y = 1;
                                break;

                            case 3:
                                this.sys_menu_csr_add_x = -1;
                                this.sys_menu_csr_add_y = 0;
                                break;

                            case 1:
                                this.sys_menu_csr_add_x = 1;
                                this.sys_menu_csr_add_y = 0;
                                break;
                        }
                    }
                }
                else
                {
                    // This branch handles releases and also presses that arrive while sys_key_flg
                    // is nonzero. In both cases a nonzero flag is moved to 3.
                    if (this.sys_key_flg != 0)
                    {
                        this.sys_key_flg = 3;
                    }
                    if (index >= 4)
                    {
                        // For slots 4 to 11, a selection state of 2 becomes -1; every other state
                        // becomes 0.
                        if (this.sys_menu_csr_select == 2)
                        {
                            this.sys_menu_csr_select = -1;
                        }
                        else
                        {
                            this.sys_menu_csr_select = 0;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// This wrapper is called with a one-bit mask, as icade_key_event_chk and
    /// icade_key_err_release_chk build it.
    /// </summary>
    private void icade_buttonDown(int button)
    {
        this.icade_setState(true, button);
    }

    private void icade_buttonUp(int button)
    {
        this.icade_setState(false, button);
    }

    /// <summary>
    /// Does a linear search of column 0 of icade_key_code_tbl up to its -1 terminator. It returns
    /// the first matching row, or -1 if no row matches.
    /// </summary>
    private int icade_key_code_tbl_idx_get(int keyCode)
    {
        int num;
        int num2 = -1;
        for (num = 0; icade_key_code_tbl[num][0] != -1; num++)
        {
            if (icade_key_code_tbl[num][0] == keyCode)
            {
                num2 = num;
                break;
            }
        }
        return num2;
    }

    /// <summary>
    /// Reports a press edge this frame for a table key code. Codes that are not listed, such as
    /// 12–15, return false.
    /// </summary>
    private bool key_code_event_down_chk(int code)
    {
        bool flag = false;
        switch (code)
        {
            case 4:
                flag = Input.GetKeyDown(KeyCode.Y);
                break;

            case 5:
                flag = Input.GetKeyDown(KeyCode.H);
                break;

            case 6:
                flag = Input.GetKeyDown(KeyCode.U);
                break;

            case 7:
                flag = Input.GetKeyDown(KeyCode.J);
                break;

            case 8:
                flag = Input.GetKeyDown(KeyCode.I);
                break;

            case 9:
                flag = Input.GetKeyDown(KeyCode.K);
                break;

            case 10:
                flag = Input.GetKeyDown(KeyCode.O);
                break;

            case 11:
                flag = Input.GetKeyDown(KeyCode.L);
                break;

            case 0x10:
                flag = Input.GetKeyDown(KeyCode.T);
                break;

            case 0x11:
                flag = Input.GetKeyDown(KeyCode.R);
                break;

            case 0x12:
                flag = Input.GetKeyDown(KeyCode.F);
                break;

            case 0x13:
                flag = Input.GetKeyDown(KeyCode.N);
                break;

            case 20:
                flag = Input.GetKeyDown(KeyCode.M);
                break;

            case 0x15:
                flag = Input.GetKeyDown(KeyCode.P);
                break;

            case 0x16:
                flag = Input.GetKeyDown(KeyCode.G);
                break;

            case 0x17:
                flag = Input.GetKeyDown(KeyCode.V);
                break;

            // Codes 0x18–0x1b read edge bits from chk_real_ana_key_trg instead of Unity key state.
            case 0x18:
                if ((this.chk_real_ana_key_trg & 1L) != 0L)
                {
                    flag = true;
                }
                break;

            case 0x19:
                if ((this.chk_real_ana_key_trg & 0x40L) != 0L)
                {
                    flag = true;
                }
                break;

            case 0x1a:
                if ((this.chk_real_ana_key_trg & 8L) != 0L)
                {
                    flag = true;
                }
                break;

            case 0x1b:
                if ((this.chk_real_ana_key_trg & 0x80L) != 0L)
                {
                    flag = true;
                }
                break;

            // Pad codes map to Input_GetButtonDown numbers in the order listed, for example 0x1f
            // to 5 and 0x20 to 9. key_code_event_up_chk and key_code_event_now_chk use the same
            // code-to-source mapping.
            case 28:
                flag = this.Input_GetButtonDown(4);
                break;

            case 0x1f:
                flag = this.Input_GetButtonDown(5);
                break;

            case 0x1d:
                flag = this.Input_GetButtonDown(6);
                break;

            case 30:
                flag = this.Input_GetButtonDown(7);
                break;

            case 0x20:
                flag = this.Input_GetButtonDown(9);
                break;

            case 0x21:
                flag = this.Input_GetButtonDown(8);
                break;

            case 0x22:
                flag = Input.GetKeyDown(KeyCode.Return);
                break;

            case 0x23:
                flag = Input.GetKeyDown(KeyCode.F1);
                break;

            case 0x24:
                flag = Input.GetKeyDown(KeyCode.F2);
                break;

            case 0x25:
                flag = Input.GetKeyDown(KeyCode.F3);
                break;

            case 0x26:
                flag = Input.GetKeyDown(KeyCode.F4);
                break;

            case 0x27:
                flag = Input.GetKeyDown(KeyCode.F5);
                break;

            case 40:
                flag = Input.GetKeyDown(KeyCode.F6);
                break;
        }
        return flag;
    }

    /// <summary>
    /// Reports a release edge. For the analog codes the edge is derived here: the bit is set in
    /// chk_real_ana_key_old and clear in chk_real_ana_key.
    /// </summary>
    private bool key_code_event_up_chk(int code)
    {
        bool flag = false;
        switch (code)
        {
            case 4:
                flag = Input.GetKeyUp(KeyCode.Y);
                break;

            case 5:
                flag = Input.GetKeyUp(KeyCode.H);
                break;

            case 6:
                flag = Input.GetKeyUp(KeyCode.U);
                break;

            case 7:
                flag = Input.GetKeyUp(KeyCode.J);
                break;

            case 8:
                flag = Input.GetKeyUp(KeyCode.I);
                break;

            case 9:
                flag = Input.GetKeyUp(KeyCode.K);
                break;

            case 10:
                flag = Input.GetKeyUp(KeyCode.O);
                break;

            case 11:
                flag = Input.GetKeyUp(KeyCode.L);
                break;

            case 0x10:
                flag = Input.GetKeyUp(KeyCode.T);
                break;

            case 0x11:
                flag = Input.GetKeyUp(KeyCode.R);
                break;

            case 0x12:
                flag = Input.GetKeyUp(KeyCode.F);
                break;

            case 0x13:
                flag = Input.GetKeyUp(KeyCode.N);
                break;

            case 20:
                flag = Input.GetKeyUp(KeyCode.M);
                break;

            case 0x15:
                flag = Input.GetKeyUp(KeyCode.P);
                break;

            case 0x16:
                flag = Input.GetKeyUp(KeyCode.G);
                break;

            case 0x17:
                flag = Input.GetKeyUp(KeyCode.V);
                break;

            case 0x18:
                if (((this.chk_real_ana_key_old & 1L) != 0L) && ((this.chk_real_ana_key & 1L) == 0L))
                {
                    flag = true;
                }
                break;

            case 0x19:
                if (((this.chk_real_ana_key_old & 0x40L) != 0L) && ((this.chk_real_ana_key & 0x40L) == 0L))
                {
                    flag = true;
                }
                break;

            case 0x1a:
                if (((this.chk_real_ana_key_old & 8L) != 0L) && ((this.chk_real_ana_key & 8L) == 0L))
                {
                    flag = true;
                }
                break;

            case 0x1b:
                if (((this.chk_real_ana_key_old & 0x80L) != 0L) && ((this.chk_real_ana_key & 0x80L) == 0L))
                {
                    flag = true;
                }
                break;

            case 28:
                flag = this.Input_GetButtonUp(4);
                break;

            case 0x1f:
                flag = this.Input_GetButtonUp(5);
                break;

            case 0x1d:
                flag = this.Input_GetButtonUp(6);
                break;

            case 30:
                flag = this.Input_GetButtonUp(7);
                break;

            case 0x20:
                flag = this.Input_GetButtonUp(9);
                break;

            case 0x21:
                flag = this.Input_GetButtonUp(8);
                break;

            case 0x22:
                flag = Input.GetKeyUp(KeyCode.Return);
                break;

            case 0x23:
                flag = Input.GetKeyUp(KeyCode.F1);
                break;

            case 0x24:
                flag = Input.GetKeyUp(KeyCode.F2);
                break;

            case 0x25:
                flag = Input.GetKeyUp(KeyCode.F3);
                break;

            case 0x26:
                flag = Input.GetKeyUp(KeyCode.F4);
                break;

            case 0x27:
                flag = Input.GetKeyUp(KeyCode.F5);
                break;

            case 40:
                flag = Input.GetKeyUp(KeyCode.F6);
                break;
        }
        return flag;
    }

    /// <summary>
    /// Reports whether the key is held now, without an edge. icade_key_err_release_chk uses it to
    /// confirm that a key is still down.
    /// </summary>
    private bool key_code_event_now_chk(int code)
    {
        bool flag = false;
        switch (code)
        {
            case 4:
                flag = Input.GetKey(KeyCode.Y);
                break;

            case 5:
                flag = Input.GetKey(KeyCode.H);
                break;

            case 6:
                flag = Input.GetKey(KeyCode.U);
                break;

            case 7:
                flag = Input.GetKey(KeyCode.J);
                break;

            case 8:
                flag = Input.GetKey(KeyCode.I);
                break;

            case 9:
                flag = Input.GetKey(KeyCode.K);
                break;

            case 10:
                flag = Input.GetKey(KeyCode.O);
                break;

            case 11:
                flag = Input.GetKey(KeyCode.L);
                break;

            case 0x10:
                flag = Input.GetKey(KeyCode.T);
                break;

            case 0x11:
                flag = Input.GetKey(KeyCode.R);
                break;

            case 0x12:
                flag = Input.GetKey(KeyCode.F);
                break;

            case 0x13:
                flag = Input.GetKey(KeyCode.N);
                break;

            case 20:
                flag = Input.GetKey(KeyCode.M);
                break;

            case 0x15:
                flag = Input.GetKey(KeyCode.P);
                break;

            case 0x16:
                flag = Input.GetKey(KeyCode.G);
                break;

            case 0x17:
                flag = Input.GetKey(KeyCode.V);
                break;

            case 0x18:
                if ((this.chk_real_ana_key & 1L) != 0L)
                {
                    flag = true;
                }
                break;

            case 0x19:
                if ((this.chk_real_ana_key & 0x40L) != 0L)
                {
                    flag = true;
                }
                break;

            case 0x1a:
                if ((this.chk_real_ana_key & 8L) != 0L)
                {
                    flag = true;
                }
                break;

            case 0x1b:
                if ((this.chk_real_ana_key & 0x80L) != 0L)
                {
                    flag = true;
                }
                break;

            case 28:
                flag = this.Input_GetButton(4);
                break;

            case 0x1f:
                flag = this.Input_GetButton(5);
                break;

            case 0x1d:
                flag = this.Input_GetButton(6);
                break;

            case 30:
                flag = this.Input_GetButton(7);
                break;

            case 0x20:
                flag = this.Input_GetButton(9);
                break;

            case 0x21:
                flag = this.Input_GetButton(8);
                break;

            case 0x22:
                flag = Input.GetKey(KeyCode.Return);
                break;

            case 0x23:
                flag = Input.GetKey(KeyCode.F1);
                break;

            case 0x24:
                flag = Input.GetKey(KeyCode.F2);
                break;

            case 0x25:
                flag = Input.GetKey(KeyCode.F3);
                break;

            case 0x26:
                flag = Input.GetKey(KeyCode.F4);
                break;

            case 0x27:
                flag = Input.GetKey(KeyCode.F5);
                break;

            case 40:
                flag = Input.GetKey(KeyCode.F6);
                break;
        }
        return flag;
    }

    /// <summary>
    /// Returns the first table row whose key fired this frame, so rows earlier in the table win
    /// when several keys fire together.
    /// </summary>
    private int icade_key_idx_get()
    {
        int num;
        int num2 = -1;
        for (num2 = 0; icade_key_code_tbl[num2][0] != -1; num2++)
        {
            // Column 3 chooses the detection: 0 watches for the press edge, and any other value
            // watches for the release edge.
            if (icade_key_code_tbl[num2][3] == 0)
            {
                if (this.key_code_event_down_chk(icade_key_code_tbl[num2][0]))
                {
                    num = num2;
                    return num;
                }
                continue;
            }
            if (this.key_code_event_up_chk(icade_key_code_tbl[num2][0]))
            {
                num = num2;
                return num;
            }
        }
        return -1;
    }

    /// <summary>
    /// Column 2 holds either a slot number or, with bit 0x1000 set, a sys_save index whose stored
    /// value is the slot. For example, 0x1003 reads sys_save[3]. The result is used as a shift
    /// count, so only 0–11 reach a slot.
    /// </summary>
    private int icade_key_code_idx_get(int id)
    {
        int num = icade_key_code_tbl[id][2];
        if ((num & 0x1000) != 0)
        {
            num &= 0xfff;
            return this.gameLibWork.sys_save[num];
        }
        return num;
    }

    /// <summary>
    /// Releases slots that are still marked held although no key of theirs is physically down,
    /// which covers release edges that never fired.
    /// </summary>
    private void icade_key_err_release_chk()
    {
        int num;
        int num2;
        int num3;
        int num4;
        int num8;
        // num5 collects the slots that some row still sees held, and num4 collects the slots
        // queued for release.
        int num5 = num4 = 0;
        for (num = 0; icade_key_code_tbl[num][0] != -1; num++)
        {
            // Only rows with column 1 and column 3 equal to 1 are checked, and only when their
            // slot is held and carries the row's column-4 source bit. num2 is computed only once
            // the first two tests pass.
            if (((icade_key_code_tbl[num][1] == 1) && (icade_key_code_tbl[num][3] == 1)) && (this.icade_button_selected[num2 = this.icade_key_code_idx_get(num)] && ((this.icade_button_type[num2] & (((int) 1) << icade_key_code_tbl[num][4])) != 0)))
            {
                num3 = ((int) 1) << num2;
                // A slot is queued only while no earlier row has found it held. Once any row finds
                // a key down, the slot stays in num5 and later rows cannot queue it again.
                if (((num5 & num3) == 0) && !this.key_code_event_now_chk(icade_key_code_tbl[num][0]))
                {
                    // icade_button_type_now is left at the source of the last queued row, and it
                    // stays set after this method returns.
                    this.icade_button_type_now = (short) icade_key_code_tbl[num][4];
                    num4 |= num3;
                }
                else
                {
                    num5 |= num3;
                    num4 &= ~num3;
                }
            }
        }
        // Each queued bit goes through icade_buttonUp, so the release follows the same state path
        // as a real key-up.
        if (num4 != 0)
        {
            for (num8 = 0; num8 < 12; num8++)
            {
                if ((num4 & (((int) 1) << num8)) != 0)
                {
                    this.icade_buttonUp(((int) 1) << num8);
                }
            }
        }
    }

    /// <summary>
    /// Handles at most one table event per call, chosen in table order by icade_key_idx_get. The
    /// release sweep runs only when no row fired.
    /// </summary>
    public void icade_key_event_chk()
    {
        int num = this.icade_key_idx_get();
        if (num >= 0)
        {
            int num2 = this.icade_key_code_idx_get(num);
            // The row's source number is stored before dispatch so that icade_setState records
            // which source pressed the slot.
            this.icade_button_type_now = (short) icade_key_code_tbl[num][4];
            // Column 1 decides the action: 0 presses the slot and any other value releases it.
            if (icade_key_code_tbl[num][1] == 0)
            {
                this.icade_buttonDown(((int) 1) << num2);
            }
            else
            {
                this.icade_buttonUp(((int) 1) << num2);
            }
        }
        else
        {
            this.icade_key_err_release_chk();
        }
        // icade_active is set only after dispatch, so while it is still false the event passed
        // above is ignored by icade_setState.
        if (!this.icade_active)
        {
            this.icade_active = true;
        }
    }

    /// <summary>
    /// This class only holds fields. Its tcb array is not allocated here, so it stays null until
    /// some code assigns it.
    /// </summary>
    private class COBWEB_CTRL
    {
        public gameSystem.COBWEB_TCB[] tcb;
        public sbyte typ;
        public sbyte ini;
        public short ptntyp;
        public short posX;
        public short posY;
        public short sizX;
        public short sizY;
        public short mapX;
        public short mapY;
        public short cntX;
        public short cntY;
    }

    private class COBWEB_DAT
    {
        public sbyte typ;
        public sbyte ini;
        public short posX;
        public short posY;
        public short sizX;
        public short sizY;
        public short ptntyp;

        /// <summary>
        /// The casts narrow each argument to sbyte or short; in an unchecked context, values
        /// outside those ranges wrap instead of throwing.
        /// </summary>
        public COBWEB_DAT(int _typ, int _ini, int _posX, int _posY, int _sizX, int _sizY, int _ptntyp)
        {
            this.typ = (sbyte) _typ;
            this.ini = (sbyte) _ini;
            this.posX = (short) _posX;
            this.posY = (short) _posY;
            this.sizX = (short) _sizX;
            this.sizY = (short) _sizY;
            this.ptntyp = (short) _ptntyp;
        }
    }

    private class COBWEB_TBL
    {
        public gameSystem.COBWEB_DAT[] adr;
        public short mapNum;

        /// <summary>
        /// Keeps the given array reference and narrows _mapNum to short; nothing here ties mapNum
        /// to the array's length.
        /// </summary>
        public COBWEB_TBL(gameSystem.COBWEB_DAT[] _adr, int _mapNum)
        {
            this.adr = _adr;
            this.mapNum = (short) _mapNum;
        }
    }

    /// <summary>
    /// This is a fields-only record. All members start at zero.
    /// </summary>
    private class COBWEB_TCB
    {
        public sbyte act;
        public sbyte ptn;
        public sbyte ptn_mem;
        public sbyte par;
        public short timer;
    }

    /// <summary>
    /// This is a fields-only record. str starts null and col starts as the default Color struct.
    /// </summary>
    private class FontStrReqPos
    {
        public int cw;
        public int cx;
        public int cy;
        public UnityEngine.Color col;
        public int flg;
        public float r;
        public float x;
        public float y;
        public float b;
        public string str;
        public int ch;
        public int font_idx;
    }

    public class GameWork
    {
        public long analog_key_dir_flg;
        public long analog_key_dir_flg_old;
        public int analog_key_dir_idx;
        public int analog_key_dir_idx_old;
        public int key_deg;
        public int key_dis;
        public int analog_gage_x;
        public int analog_gage_y;
        public int analog_gage_x_w;
        public int analog_gage_y_w;
        public string msg;
        public long key_buff;
        public long key;
        public long key_trg;
        public long key_cnter;
        public long key_cnt;
        public int gameMode;
        public long up_key;

        /// <summary>
        /// Only the analog fields are set explicitly. The key and message fields keep their
        /// defaults, which are zero for numbers and null for msg.
        /// </summary>
        public GameWork()
        {
            this.analog_key_dir_flg = 0L;
            this.analog_key_dir_flg_old = 0L;
            this.analog_key_dir_idx = 0;
            this.analog_key_dir_idx_old = 0;
            this.analog_gage_x = this.analog_gage_y = this.analog_gage_x_w = this.analog_gage_y_w = 0;
        }
    }

    private class GCHR_PTN_CTRL
    {
        /// <summary>
        /// Every member is left at its default, so tbl and cut stay null until assigned.
        /// </summary>
        public gameSystem.PTN_DRAW[] tbl;
        public short[] cut;
        public short num;
        public short img;
        public short ptn_idx;
        public short ptn_cnt;
    }

    public class KATAMUKI
    {
        public int init_wait;
        public float x;
        public float y;
        public float z;

        /// <summary>
        /// Sets the tilt values and init_wait to zero, the same values the runtime defaults would
        /// give.
        /// </summary>
        public KATAMUKI()
        {
            this.x = this.y = this.z = 0f;
            this.init_wait = 0;
        }
    }

    private class KeyOfs
    {
        public short ofsX;
        public short ofsY;
    }

    private class KeyPos
    {
        public short posX;
        public short posY;
        public short sizX;
        public short sizY;
        public short ofsX;
        public short ofsY;
        public short hitX;
        public short hitY;
        public short minX;
        public short minY;
        public short maxX;
        public short maxY;
        public short areaL;
        public short areaR;
        public short areaU;
        public short areaD;
        public short[] rendou;

        /// <summary>
        /// Narrows every coordinate to short and keeps the rendou array reference as passed, so
        /// later changes to that array are visible through this object.
        /// </summary>
        public KeyPos(int posX, int posY, int sizX, int sizY, int ofsX, int ofsY, int hitX, int hitY, int minX, int minY, int maxX, int maxY, int areaL, int areaR, int areaU, int areaD, short[] rendou)
        {
            this.posX = (short) posX;
            this.posY = (short) posY;
            this.sizX = (short) sizX;
            this.sizY = (short) sizY;
            this.ofsX = (short) ofsX;
            this.ofsY = (short) ofsY;
            this.hitX = (short) hitX;
            this.hitY = (short) hitY;
            this.minX = (short) minX;
            this.minY = (short) minY;
            this.maxX = (short) maxX;
            this.maxY = (short) maxY;
            this.areaL = (short) areaL;
            this.areaR = (short) areaR;
            this.areaU = (short) areaU;
            this.areaD = (short) areaD;
            this.rendou = rendou;
        }
    }

    /// <summary>
    /// This is a fields-only request record. ani_name starts null.
    /// </summary>
    public class ObjAniReq
    {
        public int obj_idx;
        public int mode;
        public int wait;
        public float fade_time;
        public string ani_name;
    }

    private class PTN_DRAW
    {
        public short cnt;
        /// <summary>
        /// The array always has two entries, and the constructor fills both.
        /// </summary>
        public short[] ptn = new short[2];

        public PTN_DRAW(int _cnt, int ptn1, int ptn2)
        {
            this.cnt = (short) _cnt;
            this.ptn[0] = (short) ptn1;
            this.ptn[1] = (short) ptn2;
        }
    }

    /// <summary>
    /// The arrays here are allocated at fixed sizes when the object is created. The scalar fields
    /// start at zero and must be set by other code before they mean anything.
    /// </summary>
    private class SHARED_DATA
    {
        public long menuKeyChk;
        public int[] all_img = new int[0x100];
        public long analog_key_dir_flg;
        public long analog_key_dir_flg_old;
        public int[] analog_gage_x_w = new int[4];
        public int[] analog_gage_y_w = new int[4];
        public int analog_gage_y;
        public int analog_key_dir_idx_old;
        public int spr_req_cnt;
        public short[] efe_tex_center = new short[0x1b4];
        public short[] efe_buff_data_x = new short[100];
        public short[] efe_buff_data_y = new short[100];
        public short[] efe_buff_data_z = new short[100];
        public short[] efe_buff_data_flg = new short[100];
        /// <summary>
        /// The 11 slots hold class references and therefore start as null; each entry has to be
        /// created before its offsets can be read.
        /// </summary>
        public gameSystem.KeyOfs[] key_disp_ofs = new gameSystem.KeyOfs[11];
        public int frate_high;
        public int system_nor_font;
        public int system_small_font;
        public int system_font;
        public int sys_window_flg;
        public int syswindow_key_on_wait;
        public int chr_key_icon_flg;
        public int key_spr_not_draw;
        public int not_chg_bgm;
        public int menu_select_flg;
        public int StringEdgeFlg;
        public int texture_spr_zoom;
        public int main_menu_flg;
        public int menu_str_num;
        public int menu_spr_start_no;
        public short menu_ply_idx;
        public short cut_cen_idx;
        public sbyte alpha_mode;
        public sbyte back_shake;
        public sbyte precious_menu_flg;
        public sbyte result_menu_flg;
        public int sys_spc_col_flg;
        public int sys_2d_ofs_x;
        public int sys_2d_ofs_y;
        public int fill_tex_no;
        public int map_write_texture;
        public int old_color_r;
        public int old_color_g;
        public int old_color_b;
        public int old_color_a;
        public int now_col;
        public int draw_string_add_x;
        public int code_string_add_x_w;
        public int sys_flag_3gs;
        public int dl_file_per;
        public int dl_file_mode;
        public int chg_bgm;
        public int scr_bgm_stop;
        public int menu_one_select;
        public int _cur_sel_wait;
        /// <summary>
        /// icade_key_csr_init sets this to -1 to mean no key cursor yet, and icade_key_csr_get
        /// replaces that value on its first call.
        /// </summary>
        public int _selNum;
        public int _cur_next;
        public int _cur;
        public int not_sel_cnt;
        public int key_off_stop_cnt;
        public int menu_timer;
        public sbyte pause_flg;
        public int key_deg;
        public int efe_pri;
        public sbyte scr_bgm_set_flg;
        public int eve_skip_adr;
        public int kyu_timer;
        public int btl_scr_ofs_x;
        public int btl_scr_ofs_x_sub;
        public int btl_scr_ofs_spd;
        public sbyte system_key_wait;
        public bool gamIniFlg;
        public short draw_counter;
        public short efe_req_idx_start;
        public float sound_main_vol;
        public int sound_init_flg;
        public int se_not_req;
        public int sound_all_stop_flg;
        public int _soundFlg;
        public int bgm_no;
        public int bgm_wait;
        public int offwidth;
        public int offheight;
        public int err_code;
        public int enable_vol;
        public sbyte sprite_hanten_flg;
        public int dialog_put_flg;
        public int crack_flg;
        public int spc_record_flg;
        public int touch_sensor_flg;
        public int sys_key_req_wait;
        public sbyte effect_data_num;
        public sbyte now_effect_draw_flg;
        public sbyte efe_chr_draw_flg;
        public sbyte wait_ofs;
        /// <summary>
        /// This is a 4 by 4 grid that starts all zero.
        /// </summary>
        public short[,] menu_spr_ptn = new short[4, 4];
        public sbyte draw_3d_flg;
        public sbyte effect_req_cnt;
        public short[] one_draw_efe_idx = new short[10];
        public short[] efe_buff_data_efe_no = new short[100];
        public int[] sys_tex_font = new int[11];
    }
}
