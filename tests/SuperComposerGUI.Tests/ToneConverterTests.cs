/*
 * Tests ToneConverter.ConvertTone on the count it prefixes and on the error it raises for a token
 * that is not a byte.
 */
using System;
using System.Collections.Generic;
using SuperComposerCLI;
using Xunit;

namespace SuperComposerGUI.Tests
{
    public class ToneConverterTests
    {
        [Fact]
        public void ConvertTone_GivesCountHeaderThenValues()
        {
            // Splitting on '\n' leaves '\r' at line ends, which the converter drops as a
            // separator. The comment and blank lines add nothing, so five values give the header
            // 5, 0, 0, 0.
            var lines = "; tone\r\n1 2,3\r\n\r\n\t255 ; last\r\n0".Split('\n');

            var tone = new ToneConverter().ConvertTone(new List<string>(lines));

            Assert.Equal(new byte[] { 5, 0, 0, 0, 1, 2, 3, 255, 0 }, tone);
        }

        [Fact]
        public void ConvertTone_BadToken_ThrowsNamingLineAndToken()
        {
            // 256 does not fit in a byte; it is on the third line, which the message reports
            // 1-based.
            var ex = Assert.Throws<FormatException>(() => new ToneConverter().ConvertTone(new List<string> { "1 2", "", "3 256" }));

            Assert.Contains("Line 3:", ex.Message);
            Assert.Contains("256", ex.Message);
        }
    }
}
