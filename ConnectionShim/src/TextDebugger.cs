/*
 * Writes each item's text on its own line to a fixed log file.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

public static class TextDebugger
{
    public static void Debug(params object[] items)
    {
        var sb = new StringBuilder();
        foreach(var item in items)
        {
            // A null item adds only a line break, since concatenation treats null as empty.
            sb.Append(item?.ToString() + Environment.NewLine);
        }
        File.AppendAllText(@"C:\temp\wp.txt", sb.ToString());
    }
}
