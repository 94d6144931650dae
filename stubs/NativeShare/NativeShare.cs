// Stand-in for the native share plugin's NativeShare (global namespace; plugin not rebuilt): shares
// nothing; it records the last share and prints one line.
using UnityEngine;

public class NativeShare
{
    public static NativeShare Instance { get; } = new NativeShare();

    public string LastText { get; private set; }
    public string LastFilePath { get; private set; }
    public string LastUrl { get; private set; }
    public int ShareCount { get; private set; }

    public void Share(string text, string filePath, string url)
    {
        LastText = text;
        LastFilePath = filePath;
        LastUrl = url;
        ShareCount++;
        Debug.Log("NativeShare: " + text + " | " + filePath + " | " + url);
    }
}
