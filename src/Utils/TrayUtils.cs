/*
 * Puts a notification-area icon on screen for one WPF window. Left clicks on the icon toggle that
 * window, and a context menu offers Show and Exit. GetInstance must run before InitialTray,
 * because GetInstance sets the static window that all the handlers use.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace PC8824.Utils
{
    class TrayUtils
    {
        /// <summary>
        /// Shared by the instance and static handlers; every GetInstance call replaces it, even
        /// when the instance already exists.
        /// </summary>
        public static Window window = null;
        public static TrayUtils trayUtils = null;
        private NotifyIcon _notifyIcon = null;

        private static readonly object locker = new object();

        public static TrayUtils GetInstance(Window win)
        {
            // 首次检查 是否为null，如果为null则开启锁定，确保只有初始化的时候才会可以进来
            window = win;
            // Double-checked locking: the outer check avoids taking the lock once the instance
            // exists, and the inner check stops two threads that both saw null from each creating
            // an instance.
            if (trayUtils == null)
            {
                lock (locker)
                {
                    // 第二次检查是否为null，如果为null则初始化类
                    if (trayUtils == null)
                    {
                        trayUtils = new TrayUtils();
                    }
                }
            }
            return trayUtils;
        }

        /// <summary>
        /// The resource lookups throw if "Tray_Running", "App_Name", "Tray_ShowWindow" or
        /// "Tray_Exit" is missing, and the Icon constructor throws if favicon.ico is absent.
        /// </summary>
        public void InitialTray()
        {
            // "favicon.ico" is read from the program's folder, whatever folder it was started in.
            _notifyIcon = new NotifyIcon
            {
                BalloonTipText = (string)System.Windows.Application.Current.FindResource("Tray_Running"),
                Text = (string)System.Windows.Application.Current.FindResource("App_Name"),
                Visible = true,
                Icon = new System.Drawing.Icon(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "favicon.ico"))
            };
            //托盘图标点击事件
            _notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(TrayIcon_MouseClick);
            //菜单项
            System.Windows.Forms.ContextMenuStrip menuStrip = new System.Windows.Forms.ContextMenuStrip();
            System.Windows.Forms.ToolStripMenuItem menuShow = new System.Windows.Forms.ToolStripMenuItem();
            menuShow.Click += new System.EventHandler(item_Show_Click);
            menuShow.Text = (string)System.Windows.Application.Current.FindResource("Tray_ShowWindow");
            System.Windows.Forms.ToolStripMenuItem menuClose = new System.Windows.Forms.ToolStripMenuItem();
            menuClose.Text = (string)System.Windows.Application.Current.FindResource("Tray_Exit");
            menuClose.Click += new System.EventHandler(item_Close_Click);
            menuStrip.Items.Add(menuShow);
            menuStrip.Items.Add(menuClose);
            _notifyIcon.ContextMenuStrip = menuStrip;
        }

        //窗口显示与隐藏
        private void TrayIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only left clicks are handled here; a right click is left to the context menu.
            if (e != null && e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (window != null)
                {
                    if (window.IsVisible)
                    {
                        // A visible window that is minimized is restored and activated, a visible
                        // window in any other state is hidden, and a hidden window is shown in
                        // Normal state.
                        if (window.WindowState == System.Windows.WindowState.Minimized)
                        {
                            window.WindowState = System.Windows.WindowState.Normal;
                            window.Activate();
                        }
                        else
                            window.Hide();
                    }
                    else
                    {
                        window.Show();
                        window.WindowState = System.Windows.WindowState.Normal;
                        window.Activate();
                    }
                }
            }
        }

        /// <summary>
        /// Always shows and restores the window, even if it is already visible.
        /// </summary>
        public static void item_Show_Click(object sender, System.EventArgs e)
        {
            if (window != null)
            {
                window.Show();
                window.WindowState = System.Windows.WindowState.Normal;
                window.Activate();
            }
        }

        private void item_Close_Click(object sender, System.EventArgs e)
        {
            // Shutdown asks the application to close, and SaveWindowInfo is then called to store
            // the window data.
            System.Windows.Application.Current.Shutdown();
            SavaDataUtils.SaveWindowInfo();
        }
    }
}
