// Stand-in for the phone's screen and its user: prints what is shown and carries out taps, keys and touches.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.View.Menu;

namespace Android.Runtime
{
    public static partial class Phone
    {
        public static string Screen()
        {
            var text = new StringBuilder();
            var top = Top;
            if (top == null)
            {
                return "(home screen)\n";
            }
            if (top.ActionBar.IsShowing)
            {
                text.AppendLine($"== {top.ActionBar.Title}{(top.ActionBar.Subtitle == null ? "" : " / " + top.ActionBar.Subtitle)} ==");
            }
            Print(top.ContentView, text, "");
            foreach (var dialog in Dialogs)
            {
                text.AppendLine($"-- dialog: {dialog.Title}");
                if (dialog is AlertDialog alert)
                {
                    if (alert.Message != null)
                    {
                        text.AppendLine("   " + alert.Message);
                    }
                    foreach (var item in alert.Items ?? new string[0])
                    {
                        text.AppendLine("   * " + item);
                    }
                    Print(alert.ContentView, text, "   ");
                    if (alert.Buttons.Count > 0)
                    {
                        text.AppendLine("   " + string.Join(" ", alert.Buttons.Select(b => "[" + b.Text + "]")));
                    }
                }
                else
                {
                    Print(dialog.ContentView, text, "   ");
                }
            }
            if (Popup != null)
            {
                text.AppendLine("-- popup menu: " + string.Join(" | ", ((MenuBuilder)Popup.Menu).VisibleItems.Select(i => i.Title)));
            }
            return text.ToString();
        }

        static IEnumerable<View> Visible(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            yield return view;
            if (view is ViewGroup group)
            {
                foreach (var child in group.Shown.ToList().SelectMany(Visible))
                {
                    yield return child;
                }
            }
        }

        static void Print(View view, StringBuilder text, string indent)
        {
            foreach (var shown in Visible(view))
            {
                string line = shown is ImageView image ? (image.Image == null ? null : $"<image {image.Image}>") : CallDescribe(shown);
                if (!string.IsNullOrEmpty(line))
                {
                    int depth = 0;
                    for (var p = shown.Parent; p != null && p != view; p = p.Parent)
                    {
                        depth++;
                    }
                    text.AppendLine(indent + new string(' ', depth) + line.Replace("\n", " "));
                }
            }
        }

        static string CallDescribe(View view) => (string)typeof(View).GetMethod("Describe", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, null);

        // One command of the user; returns the screen after it.
        public static string Command(string line)
        {
            string[] parts = line.Trim().Split(' ', 2);
            string arg = parts.Length > 1 ? parts[1] : "";
            Run(() =>
            {
                switch (parts[0])
                {
                    case "tap":
                        Tap(arg, 0);
                        break;
                    case "hold":
                        Tap(arg, 1000);
                        break;
                    case "menu":
                        Menu(arg);
                        break;
                    case "back":
                        Back();
                        break;
                    case "type":
                        var edit = Visible(Dialogs.Last().ContentView).OfType<EditText>().First();
                        edit.Text = arg;
                        break;
                    case "touch":
                        var xy = arg.Split(' ').Select(float.Parse).ToArray();
                        var web = TopWebView();
                        web.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, xy[0], xy[1]));
                        web.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, xy[0], xy[1]));
                        break;
                    case "js":
                        Js(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                        break;
                    case "screen":
                    case "":
                        break;
                    default:
                        Log("Unknown command: " + parts[0]);
                        break;
                }
            });
            return Screen();
        }

        static WebView TopWebView() => Visible(Top?.ContentView).OfType<WebView>().LastOrDefault() ?? throw new InvalidOperationException("No web view is shown");

        static void Back()
        {
            if (Popup != null)
            {
                Popup = null;
            }
            else if (Dialogs.Count > 0)
            {
                // The dialog is dropped without Dismiss, so no cancel or dismiss handlers run;
                // Android's back key cancels a cancelable dialog, firing both, and leaves a
                // non-cancelable one open.
                Dialogs.RemoveAt(Dialogs.Count - 1);
            }
            else
            {
                Top?.OnBackPressed();
            }
        }

        static void Menu(string text)
        {
            var top = Top;
            var menu = new MenuBuilder();
            // A new menu is built for every command through OnCreateOptionsMenu alone; Android
            // builds the options menu once until it is invalidated and calls OnPrepareOptionsMenu
            // before showing it, which this path does not call.
            top.OnCreateOptionsMenu(menu);
            var item = menu.VisibleItems.FirstOrDefault(i => i.Title.Contains(text, StringComparison.OrdinalIgnoreCase));
            if (item == null)
            {
                Log("No menu item reads: " + text);
            }
            else if (!item.Invoke())
            {
                top.OnOptionsItemSelected(item);
            }
        }

        static string Describe(View view) => view is ImageView image ? image.Image ?? "" : CallDescribe(view) ?? "";

        static bool Matches(View view, string text) => Describe(view).Contains(text, StringComparison.OrdinalIgnoreCase);

        static void Tap(string text, long holdMilliseconds)
        {
            if (Popup != null)
            {
                var popup = Popup;
                popup.Click(((MenuBuilder)popup.Menu).VisibleItems.First(i => i.Title.Contains(text, StringComparison.OrdinalIgnoreCase)));
                return;
            }
            if (Dialogs.Count > 0)
            {
                var dialog = Dialogs.Last();
                if (dialog is AlertDialog alert)
                {
                    int which = System.Array.FindIndex(alert.Items ?? new string[0], i => i.Contains(text, StringComparison.OrdinalIgnoreCase));
                    if (which >= 0)
                    {
                        // The dialog is dismissed before the listener runs, here and for the
                        // buttons below; Android's alert dialog calls the listener first and
                        // dismisses after.
                        dialog.Dismiss();
                        alert.ItemClick?.Invoke(alert, new Android.Content.DialogClickEventArgs(which));
                        return;
                    }
                    var button = alert.Buttons.FirstOrDefault(b => b.Text.Contains(text, StringComparison.OrdinalIgnoreCase));
                    if (button.Text != null)
                    {
                        dialog.Dismiss();
                        button.Handler?.Invoke(alert, new Android.Content.DialogClickEventArgs(button.Which));
                        return;
                    }
                }
                var inDialog = Visible(dialog.ContentView).FirstOrDefault(v => Matches(v, text));
                if (inDialog != null)
                {
                    Touch(inDialog, holdMilliseconds);
                }
                return;
            }
            var views = Visible(Top?.ContentView).ToList();
            var shown = views.FirstOrDefault(v => Describe(v) == text) ?? views.FirstOrDefault(v => Matches(v, text));
            if (shown == null)
            {
                Log("Nothing shown reads: " + text);
                return;
            }
            Touch(shown, holdMilliseconds);
        }

        // A finger on the view: the touch goes up to the first view that takes it, then the click follows.
        static void Touch(View target, long holdMilliseconds)
        {
            View row = target;
            for (var view = target; view != null; row = view, view = view.Parent)
            {
                if (view.HasTouch || view is ExpandableListView)
                {
                    // Down and Up both carry position 0,0, wherever the view sits on screen.
                    bool handled = view.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, 0, 0));
                    Wait(holdMilliseconds);
                    handled |= view.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, 0, 0));
                    if (view is ExpandableListView list)
                    {
                        list.Click(row);
                        return;
                    }
                    if (handled)
                    {
                        return;
                    }
                }
                if (view.HasClick)
                {
                    view.PerformClick();
                    return;
                }
            }
        }

        // What the page's script does: it calls a [JavascriptInterface] method of the web view.
        static void Js(string[] args)
        {
            foreach (var target in TopWebView().JavascriptInterfaces.Values)
            {
                var method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == args[0] && m.GetParameters().Length == args.Length - 1
                    && m.GetCustomAttribute<JavascriptInterfaceAttribute>() != null);
                if (method != null)
                {
                    var parameters = method.GetParameters();
                    // Android calls the page's script interface on a thread of its own, the JavaBridge thread.
                    var bridge = new System.Threading.Thread(() => Safe(() => method.Invoke(target, parameters.Select((p, i) => Convert.ChangeType(args[i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray())));
                    bridge.Start();
                    // The UI thread waits for the call to end; on Android the UI thread goes on
                    // while the JavaBridge thread runs it.
                    bridge.Join();
                    return;
                }
            }
            Log("Uncaught ReferenceError: Android." + args[0] + " is not a function");
        }
    }
}
