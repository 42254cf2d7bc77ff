/*
 * Declares two endpoint definition types, one for the language understanding service and one for
 * the speech service, plus an enum that records where a definition came from. Both types are
 * filled either through their full constructors or by JSON deserialization from the override file,
 * which then stamps the source.
 */
namespace VoiceAssistant.Shared
{
  public enum ServiceDefinitionSource
  {
    /// <summary>
    /// Zero is the default, so a definition deserialized without a source value counts as Defaults.
    /// </summary>
    Defaults = 0,
    OnlineKeyService = 1,
    OverrideFile = 2
  }

  // Note Microsoft's Json Deserializer requires both a default constructor and getter/setter on the fields. If the setter is missing then the deserializer silently leaves the field null without any error.
  public sealed class LuisEndpointServiceDefinition
  {
    public LuisEndpointServiceDefinition() { }
    public LuisEndpointServiceDefinition(string friendlyName, string endpoint, string key, string slot, string language, string product, string appId, ServiceDefinitionSource source = ServiceDefinitionSource.Defaults)
    {
      this.friendlyName = friendlyName;
      this.endpoint = endpoint;
      this.key = key;
      this.slot = slot;
      this.language = language;
      this.product = product;
      this.appId = appId;
      this.source = source;
    }

    /// <summary>
    /// Every string starts empty, so only an explicit JSON null or a null constructor argument
    /// leaves one null.
    /// </summary>
    public string friendlyName { get; set; } = "";
    public string endpoint { get; set; } = "";
    public string key { get; set; } = "";
    public string slot { get; set; } = "";
    public string language { get; set; } = "";
    public string product { get; set; } = "";
    public string appId { get; set; } = "";
    public ServiceDefinitionSource source { get; set; }
  }
  public sealed class SpeechEndpointServiceDefinition
  {
    public SpeechEndpointServiceDefinition() { }
    public SpeechEndpointServiceDefinition(string friendlyName, string subscriptionKey, string subscriptionKeyRegion, string language, string product, ServiceDefinitionSource source = ServiceDefinitionSource.Defaults)
    {
      this.friendlyName = friendlyName;
      this.subscriptionKey = subscriptionKey;
      this.subscriptionKeyRegion = subscriptionKeyRegion;
      this.language = language;
      this.product = product;
      this.source = source;
    }

    /// <summary>
    /// Same empty-string defaults as the language endpoint definition above.
    /// </summary>
    public string friendlyName { get; set; } = "";
    public string subscriptionKey { get; set; } = "";
    public string subscriptionKeyRegion { get; set; } = "";
    public string language { get; set; } = "";
    public string product { get; set; } = "";
    public ServiceDefinitionSource source { get; set; }
  }
}
