/*
 * Supplies two stream bridges. CodecStreamWithTracking opens a JPEG 2000 source by trying the Jp2k
 * codec and then Jp2, rewinding to byte 0 each time, building a codec stream and decompressor, and
 * reading the header image. It then decodes the whole image, an area or a tile from that state.
 * TiffStreamAdapter forwards TIFF I/O callbacks straight to a managed Stream.
 */
using System;
using System.IO;
using BitMiracle.Jpeg2k.Decoding;

namespace BitMiracle.Jpeg2k
{
    class CodecStreamWithTracking 
        : IDisposable
    {
      public CodecStreamWithTracking(Stream stream, J2kOpenOptions options, int thread_count) 
      {
          // The second attempt replaces the stream and decompressor left by the first;
          // construction throws only if both fail.
          if(!open(stream, OpenjpegCodec.Jp2k, options, thread_count))
          {
              if (!open(stream, OpenjpegCodec.Jp2, options, thread_count))
                  throw new J2kException("Unsupported JPEG 2000 codec.");

              Codec = OpenjpegCodec.Jp2;
          }
          else
              Codec = OpenjpegCodec.Jp2k;
      }

      public OpenjpegCodec Codec
      {
        get
        { return codec_; }
        private set
        { codec_ = value; }
      }

      public C.bitmiracle_core_image Image
      {
        get
        { return image_; }
      }

      public CoreCodec Decoder
      {
        get
        { return codec_reader_; }
      }

      private bool disposed_;
      public void Dispose()
      {
        if (disposed_)
          return;
        
        if (stream_ != null)
          stream_.Dispose ();
        stream_ = null;
        
        if (codec_reader_ != null)
          codec_reader_.Dispose ();
        codec_reader_ = null;
        
        disposed_ = true;

        GC.SuppressFinalize (this);
      }
      
      public bool decode_tile (int tile_index)
      {
        return codec_reader_.DecodeTile(stream_, image_, (uint)tile_index);
      }

      public bool decode ()
      {
          // Passes an all-zero rectangle, so SetupDecodingArea receives 0,0,0,0.
          return decode_area(0, 0, 0, 0);
      }

      public bool decode_area (int x0, int y0, int width, int height)
      {
        // Width and height become end coordinates; e.g. x0 10, y0 20, width 100, height 50 give
        // 10,20 to 110,70. A failed setup returns false without decoding.
        if (!codec_reader_.SetupDecodingArea(image_, x0, y0, x0 + width, y0 + height))
          return false;
        
        return codec_reader_.PerformCompleteDecoding(stream_, image_);
      }
      
      /// <summary>
      /// Disposes any earlier codec stream, then rewinds the managed stream so every attempt reads
      /// the header from byte 0.
      /// </summary>
      bool open (Stream stream, OpenjpegCodec openjpeg_codec, J2kOpenOptions options, int thread_count)
      {
        if (stream_ != null)
          stream_.Dispose ();
        
        var source = new ManagedStreamSource (stream);
        source.seek (0);
        
        this.stream_ = new CodecStream (source, 0x100000, true);
        
        return structures_init(openjpeg_codec, options, thread_count);
      }
      
      bool structures_init (OpenjpegCodec codec, J2kOpenOptions options, int thread_count)
      {
        if (codec_reader_ != null)
          codec_reader_.Dispose ();
        this.codec_reader_ = CoreCodec.CreateDecompressor (codec);
        
        codec_reader_.SetInfoHandler (delegate { }, null);
        codec_reader_.SetWarningHandler (delegate { }, null);
        codec_reader_.SetErrorHandler (delegate { }, null);
        
        // Counts of 1 or less keep the decompressor's default threading.
        if (thread_count > 1)
          codec_reader_.SetupMultithreadedDecoding (thread_count);
        
        var decoder_params = new C.bitmiracle_core_decompression_parameters();
        // These options are copied before Read parses the header, so they apply to the image it
        // returns.
        decoder_params.nb_resolutions_to_discard = (uint)options.ResolutionLevelsToDiscard;
        decoder_params.nb_quality_layers_to_discard = (uint)options.QualityLayersToKeep;
        decoder_params.ignore_pclr_cmap_cdef = options.IgnoreColorInformation ? 1u : 0u;
        
        codec_reader_.SetupDecoder (decoder_params);
        
        return codec_reader_.Read (stream_, out image_);
      }

      CodecStream stream_;
      CoreCodec codec_reader_;
      C.bitmiracle_core_image image_;
      OpenjpegCodec codec_;
    }

    class TiffStreamAdapter
        : TiffStream
    {
      public TiffStreamAdapter(Stream stream)
      {
        stream_ = stream;
      }

      public override int Read(object clientData, byte[] buffer, int offset, int count)
      {
        return stream_.Read(buffer, offset, count);
      }

      public override void Write(object clientData, byte[] buffer, int offset, int count)
      {
        stream_.Write(buffer, offset, count);
      }

      public override long Seek(object clientData, long offset, SeekOrigin origin)
      {
        // An offset of -1 returns -1 without touching the stream.
        if (offset == -1)
          return -1;

        return stream_.Seek(offset, origin);
      }

      /// <summary>
      /// Does nothing, so the wrapped stream stays open for its owner.
      /// </summary>
      public override void Close(object clientData)
      {
      }

      public override long Size(object clientData)
      {
        return stream_.Length;
      }

      Stream stream_;
    }
}
