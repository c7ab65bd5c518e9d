/*
 * Carries four plain string fields, all null until set, with no logic.
 */
namespace EvdaTra.Entitys
{
    public class QueryVIPRequestEntity
    {
        public string CardNo { get; set; }

        public string Cardholder { get; set; }
        public string Phone { get; set; }
        public string CertNo { get; set; }
    }
}
