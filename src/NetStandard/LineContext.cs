/*
 * Decodes LZW-compressed data, in the PDF style with a clear code of 256, an end-of-data code of
 * 257 and the /EarlyChange setting. Initialize builds the code table and picks a bit reader.
 * ReduceContext copies the table's width, codes and next free entry into working fields. The
 * AllocateStream loop then reads codes, grows the table and writes each expanded string to the
 * output. Decoding can stop early and later resume through PrintBitmap, which clears the
 * end-of-data flag. ReduceAction takes a separate path, passing input in chunks to an external
 * encoder object.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Cryptography;
using System.IO;
using System.Linq;

namespace Mivoza.Pdf.NetStandard
{
    class LineContext
    {
        /// <summary>
        /// Starting code width, set to 9 by the constructor and reused after every clear code.
        /// Despite the name it is not the upper limit; widths grow to at most 12.
        /// </summary>
        private int _maxBits;
        private DiskScope _table;
        private BitStreamReader _bitReader;
        /// <summary>
        /// Working copies of the table state, loaded by ReduceContext and changed only by the
        /// decode loop.
        /// </summary>
        private int _codeLength;
        private int _code;
        private int _previousCode;
        private int _nextCode;
        private int _outputLength;

        #region Constructors

        internal LineContext(PdfCosDictionary parms)
            : this(parms, false)
        {

        }

        internal LineContext(PdfCosDictionary parms, bool useObjectDictionary)
        {
            _maxBits = 9;

            Initialize(parms, useObjectDictionary);

        }
        #endregion

        #region Properties
        internal int MaxBits
        {
            get { return _maxBits; }
            // Also pushes the width into the table so the next ReduceContext picks it up.
            set { _maxBits = value; _table.CodeWidth = _maxBits; }
        }
        #endregion

        #region Methods

        internal void Initialize(PdfCosDictionary parms, bool useObjectDictionary)
        {
            if (_table == null)
            {
                _table = new DiskScope();
            }

            _table.IsEndOfData = false;
            // /EarlyChange defaults to 1 when there are no parameters or the key is absent; it
            // shifts each width increase one code earlier.
            _table.EarlyChangeValue = (parms == null ? 1 : parms.GetKeyValueAsInt("/EarlyChange", 1));

            // Codes 0 to 255 are roots: one-byte strings whose first and last byte are the code
            // itself, with no prefix.
            for (var i = 0; i < 256; i++)
            {
                _table.StringTable[i].LastByte = (byte)i;
                _table.StringTable[i].FirstByte = (byte)i;
                _table.StringTable[i].StringLength = 1;
                _table.StringTable[i].PrefixCode = -1;
            }

            for (var i = 256; i < _table.StringTable.Length; i++)
            {
                _table.StringTable[i].LastByte = 0;
                _table.StringTable[i].FirstByte = 0;
                _table.StringTable[i].StringLength = 0;
                _table.StringTable[i].PrefixCode = -1;
            }

            _table.CodeWidth = _maxBits;
            _table.CurrentCode = -1;
            // 256 and 257 are reserved for clear and end of data, so the first learned string goes
            // in entry 258.
            _table.NextFreeEntry = 258;
            _table.PreviousCode = -1;

            if (useObjectDictionary)
            {
                _bitReader = new RegistryCollection();
            }
            else
            {
                _bitReader = new BitStreamReader();
            }
            
        }

        internal void PrintBitmap()
        {
            _table.IsEndOfData = false;
        }

        internal void ReduceContext()
        {
            // Must run before the two-argument AllocateStream, which reads these fields without
            // loading them itself.
            _codeLength = _table.CodeWidth;
            _code = _table.CurrentCode;

            _previousCode = _table.PreviousCode;
            _nextCode = _table.NextFreeEntry;

            _outputLength = 0;
        }
        #endregion

        #region ... AllocateStream ...
        internal PdfBlockStream AllocateStream(Stream input)
        {
            ReduceContext();

            var output = new PdfBlockStream();
            AllocateStream(input, output);
            output.Position = 0;
            return output;
        }

        internal void AllocateStream(Stream input, Stream output)
        {
            _bitReader.StartReading(input);

            while (true)
            {
                if (_table.IsEndOfData) break;

                _code = _bitReader.ReadBits(_codeLength);

                if (_code == -1) break;
                // Once all input bytes are consumed and the reader reports nothing left, decoding
                // stops and is marked finished.
                if (input.Length == input.Position)
                {
                    if (_bitReader.NoMoreData)
                    {
                        _table.IsEndOfData = true;
                        return;
                    }

                }

                if (_code == 257)
                {
                    _table.IsEndOfData = true;
                    return;
                }

                //begin new table reset  
                if (_code == 256)
                {
                    _codeLength = _maxBits;
                    _nextCode = 258;
                    _previousCode = -1;
                    continue;
                }

                //a code must refer to an entry that already exists or is the next one to be added
                if (_code < 0 || _code >= _table.StringTable.Length)
                {
                    break;
                }
                // With no previous code, only a single-byte root is accepted. Otherwise the code
                // may be at most the entry about to be created.
                if (_previousCode == -1 ? _code > 255 : _code > _nextCode)
                {
                    break;
                }

                //this initiates the first item   
                if (_previousCode == -1)
                {
                    _previousCode = _code;
                }
                else
                {
                    //if dictionary is full then stop
                    if (_nextCode >= _table.StringTable.Length)
                    {
                        break;
                    }


                    // The new entry is the previous string plus one byte, so it inherits the
                    // previous string's first byte and is one byte longer.
                    _table.StringTable[_nextCode].PrefixCode = (int)_previousCode;
                    _table.StringTable[_nextCode].FirstByte = _table.StringTable[_previousCode].FirstByte;
                    _table.StringTable[_nextCode].StringLength = (ushort)(_table.StringTable[_previousCode].StringLength + 1);


                    if (_code < _nextCode)
                    {
                        _table.StringTable[_nextCode].LastByte = _table.StringTable[_code].FirstByte;
                    }
                    else if (_code == _nextCode)
                    {
                        _table.StringTable[_nextCode].LastByte = _table.StringTable[_nextCode].FirstByte;
                    }

                    _nextCode++;

                    // With EarlyChange 1 at width 9, the limit is 512 - 1 - 1 = 510, so the width
                    // becomes 10 when the next code reaches 511. With EarlyChange 0 this happens
                    // at 512.
                    if (_nextCode > ((1 << _codeLength) - _table.EarlyChangeValue - 1))
                    {
                        _codeLength++;
                        if (_codeLength > 12)
                        {
                            _codeLength = 12;
                        }
                    }

                    _previousCode = _code;
                }

                //codes above 255 expand to a string from the dictionary
                if (_code > 255)
                {
                    _outputLength = _table.StringTable[_code].StringLength;

                    _table.OutputPosition = 0;
                    _table.OutputLength = _outputLength;

                    var v = _table.OutputLength;

                    // Follows prefix links from the end of the string back to the start, filling
                    // the buffer right to left. For 258 = "AA", it writes index 1 from entry 258
                    // and index 0 from root 65, then stops at prefix -1.
                    do
                    {
                        _table.OutputBytes[--v] = _table.StringTable[_code].LastByte;
                        _code = _table.StringTable[_code].PrefixCode;
                        if (_code < 0) break;
                    }
                    while (v > 0);
                }
                else
                {
                    _table.OutputBytes[0] = (byte)_code;
                    _table.OutputPosition = 0;
                    _table.OutputLength = 1;
                }

                // Writes the decoded bytes in order. The position is kept in the table so the
                // bytes can be written out step by step.
                while (_table.OutputPosition < _table.OutputLength)
                {
                    output.WriteByte(_table.OutputBytes[_table.OutputPosition++]);
                }
            }

        }
        #endregion

        #region ... DecompressStream ...
        internal void ReduceAction(PdfStream indata, Stream outdata)
        {
            // Input is read in 1 MiB chunks until Read returns 0. Each chunk goes to EncodeBytes,
            // and EndEncode finishes the output written to outdata.
            var inbuffer = new byte[1024 * 1024];
            var decompressor = new PageDictionary(new ToolboxDictionary(outdata), "");

            var bs2 = decompressor.CreateHashTable();
            var bs3 = decompressor.BeginEncode();

            var size = indata.Read(inbuffer, 0, inbuffer.Length);
            while (size > 0)
            {
                var inflated = decompressor.EncodeBytes(inbuffer, 0, size);
                size = indata.Read(inbuffer, 0, inbuffer.Length);
            }

            decompressor.EndEncode();
        }
        #endregion
    }

}
