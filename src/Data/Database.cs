/*
 * Keeps a trip logbook in a SQL Server Compact file with three tables: records for trips,
 * locations, and via, which links a record to intermediate locations. The constructor sets the
 * file path and builds the schema when the file is missing. Open must succeed before any read or
 * write, because every public data method returns early with null, false or no action on a closed
 * connection. Reads fill two in-memory lists that the Records and Locations properties serve as
 * caches. Inserts add to those caches, and deletes set them to null so the next property access
 * reloads from the file.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Pocket_Logbook.Util;

namespace Pocket_Logbook.Data
{
	/// <summary>
	/// Holds one connection at a time. Callers construct it, call Open, use the read and write
	/// methods, and call Close when done or before the file is moved.
	/// </summary>
	public class Database
	{
        /// <summary>
        /// Names of tables and their fields
        /// </summary>
        public class TB_RECORDS
        {
            /// <summary>
            /// Column names of the records table. The SQL strings in this class spell these names
            /// literally, so renaming one means editing both places.
            /// </summary>
            public const string NAME           = "records";
            public const string COL_ROW_ID     = "row_id";
            public const string COL_DATE_START = "date_start";
            public const string COL_KM_START   = "km_start";
            public const string COL_ORIGIN_ID  = "origin_id";
            public const string COL_DATE_END   = "date_end";
            public const string COL_KM_END     = "km_end";
            public const string COL_DESTINATION_ID = "dest_id";
            public const string COL_NOTES      = "notes";
        }
        /// <summary>
        /// default_route is a bit column, read back through GetBool into Location.DefaultRoute.
        /// </summary>
        public class TB_LOCATIONS
        {
            public const string NAME           = "locations";
            public const string COL_ROW_ID     = "row_id";
            public const string COL_NAME       = "name";
            public const string COL_DEFAULT_ROUTE = "default_route";
        }
        /// <summary>
        /// Each via row links one record (rec_id) to one location (loc_id), and a record may have
        /// any number of them.
        /// </summary>
        public class TB_VIA
        {
            public const string NAME          = "via";
            public const string COL_ROW_ID    = "row_id";
            public const string COL_RECORD_ID = "rec_id";
            public const string COL_LOCATION_ID = "loc_id";
        }

        /// <summary>
        /// Full file path, made of the directory plus DB_FILE. ConnectionString is rebuilt from it
        /// on every access, so changing it redirects the next Open.
        /// </summary>
        private string path;
        /// <summary>
        /// Null until Open succeeds and again after Close.
        /// </summary>
        private SqlCeConnection conn;

        /// <summary>
        /// Caches filled by ReadLocations and ReadRecords. They are emptied by Open, set to null by
        /// a delete, and reloaded by the Locations and Records properties when null or empty.
        /// </summary>
        private ArrayList locations = new ArrayList();
        private ArrayList records   = new ArrayList();

        /// <summary>
        /// Static and writable, so assigning it changes the file name for every Database built
        /// afterwards and for MoveTo.
        /// </summary>
        public static string DB_FILE = "logbook.sdf";

        /// <summary>
        /// Builds the schema only for a missing file, and in that case Create leaves the connection
        /// open. For an existing file the connection stays closed until the caller calls Open.
        /// </summary>
        public Database(string dbPath)
        {
            path = Path.Combine(dbPath, DB_FILE);
            if (!File.Exists(path))
                Create();
        }

        /// <summary>
        /// False for a null or empty path, otherwise whether the file is on disk at this moment.
        /// </summary>
        public bool Exists()
        {
            if (path==null || path==String.Empty)
                return false;
            return File.Exists(path);
        }

        /// <summary>
        /// Replaces any file at path with an empty database holding the three tables, and leaves
        /// the connection open. If Open fails, it returns with the file created but no tables.
        /// </summary>
        public void Create()
        {
            try
            {
                // Deleting first lets Create rebuild from scratch. File.Delete does nothing when
                // the file is absent, and CreateDatabase fails if the file exists.
                File.Delete(path);
                SqlCeEngine engine = new SqlCeEngine(ConnectionString);
                try
                {
                    engine.CreateDatabase();
                }
                finally
                {
                    // Disposed in finally so the engine is released even when CreateDatabase
                    // throws.
                    engine.Dispose();
                }

                if (!Open()) return;

                SqlCeCommand cmd = conn.CreateCommand();
                // IDENTITY makes the engine assign row_id. NewLocation and NewRecord read that
                // value back with @@IDENTITY.
                cmd.CommandText = "CREATE TABLE locations("+
                                    "row_id int IDENTITY PRIMARY KEY, "+
                                    "name nvarchar(100), "+
                                    "default_route bit"+
                                  ")";
                cmd.ExecuteNonQuery();

                cmd.CommandText = "CREATE TABLE records("+
                                      "row_id int IDENTITY PRIMARY KEY,"+
                                      "date_start datetime, "+
                                      "km_start int, "+
                                      "origin_id int,"+
                                      "date_end datetime, "+
                                      "km_end int, "+
                                      "dest_id int, "+
                                      "notes nvarchar(200)"+
                                    ")";
                cmd.ExecuteNonQuery();

                // via has no constraints, so SetVia and DeleteRecord keep its rows in step with
                // records themselves.
                cmd.CommandText = "CREATE TABLE via("+
                                    "row_id int IDENTITY PRIMARY KEY, "+
                                    "rec_id int, "+
                                    "loc_id int"+
                                  ")";

                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // A SQL error gets the detailed per-error report first. Every exception, SQL or
                // not, then also goes through Global.HandleError.
                if (e is SqlCeException)
                    HandleSqlException((SqlCeException)e);
                Global.HandleError(this, e);
            }
        }

        /// <summary>
        /// Builds one text block per SqlCeError, shows it in its own message box and logs it, then
        /// empties the builder so the next error starts fresh. An exception carrying three errors
        /// produces three boxes. Numeric parameters equal to zero and empty string parameters are
        /// left out.
        /// </summary>
        private void HandleSqlException(SqlCeException ex)
        {
            SqlCeErrorCollection errorCollection = ex.Errors;

            StringBuilder bld = new StringBuilder();

            foreach (SqlCeError err in errorCollection)
            {
                // Formats the HResult in hexadecimal; for example, -1 prints as FFFFFFFF.
                bld.Append("\n Error Code: " + err.HResult.ToString("X"));
                bld.Append("\n Message   : " + err.Message);
                bld.Append("\n Minor Err.: " + err.NativeError);
                bld.Append("\n Source    : " + err.Source);

                foreach (int numPar in err.NumericErrorParameters)
                {
                    if (0 != numPar) bld.Append("\n Num. Par. : " + numPar);
                }

                foreach (string errPar in err.ErrorParameters)
                {
                    if (String.Empty != errPar) bld.Append("\n Err. Par. : " + errPar);
                }
                MessageBox.Show(bld.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                Global.Log(bld.ToString());
                bld.Remove(0, bld.Length);
            }
        }

        /// <summary>
        /// Reuses a connection that is already open. Otherwise it opens a new one and empties both
        /// caches so the next property access reloads. A SqlCeException is swallowed without a
        /// message, and other exceptions go to Global.HandleError, so the caller learns of failure
        /// only from the false return.
        /// </summary>
        public bool Open()
        {
            if (conn!=null && conn.State==ConnectionState.Open)
                return true;
            try
            {
                conn = new SqlCeConnection(ConnectionString);
                conn.Open();
                locations = new ArrayList();
                records   = new ArrayList();
            }
            catch (Exception e)
            {
                if (!(e is SqlCeException))
                    Global.HandleError(this, e);
            }

            return (conn!=null && conn.State==ConnectionState.Open);
        }

        /// <summary>
        /// Does nothing when never opened or already closed. Setting conn to null makes the next
        /// Open build a fresh connection, while the caches keep their contents.
        /// </summary>
        public void Close()
        {
            if (conn==null || conn.State==ConnectionState.Closed)
                return;
            conn.Close();
            conn = null;
        }

        /// <summary>
        /// The argument is a directory, compared with the stored setting so that moving to the
        /// current directory does nothing. The connection is closed first so the file is not held
        /// open during the move, and it is reopened at the end whether or not the move succeeded.
        /// </summary>
        public void MoveTo(string path)
        {
            if (Global.Settings.DbPath == path)
                return;
            string newPath = Path.Combine(path, DB_FILE);
            Close();
            try
            {
                Global.Settings.DbPath = path;
                // If a file already exists at the destination, it is kept and the current file is
                // only deleted, so that database becomes the one in use. Otherwise File.Move moves
                // the file and the following Delete finds nothing to remove.
                if (!File.Exists(newPath))
                    File.Move(this.path, newPath);
                File.Delete(this.path);
                this.path = newPath;
            }
            catch (Exception e)
            {
                Global.HandleError(this, e);
            }
            Open();
        }

        /// <summary>
        /// A NULL column gives false, and a SqlCeException while reading is reported and also gives
        /// false. The other Get helpers share this shape: NULL or a read error yields the type's
        /// default.
        /// </summary>
        private bool GetBool(SqlCeDataReader reader, int col)
        {
            try
            {
                if (reader.GetValue(col)!=DBNull.Value)
                    return reader.GetBoolean(col);
            }
            catch (SqlCeException ex)
            {
                HandleSqlException(ex);
            }
            return false;
        }

        /// <summary>
        /// NULL gives 0, which callers cannot tell apart from a stored 0.
        /// </summary>
        private int GetInt(SqlCeDataReader reader, int col)
        {
            try
            {
                if (reader.GetValue(col)!=DBNull.Value)
                    return reader.GetInt32(col);
            }
            catch (SqlCeException ex)
            {
                HandleSqlException(ex);
            }
            return 0;
        }

        /// <summary>
        /// NULL gives 0f.
        /// </summary>
        public float GetFloat(SqlCeDataReader reader, int col)
        {
            try
            {
                if (reader.GetValue(col)!=DBNull.Value)
                    return reader.GetFloat(col);
            }
            catch (SqlCeException ex)
            {
                HandleSqlException(ex);
            }
            return 0f;
        }

        /// <summary>
        /// NULL gives null, not an empty string. NewRecord and UpdateRecord turn null notes back
        /// into an empty string when saving.
        /// </summary>
        public string GetString(SqlCeDataReader reader, int col)
        {
            try
            {
                if (reader.GetValue(col)!=DBNull.Value)
                    return reader.GetString(col);
            }
            catch (SqlCeException ex)
            {
                HandleSqlException(ex);
            }
            return null;
        }

        /// <summary>
        /// NULL gives new DateTime(0), which equals DateTime.MinValue. NewRecord and UpdateRecord
        /// treat that value as having no end date and store DateTime.Now instead.
        /// </summary>
        public DateTime GetDateTime(SqlCeDataReader reader, int col)
        {
            try
            {
                if (reader.GetValue(col)!=DBNull.Value)
                    return reader.GetDateTime(col);
            }
            catch (SqlCeException ex)
            {
                HandleSqlException(ex);
            }
            return new DateTime(0);
        }

        /// <summary>
        /// Replaces the record cache with every row of the table and returns it as an array, or
        /// null when the connection is closed. After an SQL error partway through, the rows read so
        /// far are still sorted and returned.
        /// </summary>
        public Record[] ReadRecords()
        {
            if (conn==null || conn.State!=ConnectionState.Open)
                return null;
            records = new ArrayList();
            SqlCeDataReader reader = null;
            try
            {
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT "+
                        "row_id,"+
                        "date_start,"+
                        "km_start,"+
                        "origin_id,"+
                        "date_end,"+
                        "km_end,"+
                        "dest_id,"+
                        "notes "+
                        "FROM records "+
                        "ORDER BY row_id DESC";
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // i walks the columns in the order of the SELECT, so adding a column means
                    // changing both the query and this sequence.
                    int i=0;
                    Record record = new Record();
                    record.ID = GetInt(reader, i++);
                    record.DateStart = GetDateTime(reader, i++);
                    record.KmStart = GetInt(reader, i++);
                    record.OriginId = GetInt(reader, i++);
                    record.DateEnd = GetDateTime(reader, i++);
                    record.KmEnd = GetInt(reader, i++);
                    record.DestinationId = GetInt(reader, i++);
                    record.Notes = GetString(reader, i++);
                    records.Add(record);
                }
            }
            catch (SqlCeException e)
            {
                HandleSqlException(e);
            }
            finally
            {
                // Also closed after an SQL error, so the reader does not stay open on the connection.
                if (reader != null)
                    reader.Close();
            }

            // The in-memory sort puts records in ascending ID order, so callers see the lowest
            // row_id first whatever order the query used.
            records.Sort(new RecordComparer());

            return (Record[])records.ToArray(typeof(Record));
        }

        /// <summary>
        /// Inserts the record, writes the engine-assigned row_id into record.ID, adds it to the
        /// cache when one exists, then replaces its via rows. via must be non-null here, because
        /// SetVia reads its Length.
        /// </summary>
        public void NewRecord(ref Record record, int[] via)
        {
            if (conn==null || conn.State!=ConnectionState.Open)
                return;

            try
            {
                // Add the new record to the DB
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = "INSERT INTO records(date_start,km_start,origin_id,date_end,km_end,dest_id,notes) VALUES (?,?,?,?,?,?,?)";

                cmd.Parameters.Add(new SqlCeParameter("date_start", SqlDbType.DateTime));
                cmd.Parameters.Add(new SqlCeParameter("km_start", SqlDbType.Int));
                cmd.Parameters.Add(new SqlCeParameter("origin_id", SqlDbType.Int));
                cmd.Parameters.Add(new SqlCeParameter("date_end", SqlDbType.DateTime));
                cmd.Parameters.Add(new SqlCeParameter("km_end", SqlDbType.Int));
                cmd.Parameters.Add(new SqlCeParameter("dest_id", SqlDbType.Int));
                cmd.Parameters.Add(new SqlCeParameter("notes", SqlDbType.NVarChar));

                cmd.Parameters["date_start"].Value = record.DateStart;
                cmd.Parameters["km_start"].Value   = record.KmStart;
                cmd.Parameters["origin_id"].Value  = record.OriginId;
                // A DateEnd of DateTime.MinValue, which GetDateTime gives for NULL, is saved as
                // the current time. For example, a record read with no end date gets the time of
                // saving.
                cmd.Parameters["date_end"].Value   = record.DateEnd != DateTime.MinValue? record.DateEnd:DateTime.Now;
                cmd.Parameters["km_end"].Value     = record.KmEnd;
                cmd.Parameters["dest_id"].Value    = record.DestinationId;
                // Null notes are stored as an empty string.
                cmd.Parameters["notes"].Value      = record.Notes!=null? record.Notes:"";

            cmd.ExecuteNonQuery();

            // Get newly created Row_Id
            cmd = conn.CreateCommand();
            // @@IDENTITY gives the last identity value generated on this connection, which is the
            // row just inserted. The result is cast to SqlDecimal and narrowed to int.
            cmd.CommandText = "SELECT @@IDENTITY FROM records";
            object o = cmd.ExecuteScalar();
            record.ID = ((System.Data.SqlTypes.SqlDecimal) o).ToSqlInt32().Value;
            // records is null after DeleteRecord. The new record is then picked up by the next
            // Records reload instead of being added here.
            if (records!=null)
            {
                records.Add(record);
                records.Sort(new RecordComparer());
            }

            SetVia(via, record.ID);
        }
        catch (SqlCeException e)
        {
            HandleSqlException(e);
        }
        }

        /// <summary>
        /// Overwrites every column of the row whose id is record.ID. The cache is only re-sorted,
        /// not given the new values. It stays current when the caller edited an object taken from
        /// Records, because ToArray copies references to the same instances.
        /// </summary>
        public void UpdateRecord(Record record, int[] via)
        {
            if (conn==null || conn.State!=ConnectionState.Open)
                return;

            try
            {
                // Update the record in the DB
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = "UPDATE records SET "+
                                    "date_start=?, "+
                                    "km_start=?, "+
                                    "origin_id=?, "+
                                    "date_end=?, "+
                                    "km_end=?, "+
                                    "dest_id=?, "+
                                    "notes=? "+
                                  " WHERE row_id="+record.ID;


                cmd.Parameters.Add(new SqlCeParameter("date_start", SqlDbType.DateTime));
                cmd.Parameters.Add(new SqlCeParameter("km_start", SqlDbType.Int));
                cmd.Parameters.Add(new SqlCeParameter("origin_id", SqlDbType.Int));
                cmd.Parameters.Add(new SqlCeParameter("date_end", SqlDbType.DateTime));
                cmd.Parameters.Add(new SqlCeParameter("km_end", SqlDbType.Int));
                cmd.Parameters.Add(new SqlCeParameter("dest_id", SqlDbType.Int));
                cmd.Parameters.Add(new SqlCeParameter("notes", SqlDbType.NVarChar));

                cmd.Parameters["date_start"].Value = record.DateStart;
                cmd.Parameters["km_start"].Value   = record.KmStart;
                cmd.Parameters["origin_id"].Value  = record.OriginId;
                cmd.Parameters["date_end"].Value   = record.DateEnd != DateTime.MinValue ? record.DateEnd : DateTime.Now;
                cmd.Parameters["km_end"].Value     = record.KmEnd;
                cmd.Parameters["dest_id"].Value    = record.DestinationId;
                cmd.Parameters["notes"].Value      = record.Notes!=null? record.Notes:"";

                cmd.ExecuteNonQuery();

                if (records!=null)
                    records.Sort(new RecordComparer());

                // Update vias
                if (via!=null)
                    SetVia(via, record.ID);
            }
            catch (SqlCeException e)
            {
                HandleSqlException(e);
            }
        }

        /// <summary>
        /// Deletes the record row, then its via rows, with the same command object. records is set
        /// to null so the next Records access reloads. A failure in the first DELETE leaves the
        /// cache as it was.
        /// </summary>
        public void DeleteRecord(Record record)
        {
            if (conn==null || conn.State!=ConnectionState.Open)
                return;
            try
            {
                // Delete the record from the DB
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = "DELETE FROM records WHERE row_id="+record.ID;
                cmd.ExecuteNonQuery();

                records = null;

                cmd.CommandText = "DELETE FROM via WHERE rec_id="+record.ID;
                cmd.ExecuteNonQuery();
            }
            catch (SqlCeException e)
            {
                HandleSqlException(e);
            }
        }

        /// <summary>
        /// Replaces the via set of a record: it deletes all its rows, then inserts one row per
        /// element. One parameterised command is reused, with rec_id set once and loc_id changed on
        /// each pass. Duplicate IDs give duplicate rows, so via {4, 7, 4} leaves three rows. It has
        /// no try block, so SQL errors land in the caller's catch.
        /// </summary>
        private void SetVia(int[] via, int recordId)
        {
            SqlCeCommand cmd = conn.CreateCommand();
            cmd.CommandText = "DELETE FROM via WHERE rec_id="+recordId;
            cmd.ExecuteNonQuery();

            cmd = conn.CreateCommand();
            cmd.CommandText = "INSERT INTO via(rec_id,loc_id) VALUES (?,?)";

            cmd.Parameters.Add(new SqlCeParameter("rec_id", SqlDbType.Int));
            cmd.Parameters.Add(new SqlCeParameter("loc_id", SqlDbType.Int));
            cmd.Parameters["rec_id"].Value = recordId;

            for(int i=0; i<via.Length; i++)
            {
                cmd.Parameters["loc_id"].Value = via[i];
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Follows the same pattern as ReadRecords: rebuilds the location cache from every row,
        /// sorts it by name, and returns an array, or null on a closed connection.
        /// </summary>
        public Location[] ReadLocations()
        {
            if (conn==null || conn.State!=ConnectionState.Open)
                return null;
            locations = new ArrayList();
            SqlCeDataReader reader = null;
            try
            {
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT row_id,name,default_route FROM locations";

                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    int i=0;
                    Location loc = new Location();
                    loc.ID = GetInt(reader, i++);
                    loc.Name = GetString(reader, i++);
                    loc.DefaultRoute = GetBool(reader, i++);
                    locations.Add(loc);
                }
            }
            catch (SqlCeException e)
            {
                HandleSqlException(e);
            }
            finally
            {
                // Also closed after an SQL error, so the reader does not stay open on the connection.
                if (reader != null)
                    reader.Close();
            }

            locations.Sort(new LocationComparer());

            return (Location[])locations.ToArray(typeof(Location));
        }

        /// <summary>
        /// Reloads when the cache is null or empty, so an empty table is queried again on each
        /// access.
        /// </summary>
        public Location[] Locations
        {
            get
            {
                if (locations==null || locations.Count==0)
                    ReadLocations();

                return (Location[])locations.ToArray(typeof(Location));
            }
        }

        /// <summary>
        /// Searches the cache linearly by ID after loading it if needed, and returns null for an
        /// unknown ID.
        /// </summary>
        public Location GetLocation(int id)
        {
            if (locations==null || locations.Count==0)
                ReadLocations();

            for(int i=0; i<locations.Count; i++)
                if (((Location)locations[i]).ID==id)
                    return (Location)locations[i];

            return null;
        }

        /// <summary>
        /// Like Locations, it reloads when the cache is null or empty, so a table with no records
        /// is queried on every access.
        /// </summary>
        public Record[] Records
        {
            get
            {
                if (records==null || records.Count==0)
                    ReadRecords();

                return (Record[])records.ToArray(typeof(Record));
            }
        }

        /// <summary>
        /// Mirrors NewRecord: inserts the row, reads the new row_id into location.ID, and adds the
        /// object to the cache, which is re-sorted by name.
        /// </summary>
        public void NewLocation(ref Location location)
        {
            if (conn==null || conn.State!=ConnectionState.Open)
                return;

            try
            {
                // Add the new location to the DB
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = "INSERT INTO locations(name,default_route) VALUES (?,?)";

                cmd.Parameters.Add(new SqlCeParameter("name", SqlDbType.NVarChar));
                cmd.Parameters.Add(new SqlCeParameter("default_route", SqlDbType.Bit));

                cmd.Parameters["name"].Value = location.Name;
                cmd.Parameters["default_route"].Value = location.DefaultRoute;

                cmd.ExecuteNonQuery();

                cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT @@IDENTITY FROM locations";
                object o = cmd.ExecuteScalar();
                location.ID  = ((System.Data.SqlTypes.SqlDecimal) o).ToSqlInt32().Value;

                if (locations!=null)
                {
                    locations.Add(location);
                    locations.Sort(new LocationComparer());
                }
            }
            catch (SqlCeException e)
            {
                HandleSqlException(e);
            }
        }

        /// <summary>
        /// The cache holds the same Location objects callers get from Locations. The re-sort by
        /// name, which runs even when the UPDATE failed, keeps the cache ordered after a rename.
        /// </summary>
        public void UpdateLocation(Location location)
        {
            if (conn==null || conn.State!=ConnectionState.Open)
                return;

            try
            {
                // Update the location in the DB
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = "UPDATE locations SET "+
                                    "name=?, "+
                                    "default_route=? "+
                                  "WHERE row_id="+location.ID;

                cmd.Parameters.Add(new SqlCeParameter("name", SqlDbType.NVarChar));
                cmd.Parameters.Add(new SqlCeParameter("default_route", SqlDbType.Bit));

                cmd.Parameters["name"].Value = location.Name;
                cmd.Parameters["default_route"].Value = location.DefaultRoute;

                cmd.ExecuteNonQuery();
            }
            catch (SqlCeException e)
            {
                HandleSqlException(e);
            }

            if (locations!=null)
                locations.Sort(new LocationComparer());
        }

        /// <summary>
        /// Removes the locations row and drops the cache so the next access reloads. Via rows and
        /// records that refer to this ID are not changed.
        /// </summary>
        public void DeleteLocation(Location location)
        {
            if (conn==null || conn.State!=ConnectionState.Open)
                return;

            try
            {
                // Delete the location from the DB
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = "DELETE FROM locations WHERE row_id="+location.ID;
                cmd.ExecuteNonQuery();

                locations = null;
            }
            catch (SqlCeException e)
            {
                HandleSqlException(e);
            }
        }

        /// <summary>
        /// True when at least one via row names this location. Only the via table is searched, not
        /// origin_id or dest_id in records. Returns false on a closed connection or an SQL error.
        /// </summary>
        public bool LocationInUse(Location location)
        {
            if (conn==null || conn.State!=ConnectionState.Open)
                return false;

            try
            {
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) FROM via WHERE loc_id="+location.ID;
                return (int)cmd.ExecuteScalar() > 0;
            }
            catch (SqlCeException e)
            {
                HandleSqlException(e);
            }
            return false;
        }

        /// <summary>
        /// Returns the location IDs linked to a record, in the order the reader delivers them.
        /// Gives an empty array when there are none and null on a closed connection.
        /// </summary>
        public int[] Via(int recordId)
        {
            if (conn==null || conn.State!=ConnectionState.Open)
                return null;

            ArrayList list = new ArrayList();

            SqlCeDataReader reader = null;
            try
            {
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT loc_id FROM via WHERE rec_id="+recordId;
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    list.Add(GetInt(reader, 0));
                }
            }
            catch (SqlCeException e)
            {
                HandleSqlException(e);
            }
            finally
            {
                // Also closed after an SQL error, so the reader does not stay open on the connection.
                if (reader != null)
                    reader.Close();
            }

            return (int[])list.ToArray(typeof(int));
        }

        // For sorting of records by ID
        private class RecordComparer : IComparer
        {
            /// <summary>
            /// Orders by ascending ID. Saved IDs come from an identity column, so no two saved
            /// records compare equal.
            /// </summary>
            public int Compare(Object x, Object y)
            {
                Record rec1 = (Record)x;
                Record rec2 = (Record)y;
                return rec1.ID.CompareTo(rec2.ID);
            }
        }

        // For sorting of Locations by name
        private class LocationComparer : IComparer
        {
            /// <summary>
            /// string.CompareTo compares by the current culture, so name order follows the device's
            /// culture settings.
            /// </summary>
            public int Compare(Object x, Object y)
            {
                Location loc1 = (Location)x;
                Location loc2 = (Location)y;
                return loc1.Name.CompareTo(loc2.Name);
            }
        }

        /// <summary>
        /// Rebuilt from path on each access, so a change made by MoveTo takes effect at the next
        /// Open.
        /// </summary>
        private string ConnectionString
        {
            get { return "Data Source = " + path; }
        }
    }
}
