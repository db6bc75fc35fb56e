using System.Windows;

namespace PC8824.Controls
{
    public static class WindowHelpers
    {
        /// <summary>
        /// Puts the window in the bottom-right corner of the work area, above the taskbar.
        /// </summary>
        public static void MoveToBottomRight(Window window)
        {
            window.Left = SystemParameters.WorkArea.Right - window.ActualWidth;
            window.Top = SystemParameters.WorkArea.Bottom - window.ActualHeight;
        }
    }
}
