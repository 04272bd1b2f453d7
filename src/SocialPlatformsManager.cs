/*
 * Wraps Unity's Social API, backed by Google Play Games, for sign-in, three score leaderboards and
 * achievements. A PlayerPrefs flag records a successful sign-in: Start signs in again only when
 * the flag is set, and each pause writes the current authentication state into it. Reporting
 * methods do nothing unless the user is authenticated. ShowLeaderboard and ShowAchievements sign
 * in first and open their UI only if that succeeds.
 */
using System.Collections.Generic;
using GooglePlayGames;

using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialPlatformsManager : MonoBehaviour
{

	public static SocialPlatformsManager instance;

	[HideInInspector]private string scoreLeaderboardID;
	private string surviveTimeLeaderboardID;
	private string killCountboardID;

	private bool IsAuthenticated {get{return Social.localUser.authenticated; } }

	/// <summary>
	/// Stored as 1 or 0; a missing key reads as false.
	/// </summary>
	public bool isLogedin
	{		
		set	
		{
			PlayerPrefs.SetInt ("Logedin", value == true? 1:0);
		}
		get
		{
			return (PlayerPrefs.GetInt ("Logedin", 0) == 1? true:false);
		}
	}

	// Use this for initialization
	private void Awake()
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

	private void OnApplicationPause(bool paused)
	{
		if (paused) 
		{
			// Saving the live state on pause means a sign-out made outside the game clears the
			// flag for the next launch.
			isLogedin = IsAuthenticated;
		}
	}

	void Start ()
	{
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate ();

		// The IDs are assigned in Start, so reports rely on Start having run.
		scoreLeaderboardID = "YOUR_SCORE_LEADERBOARD_ID";
		surviveTimeLeaderboardID = "YOUR_SURVIVE_TIME_LEADERBOARD_ID";
		killCountboardID = "YOUR_KILL_COUNT_LEADERBOARD_ID";

		if (isLogedin) 
		{
			Authenticate (null);
		}
	}

	public void Authenticate(System.Action<bool> callback = null)
	{
		// When already authenticated, this returns without invoking the callback.
		if (!IsAuthenticated) 
		{
			Social.localUser.Authenticate ((bool success) => 
			{
				if (success) 
				{
					// A failed sign-in leaves the stored flag as it was.
					isLogedin = true;
				} 
				else 
				{
					
				}

				if(callback != null)
				{
					callback(success);
				}
			});
		}
    }

	public void SendHighscore(int score,System.Action<bool> callback = null)
	{
		if (IsAuthenticated) 
		{								
			// The score is sent only while authenticated, and the result is ignored.
			Social.ReportScore(score,scoreLeaderboardID,(bool sended)=>{});			
		}			
	}

	public void SendBestSurviveTime(int surviveTime,System.Action<bool> callback = null)
	{
		if (IsAuthenticated) 
		{								
			Social.ReportScore(surviveTime,surviveTimeLeaderboardID,(bool sended)=>{});			
		}			
	}

	public void SendKillCount(int killCount,System.Action<bool> callback = null)
	{
		if (IsAuthenticated) 
		{								
			Social.ReportScore(killCount,killCountboardID,(bool sended)=>{});			
		}			
	}



	public void ShowLeaderboard( )
	{				
		if (IsAuthenticated) 
		{						
			Social.ShowLeaderboardUI();
		} 
		else 
		{
			Authenticate ((bool authResult) => 
			{
				if(authResult)
				{
					// After a late sign-in, pushes the saved best values before the leaderboard
					// opens.
					SendDatasToStore();
					Social.ShowLeaderboardUI();
				}
			});
		}
	}

	public void ShowAchievements()
	{
		if (IsAuthenticated) 
		{						
			Social.ShowAchievementsUI ();
		} 
		else 
		{			
			Authenticate ((bool auth) => 
			{
				if(auth)
				{
					Social.ShowAchievementsUI ();
				}
			});
		}
	}

	/// <summary>
	/// A progress of 100 marks the achievement complete in the Social API.
	/// </summary>
	public void ReportProgress(string achievemetId , float progress )
	{
		if (IsAuthenticated) 
		{
			Social.ReportProgress (achievemetId, progress, (bool sended) => {
				if(sended)
				{
					Debug.Log("achivement progress : SUCCESS");
				}
				else
				{	
					Debug.Log("achivement progress : FAIL");
				}
			});
		}
	}

	public void SendDatasToStore()
	{
		SendHighscore (SaveManager.Instance.state.bestScore);
		SendBestSurviveTime (SaveManager.Instance.state.bestSurviveTime);
		SendKillCount (SaveManager.Instance.state.bestKill);
	}

	/// <summary>
	/// Completes every achievement whose threshold is at most count. For example, {a:10, b:50} with
	/// count 30 reports only a.
	/// </summary>
	void ReportListedAchievements(Dictionary<string,int> dict , int count)
	{		
		foreach(KeyValuePair<string,int> pair in dict)
		{			
			if(pair.Value<=count)			
			{				
				ReportProgress(pair.Key,100.0f);
			}
		}
	}
}
