// Plain stand-in for the application server, not a rebuild of it: it hosts the project's own
// IKFdPadicWCF at net.tcp://127.0.0.1:PORT/KFdPadicWCF so that KFdPadic can run here.
// Start: KFdPadicServer.exe PORT USER PASSWORD. What each call answers:
// - ProgramLogin([user, password]): the pair given at start logs the session in (0, [user]);
//   any other pair gives 1 and a message in pStError. Every other call needs a logged-in session.
// - A store of providers, shared by all sessions: AS_ApplyUpdates keeps Delta as the provider's
//   data; AS_GetRecords returns it (RecsOut 1) or faults for an unknown provider;
//   AS_GetProviderNames joins the names with commas; AS_Execute keeps Params, AS_GetParams
//   returns them; AS_RowRequest returns Row; AS_DataRequest returns each item of Data in [].
// - Generic: the count of pDataIN, pDataOUT = pDataIN. BuscarFechaServidor: the server's clock.
//   BuscarPathProgramaArreglo: one path per program under pStCodUsua. GenerarRMT: the count of
//   pDataIN. EjecutarSQL runs no SQL: 0 with pDataOUT = pDataIN, or 1 for an empty statement.
//   ActualizarSalidas and AsignaEmpresa print what they receive.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KFdPadicBD.ServiceReference;

namespace KFdPadicServer
{
    #region Servidor de aplicaciones (stand-in)
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KFdPadicServidor : IKFdPadicWCF
    {
        private static string g_usuario;
        private static string g_clave;
        private static readonly Dictionary<string, object[]> proveedores = new Dictionary<string, object[]>();
        private bool logueado = false;

        static void Main(string[] args)
        {
            Abrir(args[0], args[1], args[2]);
            Console.WriteLine("KFdPadicServer escuchando en net.tcp://127.0.0.1:" + args[0] + "/KFdPadicWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Abre el servicio en 127.0.0.1:puerto; solo el par usuario/clave dado inicia sesion.
        /// </summary>
        public static ServiceHost Abrir(string puerto, string usuario, string clave)
        {
            g_usuario = usuario;
            g_clave = clave;
            ServiceHost host = new ServiceHost(typeof(KFdPadicServidor));
            host.AddServiceEndpoint(typeof(IKFdPadicWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + puerto + "/KFdPadicWCF");
            host.Open();
            return host;
        }

        private void Validar()
        {
            if (!logueado)
            {
                throw new FaultException("La sesion no ha iniciado con ProgramLogin");
            }
        }

        /// <summary>
        /// Datos [0] y parametros [1] del proveedor; crea el proveedor si crear es true.
        /// </summary>
        private static object[] Proveedor(string ProviderName, bool crear)
        {
            lock (proveedores)
            {
                if (!proveedores.ContainsKey(ProviderName))
                {
                    if (!crear)
                    {
                        throw new FaultException("El proveedor " + ProviderName + " no existe");
                    }
                    proveedores[ProviderName] = new object[2];
                }
                return proveedores[ProviderName];
            }
        }

        #region Funciones Midas
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Validar();
            Proveedor(ProviderName, true)[0] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Validar();
            object datos = Proveedor(ProviderName, false)[0];
            RecsOut = 1;
            return datos;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Validar();
            return string.Concat(Data.Select(d => "[" + d + "]"));
        }

        public object AS_GetProviderNames()
        {
            Validar();
            lock (proveedores)
            {
                return string.Join(",", proveedores.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Validar();
            return Proveedor(ProviderName, false)[1];
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Validar();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Validar();
            Proveedor(ProviderName, true)[1] = Params;
        }
        #endregion

        #region Funciones Personalizadas
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            logueado = pDataIN != null && pDataIN.Length == 2 && Equals(pDataIN[0], g_usuario) && Equals(pDataIN[1], g_clave);
            pDataOUT = logueado ? new object[] { g_usuario } : null;
            pStError = logueado ? "" : "Usuario o clave incorrectos";
            return logueado ? 0 : 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Validar();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Validar();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Validar();
            Console.WriteLine("ActualizarSalidas: " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Validar();
            pDataOUT = pArrPrograma.Select(p => (object)("/programas/" + pStCodUsua + "/" + p)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Validar();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Validar();
            Console.WriteLine("AsignaEmpresa: " + string.Join(",", pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Validar();
            bool vacia = string.IsNullOrEmpty(pDataIN[0] as string);
            pDataOUT = vacia ? null : pDataIN;
            pStError = vacia ? "La sentencia SQL esta vacia" : "";
            return vacia ? 1 : 0;
        }
        #endregion
    }
    #endregion Servidor de aplicaciones (stand-in)
}
