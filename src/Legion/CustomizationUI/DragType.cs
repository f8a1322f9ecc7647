/*
 * Drag modes: Position 0, Anchor 1.
 */
namespace Legion.CustomizationUI
{
	public enum DragType
	{
		Position = 0,
		Anchor = 1
	}
}
