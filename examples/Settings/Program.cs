using System;
using PeltaLix.Engine;

namespace PeltaLix.Examples.Settings
{
    /// <summary>
    /// Saves and reads the engine's settings from the command line; every command prints what
    /// RegistryUtil reads back, so a run shows what is really stored.
    /// </summary>
    internal static class Program
    {
        private const string Usage = "usage: Settings set NAME VALUE | get NAME | component ID [on|off] | clean";

        private static int Main(string[] args)
        {
            var command = args.Length > 0 ? args[0] : "";
            try
            {
                if (command == "set" && args.Length == 3)
                {
                    // The value is stored with the type it reads as, so Load shows how each kind
                    // is turned into a flag.
                    if (bool.TryParse(args[2], out var flag))
                    {
                        RegistryUtil.Save(args[1], flag);
                    }
                    else if (int.TryParse(args[2], out var number))
                    {
                        RegistryUtil.Save(args[1], number);
                    }
                    else
                    {
                        RegistryUtil.Save(args[1], args[2]);
                    }
                    Console.WriteLine(args[1] + ": " + RegistryUtil.Load(args[1]));
                }
                else if (command == "get" && args.Length == 2)
                {
                    Console.WriteLine(args[1] + ": " + RegistryUtil.Load(args[1]));
                }
                else if (command == "component" && (args.Length == 2 || args.Length == 3) && int.TryParse(args[1], out var id)
                    && (args.Length == 2 || args[2] == "on" || args[2] == "off"))
                {
                    if (args.Length == 3)
                    {
                        RegistryUtil.SaveComponentFlag(id, args[2] == "on");
                    }
                    Console.WriteLine("component " + id + ": " + RegistryUtil.LoadComponentFlag(id));
                }
                else if (command == "clean" && args.Length == 1)
                {
                    RegistryUtil.Clean();
                    Console.WriteLine("cleaned");
                }
                else
                {
                    Console.Error.WriteLine(Usage);
                    return 1;
                }
            }
            catch (Exception ex)
            {
                // A text value that is not True or False, clean with nothing saved, or no right to
                // write the hive.
                Console.Error.WriteLine("error: " + ex.Message);
                return 1;
            }
            return 0;
        }
    }
}
