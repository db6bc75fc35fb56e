/*
 * Saves and restores the labels of 24 Dss buttons for each feature-key page, plus a few window
 * settings. SaveDssDate copies the button contents from the main window into
 * LoginViewModel.savaData and hands it to SaveDataToJson, which serializes it with Json.NET,
 * encrypts it with AES and writes it as Base64. LoadDataFromJson reverses those steps and fills
 * blank labels with their slot number. SaveDssDate names its file appsettingsN.json under
 * App.DirectPath, where N is Constants.CurrentFeatureKeyIndex. The static path field is shared:
 * LoadDataFromJson overwrites it and DeleteData removes whatever file it names.
 */
using Newtonsoft.Json;
using PC8824.Model;
using PC8824.Properties;
using PC8824.Themes;
using PC8824.ViewModel;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Security.Cryptography;
using System.IO.Pipes;

namespace PC8824.Utils
{
    public class SavaDataUtils
    {
        /// <summary>
        /// Both are 16 ASCII bytes, which gives AES a 128-bit key and an IV that matches its
        /// 16-byte block; the same pair encrypts and decrypts, so files written before changing
        /// either can no longer be decrypted.
        /// </summary>
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("0123456789abcdef");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("abcdef0123456789");
        /// <summary>
        /// 用于存储button按键赋值
        /// </summary>
        public static Button[] myButton = new Button[33];
        /// <summary>
        /// Starts at the default settings file; LoadDataFromJson replaces it with each path it
        /// loads, and DeleteData acts on the current value.
        /// </summary>
        public static string path = Path.Combine(App.DirectPath, "appsettings.json");
        /// <summary>
        /// 将js数据保存到本文文件中
        /// </summary>
        /// <param name="serversInfo"></param>
        /// <param name="path"></param>
        public static void SaveDataToJson(SavaDataModel serversInfo, string path)
        {
            // The parameter is a file name relative to App.DirectPath; it shadows the static path
            // field, which stays unchanged here.
            path = Path.Combine(App.DirectPath, path);
            // Create the directory if it doesn't exist
            Directory.CreateDirectory(App.DirectPath);

            // Specify the file path
            string filePath = path;
            // A failure in serializing, encrypting or writing is caught and only logged, so the
            // caller gets no sign that the save failed.
            try
            {
                // Serialize the object to JSON
                string jsonString = JsonConvert.SerializeObject(serversInfo, Newtonsoft.Json.Formatting.Indented);

                byte[] encryptByte= EncryptStringToBytes(jsonString);

                // Base64 keeps the ciphertext as text, so LoadDataFromJson can read it back with
                // File.ReadAllText.
                string dataToWrite = Convert.ToBase64String(encryptByte);

                // Write the JSON string to the file
                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.Write(dataToWrite);
                }

                LogUtils.LogInfo("Dss Value Save Success!!: ");
            }
            catch (Exception ex)
            {
                LogUtils.LogInfo("Error while saving data: " + ex.Message);
            }
        }
        /// <summary>
        /// 获取Dss按键
        /// </summary>
        /// <param name="DssButton"></param>
        /// <param name="DssData"></param>
        public static void GetDssContent(ref Button[] DssButton,SavaDataModel DssData)
        {
            // Without saved data each button shows its global number: on page 2, button index 0
            // gets 1 + (2 - 1) * 24 = 25 and the last button gets 48.
            if(DssData == null)
            {
                for (int i = 0; i < 24; i++)
                {
                    DssButton[i].Content = ((i + 1) + (Constants.CurrentFeatureKeyIndex - 1) * 24).ToString();
                    DssButton[i].ToolTip = ((i + 1) + (Constants.CurrentFeatureKeyIndex - 1) * 24).ToString();

                }
                return;
            }
            // Saved data without a DssContent block leaves the buttons as they are.
            if (DssData.DssContent == null)
            {
                return;
            }
            for (int i = 0; i < 24; i++)
            {
                string DssDataValue = GetDssContentPropertyValue(DssData.DssContent, i + 1);
                DssButton[i].Content = DssDataValue;
                DssButton[i].ToolTip = DssDataValue;

            }
        }
        /// <summary>
        /// Dss使所用的方法
        /// </summary>
        /// <param name="dssContent"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static string GetDssContentPropertyValue(DssContent dssContent, int index)
        {
            // Maps a 1-based slot to its property; any index outside 1 to 24 gives null.
            switch (index)
            {
                case 1:
                    return dssContent.Dss_1;
                case 2:
                    return dssContent.Dss_2;
                case 3:
                    return dssContent.Dss_3;
                case 4:
                    return dssContent.Dss_4;
                case 5:
                    return dssContent.Dss_5;
                case 6:
                    return dssContent.Dss_6;
                case 7:
                    return dssContent.Dss_7;
                case 8:
                    return dssContent.Dss_8;
                case 9:
                    return dssContent.Dss_9;
                case 10:
                    return dssContent.Dss_10;
                case 11:
                    return dssContent.Dss_11;
                case 12:
                    return dssContent.Dss_12;
                case 13:
                    return dssContent.Dss_13;
                case 14:
                    return dssContent.Dss_14;
                case 15:
                    return dssContent.Dss_15;
                case 16:
                    return dssContent.Dss_16;
                case 17:
                    return dssContent.Dss_17;
                case 18:
                    return dssContent.Dss_18;
                case 19:
                    return dssContent.Dss_19;
                case 20:
                    return dssContent.Dss_20;
                case 21:
                    return dssContent.Dss_21;
                case 22:
                    return dssContent.Dss_22;
                case 23:
                    return dssContent.Dss_23;
                case 24:
                    return dssContent.Dss_24;
                default:
                    return null; // 返回默认值
            }
        }


        /// <summary>
        /// 保存窗口信息相关
        /// </summary>
        public static void SaveWindowInfo()
        {
            // Copies the static selections from MainWindow and ekt_decode into user settings; Save
            // persists them beyond the current session.
            Settings.Default.RingIndex = MainWindow.ring_interface;
            Settings.Default.ReceiveIndex = MainWindow.receive_interface;
            Settings.Default.MicIndex = MainWindow.mic_interface;
            Settings.Default.Record_flag = ekt_decode.record_flag;
            Settings.Default.Save();
        }

        /// <summary>
        /// 保存Dss数值信息相关
        /// </summary>
        public static void SaveDssDate()
        {
            // Looks the buttons up by the XAML names Dss_1_Content to Dss_24_Content and fills
            // myButton indices 0 to 23.
            for (int i = 0; i < 24; i++)
            {
                string buttonName = $"Dss_{i + 1}_Content";
                myButton[i] = (Button)Application.Current.MainWindow.FindName(buttonName);
            }

            // If savaData has no DssContent the labels are not copied, but the model is still
            // saved below.
            if (LoginViewModel.savaData.DssContent != null)
            {
                for (int i = 0; i < 24; i++)
                {
                    var value = (string)myButton[i].Content; // 获取按钮索引处的内容的值
                    var propertyName = $"Dss_{i + 1}";   // 获取属性的名称
                    // Writes each label into the matching DssContent property by name; the
                    // null-conditional call skips a property that does not exist.
                    typeof(DssContent).GetProperty(propertyName)?.SetValue(LoginViewModel.savaData.DssContent, value); // 将属性值设置为按钮索引处的值
                }

            }
            // The file name carries the current page, so page 3 is saved to appsettings3.json.
            SaveDataToJson(LoginViewModel.savaData, "appsettings" + Constants.CurrentFeatureKeyIndex.ToString() + ".json");

        }
        public static SavaDataModel LoadDataFromJson(string selectPath)
        {
            // Overwrites the shared static path, which is the file DeleteData later removes.
            path = Path.Combine(App.DirectPath, selectPath);
            // Check if the file exists
            if (File.Exists(path))
            {
                string fileContent = File.ReadAllText(path);
                // An empty file is rewritten from the current button labels by SaveDssDate, and
                // the method then returns null.
                if (!string.IsNullOrEmpty(fileContent))
                {
                    // There is no try block here, so content that is not valid Base64 or cannot be
                    // decrypted raises an exception to the caller.
                    byte[] encryptByte = Convert.FromBase64String(fileContent);
                    string str= DecryptStringFromBytes(encryptByte);
                    if (str != null)
                    {
                        SavaDataModel savaData = JsonConvert.DeserializeObject<SavaDataModel>(str);
                        if (savaData != null)
                        {
                            if (savaData.DssContent != null)
                            {
                                // 进行非空属性的值检查
                                for (int i = 1; i <= 24; i++)
                                {
                                    // A blank or missing label falls back to its slot number as
                                    // text, so an empty Dss_7 becomes "7"; unlike GetDssContent,
                                    // no page offset is added.
                                    string propertyName = $"Dss_{i}";
                                    var propertyValue = typeof(DssContent).GetProperty(propertyName)?.GetValue(savaData.DssContent);
                                    if (string.IsNullOrEmpty(propertyValue as string))
                                    {
                                        typeof(DssContent).GetProperty(propertyName)?.SetValue(savaData.DssContent, i.ToString());
                                    }
                                }
                            }
                            return savaData;
                        }
                    }
                }
                else { SaveDssDate(); }
            }
            return null;

        }
        /// <summary>
        /// Deletes the file in the static path, which is the default file or the last one passed to
        /// LoadDataFromJson; a missing file is only logged.
        /// </summary>
        public static void DeleteData()
        {
            // Check if the file exists before attempting to delete it
            if (File.Exists(path))
            {
                // Delete the file
                File.Delete(path);
                LogUtils.LogInfo(path + "文件以及删除成功!!");
            }
            else LogUtils.LogInfo("格式化程序删除AppData，文件不存在");

        }
        /// <summary>
        /// 数据保存加密
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        static byte[] EncryptStringToBytes(string plainText)
        {
            // Aes.Create defaults to CBC mode with PKCS7 padding, so 20 bytes of UTF-8 text become
            // 32 bytes and 32 bytes become 48.
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    // Disposing the StreamWriter flushes the CryptoStream, which writes the final
                    // padded block; that is why ToArray is called only after this block ends.
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(plainText);
                    }

                    // MemoryStream.ToArray still works after the CryptoStream has closed the
                    // stream.
                    return msEncrypt.ToArray();
                }
            }
        }

        /// <summary>
        /// 数据解密
        /// </summary>
        /// <param name="cipherText"></param>
        /// <returns></returns>
        static string? DecryptStringFromBytes(byte[] cipherText)
        {
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                {
                    // Reading to the end lets CryptoStream strip the padding; a wrong key or
                    // damaged data usually shows up as a CryptographicException.
                    return srDecrypt.ReadToEnd();
                }
            }
        }
    }
}
