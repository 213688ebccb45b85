namespace Mivoza.Pdf.Content
{
    using System;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.NetStandard;

    /// <summary>
    /// Class provides methods for writing, reading and removing Bates number.
    /// </summary>
    public class PdfBatesNumber
    {
        internal PdfBatesNumber()
        {
        }

        /// <summary>
        /// Writes Bates number onto the specified document pages according to specified appearance options.
        /// </summary>
        /// <param name="document">Document on which pages to write Bates numbers.</param>
        /// <param name="batesNumberProvider">Bates number provider for generating Bates numbers.</param>
        /// <param name="batesNumberAppearance">Appearance options for Bates numbers.</param>
        public static void WriteBatesNumber(PdfFixedDocument document, PdfBatesNumberProvider batesNumberProvider, PdfBatesNumberAppearance batesNumberAppearance)
        {
            // All three arguments are required; nothing is written to any page before these checks
            // pass.
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            if (batesNumberProvider == null)
            {
                throw new ArgumentNullException("batesNumberProvider");
            }

            if (batesNumberAppearance == null)
            {
                throw new ArgumentNullException("batesNumberAppearance");
            }

            // One properties dictionary is shared by all pages; Contents is overwritten per page,
            // so each page's marked content must be emitted before the next iteration changes it.
            PdfCosDictionary cosProperties = new PdfCosDictionary();
            cosProperties[PdfNames.Type] = PdfNames.Pagination;
            cosProperties[PdfNames.Subtype] = PdfNames.BatesN;

            // Document settings are fetched once and stored on every page.
            string docSettings = batesNumberProvider.GetSettingsXml();

            for (int offset = 0; offset < document.Pages.Count; offset++)
            {
                // Page indices passed to the provider are zero-based.
                string pageBatesNumber = batesNumberProvider.FormatBatesNumber(offset);

                PdfStringAppearanceOptions drawingOptions = new PdfStringAppearanceOptions(batesNumberAppearance.Font, null, batesNumberAppearance.Brush);
                PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();
                layoutOptions.X = batesNumberAppearance.Location.X;
                layoutOptions.Y = batesNumberAppearance.Location.Y;
                layoutOptions.HorizontalAlign = batesNumberAppearance.HorizontalAlign;
                layoutOptions.VerticalAlign = batesNumberAppearance.VerticalAlign;

                cosProperties[PdfNames.Contents] = new PdfCosString(pageBatesNumber);

                // Wrapping the text in an Artifact marked-content section with Subtype BatesN is
                // what lets the read and remove routines find it again. The section is kept in its
                // own graphics state, so once it is removed later drawing does not rely on a colour
                // set inside it.
                document.Pages[offset].Graphics.SaveGraphicsState();
                document.Pages[offset].Graphics.BeginMarkedContent("/Artifact", cosProperties);
                document.Pages[offset].Graphics.DrawString(pageBatesNumber, drawingOptions, layoutOptions);
                document.Pages[offset].Graphics.EndMarkedContent();
                document.Pages[offset].Graphics.RestoreGraphicsState();

                PdfCosDictionary pieceInfo = document.Pages[offset].CosDictionary[PdfNames.PieceInfo] as PdfCosDictionary;
                if (pieceInfo == null)
                {
                    pieceInfo = new PdfCosDictionary();
                    document.Pages[offset].CosDictionary[PdfNames.PieceInfo] = pieceInfo;
                }

                PdfCosDictionary batesInfo = new PdfCosDictionary();
                // Assigning a new entry replaces any earlier Bates record on the page, so writing
                // twice keeps one record but draws the number twice.
                pieceInfo["/MIVOZA.PDF:BatesNumber"] = batesInfo;
                batesInfo["/LastModified"] = new PdfCosString(QueueOptions.FormatPdfDate(DateTime.Now));
                // This Private value is the marker RemoveBatesPieceInfo looks for.
                batesInfo["/Private"] = new PdfCosName("/BatesN");
                batesInfo["/DocSettings"] = new PdfCosString(docSettings);
            }
        }

        /// <summary>
        /// Reads Bates number from the specified document page.
        /// </summary>
        /// <param name="page">Page from which to read Bates number.</param>
        /// <returns>Bates number that exists on the specified document page.</returns>
        public static string ReadBatesNumber(PdfPage page)
        {
            // Returns an empty string when the page has no content or no Bates marker. A single
            // content stream, as a page loaded without page graphics may have, is read as an
            // array of one.
            string batesNumber = "";
            PdfCosObject contents = page.ContentStreamContainer[PdfNames.Contents];
            PdfCosArray contentArray = contents is PdfCosStream ? new PdfCosArray(contents) : contents as PdfCosArray;
            if (contentArray != null)
            {
                DialogResolver parser = new DialogResolver();
                parser.Context = page.ContentStreamContainer;
                for (int offset = 0; offset < contentArray.Length; offset++)
                {
                    PdfCosStream item = contentArray[offset] as PdfCosStream;
                    if (item != null)
                    {
                        // Stream position is restored after parsing so later readers of the same
                        // stream are unaffected.
                        long position = item.InternalStream.Position;
                        parser.ParseContent(item.DecodedStream, false, false);
                        item.InternalStream.Position = position;
                    }
                }

                parser.HandleEndParsing();

                if (parser.BatesNumbers.Count > 0)
                {
                    // With several markers on a page, the last one found in parse order wins.
                    batesNumber = parser.BatesNumbers[parser.BatesNumbers.Count - 1];
                }
            }

            return batesNumber;
        }

        /// <summary>
        /// Removes Bates number from the specified document page.
        /// </summary>
        /// <param name="page">Page from which to remove Bates number.</param>
        public static void RemoveBatesNumber(PdfPage page)
        {
            RemoveBatesContent(page);
            RemoveBatesPieceInfo(page.CosDictionary);
        }

        /// <summary>
        /// Rewrites the content streams without the Bates sections. Consecutive streams for which
        /// IsGraphicsStream is false are concatenated and parsed together, so a marked section split
        /// across streams is removed as one; the run is then replaced by a single Flate-encoded
        /// stream. Other streams are rewritten in place.
        /// </summary>
        private static void RemoveBatesContent(PdfPage page)
        {
            // A single content stream, as a page loaded without page graphics may have, is first
            // put in an array that becomes the page's Contents.
            PdfCosObject contents = page.ContentStreamContainer[PdfNames.Contents];
            PdfCosArray contentArray = contents is PdfCosStream ? page.ContentsArray() : contents as PdfCosArray;
            if (contentArray != null)
            {
                DialogResolver parser = new DialogResolver();
                parser.Context = page.ContentStreamContainer;
                parser.RemoveMode = true;
                PdfBlockStream stream = new PdfBlockStream();

                int offset = 0;
                int units = -1;
                int minInd = 0;
                // A do-while reads index 0 before any bounds check, so an empty Contents array is
                // not guarded here.
                do
                {
                    PdfCosStream item = contentArray[offset] as PdfCosStream;
                    if (item != null)
                    {
                        if (!item.IsGraphicsStream)
                        {
                            if (units == -1)
                            {
                                units = offset;
                            }

                            item.DecodedStream.WriteTo(stream);
                            minInd++;
                        }
                        else if (stream.Position > 0)
                        {
                            stream.Position = 0;
                            parser.OutputStream = new PdfBlockStream();
                            parser.ParseContent(stream, true, true);
                            parser.OutputStream.Position = 0;
                            item = new PdfCosStream();
                            item[PdfNames.Filter] = PdfNames.FlateDecode;
                            item.InternalStream = PluginHelper.DeflateData(parser.OutputStream);
                            // Removes the buffered run at its start index, then inserts the merged
                            // stream there; offset goes back to that slot, so the stream that ended
                            // the run is parsed next.
                            for (; minInd > 0; minInd--)
                            {
                                contentArray.RemoveAt(units);
                            }

                            contentArray.Insert(units, item);
                            offset = units;
                            units = -1;
                            stream.SetLength(0);
                        }
                        else
                        {
                            parser.OutputStream = new PdfBlockStream();
                            parser.ParseContent(item.DecodedStream, true, true);
                            parser.OutputStream.Position = 0;
                            // Re-encodes only when the stream had a filter, so unfiltered streams
                            // stay unfiltered.
                            if (item[PdfNames.Filter] != null)
                            {
                                item.InternalStream = PluginHelper.DeflateData(parser.OutputStream);
                            }
                            else
                            {
                                // Left at its end after a line break, so drawing on the page
                                // graphics, whose stream this may be, goes on after the kept content.
                                item.InternalStream = parser.OutputStream;
                                item.InternalStream.Position = item.InternalStream.Length;
                                FileHelper.BatchBuildStream(item.InternalStream, "\n");
                            }
                        }
                    }

                    offset++;
                } while (offset < contentArray.Length);
                // A run that reaches the end of Contents, as on a page loaded without page
                // graphics, has no graphics stream after it and is merged here.
                if (stream.Position > 0)
                {
                    stream.Position = 0;
                    parser.OutputStream = new PdfBlockStream();
                    parser.ParseContent(stream, true, true);
                    parser.OutputStream.Position = 0;
                    PdfCosStream item = new PdfCosStream();
                    item[PdfNames.Filter] = PdfNames.FlateDecode;
                    item.InternalStream = PluginHelper.DeflateData(parser.OutputStream);
                    for (; minInd > 0; minInd--)
                    {
                        contentArray.RemoveAt(units);
                    }

                    contentArray.Insert(units, item);
                }
            }
        }

        /// <summary>
        /// Clears Bates PieceInfo entries on the dictionary and recurses into Form XObjects in its
        /// resources, since nested forms can carry their own records.
        /// </summary>
        private static void RemoveBatesPieceInfo(PdfCosDictionary dictionary)
        {
            PdfCosDictionary pieceInfo = dictionary[PdfNames.PieceInfo] as PdfCosDictionary;
            if (pieceInfo != null)
            {
                foreach (string propertyName in pieceInfo.Keys)
                {
                    PdfCosDictionary subDictionary = pieceInfo[propertyName] as PdfCosDictionary;
                    if (subDictionary != null)
                    {
                        // Entries are matched by the Private marker rather than by key, so records
                        // under any key name are removed.
                        if (subDictionary.GetKeyValueAsString("/Private", "") == "/BatesN")
                        {
                            pieceInfo[propertyName] = null;
                        }
                    }
                }
            }

            PdfCosDictionary resources = dictionary[PdfNames.Resources] as PdfCosDictionary;
            if (resources != null)
            {
                PdfCosDictionary subDictionary = resources[PdfNames.XObject] as PdfCosDictionary;
                if (subDictionary != null)
                {
                    foreach (string propertyName in subDictionary.Keys)
                    {
                        PdfCosDictionary xObject = subDictionary[propertyName] as PdfCosDictionary;
                        if (xObject != null)
                        {
                            if (xObject.GetKeyValueAsString("/Subtype", "") == "/Form")
                            {
                                RemoveBatesPieceInfo(xObject);
                            }
                        }
                    }
                }
            }
        }
    }
}
