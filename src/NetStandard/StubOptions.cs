/*
 * Parses an FDF stream with the PDF object reader. It rebuilds the cross-reference table, loads
 * and resolves every object, and then reads the catalog's FDF dictionary. Its Fields array is
 * walked recursively into PackageTree records whose names join parent names with dots, and the FDF
 * /F entry becomes SourcePDF. Only the static Load methods create instances.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	internal class StubOptions
	{
		string m_xfdfFile;
		StubToken m_fields;
		string m_sourcePDF;

		protected StubOptions()
		{
			m_xfdfFile = "";
			m_fields = new StubToken();
		}

		internal string XFDFFile { get => m_xfdfFile; set => m_xfdfFile = value; }
		public StubToken Fields => m_fields;
		internal string SourcePDF => m_sourcePDF;
		internal static StubOptions Load(Stream stream)
		{
			return Load("", stream);
		}

		internal static StubOptions Load(string xfdfFile, Stream sourceStream)
		{
			var result = new StubOptions();
			result.XFDFFile = xfdfFile;
			try
			{
				result.LoadContent(sourceStream);
			}
			finally
			{
				// Save runs even when loading throws, unless xfdfFile is null; Load(Stream) passes
				// "", so the call always happens there.
				if (xfdfFile != null)
					result.Save();
			}

			return result;
		}

		internal void Save()
		{
		}

		private void LoadContent(Stream stream)
		{
			var start = stream.Position;
			var filereader = new DialogTree(stream);

			//load data
			bool isXFDFFile = filereader.RebuildXrefTable(start);
			filereader.LoadAllObjects();

			filereader.ResolveAllReferences();

			filereader.WrapLoadedCatalog();
			var root = filereader.RootCatalog[PdfNames.FDF] as PdfCosDictionary;
			if (root != null)
			{
				var fields = root[PdfNames.Fields] as PdfCosArray;
				if (fields != null)
				{
					ProcessField(fields, "", m_fields);
				}
			}

			// SourcePDF is null when the catalog has no FDF dictionary and "" when the dictionary
			// has no /F.
			m_sourcePDF = root?.GetKeyValueAsString("/F", "");

			// The stream is disposed only when XFDFFile is non-empty, so Load(Stream) leaves it
			// open for the caller.
			if (m_xfdfFile != "")
				stream.Dispose();
		}

		/// <summary>
		/// Every array entry must be a dictionary, since fieldDict is used without a null check. A
		/// dictionary with a non-empty /Kids array only passes on its dotted name, and the leaves
		/// become records.
		/// </summary>
		internal void ProcessField(PdfCosArray kidsArray, string baseFieldName, StubToken fields)
		{
			for (int i = 0; i < kidsArray.Length; i++)
			{
				var fieldDict = kidsArray[i] as PdfCosDictionary;
				var fieldName = fieldDict.GetKeyValueAsString("/T", "");
				// Top-level names get no leading dot: "addr" stays "addr", and its kid "city"
				// becomes "addr.city".
				if (baseFieldName != "")
					fieldName = baseFieldName + "." + fieldName;
				var kids = fieldDict[PdfNames.Kids] as PdfCosArray;
				if (kids != null && kids.Length > 0)
				{
					//pdf 1.6 spec says a field can have children defining hiearchical name
					ProcessField(kids, fieldName, fields);
				}
				else
				{
					var formField = new PackageTree();
					formField.Name = fieldName;
					// A /V array becomes Values through each element's ToString; otherwise /V is
					// read as a string into Value, defaulting to "".
					var fieldValue = fieldDict[PdfNames.V] as PdfCosArray;
					if(fieldValue != null)
					{
						formField.Values = new string[fieldValue.Length];
						for (int j = 0; j < fieldValue.Length; j++)
						{
							formField.Values[j] = fieldValue[j].ToString();
						}
					}
					else
						formField.Value = fieldDict.GetKeyValueAsString(PdfNames.V, "");

					//load bit flags
					formField.FieldFlags = (long)fieldDict.GetKeyValueAsNumber("/Ff", 9.223372036854776e+18);
					//update bit flags
					formField.FieldFlagsSet = (long)fieldDict.GetKeyValueAsNumber("/SetFf", 9.223372036854776e+18);
					//clear bit flags
					formField.FieldFlagsClear = (long)fieldDict.GetKeyValueAsNumber("/ClrFf", 9.223372036854776e+18);

					// /F, /SetF and /ClrF follow the same pattern as the /Ff keys, using
					// 9.223372036854776e+18 as the default before the cast to long when a key is
					// absent.
					formField.Flags = (long)fieldDict.GetKeyValueAsNumber("/F", 9.223372036854776e+18);
					formField.FlagsSet = (long)fieldDict.GetKeyValueAsNumber("/SetF", 9.223372036854776e+18);
					formField.FlagsClear = (long)fieldDict.GetKeyValueAsNumber("/ClrF", 9.223372036854776e+18);
					fields.Add(formField);
				}
			}
		}
	}
}
