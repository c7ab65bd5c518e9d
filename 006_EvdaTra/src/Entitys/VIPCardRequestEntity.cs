/*
 * Wraps a list of card entities; Vips stays null until assigned.
 */
using System.Collections.Generic;

namespace EvdaTra.Entitys
{
    public class VIPCardRequestEntity
    {
        public List<VIPCardEntity> Vips { get; set; }
    }
}
