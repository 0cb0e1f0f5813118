using System;

namespace GARMENIA.MMS.Smil.Readers
{
	/// <summary>
	/// Implements <see cref="IReader{Char}"/> for <see cref="String"/>.
	/// </summary>
	public class CharReader : BaseReader<char>
	{
        #region Fields

		protected int m_Position = 0;
		protected readonly string m_Source;

		#endregion

		#region Properties Implementation

		/// <summary>
		/// Gets or sets current position of source.
		/// </summary>
		public override int Position
		{
			get { return m_Position; }
			set { m_Position = value; }
		}

		/// <summary>
		/// Gets length of source.
		/// </summary>
		public override int Length
		{
			get { return this.Source.Length; }
		}

		/// <summary>
		/// Gets if current position is end of source.
		/// </summary>
		public override bool Eof
		{
			// Uses >= so a position set beyond the end also counts as end.
			get { return this.Position >= this.Length; }
		}

		/// <summary>
		/// Gets source.
		/// </summary>
		public string Source
		{
			get { return m_Source; }
		}
		#endregion

        #region Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="source">Reader source.</param>
		public CharReader(string source)
		{
			m_Source = source;
			m_Position = 0;
		}

		#endregion

		#region Methods Implementation

		/// <summary>
		/// Gets current element and moves position.
		/// </summary>
		/// <returns>Returns current element.</returns>
		public override char GetNext()
		{
			if (this.Eof)
			{
				throw new System.IO.IOException("End of stream is past.");
			}

			return this.Source[m_Position++];
		}

		/// <summary>
		/// Gets current element without moving position.
		/// </summary>
		/// <returns>Returns current element.</returns>
		public override char Peek()
		{
			if (this.Eof)
			{
				throw new System.IO.IOException("End of stream is past.");
			}

			return this.Source[m_Position];
		}

		/// <summary>
		/// Moves back 1 item.
		/// </summary>
		public override void UnGet()
		{
			m_Position--;
			if (m_Position < 0)
			{
				throw new System.IO.IOException("Can't move before the first character.");
			}
		}
		#endregion

		#region Extended methods

		/// <summary>
		/// Checks for a line break followed by a tab or space at current position.
		/// When found, it is consumed; otherwise current position is not moved.
		/// </summary>
		/// <returns>Returns number of consumed characters, or 0 if none found.</returns>
		protected int HasFoldingWhiteSpace()
		{
			if (this.Eof)
			{
				return 0;
			}

			// This consumes a character speculatively. Every non-matching path steps back to
			// restore the original position.
			char first = this.GetNext();
			if ((first == '\n' || first == '\r') && !this.Eof)
			{
				char second = this.GetNext();
				// CRLF and LFCR are both accepted as pairs. A doubled break such as CRCR is not a
				// pair.
				char pairedBreak = first == '\n' ? '\r' : '\n';

				// For example, "\n " returns 2 and "\r\n\t" returns 3.
				if (second == '\t' || second == ' ')
				{
					return 2;
				}

				// If the pair ends the source, no whitespace follows, so it falls through and both
				// characters are restored.
				if (second == pairedBreak && !this.Eof)
				{
					char third = this.GetNext();
					if (third == '\t' || third == ' ')
					{
						return 3;
					}
					// Undo the third character. The two calls below undo the break pair.
					this.UnGet();
				}

				// Also reached when the second character is neither whitespace nor the paired
				// break.
				this.UnGet();
				this.UnGet();
				return 0;
			}

			this.UnGet();
			return 0;
		}

		/// <summary>
		/// Removes folding white-space at current position.
		/// </summary>
		/// <returns>Returns true if folding white-space was removed.</returns>
		public bool RemoveFoldingWhiteSpace()
		{
			// The characters are consumed inside HasFoldingWhiteSpace. The count is used only to
			// report success.
			return this.HasFoldingWhiteSpace() > 0;
		}

		/// <summary>
		/// Checks if given value is at current position.
		/// </summary>
		/// <param name="value">Value to check.</param>
		/// <returns>Returns true if source contains value at current position.</returns>
		public bool CheckString(string value)
		{
			// IndexOf throws ArgumentOutOfRangeException when the window would run past the end,
			// so return false first.
			if (this.Position + value.Length > this.Length)
			{
				return false;
			}

			// The search window starts at Position and spans value.Length characters. The
			// comparison is culture-sensitive under the current culture.
			return this.Source.IndexOf(value, this.Position, value.Length) == this.Position;
		}
		#endregion
	}
}
