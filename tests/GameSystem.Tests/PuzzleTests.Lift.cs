using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
	// Cave 23 (place 13): a pot (character 2, type 3, weight 1) at (5,5). The party lifts it with
	// the action button, carries it overhead and throws it with Return (gameSystem.playerAction.cs,
	// gameSystem.playerMain.cs). A warp floor (script warp, 4 parameters) at (12,9) leads to the
	// village but not while carrying (gameSystem.warpSearch.cs).
	public partial class PuzzleTests
	{
		const int LiftPot = 2;

		static (int, int) LiftPotAt(Play play) => (play.App.gchr_x[LiftPot], play.App.gchr_y[LiftPot]);
		static bool LiftCarrying(Play play) => (play.App.scr_hensu[3700] & 8) != 0;

		// The field action (joyTrg 67108864, a tap: gameSystem.playerMain.cs:615) is F1.
		static void LiftPressAction(Play play)
		{
			play.Player.Key(KeyCode.F1, 3);
			play.Player.Wait(20);
		}

		// From the cave's entry to (4,5), facing the pot on the right.
		static Play LiftToThePot()
		{
			Play play = new Play();
			play.NewGameToCave(23);
			play.HoldTo(KeyCode.UpArrow, 2, 5);
			play.HoldTo(KeyCode.RightArrow, 4, 5);
			Assert.Equal((5 * 64, 5 * 64), LiftPotAt(play));
			return play;
		}

		[Fact]
		public void LiftCarryAndThrowThePot()
		{
			Play play = LiftToThePot();
			LiftPressAction(play);
			// lifted: it sits on the party's head (one body height up, plus 8)
			Assert.True(LiftCarrying(play));
			Assert.Equal((4 * 64, 5 * 64 - 55), LiftPotAt(play));

			// carried along two cells down
			play.HoldTo(KeyCode.DownArrow, 4, 7);
			Assert.Equal((4 * 64, 7 * 64 - 55), LiftPotAt(play));

			// a step right, then Return throws it along the facing: weight 1 flies 3 cells
			play.HoldTo(KeyCode.RightArrow, 5, 7);
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(15);
			Assert.False(LiftCarrying(play));
			Assert.Equal(-1, play.App.ply_act_num);
			Assert.Equal((8 * 64, 7 * 64), LiftPotAt(play));
		}

		[Fact]
		public void LiftOnlyWhatIsInFront()
		{
			Play play = new Play();
			play.NewGameToCave(23);
			play.HoldTo(KeyCode.DownArrow, 2, 6);
			play.HoldTo(KeyCode.RightArrow, 4, 6);
			// the pot is up and to the right: nothing in front, nothing lifted
			LiftPressAction(play);
			Assert.False(LiftCarrying(play));
			Assert.Equal((5 * 64, 5 * 64), LiftPotAt(play));

			// a step up, and Right only turns (the pot blocks it): now it is in front
			play.HoldTo(KeyCode.UpArrow, 4, 5);
			play.Player.Key(KeyCode.RightArrow);
			play.Player.Wait(10);
			Assert.Equal(4 * 64, play.App.gchr_x[play.App.plyIdx]);
			LiftPressAction(play);
			Assert.True(LiftCarrying(play));
		}

		[Fact]
		public void LiftThrowStopsShortOfAWall()
		{
			Play play = LiftToThePot();
			LiftPressAction(play);
			Assert.True(LiftCarrying(play));
			// with the pot overhead, right along row 5 to (12,5); 3 cells on is the wall (15,5); the
			// action key throws as Return does
			play.HoldTo(KeyCode.RightArrow, 12, 5);
			LiftPressAction(play);
			Assert.False(LiftCarrying(play));
			Assert.Equal((14 * 64, 5 * 64), LiftPotAt(play));
		}

		[Fact]
		public void LiftedPotKeepsThePartyOffTheWarpFloor()
		{
			Play play = LiftToThePot();
			gameSystem.GameLib app = play.App;
			LiftPressAction(play);
			// with the pot overhead onto the warp floor (12,9): no warp, the dialog of gameSystem.playerMain.cs:132
			play.HoldTo(KeyCode.RightArrow, 12, 5);
			play.HoldTo(KeyCode.DownArrow, 12, 9);
			play.Player.Wait(30);
			Assert.Equal(23, app.scr_hensu[299]);
			Assert.True(play.Shows("この先は、物を持ち上げている状態では進めません！"), play.Screen);
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(10);

			// a step left, throw the pot away (it lands 3 cells on), and onto the floor from above: it warps
			play.HoldTo(KeyCode.LeftArrow, 11, 9);
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(15);
			Assert.False(LiftCarrying(play));
			Assert.Equal((8 * 64, 9 * 64), LiftPotAt(play));
			play.HoldTo(KeyCode.UpArrow, 11, 8);
			play.HoldTo(KeyCode.RightArrow, 12, 8);
			for (int i = 0; i < 6 && app.scr_hensu[299] == 23; i++) {
				play.Player.Key(KeyCode.DownArrow);
				play.Player.Wait(15);
			}
			Assert.Equal(19, app.scr_hensu[299]);
			// the village start (8,8) facing up: the walk after the warp goes up, not down onto the exit (8,10)
			for (int i = 0; i < 200 && app.gamPha != 13; i++) play.Player.Frame();
			play.Player.Wait(60);
			Assert.Equal((19, 8 * 64, 4 * 64), (app.scr_hensu[299], app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]));
		}
	}
}
