/*
 * A small string-only table store. SimpleDB is the backend contract, DBTable keeps an ordered list
 * of DBRow, and each DBRow is a list of string columns. Tables turn into text and back: columns
 * are joined by a delimiter, and rows by "_row" followed by that delimiter. Typed reads such as
 * asInt parse the stored strings on demand.
 */
using System;
using System.Collections.Generic;

public interface SimpleDB {
    void setDatabase(string dbName);
    string getCurrentDatabase();

    DBTable getTable(string tableName);
    void updateTable(DBTable table);

    void wipeout();
}

public class DBRow {
    List<string> columns;

    /// <summary>
    /// rowIndex is set once here, and removing rows does not renumber the remaining ones.
    /// </summary>
    public DBRow(int rowIndex, string[] columns) {
        this.rowIndex = rowIndex;
        this.columns = new List<string>(columns);
    }

    public int rowIndex { get; private set; }
    public int columnCount {
        get { return this.columns == null ? 0 : this.columns.Count; }
    }

    /// <summary>
    /// Throws if the column is missing or its text does not parse as the requested type.
    /// </summary>
    public int asInt(int index) {
        return int.Parse(this[index]);
    }

    public bool asBool(int index) {
        return bool.Parse(this[index]);
    }

    public string this[int index] {
        get {
            if(index < 0 || index >= this.columnCount) {
                throw new IndexOutOfRangeException();
            }
            return this.columns[index];
        }
        // Writing past the end first pads the list with null entries. For example, with 2 columns,
        // setting index 4 adds 3 entries and then writes the last one. A negative index is not
        // caught here and fails in the List indexer.
        set {
            if(index >= this.columnCount) {
                int diff = index - this.columnCount + 1;
                this.columns.AddRange(new string[diff]);
            }
            this.columns[index] = value;
        }
    }

    public string serialize(string delimiter) {
        return this.columns.join(delimiter);
    }

    public static DBRow deserialize(string serializedText, string delimiter) {
        // A null delimiter becomes the literal text "null". Empty text yields a row with no
        // columns, and every row built here has rowIndex 0.
        delimiter = delimiter ?? "null";
        if(string.IsNullOrEmpty(serializedText)) {
            return new DBRow(0, new string[]{});
        }
        string[] columns = serializedText.Split(new string[] { delimiter }, StringSplitOptions.None);
        return new DBRow(0, columns);
    }
}

public class DBTable {
    protected List<DBRow> rows = new List<DBRow>();

    public DBTable(string tableName) {
        this.name = tableName;
    }

    public string name { get; private set; }

    public void addRow(string[] rowData) {
        this.rows.Add(new DBRow(this.rows.Count, rowData));
    }

    public void deleteRow(int index) {
        this.rows.RemoveAt(index);
    }

    public void deleteRow(DBRow row) {
        this.rows.Remove(row);
    }

    public DBRow getRow(int index) {
        if(index < 0 || index >= this.rows.Count) {
            return null;
        }
        return this.rows[index];
    }

    public DBRow[] getRows() {
        return this.rows.ToArray();
    }

    public string serialize(string delimiter) {
        // Rows with no columns are dropped, so a table holding only empty rows becomes an empty
        // string and reloads with no rows at all.
        List<string> rowsDump = this.rows.filter(row => row.columnCount != 0).map(row => row.serialize(delimiter));
        return rowsDump.join("_row" + delimiter);
    }

    public static DBTable deserialize(string tableName, string serializedTable, string delimiter) {
        DBTable table = new DBTable(tableName);
        if(string.IsNullOrEmpty(serializedTable)) {
            return table;
        }
        // Column values must not contain the delimiter or the row separator, or they split into
        // extra columns or rows when read back.
        string[] rowsDump = serializedTable.Split(new string[] { "_row" + delimiter }, StringSplitOptions.None);
        table.rows = rowsDump.asList().map(rowText => DBRow.deserialize(rowText, delimiter));
        return table;
    }
}

/// <summary>
/// A table with an empty name and no rows.
/// </summary>
public class EmptyDBTable: DBTable {
    public EmptyDBTable(): base(string.Empty) {
    }
}
