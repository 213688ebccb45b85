/*
 * Holds one int, one ushort and two separate bytes as plain read-write properties, with no
 * conversion, checks or link between them; every value starts at zero and changes only through its
 * setter.
 */
namespace Mivoza.Pdf.NetStandard{
    /// <summary>
    /// Nothing here ties ShortValue to FirstByte and SecondByte, so setting one leaves the others
    /// unchanged and a caller wanting them to agree must set each itself.
    /// </summary>
    internal class NetworkDesigner
    {
        private int intValue;
        private ushort shortValue;
        private byte firstByte;
        private byte secondByte;

        internal NetworkDesigner()
        {   
        }

        internal int IntValue
        {
            get
            {
                return this.intValue;
            }
            set
            {
                this.intValue = value;
            }
        }

        internal ushort ShortValue
        {
            get
            {
                return this.shortValue;
            }
            set
            {
                this.shortValue = value;
            }
        }

        internal byte FirstByte
        {
            get
            {
                return this.firstByte;
            }
            set
            {
                this.firstByte= value;
            }
        }

        internal byte SecondByte
        {
            get
            {
                return this.secondByte;
            }
            set
            {
                this.secondByte = value;
            }
        }
    }
}
