/*
 * Renders the Xamarin.Forms MyLabel as an Android TextView, with the renderer registered through
 * the ExportRenderer assembly attribute. The native control is created once; text, colour,
 * formatted text and size are pushed when an element is attached, and text, colour and size again
 * when those properties change. TextAll is a separate holder of spanned content, title, size and
 * formatted text.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
[assembly: ExportRenderer(typeof(com.jalletix.prog.MyLabel), typeof(com.jalletix.prog.MyLabelRender))]
namespace com.jalletix.prog
{
   /// <summary>
   /// Plain property holder with no logic.
   /// </summary>
   public class TextAll
    {
        private ISpanned _contentText;
        private string _title;

        private Java.Lang.ICharSequence _textFormatted;
        private Double _textSize;
        public ISpanned ContentText
        {
            get { return _contentText; }
            set { _contentText = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public Double TextSize
        {
            get { return _textSize; }
            set { _textSize = value; }
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get { return _textFormatted; }
            set { _textFormatted = value; }
        }


    }
    public class MyLabelRender : ViewRenderer<MyLabel,Android.Widget.TextView>
    {
      
        public MyLabelRender(Context context) : base(context)
        {
          
        }
             
        protected override void OnElementChanged(ElementChangedEventArgs<MyLabel> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                TextView textView = new TextView(Context);
                // The dark green starting colour is replaced by SetTextColor as soon as an element
                // is attached.
                textView.SetTextColor(Android.Graphics.Color.DarkGreen);
                textView.SetTextIsSelectable(true);
                textView.LinksClickable=true;
                SetNativeControl(textView);
             
            }

            if (e.NewElement != null)
            {            
                // SetTextFormatted runs after SetText and assigns the TextView text again, so at
                // attach time the formatted value is the one displayed.
                SetText();
                SetTextColor();
                SetTextFormatted();
                SetTextSize();
              
            }
        }
        /// <summary>
        /// Only colour, text and size are observed; a later change to TextFormatted is not
        /// reapplied here.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == MyLabel.TextColorProperty.PropertyName)
            {
                SetTextColor();
            }
            else if (e.PropertyName == MyLabel.TextProperty.PropertyName)
            {
                SetText();
              
            }
            else if (e.PropertyName ==MyLabel.TextSizeProperty.PropertyName)
            {
                SetTextSize();
            }
           
        }

        private void SetTextSize()
        {
            // The size is applied in scale-independent pixels.
            Control.SetTextSize(Android.Util.ComplexUnitType.Sp, Convert.ToSingle(Element.TextSize));
        }
        private void SetText()
        {

            // The Spannable buffer lets Linkify add link spans in place for web addresses, emails,
            // phone numbers and map addresses.
            Control.SetText(Element.Text, TextView.BufferType.Spannable);

            Linkify.AddLinks(Control, Android.Text.Util.MatchOptions.All);
           
        }

        private void SetTextColor()
        {
            // Gray is the fallback for Color.Default. Otherwise each 0..1 component is scaled to a
            // byte; a component of 0.5 gives 127, because the cast truncates 127.5.
            Android.Graphics.Color color = Android.Graphics.Color.Gray;
            if (Element.TextColor != Xamarin.Forms.Color.Default)
            {
                Xamarin.Forms.Color clrText = Element.TextColor;
                color = Android.Graphics.Color.Argb((byte)(clrText.A * 255), (byte)(clrText.R * 255), (byte)(clrText.G * 255), (byte)(clrText.B * 255));
            }
            Control.SetTextColor(color);
        }

        private void SetTextFormatted()
        {
            Control.TextFormatted = Element.TextFormatted;
        }
    }
}
