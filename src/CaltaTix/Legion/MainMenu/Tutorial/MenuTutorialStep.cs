/*
 * One menu tutorial step: Init and Dispose bracket it, Update advances it, and IsDone, PromptText
 * and PromptPosition report its state.
 */
namespace CaltaTix.Legion.MainMenu.Tutorial
{
	public interface MenuTutorialStep
	{
		void Init ();
		void Dispose ();
		bool IsDone { get; }
		string PromptText { get; }
		PromptPosition PromptPosition { get; }
		void Update ();
	}
}
