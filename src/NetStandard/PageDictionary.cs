/*
 * Implements LZW coding with 9- to 12-bit codes over the byte buffer of a ToolboxDictionary
 * manager that both directions share. Decoding reads codes from manager.rawBuffer at rawPosition,
 * rebuilds the string table in decodeTable, where each entry links to its prefix entry, and writes
 * the strings into the caller's array, resuming a string cut off by a short array on the next
 * call. Encoding matches byte strings through an open-addressed hashTable, packs codes MSB-first
 * into manager.rawBuffer and flushes it through the manager when it nears full. BeginDecode or
 * BeginEncode must run before the matching work, EndEncode writes the tail, and ResetCodec or
 * EndCodec drop the tables.
 */
using System;

namespace Mivoza.Pdf.NetStandard{
    // variable length code encoder and decoder.

    internal class PageDictionary
    {
        const short MinBits = 9;            // initial code size

        const short MaxBits = 12;           // maximum code size
        const short ClearCode = 256;        // 0..255 are reserved for literals
        const short EndCode = 257;          // end of information
        const short FirstCode = 258;        // start of normal codes

        const short MaxCode = 4096 - 1;     // maximum code
        const short InitialMaxCode = 511;   // maximum code for 9 bit codes

        const int HashSize = 9001;          // hash table size (prime)
        const int HashShift = 5;            // hash shift
        const int CodeTableSize = 5119;     // size of arrays

        const int CheckGap = 10000;         // input bytes between ratio checks

        /// <summary>
        /// Decoder string table indexed by code; entries 0..255 are single bytes set up once,
        /// entries from FirstCode on are cleared and refilled after every clear.
        /// </summary>
        private PageDictionary.DecodeEntry[] decodeTable;

        /// <summary>
        /// Set by PreDecode when the raw data starts with a zero byte followed by a byte with its
        /// low bit set; ResetCodec turns it off again.
        /// </summary>
        private bool compatMode = false;
    
        /// <summary>
        /// Current code width in bits, 9 to 12, shared by the encoder and decoder paths.
        /// </summary>
        private short codeBits;
        private short currentMaxCode;
        /// <summary>
        /// Next code the encoder will assign; reaching 4094 clears the table.
        /// </summary>
        private short nextCode;

        /// <summary>
        /// Pending bits: the encoder keeps unwritten bits at the bottom, the MSB decoder shifts raw
        /// bytes in at the bottom, the compat decoder adds them at the top.
        /// </summary>
        private int bitBuffer     = 0;      // current bits
        private int bitsInBuffer;      // bits used
        private int codeMask;      // mask for the current code size
        private int restartCount;      // characters left from previous code
        /// <summary>
        /// Raw input bits the decoder has not yet consumed, set to rawCount times 8 in PreDecode;
        /// GetNextCode returns EndCode once fewer than codeBits remain.
        /// </summary>
        private long bitsLeft;      
        private bool compatInitialized = false;

        /// <summary>
        /// Code whose string was cut off because the caller's array filled; restartCount holds how
        /// many of its bytes were already written.
        /// </summary>
        private int restartCode;
        /// <summary>
        /// Last decoded code, whose string the next table entry extends; -1 until the first literal
        /// after a clear.
        /// </summary>
        private int previousCode;
        /// <summary>
        /// Next decoder table slot to fill; when it passes maxCodeEntry the code width grows.
        /// </summary>
        private int freeEntry;
        private int maxCodeEntry;

        private int oldCode;        // last code

        /// <summary>
        /// Ratio tracking: inCount counts input bytes and outCount output bits since the last
        /// clear, ratio keeps the last measured value, checkpoint is the inCount at which the next
        /// measurement happens.
        /// </summary>
        private int checkpoint;
        private int ratio;
        private int inCount;
        private int outCount;

        /// <summary>
        /// Raw-buffer position past which EncodeBytes flushes before writing a code: rawBufferSize
        /// minus 5, 65531 for the 64 KiB buffer, leaving room for the at most two bytes one PutCode
        /// writes.
        /// </summary>
        private int       outputLimit;

        private PageDictionary.HashEntry[] hashTable;
        
        private ToolboxDictionary manager;
        
        /// <summary>
        /// When true, GetNextCode stops at the end of the raw data by returning EndCode instead of
        /// reading further.
        /// </summary>
        private bool checkBitsLeft = true;

        /// <summary>
        /// Keeps the manager whose raw buffer every encode and decode step reads or writes.
        /// </summary>
        internal PageDictionary(ToolboxDictionary manager, string name)
        {
            this.manager = manager;
        }
            
        /// <summary>
        /// Drops both tables and the compat state so the next BeginDecode or BeginEncode rebuilds
        /// them; always returns true.
        /// </summary>
        internal bool ResetCodec()
        {
            this.decodeTable = null;
            this.compatInitialized = false;
            this.hashTable = null;
            this.compatMode = false;
            return true;
        }

        internal bool BeginDecode(short scheme)
        {
            return this.PreDecode(scheme);
        }

        internal bool BeginEncode()
        {
            return this.PreEncode();
        }

        internal bool EndEncode()
        {
            return this.PostEncode();
        }

        internal void  EndCodec()
        {
            this.Cleanup();
        }

        /// <summary>
        /// Builds decodeTable once: codes 0..255 become one-byte strings whose chains end with next
        /// -1, and the ClearCode and EndCode slots are zeroed; later calls keep the existing table.
        /// </summary>
        private bool SetupDecoder()
        {
            if (this.decodeTable == null)
            {
                this.decodeTable = new PageDictionary.DecodeEntry[CodeTableSize];

                // The loop runs 256 times, data 255 down to 0, because the test reads data before
                // decrementing it.
                int data = 255;
                do
                {
                    this.decodeTable[data].value = (byte)data;
                    this.decodeTable[data].firstChar = (byte)data;
                    this.decodeTable[data].length = 1;
                    this.decodeTable[data].next = -1;
                } while ((data--) != 0);
                System.Array.Clear(this.decodeTable, ClearCode, 2);
            }
            return true;
        }

        // prepare the decoder for a new strip
       
        private bool PreDecode(short scheme)
        {
            if (this.decodeTable == null)
            {
                bool res = this.SetupDecoder();
            }

            // compatInitialized keeps SetupDecoder from running again for later strips that start
            // the same way; any other start clears that flag.
            if (this.manager.rawBuffer[0] == 0
                && (this.manager.rawBuffer[1] & 1) != 0)
            {
                if (!this.compatInitialized)
                {
                    this.compatMode = true;
                    bool res = this.SetupDecoder();
                    this.compatInitialized = true;
                }
                this.currentMaxCode = InitialMaxCode;
            }
            else
            {
                this.currentMaxCode = InitialMaxCode - 1;
                this.compatInitialized = false;
            }
            
            this.codeBits = MinBits;
            this.bitsInBuffer      = 0;
            this.bitBuffer      = 0;
            this.restartCount = 0;
            this.codeMask = InitialMaxCode;
            // Total input bits, e.g. rawCount 1000 gives 8000; the long cast keeps the shift from
            // overflowing int for large counts.
            this.bitsLeft = (long)this.manager.rawCount << 3 ;
            this.freeEntry = FirstCode;
            // Forgets every code learned in the previous strip while keeping the 258 fixed entries
            // 0..257.
            System.Array.Clear(this.decodeTable, this.freeEntry, CodeTableSize - FirstCode);
            
            // With -1 here a data code arriving before any literal fails the prefix bounds check
            // in DecodeCore, so input has to begin with ClearCode.
            this.previousCode = -1;
            this.maxCodeEntry = this.codeMask - 1;
            return true;
        }

        /// <summary>
        /// Decodes with codes read most-significant bit first and strings written in forward order.
        /// </summary>
        private bool Decode(byte[] buffer, int offset, int count)
        {
            bool result = this.DecodeCore(buffer, offset, count, false, "LZWDecode");
            return result;
        }

        /// <summary>
        /// Decodes with codes read least-significant bit first and the compat rules for width
        /// growth and cut-off strings.
        /// </summary>
        private bool DecodeCompat(byte[] buffer, int offset, int count)
        {
            bool result = this.DecodeCore(buffer, offset, count, true, "LZWDecodeCompat");
            return result;
        }

        /// <summary>
        /// Fills buffer[offset..offset+count) with decoded bytes, first finishing any string cut
        /// off by the previous call; returns true when the array is full or EndCode is reached,
        /// false on a bad code, a table index out of range, or any other stop short of count.
        /// </summary>
        private bool DecodeCore(byte[] buffer, int offset, int count, bool compat, string module)
        {
            short code = 0;   // working code.

            // A nonzero restartCount means restartCode's string was only partly written; fragment
            // is how many of its bytes remain, e.g. length 10 with 4 written leaves 6.
            if (this.restartCount != 0)
            {
                // resume the string left over from the previous call
                int tailp;
                tailp = this.restartCode;

                int fragment;
                fragment = this.decodeTable[tailp].length - this.restartCount;
                // Still too many to fit: walk back from the string's end until the chain covers
                // only the next count bytes, write those, and add count to restartCount for the
                // following call.
                if (fragment > count)
                {
                    this.restartCount += count;
                    int context;
                    do
                    {
                        tailp = this.decodeTable[tailp].next;
                        context = fragment - 1; fragment = context;
                    } while ((context) > count && tailp != -1);
                    if (compat || tailp != -1)
                    {
                        int rem = count;
                        int view;
                        do
                        {
                            buffer[offset + --rem] = this.decodeTable[tailp].value;
                            tailp = this.decodeTable[tailp].next;
                            view = count - 1; count = view;
                        } while (view != 0 && (compat || tailp != -1));
                    }
                    return true;
                }

                // The rest fits: move offset past it and write its fragment bytes backwards from
                // offset-1, since the chain runs from the last byte toward the first.
                offset += fragment;
                count -= fragment;
                int see = 0;
                int trace;
                do
                {
                    buffer[offset + --see] = this.decodeTable[tailp].value;
                    tailp = this.decodeTable[tailp].next;
                    trace = fragment - 1; fragment = trace;
                } while ((trace) != 0 && (compat || tailp != -1));
                this.restartCount = 0;
            }

            // Each pass reads one code; GetNextCode gives EndCode once the raw bits run out, which
            // ends the loop.
            while (count > 0)
            {
                this.GetNextCode(out code, compat);
                if (code == EndCode)
                {
                    break;
                }
                if (code == ClearCode)
                {
                    // process clear
                    do
                    {
                        // A run of ClearCodes resets table and width each time; the first code
                        // after it must be a literal, written directly and made previousCode
                        // without a new entry because there is no prefix yet.
                        this.freeEntry = FirstCode;
                        System.Array.Clear(this.decodeTable, this.freeEntry, CodeTableSize - FirstCode);
                
                        this.codeBits = MinBits;
                        this.codeMask = InitialMaxCode;
                        this.maxCodeEntry = this.codeMask - (compat ? 0 : 1);
                        this.GetNextCode(out code, compat);
                    }while (code == ClearCode);
                    
                    if (code == EndCode)
                    {
                        break;
                    }
                    // The table is empty right after a clear, so any code from FirstCode up is
                    // rejected.
                    if (code > ClearCode)
                    {
                        return false;
                    }
                    buffer[offset] = (byte)code;
                    offset++;
                    count--;
                    this.previousCode = code;
                    continue;
                }
                int base_x = code;

                if (this.freeEntry < 0 || this.freeEntry >= CodeTableSize)
                {
                    return false;
                }
                // Every data code adds one entry, previousCode's string plus one byte, so the new
                // entry's next, firstChar and length come from previousCode.
                this.decodeTable[this.freeEntry].next = this.previousCode;

                if (this.decodeTable[this.freeEntry].next < 0 || this.decodeTable[this.freeEntry].next >= CodeTableSize)
                {
                    return false;
                }
                this.decodeTable[this.freeEntry].firstChar = this.decodeTable[this.decodeTable[this.freeEntry].next].firstChar;
                this.decodeTable[this.freeEntry].length = (short)(this.decodeTable[this.decodeTable[this.freeEntry].next].length + 1);
                // The appended byte is the first byte of the current code's string; when code
                // equals freeEntry, the entry being built, that string starts like previousCode's,
                // e.g. previous "ab" with code = freeEntry decodes to "aba".
                this.decodeTable[this.freeEntry].value = base_x < this.freeEntry ? this.decodeTable[base_x].firstChar : this.decodeTable[this.freeEntry].firstChar;
                
                // Past maxCodeEntry the width grows by one bit, capped at 12; with 9 bits the mask
                // is 511 and the limit 510, or 511 in compat mode, so the non-compat path widens
                // one code earlier.
                if ((++this.freeEntry) > this.maxCodeEntry)
                {
                    if ((++this.codeBits) > MaxBits)
                    {
                        this.codeBits = MaxBits;
                    }
                    this.codeMask = MaxCodeFor(this.codeBits);
                    this.maxCodeEntry = this.codeMask - (compat ? 0 : 1);
                }
                // Set after the entry is added so the next code extends this one.
                this.previousCode = code;

                if (code >= ClearCode)
                {
                    int hold = offset;

                    // A zero length means the code points at a slot not filled yet, so the input
                    // is rejected.
                    if (this.decodeTable[base_x].length == 0)
                    {
                        return false;
                    }
                    if (compat)
                    {
                        // output backwards.
                        if (this.decodeTable[base_x].length > count)
                        {
                            // The string does not fit: keep the code for resuming, walk back to
                            // the entry whose length equals count, write those first count bytes
                            // backwards and stop.
                            this.restartCode = code;
                            do
                            {
                                base_x = this.decodeTable[base_x].next;
                            } while (this.decodeTable[base_x].length > count);
                            this.restartCount = count;
                            int rem = count;
                            int view;
                            do
                            {
                                buffer[offset + --rem] = this.decodeTable[base_x].value;
                                base_x = this.decodeTable[base_x].next;
                                view = count - 1; count = view;
                            } while (view != 0);
                            break;
                        }
                        // Move offset past the whole string first, then write backwards from its
                        // end down to hold, the string's start.
                        offset += this.decodeTable[base_x].length;
                        count -= this.decodeTable[base_x].length;
                        int context = offset;
                        do
                        {
                            buffer[--context] = this.decodeTable[base_x].value;
                            base_x = this.decodeTable[base_x].next;
                            if (base_x == -1)
                            {
                                break;
                            }
                        } while (context > hold);
                    }
                    else
                    {
                        // output forwards
                        if (this.decodeTable[base_x].length > count)
                        {
                            // Same cut-off handling as the compat branch, except that a chain
                            // reaching -1 ends this call's decoding early.
                            this.restartCode = code;
                            do
                            {
                                base_x = this.decodeTable[base_x].next;
                            } while (base_x != -1 && this.decodeTable[base_x].length > count);
                            if (base_x == -1)
                            {
                                break;
                            }
                            this.restartCount = count;
                            int rem2 = count;
                            int view2;
                            do
                            {
                                buffer[offset + --rem2] = this.decodeTable[base_x].value;
                                base_x = this.decodeTable[base_x].next;
                                view2 = count - 1; count = view2;
                            } while (view2 != 0 && base_x != -1);
                            if (base_x == -1)
                            {
                                break;
                            }
                            this.HandleOverflow();
                            break;
                        }

                        // Writes the string from its last byte at offset+size-1 down to offset,
                        // e.g. a 3-byte string fills offset+2, offset+1, then offset.
                        int size = this.decodeTable[base_x].length;
                        int ptr = size;
                        do
                        {
                            int context = this.decodeTable[base_x].value;
                            base_x = this.decodeTable[base_x].next;
                            buffer[offset + --ptr] = (byte)context;
                        } while (base_x != -1 && ptr > 0);
                        // If the chain has not ended after size bytes, the loop stops without
                        // advancing offset, so count stays above 0 and the call returns false
                        // unless code is EndCode.
                        if (base_x != -1)
                        {
                            this.HandleOverflow();
                            break;
                        }
                        offset += size;
                        count -= size;
                    }
                }
                else
                {
                    // Literal codes are single bytes; the entry added above has already recorded
                    // previousCode's string plus this byte.
                    buffer[offset] = (byte)code;
                    offset++;
                    count--;
                }
            }
            // Leftover room is accepted only when EndCode ended the data; any other early stop
            // returns false.
            if (count > 0)
            {
                if (code == EndCode)
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        // encoder functions

        internal bool CreateHashTable()
        {
            // A new array holds key 0 in every slot, which is a real key for byte 0 after code 0,
            // so PreEncode's ClearHash must mark the slots empty before use.
            this.hashTable = new PageDictionary.HashEntry[HashSize];
            return true;
        }

        // initialize for a run
        private bool PreEncode()
        {
            if (this.hashTable == null)
            {
                bool res = this.CreateHashTable();
            }
            
            this.codeBits  = MinBits;     // initial code size
            this.currentMaxCode = InitialMaxCode;   // maximum code
        
            this.nextCode   = FirstCode; // next code

            this.bitsInBuffer      = 0; // bits used
            this.bitBuffer      = 0; // current bits
        
            this.checkpoint            = CheckGap;
            this.ratio            = 0;
            this.inCount        = 0;
            this.outCount        = 0;
            this.outputLimit      = this.manager.rawBufferSize - 1 - 4;
            this.ClearHash();

            this.oldCode     = -1;

            return true;
        }

        // flush remaining codes
        private bool PostEncode()
        {
            // Flushing pending bytes first leaves the whole buffer for the last codes, which take
            // at most five bytes: two for oldCode, two for EndCode and one partial byte.
            if (this.manager.rawPosition > 0)
            {
                this.manager.rawCount = this.manager.rawPosition;
                this.manager.FlushRawBuffer();
                this.manager.rawPosition = 0;
            }
            if (this.oldCode != -1)
            {
                // send remaining code.
                this.PutCode(this.oldCode);
                this.oldCode = -1;
            }
            
            this.PutCode(EndCode);

            // flush remaining bits
            if (this.bitsInBuffer > 0)
            {
                // Pads the last partial byte with zeros on the right, e.g. 3 pending bits 101
                // become 10100000.
                this.manager.rawBuffer[this.manager.rawPosition] = (byte)(this.bitBuffer << (8 - this.bitsInBuffer));
                this.manager.rawPosition++;
            }

            this.manager.rawCount = this.manager.rawPosition;
            this.manager.FlushRawBuffer();
            return true;
        }

        // do the actual encode
        internal bool EncodeBytes(byte[] buffer, int offset, int count)
        {
            // string table index and character to append

            if (this.oldCode == -1 && count > 0)
            {
                // first time only
                this.PutCode(ClearCode);
                // The first byte of a run becomes the current string once ClearCode has been
                // written.
                this.oldCode = buffer[offset];
                offset++;
                count--;
                this.inCount++;
            }

            // encoder loop:
            while (count > 0)
            {
                int encoded = buffer[offset];
                offset++;
                count--;
                this.inCount++;
                int key, index;
                // key packs byte and prefix code uniquely, e.g. byte 65 after code 66 gives
                // 65*4096+66 = 266306; index mixes them into a slot, 2080 XOR 66 = 2146.
                key = (encoded << MaxBits) + this.oldCode;
                index = (encoded << HashShift) ^ this.oldCode;

                if (index >= HashSize)
                {
                    index = index - HashSize;
                }

                if (this.hashTable[index].key == key)
                {
                    // found in table
                    this.oldCode = this.hashTable[index].code;
                    continue;
                }
                // Slot held by another pair: probe downward by HashSize - index with wraparound
                // until the pair or an empty slot is found, e.g. from 2146 the step is 6855,
                // giving 4292, then 6438; at index 0 that step would be a full cycle, so 1 is
                // used.
                if (this.hashTable[index].key >= 0)
                {
                    // secondary hash
                    int disp = HashSize - index;
                    if (index == 0)
                    {
                        disp = 1;
                    }
                    bool found = false;
                    do
                    {
                        index -= disp;
                        if (index < 0)
                        {
                            index += HashSize;
                        }
                        if (this.hashTable[index].key == key)
                        {
                            this.oldCode = this.hashTable[index].code;
                            found = true;
                            break;
                        }

                    } while (this.hashTable[index].key >= 0);
                    if (found)
                    {
                        continue;
                    }
                }
                // Flush before writing a code once past outputLimit, so PutCode never runs past
                // the end of rawBuffer.
                if (this.manager.rawPosition > this.outputLimit)
                {
                    // if output buffer full
                    this.manager.rawCount = this.manager.rawPosition;
                    bool res = this.manager.FlushRawBuffer();
                    this.manager.rawPosition = 0;
                }

                this.PutCode(this.oldCode);

                this.oldCode = encoded;

                // index is the empty slot where the probe stopped, so the new pair lands where a
                // later lookup of it will search.
                this.hashTable[index].code = this.nextCode;
                this.nextCode++;
                this.hashTable[index].key = key;

                // At nextCode 4094 the table is full: ClearCode goes out at the current width,
                // then width and counters reset, matching a decoder that resets after reading it.
                if (this.nextCode == MaxCode - 1)
                {
                    // clear table
                    this.ClearHash();
                    this.ratio = 0;
                    this.inCount = 0;
                    this.outCount = 0;
                    this.nextCode = FirstCode;
                    this.PutCode(ClearCode);
                    this.codeBits = MinBits;
                    this.currentMaxCode = InitialMaxCode;
                }
                else if (this.nextCode > this.currentMaxCode)
                {
                    // Width grows once nextCode passes the current maximum, e.g. after 511 is
                    // assigned nextCode 512 moves to 10 bits with maximum 1023.
                    this.codeBits++;
                    this.currentMaxCode = (short)MaxCodeFor(this.codeBits);
                }
                else if (this.inCount >= this.checkpoint)
                {
                    // check the compression ratio
                    this.checkpoint = this.inCount + CheckGap;
                    int size;
                    // Above 2^23 - 1 bytes, inCount << 8 would pass the int range, so outCount >>
                    // 8 divides instead; a zero quotient gives int.MaxValue, which keeps the table
                    // this time.
                    if (this.inCount > (1 << 23) - 1)
                    {
                        size = this.outCount >> 8;
                        size = size == 0 ? int.MaxValue : this.inCount / size;
                    }
                    else
                    {
                        size = (this.inCount << 8) / this.outCount;
                    }
                    if (size <= this.ratio)
                    {
                        this.ClearHash();
                        this.ratio = 0;
                        this.inCount = 0;
                        this.outCount = 0;
                        this.nextCode = FirstCode;
                        this.PutCode(ClearCode);
                        this.codeBits = MinBits;
                        this.currentMaxCode = InitialMaxCode;
                    }
                    else
                    {
                        this.ratio = size;
                    }
                }
            }
            return true;
        }

        // release tables
       
        private void Cleanup()
        {
            this.decodeTable = null;
            this.hashTable = null;
        }

        // returns an integer bitmask with the rightmost n bits set to 1

        private static int MaxCodeFor(int bits)
        {
            return (1 << bits) - 1;
        }

        // writes a code to the output, keeping track of the number of bits.
        // puts the data out 8 bits-at-a-time rather than 16.

        private void PutCode(int code)
        {
            // The new code goes below the pending bits; one byte is always written and a second
            // when 8 or more bits remain, e.g. a 9-bit code with none pending writes 1 byte and
            // keeps 1 bit, a 12-bit code with 7 pending writes 2 and keeps 3.
            this.bitBuffer = ((this.bitBuffer << this.codeBits) | code);
            this.bitsInBuffer += this.codeBits;

            this.manager.rawBuffer[this.manager.rawPosition] = (byte)(this.bitBuffer >> (this.bitsInBuffer - 8));
            this.manager.rawPosition++;
            this.bitsInBuffer -= 8;
            if (this.bitsInBuffer >= 8)
            {
                this.manager.rawBuffer[this.manager.rawPosition] = (byte)(this.bitBuffer >> (this.bitsInBuffer - 8));
                this.manager.rawPosition++;
                this.bitsInBuffer -= 8;
            }
            // outCount is kept in bits, which the ratio check relies on.
            this.outCount += this.codeBits;
        }

        /// <summary>
        /// Sets key -1 in all 9001 slots: the unrolled loop clears slots 9000 down to 1 in 1125
        /// passes of eight, ending with decoder 0 and context 1, and the tail loop clears slot 0.
        /// </summary>
        private void ClearHash()
        {
            int decoder = 9000;
            int context = 8993;
            do
            {
                context -= 8;

                this.hashTable[decoder - 7].key = -1;
                this.hashTable[decoder - 6].key = -1;
                this.hashTable[decoder - 5].key = -1;
                this.hashTable[decoder - 4].key = -1;
                this.hashTable[decoder - 3].key = -1;
                this.hashTable[decoder - 2].key = -1;
                this.hashTable[decoder - 1].key = -1;
                this.hashTable[decoder].key = -1;

                decoder -= 8;
            } while (context >= 0);
            context += 8;
           
            while (context > 0)
            {
                this.hashTable[decoder].key = -1;
                context--;
                decoder--;
            }
        }

        // get the next code.  Generates code 257 when the input is exhausted.
        private void GetNextCode(out short code, bool compat)
        {
            if (this.checkBitsLeft)
            {
                // Fewer bits left than the current width means the data is used up, e.g. 3 raw
                // bytes give 24 bits, two 9-bit codes use 18, and the 6 left yield EndCode.
                if (this.bitsLeft < this.codeBits)
                {
                    code = EndCode;
                    return;
                }
                if (compat)
                {
                    this.GetCodeCompat(out code);
                }
                else
                {
                    this.GetCodeMsb(out code);
                }
                this.bitsLeft -= this.codeBits;
                return;
            }

            if (compat)
            {
                this.GetCodeCompat(out code);

            }
            else
            {
                this.GetCodeMsb(out code);
            }
        }

        /// <summary>
        /// Shifts one or two raw bytes in below the pending bits and takes the code from the top;
        /// e.g. with nothing pending and 9-bit codes two bytes are read, the code is those 16 bits
        /// shifted right by 7 and masked to 511, and 7 bits stay pending.
        /// </summary>
        private void GetCodeMsb(out short code)
        {
            this.bitBuffer = (this.bitBuffer << 8) | this.manager.rawBuffer[this.manager.rawPosition];
            this.manager.rawPosition++;
            this.bitsInBuffer += 8;
            if (this.bitsInBuffer < this.codeBits)
            {
                this.bitBuffer = (this.bitBuffer << 8) | this.manager.rawBuffer[this.manager.rawPosition];
                this.manager.rawPosition++;
                this.bitsInBuffer += 8;
            }
            code = (short)((this.bitBuffer >> (this.bitsInBuffer - this.codeBits)) & this.codeMask);
            this.bitsInBuffer -= this.codeBits;
        }

        /// <summary>
        /// Places new bytes above the pending bits, takes the code from the bottom and shifts it
        /// out, so codes are read least-significant bit first.
        /// </summary>
        private void GetCodeCompat(out short code)
        {
            this.bitBuffer |= this.manager.rawBuffer[this.manager.rawPosition] << this.bitsInBuffer;
            this.manager.rawPosition++;
            this.bitsInBuffer += 8;
            if (this.bitsInBuffer < this.codeBits)
            {
                this.bitBuffer |= this.manager.rawBuffer[this.manager.rawPosition] << this.bitsInBuffer;
                this.manager.rawPosition++;
                this.bitsInBuffer += 8;
            }
            code = (short)(this.bitBuffer & this.codeMask);
            this.bitBuffer >>= this.codeBits;
            this.bitsInBuffer -= this.codeBits;
        }

        private void HandleOverflow()
        {

        }

        /// <summary>
        /// A string is stored as its last byte plus a link to the entry for the string one byte
        /// shorter, so writing it walks from its end back to its start.
        /// </summary>
        private struct DecodeEntry
        {
            internal int next;             // previous entry of the string
            internal short length;          // string size for code
            internal byte value;      // last character in string
            internal byte firstChar;      // first character in string
        }

        /// <summary>
        /// Real keys are byte &lt;&lt; 12 plus a prefix code and so never negative, which lets -1
        /// mark a free slot.
        /// </summary>
        private struct HashEntry
        {
            internal int key;       // string; -1 if none.
            internal short code;    // code value
        }
    }
}
