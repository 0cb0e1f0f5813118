using System;
using System.Collections.Generic;
using System.Text;
using GARMENIA.MMS.Enums;

namespace GARMENIA.MMS.Mime
{
	/// <summary>
	/// Defines MIME v1.0 body part.
	/// </summary>
	public interface IPart
	{		
		/// <summary>
		/// Gets part's multipart type.
		/// </summary>
		EMultipartTypes MultipartType { get; }

		/// <summary>
		/// Gets part's header fields.
		/// </summary>
		/// <remarks>Header fields <code>Content-Type</code> and <code>Content-Transfer-Encoding</code> are implicitly presented.</remarks>
		Dictionary<string,string> Headers{ get; }

		/// <summary>
		/// Gets number of lines after headers.
		/// </summary>
		int LinesAfterHeaders { get; }

		/// <summary>
		/// Compiles part headers and content to string.
		/// </summary>
		/// <param name="headers">Specifies if part headers are included.</param>
		/// <param name="content">Specifies if part content is included.</param>
		/// <returns>Returns compiles part headers and content to string.</returns>
		string Compile(bool headers,bool content);
	}
}
