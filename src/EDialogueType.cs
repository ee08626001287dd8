/// <summary>
/// An enum with no named values; a variable of it defaults to 0.
/// </summary>
public enum EDialogueType
{
}
