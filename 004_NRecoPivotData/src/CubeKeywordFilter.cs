/*
 * Turns a free-text keyword query into terms and uses them to filter pivot data entries. A term
 * can carry a hint name and comparison operator, an exclusion flag, leading or trailing '*'
 * wildcards, and further terms joined with '+' that must also match. ParseFilter parses the terms
 * and, when pivot data is given, binds each one to an aggregator or a dimension by label or by how
 * many dimension values it matches. CreateFilter turns the bound terms into a row predicate, which
 * Filter runs through a SliceQuery; Parse returns the parsed terms without binding them. When the
 * query yields a single term that binds to no dimension, both entry points retry with the query
 * split on whitespace as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using NReco.PivotData;

namespace NReco.PivotData {
	public class CubeKeywordFilter {
		/// <summary>
		/// Separate whole keywords in the query; keywordsSeparators adds space and tab for the
		/// single-term retry, and hintSeparators mark where a hint name ends and its operator
		/// begins.
		/// </summary>
		private static readonly char[] listSeparators = {',', ';'};
		private static readonly char[] keywordsSeparators = {' ', '\t', ',', ';'};
		private static readonly char[] hintSeparators = {':', '>', '<', '='};
		private string keywordQuery;
		private const string NullString = "-";
		private const char AndSeparator = '+';
		private const char StringSeparator = '"';
		private const char WildCardPrefix = '*';


		public string KeywordQuery {
			get { return keywordQuery; }
			private set { keywordQuery = value; }
		}

		public CubeKeywordFilter(string keywordQuery) {
			this.KeywordQuery = keywordQuery;
		}

		/// <summary>
		/// Maps a dimension index and name to the label that hints are compared with; when null,
		/// the dimension name is used unchanged. ResolveAggregatorLabel does the same for
		/// aggregator factories and falls back to the factory's ToString.
		/// </summary>
		public Func<int, string, string> ResolveDimensionLabel { get; set; }
		public Func<int, IAggregatorFactory, string> ResolveAggregatorLabel { get; set; }
		
		string defaultDimensionLabelResolver(int dim, string str) {
			return str;
		}
		
		string defaultAggregatorLabelResolver(int aggrIndex, IAggregatorFactory aggrFactory) {
			return aggrFactory.ToString();
		}

		/// <summary>
		/// Returns the position of the first separator outside double quotes, or -1. A quote
		/// toggles the quoted state, so in a:"b:c" only the first ':' counts.
		/// </summary>
		static int IndexOf(string str, params char[] separators) {
			bool inQuote = false;
			for (int i = 0; i < str.Length; i++) {
				var ch = str[i];
				if (!inQuote && Array.IndexOf(separators, ch) >= 0) {
					return i;
				}
				if (ch == StringSeparator) {
					inQuote = !inQuote;
				}
			}
			return -1;
		}

		/// <summary>
		/// Strips one pair of surrounding double quotes; a lone quote character is returned as is
		/// because the length must exceed one.
		/// </summary>
		static string Unescape(string s) {
			if (s.Length>1 && s[0] == StringSeparator && s[s.Length - 1] == StringSeparator) {
				return s.Substring(1, s.Length - 2);
			}
			return s;
		}

		/// <summary>
		/// Splits on separators outside double quotes and keeps the quotes inside each piece for
		/// later Unescape. Consecutive separators produce no piece, and each piece is trimmed, so a
		/// piece of only spaces becomes an empty string. For a,"b,c" split on ',' the result is a
		/// and "b,c".
		/// </summary>
		string[] SplitString(char[] separators, string sepStr) {
			// code based on IndexOf, but with additional data parsing
			List<string> strings = new List<string>();
			var buf = new System.Text.StringBuilder();
			bool inQuote = false;
			for (int i = 0; i < sepStr.Length; i++) {
				var ch = sepStr[i];
				if (!inQuote && Array.IndexOf(separators, ch) >= 0) {
					if (buf.Length > 0)
						strings.Add(buf.ToString().Trim());
					buf.Clear();
				}
				else if (ch == StringSeparator) {
					inQuote = !inQuote;
					buf.Append(ch);
				}
				else {
					buf.Append(ch);
				}
			}
			if (buf.Length > 0)
				strings.Add(buf.ToString().Trim());
			return strings.ToArray();
		}

		internal class KeywordTerm : IKeywordParseResult {
			public string Text;

			string IKeywordParseResult.Keyword { get { return Text; } }

			/// <summary>
			/// Both indices stay -1 until ParseFilter binds the term; MatchFilter and CreateFilter
			/// use them to pick the row value the term is tested against.
			/// </summary>
			public int DimensionIndex = -1;
			public int AggregatorIndex = -1;

			bool IKeywordParseResult.Exclude { get { return IsExcluded; } }
			public bool IsExcluded;

			bool IKeywordParseResult.StartLike { get { return StartsWithWildcard; } }
			public bool StartsWithWildcard;
			
			bool IKeywordParseResult.EndLike { get { return EndsWithWildcard; } }
			public bool EndsWithWildcard;

			string IKeywordParseResult.Hint { get { return HintName; } }
			public string HintName;

			HintConditionType IKeywordParseResult.HintCondition { get { return HintOperator; } }
			public HintConditionType HintOperator;

			public bool IsDimensionMatch;
			public KeywordTerm[] AndTerms;
			System.Collections.Generic.IEnumerable<IKeywordParseResult> IKeywordParseResult.AndKeywords { get { return AndTerms; } }

			public override string ToString() {
				var res = string.Format(Resources.LazyStringTable.GetString124(), 
					Text, DimensionIndex, AggregatorIndex, IsExcluded, HintName, HintOperator.ToString(), StartsWithWildcard, EndsWithWildcard, IsDimensionMatch);
				if (AndTerms != null) {
					foreach (var f in AndTerms) {
						res += Resources.LazyStringTable.GetString125() + f.ToString();
					}
				}
				return res;
			}

			/// <summary>
			/// The prefix comes from the string table; it only ever sets IsExcluded and never
			/// clears it.
			/// </summary>
			void parseExclude() {
				if (Text.StartsWith(Resources.LazyStringTable.GetString84())) {
					IsExcluded = true;
					Text = Text.Substring(Resources.LazyStringTable.GetString84().Length);
				}
			}

			/// <summary>
			/// Parses hint, operator, exclusion and wildcards from one keyword in place.
			/// "Amount&gt;=100" gives HintName Amount, GreaterThanOrEqual and Text 100; a keyword
			/// with no hint keeps the default Compare operator, which later means text matching.
			/// </summary>
			internal void ParseText(string keyword) {
				this.Text = keyword;
				parseExclude();

				var posHint = IndexOf(Text, hintSeparators);

				if (posHint >= 0) {
					HintName = Unescape(Text.Substring(0, posHint).Trim());
					var skipHintChars = 1;
					// Only the first unquoted hint character is read, so in "a:b=c" the operator
					// is ':' and Text becomes "b=c".
					switch (Text[posHint]) {
						case ':': this.HintOperator = HintConditionType.Compare; break;
						case '=': this.HintOperator = HintConditionType.Equal; break;
						case '<':
							// try '<=' and '<>' too
							var twoCharsForHint = (posHint + 1) < Text.Length;
							if (twoCharsForHint && Text[posHint + 1] == '=') {
								this.HintOperator = HintConditionType.LessThanOrEqual;
								skipHintChars++;
							} else if (twoCharsForHint && Text[posHint + 1] == '>') {
								// '<>' is read as not-equal by inverting exclusion, so a term that
								// was already excluded flips back to a plain equality.
								this.HintOperator = HintConditionType.Equal;
								this.IsExcluded = !this.IsExcluded;
								skipHintChars++;
							}
							else {
								this.HintOperator = HintConditionType.LessThan;
							}
							break;
						case '>':
							if ((posHint + 1) < Text.Length && Text[posHint + 1] == '=') {
								this.HintOperator = HintConditionType.GreaterThanOrEqual;
								skipHintChars++;
							}
							else {
								this.HintOperator = HintConditionType.GreaterThan;
							}
							break;
					}
					Text = Text.Substring(posHint + skipHintChars);
					// Checked again so the exclusion prefix may also follow the operator, as in a
					// hint with its value prefixed.
					parseExclude();
				} else {
					HintName = null;
				}

				// Wildcards are stripped before quotes are removed, so a '*' inside quotes stays
				// part of the literal text.
				StartsWithWildcard = Text.Length>0 && Text[0] == WildCardPrefix;
				if (StartsWithWildcard) {
					Text = Text.Substring(1);
				}
				EndsWithWildcard = Text.Length > 0 && Text[Text.Length-1] == WildCardPrefix;
				if (EndsWithWildcard) {
					Text = Text.Substring(0, Text.Length-1);
				}
				Text = Unescape(Text);
			}


			/// <summary>
			/// Compares the term's text with a value under the hint operator. The text's decimal
			/// parse is cached on first call, so Text must not change afterwards. When it parses,
			/// the value is converted to decimal and a failed conversion returns false before
			/// exclusion is applied; otherwise both sides are compared as strings.
			/// </summary>
			internal bool MatchesNumeric(object val) {
				if (!numberHint.HasValue) {
					numberHint = decimal.TryParse(Text, out this.numberValueHint);
				}
				var compareToHint = (numberHint.Value ? (object)this.numberValueHint : Text) as IComparable;
				if (compareToHint == null)
					return false;

				object cmpValue;
				if (numberHint.Value) {
					var valNum = ConvertHelper.ConvertToDecimal(val, decimal.MinValue);
					if (valNum == decimal.MinValue)
						return false;
					cmpValue = valNum;
				}
				else {
					cmpValue = Convert.ToString(val);
				}
				// The comparison is hint against value, so the operators read reversed: for ">10"
				// and value 15, 10 compared with 15 is negative, and GreaterThan accepts a
				// negative result.
				var comparison = compareToHint.CompareTo(cmpValue);
				bool result;
				switch (HintOperator) {
					case HintConditionType.Equal:
						result = comparison == 0;
						break;
					case HintConditionType.GreaterThan:
						result = comparison < 0;
						break;
					case HintConditionType.GreaterThanOrEqual:
						result = comparison <= 0;
						break;
					case HintConditionType.LessThan:
						result = comparison > 0;
						break;
					case HintConditionType.LessThanOrEqual:
						result = comparison >= 0;
						break;
					default:
						// Compare is not handled here; MatchesValue sends Compare terms to
						// MatchesText, and ParseFilter binds only non-Compare terms to
						// aggregators.
						throw new InvalidOperationException();
				}
				if (IsExcluded) {
					result = !result;
				}
				return result;
			}

			internal bool MatchesValue(object val) {
				var val_str = val as String;
				if (val_str == null)
					val_str = Convert.ToString(val);
				// The value is trimmed unless the term text itself starts or ends with whitespace,
				// which only a quoted keyword can keep, so outer spaces count only when written in
				// quotes.
				if (!HasOuterWhitespace() ) {
					val_str = val_str.Trim();
				}
				if (HintOperator == HintConditionType.Compare) {
					var matches = MatchesText(val_str);
					if (IsExcluded) {
						matches = !matches;
					}
					return matches;
				}
				// Exclusion for operator terms is applied inside MatchesNumeric, so it is not
				// inverted a second time here.
				return MatchesNumeric(val_str);
			}

			/// <summary>
			/// Case-insensitive text match. Empty text matches only an empty value, and equal
			/// length after a hit means an exact match. For a term not bound by exact match, "*ber"
			/// accepts only a value ending in the text (Uber, not Berlin), "ber*" only a value
			/// starting with it, and both or neither wildcard accept any substring. A term bound
			/// with IsDimensionMatch accepts only exact matches.
			/// </summary>
			internal bool MatchesText(string str) {
				if (Text.Length == 0) {
					return str.Length == 0;
				}
				var matchK = str.IndexOf(Text, StringComparison.OrdinalIgnoreCase);
				if (matchK < 0)
					return false;
				// exact match
				if (str.Length == Text.Length)
					return true;
				if (!IsDimensionMatch) {
					// keyword should not "cut" value string (unless starts with * - like "contains" match)
					if (StartsWithWildcard && !EndsWithWildcard && str.Length - matchK != Text.Length)
						return false;
					if (!StartsWithWildcard && EndsWithWildcard && matchK > 0)
						return false;
					return true;
				}
				return false;
			}

			/// <summary>
			/// A term with no hint matches every label. Otherwise the hint must occur in the label
			/// ignoring case; in exact mode it must also start the label or follow a non-letter,
			/// non-digit, so hint sum matches "Sum of Amount" but not "Checksum".
			/// </summary>
			internal bool MatchesHint(string hint, bool matchExactMatch = false) {
				// if Hint not specified than match always
				if (this.HintName == null)
					return true;
				var matchD = hint.IndexOf(this.HintName, StringComparison.OrdinalIgnoreCase);
				if (!matchExactMatch)
					return matchD >= 0;
				return (matchD == 0 || (matchD > 0 && !char.IsLetterOrDigit(hint[matchD - 1])));
			}

			/// <summary>
			/// Only text that starts or ends with whitespace returns true, which MatchesValue uses
			/// to decide whether to trim values.
			/// </summary>
			internal bool HasOuterWhitespace() {
				if (Text.Length == 0)
					return false;
				return Char.IsWhiteSpace(Text[0]) || Char.IsWhiteSpace(Text[Text.Length - 1]);
			}

			#region Number matching
			decimal numberValueHint;
			bool? numberHint;
			#endregion
		}

		/// <summary>
		/// Parses keywords into terms and, when pvtData is not null, binds each term to a dimension
		/// or aggregator. Only the main terms are returned; terms joined with '+' hang off their
		/// main term in AndTerms but are bound in the same pass.
		/// </summary>
		internal List<KeywordTerm> ParseFilter(IPivotData pvtData, string[] keywords, bool parseHints) {
			List<KeywordTerm> searchFilters = new List<KeywordTerm>();
			List<KeywordTerm> searchRootFilters = new List<KeywordTerm>();
			for (int fi = 0; fi < keywords.Length; fi++) {
				var searchQ = keywords[fi];
				if (String.IsNullOrWhiteSpace(searchQ))
					continue;
				var searchF = new KeywordTerm();
				if (parseHints && IndexOf(searchQ, AndSeparator) >= 0) {
					// The first non-empty '+' part is the main term, so "Country:US+Amount>100"
					// makes Amount>100 an AND term of Country:US.
					var andKeywords = SplitString(new char[] { AndSeparator }, searchQ).Select(v => v.Trim()).Where(v => v.Length > 0).ToArray();
					if (andKeywords.Length == 0)
						continue;
					searchQ = andKeywords[0];
					searchF.ParseText(searchQ);
					if (andKeywords.Length > 1) {
						searchF.AndTerms = new KeywordTerm[andKeywords.Length - 1];
						for (int j = 1; j < andKeywords.Length; j++) {
							// AND terms start with the main term's exclusion, which their own
							// parsing can only set or, through '<>', invert.
							searchF.AndTerms[j-1] = new KeywordTerm() { IsExcluded = searchF.IsExcluded };
							searchF.AndTerms[j-1].ParseText(andKeywords[j]);
							searchRootFilters.Add(searchF.AndTerms[j-1]);
						}
					}
				} else {
					searchF.ParseText(searchQ);
				}
				searchRootFilters.Add(searchF);
				searchFilters.Add(searchF);
			}

			// process keywords first time
			if (pvtData != null) {
				var dimKeys = PivotDataHelper.GetDimensionKeys(pvtData);
				var resolveDimLabel = this.ResolveDimensionLabel ?? defaultDimensionLabelResolver;
				var resolveAggrLabel = this.ResolveAggregatorLabel ?? defaultAggregatorLabelResolver;
				
				if (!License.Validator.IsValid() && pvtData.Count > 100000) {
					throw new Exception(Resources.LazyStringTable.GetString0());
				}

				foreach (var searchF in searchRootFilters) {
					// A term with no hint name is bound to an aggregator only when it has an
					// operator, and to a dimension only by matching values.
					var isTotalStatusFilter = String.IsNullOrEmpty(searchF.HintName);
					// try to match to dimension or aggregator!
					if (searchF.HintOperator != HintConditionType.Compare) {
						// Operator terms with a hint first look for a dimension whose label equals
						// the hint, then for an aggregator; the aggregator wins when both fit.
						if (!isTotalStatusFilter) {
							int dimHintMatchIndex = -1;
							for (int i=0; i<pvtData.Dimensions.Length; i++) {
								var dimLabel = resolveDimLabel(i, pvtData.Dimensions[i]);
								if (String.Equals(searchF.HintName, dimLabel, StringComparison.OrdinalIgnoreCase)) {
									dimHintMatchIndex = i;
									break;
								}
							}

							var aggrs = pvtData.AggregatorFactory as CompositeAggregatorFactory;
							var aggrLabels = aggrs != null ? aggrs.Factories.Select((v, i) => resolveAggrLabel(i, v)).ToArray()
								: new string[] { resolveAggrLabel(0, pvtData.AggregatorFactory) };
							for (int i=0; i<aggrLabels.Length; i++) {
								var aggrLabel = aggrLabels[i];
								// The word-level hint match is used only when no dimension label
								// equals the hint; an aggregator label equal to the hint always
								// matches.
								if (dimHintMatchIndex<0 && searchF.MatchesHint(aggrLabel, true) || 
									String.Equals(searchF.HintName, aggrLabel, StringComparison.OrdinalIgnoreCase))
								{
									searchF.AggregatorIndex = i;
									break;
								}
							}

							if (searchF.AggregatorIndex < 0 && dimHintMatchIndex >= 0)
								searchF.DimensionIndex = dimHintMatchIndex;
						} else {
							// An operator term with no hint, such as ">100", applies to the first
							// aggregator.
							searchF.AggregatorIndex = 0;
						}
						if (searchF.AggregatorIndex >= 0 || searchF.DimensionIndex >= 0)
							continue;
					}

					// Compare terms and operator terms whose hint matched nothing fall through to
					// binding by dimension values.
					var hasWildcard = searchF.StartsWithWildcard || searchF.EndsWithWildcard;

					var matchByDimsAll = new int[pvtData.Dimensions.Length];
					var matchByDimsAny = new int[pvtData.Dimensions.Length];
					for (int i = 0; i < matchByDimsAll.Length; i++) {
						matchByDimsAll[i] = 0;
						matchByDimsAny[i] = 0;
					}
					// Counts, per dimension, values hit by MatchesText and, for terms with no
					// wildcard, values of the same length, which are exact case-insensitive
					// matches.
					for (int i = 0; i < dimKeys.Length; i++) {
						var dimKey = dimKeys[i];
						foreach (var val in dimKey) {
							if (val == null)
								continue;
							var val_text = val.ToString().Trim();
							if (searchF.MatchesText(val_text)) {
								matchByDimsAny[i]++;
								if (!hasWildcard && val_text.Length==searchF.Text.Length) {
									matchByDimsAll[i]++;
								}
							}
						}
					}
					int maxMatchAny = -1;
					int maxMatchAll = -1;
					// Only dimensions whose label contains the hint are considered, and ties keep
					// the lower index because the test is strict. A hinted term stays eligible
					// even with no value hits, so it still binds to its hinted dimension.
					for (int j = 0; j < matchByDimsAll.Length; j++) {
						var dimLabel = resolveDimLabel(j, pvtData.Dimensions[j]);
						if (!searchF.MatchesHint(dimLabel))
							continue;
						if (matchByDimsAny[j] > 0 || !isTotalStatusFilter) {
							if (maxMatchAny < 0 || matchByDimsAny[maxMatchAny] < matchByDimsAny[j])
								maxMatchAny = j;
						}
						if (matchByDimsAll[j] > 0) {
							if (maxMatchAll < 0 || matchByDimsAll[maxMatchAll] < matchByDimsAll[j])
								maxMatchAll = j;
						}
					}
					// A dimension with exact matches is preferred and marks the term as an exact
					// match, which makes MatchesText accept only exact values from then on; with
					// no hits and no hint the index stays -1.
					if (maxMatchAll >= 0) {
						searchF.DimensionIndex = maxMatchAll;
						searchF.IsDimensionMatch = true;
					} else {
						searchF.DimensionIndex = maxMatchAny;
					}
				}
			}

			return searchFilters;
		}

		/// <summary>
		/// Tests one term against a row through its bound dimension key or aggregator value. An
		/// unbound term passes only when it has a hint or is excluded. A passing term also needs
		/// every AND term to pass.
		/// </summary>
		bool MatchFilter(KeywordTerm filter, KeyValuePair<object[], IAggregator> row, bool isCompositeAggr) {
			bool match = false;
			if (filter.DimensionIndex >= 0) {
				match = filter.MatchesValue(row.Key[filter.DimensionIndex]);
			} else if (filter.AggregatorIndex >= 0) {
				match = filter.MatchesNumeric(GetAggrValue(row.Value, filter.AggregatorIndex, isCompositeAggr));
			} else if (!String.IsNullOrEmpty(filter.HintName) || filter.IsExcluded) {
				match = true;
			}
			if (match && filter.AndTerms != null) {
				for (int i = 0; i < filter.AndTerms.Length; i++) {
					var andFilter = filter.AndTerms[i];
					if (!MatchFilter(andFilter, row, isCompositeAggr))
						return false;
				}
			}
			return match;
		}
		static bool MatchTotalStatusFilter(KeyValuePair<object[], IAggregator> row) {
			return false;
		}
		/// <summary>
		/// For composite aggregators the sub-aggregator at the bound index is read, with a negative
		/// index mapped to the first one.
		/// </summary>
		object GetAggrValue(IAggregator aggr, int aggrIndex, bool isCompositeAggr) {
			if (!isCompositeAggr)
				return aggr.Value;
			var compositeAggr = aggr as CompositeAggregator;
			if (compositeAggr != null) {
				return compositeAggr.Aggregators[aggrIndex >= 0 ? aggrIndex : 0].Value;
			}
			return aggr.Value;
		}
		/// <summary>
		/// Builds the row predicate: terms bound to the same dimension form a group, the row must
		/// pass every group, and terms bound to aggregators are alternatives of which one must
		/// pass. Unbound main terms add no condition.
		/// </summary>
		Func<KeyValuePair<object[], IAggregator>, bool> CreateFilter(List<KeywordTerm> searchFilters, IPivotData pvtData) {
			// A lone term that is unbound, unhinted and not excluded yields a predicate that
			// rejects every row.
			if (searchFilters.Count == 1 && searchFilters[0].DimensionIndex < 0 && searchFilters[0].AggregatorIndex < 0 && String.IsNullOrEmpty(searchFilters[0].HintName) && !searchFilters[0].IsExcluded) {
				return MatchTotalStatusFilter;
			}
			
			var isCompositeAggr = pvtData.AggregatorFactory is CompositeAggregatorFactory;

			// match grouped by factors
			var matchByFactors = new List<Func<KeyValuePair<object[], IAggregator>, bool>>();
			var factorFilters = searchFilters.Where(f => f.DimensionIndex >= 0).GroupBy(f => f.DimensionIndex);
			foreach (var factorFilterGroup in factorFilters) {
				var factorFilter = factorFilterGroup.ToArray();
				// match exclude keywords first, than include
				var excludeFilters = factorFilter.Where(f => f.IsExcluded).ToArray();
				// Within a group every excluded term must pass, which for an excluded term means
				// its value did not match, and then at least one included term must match, so two
				// plain city keywords select either city.
				var includeFilters = factorFilter.Where(f => !f.IsExcluded).ToArray();
				matchByFactors.Add((row) => {
					if (excludeFilters.Length>0) {
						for (int i=0; i<excludeFilters.Length; i++) {
							if (!MatchFilter(excludeFilters[i], row, isCompositeAggr))
								return false;
						}
					}
					if (includeFilters.Length>0) {
						for (int i=0; i<includeFilters.Length; i++) {
							if (MatchFilter(includeFilters[i], row, isCompositeAggr))
								return true;
						}
						return false;
					}
					return true;
				});
			}
			// match by aggregators
			var matchByAggregators = new List<Func<KeyValuePair<object[], IAggregator>, bool>>();
			// Each aggregator term checks its own AND terms after matching, as MatchFilter does
			// for dimension terms.
			foreach (var aggrFilter in searchFilters.Where(f => f.AggregatorIndex >= 0)) {
				matchByAggregators.Add((row) => {
					bool matched = aggrFilter.MatchesNumeric(GetAggrValue(row.Value, aggrFilter.AggregatorIndex, isCompositeAggr));
					if (matched && aggrFilter.AndTerms != null) {
						for (int i = 0; i < aggrFilter.AndTerms.Length; i++) {
							if (!MatchFilter(aggrFilter.AndTerms[i], row, isCompositeAggr))
								return false;
						}
					}
					return matched;
				});
			}
			
			return (row) => {
				for (int i=0; i<matchByFactors.Count; i++) {
					if (!matchByFactors[i](row))
						return false;
				}
				if (matchByAggregators.Count > 0) {
					for (int i = 0; i < matchByAggregators.Count; i++) {
						if (matchByAggregators[i](row))
							return true;
					}
					return false;
				}
				return true;
			};

		}

	
		/// <summary>
		/// Returns false when any piece begins with '+', ':', '&lt;', '=' or '&gt;' or ends with
		/// one of those or '-'. For "Amount &gt; 10" the whitespace split yields "&gt;" alone, so
		/// the single unsplit term is kept.
		/// </summary>
		bool IsFilterSimple(string[] keys) {
			foreach (var keyw in keys) {
				var hint = keyw[0];
				switch (hint) {
					case '+':
					case ':':
					case '<':
					case '=':
					case '>':
						return false;
				}
				hint = keyw[keyw.Length - 1];
				switch (hint) {
					case '+':
					case '-':
					case ':':
					case '<':
					case '=':
					case '>':
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Filters PivotData according KeywordQuery.
		/// </summary>
		/// <param name="pvtData">pivot data</param>
		/// <returns>new filtered PivotData</returns>
		public PivotData Filter(IPivotData pvtData) {
			// Runs the query with the keyword predicate and returns the executed result.
			SliceQuery q = new SliceQuery(pvtData);
			var keywords = SplitString(listSeparators, KeywordQuery);
			var searchFilters = ParseFilter(pvtData, keywords, true);
			
			if (searchFilters.Count == 1) {
				// try substring search separated by ' ' or '\t' if filter isn't simple
				var isSimpleFilter = searchFilters.Any(f => f.DimensionIndex >= 0);
				// The whitespace split is tried only when the single term bound to no dimension,
				// so "Berlin Paris" can become two terms on a city dimension.
				if (!isSimpleFilter) {
					var keywordsSS = SplitString(keywordsSeparators, KeywordQuery);
					if (IsFilterSimple(keywordsSS)) {
						searchFilters = ParseFilter(pvtData, keywordsSS, true);
					}
				}
			}

			q.Where(CreateFilter(searchFilters, pvtData));
			return q.Execute(true);

		}

		/// <summary>
		/// Mirrors the first steps of Filter without pivot data, so terms stay unbound and the
		/// whitespace retry is taken for any single term.
		/// </summary>
		public IEnumerable<IKeywordParseResult> Parse() {
			var keywords = SplitString(listSeparators, KeywordQuery);
			var filters = ParseFilter(null, keywords, true);
			if (filters.Count == 1) {
				var keywordsSS = SplitString(keywordsSeparators, KeywordQuery);
				if (IsFilterSimple(keywordsSS)) {
					return ParseFilter(null, keywordsSS, true);
				}
			}
			return filters;
		}

		public interface IKeywordParseResult {
			string Keyword { get; }

			bool Exclude { get; }

			bool StartLike { get; }

			bool EndLike { get; }

			string Hint { get; }

			HintConditionType HintCondition { get; }

			IEnumerable<IKeywordParseResult> AndKeywords { get; }
		}
		public enum HintConditionType {
			/// <summary>
			/// Compare is the default, so a term parsed without a hint carries Compare and is
			/// matched as text.
			/// </summary>
			Compare = 0, Equal = 1, LessThan = 2, GreaterThan = 4, LessThanOrEqual = 3, GreaterThanOrEqual = 5
		}

	}

}
