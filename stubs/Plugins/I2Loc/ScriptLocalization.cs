// Stand-in for I2 Localization: ScriptLocalization.Get, a term's text from the table; an unknown term comes back as itself.
namespace I2.Loc
{
    public static class ScriptLocalization
    {
        /// <summary>
        /// The term's text from LocalizationManager's table, or the term itself when the table has
        /// none. FixForRTL is accepted and ignored (no right-to-left languages here).
        /// </summary>
        public static string Get(string Term, bool FixForRTL = true)
        {
            string text = LocalizationManager.GetTermTranslation(Term);
            return text ?? Term;
        }
    }
}
