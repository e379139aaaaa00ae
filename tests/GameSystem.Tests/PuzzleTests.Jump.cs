using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
	// Cave 25: stairs (4,2) up to a plateau (height 1, rows 1-2), its rim (j: hit 55, height 2)
	// in row 3, and the floor (height 0) below; at columns 11-13 the rim is two rows wide.
	public partial class PuzzleTests
	{
		// Climbs the stairs, walks the plateau to column cx and holds Down against the rim: the
		// step is refused, and after some pushes the jump check runs (gameSystem.playerMain.cs,
		// ply_jmp_cnt).
		static gameSystem.GameLib JumpPushFrom(Play play, int cx)
		{
			play.NewGameToCave(25);
			play.HoldTo(KeyCode.RightArrow, 4, 5);
			play.HoldTo(KeyCode.UpArrow, 4, 2);
			play.HoldTo(KeyCode.RightArrow, cx, 2);
			gameSystem.GameLib app = play.App;
			Assert.Equal(1, app.gchr_height[app.plyIdx][2]);
			play.Player.Held.Add(KeyCode.DownArrow);
			play.Player.Wait(8);
			// pushed against the rim: not yet moved
			Assert.Equal((cx * 64, 2 * 64), (app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]));
			// let go once the jump is under way (or after some more pushes), then it lands
			for (int i = 0; i < 10 && app.ply_act_flg == -1; i++) play.Player.Frame();
			play.Player.Held.Remove(KeyCode.DownArrow);
			play.Player.Wait(30);
			return app;
		}

		[Fact]
		public void JumpOverThePlateauRimLandsOnTheFloorTwoCellsDown()
		{
			gameSystem.GameLib app = JumpPushFrom(new Play(), 6);
			// over the rim onto the floor (6,4), on its height, and the party walks on from there
			Assert.Equal((6 * 64, 4 * 64), (app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]));
			Assert.Equal(0, app.gchr_height[app.plyIdx][2]);
			Assert.Equal(-1, app.ply_act_flg);
			Assert.Equal(0, app.scr_hensu[3700]);
		}

		[Fact]
		public void JumpRefusedWhereTheRimIsTwoCellsWide()
		{
			gameSystem.GameLib app = JumpPushFrom(new Play(), 12);
			Assert.Equal((12 * 64, 2 * 64), (app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]));
			Assert.Equal(1, app.gchr_height[app.plyIdx][2]);
		}
	}
}
