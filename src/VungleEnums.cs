/// <summary>
/// Ad orientation choices, and gender values with None set to minus one.
/// </summary>
public enum VungleAdOrientation
{
	AutoRotate = 0,
	MatchVideo = 1,
}

public enum VungleGender
{
	None = -1,
	Male = 0,
	Female = 1,
}
