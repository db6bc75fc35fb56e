/*
 * Backs two settings switches, one for starting at logon and one for keyboard shortcuts. Each
 * setter acts only when the value changes: it raises PropertyChanged and then applies the effect.
 * IsChecked adds or removes a value under the current user's Run registry key. IsKeyboardEvent
 * swaps the PreviewKeyDown handlers on the open windows and saves the choice to user settings.
 * Both fields start false, so setting either one to false before any change does nothing.
 */
using PC8824.Model;
using PC8824.Utils;
using PC8824.Views;
using PC8824.Views.Page;
using GalaSoft.MvvmLight;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using PC8824.ViewModel;
using System.Windows.Threading;
using System.Resources;
namespace PC8824.ViewModel.PageViewModel
{
    internal class AdvancedSettingViewMode : GalaSoft.MvvmLight.ViewModelBase
    {
        public AdvancedSettingViewMode() { }
        private bool _isChecked;
        private bool _isKeyboardEvent;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Assigning the current value skips both the notification and the registry write,
                // so rebinding the same value does not rewrite the Run key.
                if (_isChecked != value)
                {
                    _isChecked = value;
                    RaisePropertyChanged("IsChecked");
                    PowerBoot_IsChecked();
                }
            }
        }
        public bool IsKeyboardEvent
        {
            get { return _isKeyboardEvent; }
            set
            {
                if (_isKeyboardEvent != value)
                {
                    _isKeyboardEvent = value;
                    RaisePropertyChanged("IsKeyboardEvent");
                    KeyboardEvent_CanExecute();
                }
            }
        } 
        /// <summary>
        /// Each handler is removed before it is added. Removing a handler that is not subscribed
        /// does nothing in C#, so repeated enables never attach Window_PreviewKeyDown twice. The
        /// dialogs open now are switched too; those built later read the chosen state, which is
        /// then saved to user settings.
        /// </summary>
        public void KeyboardEvent_CanExecute()
        {
           // The cast expects the application's main window to be a MainWindow. ToArray copies the
           // window lists, so they stay fixed for the rest of this call.
           MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
           DialogWindow[] dialogs = Application.Current.Windows.OfType<DialogWindow>().ToArray();
           ExitAppWindow[] exitWindows = Application.Current.Windows.OfType<ExitAppWindow>().ToArray();
   
            if (_isKeyboardEvent)
            {
                // When enabled, the fallback handler Window_PreviewKeyDownNoShortcuts must be
                // detached so the two main-window handlers do not both run.
                mainWindow.PreviewKeyDown -= mainWindow.Window_PreviewKeyDownNoShortcuts;
                mainWindow.PreviewKeyDown -= mainWindow.Window_PreviewKeyDown;
                // MainWindow.window is handled alongside Application.Current.MainWindow. If both
                // refer to one window, removing before adding still leaves a single subscription.
                MainWindow.window.PreviewKeyDown -= MainWindow.window.Window_PreviewKeyDown;
                foreach (DialogWindow dialog in dialogs) dialog.PreviewKeyDown -= dialog.Window_PreviewKeyDown;
                foreach (ExitAppWindow exitWindow in exitWindows) exitWindow.PreviewKeyDown -= exitWindow.Window_PreviewKeyDown;

                mainWindow.PreviewKeyDown += mainWindow.Window_PreviewKeyDown;
                MainWindow.window.PreviewKeyDown += MainWindow.window.Window_PreviewKeyDown;
                foreach (DialogWindow dialog in dialogs) dialog.PreviewKeyDown += dialog.Window_PreviewKeyDown;
                foreach (ExitAppWindow exitWindow in exitWindows) exitWindow.PreviewKeyDown += exitWindow.Window_PreviewKeyDown;
                LogUtils.LogInfo("Keyboard shortcuts are enabled");
            }
            else
            {
                // Disabling removes the shortcut handlers from every listed window and attaches
                // the fallback handler to the main window only.
                mainWindow.PreviewKeyDown -= mainWindow.Window_PreviewKeyDown;
                MainWindow.window.PreviewKeyDown -= MainWindow.window.Window_PreviewKeyDown;
                foreach (DialogWindow dialog in dialogs) dialog.PreviewKeyDown -= dialog.Window_PreviewKeyDown;
                foreach (ExitAppWindow exitWindow in exitWindows) exitWindow.PreviewKeyDown -= exitWindow.Window_PreviewKeyDown;
                mainWindow.PreviewKeyDown += mainWindow.Window_PreviewKeyDownNoShortcuts;
                LogUtils.LogInfo("Keyboard shortcuts are not enabled");
            }
            // The choice is written and saved on every call, whether shortcuts are being turned on
            // or off.
            Properties.Settings.Default.Keyboard_Events =_isKeyboardEvent;
            Properties.Settings.Default.Save();
        
        }

        private void PowerBoot_IsChecked()
        {
            // HKEY_CURRENT_USER Run key, opened for writing. If it cannot be opened, key is null
            // and the ?. calls skip the write, the delete and the close.
            RegistryKey _reg = Registry.CurrentUser;
            RegistryKey key = _reg.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);

            // Win11和win10
            LogUtils.LogInfo("System Version:" + IsWindows7().ToString() + "为非win7版本");


            if (_isChecked)
            {
                // 获取桌面路径
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                // 构建快捷方式文件的完整路径
                string shortcutFilePath = Path.Combine(desktopPath, "PC-8824.lnk");

                // The value is named PC-8824 and points at PC-8824.lnk on the current user's
                // desktop; the shortcut file itself is not checked or created here.
                key?.SetValue("PC-8824", shortcutFilePath);
                LogUtils.LogInfo("写入注册表成功" + shortcutFilePath);
            }
            else
            {
                // Passing false means a missing value raises no exception, so unchecking the box
                // when nothing was written does not fail.
                key?.DeleteValue("PC-8824",false);
                LogUtils.LogInfo("删除注册表成功位置为:SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
            }
            key?.Close();

        }
        private bool IsWindows7()
        {
            OperatingSystem os = Environment.OSVersion;
            Version windows7Version = new Version(6, 1, 0, 0);

            LogUtils.LogInfo("System Version(win10和win11混淆):" + os.Version.ToString());

            if (os.Platform == PlatformID.Win32NT && os.Version.CompareTo(windows7Version) <= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
