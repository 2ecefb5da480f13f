// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass: there is no Java VM on this host, so
// making one fails as it does off Android; callers reach them only when Application.platform is Android.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        protected AndroidJavaObject(string className)
        {
            throw new PlatformNotSupportedException("No Java VM here for " + className);
        }

        public void Call(string methodName, params object[] args)
        {
            throw new PlatformNotSupportedException("No Java VM here");
        }

        public T Call<T>(string methodName, params object[] args)
        {
            throw new PlatformNotSupportedException("No Java VM here");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        public T GetStatic<T>(string fieldName)
        {
            throw new PlatformNotSupportedException("No Java VM here");
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            throw new PlatformNotSupportedException("No Java VM here");
        }
    }
}
