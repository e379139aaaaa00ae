/*
 * Holds the working state of the nested GameLib class as a flat set of public instance fields; the
 * code here declares fields only, with no methods or logic. Because both gameSystem and GameLib
 * are partial, any other member of those classes, and any code holding a GameLib reference, can
 * read and write these fields directly. Nothing here guards or orders that access, so all such
 * code shares the same values on one instance. Apart from memo_dialog_str and light_obj, no field
 * has an initializer, so each holds its C# default (0, false, null, '\0' or an all-zero struct)
 * until something assigns it. Widths range from sbyte to long, which fixes each field's range and
 * wrap-around behaviour.
 */
using UnityEngine;

public partial class gameSystem {
	
	public partial class GameLib{
		/// <summary>
		/// An sbyte holds -128 to 127. Arithmetic on it is done in int, so writing a result back
		/// needs an explicit (sbyte) cast, and that cast keeps only the low 8 bits: (sbyte)(127 +
		/// 1) gives -128.
		/// </summary>
		public sbyte lock_flg;
		/// <summary>
		/// Like every string field in this class, it starts as null rather than as any string, so
		/// reading Length or calling an instance method on it before it is assigned throws
		/// NullReferenceException.
		/// </summary>
		public string num_str_buff;
		/// <summary>
		/// A short holds -32768 to 32767. In C#'s default unchecked context, (short)(32767 + 1)
		/// becomes -32768 with no exception, so counters of this width wrap silently if they run
		/// long enough.
		/// </summary>
		public short next_not_flip_cnt;
		
		public string str_buff;
		/// <summary>
		/// The fields from key through joy_mem are 64-bit. If bits are tested or set on them, the
		/// literal must be long: 1L &lt;&lt; 40 sets bit 40, while 1 &lt;&lt; 40 is an int shift
		/// whose count is masked to 40 &amp; 31 = 8.
		/// </summary>
		public long key;
		public long joy_chk;
		public long joy_memo;
		public long joyCnt;
		public long joyCntPad;
		public long joyCntPadCnt;
		public long joyPad;
		public long joySripKey;
		public long joy_mem;
		
		/// <summary>
		/// _not_key_cnt is an int while _joyOld below is a long, so copying _joyOld into it needs
		/// an explicit cast that drops the upper 32 bits.
		/// </summary>
		public int _not_key_cnt;
		public long _joyOld;
		
		public int fontHeight;
		public int fonty;
		public int endFlg;
		public int _cur_before;
		public int menu_one_select_cnt;
		public int _offwidth;
		public int _offheight;
		
		public int bold_flg;
		public int bold_col;
		public int bold_flg_type;
		
		/// <summary>
		/// width and height start at 0. Any integer division by either one before it is assigned
		/// throws DivideByZeroException; float division gives Infinity or NaN instead.
		/// </summary>
		public int width;
		public int height;
		public int _sensor_pause_flg;
		public int _pause_flg;
		/// <summary>
		/// srnd_num and srnd2_num are 64-bit, so multiplying or adding on them wraps at
		/// 9223372036854775807 rather than at int's 2147483647 in the default unchecked context.
		/// </summary>
		public long srnd_num;
		public long srnd2_num;
		public int vib_cnt;
		
		/// <summary>
		/// A byte holds 0 to 255. Decrementing 0 and casting back gives 255, and (byte)(255 + 1)
		/// gives 0.
		/// </summary>
		public byte game_end_flg;
		public byte end_idx;

		public int scr_msg_draw_chk;
		public int scr_msg_record;
		public string keep_scr_name;
		/// <summary>
		/// scr_keep_msg_idx and scr_keep_msg_idx2 are shorts, while the scr_msg_* counters around
		/// them are ints. Moving an int value into them needs a cast, which keeps only the low 16
		/// bits: (short)40000 is -25536.
		/// </summary>
		public short scr_keep_msg_idx;
		public short scr_keep_msg_idx2;

		public int key_zero_cnt;
		public int key_zero_cnt_time;
		public int spc_key_zero_cnt_time;
		public int not_key_zero_cnt_time;
		
		public int scr_msg_draw_cnt;
		public int scr_msg_draw_cnt_old;
		public int not_scr_msg_draw_cnt;

		public int scr_msg_draw_flg_cnt;
		public int scr_msg_draw_flg_cnt_max;

		/// <summary>
		/// This is a byte, not a bool, so any of its 256 values can be stored. Code that treats it
		/// as a flag has to compare it with a specific number.
		/// </summary>
		public byte rireki_disp_flg;

		/// <summary>
		/// Each of these nine fields is a separate 64-bit value. Holding a value in one of them,
		/// such as joyOld or joyKeyOld, does not change joy or joyTrg unless code copies it across.
		/// </summary>
		public long joyKeyOld;
		public long joy;
		public long joyTrg;
		public long joyAdd;
		public long joyAddTrg;
		public long joyAddOld;
		public long joy_wait;
		public long joyOld;
		public long next_key_trg;
		
		/// <summary>
		/// mnuFlg and gamPha are plain ints with no range limits declared here. Any value from
		/// int.MinValue to int.MaxValue can be stored, and they start at 0.
		/// </summary>
		public int mnuFlg;
		public int gamPha;

		public short not_flip_cnt;
		public short not_flip_cnt_w;

		public short btl_ply_max;

		public byte reset_cnt;
		public int dialogFlg;

		/// <summary>
		/// sys_key_req_hosei_flg is signed, so it can hold negative values, whereas gamIniFlg and
		/// gamIniFlg2 are bools that start false.
		/// </summary>
		public sbyte sys_key_req_hosei_flg;
		public bool gamIniFlg;
		public bool gamIniFlg2;
		/// <summary>
		/// joyOffTrg and joyNowTrg are long, matching joy and joyTrg above, so values can be
		/// assigned between these four fields without casts.
		/// </summary>
		public long joyOffTrg;
		public long joyNowTrg;

		public short map_size_x;
		public short map_size_y;
		/// <summary>
		/// The comma form declares two independent short fields that share the same type and
		/// default. Assigning map_put_size_x has no effect on map_put_size_y.
		/// </summary>
		public short map_put_size_x,map_put_size_y;
		/// <summary>
		/// Multiplying two short sizes is done in int, so 200 * 200 = 40000 fits in the result.
		/// Casting 40000 back to short would give -25536.
		/// </summary>
		public short map_cel_size;
		public short map_cel_line_x;
		public short mini_map_put_size_x;
		public short mini_map_put_size_y;

		public short mini_map_pos;
		public sbyte mini_map_wait;
		public short map_emy_flg;
		public int map_rewrite_flg;
		public int now_def_cam_type;
		
		public int map_reload_flg;
		
		public int scr_tobi_flg;
		public int scr_loop_flg;
		/// <summary>
		/// scr_x and scr_y, like the scr_min and scr_max pairs below, are separate int fields
		/// starting at 0. No relationship between a min and its max is enforced here.
		/// </summary>
		public int scr_x,scr_y;
		public int scr_min_x,scr_min_y;
		public int scr_max_x,scr_max_y;
		public int scr_put_size_x;
		public int scr_put_size_y;
		
		public short map_addx;
		public short map_addy;
		public short map_next_x;
		public short map_next_y;
		/// <summary>
		/// map_mov_cnt and map_ask_flg are sbytes. Counting map_mov_cnt up from 0 past 127 wraps it
		/// to -128 when cast back.
		/// </summary>
		public sbyte map_mov_cnt;
		public sbyte map_ask_flg;
		
		public int map_tim_cnt;
		public sbyte enco_chk_flg;
		
		public int scr_put_dot_size_x;
		public int scr_put_dot_size_y;
		
		public int scr_ofs_x;
		
		public int scr_ofs_y;
		public int btl_scr_mode;
		
		/// <summary>
		/// Each name in the comma list is its own int field. mini_scr_x and mini_scr_y start at 0
		/// just like the scr_ fields above and do not share storage with them.
		/// </summary>
		public int mini_scr_x,mini_scr_y;
		public int mini_scr_put_size_x;
		public int mini_scr_put_size_y;
		public int mini_scr_put_dot_size_x;
		public int mini_scr_put_dot_size_y;
		
		public int v2_scr_idx;
		
		public int v2_scr_chr;
		public sbyte scr_stop_cnt;
		/// <summary>
		/// genFlg and delFlg are two sbyte fields declared together. genCnt on the next line is an
		/// int, so it can count well past genFlg's 127 limit.
		/// </summary>
		public sbyte genFlg,delFlg;
		public int genCnt;
		/// <summary>
		/// ONKeyBuff, KeyBuff and UNKeyBuff are 32-bit ints, while the key and joy fields are long.
		/// Copying a long value into them needs a cast that drops the upper 32 bits.
		/// </summary>
		public int ONKeyBuff;
		public int KeyBuff;
		public int UNKeyBuff;

		public short draw_gage_flg;
		public short draw_gage_len;
		
		public int _init_flg;
		public int sysTim;
		public int curTim;
		public int curTim2;
		public int gamMod;
		public int gamModNext;
		public int errNum;
		public int bk_gamPha;
		public int bk_bgm;
		public int bk_bgm2;
		/// <summary>
		/// _jump_url and _jump_url2 start as null like the other strings, so string comparisons
		/// with == return false against any non-null value until they are assigned.
		/// </summary>
		public string _jump_url;
		public string _jump_url2;
		
		public int mov_vec;
		public int mov_joy_old;
		public sbyte joyCnt_cnt;
		public int key_stat;
		/// <summary>
		/// intFlg and _intEve are bools and start false.
		/// </summary>
		public bool intFlg;
		public bool _intEve;
		
		public int now_col;
		public int huti_col;
		public int shadow_col;
		
		public int paint_flg;
		public int paint_mode;
		public bool now_not_flip_flg;
		
		public int Pause_flg;
		
		public int ret_title;
		public sbyte paint_sub_flg;

		public sbyte spr_trew_flg;
		public sbyte key_pause_flg;

		public sbyte quick_save_flg;
		public sbyte quick_save_cansel;
		public sbyte dialog_disp_flg;

		public int btl_pause_flg;
		public int dia_sub_str_col_num;
		public int diaTim;
		/// <summary>
		/// Each line in this group declares a pair of the same type, such as selNum and bk_selNum,
		/// so values can be copied from one to the other without casts. The pair still holds two
		/// independent values.
		/// </summary>
		public int selNum,bk_selNum;
		
		public int selMax, bk_selMax;
		public int selVec, bk_selVec;
		public int selXlen, bk_selXlen;
		public int selLoopMode, bk_selLoopMode;
		/// <summary>
		/// selOpt and selOptSta share a declaration but not storage. Both start at 0.
		/// </summary>
		public int selOpt, selOptSta;
		public int menu_sel;
		public int snd_wait;
		
		public int pause_bgm_flg;
		public int vib_time_cnt;
		
		public int offWidth;
		public int offHeight;
		
		public long startGameTime;		// ゲーム開始時間
		/// <summary>
		/// Both times are long, so subtracting one from the other also gives a long and does not
		/// wrap at int range.
		/// </summary>
		public long suspendTime;		// スリープした時間
		
		public bool snow_btl_map_flg;

		/// <summary>
		/// d_light starts as null. Because Light is a UnityEngine.Object, Unity's overloaded ==
		/// also reports a destroyed light as equal to null, so a null check on it covers both the
		/// unset and the destroyed case.
		/// </summary>
		public Light d_light;
		/// <summary>
		/// The explicit null gives the same value the default would. It is a GameObject reference
		/// held separately from d_light, and setting one does not set the other.
		/// </summary>
		public GameObject light_obj= null;

		public int draw_tex_scale;

		/// <summary>
		/// taiken_save_flg is signed, so it can hold -128 to 127 rather than only two states.
		/// </summary>
		public sbyte taiken_save_flg;

		/// <summary>
		/// The four sftKey fields and the two bk_ fields below are all ints, so values move between
		/// them without casts.
		/// </summary>
		public int sftKeyChg;
		public int sftKeyNum;
		public int sftKeyChg2;
		public int sftKeyNum2;

		public int bk_sftKeyChg;
		public int bk_sftKeyChg2;

		public sbyte shpFlg;
		public sbyte datLodFlg;
		public sbyte ttlDsp;

		public bool cut_cen_data_flg;
		public sbyte cut_cancel_flg;
		public bool map_op_del_flg;

		public sbyte get_res_mode;
		public sbyte get_res_mode_idx;

		public int efe_draw_time;
		public int efe_draw_st_time;
		public int efe_draw_flg;
		public int efe_draw_spd;
		public int efe_draw_next_bg;
		public int efe_draw_key_wait;

		/// <summary>
		/// map_effect_mode and draw_req_alpha are shorts. A value above 32767, such as 40000, does
		/// not fit and would wrap if cast.
		/// </summary>
		public short map_effect_mode;
		public short draw_req_alpha;

		public int credit_timer;
		public int credit_idx;
		/// <summary>
		/// credit_img_idx and credit_img_idx2 are sbytes, so used as indices they cover at most 0
		/// to 127. A negative value used as an array index throws IndexOutOfRangeException.
		/// </summary>
		public sbyte credit_img_idx,credit_img_idx2;

		public int mapNum;
		public int fldNum;
		public int plaNum;

		public sbyte proPha;
		public short pro_fill_ht;
		public short pro_str_idx;
		public sbyte pro_img_pha_idx;
		/// <summary>
		/// pro_img_idx and pro_img_old_idx are two separate sbyte fields. Storing the current value
		/// in pro_img_old_idx is only an assignment of a copy, because sbyte is a value type.
		/// </summary>
		public sbyte pro_img_idx,pro_img_old_idx;
		public int shop_all_price;
		public sbyte datIni;

		/// <summary>
		/// semi_auto_msg starts as null, separate from semi_auto_flg further down, which is a bool
		/// starting false.
		/// </summary>
		public string semi_auto_msg;

		public short have_item_list_max;
		public short now_list_cnt_max;

		public sbyte continue_flg;
		public sbyte con_mst_flg;

		// ワープ位置
		public sbyte worpFlg;
		/// <summary>
		/// worpPosX, worpPosY, worpPosZ and worpMap are ints, while worpFlg, worpMuki and worpWalk
		/// are sbytes. Writing a position value into one of the sbyte fields would need a cast and
		/// would keep only its low 8 bits.
		/// </summary>
		public int worpPosX;
		public int worpPosY;
		public int worpPosZ;
		public sbyte worpMuki;
		public int worpMap;
		public sbyte worpWalk;
		public sbyte map_worp_cnt;
		public sbyte map_worp_make_flg;

		public sbyte help_idx;
		public sbyte help_sub_idx;
		public short help_idx_sta;

		public short save_item_hp;
		public short save_item_hp_max;
		public short save_item_stat;
		public short save_item_chr_idx;
		
		public sbyte clr_save_flg;
		/// <summary>
		/// scrn_width and scrn_height are separate from width, height, offWidth and offHeight. Each
		/// of these ints keeps its own value, and all start at 0.
		/// </summary>
		public int scrn_width;
		public int scrn_height;

		public int k_skl_idx;
		public int bh_item_list_max;
		public sbyte btbg_kousei_tbl_idx;

		public short input_chr_no;
		public short name_input_idx;
		public short name_input_mode;
		public short name_input_end;
		public short name_input_csr_x;
		public short name_input_csr_y;
		public short name_input_on_flg;
		public short name_input_cnt;
		/// <summary>
		/// name_input_end_chk is an sbyte, while the name_input_* fields above it are shorts.
		/// </summary>
		public sbyte name_input_end_chk;

		public sbyte efe_wait_pha;
		public sbyte efe_wait_worp_muki;
		public short efe_wait_worp_x;
		public short efe_wait_worp_y;

		public sbyte ply_stat_draw_flg;
		public sbyte gage_disp_flg;
		/// <summary>
		/// These four are bools and start false. Each is an independent value with no link between
		/// a flag and its _chk partner.
		/// </summary>
		public bool atk_hit_draw_flg;
		public bool atk_hit_draw_flg2;
		public bool atk_hit_draw_flg_chk;
		public bool atk_hit_draw_flg_chk2;

		public sbyte camera_num;

		public int efe_cam_idx;
		public int efe_cam_time;
		public short trans_mode;
		public int nearest_mode;
		public short color_kye_mode;

		public int logo_idx;
		public int logo_cnt;
		public int fade_cnt;

		public int sync_time;
		public int init_flg;
		public short recordstore_err;

		/// <summary>
		/// crc_table_computed is declared as an int, not a bool, so any nonzero value can be stored
		/// in it. It starts at 0.
		/// </summary>
		public int crc_table_computed;

		/// <summary>
		/// The deb* fields are all ints starting at 0. debIdxSta below is a separate int in the
		/// same range.
		/// </summary>
		public int gamPhaMem;
		public int debIdx;
		public int debExpFlg;
		public int debSklExpFlg;
		public int debBSklExpFlg;
		public int debBtlFlg;
		public int debGldNum;
		public int debBsklNum;
		public int debComIdx;
		public int debRituMax;
		public int debItemMax;

		public int debIdxSta;

		public int player_walk_end_flg;
		public short eveChrCnt;
		public int pshChr;

		public short scr_btl_field;
		public short keep_btl_field;
		public sbyte keep_data_chk_start;

		public int change_ani_time;

		public int btl_pha;
		public int ret_btl_pha_idx;
		public int btl_get_exp;
		public int btl_get_gold;
		public int btl_get_exp_bonus;
		public int btl_get_gold_bonus;
		public int btl_effect;

		public int skillIdxSta;

		public int learning_skill_no;
		public int learning_msg_wait;
		public int moji_time;
		public int dam_ani_time;
		public int btl_damage_point;
		public int all_damage_point;

		/// <summary>
		/// These totals are long. Adding an int such as btl_damage_point to them promotes the sum
		/// to long, so the total keeps growing past 2147483647 without wrapping.
		/// </summary>
		public long btl_total_dam;
		public long btl_total_dam2;
		public long btl_high_total_dam2;

		public long rupi_dam_goukei;

		/// <summary>
		/// btl_damage_max and the skill point fields are ints. Copying a long total into one of
		/// them needs a cast that keeps only the low 32 bits.
		/// </summary>
		public int btl_damage_max;
		public int btl_get_skill_point;
		public int btl_get_skill_point_bonus;

		/// <summary>
		/// The shorts from keep_get_sp through stan_chk_dam_idx all have the 32767 ceiling.
		/// btl_acm_mov_wait at the end of the run is an sbyte with a ceiling of 127.
		/// </summary>
		public short keep_get_sp;
		public short nor_atk_num;
		public short btl_mst_max;
		public short Attack_Target;
		public short keep_Target;
		public short now_turn_chr;
		public short btl_chr_death;
		public short btl_ply_death;
		public short btl_act_stn_time;
		public short other_flg;
		public short battle_efe_idx;
		public short loop_exp_point;
		public short rare_percentage_up;
		public short rare_percentage_up2;
		public short speak_tbl_idx;
		public short btl_shouhi_hp;
		public short btl_shouhi_ep;
		public short btl_all_trun;
		public short result_ani_time;
		public short get_bskill_num;
		public short skl_combo_num;
		public short skl_combo_draw_num;
		public short skl_combo_draw_num_sub;
		public short act_chr_idx;
		public short dam_req_idx_max;
		public short dam_req_idx_max_kp;
		public short tag_set_idx_max;
		public short skl_combo_draw_num_max;
		public short dam_up_tag_idx;
		public short stan_chk_dam_idx;
		public sbyte btl_acm_mov_wait;

		/// <summary>
		/// btl_toppa_klv_max_flg is a bool, while btl_toppa_klv and btl_get_kp are shorts starting
		/// at 0.
		/// </summary>
		public bool btl_toppa_klv_max_flg;
		public short btl_toppa_klv;
		public short btl_get_kp;

		/// <summary>
		/// This long run of sbyte wait, count and index fields tops out at 127. Decrementing one
		/// below -128 and casting back gives 127, so a countdown that is never stopped wraps rather
		/// than holding at a floor.
		/// </summary>
		public sbyte death_voi_wait;
		public sbyte btl_item_use_cnt;
		public sbyte kp_tag_lock_idx;
		public sbyte btl_over_kill_max;
		public sbyte keep_atk_wait;
		public sbyte keep_snd_wait;
		public sbyte keep_act_chr_idx;
		public sbyte dam_req_idx;
		public sbyte btlaniTime;
		public sbyte btlaniTime2;
		public sbyte btlemyTime;
		public sbyte startbtlaniTime;
		/// <summary>
		/// btldeathTime is a short placed among the sbyte timers, so it can hold values above 127
		/// that the timers around it cannot.
		/// </summary>
		public short btldeathTime;
		public sbyte result_wait;
		public sbyte get_item_wait;
		public sbyte atk_btl_wait;
		public sbyte forward_cnt;
		public sbyte back_cnt;
		public sbyte get_item_cnt;
		public sbyte area_check;
		public sbyte keep_ev_no;
		public sbyte keep_ev_chr;
		public sbyte result_phase;
		public sbyte btl_com_pha;

		/// <summary>
		/// result_sget_end and result_iget_end are bools starting false.
		/// </summary>
		public bool result_sget_end;
		public bool result_iget_end;

		public sbyte dam_draw_position;
		public sbyte double_atk_death_time;
		public sbyte reflect_cnt;
		public sbyte reflect_cnt_keep;
		public sbyte atk_dam_late;

		public short efe_chk_cnt;
		public sbyte mov_chk_cnt;
		public sbyte get_exp_late;
		public sbyte get_gold_late;
		public sbyte get_exp_late2;
		public sbyte get_gold_late2;
		public sbyte damage_wait;
		public sbyte keep_bgm_no;
		public sbyte keep_bgm_wait;
		public sbyte bcombo_num_max;
		public sbyte bcombo_num_idx;
		public sbyte takara_num;
		public sbyte takara_op_ani_wait;
		public sbyte tag_area_draw_wait;
		public sbyte drop_item_msg_idx;
		public sbyte btl_menu_move_time;
		public sbyte btl_menu_move_set_time;
		public sbyte moshasu_chr_idx;
		public sbyte moshasu_chr_ebup;

		/// <summary>
		/// None of the bools in this run has an initializer, so each reads false until some code
		/// sets it.
		/// </summary>
		public bool btl_menu_move_set_flg;
		public bool dcounter_end_flg;
		public bool dcounter_chk_flg;
		public bool btl_sp_up_flg;
		public bool btl_gold_up_flg;
		public bool btl_exp_up_flg;
		public bool btl_sp_up_flg2;
		public bool btl_gold_up_flg2;
		public bool btl_exp_up_flg2;
		public bool takara_op_end;
		public bool skl_combo_num_flg;
		public bool attack_hit_flg;
		public bool btl_end_flg;
		public bool kakin_rev_flg;
		public bool ncall_flg;
		public bool effect_draw_end;
		public bool btl_menu_flg;
		public bool btl_esc_flg;
		public bool dam_non_hendou;
		public bool btl_all_esc_flg;
		public bool draw_dam_num_chk;
		public bool battle_flg;
		public bool jskl_set_flg;
		public bool btl_auto_flg;
		public bool btl_auto_flg_keep;
		public bool battle_end_flg;
		public bool btl_auto_chg_flg;
		public bool skl_death_set_flg;

		/// <summary>
		/// kakin_save_flg is an int, unlike the bools around it, so it can hold any integer.
		/// </summary>
		public int kakin_save_flg;
		public bool dram_draw_flg;
		public bool chr_move_flg;
		public bool flash_req_flg;
		public bool btl_ranaway_flg;
		public bool btl_auto_flg_chg_chk_flg;
		public bool result_start_flg;
		public bool kaiwa_flg;
		public bool auto_moji_non_kasoku_flg;
		public bool inferno_flg;
		public bool d_dnt_chk;
		public bool draw_name_flg;
		public bool esc_win_flg;
		public bool death_set_flg;
		public bool kakure_end_flg;
		public bool emy_attack_flg;
		public bool non_act_flg;
		public bool mahi_sleep_flg;
		public bool sensei_flg;
		public bool fuiuchi_flg;
		public bool boss_cam_flg;
		public bool effect_set_flg;
		public bool chr_hanten_reset_flg;
		public bool dam_limit_flg;
		public bool hinshi_hit_flg;
		public bool kabau_flg;
		public bool dam_ref_flg;
		public bool atk_auto_flg;
		public bool kakuri_chk_flg;
		public bool ran_dam_flg;
		public bool nor_atk_heel_flg;
		public bool tag_set_flg;
		public bool win_ret_ani_flg;
		public bool nakama_kougeki_flg;
		public bool btl_result_flg;
		public bool res_bonus_end_flg;
		public bool act_chr_flg;
		public bool bcombo_ply_flg;
		public bool hoshoku_flg;
		public bool semi_auto_flg;
		public bool repeat_flg;
		public bool repeat_end_flg;
		public bool trust_skill_flg;
		public bool she_hit_flg;
		public bool she_miss_flg;
		public bool jyogai_flg;
		public bool subsuteyu_flg;
		public bool skill_execute_flg;
		public bool skill_eisyou_flg;
		public bool non_pos_reset_flg;
		public bool auto_lock_flg;
		public bool btl_main_loop_flg;
		public bool skill_dam_up_flg;
		public bool atk_critical_flg;
		/// <summary>
		/// steal_msg_idx and steal_msg_draw_idx are sbytes, while steal_msg_flg on the following
		/// line is a bool.
		/// </summary>
		public sbyte steal_msg_idx;
		public sbyte steal_msg_draw_idx;
		public bool steal_msg_flg;
		public bool ijyou_fuyo_flg;
		public bool non_escape_flg;
		public bool stat_msg_set;
		public bool stat_wep_kouka_chk;
		public bool resist_flg;

		/// <summary>
		/// btl_retry_flg is an sbyte, while btl_moji_flg, btl_com_dat and btl_short_cut_num are
		/// ints.
		/// </summary>
		public sbyte btl_retry_flg;
		public short dam_ref_cnt;
		public short btl_jinkei_type;
		public short btl_jinkei_type2;
		public short btl_turn_cnt;
		public short command_ini_wait_time;
		public short ncall_idx;
		public int btl_moji_flg;
		public int btl_com_dat;
		public int btl_short_cut_num;
		public sbyte btl_chr_lv_ave;
		public sbyte btl_emy_max_lv;

		public int keep_skl_no;
		/// <summary>
		/// ran_critical_flash_wait is a byte, so it cannot go negative. Decrementing it from 0 and
		/// casting back gives 255.
		/// </summary>
		public byte ran_critical_flash_wait;

		public short use_zoku_max;
		public bool skl_effect_on;
		public bool trans_chg_flg;
		/// <summary>
		/// ambient_light_chg_tim is an sbyte, and btl_emy_max and btl_chr_max are shorts. Comparing
		/// a count against them mixes widths, and C# promotes both sides to int for the comparison.
		/// </summary>
		public sbyte ambient_light_chg_tim;
		public sbyte btl_active_party;
		public sbyte btl_party_max;
		public sbyte btl_death_party_count;
		public short btl_emy_max;
		public short btl_chr_max;
		public sbyte dam_draw_num;
		public sbyte trans_action_time;
		public bool atk_tuigeki_flg;
		public sbyte keep_tuigeki_idx;
		public sbyte top_tag_idx;
		public sbyte atc_end_idx;

		public sbyte dam_req_num;
		public bool btl_efe_cam_roll_flg;
		public short btl_in_voi_idx;
		public sbyte btl_voi_boss_idx;
		public short voice_req_dat;
		public short voice_req_wait;
		public short btl_voi_boss_no;
		public bool btl_in_voi_req_flg;
		public sbyte fast_emy_num;
		public sbyte emy_iwa_num;
		public sbyte emy_takara_num;
		public sbyte leader_kouka;
		public short btl_counter_use_idx;
		/// <summary>
		/// btl_emy_sum_damage is an int, unlike the long totals above, so sums past 2147483647 wrap
		/// in an unchecked context.
		/// </summary>
		public int btl_emy_sum_damage;

		public sbyte btl_command_set_idx;
		public sbyte btl_command_set_now_idx;
		public sbyte btl_command_set_max;
		public sbyte btl_hirumu_set_num;
		public bool btl_command_set_end;
		public bool btl_change_flg;
		public bool btl_stat_chk_flg;
		public short btl_act_chr_idx;
		public short btl_skill_idx_bak;
		/// <summary>
		/// btl_msg_log_tbl and btl_msg_log_tbl2 are single strings rather than arrays, and both
		/// start as null.
		/// </summary>
		public string btl_msg_log_tbl;
		public string btl_msg_log_tbl2;
		public int btl_shouhi_agp_num;
		public short btl_msg_log_time;
		public short btl_msg_log_time2;
		public sbyte stan_button_draw_time;

		/// <summary>
		/// The bools from turuhasi_flg through btl_tw_flg_set start false and are independent of
		/// one another.
		/// </summary>
		public bool turuhasi_flg;
		public bool btl_code_msg_draw_flg;
		public bool stan_moji_draw_flg;
		public bool stan_button_draw_flg;
		public bool non_tex_load_flg;
		public bool battle_kyousei_end_flg;
		public bool btl_skl_msg_flg;

		public bool rand_dam_req_flg;

		public bool big_emy_flg;
		public bool small_emy_flg;
		public bool big_emy_flg2;
		public bool middle_emy_flg;
		public bool btl_in_boss_voi_flg;
		public bool atk_rot_req_flg;
		public bool eizoku_doku_flg;
		public bool eizoku_doku_msg_flg;
		public bool eizoku_virus_flg;
		public bool eizoku_virus_msg_flg;
		public bool eizoku_taida_flg;
		public bool eizoku_taida_msg_flg;
		public bool eizoku_hirou_flg;
		public bool eizoku_hirou_msg_flg;
		public bool kiri_msg_draw_flg;
		public bool kiri_kouka_set_flg;
		public bool llboss_death_flg;
		public bool btl_tw_flg_set;

		public sbyte wlong_emy_num;
		public sbyte btl_start_mov_wait;
		public sbyte btl_start_mov_time;

		public sbyte draw_stat_str_chg_tim;
		public sbyte emy_draw_stat_str_chg_tim;

		public int btl_keep_sp;
		public int btl_keep_bp;
		public int btl_keep_hp;
		public int btl_keep_gold;

		public int ref_dam_pt;

		public int move_chr_cnt;

		public int move_act_flg;
		public int move_lop_chr;
		public int move_aft_eve;

		public int npc_eve_req;
		/// <summary>
		/// gcam_angle and gcam_angle_add are floats starting at 0f. Adding a fraction repeatedly
		/// collects rounding error, so after ten additions of 0.1f the result is close to 1f but
		/// not exactly equal to it.
		/// </summary>
		public float gcam_angle;
		public float gcam_angle_add;
		public int btl_gcam_type;
		public bool btl_start_mov;
		public short bk_HenMsgGamNum;

		public short btl_dth_chr;
		public int btl_eve_jmp_label;
		public short scr_btl_wait_idx;
		public short scr_btl_sakusen_lock;
		public short btl_skl_use_select;

		public int btl_chr_no_death;
		public int btl_chr_one_death;
		public short btl_tut_flg;
		public short btl_last_flg;
		public int btl_end_chr;
		public short btl_eve_target;
		public int btl_menu_sel_chr;

		public short unipar_tenmetu_flg;
		public short unipar_tenmetu_cnt;
		public short gpst_disp_flg;
		public sbyte que_irekae_lock;
		public sbyte efe_tame_lock;
		
		public short ply_old_x;
		public short ply_old_y;

		public int draw_chr_line;
		public int mag_atk_cnt;

		public int cptDrw;
		public short msgFlg;
		public int selMnu;
		public int selItm;
		public int selUse;
		public int selSys;
		public int selAsk;
		public int selBtl;
		public int selBtlBk;
		public int selEqu;
		public int selOdr;
		public int selSubMnu;
		public int selGrp;
		public short sub_menu_flg;
		
		/// <summary>
		/// Each pair declares two shorts, so a coordinate stored here is limited to -32768 through
		/// 32767.
		/// </summary>
		public short map_ply_x, map_ply_y;
		public short map_ship_x, map_ship_y;
		public short map_airship_x, map_airship_y;
		public short map_rikka_x, map_rikka_y;
		
		public sbyte map_jump_flg;
		/// <summary>
		/// map_scale is an int and is separate from map_scale_f and map_scale_f2 further down.
		/// Writing one of them leaves the others unchanged.
		/// </summary>
		public int map_scale;

		public sbyte title_jump;
		public sbyte btl_jump;
		public sbyte menu_act_time;

		public sbyte b_menu_act_time;
		public sbyte b_menu_act_time_now;

		public sbyte scut_save_flg;

		public short bup_active_num;
		public short bup_active_pos;
		
		/// <summary>
		/// tboxIdx and map_tbox_idx are both ints, kept as two independent values.
		/// </summary>
		public int tboxIdx;
		public int map_tbox_idx;
		
		public int itemIdx;
		public int itemIdxSta;
		public sbyte item_csr_mode;

		/// <summary>
		/// These index fields are ints with matching types. Copying itemIdx and itemIdxSta into the
		/// Keep or Bk fields needs no cast, and the copy is by value.
		/// </summary>
		public int itemIdxKeep;
		public int itemIdxStaKeep;
		public int itemIdxKeep2;
		public int itemIdxStaKeep2;
		public int itemIdxBk;
		public int itemIdxStaBk;
		public sbyte item_use_mode;
		public short use_item_num;
		public short use_item_chr;
		public short use_item_wait_cnt;
		public sbyte item_show_mode;
		public sbyte player_max;
		
		/// <summary>
		/// selCurPos, selCurSubPos, selPos and selSubPos are shorts, while selNum and the other sel
		/// fields above are ints.
		/// </summary>
		public short selCurPos;
		public short selCurSubPos;
		public short selPos;
		public short selSubPos;
		
		public int eve_chr_num;
		public short air_ship_ofy;
		public sbyte air_ship_addy;
		public sbyte movKey;
		public sbyte magTrg;
		public sbyte iniMesFlg;
		public int ply_atr_now_eve;
		public bool ply_atr_now_eve_set_flg;
		
		public int cur_col;
		public int last_cur_col;
		public sbyte kaiwa_sel_flg;
		
		public int kaiwa_time;
		public short kaiwa_time_add;
		public sbyte show_stat_sel;
		public sbyte show_chr;
		public sbyte show_skill_flg;
		public sbyte show_chr_sel;
		public sbyte show_equ_sel;
		public sbyte show_quest;
		public sbyte show_item_sel;
		public sbyte show_quest_sel;
		
		public sbyte command_sel_flg;
		public sbyte item_chg_flg;
		public sbyte keep_mon_idx;
		public short item_chg_sel;

		public short name_win_idx;
		public short name_win_cod;

		public int worp_chr_idx;
		public int worp_chr_cnt;
		public int worp_hit_idx;
		public sbyte worp_snd_flg;
		
		public int mst_chr_idx;
		public int mst_chr_cnt;
		public int obj_chr_idx;
		public int obj_chr_cnt;
		public short jinkei_sel;
		/// <summary>
		/// zukan_hp, zukan_mp, zukan_gold and the size fields are ints, while zukan_weak,
		/// zukan_item and zukan_rare are shorts.
		/// </summary>
		public int zukan_hp;
		public int zukan_mp;

		public int zukan_gold;
		public int zukan_mst_wh;
		public int zukan_mst_ht;
		public short zukan_weak;
		public short zukan_item;
		public short zukan_rare;

		public bool kibako_set_flg;
		public bool kibako_open_flg;
		public sbyte auto_chg_wait;
		public short now_turn_death;
		public sbyte kibako_idx;

		public bool ev_atk_flg;
		public int zukan_emy_no;

		public sbyte map_half_poly_flg;
		public int map_half_poly_col;

		public short fairy_stat;
		public short fairy_cnt;
		public short fairy_move_spd;

		public sbyte encounter_init_flg;
		public sbyte niku_reset_cancel_flg;

		/// <summary>
		/// hitX and hitY are shorts. item_chk_cnt is an int.
		/// </summary>
		public short hitX;
		public short hitY;
		public int item_chk_cnt;

		/// <summary>
		/// The view fields are ints starting at 0, with no declared relation between view_x and
		/// view_object_x.
		/// </summary>
		public int view_x;
		public int view_y;
		public int view_object_x;
		public int view_object_y;
		public int view_spd;

		public short map_name_x;
		public short map_name_x2;

		public short map_name_y;
		public int map_disp_col;
		public short map_disp_col_time;
		public short map_name_pos_x;
		public short map_name_pos_x2;
		public int map_name_floor_flg;

		public int map_name_idx;
		public sbyte map_name_pha;
		public sbyte map_name_cnt;
		public sbyte map_name_cancel;
		public short map_name_width;
		public sbyte map_name_alpha;

		/// <summary>
		/// makFlgCnt is a short, while the other mak*Cnt counters are ints, so makFlgCnt wraps at
		/// 32767 and the others at 2147483647.
		/// </summary>
		public short makFlgCnt;
		public int makWorpCnt;
		public int makMstCnt;
		public int makObjCnt;
		public int makMedalCnt;
		public int chkChrHit;
		public int makParCnt;
		public bool chrMakChk;
		public bool mov_next_chk;
		public bool mov_next_flg;
		public bool bup_not_clr;
		public int set_par_flg;
		public sbyte chr_mov_flg;
		public sbyte chr_mov_num;
		public sbyte chr_mov_cod;
		public sbyte chr_mov_ply;
		public sbyte chr_mov_spd;
		public short chr_mov_dis;
		
		public short kouka_hatudou_soubi;
		public int chr_mov_idx;
		public bool q_save_flg;
		public short q_active;
		public short q_active2;
		public sbyte q_selAsk;
		public bool skill_act_flg;
		public bool skill_miss_flg;

		public short mem_scr_btl_field;
		
		public int scr_idx;
		public int scr_idxw;

		public int scr_msg_idx;
		public int scr_msg_idx_mem;

		public int scr_msg_line;
		public int scr_msg_wait_cnt;
		/// <summary>
		/// scr_msg_wait and old_scr_msg_wait are two ints. Holding a previous value in the second
		/// is a copy that later writes to the first do not change.
		/// </summary>
		public int scr_msg_wait,old_scr_msg_wait;
		public int scr_msg_spd;
		public int scr_msg_x,scr_msg_y;
		
		public int ret_cnt;
		public short uin_cnt;
		public short uin_cnt_max;
		public short uin_sindo;
		public short uin_cnt_copy;
		
		public short sel_idx;
		public short cur_center_flg;
		public short cur_msg_len;

		public int scr_now_chk_msg;
		public int can_idx;
		public int sel_cnt;
		
		public int rnd_line_sta;
		public int rnd_line_end;
		public int rnd_idx;

		/// <summary>
		/// The *_bit fields are 32-bit ints. If bit positions are built with shifts, 1 &lt;&lt; 32
		/// yields 1, because an int shift count is masked to its low 5 bits.
		/// </summary>
		public int mes_flg_cnt;
		public int mes_flg_bit;
		public int mes_hen_cnt;
		public int mes_hen_bit;
		public int mes_befe_cnt;
		public int mes_befe_bit;
		public int mes_fuki_cnt;
		public int mes_fuki_bit;
		public int mes_worp_flg;
		public sbyte mes_vib_flg;
		public sbyte mes_gold_flg;
		public sbyte mes_medal_flg;
		public sbyte mes_kakin_point_flg;
		
		/// <summary>
		/// mes_flg_hen_rnd_cnt and mes_flg_hen_rnd_bit are ints, matching the cnt and bit pairs
		/// above.
		/// </summary>
		public int mes_flg_hen_rnd_cnt;
		public int mes_flg_hen_rnd_bit;
		
		public short scr_snd_req_flg;
		public short scr_bgm_req_flg;
		public short scr_voice_req_flg;
		public short scr_voice_req_flg_bk;
		
		public int msg_null_flg;
		public int item_set_flg;
		public int item_clr_flg;
		public int top_msg_set_flg;
		public int tefe_set_flg;
		public int item_set_cnt;
		public int item_clr_cnt;
		public int top_msg_set_cnt;
		public int tefe_set_cnt;
		public sbyte tefe_lock_cnt;
		public sbyte fairy_end_flg;
		public sbyte yad_plate_flg;
		public sbyte top_msg_tbl_cnt;
		public sbyte top_msg_flg;
		public sbyte top_msg_id;
		
		public int str_num_idx;
		/// <summary>
		/// str_num_dec and str_num_car are two int fields in one declaration, and both start at 0.
		/// </summary>
		public int str_num_dec,str_num_car;
		/// <summary>
		/// A char field defaults to '\0' (U+0000), so until assigned it compares unequal to any
		/// printable character.
		/// </summary>
		public char str_end_cod;
		
		public sbyte msg_jmp_flg;
		public int msg_jmp_lavel;
		public int msg_jmp_map;
		public int msg_jmp_x,msg_jmp_y;
		public int msg_jmp_muki;
		public string msg_cmd_str;
		public int msg_num_cnt;
		public int msg_if_jmp_cnt;
		public int msg_if_jyoken;
		public int map_msg_eve;
		public int scr_msg_cnt_max;
		public int scr_msg_put_cnt;
		public int bk_scr_msg_put_cnt;
		public int scr_msg_cnt_add;
		public int scr_msg_disp_up_flg;
		/// <summary>
		/// scr_msg_up_flg and bk_scr_msg_up_flg share one sbyte declaration but hold separate
		/// values.
		/// </summary>
		public sbyte scr_msg_up_flg,bk_scr_msg_up_flg;
		public sbyte scr_msg_win_put_flg;
		public sbyte scr_msg_shop_msg_flg;
		public sbyte mes_clear_save_flg;
		public sbyte scr_msg_fuki_cancel_flg;
		public short scr_msg_fuki_pos_x;
		public sbyte scr_msg_sel_center_cancel_flg;
		public sbyte scr_yad_flg;
		public sbyte scr_tp_add_flg;
		
		/// <summary>
		/// get_w and get_w2 are ints, get_cmd is a string starting as null, and get_dat is an int.
		/// </summary>
		public int get_w,get_w2;
		public int get_lidx;
		public string get_cmd;
		public int get_dat;
		
		/// <summary>
		/// The declaration order here is item_col_idx2 first, then item_col_idx. Both are ints
		/// starting at 0.
		/// </summary>
		public int item_col_idx2,item_col_idx;
		
		public sbyte shop_mode;
		public sbyte shop_sel_flg;
		public sbyte shop_sel_wait;
		
		public int menu_csr;
		public int menu_idx_start;
		public short mnuMax;
		
		public bool tag_chg_flg;
		
		public sbyte scr_unprotect_flg;
		public sbyte map_stop_err_flg;
		public short map_stop_err_sizex;
		public short map_stop_err_ofx;
		public short sys_sc_flg;
		public short emy_draw_add_cnt;
		public short btl_emy_efe_idx;
		public short map_write_ofx;
		public short map_write_ofy;
		
		/// <summary>
		/// Vector3 is a struct, so these three fields start as (0, 0, 0), and assigning one Vector3
		/// field to another copies its three components.
		/// </summary>
		public UnityEngine.Vector3 _up;
		public UnityEngine.Vector3 kp_cam;
		public UnityEngine.Vector3 kp_ye_cam;
		/// <summary>
		/// A default Quaternion is (0, 0, 0, 0), which is not Quaternion.identity (0, 0, 0, 1).
		/// Applying kp_qua as a rotation before it is assigned does not give "no rotation".
		/// </summary>
		public UnityEngine.Quaternion kp_qua;
		
		public int clrDrw;
		public int scr_font_size;
		public int scr_msg_user_x;
		public int scr_msg_user_y;
		public int bk_scr_msg_user_x;
		public int bk_scr_msg_user_y;
		public int selOption;
		public int selOptIdx;
		public int selOptNum;
		public sbyte title_menu_end_flg;
		public short sys_menu_pha;
		public byte sub_cock_draw_cancel_flg;
		public short help_idx_ana_y;
		public short help_idx_sta_bk;
		public int help_idx_ana_spd;
		public sbyte worp_name_bk;
		public sbyte worp_bit_bk;
		public sbyte cock_half_wait;
		public sbyte cock_draw_alpha;
		public sbyte scr_tbox_msg_flg;
		public short ply_next_pos_set_wait;
		public short ply_next_pos_wait;
		public short ply_next_pos_x;
		public short ply_next_pos_y;
		public short ply_next_pos_before_x;
		public short ply_next_pos_before_y;
		public short ply_next_pos_old_x;
		public short ply_next_pos_old_y;
		public short ply_next_key_dir;
		public short ply_next_key_dir_cnt;
		public short ply_next_pos_start_x;
		public short ply_next_pos_start_y;
		public short ply_next_pos_disp_x;
		public short ply_next_pos_disp_y;
		public short ply_next_hosei_x;
		public short ply_next_hosei_y;
		public sbyte ply_next_move_not_cnt;
		public short ply_next_talk_id;
		/// <summary>
		/// ply_next_pos_key is a long like the key and joy fields, so those values can be stored
		/// here without a cast.
		/// </summary>
		public long ply_next_pos_key;
		public bool shadow_use_flg;
		public short efe_end_next_pha;
		
		/// <summary>
		/// map_scale_f and map_scale_f2 are floats starting at 0f. Multiplying a size by either one
		/// before assignment gives 0.
		/// </summary>
		public float map_scale_f;
		public float map_scale_f2;
		public sbyte map_top_obj_on;
		public short map_top_obj_make_time;
		public short map_top_obj_make_time_max;
		public short map_top_obj_type;
		public short map_top_obj_mode;
		public short map_top_obj_sub_time;
		public sbyte map_top_obj_wind;
		public sbyte map_top_obj_wind_flg;
		public int scr_work32;
		public int title_bg_cnt;
		public int title_bg_cnt2;
		public int title_bg_add;
		public short title_bg_add_hugo;
		public int ship_btn_ctrl_typ;
		public int ship_chk_cancel;
		public int kakoi_cnt;
		
		public short air_ship_obj_x;
		public short air_ship_obj_y;

		public short kotei_flo_cnt;
		public short top_draw_cnt;
		public int keep_kakin_point;
		public short kakin_jump_flg;
		public sbyte review_flg;
		
		/// <summary>
		/// bk_layer_zoom and time_f are floats starting at 0f, held alongside byte and short fields
		/// of other widths.
		/// </summary>
		public float bk_layer_zoom;
		public byte kakin_shop_flg;
		public byte game_load_flg;
		public byte ply_fbx_load_idx;
		public int def_chr_obj_num;
		public byte ret_sel_flg;
		public float time_f;
		public int eat_keep_max;
		public short yuka_dam_posx;
		public short yuka_dam_posy;
		public short yuka_dam_ptn;
		public sbyte jidou_muki;
		public sbyte max_use_mode;
		public short key_pad_chg_draw;
		public short pad_chg_wait;
		/// <summary>
		/// These four data_FlgHalfDrawAlpha fields are ints, with no range restriction declared on
		/// them.
		/// </summary>
		public int data_FlgHalfDrawAlphaObj;
		public int data_FlgHalfDrawAlphaWork;
		public int data_FlgHalfDrawAlphaAdd;
		public int data_FlgHalfDrawAlphaWait;
		public byte heal_auto_pha;
		public bool atk_spd_up_flg;
		public bool two_active_flg;
		public bool efe_req_wait_chk;
		public sbyte list_camera_cancel;

		public short scr_msg_sel_wait;
		public sbyte dmg_yuka_chk;
		public int btl_chart_draw_cnt;
		public int kepp_btl_pha;
		public bool emy_heni_flg;
		public bool emy_taru_iwa_flg;
		public bool leader_emy_flg;
		public int menu_pos_add_x;
		public int menu_pos_spd_x;
		public byte now_loading_type;
		public byte soft_key_ret_hide;
		public sbyte bup_all_clr_flg;
		public byte zukan_jump_flg;
		public byte encount_off_mode;
		public int menu_flick_jump_idx;
		public int menu_flick_jump_csr;
		public sbyte max_use_flg;
		public sbyte item_dust_flg;
		public byte kakin_gatya_flg;
		public sbyte map_full_flg;
		public byte kakin_gatya_mode;
		/// <summary>
		/// gatya_rare is a short, while gatya_rare_cnt and gatya_event_flg are bytes, so the two
		/// counters cannot go below 0 and wrap from 0 to 255 on decrement.
		/// </summary>
		public short gatya_rare;
		public sbyte gatya_renzoku_flg;
		public sbyte gatya_renzoku_idx;
		public byte gatya_rare_cnt;
		public byte gatya_event_flg;
		public sbyte scut_kakin_flg;
		public sbyte bcombo_save_max;
		public sbyte bcombo_psave_max;
		public sbyte bcombo_menu_pha;
		public sbyte bcombo_menu_pha_back;
		public sbyte bcombo_skl_type_max;
		public sbyte now_max_cost;
		public sbyte bcombo_menu_pha_sub;
		public sbyte bcombo_name_end;
		public sbyte bcombo_list_show;
		public byte zukan_draw_chg_time;
		public byte menu_title_cancel;
		public byte btl_team_chg_flg;
		public sbyte emy_call_flg;
		public sbyte emy_call_btl_flg;
		public sbyte mov_yuka_wait;

		public short view_char;
		public int make_scr_x;
		public int make_scr_y;

		/// <summary>
		/// The array is created when the GameLib instance is constructed and has exactly two slots,
		/// indices 0 and 1, both starting as null. Index 2 throws IndexOutOfRangeException. The
		/// field is public, so other code can replace it with an array of any length.
		/// </summary>
		public string[] memo_dialog_str = new string[2];
		/// <summary>
		/// chg_key_flg and chg_key_flgw are longs, the same width as the key and joy fields.
		/// </summary>
		public long chg_key_flg;
		public long chg_key_flgw;
		
		/// <summary>
		/// The ints from plyIdx through pshCnt all start at 0. Each is separate storage, so
		/// player_walk_end_flg_bk only reflects player_walk_end_flg after an explicit copy.
		/// </summary>
		public int plyIdx;
		public int ply_sub_num;
		public int ply_npc_num;
		public int ply_npc_img;
		public int ply_npc_muki;
		public int now_mov_flg;
		public int map_haba;
		public int spc_load_flg;
		public int game_think_cnt;
		public int map_fade_cnt;
		public int local_map_jmp;
		public int worp_on_flg;
		public int chg_not_cnt;
		public int worpPosAddX;
		public int worpPosAddY;
		public int mapLvl;
		public int OldmapNum;
		public int map_continue_flg;
		public int diaMod;
		public int last_move_cnt;
		public int scr_unlock;
		public int player_walk_end_flg_bk;
		public int gchr_talk_id;
		public int move_masu_flg;
		public int worp_ret;
		public int omori_wit;
		public int omori_wit_old;
		public int brkChrIdx;
		public int squ_hit_cnt;
		public int pshCnt;
		
		public int bk_talk_id;
		public int boots_time;
		public int spike_time;
		public int not_srip_cnt;
		public int old_speed;
		public int chr_ind_spd;
		public int throw_ofs;
		public int cntStp;
		public int scr_msg_wait_mem;
		public int scr_msg_next_cnt;
		public int yes_no_flg;
		public int title_wait;
		public int scr_now_x;
		public int scr_now_y;
		public int scr_now_xw;
		public int scr_now_yw;
		
		/// <summary>
		/// add_scr_x and add_scr_y, and their _work counterparts, are independent ints. Updating
		/// one does not update its partner.
		/// </summary>
		public int add_scr_x;
		public int add_scr_y;
		public int add_scr_x_work;
		public int add_scr_y_work;
		public int scr_stop_idx;
		public int next_sroll_init;
		public int deathMapCnt;
		public int deathMapNum;
		public int deathPlaNum;
		public int ms_lock_cnt;
		public int ms_lock_work;
		public int ply_nor_skill_button;
		public int ply_nor_skill;
		public int ply_nor_skill_mode;
		public int ply_nor_skill_muki;
		public int ply_nor_skill_x;
		public int ply_nor_skill_y;
		public int ply_nor_skill_x_old;
		public int ply_nor_skill_y_old;
		public int ply_nor_skill_x_old2;
		public int ply_nor_skill_y_old2;
		public int ply_nor_skill_add_x;
		public int ply_nor_skill_add_y;
		public int ply_nor_skill_talk_id;
		public int ply_hit_mv_cnt;
		
		public int nuru_vec;
		/// <summary>
		/// nuru_xw and nuru_yw are shorts, while nuru_vec is an int.
		/// </summary>
		public short nuru_xw;
		public short nuru_yw;
		public int now_worp_hit;
		public short mapNumDsp;
		public short plaNumDsp;
		public short null_parts_map_num;
		public short magSelFlg;
		public short scr_move_flg;
		public short scr_sel_idx;
		public int worpPosXSub;
		public int worpPosYSub;
		public short worpMukiSub;
		public short now_chr_worp_flg;
		public short now_hit_worp_idx;
		public short hit_worp_idx_cancel;
		public short now_hit_chr_num;
		public short chr_disp_off_x;
		public short chr_disp_off_y;
		public short last_sepa_cnt;
		public short hpAdd;
		public short gchr_up_disp_cnt;
		public short egg_mon_make_flg;
		public short mini_map_zoom;
		public short mini_map_put_w;
		public short mini_map_put_h;
		public short mini_map_png_act;
		public short mini_map_png_px;
		public short mini_map_png_py;
		public short mini_map_png_w;
		public short mini_map_png_h;
		public short mini_map_png_siz;
		public short mini_map_obj_act;
		public short mini_map_obj_px;
		public short mini_map_obj_py;
		public short msg_next_lock;
		public short eve_mag_chr;
		public short door_op_msg_wait;
		public short snd_wait_cnt;
		public short scr_eve_move_suikomi_eve;
		public short scr_eve_move_suikomi_chr;
		
		/// <summary>
		/// The four map_floor_num fields are shorts starting at 0.
		/// </summary>
		public short map_floor_num_flo;
		public short map_floor_num_nam;
		public short map_floor_num_typ;
		public short map_floor_num_idx;
		
		public short memo_dialog_mode;
		public short jouhou_act;
		public short scr_go_pause_mode;
		public short scr_go_pause_kill;
		public short ship_chr_idx;
		public short ship_chk_hit;
		public short ship_exit_x;
		public short ship_exit_y;
		public short ship_ori_x;
		public short ship_ori_y;
		public short ship_ori_idx;
		public short bomb_chr_idx;
		public short bom_throw_ofs;
		public short bom_act_num;
		public short bom_act_pha;
		public short bom_act_time_out;
		public short bom_act_ach_cnt;
		public short bom_act_ach_max;
		
		public short chr_make_pos_typ;

		/// <summary>
		/// The sbytes from worpMuki2 through map_scroll_hosei_flg are limited to -128 to 127.
		/// spd_mul, for example, multiplied by a value is computed in int, and the product needs a
		/// cast to be stored back.
		/// </summary>
		public sbyte worpMuki2;
		public sbyte worpWalkOld;
		public sbyte spc_key_on;
		public sbyte move_add_lock;
		public sbyte move_add_muki;
		public sbyte separate_flg;
		public sbyte map_png_num;
		public sbyte first_suberi_flg;
		public sbyte not_worp_dialog_flg;
		public sbyte mst_lok_fall;
		public sbyte play_lock_cnt;
		public sbyte plyDth;
		public sbyte chr_ind_muki;
		public sbyte mapEV_clr_cansel;
		public sbyte spd_mul;
		public sbyte gchr_main_sub_flg;
		public sbyte dashAtk;
		public sbyte spCnt;
		public sbyte spFlg;
		public sbyte hpCnt;
		public sbyte msg_qsv_set;
		public sbyte kaiwa_add_idx;
		public sbyte map_stop_no;
		public sbyte map_scroll_hosei_flg;
		public short chr_mov_num_sub;
		public short chr_mov_x;
		public short chr_mov_y;
		public short scr_msg_bom_tim;
		public short scr_msg_bom_x;
		public short scr_msg_bom_y;
		public short scr_msg_efeAge_act;
		public short scr_msg_efeAge_idx;
		public short scr_msg_efeAge_cnt;
		public short scr_msg_efeAge_x;
		public short scr_msg_efeAge_y;
		
		public short scr_mag_act;
		
		/// <summary>
		/// ply_efe_num, ply_efe_cnt and ply_efe_dis are ints, while ply_efe_vec, ply_efe_level and
		/// ply_rec_moreCnt are sbytes.
		/// </summary>
		public int ply_efe_num;
		public int ply_efe_cnt;
		public int ply_efe_dis;
		public sbyte ply_efe_vec;
		public sbyte ply_efe_level;
		public sbyte ply_rec_moreCnt;
		public int chr_eve_num;
		public int chr_eve_num_sub;
		public short chr_eve_pos_x;
		public short chr_eve_pos_y;
		public short chr_eve_fal_siz;
		
		public int inhala_dis;
		public sbyte town_in_flg;
		public sbyte ply_fal_flg;
		public sbyte ply_acc_flg;
		public sbyte ply_plt_cnt;
		public sbyte ply_plt_efe;
		
		public int efe_ptn_idx;
		public int ply_act_flg;
		public int ply_act_num;
		public int old_ply_act_num;
		public int ply_act_time_out;
		public short ply_now_x;
		public short ply_now_y;
		public sbyte ply_act_ach_cnt;
		public int ply_act_ach_max;
		public int next_magic_flg;
		public int not_mag_cnt;
		public int select_cnt;
		public int ply_up_cnt;
		public sbyte mst_eve_cnt;
		public sbyte mst_eve_suc;
		public int ply_srp_cnt;
		public int ply_sub_srp_cnt;
		public int ply_wit_cnt;
		public int ply_hit_mst;
		public int ply_sub_jmp_flg_wait;
		public sbyte ply_sub_jmp_flg;
		public sbyte ply_sub_mov_flg;
		public sbyte ply_sub_jmp_vec;
		public sbyte ply_chg_flg;
		public sbyte ply_ent_flg;
		public sbyte ply_srp_flg;
		public sbyte ply_sub_srp_flg;
		public sbyte ply_ara_cnt;
		public sbyte ply_jmp_cnt;
		public sbyte ply_buf_chk;

		/// <summary>
		/// The *_idx_sta and *_idx_max fields here are shorts. lif_idx_max and sikake_idx_max are
		/// sbytes, so their largest possible value is 127.
		/// </summary>
		public short mst_idx_sta;
		public short mst_idx_max;
		public short brk_idx_sta;
		public short brk_idx_max;
		/// <summary>
		/// flo_start_idx is an int, while flo_idx_max is a short. Adding them is done in int, and
		/// the result needs a cast to go back into the short.
		/// </summary>
		public int flo_start_idx;
		public short flo_idx_max;
		public sbyte flo_ply_sub_flg;
		public sbyte lif_idx_max;
		public sbyte lif_thw_flg;
		public sbyte sikake_idx_max;
		public short put_uin_num;
		public int hako_nose_cnt;
		public short bosWarItemGetNum;
		public short bosWarItemGetTim;
		public short bosWarItemGetTimMax;
		public short atrWlkStiStart;
		public short chgWlkCnt;
		/// <summary>
		/// The three atrCnt hit counters are ints starting at 0.
		/// </summary>
		public int atrCnt_hedge_hit;
		public int atrCnt_L_hit;
		public int atrCnt_blk_hit;

		/// <summary>
		/// The draw_chr_zoom fields and draw_fall_line are ints and start at 0.
		/// </summary>
		public int draw_chr_zoom;
		public int draw_chr_zoom_idx;
		public int draw_chr_zoom_idx_sub;
		public int draw_fall_line;

		/// <summary>
		/// map_hit_umi and map_hit_base are independent ints starting at 0.
		/// </summary>
		public int map_hit_umi;
		public int map_hit_base;
	}
}
