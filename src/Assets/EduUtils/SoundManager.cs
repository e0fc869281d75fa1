/*
 * Groups SoundClips into named layers on one lazily created SoundManager. Each play adds a new
 * AudioSource to the manager's single speaker object, so overlapping plays each get their own
 * source, and CleanUp later removes those that have stopped. reset destroys the old speaker and
 * starts again with no layers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EduUtils.Sound
{
    /// <summary>
    /// The game's sounds by layer ("SFX", "VOICE"), played through AudioSources on one object.
    /// </summary>
    public class SoundManager
    {
        private static SoundManager instance;

        private readonly List<Layer> layers = new List<Layer>();
        /// <summary>
        /// Each SoundManager creates its own speaker when constructed, so reset replaces the
        /// speaker rather than reusing it.
        /// </summary>
        internal readonly GameObject speaker = new GameObject("SoundManager");

        public static void reset()
        {
            if (instance != null)
            {
                // Destroying the speaker also destroys every AudioSource on it, so any sound still
                // playing stops, and the old layers go with the old instance.
                Object.Destroy(instance.speaker);
            }
            instance = new SoundManager();
        }

        public static SoundManager getInstance()
        {
            if (instance == null)
            {
                reset();
            }
            return instance;
        }

        public Layer getLayerByName(string name)
        {
            // Layers are made on first request, so this never returns null, and an unknown name
            // quietly starts a new empty layer.
            Layer layer = layers.FirstOrDefault(x => x.name == name);
            if (layer == null)
            {
                layer = new Layer(name);
                layers.Add(layer);
            }
            return layer;
        }

        public SoundClip addSound(AudioClip clip, string layerName)
        {
            // Duplicates are kept: adding the same clip twice gives two SoundClips, and
            // getSoundByName returns the first one.
            SoundClip sound = new SoundClip(clip, this);
            getLayerByName(layerName).sounds.Add(sound);
            return sound;
        }

        public void addSounds(AudioClip[] clips, string layerName)
        {
            foreach (AudioClip clip in clips)
            {
                addSound(clip, layerName);
            }
        }

        public void Play(SoundClip clip)
        {
            clip.Play();
        }

        public bool IsPlaying(SoundClip clip)
        {
            return clip.IsPlaying;
        }

        public void StopAll()
        {
            foreach (AudioSource source in speaker.GetComponentsInChildren<AudioSource>())
            {
                source.Stop();
            }
        }

        /// <summary>
        /// Frees the AudioSources that have finished.
        /// </summary>
        public void CleanUp()
        {
            // A SoundClip keeps a reference to its last source. Once that source is destroyed
            // here, its IsPlaying reports false through Unity's null check.
            foreach (AudioSource source in speaker.GetComponentsInChildren<AudioSource>().Where(x => !x.isPlaying))
            {
                Object.Destroy(source);
            }
        }

        /// <summary>
        /// This is a coroutine, so it does nothing until a MonoBehaviour runs it with
        /// StartCoroutine.
        /// </summary>
        public IEnumerator PlayWithDelay(SoundClip clip, float delay)
        {
            yield return new WaitForSeconds(delay);
            clip.Play();
        }
    }

    public class Layer
    {
        public readonly string name;
        internal readonly List<SoundClip> sounds = new List<SoundClip>();

        public Layer(string name)
        {
            this.name = name;
        }

        public SoundClip getSoundByName(string name)
        {
            // Returns null when no clip in the layer has that name.
            return sounds.FirstOrDefault(x => x.clip.name == name);
        }
    }

    public class SoundClip
    {
        public readonly AudioClip clip;
        public float RelativeVolume = 1;

        private readonly SoundManager manager;
        private AudioSource source;

        public SoundClip(AudioClip clip, SoundManager manager)
        {
            this.clip = clip;
            this.manager = manager;
        }

        public bool IsPlaying
        {
            // Only the source from the latest Play is tracked, so an earlier play of the same clip
            // that is still sounding is not reflected here.
            get { return source != null && source.isPlaying; }
        }

        public void Play()
        {
            // Every Play adds a fresh AudioSource to the shared speaker, so repeated plays overlap
            // instead of restarting, and finished sources stay until CleanUp.
            source = manager.speaker.AddComponent<AudioSource>();
            source.clip = clip;
            // RelativeVolume is read at play time, so changing it later does not affect a source
            // that is already playing.
            source.volume = RelativeVolume;
            source.Play();
        }
    }
}
