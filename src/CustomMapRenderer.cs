/*
 * Android renderer registered for every Xamarin.Forms NavigationPage that restyles the action bar
 * title from the current page's FB2 book. OnViewAdded captures the activity's action bar into a
 * field that SetCustomView writes to, so it must run before any title update. OnElementChanged and
 * the CurrentPage and Height property changes each treat the current page as an Fb2Page and
 * rebuild the title and subtitle. The current page must therefore be an Fb2Page.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using FB2Library;
using ICharSequence = Java.Lang.ICharSequence;

[assembly: ExportRenderer(typeof(NavigationPage), typeof(com.jalletix.prog.CustomMapRenderer))]
namespace com.jalletix.prog
{
    public class CustomMapRenderer : NavigationRenderer
    {
        /// <summary>
        /// Taken from the hosting activity in OnViewAdded and null until then.
        /// </summary>
        private ActionBar actionBar;
        /// <summary>
        /// Icon bytes of the current page, refreshed on element change and on Height change but not
        /// on CurrentPage change.
        /// </summary>
        private byte[] ImageByte;

        public CustomMapRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
            // On detach there is no new page to style.
            if (e.NewElement == null)
            {
                return;
            }
            e.NewElement.BarBackgroundColor = Xamarin.Forms.Color.FromHex("#333333");
            ImageByte = ((Fb2Page)e.NewElement.CurrentPage).ImageIcon;
            SetCustomView(((Fb2Page)e.NewElement.CurrentPage).FileFb2, e.NewElement.CurrentPage.Title, false);
       }

        /// <summary>
        /// The FB2 main body title wins over the page title when it renders to non-empty text. With
        /// two or more title paragraphs, the first becomes the title and the second the subtitle,
        /// e.g. TitleData ["Part One", "The Start"] gives title "Part One" and subtitle "The
        /// Start". With one paragraph, the whole title text is used and the subtitle stays empty.
        /// The second flag decides whether the title is shown.
        /// </summary>
        private void SetCustomView(FB2Library.FB2File view, string title, bool second)
        {

            ImageView imageView = new ImageView(Context);
            string subTitle = "";
            if(view != null)
            {
                if (ImageByte != null)
                {
                    BitmapDrawable imageDrawable = new BitmapDrawable(Context.Resources, BitmapFactory.DecodeByteArray(ImageByte, 0, ImageByte.Length));
                    imageView.SetImageDrawable(imageDrawable);
                }
                if(view.MainBody.Title != null && view.MainBody.Title.ToString() != "")
                {
                    if(view.MainBody.Title.TitleData.Count > 1)
                    {
                        title = view.MainBody.Title.TitleData[0].ToString();
                        subTitle = view.MainBody.Title.TitleData[1].ToString();
                    }
                    else
                    {
                        title = view.MainBody.Title.ToString();
                    }
                }
            }
            
            var spannable = new SpannableString(title);
            // The whole title is drawn at 0.8 of the default text size.
            spannable.SetSpan(new RelativeSizeSpan(0.8f), 0, spannable.Length(), SpanTypes.ExclusiveExclusive);
            actionBar.TitleFormatted =  spannable;
            // An empty subtitle leaves whatever subtitle the bar already holds.
            if (subTitle != "") 
            {
                spannable = new SpannableString(subTitle);
                spannable.SetSpan(new RelativeSizeSpan(0.9f), 0, spannable.Length(), SpanTypes.ExclusiveExclusive);
                spannable.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.White), 0, spannable.Length(), SpanTypes.ExclusiveExclusive);
                actionBar.SubtitleFormatted = spannable;
            }
            // The title is shown only when second is true, which here comes only from the Height
            // change.
            actionBar.SetDisplayShowTitleEnabled(second);
            actionBar.SetDisplayHomeAsUpEnabled(true);
            actionBar.SetDisplayShowCustomEnabled(false);
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // A page switch reuses the icon bytes cached earlier.
            if (e.PropertyName.Equals("CurrentPage"))
            {
                SetCustomView(((Fb2Page)((NavigationPage)sender).CurrentPage).FileFb2, ((NavigationPage)sender).CurrentPage.Title, false);
            }
            if (e.PropertyName.Equals("Height"))
            {
                ImageByte = ((Fb2Page)((NavigationPage)sender).CurrentPage).ImageIcon;
                SetCustomView(((Fb2Page)((NavigationPage)sender).CurrentPage).FileFb2, ((NavigationPage)sender).CurrentPage.Title, true);
            }
        }

        public override void OnViewAdded(Android.Views.View child)
        {
            base.OnViewAdded(child);
            // The child's Context must be an Activity; its icon is replaced with a transparent
            // drawable so no icon is drawn.
            actionBar = ((Activity)child.Context).ActionBar;
            actionBar.SetIcon(new ColorDrawable(Xamarin.Forms.Color.Transparent.ToAndroid()));
        }
    }
}
