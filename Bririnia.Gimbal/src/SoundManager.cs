using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Bririnia.Gimbal
{
  /// <summary>
  /// Owns the XACT engine, banks and a tracked list of playing cues grouped by name. Public calls
  /// take mInstanceLock.
  /// </summary>
  public sealed class SoundManager
  {
    #region Members
    /// <summary>
    /// Sound Subsystem
    /// </summary>
    private AudioEngine mAudioEngine = null;
    private WaveBank mWaveBank = null;
    private SoundBank mSoundBank = null;

    private WaveBank mMusicWaveBank = null;
    private SoundBank mMusicSoundBank = null;

    private Dictionary<string, List<Cue>> mPlayingCues = null;
    private List<DelayedSoundPlay> mDelayedSounds = null;

    private object mInstanceLock = new object();

    #endregion

    #region Constructors
    public SoundManager()
    {
      this.mPlayingCues = new Dictionary<string, List<Cue>>();
      this.mDelayedSounds = new List<DelayedSoundPlay>();
    }
    #endregion

    #region Properties
    public AudioEngine Engine { get { return this.mAudioEngine; } }
    #endregion

    #region Public Methods
    /// <summary>
    /// Initialize the audio sub-system.
    /// </summary>
    public void InitSound()
    {
      this.mAudioEngine = new AudioEngine(@"Content/Audio/GimbalAudio.xgs");
      this.mWaveBank = new WaveBank(this.mAudioEngine, @"Content/Audio/WaveBank.xwb");
      this.mSoundBank = new SoundBank(this.mAudioEngine, @"Content/Audio/SoundBank.xsb");

      //Streaming for the music
      this.mMusicWaveBank = new WaveBank(this.mAudioEngine, @"Content/Audio/MusicWaveBank.xwb", 0, 16);
      this.mMusicSoundBank = new SoundBank(this.mAudioEngine, @"Content/Audio/MusicSoundBank.xsb");
    }

    /// <summary>
    /// Dispose of audio engines properly.
    /// </summary>
    public void UnloadSound()
    {
      if (mAudioEngine == null)
        return;
      //Dispose of the two sound banks. MUST BE FIRST.
      this.mSoundBank.Dispose();
      // Each sound bank is disposed before the wave bank it plays from, and the engine is disposed
      // last.
      this.mWaveBank.Dispose();
      
      //Dispose of music sound and wave bank stuff.
      this.mMusicSoundBank.Dispose();
      this.mMusicWaveBank.Dispose();
      
      //Then we can go ahead and dispose of the audio engine.
      this.mAudioEngine.Dispose();
    }

    /// <summary>
    /// Counts and lists are read without the lock, so they can race with Update or RegisterCue.
    /// </summary>
    public int GetNumInstances()
    {
      int result = 0;

      foreach (KeyValuePair<string, List<Cue>> kvp in this.mPlayingCues)
      {
        result += kvp.Value.Count;
      }

      return result;
    }

    public string GetAllInstances()
    {
      StringBuilder sb = new StringBuilder();
      foreach (KeyValuePair<string, List<Cue>> kvp in this.mPlayingCues)
      {
        sb.Append(kvp.Key);
        sb.Append(" [");
        sb.Append(kvp.Value.Count);
        sb.AppendLine("]");
      }
      return sb.ToString();
    }

    public void RegisterCue(Cue c)
    {
      lock (mInstanceLock)
      {
        List<Cue> sameCues;
        // Cues are grouped by name so the count for each name shows in GetAllInstances.
        if (this.mPlayingCues.TryGetValue(c.Name, out sameCues))
          sameCues.Add(c);
        else
        {
          this.mPlayingCues[c.Name] = new List<Cue>(1);
          this.mPlayingCues[c.Name].Add(c);
        }
      }
    }

    /// <summary>
    /// Clears out stopped cues, plays due delayed sounds and updates the audio engine.
    /// </summary>
    public void Update(GameTime gameTime)
    {
      lock (mInstanceLock)
      {
        // Sound that failed to start stays off, also after the options are read from the file
        // again: callers take SoundOn to mean that cues are played.
        if (mAudioEngine == null)
          GimbalGameManager.ClientOptions.SoundOn = false;

        //Clear out stopped sounds.
        if (GimbalGameManager.ClientOptions.SoundOn)
        {
          // Stopped cues are dropped from their lists, but empty name entries stay in the
          // dictionary.
          foreach (KeyValuePair<string, List<Cue>> kvp in this.mPlayingCues)
            kvp.Value.RemoveAll(item => { return item.IsStopped; });
        }
        else
        {
          // With sound off, the tracked cues are stopped and then forgotten.
          foreach (KeyValuePair<string, List<Cue>> kvp in this.mPlayingCues)
            foreach (Cue c in kvp.Value)
              if (!c.IsDisposed)
                c.Stop(AudioStopOptions.Immediate);
          this.mPlayingCues.Clear();
        }

        //Play delay sounds.
        foreach (DelayedSoundPlay ds in this.mDelayedSounds)
        {
          // Due entries are only marked here and removed after the loop, since removing during a
          // foreach would throw.
          if (gameTime.TotalGameTime >= ds.PlayTime)
          {
            // The lock is re-entrant for this thread, so Play can take it again from here.
            Play(ds.Name);
            ds.Played = true;
          }
        }

        this.mDelayedSounds.RemoveAll(item => { return item.Played; });

        //Update. There is no engine when sound failed to start.
        if (mAudioEngine != null)
          mAudioEngine.Update();
      }
    }

    /// <summary>
    /// Play a non-3d sound.
    /// </summary>
    /// <param name="name">Name of the sound effect.</param>
    public Cue Play(string name)
    {
      if (!GimbalGameManager.ClientOptions.SoundOn || mAudioEngine == null)
        return null;

      lock (mInstanceLock)
      {
        Cue result = this.mSoundBank.GetCue(name);

        if (GimbalGameManager.ClientOptions.SoundOn)
          result.Play();

        RegisterCue(result);

        return result;
      }
    }

    public void PlayLater(string name, TimeSpan waitDelay)
    {
      if (!GimbalGameManager.ClientOptions.SoundOn)
        return;

      lock (mInstanceLock)
      {
        // The time is taken from Utility.TempGameTime, not from the current Update's GameTime, so
        // it depends on how recently that was set.
        this.mDelayedSounds.Add(new DelayedSoundPlay(name, Utility.TempGameTime.TotalGameTime + waitDelay));
      }
    }

    public void PlayLater(string name, float waitDelayInSeconds)
    {
      if (!GimbalGameManager.ClientOptions.SoundOn)
        return;

      lock (mInstanceLock)
      {
        PlayLater(name, Utility.GetTimeSpanInSeconds(waitDelayInSeconds));
      }
    }

    /// <summary>
    /// Play a non-3d music cue.
    /// </summary>
    /// <param name="name">Name of the music effect.</param>
    public Cue PlayMusic(string name)
    {
      if (!GimbalGameManager.ClientOptions.SoundOn || mAudioEngine == null)
        return null;

      lock (mInstanceLock)
      {
        Cue result = this.mMusicSoundBank.GetCue(name);

        if (GimbalGameManager.ClientOptions.SoundOn)
          result.Play();

        RegisterCue(result);

        return result;
      }
    }

    /// <summary>
    /// Apply a sound at a 3d speaker point relative to the listner (local player).
    /// </summary>
    /// <param name="name">The name of the sound effect.</param>
    /// <param name="emitter3D">The 3D emitter point.</param>
    public Cue Play3D(string name, AudioListener listener3D, AudioEmitter emitter3D)
    {
      if (!GimbalGameManager.ClientOptions.SoundOn || mAudioEngine == null)
        return null;

      lock (mInstanceLock)
      {
        Cue result = this.mSoundBank.GetCue(name);

        result.Apply3D(listener3D, emitter3D);

        if (GimbalGameManager.ClientOptions.SoundOn)
          result.Play();

        RegisterCue(result);

        return result;
      }
    }

    public Cue Play3D(string name, AudioListener listener3D, AudioEmitter emitter3D, float volume)
    {
      if (!GimbalGameManager.ClientOptions.SoundOn || mAudioEngine == null)
        return null;

      lock (mInstanceLock)
      {
        Cue result = this.mSoundBank.GetCue(name);

        result.Apply3D(listener3D, emitter3D);
        // "volume" and "pitch" have to exist as cue variables in the sound bank, or SetVariable
        // fails.
        result.SetVariable("volume", volume);

        if (GimbalGameManager.ClientOptions.SoundOn)
          result.Play();

        RegisterCue(result);

        return result;
      }
    }

    public Cue Play3D(string name, AudioListener listener3D, AudioEmitter emitter3D, float volume, float pitch)
    {
      if (!GimbalGameManager.ClientOptions.SoundOn || mAudioEngine == null)
        return null;

      lock (mInstanceLock)
      {
        Cue result = this.mSoundBank.GetCue(name);

        result.Apply3D(listener3D, emitter3D);
        result.SetVariable("volume", volume);
        result.SetVariable("pitch", pitch);

        if (GimbalGameManager.ClientOptions.SoundOn)
          result.Play();

        RegisterCue(result);

        return result;
      }
    }

    public Cue Play3D(string name, AudioListener listener3D, Vector3 emitterPos, float volume, float pitch)
    {
      if (!GimbalGameManager.ClientOptions.SoundOn || mAudioEngine == null)
        return null;

      lock (mInstanceLock)
      {
        // A fixed emitter with no velocity and Doppler off, so position alone sets the panning and
        // attenuation.
        AudioEmitter emitter3D = new AudioEmitter();
        emitter3D.Velocity = Vector3.Zero;
        emitter3D.DopplerScale = 0;
        emitter3D.Position = emitterPos;

        Cue result = this.mSoundBank.GetCue(name);

        result.Apply3D(listener3D, emitter3D);
        result.SetVariable("volume", volume);
        result.SetVariable("pitch", pitch);

        if (GimbalGameManager.ClientOptions.SoundOn)
          result.Play();

        RegisterCue(result);

        return result;
      }
    }

    public Cue Play3D(string name, AudioListener listener3D, Vector3 emitterPos)
    {
      if (!GimbalGameManager.ClientOptions.SoundOn)
        return null;

      AudioEmitter emitter3D = new AudioEmitter();
      emitter3D.Velocity = Vector3.Zero;
      emitter3D.DopplerScale = 0;
      emitter3D.Position = emitterPos;

      float cueVolume = 1f;
      // This check is already ruled out by the early return above, so volume is always 1 here.
      if (!GimbalGameManager.ClientOptions.SoundOn)
        cueVolume = 0f;

      return Play3D(name, listener3D, emitter3D, cueVolume);
    }

    public void Stop(Cue cue)
    {
      if (!GimbalGameManager.ClientOptions.SoundOn)
        return;

      lock (mInstanceLock)
      {
        if (cue != null)
          cue.Stop(AudioStopOptions.Immediate);
      }
    }

    /// <summary>
    /// Play a 3d sound that will not be tracked.
    /// </summary>
    /// <param name="name">The name of the sound cue.</param>
    /// <param name="emitterPos">The position to play the sound at.</param>
    public void PlayOnce3D(string name, AudioListener listener3D, Vector3 emitterPos)
    {
      if (!GimbalGameManager.ClientOptions.SoundOn || mAudioEngine == null)
        return;

      lock (mInstanceLock)
      {
        AudioEmitter em = new AudioEmitter();
        em.Velocity = Vector3.Zero;
        em.DopplerScale = 0;
        em.Position = emitterPos;

        // Fire-and-forget: the cue is not returned or registered, so it cannot be stopped and does
        // not count in GetNumInstances.
        mSoundBank.PlayCue(name, listener3D, em);
      }
    }

    #endregion
    /// <summary>
    /// A pending sound. Played marks it for removal after the pass that fires it.
    /// </summary>
    private class DelayedSoundPlay
    {
      public string Name;
      public TimeSpan PlayTime;
      public bool Played;

      public DelayedSoundPlay(string name, TimeSpan playTime)
      {
        Name = name;
        PlayTime = playTime;
      }
    }
  }
}
