/*
 * Displays the missed-call count in a bottom-right notification window, driven by messages from
 * EventBus. The window registers with the bus on construction and unregisters in OnClosed. handle
 * marshals each message to the UI thread, reads the DataContext as a MissedCallNotifyViewModel,
 * and updates MissCallNumber for LossCall messages. A count of zero closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using PC8824.Model;
using PC8824.Utils;
using PC8824.ViewModel.PageViewModel;

namespace PC8824.Views.Page
{
    /// <summary>
    /// NotifyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MissedCallNotifyWindow : Window, EventCallBack
    {
        public MissedCallNotifyWindow()
        {
            // Registration happens before InitializeComponent, so messages can arrive early. They
            // are queued through BeginInvoke and processed once the dispatcher runs.
            EventBus.register(this);
            this.Loaded += NotifyWindow_Loaded;
            InitializeComponent();
        }

        private void NotifyWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Focusable = false; // 禁止获取输入焦点
            ShowActivated = false; // 禁止激活窗口
            // 获取工作区的右下角位置
            double rightBottomX = SystemParameters.WorkArea.Right - this.Width;
            double rightBottomY = SystemParameters.WorkArea.Bottom - this.Height;

            // 设置窗口位置到右下角
            this.Left = rightBottomX;
            this.Top = rightBottomY;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Unregistering on close stops the bus from calling handle on a closed window.
            EventBus.unregister(this);
        }

        public void handle(EventMessage eventMessage)
        {
            // handle may be called from any thread. BeginInvoke queues the work without blocking
            // the sender.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                MissedCallNotifyViewModel viewModel = (MissedCallNotifyViewModel)this.DataContext;
                switch (eventMessage.eventType)
                {
                    case EventType.LossCall:
                        // The message data must be a boxed int, or the cast throws. A count of 0
                        // closes the window, which in turn unregisters it from the bus.
                        int count = (int)eventMessage.data;
                        viewModel.MissCallNumber = count;
                        if (count==0)
                        {
                            this.Close();
                        }
                        break;
                    case EventType.Calling:
                        bool isCallState = (bool)eventMessage.data;
                        break;
                    default:
                        break;

                }
            }));
        }

        /// <summary>
        /// Takes MouseButtonEventArgs, so it is wired to a mouse event on an element rather than to
        /// a button's Click.
        /// </summary>
        private void CloseBtn_Click(object sender, MouseButtonEventArgs e)
        {
            // 关闭当前视图
            this.Close();
        }
    }

}
