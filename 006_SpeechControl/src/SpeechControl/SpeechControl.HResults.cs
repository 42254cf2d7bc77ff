namespace SpeechControl
{
    /// <summary>
    /// Speech Control COM error codes
    /// Note that these match error code structures you will see in the event viewer, such as HREsult
    /// </summary>
    public enum SpeechControlHResults
    {
        E_FIRST = -2075193344,
        E_SPEECH_SERVICE = -2075193342,//E_FIRST + 10 - 8;
        E_WAKE_WORD = -2075193341,//E_FIRST + 11 - 8;
        E_RECOGNIZE_ONCE = -2075193340,// E_FIRST + 12 - 8;
        E_ALREADY_INITIALIZED = -2075193339,// E_FIRST + 13 - 8;
        E_NOT_INITIALIZED = -2075193338,// E_FIRST + 14 - 8;
        E_ALREADY_ENABLED = -2075193337,// E_FIRST + 15 - 8;
        E_NOT_ENABLED = -2075193336,// E_FIRST + 16 - 8;
        E_CLIENT_ALREADY_ATTACHED = -2075193335,// E_FIRST + 17 - 8;
        E_CLIENT_NOT_ATTACHED = -2075193334,// E_FIRST + 18 - 8;
        E_ALREADY_IN_SESSION = -2075193333,// E_FIRST + 19 - 8;
        E_MICROPHONE_NOT_FOUND = -2075193332,// E_FIRST + 20 - 8;
        E_CS_FAILED_TO_LOCK = -2075193331,// E_FIRST + 21 - 8; //failed to lock control speech to be voice assistant for keyservice.
        E_NO_ACTION_PERFORMED = -2075193330, // E_FIRST + 22 - 8; //no command was actionable.
        E_IGNORE_RECOGNIZE = -2075193328, // E_FIRST + 24 - 8; //cs speech error ignore.
        E_KEYSERVICE_ERROR = -2075193327, // E_FIRST + 25 - 8; //something went wrong in cs or keyservice.
        E_LANGUAGERECOGNITION_ERROR = -2075193326 // E_FIRST + 26 - 8;
    };
}
