/*
 * Starts OneSignal with notifications hidden while the app is in focus, and registers two static
 * handlers. The received handler logs the body, the display type and any additional data
 * serialized to JSON, and stores a text in extraMessage. The opened handler only sends an
 * analytics event. Initialize resets extraMessage before init.
 */
using System.Collections.Generic;
using OneSignalPush.MiniJSON;
using UnityEngine;

public class NotificationHandler : MonoBehaviour
{	
	static string extraMessage;	

	public static void Initialize()
	{	
		extraMessage = null;
		OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID","YOUR_GOOGLE_PROJECT_NUMBER").InFocusDisplaying(OneSignal.OSInFocusDisplayOption.None).HandleNotificationReceived(HandleNotificationReceived).HandleNotificationOpened(HandleNotificationOpened).EndInit();		
	}

	static void HandleNotificationReceived(OSNotification notification)
	{
		OSNotificationPayload payload = notification.payload;
		string message = payload.body;		
		print ("GameControllerExample:HandleNotificationReceived: " + message);
		print("displayType: " + notification.displayType);			
		extraMessage = "Notification received with text: " + message;

		Dictionary<string, object> additionalData = payload.additionalData;
		// A null dictionary gets its own log line, so Json.Serialize is given only real data.
		if(additionalData == null)
			Debug.Log("[HandleNotificationReceived] Additional Data == null");
		else
			Debug.Log("[HandleNotificationReceived] message " + message+", additionalData: " + Json.Serialize(additionalData));

	}

	public static void HandleNotificationOpened (OSNotificationOpenedResult result)
	{		
		AnalyticManager.SendEvent ("ApplicationOpenedWithNotification");
	}
}
