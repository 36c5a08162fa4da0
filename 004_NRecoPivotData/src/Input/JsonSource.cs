/*
 * Streams a JSON array as rows for pivot reading, where each item of the top-level array is either
 * an array of values or an object of named values and becomes a JsonRow. ReadData wraps the
 * TextReader in a JsonTextReader, hands the lazy row enumeration and GetValue to the handler, and
 * disposes the reader when the handler returns, so rows must be consumed inside the handler.
 * Headers name the positions of array values; object properties not in the headers are appended to
 * the same name-to-index map, which all rows of one read share. Comment tokens are skipped and
 * nested values inside a row are rejected.
 */
using Newtonsoft.Json;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace NReco.PivotData.Input {
    /// <summary>
    /// Implements <see cref="IPivotDataSource"/> for JSON array content (based on Newtonsoft.Json library)
    /// </summary>
    public class JsonSource : IPivotDataSource {

        TextReader jsonRdr;
        string[] headers;
        /// <summary>
        /// Maximum rows to yield; a negative value, such as the constructor's -1, means no limit,
        /// and 0 yields no rows.
        /// </summary>
        int rowsLimit;

        public string[] Headers
        {
            get { return headers; }
            set { headers = value; }
        }

        public int RowsLimit
        {
            get { return rowsLimit; }
            set { rowsLimit = value; }
        }

        public JsonSource(TextReader jsonRdr) {
            this.jsonRdr = jsonRdr;
            RowsLimit = -1;
        }

        /// <summary>
        /// Advances past comment tokens; returns false at end of input.
        /// </summary>
        bool MoveToNextToken(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType != JsonToken.Comment)
                    return true;
            }
            return false;
        }

        protected IEnumerable GetJsonReaderEnum(JsonTextReader jsonReader)
        {
            var rowLimit = RowsLimit >= 0 ? RowsLimit : Int32.MaxValue;
            int rowIx = 0;
            // headers mapping
            var headerFields = new Dictionary<string, int>();
            // This one map is passed to every row and grows as unknown object properties appear.
            if (Headers != null) {
                for (int i = 0; i < Headers.Length; i++) {
                    headerFields[Headers[i]] = i;
                }
            }
            // Empty input yields no rows; a first token other than the start of an array throws.
            if (!MoveToNextToken(jsonReader))
                yield break;
            if (jsonReader.TokenType != JsonToken.StartArray)
                throw new JsonException( Resources.LazyStringTable.GetString122());
            // Scalar items, or anything else besides a nested array or object, throw; the closing
            // bracket of the top-level array ends the enumeration.
            while (rowIx < rowLimit && MoveToNextToken(jsonReader))
            {
                JsonRow dataRow = null;
                switch (jsonReader.TokenType)
                {
                    case JsonToken.StartArray:
                        dataRow = new JsonRow(headerFields);
                        ReadArray(jsonReader, dataRow);
                        break;
                    case JsonToken.StartObject:
                        dataRow = new JsonRow(headerFields);
                        ReadObject(jsonReader, dataRow);
                        break;
                    case JsonToken.EndArray:
                        yield break;
                    default:
                        throw new JsonException( Resources.LazyStringTable.GetString122());
                }
                if (dataRow == null)
                    continue;
                yield return dataRow;
                if ( ++rowIx>=rowLimit)
                    break;
            }
        }

        void ReadArray(JsonTextReader jsonReader, JsonRow dataRow)
        {
            // Array rows need Headers to give their positions names; without any, a row would have
            // no readable field.
            if (dataRow.columnIndexes.Count == 0)
                throw new JsonException( Resources.LazyStringTable.GetString121());
            int index = 0;
            // Entered on the opening bracket, so it steps to the first value; an empty array then
            // returns at its closing bracket.
            if (jsonReader.TokenType == JsonToken.StartArray && !MoveToNextToken(jsonReader))
                return; // cannot read next object
            do
            {
                switch (jsonReader.TokenType)
                {
                    case JsonToken.EndArray:
                        return;
                    case JsonToken.String:
                    case JsonToken.Date:
                    case JsonToken.Float:
                    case JsonToken.Integer:
                    case JsonToken.Null:
                    case JsonToken.Undefined:
                    case JsonToken.Boolean:
                        // Positions past the row's storage are dropped by SetValueAt; storage has
                        // max(header count, 2) slots.
                        dataRow.SetValueAt(index++, jsonReader.Value);
                        break;
                    default:
                        throw new JsonException( Resources.LazyStringTable.GetString122());
                        
                }
            } while (MoveToNextToken(jsonReader));
        }

        void ReadObject(JsonTextReader jsonReader, JsonRow dataRow)
        {
            string name = null;
            while (MoveToNextToken(jsonReader)) {
                switch (jsonReader.TokenType)
                {
                    case JsonToken.PropertyName:
                        // The name is kept until its value token arrives and then cleared.
                        name = Convert.ToString(jsonReader.Value);
                        break;
                    case JsonToken.EndObject:
                        return;
                    case JsonToken.String:
                    case JsonToken.Date:
                    case JsonToken.Float:
                    case JsonToken.Integer:
                    case JsonToken.Null:
                    case JsonToken.Undefined:
                    case JsonToken.Boolean:
                        // A value without a preceding property name throws, as do nested objects
                        // or arrays (default branch).
                        if (name == null)
                            throw new JsonException( Resources.LazyStringTable.GetString122());
                        dataRow[name] = jsonReader.Value;
                        name = null;
                        break;
                    default:
                        throw new JsonException( Resources.LazyStringTable.GetString122());
                }
            }
        }

        public void ReadData(Action<IEnumerable, Func<object, string, object>> handler) {
            using (var reader = jsonRdr) {
                var jsonReader = new JsonTextReader(reader);
                handler(GetJsonReaderEnum(jsonReader), GetValue);
            }
        }

        /// <summary>
        /// Expects rows produced by GetJsonReaderEnum; unknown field names return null.
        /// </summary>
        protected object GetValue(object o, string f) {
            return (o as JsonRow)[f];
        }

        /// <summary>
        /// Holds all field values of a single IPivotDataSource data row
        /// </summary>
        internal class JsonRow
        {
            /// <summary>
            /// Shared across all rows of one read, so a property first seen in a later row has no
            /// value in earlier rows and reads as null there.
            /// </summary>
            internal IDictionary<string, int> columnIndexes;
            object[] values;
            internal JsonRow(IDictionary<string, int> headers)
            {
                columnIndexes = headers;
                // At least two slots even without headers, so a small object needs no resize at
                // first.
                values = new object[Math.Max(headers.Count,2)];
            }

            internal void SetValueAt(int ix, object value)
            {
                // Writes past the current storage are ignored rather than growing it.
                if (ix < values.Length)
                    values[ix] = value;
            }

            /// <summary>
            /// Return value by header name
            /// </summary>
            internal object this[string header]
            {
                get
                {
                    int ix = -1;
                    if (columnIndexes.TryGetValue(header, out ix))
                    {
                        // A column added after this row was sized lies past its storage and reads
                        // as null.
                        if (ix < values.Length)
                            return values[ix];
                    }
                    return null;
                }
                set
                {
                    int ix=-1;
                    if (!columnIndexes.TryGetValue(header, out ix))
                    {
                        // New names take the next free index in the shared map.
                        ix = columnIndexes.Count;
                        columnIndexes[header] = ix;
                    }
                    if (ix >= values.Length)
                    {
                        // Grows to the larger of double the size and ix+1: with 2 slots and ix 5
                        // the new size is 6.
                        Array.Resize<object>(ref values, Math.Max(values.Length * 2, ix+1));
                    }
                    values[ix] = value;
                }
            }
        }
        
    }

}
