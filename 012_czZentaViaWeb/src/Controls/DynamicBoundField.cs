/*
 * Subclasses of six grid field types, each adding a DynamicColumnBit. Through it, DynamicGridView
 * treats them as dynamic report columns that can be validated or removed by a column mask.
 */
using System.Web.UI.WebControls;

namespace cz.ZentaVia.Web.Controls
{
	public class DynamicBoundField : BoundField, IDynamicReportColumn
	{
		/// <summary>
		/// One-based bit position: DynamicGridView turns value n into mask 1 shifted left by n
		/// minus one and rejects zero during validation.
		/// </summary>
		public byte DynamicColumnBit
		{
			get;
			set;
		}
	}

	public class DynamicHyperLinkField : HyperLinkField, IDynamicReportColumn
	{
		public byte DynamicColumnBit
		{
			get;
			set;
		}
	}

	public class DynamicTemplateField : TemplateField, IDynamicReportColumn
	{
		public byte DynamicColumnBit
		{
			get;
			set;
		}
	}

	public class DynamicImageField : ImageField, IDynamicReportColumn
	{
		public byte DynamicColumnBit
		{
			get;
			set;
		}
	}

	public class DynamicEllipsisBoundFiled : EllipsisBoundFiled, IDynamicReportColumn
	{
		public byte DynamicColumnBit
		{
			get;
			set;
		}
	}

	public class DynamicCurrencyField : cz.GarviZo.WebControls.CurrencyField, IDynamicReportColumn
	{
		public byte DynamicColumnBit
		{
			get;
			set;
		}
	}
}
