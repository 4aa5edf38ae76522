using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace KNmLiapsBD.Tests
{
    /// <summary>
    /// Runs the stand-in application server that the solution builds, with mono, on a free port.
    /// </summary>
    public class Servidor : IDisposable
    {
        public readonly string Puerto = PuertoLibre();
        private Process proceso;

        public Servidor() { Iniciar(); }

        public static string PuertoLibre()
        {
            TcpListener escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            int puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            return puerto.ToString();
        }

        public void Iniciar()
        {
            string exe = AppContext.BaseDirectory.Replace("tests/KNmLiapsBD.Tests", "stubs/AppServer").Replace("net10.0", "net48") + "AppServer.exe";
            proceso = Process.Start(new ProcessStartInfo("mono", exe + " " + Puerto) { RedirectStandardInput = true, RedirectStandardOutput = true });
            // The first line comes once the host listens; the rest, one a call, is only drained.
            proceso.StandardOutput.ReadLine();
            proceso.StandardOutput.ReadToEndAsync();
        }

        public void Detener()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }

        public void Dispose()
        {
            if (!proceso.HasExited)
                Detener();
        }
    }
}
