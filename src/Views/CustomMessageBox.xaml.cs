/*
 * Shows a small borderless, topmost window in the middle of the screen for upload status. The
 * constructor builds the layout in code and displays the window at once. ShowAsync then puts an
 * uploading or success message from resources into the text block and waits one second; after the
 * success message it closes the window.
 */
using PC8824.Utils;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PC8824.Views
{
    public partial class CustomMessageBox : Window
    {
        /// <summary>
        /// Created by InitializeUI rather than in XAML, and ShowAsync writes to it, so it exists
        /// only after the constructor has run.
        /// </summary>
        private TextBlock messageTextBlock;

        public CustomMessageBox()
        {
            InitializeComponent();
            InitializeUI();
        }

        private void InitializeUI()
        {
            // Fixed at 120 by 40; SizeToContent below sizes the window around this box and its
            // 2-pixel border.
            messageTextBlock = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                FontSize = 18,
                Width = 120,
                Height = 40,
                Background = Brushes.LightBlue,
                Foreground = Brushes.Black
            };

            Border border = new Border
            {
                BorderBrush = Brushes.LightBlue,
                BorderThickness = new Thickness(2),
                CornerRadius = new CornerRadius(10),
                Child = messageTextBlock
            };

            StackPanel stackPanel = new StackPanel
            {
                Children = { border }
            };

            // Replaces whatever content InitializeComponent set with the layout built here.
            Content = stackPanel;

            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStyle = WindowStyle.None;
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
            ShowInTaskbar = false;
            Topmost = true;
            // Show is called from the constructor, so creating the object already displays the
            // window.
            Show();
        }

        public async Task ShowAsync(string message)
        {
            // Only the exact text "Upload_Before" gets the uploading message, and the window stays
            // open after the one-second wait. Any other message shows success and closes the
            // window a second later.
            if (message.Equals("Upload_Before"))
            {
                messageTextBlock.Text = (string)FindResource("File_Uploading");
                messageTextBlock.TextAlignment = TextAlignment.Center;
                messageTextBlock.VerticalAlignment = VerticalAlignment.Center;
                await Task.Delay(1000);
            }
            else
            {
                messageTextBlock.Text = (string)FindResource("File_Upload_Success");
                messageTextBlock.TextAlignment = TextAlignment.Center;
                messageTextBlock.VerticalAlignment = VerticalAlignment.Center;
                await Task.Delay(1000);
                Close();
            }
        }
    }
}
