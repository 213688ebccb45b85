using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Transforms;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Represents content extractor that extracts content from specified page.
	/// </summary>
	public class PdfContentExtractor
	{
		PdfPage m_page;

		PdfEncodingCollection m_encodings;

		/// <summary>
		/// A baseline shift above this fraction of the font size starts a new line. At a size of 10
		/// that is 3 units.
		/// </summary>
		double m_spaceLineRatio = 0.3;
		/// <summary>
		/// A horizontal gap above this fraction of the font size inserts a space. At a size of 10
		/// that is 1.28 units.
		/// </summary>
		double m_spaceWordRatio = 0.128;

		/// <summary>
		/// Initializes new instance of content extraction class.
		/// </summary>
		/// <param name="page">The <see cref="PdfPage"/> that will be parsed.</param>
		public PdfContentExtractor(PdfPage page)
		{
			this.m_page = page;

			m_encodings = new PdfEncodingCollection();
		}

		/// <summary>
		/// Gets current user filled Encoding collection.
		/// </summary>
		public PdfEncodingCollection Encodings
		{
			get
			{
				return m_encodings;
			}
		}

		// A single content stream is taken as an array of one.
		private PdfCosArray ContentStreams()
		{
			PdfCosObject contents = m_page.ContentStreamContainer[PdfNames.Contents];
			return contents is PdfCosStream ? new PdfCosArray(contents) : contents as PdfCosArray;
		}

		/// <summary>
		/// Parses all page content streams.
		/// </summary>
		internal void ParseContent()
		{
			// A Contents array or single stream is parsed. Each stream is parsed in turn, and
			// end-of-parse handling runs once after the last one.
			PdfCosArray contentStreams = ContentStreams();

			if (contentStreams != null)
			{
				PdfContentParser parser = new PdfContentParser();

				for (int i = 0; i < contentStreams.Length; ++i)
				{
					PdfCosStream contentStream = contentStreams[i] as PdfCosStream;

					if (contentStream != null)
					{
						parser.ParseContent(contentStream.DecodedStream, false, false);
                    }
				}

				parser.HandleEndParsing();
			}
		}

		/// <summary>
		/// Extracts all page visual objects.
		/// </summary>
		/// <param name="includeImageData">True to include actual visual object data, otherwise false to extract only objects information.</param>
		/// <returns>A <see cref="PdfVisualObjectCollection"/> containing the visual objects found within page content streams.</returns>
		public PdfVisualObjectCollection ExtractVisualObjects(bool includeImageData)
		{
            return ExtractVisualObjects(includeImageData, false);
        }

        /// <summary>
		/// Extracts all page visual objects.
		/// </summary>
		/// <param name="includeImageData">True to include actual visual object data, otherwise false.</param>
		/// <param name="keepGraphicContainers">True to return visual objects within corresponding containers which are Form XObjects in the case of PDF content flow, otherwise false to flatten residing visual objects list.</param>
		/// <returns>A <see cref="PdfVisualObjectCollection"/> containing the visual objects found within page content streams.</returns>
		public PdfVisualObjectCollection ExtractVisualObjects(bool includeImageData, bool keepGraphicContainers)
		{
            return ExtractVisualObjects(includeImageData, keepGraphicContainers, new PdfContentExtractionContext());
		}

        /// <summary>
		/// Extracts all page visual objects.
		/// </summary>
		/// <param name="includeImageData">True to include actual visual object data, otherwise false.</param>
		/// <param name="keepGraphicContainers">True to return visual objects within corresponding containers which are Form XObjects in the case of PDF content flow, otherwise false to flatten residing visual objects list.</param>
        /// <param name="context">Context that will be used by interpreter to extract the objects.</param>
		/// <returns>A <see cref="PdfVisualObjectCollection"/> containing the visual objects found within page content streams.</returns>
		public PdfVisualObjectCollection ExtractVisualObjects(bool includeImageData, bool keepGraphicContainers, PdfContentExtractionContext context)
        {
            // The context cannot be null. The overloads without a context pass a new one.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

		    // An empty collection is returned when the page's Contents entry is neither an array nor a stream.
		    PdfVisualObjectCollection retValue = new PdfVisualObjectCollection(new List<PdfVisualObject>());

            PdfCosArray contentStreams = ContentStreams();

            if (contentStreams != null)
            {
                // Extraction settings go through the context's VisualObjectContext: the page dictionary,
                // encodings, the image-data flag and the container flag.
                StreamCollection hnp = new StreamCollection(m_page, -1);

                context.VisualObjectContext.CurrentResources = m_page.ContentStreamContainer;

                context.VisualObjectContext.FontEncodings = m_encodings;

                context.VisualObjectContext.InsertContext = includeImageData;

                context.VisualObjectContext.TestFile = keepGraphicContainers;

                hnp.Context = context.VisualObjectContext;

                //takes slightly more memory but gives more performance
                PdfBlockStream sliced = new PdfBlockStream();

                for (int i = 0; i < contentStreams.Length; ++i)
                {
                    PdfCosStream sc = contentStreams[i] as PdfCosStream;

                    if (sc != null)
                    {
                        //save stream position and work with reset value
                        long oldStreamPosition = sc.InternalStream.Position;
                        sc.DecodedStream.WriteTo(sliced);
                        sc.InternalStream.Position = oldStreamPosition;
                        // A line feed after each stream keeps an operator or operand at the end of
                        // one stream from running into the first token of the next stream in the
                        // joined buffer.
                        sliced.WriteByte(10);
					}
                }

                // Rewinds the joined buffer so parsing starts at its first byte.
                sliced.Position = 0;
                hnp.ParseContent(sliced, true, true);
                TransformToPageSpace(hnp.ExitWindow);
                retValue = new PdfVisualObjectCollection(hnp.ExitWindow);
            }

		    return retValue;
        }

        /// <summary>
        /// Transforms the coordinates of the extracted visual objects into page space.
        /// </summary>
        /// <param name="objects">Visual objects to transform.</param>
        private void TransformToPageSpace(IList<PdfVisualObject> objects)
        {
            for (int i = 0; i < objects.Count; ++i)
            {
                if (objects[i].Type == PdfVisualObjectType.Image)
                {
                    PdfImageVisualObject imageVisualObject = objects[i] as PdfImageVisualObject;

                    for (int j = 0; j < imageVisualObject.Image.ImageCorners.Length; ++j)
                    {
                        imageVisualObject.Image.ImageCorners[j] = AssemblyOptions.PageToVisualPoint(imageVisualObject.Image.ImageCorners[j], m_page);
                    }
                }
                else if (objects[i].Type == PdfVisualObjectType.FormXObject)
                {
                    PdfFormXObjectVisualObject formXObject = objects[i] as PdfFormXObjectVisualObject;

                    for (int j = 0; j < formXObject.FormXObjectCorners.Length; ++j)
                    {
                        formXObject.FormXObjectCorners[j] = AssemblyOptions.PageToVisualPoint(formXObject.FormXObjectCorners[j], m_page);
                    }

                    // Form XObjects can nest, so their child objects are transformed by recursion
                    // at every depth.
                    this.TransformToPageSpace(formXObject.VisualObjects);
                }
                else if (objects[i].Type == PdfVisualObjectType.Text)
                {
                    PdfTextVisualObject textVisualObject = objects[i] as PdfTextVisualObject;
                    PdfTextFragment fragment = textVisualObject.TextFragment;

                    for (int j = 0; j < fragment.Glyphs.Count; ++j)
                    {
                        PdfTextGlyph glyph = fragment.Glyphs[j];
                        for (int k = 0; k < glyph.GlyphCorners.Length; ++k)
                        {
                            glyph.GlyphCorners[k] = AssemblyOptions.PageToVisualPoint(glyph.GlyphCorners[k], m_page);
                        }
                    }

                    // The fragment box is rebuilt from its transformed glyphs. Corners 0 and 3
                    // come from the first glyph and corners 1 and 2 from the last. An empty
                    // fragment keeps its corners as they are.
                    if (fragment.Glyphs.Count > 0)
                    {
                        fragment.FragmentCorners[0] = fragment.Glyphs[0].GlyphCorners[0];
                        fragment.FragmentCorners[1] = fragment.Glyphs[fragment.Glyphs.Count - 1].GlyphCorners[1];
                        fragment.FragmentCorners[2] = fragment.Glyphs[fragment.Glyphs.Count - 1].GlyphCorners[2];
                        fragment.FragmentCorners[3] = fragment.Glyphs[0].GlyphCorners[3];
                    }
                }
                else if (objects[i].Type == PdfVisualObjectType.Path)
                {
                    PdfPathVisualObject pathvo = objects[i] as PdfPathVisualObject;

                    for (int j = 0; j < pathvo.PathItems.Count; ++j)
                    {
                        // Path items may have no points, and these are skipped.
                        if (pathvo.PathItems[j].Points != null)
                        {
                            for (int k = 0; k < pathvo.PathItems[j].Points.Length; ++k)
                            {
                                pathvo.PathItems[j].Points[k] = AssemblyOptions.PageToVisualPoint(pathvo.PathItems[j].Points[k], m_page);
                            }
                        }

                        // After the transform, the two rectangle points may no longer be
                        // lower-left and upper-right, for example on rotated pages. They are
                        // reordered as min and max X and Y so that point 0 is lower-left and point
                        // 1 is upper-right.
                        if (pathvo.PathItems[j].Type == PdfPathItemType.Rectangle)
                        {
                            PdfPoint llp = new PdfPoint(Math.Min(pathvo.PathItems[j].Points[0].X, pathvo.PathItems[j].Points[1].X), Math.Min(pathvo.PathItems[j].Points[0].Y, pathvo.PathItems[j].Points[1].Y));
                            PdfPoint urp = new PdfPoint(Math.Max(pathvo.PathItems[j].Points[0].X, pathvo.PathItems[j].Points[1].X), Math.Max(pathvo.PathItems[j].Points[0].Y, pathvo.PathItems[j].Points[1].Y));

                            pathvo.PathItems[j].Points[0] = llp;
                            pathvo.PathItems[j].Points[1] = urp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Extracts all images that reside on page.
        /// </summary>
        /// <param name="includeImageData">True to include actual images data, otherwise false to extract only images properties.</param>
        /// <returns>A <see cref="PdfVisualImageCollection"/> containing the images found within page content streams.</returns>
        /// <remarks>Only content streams are parsed. Images that reside as stream annotations are not parsed.</remarks>
        public PdfVisualImageCollection ExtractImages(bool includeImageData)
		{
			PdfVisualImageCollection retValue = new PdfVisualImageCollection(new List<PdfVisualImage>());

			PdfCosArray contentStreams = ContentStreams();

			if (contentStreams != null)
			{
				OutlineOptions hnp = new OutlineOptions();

				hnp.DeleteActivity = includeImageData;

				hnp.Context = m_page.ContentStreamContainer;

				for (int i = 0; i < contentStreams.Length; ++i)
				{
					PdfCosStream sc = contentStreams[i] as PdfCosStream;

					if (sc != null)
					{
						//save stream position and work with reset value
						long oldStreamPosition = sc.InternalStream.Position;
						hnp.ParseContent(sc.DecodedStream, false, false);
						sc.InternalStream.Position = oldStreamPosition;
                    }
				}

				hnp.HandleEndParsing();

				// Image corners are converted into page space with the page, in the same way as
				// for visual objects.
				for (int i=0; i<hnp.ReduceNode.Count; ++i)
				{
					for (int j = 0; j < hnp.ReduceNode[i].ImageCorners.Length; ++j)
					{
						hnp.ReduceNode[i].ImageCorners[j] = AssemblyOptions.PageToVisualPoint(hnp.ReduceNode[i].ImageCorners[j], m_page);
					}
				}

				retValue = new PdfVisualImageCollection(hnp.ReduceNode);
			}

			return retValue;
		}

		/// <summary>
		/// Extracts optional content group by name from optional content section within sertain page. 
		/// </summary>
		/// <param name="ocgName">Name that identifies optional content group.</param>
		/// <returns>A <see cref="PdfPageOptionalContent"/> that represents extracted optional content group.</returns>
		/// <remarks>Only content streams are parsed. Images that reside as stream annotations are not parsed.</remarks>
		public PdfPageOptionalContent ExtractOptionalContentGroup(string ocgName)
		{
			// The result stays null when the page has no Contents array or stream or when nothing was
			// collected for the group.
			PdfPageOptionalContent retValue = null;

			PdfCosArray contentStreams = ContentStreams();

			if (contentStreams != null)
			{
				PackageService hnp = new PackageService();

				hnp.SortConfig = ocgName;

				hnp.Context = m_page.ContentStreamContainer;

				for (int i = 0; i < contentStreams.Length; ++i)
				{
					PdfCosStream sc = contentStreams[i] as PdfCosStream;

					if (sc != null)
					{
						//save stream position and work with reset value
						long oldStreamPosition = sc.InternalStream.Position;
						hnp.ParseContent(sc.DecodedStream, false, false);
						sc.InternalStream.Position = oldStreamPosition;
                    }
				}

				hnp.HandleEndParsing();

				// An optional content page is built only when the parser wrote some content for
				// the named group.
				if (hnp.SaveTreeNode.Length > 0)
				{
					// Rewinds the collected content before it is passed on to build the stream
					// data.
					hnp.SaveTreeNode.Position = 0;
					PdfCosStream stream = new PdfCosStream();
					stream.InternalStream = PluginHelper.DeflateData(hnp.SaveTreeNode);
					// Marks the new stream as Flate-encoded, so readers decode its data with
					// FlateDecode.
					stream[PdfNames.Filter] = PdfNames.FlateDecode;

					PdfCosDictionary ocStreamDict = new PdfCosDictionary();

					ocStreamDict[PdfNames.Contents] = stream;
					ocStreamDict[PdfNames.Resources] = hnp.CloneReference;
					// The page boxes and rotation are copied over, so the extracted group keeps
					// the page's geometry.
					ocStreamDict[PdfNames.MediaBox] = m_page.ContentStreamContainer[PdfNames.MediaBox];
					ocStreamDict[PdfNames.CropBox] = m_page.ContentStreamContainer[PdfNames.CropBox];
					ocStreamDict[PdfNames.Rotate] = m_page.ContentStreamContainer[PdfNames.Rotate];

					retValue = new PdfPageOptionalContent(ocStreamDict);
				}
			}

			return retValue;
		}

		/// <summary>
		/// Extracts all page text fragments.
		/// </summary>
		/// <returns>A <see cref="PdfTextFragmentCollection"/> containing the text fragments found within page content streams.</returns>
		public PdfTextFragmentCollection ExtractTextFragments()
		{
            // A new context is created for each call, so calls do not share state.
            return ExtractTextFragments(new PdfContentExtractionContext());
        }

        /// <summary>
		/// Extracts all page text fragments.
		/// </summary>
		/// <param name="context">Context that will be used by interpreter to extract the objects.</param>
        /// <returns>A <see cref="PdfTextFragmentCollection"/> containing the text fragments found within page content streams.</returns>
        public PdfTextFragmentCollection ExtractTextFragments(PdfContentExtractionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // GroupFactory is the parser type used for text fragments.
            return ParseTextFragments<GroupFactory>(context);
        }

        /// <summary>
        /// Extracts the page text fragments using the given parser type.
        /// </summary>
        /// <param name="context">Context that will be used by interpreter to extract the objects.</param>
        /// <returns>A <see cref="PdfTextFragmentCollection"/> containing the text fragments found within page content streams.</returns>
        private PdfTextFragmentCollection ParseTextFragments<TParser>(PdfContentExtractionContext context)
            where TParser : new()
        {
            PdfTextFragmentCollection retValue = new PdfTextFragmentCollection(new List<PdfTextFragment>());

            PdfCosArray contentStreams = ContentStreams();

            if (contentStreams != null)
            {
                if (context.TextContext.ExtractionOptions != null)
                {
                    if (context.TextContext.ExtractionOptions.VisualExtractionBounds != null)
                    {
                        // The visual bounds are converted with the page before parsing, so the
                        // parser receives the region in the coordinates it works in.
                        context.TextContext.ExtractionOptions.ExtractionBounds = AssemblyOptions.VisualToPageRectangle(context.TextContext.ExtractionOptions.VisualExtractionBounds, m_page);
                    }
                }

                TParser hnp = new TParser();

                context.TextContext.CurrentResources = m_page.ContentStreamContainer;
                context.TextContext.FontEncodings = m_encodings;

                (hnp as PdfContentParser).Context = context.TextContext;

                //to takes slightly more memory but gives more performance
                PdfBlockStream sliced = new PdfBlockStream();

                for (int i = 0; i < contentStreams.Length; ++i)
                {
                    PdfCosStream sc = contentStreams[i] as PdfCosStream;

                    if (sc != null)
                    {
                        //save stream position and work with reset value
                        long oldStreamPosition = sc.InternalStream.Position;
                        // Every content stream is copied into one buffer so the parser sees the
                        // page as a single continuous stream.
                        sc.DecodedStream.WriteTo(sliced);
                        sc.InternalStream.Position = oldStreamPosition;

						// A line feed separates the streams so tokens cannot merge across a stream
						// boundary.
						sliced.WriteByte(10);
					}
				}

                // Rewinds the joined buffer before parsing.
                sliced.Position = 0;
                (hnp as PdfContentParser).ParseContent(sliced, true, true);

                if (context.TextContext.ExtractionOptions != null)
                {
                    if (context.TextContext.ExtractionOptions.VisualExtractionBounds != null)
                    {
                        // Walks backwards so RemoveAt does not shift items that are still to be
                        // checked. Fragments left with no glyphs after bounds filtering are
                        // dropped.
                        for (int i = (hnp as StoreResolver).CleanVector.Count - 1; i >= 0; i--)
                        {
                            if ((hnp as StoreResolver).CleanVector[i].Glyphs.Count == 0)
                            {
                                //count == 0, so remove from the list
                                (hnp as StoreResolver).CleanVector.RemoveAt(i);
                            }
                        }
                    }
                }

                retValue = new PdfTextFragmentCollection((hnp as StoreResolver).CleanVector);

                //Calculate appropriate CTM that transforms page space coordinates into special coordinate system in case of rotated pages.
                PdfStandardRectangle bb = m_page.CropBox;

                // Uses the crop box when there is one, otherwise the media box. Together with the
                // page rotation, this box is passed to the glyph transform.
                if (bb == null)
                {
                    bb = m_page.MediaBox;
                }

                int rotationAngle = m_page.Rotation;

                double x1 = bb.LLX;
                double y1 = bb.LLY;
                double x2 = bb.URX;
                double y2 = bb.URY;

                for (int i = 0; i < retValue.Count; ++i)
                {
                    PdfTextFragment fragment = retValue[i];

                    for (int j = 0; j < fragment.Glyphs.Count; ++j)
                    {
                        {
                            PdfTextGlyph glyph = fragment.Glyphs[j];
                            for (int k = 0; k < glyph.GlyphCorners.Length; ++k)
                            {
                                // The return value is not assigned, so this call has an effect
                                // only through the point it is passed.
                                AssemblyOptions.PageToVisualPoint(glyph.GlyphCorners[k], x1, y1, x2, y2, rotationAngle);
                            }
                        }
                    }

                    fragment.UpdateCorners();
                }
            }

            return retValue;
        }

        /// <summary>
        /// Extracts all page text.
        /// </summary>
        /// <returns>A <see cref="string"/> containing the text fragments found within page content streams.</returns>
        public string ExtractText()
		{
            return ExtractText(new PdfContentExtractionContext());
        }

        /// <summary>
		/// Extracts all page text.
		/// </summary>
		/// <param name="context">Context that will be used by interpreter to extract the objects.</param>
        /// <returns>A <see cref="string"/> containing the text fragments found within page content streams.</returns>
        public string ExtractText(PdfContentExtractionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            StringBuilder retValue = new StringBuilder();

            // StoreResolver is used here as the parser, and its fragments are joined using the
            // line and word spacing rules.
            PdfTextFragmentCollection fragments = ParseTextFragments<StoreResolver>(context);

            for (int i = 0; i < fragments.Count; ++i)
            {
                if (i > 0)
                {
                    // Compares the lower-left Y of the previous and current fragments. A
                    // difference over 0.3 × size emits CRLF.
                    if (Math.Abs(fragments[i - 1].FragmentCorners[0].Y - fragments[i].FragmentCorners[0].Y) > (fragments[i].TransformedFontSize * m_spaceLineRatio))
                    {
                        retValue.Append("\r\n");
                    }
                    else if (Math.Abs(fragments[i].FragmentCorners[0].X - fragments[i - 1].FragmentCorners[2].X) > (fragments[i].TransformedFontSize * m_spaceWordRatio))
                    {
                        if (fragments[i].Text.Length == 0 || fragments[i].Text[0] != ' ')
                        {
                            retValue.Append(" ");
                        }
                    }
                }
                retValue.Append(fragments[i].Text);
            }

            return retValue.ToString();
        }

        /// <summary>
        /// Extracts all words found on page.
        /// </summary>
        /// <returns>A <see cref="PdfTextWordCollection"/> containing the words found within page content streams.</returns>
        /// <remarks>Words should not contain whitespaces according PDF text extraction algorithm.</remarks>
        public PdfTextWordCollection ExtractWords()
		{
            return ExtractWords(new PdfContentExtractionContext());
        }

        /// <summary>
        /// Extracts all words found on page.
        /// </summary>
		/// <param name="context">Context that will be used by interpreter to extract the objects.</param>
        /// <returns>A <see cref="PdfTextWordCollection"/> containing the words found within page content streams.</returns>
        /// <remarks>Words should not contain whitespaces according PDF text extraction algorithm.</remarks>
        public PdfTextWordCollection ExtractWords(PdfContentExtractionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // The text options are cleared for the inner search, so every word on the page is
            // found. The bounds filter is applied to the words below, and the caller's options are
            // put back afterwards.
            PdfTextExtractionOptions oldextractionOptions = context.TextExtractionOptions;

            context.TextExtractionOptions = null;
            // Matches runs of non-whitespace characters that begin and end at a word boundary. A
            // token made only of punctuation yields no word.
            PdfTextSearchResultCollection searchResults = SearchText(@"(\b[^\s]+\b)", PdfTextSearchOptions.RegExSearch, context);
            context.TextExtractionOptions = oldextractionOptions;

            List<PdfTextWord> words = new List<PdfTextWord>();
            for (int i = 0; i < searchResults.Count; ++i)
            {
                PdfTextWord word = new PdfTextWord(searchResults[i].Text);
                word.TextFragments = searchResults[i].TextFragments;
                words.Add(word);
            }

            if (context.TextExtractionOptions != null)
            {
                if (context.TextExtractionOptions.VisualExtractionBounds != null)
                {
                    PdfVisualRectangle vr = context.TextExtractionOptions.VisualExtractionBounds;

                    int p = 0;
                    // Walks backwards so that RemoveAt does not skip words.
                    for (int i=words.Count-1; i>=0; i--)
                    {
                        p = 0;
                        for (int j=0; j < words[i].WordCorners.Length; ++j)
                        {

                            if (vr.IsPointInRectangle(words[i].WordCorners[j]))
                            {
                                p++;
                                if (context.TextExtractionOptions.IncludePartialMatches)
                                {
                                    break;
                                }
                            }

                        }
                        // With partial matches enabled, a word is kept when any corner lies inside
                        // the bounds. Otherwise all four corners must lie inside, and p != 4
                        // removes it.
                        if (p > 0 && context.TextExtractionOptions.IncludePartialMatches) { continue; }

                        if (p != 4) words.RemoveAt(i);
                    }
                }
            }

            return new PdfTextWordCollection(words);
        }


        /// <summary>
        /// Extracts the content stream operators of the page.
        /// </summary>
        /// <returns>A <see cref="PdfContentStreamOperatorCollection"/> containing the operators found within page content streams.</returns>
        public PdfContentStreamOperatorCollection ExtractContentStreamOperators()
        {
            FormXObjectOperatorCollector sde = new FormXObjectOperatorCollector();

            PdfPageTransformer ptran = new PdfPageTransformer(m_page);

            // The page transformer drives the operator collector over the page content, and the
            // collected operators are returned.
            ptran.ApplyTransform(sde);

            return sde.Operators;
        }

        /// <summary>
        /// Looks for the text in the text extracted from the page.
        /// </summary>
        /// <param name="text">Text to search.</param>
        /// <returns>Search results if succeeded, otherwise null.</returns>
        public PdfTextSearchResultCollection SearchText(string text)
		{
			// The single-argument overload searches without regard to case.
			return SearchText(text, PdfTextSearchOptions.CaseInsensitiveSearch);
		}

        /// <summary>
        /// Looks for the text in the text extracted from the page.
        /// </summary>
        /// <param name="text">Text to search.</param>
        /// <param name="searchOptions">Search options <see cref="PdfTextSearchOptions"/>.</param>
        /// <returns>Search results if succeeded, otherwise null.</returns>
        public PdfTextSearchResultCollection SearchText(string text, PdfTextSearchOptions searchOptions)
		{
            return SearchText(text, searchOptions, new PdfContentExtractionContext());
		}

        /// <summary>
		/// Looks for the text in the text extracted from the page.
		/// </summary>
		/// <param name="text">Text to search.</param>
		/// <param name="searchOptions">Search options <see cref="PdfTextSearchOptions"/>.</param>
		/// <param name="context">Context that will be used by interpreter to extract the objects.</param>
        /// <returns>Search results if succeeded, otherwise null.</returns>
        public PdfTextSearchResultCollection SearchText(string text, PdfTextSearchOptions searchOptions, PdfContentExtractionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            var retVal = new List<PdfTextSearchResult>();

            StringBuilder sb = new StringBuilder();

            // Fragments are extracted through the same context, so its extraction options limit
            // what can be matched.
            PdfTextFragmentCollection fragments = ExtractTextFragments(context);

            //custom made array for len fragments.
            int[] startIndices = new int[fragments.Count + 1];

            int cindex = 0;
            for (cindex = 0; cindex < fragments.Count; ++cindex)
            {
                if (cindex > 0)
                {
                    // A baseline jump larger than 0.3 × the font size counts as a new line. It
                    // becomes a single space unless IgnoreNewLineSpace is set, so words on
                    // adjacent lines do not run together in the searched text.
                    if (Math.Abs(fragments[cindex - 1].FragmentCorners[0].Y - fragments[cindex].FragmentCorners[0].Y) > (fragments[cindex].TransformedFontSize * m_spaceLineRatio))
                    {
                        if ((searchOptions & PdfTextSearchOptions.IgnoreNewLineSpace) == 0)
                        {
                            sb.Append(" ");
                        }
                    }
                    else if (Math.Abs(fragments[cindex].FragmentCorners[0].X - fragments[cindex - 1].FragmentCorners[2].X) > (fragments[cindex].TransformedFontSize * m_spaceWordRatio))
                    {
                        if (fragments[cindex].Text.Length == 0 || fragments[cindex].Text[0] != ' ')
                        {
                            sb.Append(" ");
                        }
                    }
                }

                // Recorded after any separator space is appended, so the offset points at the
                // fragment's first character and not at the space.
                startIndices[cindex] = sb.Length;
                sb.Append(fragments[cindex].Text);
            }

            // Sentinel end index for the lookup loop below. Every match index is smaller than it,
            // so the scan stops after the last real fragment instead of running past the array.
            startIndices[cindex] = 999999999;
            string textList = sb.ToString();

            var keywords = new List<string>();
            var keywordStartIndices = new List<int>();

            FindAllMatches(textList, text, searchOptions, keywords, keywordStartIndices);

            int startIndex = 0;

            string currentKeyword = "";

            for (int i = 0; i < keywords.Count; ++i)
            {
                startIndex = keywordStartIndices[i];
                text = keywords[i];

                // Lowercased so it can be compared with the lowercased glyph texts below.
                currentKeyword = text.ToLower();

                cindex = 0;
                // Finds the first fragment whose start index is greater than the match start.
                // startIndices[0] is always 0, so cindex ends at 1 or more and the fragment that
                // holds the match is cindex - 1. For example, with starts {0, 6, 12, sentinel}, a
                // match at 8 stops at cindex 2 and lands in fragment 1.
                while (startIndex >= startIndices[cindex])
                {
                    cindex++;
                }

                int fragmentIndex = cindex - 1;

                // Character offset of the match inside its fragment's Text. A match at 8 in a
                // fragment that starts at 6 gives offset 2.
                int curLetterIndex = startIndex - startIndices[fragmentIndex];
                int fragment_start_index = 0;

                // When glyphs and characters are not one to one, for example when one glyph yields
                // several characters, the character offset cannot index Glyphs directly. Glyph
                // texts are added up until their total length reaches the offset, and the glyph
                // reached becomes the first glyph of the match.
                if (fragments[fragmentIndex].Glyphs.Count != fragments[fragmentIndex].Text.Length && curLetterIndex > 0)
                {
                    StringBuilder tt = new StringBuilder();
                    PdfTextGlyphCollection glyph = fragments[fragmentIndex].Glyphs;
                    fragment_start_index = 0;
                    while (fragment_start_index < glyph.Count)
                    {
                        if (curLetterIndex <= tt.Length)
                            break;
                        tt.Append(glyph[fragment_start_index].Text);
                        fragment_start_index++;
                    }
                }
                else
                {
                    fragment_start_index = curLetterIndex;
                }

                int onceStartIndex = fragment_start_index;
                int stringIndex = 0;

                List<PdfTextFragment> newFragments = new List<PdfTextFragment>();

                string a;
                // Consumes the match glyph by glyph. Each step moves stringIndex past the place
                // where the glyph's text occurs in the keyword, so glyphs with multi-character
                // text move it further.
                while (stringIndex < text.Length)
                {
                    a = fragments[fragmentIndex].Glyphs[fragment_start_index].Text.ToLower();
                    // The search in the keyword starts at stringIndex, so each glyph's text is
                    // matched after the previous one.
                    stringIndex = currentKeyword.IndexOf(a, stringIndex, StringComparison.OrdinalIgnoreCase) + a.Length;
                    fragment_start_index++;
                    // The match runs past the end of this fragment. The glyphs taken so far are
                    // cut off as one piece, and the search goes on from glyph 0 of the next
                    // fragment. This is how a single result can hold several fragments.
                    if (fragment_start_index >= fragments[fragmentIndex].Glyphs.Count)
                    {
                        // SubFragment(start, count) takes the matched glyph range from the
                        // fragment.
                        PdfTextFragment tmp = fragments[fragmentIndex].SubFragment(onceStartIndex, fragment_start_index - onceStartIndex);
                        newFragments.Add(tmp);
                        fragmentIndex++;
                        onceStartIndex = 0;
                        fragment_start_index = 0;
                    }
                }

                // Adds the last partial piece. When the match ended exactly at a fragment
                // boundary, the piece was already added above and the two indices are equal.
                if (onceStartIndex != fragment_start_index)
                {
                    PdfTextFragment fragment = fragments[fragmentIndex].SubFragment(onceStartIndex, fragment_start_index - onceStartIndex);
                    newFragments.Add(fragment);
                }

                PdfTextSearchResult result = new PdfTextSearchResult(text);

                result.TextFragments = new PdfTextFragmentCollection(newFragments);

                // Add the result.
                retVal.Add(result);
            }

            return new PdfTextSearchResultCollection(retVal);
		}

        /// <summary>
        /// Finds all occurrences of the keyword within the text.
        /// </summary>
        /// <param name="text">Text to search in.</param>
        /// <param name="keyword">Keyword or regular expression to search for.</param>
        /// <param name="searchOptions">Search options <see cref="PdfTextSearchOptions"/>.</param>
        /// <param name="textListKeywords">Receives the matched texts.</param>
        /// <param name="keywordStartIndices">Receives the start indices of the matches.</param>
        private void FindAllMatches(string text, string keyword, PdfTextSearchOptions searchOptions, List<string> textListKeywords, List<int> keywordStartIndices)
        {
            // In RegEx mode the case and whole-word flags are not applied. The regex is built with
            // RegexOptions.None, and each match's own text and index are returned.
            if ((searchOptions & PdfTextSearchOptions.RegExSearch) == PdfTextSearchOptions.RegExSearch)
            {
                var regex = new Regex(keyword, RegexOptions.None);
                var matches = regex.Matches(text);
                for (int i = 0; i < matches.Count; i++)
                {
                    textListKeywords.Add(matches[i].Value);
                    keywordStartIndices.Add(matches[i].Index);
                }

                return;
            }

            // An empty keyword returns no matches. IndexOf with an empty string finds it at every
            // start index and never moves forward, so the loop below would not end.
            if (keyword != null && keyword.Length == 0)
            {
                return;
            }

            // True when the CaseSensitiveSearch flag is absent. Both strings are then lowercased,
            // so the search ignores case.
            var caseSensitive = (searchOptions & PdfTextSearchOptions.CaseSensitiveSearch) == 0;
            var wholeWordSearch = (searchOptions & PdfTextSearchOptions.WholeWordSearch) == PdfTextSearchOptions.WholeWordSearch;


            if (caseSensitive)
            {
                text = text.ToLower();
                keyword = keyword.ToLower();
            }

            // Uses the plain IndexOf overload, which compares with the current culture.
            int index = text.IndexOf(keyword);

            bool found = true;
            while (index != -1)
            {
                found = true;

                if (wholeWordSearch)
                {
                    // Whole word means the characters just before and just after the match are not
                    // letters or digits. The start and the end of the text also count as
                    // boundaries.
                    if (index > 0)
                    {
                        found = found && !(Char.IsLetterOrDigit(text[index - 1]));
                    }

                    if ((index + keyword.Length) < text.Length)
                    {
                        found = found && !Char.IsLetterOrDigit(text[index + keyword.Length]);
                    }
                }

                if (found)
                {
                    // Adds the keyword after any lowercasing, not the text exactly as it appears
                    // on the page.
                    textListKeywords.Add(keyword);
                    keywordStartIndices.Add(index);
                }

                // Searching again from the end of the match means overlapping occurrences are not
                // reported. In "aaa", "aa" is found once.
                index = text.IndexOf(keyword, index + keyword.Length);
                continue;
            }
        }
    }
}
