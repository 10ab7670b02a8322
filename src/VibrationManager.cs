/*
 * Forwards vibration requests to static methods of a Java bridge class through Unity's Android
 * interop, creating and disposing the class handle on each call.
 */
using UnityEngine;

public static class VibrationManager {

	public static void Vibrate(long millis) {
		using AndroidJavaClass jc = new AndroidJavaClass("com.melvifen.pizzaninjastory.UnityBridge");
		jc.CallStatic("vibrate", millis);
	}

	public static void VibratePattern(long[] pattern) {
		using AndroidJavaClass jc = new AndroidJavaClass("com.melvifen.pizzaninjastory.UnityBridge");
		jc.CallStatic("vibratePattern", pattern);
	}
}
