/*
 * Stores per-element layout and rendering attributes in one object array, with each property
 * owning a fixed slot. Getters turn an empty slot into a default for that property (0, false, null
 * or a chosen enum member), so callers can read any attribute without setting it first. Setters
 * box the value into the slot and getters cast it back to the same type. This works only because
 * no two properties share an index. The instance keeps no other state, so the order of sets does
 * not matter.
 */
using System.Linq;
using System.Windows;

// We're trying to encapsulate all the data needed for an element rather than having element.VerticalDepth etc.
// Sadly, a struct can't have initializers.  For straight set attributes, what a pain.
// Could create properties that don't do anything, but that means creating a new read-only
// attribute for something that only applies to MathML (or even less) every time... UGH!

namespace MathServer {

   /// <summary>
   /// Each property pairs a getter and setter on the same m_data index. A new property needs the
   /// next unused index and a larger array below, since an index at or past its length throws
   /// IndexOutOfRangeException on the first get or set.
   /// </summary>
   public class ElementData {

      // Adjustment to be made to position when converting from a stack element to a row element
      public int StackRowAdjustPosition {
         // Example: on a new instance slot 0 is null, so this reads 0. After setting 3, the slot
         // holds a boxed 3 and reads 3. A stored 0 reads the same as a slot never set, so the two
         // cannot be told apart.
         get { if (m_data[0] == null) return 0; return (int)m_data[0]; }
         set { m_data[0] = value; }
      }
      public int StackRowShift {
         get { if (m_data[1] == null) return 0; return (int)m_data[1]; }
         set { m_data[1] = value; }
      }
      public int StackRowIndex {
         get { if (m_data[2] == null) return 0; return (int)m_data[2]; }
         set { m_data[2] = value; }
      }
      public int StackRowCount {
         get { if (m_data[3] == null) return 0; return (int)m_data[3]; }
         set { m_data[3] = value; }
      }
      public int StackColumnIndex {
         get { if (m_data[4] == null) return 0; return (int)m_data[4]; }
         set { m_data[4] = value; }
      }
      public int StackColumnCount {
         get { if (m_data[5] == null) return 0; return (int)m_data[5]; }
         set { m_data[5] = value; }
      }
      public int StackColumnRelativeToDecimal {
         get { if (m_data[6] == null) return 0;  return (int)m_data[6]; }
         set { m_data[6] = value; }
      }


      // For stacking calculations:
      public bool IsStackOperatorColumn {
         get { if (m_data[7] == null) return false; return (bool)m_data[7]; }
         set { m_data[7] = value; }
      }
      public bool IsStackNumericColumn {
         get { if (m_data[8] == null) return false; return (bool)m_data[8]; }
         set { m_data[8] = value; }
      }

      // for pseudo-scripts
      public Crossout Crossout {
         // An unset slot reads as Crossout.NotSet. The unboxing cast back to Crossout holds
         // because this setter is the only writer of slot 9.
         get { if (m_data[9] == null) return Crossout.NotSet; return (Crossout)m_data[9]; }
         set { m_data[9] = value; }
      }
      public bool IsAccented {
         get { if (m_data[10] == null) return false; return (bool)m_data[10]; }
         set { m_data[10] = value; }
      }
      public string AlignUnderOver {
         // Casting a null object to string already gives null, so the check changes nothing here.
         // Assigning null puts the slot back in its unset state.
         get { if (m_data[11] == null) return null; return (string)m_data[11]; }
         set { m_data[11] = value; }
      }
      public string EncloseNotation {
         get { if (m_data[12] == null) return null; return (string)m_data[12]; }
         set { m_data[12] = value; }
      }
      public string MathVariant {
         get { if (m_data[13] == null) return null; return (string)m_data[13]; }
         set { m_data[13] = value; }
      }
      public string DecimalPointCharacter {
         get { if (m_data[14] == null) return null; return (string)m_data[14]; }
         set { m_data[14] = value; }
      }

      public int TableColumnSpan {
         get { if (m_data[15] == null) return 0; return (int)m_data[15]; }
         set { m_data[15] = value; }
      }
      public int TableRowSpan {
         get { if (m_data[16] == null) return 0; return (int)m_data[16]; }
         set { m_data[16] = value; }
      }
      public int TableColumnIndex {
         get { if (m_data[17] == null) return 0; return (int)m_data[17]; }
         set { m_data[17] = value; }
      }
      public int TableRowIndex {
         get { if (m_data[18] == null) return 0; return (int)m_data[18]; }
         set { m_data[18] = value; }
      }
      public int TableColumnCount {
         get { if (m_data[19] == null) return 0; return (int)m_data[19]; }
         set { m_data[19] = value; }
      }
      public int TableRowCount {
         get { if (m_data[20] == null) return 0; return (int)m_data[20]; }
         set { m_data[20] = value; }
      }
      public Element TableRowLabel {
         // Reads null until a label is assigned. The slot keeps whatever was last set until it is
         // replaced or set to null.
         get { if (m_data[21] == null) return null; return (Element)m_data[21]; }
         set { m_data[21] = value; }
      }

      public bool HasGroupAlign {
         get { if (m_data[22] == null) return false; return (bool)m_data[22]; }
         set { m_data[22] = value; }
      }
      public bool IsFunctionParameters {
         get { if (m_data[23] == null) return false; return (bool)m_data[23]; }
         set { m_data[23] = value; }
      }
      public bool IsFractionForMixedNumber {
         get { if (m_data[24] == null) return false; return (bool)m_data[24]; }
         set { m_data[24] = value; }
      }
      public ElementaryMathRowType ElementaryMathRowType {
         // Rows whose type was never set report Unknown.
         get { if (m_data[25] == null) return ElementaryMathRowType.Unknown; return (ElementaryMathRowType)m_data[25]; }
         set { m_data[25] = value; }
      }
      public ElementSimplicity ElementSimplicity {
         // An unset element reads as Simple, so readers treat it as simple until something sets
         // another value.
         get { if (m_data[26] == null) return ElementSimplicity.Simple; return (ElementSimplicity)m_data[26]; }
         set { m_data[26] = value; }
      }

      // NEAT attributes:
      public int HighlightOffset {
         // Unset offsets read as 0, the same as an offset explicitly set to 0.
         get { if (m_data[27] == null) return 0; return (int)m_data[27]; }
         set { m_data[27] = value; }
      }
      public int OptionalEndingHighlightOffset {
         get { if (m_data[28] == null) return 0; return (int)m_data[28]; }
         set { m_data[28] = value; }
      }

      /// <summary>
      /// The 29 slots match indices 0 through 28 above. Int, bool and enum values are boxed when
      /// stored. A slot holding the wrong type would throw InvalidCastException in its getter.
      /// </summary>
      object[] m_data = new object[29];   // possible types for these wide ranging from bool, int, string, to Element 
   }
}
