/*
 * Runs each xUnit test against the stub Kactus server, hosted in-process on a free loopback port,
 * through a KNmPsisc client set to that address. The constructor opens the host and points the
 * client at it, and Dispose disposes the client and then closes the host. The helpers log in, run
 * SQL that must succeed, and fetch whole providers, leaving the out values in shared fields. The
 * stub's SQLite database is static, so tables outlive hosts within the process, and each test uses
 * its own table names.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KNmPsiscBD;
using Xunit;

namespace Tests
{
    // Cada prueba llama a KNmPsisc como el cliente Delphi, contra el sustituto del servidor Kactus.
    public class KNmPsiscTests : IDisposable
    {
        readonly int port;
        ServiceHost host;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own client, host and
        /// port.
        /// </summary>
        readonly KNmPsisc server = new KNmPsisc();
        /// <summary>
        /// Shared out slots: the helpers leave the last call's output here for the test to assert
        /// on.
        /// </summary>
        object dataOut;
        string error;
        object ownerData;

        public KNmPsiscTests()
        {
            // Binding to port 0 lets the OS choose a free loopback port, which is read back and
            // released so the stub host can listen on it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = KactusServer.Program.Open(port);
            server.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            server.Dispose();
            host.Close();
        }

        void Login()
        {
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
        }

        object[] Sql(params object[] dataIn)
        {
            Assert.Equal(0, server.EjecutarSQL(dataIn, out dataOut, out error));
            return (object[])dataOut;
        }

        object Records(string provider, string commandText, object parameters)
        {
            int recsOut;
            return server.AS_GetRecords(provider, -1, out recsOut, 0, commandText, ref parameters, ref ownerData);
        }

        static string Text(object packet)
        {
            return Encoding.UTF8.GetString((byte[])packet);
        }

        [Fact]
        public void LoginAcceptedRefusedAndRequired()
        {
            // Before login the stub throws a fault, and the test expects the client to surface it
            // as a COMException carrying the same text.
            COMException e = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
            Assert.Contains("Sesión no iniciada", e.Message);
            Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Usuario o clave vacíos", error);
            Login();
            Assert.Equal(new object[] { "ana" }, dataOut);
        }

        [Fact]
        public void EjecutarSQLReturnsRowsOrError()
        {
            Login();
            Sql("CREATE TABLE sql_t(id, nombre)");
            // A statement with no result columns yields the affected-row count, here 1, while a
            // query yields each row as tab-joined text such as "1\tAna".
            Assert.Equal(new object[] { 1 }, Sql("INSERT INTO sql_t VALUES(?, ?)", 1, "Ana"));
            Assert.Equal(new object[] { "1\tAna" }, Sql("SELECT * FROM sql_t WHERE nombre = ?", "Ana"));
            Assert.Equal(1, server.EjecutarSQL(new object[] { "SELECT * FROM nada" }, out dataOut, out error));
            Assert.Contains("no such table: nada", error);
        }

        [Fact]
        public void ProviderData()
        {
            Login();
            Sql("CREATE TABLE clientes(id PRIMARY KEY, nombre)");
            int errorCount;
            object delta = Encoding.UTF8.GetBytes("1\tAna\n2\tLuis");
            // No insert failed, so the stub returns null, which the test expects to come back as
            // DBNull.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("clientes", delta, -1, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Assert.Equal("1\tAna\n2\tLuis", Text(Records("clientes", null, DBNull.Value)));
            // A single parameter value, not an array, is expected to bind to the one placeholder.
            Assert.Equal("2\tLuis", Text(Records("clientes", "SELECT * FROM clientes WHERE nombre = ?", "Luis")));
            Assert.Contains("clientes", ((string)server.AS_GetProviderNames()).Split('\t'));
            Assert.Equal("id\tnombre", server.AS_GetParams("clientes", ref ownerData));
            Assert.Equal("2\tLuis", Text(server.AS_RowRequest("clientes", Encoding.UTF8.GetBytes("2"), 0, ref ownerData)));
            Assert.Equal("", server.AS_DataRequest("clientes", DBNull.Value));
            object parameters = "Ana";
            server.AS_Execute("clientes", "DELETE FROM clientes WHERE nombre = ?", ref parameters, ref ownerData);
            Assert.Equal("2\tLuis", Text(Records("clientes", null, DBNull.Value)));
            // An unknown table makes the stub's query throw, and the test expects that as a
            // COMException.
            Assert.Throws<COMException>(() => Records("nada", null, DBNull.Value));
            delta = Encoding.UTF8.GetBytes("2\tOtra\n3\tEva");
            // Row 2 still exists after the delete, so its insert breaks the primary key while row
            // 3 goes in, giving one error.
            Assert.Contains("constraint", (string)server.AS_ApplyUpdates("clientes", delta, -1, out errorCount, ref ownerData));
            Assert.Equal(1, errorCount);
        }

        [Fact]
        public void ProgramCalls()
        {
            Login();
            // The stub's Generic echoes its input, so DBNull is expected to come back as a single
            // empty string.
            Assert.Equal(0, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.True(Math.Abs((server.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
            server.AsignaEmpresa(new object[] { "ACME" });
            server.BuscarPathProgramaArreglo(new object[] { "NM01", "NM02" }, "-x", "U", "ana", out dataOut);
            Assert.Equal(new object[] { "ACME/NM01.exe -x", "ACME/NM02.exe -x" }, dataOut);
            Assert.Equal(3, server.GenerarRMT(new object[] { "a", "b", "c" }));
            server.ActualizarSalidas("NM01");
        }

        [Fact]
        public void LostSessionLogsInAgain()
        {
            Login();
            Sql("CREATE TABLE perdida(id)");
            // Reopening the host drops the client's session while the stub's static database keeps
            // the table, so the next call succeeds only if the client logs in again by itself.
            host.Close();
            host = KactusServer.Program.Open(port);
            Assert.Equal("", Text(Records("perdida", null, DBNull.Value)));
            host.Close();
            host = KactusServer.Program.Open(port);
            // DELETE on the empty table reports 0 changed rows.
            Assert.Equal(new object[] { 0 }, Sql("DELETE FROM perdida"));
        }

        [Fact]
        public void DisposeClosesChannel()
        {
            Login();
            server.Dispose();
            Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        }
    }
}
