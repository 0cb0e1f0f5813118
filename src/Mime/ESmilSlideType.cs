namespace GARMENIA.MMS.Enums
{
	/// <summary>
	/// Specifies SMIL slide types.
	/// </summary>
	public enum ESmilSlideType
	{
		/// <summary>
		/// Values are set explicitly, so reordering members does not change their numbers.
		/// </summary>
		Image = 0,
		Video = 1,
		Text = 2
	}
}
