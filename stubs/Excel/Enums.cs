// Stand-in for Excel's object model: the Xl* enumerations and Constants that the callers name, with
// Excel's own values.
namespace Microsoft.Office.Interop.Excel {
	/// <summary>
	/// Excel's Constants enumeration has many more members; this stub declares only these three, so
	/// any other name fails to compile.
	/// </summary>
	public enum Constants {
		xlCenter = -4108,
		xlLeft = -4131,
		xlRight = -4152
	}

	public enum XlSortOrder {
		xlAscending = 1,
		xlDescending = 2
	}

	public enum XlWindowView {
		xlNormalView = 1,
		xlPageBreakPreview = 2,
		xlPageLayoutView = 3
	}

	public enum XlInsertShiftDirection {
		xlShiftDown = -4121,
		xlShiftToRight = -4161
	}

	public enum XlDirection {
		xlDown = -4121,
		xlToLeft = -4159,
		xlToRight = -4161,
		xlUp = -4162
	}

	public enum XlVAlign {
		xlVAlignBottom = -4107,
		xlVAlignCenter = -4108,
		xlVAlignTop = -4160
	}

	public enum XlColorIndex {
		xlColorIndexAutomatic = -4105,
		xlColorIndexNone = -4142
	}

	public enum XlThemeColor {
		xlThemeColorDark1 = 1,
		xlThemeColorLight1 = 2,
		xlThemeColorDark2 = 3,
		xlThemeColorLight2 = 4,
		xlThemeColorAccent1 = 5,
		xlThemeColorAccent2 = 6,
		xlThemeColorAccent3 = 7,
		xlThemeColorAccent4 = 8,
		xlThemeColorAccent5 = 9,
		xlThemeColorAccent6 = 10
	}

	public enum XlLineStyle {
		xlContinuous = 1,
		xlLineStyleNone = -4142
	}

	public enum XlFormatConditionType {
		xlCellValue = 1,
		xlExpression = 2
	}

	public enum XlFormatConditionOperator {
		xlBetween = 1,
		xlNotBetween = 2,
		xlEqual = 3,
		xlNotEqual = 4,
		xlGreater = 5,
		xlLess = 6,
		xlGreaterEqual = 7,
		xlLessEqual = 8
	}

	public enum XlDVType {
		xlValidateInputOnly = 0,
		xlValidateWholeNumber = 1,
		xlValidateDecimal = 2,
		xlValidateList = 3
	}

	public enum XlDVAlertStyle {
		xlValidAlertStop = 1,
		xlValidAlertWarning = 2,
		xlValidAlertInformation = 3
	}

	public enum XlPageOrientation {
		xlPortrait = 1,
		xlLandscape = 2
	}

	public enum XlFixedFormatType {
		xlTypePDF = 0,
		xlTypeXPS = 1
	}

	public enum XlFixedFormatQuality {
		xlQualityStandard = 0,
		xlQualityMinimum = 1
	}

	/// <summary>
	/// Excel's XlChartType lists dozens of chart types; only these two exist in this stub.
	/// </summary>
	public enum XlChartType {
		xlPie = 5,
		xlColumnClustered = 51
	}

	public enum XlDataLabelsType {
		xlDataLabelsShowNone = -4142,
		xlDataLabelsShowValue = 2,
		xlDataLabelsShowPercent = 3,
		xlDataLabelsShowLabel = 4,
		xlDataLabelsShowLabelAndPercent = 5
	}

	public enum XlDataLabelPosition {
		xlLabelPositionCenter = -4108,
		xlLabelPositionInsideEnd = 3,
		xlLabelPositionOutsideEnd = 2,
		xlLabelPositionBestFit = 5
	}

	public enum XlAxisType {
		xlCategory = 1,
		xlValue = 2
	}

	public enum XlAxisGroup {
		xlPrimary = 1,
		xlSecondary = 2
	}

	public enum XlOrientation {
		xlDownward = -4170,
		xlHorizontal = -4128,
		xlUpward = -4171,
		xlVertical = -4166
	}

	public enum XlPivotTableSourceType {
		xlDatabase = 1
	}

	public enum XlPivotTableVersionList {
		xlPivotTableVersion10 = 1,
		xlPivotTableVersion12 = 3,
		xlPivotTableVersion14 = 4,
		xlPivotTableVersion15 = 5
	}

	public enum XlPivotFieldOrientation {
		xlHidden = 0,
		xlRowField = 1,
		xlColumnField = 2,
		xlPageField = 3,
		xlDataField = 4
	}

	public enum XlConsolidationFunction {
		xlAverage = -4106,
		xlCount = -4112,
		xlMax = -4136,
		xlMin = -4139,
		xlSum = -4157
	}
}
