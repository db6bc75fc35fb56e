/*
 * galbevex_rtp.c - stand-in for the vendor media library Galbevex_RTP_DLL.dll
 *
 * PC8824 P/Invokes Galbevex_RTP_DLL.dll (see src/GalbevexMedia.cs), which
 * cannot be had. This file builds a library of the same name that exports
 * the 28 functions the program calls, so that PC8824 can start and run.
 * It plays, records and sends nothing: no audio device, no RTP, no files
 * written. Every function returns 0 and does nothing, except that:
 *   - Get_Version writes "stand-in 1.0";
 *   - Get_waveInDev / Get_waveOutDev write the system's wave input / output
 *     device names on Windows, each ended by "\r\n", then a zero byte (the
 *     caller gives 1000 bytes); elsewhere an empty list (one zero byte);
 *   - PlayFileA / PlayFileB / Start_PlugIn open the named file and return -1
 *     when it cannot be opened;
 *   - Stop_RTP_Audio_Session / Disable_RTP_Record write an empty file name;
 *   - Get_Status fills the STATUS with zeros;
 *   - CheckWavFile really checks the file: 0 for a readable RIFF/WAVE file,
 *     -1 if it cannot be opened, -2 if it is too short or not RIFF/WAVE
 *     (with a short zero-terminated report in the caller's buffer).
 *
 * Build for Windows with MinGW. On 32-bit, stdcall names would be exported
 * decorated (Get_Version@4); --kill-at exports them bare, as DllImport looks
 * them up. 64-bit has no such decoration; the flag is harmless there.
 *   64-bit: x86_64-w64-mingw32-gcc -shared -O2 -o Galbevex_RTP_DLL.dll galbevex_rtp.c -Wl,--kill-at -lwinmm
 *   32-bit: i686-w64-mingw32-gcc -shared -O2 -o Galbevex_RTP_DLL.dll galbevex_rtp.c -Wl,--kill-at -lwinmm
 * Check the names with: x86_64-w64-mingw32-objdump -p Galbevex_RTP_DLL.dll
 *
 * Build on Linux:
 *   gcc -shared -fPIC -O2 -o libGalbevex_RTP_DLL.dll.so galbevex_rtp.c
 * .NET on Linux probes DllImport("Galbevex_RTP_DLL.dll") as
 * Galbevex_RTP_DLL.dll.so, libGalbevex_RTP_DLL.dll.so, Galbevex_RTP_DLL.dll,
 * libGalbevex_RTP_DLL.dll (it does not drop the ".dll", so a plain
 * libGalbevex_RTP_DLL.so is not found): put the library under one of those
 * names next to the program (or on LD_LIBRARY_PATH).
 */

#include <stdio.h>
#include <string.h>

#ifdef _WIN32
#include <windows.h>
#include <mmsystem.h>
#define GV_EXPORT __declspec(dllexport)
#define GV_CALL __stdcall
#elif defined(__GNUC__)
#define GV_EXPORT __attribute__((visibility("default")))
#define GV_CALL
#else
#define GV_EXPORT
#define GV_CALL
#endif

#define UNUSED(x) ((void)(x))

/* GALBEVEX_Param.cs, passed by value; the enums RTP_MODE and CODEC_TYPE are ints. */
typedef struct {
    int DPort;
    int SPort;
    int RTP_Mode;
    int Time_Stamp;
    int Audio_In_ID;
    int Audio_Out_ID;
    int Sample_Rate;
    int Payload_Type;
    int Max_PKL_Cnt;
} GALBEVEX_Param;

/* STATUS.cs, passed by pointer. */
typedef struct {
    int Rx_Rate;
    int RTP_Talking;
} GALBEVEX_STATUS;

/* Copies text into buf (size bytes), cut short if needed, always zero-terminated. */
static void put_text(char *buf, int size, const char *text)
{
    size_t n;

    if (buf == NULL || size <= 0)
        return;
    n = strlen(text);
    if (n > (size_t)size - 1)
        n = (size_t)size - 1;
    memcpy(buf, text, n);
    buf[n] = '\0';
}

/* 0 when the named file can be opened for reading, -1 when it cannot. */
static int open_file(const char *file)
{
    FILE *f;

    if (file == NULL || (f = fopen(file, "rb")) == NULL)
        return -1;
    fclose(f);
    return 0;
}

#ifdef _WIN32
/* The caller gives this many bytes for a device list. */
#define DEV_LIST_SIZE 1000

/* Appends name and "\r\n" to the zero-terminated list if the whole line fits. */
static void add_device(char *list, const char *name)
{
    size_t used = strlen(list), n = strlen(name);

    if (used + n + 2 < DEV_LIST_SIZE) {
        memcpy(list + used, name, n);
        memcpy(list + used + n, "\r\n", 3);
    }
}
#endif

/* The caller gives 64 bytes. */
GV_EXPORT int GV_CALL Get_Version(char *version)
{
    if (version != NULL)
        strcpy(version, "stand-in 1.0");
    return 0;
}

GV_EXPORT int GV_CALL Get_waveInDev(char *list)
{
    if (list == NULL)
        return 0;
    list[0] = '\0';
#ifdef _WIN32
    {
        UINT i, n = waveInGetNumDevs();
        WAVEINCAPSA caps;

        for (i = 0; i < n; i++)
            if (waveInGetDevCapsA(i, &caps, sizeof caps) == MMSYSERR_NOERROR)
                add_device(list, caps.szPname);
    }
#endif
    return 0;
}

GV_EXPORT int GV_CALL Get_waveOutDev(char *list)
{
    if (list == NULL)
        return 0;
    list[0] = '\0';
#ifdef _WIN32
    {
        UINT i, n = waveOutGetNumDevs();
        WAVEOUTCAPSA caps;

        for (i = 0; i < n; i++)
            if (waveOutGetDevCapsA(i, &caps, sizeof caps) == MMSYSERR_NOERROR)
                add_device(list, caps.szPname);
    }
#endif
    return 0;
}

GV_EXPORT unsigned int GV_CALL Set_Play_Volume(int flag, int vol)
{
    UNUSED(flag);
    UNUSED(vol);
    return 0;
}

GV_EXPORT int GV_CALL Init_RTP_Audio(GALBEVEX_Param p, char *ip)
{
    UNUSED(p);
    UNUSED(ip);
    return 0;
}

GV_EXPORT int GV_CALL Start_RTP_Audio_Session(void)
{
    return 0;
}

GV_EXPORT int GV_CALL Stop_RTP_Audio_Session(char *file)
{
    if (file != NULL)
        file[0] = '\0';
    return 0;
}

GV_EXPORT int GV_CALL Start_PlugIn(char *file, int repeat_flag)
{
    UNUSED(repeat_flag);
    return open_file(file);
}

GV_EXPORT int GV_CALL Stop_PlugIn(void)
{
    return 0;
}

GV_EXPORT unsigned int GV_CALL Enable_RTP_Record(void)
{
    return 0;
}

GV_EXPORT unsigned int GV_CALL Disable_RTP_Record(char *record_file)
{
    if (record_file != NULL)
        record_file[0] = '\0';
    return 0;
}

GV_EXPORT int GV_CALL Set_RTP_Record_Path(char *path)
{
    UNUSED(path);
    return 0;
}

GV_EXPORT int GV_CALL PlayFileA(char *file, int audio_id, int repeat_flag)
{
    UNUSED(audio_id);
    UNUSED(repeat_flag);
    return open_file(file);
}

GV_EXPORT int GV_CALL PlayFileB(char *file, int audio_id, int repeat_flag)
{
    UNUSED(audio_id);
    UNUSED(repeat_flag);
    return open_file(file);
}

GV_EXPORT int GV_CALL StopPlayFileA(void)
{
    return 0;
}

GV_EXPORT int GV_CALL StopPlayFileB(void)
{
    return 0;
}

/*
 * The path is the caller's zero-terminated bytes, opened as they are with
 * fopen (on Windows that means the ANSI code page, which is how the
 * custom-ring page encodes it).
 */
GV_EXPORT int GV_CALL CheckWavFile(char *file, char *report, int report_size)
{
    unsigned char head[12];
    size_t got;
    FILE *f;

    if (file == NULL || (f = fopen(file, "rb")) == NULL) {
        put_text(report, report_size, "cannot open file");
        return -1;
    }
    got = fread(head, 1, sizeof head, f);
    fclose(f);
    if (got < sizeof head) {
        put_text(report, report_size, "file too short");
        return -2;
    }
    if (memcmp(head, "RIFF", 4) != 0 || memcmp(head + 8, "WAVE", 4) != 0) {
        put_text(report, report_size, "not a RIFF/WAVE file");
        return -2;
    }
    put_text(report, report_size, "");
    return 0;
}

/* local_play is a C# bool, marshalled as a 4-byte int. */
GV_EXPORT int GV_CALL PlayTone(int freq1, int freq2, int on1, int off1,
                               int on2, int off2, int local_play, int audio_id)
{
    UNUSED(freq1);
    UNUSED(freq2);
    UNUSED(on1);
    UNUSED(off1);
    UNUSED(on2);
    UNUSED(off2);
    UNUSED(local_play);
    UNUSED(audio_id);
    return 0;
}

GV_EXPORT int GV_CALL StopPlayTone(void)
{
    return 0;
}

GV_EXPORT int GV_CALL Start_MultiCast(char *mip, int mport, int sample_rate,
                                      int audio_out_id, char *local_ip)
{
    UNUSED(mip);
    UNUSED(mport);
    UNUSED(sample_rate);
    UNUSED(audio_out_id);
    UNUSED(local_ip);
    return 0;
}

GV_EXPORT int GV_CALL Stop_MultiCast(void)
{
    return 0;
}

GV_EXPORT int GV_CALL Stop_DeNoise(void)
{
    return 0;
}

GV_EXPORT int GV_CALL Start_AEC(void)
{
    return 0;
}

GV_EXPORT int GV_CALL Start_Echo_Suppressor(double rate)
{
    UNUSED(rate);
    return 0;
}

GV_EXPORT int GV_CALL Get_Status(GALBEVEX_STATUS *status)
{
    if (status != NULL) {
        status->Rx_Rate = 0;
        status->RTP_Talking = 0;
    }
    return 0;
}

GV_EXPORT int GV_CALL Set_Log_Path(char *path)
{
    UNUSED(path);
    return 0;
}

GV_EXPORT int GV_CALL Send_Dig_2833(int dig)
{
    UNUSED(dig);
    return 0;
}

GV_EXPORT int GV_CALL Set_Log_Level(int level)
{
    UNUSED(level);
    return 0;
}
