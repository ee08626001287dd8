/// <summary>
/// Serializable holder pairing a float data version with a consciousness string.
/// </summary>
[System.Serializable]
public class GameInfo
{

    public float dataVersion;
    public string consciousness;

    public GameInfo()
    {
    }
}
