/*
 * Decodes hex-encoded, table-scrambled command frames and mirrors them on the WPF window: a
 * 16-column text LCD, three-colour key LEDs, ring cadences, local tones and RTP audio sessions.
 * Received text goes through decode_string, then exec_cmd, which either hands each two-byte
 * command to exec_single_cmd or sends a BIG5 line to chinese_string. These handlers only change
 * static buffers and flags. A 50 ms timer then sends queued key codes, advances the clock and
 * call-duration counters, repaints the LCD through the dispatcher when lcd_update is set, animates
 * LEDs and drives demo mode, while a second 50 ms timer steps ring cadences. init_ekt_decode must
 * run once, with the main window loaded, before any of this.
 */
using Microsoft.Win32;
using NAudio.CoreAudioApi;
using PC8824.Model;
using PC8824.Properties;
using PC8824.Themes;
using PC8824.Utils;
using PC8824.Views;
using PC8824.ViewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Media;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PC8824;

/// <summary>
/// Holds only static state, shared by the timer threads, the message thread started in
/// SetCcbCmdDecodeTimer and the UI dispatcher.
/// </summary>
public class ekt_decode
{
	/// <summary>
	/// Set by led_command_proc from LED 31's state: false while that LED is red (2–5) or green
	/// (10–13).
	/// </summary>
	public static bool phone_idle = true;

	/// <summary>
	/// False while LED 31 is in steady state 4 or 12, true otherwise; UpdateLCDdispaly toggles
	/// MainViewModel's microphone status until it matches this value.
	/// </summary>
	public static bool green_handset = true;

	public static bool demo_mode = false;

	/// <summary>
	/// How far the 255 → 11 → 12 entry sequence in demo_type_sel has got; 0 means no sequence is in
	/// progress.
	/// </summary>
	public static int demo_confirm_step = 0;

	/// <summary>
	/// Milliseconds left to finish the entry sequence; demo_related_proc subtracts 50 per tick and
	/// resets the sequence when this reaches 0.
	/// </summary>
	public static int demo_confirm_tout = 0;

	/// <summary>
	/// Positive values name the running demo. demo_type_sel stores the negated value so that
	/// demo_related_proc applies the change once on its next tick and flips it back to positive.
	/// </summary>
	public static int demo_type = 0;

	/// <summary>
	/// Position inside the current demo: a ring type (0–7, then 16–35), a beep type (0–6) or an LED
	/// pattern (1–9).
	/// </summary>
	public static int demo_count = 0;

	public static int demo_index = 0;

	public static int demo_prev_index = 0;

	/// <summary>
	/// Ticks since the walking-LED demo last moved; it moves on the 21st tick, so about every 1.05
	/// s.
	/// </summary>
	public static int demo_index_tout = 0;

	public static string demo_head_str = "PC EKT 展示模式\n版本:          \n";

	public static string demo_tail_str = "  按０結束展示 \n";

	public static string demo_info_str = "";

	private static object _lockDecode = new object();

	public static string callerid = "";

	public static string chinese_name = "";

	public static int no_answer_cnt = 0;

	/// <summary>
	/// Set to 1 when a ring starts. If LED 31 then leaves its steady states, led_command_proc
	/// counts a missed call and clears this.
	/// </summary>
	private static int no_answer_temp = 0;

	/// <summary>
	/// Frame counter for encode_data: bits 0–2 choose the encode table row, bit 3 adds the 0x5A
	/// XOR, and it wraps at 256.
	/// </summary>
	private static int encode_index = 0;

	/// <summary>
	/// -1 when idle. Otherwise set by ring_cadence_sel: 0 external, 1 ICM, 2 call-back, 3 beep, 4
	/// double beep, 5 alert, 6 door phone. RingCtrl_Timer_Elapsed switches on this value.
	/// </summary>
	public static int ring_cad_sel;

	public static int ring_type_sel;

	public static int beep_type_sel;

	public static int ring_scheme_sel;

	/// <summary>
	/// Cadence phase: even steps play the file, odd steps are silent, and -1 stops the cadence
	/// timer from acting.
	/// </summary>
	public static int ringing_step;

	/// <summary>
	/// Milliseconds spent in the current cadence step, raised by 50 per timer tick.
	/// </summary>
	public static int ringing_cnt;

	public static string rtp_temp_ip = "";

	public static int rtp_temp_port;

	/// <summary>
	/// Copied from byte 12 of an RTP start command.
	/// </summary>
	public static int RFC2833 = 0;

	/// <summary>
	/// True while a GalbevexMedia.PlayTone started by tsi_local_play may still be sounding; it
	/// decides whether StopPlayTone is called.
	/// </summary>
	private static bool receiver_in_play;

	/// <summary>
	/// When true (set by init_ekt_decode), files play through GalbevexMedia. Otherwise they play
	/// through the SoundPlayer.
	/// </summary>
	private static bool use_dll_play_file;

	private static bool text_color_change;

	private static SoundPlayer file_player = new SoundPlayer();

	/// <summary>
	/// Display text bytes, 4 rows by 16 columns. ASCII commands write rows 2–3 (protocol rows 0–1
	/// plus 2). Rows 0–1 are shown only until the full date and time are known, and chinese_string
	/// blanks them.
	/// </summary>
	public static byte[,] lcd_buff = new byte[4, 16];

	public static byte[] temp_font_display = new byte[16];

	/// <summary>
	/// BIG5 bytes for the top two display rows, used when chinese_type for that row is 0.
	/// </summary>
	public static byte[,] chinese_lcd_buff = new byte[2, 16];

	/// <summary>
	/// Per top row: 255 shows the date or time string, 0 shows the BIG5 bytes, and any other value
	/// leaves the row out of the repaint.
	/// </summary>
	public static byte[] chinese_type = new byte[2];

	/// <summary>
	/// Raised by any handler that changes the display; Check_Timer_Elapsed repaints and
	/// UpdateLCDdispaly clears it.
	/// </summary>
	public static bool lcd_update;

	/// <summary>
	/// in_string, in_mon, in_week and in_dur mark that the next two-byte command carries data for
	/// an earlier command. exec_single_cmd and exec_cmd then route it to continue_string_porc.
	/// </summary>
	public static bool in_string;

	public static bool in_mon;

	public static bool in_week;

	public static bool in_dur;

	public static bool big5_string;

	/// <summary>
	/// While true, update_ccb_time adds one second per second to call_dur.
	/// </summary>
	public static bool cont_call_dur;

	public static bool record_flag;

	private static int lcd_y_pos;

	private static int lcd_x_pos;

	private static int sec_cnt = 0;

	private static int min_cnt = 0;

	private static int hour_cnt = 0;

	/// <summary>
	/// Row whose columns 11–15 show the call duration, or -1 for none.
	/// </summary>
	private static int show_dt_row = -1;

	/// <summary>
	/// Bit set of received clock parts: 1 second, 2 minute, 4 hour, 8 day, 16 weekday, 32 month,
	/// and 64 once a string on row 1 has ended. The date and time lines are used only when all
	/// seven bits (0x7F) are set.
	/// </summary>
	private static byte get_timeinfo_step;

	private static bool mode_24hr;

	/// <summary>
	/// Counts 50 ms ticks from 0 to 19; 20 ticks make one second.
	/// </summary>
	private static int timer_cnt = 0;

	/// <summary>
	/// Month or weekday letters being collected: the first comes from special_command_proc, the
	/// other two from the next command pair.
	/// </summary>
	private static byte[] temp_time = new byte[3];

	private static byte[] mon_char = new byte[3];

	private static byte[] week_char = new byte[3];

	/// <summary>
	/// [0] month 1–12, [1] weekday 0–6 with Sunday as 0, [2] day of month.
	/// </summary>
	private static byte[] day_val = new byte[3];

	/// <summary>
	/// Call duration: [0] minutes, [1] seconds, each wrapping at 60.
	/// </summary>
	private static byte[] call_dur = new byte[2];

	/// <summary>
	/// Clock from the link: [0] hour, [1] minute, [2] second. It runs on locally once seconds have
	/// been received.
	/// </summary>
	private static byte[] ccb_time = new byte[3];

	/// <summary>
	/// Date and time text that replaces rows 0–1 once get_timeinfo_step reaches 0x7F; rebuilt each
	/// second by update_ccb_time.
	/// </summary>
	private static string line1_str = "";

	private static string line2_str = "";

	/// <summary>
	/// State requested per LED (1-based LED n at index n-1). Low nibble 2–5 means red and 10–13
	/// means green; the value &amp; 7 picks the blink pattern.
	/// </summary>
	private static byte[] led_state_in_command = new byte[33];

	/// <summary>
	/// State last drawn by led_state_check. A difference from led_state_in_command triggers a
	/// colour change.
	/// </summary>
	private static byte[] led_state_current = new byte[33];

	/// <summary>
	/// LED animation phase from 0 to 39, advanced once per 50 ms tick, so one full blink cycle
	/// lasts 2 s.
	/// </summary>
	private static byte led_time_cnt = 0;

	public static bool ringing_flag;

	/// <summary>
	/// Set while an external ring plays; when set, led_command_proc leaves file playback running
	/// when the handset state goes back.
	/// </summary>
	public static bool ext_ring_flag;

	public static bool moh_flag;

	public static bool alert_ring_flag;

	/// <summary>
	/// Ring type, scheme and cadence saved when a ring starts, so Ring_Type_Scheme_Cad_Reflash can
	/// resume that ring after a beep ends.
	/// </summary>
	private static int ring_temp_type_sel;

	private static int ring_temp_scheme_sel;

	private static int ring_temp_cad_sel;

	/// <summary>
	/// Key queue indices: put_key_data writes at ring_head, get_send_key_data reads at ring_tail,
	/// and equal indices mean empty. One slot stays free, so at most 15 keys wait.
	/// </summary>
	private static int ring_head;

	private static int ring_tail;

	private static int[] ring_buff_key_data = new int[16];

	/// <summary>
	/// Holds only the last timer created; SetTimer and SetRingCtrlTimer both assign it.
	/// </summary>
	private static System.Timers.Timer check_Timer;

	/// <summary>
	/// Gray base buttons indexed like led_state_in_command. init_ekt_decode fills 0–23, 30 and 31,
	/// and every other slot stays null.
	/// </summary>
	public static ButtonEx[] myButton = new ButtonEx[33];

	/// <summary>
	/// Green and red overlay buttons for the same indices: 0–23 and 31 are filled, and index 30
	/// stays null, so led_state_check keeps LED 30 dark.
	/// </summary>
	public static ButtonEx[] myButtonG = new ButtonEx[33];

	public static ButtonEx[] myButtonR = new ButtonEx[33];

	/// <summary>
	/// Label buttons for keys 0–23, recoloured with their LED.
	/// </summary>
	public static Button[] txtButton = new Button[24];

	/// <summary>
	/// Parses each pair of hex digits into one byte and returns the byte count. For example, "0A1F"
	/// becomes {0x0A, 0x1F} and returns 2. An odd trailing digit is ignored.
	/// </summary>
	public static int HexStringToByteArray(string hexString, ref byte[] byteArray)
	{
		try
		{
			// Reuses the caller's array only when its length already fits; otherwise the ref
			// parameter gets a new array.
			if (byteArray == null || byteArray.Length != hexString.Length / 2)
			{
				byteArray = new byte[hexString.Length / 2];
			}
			// An empty string still shows a toast, then falls through and returns 0.
			if (byteArray.Length == 0)
			{
				StringUtils.ToastShow("接收資料錯誤:空字串", "Error");
			}
			for (int i = 0; i < byteArray.Length; i++)
			{
				byteArray[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
			}
			return byteArray.Length;
		}
		catch (Exception)
		{
			// A non-hex digit makes Convert.ToByte throw; the method then returns 0, which
			// decode_string treats as too short.
			StringUtils.ToastShow("轉換錯誤(1) :" + hexString, "Error");
			return 0;
		}
	}

	/// <summary>
	/// Turns a hex frame into bytes and unscrambles it in place. Byte 0 is a key that selects the
	/// table row and the XOR, byte 1 is left as is, and the rest is decoded. Returns the byte
	/// count, or 0 for frames shorter than two bytes.
	/// </summary>
	public static int decode_string(string galbevex_data, ref byte[] byteArray)
	{
		int length = HexStringToByteArray(galbevex_data, ref byteArray);
		LogUtils.LogInfo("解析3 ,len is" + length);
		// Fewer than two bytes means no key byte and length byte to work with.
		if (length < 2)
		{
			LogUtils.LogInfo("解析4轉換錯誤(2) :[" + galbevex_data + "]");
			StringUtils.ToastShow("轉換錯誤(2) :[" + galbevex_data + "]", "Error");
			return 0;
		}
		if (byteArray != null)
		{
			int type = byteArray[0];
			LogUtils.LogInfo("解析5 ,type is" + type);
			int i = 2;
			while (i < length)
			{
				// Bit 3 of the key undoes the 0x5A XOR first. Table lookup comes second, the
				// reverse of the order in encode_data. For example, key 0x09 XORs each byte and
				// then uses table row 1.
				if ((type & 8) != 0)
				{
					LogUtils.LogInfo("解析6 ,type is" + type);
					byteArray[i] ^= 90;
					LogUtils.LogInfo("解析7 ,byteArray is" + byteArray[i]);
				}
				byteArray[i] = Constants.decode[type & 7, byteArray[i]];
				i++;
			}
			LogUtils.LogInfo("解析8 ,len is" + length);
			return length;
		}
		LogUtils.LogInfo("(ekt_protocal)byteArray is null");
		return 0;
	}

	/// <summary>
	/// Builds an outgoing frame as hex: the current encode_index, the length, then each byte passed
	/// through the encode table and, when bit 3 of the index is set, XORed with 0x5A. For example,
	/// index 9 with len 2 starts with "0902", uses table row 1 plus the XOR, and the next frame
	/// uses index 10.
	/// </summary>
	public static string encode_data(byte[] byteArray, int len)
	{
		string result = encode_index.ToString("X2") + len.ToString("X2");
		for (int i = 0; i < len; i++)
		{
			byte value = byteArray[i];
			value = Constants.encode[encode_index & 7, value];
			if ((encode_index & 8) != 0)
			{
				value = (byte)(value ^ 0x5A);
			}
			result += value.ToString("X2");
		}
		// Addition binds before &, so this is (encode_index + 1) & 0xFF and wraps 255 back to 0.
		encode_index = encode_index + 1 & 0xFF;
		return result;
	}

	/// <summary>
	/// Resets decoder state, starts both 50 ms timers and the message thread, and looks up the key
	/// buttons by name. Application.Current.MainWindow must already exist. The timers start before
	/// the button arrays are filled.
	/// </summary>
	public static void init_ekt_decode()
	{
		in_dur = false;
		in_week = false;
		in_mon = false;
		in_string = false;
		lcd_update = false;
		mode_24hr = false;
		cont_call_dur = false;
		lcd_y_pos = 0;
		lcd_x_pos = 0;
		get_timeinfo_step = 0;
		SetTimer();
		SetRingCtrlTimer();
		ring_cad_sel = -1;
		ring_type_sel = 0;
		beep_type_sel = 0;
		ring_scheme_sel = 0;
		receiver_in_play = false;
		record_flag = Settings.Default.Record_flag;
		use_dll_play_file = true;
		text_color_change = true;
		ringing_step = -1;
		ringing_cnt = 0;
		// 255 makes both top rows show the date or time strings instead of BIG5 text.
		chinese_type[0] = 255;
		chinese_type[1] = 255;
		// Empties the outgoing key queue.
		ring_head = (ring_tail = 0);
		int grayIndex = 0;
		string grayName;
		while (grayIndex < 24)
		{
			grayName = $"Dss_gray_{grayIndex + 1}";
			myButton[grayIndex] = (ButtonEx)Application.Current.MainWindow.FindName(grayName);
			grayIndex++;
		}
		myButton[30] = (ButtonEx)Application.Current.MainWindow.FindName("GrayMicrophone");
		myButton[31] = (ButtonEx)Application.Current.MainWindow.FindName("GrayLight");
		int greenIndex = 0;
		string greenName;
		while (greenIndex < 24)
		{
			greenName = $"Dss_green_{greenIndex + 1}";
			myButtonG[greenIndex] = (ButtonEx)Application.Current.MainWindow.FindName(greenName);
			greenIndex++;
		}
		myButtonG[31] = (ButtonEx)Application.Current.MainWindow.FindName("GreenLight");
		int redIndex = 0;
		string redName;
		while (redIndex < 24)
		{
			redName = $"Dss_red_{redIndex + 1}";
			myButtonR[redIndex] = (ButtonEx)Application.Current.MainWindow.FindName(redName);
			redIndex++;
		}
		myButtonR[31] = (ButtonEx)Application.Current.MainWindow.FindName("RedLight");
		int contentIndex = 0;
		string contentName;
		while (contentIndex < 24)
		{
			contentName = $"Dss_{contentIndex + 1}_Content";
			txtButton[contentIndex] = (Button)Application.Current.MainWindow.FindName(contentName);
			contentIndex++;
		}
		int ledIndex = 0;
		while (ledIndex < 33)
		{
			led_state_in_command[ledIndex] = (led_state_current[ledIndex] = 0);
			ledIndex++;
		}
		// Started last, after the LED state arrays are zeroed.
		SetCcbCmdDecodeTimer();
	}

	/// <summary>
	/// 50 ms auto-repeating timer for key sending, clock, LCD, LEDs and demo mode.
	/// </summary>
	private static void SetTimer()
	{
		check_Timer = new System.Timers.Timer(50.0);
		check_Timer.Elapsed += Check_Timer_Elapsed;
		check_Timer.AutoReset = true;
		check_Timer.Enabled = true;
	}

	/// <summary>
	/// Second 50 ms timer, used only for ring cadences. It runs apart from Check_Timer_Elapsed, so
	/// both can run at once on pool threads.
	/// </summary>
	private static void SetRingCtrlTimer()
	{
		check_Timer = new System.Timers.Timer(50.0);
		check_Timer.Elapsed += RingCtrl_Timer_Elapsed;
		check_Timer.AutoReset = true;
		check_Timer.Enabled = true;
	}

	/// <summary>
	/// Runs CcbCmdDecode_Timer_Elapsed once on a background thread, so it does not keep the process
	/// alive.
	/// </summary>
	private static void SetCcbCmdDecodeTimer()
	{
		Thread thread = new Thread(CcbCmdDecode_Timer_Elapsed);
		thread.Name = "DealMessageThread";
		thread.IsBackground = true;
		thread.Start();
	}

	/// <summary>
	/// Plays ring/EKTWAV{index}.bin from the application folder. Index 0 is the music-on-hold file
	/// sent to the receive device and posts a Reminder event; other indexes go to the ring device.
	/// Channel 0 uses PlayFileA and any other value uses PlayFileB. Ring types 0–7 map to files 1–8
	/// and types 16–35 to files 9–28.
	/// </summary>
	private static void play_file(int index, bool looping, byte Channel)
	{
		if (index == 0)
		{
			EventBus.post(new EventMessage(EventType.Reminder, true));
		}
		string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ring", "EKTWAV" + index + ".bin");
		LogUtils.LogInfo("Play File :" + (use_dll_play_file ? "DLL " : "SP ") + filePath + "\tRing Scheme:" + ring_scheme_sel);
		if (use_dll_play_file)
		{
			// Only channel A is stopped first, even when the new file goes to channel B.
			GalbevexMedia.StopPlayFileA();
			// The full path goes in the system's code page, as the custom ring paths below do.
			byte[] fileName = CustomAudioControl.GetDiffAreaCodding(filePath);
			int result = ((index != 0) ? ((Channel == 0) ? GalbevexMedia.PlayFileA(fileName, MainWindow.ring_interface, looping ? 1 : 0) : GalbevexMedia.PlayFileB(fileName, MainWindow.ring_interface, looping ? 1 : 0)) : ((Channel == 0) ? GalbevexMedia.PlayFileA(fileName, MainWindow.receive_interface, looping ? 1 : 0) : GalbevexMedia.PlayFileB(fileName, MainWindow.receive_interface, looping ? 1 : 0)));
			if (result < 0)
			{
				LogUtils.LogInfo("DLL:Play Error: FILE >>" + filePath);
			}
		}
		else
		{
			// SoundPlayer path: a missing or unreadable file is logged through the catch below
			// instead of thrown.
			file_player.Stop();
			file_player.SoundLocation = filePath;
			try
			{
				if (looping)
				{
					file_player.PlayLooping();
				}
				else
				{
					file_player.Play();
				}
			}
			catch
			{
				LogUtils.LogInfo("Play Error: FILE >>" + filePath);
			}
		}
	}

	/// <summary>
	/// Resumes the ring that a beep interrupted: restores the saved type, scheme and cadence and
	/// restarts at step 0. Looping types 16–35 restart their file. Types 0–7 replay once, and the
	/// cadence timer carries on from step 0.
	/// </summary>
	private static void Ring_Type_Scheme_Cad_Reflash()
	{
		ring_type_sel = ring_temp_type_sel;
		ring_scheme_sel = ring_temp_scheme_sel;
		ring_cad_sel = ring_temp_cad_sel;
		ringing_step = 0;
		ringing_cnt = 0;
		if (ring_type_sel >= 16 && ring_type_sel <= 35)
		{
			play_file(ring_type_sel - 16 + 9, looping: true, 0);
		}
		if (ring_type_sel < 8 && ring_scheme_sel < 10)
		{
			play_file(ring_type_sel + 1, looping: false, 0);
		}
	}

	/// <summary>
	/// Ring cadence state machine, run every 50 ms. Each case adds 50 to ringing_cnt and either
	/// stops playback or plays the next burst when a step's time is up. It does nothing while
	/// ringing_step or ring_cad_sel is negative. Cadence 6 (door phone) has no case, so that ring
	/// plays once or loops by itself.
	/// </summary>
	private static void RingCtrl_Timer_Elapsed(object sender, ElapsedEventArgs e)
	{
		if (ringing_step < 0)
		{
			return;
		}
		if (ring_cad_sel < 0)
		{
			return;
		}
		switch (ring_cad_sel)
		{
		// Single beep: playback is cut once 500 ms have passed. At 700 ms the beep ends, and a
		// ring saved in ring_temp_* resumes if ringing_flag is still set.
		case 3:
			ringing_cnt += 50;
			if (ringing_cnt < 500)
			{
				break;
			}
			if (use_dll_play_file)
			{
				GalbevexMedia.StopPlayFileA();
			}
			file_player.Stop();
			if (ringing_cnt >= 700)
			{
				ringing_cnt = 0;
				ringing_step = -1;
				if (ringing_flag)
				{
					Ring_Type_Scheme_Cad_Reflash();
				}
			}
			break;
		// Double beep, in 250 ms steps: step 1 stops, step 2 replays the beep, step 3 stops, and
		// step 4 (even and ≥ 3) ends the cadence or resumes the saved ring. Two beeps over 1 s in
		// all.
		case 4:
			ringing_cnt += 50;
			if (ringing_cnt >= 250)
			{
				ringing_cnt = 0;
				if ((++ringing_step & 1) != 0)
				{
					if (use_dll_play_file)
					{
						GalbevexMedia.StopPlayFileA();
					}
					file_player.Stop();
				}
				else if (ringing_step >= 3)
				{
					ringing_step = -1;
					if (ringing_flag)
					{
						Ring_Type_Scheme_Cad_Reflash();
					}
				}
				else
				{
					play_file(beep_type_sel + 1, looping: false, 0);
				}
			}
			break;
		// Alert ring for types 0–7 only, in 500 ms steps: stop at step 1, play again at step 2,
		// stop and finish at step 3. Looping types end at once.
		case 5:
			if (ring_type_sel >= 0 && ring_type_sel <= 7)
			{
				ringing_cnt += 50;
				if (ringing_cnt >= 500)
				{
					ringing_cnt = 0;
					if ((++ringing_step & 1) != 0)
					{
						if (use_dll_play_file)
						{
							GalbevexMedia.StopPlayFileA();
						}
						file_player.Stop();
						if (ringing_step >= 3)
						{
							ringing_step = -1;
						}
					}
					else
					{
						play_file(ring_type_sel + 1, looping: false, 0);
					}
				}
			}
			else
			{
				ringing_step = -1;
				ringing_cnt = 0;
			}
			break;
		// External, ICM and call-back rings take each step's length from
		// Constants.ring_scheme_type_cad[cadence, scheme, step]. Even steps play, odd steps stop,
		// and the cycle repeats until the ring is silenced.
		case 0:
		case 1:
		case 2:
		{
			if (ring_type_sel > 7)
			{
				LogUtils.LogInfo("Error, why go to here ?");
				ringing_step = -1;
				ringing_cnt = 0;
				break;
			}
			// A custom CO or ICM ring loops on channel B by itself, so the cadence is not stepped
			// for it.
			if (ring_cad_sel == 0 && CustomAudioControl.CO_Enable_Status)
			{
				break;
			}
			if (ring_cad_sel == 1 && CustomAudioControl.ICM_Enable_Status)
			{
				break;
			}
			ringing_cnt += 50;
			// Call-back scheme 6, step 4: after 200 ms playback stops and step 5 begins, before
			// the table limit is checked.
			if (ring_cad_sel == 2 && ring_scheme_sel == 6 && ringing_step == 4)
			{
				if (ringing_cnt >= 200)
				{
					ringing_step++;
					ringing_cnt = 0;
					if (use_dll_play_file)
					{
						GalbevexMedia.StopPlayFileA();
					}
					file_player.Stop();
					break;
				}
			}
			else if (ring_cad_sel == 2 && ring_scheme_sel == 6 && ringing_step == 5 && ringing_cnt >= 4000)
			{
				// Step 5 restarts the cycle from step 0 after a 4000 ms gap, replaying the file.
				ringing_step = 0;
				ringing_cnt = 0;
				play_file(ring_type_sel + 1, looping: false, 0);
				break;
			}
			if (ringing_cnt >= Constants.ring_scheme_type_cad[ring_cad_sel, ring_scheme_sel, ringing_step])
			{
				ringing_cnt = 0;
				// Call-back scheme 6 goes on to its steps 4 and 5 (handled above); the rest wrap after 3.
				if (++ringing_step >= ((ring_cad_sel == 2 && ring_scheme_sel == 6) ? 6 : 4))
				{
					ringing_step = 0;
				}
				if ((ringing_step & 1) == 1)
				{
					if (use_dll_play_file)
					{
						GalbevexMedia.StopPlayFileA();
					}
					file_player.Stop();
				}
				else
				{
					play_file(ring_type_sel + 1, looping: false, 0);
				}
			}
			break;
		}
		}
	}

	/// <summary>
	/// Repaints the LCD text box on the UI thread from the static buffers. While disconnected it
	/// shows the resource text, or the demo text in demo mode, and resets the key buttons. While
	/// connected the top two rows come from the date/time strings or the BIG5 buffer once all clock
	/// parts are known; otherwise all four buffer rows are drawn. Bytes below 32 are drawn as
	/// spaces.
	/// </summary>
	private static void UpdateLCDdispaly()
	{
		// Cleared before the queued repaint runs, so a change made meanwhile raises the flag again
		// and causes another repaint.
		lcd_update = false;
		TextBox _LcdTextBox = MainWindow.LcdTextBox;
		MainWindow.LcdTextBox?.Dispatcher.BeginInvoke((Action)delegate
		{
			_LcdTextBox?.Clear();
			if (!SocketUtils.socket_connected && _LcdTextBox != null)
			{
				if (!demo_mode)
				{
					_LcdTextBox.AppendText(Application.Current.FindResource("Galbevex_info1") + "\n");
					_LcdTextBox.AppendText("  " + Application.Current.FindResource("Galbevex_info2") + "   \n");
					_LcdTextBox.AppendText(" " + Application.Current.FindResource("Galbevex_info3") + " \n");
					_LcdTextBox.AppendText(Application.Current.FindResource("Galbevex_info4") + "\n");
					for (int i = 0; i < 24; i++)
					{
						myButton[i].Visibility = Visibility.Visible;
						myButtonG[i].Visibility = Visibility.Hidden;
						myButtonR[i].Visibility = Visibility.Hidden;
					}
					myButton[31].Visibility = Visibility.Visible;
					myButtonG[31].Visibility = Visibility.Hidden;
				}
				else
				{
					_LcdTextBox?.AppendText(demo_head_str + demo_info_str + "\n" + demo_tail_str);
				}
				// Blanks every buffer and resets the clock bits after a disconnect, so stale text
				// and time are not shown when the link returns.
				if (get_timeinfo_step != 0)
				{
					int column = 0;
					while (column < 16)
					{
						int row;
						for (row = 0; row < 4; row++)
						{
							lcd_buff[row, column] = 32;
						}
						chinese_lcd_buff[0, column] = (chinese_lcd_buff[1, column] = 32);
						column++;
					}
					get_timeinfo_step = 0;
				}
			}
			else
			{
				// All seven clock bits (0x7F) must be set before the top rows switch from raw
				// buffer rows to the date and time lines.
				if ((get_timeinfo_step & 0x7F) == 127 && _LcdTextBox != null)
				{
					// The first full repaint after login closes the main window while it is active
					// and LoginViewModel.ClickConnect is set, then calls
					// TrayUtils.item_Show_Click.
					if (MainWindow.window.IsActive && LoginViewModel.ClickConnect)
					{
						MainWindow.window.Close();
						TrayUtils.item_Show_Click(null, null);
					}
					if (chinese_type[0] == byte.MaxValue)
					{
						_LcdTextBox.AppendText(line1_str + "\n");
					}
					else if (chinese_type[0] == 0)
					{
						byte[] line1Bytes = new byte[16];
						for (int k = 0; k < 16; k++)
						{
							line1Bytes[k] = chinese_lcd_buff[0, k];
						}
						_LcdTextBox.AppendText(Encoding.GetEncoding("BIG5").GetString(line1Bytes) + "\n");
					}
					// A BIG5 second row is also kept in chinese_name as the caller's name; a date
					// or time second row clears that name.
					if (chinese_type[1] == byte.MaxValue)
					{
						_LcdTextBox.AppendText(line2_str + "\n");
						chinese_name = "";
					}
					else if (chinese_type[1] == 0)
					{
						byte[] line2Bytes = new byte[16];
						for (int l = 0; l < 16; l++)
						{
							line2Bytes[l] = chinese_lcd_buff[1, l];
						}
						_LcdTextBox.AppendText(Encoding.GetEncoding("BIG5").GetString(line2Bytes) + "\n");
						chinese_name = Encoding.GetEncoding("BIG5").GetString(line2Bytes);
						LogUtils.LogInfo("获取到来电者姓名：" + chinese_name.Replace("\0", ""));
					}
					for (int m = 2; m < 4; m++)
					{
						for (int n = 0; n < 16; n++)
						{
							if (lcd_buff[m, n] >= 32)
							{
								_LcdTextBox.AppendText(((char)lcd_buff[m, n]).ToString());
							}
							else
							{
								_LcdTextBox.AppendText(" ");
							}
						}
						_LcdTextBox.AppendText("\n");
					}
				}
				else if (_LcdTextBox != null)
				{
					for (int row = 0; row < 4; row++)
					{
						for (int column = 0; column < 16; column++)
						{
							if (lcd_buff[row, column] >= 32)
							{
								_LcdTextBox.AppendText(((char)lcd_buff[row, column]).ToString());
							}
							else
							{
								_LcdTextBox.AppendText(" ");
							}
						}
						_LcdTextBox.AppendText("\n");
					}
				}
				// SwitchMircoStatus toggles, so it is called only when the two values differ.
				if (green_handset != MainViewModel.MircoStatus)
				{
					MainViewModel.SwitchMircoStatus();
				}
			}
		});
	}

	/// <summary>
	/// Runs once on the message thread: SocketUtils.ProcessMessageQueue processes the queue, and
	/// when it returns with the link down, the clock bits are cleared so the date is collected
	/// again.
	/// </summary>
	private static void CcbCmdDecode_Timer_Elapsed()
	{
		SocketUtils.ProcessMessageQueue();
		if (!SocketUtils.socket_connected)
		{
			get_timeinfo_step = 0;
		}
	}

	/// <summary>
	/// The 50 ms housekeeping tick. Its order is: send one queued key, advance the clocks, repaint
	/// if needed, update the LEDs, then run demo logic.
	/// </summary>
	private static void Check_Timer_Elapsed(object sender, ElapsedEventArgs e)
	{
		get_send_key_data();
		string debug_info = "";
		time_update(ref debug_info);
		if (lcd_update)
		{
			UpdateLCDdispaly();
		}
		led_state_check();
		demo_related_proc();
	}

	/// <summary>
	/// Demo mode driver, run every tick. A live connection cancels demo mode. Outside demo mode it
	/// only counts down the entry timeout. A negative demo_type applies the chosen demo once, and
	/// LED demo 9 walks a lit LED across the keys.
	/// </summary>
	private static void demo_related_proc()
	{
		if (SocketUtils.socket_connected)
		{
			demo_mode = false;
			demo_confirm_step = 0;
			demo_confirm_tout = 0;
		}
		if (!demo_mode)
		{
			if (demo_confirm_step == 0 || demo_confirm_tout <= 0)
			{
				return;
			}
			demo_confirm_tout -= 50;
			if (demo_confirm_tout <= 0)
			{
				demo_confirm_tout = 0;
				demo_confirm_step = 0;
				LogUtils.LogInfo("Demo mode confirm fail");
			}
			return;
		}
		// A negative value marks a new selection from demo_type_sel. It is turned positive here so
		// each selection is applied only once.
		if (demo_type < 0)
		{
			demo_type = -demo_type;
			switch (demo_type)
			{
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
				// Shows type, scheme and file number: counts 0–7 show count+1, and 16–35 show
				// count-16+9. For example, count 20 shows 13, the file that play_file uses for
				// ring type 20.
				demo_info_str = "響鈴展示:" + demo_type + "/" + ring_scheme_sel + "/";
				if (demo_count <= 7)
				{
					demo_info_str += (demo_count + 1);
				}
				else
				{
					demo_info_str += (demo_count - 16 + 9);
				}
				lcd_update = true;
				LogUtils.LogInfo(demo_info_str);
				ring_type_sel = demo_count;
				if (demo_type == 4 || demo_type == 5)
				{
					beep_type_sel = ((demo_count >= 0 && demo_count <= 7) ? demo_count : beep_type_sel);
				}
				LogUtils.LogInfo("Demo Ring Type:" + ring_type_sel + ",Scheme:" + ring_scheme_sel);
				// Shifting the demo type by itself builds the cadence command. 1→2 is external,
				// 2→8 is call-back, 3→24 sets 0x10 so a beep, 4→64 is alert, 5→160 sets 0x20 so a
				// double beep, and 6 and 7 truncate to 128, the door-phone ring.
				ring_cadence_sel((byte)(demo_type << demo_type));
				break;
			case 8:
				demo_info_str = "燈號展示:" + demo_type + "/" + demo_count;
				if (demo_count == 9)
				{
					demo_info_str = demo_info_str + "/" + demo_index;
				}
				lcd_update = true;
				LogUtils.LogInfo(demo_info_str);
				if (demo_count == 1)
				{
					LogUtils.LogInfo("Led all Red lit");
					for (int i = 0; i < 33; i++)
					{
						led_state_in_command[i] = 4;
					}
				}
				else if (demo_count == 2)
				{
					LogUtils.LogInfo("Led all Green lit");
					for (int i = 0; i < 33; i++)
					{
						led_state_in_command[i] = 12;
					}
				}
				else if (demo_count == 3)
				{
					LogUtils.LogInfo("Led all Red fast");
					for (int i = 0; i < 33; i++)
					{
						led_state_in_command[i] = 3;
					}
				}
				else if (demo_count == 4)
				{
					LogUtils.LogInfo("Led all Green lit");
					for (int i = 0; i < 33; i++)
					{
						led_state_in_command[i] = 11;
					}
				}
				else if (demo_count == 5)
				{
					LogUtils.LogInfo("Led all Red slow");
					for (int i = 0; i < 33; i++)
					{
						led_state_in_command[i] = 2;
					}
				}
				else if (demo_count == 6)
				{
					LogUtils.LogInfo("Led all Green slow");
					for (int i = 0; i < 33; i++)
					{
						led_state_in_command[i] = 10;
					}
				}
				else if (demo_count == 7)
				{
					LogUtils.LogInfo("Led all Red flicker");
					for (int i = 0; i < 33; i++)
					{
						led_state_in_command[i] = 5;
					}
				}
				else if (demo_count == 8)
				{
					LogUtils.LogInfo("Led all Green flicker");
					for (int i = 0; i < 33; i++)
					{
						led_state_in_command[i] = 13;
					}
				}
				else if (demo_count == 9)
				{
					LogUtils.LogInfo("Turn on each color of LED in turn");
					demo_index = (demo_prev_index = -1);
					demo_index_tout = 0;
					for (int i = 0; i < 33; i++)
					{
						led_state_in_command[i] = 0;
					}
				}
				break;
			case 10:
				// Clears all LEDs, and command 1 (bit 0) silences the ring.
				LogUtils.LogInfo("Exit Demo mode");
				demo_count = 0;
				demo_mode = false;
				demo_confirm_step = 0;
				demo_confirm_tout = 0;
				for (int i = 0; i < 33; i++)
				{
					led_state_in_command[i] = 0;
				}
				ring_cadence_sel(1);
				break;
			case 11:
				demo_info_str = "按數字鍵選擇模式";
				LogUtils.LogInfo("Waiting for user select mode");
				break;
			}
		}
		// Walking-LED demo. The first tick turns LED 0 red. Then every 21 ticks the previous LED
		// goes dark, the current one turns green and the next one with all three buttons turns
		// red.
		if (demo_type == 8 && demo_count == 9)
		{
			if (demo_index < 0)
			{
				demo_index = 0;
				demo_prev_index = -1;
				led_state_in_command[demo_index] = 4;
				return;
			}
			if (++demo_index_tout <= 20)
			{
				return;
			}
			demo_index_tout = 0;
			if (demo_prev_index >= 0)
			{
				led_state_in_command[demo_prev_index] = 0;
				LogUtils.LogInfo("BTN Led[" + demo_prev_index + "]: Dark");
			}
			led_state_in_command[demo_index] = 12;
			LogUtils.LogInfo("BTN Led[" + demo_index + "]: Green");
			demo_prev_index = demo_index;
			// Indexes lacking any of the three buttons (24–30 and 32) are skipped. The loop always
			// ends, because index 0 has all three.
			do
			{
				if (++demo_index >= 33)
				{
					demo_index = 0;
				}
			}
			while (!(myButton[demo_index] != null && myButtonG[demo_index] != null) || myButtonR[demo_index] == null);
			led_state_in_command[demo_index] = 4;
			LogUtils.LogInfo("BTN Led[" + demo_index + "]: Red");
			demo_info_str = "燈號展示:" + demo_type + "/" + demo_count;
			demo_info_str = demo_info_str + "/" + demo_index;
			lcd_update = true;
			LogUtils.LogInfo(demo_info_str);
		}
	}

	/// <summary>
	/// Handles demo keys. Outside demo mode, 255, then 11, then 12 must each arrive while
	/// disconnected, with each step allowed 3000 ms after the one before. Once in demo mode, each
	/// key advances that demo's counter and stores the negated type for demo_related_proc to apply.
	/// </summary>
	public static void demo_type_sel(int type)
	{
		if (type == 255)
		{
			if (!SocketUtils.socket_connected && !demo_mode && demo_confirm_step == 0)
			{
				demo_confirm_step = 1;
				demo_confirm_tout = 3000;
				LogUtils.LogInfo("Demo mode confirm setp 1");
			}
			return;
		}
		if (type == 11)
		{
			if (!SocketUtils.socket_connected && !demo_mode && demo_confirm_step == 1)
			{
				demo_confirm_step = 2;
				demo_confirm_tout = 3000;
				LogUtils.LogInfo("Demo mode confirm setp 2");
			}
			return;
		}
		if (type == 12)
		{
			if (!SocketUtils.socket_connected && !demo_mode && demo_confirm_step == 2)
			{
				demo_mode = true;
				demo_type = -11;
				LogUtils.LogInfo("Demo mode confirmed!");
			}
			return;
		}
		if (!demo_mode)
		{
			return;
		}
		// Switching to another demo stops the ring and clears the LEDs. Scheme key 13 during a
		// ring demo keeps the ring counter and scheme, so only the scheme changes.
		if (type != demo_type)
		{
			LogUtils.LogInfo("Clean previous demo status");
			if (type == 13 && demo_type >= 1 && demo_type <= 7)
			{
				LogUtils.LogInfo("Only Change Ring scheme");
			}
			else
			{
				ring_scheme_sel = 0;
				// Ring demos start at -1 so the increment below lands on 0; other demos start at 0
				// and land on 1.
				demo_count = ((type >= 1 && type <= 7) ? (-1) : 0);
			}
			ring_type_sel = 0;
			ring_cadence_sel(1);
			for (int i = 0; i < 33; i++)
			{
				led_state_in_command[i] = 0;
			}
		}
		switch (type)
		{
		case 1:
			// Ring types run 0–7 then jump to 16–35; at 36 they wrap back to 0.
			if (++demo_count >= 36)
			{
				demo_count = 0;
			}
			else if (demo_count == 8)
			{
				demo_count = 16;
			}
			demo_type = -1;
			break;
		case 2:
			if (++demo_count >= 36)
			{
				demo_count = 0;
			}
			else if (demo_count == 8)
			{
				demo_count = 16;
			}
			demo_type = -2;
			break;
		case 3:
			if (++demo_count >= 36)
			{
				demo_count = 0;
			}
			else if (demo_count == 8)
			{
				demo_count = 16;
			}
			demo_type = -3;
			break;
		case 4:
			// Beep demos cycle through types 0–6.
			if (++demo_count >= 7)
			{
				demo_count = 0;
			}
			demo_type = -4;
			break;
		case 5:
			if (++demo_count >= 7)
			{
				demo_count = 0;
			}
			demo_type = -5;
			break;
		case 6:
			if (++demo_count >= 36)
			{
				demo_count = 0;
			}
			else if (demo_count == 8)
			{
				demo_count = 16;
			}
			demo_type = -6;
			break;
		case 7:
			if (++demo_count >= 36)
			{
				demo_count = 0;
			}
			else if (demo_count == 8)
			{
				demo_count = 16;
			}
			demo_type = -7;
			break;
		case 8:
			// LED patterns cycle 1–9; 10 wraps to 1.
			if (++demo_count >= 10)
			{
				demo_count = 1;
			}
			demo_type = -8;
			break;
		case 9:
			demo_type = -9;
			break;
		case 10:
			demo_type = -10;
			break;
		case 13:
			// Steps the scheme 0–9 and negates demo_type again so the current ring demo replays
			// with the new scheme.
			if (demo_type >= 1 && demo_type <= 7)
			{
				if (++ring_scheme_sel > 9)
				{
					ring_scheme_sel = 0;
				}
				demo_type = -demo_type;
			}
			break;
		}
	}

	/// <summary>
	/// Sends at most one queued key per 50 ms tick as a two-byte KEYDATA event, low byte first. For
	/// example, 0x1234 is sent as 0x34, 0x12. While disconnected the queue is dropped.
	/// </summary>
	private static void get_send_key_data()
	{
		if (ring_head == ring_tail)
		{
			return;
		}
		if (!SocketUtils.socket_connected)
		{
			ring_head = (ring_tail = 0);
			return;
		}
		int keyData = ring_buff_key_data[ring_tail];
		if (++ring_tail >= 16)
		{
			ring_tail = 0;
		}
		byte[] keyBytes = new byte[2]
		{
			(byte)(keyData & 0xFF),
			(byte)((keyData >> 8) & 0xFF)
		};
		SocketUtils.SendEvtInfoMessage("KEYDATA", 2, keyBytes);
		LogUtils.LogInfo("KEYDATA" + keyBytes[0] + "," + keyBytes[1]);
	}

	/// <summary>
	/// Queues a key code for get_send_key_data. It returns false while disconnected (and empties
	/// the queue) or when the queue is still full after one 50 ms wait, about one send tick.
	/// </summary>
	public static bool put_key_data(int key_data)
	{
		int nextHead = ring_head;
		if (!SocketUtils.socket_connected)
		{
			ring_head = (ring_tail = 0);
			return false;
		}
		if (++nextHead >= 16)
		{
			nextHead = 0;
		}
		if (nextHead == ring_tail)
		{
			Thread.Sleep(50);
		}
		if (nextHead == ring_tail)
		{
			return false;
		}
		ring_buff_key_data[ring_head] = key_data;
		ring_head = nextHead;
		LogUtils.LogInfo("PutKey:0x" + key_data.ToString("X4"));
		return true;
	}

	/// <summary>
	/// Plays or stops a locally generated call-progress sound. 15 stops every file, tone and RTP
	/// session, 16 starts looping music on hold on channel B, and 0–7 start tones with fixed
	/// frequency and on/off timing. Values 8–14 are only logged; 17 and above, and negative values,
	/// play nothing.
	/// </summary>
	public static void tsi_local_play(int tone_id)
	{
		LogUtils.LogInfo("TSICMD:0x" + tone_id.ToString("X4") + "=" + tone_id);
		if (tone_id == 15)
		{
			LogUtils.LogInfo("Stop Call progress tone");
			if (use_dll_play_file)
			{
				GalbevexMedia.StopPlayFileA();
				GalbevexMedia.StopPlayFileB();
				// The ring and hold flags are cleared only on the DLL path, next to the calls that
				// stop its channels.
				moh_flag = false;
				ringing_flag = false;
				alert_ring_flag = false;
			}
			file_player.Stop();
			if (receiver_in_play)
			{
				receiver_in_play = false;
				GalbevexMedia.StopPlayTone();
			}
			LogUtils.LogInfo("Stop RTP");
			byte[] recordBuffer = new byte[100];
			byte[] sessionBuffer = new byte[100];
			GalbevexMedia.Disable_RTP_Record(recordBuffer);
			GalbevexMedia.Stop_RTP_Audio_Session(sessionBuffer);
			rtp_temp_port = 0;
			rtp_temp_ip = "";
			FileOperatorUtils.delectMinWavFile();
			LogUtils.LogInfo("Stop RTP Done.");
		}
		else if (tone_id == 16)
		{
			LogUtils.LogInfo("MOH");
			if (receiver_in_play)
			{
				receiver_in_play = false;
				GalbevexMedia.StopPlayTone();
			}
			play_file(0, looping: true, 1);
			moh_flag = true;
		}
		else if (tone_id < 15)
		{
			LogUtils.LogInfo("Play Tone ID: " + tone_id.ToString("X1"));
			switch (tone_id)
			{
			case 0:
				GalbevexMedia.PlayTone(426, 426, 4000, 0, 4000, 0, local_play: true, MainWindow.receive_interface);
				receiver_in_play = true;
				break;
			case 1:
				GalbevexMedia.PlayTone(426, 426, 1000, 3000, 1000, 3000, local_play: true, MainWindow.receive_interface);
				receiver_in_play = true;
				break;
			case 2:
				GalbevexMedia.PlayTone(426, 426, 500, 500, 500, 500, local_play: true, MainWindow.receive_interface);
				receiver_in_play = true;
				break;
			case 3:
				GalbevexMedia.PlayTone(350, 440, 4000, 0, 4000, 0, local_play: true, MainWindow.receive_interface);
				receiver_in_play = true;
				break;
			case 4:
				GalbevexMedia.PlayTone(426, 426, 330, 10, 330, 10, local_play: true, MainWindow.receive_interface);
				receiver_in_play = true;
				break;
			case 5:
				GalbevexMedia.PlayTone(440, 480, 500, 500, 500, 500, local_play: true, MainWindow.receive_interface);
				receiver_in_play = true;
				break;
			case 6:
				GalbevexMedia.PlayTone(480, 620, 4000, 0, 4000, 0, local_play: true, MainWindow.receive_interface);
				receiver_in_play = true;
				break;
			case 7:
				GalbevexMedia.PlayTone(1400, 0, 4000, 0, 4000, 0, local_play: true, MainWindow.receive_interface);
				receiver_in_play = true;
				break;
			}
		}
		else
		{
			LogUtils.LogInfo("Play Tone ID Error: " + tone_id.ToString("X4"));
		}
	}

	/// <summary>
	/// Starts or stops RTP audio. cmd[2] is the channel (0 call audio, 1 multicast) and cmd[3] the
	/// mode. Mode 1 or 255 starts a session and needs at least 13 bytes; any other mode stops the
	/// given channel.
	/// </summary>
	public static void rtp_proc(int len, byte[] cmd)
	{
		string hexDump = "";
		foreach (byte value in cmd)
		{
			hexDump = hexDump + value.ToString("X2") + ".";
		}
		LogUtils.LogInfo("\n\nRTPCMD len:" + len + ">>" + hexDump + "\n\n");
		if (cmd.Length < 4)
		{
			LogUtils.LogInfo("RTPCMD Format Error!");
			return;
		}
		int channel = cmd[2];
		byte rtpMode = cmd[3];
		if (len > 2 && (rtpMode == byte.MaxValue || rtpMode == 1))
		{
			if (len < 13 || cmd.Length < 13)
			{
				LogUtils.LogInfo("RTPCMD Format Error!");
				return;
			}
			string remoteIp = cmd[4] + "." + cmd[5] + "." + cmd[6] + "." + cmd[7];
			// The port is little-endian: bytes 0x40, 0x1F give 0x1F40, which is 8000.
			int remotePort = (cmd[8] | (cmd[9] << 8));
			byte codec = cmd[11];
			RFC2833 = cmd[12];
			if (channel == 0)
			{
				LogUtils.LogInfo("RTP Start send to: " + remoteIp + ":" + remotePort + " Codec:" + codec);
				// The session is rebuilt only when the address or port changes, so a repeated
				// start for the same peer only updates recording.
				if (rtp_temp_port != remotePort || !(rtp_temp_ip == remoteIp))
				{
					GalbevexMedia.init_RTP(remotePort, remoteIp, codec, rtpMode);
				}
				rtp_temp_port = remotePort;
				rtp_temp_ip = remoteIp;
				if (record_flag)
				{
					GalbevexMedia.Enable_RTP_Record();
				}
				else
				{
					byte[] pszFileName = new byte[1000];
					GalbevexMedia.Disable_RTP_Record(pszFileName);
				}
			}
			else
			{
				if (channel != 1)
				{
					return;
				}
				EventBus.post(new EventMessage(EventType.Broadcast, true));
				LogUtils.LogInfo("Receive Multicast RTP :" + remoteIp + ":" + remotePort + " Codec:" + codec);
				// The native call takes zero-terminated byte strings in the default code page.
				byte[] multicastIp = Encoding.Default.GetBytes(remoteIp + "\0");
				byte[] sourceip = Encoding.Default.GetBytes(SocketUtils.SourceIp + "\0");
				GalbevexMedia.Start_MultiCast(multicastIp, remotePort, 8000, MainWindow.ring_interface, sourceip);
				LogUtils.LogInfo("The source port of the multicast transmission is" + SocketUtils.SourceIp);
			}
			return;
		}
		if (channel == 0)
		{
			LogUtils.LogInfo("Stop RTP!");
			byte[] recordBuffer = new byte[100];
			GalbevexMedia.Disable_RTP_Record(recordBuffer);
			GalbevexMedia.Stop_RTP_Audio_Session(recordBuffer);
			rtp_temp_port = 0;
			rtp_temp_ip = "";
		}
		else if (channel == 1)
		{
			LogUtils.LogInfo("Stop Multicast RTP!");
			GalbevexMedia.Stop_MultiCast();
		}
	}

	/// <summary>
	/// Dark-requests every LED; led_state_check then hides the overlays on its next tick.
	/// </summary>
	public static void ClearLedStateInCommand()
	{
		for (int i = 0; i < led_state_in_command.Length; i++)
		{
			led_state_in_command[i] = 0;
		}
	}

	/// <summary>
	/// Runs on the UI thread and brings each LED's overlay buttons into line with its requested
	/// state, then blinks the overlay stored in Tag. led_time_cnt is advanced outside the
	/// dispatcher call, on the timer thread. Indexes 24–29 are never touched.
	/// </summary>
	private static void led_state_check()
	{
		MainWindow.hook?.Dispatcher.BeginInvoke((Action)delegate
		{
			int index = 0;
			while (index < 33)
			{
				if (index < 24 || index > 29)
				{
					// Without all three buttons an LED is forced dark, so unknown indexes never
					// reach the Tag cast below.
					if (myButton[index] == null || myButtonR[index] == null || myButtonG[index] == null)
					{
						led_state_in_command[index] = (led_state_current[index] = 0);
					}
					else
					{
						if (led_state_in_command[index] != led_state_current[index])
						{
							if (led_state_in_command[index] >= 2 && led_state_in_command[index] <= 5)
							{
								myButton[index].Tag = myButtonR[index];
								myButtonG[index].Visibility = Visibility.Hidden;
								myButtonR[index].Visibility = Visibility.Visible;
								LogUtils.LogInfo("ButtonEx[" + index + "] change RED");
								if (index < 24 && text_color_change)
								{
									txtButton[index].Foreground = new SolidColorBrush(Colors.Red);
								}
							}
							else if (led_state_in_command[index] >= 10 && led_state_in_command[index] <= 13)
							{
								myButton[index].Tag = myButtonG[index];
								myButtonR[index].Visibility = Visibility.Hidden;
								myButtonG[index].Visibility = Visibility.Visible;
								LogUtils.LogInfo("ButtonEx[" + index + "] change GREEN");
								if (index < 24 && text_color_change)
								{
									// Colors.Green is (0,128,0), so the label colour becomes
									// (50,178,50).
									txtButton[index].Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb((byte)(Colors.Green.R + 50), (byte)(Colors.Green.G + 50), (byte)(Colors.Green.B + 50)));
								}
							}
							else
							{
								myButton[index].Tag = null;
								myButtonR[index].Visibility = Visibility.Hidden;
								myButtonG[index].Visibility = Visibility.Hidden;
								// Any state outside 2–5 and 10–13 is stored as 0, so it compares
								// equal from then on.
								led_state_in_command[index] = 0;
								LogUtils.LogInfo("ButtonEx[" + index + "] change Dark");
								if (index < 24 && text_color_change)
								{
									txtButton[index].Foreground = new SolidColorBrush(Colors.White);
								}
							}
							led_state_current[index] = led_state_in_command[index];
						}
						// Red and green share patterns: & 7 maps 10→2, 11→3, 13→5. States 4 and 12
						// become 4, which has no case and stays lit.
						switch (led_state_current[index] & 7)
						{
						case 2:
							// Slow blink over the 40-tick cycle: shown at ticks 0 and 20, hidden
							// at 12 and 32, so 600 ms on and 400 ms off.
							if (led_time_cnt == 20 || led_time_cnt == 0)
							{
								((ButtonEx)myButton[index].Tag).Visibility = Visibility.Visible;
							}
							else if (led_time_cnt == 12 || led_time_cnt == 32)
							{
								((ButtonEx)myButton[index].Tag).Visibility = Visibility.Hidden;
							}
							break;
						case 3:
							// Fast blink: shown when the count mod 4 is 0 and hidden at 2, so 100
							// ms on and 100 ms off.
							if ((led_time_cnt & 3) == 0)
							{
								((ButtonEx)myButton[index].Tag).Visibility = Visibility.Visible;
							}
							else if ((led_time_cnt & 3) == 2)
							{
								((ButtonEx)myButton[index].Tag).Visibility = Visibility.Hidden;
							}
							break;
						case 5:
							// Flicker: lit from tick 0 to 33, then short off/on/off pulses at 34,
							// 36 and 38.
							if (led_time_cnt == 0 || led_time_cnt == 36)
							{
								((ButtonEx)myButton[index].Tag).Visibility = Visibility.Visible;
							}
							else if (led_time_cnt == 34 || led_time_cnt == 38)
							{
								((ButtonEx)myButton[index].Tag).Visibility = Visibility.Hidden;
							}
							break;
						}
					}
				}
				index++;
			}
		});
		if (++led_time_cnt >= 40)
		{
			led_time_cnt = 0;
		}
	}

	/// <summary>
	/// Checks and dispatches one decoded frame. Byte 1 must equal the payload length, so a frame of
	/// len 6 needs cmd[1] == 4. Payloads are read as byte pairs. A frame whose first command has
	/// high nibble 0xE is a BIG5 line, unless a multi-pair value is still being collected.
	/// </summary>
	public static void exec_cmd(int len, byte[] cmd)
	{
		if (cmd == null)
		{
			return;
		}
		string message = "EKT CMD:" + len + " HEAD>[" + cmd[0].ToString("X2") + "." + cmd[1].ToString("X2") + "]==>DATA>";
		int index = 2;
		int pairCount = 0;
		// The hex dump is for the log only.
		for (; index < len; index += 2)
		{
			message = message + "[" + cmd[index].ToString("X2") + "." + cmd[index + 1].ToString("X2") + "]-";
			if (++pairCount == 4)
			{
				message += "\n";
				pairCount = 0;
			}
		}
		LogUtils.LogInfo(message);
		message = "";
		if (len != cmd[1] + 2)
		{
			message += "Format Error!";
			LogUtils.LogInfo(message);
		}
		else if (in_string || in_mon || in_week || in_dur || (cmd[2] & 0xF0) != 224)
		{
			index = 2;
			for (; index < len; index += 2)
			{
				exec_single_cmd(cmd[index], cmd[index + 1]);
			}
		}
		else
		{
			chinese_string(len, cmd);
		}
	}

	/// <summary>
	/// Writes BIG5 bytes into a top display row. Byte 2 gives the row (bit 0) and display type
	/// (bits 1–2). Byte 3 gives the start column (low nibble) and, in bit 4, a request to blank the
	/// row from there on. Byte 4 is the byte count, and the text starts at byte 6.
	/// </summary>
	private static void chinese_string(int len, byte[] ch_string)
	{
		if (len > ch_string.Length)
		{
			len = ch_string.Length;
		}
		if (len < 4)
		{
			return;
		}
		int row = ch_string[2] & 1;
		byte type = (byte)((ch_string[2] >> 1) & 3);
		int column = ch_string[3] & 0xF;
		if ((ch_string[3] & 0x10) == 16)
		{
			for (int i = column; i < 16; i++)
			{
				chinese_lcd_buff[row, i] = 32;
				lcd_buff[row, i] = 32;
			}
			// A blanked row goes back to the date or time string until new BIG5 text sets the
			// type.
			chinese_type[row] = byte.MaxValue;
			lcd_update = true;
		}
		if (len >= 8)
		{
			int count = ch_string[4];
			// The count is clipped to the row end and to the bytes present. For example, column 10
			// with count 10 in a 20-byte frame writes 6 bytes.
			if (count > 16 - column)
			{
				count = 16 - column;
			}
			if (count > len - 6)
			{
				count = len - 6;
			}
			for (int i = 0; i < count; i++)
			{
				chinese_lcd_buff[row, column++] = ch_string[6 + i];
			}
			lcd_y_pos = row;
			lcd_x_pos = column;
			if (lcd_x_pos >= 16)
			{
				if (++lcd_y_pos >= 2)
				{
					lcd_y_pos = 0;
				}
				lcd_x_pos = 0;
			}
			chinese_type[row] = type;
			lcd_update = true;
			LogUtils.LogInfo("Chinese in line " + row + ",Pos:" + (ch_string[3] & 0xF) + " to " + column);
		}
	}

	/// <summary>
	/// Takes the pair that follows a command which opened a multi-pair value. In string mode both
	/// bytes are characters; otherwise the pair completes a month, a weekday or a call duration.
	/// Each mode flag is cleared once its data is taken.
	/// </summary>
	private static void continue_string_porc(byte cmd1, byte cmd2)
	{
		string message = "";
		string pair = "";
		if (in_string)
		{
			// 0 or 128 ends the string; an end on row 1 marks bit 64 of the clock bits.
			if (cmd1 == 0 || cmd1 == 128)
			{
				if (lcd_y_pos == 1)
				{
					get_timeinfo_step |= 64;
				}
				LogUtils.LogInfo($"String {lcd_y_pos} End");
				in_string = false;
				return;
			}
			// Bytes from 128 up become spaces, and 127 and 126 become '<' and '>'.
			if (cmd1 >= 128)
			{
				LogUtils.LogInfo("Get Non-ASCII data:" + cmd1.ToString("X2"));
				cmd1 = 32;
			}
			if (cmd1 == 127 || cmd1 == 126)
			{
				if (cmd1 == 127)
				{
					cmd1 = 60;
				}
				else
				{
					cmd1 = 62;
				}
			}
			lcd_buff[lcd_y_pos + 2, lcd_x_pos++] = cmd1;
			pair = "[" + (char)cmd1;
			// Filling column 15 ends string mode, so a string never wraps to the next row.
			if (lcd_x_pos >= 16)
			{
				lcd_x_pos = 0;
				in_string = false;
				lcd_update = true;
				if (lcd_y_pos == 1)
				{
					get_timeinfo_step |= 64;
				}
			}
			else if (cmd2 == 0 || cmd2 == 128)
			{
				if (lcd_y_pos == 1)
				{
					get_timeinfo_step |= 64;
				}
				LogUtils.LogInfo($"String {lcd_y_pos} End");
				in_string = false;
			}
			else
			{
				if (cmd2 == 127 || cmd2 == 126)
				{
					if (cmd2 == 127)
					{
						cmd2 = 60;
					}
					else
					{
						cmd2 = 62;
					}
				}
				lcd_buff[lcd_y_pos + 2, lcd_x_pos++] = cmd2;
				pair = pair + (char)cmd2 + "]";
				message = "STR[" + lcd_y_pos + "," + (lcd_x_pos - 2) + "]:" + pair;
				LogUtils.LogInfo(message);
				if (lcd_x_pos >= 16)
				{
					lcd_x_pos = 0;
					in_string = false;
					if (lcd_y_pos == 1)
					{
						get_timeinfo_step |= 64;
					}
					// When a row fills on the second byte of a pair and row 2 ends in "CALL", a
					// caller number is taken. If columns 0, 1, 3 and 4 hold 'C', 'O', 'L', 'N',
					// the number is all of row 3; otherwise it is the first 12 columns of row 2.
					// Any other filled row clears callerid.
					if (lcd_buff[2, 12] == 67 && lcd_buff[2, 13] == 65 && lcd_buff[2, 14] == 76 && lcd_buff[2, 15] == 76)
					{
						byte[] callerBytes = new byte[16];
						if (lcd_buff[2, 0] == 67 && lcd_buff[2, 1] == 79 && lcd_buff[2, 3] == 76 && lcd_buff[2, 4] == 78)
						{
							for (int i = 0; i < 16; i++)
							{
								callerBytes[i] = lcd_buff[3, i];
							}
							callerid = Encoding.ASCII.GetString(callerBytes);
							LogUtils.LogInfo("获取到来电号码(CO incoming)：" + callerid.Replace("\0", ""));
						}
						else
						{
							for (int j = 0; j < 12; j++)
							{
								callerBytes[j] = lcd_buff[2, j];
							}
							callerid = Encoding.ASCII.GetString(callerBytes);
							LogUtils.LogInfo("获取到来电号码(other ring)：" + callerid.Replace("\0", ""));
						}
					}
					else
					{
						callerid = "";
					}
				}
			}
			return;
		}
		if (in_mon)
		{
			// The month comes from its three letters. J with A gives 1, J with third letter N
			// gives 6, and other J months give 7. M with third letter R gives 3, otherwise 5. A
			// with P gives 4, otherwise 8. An unknown first letter keeps the previous month.
			mon_char[1] = (temp_time[1] = cmd1);
			mon_char[2] = (temp_time[2] = cmd2);
			switch ((char)temp_time[0])
			{
			case 'J':
				switch (temp_time[1])
				{
				case 65:
					day_val[0] = 1;
					break;
				default:
					if (temp_time[2] == 78)
					{
						day_val[0] = 6;
						break;
					}
					day_val[0] = 7;
					break;
				}
				break;
			case 'F':
				day_val[0] = 2;
				break;
			case 'M':
				switch (temp_time[2])
				{
				case 82:
					day_val[0] = 3;
					break;
				default:
					day_val[0] = 5;
					break;
				}
				break;
			case 'A':
				switch (temp_time[1])
				{
				case 80:
					day_val[0] = 4;
					break;
				default:
					day_val[0] = 8;
					break;
				}
				break;
			case 'S':
				day_val[0] = 9;
				break;
			case 'O':
				day_val[0] = 10;
				break;
			case 'N':
				day_val[0] = 11;
				break;
			case 'D':
				day_val[0] = 12;
				break;
			}
			message = "Month " + day_val[0].ToString("D02") + "\t";
			message = message + Encoding.ASCII.GetString(mon_char) + "\n";
			LogUtils.LogInfo(message);
			get_timeinfo_step |= 0x20;
			in_mon = false;
		}
		else if (in_week)
		{
			// S with U gives 0, otherwise 6. T with U gives 2, otherwise 4. 'U', 'V' and unknown
			// letters keep the previous weekday.
			week_char[1] = (temp_time[1] = cmd1);
			week_char[2] = (temp_time[2] = cmd2);
			switch ((char)temp_time[0])
			{
			case 'S':
				if (cmd1 == 85)
				{
					day_val[1] = 0;
				}
				else
				{
					day_val[1] = 6;
				}
				break;
			case 'M':
				day_val[1] = 1;
				break;
			case 'T':
				if (cmd1 == 85)
				{
					day_val[1] = 2;
				}
				else
				{
					day_val[1] = 4;
				}
				break;
			case 'W':
				day_val[1] = 3;
				break;
			case 'F':
				day_val[1] = 5;
				break;
			case 'U':
			case 'V':
				break;
			}
			message = "Week " + day_val[1].ToString("X1") + "\t";
			message = message + Encoding.ASCII.GetString(week_char) + "\n";
			LogUtils.LogInfo(message);
			get_timeinfo_step |= 16;
			in_week = false;
		}
		else if (in_dur)
		{
			// The two bytes are stored as minutes and seconds and then counted on by
			// update_ccb_time while cont_call_dur is set.
			call_dur[0] = cmd1;
			call_dur[1] = cmd2;
			message = "Duration Time:" + call_dur[0].ToString("D2") + ":" + call_dur[1].ToString("D2");
			LogUtils.LogInfo(message);
			in_dur = false;
		}
	}

	/// <summary>
	/// Sets one LED state: cmd2 is the LED number 1–33 (stored at cmd2-1) and the low nibble of
	/// cmd1 is the state. LED 31 also tracks the call: steady state 4 or 12 means answered and
	/// stops ringing, and any other state ends the call and may count a missed call.
	/// </summary>
	private static void led_command_proc(byte cmd1, byte cmd2)
	{
		string message = "";
		if (cmd2 > 0 && cmd2 <= 33)
		{
			led_state_in_command[cmd2 - 1] = (byte)(cmd1 & 0xF);
			message = ((cmd2 == 31) ? "SPK :" : ((cmd2 == 32) ? "AUX :" : ((cmd2 != 33) ? ("FTK" + cmd2.ToString("D2")) : "MUTE:")));
			message = message + "Led[" + cmd2.ToString("X2") + "] State:" + cmd1.ToString("D1") + "\n";
			LogUtils.LogInfo(message);
			if (cmd2 != 31)
			{
				return;
			}
			// The full cmd1 byte is tested here, not only the stored nibble.
			if ((cmd1 >= 2 && cmd1 <= 5) || (cmd1 >= 10 && cmd1 <= 13))
			{
				phone_idle = false;
			}
			else
			{
				phone_idle = true;
				EventBus.post(new EventMessage(EventType.Calling, false));
			}
			if (phone_idle)
			{
				LogUtils.LogInfo("Phone in IDLE");
			}
			else
			{
				LogUtils.LogInfo("Phone in USE");
			}
			if (cmd1 == 4 || cmd1 == 12)
			{
				green_handset = false;
				no_answer_cnt = 0;
				no_answer_temp = 0;
				EventBus.post(new EventMessage(EventType.LossCall, 0));
				// The receive volume for device 0 is set to 80% of the microphone volume 1
				// setting.
				GalbevexMedia.Set_Play_Volume(0, (int)(0.8 * RingSettingControl.MircoVolume_1));
				GalbevexMedia.Set_Play_Volume(1, RingSettingControl.MircoVolume_1);
				GalbevexMedia.StopPlayFileA();
				// Channel B keeps playing while music on hold is active.
				if (!moh_flag)
				{
					GalbevexMedia.StopPlayFileB();
				}
				ringing_flag = false;
			}
			else
			{
				green_handset = true;
				// A ring that started and was never answered counts as missed when the LED goes
				// back.
				if (no_answer_temp != 0)
				{
					no_answer_cnt++;
					EventBus.post(new EventMessage(EventType.LossCall, no_answer_cnt));
				}
				no_answer_temp = 0;
				if (!receiver_in_play)
				{
					GalbevexMedia.Set_Play_Volume(2, RingSettingControl.RingVolume_1);
					GalbevexMedia.Set_Play_Volume(4, RingSettingControl.RingVolume_1);
					if (!ext_ring_flag)
					{
						GalbevexMedia.StopPlayFileA();
						GalbevexMedia.StopPlayFileB();
					}
				}
			}
		}
		else
		{
			message = "Led index Error:" + cmd2.ToString("D2") + "\n";
			LogUtils.LogInfo(message);
		}
	}

	/// <summary>
	/// Writes one character: the low nibble of cmd1 is the column, bit 4 the row, and cmd2 the
	/// byte.
	/// </summary>
	private static void lcd_single_proc(byte cmd1, byte cmd2)
	{
		string message = "";
		lcd_x_pos = (cmd1 & 0xF);
		lcd_y_pos = ((cmd1 >> 4) & 1);
		lcd_buff[lcd_y_pos + 2, lcd_x_pos] = cmd2;
		message = "LCD[" + lcd_y_pos + "," + lcd_x_pos + "]=[" + cmd2 + "]";
		LogUtils.LogInfo(message);
		lcd_update = true;
	}

	/// <summary>
	/// Display string control. cmd2 128 blanks the row from the given column, and 192 starts string
	/// mode there. Any other byte is written at the current cursor, which then advances (wrapping
	/// between rows 0 and 1), and string mode starts.
	/// </summary>
	private static void lcd_string_porc(byte cmd1, byte cmd2)
	{
		string message = "";
		int row;
		row = ((cmd1 >> 4) & 1);
		if (cmd2 == 128)
		{
			lcd_x_pos = (cmd1 & 0xF);
			for (int i = lcd_x_pos; i < 16; i++)
			{
				lcd_buff[row + 2, i] = 32;
			}
			message = "Clear DISP row " + row + " from " + lcd_x_pos;
			LogUtils.LogInfo(message);
		}
		else if (cmd2 == 192)
		{
			lcd_y_pos = row;
			lcd_x_pos = (cmd1 & 0xF);
			in_string = true;
			// Text starting on the duration row stops the duration counter so it does not write
			// over the text.
			if (show_dt_row == row)
			{
				cont_call_dur = false;
			}
			message = "DISP from[" + lcd_y_pos + "," + lcd_x_pos + "]\n";
			LogUtils.LogInfo(message);
		}
		else
		{
			lcd_buff[lcd_y_pos + 2, lcd_x_pos] = cmd2;
			message = "DISP [" + lcd_y_pos + "," + lcd_x_pos + "]" + ((char)cmd2).ToString();
			LogUtils.LogInfo(message);
			if (++lcd_x_pos >= 16)
			{
				lcd_x_pos = 0;
				if (++lcd_y_pos >= 2)
				{
					lcd_y_pos = 0;
				}
			}
			in_string = true;
			lcd_update = true;
		}
	}

	/// <summary>
	/// Call-duration placement. Sub-command 0 with cmd2 0 picks the row, and with 255 blanks
	/// columns 11–15 and turns the display off. Sub-command 1 makes the next pair the duration
	/// value.
	/// </summary>
	private static void lcd_time_ctrl(byte cmd1, byte cmd2)
	{
		int row = (cmd1 >> 4) & 1;
		switch (cmd1 & 0xF)
		{
		case 0:
			if (cmd2 == 0)
			{
				show_dt_row = row;
				cont_call_dur = false;
				LogUtils.LogInfo("Set call duration in row " + row);
			}
			else if (cmd2 == byte.MaxValue)
			{
				show_dt_row = -1;
				for (int i = 11; i < 16; i++)
				{
					lcd_buff[row + 2, i] = 32;
				}
				lcd_update = true;
				LogUtils.LogInfo("Clean call duration in row " + row);
			}
			break;
		case 1:
			in_dur = true;
			break;
		}
	}

	/// <summary>
	/// General control codes in cmd2: 8 blanks rows 2–3, 1 restarts the duration count at 0:00, 2
	/// pauses it, 4 resumes it, 16 turns all LEDs off, and 32 or 64 pick 24- or 12-hour time and
	/// reset both top rows to date and time.
	/// </summary>
	private static void general_control(byte cmd1, byte cmd2)
	{
		string message = "General Control:";
		if (cmd2 == 8)
		{
			message += "Clean LCD";
			for (int i = 2; i < 4; i++)
			{
				for (int j = 0; j < 16; j++)
				{
					lcd_buff[i, j] = 32;
				}
			}
			lcd_update = true;
		}
		else if (cmd2 == 1)
		{
			call_dur[0] = (call_dur[1] = 0);
			cont_call_dur = true;
			message += "Start Call Dur.T";
		}
		else if (cmd2 == 2)
		{
			cont_call_dur = false;
		}
		else if (cmd2 == 4)
		{
			cont_call_dur = true;
		}
		else if (cmd2 == 16)
		{
			message += " Turn off all LED";
			for (int k = 0; k < 33; k++)
			{
				led_state_in_command[k] = 0;
			}
		}
		if (cmd2 == 32)
		{
			mode_24hr = true;
			message += " 24HR mode";
			chinese_type[0] = (chinese_type[1] = byte.MaxValue);
			for (int l = 0; l < 16; l++)
			{
				chinese_lcd_buff[0, l] = (chinese_lcd_buff[1, l] = 32);
			}
			lcd_update = true;
			cont_call_dur = false;
		}
		else if (cmd2 == 64)
		{
			mode_24hr = false;
			message += " 12HR mode";
			chinese_type[0] = (chinese_type[1] = byte.MaxValue);
			for (int m = 0; m < 16; m++)
			{
				chinese_lcd_buff[0, m] = (chinese_lcd_buff[1, m] = 32);
			}
			lcd_update = true;
			cont_call_dur = false;
		}
		LogUtils.LogInfo(message);
	}

	/// <summary>
	/// Only logs the audio path bits of cmd2; nothing is switched.
	/// </summary>
	private static void media_control(byte cmd1, byte cmd2)
	{
		string message = "";
		message += ((cmd1 != 136) ? ((cmd1 != 137) ? "" : "COMBO2 :") : "COMBO1 :");
		message += (((cmd2 & 0x80) != 0) ? "MIC ON" : "MIC OFF");
		message += (((cmd2 & 0x40) != 0) ? "/SPK ON" : "/SPK OFF");
		message += (((cmd2 & 0x20) != 0) ? "/Handset TX ON" : "/Handset TX OFF");
		message += (((cmd2 & 0x10) != 0) ? "/Handset RX ON" : "/Handset RX OFF");
		message += (((cmd2 & 8) != 0) ? "/Headset TX ON" : "/Headset TX OFF");
		message += (((cmd2 & 4) != 0) ? "/Headset RX ON" : "/Headset RX OFF");
		LogUtils.LogInfo(message);
	}

	private static void gain_level_proc(byte cmd1, byte cmd2)
	{
	}

	/// <summary>
	/// Starts, changes or silences ringing from a cadence command. 65 and any odd value stop
	/// playback; odd values also clear every ring flag. Otherwise bit 0x10 means beep and 0x20
	/// double beep, exactly 128 is the door-phone ring, 0x02 external, 0x04 ICM and 0x08 call-back.
	/// A value with only 0x40 among these is an alert ring. The first match wins, in that order.
	/// </summary>
	private static void ring_cadence_sel(byte cmd2)
	{
		// 65 has bit 0 set, so it must be checked before the silence test.
		if (cmd2 == 65)
		{
			LogUtils.LogInfo("Error:DoorPhoneOnHook");
			if (use_dll_play_file)
			{
				GalbevexMedia.StopPlayFileA();
			}
			file_player.Stop();
			ring_cad_sel = -1;
			return;
		}
		if ((cmd2 & 1) == 1)
		{
			LogUtils.LogInfo("RingSilence");
			ringing_flag = false;
			ext_ring_flag = false;
			alert_ring_flag = false;
			if (use_dll_play_file)
			{
				GalbevexMedia.StopPlayFileA();
				GalbevexMedia.StopPlayFileB();
			}
			file_player.Stop();
			ring_cad_sel = -1;
			ringing_step = -1;
			ringing_cnt = 0;
			return;
		}
		ringing_step = -1;
		if (use_dll_play_file)
		{
			GalbevexMedia.StopPlayFileA();
		}
		file_player.Stop();
		// Only ring types 0–7 and 16–35 have files; other values leave the ring stopped.
		if ((ring_type_sel < 0 || (ring_type_sel >= 8 && ring_type_sel < 16) || ring_type_sel > 35))
		{
			LogUtils.LogInfo("RingCadSel: Error ring type:" + ring_type_sel.ToString("X2"));
			return;
		}
		// Beeps return before the ring state is saved, so ring_temp_* still hold the interrupted
		// ring for the cadence timer to resume.
		if ((cmd2 & 0x10) == 16 || (cmd2 & 0x20) == 32)
		{
			if ((cmd2 & 0x10) == 16)
			{
				ring_cad_sel = 3;
				LogUtils.LogInfo("Beep");
			}
			else
			{
				ring_cad_sel = 4;
				LogUtils.LogInfo("DoubleBeep");
			}
			if (beep_type_sel <= 7)
			{
				play_file(beep_type_sel + 1, looping: false, 0);
				ringing_cnt = 0;
				ringing_step = 0;
			}
			else
			{
				LogUtils.LogInfo("Error: beep type:" + beep_type_sel);
			}
			return;
		}
		if ((cmd2 & 0x40) == 64)
		{
			alert_ring_flag = true;
		}
		// The selection is saved only when no ring is active yet. The cadence saved is the old
		// one, and each ring branch below then overwrites ring_temp_cad_sel.
		if (!ringing_flag && !alert_ring_flag)
		{
			ringing_flag = true;
			ring_temp_type_sel = ring_type_sel;
			ring_temp_scheme_sel = ring_scheme_sel;
			ring_temp_cad_sel = ring_cad_sel;
		}
		if (cmd2 == 128)
		{
			LogUtils.LogInfo("DoorPhoneOnRing");
			EventBus.post(new EventMessage(EventType.Calling, true));
			ring_cad_sel = 6;
			ring_temp_cad_sel = ring_cad_sel;
			no_answer_temp = 1;
			if (ring_type_sel < 8 && ring_scheme_sel < 10)
			{
				play_file(ring_type_sel + 1, looping: false, 0);
				LogUtils.LogInfo("Play Ring File:" + (ring_type_sel + 1).ToString("D2"));
				ringing_cnt = 0;
				ringing_step = 0;
			}
			else if (ring_type_sel >= 16 && ring_type_sel <= 35)
			{
				LogUtils.LogInfo("Play Ring File:" + (ring_type_sel - 16 + 9).ToString("D2"));
				play_file(ring_type_sel - 16 + 9, looping: true, 0);
				ringing_cnt = 0;
				// Looping files (16–35) keep the step at -1, so the cadence timer leaves them
				// alone.
				ringing_step = -1;
			}
		}
		else if ((cmd2 & 2) == 2)
		{
			LogUtils.LogInfo("External Ring");
			EventBus.post(new EventMessage(EventType.Calling, true));
			ring_cad_sel = 0;
			ring_temp_cad_sel = ring_cad_sel;
			no_answer_temp = 1;
			// A custom CO ring loops on channel B and clears ringing_flag, so a later beep does
			// not restart the built-in ring.
			if (CustomAudioControl.CO_Enable_Status)
			{
				StringUtils.CheckFileExistence(CustomAudioControl.COMusic);
				LogUtils.LogInfo("Play customize CO ring " + CustomAudioControl.COMusic);
				byte[] diffAreaCodding = CustomAudioControl.GetDiffAreaCodding(CustomAudioControl.COMusic);
				GalbevexMedia.PlayFileB(diffAreaCodding, MainWindow.receive_interface, 1);
				ringing_flag = false;
				ext_ring_flag = true;
			}
			else if (ring_type_sel < 8 && ring_scheme_sel < 10)
			{
				play_file(ring_type_sel + 1, looping: false, 0);
				LogUtils.LogInfo("Play Ring File:" + (ring_type_sel + 1).ToString("D2"));
				ringing_cnt = 0;
				ringing_step = 0;
				ext_ring_flag = true;
			}
			else if (ring_type_sel >= 16 && ring_type_sel <= 35)
			{
				LogUtils.LogInfo("Play Ring File:" + (ring_type_sel - 16 + 9).ToString("D2") + " autoloop");
				play_file(ring_type_sel - 16 + 9, looping: true, 0);
				ringing_cnt = 0;
				ringing_step = -1;
				ext_ring_flag = true;
			}
		}
		else if ((cmd2 & 4) == 4)
		{
			LogUtils.LogInfo("ICM Ring");
			EventBus.post(new EventMessage(EventType.Calling, true));
			ring_cad_sel = 1;
			ring_temp_cad_sel = ring_cad_sel;
			no_answer_temp = 1;
			if (CustomAudioControl.ICM_Enable_Status)
			{
				StringUtils.CheckFileExistence(CustomAudioControl.ICMMusic);
				LogUtils.LogInfo("Play customize ICM ring " + CustomAudioControl.ICMMusic);
				byte[] diffAreaCodding = CustomAudioControl.GetDiffAreaCodding(CustomAudioControl.ICMMusic);
				GalbevexMedia.PlayFileB(diffAreaCodding, MainWindow.receive_interface, 1);
				ringing_flag = false;
			}
			else if (ring_type_sel < 8 && ring_scheme_sel < 10)
			{
				play_file(ring_type_sel + 1, looping: false, 0);
				LogUtils.LogInfo("Play Ring File:" + (ring_type_sel + 1).ToString("D2"));
				ringing_cnt = 0;
				ringing_step = 0;
			}
			else if (ring_type_sel >= 16 && ring_type_sel <= 35)
			{
				LogUtils.LogInfo("Play Ring File:" + (ring_type_sel - 16 + 9).ToString("D2"));
				play_file(ring_type_sel - 16 + 9, looping: true, 0);
				ringing_cnt = 0;
				ringing_step = -1;
			}
		}
		else if ((cmd2 & 8) == 8)
		{
			LogUtils.LogInfo("CBCK Ring");
			EventBus.post(new EventMessage(EventType.Calling, true));
			ring_cad_sel = 2;
			ring_temp_cad_sel = ring_cad_sel;
			no_answer_temp = 1;
			if (ring_type_sel < 8 && ring_scheme_sel < 10)
			{
				play_file(ring_type_sel + 1, looping: false, 0);
				LogUtils.LogInfo("Play Ring File:" + (ring_type_sel + 1).ToString("D2"));
				ringing_cnt = 0;
				ringing_step = 0;
			}
			else if (ring_type_sel >= 16 && ring_type_sel <= 35)
			{
				LogUtils.LogInfo("Play Ring File:" + (ring_type_sel - 16 + 9).ToString("D2"));
				play_file(ring_type_sel - 16 + 9, looping: true, 0);
				ringing_cnt = 0;
				ringing_step = -1;
			}
		}
		else
		{
			if ((cmd2 & 0x40) != 64)
			{
				LogUtils.LogInfo("Error:No match :" + cmd2.ToString("X2"));
				if (use_dll_play_file)
				{
					GalbevexMedia.StopPlayFileA();
				}
				file_player.Stop();
				ring_cad_sel = -1;
				ringing_step = -1;
				return;
			}
			LogUtils.LogInfo("Alert Ring");
			EventBus.post(new EventMessage(EventType.Calling, true));
			LogUtils.LogInfo("RingScheme:" + ring_scheme_sel);
			no_answer_temp = 1;
			ring_cad_sel = 5;
			ring_temp_cad_sel = ring_cad_sel;
			alert_ring_flag = true;
			if (ring_type_sel < 8)
			{
				play_file(ring_type_sel + 1, looping: false, 0);
				LogUtils.LogInfo("Play Ring File:" + (ring_type_sel + 1).ToString("D2"));
				ringing_step = 0;
				ringing_cnt = 0;
			}
			else if (ring_type_sel >= 16 && ring_type_sel <= 35)
			{
				LogUtils.LogInfo("Play Wav file index:" + (ring_type_sel - 16 + 9));
				// Unlike the other rings, the alert plays types 16–35 once instead of looping.
				play_file(ring_type_sel - 16 + 9, looping: false, 0);
				ringing_step = 0;
				ringing_cnt = 0;
			}
		}
	}

	/// <summary>
	/// cmd2 0–7 sets both ring and beep type, 16–35 sets only the ring type, and other values keep
	/// the previous type.
	/// </summary>
	private static void ring_type_selection(byte cmd2)
	{
		if (cmd2 <= 7)
		{
			ring_type_sel = cmd2;
			beep_type_sel = cmd2;
		}
		else if (cmd2 >= 16 && cmd2 <= 35)
		{
			ring_type_sel = cmd2;
		}
		else
		{
			LogUtils.LogInfo("Error Ring type:" + cmd2.ToString("X2"));
		}
		LogUtils.LogInfo("Set Ring type:" + ring_type_sel.ToString("X2"));
	}

	/// <summary>
	/// Handles group 0x90 by its low nibble. 8 answers a poll by queuing key codes 119 and 6. 9–15
	/// receive date and time parts and set clock bits. 0 is the ring cadence, 4 the ring type and 5
	/// the scheme (0–9).
	/// </summary>
	private static void special_command_proc(byte cmd1, byte cmd2)
	{
		string message = "";
		switch (cmd1 & 0xF)
		{
		case 8:
			message = "Polling " + cmd2.ToString("X2");
			LogUtils.LogInfo(message);
			put_key_data(119);
			put_key_data(6);
			break;
		case 9:
			message = "Year [20" + cmd2.ToString("D2");
			LogUtils.LogInfo(message);
			break;
		case 10:
			// Nibble 10 gives the month's first letter; the next pair gives the other two letters
			// through continue_string_porc.
			mon_char[0] = (temp_time[0] = cmd2);
			in_mon = true;
			message = "Month :" + cmd2;
			LogUtils.LogInfo(message);
			break;
		case 12:
			week_char[0] = (temp_time[0] = cmd2);
			in_week = true;
			message = "Week :" + cmd2;
			LogUtils.LogInfo(message);
			break;
		case 11:
			day_val[2] = cmd2;
			message = "Day :" + cmd2.ToString("D02");
			get_timeinfo_step |= 8;
			LogUtils.LogInfo(message);
			break;
		case 13:
			ccb_time[0] = cmd2;
			message = "Hour:" + cmd2;
			get_timeinfo_step |= 4;
			LogUtils.LogInfo(message);
			break;
		case 14:
			ccb_time[1] = cmd2;
			message = "Minute:" + cmd2;
			LogUtils.LogInfo(message);
			get_timeinfo_step |= 2;
			break;
		case 15:
			ccb_time[2] = cmd2;
			message = "Second:" + cmd2;
			LogUtils.LogInfo(message);
			get_timeinfo_step |= 1;
			break;
		case 0:
			ring_cadence_sel(cmd2);
			if ((cmd2 & 6) != 0)
			{
				big5_string = true;
			}
			break;
		case 4:
			ring_type_selection(cmd2);
			break;
		case 5:
			if (cmd2 < 10)
			{
				ring_scheme_sel = cmd2;
				LogUtils.LogInfo("RingScheme:" + ring_scheme_sel.ToString("D1"));
			}
			else
			{
				LogUtils.LogInfo("Error:RingScheme:" + cmd2.ToString("X2"));
			}
			break;
		}
	}

	/// <summary>
	/// Dispatches one command pair by the high nibble of cmd1, after any pending continuation has
	/// taken it. Groups 0x10, 0xA0, 0xB0, 0xD0, 0xE0 and 0xF0 are ignored or logged as unsupported.
	/// </summary>
	public static void exec_single_cmd(byte cmd1, byte cmd2)
	{
		LogUtils.LogInfo("CCB cmd : " + cmd1.ToString("X2") + "." + cmd2.ToString("X2") + ":");
		if (in_string || in_mon || in_week || in_dur)
		{
			continue_string_porc(cmd1, cmd2);
			return;
		}
		byte group = (byte)(cmd1 & 0xF0);
		switch (group)
		{
		case 0:
			led_command_proc(cmd1, cmd2);
			return;
		case 16:
			return;
		case 32:
		case 48:
			lcd_single_proc(cmd1, cmd2);
			return;
		case 128:
			switch (cmd1 & 0xF)
			{
			case 0:
				general_control(cmd1, cmd2);
				break;
			case 8:
			case 9:
				media_control(cmd1, cmd2);
				break;
			case 10:
				gain_level_proc(cmd1, cmd2);
				break;
			}
			return;
		case 144:
			special_command_proc(cmd1, cmd2);
			return;
		case 192:
			// Bit 0 of cmd2 switches key-press tones: 0 mutes them.
			if ((cmd2 & 1) == 0)
			{
				PreAudioUtils.ismute = true;
				LogUtils.LogInfo("Disable Touch tone(Off)");
			}
			else
			{
				PreAudioUtils.ismute = false;
				LogUtils.LogInfo("enable Touch tone(On)");
			}
			return;
		case 64:
		case 80:
			lcd_string_porc(cmd1, cmd2);
			return;
		case 96:
		case 112:
			lcd_time_ctrl(cmd1, cmd2);
			return;
		}
		LogUtils.LogInfo("Unsupported command!");
	}

	/// <summary>
	/// Called every 50 ms. Each 20th call advances the uptime counters and the link clock by one
	/// second and requests a repaint. On even calls it fills debug_info with the uptime and tenths
	/// (timer_cnt &gt;&gt; 1) and returns true.
	/// </summary>
	public static bool time_update(ref string debug_info)
	{
		if (++timer_cnt >= 20)
		{
			if (++sec_cnt >= 60)
			{
				sec_cnt = 0;
				if (++min_cnt >= 60)
				{
					min_cnt = 0;
					hour_cnt++;
				}
			}
			update_ccb_time();
			timer_cnt = 0;
			lcd_update = true;
		}
		if ((timer_cnt & 1) == 0)
		{
			debug_info = hour_cnt.ToString("D02") + ":" + min_cnt.ToString("D02") + ":" + sec_cnt.ToString("D02") + "." + (timer_cnt >> 1).ToString("D1") + "s";
			debug_info = debug_info + " Step:" + get_timeinfo_step.ToString("X2");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Advances the link clock by one second once seconds have been received, wrapping at 24 hours.
	/// It counts the call duration and writes it to the chosen row. When all clock parts are known
	/// it rebuilds the date and time lines.
	/// </summary>
	private static void update_ccb_time()
	{
		byte value = 0;
		if ((get_timeinfo_step & 1) != 0)
		{
			// Each assignment yields the new byte, so value holds the incremented field for the
			// wrap test.
			value = (ccb_time[2] = (byte)(ccb_time[2] + 1));
			if (value >= 60)
			{
				ccb_time[2] = 0;
				value = (ccb_time[1] = (byte)(ccb_time[1] + 1));
				if (value >= 60)
				{
					ccb_time[1] = 0;
					value = (ccb_time[0] = (byte)(ccb_time[0] + 1));
					if (value >= 24)
					{
						ccb_time[0] = 0;
					}
				}
			}
		}
		if (cont_call_dur)
		{
			value = (call_dur[1] = (byte)(call_dur[1] + 1));
			if (value >= 60)
			{
				call_dur[1] = 0;
				value = (call_dur[0] = (byte)(call_dur[0] + 1));
				if (value >= 60)
				{
					call_dur[0] = 0;
				}
			}
			LogUtils.LogInfo("Update call dur. second:" + call_dur[1]);
		}
		if (show_dt_row >= 0 && cont_call_dur)
		{
			// The duration is drawn in columns 11–15 as M:SS with a blank tens digit. For example,
			// 5 minutes 7 seconds shows " 5:07".
			lcd_buff[show_dt_row + 2, 11] = ((call_dur[0] <= 9) ? ((byte)32) : ((byte)(48 + call_dur[0] / 10)));
			lcd_buff[show_dt_row + 2, 12] = (byte)((call_dur[0] % 10) + 48);
			lcd_buff[show_dt_row + 2, 13] = 58;
			lcd_buff[show_dt_row + 2, 14] = (byte)((call_dur[1] / 10) + 48);
			lcd_buff[show_dt_row + 2, 15] = (byte)((call_dur[1] % 10) + 48);
			LogUtils.LogInfo("Show Call durT on row" + (show_dt_row + 2));
		}
		if ((get_timeinfo_step & 0x7F) != 127)
		{
			return;
		}
		// Any language setting other than "English" gets the Chinese date format.
		if (Settings.Default.Language != "English")
		{
			line1_str = string.Format("{0,2}", (int)day_val[0]) + "月" + string.Format("{0,2}", (int)day_val[2]) + "日  星期";
			switch (day_val[1])
			{
			case 0:
				line1_str += "日";
				break;
			case 1:
				line1_str += "一";
				break;
			case 2:
				line1_str += "二";
				break;
			case 3:
				line1_str += "三";
				break;
			case 4:
				line1_str += "四";
				break;
			case 5:
				line1_str += "五";
				break;
			case 6:
				line1_str += "六";
				break;
			}
		}
		else
		{
			line1_str = string.Format("{0,2}", (int)day_val[0]) + "/" + string.Format("{0,2}", (int)day_val[2]) + "  ";
			line1_str += day_val[1] switch
			{
				0 => "Sunday", 
				1 => "Monday", 
				2 => "Tuesday", 
				3 => "Wednesday", 
				4 => "Thursday", 
				5 => "Friday", 
				6 => "Saturday", 
				_ => "Unknow", 
			};
		}
		line2_str = "     ";
		int hour = ccb_time[0];
		if (!mode_24hr)
		{
			// 12-hour mode maps 0 and 12 to 12 and 13 to 1, with no AM/PM marker.
			hour = ((ccb_time[0] % 12 == 0) ? 12 : (ccb_time[0] % 12));
		}
		line2_str += string.Format("{0,2}", hour) + ":" + ccb_time[1].ToString("D2");
	}

	/// <summary>
	/// Lists output device names: entries added by StringMatchUtils.AddDllSystemDefault come first,
	/// then each active render endpoint's friendly name. Each device is disposed after its name is
	/// read.
	/// </summary>
	public static List<string> GetMediaOutDev()
	{
		List<string> list = new List<string>();
		using MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
		MMDeviceCollection devices = enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active);
		StringMatchUtils.AddDllSystemDefault(list);
		foreach (MMDevice item in devices)
		{
			list.Add(item.FriendlyName);
			Console.WriteLine(item.FriendlyName);
			item.Dispose();
		}
		return list;
	}

	/// <summary>
	/// Same as GetMediaOutDev, but for active capture (input) endpoints.
	/// </summary>
	public static List<string> GetMediaInDev()
	{
		List<string> list = new List<string>();
		using MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
		MMDeviceCollection devices = enumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);
		StringMatchUtils.AddDllSystemDefault(list);
		foreach (MMDevice item in devices)
		{
			list.Add(item.FriendlyName);
			Console.WriteLine(item.FriendlyName);
			item.Dispose();
		}
		return list;
	}
}
