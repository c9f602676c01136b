// Stand-in hook (not part of Unity or the plugin) for tests and the player: which video streams the headless MediaPlayerCtrl treats as unreachable.
using System;

namespace UnityEngine.StandIn
{
    public static class VideoStreams
    {
        /// <summary>
        /// Given a stream name, true when opening it should fail with an IO error. Null (the
        /// default) means every stream opens.
        /// </summary>
        public static Func<string, bool> Fails;
    }
}
