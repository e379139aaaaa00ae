using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
	// Shops and town services, driven with keys (Return decide, Escape back, arrows move).
	// Each service starts at the script command `\G(G=n,P=m)` (msg_game_set): scr_hensu[276] = 2,
	// [277] = n, [317] = m.
	public class ShopTests
	{
		static void K(Play play, KeyCode k, int wait = 5) { play.Player.Key(k); play.Player.Wait(wait); }

		static Play NewGame()
		{
			Play play = new Play();
			play.NewGame();
			return play;
		}

		static void Service(Play play, int g, int p)
		{
			gameSystem.GameLib app = play.App;
			app.scr_hensu[317] = (short)p;
			app.scr_hensu[277] = (short)g;
			app.scr_hensu[276] = 2;
			app.scr_msg_wait = 5;	// gameSystem.scriptRunner.cs:101: the message waits while the service runs
			play.Player.Wait(10);
		}

		// Walks from the start cell (8,8) one step a key (U/D/L/R) to (cx, cy), turns to the NPC and
		// talks (Return).
		static void Talk(Play play, string steps, int cx, int cy, KeyCode face)
		{
			gameSystem.GameLib app = play.App;
			foreach (char c in steps) {
				int x = app.gchr_x[app.plyIdx], y = app.gchr_y[app.plyIdx];
				for (int i = 0; i < 3 && (x, y) == (app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]); i++)
					K(play, c == 'U' ? KeyCode.UpArrow : c == 'D' ? KeyCode.DownArrow : c == 'L' ? KeyCode.LeftArrow : KeyCode.RightArrow, 12);
			}
			Assert.Equal((cx * 64, cy * 64), (app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]));
			K(play, face, 10);
			K(play, KeyCode.Return, 10);
		}

		// the text on the screen, letters drawn one by one joined
		static string Text(Play play) => string.Concat(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(play.Player.Screen(),
			l => l.StartsWith("text ")), l => l.Substring(l.IndexOf('"') + 1).TrimEnd('"')));

		static int Gold(gameSystem.GameLib app) => (app.scr_hensu[308] & 0xFFFF) | (app.scr_hensu[309] << 16);

		// Return on the list, Return on the count (1), Return on the question (は　い first).
		static void Deal(Play play)
		{
			K(play, KeyCode.Return, 5);
			K(play, KeyCode.Return, 5);
			K(play, KeyCode.Return, 5);
			K(play, KeyCode.Return, 5);	// the result
		}

		// The chest at (2,4): 50 gold.
		internal static void Chest(Play play)
		{
			FieldTests.StandAndFace(play, play.App, 3, 4, KeyCode.LeftArrow);
			K(play, KeyCode.Return, 60);
			K(play, KeyCode.Return, 30);
		}

		// The shop keeper (11,2) asks どうぐ (0) or ぶきと　ぼうぐ (1, %H(303,1) and a page before
		// \G(G=1,P=1)), then the list opens.
		internal static void Shop(Play play, int line)
		{
			FieldTests.StandAndFace(play, play.App, 11, 3, KeyCode.UpArrow);
			K(play, KeyCode.Return, 30);
			if (line > 0) K(play, KeyCode.DownArrow, 10);
			K(play, KeyCode.Return, 30);
			for (int i = 0; i < 3 && play.App.scr_hensu[301] == 0; i++) K(play, KeyCode.Return, 30);
		}

		// The cursor to the item, then one of it bought.
		internal static void Buy(Play play, int item)
		{
			for (int i = 0; i < 30 && play.App.shop_item_list[play.App.menu_csr] != item; i++) K(play, KeyCode.RightArrow, 3);
			Deal(play);
		}

		// The chest's 50 gold, one of the item at the shop, and out of the shop and the talk.
		internal static void BuyAtTheShop(Play play, int line, int item)
		{
			Chest(play);
			Shop(play, line);
			Buy(play, item);
			Assert.Equal(1, play.App.scr_flg[660 + item]);
			K(play, KeyCode.Escape, 30);
		}

		[Fact]
		public void ShopBuysAndLeaves()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			Chest(play);
			Assert.Equal(50, Gold(app));
			Shop(play, 1);
			play.WaitFor("木製の剣", 10);
			Assert.Contains((short)175, app.shop_item_list);	// an armour beside the weapons
			Buy(play, 115);
			Assert.Equal(20, Gold(app));
			Assert.Equal(1, app.scr_flg[660 + 115]);
			Assert.Equal(0, app.shop_sel_flg);
			// leaving the shop hands back to the message, which ends the talk
			K(play, KeyCode.Escape, 10);
			Assert.Equal((0, 0), (app.scr_hensu[301], app.scr_hensu[303]));
			Assert.False(play.Shows("木製の剣"));
			play.WalkAndOpenMenu(KeyCode.RightArrow, 12, 3);
		}

		// The villager at (5,2) asks うる (\G(G=1,P=2)) or メダルと　こうかん (\G(G=1,P=7)); the chest
		// at (6,1) holds 5 medals (%K(5)).
		internal static void Villager(Play play, int line)
		{
			FieldTests.StandAndFace(play, play.App, 5, 3, KeyCode.UpArrow);
			K(play, KeyCode.Return, 30);
			if (line > 0) K(play, KeyCode.DownArrow, 10);
			K(play, KeyCode.Return, 30);
		}

		[Fact]
		public void ExchangeAndSellThroughTheVillager()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			FieldTests.StandAndFace(play, app, 6, 4, KeyCode.UpArrow);
			play.HoldTo(KeyCode.UpArrow, 6, 2);
			K(play, KeyCode.Return, 60);
			K(play, KeyCode.Return, 30);
			Assert.Equal(5, app.scr_hensu[255]);
			Villager(play, 1);
			play.WaitFor("交換", 10);
			int item = app.shop_item_list[0];	// the first entry costs 5
			Deal(play);
			Assert.Equal(0, app.scr_hensu[255]);
			Assert.Equal(1, app.scr_flg[660 + item]);
			// out of the exchange, then うる: half its price
			K(play, KeyCode.Escape, 30);
			Villager(play, 0);
			play.WaitFor("売却", 10);
			Deal(play);
			Assert.Equal(0, app.scr_flg[660 + item]);
			Assert.Equal(play.Game.item_price_tbl[item] / 2, Gold(app));
		}

		[Fact]
		public void BuyingWithoutEnoughGoldIsRefused()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			app.scr_hensu[308] = 9;	// 低級きずぐすり costs 10
			Service(play, 1, 1);
			K(play, KeyCode.Return, 5);
			Assert.Equal(0, app.shop_sel_flg);
			Assert.Equal(9, Gold(app));
			Assert.Equal(0, app.scr_flg[660]);
		}

		// the gold cap: a sale never lifts gold above 99999999
		[Fact]
		public void GoldStopsAtTheCap()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			app.scr_hensu[308] = unchecked((short)(99999998 & 0xFFFF));
			app.scr_hensu[309] = (short)(99999998 >> 16);
			app.scr_flg[660] = 1;
			Service(play, 1, 2);
			Deal(play);
			Assert.Equal(99999999, Gold(app));
		}

		// The inn NPC (4,7 facing left) asks; Yes with the 10 GOLD pays (%y) and heals (%c(YAD=10)):
		// HP, and MP (record +18) back to the full value; the name (record +0..9) is kept.
		[Fact]
		public void InnHealsTheParty()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			Chest(play);	// 50 gold
			app.scr_hensu[4001 + 14] = 5;
			short mp = app.scr_hensu[4001 + 18];
			short[] name = app.scr_hensu[4001..4011];
			app.scr_hensu[4001 + 18] = 0;
			Inn(play, "ゆっくり　やすんでね。");
			Assert.Equal(40, Gold(app));
			Assert.True(app.scr_hensu[4001 + 14] > 5);
			Assert.True(mp > 0);
			Assert.Equal(mp, app.scr_hensu[4001 + 18]);
			Assert.Equal(name, app.scr_hensu[4001..4011]);
		}

		// Short of the price, Yes is refused: no gold taken, no healing.
		[Fact]
		public void InnRefusesWithoutTheGold()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			app.scr_hensu[308] = 9;
			app.scr_hensu[4001 + 14] = 5;
			Inn(play, "ゴールドが　たりないよ。");
			Assert.Equal(9, Gold(app));
			Assert.Equal(5, app.scr_hensu[4001 + 14]);
		}

		// talks to the inn keeper, answers Yes (the first answer) and waits for the reply
		static void Inn(Play play, string reply)
		{
			FieldTests.StandAndFace(play, play.App, 4, 7, KeyCode.LeftArrow);
			K(play, KeyCode.Return, 10);
			for (int i = 0; i < 60 && !Text(play).Contains("やどは　１０ゴールドだよ。"); i++) play.Player.Frame();
			Assert.Contains("やどは　１０ゴールドだよ。", Text(play));
			K(play, KeyCode.Return, 5);
			for (int i = 0; i < 120 && !Text(play).Contains(reply); i++) play.Player.Frame();
			Assert.Contains(reply, Text(play));
			play.Player.Wait(30);	// the rest of the page (%c(YAD) follows the text)
		}

		// Ｊｏｂ．へんこう lists members 3 and up; jobs open in scr_hensu[170] (the job-change man's
		// script opens 0..2) other than the current one.
		[Fact]
		public void JobChangeChangesAMembersJob()
		{
			Play play = PuzzleTests.FairyJoin();	// the one in cave 24 joins: member 3
			gameSystem.GameLib app = play.App;
			int job = 4001 + 3 * 130 + 21;
			Assert.Equal(0, app.scr_hensu[job]);
			// out of the cave (its exit (1,9)) and to the job-change man (10,7)
			play.HoldTo(KeyCode.DownArrow, 3, 9);
			play.HoldTo(KeyCode.LeftArrow, 2, 9);
			for (int i = 0; i < 6 && app.scr_hensu[299] != 19; i++) K(play, KeyCode.LeftArrow, 15);
			for (int i = 0; i < 200 && app.gamPha != 13; i++) play.Player.Frame();
			play.Player.Wait(60);
			FieldTests.StandAndFace(play, app, 11, 7, KeyCode.LeftArrow);
			K(play, KeyCode.Return, 30);
			K(play, KeyCode.Return, 10);	// the page's end (%H(170,7)%: jobs 0..2 open), then the list
			play.WaitFor("バーナード", 60);
			K(play, KeyCode.Return, 5);	// the member
			play.WaitFor("僧侶", 10);
			Assert.True(play.Shows("タイプ：ヒーラー") && play.Shows("魔法使い"), play.Screen);
			K(play, KeyCode.Return, 5);	// the first open job
			play.WaitFor("僧侶に変更しますか？", 10);
			K(play, KeyCode.UpArrow, 3);
			K(play, KeyCode.Return, 5);
			Assert.Equal(1, app.scr_hensu[job]);
			Assert.Equal(1, app.scr_hensu[169]);
			Assert.Equal(0, app.scr_hensu[276]);	// handed back (1) to the message, which goes on
		}

		// The DRP shop is the menu's ショップ tile; the copy check (crack_chk: the stand-in cannot
		// vouch for the install) keeps it shut, so the tries begin behind the check.
		static Play DrpShop()
		{
			Play play = NewGame();
			object sd = typeof(gameSystem).GetField("shared_data", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(play.Game);
			sd.GetType().GetField("crack_flg").SetValue(sd, 0);
			K(play, KeyCode.Y, 10);
			K(play, KeyCode.DownArrow, 3);
			for (int i = 0; i < 4; i++) K(play, KeyCode.RightArrow, 3);
			K(play, KeyCode.Return, 10);
			play.WaitFor("ＤＲＰショップ", 10);
			K(play, KeyCode.Return, 10);	// the notice's ＯＫ
			play.WaitFor("アイテムを購入する", 10);
			return play;
		}

		static int Points(gameSystem.GameLib app) => (app.kakin_hensu[0] & 0xFFFF) | (app.kakin_hensu[1] << 16);

		// アイテムを購入する: the question, then the DRP list (select_shop_item, shop mode 8); a
		// purchase spends the points and adds the item; leaving the list returns to the question.
		[Fact]
		public void DrpItemIsBoughtWithPoints()
		{
			Play play = DrpShop();
			gameSystem.GameLib app = play.App;
			app.kakin_hensu[0] = 1000;
			K(play, KeyCode.Return, 10);	// アイテムを購入する
			play.WaitFor("アイテム購入", 10);
			K(play, KeyCode.Return, 10);
			Assert.Equal(8, app.shop_mode);
			int item = app.shop_item_list[0], cost = app.shop_price_list[0];
			int had = app.scr_flg[660 + item];
			Deal(play);
			Assert.Equal(1000 - cost * (app.scr_flg[660 + item] - had), Points(app));
			Assert.True(app.scr_flg[660 + item] > had);
			Assert.Equal(1, gameSystem.analytics_item_cnt);	// kept for analytics_item_send after the save
			K(play, KeyCode.Escape, 10);
			Assert.Equal(1, app.selItm);
			play.WaitFor("買い物終了", 10);
		}

		// kakin_buy_item_chk: the first DRP item (4, 5 a purchase) stops at 95 held (kakin_item_para
		// column 4); at 91 held the next 5 would pass it, so the purchase is refused.
		[Fact]
		public void DrpItemStopsAtItsPurchaseLimit()
		{
			Play play = DrpShop();
			gameSystem.GameLib app = play.App;
			app.kakin_hensu[0] = 1000;
			app.scr_flg[660 + 4] = 91;
			K(play, KeyCode.Return, 10);	// アイテムを購入する
			K(play, KeyCode.Return, 10);	// アイテム購入
			Assert.Equal(4, app.shop_item_list[0]);
			K(play, KeyCode.Return, 5);
			Assert.Equal(0, app.shop_sel_flg);
			Assert.Equal(1000, Points(app));
			Assert.Equal(91, app.scr_flg[660 + 4]);
		}

		// うんだめし に挑戦！: a kind, 1回, yes; the draw spends gatya_price_tbl[3] points and adds
		// its items (gatya_play); with too few points it is refused and nothing is spent.
		[Theory]
		[InlineData(1000)]
		[InlineData(5)]
		public void GachaDrawsWithPointsOrIsRefused(int points)
		{
			Play play = DrpShop();
			gameSystem.GameLib app = play.App;
			app.kakin_hensu[0] = (short)points;
			int[] had = new int[115];
			for (int i = 0; i < had.Length; i++) had[i] = app.scr_flg[660 + i];
			K(play, KeyCode.RightArrow, 5);
			K(play, KeyCode.Return, 10);	// うんだめし に挑戦！
			play.WaitFor(play.Game.gatya_seed_str_tbl[0], 10);
			K(play, KeyCode.Return, 10);	// the first kind
			play.WaitFor("ＤＲＰを消費して挑戦します。", 10);
			K(play, KeyCode.Return, 10);	// １回
			if (points < play.Game.gatya_price_tbl[3]) {
				Assert.Equal(points, Points(app));
				Assert.Equal(0, app.selItm);
				return;
			}
			Assert.Equal(9, app.selItm);
			K(play, KeyCode.UpArrow, 5);	// は　い
			K(play, KeyCode.Return, 10);
			play.WaitFor("を手に入れました！", 10);
			Assert.Equal(points - play.Game.gatya_price_tbl[3], Points(app));
			int got = 0;
			for (int i = 0; i < had.Length; i++) got += app.scr_flg[660 + i] - had[i];
			Assert.True(got > 0);
			K(play, KeyCode.Return, 10);	// 続けて、挑戦しますか？ いいえ
			K(play, KeyCode.Return, 10);
			Assert.Equal(0, app.selItm);
		}

		// Buying DRP saves first, then asks the billing plug-in; the stand-in answers unpaid.
		[Fact]
		public void BuyingPointsGoesToBillingAndLeavesThePoints()
		{
			Play play = DrpShop();
			gameSystem.GameLib app = play.App;
			int buys = Binding.buy_cnt;
			K(play, KeyCode.DownArrow, 10);	// 広告の消去、ＤＲＰ購入
			K(play, KeyCode.Return, 10);
			play.WaitFor("ＤＲＰを購入するには､通信を行い", 10);
			K(play, KeyCode.Return, 10);	// は　い
			play.WaitFor("データ．１：", 10);
			K(play, KeyCode.Return, 10);
			play.WaitFor("データ．１にセーブしますか？", 10);
			K(play, KeyCode.UpArrow, 10);
			K(play, KeyCode.Return, 10);
			play.WaitFor("データ．１にセーブしました｡", 60);
			Assert.Equal(buys, Binding.buy_cnt);
			K(play, KeyCode.Return, 10);	// the notice closes, then the purchase
			Assert.Equal(buys + 1, Binding.buy_cnt);
			Assert.False(Binding.billing_open);
			Assert.Equal(0, app.kakin_hensu[0]);
			Assert.Equal(0, app.kakin_hensu[1]);
		}

		// Name entry: keys in a 5x4 grid (削除 at row 3 left, あ right of the top left, 決定 at
		// the bottom right); a kana is kept once its tap window runs out.
		[Fact]
		public void NameEntryKeepsTheTypedNameAndRefusesAnEmptyOne()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			Talk(play, "RRRRR", 13, 8, KeyCode.UpArrow);	// the man at (13,7): \G(G=4,P=0), member 0, エイブラム
			play.WaitFor("決定", 100);
			for (int i = 0; i < 3; i++) K(play, KeyCode.DownArrow, 3);
			for (int i = 0; i < 5; i++) K(play, KeyCode.Return, 5);	// 削除 x5
			Assert.Equal(0, app.name_input_idx);
			// an empty name can't be decided
			for (int i = 0; i < 4; i++) K(play, KeyCode.RightArrow, 3);
			K(play, KeyCode.Return, 5);
			Assert.Equal(1, app.selGrp);
			Assert.Equal(151, app.scr_hensu[4001]);	// the record still holds the old name
			// あ, then か on the next key while あ is still pending (it stays), then 決定 and yes
			for (int i = 0; i < 3; i++) K(play, KeyCode.UpArrow, 3);
			for (int i = 0; i < 3; i++) K(play, KeyCode.LeftArrow, 3);
			K(play, KeyCode.Return, 2);
			K(play, KeyCode.RightArrow, 2);
			K(play, KeyCode.Return, 5);
			play.Player.Wait(60);
			Assert.Equal(new short[] { 67, -1, 72, -1 }, app.input_name[0..4]);	// あか
			Assert.Equal(4, app.name_input_idx);
			for (int i = 0; i < 3; i++) K(play, KeyCode.DownArrow, 3);
			for (int i = 0; i < 2; i++) K(play, KeyCode.RightArrow, 3);
			K(play, KeyCode.Return, 5);
			K(play, KeyCode.Return, 5);
			Assert.Equal(67, app.scr_hensu[4001]);
			Assert.Equal(72, app.scr_hensu[4001 + 2]);
			Assert.Equal(-1, app.scr_hensu[4001 + 4]);
			play.WalkAndOpenMenu(KeyCode.LeftArrow, 12, 8);
		}

		// Arena: arena, rank, yes; the fee (tougijyou_info_tbl) is paid and the entry is handed
		// to the script (scr_hensu[18] arena, [19] rank, scr_flg[142]); short of gold it says so.
		[Theory]
		[InlineData(50, 0)]
		[InlineData(49, 49)]
		public void ArenaEntryPaysTheFeeOrIsRefused(int gold, int left)
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			app.scr_hensu[308] = (short)gold;
			Service(play, 5, 0);
			K(play, KeyCode.Return, 5);	// arena 0
			K(play, KeyCode.Return, 5);	// rank 0
			Assert.Equal(2, app.selGrp);
			K(play, KeyCode.DownArrow, 5);	// は　い
			K(play, KeyCode.Return, 5);
			Assert.Equal(left, Gold(app));
			if (left == 0) {
				Assert.Equal(1, app.scr_flg[142]);
				Assert.Equal(0, app.scr_hensu[18]);
				Assert.Equal(0, app.scr_hensu[19]);
				Assert.Equal(1, app.scr_hensu[276]);
			} else {
				Assert.Equal(3, app.selGrp);	// not enough gold
				Assert.True(play.Shows("ゴールドが足りません"), play.Screen);
				Assert.Equal(0, app.scr_flg[142]);
			}
		}

		// Arena from the field: the NPC at (6,7) takes the entry (arena 0, rank 0), the script
		// starts the battle (\G(G=0)); won with Return (attack), the win flag 120 + arena*3 + rank
		// is kept (it opens rank 1) and the entry flag 142 is cleared. The screen (tougijyou_draw)
		// lists the arenas, then the ranks with their fees and the rank's four groups, then asks.
		[Fact]
		public void ArenaEntryFightsAndKeepsTheWin()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			Chest(play);	// 50 gold
			FieldTests.StandAndFace(play, app, 6, 8, KeyCode.UpArrow);
			K(play, KeyCode.Return, 5);
			for (int i = 0; i < 100 && app.scr_hensu[277] != 5; i++) K(play, KeyCode.Return, 5);
			Assert.True(play.Shows("闘技場１") && play.Shows("闘技場３"), play.Screen);
			K(play, KeyCode.Return, 5);	// arena 0
			Assert.True(play.Shows("ランク１　５０ゴールド") && play.Shows("ランク３　３００ゴールド"), play.Screen);
			Assert.True(play.Shows("闘技場グループ3　闘技場グループ4"), play.Screen);
			K(play, KeyCode.Return, 5);	// rank 0
			Assert.True(play.Shows("参加費５０ゴールドを払って"), play.Screen);
			K(play, KeyCode.DownArrow, 5);	// は　い
			K(play, KeyCode.Return, 5);
			Assert.Equal(0, Gold(app));
			Assert.Equal(1, app.scr_flg[142]);
			bool foe = false;	// the arena's group (tougijyou_emy_grp_name[arena*12 + rank*4 + round])
			for (int i = 0; i < 600 && !(app.gamPha == 34 && app.btl_pha == 2); i++) {
				if (Text(play).Contains("闘技場グループ1")) { foe = true; K(play, KeyCode.Return, 5); }
				play.Player.Frame();
			}
			Assert.True(foe);
			Assert.Equal((34, 2), (app.gamPha, app.btl_pha));
			for (int i = 0; i < 3000 && app.gamPha == 34 && app.btl_pha != 53; i++) {
				if (app.btl_pha == 2 || app.btl_pha == 7) play.Player.Key(KeyCode.Return, 1);
				else play.Player.Frame();
			}
			play.WaitFor("戦闘に勝利した！", 100);
			K(play, KeyCode.Return, 10);
			play.WaitFor("とうぎじょうで　かった！", 300);
			Assert.Equal(1, app.scr_flg[120]);
			Assert.Equal(0, app.scr_flg[142]);
		}
	}
}
