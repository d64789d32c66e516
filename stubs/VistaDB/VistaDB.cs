// Stand-in for the VistaDB assembly: the members that the site calls, each handed on to MariaDB
// through MySqlConnector. A stored procedure's declared parameters are derived from the server;
// the caller's values are set by name and the rest go as NULL. Output values are copied back to
// the caller's parameters once the command has run or its reader is closed.
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using MySqlConnector;

[assembly: AssemblyVersion(VistaDB.Build.Version.RegularBuild)]
[assembly: AssemblyFileVersion(VistaDB.Build.Version.RegularBuild)]

namespace VistaDB {
    public enum VistaDBType { NVarChar }
}

namespace VistaDB.Provider {
    public class VistaDBConnection {
        internal readonly MySqlConnection Connection;

        public VistaDBConnection(string connectionString) {
            Connection = new MySqlConnection(connectionString);
        }

        public void Open() {
            Connection.Open();
        }

        public void Close() {
            Connection.Close();
        }
    }

    public class VistaDBParameter {
        /// <summary>
        /// This stub drops the dbType and size arguments, so a parameter keeps only its name,
        /// direction and value; VistaDB's own parameter keeps the type and size it is given.
        /// </summary>
        public VistaDBParameter(string parameterName, VistaDBType dbType, int size) {
            ParameterName = parameterName;
        }

        public string ParameterName { get; }
        public ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public object Value { get; set; }
    }

    public class VistaDBParameterCollection : List<VistaDBParameter> {
        public VistaDBParameter AddWithValue(string parameterName, object value) {
            var parameter = new VistaDBParameter(parameterName, VistaDBType.NVarChar, 0) { Value = value };
            Add(parameter);
            return parameter;
        }
    }

    public class VistaDBCommand {
        private readonly MySqlCommand command;

        public VistaDBCommand(string commandText, VistaDBConnection connection) {
            command = new MySqlCommand(commandText, connection.Connection);
        }

        public CommandType CommandType {
            get { return command.CommandType; }
            set { command.CommandType = value; }
        }

        public VistaDBParameterCollection Parameters { get; } = new VistaDBParameterCollection();

        public int ExecuteNonQuery() {
            SetParameters();
            int rows = command.ExecuteNonQuery();
            CopyOutputValues();
            return rows;
        }

        public VistaDBDataReader ExecuteReader() {
            SetParameters();
            return new VistaDBDataReader(command.ExecuteReader(), this);
        }

        private void SetParameters() {
            command.Parameters.Clear();
            MySqlCommandBuilder.DeriveParameters(command);
            foreach (MySqlParameter declared in command.Parameters) {
                VistaDBParameter given = Find(declared.ParameterName);
                declared.Value = given?.Value ?? DBNull.Value;
            }
        }

        internal void CopyOutputValues() {
            foreach (MySqlParameter declared in command.Parameters) {
                VistaDBParameter given = Find(declared.ParameterName);
                if (given != null && declared.Direction != ParameterDirection.Input) {
                    given.Value = declared.Value;
                }
            }
        }

        private VistaDBParameter Find(string declaredName) {
            return Parameters.Find(p => string.Equals(p.ParameterName.TrimStart('@'), declaredName.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
        }
    }

    public class VistaDBDataReader {
        private readonly MySqlDataReader reader;
        private readonly VistaDBCommand command;

        internal VistaDBDataReader(MySqlDataReader reader, VistaDBCommand command) {
            this.reader = reader;
            this.command = command;
        }

        public bool Read() {
            return reader.Read();
        }

        public int GetOrdinal(string name) {
            return reader.GetOrdinal(name);
        }

        public string GetString(int ordinal) {
            return reader.GetString(ordinal);
        }

        public int GetInt32(int ordinal) {
            return reader.GetInt32(ordinal);
        }

        public DateTime GetDateTime(int ordinal) {
            return reader.GetDateTime(ordinal);
        }

        public bool IsDBNull(int ordinal) {
            return reader.IsDBNull(ordinal);
        }

        public void Close() {
            reader.Close();
            command.CopyOutputValues();
        }
    }
}
