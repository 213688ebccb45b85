/*
 * Buffers reads from another stream in 64 KB blocks while reporting positions in the inner
 * stream's terms. nextId is the absolute position where the buffered block starts, nodeCount is
 * the number of bytes it holds, and captionInitialized is the offset of the next byte within it,
 * so Position is nextId plus that offset. Read, ReadByte, Peek and the line reader
 * AllocateConnection consume the block and reload it from the inner stream as needed. Writes,
 * SetLength and Flush pass straight through.
 */
namespace Mivoza.Pdf.NetStandard {
    using Core;
    using System;
    using System.IO;

    internal class TreeNodeToken : PdfStream {
        private Stream keywordsToken;
        private byte[] childHandler;
        private int nodeCount;
        private int captionInitialized;
        private long nextId;

        internal TreeNodeToken(Stream currentCancel) {
            this.keywordsToken = currentCancel;
            this.captionInitialized = 0;
            this.nextId = currentCancel.Position;
            this.childHandler = new byte[65536];
            // The first block is filled at once from the current inner position; it holds fewer
            // bytes if the stream ends sooner.
            this.nodeCount = currentCancel.Read(this.childHandler, 0, this.childHandler.Length);
        }

        public override long Length {
            get { return this.keywordsToken.Length; }
        }

        public override long Position {
            get { return this.nextId + this.captionInitialized; }
            set {
                if (value != this.Position) {
                    // A target inside the block only moves the offset; any other target reloads
                    // the block starting there. With a block of 65536 bytes starting at 1000,
                    // Position = 5000 sets the offset to 4000, while Position = 70000 reloads from
                    // 70000.
                    if (value == this.nextId) {
                        this.captionInitialized = 0;
                    }
                    else {
                        if (value < this.nextId) {
                            this.keywordsToken.Position = value;
                            this.nextId = this.keywordsToken.Position;
                            this.captionInitialized = 0;
                            this.nodeCount = this.keywordsToken.Read(this.childHandler, 0, this.childHandler.Length);
                        }
                        else {
                            if ((value - this.nextId) < this.nodeCount) {
                                this.captionInitialized = (int)(value - this.nextId);
                            }
                            else {
                                this.keywordsToken.Position = value;
                                this.nextId = this.keywordsToken.Position;
                                this.captionInitialized = 0;
                                this.nodeCount = this.keywordsToken.Read(this.childHandler, 0, this.childHandler.Length);
                            }
                        }
                    }
                }
            }
        }

        public override bool CanRead {
            get { return this.keywordsToken.CanRead; }
        }

        public override bool CanWrite {
            get { return this.keywordsToken.CanWrite; }
        }

        public override bool CanSeek {
            get { return this.keywordsToken.CanSeek; }
        }

        public override int Read(byte[] buffer, int offset, int count) {
            // Serves as much of the request as the buffer still holds.
            int length = count < this.nodeCount - this.captionInitialized ? count : this.nodeCount - this.captionInitialized;
            Array.Copy(this.childHandler, this.captionInitialized, buffer, offset, length);
            this.captionInitialized += length;
            count -= length;
            offset += length;

            bool readMore = false;

            // If the buffer could not cover the whole request, the rest is read directly from the
            // inner stream into the caller's array. The block is then reloaded at the inner
            // position that read reached.
            if (count > 0) {
                length += this.keywordsToken.Read(buffer, offset, count);
                readMore = true;
            }
            else {
                if (this.captionInitialized == this.nodeCount) {
                    // When the request ended exactly at the block end, the inner stream is placed
                    // right after the block, so the reload continues without gaps.
                    this.keywordsToken.Position = this.nextId + this.nodeCount;
                    readMore = true;
                }
            }

            if (readMore) {
                this.nextId = this.keywordsToken.Position;
                this.captionInitialized = 0;
                this.nodeCount = this.keywordsToken.Read(this.childHandler, 0, this.childHandler.Length);
            }

            return length;
        }

        public override int ReadByte() {
            // At the block end, the block start advances by its size and the block is reloaded. A
            // reload of 0 bytes means end of stream, so -1 is returned.
            if (this.captionInitialized == this.nodeCount) {
                this.nextId += this.nodeCount;
                this.keywordsToken.Position = this.nextId;
                this.captionInitialized = 0;
                this.nodeCount = this.keywordsToken.Read(this.childHandler, 0, this.childHandler.Length);
            }

            if (this.captionInitialized < this.nodeCount) {
                return this.childHandler[this.captionInitialized++];
            }

            return -1;
        }

        public override void Write(byte[] buffer, int offset, int count) {
            this.keywordsToken.Write(buffer, offset, count);
        }

        public override void WriteByte(byte value) {
            this.keywordsToken.WriteByte(value);
        }

        public override void SetLength(long value) {
            this.keywordsToken.SetLength(value);
        }

        public override void Flush() {
            this.keywordsToken.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin) {
            switch (origin) {
                case SeekOrigin.Begin:
                    this.Position = offset;
                    break;
                case SeekOrigin.Current:
                    this.Position = this.Position + offset;
                    break;
                case SeekOrigin.End:
                    this.Position = this.keywordsToken.Length - offset;
                    break;
            }

            return this.Position;
        }

        /// <summary>
        /// Reads one line into the array, terminator included, and returns the number of bytes
        /// stored. Reading stops after LF, after CR (taking a following LF if there is room), at
        /// end of stream, or when the array is full. For "ab\r\ncd" it stores a, b, CR and LF and
        /// returns 4, leaving "cd" unread.
        /// </summary>
        internal int AllocateConnection(byte[] currentCancel) {
            int index = 0;
            int ch = 0;

            while (index < currentCancel.Length && ch != -1) {
                ch = this.ReadByte();

                if (ch == -1) {
                    break;
                }

                currentCancel[index] = (byte)ch;
                index++;

                if (ch == '\r') {
                    ch = this.Peek();

                    if (ch == '\n' && index < currentCancel.Length) {
                        ch = this.ReadByte();
                        currentCancel[index] = (byte)ch;
                        index++;
                    }
                    else {
                        // A CR not followed by LF, or with no room for the LF, still ends the
                        // line; ch is set to LF so the check below exits the loop.
                        ch = '\n';
                    }
                }

                if (ch == '\n') {
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Returns the next byte without consuming it, or -1 at end of stream. The byte comes from
        /// the buffer when available; otherwise it is read from the inner stream, whose position is
        /// then restored.
        /// </summary>
        public override int Peek() {
            int value = -1;

            if (this.captionInitialized < this.nodeCount) {
                value = this.childHandler[this.captionInitialized];
            }
            else {
                long pos = this.keywordsToken.Position;
                value = this.keywordsToken.ReadByte();

                if (value != -1) {
                    this.keywordsToken.Position = pos;
                }
            }

            return value;
        }
    }
}
