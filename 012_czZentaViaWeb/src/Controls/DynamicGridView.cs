/*
 * Grid view that removes dynamic report columns not enabled in a 64-bit mask. SetDynamicColumns
 * stores the mask and prunes at once. The mask is kept in control state, so when view state is
 * disabled, the columns rebuilt from markup on postback are pruned again in OnLoad.
 * ValidateDynamicColumns checks each dynamic column's bit against an enum of allowed single-bit
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using cz.GarviZo.WebControls;

namespace cz.ZentaVia.Web.Controls
{
	/// <summary>
	/// https://stackoverflow.com/questions/11526846/gridview-dynamicaccessmethod-and-generated-controlstate
	/// </summary>
	public class DynamicGridView : lngGridView
	{
		/// <summary>
		/// Separates an unset mask, which prunes nothing, from a mask of zero, which removes every
		/// dynamic column.
		/// </summary>
		private bool _activeDynamicColumnsMaskSet;
		private ulong _activeDynamicColumnsMask;

		protected override void OnInit(EventArgs e)
		{
			Page.RegisterRequiresControlState(this);

			base.OnInit(e);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (!IsViewStateEnabled && Page.IsPostBack)
				RemoveUnusedDynamicColumns();
		}

		protected override object SaveControlState()
		{
			// First holds the boxed mask, or null when unset; Second carries the base grid's own
			// control state.
			return new Pair(
				_activeDynamicColumnsMaskSet ? (object)_activeDynamicColumnsMask : null,
				base.SaveControlState()
			);
		}

		protected override void LoadControlState(object state)
		{
			var pair = state as Pair;
			if (pair == null)
			{
				base.LoadControlState(null);
				return;
			}

			if (pair.First == null)
			{
				_activeDynamicColumnsMask = 0;
				_activeDynamicColumnsMaskSet = false;
			}
			else
			{
				_activeDynamicColumnsMask = (ulong)pair.First;
				_activeDynamicColumnsMaskSet = true;
			}
			base.LoadControlState(pair.Second);
		}

		public void SetDynamicColumns(ulong columnMask)
		{
			_activeDynamicColumnsMask = columnMask;
			_activeDynamicColumnsMaskSet = true;

			RemoveUnusedDynamicColumns();
		}

		private void RemoveUnusedDynamicColumns()
		{
			if (!_activeDynamicColumnsMaskSet)
				return;

			// The index advances only when a column is kept, because RemoveAt shifts the next
			// column into slot i.
			for(int i=0; i<Columns.Count;)
			{
				var col = Columns[i] as IDynamicReportColumn;
				if (col == null)
				{
					++i;
					continue;
				}

				ulong colMask = GetColumnMask(col.DynamicColumnBit);
				// Kept only if its bit is set, e.g. mask 5 (binary 101) keeps bit 3 (mask 4) and
				// removes bit 2 (mask 2).
				if ((_activeDynamicColumnsMask & colMask) == colMask)
					++i; // allow
				else
					Columns.RemoveAt(i); // forbidden
			}
		}

		public void ValidateDynamicColumns(Type availableFieldsType)
		{
			// availableFieldsType must be an enum with a ulong underlying type, otherwise
			// Cast<ulong> throws.
			var allowedMasks = new List<ulong>(Enum.GetValues(availableFieldsType).Cast<ulong>());

			for (int i=0; i<Columns.Count; ++i)
			{
				var col = Columns[i] as IDynamicReportColumn;
				if (col == null)
					continue; // skip non-dynamic columns

				// column is marked as dynamic
				if (col.DynamicColumnBit <= 0)
					throw new ApplicationException(GetExceptionColumnDescriptor(i, col) + ", has not " + nameof(col.DynamicColumnBit) + " set");

				ulong colMask = GetColumnMask(col.DynamicColumnBit);
				if (!allowedMasks.Contains(colMask))
					throw new ApplicationException(GetExceptionColumnDescriptor(i, col) + ", has unknown " + nameof(col.DynamicColumnBit) + ", bit: " + col.DynamicColumnBit);
			}
		}

		private ulong GetColumnMask(byte bit)
		{
			return 1UL << (bit-1);
		}

		private string GetExceptionColumnDescriptor(int i, IDynamicReportColumn col)
		{
			return "Dynamic column #"+i+", caption: "+col.HeaderText+", type: "+col.GetType().Name;
		}
	}
}
