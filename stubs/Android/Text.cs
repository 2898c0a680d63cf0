// Stand-in of the Android platform (Android.Text, Android.Text.Style) for running the app here:
// styled text is kept as its plain text plus the spans set on it.
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Android.Graphics;

namespace Android.Text
{
    public enum SpanTypes { InclusiveExclusive = 17, InclusiveInclusive = 18, ExclusiveExclusive = 33, ExclusiveInclusive = 34 }

    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public class SpannableString : ISpanned
    {
        readonly string text;
        readonly List<object> spans = new List<object>();

        public SpannableString(string text)
        {
            this.text = text ?? "";
        }

        public SpannableString(Java.Lang.ICharSequence text) : this(text?.ToString())
        {
        }

        public void SetSpan(object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > text.Length || start > end)
            {
                throw new System.IndexOutOfRangeException("setSpan (" + start + " ... " + end + ") ends beyond length " + text.Length);
            }
            spans.Add(what);
        }

        public override string ToString() => text;
    }

    public static class Html
    {
        // Plain text of the HTML: line breaks for <br> and block ends, tags and style blocks dropped.
        public static ISpanned FromHtml(string source)
        {
            var s = Regex.Replace(source ?? "", @"<(style|script)[^>]*>.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\s+", " ");
            s = Regex.Replace(s, @"<br\s*/?>|</?(p|div|tr|h\d|li)(\s[^>]*)?>", "\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, "<[^>]*>", "");
            s = Regex.Replace(s, @"( *\n *)+", "\n");
            return new SpannableString(WebUtility.HtmlDecode(s).Trim());
        }
    }

    public class TextPaint : Paint
    {
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle
    {
        public abstract void UpdateDrawState(TextPaint tp);
    }

    public abstract class MetricAffectingSpan : CharacterStyle
    {
        public abstract void UpdateMeasureState(TextPaint textPaint);
    }
}
