/*
 * Wraps the Java engine.io client Socket class so managed Android code can use it, forwarding each
 * constructor, method and field access through JNI calls on the Java object held in Handle. Class
 * references, method IDs, field IDs and callback delegates are each looked up on first use and
 * cached in static fields, so all instances share them. Every virtual method has two paths: a
 * managed call reaches Java through the cached method ID, and a Java call on a managed subclass
 * comes back in through the matching n_ handler, which finds the managed peer and runs its
 * override. The nested Options class exposes five Java fields as properties, and SocketReadyState
 * exposes the four Java enum constants.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Java.Net;
using Javax.Net.Ssl;

namespace EngineIO.Client
{
	/// <summary>
	/// Maps this managed type onto the existing Java class of the same path; DoNotGenerateAcw means
	/// no Java callable wrapper is produced for this type itself, because the Java class already
	/// exists and is only being bound.
	/// </summary>
	[Register ("io/socket/engineio/client/Socket", DoNotGenerateAcw=true)]
	public class Socket : Emitter {
		/// <summary>
		/// Cached JNI class reference, filled in by FindClass on first access; declared new so
		/// Socket keeps its own cache instead of sharing the one Emitter declares.
		/// </summary>
		internal static new IntPtr java_class_handle;
		/// <summary>
		/// Every JNI lookup in Socket starts here. FindClass resolves the class on the first call,
		/// stores it through the ref argument into java_class_handle, and returns the cached value
		/// on later calls.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/socket/engineio/client/Socket", ref java_class_handle);
			}
		}

		/// <summary>
		/// Class used for nonvirtual calls whenever the runtime type is a managed subclass, so Java
		/// runs this class's own implementation and not the subclass override.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Compared against GetType() in every instance method to choose between a virtual JNI call
		/// and a nonvirtual one.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (Socket); }
		}

		/// <summary>
		/// Wraps a Java object that already exists; transfer says whether the wrapper takes over
		/// the given reference or leaves it to the caller.
		/// </summary>
		protected Socket (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Constructor method ID, zero until the first direct construction of a plain Socket looks
		/// it up.
		/// </summary>
		static IntPtr id_ctor_Lio_socket_engineio_client_Socket_Options_;
		[Register (".ctor", "(Lio/socket/engineio/client/Socket$Options;)V", "")]
		public unsafe Socket (EngineIO.Client.Socket.Options opts)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Handle is already set when the Java side created the object first and the runtime is
			// building its managed peer; making a second Java object here would detach the wrapper
			// from the original.
			if (Handle != IntPtr.Zero)
				return;

			// The argument array lives on this stack frame, which is enough because the JNI calls
			// below are synchronous and do not keep it.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (opts);
			// For a managed subclass the Java object must be an instance of the subclass's own
			// Java peer class, so creation goes by runtime type and signature, not by this class's
			// cached constructor ID.
			if (GetType () != typeof (Socket)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Lio/socket/engineio/client/Socket$Options;)V", __args),
						JniHandleOwnership.TransferLocalRef);
				// Creation is split in two so that SetHandle binds the managed object to the new
				// Java reference before the Java constructor body runs.
				JNIEnv.FinishCreateInstance (Handle, "(Lio/socket/engineio/client/Socket$Options;)V", __args);
				return;
			}

			// Concurrent first calls may each look the ID up; each stores the same valid ID, so
			// the later write does no harm.
			if (id_ctor_Lio_socket_engineio_client_Socket_Options_ == IntPtr.Zero)
				id_ctor_Lio_socket_engineio_client_Socket_Options_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lio/socket/engineio/client/Socket$Options;)V");
			// TransferLocalRef lets the wrapper take over the local reference returned by
			// StartCreateInstance, so nothing else may delete it.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Lio_socket_engineio_client_Socket_Options_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lio_socket_engineio_client_Socket_Options_, __args);
		}

		/// <summary>
		/// Cached method ID for the constructor taking a java.net.URI.
		/// </summary>
		static IntPtr id_ctor_Ljava_net_URI_;
		[Register (".ctor", "(Ljava/net/URI;)V", "")]
		public unsafe Socket (URI uri)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same early return as the Options constructor when the Java object already exists.
			if (Handle != IntPtr.Zero)
				return;

			JValue* __args = stackalloc JValue [1];
			// The URI is already a Java object, so its handle is passed straight through with no
			// conversion or cleanup.
			__args [0] = new JValue (uri);
			// Subclass path: the Java peer of the runtime type is built with the URI signature.
			if (GetType () != typeof (Socket)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Ljava/net/URI;)V", __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Ljava/net/URI;)V", __args);
				return;
			}

			// Looked up only for a plain Socket, since the subclass path above never uses this ID.
			if (id_ctor_Ljava_net_URI_ == IntPtr.Zero)
				id_ctor_Ljava_net_URI_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Ljava/net/URI;)V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Ljava_net_URI_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Ljava_net_URI_, __args);
		}

		/// <summary>
		/// Cached method ID for the constructor taking a URI string and an Options object.
		/// </summary>
		static IntPtr id_ctor_Ljava_lang_String_Lio_socket_engineio_client_Socket_Options_;
		[Register (".ctor", "(Ljava/lang/String;Lio/socket/engineio/client/Socket$Options;)V", "")]
		public unsafe Socket (string uri, EngineIO.Client.Socket.Options opts)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// The managed string is copied into a new Java string whose local reference this
			// method owns; the finally block below releases it on every path, including the early
			// return for subclasses and any exception.
			IntPtr native_uri = JNIEnv.NewString (uri);
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (native_uri);
				__args [1] = new JValue (opts);
				// Both creation paths are inside the try so the string reference is freed however
				// construction ends.
				if (GetType () != typeof (Socket)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(Ljava/lang/String;Lio/socket/engineio/client/Socket$Options;)V", __args),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "(Ljava/lang/String;Lio/socket/engineio/client/Socket$Options;)V", __args);
					return;
				}

				if (id_ctor_Ljava_lang_String_Lio_socket_engineio_client_Socket_Options_ == IntPtr.Zero)
					id_ctor_Ljava_lang_String_Lio_socket_engineio_client_Socket_Options_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Ljava/lang/String;Lio/socket/engineio/client/Socket$Options;)V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_Ljava_lang_String_Lio_socket_engineio_client_Socket_Options_, __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Ljava_lang_String_Lio_socket_engineio_client_Socket_Options_, __args);
			} finally {
				// Deleting the local reference is enough: the Java constructor keeps its own
				// reference if it stores the string.
				JNIEnv.DeleteLocalRef (native_uri);
			}
		}

		/// <summary>
		/// Cached method ID for the constructor taking a URI object and an Options object.
		/// </summary>
		static IntPtr id_ctor_Ljava_net_URI_Lio_socket_engineio_client_Socket_Options_;
		[Register (".ctor", "(Ljava/net/URI;Lio/socket/engineio/client/Socket$Options;)V", "")]
		public unsafe Socket (URI uri, EngineIO.Client.Socket.Options opts)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// Two slots, in the order the JNI signature lists them: URI first, then Options.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (uri);
			__args [1] = new JValue (opts);
			if (GetType () != typeof (Socket)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Ljava/net/URI;Lio/socket/engineio/client/Socket$Options;)V", __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Ljava/net/URI;Lio/socket/engineio/client/Socket$Options;)V", __args);
				return;
			}

			if (id_ctor_Ljava_net_URI_Lio_socket_engineio_client_Socket_Options_ == IntPtr.Zero)
				id_ctor_Ljava_net_URI_Lio_socket_engineio_client_Socket_Options_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Ljava/net/URI;Lio/socket/engineio/client/Socket$Options;)V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Ljava_net_URI_Lio_socket_engineio_client_Socket_Options_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Ljava_net_URI_Lio_socket_engineio_client_Socket_Options_, __args);
		}

		/// <summary>
		/// Cached method ID for the parameterless Java constructor.
		/// </summary>
		static IntPtr id_ctor;
		[Register (".ctor", "()V", "")]
		public Socket ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// No arguments are needed here, so neither creation path allocates a JValue array.
			if (GetType () != typeof (Socket)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "()V"),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "()V");
				return;
			}

			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
		}

		/// <summary>
		/// Cached method ID for the constructor taking only a URI string.
		/// </summary>
		static IntPtr id_ctor_Ljava_lang_String_;
		[Register (".ctor", "(Ljava/lang/String;)V", "")]
		public unsafe Socket (string uri)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// Same ownership rule as the two-argument string constructor: the Java string is
			// released in finally after construction.
			IntPtr native_uri = JNIEnv.NewString (uri);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_uri);
				if (GetType () != typeof (Socket)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(Ljava/lang/String;)V", __args),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "(Ljava/lang/String;)V", __args);
					return;
				}

				if (id_ctor_Ljava_lang_String_ == IntPtr.Zero)
					id_ctor_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Ljava/lang/String;)V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_Ljava_lang_String_, __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Ljava_lang_String_, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_uri);
			}
		}

		/// <summary>
		/// Delegate for Java-to-managed calls of close, built once and reused so every registration
		/// hands Java the same callback.
		/// </summary>
		static Delegate cb_close;
#pragma warning disable 0169
		static Delegate GetCloseHandler ()
		{
			if (cb_close == null)
				cb_close = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Close);
			return cb_close;
		}

		/// <summary>
		/// Runs when Java calls close on an object whose class is a managed subclass. DoNotTransfer
		/// leaves native__this owned by the Java caller, and ToLocalJniHandle gives Java a fresh
		/// local reference to the returned wrapper's object.
		/// </summary>
		static IntPtr n_Close (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.ToLocalJniHandle (Java.Lang.Object.GetObject<EngineIO.Client.Socket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Close ());
		}
#pragma warning restore 0169

		static IntPtr id_close;
		/// <summary>
		/// The third argument names the connector method that supplies the callback delegate for
		/// overrides.
		/// </summary>
		[Register ("close", "()Lio/socket/engineio/client/Socket;", "GetCloseHandler")]
		public virtual unsafe EngineIO.Client.Socket Close ()
		{
			// Looked up once and reused for every plain Socket instance.
			if (id_close == IntPtr.Zero)
				id_close = JNIEnv.GetMethodID (class_ref, "close", "()Lio/socket/engineio/client/Socket;");
			// Example: a subclass MySocket overrides Close and calls base.Close(). A virtual JNI
			// call would dispatch back into n_Close and then into MySocket.Close, looping forever;
			// the nonvirtual call on ThresholdClass runs the Java close itself. The nonvirtual
			// branch looks the method ID up on every call rather than caching it.
			if (GetType () == ThresholdType)
				return Java.Lang.Object.GetObject<EngineIO.Client.Socket> (JNIEnv.CallObjectMethod (Handle, id_close), JniHandleOwnership.TransferLocalRef);
			else
				return Java.Lang.Object.GetObject<EngineIO.Client.Socket> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "close", "()Lio/socket/engineio/client/Socket;")), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate for Java-to-managed calls of id, created on first request.
		/// </summary>
		static Delegate cb_id;
#pragma warning disable 0169
		static Delegate GetIdHandler ()
		{
			if (cb_id == null)
				cb_id = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Id);
			return cb_id;
		}

		/// <summary>
		/// NewString turns the managed result into a Java string local reference that is handed
		/// back to the Java caller.
		/// </summary>
		static IntPtr n_Id (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.NewString (Java.Lang.Object.GetObject<EngineIO.Client.Socket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Id ());
		}
#pragma warning restore 0169

		static IntPtr id_id;
		[Register ("id", "()Ljava/lang/String;", "GetIdHandler")]
		public virtual unsafe string Id ()
		{
			if (id_id == IntPtr.Zero)
				id_id = JNIEnv.GetMethodID (class_ref, "id", "()Ljava/lang/String;");
			// GetString converts the Java string into a managed string and, through
			// TransferLocalRef, releases the local reference that the call returned.
			if (GetType () == ThresholdType)
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_id), JniHandleOwnership.TransferLocalRef);
			else
				return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "id", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate for Java-to-managed calls of open, created on first request.
		/// </summary>
		static Delegate cb_open;
#pragma warning disable 0169
		static Delegate GetOpenHandler ()
		{
			if (cb_open == null)
				cb_open = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Open);
			return cb_open;
		}

		/// <summary>
		/// Same shape as n_Close: find the managed peer, run its Open, return a new local reference
		/// to the resulting object.
		/// </summary>
		static IntPtr n_Open (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.ToLocalJniHandle (Java.Lang.Object.GetObject<EngineIO.Client.Socket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Open ());
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for open; like close, it returns a Socket, so calls can be chained.
		/// </summary>
		static IntPtr id_open;
		[Register ("open", "()Lio/socket/engineio/client/Socket;", "GetOpenHandler")]
		public virtual unsafe EngineIO.Client.Socket Open ()
		{
			if (id_open == IntPtr.Zero)
				id_open = JNIEnv.GetMethodID (class_ref, "open", "()Lio/socket/engineio/client/Socket;");
			// The returned local reference is handed to GetObject, which takes ownership and gives
			// back a managed Socket wrapper for it.
			if (GetType () == ThresholdType)
				return Java.Lang.Object.GetObject<EngineIO.Client.Socket> (JNIEnv.CallObjectMethod (Handle, id_open), JniHandleOwnership.TransferLocalRef);
			else
				return Java.Lang.Object.GetObject<EngineIO.Client.Socket> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "open", "()Lio/socket/engineio/client/Socket;")), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate for Java-to-managed calls of send with a byte array.
		/// </summary>
		static Delegate cb_send_arrayB;
#pragma warning disable 0169
		static Delegate GetSend_arrayBHandler ()
		{
			if (cb_send_arrayB == null)
				cb_send_arrayB = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Send_arrayB);
			return cb_send_arrayB;
		}

		/// <summary>
		/// The Java array is copied into a new managed array before the override runs; afterwards
		/// the managed contents are copied back so that any change the override made to msg shows
		/// up in the Java caller's array.
		/// </summary>
		static void n_Send_arrayB (IntPtr jnienv, IntPtr native__this, IntPtr native__msg)
		{
			EngineIO.Client.Socket __this = global::Java.Lang.Object.GetObject<EngineIO.Client.Socket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			byte[] msg = (byte[]) JNIEnv.GetArray (native__msg, JniHandleOwnership.DoNotTransfer, typeof (byte));
			__this.Send (msg);
			// A null Java array yields a null managed array, so there is nothing to copy back.
			if (msg != null)
				JNIEnv.CopyArray (msg, native__msg);
		}
#pragma warning restore 0169

		static IntPtr id_send_arrayB;
		[Register ("send", "([B)V", "GetSend_arrayBHandler")]
		public virtual unsafe void Send (byte[] msg)
		{
			// Cached method ID for send with a byte array.
			if (id_send_arrayB == IntPtr.Zero)
				id_send_arrayB = JNIEnv.GetMethodID (class_ref, "send", "([B)V");
			// NewArray copies the managed bytes into a new Java array, so Java works on a copy,
			// not on msg itself.
			IntPtr native_msg = JNIEnv.NewArray (msg);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_msg);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_send_arrayB, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "send", "([B)V"), __args);
			} finally {
				// Copying back keeps msg in step with anything the Java code wrote into its array;
				// this and the reference cleanup run only when msg is non-null.
				if (msg != null) {
					JNIEnv.CopyArray (native_msg, msg);
					JNIEnv.DeleteLocalRef (native_msg);
				}
			}
		}

		/// <summary>
		/// Delegate for Java-to-managed calls of send with a byte array and a Runnable.
		/// </summary>
		static Delegate cb_send_arrayBLjava_lang_Runnable_;
#pragma warning disable 0169
		static Delegate GetSend_arrayBLjava_lang_Runnable_Handler ()
		{
			if (cb_send_arrayBLjava_lang_Runnable_ == null)
				cb_send_arrayBLjava_lang_Runnable_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_Send_arrayBLjava_lang_Runnable_);
			return cb_send_arrayBLjava_lang_Runnable_;
		}

		/// <summary>
		/// Like n_Send_arrayB, plus the Runnable is wrapped with DoNotTransfer because the Java
		/// caller still owns that reference.
		/// </summary>
		static void n_Send_arrayBLjava_lang_Runnable_ (IntPtr jnienv, IntPtr native__this, IntPtr native__msg, IntPtr native__fn)
		{
			EngineIO.Client.Socket __this = global::Java.Lang.Object.GetObject<EngineIO.Client.Socket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			byte[] msg = (byte[]) JNIEnv.GetArray (native__msg, JniHandleOwnership.DoNotTransfer, typeof (byte));
			// GetObject gives a managed IRunnable view of the Java Runnable so the override can
			// take it as a normal parameter.
			global::Java.Lang.IRunnable fn = global::Java.Lang.Object.GetObject<global::Java.Lang.IRunnable> (native__fn, JniHandleOwnership.DoNotTransfer);
			__this.Send (msg, fn);
			if (msg != null)
				JNIEnv.CopyArray (msg, native__msg);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for send with a byte array and a Runnable.
		/// </summary>
		static IntPtr id_send_arrayBLjava_lang_Runnable_;
		[Register ("send", "([BLjava/lang/Runnable;)V", "GetSend_arrayBLjava_lang_Runnable_Handler")]
		public virtual unsafe void Send (byte[] msg, global::Java.Lang.IRunnable fn)
		{
			if (id_send_arrayBLjava_lang_Runnable_ == IntPtr.Zero)
				id_send_arrayBLjava_lang_Runnable_ = JNIEnv.GetMethodID (class_ref, "send", "([BLjava/lang/Runnable;)V");
			IntPtr native_msg = JNIEnv.NewArray (msg);
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (native_msg);
				// fn is already a Java-backed object, so its handle is passed as is; only the byte
				// array needed converting.
				__args [1] = new JValue (fn);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_send_arrayBLjava_lang_Runnable_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "send", "([BLjava/lang/Runnable;)V"), __args);
			} finally {
				// Same copy-back and release as the one-argument byte array overload.
				if (msg != null) {
					JNIEnv.CopyArray (native_msg, msg);
					JNIEnv.DeleteLocalRef (native_msg);
				}
			}
		}

		/// <summary>
		/// Delegate for Java-to-managed calls of send with a String.
		/// </summary>
		static Delegate cb_send_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSend_Ljava_lang_String_Handler ()
		{
			if (cb_send_Ljava_lang_String_ == null)
				cb_send_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Send_Ljava_lang_String_);
			return cb_send_Ljava_lang_String_;
		}

		/// <summary>
		/// Strings are immutable on both sides, so unlike the byte array handlers there is nothing
		/// to copy back after the override runs.
		/// </summary>
		static void n_Send_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native__msg)
		{
			EngineIO.Client.Socket __this = global::Java.Lang.Object.GetObject<EngineIO.Client.Socket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string msg = JNIEnv.GetString (native__msg, JniHandleOwnership.DoNotTransfer);
			__this.Send (msg);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for send with a String.
		/// </summary>
		static IntPtr id_send_Ljava_lang_String_;
		[Register ("send", "(Ljava/lang/String;)V", "GetSend_Ljava_lang_String_Handler")]
		public virtual unsafe void Send (string msg)
		{
			if (id_send_Ljava_lang_String_ == IntPtr.Zero)
				id_send_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "send", "(Ljava/lang/String;)V");
			// The Java string copy is owned here and deleted in finally, whatever the call does.
			IntPtr native_msg = JNIEnv.NewString (msg);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_msg);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_send_Ljava_lang_String_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "send", "(Ljava/lang/String;)V"), __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_msg);
			}
		}

		/// <summary>
		/// Delegate for Java-to-managed calls of send with a String and a Runnable.
		/// </summary>
		static Delegate cb_send_Ljava_lang_String_Ljava_lang_Runnable_;
#pragma warning disable 0169
		static Delegate GetSend_Ljava_lang_String_Ljava_lang_Runnable_Handler ()
		{
			if (cb_send_Ljava_lang_String_Ljava_lang_Runnable_ == null)
				cb_send_Ljava_lang_String_Ljava_lang_Runnable_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_Send_Ljava_lang_String_Ljava_lang_Runnable_);
			return cb_send_Ljava_lang_String_Ljava_lang_Runnable_;
		}

		/// <summary>
		/// Converts both arguments without taking ownership of either, then runs the managed
		/// override.
		/// </summary>
		static void n_Send_Ljava_lang_String_Ljava_lang_Runnable_ (IntPtr jnienv, IntPtr native__this, IntPtr native__msg, IntPtr native__fn)
		{
			EngineIO.Client.Socket __this = global::Java.Lang.Object.GetObject<EngineIO.Client.Socket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string msg = JNIEnv.GetString (native__msg, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.IRunnable fn = global::Java.Lang.Object.GetObject<global::Java.Lang.IRunnable> (native__fn, JniHandleOwnership.DoNotTransfer);
			__this.Send (msg, fn);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for send with a String and a Runnable.
		/// </summary>
		static IntPtr id_send_Ljava_lang_String_Ljava_lang_Runnable_;
		[Register ("send", "(Ljava/lang/String;Ljava/lang/Runnable;)V", "GetSend_Ljava_lang_String_Ljava_lang_Runnable_Handler")]
		public virtual unsafe void Send (string msg, global::Java.Lang.IRunnable fn)
		{
			if (id_send_Ljava_lang_String_Ljava_lang_Runnable_ == IntPtr.Zero)
				id_send_Ljava_lang_String_Ljava_lang_Runnable_ = JNIEnv.GetMethodID (class_ref, "send", "(Ljava/lang/String;Ljava/lang/Runnable;)V");
			// Only the string needs a new local reference; the Runnable's existing handle goes
			// into the second argument slot.
			IntPtr native_msg = JNIEnv.NewString (msg);
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (native_msg);
				__args [1] = new JValue (fn);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_send_Ljava_lang_String_Ljava_lang_Runnable_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "send", "(Ljava/lang/String;Ljava/lang/Runnable;)V"), __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_msg);
			}
		}

		/// <summary>
		/// Cached static method ID; static methods have no managed override, so there is no
		/// connector and no handler delegate.
		/// </summary>
		static IntPtr id_setDefaultHostnameVerifier_Ljavax_net_ssl_HostnameVerifier_;
		[Register ("setDefaultHostnameVerifier", "(Ljavax/net/ssl/HostnameVerifier;)V", "")]
		public static unsafe void SetDefaultHostnameVerifier (global::Javax.Net.Ssl.IHostnameVerifier hostnameVerifier)
		{
			if (id_setDefaultHostnameVerifier_Ljavax_net_ssl_HostnameVerifier_ == IntPtr.Zero)
				id_setDefaultHostnameVerifier_Ljavax_net_ssl_HostnameVerifier_ = JNIEnv.GetStaticMethodID (class_ref, "setDefaultHostnameVerifier", "(Ljavax/net/ssl/HostnameVerifier;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (hostnameVerifier);
			// No virtual or nonvirtual choice is needed here, since a static method is always
			// called on class_ref.
			JNIEnv.CallStaticVoidMethod (class_ref, id_setDefaultHostnameVerifier_Ljavax_net_ssl_HostnameVerifier_, __args);
		}

		/// <summary>
		/// Cached static method ID for setting the class-level SSLContext.
		/// </summary>
		static IntPtr id_setDefaultSSLContext_Ljavax_net_ssl_SSLContext_;
		[Register ("setDefaultSSLContext", "(Ljavax/net/ssl/SSLContext;)V", "")]
		public static unsafe void SetDefaultSSLContext (global::Javax.Net.Ssl.SSLContext sslContext)
		{
			if (id_setDefaultSSLContext_Ljavax_net_ssl_SSLContext_ == IntPtr.Zero)
				id_setDefaultSSLContext_Ljavax_net_ssl_SSLContext_ = JNIEnv.GetStaticMethodID (class_ref, "setDefaultSSLContext", "(Ljavax/net/ssl/SSLContext;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (sslContext);
			JNIEnv.CallStaticVoidMethod (class_ref, id_setDefaultSSLContext_Ljavax_net_ssl_SSLContext_, __args);
		}

		/// <summary>
		/// Delegate for Java-to-managed calls of write with a byte array.
		/// </summary>
		static Delegate cb_write_arrayB;
#pragma warning disable 0169
		static Delegate GetWrite_arrayBHandler ()
		{
			if (cb_write_arrayB == null)
				cb_write_arrayB = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Write_arrayB);
			return cb_write_arrayB;
		}

		/// <summary>
		/// Same array round trip as n_Send_arrayB, but dispatching to the managed Write override.
		/// </summary>
		static void n_Write_arrayB (IntPtr jnienv, IntPtr native__this, IntPtr native__msg)
		{
			EngineIO.Client.Socket __this = global::Java.Lang.Object.GetObject<EngineIO.Client.Socket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			byte[] msg = (byte[]) JNIEnv.GetArray (native__msg, JniHandleOwnership.DoNotTransfer, typeof (byte));
			__this.Write (msg);
			if (msg != null)
				JNIEnv.CopyArray (msg, native__msg);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for write with a byte array.
		/// </summary>
		static IntPtr id_write_arrayB;
		[Register ("write", "([B)V", "GetWrite_arrayBHandler")]
		public virtual unsafe void Write (byte[] msg)
		{
			if (id_write_arrayB == IntPtr.Zero)
				id_write_arrayB = JNIEnv.GetMethodID (class_ref, "write", "([B)V");
			// Java receives a copy of msg; the finally block copies its contents back once the
			// call returns.
			IntPtr native_msg = JNIEnv.NewArray (msg);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_msg);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_write_arrayB, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "write", "([B)V"), __args);
			} finally {
				if (msg != null) {
					JNIEnv.CopyArray (native_msg, msg);
					JNIEnv.DeleteLocalRef (native_msg);
				}
			}
		}

		/// <summary>
		/// Delegate for Java-to-managed calls of write with a byte array and a Runnable.
		/// </summary>
		static Delegate cb_write_arrayBLjava_lang_Runnable_;
#pragma warning disable 0169
		static Delegate GetWrite_arrayBLjava_lang_Runnable_Handler ()
		{
			if (cb_write_arrayBLjava_lang_Runnable_ == null)
				cb_write_arrayBLjava_lang_Runnable_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_Write_arrayBLjava_lang_Runnable_);
			return cb_write_arrayBLjava_lang_Runnable_;
		}

		/// <summary>
		/// Array copied in, override run with a wrapped Runnable, array copied back out, as in the
		/// Send counterpart.
		/// </summary>
		static void n_Write_arrayBLjava_lang_Runnable_ (IntPtr jnienv, IntPtr native__this, IntPtr native__msg, IntPtr native__fn)
		{
			EngineIO.Client.Socket __this = global::Java.Lang.Object.GetObject<EngineIO.Client.Socket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			byte[] msg = (byte[]) JNIEnv.GetArray (native__msg, JniHandleOwnership.DoNotTransfer, typeof (byte));
			global::Java.Lang.IRunnable fn = global::Java.Lang.Object.GetObject<global::Java.Lang.IRunnable> (native__fn, JniHandleOwnership.DoNotTransfer);
			__this.Write (msg, fn);
			if (msg != null)
				JNIEnv.CopyArray (msg, native__msg);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for write with a byte array and a Runnable.
		/// </summary>
		static IntPtr id_write_arrayBLjava_lang_Runnable_;
		[Register ("write", "([BLjava/lang/Runnable;)V", "GetWrite_arrayBLjava_lang_Runnable_Handler")]
		public virtual unsafe void Write (byte[] msg, global::Java.Lang.IRunnable fn)
		{
			if (id_write_arrayBLjava_lang_Runnable_ == IntPtr.Zero)
				id_write_arrayBLjava_lang_Runnable_ = JNIEnv.GetMethodID (class_ref, "write", "([BLjava/lang/Runnable;)V");
			IntPtr native_msg = JNIEnv.NewArray (msg);
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (native_msg);
				__args [1] = new JValue (fn);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_write_arrayBLjava_lang_Runnable_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "write", "([BLjava/lang/Runnable;)V"), __args);
			} finally {
				// Skipped for a null msg, as in every byte array overload.
				if (msg != null) {
					JNIEnv.CopyArray (native_msg, msg);
					JNIEnv.DeleteLocalRef (native_msg);
				}
			}
		}

		/// <summary>
		/// Delegate for Java-to-managed calls of write with a String.
		/// </summary>
		static Delegate cb_write_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetWrite_Ljava_lang_String_Handler ()
		{
			if (cb_write_Ljava_lang_String_ == null)
				cb_write_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Write_Ljava_lang_String_);
			return cb_write_Ljava_lang_String_;
		}

		/// <summary>
		/// Converts the Java string to a managed string without taking over the caller's reference.
		/// </summary>
		static void n_Write_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native__msg)
		{
			EngineIO.Client.Socket __this = global::Java.Lang.Object.GetObject<EngineIO.Client.Socket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string msg = JNIEnv.GetString (native__msg, JniHandleOwnership.DoNotTransfer);
			__this.Write (msg);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for write with a String.
		/// </summary>
		static IntPtr id_write_Ljava_lang_String_;
		[Register ("write", "(Ljava/lang/String;)V", "GetWrite_Ljava_lang_String_Handler")]
		public virtual unsafe void Write (string msg)
		{
			if (id_write_Ljava_lang_String_ == IntPtr.Zero)
				id_write_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "write", "(Ljava/lang/String;)V");
			// The temporary Java string is freed in finally even if the Java method throws.
			IntPtr native_msg = JNIEnv.NewString (msg);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_msg);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_write_Ljava_lang_String_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "write", "(Ljava/lang/String;)V"), __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_msg);
			}
		}

		/// <summary>
		/// Delegate for Java-to-managed calls of write with a String and a Runnable.
		/// </summary>
		static Delegate cb_write_Ljava_lang_String_Ljava_lang_Runnable_;
#pragma warning disable 0169
		static Delegate GetWrite_Ljava_lang_String_Ljava_lang_Runnable_Handler ()
		{
			if (cb_write_Ljava_lang_String_Ljava_lang_Runnable_ == null)
				cb_write_Ljava_lang_String_Ljava_lang_Runnable_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_Write_Ljava_lang_String_Ljava_lang_Runnable_);
			return cb_write_Ljava_lang_String_Ljava_lang_Runnable_;
		}

		/// <summary>
		/// Both parameters are wrapped without ownership before the managed Write override runs.
		/// </summary>
		static void n_Write_Ljava_lang_String_Ljava_lang_Runnable_ (IntPtr jnienv, IntPtr native__this, IntPtr native__msg, IntPtr native__fn)
		{
			EngineIO.Client.Socket __this = global::Java.Lang.Object.GetObject<EngineIO.Client.Socket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string msg = JNIEnv.GetString (native__msg, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.IRunnable fn = global::Java.Lang.Object.GetObject<global::Java.Lang.IRunnable> (native__fn, JniHandleOwnership.DoNotTransfer);
			__this.Write (msg, fn);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for write with a String and a Runnable.
		/// </summary>
		static IntPtr id_write_Ljava_lang_String_Ljava_lang_Runnable_;
		[Register ("write", "(Ljava/lang/String;Ljava/lang/Runnable;)V", "GetWrite_Ljava_lang_String_Ljava_lang_Runnable_Handler")]
		public virtual unsafe void Write (string msg, global::Java.Lang.IRunnable fn)
		{
			if (id_write_Ljava_lang_String_Ljava_lang_Runnable_ == IntPtr.Zero)
				id_write_Ljava_lang_String_Ljava_lang_Runnable_ = JNIEnv.GetMethodID (class_ref, "write", "(Ljava/lang/String;Ljava/lang/Runnable;)V");
			// Same conversion and cleanup as the one-argument string overload, with fn in the
			// second slot.
			IntPtr native_msg = JNIEnv.NewString (msg);
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (native_msg);
				__args [1] = new JValue (fn);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_write_Ljava_lang_String_Ljava_lang_Runnable_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "write", "(Ljava/lang/String;Ljava/lang/Runnable;)V"), __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_msg);
			}
		}

		/// <summary>
		/// Binds the nested Java class Socket$Options; it extends the Transport options binding, so
		/// the base properties live on the Java superclass.
		/// </summary>
		[Register ("io/socket/engineio/client/Socket$Options", DoNotGenerateAcw=true)]
		public class Options : Transport.Options {
			/// <summary>
			/// Cached field ID for the host field, shared by the getter and setter.
			/// </summary>
			static IntPtr host_jfieldId;

			[Register ("host")]
			public string Host {
				get {
					// Inside Options, class_ref means the nested class's own reference, not
					// Socket's, so the field is looked up on Socket$Options.
					if (host_jfieldId == IntPtr.Zero)
						host_jfieldId = JNIEnv.GetFieldID (class_ref, "host", "Ljava/lang/String;");
					// GetObjectField returns a local reference that GetString then takes over and
					// releases.
					IntPtr __ret = JNIEnv.GetObjectField (Handle, host_jfieldId);
					return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
				} set {
					if (host_jfieldId == IntPtr.Zero)
						host_jfieldId = JNIEnv.GetFieldID (class_ref, "host", "Ljava/lang/String;");
					// Java's SetField stores its own reference in the object field, so the
					// temporary local reference can be deleted right after.
					IntPtr native_value = JNIEnv.NewString (value);
					try {
						JNIEnv.SetField (Handle, host_jfieldId, native_value);
					} finally {
						JNIEnv.DeleteLocalRef (native_value);
					}
				}
			}

			/// <summary>
			/// Cached field ID for the query field.
			/// </summary>
			static IntPtr query_jfieldId;

			[Register ("query")]
			public string Query {
				get {
					if (query_jfieldId == IntPtr.Zero)
						query_jfieldId = JNIEnv.GetFieldID (class_ref, "query", "Ljava/lang/String;");
					// Reads the Java field on every access; nothing is cached on the managed side,
					// so a value set from Java is seen right away.
					IntPtr __ret = JNIEnv.GetObjectField (Handle, query_jfieldId);
					return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
				} set {
					if (query_jfieldId == IntPtr.Zero)
						query_jfieldId = JNIEnv.GetFieldID (class_ref, "query", "Ljava/lang/String;");
					IntPtr native_value = JNIEnv.NewString (value);
					try {
						JNIEnv.SetField (Handle, query_jfieldId, native_value);
					} finally {
						JNIEnv.DeleteLocalRef (native_value);
					}
				}
			}

			/// <summary>
			/// Cached field ID for the boolean field rememberUpgrade, whose JNI type code is Z.
			/// </summary>
			static IntPtr rememberUpgrade_jfieldId;

			[Register ("rememberUpgrade")]
			public bool RememberUpgrade {
				get {
					if (rememberUpgrade_jfieldId == IntPtr.Zero)
						rememberUpgrade_jfieldId = JNIEnv.GetFieldID (class_ref, "rememberUpgrade", "Z");
					// Primitive fields need no reference handling, so the value is read and
					// written directly.
					return JNIEnv.GetBooleanField (Handle, rememberUpgrade_jfieldId);
				} set {
					if (rememberUpgrade_jfieldId == IntPtr.Zero)
						rememberUpgrade_jfieldId = JNIEnv.GetFieldID (class_ref, "rememberUpgrade", "Z");
					JNIEnv.SetField (Handle, rememberUpgrade_jfieldId, value);
				}
			}

			/// <summary>
			/// Cached field ID for transports, a Java String array.
			/// </summary>
			static IntPtr transports_jfieldId;

			[Register ("transports")]
			public IList<string> Transports {
				get {
					if (transports_jfieldId == IntPtr.Zero)
						transports_jfieldId = JNIEnv.GetFieldID (class_ref, "transports", "[Ljava/lang/String;");
					IntPtr __ret = JNIEnv.GetObjectField (Handle, transports_jfieldId);
					// FromJniHandle wraps the returned array as an IList of strings and takes over
					// the local reference.
					return JavaArray<string>.FromJniHandle (__ret, JniHandleOwnership.TransferLocalRef);
				} set {
					if (transports_jfieldId == IntPtr.Zero)
						transports_jfieldId = JNIEnv.GetFieldID (class_ref, "transports", "[Ljava/lang/String;");
					// The managed list is turned into a Java array local reference, stored in the
					// field, and the temporary reference is freed in finally.
					IntPtr native_value = JavaArray<string>.ToLocalJniHandle (value);
					try {
						JNIEnv.SetField (Handle, transports_jfieldId, native_value);
					} finally {
						JNIEnv.DeleteLocalRef (native_value);
					}
				}
			}

			/// <summary>
			/// Cached field ID for the boolean field upgrade.
			/// </summary>
			static IntPtr upgrade_jfieldId;

			[Register ("upgrade")]
			public bool Upgrade {
				get {
					if (upgrade_jfieldId == IntPtr.Zero)
						upgrade_jfieldId = JNIEnv.GetFieldID (class_ref, "upgrade", "Z");
					return JNIEnv.GetBooleanField (Handle, upgrade_jfieldId);
				} set {
					if (upgrade_jfieldId == IntPtr.Zero)
						upgrade_jfieldId = JNIEnv.GetFieldID (class_ref, "upgrade", "Z");
					JNIEnv.SetField (Handle, upgrade_jfieldId, value);
				}
			}

			/// <summary>
			/// Options keeps its own class cache; new hides the one inherited from the Transport
			/// options binding.
			/// </summary>
			internal static new IntPtr java_class_handle;
			internal static new IntPtr class_ref {
				get {
					// Resolved by its nested-class name with the dollar sign, as JNI requires.
					return JNIEnv.FindClass ("io/socket/engineio/client/Socket$Options", ref java_class_handle);
				}
			}

			/// <summary>
			/// Lets the base class make nonvirtual calls against Socket$Options for managed
			/// subclasses of Options.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			/// <summary>
			/// Compared with GetType() by base-class methods to choose virtual or nonvirtual calls.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return typeof (Options); }
			}

			/// <summary>
			/// Wraps an existing Java Options object, for example one returned by a Java method.
			/// </summary>
			protected Options (IntPtr javaReference, JniHandleOwnership transfer)
				: base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Separate from Socket's id_ctor because each nested class declares its own static
			/// field.
			/// </summary>
			static IntPtr id_ctor;
			[Register (".ctor", "()V", "")]
			public Options ()
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Same rule as in Socket: when the Java object already exists, keep it.
				if (Handle != IntPtr.Zero)
					return;

				// Managed subclasses of Options are created through their own Java peer class.
				if (GetType () != typeof (Options)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}

				// Looked up once, then reused for every direct Options construction.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			}

		}

		/// <summary>
		/// Binds the Java enum Socket$ReadyState; sealed, because Java enums cannot be subclassed.
		/// </summary>
		[Register ("io/socket/engineio/client/Socket$ReadyState", DoNotGenerateAcw=true)]
		public sealed class SocketReadyState : global::Java.Lang.Enum {
			/// <summary>
			/// Cached static field ID for the CLOSED constant.
			/// </summary>
			static IntPtr CLOSED_jfieldId;

			[Register ("CLOSED")]
			public static global::EngineIO.Client.Socket.SocketReadyState Closed {
				get {
					if (CLOSED_jfieldId == IntPtr.Zero)
						CLOSED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CLOSED", "Lio/socket/engineio/client/Socket$ReadyState;");
					// Each read fetches the static field again and wraps it with GetObject, which
					// takes over the returned local reference.
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, CLOSED_jfieldId);
					return global::Java.Lang.Object.GetObject<global::EngineIO.Client.Socket.SocketReadyState> (__ret, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Cached static field ID for the CLOSING constant.
			/// </summary>
			static IntPtr CLOSING_jfieldId;

			[Register ("CLOSING")]
			public static global::EngineIO.Client.Socket.SocketReadyState Closing {
				get {
					if (CLOSING_jfieldId == IntPtr.Zero)
						CLOSING_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CLOSING", "Lio/socket/engineio/client/Socket$ReadyState;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, CLOSING_jfieldId);
					return global::Java.Lang.Object.GetObject<global::EngineIO.Client.Socket.SocketReadyState> (__ret, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Cached static field ID for the OPEN constant; the property is named Open, like
			/// Socket.Open, but belongs to this nested enum class.
			/// </summary>
			static IntPtr OPEN_jfieldId;

			[Register ("OPEN")]
			public static global::EngineIO.Client.Socket.SocketReadyState Open {
				get {
					if (OPEN_jfieldId == IntPtr.Zero)
						OPEN_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "OPEN", "Lio/socket/engineio/client/Socket$ReadyState;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, OPEN_jfieldId);
					return global::Java.Lang.Object.GetObject<global::EngineIO.Client.Socket.SocketReadyState> (__ret, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Cached static field ID for the OPENING constant.
			/// </summary>
			static IntPtr OPENING_jfieldId;

			[Register ("OPENING")]
			public static global::EngineIO.Client.Socket.SocketReadyState Opening {
				get {
					if (OPENING_jfieldId == IntPtr.Zero)
						OPENING_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "OPENING", "Lio/socket/engineio/client/Socket$ReadyState;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, OPENING_jfieldId);
					return global::Java.Lang.Object.GetObject<global::EngineIO.Client.Socket.SocketReadyState> (__ret, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Separate class cache for the enum, hiding the one inherited from the Java Enum
			/// binding.
			/// </summary>
			internal new static IntPtr java_class_handle;
			internal new static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/socket/engineio/client/Socket$ReadyState", ref java_class_handle);
				}
			}

			/// <summary>
			/// Lets inherited Enum methods make nonvirtual calls against this enum class.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (SocketReadyState); }
			}

			/// <summary>
			/// Internal so instances come only from wrapping the Java constants, never from new
			/// managed construction.
			/// </summary>
			internal SocketReadyState (IntPtr javaReference, JniHandleOwnership transfer)
				: base (javaReference, transfer)
			{
			}

		}

		/// <summary>
		/// Event names mirror the Java EVENT_ constants. Being C# const, each value is compiled
		/// into calling code, so a change on the Java side is seen only after a rebuild.
		/// </summary>
		[global::Android.Runtime.Register ("EVENT_CLOSE")]
		public const string EventClose = "close";
		[global::Android.Runtime.Register ("EVENT_DATA")]
		public const string EventData = "data";
		[global::Android.Runtime.Register ("EVENT_DRAIN")]
		public const string EventDrain = "drain";
		[global::Android.Runtime.Register ("EVENT_ERROR")]
		public const string EventError = "error";
		[global::Android.Runtime.Register ("EVENT_FLUSH")]
		public const string EventFlush = "flush";
		[global::Android.Runtime.Register ("EVENT_HANDSHAKE")]
		public const string EventHandshake = "handshake";
		[global::Android.Runtime.Register ("EVENT_HEARTBEAT")]
		public const string EventHeartbeat = "heartbeat";
		[global::Android.Runtime.Register ("EVENT_MESSAGE")]
		public const string EventMessage = "message";
		[global::Android.Runtime.Register ("EVENT_OPEN")]
		public const string EventOpen = "open";
		[global::Android.Runtime.Register ("EVENT_PACKET")]
		public const string EventPacket = "packet";
		/// <summary>
		/// Note the camel-case value, unlike the upper-case constant name; string comparisons must
		/// use the value.
		/// </summary>
		[global::Android.Runtime.Register ("EVENT_PACKET_CREATE")]
		public const string EventPacketCreate = "packetCreate";
		[global::Android.Runtime.Register ("EVENT_PING")]
		public const string EventPing = "ping";
		[global::Android.Runtime.Register ("EVENT_PONG")]
		public const string EventPong = "pong";
		[global::Android.Runtime.Register ("EVENT_TRANSPORT")]
		public const string EventTransport = "transport";
		[global::Android.Runtime.Register ("EVENT_UPGRADE")]
		public const string EventUpgrade = "upgrade";
		[global::Android.Runtime.Register ("EVENT_UPGRADE_ERROR")]
		public const string EventUpgradeError = "upgradeError";
		[global::Android.Runtime.Register ("EVENT_UPGRADING")]
		public const string EventUpgrading = "upgrading";
		/// <summary>
		/// Mirrors the Java field protocol as a compile-time constant; no JNI read takes place, so
		/// this value and the Java one can differ only if the two are built separately.
		/// </summary>
		[global::Android.Runtime.Register ("protocol")]
		public const int Protocol = 3;
	}
}
