using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Transforms
{
	/// <summary>
	/// Represents the base class of the transforms that rewrite the content of a page, operator by
	/// operator. A transform is applied to a page with <see cref="PdfPageTransformer"/>.
	/// </summary>
	public abstract class PdfPageTransform
	{
		/// <summary>
		/// The page or form XObject whose content is transformed.
		/// </summary>
		internal PdfContentStreamContainer context;

		/// <summary>
		/// The streams the transformed operators are written to; the top one belongs to the
		/// container being transformed.
		/// </summary>
		internal Stack<PdfBlockStream> transformedStreams;

		/// <summary>
		/// The operators the transform produced for the current input operator.
		/// </summary>
		internal List<PdfContentStreamOperator> outputOperators;

		/// <summary>
		/// The form XObjects the current content displays, transformed after it.
		/// </summary>
		internal List<PdfCosStream> displayedForms;

		private HashSet<PdfCosStream> transformedForms;

		/// <summary>
		/// A scratch buffer for the samples of one pixel.
		/// </summary>
		protected byte[] workBuffer;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfPageTransform"/> class.
		/// </summary>
		protected PdfPageTransform()
		{
			transformedStreams = new Stack<PdfBlockStream>();
			transformedForms = new HashSet<PdfCosStream>();
			workBuffer = new byte[64];
		}

		/// <summary>
		/// Gets the page or form XObject whose content is transformed.
		/// </summary>
		protected PdfContentStreamContainer Context
		{
			get
			{
				return context;
			}
		}

		/// <summary>
		/// Called before the content of a container is transformed.
		/// </summary>
		protected virtual void Setup()
		{
		}

		/// <summary>
		/// Called after the content of a container is transformed.
		/// </summary>
		protected virtual void CleanUp()
		{
		}

		/// <summary>
		/// Transforms one operator of the content: the operators added to <paramref name="output"/>
		/// replace it in the content.
		/// </summary>
		/// <param name="input">The operator read from the content.</param>
		/// <param name="output">The operators written in its place.</param>
		protected abstract void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output);

		internal void TransformOperatorInternal(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
		{
			TransformOperator(input, output);
		}

		/// <summary>
		/// Transforms the content of the current container, then the form XObjects it displays, and
		/// writes the transformed content back.
		/// </summary>
		internal virtual void TransformContent()
		{
			List<PdfContentStreamOperator> previousOutput = outputOperators;
			List<PdfCosStream> previousForms = displayedForms;
			transformedStreams.Push(new PdfBlockStream());
			outputOperators = new List<PdfContentStreamOperator>();
			displayedForms = new List<PdfCosStream>();

			Setup();

			PdfCosDictionary container = context.ContentStreamContainer;
			PdfCosStream formStream = container as PdfCosStream;
			List<PdfCosStream> contentStreams = new List<PdfCosStream>();
			if (formStream != null && container[PdfNames.Contents] == null)
			{
				contentStreams.Add(formStream);
			}
			else
			{
				PdfCosArray contentsArray = container[PdfNames.Contents] as PdfCosArray;
				if (contentsArray != null)
				{
					for (int i = 0; i < contentsArray.Length; i++)
					{
						PdfCosStream stream = contentsArray[i] as PdfCosStream;
						if (stream != null)
						{
							contentStreams.Add(stream);
						}
					}
				}
				else if (container[PdfNames.Contents] is PdfCosStream)
				{
					contentStreams.Add(container[PdfNames.Contents] as PdfCosStream);
				}
			}

			Deployment parser = new Deployment(this);
			parser.Context = context;
			for (int i = 0; i < contentStreams.Count; i++)
			{
				parser.ParseContent(contentStreams[i].DecodedStream, false, false);
			}
			parser.HandleEndParsing();

			CleanUp();

			// The transformed content goes into the first stream and the others are emptied, so
			// the objects that refer to the streams stay valid.
			PdfBlockStream result = transformedStreams.Pop();
			for (int i = 0; i < contentStreams.Count; i++)
			{
				contentStreams[i].InternalStream = i == 0 ? result.FlateCompress() : new PdfBlockStream();
				contentStreams[i][PdfNames.Filter] = i == 0 ? PdfNames.FlateDecode : null;
				contentStreams[i][PdfNames.DecodeParms] = null;
			}

			List<PdfCosStream> forms = displayedForms;
			outputOperators = previousOutput;
			displayedForms = previousForms;

			PdfContentStreamContainer owner = context;
			for (int i = 0; i < forms.Count; i++)
			{
				if (transformedForms.Add(forms[i]))
				{
					context = new PdfContentStreamContainer(forms[i]);
					TransformContent();
				}
			}
			context = owner;
		}
	}
}
