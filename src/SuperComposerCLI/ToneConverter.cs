using System;
using System.Collections.Generic;
using System.Globalization;

namespace SuperComposerCLI
{
    /// <summary>
    /// Converts the text of a tone into its bytes: a 4-byte count of the payload bytes, low byte
    /// first, then one byte for each value. ';' starts a comment that runs to the end of the line;
    /// values are decimal 0-255, separated by spaces, tabs or commas.
    /// </summary>
    public class ToneConverter
    {
        public List<byte> ConvertTone(List<string> lines)
        {
            var payload = new List<byte>();
            for (var i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                var comment = line.IndexOf(';');
                if (comment >= 0)
                    line = line.Substring(0, comment);
                foreach (var token in line.Split(new[] { ' ', '\t', ',', '\r' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!byte.TryParse(token, NumberStyles.None, CultureInfo.InvariantCulture, out var value))
                        throw new FormatException("Line " + (i + 1) + ": \"" + token + "\" is not a value from 0 to 255.");
                    payload.Add(value);
                }
            }
            var tone = new List<byte> {
                (byte)payload.Count, (byte)(payload.Count >> 8), (byte)(payload.Count >> 16), (byte)(payload.Count >> 24)
            };
            tone.AddRange(payload);
            return tone;
        }
    }
}
