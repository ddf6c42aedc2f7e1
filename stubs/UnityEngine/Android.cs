// Stand-in for the Unity engine: the Android Java bridge, here a billing service that answers unpaid (calls are accepted, nothing calls back).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>Accepted and dropped: no payment service is reached, so no purchase completes.</summary>
		public void Call(string methodName, params object[] args) { }
		/// <summary>Every static field reads as a fresh bridge object of the requested type (or its default).</summary>
		public T GetStatic<T>(string fieldName)
		{
			return typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)Activator.CreateInstance(typeof(T), true) : default(T);
		}
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
