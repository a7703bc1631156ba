using System.Runtime.InteropServices;
using cz.GarviZo.Payments.TerminalSonet.Enums;
using cz.GarviZo.Payments.Terminals.Enums;

namespace cz.GarviZo.Payments.TerminalSonet
{
	/// <summary>
	/// Field order and sizes must match the driver's layout exactly; adding, moving or resizing a
	/// field shifts everything after it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct CARDSERVICEREQUEST2
	{
		public eReferenceNumber refNumber;
		public unsafe fixed byte CardNumber[20];    //don't set card number, terminal will read it from card
		public uint Expiration;                     //don't set expiration, terminal will read it from card
		/// <summary>
		/// Amount digits go in minor units, as produced by AmountConverter.
		/// </summary>
		public TOTALAMOUNT Amount;
		public unsafe fixed byte SystemNumber[8];	// you can also set this
		public unsafe fixed byte AuthorizationCode[9];
		public byte TranProcFlowFlags;
		/// <summary>
		/// Padding that keeps LangCode aligned as the driver expects.
		/// </summary>
		public unsafe fixed byte align[2];
		public eLanguageCode LangCode;
		public unsafe fixed byte VariableSymbol[11];
		public unsafe fixed byte SpecificSymbol[11];
		public unsafe fixed byte SequenceNumber[10];
		public TOTALAMOUNT AddAmount;
		public unsafe fixed byte RRN[12];
	}
	// This structure contains required transaction parameters including installments. Please use this structure for a new code.
}
