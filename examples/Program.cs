using System;
using System.Linq;

namespace Examples
{
    /// <summary>
    /// Runs one example entry: the first argument names a static class of this namespace
    /// whose Run(string[]) gets the remaining arguments.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var entry = args.Length == 0 ? null : Type.GetType("Examples." + args[0], false, true);
            if (entry == null)
            {
                Console.Error.WriteLine("usage: Examples.exe <entry> [arguments]; entries: "
                    + string.Join(", ", typeof(Program).Assembly.GetTypes()
                        .Where(t => t.Namespace == "Examples" && t.GetMethod("Run") != null).Select(t => t.Name)));
                return 2;
            }
            entry.GetMethod("Run").Invoke(null, new object[] { args.Skip(1).ToArray() });
            return 0;
        }
    }
}
