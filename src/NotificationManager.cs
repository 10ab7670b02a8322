/*
 * Schedules and clears device notifications by calling static methods on a Java class through
 * Unity's Android bridge; Create picks a localized message per kind and sends it with a shared
 * title and a delay in seconds.
 */
using UnityEngine;
using SmartLocalization;

public static class NotificationManager
{
	/// <summary>
	/// Equals 86400 seconds, one day.
	/// </summary>
	public static int TIME_COMEBACK = 60 * 60 * 24;

	public enum Type : int
	{
		LivesRefill					= 1,
		ComeBackToGame				= 2,
		PizzaReward					= 3
	}

	public static void Create(Type type, int secondsSinceNow)
	{
		// Every kind uses this same lives title key.
		string title = LanguageManager.Instance.GetTextValue("Notifications.Lives.Title");
		// A value outside the three cases keeps this empty message.
		string message = string.Empty;

		switch(type)
		{
		case Type.ComeBackToGame:
			message = LanguageManager.Instance.GetTextValue("Notifications.Comeback.Message");
			break;

		case Type.LivesRefill:
			message = LanguageManager.Instance.GetTextValue("Notifications.Lives.Message");
			break;

		case Type.PizzaReward:
			message = LanguageManager.Instance.GetTextValue("Notifications.Pizzeria");
			break;
		}

		using AndroidJavaClass UnityBridge = new AndroidJavaClass("com.melvifen.pizzaninjastory.UnityBridge");
		// The kind goes across as its integer, so PizzaReward sends 3.
		UnityBridge.CallStatic("createNotification", (int)type, title, message, secondsSinceNow);
	}

	public static void DestroyAll()
	{
		using AndroidJavaClass UnityBridge = new AndroidJavaClass("com.melvifen.pizzaninjastory.UnityBridge");
		UnityBridge.CallStatic("destroyAllNotifications");
	}
}
