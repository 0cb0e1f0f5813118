namespace GARMENIA.MMS.Smil
{
    /// <summary>
    /// Layout Templates
    /// 
    /// </summary>
    public enum SlideLayoutTeamplate
    {
        /// <summary>
        /// No member equals zero, so a default-initialised value matches none of them.
        /// </summary>
        HorizontalSplitImageAtTop=1,
        ImageOnly=5
    }
}
