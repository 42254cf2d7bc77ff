/*
 * Builds the service collection. The given config and a weak-reference messenger are registered as
 * fixed instances. The notification and rule providers, the screen-reader communicator and
 * telemetry are singletons, and the four view models are transients.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using NotificationViewer.Services;
using NotificationViewer.ViewModels;

namespace NotificationViewer
{
    // The program's services and view models; App adds the windows and the window manager.
    public static class AppServices
    {
        public static ServiceCollection Create(IAppConfig appConfig)
        {
            var services = new ServiceCollection();
            services.AddSingleton(appConfig);
            // WeakReferenceMessenger holds recipients weakly, so view models that register with it
            // are not kept alive by the messenger.
            services.AddSingleton<IMessenger>(new WeakReferenceMessenger());
            services.AddSingleton<INotificationProvider, NotificationProvider>();
            services.AddSingleton<IRuleProvider, RuleProvider>();
            services.AddSingleton<IJawsCommunicator, JawsCommunicator>();
            services.AddSingleton<ITelemetry, Telemetry>();
            services.AddTransient<HistoryViewModel>();
            services.AddTransient<ManageRulesViewModel>();
            services.AddTransient<CreateRuleViewModel>();
            services.AddTransient<NameYourRuleViewModel>();
            return services;
        }
    }
}
