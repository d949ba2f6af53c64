/// <summary>
/// Three recycle states, abandoned, prepared and occupied, starting at zero.
/// </summary>
public enum RECYCLE_STATE
{
	ABANDONED = 0,
	PREPARED,
	OCCUPIED,
}
