/*
 * Runs the client against an AppService hosted in this process, with a fresh host for each test:
 * the constructor finds a free loopback port and opens the host there, and Dispose aborts
 * whichever host is current. Connected gives a client that has only called Set_Appserver, and
 * LoggedIn gives one that has also logged in as ana. The server joins the session's user and
 * company and the parts it received with "|", so each expected string shows what the client sent;
 * for example, "ana||" is user ana with no company. Tests that restart the host on the same port
 * stand for a lost session.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KBiHdepeBD;
using Xunit;

namespace KBiHdepeBD.Tests
{
    // The client program's calls through IKBiHdepe and Midas.IAppServer, against the stand-in
    // application server hosted in-process on a free loopback port.
    public class KBiHdepeTests : IDisposable
    {
        /// <summary>
        /// The text that is expected to follow the exception type name when a call fails after the
        /// server has lost the session.
        /// </summary>
        private const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private readonly string port;
        /// <summary>
        /// Not readonly, because some tests abort and replace the host and Dispose must abort the
        /// current one.
        /// </summary>
        private ServiceHost host;

        public KBiHdepeTests()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped at once so that the
            // host can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            host = AppService.Host(port);
        }

        public void Dispose()
        {
            host.Abort();
        }

        private KBiHdepe Connected()
        {
            var client = new KBiHdepe();
            client.Set_Appserver("localhost", port);
            return client;
        }

        private KBiHdepe LoggedIn()
        {
            var client = Connected();
            object data;
            string error;
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secret" }, out data, out error));
            return client;
        }

        [Fact]
        public void SetAppserverConnectsToTheServerAtHostAndPort()
        {
            var client = Connected();
            // With no login, the server's FaultException is expected as a COMException with the
            // same message; after the abort, Set_Appserver is expected to throw SocketException,
            // so it connects at once.
            Assert.Equal("The session has not logged in", Assert.Throws<COMException>(() => client.BuscarFechaServidor()).Message);
            host.Abort();
            Assert.Throws<SocketException>(() => client.Set_Appserver("localhost", port));
        }

        [Fact]
        public void ProgramLoginAnswersTheServersDataOrItsRejection()
        {
            var client = Connected();
            object data;
            string error;
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secret" }, out data, out error));
            Assert.Equal(new object[] { "ana" }, data);
            Assert.Equal(1, client.ProgramLogin(new object[] { "", "secret" }, out data, out error));
            Assert.Equal("User is required", error);
        }

        [Fact]
        public void AsignaEmpresaAndActualizarSalidasChangeTheSession()
        {
            var client = LoggedIn();
            client.AsignaEmpresa(new object[] { "EMP01" });
            client.ActualizarSalidas("NM001");
            object data;
            // The first part of Generic's answer is the session echo: user, company and the code
            // given to ActualizarSalidas.
            client.Generic(DBNull.Value, out data);
            Assert.Equal("ana|EMP01|NM001", ((object[])data)[0]);
        }

        [Fact]
        public void BuscarFechaServidorAnswersTheServersDate()
        {
            Assert.InRange(LoggedIn().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void GenericSendsTheArrayAndDBNullAsAnEmptyString()
        {
            var client = LoggedIn();
            object data;
            Assert.Equal(2, client.Generic(new object[] { "a", 1 }, out data));
            // Company and exit code are unset, so Echo joins ana, null and null into "ana||".
            Assert.Equal(new object[] { "ana||", "a", 1 }, data);
            // DBNull.Value is expected to reach the server as a one-element array holding "",
            // which gives the count 1.
            Assert.Equal(1, client.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { "ana||", "" }, data);
        }

        [Fact]
        public void EjecutarSQLHandsBackResultDataAndError()
        {
            var client = LoggedIn();
            object data;
            string error;
            Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
            Assert.Equal(new object[] { "ana||SELECT 1" }, data);
            Assert.Equal(1, client.EjecutarSQL(new object[] { "" }, out data, out error));
            Assert.Equal("No SQL text", error);
        }

        [Fact]
        public void BuscarPathProgramaArregloAnswersAPathForEachProgram()
        {
            object data;
            LoggedIn().BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "?p=1", "A", "U01", out data);
            Assert.Equal(new object[] { "ana||A|U01|NM001?p=1", "ana||A|U01|NM002?p=1" }, data);
        }

        [Fact]
        public void GenerarRMTAnswersTheServersResult()
        {
            Assert.Equal(3, LoggedIn().GenerarRMT(new object[] { "2026", "12", "01" }));
        }

        [Fact]
        public void AsGetRecordsConvertsCommandAndParamsAndClearsParams()
        {
            Midas.IAppServer client = LoggedIn();
            int count;
            object owner = "o";
            object parameters = DBNull.Value;
            // Traced: user ana, empty company, dsp, options 0, the null command as empty, DBNull
            // params as an empty join, then owner o. The server empties Params, and the client is
            // expected to hand that back as "".
            Assert.Equal("ana||dsp|0|||o", client.AS_GetRecords("dsp", 10, out count, 0, null, ref parameters, ref owner));
            Assert.Equal(10, count);
            Assert.Equal("", parameters);
            // A scalar param is expected to travel as a one-element array, joined as "5"; an array
            // joins as "1,x".
            parameters = 5;
            Assert.Equal("ana||dsp|1|SELECT|5|o", client.AS_GetRecords("dsp", -1, out count, 1, "SELECT", ref parameters, ref owner));
            parameters = new object[] { 1, "x" };
            Assert.Equal("ana||dsp|1|SELECT|1,x|o", client.AS_GetRecords("dsp", -1, out count, 1, "SELECT", ref parameters, ref owner));
            Assert.Equal("", parameters);
        }

        [Fact]
        public void AsApplyUpdatesAnswersDBNullForNullAndAsExecuteRuns()
        {
            Midas.IAppServer client = LoggedIn();
            int errors;
            object owner = null;
            // The server returns null here, and the client is expected to turn that into
            // DBNull.Value.
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("dsp", "delta", 0, out errors, ref owner));
            Assert.Equal(0, errors);
            Assert.Equal("ana||dsp|delta|0", owner);
            object parameters = "id=7";
            client.AS_Execute("dsp", "DELETE", ref parameters, ref owner);
            Assert.Equal("ana||dsp|DELETE|id=7", owner);
        }

        [Fact]
        public void ProviderRequestsReachTheServer()
        {
            Midas.IAppServer client = LoggedIn();
            object owner = "o";
            Assert.Equal("ana||dsp|o", client.AS_GetParams("dsp", ref owner));
            // DBNull data leaves a trailing empty part, so it arrives as one empty element, not as
            // an empty array.
            Assert.Equal("ana||dsp|", client.AS_DataRequest("dsp", DBNull.Value));
            Assert.Equal("ana||cargos|a|b", client.AS_DataRequest("cargos", new object[] { "a", "b" }));
            Assert.Equal("ana||dsp|row|2|o", client.AS_RowRequest("dsp", "row", 2, ref owner));
            // The server lists providers in order of first use, without repeats: dsp, then cargos.
            Assert.Equal("ana||dsp,cargos", client.AS_GetProviderNames());
        }

        [Fact]
        public void AfterALostSessionTheRetryingCallsReplayTheLogin()
        {
            var clients = new[] { LoggedIn(), LoggedIn(), LoggedIn(), LoggedIn(), LoggedIn(), LoggedIn() };
            // Restarting the host on the same port drops every server session, so no session holds
            // a user any more.
            host.Abort();
            host = AppService.Host(port);
            // These two calls are expected to fail with the inactivity text, after two spaces in
            // one case and after none in the other.
            Assert.Equal("System.TimeoutException  " + Inactivity, Assert.Throws<COMException>(() => clients[0].BuscarFechaServidor()).Message);
            Assert.Equal("System.TimeoutException" + Inactivity, Assert.Throws<COMException>(() => clients[1].AS_GetProviderNames()).Message);
            object data;
            string error;
            Assert.Equal(0, clients[2].ProgramLogin(new object[] { "ana", "secret" }, out data, out error));
            Assert.NotEmpty(error);
            // These calls are expected to replay the saved login on a new session; the echo
            // "ana||" shows that user ana is back.
            Assert.Equal(1, clients[3].EjecutarSQL(new object[] { "" }, out data, out error));
            Assert.Equal(new object[] { "ana||" }, data);
            object parameters = 1, owner = "o";
            int count;
            Assert.Equal("ana||dsp|0||1|o", clients[4].AS_GetRecords("dsp", 1, out count, 0, "", ref parameters, ref owner));
            Assert.Equal(DBNull.Value, clients[5].AS_ApplyUpdates("dsp", "d", 0, out count, ref owner));
            Assert.Equal("ana||dsp|d|0", owner);
        }

        [Fact]
        public void ErrorsReachComCallersAsComExceptions()
        {
            var client = LoggedIn();
            // A string where an array is expected should surface as InvalidCastException, reported
            // by type name and two spaces.
            Assert.StartsWith("System.InvalidCastException  ", Assert.Throws<COMException>(() => client.GenerarRMT("x")).Message);
            var rejected = Connected();
            object data;
            string error;
            rejected.ProgramLogin(new object[] { "", "" }, out data, out error);
            host.Abort();
            host = AppService.Host(port);
            // The replayed login repeats the rejected empty user, so its error text is expected as
            // the exception message.
            Assert.Equal("User is required", Assert.Throws<COMException>(() => rejected.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error)).Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            var client = LoggedIn();
            client.Dispose();
            // A call after Dispose is expected to fail with ObjectDisposedException, reported as a
            // COMException.
            Assert.StartsWith("System.ObjectDisposedException  ", Assert.Throws<COMException>(() => client.GenerarRMT(new object[0])).Message);
        }
    }
}
