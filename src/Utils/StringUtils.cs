/*
 * Static helpers for splitting strings, checking MAC addresses and feature-key numbers, reading
 * the language setting, showing message boxes, converting times to and from Unix seconds, and
 * checking that a file exists. The class keeps no fields; the language helpers read
 * Properties.Settings.Default.Language or the current culture, and the message and dialog helpers
 * need a running WPF Application. ProcessAndReturnParsedInfo builds on ProcessAndReturnArray and
 * ToUnixTimestamp to turn a semicolon list of time ranges into second counts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PC8824.Utils
{
    class StringUtils
    {
        public static string GetProjectRootPath()
        {
            string path = AppDomain.CurrentDomain.BaseDirectory;
            // Cuts the path just before the last "bin", so the result keeps its trailing
            // separator; if the base directory contains no "bin", LastIndexOf gives -1 and
            // Substring throws.
            string projectDir = path.Substring(0, path.LastIndexOf("bin"));

            return projectDir;
        }

        public static string[] SpiltString(string arrs)
        {
            // The lazy pattern takes each brace group with its braces and does not handle nesting,
            // so "{a}{b}x" gives ["{a}", "{b}"] and text outside braces is dropped.
            var matches = System.Text.RegularExpressions.Regex.Matches(arrs, @"\{.*?\}");
            string[] parts = new string[matches.Count];
            for (int i = 0; i < matches.Count; i++)
            {
                parts[i] = matches[i].Value;
            }
            return parts;
        }

        public static bool ValidateMacAddress(string macAddress)
        {
            string pattern;

            // The separator found first picks the pattern; the colon pattern also accepts '/', so
            // "aa:bb/cc:dd:ee:ff" passes, while a string mixing ':' and '-' fails. A string with
            // neither separator is rejected without a regex, and a null input throws on Contains.
            if (macAddress.Contains(":"))
            {
                pattern = @"^([0-9a-fA-F]{2})(([/:][0-9a-fA-F]{2}){5})$";
                return System.Text.RegularExpressions.Regex.IsMatch(macAddress, pattern);
            }
            else if (macAddress.Contains("-"))
            {
                pattern = @"^([0-9a-fA-F]{2})(([/-][0-9a-fA-F]{2}){5})$";
                return System.Text.RegularExpressions.Regex.IsMatch(macAddress, pattern);
            }
            else
                return false;
        }

        public static string GetCurrentSystemLanguage()
        {
            System.Globalization.CultureInfo cInfo = System.Globalization.CultureInfo.CurrentCulture;
            return cInfo.Name;
        }

        public static string GetAppCurrentLanguage()
        {
            // Only an empty setting falls back to "Chinese-tw"; any other value, including an
            // unknown one, is returned as it is.
            if (Properties.Settings.Default.Language == "")
            {
                return "Chinese-tw";
            }
            else
            {
                return Properties.Settings.Default.Language;
            }
        }

        public static void ToastShow(string Message)
        {
            System.Windows.MessageBox.Show(Message);
        }

        public static void ToastShow(string Message,string title)
        {
            System.Windows.MessageBox.Show(Message, title);
        }

        /// <summary>
        /// 读取系统语言并添加系统默认位置列表中
        /// </summary>
        /// <param name="InputDevice"></param>
        /// <param name="OutputDevice"></param>
        public static void AddSystemDefault(ref List<string> InputDevice, ref List<string> OutputDevice)
        {
            string Language = StringUtils.GetCurrentSystemLanguage();
            // FindResource throws if the "System_Default" key is missing from the application
            // resources.
            string Default_Message = (string)System.Windows.Application.Current.FindResource("System_Default");
            // All three branches insert the same message at index 0 of both lists, so the result
            // does not depend on the culture name.
            if (Language == "zh-CN")
            {
                InputDevice.Insert(0, Default_Message);
                OutputDevice.Insert(0, Default_Message);
            }
            else if (Language == "zh-TW")
            {
                InputDevice.Insert(0, Default_Message);
                OutputDevice.Insert(0, Default_Message);
            }
            else
            {
                InputDevice.Insert(0, Default_Message);
                OutputDevice.Insert(0, Default_Message);
            }
        }

        public static string GetUserSaveLanguage()
        {
            string Language = Properties.Settings.Default.Language;
            // Unlike GetAppCurrentLanguage, any value outside the three known names, including
            // empty, maps to "Chinese-tw".
            if (Language == "Chinese-cn")
            {
                return "Chinese-cn";
            }
            else if (Language == "Chinese-tw")
            {
                return "Chinese-tw";
            }
            else if (Language == "English")
            {
                return "English";
            }
            else
                return "Chinese-tw";
        }

        /// <summary>
        /// 拆分分解字符串
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string[] ProcessAndReturnArray(string input)
        {
            // Null or empty input gives an empty array instead of [""], so callers can loop over
            // the result without a check.
            if (string.IsNullOrEmpty(input))
            {
                return new string[] { };
            }

            // Split the input string by semicolon
            var parts = input.Split(';');

            return parts;
        }

        public static string ProcessAndReturnParsedInfo(string input)
        {
            var parts = ProcessAndReturnArray(input);
            string concatenated = "";

            foreach (var part in parts)
            {
                // Each item must split into exactly three fields, such as "S--E:N" giving S, E and
                // N; any extra "--" or ":" inside the item changes the count and the item is
                // skipped without an error.
                var timeParts = part.Split(new string[] { "--", ":", ";" }, StringSplitOptions.None);
                if (timeParts.Length == 3)
                {
                    // DateTime.Parse throws FormatException on a field it cannot read, which ends
                    // the whole call.
                    var start = DateTime.Parse(timeParts[0]);
                    var end = DateTime.Parse(timeParts[1]);

                    int unixStart = ToUnixTimestamp(start);
                    int unixEnd = ToUnixTimestamp(end);

                    int unixDifference = unixEnd - unixStart;

                    // Each kept item becomes "start,end,end-start,N;", for example start 100 and
                    // end 160 give "100,160,60,N;"; the last ';' is trimmed, and an input with no
                    // valid item yields "".
                    concatenated += $"{unixStart},{unixEnd},{unixDifference},{timeParts[2]};";
                }
            }
            return concatenated.TrimEnd(';');
        }

        /// <summary>
        /// 获取时区时间戳
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static int ToUnixTimestamp(DateTime target)
        {
            // An Unspecified value, which is what DateTime.Parse gives for text without an offset,
            // is first passed through ToLocalTime, which .NET treats as converting from UTC.
            if (target.Kind == DateTimeKind.Unspecified)
                target = target.ToLocalTime();

            // Subtracts the tick count of the Unix epoch and divides by 10,000,000 ticks per
            // second, so 100,000,000 ticks past the epoch give 10; the division truncates and the
            // cast limits the result to the int range.
            return (int)((target.ToUniversalTime().Ticks - 621355968000000000L) / 10000000);
        }

        public static DateTime ToLocalDateTime(int target)
        {
            // The inverse of ToUnixTimestamp; multiplying by a long constant keeps the tick
            // product in long arithmetic.
            var utcTime = new DateTime(621355968000000000 + target * 10000000L, DateTimeKind.Utc);
            return utcTime.ToLocalTime();
        }
        /// <summary>
        /// 获取未来的一个时间戳，同时获取当前时间戳
        /// </summary>
        /// <param name="currentTime"></param>
        /// <param name="minutes"></param>
        /// <returns></returns>
        public static long GetFutureTimestamp(DateTime currentTime, int minutes)
        {
            // 将整数分钟转换为TimeSpan
            TimeSpan addedTime = TimeSpan.FromMinutes(minutes);

            // 计算新的时间
            DateTime newTime = currentTime.Add(addedTime);

            // 获取新时间的UNIX时间戳
            long unixTimestamp = ((DateTimeOffset)newTime).ToUnixTimeSeconds();

            // The cast to DateTimeOffset uses the local offset for Local and Unspecified values
            // and zero for Utc values, so the Kind of currentTime changes the result; negative
            // minutes give an earlier time.
            return unixTimestamp;
        }

        public static bool IsTimestampInPast(DateTime currentTime, long timestamp)
        {
            // 将UNIX时间戳转换为DateTimeOffset，并获取UTC时间
            DateTimeOffset dateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(timestamp);
            // FindSystemTimeZoneById throws TimeZoneNotFoundException when the "China Standard
            // Time" id is not on the machine.
            DateTime utcDateTime = dateTimeOffset.UtcDateTime;

            // 创建一个表示UTC+8时区的TimeZoneInfo对象
            TimeZoneInfo timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById("China Standard Time");

            // 将UTC时间转换为UTC+8时间
            DateTime utc8DateTime = TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, timeZoneInfo);

            LogUtils.LogInfo("Current Time" + currentTime.ToString() + " ,Save Time" + utc8DateTime.ToString());

            // DateTime comparison looks only at ticks and ignores Kind, so currentTime has to be a
            // wall-clock time in that UTC+8 zone for the result to be meaningful.
            bool isInPast = currentTime > utc8DateTime;

            LogUtils.LogInfo("Return Value is" + isInPast.ToString());
            return isInPast;
        }
        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <param name="filePath"></param>
        public static void CheckFileExistence(string filePath)
        {
            if (File.Exists(filePath))
            {
                LogUtils.LogInfo("The file " + filePath + " exists.");
            }
            else
            {
                LogUtils.LogInfo("The file " + filePath + " dont exists.");
                // 文件不存在时弹出提示框
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The Invoke call runs synchronously on the UI thread, so this method can be
                    // called from a background thread; Topmost is set only after Show.
                    var dialog = new Views.Page.ExitAppWindow(Model.MessageBoxInfo.FileNotFindWindow);
                    dialog.Show();
                    dialog.Topmost = true;
                }));
            }
        }

        public static bool CheckFeatureKeyNum(string CallNumber)
        {
            // Accepts up to four characters from digits, 'f', 'F', '#' and '*'; an empty string
            // passes, because All is true for no characters, and a null input throws.
            return CallNumber.Length <= 4 && CallNumber.All(c => "1234567890fF#*".Contains(c));
        }
    }
}
