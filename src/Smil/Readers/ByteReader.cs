using System;
using System.IO;

namespace GARMENIA.MMS.Smil.Readers
{
	/// <summary>
	/// Implements <see cref="IReader{Byte}"/> for <see cref="Byte"/>[] source.
	/// </summary>
	public class ByteReader : BaseReader<byte>
	{
        #region Fields

		/// <summary>
		/// Holds current position in source.
		/// </summary>
		protected int m_Position = 0;

		/// <summary>
		/// Source for <see cref="ByteReader"/> reader obejct.
		/// </summary>
		protected readonly byte[] m_Source;

		#endregion

		#region Properties Implementation

		/// <summary>
		/// Gets or sets current position of source.
		/// </summary>
		public override int Position
		{
			get { return m_Position; }
			// The setter has no range check. A position past Length reads as Eof. A negative
			// position makes GetNext and Peek throw IndexOutOfRangeException.
			set { m_Position = value; }
		}

		/// <summary>
		/// Gets length of source.
		/// </summary>
		public override int Length
		{
			// Throws NullReferenceException if the reader was built with a null source.
			get { return this.Source.Length; }
		}

		/// <summary>
		/// Gets if current position is end of source.
		/// </summary>
		public override bool Eof
		{
			// Uses >= rather than ==, so a position set beyond the end also counts as end.
			get { return this.Position >= this.Length; }
		}

		/// <summary>
		/// Gets source.
		/// </summary>
		public byte[] Source
		{
			get { return m_Source; }
		}
		#endregion

        #region Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="source">Reader source.</param>
		public ByteReader(byte[] source)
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
		public override byte GetNext()
		{
			// Reading at or past the end throws instead of returning a sentinel byte.
			if (this.Eof)
			{
				throw new IOException("End of stream is past.");
			}

			return this.Source[m_Position++];
		}

		/// <summary>
		/// Gets current element without moving position.
		/// </summary>
		/// <returns>Returns current element.</returns>
		public override byte Peek()
		{
			if (this.Eof)
			{
				throw new IOException("End of stream is past.");
			}

			return this.Source[m_Position];
		}

		/// <summary>
		/// Moves back 1 item.
		/// </summary>
		public override void UnGet()
		{
			// The position is decremented before the check, so a failing call leaves it at -1.
			m_Position--;
			if (m_Position < 0)
			{
				throw new IOException("Can't move before the first character.");
			}
		}
		#endregion

		#region Extended methods

		/// <summary>
		/// Determines whether current reader position is end of line.
		/// If true, current position is not moved.
		/// </summary>
		/// <param name="eatEncountered">Specifies when CRLF found remove it from reader's stream or not.</param>
		/// <returns>Returns true if current reader position is end of line.</returns>
		public bool CRLFExists(bool eatEncountered)
		{
			// Bytes are compared with char literals, so only the values 13 and 10 match.
			if (!this.Eof && this.Peek() == '\r')
			{
				// Consume the CR so the following byte can be peeked.
				this.GetNext();
				
				// CR is not end of line mark. LF is required.
				if (!this.Eof && this.Peek() == '\n')
				{
					if (!eatEncountered)
					{
						// Step back over the CR so the position is unchanged when not eating.
						this.UnGet();
					}
					else
					{
						this.GetNext();
					}

					// We have CRLF.
					return true;
				}
				else
				{
					// A lone CR is not a line end. Step back so the reader sits on the CR again.
					this.UnGet();
				}
			}

			// We don't have CRLF.
			return false;			
		}

		#endregion
	}
}
