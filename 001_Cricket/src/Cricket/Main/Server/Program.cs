using System;
using System.IO;
using System.Net;

namespace Cricket.Main.Server
{
	/// <summary>
	/// Starts the LAN lobby server: LobbyServer.exe [address] [port], by default 127.0.0.1 9000.
	/// It runs until a line "quit" is typed or standard input closes, then stops the server.
	/// </summary>
	public class Program
	{
		public static void Main(string[] args)
		{
			IPAddress address = args.Length > 0 ? IPAddress.Parse(args[0]) : IPAddress.Loopback;
			int port = args.Length > 1 ? int.Parse(args[1]) : 9000;

			// server.db and the log live beside the exe, as the game keeps its data; the log needs its folder.
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
			Directory.CreateDirectory(Game.APPFOLDER);

			Server server = new Server();
			server.Start(address, port);
			Console.WriteLine("Lobby server on " + address + ":" + port + "; type quit (or close input) to stop.");

			String line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
			}

			server.Stop();
		}
	}
}
