/*
 * Runs one card payment through the native terminal library, with Payment calling each step in
 * order. Payment takes a transaction ID, opens a TCP session, sends the request struct, polls
 * IsReady until a reply is available, and reads the reply struct. It then maps the reply to a
 * success or an error response. Each step helper returns null to continue, or a finished error
 * response that Payment returns at once. The static constructor reads two settings once for all
 * instances: VSSource picks which reply field is shown as the variable symbol, and PaymentTimeout
 * sets how many times the loop polls.
 */
using System;
using System.Configuration;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using cz.GarviZo.Payments.Terminals;
using cz.GarviZo.Payments.Terminals.DataBag;
using cz.GarviZo.Payments.Terminals.Enums;

using PaymentResponse = cz.GarviZo.Payments.Terminals.DataBag.PaymentResponse;

namespace cz.GarviZo.Payments.TerminalSonet
{
	//Termináĺ poskytuje rôzne spôsoby jak identifikovat transakciu: RRN, Variabilny symbol, Cislo transakcie a Autorizacne cislo.
	public partial class TerminalProxy : ICardTerminal
	{
		/// <summary>
		/// Selects which reply value SuccessResponse puts into DisplayableVSColumn. Values start at
		/// 1, so the setting may name a member or give its number. A number outside 1–4 also parses
		/// and reaches the throwing default arm.
		/// </summary>
		private enum eVSSource
		{
			RRN = 1,
			VariableSymbol,
			Transaction,
			AuthCode
		}

		/// <summary>
		/// The default is 300 polls, which with the 200 ms sleep gives roughly 60 seconds of
		/// waiting.
		/// </summary>
		static int _retriesCount = 30*10;
		/// <summary>
		/// The pause between IsReady polls. A configured timeout must also be greater than this
		/// value.
		/// </summary>
		const int RETRY_SLEEP = 200;

		/// <summary>
		/// Set only in the static constructor and shared by every TerminalProxy instance.
		/// </summary>
		static eVSSource _vsSource;

		static TerminalProxy()
		{
			_vsSource = eVSSource.RRN;

			var oldVsSource = ConfigurationManager.AppSettings["TerminalSonet:VSSource"];
			// An empty setting skips TryParse and keeps RRN. A non-empty setting that fails to
			// parse makes type initialization fail.
			if(!string.IsNullOrWhiteSpace(oldVsSource) && !Enum.TryParse<eVSSource>(oldVsSource, out _vsSource))
			{
				//If really setted VSSource must be one of the enum values in TerminalProxy
				throw new ConfigurationErrorsException($"Invalid value for [appSettings\\TerminalSonet:VSSource], value: [{oldVsSource}]");
			}

			var paymentTimeout = ConfigurationManager.AppSettings["TerminalSonet:PaymentTimeout"];
			if (!string.IsNullOrWhiteSpace(paymentTimeout))
			{
				// The timeout must be an integer number of milliseconds above 200.
				if (!int.TryParse(paymentTimeout, out int timeoutInMs) || timeoutInMs <= RETRY_SLEEP)
				{
					throw new ConfigurationErrorsException($"Invalid value for [appSettings\\TerminalSonet:PaymentTimeout], value: [{paymentTimeout}]");
				}
				// Converts the timeout to a poll count, rounding up. For example, 1000 ms gives 5
				// polls and 1050 ms gives ceil(5.25) = 6.
				_retriesCount = (int)Math.Ceiling((double)timeoutInMs / RETRY_SLEEP);
			}
		}

		
		#region DLL Imports

		//Args: Serial port
		//		Timeout before ReqRes in seconds, rounded to the next 5 sec.losting time(sec).
		//      Timeout does not include time reserve for startup and communication.
		//      When 0, the function waits for result of the request/restposne processing (no timeout).
		//		Version
		[DllImport("hcterm.dll", CallingConvention = CallingConvention.StdCall)]
		static extern int InitRS232(byte inNum, byte inTimeout, uint inVersion);

		//Args: Timeout before ReqRes in seconds, rounded to the next 5 sec.
		//      Timeout does not include time reserve for startup and communication.
		//      When 0, the function waits for result of the request/restposne processing (no timeout).
		//		Version
		[DllImport("hcterm.dll", CallingConvention = CallingConvention.StdCall)]
		static extern int InitTCP(byte inTimeout, uint inVersion);

		[DllImport("hcterm.dll", CallingConvention = CallingConvention.StdCall)]
		static extern int CardService2Req(ref CARDSERVICEREQUEST2 inReq);

		[DllImport("hcterm.dll", CallingConvention = CallingConvention.StdCall)]
		static extern int IsReady();

		[DllImport("hcterm.dll", CallingConvention = CallingConvention.StdCall)]
		static extern int CardService2Rsp(ref CARDSERVICERESPONSE2 outRsp);

		[DllImport("hcterm.dll", CallingConvention = CallingConvention.StdCall)]
		static extern void Close();

		#endregion

		public bool RequirePhysicalDevice { get { return true;}}

		public bool SupportsRRN { get {return true;} }

		/// <summary>
		/// Close must run only after InitTCP succeeded. The flag records that success, and the
		/// finally block honours it whether a later step returns an error or throws.
		/// </summary>
		public PaymentResponse Payment(PaymentRequest req)
		{
			var initTCPSuccessfull = false;
			try
			{
				Log(eLogSeverity.Info, "Processing payment request", req, eDataSerialization.InXml);

				// The persisted counter advances before connecting, so every call uses up an ID,
				// even one that fails afterwards.
				req.RequestUID = TransactionIDProvider.GetID();
				Log(eLogSeverity.Info, "Transaction ID aquired", req.RequestUID, eDataSerialization.InXml);

				var tcpInitResult = OpenConnection();

				if(tcpInitResult != null) return tcpInitResult;
				
				initTCPSuccessfull = true;

				Log(eLogSeverity.Debug, "Connected");

				var sonetRequest = CreateSontRequest(req);

				var sendToSonetResult = SendToSonet(ref sonetRequest);

				if(sendToSonetResult != null) return sendToSonetResult;

				var readyResult = WaitForSonetResponse(out CARDSERVICERESPONSE2 sonetResponse);

				if(readyResult != null) return readyResult;

				// The outcome depends only on TransactionFlag. On failure, the terminal's response
				// text becomes the error metadata.
				if(IsSuccess(sonetResponse))
				{
					return SuccessResponse(sonetResponse);
				}
				else
				{
					return ErrorResponse(eTerminalError.TransactionFailed, getResponseTextFromResponse(sonetResponse));
				}
			}
			catch(Exception ex)
			{
				// Any thrown exception, such as a missing transaction ID file or an unknown
				// IsReady code, becomes a GenericFailure carrying the full exception text.
				Log(eLogSeverity.Error, "Exception", ex.Message);

				return ErrorResponse(eTerminalError.GenericFailure, ex.ToString());
			}
			finally
			{
				if(initTCPSuccessfull) Close();
			}
		}

		/// <summary>
		/// Appends one "name": value pair. String values are quoted and other values use their
		/// ToString form. Passing false omits the leading comma, for the first pair.
		/// </summary>
		static void AddProperty(StringBuilder sb, string name, object data, bool propertySeparator = true)
		{
			if(propertySeparator) sb.Append(",");

			if(data is string)
				sb.Append($"\"{name}\": \"{data}\"");
			else
				sb.Append($"\"{name}\": {data}");
		}

		/// <summary>
		/// Reads the first byte without checking, so len must be at least 1. For example, bytes 1,
		/// 2, 3 give "[1,2,3]".
		/// </summary>
		static unsafe string SerializeFixedArray(byte* data, int len)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("[");

			sb.Append(*data);

			for(int i = 1; i< len; i++)
			{
				sb.Append(",");
				sb.Append(data[i]);
			}
			sb.Append("]");

			return sb.ToString();
		}

		void Log(eLogSeverity severity, string text, object data = null, eDataSerialization dataSerialization = eDataSerialization.None, Func<object,string> customSerializer = null)
		{
			cz.GarviZo.Payments.Terminals.Logger.Write("Sonet", severity, text, data,dataSerialization, customSerializer);
		}

		/// <summary>
		/// Logs the error, then builds a response with only Error set and Success left empty.
		/// </summary>
		PaymentResponse ErrorResponse(eTerminalError error, string metadata)
		{
			Log(eLogSeverity.Error,$"Processing failed, error: {error}", metadata);

			var result = new PaymentResponse
			{
				OriginTerminalType = eCardTerminalType.Sonet,
				Error = new PaymentResponseError
				{
					Error    = error,
					MetaData = metadata,
				},
			};

			return result;
		}

		/// <summary>
		/// Decodes four reply fields. The Transaction property holds the terminal's response text.
		/// </summary>
		PaymentResponse SuccessResponse(CARDSERVICERESPONSE2 sonetResponse)
		{
			var cardNumberUnmasked		= getCardNumberFromResponse(sonetResponse);
			var respText				= getResponseTextFromResponse(sonetResponse);
			var rrn						= getRRNFromResponse(sonetResponse);
			var authCode                = getAuthCode(sonetResponse);

			// Only the VariableSymbol choice reads a field that the other properties do not
			// already hold.
			string variableSymbol = _vsSource switch
			{
				eVSSource.RRN => rrn,
				eVSSource.Transaction => respText,
				eVSSource.VariableSymbol => getVariableSymbolFromResponse(sonetResponse),
				eVSSource.AuthCode => authCode,
				_ => throw new NotImplementedException($"VSSource: {_vsSource.ToString()}"),
			};

			var result = new PaymentResponse
			{
				OriginTerminalType = eCardTerminalType.Sonet,
				Success = new SonetSuccess
				{
					CardNumber4Digits		 = cardNumberUnmasked,
					Transaction				 = respText,
					RRN						 = rrn,
					AuthCode				 = authCode,
					DisplayableVSColumn		 = variableSymbol,
				}
			};

			Log(eLogSeverity.Info, "Request processed successfuly", result.Success, eDataSerialization.InXml);
			return result;
		}

		PaymentResponse OpenConnection()
		{
			//Sonet živs akceptuje timeout v sekundách – ! pozor timeout nejsou použity sekundy, ale hodnota je zaokrouhlovaně nahoru na násobky 5. Bez nastavení timeoutu čeká neomezeně
			Log(eLogSeverity.Debug, "Initializing TCP - InitTCP(60, 6);");
			// A 60-second timeout, already a multiple of 5, with version 6. A return of 0 means
			// connected.
			var tcpInitResult = InitTCP(60, 6);  //Sonet live mode

			Log(eLogSeverity.Debug, "Initializing TCP - result", tcpInitResult);
			if(tcpInitResult == 0) return null;

			return ErrorResponse(eTerminalError.TCP_Error, "InitTCP failed, return code: " + tcpInitResult);
		}

		PaymentResponse SendToSonet(ref CARDSERVICEREQUEST2 sonetRequest)
		{
			Log(eLogSeverity.Debug, "Sending data to Sonet terminal");

			var sendDataRes = CardService2Req(ref sonetRequest);

			Log(eLogSeverity.Debug, "Data sending result", sendDataRes);

			// A return of 0 means the request was accepted.
			if (sendDataRes == 0) return null;

			return ErrorResponse(eTerminalError.TransactionProcessingError, "CardService2Req failed, return code: " + sendDataRes);
		}

		/// <summary>
		/// Poll codes: 0 or 3 keep waiting, 1 or 2 mean the reply can be read, 4 is an error, and
		/// any other code throws. The sleep is skipped after the last poll, so a timeout returns
		/// without a final pause.
		/// </summary>
		PaymentResponse WaitForSonetResponse(out CARDSERVICERESPONSE2 sonetResponse)
		{
			Log(eLogSeverity.Debug, "Waiting for Sonet response");

			sonetResponse = new CARDSERVICERESPONSE2();

			int retriesCount = _retriesCount;

			while(retriesCount > 0)
			{
				var readyRes = IsReady();
				Log(eLogSeverity.Debug, "IsReady called", readyRes);
				if(readyRes == 0 || readyRes == 3)        //I am not idle or I am busy
				{
					if(--retriesCount > 0) Thread.Sleep(RETRY_SLEEP);
					continue;
				}
				if(readyRes == 1 || readyRes == 2)        //I have some data for receive - terminal can return ready to receive response
				{
					break;
				}
				if(readyRes == 4)
				{
					return ErrorResponse(eTerminalError.TransactionProcessingError, "Terminal returned error during waiting for ready state");
				}
				throw new NotImplementedException ("Unknown response code: " + readyRes);
            }

			// The counter reaches 0 only through the decrement path, because a break leaves it
			// positive. For example, with 300 polls, becoming ready on the third poll leaves 298.
			if(retriesCount == 0)
			{
				Log(eLogSeverity.Debug, "Timed out");

				return ErrorResponse(eTerminalError.TCP_Error, "Waiting for terminal ready state exceeded retry count");
			}

			// Fills the struct passed by ref. A non-zero return is reported as TransactionFailed.
			var recvDataRes = CardService2Rsp(ref sonetResponse);

			Log(eLogSeverity.Debug, "Sonet response received", recvDataRes);

			if (recvDataRes == 0) return null;

			return ErrorResponse(eTerminalError.TransactionFailed, "CardService2Rsp failed, return code: " + recvDataRes);
		}

		bool IsSuccess(CARDSERVICERESPONSE2 sonetResponse)
		{
			byte transactionFlag = sonetResponse.FinancialRsp.ResponseCode.TransactionFlag;
			Log(eLogSeverity.Debug, "IsSuccess - ResponseCode.TransactionFlag", transactionFlag);
			// Only flags 0 and 11 count as approval.
			return transactionFlag == 0 || transactionFlag == 11;
		}

		unsafe string getResponseTextFromResponse(CARDSERVICERESPONSE2 rsp)
		{
			byte[] arr = new byte[21];
			TRANSACTIONINFO ti = rsp.FinancialRsp.Transaction;
			// Copies the whole 21-byte field; the text ends at its terminator.
			Marshal.Copy((IntPtr)ti.ResponseText, arr, 0, 21);

			// Encoding.Default depends on the runtime and the system code page, unlike the UTF-8
			// and ASCII used for the other fields.
			return Encoding.Default.GetString(arr).TrimEnd('\0');
		}

		unsafe string getCardNumberFromResponse(CARDSERVICERESPONSE2 rsp)
		{
			const int cardNumberArrSize = 16;
			byte[] arr = new byte[cardNumberArrSize];
			TRANSACTIONINFO ti = rsp.FinancialRsp.Transaction;
			// Copies only the first 16 of the 20 card number bytes.
			Marshal.Copy((IntPtr)ti.CardNumber, arr, 0, cardNumberArrSize);

			var maskedCardNumber = Encoding.UTF8.GetString(arr);

			//Only last 4 characters are unmasked
			return maskedCardNumber.Substring(maskedCardNumber.Length - 4, 4);
		}

		unsafe string getRRNFromResponse(CARDSERVICERESPONSE2 rsp)
		{
			const int rrnArrSize = 12;

			byte[] arr = new byte[rrnArrSize];
			TRANSACTIONINFO ti = rsp.FinancialRsp.Transaction;
			Marshal.Copy((IntPtr)ti.RRN, arr, 0, rrnArrSize);

			// Returns all 12 bytes without trimming trailing NULs, unlike the auth code and the
			// variable symbol.
			return Encoding.UTF8.GetString(arr);
		}

		unsafe string getAuthCode(CARDSERVICERESPONSE2 rsp)
		{
			const int AuthCodeArrSize = 9;
			byte[] arr = new byte[AuthCodeArrSize];
			TRANSACTIONINFO ti = rsp.FinancialRsp.Transaction;
			Marshal.Copy((IntPtr)ti.AuthorizationCode, arr, 0, AuthCodeArrSize);

			// Removes trailing NUL padding from the 9-byte field.
			return Encoding.UTF8.GetString(arr).TrimEnd('\0');
		}

		unsafe string getVariableSymbolFromResponse(CARDSERVICERESPONSE2 rsp)
		{
			const int variableSymbolArrSize = 11;
			byte[] arr = new byte[variableSymbolArrSize];
			TRANSACTIONINFO ti = rsp.FinancialRsp.Transaction;
			Marshal.Copy((IntPtr)ti.VariableSymbol, arr, 0, variableSymbolArrSize);

			// Decoded as ASCII, with trailing NUL padding removed.
			return Encoding.ASCII.GetString(arr).TrimEnd('\0');
		}
	}

}
