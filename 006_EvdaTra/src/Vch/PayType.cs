/*
 * Integer codes for payment methods: 0 to 7, then a jump to 18 for Preferential, with Other at -1.
 */
namespace EvdaTra.Vch
{
    public class PayType
    {
        public const int Cash = 0;
        public const int Bank = 1;
        public const int StoredCard = 2;
        public const int Ticket = 3;
        public const int WeiXin = 4;
        public const int AliPay = 5;
        public const int NoPay = 6;
        public const int Integral = 7;
        public const int Preferential = 18;
        public const int Other = -1;
    }
}
