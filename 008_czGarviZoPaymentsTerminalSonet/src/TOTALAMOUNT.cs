/*
 * Pairs a currency with a 13-byte amount field and 3 alignment bytes, laid out sequentially as the
 * native library expects. Currency wraps the public field.
 */
using System.Runtime.InteropServices;
using cz.GarviZo.Payments.Terminals.Enums;

namespace cz.GarviZo.Payments.TerminalSonet
{
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct TOTALAMOUNT
	{
		public eCurrency currency;
		unsafe public fixed byte   Amount[13];
		public unsafe fixed byte   Align[3];

		internal eCurrency Currency
		{
			get { return currency;}
			set { currency = value;}
		}
	}
}
