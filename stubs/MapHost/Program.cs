// Stand-in for the mind-mapping host: the console program that loads the add-in and reads commands.
using System;
using System.IO;

namespace MapHost
{
    public static class Program
    {
        const string Usage = "usage: MapHost [--data <dir>] [--addin <WebServices.AddIn.dll>]";

        [STAThread]
        public static int Main(string[] args)
        {
            string dataFolder = null;
            string addInPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebServices.AddIn.dll");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataFolder = args[++i];
                }
                else if (args[i] == "--addin" && i + 1 < args.Length)
                {
                    addInPath = args[++i];
                }
                else
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
            }

            using (var host = new HostApplication(dataFolder ?? HostApplication.DefaultDataFolder()))
            {
                try
                {
                    host.LoadAddIn(addInPath, HostApplication.WebPartProgId);
                }
                catch (Exception e)
                {
                    Console.WriteLine("could not connect the add-in: " + CommandInterpreter.Describe(e));
                    return 1;
                }
                Console.WriteLine("connected " + HostApplication.WebPartProgId + " (data folder " + host.DataFolder + "); type help for the commands");

                var interpreter = new CommandInterpreter(host);
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    if (Console.IsInputRedirected)
                    {
                        Console.WriteLine("> " + line);
                    }
                    string output = interpreter.Execute(line);
                    if (output.Length > 0)
                    {
                        Console.WriteLine(output);
                    }
                }

                try
                {
                    host.UnloadAddIn();
                    Console.WriteLine("disconnected the add-in");
                }
                catch (Exception e)
                {
                    Console.WriteLine("disconnecting the add-in failed: " + CommandInterpreter.Describe(e));
                    return 1;
                }
            }
            return 0;
        }
    }
}
