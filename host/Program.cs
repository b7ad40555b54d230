// The start: plays the Unity player's part for the first scenes. It creates the loading screen's objects
// (what LoadingScript looks up), asks it for the menu, creates the menu's fakeMenu once the menu is loaded,
// runs frames, then prints the log, the active scene and the loading text.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    static int Main()
    {
        Console.WriteLine("data folder: " + Application.persistentDataPath);
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            Console.WriteLine("scene loaded: " + scene.name);
            if (scene.name == "menu") new GameObject("fakeMenu", typeof(fakeMenu));
        };

        nextLevelName.levelName = "menu";
        var text = new GameObject("Text", typeof(Text)).GetComponent<Text>();
        new GameObject("Wyrm");
        new GameObject("LoadingScript", typeof(LoadingScript));

        string loadingText = text.text;
        for (int frame = 0; frame < 300 && SceneManager.GetActiveScene().name != "menu"; frame++)
        {
            Engine.Frame();
            if (text) loadingText = text.text;
        }
        for (int frame = 0; frame < 60; frame++) Engine.Frame();

        Console.WriteLine("active scene: " + SceneManager.GetActiveScene().name);
        Console.WriteLine("loading text: " + loadingText);
        Console.WriteLine("menu: " + (fakeMenu.singleton != null ? "fakeMenu ready" : "missing"));
        return SceneManager.GetActiveScene().name == "menu" && fakeMenu.singleton != null ? 0 : 1;
    }
}
