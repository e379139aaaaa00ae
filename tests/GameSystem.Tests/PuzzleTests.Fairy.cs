using System.Linq;
using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
	// Cave 24 (place 14): the companion. The one at (4,5) joins the party (%c(CON_PARTY=3)%, member 3
	// in the team's slot 7932) and calls it with %z(0)% (fairy_init on the party's cell, flag 80 on
	// while the party has a member 3 or above). Each step the party starts aims the companion at the
	// cell it leaves (gctrl_gchr_move_add), at the party's speed, so it walks one cell behind; it
	// faces the way of the party's step before (fairy_move_chk's log). The one at (1,5) only says %z(0)%.
	public partial class PuzzleTests
	{
		// Sprites drawn on cell (cx, cy): game 720x480 on the 960x640 screen.
		static int FairyDrawsOn(Play play, int cx, int cy)
		{
			gameSystem.GameLib app = play.App;
			float x = (cx * 64 - app.scr_x) * 4 / 3f, y = (cy * 64 - app.scr_y) * 4 / 3f;
			return play.Player.Screen().Count(l => {
				if (!l.EndsWith(" chr_d_001")) return false;
				float[] xy = l.Split(' ')[1].Split(',').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
				return System.Math.Abs(xy[0] - x) < 1 && System.Math.Abs(xy[1] - y) < 1;
			});
		}

		static bool FairyDrawnOn(Play play, int cx, int cy) => FairyDrawsOn(play, cx, cy) > 0;

		// Into the cave, to (3,5) facing the one at (4,5), talk: the companion joins.
		internal static Play FairyJoin()
		{
			Play play = new Play();
			play.NewGameToCave(24);
			play.HoldTo(KeyCode.RightArrow, 3, 5);
			Assert.Equal(0, play.App.scr_flg[80]);
			play.Player.Key(KeyCode.Return);
			play.WaitFor("いっしょに　いくよ。");
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(30);
			return play;
		}

		static void FairyAt(Play play, int cx, int cy)
		{
			gameSystem.GameLib app = play.App;
			Assert.Equal((cx * 64, cy * 64), (app.fairy_x[0], app.fairy_y[0]));
			Assert.True(FairyDrawnOn(play, cx, cy), play.Screen);
		}

		[Fact]
		public void FairyJoinsOnTalkAndFollowsOneCellBehind()
		{
			Play play = FairyJoin();
			gameSystem.GameLib app = play.App;
			Assert.Equal(1, app.scr_flg[80]);
			Assert.Equal(3, app.scr_hensu[7932]);
			// it appears on the party's cell, then takes each cell the party leaves
			FairyAt(play, 3, 5);
			play.HoldTo(KeyCode.DownArrow, 3, 6);
			FairyAt(play, 3, 5);
			play.HoldTo(KeyCode.DownArrow, 3, 8);
			FairyAt(play, 3, 7);
			Assert.Equal(3, app.fairy_disp_muki[0]);	// facing down, the way it went
			Assert.False(FairyDrawnOn(play, 3, 6));
		}

		// The party turns back, then aside: the companion takes the cell just left each time, so it
		// is behind again and faces the way it went.
		[Fact]
		public void FairyKeepsBehindThePartyWhenItTurns()
		{
			Play play = FairyJoin();
			gameSystem.GameLib app = play.App;
			play.HoldTo(KeyCode.DownArrow, 3, 7);
			FairyAt(play, 3, 6);
			play.HoldTo(KeyCode.UpArrow, 3, 6);
			FairyAt(play, 3, 7);
			Assert.Equal(3, app.fairy_disp_muki[0]);
			play.HoldTo(KeyCode.RightArrow, 4, 6);
			FairyAt(play, 3, 6);
			Assert.Equal(1, app.fairy_disp_muki[0]);
		}

		// %z(0) alone: no member 3 or above in the party (get_party_sub_chr 0), so flag 80 stays off
		// and nothing walks behind the party.
		[Fact]
		public void FairyStaysAwayWithoutAMemberToFollow()
		{
			Play play = new Play();
			play.NewGameToCave(24);
			gameSystem.GameLib app = play.App;
			play.Player.Key(KeyCode.LeftArrow);	// the one at (1,5) blocks the step: the party turns
			play.Player.Wait(10);
			play.Player.Key(KeyCode.Return);
			play.WaitFor("でておいで！");
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(30);
			Assert.Equal(0, app.scr_flg[80]);
			play.HoldTo(KeyCode.DownArrow, 2, 7);
			Assert.False(FairyDrawnOn(play, 2, 6), play.Screen);
		}

		// Through the warp to the village the companion comes along from the party's cell on the new
		// map (the map's start places it as chara_worp does), not from its cell in the cave.
		[Fact]
		public void FairyComesAlongThroughTheWarp()
		{
			Play play = FairyJoin();
			gameSystem.GameLib app = play.App;
			play.HoldTo(KeyCode.DownArrow, 3, 9);
			play.HoldTo(KeyCode.LeftArrow, 2, 9);
			for (int i = 0; i < 6 && app.scr_hensu[299] != 19; i++) {
				play.Player.Key(KeyCode.LeftArrow);
				play.Player.Wait(15);
			}
			for (int i = 0; i < 200 && app.gamPha != 13; i++) play.Player.Frame();
			play.Player.Wait(5);
			Assert.Equal(19, app.scr_hensu[299]);
			Assert.Equal(1, app.scr_flg[80]);
			// the party stands on (8,8), the village's start, before it walks on by itself
			Assert.Equal((8 * 64, 8 * 64), (app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]));
			Assert.Equal((8 * 64, 8 * 64), (app.fairy_x[0], app.fairy_y[0]));
			Assert.Equal(2, FairyDrawsOn(play, 8, 8));	// the party and the companion
		}
	}
}
