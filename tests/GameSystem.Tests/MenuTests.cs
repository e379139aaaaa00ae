using System.Reflection;
using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
	// Issue 15: the main menu from the field, driven with keys: Y menu, Return decide, Escape back,
	// arrows move. The tiles are 5 a row: items, skills, team, tactics, memo / equipment, status,
	// help, system, shop.
	public class MenuTests
	{
		const int Hp = 4001 + 14;	// character 0's HP (low word of scr_hensu 14/15 of its record)

		static void K(Play play, KeyCode k, int wait = 5) { play.Player.Key(k); play.Player.Wait(wait); }

		// Opens the main menu and the tile's screen.
		static void Tile(Play play, int tile)
		{
			K(play, KeyCode.Y, 10);
			if (tile >= 5) K(play, KeyCode.DownArrow, 3);
			for (int i = 0; i < tile % 5; i++) K(play, KeyCode.RightArrow, 3);
			K(play, KeyCode.Return, 10);
		}

		static int Para(Play play, int chr, int mode) => (int)typeof(gameSystem)
			.GetMethod("chr_para_get", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(play.Game, new object[] { play.App, chr, mode });

		static Play NewGame()
		{
			Play play = new Play();
			play.NewGame();
			return play;
		}

		[Fact]
		public void MenuOpensClosesSharesAndKeepsTheOnlyTeam()
		{
			Play play = NewGame();
			K(play, KeyCode.Y, 10);
			Assert.Equal(32, play.App.mnuFlg);
			Assert.True(play.Shows("アイテム") && play.Shows("システム") && play.Shows("ツイートする"));
			// the party switch sits above the first row; with one team it stays on team 1
			K(play, KeyCode.UpArrow);
			K(play, KeyCode.Return, 10);
			Assert.Equal(0, play.App.scr_hensu[7943]);
			Assert.True(play.Shows("チーム１"), play.Screen);
			// the tweet button sits below the second row; its dialog defaults to やめる
			for (int i = 0; i < 3; i++) K(play, KeyCode.DownArrow);
			K(play, KeyCode.Return, 10);
			play.WaitFor("つぶやく", 10);
			K(play, KeyCode.UpArrow);
			K(play, KeyCode.Return, 10);
			Assert.Single(Application.OpenedURLs);
			Assert.StartsWith("https://twitter.com/intent/tweet?", Application.OpenedURLs[0]);
			// the menu key closes it
			K(play, KeyCode.Y, 10);
			Assert.Equal(0, play.App.mnuFlg);
		}

		[Fact]
		public void HealingItemRaisesHpAndIsRefusedAtFullHp()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			app.scr_flg[660] = 3;	// 3 低級きずぐすり in the bag
			app.scr_hensu[Hp] = 5;
			Tile(play, 0);
			K(play, KeyCode.Return, 10);	// どうぐ
			play.WaitFor("低級きずぐすり", 10);
			K(play, KeyCode.Return, 10);	// the item
			play.WaitFor("だれにつかいますか？", 10);
			K(play, KeyCode.Return, 10);	// on エイブラム
			Assert.True(Para(play, 0, 6) > 5);
			Assert.Equal(Para(play, 0, 8), Para(play, 0, 6));
			Assert.Equal(2, app.scr_flg[660]);
			// at full HP the same use is refused and nothing is spent
			K(play, KeyCode.Return, 10);
			Assert.True(play.Shows("すでに最大値なので使用できません！"));
			Assert.Equal(2, app.scr_flg[660]);
		}

		[Fact]
		public void EquipUnequipAndBestEquipmentChangeAttack()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			app.scr_flg[660 + 115] = 1;	// 木製の剣
			int bare = Para(play, 0, 0);
			Tile(play, 5);
			K(play, KeyCode.Return, 10);	// エイブラム
			K(play, KeyCode.Return, 10);	// the weapon slot
			play.WaitFor("木製の剣", 10);
			K(play, KeyCode.Return, 10);
			Assert.Equal(115, app.scr_hensu[4001 + 68]);
			Assert.True(Para(play, 0, 0) > bare);
			Assert.Equal(0, app.scr_flg[660 + 115]);
			// 装備を外す sits right of the list's first entry
			K(play, KeyCode.Return, 10);
			K(play, KeyCode.RightArrow, 3);
			K(play, KeyCode.Return, 10);
			Assert.Equal(-1, app.scr_hensu[4001 + 68]);
			Assert.Equal(bare, Para(play, 0, 0));
			Assert.Equal(1, app.scr_flg[660 + 115]);
			// best equipment for this member: down twice, yes
			K(play, KeyCode.DownArrow, 3); K(play, KeyCode.DownArrow, 3);
			Assert.Equal(4, app.selEqu);
			K(play, KeyCode.Return, 10);
			K(play, KeyCode.Return, 10);
			Assert.Equal(115, app.scr_hensu[4001 + 68]);
			Assert.True(Para(play, 0, 0) > bare);
		}

		[Theory]
		[InlineData(1, "スキルを確認したい")]
		[InlineData(2, "確認したいチームを選択してください")]
		[InlineData(3, "全力で戦え！")]
		[InlineData(4, "メモ")]
		[InlineData(6, "つよさを確認したい")]
		[InlineData(7, "基本そうさ")]
		[InlineData(8, "操作したい項目を選択してください")]
		public void TileOpensItsScreenAndBackReturns(int tile, string text)
		{
			Play play = NewGame();
			Tile(play, tile);
			if (!play.Shows(text)) K(play, KeyCode.Return, 10);
			Assert.True(play.Shows(text), play.Screen);
			for (int i = 0; i < 3 && play.App.mnuFlg != 32; i++) K(play, KeyCode.Escape, 10);
			Assert.Equal(32, play.App.mnuFlg);
			// the skills' member chooser closes with the menu key
			if (tile == 1) K(play, KeyCode.Y, 10);
			Assert.True(play.Shows("アイテム"), play.Screen);
		}

		// Save (the confirmation starts on いいえ), then タイトルへ after its confirmation.
		[Fact]
		public void SystemSavesThenGoesBackToTitleAfterConfirmation()
		{
			Play play = NewGame();
			string Saved() => string.Join(",", System.Linq.Enumerable.Select(System.IO.Directory.GetFiles(play.SaveDir),
				f => f + ":" + System.Linq.Enumerable.Sum(System.IO.File.ReadAllBytes(f), b => (long)b)));
			string before = Saved();
			Tile(play, 8);
			K(play, KeyCode.Return, 10);	// セーブ
			play.WaitFor("データ．１：", 10);
			K(play, KeyCode.Return, 10);
			play.WaitFor("データ．１にセーブしますか？", 10);
			K(play, KeyCode.UpArrow, 3);
			K(play, KeyCode.Return, 30);	// は い
			Assert.NotEqual(before, Saved());
			// back to the system screen, then タイトルへ (the fifth button)
			for (int i = 0; i < 3 && !play.Shows("操作したい項目を選択してください"); i++) K(play, KeyCode.Escape, 10);
			play.WaitFor("操作したい項目を選択してください", 10);
			for (int i = 0; i < 4; i++) K(play, KeyCode.RightArrow, 3);
			K(play, KeyCode.Return, 10);
			play.WaitFor("タイトルに戻りますか？", 10);
			K(play, KeyCode.UpArrow, 3);
			K(play, KeyCode.Return, 60);
			Assert.Equal(7, play.App.gamPha);
		}

		// The ショップ tile: the copy check (crack_chk; the stand-in cannot vouch for the install)
		// keeps it shut; behind the check it opens the DRP shop.
		[Fact]
		public void ShopTileIsShutByTheCopyCheck()
		{
			Play play = NewGame();
			Tile(play, 9);
			Assert.Equal(32, play.App.mnuFlg);
			Assert.False(play.Shows("ＤＲＰショップ"));
			object sd = typeof(gameSystem).GetField("shared_data", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(play.Game);
			Assert.Equal(1, sd.GetType().GetField("crack_flg").GetValue(sd));
			sd.GetType().GetField("crack_flg").SetValue(sd, 0);
			K(play, KeyCode.Return, 10);
			play.WaitFor("ＤＲＰショップ", 10);
		}

		// System: オプション (the fourth button) opens the settings as from the title; back returns.
		[Fact]
		public void SystemOptionsOpenTheSettings()
		{
			Play play = NewGame();
			Tile(play, 8);
			for (int i = 0; i < 3; i++) K(play, KeyCode.RightArrow, 3);
			K(play, KeyCode.Return, 10);
			play.WaitFor("せってい", 10);
			Assert.True(play.Shows("ＢＧＭ音量"));
			K(play, KeyCode.Escape, 10);
			play.WaitFor("操作したい項目を選択してください", 10);
		}
	}
}
