// Stands in for the ad service plug-in "ChartboostMain" (banner and interstitial ads). It shows
// nothing: it records what was asked (and writes it to standard error) and reports every
// interstitial as closed.
using System.Collections.Generic;

public class ChartboostMain {
	static ChartboostMain instance;

	// what the game asked for, in order
	public static List<string> requests = new List<string>();
	public static int banner_request_cnt;
	public static int interstitial_request_cnt;
	public static int interstitial_show_cnt;
	public static bool banner_visible;

	static void req(string what) {
		requests.Add(what);
		System.Console.Error.WriteLine("ads: " + what);
	}

	public static ChartboostMain GetInstance() {
		if (instance == null) {
			instance = new ChartboostMain();
		}
		return instance;
	}

	public void RequestBanner(int pos) { req("RequestBanner " + pos); banner_request_cnt++; banner_visible = true; }
	public void HideBanner() { req("HideBanner"); banner_visible = false; }
	public void RequestInterstitial() { req("RequestInterstitial"); interstitial_request_cnt++; }
	public void cb_cache_interstitial() { req("cb_cache_interstitial"); interstitial_request_cnt++; }
	public void ShowReqInterstitial() { req("ShowReqInterstitial"); interstitial_show_cnt++; }
	public void ShowInterstitial() { req("ShowInterstitial"); interstitial_show_cnt++; }
	public void cb_show_interstitial() { req("cb_show_interstitial"); interstitial_show_cnt++; }
	// 1 while an interstitial is open; none ever is
	public int get_ad_interstitial_stat() { return 0; }
	public int get_cb_interstitial_stat() { return 0; }
}
