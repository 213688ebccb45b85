using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class FdfFieldEntry
    {
        private string fieldName;
        private string fieldValue;
        private string[] fieldValues;

        private PdfCosArray arrayValue;
        private long flags = long.MaxValue;
        private long setFlags = long.MaxValue;
        private long clearFlags = long.MaxValue;
        private long annotationFlags = long.MaxValue;
        private long setAnnotationFlags = long.MaxValue;
        private long clearAnnotationFlags = long.MaxValue;

        internal FdfFieldEntry()
        {
        }

        internal string FieldName
        {
            get
            {
                return fieldName;
            }
            set
            {
                fieldName = value;
            }
        }

        internal string FieldValue
        {
            get
            {
                return fieldValue;
            }
            set
            {
                fieldValue = value;
            }
        }

        internal string[] FieldValues
        {
            get
            {
                return fieldValues;
            }
            set
            {
                fieldValues = value;
            }
        }

        internal long Flags
        {
            get
            {
                return flags;
            }
            set
            {
                flags = value;
            }
        }

        internal long SetFlags
        {
            get
            {
                return setFlags;
            }
            set
            {
                setFlags = value;
            }
        }

        internal long ClearFlags
        {
            get
            {
                return clearFlags;
            }
            set
            {
                clearFlags = value;
            }
        }

        internal long AnnotationFlags
        {
            get
            {
                return annotationFlags;
            }
            set
            {
                annotationFlags = value;
            }
        }

        internal long SetAnnotationFlags
        {
            get
            {
                return setAnnotationFlags;
            }
            set
            {
                setAnnotationFlags = value;
            }
        }

        internal long ClearAnnotationFlags
        {
            get
            {
                return clearAnnotationFlags;
            }
            set
            {
                clearAnnotationFlags = value;
            }
        }

        internal PdfCosArray ArrayValue
        {
            get
            {
                return arrayValue;
            }
            set
            {
                arrayValue = value;
            }
        }
    }

    internal class FdfFieldEntryCollection : List<FdfFieldEntry>
    {
        internal FdfFieldEntryCollection() : base()
        {
        }
    }

    internal class FdfDocument
    {
        private string fileName;
        private FdfFieldEntryCollection fields;
        private string sourceFile;

        protected FdfDocument()
            : base()
        {
            fileName = "";
            fields = new FdfFieldEntryCollection();
        }

        internal string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        public FdfFieldEntryCollection Fields
        {
            get
            {
                return fields;
            }
        }

        internal string SourceFile
        {
            get
            {
                return sourceFile;
            }
        }

        internal static FdfDocument Load(System.IO.Stream stream)
        {
            return Load("", stream);
        }

        internal static FdfDocument Load(string fileName, System.IO.Stream stream)
        {
            FdfDocument document = new FdfDocument();
            document.FileName = fileName;
            try
            {
                document.Parse(stream);
                return document;
            }
            catch
            {
                throw;
            }
            finally
            {
                if (fileName != null)
                {
                    document.Release();
                }
            }
        }

        internal void Release()
        {
        }

        private void Parse(System.IO.Stream stream)
        {
            long start = stream.Position;

            FdfReader linker = new FdfReader(stream);
            bool initial = linker.ReadHeader(start);
            linker.ReadCrossReference();
            linker.ReadTrailer();
            linker.ReadObjects();
            PdfCosDictionary trailer = linker.Root[PdfNames.FDF] as PdfCosDictionary;
            if (trailer != null)
            {
                PdfCosArray cosArray = trailer[PdfNames.Fields] as PdfCosArray;
                if (cosArray != null)
                {
                    ReadFields(cosArray, "", Fields);
                }

                sourceFile = trailer.GetAsString("/F", "");
            }

            if (this.fileName != "")
            {
                stream.Dispose();
            }

        }

        internal void ReadFields(PdfCosArray cosArray, string parentName, FdfFieldEntryCollection keyValuePairs)
        {
            for (int i = 0; i < cosArray.Length; i++)
            {
                PdfCosDictionary fieldDictionary = cosArray[i] as PdfCosDictionary;
                string newName = fieldDictionary.GetAsString("/T", "");
                if (parentName != "")
                {
                    newName = parentName + "." + newName;
                }
                PdfCosArray kids = fieldDictionary[PdfNames.Kids] as PdfCosArray;
                if (kids != null && kids.Length != 0)
                {
                    ReadFields(kids, newName, keyValuePairs);
                }
                else
                {
                    FdfFieldEntry pair = new FdfFieldEntry();
                    pair.FieldName = newName;
                    PdfCosArray valuesArray = fieldDictionary[PdfNames.V] as PdfCosArray;

                    if (valuesArray != null)
                    {
                        pair.FieldValues = new string[valuesArray.Length];
                        for (int j = 0; j < valuesArray.Length; j++)
                        {
                            pair.FieldValues[j] = valuesArray[j].ToString();
                        }
                    }
                    else
                    {
                        pair.FieldValue = fieldDictionary.GetKeyValueAsString(PdfNames.V, "");
                    }

                    pair.Flags = (long)fieldDictionary.GetAsNumber("/Ff", long.MaxValue);
                    pair.SetFlags = (long)fieldDictionary.GetAsNumber("/SetFf", long.MaxValue);
                    pair.ClearFlags = (long)fieldDictionary.GetAsNumber("/ClrFf", long.MaxValue);
                    pair.AnnotationFlags = (long)fieldDictionary.GetAsNumber("/F", long.MaxValue);
                    pair.SetAnnotationFlags = (long)fieldDictionary.GetAsNumber("/SetF", long.MaxValue);
                    pair.ClearAnnotationFlags = (long)fieldDictionary.GetAsNumber("/ClrF", long.MaxValue);

                    keyValuePairs.Add(pair);
                }
            }
        }
    }
}
