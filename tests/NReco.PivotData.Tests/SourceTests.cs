/*
 * Covers the input side: JSON rows as objects or header-mapped arrays, pre-aggregated rows whose
 * count and per-aggregator columns are merged back into cube values, computed fields layered over
 * another source, and cubes rebuilt from or serialized as a PivotDataState snapshot.
 */
using System;
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using NReco.PivotData;
using NReco.PivotData.Input;
using Xunit;

namespace NReco.PivotData.Tests {
	public class SourceTests {

		static PivotDataConfiguration Config(params AggregatorFactoryConfiguration[] aggregators) {
			return new PivotDataConfiguration { Dimensions = new[] { "os" }, Aggregators = aggregators };
		}

		[Fact]
		public void JsonSourceReadsObjectsAndArrays() {
			var objects = new JsonSource(new StringReader("[{\"os\":\"MAC\",\"score\":2},{\"os\":\"MAC\",\"score\":3.5}]"));
			var pvtData = new SourceReader(objects, Config(new AggregatorFactoryConfiguration("Sum", new object[] { "score" }))).Read();
			Assert.Equal(5.5M, pvtData["MAC"].Value);
			// Array rows carry no names, so Headers maps positions to fields; without it, or with
			// a top-level object instead of an array, reading throws JsonException.
			var arrays = new JsonSource(new StringReader("[[\"LINUX\"],[\"MAC\"],[\"LINUX\"]]")) { Headers = new[] { "os" } };
			Assert.Equal(2u, new SourceReader(arrays, Config(new AggregatorFactoryConfiguration("Count", null))).Read()["LINUX"].Value);
			Assert.Throws<JsonException>(() => new SourceReader(new JsonSource(new StringReader("[[\"MAC\"]]")), Config(new AggregatorFactoryConfiguration("Count", null))).Read());
			Assert.Throws<JsonException>(() => new SourceReader(new JsonSource(new StringReader("{\"os\":1}")), Config(new AggregatorFactoryConfiguration("Count", null))).Read());
		}

		/// <summary>
		/// Rows are already grouped: cnt holds each group's row count and score_sum, score_average
		/// and score_variance hold per-group results; MAC is split over two rows.
		/// </summary>
		static void GroupedRows(Action<IEnumerable, Func<object, string, object>> handler) {
			var rows = new[] {
				new Hashtable { { "os", "MAC" }, { "cnt", 2 }, { "score_sum", 5 }, { "score_average", 2.5 }, { "score_variance", 0.25 } },
				new Hashtable { { "os", "MAC" }, { "cnt", 1 }, { "score_sum", 4 }, { "score_average", 4 } },
				new Hashtable { { "os", "LINUX" }, { "cnt", 3 }, { "score_sum", 9 }, { "score_average", 3 } }
			};
			handler(rows, (row, field) => ((Hashtable)row)[field]);
		}

		[Fact]
		public void GroupedSourceReadsAggregatedRows() {
			var reader = new GroupedSourceReader(GroupedRows, "cnt");
			var cfg = Config(new AggregatorFactoryConfiguration("Count", null), new AggregatorFactoryConfiguration("Sum", new object[] { "score" }),
				new AggregatorFactoryConfiguration("Average", new object[] { "score" }));
			var pvtData = reader.Read(cfg, new PivotDataFactory());
			// MAC merges to count 2 + 1 = 3 and sum 5 + 4 = 9, and the average is weighted by
			// count: (2.5·2 + 4·1) / 3 = 3.
			Assert.Equal(new object[] { 3u, 9M, 3M }, (object[])pvtData["MAC"].Value);
			Assert.Equal(new object[] { 6u, 18M, 3M }, (object[])pvtData[Key.Empty].Value);
			var variance = reader.Read(Config(new AggregatorFactoryConfiguration("Variance", new object[] { "score", "Variance" })), new PivotDataFactory());
			// Pooled over MAC with mean 3: (2·(0.25 + 0.5²) + 1·(0 + 1²)) / 3 = 2/3, the second
			// row's missing variance counting as 0.
			Assert.Equal(2.0 / 3, (double)variance["MAC"].Value, 6);
			var ex = Assert.Throws<NotSupportedException>(() => reader.Read(Config(new AggregatorFactoryConfiguration("Mode", new object[] { "score" })), new PivotDataFactory()));
			Assert.Equal("Aggregator Mode is not supported by grouped source.", ex.Message);
		}

		[Fact]
		public void DerivedValueSourceAddsFields() {
			// The registered factory receives the wrapped source's getter and returns one for
			// "big": cnt 2 and 3 give yes, summing to 5, and cnt 1 gives no.
			var derived = new DerivedValueSource(GroupedRows).Register("big", getValue => (row, field) => Convert.ToInt32(getValue(row, "cnt")) > 1 ? "yes" : "no");
			var pvtData = new PivotData(new[] { "big" }, new SumAggregatorFactory("cnt"));
			pvtData.ProcessData(derived);
			Assert.Equal(5M, pvtData["yes"].Value);
			Assert.Equal(1M, pvtData["no"].Value);
		}

		[Fact]
		public void FixedPivotDataAnswersFromState() {
			var source = PivotDataTests.CountByGroupAndOs();
			var state = new PivotDataState(source);
			var fixedData = new FixedPivotData(source.Dimensions, source.AggregatorFactory, state);
			Assert.Equal(2u, fixedData["Sales", "WINDOWS"].Value);
			Assert.Equal(3u, fixedData[Key.Empty, "WINDOWS"].Value);
			// Unlike an unknown key, a known but absent combination returns an empty aggregator;
			// Count 4 is the number of stored group-os pairs.
			Assert.Equal(0u, fixedData["Dev", "MAC"].Count);
			Assert.Equal(4, fixedData.Count);
			var ex = Assert.Throws<ArgumentException>(() => fixedData["Ops", "MAC"]);
			Assert.Equal("Unknown key of dimension 'group': Ops", ex.Message);
			var merged = new PivotData(new[] { "group", "os" }, new CountAggregatorFactory());
			// Two value entries share one key, and the expected grand total 5 = 2 + 3 shows both
			// are counted.
			merged.SetState(new PivotDataState(2, state.KeyValues, new[] { state.ValueKeys[0], state.ValueKeys[0] }, new object[] { 2u, 3u }));
			Assert.Equal(5u, merged[Key.Empty, Key.Empty].Value);
			var output = new MemoryStream();
			new PivotDataState(new PivotData(new[] { "id" }, new CountAggregatorFactory(), new[] { new { id = Guid.Empty } })).Serialize(output);
			// The serialized snapshot holds the Guid key in its text form.
			Assert.Contains(Guid.Empty.ToString(), System.Text.Encoding.UTF8.GetString(output.ToArray()));
		}
	}
}
