using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
	// Cave 21: a moving floor (MyukaTbl, pattern 5 = right) on (3..7,5) that ends at (8,5), ice
	// (KyukaTbl, pattern 9) on (3..14,7) up to the right wall and on (3..8,8) up to the floor (9,8),
	// and water (4..11,1-3) with a fixed floor (char 2, move type 5 with no flo_thk_tbl row, 8 cells
	// wide) across row 2.
	public partial class PuzzleTests
	{
		static (int, int) FloorCell(Play play) => (play.App.gchr_x[play.App.plyIdx] / 64, play.App.gchr_y[play.App.plyIdx] / 64);

		[Fact]
		public void FloorMovingFloorCarriesThePartyToItsEndWithoutKeys()
		{
			Play play = new Play();
			play.NewGameToCave(21);
			Assert.Equal((2, 5), FloorCell(play));
			// one tap steps onto (3,5); the floor does the rest
			play.Player.Key(KeyCode.RightArrow);
			play.Player.Wait(40);
			Assert.Equal((8 * 64, 5 * 64), (play.App.gchr_x[play.App.plyIdx], play.App.gchr_y[play.App.plyIdx]));
			// at the end the party walks again
			play.Player.Key(KeyCode.UpArrow);
			play.Player.Wait(10);
			Assert.Equal((8, 4), FloorCell(play));
		}

		[Fact]
		public void FloorIceSlidesThePartyOnToTheWall()
		{
			Play play = new Play();
			play.NewGameToCave(21);
			play.HoldTo(KeyCode.DownArrow, 2, 7);
			play.Player.Key(KeyCode.RightArrow);
			play.Player.Wait(60);
			Assert.Equal((14 * 64, 7 * 64), (play.App.gchr_x[play.App.plyIdx], play.App.gchr_y[play.App.plyIdx]));
			// stopped at the wall, the party walks off the ice
			play.Player.Key(KeyCode.UpArrow);
			play.Player.Wait(10);
			Assert.Equal((14, 6), FloorCell(play));
		}

		[Fact]
		public void FloorIceSlideStopsOnTheFirstFloorPastTheIce()
		{
			Play play = new Play();
			play.NewGameToCave(21);
			play.HoldTo(KeyCode.DownArrow, 2, 8);
			play.Player.Key(KeyCode.RightArrow);
			play.Player.Wait(60);
			Assert.Equal((9 * 64, 8 * 64), (play.App.gchr_x[play.App.plyIdx], play.App.gchr_y[play.App.plyIdx]));
		}

		// The fixed floor turns the water under it into ground for the party (kotei_flo_chk in
		// map_hit_get): the party walks across to the far shore.
		[Fact]
		public void FloorFixedFloorBridgesTheWater()
		{
			Play play = new Play();
			play.NewGameToCave(21);
			play.HoldTo(KeyCode.UpArrow, 2, 2);
			play.HoldTo(KeyCode.RightArrow, 12, 2);
		}

		// Water with no floor over it stops the party, beside the bridge as well as away from it.
		[Fact]
		public void FloorWaterWithoutAFloorStopsTheParty()
		{
			Play play = new Play();
			play.NewGameToCave(21);
			play.HoldTo(KeyCode.UpArrow, 2, 1);
			play.HoldTo(KeyCode.RightArrow, 3, 1);
			play.Player.Key(KeyCode.RightArrow);
			play.Player.Wait(20);
			Assert.Equal((3, 1), FloorCell(play));
			play.HoldTo(KeyCode.DownArrow, 3, 2);
			play.HoldTo(KeyCode.RightArrow, 6, 2);
			play.Player.Key(KeyCode.DownArrow);
			play.Player.Wait(20);
			Assert.Equal((6 * 64, 2 * 64), (play.App.gchr_x[play.App.plyIdx], play.App.gchr_y[play.App.plyIdx]));
		}
	}
}
