/// <summary>
/// Static holder whose Conncet method has an empty body, so calling it does nothing.
/// </summary>
public static class GooglePlayGame
{
  public static void Conncet()
    {

    }
}
