/*
 * Checks one member of the Any union in a FlatBuffers buffer. The type byte read from the buffer
 * picks which table verifier runs against the table at tablePos, and that verifier's answer is
 * returned. The Verifier passed in is handed on unchanged, so each check runs against the same
 * buffer. Callers pass the type byte and table position they read from the buffer.
 */
namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public static class AnyVerify {
  static public bool Verify(Google.FlatBuffers.Verifier verifier, byte typeId, uint tablePos) {
    bool result = true;
    // The byte is cast straight to Any, so any byte without a case below falls through to the
    // default, whether or not the enum names it.
    switch((Any)typeId) {
      // Each case hands the same verifier and position to that one type's Verify, so the result
      // reflects only that table's checks.
      case Any.Annotation: result = AnnotationVerify.Verify(verifier, tablePos); break;
      case Any.Button: result = ButtonVerify.Verify(verifier, tablePos); break;
      case Any.Cell: result = CellVerify.Verify(verifier, tablePos); break;
      case Any.Checkbox: result = CheckboxVerify.Verify(verifier, tablePos); break;
      case Any.ComboBox: result = ComboBoxVerify.Verify(verifier, tablePos); break;
      case Any.Caret: result = CaretVerify.Verify(verifier, tablePos); break;
      case Any.Edit: result = EditVerify.Verify(verifier, tablePos); break;
      case Any.Equation: result = EquationVerify.Verify(verifier, tablePos); break;
      case Any.Grid: result = GridVerify.Verify(verifier, tablePos); break;
      case Any.Image: result = ImageVerify.Verify(verifier, tablePos); break;
      case Any.Link: result = LinkVerify.Verify(verifier, tablePos); break;
      case Any.List: result = ListVerify.Verify(verifier, tablePos); break;
      case Any.Listbox: result = ListboxVerify.Verify(verifier, tablePos); break;
      case Any.ListItem: result = ListItemVerify.Verify(verifier, tablePos); break;
      case Any.Menu: result = MenuVerify.Verify(verifier, tablePos); break;
      case Any.MenuItem: result = MenuItemVerify.Verify(verifier, tablePos); break;
      case Any.ProgressBar: result = ProgressBarVerify.Verify(verifier, tablePos); break;
      case Any.RadioButton: result = RadioButtonVerify.Verify(verifier, tablePos); break;
      case Any.Region: result = RegionVerify.Verify(verifier, tablePos); break;
      case Any.SelectionEnd: result = SelectionEndVerify.Verify(verifier, tablePos); break;
      case Any.SelectionStart: result = SelectionStartVerify.Verify(verifier, tablePos); break;
      case Any.Slider: result = SliderVerify.Verify(verifier, tablePos); break;
      case Any.Spinner: result = SpinnerVerify.Verify(verifier, tablePos); break;
      case Any.Style: result = StyleVerify.Verify(verifier, tablePos); break;
      case Any.TabList: result = TabListVerify.Verify(verifier, tablePos); break;
      case Any.Tab: result = TabVerify.Verify(verifier, tablePos); break;
      case Any.Text: result = TextVerify.Verify(verifier, tablePos); break;
      case Any.Toolbar: result = ToolbarVerify.Verify(verifier, tablePos); break;
      case Any.Tree: result = TreeVerify.Verify(verifier, tablePos); break;
      case Any.TreeItem: result = TreeItemVerify.Verify(verifier, tablePos); break;
      // A type byte with no matching case yields true without the table at tablePos being read at
      // all.
      default: result = true; break;
    }
    return result;
  }
}

}
