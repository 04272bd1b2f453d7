// Stand-in for the native share sheet (UM_ShareUtility) and the native preloader (MNP): each
// reports what it is given.
using UnityEngine;

public static class UM_ShareUtility
{
    public static void FacebookShare(string message, Texture2D image) { Report("facebook", message, image); }
    public static void TwitterShare(string message, Texture2D image) { Report("twitter", message, image); }
    public static void ShareMedia(string caption, string message) { Engine.Report("share sheet " + caption + " " + message); }

    static void Report(string to, string message, Texture2D image)
    {
        Engine.Report("share " + to + " " + message + (image != null ? " [image " + image.width + "x" + image.height + "]" : " [no image]"));
    }
}

public static class MNP
{
    public static void ShowPreloader(string title, string message) { Engine.Report("preloader " + title + " " + message); }
    public static void HidePreloader() { Engine.Report("preloader hidden"); }
}
