/*
 * Runs a singleton that plays audio clips loaded from Resources, each on a new AudioSource added
 * to this GameObject. Each sound is tracked as an AudioFile with an increasing id, which callers
 * use to stop or query it. The Music and FX channels each carry a mute flag that sets volumes to
 * zero without stopping playback. Fades run as coroutines that step the volume each frame and can
 * call a completion delegate when done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Mitatro
{
  public class SoundManager : MonoBehaviour
  {
    /// <summary>
    /// The first SoundManager to wake becomes instance and survives scene loads; any later one
    /// destroys its own GameObject.
    /// </summary>
    public static SoundManager instance;

    private List<AudioFile> AudioFiles;
    private Dictionary<ESoundChannel, AudioChannel> AudioChannels;

    private delegate void FadeComplete(AudioFile audioFile);

    /// <summary>
    /// Ids start at 1 and only increase, so 0, which Play returns on failure, is never given to a
    /// file.
    /// </summary>
    private long AudioFileId = 1;

    private void Awake()
    {
      if (instance == null)
      {
        instance = this;
      }
      else if (instance != this)
      {
        Destroy(gameObject);
      }

      AudioFiles = new List<AudioFile> ();
      AudioChannels = new Dictionary<ESoundChannel, AudioChannel>();

      AudioChannels [ESoundChannel.Music] = new AudioChannel ();
      AudioChannels [ESoundChannel.Music].type = ESoundChannel.Music;
      AudioChannels [ESoundChannel.Music].mute = false;

      AudioChannels [ESoundChannel.FX] = new AudioChannel ();
      AudioChannels [ESoundChannel.FX].type = ESoundChannel.FX;
      AudioChannels [ESoundChannel.FX].mute = false;

      DontDestroyOnLoad(gameObject);
    }

    public long Play(string audioUrl, ulong delay = 0, float volume = 1f, ESoundChannel channel = ESoundChannel.FX)
    {
      AudioFile audioFile = GetAudioFile(audioUrl);

      // If GetAudioFile failed it returns null, so the first assignment throws and the method
      // returns 0.
      try
      {
        audioFile.volume = volume;
        audioFile.channelType = channel;

        audioFile.channel.volume = AudioChannels [channel].mute ? 0f : audioFile.volume;

        // The delay is in samples at 44100 Hz; the clip's time starts once it has passed.
        audioFile.position = -(delay / 44100f);
        // Example: a delay of 22050 sets position to -0.5, so Update reaches the clip length half
        // a second later than it would with no delay.
        audioFile.channel.Play (delay);

        return audioFile.id;
      }
      catch (System.Exception ex)
      {
        Debug.LogError (ex);
      }

      return 0;
    }

    public long Play(string audioUrl, bool fadeIn, bool loop, float toVolume = 1f, ESoundChannel channel = ESoundChannel.FX)
    {
      AudioFile audioFile = GetAudioFile(audioUrl);

      try
      {
        bool soundDisabled = AudioChannels [channel].mute;

        audioFile.volume = toVolume;
        audioFile.channel.loop = loop;
        audioFile.channelType = channel;

        audioFile.channel.volume = soundDisabled ? 0f : audioFile.volume;

        audioFile.channel.Play ();

        // A fade-in replaces the volume set above by starting from 0; on a muted channel the fade
        // is skipped and the sound stays silent.
        if (fadeIn && !soundDisabled)
        {
          StartCoroutine(FadeAudio(audioFile, 0f, toVolume));
        }

        return audioFile.id;
      }
      catch (System.Exception ex)
      {
        Debug.LogError (ex);
      }

      return 0;
    }

    /// <summary>
    /// Without destroy, the stopped file stays in the list; Update keeps advancing its position and
    /// removes it at the clip length unless it loops.
    /// </summary>
    public void Stop(long audioId, bool destroy = false)
    {
      for (int i = 0; i < AudioFiles.Count; ++i)
      {
        if (AudioFiles [i].id == audioId)
        {
          try
          {
            AudioFile audioFile = AudioFiles [i];

            audioFile.channel.Stop ();

            if(destroy)
            {
              DestroyAudioFile(audioFile);
            }

            break;
          }
          catch (System.Exception ex)
          {
            Debug.LogError (ex);
          }
        }
      }
    }

    public void Stop(long audioId, bool fadeOut, bool destroy = false)
    {
      for (int i = 0; i < AudioFiles.Count; ++i)
      {
        if (AudioFiles [i].id == audioId)
        {
          try
          {
            AudioFile audioFile = AudioFiles [i];
            bool soundDisabled = AudioChannels [audioFile.channelType].mute;

            if (fadeOut && !soundDisabled)
            {
              if (destroy)
              {
                StartCoroutine (FadeAudio (audioFile, audioFile.channel.volume, 0f, DestroyAudioFile));
              }
              else
              {
                // Pausing and setting paused freezes the position counter in Update, so the file
                // is kept rather than destroyed.
                StartCoroutine (
                  FadeAudio (audioFile, audioFile.channel.volume, 0f, (AudioFile audio) => {
                    audio.channel.Pause();
                    audio.paused = true;
                  }));
              }
            } 
            else
            {
              audioFile.channel.Stop ();

              if(destroy)
              {
                DestroyAudioFile(audioFile);
              }
            }

            break;
          }
          catch (System.Exception ex)
          {
            Debug.LogError (ex);
          }
        }
      }
    }

    /// <summary>
    /// Unmuting gives each file on the channel back its stored volume; running fades read the flag
    /// through AudioChannels.
    /// </summary>
    public void MuteChannel(ESoundChannel channel, bool mute = true)
    {
      for (int i = 0; i < AudioFiles.Count; ++i)
      {
        AudioFile audioFile = AudioFiles [i];

        if(audioFile.channelType == channel)
        {
          try
          {
            audioFile.channel.volume = mute ? 0f : audioFile.volume;
          }
          catch (System.Exception ex)
          {
            Debug.LogError (ex);
          }
        }
      }

      AudioChannels [channel].mute = mute;
    }

    public bool IsPlaying(long audioId)
    {
      try
      {
        for (int i = 0; i < AudioFiles.Count; ++i)
        {
          if (AudioFiles[i].id == audioId)
          {
            return AudioFiles[i].channel.isPlaying;
          }
        }
      }
      catch (System.Exception ex)
      {
        Debug.LogError (ex);
      }
      return false;
    }

    /// <summary>
    /// Files are appended in creation order, so this reports the oldest tracked file with that url.
    /// </summary>
    public bool IsPlaying(string audioUrl)
    {
      try
      {
        for (int i = 0; i < AudioFiles.Count; ++i)
        {
          if (AudioFiles[i].url == audioUrl)
          {
            return AudioFiles[i].channel.isPlaying;
          }
        }
      }
      catch (System.Exception ex)
      {
        Debug.LogError (ex);
      }
      return false;
    }

    /// <summary>
    /// Volume moves by 0.1 per second of frame time, so a fade from 0 to 1 takes about ten seconds.
    /// </summary>
    private IEnumerator FadeAudio(AudioFile audioFile, float from, float to, FadeComplete onComplete = null)
    {
      audioFile.channel.volume = from;

      const float step = 0.1f;

      if (from < to)
      {
        // A fade-in ends early if the channel is muted meanwhile, and the step after the loop then
        // leaves the volume at 0.
        while (audioFile.channel.volume < to && !AudioChannels [audioFile.channelType].mute)
        {
          audioFile.channel.volume += step * Time.deltaTime;

          yield return false;
        }
      } 
      else
      {
        while (audioFile.channel.volume > to)
        {
          audioFile.channel.volume -= step * Time.deltaTime;

          yield return false;
        }
      }

      // Snapping to the target removes any overshoot from the last step, and it keeps the sound
      // silent if the channel was muted.
      audioFile.channel.volume = AudioChannels [audioFile.channelType].mute ? 0f : to;

      if (onComplete != null)
      {
        onComplete (audioFile);
      }

      yield return true;
    }

    /// <summary>
    /// Every call creates a new AudioFile and AudioSource. A missing resource leaves sound null,
    /// and Update then destroys a non-looping file on its next pass.
    /// </summary>
    private AudioFile GetAudioFile(string audioUrl)
    {
      try
      {
        AudioFile audioFile = new AudioFile ();

        audioFile.id = AudioFileId;
        audioFile.url = audioUrl;

        audioFile.sound = Resources.Load<AudioClip> (audioUrl);

        audioFile.channel = gameObject.AddComponent<AudioSource> ();
        audioFile.channel.clip = audioFile.sound;

        AudioFiles.Add (audioFile);

        AudioFileId++;

        return audioFile;
      }
      catch (System.Exception ex)
      {
        Debug.LogError (ex);
      }

      return null;
    }

    /// <summary>
    /// Playback time is counted from frame time until a fade-out pauses the sound. Once it reaches
    /// the clip length, or the clip is missing, a one-shot sound is destroyed and a looping sound's
    /// counter is reset.
    /// </summary>
    private void Update()
    {
      // The loop walks backwards because DestroyAudioFile removes the current entry from the list.
      for (int i = AudioFiles.Count - 1; i >= 0; --i)
      {
        try
        {
          if (!AudioFiles [i].paused)
            AudioFiles [i].position += Time.deltaTime;

          if (AudioFiles [i].sound == null || AudioFiles [i].sound.length <= AudioFiles [i].position)
          {
            if (!AudioFiles [i].channel.loop)
            {
              DestroyAudioFile (AudioFiles [i]);
            } 
            else
            {
              AudioFiles[i].position = 0f;
            }
          }
        }
        catch (System.Exception ex)
        {
          Debug.LogError (ex);
        }
      }
    }

    /// <summary>
    /// Only the AudioSource component is destroyed, not the GameObject. The entry is then removed
    /// by id, and UnloadUnusedAssets lets Unity release assets nothing references anymore, such as
    /// the dropped clip.
    /// </summary>
    private void DestroyAudioFile(AudioFile audioFile)
    {
      try
      {
        audioFile.sound = null;

        if (audioFile.channel != null)
        {
          Destroy (audioFile.channel);
        }

        for (int i = 0; i < AudioFiles.Count; ++i)
        {
          if (AudioFiles [i].id == audioFile.id)
          {
            AudioFiles.RemoveAt (i);
            break;
          }
        }
      
        Resources.UnloadUnusedAssets ();
      }
      catch (System.Exception ex)
      {
        Debug.LogError (ex);
      }
    }
  }
}
