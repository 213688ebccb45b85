/*
 * Two plain data holders with no behaviour of their own: a FunctionFactory carries a ushort and a
 * list of NodeToken entries, and each NodeToken carries counts, flags, a byte and a uint-to-short
 * map.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// FunctionFactory.
    /// </summary>
    internal class FunctionFactory
    {
        internal ushort MinReserved;
        internal List<NodeToken> NodeTokens = new List<NodeToken>();

        public FunctionFactory()
        {
        }
    }

    internal class NodeToken
    {
        internal ushort CountUnits;
        internal ushort Ticket;
        internal bool Connect;
        internal bool FreeLength;
        internal bool GetNodes;
        internal bool MaxNodes;
        internal byte ReadValue;

        /// <summary>
        /// Created with the instance, so it starts empty rather than null.
        /// </summary>
        internal Dictionary<uint, short> ConfigIndex = new Dictionary<uint, short>();

        public NodeToken()
        {
        }
    }
}
