using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using TerminalServer;
using Velsara.Terminals.Enums;
using Velsara.Terminals.Models;

namespace ralsaLio.Tests.Terminals
{
    /// <summary>
    /// A terminal stand-in (stubs/TerminalServer) started for one test, and the settings that point
    /// the library at it. TCP and HTTP run in this process on 127.0.0.1. The UDP client binds the
    /// terminal's own port number on this side, so the UDP stand-in cannot share the test's network
    /// stack: it runs as a process in a network namespace made for the test (needs root and ip), over a
    /// veth pair with two addresses of a /30 that exists only inside this machine.
    /// </summary>
    internal sealed class TerminalStandIn : IDisposable
    {
        public const string ErcIdentification = "42";

        private readonly TerminalStandInServer server;
        private Process process;
        private string namespaceName;

        public TerminalSettings Settings { get; }

        public TerminalStandIn(string mode)
        {
            var terminalType = mode == "udp" ? PaymentTerminalTypeEnum.IngenicoCsob
                : mode == "tcp" ? PaymentTerminalTypeEnum.YomaniKb
                : PaymentTerminalTypeEnum.SunmiNexo;
            Settings = new TerminalSettings { ErcIdentification = ErcIdentification, PaymentTerminalType = terminalType };

            if (mode != "udp")
            {
                var portFinder = new TcpListener(IPAddress.Loopback, 0);
                portFinder.Start();
                Settings.Port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
                portFinder.Stop();
                Settings.IpAddress = "127.0.0.1";
                server = new TerminalStandInServer(mode, Settings.IpAddress, Settings.Port, null);
                server.Start();
                return;
            }

            try
            {
                StartInNetworkNamespace();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        private void StartInNetworkNamespace()
        {
            using (var portFinder = new UdpClient(0))
            {
                Settings.Port = ((IPEndPoint)portFinder.Client.LocalEndPoint).Port;
            }
            int id = Environment.ProcessId % 250;
            string name = $"termtest{Environment.ProcessId}";
            string hostSide = $"ttA{Environment.ProcessId}", terminalSide = $"ttB{Environment.ProcessId}";
            Settings.IpAddress = $"10.213.{id}.2";
            Ip($"netns add {name}");
            namespaceName = name;
            Ip($"link add {hostSide} type veth peer name {terminalSide} netns {namespaceName}");
            Ip($"addr add 10.213.{id}.1/30 dev {hostSide}");
            Ip($"link set {hostSide} up");
            Ip($"-n {namespaceName} addr add {Settings.IpAddress}/30 dev {terminalSide}");
            Ip($"-n {namespaceName} link set {terminalSide} up");

            string serverDll = typeof(TerminalStandInServer).Assembly.Location;
            var start = new ProcessStartInfo("ip")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            foreach (var argument in new[] { "netns", "exec", namespaceName, "dotnet", serverDll, "--mode", "udp",
                "--host", Settings.IpAddress, "--port", Settings.Port.ToString() })
            {
                start.ArgumentList.Add(argument);
            }
            process = Process.Start(start);
            // The stand-in prints one line once it listens.
            if (process.StandardOutput.ReadLine() == null)
            {
                throw new InvalidOperationException("The UDP terminal stand-in did not start.");
            }
        }

        public void Dispose()
        {
            server?.Dispose();
            if (process != null)
            {
                process.Kill(true);
                process.WaitForExit();
            }
            if (namespaceName != null)
            {
                // Deleting the namespace removes the veth pair with it.
                Ip($"netns del {namespaceName}");
            }
        }

        private static void Ip(string arguments)
        {
            using var ip = Process.Start(new ProcessStartInfo("ip", arguments) { RedirectStandardError = true, UseShellExecute = false });
            string error = ip.StandardError.ReadToEnd();
            ip.WaitForExit();
            if (ip.ExitCode != 0)
            {
                throw new InvalidOperationException($"ip {arguments}: {error}");
            }
        }
    }
}
