/*
 * Runs commands through a Windows service named vApp2Service. Each public helper stores a command
 * line in the shared static serviceCmd, starts the service and sends the line over the named pipe
 * vApp2Pipe. It then waits for the service to connect back on vApp2PipeResp with one reply line,
 * stops the service and parses the reply. serviceCmd, cancelSource and token are static and reused
 * by every call, so only one exchange may run at a time. A missing or failed reply leaves the
 * result at the empty string the helper set beforehand.
 */
using System;
using System.ServiceProcess;
using System.IO.Pipes;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace vApp2
{
    class clsService
    {
        private static CancellationTokenSource cancelSource = null;
        private static CancellationToken token;

        private static clsServiceCmd serviceCmd = new clsServiceCmd();

        /// <summary>
        /// Starts the service only from Stopped and then blocks with no time limit until it reports
        /// Running; any other state, such as a pending start, is left alone.
        /// </summary>
        public static void serviceStart()
        {
            using ServiceController service = new ServiceController("vApp2Service", Environment.MachineName);
            if (service.Status == ServiceControllerStatus.Stopped)
            {
                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running);
            }
        }

        /// <summary>
        /// Stops only from Running and waits without a limit for Stopped, so the helpers' second
        /// stop after a failed exchange finds the service already stopped and returns.
        /// </summary>
        public static void serviceStop()
        {
            using ServiceController service = new ServiceController("vApp2Service");
            if (service.Status == ServiceControllerStatus.Running)
            {
                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped);
            }
        }

        /// <summary>
        /// Sends serviceCmd.command on "vApp2Pipe", then serves "vApp2PipeResp" and reads one line
        /// into serviceCmd.result. The caller blocks until both steps end, or until the service
        /// has not answered within 5 s.
        /// </summary>
        public static void serviceRunCommand()
        {
            // Windows7の通信に関するアカウント制御を避けるためすべてのユーザに許可を与える
            
            cancelSource = new CancellationTokenSource(5000);
            token = cancelSource.Token;

            Task.Run(async () =>
            {
                // Exceptions that are neither I/O errors nor timeouts and occur before the 5 s
                // deadline are not caught below; they reach the caller wrapped by Wait.
                try
                {
                    PipeSecurity ps = CreateSystemIOPipeSecurity();
                    using (NamedPipeClientStream pipeClient =
                        new NamedPipeClientStream(".", "vApp2Pipe", PipeDirection.InOut, PipeOptions.Asynchronous))
                    {
                        // Throws TimeoutException if the service has not opened its pipe within
                        // 500 ms, which the catch filter below handles.
                        await pipeClient.ConnectAsync(500);
                        using (StreamWriter writer = new StreamWriter(pipeClient))
                        {
                            // Disposing the writer at the end of this block flushes the line and
                            // closes the client pipe before the response server is created.
                            await writer.WriteLineAsync(serviceCmd.command);
                        }
                    }
                    // Single-instance server with a 16 KiB in buffer and a 1 KiB out buffer; ps is
                    // null off Win32NT, so no explicit access rule is applied there.
                    using (NamedPipeServerStream pipeServer =
                        new NamedPipeServerStream("vApp2PipeResp", PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 1024 * 16, 1024, ps, HandleInheritability.Inheritable))
                    {
                        // Closing the pipe ends the wait where the pipe does not watch the token once waiting (Mono).
                        token.Register(pipeServer.Dispose);
                        await pipeServer.WaitForConnectionAsync(token);
                        using (StreamReader reader = new StreamReader(pipeServer))
                        {
                            serviceCmd.result = await reader.ReadLineAsync();
                        }
                    }
                }
                catch (Exception e) when (e is IOException || e is TimeoutException || token.IsCancellationRequested)
                {
                    // An I/O failure on either pipe, or no answer in time, stops the service, and
                    // the caller then sees the default result.
                    serviceStop();
                }
            }, token).Wait();
        }

        private static PipeSecurity CreateSystemIOPipeSecurity()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return null;
            PipeSecurity pipeSecurity = new PipeSecurity();

            // Allow authenticated users read and write access to the pipe.
            var everyoneSid = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
            pipeSecurity.SetAccessRule(new PipeAccessRule(everyoneSid, PipeAccessRights.ReadWrite, AccessControlType.Allow));

            return pipeSecurity;
        }

        public static int ServiceAddRoute(string account, string ipAddress, string NetMask)
        {
            int number = -1;
            serviceCmd.command = string.Format("AddRouting,{0},{1},{2}", account, ipAddress, NetMask); 
            // Cleared first so that a reply that never arrives parses as a failure instead of
            // reusing the previous call's result.
            serviceCmd.result = "";
            serviceStart();
            serviceRunCommand();
            serviceStop();

            // A reply that is not an integer, including the empty default, maps to -1; a reply of
            // "7" maps to 7.
            if (!int.TryParse(serviceCmd.result, out number))
            {
                number = -1;
            }
            return number;
        }

        public static bool ServiceSetRegistry(int value)
        {
            serviceCmd.command = string.Format("SetRegistry,{0}", value);
            serviceCmd.result = "";
            serviceStart();
            serviceRunCommand();
            serviceStop();

            // Only the exact, case-sensitive reply "True" counts as success.
            if (serviceCmd.result != "True") return false;
            return true;
        }
    }
}
