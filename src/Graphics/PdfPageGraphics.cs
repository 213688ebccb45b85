using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// The page content array holds an overlay stream (opens with q and the clip), the drawing
	/// stream, and an end stream (closes with Q), so drawings can never leak out of the clip state.
	/// </summary>
	public class PdfPageGraphics : PdfGraphics
	{
		private PdfCosStream m_overlayContent;
		private PdfCosStream m_endContent;

		internal PdfPageGraphics(PdfPage page)
			: base(page)
		{
			m_overlayContent = new PdfCosStream();
			m_overlayContent.InternalStream = new PdfBlockStream();
			m_overlayContent.IsGraphicsStream = true;

			m_endContent = new PdfCosStream();
			m_endContent.InternalStream = new PdfBlockStream();
			m_endContent.IsGraphicsStream = true;

			// This balances the q written by ClipToPage; the two streams must stay paired.
			FileHelper.BatchBuildStream(m_endContent.InternalStream, " Q\n");
		}

		internal PdfPage Page
		{
			get { return (PdfPage)graphicsContainer; }
		}

		internal PdfCosStream OverlayContent
		{
			get { return this.m_overlayContent; }
			set { this.m_overlayContent = value; }
		}

		internal PdfCosStream EndContent
		{
			get { return this.m_endContent; }
			set { this.m_endContent = value; }
		}

		/// <summary>
		/// Clips any drawings to the given page area.
		/// </summary>
		internal void ClipToPage(PdfStandardRectangle pageSize)
		{
			// adding clipping to the current page size
			m_overlayContent.InternalStream.Position = 0;
			// Truncates the overlay so repeated calls replace the clip prefix instead of stacking
			// q operators.
			m_overlayContent.InternalStream.SetLength(0);
			FileHelper.BatchBuildStream(m_overlayContent.InternalStream, " q\n");

			// Assumes the container is a PdfPage; any other container throws InvalidCastException.
			var page = (PdfPage)graphicsContainer;
			var pageRotation = page.Rotation;

			WindowScope.WritePageRotationTransform(m_overlayContent.InternalStream, pageSize.LLX, pageSize.LLY, pageSize.URX, pageSize.URY, pageRotation);
		}

		/// <summary>
		/// Resets the page content so that new graphics can be drawn.
		/// </summary>
		internal override void ResetContent()
		{
			var page = (PdfPage)graphicsContainer;
			// The order matters: the graphics are detached and the content array is emptied before
			// a fresh drawing stream is added, so content drawn after a save goes into a new
			// stream.
			page.Publish = false;

			page.SetGraphicsPosition(PdfPageGraphicsPosition.UnderExistingPageContent);
			page.Graphics = null;

			// reset the cos stream container because we might be adding more content after save.
			var cosArray = (PdfCosArray)graphicsContainer.ContentStreamContainer[PdfNames.Contents];
			cosArray.Clear();

			// create a new cos stream whara all graphics from an adding of text or etc will appended
			CurrentStream = new PdfCosStream();
			
			CurrentStream.InternalStream = new PdfBlockStream();
			

			CurrentStream.IsGraphicsStream = true;
			cosArray.Add(CurrentStream);
		}

		/// <summary>
		/// Codes this graphics content with the Flate filter.
		/// </summary>
		public void Compress()
		{
			// The current stream is marked Flate and encoded, then sealed. Later drawing goes into
			// a new stream inserted right after it, so the content order is kept.
			CurrentStream[PdfNames.Filter] = PdfNames.FlateDecode;
			
			CurrentStream.InternalStream = PluginHelper.DeflateData(CurrentStream.InternalStream);

			var cosArray = (PdfCosArray)graphicsContainer.ContentStreamContainer[PdfNames.Contents];
			int index = cosArray.IndexOf(CurrentStream);

			// create a new cos stream whara all graphics from an adding of text or etc will appended
			CurrentStream = new PdfCosStream();
			
			CurrentStream.InternalStream = new PdfBlockStream();
			

			CurrentStream.IsGraphicsStream = true;
			// Throws InvalidCastException if Contents is not an array. If the stream is missing,
			// IndexOf gives -1 and the new stream is inserted at position 0.
			cosArray.Insert(index + 1, CurrentStream);
		}

		/// <summary>
		/// Clears this page.
		/// </summary>
		public void Clear()
		{
			graphicsState.Clear();

			// reset state parameters not specified in spec.
			var state = new PdfGraphicsState();
			// Out-of-range sentinel values make the first real dash, cap and join settings differ
			// from the state, so they are always written.
			state.DashPhase = 99999999;
			state.DashPattern = new double[0];
			state.LineCap = (PdfLineCap)99999;
			state.LineJoin = (PdfLineJoin)99999;
			mcidCount = 0;

			graphicsState.Push(state);

			// create a new cos stream whara all graphics from an adding of text or etc will appended
			CurrentStream = new PdfCosStream();
			
			CurrentStream.InternalStream = new PdfBlockStream();
			

			CurrentStream.IsGraphicsStream = true;

			// The old content array is replaced, not cleared, and any objects still referring to
			// it are left alone.
			var cosArray = new PdfCosArray();
			graphicsContainer.ContentStreamContainer[PdfNames.Contents] = cosArray;

			//create overlay content - content of this stream is the mirror of contentOverlayEndStream.
			m_overlayContent = new PdfCosStream();
			
			m_overlayContent.InternalStream = new PdfBlockStream();
			

			m_overlayContent.IsGraphicsStream = true;

			//create overlay content - content of this stream is the mirror of contentOverlayContent.
			m_endContent = new PdfCosStream();
			
			m_endContent.InternalStream = new PdfBlockStream();
			

			m_endContent.IsGraphicsStream = true;

			// add end overlay content.
			FileHelper.BatchBuildStream(m_endContent.InternalStream, " Q\n");

			// The order overlay, drawing, end is what keeps q and Q around the drawing content.
			cosArray.Add(m_overlayContent);
			cosArray.Add(CurrentStream);
			cosArray.Add(m_endContent);
		}

		/// <summary>
		/// Begins with an optional content group.
		/// </summary>
		/// <param name="ocg">The optional content group.</param>
		public void BeginOptionalContentGroup(PdfOptionalContentGroup ocg)
		{
			var page = (PdfPage)graphicsContainer;

			// Registering with the document needs a document, so a page that has not been added to
			// one is rejected.
			if (page.Document == null)
			{
				throw new System.InvalidOperationException("The page must be included in a document before creating optional content.");
			}

			var resources = (PdfCosDictionary)graphicsContainer.ContentStreamContainer[PdfNames.Resources];

			if (resources == null)
			{
				resources = new PdfCosDictionary();
				graphicsContainer.ContentStreamContainer[PdfNames.Resources] = resources;
			}

			var props = (PdfCosDictionary)resources[PdfNames.Properties];

			if (props == null)
			{
				props = new PdfCosDictionary();
				resources[PdfNames.Properties] = props;
			}

			// Maps the group's resource name to its dictionary so the marked-content operator
			// written below can resolve it.
			props[ocg.UniqueName] = ocg.CosOptionalContentGroup;
			page.Document.OptionalContentProperties.OptionalContentGroups.Add(ocg);

			// Duplicates are skipped, so the same group can be begun many times on one page.
			if (page.OptionalContentGroups.IndexOf(ocg) == -1)
			{
				page.OptionalContentGroups.IsInternalAccess = true;
				page.OptionalContentGroups.Add(ocg);
				page.OptionalContentGroups.IsInternalAccess = false;
			}

			WindowScope.WriteBeginOptionalContent(CurrentStream.InternalStream, ocg.UniqueName);
		}

		/// <summary>
		/// Ends with an optional content group.
		/// </summary>
		public void EndOptionalContentGroup()
		{
			// Must pair with an earlier BeginOptionalContentGroup on the same stream.
			WindowScope.WriteEndMarkedContent(CurrentStream.InternalStream);
		}
	}
}
