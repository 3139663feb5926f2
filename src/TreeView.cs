/*
 * Shows a one-level file browser in an ExpandableListView: its single group is the current
 * directory, and its children are that directory's subfolders plus its .fb2, .pdf and .epub files.
 * The field files holds the current directory. ChangesExpandable rebuilds the adapter for a
 * directory and updates that field, and child clicks, group collapses, back presses and dialog
 * actions all lead back to it. A touch listener times each press into a static flag, which decides
 * whether a click navigates or opens, or instead shows an operations menu. Copy and move work like
 * a clipboard: Operation records a pending entry in operFile, and a long-press collapse of the
 * header later pastes it into the current directory through OperationFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.OS.Storage;
using Android.Widget;
using Android.Preferences;
using Android.Net;
using Android.Content.Res;
using Android.Util;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using Android.Views;
using FB2Library.Elements;
using AndroidX.RecyclerView.Widget;
using Uri = Android.Net.Uri;
using AlertDialog = Android.App.AlertDialog;

namespace com.jalletix.prog
{
    /// <summary>
    /// Not the launcher activity, so another activity has to start it.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/myDarkActionBar" , MainLauncher = false)]
    
    public class TreeView : AndroidX.AppCompat.App.AppCompatActivity, View.IOnTouchListener
    {
        /// <summary>
        /// Holds the single root node given to the adapter. ChangesExpandable rebuilds it on every
        /// directory change, and HandleSelect reads the same structure back through the adapter's
        /// ArrayNode.
        /// </summary>
        System.Collections.Generic.IList<NodeBuildObject> listtree;
        /// <summary>
        /// Created in code rather than inflated, then added to the relativeMain layout at the end
        /// of OnCreate.
        /// </summary>
        ExpandableListView expandable;
        /// <summary>
        /// The directory currently shown. Navigation, paste targets, new-folder paths and the saved
        /// "AbsoluteDir" preference all read this field, and ChangesExpandable assigns it after a
        /// successful rebuild.
        /// </summary>
        Java.IO.File files;
        /// <summary>
        /// Set by ChangesExpandable on each call. When the requested directory equals it, its own
        /// listing is shown.
        /// </summary>
        Java.IO.File dirstorage;
        /// <summary>
        /// Used both as the request code of the permission request and of the external viewer
        /// started by PerformFileSearch.
        /// </summary>
        static readonly int READ_REQUEST_CODE = 101;
        /// <summary>
        /// Static press state written by OnTouch and read by HandleSelect and HandleCollapse.
        /// Because the fields are static, every instance of this activity shares them.
        /// </summary>
        static long touchDownTime;
        static bool touchLong = false;
        /// <summary>
        /// Used as the request code for the all-files settings screen, and also stored as the
        /// preference value that marks that screen as already shown.
        /// </summary>
        static readonly int MANAGER_EXTERNAL_STORAGE = 1002;
        /// <summary>
        /// The pending copy or move. It stays null until Operation records one, and it is cleared
        /// after a paste finishes or is cancelled. While it is set, the long-press header menu also
        /// offers the paste item.
        /// </summary>
        CopyFiles operFile;
        ISharedPreferences prefs;
        /// <summary>
        /// Top-level entries of external storage. OnCreate uses it only to pick a default path for
        /// the saved directory.
        /// </summary>
        List<Java.IO.File> listDir;

        /// <summary>
        /// Clipboard record. NameAll is the full source path, NameFile is the bare name reused at
        /// the destination, Operat is 1 for copy and 2 for move, and IsFile picks between the file
        /// and directory branches of OperationFile.
        /// </summary>
        private class CopyFiles
        {
            public string NameAll { get; set; }
            public string NameFile { get; set; }
            public int Operat { get; set; }
            public bool IsFile { get; set; }
        }

        /// <summary>
        /// Requests storage permissions, chooses the start directory, and wires the list's event
        /// handlers. The permission dialogs are asynchronous, so the listing is built right away
        /// whether or not access has been granted yet.
        /// </summary>
        [System.Obsolete]
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.TreeViewF);

            prefs = PreferenceManager.GetDefaultSharedPreferences(this);

            var layout = FindViewById<RelativeLayout>(Resource.Id.relativeMain);

            expandable = new ExpandableListView(this);

            // Only the all-files permission is checked, so a device that already granted it skips
            // both the runtime request and the settings screen.
            if (CheckSelfPermission(Android.Manifest.Permission.ManageExternalStorage) != Android.Content.PM.Permission.Granted)
            {
                RequestPermissions(new string[] {
                Android.Manifest.Permission.ReadExternalStorage,
                Android.Manifest.Permission.WriteExternalStorage,
                Android.Manifest.Permission.ManageExternalStorage}, READ_REQUEST_CODE );
                // The all-files settings screen exists only above Android 10 (Q). It opens only if
                // the preference marker is absent or holds a different value. OnActivityResult
                // writes the marker whatever the user chose, so the screen is shown at most once.
                if (Android.OS.Build.VERSION.SdkInt > Android.OS.BuildVersionCodes.Q)
                {
                    if (!prefs.All.ContainsKey("MANAGER_EXTERNAL_STORAGE") || prefs.GetInt("MANAGER_EXTERNAL_STORAGE", 0) != MANAGER_EXTERNAL_STORAGE)
                    {
                        // The package: URI opens the settings page for this app specifically.
                        Intent intent = new Intent(Android.Provider.Settings.ActionManageAppAllFilesAccessPermission, Uri.FromParts("package", PackageName, null));

                        StartActivityForResult(intent, MANAGER_EXTERNAL_STORAGE);

                    }
                }

            }
    

            // ListFiles can return null, for example without read access. The null is turned into
            // an empty list so the Count check below can run.
            listDir = (Android.OS.Environment.ExternalStorageDirectory.ListFiles() ?? new Java.IO.File[0]).ToList();

            // Both branches below overwrite this value.
            files = Android.OS.Environment.RootDirectory.ParentFile;

            // The saved directory is used only if the key exists, listDir has at least one entry,
            // and the directory still exists. The Count test short-circuits first, so listDir[0],
            // used only as a default value, is never read on an empty list.
            if (!prefs.All.ContainsKey("AbsoluteDir") || listDir.Count == 0 || !System.IO.Directory.Exists(prefs.GetString("AbsoluteDir", listDir[0].AbsolutePath)))
            {
                // Falls back to the public external directory named by the "foldersoft"
                // preference. When that preference is missing, the system root's parent path is
                // passed as the type name.
                string folders = prefs.GetString("foldersoft", Android.OS.Environment.RootDirectory.ParentFile.AbsolutePath);

                files = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(folders).ToString());

            }
            else
            {
               
                files = new Java.IO.File(prefs.GetString("AbsoluteDir", listDir[0].AbsolutePath));

            }



            // Must run before the handlers and the view are attached, so the list shows a listing
            // as soon as it appears.
            ChangesExpandable(files);

            expandable.ChildClick += HandleSelect;
            expandable.GroupCollapse += HandleCollapse;
            // The touch listener returns false, so ChildClick and GroupCollapse still fire after
            // OnTouch has set touchLong.
            expandable.SetOnTouchListener(this);
            layout.AddView(expandable);

        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent intent)
        {
            base.OnActivityResult(requestCode, resultCode, intent);
          
        
            // Any result from the all-files settings screen, granted or not, records the marker
            // that OnCreate checks.
            if (requestCode == MANAGER_EXTERNAL_STORAGE)
            {
                prefs.Edit().PutInt("MANAGER_EXTERNAL_STORAGE", MANAGER_EXTERNAL_STORAGE).Commit();
            }
        }

        /// <summary>
        /// Reads storage volumes through reflection on the hidden getVolumeList and getPathFile
        /// methods. Any exception is swallowed. If the failure happens before the list is created
        /// the result is null, and if it happens partway through the loop the volumes found so far
        /// are returned.
        /// </summary>
        public List<Java.IO.File> GetAvaliableStorages(Context context)
        {
            List<Java.IO.File> storages = null;
            try
            {
                StorageManager storageManager = context.GetSystemService("storage") as StorageManager;
                var roots = storageManager.Class.GetDeclaredMethod("getVolumeList").Invoke(storageManager) as Java.Lang.Object[];
                storages = new List<Java.IO.File>();

                foreach (var root in roots)
                {
                    storages.Add(root.Class.GetDeclaredMethod("getPathFile").Invoke(root) as Java.IO.File);
                }
            }
            catch
            {
            }

            return storages;
        }

        /// <summary>
        /// Classifies a press by how long it lasted. A Down records the time and clears the flag.
        /// An Up at least 800 ms after the Down sets touchLong, and any other action clears it. For
        /// example, Down at 1000 and Up at 1900 gives 1800 &lt; 1900, so the press counts as long.
        /// Returning false lets the list's click handling continue.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    touchDownTime = Java.Lang.JavaSystem.CurrentTimeMillis();
                    touchLong = false;
                    break;
                case MotionEventActions.Up:
                    if (touchDownTime + 800 > Java.Lang.JavaSystem.CurrentTimeMillis())
                    {
                        touchLong = false;
                    }
                    else
                    {
                        touchLong = true;
                    }
                    break;
                default:
                    touchLong = false;
                    break;
            }

            return false;
        }

        /// <summary>
        /// Saves the directory being left, then goes one level up toward external storage, or
        /// closes the activity when already at the external storage root.
        /// </summary>
        [System.Obsolete]
        public override void OnBackPressed()
        {
            prefs.Edit().PutString("AbsoluteDir", files.AbsolutePath).Commit();

            try
            {
                if (!(files.Path == Android.OS.Environment.ExternalStorageDirectory.Path))
                {

                    // A direct child of the storage root is replaced by the root listing. At the
                    // root the next back press reaches base.OnBackPressed.
                    if (files.Parent == Android.OS.Environment.ExternalStorageDirectory.Path)
                    {
                        ChangesExpandable(new Java.IO.File(files.Parent));

                    }

                    else if (files.Path != Android.OS.Environment.ExternalStorageDirectory.Path)
                    {
                        // Deeper directories collapse the header group instead. This raises
                        // HandleCollapse, which, with a short touch, moves files to its parent.
                        expandable.CollapseGroup(0);
                    }

                }
                else
                {
                    base.OnBackPressed();
                }

            }

            catch (Exception ex)
            {
                Toast.MakeText(this, this.GetString(Resource.String.errorName) + ex.Message, ToastLength.Short).Show();
            }

        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnRestart()
        {
            base.OnRestart();

            // OnRestart, OnResume, OnStop and OnDestroy all save the current directory, so a later
            // OnCreate reopens where the user left off.
            prefs.Edit().PutString("AbsoluteDir", files.AbsolutePath).Commit();

        }
        protected override void OnResume()
        {
            base.OnResume();

            prefs.Edit().PutString("AbsoluteDir", files.AbsolutePath).Commit();

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            prefs.Edit().PutString("AbsoluteDir", files.AbsolutePath).Commit();
        }
        protected override void OnStop()
        {
            base.OnStop();

            prefs.Edit().PutString("AbsoluteDir", files.AbsolutePath).Commit();
        }


        /// <summary>
        /// Handles a tap on a child row. Every row lives under the single root group, so the item
        /// is always ArrayNode[0].ArrayNode[ChildPosition]. A short press opens a folder or file,
        /// and a long press shows the operations menu.
        /// </summary>
        [System.Obsolete]
        private void HandleSelect(object o, ExpandableListView.ChildClickEventArgs e)
        {

            var selectExp = (ExpListAdapterObject)((ExpandableListView)o).ExpandableListAdapter;

            if (!touchLong)
            {

                if (!selectExp.ArrayNode[0].ArrayNode[e.ChildPosition].IsFile)
                {

                    // Finds the real Java.IO.File by matching the row's name against the current
                    // directory's listing, so the next listing comes from a fresh File object
                    // rather than from the node.
                    Java.IO.File[] arrayFile = files.ListFiles().Where(arg => arg.Name == selectExp.ArrayNode[0].ArrayNode[e.ChildPosition].Name).ToArray();

                    ChangesExpandable(arrayFile[0]);
                }
                else
                {
                    OpenFile(selectExp.ArrayNode[0].ArrayNode[e.ChildPosition]);
                }

            }
            else
            {
                Operation(selectExp.ArrayNode[0].ArrayNode[e.ChildPosition], selectExp.ArrayNode[0].ArrayNode[e.ChildPosition].IsFile);
            }

            // Clearing the flag makes the next click count as short unless a new long press
            // happens.
            touchLong = false;
            Toast.MakeText(this, selectExp.ArrayNode[0].ArrayNode[e.ChildPosition].Name.Trim(), ToastLength.Short).Show();
        }


        /// <summary>
        /// Shows the Open/Copy/Move/Delete menu for one entry. The item indexes 0 to 3 in the
        /// switch must follow the order of the array given to SetItems. Copy and Move only store
        /// the clipboard record, and the actual paste happens later through HandleCollapse and
        /// OperationFile.
        /// </summary>
        [System.Obsolete]
        private void Operation(NodeBuildObject fileOpen, bool isFileBool)
        {

            try
            {

                Dialog dialog = new Dialog(this);

                AlertDialog.Builder myDialog = new AlertDialog.Builder(this,Resource.Style.Base_Theme_DeviceDefault_Light_Dialog);

               
                // The title is the full path built from the node's parent and name, the same path
                // the copy, move and delete branches use.
                myDialog.SetTitle(Path.Combine(fileOpen.Parent,fileOpen.Name));
              
                myDialog.SetItems(
                    new Java.Lang.ICharSequence[] {
                         new Android.Text.SpannableString(GetString(Resource.String.operationOpen)),
                         new Android.Text.SpannableString(GetString(Resource.String.operationCopy)),
                        new Android.Text.SpannableString(GetString(Resource.String.operationMove)),
                        new Android.Text.SpannableString(GetString(Resource.String.operationDelete))
                            },
                    (sender, e) =>
                    {
                        switch (e.Which)
                        {
                            case 0:
                                {

                                    if (isFileBool)
                                    {
                                        OpenFile(fileOpen);
                                    }
                                    else
                                    {
                                        // Same name lookup as HandleSelect. files is set here, and
                                        // ChangesExpandable sets it again after a successful
                                        // rebuild.
                                        Java.IO.File[] arrayFile = files.ListFiles().Where(arg => arg.Name == fileOpen.Name).ToArray();

                                        files = arrayFile[0];

                                        ChangesExpandable(files);
                                    }
                                    break;
                                }
                            case 1:
                                {

                                    // Recording a new entry replaces any pending one, so only the
                                    // latest Copy or Move is kept.
                                    operFile = new CopyFiles() { NameAll = Path.Combine(fileOpen.Parent, fileOpen.Name), NameFile = fileOpen.Name, Operat = 1, IsFile = isFileBool };
                                  
                                    break;
                                }
                            case 2:
                                {
                                    operFile = new CopyFiles() { NameAll = Path.Combine(fileOpen.Parent, fileOpen.Name), NameFile = fileOpen.Name, Operat = 2, IsFile = isFileBool };
                                    break;
                                }
                            case 3:
                                {

                                    AlertDialog.Builder deleteDialog = new AlertDialog.Builder(this, Resource.Style.Base_Theme_DeviceDefault_Light_Dialog);

                                    deleteDialog.SetTitle(this.GetString(Resource.String.operationDelete) + "...");

                                    deleteDialog.SetMessage(Path.Combine(fileOpen.Parent, fileOpen.Name));
                                    // Files are deleted on their own. Folders are deleted
                                    // recursively with all their contents. The listing is
                                    // refreshed whether the delete succeeded or failed.
                                    deleteDialog.SetPositiveButton(this.GetString(Resource.String.buttonOk), (senderAlert, args) => {

                                        try
                                        {
                                            if (isFileBool)
                                            {
                                                File.Delete(Path.Combine(fileOpen.Parent, fileOpen.Name));
                                            }
                                            else
                                            {
                                                System.IO.Directory.Delete(Path.Combine(fileOpen.Parent, fileOpen.Name),true);

                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Toast.MakeText(this, this.GetString(Resource.String.errorName) + ex.Message, ToastLength.Short).Show();
                                        }

                                        ChangesExpandable(files);

                                    });
                                    deleteDialog.SetNegativeButton(this.GetString(Resource.String.buttonCanceled), (senderAlert, args) => { return; });
                                    Dialog dialogF = deleteDialog.Create();
                                    dialogF.Show();
                                    break;
                                }
                        }

                        return;
                    }
                    );

                myDialog.SetCancelable(true);
                dialog = myDialog.Create();

                dialog.Show();


            }
            catch (Exception ex)
            {
                Toast.MakeText(this, this.GetString(Resource.String.errorOpen) + ex.Message, ToastLength.Short).Show();
            }
        }


        /// <summary>
        /// Sends e-books to OpenBook and any other file to an external viewer.
        /// </summary>
        private void OpenFile(NodeBuildObject fileOpen)
        {

            try
            {
                string ext;


                // Compares the last 8 characters of the path, so "book.fb2.xml" is treated as
                // ".fb2", whereas GetExtension would have returned ".xml".
                if(fileOpen.Path.Substring(fileOpen.Path.Trim().Length-8, 8) == ".fb2.xml")
                {
                    ext = ".fb2";
                }
                else
                {
                    ext = System.IO.Path.GetExtension(fileOpen.Name);
                }


                if (ext == ".fb2" || ext == ".pdf" || ext == ".epub")
                {

                    // OpenBook gets the bare name, the parent directory with a trailing slash, and
                    // the extension separately.
                    new OpenBook(this, fileOpen.Name, fileOpen.Parent + "/", ext).Run();
                }
                else
                {
                    PerformFileSearch(fileOpen);
                }


            }
            catch (Java.Lang.Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }

        }


        /// <summary>
        /// Opens a file in another app through an ACTION_VIEW intent. The file is exposed through a
        /// FileProvider URI, and the intent grants the receiving app read permission. The extension
        /// match is case-sensitive, so ".JPG" matches no branch.
        /// </summary>
        public void PerformFileSearch(NodeBuildObject fileOpen)
        {
            try
            {
                string ext = System.IO.Path.GetExtension(fileOpen.Name);

                Intent intent = new Intent(Intent.ActionView);
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);


                if (ext == ".jpg" || ext == ".jpeg" || ext == ".png" || ext == ".bmp")
                {
                    // The FileProvider authority is the package name plus ".fileprovider".
                    intent.SetDataAndType(FileProvider.GetUriForFile(this, PackageName + ".fileprovider", new Java.IO.File(fileOpen.Path)), "image/*");

                }
                else if (ext == ".mpeg" || ext == ".mp4")
                {
                    intent.SetDataAndType(FileProvider.GetUriForFile(this, PackageName + ".fileprovider", new Java.IO.File(fileOpen.Path)), "video/*");
                }

                else if (ext == ".mp3")
                {
                    intent.SetDataAndType(FileProvider.GetUriForFile(this, PackageName + ".fileprovider", new Java.IO.File(fileOpen.Path)), "audio/*");
                }

                // A separate if rather than else-if. Its extensions do not overlap the earlier
                // ones, so at most one branch sets the data. MimeTypeMap expects no leading dot,
                // so ".docx" is passed as "docx".
                if (ext == ".docx" || ext == ".doc" || ext == ".xlsx" || ext == ".xls" || ext == ".txt")
                {
                    intent.SetDataAndType(FileProvider.GetUriForFile(this, PackageName + ".fileprovider", new Java.IO.File(fileOpen.Path)), Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(ext.Substring(1)));
                }

                StartActivityForResult(intent, READ_REQUEST_CODE);
            }
            catch (Java.Lang.Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }

        }

        /// <summary>
        /// Collapsing the header group acts as navigation. At the storage root it defers to
        /// OnBackPressed, which then closes the activity. A short press moves to the parent
        /// directory, and a long press offers Create folder, plus Paste when operFile is set.
        /// </summary>
        [System.Obsolete]
        private void HandleCollapse(object o, ExpandableListView.GroupCollapseEventArgs e)
        {


            try
            {

                if (!(files.Path == Android.OS.Environment.ExternalStorageDirectory.Path))
                {



                    // touchLong comes from the touch that triggered the collapse.
                    if (!touchLong)
                    {

                        files = files.ParentFile;



                        ChangesExpandable(files);

                    }
                    else
                    {

                        AlertDialog.Builder myDialog = new AlertDialog.Builder(this, Resource.Style.Base_Theme_DeviceDefault_Light_Dialog);

                        if (operFile != null)
                        {
                            // With a pending copy or move there are two items, where index 0
                            // creates a folder and index 1 pastes, matching the switch below.
                            myDialog.SetItems(
                                new Java.Lang.ICharSequence[] {
                         new Android.Text.SpannableString(GetString(Resource.String.buttonCreate)),
                          new Android.Text.SpannableString(GetString(Resource.String.buttonMore)
                        )},
                                (sender, er) =>
                                {
                                    AlertDialog.Builder myDialogClick = new AlertDialog.Builder(this, Resource.Style.Base_Theme_DeviceDefault_Light_Dialog);

                                    Dialog dialogClick = new Dialog(this);

                                    switch (er.Which)
                                    {
                                        case 0:
                                            {
                                                myDialogClick.SetTitle(GetString(Resource.String.buttonCreate));

                                                // The CreateFolder layout is assumed to have a
                                                // LinearLayout root, and the EditText for the new
                                                // name is appended to it at run time.
                                                View view = dialogClick.LayoutInflater.Inflate(Resource.Layout.CreateFolder, null);

                                                var root = (LinearLayout)view;
                                                root.SetPadding(10, 0, 10, 0);

                                                EditText edittext = new EditText(dialogClick.Context);
                                                edittext.SetTextColor(Android.Graphics.Color.Black);

                                                root.AddView(edittext);

                                                myDialogClick.SetView(root);

                                                myDialogClick.SetPositiveButton(GetString(Resource.String.buttonOk), (senderObj, en) => {

                                                    if (edittext.Text.Trim() != string.Empty)
                                                    {
                                                        // The new folder path is built from files when OK is
                                                        // pressed, so it uses the directory current at that
                                                        // moment. Whitespace-only names are rejected with a
                                                        // toast.
                                                        OperationFile(false, files?.ToString() + "/" + edittext.Text);
                                                    }
                                                    else
                                                    {
                                                        Toast.MakeText(this, this.GetString(Resource.String.errorNameChange), ToastLength.Short).Show();
                                                    }


                                                });

                                                myDialogClick.SetNegativeButton(GetString(Resource.String.buttonCanceled), (senderAlert, args) => { return; });


                                                break;
                                            }

                                        case 1:
                                            {

                                                if (operFile != null)
                                                {
                                                    myDialogClick.SetTitle(GetString(Resource.String.buttonMore));

                                                    myDialogClick.SetMessage(operFile.NameFile);

                                                    // OK pastes operFile into the current directory, and
                                                    // Cancel clears the clipboard.
                                                    myDialogClick.SetPositiveButton(GetString(Resource.String.buttonOk), (senderAlert, args) => {

                                                        OperationFile(true, null);
                                                    });

                                                    myDialogClick.SetNegativeButton(GetString(Resource.String.buttonCanceled), (senderAlert, args) => {

                                                        operFile = null;

                                                    });


                                                }




                                                break;
                                            }



                                    }

                                    dialogClick = myDialogClick.Create();

                                    dialogClick.Show();

                                    return;
                                });
                        }
                        else
                        {
                            // Without a pending operation only Create folder is offered, with the
                            // same dialog as above.
                            myDialog.SetItems(
                                new Java.Lang.ICharSequence[] {
                         new Android.Text.SpannableString(GetString(Resource.String.buttonCreate))},
                                (sender, er) =>
                                {
                                    AlertDialog.Builder myDialogClick = new AlertDialog.Builder(this, Resource.Style.Base_Theme_DeviceDefault_Light_Dialog);

                                    Dialog dialogClick = new Dialog(this);

                                    switch (er.Which)
                                    {
                                        case 0:
                                            {
                                                myDialogClick.SetTitle(GetString(Resource.String.buttonCreate));

                                                View view = dialogClick.LayoutInflater.Inflate(Resource.Layout.CreateFolder, null);

                                                var root = (LinearLayout)view;
                                                root.SetPadding(10, 0, 10, 0);

                                                EditText edittext = new EditText(dialogClick.Context);
                                                edittext.SetTextColor(Android.Graphics.Color.Black);

                                                root.AddView(edittext);

                                                myDialogClick.SetView(root);

                                                myDialogClick.SetPositiveButton(GetString(Resource.String.buttonOk), (senderObj, en) => {

                                                    if (edittext.Text.Trim() != string.Empty)
                                                    {
                                                        OperationFile(false, files?.ToString() + "/" + edittext.Text);
                                                    }
                                                    else
                                                    {
                                                        Toast.MakeText(this, this.GetString(Resource.String.errorNameChange), ToastLength.Short).Show();
                                                    }


                                                });

                                                myDialogClick.SetNegativeButton(GetString(Resource.String.buttonCanceled), (senderAlert, args) => { return; });
                                                break;
                                            }
                                    }

                                    dialogClick = myDialogClick.Create();

                                    dialogClick.Show();

                                    return;
                                }
                            );
                        }

                        myDialog.SetCancelable(true);
                        Dialog dialog = myDialog.Create();

                        dialog.Show();


                    }

                }
                else
                {

                    OnBackPressed();
                }


            }
            catch (Exception ex)
            {

                // Any error while handling the collapse resets files to the public directory from
                // the "foldersoft" preference, without rebuilding the list.
                string folders = prefs.GetString("foldersoft", Android.OS.Environment.RootDirectory.ParentFile.AbsolutePath);

                files = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(folders).ToString());
                Toast.MakeText(this, this.GetString(Resource.String.errorOpen) + ex.Message, ToastLength.Short).Show();
            }

        }


        /// <summary>
        /// With fileBool true it pastes operFile into the current directory. Otherwise it creates
        /// the directory direct. Conflicts ask for confirmation, and the confirm handler deletes
        /// the existing target and calls this method again. The final ChangesExpandable runs at
        /// once, and the confirm handlers refresh again through their recursive calls.
        /// </summary>
        [System.Obsolete]
        private void OperationFile(bool fileBool, string direct)
        {
            if (fileBool)
            {

                // For a file, the destination is the current directory plus the source's name.
                if (operFile.IsFile)
                {
                    if (!File.Exists(Path.Combine(files.Path, operFile.NameFile)))
                    {

                        switch (operFile.Operat)
                        {
                            case 1:
                                {
                                    // The destination was checked to be absent just above, so the
                                    // overwrite flag only matters if the file appears in between.
                                    File.Copy(operFile.NameAll, Path.Combine(files.Path, operFile.NameFile), true);
                                    break;
                                }
                            case 2:
                                {
                                    File.Move(operFile.NameAll, Path.Combine(files.Path, operFile.NameFile));
                                    break;
                                }


                        }

                        // The clipboard is cleared once the copy or move is done, so one copy is
                        // pasted only once.
                        operFile = null;

                    }
                    else
                    {
                        AlertDialog.Builder myDialog = new AlertDialog.Builder(this, Resource.Style.Base_Theme_DeviceDefault_Light_Dialog);

                        myDialog.SetTitle(GetString(Resource.String.menuName));

                        myDialog.SetMessage(operFile.NameFile + " " + this.GetString(Resource.String.operationOver));

                        myDialog.SetPositiveButton(this.GetString(Resource.String.buttonOk), (senderAlert, args) => {

                            // When the destination is the source itself, deleting it would destroy
                            // the original, so OK does nothing and operFile stays set.
                            if (operFile.NameAll != Path.Combine(files.Path, operFile.NameFile))
                            {
                                File.Delete(Path.Combine(files.Path, operFile.NameFile));

                                OperationFile(true, null);
                            }

                        });

                        myDialog.SetNegativeButton(this.GetString(Resource.String.buttonCanceled), (senderAlert, args) => {

                            operFile = null;
                        });

                        Dialog dialogF = myDialog.Create();

                        dialogF.Show();
             
                    }

                }
                else
                {
                    // Refuses to paste a folder into itself or into one of its subfolders. The
                    // trailing slashes keep sibling names distinct. Source "/a/b" pasted into
                    // "/a/b" gives "/a/b/b/", which starts with "/a/b/" and is rejected. Pasting
                    // into the folder's own parent gives "/a/b/", which is also rejected. Source
                    // "/a/b" with target "/a/bc" gives "/a/bc/", which is allowed.
                    if ((Path.Combine(files.Path, operFile.NameFile) + "/").StartsWith(operFile.NameAll + "/", StringComparison.Ordinal))
                    {
                        Toast.MakeText(this, this.GetString(Resource.String.errorName) + " " + operFile.NameAll, ToastLength.Short).Show();
                        return;
                    }

                    switch (operFile.Operat)
                    {
                        case 1:
                            {
                               
                                CopyDirectory(operFile.NameAll, Path.Combine(files.Path, operFile.NameFile));

                                break;
                            }
                        case 2:
                            {

                                // A folder move is a recursive copy followed by a recursive delete
                                // of the source.
                                CopyDirectory(operFile.NameAll, Path.Combine(files.Path, operFile.NameFile));

                                System.IO.Directory.Delete(operFile.NameAll,true);

                                break;
                            }
                    }

                    operFile = null;
                }

            }
            else
            {
               // An existing folder with the same name triggers a confirmation. OK deletes it with
               // all its contents, then the recursive call creates an empty folder in its place.
               if(!System.IO.Directory.Exists(direct))
                {
                    System.IO.Directory.CreateDirectory(direct);

                }
               else
                {
                    AlertDialog.Builder myDialog = new AlertDialog.Builder(this, Resource.Style.Base_Theme_DeviceDefault_Light_Dialog);

                    myDialog.SetTitle(GetString(Resource.String.menuName));

                    myDialog.SetMessage(this.GetString(Resource.String.operationFolder) + " " + direct + " " + this.GetString(Resource.String.operationOver));

                    myDialog.SetPositiveButton(this.GetString(Resource.String.buttonOk), (senderAlert, args) => {

                            System.IO.Directory.Delete(direct,true);
                            OperationFile(false, direct);
                      
                    });

                    myDialog.SetNegativeButton(this.GetString(Resource.String.buttonCanceled), (senderAlert, args) => {

                        return;
                    });

                    Dialog dialogF = myDialog.Create();

                    dialogF.Show();

                }

            }

            ChangesExpandable(files);
        }

       /// <summary>
       /// Recursively copies begin_dir into end_dir. It creates end_dir if needed, copies each file
       /// with overwrite on, then repeats for each subdirectory under the same name. Files already
       /// in end_dir that are not in the source are kept.
       /// </summary>
       private void CopyDirectory(string begin_dir, string end_dir)
        {

            System.IO.DirectoryInfo begin = new System.IO.DirectoryInfo(begin_dir);

            if(!System.IO.Directory.Exists(end_dir))
            {
                System.IO.Directory.CreateDirectory(end_dir);
            }

            foreach (string file in System.IO.Directory.GetFiles(begin.FullName))
            {
                // Takes the text after the last '/'. For "/x/y/a.pdf" that gives "a.pdf".
                string nameEnd = file.Substring(file.LastIndexOf('/') + 1, file.Length - file.LastIndexOf('/') - 1);
                System.IO.File.Copy(file, Path.Combine(end_dir, nameEnd), true);
            }

            foreach (System.IO.DirectoryInfo directory in begin.GetDirectories())
            {
                if (!System.IO.Directory.Exists(Path.Combine(end_dir, directory.Name)))
                {
                    System.IO.Directory.CreateDirectory(Path.Combine(end_dir, directory.Name));
                }

                CopyDirectory(directory.FullName, Path.Combine(end_dir, directory.Name));
            }
        }



        /// <summary>
        /// Rebuilds the adapter for fileSelect and makes it the current directory. Listed children
        /// are folders plus files whose path ends in .fb2, .pdf or .epub. A null argument leaves
        /// the adapter unchanged but still sets files to null. If an exception is thrown first,
        /// files keeps its old value and a toast is shown.
        /// </summary>
        [System.Obsolete]
        private void ChangesExpandable(Java.IO.File fileSelect)
        {
            try
            {

                if (Android.OS.Environment.StorageDirectory.ListFiles() != null)
                {
                    // Picks the "/storage/emulated" entry from the storage directory's listing. If
                    // no entry has that path, indexing the empty list throws and the catch below
                    // handles it.
                    dirstorage = Android.OS.Environment.StorageDirectory.ListFiles().Where(x => x.Path == "/storage/emulated").ToList()[0];
                }
                else
                {
                    dirstorage = Android.OS.Environment.ExternalStorageDirectory;
                }




                if (fileSelect != null)
                {

                    List<TextViewTreeFiles> listFolder = new List<TextViewTreeFiles>();

                    // When the requested directory is the chosen storage directory, that
                    // directory's listing is used, with a null listing treated as empty.
                    if (fileSelect.Path == dirstorage.Path)
                    {


                        IEnumerable<Java.IO.File> listCatalog = dirstorage.ListFiles() ?? new Java.IO.File[0];

                        foreach (var file in listCatalog)
                        {


                            // The suffix test uses the trimmed path's length, so for "/x/a.fb2"
                            // the last 4 characters are ".fb2". Folders always pass, whatever
                            // their name.
                            if (!file.IsFile || (file.IsFile && (file.Path.Substring(file.Path.Trim().Length - 4, 4) == ".fb2" || file.Path.Substring(file.Path.Trim().Length - 4, 4) == ".pdf" || file.Path.EndsWith(".epub"))))
                            {
                                listFolder.Add(new TextViewTreeFiles(file.Path, file.Parent, file.IsFile, file.Name, file.Length()));
                            }


                        }

                    }
                    else

                    {

                        if (fileSelect.ListFiles() != null)
                        {

                            foreach (var file in fileSelect.ListFiles())
                            {


                                if (!file.IsFile || (file.IsFile && (file.Path.Substring(file.Path.Trim().Length - 4, 4) == ".fb2" || file.Path.Substring(file.Path.Trim().Length - 4, 4) == ".pdf" || file.Path.EndsWith(".epub")) ))
                                {
                                    listFolder.Add(new TextViewTreeFiles(file.Path, file.Parent, file.IsFile, file.Name, file.Length()));
                                }

                            }

                        }

                    }

                    // The tree has a single root node for the directory itself, given 0 as its
                    // second argument, with the filtered entries as its children. HandleSelect
                    // depends on this single-root layout.
                    listtree = new List<NodeBuildObject>(){new NodeBuildObject(new TextViewTreeFiles(fileSelect.Path, fileSelect.Parent,
                  fileSelect.IsFile, fileSelect.Name, fileSelect.Length()), 0, listFolder)};

                    // A new adapter replaces the old one on every call, rather than the old one
                    // being updated.
                    expandable.SetAdapter(new ExpListAdapterObject(this, listtree, expandable));


                }


                // files is assigned only after the listing succeeds, so navigation that fails
                // keeps the previous directory as current.
                files = fileSelect;


            }
            catch (Exception ex)
            {
                Toast.MakeText(this, this.GetString(Resource.String.errorName) + ex.Message, ToastLength.Short).Show();
            }
        }




    }
}
