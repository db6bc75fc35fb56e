/*
 * Backs a settings page that exports the application's log files and stores language and log-level
 * choices. When the socket is connected, the upload path copies logfile.log and the .txt and .1
 * files from the logs folder into a staging folder named after SocketUtils.ext_localNumber. It
 * then zips that folder and sends it by FTP to the address in the main window. The download path
 * stages .txt, .1 and .log files, copies them to a system-temp folder, AES-encrypts each one and
 * zips the result into a folder the user picks. A language change is saved at once and offers a
 * restart, judged against a static index shared by every instance; a log-level change is saved and
 * passed to GalbevexMedia.
 */
using Microsoft.Win32;
using PC8824.Properties;
using PC8824.Utils;
using System;
using System.IO;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using TextBox = System.Windows.Controls.TextBox;

namespace PC8824.Views.Page
{
    public partial class LogUptateControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Index of the language in effect when the control was built. It is static, so every
        /// instance of this control compares against the same value in Check_Switch_Language.
        /// </summary>
        private static int check_Switch_Language = 0;
        /// <summary>
        /// Staging folder for the download path; local number 8001 gives logs\8001log. While
        /// ext_localNumber is unchanged, the upload path builds the same folder as its tempFolder,
        /// so each one wipes what the other left.
        /// </summary>
        private string sourceFolderPath = Path.Combine(App.DirectPath + @"\logs\", SocketUtils.ext_localNumber + "log");

        public LogUptateControl()
        {
            InitializeComponent();
            Current_AuthMac.Text = SocketUtils.allow_mac;

            var User_Language = StringUtils.GetUserSaveLanguage();
            // An unknown or missing saved language falls back to index 0, the same default
            // Language_Switch uses in the other direction.
            var number = User_Language switch
            {
                "Chinese-tw" => 0,
                "Chinese-cn" => 1,
                "English" => 2,
                _ => 0,
            };
            // The static field is set before SelectedIndex, so if that assignment raises
            // Language_Switch, Check_Switch_Language finds the index unchanged and offers no
            // restart.
            check_Switch_Language = number;
            Language_Box.SelectedIndex = number;
            // The saved level is used directly as the list index, matching the 0–3 mapping in
            // DLL_Log_Level_Change.
            Dll_Log_Level.SelectedIndex = Settings.Default.Log_Level;
        }

        /// <summary>
        /// The staging folder and the previous archive are removed first, so stale copies never
        /// enter the zip and File.Copy, which does not overwrite here, does not fail on leftovers.
        /// </summary>
        private async void UploadFileAsyncWrapperAsync()
        {
            string BasePath = App.DirectPath;
            string remoteDirectory = "/ipekt"; // Set the desired remote directory
            string destinationArchivePath = BasePath + @"\logs\" + SocketUtils.ext_localNumber + "log.rar"; // Set the desired destination archive path and file name
            string tempFolder = Path.Combine(BasePath + @"\logs\", SocketUtils.ext_localNumber + "log");
            // Local number 8001 gives 8001-yyyyMMddHHmm.log, stamped with the current minute; the
            // original logfile.log stays in place.
            string LogfileNewName = tempFolder + @"\" + SocketUtils.ext_localNumber + '-' + DateTime.Now.ToString("yyyyMMddHHmm") + ".log";
            if (Directory.Exists(tempFolder)) { Directory.Delete(tempFolder, true); }
            if (File.Exists(destinationArchivePath)) { File.Delete(destinationArchivePath); }
            Directory.CreateDirectory(tempFolder);

            // Operate Logfile.log
            string logFilePath = Path.Combine(BasePath + @"\logs\", "logfile.log");
            string logCopyPath = Path.Combine(tempFolder, LogfileNewName);
            File.Copy(logFilePath, logCopyPath);
            LogUtils.LogInfo("路径为：" + tempFolder);

            // Operate other file
            string[] allowedSuffixes = { ".txt", ".1" };
            // logfile.log is copied separately above, so .log is left out of this suffix list.
            string[] txtFiles = FileOperatorUtils.GetFilesWithSuffix(BasePath + @"\logs\", allowedSuffixes);
            foreach (string txtFile in txtFiles)
            {
                string txtCopyPath = Path.Combine(tempFolder, Path.GetFileName(txtFile));
                File.Copy(txtFile, txtCopyPath);
                LogUtils.LogInfo("打包文件：" + txtFile);
            }
            // The archive is in ZIP format whatever its file extension; the old one is deleted
            // first because CreateFromDirectory throws if the target exists.
            ZipFile.CreateFromDirectory(tempFolder, destinationArchivePath);

            LogUtils.LogInfo("Files compressed and archived successfully.");

            // Upload File to IPT
            string server = MainWindow.window.ip_Content.Text;
            string username = "pbxuser";
            string password = "<FTP_PASSWORD>";
            // Create an instance of the FtpUploader class
            FtpUploader uploader = new FtpUploader(server, username, password);
            // Get the size of the file before uploading (Unit KB)
            long fileSize = new FileInfo(destinationArchivePath).Length;
            // Integer division truncates, so 1536 bytes is logged as 1KB.
            LogUtils.LogInfo("传输文件大小为" + (fileSize / 1024).ToString() + "KB");

            CustomMessageBox? customMessageBox = null;
            // Only the two dialogs and the upload are inside this try; errors from the staging and
            // zip steps above are not caught here.
            try
            {
                customMessageBox = new CustomMessageBox();
                string displayMessage = "Upload_Before";
                await customMessageBox.ShowAsync(displayMessage);

                // UploadFile is not awaited, so it runs on the calling thread, and the second
                // dialog appears only after it returns.
                uploader.UploadFile(destinationArchivePath, remoteDirectory);

                displayMessage = "Upload_After";
                await customMessageBox.ShowAsync(displayMessage);
            }
            catch (Exception ex)
            {
                LogUtils.LogInfo("文件上传失败：" + ex.Message);
                // The uploading box closes itself only on success.
                customMessageBox?.Close();
                StringUtils.ToastShow((string)FindResource("File_Update_Fail"));
            }
        }

        private void LogUpdate_click(object sender, RoutedEventArgs e)
        {
            if (SocketUtils.socket_connected)
            {
                // The async upload is started and not awaited, so this handler returns at once.
                UploadFileAsyncWrapperAsync();
            }
            else
            {
                StringUtils.ToastShow((string)System.Windows.Application.Current.FindResource("Not_Server_Connect"));
            }
        }

        /// <summary>
        /// Runs on every selection change. The language is published and saved before the restart
        /// prompt, even if the user declines it.
        /// </summary>
        private void Language_Switch(object sender, SelectionChangedEventArgs e)
        {
            if (Language_Box.SelectedItem != null)
            {
                var selected_language = Language_Box.SelectedIndex switch
                {
                    0 => "Chinese-tw",
                    1 => "Chinese-cn",
                    2 => "English",
                    _ => "Chinese-tw",
                };
                LogUtils.LogInfo("Switch Lamguage:" + selected_language);
                ChangeInfo.Service.ChangeLanguagePublish(selected_language);
                Settings.Default.Language = selected_language;
                Settings.Default.Save();
                Check_Switch_Language(Language_Box.SelectedIndex);
            }
        }

        /// <summary>
        /// Saves window info, asks the application to shut down, then starts PC8824.exe from the
        /// base directory. Shutdown returns to this code, so Process.Start still runs. Choosing No
        /// leaves the app running unchanged.
        /// </summary>
        private void RestartApplication()
        {
            MessageBoxResult result = System.Windows.MessageBox.Show((string)FindResource("Restart_App_Info"), (string)FindResource("Restart_App_Title"), MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                SavaDataUtils.SaveWindowInfo();
                //重启应用程序
                var appPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PC8824.exe");
                try
                {
                    System.Windows.Application.Current.Shutdown();
                    System.Diagnostics.Process.Start(appPath);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("應用程式重新啟動時發生錯誤：" + ex.Message, "錯誤", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// The field is updated before the prompt, so after a declined restart the new index counts
        /// as current. Reselecting it gives no prompt, while going back to the previous index does.
        /// </summary>
        private void Check_Switch_Language(int number)
        {
            if (check_Switch_Language != number)
            {
                check_Switch_Language = number;
                RestartApplication();
            }
        }

        private void DLL_Log_Level_Change(object sender, SelectionChangedEventArgs e)
        {
            // Indices 0–3 map to themselves. Any other index, such as -1 for no selection, becomes
            // 0.
            var selected_level = Dll_Log_Level.SelectedIndex switch
            {
                0 => 0,
                1 => 1,
                2 => 2,
                3 => 3,
                _ => 0,
            };
            LogUtils.Log("Switch Log Level:" + selected_level.ToString());
            Settings.Default.Log_Level = selected_level;
            Settings.Default.Save();
            GalbevexMedia.Set_Log_Level(selected_level);
        }

        private void LogDownload_click(object sender, RoutedEventArgs e)
        {
            // The staging folder is rebuilt on every click, before the folder dialog, so it is
            // refreshed even when the user cancels. Encryption works on a copy in the temp folder,
            // leaving the staged plain files untouched.
            if (Directory.Exists(sourceFolderPath)) { Directory.Delete(sourceFolderPath, true); }
            Directory.CreateDirectory(sourceFolderPath);

            // Unlike the upload path, .log files are taken here, with logfile.log kept under its
            // own name.
            string[] allowedSuffixes = { ".txt", ".1", ".log" };
            string[] txtFiles = FileOperatorUtils.GetFilesWithSuffix(App.DirectPath + @"\logs\", allowedSuffixes);
            foreach (string txtFile in txtFiles)
            {
                string txtCopyPath = Path.Combine(sourceFolderPath, Path.GetFileName(txtFile));
                File.Copy(txtFile, txtCopyPath);
                LogUtils.LogInfo("打包文件：" + txtFile);
            }

            try
            {
                // Create a FolderBrowserDialog and display it to allow the user to select the target path
                FolderBrowserDialog folderDialog = new FolderBrowserDialog();
                DialogResult result = folderDialog.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    string targetPath = folderDialog.SelectedPath;

                    // Create a temporary folder path for storing during the encryption process
                    string tempFolderPath = Path.Combine(Path.GetTempPath(), "TempFolder");
                    if (Directory.Exists(tempFolderPath)) { Directory.Delete(tempFolderPath, true); }
                    Directory.CreateDirectory(tempFolderPath);

                    // Copy the contents of the source folder into the temporary folder
                    CopyDirectory(sourceFolderPath, tempFolderPath);

                    // Encrypt the files in the temporary folder
                    string password = "<LOG_ZIP_KEY_16>";
                    EncryptFilesInFolder(tempFolderPath, password);

                    string zipFilePath = Path.Combine(targetPath, "PC8824-Log.zip");
                    // CreateFromDirectory throws if the ZIP already exists, so a previous export
                    // at this location is replaced.
                    if (File.Exists(zipFilePath)) { File.Delete(zipFilePath); }

                    // Compress the encrypted temporary folder into a ZIP file
                    ZipFile.CreateFromDirectory(tempFolderPath, zipFilePath);

                    // Delete the temporary folder
                    Directory.Delete(tempFolderPath, true);

                    AlertMessageBox alertMessageBox = new AlertMessageBox();
                    alertMessageBox.ShowCustomMessageBox((string)System.Windows.Application.Current.FindResource("Log_DownLoad_Success"));
                    LogUtils.LogInfo("Log Download Success!");
                    LogUtils.LogInfo("Path：" + targetPath);
                }
            }
            catch (Exception ex)
            {
                // Errors, including a failure rethrown by EncryptFile, are only logged. The user
                // sees no message, and the temp folder stays until the next export clears it.
                LogUtils.LogInfo("(Download File) Happening Error：" + ex.Message);
            }
        }

        /// <summary>
        /// Directories are created first so every file copy has its target folder. Destination
        /// paths come from string Replace on the full path, which swaps every case-sensitive
        /// occurrence of sourceDir. Files already present are overwritten.
        /// </summary>
        private void CopyDirectory(string sourceDir, string destDir)
        {
            // Copy the source folder structure
            foreach (string dirPath in Directory.GetDirectories(sourceDir, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(dirPath.Replace(sourceDir, destDir));
            }

            // Copy the files within the source folder
            foreach (string filePath in Directory.GetFiles(sourceDir, "*.*", SearchOption.AllDirectories))
            {
                File.Copy(filePath, filePath.Replace(sourceDir, destDir), true);
            }
        }

        /// <summary>
        /// Only top-level files are picked up. All three lists are read before any encryption, so
        /// the new .encrypted files are never encrypted again.
        /// </summary>
        private static void EncryptFilesInFolder(string folderPath, string password)
        {
            // Encrypt all TXT and Log files in the specified folder, the rotated ".1" ones too
            string[] txtFiles = Directory.GetFiles(folderPath, "*.txt");
            string[] logFiles = Directory.GetFiles(folderPath, "*.log");
            string[] rotatedFiles = Directory.GetFiles(folderPath, "*.1");

            foreach (string filePath in txtFiles)
            {
                EncryptFile(filePath, password);
            }
            foreach (string filePath in logFiles)
            {
                EncryptFile(filePath, password);
            }
            foreach (string filePath in rotatedFiles)
            {
                EncryptFile(filePath, password);
            }
        }

        /// <summary>
        /// Writes filePath plus .encrypted and then deletes the original, so logfile.log becomes
        /// logfile.log.encrypted inside the ZIP.
        /// </summary>
        private static void EncryptFile(string filePath, string password)
        {
            try
            {
                // Create the encrypted file path
                string encryptedFilePath = filePath + ".encrypted";

                using (Aes aes = Aes.Create())
                {
                    // The password's UTF-8 byte count must be an AES key size of 16, 24 or 32
                    // bytes; otherwise setting Key throws and the catch below rethrows.
                    aes.Key = Encoding.UTF8.GetBytes(password);
                    aes.IV = new byte[16]; // Use a default IV of all zeros

                    ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                    // Disposing the CryptoStream at the end of this block flushes the final padded
                    // block. The original is deleted only after all three streams are closed.
                    using (FileStream inputFileStream = new FileStream(filePath, FileMode.Open))
                    using (FileStream outputFileStream = new FileStream(encryptedFilePath, FileMode.Create))
                    using (CryptoStream cryptoStream = new CryptoStream(outputFileStream, encryptor, CryptoStreamMode.Write))
                    {
                        inputFileStream.CopyTo(cryptoStream);
                    }
                }

                // Delete the original file
                File.Delete(filePath);

                LogUtils.LogInfo("文件已加密: " + encryptedFilePath);
            }
            catch (Exception ex)
            {
                LogUtils.LogInfo("加密文件时出错: " + ex.Message);
                // A file left plain must not be zipped: the export stops here.
                throw;
            }
        }
    }
}
