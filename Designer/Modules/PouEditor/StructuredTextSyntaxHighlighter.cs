/*
 * Recolours a RichTextBox holding Structured Text. It first resets all text to the default colour
 * and the given font, then colours keywords, then single-line comments, and finally restores the
 * user's selection. Keyword matching ignores case and uses whole-word boundaries. Layout is
 * suspended for the whole pass and resumed even if a step throws.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Designer.Modules.PouEditor
{
    public static class StructuredTextSyntaxHighlighter
    {
        private static readonly Regex KeywordRegex = new Regex(
            @"\b(IF|THEN|ELSE|ELSIF|END_IF|AND|OR|NOT|TRUE|FALSE|RUN)\b",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Color KeywordColor = Color.FromArgb(0x56, 0x9C, 0xD6);
        private static readonly Color CommentColor = Color.FromArgb(0x57, 0xA6, 0x4A);
        private static readonly Color DefaultColor = SystemColors.WindowText;

        public static void Apply(RichTextBox box, Font font)
        {
            if (box == null) return;
            // The selection is saved because each colouring step moves it; it is put back near the
            // end.
            int selStart = box.SelectionStart;
            int selLen = box.SelectionLength;
            box.SuspendLayout();
            try
            {
                string s = box.Text ?? string.Empty;
                box.SelectAll();
                box.SelectionColor = DefaultColor;
                box.SelectionFont = font;
                box.Select(0, 0);
                foreach (Match m in KeywordRegex.Matches(s))
                {
                    box.Select(m.Index, m.Length);
                    box.SelectionColor = KeywordColor;
                    box.SelectionFont = font;
                }
                // Comments are coloured after keywords, so a keyword inside a comment keeps the
                // comment colour.
                string[] lines = s.Split('\n');
                int pos = 0;
                for (int li = 0; li < lines.Length; li++)
                {
                    string line = lines[li];
                    int cIdx = line.IndexOf("(*", StringComparison.Ordinal);
                    if (cIdx >= 0)
                    {
                        int end = line.IndexOf("*)", cIdx, StringComparison.Ordinal);
                        // For "x (* note", cIdx is 2 and there is no closing mark, so the comment
                        // runs to the end of the line with length 7. For "(*a*) b", end is 3,
                        // giving length 5. Only the first comment on each line is coloured, and a
                        // comment spanning lines is coloured only to the end of its first line.
                        int cLen = end >= 0 ? (end - cIdx + 2) : (line.Length - cIdx);
                        box.Select(pos + cIdx, cLen);
                        box.SelectionColor = CommentColor;
                        box.SelectionFont = font;
                    }
                    // Adds one for the '\n' that Split removed, so pos stays the offset of the
                    // next line in the full text.
                    pos += line.Length + 1;
                }
                box.Select(Math.Min(selStart, box.TextLength), selLen);
                // At a bare caret this sets the colour typing goes on in; a selection keeps the
                // colours just applied.
                if (selLen == 0)
                {
                    box.SelectionColor = DefaultColor;
                    box.SelectionFont = font;
                }
            }
            finally { box.ResumeLayout(); }
        }
    }
}
