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
    /// Despite the names, green is white and red is grey; callers get those colours.
    /// </summary>
    public static Color green = Color.white;
    public static Color red = Color.grey;
}
