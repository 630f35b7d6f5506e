using System;
using System.Globalization;

namespace Host
{
    /// <summary>
    /// Starts the game: `dotnet run --project host [-- --seed N] [--scene ai-test]`, then reads one command a line
    /// from standard input and prints the screen after each. End of input (or `quit`) ends the program.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int seed = 1;
            string scene = "main";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--seed" && i + 1 < args.Length) seed = int.Parse(args[++i], CultureInfo.InvariantCulture);
                else if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
                else { Console.Error.WriteLine($"unknown argument '{args[i]}'; use --seed N, --scene main|ai-test"); return 2; }
            }
            var host = GameHost.Start(seed, scene);
            Console.Write(host.Describe());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                Console.WriteLine("> " + line.Trim());
                var said = host.Execute(line);
                if (said.Length > 0) Console.WriteLine(said);
                Console.Write(host.Describe());
                // Application.Quit ends the app, as on a device.
                if (UnityEngine.Application.QuitRequested) { Console.WriteLine("the game quit"); break; }
            }
            return 0;
        }
    }
}
