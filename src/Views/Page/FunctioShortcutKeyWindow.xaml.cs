/*
 * Shows a fixed table of 37 feature-key codes, each with a description looked up from the window's
 * resources, and dials the code of whichever row's button is clicked. The constructor builds
 * DataItems, positions the window relative to the primary screen and binds the list to dataGrid.
 * Button_Click reads the clicked row's DataItem from the button's DataContext and passes its
 * FunctionKey to AutoCallUtils. If CharToDigButtons accepts the string, the call is dialed;
 * otherwise the key is logged.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using PC8824.Utils;
using PC8824.ViewModel;

namespace PC8824.Views.Page
{
    public class FeatureKeyModel
    {
        public int Id { get; set; }
        public string Feature_Value { get; set; }
        public string Feature_Name { get; set; }
    }
    /// <summary>
    /// FunctioShortcutKeyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FunctioShortcutKeyWindow : Window
    {
        /// <summary>
        /// Bound to dataGrid at the end of the constructor. Because it is an ObservableCollection,
        /// rows added or removed later appear in the grid. DataItem raises no change notifications,
        /// so edits to an existing item's properties do not refresh the grid.
        /// </summary>
        public ObservableCollection<DataItem> DataItems { get; set; }

		public FunctioShortcutKeyWindow()
        {
            InitializeComponent();

			// Ids run 1 to 37 in listing order. Each FunctionKey is the exact string later handed
			// to the dialer, including any '*' or '#'. Descriptions are resolved once, here, so a
			// resource change after the window opens does not update them. FindResource throws if
			// a key is not found.
			DataItems = new ObservableCollection<DataItem>
            {
				
				new DataItem { Id = 1, FunctionKey = "F1", Description = (string)FindResource("INDIVIDUAL_SPEED") },
				new DataItem { Id = 2, FunctionKey = "F2", Description = (string)FindResource("SET_CALL_FORWARD") },
				new DataItem { Id = 3, FunctionKey = "F27", Description = (string)FindResource("DOOR_PHONE_ECF") },
				new DataItem { Id = 4, FunctionKey = "F28", Description = (string)FindResource("ANS_POSITION_ECF") },
				new DataItem { Id = 5, FunctionKey = "F29", Description = (string)FindResource("ALL_CFW") },
				new DataItem { Id = 6, FunctionKey = "F2*", Description = (string)FindResource("CFW_AUXI_LAMP") },
				new DataItem { Id = 7, FunctionKey = "F3", Description = (string)FindResource("CO_FLASH") },
				new DataItem { Id = 8, FunctionKey = "F4", Description = (string)FindResource("DO_NOT_DISTURB") },
				new DataItem { Id = 9, FunctionKey = "F52", Description = (string)FindResource("BACKGROUND_MUSIC") },
				new DataItem { Id = 10, FunctionKey = "F55", Description = (string)FindResource("SET_WAN_IP") },
				new DataItem { Id = 11, FunctionKey = "F58", Description = (string)FindResource("FTR_KEY_RESET") },
				new DataItem { Id = 12, FunctionKey = "F60", Description = (string)FindResource("CONFERENCE") },
				new DataItem { Id = 13, FunctionKey = "F63", Description = (string)FindResource("NIGHT_SW._KEY") },
				new DataItem { Id = 14, FunctionKey = "F65", Description = (string)FindResource("PLAY_PHONE_INF") },
				new DataItem { Id = 15, FunctionKey = "F66", Description = (string)FindResource("PLAY_WAN_IP") },
				new DataItem { Id = 16, FunctionKey = "F69", Description = (string)FindResource("EKT_DEFAULT_SET") },
				new DataItem { Id = 17, FunctionKey = "F73", Description = (string)FindResource("CALL_PARK") },
				new DataItem { Id = 18, FunctionKey = "F76", Description = (string)FindResource("MUTE_KEY") },
				new DataItem { Id = 19, FunctionKey = "F78", Description = (string)FindResource("AUTO_REDIAL") },
				new DataItem { Id = 20, FunctionKey = "F8", Description = (string)FindResource("LAST_#_REDIAL") },
				new DataItem { Id = 21, FunctionKey = "F92", Description = (string)FindResource("EKT_REMINDER") },
				new DataItem { Id = 22, FunctionKey = "F95", Description = (string)FindResource("AUTO_LINE_SEL") },
				new DataItem { Id = 23, FunctionKey = "F991", Description = (string)FindResource("LOG_FILE_OPEN") },
				new DataItem { Id = 24, FunctionKey = "F992", Description = (string)FindResource("LOG_FILE_CLOSED") },
				new DataItem { Id = 25, FunctionKey = "F993", Description = (string)FindResource("LOG_FILE_TO_USB") },
				new DataItem { Id = 26, FunctionKey = "F994", Description = (string)FindResource("VAA_FILE_TO_USB") },
				new DataItem { Id = 27, FunctionKey = "F995", Description = (string)FindResource("RECOVER_VAA_FILE") },
				new DataItem { Id = 28, FunctionKey = "F996", Description = (string)FindResource("PBK_FILE_TO_USB") },
				new DataItem { Id = 29, FunctionKey = "F997", Description = (string)FindResource("RECOVER_PBK_FILE") },
				new DataItem { Id = 30, FunctionKey = "F9#", Description = (string)FindResource("HEADSET_FUNC.") },
				new DataItem { Id = 31, FunctionKey = "F#1", Description = (string)FindResource("TOUCH_TONE") },
				new DataItem { Id = 32, FunctionKey = "F#2", Description = (string)FindResource("BUSY_RING_ALLOW") },
				new DataItem { Id = 33, FunctionKey = "F#3", Description = (string)FindResource("FTR_KEY_PROG.") },
				new DataItem { Id = 34, FunctionKey = "F#4", Description = (string)FindResource("DSS_KEY_PROG.") },
				new DataItem { Id = 35, FunctionKey = "F#6", Description = (string)FindResource("HOT_KEY_DISABLE") },
				new DataItem { Id = 36, FunctionKey = "F#7", Description = (string)FindResource("DISTINC._RING") },
				new DataItem { Id = 37, FunctionKey = "F#9", Description = (string)FindResource("PAGING_SEND") },
			};

			// 获取屏幕的宽度和高度
			var screenWidth = SystemParameters.PrimaryScreenWidth;
			var screenHeight = SystemParameters.PrimaryScreenHeight;

			// 计算窗口的左上角坐标
			var windowLeft = (screenWidth - this.Width) / 2 + 200;
			// The window is centred, then shifted right and down. For example, on a 1920x1080
			// screen with Width 800 and Height 600: Left = (1920-800)/2+200 = 760 and Top =
			// (1080-600)/2+50 = 290. If the XAML leaves Width or Height unset, they are NaN and so
			// is the position.
			var windowTop = (screenHeight - this.Height) / 2 + 50;

			// 设置窗口的位置
			this.Left = windowLeft;
			this.Top = windowTop;
			// The list is fully built before binding, so the grid gets all 37 rows in one
			// assignment.
			this.dataGrid.ItemsSource = DataItems;

		}
		/// <summary>
		/// Runs for a button inside a grid row, whose DataContext is that row's DataItem. The casts
		/// throw if the sender is not a Button or the context is not a DataItem.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{

			Button button = (Button)sender;
			DataItem dataContext = (DataItem)button.DataContext;
			// A fresh AutoCallUtils is made per click, so no dialer state carries over between
			// clicks.
			AutoCallUtils autoCall = new AutoCallUtils();
			string keyValue = dataContext.FunctionKey;
			// DialNumber is reached only when CharToDigButtons returns true for this key string. A
			// rejected key is only logged, with nothing shown to the user.
			bool accepted = autoCall.CharToDigButtons(keyValue);

			if (accepted) { autoCall.DialNumber(250); } 
			else 
			{ LogUtils.LogInfo(keyValue + "有误!"); }
		}

	}
	/// <summary>
	/// Row model for the grid. FunctionKey is the dial string and Description is the localized
	/// label.
	/// </summary>
	public class DataItem
	{
		public int Id { get; set; }
		public string FunctionKey { get; set; }
		public string Description { get; set; }
	}


}
