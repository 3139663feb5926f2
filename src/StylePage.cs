/*
 * Holds the page font colour, background colour, font name and width used for rendering.
 */
using System;

namespace com.jalletix.prog
{
    public class StylePage
    {
        public string ColorFont { get; set; }
        public string ColorFoneKey { get; set; }
        public string ColorBackground { get; set; }
        public string FontName { get; set; }
        public double WidthStr { get; set; }

        //стиль страницы из настроек, как в DataWork.ReadFb2Open
        public static StylePage FromPreferences(Android.Content.Context context, Android.Content.ISharedPreferences prefs)
        {
            // Each preference stores a string index into a resource array. The defaults "7", "0"
            // and "4" pick entries, so with no pref_text set the font colour is entry 0 of
            // Colour_Text. A non-numeric value makes Convert.ToInt16 throw, and an index past the
            // array end throws IndexOutOfRangeException. WidthStr is the screen width in pixels.
            return new StylePage()
            {
                ColorBackground = context.Resources.GetStringArray(Resource.Array.Colour_Background_Page)[Convert.ToInt16(prefs.GetString("pref_back", "7"))],
                ColorFont = context.Resources.GetStringArray(Resource.Array.Colour_Text)[Convert.ToInt16(prefs.GetString("pref_text", "0"))],
                FontName = context.Resources.GetStringArray(Resource.Array.font_views)[Convert.ToInt16(prefs.GetString("font_name", "4"))],
                ColorFoneKey = "transparent",
                WidthStr = context.Resources.DisplayMetrics.WidthPixels,
            };
        }
    }
}
