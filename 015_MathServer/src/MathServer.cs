/*
 * Declares the COM-visible server contract. Callers set settings directories, braille code,
 * languages, navigation and speech options and an enable switch, then request spoken descriptions
 * or braille for a MathML string, or open a viewer on it. Also imports the standard COM
 * IProvideClassInfo interface for fetching a class's type information.
 */
using System;
using System.Runtime.InteropServices;
using MathServer.MathCAT;

namespace MathServer
{
    #region IMathServer - COM visible interface

    /// <summary>
    /// Managed C# interface that is visible to COM.
    /// </summary>
    [Guid(MathServerCOMGuids.IMathServerGUID)]
    [ComVisible(true)]
    public interface IMathServer
    {
        void SetSettingsBaseDirectories(string userSettingsBaseDirectory, string defaultSettingsBaseDirectory);

        void SetSettingsDirectories(string userSettingsDirectory, string defaultSettingsDirectory);

        void SetBrailleCode(string brailleCode);

        string GetDescription(string mathML);

        string GetBraille(string mathML);

        void ShowMathViewer(string mathML);

        void SetSpeechLanguage(ushort langId);

        void SetBrailleLanguage(ushort langId, string languageTLA);

        void SetNavigationMode(int navigationMode);

        void SetNavigationVerbosity(int navigationVerbosity);

        void SetNavigationAutoZoom(int navigationAutoZoom);

        void SetSpeechStyle(int speechStyle);

        void SetSpeechVerbosity(int speechVerbosity);

        void SetBrailleNavigation(int brailleNavigation);

        void SetMathCatBrailleCode(int brailleMathCode);

        void SetIsMathCatEnabled(bool isEnabled);

        void ResetCache();
    }

    #endregion

    [ComImport]
    [Guid("B196B283-BAB4-101A-B69C-00AA00341D07")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IProvideClassInfo
    {
        /// <summary>
        /// With PreserveSig the HRESULT comes back as the int result instead of being thrown, so
        /// callers must check it before using the out pointer.
        /// </summary>
        [PreserveSig]
        int GetClassInfo(out IntPtr typeInfoPtr);
    }
}
