/*
 * Lists SMIL element kinds; values count from zero in declared order, Sequence 0 to Markup 12.
 */
using System;

namespace GARMENIA.MMS.Smil
{
	#region SmilElementType
	/// <summary>
	/// Defines SMIL element types
	/// </summary>
	[Serializable]
	public enum SmilElementType
	{
		Sequence,
		Parallel,
		Transitions,
		Animation,
		Audio,
		Brush,
		Img,
		Param,
		Ref,
		Text,
		TextStream,
		Video,
		Markup,
    }
  #endregion
}
