/*
 * Lazily created singleton that gives the current Unix time in seconds and turns Unix seconds back
 * into a DateTime.
 */
using UnityEngine;

public class UnixTime
{
	private static UnixTime instance;

	/// <summary>
	/// A second construction throws, so use getInstance.
	/// </summary>
	public UnixTime()
	{
		if (instance != null) 
		{
			throw new System.ApplicationException("UnixTime is Singleton class and there can be only one instance! Use getInstance method instead of constructor!");
		}
		instance = this;
	}

	public static UnixTime getInstance()
	{
		if (instance == null) 
		{
			instance = new UnixTime();
		}
		return instance;
	}

	public long Now()
	{
		System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		// Casting TotalSeconds to long truncates, so the fraction of the current second is
		// dropped.
		long result = (long)(System.DateTime.UtcNow - epochStart).TotalSeconds;

		return result;
	}

	public System.DateTime toDateTime( long unixTimeStamp )
	{
		// Unix timestamp is seconds past epoch
		System.DateTime dtDateTime = new System.DateTime(1970,1,1,0,0,0,System.DateTimeKind.Utc);
		// The UTC result is converted to the device's local time zone, so the returned DateTime
		// has Kind Local.
		dtDateTime = dtDateTime.AddSeconds( unixTimeStamp ).ToLocalTime();
		return dtDateTime;
	}
}
