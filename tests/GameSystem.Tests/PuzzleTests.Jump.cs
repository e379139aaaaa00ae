using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
	// Cave 25: stairs (4,2) up to a plateau (height 1, rows 1-2), its rim (j: hit 55, height 2)
	// in row 3, and the floor (height 0) below; at columns 11-13 the rim is two rows wide.
	public partial class PuzzleTests
	{
		// Climbs the stairs, walks the plateau to column cx, faces the rim and asks the jump check
		// for that facing, probing one step ahead as a move does.
		static int JumpCheckFrom(Play play, int cx)
		{
			play.NewGameToCave(25);
			play.HoldTo(KeyCode.RightArrow, 4, 5);
			play.HoldTo(KeyCode.UpArrow, 4, 2);
			play.HoldTo(KeyCode.RightArrow, cx, 2);
			gameSystem.GameLib app = play.App;
			int p = app.plyIdx;
			Assert.Equal(1, app.gchr_height[p][2]);
			// walking on into the rim is blocked by its height: the party only turns to it
			play.Player.Held.Add(KeyCode.DownArrow);
			play.Player.Wait(20);
			play.Player.Held.Remove(KeyCode.DownArrow);
			Assert.Equal((cx * 64, 2 * 64, 3), (app.gchr_x[p], app.gchr_y[p], (int)app.gchr_muki[p]));
			return play.Game.ply_jump_chk_sub(app, app.gchr_object_x[p], app.gchr_object_y[p] + 64 / gameSystem.cel_move_cnt, app.gchr_muki[p], 0);
		}

		[Fact]
		public void JumpOverThePlateauRimLandsOnTheFloorTwoCellsDown()
		{
			Play play = new Play();
			Assert.Equal(1, JumpCheckFrom(play, 6));
			int s = (play.App.plyIdx + 1) * 2;
			Assert.Equal((6 * 64, 4 * 64), (play.App.ply_act_mov_pos[s], play.App.ply_act_mov_pos[s + 1]));
		}

		[Fact]
		public void JumpRefusedWhereTheRimIsTwoCellsWide()
		{
			Play play = new Play();
			Assert.Equal(-2, JumpCheckFrom(play, 12));
		}
	}
}
