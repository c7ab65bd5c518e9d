/*
 * Crops an image file of the site and writes the piece as a new file beside it, returning the new
 * file's URL and size. AddImageFile turns an app-relative URL into one a browser can load. The
 * crop is clipped to the picture, so only the overlap is kept.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// 图片裁剪：原图在站点内，裁剪结果存在原图旁（文件名加 "_cut"）。
    /// </summary>
    public static class ImageCutUtitls
    {
        public static HashObject CutImage(ImageCutInfo info)
        {
            if (info == null || string.IsNullOrEmpty(info.ImgUrl))
            {
                throw new ArgumentNullException("imageCutInfo");
            }
            if (info.Width <= 0 || info.Height <= 0)
            {
                throw new ArgumentException("裁剪区域不能为空");
            }
            string url = info.ImgUrl;
            // The query string is cut off before mapping to disk: "~/up/a.jpg?v=2" maps
            // "~/up/a.jpg" and writes "a_cut.jpg".
            int query = url.IndexOf('?');
            if (query >= 0)
            {
                url = url.Substring(0, query);
            }
            string source = HttpContext.Current.Server.MapPath(url);
            string ext = Path.GetExtension(source);
            string target = Path.Combine(Path.GetDirectoryName(source), Path.GetFileNameWithoutExtension(source) + "_cut" + ext);
            using (var image = Image.FromFile(source))
            {
                // A 100x100 image with a 50x50 crop at (80,80) keeps the 20x20 overlap, and a crop
                // wholly outside the image is rejected.
                var area = Rectangle.Intersect(new Rectangle(info.X, info.Y, info.Width, info.Height), new Rectangle(0, 0, image.Width, image.Height));
                if (area.IsEmpty)
                {
                    throw new ArgumentException("裁剪区域在图片之外");
                }
                using (var bitmap = new Bitmap(area.Width, area.Height))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        g.DrawImage(image, new Rectangle(0, 0, area.Width, area.Height), area, GraphicsUnit.Pixel);
                    }
                    // PNG sources are saved as PNG; every other extension is written as JPEG under
                    // its original extension.
                    bitmap.Save(target, ext.Equals(".png", StringComparison.OrdinalIgnoreCase) ? ImageFormat.Png : ImageFormat.Jpeg);
                }
                var result = new HashObject();
                // The URL joins the requested URL's directory, made absolute if it began with
                // "~/", with the new file name.
                result["url"] = VirtualPathUtility.Combine(VirtualPathUtility.GetDirectory(AddImageFile(url)), Path.GetFileName(target));
                result["width"] = area.Width;
                result["height"] = area.Height;
                return result;
            }
        }

        /// <summary>
        /// An app-relative "~/" url becomes an absolute path the browser can load.
        /// </summary>
        public static string AddImageFile(string url)
        {
            if (!string.IsNullOrEmpty(url) && url.StartsWith("~/"))
            {
                return VirtualPathUtility.ToAbsolute(url);
            }
            return url;
        }
    }
}
