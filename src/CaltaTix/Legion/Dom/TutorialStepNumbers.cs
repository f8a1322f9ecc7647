/*
 * Names the tutorial steps as ids 0 to 4, from action through to over.
 */
namespace CaltaTix.Legion.Dom
{
    public static class TutorialStepNumbers
    {
        public static int ACTION = 0;

        public static int INVENORY = 1;

        public static int GO_TO_BATTLE = 2;

        public static int CASE_AND_INAPPS = 3;

        public static int OVER = 4;
    }
}
