/*
 * Packs a two-part transaction identifier into eight bytes, Sequence first and then Ident, each in
 * the machine's byte order as BitConverter gives it.
 */
using System;

namespace cz.GarviZo.Payments.Terminals.DataBag
{
  public class TransactionID
  {
   public uint Ident { get; set; }
   public uint Sequence { get; set; }

   public byte[] GetBytes()
   {
    byte[] bytes = new byte[2 * sizeof(uint)]; // 8

    // For example, Sequence 1 on a little-endian machine puts bytes 01 00 00 00 at positions 0 to
    // 3.
    Array.Copy(BitConverter.GetBytes(Sequence), 0, bytes, 0 * sizeof(uint), sizeof(uint)); // 0, 1, 2, 3
    Array.Copy(BitConverter.GetBytes(Ident), 0, bytes, 1 * sizeof(uint), sizeof(uint)); // 4, 5, 6, 7

    return bytes;
   }
  }
}
