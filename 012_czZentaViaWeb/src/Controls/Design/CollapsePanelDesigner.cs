/*
 * Design-time support for CollapsePanel. Initialize rejects any component that is not a
 * CollapsePanel with an ArgumentException before base initialization runs, so panel is set
 * whenever FrameCaption is read. The designer frame shows the panel's HeaderText and falls back to
 * the base caption when that text is null or empty.
 */
using System;
using System.Web.UI.Design;
using cz.ZentaVia.Web.Controls;

namespace cz.ZentaVia.Web.Controls.Design {
    public class CollapsePanelDesigner : ContainerControlDesigner {
        private CollapsePanel panel;

        public CollapsePanelDesigner() : base() { }

        public override void Initialize(System.ComponentModel.IComponent component) {
            panel = component as CollapsePanel;
            if (panel == null)
                throw new ArgumentException("Nelze pouzit tento designer pro jiny objekt nez je CollapsePanel");

            base.Initialize(component);
        }

        public override string FrameCaption {
            get {
                if (!string.IsNullOrEmpty(panel.HeaderText))
                    return panel.HeaderText;
                
                return base.FrameCaption;
            }
        }
    }
}
