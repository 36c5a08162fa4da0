using System;
using System.Collections.Generic;
using System.Globalization;
using ElriLin;
using Newtonsoft.Json.Linq;

namespace DraberiaExcelAddin
{
    /// <summary>
    /// What the report service needs of the add-in's ExcelHelper, which it hands on to: the type of a value of
    /// the cloud's JSON, dates as the add-in writes them, durations as the user reads them, and the query's UTC time.
    /// </summary>
    public class ExcelHelperService
    {
        private readonly ExcelHelper helper = new ExcelHelper();

        // "Object" for a nested object (its keys become columns), else the type of the column
        public string GetDataType(KeyValuePair<string, object> item)
        {
            if (item.Value is JObject) return "Object";
            if (item.Value is long || item.Value is int) return "Integer";
            if (item.Value is double) return "Double";
            if (item.Value is bool) return "Boolean";
            if (item.Value is DateTime) return "DateTime";
            return "String";
        }

        public string ParseDateTime(string dt)
        {
            return helper.ParseDateTime(dt);
        }

        public string ParseDateTimeWebDetection(string dt)
        {
            return helper.ParseDateTimeWebDetection(dt);
        }

        public string ToReadableStringUpToSec(TimeSpan span)
        {
            return helper.ToReadableString(new TimeSpan(span.Days, span.Hours, span.Minutes, span.Seconds));
        }

        public string ToUniversal(DateTime date)
        {
            return (Globals.UTC ? date : date.ToUniversalTime()).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        }
    }
}
