/*
 * Binary tags numbered from 1: Array 1 up to FloatValue 7.
 */
namespace SimpleJSON
{
	public enum JSONBinaryTag
	{
		Array = 1,
		Class,
		Value,
		IntValue,
		DoubleValue,
		BoolValue,
		FloatValue
	}
}
