using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Validation.Validators;

namespace GalbeniaWebSite
{
    /// <summary>Controller of Greeting.gspx: a web method the page calls from the browser.</summary>
    public class Greeting : Page
    {
        [WebMethod]
        public string Greet([NotNull, Length(1, 20)] string name)
        {
            return "你好，" + name + "！";
        }
    }
}
