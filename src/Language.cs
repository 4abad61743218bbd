/*
 * Looks up UI text by key in English or Russian. Localizer.Init reads two CSV grids once, each row
 * keyed by column 1 with its text in column 2, and merges them into one Language entry per key;
 * GetTextLocalize then returns the text for the current language. LocalUIText runs its own text
 * through that lookup when enabled or assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class Language
{
    public string ln_en = string.Empty;
    public string ln_ru = string.Empty;

    /// <summary>
    /// Fills only the slot for the given language; the other stays empty until Init merges it.
    /// </summary>
    public Language(Localizer.Lang _type , string _data)
    {
        if (_type == Localizer.Lang.Ru)
        {
            ln_ru = _data;
        }
        else if (_type == Localizer.Lang.En)
        {
            ln_en = _data;
        }
    }

    public Language()
    {

    }

    /// <summary>
    /// Any language besides Ru and En yields an empty string.
    /// </summary>
    public string GetData(Localizer.Lang _type)
    {
        if(_type == Localizer.Lang.Ru)
        {
            return ln_ru;
        }
        if (_type == Localizer.Lang.En)
        {
            return ln_en;
        }

        return string.Empty;
    }
}

public static class Localizer
{
    public enum Lang
    {
        En = 0, Ru = 1
    }

    public static Lang currentLanguageType = Lang.Ru;
    static Dictionary<string, Language> dicLocalizer;

    /// <summary>
    /// Does nothing until CSVReader.Instance exists, and builds the table once; later calls return
    /// early, so the system language is read only on the first successful call.
    /// </summary>
    public static void Init()
    {
        if (CSVReader.Instance == null)
        {
            return;
        }

        if(dicLocalizer != null)
        {
            return;
        }

        if (Application.systemLanguage == SystemLanguage.Russian
            || Application.systemLanguage == SystemLanguage.Ukrainian
            || Application.systemLanguage == SystemLanguage.Belarusian)
        {
            currentLanguageType = Lang.Ru;
        }
        else
        {
            currentLanguageType = Lang.En;
        }

        dicLocalizer = new Dictionary<string, Language>();
        string[ , ] grid = CSVReader.Instance.SplitCsvGrid(Lang.En);

        for (int i = 0; i < grid.GetLength(1); i++)
        {
            if (string.IsNullOrEmpty(grid[1, i]))
            {
                continue;
            }

            // Keys come from the English grid first; Dictionary.Add throws on a key already
            // present, so each key may appear only once in that grid.
            dicLocalizer.Add(grid[1, i], new Language(Lang.En, grid[2, i]));
        }

        grid = CSVReader.Instance.SplitCsvGrid(Lang.Ru);

        for (int i = 0; i < grid.GetLength(1); i++)
        {
            if (string.IsNullOrEmpty(grid[1, i]))
            {
                continue;
            }

            // Russian rows fill in an existing entry or add a Russian-only one; a Russian-only key
            // then yields an empty string, not the key, while the language is En.
            if(dicLocalizer.ContainsKey(grid[1, i]))
            {
                dicLocalizer[grid[1, i]].ln_ru = grid[2, i];
            }
            else
            {
                dicLocalizer.Add(grid[1, i], new Language(Lang.Ru, grid[2, i]));
            }
        }

        Debug.Log("Localize count " + dicLocalizer.Count);
    }

    /// <summary>
    /// The key itself is returned when the lookup throws, that is when Init has not built the table
    /// or the key is missing.
    /// </summary>
    public static string GetTextLocalize(string identifier_on_en)
    {
        if (string.IsNullOrEmpty(identifier_on_en))
        {
            return string.Empty;
        }

        try
        {
            return dicLocalizer[identifier_on_en].GetData(currentLanguageType);

        }
        catch (Exception) { }

        return identifier_on_en;
    }
}

public class LocalUIText : Text
{
    public LocalUIText()
    {

    }

    /// <summary>
    /// Replaces the text with its translation on each enable; on later enables the translated text
    /// is usually not a key, so the lookup misses and leaves it unchanged.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        text = Localizer.GetTextLocalize(text);
    }

    public string Textlocalize
    {
        get { return base.text; }
        set { base.text = Localizer.GetTextLocalize(value); }
    }
}
