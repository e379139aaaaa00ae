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
			// the warp back is left of the entry (2,9): the party comes out at the village start
			// (8,8) facing left and walks on left, clear of the village's own warps below
			play.HoldTo(KeyCode.DownArrow, 2, 9);
			for (int i = 0; i < 6 && play.App.scr_hensu[299] != 19; i++) {
				play.Player.Key(KeyCode.LeftArrow);
				play.Player.Wait(15);
			}
			Assert.Equal(19, play.App.scr_hensu[299]);
			for (int i = 0; i < 200 && play.App.gamPha != 13; i++) play.Player.Frame();
			play.Player.Wait(60);
			Assert.Equal(19, play.App.scr_hensu[299]);
			Assert.Equal(8 * 64, play.App.gchr_y[play.App.plyIdx]);
			Assert.InRange(play.App.gchr_x[play.App.plyIdx], 2 * 64, 7 * 64);
		}
	}
}
