using System.Windows;

namespace PC8824.Views
{
    /// <summary>
    /// A window that stays beside the phone window; MainWindow moves it with itself.
    /// </summary>
    public class SideWindow : Window
    {
    }
}
