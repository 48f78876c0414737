/*
 * Connects Lua scripts and C# callers to Pomelo clients. It creates TCP or UDP clients from a
 * host:port address, connects them, sends requests and notifies, and registers handlers for server
 * pushes. Each response or push callback is wrapped so it is logged first, as dbgFilter allows,
 * and then queued to a dispatcher, so the caller's function runs later from that dispatcher's
 * loop. One main client serves the route-only Request overloads and must be set through
 * SetMainClient first. Two replicator clients are held beside it, and Disconnect closes all three.
 */
using SimpleFramework;
using LuaInterface;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Pomelo.DotNetClient;
using SimpleJson;
using UnityEngine;
using Pathfinding;
using JapanGameSdkIOS;

public class PomeloClientManager : View
{

    //settings
    static bool enableNetworkStats = false;

    /// <summary>
    /// Shared by every client that NewClient creates while enableNetworkStats is on, and reset each
    /// time a client is created.
    /// </summary>
    NetworkPackageStatistics statistic = new NetworkPackageStatistics();
    public PomeloClient pomeloClient;
    /// <summary>
    /// Each replicator client is replaced through its own setter, which disconnects the previous
    /// one; both setters write the same clientGuid.
    /// </summary>
    public PomeloClient replicatorClient;
    public PomeloClient replicatorClientTcp;
    /// <summary>
    /// Holds only the most recently created client; each NewClient call overwrites it.
    /// </summary>
    private PomeloClient newClient;
    public int clientGuid;

    /// <summary>
    /// Gates send and receive logging in dbgFilter, the registration logs, and the timing logs in
    /// BuildDataFunc.
    /// </summary>
    static bool dbg = true;
    /// <summary>
    /// Static, so callback IDs are unique across every client and every instance, and an
    /// unregistered ID is never handed out again.
    /// </summary>
    static int nextCallbackID = 1;

    private void OnApplicationQuit()
    {
        // Only the three stored clients are closed here. A client from NewClient that was never
        // passed to a setter stays open.
        Disconnect();
    }

    private void OnApplicationPause(bool paused)
    {

        DebugEx.LogFormatted("On application pause, paused={0}", paused);
        // Passes the pause state on to listeners of the OnApplicationPause message, so other
        // systems need no MonoBehaviour of their own.
        Messenger.Broadcast<bool>("OnApplicationPause", paused);

    }

    /// <summary>
    /// The wrapper returns at once and defers the real callback to Dispatcher.Invoke, so it does
    /// not run on the thread that completed the asynchronous operation.
    /// </summary>
    static System.AsyncCallback BuildAsyncFunc(System.AsyncCallback callback)
    {
        System.AsyncCallback asyncFunc = (IAsyncResult ir) =>
        {
            Dispatcher.Invoke(() =>
            {
                callback(ir);
            });
        };
        return asyncFunc;
    }

    private static int GenCallbackID()
    {
        // Post-increment returns the current value, so the first ID is 1, the next is 2, and so
        // on.
        return nextCallbackID++;
    }

    /// <summary>
    /// Does nothing while DebugEx is disabled. A null object logs only the header. An object that
    /// ToStringParts splits into 3 parts logs a header line and then PART01 to PART03, so a large
    /// message is not cut off in a single log entry.
    /// </summary>
    private static void PrintJsonObject(string header, JsonObject jsobj)
    {
        if (DebugEx.enabled == false) return;

        if (jsobj == null)
        {
            DebugEx.Log(header);
            return;
        }
        List<string> parts = jsobj.ToStringParts();
        if (parts.Count > 1)
        {

            DebugEx.LogFormatted("{0}, too large, split {1} parts:", header, parts.Count);
            for (int i = 0; i < parts.Count; ++i)
            {
                DebugEx.LogFormatted("----[PART{0:D2}]:{1}", i + 1, parts[i]);
            }
        }
        else
        {
            DebugEx.LogFormatted("{0}:{1}", header, jsobj);
        }
    }

    /// <summary>
    /// Returns false to suppress logging for a route. Character-sync routes are hidden unless their
    /// CharacterSyncManager flags are on, so CharacterSyncManager.Instance must exist whenever dbg
    /// is true.
    /// </summary>
    private static bool dbgFilter(string route)
    {
        if (dbg == false) return false;
        if (CharacterSyncManager.Instance.showCharSyncReliableDataLog == false)
        {
            if (route.IndexOf("uploadReliableStateChange") > 0 || route == "onReliableStateChange") return false;
        }
        if (CharacterSyncManager.Instance.showCharSyncDataLog == false )
        {
            if (route.IndexOf("uploadCharState") >= 0 || route == "onCharStateChange") return false;
        }
        return true;
    }
    /// <summary>
    /// Unlike the push and request builders, this queues the callback to Dispatcher rather than
    /// DispatcherEx. The logging runs first, on whatever thread delivered the data.
    /// </summary>
    static System.Action<JsonObject, uint> BuildDataFuncConnect(string route, System.Action<JsonObject, uint> callback)
    {
        System.Action<JsonObject, uint> dataFunc = (JsonObject jsobj, uint msgID) =>
        {

            if (dbgFilter(route))
            {
                PrintJsonObject(string.Format("[Pomelo]Received:[{0}]", route), jsobj);
            }
            Dispatcher.Invoke(() =>
            {
                callback(jsobj, msgID);
            });
        };
        return dataFunc;
    }
    /// <summary>
    /// Logs as soon as the push arrives and then queues the handler to DispatcherEx, so Lua
    /// handlers run from DispatcherEx.Update in arrival order.
    /// </summary>
    static System.Action<JsonObject, uint> BuildDataFuncPush(PomeloClient client, string route, System.Action<JsonObject, uint> callback)
    {
        System.Action<JsonObject, uint> dataFunc = (JsonObject jsobj, uint msgID) =>
        {
            if (dbgFilter(route))
            {
                PrintJsonObject(string.Format("[Pomelo]Received:[{0}]", route), jsobj);
            }
            DispatcherEx.Invoke(() =>
            {
                callback(jsobj, msgID);
            });
        };
        return dataFunc;
    }

    static System.Action<JsonObject, uint> BuildDataFunc(PomeloClient client, string route, System.Action<JsonObject, uint> callback)
    {


        // startTime is taken when the request is built, just before it is sent, so the elapsed
        // times below run from sending. It stays 0 when dbg is false, and then the times are never
        // logged.
        int startTime = 0;
        if (dbg)
        {
            startTime = Environment.TickCount;
        }

        System.Action<JsonObject, uint> dataFunc = (JsonObject jsobj, uint msgID) =>
        {
            // Measured when the response reaches the network callback, before it waits in the
            // DispatcherEx queue. Int subtraction of TickCount values still gives the right span
            // across a wrap of the counter.
            int networkElapsedTime = Environment.TickCount - startTime;
            DispatcherEx.Invoke(() =>
            {
                if (dbg)
                {
                    // Example: a request sent at tick 5000 arrives at 5300 and is dispatched at
                    // 5320, giving 300 ms on the network and 320 ms in total, with no warning
                    // because that is under 1000 ms.
                    int msElapsedTime = Environment.TickCount - startTime;
                    if (msElapsedTime > 1000)
                    {
                        DebugEx.LogWarningFormatted("[Pomelo]Responding time too long:{0}, used {1}ms", route, msElapsedTime);
                    }
                    int luaElapsedTime = Environment.TickCount - startTime;
                    PrintJsonObject(string.Format("[Pomelo]Received in {0}ms, {1}ms in network,{2}ms after lua: [{3}]", msElapsedTime, networkElapsedTime, luaElapsedTime, route), jsobj);
                }
                callback(jsobj, msgID);
            });
        };
        return dataFunc;
    }

    #region network APIs for lua
    public PomeloClient NewClient(string address, bool useTcp, LuaFunction func)
    {
        PomeloClient created = null;
        // Reports 200 to Lua when the TCP socket is connected, and always reports 200 for UDP;
        // otherwise it reports 400. The created client is read through the closure when the
        // callback runs.
        System.AsyncCallback callback = (IAsyncResult ir) =>
        {
            if (created.IsSocketConnected || !useTcp)
            {
                func.Call<double>(200);
            }
            else
            {
                func.Call<double>(400);
            }


        };

        string host = null;
        int port = 0;
        int portPos = address.LastIndexOf(':');
        port = int.Parse(address.Substring(portPos + 1));
        host = address.Substring(0, portPos).TrimStart('[').TrimEnd(']');
        System.AsyncCallback asyncFunc = BuildAsyncFunc(callback);
        if (useTcp)
        {
            newClient = new PomeloClient(host, port, ProtocolType.Tcp, asyncFunc);
            
        }
        else
        {
            newClient = new PomeloClient(host, port, ProtocolType.Udp, asyncFunc);   
        }

        created = newClient;
        // Hooks the transport so every sent or received byte count goes into the shared statistics
        // object, restarting its measuring window.
        if (enableNetworkStats)
        {
            statistic.Reset();
            newClient.getProtocol().getTransporter().preReceive = statistic.onReceive;
            newClient.getProtocol().getTransporter().preSend = statistic.onSend;
        }
        return newClient;
    }

    public void InitProtos(PomeloClient pomeloClient , bool dict)
    {
        // With dict false, the client gets an empty dictionary instead of the one ProtoManager
        // built. ProtoManager.InitOrignalProtos must run before this, or the proto fields are
        // still null.
        pomeloClient.initProtos(ProtoManager.clientProtos, ProtoManager.serverProtos,dict ? ProtoManager.dict : new JsonObject());
    }

    public int Connect(PomeloClient pomeloClient, LuaFunction func)
    {
        
        // The outcome reaches Lua only through func, once Dispatcher runs the wrapped callback;
        // the return value is always 0.
        System.Action<JsonObject, uint> dataFunc = BuildDataFuncConnect("Pomelo client connect", (JsonObject jsobj, uint msgID) =>
        {
            func.Call(jsobj);
        });
       
        pomeloClient.connect(dataFunc);
        return 0;
    }

    public void Disconnect(PomeloClient pomeloClient)
    {
        // Tolerates null and does not clear any stored field that refers to the client.
        if (pomeloClient != null)
        {
            DebugEx.Log("[Pomelo]disconnect");
            pomeloClient.disconnect();
        }
    }

    /// <summary>
    /// Sends on the stored main client, so SetMainClient must have been called first. The outgoing
    /// payload is logged before sending, and the response goes to func through BuildDataFunc.
    /// </summary>
    public void Request(string route, JsonObject jsObj, LuaFunction func)
    {
        if (dbgFilter(route))
        {
            PrintJsonObject(string.Format("[Pomelo]Send:[{0}]", route), jsObj);
        }
        System.Action<JsonObject, uint> dataFunc = BuildDataFunc(pomeloClient, route, (JsonObject _jsObj, uint msgID) =>
        {
            func.Call(_jsObj);
        });
        pomeloClient.request(route, jsObj, dataFunc);
    }

    public void Request(PomeloClient pomeloClient, string route, JsonObject jsObj, LuaFunction func)
    {
        if (dbgFilter(route))
        {
            PrintJsonObject(string.Format("[Pomelo]Send:[{0}]", route), jsObj);
        }
        System.Action<JsonObject, uint> dataFunc = BuildDataFunc(pomeloClient, route, (JsonObject _jsObj, uint msgID) =>
        {
            func.Call(_jsObj);
        });
        pomeloClient.request(route, jsObj, dataFunc);
    }
    /// <summary>
    /// C# overload that passes the message ID through to the caller's function, while the Lua
    /// overloads pass only the JSON.
    /// </summary>
    public void Request(string route, JsonObject jsObj, System.Action<JsonObject, uint> func)
    {
        if (dbgFilter(route))
        {
            PrintJsonObject(string.Format("[Pomelo]Send:[{0}]", route), jsObj);
        }

        System.Action<JsonObject, uint> dataFunc = BuildDataFunc(pomeloClient, route, func);

        pomeloClient.request(route, jsObj, dataFunc);
    }
    public void Notify(PomeloClient pomeloClient, string route, JsonObject jsObj)
    {
        if (dbgFilter(route))
        {
            PrintJsonObject(string.Format("[Pomelo]Send:[{0}]", route), jsObj);
        }
        // A notify expects no response, so no callback is wrapped and only the send is logged.
        pomeloClient.notify(route, jsObj);
    }

    public int RegisterNetEvent(PomeloClient pomeloClient, string eventName, LuaFunction func)
    {
        if (dbg)
        {
            DebugEx.LogFormatted(string.Format("[Pomelo]RegistNetEvent:{0}", eventName));
        }
        System.Action<JsonObject, uint> dataFunc = BuildDataFuncPush(pomeloClient, eventName, (JsonObject jsobj, uint msgID) =>
        {
            func.Call(jsobj);

        });
        // The returned ID, together with the same event name, is the only way to remove this
        // handler later through UnregisterNetEvent.
        int callbackID = GenCallbackID();
        pomeloClient.on(eventName, callbackID, dataFunc);
        return callbackID;
    }
    public int RegisterNetEvent(PomeloClient pomeloClient, string eventName, System.Action<JsonObject, uint> func)
    {
        if (dbg)
        {
            DebugEx.LogFormatted("[Pomelo]RegistNetEvent:{0}", eventName);
        }
        System.Action<JsonObject, uint> dataFunc = BuildDataFuncPush(pomeloClient, eventName, func);
        
        int callbackID = GenCallbackID();
        pomeloClient.on(eventName, callbackID, dataFunc);
        return callbackID;
    }

    public void UnregisterNetEvent(PomeloClient pomeloClient, string eventName, int callbackID)
    {
        if (dbg)
        {
            DebugEx.Log(string.Format("[Pomelo]UnRegistNetEvent:{0}", eventName));
        }
        // Cancels only the handler registered under this event name and ID; other handlers for the
        // same event stay.
        pomeloClient.cancel(eventName, callbackID);

    }

    public void Disconnect()
    {
        // Closes the connections but keeps the references, so the same clients are still stored
        // afterwards.
        if (pomeloClient != null)
        {
            DebugEx.Log("[Pomelo]disconnect");
            pomeloClient.disconnect();
        }
        if(replicatorClient!=null)
        {
            DebugEx.Log("[Pomelo]disconnect from replicator");
            replicatorClient.disconnect();
        }
        if (replicatorClientTcp != null)
        {
            DebugEx.Log("[Pomelo]disconnect from replicatorClientTcp");
            replicatorClientTcp.disconnect();
        }
    }

    public void CopyEventManager(PomeloClient pomeloClient,PomeloClient srcPomeloClient)
    {
        pomeloClient.copyEventManager(srcPomeloClient);
    }

    public void ReSendReqCache(PomeloClient pomeloClient, PomeloClient srcPomeloClient)
    {
    }

    public int SetMainClient(PomeloClient pomeloClient)
    {
        // Unlike the replicator setters, this does not disconnect the previous main client.
        this.pomeloClient = pomeloClient;
        return 0;
    }

    public int SetReplicatorClient(PomeloClient replicatorClient, int clientGuid)
    {
        // Passing the client that is already held disconnects it before it is stored again.
        if (this.replicatorClient != null)
        {
            this.replicatorClient.disconnect();
        }
        this.replicatorClient = replicatorClient;
        this.clientGuid = clientGuid;
        return 0;
    }
   
    public int SetReplicatorClientTcp(PomeloClient replicatorClientTcp, int clientGuid)
    {
        if (this.replicatorClientTcp != null)
        {
            this.replicatorClientTcp.disconnect();
        }
        this.replicatorClientTcp = replicatorClientTcp;
        this.clientGuid = clientGuid;
        return 0;
    }

    #endregion
    /// <summary>
    /// Adds up the bytes sent and received. On the first send or receive after the deadline set by
    /// Reset, it logs the per-second rates and starts a new window, so quiet periods stretch the
    /// window.
    /// </summary>
    class NetworkPackageStatistics
    {
        int bytesSend = 0;
        int bytesReceive = 0;
        long timer = 0;
        /// <summary>
        /// Three seconds in 100-nanosecond ticks, which is 30,000,000.
        /// </summary>
        long periodTicks = TimeSpan.TicksPerSecond * 3;
        string[] sizes = { "B", "KB", "MB", "GB" };
        public void onSend(int size)
        {
            bytesSend += size;
            if (DateTime.Now.Ticks >= timer)
            {
                Dump();
            }
        }

        public void onReceive(int size)
        {
            bytesReceive += size;

            if (DateTime.Now.Ticks >= timer)
            {
                Dump();
            }
        }

        public void Reset()
        {
            timer = (DateTime.Now.Ticks + periodTicks);
            bytesReceive = 0;
            bytesSend = 0;
        }
        string FormatBytes(double len)
        {

            int order = 0;
            // Divides by 1024 until the value is below 1024 or the unit is GB. For example, 1536
            // becomes "1.5KB" and 500 stays "500B".
            while (len >= 1024 && order + 1 < sizes.Length)
            {
                order++;
                len = len / 1024;
            }

            return String.Format("{0:0.##}{1}", len, sizes[order]);
        }
        void Dump()
        {
            // Adding periodTicks back to the deadline gives the seconds since Reset. Example: if
            // the dump comes 3.5 s after Reset with 7000 bytes sent, the rate is 2000 B/s, logged
            // as "1.95KB".
            double timeElapsed= (DateTime.Now.Ticks - timer + periodTicks) / (double)TimeSpan.TicksPerSecond;
            DebugEx.LogFormatted("<<<Bytes Send:{0}/s, Receive:{1}/s>>>", FormatBytes( bytesSend / timeElapsed) , FormatBytes( bytesReceive / timeElapsed));
            Reset();
        }
    }


}
