using UnityEngine;

/// <summary>
/// Plays the battle music, on an object with an AudioSource. A track is given directly or by its
/// index in musics (0 for the first player, 1 for the second).
/// </summary>
public class musicChanger : MonoBehaviour
{
    public static musicChanger singleton;
    public AudioClip[] musics;
    AudioSource source;

    void Awake()
    {
        singleton = this;
        source = GetComponent<AudioSource>();
    }

    public void switchToMusic(int index)
    {
        switchToMusic(musics[index]);
    }

    /// <summary>
    /// The track already set keeps playing; another one replaces it and starts from its beginning.
    /// </summary>
    public void switchToMusic(AudioClip music)
    {
        if (source.clip == music)
            return;
        source.clip = music;
        source.Play();
    }
}
