// Stand-in for the ObroVik add-in runtime's ribbon controls (ObroVik.MSO): plain components that hold what the
// add-in's designer sets on them. A host shows them and calls Click, which raises the control's OnClick as Office would.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ObroVik.MSO {
	public interface IRibbonControl {
		string Id { get; }
	}

	public delegate void OBDELIXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

	public enum OBDELIXRibbons { msrExcelWorkbook }

	public enum OBDELIXRibbonXControlSize { RibbonXControlSizeRegular, RibbonXControlSizeLarge }

	public enum OBDELIXOfficeHostApp { ohaExcel }

	public class OBDELIXRibbonControl : Component, IRibbonControl {
		public OBDELIXRibbonControl(IContainer container) {
			if (container != null)
				container.Add(this);
			Enabled = true;
			Controls = new List<OBDELIXRibbonControl>();
		}

		public string Id { get; set; }
		public string Caption { get; set; }
		public string Description { get; set; }
		public string ScreenTip { get; set; }
		public string Title { get; set; }
		public bool Enabled { get; set; }
		public int Image { get; set; }
		public ImageList ImageList { get; set; }
		public Color ImageTransparentColor { get; set; }
		public OBDELIXRibbons Ribbons { get; set; }
		public OBDELIXRibbonXControlSize Size { get; set; }
		public List<OBDELIXRibbonControl> Controls { get; private set; }

		public event OBDELIXRibbonOnAction_EventHandler OnClick;

		// what Office does when the user clicks the control
		public void Click() {
			// Office does not run the action of a disabled control, but this Click raises OnClick
			// even when Enabled is false, and pressed is always false.
			if (OnClick != null)
				OnClick(this, this, false);
		}
	}

	public class OBDELIXRibbonTab : OBDELIXRibbonControl {
		public OBDELIXRibbonTab(IContainer container) : base(container) { }
	}

	public class OBDELIXRibbonGroup : OBDELIXRibbonControl {
		public OBDELIXRibbonGroup(IContainer container) : base(container) { }
	}

	public class OBDELIXRibbonButton : OBDELIXRibbonControl {
		public OBDELIXRibbonButton(IContainer container) : base(container) { }
	}

	public class OBDELIXRibbonSplitButton : OBDELIXRibbonControl {
		public OBDELIXRibbonSplitButton(IContainer container) : base(container) { }
	}

	public class OBDELIXRibbonMenu : OBDELIXRibbonControl {
		public OBDELIXRibbonMenu(IContainer container) : base(container) { }
	}

	public class OBDELIXRibbonSeparator : OBDELIXRibbonControl {
		public OBDELIXRibbonSeparator(IContainer container) : base(container) { }
	}

	public class OBDELIXRibbonMenuSeparator : OBDELIXRibbonControl {
		public OBDELIXRibbonMenuSeparator(IContainer container) : base(container) { }
	}

	public class OBDELIXRibbonLabel : OBDELIXRibbonControl {
		public OBDELIXRibbonLabel(IContainer container) : base(container) { }
	}
}
