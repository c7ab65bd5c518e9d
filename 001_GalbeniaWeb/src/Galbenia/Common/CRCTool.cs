/*
 * Computes a CRC-32 checksum through a 256-entry lookup table. Init fills the table, and
 * crctablefast reads it, so Init must run first.
 */
namespace Galbenia.Common
{
    /// <summary>Table-driven CRC (CRC-32: reflected polynomial 0xEDB88320, start and final XOR 0xFFFFFFFF).</summary>
    public partial class CRCTool
    {
        public enum CRCCode
        {
            CRC32
        }

        private readonly uint[] table = new uint[256];

        public void Init(CRCCode code)
        {
            for (uint i = 0; i < 256; i++)
            {
                uint value = i;
                for (int bit = 0; bit < 8; bit++)
                {
                    // Each entry is the byte index shifted through eight steps, XORing the
                    // reflected polynomial whenever the low bit is 1.
                    value = (value & 1) != 0 ? (value >> 1) ^ 0xEDB88320u : value >> 1;
                }
                table[i] = value;
            }
        }

        public ulong crctablefast(byte[] data)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in data)
            {
                // The low eight bits of crc XOR the byte select the table entry.
                crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            // An empty array returns 0, because the start value XORed with itself is zero.
            return crc ^ 0xFFFFFFFFu;
        }
    }
}
