using System;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents a text box field.
	/// </summary>
	public class PdfTextBoxField : PdfField
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfTextBoxField"/> class.
		/// </summary>
		/// <param name="name">name</param>
		public PdfTextBoxField(string name): base(name)
		{
			ValidateFieldName(name);
			Type = PdfFieldType.TextBox;

			// default field values
			FieldDictionary[PdfNames.FT] = PdfNames.Tx;

			// set necessary non default elements
			FieldDictionary[PdfNames.Type] = PdfNames.Annot;
			FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
			FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			FieldDictionary[PdfNames.F] = new PdfCosNumber((int)PdfAnnotationFlags.Print);
			FieldDictionary[PdfNames.T] = new PdfCosString(name);

            // border style
            PdfCosDictionary borderDictionary = new PdfCosDictionary();
            borderDictionary[PdfNames.S] = PdfNames.S;
            borderDictionary[PdfNames.W] = new PdfCosNumber(1);
            FieldDictionary[PdfNames.BS] = borderDictionary;
			// These are set through the properties so the bits are in the Ff flags before the
			// widget dictionary is copied from the field.
			Scroll = true;
			ReadOnly = false;
            
			TopFieldDictionary = VectorToken.ReduceTemplate(FieldDictionary);

			LoadWidgets();

            // Font and color go on the widget, so they must be set after LoadWidgets.
            Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
		}

		internal PdfTextBoxField(string name, PdfCosDictionary dictionary, bool deepClone)
			: base(name)
		{
			Type = PdfFieldType.TextBox;
			FieldDictionary = dictionary;

			if (deepClone)
			{
                this.name = name;
                TopFieldDictionary = VectorToken.ReduceTemplate(FieldDictionary);				
                TopFieldDictionary[PdfNames.Parent] = dictionary[PdfNames.AcroForm];
			}

			LoadWidgets();
		}

		/// <summary>
		/// Gets or sets text field value.
		/// </summary>
		public string Text
		{
			get
			{
				return FieldDictionary.GetKeyValueAsString("/V", null);
			}
			set
			{
				SetFieldValue(value);
			}
		}

		/// <summary>
		/// Gets or sets Multiline field options.
		/// If true, set the Multiline bit in Ff flag of this field.
		/// If false, resets the Multiline bit in Ff flag of this field.
		/// </summary>
		public bool Multiline
		{
			get
			{
				// Multiline is the 0x1000 bit of the field flags.
				return (FieldFlagBits & (1 << 12)) == (1 << 12);
			}
			set
			{
				int fValue = FieldFlagBits;

				if (value)
				{
					fValue |= 1 << 12;					
				}
				else
				{
					fValue = fValue & (~(1 << 12));
				}

				FieldFlagBits = fValue;

				// Multiline excludes Password and Comb, so turning it on clears them. Turning it
				// off leaves them as they are.
				if (Multiline)
				{
					Password = false;
					Comb = false;
				}
			}
		}

		/// <summary>
		/// Gets or sets scrollable field options.
		/// If true, text within the field can scroll.
		/// If false, text within the field cannot scroll
		/// </summary>
		public bool Scroll
		{
			get
			{
				// The 0x800000 bit means no scrolling, so the property is its inverse and true
				// clears it.
				return !((FieldFlagBits & (1 << 23)) == (1 << 23));
			}
			set
			{
				int fValue = FieldFlagBits;

				if (value)
				{
					fValue = fValue & (~(1 << 23));
				}
				else
				{
					fValue |= 1 << 23;
				}

				FieldFlagBits = fValue;
			}
		}

		/// <summary>
		/// Gets or sets SpellCheck field options.
		/// If true, use spell checker.
		/// If false, spell checker is not used.
		/// </summary>
		public bool SpellCheck
		{
			get
			{
				// The 0x400000 bit means no spell check, so true clears it.
				return !((FieldFlagBits & (1 << 22)) == (1 << 22));
			}
			set
			{
				int fValue = FieldFlagBits;

				if (value)
				{
					fValue = fValue & (~(1 << 22));
				}
				else
				{
					fValue |= 1 << 22;
				}

				FieldFlagBits = fValue;
			}
		}

		/// <summary>
		/// Gets or sets Password field options.
		/// If true, set the Password bit in Ff flag of this field.
		/// If false, resets the Password bit in Ff flag of this field.
		/// </summary>
		public bool Password
		{
			get
			{
				return (FieldFlagBits & (1 << 13)) == (1 << 13);
			}
			set
			{
				int fValue = FieldFlagBits;

				if (value)
				{
					fValue |= 1 << 13;
				}
				else
				{
					fValue = fValue & (~(1 << 13));
				}

				FieldFlagBits = fValue;

				// Password excludes Multiline and Comb. These setters only call each other when
				// their own flag is on, and each call turns a flag off, so they cannot loop.
				if (Password)
				{
					Multiline = false;
					Comb = false;
				}
			}
		}

		/// <summary>
		/// Gets or sets Comb field options.
		/// If true, set the Comb bit in Ff flag of this field.
		/// If false, resets the Comb bit in Ff flag of this field.
		/// </summary>
		public bool Comb
		{
			get
			{
				return (FieldFlagBits & (1 << 24)) == (1 << 24);
			}
			set
			{
				int fValue = FieldFlagBits;

				if (value)
				{
					fValue |= 1 << 24;
				}
				else
				{
					fValue = fValue & (~(1 << 24));
				}

				FieldFlagBits = fValue;

				// Comb excludes Multiline and Password in the same way.
				if (value)
				{
					Multiline = false;
					Password = false;
				}
			}
		}

		/// <summary>
		/// Gets or sets FileSelect field options.
		/// If true, set the FileSelect bit in Ff flag of this field.
		/// If false, resets the FileSelect bit in Ff flag of this field.
		/// </summary>
		public bool FileSelect
		{
			get
			{
				return (FieldFlagBits & (1 << 20)) == (1 << 20);
			}
			set
			{
				int fValue = FieldFlagBits;

				if (value)
				{
					fValue |= 1 << 20;
				}
				else
				{
					fValue = fValue & (~(1 << 20));
				}

				FieldFlagBits = fValue;

				// A file select field forces scrolling on and turns spell check, password and
				// multiline off.
				if (FileSelect)
				{
					SpellCheck = false;
					Scroll = true;
					Password = false;
					Multiline = false;
				}
			}
		}

		internal bool IsRichText
		{
			get
			{
				return (FieldFlagBits & (1 << 25)) == (1 << 25);
			}
			set
			{
				int fValue = FieldFlagBits;

				if (value)
				{
					fValue |= 1 << 25;
				}
				else
				{
					fValue = fValue & (~(1 << 25));
				}

				FieldFlagBits = fValue;
			}
		}

		/// <summary>
		/// Gets or sets maximum number of characters that can be entered in the field.
		/// Available if field is text box field.
		/// </summary>
		public int MaxLength
		{
			get
			{
				return FieldDictionary.GetKeyValueAsInt("/MaxLen", 0);
			}
			set
			{
				// The entry is written only on a change, so assigning the current value adds no
				// MaxLen entry. A missing entry reads as 0.
				if (MaxLength != value)
				{
					FieldDictionary[PdfNames.MaxLen] = new PdfCosNumber(value);
				}
			}
		}
		
		/// <summary>
		/// Sets the value of this field and rebuilds the widget appearances.
		/// </summary>
		/// <param name="value">The new field value.</param>
		protected override void SetFieldValue(object value)
		{
			if (value != Value)
			{
				if (value != null)
				{
                    FieldDictionary[PdfNames.V] = new PdfCosString(value.ToString());				
				}
				else
				{
                    FieldDictionary[PdfNames.V] = null;				
				}

				// Every widget shows the value, so each one is redrawn after V changes.
				for (int i = 0; i < Widgets.Count; i++)
				{
					Widgets[i].CreateAppearanceStream();
				}
			}
		}

		/// <summary>
		/// ReadOnly is lifted while the imported value is written and restored afterwards, so
		/// import also fills read-only fields.
		/// </summary>
		internal override void ImportValue(FdfFieldEntry reader)
		{
			bool readOnly = ReadOnly;
			ReadOnly = false;
			Value = reader.FieldValue;
			Text = reader.FieldValue;
			ReadOnly = readOnly;

			base.ImportValue(reader);

			// long.MaxValue marks a flag set as absent. /Ff, when present, is applied and the method
			// returns; else /SetFf turns on, and then /ClrFf turns off, the flags whose bits they
			// hold. The bits match the properties above, and because of the exclusion rules the
			// later assignments among Multiline, Password and Comb win.
			if (reader.Flags != long.MaxValue)
			{
				Multiline		= (reader.Flags & 0x1000) == 0x1000;
				Password		= (reader.Flags & 0x2000) == 0x2000;
				SpellCheck		= !((reader.Flags & 0x400000) == 0x400000);
				Scroll			= !((reader.Flags & 0x800000) == 0x800000);
				Comb			= (reader.Flags & 0x1000000) == 0x1000000;
				return;
			}
			if (reader.SetFlags != long.MaxValue)
			{
				Multiline		= Multiline || (reader.SetFlags & 0x1000) == 0x1000;
				Password		= Password || (reader.SetFlags & 0x2000) == 0x2000;
				SpellCheck		= SpellCheck && !((reader.SetFlags & 0x400000) == 0x400000);
				Scroll			= Scroll && !((reader.SetFlags & 0x800000) == 0x800000);
				Comb			= Comb || (reader.SetFlags & 0x1000000) == 0x1000000;
			}
			if (reader.ClearFlags != long.MaxValue)
			{
				Multiline		= Multiline && !((reader.ClearFlags & 0x1000) == 0x1000);
				Password		= Password && !((reader.ClearFlags & 0x2000) == 0x2000);
				SpellCheck		= SpellCheck || (reader.ClearFlags & 0x400000) == 0x400000;
				Scroll			= Scroll || (reader.ClearFlags & 0x800000) == 0x800000;
				Comb			= Comb && !((reader.ClearFlags & 0x1000000) == 0x1000000);
			}
		}

		/// <summary>
		/// Export writes the value with ReadOnly lifted in the same way, then restores it.
		/// </summary>
		internal override void ImportValue(XfdfFieldEntry writer)
		{
			bool readOnly = ReadOnly;
			ReadOnly = false;
			Value = writer.Value;
			Text = writer.Value;
			ReadOnly = readOnly;
		}
	}
}
