/*
 * Runs a codec object over a Stream in one of two directions chosen at construction: when mode is
 * DialogOptions.dataMap every call goes to Inflate, otherwise to Deflate. ReadCodecData pulls raw
 * bytes from baseStream into a 16384-byte work buffer and lets the codec fill the caller's array.
 * WriteCodecData points the codec at the caller's bytes and writes what it produces from the work
 * buffer to baseStream. The codec and work buffer are shared by all calls and keep their input and
 * output positions between them. On the write side, FlushCodec drains pending output before
 * ReleaseCodec ends the codec.
 */
using System;
using System.IO;

using Mivoza.Pdf;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard{
internal class OutlineScope
    {
        /// <summary>
        /// Size of the lazily allocated work buffer; it bounds how many bytes are read from or
        /// written to baseStream per codec call.
        /// </summary>
        private int bufferSize = 16384;
    
        
        private FileSite codec;

        /// <summary>
        /// Set once baseStream.Read returns 0 in ReadCodecData; after that no more reads are tried,
        /// and in the Inflate mode later reads return 0 at once.
        /// </summary>
        private bool endOfStream = false;

        /// <summary>
        /// Flush value passed to every Inflate or Deflate call on the read and write paths;
        /// FlushCodec passes OutlineEditor.namesInstance instead.
        /// </summary>
        private OutlineEditor flushMode;
        
        private DialogOptions mode;

        private SelectionSettings level;
        private byte[]  workBuffer ;
        private Stream  baseStream;

        private ResourceService codecService;

        internal OutlineScope(Stream baseStream, DialogOptions mode, SelectionSettings level)
        {
            this.flushMode    = OutlineEditor.currentUrl;
            this.baseStream   = baseStream;
            this.mode     = mode;
            this.level      = level;
            
            // Reading Codec here builds and starts the codec now, which ReadCodecData depends on
            // because it uses the codec field directly; zero available input makes the first read
            // refill from baseStream.
            this.Codec.inAvailable = 0;
        }

        /// <summary>
        /// Creates the codec on first use and starts it for the mode: StartInflate for dataMap,
        /// otherwise StartDeflate at the chosen level after handing it codecService.
        /// </summary>
        private FileSite Codec
        {
            get
            {
                if (this.codec == null)
                {
                    this.codec = new FileSite();
                    if (this.mode == DialogOptions.dataMap)
                    {
                        this.codec.StartInflate(true);
                    }
                    else
                    {
                        this.codec.addressToken = this.codecService;
                        this.codec.StartDeflate(this.level, true);
                    }
                }
                return this.codec;
            }
        }

        private byte[] WorkBuffer
        {
            get
            {
                if (this.workBuffer == null)
                {
                    this.workBuffer = new byte[this.bufferSize];
                }
                return this.workBuffer;
            }
        }

        /// <summary>
        /// Fills buffer[offset..offset+count) with codec output and returns how many bytes were
        /// produced; 0 means nothing came out, the stream ended, or the codec returned a result
        /// other than reasonCollection or namesInstance.
        /// </summary>
        internal int ReadCodecData(byte[] buffer, int offset, int count)
        {                      
            // A zero count returns before any argument check, so a null buffer with count 0 is not
            // rejected.
            if (count == 0)
            {
                return 0;
            }
            if (this.endOfStream && this.mode == DialogOptions.dataMap)
            {
                return 0;
            }            
            if (buffer == null)            
            {
                throw new System.ArgumentNullException("buffer");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            if (offset < buffer.GetLowerBound(0))
            {
                throw new ArgumentOutOfRangeException("offset");
            }
            if (offset + count > buffer.GetLength(0))
            {
                throw new ArgumentOutOfRangeException("count");
            }

            int result = 0;

            this.codec.outBuffer = buffer;
            this.codec.outOffset = offset;
            this.codec.outAvailable = count;
            // Only the input array is set here; inOffset and inAvailable carry over, so bytes read
            // on an earlier call and not yet used are fed before baseStream is read again.
            this.codec.inBuffer = this.WorkBuffer;
            
            do
            {
                // Refill only when the codec has used all buffered input; a Read of 0 marks the
                // end of baseStream.
                if (this.codec.inAvailable == 0 && !this.endOfStream)
                {
                    this.codec.inOffset = 0;
                    this.codec.inAvailable = this.baseStream.Read(this.workBuffer, 0, this.workBuffer.Length);
                    if (this.codec.inAvailable == 0)
                    {
                        this.endOfStream = true;
                    }                        
                }
                result = this.mode == DialogOptions.dataMap ? this.codec.Inflate(this.flushMode) : this.codec.Deflate(this.flushMode);
                // addressPosition after input has ended makes this call return 0, even if some
                // output was produced.
                if (this.endOfStream && result == (int)SelectionCriteria.addressPosition)
                {
                    return 0;
                }
                if (result != (int)SelectionCriteria.reasonCollection && result != (int)SelectionCriteria.namesInstance)
                {
                    return 0;
                }
                // Stops when nothing has reached the caller yet and either input has ended or the
                // codec reported namesInstance, e.g. count 512 with outAvailable still 512.
                if ((this.endOfStream || result == (int)SelectionCriteria.namesInstance) && this.codec.outAvailable == count)
                {
                    break;
                }
            } while (this.codec.outAvailable > 0 && !this.endOfStream && result == (int)SelectionCriteria.reasonCollection);

            if (this.codec.outAvailable > 0)
            {
                // Room left after input ended in the Inflate mode gets one more Inflate with the
                // namesInstance flush so the codec can emit what it still holds.
                if (this.endOfStream && this.mode == DialogOptions.dataMap)
                {
                    // feed end of block.
                    result = this.codec.Inflate(OutlineEditor.namesInstance);
                    if (result != (int)SelectionCriteria.reasonCollection && result != (int)SelectionCriteria.namesInstance)
                    {
                        return 0;
                    }
                }
            }
            // Bytes produced are the requested count minus the room left, e.g. count 4096 with
            // outAvailable 1000 gives 3096.
            result = count - this.codec.outAvailable;
            return result;
        }

        /// <summary>
        /// Feeds buffer[offset..offset+count) through the codec, writing its output to baseStream
        /// in work-buffer-sized pieces, and returns how many input bytes the codec left unused, 0
        /// when all were taken; 0 is also returned when the codec returns an unexpected result.
        /// </summary>
        internal int WriteCodecData(byte[] buffer, int offset, int count)
        {
            if (count == 0)
            {
                return 0;
            }

            // Going through the Codec getter means a codec dropped by ReleaseCodec is rebuilt
            // before input is assigned.
            this.Codec.inBuffer   = buffer;
            this.codec.inOffset         = offset;
            this.codec.inAvailable = count;

            bool done = false;
            
            do
            {
                this.codec.outBuffer     = this.WorkBuffer;
                this.codec.outOffset  = 0;
                this.codec.outAvailable = this.workBuffer.Length;
                int res = this.mode == DialogOptions.dataMap ? this.codec.Inflate(this.flushMode) : this.codec.Deflate(this.flushMode);

                if (res != (int)SelectionCriteria.reasonCollection && res != (int)SelectionCriteria.namesInstance)
                {
                    return 0;
                }
                // Writes only the produced part of the work buffer, which can be zero bytes.
                this.baseStream.Write(this.workBuffer, 0, this.workBuffer.Length - this.codec.outAvailable);

                // Done when all input is consumed and output did not fill the work buffer, or when
                // nothing was produced; a completely filled 16384-byte buffer loops again since
                // more output may be pending.
                done = (this.codec.inAvailable == 0 && this.codec.outAvailable != 0) || (this.workBuffer.Length - this.codec.outAvailable == 0);

            } while (!done);
            return this.codec.inAvailable;
        }

        /// <summary>
        /// Drains output still held by the codec using the namesInstance flush and writes each
        /// nonempty chunk to baseStream; nothing happens if no codec was ever created.
        /// </summary>
        internal void FlushCodec()
        {
            if (this.codec != null)
            {
                bool done = false;
                do
                {
                    this.codec.outBuffer = this.WorkBuffer;
                    this.codec.outOffset = 0;
                    this.codec.outAvailable = this.workBuffer.Length;

                    int res = this.mode == DialogOptions.dataMap ? this.codec.Inflate(OutlineEditor.namesInstance) : this.codec.Deflate(OutlineEditor.namesInstance);
                
                    if (res != (int)SelectionCriteria.reasonCollection && res != (int)SelectionCriteria.namesInstance)
                    {
                        return;
                    }
                
                    if (this.workBuffer.Length - this.codec.outAvailable > 0)
                    {
                        this.baseStream.Write(this.workBuffer, 0, this.workBuffer.Length - this.codec.outAvailable);
                    }
                
                    done = (this.codec.inAvailable == 0 && this.codec.outAvailable != 0) || (this.workBuffer.Length - this.codec.outAvailable == 0);

                } while (!done);
            }
        }

        /// <summary>
        /// Ends the codec with EndInflate or EndDeflate according to mode and drops it, so the next
        /// Codec access builds and starts a new one.
        /// </summary>
        internal void ReleaseCodec()
        {
            if (this.Codec != null)
            {
                if (this.mode == DialogOptions.dataMap)
                {
                    this.codec.EndInflate();
                }
                else
                {
                    this.codec.EndDeflate();
                }
                this.codec = null;
            }
        }
    }
}
