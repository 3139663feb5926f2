/*
 * Callback contract receiving a WebView's new and previous scroll offsets.
 */
using Android.Views;
using Android.Webkit;

namespace com.jalletix.prog
{
    public interface IOnScrollChangeListener
    {
        void OnScrollChange(WebView v, int scrollX, int scrollY, int oldScrollX, int oldScrollY);
    }
}
