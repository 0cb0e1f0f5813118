using System.ComponentModel;

namespace GARMENIA.MMS.Enums
{
	/// <summary>
	/// Specifies MIME content transfer encoding types.
	/// </summary>
	public enum ETransferEncodingTypes : byte
	{
		/// <summary>
		/// Specifies 8 bit encoding.
		/// </summary>
		[Description("8bit")]
		EightBit,
		
		/// <summary>
		/// Specifies 7 bit encoding.
		/// </summary>
		[Description("7bit")]
		SevenBit,
		
		/// <summary>
		/// Specifies quoted-printable encoding.
		/// </summary>
		[Description("quoted-printable")]
		QuotedPrintable,

		/// <summary>
		/// Specifies base64 encoding.
		/// </summary>
		[Description("base64")]
		Base64,

		/// <summary>
		/// Specifies base64 encoding with breaking into lines of 72 bytes.
		/// </summary>
		[Description("base64")]
		Base64WithBreaks,
		
		/// <summary>
		/// Specifies no transfer encoding, data encoded as is.
		/// </summary>
		[Description("binary")]
		AsIs
	}	
}
