// Stand-in for Unity's UnityEngine.Video (headless video renderer): the player holds its clip and decodes nothing.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
    }

    public class VideoPlayer : Behaviour
    {
        public VideoClip clip { get; set; }
    }
}
