/*
 * Builds the core tag library by mapping each script tag name to the type that implements it. The
 * names cover the root tag and inclusion, setting and removing variables, loops with Break, the
 * Choose/When/Otherwise and Switch/Case/Default branches, and MakeSkin.
 */
using Galbenia.Web.Script.Binding;

namespace Galbenia.Web.Script.Core {
    public class CoreTagLibrary : TagLibrary {

        public CoreTagLibrary() {
            RegisterTag("Galbenia", typeof(GalbeniaTag));
            RegisterTag("Include", typeof(IncludeTag));

            RegisterTag("Set", typeof(SetTag));
            RegisterTag("Remove", typeof(RemoveTag));

            RegisterTag("If", typeof(IfTag));
            RegisterTag("For", typeof(ForTag));
            RegisterTag("ForEach", typeof(ForEachTag));
            RegisterTag("While", typeof(WhileTag));
            RegisterTag("Break", typeof(BreakTag));

            RegisterTag("Choose", typeof(ChooseTag));
            RegisterTag("When", typeof(WhenTag));
            RegisterTag("Otherwise", typeof(OtherwiseTag));
            RegisterTag("Switch", typeof(SwitchTag));
            RegisterTag("Case", typeof(CaseTag));
            RegisterTag("Default", typeof(DefaultTag));

            // MakeSkin is registered to a type whose name lacks the Tag suffix the others use.
            RegisterTag("MakeSkin", typeof(MakeSkin));
        }
    }
}
