/*
 * Supports battle processing in several ways: it orders queued commands by effective agility,
 * rebuilds the action queue around the current actor, reads per-character data out of the
 * scr_hensu variable array, and supplies integer fixed-point trigonometry and square roots. It
 * also runs a 100-slot effect buffer shared through shared_data and the efe_buff_* arrays.
 * effect_request sends numbers of 5100 and above to ani_link_req or ani_link_req2, which expand a
 * table row into several efe_req calls; lower numbers go straight to efe_req. Each call to
 * draw_req_effect then counts down or releases each filled slot to efe_particle_set_sub, which
 * builds the particle. efe_control frees every filled slot once req_efe_idx drops to zero or
 * below.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

public partial class gameSystem
{
  //-----------------------------------------
  //   戦闘用コマンドの並び替え
  //-----------------------------------------
  private void btl_com_chg( GameLib app, int idx, int idx2 )
  {
    short store1;
    short store2;
    short store3;
    short store4;

    // Columns 0 to 3 must travel together: btl_com_sort reads column 0 as the actor index, column
    // 1 as the command kind and column 2 as a skill index, so swapping only some columns would
    // attach commands to the wrong actor.
    store1 = app.btl_command_dat[idx, 1 ];
    store2 = app.btl_command_dat[idx, 2 ];
    store3 = app.btl_command_dat[idx, 3 ];
    store4 = app.btl_command_dat[idx, 0 ];

    app.btl_command_dat[idx, 1] = app.btl_command_dat[idx2, 1];
    app.btl_command_dat[idx, 2] = app.btl_command_dat[idx2, 2];
    app.btl_command_dat[idx, 3] = app.btl_command_dat[idx2, 3];
    app.btl_command_dat[idx, 0] = app.btl_command_dat[idx2, 0];

    app.btl_command_dat[idx2, 1 ] = store1;
    app.btl_command_dat[idx2, 2 ] = store2;
    app.btl_command_dat[idx2, 3 ] = store3;
    app.btl_command_dat[idx2, 0 ] = store4;
  }

  /// <summary>
  /// Orders the first btl_command_set_idx rows so the highest effective agility comes first, using
  /// an exchange sort that compares each pair i &lt; j and swaps when row i is slower. After pass
  /// i, row i holds the fastest command that remains.
  /// </summary>
  private void btl_com_sort( GameLib app )
  {
    int i;
    int j;
    int agi1;
    int agi2;

    // With fewer than two queued commands the outer loop never runs and the order is left as it
    // is.
    for ( i = 0; i < ( app.btl_command_set_idx - 1 ); i++ )
    {
      for ( j = ( i + 1 ); j < app.btl_command_set_idx; j++ )
      {
        int tmp;

        // The actor is read again on every comparison because a swap in an earlier j step may have
        // replaced row i.
        tmp = app.btl_command_dat[i, 0 ];

        // The percentage bonus applies only to btl_chr_agl, not to btl_chr_agl2. For example, agl
        // 50, agl2 10, add_agl 20 and add_agl2 0 give 50 + 10 + 50*20/100 = 70.
        agi1 = app.btl_chr_agl[tmp] + app.btl_chr_agl2[tmp] + ( ( app.btl_chr_agl[tmp] * ( app.btl_chr_add_agl[tmp] + app.btl_chr_add_agl2[tmp] ) ) / 100 );

        // Flag bit 0x20000 halves agility with integer division, so 71 becomes 35.
        if ( ( app.btl_chr_flg2[tmp] & 0x20000 ) != 0 )
        {
          agi1 = ( agi1 / 2 );
        }

        // The skill speed modifier applies only when column 1 holds the skill kind for that side:
        // 1 for party members (index below btl_ply_max) and KEY_DIR_1 for monsters. Only then is
        // column 2 a skill_data_tbl index.
        if ( ( tmp < app.btl_ply_max && app.btl_command_dat[i, 1] == 1 ) || ( tmp >= app.btl_ply_max && app.btl_command_dat[i, 1] == KEY_DIR_1 ) )
        {
          int agi_mod;

          // Column 5 of the skill row is centred on 10, and each step is worth 10 percent. A value
          // of 12 gives agi_mod 2, so 70 drops by 70*20/100 to 56. A value of 8 gives -2, which
          // raises 70 to 84.
          agi_mod = skill_data_tbl[app.btl_command_dat[i, 2]][5] - 10;

          // A monster whose monster_dat_tbl row (index tmp - btl_ply_max) has bit 0x80 in column
          // KEY_DIR_7 ignores the skill speed modifier.
          if ( (tmp >= app.btl_ply_max) && ( app.monster_dat_tbl[tmp - app.btl_ply_max][KEY_DIR_7] & 0x80 ) != 0 )
          {
            agi_mod = 0;
          }

          agi1 -= ( agi1 * ( agi_mod * 10 ) ) / 100;
        }

        int tmp2;

        // Same agility formula for row j. Any change made to the row i computation above must also
        // be made here, or the ordering becomes inconsistent.
        tmp2 = app.btl_command_dat[j, 0 ];
        agi2 = app.btl_chr_agl[tmp2] + app.btl_chr_agl2[tmp2] + ( ( app.btl_chr_agl[tmp2] * ( app.btl_chr_add_agl[tmp2] + app.btl_chr_add_agl2[tmp2] ) ) / 100 );

        if ( ( app.btl_chr_flg2[tmp2] & 0x20000 ) != 0 )
        {
          agi2 = ( agi2 / 2 );
        }

        if ( ( tmp2 < app.btl_ply_max && app.btl_command_dat[j, 1] == 1 ) || ( tmp2 >= app.btl_ply_max && app.btl_command_dat[j, 1] == KEY_DIR_1 ) )
        {
          int agi_mod;

          agi_mod = skill_data_tbl[app.btl_command_dat[j, 2]][5] - 10;

          if ( ( tmp2 >= app.btl_ply_max ) && ( app.monster_dat_tbl[tmp2 - app.btl_ply_max][KEY_DIR_7] & 0x80 ) != 0 )
          {
            agi_mod = 0;
          }

          agi2 -= ( agi2 * ( agi_mod * 10 ) ) / 100;
        }

        // The comparison is strict, so commands with equal agility are never swapped by this pair.
        if ( agi1 < agi2 )
        {
          btl_com_chg( app, i, j );
        }
      }
    }
  }

  //---------------------
  //   キュー再設定版
  //---------------------
  private void que_tbl_reset2( GameLib app, int act_idx )
  {
    int i;
    int j;

    // The actor goes first whatever its HP. Every other character with btl_chr_hp > 0 follows in
    // index order. Slots past the last one written are not cleared, so with btl_chr_max 5, act_idx
    // 2 and character 3 dead, the table starts 2, 0, 1, 4 and slot 4 keeps its old value.
    app.btl_act_que_tbl[0] = (short) act_idx;

    j = 1;

    for ( i = 0; i < app.btl_chr_max; i++ )
    {
      if ( app.btl_chr_hp[i] > 0 && i != act_idx )
      {
        app.btl_act_que_tbl[j] = (short) i;
        j++;
      }
    }
  }

  //-----------------------------------
  //    スキルを取得済みかチェック
  //-----------------------------------
  private int skill_syuutoku_chk( GameLib app, int pchr, int skill_no )
  {
    int base1;
    int chk;

    // Each character owns a 130-entry block of scr_hensu that starts at 4001. job_next_exp_get and
    // job_lv_acv_chk use the same layout, for example offset 72 + job for job levels.
    base1 = 4001 + ( pchr * 130 );

    chk = 0;

    // Asks sint_bit_get for bit skill_no + 1 of the area that starts at base1 + KEY_DIR_13, and
    // turns a non-zero answer into 1.
    if ( sint_bit_get( app, app.scr_hensu, base1 + KEY_DIR_13, KEY_DIR_7, skill_no + 1 ) != 0 )
    {
      chk = 1;
    }

    return chk;
  }

  //--------------------------------------
  //    前衛にいる味方キャラの数を取得
  //--------------------------------------
  private int chr_forward_get( GameLib app, int mode )
  {
    int chr_now;
    int hit_cnt;

    hit_cnt = 0;

    // Counts party members in position 0 whose btl_chr_hp_write is positive. Mode 0 counts all of
    // them; any other mode leaves out the actor at the head of btl_act_que_tbl.
    for ( chr_now = 0; chr_now < app.btl_ply_max; chr_now++ )
    {
      if ( app.btl_chr_pos[chr_now] == 0 && app.btl_chr_hp_write[chr_now] > 0 )
      {
        if ( mode == 0 || chr_now != app.btl_act_que_tbl[0] )
        {
          hit_cnt++;
        }
      }
    }

    return hit_cnt;
  }

  //-----------------------------------
  //    出撃できない仲間キャラNUM
  //-----------------------------------
  private int ntag_chr_num( GameLib app )
  {
    int c;
    int num;

    num = 0;

    // Counts party slots that have bit 0x1000000 set in btl_chr_flg3.
    for ( c = 0; c < app.btl_ply_max; c++ )
    {
      if( ( app.btl_chr_flg3[c] & 0x1000000 ) != 0 )
      {
        num++;
      }
    }

    return num;
  }

  //---------------------------
  //    勇者のいるキャラ番
  //---------------------------
  private int yuusya_idx_get( GameLib app )
  {
    int pchr;
    int store;

    store = 0;

    // Returns the first party slot whose btl_chr_shokugyou equals KEY_DIR_2. When none matches it
    // returns 0, which cannot be told apart from slot 0 matching.
    for ( pchr = 0; pchr < app.btl_ply_max; pchr++ )
    {
      if ( app.btl_chr_shokugyou[pchr] == KEY_DIR_2 )
      {
        store = pchr;
        break;
      }
    }

    return store;
  }

  //----------------------------------
  //    勇者が生きているかチェック
  //----------------------------------
  private bool yuusya_living_chk( GameLib app )
  {
    int idx;
    bool live;

    idx = yuusya_idx_get( app );
    live = false;

    // Uses btl_chr_hp_write rather than btl_chr_hp. When no slot matched, this ends up testing
    // slot 0.
    if ( app.btl_chr_hp_write[idx] > 0 )
    {
      live = true;
    }

    return live;
  }

  //-------------------------------------
  //   スキルから職業エンバグ番号取得
  //-------------------------------------
  private int skill_job_get( GameLib app, int skill_no )
  {
    int n;
    int store;

    store = -1;

    // Skill numbers below KEY_DIR_24 return -1. Otherwise the method returns n - 1 for the first n
    // from 1 whose skill_start_tbl entry is greater than skill_no. With a table {0, 100, 200},
    // skill 150 stops at n = 2 and returns 1. If no entry is larger, the result stays at skill_no
    // - KEY_DIR_24.
    if ( skill_no >= KEY_DIR_24 )
    {
      store = skill_no - KEY_DIR_24;

      for ( n = 1; n < skill_start_tbl.Length; n++ )
      {
        if ( skill_no < skill_start_tbl[n] )
        {
          store = n - 1;
          break;
        }
      }
    }

    return store;
  }

  //--------------------------------------------
  //      NEXTになるまでの必要経験値を取得
  //--------------------------------------------
  private int job_next_exp_get( GameLib app, int chr, int lv_ofs, int job )
  {
    int base1;

    base1 = 4001 + ( chr * 130 );

    // A job of -1 means the character's current job, read from its block at offset KEY_DIR_7.
    if ( job == -1 )
    {
      job = app.scr_hensu[base1 + KEY_DIR_7];
    }

    // The job level at offset 72 + job, plus lv_ofs, indexes ply_next_skill_lv. That value is
    // scaled by the lvup_par_tbl3 percentage chosen by rank column 6. Characters 0 to 2 use their
    // own chr_up_rank row, and others use row job + 3. For example, 1000 at 120 percent gives
    // 1200; multiplying before dividing keeps the fraction.
    if ( chr < 3 )
    {
      return ( ply_next_skill_lv[app.scr_hensu[base1 + 72 + job] + lv_ofs] * lvup_par_tbl3[chr_up_rank[chr][6]] / 100 );
    }
    else
    {
      return ( ply_next_skill_lv[app.scr_hensu[base1 + 72 + job] + lv_ofs] * lvup_par_tbl3[chr_up_rank[job + 3][6]] / 100 );
    }
  }

  //--------------------------
  //     ラスト層クリアー?
  //--------------------------
  private int kyousei_end_btl_chk( GameLib app )
  {
    int i;
    int ret;
    int j;

    ret = 0;

    // Scans enemy indexes and checks only the first enemy listed in kyousei_end_btl_emy_no_tbl. It
    // returns 1 when that enemy's HP is at or below the threshold in column 1.
    for ( i = app.btl_ply_max; i < app.btl_chr_max; i++ )
    {
      j = kyousei_end_emy_chk( app, i );
      if ( j != -1 )
      {
        if ( app.btl_chr_hp[i] <= kyousei_end_btl_emy_no_tbl[j][1] )
        {
          ret = 1;
        }
        // The loop stops at the first listed enemy, so later listed enemies are never checked,
        // even when the first one is still above its threshold.
        break;
      }
    }

    return ret;
  }

  private int kyousei_end_emy_chk( GameLib app, int idx )
  {
    int i;
    int len;
    int num = (-1);

    // Party indexes always give -1. For an enemy, the battle enemy number at idx - btl_ply_max is
    // matched against column 0 of each table row, and the first matching row's index is returned.
    if ( idx >= app.btl_ply_max )
    {
      len = kyousei_end_btl_emy_no_tbl.Length;

      for ( i = 0; i < len; i++ )
      {
        if ( app.btl_emy_no[idx - app.btl_ply_max] == kyousei_end_btl_emy_no_tbl[i][0] )
        {
          num = i;
          break;
        }
      }
    }

    return num;
  }

  //--------------------------------------
  //   敵他のイベントモデルを元に戻す
  //--------------------------------------
  private void btl_model_return( GameLib app )
  {
    int i;
    int bidx;

    // Runs over four party slots. scr_hensu[269 + i] holds the slot's object index, or -1 for an
    // empty slot.
    for ( i = 0; i < 4; i++ )
    {
      if ( app.scr_hensu[269 + i] != (-1) )
      {
        if ( GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]] != null )
        {
          // Animation, texture offset, pattern and animation type are reset before the object is
          // moved, so it returns to storage in a neutral state.
          chr_btl_animation_all_stop( app, i, (-1) );

          chr_mat_tex_ofs_set( app, app.scr_hensu[269 + i], 0 );

          app.btl_chr_now_ptn[i] = (-1);

          cobj_ani_type[0 + app.scr_hensu[269 + i]] = 0;
          // The storage slot comes from a per-party table of four entries per party, at
          // scr_hensu[7931 + btl_active_party*4 + i].
          bidx = app.scr_hensu[7931 + ( ( app.btl_active_party * 4 ) + i )];

          // The reference must be copied into storage slot 8 + bidx before the battle slot is
          // nulled, or the object would be lost. Whatever was already in the storage slot is
          // overwritten.
          GSYS.cobj_data_obj[8 + bidx] = GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]];
          GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]] = null;

          GSYS.cobj_data_obj[8 + bidx].active = false;
        }
      }
    }

  }

  //-------------------------------------
  //     JP加算の陣形チェック
  //-------------------------------------
  private int jp_up_jinkei_chk( GameLib app, int job )
  {
    int ret;

    ret = 0;

    // Returns 1 when the formation is in the KEY_DIR_ANA_ALL to USER_KEY_BUTTON_MAX range and its
    // offset from KEY_DIR_ANA_ALL equals job. Returns 2 when the formation is in the 0 to
    // KEY_DIR_SC_DN range and equals job.
    if ( app.btl_jinkei_type >= KEY_DIR_ANA_ALL && app.btl_jinkei_type <= USER_KEY_BUTTON_MAX )
    {
      if ( ( app.btl_jinkei_type - KEY_DIR_ANA_ALL ) == job )
      {
        ret = 1;
      }
    }
    else if ( app.btl_jinkei_type >= 0 && app.btl_jinkei_type <= KEY_DIR_SC_DN )
    {
      if ( app.btl_jinkei_type == job )
      {
        ret = 2;
      }
    }

    // A match on the second formation always sets 1, even replacing a 2 from the first formation.
    if ( app.btl_jinkei_type2 >= KEY_DIR_ANA_ALL && app.btl_jinkei_type2 <= USER_KEY_BUTTON_MAX && ( app.btl_jinkei_type2 - KEY_DIR_ANA_ALL ) == job )
    {
      ret = 1;
    }

    return ret;
  }

  private int non_result_btl_chk( GameLib app )
  {
    int ret;
    int i;
    int len;

    ret = (-1);
    // non_result_btl_no is a flat list of (battle number, value) pairs matched against
    // scr_hensu[317]. The paired value is returned, or -1 when nothing matches. Any unpaired
    // trailing element is ignored.
    len = non_result_btl_no.Length / 2;

    for ( i = 0; i < len; i++ )
    {
      if ( non_result_btl_no[i * 2] == app.scr_hensu[317] )
      {
        ret = non_result_btl_no[( i * 2 ) + 1];
        break;
      }
    }

    return ret;
  }

  //------------------------------------------------------
  //   ２層クリアボーナス用、全職業10レベルフラグ取得
  //------------------------------------------------------
  private void job_lv_acv_chk( GameLib app, int chr )
  {
    int base1;
    int base2;
    int jcnt;
    int job;
    int i;
    // One flag per job index, shared across every character checked below.
    bool[] flg = new bool[ KEY_DIR_2 ];

    base1 = 4001 + chr * 130;

    // Nothing at all happens when this character's current job equals KEY_DIR_2.
    if ( app.scr_hensu[base1 + KEY_DIR_7] != KEY_DIR_2 )
    {
      // Trophy KEY_DIR_6 is awarded when the level of this character's current job is 9 or more.
      if ( app.scr_hensu[base1 + 72 + app.scr_hensu[base1 + KEY_DIR_7]] >= 9 )
      {
        scr_trophy_set( app, 0, KEY_DIR_6 );
      }

      // Checks KEY_DIR_16 entries from scr_hensu[7901]; -1 marks an empty entry. Each listed
      // character whose current job is not KEY_DIR_2 sets the flag of every job it has at level 9
      // or more.
      for ( i = 0; i < KEY_DIR_16; i++ )
      {
        if ( app.scr_hensu[7901 + i] != -1 )
        {
          base2 = 4001 + ( app.scr_hensu[7901 + i] * 130 );

          if ( app.scr_hensu[base2 + KEY_DIR_7] != KEY_DIR_2 )
          {
            for ( job = 0; job < KEY_DIR_2; job++ )
            {
              if ( app.scr_hensu[base2 + 72 + job] >= 9 )
              {
                flg[job] = true;
              }
            }
          }
        }
      }

      jcnt = 0;

      for ( job = 0; job < KEY_DIR_2; job++ )
      {
        if ( flg[job] == true )
        {
          jcnt++;
        }
      }

      // Trophy KEY_DIR_7 needs every job index covered by at least one character, not necessarily
      // the same character.
      if ( jcnt == KEY_DIR_2 )
      {
        scr_trophy_set( app, 0, KEY_DIR_7 );
      }
    }
  }

  //-------------------------------------------------
  //                  整数の除算
  //-------------------------------------------------
  public int fix_div( int x, int y )
  {
    // x is scaled by _KEY_DIR_SC_UP before the division, so x times that scale must fit in an int.
    // A y of zero throws DivideByZeroException.
    return (int) ( ( ( ( x ) * _KEY_DIR_SC_UP ) / ( y ) ) );
  }

  //-------------------------------------------------
  //                  整数の乗算
  //-------------------------------------------------
  public int fix_mul( int x, int y )
  {
    // Both factors are widened to long so the product cannot overflow before the division by
    // BFIXED. The result is then truncated to int.
    return (int) ( ( (long) x * (long) y ) / BFIXED );
  }

  //---------------------------------------
  //                 arc-tan
  //---------------------------------------
  public int _atan( int x )
  {
    int n;
    int up2pi;
    int sign;
    int store;
    int rt90;

    rt90 = 12867;
    up2pi = 4096;

    // Inputs whose size is above 4096 are replaced by fix_div(4096, x). The sign flag then picks
    // the complementary-angle form in the return statements.
    if ( x > up2pi )
    {
      sign = 1;
      x = fix_div( up2pi, x );
    }
    else if ( x < ( -up2pi ) )
    {
      sign = -1;
      x = fix_div( up2pi, x );
    }
    else
    {
      sign = 0;
    }

    store = 0;

    // Evaluates a three-level continued fraction from the innermost level outward. Each level's a
    // is built from n squared and x squared, and its denominator adds the previous store. The last
    // store is used in the denominator x / (up2pi + store).
    for ( n = 3; n >= 1; n-- )
    {
      int a;
      int b;

      a = fix_mul( n << KEY_DIR_SC_UP, n << KEY_DIR_SC_UP );
      a = fix_mul( a, x );
      a = fix_mul( a, x );
      b = fix_mul( 8192, n << KEY_DIR_SC_UP ) + 4096 + ( store );
      store = fix_div( a, b );
    }

    if ( sign > 0 )
    {
      // For large inputs, the reduced x is subtracted from the constant term fix_div(rt90, 8192),
      // or from its negation when the input was negative.
      return ( fix_div( rt90, 8192 ) - fix_div( x, up2pi + ( store ) ) );
    }
    else if ( sign < 0 )
    {
      return ( -fix_div( rt90, 8192 ) - fix_div( x, up2pi + ( store ) ) );
    }
    else
    {
      return ( fix_div( x, up2pi + ( store ) ) );
    }
  }

  //---------------------------------------
  //                  atan2
  //---------------------------------------
  public int _atan2( int y, int x )
  {
    int mth;
    int rt90;

    rt90 = 12867;
    mth = 0;

    // Fixed cases: both zero gives 0; x zero gives plus or minus rt90 / 2; y zero with x negative
    // gives rt90. y zero with x positive reaches the else branch with navx 0 and returns -_atan(0)
    // = 0.
    if ( x == ( 0 ) && y == ( 0 ) )
    {
      mth = 0;
    }
    else if ( x == ( 0 ) )
    {
      if ( y > 0 )
      {
        mth = rt90 / 2;
      }
      else
      {
        mth = -rt90 / 2;
      }
    }
    else if ( y == ( 0 ) && x < 0 )
    {
      mth = rt90;
    }
    else
    {
      int navx;

      navx = fix_div( y, x );

      // The quadrant sets the offset. The second quadrant adds rt90 to a negative _atan value, and
      // the third negates navx before _atan and then negates the sum. Results therefore run from
      // -rt90 to rt90.
      if ( y > 0 && x > 0 )
      {
        mth = _atan( navx );
      }
      else if ( y > 0 && x < 0 )
      {
        mth = _atan( navx ) + rt90;
      }
      else if ( y < 0 && x < 0 )
      {
        mth = -( _atan( -navx ) + rt90 );
      }
      else
      {
        mth = -_atan( -navx );
      }
    }

    return mth;
  }

  public int search_deg4096( int x1, int y1, int x2, int y2 )
  {
    int deg;
    int rad;
    int adjust;

    // Both differences are multiplied by 10 before _atan2, which raises the precision of the
    // fix_div ratio.
    rad = _atan2( ( y2 - y1 ) * 10, ( x2 - x1 ) * 10 );

    adjust = 100;

    int r128;
    int r4096;

    // r128 is the angle width of one output step multiplied by adjust (100), so r1*100 / r128
    // counts steps.
    r128 = ( search_fixpi * adjust / 128 / KEY_DIR_2 );
    r4096 = adjust;

    int r1, r2;

    r1 = rad;
    r2 = r128;
    if (r1 < 0)
    {
      // Negative angles are moved up by search_fixpi * 2, so every angle is non-negative before
      // conversion.
      r1 = search_fixpi * 2  + r1;
    }
    // Adding half of r2 rounds to the nearest step instead of truncating.
    deg = ((r1 * r4096) + (r2 / 2)) / (r2);
    // Values that round up to a full turn are clamped, so the result always lies in 0 to 4095.
    if (deg >= 4096)
    {
      deg = 4095;
    }
    return deg;

  }

  //---------------------------
  //       ２点間の距離
  //---------------------------
  public int get_distance( int x1, int y1, int x2, int y2 )
  {
    // The squares are summed in int and only then passed as long, so large coordinate differences
    // must keep the sum within int.
    return get_sqrt( ( x1 - x2 ) * ( x1 - x2 ) + ( y1 - y2 ) * ( y1 - y2 ) );
  }

  //--------------------------------
  //       ルート計算
  //--------------------------------
  public int get_sqrt( long r )
  {
    long b;
    long b1;

    // Integer Newton iteration for the floor square root, dividing r - 1 by the current guess.
    // Inputs of 1 or below are returned unchanged. For 16 the guesses are 16, 8, 4, 3, 4; the loop
    // stops once the guess no longer decreases and returns 4.
    if ( ( b = ( r - 1 ) ) > 0 )
    {
      do
      {
        b1 = r;
        r = ( b / r + r ) / 2;
      } while ( b1 > r );
    }

    return ( int ) r;
  }

  private void btl_chr_work_init()
  {
    int cnt;

    // Zeroes the first KEY_DIR_SC_UP entries of six per-character position arrays on gameLibWork.
    for ( cnt = 0; cnt < KEY_DIR_SC_UP; cnt++ )
    {
      gameLibWork.btl_chr_pos[cnt] = 0;
      gameLibWork.btl_chr_down_x[cnt] = 0;
      gameLibWork.btl_chr_down_y[cnt] = 0;
      gameLibWork.btl_chr_top_y[cnt] = 0;
      gameLibWork.btl_chr_cen_x[cnt] = 0;
      gameLibWork.btl_chr_cen_y[cnt] = 0;
    }
  }

  private void i3d_flush()
  {
  }

  private int pos_x_get( int idx, int x )
  {
    // Only party members in position 2 are shifted by KEY_DIR_29; enemies and other positions keep
    // x.
    if ( idx < gameLibWork.btl_ply_max && gameLibWork.btl_chr_pos[idx] == 2 )
    {
      x += KEY_DIR_29;
    }

    return x;
  }

  private int pos_y_get( int idx, int y )
  {
    return y;
  }

  private void camera_ofs_set( int ofs_x, int spd )
  {
    shared_data.btl_scr_ofs_x_sub = ofs_x;
    shared_data.btl_scr_ofs_spd = spd;

    // A zero speed is stored as 1.
    if ( shared_data.btl_scr_ofs_spd == 0 )
    {
      shared_data.btl_scr_ofs_spd = 1;
    }
  }

  private void efe_init( int buff_no )
  {
    // An efe_no of -1 marks the slot as free. efe_req looks for this value, and efe_control and
    // draw_req_effect skip slots that have it. The wait, target vectors and flag are not reset
    // here; efe_req sets them itself.
    shared_data.efe_buff_data_efe_no[buff_no] = -1;
    shared_data.efe_buff_data_x[buff_no] = 0;
    shared_data.efe_buff_data_y[buff_no] = 0;
    shared_data.efe_buff_data_z[buff_no] = 0;

    efe_buff_data_mode[buff_no] = 0;
    efe_buff_data_act_mode[buff_no] = 0;
    efe_buff_data_efe_file_no[buff_no] = -1;
    efe_buff_data_size[buff_no] = 1.0f;
  }

  private void efe_all_reset( int bmp_st, int cut_st )
  {
    int n;

    // Frees all 100 slots and resets the request count and the search start.
    for ( n = 0; n < 100; n++ )
    {
      efe_init( n );
    }

    shared_data.effect_req_cnt = 0;
    shared_data.efe_req_idx_start = 0;
  }

  private int efe_req( int efe_file_no, int efe_no, int x, int y, int z, int mode, int wait, int pal, float size, Vector3 tag, Vector3 tag2 )
  {
    int n;
    int start_idx;

    // The start index applies to this call only and is reset to 0 at once. ani_link_req restores
    // it before each entry it requests.
    start_idx = shared_data.efe_req_idx_start;
    shared_data.efe_req_idx_start = 0;

    // Takes the first free slot at or after the start and returns its index, or -1 when none is
    // free. Slots before the start are never used.
    for ( n = start_idx; n < 100; n++ )
    {
      if ( shared_data.efe_buff_data_efe_no[n] == -1 )
      {
        efe_init( n );
        shared_data.efe_buff_data_efe_no[n] = (short)efe_no;
        // Coordinates are stored as short values in hundredths; draw_req_effect divides them by
        // 100.
        shared_data.efe_buff_data_x[n] = (short)x;
        shared_data.efe_buff_data_y[n] = (short)y;
        shared_data.efe_buff_data_z[n] = (short)z;
        efe_buff_data_mode[n] = (sbyte)mode;
        efe_buff_data_efe_file_no[n] = (short)efe_file_no;
        // A positive wait is counted down one step per draw_req_effect call. A zero or negative
        // wait is drawn at once, and its size over 100 becomes the particle delay: -30 gives 0.3.
        efe_buff_data_mk_wait[n] = (short)wait;
        efe_buff_hatudou_pos[n] = tag;
        efe_buff_target_pos[n] = tag2;
        efe_buff_data_size[n] = size;
        // pal is stored as the act mode. When it is non-zero, draw_req_effect draws with the
        // second set of actor fields.
        efe_buff_data_act_mode[n] = (sbyte)pal;
        shared_data.efe_buff_data_flg[n] = 0;
        shared_data.effect_req_cnt++;

        // Only effect numbers below 5000 raise req_efe_idx. While it is zero or below, efe_control
        // frees every filled slot.
        if ( efe_no < 5000 )
        {
          req_efe_idx++;
        }

        return n;
      }
    }
    return (-1);
  }

  private void efe_kill( int buff_no )
  {
    // A buff_no of -1 is ignored, so efe_req's failure result can be passed straight in. The
    // request count never drops below zero.
    if ( buff_no != -1 )
    {
      efe_init( buff_no );
      if ( shared_data.effect_req_cnt > 0 )
      {
        shared_data.effect_req_cnt -= 1;
      }
    }
  }

  private void efe_control()
  {
    int n;

    // Both flags are cleared on every call. now_effect_draw_flg ends at 1 only when some slot is
    // filled and req_efe_idx is positive.
    shared_data.now_effect_draw_flg = 0;
    shared_data.efe_chr_draw_flg = 0;

    for ( n = 0; n < 100; n++ )
    {
      if ( shared_data.efe_buff_data_efe_no[n] != -1 )
      {
        if ( req_efe_idx <= 0 )
        {
          efe_kill( n );
          req_efe_idx = 0;
        }
        else
        {
          shared_data.now_effect_draw_flg = 1;
        }
      }
    }
  }
  //
  // 点１つを回転させる
  //
  // pos    : 回転させる点(配列[x, y])
  // cx, cy : 回転の中心
  // rt     : 回転量
  //
  private void spr_rotate( int rt, int cx, int cy, int[] pos )
  {
    int sin;
    int cos;
    int x;
    int y;

    // The angle is brought into 0 to 359 and then negated, so sin_get and cos_get receive 0 to
    // -359 and the turn runs the opposite way from spr_rotate2.
    while ( rt >= 360 )
    {
      rt -= 360;
    }

    while ( rt < 0 )
    {
      rt += 360;
    }

    rt = -rt;

    sin = sin_get( rt );
    cos = cos_get( rt );

    x = pos[0] - cx;
    y = pos[1] - cy;
    // The locals x and y hold the offsets from before the rotation, so pos[1] is not computed from
    // the already rotated pos[0]. Each product is divided by _KEY_DIR_2 separately, so each term
    // truncates on its own.
    pos[0] = ( int ) ( ( ( x * cos ) / _KEY_DIR_2 ) - ( ( y * sin ) / _KEY_DIR_2 ) + cx );
    pos[1] = ( int ) ( ( ( x * sin ) / _KEY_DIR_2 ) + ( ( y * cos ) / _KEY_DIR_2 ) + cy );
  }

  private void spr_rotate2( int rt, int cx, int cy, int[] pos )
  {
    int sin;
    int cos;
    int x;
    int y;

    // Unlike spr_rotate, the angle is passed as given, without normalising or negating it.
    sin = sin_get( rt );
    cos = cos_get( rt );

    x = pos[0] - cx;
    y = pos[1] - cy;
    pos[0] = ( int ) ( ( ( x * cos ) / _KEY_DIR_2 ) - ( ( y * sin ) / _KEY_DIR_2 ) + cx );
    pos[1] = ( int ) ( ( ( x * sin ) / _KEY_DIR_2 ) + ( ( y * cos ) / _KEY_DIR_2 ) + cy );
  }

  private int effect_request( int efe_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2 )
  {
    return ( effect_request_sub( efe_no, x, y, z, mode, wait, size, 0, tag, tag2 ) );
  }

  private int effect_request_sub( int efe_no, int x, int y, int z, int mode, int wait, float size, int act_mode, Vector3 tag, Vector3 tag2 )
  {
    // Camera tracking fields and effect_data_num are reset on every request.
    efe_cam_idx = (-1);
    efe_cam_time = 2;
    efe_cam_idx_off_flg = false;
    shared_data.effect_data_num = 0;

    // Numbers from 5100 are link animations: act_mode 0 expands them through anime_link_tbl, and
    // other modes through anime_link_tbl2. Lower numbers become a single buffer slot with file 0
    // and pal 0.
    if ( efe_no >= 5100 )
    {
      if ( act_mode != 0 )
      {
        return ( ani_link_req2( efe_no, x, y, z, mode, wait, size, tag, tag2 ) );
      }
      else
      {
        return ( ani_link_req( efe_no, x, y, z, mode, wait, size, tag, tag2 ) );
      }
    }
    else
    {
      shared_data.effect_data_num++;
      return efe_req( 0, efe_no, x, y, z, mode, wait, 0, size, tag, tag2 );
    }
  }

  private void draw_req_effect( int mode, int z_mode )
  {
    int cnt;
    bool f;
    byte org_act_ply_obj_idx;
    GameObject org_act_ply_obj;
    string org_ply_motion_name;
    Vector3 org_act_ply_pos;

    // The actor fields are saved because slots with a non-zero act mode swap in the second set of
    // actor fields, and those must be put back after each such slot.
    org_act_ply_obj_idx = now_act_ply_obj_idx;
    org_act_ply_obj = now_act_ply_obj;
    org_ply_motion_name = now_ply_motion_name;
    org_act_ply_pos = now_act_ply_pos;

    // Occlusion culling is switched off while req_efe_idx is non-zero.
    if ( req_efe_idx != 0 )
    {
      gcam.camera.useOcclusionCulling = false;
    }
    else
    {
      gcam.camera.useOcclusionCulling = true;
    }

    // efe_req_wait_chk ends true only if at least one slot is still counting down on this call.
    gameLibWork.efe_req_wait_chk = false;

    for ( cnt = 0; cnt < 100; cnt++ )
    {
      // After release, the file number is set to -1 (below), so each slot goes to the particle
      // system once. efe_no keeps the slot filled until efe_kill frees it.
      if ( shared_data.efe_buff_data_efe_no[cnt] != -1 && efe_buff_data_efe_file_no[cnt] != -1 )
      {
        if ( efe_buff_data_mk_wait[cnt] <= 0 )
        {
          if ( efe_buff_data_act_mode[cnt] != 0 )
          {
            now_act_ply_obj_idx = now_act_ply_obj_idx2;
            now_act_ply_obj = now_act_ply_obj2;
            now_ply_motion_name = now_ply_motion_name2;
            now_act_ply_pos = now_act_ply_pos2;
          }

          f = true;

          // mode is a character index plus 1, with 0 meaning none. f is false while that
          // character's btl_req_wait_time is non-zero.
          if ( efe_buff_data_mode[cnt] > 0 && gameLibWork.btl_req_wait_time[efe_buff_data_mode[cnt] - 1] != 0 )
          {
            f = false;
          }

          // Mode 0 gives -1 and takes the party branch (rotation 180, x_vec 1); enemies use
          // rotation 0 and x_vec -1.
          if ( (int)efe_buff_data_mode[cnt] - 1 < gameLibWork.btl_ply_max )
          {
            efe_particle_set_sub( shared_data.efe_buff_data_efe_no[cnt], shared_data.efe_buff_data_x[cnt] / 100.0f, shared_data.efe_buff_data_y[cnt] / 100.0f, shared_data.efe_buff_data_z[cnt] / 100.0f, 180.0f, 1.0f, efe_buff_data_size[cnt], efe_buff_data_mk_wait[cnt] / -100.0f, efe_buff_hatudou_pos[cnt], efe_buff_target_pos[cnt], String.Empty, (int)efe_buff_data_mode[cnt], f );
          }
          else
          {
            efe_particle_set_sub( shared_data.efe_buff_data_efe_no[cnt], shared_data.efe_buff_data_x[cnt] / 100.0f, shared_data.efe_buff_data_y[cnt] / 100.0f, shared_data.efe_buff_data_z[cnt] / 100.0f, 0.0f, -1.0f, efe_buff_data_size[cnt], efe_buff_data_mk_wait[cnt] / -100.0f, efe_buff_hatudou_pos[cnt], efe_buff_target_pos[cnt], String.Empty, (int)efe_buff_data_mode[cnt], f );
          }

          if ( efe_buff_data_act_mode[cnt] != 0 )
          {
            now_act_ply_obj_idx = org_act_ply_obj_idx;
            now_act_ply_obj = org_act_ply_obj;
            now_ply_motion_name = org_ply_motion_name;
            now_act_ply_pos = org_act_ply_pos;
          }

          efe_buff_data_efe_file_no[cnt] = -1;
        }
        else
        {
          efe_buff_data_mk_wait[cnt]--;
          gameLibWork.efe_req_wait_chk = true;
        }
      }
    }

    shared_data.draw_counter = 0;
  }

  private void effect_work_init()
  {
    efe_all_reset( 0, 0 );
  }

  private void one_draw_efe_no_set( int no, int wait )
  {
    int n;

    // one_draw_efe_idx holds five (effect, wait) pairs. The first pair whose effect is -1 is
    // filled. When all five are taken, the request is dropped.
    for ( n = 0; n < 5; n++ )
    {
      if ( shared_data.one_draw_efe_idx[n * 2] == -1 )
      {
        shared_data.one_draw_efe_idx[n * 2] = (short)no;
        shared_data.one_draw_efe_idx[( n * 2 ) + 1] = (short)wait;
        break;
      }
    }
  }

  private int one_draw_efe_chk( int no, int wait )
  {
    int n;
    int ret;

    ret = 0;

    for ( n = 0; n < 5; n++ )
    {
      // Returns 1 only when both the effect and the wait match a stored pair exactly.
      if ( shared_data.one_draw_efe_idx[n * 2] == no && shared_data.one_draw_efe_idx[( n * 2 ) + 1] == wait )
      {
        ret = 1;
        break;
      }
    }

    return ret;
  }

  private void pos_mov_efe_chk( int efe_idx, int tag, int[] epos )
  {
    int n;
    int len;
    int bidx;

    // tag is a character index plus 1; 0 leaves epos as it is. The first mov_efe_tbl row for the
    // effect chooses the override type in column 1, and unknown types change nothing.
    if ( tag > 0 )
    {
      tag--;

      len = mov_efe_tbl.Length;

      for ( n = 0; n < len; n++ )
      {
        if ( mov_efe_tbl[n][0] == efe_idx )
        {
          if ( mov_efe_tbl[n][1] == 0 )
          {
            if ( tag >= gameLibWork.btl_ply_max )
            {
              // Type 0 uses the first row of the enemy's group of three areas: area 8 gives (8 -
              // 4) / 3 * 3 = 3. Party targets are not changed.
              bidx = ( gameLibWork.btl_chr_area[tag] - 4 ) / 3 * 3;
              epos[0] = (int) ( btl_mon_pos_dat[bidx + 0, 0] * 100 );
              epos[1] = (int) ( btl_mon_pos_dat[bidx + 0, 1] * 100 );
              epos[2] = (int) ( btl_mon_pos_dat[bidx + 0, 2] * 100 );
            }
          }
          else if ( mov_efe_tbl[n][1] == 1 )
          {
            if ( tag >= gameLibWork.btl_ply_max )
            {
              // Type 1 uses the position within the group: area 8 gives (8 - 4) % 3 = 1. Party
              // targets use their own btl_chr_pos_dat.
              bidx = ( gameLibWork.btl_chr_area[tag] - 4 ) % 3;
              epos[0] = (int) ( btl_mon_pos_dat[bidx, 0] * 100 );
              epos[1] = (int) ( btl_mon_pos_dat[bidx, 1] * 100 );
              epos[2] = (int) ( btl_mon_pos_dat[bidx, 2] * 100 );
            }
            else
            {
              epos[0] = (int) ( gameLibWork.btl_chr_pos_dat[tag, 0] * 100 );
              epos[1] = (int) ( gameLibWork.btl_chr_pos_dat[tag, 1] * 100 );
              epos[2] = (int) ( gameLibWork.btl_chr_pos_dat[tag, 2] * 100 );
            }
          }
          else if ( mov_efe_tbl[n][1] == 2 )
          {
            epos[0] = -530;
            epos[1] = 0;
            epos[2] = 0;
          }
          else if ( mov_efe_tbl[n][1] == 3 )
          {
            // Types 3 and 4 mirror each other: each places the effect at the opposite fixed x for
            // the other side.
            if ( tag < gameLibWork.btl_ply_max )
            {
              epos[0] = -770;
              epos[1] = 0;
              epos[2] = 0;
            }
            else
            {
              epos[0] = -350;
              epos[1] = 0;
              epos[2] = 0;
            }
          }
          else if ( mov_efe_tbl[n][1] == 4 )
          {
            if ( tag >= gameLibWork.btl_ply_max )
            {
              epos[0] = -770;
              epos[1] = 0;
              epos[2] = 0;
            }
            else
            {
              epos[0] = -350;
              epos[1] = 0;
              epos[2] = 0;
            }
          }

          break;
        }
      }
    }
  }

  private int ani_link_req( int ani_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2 )
  {
    int store;
    int n;
    int efe_no;
    int idx;
    int[] epos = new int[3];
    int org_mode;

    store = (-1);
    org_mode = mode;

    // Link numbers start at 5100, so this gives the row index.
    ani_no -= 5100;

    // efe_req resets the search start after each call. Saving it here and restoring it for each
    // entry lets every entry of the link search from the same start.
    idx = shared_data.efe_req_idx_start;

    // A row is a list of (effect, wait) pairs ended by an effect of -1.
    for ( n = 0; anime_link_tbl[ani_no][( n * 2 ) + 0] != (-1); n++ )
    {
      efe_no = anime_link_tbl[ani_no][( n * 2 ) + 0];

      // A negative effect marks a play-once entry. Its magnitude is used for the effect number and
      // for the one_draw lookup.
      if ( efe_no < 0 )
      {
        efe_no *= -1;
      }

      if ( one_draw_efe_chk( efe_no, anime_link_tbl[ani_no][( n * 2 ) + 1] ) == 0 )
      {
        if ( anime_link_tbl[ani_no][( n * 2 ) + 0] < 0 )
        {
          one_draw_efe_no_set( efe_no, anime_link_tbl[ani_no][( n * 2 ) + 1] );

          // For play-once entries, mode must be at least 1, because mode - 1 indexes
          // btl_req_wait_time.
          gameLibWork.btl_req_wait_time[mode - 1] = 0;
        }

        mode = org_mode;

        epos[0] = x;
        epos[1] = y;
        epos[2] = z;

        pos_mov_efe_chk( efe_no, mode, epos );

        // These tests use the raw table value, so a negative play-once entry never takes the
        // 0x8000 or 0x2000 branches. Entries at 0x8000 or above are placed at the current actor's
        // position and aimed at it.
        if ( anime_link_tbl[ani_no][( n * 2 ) + 0] >= 0x8000 )
        {
          efe_no = anime_link_tbl[ani_no][( n * 2 ) + 0] - 0x8000;
          Glb.Wk.game_system.efe_pos_set( gameLibWork, gameLibWork.btl_act_que_tbl[0], 0 );
          store = efe_req( 0, efe_no, gameLibWork.efe_pos[0], gameLibWork.efe_pos[1], gameLibWork.efe_pos[2], gameLibWork.btl_act_que_tbl[0] + 1, 
            ( anime_link_tbl[ani_no][( n * 2 ) + 1] + ( ( wait * 100 ) / KEY_DIR_16 ) ) * (-1), 0, size, tag, tag2 );
        }
        else if ( anime_link_tbl[ani_no][( n * 2 ) + 0] >= 0x2000 )
        {
          efe_no = anime_link_tbl[ani_no][( n * 2 ) + 0] - 0x2000;

          // Entries at 0x2000 or above are skipped when the target is the acting character.
          if ( ( mode - 1 ) != gameLibWork.btl_act_que_tbl[0] )
          {
            store = efe_req( 0, efe_no, epos[0], epos[1], epos[2], mode, 
            ( anime_link_tbl[ani_no][( n * 2 ) + 1] + ( ( wait * 100 ) / KEY_DIR_16 ) ) * (-1), 0, size, tag, tag2 );
          }
        }
        else if ( anime_link_tbl[ani_no][( n * 2 ) + 1] < 0 )
        {
          // A negative table wait becomes a countdown of its magnitude plus wait. Otherwise the
          // sum is negated and drawn at once with a particle delay.
          store = efe_req( 0, efe_no, epos[0], epos[1], epos[2], mode, anime_link_tbl[ani_no][( n * 2 ) + 1] * (-1) + wait, 0, size, tag, tag2 );
        }
        else
        {
          store = efe_req( 0, efe_no, epos[0], epos[1], epos[2], mode, 
            ( anime_link_tbl[ani_no][( n * 2 ) + 1] + ( ( wait * 100 ) / KEY_DIR_16 ) ) * (-1), 0, size, tag, tag2 );
        }
      }

      shared_data.efe_req_idx_start = (short)idx;
      shared_data.effect_data_num++;
    }

    shared_data.efe_req_idx_start = 0;
    // Returns the slot of the last request made, or -1 when every entry was skipped or failed.
    return store;
  }

  private int ani_link_req2( int ani_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2 )
  {
    int store;
    int n;
    int efe_no;
    int idx;
    int[] epos = new int[3];
    int org_mode;

    store = (-1);
    org_mode = mode;
    ani_no -= 5100;

    idx = shared_data.efe_req_idx_start;

    // Entry n reads its effect from column n*2+2, its wait from n*2+3, and its play-once key from
    // n*2+1. Column 0 is never read, and the list ends when column n*2+2 holds -1. There is no
    // 0x8000 case.
    for ( n = 0; anime_link_tbl2[ani_no][( n * 2 ) + 2] != (-1); n++ )
    {
      efe_no = anime_link_tbl2[ani_no][( n * 2 ) + 2];

      if ( efe_no < 0 )
      {
        efe_no *= -1;
      }

      if ( one_draw_efe_chk( efe_no, anime_link_tbl2[ani_no][( n * 2 ) + 1] ) == 0 )
      {
        if ( anime_link_tbl2[ani_no][( n * 2 ) + 2] < 0 )
        {
          one_draw_efe_no_set( efe_no, anime_link_tbl2[ani_no][( n * 2 ) + 1] );
          gameLibWork.btl_req_wait_time[mode - 1] = 0;
        }

        mode = org_mode;
        epos[0] = x;
        epos[1] = y;
        epos[2] = z;

        pos_mov_efe_chk( efe_no, mode, epos );

        if ( anime_link_tbl2[ani_no][( n * 2 ) + 2] >= 0x2000 )
        {
          efe_no = anime_link_tbl2[ani_no][( n * 2 ) + 2] - 0x2000;

          if ( ( mode - 1 ) != gameLibWork.btl_act_que_tbl[0] )
          {
            // The 0x2000 and positive-wait cases pass pal 1, so they draw with the second actor
            // fields. The negative-wait case passes 0.
            store = efe_req( 0, efe_no, epos[0], epos[1], epos[2], mode, 
            ( anime_link_tbl2[ani_no][( n * 2 ) + 3] + ( ( wait * 100 ) / KEY_DIR_16 ) ) * (-1), 1, size, tag, tag2 );
          }
        }
        else if ( anime_link_tbl2[ani_no][( n * 2 ) + 3] < 0 )
        {
          store = efe_req( 0, efe_no, epos[0], epos[1], epos[2], mode, anime_link_tbl2[ani_no][( n * 2 ) + 3] * (-1) + wait, 0, size, tag, tag2 );
        }
        else
        {
          store = efe_req( 0, efe_no, epos[0], epos[1], epos[2], mode, 
            ( anime_link_tbl2[ani_no][( n * 2 ) + 3] + ( ( wait * 100 ) / KEY_DIR_16 ) ) * (-1), 1, size, tag, tag2 );
        }
      }
      shared_data.efe_req_idx_start = (short)idx;
      shared_data.effect_data_num++;
    }

    shared_data.efe_req_idx_start = 0;
    return store;
  }

  private void efe_particle_set( int no, float x, float y, float z, float rot_y, float x_vec, float size, float wait, Vector3 tag, Vector3 tag2, string par_name )
  {
    // Mode 0 skips the character target lookup, and mo_flg is true.
    efe_particle_set_sub( no, x, y, z, rot_y, x_vec, size, wait, tag, tag2, par_name, 0, true );
  }

  private void efe_particle_set_sub( int no, float x, float y, float z, float rot_y, float x_vec, float size, float wait, Vector3 tag, Vector3 tag2, string par_name, int mode, bool mo_flg )
  {
    ParticleScript2 psc;
    float s1;
    float s2;
    float s3;

    req_efe_speed = 1.0f;
    req_efe_delay = wait;
    req_efe_size = 1.0f * size;

    // A positive mode picks a target character. Party members use the object index kept at
    // scr_hensu[269 + index], and enemies use cobj_data_obj from KEY_DIR_19 onward.
    if ( mode > 0 )
    {
      Glb.Wk.game_system.efe_pos_set( gameLibWork, mode - 1, 0 );
      now_tag_pos = new Vector3( (gameLibWork.efe_pos[0] / 100.0f), (gameLibWork.efe_pos[1] / 100.0f), (gameLibWork.efe_pos[2] / 100.0f) );

      if ( mode - 1 < gameLibWork.btl_ply_max )
      {
        now_tag_obj = GSYS.cobj_data_obj[0 + gameLibWork.scr_hensu[269 + ( mode - 1 )]];
      }
      else
      {
        now_tag_obj = GSYS.cobj_data_obj[KEY_DIR_19 + ( mode - 1 ) - gameLibWork.btl_ply_max];
      }
    }

    // The scene is searched by name on every call. Without an object named Particle2 this line
    // throws.
    psc = (ParticleScript2)GameObject.Find( "Particle2" ).GetComponent( "ParticleScript2" );
    s1 = tag.x;
    s2 = tag.y;
    s3 = tag.z;
    tag.x = s1;
    tag.y = s2;
    tag.z = s3;
    s1 = tag2.x;
    s2 = tag2.y;
    s3 = tag2.z;
    tag2.x = s1;
    tag2.y = s2;
    tag2.z = s3;

    // The resource path pads the number to three digits, so 7 becomes efe/ef007. All three scale
    // axes use size, and sys_save[KEY_DIR_12] is passed divided by 100.
    psc.make_particle2( "efe/ef" + String.Format( "{0:D3}", no ), x, y, z, 1.0f * size * 1f, 1.0f * 1f * size, 1.0f * 1f * size, rot_y, x_vec, tag, tag2, gameLibWork.sys_save[KEY_DIR_12] / 100.0f, par_name, mode, mo_flg );
  }

  private void _setColor( int col )
  {
    setColor( col );
  }
}
