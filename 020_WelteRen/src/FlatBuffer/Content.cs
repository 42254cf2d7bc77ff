/*
 * Reads and writes the FlatBuffers table for one node of a content tree: a one-byte Any tag, a
 * Data union table of the type the tag names, a vector of child Content tables and an int ID. A
 * reader starts at the root with GetRootAsContent, checks DataType, calls the matching DataAs
 * accessor, and walks Children by index up to ChildrenLength. A writer builds the children and the
 * data table first, because their offsets go into this table. VerifyContent checks a whole buffer,
 * recursing into every child.
 */
namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct Content : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static Content GetRootAsContent(ByteBuffer _bb) { return GetRootAsContent(_bb, new Content()); }
  public static Content GetRootAsContent(ByteBuffer _bb, Content obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  /// <summary>
  /// No file identifier is checked, and the buffer is treated as not size-prefixed;
  /// ContentVerify.Verify checks the root table.
  /// </summary>
  public static bool VerifyContent(ByteBuffer _bb) {Google.FlatBuffers.Verifier verifier = new Google.FlatBuffers.Verifier(_bb); return verifier.VerifyBuffer(null, false, ContentVerify.Verify); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public Content __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Vtable slots map as 4 + 2 × slot: DataType 4, Data 6, Children 8, ID 10. An absent tag reads
  /// Any.NONE.
  /// </summary>
  public Any DataType { get { int o = __p.__offset(4); return o != 0 ? (Any)__p.bb.Get(o + __p.bb_pos) : Any.NONE; } }
  /// <summary>
  /// __union places a TTable on the table the stored offset points to; nothing here ties TTable to
  /// DataType.
  /// </summary>
  public TTable? Data<TTable>() where TTable : struct, IFlatbufferObject { int o = __p.__offset(6); return o != 0 ? (TTable?)__p.__union<TTable>(o + __p.bb_pos) : null; }
  /// <summary>
  /// These accessors don't read DataType, so the caller matches them to it first; .Value throws
  /// InvalidOperationException when Data is absent.
  /// </summary>
  public Annotation DataAsAnnotation() { return Data<Annotation>().Value; }
  public Button DataAsButton() { return Data<Button>().Value; }
  public Cell DataAsCell() { return Data<Cell>().Value; }
  public Checkbox DataAsCheckbox() { return Data<Checkbox>().Value; }
  public ComboBox DataAsComboBox() { return Data<ComboBox>().Value; }
  public Caret DataAsCaret() { return Data<Caret>().Value; }
  public Edit DataAsEdit() { return Data<Edit>().Value; }
  public Equation DataAsEquation() { return Data<Equation>().Value; }
  public Grid DataAsGrid() { return Data<Grid>().Value; }
  public Image DataAsImage() { return Data<Image>().Value; }
  public Link DataAsLink() { return Data<Link>().Value; }
  public List DataAsList() { return Data<List>().Value; }
  public Listbox DataAsListbox() { return Data<Listbox>().Value; }
  public ListItem DataAsListItem() { return Data<ListItem>().Value; }
  public Menu DataAsMenu() { return Data<Menu>().Value; }
  public MenuItem DataAsMenuItem() { return Data<MenuItem>().Value; }
  public ProgressBar DataAsProgressBar() { return Data<ProgressBar>().Value; }
  public RadioButton DataAsRadioButton() { return Data<RadioButton>().Value; }
  public Region DataAsRegion() { return Data<Region>().Value; }
  public SelectionEnd DataAsSelectionEnd() { return Data<SelectionEnd>().Value; }
  public SelectionStart DataAsSelectionStart() { return Data<SelectionStart>().Value; }
  public Slider DataAsSlider() { return Data<Slider>().Value; }
  public Spinner DataAsSpinner() { return Data<Spinner>().Value; }
  public Style DataAsStyle() { return Data<Style>().Value; }
  public TabList DataAsTabList() { return Data<TabList>().Value; }
  public Tab DataAsTab() { return Data<Tab>().Value; }
  public Text DataAsText() { return Data<Text>().Value; }
  public Toolbar DataAsToolbar() { return Data<Toolbar>().Value; }
  public Tree DataAsTree() { return Data<Tree>().Value; }
  public TreeItem DataAsTreeItem() { return Data<TreeItem>().Value; }
  /// <summary>
  /// __indirect follows the 4-byte offset stored at entry j to the child table; j must be below
  /// ChildrenLength.
  /// </summary>
  public Content? Children(int j) { int o = __p.__offset(8); return o != 0 ? (Content?)(new Content()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int ChildrenLength { get { int o = __p.__offset(8); return o != 0 ? __p.__vector_len(o) : 0; } }
  /// <summary>
  /// An absent ID reads 0, the same as a stored 0, because the builder by default omits values
  /// equal to the default.
  /// </summary>
  public int ID { get { int o = __p.__offset(10); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }

  public static Offset<Content> CreateContent(FlatBufferBuilder builder,
      Any Data_type = Any.NONE,
      int DataOffset = 0,
      VectorOffset ChildrenOffset = default(VectorOffset),
      int ID = 0) {
    // The 4-byte fields go in before the one-byte tag, which keeps padding small; both offsets
    // must already be built in this builder.
    builder.StartTable(4);
    Content.AddID(builder, ID);
    Content.AddChildren(builder, ChildrenOffset);
    Content.AddData(builder, DataOffset);
    Content.AddDataType(builder, Data_type);
    return Content.EndContent(builder);
  }

  public static void StartContent(FlatBufferBuilder builder) { builder.StartTable(4); }
  /// <summary>
  /// A NONE tag equals the default 0 and isn't written, so it reads back as absent, which is still
  /// NONE.
  /// </summary>
  public static void AddDataType(FlatBufferBuilder builder, Any dataType) { builder.AddByte(0, (byte)dataType, 0); }
  public static void AddData(FlatBufferBuilder builder, int dataOffset) { builder.AddOffset(1, dataOffset, 0); }
  public static void AddChildren(FlatBufferBuilder builder, VectorOffset childrenOffset) { builder.AddOffset(2, childrenOffset.Value, 0); }
  /// <summary>
  /// Children are added back to front because the builder fills from the end, and this leaves
  /// data[0] as child 0.
  /// </summary>
  public static VectorOffset CreateChildrenVector(FlatBufferBuilder builder, Offset<Content>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static VectorOffset CreateChildrenVectorBlock(FlatBufferBuilder builder, Offset<Content>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
  public static VectorOffset CreateChildrenVectorBlock(FlatBufferBuilder builder, ArraySegment<Offset<Content>> data) { builder.StartVector(4, data.Count, 4); builder.Add(data); return builder.EndVector(); }
  public static VectorOffset CreateChildrenVectorBlock(FlatBufferBuilder builder, IntPtr dataPtr, int sizeInBytes) { builder.StartVector(1, sizeInBytes, 1); builder.Add<Offset<Content>>(dataPtr, sizeInBytes); return builder.EndVector(); }
  public static void StartChildrenVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddID(FlatBufferBuilder builder, int iD) { builder.AddInt(3, iD, 0); }
  public static Offset<Content> EndContent(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<Content>(o);
  }
  /// <summary>
  /// GetRootAsContent reads the root offset at Position, so a size-prefixed buffer needs Position
  /// moved past its 4-byte length first.
  /// </summary>
  public static void FinishContentBuffer(FlatBufferBuilder builder, Offset<Content> offset) { builder.Finish(offset.Value); }
  public static void FinishSizePrefixedContentBuffer(FlatBufferBuilder builder, Offset<Content> offset) { builder.FinishSizePrefixed(offset.Value); }
}


static public class ContentVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    // The tag at vtable 4 tells AnyVerify which table verifier to run on the union at 6. Each
    // child goes back through this method, so the check recurses through the whole tree.
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyField(tablePos, 4 /*DataType*/, 1 /*Any*/, 1, false)
      && verifier.VerifyUnion(tablePos, 4, 6 /*Data*/, AnyVerify.Verify, false)
      && verifier.VerifyVectorOfTables(tablePos, 8 /*Children*/, ContentVerify.Verify, false)
      && verifier.VerifyField(tablePos, 10 /*ID*/, 4 /*int*/, 4, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
