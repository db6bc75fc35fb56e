/*
 * Lets the user move the connection's authorization to another MAC address. The text bound to
 * Transfer_AuthMac is read when LogUploadCommand runs with "Auth_Transfer". Authorization_Transfer
 * strips spaces, validates the address and splits it on its separator. SendAuthMac then converts
 * the parts to bytes, asks the user to confirm, and sends the bytes over the socket. If the send
 * succeeds, it drops the current connection through LoginViewModel.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using PC8824.Utils;
using System;
using System.ComponentModel;
using System.Windows;

namespace PC8824.ViewModel
{
    internal class LogUptateViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private string _transfer_AuthMac = "";
        RelayCommand<string> logUploadCommand;
        public string Transfer_AuthMac
        {
            get { return _transfer_AuthMac; }
            set
            {
                // Change notification is raised only when the value differs, so setting the same
                // text again does not refresh bindings.
                if (_transfer_AuthMac != value)
                {
                    _transfer_AuthMac = value;
                    // 触发属性变更通知
                    RaisePropertyChanged(nameof(Transfer_AuthMac));
                }
            }
        }
        public RelayCommand<string> LogUploadCommand
        {
            get
            {
                if (logUploadCommand == null)
                    logUploadCommand = new RelayCommand<string>(LogUploadCommandDeal, false);
                return logUploadCommand;
            }
            set
            {
                logUploadCommand = value;
            }
        }

        private void LogUploadCommandDeal(String CommandName)
        {

            // Only "Auth_Transfer" is handled; other names are ignored.
            switch (CommandName)
            {
                case "Auth_Transfer":
                    Authorization_Transfer();
                    break;
            }
        }


        private void Authorization_Transfer()
        {
            string Auth_Transfer = _transfer_AuthMac;
            // An empty entry skips validation and shows the Transfer_Fail_1 message along with the
            // accepted formats.
            if ((!string.IsNullOrEmpty(Auth_Transfer))|| Auth_Transfer.Length != 0)
            {
                // Spaces are removed before validation, so "00 -1A-2B-3C-4D-5E" is treated the
                // same as "00-1A-2B-3C-4D-5E".
                string cleanedMacAddress = Auth_Transfer.Replace(" ", "");
                bool valid=StringUtils.ValidateMacAddress(cleanedMacAddress);
                if (valid)
                {
                    // Each separator is checked on its own: a colon form is split on ':' and a
                    // dash form on '-', giving one hex string per octet.
                    if (cleanedMacAddress.Contains(":"))
                    {
                        string[] macAddressPartsB = cleanedMacAddress.Split(':');
                        SendAuthMac(macAddressPartsB);
                    }
                    if (cleanedMacAddress.Contains("-"))
                    {
                        string[] macAddressParts = cleanedMacAddress.Split('-');
                        SendAuthMac(macAddressParts);
                    }
                }
                else
                {
                    StringUtils.ToastShow((string)Application.Current.FindResource("Transfer_Fail_2") + "\n" + (string)Application.Current.FindResource("Transfer_Fail_Example") + "：\nXX-XX-XX-XX-XX-XX\n XX:XX:XX:XX:XX:XX");
                }
            }
            else
            {
                StringUtils.ToastShow((string)Application.Current.FindResource("Transfer_Fail_1") + "\n" + (string)Application.Current.FindResource("Transfer_Fail_Example") + "：\nXX-XX-XX-XX-XX-XX\n XX:XX:XX:XX:XX:XX");
            }
        }

        private void SendAuthMac(string[] mac)
        {
            //分割为数组并且通过Transfer授权转移MAC
            byte[] macArray = new byte[6];
            for (int i = 0; i < mac.Length; i++)
            {
                // Each part is parsed as base 16, so "1A" becomes 26, and "00-1A-2B-3C-4D-5E"
                // yields the bytes 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E.
                macArray[i] = Convert.ToByte(mac[i], 16);
            }

            //加个弹框,防止误操作授权转移
            CancelEventArgs e = new CancelEventArgs();
            // Cancel is passed as the default result; only an OK answer sends the new address.
            MessageBoxResult result = MessageBox.Show((string)Application.Current.FindResource("Auth_transfer_Info"), (string)Application.Current.FindResource("Auth_transfer_Title"), MessageBoxButton.OKCancel, MessageBoxImage.None, MessageBoxResult.Cancel);
            if (result == MessageBoxResult.Cancel)
            {
                e.Cancel = true;
            }
            else
            {
                // The length argument is the fixed array size of six.
                bool SendResult=SocketUtils.SendEvtInfoMessage("CHANGE_MAC", macArray.Length, macArray);

                if (SendResult)
                {
                    StringUtils.ToastShow((string)Application.Current.FindResource("Transfer_Success"));
                    // A successful send closes the current connection without a prompt and
                    // re-enables the address inputs.
                    LoginViewModel.btn_DisConnect_NoAck();
                }
                // Logged whenever the user confirms, even if the send failed; it records
                // SocketUtils.allow_mac as the old address and the entered text as the new one.
                LogUtils.LogInfo("授权转移从" + SocketUtils.allow_mac + "到" + _transfer_AuthMac);
            }
        }
    }
}
