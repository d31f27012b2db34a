// The client program's part: Example HOST PORT USER PASSWORD
using System;
using KBiHdepeBD;

public static class Program
{
    public static void Main(string[] args)
    {
        using (var client = new KBiHdepe())
        {
            // One client object serves both interfaces: kactus for the application calls, provider
            // for the Midas provider calls.
            IKBiHdepe kactus = client;
            Midas.IAppServer provider = client;
            object data;
            string error;
            // Held as object because the provider calls take them by ref and may replace them.
            object owner = "owner";
            object parameters = 5;
            int count;

            // args[0] is the host and args[1] the port; the tests show this connects at once, so
            // it must come before any other call.
            kactus.Set_Appserver(args[0], args[1]);
            // Login comes next, because the server fails calls from a session that has not logged
            // in.
            Console.WriteLine("ProgramLogin: " + kactus.ProgramLogin(new object[] { args[2], args[3] }, out data, out error) + " " + Show(data) + " " + error);
            kactus.AsignaEmpresa(new object[] { "EMP01" });
            Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
            kactus.ActualizarSalidas("NM001");
            Console.WriteLine("Generic: " + kactus.Generic(new object[] { "a", 1 }, out data) + " " + Show(data));
            Console.WriteLine("EjecutarSQL: " + kactus.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error) + " " + Show(data) + " " + error);
            kactus.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "?p=1", "A", "U01", out data);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Show(data));
            Console.WriteLine("GenerarRMT: " + kactus.GenerarRMT(new object[] { "2026", "12" }));
            Console.WriteLine("AS_GetRecords: " + provider.AS_GetRecords("dspEmpleados", 10, out count, 0, "SELECT *", ref parameters, ref owner) + " " + count + " [" + parameters + "]");
            // A null ApplyUpdates answer arrives as DBNull.Value, so the type name printed is then
            // DBNull.
            Console.WriteLine("AS_ApplyUpdates: " + provider.AS_ApplyUpdates("dspEmpleados", "delta", 0, out count, ref owner).GetType().Name + " " + count + " " + owner);
            // Reset because AS_GetRecords hands parameters back replaced.
            parameters = "id=7";
            provider.AS_Execute("dspEmpleados", "DELETE", ref parameters, ref owner);
            Console.WriteLine("AS_Execute: " + owner);
            Console.WriteLine("AS_GetParams: " + provider.AS_GetParams("dspCargos", ref owner));
            Console.WriteLine("AS_DataRequest: " + provider.AS_DataRequest("dspCargos", DBNull.Value));
            Console.WriteLine("AS_RowRequest: " + provider.AS_RowRequest("dspCargos", "row", 1, ref owner));
            Console.WriteLine("AS_GetProviderNames: " + provider.AS_GetProviderNames());
        }
    }

    private static string Show(object value)
    {
        // Arrays print as "{ a, b }"; anything else goes through Convert.ToString, which gives ""
        // for null.
        return value is object[] ? "{ " + string.Join(", ", (object[])value) + " }" : Convert.ToString(value);
    }
}
