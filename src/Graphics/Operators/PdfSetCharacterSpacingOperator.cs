/*
 * Wraps the Tc operator, which sets the extra space added after each glyph in text. The single
 * value is stored unchecked and written ahead of the operator name.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	public class PdfSetCharacterSpacingOperator : PdfContentStreamOperator
	{
		private double characterSpacing;

		public PdfSetCharacterSpacingOperator()
			: base(PdfContentStreamOperatorType.SetCharacterSpacing)
		{
		}

		public PdfSetCharacterSpacingOperator(double characterSpacing)
			: base(PdfContentStreamOperatorType.SetCharacterSpacing)
		{
			this.characterSpacing = characterSpacing;
		}

		public double CharacterSpacing
		{
			get
			{
				return characterSpacing;
			}
			set
			{
				characterSpacing = value;
			}
		}

		/// <summary>
		/// Writes the one number, then Tc.
		/// </summary>
		internal override void WriteOperatorTo(Stream stream)
		{
			FileHelper.WriteDoubles(stream, new double[1]
			{
				characterSpacing
			});
			base.WriteOperatorTo(stream);
		}
	}
}
