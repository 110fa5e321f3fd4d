using Android.Views;
using Android.Views.InputMethods;
using System.Windows.Input;

namespace Velbedex.Droid.Helpers
{
    /// <summary>
    /// Runs the close-menu command with a null parameter on a context click, a confirmed single tap
    /// or a scroll. Every handler returns false, so the event is never reported as consumed.
    /// OnScroll fires many times during one drag, so the command must tolerate repeated calls.
    /// </summary>
    public class GestureCloseMenuCommandListener : GestureDetector.SimpleOnGestureListener
    {
        ICommand _command;

        public GestureCloseMenuCommandListener(ICommand command)
        {
            _command = command;
        }

        public override bool OnContextClick(MotionEvent e)
        {
            _command.Execute(null);
            return false;
        }

        public override bool OnSingleTapConfirmed(MotionEvent e)
        {
            _command.Execute(null);
            return false;
        }
        
        public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            _command.Execute(null);
            return false;
        }
    }
}
