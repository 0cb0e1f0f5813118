using System.Collections.Generic;
using GARMENIA.MMS.Enums;
using GARMENIA.MMS.Mime;

namespace GARMENIA.MMS.Smil.Mime
{
	/// <summary>
	/// Contains direct content.
	/// </summary>
	public class DirectPart : BasePart
	{
        #region Filelds

		protected string m_Content = null;
        #endregion

		#region Inherited Properties

		/// <summary>
		/// Gets part's multipart type.
		/// </summary>
		public override EMultipartTypes MultipartType
		{
			get { return EMultipartTypes.None; }
		}

		/// <summary>
		/// Gets part's header fields.
		/// </summary>
		public override Dictionary<string, string> Headers
		{
			// A direct part has no headers, so callers must handle null. The setter discards any
			// assigned value.
			get { return null; }
			set {}
		}

		/// <summary>
		/// Gets or sets number of lines after headers.
		/// </summary>
		public override int LinesAfterHeaders
		{
			// Always zero. Assignments are ignored.
			get { return 0; }
			set {}
		}
		#endregion

        #region Properties

		/// <summary>
		/// Gets or sets direct part content.
		/// </summary>
		public string Content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}
        #endregion

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public DirectPart(string content)
		{
			m_Content = content;
		}
		#endregion

        #region Methods

		/// <summary>
		/// Compiles part headers and content to string.
		/// </summary>
		/// <param name="headers">Specifies if part headers are included.</param>
		/// <param name="content">Specifies if part content is included.</param>
		/// <returns>Returns compiles part headers and content to string.</returns>
		public override string Compile(bool headers, bool content)
		{
			// The headers flag is ignored because this part has none to emit.
			if (!content)
			{
				return string.Empty;
			}

			// The content is returned verbatim, with no transfer encoding. It is null if the part
			// was built with null.
			return this.Content;
		}

		/// <summary>
		/// Compiles part headers and content to string.
		/// </summary>
		/// <returns>Returns compiles part headers and content to string.</returns>
		public override string ToString()
		{
			// Like Compile, this can return null when the content is null.
			return this.Compile(true,true);
		}
		#endregion
	}
}
