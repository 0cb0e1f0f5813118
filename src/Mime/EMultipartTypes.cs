using System.ComponentModel;

namespace GARMENIA.MMS.Enums
{
	/// <summary>
	/// Specifies MIME v1.0 multipart types
	/// </summary>
	public enum EMultipartTypes
	{
		/// <summary>
		/// Specifies no multipart.
		/// </summary>
		None = 0,

		/// <summary>
		/// "multipart/related" media type is intended to be used to aggregate objects which are related to one another,
		/// but have no significance outside that relationship.  "multipart/mixed" implies no particular relationship 
		/// between the body part and the other parts in the message. In contrast, the "multipart/related" media type implies 
		/// some relationship between a root body part and other low-level sub-parts (either directly adjacent or indirectly 
		/// adjacent through another level of "multipart/related").
		/// </summary>
		[Description("multipart/related")]
		Related = 1
	}	
}
