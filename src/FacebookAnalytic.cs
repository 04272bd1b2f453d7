/*
 * Initializes the Facebook SDK at Awake and again on each resume if it is not ready yet. Once it
 * is ready, it reports app activation and asks for app links, sending an analytics event when a
 * link URL comes back. initCalled stops a second FB.Init from starting while one is still pending,
 * and the init callback clears it.
 */
using System.Collections.Generic;
using UnityEngine;

using Facebook.Unity;

public class FacebookAnalytic : MonoBehaviour {

	bool initCalled;

	private void Awake()
	{
		
		if (FB.IsInitialized) 
		{
			ActivateFacebook ();
		} 
		else 
		{
			initCalled = true;
			FB.Init (() =>
			{
				ActivateFacebook ();
				initCalled = false;
			});
		}
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus) 
		{
			if (FB.IsInitialized) 
			{
				ActivateFacebook ();
			} 
			else if(!initCalled)
			{
				initCalled = true;
				FB.Init (() =>
				{
					ActivateFacebook ();
					initCalled = false;
				});
			}
		}
	}

	void ActivateFacebook()
	{
		FB.ActivateApp ();

		FB.GetAppLink (GetAppLinkCallback);
		FB.Mobile.FetchDeferredAppLinkData (DeepLinkCallback);
	}

	/// <summary>
	/// Hands the event, its optional sum value and its parameters straight to FB.LogAppEvent.
	/// </summary>
	public void LogEvent(string eventName, float? valToSum = null, Dictionary<string, object> parameters = null)
	{
		FB.LogAppEvent (eventName, valToSum, parameters);
	}

	private void DeepLinkCallback(IAppLinkResult result)
	{
		if (!string.IsNullOrEmpty (result.Url)) 
		{
			AnalyticManager.SendEvent ("FromDeepLink");
		}
	}

	private void GetAppLinkCallback(IAppLinkResult result)
	{
		if (!string.IsNullOrEmpty (result.Url)) 
		{
			AnalyticManager.SendEvent ("GetLinkCallback");
		}
	}

}
