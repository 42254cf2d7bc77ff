/*
 * Button sets a simple dialog can show: OK, OK/Cancel or Yes/No.
 */
namespace GetVoices.Views
{
    public enum SimpleDialogStyle
    {
        OK,
        OKCancel,
        YesNo
    }
}
