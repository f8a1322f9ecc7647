/*
 * Sizes stored as exponents: _16 is 4, since 1 << 4 is 16, and _1024 is 10.
 */
namespace mset
{
	public enum TexSize
	{
		_16 = 4,
		_32,
		_64,
		_128,
		_256,
		_512,
		_1024
	}
}
