using System.IO;

namespace NReco.PivotData.Output {
	/// <summary>
	/// Writes CSV records; a value with the delimiter, a quote or a line break is quoted.
	/// </summary>
	internal class CsvWriter {
		TextWriter writer;
		string delimiter;
		bool firstInRecord = true;

		internal CsvWriter(TextWriter writer, string delimiter) {
			this.writer = writer;
			this.delimiter = delimiter;
		}

		internal void WriteValue(string value) {
			if (!firstInRecord)
				writer.Write(delimiter);
			firstInRecord = false;
			value = value ?? string.Empty;
			if (value.Contains(delimiter) || value.IndexOfAny(new[] { '"', '\r', '\n' }) >= 0)
				value = "\"" + value.Replace("\"", "\"\"") + "\"";
			writer.Write(value);
		}

		internal void NextRecord() {
			writer.WriteLine();
			firstInRecord = true;
		}
	}
}
