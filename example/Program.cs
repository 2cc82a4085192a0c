// Hace la parte del cliente Delphi: Example.exe equipo puerto usuario clave [sql ...]
using System;
using System.Linq;
using System.Text;
using KNmPsiscBD;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (KNmPsisc server = new KNmPsisc())
            {
                // args[0] and args[1] are the server host and port, and args[2] and args[3] are
                // the user and password.
                server.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                // A result of 0 means login succeeded, and any other value ends the program after
                // the error is printed.
                int login = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: {0} {1}", login, error);
                if (login != 0)
                    return;
                Console.WriteLine("BuscarFechaServidor: {0}", server.BuscarFechaServidor());
                // Every argument after the fourth is run as one SQL statement.
                foreach (string sql in args.Skip(4))
                {
                    int result = server.EjecutarSQL(new object[] { sql }, out dataOut, out error);
                    // On success dataOut is cast to object[] and joined with " | ", and on failure
                    // the error text is printed instead.
                    Console.WriteLine("EjecutarSQL {0}: {1}", sql, result == 0 ? string.Join(" | ", (object[])dataOut) : error);
                }
                // Provider names come back as one tab-separated string, which is split below with
                // empty entries dropped.
                string providers = (string)server.AS_GetProviderNames();
                Console.WriteLine("AS_GetProviderNames: {0}", providers);
                foreach (string provider in providers.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int recsOut;
                    object parameters = DBNull.Value, ownerData = null;
                    // A Count of -1 asks for every record, and the returned packet is printed as
                    // UTF-8 text.
                    byte[] packet = (byte[])server.AS_GetRecords(provider, -1, out recsOut, 0, null, ref parameters, ref ownerData);
                    Console.WriteLine("AS_GetRecords {0} ({1}):\n{2}", provider, recsOut, Encoding.UTF8.GetString(packet));
                }
            }
        }
    }
}
