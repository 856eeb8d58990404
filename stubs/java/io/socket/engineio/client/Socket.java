// Stand-in: small replacement of the engine.io client Socket (revision 3), written for this
// binding from its Register signatures and the engine.io protocol.
// Every change of state runs on the one LOOP thread; blocking requests run on IO.
package io.socket.engineio.client;

import io.socket.emitter.Emitter;
import java.net.URI;
import java.net.URISyntaxException;
import java.util.ArrayList;
import java.util.Arrays;
import java.util.List;
import java.util.concurrent.ExecutorService;
import java.util.concurrent.Executors;
import java.util.concurrent.ScheduledExecutorService;
import java.util.concurrent.ScheduledFuture;
import java.util.concurrent.ThreadFactory;
import java.util.concurrent.TimeUnit;
import java.util.regex.Matcher;
import java.util.regex.Pattern;
import javax.net.ssl.HostnameVerifier;
import javax.net.ssl.SSLContext;

public class Socket extends Emitter {
	public static final String EVENT_OPEN = "open", EVENT_CLOSE = "close", EVENT_MESSAGE = "message", EVENT_ERROR = "error",
		EVENT_UPGRADE_ERROR = "upgradeError", EVENT_FLUSH = "flush", EVENT_DRAIN = "drain", EVENT_HANDSHAKE = "handshake",
		EVENT_UPGRADING = "upgrading", EVENT_UPGRADE = "upgrade", EVENT_PACKET = "packet", EVENT_PACKET_CREATE = "packetCreate",
		EVENT_HEARTBEAT = "heartbeat", EVENT_DATA = "data", EVENT_PING = "ping", EVENT_PONG = "pong", EVENT_TRANSPORT = "transport";
	public static final int protocol = 3;

	public enum ReadyState { OPENING, OPEN, CLOSING, CLOSED }

	public static class Options extends Transport.Options {
		public String host, query;
		public boolean upgrade = true, rememberUpgrade;
		public String[] transports = { "polling", "websocket" };
	}

	private static final ThreadFactory DAEMON = r -> {
		Thread t = new Thread (r, "engine.io");
		t.setDaemon (true);
		return t;
	};
	static final ScheduledExecutorService LOOP = Executors.newSingleThreadScheduledExecutor (DAEMON);
	static final ExecutorService IO = Executors.newCachedThreadPool (DAEMON);
	static volatile SSLContext defaultSSLContext;
	static volatile HostnameVerifier defaultHostnameVerifier;
	private static boolean priorWebsocketSuccess;

	final String host, query;
	final int port;
	final boolean secure;
	volatile String id;
	private final Options opts;
	private ReadyState readyState;
	private Transport transport, probe;
	private boolean upgrading;
	private final List<Packet> writeBuffer = new ArrayList<> ();
	private List<Packet> inFlight;
	private long pingInterval, pingTimeout;
	private ScheduledFuture<?> pingTimeoutTask;

	public Socket () {
		this ((URI) null, null);
	}

	public Socket (String uri) throws URISyntaxException {
		this (uri, null);
	}

	public Socket (URI uri) {
		this (uri, null);
	}

	public Socket (Options opts) {
		this ((URI) null, opts);
	}

	public Socket (String uri, Options opts) throws URISyntaxException {
		this (uri == null ? null : new URI (uri), opts);
	}

	// The address gives scheme, host, port and query; else Options.host, which may end in ":port".
	public Socket (URI uri, Options opts) {
		this.opts = opts != null ? opts : new Options ();
		String h = uri != null ? uri.getHost () : this.opts.host;
		int p = uri != null ? uri.getPort () : -1;
		if (uri == null && h != null && h.indexOf (':') > 0 && h.indexOf (':') == h.lastIndexOf (':')) {
			p = Integer.parseInt (h.substring (h.indexOf (':') + 1));
			h = h.substring (0, h.indexOf (':'));
		}
		secure = uri != null && ("https".equals (uri.getScheme ()) || "wss".equals (uri.getScheme ()));
		host = h != null ? h : "localhost";
		port = p >= 0 ? p : secure ? 443 : 80;
		query = (uri != null && uri.getRawQuery () != null ? "&" + uri.getRawQuery () : "") + (this.opts.query != null ? "&" + this.opts.query : "");
	}

	public static void setDefaultSSLContext (SSLContext sslContext) {
		defaultSSLContext = sslContext;
	}

	public static void setDefaultHostnameVerifier (HostnameVerifier hostnameVerifier) {
		defaultHostnameVerifier = hostnameVerifier;
	}

	public String id () {
		return id;
	}

	// Starts on the first allowed transport, or on websocket once one has worked and rememberUpgrade is set.
	public Socket open () {
		LOOP.execute (() -> {
			List<String> allowed = opts.transports == null ? List.of () : Arrays.asList (opts.transports);
			if (allowed.isEmpty ()) {
				emit (EVENT_ERROR, new Exception ("no transports available"));
				return;
			}
			String name = opts.rememberUpgrade && priorWebsocketSuccess && allowed.contains ("websocket") ? "websocket" : allowed.get (0);
			Transport t = create (name);
			if (t == null) {
				emit (EVENT_ERROR, new Exception ("transport not allowed: " + name));
				return;
			}
			readyState = ReadyState.OPENING;
			setTransport (t);
			t.open ();
		});
		return this;
	}

	private Transport create (String name) {
		return "polling".equals (name) ? new Polling (this) : "websocket".equals (name) ? new WebSocket (this) : null;
	}

	private void setTransport (Transport t) {
		transport = t;
		emit (EVENT_TRANSPORT, t);
	}

	public void send (String msg) {
		send (msg, null);
	}

	public void send (String msg, Runnable fn) {
		sendPacket (Packet.MESSAGE, msg, fn);
	}

	public void send (byte[] msg) {
		send (msg, null);
	}

	public void send (byte[] msg, Runnable fn) {
		sendPacket (Packet.MESSAGE, msg, fn);
	}

	public void write (String msg) {
		send (msg, null);
	}

	public void write (String msg, Runnable fn) {
		send (msg, fn);
	}

	public void write (byte[] msg) {
		send (msg, null);
	}

	public void write (byte[] msg, Runnable fn) {
		send (msg, fn);
	}

	// Packets wait in writeBuffer until the transport can take them (after the handshake, outside an upgrade).
	private void sendPacket (int type, Object data, Runnable fn) {
		LOOP.execute (() -> {
			if (readyState == ReadyState.CLOSING || readyState == ReadyState.CLOSED)
				return;
			Packet p = new Packet (type, data, fn);
			emit (EVENT_PACKET_CREATE, p);
			writeBuffer.add (p);
			flush ();
		});
	}

	private void flush () {
		if (readyState == ReadyState.CLOSED || transport == null || !transport.writable || upgrading || inFlight != null || writeBuffer.isEmpty ())
			return;
		inFlight = new ArrayList<> (writeBuffer);
		writeBuffer.clear ();
		transport.send (inFlight);
		emit (EVENT_FLUSH);
	}

	void onDrain (Transport t, List<Packet> packets) {
		if (packets != inFlight)
			return;
		inFlight = null;
		for (Packet p : packets)
			if (p.fn != null)
				p.fn.run ();
		emit (EVENT_DRAIN, packets.size ());
		if (readyState == ReadyState.CLOSING && writeBuffer.isEmpty ())
			onClose (transport, "forced close");
		else
			flush ();
	}

	void onOpen (Transport t) {
		if (t == probe)
			t.send (List.of (new Packet (Packet.PING, "probe", null)));
	}

	void onPacket (Transport t, Packet p) {
		if (t == probe && p.type == Packet.PONG && "probe".equals (p.data))
			upgrade ();
		if (t != transport || readyState == ReadyState.CLOSED)
			return;
		emit (EVENT_PACKET, p);
		emit (EVENT_HEARTBEAT);
		switch (p.type) {
		case Packet.OPEN:
			onHandshake ((String) p.data);
			break;
		case Packet.CLOSE:
			onClose (t, "transport close");
			break;
		case Packet.PONG:
			if (pingTimeoutTask != null)
				pingTimeoutTask.cancel (false);
			emit (EVENT_PONG);
			schedulePing ();
			break;
		case Packet.MESSAGE:
			emit (EVENT_DATA, p.data);
			emit (EVENT_MESSAGE, p.data);
			break;
		}
	}

	private static String field (String json, String name) {
		Matcher m = Pattern.compile ("\"" + name + "\":\"?([^\",}]*)").matcher (json);
		return m.find () ? m.group (1) : null;
	}

	private void onHandshake (String json) {
		emit (EVENT_HANDSHAKE, json);
		id = field (json, "sid");
		pingInterval = Long.parseLong (field (json, "pingInterval"));
		pingTimeout = Long.parseLong (field (json, "pingTimeout"));
		readyState = ReadyState.OPEN;
		transport.writable = true;
		priorWebsocketSuccess = transport instanceof WebSocket;
		emit (EVENT_OPEN);
		flush ();
		if (readyState == ReadyState.OPEN && opts.upgrade && transport instanceof Polling && json.contains ("\"websocket\"")
				&& Arrays.asList (opts.transports).contains ("websocket")) {
			probe = new WebSocket (this);
			probe.open ();
		}
		schedulePing ();
	}

	// The probe answered: polling stops once nothing is in flight, then websocket carries every packet.
	private void upgrade () {
		Transport next = probe;
		upgrading = true;
		emit (EVENT_UPGRADING, next);
		transport.pause (() -> {
			if (probe != next || readyState == ReadyState.CLOSED)
				return;
			probe = null;
			upgrading = false;
			next.send (List.of (new Packet (Packet.UPGRADE, null, null)));
			next.writable = true;
			setTransport (next);
			priorWebsocketSuccess = true;
			emit (EVENT_UPGRADE, next);
			flush ();
		});
	}

	private void schedulePing () {
		LOOP.schedule (() -> {
			if (readyState != ReadyState.OPEN)
				return;
			emit (EVENT_PING);
			sendPacket (Packet.PING, null, null);
			pingTimeoutTask = LOOP.schedule (() -> onClose (transport, "ping timeout"), pingTimeout, TimeUnit.MILLISECONDS);
		}, pingInterval, TimeUnit.MILLISECONDS);
	}

	void onError (Transport t, Exception e) {
		if (t == probe) {
			probe = null;
			upgrading = false;
			t.close ();
			emit (EVENT_UPGRADE_ERROR, e);
			flush ();
		} else if (t == transport && readyState != ReadyState.CLOSED) {
			priorWebsocketSuccess = false;
			emit (EVENT_ERROR, e);
			onClose (t, "transport error");
		}
	}

	void onClose (Transport t, String reason) {
		if (t != transport || readyState == ReadyState.CLOSED)
			return;
		if (pingTimeoutTask != null)
			pingTimeoutTask.cancel (false);
		transport.close ();
		if (probe != null)
			probe.close ();
		probe = null;
		readyState = ReadyState.CLOSED;
		id = null;
		writeBuffer.clear ();
		emit (EVENT_CLOSE, reason);
	}

	// Waits for what is buffered or in flight to be written, then sends the close packet.
	public Socket close () {
		LOOP.execute (() -> {
			if (readyState != ReadyState.OPENING && readyState != ReadyState.OPEN)
				return;
			readyState = ReadyState.CLOSING;
			if (writeBuffer.isEmpty () && inFlight == null)
				onClose (transport, "forced close");
		});
		return this;
	}
}
