namespace Mivoza.Pdf.NetStandard
{
    //
    // Base class for the barcode encodation mode implementation classes.
    //
    internal class CommandType
    {
        public CommandType()
        {
        }

        /// <summary>
        /// Subclasses override this to turn raw bytes into codewords. The base class has no
        /// encoding and yields null.
        /// </summary>
        internal virtual byte[] BatchBuildGroup(byte[] data)
        {
            return null;
        }
    }
}
