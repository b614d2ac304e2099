/*
 * Implements SimpleDB on Unity PlayerPrefs. Each table is stored as one serialized string under
 * the key database name, underscore, table name, and the names of tables written so far are kept
 * under database name plus "_tables". Tables are cached per database after their first read.
 * Callers edit the returned DBTable in memory and must pass it to updateTable to persist it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerPrefsSimpleDBImpl: SimpleDB {
    const string DELIMITER = "$^°$";
    Dictionary<string, DBTable> cachedTables = new Dictionary<string, DBTable>();
    string currentDatabase = "default";

    public PlayerPrefsSimpleDBImpl() {
    }

    public void setDatabase(string dbName) {
        if(dbName != this.currentDatabase) {
            // Changing database drops the cache so tables loaded from the previous database are
            // not returned.
            this.cachedTables.Clear();
        }
        this.currentDatabase = dbName;
    }

    public string getCurrentDatabase() {
        return this.currentDatabase;
    }

    public DBTable getTable(string tableName) {
        // A null name becomes the text "null", and names are trimmed, so " a " and "a" share one
        // cache entry. A blank name yields an EmptyDBTable without reading PlayerPrefs.
        tableName = tableName ?? "null";
        tableName = tableName.Trim();
        if(!this.cachedTables.ContainsKey(tableName)) {
            DBTable table;
            if(tableName == string.Empty) {
                table = new EmptyDBTable();
            } else {
                string serializedTable = PlayerPrefs.GetString(this.currentDatabase + "_" + tableName, string.Empty);
                table = DBTable.deserialize(tableName, serializedTable, DELIMITER);
            }
            this.cachedTables.Add(tableName, table);
        }
        return this.cachedTables[tableName];
    }

    public void updateTable(DBTable table) {
        // Records the table's name in the index before writing its data, so wipeout can find it
        // later. Nothing here calls PlayerPrefs.Save.
        string[] tablesDump = PlayerPrefs.GetString(this.currentDatabase + "_tables", string.Empty).Split(new string[] { DELIMITER }, StringSplitOptions.RemoveEmptyEntries);
        List<string> tablesNameList = tablesDump.asList();
        if(!tablesNameList.Contains(table.name)) {
            tablesNameList.Add(table.name);
            string updatedTablesDump = tablesNameList.join(DELIMITER);
            PlayerPrefs.SetString(this.currentDatabase + "_tables", updatedTablesDump);
        }

        PlayerPrefs.SetString(this.currentDatabase + "_" + table.name, table.serialize(DELIMITER));
    }

    public void wipeout() {
        // Deletes only the tables that updateTable has recorded, then removes the index key and
        // empties the cache.
        string[] tablesDump = PlayerPrefs.GetString(this.currentDatabase + "_tables", string.Empty).Split(new string[] { DELIMITER }, StringSplitOptions.RemoveEmptyEntries);
        List<string> tablesNameList = tablesDump.asList();
        for(int i = 0, count = tablesNameList.Count; i < count; ++i) {
            PlayerPrefs.DeleteKey(this.currentDatabase + "_" + tablesNameList[i]);
        }
        PlayerPrefs.DeleteKey(this.currentDatabase + "_tables");
        this.cachedTables.Clear();
    }
}
