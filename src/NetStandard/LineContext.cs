using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Cryptography;
using System.IO;
using System.Linq;

namespace Mivoza.Pdf.NetStandard
{
    class LineContext
    {
        private int _maxBits;
        private DiskScope _table;
        private BitStreamReader _bitReader;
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
            // The table keeps its own copy of the width, which ReduceContext reads back.
            set { _maxBits = value; _table.AllocateStream = _maxBits; }
        }
        #endregion

        #region Methods

        internal void Initialize(PdfCosDictionary parms, bool useObjectDictionary)
        {
            if (_table == null)
            {
                _table = new DiskScope();
            }

            _table.PrintBitmap = false;
            // EarlyChange defaults to 1 when there are no parameters or the key is absent.
            _table.ReduceContext = (parms == null ? 1 : parms.GetKeyValueAsInt("/EarlyChange", 1));

            // Literal entries are one byte long and have no parent, which ends the back walk.
            for (var i = 0; i < 256; i++)
            {
                _table.OpenComponent[i].ReduceTemplate = (byte)i;
                _table.OpenComponent[i].UpdateDockingPane = (byte)i;
                _table.OpenComponent[i].SaveIcon = 1;
                _table.OpenComponent[i].DeployIcon = -1;
            }

            for (var i = 256; i < _table.OpenComponent.Length; i++)
            {
                _table.OpenComponent[i].ReduceTemplate = 0;
                _table.OpenComponent[i].UpdateDockingPane = 0;
                _table.OpenComponent[i].SaveIcon = 0;
                _table.OpenComponent[i].DeployIcon = -1;
            }

            _table.AllocateStream = _maxBits;
            _table.ReduceAction = -1;
            // Codes 256 and 257 are reserved for clear and end of data, so 258 is the first free
            // entry.
            _table.ReplacePackage = 258;
            _table.CloneAssistant = -1;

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
            _table.PrintBitmap = false;
        }

        internal void ReduceContext()
        {
            _codeLength = _table.AllocateStream;
            _code = _table.ReduceAction;

            _previousCode = _table.CloneAssistant;
            _nextCode = _table.ReplacePackage;

            _outputLength = 0;
        }
        #endregion

        #region ... AllocateStream ...
        internal PdfBlockStream AllocateStream(Stream input)
        {
            // The working state must be reset from the table before decoding starts.
            ReduceContext();

            var output = new PdfBlockStream();
            AllocateStream(input, output);
            // The caller reads the result from the start.
            output.Position = 0;
            return output;
        }

        internal void AllocateStream(Stream input, Stream output)
        {
            _bitReader.StartReading(input);

            while (true)
            {
                if (_table.PrintBitmap) break;

                _code = _bitReader.ReadBits(_codeLength);

                if (_code == -1) break;
                if (input.Length == input.Position)
                {
                    if (_bitReader.NoMoreData)
                    {
                        _table.PrintBitmap = true;
                        return;
                    }

                }

                if (_code == 257)
                {
                    _table.PrintBitmap = true;
                    return;
                }

                //begin new table reset  
                if (_code == 256)
                {
                    // A clear code keeps the old entries in place; they are overwritten as codes
                    // from 258 are reused.
                    _codeLength = _maxBits;
                    _nextCode = 258;
                    _previousCode = -1;
                    continue;
                }

                //a code must refer to an entry that already exists or is the next one to be added
                if (_code < 0 || _code >= _table.OpenComponent.Length)
                {
                    break;
                }
                // After a reset the first code must be a literal; after that a code may be at most
                // _nextCode.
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
                    if (_nextCode >= _table.OpenComponent.Length)
                    {
                        break;
                    }


                    // Each new entry is the previous string plus one byte: it links to the
                    // previous code, keeps its first byte and is one byte longer.
                    _table.OpenComponent[_nextCode].DeployIcon = (int)_previousCode;
                    _table.OpenComponent[_nextCode].UpdateDockingPane = _table.OpenComponent[_previousCode].UpdateDockingPane;
                    _table.OpenComponent[_nextCode].SaveIcon = (ushort)(_table.OpenComponent[_previousCode].SaveIcon + 1);


                    if (_code < _nextCode)
                    {
                        _table.OpenComponent[_nextCode].ReduceTemplate = _table.OpenComponent[_code].UpdateDockingPane;
                    }
                    else if (_code == _nextCode)
                    {
                        _table.OpenComponent[_nextCode].ReduceTemplate = _table.OpenComponent[_nextCode].UpdateDockingPane;
                    }

                    _nextCode++;

                    // Width grows once _nextCode passes (1 << _codeLength) - EarlyChange - 1. With
                    // 9 bits and EarlyChange 1 that limit is 510, so the switch to 10 bits happens
                    // when _nextCode reaches 511; with EarlyChange 0 it happens at 512. Width
                    // never exceeds 12 bits.
                    if (_nextCode > ((1 << _codeLength) - _table.ReduceContext - 1))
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
                    _outputLength = _table.OpenComponent[_code].SaveIcon;

                    _table.InsertContext = 0;
                    _table.TestFile = _outputLength;

                    var v = _table.TestFile;

                    // Entries hold only their last byte, so the string is filled from the end by
                    // following the parent links back to a literal, whose parent is -1.
                    do
                    {
                        _table.AttachConnection[--v] = _table.OpenComponent[_code].ReduceTemplate;
                        _code = _table.OpenComponent[_code].DeployIcon;
                        if (_code < 0) break;
                    }
                    while (v > 0);
                }
                else
                {
                    _table.AttachConnection[0] = (byte)_code;
                    _table.InsertContext = 0;
                    _table.TestFile = 1;
                }

                while (_table.InsertContext < _table.TestFile)
                {
                    output.WriteByte(_table.AttachConnection[_table.InsertContext++]);
                }
            }

        }
        #endregion

        #region ... DecompressStream ...
        internal void ReduceAction(PdfStream indata, Stream outdata)
        {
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
