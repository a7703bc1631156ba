/*
 * Design-time designer that accepts only FramePanel components, throwing in Initialize before the
 * base setup for anything else, so child controls can be edited inside the panel.
 */
using System;
using System.ComponentModel;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace cz.GarviZo.WebControls
{
	/// <summary>
	/// Basic designer implementation for the FramePanel
	/// </summary>
	public class  FramePanelDesigner : ContainerControlDesigner
	{
		public FramePanelDesigner() : base()
		{
		}

		public override void Initialize (IComponent component)
		{
			if (!(component is FramePanel))
			{
				throw new InvalidOperationException(this.GetType().FullName + " only supports controls derived from cz.GarviZo.WebControls.FramePanel");
			}

			base.Initialize(component);
		}
	}
}
