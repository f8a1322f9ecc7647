/*
 * Quality options: ultra 0, high 1, medium 2, low 3, custom 4.
 */
namespace mset
{
	public enum Quality
	{
		ultra,
		high,
		medium,
		low,
		custom
	}
}
