// Stand-in of the Unity engine (see README.md, "The stand-ins"): audio clips, sources and the listener.
// No sound is made: a source keeps its place in the clip as time passes, and stops at the clip's end.
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>The length of the clip in seconds.</summary>
        public float length { get; }

        internal AudioClip(string name, float seconds)
        {
            this.name = name;
            length = seconds;
        }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float time;

        public AudioClip clip { get; set; }
        public bool loop;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float panStereo { get; set; }

        /// <summary>A disabled source, or one on an inactive object, plays nothing.</summary>
        public bool isPlaying => playing && enabled && gameObject.activeInHierarchy;

        /// <summary>Plays from the start, if the source is enabled and its object active.</summary>
        public void Play()
        {
            if (!enabled || !gameObject.activeInHierarchy) return;
            time = 0f;
            playing = true;
        }

        /// <summary>Stops where it is; the next Play starts over.</summary>
        public void Pause() => playing = false;

        public void Stop()
        {
            playing = false;
            time = 0f;
        }

        /// <summary>Moves every playing source on through its clip, by real time scaled by its pitch.</summary>
        internal static void Advance(float unscaledDt)
        {
            foreach (var source in World.Objects().SelectMany(g => g.GetComponents<AudioSource>()))
            {
                if (!source.playing) continue;
                if (!source.enabled || !source.gameObject.activeInHierarchy) { source.Stop(); continue; }
                if (AudioListener.pause || source.clip == null) continue;
                source.time += unscaledDt * Mathf.Abs(source.pitch);
                if (source.time < source.clip.length) continue;
                if (source.loop && source.clip.length > 0f) source.time %= source.clip.length;
                else source.Stop();
            }
        }
    }

    public static class AudioListener
    {
        /// <summary>While true, no source moves on through its clip.</summary>
        public static bool pause { get; set; }
        public static float volume { get; set; } = 1f;
    }
}
