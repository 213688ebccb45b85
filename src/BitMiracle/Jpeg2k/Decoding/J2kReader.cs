/*
 * Opens a JPEG 2000 source once to read header information, then decodes the whole image, one tile
 * or an area on demand. The constructors keep the stream and open options and build a one-thread
 * CodecStreamWithTracking. The size, colour space, component and tile properties all read from
 * that instance, and components, coding parameters and tile info are fetched lazily and cached.
 * Each decode call opens a fresh CodecStreamWithTracking on the same stream with the requested
 * thread count and passes the image through finish_decoding_job. Every property and decode method
 * throws ObjectDisposedException after Dispose.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using BitMiracle.Jpeg2k;

namespace BitMiracle.Jpeg2k.Decoding
{
    /// <summary>
    /// A general high-level JPEG 2000 reader
    /// </summary>
    internal class J2kReader : IDisposable
    {
        public J2kReader(Stream stream, J2kOpenOptions options)
        {
            Miscellaneous.check_library_works();

            // This wrapper, not the raw stream, is what later decode calls reopen and what Dispose
            // closes.
            var trackingStream = new FakeStreamWithTracking(stream);
            OpenCodecStructureFromStream(trackingStream, options);
        }
        
        public J2kReader(string path, J2kOpenOptions options)
        {
            Miscellaneous.check_library_works();

            // The file stream opened here is closed by Dispose.
            var stream = File.OpenRead(path);
            OpenCodecStructureFromStream(stream, options);
        }
        
        private void OpenCodecStructureFromStream(Stream stream, J2kOpenOptions options)
        {
          this.stream_ = stream;
          this.options_ = options;
          // This instance only parses the header for the properties below, so one thread is
          // requested.
          this.codec_stream_with_tracking_ = new CodecStreamWithTracking(stream, options, 1);
        }
        
        public OpenjpegCodec Codec
        {
          get
          { 
            ThrowIfDisposed();
            return codec_stream_with_tracking_.Codec; 
          }
        }

        public int Width
        {
          get
          {
            ThrowIfDisposed();
            
            // For example, x0 0 and x1 640 give Width 640.
            return (int) (codec_stream_with_tracking_.Image.x1 - 
                          codec_stream_with_tracking_.Image.x0);
          }
        }

        public int Height
        {
          get
          {
            ThrowIfDisposed();
            
            return (int) (codec_stream_with_tracking_.Image.y1 - 
                          codec_stream_with_tracking_.Image.y0);
          }
        }
        
        public J2kColorSpace ColorSpace
        {
          get
          {
            ThrowIfDisposed();
            return (J2kColorSpace)codec_stream_with_tracking_.Image.color_space;
          }
        }

        public ReadOnlyCollection<J2kImageComponentInfo> Components
        {
          get
          {
            ThrowIfDisposed();
            
            if (components_ == null)
              preload_components();

            return components_; 
          }
        }

        /// <summary>
        /// Column and row counts come from nb_tiles_width and nb_tiles_height, while TileCount
        /// multiplies tile_grid_columns by tile_grid_rows.
        /// </summary>
        public int TileColumnCount
        {
          get
          {
            ThrowIfDisposed();
            
            return (int) ReadOnlyCoreStructure.nb_tiles_width;
          }
        }
        
        public int TileRowCount
        {
          get
          {
            ThrowIfDisposed();
            
            return (int) ReadOnlyCoreStructure.nb_tiles_height;
          }
        }
        
        public int TileCount
        {
          get
          {
            ThrowIfDisposed();
            
            var tile_params = ReadOnlyCoreStructure;
            return (int) (tile_params.tile_grid_columns * tile_params.tile_grid_rows);
          }
        }

        public J2kTileInfo Tile
        {
          get
          {
            ThrowIfDisposed();
            
            if (tile_info_ == null)
            {
              var accessor = new J2kTileInfoDecodingAccessor(this.ReadOnlyCoreStructure.tile_coding_params);
              tile_info_ = new J2kTileInfo(accessor);
            }

            return tile_info_;
          }
        }

        /// <summary>
        /// Asks the decoder for its coding parameters on first use and keeps them, so all tile
        /// properties read one snapshot.
        /// </summary>
        private C.bitmiracle_core_coding_parameters ReadOnlyCoreStructure
        {
          get
          {
            if (coding_params_ == null)
              coding_params_ = codec_stream_with_tracking_.Decoder.GetCodingParameters();

            return coding_params_;
          }
        }
        
        private bool disposed_;
        /// <summary>
        /// A second call returns at once. The header structure is disposed first, then the stream
        /// kept from the constructor.
        /// </summary>
        public void Dispose ()
        {
          if (disposed_)
            return;
          
          if (codec_stream_with_tracking_ != null)
            codec_stream_with_tracking_.Dispose ();
          this.codec_stream_with_tracking_ = null;

          if (stream_ != null)
            stream_.Dispose();
          stream_ = null;
          
          disposed_ = true;

          GC.SuppressFinalize (this);
        }

        public BitMiracle.Jpeg2k.J2kImageData DecodeTile (int tile_index, J2kDecodingOptions decoding_options)
        {
            ThrowIfDisposed();
            
            // Reopening from the stream gives each decode its own codec state and thread count;
            // the structure is disposed once the image is wrapped.
            using (var structures = new CodecStreamWithTracking(this.stream_, this.options_, decoding_options.ThreadCount))
            {
              var success = structures.decode_tile(tile_index);
              
              return finish_decoding_job(structures.Image, success, decoding_options);
            }
        }

        public BitMiracle.Jpeg2k.J2kImageData Decode (J2kDecodingOptions decoding_options)
        {
            ThrowIfDisposed();
            
            using (var structures = new CodecStreamWithTracking(this.stream_, this.options_, decoding_options.ThreadCount))
            {
              var success = structures.decode();

              return finish_decoding_job(structures.Image, success, decoding_options);
            }
        }

        /// <summary>
        /// The area is given as origin plus size; CodecStreamWithTracking turns it into end
        /// coordinates.
        /// </summary>
        public BitMiracle.Jpeg2k.J2kImageData DecodeArea (int x0, int y0, int width, int height, J2kDecodingOptions decoding_options)
        {
            ThrowIfDisposed();
            
            using (var structures = new CodecStreamWithTracking(this.stream_, options_, decoding_options.ThreadCount))
            {
              var success = structures.decode_area(x0, y0, width, height);
              
              return finish_decoding_job(structures.Image, success, decoding_options);
            }
        }
      
        /// <summary>
        /// A failed decode throws before any step runs. The steps are colour conversion,
        /// per-component precision, upsampling and then forced RGB conversion, in that order.
        /// </summary>
        private static BitMiracle.Jpeg2k.J2kImageData finish_decoding_job(C.bitmiracle_core_image image, 
                                                        bool success, 
                                                        J2kDecodingOptions decoding_options)
        {
          if (!success)
            throw new J2kException ("Failed to decode JPEG 2000 image.");

          convert_to_srgb (image, decoding_options.ForceRgbColorSpace);

          if (decoding_options.ComponentPrecision != null)
            restore_components_precision_to_default(image, decoding_options.ComponentPrecision);
          
          if (decoding_options.UpsampleComponents)
            image = ComponentUpsampler.upsample(image);
          
          if (decoding_options.ForceRgbColorSpace)
            image = ComponentUpsampler.convert_to_rgb(image);

          return new BitMiracle.Jpeg2k.J2kImageData(new J2kImageData(image));
        }

        /// <summary>
        /// Treats the image as sYCC when it is not already sYCC, has three components, component 0
        /// has equal dx and dy, and component 1 has dx other than 1. For example, steps 1,1 for
        /// component 0 and 2,2 for component 1 select sYCC. One- or two-component images become
        /// grey. CMYK is converted only when the caller's ForceRgbColorSpace is true.
        /// </summary>
        private static void convert_to_srgb(C.bitmiracle_core_image image, bool convert_cmyk)
        {
            if (image.color_space != C.bitmiracle_core_color_space.Sycc &&
                image.comps_count == 3 &&
                image.comps[0].dx == image.comps[0].dy &&
                image.comps[1].dx != 1)
            {
                image.color_space = C.bitmiracle_core_color_space.Sycc;
            }
            else if (image.comps_count <= 2)
            {
                image.color_space = C.bitmiracle_core_color_space.Gray;
            }

            if (image.color_space == C.bitmiracle_core_color_space.Sycc)
                ColorspaceTransform.sycc_to_rgb(image);
            else if (image.color_space == C.bitmiracle_core_color_space.Cmyk && convert_cmyk)
                ColorspaceTransform.cmyk_to_rgb(image);
            else if (image.color_space == C.bitmiracle_core_color_space.Eycc)
                ColorspaceTransform.esycc_to_rgb(image);

            // The ICC profile is dropped after any conversion, so the result carries no profile.
            if (image.icc_profile != null)
            {
                image.icc_profile = null;
                image.icc_profile_length = 0;
            }
        }
        
        /// <summary>
        /// Component i uses entry i, or the last entry once the array runs out; e.g. one entry for
        /// a three-component image applies to all three. A precision of 0 keeps the component's own
        /// precision, and a mode other than Default or Scale leaves it unchanged.
        /// </summary>
        private static void restore_components_precision_to_default(C.bitmiracle_core_image image, 
                                                                    J2kImageComponentPrecision[] precision)
        {
            for (int i = 0; i < image.comps_count; ++i)
            {
              int j = i;
              if (j >= precision.Length)
                j = precision.Length - 1;

              uint p = (uint)precision[j].Precision;
              if (p == 0)
                p = image.comps[i].prec;

              switch (precision[j].Mode)
              {
                case J2kPrecisionMode.Default:
                  ComponentUpsampler.component_to_precision(image.comps[i], p);
                  break;

                case J2kPrecisionMode.Scale:
                  ComponentUpsampler.component_rescale_to_precision(image.comps[i], p);
                  break;
              }
            }
        }
        
        private void ThrowIfDisposed()
        {
          if (disposed_)
            throw new ObjectDisposedException(disposed_info);
        }

        /// <summary>
        /// Reads the header image from the constructor's structure, not a decoded image.
        /// </summary>
        private void preload_components()
        {
            var image = codec_stream_with_tracking_.Image;
            var components_arr = new J2kImageComponentInfo[image.comps.Length];
            for (int i = 0; i < components_arr.Length; ++i)
            {
              var comp = new J2kImageComponentDecoderAccessor(image.comps[i]);
              components_arr[i] = new J2kImageComponentInfo(comp);
            }

            this.components_ = new ReadOnlyCollection<J2kImageComponentInfo>(components_arr);
        }

        /// <summary>
        /// Used as the object name in ObjectDisposedException.
        /// </summary>
        const string disposed_info = "J2kImage";
        
        Stream stream_;
        J2kOpenOptions options_;
        CodecStreamWithTracking codec_stream_with_tracking_ = null;
        C.bitmiracle_core_coding_parameters coding_params_;
        ReadOnlyCollection<J2kImageComponentInfo> components_;
        J2kTileInfo tile_info_;
    }
}
