// Stand-in for I2 Localization: LocalizationManager, a term table read from a plain data file.
//
// The table is read once, on first use, from the file named by the environment variable
// LEGION_I2_TERMS, else from "terms.tsv" next to the running assembly; with neither file the table
// is empty. One term a line: "<Term><TAB><Text>"; empty lines and lines starting with '#' are
// skipped; in the text "\n" stands for a new line, "\t" for a tab and "\\" for a backslash.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public const string TermsVariable = "LEGION_I2_TERMS";
        public const string TermsFileName = "terms.tsv";

        private static readonly object _lock = new object();
        private static Dictionary<string, string> _terms;

        private static string _currentLanguageCode = "en";

        public static string CurrentLanguageCode
        {
            get { return _currentLanguageCode; }
            set { _currentLanguageCode = value; }
        }

        /// <summary>
        /// The text of a term, or null when the table has no such term.
        /// </summary>
        public static string GetTermTranslation(string Term)
        {
            if (Term == null)
            {
                return null;
            }
            string text;
            return Terms.TryGetValue(Term, out text) ? text : null;
        }

        private static Dictionary<string, string> Terms
        {
            get
            {
                lock (_lock)
                {
                    if (_terms == null)
                    {
                        _terms = Load(FindTermsFile());
                    }
                    return _terms;
                }
            }
        }

        private static string FindTermsFile()
        {
            string path = Environment.GetEnvironmentVariable(TermsVariable);
            if (!string.IsNullOrEmpty(path))
            {
                return path;
            }
            return Path.Combine(AppContext.BaseDirectory, TermsFileName);
        }

        private static Dictionary<string, string> Load(string path)
        {
            var terms = new Dictionary<string, string>(StringComparer.Ordinal);
            if (!File.Exists(path))
            {
                return terms;
            }
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }
                int tab = line.IndexOf('\t');
                if (tab <= 0)
                {
                    continue;
                }
                terms[line.Substring(0, tab)] = Unescape(line.Substring(tab + 1));
            }
            return terms;
        }

        private static string Unescape(string text)
        {
            if (text.IndexOf('\\') < 0)
            {
                return text;
            }
            var result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    switch (text[i + 1])
                    {
                        case 'n':
                            c = '\n';
                            i++;
                            break;
                        case 't':
                            c = '\t';
                            i++;
                            break;
                        case '\\':
                            i++;
                            break;
                    }
                }
                result.Append(c);
            }
            return result.ToString();
        }
    }
}
