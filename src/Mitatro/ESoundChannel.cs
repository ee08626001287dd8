/*
 * The two sound channel kinds, Music and FX, numbered 0 and 1.
 */
namespace Mitatro
{
	public enum ESoundChannel
	{
		Music,
		FX
	}
}
