// Stand-in for the Play Games sign-in service: it never connects; Connect raises the failure event.
using System;
using UnityEngine;

public class GooglePlayServices
{
	// The error code passed on a failed connection: the service is missing on this machine.
	const int ServiceMissing = 1;

	static GooglePlayServices singleton;

	public static event Action OnConnectionSuccess;
	public static event Action<int> OnConnectionFailed;

	public static GooglePlayServices getSingleton()
	{
		if (singleton == null)
			singleton = new GooglePlayServices();
		return singleton;
	}

	public bool IsConnected()
	{
		return false;
	}

	// The tag names the caller of the sign-in.
	public void Connect(string tag)
	{
		Debug.Log("GooglePlayServices.Connect(" + tag + "): no service");
		if (OnConnectionFailed != null)
			OnConnectionFailed(ServiceMissing);
	}

	public void SignOut()
	{
	}

	public void DisplayAchievements()
	{
		Debug.Log("GooglePlayServices.DisplayAchievements: not connected");
	}
}
