/*
 * Integer business codes 10 and 11 for exceeded page and size limits.
 */
namespace EvdaTra.Entitys
{
    public struct BusinessCode
    {
        public const int BeyondMaxPage = 10;
        public const int BeyondMaxSize = 11;
    }
}
