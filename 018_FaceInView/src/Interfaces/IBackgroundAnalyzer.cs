/*
 * Requests background descriptions from streamed image data and tracks temporary-file processing.
 */
using System.IO;

namespace FaceInView.Interfaces;

public interface IBackgroundAnalyzer
{
    bool FileIsProcessing { get; set; }
    void CleanUpTempFile();
    void RequestBackgroundDescription(MemoryStream stream);
}
