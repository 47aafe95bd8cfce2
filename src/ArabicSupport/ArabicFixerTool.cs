using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    /// <summary>
    /// Shapes one line of Arabic or Persian text into presentation forms and turns it
    /// into visual order for a left-to-right renderer (ArabicFixer sets the options).
    /// </summary>
    internal static class ArabicFixerTool
    {
        internal static bool showTashkeel;
        internal static bool useHinduNumbers;

        // letter, isolated, final, initial, medial; 0 where the letter has no such form:
        // no final form = non-joining, no initial form = joins only the letter before it.
        private static readonly int[,] Table =
        {
            { 0x0621, 0xFE80, 0, 0, 0 },                // hamza
            { 0x0622, 0xFE81, 0xFE82, 0, 0 },           // alef with madda
            { 0x0623, 0xFE83, 0xFE84, 0, 0 },           // alef with hamza above
            { 0x0624, 0xFE85, 0xFE86, 0, 0 },           // waw with hamza
            { 0x0625, 0xFE87, 0xFE88, 0, 0 },           // alef with hamza below
            { 0x0626, 0xFE89, 0xFE8A, 0xFE8B, 0xFE8C }, // yeh with hamza
            { 0x0627, 0xFE8D, 0xFE8E, 0, 0 },           // alef
            { 0x0628, 0xFE8F, 0xFE90, 0xFE91, 0xFE92 }, // beh
            { 0x0629, 0xFE93, 0xFE94, 0, 0 },           // teh marbuta
            { 0x062A, 0xFE95, 0xFE96, 0xFE97, 0xFE98 }, // teh
            { 0x062B, 0xFE99, 0xFE9A, 0xFE9B, 0xFE9C }, // theh
            { 0x062C, 0xFE9D, 0xFE9E, 0xFE9F, 0xFEA0 }, // jeem
            { 0x062D, 0xFEA1, 0xFEA2, 0xFEA3, 0xFEA4 }, // hah
            { 0x062E, 0xFEA5, 0xFEA6, 0xFEA7, 0xFEA8 }, // khah
            { 0x062F, 0xFEA9, 0xFEAA, 0, 0 },           // dal
            { 0x0630, 0xFEAB, 0xFEAC, 0, 0 },           // thal
            { 0x0631, 0xFEAD, 0xFEAE, 0, 0 },           // reh
            { 0x0632, 0xFEAF, 0xFEB0, 0, 0 },           // zain
            { 0x0633, 0xFEB1, 0xFEB2, 0xFEB3, 0xFEB4 }, // seen
            { 0x0634, 0xFEB5, 0xFEB6, 0xFEB7, 0xFEB8 }, // sheen
            { 0x0635, 0xFEB9, 0xFEBA, 0xFEBB, 0xFEBC }, // sad
            { 0x0636, 0xFEBD, 0xFEBE, 0xFEBF, 0xFEC0 }, // dad
            { 0x0637, 0xFEC1, 0xFEC2, 0xFEC3, 0xFEC4 }, // tah
            { 0x0638, 0xFEC5, 0xFEC6, 0xFEC7, 0xFEC8 }, // zah
            { 0x0639, 0xFEC9, 0xFECA, 0xFECB, 0xFECC }, // ain
            { 0x063A, 0xFECD, 0xFECE, 0xFECF, 0xFED0 }, // ghain
            { 0x0640, 0x0640, 0x0640, 0x0640, 0x0640 }, // tatweel
            { 0x0641, 0xFED1, 0xFED2, 0xFED3, 0xFED4 }, // feh
            { 0x0642, 0xFED5, 0xFED6, 0xFED7, 0xFED8 }, // qaf
            { 0x0643, 0xFED9, 0xFEDA, 0xFEDB, 0xFEDC }, // kaf
            { 0x0644, 0xFEDD, 0xFEDE, 0xFEDF, 0xFEE0 }, // lam
            { 0x0645, 0xFEE1, 0xFEE2, 0xFEE3, 0xFEE4 }, // meem
            { 0x0646, 0xFEE5, 0xFEE6, 0xFEE7, 0xFEE8 }, // noon
            { 0x0647, 0xFEE9, 0xFEEA, 0xFEEB, 0xFEEC }, // heh
            { 0x0648, 0xFEED, 0xFEEE, 0, 0 },           // waw
            { 0x0649, 0xFEEF, 0xFEF0, 0xFBE8, 0xFBE9 }, // alef maksura
            { 0x064A, 0xFEF1, 0xFEF2, 0xFEF3, 0xFEF4 }, // yeh
            { 0x067E, 0xFB56, 0xFB57, 0xFB58, 0xFB59 }, // peh
            { 0x0686, 0xFB7A, 0xFB7B, 0xFB7C, 0xFB7D }, // tcheh
            { 0x0698, 0xFB8A, 0xFB8B, 0, 0 },           // jeh
            { 0x06A9, 0xFB8E, 0xFB8F, 0xFB90, 0xFB91 }, // keheh
            { 0x06AF, 0xFB92, 0xFB93, 0xFB94, 0xFB95 }, // gaf
            { 0x06C0, 0xFBA4, 0xFBA5, 0, 0 },           // heh with yeh above
            { 0x06CC, 0xFBFC, 0xFBFD, 0xFBFE, 0xFBFF }, // farsi yeh
        };

        // alef after lam -> lam-alef ligature, isolated and final
        private static readonly int[,] LamAlef =
        {
            { 0x0622, 0xFEF5, 0xFEF6 },
            { 0x0623, 0xFEF7, 0xFEF8 },
            { 0x0625, 0xFEF9, 0xFEFA },
            { 0x0627, 0xFEFB, 0xFEFC },
        };

        private const string Mirrored = "()[]{}<>\u00AB\u00BB";
        private const int R = 0, L = 1, Number = 2, Neutral = 3;

        private static readonly Dictionary<char, int> rows = new Dictionary<char, int>();

        static ArabicFixerTool()
        {
            for (int i = 0; i < Table.GetLength(0); i++)
                rows[(char)Table[i, 0]] = i;
        }

        /// <summary>
        /// Shapes the letters of one line and turns it for a left-to-right renderer.
        /// </summary>
        internal static string FixLine(string line)
        {
            StringBuilder text = new StringBuilder();
            foreach (char c in line)
            {
                if (!IsTashkeel(c) || showTashkeel)
                    text.Append(ToDigits(c));
            }
            string s = text.ToString();
            // Text already shaped (ArabicRunTime hands the field's shown text back in) stays as it is.
            if (IsShaped(s))
                return s;

            // Shape: each unit is one letter (or other character) with the tashkeel that follows it.
            List<string> units = new List<string>();
            int skip = -1;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (i == skip)
                    continue;
                if (IsTashkeel(c) && units.Count > 0)
                {
                    units[units.Count - 1] += c;
                    continue;
                }
                int row;
                if (!rows.TryGetValue(c, out row))
                {
                    units.Add(c.ToString());
                    continue;
                }
                int previous = Neighbour(s, i, -1);
                int next = Neighbour(s, i, 1);
                bool joinsPrevious = Form(c, 2) != 0 && previous >= 0 && Form(s[previous], 3) != 0;
                bool joinsNext = Form(c, 3) != 0 && next >= 0 && Form(s[next], 2) != 0;
                int ligature = c == '\u0644' && next >= 0 ? LigatureRow(s[next]) : -1;
                if (ligature >= 0)
                {
                    units.Add(((char)LamAlef[ligature, joinsPrevious ? 2 : 1]).ToString());
                    skip = next;
                }
                else
                {
                    units.Add(((char)Table[row, joinsPrevious ? (joinsNext ? 4 : 2) : (joinsNext ? 3 : 1)]).ToString());
                }
            }

            // Resolve each unit's direction: right-to-left letters, Latin (and numbers after Latin),
            // numbers, and neutrals, which take the side of their neighbours only when both are Latin.
            int n = units.Count;
            int[] kinds = new int[n];
            bool anyRtl = false;
            int lastStrong = R;
            for (int i = 0; i < n; i++)
            {
                char c = units[i][0];
                if (IsDigit(c))
                    kinds[i] = lastStrong == L ? L : Number;
                else if (c >= '\u0590' && c <= '\u08FF' || c >= '\uFB1D' && c <= '\uFDFF' || c >= '\uFE70' && c <= '\uFEFC')
                    kinds[i] = lastStrong = R;
                else if (char.IsLetter(c))
                    kinds[i] = lastStrong = L;
                else
                    kinds[i] = Neutral;
                anyRtl |= kinds[i] == R;
            }
            if (!anyRtl)
                return s;
            for (int i = 0; i < n; i++)
            {
                char c = units[i][0];
                bool between = i > 0 && i < n - 1 && kinds[i - 1] == Number && kinds[i + 1] == Number && ",.:/+-".IndexOf(c) >= 0;
                bool percent = c == '%' && (i > 0 && kinds[i - 1] == Number || i < n - 1 && kinds[i + 1] == Number);
                if (kinds[i] == Neutral && (between || percent))
                    kinds[i] = Number;
            }
            int start = 0;
            while (start < n)
            {
                int end = start + 1;
                while (kinds[start] == Neutral && end < n && kinds[end] == Neutral)
                    end++;
                if (kinds[start] == Neutral)
                {
                    int kind = start > 0 && kinds[start - 1] == L && end < n && kinds[end] == L ? L : R;
                    for (int i = start; i < end; i++)
                        kinds[i] = kind;
                }
                start = end;
            }

            // Turn the line: right-to-left from the end, each run of Latin text or numbers kept in order.
            StringBuilder result = new StringBuilder();
            for (int i = n - 1; i >= 0; i--)
            {
                if (kinds[i] == R)
                {
                    int m = Mirrored.IndexOf(units[i][0]);
                    result.Append(m >= 0 ? Mirrored[m ^ 1].ToString() : units[i]);
                    continue;
                }
                int first = i;
                while (first > 0 && kinds[first - 1] != R)
                    first--;
                for (int j = first; j <= i; j++)
                    result.Append(units[j]);
                i = first;
            }
            return result.ToString();
        }

        // True when the text holds presentation forms and no letter left to shape.
        private static bool IsShaped(string s)
        {
            bool shaped = false;
            foreach (char c in s)
            {
                if (rows.ContainsKey(c) && c != '\u0640')
                    return false;
                shaped |= c >= '\uFB50' && c <= '\uFEFC';
            }
            return shaped;
        }

        private static bool IsTashkeel(char c)
        {
            return c >= '\u064B' && c <= '\u0652';
        }

        private static bool IsDigit(char c)
        {
            return c >= '0' && c <= '9' || c >= '\u0660' && c <= '\u0669' || c >= '\u06F0' && c <= '\u06F9';
        }

        private static char ToDigits(char c)
        {
            if (useHinduNumbers && c >= '0' && c <= '9')
                return (char)(c - '0' + 0x0660);
            if (!useHinduNumbers && c >= '\u0660' && c <= '\u0669')
                return (char)(c - 0x0660 + '0');
            if (!useHinduNumbers && c >= '\u06F0' && c <= '\u06F9')
                return (char)(c - 0x06F0 + '0');
            return c;
        }

        // Index of the nearest character before (step -1) or after (step 1) that is not tashkeel, or -1.
        private static int Neighbour(string s, int i, int step)
        {
            int j = i + step;
            while (j >= 0 && j < s.Length && IsTashkeel(s[j]))
                j += step;
            return j >= 0 && j < s.Length ? j : -1;
        }

        // The letter's form in a column of Table (2 final, 3 initial), 0 when it has none.
        private static int Form(char c, int column)
        {
            int row;
            return rows.TryGetValue(c, out row) ? Table[row, column] : 0;
        }

        private static int LigatureRow(char c)
        {
            for (int i = 0; i < LamAlef.GetLength(0); i++)
            {
                if (LamAlef[i, 0] == c)
                    return i;
            }
            return -1;
        }
    }
}
