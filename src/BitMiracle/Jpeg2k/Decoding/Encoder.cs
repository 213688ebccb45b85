/*
 * Encodes a core image into a JPEG 2000 stream written to a caller's Stream. Encode creates a
 * compressor for the requested codec and silences its callbacks. It then builds an
 * encoding-parameter object in setup_encoding_params, which fills colour space, progression,
 * resolution and code-block fields, delegates precincts, quality layers and tiling, and validates
 * the result. The compressor then runs setup, start, encode and end in that order over a codec
 * stream wrapping the output. The first step that reports failure aborts with a J2kException.
 */
using System.IO;
using BitMiracle.Jpeg2k;

namespace BitMiracle.Jpeg2k.Decoding
{
    /// <summary>
    /// Holds no state; each Encode call creates and disposes its own compressor.
    /// </summary>
    class Encoder
    {
        public void Encode(C.bitmiracle_core_image image, Stream outFile, J2kEncodingOptions options)
        {
            using (var encoder = CreateCodec(options.Codec))
            {
                // Empty delegates drop every codec message, so failures surface only through the
                // boolean results checked below.
                encoder.SetInfoHandler(delegate { }, null);
                encoder.SetWarningHandler(delegate { }, null);
                encoder.SetErrorHandler(delegate { }, null);

                var encodingParams = setup_encoding_params(image, options);

                if (!encoder.SetupEncoder(encodingParams, image))
                    throw new J2kException("Can not encode the image data. Failed to setup encoder.");

                // The 0x100000 buffer size equals ManagedStreamSource.J2K_STREAM_CHUNK_SIZE. The
                // nested using disposes this stream before the compressor, also when a step
                // throws.
                using (var stream = new CodecStream(new ManagedStreamSource(outFile), 0x100000, false))
                {
                    // Start, Encode and End must run in this order on the same stream; a false
                    // from any of them stops the sequence with a J2kException.
                    if (!encoder.StartCompressing(image, stream))
                        throw new J2kException("Can not encode the image data. Failed to start compression.");
                    
                    if (!encoder.Encode(stream))
                        throw new J2kException("Can not encode the image data. Failed to encode.");

                    if (!encoder.EndCompressing(stream))
                        throw new J2kException("Can not encode the image data. Failed to end compression.");
                }
            }
        }

        /// <summary>
        /// Only Jp2k and Jp2 map to a compressor; any other value throws before a codec object is
        /// made.
        /// </summary>
        private static CoreCodec CreateCodec(J2kCodec codec)
        {
            switch (codec)
            {
                case J2kCodec.Jp2k:
                    return CoreCodec.CreateCompressor(OpenjpegCodec.Jp2k);
                case J2kCodec.Jp2:
                    return CoreCodec.CreateCompressor(OpenjpegCodec.Jp2);
                default:
                    throw new J2kException("Can not encode the image data. Unsupported output codec.");
            }
        }

        private static C.bitmiracle_core_encoding_parameters setup_encoding_params(C.bitmiracle_core_image image, J2kEncodingOptions options)
        {
            var encoding_params = new C.bitmiracle_core_encoding_parameters();

            // Images with fewer than 3 components get colour space 0 and all others 1; e.g. a
            // 1-component grey image gets 0, and an RGB or RGBA image gets 1.
            encoding_params.color_space = image.comps_count < 3 ? (char)0 : (char)1;

            // The cast carries the option's numeric value straight across, so the two enums must
            // keep matching values.
            encoding_params.progression_order = (C.bitmiracle_core_progression_order)options.ProgressionOrder;
            
            encoding_params.resolution_levels_count = options.ResolutionLevelCount;
            
            encoding_params.initial_codeblock_width = options.InitialCodeBlockWidth;
            encoding_params.initial_codeblock_height = options.InitialCodeBlockHeight;
            
            encoding_params.comment = "Created by Jpeg2000.Net library";
            
            // Quality layers must be filled before validate_encoding_params, which inspects the
            // layer count and allocation flags.
            setup_precints(encoding_params, options);

            setup_quality_layers(encoding_params, options);

            setup_tiling(encoding_params, options);
            
            validate_encoding_params(encoding_params);
            
            return encoding_params;
        }

        /// <summary>
        /// Reads InitialPrecintSizes as width,height pairs. For example, {256,256,128,128} gives
        /// precinct 0 as 256x256, precinct 1 as 128x128 and total_precint_count 2. A null array
        /// leaves the precinct fields untouched, and an odd length throws.
        /// </summary>
        private static void setup_precints(C.bitmiracle_core_encoding_parameters encodingParams, J2kEncodingOptions options)
        {
            if (options.InitialPrecintSizes == null)
                return;

            if (options.InitialPrecintSizes.Length%2 != 0)
            {
                throw new J2kException(
                    "Can not encode the image data. InitialPrecintSizes array must contain even number of items.");
            }
            int[] precints = options.InitialPrecintSizes;
            for (int i = 0, j = 0; j < precints.Length; ++i, j += 2)
            {
                encodingParams.precinct_width[i] = precints[j];
                encodingParams.precinct_height[i] = precints[j + 1];
                // Bit 0 marks that explicit precinct sizes were given; repeating the OR for each
                // pair leaves the same value.
                encodingParams.precinct_specified |= 1;
            }
            encodingParams.total_precint_count = precints.Length/2;
        }
        
        /// <summary>
        /// FixedRatio restarts the layer counter at 0, stores each ratio in
        /// allocation_by_rate_distortion and sets disto_alloc. FixedQuality appends each PSNR value
        /// to allocation_by_fixed_quality from the current counter and sets tcp_distoratio. For
        /// example, ratios {40,20,10} leave position_of_array_end_pointer at 3. Any other mode
        /// throws.
        /// </summary>
        private static void setup_quality_layers(C.bitmiracle_core_encoding_parameters encodingParams, J2kEncodingOptions options)
        {
            switch (options.QualityMode)
            {
                case J2kQualityMode.FixedRatio:
                    encodingParams.position_of_array_end_pointer = 0;
                    foreach (float ratio in options.QualityValues)
                    {
                        encodingParams.allocation_by_rate_distortion[encodingParams.position_of_array_end_pointer] = ratio;
                        ++encodingParams.position_of_array_end_pointer;
                    }
                    encodingParams.disto_alloc = 1;
                    break;

                case J2kQualityMode.FixedQuality:
                    foreach (float psnr in options.QualityValues)
                    {
                        encodingParams.allocation_by_fixed_quality[encodingParams.position_of_array_end_pointer] = psnr;
                        ++encodingParams.position_of_array_end_pointer;
                    }
                    encodingParams.tcp_distoratio = 1;
                    break;

                default:
                    throw new J2kException("Can not encode the image data. Unsupported quality mode.");
            }
        }

        /// <summary>
        /// Tiling fields change only when ProduceTiledImage is set, which starts the grid at origin
        /// 0,0 with the requested tile size; otherwise they keep their defaults.
        /// </summary>
        private static void setup_tiling(C.bitmiracle_core_encoding_parameters encodingParams, J2kEncodingOptions options)
        {
            if (options.ProduceTiledImage)
            {
                encodingParams.tile_x_offset = 0;
                encodingParams.tile_y_offset = 0;
                encodingParams.do_write_tile = true;
                encodingParams.tile_width = options.TileWidth;
                encodingParams.tile_heigth = options.TileHeight;
            }
        }
        
        private static void validate_encoding_params(C.bitmiracle_core_encoding_parameters encoding_params)
        {
            // Because != binds tighter than ^, this is a chained XOR of three booleans. When any
            // allocation flag is set, an odd number must be set, so disto_alloc and tcp_distoratio
            // both set would throw. setup_quality_layers sets only one of them.
            if ((encoding_params.disto_alloc != 0 || encoding_params.fixed_alloc != 0 || encoding_params.tcp_distoratio != 0) &&
                !(encoding_params.disto_alloc != 0 ^ encoding_params.fixed_alloc != 0 ^ encoding_params.tcp_distoratio != 0))
              throw new J2kException("Can not encode the image data. Invalid parameters.");

            // With no quality values, one layer with rate 0 is added and rate-distortion
            // allocation switched on, so the encoder gets at least one layer. This runs after the
            // flag check above.
            if (encoding_params.position_of_array_end_pointer == 0)
            {
                encoding_params.allocation_by_rate_distortion[0] = 0;
                ++encoding_params.position_of_array_end_pointer;
                encoding_params.disto_alloc = 1;
            }
            
            // The tile grid origin may not lie right of or below the image origin; tiled output
            // sets both tile offsets to 0.
            if (encoding_params.tile_x_offset > encoding_params.image_offset_x0)
                throw new J2kException("Can not encode the image data. Invalid parameters.");

            if (encoding_params.tile_y_offset > encoding_params.image_offset_y0)
                throw new J2kException("Can not encode the image data. Invalid parameters.");
        }
    }
}
