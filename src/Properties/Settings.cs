/*
 * Declares the program's typed user settings. Each property reads and writes its value through the
 * base class's string-keyed indexer, under the property's own name. When nothing is stored yet,
 * the DefaultSettingValue text is converted to the property's type. Callers reach the one instance
 * through Default, and FileOperatorUtils.Restart_App_Data calls Reset on it to bring every value
 * back to these defaults.
 */
using System.Configuration;

namespace PC8824.Properties
{
    /// <summary>
    /// The user settings, kept per user by the .NET settings provider.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized marks this instance so that its indexer locks on each access, which lets
        /// several threads read and write settings. It returns the same object, which is why the
        /// cast back to Settings succeeds.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        /// <summary>
        /// UserScopedSetting makes this value writable at run time and stored per user once Save is
        /// called. Until then, changes live only in memory.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Language
        {
            // The indexer key must match the property name exactly. A mismatch throws
            // SettingsPropertyNotFoundException on first access rather than failing at compile
            // time.
            get => (string)this["Language"];
            set => this["Language"] = value;
        }

        /// <summary>
        /// IP and Port are plain text with an empty default, so on first run both are empty
        /// strings, not null, and the port still needs parsing before use.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string IP
        {
            get => (string)this["IP"];
            set => this["IP"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Port
        {
            get => (string)this["Port"];
            set => this["Port"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ICM_Change_Music
        {
            get => (string)this["ICM_Change_Music"];
            set => this["ICM_Change_Music"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string CO_Change_Music
        {
            get => (string)this["CO_Change_Music"];
            set => this["CO_Change_Music"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Record_Path
        {
            get => (string)this["Record_Path"];
            set => this["Record_Path"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SelectedRingtone
        {
            get => (string)this["SelectedRingtone"];
            set => this["SelectedRingtone"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SelectedCallPlay
        {
            get => (string)this["SelectedCallPlay"];
            set => this["SelectedCallPlay"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SelectedCallRecord
        {
            get => (string)this["SelectedCallRecord"];
            set => this["SelectedCallRecord"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LicenseInfo
        {
            get => (string)this["LicenseInfo"];
            set => this["LicenseInfo"] = value;
        }

        /// <summary>
        /// This is the hand-picked MAC, used only when IsMacAuto is false. PrintMacInfo splits it
        /// on '-' or ':' and parses each part as hex, so "AA-BB-CC-DD-EE-FF" yields six bytes,
        /// while a non-hex part makes Convert.ToByte throw.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ComboBoxSelectedItem
        {
            get => (string)this["ComboBoxSelectedItem"];
            set => this["ComboBoxSelectedItem"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LineToken
        {
            get => (string)this["LineToken"];
            set => this["LineToken"] = value;
        }

        /// <summary>
        /// Here and in the four int settings after it, -1 is the default, a value below any 0-based
        /// list index, so a reader has to treat it as not yet chosen.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("-1")]
        public int RingVolume
        {
            // The cast unboxes the stored object and succeeds because the provider stores the
            // value as the property's declared int type.
            get => (int)this["RingVolume"];
            set => this["RingVolume"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("-1")]
        public int MircoVolume
        {
            get => (int)this["MircoVolume"];
            set => this["MircoVolume"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("-1")]
        public int RingIndex
        {
            get => (int)this["RingIndex"];
            set => this["RingIndex"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("-1")]
        public int ReceiveIndex
        {
            get => (int)this["ReceiveIndex"];
            set => this["ReceiveIndex"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("-1")]
        public int MicIndex
        {
            get => (int)this["MicIndex"];
            set => this["MicIndex"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int Log_Level
        {
            get => (int)this["Log_Level"];
            set => this["Log_Level"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int License_Select_Index
        {
            get => (int)this["License_Select_Index"];
            set => this["License_Select_Index"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int Loading_Test_index
        {
            get => (int)this["Loading_Test_index"];
            set => this["Loading_Test_index"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("30")]
        public int License_Notify_Time
        {
            get => (int)this["License_Notify_Time"];
            set => this["License_Notify_Time"] = value;
        }

        /// <summary>
        /// Unlike the other numbers here, this is declared long, so it can hold values past the int
        /// range.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public long License_Timestamp
        {
            get => (long)this["License_Timestamp"];
            set => this["License_Timestamp"] = value;
        }

        /// <summary>
        /// This is true by default, so until it is set false, Program.PrintMacInfo builds mac_list
        /// from up to five distinct entries of Constants.AuthMacAddress. False makes it use
        /// ComboBoxSelectedItem alone.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool IsMacAuto
        {
            get => (bool)this["IsMacAuto"];
            set => this["IsMacAuto"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool Keyboard_Events
        {
            get => (bool)this["Keyboard_Events"];
            set => this["Keyboard_Events"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool AEC_Status
        {
            get => (bool)this["AEC_Status"];
            set => this["AEC_Status"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ICMEnableStatus
        {
            get => (bool)this["ICMEnableStatus"];
            set => this["ICMEnableStatus"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool COEnableStatus
        {
            get => (bool)this["COEnableStatus"];
            set => this["COEnableStatus"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Record_flag
        {
            get => (bool)this["Record_flag"];
            set => this["Record_flag"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool License_IsChange
        {
            get => (bool)this["License_IsChange"];
            set => this["License_IsChange"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool SystemBoot_Status
        {
            get => (bool)this["SystemBoot_Status"];
            set => this["SystemBoot_Status"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool MissedCall_Status
        {
            get => (bool)this["MissedCall_Status"];
            set => this["MissedCall_Status"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool OfflineNotification_Status
        {
            get => (bool)this["OfflineNotification_Status"];
            set => this["OfflineNotification_Status"] = value;
        }
    }
}
