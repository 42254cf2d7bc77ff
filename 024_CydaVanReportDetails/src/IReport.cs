/*
 * Describes a report that collectors write under RootPath. Each collector adds its stored files to
 * CollectionManifest, keyed by collector name, as lists of byte-array and string pairs. A summary,
 * an error file and zipping complete it.
 */
namespace CydaVan.ReportDetails;

using System;
using System.Collections.Generic;

public interface IReport
{
    string RootPath { get; }
    string RootName { get; set; }
    string LogFileName { get; set; }
    string ReportDateTime { get; set; }
    string UserTempPath { get; }
    string ZipDirPath { get; }

    ISummary Summary { get; }

    IDictionary<string, IList<Tuple<byte[], string>>> CollectionManifest { get; }

    void Initialize(string userTempPath);

    void Generate(IProgress<int> progress);

    void WriteErrorFile(string errorMessage);

    void Zip(Action stopLogging);
}
