namespace GARMENIA.MMS.Smil.Readers
{
	/// <summary>
	/// Defines basic methods and properties for reader implementation.
	/// </summary>
    public interface IReader<T>
    {
        /// <summary>
        /// Gets current position of source.
        /// </summary>
        int Position { get; }
        
        /// <summary>
        /// Gets length of source.
        /// </summary>
        int Length { get; }
        
        /// <summary>
        /// Gets if current position is end of source.
        /// </summary>
        bool Eof { get; }
        
        /// <summary>
        /// Gets current element and moves position.
        /// </summary>
        /// <returns>Returns current element.</returns>
        T GetNext();
        
        /// <summary>
        /// Gets current element without moving position.
        /// </summary>
        /// <returns>Returns current element.</returns>
        T Peek();

        /// <summary>
        /// Moves back 1 item.
        /// </summary>
        void UnGet();
    }
}
