// Stands in for the game's chat server: one room a port. A player says HELLO with its account id
// and name; each line it says reaches everyone in the room, and the room's head count is sent to
// all whenever it changes.
using System.Collections.Generic;

static class ChatServer
{
	static readonly Dictionary<int, List<Peer>> rooms = new Dictionary<int, List<Peer>>();

	public static void Reset()
	{
		rooms.Clear();
	}

	static List<Peer> Room(int port)
	{
		List<Peer> room;
		if (!rooms.TryGetValue(port, out room))
			rooms[port] = room = new List<Peer>();
		return room;
	}

	public static void Handle(int port, Peer p, string[] f)
	{
		List<Peer> room = Room(port);
		if (f[0] == "HELLO" && !room.Contains(p))
		{
			p.player = new string[] { f[1], f[2] };
			room.Add(p);
			Count(room);
		}
		else if (f[0] == "SAY" && room.Contains(p))
			foreach (Peer o in room)
				o.Send("TEXT", p.player[0], p.player[1], f[1]);
	}

	public static void Leave(int port, Peer p)
	{
		if (Room(port).Remove(p))
			Count(Room(port));
	}

	static void Count(List<Peer> room)
	{
		foreach (Peer o in room)
			o.Send("COUNT", room.Count);
	}
}
