namespace GARMENIA.MMS.Smil.Codecs
{
	/// <summary>
	/// Defines basic functionality for codec's.
	/// </summary>
	/// <typeparam name="TEncoded">Data type value.</typeparam>
	/// <typeparam name="TDecoded">Data type to return decoded value.</typeparam>
	public interface ICodec<TEncoded,TDecoded>
	{
		/// <summary>
		/// Encodes data value.
		/// </summary>
		/// <param name="input">Input data value.</param>
		/// <returns>Returns encoded data.</returns>
		TEncoded Encode(TDecoded input);

		/// <summary>
		/// Decodes encoded data value.
		/// </summary>
		/// <param name="input">Data to decode.</param>
		/// <returns>Returns decoded data value.</returns>
		TDecoded Decode(TEncoded input);
	}
}
