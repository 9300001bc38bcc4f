// Stands in for XNA Framework 3.1 (part): XACT audio, silent; banks must exist on disk, cues keep their stopped state.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions { AsAuthored, Immediate }

    public class AudioEngine : IDisposable
    {
        /// <summary>
        /// The settings file is only checked to exist and open; its contents are never read,
        /// whereas XNA parses it and rejects a bad one.
        /// </summary>
        public AudioEngine(string settingsFile) { Xact.Open(settingsFile); }
        internal bool IsDisposed { get; private set; }
        /// <summary>
        /// Empty here, whereas XNA's Update advances the engine's audio processing.
        /// </summary>
        public void Update() { }
        public void Dispose() { IsDisposed = true; }
    }

    public class WaveBank : IDisposable
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
            Xact.CheckEngine(audioEngine);
            Xact.Open(nonStreamingWaveBankFilename);
        }

        public WaveBank(AudioEngine audioEngine, string streamingWaveBankFilename, int offset, short packetsize)
            : this(audioEngine, streamingWaveBankFilename) { }

        public void Dispose() { }
    }

    public class SoundBank : IDisposable
    {
        public SoundBank(AudioEngine audioEngine, string filename)
        {
            Xact.CheckEngine(audioEngine);
            Xact.Open(filename);
        }

        internal bool IsDisposed { get; private set; }

        public Cue GetCue(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (IsDisposed) throw new ObjectDisposedException("SoundBank");
            return new Cue(name, this);
        }

        public void PlayCue(string name, AudioListener listener, AudioEmitter emitter)
        {
            Cue cue = GetCue(name);
            cue.Apply3D(listener, emitter);
            cue.Play();
        }

        public void Dispose() { IsDisposed = true; }
    }

    public class Cue
    {
        bool mStopped;
        readonly SoundBank mSoundBank;

        internal Cue(string name, SoundBank soundBank) { Name = name; mSoundBank = soundBank; }

        public string Name { get; private set; }
        public bool IsStopped { get { return mStopped; } }
        public bool IsDisposed { get { return mSoundBank.IsDisposed; } }

        /// <summary>
        /// Only the stopped flag changes and nothing is heard, unlike XNA, where Play starts the
        /// cue's sound.
        /// </summary>
        public void Play() { mStopped = false; }
        public void Stop(AudioStopOptions options) { mStopped = true; }

        public void Apply3D(AudioListener listener, AudioEmitter emitter)
        {
            if (listener == null) throw new ArgumentNullException("listener");
            if (emitter == null) throw new ArgumentNullException("emitter");
        }

        /// <summary>
        /// The value is dropped, whereas XNA applies it to the cue's sound.
        /// </summary>
        public void SetVariable(string name, float value) { if (name == null) throw new ArgumentNullException("name"); }
    }

    public class AudioEmitter
    {
        public AudioEmitter()
        {
            Forward = new Vector3(0f, 0f, -1f);
            Up = new Vector3(0f, 1f, 0f);
            DopplerScale = 1f;
        }

        public Vector3 Position { get; set; }
        public Vector3 Velocity { get; set; }
        public Vector3 Forward { get; set; }
        public Vector3 Up { get; set; }
        public float DopplerScale { get; set; }
    }

    public class AudioListener
    {
        public AudioListener()
        {
            Forward = new Vector3(0f, 0f, -1f);
            Up = new Vector3(0f, 1f, 0f);
        }

        public Vector3 Position { get; set; }
        public Vector3 Velocity { get; set; }
        public Vector3 Forward { get; set; }
        public Vector3 Up { get; set; }
    }

    static class Xact
    {
        // Opens the named file relative to the program's folder; a missing one throws FileNotFoundException.
        internal static void Open(string path)
        {
            if (path == null) throw new ArgumentNullException("path");
            string full = Path.IsPathRooted(path) ? path : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            if (!File.Exists(full)) throw new FileNotFoundException("Could not find audio file.", path);
            using (File.OpenRead(full)) { }
        }

        internal static void CheckEngine(AudioEngine engine)
        {
            if (engine == null) throw new ArgumentNullException("audioEngine");
            if (engine.IsDisposed) throw new ObjectDisposedException("AudioEngine");
        }
    }
}
