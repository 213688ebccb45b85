/*
 * Adapts a System.IO.Stream to the IStreamSource callbacks a codec stream uses for reading,
 * writing, skipping and seeking. In read and write, position is an offset into the buffer, not
 * into the stream. write, skip and seek report the requested amount, or true, without checking the
 * result. After Free or UninstallCStream the stream reference is null, so further calls throw.
 */
using System.IO;

namespace BitMiracle.Jpeg2k
{
    class ManagedStreamSource 
        : IStreamSource
    {
      public const uint J2K_STREAM_CHUNK_SIZE = 0x100000;
      const uint nothing_read = uint.MaxValue;

      /// <summary>   
      /// Constructor
      /// </summary>     
      /// <param name="stream">System.IO.Stream from which to read or to which to write the jpeg2000 data</param>      
      public ManagedStreamSource (Stream stream)
      {
        this.stream_ = stream;
      }
      
      public void UninstallCStream()
      {
        stream_ = null;
      }

      public uint read(byte[] buffer, long position, uint byte_count)
      {
        var read_bytes = (uint)stream_.Read(buffer, 
                                            (int)position, 
                                            (int)byte_count);
        
        // A zero-byte read, as at end of stream, is reported as uint.MaxValue rather than 0.
        return ((read_bytes == 0) ? uint.MaxValue : read_bytes);
      }

      public uint write(byte[] buffer, long position, uint byte_count)
      {
        stream_.Write(buffer, (int)position, (int)byte_count);
        return byte_count;
      }

      public long skip(long no_bytes)
      {
        stream_.Seek((long)no_bytes, SeekOrigin.Current);
        return no_bytes;
      }

      public bool seek(long byte_to_go)
      {
        stream_.Seek((long)byte_to_go, System.IO.SeekOrigin.Begin);
        return true;
      }
    
      public void Free()
      {
        UninstallCStream();
      }

      public ulong get_stream_length()
      {
        return (ulong)stream_.Length;
      }
      
      public bool can_accept_more_data()
      {
        return true;
      }

      Stream stream_;
    }
}
