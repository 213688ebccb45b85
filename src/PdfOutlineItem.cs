/*
 * Wraps one outline dictionary and exposes its title, colour, style, open state, parent, action
 * and destination as properties. Most properties read and write the dictionary directly. The
 * action and destination are parsed once in the constructor and then held in fields that the
 * setters keep in step with /A and /Dest. Once a setter stores a non-null action or destination,
 * the other one is cleared in both the field and the dictionary. Child items live in a
 * PdfOutlineItemCollection created with this item as its owner.
 */
using System;

using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Destinations;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents outline item.
    /// </summary>
    public class PdfOutlineItem
    {
        private PdfCosDictionary dictionary;
        private PdfOutlineItem parent;
        private PdfOutlineItemCollection items;

        private PdfDestination destination;
        private PdfAction action;

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfOutlineItem"/> class.
        /// </summary>
        public PdfOutlineItem()
            : this(new PdfCosDictionaryContainer())
        {
            // A new item starts with /Count 0, which Expanded reads as open.
            dictionary[PdfNames.Count] = new PdfCosNumber(0);
        }

        internal PdfOutlineItem(PdfCosDictionary dictionary) 
        {
            // The child collection is created with this item as its owner before the dictionary is
            // read.
            items = new PdfOutlineItemCollection(this);
            this.dictionary = dictionary;

            if (dictionary[PdfNames.A] != null)
            {
                // /A is passed to PdfAction.CreateAction as a dictionary, and the result becomes
                // the Action value.
                action = PdfAction.CreateAction(dictionary[PdfNames.A] as PdfCosDictionary);
            }

            if (dictionary[PdfNames.Dest] != null)
            {
                PdfCosArray destArray = dictionary[PdfNames.Dest] as PdfCosArray;
                if (destArray != null)
                {
                    // A destination array whose first element is a number refers to a page by
                    // number; any other first element yields a direct page destination.
                    if (destArray[0] is PdfCosNumber)
                    {
                        destination = new PdfPageNumberDestination(destArray);
                    }
                    else
                    {
                        destination = new PdfPageDirectDestination(destArray);
                    }
                }
                else
                {
                    // A named destination can be a string or a name; a name is converted to a
                    // string so NameCosString always holds a string.
                    PdfCosString destString = dictionary[PdfNames.Dest] as PdfCosString;
                    if (destString != null)
                    {
                        destination = new PdfNamedDestination();
                        (destination as PdfNamedDestination).NameCosString = destString;
                    }
                    else
                    {
                        PdfCosName destName = dictionary[PdfNames.Dest] as PdfCosName;

                        if (destName != null)
                        {
                            destination = new PdfNamedDestination();
                            (destination as PdfNamedDestination).NameCosString = new PdfCosString(destName.Value);
                        }
                    }
                }
            }
        }
        #endregion

				
        internal PdfCosDictionary OutlineDictionary
        {
            get
            {
                return dictionary;
            }

            // Replacing the dictionary does not re-read /A or /Dest, so Action and Destination
            // keep the values parsed earlier.
            set
            {
                dictionary = value;
            }
        }

        /// <summary>
        /// Gets the outline item dictionary.
        /// </summary>
        public PdfCosDictionary CosDictionary 
        {
            get
            {
                return this.dictionary;
            }
        }

        /// <summary>
        /// Gets or sets the value that indicates title of outline item.
        /// </summary>
        public string Title
        {
            get
            {
                return dictionary.GetKeyValueAsString("/Title", null);
            }

            set
            {
                // A null title assigns null to /Title; any other value is stored as a new string.
                if (value == null)
                {
                    dictionary[PdfNames.Title] = null;
                }
                else
                {
                    dictionary[PdfNames.Title] = new PdfCosString(value);
                }
            }
        }

        /// <summary>
        /// Gets the value that indicates outline parent. 
        /// In case of top level outline item value of this property is null reference. 
        /// </summary>
        public PdfOutlineItem Parent
        {
            get
            {
                return parent;
            }

            internal set
            {
                // Only a change is written. A new parent's dictionary goes into /Parent, and null
                // is assigned to /Parent when the parent is removed.
                if (value != parent)
                {
                    parent = value;
                    if (parent != null)
                    {
                        dictionary[PdfNames.Parent] = parent.OutlineDictionary;
                    }
                    else
                    {
                        dictionary[PdfNames.Parent] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the value that indicates outline child items.
        /// </summary>
        public PdfOutlineItemCollection Items
        {
            get
            {
                return items;
            }
        }

        /// <summary>
        /// Gets or sets the value that indicates color of outline item.
        /// </summary>
        public PdfRgbColor Color
        {
            get
            {
                PdfCosArray colorArray = dictionary[PdfNames.C] as PdfCosArray;
                if (colorArray != null)
                {
                    // Components are scaled from the range 0..1 to 0..255 with rounding; for
                    // example, 0.5 gives 255*0.5+0.5 = 128. A missing entry, or one without
                    // exactly three components, reads as black.
                    if (colorArray.Length == 3)
                    {
                        double[] colorComponents = colorArray.ToDoubleArray();
                        return new PdfRgbColor((byte)(255 * colorComponents[0] + 0.5), (byte)(255 * colorComponents[1] + 0.5), (byte)(255 * colorComponents[2] + 0.5));
                    }
                }

                return new PdfRgbColor(0, 0, 0);
            }

            set
            {
                if (value != null)
                {
                    // The colour is stored as a new array built from the colour's ComponentArray,
                    // and null assigns null to /C.
                    dictionary[PdfNames.C] = new PdfCosArray(value.ComponentArray);
                }
                else
                {
                    dictionary[PdfNames.C] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value that indicates visual style of outline item.
        /// </summary>
        public PdfOutlineItemVisualStyle VisualStyle
        {
            get
            {
                // A missing /F reads as 0, and so does any value above 3.
                int f = dictionary.GetKeyValueAsInt("/F", 0);
                if (f > 3)
                {
                    f = 0;
                }

                return (PdfOutlineItemVisualStyle)f;
            }

            set
            {
                // The new value is compared with the style read back from /F, so an unchanged
                // style leaves the dictionary untouched. Values outside 0..3 are stored as 0.
                if (value != VisualStyle)
                {
                    int f = (int)value;
                    if (f < 0 || f > 3)
                    {
                        f = 0;
                    }

                    dictionary[PdfNames.F] = new PdfCosNumber(f);
                }
            }
        }

        /// <summary>
        /// Gets or sets the value that indicates action associated with outline item.
        /// </summary>
        public PdfAction Action
        {
            get
            {
                return action;
            }

            set
            {
                // Assigning the same action again does nothing.
                if (action != value)
                {
                    action = value;
                    if (action == null)
                    {
                        dictionary[PdfNames.A] = null;
                    }
                    else
                    {
                        // Storing an action also drops /Dest and the cached destination, so only
                        // the action remains.
                        dictionary[PdfNames.A] = action.CosAction;
                        dictionary[PdfNames.Dest] = null;
                        destination = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the value that indicates destination associated with pdf outline item.
        /// </summary>
        public PdfDestination Destination
        {
            get
            {
                return destination;
            }

            set
            {
                if (destination != value)
                {
                    destination = value;
                    if (destination == null)
                    {
                        dictionary[PdfNames.Dest] = null;
                    }
                    else
                    {
                        // A named destination is written as its string and any other as its array.
                        // The action is then removed from both the dictionary and the field.
                        PdfNamedDestination namedDest = value as PdfNamedDestination;
                        if (namedDest != null)
                        {
                            dictionary[PdfNames.Dest] = namedDest.NameCosString;
                        }
                        else
                        {
                            dictionary[PdfNames.Dest] = destination.CosArray;
                        }
                        
                        dictionary[PdfNames.A] = null;
                        action = null;
                    }
                }
            }
        }
				
        /// <summary>
		/// Gets or sets the value that indicates whether the outline item should display its children.
		/// </summary>
        public bool Expanded
        {
            get
            {
                // A non-negative /Count reads as open, and a missing /Count reads as 0, so it also
                // counts as open.
                return DescendantCount >= 0;
            }

            set
            {
                if (value != Expanded)
                {
                    // The open state is kept in the sign of /Count; for example, 5 becomes -5 when
                    // closing and returns to 5 when opening.
                    DescendantCount = -DescendantCount;
                }
            }
        }

        internal int DescendantCount
        {
            get
            {
                // A missing /Count reads as 0, and the setter writes only when the value differs.
                return dictionary.GetKeyValueAsInt("/Count", 0);
            }

            set
            {
                if (value != DescendantCount)
                {
                    dictionary[PdfNames.Count] = new PdfCosNumber(value);
                }
            }
        }

        /// <summary>
        /// Gets the value which represents item string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Gives null when /Title is missing, because the title getter uses null as its
            // default.
            return Title;
        }
    }
}
