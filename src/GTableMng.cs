using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the data tables. A table is read on first use from Resources "Table/&lt;TableName&gt;"
/// (src/Resources/Table/&lt;TableName&gt;.txt), TableName being the row class's name (THStageTable, ...).
/// See GTable for the file format.
/// </summary>
public class GTableMng : Singleton<GTableMng>
{
    private const string TABLE_PATH = "Table/";

    private Dictionary<string, GTable> dicTables = new Dictionary<string, GTable>();

    private GTableMng() { }

    public override void Finalization()
    {
        dicTables.Clear();

        base.Finalization();
    }

    #region Table

    /// <summary>
    /// The table of the row class TRow (empty when its file is missing).
    /// </summary>
    public GTable GetTable<TRow>() where TRow : class
    {
        return GetTable(typeof(TRow).Name, typeof(TRow));
    }

    /// <summary>
    /// The table read from "Table/&lt;tableName&gt;". Its rows are of the class named tableName
    /// (or TH&lt;tableName&gt;Table) when there is such a row class, else GTableRow (string key, "value").
    /// </summary>
    public GTable GetTable(string tableName)
    {
        if (string.IsNullOrEmpty(tableName))
            return null;

        GTable table;
        if (dicTables.TryGetValue(tableName, out table))
            return table;

        return GetTable(tableName, FindRowType(tableName));
    }

    private GTable GetTable(string tableName, Type rowType)
    {
        GTable table;
        if (dicTables.TryGetValue(tableName, out table))
            return table;

        table = new GTable(tableName, rowType);
        dicTables.Add(tableName, table);

        TextAsset textAsset = Resources.Load<TextAsset>(TABLE_PATH + tableName);
        if (textAsset == null)
        {
            Debug.LogWarning(string.Format("GTableMng: table {0}{1} not found", TABLE_PATH, tableName));
            return table;
        }

        if (!table.Load(textAsset.text))
        {
            Debug.LogWarning(string.Format("GTableMng: table {0}{1} is empty", TABLE_PATH, tableName));
        }

        return table;
    }

    private static Type FindRowType(string tableName)
    {
        string[] candidates = new string[] { tableName, string.Format("TH{0}Table", tableName) };
        foreach (string candidate in candidates)
        {
            Type type = typeof(GTableMng).Assembly.GetType(candidate);
            if (type == null || type.IsAbstract)
                continue;

            foreach (Type interfaceType in type.GetInterfaces())
            {
                if (interfaceType.IsGenericType && interfaceType.GetGenericTypeDefinition() == typeof(ITableHeader<>))
                    return type;
            }
        }

        return typeof(GTableRow);
    }

    #endregion

    #region Item

    /// <summary>
    /// The row of TRow's table with this key, or null.
    /// </summary>
    public TRow Key2Item<TKey, TRow>(TKey key) where TRow : class
    {
        return GetTable<TRow>().Key2Item<TKey, TRow>(key);
    }

    /// <summary>
    /// The row at this position (file order) of TRow's table, or null.
    /// </summary>
    public TRow Index2Item<TRow>(int index) where TRow : class
    {
        return GetTable<TRow>().Index2Item<TRow>(index);
    }

    /// <summary>
    /// The rows (file order) of TRow's table whose field <paramref name="fieldName"/> equals <paramref name="value"/>.
    /// </summary>
    public List<TRow> Value2Items<TVal, TRow>(string fieldName, TVal value) where TRow : class
    {
        return GetTable<TRow>().Value2Items<TVal, TRow>(fieldName, value);
    }

    #endregion
}
