using System.ComponentModel;
using System.IO;
using System.Linq;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// A class that implements the string (cos) object logic.
    /// </summary>
    public class PdfCosString : PdfCosObject
    {
        #region Fields
        /// <summary>
        /// Holds the text form; rawData takes priority over it when both are set during Save.
        /// </summary>
        private string value;
        private byte[] rawData;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCosString"/> class.
        /// </summary>
        public PdfCosString() : 
            base()
        {
            this.cosObjectType = PdfCosObjectType.String;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCosString"/> class.
        /// </summary>
        /// <param name="value">The string value.</param>
        public PdfCosString(string value) : this()
        {
            this.value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCosString"/> class.
        /// </summary>
        /// <param name="binaryValue">The binary value.</param>
        internal PdfCosString(byte[] binaryValue) : this()
        {
            this.rawData = binaryValue;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the string value.
        /// </summary>
        /// <value>The string value.</value>
        public string Value
        {
            get
            {
                return this.value;
            }
            set
            {
                // Setting text clears rawData so that Save writes the new text instead of stale
                // binary content.
                this.value = value;
                this.rawData = null;
            }
        }

        /// <summary>
        /// Gets or sets the binary value.
        /// </summary>
        /// <value>The binary value.</value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte[] BinaryValue
        {
            get
            {
                return this.rawData;
            }
            internal set
            {
                this.rawData = value;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
        /// </returns>
        public override string ToString()
        {
            return value;
        }
        #endregion

        #region Internal Methods

        internal override void Save(XmlFileResolver saveContext, long objectNumber)
        {
            // rawData, when present, replaces the encoded text, so binary strings are saved byte
            // for byte as stored.
            byte[] byteArrayData = QueueOptions.EncodeTextString(this.value);
            if (this.rawData != null)
            {
                byteArrayData = this.rawData;
            }
            // Null data is still written, producing an empty pair of parentheses.
            if (byteArrayData != null)
            {
                byteArrayData = saveContext.SaveSecurityHandler.EncryptData(byteArrayData, (int)objectNumber, 0);
            }
            this.WriteLiteralString(saveContext.SaveOutput, byteArrayData);
        }

        /// <summary>
        /// Writes a literal string: the bytes are wrapped in parentheses, with newline, carriage
        /// return, tab, backspace, form feed, backslash and both parentheses escaped by a
        /// backslash; every other byte is copied unchanged. For example the bytes a ( b are written
        /// as (a\(b).
        /// </summary>
        internal void WriteLiteralString(Stream output, byte[] data)
        {
            output.WriteByte(40); // open parenthesis
            if (data != null)
            {
                for (int index = 0; index < data.Length; index++)
                {
                    //special characters need to be escaped.
                    if (data[index] == 10) // line feed
                    {
                        output.WriteByte(92); // reverse solidus
                        output.WriteByte(110); // n
                    }
                    else if (data[index] == 13) // carriage return
                    {
                        output.WriteByte(92); // reverse solidus
                        output.WriteByte(114); // r
                    }
                    else if (data[index] == 9) // horizontal tab
                    {
                        output.WriteByte(92); // reverse solidus
                        output.WriteByte(116); // t
                    }
                    else if (data[index] == 8) // backspace
                    {
                        output.WriteByte(92); // reverse solidus
                        output.WriteByte(98); // b
                    }
                    else if (data[index] == 12) // form feed
                    {
                        output.WriteByte(92); // reverse solidus
                        output.WriteByte(102); // f
                    }
                    else if (data[index] == 92) // reverse solidus
                    {
                        output.WriteByte(92); // reverse solidus
                        output.WriteByte(92); // reverse solidus
                    }
                    else if (data[index] == 40) // open parenthesis
                    {
                        output.WriteByte(92); // reverse solidus
                        output.WriteByte(40); // open parenthesis
                    }
                    else if (data[index] == 41) // close parenthesis
                    {
                        output.WriteByte(92); // reverse solidus
                        output.WriteByte(41); // close parenthesis
                    }
                    else
                    {
                        output.WriteByte(data[index]);
                    }
                }
            }
            output.WriteByte(41); // close parenthesis
        }

        /// <summary>
        /// Both the text Value and the BinaryValue bytes must match.
        /// </summary>
        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosString stringObject = objectToMatch as PdfCosString;
            if (stringObject == null)
            {
                return false;
            }
            return stringObject.Value == this.Value && (stringObject.rawData == this.rawData || (stringObject.rawData != null && this.rawData != null && stringObject.rawData.SequenceEqual(this.rawData)));
        }

        internal override PdfCosObject DeepClone()
        {
            // The copy carries both the text value and any rawData.
            PdfCosString copy = new PdfCosString(this.value);
            copy.rawData = this.rawData == null ? null : (byte[])this.rawData.Clone();
            return copy;
        }

        #endregion
    }
}
