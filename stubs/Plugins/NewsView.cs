// Stands in for the native web view the title shows its news page in. It shows nothing: it keeps
// the page asked for, whether it is open, and how often it was opened, and writes each request to
// standard error.
public class NewsView {
	public static string url;
	public static bool visible;
	public static int open_cnt;

	public static void open(string page) { url = page; visible = true; open_cnt++; System.Console.Error.WriteLine("news: open " + page); }
	public static void close() { visible = false; System.Console.Error.WriteLine("news: close"); }
}
