using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmSopssBD.Tests
{
    [Collection("server")]
    public class KNmSopssTests
    {
        readonly StandInServer server;

        public KNmSopssTests(StandInServer server) => this.server = server;

        [Fact]
        public void ProgramLogin_returns_the_server_code_output_and_error()
        {
            KNmSopss client = new KNmSopss();
            client.Set_Appserver(server.Address, "KNmSopss");

            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secreto" }, out object output, out string error));
            Assert.Equal(new object[] { "ana" }, output);
            Assert.Equal("", error);

            Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "" }, out _, out error));
            Assert.Contains("empty password", error);

            // A string in place of the input array is expected to fail on the client side as a
            // COMException.
            Assert.Throws<COMException>(() => client.ProgramLogin("ana", out _, out _));
        }

        [Fact]
        public void A_service_fault_reaches_the_caller_as_COMException_with_its_message()
        {
            KNmSopss client = new KNmSopss();
            client.Set_Appserver(server.Address, "KNmSopss");

            COMException e = Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out _));
            Assert.Contains("has not logged in", e.Message);
        }

        [Fact]
        public void Generic_sends_the_array_and_DBNull_as_an_empty_string()
        {
            KNmSopss client = server.LoggedIn();

            Assert.Equal(2, client.Generic(new object[] { "a", 5 }, out object output));
            Assert.Equal(new object[] { "a", 5 }, output);

            // DBNull.Value is expected to travel as a one-element array holding an empty string,
            // so the echoed code is 1.
            Assert.Equal(1, client.Generic(DBNull.Value, out output));
            Assert.Equal(new object[] { "" }, output);
        }

        [Fact]
        public void BuscarFechaServidor_returns_the_server_date()
        {
            Assert.InRange(server.LoggedIn().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void Program_and_company_procedures_reach_the_server()
        {
            KNmSopss client = server.LoggedIn();

            client.ActualizarSalidas("NMSALIDA");
            // Received polls the server's printed lines. Each line is the operation name followed
            // by its arguments in parentheses.
            Assert.True(server.Received("ActualizarSalidas(NMSALIDA)"));

            client.BuscarPathProgramaArreglo(new object[] { "NM01", "NM02" }, "p=1", "A", "ana", out object paths);
            Assert.Equal(new object[] { "/A/ana/NM01?p=1", "/A/ana/NM02?p=1" }, paths);

            Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));

            client.AsignaEmpresa(new object[] { "EMP7" });
            Assert.True(server.Received("AsignaEmpresa(EMP7)"));
        }

        [Fact]
        public void EjecutarSQL_Procesar_and_Progreso_bring_back_the_server_output_and_code()
        {
            KNmSopss client = server.LoggedIn();

            Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT 1" }, out object output, out string error));
            Assert.Equal(new object[] { "SELECT 1" }, output);
            Assert.Equal("", error);

            Assert.Equal(2, client.Procesar(new object[] { "P", 1 }, out output, out error));
            Assert.Equal(new object[] { "P", 1 }, output);

            Assert.Equal(1, client.Progreso(new object[] { "P" }, out output, out error));
            Assert.Equal(new object[] { "P" }, output);
        }

        [Fact]
        public void AS_GetRecords_normalises_Params_and_hands_back_an_empty_string()
        {
            Midas.IAppServer client = server.LoggedIn();
            object owner = null;

            object parameters = "7";
            // A null CommandText arrives as "" and the single Params value "7" arrives wrapped as
            // {"7"}. RecsOut is therefore 1, and the client hands Params back as an empty string.
            object records = client.AS_GetRecords("Clientes", -1, out int count, 0, null, ref parameters, ref owner);
            Assert.Equal(new object[] { "Clientes", "", new object[] { "7" } }, records);
            Assert.Equal(1, count);
            Assert.Equal("", parameters);

            parameters = DBNull.Value;
            records = client.AS_GetRecords("Clientes", -1, out count, 0, "SELECT", ref parameters, ref owner);
            Assert.Equal(new object[] { "Clientes", "SELECT", new object[] { "" } }, records);
        }

        [Fact]
        public void AS_calls_reach_the_server_through_IAppServer()
        {
            Midas.IAppServer client = server.LoggedIn();
            object owner = "o";

            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Empleados", new object[] { "delta" }, 0, out int errors, ref owner));
            Assert.Equal(0, errors);
            // Only "Empleados" is listed, because this session's service instance has stored only
            // that provider.
            Assert.Equal("Empleados", client.AS_GetProviderNames());

            Assert.Equal(new object[] { "" }, client.AS_DataRequest("Empleados", DBNull.Value));
            Assert.Equal(new object[] { "Empleados", "o" }, client.AS_GetParams("Empleados", ref owner));

            Assert.Equal("fila", client.AS_RowRequest("Empleados", "fila", 3, ref owner));
            Assert.Equal(3, owner);

            object parameters = "p";
            client.AS_Execute("Empleados", "DELETE", ref parameters, ref owner);
            Assert.Equal("Empleados: DELETE", owner);
        }
    }
}
