using System;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core
{
	/// <summary>
	/// Base of the streams that hold PDF data (stream objects, content streams, image and font data).
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public abstract class PdfStream : Stream
	{
		/// <summary>
		/// Returns the next byte without moving the position, or -1 at the end of the stream.
		/// </summary>
		public virtual int Peek()
		{
			long position = this.Position;
			int value = this.ReadByte();
			this.Position = position;
			return value;
		}

		/// <summary>
		/// Writes the whole content of this stream, from its first byte, to the specified stream.
		/// </summary>
		public virtual void WriteTo(Stream stream)
		{
			long position = this.Position;
			this.Position = 0;
			this.CopyTo(stream);
			this.Position = position;
		}

		/// <summary>
		/// Returns the whole content of this stream as a byte array.
		/// </summary>
		public virtual byte[] ToArray()
		{
			MemoryStream memoryStream = new MemoryStream();
			this.WriteTo(memoryStream);
			return memoryStream.ToArray();
		}

		/// <summary>
		/// Returns a stream over the same data, positioned at its start.
		/// </summary>
		public virtual PdfStream Clone()
		{
			PdfBlockStream clone = new PdfBlockStream();
			this.WriteTo(clone);
			clone.Position = 0;
			return clone;
		}

		/// <summary>
		/// Writes a string in PDF syntax, one byte per character.
		/// </summary>
		internal void WriteText(string value)
		{
			FileHelper.BatchBuildStream(this, value);
		}

		/// <summary>
		/// Writes numbers in PDF syntax, each followed by a space.
		/// </summary>
		internal void WriteNumbers(double[] values)
		{
			FileHelper.WriteDoubles(this, values);
		}

		/// <summary>
		/// Writes a colour: its components and the gray, RGB or CMYK operator for stroking or filling.
		/// </summary>
		internal void WriteColor(double[] components, int start, int count, bool stroke)
		{
			FileHelper.WriteColorOperator(this, components, start, count, stroke);
		}

		/// <summary>
		/// Returns a Flate (zlib) compressed copy of the whole stream.
		/// </summary>
		internal PdfStream FlateCompress()
		{
			return PluginHelper.DeflateData(this);
		}
	}
}
