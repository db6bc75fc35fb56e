/*
 * Passes fixed sequences of key codes one at a time to ekt_decode.put_key_data, in the order they
 * appear in each array.
 */
using Newtonsoft.Json;
using PC8824.Model;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Media.Effects;
using static System.Runtime.CompilerServices.RuntimeHelpers;
using PC8824.ViewModel;

namespace PC8824.Utils
{
    /// <summary>
    /// 用于发送按键信息到服务端
    /// </summary>
    public class SendInfoToServer
    {
        /// <summary>
        /// 参数初始化
        /// </summary>
        public static void Send_Rese_equip_code()
        {
            // Ten codes are sent in exactly this order, and the whole sequence is repeated on
            // every call.
            var keyNumbers = new int[] { 234, 233, 115, 6, 85, 90, 92, 93, 86, 65 };

            foreach (var key in keyNumbers)
                ekt_decode.put_key_data(key);
        }
        /// <summary>
        /// 触摸按键
        /// </summary>
        public static void Send_TouchTone()
        {
            // Three codes, sent from left to right.
            var keys = new[] { 67, 28, 17 };
            foreach (var key in keys)
            {
                ekt_decode.put_key_data(key);
            }
        }
    }
}
