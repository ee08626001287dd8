/*
 * Plain record of one loaded sound, the AudioSource playing it and its playback state.
 */
using UnityEngine;

namespace Mitatro
{
	public class AudioFile
	{
		public long id;
		public string url;
		public AudioClip sound;
		public AudioSource channel;
		public float volume;
		public ESoundChannel channelType;
		public float position;
		public bool paused;
	}
}
