/*
 * Runs a service whose background loop serves the named pipe vApp2Pipe one client at a time. Each
 * connection sends one comma-separated line, the command goes to AddRouting or SetRegistry, and
 * the reply is sent by connecting as a client to a second pipe, vApp2PipeResp, where the caller
 * must be listening. OnStart and OnStop share a cancellation token that ends the loop while it
 * waits for a connection, and actions and errors go to the Application event log.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Threading;
using System.Diagnostics;

namespace vApp2
{
    public partial class vApp2Service : ServiceBase
    {
        /// <summary>
        /// Recreated by each OnStart; token is read by ServerStart's connection wait.
        /// </summary>
        CancellationTokenSource cancelSource;
        CancellationToken token;

        public vApp2Service()
        {
            InitializeComponent();

            // Replaces the designer-created EventLog; the source is registered once, which needs
            // administrative rights, and later starts find it existing.
            eventLog = new System.Diagnostics.EventLog();
            if (!System.Diagnostics.EventLog.SourceExists("vApp2Service"))
            {
                System.Diagnostics.EventLog.CreateEventSource(
                    "vApp2Service", "Application");
            }
            eventLog.Source = "vApp2Service";
            eventLog.Log = "Application";

        }

        protected override void OnStart(string[] args)
        {
            cancelSource = new CancellationTokenSource();
            this.token = cancelSource.Token;

            // ServerStart is async void, so this task finishes at its first await while the loop
            // keeps running.
            Task.Run(() =>
            {
                if (token.IsCancellationRequested)
                {
                        return;
                }
                    ServerStart();
                    return;
            }, this.token);

            eventLog.WriteEntry("Start vApp2Service");
        }

        protected override void OnStop()
        {
            // A pending WaitForConnectionAsync then throws OperationCanceledException, which ends
            // the loop without logging.
            cancelSource.Cancel(true);
            eventLog.WriteEntry("Stop vApp2Service");
        }

        /// <summary>
        /// Returns AddRoute's status, 0 on success, or -1 when AddRoute fails early or throws; the
        /// entry is logged even for a nonzero code.
        /// </summary>
        public int AddRouting(string account, string ipAddress, string NetMask)
        {
            var metric = -1;
            try
            {
                metric = clsVappRoute.AddRoute(account, ipAddress, NetMask, "50");
                eventLog.WriteEntry($"vApp2Service AddRouting {account} {ipAddress} {NetMask}");
            }
            catch (System.Exception ex)
            {
                eventLog.WriteEntry($"vApp2Service {ex.Message}");
            }
            return metric;
        }

        public bool SetRegistry(int value)
        {
            var result = true;
            try
            {
                clsVappRegistry.SetAssumeUDPEncapsulationContextOnSendRule(value);
                eventLog.WriteEntry($"vApp2Service SetRegistry {value}");
            }
            catch (System.Exception ex)
            {
                eventLog.WriteEntry($"vApp2Service {ex.Message}");
                result = false;
            }
            return result;
        }

        private async void ServerStart()
        {
            var security = CreateSystemIOPipeSecurity();
            try
            {
                while (true)
                {
                    using (NamedPipeServerStream server =
                        new NamedPipeServerStream("vApp2Pipe",
                        PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous,
                        16384, 1024, security, HandleInheritability.Inheritable))
                    {
                        await server.WaitForConnectionAsync(token);
                        using (StreamReader reader = new StreamReader(server))
                        {
                            var message = await reader.ReadLineAsync();
                            if (message == null) continue;
                            var splits = message.Split(',');
                            switch (splits[0].Trim())
                            {
                                case "AddRouting":
                                    var metric = AddRouting(splits[1].Trim(), splits[2].Trim(), splits[3].Trim());
                                    // sendResponse is not awaited, so the loop goes back to
                                    // waiting while the reply is sent.
                                    sendResponse(metric.ToString());
                                    break;
                                case "SetRegistry":
                                    var value = 0;
                                    var result = false;
                                    // A non-integer value replies False without touching the
                                    // registry.
                                    if (int.TryParse(splits[1].Trim(), out value))
                                    {
                                        result = SetRegistry(value);
                                    }
                                    sendResponse(result.ToString());
                                    break;
                                default:
                                    sendResponse("Command NG");
                                    eventLog.WriteEntry("vApp2Service Command NG");
                                    break;
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Connects to the caller's reply pipe within 500 ms; a timeout or write error is logged,
        /// not thrown, and disposing the writer flushes the line.
        /// </summary>
        private async void sendResponse(string message)
        {
            try
            {
                using (var stream = new NamedPipeClientStream(".", "vApp2PipeResp",
                    PipeDirection.InOut, PipeOptions.Asynchronous))
                {
                    await stream.ConnectAsync(500);
                    using (var writer = new StreamWriter(stream))
                    {
                        await writer.WriteLineAsync(message);
                    }
                }
            }
            catch (System.Exception ex)
            {
                eventLog.WriteEntry($"vApp2Service {ex.Message}");
            }
        }

        /// <summary>
        /// Returns null outside Windows NT, leaving the pipe with default security; otherwise
        /// grants ReadWrite to the authenticated-users SID.
        /// </summary>
        private static System.IO.Pipes.PipeSecurity CreateSystemIOPipeSecurity()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return null;
            var security = new System.IO.Pipes.PipeSecurity();

            var allowEveryoneRule = new System.IO.Pipes.PipeAccessRule(
                new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null),
                System.IO.Pipes.PipeAccessRights.ReadWrite, System.Security.AccessControl.AccessControlType.Allow);
            security.SetAccessRule(allowEveryoneRule);
            return security;
        }
    }
}
