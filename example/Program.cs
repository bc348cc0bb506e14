// La parte del cliente de escritorio, contra el servidor de aplicaciones:
// Example.exe HOST PORT USER PASSWORD PROVIDER TEXT
using System;
using System.Runtime.InteropServices;
using System.Text;
using KFdPadicBD;

namespace Example
{
    #region Cliente de ejemplo
    class Program
    {
        static int Main(string[] args)
        {
            KFdPadic padic = new KFdPadic();
            try
            {
                // HOST and PORT come first, before any other call, as in the tests.
                padic.Set_Appserver(args[0], args[1]);
                object dataOut;
                string txtError;
                // USER and PASSWORD go as a two-item array; 0 means logged in, 1 means a refused
                // pair with the reason in txtError.
                int login = padic.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out txtError);
                Console.WriteLine("ProgramLogin: " + login + " " + txtError);
                if (login == 1)
                {
                    // Exit code 1 covers both a refused login and a COMException; 0 means every
                    // call ran.
                    return 1;
                }
                int errorCount, recsOut;
                object ownerData = null, parametros = DBNull.Value;
                // TEXT is sent as UTF-8 bytes and kept as PROVIDER's data; MaxErrors -1 and
                // ownerData pass through unchanged.
                padic.AS_ApplyUpdates(args[4], Encoding.UTF8.GetBytes(args[5]), -1, out errorCount, ref ownerData);
                Console.WriteLine("AS_ApplyUpdates: ErrorCount " + errorCount);
                byte[] paquete = (byte[])padic.AS_GetRecords(args[4], -1, out recsOut, 0, null, ref parametros, ref ownerData);
                // The packet is the Delta just sent, so TEXT "hola" goes out as 4 bytes and prints
                // back as "hola".
                Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString(paquete));
                Console.WriteLine("AS_GetProviderNames: " + padic.AS_GetProviderNames());
                Console.WriteLine("BuscarFechaServidor: " + padic.BuscarFechaServidor());
                // TEXT is sent as a one-item array, so the result is 1.
                Console.WriteLine("Generic: " + padic.Generic(new object[] { args[5] }, out dataOut));
                return 0;
            }
            catch (COMException ex)
            {
                // Server faults and client-side failures both arrive here as COMException, as the
                // tests check.
                Console.WriteLine(ex.Message);
                return 1;
            }
            finally
            {
                // Runs after either return or the catch, so the client is released on every path.
                padic.Dispose();
            }
        }
    }
    #endregion Cliente de ejemplo
}
