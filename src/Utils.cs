/*
 * Singleton that builds Play Store URLs from the app identifier, keeps a session count in
 * PlayerPrefs and opens social pages. The count goes up at Start and on any resume after a pause
 * of 60 s or more, and each change raises OnSessionCountChanged. Most social pages try the app
 * scheme first, wait one second, and then open the web page unless a pause happened meanwhile.
 * OnApplicationPause sets the leftApp flags that record that pause. A per-page flag stops a second
 * tap from starting an overlapping routine.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Utils : MonoBehaviour {

	private static string storePageURL;	
	private static string storePageURLRate;	

	public static string StorePageURL { get{ return storePageURL; } }	
	public static string StorePageURLRate { get{ return storePageURLRate;} }

	private System.DateTime pauseTime;
	bool leftApp;
	/// <summary>
	/// Shared by the Twitter and Instagram routines.
	/// </summary>
	bool leftApp2;

	bool facebookPageOppening;
	bool twitterOppening;
	bool youtubePageOpening;
	bool instagramPageOpening;

	System.Collections.IEnumerator OpenFacebookPageRoutine()
	{
		
		facebookPageOppening = true;
		leftApp = false;
		Application.OpenURL ("fb://page/000000000000000");
		// Real-time wait, so it still ends if timeScale is 0.
		yield return new WaitForSecondsRealtime (1.0f);
		// A pause during the wait means the app link was handled, so the web fallback is skipped.
		if (leftApp)
		{
			leftApp = false; 

		}
		else
		{
			Application.OpenURL ("https://www.facebook.com/examplestudio/");
			

		}
		facebookPageOppening = false;
		yield return null;
	}

	System.Collections.IEnumerator OpenTwitterPageRoutine()
	{
		twitterOppening = true;
		leftApp2 = false;

		Application.OpenURL ("twitter://user?screen_name=ExampleStudio");
		yield return new WaitForSecondsRealtime (1.0f);
		if (leftApp2)
		{
			leftApp2 = false; 

		}
		else
		{
			Application.OpenURL ("https://www.twitter.com/ExampleStudio/");
		}

		twitterOppening = false;
		yield return null;
	}

	System.Collections.IEnumerator OpenYoutubePageRoutine()
	{
		youtubePageOpening = true;
		// Only the web URL is opened; the flag just blocks repeat taps for about a second.
		Application.OpenURL("http://www.youtube.com/examplestudio"); 
		yield return new WaitForSeconds(1f);
		yield return null;
		youtubePageOpening = false;
	}

	System.Collections.IEnumerator OpenInstagramPageRoutine()
	{
		instagramPageOpening = true;
		leftApp2 = false;

		Application.OpenURL(instagramAppURL); 
		// Scaled-time wait, unlike the Facebook and Twitter routines.
		yield return new WaitForSeconds(1f);
		if (leftApp2)
		{
			leftApp2 = false; 

		}
		else
		{
			Application.OpenURL(instagramPageURL);			
		}
		instagramPageOpening = false;
		yield return null;
	}

	string instagramAppURL = "instagram://user?username=example.studio";
	string instagramPageURL = "https://www.instagram.com/example.studio";

	public void OpenFacebookPage()
	{
		if (!facebookPageOppening) 
		{			
			StartCoroutine (OpenFacebookPageRoutine ());
		}
	}
		

	public void OpenTwitterPage()
	{
		if (!twitterOppening)
		{			
			StartCoroutine (OpenTwitterPageRoutine ());
		}
	}

	public void OpenYoutubePage()
	{
		if (!youtubePageOpening) 
		{
			StartCoroutine (OpenYoutubePageRoutine ());
		}
	}

	public void OpenInstagramPage()
	{
		if (!instagramPageOpening) 
		{
			StartCoroutine (OpenInstagramPageRoutine ());
		}
	}

	public static Utils instance;

	public delegate void SessionEvent();
	public static event SessionEvent OnSessionCountChanged;

	void Awake()
	{
		if (instance == null) 
		{
			instance = this;
		} 
		else 
		{
			Destroy (this.gameObject);
		}
	}

	/// <summary>
	/// Resumes that arrive before Start do not count as sessions.
	/// </summary>
	bool started;

	// Use this for initialization
	void Start () 
	{   
		storePageURL = "http://play.google.com/store/apps/details?id=" + Application.identifier;		
		storePageURLRate = "market://details?id=" + Application.identifier;		
		started = true;



		SessionCount++;
	}

	public int SessionCount
	{
		// The value is stored before the event fires, so handlers that read SessionCount see the
		// new value.
		private set
		{ 
			PlayerPrefs.SetInt ("AppSessionCount", value);
			if (OnSessionCountChanged != null)
			{
				OnSessionCountChanged.Invoke ();
			}
		} 
		get 
		{ 			
			return PlayerPrefs.GetInt ("AppSessionCount", 0);
		 }
	}

	private void OnApplicationPause(bool paused)
	{
		if (paused) 
		{			
			// Local time is recorded, and the leftApp flags tell any running page routine that the
			// app was left.
			pauseTime = System.DateTime.Now;
			leftApp = true;
			leftApp2 = true;
		} 
		else if(started)
		{									
			// Measures the time away: a 90 s pause adds a session, while a 30 s pause adds none.
			if ((System.DateTime.Now- pauseTime).TotalSeconds>=60.0) 
			{
				SessionCount+=1;
			}
		}
	}
}
