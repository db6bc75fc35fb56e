/*
 * Pairs audio device names from NAudio with names from the CallPlay_Volume and Record_Volume text
 * lists by Jaro-Winkler similarity. The pairs are stored in int arrays so an index in one list can
 * be turned into an index in the other. getCallPlayMedia and getRecordMedia split their text on
 * CRLF and insert a localized system-default name at position 0. They then run the matching, which
 * fills matches or matchesOut and builds indexTable or indexTableOut. The lookup methods only read
 * those arrays, so their results depend on the last matching run. Playback and recording use
 * separate, parallel fields and methods.
 */
using SimMetrics.Net.API;
using SimMetrics.Net.Metric;
using System;
using System.Collections.Generic;
using System.Data.Common;
using PC8824.Utils;
using System.Linq;
using System.Runtime.CompilerServices;

using System.Windows;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using System.Media;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.Window;
using System.Runtime.Intrinsics.Arm;
using System.Windows.Interop;
using Newtonsoft.Json.Linq;

namespace PC8824.Utils
{
    public class StringMatchUtils
    {
        #region ----- NAudio设备与外包DLL设备的扬声器和接听器匹配 -----

        /// <summary>
        /// Pair i uses slot 2i for the NAudio index i and slot 2i+1 for the best DLL-list index. A
        /// pair with no match stays 0, 0.
        /// </summary>
        public static int[] matches = new int[20]; //记录音频播放设备匹配的最大相似度索引
        /// <summary>
        /// Both slots of pair i hold the matched DLL-list index minus 1; an unmatched pair gives
        /// -1.
        /// </summary>
        public static int[] indexTable = new int[20]; //音频播放设备的索引表
        public static int[] matchesOut = new int[20]; //记录收音设备匹配的最大相似度索引
        public static int[] indexTableOut = new int[20]; //收音设备的索引表
        /// <summary>
        /// CRLF-separated device names, filled elsewhere; while one is null, its matching is
        /// skipped and only a log line is written.
        /// </summary>
        public static string? CallPlay_Volume, Record_Volume;//获取外放和收音设备列表

        /// <summary>
        /// 获取DLL返回的放音列表 
        /// </summary>
        public static void getCallPlayMedia(List<string> InputDevice)
        {
            // Matching runs only when the playback list text is set; otherwise the tables keep
            // their earlier contents.
            if (CallPlay_Volume!=null)
            {
                // RemoveEmptyEntries drops blank lines, so "a\r\n\r\nb" gives two names.
                List<string> CallPlayName = new List<string>(CallPlay_Volume.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
          
                // The inserted default name takes index 0, so every DLL name's index is one higher
                // than its line in the text.
                AddDllSystemDefault(CallPlayName);
                MatchNAudioToDll(InputDevice, CallPlayName);
                String naudioNames = "";
                InputDevice.ForEach(name => {
                    naudioNames += name + "\t";
                });
                LogUtils.LogInfo("NAudio Radio Equipment is:" + naudioNames);
                String dllNames = "";
                CallPlayName.ForEach(name => {
                    dllNames += name + "\t";
                });
                LogUtils.LogInfo("DLL Radio Equipment is:" + dllNames);
            }
            else
            {
                LogUtils.LogInfo("(外包放音)CallPlay_Volume is null");
            }
        }

        /// <summary>
        /// For each NAudio name i, every DLL name j is scored. A score of at least 0.8 that also
        /// reaches the best so far wins, so on a tie the later j wins. For example, 0.85 at j=1 and
        /// 0.85 at j=3 give pair 3. The threshold is reset to 0.8 for each i.
        /// </summary>
        public static void MatchNAudioToDll(List<string> list1, List<string> list2)
        {
            // Two slots a device: the tables grow when the list has more than ten.
            if (matches.Length < 2 * list1.Count)
            {
                matches = new int[2 * list1.Count];
                indexTable = new int[2 * list1.Count];
            }
            // The arrays are reused across calls, so all slots are zeroed first.
            for (int i = 0; i < matches.Length; i++)
            {
                matches[i] = 0;
            }
            JaroWinkler jaroWinkerDis = new JaroWinkler();
            double max = 0.8;
            for (int i = 0; i < list1.Count; i++)//list1元素
            {
                for (int j = 0; j < list2.Count; j++)//list2元素
                {
                    // SimMetrics' JaroWinkler gives a similarity from 0 to 1, where 1 means the
                    // names are equal.
                    var dis = jaroWinkerDis.GetSimilarity(list2[j], list1[i]);
                    if (dis >= max)
                    {
                        max = dis;
                        matches[2 * i] = i;
                        matches[2 * i + 1] = j;
                    }
                }
                max = 0.8;//重置
            }
            CreateIndexTable(list1.Count);
        }

        /// <summary>
        /// 获取当前的index，原始index
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public static int getCurrentIndex(int i)
        {
            // Searches the even slots for NAudio index i and returns its DLL index; the first hit
            // wins, and if none is found the result is 0. Pair 0 is checked first, so i=0 always
            // gets its own pair.
            for (int j = 0; j < matches.Length; j += 2)
            {
                var position = matches[j];
                if (position == i)
                {
                    return matches[j + 1];
                }
            }
            return 0;//收听播号和振铃可能会用到。
        }

        /// <summary>
        /// 根据设备的原始index 获取正确的index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static int GetIndexTable(int index)
        {
            // Searches the odd slots for a DLL index and returns that pair's indexTable value, the
            // index minus 1; a miss gives 0. For example, with matches {0,2,1,3}, GetIndexTable(3)
            // returns 2. Index 0 can hit an unmatched pair and return -1.
            for (int i = 1; i < matches.Length; i += 2)
            {
                if (index == matches[i])
                {
                    return indexTable[i];
                }
            }
            return 0;

        }

        /// <summary>
        /// 创建索引表
        /// </summary>
        /// <param name="length"></param>
        public static void CreateIndexTable(int length)
        {
            // Only the first 2*length slots are written; each pair's two slots get the matched DLL
            // index minus 1.
            for (int i = 1; i < 2 * length; i += 2)
            {
                indexTable[i] = matches[i] - 1;
                indexTable[i - 1] = matches[i] - 1;
            }
            String indexes = "";
            for( int ii=0;ii<matches.Length;ii++)
            {
                indexes += matches[ii].ToString() + "\t";
            }
            LogUtils.LogInfo("Sound playing equipment index is:" + indexes);
        }


        /// <summary>
        /// 获取枚举设备的数组
        /// </summary>
        
        public static void getRecordMedia(List<string> OutputDevice)
        {
            // Recording side of getCallPlayMedia: the same splitting, default insert and logging,
            // feeding matchesOut.
            if (Record_Volume!=null)
            {
                List<string> RecordName = new List<string>(Record_Volume.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
                
                AddDllSystemDefault(RecordName);
                MatchNAudioToDllOut(OutputDevice, RecordName);
                String naudioNames = "";
                OutputDevice.ForEach(name => {
                    naudioNames += name + "\t";
                });
                LogUtils.LogInfo("NAudio Radio equipment is:" + naudioNames);
                String dllNames = "";
                RecordName.ForEach(name => {
                    dllNames += name + "\t";
                });
                LogUtils.LogInfo("DLL Radio equipment is:" + dllNames);
            }
            else
            {
                LogUtils.LogInfo("(外包收音)Record_Volume is null");
            }
        }

        /// <summary>
        /// Same scoring and tie rule as MatchNAudioToDll, written to matchesOut and indexTableOut.
        /// </summary>
        public static void MatchNAudioToDllOut(List<string> list1, List<string> list2)
        {
            // Two slots a device: the tables grow when the list has more than ten.
            if (matchesOut.Length < 2 * list1.Count)
            {
                matchesOut = new int[2 * list1.Count];
                indexTableOut = new int[2 * list1.Count];
            }
            for (int i = 0; i < matchesOut.Length; i++)
            {
                matchesOut[i] = 0;
            }
            JaroWinkler jaroWinkerDis = new JaroWinkler();
            double max = 0.8;
            for (int i = 0; i < list1.Count; i++)//list1元素
            {
                for (int j = 0; j < list2.Count; j++)//list2元素
                {
                    var dis = jaroWinkerDis.GetSimilarity(list2[j], list1[i]);
                    if (dis >= max)
                    {
                        max = dis;
                        matchesOut[2 * i] = i;
                        matchesOut[2 * i + 1] = j;
                    }
                }
                max = 0.8;//重置
            }
            CreateIndexTableOut(list1.Count);
        }

        /// <summary>
        /// 创建索号
        /// </summary>
        /// <param name="length"></param>
        public static void CreateIndexTableOut(int length)
        {
            // For the first length pairs, both slots get the matched recording-list index minus 1,
            // and unmatched pairs get -1.
            for (int i = 1; i < 2 * length; i += 2)
            {
                indexTableOut[i] = matchesOut[i] - 1;
                indexTableOut[i - 1] = matchesOut[i] - 1;
            }
            String indexes = "";
            for (int ii = 0; ii < matchesOut.Length; ii++)
            {
                indexes += matchesOut[ii].ToString() + "\t";
            }
            LogUtils.LogInfo("Radio equipment index is:" + indexes);
        }
        /// <summary>
        /// 根据设备的原始index 获取正确的index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static int GetIndexTableOut(int index)
        {
            // Searches the odd slots of matchesOut for a DLL index and returns indexTableOut
            // there; a miss returns 0.
            for (int i = 1; i < matchesOut.Length; i += 2)
            {
                if (index == matchesOut[i])
                {
                    return indexTableOut[i];
                }
            }
            return 0;

        }
        /// <summary>
        /// 根据播音的下标获取设备的下标
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public static int getCurrentIndexOut(int i)
        {
            // Searches the even slots of matchesOut for index i and returns the paired DLL index,
            // or 0 when it is not found.
            for (int j = 0; j < matchesOut.Length; j += 2)
            {
                var position = matchesOut[j];
                if (position == i)
                {
                    return matchesOut[j + 1];
                }
            }
            return 0;//收听播号和振铃可能会用到。
        }



        /// <summary>
        /// 添加系统默认设备
        /// </summary>
        public static void AddDllSystemDefault(List<string> DeviceList)
        {
            // Any language value other than the two Chinese ones gets the English label. The
            // insert at 0 shifts every other entry up by one.
            String lang = StringUtils.GetAppCurrentLanguage();
            if (lang == "Chinese-cn")
            {
                DeviceList.Insert(0, "系统默认");
            }
            else if (lang == "Chinese-tw")
            {
                DeviceList.Insert(0, "系統預設");
            }
            else
            {
                DeviceList.Insert(0, "System Default");
            }
        }
        #endregion
    }
}
