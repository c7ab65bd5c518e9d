/*
 * Builds the client validation rules that ValidationManager renders for Account, and loads the
 * framework's embedded client scripts into a Jint engine. It then runs a form's validate on sample
 * data and compares the joined messages with the expected ones.
 */
using System.IO;
using Galbenia.Web.Validation;
using Galbenia.Web.Validation.Validators;
using Jint;
using Xunit;

namespace Galbenia.Web.Tests
{
    /// <summary>The validation script a page renders for its data, run by the client files (js/galbenia.js, js/galbeniaEx.js).</summary>
    public class ClientValidationTests
    {
        public class Account
        {
            [NotNull, MaxLength(5)]
            public string Name { get; set; }

            public string Password { get; set; }

            [EqualsTo("Password")]
            public string Confirm { get; set; }
        }

        /// <summary>
        /// Reads the embedded script named "Galbenia.Web.js." + name from the framework assembly.
        /// </summary>
        static string Resource(string name)
        {
            using (var reader = new StreamReader(typeof(ValidationManager).Assembly.GetManifestResourceStream("Galbenia.Web.js." + name)))
                return reader.ReadToEnd();
        }

        [Theory]
        [InlineData("{\"Name\": \"ann\", \"Password\": \"pw\", \"Confirm\": \"pw\"}", "")]
        [InlineData("{\"Name\": null, \"Password\": \"pw\", \"Confirm\": \"pw\"}", "“Name”不能为空")]
        [InlineData("{\"Name\": \"annabel\", \"Password\": \"pw\", \"Confirm\": \"pw\"}", "“Name”的长度不能超过5")]
        [InlineData("{\"Name\": \"ann\", \"Password\": \"pw\", \"Confirm\": \"wp\"}", "“Confirm”必须与“Password”相同")]
        public void PageDataCheckedByItsRules(string data, string messages)
        {
            string script;
            // On success the rules come back as script text. That text is pasted as the second
            // argument of setValidationNode.
            Assert.True(ValidationManager.RenderScript(typeof(Account), out script, null));
            // The first script fakes just enough of a browser: the global object as window, a
            // document still loading and a do-nothing addEventListener.
            var engine = new Engine()
                .Execute("var window = this; var document = { readyState: 'loading' }; window.addEventListener = function () { };")
                .Execute(Resource("galbenia.js"))
                .Execute(Resource("galbeniaEx.js"));
            // The messages are joined with '|', so valid data gives an empty string.
            string answer = engine.Evaluate("var form = Sys.Application.getForm('p', false); form.setValidationNode(\"\", " + script + ");"
                + "form.validate(" + data + ").join('|')").AsString();
            Assert.Equal(messages, answer);
        }
    }
}
