/*
 * Runs the page transform machinery over a page's content only to gather operators. Every parsed
 * operator is appended to Operators, while only form XObject display operators are passed to the
 * output list. TransformContent resets the output targets, calls Setup, parses the page content,
 * calls HandleEndParsing, then CleanUp. Operators is created only in the constructor, so repeated
 * runs keep adding to it.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Provides member to get display form xobject operators from page operator which pass through method.
	/// </summary>
	internal class FormXObjectOperatorCollector:Mivoza.Pdf.Transforms.PdfPageTransform
	{
		#region private fields

		private PdfContentStreamOperatorCollection operators;

		#endregion //private fields

		#region constructors

		internal FormXObjectOperatorCollector()
		{
            operators = new PdfContentStreamOperatorCollection();
        }

		#endregion //constructors

		internal PdfContentStreamOperatorCollection Operators
		{
			get
			{
				return operators;
			}
		}

		internal override void TransformContent()
		{
            // Output targets are reset before Setup, so each run starts with an empty output list.
            transformedStreams.Push(new PdfBlockStream());
            outputOperators = new System.Collections.Generic.List<PdfContentStreamOperator>();

            Setup();

            // A /Contents array or a single stream is parsed. A missing entry adds no
            // operators.
            object contentsEntry = context.ContentStreamContainer[PdfNames.Contents];
            PdfCosArray contentsObject = contentsEntry as PdfCosArray;
            PdfCosStream singleContentStream = contentsEntry as PdfCosStream;
            if (contentsObject != null || singleContentStream != null)
            {
                // The parser is handed this transform so each parsed operator reaches
                // TransformOperator; the base context is copied onto it.
                Deployment operatorParser = new Deployment(this);
                operatorParser.Context = base.context;
                if (singleContentStream != null)
                {
                    // The two casts come from the same entry, so at most one of the array and the
                    // single stream is set.
                    operatorParser.ParseContent(singleContentStream.DecodedStream, false, false);
                }
                // The null test in the condition makes the single-stream case skip the loop.
                for (int i = 0; contentsObject != null && i < contentsObject.Length; ++i)
                {
                    // Array items that are not streams are skipped.
                    PdfCosStream contentStreamObject = contentsObject[i] as PdfCosStream;
                    if (contentStreamObject != null)
                    {
                        operatorParser.ParseContent(contentStreamObject.DecodedStream, false, false);
                    }
                }
                // HandleEndParsing is called once, after the last stream, and only when contents
                // were present.
                operatorParser.HandleEndParsing();
            }
            // CleanUp runs whether or not Contents was present.
            CleanUp();
        }

		protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
		{
            // Display operators are recorded here as well as passed to output.
            operators.Add(input);
            PdfDisplayFormXObjectOperator displayFormOperator = input as PdfDisplayFormXObjectOperator;
            if (displayFormOperator != null)
            {
                output.Add(displayFormOperator);
            }
        }
	}
}
