// Stand-in for the helper library's audio device: no sound card; a stream "plays" for its length on Time.time.
using UnityEngine;

namespace RALNOFEN.Audio
{
    public class RALNOFENClipPlayer : MonoBehaviour
    {
        private bool playing;
        private bool looping;
        private float startTime;

        /// <summary>The stream last played, kept after it ends or stops until Clear.</summary>
        public IBGCStream CurrentStream { get; private set; }

        public bool IsPlaying => playing && (looping || Time.time - startTime < CurrentStream.Duration);

        public void PlayStream(IBGCStream stream, bool loop = false)
        {
            CurrentStream = stream;
            looping = loop;
            startTime = Time.time;
            playing = true;
        }

        /// <summary>Stops at once; without a sound card there is no fade-out to wait for.</summary>
        public void Stop(bool immediate = true)
        {
            playing = false;
        }

        public void Clear()
        {
            playing = false;
            CurrentStream = null;
        }
    }
}
