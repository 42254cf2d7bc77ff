// The namespace that FSLogs, GroupPolicies, License, InstalledProducts and InstallationLogs import; they use nothing from it.
namespace CydaVan.ReportDetails.Writers
{
}
