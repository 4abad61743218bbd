/// <summary>
/// Key and value pair that RequestController turns into one string field of the encrypted request
/// JSON.
/// </summary>
public class Parametr
{
    public string Key;
    public string Value;
}
