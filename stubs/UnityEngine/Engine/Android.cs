// Stand-in for UnityEngine's Android Java bridge (AndroidJavaObject, AndroidJavaClass): there is no Java VM, so every call answers default.
using System;

namespace UnityEngine
{
    public partial class AndroidJavaObject : IDisposable
    {
        /// <summary>
        /// The class name is never looked up: an unknown one passes, where Unity on Android throws
        /// AndroidJavaException.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        protected AndroidJavaObject()
        {
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return default(T);
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return default(T);
        }

        public T Get<T>(string fieldName)
        {
            return default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            return default(T);
        }

        public void Dispose()
        {
        }
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
