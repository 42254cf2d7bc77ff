using System;
using System.IO;
using SyraRex;

namespace CydaVan.ReportDetails
{
  public class Summary : ISummary
  {
    /// <summary>
    /// Hold the path of the summary file.
    /// </summary>
    private string _Path { get; set; }

    /// <summary>
    /// Name of the summary file.
    /// </summary>
    public string Name
    {
      get
      {
        lock (m_lock)
        {
          return _Name;
        }
      }
      set
      {
        lock (m_lock)
        {
          _Name = value;
        }
      }
    }

    /// <summary>
    /// Path of the summary file.
    /// </summary>
    public string Path
    {
      get
      {
        lock (m_lock)
        {
          return _Path;
        }
      }
      set
      {
        lock (m_lock)
        {
          _Path = value;
        }
      }
    }

    /// <summary>
    /// Create an empty summary file in the given root directory.
    /// </summary>
    public void Create(string rootPath)
    {
      lock (m_lock)
      {
        try
        {
          Path = System.IO.Path.Combine(rootPath, Name);
          using (new StreamWriter(Path))
          {
          }
        }
        catch (Exception e)
        {
          Logging.FSLogError(Logger.General, "Unable to create Summary file.\nError Message:{0}", e.Message);
        }
      }
    }

    /// <summary>
    /// Append an entry to the summary file.
    /// </summary>
    public void Write(string entry)
    {
      lock (m_lock)
      {
        if (string.IsNullOrEmpty(entry)) return;
        if (string.IsNullOrEmpty(Path)) return;

        using (var writer = new StreamWriter(Path, true))
        {
          writer.WriteLine(entry);
        }
      }
    }

    /// <summary>
    /// Append an empty line to the summary file.
    /// </summary>
    public void WriteLine()
    {
      lock (m_lock)
      {
        if (string.IsNullOrEmpty(Path)) return;

        using (var writer = new StreamWriter(Path, true))
        {
          writer.WriteLine();
        }
      }
    }

    /// <summary>
    /// Object responsible for enforcing exclusive access.
    /// </summary>
    private readonly object m_lock = new object();

    private string _Name { get; set; } = "Summary.txt";

    public Summary()
    {
    }
  }
}
