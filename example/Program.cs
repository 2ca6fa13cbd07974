// Plays the client program's part: dotnet run --project example -- HOST:PORT SERVICE USER PASSWORD
using System;
using System.Linq;
using KNmSopssBD;

// Formats nested object arrays recursively in braces, so the array {"ana"} that a login returns
// prints as {ana}.
static string Show(object value) =>
    value is object[] array ? "{" + string.Join(", ", array.Select(Show)) + "}" : Convert.ToString(value);

KNmSopss client = new KNmSopss();
// Set_Appserver has to come before any other call, because it names the HOST:PORT and the service
// that the client's channel is built for.
client.Set_Appserver(args[0], args[1]);

int code = client.ProgramLogin(new object[] { args[2], args[3] }, out object output, out string error);
Console.WriteLine("ProgramLogin: " + code + " " + Show(output) + " " + error);

if (code == 0)
{
    Console.WriteLine("BuscarFechaServidor: " + client.BuscarFechaServidor());

    Midas.IAppServer appServer = client;
    object parameters = "1";
    object ownerData = null;
    // Params is passed here as one plain string, not an array, just as the tests pass it.
    object records = appServer.AS_GetRecords("Clientes", -1, out int recsOut, 0, "SELECT * FROM CLIENTES WHERE ID = ?", ref parameters, ref ownerData);
    Console.WriteLine("AS_GetRecords: " + Show(records) + ", " + recsOut + " record(s)");
}

client.Dispose();
