/*
 * Holds one cross-reference entry: a long that is either an offset or a stream number, an int that
 * is either a generation or an index, and an entry-type character, all fixed at construction. It
 * also holds the object resolved for that entry. The copy constructor copies all four values.
 */
namespace Mivoza.Pdf.NetStandard {
    using Core.Cos;

    internal class Disk {
        private long offsetOrStreamNumber;
        private int generationOrIndex;
        private char xrefEntryType;
        private PdfCosObject resolvedObject;

        internal Disk(long currentCancel, int previousManager, char activeNode) {
            this.offsetOrStreamNumber = currentCancel;
            this.generationOrIndex = previousManager;
            this.xrefEntryType = activeNode;
        }

        internal Disk(Disk currentCancel) {
            this.offsetOrStreamNumber = currentCancel.offsetOrStreamNumber;
            this.generationOrIndex = currentCancel.generationOrIndex;
            this.xrefEntryType = currentCancel.xrefEntryType;
            this.resolvedObject = currentCancel.CosObject;
        }

        internal long OffsetOrStreamNumber {
            get { return this.offsetOrStreamNumber; }
        }

        internal int GenerationOrIndex {
            get { return this.generationOrIndex; }
        }

        internal char XrefEntryType {
            get { return this.xrefEntryType; }
        }

        /// <summary>
        /// Null until assigned; after construction only this setter changes it.
        /// </summary>
        internal PdfCosObject CosObject {
            get { return this.resolvedObject; }
            set { this.resolvedObject = value; }
        }
    }
}
