/*
 * Toolbar holds no properties, so its ToString yields only the header line and closing brace.
 */
namespace WelteRen {
	public class Toolbar {

	public override string ToString() {
		return "Toolbar {\n" +
		"}";
	}

	static string MemberString(System.ValueType value) => value?.ToString() ?? string.Empty;

	static string MemberString(object o) {
		if (o == null) return "{null}";
		return o?.ToString() ?? string.Empty;
	}

	/// <summary>
	/// Null lists print {null}, empty ones print (empty), and others print one item per line inside
	/// brackets.
	/// </summary>
	static string MemberString<T>(System.Collections.Generic.List<T> l) {
		if (l == null) return "{null}";
		if (l.Count < 1) return "(empty)";

		string res = "[\n";
		foreach (T item in l) {
			res += $"{item}\n";
		}
		res += "]";

		return res;
	}
	}

}
