/*
 * Holds the loyalty balance as a TOTALAMOUNT, in sequential layout inside CARDSERVICERESPONSE2.
 */
using System.Runtime.InteropServices;
using cz.GarviZo.Payments.Terminals.DataBag;

namespace cz.GarviZo.Payments.TerminalSonet
{
	[StructLayout(LayoutKind.Sequential)]
	public struct LOYALTY_DATA
	{
		public TOTALAMOUNT Balance;
	}
}
