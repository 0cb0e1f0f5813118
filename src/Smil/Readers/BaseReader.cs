using System;

namespace GARMENIA.MMS.Smil.Readers
{
	/// <summary>
	/// Generic <see cref="IReader{T}"/> base class.
	/// </summary>
	/// <typeparam name="T">Value type.</typeparam>
	public abstract class BaseReader<T> : IReader<T>, IDisposable
	{
		#region Abstract methods & properties

		/// <summary>
		/// Gets or sets current position of source.
		/// </summary>
		public abstract int Position { get; set; }

		/// <summary>
		/// Gets length of source.
		/// </summary>
		public abstract int Length { get; }

		/// <summary>
		/// Gets if current position is end of source.
		/// </summary>
		public abstract bool Eof { get; }

		/// <summary>
		/// Gets current element and moves position.
		/// </summary>
		/// <returns>Returns current element.</returns>
		public abstract T GetNext();

		/// <summary>
		/// Gets current element without moving position.
		/// </summary>
		/// <returns>Returns current element.</returns>
		public abstract T Peek();

		/// <summary>
		/// Moves back 1 item.
		/// </summary>
		public abstract void UnGet();

		#endregion

        #region Base methods
		/// <summary>
		/// Releases all resources used by this object.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// Releases all resources used by this object.
		/// </summary>
		public void Dispose()
		{
			// Derived readers release their resources by overriding Dispose(bool). This base owns
			// nothing itself.
			this.Dispose(true);

			// Stops finalization for any derived reader that declares a finalizer.
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
