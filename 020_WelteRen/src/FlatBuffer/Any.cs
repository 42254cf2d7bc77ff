/*
 * Union tag for Content.Data: each value names the table type Data holds, stored as one byte, and
 * NONE (0) means no data.
 */
namespace WelteRen.FlatBuffer {

public enum Any : byte
{
  NONE = 0,
  Annotation = 1,
  Button = 2,
  Cell = 3,
  Checkbox = 4,
  ComboBox = 5,
  Caret = 6,
  Edit = 7,
  Equation = 8,
  Grid = 9,
  Image = 10,
  Link = 11,
  List = 12,
  Listbox = 13,
  ListItem = 14,
  Menu = 15,
  MenuItem = 16,
  ProgressBar = 17,
  RadioButton = 18,
  Region = 19,
  SelectionEnd = 20,
  SelectionStart = 21,
  Slider = 22,
  Spinner = 23,
  Style = 24,
  TabList = 25,
  Tab = 26,
  Text = 27,
  Toolbar = 28,
  Tree = 29,
  TreeItem = 30,
};


}
