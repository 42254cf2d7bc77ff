/*
 * Starts the viewer. It parses the command line, shuts down if another instance is already
 * running, sets the localization language, builds the dependency-injection container, hooks up
 * telemetry and shows the history window. On exit the container is disposed.
 */
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using NotificationViewer.Localization;
using NotificationViewer.Services;
using NotificationViewer.Views;
using NotificationViewer.Views.Behaviors;

namespace NotificationViewer
{
    // The screen reader starts NotificationViewer.exe [/debug] [/language=xxx] [/userSettings=path] [/sharedSettings=path] [/enableRules].
    public partial class App : Application
    {
        private ServiceProvider? m_services;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var commandLine = new CommandLine(e.Args);

            // A second instance hands over to the first one and ends.
            if (!new SingleInstancePolicy(this).TryEnforce())
            {
                Shutdown();
                return;
            }

            // Runs before any window is resolved or shown.
            new PoLocalizer().InitializeAssembly(commandLine.Language);

            // The parsed CommandLine serves as the IAppConfig that AppServices registers.
            ServiceCollection services = AppServices.Create(commandLine);
            services.AddSingleton<IWindowManager, WindowManager>();
            // Windows are registered as transient, so each resolve builds a new window instance.
            services.AddTransient<HistoryWindow>();
            services.AddTransient<ManageRulesWindow>();
            services.AddTransient<CreateRuleWindow>();
            services.AddTransient<NameYourRuleWindow>();
            services.AddTransient<NotificationDetailsWindow>();
            m_services = services.BuildServiceProvider();

            ITelemetry telemetry = m_services.GetRequiredService<ITelemetry>();
            // A static property hands the telemetry singleton to TelemetryBehavior, which does not
            // get it from the container.
            TelemetryBehavior.TelemetryService = telemetry;
            telemetry.Submit(TelemetryDataPointName.Session);
            // One Crash data point is sent for each unhandled dispatcher exception. Handled is not
            // set, so the exception keeps its normal course.
            DispatcherUnhandledException += (_, _) => telemetry.Submit(TelemetryDataPointName.Crash);

            m_services.GetRequiredService<IWindowManager>().Show<HistoryWindow>();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // m_services is still null when the second-instance path shut down before the
            // container was built.
            m_services?.Dispose();
            base.OnExit(e);
        }
    }
}
