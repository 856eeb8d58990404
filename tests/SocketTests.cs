/*
 * Tests an engine.io client Socket, bound from Java, against a Node engine.io stub server that
 * xUnit starts once for the test class as a class fixture. The Server fixture parses each stdout
 * line of the stub as JSON and lets a test block until a given event shows up, so each test checks
 * what the client saw against what the server logged. Small Java.Lang.Object subclasses adapt C#
 * delegates and counters to Java listener, runnable, trust manager and hostname verifier
 * interfaces. Tests register listeners through Next before calling Open or Close, so the first
 * firing of an event cannot be missed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Java.Security.Cert;
using Javax.Net.Ssl;
using Xunit;

namespace EngineIO.Client.Tests
{
	// stubs/engine.io-server on a free port, with a 300 ms heartbeat; its stdout lines, parsed.
	public sealed class Server : IDisposable
	{
		readonly Process process;
		/// <summary>
		/// Every parsed line in arrival order, and also the monitor that the output handler pulses
		/// and Wait blocks on, so it is only touched under its own lock.
		/// </summary>
		readonly List<JsonElement> lines = new ();
		public readonly int Port;

		public Server () : this (new string [0]) { }

		internal Server (string[] args)
		{
			string root = AppContext.BaseDirectory;
			// Walks up from the build output directory until a parent holds a stubs folder.
			while (!Directory.Exists (Path.Combine (root, "stubs")))
				root = Path.GetDirectoryName (root);
			var start = new ProcessStartInfo ("node") { WorkingDirectory = Path.Combine (root, "stubs", "engine.io-server"), RedirectStandardOutput = true };
			// Extra arguments, such as the key and certificate paths the TLS test passes, come
			// after the script and port arguments.
			foreach (string arg in new [] { "server.js", "0" }.Concat (args))
				start.ArgumentList.Add (arg);
			start.Environment ["PING_INTERVAL"] = "300";
			process = Process.Start (start);
			// The handler is attached before BeginOutputReadLine so no line is lost; a null Data
			// marks end of stream, and any line that is not JSON makes Parse throw.
			process.OutputDataReceived += (_, e) => {
				if (e.Data != null)
					lock (lines) {
						lines.Add (JsonDocument.Parse (e.Data).RootElement);
						// PulseAll rather than Pulse, because each waiter may be waiting for a
						// different event and must recheck.
						Monitor.PulseAll (lines);
					}
			};
			process.BeginOutputReadLine ();
			// The constructor blocks, up to ten seconds, until the stub logs its listening line,
			// then reads the port it reports.
			Port = Wait ("listening").GetProperty ("port").GetInt32 ();
		}

		public string Url => "http://127.0.0.1:" + Port;

		public List<JsonElement> Lines (string evt, string id = null)
		{
			lock (lines)
				return lines.Where (l => l.GetProperty ("event").GetString () == evt && (id == null || l.GetProperty ("id").GetString () == id)).ToList ();
		}

		// The index-th line (from 0) of that event (for that socket id), waited for up to ten seconds.
		public JsonElement Wait (string evt, string id = null, int index = 0)
		{
			DateTime deadline = DateTime.UtcNow.AddSeconds (10);
			lock (lines) {
				List<JsonElement> hits;
				// Refilters after every wake, since a pulse comes for any new line. Index 7 needs
				// eight matching lines. The remaining time is recomputed each round, so unrelated
				// wakes never push past the deadline.
				while ((hits = Lines (evt, id)).Count <= index) {
					TimeSpan left = deadline - DateTime.UtcNow;
					// Monitor.Wait releases the lock while sleeping and returns false when the
					// time runs out.
					if (left <= TimeSpan.Zero || !Monitor.Wait (lines, left))
						throw new TimeoutException (evt + " " + id);
				}
				return hits [index];
			}
		}

		/// <summary>
		/// Called by xUnit after the class's tests finish, or by the using in the TLS test.
		/// </summary>
		public void Dispose () => process.Kill ();
	}

	class Listener : Java.Lang.Object, Emitter.IListener
	{
		readonly Action<Java.Lang.Object[]> call;

		public Listener (Action<Java.Lang.Object[]> call) => this.call = call;

		/// <summary>
		/// Passes the Java event arguments straight to the delegate.
		/// </summary>
		public void Call (params Java.Lang.Object[] args) => call (args);
	}

	class Runnable : Java.Lang.Object, Java.Lang.IRunnable
	{
		public int Runs;

		/// <summary>
		/// Interlocked because the client runs write callbacks on its own threads.
		/// </summary>
		public void Run () => Interlocked.Increment (ref Runs);
	}

	class CountingSocket : Socket
	{
		public int Opens;

		public CountingSocket (string uri, Socket.Options opts) : base (uri, opts) { }

		public override Socket Open ()
		{
			// Counts calls that reach the C# override; the subclass test expects exactly one from
			// Opened.
			Opens++;
			return base.Open ();
		}
	}

	class QueryOptions : Socket.Options
	{
		/// <summary>
		/// Setting Query in the constructor lets the test check that a derived options class
		/// carries its values into the socket.
		/// </summary>
		public QueryOptions () => Query = "made=subclass";
	}

	class TrustingManager : Java.Lang.Object, IX509TrustManager
	{
		public int Checked;

		public void CheckClientTrusted (X509Certificate[] chain, string authType) => throw new NotSupportedException ();

		/// <summary>
		/// Accepts any server chain and adds its length, so a positive count shows this manager ran
		/// in the handshake.
		/// </summary>
		public void CheckServerTrusted (X509Certificate[] chain, string authType) => Checked += chain.Length;

		/// <summary>
		/// An empty array of accepted issuers.
		/// </summary>
		public X509Certificate[] GetAcceptedIssuers () => new X509Certificate [0];
	}

	class RecordingVerifier : Java.Lang.Object, IHostnameVerifier
	{
		public string Host;

		public bool Verify (string hostname, ISSLSession session)
		{
			// Records the host it was asked about and accepts it.
			Host = hostname;
			return true;
		}
	}

	public class SocketTests : IClassFixture<Server>
	{
		readonly Server server;

		public SocketTests (Server server) => this.server = server;

		static Task<Java.Lang.Object[]> Next (Socket socket, string evt)
		{
			var first = new TaskCompletionSource<Java.Lang.Object[]> ();
			// The listener stays registered; TrySetResult keeps the first firing and ignores later
			// ones.
			socket.On (evt, new Listener (args => first.TrySetResult (args)));
			return first.Task;
		}

		/// <summary>
		/// Throws TimeoutException after ten seconds instead of hanging the run.
		/// </summary>
		static T Within<T> (Task<T> task) => task.Wait (TimeSpan.FromSeconds (10)) ? task.Result : throw new TimeoutException ();

		// Open returns the socket; Id is null until the open event, then the id that the server logged.
		static JsonElement Opened (Socket socket, Server server)
		{
			var open = Next (socket, Socket.EventOpen);
			Assert.Null (socket.Id ());
			Assert.Same (socket, socket.Open ());
			Within (open);
			// Reads Id only after the open event, when it matches the id the server logged.
			return server.Wait ("connection", socket.Id ());
		}

		static string Query (JsonElement connection, string name) => connection.GetProperty ("query").GetProperty (name).GetString ();

		[Fact]
		public void Each_constructor_connects_where_it_should_and_Id_is_the_servers ()
		{
			// One socket per constructor overload; each via query value tags its server
			// connection. The options-only form takes Host without a scheme.
			var sockets = new Dictionary<string, Socket> {
				["string"] = new Socket (server.Url + "/?via=string"),
				["uri"] = new Socket (new Java.Net.URI (server.Url + "/?via=uri")),
				["string-options"] = new Socket (server.Url, new Socket.Options { Query = "via=string-options" }),
				["uri-options"] = new Socket (new Java.Net.URI (server.Url), new Socket.Options { Query = "via=uri-options" }),
				["options"] = new Socket (new Socket.Options { Host = "127.0.0.1:" + server.Port, Query = "via=options" }),
			};
			foreach (var (via, socket) in sockets)
				Assert.Equal (via, Query (Opened (socket, server), "via"));
		}

		[Fact]
		public void Send_and_Write_deliver_text_and_bytes_exactly_run_callbacks_and_events_fire ()
		{
			var socket = new Socket (server.Url);
			var fired = new ConcurrentDictionary<string, bool> ();
			// Nine events; the final Count of nine shows each fired at least once.
			foreach (string evt in new [] { Socket.EventHandshake, Socket.EventTransport, Socket.EventPacket, Socket.EventPacketCreate,
					Socket.EventFlush, Socket.EventDrain, Socket.EventData, Socket.EventHeartbeat, Socket.EventPing })
				socket.On (evt, new Listener (_ => fired [evt] = true));
			// The stub echoes each message back, collected in arrival order.
			var echoes = new BlockingCollection<Java.Lang.Object> ();
			socket.On (Socket.EventMessage, new Listener (args => echoes.Add (args [0])));
			var pong = Next (socket, Socket.EventPong);
			var written = new Runnable ();

			socket.Open ();
			socket.Send ("héllo");
			socket.Send ("wörld", written);
			socket.Write ("3");
			socket.Write ("!", written);
			socket.Send (new byte [] { 0, 1, 2, 255 });
			socket.Send (new byte [] { 4 }, written);
			socket.Write (new byte [] { 5, 6 });
			socket.Write (new byte [] { 7 }, written);

			var texts = new [] { "héllo", "wörld", "3", "!" };
			var bytes = new [] { new byte [] { 0, 1, 2, 255 }, new byte [] { 4 }, new byte [] { 5, 6 }, new byte [] { 7 } };
			foreach (string text in texts)
				Assert.Equal (text, (string) (echoes.TryTake (out var echo, 10000) ? echo : null));
			foreach (byte[] data in bytes)
				Assert.Equal (data, (byte[]) (echoes.TryTake (out var echo, 10000) ? echo : null));
			// Index 7 waits for the eighth message line, one per send or write.
			server.Wait ("message", socket.Id (), 7);
			// The server logs text under text and binary under binary as base64, so the expected
			// list encodes the byte arrays the same way.
			Assert.Equal (texts.Concat (bytes.Select (Convert.ToBase64String)),
				server.Lines ("message", socket.Id ()).Select (l => (l.TryGetProperty ("text", out var t) ? t : l.GetProperty ("binary")).GetString ()));
			// Four of the eight calls passed the Runnable.
			Assert.Equal (4, written.Runs);
			Within (pong);
			Assert.Equal (9, fired.Count);
		}

		[Fact]
		public void Close_returns_the_socket_fires_close_and_the_server_sees_it_end ()
		{
			var socket = new Socket (server.Url);
			string id = Opened (socket, server).GetProperty ("id").GetString ();
			var close = Next (socket, Socket.EventClose);
			Assert.Same (socket, socket.Close ());
			// The close event's first argument is the reason.
			Assert.Equal ("forced close", Within (close) [0].ToString ());
			server.Wait ("close", id);
		}

		[Fact]
		public void Options_read_back_and_steer_host_query_and_transports ()
		{
			Assert.Equal (new [] { "polling", "websocket" }, new Socket.Options ().Transports);
			Assert.True (new Socket.Options ().Upgrade);
			var opts = new Socket.Options { Host = "127.0.0.1:" + server.Port, Query = "user=ada", Transports = new [] { "websocket" }, Upgrade = false, RememberUpgrade = true };
			// Compares all four read-back values in one tuple.
			Assert.Equal (("127.0.0.1:" + server.Port, "user=ada", false, true), (opts.Host, opts.Query, opts.Upgrade, opts.RememberUpgrade));
			Assert.Equal (new [] { "websocket" }, opts.Transports);

			var connection = Opened (new Socket (opts), server);
			Assert.Equal ("websocket", connection.GetProperty ("transport").GetString ());
			Assert.Equal ("ada", Query (connection, "user"));
		}

		[Fact]
		public void Upgrade_moves_to_websocket_only_when_allowed_and_RememberUpgrade_starts_there ()
		{
			var upgraded = new Socket (server.Url);
			var upgrade = Next (upgraded, Socket.EventUpgrade);
			var stays = new Socket (server.Url, new Socket.Options { Upgrade = false });
			// The socket with Upgrade false opens first, so its connection line exists before the
			// upgrade check.
			string staysId = Opened (stays, server).GetProperty ("id").GetString ();
			Opened (upgraded, server);
			Assert.Equal ("websocket", Within (upgrade) [0].ToString ());
			server.Wait ("upgrade", upgraded.Id ());

			var echo = Next (upgraded, Socket.EventMessage);
			upgraded.Send ("over websocket");
			Assert.Equal ("over websocket", (string) Within (echo) [0]);
			// Allows time in which an upgrade of the non-upgrading socket would have been logged
			// before asserting none was.
			Thread.Sleep (500);
			Assert.Empty (server.Lines ("upgrade", staysId));

			// Opened after the other socket has already moved to websocket in this process; the
			// server sees this one begin on websocket.
			var remembered = Opened (new Socket (server.Url, new Socket.Options { RememberUpgrade = true }), server);
			Assert.Equal ("websocket", remembered.GetProperty ("transport").GetString ());
		}

		[Fact]
		public void Ready_states_are_one_peer_per_Java_constant ()
		{
			// Reading the same constant twice gives the same object.
			Assert.Same (Socket.SocketReadyState.Open, Socket.SocketReadyState.Open);
			Assert.Equal (new [] { "OPENING", "OPEN", "CLOSING", "CLOSED" }, new [] { Socket.SocketReadyState.Opening,
				Socket.SocketReadyState.Open, Socket.SocketReadyState.Closing, Socket.SocketReadyState.Closed }.Select (s => s.ToString ()));
		}

		[Fact]
		public void A_subclass_is_made_through_its_base_and_its_override_reaches_Java ()
		{
			var socket = new CountingSocket (server.Url, new QueryOptions ());
			Assert.Equal ("subclass", Query (Opened (socket, server), "made"));
			Assert.Equal (1, socket.Opens);
		}

		[Fact]
		public void Errors_say_what_failed ()
		{
			// Socket () connects to localhost:80, where nothing listens.
			var refused = new Socket ();
			var error = Next (refused, Socket.EventError);
			var close = Next (refused, Socket.EventClose);
			refused.Open ();
			// A refused connection fires error with the cause, then close with transport error.
			Assert.Contains ("Connection refused", Within (error) [0].ToString ());
			Assert.Equal ("transport error", Within (close) [0].ToString ());

			// An empty transport list and an unknown transport name each fire a matching error.
			foreach (var (transports, message) in new [] { (new string [0], "no transports available"), (new [] { "carrier-pigeon" }, "transport not allowed: carrier-pigeon") }) {
				var socket = new Socket (server.Url, new Socket.Options { Transports = transports });
				error = Next (socket, Socket.EventError);
				socket.Open ();
				Assert.EndsWith (message, Within (error) [0].ToString ());
			}
		}

		[Fact]
		public void Default_SSL_context_and_hostname_verifier_let_https_open ()
		{
			string dir = Directory.CreateTempSubdirectory ().FullName;
			// Creates a self-signed certificate for CN localhost, valid one day; WaitForExit
			// ensures the files exist before the stub reads them.
			Process.Start ("openssl", $"req -x509 -newkey rsa:2048 -nodes -subj /CN=localhost -days 1 -keyout {dir}/key.pem -out {dir}/cert.pem").WaitForExit ();
			// A second stub in its own process, disposed when the test ends.
			using var tls = new Server (new [] { dir + "/key.pem", dir + "/cert.pem" });
			string url = "https://127.0.0.1:" + tls.Port;
			var untrusted = new Socket (url);
			var error = Next (untrusted, Socket.EventError);
			untrusted.Open ();
			// With the default trust, the self-signed certificate fails the handshake.
			Assert.Contains ("SSLHandshakeException", Within (error) [0].ToString ());

			var context = SSLContext.GetInstance ("TLS");
			var manager = new TrustingManager ();
			// Null key managers and a null random source leave those parts at their defaults.
			context.Init (null, new ITrustManager [] { manager }, null);
			var verifier = new RecordingVerifier ();
			Socket.SetDefaultSSLContext (context);
			Socket.SetDefaultHostnameVerifier (verifier);
			try {
				Opened (new Socket (url), tls);
				// The verifier is asked about the IP from the URL, not the certificate's localhost
				// name, and accepts it.
				Assert.Equal ("127.0.0.1", verifier.Host);
				Assert.True (manager.Checked > 0);
			} finally {
				// These defaults are static and the server is shared across the class, so they are
				// reset even when an assertion fails.
				Socket.SetDefaultSSLContext (null);
				Socket.SetDefaultHostnameVerifier (null);
			}
		}
	}
}
