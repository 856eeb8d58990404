// Stand-in: small replacement of the engine.io client's Java Emitter, written for this binding
// from its Register signatures: listeners by event name, called in the order they were added.
package io.socket.emitter;

import java.util.List;
import java.util.Map;
import java.util.concurrent.ConcurrentHashMap;
import java.util.concurrent.CopyOnWriteArrayList;

public class Emitter {
	public interface Listener {
		void call (Object... args);
	}

	private final Map<String, List<Listener>> listeners = new ConcurrentHashMap<> ();

	public Emitter on (String event, Listener fn) {
		listeners.computeIfAbsent (event, e -> new CopyOnWriteArrayList<> ()).add (fn);
		return this;
	}

	public Emitter emit (String event, Object... args) {
		for (Listener fn : listeners.getOrDefault (event, List.of ()))
			fn.call (args);
		return this;
	}
}
