/*
 * Resolves the hit stage of a battle action against one target character, working entirely on
 * shared state held in the GameLib instance. btl_efe_draw branches on app.btl_effect. Effect 14
 * applies the item being used, and effects 13 and 20 run the normal-attack damage loop, which
 * queues number popups through dam_draw_req and dam_draw_req_sub. Equipment bonuses are polled
 * with soubi_kouka_chk, and the local add_time grows with each queued request so that follow-up
 * popups and stat changes are staggered behind the hit. When the branch's conditions are met,
 * app.btl_pha is set to KEY_DIR_18 to leave the effect stage. jyogai_set removes a character from
 * the fight, and btl_skl_act_cha_get returns the character at the head of the action queue.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// idx is the target; indices below btl_ply_max are party members, and the rest are enemies
    /// whose enemy slot is idx minus btl_ply_max.
    /// </summary>
    void  btl_efe_draw(GameLib app, int idx ) {
        int xx, yy;
        int cha                   = 0;
        int sha                   = 0;
        int no                    = 0;
        int dam_y;
        // add_time starts at the kept attack wait and is raised after each queued popup or stat
        // change, so later requests start after earlier ones.
        int add_time              = app.keep_atk_wait;
        int snd_no,i,spd,down_per;
        // snd_freq_no stays 1 in this method, so the products that use it leave their values
        // unchanged.
        int snd_freq_no= 1;
        // Becomes true once any hit of the normal-attack loop connects; it later suppresses the
        // attack sound and can clear attack_hit_flg.
        bool bad_flg               = false;

        // Returns without drawing or applying anything when all of these hold: btlemyTime is
        // nonzero, an enemy is at the head of the action queue, the target is an enemy already at
        // zero HP, auto battle is off, and sys_save[KEY_DIR_8] is set.
        if ( app.btlemyTime != 0 && app.btl_act_que_tbl[0] >= app.btl_ply_max &&
             app.btl_chr_hp[(int)idx] <= 0 && idx >= app.btl_ply_max &&
             !app.btl_auto_flg && app.sys_save[KEY_DIR_8] != 0 )
        {
            return;
        }

        xx = app.btl_chr_down_x[idx];
        // yy is lifted by half the target's height (a height of 40 shifts it up 20 via >> 1).
        yy = app.btl_chr_down_y[idx] - (app.btl_chr_height[idx] >> 1 );
        switch ( app.btl_effect ) {
        case 14 /*MAGICEQ*/:
            // The item branch waits for btlaniTime to reach zero, so it applies only on the call
            // made after the animation ends.
            if (app.btlaniTime != 0) {
                break;
            }
            // The item is applied only when no effect buffer slot is in use (-1) or that slot's
            // efe_no is -1.
            if (app.battle_efe_idx == -1 || shared_data.efe_buff_data_efe_no[(int)app.battle_efe_idx] == -1) {
                app.attack_hit_flg              = true;
                // A target whose btl_chr_def is -1 gets only a zero popup, and none at all when
                // column 3 of the skill row is 1 or 2; the item is not applied and the stage ends.
                if (app.btl_chr_def[(int)idx] == -1) {
                    if (skill_data_tbl[(int )app.skillIdxSta][3] != 2 && skill_data_tbl[(int )app.skillIdxSta][3] != 1) {
                        dam_draw_req(app, idx, 0, 0, 10, 0);
                    }
                    app.btl_pha             = KEY_DIR_18;
                    break;
                } else if (app.btl_chr_hp[(int)idx] > 0) {
                    app.dam_draw_position = 0;
                    // A damage point of -1 with none of the 0x40480000 bits in column 2 of the
                    // item's effect row marks a non-numeric item. The else-if chain below tests
                    // column 2 bits in order and runs only the first match.
                    if (app.btl_damage_point == -1 && (item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] & 0x40480000) == 0 ){
                        app.btl_pha             = KEY_DIR_18;
                        // For a living target this bit does nothing; the same bit triggers
                        // revival_set in the dead-target branch below.
                        if ((item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] & SYS_KEY_BUTTON_OFF) != 0) {
                            ;
                        } else if ((item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] & 0x10000000) != 0) {
                            // Column 3 of the item's effect row holds the amount passed to
                            // para_all_up_set.
                            no                  = item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][3];
                            para_all_up_set(app, idx, no, 0);
                        } else if ((item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] & 0x00200000) != 0) {
                            // Bit 4 of btl_chr_flg2 and stat bit 0x4000 are toggled together. The
                            // first use sets both and starts a stat counter; a later use clears
                            // both and resets the position only when fly_down_chk returns nonzero,
                            // and otherwise shows a zero popup.
                            if ((app.btl_chr_flg2[(int)idx] & 4) == 0) {
                                app.btl_chr_flg2[(int)idx]  |= 4;
                                app.btl_chr_stat[(int)idx] |= 0x00004000;
                                stat_counter_set(app, idx, KEY_DIR_17, 5, 5);
                            } else if (fly_down_chk(app, idx) != 0) {
                                btl_fuyuu_pos_reset(app, idx);
                                app.btl_chr_flg2[(int)idx]  &= ~4;
                                app.btl_chr_stat[(int)idx]  &= ~0x00004000;
                            } else {
                                dam_draw_req(app, idx, 0, 0, 10, 0);
                            }
                            app.btl_pha             = KEY_DIR_18;
                        } else if ((item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] & 0x00010000) != 0) {
                            // Column 3 is added to rare_percentage_up, which is capped at 100; 90
                            // plus 25 gives 115, which is clamped to 100.
                            app.rare_percentage_up  +=  (short)( item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][3]);
                            if (app.rare_percentage_up > 100) {
                                app.rare_percentage_up  = 100;
                            }
                            btl_target_reset(app);
                        } else if ((item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] & 128 /*0x00000080*/) != 0) {
                            kyoutuu_stat_set(app, idx, KEY_DIR_2, (int)0, (int)item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][3], 0, 1);
                        } else if ((item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] & SYS_KEY_BUTTON_ON) != 0) {
                            kyoutuu_stat_set(app, idx, 8, (int)0, (int)item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][3], 0, 1);
                        } else if ((item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] & USER_KEY_BUTTON_MAX) != 0) {
                            // The 0x42000000 bits are cleared only if one is set. A party member
                            // returns to its wait motion, while an enemy is scaled back to its
                            // kept scale as a percentage (a kept scale of 1.2 is requested as
                            // 120).
                            if ((app.btl_chr_flg2[idx] & (int)0x42000000) != 0) {
                                app.btl_chr_flg2[idx]   &= ~(int)0x42000000;
                                if (idx < app.btl_ply_max) {
                                    btl_chr_wait_motion_reset(app, idx);
                                } else {
                                    btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 100.0f), KEY_DIR_16, 10 );
                                }
                            }
                        } else if ((item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] & KEY_DIR_18) != 0) {
                            btl_cure_suijaku(app, idx);
                        } else if ((item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] & 2048 /*0x800*/) != 0) {
                            // Column 3 selects the bonus (0 EXP, 1 SP, 2 gold) and column 4 gives
                            // the amount. EXP and gold are capped at 9999999 and SP at 99. Any
                            // other column 3 value adds nothing, but the target is still reset.
                            if (item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][3] == 0) {
                                app.btl_get_exp_bonus       += item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][4];
                                if (app.btl_get_exp_bonus > 9999999) {
                                    app.btl_get_exp_bonus        = 9999999;
                                }
                                btl_msg_log_set2(app, "ボーナスＥＸＰが増加した！" ,KEY_DIR_14);
                            } else if (item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][3] == 1) {
                                app.btl_get_skill_point_bonus  += item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][4];
                                if (app.btl_get_skill_point_bonus >= 99) {
                                    app.btl_get_skill_point_bonus   = 99;
                                }
                                btl_msg_log_set2(app, "ボーナスＳＰが増加した！" ,KEY_DIR_14);
                            } else if (item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][3] == 2) {
                                app.btl_get_gold_bonus      += item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][4];
                                if (app.btl_get_gold_bonus > 9999999) {
                                    app.btl_get_gold_bonus        = 9999999;
                                }
                                btl_msg_log_set2(app, "ボーナスＧＯＬＤが増加した！" ,KEY_DIR_14);
                            }
                            btl_target_reset(app);
                        } else {
                            // For the fallback case, column 3 is passed to btl_statu_reset.
                            btl_statu_reset(app, (int)idx, item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][3]);
                        }
                        // Clears bit 0x10000000 on the character at the head of the action queue
                        // once a non-numeric item has been applied.
                        app.btl_chr_flg[(int)app.btl_act_que_tbl[(int)0]]  &= ~0x10000000;
                    } else {
                        // Bit 2 with bit 1 shows two popups. The first is an amount taken from row
                        // 0 of item_heal_hmp_add_tbl, indexed by item_dat_tbl column 2 minus 14 (a
                        // value of 16 reads entry 2). The second shows btl_damage_point on the
                        // other channel, delayed by 8.
                        if ((item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] & 2)  != 0 ) {
                            if ((item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] & 1) != 0) {
                                dam_draw_req(app, idx, (item_heal_hmp_add_tbl[0][(item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][(int)2]-14)])*snd_freq_no,  0, 10, 0);
                                // The position is reset between the two requests so that both
                                // popups start from the same slot.
                                app.dam_draw_position   = 0;
                                dam_draw_req(app, idx, ((int)app.btl_damage_point*snd_freq_no),  1, KEY_DIR_6, 8);
                            } else {
                                dam_draw_req(app, (int)idx, (int)app.btl_damage_point*snd_freq_no,  1, KEY_DIR_6, 0);
                            }
                        } else if ((item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] & 0x20000000) != 0) {
                            dam_draw_req(app, (int)idx, (int)app.btl_damage_point,  (int)KEY_DIR_13, KEY_DIR_6, 0);
                        } else if ((item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] & 0x40080000) != 0) {
                            // Max HP and SP are restored from their kept values. HP max is doubled
                            // when the KEY_DIR_18 bit of btl_chr_flg is set and then capped at
                            // 9999 (a kept 6000 becomes 12000, which is clamped to 9999). The full
                            // maximums are then shown as popups.
                            app.btl_chr_hp_max[(int)idx]    = (int)app.btl_chr_hp_max_kp[(int)idx];
                            app.btl_chr_sp_max[(int)idx]    = (int)app.btl_chr_sp_max_kp[(int)idx];
                            if ( (app.btl_chr_flg[idx] & KEY_DIR_18) != 0) {
                                app.btl_chr_hp_max[idx] *= 2;
                                if (app.btl_chr_hp_max[idx] > 9999) {
                                    app.btl_chr_hp_max[idx] = 9999;
                                }
                            }
                            dam_draw_req(app, (int)idx, (int)app.btl_chr_hp_max[(int)idx],  0, 10, 0);
                            app.dam_draw_position   = 0;
                            dam_draw_req(app, (int)idx, (int)app.btl_chr_sp_max[(int)idx],  1, KEY_DIR_6, 8);
                            btl_cure_suijaku(app, (int)idx);
                            // 40704 is the mask passed to btl_statu_reset for the full restore.
                            btl_statu_reset(app, (int)idx, 40704);
                            if (( app.btl_chr_flg2[(int)idx] & 0x42000000 ) != 0) {
                                app.btl_chr_flg2[(int)idx] &= ~(int)0x42000000;
                                if (idx < app.btl_ply_max) {
                                    btl_chr_wait_motion_reset(app, idx);
                                } else {
                                    btl_chr_scale_req_set(app, (int)idx, (int)(app.btl_chr_scale_kp[idx,0]*100.0f), KEY_DIR_16, 10);
                                }
                            }
                            // Bit 0x80000 additionally removes bad statuses through bad_stat_del.
                            if ((item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] & 524288 /*0x00080000*/) != 0) {
                                bad_stat_del(app, idx);
                            }
                        } else {
                            dam_draw_req(app, (int)idx, (int)app.btl_damage_point * snd_freq_no, 0, KEY_DIR_6, 0);
                        }
                        app.btl_pha             = KEY_DIR_18;
                    }
                } else if ((item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] & SYS_KEY_BUTTON_OFF) != 0) {
                    no                      = item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][3];
                    revival_set(app, idx, no);
                    app.btl_pha                        = KEY_DIR_18;
                    btl_msg_log_clear(app);
                    app.btl_chr_flg[(int)app.btl_act_que_tbl[(int)0]]  &= ~0x10000000;
                } else if ((item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] & 0x40080000) != 0) {
                    // The full-restore bits on a dead target revive it with 100 and then show the
                    // SP maximum as a popup.
                    revival_set(app, idx, (int)( 100));
                    dam_draw_req(app, (int)idx, (int)app.btl_chr_sp_max[(int)idx],  1, KEY_DIR_6, 8);
                } else {
                    // Any other item used on a dead target ends the stage with no effect.
                    app.btl_pha             = KEY_DIR_18;
                }
            }
            break;
        case 13 /*NORATK*/:
        case (int)20 /*CARD_NORATK*/:
            // cha is the attacker and sha is the defender.
            cha                 = app.btl_act_que_tbl[(int)0];
            sha                 = idx;
            // During a counter (other_flg bit 8) the roles swap: the previous Attack_Target
            // attacks the queue head. The counter proceeds only if that character is
            // btl_counter_use_idx.
            if ( (app.other_flg & 0x00000008) != 0 ) {
                cha                 = app.Attack_Target;
                sha                 = app.btl_act_que_tbl[(int)0];
                if (cha != app.btl_counter_use_idx)
                {
                    break;
                }
            }
            // The SYS_KEY_BUTTON_OFF flag is cleared on each call. It is set again when a hit is
            // being drawn and a critical is flagged; for a party attacker this also consumes
            // atk_critical_flg.
            app.other_flg &= ~SYS_KEY_BUTTON_OFF;
            if (app.atk_hit_draw_flg || app.atk_hit_draw_flg2 || (cha >= app.btl_ply_max && app.btlaniTime == 6)) {
                if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0 || app.nor_atk_cri_flg[sha] == true) {
                    app.other_flg |= SYS_KEY_BUTTON_OFF;
                    if (cha < app.btl_ply_max && app.atk_critical_flg == true) {
                        app.atk_critical_flg    = false;
                    }
                }
            }

            // The damage loop runs once the animation timer reaches zero, or early while
            // atk_hit_draw_flg2 is set.
            if (app.btlaniTime == 0 || app.atk_hit_draw_flg2 == true) {
                int nor_max             = (int)app.nor_atk_num;
                int num;
                int jyotai_hen          = 0;
                int hp_per              = 0;
                int bad_num             = KEY_DIR_19;

                // Equipment effect 7 replaces nor_atk_num with 2, and only the first matching
                // btl_chr_flg3 bit then adds 1, 2 or 3 hits. Effect 7 together with 0x100000 gives
                // 4 hits.
                if (soubi_kouka_chk(app, cha, 7) != 0) {
                    nor_max     = 2;
                }

                if ((app.btl_chr_flg3[(int )cha] & SYS_KEY_BUTTON_OFF) != 0) {
                    nor_max += 1;
                } else if ((app.btl_chr_flg3[(int )cha] & 0x00100000) != 0) {
                    nor_max += 2;
                } else if ((app.btl_chr_flg3[(int )cha] & 0x00200000) != 0) {
                    nor_max += 3;
                }

                for (num = 0; num < nor_max; num++) {
                    // Each hit starts from btl_damage_get. A miss, or a defender with any bit of
                    // 0x01080000 set, deals 0; a connecting hit deals at least 1.
                    app.btl_damage_point    = btl_damage_get(app, cha, sha, 0);
                    app.atk_dam_late        = 1;
                    if (app.nor_atk_hit_flg[(int)sha] != true || (app.btl_chr_flg[(int)sha] & 0x01080000) != 0) {
                        app.btl_damage_point     = 0;
                    } else {
                        bad_flg               = true;
                        if (app.btl_damage_point <= 0) {
                            app.btl_damage_point     = 1;
                        }
                    }

                    // Damage above 1 is adjusted by nor_atk_dam_chk_chk, and a miss or protected
                    // defender is then passed through damage_counter_stop.
                    if (app.btl_damage_point > 1) {
                        app.btl_damage_point     = nor_atk_dam_chk_chk(app, cha, sha, (int)app.btl_damage_point);
                        if (app.nor_atk_hit_flg[(int)sha] != true || (app.btl_chr_flg[(int)sha] & 0x01080000) != 0) {
                            app.btl_damage_point     = damage_counter_stop(app, app.btl_damage_point, 0);
                        }
                    }

                    // dam_non_hendou marks damage that came from the random roll below.
                    app.dam_non_hendou          = false;
                    if (app.btl_damage_point >= 1) {
                        if (app.btl_chr_def[sha] != -1) {
                            // Equipment effect 93 replaces the damage with a roll from a fresh
                            // srnd for each test. With a 5% chance, the damage becomes a
                            // KEY_DIR_11-in-100 chance of 1..999999, otherwise 1..499999.
                            // Otherwise it is a KEY_DIR_11-in-100 chance of 1..99999, otherwise
                            // 1..9999, because srnd % n + 1 lies between 1 and n.
                            jyotai_hen              =  soubi_kouka_chk(app, cha, 93);
                            if (jyotai_hen != 0) {
                                if ((srnd(app) % 100) < 5) {
                                    if ((srnd(app) % 100) < KEY_DIR_11) {
                                        app.btl_damage_point    = srnd(app) % 999999 + 1;
                                    } else {
                                        app.btl_damage_point    = srnd(app) % (499999 ) + 1;
                                    }
                                } else if ((srnd(app) % 100) < KEY_DIR_11) {
                                    app.btl_damage_point    = srnd(app) % ((99999 ) ) + 1;
                                } else {
                                    app.btl_damage_point    = srnd(app) % ((9999 )  ) + 1;
                                }
                                app.dam_non_hendou      = true;
                            }
                        }

                        // Equipment effect 10 sets a fixed damage that overrides even the random
                        // roll and clears dam_non_hendou.
                        jyotai_hen              =  soubi_kouka_chk(app, cha, 10);
                        if (jyotai_hen != 0) {
                            app.btl_damage_point                = jyotai_hen;
                            app.dam_non_hendou                  = false;
                        }

                        // The attacker's KEY_DIR_25 value is a percent chance to turn the damage
                        // negative; failing that, the defender's KEY_DIR_ANA_ALL4 effect negates
                        // it. Both paths log the name of item_nam_tbl[kouka_hatudou_soubi].
                        if (app.btl_damage_point >= 1 && (srnd(app) % 100) < soubi_kouka_chk(app, cha, KEY_DIR_25)) {
                            app.btl_damage_point                = app.btl_damage_point * -1;
                            btl_msg_log_set2(app, item_nam_tbl[(int)app.kouka_hatudou_soubi] + "の効果でダメージが回復になってしまった…" ,KEY_DIR_14);
                        } else if (soubi_kouka_chk(app, sha, KEY_DIR_ANA_ALL4) != 0) {
                            app.btl_damage_point                = app.btl_damage_point * -1;
                            btl_msg_log_set2(app, item_nam_tbl[(int)app.kouka_hatudou_soubi] + "の効果でダメージが回復になった" ,KEY_DIR_14);
                        }
                    }
                    // spd is 2 for a normal hit. A critical shakes the screen, uses spd 6, and
                    // pushes add_time back by 8.
                    spd             =  2;
                    if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0 || app.nor_atk_cri_flg[(int)sha] == true) {
                        vib_time_set(app, (int)3);
                        spd             = 6;
                        add_time        += 8;
                    }
                    // Only positive damage takes this path; zero and negated damage go to the else
                    // branch below.
                    if (app.btl_damage_point >= 1) {
                        bool death_flg          = false;
                        if ((srnd(app) % 100) < hp_per && num == 0) {
                            if (app.btl_esc_flg || sha < app.btl_ply_max) {
                                if (app.btl_chr_def[sha] != -1) {
                                    btl_death_set(app, sha, 0);
                                    btl_msg_log_set(app, "武器の気絶効果が発動した！" , "" ,KEY_DIR_14);
                                    bad_num                 = 0;
                                    death_flg               = true;
                                }
                            }
                        }
                        // A party member's critical (spd 6) with btl_jinkei_type KEY_DIR_24 kills
                        // the defender outright. bad_num drops to 0 so that the later status roll
                        // cannot fire.
                        if (!death_flg && spd == 6 && cha < app.btl_ply_max && app.btl_jinkei_type == KEY_DIR_24) {
                            btl_death_set(app, sha, 0);
                            btl_msg_log_set(app, "チーム効果の即死が発動！" , "" ,KEY_DIR_14);
                            bad_num                 = 0;
                        } else if (!death_flg) {
                            // Equipment effect 81 routes the hit through plu_hit_dam_set with the
                            // effect value as a threshold. Damage not above that value is zeroed
                            // unless it came from the random roll.
                            jyotai_hen              = soubi_kouka_chk(app, cha, 81);
                            if (jyotai_hen != 0) {
                                if (app.btl_damage_point > jyotai_hen || app.dam_non_hendou == true) {
                                    plu_hit_dam_set(app, sha, app.btl_damage_point, add_time, jyotai_hen, 1, cha, spd);
                                } else {
                                    app.btl_damage_point        = 0;
                                    plu_hit_dam_set(app, sha, app.btl_damage_point, add_time, jyotai_hen, 1, cha, spd);
                                }
                            } else {
                                // dam_draw_req_sub takes the damage as a negative amount and
                                // returns a value whose sign is flipped back. Enemy attackers get
                                // an extra KEY_DIR_1 delay. all_damage_point keeps the last hit
                                // for the drain effects, and a nonzero hit adds to the combo.
                                if (cha < app.btl_ply_max) {
                                    app.btl_damage_point        = dam_draw_req_sub(app, sha, (int)app.btl_damage_point * -1, add_time, spd);
                                } else {
                                    app.btl_damage_point        = dam_draw_req_sub(app, sha, (int)app.btl_damage_point * -1, add_time + KEY_DIR_1, spd);
                                }
                                add_time                    += 5;
                                app.btl_damage_point        = app.btl_damage_point * -1;
                                app.all_damage_point                = app.btl_damage_point;
                                if (app.btl_damage_point != 0) {
                                    skl_combo_num_add(app, cha);
                                }
                            }
                            no                      = app.btl_damage_point;
                            app.btl_damage_point        = no;
                            // dam_draw_position cycles through 0..6 so that successive hits offset
                            // their popups; 6 plus 1 wraps to 0.
                            app.dam_draw_position       += 1;
                            if (app.dam_draw_position >= 7) {
                                app.dam_draw_position       = 0;
                            }
                        }

                        // On-hit equipment effects run only when btl_com_dat is 1 and the last hit
                        // dealt nonzero damage.
                        if (app.btl_com_dat == 1 && app.all_damage_point != 0) {
                            jyotai_hen              = soubi_kouka_chk(app, cha, KEY_DIR_ASTER);
                            if (jyotai_hen != 0) {
                                // The combo bonus is srnd % 95 + 5, which gives 5..99. Both combo
                                // counters are capped at 999.
                                no                      = (srnd(app) % (100-5)) + 5;
                                app.skl_combo_draw_num_sub  += (short)no;
                                app.skl_combo_num           += (short)no;
                                if (app.skl_combo_num >  999) {
                                    app.skl_combo_num           = 999;
                                }
                                if (app.skl_combo_draw_num_sub >= 999) {
                                    app.skl_combo_draw_num_sub  = 999;
                                }
                                btl_msg_log_set2(app, item_nam_tbl[(int)app.kouka_hatudou_soubi] + "の効果でコンボ数が増加！" ,KEY_DIR_11);
                                app.attack_hit_flg              = true;
                                app.skl_combo_num_flg           = true;
                            }

                            if (app.btl_chr_def[sha] != -1) {
                                // down_per is -50, or -25 against an enemy when btl_esc_flg is
                                // false; it is passed to every para_chg_dat_set call on the
                                // defender.
                                down_per        =  -50;
                                if (!app.btl_esc_flg && sha >= app.btl_ply_max) {
                                    down_per                = -25;
                                }

                                jyotai_hen              = soubi_kouka_chk(app, cha, 95);
                                if (jyotai_hen != 0) {
                                    para_all_down_set(app, sha, jyotai_hen, 100, add_time + 1, 0);
                                    add_time                    += KEY_DIR_10;
                                }

                                jyotai_hen              = soubi_kouka_chk(app, cha, KEY_DIR_22);
                                // Effect KEY_DIR_22 applies only to enemies whose btl_mst_zoku
                                // entry is 0.
                                if (jyotai_hen != 0 && sha >= app.btl_ply_max && app.btl_mst_zoku[( sha - app.btl_ply_max )] == 0) {
                                    para_chg_dat_set(app, sha, ((int)jyotai_hen * -1), add_time + 1, 4, 5, 8, KEY_DIR_1, down_per, 1);
                                    para_chg_dat_set(app, sha, ((int)jyotai_hen * -1), add_time + 8, 6, 5, 8, KEY_DIR_3, down_per, 1);
                                    add_time                    += KEY_DIR_2;
                                }

                                jyotai_hen              = soubi_kouka_chk(app, cha, KEY_DIR_24);
                                if (jyotai_hen != 0) {
                                    para_chg_dat_set(app, sha, ((int)jyotai_hen * -1), add_time + 1, 5, 5, 8, KEY_DIR_2, down_per, 1);
                                    para_chg_dat_set(app, sha, ((int)jyotai_hen * -1), add_time + 8, 7, 5, 8, KEY_DIR_4, down_per, 1);
                                    add_time                    += KEY_DIR_2;
                                }

                                jyotai_hen              = soubi_kouka_chk(app, cha, KEY_DIR_31);
                                if (jyotai_hen != 0) {
                                    para_chg_dat_set(app, sha, ((int)jyotai_hen * -1), add_time + 1, 6, 5, 8, KEY_DIR_3, down_per, 1);
                                    add_time                    += 8;
                                }

                                jyotai_hen              = soubi_kouka_chk(app, cha, KEY_DIR_27);
                                if (jyotai_hen != 0) {
                                    // Effect KEY_DIR_27 raises the attacker's own values with a
                                    // positive amount and 50 in place of down_per.
                                    para_chg_dat_set(app, cha, (int)jyotai_hen, add_time + 1, 1, 5, 8, KEY_DIR_SC_UP, 50, 1);
                                    para_chg_dat_set(app, cha, (int)jyotai_hen, add_time + 8, 2, 5, 8, KEY_DIR_SC_DN, 50, 1);
                                    add_time                    += KEY_DIR_2;
                                }

                                // Effects 102 to 105 each apply a status to the defender through
                                // kyoutuu_stat_set, with the effect value as its strength.
                                jyotai_hen              = soubi_kouka_chk(app, cha, 102);
                                if (jyotai_hen != 0) {
                                    kyoutuu_stat_set(app, sha, 10, 0, jyotai_hen,  0, 0);
                                }

                                jyotai_hen              = soubi_kouka_chk(app, cha, 103);
                                if (jyotai_hen != 0) {
                                    kyoutuu_stat_set(app, sha, 9, 0, jyotai_hen,  0, 0);
                                }

                                jyotai_hen              = soubi_kouka_chk(app, cha, 104);
                                if (jyotai_hen != 0) {
                                    kyoutuu_stat_set(app, sha, KEY_DIR_1, 0, jyotai_hen,  0, 0);
                                }

                                jyotai_hen              = soubi_kouka_chk(app, cha, 105);
                                if (jyotai_hen != 0) {
                                    kyoutuu_stat_set(app, sha, KEY_DIR_SC_UP, 0, jyotai_hen,  0, 0);
                                }
                            }

                            // Effects 3 (HP) and 9 (SP) drain a percentage of the last hit, with a
                            // minimum of 1; 15% of 250 gives 37 after integer division. Each popup
                            // is delayed by add_time + 1 + num * 9.
                            jyotai_hen              = soubi_kouka_chk(app, cha, 3);
                            if (jyotai_hen != 0) {
                                hp_per                  = (int)(jyotai_hen * app.all_damage_point / 100);
                                if (hp_per <= 0) {
                                    hp_per              = 1;
                                }
                                dam_draw_req(app, cha,  hp_per,  0, 14, add_time + 1 + num * 9);
                                add_time                += 9;
                            }

                            jyotai_hen              = soubi_kouka_chk(app, cha, 9);
                            if (jyotai_hen != 0) {
                                hp_per                  = (int)(jyotai_hen * app.all_damage_point / 100);
                                if (hp_per <= 0) {
                                    hp_per              = 1;
                                }

                                dam_draw_req(app, cha,  hp_per,  1, 14, add_time + 1 + num * 9);
                                add_time                += 9;
                            }

                            // Effects KEY_DIR_11 and 97 restore a percentage of the attacker's max
                            // HP and SP; 10% of 3000 gives 300.
                            jyotai_hen              = soubi_kouka_chk(app, cha, KEY_DIR_11);
                            if (jyotai_hen != 0) {
                                dam_draw_req(app, cha,  app.btl_chr_hp_max[cha]*jyotai_hen/100,  0, 14, add_time + 1 + num * 9);
                            }

                            jyotai_hen              = soubi_kouka_chk(app, cha, 97);
                            if (jyotai_hen != 0) {
                                dam_draw_req(app, cha,  app.btl_chr_sp_max[cha]*jyotai_hen/100,  1, 14, add_time + 1 + num * 9);
                            }

                            // Effect 14 pushes the defender back in the action order, except for
                            // enemies numbered 999 or 213.
                            jyotai_hen              = soubi_kouka_chk(app, cha, 14);
                            if (jyotai_hen != 0) {
                                if (sha < app.btl_ply_max || ( app.btl_emy_no[sha - app.btl_ply_max] != 999 &&
                                                               app.btl_emy_no[sha - app.btl_ply_max] != 999 &&
                                                               app.btl_emy_no[sha - app.btl_ply_max] != 999 &&
                                                               app.btl_emy_no[sha - app.btl_ply_max] != 213)) {
                                    // The delay is btl_act_stn_time * KEY_DIR_6 * value / 100,
                                    // halved for enemies outside escape battles. The counter is
                                    // capped at btl_act_stn_time * KEY_DIR_6.
                                    no                              = (int)app.btl_act_stn_time * KEY_DIR_6 * soubi_kouka_chk(app, cha, 14) / 100;
                                    if (sha >= app.btl_ply_max && !app.btl_esc_flg) {
                                        no                              /= 2;
                                    }

                                    app.btl_act_que_time_cnt[(int)sha] += no;
                                    if (app.btl_act_que_time_cnt[(int)sha] >= app.btl_act_stn_time * KEY_DIR_6) {
                                        app.btl_act_que_time_cnt[sha]  = (int)app.btl_act_stn_time * KEY_DIR_6;
                                    }
                                    if (sha < app.btl_ply_max) {
                                        btl_msg_log_set(app, "行動順番が遅れてしまった…" , "" ,KEY_DIR_16);
                                    } else {
                                        btl_msg_log_set(app, "行動順番を遅らせた" , "" ,KEY_DIR_16);
                                    }
                                }
                            }

                            // bad_num is a percent chance, starting at KEY_DIR_19, to apply effect
                            // KEY_DIR_26. That effect sets a countdown through dcount_dat_set and
                            // plays effect 245 at efe_pos, provided the defender lacks flag
                            // 0x04000000.
                            if (srnd(app) % 100 < bad_num) {
                                if (app.btl_esc_flg || sha < app.btl_ply_max) {
                                    if ( (app.btl_chr_flg[sha] & 0x04000000) == 0) {
                                        jyotai_hen              = soubi_kouka_chk(app, cha, KEY_DIR_26);
                                        if (jyotai_hen != 0) {
                                            dcount_dat_set(app, sha, jyotai_hen, 0);
                                            effect_request(245, (int)app.efe_pos[0], (int)app.efe_pos[1],
                                                (int)app.efe_pos[2], sha + 1, 0, (btl_efe_size_get(app, sha)),
                                                new Vector3(0, 0, 0), new Vector3(0, 0, 0)   );
                                        }
                                    }
                                }
                            }
                        }
                    } else {
                        // Zero or negated damage is still shown through dam_draw_req_sub, but it
                        // skips the combo and on-hit effects.
                        if (cha < app.btl_ply_max) {
                            app.btl_damage_point        = dam_draw_req_sub(app, sha, (int)app.btl_damage_point * -1, add_time, spd);
                        } else {
                            app.btl_damage_point        = dam_draw_req_sub(app, sha, (int)app.btl_damage_point * -1, add_time + KEY_DIR_1, spd);
                        }

                        add_time                    += 5;
                        app.btl_damage_point        = app.btl_damage_point * -1;
                        app.all_damage_point                = app.btl_damage_point;
                    }

                    // Between hits, atk_hit_chk rerolls whether the next hit lands and stores the
                    // result per defender; this is not done after the last hit.
                    if ((num + 1) < nor_max) {
                        atk_hit_chk(app, cha, sha, 1);
                        app.nor_atk_hit_flg[sha]   = app.attack_hit_flg;
                    }
                }

                // If the defender survives and a party member landed a hit on it, attack_hit_flg
                // is cleared. The popup position is reset in either case.
                if (app.btl_chr_hp[sha] > 0) {
                    if ( bad_flg == true &&  app.btl_chr_def[sha] != -1 &&  cha < app.btl_ply_max) {
                        app.attack_hit_flg                  = false;
                    }
                    app.dam_draw_position               = 0;
                }

                // When the loop ran before the animation ended, the position is set to 1 and the
                // hit is rerolled for the following call.
                if (app.btlaniTime != 0) {
                    app.dam_draw_position               = 1;
                    atk_hit_chk(app, cha, sha, 1);
                    app.nor_atk_hit_flg[(int)sha]      = app.attack_hit_flg;
                }
                // Records the defender, and for an enemy also stores its enemy slot in selUse.
                app.Attack_Target          = (short)sha;
                if (sha >= app.btl_ply_max) {
                    app.selUse         = (int) (sha - app.btl_ply_max);
                }
            }
            if (app.btl_effect == 13 /*NORATK*/) {
                // For effect 13, the KEY_DIR_5 sound plays only when no hit connected on this
                // call.
                if (bad_flg != true && (app.atk_hit_draw_flg || app.atk_hit_draw_flg2 || app.btlaniTime == 0)) {
                    snd_req_sub(app, KEY_DIR_5, 1);
                }
            }
            if (app.btlaniTime == 0) {
                // For a card attack at animation end, a landed hit sets dam_ani_time to 4 and
                // otherwise plays the miss sound; both cases end the stage.
                if (app.btl_effect != 13 /*NORATK*/) {
                    if (app.nor_atk_hit_flg[(int)sha] == true) {
                        app.dam_ani_time              = 4;
                    } else {
                        snd_req_sub(app, KEY_DIR_5, 1);
                    }
                }
                app.btl_pha                = KEY_DIR_18;
            }
            break;
        }
    }

    /// <summary>
    /// Knocks character idx out of the battle by zeroing its HP and removing it from the action
    /// queue. It increments the death counts and, for an enemy, removes its area data and reduces
    /// btl_mst_max.
    /// </summary>
    void  jyogai_set(GameLib app,  int idx ) {
        // Both the displayed HP and the write-back HP are set to zero so they stay in step.
        app.btl_chr_hp[(int)idx]            = app.btl_chr_hp_write[(int)idx] = 0;
        btl_que_chr_del(app, idx);                                  /* 死亡キャラ情報削除 */
        app.btl_chr_death               += 1;
        if (idx < app.btl_ply_max) {
            app.btl_ply_death += 1;
        } else {
            area_data_del(app, idx);
            app.btl_mst_max             -= 1;
        }
        // Clears the listed action and status bits in btl_chr_flg and btl_chr_flg2 so that none of
        // them carry over.
        app.btl_chr_flg[idx]                 &= ~(0x10000000 | 0x00200000 | 0x00040000 | 0x00010000 | 0x00008000 | 0x00000800 | 0x00000400 | 0x00000200 | 0x00000100 | 0x00000080 | 0x00000040 | 0x00000020 | 0x00000010 | 0x00000004 | 0x00000001);
        app.btl_chr_flg[idx]                 &= ~(unchecked((int)0x80000000) | 0x40000000 | 0x02000000 | 0x00400000 | 0x00004000 | 0x00002000);
        app.btl_chr_flg2[idx]                &= ~(0x00100000 | 0x00004000 | 0x00000800 | 0x00000100);
        // Bit 0x00080000 is part of the 0x01080000 mask that the attack loop tests, so later
        // normal attacks on this character deal 0.
        app.btl_chr_flg[idx]                 |= 0x00080000;
        app.bcombo_ply_flg                  = false;
        // The message wording depends on whether the character at the head of the action queue is
        // a party member.
        if (app.btl_act_que_tbl[(int)0] < app.btl_ply_max) {
            btl_msg_log_set2(app, "弾き飛ばした！" ,KEY_DIR_16);
        } else {
            btl_msg_log_set2(app, "弾き飛ばされた！" ,KEY_DIR_16);
        }
        // Collapses the x scale of scale slot KEY_DIR_19 + idx - btl_ply_max to 0 while keeping
        // its y and z scale.
        M_postScale(KEY_DIR_19 + idx - app.btl_ply_max, 0.0f, app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
    }

    /// <summary>
    /// Returns slot 0 of the action queue, the same character that the attack branch uses as its
    /// attacker.
    /// </summary>
    int btl_skl_act_cha_get(GameLib app) {
        int idx                     =  app.btl_act_que_tbl[(int )0];
        return idx;
    }
}
