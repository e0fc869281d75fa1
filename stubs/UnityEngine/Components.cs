// Stand-in for Unity's built-in components and assets: Camera, SpriteRenderer, AudioClip, AudioSource
// (the speaker: Play prints a line naming the clip) and ParticleSystem (alive for its duration).
using System;

namespace UnityEngine
{
    public class Camera : Component
    {
        /// <summary>
        /// Gives the first Camera on any active object, whatever its tag; Unity's Camera.main gives
        /// the first enabled camera tagged MainCamera, or null if there is none.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsOfType<Camera>();
                return cameras.Length > 0 ? cameras[0] : null;
            }
        }

        // Screen and world coordinates are the same here.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        private float stopTime = -1;

        public bool isPlaying
        {
            get { return Time.time < stopTime; }
        }

        public void Play()
        {
            Console.WriteLine("[sound] " + clip.name);
            stopTime = Time.time + clip.length;
        }

        public void Stop()
        {
            stopTime = -1;
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1;
        private float startTime;

        private void Awake()
        {
            startTime = Time.time;
        }

        public bool IsAlive()
        {
            return Time.time < startTime + duration;
        }
    }
}
