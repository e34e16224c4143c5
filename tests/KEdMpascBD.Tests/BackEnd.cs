/*
 * Starts the back end with mono on a loopback port, collects its standard output lines in a
 * thread-safe queue, and kills the process on Dispose. Arrancar blocks until a line containing
 * "Escuchando" appears, so calls only go out once the host is open. Terminar and Arrancar can be
 * called again on the same instance, and the port is kept.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KEdMpascBD.Tests
{
    //arranca el stand-in del back end (stubs/KEdMpascWCF) con mono en un puerto libre y lo termina al final
    public class BackEnd : IDisposable
    {
        /// <summary>
        /// The port is picked once per instance, so a restart by Arrancar listens on the same port
        /// and existing clients can reach it again.
        /// </summary>
        public string Puerto { get; } = PuertoLibre();
        public ConcurrentQueue<string> Lineas { get; } = new ConcurrentQueue<string>();
        Process proceso;

        public BackEnd()
        {
            Arrancar();
        }

        public static string PuertoLibre()
        {
            // Port 0 lets the system choose a free port. The listener is stopped at once, so the
            // port is only known to be free at that moment.
            TcpListener escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            int puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            return puerto.ToString();
        }

        public void Arrancar()
        {
            string raiz = AppContext.BaseDirectory;
            // Climbs from the test output folder up to the first folder that has a "stubs"
            // subfolder. At the root, GetDirectoryName gives null and Path.Combine throws.
            while (!Directory.Exists(Path.Combine(raiz, "stubs")))
            {
                raiz = Path.GetDirectoryName(raiz);
            }
            ProcessStartInfo inicio = new ProcessStartInfo("mono", Path.Combine(raiz, "stubs/KEdMpascWCF/bin/Debug/net48/KEdMpascWCF.exe") + " " + Puerto);
            inicio.RedirectStandardOutput = true;
            // Clearing first keeps Esperar from matching "Escuchando" left over from an earlier
            // run.
            Lineas.Clear();
            proceso = Process.Start(inicio);
            proceso.OutputDataReceived += (sender, e) => { if (e.Data != null) Lineas.Enqueue(e.Data); };
            proceso.BeginOutputReadLine();
            if (!Esperar("Escuchando"))
            {
                throw new InvalidOperationException("El back end no arrancó en el puerto " + Puerto);
            }
        }

        //espera hasta que el back end imprima una línea con el texto
        public bool Esperar(string texto)
        {
            // Gives up after 300 polls of 100 ms, about 30 seconds.
            for (int i = 0; i < 300 && !Lineas.Any(linea => linea.Contains(texto)); i++)
            {
                Thread.Sleep(100);
            }
            return Lineas.Any(linea => linea.Contains(texto));
        }

        public void Terminar()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }

        public void Dispose()
        {
            Terminar();
        }
    }
}
