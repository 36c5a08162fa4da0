/*
 * Adds computed fields to the rows of an inner data source without changing that source. Each row
 * is wrapped in an object array: slot 0 holds the original row, and one slot per registered field
 * caches that field's value. On each read, every registered factory receives the inner value
 * getter and builds the getter for its field. Lookups of registered names compute the value on
 * first use and then reuse the cached result. Any other name goes straight to the inner getter
 * with the original row.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace NReco.PivotData.Input {

    /// <summary>
    /// Implements IPivotDataSource decorator that adds custom derived values to each data row on read.
    /// </summary>
    public class DerivedValueSource : IPivotDataSource {

        /// <summary>
        /// The inner read function; the constructor that takes a source passes that source's
        /// ReadData here.
        /// </summary>
        Action<Action<IEnumerable, Func<object, string, object>>> readData;

        Dictionary<string, int> derivedValues;
        IPivotDataSource next;
        List<Func<Func<object, string, object>, Func<object, string, object>>> derivedValueGettersFactory;
        static readonly object NullMarker = new object();

        public DerivedValueSource(IPivotDataSource source)
            : this(source.ReadData) {
        }

        public DerivedValueSource(Action<Action<IEnumerable, Func<object, string, object>>> readData) {
            this.readData = readData;
            this.derivedValues = new Dictionary<string, int>();
            this.derivedValueGettersFactory = new List<Func<Func<object, string, object>, Func<object, string, object>>>();
        }

        public DerivedValueSource Register(string fieldName, Func<Func<object, string, object>, Func<object, string, object>> getValueHandler) {
            // Each name maps to the index of its factory. For example, registering "a" then "b"
            // gives a→0 and b→1, so rows become arrays of length 3. Registering the same name
            // again points it at the new index, but the old factory keeps its slot.
            derivedValues[fieldName] = derivedValueGettersFactory.Count;
            derivedValueGettersFactory.Add(getValueHandler);
            return this;
        }

        public void ReadData(Action<IEnumerable, Func<object, string, object>> handler)
        {
            this.readData( (data, oGetValue) => {

                // Field getters are built once per ReadData call, not once per row.
                var valuesGettersPerRow = new Func<object,string,object>[derivedValueGettersFactory.Count];

                for (int i = 0; i < derivedValueGettersFactory.Count; i++) {
                    valuesGettersPerRow[i] = derivedValueGettersFactory[i](oGetValue);
                }

                handler(GetWrappedEnum(data), (o, name)=> {
                    int ix;
                    if (derivedValues.TryGetValue(name, out ix))
                    {
                        var pair = (object[])o;
                        // The offset of one skips slot 0, which holds the original row.
                        var value = pair[ix + 1];
                        // A null slot means the value is not computed yet. NullMarker means it was
                        // computed and came out null, so null results are cached too.
                        if (value != null)
                            return NullMarker != value ? value : null;
                        value = valuesGettersPerRow[ix].Invoke(pair[0], name);
                        pair[ix + 1] = value != null ? value : NullMarker;
                        return value;
                    }
                    return oGetValue(((object[])o)[0], name);
                });

            });
        }

        /// <summary>
        /// Wraps <see cref="IEnumerable"/> data passed by <see cref="ReadData"/>.
        /// </summary>
        protected IEnumerable GetWrappedEnum(IEnumerable data) {
            foreach (var o in data)
            {
                // The array length is read from the current registration count, so all fields must
                // be registered before reading starts.
                object[] item = new object[derivedValueGettersFactory.Count + 1];
                item[0] = o;
                yield return item;
            }
        }
    }
}
