/*
 * Runs KFdPadic end to end against KFdPadicServidor, which is hosted in the same process on a free
 * loopback port, with one host and one client per test. Each test logs in as ana/secreto. The
 * tests then check the Midas calls through IAppServer and the custom calls. They also check that
 * server faults and client failures surface as COMException, and how the client behaves when the
 * host is aborted and reopened. Provider data lives in the server's static store, so it survives a
 * reopen, but the old session's login does not.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KFdPadicBD;
using KFdPadicServer;
using Xunit;

namespace KFdPadicBD.Tests
{
    #region Pruebas de KFdPadic contra el servidor stand-in
    public class KFdPadicTests : IDisposable
    {
        private readonly string puerto;
        private ServiceHost host;
        private readonly KFdPadic padic = new KFdPadic();
        private object salida;
        private object owner = null;

        public KFdPadicTests()
        {
            // Port 0 makes the OS pick a free port; the listener stops at once so the host can
            // bind that number.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            host = KFdPadicServidor.Abrir(puerto, "ana", "secreto");
            padic.Set_Appserver("127.0.0.1", puerto);
        }

        public void Dispose()
        {
            // Abort drops open sessions at once instead of waiting for them to close.
            host.Abort();
        }

        private int Login(string clave, out string txtError)
        {
            // The client's output array lands in salida, which the tests then inspect.
            return padic.ProgramLogin(new object[] { "ana", clave }, out salida, out txtError);
        }

        private void Login()
        {
            string txtError;
            Assert.Equal(0, Login("secreto", out txtError));
        }

        /// <summary>
        /// Mimics a connection cut: the reopened host starts new per-session instances with no
        /// login, while the static proveedores keeps stored data.
        /// </summary>
        private void Cortar()
        {
            host.Abort();
            host = KFdPadicServidor.Abrir(puerto, "ana", "secreto");
        }

        [Fact]
        public void ProgramLogin_AceptaElParDadoYRechazaOtro()
        {
            string txtError;
            Assert.Equal(0, Login("secreto", out txtError));
            // On success the server echoes the user name as a one-item array.
            Assert.Equal(new object[] { "ana" }, (object[])salida);
            Assert.Equal(1, Login("mala", out txtError));
            Assert.Equal("Usuario o clave incorrectos", txtError);
        }

        [Fact]
        public void Lectura_PorIAppServer()
        {
            Login();
            int errores, registros;
            byte[] paquete = { 1, 2, 3 };
            // Calls go through Midas.IAppServer, so its object-typed signatures are what is
            // exercised.
            Midas.IAppServer server = padic;
            server.AS_ApplyUpdates("Lectura", paquete, -1, out errores, ref owner);
            object parametros = "filtro";
            Assert.Equal(paquete, server.AS_GetRecords("Lectura", -1, out registros, 0, null, ref parametros, ref owner));
            Assert.Equal(1, registros);
            // The server never sets Params, and the client is expected to hand back an empty
            // string in its place.
            Assert.Equal("", parametros);
            Assert.Contains("Lectura", ((string)server.AS_GetProviderNames()).Split(','));
            // The server wraps each item in brackets, so "[]" means DBNull.Value arrived as
            // exactly one item that prints empty.
            Assert.Equal("[]", server.AS_DataRequest("Lectura", DBNull.Value));
            Assert.Equal("fila", server.AS_RowRequest("Lectura", "fila", 0, ref owner));
        }

        [Fact]
        public void Escritura_PorIAppServer()
        {
            Login();
            int errores;
            Midas.IAppServer server = padic;
            // The server returns null here; the client is expected to return DBNull.Value instead.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Escritura", new byte[] { 7 }, -1, out errores, ref owner));
            Assert.Equal(0, errores);
            object parametros = "p1";
            server.AS_Execute("Escritura", "UPDATE", ref parametros, ref owner);
            // AS_Execute kept Params as the provider's parameters, and AS_GetParams returns them.
            Assert.Equal("p1", server.AS_GetParams("Escritura", ref owner));
        }

        [Fact]
        public void FuncionesPersonalizadas()
        {
            Login();
            string error;
            Assert.Equal(2, padic.Generic(new object[] { "a", 5 }, out salida));
            Assert.Equal(new object[] { "a", 5 }, (object[])salida);
            Assert.InRange(padic.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            // The path is "/programas/" + user + "/" + program.
            padic.BuscarPathProgramaArreglo(new object[] { "NM001" }, "", "A", "ana", out salida);
            Assert.Equal(new object[] { "/programas/ana/NM001" }, (object[])salida);
            Assert.Equal(3, padic.GenerarRMT(new object[] { 1, 2, 3 }));
            padic.ActualizarSalidas("NM001");
            padic.AsignaEmpresa(new object[] { "01" });
            Assert.Equal(0, padic.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])salida);
            Assert.Equal(1, padic.EjecutarSQL(new object[] { "" }, out salida, out error));
            Assert.Equal("La sentencia SQL esta vacia", error);
            // A string where an array is expected fails inside the call; its message starts with
            // the exception type name, unlike server faults, whose text arrives unchanged.
            COMException ex = Assert.Throws<COMException>(() => padic.BuscarPathProgramaArreglo("NM001", "", "A", "ana", out salida));
            Assert.StartsWith("System.InvalidCastException", ex.Message);
        }

        [Fact]
        public void ErroresDelServidor_LleganComoCOMException()
        {
            // No ProgramLogin yet, so the server's Validar rejects the call.
            COMException ex = Assert.Throws<COMException>(() => padic.Generic(new object[] { "a" }, out salida));
            Assert.Equal("La sesion no ha iniciado con ProgramLogin", ex.Message);
            Login();
            int registros;
            object parametros = DBNull.Value;
            // No provider NoExiste was stored, and reads never create one.
            ex = Assert.Throws<COMException>(() => padic.AS_GetRecords("NoExiste", -1, out registros, 0, null, ref parametros, ref owner));
            Assert.Equal("El proveedor NoExiste no existe", ex.Message);
        }

        /// <summary>
        /// Bajo Mono un corte llega a la primera llamada como TimeoutException (y a las siguientes
        /// como IOException), no como CommunicationException: cada caso empieza con su corte.
        /// </summary>
        [Fact]
        public void Reconexion_TrasUnCorte()
        {
            const string inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
            string error;
            int errores, registros;
            object parametros = "p";
            Login();
            padic.AS_ApplyUpdates("Reconexion", new byte[] { 1 }, -1, out errores, ref owner);
            Cortar();
            // The first call after a cut still returns the bytes stored before it, so the client
            // reconnected and logged in again.
            Assert.Equal(new byte[] { 1 }, padic.AS_GetRecords("Reconexion", -1, out registros, 0, "", ref parametros, ref owner));
            // Tras un timeout la actualizacion y la sentencia no se reenvian, pero el canal se renueva.
            Cortar();
            Assert.StartsWith("System.TimeoutException", Assert.Throws<COMException>(() => padic.AS_ApplyUpdates("SinReenvio", new byte[] { 2 }, -1, out errores, ref owner)).Message);
            Cortar();
            Assert.StartsWith("System.TimeoutException", Assert.Throws<COMException>(() => padic.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error)).Message);
            // Validar passes but SinReenvio is missing, so the renewed channel is logged in and
            // the timed-out update was never resent.
            Assert.Equal("El proveedor SinReenvio no existe", Assert.Throws<COMException>(() => padic.AS_GetRecords("SinReenvio", -1, out registros, 0, "", ref parametros, ref owner)).Message);
            Cortar();
            // This cut ends in the inactivity message at the end of the COMException text, not in
            // a reconnect.
            Assert.EndsWith(inactividad, Assert.Throws<COMException>(() => padic.AS_Execute("Reconexion", "", ref parametros, ref owner)).Message);
            // Setting the server again and logging in restores the client after that message.
            padic.Set_Appserver("127.0.0.1", puerto);
            Login();
            Cortar();
            // After a fresh login, a cut before a custom call also ends in the inactivity message.
            Assert.EndsWith(inactividad, Assert.Throws<COMException>(() => padic.Generic(new object[] { "a" }, out salida)).Message);
            // The test releases the client itself.
            padic.Dispose();
        }
    }
    #endregion
}
