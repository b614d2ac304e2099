/// <summary>
/// getTable and updateTable take table names and work on the database picked by setDatabase.
/// </summary>
public interface SimpleDB
{
    /// <summary>
    /// Sets the database that is being used
    /// </summary>
    void setDatabase(string dbName);
    /// <summary>
    /// Returns the name of the database currently in use
    /// </summary>
    string getCurrentDatabase();
    /// <summary>
    /// Used by classes who need to Get some information
    /// </summary>
    DBTable getTable(string tableName);
    /// <summary>
    /// Something has changed its value and should be saved at some point in time ...
    /// </summary>
    void updateTable(DBTable table);
    /// <summary>
    /// Wipes out the stored data
    /// </summary>
    void wipeout();
}
