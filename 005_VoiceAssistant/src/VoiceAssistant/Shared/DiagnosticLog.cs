/*
 * Keeps a rolling JSON file of diagnostic records under the user's roaming application data, in a
 * subfolder named after the major version. AddRecordAsync moves the work to the thread pool, where
 * InternalAddRecord reads the whole file through ReadFile, drops the oldest entry when full,
 * appends the record and rewrites the file. The lock is per instance, so it only orders writes
 * made through the same DiagnosticLog object.
 */
using SyraRex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text.Json;
using System.Threading.Tasks;
using VoiceAssistant.Shared.Diagnostic;

namespace VoiceAssistant.Shared
{
  public class DiagnosticLog
  {
    private static readonly int MaxLogEntries = 100;

    static readonly JsonSerializerOptions _jsonSerializerOptions = new JsonSerializerOptions
    {
      WriteIndented = true           
    };

    private string _filePath;
    private object _lock = new object();

    public DiagnosticLog()
    {
      // With major version 2 the path ends in \2\DiagnosticLog.json.
      _filePath = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "NordaVo\\VoiceAssistant", SpeechControlConstants.SpeechControlConstants.VoiceAssistantMajorVersionStr.ToString(), "DiagnosticLog.json");
    }
    public async Task AddRecordAsync(DiagnosticRecord record)
    {
      await Task.Run(() => InternalAddRecord(record)).ConfigureAwait(false);
    }

    private void InternalAddRecord(DiagnosticRecord record)
    {
      lock(_lock)
      {
        var diagnosticLog = ReadFile() ?? new DiagnosticLogRecord();
        try
        {
            // Holds the log at MaxLogEntries: with 100 stored, index 0 (the oldest) is removed and
            // the new record brings the count back to 100; only one entry is dropped per call.
            if (diagnosticLog.DiagnosticLog.Count >= MaxLogEntries)
            {
              diagnosticLog.DiagnosticLog.RemoveAt(0);
            }
            diagnosticLog.DiagnosticLog.Add(record);
        }
        catch (Exception ex)
        {
          Logging.FSLogError(LogSpeechControl.General, "Failed adding record to Diagnostic Log.");
          diagnosticLog.Error = ex.ToString();
        }

            try
            {
                var jsonString = JsonSerializer.Serialize(diagnosticLog, _jsonSerializerOptions);
                var path = Path.GetDirectoryName(_filePath);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path ?? String.Empty);
                }
                File.WriteAllText(_filePath, jsonString);
            }
            catch (Exception ex)
            {
                Logging.FSLogError(LogSpeechControl.General, "Error writing Voice Assistant Diagnostic Log Json File." + ex.ToString());
            }
        }
    }

    /// <summary>
    /// Never returns null: on a read or parse failure it returns an empty log holding the exception
    /// text, so the following write replaces the file's earlier entries with that error and the new
    /// record.
    /// </summary>
    private DiagnosticLogRecord ReadFile()
    {
      var result = new DiagnosticLogRecord();
      var jsonString = "";
      try
      {
        if (File.Exists(_filePath))
        {
          jsonString = File.ReadAllText(_filePath);
        }
      }
      catch (Exception ex)
      {
        Logging.FSLogError(LogSpeechControl.General, "Cannot read " + _filePath);
        result.Error = ex.ToString();
        return result;
      }

      if (string.IsNullOrWhiteSpace(jsonString))
        return result;

      try
      {
        var fileRead = JsonSerializer.Deserialize<DiagnosticLogRecord>(jsonString);
        if (fileRead != null)
          result = fileRead;
      }
      catch (Exception ex)
      {
        Logging.FSLogError(LogSpeechControl.General, "Error desrializging from " + _filePath);
        result.Error = ex.ToString();
        return result;
      }
      return result;
    }

    /// <summary>
    /// Root object of the file; Error carries read or add failure text and is written back to the
    /// file along with the entries.
    /// </summary>
    class DiagnosticLogRecord
    {
      public List<DiagnosticRecord> DiagnosticLog { get; set; } = new List<DiagnosticRecord>();

      public string Error { get; set; } = string.Empty;
    }
  }
}
