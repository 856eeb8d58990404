/*
 * Gives the Java Transport and its nested Transport$Options class managed peers. Both only pass an
 * existing Java handle and its ownership to their base constructors, and Options looks up and
 * keeps its own Java class so that ThresholdClass resolves to Transport$Options rather than to the
 * base class.
 */
using System;
using Android.Runtime;

namespace EngineIO.Client
{
	/// <summary>
	/// Managed peer for the abstract Java io.socket.engineio.client.Transport; its Options are the
	/// base of Socket.Options.
	/// </summary>
	[Register ("io/socket/engineio/client/Transport", DoNotGenerateAcw=true)]
	public abstract class Transport : Emitter {
		protected Transport (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		[Register ("io/socket/engineio/client/Transport$Options", DoNotGenerateAcw=true)]
		public class Options : Java.Lang.Object {
			internal static new IntPtr java_class_handle;
			internal static new IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/socket/engineio/client/Transport$Options", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (Options); }
			}

			protected Options (IntPtr javaReference, JniHandleOwnership transfer)
				: base (javaReference, transfer)
			{
			}
		}
	}
}
