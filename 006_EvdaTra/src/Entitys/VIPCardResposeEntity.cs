/*
 * Pairs a card number with an error text, both plain strings.
 */
namespace EvdaTra.Entitys
{
    public class VIPCardResposeEntity
    {
        public string CardNo { get; set; }
        public string Error { get; set; }
    }
}
