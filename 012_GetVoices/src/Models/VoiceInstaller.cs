/*
 * Runs installs and uninstalls in a separate VoiceInstaller.exe process reached over a named pipe.
 * The constructor creates a message-mode server pipe, starts an asynchronous wait for a client and
 * launches the worker. It then blocks for up to StartStopTimeout until the connection callback
 * signals, and throws on timeout. Each command is written as one UTF-8 "verb|argument" message,
 * and the call blocks until the reply is read and parsed as an integer. Dispose sends "exit",
 * waits for the worker, then releases the process and the pipe. All calls share the one pipe.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Text;
using System.Threading;
using SyraRex;

namespace GetVoices.Models
{
    internal class VoiceInstaller : IDisposable
    {
        /// <summary>
        /// Size of each read chunk in bytes; longer replies are read in several chunks.
        /// </summary>
        private static readonly int MaxBufferSize = 300;
        /// <summary>
        /// Milliseconds, used both for the connection wait and for the exit wait.
        /// </summary>
        private static readonly int StartStopTimeout = 3000;
        private NamedPipeServerStream m_installerPipe;
        private Process m_workerProcess;
        private ManualResetEvent m_workerStarted = new ManualResetEvent(false);
        private bool disposed;

        public VoiceInstaller()
        {
            try
            {
                // One instance allowed; message mode makes each write one message so
                // IsMessageComplete marks the end of a reply; Asynchronous is needed for
                // BeginWaitForConnection.
                m_installerPipe = new NamedPipeServerStream("FS-GetVoices-Pipe",
                                                            PipeDirection.InOut,
                                                            1,
                                                            PipeTransmissionMode.Message,
                                                            PipeOptions.Asynchronous);
                m_installerPipe.BeginWaitForConnection(WaitForConnectionCallBack, this);
                StartWorkerProcess();
                // StartWorkerProcess only logs its own failures, so a worker that never launches
                // surfaces here as this timeout.
                if (!m_workerStarted.WaitOne(StartStopTimeout))
                {
                    throw new Exception("Timeout waiting on worker process.");
                }
            }
            catch (Exception e)
            {
                Logging.FSLogError(Logger.General, "An error occurred while attempting to initialize the VoiceInstaller.");
                Logging.FSLogError(Logger.General, e);
                // The pipe is closed before rethrowing because the caller receives no instance and
                // Dispose will never run.
                m_installerPipe.Close();
                throw;
            }
        }

        public int InstallVoice(string installerPath)
        {
            // For example, "install|" followed by the full installer path; the worker splits on
            // the bar.
            string command = "install|" + installerPath;
            SendCommand(command);
            return ProcessResponse();
        }

        public int UninstallVoice(string productCode)
        {
            string command = "uninstall|" + productCode;
            SendCommand(command);
            return ProcessResponse();
        }

        private int ProcessResponse()
        {
            StringBuilder responseBlock = new StringBuilder();
            try
            {
                string partialMessage = string.Empty;
                byte[] responseBuffer = new byte[MaxBufferSize];

                // Deal with fragmentation in case the response exceeds the 
                // amount of data our buffer can hold.
                do
                {
                    // Reads chunks until the pipe reports the current message complete, appending
                    // each decoded chunk.
                    m_installerPipe.Read(responseBuffer, 0, responseBuffer.Length);
                    partialMessage = Encoding.UTF8.GetString(responseBuffer);
                    responseBlock.Append(partialMessage);
                } while (!m_installerPipe.IsMessageComplete);
            }
            catch (Exception e)
            {
                Logging.FSLogError(Logger.General, "Failed to process response.");
                Logging.FSLogError(Logger.General, e);
            }

            // Returns the worker's numeric reply; a failed read or non-numeric text yields -1.
            if (int.TryParse(responseBlock.ToString(), out int response))
            {
                return response;
            }

            return -1;
        }

        private void SendCommand(string command)
        {
            try
            {
                byte[] buffer = Encoding.UTF8.GetBytes(command);
                m_installerPipe.Write(buffer, 0, buffer.Length);
                m_installerPipe.Flush();
            }
            catch (Exception e)
            {
                Logging.FSLogError(Logger.General, "Failed to send command: {0}", command);
                Logging.FSLogError(Logger.General, e);
            }
        }

        private void StartWorkerProcess()
        {
            try
            {
                string assemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string workerPath = Path.Combine(assemblyLocation, "VoiceInstaller.exe");

                ProcessStartInfo procInfo = new ProcessStartInfo();
                procInfo.UseShellExecute = true;
                procInfo.FileName = workerPath;
                procInfo.WindowStyle = ProcessWindowStyle.Hidden;
                procInfo.CreateNoWindow = true;
                m_workerProcess = Process.Start(procInfo);
            }
            catch (Exception e)
            {
                Logging.FSLogError(Logger.General, e);
            }
        }

        private void StopWorkerProcess()
        {
            try
            {
                // The exit command goes over the pipe, and the wait is bounded so Dispose cannot
                // hang on a stuck worker.
                SendCommand("exit");
                m_workerProcess.WaitForExit(StartStopTimeout);
            }
            catch (Exception e)
            {
                Logging.FSLogError(Logger.General, e);
            }
        }

        private void WaitForConnectionCallBack(IAsyncResult result)
        {
            try
            {
                m_installerPipe.EndWaitForConnection(result);
                // Releases the constructor's wait; if the connection fails this never happens and
                // the constructor times out.
                m_workerStarted.Set();
            }
            catch (Exception e)
            {
                Logging.FSLogError(Logger.General, e);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // The worker is stopped before the pipe is disposed, because the exit command
                // needs the open pipe.
                StopWorkerProcess();
                m_workerProcess.Dispose();
                m_installerPipe.Dispose();
            }

            disposed = true;
        }

        #endregion
    }
}
