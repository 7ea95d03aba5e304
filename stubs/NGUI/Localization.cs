// Stand-in for NGUI's Localization: a static key → text table per language, fed from NGUI CSV TextAssets.
//
// CSV format: the first row is the header `KEY,<Language>,<Language>,...` (languages by their English
// names: English, French, ...); each following row is `<key>,<text>,<text>,...`. A field may be quoted
// with double quotes, and then may hold commas, line breaks and doubled quotes (""). The two characters
// \n in a text stand for a line break. Blank lines and rows with an empty key are skipped. A language
// missing a text falls back to the first loaded language (English is loaded first), then to the key.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	// key → one text per loaded language (in sLanguages order); null where a language has no text.
	static readonly Dictionary<string, string[]> sDictionary = new Dictionary<string, string[]>();
	static readonly List<string> sLanguages = new List<string>();
	static string sLanguage = "English";
	static int sLanguageIndex = -1;

	// The current language by name (English, French, ...). Changing it refreshes every UILocalize.
	public static string language
	{
		get { return sLanguage; }
		set
		{
			if (string.IsNullOrEmpty(value) || value == sLanguage)
			{
				return;
			}
			sLanguage = value;
			sLanguageIndex = sLanguages.IndexOf(value);
			if (sLanguageIndex < 0)
			{
				Debug.LogWarning("Localization: no text loaded for language " + value);
			}
			UIRoot.LocalizeAllLabels();
		}
	}

	// Reads an NGUI CSV. With merge the texts are added to (and override) what is loaded; without, they replace it.
	public static bool LoadCSV(TextAsset asset, bool merge = false)
	{
		if (asset == null)
		{
			return false;
		}
		List<List<string>> rows = ParseCSV(asset.text);
		if (rows.Count == 0 || rows[0].Count < 2 || rows[0][0].Trim() != "KEY")
		{
			Debug.LogError("Localization: " + asset.name + " is not a localization CSV (its first row must start with KEY)");
			return false;
		}
		if (!merge)
		{
			sDictionary.Clear();
			sLanguages.Clear();
		}
		List<string> header = rows[0];
		int[] columns = new int[header.Count];
		for (int i = 1; i < header.Count; i++)
		{
			string name = header[i].Trim();
			int index = sLanguages.IndexOf(name);
			if (index < 0)
			{
				sLanguages.Add(name);
				index = sLanguages.Count - 1;
			}
			columns[i] = index;
		}
		for (int r = 1; r < rows.Count; r++)
		{
			List<string> row = rows[r];
			string key = row[0].Trim();
			if (key.Length == 0)
			{
				continue;
			}
			string[] texts;
			if (!sDictionary.TryGetValue(key, out texts) || texts.Length < sLanguages.Count)
			{
				string[] grown = new string[sLanguages.Count];
				if (texts != null)
				{
					texts.CopyTo(grown, 0);
				}
				texts = grown;
				sDictionary[key] = texts;
			}
			for (int i = 1; i < header.Count && i < row.Count; i++)
			{
				texts[columns[i]] = row[i];
			}
		}
		sLanguageIndex = sLanguages.IndexOf(sLanguage);
		return true;
	}

	// The text of the key in the current language, else in the first loaded language, else the key itself.
	public static string Get(string key)
	{
		if (key == null)
		{
			return null;
		}
		string[] texts;
		if (!sDictionary.TryGetValue(key, out texts))
		{
			return key;
		}
		if (sLanguageIndex >= 0 && sLanguageIndex < texts.Length && !string.IsNullOrEmpty(texts[sLanguageIndex]))
		{
			return texts[sLanguageIndex];
		}
		foreach (string text in texts)
		{
			if (!string.IsNullOrEmpty(text))
			{
				return text;
			}
		}
		return key;
	}

	public static bool Exists(string key)
	{
		return key != null && sDictionary.ContainsKey(key);
	}

	public static string Format(string key, params object[] parameters)
	{
		string text = Get(key);
		try
		{
			return string.Format(text, parameters);
		}
		catch (System.FormatException)
		{
			Debug.LogError("Localization: bad format string for " + key + ": " + text);
			return text;
		}
	}

	// Splits CSV text into rows of fields (RFC 4180 quoting; the characters \n become a line break).
	static List<List<string>> ParseCSV(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		if (string.IsNullOrEmpty(text))
		{
			return rows;
		}
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		bool wasQuoted = false;
		int i = text[0] == '\uFEFF' ? 1 : 0;
		for (; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"')
					{
						field.Append('"');
						i++;
					}
					else
					{
						quoted = false;
					}
				}
				else
				{
					field.Append(c);
				}
			}
			else if (c == '"' && field.Length == 0)
			{
				quoted = true;
				wasQuoted = true;
			}
			else if (c == ',')
			{
				row.Add(EndField(field));
				wasQuoted = false;
			}
			else if (c == '\r' || c == '\n')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
				{
					i++;
				}
				row.Add(EndField(field));
				wasQuoted = false;
				AddRow(rows, row);
				row = new List<string>();
			}
			else
			{
				field.Append(c);
			}
		}
		if (field.Length > 0 || row.Count > 0 || wasQuoted)
		{
			row.Add(EndField(field));
			AddRow(rows, row);
		}
		return rows;
	}

	static string EndField(StringBuilder field)
	{
		string value = field.ToString();
		field.Length = 0;
		return value.Replace("\\n", "\n");
	}

	static void AddRow(List<List<string>> rows, List<string> row)
	{
		if (row.Count == 1 && row[0].Length == 0)
		{
			return;
		}
		rows.Add(row);
	}
}
