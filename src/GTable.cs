/*
 * Reads one tab-separated text into rows of a given class by reflection, and answers lookups by
 * position, by key and by field value. Load clears everything and treats the first kept line as
 * the header, mapping each name to a public instance field. Each later line's key is parsed with
 * the type from GetKeyType, and a new row gets its mapped cells filled through ParseValue. Lookups
 * first bring a caller's key or value to the stored type through ConvertKey or ParseValue, since
 * boxed values of different types never compare equal.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

/// <summary>
/// One data table, read from a tab-separated text:
/// - the first line holds the field names, the first column is the key;
/// - each other line is a row: a new row object whose public fields named like the columns are set
///   (int, long, short, byte, float, double, bool, string, enums, and arrays of these separated by ',');
/// - empty cells keep the field's default; empty lines and lines starting with "//" are skipped.
/// Rows keep the file order (Index2Key / Index2Item).
/// </summary>
public class GTable
{
    private string tableName;
    private Type rowType;
    private Type keyType;

    private List<string> listFields = new List<string>();
    /// <summary>
    /// listKeys and listItems are parallel, so index i of both is the same row, and dicItems maps
    /// that parsed key to the same row. Load adds to all three in one place, and they must stay in
    /// step.
    /// </summary>
    private List<object> listKeys = new List<object>();
    private List<object> listItems = new List<object>();
    private Dictionary<object, object> dicItems = new Dictionary<object, object>();

    public GTable(string tableName, Type rowType)
    {
        this.tableName = tableName;
        this.rowType = rowType;
        // Worked out once here. FindRow converts every lookup key to this type.
        keyType = GetKeyType(rowType);
    }

    #region Properties

    public string name
    {
        get { return tableName; }
    }

    public int itemCount
    {
        get { return listItems.Count; }
    }

    /// <summary>
    /// The data columns (the key column excluded) that are public fields of the row class, in file order.
    /// </summary>
    public List<string> listField
    {
        get { return listFields; }
    }

    #endregion

    #region Access

    public TKey Index2Key<TKey>(int index)
    {
        if (index < 0 || index >= listKeys.Count)
        {
            Debug.LogWarning(string.Format("GTable {0}: no row at index {1} ({2} rows)", tableName, index, listKeys.Count));
            return default(TKey);
        }

        // Keys are stored as keyType, and asking for another TKey converts through text. For
        // example, an int key 7 read as string gives "7". A failed conversion gives default(TKey).
        object key = ConvertKey(listKeys[index], typeof(TKey));
        if (key == null)
            return default(TKey);

        return (TKey)key;
    }

    public TRow Index2Item<TRow>(int index) where TRow : class
    {
        if (index < 0 || index >= listItems.Count)
        {
            Debug.LogWarning(string.Format("GTable {0}: no row at index {1} ({2} rows)", tableName, index, listItems.Count));
            return null;
        }

        // A row that is not a TRow gives null, not an exception.
        return listItems[index] as TRow;
    }

    /// <summary>
    /// The row with this key, or null.
    /// </summary>
    public TRow Key2Item<TKey, TRow>(TKey key) where TRow : class
    {
        object row = FindRow(key);
        return row as TRow;
    }

    /// <summary>
    /// The row with this key, or null.
    /// </summary>
    public ITableHeader<TKey> Key2Item<TKey>(TKey key)
    {
        // Gives null both when the key is missing and when the row class does not implement
        // ITableHeader<TKey>.
        object row = FindRow(key);
        return row as ITableHeader<TKey>;
    }

    /// <summary>
    /// Every row (in file order) whose field <paramref name="fieldName"/> equals <paramref name="value"/>.
    /// </summary>
    public List<TRow> Value2Items<TVal, TRow>(string fieldName, TVal value) where TRow : class
    {
        List<TRow> listRow = new List<TRow>();

        FieldInfo field = rowType.GetField(fieldName, BindingFlags.Public | BindingFlags.Instance);
        if (field == null)
        {
            Debug.LogWarning(string.Format("GTable {0}: no field {1}", tableName, fieldName));
            return listRow;
        }

        // When value's type differs from the field's, it is written as invariant text and parsed
        // as the field's type. For example, an int 3 against a float field becomes 3f. If that
        // parse throws, the value is kept as passed.
        object wanted = value;
        if (wanted != null && wanted.GetType() != field.FieldType)
        {
            try
            {
                // The int fallback in ParseValue truncates, so a double 3.7 against an int field
                // is compared as 3.
                wanted = ParseValue(Convert.ToString(wanted, CultureInfo.InvariantCulture), field.FieldType);
            }
            catch (Exception)
            {
                wanted = value;
            }
        }

        foreach (object row in listItems)
        {
            object fieldValue = field.GetValue(row);
            // A row matches when its field equals either the converted value or the value as
            // passed.
            if (object.Equals(fieldValue, wanted) || object.Equals(fieldValue, value))
            {
                TRow item = row as TRow;
                if (item != null)
                    listRow.Add(item);
            }
        }

        return listRow;
    }

    private object FindRow(object key)
    {
        if (key == null)
            return null;

        // An int-keyed table turns a long 5 or a string "5" into int 5 here, because the
        // dictionary would not match a boxed long or string against a boxed int.
        object tableKey = ConvertKey(key, keyType);
        if (tableKey == null)
            return null;

        object row;
        if (dicItems.TryGetValue(tableKey, out row))
            return row;

        return null;
    }

    private static object ConvertKey(object key, Type type)
    {
        if (key == null)
            return null;

        // A key already of the wanted type is returned unchanged.
        if (type.IsInstanceOfType(key))
            return key;

        // Anything else goes through invariant text. Any parse failure becomes null, which FindRow
        // and Index2Key treat as not found.
        try
        {
            return ParseValue(Convert.ToString(key, CultureInfo.InvariantCulture), type);
        }
        catch (Exception)
        {
            return null;
        }
    }

    #endregion

    #region Load

    /// <summary>
    /// The key type of a row class: the T of its ITableHeader&lt;T&gt; (int when it has none).
    /// </summary>
    public static Type GetKeyType(Type rowType)
    {
        // The first ITableHeader<> interface in GetInterfaces order decides the key type. A class
        // with none, or a null type, falls back to int.
        if (rowType != null)
        {
            foreach (Type interfaceType in rowType.GetInterfaces())
            {
                if (interfaceType.IsGenericType && interfaceType.GetGenericTypeDefinition() == typeof(ITableHeader<>))
                    return interfaceType.GetGenericArguments()[0];
            }
        }

        return typeof(int);
    }

    public bool Load(string text)
    {
        // Cleared first, so a reload or a failed load keeps no rows from an earlier text.
        listFields.Clear();
        listKeys.Clear();
        listItems.Clear();
        dicItems.Clear();

        if (string.IsNullOrEmpty(text))
            return false;

        // A leading byte order mark would otherwise become part of the first header name.
        if (text[0] == '\uFEFF')
            text = text.Substring(1);

        // Splitting on '\n' and trimming '\r' from each line accepts both LF and CRLF line ends.
        string[] lines = text.Split('\n');
        string[] header = null;
        FieldInfo[] columnFields = null;

        for (int lineIndex = 0; lineIndex < lines.Length; ++lineIndex)
        {
            string line = lines[lineIndex].TrimEnd('\r');
            if (line.Trim().Length == 0)
                continue;
            // The comment check runs on the untrimmed line, so "  //x" is not skipped. These skips
            // also apply before the header.
            if (line.StartsWith("//"))
                continue;

            string[] cells = line.Split('\t');

            // The first kept line is the header. A name with no matching public instance field
            // leaves a null slot, and that column is ignored for every row.
            if (header == null)
            {
                header = new string[cells.Length];
                columnFields = new FieldInfo[cells.Length];
                for (int i = 0; i < cells.Length; ++i)
                {
                    header[i] = Unquote(cells[i]).Trim();
                    columnFields[i] = (header[i].Length > 0) ? rowType.GetField(header[i], BindingFlags.Public | BindingFlags.Instance) : null;
                    // Column 0 is the key, so it never enters listFields. Repeated names are
                    // listed once.
                    if (i > 0 && columnFields[i] != null && !listFields.Contains(header[i]))
                        listFields.Add(header[i]);
                }
                continue;
            }

            // A line whose key cell is empty after unquoting and trimming is skipped without a
            // warning.
            string keyText = Unquote(cells[0]).Trim();
            if (keyText.Length == 0)
                continue;

            object key;
            try
            {
                // A key that does not parse as keyType skips the whole line with a warning, for
                // example "abc" in an int-keyed table.
                key = ParseValue(keyText, keyType);
            }
            catch (Exception)
            {
                Debug.LogWarning(string.Format("GTable {0}: bad key '{1}' at line {2}", tableName, keyText, lineIndex + 1));
                continue;
            }

            // Only the first row with a given key is kept. Later lines with the same key are
            // dropped with a warning.
            if (dicItems.ContainsKey(key))
            {
                Debug.LogWarning(string.Format("GTable {0}: key '{1}' appears twice (line {2})", tableName, keyText, lineIndex + 1));
                continue;
            }

            // Passing true lets row classes that have only a private parameterless constructor be
            // created.
            object row = Activator.CreateInstance(rowType, true);
            // Short lines fill only their leading columns, and cells past the header's width are
            // ignored. For example, a 3-cell line under a 5-column header sets only the fields of
            // columns 0 to 2.
            int count = Math.Min(cells.Length, columnFields.Length);
            for (int i = 0; i < count; ++i)
            {
                FieldInfo field = columnFields[i];
                if (field == null)
                    continue;

                string cell = cells[i];
                // An empty cell keeps the field's default. A cell of spaces is not empty here and
                // goes on to ParseValue.
                if (cell.Length == 0)
                    continue;

                try
                {
                    // A cell that fails to parse is logged and leaves that field at its default.
                    // The row is still added.
                    field.SetValue(row, ParseValue(cell, field.FieldType));
                }
                catch (Exception e)
                {
                    Debug.LogWarning(string.Format("GTable {0}: bad value '{1}' for {2} at line {3} ({4})", tableName, cell, header[i], lineIndex + 1, e.Message));
                }
            }

            // All three collections are updated together, keeping the indexes and keys in step.
            listKeys.Add(key);
            listItems.Add(row);
            dicItems.Add(key, row);
        }

        // Returns true once a header was read, even if no data row followed it.
        return header != null;
    }

    private static object ParseValue(string text, Type type)
    {
        // Strings are neither trimmed nor split. Only the surrounding quotes and the escapes are
        // undone.
        if (type == typeof(string))
            return Unescape(Unquote(text));

        string trimmed = Unquote(text).Trim();

        if (type.IsArray)
        {
            Type elementType = type.GetElementType();
            // Text that is empty after trimming gives an empty array, not one empty element.
            if (trimmed.Length == 0)
                return Array.CreateInstance(elementType, 0);

            string[] parts = trimmed.Split(',');
            Array array = Array.CreateInstance(elementType, parts.Length);
            for (int i = 0; i < parts.Length; ++i)
            {
                // String elements keep their spaces, and other elements are trimmed. For example,
                // "1, 2,3" into int[] gives {1, 2, 3}.
                array.SetValue(ParseValue(elementType == typeof(string) ? parts[i] : parts[i].Trim(), elementType), i);
            }
            return array;
        }

        // Enum names are matched ignoring case, and an unknown name throws.
        if (type.IsEnum)
            return Enum.Parse(type, trimmed, true);

        // Integer text is tried first. Otherwise the text is read as a double and truncated toward
        // zero, so "2.9" gives 2 and "1e3" gives 1000.
        if (type == typeof(int))
        {
            int intValue;
            if (int.TryParse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
                return intValue;
            return (int)double.Parse(trimmed, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        if (type == typeof(long))
        {
            long longValue;
            if (long.TryParse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture, out longValue))
                return longValue;
            return (long)double.Parse(trimmed, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        if (type == typeof(short))
            return short.Parse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture);

        if (type == typeof(byte))
            return byte.Parse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture);

        // A trailing f or F, as in "1.5f", is dropped before parsing.
        if (type == typeof(float))
            return float.Parse(trimmed.TrimEnd('f', 'F'), NumberStyles.Float, CultureInfo.InvariantCulture);

        if (type == typeof(double))
            return double.Parse(trimmed, NumberStyles.Float, CultureInfo.InvariantCulture);

        if (type == typeof(bool))
            return ParseBool(trimmed);

        // Any other type goes through Convert.ChangeType, which throws when it cannot convert from
        // the text.
        return Convert.ChangeType(trimmed, type, CultureInfo.InvariantCulture);
    }

    private static bool ParseBool(string text)
    {
        // Lowercased first, so "TRUE" and "Yes" match. "o" reads as true, and "x" and empty text
        // read as false.
        string lower = text.ToLower();
        switch (lower)
        {
            case "1":
            case "true":
            case "t":
            case "yes":
            case "y":
            case "o":
                return true;
            case "0":
            case "false":
            case "f":
            case "no":
            case "n":
            case "x":
            case "":
                return false;
        }

        // Other numeric text decides by non-zero, so "2" is true and "0.0" is false. Anything else
        // throws, which Load logs as a bad value.
        double number;
        if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            return number != 0.0;

        throw new FormatException("not a bool: " + text);
    }

    /// <summary>
    /// "\"a \"\"b\"\"\"" -> "a \"b\"" (a cell quoted by a spreadsheet export).
    /// </summary>
    private static string Unquote(string text)
    {
        // Only a cell that both starts and ends with a quote is unquoted, so a lone quote
        // character stays as it is.
        if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
            return text.Substring(1, text.Length - 2).Replace("\"\"", "\"");

        return text;
    }

    /// <summary>
    /// The two characters \n, \t and \\ written in a cell become a line break, a tab and a backslash.
    /// </summary>
    private static string Unescape(string text)
    {
        // Text without a backslash is returned without building a copy.
        if (text.IndexOf('\\') < 0)
            return text;

        StringBuilder sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; ++i)
        {
            char c = text[i];
            // A backslash before any other character, or at the end of the text, is kept, so "\q"
            // stays two characters.
            if (c == '\\' && i + 1 < text.Length)
            {
                char next = text[i + 1];
                if (next == 'n')
                {
                    sb.Append('\n');
                    ++i;
                    continue;
                }
                if (next == 't')
                {
                    sb.Append('\t');
                    ++i;
                    continue;
                }
                if (next == '\\')
                {
                    sb.Append('\\');
                    ++i;
                    continue;
                }
            }
            sb.Append(c);
        }
        return sb.ToString();
    }

    #endregion
}
