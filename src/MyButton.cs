/*
 * An Android Button built from layout attributes, extended only with three settable integers: ID,
 * ParentID and Index.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace com.jalletix.prog
{
    public class MyButton : Button
    {
        public MyButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int ID { get; set; }
        public int ParentID { get; set; }
        public int Index { get; set; }
    }
}
