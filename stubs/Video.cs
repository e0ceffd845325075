// Stand-in for the Unity engine's video player: a clip has a length and plays for that long in unscaled time.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length { get; }

        public VideoClip(string name, double length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class VideoPlayer : Behaviour
    {
        VideoClip playing;
        VideoClip current;
        float startedAt;

        public VideoClip clip
        {
            get { return current; }
            set { current = value; isPrepared = false; playing = null; }
        }

        public bool isPrepared { get; private set; }

        public bool isPlaying => playing != null && Time.unscaledTime - startedAt < playing.length;

        public void Prepare() => isPrepared = current != null;

        public void Play()
        {
            playing = current;
            startedAt = Time.unscaledTime;
        }
    }
}
