using System;
using System.Collections.Generic;
using UnityEngine;

// 文章・名前・価格などの表。static のものは gameSystem.cs の static コンストラクタが中身を入れる。
// ほかは初期化子で入れる(ラベルはその項目が何かを示すだけの仮の文字列)。
public partial class gameSystem
{
	// アニメーション名(敵オブジェクトの Animation クリップ名)
	public string[] anime_name_tbl = { "wait" };
	public string[] emy_anime_name_tbl = { "wait", "move", "attack", "damage" };

	// static コンストラクタで入れる表
	public static string[] ask_str;
	public static string[] ask_str2;
	public static string[] esc_ask_str;
	public static string[] chr_name_tbl;
	public static string[] eng_ask_str;
	public static string[] eng_chr_name_tbl;
	public static string[] eng_help_head;
	public static string[] eng_item_nam_tbl;
	public static string[] eng_item_setumei_tbl;
	public static string[] eng_map_str;
	public static string[][] eng_opt_dat_str;
	public static string[][] help;
	public static string[] help_head;
	public static string[] item_nam_tbl;
	public static string[] item_setumei_tbl;
	public static string[] jinkei_name_tbl;
	public static string[] jinkei_setumei_tbl;
	public static string[] map_str;
	public static string[] mini_map_str;
	public static string[] monster_name_tbl;
	public static string[][] opt_dat_str;
	public static string[][] prologue2_str;
	public static string[] prologue_str;
	public static string[] skill_name_tbl;
	public static string[] skill_setumei_tbl;

	// 戦闘コマンド(0-5 はボタン、3 は入れかえ、6 は右上の にげる; 最初のカーソルは 2 = こうげき, btl_data_ini)
	public string[] btl_command_str = { "ぼうぎょ", "スキル", "こうげき", "いれかえ", "オート", "アイテム", "にげる" };
	// 全滅時の問い(q_active2 = 1 + 行 ごとに2行)と選択肢 (q_select の行: ＤＲＰで復活、再挑戦、タイトルへ)
	public string[] btl_death_ask_msg = {
		"全滅しました。", "",
		"ＤＲＰを使いますか？", "",
		"戦闘を継続しますか？", "",
		"タイトルへ戻りますか？", "",
	};
	public string[] btl_death_msg = { "戦闘を継続(ダイヤ100個)", "戦闘を継続する", "タイトルへ戻る", "" };
	public string[] btl_death_msg2 = { "戦闘を継続(ダイヤ100個)", "戦闘を継続する", "タイトルへ戻る", "" };
	public string[] bos_war_item_name_tbl = { "ボス戦アイテム1", "ボス戦アイテム2", "ボス戦アイテム3", "ボス戦アイテム4", "ボス戦アイテム5", "ボス戦アイテム6", "ボス戦アイテム7", "ボス戦アイテム8" };

	// キャラクター画像ファイル名の末尾(cha/cha<番号><種族><末尾>)
	public string[] chr_obj_job_str = { "_00", "_01", "_02", "_03", "_04", "_05", "_06", "_07", "_08", "_09", "_10", "_11", "_12", "_13", "_14", "_15", "_16" };

	// うんだめし(ガチャ)
	public int[] gatya_price_tbl = { 10, 10, 10, 10 };		// [3] が１回の消費ＤＲＰ
	public int[] gatya_10_price_tbl = { 11, 100, 100 };		// [0] 回数, [1][2] 消費ＤＲＰ
	public string[] gatya_rare_str_tbl = { "ノーマル", "レア", "スーパーレア", "ウルトラレア", "ノーマル", "レア", "スーパーレア", "ウルトラレア" };
	public string[] gatya_seed_help = { "ＤＲＰを消費して挑戦します。", "当たりの種類を選んでください。" };
	public string[] gatya_seed_str_tbl = { "種類１", "種類２", "種類３", "種類４" };
	public string[] gatya_seed_setumei_tbl = { "種類1の説明", "", "種類2の説明", "", "種類3の説明", "", "種類4の説明", "" };
	public string[] gatya_seed_type_tbl = { "１回", "１１回" };

	// ヘルプ項目の説明(項目ごとに2行)
	public string[] help_head_setumei = { "「基本そうさ」のヘルプです。", "", "「つよさ」のヘルプです。", "", "「スキル」のヘルプです。", "", "「種族」のヘルプです。", "", "「Ｊｏｂ．」のヘルプです。", "", "「せんとうの説明」のヘルプです。", "", "「せんとう結果」のヘルプです。", "", "「その他」のヘルプです。", "", "「未使用１」のヘルプです。", "", "「未使用２」のヘルプです。", "" };
	public string[] item_grp_str_tbl = { "どうぐ", "ぶき", "ぼうぐ", "そうしょくひん" };
	// アイテム価格(アイテム番号ごと。負の値は売れない)
	public int[] item_price_tbl = {
		10, 50, 100, 300, 600, 20, 50, 100, 200, 500, 200, 200, 200, 200, 200, 200, 200, 200, 200, 200,
		200, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 20, 100,
		100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
		100, 100, 100, 100, 100, 100, 100, 100, 100, 100, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
		-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
		-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 30, 100, 100, 100, 100,
		100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
		100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
		100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 20, 100, 100, 100, 100,
		100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
		100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
		100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
		-1, -1, -1, -1, -1, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
		100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
		100, 100, 100, 100, 100, 100, 100, -1, -1, -1, -1, -1, -1, -1, -1, 100, 100, 100, 100, 100,
		100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
		100, 100, -1, 100, 100, 100, 100, 100, 100, 100, 100,
	};
	public string[] job_setumei_str_tbl = { "Ｊｏｂ1の説明", "", "Ｊｏｂ2の説明", "", "Ｊｏｂ3の説明", "", "Ｊｏｂ4の説明", "", "Ｊｏｂ5の説明", "", "Ｊｏｂ6の説明", "", "Ｊｏｂ7の説明", "", "Ｊｏｂ8の説明", "", "Ｊｏｂ9の説明", "", "Ｊｏｂ10の説明", "", "Ｊｏｂ11の説明", "", "Ｊｏｂ12の説明", "", "Ｊｏｂ13の説明", "", "Ｊｏｂ14の説明", "", "Ｊｏｂ15の説明", "", "Ｊｏｂ16の説明", "", "Ｊｏｂ17の説明", "", "Ｊｏｂ18の説明", "", "Ｊｏｂ19の説明", "", "Ｊｏｂ20の説明", "", "Ｊｏｂ21の説明", "", "Ｊｏｂ22の説明", "", "Ｊｏｂ23の説明", "", "Ｊｏｂ24の説明", "", "Ｊｏｂ25の説明", "", "Ｊｏｂ26の説明", "", "Ｊｏｂ27の説明", "", "Ｊｏｂ28の説明", "", "Ｊｏｂ29の説明", "", "Ｊｏｂ30の説明", "", "Ｊｏｂ31の説明", "", "Ｊｏｂ32の説明", "" };
	// メインメニュー(menu_item_init .. menu_kakin_init の順)
	public string[] main_menu_str_tbl = { "アイテム", "スキル", "チーム", "さくせん", "メモ", "そうび", "ステータス", "ヘルプ", "システム", "ショップ" };
	public string[] sys_menu_str_tbl = { "セーブ", "ロード", "りれき", "オプション", "タイトルへ" };	// menu_sys_ctrl のボタン順

	// 確認ウィンドウの問い(空文字で終り)と答え
	public string[][] menu_sel_str_tbl = {
		new string[] { "スキルを確認したい", "キャラクターを選んでください", "" },
		new string[] { "確認1", "" },
		new string[] { "確認2", "" },
		new string[] { "確認3", "" },
		new string[] { "タイトルに戻りますか？", "" },
		new string[] { "自動回復しますか？", "" },
		new string[] { "確認6", "" },
		new string[] { "確認7", "" },
		new string[] { "音量を初期化しますか？", "" },
		new string[] { "設定を初期化しますか？", "" },
		new string[] { "確認10", "" },
		new string[] { "確認11", "" },
		new string[] { "確認12", "" },
		new string[] { "さいきょう装備にしますか？", "" },
		new string[] { "確認14", "" },
		new string[] { "確認15", "" },
		new string[] { "確認16", "" },
		new string[] { "確認17", "" },
		new string[] { "購入しますか？", "" },
		new string[] { "売却しますか？", "" },
		new string[] { "交換しますか？", "" },
		new string[] { "確認21", "" },
		new string[] { "確認22", "" },
		new string[] { "確認23", "" },
		new string[] { "確認24", "" },
		new string[] { "確認25", "" },
		new string[] { "確認26", "" },
		new string[] { "確認27", "" },
		new string[] { "確認28", "" },
		new string[] { "確認29", "" },
		new string[] { "確認30", "" },
		new string[] { "セーブしますか？", "" },
		new string[] { "ゲームを終了しますか？", "" },
		new string[] { "確認33", "" },
		new string[] { "確認34", "" },
		new string[] { "確認35", "" },
		new string[] { "確認36", "" },
		new string[] { "確認37", "" },
		new string[] { "確認38", "" },
		new string[] { "確認39", "" },
		new string[] { "確認40", "" },
		new string[] { "確認41", "" },
		new string[] { "確認42", "" },
		new string[] { "確認43", "" },
		new string[] { "確認44", "" },
		new string[] { "確認45", "" },
		new string[] { "確認46", "" },
		new string[] { "確認47", "" },
		new string[] { "確認48", "" },
		new string[] { "確認49", "" },
		new string[] { "{0}に変更しますか？", "" },
	};
	public string[][] menu_sel_ans_str_tbl = {
		new string[] { "キャラクター1", "キャラクター2", "キャラクター3", "キャラクター4", "キャラクター5", "キャラクター6", "キャラクター7", "キャラクター8" },
		new string[] { "キャラクター1", "キャラクター2", "キャラクター3", "キャラクター4", "キャラクター5", "キャラクター6", "キャラクター7", "キャラクター8" },
		new string[] { "は　い", "いいえ" },
		new string[] { "キャラクター1", "キャラクター2", "キャラクター3", "キャラクター4", "キャラクター5", "キャラクター6", "キャラクター7", "キャラクター8" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "いいえ", "は　い" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "１回", "%G回", "もどる" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "キャラクター1", "キャラクター2", "キャラクター3", "キャラクター4", "キャラクター5", "キャラクター6", "キャラクター7", "キャラクター8" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "１回", "%G回", "もどる" },	// [KEY_DIR_25] うんだめしの回数 (ＤＲＰ)
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "挑戦する", "もどる" },	// [KEY_DIR_ASTER] うんだめし (ふくびきけん)
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
		new string[] { "は　い", "いいえ" },
	};

	// 名前入力
	public string[] name_input_str_tbl = { "すうじ", "英字", "記号", "ret" };	// 左の列 (モード 0-2, 3 は消す)
	// 名前の文字 (コード = 添字). 0-11 数字, 12-51 英字・記号, 52-66 記号 (幅1), 67-147 ひらがな, 148-228 カタカナ,
	// 229-276 全角英数, 277-321 記号ページ. 67 以上は2マス使う (get_input_info の区切りと同じ)
	const string NAME_STR = "0123456789-." + "ABCDEFGHIJKLMNOPQRSTUVWXYZ!?&'()+/:;@#%*" + "・、。「」～…‥゛゜ヽヾゝゞ々"
		+ "あいうえおかきくけこさしすせそたちつてとなにぬねのはひふへほまみむめもやゆよらりるれろわをんがぎぐげござじずぜぞだぢづでどばびぶべぼぱぴぷぺぽぁぃぅぇぉっゃゅょー"
		+ "アイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤユヨラリルレロワヲンガギグゲゴザジズゼゾダヂヅデドバビブベボパピプペポァィゥェォッャュョヴ"
		+ "０１２３４５６７８９ＡＢＣＤＥＦＧＨＩＪＫＬＭＮ" + "ＯＰＱＲＳＴＵＶＷＸＹＺ！？＆＄（）＋／：；＠＃"
		+ "☆★○●◎◇◆□■△▲▽▼※→←↑↓♂♀♪〒＊＝＜＞％＾｜＿［］｛｝『』【】〈〉《》〔〕　";
	public string name_str_tbl = NAME_STR;
	public string[] num_str_large = { "０", "１", "２", "３", "４", "５", "６", "７", "８", "９" };

	// オプション(opt_dat_str の項目ごと。説明は3行)
	public string[] opt_idx_str = { "ＢＧＭ音量", "効果音音量", "ボイス音量", "音量の初期化", "操作方法", "詳細設定", "戦闘エフェクト", "", "振動", "設定の初期化", "", "難易度", "キャラの読み込み", "全回復ボタン", "高速移動", "オートボタン", "", "データの送信", "", "", "エンカウント", "マップボタン", "ツイートボタン", "", "ウインドウ", "", "ミニマップ", "", "" };
	public string[] opt_setumei_tbl = { "ＢＧＭの音量を変更します。", "", "", "効果音の音量を変更します。", "", "", "ボイスの音量を変更します。", "", "", "音量を初期値に戻します。", "", "", "操作方法を切りかえます。", "", "", "パッドの位置と濃さを設定します。", "", "", "戦闘のエフェクトを表示するか", "切りかえます。", "", "", "", "", "振動を使用するか切りかえます。", "", "", "１～４ページの設定を初期値に戻します。", "（難易度は戻りません）", "", "", "", "", "難易度を変更します。", "", "", "キャラクターを先に読み込んで", "表示を速くします。", "安定しないときは安定重視に。", "フィールドの全回復ボタンを", "表示するか切りかえます。", "", "いつも速く歩くか切りかえます。", "", "", "フィールドのオートボタンを", "表示するか切りかえます。", "", "", "", "", "利用状況のデータを送信するか", "切りかえます。", "", "", "", "", "", "", "", "敵と出会う割合を変更します。", "", "", "フィールドのマップボタンを", "表示するか切りかえます。", "", "ツイートボタンを表示するか", "切りかえます。", "", "", "", "", "ウインドウを透過するか", "切りかえます。", "", "", "", "", "ミニマップの表示を切りかえます。", "", "", "", "", "", "", "", "" };

	public string[] quest_name_tbl = { "クエスト1", "クエスト2", "クエスト3", "クエスト4", "クエスト5", "クエスト6", "クエスト7", "クエスト8", "クエスト9", "クエスト10", "クエスト11", "クエスト12", "クエスト13", "クエスト14", "クエスト15", "クエスト16", "クエスト17", "クエスト18", "クエスト19", "クエスト20", "クエスト21", "クエスト22", "クエスト23", "クエスト24", "クエスト25", "クエスト26", "クエスト27", "クエスト28", "クエスト29", "クエスト30", "クエスト31", "クエスト32", "クエスト33", "クエスト34", "クエスト35", "クエスト36", "クエスト37", "クエスト38", "クエスト39", "クエスト40", "クエスト41", "クエスト42", "クエスト43", "クエスト44", "クエスト45", "クエスト46", "クエスト47", "クエスト48", "クエスト49", "クエスト50", "クエスト51", "クエスト52", "クエスト53", "クエスト54", "クエスト55", "クエスト56", "クエスト57", "クエスト58", "クエスト59", "クエスト60", "クエスト61", "クエスト62", "クエスト63", "クエスト64", "クエスト65", "クエスト66", "クエスト67", "クエスト68", "クエスト69", "クエスト70", "クエスト71", "クエスト72", "クエスト73", "クエスト74", "クエスト75", "クエスト76", "クエスト77", "クエスト78", "クエスト79", "クエスト80", "クエスト81", "クエスト82", "クエスト83", "クエスト84", "クエスト85", "クエスト86", "クエスト87", "クエスト88", "クエスト89", "クエスト90", "クエスト91", "クエスト92", "クエスト93", "クエスト94", "クエスト95", "クエスト96", "クエスト97", "クエスト98", "クエスト99", "クエスト100" };
	// じょうたい異常の名前
	public string[] ran_ijyou_str = { "どく", "まひ", "ねむり", "こんらん", "くらやみ", "ちんもく", "のろい", "すいじゃく" };
	// しょうかい画面([0] は見出し)
	public string[] shokai_msg_str = { "しょうかい", "しょうかいのメッセージ" };
	public string[] sort_str_tbl = { "並び順１", "並び順２", "並び順３" };
	public string[] soubi_str_tbl = { "こうげき", "ぼうぎょ", "ちから", "じょうぶ", "かしこさ", "すばやさ" };	// soubi_stat_idx_tbl の順
	public string[] stat_str_tbl = { "ちから", "じょうぶ", "かしこさ", "すばやさ", "ＨＰ", "ＭＰ" };
	public string[] tougijyou_emy_grp_name = { "闘技場グループ1", "闘技場グループ2", "闘技場グループ3", "闘技場グループ4", "闘技場グループ5", "闘技場グループ6", "闘技場グループ7", "闘技場グループ8", "闘技場グループ9", "闘技場グループ10", "闘技場グループ11", "闘技場グループ12", "闘技場グループ13", "闘技場グループ14", "闘技場グループ15", "闘技場グループ16", "闘技場グループ17", "闘技場グループ18", "闘技場グループ19", "闘技場グループ20", "闘技場グループ21", "闘技場グループ22", "闘技場グループ23", "闘技場グループ24", "闘技場グループ25", "闘技場グループ26", "闘技場グループ27", "闘技場グループ28", "闘技場グループ29", "闘技場グループ30", "闘技場グループ31", "闘技場グループ32", "闘技場グループ33", "闘技場グループ34", "闘技場グループ35", "闘技場グループ36", "闘技場グループ37", "闘技場グループ38", "闘技場グループ39", "闘技場グループ40", "闘技場グループ41", "闘技場グループ42", "闘技場グループ43", "闘技場グループ44", "闘技場グループ45", "闘技場グループ46", "闘技場グループ47", "闘技場グループ48" };
	public string[] type_name_tbl = { "タイプ1", "タイプ2", "タイプ3", "タイプ4", "タイプ5", "タイプ6", "タイプ7", "タイプ8" };
	public string[] zoku_name_tbl = { "種族0", "種族1", "種族2", "種族3", "種族4", "種族5", "種族6", "種族7", "種族8", "種族9", "種族10", "種族11", "種族12", "種族13", "種族14", "種族15", "種族16", "種族17", "種族18", "種族19", "種族20", "種族21" };

	//-----------------------------------------------------------------
	// 表を作る (フィールド初期化子から呼ぶ)
	static void item_dat_set(int[][] tbl, int item, int flg, int val, int kouka, int chr_bit)
	{
		tbl[item][0] = flg;
		tbl[item][1] = val;
		tbl[item][2] = kouka;
		tbl[item][3] = chr_bit;
	}

	// フラグ: 1 武器, 2 防具, 4 装飾品, 16 フィールドで使える, 32 使っても減らない, 64 必ず減る,
	//         0x80 店で買える (16 と同じく), 0x1000.. いどう速度 (soubi_status_chk)
	// 効果番号は gameSystem.11.cs の使用処理: 1-8 ＨＰ, 9-13 ＭＰ, 14-19 ＨＰとＭＰ, 20-22,56 じょうたい回復,
	//         27,28 ふっかつ(戦闘), 31-37 能力アップ, 38 ルーラ, 39,73 全回復(値は％), 57 スキル習得(値はスキル番号),
	//         58,59 ジョブポイント, 74-80 能力アップ(大)
	static int[][] item_dat_make()
	{
		int[][] tbl = new_int_tbl(331, 4);
		int i;
		for (i = 0; i < 5; i++) item_dat_set(tbl, i, 16, 0, 1 + i, 0);		// きずぐすり
		for (i = 5; i < 10; i++) item_dat_set(tbl, i, 16, 0, 4 + i, 0);		// ハーブ
		for (i = 10; i < 14; i++) item_dat_set(tbl, i, 16, 0, 4 + i, 0);	// エーテル
		for (i = 14; i < 17; i++) item_dat_set(tbl, i, 16, 0, i - 8, 0);	// 薬草なべ (全員)
		item_dat_set(tbl, 17, 0x80, 0, 27, 0);
		item_dat_set(tbl, 18, 0x80, 0, 28, 0);
		item_dat_set(tbl, 19, 16, 30, 39, 0);
		item_dat_set(tbl, 20, 16, 100, 73, 0);
		item_dat_set(tbl, 21, 16, 0, 37, 0);
		for (i = 22; i < 26; i++) item_dat_set(tbl, i, 16, 0, i + 11, 0);	// ちから..すばやさ
		item_dat_set(tbl, 26, 16, 0, 31, 0);
		item_dat_set(tbl, 27, 16, 0, 32, 0);
		item_dat_set(tbl, 31, 16, 0, 20, 0);
		item_dat_set(tbl, 32, 16, 0, 56, 0);
		item_dat_set(tbl, 33, 0x80, 0, 0, 0);
		item_dat_set(tbl, 34, 16, 0, 21, 0);
		item_dat_set(tbl, 35, 16, 0, 22, 0);
		item_dat_set(tbl, 36, 16, 0, 20, 0);
		item_dat_set(tbl, 37, 0x80, 0, 0, 0);
		item_dat_set(tbl, 38, 16, 0, 38, 0);
		for (i = 39; i < 55; i++) item_dat_set(tbl, i, 16, 38 + (i - 39) * 14, 57, 0);	// 皆伝書
		for (i = 58; i < 62; i++) item_dat_set(tbl, i, 0x80, 0, 0, 0);		// 戦闘で使う消耗品
		item_dat_set(tbl, 62, 16, 0, 58, 0);
		item_dat_set(tbl, 63, 16, 0, 59, 0);
		item_dat_set(tbl, 64, 16, 0, 80, 0);
		for (i = 65; i < 69; i++) item_dat_set(tbl, i, 16, 0, i + 11, 0);
		item_dat_set(tbl, 69, 16, 0, 74, 0);
		// 武器: 剣はキャラ0, 杖はキャラ1, 斧はキャラ2
		for (i = 115; i < 175; i++) item_dat_set(tbl, i, 1, 0, 0, 1 << ((i - 115) / 20));
		// 防具: 鎧はキャラ0, 重鎧はキャラ2, ドレスはキャラ1, 名前つきの5つは全員
		for (i = 175; i < 235; i++) item_dat_set(tbl, i, 2, 0, 0, new int[] { 1, 4, 2 }[(i - 175) % 3]);
		for (i = 235; i < 240; i++) item_dat_set(tbl, i, 2, 0, 0, 7);
		for (i = 245; i < 287; i++) item_dat_set(tbl, i, 4, 0, 0, 7);
		tbl[277][0] |= 0x1000;	// いどう速度 1段
		return tbl;
	}

	// 店の品ぞろえ: 店0 と 店1
	static int[] item_shop_make()
	{
		int[] tbl = new int[295];
		int[] shop0 = { 0, 1, 5, 6, 17, 31, 32, 34, 35, 38, 115, 135, 155, 175, 176, 177 };
		int[] shop1 = { 2, 3, 7, 8, 10, 11, 18, 19, 33, 36, 37, 116, 117, 118, 136, 137, 138, 156, 157, 158, 178, 179, 180, 181, 182, 183 };
		foreach (int i in shop0) tbl[i] |= 1;
		foreach (int i in shop1) tbl[i] |= 2;
		return tbl;
	}

	// 交換所: 能力アップ, たま, 装飾品
	static short[] item_guild_shop_make()
	{
		List<short> tbl = new List<short>();
		int i;
		for (i = 21; i < 28; i++) { tbl.Add(5); tbl.Add((short)i); }
		for (i = 64; i < 70; i++) { tbl.Add(20); tbl.Add((short)i); }
		for (i = 245; i < 287; i++) { tbl.Add(10); tbl.Add((short)i); }
		return tbl.ToArray();
	}

	// 武器の攻撃力: 種類ごとに 20 段階
	static int[] wep_str_make()
	{
		int[] tbl = new int[60];
		for (int i = 0; i < 60; i++) tbl[i] = 5 + (i % 20) * 8;
		return tbl;
	}

	// 防具の防御値: 3つずつ 20 段階, 名前つき 5つ, 予備 5つ
	static int[] amr_def_make()
	{
		int[] tbl = new int[70];
		for (int i = 0; i < 65; i++) tbl[i] = i < 60 ? 3 + i / 3 * 6 : 130;
		return tbl;
	}

	// 装飾品の効果 (番号は soubi_kouka_chk の呼び出し側): 100 ちから％, 101 すばやさ％, 44 ＪＰ２倍, 42 経験値２倍, 122 経験値３倍
	static int[][] soubi_kouka_make()
	{
		int[][] tbl = new_int_tbl(180, 2);
		int[,] dat = { { 245, 100, 5 }, { 248, 101, 5 }, { 249, 100, 10 }, { 252, 101, 10 }, { 253, 44, 1 }, { 254, 42, 1 }, { 284, 122, 1 } };
		for (int i = 0; i < dat.GetLength(0); i++) {
			tbl[dat[i, 0] - 115][0] = dat[i, 1];
			tbl[dat[i, 0] - 115][1] = dat[i, 2];
		}
		return tbl;
	}

	// キャラ 3 以降: ジョブごとの段階 (どれも中) とレベルごとの基本値
	static int[][] job_equ_rank_make()
	{
		int[][] tbl = new int[32][];
		for (int i = 0; i < tbl.Length; i++) tbl[i] = new int[] { 2, 2 };
		return tbl;
	}

	static int[] job_equ_stat_make()
	{
		int[] tbl = new int[99];
		for (int i = 0; i < tbl.Length; i++) tbl[i] = 10 + i * 4;
		return tbl;
	}

	static string[,] spe_chr_soubi_make()
	{
		string[,] tbl = new string[KEY_DIR_12 - KEY_DIR_5, 4];
		for (int i = 0; i < tbl.GetLength(0); i++) {
			tbl[i, 0] = "固定のぶき";
			tbl[i, 1] = "固定のぼうぐ";
			tbl[i, 2] = "固定のそうしょく１";
			tbl[i, 3] = "固定のそうしょく２";
		}
		return tbl;
	}

	// 立ち絵: キャラ 0-9 は bupNN_ptn (1047 から 47 ずつ), ほかはキャラ0 のもの
	static int[] stat_bup_make(int add)
	{
		int[] tbl = new int[KEY_DIR_12];
		for (int i = 0; i < tbl.Length; i++) tbl[i] = (i < 10 ? 1047 + i * 47 : 1047) + add;
		return tbl;
	}

	static short[][] bup_num_make()
	{
		short[][] tbl = new short[11][];
		for (int i = 0; i < 10; i++) tbl[i] = new short[] { (short)(1047 + i * 47), 0, (short)i, 0 };
		tbl[10] = new short[] { 1047, 0, 0, 0 };
		return tbl;
	}

	// ヘルプの絵はないので、どの行も表示なし
	static int[][] help_ptn_make()
	{
		int[][] tbl = new int[100][];
		for (int i = 0; i < tbl.Length; i++) tbl[i] = new int[] { -1, 0, 0 };
		return tbl;
	}

	//-----------------------------------------------------------------
	// 名前入力のキー: モード 0 数字, 1 英字, 2 記号, 3 ひらがな, 4 カタカナ (キーを押すたびに次の文字), 5 記号ページ
	static readonly string[][] name_key_str = {
		new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "-", "0", "." },
		new string[] { "ABC", "DEF", "GHI", "JKL", "MNO", "PQRS", "TUV", "WXYZ", "!?&", "'()", "+/:", ";@#%*" },
		new string[] { "・", "、", "。", "「", "」", "～", "…", "‥", "゛", "゜", "ヽ", "々" },
		new string[] { "あいうえおぁぃぅぇぉ", "かきくけこがぎぐげご", "さしすせそざじずぜぞ", "たちつてとっだぢづでど", "なにぬねの", "はひふへほばびぶべぼぱぴぷぺぽ", "まみむめも", "やゆよゃゅょ", "らりるれろ", "わをんー" },
		new string[] { "アイウエオァィゥェォ", "カキクケコガギグゲゴ", "サシスセソザジズゼゾ", "タチツテトッダヂヅデド", "ナニヌネノ", "ハヒフヘホバビブベボパピプペポ", "マミムメモ", "ヤユヨャュョ", "ラリルレロ", "ワヲンヴ" },
	};

	static short[][][] name_btn_make()
	{
		short[][][] tbl = new short[6][][];
		int i, j;
		for (i = 0; i < 5; i++) {
			tbl[i] = new short[name_key_str[i].Length][];
			for (j = 0; j < tbl[i].Length; j++) {
				tbl[i][j] = new short[name_key_str[i][j].Length];
				for (int k = 0; k < tbl[i][j].Length; k++) tbl[i][j][k] = (short)NAME_STR.IndexOf(name_key_str[i][j][k]);
			}
		}
		tbl[5] = new short[45][];
		for (j = 0; j < 45; j++) tbl[5][j] = new short[] { (short)(277 + j) };
		return tbl;
	}

	// キーの表示: かなはキーの先頭の文字, ほかはキーの文字すべて
	static string[][] name_btn_str_make()
	{
		string[][] tbl = new string[6][];
		for (int i = 0; i < 5; i++) {
			tbl[i] = new string[name_key_str[i].Length];
			for (int j = 0; j < tbl[i].Length; j++) tbl[i][j] = i >= 3 ? name_key_str[i][j].Substring(0, 1) : name_key_str[i][j];
		}
		tbl[5] = new string[45];
		for (int j = 0; j < 45; j++) tbl[5][j] = NAME_STR.Substring(277 + j, 1);
		return tbl;
	}

	//-----------------------------------------------------------------
	// うんだめし (ランク 0-4)
	static int[][][] gatya_rare_make()
	{
		int[][][] tbl = new int[4][][];
		for (int i = 0; i < 4; i++) {
			tbl[i] = new int[5][];
			for (int r = 0; r < 5; r++) {
				tbl[i][r] = i == 1 ? new int[] { 100, 0, 0 } : i == 2 ? new int[] { 100 } : new int[] { 70, 20, 8, 2 };
			}
		}
		return tbl;
	}

	static short[][] gatya_atk_make()
	{
		short[][] tbl = new short[5][];
		for (int r = 0; r < 5; r++) tbl[r] = new short[] { 10, 20, 40, 80 };
		return tbl;
	}

	// [ランク][種類 0 剣 1 杖 2 斧][レア度]: その種類の 5 段階目ごと
	static short[][][][] gatya_item_make()
	{
		short[][][][] tbl = new short[5][][][];
		for (int r = 0; r < 5; r++) {
			tbl[r] = new short[3][][];
			for (int w = 0; w < 3; w++) {
				tbl[r][w] = new short[4][];
				for (int k = 0; k < 4; k++) tbl[r][w][k] = new short[] { (short)(115 + w * 20 + k * 5) };
			}
		}
		return tbl;
	}

	static short[][][] gatya_op_make()
	{
		short[][][] tbl = new short[5][][];
		for (int r = 0; r < 5; r++) tbl[r] = new short[][] { new short[0], new short[0], new short[0] };
		return tbl;
	}

	static short[][] gatya_op_lv_make()
	{
		short[][] tbl = new short[5][];
		for (int r = 0; r < 5; r++) tbl[r] = new short[] { 1 };
		return tbl;
	}

	// [ランク][レア度][組]: (アイテム, 個数). ノーマル きずぐすり3, レア エーテル, スーパーレア 夢のカケラ, ウルトラレア 夢のたま
	static short[][][][] gatya_seed_item_make()
	{
		short[][][][] tbl = new short[5][][][];
		for (int r = 0; r < 5; r++) {
			tbl[r] = new short[][][] {
				new short[][] { new short[] { 1, 3 } },
				new short[][] { new short[] { 10, 1 } },
				new short[][] { new short[] { 21, 1 } },
				new short[][] { new short[] { 64, 1 } },
			};
		}
		return tbl;
	}
}
