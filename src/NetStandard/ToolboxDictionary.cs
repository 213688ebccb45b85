using System.IO;

namespace Mivoza.Pdf.NetStandard{
    internal class ToolboxDictionary
    {
        internal  byte[] currentUrl;    
        internal   int dataMap;      
        internal   int addressPosition;   
        internal   int windowDisposed;  
        
        private Stream stream;
        
        internal ToolboxDictionary(Stream stream)
        {
            this.stream = stream;
            this.dataMap = 64 * 1024;
            this.currentUrl = new byte[this.dataMap];
            this.addressPosition = 0;
            this.windowDisposed = 0;
        }

        internal bool SaveIcon()
        {
            if (this.windowDisposed > 0)
            {
                this.stream.Write(this.currentUrl, 0, this.windowDisposed);
                this.windowDisposed = 0;
                this.addressPosition       = 0;
            }
            return true;
        }
    }
}
