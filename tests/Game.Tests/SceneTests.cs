/*
 * Checks two whole-app behaviours through Play. The first is a fresh start on the main menu with
 * 27 distinct rivals that move. The second is a save written encrypted to PlayerPrefs and read
 * back on a second start over the same data folder. Each test owns its Play, and disposing it
 * fails the test if the game logged any error.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneTests
{
    [Fact]
    public void ANewStartShowsTheMainMenuWith27NamedRivalsThatMove()
    {
        using Play play = new Play();
        play.Do("wait 1.5");
        // Show returns the host's text dump of the scene; carriage returns are stripped so the
        // screen line matches with either kind of newline.
        string shown = play.Host.Show();
        Assert.Contains("screens: mainScene\n", shown.Replace("\r", ""));
        var rivals = play.Game.ninjas.Where(n => n != play.Player).ToList();
        Assert.Equal(27, rivals.Count(n => n.gameObject.activeSelf));
        Assert.Equal(27, rivals.Select(n => n.ninjaName).Distinct().Count());
        Assert.Contains("rivals in play: 27, 27 names", shown);
        // Positions are kept by index, so each rival is compared with itself three seconds later;
        // requiring more than 20 of 27 to move over one unit lets a few stay near where they were.
        Vector3[] before = rivals.Select(n => n.transform.position).ToArray();
        play.Do("wait 3");
        Assert.True(rivals.Where((n, i) => Vector3.Distance(n.transform.position, before[i]) > 1f).Count() > 20);
    }

    [Fact]
    public void TheSaveIsEncryptedInPlayerPrefsAndASecondStartLoadsIt()
    {
        using Play play = new Play();
        SaveManager.Instance.SetBestScore(1234);
        SaveManager.Instance.SetEquippedSkinName("curl");
        SaveManager.Instance.SetSkinStatus("curl", false);
        // The stored string must not show the type name in plain text, yet Helper.Decrypt turns it
        // back into XML that holds the best score.
        string stored = PlayerPrefs.GetString("save");
        Assert.DoesNotContain("SaveState", stored);
        Assert.Contains("<bestScore>1234</bestScore>", Helper.Decrypt(stored));

        // Restart builds a new Host on the same data folder, so these values come from the loaded
        // save: curl is unlocked as set, and spike is still locked.
        play.Restart();
        Assert.Equal(1234, play.Save.bestScore);
        Assert.Equal("curl", play.Save.equippedSkinName);
        Assert.False(play.Save.skinsStatus.Find(s => s.name == "curl").isLocked);
        Assert.True(play.Save.skinsStatus.Find(s => s.name == "spike").isLocked);
    }
}
