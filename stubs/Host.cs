// Stand-in of the Unity engine (see README.md, "The stand-ins"): the host's part, what Unity's player and
// editor do around the game's scripts. Only the example and the tests call it: load objects the way a scene
// holds them, make prefabs, step frames, feed input, name the scenes of the build.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>One frame, at 60 frames a second of real time.</summary>
        public const float FrameTime = 1f / 60f;

        static readonly System.Collections.Generic.HashSet<KeyCode> releaseAfterFrame = new System.Collections.Generic.HashSet<KeyCode>();

        /// <summary>Empties the world and sets time, input and scenes back to their start.</summary>
        public static void Reset()
        {
            World.Reset();
            Time.Reset();
            Input.Reset();
            releaseAfterFrame.Clear();
            Application.quitRequested = false;
            AudioListener.pause = false;
            AudioListener.volume = 1f;
            SceneManager.buildScenes = Array.Empty<string>();
            SceneManager.active = default;
            Physics2D.Reset();
        }

        /// <summary>The scenes of the build settings, by index, and the one that is open.</summary>
        public static void SetScenes(string activeScene, params string[] buildScenes)
        {
            SceneManager.buildScenes = buildScenes;
            SceneManager.active = new Scene(activeScene, Array.IndexOf(buildScenes, activeScene));
        }

        /// <summary>Builds objects as a scene holds them: their Awake comes once all of them are built.</summary>
        public static void Load(Action build)
        {
            World.loading = true;
            try { build(); }
            finally { World.loading = false; }
            World.AwakeAll();
        }

        /// <summary>A prefab asset: not part of the scene, and only its clones run.</summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.asset = true;
            return go;
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                World.Step(FrameTime);
                Input.down.Clear();
                Input.up.Clear();
                foreach (var key in releaseAfterFrame) Release(key);
                releaseAfterFrame.Clear();
            }
        }

        /// <summary>Runs frames for that many seconds of real (unscaled) time.</summary>
        public static void Run(float seconds) => Step(Mathf.RoundToInt(seconds / FrameTime));

        /// <summary>Runs frames until the condition holds or the seconds run out; true if it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            for (float t = 0; t < maxSeconds; t += FrameTime)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        public static void Hold(KeyCode key)
        {
            if (Input.held.Add(key)) Input.down.Add(key);
        }

        public static void Release(KeyCode key)
        {
            if (Input.held.Remove(key)) Input.up.Add(key);
        }

        /// <summary>Down for the next frame, released after it.</summary>
        public static void Press(KeyCode key)
        {
            Hold(key);
            releaseAfterFrame.Add(key);
        }

        public static void SetAxis(string axisName, float value) => Input.axes[axisName] = value;

        public static void SetMouse(Vector3 screenPosition) => Input.mousePosition = screenPosition;

        /// <summary>An audio clip asset of that length in seconds.</summary>
        public static AudioClip Clip(string name, float seconds) => new AudioClip(name, seconds);

        /// <summary>A sprite asset.</summary>
        public static Sprite Sprite(string name) => new Sprite { name = name };

        /// <summary>True once the game has asked to quit.</summary>
        public static bool QuitRequested => Application.quitRequested;
    }
}
