/*
 * Shows a topmost notification window at the bottom-right of the screen with a message, and lets
 * the user acknowledge or reject it. Acknowledging sends key data 71, runs the button audio
 * routine, closes the window, and restores and activates the window passed to the constructor.
 * Pressing Enter takes the same path when keyboard events are turned on in settings.
 */
using PC8824.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using static System.Windows.Forms.LinkLabel;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using System.Text.RegularExpressions;
using System.Windows.Input;
using PC8824.Controls;
using PC8824.Themes;


namespace PC8824.Views
{
    public partial class NotifyWindow : Window
    {
        //声明主窗口
        Window Mainwindow;
        public NotifyWindow(string info,Window window)
        {
            InitializeComponent();
            Loaded += NotifyWindow_Loaded;
            // Show is called inside the constructor, so the window appears as soon as it is
            // created, and the Loaded handler subscribed just above then moves it into place.
            Show();
            Focus();
            Focusable = true;
            Activate();
            Topmost = true;
             if (PC8824.Properties.Settings.Default.Keyboard_Events)
            { 
                PreviewKeyDown += Window_PreviewKeyDown;
            }
            // Null or empty info falls back to the reminder_notify resource. Otherwise the cleaned
            // text is appended to ShowMessage's existing text, so "a b\nc" adds "abc".
            if (string.IsNullOrEmpty(info))
                ShowMessage.Text = FindResource("reminder_notify").ToString();
            else
                //去除空字符(\0)、换行符(\n)和空白字符(\s)
                ShowMessage.Text +=Regex.Replace(info, "[\\0\\n\\s]", "");
            Mainwindow= window;
        }

       private void NotifyWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelpers.MoveToBottomRight(this);  
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {

            Close();
        }

        //关闭窗口方法
        public void CloseNotifyWindow()
        { 
            // Passes null sender and args, which CloseBtn_Click never reads.
            CloseBtn_Click(null, null);
        }

        public void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Btn_Call_Ack(null, null);
                // Marks Enter as handled so it does not also reach the focused control.
                e.Handled = true;
            }
        }

        //拒绝
        private void Btn_Call_Reject(object sender, RoutedEventArgs e)
        {
            ekt_decode.put_key_data(71);
            PreAudioUtils.ButtonFunction(PreAudioUtils.playerAudio, PreAudioUtils.ismute);
            ekt_decode.put_key_data(71);
        }
        //应答
        private void Btn_Call_Ack(object seder, RoutedEventArgs e) 
        {
            ekt_decode.put_key_data(71);
            PreAudioUtils.ButtonFunction(PreAudioUtils.playerAudio, PreAudioUtils.ismute);
            // The window passed to the constructor is restored only when it is not null.
            CloseNotifyWindow();
            //添加唤醒主窗口
            if (Mainwindow != null) {
                Mainwindow.WindowState = WindowState.Normal;
                Mainwindow.Activate();
            }
        }
    }
}
