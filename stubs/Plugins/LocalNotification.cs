// Stands in for the platform's local notifications (the reminders shown while the game is
// closed). None are shown here; the count says how often the game cleared them, and each clear
// is written to standard error.
public class LocalNotification {
	public static int cancel_cnt;

	public static void cancel_all() { cancel_cnt++; System.Console.Error.WriteLine("notifications: cancel all"); }
}
