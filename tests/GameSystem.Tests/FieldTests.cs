using System.Linq;
using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
	public class FieldTests
	{
		const int Cell = 64;	// one map cell in dots (USER_KEY_BUTTON_MAX)

		// New game to the first map (village, map 19).
		static gameSystem.GameLib NewGame(Play play)
		{
			play.NewGame();
			Assert.Equal(19, play.App.scr_hensu[299]);
			return play.App;
		}

		static int X(gameSystem.GameLib app) => app.gchr_x[app.plyIdx];
		static int Y(gameSystem.GameLib app) => app.gchr_y[app.plyIdx];

		// Taps the middle of map cell (cx, cy): game screen 720x480 shown on the 960x640 camera.
		static void TapCell(Play play, gameSystem.GameLib app, int cx, int cy)
		{
			float x = (cx * Cell + Cell / 2 - app.scr_x) * 960f / 720f;
			float y = (cy * Cell + Cell / 2 - app.scr_y) * 640f / 480f;
			play.Player.Touch(x, y);
		}

		[Fact]
		public void NewGameWalksWithKeysAndTapsNotThroughWalls()
		{
			Play play = new Play();
			gameSystem game = (gameSystem)play.Player.Game;
			gameSystem.GameLib app = NewGame(play);
			// the party stands still on its start cell (8,8)
			Assert.Equal((8 * Cell, 8 * Cell), (X(app), Y(app)));

			// a tap of Right walks one cell
			play.Player.Key(KeyCode.RightArrow);
			play.Player.Wait(10);
			Assert.Equal((9 * Cell, 8 * Cell), (X(app), Y(app)));

			// holding Up walks to the wall of row 5 and stops below it
			play.Player.Key(KeyCode.UpArrow, 30);
			play.Player.Wait(10);
			Assert.Equal((9 * Cell, 6 * Cell), (X(app), Y(app)));

			// a tap on a cell of the room above walks round the wall through a gap in row 5,
			// never standing on a wall cell
			TapCell(play, app, 5, 3);
			for (int i = 0; i < 90; i++) {
				play.Player.Frame();
				for (int cy = Y(app) / Cell; cy <= (Y(app) + Cell - 1) / Cell; cy++)
					for (int cx = X(app) / Cell; cx <= (X(app) + Cell - 1) / Cell; cx++)
						Assert.True(game.map_hit_get(app, app.plyIdx, cx, cy) < app.atrWlk[1], $"on a wall at ({X(app)},{Y(app)})");
			}
			Assert.Equal((5 * Cell, 3 * Cell), (X(app), Y(app)));
		}

		// Walks to the cell with a tap, then turns with a key press (a blocked step only turns).
		internal static void StandAndFace(Play play, gameSystem.GameLib app, int cx, int cy, KeyCode face)
		{
			TapCell(play, app, cx, cy);
			for (int i = 0; i < 120 && (X(app), Y(app)) != (cx * Cell, cy * Cell); i++) play.Player.Frame();
			Assert.True((cx * Cell, cy * Cell) == (X(app), Y(app)), $"stopped at ({X(app)},{Y(app)}) for ({cx},{cy})");
			play.Player.Wait(10);
			play.Player.Key(face);
			play.Player.Wait(10);
		}

		// Steps with single key presses until the map number changes, then waits for the new map to run.
		static void WalkToMap(Play play, gameSystem.GameLib app, KeyCode key, int map)
		{
			for (int i = 0; i < 6 && app.scr_hensu[299] != map; i++) {
				play.Player.Key(key);
				play.Player.Wait(15);
			}
			Assert.Equal(map, app.scr_hensu[299]);
			for (int i = 0; i < 200 && app.gamPha != 13; i++) play.Player.Frame();
			play.Player.Wait(30);
		}

		// Village → field → the field's warp (14,8) to the world map (map 0); the party walks on
		// down from where it lands (1,1).
		static void WalkToWorld(Play play, gameSystem.GameLib app)
		{
			WalkToMap(play, app, KeyCode.DownArrow, 20);
			play.Player.Wait(60);
			StandAndFace(play, app, 13, 8, KeyCode.RightArrow);
			WalkToMap(play, app, KeyCode.RightArrow, 0);
			play.Player.Wait(30);
		}

		// "image x,y wxh name" drawn at (x, y) within a pixel
		static bool Near(string line, float x, float y)
		{
			string[] xy = line.Split(' ')[1].Split(',');
			return System.Math.Abs(float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture) - x) < 1
				&& System.Math.Abs(float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture) - y) < 1;
		}

		[Fact]
		public void FieldScreenShowsTilesPartyAndPlaceName()
		{
			Play play = new Play();
			gameSystem.GameLib app = NewGame(play);
			var screen = play.Player.Screen();
			Assert.Contains(screen, l => l.EndsWith(" map_019"));
			// the party's sprite sits on its cell: (8,8) minus the scroll, game 720x480 on 960x640
			float px = (8 * Cell - app.scr_x) * 4 / 3f, py = (8 * Cell - app.scr_y) * 4 / 3f;
			Assert.Contains(screen, l => l.EndsWith(" chr_d_001") && Near(l, px, py));
			Assert.True(play.Shows("ベージュの街"), play.Screen);
		}

		[Fact]
		public void TalkShowsMessageChoiceMovesCursorAndBranches()
		{
			Play play = new Play();
			gameSystem.GameLib app = NewGame(play);
			StandAndFace(play, app, 3, 4, KeyCode.UpArrow);	// the villager stands at (3,2)
			play.Player.Key(KeyCode.UpArrow);
			play.Player.Wait(10);
			play.Player.Key(KeyCode.Return);
			play.WaitFor("この村は　すきかい？");
			Assert.True(play.Shows("はい") && play.Shows("いいえ"));
			Assert.Equal(0, app.sel_idx);
			play.Player.Wait(10);
			play.Player.Key(KeyCode.DownArrow);
			play.Player.Wait(5);
			Assert.Equal(1, app.sel_idx);
			play.Player.Key(KeyCode.Return);
			play.WaitFor("それは　ざんねんだ。");
			Assert.Equal(1, app.scr_hensu[4]);
			// Return closes the message and ends the event
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(30);
			Assert.False(play.Shows("それは　ざんねんだ。"));
			Assert.Equal(0, app.scr_hensu[0]);
		}

		[Fact]
		public void ChoiceFirstAnswerTakesItsOwnBranch()
		{
			Play play = new Play();
			gameSystem.GameLib app = NewGame(play);
			StandAndFace(play, app, 3, 4, KeyCode.UpArrow);
			play.Player.Key(KeyCode.UpArrow);
			play.Player.Wait(10);
			play.Player.Key(KeyCode.Return);
			play.WaitFor("この村は　すきかい？");
			play.Player.Wait(5);
			play.Player.Key(KeyCode.Return);
			play.WaitFor("それは　よかった。");
			Assert.Equal(0, app.scr_hensu[4]);
			Assert.Equal(1, app.scr_flg[400]);	// his talk starts the first quest (the memo lists it)
		}

		[Fact]
		public void ChestGivesGoldOnceAndStaysOpenAfterLeavingTheMap()
		{
			Play play = new Play();
			gameSystem.GameLib app = NewGame(play);
			StandAndFace(play, app, 3, 4, KeyCode.LeftArrow);	// the chest is at (2,4)
			Assert.Equal(0, app.scr_hensu[308]);
			play.Player.Key(KeyCode.Return);
			play.WaitFor("たからばこに　５０ゴールド　はいっていた。");
			Assert.Equal(50, app.scr_hensu[308]);
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(30);
			// the open chest (image 4) stands in its place and gives nothing more
			Assert.Equal(4, app.gchr_image_num[7]);
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(60);
			Assert.Equal(50, app.scr_hensu[308]);
			Assert.False(play.Shows("たからばこに　５０ゴールド　はいっていた。"));
			// out to the field and back: still open
			StandAndFace(play, app, 8, 8, KeyCode.DownArrow);
			WalkToMap(play, app, KeyCode.DownArrow, 20);
			WalkToMap(play, app, KeyCode.UpArrow, 19);
			Assert.Equal(0, app.gchr_flg[4]);
			Assert.NotEqual(0, app.gchr_flg[7]);
			Assert.Equal((2 * Cell, 4 * Cell), (app.gchr_x[7], app.gchr_y[7]));
			Assert.Equal(50, app.scr_hensu[308]);
		}

		[Fact]
		public void WarpTileTakesThePartyToTheFieldAndBack()
		{
			Play play = new Play();
			gameSystem.GameLib app = NewGame(play);
			// the warp tiles of the village are (7,10) and (8,10); the field's place start is (7,2)
			WalkToMap(play, app, KeyCode.DownArrow, 20);
			Assert.Equal(7 * Cell, X(app));	// placed at (7,2), then walks on down out of the warp
			Assert.InRange(Y(app), 2 * Cell, 6 * Cell);
			Assert.Contains(play.Player.Screen(), l => l.EndsWith(" map_020"));
			// the field's warp tiles (7,1), (8,1) lead back to the village start (8,8); the party walks on up a little
			WalkToMap(play, app, KeyCode.UpArrow, 19);
			Assert.Equal(8 * Cell, X(app));
			Assert.InRange(Y(app), 4 * Cell, 8 * Cell);
			// and walks on with the keys
			play.Player.Key(KeyCode.RightArrow);
			play.Player.Wait(15);
			Assert.Equal(9 * Cell, X(app));
		}

		[Fact]
		public void QuickSaveIsWrittenWhenTheWarpWalkEnds()
		{
			Play play = new Play();
			gameSystem.GameLib app = NewGame(play);
			string file = System.IO.Path.Combine(play.SaveDir, "savedata5");
			byte[] before = System.IO.File.Exists(file) ? System.IO.File.ReadAllBytes(file) : new byte[0];
			WalkToMap(play, app, KeyCode.DownArrow, 20);
			play.Player.Wait(60);
			Assert.True(System.IO.File.Exists(file));
			Assert.False(before.SequenceEqual(System.IO.File.ReadAllBytes(file)));
		}


		[Fact]
		public void TapOnAnNpcWalksRoundTheOthersTurnsToItAndTalks()
		{
			Play play = new Play();
			gameSystem.GameLib app = NewGame(play);
			// the innkeeper stands at (3,7); the arena man at (6,7) is on the straight way there
			TapCell(play, app, 3, 7);
			System.Func<bool> said = () => play.Player.Screen().Exists(l => l.Contains("\"やどは　１０ゴールドだよ。"));
			for (int i = 0; i < 120 && !said(); i++) play.Player.Frame();
			Assert.True(said(), play.Screen);
			Assert.Equal((4 * Cell, 7 * Cell), (X(app), Y(app)));
			Assert.Equal(2, app.gchr_muki[app.plyIdx]);	// facing left, to the innkeeper
		}

		[Fact]
		public void TapOnAnNpcNextToThePartyOnlyTurnsAndTalks()
		{
			Play play = new Play();
			gameSystem.GameLib app = NewGame(play);
			// stand right of the job-change man (10,7), facing away from him
			StandAndFace(play, app, 11, 7, KeyCode.RightArrow);
			TapCell(play, app, 10, 7);
			play.WaitFor("ジョブを　かえるかい？", 60);	// he talks at once
			Assert.Equal((11 * Cell, 7 * Cell), (X(app), Y(app)));
			Assert.Equal(2, app.gchr_muki[app.plyIdx]);
		}
			// The hero's HP (4001 + chr * 130: HP at +14/+15, MP at +18, max MP at +19/+54/+61).
		static int Hp(gameSystem.GameLib app) => app.scr_hensu[4001 + app.scr_hensu[7901] * 130 + 14];

		// The hero hurt to 10 HP of 30 and, where asked, member 1 joined first: she knows the
		// healing skill 19 (one of the heal button's skills, gameSystem.titleSaveLoad.cs kais_dat;
		// heals 100% of her mind 6, costs 4% of her max MP).
		static void Hurt(Play play, bool healer)
		{
			if (healer) play.Member1Joins();
			play.App.scr_hensu[4001 + play.App.scr_hensu[7901] * 130 + 14] = 10;
		}

		[Fact]
		public void HealButtonHealsThePartyWithItsSkillAndSaysSo()
		{
			Play play = new Play();
			gameSystem.GameLib app = NewGame(play);
			Hurt(play, true);
			play.Player.Key(KeyCode.LeftShift);	// the heal button
			play.WaitFor("自動回復しますか？", 30);
			play.Player.Key(KeyCode.Return);	// はい
			play.WaitFor("ＨＰを回復しました。", 30);
			Assert.Equal(30, Hp(app));	// 10 + 6 + 6 + 6 + 6, up to the max 30
			Assert.Equal(10, app.scr_hensu[4001 + 130 + 18]);	// 4% of her max MP 10 costs nothing
			// any key closes the message and the party walks on
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(5);
			Assert.False(play.Shows("ＨＰを回復しました。"));
			play.Player.Key(KeyCode.RightArrow);
			play.Player.Wait(10);
			Assert.Equal(9 * Cell, X(app));
		}

		[Fact]
		public void HealButtonTappedAndAnsweredByTapHeals()
		{
			Play play = new Play();
			gameSystem.GameLib app = NewGame(play);
			Hurt(play, true);
			play.Player.Touch(674 * 4 / 3f, 164 * 4 / 3f);	// the button at (646,136), 56 dots
			play.WaitFor("自動回復しますか？", 30);
			play.Player.Wait(10);
			play.Player.Touch(480, 347);	// はい
			play.WaitFor("ＨＰを回復しました。", 30);
			Assert.Equal(30, Hp(app));
		}

		[Fact]
		public void HealStopsWhenTheCasterCannotPayAnotherCast()
		{
			Play play = new Play();
			gameSystem.GameLib app = NewGame(play);
			Hurt(play, true);
			app.scr_hensu[4001 + 130 + 19] = 100;	// her max MP 100: a cast costs 4
			play.Player.Key(KeyCode.LeftShift);
			play.WaitFor("自動回復しますか？", 30);
			play.Player.Key(KeyCode.Return);
			play.WaitFor("ＨＰを回復しました。", 30);
			Assert.Equal(22, Hp(app));	// two casts of 6
			Assert.Equal(2, app.scr_hensu[4001 + 130 + 18]);	// 10 - 4 - 4, too little for a third
		}

		[Fact]
		public void HealPassesOverAKnockedOutMemberAndSpendsNothingOnHim()
		{
			Play play = new Play();
			gameSystem.GameLib app = NewGame(play);
			Hurt(play, true);
			app.scr_hensu[4001 + app.scr_hensu[7901] * 130 + 14] = 0;	// the hero is down
			app.scr_hensu[4001 + 130 + 19] = 100;	// her max MP 100: a cast costs 4
			play.Player.Key(KeyCode.LeftShift);
			play.WaitFor("自動回復しますか？", 30);
			play.Player.Key(KeyCode.Return);
			play.WaitFor("全員のＨＰはすでに最大値です！", 30);
			Assert.Equal(0, Hp(app));
			Assert.Equal(10, app.scr_hensu[4001 + 130 + 18]);
		}

		[Fact]
		public void HealButtonSaysWhenNobodyIsHurtOrNobodyCanHeal()
		{
			Play play = new Play();
			gameSystem.GameLib app = NewGame(play);
			play.Player.Key(KeyCode.LeftShift);
			play.WaitFor("自動回復しますか？", 30);
			play.Player.Key(KeyCode.Return);
			play.WaitFor("全員のＨＰはすでに最大値です！", 30);
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(5);
			Hurt(play, false);
			play.Player.Key(KeyCode.LeftShift);
			play.WaitFor("自動回復しますか？", 30);
			play.Player.Key(KeyCode.Return);
			play.WaitFor("回復魔法スキルを使用できるキャラがいません！", 30);
			Assert.Equal(10, Hp(app));
		}

		[Fact]
		public void HealButtonAnsweredNoOrSwitchedOffHealsNobody()
		{
			Play play = new Play();
			gameSystem.GameLib app = NewGame(play);
			Hurt(play, true);
			play.Player.Key(KeyCode.LeftShift);
			play.WaitFor("自動回復しますか？", 30);
			play.Player.Key(KeyCode.DownArrow);	// いいえ
			play.Player.Wait(3);
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(5);
			Assert.False(play.Shows("自動回復しますか？"));
			Assert.Equal(10, Hp(app));
			// with the option off (sys_save[29]) the button does nothing
			app.sys_save[29] = 0;
			play.Player.Key(KeyCode.LeftShift);
			play.Player.Wait(5);
			Assert.False(play.Shows("自動回復しますか？"));
			Assert.Equal(0, app.heal_auto_pha);
		}
		// 虹色のはね (item 38, effect 38 ルーラ in gameSystem.fieldMenuCtrl.cs): the item menu hands
		// it to the common script (scr_hensu[3] = 37), whose warp loads the village (its parameter,
		// map 19) at the start (8,8).
		[Fact]
		public void RainbowFeatherFromTheItemMenuTakesThePartyHome()
		{
			Play play = new Play();
			gameSystem.GameLib app = NewGame(play);
			ShopTests.BuyAtTheShop(play, 0, 38);
			StandAndFace(play, app, 7, 7, KeyCode.DownArrow);
			WalkToMap(play, app, KeyCode.DownArrow, 20);
			play.Player.Wait(60);
			play.Player.Key(KeyCode.Y); play.Player.Wait(10);	// menu, facing down as it walked in
			play.Player.Key(KeyCode.Return); play.Player.Wait(10);	// アイテム
			play.Player.Key(KeyCode.Return); play.Player.Wait(10);	// どうぐ
			play.WaitFor("虹色のはね", 10);
			Assert.True(play.Shows("いちど行った町や村にしゅんかん移動できる。"));
			play.Player.Key(KeyCode.Return); play.Player.Wait(10);	// the item: はい / いいえ
			Assert.True(play.Shows("使用しますか？") && play.Shows("は　い"), play.Screen);
			play.Player.Key(KeyCode.Return); play.Player.Wait(10);	// はい
			Assert.Equal(0, app.scr_flg[660 + 38]);
			for (int i = 0; i < 200 && (app.scr_hensu[299] != 19 || app.gamPha != 13); i++) play.Player.Frame();
			Assert.Equal(19, app.scr_hensu[299]);
			play.Player.Wait(5);
			Assert.Contains(play.Player.Screen(), l => l.EndsWith(" map_019"));	// the village's tiles, not the field's
			Assert.DoesNotContain(play.Player.Screen(), l => l.EndsWith(" map_020"));
			// it arrives facing up (home_map_pos_tbl) and walks on up, not down onto the exit (8,10)
			play.Player.Wait(60);
			Assert.Equal((19, 8 * Cell, 4 * Cell), (app.scr_hensu[299], X(app), Y(app)));
		}

		// The map key (joy 512; the iCade key pair O down / G up of its button, icade_key_code_tbl)
		// with sys_save[56] on opens the world map view (phases 40/41): the whole map drawn small
		// in the middle and the party's cell blinking; Escape goes back.
		[Fact]
		public void MapKeyShowsTheWholeMapWithThePartyBlinking()
		{
			Play play = new Play();
			gameSystem.GameLib app = NewGame(play);
			play.Player.Key(KeyCode.O);
			play.Player.Key(KeyCode.G);
			for (int i = 0; i < 60 && app.gamPha != 41; i++) play.Player.Frame();
			Assert.Equal(41, app.gamPha);
			play.Player.Wait(20);
			// village 16x12 cells of 33 dots from (96,42) (game 720x480, 44 px on the 960x640 screen)
			var cells = play.Player.Screen().Where(l => l.EndsWith(" map_019") && l.Contains(" 43.5")).ToList();
			Assert.Equal(16 * 12, cells.Count);
			Assert.Contains(cells, l => Near(l, 128, 56));
			bool on = false, off = false;
			for (int i = 0; i < 40; i++) {
				play.Player.Frame();
				if (play.Player.Screen().Exists(l => l.EndsWith(" fill") && Near(l, 128 + 8 * 44, 56 + 8 * 44))) on = true; else off = true;
			}
			Assert.True(on && off);
			play.Player.Key(KeyCode.Escape);
			for (int i = 0; i < 60 && app.gamPha != 13; i++) play.Player.Frame();
			Assert.Equal(13, app.gamPha);
			Assert.Equal((8 * Cell, 8 * Cell), (X(app), Y(app)));
			play.Player.Wait(30);	// the field fades back in
			play.Player.Key(KeyCode.RightArrow);
			play.Player.Wait(10);
			Assert.Equal((9 * Cell, 8 * Cell), (X(app), Y(app)));
		}
	

		// The field's warp tile (14,8) leads to the world map (map 0): land on the left, sea on the
		// right, the ship on the sea at (6,4). Return facing the ship boards it (scr_flg[37] = 1:
		// the ship character goes, the party stands on its cell, the sea is open and the land
		// closed). Return facing a shore (ship_oriru_chk) steps ashore and leaves the ship there.
		// The ship (character 1) is drawn on its cell with the party of one (party slot 1 empty).
		[Fact]
		public void ShipIsBoardedFromTheShoreSailsAndIsLeftAtAnotherShore()
		{
			Play play = new Play();
			gameSystem.GameLib app = NewGame(play);
			WalkToWorld(play, app);
			bool ShipDrawn(int cx, int cy) => play.Player.Screen().Any(l => l.EndsWith(" chr_f_001")
				&& Near(l, (cx * Cell - app.scr_x) * 4 / 3f, (cy * Cell - app.scr_y) * 4 / 3f));
			Assert.Contains(play.Player.Screen(), l => l.EndsWith(" map_000"));
			Assert.Equal((6 * Cell, 4 * Cell), (app.gchr_x[1], app.gchr_y[1]));	// the ship
			Assert.True(ShipDrawn(6, 4), play.Screen);
			StandAndFace(play, app, 5, 4, KeyCode.RightArrow);
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(30);
			Assert.Equal(1, app.scr_flg[37]);
			Assert.Equal((6 * Cell, 4 * Cell), (X(app), Y(app)));
			Assert.Equal(0, app.gchr_flg[1]);
			// on board: the land (6,3) is closed, the sea (7,4), (7,3) open
			play.Player.Key(KeyCode.UpArrow); play.Player.Wait(15);
			Assert.Equal((6 * Cell, 4 * Cell), (X(app), Y(app)));
			play.Player.Key(KeyCode.RightArrow); play.Player.Wait(15);
			play.Player.Key(KeyCode.UpArrow); play.Player.Wait(15);
			Assert.Equal((7 * Cell, 3 * Cell), (X(app), Y(app)));
			// facing the shore (6,3): Return steps ashore, the ship stays at (7,3)
			play.Player.Key(KeyCode.LeftArrow); play.Player.Wait(15);
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(30);
			Assert.Equal(0, app.scr_flg[37]);
			Assert.Equal((6 * Cell, 3 * Cell), (X(app), Y(app)));
			Assert.NotEqual(0, app.gchr_flg[1]);
			Assert.Equal((7 * Cell, 3 * Cell), (app.gchr_x[1], app.gchr_y[1]));
			Assert.True(ShipDrawn(7, 3), play.Screen);
			// on foot again: walks the land, and boards the ship where it was left
			play.Player.Key(KeyCode.UpArrow); play.Player.Wait(15);
			Assert.Equal((6 * Cell, 2 * Cell), (X(app), Y(app)));
			play.Player.Key(KeyCode.DownArrow); play.Player.Wait(15);
			play.Player.Key(KeyCode.RightArrow); play.Player.Wait(15);
			Assert.Equal((6 * Cell, 3 * Cell), (X(app), Y(app)));
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(30);
			Assert.Equal(1, app.scr_flg[37]);
			Assert.Equal((7 * Cell, 3 * Cell), (X(app), Y(app)));
		}

		// On the world map the map view (phase 41) with 虹色のはね in the bag: Return lists the
		// world's towns whose visit bit is set (bit 1, the first town, is set by a new game; bit 2,
		// the second, by its gate), Return on a town asks, and は　い spends the feather and
		// takes the party to the town's cell on the world map.
		[Fact]
		public void FeatherOnTheWorldMapViewListsTheVisitedTownsAndWarpsThere()
		{
			Play play = new Play();
			gameSystem.GameLib app = NewGame(play);
			ShopTests.BuyAtTheShop(play, 0, 38);
			StandAndFace(play, app, 7, 7, KeyCode.DownArrow);
			WalkToWorld(play, app);
			System.Action<bool> view = (second) => {
				play.Player.Key(KeyCode.O);
				play.Player.Key(KeyCode.G);
				for (int i = 0; i < 60 && app.gamPha != 41; i++) play.Player.Frame();
				play.Player.Wait(10);
				play.Player.Key(KeyCode.Return);
				play.Player.Wait(10);
				Assert.True(play.Shows("ベージュの街"), play.Screen);
				Assert.Equal(second, play.Shows("ロッソ村"));
			};
			view(false);
			play.Player.Key(KeyCode.Escape); play.Player.Wait(10);	// the list closes
			Assert.False(play.Shows("ベージュの街"));
			play.Player.Key(KeyCode.Escape);
			for (int i = 0; i < 60 && app.gamPha != 13; i++) play.Player.Frame();
			Assert.Equal(13, app.gamPha);
			// the second town's gate (3,1) sets its visit bit; the town (map 26) shows its name
			play.Player.Wait(30);
			StandAndFace(play, app, 3, 2, KeyCode.UpArrow);
			WalkToMap(play, app, KeyCode.UpArrow, 26);
			Assert.True(play.Shows("ロッソ村"), play.Screen);
			WalkToMap(play, app, KeyCode.DownArrow, 0);
			play.Player.Wait(60);
			view(true);
			play.Player.Key(KeyCode.DownArrow); play.Player.Wait(10);
			play.Player.Key(KeyCode.Return); play.Player.Wait(10);
			Assert.True(play.Shows("移動しますか？"));
			play.Player.Key(KeyCode.Return);
			for (int i = 0; i < 300 && !(app.gamPha == 13 && Y(app) == 2 * Cell); i++) play.Player.Frame();
			Assert.Equal((0, 3 * Cell, 2 * Cell), (app.scr_hensu[299], X(app), Y(app)));
			Assert.Equal(0, app.scr_flg[660 + 38]);
		}
	}
}
