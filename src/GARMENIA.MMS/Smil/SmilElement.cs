/*
 * A node in a tree of SMIL elements, holding attributes, inner text and children. Both lists start
 * empty; adding to Children does not set the child's Parent, so callers must keep that link
 * themselves.
 */
using System;
using System.Collections.Generic;

namespace GARMENIA.MMS.Smil
{
    [Serializable]
    public class SmilElement
    {
        public SmilElement()
        {
            Attributes = new List<SmilAttribute>();
            Children = new List<SmilElement>();
        }

        public SmilElementType ElementType { get; set; }
        public string Name { get; set; }
        public List<SmilAttribute> Attributes { get; private set; }
        public string InnerHtml { get; set; }
        public bool IsSelfClosed { get; set; }
        public List<SmilElement> Children { get; private set; }
        public SmilElement Parent { get; set; }
    }
}
