/*
 * Holds one gauntlet on the client by joining its server record (uniqueID, tableID, equipped
 * character) with stats copied from a list-table row. The constructor fills both parts, and
 * UpgradeGauntlet later replaces only the table-derived part. Neither method checks that the row
 * matches the table ID, so callers must pass the matching pair.
 */
using UnityEngine;

public class Gauntlet {
    public long uniqueID;

    public int tableID;
    public int name;
    public int equipCharacterID;
    public int equipCharacterName;
    public int element;
    public int attackValue;
    public int defenceValue;
    public int hpValue;
    public int upgradePrice;

    public string backImageName = string.Empty;
    public string listUV = string.Empty;
    public string info = string.Empty;

    public long equipCharacter;
    public int grade;

    public long[] equipStoneUniqueID = new long[10];
    public long leftIstone = 0;
    public long rightIstone = 0;

    /// <summary>
    /// Only identity and equip state come from gauntletInfo; every stat, image name and grade is
    /// read from the table row.
    /// </summary>
    public Gauntlet (THGauntletListTable item, NetworkCommon.GauntletInfo gauntletInfo) {
        this.uniqueID = gauntletInfo.uniqueID;
        this.tableID = gauntletInfo.tableID;
        this.equipCharacter = gauntletInfo.equipCharacter;
        
        this.name = item.name;
        this.equipCharacterID = item.equipCharacterID;
        this.equipCharacterName = item.equipCharacterName;
        this.element = item.element;
        this.attackValue = item.attackValue;
        this.defenceValue = item.defenceValue;
        this.hpValue = item.hpValue;
        this.upgradePrice = item.upgradePrice;
        this.backImageName = item.backImageName;
        this.listUV = item.listUV;
        this.grade = item.grade;
    }

    /// <summary>
    /// Keeps uniqueID, equipCharacter and the stone fields, so the same instance now reports the
    /// upgraded row's stats.
    /// </summary>
    public void UpgradeGauntlet(THGauntletListTable item, int tableID) {
        this.tableID = tableID;
        this.name = item.name;
        this.equipCharacterID = item.equipCharacterID;
        this.equipCharacterName = item.equipCharacterName;
        this.element = item.element;
        this.attackValue = item.attackValue;
        this.defenceValue = item.defenceValue;
        this.hpValue = item.hpValue;
        this.upgradePrice = item.upgradePrice;
        this.backImageName = item.backImageName;
        this.listUV = item.listUV;
        this.grade = item.grade;
    }
}
