/*
 * A summary file created under a root path, then written entry by entry.
 */
namespace CydaVan.ReportDetails;


public interface ISummary
{
    string Path { get; set; }

    void Create(string rootPath);

    void Write(string entry);

    void WriteLine();
}
