using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
	// Issue 16: shops and town services, driven with keys (Return decide, Escape back, arrows move).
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
			app.scr_msg_wait = 5;	// 18.cs:101: the message waits while the service runs
			play.Player.Wait(10);
		}

		static int Gold(gameSystem.GameLib app) => (app.scr_hensu[308] & 0xFFFF) | (app.scr_hensu[309] << 16);

		// Return on the list, Return on the count (1), Return on the question (は　い first).
		static void Deal(Play play)
		{
			K(play, KeyCode.Return, 5);
			K(play, KeyCode.Return, 5);
			K(play, KeyCode.Return, 5);
			K(play, KeyCode.Return, 5);	// the result
		}

		[Fact]
		public void ShopBuysSellsAndLeaves()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			app.scr_hensu[308] = 100;
			Service(play, 1, 1);	// 購入
			play.WaitFor("低級きずぐすり", 10);
			K(play, KeyCode.Return, 5);
			Assert.True(play.Shows("いくつ購入しますか？"));
			K(play, KeyCode.Return, 5);
			Assert.True(play.Shows("購入しますか？"));
			K(play, KeyCode.Return, 5);
			Assert.Equal(90, Gold(app));
			Assert.Equal(1, app.scr_flg[660]);
			K(play, KeyCode.Return, 5);
			Assert.Equal(0, app.shop_sel_flg);
			// leaving the shop hands back to the message
			K(play, KeyCode.Escape, 5);
			Assert.Equal(0, app.scr_hensu[301]);
			Assert.Equal(1, app.scr_hensu[276]);

			Play sell = NewGame();
			sell.App.scr_flg[660] = 2;
			Service(sell, 1, 2);	// 売却: half the price, 10 -> 5
			sell.WaitFor("売却", 10);
			Deal(sell);
			Assert.Equal(5, Gold(sell.App));
			Assert.Equal(1, sell.App.scr_flg[660]);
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

		[Fact]
		public void ExchangeSpendsMedals()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			app.scr_hensu[255] = 12;	// medals; the first entry costs 5
			Service(play, 1, 7);
			play.WaitFor("交換", 10);
			int item = app.shop_item_list[0];
			Deal(play);
			Assert.Equal(7, app.scr_hensu[255]);
			Assert.Equal(1, app.scr_flg[660 + item]);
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

		static void Call(Play play, string name, params object[] args) => typeof(gameSystem)
			.GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(play.Game, args);

		// Ｊｏｂ．へんこう lists members 3 and up; jobs open in scr_hensu[170] other than the current one.
		[Fact]
		public void JobChangeChangesAMembersJob()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			Call(play, "add_party", app, 3, 0);	// a hired member joins (the script's party command)
			app.scr_hensu[170] = 0x7;	// jobs 0..2 open
			int job = 4001 + 3 * 130 + 21;
			Assert.Equal(0, app.scr_hensu[job]);
			Service(play, 11, 0);
			play.WaitFor("バーナード", 10);
			K(play, KeyCode.Return, 5);	// the member
			play.WaitFor(play.Game.zoku_name_tbl[1], 10);
			K(play, KeyCode.Return, 5);	// the first open job
			play.WaitFor(play.Game.zoku_name_tbl[1] + "に変更しますか？", 10);
			K(play, KeyCode.UpArrow, 3);
			K(play, KeyCode.Return, 5);
			Assert.Equal(1, app.scr_hensu[job]);
			Assert.Equal(1, app.scr_hensu[169]);
			Assert.Equal(1, app.scr_hensu[276]);	// back to the message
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
			Service(play, 4, 0);	// member 0, エイブラム
			play.WaitFor("決定", 10);
			for (int i = 0; i < 3; i++) K(play, KeyCode.DownArrow, 3);
			for (int i = 0; i < 5; i++) K(play, KeyCode.Return, 5);	// 削除 x5
			Assert.Equal(0, app.name_input_idx);
			// an empty name can't be decided
			for (int i = 0; i < 4; i++) K(play, KeyCode.RightArrow, 3);
			K(play, KeyCode.Return, 5);
			Assert.Equal(1, app.selGrp);
			Assert.Equal(151, app.scr_hensu[4001]);	// the record still holds the old name
			// あ, then 決定 and yes
			for (int i = 0; i < 3; i++) K(play, KeyCode.UpArrow, 3);
			for (int i = 0; i < 3; i++) K(play, KeyCode.LeftArrow, 3);
			K(play, KeyCode.Return, 5);
			play.Player.Wait(60);
			Assert.Equal(67, app.input_name[0]);	// あ
			Assert.Equal(2, app.name_input_idx);
			for (int i = 0; i < 3; i++) K(play, KeyCode.DownArrow, 3);
			for (int i = 0; i < 3; i++) K(play, KeyCode.RightArrow, 3);
			K(play, KeyCode.Return, 5);
			K(play, KeyCode.Return, 5);
			Assert.Equal(67, app.scr_hensu[4001]);
			Assert.Equal(-1, app.scr_hensu[4001 + 2]);
		}

		// Arena: arena, rank, yes; the fee (tougijyou_info_tbl) is paid and the entry is handed
		// to the script (scr_hensu[18] arena, [19] rank, scr_flg[142]); short of gold it says so.
		[Theory]
		[InlineData(100, 0)]
		[InlineData(99, 99)]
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
				Assert.Equal(0, app.scr_flg[142]);
			}
		}
	}
}
