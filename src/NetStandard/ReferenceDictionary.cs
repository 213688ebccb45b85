/*
 * Presents a window of fixed length over another stream, starting at the inner stream's position
 * when the wrapper is built. Position and Length are relative to that start, and reads stop at the
 * window's end. Seeks are translated to absolute inner positions. Writes and Flush go straight to
 * the inner stream, and SetLength changes only the window length.
 */
namespace Mivoza.Pdf.NetStandard {
    using System.IO;

    internal class ReferenceDictionary : Stream {
        private Stream currentCancel;
        private long previousManager;
        private long activeNode;
        private long namesInstance;

        internal ReferenceDictionary(Stream currentCancel, long previousManager) {
            this.currentCancel = currentCancel;
            this.namesInstance = previousManager;
            this.previousManager = 0;
            // Records the absolute start of the window; every position change adds it.
            this.activeNode = currentCancel.Position;
        }

        public override long Length {
            get { return this.namesInstance; }
        }

        public override long Position {
            get { return this.previousManager; }
            set {
                if (value != this.Position) {
                    // A target at or past Length is ignored, leaving the position unchanged.
                    if (value < this.namesInstance) {
                        this.previousManager = value;
                        this.currentCancel.Seek(this.activeNode + this.previousManager, SeekOrigin.Begin);
                    }
                }
            }
        }

        public override bool CanRead {
            get { return this.currentCancel.CanRead; }
        }

        public override bool CanWrite {
            get { return this.currentCancel.CanWrite; }
        }

        public override bool CanSeek {
            get { return this.currentCancel.CanSeek; }
        }

        public override int Read(byte[] buffer, int offset, int count) {
            // Clips the request to what remains. With Length 100, position 90 and count 20, at
            // most 10 bytes are read. The position then advances by the number of bytes actually
            // read.
            if (this.previousManager + count > namesInstance) {
                count = (int)(this.namesInstance - this.previousManager);
            }

            int length = this.currentCancel.Read(buffer, offset, count);
            this.previousManager += length;
            return length;
        }

        public override int ReadByte() {
            // At the window end this returns -1 without touching the inner stream.
            if (this.previousManager < this.namesInstance) {
                this.previousManager++;
                return this.currentCancel.ReadByte();
            }

            return -1;
        }

        public override void Write(byte[] buffer, int offset, int count) {
            this.currentCancel.Write(buffer, offset, count);
        }

        public override void WriteByte(byte value) {
            this.currentCancel.WriteByte(value);
        }

        public override void SetLength(long value) {
            this.namesInstance = value;
        }

        public override void Flush() {
            this.currentCancel.Flush();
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
                    // The offset is subtracted from Length, so a positive offset moves back from
                    // the end.
                    this.Position = this.namesInstance - offset;
                    break;
            }

            return this.Position;
        }
    }
}
