/*
 * Holds eight byte values fixed at construction and exposes each one unchanged through a read-only
 * property. PrintBitmap is the only derived value, combining three of the stored bytes. No member
 * changes state after the constructor.
 */
namespace Mivoza.Pdf.NetStandard
{
    class DialogSite
    {
        private byte currentUrl;
        private byte dataMap;
        private byte addressPosition;
        private byte windowDisposed;
        private byte namesInstance;
        private byte lastCaption;
        private byte firstTimer;
        private byte reasonCollection;

        /// <summary>
        /// Any byte from 0 to 255 is accepted for every argument, with no validation.
        /// </summary>
        public DialogSite(byte currentUrl, byte dataMap, byte addressPosition, byte windowDisposed, byte namesInstance, byte lastCaption, byte firstTimer, byte reasonCollection)
        {
            this.currentUrl = currentUrl;
            this.dataMap = dataMap;
            this.addressPosition = addressPosition;
            this.windowDisposed = windowDisposed;
            this.namesInstance = namesInstance;
            this.lastCaption = lastCaption;
            this.firstTimer = firstTimer;
            this.reasonCollection = reasonCollection;
        }

        public byte UpdateDockingPane
        {
            get { return currentUrl; }
        }

        public byte ReplaceDeployment
        {
            get { return dataMap; }
        }

        public byte PrintBitmap
        {
            // The product and difference are computed as int, and the cast keeps only the low
            // eight bits in the default unchecked context. For example, 20*15-10=290 gives 34, and
            // 2*3-10=-4 gives 252.
            get { return (byte)(currentUrl * dataMap - addressPosition); }
        }

        public byte ReduceContext
        {
            get { return addressPosition; }
        }

        public byte AllocateStream
        {
            get { return windowDisposed; }
        }

        public byte ReduceAction
        {
            get { return namesInstance; }
        }

        public byte CloneAssistant
        {
            get { return lastCaption; }
        }

        public byte ReplacePackage
        {
            get { return firstTimer; }
        }

        public byte OpenComponent
        {
            get { return reasonCollection; }
        }
    }
}
