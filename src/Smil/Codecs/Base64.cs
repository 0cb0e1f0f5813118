using System;

namespace GARMENIA.MMS.Smil.Codecs
{
	/// <summary>
	/// Base64 encoder/decoder.
	/// </summary>
	public class Base64 : BaseCodec<string,byte[]>
	{
		#region Public methods

		/// <summary>
		/// Encodes data to base64 string.
		/// </summary>
		/// <param name="input">Data left to encode.</param>
		/// <returns>Returns encoded data.</returns>
		public override string Encode(byte[] input)
		{
			// This overload always inserts line breaks.
			return this.Encode(input,true);
		}

		/// <summary>
		/// Encodes data to base64 string.
		/// </summary>
		/// <param name="input">Data left to encode.</param>
		/// <param name="lineBreaks">Specifies if base64 line breaking used.</param>
		/// <returns>Returns encoded data.</returns>
		public string Encode(byte[] input, bool lineBreaks)
		{
			// InsertLineBreaks wraps output every 76 characters. A null input throws
			// ArgumentNullException.
			return Convert.ToBase64String(input, lineBreaks ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None);
		}

		/// <summary>
		/// Decodes encoded value.
		/// </summary>
		/// <param name="input">Data to decode.</param>
		/// <returns>Returns decoded data.</returns>
		public override byte[] Decode(string input)
		{
			// Throws FormatException on malformed input. Whitespace is skipped, so line-broken
			// output decodes back.
			return Convert.FromBase64String(input);
		}
		#endregion
	}
}
