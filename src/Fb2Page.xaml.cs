/*
 * Opens an FB2 book each time the page appears, parses it asynchronously with FB2Reader, turns it
 * into HTML through Fb2Html and shows it in a CustomWebView placed in row 0 of bodyGaride. The
 * reading position is kept in shared preferences under the file name plus "_Now", and the value
 * under "_Hight" becomes the slider maximum, so the slider, the page counter and the navigation
 * bar all work from those keys. Taps in the web view toggle the navigation bar or refresh the
 * slider. The contents and search dialogs set FindString on the web view and then call
 * NavigationVisible. SaveDoc copies the book from the app assets to the public Downloads folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using com.jalletix.prog;
using FB2Library;
using FB2Library.Elements;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Preferences;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Android.Text.Util;
using Android.Text;

namespace com.jalletix.prog
{
    public partial class Fb2Page : ContentPage
    {
       
        /// <summary>
        /// Cover bytes taken from Fb2Html.ImageByte after a load; when null, OnImage shows a toast
        /// instead of the picture and OnContent leaves out the dialog icon.
        /// </summary>
        public byte[] ImageIcon { get; set; }
        public FB2File FileFb2 { get; set; }
        private string fileName;
        private string path;
        private Context context;
        
        private CustomWebView customWebView;
        private int height = 0;
        private int width = 0;

        /// <summary>
        /// Filled by DownloadClicked; OnClickListener indexes it with the dialog item position,
        /// which works because OnContent builds its items in the same order.
        /// </summary>
        private List<Contents> ContentBook;
        private ISpannable[] items;       
        private ISharedPreferences prefs;

        /// <summary>
        /// Applying [Obsolete] to a member suppresses the compiler's obsolete warnings inside it,
        /// such as the one for Forms.Context.
        /// </summary>
        [Obsolete]
        public Fb2Page(string _fileName, string _path, int _height, int _width)
        {
            InitializeComponent();           
            context = Forms.Context;
            prefs = PreferenceManager.GetDefaultSharedPreferences(context);
            fileName = _fileName;
            path = _path;

            height = _height;
            width = _width;

            // Every ".fb2" occurrence is removed and a space is added in front, so "Book.fb2"
            // becomes the title " Book".
            this.Title =" "+ _fileName.Replace(".fb2", "");

        }
       
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        [Obsolete]
        protected override void OnAppearing()
        {
            // DownloadClicked runs on every appearance, not only the first, and each run adds a
            // new frame to bodyGaride and saves a new history entry.
            base.OnAppearing();            
            DownloadClicked(null, null);

        }

        [Obsolete]
        private async void DownloadClicked(object sender, EventArgs args)
        {
            try
            {
                Stream stream = new MemoryStream();
                DataWork dataWork = new DataWork();
             
                // Three sources: the asset root, the assets' "Content/" folder, or a file on disk
                // at path plus fileName.
                if (path == "file///android_asset/")
                {
                   stream = context.Resources.Assets.Open(fileName);
                }
                else if (path == "file:///android_asset/Content/")
                {
                    // Backslash names keep only the first folder and the last segment:
                    // "Sub\Book.fb2" becomes "Sub/Book.fb2", and "A\B\C.fb2" becomes "A/C.fb2".
                    // The field is overwritten, so the preference keys, the history entry and
                    // SaveDoc all use the slash form.
                    if (fileName.IndexOf('\\') != -1)
                    {
                        string folder= fileName.Substring(0, fileName.IndexOf('\\'));
                        fileName = folder+"/"+ fileName.Substring(fileName.LastIndexOf('\\') + 1, fileName.Length - fileName.LastIndexOf('\\') - 1);
                    }
                    stream = context.Resources.Assets.Open("Content/" + fileName);
                }
                else
                {
                    stream = File.OpenRead(path + fileName);

                }
                // The parse is awaited before the stream is disposed, so the reader has the stream
                // for the whole read.
                FileFb2 = await ReadFB2FileStreamAsync(stream);
                stream.Dispose();


                // The text size is stored as a string preference, with "8" as the default; a
                // non-numeric value makes Convert.ToInt32 throw, and the outer catch shows that as
                // a toast.
                Fb2Html fb2HtmlMemory = new Fb2Html(context, FileFb2, StylePage.FromPreferences(context, prefs)) {FileName=fileName, SizePref = Convert.ToInt32(prefs.GetString("pref_text_size", "8")) };
                
                // Called before ContentBook, ImageByte, HtmLString and Title are read from the
                // instance.
                fb2HtmlMemory.SetHtmlText();


                ContentBook = fb2HtmlMemory.ContentBook;
                ImageIcon = fb2HtmlMemory.ImageByte;
               
                NavigationPage.SetHasNavigationBar(this, false);
                var edit=prefs.Edit();
                // The position key is set to 0 only on the first open, so later opens start from
                // the stored value.
                if (!prefs.All.ContainsKey(fileName+ "_Now")) {
                    edit.PutInt(fileName+ "_Now", 0).Commit();
                }
              
               Xamarin.Forms.Frame frameWeb =new Xamarin.Forms.Frame
                    {
                        OutlineColor = Xamarin.Forms.Color.Gray,
                        Padding = new Thickness(1, 1, 1, 1)
                };
               

                customWebView = new CustomWebView
                {
                    FindScrollY =prefs.GetInt(fileName+ "_Now",0) ,
                    Uri =fb2HtmlMemory.HtmLString ,
                    UriType=".fb2",
                    FileName=fileName,
                    Path=path,
                    HeightActive = height,
                    WidthActive=width,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand

                };

               
                // Plain taps go to NavigationVisible to toggle the bar; the other tap event only
                // refreshes the slider through SliderStart.
                customWebView.TappedOrClickEvent += NavigationVisible;

              customWebView.TappedOrClickOther += NavigationTapp;
              this.Padding = new Thickness(1, 1, 1, 1);
                frameWeb.Content = customWebView;
                

                this.bodyGaride.Children.Add(frameWeb);
                Grid.SetRow(frameWeb, 0);
                
                Grid.SetColumnSpan(frameWeb, 2);

                // The same call OnValueChanged makes after changing FindScrollY; here it runs once
                // the view is in the grid with the stored position.
                customWebView.FindAllAsyncCommand.Invoke();

                // Row 1 is collapsed to zero while the navigation bar is hidden; NavigationVisible
                // switches between 100/0 and 95/5.
                bodyGaride.RowDefinitions[0].Height = new GridLength(100, GridUnitType.Star);
                bodyGaride.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Star);

                // Written only after the page is built; any exception above skips it.
                dataWork.SaveItemHistory(new History{ 
                    DateOpen=DateTime.Now,
                    KeyBook=fileName,
                    DirName=path,
                    NameBook=fb2HtmlMemory.Title,
                    ImageBook=fb2HtmlMemory.ImageByte} );
            }
            catch (Exception ex)
            {
                Toast.MakeText(context, ex.Message, ToastLength.Short).Show();

            }
        }

        private void NavigationVisible(object sender, EventArgs e)
        {

            // The bar is shown only when NavigateVisible is 1, the bar is hidden and a nonzero
            // "_Hight" value is stored; with no stored height nothing changes. Any other state
            // hides it, so a tap with the bar visible hides it. The "_Hight" key uses the trimmed
            // name, while the "_Now" key does not.
            if (customWebView.NavigateVisible == 1 && !NavigationPage.GetHasNavigationBar(this))
            {
                if (prefs.GetInt(fileName.Trim() + "_Hight", 0) != 0)
                {
                    NavigationPage.SetHasNavigationBar(this, true);
                    bodyGaride.RowDefinitions[0].Height = new GridLength(95, GridUnitType.Star);
                    bodyGaride.RowDefinitions[1].Height = new GridLength(5, GridUnitType.Star);
                    SliderStart();
                }
            }
            else
            {
                NavigationPage.SetHasNavigationBar(this, false);
                bodyGaride.RowDefinitions[0].Height = new GridLength(100, GridUnitType.Star);
                bodyGaride.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Star);
            }

        }

        private void NavigationTapp(object sender, EventArgs e)
        {
            SliderStart();
        }

        private void OnValueChanged(object sender, ValueChangedEventArgs e)
        {
            // The comparison skips work when the value already equals FindScrollY, as after
            // SliderStart copies FindScrollY into the slider.
            if (customWebView.FindScrollY != (int)e.NewValue)
            {
                customWebView.FindScrollY = (int)e.NewValue;

                customWebView.FindAllAsyncCommand.Invoke();

                int availHeight = prefs.GetInt("AvailHeight", 0);

                // Page counter: with AvailHeight 1000, Value 2500 and Maximum 9800, Ceiling(2.5)+1
                // = 4 and Ceiling(9.8) = 10, so the text is "4/10". slider.Value is a double, so
                // the division is floating point.
                contentStr.Text = Convert.ToString(Math.Ceiling(slider.Value / availHeight) + 1) + "/" + Convert.ToString(Math.Ceiling(slider.Maximum / availHeight));
            }
        }

        private void OnImage(object sender, EventArgs args)
        { 
            if (ImageIcon != null)
            {
                // This Dialog only supplies a LayoutInflater; it is replaced by the builder's
                // dialog further down.
                Dialog dialog = new Dialog(context);
                AlertDialog.Builder alert = new AlertDialog.Builder(context);

                Android.Views.View v = dialog.LayoutInflater.Inflate(Resource.Layout.SubImageBook, null);
                Android.Widget.RelativeLayout linear = (Android.Widget.RelativeLayout)v;


                linear.SetPadding(0, 0, 0, 0);
                ImageView image = linear.FindViewById<ImageView>(Resource.Id.imgBook);
                image.SetImageBitmap(BitmapFactory.DecodeByteArray(ImageIcon, 0, ImageIcon.Length));
                image.SetScaleType(ImageView.ScaleType.FitCenter);

                linear.SetGravity(GravityFlags.Center);
                alert.SetCancelable(true);
                dialog = alert.Create();
                // The background is made transparent and the inflated layout is set as content
                // after Show, so only the centred cover image is visible.
                dialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
                dialog.Show();
                dialog.SetContentView(linear);


            }
            else
            {
                Toast.MakeText(context, context.GetString(Resource.String.lbl_NotImage), ToastLength.Short).Show();
            }
        }

        private void Search(object sender, EventArgs args)
        {
            Dialog dialog = new Dialog(context);
            AlertDialog.Builder alert = new AlertDialog.Builder(context, Resource.Style.alertDialog);

            alert.SetTitle(context.GetString(Resource.String.lbl_Search));
            alert.SetCancelable(true);

            Android.Views.View v = dialog.LayoutInflater.Inflate(Resource.Layout.EditText, null);
            LinearLayout linear = (LinearLayout)v;
            linear.SetPadding(10, 0, 10, 0);

            // The EditText is added in code to the inflated layout; its text is read only when OK
            // is pressed.
            EditText edittext = new EditText(dialog.Context);
            edittext.SetTextColor(Android.Graphics.Color.Black);
            linear.AddView(edittext);

            alert.SetView(linear);
          

            alert.SetPositiveButton(context.GetString(Resource.String.btn_OK), (senderObj, e) =>
            {
                // After the search text is stored, NavigationVisible updates the bar state the
                // same way a tap does.
                customWebView.FindString = edittext.Text;
                NavigationVisible(null, null);
            });


            dialog = alert.Create();
            dialog.Show();
        }

        private void OnContent(object sender, EventArgs arg)
        {
            // An empty contents list gives a toast instead of a dialog.
            if (ContentBook.Count > 0)
            {
                Dialog dialog = new Dialog(context);
                AlertDialog.Builder alert = new AlertDialog.Builder(context, Resource.Style.alertDialog);


                alert.SetTitle(context.GetString(Resource.String.lbl_Contents) + ":");
                if (ImageIcon != null)
                    alert.SetIcon(new BitmapDrawable(context.Resources, BitmapFactory.DecodeByteArray(ImageIcon, 0, ImageIcon.Length)));

                items = new ISpannable[ContentBook.Count];
                for (int i=0; i < ContentBook.Count; i++)
                {
                    items[i] = new SpannableString(ContentBook[i].Name);
                    // Each entry name is linkified with all match types, so web addresses, emails
                    // and phone numbers in titles become link spans.
                    Linkify.AddLinks(items[i], MatchOptions.All);
                }

                alert.SetItems(items, OnClickListener);
              
                alert.SetCancelable(true);

                dialog = alert.Create();
                dialog.Show();
            }
            else
            {
                Toast.MakeText(context, context.GetString(Resource.String.lbl_Not_Contents), ToastLength.Short).Show();
            }
        }

        private void OnClickListener(object sender, DialogClickEventArgs e)
        {
            // e.Which is the index of the tapped item; the matching entry's Key becomes the web
            // view's FindString.
            customWebView.FindString = ContentBook[e.Which].Key;
            NavigationVisible(null, null);
        }


        void SliderStart()
        {
            // The maximum comes from the stored "_Hight" value and the value from the current
            // scroll position. The counter uses the same formula as OnValueChanged.
            slider.Maximum = prefs.GetInt(fileName.Trim() + "_Hight", 0);
            slider.Value = customWebView.FindScrollY;

            int availHeight = prefs.GetInt("AvailHeight", 0);

            contentStr.Text = Convert.ToString(Math.Ceiling(slider.Value / availHeight) + 1) + "/" + Convert.ToString(Math.Ceiling(slider.Maximum / availHeight));


        }

        [Obsolete]
        private void SaveDoc(object sender, EventArgs arg)
        {
            try
            {
                // Opens the source only from the app assets: the "Content/" prefix is added for
                // the Content folder, and otherwise fileName is opened from the asset root.
                using var input =context.Assets.Open(path == "file:///android_asset/Content/" ? "Content/" + fileName : fileName);

                // Only the last name segment is kept, so "Sub/Book.fb2" is saved as
                // Downloads/Book.fb2; File.Create overwrites an existing file of that name.
                string str = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads) + "/" + System.IO.Path.GetFileName(fileName);

                if (input != null)
                {
                    using (var output = System.IO.File.Create(str))
                    {
                        byte[] buffer = new byte[8192];
                        int length;
                        // Copies in 8192-byte chunks until Read returns 0 at end of stream.
                        while ((length = input.Read(buffer, 0, buffer.Length)) > 0)
                        {

                            output.Write(buffer, 0, length);
                        }
                    }
                    Toast.MakeText(context, context.GetString(Resource.String.lbl_Doc)+" "+fileName+
                        " "+ context.GetString(Resource.String.lbl_DocSave)+"!", ToastLength.Short).Show();
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(context, ex.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Returns the reader's task without awaiting it. DTDs are ignored and whitespace is
        /// preserved; the caller keeps ownership of the stream and disposes it.
        /// </summary>
        Task<FB2File> ReadFB2FileStreamAsync(Stream streamRead)
        {// Создаем сетилы 
            var settings = new System.Xml.XmlReaderSettings
            {        // Обработка DTD
                DtdProcessing = System.Xml.DtdProcessing.Ignore
            };

            // Создаем ридер и инициализируем его настройками 
            FB2Reader reader = new FB2Reader();
            FB2Library.XmlLoadSettings xmlSettings = new FB2Library.XmlLoadSettings(settings, System.Xml.Linq.LoadOptions.PreserveWhitespace);

            return reader.ReadAsync(streamRead, xmlSettings);


        }
    }
}
