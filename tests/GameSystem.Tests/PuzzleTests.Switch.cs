using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
	// Cave 22 (place 12): the floor switch at (6,6) is two characters on one cell, image 121 (off,
	// while flag 212 is 0) and image 122 (on, while it is 1); stepping on either runs its event,
	// which sets or clears the flag. The door at (7,3), the only way to the upper room, stands
	// while the flag is 0.
	public partial class PuzzleTests
	{
		const int SwitchFlag = 212;

		[Fact]
		public void SwitchSteppedOnOpensTheDoorToTheUpperRoom()
		{
			Play play = new Play();
			play.NewGameToCave(22);
			play.HoldTo(KeyCode.RightArrow, 6, 5);
			play.HoldTo(KeyCode.DownArrow, 6, 6);
			play.Player.Wait(10);
			Assert.Equal(1, play.App.scr_flg[SwitchFlag]);
			play.HoldTo(KeyCode.RightArrow, 7, 6);
			play.HoldTo(KeyCode.UpArrow, 7, 2);
		}

		[Fact]
		public void SwitchNotSteppedOnTheDoorBlocksTheWay()
		{
			Play play = new Play();
			play.NewGameToCave(22);
			play.HoldTo(KeyCode.RightArrow, 7, 5);
			play.HoldTo(KeyCode.UpArrow, 7, 4);
			play.Player.Held.Add(KeyCode.UpArrow);
			play.Player.Wait(60);
			play.Player.Held.Remove(KeyCode.UpArrow);
			play.Player.Wait(10);
			Assert.Equal((7 * 64, 4 * 64), (play.App.gchr_x[play.App.plyIdx], play.App.gchr_y[play.App.plyIdx]));
			Assert.Equal(0, play.App.scr_flg[SwitchFlag]);
		}

		// The switch is two cells wide. The step onto its second cell meets the "on" switch that took
		// the "off" one's place: as the same switch (swt_on_off_chr_chk) it is not a new step. A step
		// back on after leaving it turns it off, and the door stands again.
		[Fact]
		public void SwitchStaysOnAcrossItAndTurnsOffOnTheNextStep()
		{
			Play play = new Play();
			play.NewGameToCave(22);
			play.HoldTo(KeyCode.RightArrow, 6, 5);
			play.HoldTo(KeyCode.DownArrow, 6, 6);
			play.HoldTo(KeyCode.RightArrow, 7, 6);
			play.Player.Wait(10);
			Assert.Equal(1, play.App.scr_flg[SwitchFlag]);
			play.HoldTo(KeyCode.RightArrow, 8, 6);
			play.HoldTo(KeyCode.LeftArrow, 7, 6);
			play.Player.Wait(10);
			Assert.Equal(0, play.App.scr_flg[SwitchFlag]);
			play.Player.Held.Add(KeyCode.UpArrow);
			play.Player.Wait(90);
			play.Player.Held.Remove(KeyCode.UpArrow);
			play.Player.Wait(10);
			Assert.Equal((7 * 64, 4 * 64), (play.App.gchr_x[play.App.plyIdx], play.App.gchr_y[play.App.plyIdx]));
		}
	}
}
