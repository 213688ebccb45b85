/*
 * Loads an FDF form-data stream into a flat list of field entries. Parse drives an FdfReader
 * through a fixed order. ReadHeader decodes the whole stream to text, ReadCrossReference indexes
 * object headers in that text, ReadTrailer parses the last trailer dictionary, and ReadObjects
 * parses every indexed object, after which Root can resolve the catalog. ReadFields then walks the
 * catalog's /FDF /Fields tree and adds one FdfFieldEntry per leaf field, named by its dotted path
 * and carrying its value and six flag entries.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// One leaf field read from an FDF file: its full dotted name, a single value or an array of
    /// values, and its raw flag entries.
    /// </summary>
    internal class FdfFieldEntry
    {
        private string fieldName;
        private string fieldValue;
        private string[] fieldValues;

        private PdfCosArray arrayValue;
        /// <summary>
        /// Each flag starts at long.MaxValue, the same value GetFlags returns for a missing entry,
        /// so that value means the entry was absent.
        /// </summary>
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
                // The exception propagates unchanged, and the finally block still runs Release for
                // any non-null fileName, whether or not parsing threw.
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

            // The reader calls must keep this order: ReadCrossReference and ReadTrailer search the
            // text that ReadHeader builds, ReadObjects needs the offsets, and Root needs both the
            // trailer and the parsed objects.
            FdfReader linker = new FdfReader(stream);
            bool initial = linker.ReadHeader(start);
            linker.ReadCrossReference();
            linker.ReadTrailer();
            linker.ReadObjects();
            // Root throws when no catalog is found, while a catalog without an /FDF dictionary or
            // without a /Fields array just yields no entries.
            PdfCosDictionary trailer = linker.Root[PdfNames.FDF] as PdfCosDictionary;
            if (trailer != null)
            {
                PdfCosArray cosArray = trailer[PdfNames.Fields] as PdfCosArray;
                if (cosArray != null)
                {
                    ReadFields(cosArray, "", Fields);
                }

                sourceFile = trailer.GetKeyValueAsString(PdfNames.F, "");
            }

            // Only a named load disposes the stream, and only once parsing has got this far;
            // Load(stream) passes an empty name, so that stream stays open for the caller.
            if (this.fileName != "")
            {
                stream.Dispose();
            }

        }

        /// <summary>
        /// A flags entry as a number; long.MaxValue when the entry is missing.
        /// </summary>
        private static long GetFlags(PdfCosDictionary dictionary, string key)
        {
            PdfCosNumber number = dictionary[key] as PdfCosNumber;
            return number != null ? (long)number.Value : long.MaxValue;
        }

        /// <summary>
        /// Walks a field array depth first, appending one entry per leaf to keyValuePairs in
        /// document order; parentName is the dotted name of the enclosing field and is empty at the
        /// top level.
        /// </summary>
        internal void ReadFields(PdfCosArray cosArray, string parentName, FdfFieldEntryCollection keyValuePairs)
        {
            for (int i = 0; i < cosArray.Length; i++)
            {
                PdfCosDictionary fieldDictionary = cosArray[i] as PdfCosDictionary;
                string newName = fieldDictionary.GetKeyValueAsString(PdfNames.T, "");
                // Under parent "a", a /T of "b" becomes "a.b", and a missing /T adds an empty
                // segment, giving "a.".
                if (parentName != "")
                {
                    newName = parentName + "." + newName;
                }
                PdfCosArray kids = fieldDictionary[PdfNames.Kids] as PdfCosArray;
                // A node with a non-empty /Kids array produces no entry of its own, even if it has
                // /V, while an empty /Kids array makes it a leaf.
                if (kids != null && kids.Length != 0)
                {
                    ReadFields(kids, newName, keyValuePairs);
                }
                else
                {
                    FdfFieldEntry pair = new FdfFieldEntry();
                    pair.FieldName = newName;
                    PdfCosArray valuesArray = fieldDictionary[PdfNames.V] as PdfCosArray;

                    // An array /V fills FieldValues with each element's string form and leaves
                    // FieldValue null; any other /V goes to FieldValue as a string, or as an empty
                    // string when missing.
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

                    pair.Flags = GetFlags(fieldDictionary, "/Ff");
                    pair.SetFlags = GetFlags(fieldDictionary, "/SetFf");
                    pair.ClearFlags = GetFlags(fieldDictionary, "/ClrFf");
                    pair.AnnotationFlags = GetFlags(fieldDictionary, "/F");
                    pair.SetAnnotationFlags = GetFlags(fieldDictionary, "/SetF");
                    pair.ClearAnnotationFlags = GetFlags(fieldDictionary, "/ClrF");

                    keyValuePairs.Add(pair);
                }
            }
        }
    }

    /// <summary>
    /// Reads the objects and the trailer of an FDF file. The objects are found by scanning
    /// for their "n g obj" headers, so a file without a cross-reference table reads as well.
    /// </summary>
    internal class FdfReader
    {
        private readonly PdfBlockStream data;
        private readonly ConnectionDictionary parser;
        private readonly byte[] buffer = new byte[64 * 1024];
        /// <summary>
        /// Both maps are keyed by object number alone: offsets holds the index of each header in
        /// text, objects the parsed object.
        /// </summary>
        private readonly Dictionary<long, long> offsets = new Dictionary<long, long>();
        private readonly Dictionary<long, PdfCosObject> objects = new Dictionary<long, PdfCosObject>();
        /// <summary>
        /// text is the whole data decoded as ISO-8859-1, which maps each byte to one character, so
        /// a string index in text counts bytes and serves directly as data.Position.
        /// </summary>
        private string text;
        private PdfCosDictionary trailer;

        internal FdfReader(System.IO.Stream stream)
        {
            data = new PdfBlockStream(stream);
            parser = new ConnectionDictionary(data);
        }

        /// <summary>
        /// Gets the catalog of the file, the object the trailer's /Root names.
        /// </summary>
        internal PdfCosDictionary Root
        {
            get
            {
                // A missing trailer, or a /Root reference to an object that ReadObjects didn't
                // parse, leaves root null and ends in the exception below.
                PdfCosObject root = trailer != null ? trailer[PdfNames.Root] : null;
                PdfCosIndirectReference reference = root as PdfCosIndirectReference;
                if (reference != null)
                {
                    PdfCosObject resolved;
                    objects.TryGetValue(reference.ObjectNumber, out resolved);
                    root = resolved;
                }

                PdfCosDictionary dictionary = root as PdfCosDictionary;
                if (dictionary == null)
                {
                    throw new ArgumentException("The FDF stream has no catalog.");
                }

                return dictionary;
            }
        }

        /// <summary>
        /// Checks the "%FDF-" header at the start of the data.
        /// </summary>
        internal bool ReadHeader(long start)
        {
            // The header must be the very first characters of the decoded text.
            text = System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(data.ToArray());
            if (!text.StartsWith("%FDF-"))
            {
                throw new ArgumentException("The stream is not an FDF file.");
            }

            return true;
        }

        /// <summary>
        /// Finds the offset of every object from its "n g obj" header.
        /// </summary>
        internal void ReadCrossReference()
        {
            // The lookbehind stops a match from starting inside a longer number, and \b rejects
            // "obj" followed by a word character. Group 1 is the object number, and the generation
            // is matched but not kept. For "12 0 obj" at text index 340, offsets[12] becomes 340.
            System.Text.RegularExpressions.Regex header = new System.Text.RegularExpressions.Regex(@"(?<![0-9])([0-9]+)\s+[0-9]+\s+obj\b");
            foreach (System.Text.RegularExpressions.Match match in header.Matches(text))
            {
                // A later header with the same number overwrites the earlier offset, so the last
                // one in the file wins; a digit run too large for long makes long.Parse throw.
                offsets[long.Parse(match.Groups[1].Value)] = match.Index;
            }
        }

        /// <summary>
        /// Reads the dictionary after the last "trailer" keyword.
        /// </summary>
        internal void ReadTrailer()
        {
            // Taking the last "trailer" reads the final trailer of a file with appended sections.
            // If the keyword or the "<<" after it is missing, trailer stays null and Root later
            // throws.
            int index = text.LastIndexOf("trailer");
            if (index >= 0)
            {
                int open = text.IndexOf("<<", index);
                if (open >= 0)
                {
                    data.Position = open + 2;
                    trailer = parser.ReadDictionary(buffer, 0, 0);
                }
            }
        }

        /// <summary>
        /// Reads every object found by ReadCrossReference.
        /// </summary>
        internal void ReadObjects()
        {
            foreach (KeyValuePair<long, long> entry in offsets)
            {
                data.Position = entry.Value;
                // Each read starts at an "n g obj" header, and a null result is skipped, which
                // leaves that number out of objects.
                PdfCosObject value = parser.ReadIndirectObject(buffer, true);
                if (value != null)
                {
                    objects[entry.Key] = value;
                }
            }
        }
    }
}
