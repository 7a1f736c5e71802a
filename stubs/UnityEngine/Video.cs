// Stands in for the Unity engine's UnityEngine.Video: nothing is decoded; a playing VideoPlayer's frame
// advances at the clip's frame rate on the virtual clock and playback ends after the last frame.
using System;

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
#pragma warning disable CS0649 // set from an asset description ({"type": "VideoClip", "m_FrameCount": ..., "m_FrameRate": ...})
        [SerializeField] private ulong m_FrameCount;
        [SerializeField] private double m_FrameRate;
#pragma warning restore CS0649

        public ulong frameCount { get { return m_FrameCount; } }
        public double frameRate { get { return m_FrameRate; } }
        public double length { get { return m_FrameRate > 0 ? m_FrameCount / m_FrameRate : 0; } }
    }

    public class VideoPlayer : Behaviour
    {
        public VideoClip clip;
        public RenderTexture targetTexture;
        [NonSerialized] private bool m_Playing;
        [NonSerialized] private double m_Played;   // seconds played before the current run
        [NonSerialized] private float m_RunStart;

        double Elapsed { get { return m_Played + (m_Playing ? Time.time - m_RunStart : 0); } }

        public bool isPlaying { get { return m_Playing && clip != null && Elapsed < clip.length; } }

        public ulong frameCount { get { return clip != null ? clip.frameCount : 0; } }

        /// <summary>The frame shown: -1 before Play, then elapsed time times the frame rate (up to the last frame).</summary>
        public long frame
        {
            get
            {
                if (clip == null || (!m_Playing && m_Played == 0)) return -1;
                return Math.Min((long)(Elapsed * clip.frameRate), Math.Max(0, (long)clip.frameCount - 1));
            }
        }

        public void Play()
        {
            if (clip == null || isPlaying) return;
            if (Elapsed >= clip.length) m_Played = 0;
            m_Playing = true;
            m_RunStart = Time.time;
        }

        public void Pause()
        {
            m_Played = Elapsed;
            m_Playing = false;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Played = 0;
        }
    }
}
