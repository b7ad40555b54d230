using UnityEngine;

/// <summary>
/// Battle music of a scene, on the object "musicHolder": 0 and 1 are played at random, 2 on a
/// tyranid turn.
/// </summary>
public class musicHolder : MonoBehaviour
{
    public AudioClip[] musics;
}
