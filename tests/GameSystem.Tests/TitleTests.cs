using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
	// Boot, title, settings, help, the title's links, exit dialog, suspend/resume.
	public class TitleTests
	{
		static gameSystem Game(Play p) => (gameSystem)p.Player.Game;
		static gameSystem.GameLib App(Play p) => Game(p).gameLibWork;
		static object Shared(Play p) => typeof(gameSystem).GetField("shared_data", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game(p));
		static void SetCrack(Play p, int v)
		{
			object s = Shared(p);
			s.GetType().GetField("crack_flg").SetValue(s, v);
		}
		// Taps a title entry twice (the first tap highlights it); x,y in screen pixels.
		static void Choose(Play p, int x, int y)
		{
			p.Player.Touch(x, y);
			p.Player.Wait(3);
			p.Player.Touch(x, y);
			p.Player.Wait(30);
		}
		// A key press and a few frames, as a player types.
		static void Press(Play p, KeyCode k)
		{
			p.Player.Key(k);
			p.Player.Wait(3);
		}
		static Play Start(string dir = null) => new Play(dir);
		static Play Title()
		{
			Play p = Start();
			p.ToTitle();
			p.Player.Wait(10);
			return p;
		}

		[Fact]
		public void BootCreatesTheSystemSaveAndKeepsTheConsent()
		{
			Play p = Title();
			Assert.True(File.Exists(Path.Combine(p.SaveDir, "savedata0")));
			Assert.Equal(1, App(p).sys_save[gameSystem.KEY_DIR_MOVE]);
			Assert.Equal(1, App(p).sys_save[gameSystem.KEY_DIR_SHARP]);
			Assert.True(Analytics.enabled);
			// the next start reads it: no consent question, straight to the logo and the title
			Play q = Start(p.SaveDir);
			q.Player.Wait(60);
			Assert.NotEqual(79, (int)App(q).gamPha);
			Assert.NotEqual(111, (int)App(q).gamPha);
			Assert.Equal(1, App(q).sys_save[gameSystem.KEY_DIR_SHARP]);
			q.Player.Wait(90);
			q.Player.Key(KeyCode.Return);
			q.Player.Key(KeyCode.Return);
			q.WaitFor("はじめから");
		}

		[Fact]
		public void BootErrorShowsTheErrorScreen()
		{
			Play p = Start("/dev/null/sub");
			p.WaitFor("ERROR 1", 60);
			Assert.False(p.Shows("しょうかい"));
		}

		[Fact]
		public void TitleMenuKeysAndTouch()
		{
			Play p = Title();
			gameSystem.GameLib a = App(p);
			Assert.Equal(0, (int)a.selNum);
			p.Player.Key(KeyCode.RightArrow);
			p.Player.Wait(3);
			Assert.Equal(2, (int)a.selNum);
			p.Player.Key(KeyCode.DownArrow);
			p.Player.Wait(3);
			Assert.Equal(3, (int)a.selNum);
			p.Player.Key(KeyCode.Return);
			p.WaitFor("ＢＧＭ音量", 60);
		}

		[Fact]
		public void TitleDisablesContinueAndLoadWithoutASave()
		{
			Play p = Title();
			gameSystem.GameLib a = App(p);
			Assert.Equal(0, a.ttlDsp);
			// a tap on つづきから (key 16) or コンティニュー (key 26) does nothing
			Choose(p, 880, 430);
			Choose(p, 150, 430);
			Assert.Equal(7, (int)a.gamPha);
		}

		// Every row of the settings (20 rows, 4 a page) changes with Right and is kept after a
		// restart; the difficulty row is locked on the title; 設定の初期化 (は　い) brings pages 1-4 back.
		[Fact]
		public void SettingsAreKept()
		{
			Play p = Title();
			Choose(p, 600, 530);
			p.WaitFor("ＢＧＭ音量", 60);
			gameSystem g = Game(p);
			sbyte[] old = (sbyte[])App(p).sys_save.Clone();
			for (int i = 0; i < g.opt_dat_idx.Length; i++) {
				Assert.NotEqual("", g.opt_idx_str[g.opt_dat_idx[i]]);
				if (i % 4 == 0) Assert.True(p.Shows((i / 4 + 1).ToString()) && p.Shows("5"));
				Press(p, KeyCode.RightArrow);
				Press(p, KeyCode.DownArrow);
			}
			int[] words = { 2, 26, 27, 28, 65, 3, 54, 43, 63, 22, 29, 55, 56, 72, 9, 48 };
			sbyte[] set = (sbyte[])App(p).sys_save.Clone();
			foreach (int w in words) Assert.NotEqual(old[w], set[w]);
			Assert.Equal(old[25], set[25]);
			p.Player.Key(KeyCode.Escape);
			p.WaitFor("はじめから", 120);
			Play q = Play.Restart(p.SaveDir);
			foreach (int w in words) Assert.Equal(set[w], App(q).sys_save[w]);
			Choose(q, 600, 530);
			q.WaitFor("ＢＧＭ音量", 60);
			Press(q, KeyCode.UpArrow);	// the last row
			Press(q, KeyCode.Return);
			q.WaitFor("設定を初期化しますか？", 10);
			Press(q, KeyCode.UpArrow);	// は　い
			Press(q, KeyCode.Return);
			foreach (int w in words.Take(13)) Assert.Equal(old[w], App(q).sys_save[w]);
			Assert.Equal(set[72], App(q).sys_save[72]);
		}

		[Fact]
		public void HelpOpensAndReturns()
		{
			Play p = Title();
			Choose(p, 300, 530);
			Assert.Equal(18, (int)App(p).gamPha);
			Assert.False(p.Shows("はじめから"));
			p.Player.Key(KeyCode.Escape);
			p.WaitFor("はじめから", 60);
			Assert.Equal(7, (int)App(p).gamPha);
			Assert.Equal(0, App(p).game_end_flg);
		}

		[Fact]
		public void LinksOpenTheirUrlsAndReturn()
		{
			Play p = Title();
			Application.OpenedURLs.Clear();
			// 攻略／お問い合わせ
			p.Player.Touch(780, 30);
			p.Player.Wait(20);
			Assert.Contains(Application.OpenedURLs, u => u.Contains("support"));
			Assert.Equal(7, (int)App(p).gamPha);
			// the social page (top left image)
			p.Player.Touch(60, 30);
			p.Player.Wait(20);
			Assert.Contains(Application.OpenedURLs, u => u.Contains("facebook"));
			p.Player.Key(KeyCode.Return);
			p.Player.Key(KeyCode.Return);
			p.WaitFor("はじめから", 60);
		}

		[Fact]
		public void ReviewIsHiddenBehindTheCopyCheck()
		{
			Play p = Title();
			Assert.False(p.Shows("レビュー"));
			SetCrack(p, 0);
			p.Player.Wait(2);
			Assert.True(p.Shows("レビュー"));
			Application.OpenedURLs.Clear();
			Choose(p, 820, 530);
			Assert.Equal(81, (int)App(p).gamPha);
			p.Player.Key(KeyCode.Return);
			p.Player.Wait(5);
			p.Player.Key(KeyCode.Return);
			p.Player.Wait(30);
			Assert.Contains(Application.OpenedURLs, u => u.StartsWith("market://"));
			// back through the press screen
			p.Player.Key(KeyCode.Return);
			p.WaitFor("はじめから", 60);
		}

		[Fact]
		public void EscapeOnTheTitleAsksAndYesQuits()
		{
			Play p = Title();
			Press(p, KeyCode.RightArrow);
			Press(p, KeyCode.DownArrow);	// せってい
			p.Player.Key(KeyCode.Escape);
			p.WaitFor("ゲームを終了しますか？", 20);
			// いいえ closes the dialog and returns to the title, the cursor still on せってい
			p.Player.Key(KeyCode.Return);
			p.Player.Wait(10);
			Assert.Equal(0, (int)App(p).game_end_flg);
			Assert.True(p.Shows("はじめから"));
			Assert.Equal(3, (int)App(p).selNum);
			Press(p, KeyCode.Return);
			p.WaitFor("ＢＧＭ音量", 60);
			p.Player.Key(KeyCode.Escape);
			p.WaitFor("はじめから", 120);
			p.Player.Wait(10);
			p.Player.Key(KeyCode.Escape);
			p.WaitFor("ゲームを終了しますか？", 20);
			p.Player.Key(KeyCode.UpArrow);
			p.Player.Wait(3);
			p.Player.Key(KeyCode.Return);
			p.Player.Wait(3);
			Assert.True(Application.QuitRequested);
		}

		[Fact]
		public void PadScreenMovesAndKeepsThePad()
		{
			Play p = Title();
			Choose(p, 600, 530);
			p.WaitFor("ＢＧＭ音量", 60);
			// entry 5 opens the pad position screen
			for (int i = 0; i < 5; i++) Press(p, KeyCode.DownArrow);
			Press(p, KeyCode.Return);
			p.WaitFor("操作パッド", 20);
			// Left takes the pad, held Up moves it, Escape lets go, けっていする keeps it
			Press(p, KeyCode.LeftArrow);
			p.Player.Key(KeyCode.UpArrow, 5);
			p.Player.Wait(3);
			int y = App(p).genCnt;
			Assert.True(y < 0);
			Press(p, KeyCode.Escape);
			Press(p, KeyCode.Return);
			Assert.Equal(y, (short)((App(p).sys_save[203] & 255) << 8 | (App(p).sys_save[202] & 255)));
			Press(p, KeyCode.Escape);
			p.WaitFor("はじめから", 60);
			// the next start opens the screen with the pad where it was left
			Play q = Play.Restart(p.SaveDir);
			Choose(q, 600, 530);
			q.WaitFor("ＢＧＭ音量", 60);
			for (int i = 0; i < 5; i++) Press(q, KeyCode.DownArrow);
			Press(q, KeyCode.Return);
			q.WaitFor("操作パッド", 20);
			Assert.Equal(y, App(q).genCnt);
		}

		[Fact]
		public void EachHelpTopicOpensAndScrolls()
		{
			Play p = Title();
			Choose(p, 300, 530);
			// after the taps the first key press only brings back the key cursor
			Press(p, KeyCode.Return);
			string[] topics = { "基本そうさ", "つよさ", "スキル", "種族", "Ｊｏｂ．", "せんとうの説明", "せんとう結果", "その他" };
			for (int t = 0; t < topics.Length; t++)
			{
				Assert.Equal(t, (int)App(p).help_sub_idx);
				Press(p, KeyCode.Return);
				Assert.True(p.Shows(topics[t]));
				Assert.False(p.Shows(topics[(t + 1) % topics.Length]));
				Assert.True(App(p).sys_menu_pha == 1, "topic " + t);
				p.Player.Key(KeyCode.DownArrow, 10);
				p.Player.Wait(3);
				Assert.True(App(p).help_idx_sta > 0);
				// back to the list, then to the next topic (two columns)
				Press(p, KeyCode.Escape);
				Assert.Equal(0, App(p).sys_menu_pha);
				Press(p, t % 2 == 0 ? KeyCode.RightArrow : KeyCode.DownArrow);
				if (t % 2 == 1) Press(p, KeyCode.LeftArrow);
			}
			Press(p, KeyCode.Escape);
			p.WaitFor("はじめから", 60);
		}

		[Fact]
		public void EscapeElsewhereReturnsToTheTitle()
		{
			Play p = Title();
			// はじめから: on the difficulty screen Escape goes back to the title
			Press(p, KeyCode.Return);
			p.WaitFor("難易度選択");
			Press(p, KeyCode.Escape);
			p.WaitFor("はじめから", 30);
			// in the prologue it asks; いいえ stays, はい ends at the press screen of the title
			Press(p, KeyCode.Return);
			p.WaitFor("難易度選択");
			Press(p, KeyCode.Return);
			p.Player.Wait(20);
			Assert.Equal(43, (int)App(p).gamPha);
			Press(p, KeyCode.Escape);
			p.WaitFor("タイトルに戻りますか？", 20);
			Press(p, KeyCode.Return);
			p.Player.Wait(3);
			Assert.False(p.Shows("タイトルに戻りますか？"));
			Assert.Equal(43, (int)App(p).gamPha);
			Press(p, KeyCode.Escape);
			p.WaitFor("タイトルに戻りますか？", 20);
			Press(p, KeyCode.UpArrow);
			Press(p, KeyCode.Return);
			p.Player.Wait(40);
			Assert.Equal(0, (int)App(p).game_end_flg);
			Assert.False(Application.QuitRequested);
			Press(p, KeyCode.Return);
			p.WaitFor("はじめから", 60);
		}

		[Fact]
		public void SuspendLeavesOutThePauseAndDropsHeldKeys()
		{
			Play p = Title();
			gameSystem.GameLib a = App(p);
			long start = a.startGameTime;
			Assert.NotEqual(0, start);
			p.Player.Held.Add(KeyCode.RightArrow);
			p.Player.Wait(3);
			Assert.NotEqual(0, a.joy);
			// ten seconds away with the key held: the first frame back leaves out the pause and
			// clears the keys
			Assert.True(p.Player.Command("pause 10", TextWriter.Null));
			p.Player.Frame();
			Assert.Equal(0, a.suspendTime);
			Assert.InRange(a.startGameTime - start, 9900, 10200);
			Assert.Equal(0, a.joy);
			Assert.Equal(7, (int)a.gamPha);
		}
	}
}
