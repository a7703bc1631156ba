/*
 * Mirrors the terminal's per-transaction result record field by field, so the field order and
 * every array length must match the native record exactly. TerminalProxy copies out ResponseText
 * (21 bytes), CardNumber (first 16 of 20), RRN (12), AuthorizationCode (9) and VariableSymbol (11)
 * and decodes them to strings. It trims trailing NULs from ResponseText, AuthorizationCode and
 * VariableSymbol.
 */
using System.Runtime.InteropServices;

namespace cz.GarviZo.Payments.TerminalSonet
{
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct TRANSACTIONINFO
	{
		unsafe public fixed byte   CardNumber[20];
		public uint     Expiration;
		unsafe public fixed byte   Amount[13];
		unsafe public fixed byte   SystemNumber[8];
		unsafe public fixed byte   Invoice[6];
		unsafe public fixed byte   Date[8];
		unsafe public fixed byte   Time[6];
		unsafe public fixed byte   AuthorizationCode[9];
		unsafe public fixed byte   TID[17];
		unsafe public fixed byte   MID[16];
		unsafe public fixed byte   CardName[17];
		unsafe public fixed byte   Line1[41];
		unsafe public fixed byte   Line2[41];
		unsafe public fixed byte   Line3[41];
		unsafe public fixed byte   Line4[41];
		unsafe public fixed byte   ResponseText[21];
		public byte     CVMFlags;
		unsafe public fixed byte   EMVAID[33];
		unsafe public fixed byte   EMVAPPNAME[18];
		unsafe public fixed byte   VariableSymbol[11];
		unsafe public fixed byte   SpecificSymbol[11];
		unsafe public fixed byte   SequenceNumber[10];
		unsafe public fixed byte   AddAmount[13];
		unsafe public fixed byte   RRN[12];
		unsafe public fixed byte   ResponseCodeExt[4];
		unsafe public fixed byte   ResponseTextExt[64];
	}
}
