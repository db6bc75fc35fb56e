/*
 * Shows one dialog whose title and text are picked by its MessageBoxInfo, and acts when the user
 * confirms. The constructor fills in resource strings and hides Cancel for the two purely
 * informative kinds. Btn_Confirm_Click closes the window and then either shuts the program down or
 * asks the login view model to connect again; every other kind only closes. Enter and Escape go to
 * the same two handlers.
 */
using System.Windows;
using System.Windows.Input;
using PC8824.Model;
using PC8824.Utils;

namespace PC8824.Views.Page
{
    /// <summary>
    /// Asks or tells one thing, chosen by its MessageBoxInfo, and acts on the user's answer.
    /// </summary>
    public partial class ExitAppWindow : Window
    {
        private readonly MessageBoxInfo info;

        public ExitAppWindow(MessageBoxInfo info)
        {
            InitializeComponent();
            this.info = info;
            // A value with no case here keeps whatever title and text the window already has.
            switch (info)
            {
                case MessageBoxInfo.ExitWindow:
                    Title = (string)FindResource("Exit_App_Title");
                    MessageContent.Text = (string)FindResource("Exit_App_Info");
                    break;
                case MessageBoxInfo.ReconnectWindow:
                    Title = (string)FindResource("Reconnect_Title");
                    MessageContent.Text = (string)FindResource("Reconnect_Info");
                    break;
                case MessageBoxInfo.FileNotFindWindow:
                    Title = (string)FindResource("File_Not_Find_Title");
                    MessageContent.Text = (string)FindResource("File_Not_Find_Info");
                    Btn_Cancel.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxInfo.LineTokenWindow:
                    Title = (string)FindResource("Line_Token_Title");
                    // Unlike the other kinds, the text is not a resource string but the current
                    // LineTokenValue, read once here.
                    MessageContent.Text = LineTokenControl.LineTokenValue;
                    Btn_Cancel.Visibility = Visibility.Collapsed;
                    break;
            }
            // Like the other dialogs, Enter and Escape work only if the setting is on when the
            // window is created.
            if (Properties.Settings.Default.Keyboard_Events)
            {
                PreviewKeyDown += Window_PreviewKeyDown;
            }
        }

        private void Btn_Confirm_Click(object sender, RoutedEventArgs e)
        {
            // The window closes first. For FileNotFindWindow and LineTokenWindow no case below
            // matches, so confirming does nothing more.
            Close();
            switch (info)
            {
                case MessageBoxInfo.ExitWindow:
                    // The socket is closed and the window info saved before Shutdown, which runs
                    // last.
                    SocketUtils.GetInstance().Closed();
                    SavaDataUtils.SaveWindowInfo();
                    LogUtils.LogInfo("User Exit App(Connected)");
                    Application.Current.Shutdown();
                    break;
                case MessageBoxInfo.ReconnectWindow:
                    MainWindow.loginViewModel.ButtonFunc(LoginButtonType.Connect);
                    break;
            }
        }

        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Btn_Confirm_Click(null, null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // Escape still closes the window where Btn_Cancel is collapsed, since
                // Btn_Cancel_Click only calls Close.
                Btn_Cancel_Click(null, null);
                e.Handled = true;
            }
        }
    }
}
