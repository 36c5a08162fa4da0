using System;
using System.Collections.Generic;
using System.Linq;

namespace NReco.PivotData {
	internal static class PivotDataHelper {

		/// <summary>
		/// Gets the distinct keys of each dimension.
		/// </summary>
		internal static object[][] GetDimensionKeys(IPivotData pvtData) {
			var keys = new HashSet<object>[pvtData.Dimensions.Length];
			for (int i = 0; i < keys.Length; i++)
				keys[i] = new HashSet<object>();
			foreach (var entry in pvtData)
				for (int i = 0; i < keys.Length; i++)
					keys[i].Add(entry.Key[i]);
			return keys.Select(k => k.ToArray()).ToArray();
		}

		/// <summary>
		/// Gets the type that holds all the keys (empty keys and nulls aside): string when there are none.
		/// </summary>
		internal static Type GetDimensionType(IEnumerable<object> keys) {
			Type type = null;
			foreach (var key in keys) {
				if (key == null || DBNull.Value.Equals(key) || Key.IsEmpty(key))
					continue;
				if (type == null)
					type = key.GetType();
				else if (type != key.GetType())
					return typeof(object);
			}
			return type ?? typeof(string);
		}
	}
}
