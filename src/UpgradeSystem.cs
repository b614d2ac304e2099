/*
 * Stores which upgrades are unlocked, in an "upgrades" table of the active profile's database, and
 * builds Upgrade objects from it. Each row holds an upgrade id, the Upgradables name and a lock
 * state, where "1" means active. getUpgradesFor reads the active rows of one category and turns
 * each id into an upgrade through upgradeById. activateUpgrade and deactivateUpgrade write the
 * state back. Every public method calls checkDatabase first, so each call reads the table of the
 * profile that is current at that moment.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UpgradeSystem 
{
    /// <summary>
    /// Created on first use and kept for the rest of the run.
    /// </summary>
    private static SimpleDB database = null;
    /// <summary>
    /// Column indexes into each upgrade row: id, category name, lock state.
    /// </summary>
    private const int ROW_UPGRADEID = 0;
    private const int ROW_TYPE = 1;
    private const int ROW_LOCKSTATE = 2;

    static DBTable upgradeTable = null;
    static Dictionary<string, int> us = null; 

    public UpgradeSystem () {}

    /// <summary>
    /// Returns an empty array when no row of the category is active.
    /// </summary>
    public static Upgrade[] getUpgradesFor(Upgradables type) {
        checkDatabase();

        // Rows match when the stored name equals type.ToString() and the lock state is the string
        // "1"; a row with any other state is skipped.
        DBRow[] ups = upgradeTable.getRows().filter((row) => row[ROW_TYPE] == type.ToString() && row[ROW_LOCKSTATE] == "1");
        List<Upgrade> result = new List<Upgrade>();
        ups.forEach((row) => {
            Upgrade up = upgradeById(row[ROW_UPGRADEID]);
            if(up != null) {
                result.Add(up);
            }
        });

        return result.ToArray();
    }

    /// <summary>
    /// Maps an upgrade id to a new upgrade with its tuning value. An id not listed here throws
    /// ApplicationException, so an unknown id in the table makes getUpgradesFor throw.
    /// </summary>
    private static Upgrade upgradeById (string upgradeId)
    {
        switch (upgradeId) {
            // PowerRotate
            case "r.u3":
            return new PowerMeterUpgrade(0.33f);
            
            case "r.u4":
            return new PowerMeterUpgrade(0.33f);

            case "r.u5":
            return new PowerMeterUpgrade(0.33f); // was 50%, now 33% after tester report -> too strong

            // SlideColumn
            case "slidecolumn.u1":
            return new PowerMeterUpgrade(0.33f);

            case "slidecolumn.u2":
            return new PowerMeterUpgrade(0.33f);

            case "slidecolumn.u3":
            return new PowerMeterUpgrade(0.33f);

            // SlideRow
            case "sliderow.u1":
            return new PowerMeterUpgrade(0.33f);
            
            case "sliderow.u2":
            return new PowerMeterUpgrade(0.33f);

            case "sliderow.u3":
            return new PowerMeterUpgrade(0.33f);

            // SlidePuzzle
            case "slidepuzzle.u1":
            return new PowerMeterUpgrade(0.33f);

            case "slidepuzzle.u2":
            return new PowerMeterUpgrade(0.33f);

            case "slidepuzzle.u3":
            return new LockBreakerUpgrade(1);

            case "slidepuzzle.u4":
            return new PowerMeterUpgrade(0.33f);
            
            case "slidepuzzle.u5":
            return new LockBreakerUpgrade(999); // BIG NUMBER! 0 for disable - 999 for enable. Do not wan't to create complex switching stuff now

            // PowerFrenzy
            case "frenzy.u1":
            return new PowerMeterUpgrade(0.33f);

            case "frenzy.u2":
            return new PowerMeterUpgrade(0.33f);
            
            case "frenzy.u3":
            return new PowerAmountUpgrade(0.5f);

            case "frenzy.u4":
            return new PowerMeterUpgrade(0.33f);

            case "frenzy.u5":
            return new PowerAmountUpgrade(0.5f);

            // PowerHammer
            case "hammer.u1":
            return new LockBreakerUpgrade(1);

            case "hammer.u2":
            return new PowerMeterUpgrade(0.33f);

            case "hammer.u3":
            return new PowerMeterUpgrade(0.33f);

            case "hammer.u4":
            return new LockBreakerUpgrade(1);

            case "hammer.u5":
            return new PowerMeterUpgrade(0.33f);

            // M5
            case "m5.u1":
            return new LockBreakerUpgrade(1);

            case "m5.u2":
            return new LockBreakerUpgrade(999);

            // M4
            case "m4.u1":
            return new GemBombUpgrade();
            
            case "m4.u2":
            return new LockBreakerUpgrade(1);

            case "m4.u3":
            return new LockBreakerUpgrade(999);

            // LTX
            case "ltx.u1":
            return new LockBreakerUpgrade(2);

            // M-Mixer
            case "specialgemL.lock1":
            return new LockBreakerUpgrade(1);

            case "specialgemT.lock1":
            return new LockBreakerUpgrade(1);
            
            case "specialgemX.lock1":
            return new LockBreakerUpgrade(1);


            default:
            throw new ApplicationException("The upgradeId '" + upgradeId + "' seems to be not implemented!"); 
        }

    }

    /// <summary>
    /// Finds the row by id. If none exists, it adds one and reads it back from the table, so the
    /// row is then set through the same path as an existing one; the table is then written back to
    /// the database.
    /// </summary>
    public static void activateUpgrade(Upgradables type, string upgradeId) {
        checkDatabase();

        DBRow row = upgradeTable.getRows().first(r => r[ROW_UPGRADEID] == upgradeId);
        if(row == null) {
            upgradeTable.addRow(new string[]{upgradeId, type.ToString (), "1"});
            row = upgradeTable.getRows().first(r => r[ROW_UPGRADEID] == upgradeId);
        }
        // An existing row keeps its stored category; only the lock state is rewritten.
        row[ROW_LOCKSTATE] = "1";

        database.updateTable(upgradeTable);
    }

    /// <summary>
    /// Mirrors activateUpgrade but stores "0", so the row is kept and getUpgradesFor skips it.
    /// </summary>
    public static void deactivateUpgrade(Upgradables type, string upgradeId) {
        checkDatabase();

        DBRow row = upgradeTable.getRows().first(r => r[ROW_UPGRADEID] == upgradeId);
        if(row == null) {
            upgradeTable.addRow(new string[]{upgradeId, type.ToString (), "0"});
            row = upgradeTable.getRows().first(r => r[ROW_UPGRADEID] == upgradeId);
        }

        row[ROW_LOCKSTATE] = "0";

        database.updateTable(upgradeTable);
    }

    /// <summary>
    /// Reselects the database for Profiles.currentActiveProfileIndex and reloads the table on every
    /// call, so a profile switch takes effect on the next call.
    /// </summary>
    private static void checkDatabase () {
        if (database == null) {
            database = new PlayerPrefsSimpleDBImpl();
        }

        database.setDatabase("_profile" + Profiles.currentActiveProfileIndex);
        upgradeTable = database.getTable("upgrades");
    }
}
