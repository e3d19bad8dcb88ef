// Stand-in for the helper library's audio device: no sound card; a stream "plays" for its length on Time.time.
using UnityEngine;

namespace RALNOFEN.Audio
{
    public class RALNOFENClipPlayer : MonoBehaviour
    {
        private bool playing;
        private bool looping;
        private float startTime;

        public IBGCStream CurrentStream { get; private set; }

        public bool IsPlaying => playing && (looping || Time.time - startTime < CurrentStream.Duration);

        public void PlayStream(IBGCStream stream, bool loop = false)
        {
            CurrentStream = stream;
            looping = loop;
            startTime = Time.time;
            playing = true;
        }

        public void Stop(bool immediate = true) => playing = false;

        public void Clear()
        {
            playing = false;
            CurrentStream = null;
        }
    }
}
