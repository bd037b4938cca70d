// A plain stand-in of the game's online server and of the two Xbox LIVE REST calls the game sends to the same root.
// Started by the README's command; it listens at ServicesURL of XboxLIVESettings.xml until Enter is pressed. A second
// argument is the game version it holds (an older game is told to update).
using System;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string settings = args.Length > 0 ? args[0] : "ContractKillers/XboxLIVESettings.xml";
            Server server = new Server(ServicesUrl(settings));
            server.Log = Console.Out;
            if (args.Length > 1) server.GameVersion = Version.Parse(args[1]);
            server.Start();
            Console.WriteLine("Listening at " + server.Url + "; Enter stops.");
            // With no input to read (started in the background) it runs until it is ended.
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
            server.Stop();
        }

        // The ServicesURL item of the game's settings file.
        public static string ServicesUrl(string settingsFile)
        {
            return XElement.Load(settingsFile).Descendants("Item").First(i => (string)i.Element("Key") == "ServicesURL").Element("Value").Value;
        }
    }
}
