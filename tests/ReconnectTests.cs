/*
 * Checks what KNmSopss does once the server end has gone away: which calls log in again and retry,
 * which throw a COMException, and which report through their error output. IClassFixture gives
 * this class its own StandInServer on its own port. Its restarts and pauses therefore never touch
 * the server shared by the "server" collection.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmSopssBD.Tests
{
    /// <summary>Each test drops the connection by restarting the stand-in server on the same port.</summary>
    public class ReconnectTests : IClassFixture<StandInServer>
    {
        /// <summary>
        /// The text the client is expected to put in its error when the connection was lost or
        /// timed out.
        /// </summary>
        const string Inactivity = "El tiempo de inactividad ha sido superado";
        readonly StandInServer server;

        public ReconnectTests(StandInServer server) => this.server = server;

        [Fact]
        public void EjecutarSQL_logs_in_again_with_the_kept_login_and_retries()
        {
            KNmSopss client = server.LoggedIn();
            server.Restart();

            // The restarted server has no session, so success here means the client logged in
            // again before retrying.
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
            // Procesar does not throw. It reports the loss with code 0, an output of 0 and a
            // non-empty error.
            Assert.Equal(0, client.Procesar(new object[] { "P" }, out object output, out string error));
            Assert.Equal(0, output);
            Assert.NotEmpty(error);
        }

        /// <summary>Stops the server where it is and gives the client's channel a timeout of a second.</summary>
        void TimeOutNextCall(KNmSopss client)
        {
            // Stopping the process keeps the socket open but leaves it unanswered, so the call
            // waits out the one-second timeout instead of seeing a closed connection. The timeout
            // is set through reflection on the private field com.
            server.Pause();
            ((IContextChannel)typeof(KNmSopss).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client)).OperationTimeout = TimeSpan.FromSeconds(1);
        }

        [Fact]
        public void Updates_that_time_out_are_reported_and_not_sent_again()
        {
            KNmSopss client = server.LoggedIn();
            TimeOutNextCall(client);
            object owner = null;
            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => client.AS_ApplyUpdates("Empleados", new object[] { "delta" }, 0, out _, ref owner)).Message);
            // Killing the stopped process and starting a new one leaves a live server for the next
            // step and for later tests.
            server.Restart();

            client = server.LoggedIn();
            TimeOutNextCall(client);
            // Unlike the dropped connection in the first test, a timed-out EjecutarSQL is expected
            // to be reported, not retried.
            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "UPDATE T SET A = 1" }, out _, out _)).Message);
            server.Restart();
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
