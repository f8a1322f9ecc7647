/*
 * Color encodings: RGB8 0, RGBM8 1, RGBE8 2.
 */
namespace mset
{
	public enum ColorMode
	{
		RGB8,
		RGBM8,
		RGBE8
	}
}
