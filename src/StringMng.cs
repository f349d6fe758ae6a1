using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Localized texts by id, read on first use from Resources "Table/String" (src/Resources/Table/String.txt):
/// tab-separated, first line the column names "id", "Korean", "English".
/// The language is PlayerPrefs "Language": "English" picks the English column, anything else Korean.
/// </summary>
public class StringMng : Singleton<StringMng>
{
    private const string STRING_TABLE_PATH = "Table/String";
    private const string LANGUAGE_KEY = "Language";

    private Dictionary<int, string> dicKorean = new Dictionary<int, string>();
    private Dictionary<int, string> dicEnglish = new Dictionary<int, string>();
    private bool loaded = false;

    private StringMng() { }

    public override void Finalization()
    {
        dicKorean.Clear();
        dicEnglish.Clear();
        loaded = false;

        base.Finalization();
    }

    /// <summary>
    /// The text of <paramref name="id"/> in the current language. An empty English text falls back
    /// to the Korean one; an unknown id gives the id itself as text.
    /// </summary>
    public string GetString(int id)
    {
        if (!loaded)
            Load();

        string text;
        if (PlayerPrefs.GetString(LANGUAGE_KEY) == "English")
        {
            if (dicEnglish.TryGetValue(id, out text) && !string.IsNullOrEmpty(text))
                return text;
        }

        if (dicKorean.TryGetValue(id, out text) && !string.IsNullOrEmpty(text))
            return text;

        return id.ToString();
    }

    private void Load()
    {
        loaded = true;
        dicKorean.Clear();
        dicEnglish.Clear();

        TextAsset textAsset = Resources.Load<TextAsset>(STRING_TABLE_PATH);
        if (textAsset == null)
        {
            Debug.LogWarning(string.Format("StringMng: {0} not found", STRING_TABLE_PATH));
            return;
        }

        string text = textAsset.text;
        if (string.IsNullOrEmpty(text))
            return;
        if (text[0] == '\uFEFF')
            text = text.Substring(1);

        string[] lines = text.Split('\n');
        int koreanColumn = 1;
        int englishColumn = 2;
        bool header = true;

        foreach (string rawLine in lines)
        {
            string line = rawLine.TrimEnd('\r');
            if (line.Trim().Length == 0)
                continue;
            if (line.StartsWith("//"))
                continue;

            string[] cells = line.Split('\t');
            if (header)
            {
                header = false;
                for (int i = 0; i < cells.Length; ++i)
                {
                    string column = cells[i].Trim();
                    if (column == "Korean")
                        koreanColumn = i;
                    else if (column == "English")
                        englishColumn = i;
                }
                continue;
            }

            int id;
            if (!int.TryParse(cells[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                continue;

            if (koreanColumn < cells.Length && !dicKorean.ContainsKey(id))
                dicKorean.Add(id, Unescape(cells[koreanColumn]));
            if (englishColumn < cells.Length && !dicEnglish.ContainsKey(id))
                dicEnglish.Add(id, Unescape(cells[englishColumn]));
        }
    }

    /// <summary>
    /// Strips spreadsheet quotes and turns the two characters \n into a line break.
    /// </summary>
    private static string Unescape(string cell)
    {
        string text = cell;
        if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
            text = text.Substring(1, text.Length - 2).Replace("\"\"", "\"");

        return text.Replace("\\n", "\n");
    }
}
