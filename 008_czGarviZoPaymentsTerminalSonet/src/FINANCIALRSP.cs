/*
 * Pairs the response code with the transaction details returned by CardService2Rsp.
 */
using System.Runtime.InteropServices;

namespace cz.GarviZo.Payments.TerminalSonet
{
	[StructLayout(LayoutKind.Sequential)]
	public struct FINANCIALRSP
	{
		public RSPCODE ResponseCode;
		public TRANSACTIONINFO Transaction;
	}
}
