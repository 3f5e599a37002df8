/*
 * Loads site and watermark settings by XML-deserializing files in the application's Config folder,
 * then stamps a watermark onto an image file. DrawImage and DrawFont each pass a measure function
 * and a draw function to the shared Draw. Draw copies the source into a Bitmap, chooses the grid
 * position from the watermark config and saves in the source's format. Each config property access
 * re-reads its file, so DrawFont and Draw read Water.config separately.
 */
using System;
using System.Drawing;
using System.IO;
using System.Web;
using System.Xml.Serialization;
using EvreTix.Common;
namespace EvreTix.Components
{
    internal static class ConfigFile
    {
        /// <summary>Reads Config/{name} at each call, so an edit takes effect at once.</summary>
        public static T Read<T>(string name)
        {
            using (Stream stream = File.OpenRead(Path.Combine(HttpRuntime.AppDomainAppPath, "Config", name)))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
    public class SiteConfig
    {
        public static SiteConfig SiteOption { get { return ConfigFile.Read<SiteConfig>("Site.config"); } }
        public string UploadDir;
        public bool EnableUploadFiles;
    }
    public class WaterModuleConfig
    {
        public static WaterModuleConfig WaterConfig { get { return ConfigFile.Read<WaterModuleConfig>("Water.config"); } }
        public bool IsUsed;
        public string WaterClass, imgLogo, lopostion, WaterWord, WaterWordType;
    }
    public class WaterImages
    {
        public void DrawImage(string sourceFile, string logoFile, string saveFile)
        {
            using (Image logo = Open(logoFile))
            {
                // Measuring returns the logo's own size, so the logo is placed by its full
                // dimensions and drawn unscaled.
                Draw(sourceFile, saveFile, graphics => logo.Size, (graphics, place) => graphics.DrawImage(logo, place.X, place.Y, logo.Width, logo.Height));
            }
        }
        public void DrawFont(string sourceFile, string saveFile)
        {
            WaterModuleConfig config = WaterModuleConfig.WaterConfig;
            using (Font font = new Font(config.WaterWordType, 20))
            {
                // The text's size is measured with the same font and graphics context that draws
                // it, so placement matches the rendered string.
                Draw(sourceFile, saveFile, graphics => graphics.MeasureString(config.WaterWord, font), (graphics, place) => graphics.DrawString(config.WaterWord, font, Brushes.Gray, place));
            }
        }
        // GDI+ file names bypass MONO_IOMAP, so images are read and written through System.IO streams.
        private static Image Open(string file)
        {
            // Reading all bytes first means no file handle stays open while the image is in use.
            return Image.FromStream(new MemoryStream(File.ReadAllBytes(file)));
        }
        // lopostion 1 to 9 places the mark on a 3 x 3 grid, left to right, top to bottom.
        private static void Draw(string sourceFile, string saveFile, Func<Graphics, SizeF> measure, Action<Graphics, PointF> draw)
        {
            using (Image source = Open(sourceFile))
            using (Bitmap image = new Bitmap(source))
            using (Graphics graphics = Graphics.FromImage(image))
            {
                int position = DataConverter.CLng(WaterModuleConfig.WaterConfig.lopostion) - 1;
                SizeF size = measure(graphics);
                // The offset is column or row times half the free space: lopostion 5 gives 4,
                // column 1 and row 1, so the mark is centred; lopostion 9 gives 8, column 2 and
                // row 2, so it sits flush bottom-right.
                draw(graphics, new PointF(position % 3 * (image.Width - size.Width) / 2, position / 3 * (image.Height - size.Height) / 2));
                using (Stream stream = File.Create(saveFile))
                {
                    // RawFormat keeps the source's file format, and File.Create overwrites any
                    // existing saveFile.
                    image.Save(stream, source.RawFormat);
                }
            }
        }
    }
}
