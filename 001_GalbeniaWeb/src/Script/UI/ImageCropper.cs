/*
 * Server control that renders a div around its child blocks and gets its client behaviour from
 * js/imageCropper.js, which InitScript registers. The image URL, drag step, overlay opacity and
 * colour, size, resize and minimum-drag options, scale flag and ratio are all passed to the client
 * script as script properties. For every option but imgUrl, the third argument to
 * AddScriptProperty equals the field's initial value. The CSS class is "ImageCropperBox".
 */
using Galbenia.Web.Common;
using System.Web;

namespace Galbenia.Web.Script.UI
{
    [ChildType(TypeName = "Control")]
    public class ImageCropper : WebControlEx
    {
        string imgUrl;
        public string ImgUrl { 
            get {
                return imgUrl;
            }
            // The field first takes the assigned value, then the result of
            // ImageCutUtitls.AddImageFile, so the getter returns the converted URL and not the
            // value that was set.
            set {
                imgUrl = value;
                imgUrl = ImageCutUtitls.AddImageFile(imgUrl);
            }
        }
        int step = 5;
        public int Step { get { return step; } set { step = value; } }
        int opacity = 50;
        public int Opacity { get { return opacity; } set { opacity = value; } }
        string bgColor = "#000";
        public string BgColor { get { return bgColor; } set { bgColor = value; } }
        int width;
        public int Width { get { return width; } set { width = value; } }
        int height;
        public int Height { get { return height; } set { height = value; } }
        private bool resize = true;
        public bool Resize { get { return resize; } set { resize = value; } }
        private bool dragMin = true;
        public bool DragMin { get { return dragMin; } set { dragMin = value; } }
        private int dragMinWidth = 80;
        public int DragMinWidth { get { return dragMinWidth; } set { dragMinWidth = value; } }
        private int dragMinHeight = 80;
        public int DragMinHeight { get { return dragMinHeight; } set { dragMinHeight = value; } }
        private bool scale;
        public bool Scale { get { return scale; } set { scale = value; } }
        double ratio = 1;
        public double Ratio { get { return ratio; } set { ratio = value; } }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            //You can output any valid markup.
            writer.WriteBeginDiv();
        }

        /// <summary>
        /// Base rendering comes first, then the children, then the closing tag that matches the div
        /// opened in BeginRender.
        /// </summary>
        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            //We invoke any child blocks.
            this.InvokeBody(writer);

            writer.WriteEndTag();
        }

        protected override string GetScriptTypeName()
        {
            return "ImageCropper";
        }
        protected override string GetCssClass()
        {
            return "ImageCropperBox";
        }
        protected override void InitScript()
        {
            base.InitScript(); 
            // Registers the client script that the "ImageCropper" type name depends on, before the
            // properties are added.
            this.Page.RegisterGalbeniaScriptResourceInclude("js/imageCropper.js");
            // Unlike the other options, imgUrl is added with no third argument.
            AddScriptProperty("imgUrl", ImgUrl);
            AddScriptProperty("opacity", Opacity, 50);
            AddScriptProperty("step", Step, 5);
            AddScriptProperty("bgColor", BgColor,"#000");
            // Width and Height start at 0, which matches the 0 passed here.
            AddScriptProperty("width", Width,0);
            AddScriptProperty("height", Height, 0);
            AddScriptProperty("resize", Resize,true);
            AddScriptProperty("dragMin", DragMin,true);
            AddScriptProperty("dragMinHeight", DragMinHeight,80);
            AddScriptProperty("dragMinWidth", DragMinWidth,80);
            AddScriptProperty("scale", Scale,false);
            // Ratio is a double, but the value passed with it is the int 1, the same number as its
            // initializer.
            AddScriptProperty("ratio", Ratio,1); 
        }
    }
}
