/*
 * Per-action battle bookkeeping and the defeat menu for gameSystem, with every method reading and
 * writing the shared GameLib passed in as app. btl_data_ini resets per-action state for the actor
 * at btl_act_que_tbl[0], and small query methods return 0/1 flags or counts over skills, items,
 * party slots, action queues and level caps. q_select is polled each frame: its input half sets
 * selAsk and q_active2, and once bit 0x80 of efe_draw_flg is set it acts on the choice. Row 0
 * calls kakin_rev, which spends 100 from the kakin_hensu balance plus the pending
 * btl_shouhi_agp_num. Row 1 calls btl_retry, which restores the snapshot btl_retry_data_init took,
 * so that snapshot must be taken before the battle changes scr_flg or scr_hensu; row 2 leaves to
 * game phase 5.
 */
using UnityEngine;
using System;

public partial class gameSystem 
{		
	/// <summary>
	/// Numeric ids handed on to other calls: KEY_DIR_8 is the default kind in dam_draw_req_sub,
	/// KEY_DIR_12 is the font q_select sets for its menu, and KEY_DIR_MOVE is the kind each menu
	/// row registers with sys_key_req.
	/// </summary>
	public const int	KEY_DIR_1				= 15;
	public const int	KEY_DIR_4				= 18;
	public const int	KEY_DIR_8				= 22;
	public const int	KEY_DIR_11				= 25;
	public const int	KEY_DIR_12				= 26;
	public const int	KEY_DIR_18				= 32;
	public const int	KEY_DIR_19				= 33;
	public const int	KEY_DIR_20				= 34;
	public const int	KEY_DIR_21				= 35;
	public const int	KEY_DIR_23				= 37;
	public const int	KEY_DIR_24				= 38;
	public const int	KEY_DIR_25				= 39;
	public const int	KEY_DIR_31				= 45;
	public const int	KEY_DIR_MOVE			= 49;
	
	
	public const int	USER_KEY_BUTTON_MAX = 64;
	/// <summary>
	/// Work index passed as the last argument of image_ptn_set_name_png when q_select reloads the
	/// set1 image on leaving the battle.
	/// </summary>
	public const int	KEY_ALL_WORK_IDX = 120;
	
	/// <summary>
	/// Sized by OBJ2D_TYPE._MAX; btl_retry resets the scale of entry 1, so that entry must be
	/// non-null before a retry or the call throws.
	/// </summary>
	private GameObject[] gobj2d_tbl = new GameObject[(int)OBJ2D_TYPE._MAX];
	
	/// <summary>
	/// Per-action actor and target references; btl_data_ini clears the objects to null, the
	/// positions and scale to Vector3.zero and the motion names to String.Empty.
	/// </summary>
	public GameObject		now_act_ply_obj;
	public GameObject		now_tag_obj;
	public String		del_motion_name;
	public Vector3			now_act_ply_pos;
	public Vector3			now_tag_pos;
	public String		now_ply_motion_name;	
	public Vector3			now_act_ply_scale;
	
	/// <summary>
	/// btl_data_ini resets effect_data_num, wait_ofs and efe_chr_draw_flg here and fills all ten
	/// one_draw_efe_idx slots with -1.
	/// </summary>
	SHARED_DATA shared_data;
	
	/// <summary>
	/// Read by q_select: when 0, a shortcut key that picks a different row only moves the cursor
	/// with a sound; any other value treats that key as an immediate confirm.
	/// </summary>
	private byte	touch_mode;
	
	/// <summary>
	/// Indexed by app.skillIdxSta; tag_emy_chr_chg_chk reads columns 3, 4 and 9. The row is a
	/// position in this list, not the number in the field name: rows 0 to 9 skip numbers, and from
	/// row 10 (skill_022) onward row k holds skill_(k+12), so the 38..321 range tested there covers
	/// skill_050 through skill_333.
	/// </summary>
	short[][]	skill_data_tbl = new short[][] {
SYS_DATA.skill_001,SYS_DATA.skill_003,SYS_DATA.skill_005,SYS_DATA.skill_007,SYS_DATA.skill_010,SYS_DATA.skill_011,SYS_DATA.skill_012,SYS_DATA.skill_016,SYS_DATA.skill_017,SYS_DATA.skill_021,
SYS_DATA.skill_022,SYS_DATA.skill_023,SYS_DATA.skill_024,SYS_DATA.skill_025,SYS_DATA.skill_026,SYS_DATA.skill_027,SYS_DATA.skill_028,SYS_DATA.skill_029,SYS_DATA.skill_030,SYS_DATA.skill_031,
SYS_DATA.skill_032,SYS_DATA.skill_033,SYS_DATA.skill_034,SYS_DATA.skill_035,SYS_DATA.skill_036,SYS_DATA.skill_037,SYS_DATA.skill_038,SYS_DATA.skill_039,SYS_DATA.skill_040,SYS_DATA.skill_041,
SYS_DATA.skill_042,SYS_DATA.skill_043,SYS_DATA.skill_044,SYS_DATA.skill_045,SYS_DATA.skill_046,SYS_DATA.skill_047,SYS_DATA.skill_048,SYS_DATA.skill_049,SYS_DATA.skill_050,SYS_DATA.skill_051,
SYS_DATA.skill_052,SYS_DATA.skill_053,SYS_DATA.skill_054,SYS_DATA.skill_055,SYS_DATA.skill_056,SYS_DATA.skill_057,SYS_DATA.skill_058,SYS_DATA.skill_059,SYS_DATA.skill_060,SYS_DATA.skill_061,
SYS_DATA.skill_062,SYS_DATA.skill_063,SYS_DATA.skill_064,SYS_DATA.skill_065,SYS_DATA.skill_066,SYS_DATA.skill_067,SYS_DATA.skill_068,SYS_DATA.skill_069,SYS_DATA.skill_070,SYS_DATA.skill_071,
SYS_DATA.skill_072,SYS_DATA.skill_073,SYS_DATA.skill_074,SYS_DATA.skill_075,SYS_DATA.skill_076,SYS_DATA.skill_077,SYS_DATA.skill_078,SYS_DATA.skill_079,SYS_DATA.skill_080,SYS_DATA.skill_081,
SYS_DATA.skill_082,SYS_DATA.skill_083,SYS_DATA.skill_084,SYS_DATA.skill_085,SYS_DATA.skill_086,SYS_DATA.skill_087,SYS_DATA.skill_088,SYS_DATA.skill_089,SYS_DATA.skill_090,SYS_DATA.skill_091,
SYS_DATA.skill_092,SYS_DATA.skill_093,SYS_DATA.skill_094,SYS_DATA.skill_095,SYS_DATA.skill_096,SYS_DATA.skill_097,SYS_DATA.skill_098,SYS_DATA.skill_099,SYS_DATA.skill_100,SYS_DATA.skill_101,
SYS_DATA.skill_102,SYS_DATA.skill_103,SYS_DATA.skill_104,SYS_DATA.skill_105,SYS_DATA.skill_106,SYS_DATA.skill_107,SYS_DATA.skill_108,SYS_DATA.skill_109,SYS_DATA.skill_110,SYS_DATA.skill_111,
SYS_DATA.skill_112,SYS_DATA.skill_113,SYS_DATA.skill_114,SYS_DATA.skill_115,SYS_DATA.skill_116,SYS_DATA.skill_117,SYS_DATA.skill_118,SYS_DATA.skill_119,SYS_DATA.skill_120,SYS_DATA.skill_121,
SYS_DATA.skill_122,SYS_DATA.skill_123,SYS_DATA.skill_124,SYS_DATA.skill_125,SYS_DATA.skill_126,SYS_DATA.skill_127,SYS_DATA.skill_128,SYS_DATA.skill_129,SYS_DATA.skill_130,SYS_DATA.skill_131,
SYS_DATA.skill_132,SYS_DATA.skill_133,SYS_DATA.skill_134,SYS_DATA.skill_135,SYS_DATA.skill_136,SYS_DATA.skill_137,SYS_DATA.skill_138,SYS_DATA.skill_139,SYS_DATA.skill_140,SYS_DATA.skill_141,
SYS_DATA.skill_142,SYS_DATA.skill_143,SYS_DATA.skill_144,SYS_DATA.skill_145,SYS_DATA.skill_146,SYS_DATA.skill_147,SYS_DATA.skill_148,SYS_DATA.skill_149,SYS_DATA.skill_150,SYS_DATA.skill_151,
SYS_DATA.skill_152,SYS_DATA.skill_153,SYS_DATA.skill_154,SYS_DATA.skill_155,SYS_DATA.skill_156,SYS_DATA.skill_157,SYS_DATA.skill_158,SYS_DATA.skill_159,SYS_DATA.skill_160,SYS_DATA.skill_161,
SYS_DATA.skill_162,SYS_DATA.skill_163,SYS_DATA.skill_164,SYS_DATA.skill_165,SYS_DATA.skill_166,SYS_DATA.skill_167,SYS_DATA.skill_168,SYS_DATA.skill_169,SYS_DATA.skill_170,SYS_DATA.skill_171,
SYS_DATA.skill_172,SYS_DATA.skill_173,SYS_DATA.skill_174,SYS_DATA.skill_175,SYS_DATA.skill_176,SYS_DATA.skill_177,SYS_DATA.skill_178,SYS_DATA.skill_179,SYS_DATA.skill_180,SYS_DATA.skill_181,
SYS_DATA.skill_182,SYS_DATA.skill_183,SYS_DATA.skill_184,SYS_DATA.skill_185,SYS_DATA.skill_186,SYS_DATA.skill_187,SYS_DATA.skill_188,SYS_DATA.skill_189,SYS_DATA.skill_190,SYS_DATA.skill_191,
SYS_DATA.skill_192,SYS_DATA.skill_193,SYS_DATA.skill_194,SYS_DATA.skill_195,SYS_DATA.skill_196,SYS_DATA.skill_197,SYS_DATA.skill_198,SYS_DATA.skill_199,SYS_DATA.skill_200,SYS_DATA.skill_201,
SYS_DATA.skill_202,SYS_DATA.skill_203,SYS_DATA.skill_204,SYS_DATA.skill_205,SYS_DATA.skill_206,SYS_DATA.skill_207,SYS_DATA.skill_208,SYS_DATA.skill_209,SYS_DATA.skill_210,SYS_DATA.skill_211,
SYS_DATA.skill_212,SYS_DATA.skill_213,SYS_DATA.skill_214,SYS_DATA.skill_215,SYS_DATA.skill_216,SYS_DATA.skill_217,SYS_DATA.skill_218,SYS_DATA.skill_219,SYS_DATA.skill_220,SYS_DATA.skill_221,
SYS_DATA.skill_222,SYS_DATA.skill_223,SYS_DATA.skill_224,SYS_DATA.skill_225,SYS_DATA.skill_226,SYS_DATA.skill_227,SYS_DATA.skill_228,SYS_DATA.skill_229,SYS_DATA.skill_230,SYS_DATA.skill_231,
SYS_DATA.skill_232,SYS_DATA.skill_233,SYS_DATA.skill_234,SYS_DATA.skill_235,SYS_DATA.skill_236,SYS_DATA.skill_237,SYS_DATA.skill_238,SYS_DATA.skill_239,SYS_DATA.skill_240,SYS_DATA.skill_241,
SYS_DATA.skill_242,SYS_DATA.skill_243,SYS_DATA.skill_244,SYS_DATA.skill_245,SYS_DATA.skill_246,SYS_DATA.skill_247,SYS_DATA.skill_248,SYS_DATA.skill_249,SYS_DATA.skill_250,SYS_DATA.skill_251,
SYS_DATA.skill_252,SYS_DATA.skill_253,SYS_DATA.skill_254,SYS_DATA.skill_255,SYS_DATA.skill_256,SYS_DATA.skill_257,SYS_DATA.skill_258,SYS_DATA.skill_259,SYS_DATA.skill_260,SYS_DATA.skill_261,
SYS_DATA.skill_262,SYS_DATA.skill_263,SYS_DATA.skill_264,SYS_DATA.skill_265,SYS_DATA.skill_266,SYS_DATA.skill_267,SYS_DATA.skill_268,SYS_DATA.skill_269,SYS_DATA.skill_270,SYS_DATA.skill_271,
SYS_DATA.skill_272,SYS_DATA.skill_273,SYS_DATA.skill_274,SYS_DATA.skill_275,SYS_DATA.skill_276,SYS_DATA.skill_277,SYS_DATA.skill_278,SYS_DATA.skill_279,SYS_DATA.skill_280,SYS_DATA.skill_281,
SYS_DATA.skill_282,SYS_DATA.skill_283,SYS_DATA.skill_284,SYS_DATA.skill_285,SYS_DATA.skill_286,SYS_DATA.skill_287,SYS_DATA.skill_288,SYS_DATA.skill_289,SYS_DATA.skill_290,SYS_DATA.skill_291,
SYS_DATA.skill_292,SYS_DATA.skill_293,SYS_DATA.skill_294,SYS_DATA.skill_295,SYS_DATA.skill_296,SYS_DATA.skill_297,SYS_DATA.skill_298,SYS_DATA.skill_299,SYS_DATA.skill_300,SYS_DATA.skill_301,
SYS_DATA.skill_302,SYS_DATA.skill_303,SYS_DATA.skill_304,SYS_DATA.skill_305,SYS_DATA.skill_306,SYS_DATA.skill_307,SYS_DATA.skill_308,SYS_DATA.skill_309,SYS_DATA.skill_310,SYS_DATA.skill_311,
SYS_DATA.skill_312,SYS_DATA.skill_313,SYS_DATA.skill_314,SYS_DATA.skill_315,SYS_DATA.skill_316,SYS_DATA.skill_317,SYS_DATA.skill_318,SYS_DATA.skill_319,SYS_DATA.skill_320,SYS_DATA.skill_321,
SYS_DATA.skill_322,SYS_DATA.skill_323,SYS_DATA.skill_324,SYS_DATA.skill_325,SYS_DATA.skill_326,SYS_DATA.skill_327,SYS_DATA.skill_328,SYS_DATA.skill_329,SYS_DATA.skill_330,SYS_DATA.skill_331,
SYS_DATA.skill_332,SYS_DATA.skill_333,SYS_DATA.skill_334,SYS_DATA.skill_335,SYS_DATA.skill_336,SYS_DATA.skill_337,SYS_DATA.skill_338,SYS_DATA.skill_339,SYS_DATA.skill_340,SYS_DATA.skill_341,
SYS_DATA.skill_342,SYS_DATA.skill_343,SYS_DATA.skill_344,SYS_DATA.skill_345,SYS_DATA.skill_346,SYS_DATA.skill_347,SYS_DATA.skill_348,SYS_DATA.skill_349,SYS_DATA.skill_350,SYS_DATA.skill_351,
SYS_DATA.skill_352,SYS_DATA.skill_353,SYS_DATA.skill_354,SYS_DATA.skill_355,SYS_DATA.skill_356,SYS_DATA.skill_357,SYS_DATA.skill_358,SYS_DATA.skill_359,SYS_DATA.skill_360,SYS_DATA.skill_361,
SYS_DATA.skill_362,SYS_DATA.skill_363,SYS_DATA.skill_364,SYS_DATA.skill_365,SYS_DATA.skill_366,SYS_DATA.skill_367,SYS_DATA.skill_368,SYS_DATA.skill_369,SYS_DATA.skill_370,SYS_DATA.skill_371,
	};

	/// <summary>
	/// The three menu rows drawn by q_select, matching selAsk 0, 1 and 2; the %s in row 0 is
	/// replaced with "100" when drawn, the same 100 that kakin_rev and the greying test require.
	/// </summary>
	string[] retry_str = new string[] {
		"戦闘を継続(ダイヤ%s個)",
		"戦闘を継続する",
		"タイトルへ戻る",
	};
	
	/// <summary>
	/// Indexed by the item number in app.have_item_list[app.itemIdx]; the first nine rows are
	/// stan_a..stan_c and six BattleItemList entries, so row n+8 holds ItemList.item_n (row 9 is
	/// item_001), followed by stan_d..stan_i.
	/// </summary>
	private int[][] item_effect_no_tbl = new int[][] {
ItemList.stan_a,ItemList.stan_b,ItemList.stan_c,BattleItemList.item_100_001,BattleItemList.item_100_002,BattleItemList.item_100_003,BattleItemList.item_100_004,BattleItemList.item_100_005,BattleItemList.item_100_006,ItemList.item_001,
ItemList.item_002,ItemList.item_003,ItemList.item_004,ItemList.item_005,ItemList.item_006,ItemList.item_007,ItemList.item_008,ItemList.item_009,ItemList.item_010,ItemList.item_011,
ItemList.item_012,ItemList.item_013,ItemList.item_014,ItemList.item_015,ItemList.item_016,ItemList.item_017,ItemList.item_018,ItemList.item_019,ItemList.item_020,ItemList.item_021,
ItemList.item_022,ItemList.item_023,ItemList.item_024,ItemList.item_025,ItemList.item_026,ItemList.item_027,ItemList.item_028,ItemList.item_029,ItemList.item_030,ItemList.item_031,
ItemList.item_032,ItemList.item_033,ItemList.item_034,ItemList.item_035,ItemList.item_036,ItemList.item_037,ItemList.item_038,ItemList.item_039,ItemList.item_040,ItemList.item_041,
ItemList.item_042,ItemList.item_043,ItemList.item_044,ItemList.item_045,ItemList.item_046,ItemList.item_047,ItemList.item_048,ItemList.item_049,ItemList.item_050,ItemList.item_051,
ItemList.item_052,ItemList.item_053,ItemList.item_054,ItemList.item_055,ItemList.item_056,ItemList.item_057,ItemList.item_058,ItemList.item_059,ItemList.item_060,ItemList.item_061,
ItemList.item_062,ItemList.item_063,ItemList.item_064,ItemList.item_065,ItemList.item_066,ItemList.item_067,ItemList.item_068,ItemList.item_069,ItemList.item_070,ItemList.item_071,
ItemList.item_072,ItemList.item_073,ItemList.item_074,ItemList.item_075,ItemList.item_076,ItemList.item_077,ItemList.item_078,ItemList.item_079,ItemList.item_080,ItemList.item_081,
ItemList.item_082,ItemList.item_083,ItemList.item_084,ItemList.item_085,ItemList.item_086,ItemList.item_087,ItemList.item_088,ItemList.item_089,ItemList.item_090,ItemList.item_091,
ItemList.item_092,ItemList.item_093,ItemList.item_094,ItemList.item_095,ItemList.item_096,ItemList.item_097,ItemList.item_098,ItemList.item_099,ItemList.item_100,ItemList.item_101,
ItemList.item_102,ItemList.item_103,ItemList.item_104,ItemList.item_105,ItemList.item_106,ItemList.item_107,ItemList.item_108,ItemList.item_109,ItemList.item_110,ItemList.item_111,
ItemList.item_112,ItemList.item_113,ItemList.item_114,ItemList.item_115,ItemList.item_116,ItemList.item_117,ItemList.item_118,ItemList.item_119,ItemList.item_120,ItemList.item_121,
ItemList.item_122,ItemList.item_123,ItemList.item_124,ItemList.item_125,ItemList.item_126,ItemList.item_127,ItemList.item_128,ItemList.item_129,ItemList.item_130,ItemList.item_131,
ItemList.item_132,ItemList.item_133,ItemList.item_134,ItemList.item_135,ItemList.item_136,ItemList.item_137,ItemList.item_138,ItemList.item_139,ItemList.item_140,ItemList.item_141,
ItemList.item_142,ItemList.item_143,ItemList.item_144,ItemList.item_145,ItemList.item_146,ItemList.item_147,ItemList.item_148,ItemList.item_149,ItemList.item_150,ItemList.item_151,
ItemList.item_152,ItemList.item_153,ItemList.item_154,ItemList.item_155,ItemList.item_156,ItemList.item_157,ItemList.item_158,ItemList.item_159,ItemList.item_160,ItemList.item_161,
ItemList.item_162,ItemList.item_163,ItemList.item_164,ItemList.item_165,ItemList.item_166,ItemList.item_167,ItemList.item_168,ItemList.item_169,ItemList.item_170,ItemList.item_171,
ItemList.item_172,ItemList.item_173,ItemList.item_174,ItemList.item_175,ItemList.item_176,ItemList.item_177,ItemList.item_178,ItemList.item_179,ItemList.item_180,ItemList.item_181,
ItemList.item_182,ItemList.item_183,ItemList.item_184,ItemList.item_185,ItemList.item_186,ItemList.item_187,ItemList.item_188,ItemList.item_189,ItemList.item_190,ItemList.item_191,
ItemList.item_192,ItemList.item_193,ItemList.item_194,ItemList.item_195,ItemList.item_196,ItemList.item_197,ItemList.item_198,ItemList.item_199,ItemList.item_200,ItemList.item_201,
ItemList.item_202,ItemList.item_203,ItemList.item_204,ItemList.item_205,ItemList.item_206,ItemList.item_207,ItemList.item_208,ItemList.item_209,ItemList.item_210,ItemList.item_211,
ItemList.item_212,ItemList.item_213,ItemList.item_214,ItemList.item_215,ItemList.item_216,ItemList.item_217,ItemList.item_218,ItemList.item_219,ItemList.item_220,ItemList.item_221,
ItemList.item_222,ItemList.item_223,ItemList.item_224,ItemList.item_225,ItemList.item_226,ItemList.item_227,ItemList.item_228,ItemList.item_229,ItemList.item_230,ItemList.item_231,
ItemList.item_232,ItemList.item_233,ItemList.item_234,ItemList.item_235,ItemList.item_236,ItemList.item_237,ItemList.item_238,ItemList.item_239,ItemList.item_240,ItemList.item_241,
ItemList.item_242,ItemList.item_243,ItemList.item_244,ItemList.item_245,ItemList.item_246,ItemList.item_247,ItemList.item_248,ItemList.item_249,ItemList.item_250,ItemList.item_251,
ItemList.item_252,ItemList.item_253,ItemList.item_254,ItemList.item_255,ItemList.item_256,ItemList.item_257,ItemList.item_258,ItemList.item_259,ItemList.item_260,ItemList.item_261,
ItemList.item_262,ItemList.item_263,ItemList.item_264,ItemList.item_265,ItemList.item_266,ItemList.item_267,ItemList.item_268,ItemList.item_269,ItemList.item_270,ItemList.item_271,
ItemList.item_272,ItemList.item_273,ItemList.item_274,ItemList.item_275,ItemList.item_276,ItemList.item_277,ItemList.item_278,ItemList.item_279,ItemList.item_280,ItemList.item_281,
ItemList.item_282,ItemList.item_283,ItemList.item_284,ItemList.item_285,ItemList.item_286,ItemList.item_287,ItemList.item_288,ItemList.item_289,ItemList.item_290,ItemList.item_291,
ItemList.item_292,ItemList.item_293,ItemList.item_294,ItemList.item_295,ItemList.item_296,ItemList.item_297,ItemList.item_298,ItemList.item_299,ItemList.item_300,ItemList.stan_d,
ItemList.stan_e,ItemList.stan_f,ItemList.stan_g,ItemList.stan_h,ItemList.stan_i,
	};
	/// <summary>
	/// Returns 0 or 1 depending on the current command: selBtl 5 tests the selected item's table
	/// row, selBtl 1 or 94 tests the current skill row, and any other selBtl returns 1.
	/// </summary>
	private int tag_emy_chr_chg_chk(GameLib app)
	{
		int ret=1;
		if(app.selBtl==5)
		{
			// Any bit of the 0x401B0200 mask set in column 2 of the item's row gives 0.
			if((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2]&0x401B0200)!=0)
			{
				ret=0;
			}
		}
		else if(app.selBtl==1||app.selBtl==94)
		{
			// Because && binds tighter than ||, the inner parentheses pair column 3 equal to 1 or
			// 2 with column 4 equal to 12; with column 4 in {13,15,11,8,6} or such a pair, the
			// branch still needs living_chr_get(app,0) at most 1 and skillIdxSta in 38..321.
			// Example: column 3 = 2, column 4 = 12, one living, index 40 gives 0.
			if((skill_data_tbl[app.skillIdxSta][4]==13||skill_data_tbl[app.skillIdxSta][4]==15||skill_data_tbl[app.skillIdxSta][4]==11||skill_data_tbl[app.skillIdxSta][4]==8||skill_data_tbl[app.skillIdxSta][4]==6
			||(skill_data_tbl[app.skillIdxSta][3]==2&&skill_data_tbl[app.skillIdxSta][4]==12
			||skill_data_tbl[app.skillIdxSta][3]==1&&skill_data_tbl[app.skillIdxSta][4]==12))
			&&living_chr_get(app,0)<=1&&app.skillIdxSta>=38&&app.skillIdxSta<322)
			{
				ret=0;
			}
		   	else if (skill_data_tbl[app.skillIdxSta][9]==22
				||skill_data_tbl[app.skillIdxSta][9]==60
				||skill_data_tbl[app.skillIdxSta][9]==147
				||skill_data_tbl[app.skillIdxSta][9]==85
				||skill_data_tbl[app.skillIdxSta][9]==176
				||skill_data_tbl[app.skillIdxSta][9]==92
			    ||skill_data_tbl[app.skillIdxSta][4]==2
			    ||skill_data_tbl[app.skillIdxSta][4]==3
			    ||skill_data_tbl[app.skillIdxSta][9]==224
			    ||skill_data_tbl[app.skillIdxSta][9]==166
			    ||skill_data_tbl[app.skillIdxSta][9]==94
			    ||skill_data_tbl[app.skillIdxSta][9]==35
			    ||skill_data_tbl[app.skillIdxSta][9]==37
			    ||skill_data_tbl[app.skillIdxSta][9]==36
			    ||skill_data_tbl[app.skillIdxSta][9]==151)
			{
				ret=0;
			}
		    else if(skill_data_tbl[app.skillIdxSta][4]==4
		    ||skill_data_tbl[app.skillIdxSta][4]==6
		    ||skill_data_tbl[app.skillIdxSta][4]==5)
			{
				// Starts from 0 and flips to 1 at the first of the btl_ply_max player slots that
				// has btl_chr_pos 0 and hp above 0; with no such slot the result stays 0.
				ret=0;
				for (int i=0;i<app.btl_ply_max;i++)
				{
					if(app.btl_chr_pos[i]==0&&app.btl_chr_hp[i]>0)
					{
						ret=1;
						break;
					}
				}
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Prepares per-action state for the actor at btl_act_que_tbl[0]: advances turn counters,
	/// settles combo and damage records, then clears several hundred flags, counters and per-slot
	/// arrays.
	/// </summary>
	private void btl_data_ini(GameLib app)
	{
		// Auto mode is restored from btl_auto_flg_keep, so kakin_rev clears both to keep auto off
		// after a revive; selBtl and selBtlBk start at 2, the value passed to sel_ctrl_sub_init
		// below.
		app.btl_auto_flg			= app.btl_auto_flg_keep;
		app.trans_action_time		= 0;//戦闘中の時間経過加算値
		app.trans_chg_flg			= false;
		app.ret_btl_pha_idx			= 0;
		app.skillIdxSta				= 0;
		app.moji_time				= 0;
		app.btl_moji_flg			= 0;
		app.selBtl					= 2;
		app.selBtlBk				= 2;
		app.other_flg				= 0;
		app.btlemyTime				= 0;
		app.itemIdx					= 0;
		app.itemIdxSta				= 0;
		app.nor_atk_num				= 1;

		// When bit 4 of the actor's btl_chr_flg is clear, turns are counted; when it is set, only
		// combo counters are reset, and only if the actor changed.
		if((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0)
		{
			if(!app.bcombo_ply_flg)
			{
				// btl_command_set_end suppresses the actor turn, enemy death turn and all-turn
				// increments while leaving the rest of the reset in place.
				if(!app.btl_command_set_end)
				{
					app.btl_chr_turn[app.btl_act_que_tbl[0]]++;
				}
				if(app.btl_act_que_tbl[0] >= app.btl_ply_max)
				{
					int idx;
					// Death turns are counted only when the actor index equals btl_ply_max+2; slot
					// idx maps to btl_chr_death_turn[idx - btl_ply_max], so with btl_ply_max 4
					// enemy slot 6 uses entry 2.
					if(app.btl_act_que_tbl[0]==app.btl_ply_max+2)
					{
						for(idx=app.btl_ply_max;idx<app.btl_chr_max;idx++)
						{
							if(app.btl_chr_hp[idx]<=0&&!app.btl_command_set_end)
							{//判定軌跡時
								app.btl_chr_death_turn[idx-app.btl_ply_max]++;
							}
						}
					}

				}
				

				if(!app.btl_command_set_end)
				{
					app.btl_all_trun++;
				}
				// keep_act_chr_idx still holds the previous actor here because it is overwritten
				// further down, so the best total is recorded only for a player's finished action
				// before btl_total_dam2 is zeroed.
				if(app.keep_act_chr_idx<app.btl_ply_max&&app.btl_high_total_dam2<app.btl_total_dam2)
				{
					app.btl_high_total_dam2=app.btl_total_dam2;
				}
				app.btl_total_dam2=0;
			}
			// skl_combo_num_flg keeps the combo counters for one action only, because this method
			// clears that flag further down.
			if(!app.skl_combo_num_flg)
			{
				app.skl_combo_num=(short)0;
				app.skl_combo_draw_num=app.skl_combo_draw_num_sub=(short)0;
			}
		}
		else if(app.keep_act_chr_idx!=app.btl_act_que_tbl[0])
		{
			if(!app.skl_combo_num_flg)
			{
				app.skl_combo_num=(short)0;
				app.skl_combo_draw_num=app.skl_combo_draw_num_sub=(short)0;
			}
		}
		
		if(app.btl_code_msg_draw_flg)
		{
			btl_msg_log_clear(app);
		}
		// Must follow the comparisons above that read the previous actor.
		app.keep_act_chr_idx=(sbyte)app.btl_act_que_tbl[0];
		
		// The first 12 entries of each per-character array are cleared on every call, even during
		// a combo.
		for(int idx=0;idx<12;idx++)
		{
			app.btl_chr_drain_damage[idx]=0;
			app.btl_req_wait_time[idx]=0;//ウェイトタイム
			app.buki_kouka_chk_flg[idx]=false;
		}
		
		// Damage keep, overkill and per-action skill flags survive while bcombo_ply_flg is set; in
		// that case the text and animation timers restart at 30 instead.
		if(!app.bcombo_ply_flg)
		{
			for(int idx=0;idx<12;idx++)
			{
				app.dam_keep_tbl[idx] = 0;
				app.over_kill_num[idx]=0;
			}
			app.btl_auto_flg_chg_chk_flg =false;
			app.subsuteyu_flg 			= false;
			app.skill_act_flg			= false;
			app.skl_death_set_flg 		= false;
			app.bcombo_num_idx			= 0;
			// -1 marks no stun-damage slot.
			app.stan_chk_dam_idx = -1;
		}
		else
		{
			app.moji_time				= app.btlaniTime = (sbyte)30;
		}
		
		app.emy_attack_flg			= false;
		app.btl_damage_point		= 0;
		app.battle_efe_idx			= -1;
		app.selUse					= 0;
		app.damage_wait				= 0;
		shared_data.effect_data_num = 0;
		app.reflect_cnt				= 0;
		app.reflect_cnt_keep		= 0;		// 2回攻撃の1回目で死亡した時
		app.double_atk_death_time	= -1;
		app.mov_chk_cnt = (sbyte)(app.efe_chk_cnt = 0);		// 判定時のキャラ、エフェクトカウンタ
		app.btlaniTime2				= -1;
		app.btl_shouhi_ep			= app.btl_shouhi_hp 	= 0;	

		// All 16 steal slots are marked empty with -1 and String.Empty.
		for(int idx=0;idx<16;idx++)
		{
			app.steal_item_no[idx]		= -1;
			app.steal_msg[idx]			= String.Empty;
		}
		app.kibako_idx				= 0;
		
		app.top_tag_idx 			= -1;
		app.get_bskill_num			= -1;
		
		app.dam_req_num				= 0;
		app.dam_req_idx				= -1;
		
		app.steal_msg_draw_idx 		= app.steal_msg_idx		= 0;
		
		shared_data.wait_ofs 		= 0;//攻撃開始遅延時間
		
		app.ref_dam_pt				= 0;//ダメージ反映
		app.btl_keep_sp				= 0;//バトル開始時のSP保持
		app.btl_keep_hp				= 0;
		app.btl_keep_bp				= 0;
		app.stan_button_draw_time	= 0;
		
		app.btl_menu_flg			= false;
		app.atk_auto_flg			= false;
		app.kaiwa_flg				= false;
		app.inferno_flg				= false;
		app.d_dnt_chk				= false;
		app.esc_win_flg				= false;
		app.death_set_flg			= false;
		app.non_act_flg				= false;
		app.mahi_sleep_flg			= false;
		app.rand_dam_req_flg		= false;
		app.dam_limit_flg			= false;// 攻撃数や、ダメージにリミットがかかっている場合
		app.dam_ref_flg				= false;
		app.non_pos_reset_flg		= false;
		app.ran_dam_flg				= false;
		app.nor_atk_heel_flg		= false;
		app.tag_set_flg				= false;
		app.nakama_kougeki_flg		= false;
		
		app.steal_msg_flg			= false;
		app.semi_auto_flg			= false;

		app.trust_skill_flg			= false;
		app.she_hit_flg				= false;
		app.jyogai_flg				= false;
		app.atk_tuigeki_flg			= false;
		
		shared_data.efe_chr_draw_flg	= 0;
		app.now_turn_chr			= app.btl_act_que_tbl[0];
		app.item_show_mode			= 0;//アイテムウィンドウを出す時は0

		app.skl_combo_num_flg		= false;
		app.skill_miss_flg			= false;
		
		// The selection control is initialised only for player actors, with the selBtl of 2 set
		// above.
		if(app.btl_act_que_tbl[0]<app.btl_ply_max)
		{
			sel_ctrl_sub_init(app, 2, app.selBtl, 6, 3, 1);
		}

		// A negative btl_msg_log_time clears the log unless a combo continues.
		if(app.btl_msg_log_time<0&&!app.bcombo_ply_flg)
		{
			btl_msg_log_clear(app);
		}

		for(int idx=0;idx<10;idx++)
		{
			shared_data.one_draw_efe_idx[idx]=-1;
		}
		
		app.ply_stat_draw_flg	= 1;
		
		app.dam_ref_cnt			= 0;
		app.skill_dam_up_flg	= false;
		app.atk_critical_flg	= false;
		app.hoshoku_flg			= false;
		app.ncall_idx			= 0;//悪魔召喚時のインデックス

		app.btl_counter_use_idx	= -1;

		app.btl_emy_sum_damage	= 0;//エラー修正用

		app.btl_skill_idx_bak	= -1;//バトル開始時のスキルインデックス
		
		app.btl_acm_mov_wait	= 0;
		
		app.death_voi_wait		= 0;
		
		app.atk_hit_draw_flg	= app.atk_hit_draw_flg2		= false;
		app.atk_hit_draw_flg_chk= app.atk_hit_draw_flg_chk2	= false;
		
		app.dam_draw_num		= 0;//ダメージ表示時間

		app.btl_efe_cam_roll_flg = false;

		app.tag_chg_flg = false;
		app.atk_rot_req_flg = false;

		app.tag_area_draw_wait = 0;

		app.drop_item_msg_idx=0;

		app.keep_atk_wait = app.keep_snd_wait = 0;

		app.btl_com_pha = 0;

		app.btl_over_kill_max=0;
		app.btl_damage_max=0;

		app.btl_item_use_cnt = 0;

		app.kp_tag_lock_idx=-1;

		app.btl_menu_move_set_time	= 0;
		app.voice_req_dat	= -1;	// 有効な番号
		app.voice_req_wait	= 0;	// 配置ウエイト
		app.ran_critical_flash_wait	= 0;
		
		app.learning_skill_no	= -1;
		app.learning_msg_wait	= 0;
		app.btl_menu_move_set_flg	= false;
		app.dcounter_end_flg	= false;
		app.dcounter_chk_flg	= false;
		app.hinshi_hit_flg		= false;
		app.kakin_rev_flg	= false;

		now_act_ply_obj = now_tag_obj = null;
		del_motion_name	= String.Empty;
		now_act_ply_pos = now_tag_pos = now_act_ply_scale = Vector3.zero;
		now_ply_motion_name	= String.Empty;

		// Skipped while btl_all_trun is 1 or less. After releasing battle voices it collects,
		// waits for finalizers, then collects again so objects freed by those finalizers are
		// reclaimed in the same call.
		if(app.btl_all_trun>1)
		{
			btl_voi_all_release();
			GC.Collect();  
			GC.WaitForPendingFinalizers();  
			GC.Collect();
		}
		app.atk_spd_up_flg		= false;//バトル攻撃デフォ開始時間早くするフラグ
		app.efe_req_wait_chk	= false;
		app.two_active_flg		= false;
		app.kiri_kouka_set_flg	= false;
		
		app.stat_wep_kouka_chk	= false;
	}
	
	/// <summary>
	/// Returns 0 if any player slot with hp above 0 has scr_hensu[269 + slot] equal to chr,
	/// otherwise 1; with btl_ply_max 4 it reads scr_hensu[269..272].
	/// </summary>
	private int chr_death_get(GameLib app, int chr)
	{
		int ret = 1;
		for(int idx = 0;idx < app.btl_ply_max;idx++)
		{
			if(app.btl_chr_hp[idx] > 0 && app.scr_hensu[269 + idx] == chr)
			{
				ret = 0;
				break;
			}
		}
		return ret;
	}
	
	
	/*---バトル画面管理  channel1---------*/
	
	private int dam_draw_req_sub(GameLib app, int idx, int dam, int wait, int dam_flg)
	{
		// A dam_flg of 0 selects KEY_DIR_8 as the kind; any other value is passed through. The
		// result of dam_draw_req is returned as given.
		int sys=KEY_DIR_8;
		if(dam_flg!=0) sys=dam_flg;
		dam= dam_draw_req(app, idx, dam, sys, 14, wait);
		return dam;
	}
	

	/// <summary>
	/// Only mode 0 acts: one btl_status_set roll with type 10 and chance rnd, and on a hit four
	/// stat_counter_set and btl_status_set pairs at chance 200 plus bit 0x40000 on the target.
	/// </summary>
	private void all_stat_set(GameLib app, int idx, int mode , int rnd, int wait)
	{
		int atk_hit_flg=0;
		int def_dat=5;
		int agi_dat=5;
		// Cleared first so the test below sees only this call's roll.
		app.attack_hit_flg = false;
	   	if(mode==0)
		{
			btl_status_set(app,idx,10,rnd);
			if(app.attack_hit_flg)
			{
				// The local copy keeps the first hit, so app.attack_hit_flg ends true even if the
				// later calls change it.
				atk_hit_flg=1;
				stat_counter_set(app,idx,2,def_dat,agi_dat);
				btl_status_set(app,idx,9,200);
				stat_counter_set(app,idx,1,def_dat,agi_dat);
				btl_status_set(app,idx,12,200);
				stat_counter_set(app,idx,6,def_dat,agi_dat);
				btl_status_set(app,idx,15,200);
				stat_counter_set(app,idx,5,def_dat,agi_dat);
				btl_status_set(app,idx,11,200);
				stat_counter_set(app,idx,4,def_dat,agi_dat);
				app.btl_chr_flg[idx] |= 0x40000;
			}
		}
	   	if(atk_hit_flg==1)
		{
			app.attack_hit_flg=true;
		}
	}
	
	/// <summary>
	/// Rolls srnd(app) % 100 against rnd; on success dat is negated and applied as up to four
	/// staggered para_chg_dat_set calls, then attack_hit_flg is set.
	/// </summary>
	private void para_all_down_set(GameLib app, int idx, int dat, int rnd, int wait, int mode)
	{
	   	if((srnd(app) % 100) < rnd)
		{
			// pr is -50, or -25 for an enemy target (idx at or above btl_ply_max) when not
			// escaping and rnd is not 200.
			int pr=-50;
			if(!app.btl_esc_flg&&idx>=app.btl_ply_max&&rnd!=200)
			{
				pr=-25;
			}
			int para_dat = dat * -1;
			// Mode 2 applies three changes with fourth arguments 4, 5, 6; other modes use 4, 5, 7,
			// plus 6 at wait+18 unless mode is 1, each 6 frames after the last.
			if(mode == 2)
			{
				para_chg_dat_set(app,idx, para_dat, wait,  4, 5,  8, 15, pr,1);
				para_chg_dat_set(app,idx, para_dat, wait + 6, 5, 5,  8, 16, pr,1);
				para_chg_dat_set(app,idx, para_dat, wait + 12,  6,  5,  8, 17, pr,1);
			}
			else
			{
				para_chg_dat_set(app,idx, para_dat, wait,  4, 5,  8, 15, pr,1);
				para_chg_dat_set(app,idx, para_dat, wait + 6, 5, 5,  8, 16, pr,1);
				para_chg_dat_set(app,idx, para_dat, wait + 12,  7,  5,  8, 18, pr,1);
				if(mode != 1)
				{
					para_chg_dat_set(app,idx, para_dat, wait + 18,  6,  5,  8, 17, pr,1);
				}
			}
			app.attack_hit_flg=true;
		}
	}
	/// <summary>
	/// Applies dat unchanged, with no roll, as four changes with fourth arguments 0..3 and codes
	/// 11..14 at wait, wait+6, wait+12 and wait+18, with pr 50.
	/// </summary>
	private void para_all_up_set(GameLib app, int idx, int dat, int wait)
	{
		 para_chg_dat_set(app,idx, dat, wait,  0,  5, 8, 11, 50,1);
		 para_chg_dat_set(app,idx, dat, wait + 6,  1, 5, 8, 12, 50,1);
		 para_chg_dat_set(app,idx, dat, wait + 12,  2,  5, 8, 13, 50,1);
		 para_chg_dat_set(app,idx, dat, wait + 18,  3,  5, 8, 14, 50,1);
	}


	/// <summary>
	/// Returns 0 when soubi_kouka_chk reports effect 69 for idx, otherwise 1.
	/// </summary>
	private int fly_down_chk(GameLib app,int idx)
	{
		int ret = 1;
		if(soubi_kouka_chk(app,idx,69)!=0)
		{
			ret = 0;
		}
		return ret;
	}

	/// <summary>
	/// Only when btl_com_dat is 2: returns 1 if any bit of 0x1084000 is set in the target's
	/// btl_chr_flg or soubi_kouka_chk reports effect 65, and requests effect 248 on that target.
	/// </summary>
	private int ace_shade_chk(GameLib app,int idx)
	{
		int ret=0;
		if(app.btl_com_dat==2)
		{
			if( (app.btl_chr_flg[idx] & 0x1084000) != 0 || soubi_kouka_chk( app,idx,65) != 0 )
			{
				ret=1;
				// Fills app.efe_pos, which the effect_request below reads, so this call must come
				// first.
				efe_pos_set(app, idx, 0);
				if(idx<app.btl_ply_max)
				{
					effect_request(248, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx+1, 0, btl_efe_size_get(app,idx), tag_pos_vec_get(app,idx), tag_pos_vec_get(app,idx));
				}
				else
				{
					effect_request(248, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx+1, 0, btl_efe_size_get(app,idx), tag_pos_vec_get(app,idx), tag_pos_vec_get(app,idx));
				}
			}
		}
		return ret;
	}
	
	// 弱体化を削除する
	private void bad_stat_del(GameLib app,int idx)
	{
		// Only negative modifiers are zeroed; positive buffs stay. The four btl_stat_flg_set calls
		// then act on bits 16, 32, 64 and 128 in mode 1.
		if(app.btl_chr_add_agl[idx] < 0 )	app.btl_chr_add_agl[idx]	= 0;
		if(app.btl_chr_add_str[idx] < 0 )	app.btl_chr_add_str[idx]	= 0;
		if(app.btl_chr_add_def[idx] < 0 )	app.btl_chr_add_def[idx]	= 0;
		if(app.btl_chr_add_mnd[idx] < 0 )	app.btl_chr_add_mnd[idx]	= 0;

		btl_stat_flg_set(app, idx, 16,1);
		btl_stat_flg_set(app, idx, 32,1);
		btl_stat_flg_set(app, idx, 64,1);
		btl_stat_flg_set(app, idx, 128,1);
	}
	
	/// <summary>
	/// Acts only when the saved balance plus the pending btl_shouhi_agp_num is at least 100; for
	/// example 120 with -100 already pending gives 20 and nothing happens.
	/// </summary>
	private void kakin_rev(GameLib app)
	{
		if((sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num) >= 100)
		{
			app.gamPha				= 34;
			app.btl_pha				= 5;
			btl_end_fbx_mov_reset(app);
			//蘇生加算

	        for(int idx = 0;idx < app.btl_ply_max;idx++)
	        {
		        // Bit 128 is set on every battle slot of the active party; the other parties'
		        // members are restored directly below.
		        app.btl_chr_flg3[idx] |= 128;
	        }
	        // All three death_party_flg entries are cleared; the active party is skipped in the
	        // inner loop, and -1 in scr_hensu[7931 + party*4 + j] marks an empty member slot.
	        for(int idx = 0;idx < 3;idx++)
	        {
	        	app.death_party_flg[idx]=false;
	        	if(idx!=app.btl_active_party)
	        	{
	        		for(int j=0;j<4;j++)
	        		{
						if(app.scr_hensu[7931 + idx * 4 + j]!=-1)
						{
		        			// Each member's record starts at 4001 + member*130; member 2 gives
		        			// 4261, so the writes go to 4274, 4275/4276 through sint_set2, and
		        			// 4279.
		        			int scr=4001+app.scr_hensu[7931 + idx * 4 + j]*130;
		        			//足りないHPの全回復
		        			app.scr_hensu[scr+13] = 0;
		        			sint_set2(app, app.scr_hensu, scr+14, scr+15, chr_para_get(app,  app.scr_hensu[7931 + idx * 4 + j],8));
		        			app.scr_hensu[scr+18] = (short)chr_para_get(app, app.scr_hensu[7931 + idx * 4 + j], 9);
		        		}
	        		}
        		}
        	}
			
			
			app.battle_flg				= true;
					
			app.battle_end_flg			= false;	
			
			app.scr_flg[38]	= 0;
			btl_msg_log_set(app,"全回復で復活！！",String.Empty,30);
			// Both the live flag and its kept copy are cleared, so btl_data_ini does not switch
			// auto mode back on.
			app.btl_auto_flg   = app.btl_auto_flg_keep =false;
	
			// The charge is only pending; q_select adds btl_shouhi_agp_num into kakin_hensu and
			// saves it on the retry and leave paths.
			app.btl_shouhi_agp_num		+= -100;
			bgm_stop(app);
			bgm_req(app, app.keep_bgm_no);
			analytics_send_idx_label_num(app, 65,1L,app.scr_hensu[317]);
		}
	}
	
	/// <summary>
	/// Polled each frame: while efe_draw_flg is 0 it handles input, when bit 0x80 is set it carries
	/// out the chosen row, and while q_active2 is 0 it draws the three rows.
	/// </summary>
	private void q_select(GameLib app)
	{
		int sel,num,pos_y;
		int opt = 0;
		int tag;
		if(app.efe_draw_flg == 0)		//演出中は動かない
		{
			// Shortcut keys in joyTrg & 114688 count only when no bit of 1225 is held in joyCnt;
			// picking the row already chosen confirms, picking another row in mode 0 moves the
			// cursor and sets opt 2 so no confirm happens this frame.
			if(((app.joyCnt & 1225L) == 0) &&  ((app.joyTrg & 114688L) != 0))
			{
				sel				= app.selAsk;
				app.selAsk		= get_sc_key_idx(app.joyTrg & 114688L);
		
				if(sel == app.selAsk)
				{
					opt		= 1;
				}
				else if(touch_mode == 0)
				{//メイン時
					snd_req_sub(app, KEY_DIR_SC_DN, 1);
					opt		= 2;
				}
				else
				{//バトル時
					opt		= 1;
				}
			}
			if(opt != 2)
			{
				if(((app.joyTrg & _KEY_DIR_SELECT) != 0) || (opt != 0))
				{
					// Rows 1 and 2 confirm freely; row 0 needs a balance of 100. A confirm sets
					// q_active2 to 1 + selAsk (1..3) and clears the select and 0xC000 trigger bits
					// so the same press is not read again.
					if(app.selAsk!=0||((sint_get(app,app.kakin_hensu,0)+app.btl_shouhi_agp_num)>=100))
					{
						snd_req_sub(app,14, 1);
						app.q_active2 = (short)(1 + app.selAsk);
						app.q_selAsk = 1;
						app.joyTrg &= ~(_KEY_DIR_SELECT|0xC000L);
					}
				}
				else if((app.joyCnt & 1L) != 0)
				{
					snd_req_sub(app,KEY_DIR_SC_DN, 1);
					app.selAsk--;
					if(app.selAsk < 0)
					{
						app.selAsk		= 2;
					}
				}
				else if((app.joyCnt & 8L) != 0)
				{
					snd_req_sub(app,KEY_DIR_SC_DN, 1);
					app.selAsk++;
					if(app.selAsk > 2)
					{
						app.selAsk		= 0;
					}
				}
			}
		}
		else if((app.efe_draw_flg & 0x80) != 0)		//効果音の再生が終わったらよびな
		{
			if(app.selAsk == 1)		// 再挑戦！！の時
			{
				btl_end_fbx_mov_reset(app);

				// Example: a balance of 250 with -100 pending becomes 150, is saved, and the
				// pending value is zeroed so it is not applied twice.
				if(app.btl_shouhi_agp_num!=0)
				{
					sint_add(app,app.kakin_hensu,0,app.btl_shouhi_agp_num);
					data_idx_save_short(app,app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
					kakin_point_update(app);
					app.btl_shouhi_agp_num=0;
				}
				btl_retry(app);
			}
			else if(app.selAsk == 0)
			{
				kakin_rev(app);
			}
			else						// たたかわない！！の時
			{
				// Returns to phase 5 with fade_cnt 5.
				app.gamPha = 5;
				app.fade_cnt = 5;

				// The set1 image, models, bust images and app images are reloaded once, then the
				// flag is cleared.
				if(app.map_op_del_flg)
				{
					image_ptn_set_name_png(app,"set1",39,null,-1,25,KEY_ALL_WORK_IDX);
					btl_model_return(app);
					menu_bup_img_reset(app);
					app_image_load();
					app.map_op_del_flg=false;
				}
				//モンスターストーンの減算
				if(app.btl_shouhi_agp_num!=0)
				{
					sint_add(app,app.kakin_hensu,0,app.btl_shouhi_agp_num);
					data_idx_save_short(app,app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
			
					kakin_point_update(app);
					app.btl_shouhi_agp_num=0;
				}
			}
			// Rows 1 and 2 drop combo counters, rewards, enemy effect objects and all effects; the
			// revive row keeps them because the battle goes on.
			if(app.selAsk != 0)
			{
				app.skl_combo_num=(short)0;
				app.skl_combo_draw_num=app.skl_combo_draw_num_sub=(short)0;
				
				app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus =0;
				app.btl_get_exp = 0;
				app.btl_get_gold = 0;
				app.get_item_cnt = 0;

				// オブジェオブジェクト全開放
				for(int idx=0;idx<app.btl_chr_max;idx++)
				{
					// Enemy slots map to btl_efe_obj_id_emy[idx - btl_ply_max]; each destroyed
					// object sets GSYS.res_unload_req_flg.
					if(idx >= app.btl_ply_max && app.btl_efe_obj_id_emy[idx - app.btl_ply_max] != null)
					{
						UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[idx - app.btl_ply_max]);
						app.btl_efe_obj_id_emy[idx - app.btl_ply_max]	= null;
						GSYS.res_unload_req_flg=1;
					}
				}

				// エフェクト開放
				efe_all_reset(0, 0);
			}
			// Returns the menu to its input half on the next frame.
			app.efe_draw_flg	= 0;
		}

		// Rows sit at y 250, 312 and 374 (250 + sel*62) and register key ids 14, 15 and 16; the
		// chosen row is yellow with a black outline and extra flag bits.
		if(app.q_active2 == 0)
		{
			setFont(0,KEY_DIR_12);
			for(sel = 0;sel < 3;sel++)
			{
				num		= 0;
				opt = 8;
				tag	= 1;
				__setColor(app,0xFFFFFF);
				if(sel == app.selAsk)
				{
					num		|= 4;
					opt |= 16384;
					__setColor(app,0xFFFF00);
					setHutiColor(app,0x000000);
					tag |= 4;
				}
				// Row 0 turns grey and loses its highlight bit when the balance is under 100, for
				// example 90 with nothing pending.
				if(sel == 0 && (sint_get(app,app.kakin_hensu, 0)+app.btl_shouhi_agp_num)<100)
				{
					if(sel == app.selAsk)
					{
						tag &= ~4;
					}
					__setColor(app,0x808080);
				}
				pos_y	= 250 + sel * 62;
				// The correction flag is off for the window and key registration and back on
				// before the text is drawn.
				app.sys_key_req_hosei_flg=0;
				window_draw(app, 82, pos_y-7, 800, 45, opt, num,100);

				sys_key_req(14 + sel, 80, pos_y - 9, 800, KEY_DIR_MOVE, 1, 2);
				app.sys_key_req_hosei_flg=1;
				drawString_sub(app,retry_str[sel].Replace("%s", "100"), 480, 252 + sel * 62,tag);
			}
			setFont(0,KEY_DIR_6);
		}
	}

	/// <summary>
	/// Copies the first 2000 scr_flg and 8000 scr_hensu entries and the battle field into the mem_
	/// buffers and sets btl_retry_flg to 0; btl_retry restores exactly these values.
	/// </summary>
	private void btl_retry_data_init(GameLib app)
	{
		for(int i=0;i<2000;i++)
		{
			app.mem_flg_btl[i]=app.scr_flg[i];	
		}
		for(int i=0;i<8000;i++)
		{
			app.mem_hensu_btl[i]=app.scr_hensu[i];	
		}
		app.mem_scr_btl_field = app.scr_btl_field;
		app.btl_retry_flg=0;
	}
	/// <summary>
	/// For each of four battle slots holding an object, stops its animations, moves it to
	/// cobj_data_obj[8 + member id] and deactivates it, then restores the snapshot, sets phase 49,
	/// stops BGM, sets btl_retry_flg to 1 and deletes records 33..36 and textures 125..128.
	/// </summary>
	private void btl_retry(GameLib app)
	{
		for(int i=0;i<4;i++)
		{
			if(GSYS.cobj_data_obj[i] != null)
			{
        		chr_btl_animation_all_stop(app,i,-1);
				// Read before the restore below so the current party layout is used; party 1 slot
				// 2 reads scr_hensu[7937], and a value of 3 moves the object to entry 11.
				int dat =  app.scr_hensu[7931 + app.btl_active_party * 4 + i];
				GSYS.cobj_data_obj[8 + dat] = GSYS.cobj_data_obj[i];
				GSYS.cobj_data_obj[i] = null;
				GSYS.cobj_data_obj[8 + dat].active = false;
			}
		}
		for(int i=0;i<2000;i++)
		{
			app.scr_flg[i]=app.mem_flg_btl[i];	
		}
		for(int i=0;i<8000;i++)
		{
			app.scr_hensu[i]=app.mem_hensu_btl[i];	
		}
		app.gamPha=49;
		app.scr_btl_field=app.mem_scr_btl_field;
		bgm_stop(app);
		app.btl_retry_flg = 1 ;
		
		for(int i = 0;i <4;i++)
		{
			deleteGameObjectRec(33 + i);
			deleteTexRec(125+i);
		}
		gobj2d_tbl[1].transform.localScale = new Vector3(1, 1, 1);
	}
		
	/// <summary>
	/// Scans all 4000 entries and returns 1 at the first match with tag, otherwise 0.
	/// </summary>
	private int tag_sel_chk(GameLib app, int tag)
	{
		int ret = 0;
		for(int idx = 0;idx < 4000;idx++)
		{
			if(app.btl_tag_set_tbl[idx] == tag)
			{
				ret = 1;
				break;
			}
		}
		return ret;
	}
	
	
	/// <summary>
	/// With time -1 returns 1 if any of 12 slots has a positive value in lvup_ani or lvup_cnt rows
	/// 0 or 1; otherwise returns 1 if any lvup_ani[2] entry equals time.
	/// </summary>
	private int party_lvup_ani_end_chk(GameLib app, int time)
	{
		int ret = 0;
		for(int idx = 0;idx < 12;idx++)
		{
			if(time == -1)
			{
				if(app.lvup_ani[0][idx] > 0 || app.lvup_cnt[0][idx] > 0 || app.lvup_ani[1][idx] > 0 || app.lvup_cnt[1][idx] > 0)
				{
					ret = 1;
					break;
				}				
			}
			else
			{
				if(app.lvup_ani[2][idx] == time)
				{
					ret = 1;
					break;
				}				
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Mode 0 returns 1 if any of 12 slots has a nonzero now_get_skill_max. Other modes count slots
	/// with none, or at the last entry with lvup_ani[2] equal to 8; for example max 3, index 2 and
	/// state 8 counts, so the result runs from 0 to 12.
	/// </summary>
	private int party_skill_get_chk(GameLib app, int mode)
	{
		int ret = 0;
		if(mode == 0)
		{
			for(int idx = 0;idx < 12;idx++)
			{
				if(now_get_skill_max(app, idx) != 0)
				{
					ret = 1;
					break;
				}				
			}		
		}
		else
		{
			for(int idx = 0;idx < 12;idx++)
			{
				if(now_get_skill_max(app, idx) == 0 || (app.get_skill_tbl_idx[idx] >= now_get_skill_max(app, idx) - 1 && app.lvup_ani[2][idx] == 8))
				{
					ret ++;
				}				
			}		
		}
		return ret;
	}
	
	/// <summary>
	/// For 30 slots, sets six translation and four rotation request codes to -1 and their vector
	/// and quaternion pairs to zero and identity.
	/// </summary>
	private void mov_rol_req_reset(GameLib app)
	{
		for(int idx = 0;idx < 30;idx++)
		{
			for(int type = 0;type < 6;type++)
			{
				app.btl_chr_trans_req[idx, type] = -1;
			}
			for(int type = 0;type < 2;type++)
			{
				app.btl_chr_trans_reqf[idx, type] = Vector3.zero;
			}
		}
		
		for(int idx = 0;idx < 30;idx++)
		{
			for(int type = 0;type < 4;type++)
			{
				app.btl_chr_rotate_req[idx, type] = -1;
			}
			for(int type = 0;type < 2;type++)
			{
				app.btl_chr_rotate_reqf[idx, type] = Quaternion.identity;
			}
		}		
	}
	
	//変化チェック用
	private void act_tbl_copy(GameLib app)
	{
		// Column 0 takes the first 12 queue entries and column 1, the per-slot change counter,
		// restarts at 0.
		for(int i=0;i<12;i++)
		{
			app.keep_act_que_tbl[i,0]	= app.btl_act_que_tbl[i];
			app.keep_act_que_tbl[i,1]	= 0;
		}
	}
	/// <summary>
	/// In auto mode it resyncs and returns 0. Otherwise it returns 1 if any of 12 slots differs;
	/// mode 1 also counts calls per differing slot and resyncs it on the sixth, which still returns
	/// 1.
	/// </summary>
	private int keep_act_tbl_chk(GameLib app, int mode)
	{
		int ret=0;
		if(app.btl_auto_flg)
		{
			act_tbl_copy(app);
			return 0;
		}
		for(int idx=0;idx<12;idx++)
		{
			if(app.keep_act_que_tbl[idx,0] != app.btl_act_que_tbl[idx])
			{
				ret	= 1;
				if(mode == 1)
				{
					app.keep_act_que_tbl[idx,1] ++;
					if(app.keep_act_que_tbl[idx,1] >= 6)
					{
						app.keep_act_que_tbl[idx,0]	= app.btl_act_que_tbl[idx];
						app.keep_act_que_tbl[idx,1]	= 0;
					}
				}
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Returns the first slot whose kept value equals dat, or 12 when none does, so callers must
	/// check before indexing.
	/// </summary>
	private int keep_act_tbl_idx_get(GameLib app, int dat)
	{
		int idx=0;
		for(idx=0;idx<12;idx++)
		{
			if(app.keep_act_que_tbl[idx,0] == dat)
			{
				break;
			}
		}
		return idx;
	}

	/// <summary>
	/// Returns 1 when lv has reached the cap: 99 in mode 0, otherwise scr_hensu[848 + chr +
	/// (mode-1)*8]; mode 2 with chr 3 reads scr_hensu[859].
	/// </summary>
	private int lv_up_cap_chk(GameLib app, int chr, int lv, int mode)
	{
		int ret = 0;
		if(mode != 0)
		{
			if(app.scr_hensu[848 + chr + (mode-1)*8] <= lv)
			{
				ret = 1;
			}
		}
		else
		{
			if(lv >= 99)
			{
				ret = 1;
			}
		}
		return ret;
	}
	
	//剛撃系
	private int bskill_pw_get(GameLib app, int skl_idx, int pow, int mode)
	{	
		// Returns pow as given.
		return pow;
	}
}
