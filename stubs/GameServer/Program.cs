// Starts the game server stand-in: dotnet run --project stubs/GameServer [webPort [masterPort [chatPort…]]]
// with the tournaments and the challenge of the day of Tournaments.txt beside it.
using System;
using System.Linq;
using System.Threading;

static class Program
{
	static void Main(string[] args)
	{
		int[] ports = args.Select(int.Parse).ToArray();
		GameServer.Start(ports.Length > 0 ? ports[0] : GameServer.defaultWebPort, ports.Length > 1 ? ports[1] : GameServer.defaultMasterPort, ports.Skip(2).ToArray());
		WebRoutes.Load();
		Console.WriteLine("Game server on 127.0.0.1: web " + GameServer.webPort + ", sessions " + GameServer.masterPort + ", chat " + string.Join(",", GameServer.chatPorts));
		Thread.Sleep(Timeout.Infinite);
	}
}
