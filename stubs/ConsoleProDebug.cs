// Stand-in for Console Pro's ConsoleProDebug: Watch keeps the latest value of each watch; the editor
// window that shows them is not rebuilt.
using System.Collections.Generic;

public static class ConsoleProDebug
{
    public static readonly Dictionary<string, string> watches = new Dictionary<string, string>();

    public static void Watch(string name, string value) => watches[name] = value;
}
