using System.Reflection;
using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
	// The main menu from the field, driven with keys: Y menu, Return decide, Escape back,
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
			ShopTests.Chest(play);
			ShopTests.Shop(play, 0);
			ShopTests.Buy(play, 0);	// 2 低級きずぐすり
			ShopTests.Buy(play, 0);
			K(play, KeyCode.Escape, 30);
			Assert.Equal(2, app.scr_flg[660]);
			app.scr_hensu[Hp] = 5;
			Tile(play, 0);
			K(play, KeyCode.Return, 10);	// どうぐ
			play.WaitFor("低級きずぐすり", 10);
			K(play, KeyCode.Return, 10);	// the item
			play.WaitFor("だれにつかいますか？", 10);
			K(play, KeyCode.Return, 10);	// on エイブラム
			Assert.True(Para(play, 0, 6) > 5);
			Assert.Equal(Para(play, 0, 8), Para(play, 0, 6));
			Assert.Equal(1, app.scr_flg[660]);
			// at full HP the same use is refused and nothing is spent
			K(play, KeyCode.Return, 10);
			Assert.True(play.Shows("すでに最大値なので使用できません！"));
			Assert.Equal(1, app.scr_flg[660]);
		}

		// メモ lists the quests the scripts have opened (scr_flg[400 + n]): the villager at (3,2)
		// gives story quest 0 when talked to.
		[Fact]
		public void MemoListsTheStoryQuest()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			Tile(play, 4);
			Assert.True(play.Shows("受けているクエストはありません"), play.Screen);
			K(play, KeyCode.Escape, 10);
			K(play, KeyCode.Y, 10);
			Assert.Equal(0, app.mnuFlg);
			// to (3,4) with a tap, then up to the villager and talk
			play.Player.Touch((3 * 64 + 32 - app.scr_x) * 960f / 720f, (4 * 64 + 32 - app.scr_y) * 640f / 480f);
			for (int i = 0; i < 150 && (app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]) != (3 * 64, 4 * 64); i++) play.Player.Frame();
			play.Player.Wait(10);
			K(play, KeyCode.UpArrow, 10);
			K(play, KeyCode.UpArrow, 10);
			K(play, KeyCode.Return, 30);
			Assert.Equal(1, app.scr_flg[400]);
			for (int i = 0; i < 6 && (app.scr_msg_wait != 0 || app.scr_hensu[0] != 0); i++) K(play, KeyCode.Return, 20);	// through the talk
			Tile(play, 4);
			Assert.True(play.Shows("村人のしつもん") && play.Shows("進行中"), play.Screen);
		}

		// A poison cure (item 31, effect 20) on a member who is not poisoned has nothing to cure:
		// 使用できません！ and nothing is spent.
		[Fact]
		public void CureWithoutAilmentIsRefused()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			app.scr_flg[660 + 31] = 1;
			Tile(play, 0);
			K(play, KeyCode.Return, 10);	// どうぐ
			play.WaitFor(gameSystem.item_nam_tbl[31], 10);
			K(play, KeyCode.Return, 10);
			play.WaitFor("だれにつかいますか？", 10);
			K(play, KeyCode.Return, 10);	// on エイブラム
			Assert.True(play.Shows("使用できません！"), play.Screen);
			Assert.Equal(1, app.scr_flg[660 + 31]);
		}

		// The field's heal prompt (自動回復, heal_auto_pha 1; its field button is not in the code):
		// a member who knows a heal skill (19, SYS_DATA type 10) heals the hurt member.
		[Fact]
		public void HealSkillHealsAMemberOnTheField()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			play.Member1Joins();	// she knows skill 19
			app.scr_hensu[Hp] = 5;
			int sp = Para(play, 0, 7);
			app.heal_auto_pha = 1;
			app.selAsk = 0;
			play.Player.Wait(5);
			K(play, KeyCode.Return, 10);	// は　い
			Assert.Equal(2, app.heal_auto_pha);	// ＨＰを回復しました。
			Assert.Equal(Para(play, 0, 8), Para(play, 0, 6));
			Assert.True(Para(play, 0, 7) <= sp);	// the cost is a percentage of max SP (4% of 10 rounds to 0)
		}

		// ぶき: Return marks a weapon (捨); the 捨てる soft key (top right, key 9) asks,
		// いいえ keeps it, は　い throws the marked one away and the list loses it.
		[Fact]
		public void DiscardAsksAndRemovesTheMarkedWeapon()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			ShopTests.BuyAtTheShop(play, 1, 115);	// 木製の剣
			Tile(play, 0);
			K(play, KeyCode.RightArrow, 3);	// ぶき
			K(play, KeyCode.Return, 10);
			play.WaitFor("木製の剣", 10);
			Assert.False(play.Shows("捨"));
			K(play, KeyCode.Return, 10);
			Assert.True(play.Shows("捨"));
			Assert.Equal("捨てる", app.soft_label[1]);
			for (int yes = 0; yes < 2; yes++) {
				play.Player.Touch(940, 60);
				play.Player.Wait(5);
				play.WaitFor("印を付けたぶきを捨てますか？", 10);
				if (yes == 1) K(play, KeyCode.RightArrow, 3);	// は　い
				K(play, KeyCode.Return, 10);
				Assert.Equal(1 - yes, app.scr_flg[660 + 115]);
			}
			play.WaitFor("ぶきを捨てました。", 10);
			K(play, KeyCode.Return, 10);
			Assert.Equal(0, app.have_item_list_max);
			Assert.False(play.Shows("捨"));
		}

		[Fact]
		public void EquipUnequipAndBestEquipmentChangeAttack()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			ShopTests.BuyAtTheShop(play, 1, 115);	// 木製の剣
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

		// チーム: the member who joined in cave 24 (team 1's first member slot) is taken out of the
		// team (チームから外す) and put back in the slot; the roster (scr_hensu[7931 + team * 4 + i],
		// which battles and the map read) and the member's team field change.
		[Fact]
		public void TeamScreenTakesAMemberOutAndPutsHimBack()
		{
			Play play = PuzzleTests.FairyJoin();
			gameSystem.GameLib app = play.App;
			Assert.Equal(3, app.scr_hensu[7932]);
			Tile(play, 2);
			K(play, KeyCode.Return, 10);	// チーム１
			Assert.Equal(1, app.genFlg);
			K(play, KeyCode.Return, 10);	// the first member slot
			Assert.Equal(2, app.genFlg);
			Assert.True(play.Shows("チームから外す"), play.Screen);
			K(play, KeyCode.Return, 10);
			Assert.Equal(-1, app.scr_hensu[7932]);
			Assert.Equal(0, app.scr_hensu[4001 + 3 * 130 + 20]);
			K(play, KeyCode.Return, 10);	// the slot, empty now
			Assert.Equal(2, app.genFlg);
			K(play, KeyCode.Return, 10);	// バーナード
			Assert.Equal(0, app.scr_hensu[7931]);
			Assert.Equal(3, app.scr_hensu[7932]);
			Assert.Equal(1, app.scr_hensu[4001 + 3 * 130 + 20]);
		}

		// さくせん: ぜんいん, then the fourth tactic (体力に気をつけろ！): every member of the team keeps it
		// (4001 + chr * 130 + 0x6d, which btl_party_set hands to the auto battle); back in the menu
		// the arrows move on to メモ.
		[Fact]
		public void TacticsChangeIsKeptForTheTeam()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			Tile(play, 3);
			Assert.NotEqual(3, app.scr_hensu[4001 + 0x6d]);
			K(play, KeyCode.Return, 10);	// ぜんいん
			Assert.Equal(1, app.selGrp);
			for (int i = 0; i < 3; i++) K(play, KeyCode.DownArrow, 5);
			Assert.Equal(3, app.itemIdx);
			K(play, KeyCode.Return, 10);
			Assert.Equal(3, app.scr_hensu[4001 + 0x6d]);
			Assert.Equal(0, app.selGrp);
			// the member's row shows the member's tactic; Escape leaves, and the menu's arrows work
			K(play, KeyCode.DownArrow, 5);
			Assert.Equal(3, app.itemIdx);
			K(play, KeyCode.Escape, 10);
			Assert.Equal(32, app.mnuFlg);
			K(play, KeyCode.RightArrow, 3);
			K(play, KeyCode.Return, 10);
			play.WaitFor("メモ", 10);
		}

		// The armour slot (right of the weapon) takes a piece of armour: defence rises.
		[Fact]
		public void EquipArmourRaisesDefence()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			ShopTests.BuyAtTheShop(play, 1, 175);
			int bare = Para(play, 0, 1);
			Tile(play, 5);
			K(play, KeyCode.Return, 10);	// エイブラム
			K(play, KeyCode.RightArrow, 3);	// the armour slot
			Assert.Equal(1, app.selEqu);
			K(play, KeyCode.Return, 10);
			K(play, KeyCode.Return, 10);	// the first armour the member can wear
			int amr = app.scr_hensu[4001 + 69];
			Assert.InRange(amr, 175, 184);
			Assert.Equal(0, app.scr_flg[660 + amr]);
			Assert.True(Para(play, 0, 1) > bare);
		}

		// つよさ: the member's page, then its skill page (use_skill_list_set lists the learnt skills).
		// スキル: its chooser offers each team's leader the menu shows; member 1 lists ヒール.
		[Fact]
		public void StatusShowsTheMembersSkillPage()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			play.Member1Joins();
			Tile(play, 6);
			K(play, KeyCode.Return, 10);	// エイブラム
			Assert.Equal(1, app.genFlg);
			Assert.True(play.Shows("森の王者"), play.Screen);
			K(play, KeyCode.Return, 10);	// スキル
			Assert.Equal("スキル", app.menu_title);
			Assert.True(app.have_item_list_max > 0);
			Assert.True(play.Shows(gameSystem.skill_name_tbl[app.have_item_list[0]]), play.Screen);	// ファイア
			for (int i = 0; i < 4 && app.mnuFlg != 32; i++) K(play, KeyCode.Escape, 10);
			K(play, KeyCode.Y, 10);
			Tile(play, 1);
			Assert.True(play.Shows("キャラクター2"), play.Screen);
			K(play, KeyCode.RightArrow, 5);
			K(play, KeyCode.Return, 10);	// メーティス
			Assert.Equal("スキル", app.menu_title);
			Assert.True(play.Shows("ヒール"), play.Screen);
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

		// ロード (the second button) is shut while the title found no data (ttlDsp 0); a game begun
		// with data on the disk reads data 1 back.
		[Fact]
		public void SystemLoadsTheSavedGame()
		{
			Play first = NewGame();
			first.App.scr_hensu[308] = 300;
			Tile(first, 8);
			K(first, KeyCode.Return, 10);	// セーブ
			play_wait(first, "データ．１：");
			K(first, KeyCode.Return, 10);
			K(first, KeyCode.UpArrow, 3);
			K(first, KeyCode.Return, 30);
			for (int i = 0; i < 3 && !first.Shows("操作したい項目を選択してください"); i++) K(first, KeyCode.Escape, 10);
			K(first, KeyCode.RightArrow, 3);
			K(first, KeyCode.Return, 10);	// ロード: refused
			Assert.False(first.Shows("使用したいデータを選んでください"));

			Play play = new Play(first.SaveDir);
			gameSystem.GameLib app = play.App;
			play.Player.Wait(150);	// a later start: no notice, straight to the press-to-start screen
			play.Player.Key(KeyCode.Return);
			play.Player.Key(KeyCode.Return);
			play.WaitFor("はじめから");
			Assert.Equal(1, app.ttlDsp);
			play.Player.Touch(480, 420);	// はじめから (game 360,315): a tap selects, a second tap decides
			play.Player.Wait(5);
			play.Player.Touch(480, 420);
			play.WaitFor("難易度選択");
			// after the taps the first key press only switches back to keys
			for (int i = 0; i < 3 && play.Shows("難易度選択"); i++) K(play, KeyCode.Return, 10);	// ふつう
			play.Player.Held.Add(KeyCode.Return);
			for (int i = 0; i < 600 && app.gamPha == 43; i++) play.Player.Frame();
			play.Player.Held.Remove(KeyCode.Return);
			for (int i = 0; i < 300 && app.gamPha != 13; i++) play.Player.Frame();
			play.Player.Wait(30);
			Assert.NotEqual(300, app.scr_hensu[308]);
			Tile(play, 8);
			K(play, KeyCode.RightArrow, 3);
			K(play, KeyCode.Return, 10);	// ロード
			play.WaitFor("使用したいデータを選んでください", 10);
			K(play, KeyCode.Return, 10);
			play.WaitFor("データ．１をロードしますか？", 10);
			K(play, KeyCode.UpArrow, 3);
			K(play, KeyCode.Return, 10);
			for (int i = 0; i < 300 && (app.gamPha != 13 || app.mnuFlg != 0); i++) play.Player.Frame();
			Assert.Equal(13, app.gamPha);
			Assert.Equal(300, app.scr_hensu[308]);
		}

		static void play_wait(Play play, string text) => play.WaitFor(text, 10);

		// りれき (the third button) shows the lines of the last talk.
		[Fact]
		public void SystemHistoryShowsTheLastTalk()
		{
			Play play = NewGame();
			gameSystem.GameLib app = play.App;
			// to the inn keeper (3,7): stand on (4,7), face left, talk
			foreach (KeyCode k in new[] { KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.UpArrow }) {
				int x = app.gchr_x[app.plyIdx], y = app.gchr_y[app.plyIdx];
				for (int i = 0; i < 3 && (x, y) == (app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]); i++) K(play, k, 12);
			}
			Assert.Equal((4 * 64, 7 * 64), (app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]));
			K(play, KeyCode.LeftArrow, 10);
			K(play, KeyCode.Return, 60);
			K(play, KeyCode.Return, 30);	// yes to the inn's question
			K(play, KeyCode.Return, 30);	// the answer: not enough gold
			K(play, KeyCode.Return, 30);	// closes the message
			Tile(play, 8);
			K(play, KeyCode.RightArrow, 3);
			K(play, KeyCode.RightArrow, 3);
			K(play, KeyCode.Return, 20);	// りれき (fades in)
			Assert.Equal(1, app.rireki_disp_flg);
			Assert.Contains("ゴールドが　たりないよ。", Text(play));
		}

		static string Text(Play play) => string.Concat(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(play.Player.Screen(),
			l => l.StartsWith("text ")), l => l.Substring(l.IndexOf('"') + 1).TrimEnd('"')));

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
