/*
 * Backs the main window. It converts the tone text with ToneConverter, packs the bytes into 7-bit
 * form with Encode8To7 and wraps them in a system-exclusive frame. The frame is either copied to
 * the clipboard as hex or sent to a MIDI output through MIDIIOLibWrapper. Connecting and
 * disconnecting share the native handle in _midiHandle, and IsConnected gates the transfer
 * command. Every report goes through SendLine into LogString as one timestamped line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Win32;
using Reactive.Bindings;
using SuperComposerGUI.Properties;
using SuperComposerCLI;

namespace SuperComposerGUI
{
    internal class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Native output handle from MIDIOut_Open; written by the connect command and read by
        /// disconnect and transfer, it stays 0 until a connection succeeds.
        /// </summary>
        nint _midiHandle = 0;

        /// <summary>
        /// The null right after the text makes the next message a change even when it repeats,
        /// while a receiver that skips null, such as AppendLineToTextBoxBehavior, sees only the
        /// text.
        /// </summary>
        protected static void SendLine(ReactivePropertySlim<string> target,string text)
        {
            target.Value = text;
            target.Value = null;
        }
        /// <summary>
        /// Returns true only when the user confirmed the dialog and the text was written;
        /// NewCommand relies on this to keep the text when saving is cancelled.
        /// </summary>
        bool SaveToneFile()
        {
            var dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.Filter = "SPR Tone(*.spr)|*.spr";
            var result = dlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                System.IO.File.WriteAllText(dlg.FileName, this.ToneEditorDocument.Value.Text);
                SendLine(this.LogString, "<Info >" + DateTime.Now.ToString("[HH:mm:ss]") + "Saved at " + dlg.FileName + ".");
            }
            return result == System.Windows.Forms.DialogResult.OK;
        }
        /// <summary>
        /// Replaces the whole editor text with the chosen file; on cancel the editor is left as it
        /// was.
        /// </summary>
        void LoadToneFile()
        {
            var dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Filter = "SPR Tone(*.spr)|*.spr";
            var result = dlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.ToneEditorDocument.Value.Text = System.IO.File.ReadAllText(dlg.FileName);
                SendLine(this.LogString, "<Info >" + DateTime.Now.ToString("[HH:mm:ss]") + "Loaded from " + dlg.FileName + ".");
            }
        }
        /// <summary>
        /// Every run of up to seven source bytes becomes a header holding their top bits, followed
        /// by those bytes with bit 7 cleared; the result is length plus the number of groups.
        /// Example: {0x90, 0x01} gives {0x40, 0x10, 0x01} and returns 3; eight bytes give 10. dest
        /// has to start empty, since positions count from index 0 while Add appends.
        /// </summary>
        public static int Encode8To7(ref List<byte> dest, List<byte> src, int length)
        {
            var destOffset = 0;
            var destIndex = 0;
            for (var srcIndex = 0; srcIndex < length; srcIndex++)
            {
                dest.Add(0);
                // destIndex equals srcIndex here, so a group starts at every seventh byte; its
                // header is filled and one extra slot added, giving eight bytes per full group.
                if (destIndex % 7 == 0)
                {
                    // Bit 6 takes the top bit of the group's first byte and bit 0 that of the
                    // seventh; the bound shrinks for a shorter last group.
                    for (var d = 0; d < Math.Min(7, src.Count - destIndex); d++)
                    {
                        if ((src[destIndex + d] & 0x80) != 0)
                        {
                            // destOffset*8 is the header position of the current group, since each
                            // earlier group took exactly 8 bytes.
                            dest[destOffset * 8] |= (byte)(1 << (6 - d));
                        }
                        else
                        {
                            dest[destOffset * 8] &= (byte)~(1 << (6 - d));
                        }
                    }
                    destOffset++;
                    dest.Add(0);
                }
                // The data byte lands after the destOffset headers written so far and the
                // destIndex earlier data bytes.
                dest[destOffset + destIndex++] = (byte)(src[srcIndex] & 0x7F);

            }
            return destIndex + destOffset;
        }
        /// <summary>
        /// The New, Save, Load, Copy and Transfer commands all read or replace this document's
        /// Text.
        /// </summary>
        public ReactivePropertySlim<ICSharpCode.AvalonEdit.Document.TextDocument> ToneEditorDocument { get; set; } = new ReactivePropertySlim<ICSharpCode.AvalonEdit.Document.TextDocument>(new ICSharpCode.AvalonEdit.Document.TextDocument());
        public ReactivePropertySlim<List<String>> MidiOutputList { get; set; } = new ReactivePropertySlim<List<string>>(new List<String>());
        public ReactiveProperty<string?> MidiOutputSelected { get; set; } = new ReactiveProperty<string>();
        public ReactiveCommandSlim RefreshMidiDevicesCommand { get; } = new();
        public ReactiveCommandSlim ConnectMidiDevicesCommand { get; } = new();
        public ReactiveCommandSlim NewCommand { get; } = new();
        public ReactiveCommandSlim SaveCommand { get; } = new();
        public ReactiveCommandSlim LoadCommand { get; } = new();
        public ReactiveCommandSlim DisconnectMidiDevicesCommand { get; } = new();
        public ReactivePropertySlim<string> ConnectionButtonString { get; set; } = new ReactivePropertySlim<string>("接続");
        /// <summary>
        /// A public field that the transfer command's ability to run follows; it is set true only
        /// after MIDIOut_Open returns without an exception.
        /// </summary>
        public ReactiveProperty<bool> IsConnected = new ReactiveProperty<bool>(false);
        /// <summary>
        /// The instance created here is replaced in the constructor by one built from IsConnected.
        /// </summary>
        public ReactiveCommandSlim TransferToneDataCommand { get; } = new();
        public ReactivePropertySlim<string> TargetToneNumber { get; } = new ReactivePropertySlim<string>();
        public ReactiveCommandSlim CopyToneDataCommand { get; } = new();
        /// <summary>
        /// ReactivePropertyMode.None drops the distinct-value check, so each assignment SendLine
        /// makes is passed on, repeats included.
        /// </summary>
        public ReactivePropertySlim<string> LogString { get; set; } = new(mode: ReactivePropertyMode.None);

        public event PropertyChangedEventHandler? PropertyChanged;

        public MainWindowViewModel()
        {
            //MIDIデバイス一覧更新
            this.RefreshMidiDevicesCommand.Subscribe(() =>
            {
                //バッファ確保
                var BufferHandle = Marshal.AllocHGlobal(32);
                // A new list is filled and given to the property, so that it notifies the view of
                // the new contents.
                var outputList = new List<string>();
                //デバイス数を取得
                var MIDIDeviceCount = MIDIIOLibWrapper.MIDIOut_GetDeviceNum();
                // Each name is read into the same 32-byte unmanaged buffer and copied out as an
                // ANSI string before the next index overwrites it.
                for (var i = 0; i < MIDIDeviceCount; i++)
                {
                    MIDIIOLibWrapper.MIDIOut_GetDeviceName(i, BufferHandle, 32);
                    outputList.Add(Marshal.PtrToStringAnsi(BufferHandle)!);
                }
                Marshal.FreeHGlobal(BufferHandle);
                this.MidiOutputList.Value = outputList;
                //一番目をデフォルトに設定
                if (this.MidiOutputList.Value.Count > 0)
                    this.MidiOutputSelected.Value = this.MidiOutputList.Value[0];
                SendLine(this.LogString, "<Info >" + DateTime.Now.ToString("[HH:mm:ss]") + "Refreshed MIDI Devices List.Count: " + MIDIDeviceCount);
            });
            //MIDI切断
            this.DisconnectMidiDevicesCommand.Subscribe(() =>
            {

                if (this.IsConnected.Value is true)
                {
                    try
                    {
                        MIDIIOLibWrapper.MIDIOut_Close(this._midiHandle);
                        SendLine(this.LogString, "<Info >" + DateTime.Now.ToString("[HH:mm:ss]") + "Disconnected.Device:" + this.MidiOutputSelected.Value);
                    }
                    catch
                    {
                        System.Windows.MessageBox.Show("切断エラー");
                        SendLine(LogString,"<Error>" + DateTime.Now.ToString("[HH:mm:ss]") + "An error occurred while disconnecting the device.");
        }
                    // Reached after either branch of the try, so the view returns to the
                    // disconnected state even if closing threw.
                    this.IsConnected.Value = false;
                    this.ConnectionButtonString.Value = "接続";
                }
                else
                {
                    SendLine(LogString, "<Error>" + DateTime.Now.ToString("[HH:mm:ss]") + "Device is not connected.");
                }
            });
            //MIDI接続
            this.ConnectMidiDevicesCommand.Subscribe(() =>
            {
                //何も選択されていない場合
                if (string.IsNullOrEmpty(this.MidiOutputSelected.Value))
                {
                    SendLine(LogString, "<Error>" + DateTime.Now.ToString("[HH:mm:ss]") + "Device is not selected.");
                    return;
                }
                // Connecting again while connected is refused, so the open handle in _midiHandle
                // is not replaced.
                if (this.IsConnected.Value is false)
                {
                    try
                    {
                        this._midiHandle = MIDIIOLibWrapper.MIDIOut_Open(this.MidiOutputSelected.Value);
                        SendLine(LogString, "<Info >" + DateTime.Now.ToString("[HH:mm:ss]") + "Connected.   Device:" + this.MidiOutputSelected.Value);
                    }
                    catch
                    {
                        System.Windows.MessageBox.Show("接続エラー");
                        SendLine(LogString, "<Error>" + DateTime.Now.ToString("[HH:mm:ss]") + "An error occurred while connecting the device.");
                        // Returning here leaves IsConnected false, so the transfer command stays
                        // unable to run.
                        return;
                    }

                    this.IsConnected.Value = true;
                    this.ConnectionButtonString.Value = "切断";
                }
                else
                {
                    SendLine(LogString, "<Error>" + DateTime.Now.ToString("[HH:mm:ss]") + "Device is already connected.");
                }
            });
            //Newボタン
            this.NewCommand.Subscribe(() =>
            {
                // An empty editor is left alone; otherwise Yes clears only if the save dialog was
                // confirmed, No clears without saving, and Cancel keeps the text.
                if (!string.IsNullOrEmpty(this.ToneEditorDocument.Value.Text))
                {
                    var Result = System.Windows.MessageBox.Show("ファイルが空ではありません。保存しますか？", "確認", System.Windows.MessageBoxButton.YesNoCancel);
                    if (Result == System.Windows.MessageBoxResult.Yes)
                    {
                        if (this.SaveToneFile())
                            this.ToneEditorDocument.Value.Text = "";
                    }
                    else if (Result == System.Windows.MessageBoxResult.No)
                    {
                        this.ToneEditorDocument.Value.Text = "";
                    }
                }
            });
            //コピーして送信ボタン
            this.CopyToneDataCommand.Subscribe(() =>
            {
                // Builds the same frame as the transfer command but puts it on the clipboard, so
                // it needs no connected device.
                var lib = new ToneConverter();
                try
                {
                    var tone = lib.ConvertTone(this.ToneEditorDocument.Value.Text.Split('\n').ToList());
                    List<byte> altTone = new List<byte>();
                    Encode8To7(ref altTone, tone, tone.Count);
                    // A converter result of exactly 4 bytes is treated as having no payload and
                    // reported as an error.
                    if (tone.Count == 4)
                    {
                        throw new Exception("Empty Payload,Skip.");
                    }
                    {
                        // The number must lie within 0 to 127, so it fits a 7-bit MIDI data byte.
                        if (int.TryParse(this.TargetToneNumber.Value, out int number) && number >= 0 && number < 128)
                        {
                            List<byte> headerData = new List<byte> {
                                        0xf0,0x43,0x10,0x4c,0x09,0x00,byte.Parse(this.TargetToneNumber.Value)
                                    };


                            // The header begins with 0xF0, the MIDI system-exclusive start byte,
                            // and ends with the target number; the encoded tone follows it.
                            altTone.InsertRange(0, headerData);

                            //エンドオブメッセージ挿入
                            altTone.Add(0xf7);
                            // BitConverter gives "F0-43-..."; replacing each dash with "h " and
                            // appending "h" yields "F0h 43h ... F7h".
                            System.Windows.Clipboard.SetText(BitConverter.ToString(altTone.ToArray()).Replace("-", "h ") + "h");
                            SendLine(LogString, "<Info >" + DateTime.Now.ToString("[HH:mm:ss]") + "Copied Tone Data!");
                        }
                        else
                        {
                            throw new Exception("Specify the destination program number from 0~127.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Converter failures, the empty payload and a bad program number all end here
                    // as one error line.
                    SendLine(LogString, "<Error>" + DateTime.Now.ToString("[HH:mm:ss]") + ex.Message);
                }
            });
            //保存ボタン
            this.SaveCommand.Subscribe(() =>
            {
                this.SaveToneFile();
            });
            //読込ボタン
            this.LoadCommand.Subscribe(() =>
            {
                this.LoadToneFile();
            });

            //ボイスデータ転送
            this.TransferToneDataCommand = this.IsConnected.ToReactiveCommandSlim();
            this.TransferToneDataCommand.Subscribe(() =>
            {
                // Converts, encodes, checks and frames the tone as the copy command does; only the
                // last step differs, sending the frame to the open device.
                var lib = new ToneConverter();
                try
                {
                    var tone = lib.ConvertTone(this.ToneEditorDocument.Value.Text.Split('\n').ToList());
                    List<byte> altTone = new List<byte>();
                    Encode8To7(ref altTone, tone, tone.Count);
                    if (tone.Count == 4)
                    {
                        throw new Exception("Empty Payload,Skip.");
                    }
                    {
                        //番号指定ができていた場合
                        if (int.TryParse(this.TargetToneNumber.Value, out int number) && number >= 0 && number < 128)
                        {
                            //訂正データ転送ヘッダデータを作成
                            List<byte> headerData = new List<byte> {
                                        0xf0,0x43,0x10,0x4c,0x09,0x00,byte.Parse(this.TargetToneNumber.Value)
                                    };

                            //ヘッダデータを挿入
                            altTone.InsertRange(0, headerData);

                            //エンドオブメッセージ挿入
                            altTone.Add(0xf7);

                            //C#側ハンドル
                            nint hSend = 0;
                            //バッファ確保
                            hSend = Marshal.AllocHGlobal(altTone.Count);

                            //C#からC
                            Marshal.Copy(altTone.ToArray(), 0, hSend, altTone.Count);

                            //送出
                            var result = MIDIIOLibWrapper.MIDIOut_PutMIDIMessage(this._midiHandle, hSend, altTone.Count);
                            // Freed right after the native call, which receives the frame as a
                            // pointer and a length.
                            Marshal.FreeHGlobal(hSend);
                            SendLine(LogString, "<Info >" + DateTime.Now.ToString("[HH:mm:ss]") + "Sent " + result + "Bytes.");
                        }
                        else
                        {
                            throw new Exception("Specify the destination program number from 0~127.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    SendLine(LogString, "<Error>" + DateTime.Now.ToString("[HH:mm:ss]") + ex.Message);
                }
            });
        }

    }
}
