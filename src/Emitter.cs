/*
 * Binds the Java Emitter's on method for C# callers. class_ref finds the Java class once and keeps
 * its handle for ThresholdClass. On looks up the method once, passes the event name as a new Java
 * string and the listener by its Java handle, and wraps the returned Java object as an Emitter
 * peer.
 */
using System;
using Android.Runtime;

namespace EngineIO.Client
{
	/// <summary>
	/// Managed peer for the Java io.socket.emitter.Emitter, the base of Socket: On subscribes a
	/// listener to an event name such as the Socket.Event... constants.
	/// </summary>
	[Register ("io/socket/emitter/Emitter", DoNotGenerateAcw=true)]
	public class Emitter : Java.Lang.Object {
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/socket/emitter/Emitter", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Emitter); }
		}

		protected Emitter (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		static IntPtr id_on_Ljava_lang_String_Lio_socket_emitter_Emitter_Listener_;
		[Register ("on", "(Ljava/lang/String;Lio/socket/emitter/Emitter$Listener;)Lio/socket/emitter/Emitter;", "")]
		public virtual unsafe EngineIO.Client.Emitter On (string @event, EngineIO.Client.Emitter.IListener fn)
		{
			// Zero means the method ID has not been looked up yet; the first call stores it and
			// later calls reuse it.
			if (id_on_Ljava_lang_String_Lio_socket_emitter_Emitter_Listener_ == IntPtr.Zero)
				id_on_Ljava_lang_String_Lio_socket_emitter_Emitter_Listener_ = JNIEnv.GetMethodID (class_ref, "on", "(Ljava/lang/String;Lio/socket/emitter/Emitter$Listener;)Lio/socket/emitter/Emitter;");
			// The local reference to this Java string is deleted in finally, so it is freed even
			// when the Java call throws.
			IntPtr native__event = JNIEnv.NewString (@event);
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (native__event);
				__args [1] = new JValue (fn);
				// When the peer's type is exactly Emitter, the call dispatches virtually in Java.
				// For a managed subclass, the Java method of ThresholdClass is called
				// nonvirtually, so the call does not dispatch back into an override. Either way
				// the result is a local reference that GetObject takes over.
				if (GetType () == ThresholdType)
					return Java.Lang.Object.GetObject<EngineIO.Client.Emitter> (JNIEnv.CallObjectMethod (Handle, id_on_Ljava_lang_String_Lio_socket_emitter_Emitter_Listener_, __args), JniHandleOwnership.TransferLocalRef);
				else
					return Java.Lang.Object.GetObject<EngineIO.Client.Emitter> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "on", "(Ljava/lang/String;Lio/socket/emitter/Emitter$Listener;)Lio/socket/emitter/Emitter;"), __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native__event);
			}
		}

		/// <summary>
		/// Peer for Java Emitter$Listener: Call runs with the event's arguments (a Java String or
		/// byte[] for message and data).
		/// </summary>
		[Register ("io/socket/emitter/Emitter$Listener")]
		public interface IListener : IJavaObject {
			[Register ("call", "([Ljava/lang/Object;)V", "")]
			void Call (params Java.Lang.Object[] args);
		}
	}
}
