/*
 * Defines a Xamarin.Forms view with no drawing code of its own that stores label settings as
 * bindable properties: text, colour, size and an Android formatted char sequence. Each CLR
 * property only reads or writes its BindableProperty, so values set through bindings or styles and
 * values set in code go to the same store.
 */
using Xamarin.Forms;

namespace com.jalletix.prog
{
    public class MyLabel : View
    {
        /// <summary>
        /// Each name passed to Create must match its CLR wrapper's name, since bindings and XAML
        /// find a property by that name; Text defaults to null.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(propertyName: "Text", returnType: typeof(string), declaringType: typeof(MyLabel), defaultValue: default(string));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(propertyName: "TextColor", returnType: typeof(Color), declaringType: typeof(MyLabel), defaultValue: Color.Default);
        /// <summary>
        /// TextSize defaults to 14 when never set; no unit is attached to the number here.
        /// </summary>
        public static readonly BindableProperty TextSizeProperty = BindableProperty.Create(propertyName: "TextSize", returnType: typeof(double), declaringType: typeof(MyLabel), defaultValue: 14d);
        /// <summary>
        /// TextFormatted holds a Java ICharSequence, which ties this view to Android; it is stored
        /// apart from Text, and setting one does not update the other.
        /// </summary>
        public static readonly BindableProperty TextFormattedProperty = BindableProperty.Create(propertyName: "TextFormatted", returnType: typeof(Java.Lang.ICharSequence), declaringType: typeof(MyLabel), defaultValue: default(Java.Lang.ICharSequence));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
        public double TextSize
        {
            get { return (double)GetValue(TextSizeProperty); }
            set { SetValue(TextSizeProperty, value); }
        }
        public Java.Lang.ICharSequence TextFormatted
        {
            get { return (Java.Lang.ICharSequence)GetValue(TextFormattedProperty); }
            set { SetValue(TextFormattedProperty, value); }
        }
    }
}
