using UnityEngine;
using UnityEngine.UI;

/// <summary>The objects of the loading scene: its text, the turning wyrm and the LoadingScript.</summary>
public static class LoadingScreen
{
    public static void Open()
    {
        new GameObject("Text", typeof(Text));
        new GameObject("Wyrm");
        new GameObject("Loading", typeof(LoadingScript));
    }
}
