// Stand-in for the Android runtime's small Android.Runtime types (Mono.Android) that the binding
// uses, and for Java.Interop's start-up of the JVM: here HotSpot's libjvm.so from JAVA_HOME, else
// from the machine's JDK, with the Java classes that the build compiled on its class path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Android.Runtime
{
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute (string name)
		{
			Name = name;
		}

		public RegisterAttribute (string name, string signature, string connector)
			: this (name)
		{
			Signature = signature;
			Connector = connector;
		}

		public string Name { get; }
		public string Signature { get; set; }
		public string Connector { get; set; }
		public bool DoNotGenerateAcw { get; set; }
	}

	public enum JniHandleOwnership {
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2,
	}

	public interface IJavaObject {
		IntPtr Handle { get; }
	}

	/// <summary>
	/// Only long and reference constructors exist in this stub. Mono.Android's JValue also takes
	/// bool, int, float, double and the other primitive types.
	/// </summary>
	[StructLayout (LayoutKind.Explicit)]
	public struct JValue {
		[FieldOffset (0)] long j;
		[FieldOffset (0)] IntPtr l;

		public JValue (long value) : this () => j = value;
		public JValue (IntPtr value) : this () => l = value;
		public JValue (IJavaObject value) : this () => l = value == null ? IntPtr.Zero : value.Handle;
	}

	public static class JNINativeWrapper {
		/// <summary>
		/// This stub returns the delegate unchanged. Mono.Android wraps it so that a managed
		/// exception thrown in a Java callback is caught and passed on to Java rather than crossing
		/// the native boundary.
		/// </summary>
		public static Delegate CreateDelegate (Delegate dlg) => dlg;
	}

	public static class JavaArray<T> {
		public static IList<T> FromJniHandle (IntPtr handle, JniHandleOwnership transfer)
			=> (T[]) JNIEnv.GetArray (handle, transfer, typeof (T));

		public static IntPtr ToLocalJniHandle (IList<T> value) => JNIEnv.NewArray (value?.ToArray ());
	}
}

namespace Java.Interop
{
	public static unsafe class JniRuntime
	{
		static IntPtr vm;

		struct JavaVMOption {
			public IntPtr optionString, extraInfo;
		}

		struct JavaVMInitArgs {
			public int version, nOptions;
			public JavaVMOption* options;
			public byte ignoreUnrecognized;
		}

		// Attaches the calling thread (as a daemon, so that it keeps no process alive) and returns its JNIEnv*.
		internal static IntPtr AttachCurrentThread ()
		{
			lock (typeof (JniRuntime)) {
				if (vm == IntPtr.Zero)
					vm = CreateJavaVM ();
			}
			IntPtr env;
			if (((delegate* unmanaged<IntPtr, IntPtr*, IntPtr, int>) (*(IntPtr**) vm) [7]) (vm, &env, IntPtr.Zero) != 0)
				throw new InvalidOperationException ("AttachCurrentThreadAsDaemon failed");
			return env;
		}

		static IntPtr CreateJavaVM ()
		{
			string home = Environment.GetEnvironmentVariable ("JAVA_HOME");
			if (string.IsNullOrEmpty (home))
				home = Path.GetDirectoryName (Path.GetDirectoryName (File.ResolveLinkTarget ("/usr/bin/javac", true)?.FullName ?? "/usr/bin/javac"));
			IntPtr lib = NativeLibrary.Load (Path.Combine (home, "lib", "server", "libjvm.so"));
			var create = (delegate* unmanaged<IntPtr*, IntPtr*, JavaVMInitArgs*, int>) NativeLibrary.GetExport (lib, "JNI_CreateJavaVM");
			string classPath = typeof (JniRuntime).Assembly.GetCustomAttributes<AssemblyMetadataAttribute> ().First (a => a.Key == "JavaClassPath").Value;
			var option = new JavaVMOption { optionString = Marshal.StringToCoTaskMemUTF8 ("-Djava.class.path=" + classPath) };
			var args = new JavaVMInitArgs { version = 0x00010008, nOptions = 1, options = &option };
			IntPtr created, env;
			if (create (&created, &env, &args) != 0)
				throw new InvalidOperationException ("JNI_CreateJavaVM failed for " + home);
			return created;
		}
	}
}
