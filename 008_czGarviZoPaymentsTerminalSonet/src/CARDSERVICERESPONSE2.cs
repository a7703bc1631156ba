/*
 * Receives the terminal's whole reply from CardService2Rsp, with field order and sizes fixed by
 * the sequential layout. TerminalProxy reads only FinancialRsp.
 */
using System.Runtime.InteropServices;
using cz.GarviZo.Payments.Terminals.Enums;

namespace cz.GarviZo.Payments.TerminalSonet
{
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct CARDSERVICERESPONSE2
	{
		public eCurrency currency;
		public FINANCIALRSP FinancialRsp;
		public LOYALTY_DATA LoyaltyData;
		public uint BatchNumber;
		public fixed byte PID[8];
		public FINANCIALRSPEXT FinancialRspExt;
	}
}
