/*
 * Wraps an existing aggregator so that it can be read, merged and rendered as an HTML or Excel
 * pivot cell, with every call handed on to the wrapped instance. Reads of Value and Count, merging
 * and the HTML and Excel hooks all go through protected virtual methods, so a subclass can change
 * one behaviour and keep the rest. Pushing raw values and taking state both throw
 * NotSupportedException, so a wrapper serves only as a read-and-merge view.
 */
using System;
using System.Collections.Generic;
using NReco.PivotData;
using NReco.PivotData.Output;

namespace PivotAggregateWrappers {
	internal class AggregatorWrapper : IAggregator, PivotTableHtmlWriter.IHtmlCellAttributes, PivotTableExcelWriter.IExcelStyle {
	
		internal IAggregator inner;
		
		internal AggregatorWrapper(IAggregator agg) {
			inner = agg;
		}
		
		
		void IAggregator.Push(object val, Func<object, string, object> dim) {
			throw new NotSupportedException();
		}

		object IAggregator.Value {
			get { return ReadValue(); }
		}

		protected virtual object ReadValue() { return inner.Value; }

		uint IAggregator.Count {
			get { return ReadCount(); }
		}

		protected virtual uint ReadCount() { return inner.Count; }

		/// <summary>
		/// Unwraps nested wrappers down to the first aggregator that is not a wrapper, so the inner
		/// Merge receives the real aggregator; for example, a wrapper around a wrapper around a sum
		/// aggregator yields the sum aggregator itself.
		/// </summary>
		IAggregator GetProxyAgg(IAggregator agg) {
			while (agg is AggregatorWrapper)
				agg = ((AggregatorWrapper)agg).inner;
			return agg;
		}

		void IAggregator.Merge(IAggregator agg) {
			this.MergeInner(agg);
		}

		protected virtual void MergeInner(IAggregator agg) {
			inner.Merge(GetProxyAgg(agg));
		}

		object IAggregator.GetState() {
			throw new NotSupportedException();
		}

		string PivotTableHtmlWriter.IHtmlCellAttributes.GetHtmlCode() {
			return ReadInnerText();
		}

		protected virtual string ReadInnerText() {
			if (inner is PivotTableHtmlWriter.IHtmlCellAttributes)
				return ((PivotTableHtmlWriter.IHtmlCellAttributes)inner).GetHtmlCode();
			return null;
		}

		IEnumerable<KeyValuePair<string, string>> PivotTableHtmlWriter.IHtmlCellAttributes.GetHtmlCodeAttributes() {
			return EnumerateInnerPairs();
		}

		/// <summary>
		/// Yields the inner aggregator's attributes lazily, one at a time, and notes whether any of
		/// them already carries the string-table key used for the marker attribute, matching that
		/// key without regard to case.
		/// </summary>
		protected virtual IEnumerable<KeyValuePair<string, string>> EnumerateInnerPairs() {
			bool hasMarkerAttr = false;
			if (inner is PivotTableHtmlWriter.IHtmlCellAttributes) {
				var innerAttrs = ((PivotTableHtmlWriter.IHtmlCellAttributes)inner).GetHtmlCodeAttributes();
				if (innerAttrs != null) {
					foreach (var attr in innerAttrs) {
						if (attr.Key.Equals(Resources.LazyStringTable.GetString137(), StringComparison.OrdinalIgnoreCase))
							hasMarkerAttr = true;
						yield return attr;
					}
				}
			}
			// The marker attribute is appended only when the inner attributes lacked it and
			// License.Validator.IsValid() returns false, so it is never emitted twice.
			if (!hasMarkerAttr && !NReco.PivotData.License.Validator.IsValid())
			{
				yield return new KeyValuePair<string, string>(Resources.LazyStringTable.GetString137(), Resources.LazyStringTable.GetString138());
			}
		}

		void PivotTableExcelWriter.IExcelStyle.ApplyExcelStyle(OfficeOpenXml.ExcelRange excelCell) {
			WriteInnerToExcel(excelCell);
		}

		protected virtual void WriteInnerToExcel(OfficeOpenXml.ExcelRange excelCell) {
			if (inner is PivotTableExcelWriter.IExcelStyle) {
				((PivotTableExcelWriter.IExcelStyle)inner).ApplyExcelStyle(excelCell);
			}
		}
	}
}
