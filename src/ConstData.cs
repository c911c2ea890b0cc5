using UnityEngine;

public static class ConstData
{
    public static float totalSppedEasy = .7f;
    public static float startCountDown = 3;
    public static string PlayCtrAudio = "playCtrAudio";
    public static string PlayAudio = "playAudio";
    public static string PlayMusic = "playMusic";
    public static string PlayGraph = "playGraph";
    public static string PlayFrame = "playFrame";
    /// <summary>
    /// Label colours for a setting that is on and one that is off.
    /// </summary>
    public static Color onColor = Color.white;
    public static Color offColor = Color.grey;
}
