/*
 * Battle helpers on the partial gameSystem class. They pick targets for support abilities and
 * items, test a skill's status conditions, order the party by one stat, and queue the effects and
 * number popups for a stat-change action. Nearly everything reads and writes per-character arrays
 * on the GameLib passed in. Party members use indices below btl_ply_max, and monsters run from
 * btl_ply_max up to btl_chr_max. The target pickers call param_chr_sort_set first, because their
 * loops read sort_chr_tbl in the order that call leaves. Other methods scale attack damage, reset
 * float offsets, restore idle motions, cure one status and count combos.
 */
using UnityEngine;
using USceneManager = UnityEngine.SceneManagement.SceneManager;

public partial class
gameSystem {

    //アビリティリストのインデックスを得る
    private int
    skill_all_up_kouka_tag_chk (gameSystem.GameLib app, int mode) {
        // Walks sup_skill_tbl in order, and only entries the party holds (have_item_list_idx_get
        // not -1) are tried. For each one it sorts the party using the matching sort_mode_tbl
        // entry, then takes the first living member whose flag word lacks every bit of
        // sup_chk_para_tbl[c]. It returns that character index and puts the held-list index in
        // app.itemIdx. It returns -1, leaving itemIdx alone, when no entry finds anyone.
        int a, b, c, chk, para, skill_tag;
        int sup_skill_no, sort_mode;

        skill_tag = -1;
        for (c = 0; c < sup_skill_tbl.Length; c++) {
            sup_skill_no = sup_skill_tbl[c];
            //該当キャラ検索
            {
                b = have_item_list_idx_get (app, sup_skill_no, 0);//条件のサポアビを保持しているもの
                if (b != -1) {
                    sort_mode = sort_mode_tbl[c];
                    param_chr_sort_set (app, sort_mode);
                    for (a = 0; a < app.btl_ply_max; a++) {
                        // When column 4 of the ability's row is 2, only the character at the head
                        // of btl_act_que_tbl (the one acting now) can be chosen.
                        if (skill_data_tbl[sup_skill_no][4] == 2) {
                            if (app.sort_chr_tbl[a] != app.btl_act_que_tbl[0]) {
                                continue;
                            }
                        }
                        if (app.btl_chr_hp[(int)app.sort_chr_tbl[a]] > 0) {
                            // The mask must be fully clear. With chk 4, a flag word of 0x5 rejects
                            // the member and 0x1 accepts it.
                            chk = sup_chk_para_tbl[c];
                            if (chk_flg_tbl[c] == 0) {//btl_chr_flg
                                if ((app.btl_chr_flg[(int)app.sort_chr_tbl[a]] & chk) == 0) {
                                    skill_tag = (int)app.sort_chr_tbl[a];
                                    break;
                                }
                            } else if (chk_flg_tbl[c] == 1) {//btl_chr_flg2
                                if ((app.btl_chr_flg2[(int)app.sort_chr_tbl[a]] & chk) == 0) {
                                    skill_tag = (int)app.sort_chr_tbl[a];
                                    break;
                                }
                            } else if (chk_flg_tbl[c] == 2) {//btl_chr_stat
                                if ((app.btl_chr_stat[(int)app.sort_chr_tbl[a]] & chk) == 0) {
                                    skill_tag = (int)app.sort_chr_tbl[a];
                                    break;
                                }
                            } else {
                                // Any chk_flg_tbl value other than 0, 1 or 2 tests btl_chr_flg3.
                                if ((app.btl_chr_flg3[(int)app.sort_chr_tbl[a]] & chk) == 0) {
                                    skill_tag = (int)app.sort_chr_tbl[a];
                                    break;
                                }
                            }
                        }
                    }
                    // The first table entry that yields a target wins, so earlier entries in
                    // sup_skill_tbl take priority.
                    if (skill_tag != -1) {
                        app.itemIdx = b;
                        break;
                    }
                }
            }
        }
        return skill_tag;
    }

    //////////
    //効果条件判定
    ////////////

    private int
    skill_kouka_tag_chk (gameSystem.GameLib app, int skl_idx, int tag,int chr_idx) {
        // Reads condition columns 9 and 10 of the skill row. Codes 4..7 index the sta_dowm tables,
        // codes 8..15 index the sta_ijyou tables, and any other code leaves chk as it is. Returns
        // 0 when the skill may be used, and 1 when no target can be found for the condition.
        // Column 10 is only looked at when column 9 has set chk to 1, because the loop stops as
        // soon as chk is 0.
        int chk, flg, mode, tim, tag2, num;
        int con_sta;

        chk = 0;
        tag2 = tag;
        // A column 4 value of 12 or more turns this into a group test over all monsters, whatever
        // tag was passed.
        if (skill_data_tbl[skl_idx][4] >= 12) {
            tag2 = -1;
        }
        for (int c = 0; c < 2; c++) {
            con_sta = 9 + c;
            if (skill_data_tbl[skl_idx][con_sta] >= 4 && skill_data_tbl[skl_idx][con_sta] <= 7) {
                //ダウン系
                if (stat_ijyou_chr_num_chk (app, sta_dowm_flg_tbl[skill_data_tbl[skl_idx][con_sta] - 4], 0, sta_dowm_tim_flg_tbl[skill_data_tbl[skl_idx][con_sta] - 4], tag2,chr_idx) == 0) {
                    // stat_ijyou_chr_num_chk returning 0 means the target (or the monster group)
                    // already has the status. So the condition fails unless a retry with tag -2
                    // finds a monster without it. That monster then becomes Attack_Target.
                    chk = 1;
                    if (tag2 != -1) {
                        num = stat_ijyou_chr_num_chk (app, sta_dowm_flg_tbl[skill_data_tbl[skl_idx][con_sta] - 4], 0,
                                                      sta_dowm_tim_flg_tbl[skill_data_tbl[skl_idx][con_sta] - 4], -2,chr_idx);
                        if (num != -1) {
                            app.Attack_Target = (short)num;
                            chk = 0;
                        }
                    }
                }
            } else if (skill_data_tbl[skl_idx][con_sta] >= 8 && skill_data_tbl[skl_idx][con_sta] <= 15) {
                if (stat_ijyou_chr_num_chk (app, sta_ijyou_flg_tbl[skill_data_tbl[skl_idx][con_sta] - 8], 0, sta_ijyou_tim_flg_tbl[skill_data_tbl[skl_idx][con_sta] - 8], tag2,chr_idx) == 0) {
                    chk = 1;
                    if (tag2 != -1) {
                        num = stat_ijyou_chr_num_chk (app, sta_ijyou_flg_tbl[skill_data_tbl[skl_idx][con_sta] - 8], 0,
                                                      sta_ijyou_tim_flg_tbl[skill_data_tbl[skl_idx][con_sta] - 8], -2,chr_idx);
                        if (num != -1) {
                            app.Attack_Target = (short)num;
                            chk = 0;
                        }
                    }
                }
            }
            if (chk == 0) {
                break;
            }
        }
        return chk;
    }

    private int
    stat_ijyou_chr_num_chk (gameSystem.GameLib app, int stat, int mode, int con_flg, int tag,int chr_idx) {
        // With tag at -1 or below, it scans living monsters. It tests btl_chr_stat when mode is 0
        // and btl_chr_flg2 otherwise, looking for characters that lack the stat bits. Tag -2
        // returns the first such index, and tag -1 counts them. With a real tag it checks only
        // that character and returns 1 or 0. When nothing qualifies, tag -2 gives -1 and every
        // other case gives 0.
        int a, chr, num;
        int target, all_flg;

        if (tag <= -1) {
            num = 0;
            for (a = app.btl_ply_max; a < app.btl_chr_max; a++) {
                if (app.btl_chr_hp[a] > 0) {
                    chr = app.btl_chr_flg2[a];
                    if (mode == 0) {
                        chr = app.btl_chr_stat[a];
                    }
                    if ((chr & stat) == 0) {
                        if(tag == -2){
                            return a;
                        }
                        num++;
                    } else if (con_flg != -1) {
                        // Only when the lookup for the acting member (scr_hensu[1013 +
                        // scr_hensu[269 + chr_idx]]) is 0 or 6 does a character that already has
                        // the status still count. It counts if its counter at column con_flg is
                        // above zero.
                        if(app.scr_hensu[1013 + app.scr_hensu[269+chr_idx]] == 0 || app.scr_hensu[1013 + app.scr_hensu[269+chr_idx]] == 6){
                            if (app.btl_chr_stat_counter[a][con_flg] > 0) {
                                if(tag == -2){
                                    return a;
                                }
                                num++;
                            }
                        }
                    }
                }
            }
            // For lookup 0 or 6, one qualifying monster is enough to return 1. For any other
            // lookup, every monster must qualify. With btl_mst_max 3 and num 2, it falls through
            // and returns 0.
            if(app.scr_hensu[1013 + app.scr_hensu[269+chr_idx]] == 0 || app.scr_hensu[1013 + app.scr_hensu[269+chr_idx]] == 6){
                if (num > 0) {
                    return 1;
                }
            }else if(num == app.btl_mst_max){
                return 1;
            }
        } else {
            chr = app.btl_chr_flg2[tag];
            if (mode == 0) {
                chr = app.btl_chr_stat[tag];
            }
            if ((chr & stat) == 0) {
                return 1;
            }
            if (con_flg != -1) {
                if(app.scr_hensu[1013 + app.scr_hensu[269+chr_idx]] == 0 || app.scr_hensu[1013 + app.scr_hensu[269+chr_idx]] == 6){
                    if (app.btl_chr_stat_counter[tag][con_flg] > 0) {
                        return 1;
                    }
                }
            }
        }
        // The -1 result exists only for tag -2, so callers can tell "no monster found" apart from
        // a monster at some index.
        if(tag == -2){
            return -1;
        }
        return 0;
    }
    //---------------------------------------------------------
    //支援アイテム　ターゲット取得
    private int
    support_item_tag_set(gameSystem.GameLib app)
    {
        // Returns -1, meaning no target, for every call.
        int tag = -1;
        return tag;
    }

    //-----------------------------------------------------------
    //　殲滅アイテム/体力回復/アイテム使用/アビリティカウンター持ち　ターゲット取得
    private int
    item_kouka_chr_chk(gameSystem.GameLib app,int i_idx)
    {
        // Column 2 of item_effect_no_tbl is read as a bit word. The sort mode is chosen by the
        // first high bit found in the order 0x2000 (mode 1), 0x4000 (mode 2), 0x8000 (mode 3),
        // falling back to mode 0. The loop then returns the first living member, in sorted order,
        // whose btl_chr_stat lacks the bit paired with any flag the item has set. It returns -1
        // when nobody fits.
        int  item_no, tag;
        int mode;

        tag = -1;
        item_no = item_effect_no_tbl[i_idx][2];
        mode = 0;
        if((item_no & 0x2000) != 0){
            mode = 1;
        }else if((item_no & 0x4000) != 0){
            mode = 2;
        }else if((item_no & 0x8000) != 0){
            mode = 3;
        }
        param_chr_sort_set(app,mode);

        int x;
        for(x=0;x<app.btl_ply_max;x++){
            if(app.btl_chr_hp[(int)app.sort_chr_tbl[x]] <= 0){
                continue;
            }
            // The pairs are 0x1000 with stat bit 2, 0x2000 with 4, 0x4000 with 1 and 0x8000 with
            // 8. For each member they are tested in that order.
            if((item_no & 0x1000) != 0){
                if((app.btl_chr_stat[(int)app.sort_chr_tbl[x]] & 2) == 0){
                    tag = (int)app.sort_chr_tbl[x];
                    break;
                }
            }
            if((item_no & 0x2000) != 0){
                if((app.btl_chr_stat[(int)app.sort_chr_tbl[x]] & 4) == 0){
                    tag = (int)app.sort_chr_tbl[x];
                    break;
                }
            }
            if((item_no & 0x4000) != 0){
                if((app.btl_chr_stat[(int)app.sort_chr_tbl[x]] & 1) == 0){
                    tag = (int)app.sort_chr_tbl[x];
                    break;
                }
            }
            if((item_no & 0x8000) != 0){
                if((app.btl_chr_stat[(int)app.sort_chr_tbl[x]] & 8) == 0){
                    tag = (int)app.sort_chr_tbl[x];
                    break;
                }
            }
        }
        return tag;
    }

    //----------------------------------------------------------
    private void
    param_chr_sort_set(gameSystem.GameLib app, int mode)
    {
        // Insertion sort of party indices 0..btl_ply_max-1 into sort_chr_tbl. Mode 0 gives
        // descending btl_chr_str. Modes 1, 2 and 3 give ascending btl_chr_def, btl_chr_agl and
        // btl_chr_mdef. Equal values keep index order, because shifting stops on a tie. Any other
        // mode writes only slot 0 and leaves the rest of the table as it was.
        app.sort_chr_tbl[0] = 0;
        int a, b;
        if(mode == 0){
            for(a=1;a<app.btl_ply_max;a++){
                for(b = (a-1);b >= 0;b--){
                    // Comparing with btl_chr_str[a] works because index a is the value being
                    // inserted. Example with str 50, 80, 60: the table goes to [1,0], then to
                    // [1,2,0].
                    if(app.btl_chr_str[(int)app.sort_chr_tbl[b]] < app.btl_chr_str[a]){
                        app.sort_chr_tbl[b+1] = app.sort_chr_tbl[b];
                    }else{
                        break;
                    }
                }
                // b has moved one past the last shifted slot, so b+1 is the insertion point.
                app.sort_chr_tbl[b+1] = (sbyte)a;
            }
        }else if(mode == 1){
            for(a=1;a<app.btl_ply_max;a++){
                for(b = (a-1);b >= 0;b--){
                    if(app.btl_chr_def[(int)app.sort_chr_tbl[b]] > app.btl_chr_def[a]){
                        app.sort_chr_tbl[b+1] = app.sort_chr_tbl[b];
                    }else{
                        break;
                    }
                }
                app.sort_chr_tbl[b+1] = (sbyte)a;
            }
        }else if(mode == 2){
            for(a=1;a<app.btl_ply_max;a++){
                for(b = (a-1);b >= 0;b--){
                    if(app.btl_chr_agl[(int)app.sort_chr_tbl[b]] > app.btl_chr_agl[a]){
                        app.sort_chr_tbl[b+1] = app.sort_chr_tbl[b];
                    }else{
                        break;
                    }
                }
                app.sort_chr_tbl[b+1] = (sbyte)a;
            }
        }else if(mode == 3){
            for(a=1;a<app.btl_ply_max;a++){
                for(b = (a-1);b >= 0;b--){
                    if(app.btl_chr_mdef[(int)app.sort_chr_tbl[b]] > app.btl_chr_mdef[a]){
                        app.sort_chr_tbl[b+1] = app.sort_chr_tbl[b];
                    }else{
                        break;
                    }
                }
                app.sort_chr_tbl[b+1] = (sbyte)a;
            }
        }
    }
    //戦闘設定
    private void
    btl_brain_set(gameSystem.GameLib app)
    {
        // For the first four party slots, it copies one 14-column row of job_brain_tbl_sub into
        // job_brain_tbl for the member number held at scr_hensu[269 + x]. Slots holding a negative
        // number are skipped.
        int x,parm,weapon_no;

        for(x=0;x<4;x++){
            int c = (int)app.scr_hensu[269 + x];
            if (c < 0) {
                continue;
            }
            parm = app.scr_hensu[1013 + c];

                weapon_no = app.btl_chr_shokugyou[x];
                // Class 16 adds a per-party value from scr_hensu[7931 + party * 4 + slot] before
                // the index table is consulted.
                if(weapon_no == 16){
                    weapon_no += app.scr_hensu[7931 + app.btl_active_party * 4 + x];
                }
                // The row is parm * 3 plus the table entry, so parm 1 with an entry of 2 copies
                // row 5.
                weapon_no = parm * 3 + chr_brain_idx_tbl[weapon_no];
                for(int b=0;b<14;b++){
                    app.job_brain_tbl[c,b] = job_brain_tbl_sub[weapon_no,b];
                }
        }
    }

    //----------------------------------
    private int
    drain_heal_efe_get(int skl_idx)
    {
        // Returns 19 for every skill index, and stat_chg_draw uses this as the effect id for its
        // drain and heal effects.
        return 19;
    }
    //------------------------------------------
    private void
    stat_chg_draw(gameSystem.GameLib app,int idx,int damage,int dm_wait){
    int x,y;
    int suck_draw,chr_draw;
    int target_total,sta_chg_draw_num;
    bool repeat;
    int smoke_effect_wait,help_chr_draw = 0;
    int suck_wait;

    // The incoming amount is negated, so a negative argument becomes a positive amount for the
    // popup math below.
    damage = damage * -1;

    app.btl_pha = (int)PHA.ATTACK_EF_DRAW;

    // The phase is set and request waits are reset before any effect is queued, so the waits set
    // below start from a clean state.
    tag_req_wait_reset(app);

    target_total = 0;
    // The whole effect runs only when column 9 of the current skill is 24. Column 12 then chooses
    // between the per-member pass (4 and up) and the self-only branch (3).
    if(skill_data_tbl[app.skillIdxSta][9] == 24){
        app.Attack_Target = (short)app.btl_act_que_tbl[0];
        //味方ヨリ取得
        if(skill_data_tbl[app.skillIdxSta][12] >= 4){
        suck_wait = smoke_effect_wait = 0;
        target_total = help_chr_draw = living_chr_get(app,0);
        // The pass covers the acting character's own side. target_total is the living count on
        // that side, and every share below is divided by it.
        if(app.btl_act_que_tbl[0] >= app.btl_ply_max){
            x = app.btl_ply_max;
            y = app.btl_chr_max;
            target_total = help_chr_draw = living_chr_get(app,1);
        }else{
            x = 0;
            y = app.btl_ply_max;
        }

//効果音終了間隔
        suck_draw = dm_wait;
        repeat = false;
        for(;x < y; x++){
            chr_draw = x;
            // Reflection is tested for idx, not for x. When it applies during a com-type 2 action,
            // effect 247 is shown on idx and the member's reflect timer is set to 6. From then on
            // the actor is drawn in that member's place.
            if(reflect_chk(app,idx) != 0){
                if(x != app.btl_act_que_tbl[0]){
                    if(app.btl_com_dat == 2){
                        efe_pos_set(app,idx,0);
                        if(idx < app.btl_ply_max){
                            effect_request(247,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx+1,suck_draw,btl_efe_size_get(app,idx),tag_pos_vec_get(app, idx),tag_pos_vec_get(app, idx));
                        }else{
                            effect_request(247,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx+1,suck_draw,btl_efe_size_get(app,idx),tag_pos_vec_get(app, idx),tag_pos_vec_get(app, idx));
                        }
                        app.btl_ref_draw_time[chr_draw] = 6;
                        chr_draw = app.btl_act_que_tbl[0];
                        // suck_wait grows by 10 on each reflection, so delays add up. With dm_wait
                        // 0, the first reflection gives 10, the loop's +5 makes 15, and a second
                        // reflection gives 15 + 20 = 35.
                        suck_wait += 10;
                        suck_draw += suck_wait;
                    }
                }
            }
            if(app.btl_chr_hp[chr_draw] > 0 && (app.btl_chr_flg[chr_draw] & 0x00080000) == 0){
                if(app.btl_auto_flg == false && app.sys_save[22] == 1){
                    if(skill_data_tbl[app.skillIdxSta][12] != 8 || (skill_data_tbl[app.skillIdxSta][12] == 8 && app.btl_act_que_tbl[0] == chr_draw)){
                    efe_pos_set(app,chr_draw,2);
                    // The first effect starts with request wait 0. Later ones store suck_draw as
                    // their wait, which an sbyte holds unchanged only up to 127.
                    if(repeat == false){
                        app.btl_req_wait_time[chr_draw] = 0;
                        app.battle_efe_idx = (short)effect_request(drain_heal_efe_get(app.skillIdxSta),app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],chr_draw + 1,
                                                                   23 + suck_draw,btl_efe_size_get(app,chr_draw),tag_pos_vec_get(app, app.btl_act_que_tbl[0]),tag_pos_vec_get(app, idx));
                        repeat = true;
                    }else{
                        app.btl_req_wait_time[chr_draw] = (sbyte)suck_draw;

                       app.battle_efe_idx = (short)effect_request(drain_heal_efe_get(app.skillIdxSta),app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],chr_draw + 1,
                                                                  23 + app.btl_req_wait_time[chr_draw],btl_efe_size_get(app,chr_draw),tag_pos_vec_get(app, app.btl_act_que_tbl[0]),tag_pos_vec_get(app, idx));
                    }
                    }
                }
                // Popups need a not-shaded character, a nonzero amount and flag bit 0x01000000
                // clear. Otherwise a zero popup is queued instead.
                if(ace_shade_chk(app, chr_draw) == 0 && damage != 0 && (app.btl_chr_flg[chr_draw] & 0x01000000) == 0){
                    if(skill_data_tbl[app.skillIdxSta][12] == 8){
                        if(app.btl_act_que_tbl[0] == chr_draw){
                            // Mode 8 gives only the acting character half the amount, at least 1.
                            sta_chg_draw_num = damage / 2;
                            if(sta_chg_draw_num <= 0){
                                sta_chg_draw_num = 1;
                            }
                            dam_draw_req_sub(app, chr_draw, sta_chg_draw_num,  24 + suck_draw, 0);
                        }
                    }else if(skill_data_tbl[app.skillIdxSta][12] == 7){
                        dam_draw_req(app, chr_draw, skill_data_tbl[app.skillIdxSta][14], 27, 20, 24 + suck_draw);
                    }else if(skill_data_tbl[app.skillIdxSta][12] == 9){
                        // Mode 9 scales by column 14 in tenths and splits by target count. For
                        // example, 300 * 5 / 10 / 3 gives 50.
                        sta_chg_draw_num = damage * skill_data_tbl[app.skillIdxSta][14] / 10 / target_total;
                        if(sta_chg_draw_num <= 0){
                            sta_chg_draw_num = 1;
                        }
                        dam_draw_req_sub(app, chr_draw, sta_chg_draw_num ,24 + suck_draw, 0);
                    }else if(skill_data_tbl[app.skillIdxSta][12] == 10){
                        sta_chg_draw_num = damage/target_total;
                        if(sta_chg_draw_num <= 0){
                            sta_chg_draw_num = 1;
                        }
                        dam_draw_req_sub(app, chr_draw, sta_chg_draw_num,24 + suck_draw, 0);
                        // Mode 10 adds a second popup: the amount divided by column 14 and by the
                        // target count, delayed 10 ticks more.
                        sta_chg_draw_num = damage / skill_data_tbl[app.skillIdxSta][14] / target_total;
                        if(sta_chg_draw_num <= 0){
                            sta_chg_draw_num = 1;
                        }
                        dam_draw_req(app, chr_draw, sta_chg_draw_num,1,20,34 + suck_draw);
                    }else if(skill_data_tbl[app.skillIdxSta][12] == 5){
                        sta_chg_draw_num = damage / skill_data_tbl[app.skillIdxSta][13] / target_total;
                        if(sta_chg_draw_num <= 0){
                            sta_chg_draw_num = 1;
                        }
                        dam_draw_req(app, chr_draw, sta_chg_draw_num,1,20, 14 + suck_draw);
                    }else{
                        // The default path splits the amount evenly, and every share has a floor
                        // of 1. Mode 6 adds a tenth-size popup (a fifth when column 14 is 98).
                        // When column 14 is 99 it adds a third popup at 1/200.
                        sta_chg_draw_num = damage/target_total;
                        if(sta_chg_draw_num <= 0){
                            sta_chg_draw_num = 1;
                        }
                        dam_draw_req_sub(app, chr_draw, sta_chg_draw_num,24 + suck_draw, 0);
                        if(skill_data_tbl[app.skillIdxSta][12] == 6){
                            if(skill_data_tbl[app.skillIdxSta][14] == 98){
                                sta_chg_draw_num = damage/target_total/5;
                            }else{
                                sta_chg_draw_num = damage/target_total/10;
                            }
                            if(sta_chg_draw_num <= 0){
                                sta_chg_draw_num = 1;
                            }
                            dam_draw_req(app, chr_draw, sta_chg_draw_num,1,20,34 + suck_draw);
                            if(skill_data_tbl[app.skillIdxSta][14] == 99){
                                sta_chg_draw_num = damage/target_total/200;
                                if(sta_chg_draw_num <= 0){
                                    sta_chg_draw_num = 1;
                                }
                                dam_draw_req(app, chr_draw, sta_chg_draw_num,27,20,44 + suck_draw);
                            }
                        }
                    }
                } else {
                    dam_draw_req(app, chr_draw, 0, 0, 20, 24 + suck_draw);
                }
            }
            // Each later character's effects start 5 ticks after the one before.
            suck_draw += 5;
        }
        }
        //敵ヨリ完了

        //味方ヨリ

        if(skill_data_tbl[app.skillIdxSta][12] == 3){
            if(app.btl_auto_flg == false && app.sys_save[22] == 1){
                efe_pos_set(app,app.btl_act_que_tbl[0],0);
                app.battle_efe_idx = (short)effect_request(drain_heal_efe_get(app.skillIdxSta),app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],app.btl_act_que_tbl[0] + 1,24,
                                                           btl_efe_size_get(app,app.btl_act_que_tbl[0]),tag_pos_vec_get(app, app.btl_act_que_tbl[0]),tag_pos_vec_get(app, idx));
            }
            damage = 0;
            }else if(damage > 0){
                if(help_chr_draw == 0){
                    if(app.btl_auto_flg == false && app.btl_auto_flg == false && app.sys_save[22] == 1){
                        efe_pos_set(app,app.btl_act_que_tbl[0],2);
                        app.battle_efe_idx = (short)effect_request(drain_heal_efe_get(app.skillIdxSta),app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],app.btl_act_que_tbl[0] + 1,24,
                                                                   btl_efe_size_get(app,app.btl_act_que_tbl[0]),tag_pos_vec_get(app, app.btl_act_que_tbl[0]),tag_pos_vec_get(app, idx));
                    }
                }
            }
        }
        // Animation time and the stored damage point are cleared on every path out of this method.
        app.btlaniTime = 0;
        app.btl_damage_point = 0;
    }

    //------------------------------
    private void
    skl_combo_num_add(gameSystem.GameLib app,int idx)
    {
        // The combo count saturates at 999 rather than growing further.
        app.skl_combo_num += 1;
        if(app.skl_combo_num > 999){
            app.skl_combo_num = 999;
        }
    }

    private void
    item_kouka_msg_set(gameSystem.GameLib app, int item_no,int mode)
    {
        // The item name comes from item_nam_tbl. Mode 0 logs through btl_msg_log_set with an empty
        // second line, and any other mode logs through btl_msg_log_set2, both with the value 28.
        string cp = item_nam_tbl[item_no] + "の効果発動！";
        if(mode == 0){
            btl_msg_log_set(app, cp, string.Empty,28);
        }else{
            btl_msg_log_set2(app,cp,28);
        }
    }

    //---------------------------------
    private int
    nor_atk_dam_chk_chk(gameSystem.GameLib app,int idx,int tag,int damage)
    {
        int x;
        int undead_power = 33;
        long atk,org_atk;

        // Modifiers apply in a fixed order on a long, so the percentage steps build on each other.
        // Element boost gives +50% (100 becomes 150), or doubling when flg2 bit 0x80000000 is set
        // instead.
        org_atk = atk = damage;

        //属性強化
        if((app.btl_chr_flg2[idx] & 8192) != 0){
            atk += atk / 2;
        }else if((app.btl_chr_flg2[idx] & 0x80000000) != 0){
            atk += atk;
        }

        //ヒットのたびに威力UP
        if(idx < app.btl_ply_max){
             if(skill_syuutoku_chk(app, app.scr_hensu[7931 + app.btl_active_party * 4 + idx],164) != 0){
                // atk/5 is taken before scaling by current over max SP. For example, atk 200 with
                // SP 30 of 60 gives 40 * 30 / 60 = 20, for 220.
                atk += atk / 5 * app.btl_chr_sp_write[idx] / app.btl_chr_sp_max[idx];
             }
        }

        long atk_ch;
        //水属性キャラ
        if((app.btl_chr_flg2[tag] & 0x04) != 0){
            // This percentage depends on the target's flg2 bit 0x04. The next one depends on the
            // attacker's flg2 bit 4.
            atk_ch = soubi_kouka_chk(app,idx,27);
            if(atk_ch != 0){
                atk += atk * atk_ch / 100;
            }
        }

        //修行サポ
        if((app.btl_chr_flg2[idx] & 4) != 0){
            atk_ch = soubi_kouka_chk(app,idx,46);
            if(atk_ch != 0){
                atk += atk * atk_ch / 100;
            }
        }

        //巨大化計算
        if((app.other_flg & 0x08) != 0){
            atk_ch = soubi_kouka_chk(app,idx,11);
            if(atk_ch != 0){
                atk += atk * atk_ch / 100;
            }
            if((app.btl_chr_flg[idx] & 0x00100000) != 0){
                // With other_flg 0x08 and attacker flag 0x00100000, atk is replaced by
                // bskill_pw_get's value for skill 105 taken as a percentage of atk.
                atk = bskill_pw_get(app,105,skill_data_tbl[105][8],0)*atk/100;
            }
        }

        //ハラペコ
        if(soubi_kouka_chk(app,idx,96) != 0){
            // The multiplier is the last digit of current HP, so HP 1234 gives x4. An HP ending in
            // 0 would give 0, which is raised to 1.
            atk *= app.btl_chr_hp_write[idx] % 10;
            if(atk == 0){
                atk = 1;
            }
        }

        damage = (int)atk;
        damage = damage_counter_stop(app,damage, 0);
        // After damage_counter_stop, a nonzero incoming damage never ends below 1, while a zero
        // input stays 0.
        if(org_atk != 0 && damage <= 0){
            damage = 1;
        }
        return damage;
    }

    //-------------------------------------------
    private void
    btl_fuyuu_pos_reset(gameSystem.GameLib app,int chr_idx)
    {
        Vector3 tgt_pos;
        int tgt_idx;

        // For a party member, the child object at 48 + member number is reset and the object at
        // the member number itself is moved. For a monster, the objects at 56 + offset and 33 +
        // offset are used.
        int own_no = app.scr_hensu[269 + chr_idx];
        if(chr_idx < app.btl_ply_max){
            tgt_idx = own_no;
            if (GSYS.cobj_data_obj[48 + own_no] != null) {
                GSYS.cobj_data_obj[48 + own_no].transform.localPosition = new Vector3(0f, 0f, 0f);
            }
        }else{
            tgt_idx = 33 + (chr_idx - app.btl_ply_max);
            if (GSYS.cobj_data_obj[56 + (chr_idx - app.btl_ply_max)] != null) {
                GSYS.cobj_data_obj[56 + (chr_idx - app.btl_ply_max)].transform.localPosition = new Vector3(0f, 0f, 0f);
            }
        }
        if (GSYS.cobj_data_obj[tgt_idx] != null) {
            tgt_pos = GSYS.cobj_data_obj[tgt_idx].transform.position;
            // The stored float offset is subtracted before it is zeroed, so a second call moves
            // nothing. The offset is cleared even when the object is null.
            tgt_pos.y -= app.kp_add_fuyuu_ofs_y[chr_idx];
            GSYS.cobj_data_obj[tgt_idx].transform.position = tgt_pos;
        }
        app.kp_add_fuyuu_ofs_y[chr_idx] = 0;
    }

    //------------------------------
    private void
    btl_mini_dat_set(gameSystem.GameLib app,int idx)
    {
    }

    //モーション変更
    private void
    btl_chr_wait_motion_reset(gameSystem.GameLib app,int idx){
    int own_no;

    // Flag bit 0x01 picks motion 3. Otherwise a status bit in 0x0000BF00, or HP below a fifth of
    // max, picks motion 7. With max 500 the threshold is 100, so HP 99 gives 7.
    own_no = app.scr_hensu[269 + idx];

    if((app.btl_chr_flg[idx] & 0x01) != 0){
        btl_animation_req(own_no, 3, 0.0f, 0);
    }else{
        if((app.btl_chr_stat[idx] & 0x0000BF00) != 0 || app.btl_chr_hp[idx] < app.btl_chr_hp_max[idx] / 5){
            btl_animation_req(app.scr_hensu[269 + idx], 7, 0.0f, 0);
        }else{
            btl_animation_req(app.scr_hensu[269 + idx], motion_chg_chk(app, idx, 0), 0.0f, 0);
        }
    }
    }

    //-------------------------------
    private void
    btl_cure_suijaku(gameSystem.GameLib app,int idx)
    {
        //衰弱
        if((app.btl_chr_stat[idx] & 0x00002000) != 0){
            // Curing restores both maxima from their kept copies. If flag bit 0x20 is set, HP max
            // is then doubled and capped at 9999, so a kept 6000 ends at 9999. Current HP and SP
            // are left unchanged.
            btl_statu_reset(app,idx,0x2000);
            app.btl_chr_hp_max[idx] = app.btl_chr_hp_max_kp[idx];
            app.btl_chr_sp_max[idx] = app.btl_chr_sp_max_kp[idx];
            //背水チェック
            if((app.btl_chr_flg[idx] & 0x00000020) != 0){
                app.btl_chr_hp_max[idx] *= 2;
                if(app.btl_chr_hp_max[idx] > 9999){
                    app.btl_chr_hp_max[idx] = 9999;
                }
            }
        }
    }
}
