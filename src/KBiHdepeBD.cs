/*
 * Exposes a COM-visible class that implements IKBiHdepe and IAppServer by forwarding each call to
 * a WCF channel of the IKBiHdepeWCF contract, converting the loosely typed COM arguments into
 * object[] where the contract expects arrays. Set_Appserver must run first: it saves host and port
 * and builds the channel held in com, which the other methods use. ProgramLogin saves its input.
 * When several methods hit a communication or timeout error, InicializaServer rebuilds the channel
 * from the saved host and port, replays that login, and lets the method retry once. Other failures
 * are rethrown as COMException, and Dispose closes or aborts the current channel.
 */
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KBiHdepeBD
{
    /// <summary>
    /// The fixed Guid identifies this interface to COM clients. COM binds interface members by
    /// their order, so adding, removing or reordering members here changes what existing clients
    /// end up calling.
    /// </summary>
    [ComVisible(true), Guid("61C52C4E-BA67-4326-B57B-1736DA653B49")]
    public interface IKBiHdepe
    {
        /// <summary>
        /// Must be called before any other member, since it creates the channel they all use; host
        /// and port are also kept for later reconnects.
        /// </summary>
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual generates a class interface from every public member, so the IAppServer methods,
    /// the IKBiHdepe methods and Dispose are all reachable from COM through this ProgId.
    /// </summary>
    [Guid("823E6AD9-ADD9-4769-B4F5-F6FAD2343FB9"), ProgId("KBiHdepeBD.KBiHdepe"), ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true)]
    public class KBiHdepe : IKBiHdepe, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Reported in place of the exception's own text for timeouts, and for communication errors
        /// on methods that do not reconnect; it tells the user the idle time was exceeded and asks
        /// them to log in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Current WCF channel. It is null until Set_Appserver runs and is replaced, never reused,
        /// on every reconnect.
        /// </summary>
        private KBiHdepeBD.ServiceReference.IKBiHdepeWCF com;
        /// <summary>
        /// Input of the last ProgramLogin call, replayed by InicializaServer on a new channel; it
        /// stays null if ProgramLogin was never called.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the outputs of the replayed login; only g_Txterror is read, to decide whether
        /// the replay failed.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, so a rebuilt channel points at the same
        /// endpoint.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// COM creates objects through this public parameterless constructor. No channel exists
        /// until Set_Appserver is called, so earlier calls find com null and fail.
        /// </summary>
        public KBiHdepe()
        {
        }

        /// <summary>
        /// Called only from catch blocks. A COMException thrown here replaces the original
        /// communication error, and the caller's retry never runs.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_host, g_port);
            // A result of 1 from the login is treated as rejection. ProgramLogin returns 0 with the
            // error text on communication and timeout errors, so that text fails the replay too.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || !string.IsNullOrEmpty(g_Txterror))
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // Replaces the channel and then aborts the previous one, so channels don't pile up.
            // Any session held by the old channel is not reused.
            IClientChannel previous = (IClientChannel)this.com;
            // The new channel is built before the old one is aborted, so if construction throws,
            // com still holds the previous channel.
            this.com = new KactusDiscovery.ServiceWrapper<KBiHdepeBD.ServiceReference.IKBiHdepeWCF>(host,port).Channel;
            // previous is null on the first call, when there is nothing to abort.
            if (previous != null)
            {
                previous.Abort();
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // The retries in the catch blocks below run outside this try, so an exception from
                // a retry reaches the COM caller unwrapped.
                object ret = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                {
                    // COM interop marshals DBNull.Value as a null variant rather than an empty
                    // one, so the caller sees an explicit null.
                    return DBNull.Value;
                }
                return ret;
            }
            catch (FaultException exception)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // first. A fault raised by the server is reported with its message and never
                // triggers a reconnect.
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                //Auto-Reconnect logic
                InicializaServer();
                // Retries with the same arguments on the channel InicializaServer just built;
                // ErrorCount and OwnerData come from this second call.
                object ret1 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret1 == null)
                {
                    return DBNull.Value;
                }
                return ret1;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object ret2 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret2 == null)
                {
                    return DBNull.Value;
                }
                return ret2;
            }
            catch (Exception exception3)
            {
                // Type name and message are joined with no separator, e.g.
                // "System.InvalidOperationException" immediately followed by the message text.
                throw new COMException(exception3.GetType().FullName + exception3.Message);
            }

        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                // A null string from COM is sent as empty command text.
                CommandText = "";
            }
            if (Params is DBNull)
            {
                // DBNull becomes an empty string, which the next step wraps as the one-element
                // array {""}.
                Params = "";
            }
            object[] pVariables;
            // An array is passed through as is. Any other value, null included, is wrapped as a
            // single element, e.g. Params = 5 is sent as {5}.
            if ((Params is object[]) && ! (Params is DBNull))
            {
                pVariables = (object[])Params;
            }
            else
            {
                pVariables = new object[] { Params };
            }

            try
            {
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pVariables, ref OwnerData);
                // Params is reset to an empty string after each successful call, so values the
                // server writes back into pVariables never reach the caller.
                Params = "";
                return ret;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                //Auto-Reconnect logic
                InicializaServer();
                // Retries once with the pVariables already prepared; the CommandText and Params
                // normalisation above is not repeated.
                object ret1 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pVariables, ref OwnerData);
                Params = "";
                return ret1;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object ret2 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pVariables, ref OwnerData);
                Params = "";
                return ret2;
            }
            catch (Exception exception3)
            {
                throw new COMException(exception3.GetType().FullName + exception3.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] pDataIn;
            // The cast runs before the try, so a non-array Data fails with InvalidCastException
            // rather than COMException. A null Data casts to null and is sent as null.
            if (! (Data is DBNull))
            {
                pDataIn = (object[])Data;
            }
            else
            {
                // DBNull is sent as a one-element array holding an empty string.
                pDataIn = new object[] { "" };
            }

            try
            {
                return this.com.AS_DataRequest(ProviderName, pDataIn);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                //Auto-Reconnect logic
                InicializaServer();
                // Only communication errors reconnect here; a timeout is reported with Message
                // instead of its own text.
                return com.AS_DataRequest(ProviderName, pDataIn);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + exception4.Message);
            }
        }

        /// <summary>
        /// Follows the same rules as AS_DataRequest, as do AS_GetParams and AS_RowRequest: one
        /// reconnect and retry on a communication error, Message on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                //Auto-Reconnect logic
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + exception4.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                //Auto-Reconnect logic
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + exception4.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                //Auto-Reconnect logic
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + exception4.Message);
            }
        }

        /// <summary>
        /// Never reconnects. A communication error is rethrown with its own message, and a timeout
        /// with Message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception2)
            {
                throw new COMException(exception2.Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + exception4.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call, so even a rejected or failed login becomes the data that
                // InicializaServer replays.
                g_data_in = p_data_in;
                // This cast is inside the try, so a non-array input ends in the last catch as a
                // COMException carrying only the exception message, without the type name.
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;

                int ret = this.com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return ret;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exc)
            {
                // Communication and timeout errors do not throw. p_data_out gets the boxed integer
                // 0, the message goes to p_txtError and the result is 0, so callers must check
                // p_txtError as well as the return value.
                p_data_out = 0;
                p_txtError = exc.Message;
                return 0;
            }
            catch (TimeoutException exc)
            {
                p_data_out = 0;
                p_txtError = exc.Message;
                return 0;
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {

            object[] tmppDataIN;

            // DBNull becomes {""}. Any other value is cast before the try, so a non-array fails
            // with InvalidCastException rather than COMException.
            if (pDataIN is DBNull)
            {
                tmppDataIN = new object[] { "" };
            }
            else
            {
                tmppDataIN = (object[])pDataIN;
            }

            try
            {
                object[] tmppDataOUT;
                int ret = com.Generic(tmppDataIN, out tmppDataOUT);
                pDataOUT = tmppDataOUT;
                return ret;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception2)
            {
                // Does not reconnect; both communication and timeout errors are reported with
                // Message.
                throw new COMException(exception2.GetType().FullName + Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + exception4.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception2)
            {
                // From here on, type name and text are joined by two spaces, e.g.
                // "System.TimeoutException  " followed by Message.
                throw new COMException(exception2.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception2)
            {
                throw new COMException(exception2.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array pArrPrograma becomes a COMException
                // that starts with "System.InvalidCastException".
                object[] pArrProgramaObject = (object[])pArrPrograma;
                object[] tmppDataOUT;

                com.BuscarPathProgramaArreglo(pArrProgramaObject, pStParams, pStTipUsua, pStCodUsua, out tmppDataOUT);
                pDataOUT = tmppDataOUT;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception2)
            {
                throw new COMException(exception2.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {

                object[] tmppDataIN = (object[])pDataIN;
                // GenerarRMT and AsignaEmpresa below never reconnect; every failure becomes a
                // COMException.
                return com.GenerarRMT(tmppDataIN);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception2)
            {
                throw new COMException(exception2.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] tmppDataIN = (object[])pDataIN;
                com.AsignaEmpresa(tmppDataIN);

            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception2)
            {
                throw new COMException(exception2.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // Reconnects on both communication and timeout errors, like AS_ApplyUpdates and
                // AS_GetRecords.
                object[] tmppDataIN = (object[])pDataIN;
                object[] tmppDataOUT;
                int ret = com.EjecutarSQL(tmppDataIN, out tmppDataOUT, out pStError);
                pDataOUT = tmppDataOUT;
                return ret;

            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                //Auto-Reconnect logic
                InicializaServer();
                // The input is cast again because the try block's locals are out of scope here;
                // pDataOUT and pStError come from this retry.
                object[] tmppDataIN = (object[])pDataIN;
                object[] tmppDataOUT;
                int ret1 = com.EjecutarSQL(tmppDataIN, out tmppDataOUT, out pStError);
                pDataOUT = tmppDataOUT;
                return ret1;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] tmppDataIN = (object[])pDataIN;
                object[] tmppDataOUT;
                int ret2 = com.EjecutarSQL(tmppDataIN, out tmppDataOUT, out pStError);
                pDataOUT = tmppDataOUT;
                return ret2;
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        /// <summary>
        /// Releases only the current channel, since Set_Appserver already aborted any channel it
        /// replaced.
        /// </summary>
        public void Dispose()
        {
            // There is nothing to release when Set_Appserver was never called.
            if (this.com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                // Close on a faulted channel throws, so a faulted channel is aborted instead.
                // Other states get an orderly Close, and a channel whose Close fails is aborted.
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    try
                    {
                        channel.Close();
                    }
                    catch (CommunicationException)
                    {
                        channel.Abort();
                    }
                    catch (TimeoutException)
                    {
                        channel.Abort();
                    }
                }
            }
        }
    }
}
