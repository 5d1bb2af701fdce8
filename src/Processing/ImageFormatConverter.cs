using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using ImageProcessorModule;

namespace Mars.quariVia.PhotoProcessor
{
    public interface IImageProcessor
    {
        ImageProcessorResult Process(string fileName);
    }
}

namespace Mars.quariVia.PhotoProcessor.Gui
{
    /// <summary>
    /// Writes a source image in the output format; the default converter keeps the source's own.
    /// It stands in the Gui's namespace so that MainFormPresenter finds it before
    /// System.Drawing.ImageFormatConverter.
    /// </summary>
    public class ImageFormatConverter
    {
        /// <summary>
        /// The lower-case extensions, with their dot, of the formats that System.Drawing reads.
        /// </summary>
        public static readonly string[] SourceExtensions = ImageCodecInfo.GetImageDecoders()
            .SelectMany(codec => codec.FilenameExtension.Split(';')).Select(extension => extension.TrimStart('*').ToLowerInvariant()).ToArray();

        /// <summary>
        /// The formats that the DestinationFormat setting picks; 0 keeps the source's.
        /// </summary>
        public static readonly ImageFormat[] Infos = { null, ImageFormat.Jpeg, ImageFormat.Png, ImageFormat.Bmp };

        public static readonly ImageFormatConverter Default = new ImageFormatConverter(null);

        private readonly ImageFormat format;

        public ImageFormatConverter(ImageFormat format)
        {
            this.format = format;
        }

        public string GetExtension(string sourceFile)
        {
            return format == null ? Path.GetExtension(sourceFile) : "." + format.ToString().ToLowerInvariant();
        }

        public void Convert(string sourceFile, string outputFile)
        {
            if (format != null)
            {
                using (var image = Image.FromStream(new MemoryStream(File.ReadAllBytes(sourceFile))))
                {
                    image.Save(outputFile, format);
                }
            }
            else if (sourceFile != outputFile)
            {
                File.Copy(sourceFile, outputFile, true);
            }
        }
    }
}
