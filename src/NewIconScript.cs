/*
 * Shows a "new" badge: the first enable is skipped, the next marks uniqId in PlayerPrefs and stays
 * shown, later enables hide it.
 */
using UnityEngine;

public class NewIconScript : MonoBehaviour {

    public string uniqId;
    bool firstPlay;

	void OnEnable () {
        if (firstPlay)
        {
            if (PlayerPrefs.GetInt(uniqId) == 0)
            {
                PlayerPrefs.SetInt(uniqId, 1);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
        else
        {
            firstPlay = true;
        }
	}

}
