namespace Galbenia.Web.Script.Expression
{
    /// <summary>
    /// Where an element stands in a script file, for error messages.
    /// </summary>
    public partial class Location
    {
        private readonly string fileName;
        private readonly string elementName;
        private readonly int line;
        private readonly int column;

        public Location(string fileName, string elementName, int line, int column)
        {
            this.fileName = fileName;
            this.elementName = elementName;
            this.line = line;
            this.column = column;
        }

        public int Line { get { return line; } }

        /// <summary>The file, as " (文件 name)"; empty when the script has no file.</summary>
        public string FileInfo
        {
            get { return string.IsNullOrEmpty(fileName) ? string.Empty : " (文件 " + fileName + ")"; }
        }

        /// <summary>The element and its position, as "&lt;Set&gt; (行 3, 列 5)".</summary>
        public string ElementInfo
        {
            get { return "<" + elementName + "> (行 " + line + ", 列 " + column + ")"; }
        }

        public override string ToString()
        {
            return ElementInfo + FileInfo;
        }
    }
}
