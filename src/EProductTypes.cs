// 1 is left out: config.xml gives theme products type 1, which ThemesScreen checks as a plain int.
public enum EProductTypes
{
	NoAds = 0,
	PlayOn = 2,
	Consume = 3
}
