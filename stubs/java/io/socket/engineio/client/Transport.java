// Stand-in: small replacement of the engine.io client's transports (revision 3), written for this
// binding from the engine.io protocol: polling over HttpURLConnection with b64=1 text
// payloads, and websocket over java.net.http. State is only touched on Socket.LOOP.
package io.socket.engineio.client;

import io.socket.emitter.Emitter;
import java.io.ByteArrayOutputStream;
import java.io.IOException;
import java.io.InputStream;
import java.io.OutputStream;
import java.net.HttpURLConnection;
import java.net.URI;
import java.net.http.HttpClient;
import java.nio.ByteBuffer;
import java.nio.charset.StandardCharsets;
import java.util.ArrayList;
import java.util.Arrays;
import java.util.Base64;
import java.util.List;
import java.util.concurrent.CompletableFuture;
import java.util.concurrent.CompletionStage;
import javax.net.ssl.HttpsURLConnection;

public abstract class Transport extends Emitter {
	public static class Options {
	}

	final Socket socket;
	final String name;
	boolean writable, closed;

	Transport (Socket socket, String name) {
		this.socket = socket;
		this.name = name;
	}

	String uri (String scheme) {
		return scheme + (socket.secure ? "s" : "") + "://" + socket.host + ":" + socket.port + "/engine.io/?EIO=3&transport=" + name
			+ (socket.id != null ? "&sid=" + socket.id : "") + socket.query;
	}

	abstract void open ();

	// Writes the packets out, then calls socket.onDrain with the same list.
	abstract void send (List<Packet> packets);

	abstract void close ();

	// Runs done once nothing is in flight, and stops reading.
	void pause (Runnable done) {
		done.run ();
	}

	@Override
	public String toString () {
		return name;
	}
}

final class Packet {
	static final int OPEN = 0, CLOSE = 1, PING = 2, PONG = 3, MESSAGE = 4, UPGRADE = 5;

	final int type;
	final Object data;
	final Runnable fn;

	Packet (int type, Object data, Runnable fn) {
		this.type = type;
		this.data = data;
		this.fn = fn;
	}

	String encode () {
		return data instanceof byte[] ? "b" + type + Base64.getEncoder ().encodeToString ((byte[]) data) : type + (data == null ? "" : (String) data);
	}

	static Packet decode (String s) {
		return s.charAt (0) == 'b' ? new Packet (s.charAt (1) - '0', Base64.getDecoder ().decode (s.substring (2)), null)
			: new Packet (s.charAt (0) - '0', s.substring (1), null);
	}

	// A payload is each packet as LENGTH:PACKET, the length in UTF-16 units.
	static String encodePayload (List<Packet> packets) {
		StringBuilder payload = new StringBuilder ();
		for (Packet p : packets) {
			String s = p.encode ();
			payload.append (s.length ()).append (':').append (s);
		}
		return payload.toString ();
	}

	static List<Packet> decodePayload (String payload) {
		List<Packet> packets = new ArrayList<> ();
		for (int i = 0; i < payload.length (); ) {
			int colon = payload.indexOf (':', i);
			int end = colon + 1 + Integer.parseInt (payload.substring (i, colon));
			packets.add (decode (payload.substring (colon + 1, end)));
			i = end;
		}
		return packets;
	}

	@Override
	public String toString () {
		return encode ();
	}
}

final class Polling extends Transport {
	private boolean polling, busy;
	private Runnable onPause;

	Polling (Socket socket) {
		super (socket, "polling");
	}

	@Override
	void open () {
		poll ();
	}

	private void poll () {
		polling = true;
		String url = uri ("http");
		Socket.IO.execute (() -> {
			try {
				String payload = request (url, null);
				Socket.LOOP.execute (() -> {
					polling = false;
					if (closed)
						return;
					for (Packet p : Packet.decodePayload (payload))
						socket.onPacket (this, p);
					if (onPause != null)
						checkPaused ();
					else if (!closed)
						poll ();
				});
			} catch (IOException e) {
				fail ("poll error: ", e);
			}
		});
	}

	@Override
	void send (List<Packet> packets) {
		busy = true;
		String url = uri ("http"), payload = Packet.encodePayload (packets);
		Socket.IO.execute (() -> {
			try {
				request (url, payload);
				Socket.LOOP.execute (() -> {
					busy = false;
					socket.onDrain (this, packets);
					checkPaused ();
				});
			} catch (IOException e) {
				fail ("post error: ", e);
			}
		});
	}

	private void fail (String what, Exception e) {
		Socket.LOOP.execute (() -> {
			if (!closed)
				socket.onError (this, new Exception (what + e, e));
		});
	}

	@Override
	void pause (Runnable done) {
		onPause = done;
		checkPaused ();
	}

	private void checkPaused () {
		if (onPause != null && !polling && !busy) {
			Runnable done = onPause;
			onPause = null;
			closed = true;
			done.run ();
		}
	}

	@Override
	void close () {
		if (closed)
			return;
		closed = true;
		if (writable) {
			String url = uri ("http");
			Socket.IO.execute (() -> {
				try {
					request (url, Packet.encodePayload (List.of (new Packet (Packet.CLOSE, null, null))));
				} catch (IOException e) {
				}
			});
		}
	}

	// A GET when body is null, else a POST of body; returns the response text.
	private static String request (String url, String body) throws IOException {
		HttpURLConnection c = (HttpURLConnection) URI.create (url + "&b64=1").toURL ().openConnection ();
		if (c instanceof HttpsURLConnection) {
			HttpsURLConnection https = (HttpsURLConnection) c;
			if (Socket.defaultSSLContext != null)
				https.setSSLSocketFactory (Socket.defaultSSLContext.getSocketFactory ());
			if (Socket.defaultHostnameVerifier != null)
				https.setHostnameVerifier (Socket.defaultHostnameVerifier);
		}
		if (body != null) {
			c.setRequestMethod ("POST");
			c.setDoOutput (true);
			c.setRequestProperty ("Content-Type", "text/plain;charset=UTF-8");
			try (OutputStream out = c.getOutputStream ()) {
				out.write (body.getBytes (StandardCharsets.UTF_8));
			}
		}
		int code = c.getResponseCode ();
		try (InputStream in = code < 400 ? c.getInputStream () : c.getErrorStream ()) {
			String text = new String (in.readAllBytes (), StandardCharsets.UTF_8);
			if (code != 200)
				throw new IOException ("HTTP " + code + " " + text);
			return text;
		}
	}
}

final class WebSocket extends Transport implements java.net.http.WebSocket.Listener {
	private java.net.http.WebSocket ws;
	private CompletableFuture<?> sending = CompletableFuture.completedFuture (null);
	private final StringBuilder text = new StringBuilder ();
	private final ByteArrayOutputStream bytes = new ByteArrayOutputStream ();

	WebSocket (Socket socket) {
		super (socket, "websocket");
	}

	@Override
	void open () {
		HttpClient.Builder client = HttpClient.newBuilder ();
		if (socket.secure && Socket.defaultSSLContext != null)
			client.sslContext (Socket.defaultSSLContext);
		client.build ().newWebSocketBuilder ().buildAsync (URI.create (uri ("ws")), this).whenComplete ((w, e) -> {
			if (e != null)
				onError (w, e.getCause () != null ? e.getCause () : e);
		});
	}

	@Override
	public void onOpen (java.net.http.WebSocket w) {
		w.request (1);
		Socket.LOOP.execute (() -> {
			ws = w;
			if (closed)
				w.abort ();
			else
				socket.onOpen (this);
		});
	}

	@Override
	public CompletionStage<?> onText (java.net.http.WebSocket w, CharSequence data, boolean last) {
		text.append (data);
		if (last) {
			Packet p = Packet.decode (text.toString ());
			text.setLength (0);
			Socket.LOOP.execute (() -> socket.onPacket (this, p));
		}
		w.request (1);
		return null;
	}

	// A binary frame is the packet type in its first byte, then the data.
	@Override
	public CompletionStage<?> onBinary (java.net.http.WebSocket w, ByteBuffer data, boolean last) {
		byte[] chunk = new byte [data.remaining ()];
		data.get (chunk);
		bytes.write (chunk, 0, chunk.length);
		if (last) {
			byte[] all = bytes.toByteArray ();
			bytes.reset ();
			Socket.LOOP.execute (() -> socket.onPacket (this, new Packet (all [0], Arrays.copyOfRange (all, 1, all.length), null)));
		}
		w.request (1);
		return null;
	}

	@Override
	public CompletionStage<?> onClose (java.net.http.WebSocket w, int code, String reason) {
		Socket.LOOP.execute (() -> socket.onClose (this, "transport close"));
		return null;
	}

	@Override
	public void onError (java.net.http.WebSocket w, Throwable e) {
		Socket.LOOP.execute (() -> {
			if (!closed)
				socket.onError (this, new Exception ("websocket error: " + e, e));
		});
	}

	@Override
	void send (List<Packet> packets) {
		for (Packet p : packets) {
			if (p.data instanceof byte[]) {
				byte[] data = (byte[]) p.data;
				ByteBuffer frame = ByteBuffer.allocate (data.length + 1).put ((byte) p.type).put (data).flip ();
				sending = sending.thenCompose (v -> ws.sendBinary (frame, true));
			} else {
				sending = sending.thenCompose (v -> ws.sendText (p.encode (), true));
			}
		}
		sending.whenComplete ((v, e) -> Socket.LOOP.execute (() -> {
			if (e != null)
				onError (ws, e);
			else
				socket.onDrain (this, packets);
		}));
	}

	@Override
	void close () {
		if (closed)
			return;
		closed = true;
		if (ws != null)
			sending.thenCompose (v -> ws.sendText ("1", true)).thenCompose (v -> ws.sendClose (java.net.http.WebSocket.NORMAL_CLOSURE, ""));
	}
}
