/*
 * Wraps a core image for the public image-data type. It exposes the image's bounds, colour space
 * and components, loads one from a PNG, TIFF or JPEG 2000 stream, and writes it out by JPEG 2000
 * encoding or as PNG or TIFF. Load sniffs the first four bytes to pick a loader, then wraps the
 * resulting core image twice. The encoded_ flag makes encoding one-shot: after Encode, another
 * Encode and any Save are refused, while Save may run any number of times before it.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using BitMiracle.Jpeg2k;

namespace BitMiracle.Jpeg2k.Decoding
{
    internal class J2kImageData
    {
        /// <summary>
        /// Throws a J2kException before storing the image if the native library is not ready.
        /// </summary>
        public J2kImageData (C.bitmiracle_core_image image)
        {
            Miscellaneous.check_library_works();
            this.image_ = image;
        }

        public int X
        {
          get
          { return (int) image_.x0; }
        }

        public int Y
        {
          get
          { return (int) image_.y0; }
        }

        /// <summary>
        /// Width and Height are end minus start coordinates; e.g. x0 10 and x1 110 give Width 100.
        /// </summary>
        public int Width
        {
          get
          { return (int) (image_.x1 - image_.x0); }
        }

        public int Height
        {
          get
          { return (int) (image_.y1 - image_.y0); }
        }

        public J2kColorSpace ColorSpace
        {
          get
          { return (J2kColorSpace) (image_.color_space); }
        }

        /// <summary>
        /// Built on first access; later calls return the same collection.
        /// </summary>
        public ReadOnlyCollection<J2kImageComponent> Components
        {
          get
          {
            if (components_ == null)
              preload_components();
              
            return components_;
          }
        }
        
        public static BitMiracle.Jpeg2k.J2kImageData Load(string path, J2kImportOptions options)
        {
          using (var file = File.OpenRead(path))
            return Load(file, options);
        }

        /// <summary>
        /// The stream must be readable and seekable, because the format probe reads ahead and seeks
        /// back before the loader starts.
        /// </summary>
        public static BitMiracle.Jpeg2k.J2kImageData Load(Stream stream, J2kImportOptions options)
        {
            var image_data_from_stream = choose_image_data_loader_from_stream(stream);
            var image = image_data_from_stream(stream, options);
            return new BitMiracle.Jpeg2k.J2kImageData(new J2kImageData(image));
        }
        
        public void Encode(string path, J2kEncodingOptions options)
        {
          using (var file = File.Create(path))
            Encode(file, options);
        }

        /// <summary>
        /// The flag is set before encoding begins, so even a failed Encode blocks later Encode and
        /// Save calls.
        /// </summary>
        public void Encode(Stream stream, J2kEncodingOptions options)
        {
            if (encoded_)
                throw new J2kException("Can not encode this image data second time.");

            encoded_ = true;
            
            Encoder encoder = new Encoder();
            encoder.Encode(image_, stream, options);
        }

        public void Save(string path, J2kOutputFormat format)
        {
          using (var file = File.Create(path))
            Save(file, format);
        }
        
        public void Save(Stream stream, J2kOutputFormat format)
        {
            if (encoded_)
                throw new J2kException("Can not save this image data because it was already used for encoding.");

            switch (format)
            {
              case J2kOutputFormat.Png:
                PngWriter.Save(this, stream);
                return;
              
              case J2kOutputFormat.Tiff:
                TiffWriter.Save(this, stream);
                return;
              
              default:
                throw new J2kException("Can not save the image data. Unexpected output image format.");
            }
        }
        
        /// <summary>
        /// Reads four bytes, then seeks back four from the current position so the loader starts
        /// where the probe did. Formats are tried in the order PNG, TIFF, JPEG 2000, and no match
        /// throws.
        /// </summary>
        private static Func<Stream, J2kImportOptions, C.bitmiracle_core_image> choose_image_data_loader_from_stream (Stream stream)
        {
            var id = new byte[4];

            stream.Read (id, 0, id.Length);
            stream.Seek (-id.Length, SeekOrigin.Current);

            if (PngSupport.is_png (id))
                return PngSupport.load;

            if (TiffSupport.is_tiff (id)) {
                return TiffSupport.load;
            }
            else if (Jpeg2kSupport.is_jpeg2k (id))
            {
                return Jpeg2kSupport.load;
            }
            else
                throw new J2kException ("Can not import the image. Unsupported image type.");
        }

        /// <summary>
        /// Wraps each core component in an accessor and then in the public type, keeping the core
        /// order.
        /// </summary>
        private void preload_components()
        {
          var components_arr = new J2kImageComponent[image_.comps.Length];
          for (int i = 0; i < components_arr.Length; ++i)
          {
            var comp = new J2kImageComponentDecoderAccessor(image_.comps[i]);

            components_arr[i] = new J2kImageComponent(comp);
          }
          
          this.components_ = new ReadOnlyCollection<J2kImageComponent>(components_arr); 
        }
        
        C.bitmiracle_core_image image_ = null;
        bool encoded_                   = false;
        ReadOnlyCollection<J2kImageComponent> components_ = null;
    }
}
