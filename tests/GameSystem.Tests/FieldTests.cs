using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
	public class FieldTests
	{
		const int Cell = 64;	// one map cell in dots (USER_KEY_BUTTON_MAX)

		// New game from the title to the first map (village, map 19): difficulty, prologue, map load.
		static gameSystem.GameLib NewGame(Play play)
		{
			play.ToTitle();
			play.Player.Key(KeyCode.Return);	// はじめから
			play.WaitFor("難易度選択");
			play.Player.Key(KeyCode.Return);	// ふつう
			gameSystem.GameLib app = ((gameSystem)play.Player.Game).gameLibWork;
			// the prologue scrolls faster while Return is held
			play.Player.Held.Add(KeyCode.Return);
			for (int i = 0; i < 600 && app.gamPha == 43; i++) play.Player.Frame();
			play.Player.Held.Remove(KeyCode.Return);
			for (int i = 0; i < 300 && app.gamPha != 13; i++) play.Player.Frame();
			Assert.Equal(13, app.gamPha);
			Assert.Equal(19, app.scr_hensu[299]);
			play.Player.Wait(30);	// the map fades in
			return app;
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

			// a tap on a cell of the room above walks round the wall through the gap at (4,5),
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
	}
}
