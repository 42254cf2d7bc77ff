/*
 * Describes one tree node by its label, shared control properties, set membership, expand/collapse
 * state and selection flag. ToString dumps them as one "Name: value" line each inside "TreeItem {
 * }".
 */
namespace WelteRen {
	public class TreeItem {

	public string Label { get; set; }
	public CommonControlProperties ControlProperties { get; set; }
	public SetProperties Set { get; set; }
	public ExpandCollapseState ExpandCollapse { get; set; }
	public bool IsSelected { get; set; }

	public override string ToString() {
		return "TreeItem {\n" +
		"ControlProperties: " + MemberString(ControlProperties) + "\n" +
		"Set: " + MemberString(Set) + "\n" +
		"ExpandCollapse: " + MemberString(ExpandCollapse) + "\n" +
		"Label: " + MemberString(Label) + "\n" +
		"IsSelected: " + MemberString(IsSelected) + "\n" +
		"}";
	}

	/// <summary>
	/// IsSelected binds here as a boolean and prints True or False; reference members such as Label
	/// go to the object overload instead.
	/// </summary>
	static string MemberString(System.ValueType value) => value?.ToString() ?? string.Empty;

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
