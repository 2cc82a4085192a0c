/*
 * Exposes a WCF service to COM clients: KNmPsisc implements a COM-visible interface and the Midas
 * IAppServer interface, and forwards each call to a channel typed by IKNmPsiscWCF. COM variants
 * arrive as object and are cast or wrapped into object[] before the call, and some paths swap null
 * or DBNull for placeholders. Set_Appserver must run first, because it builds the channel and
 * stores the two values used to rebuild it; ProgramLogin stores the login input. On communication
 * errors, and for some methods on timeouts, the class rebuilds the channel, replays the login
 * through InicializaServer and repeats the call once. Other failures become COMException, and
 * Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using System.ServiceModel;

namespace KNmPsiscBD
{

    /// <summary>
    /// COM-visible interface for the operations outside IAppServer. Parameters typed Object receive
    /// COM variants, which the class casts to object[] before forwarding them to the service
    /// contract.
    /// </summary>
    [ComVisible(true)]
    [Guid("F2EE43BB-C01B-4E7D-972F-80B4F1BE5A49")]
    public interface IKNmPsisc
    {

        /// <summary>
        /// Must be called before any other member, because it creates the channel that every
        /// forwarding method calls through.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }


    /// <summary>
    /// AutoDual exposes the class members for both early and late binding, and the ProgId lets COM
    /// clients create the object by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("5AE8A166-AB49-4B9B-8D92-35E78C68D79F")]
    [ProgId("KNmPsiscBD.KNmPsisc")]
    public class KNmPsisc :  IKNmPsisc, IAppServer, IDisposable
    {

        /// <summary>
        /// Channel proxy built by Set_Appserver and replaced on each reconnect. It is null until
        /// Set_Appserver runs, so an earlier call raises a NullReferenceException, which the
        /// general catch turns into a COMException.
        /// </summary>
        private ServiceReference.IKNmPsiscWCF com;

        /// <summary>
        /// Last login input, stored by ProgramLogin so InicializaServer can replay it on a new
        /// channel; g_data_out and g_Txterror receive the output of that replay.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// The two values given to Set_Appserver, kept so a reconnect can rebuild the channel with
        /// the same settings.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        /// <summary>
        /// Fixed text placed after the exception type name on timeout failures, and in some methods
        /// on communication failures, in place of the exception's own message.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM activation by ProgId needs a public parameterless constructor; no channel exists
        /// until Set_Appserver is called.
        /// </summary>
        public KNmPsisc()
        {

        }

        /// <summary>
        /// Reconnect step used by the retrying catch blocks: it rebuilds the channel from the
        /// stored values and replays the stored login. A login result of 1 aborts with the login
        /// error text. A login that itself hits a communication or timeout error returns 0, so it
        /// does not throw, and the retry still runs on the new channel.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }


        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // The wrapper's Channel property supplies the typed proxy that all forwarding methods
            // use through com.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmPsiscWCF>(valueA, valueB).Channel;
        }

        #region Midas satanico

        /// <summary>
        /// Forwards a Midas update packet. FaultException is caught before CommunicationException
        /// because it derives from it, so a service fault surfaces as a COMException instead of
        /// triggering a reconnect.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors,
                        out int ErrorCount, ref object OwnerData)
        {
            object vData;
            try
            {
                vData = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop marshals as a null
                // variant.
                if (vData == null)
                    return DBNull.Value;

                return vData;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // One retry after reconnecting. The retry runs inside the catch block, so any
                // exception it raises leaves the method unwrapped instead of reaching the handlers
                // below.
                InicializaServer();
                vData = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (vData == null)
                    return DBNull.Value;

                return vData;
            }
            catch (TimeoutException)
            {
                // Timeouts also reconnect and retry once here. AS_DataRequest,
                // AS_GetProviderNames, AS_GetParams and AS_RowRequest report timeouts without
                // retrying.
                InicializaServer();
                vData = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (vData == null)
                    return DBNull.Value;

                return vData;
            }
            catch (Exception e)
            {
                // Any other exception becomes a COMException whose text is the type's full name
                // joined directly to the message, with no separator.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }


        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut,
                                    int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service receives an empty string in place of a null command text.
            if (CommandText == null)
                CommandText = "";

            // Normalizes Params for the object[] contract parameter. DBNull becomes "" and is then
            // wrapped, so a DBNull argument arrives as {""}; an object[] passes through as is, and
            // any other single value, such as 5, becomes {5}.
            if (Params is DBNull)
                Params = "";

            Object[] sParams;
            if (Params is Object[] && !(Params is DBNull))
                sParams = (object[])Params;
            else
            {
                sParams = new object[1];
                sParams[0] = Params;
            }
            object data;


            try
            {
                data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref sParams, ref OwnerData);
                // The caller's Params is reset to an empty string; values the service writes back
                // into sParams are not copied into Params.
                Params = "";
                return data;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref sParams, ref OwnerData);
                Params = "";
                return data;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref sParams, ref OwnerData);
                Params = "";
                return data;
            }
            catch (Exception e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_DataRequest(string ProviderName, object Data)
        {

            Object[] pData;
            // This conversion runs before the try block, so a Data value that is neither DBNull
            // nor an array throws InvalidCastException straight to the caller rather than as a
            // COMException.
            if (!(Data is DBNull))
                pData = (object[])Data;
            else
            {
                // DBNull is sent as a one-element array holding an empty string.
                pData = new object[1];
                pData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, pData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Only communication errors reconnect and retry here; a timeout is reported with
                // the fixed message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pData);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }


        /// <summary>
        /// Same pattern as AS_DataRequest: one reconnect and retry on communication errors, and a
        /// fixed-message COMException on timeout.
        /// </summary>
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
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Forwards the parameter request with OwnerData passed both ways; its retry policy matches
        /// AS_DataRequest.
        /// </summary>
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
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }
        /// <summary>
        /// Row and RequestType pass through untouched; only OwnerData travels in both directions.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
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
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// No reconnect here. A communication error is rethrown as a COMException carrying its own
        /// message, so a lost channel is reported, not rebuilt.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {

            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        /// <summary>
        /// Logs in through the service. Unlike the other members, communication and timeout errors
        /// return 0 with the error text and a boxed 0 in p_data_out instead of throwing, so callers
        /// must check p_txtError as well as the result.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {

                // Stored before the cast, so even an input that fails the cast becomes the one
                // InicializaServer later replays.
                g_data_in = p_data_in;

                Object[] pDataIN;
                pDataIN = (object[])p_data_in;
                Object[] pDataOUT;
                int result = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;

                return result;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {

                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                // Other errors, including a failed cast of p_data_in, become a COMException
                // carrying only the message.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }

        }

        /// <summary>
        /// Same DBNull handling as AS_DataRequest: DBNull is sent as {""}, and the cast sits
        /// outside the try block.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] pIN;
            if (pDataIN is DBNull)
            {
                pIN = new object[1];
                pIN[0] = "";
            }
            else
                pIN = (object[])pDataIN;

            try
            {
                Object[] pOUT;
                int result = com.Generic(pIN, out pOUT);
                pDataOUT = pOUT;

                return result;

            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // No retry: both communication and timeout errors report the type name followed
                // directly by the fixed message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }


        /// <summary>
        /// Returns the service's clock. Failures are not retried, and their text puts two spaces
        /// between the type name and the message.
        /// </summary>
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
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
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
            catch (Exception e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams,
            string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                Object[] pOUT;

                // A non-array pArrPrograma fails this cast inside the try block, so it surfaces as
                // a COMException naming InvalidCastException.
                Object[] ArrProg = (System.Object[])pArrPrograma;

                com.BuscarPathProgramaArreglo(ArrProg, pStParams, pStTipUsua, pStCodUsua, out pOUT);
                pDataOUT = pOUT;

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
            catch (Exception e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Forwards the input array and returns the service's int result unchanged; no error
        /// triggers a reconnect.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                Object[] pIN;
                pIN = (object[])pDataIN;

                return com.GenerarRMT(pIN);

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
            catch (Exception e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                Object[] pIN;
                pIN = (object[])pDataIN;

                com.AsignaEmpresa(pIN);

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
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        /// <summary>
        /// Retries once after reconnecting on communication or timeout errors. The cast is repeated
        /// in each retry because pIN from the try block is out of scope in the catch blocks.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] pIN;
                pIN = (object[])pDataIN;

                Object[] pOUT;
                int result = com.EjecutarSQL(pIN, out pOUT, out pStError);
                pDataOUT = pOUT;

                return result;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                Object[] pIN;
                pIN = (object[])pDataIN;

                Object[] pOUT;
                int result = com.EjecutarSQL(pIN, out pOUT, out pStError);
                pDataOUT = pOUT;

                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object[] pIN;
                pIN = (object[])pDataIN;

                Object[] pOUT;
                int result = com.EjecutarSQL(pIN, out pOUT, out pStError);
                pDataOUT = pOUT;

                return result;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        private void OnChannelFaulted(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Close on a faulted channel throws, so a faulted channel is aborted instead. The cast
        /// works because WCF channel proxies implement IClientChannel.
        /// </summary>
        public void Dispose()
        {

            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
    }
}
