namespace Mivoza.Pdf.NetStandard {
    using Core.Cos;

    /// <summary>
    /// A cross-reference entry: a long, an int and a one-character tag, plus a resolved object that
    /// is filled in later.
    /// </summary>
    internal class Disk {
        private long currentCancel;
        private int previousManager;
        private char activeNode;
        private PdfCosObject namesInstance;

        internal Disk(long currentCancel, int previousManager, char activeNode) {
            this.currentCancel = currentCancel;
            this.previousManager = previousManager;
            this.activeNode = activeNode;
        }

        /// <summary>
        /// The copy shares the resolved object reference with the source entry rather than cloning
        /// it.
        /// </summary>
        internal Disk(Disk currentCancel) {
            this.currentCancel = currentCancel.currentCancel;
            this.previousManager = currentCancel.previousManager;
            this.activeNode = currentCancel.activeNode;
            this.namesInstance = currentCancel.CosObject;
        }

        internal long SplitControl {
            get { return this.currentCancel; }
        }

        internal int ExitForm {
            get { return this.previousManager; }
        }

        internal char EditEditor {
            get { return this.activeNode; }
        }

        internal PdfCosObject CosObject {
            get { return this.namesInstance; }
            set { this.namesInstance = value; }
        }
    }
}
