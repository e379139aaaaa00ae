// ゲーム情報定義
// TYPE_*: btl_command_set の com (btl_command_dat[,1])。1 はスキル(データ=スキル番号)、
// 5 はアイテム(データ=アイテム番号、gameSystem.battleParty.cs)、15 は敵スキル。
// ITEM_TYPE_*: アイテム番号(have_item_list / item_effect_no_tbl / item_nam_tbl の添字)。
// ITEM_TYPE_MP10 以降の回復アイテムは item_heal_hmp_add_tbl[1][n - ITEM_TYPE_MP10] を使う。
public enum Game_info
{
	TYPE_ATTACK = 0,		// 通常攻撃
	TYPE_ITEM = 5,			// アイテム使用
	TYPE_GUARD = 6,			// ぼうぎょ
	ITEM_TYPE_MP10 = 10,		// ＨＰとＭＰを回復する回復アイテムの先頭
	ITEM_TYPE_THE_ABS_KAI = 15,	// 全体回復(テ)
	ITEM_TYPE_ZEN_ABS_KAI = 16,	// 全体回復(ツェン)
	ITEM_TYPE_REVIVE = 17,		// ふっかつ(ＨＰ２５％)
	ITEM_TYPE_NEWLIFE = 18,		// ふっかつ(ＨＰ５０％)
	ITEM_TYPE_ALLCURE = 36,		// すべてのじょうたい異常を回復
	ITEM_TYPE_ALLSKILL = 37,	// じょうたい異常回復(スキル一覧から探す)
	ITEM_TYPE_ESCAPE = 38,		// 離脱
}

// 描画タイプ(draw_ptn_sub2 の flg。SprReqSub は 4096 を単色塗りとして扱う)
public enum E_DRAW_TYPE
{
	DRAW_TYPE_NORMAL = 0,
	DRAW_TYPE_F_COL = 4096,
}

// 2Dオブジェクト種類(gobj2d_tbl の添字)
public enum OBJ2D_TYPE
{
	OBJ2D_FIELD = 0,
	OBJ2D_BATTLE = 1,	// リトライ時に拡大率を戻す(gameSystem.battleRetry.cs)
	_MAX,
}

// 戦闘フェーズ(app.btl_pha)。1,2,4-7,22,23,32 は数値のまま使われている。
public enum PHA
{
	ATTACK_EF_DRAW = 8,	// 能力変化の表示中(stat_chg_draw)
}
