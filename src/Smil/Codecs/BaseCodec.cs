using System;

namespace GARMENIA.MMS.Smil.Codecs
{
	/// <summary>
	/// Base codec class.
	/// </summary>
	/// <typeparam name="TEncoded">Data type value.</typeparam>
	/// <typeparam name="TDecoded">Data type to return decoded value.</typeparam>
	public abstract class BaseCodec<TEncoded,TDecoded> : ICodec<TEncoded,TDecoded>, IDisposable
	{
		#region Abstract methods

		/// <summary>
		/// Encodes data value.
		/// </summary>
		/// <param name="input">Input data value.</param>
		/// <returns>Returns encoded data.</returns>
		public abstract TEncoded Encode(TDecoded input);

		/// <summary>
		/// Decodes encoded data value.
		/// </summary>
		/// <param name="input">Data to decode.</param>
		/// <returns>Returns decoded data value.</returns>
		public abstract TDecoded Decode(TEncoded input);
		#endregion

        #region Dispose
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
			// Derived codecs release their own resources by overriding Dispose(bool). This base
			// holds nothing to release.
			Dispose(true);

			// Stops finalization for any derived type that declares a finalizer.
			GC.SuppressFinalize(this);
		}
		#endregion

	}

}
