namespace Mivoza.Pdf.NetStandard{
    internal class NetworkDesigner
    {
        private int intValue;
        private ushort shortValue;
        private byte firstByte;
        private byte secondByte;

        internal NetworkDesigner()
        {   
        }

        internal int DeployIcon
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

        internal ushort SaveIcon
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

        internal byte ReduceTemplate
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

        internal byte UpdateDockingPane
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
