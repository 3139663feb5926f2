/*
 * Java thread that opens a book by starting the reader activity for its extension. ".pdf" goes to
 * StartApp, ".fb2" and ".epub" both go to PageFb, and any other type shows a short error toast
 * naming the file. The name, path and type travel as intent extras under the keys "fileName",
 * "filePath" and "fileType", which the target activity must read back.
 */
using Android.App;
using Android.Content;
using Java.Lang;

namespace com.jalletix.prog
{
    public class OpenBook : Thread
    {
        private readonly Context context;
        public string fileName;
        public string filePath;
        public string fileType;

        public OpenBook(Context contxt, string fileName, string filePath, string fileType)
        {
            context = contxt;
            this.fileName = fileName;
            this.filePath = filePath;
            this.fileType = fileType;
        }

        public override void Run()
        {
            try
            {
                Intent intent;
                // The match is exact and case-sensitive with the leading dot, so ".FB2" or "fb2"
                // falls to the default case.
                switch (fileType)
                {
                    case ".pdf":
                        intent = new Intent(context, typeof(StartApp));
                        break;
                    case ".fb2":
                        intent = new Intent(context, typeof(PageFb));
                        break;
                    case ".epub":
                        intent = new Intent(context, typeof(PageFb));
                        break;
                    default:
                        Android.Widget.Toast.MakeText(context, context.GetString(Resource.String.errorOpen) + " " + fileName, Android.Widget.ToastLength.Short).Show();
                        return;
                }

                // SetFlags replaces any flags on the intent instead of adding to them.
                intent.SetFlags(ActivityFlags.ClearTask);
                intent.PutExtra("fileType", fileType);
                intent.PutExtra("fileName", fileName);
                intent.PutExtra("filePath", filePath);
                context.StartActivity(intent);
            }
            catch (Throwable t)
            {
                // Rethrows so a failure to start the activity surfaces on this thread instead of
                // being swallowed.
                throw t;
            }
        }
    }
}
