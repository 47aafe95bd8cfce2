/*
 * Prepares Arabic text for display by passing it through ArabicFixerTool.FixLine one line at a
 * time. The three-argument Fix does the work. It stores the tashkeel and numeral options in
 * ArabicFixerTool's static fields, so they stay set for any later FixLine call, and then fixes
 * each line. The one-argument overload uses tashkeel off and Hindu numerals on. The rtl=false
 * overload fixes only the non-Latin runs of mixed text.
 */
using System;

namespace ArabicSupport
{
    public class ArabicFixer
    {
        /// <summary>
        /// Fixes Arabic text for showing.
        /// </summary>
        /// <param name="str"> Arabic string.</param> 
        public static string Fix(string str)
        {
            return Fix(str, false, true);
        }

        /// <summary>
        /// Fixes Arabic text for showing.
        /// </summary>
        /// <param name="str"> Arabic string.</param>         
        /// <param name="rtl"> To use in normal cases, don't changes default. </param>
        public static string Fix(string str, bool rtl)
        {
            if (rtl)
            {
                return Fix(str);
            }
            else
            {
                string[] words = str.Split(' ');
                string temps = "";
                string result = "";
                foreach (string word in words)
                {
                    // A word counts as Latin when the character at its middle index, after
                    // lowercasing, is a lowercase letter. Uncased scripts such as Arabic never
                    // pass IsLower. For example, "Hello" checks 'l' and is Latin, while "123"
                    // checks '2' and joins the pending non-Latin run.
                    if (word.Length > 0 && char.IsLower(word.ToLower()[word.Length / 2]))
                    {
                        // Assuming latin text				
                        result += Fix(temps) + word + " ";
                        temps = "";
                    }
                    else
                    {
                        // Assuming arabic text
                        temps += word + " ";
                    }
                }
                // Fixes a final run of non-Latin words that no Latin word followed.
                if (temps != string.Empty)
                {
                    result += Fix(temps);
                }
                return result;
            }
        }

        /// <summary>
        /// Fixes Arabic text for showing.
        /// </summary>
        /// <param name="str"> Arabic string.</param>
        /// <param name="showTashkeel"> Shows Tashkeel, if true.</param>
        /// <param name="useHinduNumbers"> Shows Numbers in Indian Style, if true else shows European numbers.</param>
        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
        {
            // These are static, so the options apply to every caller until the next three-argument
            // Fix.
            ArabicFixerTool.showTashkeel = showTashkeel;
            ArabicFixerTool.useHinduNumbers = useHinduNumbers;

            // Turns bare line feeds into Environment.NewLine, because the split below looks only
            // for Environment.NewLine.
            if (str.Contains("\n"))
                str = str.Replace("\n", Environment.NewLine);

            if (str.Contains(Environment.NewLine))
            {
                // If no delimiter found in the string,
                // tokens[0] contains the original String
                string[] tokens = str.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

                if (tokens.Length == 0)
                {
                    return ArabicFixerTool.FixLine(str);
                }
                else if (tokens.Length == 1)
                {
                    return ArabicFixerTool.FixLine(str);
                }
                else
                {
                    // Each line is fixed on its own and the lines are rejoined with
                    // Environment.NewLine, so FixLine never sees a line break and the line order
                    // is kept.
                    string result = ArabicFixerTool.FixLine(tokens[0]);
                    int i = 1;
                    if (tokens.Length > 1)
                        for (; i < tokens.Length; i++)
                            result = result + Environment.NewLine + ArabicFixerTool.FixLine(tokens[i]);
                    return result;
                }
            }
            else
            {
                return ArabicFixerTool.FixLine(str);
            }
        }
    }
}
