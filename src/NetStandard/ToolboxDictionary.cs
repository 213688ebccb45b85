/*
 * Holds a 64 KiB byte buffer and the output Stream that PageDictionary reads and writes through
 * rawBuffer, rawPosition and rawCount.
 */
using System.IO;

namespace Mivoza.Pdf.NetStandard{
    internal class ToolboxDictionary
    {
        internal  byte[] rawBuffer;    
        internal   int rawBufferSize;      
        internal   int rawPosition;   
        internal   int rawCount;  
        
        private Stream stream;
        
        internal ToolboxDictionary(Stream stream)
        {
            this.stream = stream;
            this.rawBufferSize = 64 * 1024;
            this.rawBuffer = new byte[this.rawBufferSize];
            this.rawPosition = 0;
            this.rawCount = 0;
        }

        /// <summary>
        /// Writes the first rawCount bytes to the stream and resets count and position; callers set
        /// rawCount from rawPosition first, and nothing is written when rawCount is 0.
        /// </summary>
        internal bool FlushRawBuffer()
        {
            if (this.rawCount > 0)
            {
                this.stream.Write(this.rawBuffer, 0, this.rawCount);
                this.rawCount = 0;
                this.rawPosition       = 0;
            }
            return true;
        }
    }
}
