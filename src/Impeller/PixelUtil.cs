using System;
using System.Collections.Generic;

namespace Impeller
{
    // Adds pixel format conversion functions to the PixFormat enum.
    public static class PixelUtil
    {
        private struct Conversion
        {
            public readonly PixFormat From;
            public readonly PixFormat To;
            
            public Conversion(PixFormat from, PixFormat to)
            {
                From = from;
                To = to;
            }
        };
        
        /// <summary>
        /// Formats missing here throw KeyNotFoundException from ByteSize and Convert.
        /// </summary>
        private static readonly Dictionary<PixFormat, int> BytesPerPixel = new Dictionary<PixFormat, int> {
            // Single byte color formats.
            { PixFormat.OneByte, 1 },
            // 3-byte color formats.
            { PixFormat.RGB, 3 },
            { PixFormat.BGR, 3 },
            // 4-byte color formats.
            { PixFormat.RGBA, 4 },
            { PixFormat.ARGB, 4 },
            { PixFormat.BGRA, 4 },
            { PixFormat.ABGR, 4 }};

        /// <summary>
        /// Each converter writes one pixel: source offset i into dest offset j. The same-size ones
        /// reorder src in place, which only works because Convert then passes the same array as
        /// dest.
        /// </summary>
        private static readonly Dictionary<Conversion, Action<byte[], int, byte[], int>> Converters = new Dictionary<Conversion, Action<byte[], int, byte[], int>>{
            // Single-byte data becomes grey for the RGB format and alpha over white for the formats with alpha.
            { new Conversion(PixFormat.OneByte, PixFormat.RGB), (src,i,dest,j) =>
                dest.Set(src[i], j, 3)
            },
            { new Conversion(PixFormat.OneByte, PixFormat.RGBA), (src,i,dest,j) => { 
                dest.Set<byte>(255, j, 3);
                dest[j + 3] = src[i];
            }},
            { new Conversion(PixFormat.OneByte, PixFormat.BGRA), (src,i,dest,j) => {
                dest.Set<byte>(255, j, 3);
                dest[j + 3] = src[i];
            }},
            { new Conversion(PixFormat.OneByte, PixFormat.ARGB), (src,i,dest,j) => { 
                // Fills all four bytes with 255, then overwrites the leading alpha byte with the
                // source value.
                dest.Set<byte>(255, j, 4);
                dest[j] = src[i];
            }},

            // We don't need to worry about alpha data in the following 
            // translations, just order of the color components, so the 
            // translations are symmetric vis-a-vis from/to.
            { new Conversion(PixFormat.RGB, PixFormat.BGR), (src,i,dest,j) =>
                Array.Reverse(src,i,3)
            },
            { new Conversion(PixFormat.RGB, PixFormat.ARGB), (src,i,dest,j) => { 
                Array.Copy(src,i,dest,j+1,3);
                dest[j] = 255;
            }},
            { new Conversion(PixFormat.RGB, PixFormat.RGBA), (src,i,dest,j) => { 
                Array.Copy(src,i,dest,j,3);
                dest[j+3] = 255;
            }},

            { new Conversion(PixFormat.BGR, PixFormat.RGB), (src,i,dest,j) =>
                Array.Reverse(src,i,3)
            },

            // We don't edit the alpha parts of these arrays.
            { new Conversion(PixFormat.ARGB, PixFormat.RGBA), (src,i,dest,j) => { 
                // Reversing all four then the first three turns A,R,G,B into R,G,B,A.
                Array.Reverse(src,i,4);
                Array.Reverse(src,i,3);
            }},
            { new Conversion(PixFormat.ARGB, PixFormat.BGRA), (src,i,dest,j) =>
                Array.Reverse(src,i,4)
            },
            { new Conversion(PixFormat.ARGB, PixFormat.ABGR), (src,i,dest,j) =>
                Array.Reverse(src, i+1, 3)
            },

            { new Conversion(PixFormat.RGBA, PixFormat.ARGB), (src,i,dest,j) => { 
                Array.Reverse(src,i,4);
                Array.Reverse(src,i+1,3);
            }},
            { new Conversion(PixFormat.RGBA, PixFormat.BGRA), (src,i,dest,j) =>
                Array.Reverse(src,i,3)
            },
            { new Conversion(PixFormat.RGBA, PixFormat.ABGR), (src,i,dest,j) =>
                Array.Reverse(src,i,4)
            },

            // BGRA from and to other stuff.
            { new Conversion(PixFormat.BGRA, PixFormat.ARGB), (src,i,dest,j) =>
                Array.Reverse(src,i,4)
            },

            // ABGR from and to other stuff.
            { new Conversion(PixFormat.ABGR, PixFormat.ARGB), (src,i,dest,j) =>
                Array.Reverse(src, i+1, 3)
            }};
        
        public static int ByteSize(this PixFormat pf)
        {
            return BytesPerPixel[pf];
        }
        
        // Converts array of pixels in the given sourceFormat to an array of pixel data in the destFormat.
        public static byte[] Convert(byte[] source, PixFormat sourceFormat, PixFormat destFormat)
        {
            if(sourceFormat == destFormat) {
                // The same array is returned without a copy when the formats match.
                return source;
            }
            var sourceBytesPerPixel = BytesPerPixel[sourceFormat];
            var destBytesPerPixel = BytesPerPixel[destFormat];

            Action<byte[], int, byte[], int> converter;
            if(!Converters.TryGetValue(new Conversion(sourceFormat, destFormat), out converter)) {
                throw new ImpellerException(String.Format("No pixel format converter implemented for {0} to {1}",
                                                           sourceFormat, destFormat));
            }

            // When pixel sizes match, conversion happens in place and the caller's array is
            // modified and returned.
            var newData = source;
            if(sourceBytesPerPixel != destBytesPerPixel) {
                // Trailing bytes that do not make up a whole pixel are dropped from the size; the
                // loop may still read them.
                newData = new byte[(source.Length / sourceBytesPerPixel) * destBytesPerPixel];
            }
            
            for(int i = 0, j = 0; i < source.Length; i += sourceBytesPerPixel, j += destBytesPerPixel) {
                converter(source, i, newData, j);
            }
            return newData;
        }

        // Sets a range of the array to the given value, returning the passed-in array for chaining purposes.
        public static T[] Set<T>(this T[] source, T value, int start, int length)
        {
            // No bounds check is done here; the array indexer throws when the range runs past the
            // end.
            for(int i = start; i < start+length; i++) {
                source[i] = value;
            }
            return source;
        }
    }
}
