/*
 * Carries settings and results for one operation. Three values are fixed at construction: an int,
 * a Stream and a bool. The PdfSecurityHandler, the PdfStandardFormatter, a long array and a
 * separate long can be reassigned through their properties. EnableOutline grows the array to a
 * required size.
 */
namespace Mivoza.Pdf.NetStandard {
    using Core.Security;
    using Standards;
    using System;
    using System.IO;

    internal class SolutionConverter {
        private PdfStandardFormatter currentCancel;
        private int previousManager;
        private Stream activeNode;
        private PdfSecurityHandler namesInstance;
        private long[] outputInstance;
        private long containerMap;
        private bool keywordsToken;

        internal SolutionConverter(int currentCancel, Stream previousManager, PdfSecurityHandler activeNode, bool namesInstance) {
            this.previousManager = currentCancel;
            this.activeNode = previousManager;
            this.keywordsToken = namesInstance;
            this.namesInstance = activeNode;
        }

        internal PdfStandardFormatter HidePane {
            get { return this.currentCancel; }
            set { this.currentCancel = value; }
        }

        internal int SortOutline {
            get { return this.previousManager; }
        }

        internal Stream ConnectDirectory {
            get { return this.activeNode; }
        }

        internal PdfSecurityHandler ResolveProcess {
            get { return this.namesInstance; }
            set { this.namesInstance = value; }
        }

        internal long[] ChangeVector {
            get { return this.outputInstance; }
            set { this.outputInstance = value; }
        }

        internal long GenerateBookmark {
            get { return this.containerMap; }
            set { this.containerMap = value; }
        }

        internal bool ReduceReference {
            get { return this.keywordsToken; }
        }

        /// <summary>
        /// Sets the array length to currentCancel + 1, so index currentCancel becomes valid.
        /// Existing entries are kept and new ones are zero; a null array is created, and a smaller
        /// size truncates.
        /// </summary>
        internal void EnableOutline(long currentCancel) {
            Array.Resize(ref this.outputInstance, (int)(currentCancel + 1));
        }
    }
}
