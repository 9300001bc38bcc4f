// Stands in for XNA Framework 3.1 (part): Media, silent; MediaPlayer keeps its state and volume.
using System;

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState { Stopped, Playing, Paused }

    public sealed class Song
    {
        internal Song(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public static class MediaPlayer
    {
        static float sVolume = 1f;

        public static MediaState State { get; private set; }

        public static float Volume
        {
            get { return sVolume; }
            set { sVolume = MathHelper.Clamp(value, 0f, 1f); }
        }

        /// <summary>
        /// Plays no sound, unlike XNA: only State changes to Playing.
        /// </summary>
        public static void Play(Song song)
        {
            if (song == null) throw new ArgumentNullException("song");
            State = MediaState.Playing;
        }

        public static void Stop() { State = MediaState.Stopped; }
    }
}
