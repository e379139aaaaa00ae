using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
	// The caves of the field puzzles (maps 21-25), one kind each; the other parts of this class
	// are in PuzzleTests.*.cs.
	public partial class PuzzleTests
	{
		[Fact]
		public void CaveWarpTakesThePartyInAndBackToTheVillage()
		{
			Play play = new Play();
			play.NewGameToCave(21);
			// the warp back is left of the entry (2,9), here stepped on from above: the party comes
			// out at the village start (8,8) facing up (home_map_pos_tbl), whatever its facing was,
			// and walks on up, away from the village's exit below
			play.HoldTo(KeyCode.DownArrow, 2, 8);
			play.HoldTo(KeyCode.LeftArrow, 1, 8);
			for (int i = 0; i < 6 && play.App.scr_hensu[299] != 19; i++) {
				play.Player.Key(KeyCode.DownArrow);
				play.Player.Wait(15);
			}
			Assert.Equal(19, play.App.scr_hensu[299]);
			for (int i = 0; i < 200 && play.App.gamPha != 13; i++) play.Player.Frame();
			play.Player.Wait(60);
			Assert.Equal((19, 8 * 64, 4 * 64), (play.App.scr_hensu[299], play.App.gchr_x[play.App.plyIdx], play.App.gchr_y[play.App.plyIdx]));
		}
	}
}
