/*
 * Writes a fixed string into a MemoryStream through BinaryWriter, then keeps and returns nothing.
 */
using GameStatisticData;

public class GmStatistic
{

    public static void Test()
    {
        string text = "5;150";
        System.IO.MemoryStream ms = new System.IO.MemoryStream();
        System.IO.BinaryWriter sw = new System.IO.BinaryWriter(ms);
        sw.Write(text);


    }

}
