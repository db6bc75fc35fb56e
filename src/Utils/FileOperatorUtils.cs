using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using PC8824.Properties;
using PC8824.Views;

namespace PC8824.Utils
{
    public class FileOperatorUtils
    {
        /// <summary>
        /// Deletes the files of the folder whose names end with the suffix.
        /// </summary>
        public static void DeleteFilesWithSuffix(string folderPath, string suffix)
        {
            foreach (string file in Directory.GetFiles(folderPath).Where(f => f.EndsWith(suffix)))
            {
                File.Delete(file);
                LogUtils.LogInfo("Deleted file: " + file);
            }
        }

        /// <summary>
        /// The files of the folder whose names end with any of the suffixes.
        /// </summary>
        public static string[] GetFilesWithSuffix(string folderPath, string[] suffixes)
        {
            return Directory.GetFiles(folderPath).Where(f => suffixes.Any(s => f.EndsWith(s))).ToArray();
        }

        /// <summary>
        /// Deletes the recordings that hold no audio: a WAV file of no more than its 44-byte header.
        /// </summary>
        public static void delectMinWavFile()
        {
            string folderPath = RecordSettingControl.RecordFilePath;
            if (!Directory.Exists(folderPath))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(folderPath, "*.wav"))
            {
                if (new FileInfo(file).Length <= 44)
                {
                    File.Delete(file);
                    LogUtils.LogInfo("Deleted empty recording: " + file);
                }
            }
        }

        /// <summary>
        /// Factory reset: the settings back to their defaults, the key-label pages and the address
        /// book deleted, and the program restarted.
        /// </summary>
        public static void Restart_App_Data()
        {
            Settings.Default.Reset();
            for (int page = 1; page <= 4; page++)
            {
                SavaDataUtils.path = Path.Combine(App.DirectPath, "appsettings" + page + ".json");
                SavaDataUtils.DeleteData();
            }
            File.Delete(Path.Combine(App.DirectPath, "AddressBook.json"));
            LogUtils.LogInfo("App data reset, restarting");
            Application.Current.Shutdown();
            Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PC8824.exe"));
        }
    }
}
