/*
 * Builds a PivotDataState from source rows that each already hold aggregated values for one group,
 * instead of folding raw rows through aggregators. The source is read through a readData callback
 * that passes an enumerable and a getValue field accessor. Each row becomes one cell: its
 * dimension values are stored once in a shared key list, and its aggregator state comes from the
 * composer registered under the aggregator's name. Composers read one or more fields, whose names
 * may be format strings filled from the aggregator's Params, turn DBNull into null and convert
 * values to the expected types. Read creates pivot data through the factory and applies the state;
 * ReadState returns the state alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace NReco.PivotData.Input {

    /// <summary>
    /// Read input <see cref="IPivotDataSource"/> that contains aggregator values already aggregated by a group dimension (e.g. count)
    /// Mostly useful when input source has already grouped/aggregated values by a group dimension field, 
    /// but detailed distribution by the computed pivot dimensions is unknown (e.g. 100 requests, 
    /// 50 unique browsers, 30 unique locations, but login request statistics by browser-location is unknown)
    /// </summary>
    public class GroupedSourceReader {

        /// <summary>
        /// Turns one source row into the state object that a named aggregator expects; getValue
        /// reads a field of the row by name.
        /// </summary>
        public interface IAggregatorStateComposer
        {
            /// <summary>
            /// Key under which ReadPivotState finds this composer, so it must equal the Name of an
            /// aggregator in the pivot configuration.
            /// </summary>
            string AggregatorName { get; }

            object GetAggregatorState(AggregatorFactoryConfiguration aggrCfg, object row, Func<object, string, object> getValue);
        }

        /// <summary>
        /// Aggregator state composer that reads single aggregator parameter from source data
        /// </summary>
        public class SingleAggregatorStateComposer : IAggregatorStateComposer
        {
            public string AggregatorName { get; private set; }
            /// <summary>
            /// Field name used as a composite format string; placeholders such as {0} are filled
            /// from the aggregator's Params.
            /// </summary>
            readonly string param;
            /// <summary>
            /// Target type for the read value; typeof(object) leaves the value as read.
            /// </summary>
            readonly Type paramType;
            public SingleAggregatorStateComposer(string aggrName, string paramField, Type paramType)
            {
                this.AggregatorName = aggrName;
                this.param = paramField;
                this.paramType = paramType;
            }

            public object GetAggregatorState(AggregatorFactoryConfiguration aggrCfg, object row, Func<object, string, object> getValue)
            {
                // With Params {"price"} and param "sum_{0}" the field read is "sum_price"; null
                // Params become an empty argument list, so a name without placeholders is used as
                // is.
                var paramValueField = String.Format(param, aggrCfg.Params ?? emptyParamsArr);
                object paramVal = null;
                try
                {
                    // Any failure of the accessor is rethrown as ArgumentException carrying the
                    // aggregator name and the resolved field name.
                    paramVal = getValue(row, paramValueField);
                }
                catch (Exception ex)
                {
                    throw new ArgumentException( String.Format(Resources.LazyStringTable.GetString133(),AggregatorName, paramValueField, ex.Message), ex);
                }
                // Sources can return DBNull for missing values; mapping it to null keeps it out of
                // the conversion below, so such a field yields a null state.
                if (DBNull.Value.Equals(paramVal))
                {
                    paramVal = null;
                }
                if (paramVal != null && paramType!=typeof(object))
                {
                    try
                    {
                        // Conversion failures surface as InvalidCastException with the same
                        // context as read failures.
                        paramVal = ChangeType(paramVal, paramType);
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidCastException(String.Format(Resources.LazyStringTable.GetString133(), AggregatorName, paramValueField, ex.Message), ex);
                    }
                }
                return paramVal;
            }

        }

        /// <summary>
        /// Aggregator state composer that reads multiple aggregator parameters from source data
        /// Expects result state as array of type object[]
        /// </summary>
        public class ArrayAggregatorStateComposer : IAggregatorStateComposer
        {
            public string AggregatorName { get; private set; }

            /// <summary>
            /// Parallel arrays: paramTypes[i] is the target type of paramFields[i], and the loop
            /// indexes both up to paramFields.Length.
            /// </summary>
            readonly string[] paramFields;
            readonly Type[] paramTypes;

            public ArrayAggregatorStateComposer(string aggrName, string[] paramFields, Type[] paramTypes)
            {
                this.AggregatorName = aggrName;
                this.paramFields = paramFields;
                this.paramTypes = paramTypes;
            }

            public object GetAggregatorState(AggregatorFactoryConfiguration aggrCfg, object row, Func<object, string, object> getValue)
            {
                // Each slot is read, null-mapped and converted as in
                // SingleAggregatorStateComposer, so a missing field gives a null slot rather than
                // an error.
                var paramsArr = new object[paramFields.Length];
                for (int i = 0; i < paramsArr.Length; i++)
                {
                    var paramValueField = String.Format(paramFields[i], aggrCfg.Params ?? emptyParamsArr);
                    object paramVal = null;
                    try
                    {
                        paramVal = getValue(row, paramValueField);
                    }
                    catch(Exception ex)
                    {
                        throw new ArgumentException( String.Format(Resources.LazyStringTable.GetString133(), AggregatorName, paramValueField, ex.Message), ex);
                    }
                    if (DBNull.Value.Equals(paramVal))
                    {
                        paramVal = null;
                    }
                    if (paramVal != null && paramTypes[i] != typeof(object))
                    {
                        try
                        {
                            paramVal = ChangeType(paramVal, paramTypes[i]);
                        }
                        catch(Exception ex)
                        {
                            throw new InvalidCastException(String.Format(Resources.LazyStringTable.GetString133(), AggregatorName, paramValueField, ex.Message), ex);
                        }
                    }
                    paramsArr[i] = paramVal;
                }
                return paramsArr;
            }
        }

        /// <summary>
        /// Avg aggregator state composer that multiplies avg value by the count value 
        /// </summary>
        internal class DecimalAverageComposer : IAggregatorStateComposer
        {
            /// <summary>
            /// Expected to return an object[] with the row count at [0] and an average at [1].
            /// </summary>
            IAggregatorStateComposer genericComposer;
            internal DecimalAverageComposer(IAggregatorStateComposer genericComposer)
            {
                this.genericComposer = genericComposer;
            }

            public string AggregatorName
            {
                get { return genericComposer.AggregatorName; }
            }

            /// <summary>
            /// pivotState - array, [0] - rows count, [1] - avg value
            /// </summary>
            public object GetAggregatorState(AggregatorFactoryConfiguration aggrCfg, object row, Func<object, string, object> getValue)
            {
                var pivotState = genericComposer.GetAggregatorState(aggrCfg, row, getValue) as object[];
                if (pivotState[0] != null && pivotState[1] != null)
                {
                    // Turns the average back into a total: count 4 and average 2.5 give 10 at [1];
                    // if either slot is null the state passes through unchanged.
                    pivotState[1] = System.Convert.ToDecimal(pivotState[1]) * System.Convert.ToUInt32(pivotState[0]);
                }
                return pivotState;
            }
        }

        /// <summary>
        /// Similar as <see cref="DecimalAverageComposer"/> but state is a covariation value
        /// </summary>
        internal class DoubleWeightComposer : IAggregatorStateComposer
        {
            /// <summary>
            /// Expected to return an object[] with the row count at [0] and two averages at [1] and
            /// [2].
            /// </summary>
            IAggregatorStateComposer genericComposer;
            internal DoubleWeightComposer(IAggregatorStateComposer genericComposer)
            {
                this.genericComposer = genericComposer;
            }

            public string AggregatorName {
                get { return genericComposer.AggregatorName; }
            }

            /// <summary>
            /// pivotState - array, [0] - rows count aggregator, [1] - xAvg, [2] - yAvg
            /// </summary>
            public object GetAggregatorState(AggregatorFactoryConfiguration aggrCfg, object row, Func<object, string, object> getValue)
            {
                var pivotState = genericComposer.GetAggregatorState(aggrCfg, row, getValue) as object[];
                if (pivotState[0] != null && pivotState[2] != null)
                {
                    // The unboxing casts rely on the wrapped composer having converted [0] to uint
                    // and [2] to double. Only [2] is rescaled: n = 5 and yAvg = 1.2 give 6.0,
                    // while [1] stays as read.
                    uint n = (uint)pivotState[0];
                    double xAvg = System.Convert.ToDouble(pivotState[1]);
                    double yAvg = (double)pivotState[2];
                    pivotState[2] = yAvg * n;
                }
                return pivotState;
            }
        }

        /// <summary>
        /// Source callback: it receives a handler and must call it with the rows and a field
        /// accessor; ReadPivotState does all its collecting inside that handler.
        /// </summary>
        Action<Action<IEnumerable, Func<object, string, object>>> readData;
        /// <summary>
        /// Source field holding each group's row count; the registered composers read it, and
        /// multi-aggregator states append its raw value.
        /// </summary>
        string countDim;
        IList<IAggregatorStateComposer> aggregatorStateComposers;
        /// <summary>
        /// Shared empty argument list for formatting field names when an aggregator has no Params.
        /// </summary>
        static readonly object[] emptyParamsArr = new object[0];

        /// <summary>
        /// Can be extended after construction; when ReadPivotState builds its lookup, a later
        /// composer with the same AggregatorName replaces an earlier one.
        /// </summary>
        public IList<IAggregatorStateComposer> AggregatorStateComposers
        {
            get { return aggregatorStateComposers; }
            private set { aggregatorStateComposers = value; }
        }

        /// <summary>
        /// Uses the source's ReadData as the callback, so nothing is read until ReadState or Read
        /// runs.
        /// </summary>
        public GroupedSourceReader(IPivotDataSource source, string countDim) :
            this(source.ReadData, countDim) {

        }

        public GroupedSourceReader(Action<Action<IEnumerable, Func<object, string, object>>> readData, string countDim) {
            this.readData = readData;
            this.countDim = countDim;
            AggregatorStateComposers = new List<IAggregatorStateComposer>();
            // countDim is assigned first because the registered composers take it as a field name.
            // This virtual call runs from the constructor, so an override runs before a derived
            // class's constructor body.
            RegisterKnownAggregators();
        }

        /// <summary>
        /// Most composers pair countDim with one or two value fields, each with a fixed target
        /// type; object skips conversion and object[] only checks the element type in ChangeType.
        /// </summary>
        protected virtual void RegisterKnownAggregators()
        {
            AggregatorStateComposers.Add(new SingleAggregatorStateComposer(Resources.LazyStringTable.GetString12(), countDim, typeof(uint)));
            AggregatorStateComposers.Add(new ArrayAggregatorStateComposer(Resources.LazyStringTable.GetString13(), new[] { countDim, Resources.LazyStringTable.GetString54() }, new[] { typeof(uint), typeof(decimal) }));
            AggregatorStateComposers.Add(new DecimalAverageComposer(new ArrayAggregatorStateComposer(Resources.LazyStringTable.GetString16(), new[] { countDim, Resources.LazyStringTable.GetString55() }, new[] { typeof(uint), typeof(decimal) })));
            AggregatorStateComposers.Add(new ArrayAggregatorStateComposer(Resources.LazyStringTable.GetString14(), new[] { countDim, Resources.LazyStringTable.GetString56() }, new[] { typeof(uint), typeof(object) }));
            AggregatorStateComposers.Add(new ArrayAggregatorStateComposer(Resources.LazyStringTable.GetString15(), new[] { countDim, Resources.LazyStringTable.GetString57() }, new[] { typeof(uint), typeof(object) }));
            AggregatorStateComposers.Add(new ArrayAggregatorStateComposer(Resources.LazyStringTable.GetString17(), new[] { countDim, Resources.LazyStringTable.GetString58() }, new[] { typeof(uint), typeof(object[]) }));
            AggregatorStateComposers.Add(new SingleAggregatorStateComposer(Resources.LazyStringTable.GetString19(), Resources.LazyStringTable.GetString59(), typeof(object[])));
            AggregatorStateComposers.Add(new ArrayAggregatorStateComposer(Resources.LazyStringTable.GetString18(), new[] { countDim, Resources.LazyStringTable.GetString60() }, new[] { typeof(uint), typeof(object[]) }));
            AggregatorStateComposers.Add(new ArrayAggregatorStateComposer(Resources.LazyStringTable.GetString18(), new[] { countDim, Resources.LazyStringTable.GetString60() }, new[] { typeof(uint), typeof(object[]) }));
            AggregatorStateComposers.Add(new DoubleWeightComposer(new ArrayAggregatorStateComposer(Resources.LazyStringTable.GetString20(), new[] { countDim, Resources.LazyStringTable.GetString55(), Resources.LazyStringTable.GetString61() }, new[] { typeof(uint), typeof(double), typeof(double) })));
        }

        /// <summary>
        /// Collects in one pass: keys holds each distinct dimension value once, keysMap maps it to
        /// its index, cells holds each row's key indexes, and values holds that row's state at the
        /// same position.
        /// </summary>
        PivotDataState ReadPivotState(Action<Action<IEnumerable, Func<object, string, object>>> readData, PivotDataConfiguration pvtConfig)
        {
            var keys = new List<object>();
            var keysMap = new Dictionary<object, uint>();
            var cells = new List<uint[]>();
            var values = new List<object>();

            var dims = pvtConfig.Dimensions;

            // Built on each call, so composers added after construction are used.
            var aggrComposersByName = new Dictionary<string, IAggregatorStateComposer>();
            foreach (var aggrSc in AggregatorStateComposers) {
                aggrComposersByName[aggrSc.AggregatorName] = aggrSc;
            }

            // Lookups happen only while rows are processed, so an unknown aggregator name throws
            // NotSupportedException on the first row, while an empty source yields an empty state.
            Func<string, IAggregatorStateComposer> getAggrComposer = (aggrName) => {
                IAggregatorStateComposer aggrComposer = null;
                if (!aggrComposersByName.TryGetValue(aggrName, out aggrComposer))
                {
                    throw new NotSupportedException(String.Format(Resources.LazyStringTable.GetString120(), aggrName));
                }
                return aggrComposer;
            };

            readData( (data, getValue) => {

                uint keyIdx;
                foreach (var o in data)
                {
                    var cell = new uint[dims.Length];
                    for (int i = 0; i < dims.Length; i++)
                    {
                        // Null becomes DBNull.Value because a Dictionary key cannot be null. All
                        // dimensions share one key table, so equal values in different dimensions
                        // get the same index.
                        var val = getValue(o, dims[i]) ?? DBNull.Value;
                        if (!keysMap.TryGetValue(val, out keyIdx))
                        {
                            // The index is the value's position in keys: rows ("A","x") then
                            // ("B","x") give cells [0,1] and [2,1].
                            keyIdx = (uint)keys.Count;
                            keys.Add(val);
                            keysMap[val] = keyIdx;
                        }
                        cell[i] = keyIdx;
                    }
                    cells.Add(cell);

                    // A single aggregator's state is stored directly; several aggregators get an
                    // array with one slot per aggregator plus a last slot for the countDim value.
                    if (pvtConfig.Aggregators.Length == 1)
                    {
                        values.Add(getAggrComposer(pvtConfig.Aggregators[0].Name).GetAggregatorState(pvtConfig.Aggregators[0], o, getValue));
                    } else
                    {
                        var compositeState = new object[pvtConfig.Aggregators.Length + 1];
                        for (int j = 0; j < pvtConfig.Aggregators.Length; j++)
                        {
                            var aggrCfg = pvtConfig.Aggregators[j];
                            compositeState[j] = getAggrComposer(aggrCfg.Name).GetAggregatorState(aggrCfg, o, getValue);
                        }
                        // This slot holds the count exactly as read, without DBNull mapping or
                        // type conversion.
                        compositeState[pvtConfig.Aggregators.Length] = getValue(o, countDim);
                        values.Add(compositeState);
                    }
                }

            });

            // The row count is checked only after the whole source has been read.
            if (!License.Validator.IsValid() && cells.Count > 100000)
                throw new System.Exception(Resources.LazyStringTable.GetString5());

            return new PivotDataState((uint)dims.Length, keys.ToArray(), cells.ToArray(), values.ToArray());

        }

        public virtual PivotDataState ReadState(PivotDataConfiguration pvtConfig) {
            return ReadPivotState(readData, pvtConfig);            
        }

        /// <summary>
        /// Each call runs the source read again through readData.
        /// </summary>
        public virtual IPivotData Read(PivotDataConfiguration pvtConfig, PivotDataFactory pvtDataFactory) {
            var pivotData = pvtDataFactory.Create(pvtConfig);
            var pivotState = ReadPivotState(readData, pvtConfig);
            pivotData.SetState(pivotState);
            return pivotData;
        }

        /// <summary>
        /// Non-array targets go through Convert.ChangeType. An array target only checks that the
        /// value is an array with an assignable element type and returns it unchanged: a string[]
        /// passes for object[] and stays a string[].
        /// </summary>
        private static object ChangeType(object paramVal, Type paramType)
        {
            if (paramVal == null || !paramType.IsArray)
                return Convert.ChangeType(paramVal, paramType);
            var paramValType = paramVal.GetType();
            if (!paramValType.IsArray || !paramType.GetElementType().IsAssignableFrom(paramValType.GetElementType()))
            {
                throw new InvalidCastException(string.Format(Resources.LazyStringTable.GetString62(), paramValType, paramType));
            }
            return paramVal;
        }
        
    }
}
