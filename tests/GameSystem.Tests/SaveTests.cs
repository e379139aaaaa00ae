using System.IO;
using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
	public class SaveTests
	{
		// Taps twice (the first tap highlights); x,y in screen pixels.
		static void Choose(Play play, int x, int y)
		{
			play.Player.Touch(x, y);
			play.Player.Wait(5);
			play.Player.Touch(x, y);
			play.Player.Wait(30);
		}

		[Fact]
		public void SaveToASlotAndLoadItFromTheTitle()
		{
			Play play = new Play();
			play.NewGame();
			play.Player.Key(KeyCode.RightArrow);
			play.Player.Wait(10);
			int x = play.App.gchr_x[play.App.plyIdx], y = play.App.gchr_y[play.App.plyIdx];
			// menu, system, save, slot 1, yes
			play.Player.Key(KeyCode.Menu);
			play.Player.Wait(30);
			Choose(play, 620, 285);
			Choose(play, 150, 245);
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(10);
			play.Player.Key(KeyCode.Return);
			play.WaitFor("データ．１にセーブしますか？", 30);
			Choose(play, 560, 340);
			play.WaitFor("データ．１にセーブしました｡", 60);
			Assert.Equal(18000, new FileInfo(Path.Combine(play.SaveDir, "savedata2")).Length);

			// the title's load entry, slot 1, yes: back on the map where it was saved
			Play again = Play.Restart(play.SaveDir);
			Choose(again, 760, 425);
			again.WaitFor("ロードをする", 30);
			again.Player.Key(KeyCode.Return);
			again.Player.Wait(10);
			again.Player.Key(KeyCode.Return);
			again.WaitFor("データ．１をロードしますか？", 30);
			Choose(again, 560, 340);
			for (int i = 0; i < 300 && again.App.gamPha != 13; i++) again.Player.Frame();
			Assert.Equal(13, again.App.gamPha);
			Assert.Equal(19, again.App.scr_hensu[299]);
			Assert.Equal((x, y), (again.App.gchr_x[again.App.plyIdx], again.App.gchr_y[again.App.plyIdx]));
		}

		[Fact]
		public void ContinueLoadsTheQuickSave()
		{
			Play play = new Play();
			play.NewGame();
			Assert.True(File.Exists(Path.Combine(play.SaveDir, "savedata5")));
			Play again = Play.Restart(play.SaveDir);
			Choose(again, 50, 425);
			for (int i = 0; i < 300 && again.App.gamPha != 13; i++) again.Player.Frame();
			Assert.Equal(13, again.App.gamPha);
			Assert.Equal(19, again.App.scr_hensu[299]);
		}


		[Fact]
		public void EndingRunsTheCreditsAndMakesTheClearSave()
		{
			Play play = new Play();
			play.NewGame();
			// the ending man of the village (1,9): down a step, left until he blocks the way, talk;
			// his script sets the ending request
			play.HoldTo(KeyCode.DownArrow, 8, 9);
			play.HoldTo(KeyCode.LeftArrow, 2, 9);
			play.Player.Key(KeyCode.Return);
			for (int i = 0; i < 60 && play.App.scr_hensu[6] != 10; i++) play.Player.Frame();
			Assert.Equal(10, play.App.scr_hensu[6]);
			// the credits scroll (faster with Return held)
			play.Player.Held.Add(KeyCode.Return);
			for (int i = 0; i < 10000 && play.App.gamPha != 44; i++) play.Player.Frame();
			play.Player.Held.Remove(KeyCode.Return);
			Assert.Equal(44, play.App.gamPha);
			play.WaitFor("クリアデータをセーブすると「◆」マークがつきます。", 30);
			play.Player.Key(KeyCode.Return);
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(10);
			Assert.Equal(1, play.App.clr_save_flg);
			Assert.Equal(1, play.App.sys_save[gameSystem.KEY_DIR_5]);
			// the clear save goes to a slot, then the title
			play.WaitFor("セーブをする", 30);
			for (int i = 0; i < 4 && !play.Shows("データ．１にセーブしますか？"); i++)
			{
				play.Player.Key(KeyCode.Return);
				play.Player.Wait(10);
			}
			play.WaitFor("データ．１にセーブしますか？", 30);
			Choose(play, 560, 340);
			play.WaitFor("データ．１にセーブしました｡", 60);
			Assert.True(play.Shows("◆"));
			// back asks to return to the title (the first back after the message only closes
			// it); yes, then the press screen
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(10);
			play.Player.Key(KeyCode.Escape);
			play.Player.Wait(10);
			play.Player.Key(KeyCode.Escape);
			play.Player.Wait(10);
			Assert.Equal(1, play.App.genCnt);
			play.Player.Key(KeyCode.UpArrow);
			play.Player.Wait(5);
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(60);
			play.Player.Key(KeyCode.Return);
			play.WaitFor("はじめから", 300);
		}
	}
}
