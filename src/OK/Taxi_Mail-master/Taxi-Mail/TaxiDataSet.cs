/*
 * Defines the in-memory Driver table and a SQL Server adapter that loads it and writes its changes
 * back. TaxiDataSet builds the schema in code: an auto-numbered id_Driver key, one text column per
 * TextColumns entry, and a pic byte-array column. DriverTableAdapter binds the same names to the
 * parameters of its INSERT and UPDATE commands, so both classes depend on TextColumns and on the
 * Driver table in the database having matching columns. Fill loads rows into the table, and Update
 * sends its added, changed and deleted rows back.
 */
namespace Taxi_Mail
{
    using System.Data;

    public class TaxiDataSet : DataSet
    {
        /// <summary>
        /// Shared by the table schema and the adapter's parameters. Its order also fixes the column
        /// positions after id_Driver, which positional Rows.Add calls rely on.
        /// </summary>
        internal static readonly string[] TextColumns = new string[] { "Name_Driver", "Famili", "TypeMachin", "ModelMachin", "color", "Pelak", "Comment" };
        private DataTable tableDriver;

        public TaxiDataSet()
        {
            this.tableDriver = this.Tables.Add("Driver");
            DataColumn id = this.tableDriver.Columns.Add("id_Driver", typeof(int));
            id.AutoIncrement = true;
            // New rows get -1, -2, -3 and so on, which cannot clash with the positive identities
            // loaded from the database. On Update, the SELECT at the end of the INSERT command
            // returns the real identity, and the adapter copies it back into the row.
            id.AutoIncrementSeed = -1;
            id.AutoIncrementStep = -1;
            id.ReadOnly = true;
            this.tableDriver.PrimaryKey = new DataColumn[] { id };
            foreach (string name in TextColumns)
            {
                this.tableDriver.Columns.Add(name, typeof(string));
            }
            this.tableDriver.Columns.Add("pic", typeof(byte[]));
        }

        public DataTable Driver
        {
            get
            {
                return this.tableDriver;
            }
        }
    }
}

namespace Taxi_Mail.TaxiDataSetTableAdapters
{
    using System.ComponentModel;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;

    public class DriverTableAdapter : Component
    {
        private SqlDataAdapter adapter;

        public DriverTableAdapter()
        {
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["TaxiConnectionString"].ConnectionString);
            this.adapter = new SqlDataAdapter("SELECT id_Driver, Name_Driver, Famili, TypeMachin, ModelMachin, color, Pelak, Comment, pic FROM Driver", connection);
            this.adapter.InsertCommand = new SqlCommand("INSERT INTO Driver (Name_Driver, Famili, TypeMachin, ModelMachin, color, Pelak, Comment, pic) VALUES (@Name_Driver, @Famili, @TypeMachin, @ModelMachin, @color, @Pelak, @Comment, @pic); SELECT id_Driver FROM Driver WHERE (id_Driver = SCOPE_IDENTITY())", connection);
            this.adapter.UpdateCommand = new SqlCommand("UPDATE Driver SET Name_Driver = @Name_Driver, Famili = @Famili, TypeMachin = @TypeMachin, ModelMachin = @ModelMachin, color = @color, Pelak = @Pelak, Comment = @Comment, pic = @pic WHERE (id_Driver = @Original_id_Driver)", connection);
            this.adapter.DeleteCommand = new SqlCommand("DELETE FROM Driver WHERE (id_Driver = @Original_id_Driver)", connection);
            foreach (SqlCommand command in new SqlCommand[] { this.adapter.InsertCommand, this.adapter.UpdateCommand })
            {
                foreach (string name in TaxiDataSet.TextColumns)
                {
                    command.Parameters.Add("@" + name, SqlDbType.NVarChar, 0, name);
                }
                command.Parameters.Add("@pic", SqlDbType.Image, 0, "pic");
            }
            foreach (SqlCommand command in new SqlCommand[] { this.adapter.UpdateCommand, this.adapter.DeleteCommand })
            {
                // An UPDATE or DELETE finds its row by the id it was loaded with. A deleted row
                // has only an Original version, so Current could not be used here.
                command.Parameters.Add("@Original_id_Driver", SqlDbType.Int, 0, "id_Driver").SourceVersion = DataRowVersion.Original;
            }
        }

        public bool ClearBeforeFill { get; set; }

        public int Fill(DataTable dataTable)
        {
            // ClearBeforeFill starts false. Filling again then merges by the primary key: rows
            // with an id already present are refreshed rather than duplicated.
            if (this.ClearBeforeFill)
            {
                dataTable.Clear();
            }
            return this.adapter.Fill(dataTable);
        }

        public int Update(DataTable dataTable)
        {
            // Returns the number of rows written. If an UPDATE or DELETE touches no row,
            // SqlDataAdapter throws DBConcurrencyException.
            return this.adapter.Update(dataTable);
        }
    }
}
