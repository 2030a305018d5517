// Stand-in for Polyglot's LocalizationImporter (the game's fork takes LocalizationAssetFormat): parses a TSV or CSV
// table and adds or overrides its keys. A row is key, then one column per language in Polyglot's column order; a
// header row naming two or more languages (e.g. "KEY", "Context", "English", "French"...) sets which column is which instead.
using System;
using System.Collections.Generic;
using System.Text;

namespace Polyglot
{
    public enum LocalizationAssetFormat
    {
        CSV,
        TSV
    }

    public static class LocalizationImporter
    {
        static readonly Dictionary<string, List<string>> s_LanguageStrings = new Dictionary<string, List<string>>();

        internal static void Reset()
        {
            s_LanguageStrings.Clear();
        }

        public static void ImportTextFile(string text, LocalizationAssetFormat format)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            text = text.Replace("\r\n", "\n").Replace('\r', '\n');
            List<List<string>> rows = format == LocalizationAssetFormat.CSV ? ParseCsv(text) : ParseTsv(text);
            int[] columnOfLanguage = null;
            int languageCount = Enum.GetValues(typeof(Language)).Length;
            foreach (List<string> row in rows)
            {
                string key = row.Count > 0 ? row[0].Trim() : string.Empty;
                if (key.Length == 0 || row.Count <= 1)
                {
                    continue;
                }
                int[] header = ReadHeader(row, languageCount);
                if (header != null)
                {
                    columnOfLanguage = header;
                    continue;
                }
                List<string> values = new List<string>(languageCount);
                for (int language = 0; language < languageCount; language++)
                {
                    int column = columnOfLanguage != null ? columnOfLanguage[language] : language + 1;
                    values.Add(column > 0 && column < row.Count ? row[column] : string.Empty);
                }
                s_LanguageStrings[key] = values;
            }
        }

        /// <summary>The strings of a key, indexed by (int)Language; null when the key is unknown.</summary>
        public static List<string> GetLanguages(string key)
        {
            List<string> languages;
            return s_LanguageStrings.TryGetValue(key, out languages) ? languages : null;
        }

        static int[] ReadHeader(List<string> row, int languageCount)
        {
            int[] columns = null;
            int found = 0;
            for (int column = 1; column < row.Count; column++)
            {
                string cell = Letters(row[column]);
                for (int language = 0; language < languageCount; language++)
                {
                    if (cell.Length > 0 && cell == Letters(((Language)language).ToString()))
                    {
                        if (columns == null)
                        {
                            columns = new int[languageCount];
                        }
                        columns[language] = column;
                        found++;
                    }
                }
            }
            return found >= 2 ? columns : null;
        }

        static string Letters(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                if (char.IsLetter(c))
                {
                    sb.Append(char.ToLowerInvariant(c));
                }
            }
            return sb.ToString();
        }

        static List<List<string>> ParseTsv(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            foreach (string line in text.Split('\n'))
            {
                rows.Add(new List<string>(line.Split('\t')));
            }
            return rows;
        }

        /// <summary>RFC 4180: quoted fields may hold commas, line breaks and doubled quotes.</summary>
        static List<List<string>> ParseCsv(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Length = 0;
                }
                else if (c == '\n')
                {
                    row.Add(field.ToString());
                    field.Length = 0;
                    rows.Add(row);
                    row = new List<string>();
                }
                else
                {
                    field.Append(c);
                }
            }
            row.Add(field.ToString());
            rows.Add(row);
            return rows;
        }
    }
}
