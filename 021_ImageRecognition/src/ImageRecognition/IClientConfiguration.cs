/*
 * Read-only client settings: language, server name, connection timeout, product name and version,
 * auth type, edition and age group.
 */
namespace ImageRecognition;

using Interop.ImageRecognition;
using System;

public interface IClientConfiguration
{
    string Language { get; }
    string ServerName { get; }
    TimeSpan ConnectionTimeout { get; }
    string ProductName { get; }
    string ProductVersion { get; }
    string ClientAuthType { get; }
    string ClientEdition { get; }
    PSAgeGroup AgeGroup { get; }
}
