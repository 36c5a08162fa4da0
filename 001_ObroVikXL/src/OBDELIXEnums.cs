using System;

namespace ObroVik.XL {
	#region OBDELIXExcelTaskPanePosition
	public enum OBDELIXExcelTaskPanePosition {
		Unknown, Top, Bottom, Left, Right
	}
	#endregion

	#region OBDELIXExcelAllowedDropPositions
	[Flags]
	public enum OBDELIXExcelAllowedDropPositions {
		Unknown = 0, Top = 1, Bottom = 2, Left = 4, Right = 8
	}
	#endregion

	#region OBDELIXExcelVisualStyle
	public enum OBDELIXExcelVisualStyle {
		Default, Office2007Plus
	}
	#endregion

	#region OBDELIXExcelVersion
	// the major version of Excel; WPS Spreadsheets (et.exe) is told apart from Excel 2007
	public enum OBDELIXExcelVersion {
		vUnknown = 0, v2000 = 9, v2002 = 10, v2003 = 11, v2007 = 12, v2010 = 14, v2013 = 15, v2016 = 16, v2007WPS = 112
	}
	#endregion

	#region OBDELIXExcelSplitter
	public enum OBDELIXExcelSplitter {
		None, Standard
	}
	#endregion

	#region ExcelEditorType
	public enum ExcelEditorType {
		Unknown, Cell, FormulaBar, SheetName
	}
	#endregion

	#region OBDELIXKeyFilterAction
	// where a key pressed in the task pane goes: to Excel or to the task pane
	public enum OBDELIXKeyFilterAction {
		SendToExcel, SendToTaskPane
	}
	#endregion

	#region OBDELIXRegionState
	// the values of ObroVik.Extensions.ObdelixInternalRegionState
	public enum OBDELIXRegionState {
		Normal = 1, Minimized, Hidden
	}
	#endregion

	#region OBDELIXRegionBorderStyle
	// the values of ObroVik.Extensions.OBDELIXInternalRegionBorderStyle
	public enum OBDELIXRegionBorderStyle {
		None, FixedSingle
	}
	#endregion

	#region EventOptions
	public enum EventOptions {
		Unknown, LockRegionState, AvailableRegionState
	}
	#endregion
}
