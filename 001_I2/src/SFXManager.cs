using UnityEngine;

/// <summary>
/// Exposes categorized sound clip arrays and this object's AudioSource through a static singleton
/// set in Awake. The last instance to wake replaces it.
/// </summary>
public class SFXManager : MonoBehaviour {

    public static SFXManager singleton;
    public AudioClip[] shieldSFX;
    public AudioClip[] damageSFX;
    public AudioClip[] ordnancesSFX;
    public AudioClip[] braceSFX;
    public AudioClip[] otherSFX;
    /// <summary>
    /// Each entry here is a group of clips, not a single clip.
    /// </summary>
    public SFXHolder[] selectionSFX;
    public SFXHolder[] orderSFX;
    public AudioClip[] engineSFX;
    [HideInInspector]
    public AudioSource source;

    // Use this for initialization
    void Awake () {
        singleton = this;
        source = GetComponent<AudioSource>();
	}
}
