// What the Xamarin.Android build would generate from Resources/.
[assembly: global::Android.Runtime.ResourceDesignerAttribute("com.jalletix.prog.Resource", IsApplication = true)]

namespace com.jalletix.prog
{
    public partial class Resource
    {
        public partial class Array
        {
            public const int Colour_Background_Page = 0x7f010000;
            public const int Colour_Text = 0x7f010001;
            public const int font_views = 0x7f010002;
            public const int index_5 = 0x7f010003;
            public const int index_8 = 0x7f010004;
            public const int text_size_entries = 0x7f010005;
            public const int text_size_values = 0x7f010006;
        }

        public partial class Drawable
        {
            public const int bullet_green = 0x7f020000;
            public const int bullet_verygood = 0x7f020001;
            public const int defaultbg = 0x7f020002;
            public const int defaultbg_pdf = 0x7f020003;
        }

        public partial class Id
        {
            public const int filelenght = 0x7f030000;
            public const int filename = 0x7f030001;
            public const int filepath = 0x7f030002;
            public const int iconfirs = 0x7f030003;
            public const int iconfirs2 = 0x7f030004;
            public const int imageView1 = 0x7f030005;
            public const int imageViewHor = 0x7f030006;
            public const int imgBook = 0x7f030007;
            public const int imgNode = 0x7f030008;
            public const int itemCatalogue = 0x7f030009;
            public const int itemChapter = 0x7f03000a;
            public const int itemContents = 0x7f03000b;
            public const int itemDelete = 0x7f03000c;
            public const int itemDev = 0x7f03000d;
            public const int itemFiles = 0x7f03000e;
            public const int itemLibrary = 0x7f03000f;
            public const int itemSettings = 0x7f030010;
            public const int libraryList = 0x7f030011;
            public const int linearButtons = 0x7f030012;
            public const int linl = 0x7f030013;
            public const int name = 0x7f030014;
            public const int path = 0x7f030015;
            public const int recyclerHistory = 0x7f030016;
            public const int recyclerHor = 0x7f030017;
            public const int rel = 0x7f030018;
            public const int relativeMain = 0x7f030019;
            public const int RelLayout = 0x7f03001a;
            public const int textViewDescription = 0x7f03001b;
            public const int textViewOption = 0x7f03001c;
            public const int textViewTitle = 0x7f03001d;
            public const int textViewTitleHor = 0x7f03001e;
            public const int txt = 0x7f03001f;
            public const int txt2 = 0x7f030020;
            public const int txtHome = 0x7f030021;
        }

        public partial class Layout
        {
            public const int activity_main = 0x7f040000;
            public const int CreateFolder = 0x7f040001;
            public const int EditText = 0x7f040002;
            public const int HistoryItemRecyclerView = 0x7f040003;
            public const int HistoryItemRecyclerViewHor = 0x7f040004;
            public const int library = 0x7f040005;
            public const int node_file = 0x7f040006;
            public const int node_file_type = 0x7f040007;
            public const int page_fb = 0x7f040008;
            public const int people_layout = 0x7f040009;
            public const int people_layout2 = 0x7f04000a;
            public const int selectbutton3 = 0x7f04000b;
            public const int SubImageBook = 0x7f04000c;
            public const int TreeViewF = 0x7f04000d;
        }

        public partial class Menu
        {
            public const int main = 0x7f050000;
            public const int OpenedBook = 0x7f050001;
            public const int page_fb = 0x7f050002;
        }

        public partial class Mipmap
        {
            public const int ic_bookpad = 0x7f060000;
            public const int ic_korzina24 = 0x7f060001;
            public const int icon = 0x7f060002;
        }

        public partial class String
        {
            public const int app_name = 0x7f070000;
            public const int btn_OK = 0x7f070001;
            public const int buttonCanceled = 0x7f070002;
            public const int buttonCreate = 0x7f070003;
            public const int buttonMore = 0x7f070004;
            public const int buttonOk = 0x7f070005;
            public const int Corrig_Wait = 0x7f070006;
            public const int del_history = 0x7f070007;
            public const int delete_user_off = 0x7f070008;
            public const int Dir = 0x7f070009;
            public const int error_book_open = 0x7f07000a;
            public const int errorName = 0x7f07000b;
            public const int errorNameChange = 0x7f07000c;
            public const int errorOpen = 0x7f07000d;
            public const int foldersoft_title = 0x7f07000e;
            public const int font_name_title = 0x7f07000f;
            public const int interface_preferences = 0x7f070010;
            public const int itemChapter = 0x7f070011;
            public const int itemDelete = 0x7f070012;
            public const int itemDev = 0x7f070013;
            public const int lbl_Contents = 0x7f070014;
            public const int lbl_Doc = 0x7f070015;
            public const int lbl_DocSave = 0x7f070016;
            public const int lbl_Home = 0x7f070017;
            public const int lbl_Not_Contents = 0x7f070018;
            public const int lbl_NotImage = 0x7f070019;
            public const int lbl_Search = 0x7f07001a;
            public const int menuCatalogue = 0x7f07001b;
            public const int menuContents = 0x7f07001c;
            public const int menuFiles = 0x7f07001d;
            public const int menuLibrary = 0x7f07001e;
            public const int menuName = 0x7f07001f;
            public const int menuSettings = 0x7f070020;
            public const int msgLoading = 0x7f070021;
            public const int no = 0x7f070022;
            public const int operationCopy = 0x7f070023;
            public const int operationDelete = 0x7f070024;
            public const int operationFolder = 0x7f070025;
            public const int operationMove = 0x7f070026;
            public const int operationOpen = 0x7f070027;
            public const int operationOver = 0x7f070028;
            public const int pref_back_title = 0x7f070029;
            public const int pref_del_title = 0x7f07002a;
            public const int pref_text_size_title = 0x7f07002b;
            public const int pref_text_title = 0x7f07002c;
            public const int UrlAddress = 0x7f07002d;
            public const int yes = 0x7f07002e;
        }

        public partial class Style
        {
            public const int alertDialog = 0x7f080000;
            public const int Base_Theme_DeviceDefault_Light_Dialog = 0x7f080001;
            public const int myDarkActionBar = 0x7f080002;
            public const int myXamal = 0x7f080003;
            public const int Seting_Base = 0x7f080004;
        }

        public partial class Xml
        {
            public const int catalogue = 0x7f090000;
            public const int UserPreferences = 0x7f090001;
        }
    }
}
