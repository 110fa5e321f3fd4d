/*
 * Exposes MentionQuery to JavaScript running in a WebView and passes each mention query on to an
 * EditorWebView.
 */
using Android.Webkit;

namespace Velbedex.Droid.Views.Controls
{
    public class MentioningJsInterface : Java.Lang.Object
    {
        private EditorWebView editor;
        public MentioningJsInterface(EditorWebView editor)
        {
            this.editor = editor;
        }
        [Android.Webkit.JavascriptInterface, Java.Interop.Export]
        public void MentionQuery(string query)
        {
            editor.OnMentioningUser(query);
        }

        [Android.Webkit.JavascriptInterface, Java.Interop.Export]
        public void MentionQuery(string query, int position)
        {
            // Stored before OnMentioningUser runs, so the new position is already set during that
            // call.
            editor.CursorPosition = position;
            editor.OnMentioningUser(query);
        }
    }
}
