// Stand-in for Office's shared object model (Microsoft.Office.Core) as Excel's callers use it: the tri-state and
// picture enumerations and the text frame of a chart title, holding what is set on it.
namespace Microsoft.Office.Core {
	public enum MsoTriState {
		msoTrue = -1,
		msoFalse = 0,
		msoCTrue = 1
	}

	public enum MsoPictureCompress {
		msoPictureCompressDocDefault = -1,
		msoPictureCompressFalse = 0,
		msoPictureCompressTrue = 1
	}

	public enum MsoTextCaps {
		msoCapsMixed = -2,
		msoNoCaps = 0,
		msoSmallCaps = 1,
		msoAllCaps = 2
	}

	public class TextFrame2 {
		public TextRange2 TextRange { get; } = new TextRange2();
	}

	public class TextRange2 {
		public Font2 Font { get; } = new Font2();
	}

	public class Font2 {
		public MsoTextCaps Caps { get; set; } = MsoTextCaps.msoNoCaps;
	}
}
