/*
 * Logs in to the back end at the server and port given in the first two arguments, using the user
 * and password in the next two. It then writes two EMPLEADOS rows through AS_ApplyUpdates, reads
 * every row back with AS_GetRecords, prints each row and prints the server date. The exit code is
 * 1 when ProgramLogin answers 1 and 0 otherwise.
 */
using System;
using KEdMpascBD;

namespace Ejemplo
{
    //hace la parte del cliente Delphi: ingresa, graba dos filas, las lee y pide la fecha del servidor
    //uso: Ejemplo SERVIDOR PUERTO USUARIO CLAVE
    static class Program
    {
        static int Main(string[] args)
        {
            KEdMpasc appServer = new KEdMpasc();
            appServer.Set_Appserver(args[0], args[1]);
            object datosLogin;
            string txtError;
            int respuesta = appServer.ProgramLogin(new object[] { args[2], args[3] }, out datosLogin, out txtError);
            Console.WriteLine("ProgramLogin: " + respuesta + " " + txtError);
            // Only a rejected login (1) stops here. The tests show that when no back end is
            // listening, ProgramLogin still returns 0 with txtError filled, so the run goes on.
            if (respuesta == 1)
            {
                appServer.Dispose();
                return 1;
            }
            object ownerData = null;
            int errores;
            appServer.AS_ApplyUpdates("EMPLEADOS", new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, 0, out errores, ref ownerData);
            int registros;
            object parametros = DBNull.Value;
            // A Count of -1 asks for all rows. The cast expects an array whose items are rows,
            // each one an object[] that is joined for printing.
            object[] filas = (object[])appServer.AS_GetRecords("EMPLEADOS", -1, out registros, 0, null, ref parametros, ref ownerData);
            foreach (object[] fila in filas)
            {
                Console.WriteLine(string.Join(" ", fila));
            }
            Console.WriteLine("Fecha del servidor: " + appServer.BuscarFechaServidor());
            appServer.Dispose();
            return 0;
        }
    }
}
