/*
 * Holds one stone by joining the server's StoneInfo with its list-table row; GetStoneInfo turns it
 * back into a StoneInfo for sending.
 */
using UnityEngine;

public class Stone  {
    public long uniqueID;
    public int tableID;
    public long equipGauntletID;
    public int slot;
    public int name;
    public int type;
    public int rank;
    public int sellPrice;
    public float value;
    public int stoneUIInfo;

    public string backImageName = string.Empty;
    public string listUV = string.Empty;
    /// <summary>
    /// The default of 1 is always replaced by info.stack in the constructor.
    /// </summary>
    public int stack = 1;

    public Stone (THStoneListTable item, NetworkCommon.StoneInfo info) {
        this.uniqueID = info.uniqueID;
        this.tableID = info.tableID;
        this.equipGauntletID = info.equipGauntletID;

        this.name = item.name;
        this.rank = item.rank;
        this.type = item.type;
        this.sellPrice = item.sellPrice;
        this.backImageName = item.backImageName;
        this.listUV = item.listUV;
        this.stack = info.stack;
        this.slot = info.slot;
        this.value = item.value;
        this.stoneUIInfo = item.stoneUIInfo;
    }
    /// <summary>
    /// Copies only the per-instance fields (uniqueID, tableID, equipGauntletID, slot, stack),
    /// leaving out table values such as name or sellPrice. Each call builds a new object, so
    /// editing the result does not change this stone.
    /// </summary>
    public NetworkCommon.StoneInfo GetStoneInfo () {
        NetworkCommon.StoneInfo info = new NetworkCommon.StoneInfo();
        info.uniqueID = this.uniqueID;
        info.tableID = this.tableID;
        info.equipGauntletID = this.equipGauntletID;
        info.slot = this.slot;
        info.stack = this.stack;

        return info;
    }
}
