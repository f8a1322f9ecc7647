/*
 * Where a tutorial prompt sits: Center 0, then Top, Down, Left and Right.
 */
namespace CaltaTix.Legion.MainMenu.Tutorial
{
	public enum PromptPosition
	{
		Center,
		Top,
		Down,
		Left,
		Right
	}
}
