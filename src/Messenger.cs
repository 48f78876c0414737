using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The event bus between C# and Lua. Listeners of one event may take different argument types:
/// Lua listens with object parameters to events that C# broadcasts with typed ones, and Lua
/// broadcasts object arguments to typed C# listeners. A broadcast reaches every listener whose
/// parameters can take its arguments; a listener that can't is skipped with an error logged. A
/// broadcast with no listener does nothing.
/// </summary>
public static class Messenger
{
    private static readonly Dictionary<string, List<Delegate>> eventTable = new Dictionary<string, List<Delegate>>();

    public static void AddListener(string eventType, Callback handler) { Add(eventType, handler); }
    public static void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }
    public static void AddListener<T, U>(string eventType, Callback<T, U> handler) { Add(eventType, handler); }
    public static void AddListener<T, U, V>(string eventType, Callback<T, U, V> handler) { Add(eventType, handler); }

    public static void RemoveListener(string eventType, Callback handler) { Remove(eventType, handler); }
    public static void RemoveListener<T>(string eventType, Callback<T> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U, V>(string eventType, Callback<T, U, V> handler) { Remove(eventType, handler); }

    public static void Broadcast(string eventType) { Send(eventType); }
    public static void Broadcast<T>(string eventType, T arg1) { Send(eventType, arg1); }
    public static void Broadcast<T, U>(string eventType, T arg1, U arg2) { Send(eventType, arg1, arg2); }
    public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3) { Send(eventType, arg1, arg2, arg3); }

    private static void Add(string eventType, Delegate handler)
    {
        List<Delegate> list;
        if (!eventTable.TryGetValue(eventType, out list))
        {
            list = new List<Delegate>();
            eventTable[eventType] = list;
        }
        list.Add(handler);
    }

    private static void Remove(string eventType, Delegate handler)
    {
        List<Delegate> list;
        if (!eventTable.TryGetValue(eventType, out list)) return;
        list.Remove(handler);
        if (list.Count == 0) eventTable.Remove(eventType);
    }

    private static void Send(string eventType, params object[] args)
    {
        List<Delegate> list;
        if (!eventTable.TryGetValue(eventType, out list)) return;
        // A copy, so listeners may add or remove listeners of this event while it is sent.
        foreach (Delegate handler in list.ToArray())
        {
            object[] converted = Convert(handler.Method.GetParameters(), args);
            if (converted == null)
            {
                Debug.LogError(string.Format("Messenger: listener {0} of {1} can't take the broadcast's arguments", handler.Method, eventType));
                continue;
            }
            try
            {
                handler.DynamicInvoke(converted);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }

    // The arguments as the listener's parameter types take them, or null where one can't be taken.
    private static object[] Convert(ParameterInfo[] parameters, object[] args)
    {
        if (parameters.Length != args.Length) return null;
        object[] result = new object[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            Type type = parameters[i].ParameterType;
            object arg = args[i];
            if (arg == null ? !type.IsValueType : type.IsInstanceOfType(arg))
            {
                result[i] = arg;
            }
            else if (arg is IConvertible && !(arg is string) && (type.IsPrimitive || type.IsEnum))
            {
                // Lua numbers arrive as double.
                result[i] = type.IsEnum ? Enum.ToObject(type, System.Convert.ToInt64(arg)) : System.Convert.ChangeType(arg, type);
            }
            else
            {
                return null;
            }
        }
        return result;
    }
}
