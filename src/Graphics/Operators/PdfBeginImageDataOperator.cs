/*
 * Holds an inline image as a parameter dictionary plus raw bytes and writes it into a content
 * stream as a BI, ID, EI block. Each dictionary entry goes on its own line as the key, a space,
 * then the value. Values that are dictionary containers are written as indirect references built
 * from their assigned number, and all other values serialize themselves through one resolver bound
 * to the same stream. Nothing at all is written while no dictionary is set.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents PDF Begin Image Data Operator.
    /// </summary>
    public class PdfBeginImageDataOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Null after the parameterless constructor; while it stays null, WriteOperatorTo writes
        /// nothing, not even the BI marker.
        /// </summary>
        PdfCosDictionary _cosDictionary;
        /// <summary>
        /// Written byte for byte, over its whole length, between the ID and EI markers.
        /// </summary>
        byte[] _image;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PdfBeginImageDataOperator()
            : base(PdfContentStreamOperatorType.BeginImageData)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PdfBeginImageDataOperator(PdfCosDictionary imageDictionary, byte[] imageData)
            : base(PdfContentStreamOperatorType.BeginImageData)
        {
            _cosDictionary = imageDictionary;
            _image = imageData;
        }

        /// <summary>
        /// Gets or sets image dictionary for current image.
        /// </summary>
        public PdfCosDictionary ImageDictionary 
        {
            get { return _cosDictionary; }
            set 
            {
                // Only this setter rejects null; both constructors accept whatever dictionary they
                // are given.
                if (value == null)
                {
                    throw new ArgumentNullException("ImageDictionary");
                }
                _cosDictionary = value; 
            }
        }

        /// <summary>
        /// Gets or sets the image data for current image.
        /// </summary>
        public byte[] ImageData 
        {
            get { return _image; }
            set { _image = value; } 
        }

        /// <summary>
        /// This override does not call the base writer, because the BI, ID and EI markers written
        /// here form the whole operator.
        /// </summary>
        internal override void WriteOperatorTo(Stream contentStream)
        {
            if (_cosDictionary != null)
            {
                FileHelper.BatchBuildStream(contentStream, "BI\n");

                // One resolver is created per write and shared by every value that is not written
                // as a reference, so that value output lands in contentStream in entry order.
                var fileResolver = new XmlFileResolver(0, contentStream, new ContextProvider(), false);

                foreach (var parameter in _cosDictionary.BackingDictionary)
                {
                    FileHelper.BatchBuildStream(contentStream, parameter.Key.Value);
                    // 0x20 is a space separating the key from its value.
                    contentStream.WriteByte(0x20);

                    // A container value is written as a reference to its object instead of being
                    // inlined into the image dictionary.
                    var indirectReference = parameter.Value as PdfCosDictionaryContainer;
                    if (indirectReference != null)
                    {
                        // The container's assigned number comes first, followed by the text "0 R",
                        // so generation 0 is always used.
                        FileHelper.WriteIntegers(contentStream, new long[] { indirectReference.AssignedNumber });
                        FileHelper.BatchBuildStream(contentStream, "0 R");
                    }
                    else
                    {
                        parameter.Value.Save(fileResolver, 0);
                    }
                    // 0x0A is a newline, ending each entry line before the next key.
                    contentStream.WriteByte(0x0A);
                }
                FileHelper.BatchBuildStream(contentStream, "ID\n");

                contentStream.Write(_image, 0, _image.Length);

                // The newline keeps the last data byte apart from the EI marker.
                contentStream.WriteByte(0x0A);
                FileHelper.BatchBuildStream(contentStream, "EI\n");
            }
        }
    }
}
