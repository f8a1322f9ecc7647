/*
 * A do-nothing tutorial step whose shared STUB instance marks an empty slot. It is always done,
 * has empty prompt text and uses the center position.
 */
namespace CaltaTix.Legion.MainMenu.Tutorial
{
	public class StubStep : MenuTutorialStep
	{
		public StubStep()
		{
		}

		public static StubStep STUB = new StubStep();

		public void Init()
		{
			
		}

		public void Dispose()
		{
			
		}

		public bool IsDone
		{
			get{ return true; }
		}

		public string PromptText
		{
			get{ return string.Empty; }
		}

		public PromptPosition PromptPosition
		{
			get{ return PromptPosition.Center; }
		}

		public void Update()
		{
			
		}
	}
}
