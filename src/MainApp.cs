/*
 * Sets the application's main page: either a content page holding a CustomWebView for the given
 * file name, path and type, or a navigation page around an Fb2Page built with height and width.
 */
using Xamarin.Forms;

namespace com.jalletix.prog
{
    public class MainApp : Application
    {
        public MainApp(string fileName, string filePath, string fileType)
        {
            MainPage = new ContentPage
            {
                Content = new CustomWebView { Uri = fileName, Path = filePath, UriType = fileType }
            };
        }

        [System.Obsolete]
        public MainApp(string fileName, string filePath, string fileType, int height, int width)
        {
            MainPage = new NavigationPage(new Fb2Page(fileName, filePath, height, width));
        }
    }
}
