// Opens a socket to the address, prints its id, sends each word as text and the first also as
// bytes, prints each echo, then closes: dotnet run --project examples -- http://127.0.0.1:3000 hello world
using System;
using System.Linq;
using System.Threading;
using EngineIO.Client;

class Listener : Java.Lang.Object, Emitter.IListener
{
	readonly Action<Java.Lang.Object[]> call;

	public Listener (Action<Java.Lang.Object[]> call) => this.call = call;

	public void Call (params Java.Lang.Object[] args) => call (args);
}

static class Program
{
	static void Main (string[] args)
	{
		string[] words = args.Skip (1).ToArray ();
		var done = new ManualResetEventSlim ();
		int echoes = 0;
		var socket = new Socket (args [0]);
		socket.On (Socket.EventOpen, new Listener (_ => {
			Console.WriteLine ("open: " + socket.Id ());
			foreach (string word in words)
				socket.Send (word);
			if (words.Length > 0)
				socket.Send (System.Text.Encoding.UTF8.GetBytes (words [0]));
		}));
		socket.On (Socket.EventMessage, new Listener (a => {
			string echo = a [0].ToString ().StartsWith ("[B") ? "bytes " + BitConverter.ToString ((byte[]) a [0]) : "text " + (string) a [0];
			Console.WriteLine ("echo: " + echo);
			if (++echoes == words.Length + 1)
				socket.Close ();
		}));
		socket.On (Socket.EventError, new Listener (a => Console.WriteLine ("error: " + a [0])));
		socket.On (Socket.EventClose, new Listener (a => {
			Console.WriteLine ("close: " + a [0]);
			done.Set ();
		}));
		socket.Open ();
		done.Wait ();
	}
}
