/*
 * Pairs a sound channel kind, Music or FX, with its mute flag.
 */
namespace Mitatro
{
	public class AudioChannel
	{
		public ESoundChannel type;
		public bool mute;
	}
}
