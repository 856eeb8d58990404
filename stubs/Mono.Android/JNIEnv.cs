// Stand-in for the Android runtime's Android.Runtime.JNIEnv (Mono.Android): the members that the
// binding calls, each forwarded to the matching function of the JNI function table (jni.h) of a
// real HotSpot JVM loaded in-process by Java.Interop.JniRuntime. The calling thread is attached on
// its first call; a pending Java exception is cleared and thrown as a C# exception.
using System;
using System.Text;
using Java.Interop;

namespace Android.Runtime
{
	public static unsafe class JNIEnv
	{
		[ThreadStatic] static IntPtr env;

		static IntPtr Env => env != IntPtr.Zero ? env : (env = JniRuntime.AttachCurrentThread ());

		// Entry index of the JNI function table; the indices are those of struct JNINativeInterface_.
		static IntPtr F (int index) => (*(IntPtr**) Env) [index];

		static T Check<T> (T result)
		{
			ThrowPending ();
			return result;
		}

		/// <summary>
		/// In this stub a pending Java exception becomes a plain System.Exception that carries only
		/// its toString text. Mono.Android instead throws the exception's managed
		/// Java.Lang.Throwable peer, so a catch clause for a Java exception type never matches
		/// here.
		/// </summary>
		static void ThrowPending ()
		{
			IntPtr e = ((delegate* unmanaged<IntPtr, IntPtr>) F (15)) (Env);
			if (e == IntPtr.Zero)
				return;
			((delegate* unmanaged<IntPtr, void>) F (17)) (Env);
			string message = Java.Lang.Object.JavaToString (e);
			DeleteLocalRef (e);
			throw new Exception (message);
		}

		static byte[] Utf8 (string s) => Encoding.UTF8.GetBytes (s + "\0");

		public static IntPtr FindClass (string classname)
		{
			fixed (byte* n = Utf8 (classname))
				return Check (((delegate* unmanaged<IntPtr, byte*, IntPtr>) F (6)) (Env, n));
		}

		public static IntPtr FindClass (string classname, ref IntPtr cachedJniClassHandle)
		{
			if (cachedJniClassHandle == IntPtr.Zero) {
				IntPtr local = FindClass (classname);
				cachedJniClassHandle = NewGlobalRef (local);
				DeleteLocalRef (local);
			}
			return cachedJniClassHandle;
		}

		public static IntPtr NewGlobalRef (IntPtr jobject) => ((delegate* unmanaged<IntPtr, IntPtr, IntPtr>) F (21)) (Env, jobject);
		public static void DeleteGlobalRef (IntPtr jobject) => ((delegate* unmanaged<IntPtr, IntPtr, void>) F (22)) (Env, jobject);
		public static IntPtr NewLocalRef (IntPtr jobject) => ((delegate* unmanaged<IntPtr, IntPtr, IntPtr>) F (25)) (Env, jobject);
		public static bool IsSameObject (IntPtr a, IntPtr b) => ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, byte>) F (24)) (Env, a, b) != 0;
		public static IntPtr GetObjectClass (IntPtr jobject) => ((delegate* unmanaged<IntPtr, IntPtr, IntPtr>) F (31)) (Env, jobject);

		public static void DeleteLocalRef (IntPtr jobject)
		{
			if (jobject != IntPtr.Zero)
				((delegate* unmanaged<IntPtr, IntPtr, void>) F (23)) (Env, jobject);
		}

		// Gives up a reference that the caller handed over with transfer.
		internal static void Release (IntPtr jobject, JniHandleOwnership transfer)
		{
			if (jobject == IntPtr.Zero)
				return;
			if (transfer == JniHandleOwnership.TransferLocalRef)
				DeleteLocalRef (jobject);
			else if (transfer == JniHandleOwnership.TransferGlobalRef)
				DeleteGlobalRef (jobject);
		}

		static IntPtr Id (int index, IntPtr jclass, string name, string sig)
		{
			fixed (byte* n = Utf8 (name), s = Utf8 (sig))
				return Check (((delegate* unmanaged<IntPtr, IntPtr, byte*, byte*, IntPtr>) F (index)) (Env, jclass, n, s));
		}

		public static IntPtr GetMethodID (IntPtr jclass, string name, string sig) => Id (33, jclass, name, sig);
		public static IntPtr GetFieldID (IntPtr jclass, string name, string sig) => Id (94, jclass, name, sig);
		public static IntPtr GetStaticMethodID (IntPtr jclass, string name, string sig) => Id (113, jclass, name, sig);
		public static IntPtr GetStaticFieldID (IntPtr jclass, string name, string sig) => Id (144, jclass, name, sig);

		public static IntPtr StartCreateInstance (IntPtr jclass, IntPtr constructorId, JValue* constructorParameters)
			=> StartCreateInstance (jclass, constructorId);

		public static IntPtr StartCreateInstance (IntPtr jclass, IntPtr constructorId)
			=> Check (((delegate* unmanaged<IntPtr, IntPtr, IntPtr>) F (27)) (Env, jclass));

		public static void FinishCreateInstance (IntPtr instance, IntPtr jclass, IntPtr constructorId, JValue* constructorParameters)
			=> CallNonvirtualVoidMethod (instance, jclass, constructorId, constructorParameters);

		public static void FinishCreateInstance (IntPtr instance, IntPtr jclass, IntPtr constructorId)
			=> CallNonvirtualVoidMethod (instance, jclass, constructorId);

		// A managed subclass is made from the Java class of its nearest base type that carries [Register].
		public static IntPtr StartCreateInstance (Type type, string jniCtorSignature, JValue* constructorParameters)
			=> StartCreateInstance (type, jniCtorSignature);

		public static IntPtr StartCreateInstance (Type type, string jniCtorSignature)
		{
			IntPtr jclass = FindClass (Java.Lang.Object.JavaName (type));
			try {
				return StartCreateInstance (jclass, IntPtr.Zero);
			} finally {
				DeleteLocalRef (jclass);
			}
		}

		public static void FinishCreateInstance (IntPtr instance, string jniCtorSignature)
			=> FinishCreateInstance (instance, jniCtorSignature, null);

		public static void FinishCreateInstance (IntPtr instance, string jniCtorSignature, JValue* constructorParameters)
		{
			IntPtr jclass = GetObjectClass (instance);
			try {
				FinishCreateInstance (instance, jclass, GetMethodID (jclass, "<init>", jniCtorSignature), constructorParameters);
			} finally {
				DeleteLocalRef (jclass);
			}
		}

		public static IntPtr CallObjectMethod (IntPtr jobject, IntPtr jmethod, JValue* parms = null)
			=> Check (((delegate* unmanaged<IntPtr, IntPtr, IntPtr, JValue*, IntPtr>) F (36)) (Env, jobject, jmethod, parms));
		public static void CallVoidMethod (IntPtr jobject, IntPtr jmethod, JValue* parms = null)
		{
			((delegate* unmanaged<IntPtr, IntPtr, IntPtr, JValue*, void>) F (63)) (Env, jobject, jmethod, parms);
			ThrowPending ();
		}
		public static IntPtr CallNonvirtualObjectMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms = null)
			=> Check (((delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr, JValue*, IntPtr>) F (66)) (Env, jobject, jclass, jmethod, parms));
		public static void CallNonvirtualVoidMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms = null)
		{
			((delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr, JValue*, void>) F (93)) (Env, jobject, jclass, jmethod, parms);
			ThrowPending ();
		}
		public static IntPtr CallStaticObjectMethod (IntPtr jclass, IntPtr jmethod, JValue* parms = null)
			=> Check (((delegate* unmanaged<IntPtr, IntPtr, IntPtr, JValue*, IntPtr>) F (116)) (Env, jclass, jmethod, parms));
		public static int CallStaticIntMethod (IntPtr jclass, IntPtr jmethod, JValue* parms = null)
			=> Check (((delegate* unmanaged<IntPtr, IntPtr, IntPtr, JValue*, int>) F (131)) (Env, jclass, jmethod, parms));
		public static void CallStaticVoidMethod (IntPtr jclass, IntPtr jmethod, JValue* parms = null)
		{
			((delegate* unmanaged<IntPtr, IntPtr, IntPtr, JValue*, void>) F (143)) (Env, jclass, jmethod, parms);
			ThrowPending ();
		}

		public static IntPtr GetObjectField (IntPtr jobject, IntPtr jfieldID) => ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr>) F (95)) (Env, jobject, jfieldID);
		public static bool GetBooleanField (IntPtr jobject, IntPtr jfieldID) => ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, byte>) F (96)) (Env, jobject, jfieldID) != 0;
		public static void SetField (IntPtr jobject, IntPtr jfieldID, IntPtr val) => ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr, void>) F (104)) (Env, jobject, jfieldID, val);
		public static void SetField (IntPtr jobject, IntPtr jfieldID, bool val) => ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, byte, void>) F (105)) (Env, jobject, jfieldID, (byte) (val ? 1 : 0));
		public static IntPtr GetStaticObjectField (IntPtr jclass, IntPtr jfieldID) => ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr>) F (145)) (Env, jclass, jfieldID);

		public static IntPtr NewString (string text)
		{
			if (text == null)
				return IntPtr.Zero;
			fixed (char* c = text)
				return Check (((delegate* unmanaged<IntPtr, char*, int, IntPtr>) F (163)) (Env, c, text.Length));
		}

		public static string GetString (IntPtr value, JniHandleOwnership transfer)
		{
			if (value == IntPtr.Zero)
				return null;
			int length = ((delegate* unmanaged<IntPtr, IntPtr, int>) F (164)) (Env, value);
			char[] chars = new char [length];
			fixed (char* c = chars)
				((delegate* unmanaged<IntPtr, IntPtr, int, int, char*, void>) F (220)) (Env, value, 0, length, c);
			Release (value, transfer);
			return new string (chars);
		}

		public static int GetArrayLength (IntPtr array) => ((delegate* unmanaged<IntPtr, IntPtr, int>) F (171)) (Env, array);
		public static IntPtr GetObjectArrayElement (IntPtr array, int index) => Check (((delegate* unmanaged<IntPtr, IntPtr, int, IntPtr>) F (173)) (Env, array, index));

		// A byte[] becomes a Java byte[]; an array of strings or of peers becomes a Java array of the
		// element type's Java class.
		public static IntPtr NewArray (Array array)
		{
			if (array == null)
				return IntPtr.Zero;
			if (array is byte[] bytes) {
				IntPtr result = Check (((delegate* unmanaged<IntPtr, int, IntPtr>) F (176)) (Env, bytes.Length));
				CopyArray (bytes, result);
				return result;
			}
			Type element = array.GetType ().GetElementType ();
			IntPtr jclass = FindClass (element == typeof (string) ? "java/lang/String" : Java.Lang.Object.JavaName (element));
			try {
				IntPtr result = Check (((delegate* unmanaged<IntPtr, int, IntPtr, IntPtr, IntPtr>) F (172)) (Env, array.Length, jclass, IntPtr.Zero));
				for (int i = 0; i < array.Length; i++) {
					IntPtr item = Java.Lang.Object.ToJava (array.GetValue (i));
					((delegate* unmanaged<IntPtr, IntPtr, int, IntPtr, void>) F (174)) (Env, result, i, item);
					DeleteLocalRef (item);
				}
				return result;
			} finally {
				DeleteLocalRef (jclass);
			}
		}

		public static Array GetArray (IntPtr array_ptr, JniHandleOwnership transfer, Type element_type)
		{
			if (array_ptr == IntPtr.Zero)
				return null;
			int length = GetArrayLength (array_ptr);
			Array result;
			if (element_type == typeof (byte)) {
				result = new byte [length];
				CopyArray (array_ptr, (byte[]) result);
			} else {
				result = Array.CreateInstance (element_type, length);
				for (int i = 0; i < length; i++) {
					IntPtr item = GetObjectArrayElement (array_ptr, i);
					result.SetValue (Java.Lang.Object.FromJava (item, element_type), i);
					DeleteLocalRef (item);
				}
			}
			Release (array_ptr, transfer);
			return result;
		}

		public static void CopyArray (IntPtr src, byte[] dest)
		{
			fixed (byte* d = dest)
				((delegate* unmanaged<IntPtr, IntPtr, int, int, byte*, void>) F (200)) (Env, src, 0, dest.Length, d);
		}

		public static void CopyArray (byte[] src, IntPtr dest)
		{
			fixed (byte* s = src)
				((delegate* unmanaged<IntPtr, IntPtr, int, int, byte*, void>) F (208)) (Env, dest, 0, src.Length, s);
		}

		public static IntPtr ToLocalJniHandle (IJavaObject value)
			=> value == null || value.Handle == IntPtr.Zero ? IntPtr.Zero : NewLocalRef (value.Handle);

		public static void RegisterNatives (IntPtr jclass, string name, string sig, IntPtr fnPtr)
		{
			fixed (byte* n = Utf8 (name), s = Utf8 (sig)) {
				IntPtr* method = stackalloc IntPtr [] { (IntPtr) n, (IntPtr) s, fnPtr };
				Check (((delegate* unmanaged<IntPtr, IntPtr, IntPtr*, int, int>) F (215)) (Env, jclass, method, 1));
			}
		}

		public static void ThrowNew (string classname, string message)
		{
			IntPtr jclass = FindClass (classname);
			fixed (byte* m = Utf8 (message))
				((delegate* unmanaged<IntPtr, IntPtr, byte*, int>) F (14)) (Env, jclass, m);
		}
	}
}
