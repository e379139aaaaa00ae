// Stands in for the native platform plug-in "Binding" (storage paths, package and device names,
// version string, and the point-billing service). Storage paths name a real writable folder of
// this machine; billing answers unpaid: a buy ends cancelled with 0 points and nothing is owned.
// Only a test's own call may set another answer (the public static fields below). Each billing
// request is written to standard error.
using System;
using System.Collections.Generic;
using System.IO;

public class Binding {
	// folders the game writes its files to; each ends with a separator, as the game appends names
	public static string mem_path = save_dir();
	public static string sdcard_path = save_dir();
	public static string package_name = "local.game";

	// billing answers; a test may set these before it runs a purchase
	public static int point_add = 0;		// points a finished buy or check adds
	public static int dialog_result = -1;	// -1: the purchase dialog is closed (cancelled)
	public static bool owns_items = false;	// true: every billing item counts as bought

	// what the game asked of the billing service
	public static int point_max;
	public static int user_point;
	public static int buy_cnt;
	public static int chk_cnt;
	public static bool billing_open;

	static string save_dir() {
		string dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
		if (string.IsNullOrEmpty(dir)) {
			dir = Path.Combine(Directory.GetCurrentDirectory(), "savedata");
		}
		return dir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? dir : dir + Path.DirectorySeparatorChar;
	}

	public static void exe_plugin_init() {
		mem_path = save_dir();
		sdcard_path = mem_path;
	}
	public static void exe_plugin_end() { }
	public static string model_name_get() { return Environment.OSVersion.Platform.ToString(); }
	public static string ver_str_get() { return "1.0.0"; }

	// Anti-copy: the store that installed the game vouches for it. Nothing vouches for this
	// install, so the answer is always false.
	public static bool install_chk() { return false; }

	static void req(string what) { Console.Error.WriteLine("billing: " + what); }
	public static void priritec_plugin_init() { billing_open = true; req("open"); }
	public static void priritec_plugin_end() { billing_open = false; req("close"); }
	public static void priritec_point_max_set(int max) { point_max = max; req("point max " + max); }
	public static void priritec_point_buy() { buy_cnt++; req("buy points (unpaid)"); }
	public static void priritec_point_chk() { chk_cnt++; req("check points"); }
	// -1 once the dialog has closed; the stand-in has no dialog to keep open
	public static int priritec_point_dialog() { return dialog_result; }
	// points added by the last buy or check
	public static int user_priritec_point_add_get() {
		int n = point_add;
		point_add = 0;
		return n;
	}
	public static void user_priritec_point_update(int point) { user_point = point; req("points " + point); }
	public static bool priritec_buy_item_chk(string item_id) { return owns_items; }
}
