/*
 * Describes a tree control by a label, shared control properties and an orientation. ToString
 * dumps them as text with ControlProperties first and Label last, not in declaration order.
 */
namespace WelteRen {
	public class Tree {

	public string Label { get; set; }
	public CommonControlProperties ControlProperties { get; set; }
	public Orientation orientation { get; set; }

	public override string ToString() {
		return "Tree {\n" +
		"ControlProperties: " + MemberString(ControlProperties) + "\n" +
		"orientation: " + MemberString(orientation) + "\n" +
		"Label: " + MemberString(Label) + "\n" +
		"}";
	}

	static string MemberString(System.ValueType value) => value?.ToString() ?? string.Empty;

	/// <summary>
	/// ControlProperties and Label bind here, so a null one prints {null} while a set one prints
	/// its own ToString text.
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
