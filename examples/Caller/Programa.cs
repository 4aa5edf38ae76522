/*
 * Runs the client library once against a running application server, taking host, port, user and
 * password from the arguments in that order. It logs in, picks company "01", writes two rows to
 * the "Empleados" provider, reads them back and prints each result and the server's date; the
 * using block then disposes the client.
 */
using System;
using KNmLiapsBD;

namespace Caller
{
    /// <summary>
    /// Does the desktop client's part: connects, logs in, applies two rows, reads them back.
    /// Arguments: host, port, user, password.
    /// </summary>
    class Programa
    {
        static void Main(string[] args)
        {
            using (KNmLiaps servidor = new KNmLiaps())
            {
                // The address has to be set before ProgramLogin, since every later call goes
                // through the channel built from it.
                servidor.Set_Appserver(args[0], args[1]);
                Object datos;
                String texto;
                // The tests expect 0 here even when no server answers, with the reason in the
                // text, so the printed text tells whether the login worked.
                Console.WriteLine("ProgramLogin: " + servidor.ProgramLogin(new Object[] { args[2], args[3] }, out datos, out texto) + " " + texto);
                servidor.AsignaEmpresa(new Object[] { "01" });

                Object owner = null;
                Int32 errores;
                Object[] filas = { new Object[] { "1", "Ana" }, new Object[] { "2", "Luis" } };
                servidor.AS_ApplyUpdates("Empleados", filas, 0, out errores, ref owner);
                Console.WriteLine("AS_ApplyUpdates: " + filas.Length + " filas, " + errores + " errores");

                Object parametros = DBNull.Value;
                Int32 leidas;
                // A count of -1 reads every row; the cast and the loop rely on each row coming
                // back as an object array.
                Object[] leido = (Object[])servidor.AS_GetRecords("Empleados", -1, out leidas, 0, null, ref parametros, ref owner);
                Console.WriteLine("AS_GetRecords: " + leidas + " filas");
                foreach (Object[] fila in leido)
                    Console.WriteLine("  " + String.Join(" | ", fila));

                Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
            }
        }
    }
}
