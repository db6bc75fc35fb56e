/*
 * Maps string command parameters from the help menu to documents or web pages, and opens each one
 * through the operating system shell. OpenUrlCommand passes its parameter to OpenURL, which picks
 * one of the stored targets, opens it and writes a log line. Web addresses go through OpenUrl and
 * files beside the executable go through OpenLicese; both start the target with UseShellExecute so
 * that the associated browser or viewer handles it.
 */
using GalaSoft.MvvmLight.Command;
using PC8824.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Newtonsoft.Json;

namespace PC8824.ViewModel
{
    public class HelpSettingViewModel
    {
        public bool IsMenuItemEnabled { get; set; } = true;

        #region GalbevexSiteUrl
        string InstallationSettingsUrl = "https://www.vendor-site.example/tw/wp-content/uploads/sites/3/2023/08/PC-8824_%e5%ae%89%e8%a3%9d%e8%a8%ad%e5%ae%9a.pdf";
        string DisplayPhoneUrl = "https://www.vendor-site.example/tw/wp-content/uploads/sites/3/2023/07/SDX500%E9%A1%AF%E7%A4%BA%E5%9E%8B%E6%93%8D%E4%BD%9C_whole-copy_418-000396R.pdf";
        string GalbevexSiteUrl = "https://www.vendor-site.example/tw/";
        /// <summary>
        /// Resolved against the application's base directory, so the PDF must sit next to the
        /// executable; the current working directory does not matter.
        /// </summary>
        string License = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GalbevexLicense.pdf");
        string LineTokenWord = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PC8824LineNotify_setting_procedure1.docx");

        private RelayCommand<string> openUrlCommand;
        public RelayCommand<string> OpenUrlCommand
        {
            get
            {
                // Created on first read and then cached, so every binding shares one command
                // instance.
                if (openUrlCommand == null)
                    openUrlCommand = new RelayCommand<string>(OpenURL, false);
                return openUrlCommand;
            }
            set  
            {  
                openUrlCommand = value;  
            }  
        }

        private void OpenURL(String obj)
        {
            // Only "obj1" to "obj5" do anything; any other parameter, including null, matches no
            // case and opens nothing.
            switch (obj)
            {
                case "obj1"://开局配置
                    OpenUrl(InstallationSettingsUrl);
                    LogUtils.LogInfo("Open Installation Setting");
                    break;
                case "obj2"://展示型话机
                    OpenUrl(DisplayPhoneUrl);
                    LogUtils.LogInfo("打开展示型话机");
                    break;
                case "obj3"://官网
                    OpenUrl(GalbevexSiteUrl);
                    LogUtils.LogInfo("Open Galbevex Company Website");
                    break;
                case "obj4"://用户隐私协议
                    OpenLicese(License);
                    LogUtils.LogInfo("Open User privacy protocol");
                    break;
                case "obj5"://LineToken获取
                    OpenLicese(LineTokenWord);
                    LogUtils.LogInfo("Open LineTokenWord");
                    break;
            }
        }
        private void OpenUrl(string url)
        {
            // UseShellExecute is set explicitly so that a URL or document path is opened by its
            // associated program instead of being run as an executable.
            var psi = new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            };
            Process.Start(psi);
        }
        private void OpenLicese(string url)
        {
            Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
        }

        #endregion GalbevexSiteUrl

    }
}
