using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using ICharSequence = Java.Lang.ICharSequence;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Color = Android.Graphics.Color;

namespace com.jalletix.prog
{
    public class ICharTitle
    {
        public ICharSequence CharSequence;

        /// <summary>
        /// r must not be null; its bounds are changed on the caller's drawable.
        /// </summary>
        public ICharTitle(Drawable r, string title)
        {
            CharSequence = MenuIconWithText(r, title);
        }

        private ICharSequence MenuIconWithText(Drawable r, string title)
        {
            r.SetBounds(0, 0, r.IntrinsicWidth, r.IntrinsicHeight);
            /* ImageSpan is a ReplacementSpan in Android
            so only one ImageSpan is supported per span of text. 
            Android will automatically not draw any text or other spans that are contained within the span that the ImageSpan is attached to.*/

            var sb = new SpannableString("   " + title);
            var imageSpan = new ImageSpan(r, SpanAlign.Baseline);
            // The span covers only the first character, which the image replaces. The remaining
            // two spaces keep the title off the icon.
            sb.SetSpan(imageSpan, 0, 1, SpanTypes.ExclusiveExclusive);
            return sb;
        }
    }
}
