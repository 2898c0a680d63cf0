using Android.Graphics;
using Android.Text;
using Android.Text.Style;

namespace QuariRix
{
    /// <summary>
    /// Draws and measures the spanned text in the given typeface (MainActivity's menu titles).
    /// </summary>
    public class CustomTypefaceSpan : MetricAffectingSpan
    {
        private readonly Typeface typeface;

        public CustomTypefaceSpan(Typeface typeface)
        {
            this.typeface = typeface;
        }

        public override void UpdateDrawState(TextPaint paint)
        {
            paint.SetTypeface(typeface);
        }

        public override void UpdateMeasureState(TextPaint paint)
        {
            paint.SetTypeface(typeface);
        }
    }
}
