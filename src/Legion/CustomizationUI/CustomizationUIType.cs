/*
 * UI element kinds with explicit values 0, 1 and 2.
 */
namespace Legion.CustomizationUI
{
	public enum CustomizationUIType
	{
		InteractibleControl = 0,
		ZoneControl = 1,
		BlockerElement = 2
	}
}
