// Stand-in for the mobile plug-ins' singleton holders: SA_Singleton (cross-platform and Google Play),
// AMN_Singleton (Amazon) and ISN_Singleton (iOS). Each gives the one instance of its service,
// made on first use. Later runs a service's answer at the end of the next frame.
using System;
using UnityEngine;

static class Later
{
    public static void Run(Action answer)
    {
        int frame = Time.frameCount;
        Action once = null;
        once = () =>
        {
            if (Time.frameCount == frame) return;
            Host.FrameEnd -= once;
            answer();
        };
        Host.FrameEnd += once;
    }
}

public class SA_Singleton<T> where T : class, new()
{
    static T current;

    public static T Instance
    {
        get
        {
            if (current == null) current = new T();
            return current;
        }
    }

    public static T instance
    {
        get { return Instance; }
    }
}

public class AMN_Singleton<T> where T : class, new()
{
    public static T instance
    {
        get { return SA_Singleton<T>.Instance; }
    }
}

public class ISN_Singleton<T> where T : class, new()
{
    public static T Instance
    {
        get { return SA_Singleton<T>.Instance; }
    }
}
