// Stands in for the platform's local notifications (the reminders shown while the game is
// closed). None are shown here; the count says how often the game cleared them.
public class LocalNotification {
	public static int cancel_cnt;

	public static void cancel_all() { cancel_cnt++; }
}
