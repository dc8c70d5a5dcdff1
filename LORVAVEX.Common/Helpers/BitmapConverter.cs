/*
 * Converts WPF bitmaps by encoding them as PNG in a memory stream, then either decoding that
 * stream into a BitmapImage or copying it out as a byte array.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace LORVAVEX.Common.Helpers
{
    public static class BitmapConverter
    {
        public static BitmapImage ConvertRenderTargetBitmapToBitmapImage(RenderTargetBitmap renderTargetBitmap)
        {
            var bitmapImage = new BitmapImage();
            var pngEncoder = new PngBitmapEncoder();

            pngEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
            using (var memoryStream = new MemoryStream())
            {
                pngEncoder.Save(memoryStream);
                // Rewinds to the start, because after Save the position is at the end and the
                // image would find nothing to read.
                memoryStream.Seek(0, SeekOrigin.Begin);

                bitmapImage.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the image stays usable after
                // the using block disposes the stream.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = memoryStream;
                bitmapImage.EndInit();
            }

            return bitmapImage;
        }

        public static byte[] ConvertBitmapImageToByteArray(BitmapImage bitmapImage)
        {
            byte[] byteArray;
            var pngEncoder = new PngBitmapEncoder();

            pngEncoder.Frames.Add(BitmapFrame.Create(bitmapImage));
            using (var memoryStream = new MemoryStream())
            {
                pngEncoder.Save(memoryStream);
                // ToArray copies the whole buffer whatever the stream position is, so no rewind is
                // needed here.
                byteArray = memoryStream.ToArray();
            }

            return byteArray;
        }
    }
}
