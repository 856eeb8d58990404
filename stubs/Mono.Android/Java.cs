// Stand-in for the Android runtime's Java peers (Mono.Android): Java.Lang.Object with its one
// managed peer per Java object, and the few Java types that the binding and its callers name.
// A managed class that implements Java interfaces becomes a java.lang.reflect.Proxy of them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/Object", DoNotGenerateAcw=true)]
	public class Object : IJavaObject
	{
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref => JNIEnv.FindClass ("java/lang/Object", ref java_class_handle);

		// Peers by System.identityHashCode of their Java object.
		static readonly Dictionary<int, List<WeakReference<Object>>> peers = new ();
		static IntPtr system_class, id_identityHashCode, proxy_class, id_create, id_toString, boolean_class, id_valueOf;

		public IntPtr Handle { get; private set; }

		protected virtual IntPtr ThresholdClass => class_ref;
		protected virtual Type ThresholdType => typeof (Object);

		public Object (IntPtr handle, JniHandleOwnership transfer)
		{
			SetHandle (handle, transfer);
		}

		/// <summary>
		/// In this stub a managed object built with this constructor becomes a proxy for only the
		/// registered Java interfaces its type implements. Mono.Android instead instantiates the
		/// Android Callable Wrapper class generated for the type, which can also extend a Java
		/// class and override its methods.
		/// </summary>
		public unsafe Object ()
		{
			lock (peers) {
				if (proxy_class == IntPtr.Zero) {
					IntPtr jclass = JNIEnv.FindClass ("mono/android/ManagedProxy");
					JNIEnv.RegisterNatives (jclass, "call", "(JLjava/lang/String;[Ljava/lang/Object;)Ljava/lang/Object;",
							(IntPtr) (delegate* unmanaged<IntPtr, IntPtr, long, IntPtr, IntPtr, IntPtr>) &Invoke);
					id_create = JNIEnv.GetStaticMethodID (jclass, "create", "(J[Ljava/lang/String;)Ljava/lang/Object;");
					proxy_class = JNIEnv.NewGlobalRef (jclass);
					JNIEnv.DeleteLocalRef (jclass);
				}
			}
			string[] interfaces = GetType ().GetInterfaces ().Select (i => i.GetCustomAttribute<RegisterAttribute> ()?.Name).Where (n => n != null).ToArray ();
			IntPtr native_interfaces = JNIEnv.NewArray (interfaces);
			try {
				JValue* args = stackalloc JValue [2];
				args [0] = new JValue ((long) GCHandle.ToIntPtr (GCHandle.Alloc (this)));
				args [1] = new JValue (native_interfaces);
				SetHandle (JNIEnv.CallStaticObjectMethod (proxy_class, id_create, args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_interfaces);
			}
		}

		protected void SetHandle (IntPtr value, JniHandleOwnership transfer)
		{
			if (value == IntPtr.Zero)
				return;
			Handle = JNIEnv.NewGlobalRef (value);
			JNIEnv.Release (value, transfer);
			lock (peers) {
				int key = IdentityHash (Handle);
				if (!peers.TryGetValue (key, out var list))
					peers [key] = list = new ();
				list.Add (new WeakReference<Object> (this));
			}
		}

		static unsafe int IdentityHash (IntPtr handle)
		{
			if (id_identityHashCode == IntPtr.Zero) {
				IntPtr jclass = JNIEnv.FindClass ("java/lang/System", ref system_class);
				id_identityHashCode = JNIEnv.GetStaticMethodID (jclass, "identityHashCode", "(Ljava/lang/Object;)I");
			}
			JValue* args = stackalloc JValue [1];
			args [0] = new JValue (handle);
			return JNIEnv.CallStaticIntMethod (system_class, id_identityHashCode, args);
		}

		public static T GetObject<T> (IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
			=> (T) GetObject (handle, transfer, typeof (T));

		public static T GetObject<T> (IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
			=> GetObject<T> (handle, transfer);

		// The peer already bound to that Java object, else a new one of type (for an interface, the
		// invoker class that its Register attribute names) made through its (IntPtr, JniHandleOwnership) constructor.
		public static IJavaObject GetObject (IntPtr handle, JniHandleOwnership transfer, Type type)
		{
			if (handle == IntPtr.Zero)
				return null;
			lock (peers) {
				if (peers.TryGetValue (IdentityHash (handle), out var list))
					foreach (var weak in list)
						if (weak.TryGetTarget (out var peer) && type.IsInstanceOfType (peer) && JNIEnv.IsSameObject (peer.Handle, handle)) {
							JNIEnv.Release (handle, transfer);
							return peer;
						}
				Type peerType = type.IsInterface ? type.Assembly.GetType (type.GetCustomAttribute<RegisterAttribute> ().Connector, true) : type;
				return (IJavaObject) Activator.CreateInstance (peerType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
						null, new object [] { handle, transfer }, null);
			}
		}

		// The Java class of the nearest type that carries [Register].
		internal static string JavaName (Type type) => type.GetCustomAttribute<RegisterAttribute> (true).Name;

		internal static object FromJava (IntPtr value, Type type)
			=> type == typeof (string) ? JNIEnv.GetString (value, JniHandleOwnership.DoNotTransfer)
				: type.IsArray ? JNIEnv.GetArray (value, JniHandleOwnership.DoNotTransfer, type.GetElementType ())
				: GetObject (value, JniHandleOwnership.DoNotTransfer, type);

		// A new local reference to the Java form of value.
		internal static unsafe IntPtr ToJava (object value)
		{
			switch (value) {
			case string s:
				return JNIEnv.NewString (s);
			case Array a:
				return JNIEnv.NewArray (a);
			case bool b:
				if (id_valueOf == IntPtr.Zero)
					id_valueOf = JNIEnv.GetStaticMethodID (JNIEnv.FindClass ("java/lang/Boolean", ref boolean_class), "valueOf", "(Z)Ljava/lang/Boolean;");
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (b ? 1L : 0L);
				return JNIEnv.CallStaticObjectMethod (boolean_class, id_valueOf, args);
			default:
				return JNIEnv.ToLocalJniHandle (value as IJavaObject);
			}
		}

		// ManagedProxy.call: runs the method of peer's Java interfaces whose [Register] name is method.
		[UnmanagedCallersOnly]
		static unsafe IntPtr Invoke (IntPtr jnienv, IntPtr jclass, long peer, IntPtr method, IntPtr args)
		{
			try {
				object target = GCHandle.FromIntPtr ((IntPtr) peer).Target;
				string name = JNIEnv.GetString (method, JniHandleOwnership.DoNotTransfer);
				int count = JNIEnv.GetArrayLength (args);
				MethodInfo m = target.GetType ().GetInterfaces ().SelectMany (i => i.GetMethods ())
					.First (i => i.GetCustomAttribute<RegisterAttribute> ()?.Name == name && i.GetParameters ().Length == count);
				ParameterInfo[] parameters = m.GetParameters ();
				object[] values = new object [count];
				for (int i = 0; i < count; i++) {
					IntPtr item = JNIEnv.GetObjectArrayElement (args, i);
					values [i] = FromJava (item, parameters [i].ParameterType);
					JNIEnv.DeleteLocalRef (item);
				}
				return ToJava (m.Invoke (target, values));
			} catch (Exception e) {
				JNIEnv.ThrowNew ("java/lang/RuntimeException", (e is TargetInvocationException t ? t.InnerException : e).ToString ());
				return IntPtr.Zero;
			}
		}

		public override string ToString () => JavaToString (Handle);

		internal static unsafe string JavaToString (IntPtr handle)
		{
			if (id_toString == IntPtr.Zero)
				id_toString = JNIEnv.GetMethodID (class_ref, "toString", "()Ljava/lang/String;");
			return JNIEnv.GetString (JNIEnv.CallObjectMethod (handle, id_toString), JniHandleOwnership.TransferLocalRef);
		}

		public static explicit operator string (Object value) => value == null ? null : JNIEnv.GetString (value.Handle, JniHandleOwnership.DoNotTransfer);
		public static explicit operator byte[] (Object value) => value == null ? null : (byte[]) JNIEnv.GetArray (value.Handle, JniHandleOwnership.DoNotTransfer, typeof (byte));
	}

	/// <summary>
	/// Only the handle constructor is present in this stub. Mono.Android's Java.Lang.Enum also
	/// binds members such as Name() and Ordinal().
	/// </summary>
	[Register ("java/lang/Enum", DoNotGenerateAcw=true)]
	public abstract class Enum : Object
	{
		protected Enum (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}

	[Register ("java/lang/Runnable")]
	public interface IRunnable : IJavaObject
	{
		[Register ("run", "()V", "")]
		void Run ();
	}
}

namespace Java.Net
{
	/// <summary>
	/// Only the URI(string) constructor is bound in this stub. Mono.Android's Java.Net.URI also has
	/// further constructors and accessors such as Host and Port.
	/// </summary>
	[Register ("java/net/URI", DoNotGenerateAcw=true)]
	public sealed class URI : Java.Lang.Object
	{
		static new IntPtr java_class_handle;
		static IntPtr id_ctor;

		public unsafe URI (string str)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			IntPtr class_ref = JNIEnv.FindClass ("java/net/URI", ref java_class_handle);
			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "(Ljava/lang/String;)V");
			IntPtr native_str = JNIEnv.NewString (str);
			try {
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (native_str);
				SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor, args), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_str);
			}
		}
	}
}

namespace Java.Security
{
	/// <summary>
	/// This stub has no public constructor or methods. Mono.Android's SecureRandom can be created
	/// with new and binds the methods of java.security.SecureRandom.
	/// </summary>
	[Register ("java/security/SecureRandom", DoNotGenerateAcw=true)]
	public class SecureRandom : Java.Lang.Object
	{
		protected SecureRandom (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}

namespace Java.Security.Cert
{
	[Register ("java/security/cert/X509Certificate", DoNotGenerateAcw=true)]
	public class X509Certificate : Java.Lang.Object
	{
		protected X509Certificate (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}

namespace Javax.Net.Ssl
{
	using Java.Security.Cert;

	[Register ("javax/net/ssl/HostnameVerifier")]
	public interface IHostnameVerifier : IJavaObject
	{
		[Register ("verify", "(Ljava/lang/String;Ljavax/net/ssl/SSLSession;)Z", "")]
		bool Verify (string hostname, ISSLSession session);
	}

	[Register ("javax/net/ssl/SSLSession", "", "Javax.Net.Ssl.ISSLSessionInvoker")]
	public interface ISSLSession : IJavaObject
	{
	}

	sealed class ISSLSessionInvoker : Java.Lang.Object, ISSLSession
	{
		public ISSLSessionInvoker (IntPtr handle, JniHandleOwnership transfer)
			: base (handle, transfer)
		{
		}
	}

	[Register ("javax/net/ssl/KeyManager")]
	public interface IKeyManager : IJavaObject
	{
	}

	[Register ("javax/net/ssl/TrustManager")]
	public interface ITrustManager : IJavaObject
	{
	}

	[Register ("javax/net/ssl/X509TrustManager")]
	public interface IX509TrustManager : ITrustManager
	{
		[Register ("checkClientTrusted", "([Ljava/security/cert/X509Certificate;Ljava/lang/String;)V", "")]
		void CheckClientTrusted (X509Certificate[] chain, string authType);

		[Register ("checkServerTrusted", "([Ljava/security/cert/X509Certificate;Ljava/lang/String;)V", "")]
		void CheckServerTrusted (X509Certificate[] chain, string authType);

		[Register ("getAcceptedIssuers", "()[Ljava/security/cert/X509Certificate;", "")]
		X509Certificate[] GetAcceptedIssuers ();
	}

	/// <summary>
	/// Only GetInstance and Init are bound in this stub. Mono.Android's SSLContext also offers
	/// SocketFactory and the other members of javax.net.ssl.SSLContext.
	/// </summary>
	[Register ("javax/net/ssl/SSLContext", DoNotGenerateAcw=true)]
	public class SSLContext : Java.Lang.Object
	{
		static new IntPtr java_class_handle;
		static IntPtr id_getInstance, id_init;
		static new IntPtr class_ref => JNIEnv.FindClass ("javax/net/ssl/SSLContext", ref java_class_handle);

		protected SSLContext (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public static unsafe SSLContext GetInstance (string protocol)
		{
			if (id_getInstance == IntPtr.Zero)
				id_getInstance = JNIEnv.GetStaticMethodID (class_ref, "getInstance", "(Ljava/lang/String;)Ljavax/net/ssl/SSLContext;");
			IntPtr native_protocol = JNIEnv.NewString (protocol);
			try {
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (native_protocol);
				return GetObject<SSLContext> (JNIEnv.CallStaticObjectMethod (class_ref, id_getInstance, args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_protocol);
			}
		}

		public unsafe void Init (IKeyManager[] km, ITrustManager[] tm, Java.Security.SecureRandom random)
		{
			if (id_init == IntPtr.Zero)
				id_init = JNIEnv.GetMethodID (class_ref, "init", "([Ljavax/net/ssl/KeyManager;[Ljavax/net/ssl/TrustManager;Ljava/security/SecureRandom;)V");
			IntPtr native_km = JNIEnv.NewArray (km);
			IntPtr native_tm = JNIEnv.NewArray (tm);
			try {
				JValue* args = stackalloc JValue [3];
				args [0] = new JValue (native_km);
				args [1] = new JValue (native_tm);
				args [2] = new JValue (random);
				JNIEnv.CallVoidMethod (Handle, id_init, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_km);
				JNIEnv.DeleteLocalRef (native_tm);
			}
		}
	}
}
