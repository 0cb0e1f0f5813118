/*
 * Checks the Base64 and QuotedPrintable codecs with round trips and exact encoded text. It also
 * checks how ByteReader and CharReader move their Position around line breaks.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using GARMENIA.MMS.Smil.Codecs;
using GARMENIA.MMS.Smil.Readers;
using Xunit;

namespace GARMENIA.MMS.Tests
{
    public class CodecAndReaderTests
    {
        [Fact]
        public void Base64AndQuotedPrintableRoundTrip()
        {
            var data = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
            var base64 = new Base64();
            var broken = base64.Encode(data);
            // By default Encode breaks lines, so the first CRLF sits at index 76. With false as
            // the second argument, the output equals plain Convert.ToBase64String.
            Assert.Equal(76, broken.IndexOf("\r\n", StringComparison.Ordinal));
            Assert.Equal(Convert.ToBase64String(data), base64.Encode(data, false));
            Assert.Equal(data, base64.Decode(broken));

            var quotedPrintable = new QuotedPrintable();
            var text = Encoding.UTF8.GetBytes("a=b ç\r\nİkinci satır");
            var encoded = quotedPrintable.Encode(text);
            // '=' becomes =3D and each UTF-8 byte of 'ç', 'İ' and 'ı' becomes =XX. The inner space
            // and CRLF stay literal.
            Assert.Equal("a=3Db =C3=A7\r\n=C4=B0kinci sat=C4=B1r", encoded);
            Assert.Equal(text, quotedPrintable.Decode(encoded));
            // With both flags set, all 256 byte values, CR and LF included, survive the round
            // trip.
            Assert.Equal(data, quotedPrintable.Decode(quotedPrintable.Encode(data, true, true)));
        }

        [Fact]
        public void QuotedPrintableBreaksLongLinesAndEncodesTrailingWhiteSpace()
        {
            var quotedPrintable = new QuotedPrintable();
            var text = Encoding.ASCII.GetBytes(new string('a', 200) + " end \r\nlast\t");

            var encoded = quotedPrintable.Encode(text);

            var lines = encoded.Split(new[] { "\r\n" }, StringSplitOptions.None);
            Assert.All(lines, line => Assert.True(line.Length <= 76));
            // 200 letters split into lines of 72, 72 and 56, each with a soft '=' break. A space
            // or tab before a line end is escaped as =20 or =09.
            Assert.Equal(new string('a', 72) + "=", lines[0]);
            Assert.EndsWith(" end=20", lines[2]);
            Assert.Equal("last=09", lines[3]);
            Assert.Equal(text, quotedPrintable.Decode(encoded));
            // A lone trailing '=' and invalid escapes such as "=on" or "=4" at the end decode as
            // literal text and do not fail.
            Assert.Equal("x=", Encoding.ASCII.GetString(quotedPrintable.Decode("x=")));
            Assert.Equal("1=one, =4", Encoding.ASCII.GetString(quotedPrintable.Decode("1=one, =4")));
        }

        [Fact]
        public void ByteReaderFindsCrlf()
        {
            // Byte offsets: 'a'=0, CR=1, LF=2, 'b'=3, CR=4, 'c'=5.
            var reader = new ByteReader(Encoding.ASCII.GetBytes("a\r\nb\rc"));
            Assert.Equal((byte)'a', reader.GetNext());
            // With false the CRLF is only detected and Position stays 1. With true it is consumed,
            // which moves Position to 3.
            Assert.True(reader.CRLFExists(false));
            Assert.Equal(1, reader.Position);
            Assert.True(reader.CRLFExists(true));
            Assert.Equal((byte)'b', reader.Peek());
            reader.GetNext();
            // A lone CR at 4 is not a CRLF, so nothing is consumed.
            Assert.False(reader.CRLFExists(true));
            Assert.Equal(4, reader.Position);
            reader.Position = reader.Length;
            Assert.True(reader.Eof);
            Assert.Throws<IOException>(() => reader.GetNext());
            reader.Position = 0;
            Assert.Throws<IOException>(() => reader.UnGet());
        }

        [Fact]
        public void CharReaderRemovesFoldingWhiteSpaceAndChecksStrings()
        {
            // Offsets: CR=10, LF=11, space=12, 'b'=13, LF=14, tab=15, 'c'=16, CR=17, LF=18,
            // 'd'=19. CheckString is case-sensitive.
            var reader = new CharReader("Subject: a\r\n b\n\tc\r\nd");
            Assert.True(reader.CheckString("Subject:"));
            Assert.False(reader.CheckString("subject:"));
            reader.Position = 10;
            // CRLF followed by a space is a fold and is skipped up to 'b' at 13. A bare LF
            // followed by a tab also counts as a fold. CRLF followed by 'd' does not, so Position
            // stays 17.
            Assert.True(reader.RemoveFoldingWhiteSpace());
            Assert.Equal(13, reader.Position);
            Assert.False(reader.RemoveFoldingWhiteSpace());
            Assert.Equal('b', reader.GetNext());
            Assert.True(reader.RemoveFoldingWhiteSpace());
            Assert.Equal('c', reader.GetNext());
            Assert.False(reader.RemoveFoldingWhiteSpace());
            Assert.Equal(17, reader.Position);
            Assert.False(reader.CheckString("\r\nde"));
            Assert.True(reader.CheckString("\r\nd"));
        }
    }
}
