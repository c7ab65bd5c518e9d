/*
 * An empty BlockControl subclass whose behavior comes entirely from its base.
 */
namespace Galbenia.Web.Script.UI
{
    public class VerificationCode : BlockControl
    {
    }
}
