using System.Windows;
using System.Windows.Controls;
using PC8824.Utils;

namespace PC8824.Views
{
    /// <summary>
    /// Shows the versions that the program holds; the PBX's come with its VERSION message.
    /// </summary>
    public partial class VersionInfoControl : UserControl
    {
        public VersionInfoControl()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AppVersion.Text = string.Join(".", Constants.VERSION);
            DllVersion.Text = GalbevexMedia.Dll_Version;
            CcbVersion.Text = SocketUtils.ccb_verison;
            ExtNumber.Text = SocketUtils.ext_localNumber;
            AllowMac.Text = SocketUtils.allow_mac;
        }
    }
}
