/*
 * Name and value pair for one attribute of a SmilElement.
 */
using System;

namespace GARMENIA.MMS.Smil
{
    [Serializable]
    public class SmilAttribute
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
