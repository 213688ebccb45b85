using System;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	internal class PartitionToken : PdfAction
	{
		protected AssistantLayout firstTimer;

		internal PartitionToken() : this(new PdfCosDictionaryContainer())
		{
            // New rendition actions start with a fresh AssistantLayout under /R and /OP set to 0.
            CosAction[PdfNames.Type] = PdfNames.Action;

			CosAction[PdfNames.S] = PdfNames.Rendition;

			this.ReplaceDeployment = new AssistantLayout();

			this.ReduceContext = 0;

			// Clears any /Next chain on a new action.
			CosAction[PdfNames.Next] = null;
		}

		internal PartitionToken(PdfCosDictionary currentUrl) : base(currentUrl)
		{
			// /R is wrapped only when it is a PdfCosDictionaryContainer; otherwise
			// ReplaceDeployment stays null.
			if (this.CosAction[PdfNames.R] is PdfCosDictionaryContainer container)
			{
				this.firstTimer = new AssistantLayout(container);
			}
		}

		internal AssistantLayout ReplaceDeployment
		{
			get { return this.firstTimer; }
			set
			{
				this.firstTimer = value;

				if (this.firstTimer != null)
				{
					// Keeps /R in step with the field; null removes the entry.
					CosAction[PdfNames.R] = this.firstTimer.ReduceStream;
				}
				else
				{
					CosAction[PdfNames.R] = null;
				}
			}
		}

		internal PdfScreenAnnotation PrintBitmap
		{
			// Value must not be null; a null assignment throws when DeleteActivity is read.
			set { CosAction[PdfNames.AN] = value.AnnotationDictionary; }
		}

		internal int ReduceContext
		{
			get { return CosAction.GetKeyValueAsInt("/OP", 0); }
			set { CosAction[PdfNames.OP] = new PdfCosNumber(value); }
		}
	}


}
