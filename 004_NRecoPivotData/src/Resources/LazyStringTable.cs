/*
 * Returns fixed texts by number: error messages, argument names, aggregator names, file
 * extensions, HTML class and attribute names, and composite format strings. Each method returns a
 * literal, so changing one changes every caller of that number. PivotData, for example, uses
 * numbers 3, 4 and 6 for its argument errors.
 */
namespace Resources {
	/// <summary>
	/// Holds the library's texts: registered aggregator names, argument names, messages and formats.
	/// </summary>
	internal static class LazyStringTable {

		internal static string GetString0() { return "Keyword filter of pivot data with more than 100000 values requires a license key."; }
		internal static string GetString1() { return "columns"; }
		internal static string GetString2() { return "rows"; }
		/// <summary>
		/// PivotData.SetState throws this message when a state's dimension count differs, and names
		/// the argument with the next string.
		/// </summary>
		internal static string GetString3() { return "Dimensions count doesn't match the pivot data state."; }
		internal static string GetString4() { return "dimensions"; }
		internal static string GetString5() { return "Pivot data state with more than 100000 values requires a license key."; }
		/// <summary>
		/// The PivotData indexer throws this message when the number of keys given differs from the
		/// number of dimensions.
		/// </summary>
		internal static string GetString6() { return "Number of keys doesn't match number of dimensions."; }
		/// <summary>
		/// Takes the dimension name as {0} and the key as {1}.
		/// </summary>
		internal static string GetString7() { return "Unknown key of dimension '{0}': {1}"; }
		internal static string GetString8() { return "..."; }
		internal static string GetString9() { return "pvtPrevPage"; }
		internal static string GetString10() { return "pvtNextPage"; }
		/// <summary>
		/// Starts with a space, so it reads correctly only when it directly follows a name.
		/// </summary>
		internal static string GetString11() { return " requires a field name."; }
		internal static string GetString12() { return "Count"; }
		internal static string GetString13() { return "Sum"; }
		internal static string GetString14() { return "Min"; }
		internal static string GetString15() { return "Max"; }
		internal static string GetString16() { return "Average"; }
		internal static string GetString17() { return "CountUnique"; }
		internal static string GetString18() { return "ListUnique"; }
		internal static string GetString19() { return "List"; }
		internal static string GetString20() { return "Variance"; }
		internal static string GetString21() { return "Quantile"; }
		internal static string GetString22() { return "Mode"; }
		internal static string GetString23() { return "cfg"; }
		internal static string GetString24() { return "Pivot data configuration is required."; }
		internal static string GetString25() { return "At least one aggregator is required."; }
		internal static string GetString26() { return "Dimensions are required."; }
		internal static string GetString27() { return "Unknown aggregator: {0}"; }
		internal static string GetString28() { return "Aggregator factory is not registered: {0}"; }
		/// <summary>
		/// These extensions include their leading dot, so they can be appended to a base name as
		/// they are.
		/// </summary>
		internal static string GetString29() { return ".cfg"; }
		internal static string GetString30() { return ".idx"; }
		internal static string GetString40() { return "."; }
		/// <summary>
		/// With "amount" as {0}, this gives "amount_sum". The seven strings that follow differ only
		/// in their suffix.
		/// </summary>
		internal static string GetString54() { return "{0}_sum"; }
		internal static string GetString55() { return "{0}_average"; }
		internal static string GetString56() { return "{0}_min"; }
		internal static string GetString57() { return "{0}_max"; }
		internal static string GetString58() { return "{0}_unique"; }
		internal static string GetString59() { return "{0}_list"; }
		internal static string GetString60() { return "{0}_listunique"; }
		internal static string GetString61() { return "{0}_variance"; }
		/// <summary>
		/// Takes two placeholders: the source as {0} and the target as {1}.
		/// </summary>
		internal static string GetString62() { return "Cannot convert {0} to {1}."; }
		/// <summary>
		/// The placeholders appear as {1} then {0}, so the first argument is the noun and the
		/// second is the limit. For example, ("rows", 1000) gives "Pivot table with more than 1000
		/// rows requires a license key."
		/// </summary>
		internal static string GetString67() { return "Pivot table with more than {1} {0} requires a license key."; }
		internal static string GetString68() { return "Unregistered"; }
		internal static string GetString69() { return ""; }
		internal static string GetString70() { return "Invalid license key."; }
		internal static string GetString71() { return "The license key is revoked."; }
		/// <summary>
		/// Opens a parenthesis that the next string closes, so a name goes between the two.
		/// </summary>
		internal static string GetString72() { return "This feature requires a license key (licensed to: "; }
		internal static string GetString73() { return ")."; }
		internal static string GetString74() { return "The assembly has no public key to verify the license key."; }
		internal static string GetString75() { return "Evaluation"; }
		internal static string GetString76() { return "Evaluation"; }
		internal static string GetString77() { return ""; }
		internal static string GetString78() { return "keyBlob"; }
		internal static string GetString84() { return "-"; }
		internal static string GetString91() { return "class"; }
		internal static string GetString92() { return "style"; }
		internal static string GetString93() { return "data-value"; }
		internal static string GetString120() { return "Aggregator {0} is not supported by grouped source."; }
		internal static string GetString121() { return "Headers are required to read rows given as arrays."; }
		internal static string GetString122() { return "Expected an array of objects or arrays."; }
		/// <summary>
		/// Needs at least nine format arguments, {0} through {8}; fewer make String.Format throw a
		/// FormatException.
		/// </summary>
		internal static string GetString124() { return "{0} (dimension: {1}, aggregator: {2}, exclude: {3}, hint: {4} {5}, start like: {6}, end like: {7}, dimension match: {8})"; }
		internal static string GetString125() { return " + "; }
		internal static string GetString133() { return "Cannot read {0} aggregator state from field '{1}': {2}"; }
		internal static string GetString134() { return "class"; }
		internal static string GetString135() { return "data-offset"; }
		internal static string GetString136() { return "data-total"; }
		internal static string GetString137() { return "data-license"; }
		internal static string GetString138() { return "evaluation"; }
		internal static string GetString139() { return "pvtNavValue"; }
		internal static string GetString140() { return "pvtOtherKey"; }
		internal static string GetString141() { return "pvtOtherValue"; }
		/// <summary>
		/// Formats an integer as six lowercase hex digits, so 255 gives #0000ff. It then appends
		/// {1}, so further style text can follow the color.
		/// </summary>
		internal static string GetString142() { return "background-color:#{0:x6};{1}"; }
	}
}
