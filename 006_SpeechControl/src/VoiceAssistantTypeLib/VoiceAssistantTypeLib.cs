#pragma warning disable 1591

namespace VoiceAssistantTypeLib
{
    using System.Runtime.InteropServices;
    
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("95A6F533-1913-4DDF-81E1-A3E22CA19636")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifierAttribute()]
    public interface IMicrophonesCollection
    {
        
        void GetCount(out int count);
        
        void GetMicrophoneAt([System.Runtime.InteropServices.In] int index, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IMicrophone microphone);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("EB1A1196-CD58-447B-98D5-76903590DE52")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifierAttribute()]
    public interface IMicrophone
    {
        
        void GetId([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string id);
        
        void GetFriendlyName([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string name);
        
        void GetIsDefault(out int isDefault);
        
        void GetIsBluetooth(out int isBluetooth);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("D936B07E-F02F-49CF-BDC1-B960CE6FD0B4")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifierAttribute()]
    public interface ICanceledEventArgs : VoiceAssistantTypeLib.IEventArgs
    {
        
        void GetErrorCode(out VoiceAssistantTypeLib.CancellationErrorCodes errorCode);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("8A0BFB5B-7B2F-45D5-93BC-604E712C687E")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifierAttribute()]
    public interface ISpeechRecognizingEventArgs : VoiceAssistantTypeLib.IEventArgs
    {
        
        void GetRecognizedText([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string recognizedText);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("F3660956-4B8A-4CFA-AD63-D04DCBD11533")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifierAttribute()]
    public interface ISpeechRecognizedEventArgs : VoiceAssistantTypeLib.IEventArgs
    {
        
        void GetRecognizedText([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string recognizedText);
    }
    
    [TypeIdentifierAttribute("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.CancellationErrorCodes")]
    public enum CancellationErrorCodes
    {
        
        CancellationErrorCodes_NoError = 0,
        
        CancellationErrorCodes_AuthenticationFailure = 1,
        
        CancellationErrorCodes_BadRequest = 2,
        
        CancellationErrorCodes_TooManyRequests = 3,
        
        CancellationErrorCodes_Forbidden = 4,
        
        CancellationErrorCodes_ConnectionFailure = 5,
        
        CancellationErrorCodes_ServiceTimeout = 6,
        
        CancellationErrorCodes_ServiceError = 7,
        
        CancellationErrorCodes_ServiceUnavailable = 8,
        
        CancellationErrorCodes_RuntimeError = 9,
        
        CancellationErrorCodes_KeyServiceError = 10,
    }
}
