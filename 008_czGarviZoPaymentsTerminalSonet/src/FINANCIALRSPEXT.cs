/*
 * Extended reply block: a card PAN hash, the entry mode and reserved padding, in sequential
 * layout.
 */
using System.Runtime.InteropServices;

namespace cz.GarviZo.Payments.TerminalSonet
{
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct FINANCIALRSPEXT
	{
		public fixed byte HashCardPAN[20];
		public uint EntryMode;
		public fixed byte Reserved[232];
	}
}
