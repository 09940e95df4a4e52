// Stands for the Syncfusion spell checker (SpellCheckerAdv and its editor interfaces), a paid
// library that no registry serves. The stand-in checks the words of the text against the word
// list at DictionaryPath and CustomDictionaryPath (one word a line; a Hunspell .dic file also
// reads, its affix flags ignored). Where no dictionary is found it checks nothing and says so.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    /// <summary>
    /// The text editor a spell check works on.
    /// </summary>
    public interface ISpellCheckerAdvEditorTools
    {
        Control ControlToCheck { get; set; }
        string CurrentWord { get; set; }
        string Text { get; set; }
        void SelectText(int inStart, int inLength);
    }

    /// <summary>
    /// Wraps a text box for SpellCheckerAdv.SpellCheck.
    /// </summary>
    public class SpellCheckerAdvEditorWrapper
    {
        public SpellCheckerAdvEditorWrapper(Control inControl)
        {
            Control = inControl;
        }

        internal Control Control { get; }
    }

    public class SpellCheckerAdv
    {
        private HashSet<string> mWords;
        private bool mToldNoDictionary;

        public CultureInfo Culture { get; set; }
        public string CustomDictionaryPath { get; set; }
        public IList<string> Dictionaries { get; set; }
        public string DictionaryPath { get; set; }

        public void PerformSpellCheckForControl(ISpellCheckerAdvEditorTools inEditor)
        {
            if (inEditor == null)
                return;
            Check(inEditor.Text, (start, length) => inEditor.SelectText(start, length));
        }

        public void SpellCheck(SpellCheckerAdvEditorWrapper inWrapper)
        {
            Control c = inWrapper?.Control;
            if (c == null)
                return;
            Check(c.Text, (start, length) => (c as TextBoxBase)?.Select(start, length));
        }

        private void Check(string inText, Action<int, int> inSelect)
        {
            if (!LoadWords())
            {
                if (!mToldNoDictionary)
                    MessageBox.Show("No spelling dictionary was found (" + DictionaryPath + "), so the text was not checked.", "Spell Checker");
                mToldNoDictionary = true;
                return;
            }

            List<Match> unknown = Regex.Matches(inText ?? "", @"\p{L}[\p{L}']*").Cast<Match>()
                .Where(m => !mWords.Contains(m.Value.Trim('\'')))
                .ToList();
            if (unknown.Count == 0)
            {
                MessageBox.Show("No spelling errors were found.", "Spell Checker");
                return;
            }

            inSelect(unknown[0].Index, unknown[0].Length);
            MessageBox.Show("Words not in the dictionary:\n" + string.Join(", ", unknown.Select(m => m.Value).Distinct()), "Spell Checker");
        }

        private bool LoadWords()
        {
            if (mWords != null)
                return true;

            HashSet<string> words = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            bool found = false;
            foreach (string path in new[] { DictionaryPath, CustomDictionaryPath })
            {
                string file = Locate(path);
                if (file == null)
                    continue;
                found = true;
                foreach (string line in File.ReadLines(file))
                {
                    string w = line.Split('/')[0].Trim();
                    if (w.Length > 0 && !w.All(char.IsDigit))
                        words.Add(w);
                }
            }
            if (!found)
                return false;
            mWords = words;
            return true;
        }

        private static string Locate(string inPath)
        {
            if (string.IsNullOrEmpty(inPath))
                return null;
            if (File.Exists(inPath))
                return inPath;
            string local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, inPath);
            return File.Exists(local) ? local : null;
        }
    }
}
