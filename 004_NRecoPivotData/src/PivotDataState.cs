/*
 * Turns pivot data into a compact state and writes it in binary form. Each distinct dimension key
 * is stored once in KeyValues, and every value's keys become indexes into that list. Values holds
 * each aggregator's state in the same order as ValueKeys, which is the layout PivotData.SetState
 * reads back.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace NReco.PivotData {
	/// <summary>
	/// Serializable state of pivot data: the distinct keys, the values' keys as indexes of them, and the aggregators' states.
	/// </summary>
	public class PivotDataState {

		public uint DimCount { get; set; }

		public object[] KeyValues { get; set; }

		public uint[][] ValueKeys { get; set; }

		public object[] Values { get; set; }

		public PivotDataState(uint dimCount, object[] keyValues, uint[][] valueKeys, object[] values) {
			DimCount = dimCount;
			KeyValues = keyValues;
			ValueKeys = valueKeys;
			Values = values;
		}

		public PivotDataState(IPivotData pvtData) {
			// Keys are pooled across all dimensions by equality. For example, values with keys
			// ("a","x") and ("b","x") give KeyValues a, x, b and value keys [0,1] and [2,1].
			var keyIndex = new Dictionary<object, uint>();
			var keyValues = new List<object>();
			var valueKeys = new List<uint[]>();
			var values = new List<object>();
			foreach (var entry in pvtData) {
				var valueKey = new uint[entry.Key.Length];
				for (int i = 0; i < valueKey.Length; i++) {
					// Null is replaced by DBNull because a Dictionary key cannot be null.
					var key = entry.Key[i] ?? DBNull.Value;
					uint idx;
					if (!keyIndex.TryGetValue(key, out idx)) {
						keyIndex[key] = idx = (uint)keyValues.Count;
						keyValues.Add(key);
					}
					valueKey[i] = idx;
				}
				valueKeys.Add(valueKey);
				values.Add(entry.Value.GetState());
			}
			DimCount = (uint)pvtData.Dimensions.Length;
			KeyValues = keyValues.ToArray();
			ValueKeys = valueKeys.ToArray();
			Values = values.ToArray();
		}

		/// <summary>
		/// Writes the state in binary form: the counts, then each key, value key and value state.
		/// </summary>
		public void Serialize(Stream output) {
			var writer = new BinaryWriter(output);
			writer.Write(DimCount);
			writer.Write(KeyValues.Length);
			foreach (var key in KeyValues)
				WriteObject(writer, key);
			writer.Write(ValueKeys.Length);
			for (int i = 0; i < ValueKeys.Length; i++) {
				// No count is written before each value key's indexes, so their number is known
				// only from DimCount.
				foreach (var idx in ValueKeys[i])
					writer.Write(idx);
				WriteObject(writer, Values[i]);
			}
			writer.Flush();
		}

		static void WriteObject(BinaryWriter writer, object o) {
			var arr = o as Array;
			// Arrays are tagged Object and written as their length followed by each item,
			// recursively. Any type not listed below is tagged String, so only its invariant text
			// is kept.
			var code = o == null ? TypeCode.Empty : (arr != null ? TypeCode.Object : Convert.GetTypeCode(o));
			switch (code) {
				case TypeCode.Empty:
				case TypeCode.DBNull:
				case TypeCode.Boolean:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.Double:
				case TypeCode.Decimal:
				case TypeCode.DateTime:
				case TypeCode.Object when arr != null:
					break;
				default:
					code = TypeCode.String;
					break;
			}
			// The type code byte comes first so each value's encoding can be told apart. A
			// DateTime is stored with ToBinary, which keeps its Kind.
			writer.Write((byte)code);
			switch (code) {
				case TypeCode.Boolean: writer.Write((bool)o); break;
				case TypeCode.Int32: writer.Write((int)o); break;
				case TypeCode.UInt32: writer.Write((uint)o); break;
				case TypeCode.Int64: writer.Write((long)o); break;
				case TypeCode.Double: writer.Write((double)o); break;
				case TypeCode.Decimal: writer.Write((decimal)o); break;
				case TypeCode.DateTime: writer.Write(((DateTime)o).ToBinary()); break;
				case TypeCode.String: writer.Write(Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture)); break;
				case TypeCode.Object:
					writer.Write(arr.Length);
					foreach (var item in arr)
						WriteObject(writer, item);
					break;
			}
		}
	}
}
