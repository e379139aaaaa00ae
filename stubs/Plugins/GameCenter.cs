// Stands in for the platform's achievements service (game center). Nobody signs in here; what
// the game reports is kept in the lists below and written to standard error. An achievement is
// kept once, as the service does.
using System.Collections.Generic;

public class GameCenter {
	public static bool authenticated;
	public static int sign_in_cnt;
	public static List<string> achievements = new List<string>();	// "group,no"
	public static List<string> scores = new List<string>();			// "counter,value"

	public static void sign_in() { sign_in_cnt++; authenticated = false; System.Console.Error.WriteLine("game center: sign in"); }
	public static void report_achievement(int group, int no) {
		System.Console.Error.WriteLine("game center: achievement " + group + "," + no);
		if (!achievements.Contains(group + "," + no)) achievements.Add(group + "," + no);
	}
	public static void report_score(int counter, long value) {
		scores.Add(counter + "," + value);
		System.Console.Error.WriteLine("game center: score " + counter + "," + value);
	}
}
