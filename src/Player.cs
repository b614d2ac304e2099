/*
 * Persists player values in a PlayerPrefs-backed SimpleDB named after the active profile and
 * opened lazily in getRow; ResetDBInstance drops the handles so that the next read or write
 * reopens the store for the newly active profile.
 */
using UnityEngine;
using System;

public class Player
{
	private const int ROW_BASE = 0;
	private const int ROW_HAMMERBUYSTATES = 1;
	
	private const int COLUMN_WALLET = 0;
	private const int COLUMN_HAMMERS = 1;
	private const int COLUMN_MAXHAMMERS = 2;
	
	private const int COLUMN_BUYSTATE1 = 0;
	private const int COLUMN_BUYSTATE2 = 1;
	private const int COLUMN_BUYSTATE3 = 2;
	private const int COLUMN_BUYSTATE4 = 3;
	private const int COLUMN_BUYSTATE5 = 4;
	
	public int currentPoints = 0;
	public int currentStars = 0;
	
	private SimpleDB db;
	private DBTable table;
	
	public int wallet{
		// Any failure while reading is swallowed and reported as a wallet of 0.
		get {int ret=0; try{ret= getIntValue(ROW_BASE,COLUMN_WALLET);}catch(Exception ex){} return ret;}
		set {setIntValue(ROW_BASE,COLUMN_WALLET,value);}
	}
	
	public void ResetDBInstance()
	{
		db = null;
		table = null;
	}
	
	DBRow getRow(int rowIndex)
	{
		if(db == null)
		{
			db = new PlayerPrefsSimpleDBImpl();
			db.setDatabase("_profile" + Profiles.currentActiveProfileIndex);
			table = db.getTable("player");
		}
		
		DBRow row = table.getRow(rowIndex);
		// A missing row is created empty by appending, then read again.
		if(row==null)
		{
			table.addRow(new string[0]);
			row = table.getRow(rowIndex);
	
		}
		return row;
	}

	void setBoolValue(int rowId, int columnId, bool value)
	{
		DBRow row = getRow(rowId);
		row[columnId] = (value)+"";
		// Every single write saves the whole table back through updateTable.
		db.updateTable(table);
	}
	
	bool getBoolValue(int rowId, int columnId)
	{
		DBRow row = getRow(rowId);
		// A column never written reads as true here, while getIntValue reads it as 0.
		if(row.columnCount < columnId+1) return true;
		return row.asBool(columnId);
	}
	
	
	void setIntValue(int rowId, int columnId, int value)
	{
		DBRow row = getRow(rowId);
		row[columnId] = value+"";
		db.updateTable(table);
	}
	
	int getIntValue(int rowId, int columnId)
	{
		DBRow row = getRow(rowId);
		if(row.columnCount < columnId+1) return 0;
		return row.asInt(columnId);
	}
}
