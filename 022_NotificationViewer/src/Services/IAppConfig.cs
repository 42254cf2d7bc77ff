/*
 * Exposes read-only configuration: a language code, user and shared settings paths, and debug and
 * rules flags.
 */
namespace NotificationViewer.Services
{
    public interface IAppConfig
    {
        public string Language          { get; }
        public string UserSettingsPath  { get; }
        public string SharedSettingsPath{ get; }
        public bool   DebugMode         { get; }
        public bool   EnableRules       { get; }
    }
}
