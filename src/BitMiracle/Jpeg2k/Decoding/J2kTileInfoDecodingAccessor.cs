/*
 * Copies coding style, progression order and packet-header length out of a core tile coding
 * parameter set at construction, then serves them as read-only enum and int values. Because these
 * are value-type fields, later changes to the core structure are not reflected.
 */
using BitMiracle.Jpeg2k;

namespace BitMiracle.Jpeg2k.Decoding
{
    class J2kTileInfoDecodingAccessor
    {
        public J2kTileInfoDecodingAccessor(C.bitmiracle_core_tile_coding_parameters tile_params)
        {
            this.coding_style_ = (J2kTileCodingStyle)tile_params.coding_style;
            this.progression_order_ = (J2kProgressionOrder)tile_params.progression_order;
            this.header_length_ = (int)tile_params.packet_header_marker_array_length;
        }

        public J2kTileCodingStyle UserDefinedCodingStyle
        {
          get
          { return coding_style_; }
        }
        
        public J2kProgressionOrder UserDefinedProgressionOrder
        {
          get
          { return progression_order_; } 
        }
        
        public int HeaderLength
        {
          get
          { return header_length_; }
        }
        
        private readonly J2kTileCodingStyle coding_style_;
        private readonly int header_length_;
        private readonly J2kProgressionOrder progression_order_ = J2kProgressionOrder.Unknown;
    }
}
