/*
 * Loads VAT rates once, through a storage class named in application configuration, and answers
 * which rates apply on a given date. The configuration section creates the storage by reflection
 * and passes it a key=value parameter string. The provider's static constructor then reads all
 * records, notes whether they share one validity interval, and sorts them by rate. Storage reads
 * either a database table or an XML file, and each record's Match applies the half-open validity
 * rule.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;

namespace cz.ZentaVia.Components.Accountancy
{
	/// <summary>
	/// Stores one vat charge
	/// </summary>
	[Serializable]
	public struct VatCharge
	{
		/// <summary>
		/// Value (zero to one hundred)
		/// </summary>
		[XmlAttribute(DataType = "decimal")]
		public decimal Charge
		{
			get { return _charge; }
			set { _charge = value; }
		}

		/// <summary>
		/// Valid from date
		/// </summary>
		[XmlAttribute(DataType = "dateTime")]
		public DateTime ValidFrom
		{
			get { return _validFrom; }
			set { _validFrom = value; }
		}

		/// <summary>
		/// Valid to date (so: ValidFrom &lt;= date &lt; ValidTo)
		/// </summary>
		[XmlAttribute(DataType = "dateTime")]
		public DateTime ValidTo
		{
			get { return _validTo; }
			set { _validTo = value; }
		}

		private decimal _charge;
		private DateTime _validFrom;
		private DateTime _validTo;

		public VatCharge(decimal charge, DateTime from, DateTime to)
		{
			_charge = charge;
			_validFrom = from;
			_validTo = to;
		}

		/// <summary>
		/// Checks if charge is valid for given date
		/// </summary>
		/// <param name="date">Date to check</param>
		/// <returns>Match</returns>
		public bool Match(DateTime date)
		{
			// The interval is half-open: a date equal to ValidFrom is accepted and a date equal to
			// ValidTo is rejected. A period that ends exactly where the next begins therefore
			// never matches both.
			if (_validFrom > date || _validTo <= date) return false;
			return true;
		}
	}

	/// <summary>
	/// Provides vat charges
	/// </summary>
	public class VatChargeProvider
	{
		/// <summary>
		/// Gets singleton instance
		/// </summary>
		public static VatChargeProvider Current
		{
			get { return _instance; }
		}

		private static VatChargeProvider _instance;

		private bool _dataDatesDiffer;
		private VatCharge[] _data;

		static VatChargeProvider()
		{
			// Runs once per application domain; any configuration or storage error thrown here
			// surfaces as a TypeInitializationException on the first access to Current.
			_instance = new VatChargeProvider();
		}

		private VatChargeProvider()
		{
			VatChargeProviderSettings vatSettings = (VatChargeProviderSettings)
				ConfigurationManager.GetSection(VatChargeProviderSettings.ConfigSectionName);

			if (vatSettings == null)
			{
				throw new ConfigurationErrorsException(
					"Unable to load VatChargeProvider configuration, key: " + VatChargeProviderSettings.ConfigSectionName);
			}
			// Records are read only here, so later changes in the table or file are not seen by
			// this instance.
			_data = vatSettings.Storage.getVatCharges();

			// Compares every record's interval with the first one; if all are equal, getVatCharges
			// can decide with a single Match. With zero or one record the loop does not run and
			// the flag stays false.
			for (int i = 1; i < _data.Length; i++)
			{
				if (_data[0].ValidFrom != _data[i].ValidFrom || _data[0].ValidTo != _data[i].ValidTo)
				{
					_dataDatesDiffer = true;
					break;
				}
			}

			// Sorting by rate happens after the interval check, so results come back ordered from
			// lowest to highest rate.
			Array.Sort(_data, delegate(VatCharge a, VatCharge b)
			{
				return a.Charge.CompareTo(b.Charge);
			});
		}

		/// <summary>
		/// Sorts charges by validfrom and validto
		/// </summary>
		private void CreateDateIntervals(VatCharge[] charges)
		{
			Array.Sort(charges, delegate(VatCharge a, VatCharge b)
			{
				int c = a.ValidFrom.CompareTo(b.ValidFrom);
				if (c != 0) return c;
				return a.ValidTo.CompareTo(b.ValidTo);
			});
		}

		/// <summary>
		/// Gets valid vat charges (usually there's only one match)
		/// </summary>
		/// <param name="forDate">Search date</param>
		/// <returns>Valid charges</returns>
		public VatCharge[] getVatCharges(DateTime forDate)
		{
			if (!_dataDatesDiffer)
			{
				// When all intervals are shared, the first record's Match stands for all of them,
				// so either the whole sorted set or an empty array is returned. The Length test
				// covers empty storage.
				if (_data.Length > 0 && _data[0].Match(forDate)) return _data;
				return new VatCharge[0];
			}

			// When intervals differ, each record is tested on its own, and the rate order from the
			// constructor is kept.
			List<VatCharge> retList = new List<VatCharge>();
			for (int i = 0; i < _data.Length; i++)
			{
				if (_data[i].Match(forDate))
				{
					retList.Add(_data[i]);
				}
			}

			return retList.ToArray();
		}
	}

	/// <summary>
	/// Handles configuration
	/// </summary>
	class VatChargeProviderSettings : ConfigurationSection
	{
		public static string ConfigSectionName = "ZentaVia/VatChargeProvider";

		#region props

		[ConfigurationProperty("storageProvider", IsRequired = true)]
		private string StoragaProvider
		{
			get { return (string)base["storageProvider"]; }
		}

		[ConfigurationProperty("storageParams", IsRequired = false)]
		private string StorageParams
		{
			get { return (string)base["storageParams"]; }
		}

		public IVatChargeStorage Storage
		{
			get { return _storage; }
		}

		#endregion

		protected override void PostDeserialize()
		{
			base.PostDeserialize();

			// The storageProvider value is resolved as a type name and instantiated through its
			// public parameterless constructor. The cast requires that type to implement
			// IVatChargeStorage.
			Type t = Type.GetType(StoragaProvider);
			_storage = (IVatChargeStorage)Activator.CreateInstance(t, false);

			// storageParams is optional; without it the storage keeps its field defaults.
			if (!string.IsNullOrEmpty(StorageParams))
			{
				_storage.ApplyParentSettings(StorageParams);
			}
		}

		private IVatChargeStorage _storage;
	}

	public class VatChargeStorageDB : IVatChargeStorage
	{
		#region config

		private string _connStringName;
		private string _tableName = "DOC_VATCHARGE";

		#endregion

		/// <summary>
		/// Reads data from database
		/// </summary>
		public VatCharge[] getVatCharges()
		{
			// Only letters, digits, underscores, dots and square brackets pass, because the name
			// is inserted directly into the SQL text below.
			if (!Regex.IsMatch(_tableName ?? string.Empty, @"^[A-Za-z0-9_\.\[\]]+$"))
			{
				throw new ConfigurationErrorsException("Invalid table name: " + _tableName);
			}

			using (DataTable d = getLibDB().getDataTable(String.Format(
				" select vatcharge, validfrom, validto from {0} ", _tableName)))
			{
				if (d.Rows.Count <= 0) return new VatCharge[0];

				VatCharge[] data = new VatCharge[d.Rows.Count];
				for (int i = 0; i < data.Length; i++)
				{
					// Columns are read by position, in select-list order: rate, valid from, valid
					// to.
					data[i] = new VatCharge(Convert.ToDecimal(d.Rows[i][0]),
						Convert.ToDateTime(d.Rows[i][1]), Convert.ToDateTime(d.Rows[i][2]));
				}
				return data;
			}
		}

		public void ApplyParentSettings(string data)
		{
			// Splitting on both separators gives alternating keys and values. For example,
			// "ConnectionStringName=Main;TableName=VAT" becomes four items, which are read two at
			// a time; an unknown key skips its value.
			string[] c = data.Split(new char[] { '=', ';' });
			for (int i = 0; i < c.Length; /**/)
			{
				switch (c[i])
				{
					case "ConnectionStringName":
						_connStringName = c[i + 1];
						i += 2;
						break;
					case "TableName":
						_tableName = c[i + 1];
						i += 2;
						break;
					default:
						i += 2;
						break;
				}
			}
		}

		private belletix.db.LibDB getLibDB()
		{
			if (string.IsNullOrEmpty(_connStringName))
			{
				throw new ConfigurationErrorsException("Connection string name not specified");
			}
			string s = ConfigurationManager.ConnectionStrings[_connStringName].ConnectionString;
			return new belletix.db.LibDB(belletix.db.LibDB.LibDBDatabaseTypes.OleDb, s);
		}
	}

	public class VatChargeStorageXml : IVatChargeStorage
	{
		#region xml configuration file

		[Serializable]
		[XmlRoot("VatCharges")]
		public class XmlCharges : List<VatCharge> { }

		private string _xmlFile;

		#endregion

		/// <summary>
		/// Reads data from file
		/// </summary>
		public VatCharge[] getVatCharges()
		{
			XmlSerializer s = new XmlSerializer(typeof(XmlCharges));
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			// DTDs are ignored and no resolver is set, so the reader fetches no external entities.
			readerSettings.DtdProcessing = DtdProcessing.Ignore;
			readerSettings.XmlResolver = null;
			using (FileStream fs = new FileStream(_xmlFile, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (XmlReader reader = XmlReader.Create(fs, readerSettings))
			{
				// The file needs a VatCharges root whose VatCharge elements carry Charge,
				// ValidFrom and ValidTo attributes.
				return ((XmlCharges)s.Deserialize(reader)).ToArray();
			}
		}

		public void ApplyParentSettings(string data)
		{
			string[] c = data.Split(new char[] { '=', ';' });
			for (int i = 0; i < c.Length; /**/)
			{
				// Only FileName is used; every other pair is stepped over.
				if (c[i] == "FileName")
				{
					_xmlFile = c[i + 1];
					i += 2;
				}
				else
				{
					i += 2;
				}
			}
		}
	}

	interface IVatChargeStorage
	{
		VatCharge[] getVatCharges();
		void ApplyParentSettings(string data);
	}
}
