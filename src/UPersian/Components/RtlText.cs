/*
 * A Text component whose text getter returns right-to-left-fixed text. It lays the raw text out at
 * the current rect size to find where lines wrap, inserts explicit breaks at those points, and
 * runs UPersianUtils.RtlFix on the result, so each visual line is fixed on its own. BaseText gives
 * the raw stored text.
 */
using System.Collections.Generic;
using UPersian.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace UPersian.Components
{
    [AddComponentMenu("UI/RtlText")]
    public class RtlText : Text
    {
        protected char LineEnding = '\n';

        public string BaseText
        {
            get
            {
                return base.text;
            }
        }

        public override string text
        {
            get
            {
                string text = base.text;
                this.cachedTextGenerator.Populate(text, this.GetGenerationSettings(this.rectTransform.rect.size));
                // The cast gives null when lines is not a List, and the getter then returns null.
                List<UILineInfo> lines = this.cachedTextGenerator.lines as List<UILineInfo>;
                if (lines == null)
                {
                    return null;
                }
                if (lines.Count <= 1)
                {
                    return UPersianUtils.RtlFix(text);
                }
                string temp = string.Empty;
                for (int i = 0; i < lines.Count; i++)
                {
                    if (i < lines.Count - 1)
                    {
                        int index = lines[i].startCharIdx;
                        int count = lines[i + 1].startCharIdx - lines[i].startCharIdx;
                        temp += text.Substring(index, count);
                        // Adds LineEnding only where the wrap was soft. For "abcdef" wrapped after
                        // three characters, the result is "abc\ndef", while a line that already
                        // ends in '\n' or '\r' gets no extra break.
                        if (temp.Length > 0 && temp[temp.Length - 1] != '\n' && temp[temp.Length - 1] != '\r')
                        {
                            temp += LineEnding;
                        }
                    }
                    else
                    {
                        // The last line runs to the end of the text.
                        temp += text.Substring(lines[i].startCharIdx);
                    }
                }
                return UPersianUtils.RtlFix(temp);
            }
            set
            {
                base.text = value;
            }
        }
    }
}
