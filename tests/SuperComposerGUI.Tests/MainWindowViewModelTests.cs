/*
 * Tests MainWindowViewModel through its reactive properties and commands. Each test builds a view
 * model, records the lines it logs, runs one command and checks the result. The results checked
 * are the bytes from the static 7-bit packing helper, the MIDI port list and selection, and the
 * byte count or error reported for a tone transfer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

namespace SuperComposerGUI.Tests
{
    public class MainWindowViewModelTests
    {
        /// <summary>
        /// Collects every non-null line published on LogString from now on. Nulls are dropped so
        /// that Assert.Single counts only lines a command wrote. The list keeps filling after this
        /// returns, as the view model logs.
        /// </summary>
        private static List<string> LogOf(MainWindowViewModel viewModel)
        {
            var log = new List<string>();
            viewModel.LogString.Subscribe(line =>
            {
                if (line != null)
                    log.Add(line);
            });
            return log;
        }

        [Fact]
        public void Encode8To7_PacksTopBitsIntoGroupHeaders()
        {
            // Eight bytes split into a full group of seven and a group of one. Each group is
            // preceded by a header holding its bytes' top bits, the first byte's in bit 6. So
            // 0x81..0x87 give 0x7F and 0xFF alone gives 0x40, and each byte's low seven bits
            // follow, for 8 + 2 = 10 bytes.
            var src = new List<byte> { 0x81, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87, 0xFF };
            var dest = new List<byte>();

            var count = MainWindowViewModel.Encode8To7(ref dest, src, src.Count);

            Assert.Equal(10, count);
            Assert.Equal(new byte[] { 0x7F, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x40, 0x7F }, dest);
        }

        [Fact]
        public void RefreshMidiDevices_ListsPortsSelectsFirstAndLogsCount()
        {
            var viewModel = new MainWindowViewModel();
            var log = LogOf(viewModel);
            var announced = new List<List<string>>();
            // Two notifications are expected: one delivered on subscribing and one carrying the
            // refreshed list, which must be the very list now held in Value.
            viewModel.MidiOutputList.Subscribe(announced.Add);

            viewModel.RefreshMidiDevicesCommand.Execute();

            Assert.Equal(new[] { "MIDIIO Stand-in Port 1", "MIDIIO Stand-in Port 2" }, viewModel.MidiOutputList.Value);
            Assert.Equal(2, announced.Count);
            Assert.Same(viewModel.MidiOutputList.Value, announced[1]);
            Assert.Equal("MIDIIO Stand-in Port 1", viewModel.MidiOutputSelected.Value);
            // The refresh writes exactly one log line, which ends with the number of ports found.
            Assert.EndsWith("Refreshed MIDI Devices List.Count: 2", Assert.Single(log));
        }

        // 3 values: F0 43 10 4C 09 00 05, the 7 tone bytes packed into 8, F7. 2000 values, 2004 tone
        // bytes packed into 2291, are more than the 1024 bytes that the send buffer once held.
        [Theory]
        [InlineData(3, 16)]
        [InlineData(2000, 2299)]
        public void TransferToneData_SendsWholeMessageToConnectedDevice(int values, int sent)
        {
            var viewModel = new MainWindowViewModel();
            var log = LogOf(viewModel);
            // Connect shows a MessageBox on failure and cannot run here: the handle is opened as it does.
            typeof(MainWindowViewModel).GetField("_midiHandle", BindingFlags.NonPublic | BindingFlags.Instance)!
                .SetValue(viewModel, MIDIIOLibWrapper.MIDIOut_Open("MIDIIO Stand-in Port 1"));
            // The values are separated by spaces, so the payload length equals values; 255 sets
            // the top bit that the packing moves into group headers.
            viewModel.ToneEditorDocument.Value.Text = string.Join(" ", Enumerable.Repeat("255", values));
            viewModel.TargetToneNumber.Value = "5";

            viewModel.TransferToneDataCommand.Execute();

            // A successful transfer logs only the line with the whole message's length.
            Assert.EndsWith("Sent " + sent + "Bytes.", Assert.Single(log));
        }

        /// <summary>
        /// An empty payload once the comment is stripped, a missing program number and one past 127
        /// each stop the transfer with a single error line.
        /// </summary>
        [Theory]
        [InlineData("; no values\n", "1", "Empty Payload,Skip.")]
        [InlineData("1 2 3", null, "Specify the destination program number from 0~127.")]
        [InlineData("1 2 3", "128", "Specify the destination program number from 0~127.")]
        public void TransferToneData_LogsErrorAndSendsNothing(string text, string program, string error)
        {
            var viewModel = new MainWindowViewModel();
            var log = LogOf(viewModel);
            viewModel.ToneEditorDocument.Value.Text = text;
            viewModel.TargetToneNumber.Value = program;

            viewModel.TransferToneDataCommand.Execute();

            var line = Assert.Single(log);
            Assert.StartsWith("<Error>", line);
            Assert.EndsWith(error, line);
        }
    }
}
