using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class stringHelper
{
    private static List<string> bannedWords = new List<string>();

    // Reads the banned-word list shipped next to the game, one word per line.
    public static void Initialize()
    {
        bannedWords.Clear();
        foreach (string line in System.IO.File.ReadAllLines(System.IO.Path.Combine(System.AppContext.BaseDirectory, "bannedWords.txt")))
        {
            string word = line.Trim().ToLowerInvariant();
            if (word.Length > 0) bannedWords.Add(word);
        }
    }

    // Drops control characters (tab, CR and LF among them), which separate fields in server
    // replies. Nothing else changes, so applying it again gives the same text.
    public static string MakeLegal(string str)
    {
        System.Text.StringBuilder legal = new System.Text.StringBuilder(str.Length);
        foreach (char c in str)
        {
            if (!char.IsControl(c)) legal.Append(c);
        }
        return legal.ToString();
    }

    // True when a word of the text (a run of letters), in any case, is on the list.
    public static bool ContainsBannedWords(string str)
    {
        string lower = str.ToLowerInvariant();
        int start = 0;
        while (start < lower.Length)
        {
            while (start < lower.Length && !char.IsLetter(lower[start])) start++;
            int end = start;
            while (end < lower.Length && char.IsLetter(lower[end])) end++;
            if (end > start && bannedWords.Contains(lower.Substring(start, end - start))) return true;
            start = end;
        }
        return false;
    }

    // The whole number, or -1 when the text is not a non-negative whole number (surrounding
    // white space allowed).
    public static int TryParseInt(string str)
    {
        int result;
        if (int.TryParse(str, System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite, System.Globalization.CultureInfo.InvariantCulture, out result)) return result;
        return -1;
    }

    public static string MakeURLParameter(string str)
    {
        return System.Uri.EscapeDataString(str);
    }
}
