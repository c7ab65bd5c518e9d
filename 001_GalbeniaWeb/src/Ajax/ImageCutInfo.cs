/*
 * Holds the source image URL and crop rectangle that CutImage reads.
 */
namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 图片裁剪参数：原图地址与裁剪区域（原图像素）
    /// </summary>
    public class ImageCutInfo
    {
        public string ImgUrl;
        public int X;
        public int Y;
        public int Width;
        public int Height;
    }
}
