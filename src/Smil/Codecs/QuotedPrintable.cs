using System;
using System.IO;
using System.Text;
using GARMENIA.MMS.Smil.Readers;

namespace GARMENIA.MMS.Smil.Codecs
{
	/// <summary>
	/// Quoted-Printable encoder/decoder.
	/// </summary>
	public class QuotedPrintable : BaseCodec<string,byte[]>
	{
        #region Constatnts

		/// <summary>
		/// Lowercase digits are listed so that Decode accepts them. Encode always writes uppercase
		/// through the X2 format.
		/// </summary>
		protected const string HEXCHARS = "0123456789ABCDEFabcdef";
		protected const string CRLF = "\r\n";

		/// <summary>
		/// Max encoded line length.
		/// </summary>
		protected const int MaxLineLength = 73;
        #endregion

        #region Fields

		/// <summary>
		/// Encoded hexadecimal characters in char array.
		/// </summary>
		protected static char[] HEXCHAR_ARRAY;

		/// <summary>
		/// Encoded hexadecimal characters in byte array.
		/// </summary>
		protected static byte[] HEXCHAR_BYTES;

		/// <summary>
		/// Char array for CRLF.
		/// </summary>
		protected static char[] CRLF_ARRAY;

		/// <summary>
		/// Byte array for CRLF.
		/// </summary>
		protected static byte[] CRLF_BYTES;
        #endregion

        #region Constructor
		/// <summary>
		/// Static constructor.
		/// </summary>
		static QuotedPrintable()
		{   
			HEXCHAR_ARRAY = HEXCHARS.ToCharArray();
			HEXCHAR_BYTES = Encoding.ASCII.GetBytes(HEXCHARS);

			CRLF_ARRAY = CRLF.ToCharArray();
			CRLF_BYTES = Encoding.ASCII.GetBytes(CRLF);
		}

		#endregion

        #region Methods

		/// <summary>
		/// Gets if given value is printable and don't need encoding.
		/// </summary>
		/// <param name="value">Value to check if it's printable.</param>
		/// <returns>Returns true if given value is printable and don't need encoding.</returns>
		protected static bool IsPrintable(byte value)
		{
			// Covers 33-60 and 62-126. This leaves out '=' (61), space, control bytes and every
			// byte of 127 or more, all of which get encoded.
			return (value >= 33 && value <= 60) || (value >= 62 && value <= 126);
		}

		/// <summary>
		/// Gets if given value is white-space and don't need encoding.
		/// </summary>
		/// <param name="value">Value to check if it's white-space.</param>
		/// <returns>Returns true if given value is white-space and don't need encoding.</returns>
		protected static bool IsWhitespace(byte value)
		{
			return (value == 9 || value == 32);
		}

		/// <summary>
		/// Gets if given byte value is one of given values.
		/// </summary>
		/// <param name="value">Byte value.</param>
		/// <param name="values">Values.</param>
		/// <returns>Returns true if value is in given values collection.</returns>
		protected static bool IsOneOf(byte value,byte[] values)
		{
			for (int i=0;i<values.Length;i++)
			{
				if (values[i] == value)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Encodes data to quoted-printable string.
		/// </summary>
		/// <param name="input">Data left to encode.</param>
		/// <returns>Returns encoded data.</returns>
		public override string Encode(byte[] input)
		{
			// Line breaking is on and the data is treated as text, so CRLF pairs stay real line
			// breaks.
			return this.Encode(input,true,false);
		}

		/// <summary>
		/// Encodes data to quoted-printable string.
		/// </summary>
		/// <param name="input">Data left to encode.</param>
		/// <param name="lineBreaks">Specifies if quoted-printable line breaking used.</param>
		/// <returns>Returns encoded data.</returns>
		public string Encode(byte[] input,bool lineBreaks)
		{
			return this.Encode(input,lineBreaks,false);
		}

		/// <summary>
		/// Encodes data to quoted-printable string.
		/// </summary>
		/// <param name="input">Data left to encode.</param>
		/// <param name="lineBreaks">Specifies if quoted-printable line breaking used.</param>
		/// <param name="binary">Specifies if value is binary. Binary values are not CRLF normalized.</param>
		/// <returns>Returns encoded data.</returns>
		public string Encode(byte[] input,bool lineBreaks,bool binary)
		{			
			/* 
             * RFC 2045 6.7 Quoted-Printable Content-Transfer-Encoding
			 * 
			 * (1) (General 8bit representation) Any octet, except a CR or
			 *     LF that is part of a CRLF line break of the canonical
			 *     (=standard) form of the data being encoded, may be
			 *     represented by an "=" followed by a two digit
			 *     hexadecimal representation of the octet's value.  The
			 *     digits of the hexadecimal alphabet, for this purpose,
			 *     are "0123456789ABCDEF".  Uppercase letters must be
			 *     used; lowercase letters are not allowed.  Thus, for
			 *     example, the decimal value 12 (US-ASCII form feed) can
			 *     be represented by "=0C".
			 **/

			using (ByteReader reader = new ByteReader(input))
			{
				// Default capacity is equal to input data length + padded 50%.
				using (MemoryStream result = new MemoryStream(reader.Length*3/2))
				{
					byte peeked;
					int lineLen = 0;
					while (!reader.Eof)
					{
						peeked = reader.GetNext();
						if (IsPrintable(peeked))
						{   
							/* RFC 2045 6.7 2.(Literal representation) Octets with decimal values of 33
							 * through 60 inclusive, and 62 through 126, inclusive, MAY be
							 * represented as the US-ASCII characters which correspond to those
							 * octets (EXCLAMATION POINT through LESS THAN, and GREATER THAN
							 * through TILDE, respectively)
							 **/
							lineLen++;
							// On reaching 73 characters, the data's own CRLF is used as the break
							// when one follows. Otherwise a soft break is inserted.
							if (lineBreaks && lineLen >= MaxLineLength)
							{
								/* RFC 2045 6.7 (3) (Soft Line Breaks) The Quoted-Printable encoding
								 * REQUIRES that encoded lines be no more than 76 characters long.  If
								 * longer lines are to be encoded with the Quoted-Printable encoding,
								 * 'soft' line breaks must be used.  An equal sign as the last
								 * character on a encoded line indicates such a non-significant
								 * ('soft') line break in the encoded text.
								 **/
								if (!binary && reader.CRLFExists(true))
								{
									result.WriteByte(peeked);
									// Write CRLF
									result.Write(QuotedPrintable.CRLF_BYTES,0,2);
									lineLen = 0;
								}
								else
								{
									result.Write(Encoding.ASCII.GetBytes("=\r\n"),0,3);
									// The count is 1 because the byte written after the soft break
									// starts the new line.
									lineLen = 1;

									result.WriteByte(peeked);									
								}
							}
							else
							{
								result.WriteByte(peeked);
							}
						}
						else if (IsWhitespace(peeked))
						{
							lineLen ++;
							/* RFC 2045 6.7 (3) (Soft Line Breaks) The Quoted-Printable encoding REQUIRES that encoded lines be no more than 76 characters 
							 * long.  If longer lines are to be encoded with the Quoted-Printable encoding, 'soft' line breaks must be used.  
							 * An equal sign as the last character on a encoded line indicates such a non-significant ('soft') line break in the encoded text.
							 * 
							 * So soft line break is presented with '=' followed by CRLF
							 * But '=' is treated as part of quoted-printable data.
							 **/
							if (lineBreaks && lineLen >= MaxLineLength - 3)
							{
								// Whitespace right before a line break is written as =09 or =20,
								// because trailing whitespace on a line may be stripped in
								// transport. For example, a space gives "=20\r\n".
								if (!binary && reader.CRLFExists(true))
								{																		
									result.Write(Encoding.ASCII.GetBytes(string.Format("={0:X2}\r\n",peeked)),0,5);
									lineLen = 0;
								}
								else
								{
									result.Write(Encoding.ASCII.GetBytes("=\r\n"),0,3);
									result.WriteByte(peeked);
									lineLen = 1;
								}
							}
                            else 
                                if (!binary && reader.CRLFExists(true))
								{                                    
									result.Write(Encoding.ASCII.GetBytes(string.Format("={0:X2}\r\n",peeked)),0,5);
									lineLen = 0;
								}
								else
								{
                                    if(!reader.Eof)
                                        result.WriteByte(peeked);
                                    else
                                    {
                                        // If last octet of data is tab or space treat it as needs conversion to '=hex' 
                                        result.Write( Encoding.ASCII.GetBytes( string.Format("={0:X2}",peeked) ),0,3);
                                        // Adds 2, because 1 was already counted for this byte and
                                        // "=20" takes 3.
                                        lineLen += 2;
                                    }
								}
						}
						else if (!binary && peeked == '\r' && !reader.Eof && reader.Peek() == '\n')
						{		
							result.Write(QuotedPrintable.CRLF_BYTES,0,2);				
							lineLen = 0;
							reader.GetNext();							
						}
						else
						{   
							/* Encoded octet takes 3 characters ('=' and two hex digits).
							 **/
							lineLen += 3;
							// Example: at 71 characters, adding 3 gives 74, which is at least 73.
							// A soft break is written first and the new line starts at 3.
							if (lineBreaks && lineLen >= QuotedPrintable.MaxLineLength)
							{
								/* RFC 2045 6.7 (3) (Soft Line Breaks) The Quoted-Printable encoding
								 * REQUIRES that encoded lines be no more than 76 characters long.  If
								 * longer lines are to be encoded with the Quoted-Printable encoding,
								 * 'soft' line breaks must be used.  An equal sign as the last
								 * character on a encoded line indicates such a non-significant
								 * ('soft') line break in the encoded text.
								 **/
								if (!binary && reader.CRLFExists(true))
								{																		
									result.Write(Encoding.ASCII.GetBytes(string.Format("={0:X2}\r\n",peeked)),0,5);
									lineLen = 0;
								}
								else
								{
									result.Write(Encoding.ASCII.GetBytes("=\r\n"),0,3);
									result.Write(Encoding.ASCII.GetBytes(string.Format("={0:X2}",peeked)),0,3);
									lineLen = 3;
								}
							}
							else
							{
								result.Write(Encoding.ASCII.GetBytes(string.Format("={0:X2}",peeked)),0,3);
							}
							
						}
					}

					// MemoryStream.ToArray still works after Close.
					result.Close();

					return Encoding.ASCII.GetString(result.ToArray());
				}
			}			
		}

		/// <summary>
		/// Gets dcoded value from enclosed data.
		/// </summary>
		/// <param name="input">Data to decode.</param>
		/// <returns>Returns decoded data.</returns>
		public override byte[] Decode(string input)
		{
			// Non-ASCII characters in input become '?' through Encoding.ASCII before decoding.
			using (MemoryStream retVal = new MemoryStream(input.Length/4*3+5))
			{
				using (ByteReader reader = new ByteReader(Encoding.ASCII.GetBytes(input)))
				{
					while (!reader.Eof)
					{   
						// Don't consider '=' as a quoted character when there is a CRLF after '=' sign.
                        byte currentValue = reader.GetNext();
						if (currentValue == '=' && reader.CRLFExists(true))
						{
							// Soft line break: '=' and its CRLF are removed.
							continue;
						}
						// An '=' at the very end of input is kept as a literal '='.
						if (currentValue == '=' && !reader.Eof)
						{
							byte one = reader.GetNext();
							if (!reader.Eof)
							{
								byte two = reader.GetNext();

								// Either case is accepted. For example, "3D" and "3d" both give
								// byte 61.
								if (IsOneOf(one,HEXCHAR_BYTES) && IsOneOf(two,HEXCHAR_BYTES))
								{
									retVal.WriteByte(Convert.ToByte(Encoding.ASCII.GetString(new byte[]{one,two}),16));
									continue;
								}
								reader.UnGet();
							}							
							// Not an encoded byte: the '=' is kept and the characters after it are read again as they are.
							reader.UnGet();
							retVal.WriteByte(currentValue);
						}
						else
						{
                            // The character is kept as is, also when it is mis-formatted.
                            retVal.WriteByte(currentValue);
						}
					}
				}

				retVal.Close();

				// ToArray is valid after Close, just as in Encode.
				return retVal.ToArray();
			}
		}
		#endregion
	}
}
