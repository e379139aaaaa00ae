using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameSystem.Tests
{
	// Starts the game as the player program does, with its own empty save folder.
	public class Play
	{
		public readonly Player Player = new Player();
		public readonly string SaveDir;

		public Play(string saveDir = null)
		{
			SaveDir = saveDir ?? Path.Combine(Path.GetTempPath(), "gs-test-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("GAME_SAVE_DIR", SaveDir);
			// a new process of the game: its start-up state is static
			gameSystem.gameWork = new gameSystem.GameWork();
			gameSystem.first_exec_flg = 0;
			Player.Start();
		}

		public string Screen => string.Join("\n", Player.Screen());
		public bool Shows(string text) => Player.Screen().Any(l => l.Contains("\"" + text + "\""));

		// Runs frames until the screen shows the text, or fails after the limit.
		public void WaitFor(string text, int limit = 600)
		{
			for (int i = 0; i < limit && !Shows(text); i++) Player.Frame();
			Assert.True(Shows(text), "never showed \"" + text + "\":\n" + Screen);
		}

		// First start: notice, consent (allow), logo, then the title.
		public void ToTitle()
		{
			WaitFor("しょうかい");
			Player.Wait(100);
			Player.Key(KeyCode.Return);
			Player.Wait(5);
			Player.Key(KeyCode.Return);
			Player.Wait(30);
			Player.Key(KeyCode.DownArrow);
			Player.Wait(5);
			Player.Key(KeyCode.Return);
			Player.Wait(200);
			// the press-to-start screen: Return shows the menu
			Player.Key(KeyCode.Return);
			WaitFor("はじめから");
		}

		public gameSystem Game => (gameSystem)Player.Game;
		public gameSystem.GameLib App => Game.gameLibWork;

		// New game from the title to the first map (village, map 19): difficulty, prologue, map load.
		public void NewGame()
		{
			ToTitle();
			NewGameFromTitle();
		}

		// From the title: はじめから on ふつう, the prologue, the map load.
		public void NewGameFromTitle()
		{
			Player.Key(KeyCode.Return);	// はじめから
			WaitFor("難易度選択");
			Player.Key(KeyCode.Return);	// ふつう
			// the prologue scrolls faster while Return is held
			Player.Held.Add(KeyCode.Return);
			for (int i = 0; i < 600 && App.gamPha == 43; i++) Player.Frame();
			Player.Held.Remove(KeyCode.Return);
			for (int i = 0; i < 300 && App.gamPha != 13; i++) Player.Frame();
			Assert.Equal(13, App.gamPha);
			Player.Wait(30);	// the map fades in
		}

		// A later start of the same save folder: the consent is answered, so the logo and the
		// press screen lead to the title.
		public static Play Restart(string dir)
		{
			Play play = new Play(dir);
			play.Player.Wait(150);
			// the first key event of a start only switches the key reader on (icade_key_event_chk)
			play.Player.Key(KeyCode.Return);
			play.Player.Key(KeyCode.Return);
			play.WaitFor("はじめから");
			return play;
		}

		// New game, then from the village start (8,8) along row 3 to the cave's warp in row 1:
		// caves 21-25 at x 9, 10, 12, 13, 14; the party enters at (2,9), right of the warp back (1,9), and walks on up a little.
		public void NewGameToCave(int map)
		{
			NewGame();
			HoldTo(KeyCode.UpArrow, 8, 3);
			HoldTo(KeyCode.RightArrow, new[] { 9, 10, 12, 13, 14 }[map - 21], 3);
			for (int i = 0; i < 6 && App.scr_hensu[299] != map; i++) {
				Player.Key(KeyCode.UpArrow);
				Player.Wait(15);
			}
			for (int i = 0; i < 200 && App.gamPha != 13; i++) Player.Frame();
			Player.Wait(30);
			Assert.Equal(map, App.scr_hensu[299]);
			Assert.Equal(128, App.gchr_x[App.plyIdx]);
		}

		// After a talk: the party walks to the next cell (cx, cy) and Y opens the menu.
		public void WalkAndOpenMenu(KeyCode key, int cx, int cy)
		{
			HoldTo(key, cx, cy);
			Player.Key(KeyCode.Y);
			Player.Wait(10);
			Assert.Equal(32, App.mnuFlg);
		}

		// From the village start down through its exit (8,10) to the field, where the party
		// walks on to (7,6), and along row 6 to column cx: the west meets group 0, columns 11 and
		// up group 1 (column 7 leads back up to the village).
		public void WalkToField(int cx = 5)
		{
			HoldTo(KeyCode.DownArrow, 8, 10);
			for (int i = 0; i < 300 && !(App.gamPha == 13 && App.scr_hensu[299] == 20); i++) Player.Frame();
			Assert.Equal(20, App.scr_hensu[299]);
			Player.Wait(60);
			HoldTo(cx < 7 ? KeyCode.LeftArrow : KeyCode.RightArrow, cx, 6);
		}

		// From the village start to (1,3) under the member at (1,2), who joins on talk
		// (%c(CON_PARTY=1), team 2), and back to the start (8,8).
		public void Member1Joins()
		{
			HoldTo(KeyCode.LeftArrow, 4, 8);
			HoldTo(KeyCode.UpArrow, 4, 3);
			HoldTo(KeyCode.LeftArrow, 1, 3);
			Player.Key(KeyCode.UpArrow);
			Player.Wait(10);
			Player.Key(KeyCode.Return);
			WaitFor("メーティスが　なかまに　くわわった！");
			Player.Key(KeyCode.Return);
			Player.Wait(30);
			Assert.Equal(1, App.scr_hensu[7935]);
			HoldTo(KeyCode.RightArrow, 4, 3);
			HoldTo(KeyCode.DownArrow, 4, 8);
			HoldTo(KeyCode.RightArrow, 8, 8);
		}

		// Holds the key until the party walks onto cell (cx, cy).
		public void HoldTo(KeyCode key, int cx, int cy)
		{
			Player.Held.Add(key);
			// let go during the last step, or the party takes one more
			for (int i = 0; i < 120 && Math.Abs(App.gchr_x[App.plyIdx] - cx * 64) + Math.Abs(App.gchr_y[App.plyIdx] - cy * 64) >= 64; i++) Player.Frame();
			Player.Held.Remove(key);
			Player.Wait(10);
			Assert.Equal((cx * 64, cy * 64), (App.gchr_x[App.plyIdx], App.gchr_y[App.plyIdx]));
		}
	}
}
