/*
 * Turns screen taps into simulated direction-key bits so the player character walks toward a
 * tapped map cell, alongside a few unrelated helpers for save bytes, view correction, skill
 * bonuses, party lookup and name entry. app.sys_save[KEY_DIR_14] picks the mode at every entry
 * point: when it is 1 the "2" variants steer straight at the tapped cell, otherwise a route mode
 * asks GSYS for waypoints and first aligns the player to a grid point. touch_pos_chg_key runs the
 * route mode: it turns a tap into a target through ply_next_pos_set and fills the caller's key
 * word from ply_next_pos_key_get, while route_ply_cell_end snaps the target to a cell and clears
 * it on arrival. All of them share the app.ply_next_* fields and the touch_pos, bk_touch_pos and
 * last_touch_pos arrays, where -1 means unset. The key bits are 0x80 for negative x, 0x40 for
 * positive x, 1 for negative y and 8 for positive y.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Splits x and y into a low byte and a high byte in sys_save[200..203], low byte first, then
    /// stores them through data_idx_save. Only the lower 16 bits survive, and the sbyte cast wraps
    /// bytes above 127 (200 becomes -56), so a reader must mask each byte with 0xff before
    /// rebuilding, e.g. x=300 is stored as 44 and 1.
    /// </summary>
    void key_pos_save(gameSystem.GameLib app, int x, int y)
    {
        app.sys_save[200] = (sbyte)( x & 0xff );
        app.sys_save[201] = (sbyte)( (x >> 8) & 0xff );
        app.sys_save[202] = (sbyte)( y & 0xff );
        app.sys_save[203] = (sbyte)( (y >> 8) & 0xff );
        data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);
    }

    /// <summary>
    /// Returns half the amount by which the drawn screen size exceeds 240 when pos lies past the
    /// visible edge on side muki, and 0 otherwise or for any other muki value. For example, a drawn
    /// width of 320 gives (320-240)/2 = 40, and a size below 240 gives a negative value.
    /// </summary>
    short view_in_hosei_get(gameSystem.GameLib app, short pos, sbyte muki)
    {
        short w,ret;
        ret =0;
        switch( muki ){
        case 0:    //============================================ linL
            // The left and top tests reach one button width (USER_KEY_BUTTON_MAX) past the scroll
            // origin, while the right and bottom tests start exactly at origin plus drawn size.
            w = (short)(app.scr_x - USER_KEY_BUTTON_MAX);
            if( pos <= w ){
                ret = (short)((app.scr_put_dot_size_x - 240)/2);
            }
            break;
        case 2:    //============================================ linR
            w = (short)(app.scr_x + app.scr_put_dot_size_x);
            if( pos >= w ){
                ret = (short)((app.scr_put_dot_size_x - 240)/2);
            }
            break;
        case 3:    //============================================ linU
            w = (short)(app.scr_y - USER_KEY_BUTTON_MAX);
            if( pos <= w ){
                ret = (short)((app.scr_put_dot_size_y - 240)/2);
            }
            break;
        case 1:    //============================================ linD
            w = (short)(app.scr_y + app.scr_put_dot_size_y);
            if( pos >= w ){
                ret = (short)((app.scr_put_dot_size_y - 240)/2);
            }
            break;
        }
        return ret;
    }

    void menu_stat_img_set( gameSystem.GameLib app, int chr )
    {
        // Frees image slot 4 and only records the request; 0xa0 is ORed into chr, so the stored
        // sbyte is negative whenever chr fits in the low bits.
        image_delete(app,4);
        menu_stat_img_set_flg = (sbyte)(chr | 0xa0);
    }

    void get_skill_per_up(gameSystem.GameLib app,int chr,int[] base_per)
    {
        int i,p,sid,skill,b;
        int[] sno = new int[]{KEY_DIR_SC_DN,14,KEY_DIR_1,KEY_DIR_2,KEY_DIR_3,KEY_DIR_4};
        int[] spcp = new int[]{896,904,912,920,928};
        int[] c = new int[5];
        int[] d = new int[8];
        int e= 0;

        for(i = 0; i < 8; i++ ) d[i] = 0;

        // Each character owns a 130-entry block of scr_hensu starting at 4001, the same base that
        // name_input_init reads the name from.
        b = (4001 + chr * 130);
        for( sid = 0; sid < 322; sid++ ){
            // プレイヤーがスキル番号 sid の技を使えるか調べる
            if( sint_bit_get(app,app.scr_hensu,b+KEY_DIR_13,KEY_DIR_7,(sid+1)) != 0 ){
                // そのスキル番号が示すスキル属性を照合する
                if( skill_data_tbl[sid][3] >= KEY_DIR_SC_DN && skill_data_tbl[sid][3] <= 18 ){
                    // 持っているスキルの属性と同じ物を調べ、最大値をセットする
                    for( skill=0; skill < 6; skill++ ){
                        // The break only happens when the maximum is raised; on a smaller value
                        // the scan goes on to the remaining sno entries.
                        if( sno[skill] == skill_data_tbl[sid][3] ){ // 該当属性があれば
                            if( d[skill] < skill_data_tbl[sid][8]  ){
                                d[skill]= skill_data_tbl[sid][8]; // 最大値をセットする
                                break;
                            }
                        }
                    }
                }
            }
        }

        // base_per must hold at least 8 entries; only d[0..5] can be filled from sno, so d[6] and
        // d[7] always add 0.
        for(i = 0; i < 8; i++ ) base_per[i] += d[i];
    }

    /// <summary>
    /// Linear scan of the party slots scr_hensu[7901 .. 7901+KEY_DIR_16-1]; returns the first slot
    /// holding chr, or -1 when chr is in none.
    /// </summary>
    int get_party_idx(gameSystem.GameLib app,int chr)
    {
        int i,ret;
        ret = -1;
        for( i = 0; i < KEY_DIR_16; i++ ){
            if( app.scr_hensu[7901+i] == chr ){
                ret = i;
                break;
            }
        }
        return(ret);
    }

    void ply_next_pos_set(gameSystem.GameLib app,int x,int y,int talk_id)
    {
        if(app.sys_save[KEY_DIR_14] == 1){
            ply_next_pos_set2(app,x,y,talk_id);
            return;
        }
        // -3 is the full reset: besides clearing what ply_next_pos_init clears, it also drops
        // last_touch_pos, but it leaves ply_next_talk_id and ply_next_pos_key untouched.
        if( talk_id == -3 ){
            app.ply_next_pos_before_x = -1;
            app.ply_next_pos_before_y = -1;
            app.ply_next_pos_x = -1;
            app.ply_next_pos_y = -1;
            app.ply_next_pos_start_x = -1;
            app.ply_next_pos_start_y = -1;
            app.ply_next_pos_old_x = -1;
            app.ply_next_pos_old_y = -1;
            app.ply_next_key_dir = -1;
            app.ply_next_pos_disp_x = -1;
            app.ply_next_pos_disp_y = -1;
            app.ply_next_hosei_x = -1;
            app.ply_next_hosei_y = -1;
            last_touch_pos_x[0] = last_touch_pos_y[0] = -1;
            GSYS.route_ctrl_init(0);
            return;
        }
        // Runs only when no target is pending. It records the player's position snapped to the
        // KEY_DIR_18 grid as the alignment point that ply_next_pos_key_get walks to first, and
        // stores the target's offset from that point.
        if( app.ply_next_pos_x == -1 ){
            app.ply_next_hosei_x = (short)(((app.gchr_x[app.plyIdx]+16)/KEY_DIR_18)*KEY_DIR_18);
            app.ply_next_hosei_y = (short)(((app.gchr_y[app.plyIdx]+16)/KEY_DIR_18)*KEY_DIR_18);
            app.ply_next_pos_start_x = (short)(x - (((app.gchr_x[app.plyIdx]+16)/KEY_DIR_18)*KEY_DIR_18));
            app.ply_next_pos_start_y = (short)(y - (((app.gchr_y[app.plyIdx]+16)/KEY_DIR_18)*KEY_DIR_18));
            int pax = app.ply_next_pos_start_x;
            int pay = app.ply_next_pos_start_y;
            if(pax < 0){pax *= -1;}
            if(pay < 0){pay *= -1;}
            // Picks the axis to walk first: 0 for horizontal when the x offset is strictly larger,
            // else 1; a start offset of (-50, 20) gives 50 > 20, so horizontal, and a tie goes
            // vertical.
            if(pax > pay){
                app.ply_next_key_dir = 0;
            }else{
                app.ply_next_key_dir = 1;
            }
            app.ply_next_key_dir_cnt = 0;
        }
        // Setting the same target again moves on to the next waypoint from next_map_posi_ctrl if a
        // marker is shown, and forces -2 so the shown marker and talk id are kept.
        if( app.ply_next_pos_x == (short)x && app.ply_next_pos_y == (short)y ){
            if( app.ply_next_pos_disp_x != -1 ){
                Pnt.Point2D nmp1 = new Pnt.Point2D(0,0);
                nmp1 = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx]);
                if(nmp1.x != -1){
                    x = nmp1.x;
                    y = nmp1.y;
                }
            }
            talk_id = -2;
        }
        app.ply_next_pos_x = (short)x;
        app.ply_next_pos_y = (short)y;
        // -2 means "move target only": the displayed marker position and the talk id stay as they
        // were.
        if( talk_id != -2 ){
            app.ply_next_pos_disp_x = (short)x;
            app.ply_next_pos_disp_y = (short)y;
            app.ply_next_talk_id = (short)talk_id;
        }
    }
    /// <summary>
    /// Returns 1 while the player still has to walk and 0 when no target is set or the player
    /// stands on it, in which case the target is also cleared. Each call snaps the stored target to
    /// the USER_KEY_BUTTON_MAX grid on each axis.
    /// </summary>
    public int route_ply_cell_end(gameSystem.GameLib app)
    {
        if( app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 ) return 0;
        if( app.gchr_x[app.plyIdx] < app.ply_next_pos_x ){
            // When the player is below the target, the target is floored to its cell unless that
            // cell start is already behind the player; then it is rounded up, so the snapped
            // target never lands behind the player.
            if( (app.ply_next_pos_x/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX < app.gchr_x[app.plyIdx] ){
                app.ply_next_pos_x = (short)(((app.ply_next_pos_x+USER_KEY_BUTTON_MAX-1)/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX);
            }else{
                app.ply_next_pos_x = (short)((app.ply_next_pos_x/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX);
            }
        }else if( app.gchr_x[app.plyIdx] > app.ply_next_pos_x ){
            app.ply_next_pos_x = (short)((app.ply_next_pos_x/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX);
        }
        if( app.gchr_y[app.plyIdx] < app.ply_next_pos_y ){
            if( (app.ply_next_pos_y/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX < app.gchr_y[app.plyIdx] ){
                app.ply_next_pos_y = (short)(((app.ply_next_pos_y+USER_KEY_BUTTON_MAX-1)/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX);
            }else{
                app.ply_next_pos_y = (short)((app.ply_next_pos_y/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX);
            }
        }else if( app.gchr_y[app.plyIdx] > app.ply_next_pos_y ){
            app.ply_next_pos_y = (short)((app.ply_next_pos_y/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX);
        }
        if( app.gchr_x[app.plyIdx] == app.ply_next_pos_x && app.gchr_y[app.plyIdx] == app.ply_next_pos_y ){
            ply_next_pos_init(app);
            return 0;
        }
        return 1;
    }

    /// <summary>
    /// Clears every route-mode target field and restarts GSYS route control, but leaves
    /// last_touch_pos so a finished flick can still replay it.
    /// </summary>
    void ply_next_pos_init(gameSystem.GameLib app)
    {
        if(app.sys_save[KEY_DIR_14] == 1){
            ply_next_pos_init2(app);
            return;
        }
        app.ply_next_pos_x = -1;
        app.ply_next_pos_y = -1;
        app.ply_next_pos_start_x = -1;
        app.ply_next_pos_start_y = -1;
        app.ply_next_key_dir = -1;
        app.ply_next_pos_old_x = -1;
        app.ply_next_pos_old_y = -1;
        app.ply_next_pos_disp_x = -1;
        app.ply_next_pos_disp_y = -1;
        app.ply_next_talk_id = -1;
        app.ply_next_pos_key = 0;
        app.ply_next_hosei_x = -1;
        app.ply_next_hosei_y = -1;
        GSYS.route_ctrl_init(0);
    }

    /// <summary>
    /// Produces at most one direction bit per call, never a diagonal. Until the alignment point
    /// recorded by ply_next_pos_set is reached, only that point is steered to, x axis first; after
    /// that it steers to the target.
    /// </summary>
    int ply_next_pos_key_get(gameSystem.GameLib app)
    {
        if(app.sys_save[KEY_DIR_14] == 1){
            return ply_next_pos_key_get2(app);
        }
        Pnt.Point2D w = new Pnt.Point2D(0, 0);
        int ret;
        int w1,w2,ai,bj;
        w1 = w2 = 0;
        int ax,ay;
        ax = ay = ai = bj = 0;
        ret = 0;
        int spd = app.gchr_spd[app.plyIdx];
        if(app.ply_next_hosei_x != -1 && app.ply_next_hosei_y != -1){
            int hx = app.ply_next_hosei_x - app.gchr_x[app.plyIdx];
            int hy = app.ply_next_hosei_y - app.gchr_y[app.plyIdx];
            w1 = hx;
            if(w1 < 0){w1 *= -1;}
            w2 = hy;
            if(w2 < 0){w2 *= -1;}
            // An offset that is not zero but smaller than the speed sets no bit, so the alignment
            // point stays pending and the target logic below runs this frame.
            if(w1 != 0){
                if(hx <= -spd){ ax = -1; ret |= 0x80;
                }else if(hx >= spd){ ax = 1; ret |= 0x40;}
            }else if(w2 != 0){
                if(hy <= -spd){ ay = -1; ret |= 1;
                }else if(hy >= spd){ ay = 1; ret |= 8;}
            }else{
                // Both offsets are zero, so the player is aligned and the alignment point is
                // dropped for good.
                app.ply_next_hosei_x = -1;
                app.ply_next_hosei_y = -1;
            }
        }
        if(ret != 0){
            return ret;
        }
        ax = ay = 0;
        if(app.ply_next_pos_x != -1 && app.ply_next_pos_y != -1){
            spd = app.gchr_spd[app.plyIdx];
            int pax = app.ply_next_pos_start_x;
            int pay = app.ply_next_pos_start_y;
            int x = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
            int y = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
            if(pax < 0){pax *= -1;}
            if(pay < 0){pay *= -1;}
            if((x != 0 || y != 0)){
                // The player did not move since the last call although the target is not reached:
                // the preferred axis is swapped, and after 5 stalls in a row the target is given
                // up.
                if(app.ply_next_pos_old_x == app.gchr_x[app.plyIdx] && app.ply_next_pos_old_y == app.gchr_y[app.plyIdx]){
                    app.ply_next_key_dir = (short)((app.ply_next_key_dir + 1) & 1);
                    app.ply_next_key_dir_cnt++;
                    if(app.ply_next_key_dir_cnt >= 5){
                        ret = 0;
                        ply_next_pos_init(app);
                        return ret;
                    }
                }else{
                    app.ply_next_key_dir_cnt = 0;
                }
            }else{
                app.ply_next_key_dir_cnt = 0;
            }
            app.ply_next_pos_old_x = app.gchr_x[app.plyIdx];
            app.ply_next_pos_old_y = app.gchr_y[app.plyIdx];
            w1 = x;
            if(w1 < 0){ w1 *= -1;}
            w2 = y;
            if(w2 < 0){ w2 *= -1;}
            int x1,y1;
            x1 = y1 = 0;
            // A bit is set only when the distance is at least one speed step, so the last partial
            // step never overshoots; for example, with speed 4 a distance of -3 gives no bit.
            if(w1 != 0 && app.ply_next_pos_x >=0 ){
                if( x <= -spd){
                    x1 |= 0x80;
                    ax = -1;
                }else if( x >= spd){
                    ax = 1;
                    x1 |= 0x40;
                }
            }
            if(w2 != 0 && app.ply_next_pos_y >=0 ){
                if( y <= -spd){
                    ay = -1;
                    y1 |= 1;
                }else if( y >= spd){
                    ay = 1;
                    y1 |= 8;
                }
            }
            // On a KEY_DIR_18 grid point, easy_map_chk returning 0 for the one-step move cancels
            // that axis.
            if( x1 != 0 && (app.gchr_x[app.plyIdx]%KEY_DIR_18 == 0 && app.gchr_y[app.plyIdx]%KEY_DIR_18 == 0) && GSYS.easy_map_chk( app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx],ax,0 ) == 0 ){
                x1 = 0;
            }
            if( y1 != 0 && (app.gchr_x[app.plyIdx]%KEY_DIR_18 == 0 && app.gchr_y[app.plyIdx]%KEY_DIR_18 == 0) && GSYS.easy_map_chk( app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx],0,ay ) == 0 ){
                y1 = 0;
            }
            // With no axis left, the target is cleared and the 0 in ret is returned below.
            if( x1 == 0 && y1 == 0 ){
                ply_next_pos_init(app);
            }
            // The axis chosen in key_dir wins; the other axis is used only when the preferred one
            // has no bit.
            if( app.ply_next_key_dir == 0 && x1 != 0 ){
                return x1;
            }
            if( app.ply_next_key_dir == 1 && y1 != 0 ){
                return y1;
            }
            if(x1 != 0){
                return x1;
            }
            if(y1 != 0){
                return y1;
            }
        }
        return ret;
    }

    /// <summary>
    /// Runs once per input pass in route mode. It may replace mjoy with route key bits and writes
    /// the result to ply_next_pos_key while a target exists.
    /// </summary>
    void touch_pos_chg_key(gameSystem.GameLib app,ref int mjoy,int spd)
    {
        int hit;
        int tx,ty;
        hit = tx = ty = -1;
        bool bk_saved = false;
        if(app.sys_save[KEY_DIR_14] == 1){
            touch_pos_chg_key2(app,ref mjoy,spd);
            return;
        }
        if(app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1){
            if( touch_pos_x[0] != -1 || touch_pos_y[0] != -1 ){
                // A new tap that arrives while the player is between cells is held in bk_touch_pos
                // and hidden, so routing restarts only from a cell boundary.
                if( (app.gchr_x[app.plyIdx]%USER_KEY_BUTTON_MAX) != 0 || (app.gchr_y[app.plyIdx]%USER_KEY_BUTTON_MAX) != 0 ){
                    bk_touch_pos_x[0] = touch_pos_x[0];
                    bk_touch_pos_y[0] = touch_pos_y[0];
                    touch_pos_x[0] = touch_pos_y[0] = -1;
                    bk_saved = true;
                }
            }
        }
        // When nothing was held back this call, a held tap is restored if no new tap exists, and
        // the backup is always emptied.
        if( !bk_saved ){
            if( touch_pos_x[0] == -1 && touch_pos_y[0] == -1 ){
                if( bk_touch_pos_x[0] != -1 || bk_touch_pos_y[0] != -1 ){
                    touch_pos_x[0] = bk_touch_pos_x[0];
                    touch_pos_y[0] = bk_touch_pos_y[0];
                }
            }
            bk_touch_pos_x[0] = bk_touch_pos_y[0] = -1;
        }
        Pnt.Point2D w = new Pnt.Point2D(0, 0);
        // On each KEY_DIR_18 grid point, the player's grid cell is given to GSYS as the previous
        // route position.
        if( (app.gchr_x[app.plyIdx]%KEY_DIR_18) == 0 && (app.gchr_y[app.plyIdx]%KEY_DIR_18) == 0 ){
            GSYS.next_map_posi_set_old(app.gchr_x[app.plyIdx]/KEY_DIR_18,app.gchr_y[app.plyIdx]/KEY_DIR_18);
        }
        app.ply_next_pos_key = 0;
        // After a flick ends with no live touch, the last touch is replayed as a tap.
        if(flick_end_flg != 0 && touch_pos_x[0] == -1 && last_touch_pos_x[0] != -1){
            touch_pos_x[0] = last_touch_pos_x[0];
            touch_pos_y[0] = last_touch_pos_y[0];
        }
        // Handles a fresh tap (touch without a flick start) or a tap stored while zoomed, once the
        // zoom is back at 1.
        if( ((layer_zoom[1] == 1 && zoom_tx != -1) || (touch_pos_x[0] != -1 && flick_start_x[0] == -1))){
            if(touch_pos_x[0] != -1 && flick_start_x[0] == -1){
                zoom_tx = zoom_ty = -1;
            }
            // A tap stored while zoomed is replayed once zoom returns to 1, and both waits are
            // cleared so it is routed at once.
            if(zoom_tx != -1){
                if(layer_zoom[1] == 1){
                    tx = zoom_tx;
                    ty = zoom_ty;
                    zoom_tx = -1;
                    zoom_ty = -1;
                    app.ply_next_pos_set_wait = 0;
                    GSYS.route_key_wait = 0;
                }
            }else{
                // Undoes the layer zoom around screen point (360,240) before adding the scroll; a
                // touch x of 460 at zoom 2 gives (460-360)/2+360 = 410, then scr_x is added and
                // the sum is floored to a cell.
                float lz = (touch_pos_x[0] - 360);
                float ltz = (touch_pos_y[0] - 240);
                lz /= layer_zoom[1];
                ltz /= layer_zoom[1];
                lz += 360;
                ltz += 240;
                tx = ((((int)lz + app.scr_x)/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX);
                ty = ((((int)ltz + app.scr_y)/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX);
                // At a zoom other than 1 the cell is also stored, so it can be replayed after the
                // zoom returns to 1.
                if(layer_zoom[1] != 1){
                    zoom_tx = tx;
                    zoom_ty = ty;
                }
            }
            int mh = map_hit_get(app,app.plyIdx,tx/USER_KEY_BUTTON_MAX,ty/USER_KEY_BUTTON_MAX);
            // Sorts the tapped cell into a talk id. A box or character hit keeps its id, an open
            // cell with a warp gives 1000 plus the warp index, and a map value at or above
            // atrWlk[1] gives -1, or 9999 when scr_flg[KEY_DIR_23] is set.
            if( app.scr_flg[KEY_DIR_23] == 0 ){
                hit = chr_box_hit_chk(app,app.plyIdx,(short)((tx/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX),(short)((ty/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX));
                if( hit == -1 ){
                    hit = chr_hit_chk(app,app.plyIdx,(short)((tx/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX),(short)((ty/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX),0);
                    if( hit < 0 ){
                        if( mh >= app.atrWlk[1]){
                            hit = -1;
                        }else{
                            int nx = gctrl_worp_idx_search(app,app.plyIdx,(short)((tx/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX),(short)((ty/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX));
                            if(nx >= 0){
                                hit = 1000 + nx;
                            }
                        }
                    }else if( app.scr_hensu[299] <= 0 && hit == 1){
                            if(mh >= app.atrWlk[1]){
                                hit = -1;
                            }else{
                                hit = -1;
                            }
                    }
                }
            }else{
                if(mh >= app.atrWlk[1]){
                    hit = 9999;
                }
            }
            GSYS.next_map_old_set(app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx]);
            // New routes are looked up only while ply_next_pos_set_wait is not positive; after a
            // success it is set to 8.
            if(app.ply_next_pos_set_wait <= 0){
                Pnt.Point2D nmp = new Pnt.Point2D(0, 0);
                nmp = GSYS.next_map_posi_get(app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx],tx,ty,hit);
                if(nmp.x != -1 && nmp.y != -1 && app.ply_next_pos_wait == 0){
                    // A negative point from next_map_posi_get is flipped to positive and used as
                    // the target without showing a marker.
                    if(nmp.x < 0){
                        nmp.x *= -1;
                        nmp.y *= -1;
                        ply_next_pos_set(app,nmp.x,nmp.y,hit);
                        app.ply_next_pos_disp_x = -1;
                        app.ply_next_pos_disp_y = -1;
                    }else{
                        ply_next_pos_set(app,nmp.x,nmp.y,hit);
                    }
                    tx = nmp.x;
                    ty = nmp.y;
                    // The route's first waypoint then replaces the move target with -2, so the
                    // marker and talk id from the tap stay.
                    w = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx]);
                    if(w.x != -1){
                        ply_next_pos_set(app,w.x,w.y,-2);
                    }
                    app.ply_next_pos_wait = 0;
                    app.ply_next_pos_set_wait = 8;
                }else{
                    // No route, or a move wait is pending: every touch record is dropped so the
                    // tap is not retried.
                    touch_pos_x[0] = touch_pos_y[0] = last_touch_pos_x[0] = last_touch_pos_y[0] = -1;
                }
            }
            if(app.ply_next_pos_wait != 0){
                GSYS.route_ctrl_init(0);
                touch_pos_x[0] = -1;
                touch_pos_y[0] = -1;
            }
        }
        // Moves to the next waypoint when the player is idle on a grid point or has reached the
        // current target; when GSYS has no further waypoint, the route is fully reset with -3.
        if(((app.ply_next_pos_x == -1 || app.ply_next_pos_y == -1) && (app.gchr_x[app.plyIdx]%KEY_DIR_18) == 0 && (app.gchr_y[app.plyIdx]%KEY_DIR_18) == 0) || (app.ply_next_pos_x == app.gchr_x[app.plyIdx] && app.ply_next_pos_y == app.gchr_y[app.plyIdx]) ){
            w = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx]);
            if(w.x != -1){
                // Skipped when the waypoint is the player's own grid cell, so standing on it does
                // not restart the target.
                if(w.x != (app.gchr_x[app.plyIdx]/KEY_DIR_18)*KEY_DIR_18 || w.y != (app.gchr_y[app.plyIdx]/KEY_DIR_18)*KEY_DIR_18){
                    ply_next_pos_set(app,w.x,w.y,-2);
                }
            }else{
                ply_next_pos_set(app,w.x,w.y,-3);
            }
        }
        // Route keys are made only when the caller has no key input; real key input cancels the
        // route as soon as the player sits on a cell boundary.
        if(mjoy == 0 && app.ply_next_pos_wait == 0){
            mjoy = ply_next_pos_key_get(app);
        }else if(app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1){
            if( (app.gchr_x[app.plyIdx]%USER_KEY_BUTTON_MAX) == 0 && (app.gchr_y[app.plyIdx]%USER_KEY_BUTTON_MAX) == 0 ){
                ply_next_pos_init(app);
                GSYS.route_ctrl_init(1);
            }
        }
        if(app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1){
            app.ply_next_pos_disp_x = -1;
            app.ply_next_pos_disp_y = -1;
            app.ply_next_talk_id = -1;
        }else{
            app.ply_next_pos_key = mjoy;
        }
    }

    /// <summary>
    /// Simple-mode setter: target, marker and talk id are all stored at once, with no grid
    /// alignment or axis choice.
    /// </summary>
    void ply_next_pos_set2(gameSystem.GameLib app,int x,int y,int talk_id)
    {
        app.ply_next_pos_x = (short)x;
        app.ply_next_pos_y = (short)y;
        app.ply_next_pos_disp_x = app.ply_next_pos_x;
        app.ply_next_pos_disp_y = app.ply_next_pos_y;
        app.ply_next_talk_id = (short)talk_id;
    }

    /// <summary>
    /// Shifts the target and the marker by the same offset so they stay together.
    /// </summary>
    void ply_next_pos_add(gameSystem.GameLib app,int ofx,int ofy)
    {
        app.ply_next_pos_x += (short)ofx;
        app.ply_next_pos_y += (short)ofy;
        app.ply_next_pos_disp_x += (short)ofx;
        app.ply_next_pos_disp_y += (short)ofy;
    }

    /// <summary>
    /// Clears the simple-mode fields, including the stall counter ply_next_move_not_cnt; unlike
    /// ply_next_pos_init it does not touch the alignment point or GSYS route control.
    /// </summary>
    void ply_next_pos_init2(gameSystem.GameLib app)
    {
        app.ply_next_pos_x = -1;
        app.ply_next_pos_y = -1;
        app.ply_next_pos_disp_x = -1;
        app.ply_next_pos_disp_y = -1;
        app.ply_next_talk_id = -1;
        app.ply_next_pos_key = 0;
        app.ply_next_move_not_cnt = 0;
    }

    /// <summary>
    /// Unlike the route mode, both axes can be set at once, giving diagonal movement. With speed 4
    /// and target offsets (-10, 3), it returns 0x80 alone, because 3 is under one step.
    /// </summary>
    int ply_next_pos_key_get2(gameSystem.GameLib app)
    {
        int ret = 0;
        int spd = app.gchr_spd[app.plyIdx];
        if(app.ply_next_pos_x >= 0){
            int x = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
            if(x <= -spd){
                ret |= 128;
            }else if(x >= spd){
                ret |= 64;
            }
        }
        if(app.ply_next_pos_y >= 0){
            int y = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
            if(y <= -spd){
                ret |= 1;
            }else if(y >= spd){
                ret |= 8;
            }
        }
        return ret;
    }

    /// <summary>
    /// Simple-mode touch handler: a tap becomes the target directly, with no zoom correction, tap
    /// holding or waypoints.
    /// </summary>
    void touch_pos_chg_key2(gameSystem.GameLib app,ref int mjoy,int spd)
    {
        int hit;
        hit = -1;
        int tx,ty,x1,y1;
        tx = ty = x1 = y1 = 0;
        app.ply_next_pos_key = 0;
        if(flick_end_flg != 0 && touch_pos_x[0] == -1 && last_touch_pos_x[0] != -1){
            touch_pos_x[0] = last_touch_pos_x[0];
            touch_pos_y[0] = last_touch_pos_y[0];
        }
        if(touch_pos_x[0] != -1 && flick_start_x[0] == -1){
            tx = ((touch_pos_x[0] + app.scr_x)/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX;
            ty = ((touch_pos_y[0] + app.scr_y)/USER_KEY_BUTTON_MAX)*USER_KEY_BUTTON_MAX;
            // Same talk-id sorting as the route mode but without the box check, and a blocked cell
            // gives 9999 instead of -1.
            int mh = map_hit_get(app,app.plyIdx,tx/USER_KEY_BUTTON_MAX,ty/USER_KEY_BUTTON_MAX);
            if( app.scr_flg[KEY_DIR_23] == 0 ){
                hit = chr_hit_chk(app,app.plyIdx,(short)tx,(short)ty,0);
                if( hit < 0 ){
                    if( mh >= app.atrWlk[1]){
                        hit = 9999;
                    }else{
                        int nx = gctrl_worp_idx_search(app,app.plyIdx,(short)tx,(short)ty);
                        if(nx >= 0){
                            hit = 1000 + nx;
                        }
                    }
                }else if( app.scr_hensu[299] <= 0 && hit == 1){
                    if(mh >= app.atrWlk[1]){
                        hit = 9999;
                    }else{
                        hit = -1;
                    }
                }
            }else{
                if(mh >= app.atrWlk[1]){
                    hit = 9999;
                }
            }
            if(app.ply_next_pos_wait == 0){
                ply_next_pos_set(app,tx,ty,hit);
            }else{
                touch_pos_x[0] = touch_pos_y[0] = -1;
            }
        }
        // An axis within one speed step of the target is cleared on its own, so the player first
        // stops on one axis and then on the other; real key input cancels the target.
        if(mjoy == 0){
            if(app.ply_next_pos_x >= 0){
                x1 = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
                if(x1 <= -spd){
                    mjoy = mjoy | 128;
                }else if(x1 >= spd){
                    mjoy = mjoy | 64;
                }else{
                    app.ply_next_pos_x = -1;
                }
            }
            if(app.ply_next_pos_y >= 0){
                y1 = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
                if(y1 <= -spd){
                    mjoy = mjoy | 1;
                }else if(y1 >= spd){
                    mjoy = mjoy | 8;
                }else{
                    app.ply_next_pos_y = -1;
                }
            }
        }else if(app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1){
            ply_next_pos_init2(app);
        }
        if(app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1){
            app.ply_next_pos_disp_x = -1;
            app.ply_next_pos_disp_y = -1;
            app.ply_next_talk_id = -1;
        }else{
            app.ply_next_pos_key = mjoy;
        }
    }

    /// <summary>
    /// Resets the menu selection state and hides the key sprites before name entry. For a character
    /// (chr not -1), it loads their 10 name entries from their scr_hensu block; for -1, it builds
    /// the party list to choose from.
    /// </summary>
    void name_input_init(gameSystem.GameLib app,int chr )
    {
        int i,aic;
        aic = 4001 + chr*130;
        app.selGrp = 0;
        app.selEqu = 0;
        app.show_chr = 0;
        app.selOpt = 0;
        app.selOptSta = 0;
        app.genCnt = 0;
        app.genFlg = 0;
        app.selUse = 0;
        app.selSys = 0;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.name_input_on_flg = 0;
        app.name_input_cnt = 0;
        shared_data.key_spr_not_draw = 1;
        app.player_max = (sbyte)player_num_get(app);
        sel_ctrl_init(app,1,app.selEqu,app.player_max);

        app.sftKeyChg = 3;
        app.name_input_end_chk = 0;

        app.input_chr_no = (short)chr;
        if( app.input_chr_no != -1 ){
            app.selGrp = 1;
            app.show_chr = 0;
            app.shop_item_list[0] = (short)chr;
            app.name_input_idx = 0;
            for( i = 0; i < 10; i++ ){
                app.input_name[i] = app.scr_hensu[aic+i];
                // Counts the entries that are not -1, plus any entry that follows one of at least
                // 67; for example, [5,7,-1,-1,...] gives 2.
                if((i>0 && app.input_name[i-1] >= 67) || app.input_name[i] != -1 ){
                    app.name_input_idx++;
                }
            }
            // The starting input mode depends only on the japan flag: 3 when it is set, 0
            // otherwise.
            if(japan){
                app.name_input_mode = 3;
            }else{
                app.name_input_mode = 0;
            }
            app.name_input_end_chk = 1;
        }else{
            app.mnuMax = (short)party_list_set(app,app.shop_item_list,0,0);
            app.menu_idx_start = 0;
            app.item_dust_flg = 0;
            app.selItm = 0;
        }
    }

}
