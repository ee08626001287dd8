/// <summary>
/// Numbers the nine character sprite parts 0 to 8, in Smighty's build order.
/// </summary>
public enum ECharacterParts
{
	Body = 0,
	EarLeft = 1,
	EarRight = 2,
	FootLeft = 3,
	FootRight = 4,
	HandLeft = 5,
	HandRight = 6,
	Head = 7,
	Face = 8
}
