using System;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.NetStandard;

using COSDictionary = Mivoza.Pdf.Core.Cos.PdfCosDictionary;
using COSObject = Mivoza.Pdf.Core.Cos.PdfCosObject;
using COSArray = Mivoza.Pdf.Core.Cos.PdfCosArray;
using COSStream = Mivoza.Pdf.Core.Cos.PdfCosStream;
using COSNumber = Mivoza.Pdf.Core.Cos.PdfCosNumber;
using COSString = Mivoza.Pdf.Core.Cos.PdfCosString;
using COSName = Mivoza.Pdf.Core.Cos.PdfCosName;

namespace Mivoza.Pdf.Portfolios {
    /// <summary>
    /// Represents PDF Portfolio document attribute definition.
    /// </summary>
    public class PdfPortfolioAttributeDefinition {
        #region Fields
        /// <summary>
        /// Index order must follow PdfPortfolioAttributeDefinitionType: the getter casts the array
        /// index to the enum, and the setter indexes the array by the enum value.
        /// </summary>
        private static string[] subtypeNames = new string[] { "/S", "/D", "/N", "/F", "/Desc", "/ModDate", "/CreationDate", "/Size" };

        COSDictionary entry;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Initialize an instance of the PdfPortfolioAttributeDefinition.
        /// </summary>
        public PdfPortfolioAttributeDefinition() {
            this.entry = new PdfCosDictionary();
            entry[PdfNames.Type] = PdfNames.CollectionField;
        }

        internal PdfPortfolioAttributeDefinition(COSDictionary def) {
            this.entry = def;
        }
        #endregion Constructors

        #region Properties

        internal COSDictionary CollectionFieldDictionary {
            get {
                return entry;
            }
        }

        /// <summary>
        /// Gets or sets a field type.
        /// </summary>
        public PdfPortfolioAttributeDefinitionType Type {
            get {
                PdfPortfolioAttributeDefinitionType retVal = PdfPortfolioAttributeDefinitionType.NoType;
                // A missing Subtype gives NoType. An unknown name gives -1 from IndexOf, which is
                // cast to the enum.
                string subtype = entry.GetKeyValueAsString("/Subtype", null);
                if (subtype != null) {
                    retVal = (PdfPortfolioAttributeDefinitionType)Array.IndexOf(subtypeNames, subtype);
                }
                return retVal;
            }
            set {
                // Only negative values are rejected here; a value past the end of the array throws
                // IndexOutOfRangeException when the array is read.
                if ((int)value < 0) {
                    throw new ArgumentOutOfRangeException("Type", "Field type cannot be NoType or Unknown.");
                }
                string name = subtypeNames[(int)value];
                entry[PdfNames.Subtype] = PdfNames.GetMatchingName(name);
            }
        }

        /// <summary>
        /// Gets or sets the name of data field.
        /// </summary>
        public string Name {
            get {
                return entry.GetKeyValueAsString("/N", null);
            }
            set {
                // An empty name is rejected, with ArgumentNullException used for that case too.
                if (value == null || value.Length == 0) {
                    throw new ArgumentNullException("Name", "Name cannot be null or empty.");
                }
                entry[PdfNames.N] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets the order of this attribute definition relative to other definitions in the same collection.
        /// </summary>
        public int Order {
            get {
                // A missing O entry reads as 0.
                return entry.GetKeyValueAsInt("/O", 0);
            }
            set {
                entry[PdfNames.O] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the attribute is initially visible in the document.
        /// </summary>
        public bool Visible {
            get {
                // A missing V or E entry reads as true.
                return entry.GetKeyValueAsBool("/V", true);
            }
            set {
                entry[PdfNames.V] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// Gets or sets value that indicates whether the attribute's data field can be directly edited by the user in the document.
        /// </summary>
        public bool Editable {
            get {
                return entry.GetKeyValueAsBool("/E", true);
            }
            set {
                entry[PdfNames.E] = new PdfCosBoolean(value);
            }
        }
        #endregion Properties
    }
}
