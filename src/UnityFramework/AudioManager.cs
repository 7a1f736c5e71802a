using System.Collections.Generic;
using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// 声音管理: sounds play on AudioSources of the "AudioManager" object (created on first use); the
    /// background music (Resources/sounds/bgm) loops on a source of its own.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        class Sound
        {
            public AudioSource Source;
            public int Loop;
            public float Start;
            public Callback<AudioClip> OnEnd;
        }

        static AudioManager _instance;

        readonly List<Sound> _sounds = new List<Sound>();
        readonly List<AudioSource> _idle = new List<AudioSource>();
        AudioSource _music;
        bool _musicPushed;

        public static AudioManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("AudioManager").AddComponent<AudioManager>();
                }
                return _instance;
            }
        }

        void Awake()
        {
            _music = gameObject.AddComponent<AudioSource>();
            _music.clip = Resources.Load<AudioClip>("sounds/bgm");
            _music.loop = true;
            _music.Play();
        }

        /// <summary>
        /// Plays clip loop times (-1: until stopped), then calls onEnd. Unless together is true the
        /// sounds playing now stop first (their onEnd is not called).
        /// </summary>
        public void PlaySound(AudioClip clip, bool together = false, int loop = 1, Callback<AudioClip> onEnd = null)
        {
            if (!together)
            {
                StopSound();
            }
            Sound sound = new Sound { Loop = loop, Start = Time.time, OnEnd = onEnd };
            if (_idle.Count > 0)
            {
                sound.Source = _idle[_idle.Count - 1];
                _idle.RemoveAt(_idle.Count - 1);
            }
            else
            {
                sound.Source = gameObject.AddComponent<AudioSource>();
            }
            sound.Source.clip = clip;
            sound.Source.Play();
            _sounds.Add(sound);
        }

        /// <summary>
        /// Stops every sound.
        /// </summary>
        public void StopSound()
        {
            while (_sounds.Count > 0)
            {
                Stop(_sounds[0]);
            }
        }

        /// <summary>
        /// Stops the sounds playing clip.
        /// </summary>
        public void StopSound(AudioClip clip)
        {
            for (int i = _sounds.Count - 1; i >= 0; i--)
            {
                if (_sounds[i].Source.clip == clip)
                {
                    Stop(_sounds[i]);
                }
            }
        }

        /// <summary>
        /// Pauses the background music until PlayMusic.
        /// </summary>
        public void PushMusic()
        {
            if (_musicPushed)
            {
                return;
            }
            _musicPushed = true;
            _music.Stop();
        }

        public void PlayMusic()
        {
            if (!_musicPushed)
            {
                return;
            }
            _musicPushed = false;
            _music.Play();
        }

        void Stop(Sound sound)
        {
            _sounds.Remove(sound);
            sound.Source.Stop();
            sound.Source.clip = null;
            _idle.Add(sound.Source);
        }

        /// <summary>
        /// A clip ends once its length has passed on the game clock, at the earliest on the frame
        /// after it started.
        /// </summary>
        void Update()
        {
            foreach (Sound sound in _sounds.ToArray())
            {
                AudioClip clip = sound.Source.clip;
                float length = clip != null ? clip.length : 0;
                if (!_sounds.Contains(sound) || Time.time <= sound.Start || Time.time - sound.Start < length)
                {
                    continue;
                }
                if (sound.Loop < 0 || --sound.Loop > 0)
                {
                    sound.Start = Time.time;
                    sound.Source.Play();
                    continue;
                }
                Stop(sound);
                if (sound.OnEnd != null)
                {
                    sound.OnEnd(clip);
                }
            }
        }
    }
}
