// Stand-in for the Kactus application server: each MIDAS provider is a table of one
// in-memory SQLite database shared by all sessions; a data packet is UTF-8 text,
// one line a row, values joined by tabs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using Mono.Data.Sqlite;
using KNmPsiscBD.ServiceReference;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KactusService : IKNmPsiscWCF
    {
        static readonly SqliteConnection db = OpenDb();
        string user;
        string empresa;

        static SqliteConnection OpenDb()
        {
            SqliteConnection c = new SqliteConnection("Data Source=:memory:");
            c.Open();
            return c;
        }

        void Begin(string operation, params object[] got)
        {
            Console.WriteLine("{0} {1} {2}", user, operation, string.Join(" ", got.Select(Text)));
            if (user == null)
                throw new FaultException("Sesión no iniciada");
        }

        static string Text(object value)
        {
            object[] values = value as object[];
            byte[] bytes = value as byte[];
            if (values != null)
                return string.Join("\t", values.Select(Text));
            return bytes != null ? Encoding.UTF8.GetString(bytes) : Convert.ToString(value);
        }

        static string Table(string ProviderName)
        {
            return "\"" + ProviderName.Replace("\"", "\"\"") + "\"";
        }

        static List<object[]> Run(string sql, IEnumerable<object> values, out int changed)
        {
            lock (db)
            {
                using (SqliteCommand command = new SqliteCommand(sql, db))
                {
                    foreach (object value in values)
                        command.Parameters.Add(new SqliteParameter { Value = value });
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        List<object[]> rows = new List<object[]>();
                        while (reader.Read())
                        {
                            object[] row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            rows.Add(row);
                        }
                        changed = reader.FieldCount == 0 ? reader.RecordsAffected : -1;
                        return rows;
                    }
                }
            }
        }

        static List<object[]> Run(string sql, params object[] values)
        {
            int changed;
            return Run(sql, values, out changed);
        }

        static byte[] Packet(IEnumerable<object[]> rows)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", rows.Select(Text)));
        }

        static IEnumerable<string[]> Unpack(object packet)
        {
            return Text(packet).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Split('\t'));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Begin("AS_ApplyUpdates", ProviderName, Delta);
            List<string> errors = new List<string>();
            foreach (string[] row in Unpack(Delta))
            {
                try
                {
                    Run("INSERT INTO " + Table(ProviderName) + " VALUES (" + string.Join(",", row.Select(v => "?")) + ")", row);
                }
                catch (SqliteException e)
                {
                    errors.Add(e.Message);
                }
            }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : string.Join("\n", errors);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Begin("AS_GetRecords", ProviderName, Count, CommandText, Params);
            List<object[]> rows = Run(CommandText == "" ? "SELECT * FROM " + Table(ProviderName) : CommandText, Params);
            if (Count >= 0 && rows.Count > Count)
                rows = rows.GetRange(0, Count);
            RecsOut = rows.Count;
            return Packet(rows);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Begin("AS_DataRequest", ProviderName, Data);
            return Text(Data);
        }

        public object AS_GetProviderNames()
        {
            Begin("AS_GetProviderNames");
            return Text(Run("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name").Select(r => r[0]).ToArray());
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Begin("AS_GetParams", ProviderName);
            lock (db)
            {
                using (SqliteCommand command = new SqliteCommand("SELECT * FROM " + Table(ProviderName), db))
                using (SqliteDataReader reader = command.ExecuteReader())
                    return string.Join("\t", Enumerable.Range(0, reader.FieldCount).Select(reader.GetName));
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Begin("AS_RowRequest", ProviderName, Row, RequestType);
            string key = Unpack(Row).First()[0];
            return Packet(Run("SELECT * FROM " + Table(ProviderName)).Where(r => Text(r[0]) == key));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Begin("AS_Execute", ProviderName, CommandText, Params);
            Run(CommandText, Params);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("{0} ProgramLogin {1}", user, pDataIN[0]);
            pDataOUT = null;
            pStError = null;
            if (string.IsNullOrEmpty(Text(pDataIN[0])) || string.IsNullOrEmpty(Text(pDataIN[1])))
            {
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            user = Text(pDataIN[0]);
            pDataOUT = new object[] { user };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Begin("Generic", pDataIN);
            pDataOUT = pDataIN;
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Begin("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Begin("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Begin("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(code => (object)(empresa + "/" + code + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Begin("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Begin("AsignaEmpresa", pDataIN);
            empresa = Text(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Begin("EjecutarSQL", pDataIN);
            pStError = null;
            try
            {
                int changed;
                List<object[]> rows = Run(Text(pDataIN[0]), pDataIN.Skip(1), out changed);
                pDataOUT = changed < 0 ? rows.Select(Text).ToArray<object>() : new object[] { changed };
                return 0;
            }
            catch (SqliteException e)
            {
                pDataOUT = null;
                pStError = e.Message;
                return 1;
            }
        }
    }
}
