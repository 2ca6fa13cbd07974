using System.Runtime.InteropServices;
using Xunit;

namespace KNmSopssBD.Tests
{
    /// <summary>Each test drops the connection by restarting the stand-in server on the same port.</summary>
    public class ReconnectTests : IClassFixture<StandInServer>
    {
        const string Inactivity = "El tiempo de inactividad ha sido superado";
        readonly StandInServer server;

        public ReconnectTests(StandInServer server) => this.server = server;

        [Fact]
        public void EjecutarSQL_logs_in_again_with_the_kept_login_and_retries()
        {
            KNmSopss client = server.LoggedIn();
            server.Restart();

            Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT 1" }, out object output, out _));
            Assert.Equal(new object[] { "SELECT 1" }, output);
        }

        [Fact]
        public void Calls_that_do_not_retry_report_the_dropped_connection()
        {
            KNmSopss client = server.LoggedIn();
            server.Restart();

            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out _)).Message);

            client = server.LoggedIn();
            server.Restart();
            Assert.Equal(0, client.Procesar(new object[] { "P" }, out object output, out string error));
            Assert.Equal(0, output);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void Dispose_after_a_dropped_connection_does_not_throw()
        {
            KNmSopss client = server.LoggedIn();
            server.Restart();
            // The first call finds the session ended by the server; the second finds the connection
            // broken, which faults the channel.
            Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out _));
            Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out _));

            client.Dispose();
        }
    }
}
