// Stands in for UnityEngine.AudioSource and AudioClip: nothing is heard; a source plays a clip for the
// clip's length (scaled by the pitch) in game time, or until stopped if it loops.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] private float m_Length;

        // In seconds; a blank clip has none.
        public float length
        {
            get { return m_Length; }
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;

        [SerializeField] private float m_Volume = 1f;

        [SerializeField] private float m_Pitch = 1f;

        [SerializeField] private bool m_Loop;

        private bool playing;

        private float playStart;

        private readonly List<float> oneShotEnds = new List<float>();

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        // Between 0 and 1.
        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        // Between -3 and 3.
        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = Mathf.Clamp(value, -3f, 3f); }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool isPlaying
        {
            get
            {
                // Ends are counted in scaled game time here, so timeScale stretches them; Unity's
                // audio runs on its own clock, untouched by timeScale.
                oneShotEnds.RemoveAll(end => end <= Time.time);
                if (oneShotEnds.Count > 0)
                    return true;
                if (!playing || m_Clip == null)
                    return false;
                return m_Loop || Time.time - playStart < Duration(m_Clip);
            }
        }

        public void Play()
        {
            playing = true;
            playStart = Time.time;
        }

        public void Stop()
        {
            playing = false;
            oneShotEnds.Clear();
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
                return;
            // volumeScale is ignored here, as nothing is heard; Unity scales the one-shot's
            // loudness by it.
            oneShotEnds.Add(Time.time + Duration(clip));
        }

        private float Duration(AudioClip clip)
        {
            return m_Pitch == 0f ? float.PositiveInfinity : clip.length / Mathf.Abs(m_Pitch);
        }
    }
}
