using System;
using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
	// Ads, analytics, share, trophies, news and vibration, each seen in its stand-in's record.
	public class PlatformTests
	{

		// The plug-in stand-ins keep their records across plays; each test starts from none.
		static void ClearRecords()
		{
			ChartboostMain.requests.Clear();
			ChartboostMain.banner_request_cnt = ChartboostMain.interstitial_request_cnt = ChartboostMain.interstitial_show_cnt = 0;
			ChartboostMain.banner_visible = false;
			Analytics.Sent.Clear();
			GameCenter.achievements.Clear();
			GameCenter.scores.Clear();
			Binding.owns_items = false;
			Binding.user_point = 0;
			NewsView.visible = false;
			NewsView.open_cnt = 0;
			LocalNotification.cancel_cnt = 0;
		}

		// First start to the title; allow answers the analytics question with "allow".
		static void ToTitle(Play play, bool allow)
		{
			if (allow) {
				play.ToTitle();
				return;
			}
			play.WaitFor("しょうかい");
			play.Player.Wait(100);
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(5);
			play.Player.Key(KeyCode.Return);
			play.Player.Wait(30);
			play.Player.Key(KeyCode.DownArrow);
			play.Player.Wait(5);
			play.Player.Key(KeyCode.UpArrow);
			play.Player.Wait(5);
			play.Player.Key(KeyCode.Return);	// 許可しない
			play.Player.Wait(200);
			play.Player.Key(KeyCode.Return);
			play.WaitFor("はじめから");
			Assert.Equal(0, play.App.sys_save[gameSystem.KEY_DIR_SHARP]);
		}

		// From the title: a new game on "ふつう" to the first map (a map load).
		static gameSystem.GameLib NewGame(Play play)
		{
			play.NewGameFromTitle();
			return play.App;
		}

		static string Row(int idx, string label, long val) =>
			string.Join(",", gameSystem.analytics_send_str[idx][0], gameSystem.analytics_send_str[idx][1], label, val);

		// Ads on (sys_save[70]): the map load requests an interstitial, which closes; the banner
		// prepared at start stays hidden. With the ad-removal item bought none is requested.
		[Fact]
		public void MapLoadShowsInterstitialUnlessAdsRemoved()
		{
			ClearRecords();
			Play play = new Play();
			ToTitle(play, true);
			play.App.sys_save[70] = 1;
			NewGame(play);
			Assert.Equal(1, ChartboostMain.interstitial_show_cnt);
			Assert.Equal(0, play.Game.admob_show_interstitial_flg + play.Game.cb_show_interstitial_flg);
			Assert.Contains("HideBanner", ChartboostMain.requests);
			Assert.False(ChartboostMain.banner_visible);

			ClearRecords();
			Binding.owns_items = true;	// the ad-removal item is bought
			play = new Play();
			ToTitle(play, true);
			play.App.sys_save[70] = 1;
			NewGame(play);
			Assert.Equal(0, ChartboostMain.interstitial_show_cnt);
			Binding.owns_items = false;
		}

		// Offline the map load covers the screen instead of asking the ad service; a key ends it.
		[Fact]
		public void OfflineInterstitialIsACoverUntilAKey()
		{
			ClearRecords();
			Play play = new Play();
			ToTitle(play, true);
			play.App.sys_save[70] = 1;
			Application.internetReachability = NetworkReachability.NotReachable;
			gameSystem.GameLib app = play.App;
			play.Player.Key(KeyCode.Return);	// はじめから
			play.WaitFor("難易度選択");
			play.Player.Key(KeyCode.Return);	// ふつう
			for (int i = 0; i < 900 && play.Game.admob_show_interstitial_flg + play.Game.cb_show_interstitial_flg != 9999; i++)
				play.Player.Key(KeyCode.Return, 1);	// through the prologue
			Assert.Equal(9999, play.Game.admob_show_interstitial_flg + play.Game.cb_show_interstitial_flg);
			play.Player.Wait(30);
			Assert.NotEqual(13, app.gamPha);	// the map waits under the cover
			play.Player.Key(KeyCode.Return);
			for (int i = 0; i < 300 && app.gamPha != 13; i++) play.Player.Frame();
			Assert.Equal(13, app.gamPha);
			Assert.Equal(0, ChartboostMain.interstitial_show_cnt);
		}

		// Ads on: the banner is prepared hidden when a battle starts and shown again back on the map.
		[Fact]
		public void BannerHiddenInBattleShownAfter()
		{
			ClearRecords();
			Play play = new Play();
			ToTitle(play, true);
			play.App.sys_save[70] = 1;
			gameSystem.GameLib app = NewGame(play);
			play.WalkToField();
			Assert.Equal(2, ChartboostMain.interstitial_show_cnt);	// one a map load
			ChartboostMain.requests.Clear();
			for (int i = 0; i < 3000 && app.gamPha == 13; i++)
				play.Player.Key((i / 40) % 2 == 0 ? KeyCode.UpArrow : KeyCode.DownArrow, 1);
			for (int i = 0; i < 300 && app.gamPha != 34; i++) play.Player.Frame();
			Assert.Equal(new[] { "RequestBanner 0", "HideBanner" }, ChartboostMain.requests);
			Assert.False(ChartboostMain.banner_visible);
			for (int i = 0; i < 3000 && app.gamPha == 34 && app.btl_pha != 53; i++) {
				if (app.btl_pha == 2 || app.btl_pha == 7) play.Player.Key(KeyCode.Return, 1);
				else play.Player.Frame();
			}
			play.WaitFor("戦闘に勝利した！", 100);
			play.Player.Key(KeyCode.Return);
			for (int i = 0; i < 200 && app.gamPha != 13; i++) play.Player.Frame();
			play.Player.Wait(2);
			Assert.Equal("RequestBanner 0", ChartboostMain.requests[ChartboostMain.requests.Count - 1]);
			Assert.True(ChartboostMain.banner_visible);
		}

		// With consent the version at start and the new game's level are sent with their labels;
		// without consent nothing is sent.
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void AnalyticsSentOnlyWithConsent(bool allow)
		{
			ClearRecords();
			Play play = new Play();
			ToTitle(play, allow);
			NewGame(play);
			if (allow) {
				Assert.Contains(Row(63, "Ver:" + Binding.ver_str_get() + "a", 1), Analytics.Sent);	// send_versionName
				Assert.Contains(Row(85, "normal", 0), Analytics.Sent);	// NEWGAME_Level
			} else {
				Assert.Empty(Analytics.Sent);
			}
		}

		// The menu's tweet button opens the tweet page; the first tweet of the day adds 10 points,
		// a second one the same day none.
		[Fact]
		public void TweetOpensLinkAndDailyPointsOnce()
		{
			ClearRecords();
			Play play = new Play();
			ToTitle(play, true);
			NewGame(play);
			play.Player.Key(KeyCode.Y); play.Player.Wait(10);	// menu
			play.Player.Key(KeyCode.DownArrow); play.Player.Wait(5);
			play.Player.Key(KeyCode.DownArrow); play.Player.Wait(5);	// ツイートする
			for (int n = 1; n <= 2; n++) {
				play.Player.Key(KeyCode.Return); play.Player.Wait(10);
				Assert.True(play.Shows("つぶやく"));
				play.Player.Key(KeyCode.UpArrow); play.Player.Wait(5);		// つぶやく
				play.Player.Key(KeyCode.Return); play.Player.Wait(10);
				Assert.Equal(n, Application.OpenedURLs.Count);
				Assert.StartsWith("https://twitter.com/intent/tweet?", Application.OpenedURLs[n - 1]);
				Assert.Equal(10, Binding.user_point);
			}
			// the share screen and the tweet are reported (consent given)
			Assert.Contains(Row(92, "menu", 1), Analytics.Sent);
			Assert.Contains(Row(93, "menu_tweet_button", 1), Analytics.Sent);
		}

		// The village man at cell (1,6) says "The ground shakes.%V10": ten frames of vibration,
		// once for the message; with the vibration option (sys_save[3]) on 使用しない, none.
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ScriptMessageVibratesForItsTime(bool on)
		{
			ClearRecords();
			Play play = new Play();
			ToTitle(play, true);
			gameSystem.GameLib app = NewGame(play);
			Assert.Equal(1, app.sys_save[3]);	// on from the first start
			if (!on) app.sys_save[3] = 0;
			play.Player.Touch((1 * 64 + 32 - app.scr_x) * 960f / 720f, (6 * 64 + 32 - app.scr_y) * 640f / 480f);
			play.Player.Wait(150);
			Func<bool> said = () => play.Player.Screen().Exists(l => l.EndsWith("\"じめんが　ゆれた。\""));
			for (int i = 0; i < 3 && !said(); i++) {
				play.Player.Key(KeyCode.Return);
				play.Player.Wait(40);
			}
			Assert.True(said(), play.Screen);
			play.Player.Wait(20);
			Assert.Equal(on ? 10 : 0, Handheld.Vibrations);
		}

		// The menu's ショップ tile (behind the copy check: a genuine install) opens the DRP shop,
		// which is reported as shown from the menu with consent; without consent nothing is sent.
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ShopShownSentOnlyWithConsent(bool allow)
		{
			ClearRecords();
			Play play = new Play();
			ToTitle(play, allow);
			NewGame(play);
			object sd = typeof(gameSystem).GetField("shared_data", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(play.Game);
			sd.GetType().GetField("crack_flg").SetValue(sd, 0);
			Analytics.Sent.Clear();
			play.Player.Key(KeyCode.Y); play.Player.Wait(10);	// menu
			play.Player.Key(KeyCode.DownArrow); play.Player.Wait(3);
			for (int i = 0; i < 4; i++) { play.Player.Key(KeyCode.RightArrow); play.Player.Wait(3); }
			play.Player.Key(KeyCode.Return); play.Player.Wait(10);	// ショップ
			play.WaitFor("ＤＲＰショップ", 10);
			if (allow) Assert.Equal(new[] { Row(61, "menu", 1) }, Analytics.Sent);
			else Assert.Empty(Analytics.Sent);
		}


		// The village man at (1,6) sets the script trophy (variables 3996 = group 0, 3997 = no 5)
		// each time he is talked to; the achievements service keeps it once.
		[Fact]
		public void ScriptTrophyIsReportedOnce()
		{
			ClearRecords();
			Play play = new Play();
			ToTitle(play, true);
			gameSystem.GameLib app = NewGame(play);
			// up two steps through the gap at (8,5), left until he blocks the way
			play.HoldTo(KeyCode.UpArrow, 8, 6);
			play.HoldTo(KeyCode.LeftArrow, 2, 6);
			Func<bool> said = () => play.Player.Screen().Exists(l => l.Contains("じめんが　ゆれた。"));
			for (int n = 0; n < 2; n++) {
				play.Player.Key(KeyCode.Return);
				for (int i = 0; i < 60 && !said(); i++) play.Player.Frame();
				Assert.True(said(), play.Screen);
				Assert.Equal(new[] { "0,5" }, GameCenter.achievements);
				play.Player.Key(KeyCode.Return);
				play.Player.Wait(30);
				Assert.False(said());
			}
		}

		// A critical hit vibrates for the 3 frames vib_time_set is given. The random state is fixed
		// so that the first battle on the field has exactly one critical hit.
		[Fact]
		public void CriticalHitVibratesThreeFrames()
		{
			ClearRecords();
			Play play = new Play();
			ToTitle(play, true);
			gameSystem.GameLib app = NewGame(play);
			play.WalkToField();
			app.srnd_x[0] = 246913578; app.srnd_y[0] = 362436069; app.srnd_z[0] = 521288629; app.srnd_w[0] = 88675123;
			for (int i = 0; i < 3000 && app.gamPha == 13; i++)
				play.Player.Key((i / 40) % 2 == 0 ? KeyCode.UpArrow : KeyCode.DownArrow, 1);
			for (int i = 0; i < 300 && app.gamPha != 34; i++) play.Player.Frame();
			Assert.Equal(0, Handheld.Vibrations);
			int start = -1, last = -1;
			for (int i = 0; i < 3000 && app.gamPha == 34 && app.btl_pha != 53; i++) {
				int n = Handheld.Vibrations;
				if (app.btl_pha == 2 || app.btl_pha == 7) play.Player.Key(KeyCode.Return, 1);
				else play.Player.Frame();
				if (Handheld.Vibrations > n) { if (start < 0) start = i; last = i; }
			}
			Assert.Equal(3, Handheld.Vibrations);
			Assert.Equal(2, last - start);	// one a frame, three frames in a row
		}

		// The news page opens over the title menu and closes when the game starts; the reminders
		// of the last play are cleared once at start. Offline no page opens.
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void NewsOnTitleAndRemindersCleared(bool online)
		{
			ClearRecords();
			Play play = new Play();
			if (!online) Application.internetReachability = NetworkReachability.NotReachable;
			ToTitle(play, true);
			play.Player.Wait(10);
			Assert.Equal(online, NewsView.visible);
			Assert.Equal(online ? 1 : 0, NewsView.open_cnt);
			Assert.Equal(1, LocalNotification.cancel_cnt);
			NewGame(play);
			Assert.False(NewsView.visible);
			Assert.Equal(online ? 1 : 0, NewsView.open_cnt);
			Assert.Equal(1, LocalNotification.cancel_cnt);
		}
	}
}
