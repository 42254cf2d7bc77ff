/*
 * Holds the font and text-effect settings of a run of text as plain settable properties. ToString
 * renders them as a brace-wrapped dump with one "Name: value" line per property.
 */
namespace WelteRen {
	public class TextProperties {

	public string FontName { get; set; }
	public int FontSize { get; set; }
	public FontWeightStyle FontWeight { get; set; }
	public LineStyle Underline { get; set; }
	public bool IsItalic { get; set; }
	public bool IsSuperscript { get; set; }
	public bool IsSubscript { get; set; }
	public LineStyle StrikeThrough { get; set; }
	public int Culture { get; set; }

	public override string ToString() {
		return "TextProperties {\n" +
		"FontName: " + MemberString(FontName) + "\n" +
		"FontSize: " + MemberString(FontSize) + "\n" +
		"FontWeight: " + MemberString(FontWeight) + "\n" +
		"Underline: " + MemberString(Underline) + "\n" +
		"IsItalic: " + MemberString(IsItalic) + "\n" +
		"IsSuperscript: " + MemberString(IsSuperscript) + "\n" +
		"IsSubscript: " + MemberString(IsSubscript) + "\n" +
		"StrikeThrough: " + MemberString(StrikeThrough) + "\n" +
		"Culture: " + MemberString(Culture) + "\n" +
		"}";
	}

	/// <summary>
	/// Value-type arguments such as int and bool bind here rather than to the object overload, so
	/// false prints as False, never {null}.
	/// </summary>
	static string MemberString(System.ValueType value) => value?.ToString() ?? string.Empty;

	/// <summary>
	/// Strings and other references come here; null prints {null}, so a missing FontName gives
	/// "FontName: {null}".
	/// </summary>
	static string MemberString(object o) {
		if (o == null) return "{null}";
		return o?.ToString() ?? string.Empty;
	}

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
