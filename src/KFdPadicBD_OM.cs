/*
 * KFdPadic is a COM-visible object that lets COM clients call a session-based WCF service,
 * forwarding each call to a channel proxy held in com. Each method first turns COM variants
 * (DBNull, scalars, arrays) into the object arrays the contract needs, then calls the channel and
 * rethrows WCF errors as COMException. Set_Appserver must run first because it creates the
 * channel, and ProgramLogin stores the login input that InicializaServer replays. After a
 * CommunicationException, InicializaServer rebuilds the channel and logs in again, and several
 * methods then repeat their call once; the rest only report the inactivity message.
 */
using System;
using KactusDiscovery;
using System.Security.Principal;
using KFdPadicBD.ServiceReference;
using System.ServiceModel;
using System.Runtime.InteropServices;

namespace KFdPadicBD
{
    #region KFdPadic Interface COM
    /// <summary>
    /// COM clients bind to this interface through the fixed Guid, so changing the Guid or the
    /// member order breaks clients that are already registered against it.
    /// </summary>
    [ComVisible(true)]
    [Guid("92424DA1-E0D9-40E9-AA48-F4B1DC9D216A")]
    public interface IKFdPadic
    {
        #region Funciones Personalizadas
        
        /// <summary>
        /// Must be called before any other member, since it is the only place the channel is
        /// created.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStPuerto);
        /// <summary>
        /// Returns the service's code; if the channel fails or times out, the wrapper returns 0 and
        /// puts the message in p_txtError instead of throwing.
        /// </summary>
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);

        /// <summary>
        /// A DBNull input is sent as a one-element array holding an empty string.
        /// </summary>
        int Generic(object pDataIN, out object pDataOUT); 
        DateTime BuscarFechaServidor(); 
        void ActualizarSalidas(string pStCodProg); 
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT); 
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN); 
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        #endregion
    }
    #endregion KFdPadic Interface COM

    #region KFdPadic Implementation COM
    /// <summary>
    /// COM clients create the class through this ProgId and Guid; AutoDual also exposes the class
    /// members directly through a generated dual interface.
    /// </summary>
    [Guid("E026CF53-D6D2-44A9-9C29-AF63C807963E")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true), ProgId("KFdPadicBD.KFdPadic")]

    public class KFdPadic: IKFdPadic, IDisposable, Midas.IAppServer
    {
        #region Funciones Midas del Appserver a Implementar

        /// <summary>
        /// Null until Set_Appserver runs, and replaced on every Set_Appserver call, including the
        /// ones made during a reconnect.
        /// </summary>
        private ServiceReference.IKFdPadicWCF com;
        /// <summary>
        /// Set by ProgramLogin before it calls the service, so a reconnect replays the last login
        /// input even if that login failed.
        /// </summary>
        private object g_data_in = null;
        /// <summary>
        /// Receives the outputs of the replayed login; g_Txterror becomes the COMException message
        /// when that login returns 1.
        /// </summary>
        private object g_data_out = null;
        private string g_Txterror = null;
        /// <summary>
        /// g_Servidor and g_Puerto are saved by Set_Appserver so InicializaServer can connect to
        /// the same endpoint again.
        /// </summary>
        private string g_Servidor = null;
        private string g_Puerto = null;
        /// <summary>
        /// Spanish text asking the user to log in again after the inactivity time is exceeded; it
        /// is appended to the exception type name for timeouts and for some communication failures.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// The constructor does no work; the object cannot serve calls until Set_Appserver has been
        /// called.
        /// </summary>
        public KFdPadic()
        {
        }

        /// <summary>
        /// Called only from catch blocks: it replaces the broken channel with a new one, then
        /// starts a new server session by repeating the stored login.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Servidor, g_Puerto);

            // Only a result of 1 counts as failure here; a login that itself hits a communication
            // error returns 0 and does not throw.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Keeps both values so that InicializaServer can rebuild the channel after a connection
        /// failure. Any previous channel is aborted before it is replaced.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_Servidor = pStServidor;
            g_Puerto = pStPuerto;
            if (com != null)
            {
                (com as IClientChannel).Abort();
            }
            // Only the Channel property of the wrapper is kept; the cast to IClientChannel
            // elsewhere depends on this object also being a client channel.
            com = new ServiceWrapper<ServiceReference.IKFdPadicWCF>(pStServidor, pStPuerto).Channel;
        }

        /// <summary>
        /// Forwards a delta to the service. A null result is returned as DBNull.Value so the COM
        /// caller receives a Null variant. On a communication failure it reconnects and sends the
        /// delta once more.
        /// </summary>
        public object AS_ApplyUpdates (string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object resultado;
            try
            {               
                resultado = com.AS_ApplyUpdates (ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultado == null)
                {
                    return(DBNull.Value);
                }
                return resultado;
            }
            catch (FaultException ex)
            {                
                // Fault messages are passed on without the exception type prefix that the other
                // branches add.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // FaultException derives from CommunicationException and is caught above, so this
                // branch only sees transport failures such as a faulted or closed channel.
                InicializaServer();
                resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultado == null)
                {
                    return DBNull.Value;
                }
                return resultado;
            }
            catch (TimeoutException ex)
            {
                // The server may already have applied the delta, so it is not sent again: the
                // channel is renewed for the next call and the caller gets the timeout.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {               
                // The type name and message are joined without a separator, e.g.
                // "System.InvalidCastException" followed directly by the message text.
                throw new COMException (ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Before the call, a null CommandText becomes "" and a DBNull Params becomes "". Any value
        /// that is not an array is wrapped, because the contract takes object[]. For example,
        /// Params = 5 is sent as {5}, and DBNull is sent as {""}.
        /// </summary>
        public object AS_GetRecords (string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] arrParams;
            if (Params is object[])
            {
                arrParams = (object[])Params;
            }
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }
            object resultado;
            try
            {
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // The caller's Params is reset to "", so whatever the service returns in arrParams
                // is not handed back through COM.
                Params = "";
                return resultado;
            }
            catch (FaultException ex)
            {                
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (TimeoutException ex)
            {
                // Unlike AS_ApplyUpdates, a timeout here also renews the channel and repeats the
                // read.
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The cast to object[] sits before the try, so a Data value that is neither DBNull nor an
        /// array throws InvalidCastException directly instead of a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, Object Data)
        {
            object[] arrParams;
            if (!(Data is DBNull))
            {
                arrParams = (object[])Data;
            }
            else
            {
                arrParams = new object[1];
                arrParams[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arrParams);
            }
            catch (FaultException ex)
            {                
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrParams);
            }
            catch (TimeoutException ex)
            {
                // A timeout only reports the inactivity message; the channel is left as it is.
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {                
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Uses the same pattern as AS_DataRequest: one reconnect and retry on a communication
        /// failure, and no retry on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {                
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {   
                throw new COMException(ex.GetType().FullName +ex.Message);
            }
        }

        /// <summary>
        /// Same pattern; OwnerData is passed by reference in both attempts, so the caller sees the
        /// value from whichever call succeeds.
        /// </summary>
        public object AS_GetParams (string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams (ProviderName, ref OwnerData);              
            }
            catch (FaultException ex)
            {                
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {                
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern: after a communication failure the row request is repeated once with the
        /// same Row and RequestType.
        /// </summary>
        public object AS_RowRequest (string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest (ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {                
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {                
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Does not reconnect; a communication failure reaches the caller with only its own
        /// message. Params and OwnerData take any values the service returns.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {                
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {                
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {                
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {                
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        } 
        #endregion

        private void OnChannelFaulted(object sender, EventArgs e)
        {}

        /// <summary>
        /// Abort is used on a faulted channel because Close on a faulted WCF channel throws. com
        /// keeps its reference after Dispose.
        /// </summary>
        public void Dispose()
        {
          if (com != null)
          {
              if ((com as IClientChannel).State == CommunicationState.Faulted)
              {
                  (com as IClientChannel).Abort();
              }
              else
              {
                  (com as IClientChannel).Close();
              }
          } 
        }

    #region Funciones Personalizadas

        /// <summary>
        /// p_data_in must be an object array or null; any other type fails the cast and is rethrown
        /// as a COMException carrying only its message.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                //valores guardados para reconexion
                g_data_in = p_data_in;

                object[] templog;
                int resultado = com.ProgramLogin((object[])p_data_in, out templog, out p_txtError);
                p_data_out = templog;
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // On a communication failure the output is the boxed integer 0 rather than an
                // array, and the result code is 0.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {                
                 throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// Does not reconnect: both communication failures and timeouts are reported with the
        /// inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrParams;          
            if (pDataIN is DBNull)
            {
                arrParams = new object[1];
                arrParams[0] = "";
            }
            else
            {
                // This cast runs before the try, so a non-array input throws InvalidCastException
                // without being wrapped.
                arrParams = (object[])pDataIN;
            }
            try
            {                
                object[] tmpcom;
                int resultado = com.Generic(arrParams, out tmpcom);
                pDataOUT = tmpcom;
                return resultado;
            }
            catch (FaultException ex)
            {                
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {                
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {                
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {                 
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// In this method and the ones after it, the type name and the message are separated by two
        /// spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {                
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {                
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {                
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the program code as a string with no conversion, and reports failures without
        /// retrying.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {                
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {                
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {                
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {                
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast to object[] runs inside the try, so a wrong input type becomes a COMException
        /// that names InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] templog;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out templog);
                pDataOUT = templog;
            }
            catch (FaultException ex)
            {                
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {                
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {                
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad); 
            }
            catch (Exception ex)
            {                
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged; a non-array input is reported through
        /// the generic catch.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {                
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {                
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {                
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {                
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// No result is returned; the only sign of success is that no COMException is thrown.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {                
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {                
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {                
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {                
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The input cast runs inside the try, so a wrong input type arrives as a COMException
        /// prefixed with its type name.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] arrDataIN, arrDataOUT;
            int resultado;
            try
            {
                arrDataIN = (object[])pDataIN;
                resultado = com.EjecutarSQL(arrDataIN, out arrDataOUT, out pStError);
                pDataOUT = arrDataOUT;              
                return resultado;
            }
            catch (FaultException ex)
            {                
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // EjecutarSQL reconnects and retries once on connection failure. An exception
                // from the retry is not wrapped.
                InicializaServer();
                // The cast is repeated because the compiler does not treat the try block's
                // assignment of arrDataIN as definite inside a catch block.
                arrDataIN = (object[])pDataIN;
                resultado = com.EjecutarSQL(arrDataIN, out arrDataOUT, out pStError);
                pDataOUT = arrDataOUT;                
                return resultado;
            }
            catch (TimeoutException ex)
            {
                // The server may already have run the statement, so it is not sent again.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {                
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
    #endregion

    }
    #endregion KFdPadic Implementation COM
}
