using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
	// Cave 21: a moving floor (MyukaTbl, pattern 5 = right) on (3..7,5) that ends at (8,5), and ice
	// (KyukaTbl, pattern 9) on (3..14,7) up to the right wall and on (3..8,8) up to the floor (9,8).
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
	}
}
