using Mivoza.Pdf.Actions;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
	/// <summary>
	/// Base class for the blocks that make up a formatted paragraph.
	/// </summary>
	public abstract class PdfFormattedBlock
	{
		/// <summary>
		/// Action run when the block is clicked.
		/// </summary>
		protected PdfAction action;

		private double justifiedWidth;

		/// <summary>
		/// Gets or sets the action run when the block is clicked.
		/// </summary>
		public PdfAction Action
		{
			get { return this.action; }
			set { this.action = value; }
		}

		/// <summary>
		/// Gets or sets the structure element the block belongs to.
		/// </summary>
		public PdfStructureElement StructureElement { get; set; }

		/// <summary>
		/// Whether the block is the bullet of a paragraph.
		/// </summary>
		internal bool IsBullet { get; set; }

		/// <summary>
		/// Line height of the block.
		/// </summary>
		internal virtual double BlockLineHeight
		{
			get { return 0; }
		}

		/// <summary>
		/// Ascent of the block.
		/// </summary>
		internal virtual double BlockAscent
		{
			get { return 0; }
		}

		/// <summary>
		/// Width of the block.
		/// </summary>
		internal virtual double BlockWidth
		{
			get { return 0; }
		}

		/// <summary>
		/// Width of the block in a justified line, set by the layout.
		/// </summary>
		internal virtual double JustifiedWidth
		{
			get { return this.justifiedWidth; }
			set { this.justifiedWidth = value; }
		}

		/// <summary>
		/// Whether the block holds a space, where a justified line may stretch.
		/// </summary>
		internal virtual bool ContainsSpace
		{
			get { return false; }
		}

		/// <summary>
		/// Whether the block can be joined with the given block that follows it.
		/// </summary>
		internal virtual bool CanJoinWith(PdfFormattedBlock block)
		{
			return false;
		}

		/// <summary>
		/// Joins the given block to this one.
		/// </summary>
		internal virtual void JoinWith(PdfFormattedBlock block)
		{
		}
	}

	/// <summary>
	/// Collection of formatted blocks.
	/// </summary>
	public class PdfFormattedBlockCollection : System.Collections.ObjectModel.Collection<PdfFormattedBlock>
	{
		/// <summary>
		/// Creates an empty collection.
		/// </summary>
		public PdfFormattedBlockCollection()
		{
		}
	}
}
