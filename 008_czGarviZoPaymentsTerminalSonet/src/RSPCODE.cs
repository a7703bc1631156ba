/*
 * Response code: a TransactionFlag of 0 or 11 counts as success in TerminalProxy.IsSuccess.
 */
using System.Runtime.InteropServices;

namespace cz.GarviZo.Payments.TerminalSonet
{
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct RSPCODE
	{
		public byte TransactionFlag;
		public fixed byte HostFlag[2];
	}
}
