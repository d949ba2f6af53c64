/// <summary>
/// A cell or size on the hex grid: x is the column, y the row.
/// </summary>
public struct Point
{
	public int x;
	public int y;

	public Point(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}
