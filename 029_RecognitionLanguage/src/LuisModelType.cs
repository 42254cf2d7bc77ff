namespace Recognition.Language
{
    /// <summary>The LUIS v3 "modelTypeId" of an entity's $instance metadata.</summary>
    internal enum LuisModelType : long
    {
        Unknown = 0,
        Bot = 2,
        List = 5,
        Regex = 8
    }
}
