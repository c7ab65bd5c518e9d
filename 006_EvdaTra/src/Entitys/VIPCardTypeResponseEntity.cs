/*
 * Pairs an integer ID with a name; it has no logic.
 */
namespace EvdaTra.Entitys
{
    public class VIPCardTypeResponseEntity
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
