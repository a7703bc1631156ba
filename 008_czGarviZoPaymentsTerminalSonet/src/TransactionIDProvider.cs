using System;
using System.IO;

using cz.GarviZo.Payments.Terminals.DataBag;

namespace cz.GarviZo.Payments.TerminalSonet
{
	/// <summary>
	/// Stores 8 bytes: a 4-byte sequence number, then a 4-byte transaction number, both in machine
	/// byte order.
	/// </summary>
	public static class TransactionIDProvider
	{
		//In file store last transaction ID
		//1. 4 byte sequence number – if UID sequence number changes, sonetsw will clear the whole database file ..\data\custom001\cardterminal\terminaldb.dat
		//2. 4 byte transaction number

		static object _syncRoot = new object();

		public static TransactionID GetID()
		{
			var fileName = getFileName();
			// The lock serialises the read, increment and write inside this process only.
			lock(_syncRoot)
			{
				var uid = ReadData(fileName);
				// Only the transaction number moves up; the sequence stays, since changing it
				// makes the terminal software clear its database file.
				uid.Ident++;
				SaveData(fileName, uid);
				return uid;
			}
		}
		
		static string getFileName()
		{
			//Need some identification to rewrite the data in sonet's terminaldb.dat
			const string TRANSACTION_ID_DATA_FILENAME = "F57963C9-723E-42C9-B642-9A07D721ECD6.dat";

			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, TRANSACTION_ID_DATA_FILENAME);
		}

		static TransactionID ReadData(string fileName)
		{
			// The file is never created here; it has to exist before the first payment.
			if(!File.Exists(fileName))
				throw new ApplicationException("Transaction ID data file not found");

			var data = File.ReadAllBytes(fileName);

			if(data == null || data.Length == 0)
				throw new ApplicationException("Transaction ID data file is empty");

			// Any length other than 8 bytes is rejected instead of being partly read.
			if(data.Length != 8)
				throw new ApplicationException("Transaction ID data file is corrupted");

			return new TransactionID
			{
				Sequence = BitConverter.ToUInt32(data, 0),
				Ident	 = BitConverter.ToUInt32(data, 4),
			};
		}

		static void SaveData(string fileName, TransactionID data)
		{
			if(data == null)
				throw new ArgumentNullException(nameof(data));

			File.WriteAllBytes(fileName, data.GetBytes());
		}
	}
}
