/*
 * Declares the native entry points of MIDIIO.dll for MIDI input and output, mirrored on both
 * sides, with a single-byte send only on output. A caller counts devices, reads each name by index
 * into a buffer it allocates and frees, and opens a device by that name to get a handle. It then
 * passes that handle to the reset, reopen, send or receive calls until it closes it. Messages
 * cross as an unmanaged pointer plus a length, so managed bytes are first copied into unmanaged
 * memory, as with Marshal.AllocHGlobal and Marshal.Copy.
 */
using System;
using System.Runtime.InteropServices;

namespace SuperComposerGUI
{
    /// <summary>
    /// Holds only static extern declarations and no state, so the handle from an Open or Reopen
    /// call is the sole link between calls and is kept by the caller. String arguments use
    /// DllImport's default ANSI marshalling, matching the PtrToStringAnsi reads of device names.
    /// </summary>
    internal class MIDIIOLibWrapper
    {
        #region MIDI IN ****************************************************
        /// <summary>
        /// デバイスの数を取得する
        /// </summary>
        [DllImport("MIDIIO.dll")]
        public static extern int MIDIIn_GetDeviceNum();

        /// <summary>
        /// デバイス名を取得する
        /// </summary>
        [DllImport("MIDIIO.dll")]
        public static extern int MIDIIn_GetDeviceName(int lIndex, IntPtr pszDeviceName, int lLen);

        /// <summary>
        /// デバイスを開く
        /// </summary>
        [DllImport("MIDIIO.dll")]
        public static extern IntPtr MIDIIn_Open(String pszDeviceName);

        /// <summary>
        /// デバイスを閉じる
        /// </summary>
        [DllImport("MIDIIO.dll")]
        public static extern int MIDIIn_Close(IntPtr pMIDIIn);

        /// <summary>
        /// デバイスを再度開く
        /// </summary>
        [DllImport("MIDIIO.dll")]
        public static extern IntPtr MIDIIn_Reopen(IntPtr pMIDIIn, String pszDeviceName);

        /// <summary>
        /// デバイスをリセットする
        /// </summary>
        [DllImport("MIDIIO.dll")]
        public static extern int MIDIIn_Reset(IntPtr pMIDIIn);

        /// <summary>
        /// MIDIメッセージを受信する
        /// </summary>
        [DllImport("MIDIIO.dll")]
        public static extern int MIDIIn_GetMIDIMessage(IntPtr pMIDIIn, IntPtr pMessage, int lLen);
        #endregion

        #region MIDI OUT ***************************************************
        /// <summary>
        /// デバイスの数を取得する
        /// </summary>
        [DllImport("MIDIIO.dll")]
        public static extern int MIDIOut_GetDeviceNum();

        /// <summary>
        /// デバイス名を取得する
        /// </summary>
        [DllImport("MIDIIO.dll")]
        public static extern int MIDIOut_GetDeviceName(int lIndex, IntPtr pszDeviceName, int lLen);

        /// <summary>
        /// デバイスを開く
        /// </summary>
        [DllImport("MIDIIO.dll")]
        public static extern IntPtr MIDIOut_Open(String pszDeviceName);

        /// <summary>
        /// デバイスを閉じる
        /// </summary>
        [DllImport("MIDIIO.dll")]
        public static extern int MIDIOut_Close(IntPtr pMIDIOut);

        /// <summary>
        /// デバイスを再度開く
        /// </summary>
        [DllImport("MIDIIO.dll")]
        public static extern IntPtr MIDIOut_Reopen(IntPtr pMIDIOut, String pszDeviceName);

        /// <summary>
        /// デバイスをリセットする
        /// </summary>
        [DllImport("MIDIIO.dll")]
        public static extern int MIDIOut_Reset(IntPtr pMIDIOut);

        /// <summary>
        /// MIDIメッセージを送信する
        /// </summary>
        [DllImport("MIDIIO.dll")]
        public static extern int MIDIOut_PutMIDIMessage(IntPtr pMIDIOut, IntPtr pMessage, int lLen);

        /// <summary>
        /// 1バイト送信する
        /// </summary>
        [DllImport("MIDIIO.dll")]
        public static extern int MIDIOut_PutByte(IntPtr pMIDIOut, byte pBuf);
        #endregion
    }
}
