/*
 * Exposes a WCF session service to COM clients. Each public method turns COM variants into object
 * arrays, forwards the call over the channel in com, and turns failures into COMException.
 * Set_Appserver must run first to build that channel, and ProgramLogin stores its input so that
 * InicializaServer can rebuild the channel and log in again with it. Some methods use that path to
 * retry once after a CommunicationException, and a few after a TimeoutException too. Others report
 * the failure, or return 0 with the error text.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmSopssBD.ServiceReference;

namespace KNmSopssBD
{
    /// <summary>
    /// The fixed GUID and ProgId let COM clients create this class by name. AutoDual exposes its
    /// public members, including the AS_ methods of Midas.IAppServer and Dispose, through a
    /// generated class interface.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("40D9AD0E-2C8E-4F7D-AA9A-A8E7F7478151")]
    [ProgId("KNmSopssBD.KNmSopss")]
    public class KNmSopss : IKNmSopss, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy for the session service. It is null until Set_Appserver runs and is
        /// replaced on each reconnect. A call made before then raises a NullReferenceException
        /// inside the try block, which the general catch reports as a COMException.
        /// </summary>
        IKNmSopssWCF com;

        /// <summary>
        /// Inactivity text that is appended to the exception type name for timeouts and, in several
        /// methods, for communication failures. Some methods add two spaces between them and others
        /// none, giving for example "System.TimeoutException" directly followed by the text.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Holds the last login input, stored by ProgramLogin and replayed by InicializaServer. The
        /// other two fields receive the results of that replay.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;

        string g_address;
        string g_service;

        public KNmSopss()
        {

        }

        #region "Seguridad"
        /// <summary>
        /// Replays whatever the last Set_Appserver and ProgramLogin calls received, so both should
        /// have run once before a retry path reaches this method.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_address, g_service);

            // Only a result of 1 counts as failure here. A communication failure or timeout during
            // ProgramLogin returns 0 instead of throwing, so the caller goes on to its retry on
            // the new channel.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }
        #endregion


        #region "AppServer"

        /// <summary>
        /// Forwards to the service and retries once after re-login on a communication failure. A
        /// second failure is not caught and reaches the COM caller as it is. A timeout is reported
        /// with the inactivity message and not retried, since the server may already have applied
        /// the delta.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch must stay first;
            // otherwise a server-side fault would take the re-login path.
            try
            {
                object pRes;

                pRes = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull.Value, so the COM caller gets a database
                // null instead of a null reference.
                if (pRes == null)
                {
                    return DBNull.Value;
                }

                return pRes;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // If the re-login returns 1, InicializaServer throws a COMException from here and
                // the delta is not sent again.
                InicializaServer();

                object pRes;

                pRes = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (pRes == null)
                {
                    return DBNull.Value;
                }

                return pRes;
            }
            catch (TimeoutException ex1)
            {
                throw new System.Runtime.InteropServices.COMException(ex1.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            // A DBNull parameter becomes "" and is then wrapped like any other non-array value.
            // DBNull gives {""}, the value 5 gives {5}, and an object[] is sent unchanged.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] p;

            if (Params is object[])
            {
                p = (object[])Params;
            }
            else
            {
                p = new object[] { Params };
            }

            try
            {
                object pRes;
                pRes = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);

                // Params is reset to "" after the call, so the COM caller gets an empty string
                // back. Any values the service wrote into p are not handed back.
                Params = "";

                return pRes;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                object pRes;
                pRes = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);

                Params = "";

                return pRes;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here is retried after re-login, just as a
                // communication failure is. The retry sends the same p and CommandText.
                InicializaServer();

                object pRes;
                pRes = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);

                Params = "";

                return pRes;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] p;

            // The cast sits outside the try block. A Data value that is neither DBNull nor
            // object[] therefore reaches the caller as InvalidCastException, not as COMException.
            if (Data is DBNull)
            {
                p = new object[] { "" };
            }
            else
            {
                p = (object[])Data;
            }



            try
            {
                return com.AS_DataRequest(ProviderName, p);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // One retry after re-login. A timeout, handled below, is not retried.
                InicializaServer();

                return com.AS_DataRequest(ProviderName, p);
            }
            catch (TimeoutException ex1)
            {
                throw new System.Runtime.InteropServices.COMException(ex1.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
     
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Same pattern as AS_DataRequest: one retry on a communication failure, none on a
                // timeout.
                InicializaServer();

                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex1)
            {
                throw new System.Runtime.InteropServices.COMException(ex1.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex1)
            {
                throw new System.Runtime.InteropServices.COMException(ex1.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
     
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is forwarded as it is, without the DBNull or array conversion that
                // AS_DataRequest applies to its data.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex1)
            {
                throw new System.Runtime.InteropServices.COMException(ex1.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref  Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Unlike the other AS_ methods, a communication failure is not retried here. It is
                // reported with its message, so the command is sent only once.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (TimeoutException ex1)
            {
                throw new System.Runtime.InteropServices.COMException(ex1.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast so that InicializaServer can replay the same login. It
                // stays set even when the cast below fails.
                g_data_in = p_data_in;

                // A null input passes this cast. Any other non-array value fails it, and the
                // general catch then reports only the message, without the type name.
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;

                int pValue = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);

                p_data_out = pDataOUT;

                return pValue;

            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Communication failures and timeouts are not thrown. The caller gets 0, a boxed 0
                // as output and the exception text, which is why InicializaServer, which throws
                // only on 1, lets them pass.
                p_data_out = 0;

                p_txtError = e.Message;

                return 0;
            }
            catch (TimeoutException oEx1)
            {
                p_data_out = 0;

                p_txtError = oEx1.Message;

                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pIn;
            // DBNull becomes {""}. Any other value must be an object[], and because this cast is
            // outside the try, a mismatch reaches the caller as InvalidCastException.
            if (pDataIN is DBNull)
            {
                pIn = new object[] { "" };
            }
            else
            {
                pIn = (object[])pDataIN;
            }

            try
            {
                object[] pOut;

                int pValue = com.Generic(pIn, out pOut);

                pDataOUT = pOut;

                return pValue;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // No retry here. Communication failures and timeouts are both reported as the type
                // name followed by the inactivity text.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException ex1)
            {
                throw new System.Runtime.InteropServices.COMException(ex1.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Nothing is retried in this method; two spaces separate the type name from the
                // text.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #region "SP_KNmSopss"
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // The code is forwarded without conversion. Failures map the same way as in
                // BuscarFechaServidor.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try block, so a non-array argument is reported as a
                // COMException naming InvalidCastException. A null argument passes as a null
                // array.
                object[] pDataIn = (object[])pArrPrograma;

                object[] pOut;

                com.BuscarPathProgramaArreglo(pDataIn, pStParams, pStTipUsua, pStCodUsua, out pOut);

                pDataOUT = pOut;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Same handling as BuscarPathProgramaArreglo: the cast is inside the try, and
                // there is no retry.
                object[] pData = (object[])pDataIN;

                return com.GenerarRMT(pData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Nothing is returned, and failures map as in GenerarRMT.
                object[] pData = (object[])pDataIN;

                com.AsignaEmpresa(pData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after re-login on a communication failure. The cast is repeated inside the
        /// catch block because the variables from the try block are out of scope there. A timeout
        /// is reported with the inactivity message and not retried, since the server may already
        /// have run the statement.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pIn = (object[])pDataIN;
                object[] pOut;

                int pRes = com.EjecutarSQL(pIn, out pOut, out pStError);

                pDataOUT = pOut;

                return pRes;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // If the re-login returns 1, InicializaServer throws before the statement is
                // resent.
                InicializaServer();

                object[] pIn = (object[])pDataIN;
                object[] pOut;

                int pRes = com.EjecutarSQL(pIn, out pOut, out pStError);

                pDataOUT = pOut;

                return pRes;
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pData = (object[])pDataIn;
                object[] pOut;

                int pRes = com.Procesar(pData, out pOut, out pStError);

                pDataOut = pOut;

                return pRes;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Communication failures and timeouts are handled as in ProgramLogin, with no
                // retry: the method returns 0, pDataOut holds a boxed 0, and pStError holds the
                // exception text.
                pDataOut = 0;

                pStError = e.Message;

                return 0;
            }
            catch (TimeoutException oEx1)
            {
                pDataOut = 0;

                pStError = oEx1.Message;

                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after re-login on a communication failure or timeout.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pData = (object[])pDataIn;
                object[] pOut;

                int pRes = com.Progreso(pData, out pOut, out pStError);

                pDataOut = pOut;

                return pRes;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // An exception from the re-login or from the retried call leaves this catch block
                // unconverted. It is not caught by the sibling catches, so a non-COM exception can
                // reach the caller.
                InicializaServer();

                object[] pData = (object[])pDataIn;
                object[] pOut;

                int pRes = com.Progreso(pData, out pOut, out pStError);

                pDataOut = pOut;

                return pRes;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                object[] pData = (object[])pDataIn;
                object[] pOut;

                int pRes = com.Progreso(pData, out pOut, out pStError);

                pDataOut = pOut;

                return pRes;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion


        #region "IAppServer"

        /// <summary>
        /// Keeps both arguments for reconnects and replaces the channel, aborting the previous one,
        /// which after a failure is usually faulted.
        /// </summary>
        public void Set_Appserver(string address, string service)
        {
            g_address = address;
            g_service = service;

            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }

            // Only the Channel property of the wrapper is kept. The wrapper object itself is not
            // stored.
            com = new KactusDiscovery.ServiceWrapper<IKNmSopssWCF>(address, service).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted instead.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }

        }

        #endregion
    }

}
