using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;

namespace Mivoza.Pdf.Transforms
{
	/// <summary>
	/// A PDF visual image replacement transform. Use this transform to replace visual images in PDF content streams of origin or destination documents.
	/// </summary>
	public class PdfReplaceImageTransform : PdfPageTransform
	{
		/// <summary>
		/// Backing delegate for ReplaceImage; null means no handler is attached, so images pass
		/// through unchanged.
		/// </summary>
		private EventHandler<PdfReplaceImageEventArgs> ReplaceImageField = null;

		/// <summary>
		/// False by default, so handlers receive a null decoded image unless DecodeOldImage is set.
		/// </summary>
		private bool decodeOldImageField;

		/// <summary>
		/// Initializes new instance of the PdfReplaceImageTransform class.
		/// </summary>
		public PdfReplaceImageTransform()
		{
			decodeOldImageField = false;
		}

		/// <summary>
		/// Event handler raised when page visual image detected in the origin document. Implement this event handler to replace PDF visual image in the destination document contents.
		/// </summary>
		public event EventHandler<PdfReplaceImageEventArgs> ReplaceImage
		{
			add
			{
				EventHandler<PdfReplaceImageEventArgs> originalHandler = this.ReplaceImageField;
				EventHandler<PdfReplaceImageEventArgs> handler;
				// Lock-free update: the combined delegate is stored only if the field still holds
				// the value read; otherwise the loop retries with the newer value, so concurrent
				// subscriptions are not lost.
				do
				{
					handler = originalHandler;
					EventHandler<PdfReplaceImageEventArgs> newHandler = (EventHandler<PdfReplaceImageEventArgs>)(object)System.Delegate.Combine(handler, value);
					originalHandler = System.Threading.Interlocked.CompareExchange<EventHandler<PdfReplaceImageEventArgs>>(ref this.ReplaceImageField, newHandler, handler);
				}
				while (originalHandler != handler);
			}
			remove
			{
				EventHandler<PdfReplaceImageEventArgs> originalHandler = this.ReplaceImageField;
				EventHandler<PdfReplaceImageEventArgs> handler;
				// Same compare-and-retry loop as add, so a concurrent add or remove is never
				// overwritten.
				do
				{
					handler = originalHandler;
					EventHandler<PdfReplaceImageEventArgs> newHandler = (EventHandler<PdfReplaceImageEventArgs>)(object)System.Delegate.Remove(handler, value);
					originalHandler = System.Threading.Interlocked.CompareExchange<EventHandler<PdfReplaceImageEventArgs>>(ref this.ReplaceImageField, newHandler, handler);
				}
				while (originalHandler != handler);
			}
		}

		/// <summary>
		/// Gets or sets whether replacing decodes original image.
		/// </summary>
		public bool DecodeOldImage
		{
			get
			{
				return decodeOldImageField;
			}
			set
			{
				decodeOldImageField = value;
			}
		}

		/// <summary>
		/// Handles content stream operator.
		/// </summary>
		/// <param name="input">
		/// A PdfContentStreamOperator object, which is the content stream operator being handled.
		/// </param>
		/// <param name="output">
		/// A collection of PdfContentStreamOperator objects, which result of transformation.
		/// </param>
		protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
		{
			// Only image-display operators are handled; every other operator is passed to output
			// as is.
			PdfDisplayImageXObjectOperator displayImageXObjectOperator = input as PdfDisplayImageXObjectOperator;
			if (displayImageXObjectOperator != null)
			{
				PdfCosDictionary resources = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
				if (resources != null)
				{
					PdfCosDictionary imageDictionary = resources[PdfNames.XObject] as PdfCosDictionary;
					if (imageDictionary != null)
					{
						PdfCosStream image = imageDictionary[displayImageXObjectOperator.ImageID] as PdfCosStream;
						// An image name with no stream in the XObject dictionary drops the
						// operator, even if no handler is attached.
						if (image == null)
						{
							input = null;
						}

						// Decoding runs only when DecodeOldImage is set and the stream exists;
						// otherwise handlers see null.
						PdfVisualImage decodedImage = image != null ? (decodeOldImageField ? PdfImageDecoder.DecodeImage(image, true) : null) : null;

						if (this.ReplaceImageField != null)
						{
							PdfReplaceImageEventArgs args = new PdfReplaceImageEventArgs(decodedImage, displayImageXObjectOperator.ImageID);

							ReplaceImageField(this, args);

							// Without Replace the original operator and resource entry stay as
							// they were, whatever the handler set.
							if (args.Replace)
							{
								if (args.NewImage != null)
								{
									// The new image is stored under NewImageID; the old entry is
									// kept, so other uses of the old name still resolve.
									imageDictionary[args.NewImageID] = args.NewImage.ImageCosStream;
									input = new PdfDisplayImageXObjectOperator(args.NewImageID);
								}
								else
								{
									// A null NewImage removes the drawing and its resource entry.
									input = null;
									imageDictionary[displayImageXObjectOperator.ImageID] = null;
								}
							}
						}
					}
				}
			}

			// Null marks a dropped operator; it must not reach output.
			if (input != null)
			{
				output.Add(input);
			}
		}
	}
}
