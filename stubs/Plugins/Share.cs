// Stand-in for the native share plug-in and the Android display metrics helper.
using UnityEngine;

public static class NativeShare
{
    /// <summary>Prints what would be shared.</summary>
    public static void Share(string filePath, string subject, string text, bool chooser, string chooserText) =>
        Host.Log("[share] file " + filePath + ", subject \"" + subject + "\", text \"" + text + "\"");
}

public static class DisplayMetricsAndroid
{
    /// <summary>The logical density of the screen: its dots per inch over 160.</summary>
    public static float Density => Screen.dpi / 160f;
}
