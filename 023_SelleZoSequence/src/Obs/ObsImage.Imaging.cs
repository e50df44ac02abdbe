using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace SelleZo.Sequence.Obs
{
    /// <summary>
    /// Re-encoding of a stored picture: the directory synchronisation (part 082) stores users'
    /// photos as PNG and shrinks one that is too large.
    /// </summary>
    public sealed partial class ObsImage
    {
        /// <summary>
        /// Re-encodes the content as PNG and sets the content type to image/png.
        /// </summary>
        public void ConvertToPng()
        {
            using (var input = new MemoryStream(this.Content))
            using (var bitmap = Image.FromStream(input))
            {
                this.SetPng(bitmap);
            }
        }

        /// <summary>
        /// Scales the picture to the given size and stores it as PNG.
        /// </summary>
        public void Resize(Size size)
        {
            using (var input = new MemoryStream(this.Content))
            using (var source = Image.FromStream(input))
            using (var bitmap = new Bitmap(source, size))
            {
                this.SetPng(bitmap);
            }
        }

        private void SetPng(Image bitmap)
        {
            using (var output = new MemoryStream())
            {
                bitmap.Save(output, ImageFormat.Png);
                this.Content = output.ToArray();
                this.ContentLength = this.Content.Length;
                this.ContentType = "image/png";
            }
        }
    }
}
