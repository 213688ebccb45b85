using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
    internal partial class QueueStack
    {
        private int currentUrl;
        private int dataMap;
        private int addressPosition;
        private List<byte[]> windowDisposed;
        private int namesInstance;
        private int lastCaption;
        private byte[] firstTimer;
        private bool reasonCollection;
        private const int currentColor = 1;
        private const byte previousMessage = 0;
        private const byte optionsList = 1;
        private const byte pathID = 2;
        private const byte syncObjectID = 3;
        private const byte nextUserData = 4;
        private const byte addressToken = 5;
        private const byte timer = 6;
        private const byte currentAddress = 7;
        private const byte previousValues = 8;
        private const byte firstSession = 9;
        private const byte nextGenerator = 10;
        private const byte optionsHandle = 11;
        private const byte syncObjectCount = 12;
        private FileContext dataSet;
        private int rootGenerator;
        private int rootWindow;
        private int userDataCollection;
        private int[] versionInitialized;
        private int filterEnabled;
        private int versionLength;
        private int cancelCollection;
        private int generatorCount;
        private int optionsCache;
        private int rootUserData;
        private int currentFilter;
        private byte[] manager;
        private int nameToken;
        private EditorDesigner dataDisposed;
        private int fontSet;
        private int outputToken;
        private byte[] propStoreHeader;

        internal QueueStack(EditorDesigner currentUrl, int dataMap, int addressPosition,
                            int windowDisposed, List<byte[]> namesInstance, int lastCaption)
        {
            // The constructor parameters are assigned to the fields shifted by one position, so
            // each field takes the next parameter rather than the one with its own name.
            dataDisposed = currentUrl;
            this.currentUrl = dataMap;
            this.dataMap = addressPosition;
            this.addressPosition = windowDisposed;
            this.windowDisposed = namesInstance;
            this.namesInstance = lastCaption;
            // Always starts false for each new instance.
            reasonCollection = false;
            // Bytes per row, rounded up so a partial final byte still counts as a whole byte. For
            // example, a width of 10 gives (10 + 7) / 8 = 2 bytes, and a width of 8 gives exactly
            // 1. The width must not be negative.
            this.lastCaption = (dataMap + 7) / 8;
        }
    }
}
