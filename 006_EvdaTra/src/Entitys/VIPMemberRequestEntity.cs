/*
 * Carries Page, Size and Version as plain integers, unvalidated.
 */
using System;

namespace EvdaTra.Entitys
{
    public class VIPMemberRequestEntity
    {
        public int Page { get; set; }
        public int Size { get; set; }
        public int Version { get; set; }
    }
}
