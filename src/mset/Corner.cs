/*
 * Four corners numbered TopLeft 0 to BottomRight 3.
 */
namespace mset {
	public enum Corner
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}
}
