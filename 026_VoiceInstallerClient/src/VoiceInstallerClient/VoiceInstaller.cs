using System;
using System.IO.Pipes;
using System.Text;
using System.Diagnostics;
using SyraRex;

namespace VoiceInstallerClient
{
    /// <summary>
    /// Client end of the "FS-GetVoices-Pipe" protocol. Each "install" or "uninstall" request gets
    /// exactly one reply holding the msiexec exit code as text, and an empty message or "exit" ends
    /// the session.
    /// </summary>
    internal class VoiceInstaller
    {
        #region Properties and Vars
        //Message Size Limits
        const Int32 maxBufferSize = 300;
        #endregion
        #region Pipe Server Communication
        #region Pip Message Processing
        //This will be your looping method to continually listen and send commands
        public void CommunicateWithTheServer()
        {
            using (NamedPipeClientStream namedPipeClient = new NamedPipeClientStream(".", "FS-GetVoices-Pipe", PipeDirection.InOut))
            {
                //try to establish a connection and if it fails fail gracefully
                try
                {
                    namedPipeClient.Connect(500); //establish a blocking connection for 500 ms
					Logging.FSLog(Logger.VoiceInstaller, "Connection established.");
				}
                catch (Exception e)
                {
					Logging.FSLogError(Logger.VoiceInstaller, "Failed to establish connection.");
					Logging.FSLogError(Logger.VoiceInstaller, e);
					return;
				}

                // Message read mode can only be set once the pipe is connected, so this must come
                // after Connect.
                namedPipeClient.ReadMode = PipeTransmissionMode.Message;
                string serverCommand = null;
                //This will execute as long as there is a connection and will exit if the connection is broken since we cannot respond without one
                while (true)
                {
                    //This is what processes the message from the server and turns it into a string.
                    serverCommand = ProcessServerMessage(namedPipeClient);

					Logging.FSLog(Logger.VoiceInstaller, "Recieved command: {0}", serverCommand);

                    //Break it apart for use with our command/data logic
                    string[] serverCommandParts = serverCommand.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                    for (var commandCounter = 0; commandCounter < serverCommandParts.Length; commandCounter++)
                    {
                        // Strips spaces and NUL padding from each part.
                        serverCommandParts[commandCounter] = serverCommandParts[commandCounter].Trim(new Char[] { ' ', '\0' });
                    }

                    //Check to see if we are exiting
                    if (serverCommandParts.Length == 0 || string.Compare(serverCommandParts[0].ToLower(), "exit") == 0)
                    {
                        break;
                    }
                    //Check our command logic
                    byte[] clientReply;
                    if (string.Compare(serverCommandParts[0].ToLower(), "install") == 0)
                    {
                        clientReply = Encoding.UTF8.GetBytes(InstallVoice(serverCommandParts[1]).ToString());
                    }
                    else if (string.Compare(serverCommandParts[0].ToLower(), "uninstall") == 0)
                    {
                        clientReply = Encoding.UTF8.GetBytes(UninstallVoice(serverCommandParts[1]).ToString());
                    }
                    else
                    {
                        clientReply = Encoding.UTF8.GetBytes("Unsupported Command");
                    }

                    //Respond with our custom message
                    try
                    {
                        namedPipeClient.Write(clientReply, 0, clientReply.Length);
                        namedPipeClient.Flush();
                    }
                    catch (Exception e)
                    {
                        Logging.FSLogError(Logger.VoiceInstaller, "Error writing to the pipe.");
                        Logging.FSLogError(Logger.VoiceInstaller, e);
                        //If we fail to respond, we fall though so we can break the connection and exit peacefully
                        break;
                    }
                }
				Logging.FSLog(Logger.VoiceInstaller, "Closing connection.");
            }
        }

        string ProcessServerMessage(NamedPipeClientStream namedPipeClient)
        {
            StringBuilder messageBuilder = new StringBuilder();
            string tempStringBits = string.Empty;

            var readMessageSizeLimitedByteArray = new Byte[maxBufferSize];
            do
            {
                int bytesRead = namedPipeClient.Read(readMessageSizeLimitedByteArray, 0, readMessageSizeLimitedByteArray.Length);
                tempStringBits = Encoding.UTF8.GetString(readMessageSizeLimitedByteArray, 0, bytesRead);
                messageBuilder.Append(tempStringBits);
            }
            while (!namedPipeClient.IsMessageComplete);
            return messageBuilder.ToString();
        }
        #endregion
        #endregion
        #region Voice Installer
        private int InstallVoice(string vocalizerExpressiveMSI)
        {
            // A quote would end the quoted path early and turn the rest into extra msiexec
            // arguments. A null path still passes and formats as an empty string.
            if (vocalizerExpressiveMSI != null && vocalizerExpressiveMSI.Contains("\""))
            {
                return -1;
            }

            Process msiProcess = new Process();
            msiProcess.StartInfo.FileName = "msiexec";
            // /qn runs with no UI, so no dialog can leave WaitForExit blocked.
            msiProcess.StartInfo.Arguments = string.Format("/qn /i \"{0}\"", vocalizerExpressiveMSI);

            try
            {
                msiProcess.Start();
                msiProcess.WaitForExit();
            }
            catch (Exception esc)
            {
                Logging.FSLogError(Logger.VoiceInstaller, esc);
                return -1;
            }

            // This is the real msiexec exit code. -1 means the input was rejected or the process
            // failed to start.
            return msiProcess.ExitCode;
        }

        private int UninstallVoice(string productCode)
        {
            // Only a string that parses as a GUID reaches the msiexec command line, so nothing
            // else can be added to the arguments.
            if (!Guid.TryParse(productCode, out _))
            {
                return -1;
            }

            Process msiProcess = new Process();
            msiProcess.StartInfo.FileName = "msiexec";
            // Doubled braces are literal braces, so the parsed code is wrapped in a single pair.
            msiProcess.StartInfo.Arguments = string.Format("/qn /x {{{0}}} REBOOT=ReallySuppress", productCode);

            try
            {
                msiProcess.Start();
                msiProcess.WaitForExit();
            }
            catch (Exception esc)
            {
                Logging.FSLogError(Logger.VoiceInstaller, esc);
                return -1;
            }

            return msiProcess.ExitCode;
        }        

        #endregion

    }
}
