/*
 * Turns a positive amount into ASCII digits of its minor units. For example, 12.345 becomes 1234,
 * giving the bytes "1234". Zero or negative amounts throw.
 */
using System;
using System.Text;

namespace cz.GarviZo.Payments.TerminalSonet;

using Terminals.Enums;

internal static class AmountConverter
{
	internal static byte[] GetBytes(decimal amount)
	{
		if (amount <= 0) throw new NotFiniteNumberException("Amount cannot be equal or less than zero");

		decimal decValue = decimal.Floor(amount * 100);
		string strAmount = decValue.ToString();
		return Encoding.ASCII.GetBytes(strAmount);
	}
}
