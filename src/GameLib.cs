/*
 * Allocates the shared working storage of the nested GameLib class. Every member is a public array
 * or string field built by a field initializer, so each GameLib instance gets its own buffers,
 * filled with default values, before any constructor body runs. There are no methods here, so no
 * call order is imposed, and any code holding the instance reads and writes the slots directly by
 * index. Many arrays share a length (groups of 4, 12, 16, 20, 120, 180, 256 and 4000), so one
 * index addresses a matching entry across a group. Jagged arrays get only their outer array, and
 * each inner slot stays null until an array is assigned to it.
 */
using System;
using System.Text;
using UnityEngine;

public partial class gameSystem
{

    public partial class GameLib
    {
        /// <summary>
        /// 1024 signed bytes. SByte spans only -128 to 127, so storing 200 needs a cast, and
        /// (sbyte)200 stores -56 under C#'s default unchecked conversion; getting 200 back needs
        /// (byte) or &amp; 0xFF on read.
        /// </summary>
        public System.SByte[] local_buff=new System.SByte[1024];
        /// <summary>
        /// Both slots start as null rather than empty, so calling Length or any string method on
        /// one before it is written throws NullReferenceException; dia_sub_str, diaStr, diaSubStr
        /// and bcombo_name_tbl are the ones given "" up front.
        /// </summary>
        public System.String[] soft_label=new System.String[2];
        /// <summary>
        /// menu_return, menu_end and c_menu_return each hold exactly two SByte slots, so only
        /// indices 0 and 1 are valid and index 2 throws IndexOutOfRangeException.
        /// </summary>
        public System.SByte[] menu_return=new System.SByte[2];
        public System.SByte[] menu_end=new System.SByte[2];
        public System.SByte[] c_menu_return=new System.SByte[2];
        /// <summary>
        /// Six 64-bit slots starting at 0; the long element type leaves room to count far past
        /// Int32's 2,147,483,647 before any wrap.
        /// </summary>
        public System.Int64[] _joyCnterOld=new System.Int64[6];
        /// <summary>
        /// 200 flags, all false at construction. The length differs from _tex_size's 300 outer
        /// slots, so an index such as 250 that is valid there throws IndexOutOfRangeException here.
        /// </summary>
        public System.Boolean[] texture_load_flg=new System.Boolean[200];
        /// <summary>
        /// All five slots hold the empty literal, so concatenation and Length work before anything
        /// is stored; string literals are interned, so the five start as one shared object, which
        /// cannot matter because strings are immutable.
        /// </summary>
        public System.String[] dia_sub_str=new System.String[]{"", "", "", "", ""};
        /// <summary>
        /// now_scr_msg and save_now_scr_msg both have four null slots, so copying element by
        /// element between them stays in bounds for indices 0 to 3.
        /// </summary>
        public System.String[] now_scr_msg=new System.String[4];
        public System.String[] save_now_scr_msg=new System.String[4];
        /// <summary>
        /// scr_keep_msg has 50 slots, the same as scr_keep_name_idx, so one index 0..49 reaches a
        /// string and its Int16 partner; scr_keep_msg_line and scr_msg_draw_flg have only four, so
        /// the same index throws there above 3.
        /// </summary>
        public System.String[] scr_keep_msg=new System.String[50];
        public System.Int32[] scr_keep_msg_line=new System.Int32[4];
        public System.Int16[] scr_keep_name_idx=new System.Int16[50];
        public System.Int32[] scr_msg_draw_flg=new System.Int32[4];
        /// <summary>
        /// 256 signed bytes, zero at start; each stored value must fit -128..127.
        /// </summary>
        public System.SByte[] sys_save=new System.SByte[256];
        /// <summary>
        /// The btl_* Int16 arrays from here, like most btl_chr_* arrays below, have 12 slots, so
        /// one index 0..11 selects the same entry in each of them; related arrays such as
        /// btl_emy_lv, btl_chr_shokugyou and btl_chr_death_turn have only four, and an index above
        /// 3 throws there.
        /// </summary>
        public System.Int16[] btl_act_que_tbl=new System.Int16[12];
        public System.Int16[] btl_chr_pos=new System.Int16[12];
        public System.Int16[] btl_chr_area=new System.Int16[12];
        public System.Int16[] btl_chr_down_x=new System.Int16[12];
        public System.Int16[] btl_chr_down_y=new System.Int16[12];
        public System.Int16[] btl_chr_top_y=new System.Int16[12];
        public System.Int16[] btl_chr_cen_x=new System.Int16[12];
        public System.Int16[] btl_chr_cen_y=new System.Int16[12];
        /// <summary>
        /// These four jagged map arrays have 256 outer slots holding null; map_emy_data[i][j]
        /// throws NullReferenceException until an inner array is assigned to map_emy_data[i], and
        /// inner arrays may differ in length from one slot to the next.
        /// </summary>
        public System.SByte[][] map_emy_data=new System.SByte[256][];
        public System.SByte[][] map_ex_data=new System.SByte[256][];
        public System.SByte[][] map_ex2_data=new System.SByte[256][];
        public System.Int16[][] map_ex_data_hit=new System.Int16[256][];
        /// <summary>
        /// Every v2_scr_* and v2_mini_scr_* array here has two Int32 slots, so each name holds one
        /// value at index 0 and one at index 1. Int32 allows values far beyond the -32,768..32,767
        /// range of the Int16 arrays elsewhere in this class.
        /// </summary>
        public System.Int32[] v2_scr_x=new System.Int32[2];
        public System.Int32[] v2_scr_y=new System.Int32[2];
        public System.Int32[] v2_scr_min_x=new System.Int32[2];
        public System.Int32[] v2_scr_min_y=new System.Int32[2];
        public System.Int32[] v2_scr_max_x=new System.Int32[2];
        public System.Int32[] v2_scr_max_y=new System.Int32[2];
        public System.Int32[] v2_scr_put_size_x=new System.Int32[2];
        public System.Int32[] v2_scr_put_size_y=new System.Int32[2];
        public System.Int32[] v2_scr_ofs_x=new System.Int32[2];
        public System.Int32[] v2_scr_ofs_y=new System.Int32[2];
        public System.Int32[] v2_scr_put_dot_size_x=new System.Int32[2];
        public System.Int32[] v2_scr_put_dot_size_y=new System.Int32[2];
        public System.Int32[] v2_mini_scr_x=new System.Int32[2];
        public System.Int32[] v2_mini_scr_y=new System.Int32[2];
        public System.Int32[] v2_mini_scr_put_size_x=new System.Int32[2];
        public System.Int32[] v2_mini_scr_put_size_y=new System.Int32[2];
        public System.Int32[] v2_mini_scr_put_dot_size_x=new System.Int32[2];
        public System.Int32[] v2_mini_scr_put_dot_size_y=new System.Int32[2];
        /// <summary>
        /// 50 outer slots, each null until an Int16[] is assigned.
        /// </summary>
        public System.Int16[][] scr_stop=new System.Int16[50][];
        /// <summary>
        /// Four null slots, unlike the two strings after it, which start as "" so that appending
        /// with + works without a null check.
        /// </summary>
        public System.String[] any_str=new System.String[4];
        public System.String diaStr="";
        public System.String diaSubStr="";
        /// <summary>
        /// 6736 Int16 slots (13,472 bytes). all_idx after it has only 1684, so an index above 1683
        /// is valid here but throws there.
        /// </summary>
        public System.Int16[] all_ptn=new System.Int16[6736];
        public System.Int16[] all_idx=new System.Int16[1684];
        public System.SByte[] img_type_tbl=new System.SByte[79];
        public System.SByte[] resDat=new System.SByte[1200];
        /// <summary>
        /// efe_draw_slide_x and efe_draw_slide_spd both have 32 Int16 slots, so one index 0..31
        /// covers both.
        /// </summary>
        public System.Int16[] efe_draw_slide_x=new System.Int16[32];
        public System.Int16[] efe_draw_slide_spd=new System.Int16[32];
        /// <summary>
        /// mov_yuka_x, mov_yuka_y and mov_yuka_chk_chr each have two Int16 slots; trwWlk and
        /// pro_img_flg below are two-slot SByte arrays.
        /// </summary>
        public System.Int16[] mov_yuka_x=new System.Int16[2];
        public System.Int16[] mov_yuka_y=new System.Int16[2];
        public System.Int16[] mov_yuka_chk_chr=new System.Int16[2];
        public System.SByte[] trwWlk=new System.SByte[2];
        /// <summary>
        /// 524,288 signed bytes, which is 512 × 1024: about half a megabyte allocated with every
        /// GameLib instance whether used or not. It is the largest single buffer in this class,
        /// ahead of scr_data's 140,000.
        /// </summary>
        public System.SByte[] any_buff=new System.SByte[524288];
        public System.SByte[] pro_img_flg=new System.SByte[2];
        /// <summary>
        /// shop_item_list, shop_price_list and shop_buy_num_list have 450 slots, as does
        /// have_item_list, so one index 0..449 lines them up. Prices are Int32, reaching
        /// 2,147,483,647, while the item and count arrays are Int16, capped at 32,767; a larger
        /// number cast into an Int16 wraps, so (short)50000 becomes -15,536.
        /// </summary>
        public System.Int16[] shop_item_list=new System.Int16[450];
        public System.Int32[] shop_price_list=new System.Int32[450];
        public System.Int16[] shop_buy_num_list=new System.Int16[450];
        /// <summary>
        /// A rectangular [22,3] block of 66 SByte values in one allocation, indexed as
        /// chr_ani_end_req[i, j] with i in 0..21 and j in 0..2. GetLength(0) is 22 but Length is
        /// 66, so a loop over the first index must use GetLength.
        /// </summary>
        public System.SByte[,] chr_ani_end_req=new System.SByte[22,3];
        /// <summary>
        /// Rectangular [22,2] Int32 block; its first dimension of 22 matches obj_ani_end_req_name
        /// and btl_obj_ani_req, so one index 0..21 reaches all three.
        /// </summary>
        public System.Int32[,] obj_ani_end_req_dat=new System.Int32[22,2];
        public System.String[] obj_ani_end_req_name=new System.String[22];
        /// <summary>
        /// Each of the 22 slots starts at default(gameSystem.ObjAniReq). That is null if the type
        /// is a class and a zero-filled value if it is a struct, so no slot can be assumed to hold
        /// a built object.
        /// </summary>
        public gameSystem.ObjAniReq[] btl_obj_ani_req=new gameSystem.ObjAniReq[22];
        public System.Int16[] have_item_list=new System.Int16[450];
        /// <summary>
        /// 102 outer slots, each null until an inner SByte array is assigned.
        /// </summary>
        public System.SByte[][] map_worp=new System.SByte[102][];
        public System.Int16[] tmp_hensu=new System.Int16[605];
        /// <summary>
        /// sav_tmp_dat and sav_tmp_dat_name each have five null outer slots; sav_tmp_dat_name[i]
        /// must receive a String[] before any name can be stored at sav_tmp_dat_name[i][j].
        /// </summary>
        public System.Int16[][] sav_tmp_dat=new System.Int16[5][];
        public System.String[][] sav_tmp_dat_name=new System.String[5][];
        public System.Int16[] bh_item_list=new System.Int16[322];
        /// <summary>
        /// auto_brain_hosei_chk and brain_action_time have four slots, btbg_act_koma 20 and
        /// ply_name_tbl 30 null strings.
        /// </summary>
        public System.SByte[] auto_brain_hosei_chk=new System.SByte[4];
        public System.SByte[] brain_action_time=new System.SByte[4];
        public System.Int16[] btbg_act_koma=new System.Int16[20];
        public System.String[] ply_name_tbl=new System.String[30];
        /// <summary>
        /// Rectangular [6,14] table of 84 SByte values, with the first index in 0..5 and the second
        /// in 0..13.
        /// </summary>
        public System.SByte[,] job_brain_tbl=new System.SByte[6,14];
        public System.SByte[] sort_chr_tbl=new System.SByte[4];
        public System.Int16[] input_name=new System.Int16[18];
        /// <summary>
        /// map_item_max_keep_tbl, map_mon_put_dat and map_mon_pat_tbl are jagged with 4, 6 and 3
        /// outer slots, and each inner slot is null at start; tbox_map_idx_tbl is a flat 32-slot
        /// SByte array.
        /// </summary>
        public System.SByte[][] map_item_max_keep_tbl=new System.SByte[4][];
        public System.SByte[] tbox_map_idx_tbl=new System.SByte[32];
        public System.Int16[][] map_mon_put_dat=new System.Int16[6][];
        public System.Int16[] map_mon_use_img=new System.Int16[3];
        public System.Int16[][] map_mon_pat_tbl=new System.Int16[3][];
        public System.Int16[] btl_emy_lv=new System.Int16[4];
        /// <summary>
        /// Four null outer slots; monster_dat_tbl_uni below is a flat 22-slot Int32 array of a
        /// different length and shape, so the two cannot share an index scheme.
        /// </summary>
        public System.Int32[][] monster_dat_tbl=new System.Int32[4][];
        public System.Int32[] monster_dat_tbl_uni=new System.Int32[22];
        public System.Int16[] now_monster_group_tbl=new System.Int16[4];
        public System.Int32[] efe_para_fix=new System.Int32[4];
        public System.Int32[] e_pos=new System.Int32[2];
        /// <summary>
        /// 300 outer slots, each null until an Int16[] is stored.
        /// </summary>
        public System.Int16[][] _tex_size=new System.Int16[300][];
        /// <summary>
        /// srnd_x, srnd_y, srnd_z and srnd_w each hold two Int64 values starting at 0, so index 0
        /// and index 1 each give one set of four.
        /// </summary>
        public System.Int64[] srnd_x=new System.Int64[2];
        public System.Int64[] srnd_y=new System.Int64[2];
        public System.Int64[] srnd_z=new System.Int64[2];
        public System.Int64[] srnd_w=new System.Int64[2];
        /// <summary>
        /// 256 Int64 entries, all 0 at construction, so a lookup made before the table is filled
        /// returns 0.
        /// </summary>
        public System.Int64[] crc_table=new System.Int64[256];
        /// <summary>
        /// getItem, getItemEmyLv, getItemRareLv and getWepSetIdx share a length of 14 Int16 slots,
        /// so one index 0..13 lines up across them.
        /// </summary>
        public System.Int16[] getItem=new System.Int16[14];
        public System.Int16[] getItemEmyLv=new System.Int16[14];
        public System.Int16[] getItemRareLv=new System.Int16[14];
        public System.Int16[] getWepSetIdx=new System.Int16[14];
        public System.Int16[] image_ptn=new System.Int16[165];
        /// <summary>
        /// keep_wep_tbl, keep_amr_tbl and keep_ace_tbl each have six Int16 slots; ret_btl_pha has
        /// five Int32 and keep_death_hp four.
        /// </summary>
        public System.Int16[] keep_wep_tbl=new System.Int16[6];
        public System.Int16[] keep_amr_tbl=new System.Int16[6];
        public System.Int16[] keep_ace_tbl=new System.Int16[6];
        public System.Int32[] ret_btl_pha=new System.Int32[5];
        public System.Int32[] keep_death_hp=new System.Int32[4];
        /// <summary>
        /// Ten outer slots, each null until an Int32[] is assigned.
        /// </summary>
        public System.Int32[][] draw_2d_req_efe_tbl=new System.Int32[10][];
        /// <summary>
        /// steal_item_no has 16 slots, as do steal_msg and steal_wep_set_idx further down, so one
        /// index 0..15 fits all three.
        /// </summary>
        public System.Int16[] steal_item_no=new System.Int16[16];
        public System.Int16[] btl_emy_no=new System.Int16[4];
        /// <summary>
        /// takara_spd, takara_item_idx and its _kp copy, and both takara_kara_flg arrays all have
        /// four slots; the Boolean ones start false.
        /// </summary>
        public System.Int16[] takara_spd=new System.Int16[4];
        public System.Int16[] takara_item_idx=new System.Int16[4];
        public System.Int16[] takara_item_idx_kp=new System.Int16[4];
        public System.Boolean[] takara_kara_flg=new System.Boolean[4];
        public System.Boolean[] takara_kara_flg_kp=new System.Boolean[4];
        /// <summary>
        /// 12 outer slots, each null until an Int16[] is assigned.
        /// </summary>
        public System.Int16[][] btl_get_skill=new System.Int16[12][];
        public System.Int16[] mon_set_area_tbl=new System.Int16[4];
        public System.SByte[] req_sound=new System.SByte[2];
        /// <summary>
        /// lvup_cnt and lvup_ani are jagged with four outer slots, whereas lvup_flg, job_lvup_flg,
        /// skl_get_flg and get_skill_tbl_idx have twelve, so an index 4..11 that is valid for those
        /// throws on this pair.
        /// </summary>
        public System.SByte[][] lvup_cnt=new System.SByte[4][];
        public System.SByte[][] lvup_ani=new System.SByte[4][];
        public System.Boolean[] lvup_flg=new System.Boolean[12];
        public System.Boolean[] job_lvup_flg=new System.Boolean[12];
        public System.Boolean[] skl_get_flg=new System.Boolean[12];
        public System.SByte[] get_skill_tbl_idx=new System.SByte[12];
        public System.SByte[] kabaware_chr_idx=new System.SByte[4];
        /// <summary>
        /// Four outer slots, null until assigned.
        /// </summary>
        public System.SByte[][] btl_mon_ev_cnt=new System.SByte[4][];
        /// <summary>
        /// 4000 outer slots with two jagged levels below. btl_dam_moji[i] is null, so
        /// btl_dam_moji[i][j] throws until an SByte[][] is assigned there, and
        /// btl_dam_moji[i][j][k] also needs btl_dam_moji[i][j] assigned. The 4000 length matches
        /// req_dam_tbl_num, req_dam_tbl and btl_tag_set_tbl.
        /// </summary>
        public System.SByte[][][] btl_dam_moji=new System.SByte[4000][][];
        /// <summary>
        /// result_skl_get_win_time and result_skl_get_win_flg share three slots.
        /// </summary>
        public System.SByte[] result_skl_get_win_time=new System.SByte[3];
        public System.Boolean[] result_skl_get_win_flg=new System.Boolean[3];
        /// <summary>
        /// kabau_dam_draw_wait through stat_icon_draw_time are four-slot arrays starting at 0 or
        /// false. An SByte counter here wraps past 127: x[i]++ on 127 gives -128 in C#'s default
        /// unchecked context.
        /// </summary>
        public System.SByte[] kabau_dam_draw_wait=new System.SByte[4];
        public System.SByte[] now_ani_ptn_idx=new System.SByte[4];
        public System.SByte[] steal_kaisuu=new System.SByte[4];
        public System.SByte[] hard_skin_num=new System.SByte[4];
        public System.SByte[] mamoru_num=new System.SByte[4];
        public System.SByte[] kenbutu_num=new System.SByte[4];
        public System.Boolean[] money_dream_use_flg=new System.Boolean[4];
        public System.Boolean[] btl_emy_item_sell_flg=new System.Boolean[4];
        public System.SByte[] btl_emy_atk_tag=new System.SByte[4];
        public System.SByte[] stat_icon_draw_time=new System.SByte[4];
        /// <summary>
        /// steal_end_chk and btl_mon_ev_chk are jagged Boolean arrays with four outer slots, each
        /// null until an inner array is assigned.
        /// </summary>
        public System.Boolean[][] steal_end_chk=new System.Boolean[4][];
        public System.Boolean[][] btl_mon_ev_chk=new System.Boolean[4][];
        public System.Boolean[] death_dam_req_flg=new System.Boolean[4];
        /// <summary>
        /// action_two_flg and buki_kouka_chk_flg have 12 slots, while dam_bar_write_flg,
        /// dam_tenmetu_flg and tag_lock_idx below have four.
        /// </summary>
        public System.Boolean[] action_two_flg=new System.Boolean[12];
        public System.Boolean[] buki_kouka_chk_flg=new System.Boolean[12];
        public System.Boolean[] dam_bar_write_flg=new System.Boolean[4];
        public System.Boolean[] dam_tenmetu_flg=new System.Boolean[4];
        public System.SByte[] tag_lock_idx=new System.SByte[4];
        public System.String[] steal_msg=new System.String[16];
        public System.Int16[] steal_wep_set_idx=new System.Int16[16];
        /// <summary>
        /// Six Int16 slots.
        /// </summary>
        public System.Int16[] mst_img_tbl=new System.Int16[6];
        /// <summary>
        /// From btl_chr_ptn to dam_keep_tbl every array is Int32 with 12 slots, so values up to
        /// 2,147,483,647 fit. The hp and sp groups (current, _write, _max, _max_kp) have equal
        /// lengths, so one index copies between them without leaving bounds.
        /// </summary>
        public System.Int32[] btl_chr_ptn=new System.Int32[12];
        public System.Int32[] btl_chr_hp=new System.Int32[12];
        public System.Int32[] btl_chr_hp_write=new System.Int32[12];
        public System.Int32[] btl_chr_hp_max=new System.Int32[12];
        public System.Int32[] btl_chr_hp_max_kp=new System.Int32[12];
        public System.Int32[] btl_chr_sp=new System.Int32[12];
        public System.Int32[] btl_chr_sp_max=new System.Int32[12];
        public System.Int32[] btl_chr_sp_max_kp=new System.Int32[12];
        public System.Int32[] btl_chr_sp_write=new System.Int32[12];
        public System.Int32[] btl_chr_bp_write=new System.Int32[12];
        public System.Int32[] btl_chr_flg=new System.Int32[12];
        public System.Int32[] btl_chr_flg2=new System.Int32[12];
        public System.Int32[] btl_chr_flg3=new System.Int32[12];
        public System.Int32[] dam_keep_tbl=new System.Int32[12];
        /// <summary>
        /// The btl_chr_str through btl_chr_agl2 stats are Int16 with 12 slots. A result computed as
        /// int must be cast to fit, and (short)40000 stores -25,536, so values kept here are
        /// bounded by -32,768..32,767.
        /// </summary>
        public System.Int16[] btl_chr_str=new System.Int16[12];
        public System.Int16[] btl_chr_str2=new System.Int16[12];
        public System.Int16[] btl_chr_atk2=new System.Int16[12];
        public System.Int16[] btl_chr_def=new System.Int16[12];
        public System.Int16[] btl_chr_def2=new System.Int16[12];
        public System.Int16[] btl_chr_vit=new System.Int16[12];
        public System.Int16[] btl_chr_mnd=new System.Int16[12];
        public System.Int16[] btl_chr_mnd2=new System.Int16[12];
        public System.Int16[] btl_chr_mdef=new System.Int16[12];
        public System.Int16[] btl_chr_mdef2=new System.Int16[12];
        public System.Int16[] btl_chr_agl=new System.Int16[12];
        public System.Int16[] btl_chr_agl2=new System.Int16[12];
        /// <summary>
        /// btl_chr_stat is Int32, wider than the Int16 stat arrays on either side of it.
        /// </summary>
        public System.Int32[] btl_chr_stat=new System.Int32[12];
        public System.Int16[] btl_chr_size=new System.Int16[12];
        public System.Int16[] btl_chr_turn=new System.Int16[12];
        public System.Int16[] btl_chr_skill=new System.Int16[12];
        public System.Int16[] btl_chr_img_no=new System.Int16[12];
        public System.Int16[] btl_chr_col_no=new System.Int16[12];
        public System.Int16[] btl_chr_img_idx=new System.Int16[12];
        /// <summary>
        /// The btl_chr_add_* arrays, their *2 variants and the btl_chr_*_keep arrays are all
        /// Int16[12], so each keep array can hold a copy of its matching stat at the same index
        /// with no cast.
        /// </summary>
        public System.Int16[] btl_chr_add_str=new System.Int16[12];
        public System.Int16[] btl_chr_add_def=new System.Int16[12];
        public System.Int16[] btl_chr_add_agl=new System.Int16[12];
        public System.Int16[] btl_chr_add_mnd=new System.Int16[12];
        public System.Int16[] btl_chr_add_mdef=new System.Int16[12];
        public System.Int16[] btl_chr_add_str2=new System.Int16[12];
        public System.Int16[] btl_chr_add_def2=new System.Int16[12];
        public System.Int16[] btl_chr_add_agl2=new System.Int16[12];
        public System.Int16[] btl_chr_add_mnd2=new System.Int16[12];
        public System.Int16[] btl_chr_add_mdef2=new System.Int16[12];
        public System.Int16[] btl_chr_str_keep=new System.Int16[12];
        public System.Int16[] btl_chr_def_keep=new System.Int16[12];
        public System.Int16[] btl_chr_mnd_keep=new System.Int16[12];
        public System.Int16[] btl_chr_mdef_keep=new System.Int16[12];
        public System.Int16[] btl_chr_agl_keep=new System.Int16[12];
        public System.Int16[] btl_chr_width=new System.Int16[12];
        public System.Int16[] btl_chr_height=new System.Int16[12];
        public System.Single[] btl_chr_pos_ofsz=new System.Single[12];
        /// <summary>
        /// btl_chr_alpha is Int16 while btl_chr_alpha_now is Single; moving a value from the Single
        /// to the Int16 needs an explicit cast that drops the fraction, so (short)12.9f is 12.
        /// </summary>
        public System.Int16[] btl_chr_alpha=new System.Int16[12];
        public System.Single[] btl_chr_alpha_now=new System.Single[12];
        public System.Int32[] btl_damage_keep=new System.Int32[12];
        /// <summary>
        /// btl_chr_col, btl_chr_scale and btl_chr_scale_kp are rectangular [12,3] Single blocks of
        /// 36 floats each, all 0f at construction rather than 1f. The first index 0..11 matches the
        /// other 12-slot btl_chr_* arrays, and the second index 0..2 selects one of three
        /// components.
        /// </summary>
        public System.Single[,] btl_chr_col=new System.Single[12,3];
        public System.Single[,] btl_chr_scale=new System.Single[12,3];
        public System.Single[,] btl_chr_scale_kp=new System.Single[12,3];
        /// <summary>
        /// emy_req_use_item has four slots; the btl_chr_ptn_* arrays after it have twelve.
        /// </summary>
        public System.Int16[] emy_req_use_item=new System.Int16[4];
        public System.Int16[] btl_chr_ptn_chg=new System.Int16[12];
        public System.Int16[] btl_chr_now_ptn=new System.Int16[12];
        public System.Int16[] btl_chr_ptn_chg_time=new System.Int16[12];
        public System.Int16[] btl_chr_ptn_chg_idx=new System.Int16[12];
        /// <summary>
        /// btl_efe_obj_id, btl_efe_obj_id_tag and btl_efe_obj_id_ijou have eight GameObject slots
        /// and btl_efe_obj_id_emy has four, all null at first. Unity overloads ==, so a slot whose
        /// GameObject has been destroyed also compares equal to null while the reference is still
        /// stored.
        /// </summary>
        public UnityEngine.GameObject[] btl_efe_obj_id=new UnityEngine.GameObject[8];
        public UnityEngine.GameObject[] btl_efe_obj_id_emy=new UnityEngine.GameObject[4];
        public UnityEngine.GameObject[] btl_efe_obj_id_tag=new UnityEngine.GameObject[8];
        public UnityEngine.GameObject[] btl_efe_obj_id_ijou=new UnityEngine.GameObject[8];
        /// <summary>
        /// btl_chr_stat_counter, btl_stat_chk_start_cnt and btl_stat_chk_max_cnt each have 12 outer
        /// slots, null until an inner SByte[] is assigned.
        /// </summary>
        public System.SByte[][] btl_chr_stat_counter=new System.SByte[12][];
        public System.SByte[][] btl_stat_chk_start_cnt=new System.SByte[12][];
        public System.SByte[][] btl_stat_chk_max_cnt=new System.SByte[12][];
        public System.SByte[] btl_chr_skill_tag=new System.SByte[12];
        public System.Int16[] btl_up_damage=new System.Int16[12];
        /// <summary>
        /// btl_chr_lv is SByte, so a stored level above 127 would wrap to a negative value.
        /// </summary>
        public System.SByte[] btl_chr_lv=new System.SByte[12];
        /// <summary>
        /// btl_mst_tag_thk, btl_mst_zoku, btl_mst_skl_tbl_no and skill_fore_use_flg have four
        /// slots, while btl_ref_draw_time and the arrays from btl_chr_vector to nor_atk_cri_flg
        /// have twelve.
        /// </summary>
        public System.SByte[] btl_mst_tag_thk=new System.SByte[4];
        public System.SByte[] btl_mst_zoku=new System.SByte[4];
        public System.SByte[] btl_mst_skl_tbl_no=new System.SByte[4];
        public System.SByte[] btl_ref_draw_time=new System.SByte[12];
        public System.SByte[] skill_fore_use_flg=new System.SByte[4];
        public System.SByte[] btl_chr_vector=new System.SByte[12];
        public System.Int16[] over_kill_num=new System.Int16[12];
        public System.SByte[] btl_chr_ptn_chg_req=new System.SByte[12];
        public System.SByte[] skl_count=new System.SByte[12];
        public System.Boolean[] nor_atk_hit_flg=new System.Boolean[12];
        public System.Boolean[] nor_atk_cri_flg=new System.Boolean[12];
        /// <summary>
        /// Rectangular [4,22] Boolean block of 88 flags, all false; its second length of 22 matches
        /// chr_ani_end_req's first.
        /// </summary>
        public System.Boolean[,] btl_ply_animation_ply_flg=new System.Boolean[4,22];
        public System.Single[] kp_add_fuyuu_ofs_y=new System.Single[12];
        public System.Int16[] use_zoku_tbl=new System.Int16[5];
        /// <summary>
        /// btl_chr_alpha_req, btl_chr_color_req, btl_chr_trans_req, btl_chr_rotate_req,
        /// btl_chr_scale_req and btl_chr_scale_req2 are rectangular with 30 rows and 5, 7, 6, 4, 6
        /// and 4 columns. All start at 0, and each row index 0..29 is valid in every one of them,
        /// so one row number addresses an entry across all of them and their *f companions.
        /// </summary>
        public System.Int16[,] btl_chr_alpha_req=new System.Int16[30,5];
        public System.Int16[,] btl_chr_color_req=new System.Int16[30,7];
        public System.Int16[,] btl_chr_trans_req=new System.Int16[30,6];
        /// <summary>
        /// 30×2 Vector3 block; each element starts at Vector3.zero.
        /// </summary>
        public UnityEngine.Vector3[,] btl_chr_trans_reqf=new UnityEngine.Vector3[30,2];
        public System.Int16[,] btl_chr_rotate_req=new System.Int16[30,4];
        /// <summary>
        /// 30×2 Quaternion block. default(Quaternion) is (0,0,0,0), not Quaternion.identity, so a
        /// slot that was never written is not a valid rotation and must be set before being used as
        /// one.
        /// </summary>
        public UnityEngine.Quaternion[,] btl_chr_rotate_reqf=new UnityEngine.Quaternion[30,2];
        public System.Int16[,] btl_chr_scale_req=new System.Int16[30,6];
        public System.Int16[,] btl_chr_scale_req2=new System.Int16[30,4];
        /// <summary>
        /// 30×2 Vector3 block, zero at start, with the same 30 rows as btl_chr_scale_req2.
        /// </summary>
        public UnityEngine.Vector3[,] btl_chr_scale_req2f=new UnityEngine.Vector3[30,2];
        /// <summary>
        /// Rectangular [6,6] Single block of 36 floats, all 0f.
        /// </summary>
        public System.Single[,] btl_chr_pos_dat=new System.Single[6,6];
        /// <summary>
        /// death_party_flg has three slots and change_party_idx two.
        /// </summary>
        public System.Boolean[] death_party_flg=new System.Boolean[3];
        public System.SByte[] change_party_idx=new System.SByte[2];
        /// <summary>
        /// btl_chr_shokugyou and btl_chr_syuzoku have four slots, not twelve like most btl_chr_*
        /// arrays, so indices 4..11 that work there throw here.
        /// </summary>
        public System.SByte[] btl_chr_shokugyou=new System.SByte[4];
        public System.SByte[] btl_chr_syuzoku=new System.SByte[4];
        /// <summary>
        /// req_dam_tbl_num, req_dam_tbl and btl_tag_set_tbl share the 4000 length of btl_dam_moji;
        /// req_dam_tbl is jagged, and each of its 4000 inner slots starts null.
        /// </summary>
        public System.Int32[] req_dam_tbl_num=new System.Int32[4000];
        public System.Int16[][] req_dam_tbl=new System.Int16[4000][];
        public System.Int16[] btl_tag_set_tbl=new System.Int16[4000];
        /// <summary>
        /// Four outer slots, null until each receives an Int16[]; btl_mon_name holds four null
        /// strings.
        /// </summary>
        public System.Int16[][] btl_emy_skill=new System.Int16[4][];
        public System.SByte[] btl_chr_death_turn=new System.SByte[4];
        public System.String[] btl_mon_name=new System.String[4];
        public System.Int32[] btl_chr_drain_damage=new System.Int32[12];
        /// <summary>
        /// Rectangular [24,4] Int16 block of 96 values.
        /// </summary>
        public System.Int16[,] btl_command_dat=new System.Int16[24,4];
        public System.Int16[] btl_mst_thk=new System.Int16[4];
        /// <summary>
        /// 12 Int32 slots; keep_act_que_tbl below is a [12,2] rectangular Int16 block whose first
        /// dimension matches.
        /// </summary>
        public System.Int32[] btl_act_que_time_cnt=new System.Int32[12];
        public System.Int16[,] keep_act_que_tbl=new System.Int16[12,2];
        /// <summary>
        /// Four flag arrays of four Booleans each, all false.
        /// </summary>
        public System.Boolean[] kp_leader_emy_flg=new System.Boolean[4];
        public System.Boolean[] kp_kachin_emy_flg=new System.Boolean[4];
        public System.Boolean[] kp_big_emy_flg=new System.Boolean[4];
        public System.Boolean[] kp_small_emy_flg=new System.Boolean[4];
        /// <summary>
        /// MoveChr and every move_* array (not wk_move_*) have 16 outer slots, so one index 0..15
        /// addresses one entry across them. The jagged ones, such as move_pos_x and move_muki,
        /// start with null inner slots, so each needs an inner array assigned before element
        /// access.
        /// </summary>
        public System.Int32[] MoveChr=new System.Int32[16];
        public System.Int32[] move_pos_idx=new System.Int32[16];
        public System.Int32[] move_pos_cnt=new System.Int32[16];
        public System.Int32[] move_lop_flg=new System.Int32[16];
        public System.Int32[] move_wait_time=new System.Int32[16];
        public System.Int16[] move_chr_spd_mem=new System.Int16[16];
        public System.Int16[][] move_pos_x=new System.Int16[16][];
        public System.Int16[][] move_pos_y=new System.Int16[16][];
        public System.Int16[][] move_spd=new System.Int16[16][];
        public System.Int16[][] move_wait=new System.Int16[16][];
        public System.SByte[][] move_muki=new System.SByte[16][];
        public System.SByte[][] move_jmp=new System.SByte[16][];
        public System.SByte[][] move_pyon_cnt=new System.SByte[16][];
        public System.Int32[][] move_flg_set=new System.Int32[16][];
        public System.Int32[][] move_flg_clr=new System.Int32[16][];
        public System.SByte[][] move_pyon_rot=new System.SByte[16][];
        public System.SByte[][] move_ang=new System.SByte[16][];
        public System.SByte[][] move_ang_cnt=new System.SByte[16][];
        public System.SByte[][] move_alpha=new System.SByte[16][];
        public System.SByte[][] move_alpha_time=new System.SByte[16][];
        public System.SByte[][] move_pyon_rot_frame=new System.SByte[16][];
        public System.SByte[][] move_draw_ofx=new System.SByte[16][];
        public System.SByte[][] move_draw_ofy=new System.SByte[16][];
        public System.SByte[][] move_blend_add=new System.SByte[16][];
        public System.SByte[][] move_blend_add_cnt=new System.SByte[16][];
        public System.SByte[][] move_blend_add_time=new System.SByte[16][];
        /// <summary>
        /// move_pos_z and move_zspd are Int32 while move_pos_x and move_pos_y are Int16, so a value
        /// moved from the z arrays into an x or y slot needs a cast and can wrap: 70000 cast to
        /// short gives 4464.
        /// </summary>
        public System.Int32[][] move_pos_z=new System.Int32[16][];
        public System.Int32[][] move_zspd=new System.Int32[16][];
        /// <summary>
        /// These move_alpha_* and move_blend_add_* arrays are flat, with one value per index 0..15.
        /// </summary>
        public System.Int32[] move_alpha_obj=new System.Int32[16];
        public System.Int32[] move_alpha_now=new System.Int32[16];
        public System.Int32[] move_alpha_spd=new System.Int32[16];
        public System.SByte[] move_blend_add_base=new System.SByte[16];
        public System.Int32[] move_blend_add_cnt_max=new System.Int32[16];
        public System.Int32[] move_blend_add_cnt_now=new System.Int32[16];
        public System.Int32[] move_blend_add_spd=new System.Int32[16];
        /// <summary>
        /// Most wk_move_* arrays have 20 slots, four more than the move_* outer arrays, so an index
        /// 16..19 valid here is out of range there; wk_move_blend_add_cnt and
        /// wk_move_blend_add_time have 16.
        /// </summary>
        public System.Int16[] wk_move_pos_x=new System.Int16[20];
        public System.Int16[] wk_move_pos_y=new System.Int16[20];
        public System.Int16[] wk_move_spd=new System.Int16[20];
        public System.Int16[] wk_move_wait=new System.Int16[20];
        public System.SByte[] wk_move_muki=new System.SByte[20];
        public System.SByte[] wk_move_jmp=new System.SByte[20];
        public System.SByte[] wk_move_pyon_cnt=new System.SByte[20];
        public System.Int32[] wk_move_flg_set=new System.Int32[20];
        public System.Int32[] wk_move_flg_clr=new System.Int32[20];
        public System.SByte[] wk_move_pyon_rot=new System.SByte[20];
        /// <summary>
        /// 16 outer slots, null until assigned; wk_move_pru_cnt below is a flat 20-slot array.
        /// </summary>
        public System.SByte[][] move_pru_cnt=new System.SByte[16][];
        public System.SByte[] wk_move_pru_cnt=new System.SByte[20];
        public System.SByte[] wk_move_ang=new System.SByte[20];
        public System.SByte[] wk_move_ang_cnt=new System.SByte[20];
        public System.SByte[] wk_move_alpha=new System.SByte[20];
        public System.SByte[] wk_move_alpha_time=new System.SByte[20];
        public System.SByte[] wk_move_pyon_rot_frame=new System.SByte[20];
        public System.SByte[] wk_move_draw_ofx=new System.SByte[20];
        public System.SByte[] wk_move_draw_ofy=new System.SByte[20];
        public System.SByte[] wk_move_blend_add=new System.SByte[20];
        public System.SByte[] wk_move_blend_add_cnt=new System.SByte[16];
        public System.SByte[] wk_move_blend_add_time=new System.SByte[16];
        public System.Int32[] wk_move_pos_z=new System.Int32[20];
        public System.Int32[] wk_move_zspd=new System.Int32[20];
        /// <summary>
        /// move_efe_para and move_snd_para have 16 outer slots and two jagged levels below, so
        /// move_efe_para[i][j][k] needs both move_efe_para[i] and move_efe_para[i][j] assigned;
        /// their wk_ forms have 20 slots and one level fewer.
        /// </summary>
        public System.SByte[][][] move_efe_para=new System.SByte[16][][];
        public System.SByte[][] wk_move_efe_para=new System.SByte[20][];
        public System.SByte[][][] move_snd_para=new System.SByte[16][][];
        public System.SByte[][] wk_move_snd_para=new System.SByte[20][];
        /// <summary>
        /// move_fset_para, move_hset_para and move_cmd_para are four-level Int16 arrays. Only the
        /// 16 outer slots exist at construction, and each of the three inner levels must be
        /// assigned before move_fset_para[i][j][k][l] can be read; their wk_ forms have 20 slots
        /// and three levels.
        /// </summary>
        public System.Int16[][][][] move_fset_para=new System.Int16[16][][][];
        public System.Int16[][][] wk_move_fset_para=new System.Int16[20][][];
        public System.Int16[][][][] move_hset_para=new System.Int16[16][][][];
        public System.Int16[][][] wk_move_hset_para=new System.Int16[20][][];
        public System.Int16[][][][] move_cmd_para=new System.Int16[16][][][];
        public System.Int16[][][] wk_move_cmd_para=new System.Int16[20][][];
        /// <summary>
        /// move_ptn_num is jagged with 16 outer slots, while wk_move_ptn_num is flat with 20.
        /// </summary>
        public System.Int16[][] move_ptn_num=new System.Int16[16][];
        public System.Int16[] wk_move_ptn_num=new System.Int16[20];
        /// <summary>
        /// scr_btl_wait and scr_btl_wait_chr are Int16 and scr_btl_wait_dat and scr_btl_wait_label
        /// are Int32, each four slots long.
        /// </summary>
        public System.Int16[] scr_btl_wait=new System.Int16[4];
        public System.Int16[] scr_btl_wait_chr=new System.Int16[4];
        public System.Int32[] scr_btl_wait_dat=new System.Int32[4];
        public System.Int32[] scr_btl_wait_label=new System.Int32[4];
        /// <summary>
        /// btl_que_chr_pos_ini and toki_btl_skl_use_select have 12 slots.
        /// </summary>
        public System.Int32[] btl_que_chr_pos_ini=new System.Int32[12];
        public System.Int16[] toki_btl_skl_use_select=new System.Int16[12];
        /// <summary>
        /// suberi_key and chr_ptn_lock hold two Int64 values each, starting at 0.
        /// </summary>
        public System.Int64[] suberi_key=new System.Int64[2];
               public System.Int64[] chr_ptn_lock=new System.Int64[2];
        /// <summary>
        /// chr_ptn_lock_wait, ply_spd_chg and ply_dam have two Int16 slots.
        /// </summary>
        public System.Int16[] chr_ptn_lock_wait=new System.Int16[2];
        public System.Int16[] ply_spd_chg=new System.Int16[2];
        public System.Int16[] ply_dam=new System.Int16[2];
               //====================================================
        //最新の描画方式（concat方式を使った、DRAW2Dではないメッシュでの描画方法）の為の二次ワーク
        //====================================================
        //リアルタイムにスクロールさせる座標の保存域
        public System.Int32[] v2_scr_now_x=new System.Int32[2];
        public System.Int32[] v2_scr_now_y=new System.Int32[2];
        //リアルタイムにスクロールする座標と、固定の位置に表示するスクロールを足すレジスタ
        public System.Int32[] v2_add_scr_x=new System.Int32[2];
        /// <summary>
        /// Int32 sums stored here wrap silently in C#'s default unchecked context: 2,147,483,647 +
        /// 1 becomes -2,147,483,648.
        /// </summary>
        public System.Int32[] v2_add_scr_y=new System.Int32[2];
        //直前のスクロール値保存
        public System.Int32[] v2_old_scr_x=new System.Int32[2];
        public System.Int32[] v2_old_scr_y=new System.Int32[2];
        //初登場の折に使う画面平行座標軸ワーク
        public System.Int32[] worp_x_ofs=new System.Int32[120];
        /// <summary>
        /// worp_x_ofs and worp_y_ofs have 120 Int32 slots, the same as worp_x, worp_para and
        /// makWorpIdx, so one index 0..119 reaches each.
        /// </summary>
        public System.Int32[] worp_y_ofs=new System.Int32[120];
        //画面内プレイアヤに乗っているキャラは二重に登録されてしまうのを防ぐ
        public System.Int32[] lift_chr_num=new System.Int32[10];
        /// <summary>
        /// lift_chr_num and lift_chr_flg share ten slots.
        /// </summary>
        public System.Int32[] lift_chr_flg=new System.Int32[10];
        //画面上で描画してるキャラ情報を保存してプレイヤキャラクタって事にして描画。後ろにならばされる
        public System.Int16[] gchr_up_disp_img=new System.Int16[8];
        /// <summary>
        /// The seven gchr_up_disp_* arrays share eight Int16 slots, so index 0..7 picks one full
        /// entry across them, with each value bounded by -32,768..32,767.
        /// </summary>
        public System.Int16[] gchr_up_disp_pat=new System.Int16[8];
        public System.Int16[] gchr_up_disp_x=new System.Int16[8];
        public System.Int16[] gchr_up_disp_y=new System.Int16[8];
        public System.Int16[] gchr_up_disp_pri=new System.Int16[8];
        public System.Int16[] gchr_up_disp_alp=new System.Int16[8];
        public System.Int16[] gchr_up_disp_zom=new System.Int16[8];
        //ブーメランを戻す為に元の位置を記録しておくメモリ
        public System.Int16[] bom_act_mov_pos=new System.Int16[2];
        /// <summary>
        /// bom_act_mov_pos and bom_act_mov_sub have two slots each, as does throw_chk_pos below.
        /// </summary>
        public System.Int16[] bom_act_mov_sub=new System.Int16[2];
        //槍投げを戻すポイント
        public System.Int16[] throw_chk_pos=new System.Int16[2];
        //ホーリーランスの残像用座標
        public System.Int16[] ply_efe_zan_x=new System.Int16[2];
        /// <summary>
        /// ply_efe_zan_x and ply_efe_zan_y are Int16 while ply_efe_zan_vec is SByte, all with two
        /// slots.
        /// </summary>
        public System.Int16[] ply_efe_zan_y=new System.Int16[2];
        public System.SByte[] ply_efe_zan_vec=new System.SByte[2];
        //リカバームーブ用座標値
        public System.Int16[] ply_rec_hp=new System.Int16[2];
        /// <summary>
        /// The ply_rec_* amounts and decrements are Int16, and the ply_rec_*Cnt and ply_fsh_*Cnt
        /// counters are SByte, so a counter passing 127 wraps to -128 on an unchecked increment;
        /// each has two slots.
        /// </summary>
        public System.Int16[] ply_rec_mp=new System.Int16[2];
        public System.Int16[] ply_rec_hpDec=new System.Int16[2];
        public System.Int16[] ply_rec_mpDec=new System.Int16[2];
        public System.SByte[] ply_rec_hpCnt=new System.SByte[2];
        public System.SByte[] ply_rec_mpCnt=new System.SByte[2];
        public System.SByte[] ply_fsh_hpCnt=new System.SByte[2];
        public System.SByte[] ply_fsh_mpCnt=new System.SByte[2];
        //キャラ移動失敗した時用の元々の座標情報を落下用に設定するメモリ
        public System.Int16[] chr_eve_pos_fall_x=new System.Int16[2];
        /// <summary>
        /// chr_eve_pos_fall_x and chr_eve_pos_fall_y have two slots, while ply_act_mov_pos and
        /// ply_act_mov_sub below have six, like ply_sub_jmp_pos.
        /// </summary>
        public System.Int16[] chr_eve_pos_fall_y=new System.Int16[2];
             public System.Int16[] ply_act_mov_pos=new System.Int16[6];
        public System.Int16[] ply_act_mov_sub=new System.Int16[6];
               //直前の座標を保存するワーク
        public System.Int32[] oldMapX=new System.Int32[2];
        public System.Int32[] oldMapY=new System.Int32[2];
               //=========================================================
        //こちらからは原則としてｶｰﾄﾞ連動ではないﾌﾟﾛｸﾞﾗﾑ用のﾜｰｸなので消さないように。
        //=========================================================
        //-----------------------------------------
        //強制移動系（進もうとしている先を使う、一番よく使うやつ）
        //-----------------------------------------
        public System.Int32[] ply_fmov_x=new System.Int32[2];
        /// <summary>
        /// ply_fmov_x through ply_fmov_spd_y are Int32 with two slots; ply_fmov_muki is SByte and
        /// must stay within -128..127.
        /// </summary>
        public System.Int32[] ply_fmov_y=new System.Int32[2];
        public System.Int32[] ply_fmov_spd=new System.Int32[2];
        public System.Int32[] ply_fmov_spd_x=new System.Int32[2];
        public System.Int32[] ply_fmov_spd_y=new System.Int32[2];
        public System.SByte[] ply_fmov_muki=new System.SByte[2];
        
        /// <summary>
        /// mst_eve_thk, mst_eve_num and mst_eve_pat share 20 slots; the first is SByte and the
        /// other two are Int32.
        /// </summary>
        public System.SByte[] mst_eve_thk=new System.SByte[20];
        public System.Int32[] mst_eve_num=new System.Int32[20];
        public System.Int32[] mst_eve_pat=new System.Int32[20];
               //=========================================================
        //連動型アイコン表示用ｺｰﾄﾞ
        //=========================================================
        //木箱壊した時に表示する木箱ｱｲｺﾝ用ﾜｰｸ画像種類データ用
        public System.SByte[] brk_hit_atr=new System.SByte[10];
        /// <summary>
        /// brk_hit_atr, brk_hit_cnt, brk_chr_x and brk_chr_y share ten slots.
        /// </summary>
        public System.SByte[] brk_hit_cnt=new System.SByte[10];
        public System.Int16[] brk_chr_x=new System.Int16[10];
        public System.Int16[] brk_chr_y=new System.Int16[10];
        //hp上げ系で、エフェクトが頻繁に再生されすぎない様にする為のワーク
        public System.SByte[] ply_slw_efe_cnt=new System.SByte[2];
        //hp上げ等のエフェクト間隔管理ﾜｰｸ
        public System.Int32[] ply_slw_cnt=new System.Int32[2];
        //リプレイ用の最後の座標を保存するﾜｰｸ
        public System.Int16[] ply_rep_pos_flg=new System.Int16[2];
        //仕掛けが発動したかどうかを保存するフラグ
        public System.SByte[] sikake_num=new System.SByte[2];
        //仕掛けが乗ってる位置を変化ごとに保存するワーク
        public System.Int16[] sikake_chk_y=new System.Int16[2];
        //箱を持っているキャラクタを覚えておくワーク
        public System.SByte[][] hako_nose_chr=new System.SByte[2][];
        //カードやり直し時のカード消えの表示値を出すワーク
        public System.SByte[] itemDspTch=new System.SByte[8];
        /// <summary>
        /// The itemDsp* arrays all have eight slots; the Pos and Bse values are Int32, and the Cnt,
        /// Efe, Idx and Spd values are Int16.
        /// </summary>
        public System.Int16[] itemDspCnt=new System.Int16[8];
        public System.Int16[] itemDspEfe=new System.Int16[8];
        public System.Int16[] itemDspIdx=new System.Int16[8];
        public System.Int32[] itemDspPosX=new System.Int32[8];
        public System.Int32[] itemDspPosY=new System.Int32[8];
        public System.Int32[] itemDspBseX=new System.Int32[8];
        public System.Int32[] itemDspBseY=new System.Int32[8];
        public System.Int16[] itemDspSpdX=new System.Int16[8];
        public System.Int16[] itemDspSpdY=new System.Int16[8];
        /// <summary>
        /// The bup* arrays and the face, mouth and tere type arrays all have three slots.
        /// </summary>
        public System.Int16[] bupNum=new System.Int16[3];
        public System.Int16[] bupPosX=new System.Int16[3];
        public System.Int16[] bupPosY=new System.Int16[3];
        public System.SByte[] bupOldNum=new System.SByte[3];
        public System.SByte[] bupImg=new System.SByte[3];
        public System.Int16[] bupCnt=new System.Int16[3];
        public System.Int16[] bupChr=new System.Int16[3];
        public System.SByte[] face_type=new System.SByte[3];
        public System.SByte[] mouth_type=new System.SByte[3];
        public System.SByte[] face_sub_type=new System.SByte[3];
        public System.SByte[] mouth_sub_type=new System.SByte[3];
        public System.SByte[] tere_type=new System.SByte[3];
             
        public System.Int16[] mimic_idx_tbl=new System.Int16[8];
               //============================================================
        //属性情報(360方向の8分の１区切りで待歩行可能性を保存)
        //============================================================
        public System.Int16[] atrWlk=new System.Int16[600];
        /// <summary>
        /// atrWlk, atrWlkCnt and chgWlk share 600 Int16 slots, a length no other group in this
        /// class uses.
        /// </summary>
        public System.Int16[] atrWlkCnt = new System.Int16[600];
        public System.Int16[] chgWlk=new System.Int16[600];
               //-----------------------------------------------------------------
        //ﾌﾟﾚｲﾔがひっくり返った時に使う回転中心座標値
        //-----------------------------------------------------------------
        public System.Int32[] draw_chr_line_fall=new System.Int32[2];
        /// <summary>
        /// Each *_fall array here is Int32 with two slots.
        /// </summary>
        public System.Int32[] draw_chr_zoom_fall=new System.Int32[2];
        public System.Int32[] draw_chr_zoom_idx_fall=new System.Int32[2];
        public System.Int32[] draw_fall_line_fall=new System.Int32[2];
        //###################################################
        //色々とパラメータを持つ弾のワーク
        //###################################################
        public System.Int32[] tama_sch=new System.Int32[1];
        /// <summary>
        /// Every tama_* array has exactly one slot, so index 0 is the only valid index and index 1
        /// throws IndexOutOfRangeException. The types vary between Int32, Int16 and SByte, so
        /// values moved between them need casts.
        /// </summary>
        public System.Int32[] tama_ofs_chr=new System.Int32[1];
        public System.Int32[] tama_flg=new System.Int32[1];
        public System.Int32[] tama_x=new System.Int32[1];
        public System.Int32[] tama_y=new System.Int32[1];
        public System.Int32[] tama_spd=new System.Int32[1];
        public System.Int32[] tama_spd_x=new System.Int32[1];
        public System.Int32[] tama_spd_y=new System.Int32[1];
        public System.Int32[] tama_spd_add=new System.Int32[1];
        public System.Int32[] tama_han=new System.Int32[1];
        public System.Int32[] tama_han_add=new System.Int32[1];
        public System.Int32[] tama_zan_x=new System.Int32[1];
        public System.Int32[] tama_zan_y=new System.Int32[1];
        public System.Int32[] tama_zan2_x=new System.Int32[1];
        public System.Int32[] tama_zan2_y=new System.Int32[1];
        public System.Int32[] tama_bef_zan_x=new System.Int32[1];
        public System.Int32[] tama_bef_zan_y=new System.Int32[1];
        public System.Int32[] tama_bef_zan2_x=new System.Int32[1];
        public System.Int32[] tama_bef_zan2_y=new System.Int32[1];
        /// <summary>
        /// tama_zof_x down to tama_data are single Int16 slots.
        /// </summary>
        public System.Int16[] tama_zof_x=new System.Int16[1];
        public System.Int16[] tama_zof_y=new System.Int16[1];
        public System.Int16[] tama_size_x=new System.Int16[1];
        public System.Int16[] tama_size_y=new System.Int16[1];
        public System.Int16[] tama_str=new System.Int16[1];
        public System.Int16[] tama_tim=new System.Int16[1];
        public System.Int16[] tama_deg=new System.Int16[1];
        public System.Int16[] tama_deg_add=new System.Int16[1];
        public System.Int16[] tama_near_search_deg=new System.Int16[1];
        public System.Int16[] tama_img=new System.Int16[1];  
        public System.Int16[] tama_img_pat=new System.Int16[1];
        public System.Int16[] tama_img_pat_base=new System.Int16[1];
        public System.Int16[] tama_zan_pat=new System.Int16[1];
        public System.Int16[] tama_zan_pat2=new System.Int16[1];
        public System.Int16[] tama_next_spd=new System.Int16[1];
        public System.Int16[] tama_next_deg=new System.Int16[1];
        public System.Int16[] tama_wait=new System.Int16[1];
        public System.Int16[] tama_life_cnt=new System.Int16[1];
        public System.Int16[] tama_make_chr=new System.Int16[1];
        public System.Int16[] tama_alpha=new System.Int16[1];
        public System.Int16[] tama_zoom=new System.Int16[1];
        public System.Int16[] tama_search_wait=new System.Int16[1];
        public System.Int16[] tama_search_dis=new System.Int16[1];
        public System.Int16[] tama_think_wait=new System.Int16[1];
        public System.Int16[] tama_data=new System.Int16[1];
        /// <summary>
        /// The remaining tama_* fields are single SByte slots, limited to -128..127.
        /// </summary>
        public System.SByte[] tama_map_not_hit_cnt=new System.SByte[1];
        public System.SByte[] tama_cnt=new System.SByte[1];
        public System.SByte[] tama_near_search_cnt=new System.SByte[1];
        public System.SByte[] tama_lv=new System.SByte[1];
        public System.SByte[] tama_efe=new System.SByte[1];
        public System.SByte[] tama_blink=new System.SByte[1];
        public System.SByte[] tama_height=new System.SByte[1];
        public System.SByte[] tama_ani_cnt=new System.SByte[1];
        public System.SByte[] tama_next=new System.SByte[1];
        public System.SByte[] tama_next_cnt=new System.SByte[1];
        public System.SByte[] tama_next_fre=new System.SByte[1];
               /// <summary>
               /// worp_y and worp_x are Int16 with 120 slots, as are the SByte worp_* arrays down
               /// to worp_bit_num and the Int32 size arrays; worp_para is jagged with 120 null
               /// inner slots.
               /// </summary>
               public System.Int16[] worp_y=new System.Int16[120];
        public System.Int16[] worp_x=new System.Int16[120];
        public System.SByte[] worp_flg=new System.SByte[120];
        public System.SByte[] worp_image_num=new System.SByte[120];
        public System.SByte[] worp_muki=new System.SByte[120];
        public System.SByte[] worp_height=new System.SByte[120];
        public System.SByte[] worp_para_cnt=new System.SByte[120];
        public System.SByte[] worp_map_name=new System.SByte[120];
        public System.SByte[] worp_bit_num=new System.SByte[120];
        public System.Int32[] worp_atr_size_x=new System.Int32[120];
        public System.Int32[] worp_atr_size_y=new System.Int32[120];
        public System.Int32[] worp_target_atr_size_x=new System.Int32[120];
        public System.Int32[] worp_target_atr_size_y=new System.Int32[120];
        public System.Int32[][] worp_para=new System.Int32[120][];
               /// <summary>
               /// gchr_atr_size_x and every gchr_* array down to gchr_height have 180 slots, as do
               /// mst_mov_par1, mst_mov_par2, mst_nxt_stp, mst_mov_typ, mst_mov_tim, gchr_think_val
               /// and makFlgIdx, so one index 0..179 reaches each.
               /// </summary>
               public System.Int32[] gchr_atr_size_x=new System.Int32[180];
        public System.Int32[] gchr_atr_size_y=new System.Int32[180];
        public System.Int32[] gchr_flg=new System.Int32[180];
        public System.Int32[] gchr_flg2=new System.Int32[180];
        /// <summary>
        /// gchr_x and gchr_y are Int16 while gchr_z is Int32, the same split as the old, object,
        /// bef and make forms; an x or y computed as int and cast here wraps outside
        /// -32,768..32,767.
        /// </summary>
        public System.Int16[] gchr_x=new System.Int16[180];
        public System.Int16[] gchr_y=new System.Int16[180];
        public System.Int32[] gchr_z=new System.Int32[180];
        public System.Int16[] gchr_old_x=new System.Int16[180];
        public System.Int16[] gchr_old_y=new System.Int16[180];
        public System.Int32[] gchr_old_z=new System.Int32[180];
        public System.Int16[] gchr_object_x=new System.Int16[180];
        public System.Int16[] gchr_object_y=new System.Int16[180];
        public System.Int32[] gchr_object_z=new System.Int32[180];
        public System.Int16[] gchr_bef_x=new System.Int16[180];
        public System.Int16[] gchr_bef_y=new System.Int16[180];
        public System.Int32[] gchr_bef_z=new System.Int32[180];
        /// <summary>
        /// gchr_add_pru is Int16 and gchr_add_pru_cnt SByte.
        /// </summary>
        public System.Int16[] gchr_add_pru=new System.Int16[180];
        public System.SByte[] gchr_add_pru_cnt=new System.SByte[180];
        public System.SByte[] gchr_rot_add=new System.SByte[180];
        public System.SByte[] gchr_rot_muki=new System.SByte[180];
        public System.Int16[] gchr_image_num=new System.Int16[180];
        public System.SByte[] gchr_char_type=new System.SByte[180];
        public System.SByte[] gchr_muki=new System.SByte[180];
        public System.SByte[] gchr_move_muki=new System.SByte[180];
        public System.SByte[] gchr_move_type=new System.SByte[180];
        public System.SByte[] gchr_atr_type=new System.SByte[180];
        public System.SByte[] gchr_ofs_x=new System.SByte[180];
        public System.SByte[] gchr_ofs_y=new System.SByte[180];
        public System.Int16[] gchr_make_x=new System.Int16[180];
        public System.Int16[] gchr_make_y=new System.Int16[180];
        public System.Int32[] gchr_make_z=new System.Int32[180];
        public System.Int16[] gchr_spd=new System.Int16[180];
        public System.SByte[] gchr_ptn_cnt=new System.SByte[180];
        public System.SByte[] gchr_make_muki=new System.SByte[180];
        public System.SByte[] gchr_old_move=new System.SByte[180];
        public System.SByte[] gchr_think_cnt=new System.SByte[180];
        public System.SByte[] gchr_act_cnt=new System.SByte[180];
        public System.SByte[] gchr_muki_chg=new System.SByte[180];
        public System.SByte[] gchr_eve=new System.SByte[180];
        public System.SByte[] gchr_fuk=new System.SByte[180];
        public System.SByte[] gchr_fuk_mode=new System.SByte[180];
        public System.Int16[] gchr_fuk_move_cnt=new System.Int16[180];
        public System.SByte[] gchr_ang_cnt=new System.SByte[180];
        public System.SByte[] gchr_ang_idx=new System.SByte[180];
        public System.SByte[] gchr_ang=new System.SByte[180];
        public System.SByte[] gchr_make_ang=new System.SByte[180];
        /// <summary>
        /// gchr_hp_max and gchr_hp are Int16, so a stored value above 32,767 cannot fit, unlike the
        /// Int32 btl_chr_hp arrays.
        /// </summary>
        public System.Int16[] gchr_hp_max=new System.Int16[180];
        public System.Int16[] gchr_bas_spd=new System.Int16[180];
        public System.SByte[] gchr_rot_add_frame=new System.SByte[180];
        public System.SByte[] gchr_rot_add_frame_add=new System.SByte[180];
        public System.Int32[] gchr_add_z=new System.Int32[180];
        public System.Int32[] gchr_add_zspd=new System.Int32[180];
        public System.SByte[] gchr_stp_cnt=new System.SByte[180];
        public System.Int16[] gchr_hp=new System.Int16[180];
        public System.SByte[] gchr_blend_add_cnt=new System.SByte[180];
        public System.SByte[] gchr_blend_add_num=new System.SByte[180];
        /// <summary>
        /// ply_sub_jmp_pos has six slots, not 180, even though it sits among the gchr_* arrays.
        /// </summary>
        public System.Int16[] ply_sub_jmp_pos=new System.Int16[6];
        /// <summary>
        /// gchr_spd_x and gchr_spd_y are Int32 while gchr_spd is Int16.
        /// </summary>
        public System.Int32[] gchr_spd_x=new System.Int32[180];
        public System.Int32[] gchr_spd_y=new System.Int32[180];
        public System.Int16[] gchr_stat_idx=new System.Int16[180];
        public System.Int16[] gchr_dmg=new System.Int16[180];
        public System.Int16[] gchr_dam_acm=new System.Int16[180];
        public System.Int16[] gchr_str=new System.Int16[180];
        public System.Int16[] gchr_def=new System.Int16[180];
        public System.Int16[] gchr_change=new System.Int16[180];
        public System.Int16[] gchr_wait_cnt=new System.Int16[180];
        public System.Int16[] mst_mov_par1=new System.Int16[180];
        public System.Int16[] mst_mov_par2=new System.Int16[180];
        public System.Int16[] gchr_think_val=new System.Int16[180];
        public System.SByte[] gchr_bur_chr=new System.SByte[180];
        public System.SByte[] gchr_talk_flg=new System.SByte[180];
        public System.SByte[] gchr_spc=new System.SByte[180];
        public System.SByte[] gchr_alpha=new System.SByte[180];
        public System.SByte[] gchr_think_dat=new System.SByte[180];
        public System.SByte[] gchr_dam_cnt=new System.SByte[180];
        public System.SByte[] gchr_mtk_cnt=new System.SByte[180];
        public System.SByte[] gchr_atk_cnt=new System.SByte[180];
        public System.SByte[] gchr_out_cnt=new System.SByte[180];
        public System.SByte[] gchr_dam_sub=new System.SByte[180];
        public System.SByte[] gchr_weight=new System.SByte[180];
        public System.SByte[] gchr_dam_atb=new System.SByte[180];
        public System.SByte[] mst_nxt_stp=new System.SByte[180];
        public System.SByte[] mst_mov_typ=new System.SByte[180];
        public System.SByte[] mst_mov_tim=new System.SByte[180];
        public System.SByte[] gchr_rot_cnt=new System.SByte[180];
        /// <summary>
        /// 180 outer slots, each null until an SByte[] is assigned.
        /// </summary>
        public System.SByte[][] gchr_height=new System.SByte[180][];
        //================================================================
        //マップﾁｯﾌﾟ
        //================================================================
        public System.Int32[][] map_data=new System.Int32[256][];
        /// <summary>
        /// map_data and map_data_put have 256 outer slots, null until assigned, matching
        /// map_emy_data, map_atr_cnt and map_dat_height.
        /// </summary>
        public System.Int32[][] map_data_put=new System.Int32[256][];
        
        public System.SByte[][] map_atr_cnt=new System.SByte[256][] ;//属性ﾊﾟｰﾂ数
        /// <summary>
        /// 256 outer slots, null until assigned.
        /// </summary>
        public System.SByte[][] map_dat_height=new System.SByte[256][] ;
               //================================================================
        //プレイヤー位置のバックアップ
        //================================================================
        public System.Int16[][] ply_pos_buf=new System.Int16[12][];
        /// <summary>
        /// ply_pos_buf and bk_ply_pos_buf are jagged with 12 outer slots. Assigning
        /// bk_ply_pos_buf[i] = ply_pos_buf[i] makes both refer to one inner array, so a later write
        /// through either is seen by both.
        /// </summary>
        public System.Int16[][] bk_ply_pos_buf=new System.Int16[12][];
        public System.Boolean[] kibako_open_chr_flg=new System.Boolean[4];
               //================================================================
        //強制ｽﾄｯﾌﾟ時に行動予約をとっておくﾜｰｸ
        //================================================================
        public System.SByte[] btl_req_wait_time=new System.SByte[12];
        /// <summary>
        /// btl_req_wait_time, stan_chk_flg, disp_pri_tbl and btl_req_wait_time_chk share 12 slots.
        /// </summary>
        public System.SByte[] stan_chk_flg=new System.SByte[12];
        public System.Int32[] disp_pri_tbl=new System.Int32[12];
        public System.Boolean[] btl_req_wait_time_chk=new System.Boolean[12];
               //========================================================
        //メニュー画面左ｳｨﾝﾄﾞｳの妖精ｸﾝ座標
        //========================================================
        public System.String menu_title="";
        /// <summary>
        /// fairy_x, fairy_y, fairy_obj_x, fairy_obj_y, fairy_muki, fairy_disp_muki and
        /// fairy_rot_cnt have three slots, while fairy_vec_log, fairy_vec_dis, fairy_log_x and
        /// fairy_log_y have eight.
        /// </summary>
        public System.Int16[] fairy_x=new System.Int16[3];
        public System.Int16[] fairy_y=new System.Int16[3];
        public System.Int16[] fairy_obj_x=new System.Int16[3];
        public System.Int16[] fairy_obj_y=new System.Int16[3];
        public System.SByte[] fairy_muki=new System.SByte[3];
        public System.SByte[] fairy_vec_log=new System.SByte[8];
        public System.Int32[] fairy_vec_dis=new System.Int32[8];
        public System.SByte[] fairy_disp_muki=new System.SByte[3];
        public System.SByte[] fairy_rot_cnt=new System.SByte[3];
        public System.Int32[] fairy_log_x=new System.Int32[8];
        public System.Int32[] fairy_log_y=new System.Int32[8];
               //======================================================
        //作成済みフラグのインデックス
        //======================================================
        public Int32[] makFlgIdx = new Int32[180];
        /// <summary>
        /// makWorpIdx has 120 slots like worp_x, makMstIdx 10 and makObjIdx 60, while makMedalIdx
        /// has one, so its only valid index is 0.
        /// </summary>
        public Int32[] makWorpIdx = new Int32[120];
        public System.Int32[] makMstIdx=new System.Int32[10];
        public Int32[] makObjIdx = new Int32[60];
        public Int32[] makMedalIdx = new Int32[1];
        //======================================================
        public System.Int32[] makParDat=new System.Int32[64];
               //==============================================================
        //スクリプトデータ
        //==============================================================
        public System.SByte[] scr_data=new System.SByte[140000];
        /// <summary>
        /// scr_data just above is 140,000 SByte values and scr_label is 200 Int32 values; an Int32
        /// entry here can hold any index into scr_data, whereas an Int16 could reach only 32,767.
        /// </summary>
        public System.Int32[] scr_label=new System.Int32[200]; /* ﾗﾍﾞﾙｱﾄﾞﾚｽﾊﾞｯﾌｧ */
        //=======================================================================
        //スクリプト用のﾜｰｸ領域
        //=======================================================================
        public System.Int16[] scr_hensu=new System.Int16[8000];    /* ｽｸﾘﾌﾟﾄ用ｽｸﾛｰﾙ変数 */
        /// <summary>
        /// scr_hensu just above, mem_hensu, mem_hensu_q and mem_hensu_btl are each 8000 Int16
        /// values (16,000 bytes), and the matching *_flg arrays are each 2000 SByte values. One
        /// index range, 0..7999 or 0..1999, therefore applies across each group, and Array.Copy
        /// between same-kind arrays needs no length adjustment.
        /// </summary>
        public System.Int16[] mem_hensu=new System.Int16[8000];    /* ｽｸﾘﾌﾟﾄ用ｹﾞｰﾑ変数 */
        public System.SByte[] scr_flg=new System.SByte[2000];  /* ｽｸﾘﾌﾟﾄ用ｽｸﾛｰﾙﾌﾗｸﾞ */
        public System.SByte[] mem_flg=new System.SByte[2000];     /* ｽｸﾘﾌﾟﾄ用ｹﾞｰﾑﾌﾗｸﾞ */
        //追加したメモリー領域-----------
        //------------------------------
        public System.Int16[] mem_hensu_q = new System.Int16[8000];    /* ｽｸﾘﾌﾟﾄ用ｹﾞｰﾑ変数 */
        public System.SByte[] mem_flg_q = new System.SByte[2000];     /* ｽｸﾘﾌﾟﾄ用ｹﾞｰﾑﾌﾗｸﾞ */
        public System.Int16[] mem_hensu_btl=new System.Int16[8000];    /* ｽｸﾘﾌﾟﾄ用ｹﾞｰﾑ変数 */
        public System.SByte[] mem_flg_btl=new System.SByte[2000];     /* ｽｸﾘﾌﾟﾄ用ｹﾞｰﾑﾌﾗｸﾞ */
        
        /// <summary>
        /// scr_msg and bk_scr_msg have three null slots, like bk_a_msg and scr_msg_cnt, and a_msg
        /// further down also has three, so one index 0..2 lines them up.
        /// </summary>
        public System.String[] scr_msg=new System.String[3];
        public System.String[] bk_scr_msg = new System.String[3];
        public System.Int32[] ret_idx=new System.Int32[8];
        public System.String[] bk_a_msg = new System.String[3];
               //3人パーティートップ画面ウィンドウ座標
        public System.Int16[][] uin_posi=new System.Int16[4][];
               //会話で使うランダムメッセージ作成用
        public System.String[] rnd_msg_tmp=new System.String[4];
               //エフェクトロックフラグテーブル
        public System.Int16[] tefe_lock_tbl=new System.Int16[100];
               //データの格納ポインター
        public System.Int16[][] top_msg_tbl=new System.Int16[30][];
        /// <summary>
        /// top_msg_tbl is jagged and top_msg flat, both with 30 slots, so top_msg_tbl[i] and
        /// top_msg[i] share an index; each starts null.
        /// </summary>
        public System.String[] top_msg=new System.String[30];
               //会話で使う配列数字
        public System.Int32[] msg_num=new System.Int32[10];
               //条件付きジャンプをする時に移動させるマップ番号
        public System.Int32[] msg_if_jmp_map=new System.Int32[2];
               //条件付きジャンプをする時にジャンプするラベルアドレス
        public System.Int32[] msg_if_jmp_lavel=new System.Int32[2];
               //条件付きジャンプで移動後出現する位置の指定
        public System.Int32[] msg_if_jmp_x=new System.Int32[2];
        /// <summary>
        /// msg_if_jmp_x, msg_if_jmp_y and msg_if_jmp_muki are Int32 with two slots.
        /// msg_if_jmp_lavel_adr is Int16, so an address above 32,767 does not fit there, while
        /// msg_if_jmp_lavel, being Int32, can hold it.
        /// </summary>
        public System.Int32[] msg_if_jmp_y=new System.Int32[2];
        public System.Int32[] msg_if_jmp_muki=new System.Int32[2];
        public System.Int16[] msg_if_jmp_lavel_adr=new System.Int16[2];
        public System.Int32[] scr_msg_cnt=new System.Int32[3];
        /// <summary>
        /// code_put_work and code_put_work_str share ten slots; the strings start null.
        /// </summary>
        public System.Int32[] code_put_work=new System.Int32[10];
        public System.String[] code_put_work_str=new System.String[10];
               //=======================================================
        //1ﾍﾟｰｼﾞﾃﾞｰﾀ用ｽﾄﾘﾝｸﾞﾜｰｸ
        //=======================================================
        public  System.String[] menu_one_page_data = new System.String[50*9];
               //一時積み込みしてるｴﾌｪｸﾄナンバーのモード管理外データ
        public  System.Int16[] efe_buff_data_efe_no = new System.Int16[100];
        /// <summary>
        /// menu_one_page_data above is sized 50*9, which the compiler folds to 450 null slots. The
        /// efe_buff_* arrays share 100 slots, including two Vector3 arrays whose elements start at
        /// Vector3.zero.
        /// </summary>
        public  System.Int16[] efe_buff_data_efe_file_no = new System.Int16[100];
        public  System.SByte[] efe_buff_data_wait_cnt = new System.SByte[100];
        public  System.SByte[] efe_buff_data_end_flg = new System.SByte[100];
        public  System.SByte[] efe_buff_data_efe_ani_end_idx = new System.SByte[100];
        public  System.SByte[] efe_buff_data_mode = new System.SByte[100];
        public  System.SByte[] efe_buff_data_act_mode = new System.SByte[100];
        public  System.Int16[] efe_buff_data_mk_wait = new System.Int16[100];
        public  UnityEngine.Vector3[] efe_buff_hatudou_pos = new UnityEngine.Vector3[100];
        public  UnityEngine.Vector3[] efe_buff_target_pos = new UnityEngine.Vector3[100];
        public  System.SByte[] area_emy_idx_tbl=new System.SByte[9];
        /// <summary>
        /// Unlike the string arrays here, a_msg starts with three StringBuilder instances already
        /// created, so Append works on a_msg[0], a_msg[1] and a_msg[2] at once, and Clear resets
        /// one in place without a new allocation.
        /// </summary>
        public System.Text.StringBuilder[] a_msg=new System.Text.StringBuilder[]{new System.Text.StringBuilder(), new System.Text.StringBuilder(), new System.Text.StringBuilder()};
        public System.SByte[] opt_sound_chg_flg = new System.SByte[3];
        //-----------------------------------------
        //背景用オブジェクトワーク
        //-----------------------------------------
        public System.SByte[] map_top_obj_use=new System.SByte[400];
        /// <summary>
        /// The map_top_obj_* arrays share 400 slots. map_top_obj_use is SByte, map_top_obj_alpha
        /// and map_top_obj_work are Int16, and the rest are Int32.
        /// </summary>
        public System.Int32[] map_top_obj_x=new System.Int32[400];
        public System.Int32[] map_top_obj_y=new System.Int32[400];
        public System.Int32[] map_top_obj_ptn=new System.Int32[400];
        public System.Int32[] map_top_obj_spdx=new System.Int32[400];
        public System.Int32[] map_top_obj_spdy=new System.Int32[400];
        public System.Int32[] map_top_obj_time=new System.Int32[400];
        public System.Int16[] map_top_obj_alpha=new System.Int16[400];
        public System.Int16[] map_top_obj_work=new System.Int16[400];
        //-----------------------------------------
        //タイトルで使う背景用スクロールワーク
        //-----------------------------------------
        public System.Int32[] title_bg_x=new System.Int32[10];
        /// <summary>
        /// The title_bg_* arrays share ten slots.
        /// </summary>
        public System.Int32[] title_bg_y=new System.Int32[10];
        public System.SByte[] title_bg_use=new System.SByte[10];
        public System.Int32[] title_bg_spd=new System.Int32[10];
        //ｶｰﾄﾞ位置戻りポイント保存ﾜｰｸ
        public System.Int32[] kakoi_num=new System.Int32[5];
        /// <summary>
        /// kakoi_num has five slots, while kotei_flo_num, kotei_flo_x, kotei_flo_y, kotei_flo_sx
        /// and kotei_flo_sy share 16.
        /// </summary>
        public System.Int16[] kotei_flo_num=new System.Int16[16];
        public System.Int16[] kotei_flo_x=new System.Int16[16];
        public System.Int16[] kotei_flo_y=new System.Int16[16];
        
        public System.Int16[] kotei_flo_sx=new System.Int16[16];
        public System.Int16[] kotei_flo_sy=new System.Int16[16];
        /// <summary>
        /// Each top_draw_* array has two slots, with a mix of Int32 and Int16 types.
        /// </summary>
        public System.Int32[] top_draw_idx=new System.Int32[2];
        public System.Int32[] top_draw_x=new System.Int32[2];
        public System.Int32[] top_draw_y=new System.Int32[2];
        public System.Int16[] top_draw_pat=new System.Int16[2];
        public System.Int32[] top_draw_alpha=new System.Int32[2];
        public System.Int32[] top_draw_rgb_alpha=new System.Int32[2];
        public System.Int32[] top_draw_kage=new System.Int32[2];
        public System.Int16[] top_draw_mode=new System.Int16[2];
        public System.Int16[] top_draw_img_mode=new System.Int16[2];
        //PASS用のワーク
        public System.Int16[] kakin_hensu=new System.Int16[20];
        //会話用ワーク
        public System.Int16[] keep_msg_game=new System.Int16[3];
        //メニュー表示用ワーク
        public System.Int32[] menu_move_time=new System.Int32[10];
        /// <summary>
        /// Rectangular [6,2] Int32 block of 12 values.
        /// </summary>
        public System.Int32[,] eat_keep_data=new System.Int32[6,2];
        /// <summary>
        /// slot_param_mode and slot_param_lv share four slots; tbox_wep_param has ten, efe_pos
        /// three and mst_no_keep_tbl six.
        /// </summary>
        public System.Int16[] slot_param_mode=new System.Int16[4];
        public System.Int16[] slot_param_lv=new System.Int16[4];
        public System.Int16[] tbox_wep_param=new System.Int16[10];
        public System.Int32[] efe_pos=new System.Int32[3];
        public System.Int16[] mst_no_keep_tbl=new System.Int16[6];
               //============================================================
        //スペルワーク
        //============================================================
        public System.Int32[] sel_window_enable_tbl=new System.Int32[5];
        /// <summary>
        /// skill_gousei has two slots and generate_data 21; sel_window_enable_tbl above has five.
        /// </summary>
        public System.Int16[] skill_gousei=new System.Int16[2];
        public System.Int16[] generate_data=new System.Int16[21];


        /// <summary>
        /// renzoku_wep_rare_save and renzoku_wep_idx_save have 11 slots, matching the first
        /// dimension of the [11,20] renzoku_item_no_save and renzoku_item_num_save blocks, so one
        /// index 0..10 reaches all four; each block holds 220 Int16 values.
        /// </summary>
        public System.Int16[] renzoku_wep_rare_save=new System.Int16[11];
        public System.Int32[] renzoku_wep_idx_save=new System.Int32[11];
        
        public System.Int16[,] renzoku_item_no_save=new System.Int16[11,20];
        public System.Int16[,] renzoku_item_num_save=new System.Int16[11,20];
        /// <summary>
        /// Six slots preset to "", so string work on them needs no null check; bcombo_skl_keep_tbl
        /// has five Int16 slots and bcombo_work_bk nine Int32 slots.
        /// </summary>
        public System.String[] bcombo_name_tbl=new System.String[]{"", "", "", "", "", ""};
        public System.Int16[] bcombo_skl_keep_tbl=new System.Int16[5];
        public System.Int32[] bcombo_work_bk=new System.Int32[9];
               public System.Int16[] zukan_emy_skill=new System.Int16[9];
               
				}
}
