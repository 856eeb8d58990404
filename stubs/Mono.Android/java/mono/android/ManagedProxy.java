// Stand-in helper of the Android runtime's JNI layer: the Java side of a managed object that
// implements Java interfaces. Each call on the proxy goes to the native method call, which the
// stand-in registers and which runs the managed method of that Java name.
package mono.android;

import java.lang.reflect.InvocationHandler;
import java.lang.reflect.Method;
import java.lang.reflect.Proxy;

public final class ManagedProxy implements InvocationHandler {
	private final long peer;

	private ManagedProxy (long peer) {
		this.peer = peer;
	}

	static native Object call (long peer, String method, Object[] args);

	public static Object create (long peer, String[] interfaces) throws ClassNotFoundException {
		ClassLoader loader = ManagedProxy.class.getClassLoader ();
		Class<?>[] types = new Class<?> [interfaces.length];
		for (int i = 0; i < types.length; i++)
			types [i] = Class.forName (interfaces [i].replace ('/', '.'), false, loader);
		return Proxy.newProxyInstance (loader, types, new ManagedProxy (peer));
	}

	@Override
	public Object invoke (Object proxy, Method method, Object[] args) {
		if (method.getDeclaringClass () == Object.class) {
			switch (method.getName ()) {
			case "equals": return proxy == args [0];
			case "hashCode": return System.identityHashCode (proxy);
			default: return "ManagedProxy@" + Long.toHexString (peer);
			}
		}
		return call (peer, method.getName (), args == null ? new Object [0] : args);
	}
}
