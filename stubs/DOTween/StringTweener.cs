// Stand-in for DOTween's string tweens (DOTween.To on a string, SetOptions): the end text is revealed letter by letter.
using System;
using System.Collections.Generic;
using System.Text;

namespace DG.Tweening
{
    internal sealed class StringTweener : Tweener
    {
        readonly Func<string> get;
        readonly Action<string> set;
        readonly string end;
        string start;

        internal bool richText;

        internal StringTweener(float duration, Func<string> get, Action<string> set, string end)
        {
            this.duration = duration;
            this.get = get;
            this.set = set;
            this.end = end ?? string.Empty;
        }

        protected override void Startup()
        {
            start = get() ?? string.Empty;
        }

        protected override void Apply(float easedProgress, bool atEnd)
        {
            if (atEnd)
            {
                set(end);
                return;
            }
            List<string> endParts = Split(end, richText);
            int endLetters = CountLetters(endParts);
            int shown = (int)Math.Round(endLetters * (double)easedProgress);
            if (shown < 0) shown = 0;
            if (shown > endLetters) shown = endLetters;

            var sb = new StringBuilder();
            int letters = 0;
            foreach (string part in endParts)
            {
                bool isTag = part.Length > 1 && part[0] == '<';
                if (!isTag)
                {
                    if (letters == shown) break;
                    letters++;
                }
                sb.Append(part);
            }

            // What is left of the old text after the revealed part, shrinking as the tween runs.
            List<string> startParts = Split(start, richText);
            int startLetters = CountLetters(startParts);
            int keep = (int)Math.Round((startLetters - shown) * (1.0 - easedProgress));
            int index = 0;
            foreach (string part in startParts)
            {
                if (keep <= 0) break;
                if (part.Length > 1 && part[0] == '<') continue;
                if (index++ < shown) continue;
                sb.Append(part);
                keep--;
            }
            set(sb.ToString());
        }

        // Letters one by one; with rich text, each whole <tag> is one part that takes no time to show.
        static List<string> Split(string s, bool richText)
        {
            var parts = new List<string>();
            int i = 0;
            while (i < s.Length)
            {
                if (richText && s[i] == '<')
                {
                    int close = s.IndexOf('>', i + 1);
                    if (close > i)
                    {
                        parts.Add(s.Substring(i, close - i + 1));
                        i = close + 1;
                        continue;
                    }
                }
                parts.Add(s[i].ToString());
                i++;
            }
            return parts;
        }

        static int CountLetters(List<string> parts)
        {
            int n = 0;
            foreach (string p in parts)
            {
                if (!(p.Length > 1 && p[0] == '<')) n++;
            }
            return n;
        }
    }
}
