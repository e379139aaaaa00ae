// Stands in for the analytics service the game reports events to. It sends nothing: each event
// is kept as "category,action,label,value" in Sent and written to standard error.
using System.Collections.Generic;

public class Analytics {
	public static List<string> Sent = new List<string>();
	public static bool enabled;

	public static void send(string category, string action, string label, long value) {
		Sent.Add(category + "," + action + "," + label + "," + value);
		System.Console.Error.WriteLine("analytics: " + Sent[Sent.Count - 1]);
	}
}
