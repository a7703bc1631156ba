using System;
using System.Runtime.InteropServices;
using System.Text;

using cz.GarviZo.Payments.Terminals;
using cz.GarviZo.Payments.Terminals.DataBag;
using cz.GarviZo.Payments.Terminals.Enums;
using cz.GarviZo.Payments.TerminalSonet.Enums;

namespace cz.GarviZo.Payments.TerminalSonet
{
	public partial class TerminalProxy
	{
		/// <summary>
		/// Builds the driver's sale request: amount digits in minor units, the transaction ID in
		/// SystemNumber and the variable symbol when one is given. Card number and expiration stay
		/// empty, the terminal reads them from the card.
		/// </summary>
		unsafe CARDSERVICEREQUEST2 CreateSontRequest(PaymentRequest req)
		{
			var sonetRequest = new CARDSERVICEREQUEST2
			{
				refNumber = eReferenceNumber.SaleOrRecharge,
				LangCode  = eLanguageCode.Def,
			};

			sonetRequest.Amount.Currency = req.Currency;
			CopyToFixedArray(AmountConverter.GetBytes(req.Amount), sonetRequest.Amount.Amount, 13);

			if(req.RequestUID != null)
				CopyToFixedArray(req.RequestUID.GetBytes(), sonetRequest.SystemNumber, 8);

			if(!string.IsNullOrEmpty(req.VS))
				CopyToFixedArray(Encoding.ASCII.GetBytes(req.VS), sonetRequest.VariableSymbol, 11);

			Log(eLogSeverity.Debug, "Sonet request created", sonetRequest, eDataSerialization.Custom, r =>
			{
				var rq = (CARDSERVICEREQUEST2)r;
				var sb = new StringBuilder("{");
				AddProperty(sb, "refNumber", rq.refNumber.ToString(), false);
				AddProperty(sb, "Currency", rq.Amount.Currency.ToString());
				AddProperty(sb, "Amount", SerializeFixedArray(rq.Amount.Amount, 13));
				AddProperty(sb, "SystemNumber", SerializeFixedArray(rq.SystemNumber, 8));
				AddProperty(sb, "VariableSymbol", SerializeFixedArray(rq.VariableSymbol, 11));
				sb.Append("}");
				return sb.ToString();
			});

			return sonetRequest;
		}

		/// <summary>
		/// Copies into a fixed field; data that does not fit in the field is refused.
		/// </summary>
		static unsafe void CopyToFixedArray(byte[] data, byte* field, int fieldSize)
		{
			if(data.Length > fieldSize)
				throw new ArgumentOutOfRangeException(nameof(data), $"Value of {data.Length} bytes does not fit into {fieldSize} bytes");

			Marshal.Copy(data, 0, (IntPtr)field, data.Length);
		}
	}
}
