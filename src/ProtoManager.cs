/*
 * Builds the proto tables that PomeloClientManager.InitProtos hands to a client, working from raw
 * proto JSON. InitOrignalProtos stores the raw inputs in static fields and then calls parseProtos.
 * parseProtos numbers names into dict and rewrites each client and server message through
 * parseProtoObject. Everything is static and shared, so a second call replaces all the tables.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJson;
using System;

class ProtoManager
{
    /// <summary>
    /// Maps names to 1-based IDs: the client proto keys in ordinal order come first, then the
    /// entries of the raw dict array in their given order.
    /// </summary>
    public static JsonObject dict;
    public static JsonObject clientProtos;
    public static JsonObject serverProtos;

    /// <summary>
    /// The raw inputs are kept as passed, but parseProtos adds a msgID field to some of the server
    /// message objects.
    /// </summary>
    public static JsonObject orginalClientProtos;
    public static JsonObject orginalServerProtos;
    public static JsonArray orginalDict;

    //将proto中message节点的数据，按Pomelo Proto.json的通讯协议重新整理构建
    //特别注意，<key,value>中的key都是int型id，而不是数组的下标
    static JsonObject parseProtoObject(JsonObject jsonObject)
    {
        // A field key such as "required string name" with the value 1 becomes result["name"] =
        // {option: "required", type: "string", tag: 1}, plus __tags["1"] = "name". Nested messages
        // go under __messages.
        JsonObject result = new JsonObject();
        JsonObject messages = new JsonObject();
        JsonObject tags = new JsonObject();
        foreach (string itemKey in jsonObject.Keys)
        {
            object item = jsonObject[itemKey];
            string[] arrayStr = itemKey.Split(' ');
            switch (arrayStr[0])
            {
                case "optional":
                case "required":
                case "repeated":

                    // Field keys that do not have exactly three space-separated words are skipped.
                    if (arrayStr.Length != 3)
                        continue;
                    // When two fields share a tag, only the first one enumerated is kept.
                    if (tags.ContainsKey(item.ToString()))
                    {
                        continue;
                    }
                    JsonObject jobj = new JsonObject();
                    jobj["option"] = arrayStr[0];
                    jobj["type"] = arrayStr[1];
                    jobj["tag"] = item;
                    result[arrayStr[2]] = jobj;
                    tags[item.ToString()] = arrayStr[2];
                    break;
                case "message":      //子消息
                    if (arrayStr.Length != 2)
                        continue;
                    // The value must be a JSON object; otherwise the as cast yields null and the
                    // recursive call fails.
                    messages[arrayStr[1]] = parseProtoObject(item as JsonObject);
                    break;
                default:
                    break;
            }
        }
        // These reserved keys are written last, so they overwrite any field that happens to have
        // the same name.
        result["__messages"] = messages;
        result["__tags"] = tags;
        return result;
    }

    public static void InitOrignalProtos(JsonObject _clientProto, JsonObject _serverProto, JsonArray _dict)
    {
        orginalClientProtos = _clientProto;
        orginalServerProtos = _serverProto;
        orginalDict = _dict;
        parseProtos();
    }

    static void parseProtos()
    {
        List<string> sortedKey = new List<string>();
        foreach (string key in orginalClientProtos.Keys)
        {
            sortedKey.Add(key);
        }
        // Ordinal comparison keeps the IDs the same whatever the culture. For example, "b.x" and
        // "a.y" get IDs 2 and 1, and the dict entries continue from 3.
        sortedKey.Sort((string x, string y) =>
        {
            return string.Compare(x, y, StringComparison.Ordinal);
        });

        for (int i = 0; i < orginalDict.Count; ++i)
        {
            string key = Convert.ToString(orginalDict[i]);
            sortedKey.Add(key);
        }

        dict = new JsonObject();
        clientProtos = new JsonObject();
        serverProtos = new JsonObject();
        for (int i = 0; i < sortedKey.Count; ++i)
        {
            // This is a dictionary Add, so each name may appear only once across the proto keys
            // and the dict array together.
            dict.Add(sortedKey[i], i + 1);
        }
        foreach (string key in orginalClientProtos.Keys)
        {
            JsonObject value = orginalClientProtos[key] as JsonObject;
            clientProtos[key] = parseProtoObject(value);
        }
        foreach (string key in orginalServerProtos.Keys)
        {
            JsonObject value = orginalServerProtos[key] as JsonObject;

            string[] typeName = key.Split(' ');
            string[] arrays = key.Split('.');
            // A msgID field is added only when the key has neither three space-separated words nor
            // exactly two dot-separated parts. For example, "connector.entryHandler.entry" gets
            // one, while "a.b" does not.
            if (typeName.Length != 3 && arrays.Length != 2)
            {
                // The tag is the count of fields before the addition plus one, so a message with 2
                // fields gets msgID as tag 3.
                value["optional uInt32 msgID"] = (value.Count + 1);
            }

            serverProtos[key] = parseProtoObject(value);
        }
    }
}
