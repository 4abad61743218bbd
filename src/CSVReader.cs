using UnityEngine;

public class CSVReader : MonoBehaviour 
{
    public TextAsset csvFile_en;
    public TextAsset csvFile_ru;

    public static CSVReader Instance;
    void Awake()
    {
        Instance = this;
        Localizer.Init();
    }

    /// <summary>
    /// Splits up a CSV file into a 2D grid.
    /// </summary>
    /// <returns>The grid.</returns>
    /// <param name="systemLanguage">Language of the file.</param>
    public string[,] SplitCsvGrid(Localizer.Lang systemLanguage)
    {

        string fileText = csvFile_en.text;
        if (systemLanguage == Localizer.Lang.Ru)
        {
            fileText = csvFile_ru.text;
        }

        // "\r\n"[0] is '\r', so lines split on carriage return only. With CRLF files, every line
        // after the first keeps a leading '\n'.
        string[] lines = fileText.Split("\r\n"[0]);

        int width = 0;
        for (int i = 0; i < lines.Length; i++)
        {
            string[] row = SplitCsvLine(lines[i]);
            width = Mathf.Max(width, row.Length);
        }

        // One extra column and row beyond the data. Cells past a short row's length stay null.
        string[,] outputGrid = new string[width + 1, lines.Length + 1];
        for (int y = 0; y < lines.Length; y++)
        {
            string[] row = SplitCsvLine(lines[y]);
            for (int x = 0; x < row.Length; x++)
            {
                outputGrid[x, y] = row[x];
               
                // This line was to replace "" with " in my output. 
                // Include or edit it as you wish.
                outputGrid[x, y] = outputGrid[x, y].Replace("\"\"", "\"");
            }
        }

        return outputGrid;
    }

    // splits a CSV row 
    string[] SplitCsvLine(string line)
    {
        // Columns are separated by '^', not commas. Empty fields are kept, so indexes line up
        // across rows.
        string[] separator = new string[1];
        separator[0] = "^";
        return line.Split(separator, System.StringSplitOptions.None);
    }
}
