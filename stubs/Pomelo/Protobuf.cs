// Stand-in for pomelo-unityclient's Protobuf (MsgEncoder/MsgDecoder): pomelo-protobuf bodies encoded and decoded by the parsed proto tables.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SimpleJson;

namespace Pomelo.DotNetClient
{
    /// <summary>
    /// A proto is the parsed form (as src/ProtoManager.cs builds it): field name to
    /// {option, type, tag}, plus "__messages" (nested message protos by type name) and "__tags"
    /// (tag, as a string, to field name). As in pomelo-protobuf, int32 and sInt32 are both zigzag
    /// varints, and a repeated simple field is written once as tag, element count, then the values.
    /// Decoded numbers are uint (uInt32), int (int32, sInt32), float and double.
    /// </summary>
    public static class Protobuf
    {
        public static byte[] Encode(JsonObject proto, JsonObject msg)
        {
            MemoryStream buffer = new MemoryStream();
            List<JsonObject> scope = new List<JsonObject>();
            EncodeMessage(buffer, proto, scope, msg);
            return buffer.ToArray();
        }

        public static JsonObject Decode(JsonObject proto, byte[] data, int offset, int count)
        {
            int position = offset;
            List<JsonObject> scope = new List<JsonObject>();
            return DecodeMessage(data, ref position, offset + count, proto, scope);
        }

        private static bool IsSimpleType(string type)
        {
            return type == "uInt32" || type == "sInt32" || type == "int32" || type == "float" || type == "double";
        }

        private static int WireType(string type)
        {
            switch (type)
            {
                case "uInt32":
                case "sInt32":
                case "int32":
                    return 0;
                case "double":
                    return 1;
                case "float":
                    return 5;
                default:
                    return 2;
            }
        }

        // The nested proto of a message type: from the innermost enclosing proto outwards.
        private static JsonObject FindMessage(List<JsonObject> scope, string type)
        {
            for (int i = scope.Count - 1; i >= 0; i--)
            {
                JsonObject messages;
                if (scope[i].TryGetValue<JsonObject>("__messages", out messages))
                {
                    JsonObject found;
                    if (messages.TryGetValue<JsonObject>(type, out found))
                    {
                        return found;
                    }
                }
            }
            throw new InvalidDataException("Pomelo protobuf: unknown message type " + type);
        }

        private static void EncodeMessage(Stream buffer, JsonObject proto, List<JsonObject> scope, JsonObject msg)
        {
            scope.Add(proto);
            foreach (KeyValuePair<string, object> pair in msg)
            {
                JsonObject field;
                if (pair.Value == null || pair.Key.StartsWith("__") || !proto.TryGetValue<JsonObject>(pair.Key, out field))
                {
                    continue;
                }
                string option = Convert.ToString(field["option"]);
                string type = Convert.ToString(field["type"]);
                int tag = Convert.ToInt32(field["tag"]);
                if (option == "repeated")
                {
                    IList list = pair.Value as IList;
                    if (list == null || list.Count == 0)
                    {
                        continue;
                    }
                    if (IsSimpleType(type))
                    {
                        WriteVarint(buffer, (ulong)((tag << 3) | WireType(type)));
                        WriteVarint(buffer, (ulong)list.Count);
                        foreach (object item in list)
                        {
                            EncodeValue(buffer, type, item, scope);
                        }
                    }
                    else
                    {
                        foreach (object item in list)
                        {
                            WriteVarint(buffer, (ulong)((tag << 3) | WireType(type)));
                            EncodeValue(buffer, type, item, scope);
                        }
                    }
                }
                else
                {
                    WriteVarint(buffer, (ulong)((tag << 3) | WireType(type)));
                    EncodeValue(buffer, type, pair.Value, scope);
                }
            }
            scope.RemoveAt(scope.Count - 1);
        }

        private static void EncodeValue(Stream buffer, string type, object value, List<JsonObject> scope)
        {
            switch (type)
            {
                case "uInt32":
                    WriteVarint(buffer, (uint)Convert.ToInt64(value));
                    break;
                case "int32":
                case "sInt32":
                    {
                        int n = Convert.ToInt32(value);
                        WriteVarint(buffer, (uint)((n << 1) ^ (n >> 31)));
                    }
                    break;
                case "float":
                    {
                        byte[] bytes = new byte[4];
                        BinaryPrimitives.WriteSingleLittleEndian(bytes, Convert.ToSingle(value));
                        buffer.Write(bytes, 0, 4);
                    }
                    break;
                case "double":
                    {
                        byte[] bytes = new byte[8];
                        BinaryPrimitives.WriteDoubleLittleEndian(bytes, Convert.ToDouble(value));
                        buffer.Write(bytes, 0, 8);
                    }
                    break;
                case "string":
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(Convert.ToString(value));
                        WriteVarint(buffer, (ulong)bytes.Length);
                        buffer.Write(bytes, 0, bytes.Length);
                    }
                    break;
                default:
                    {
                        JsonObject subProto = FindMessage(scope, type);
                        JsonObject subMsg = value as JsonObject;
                        if (subMsg == null)
                        {
                            throw new InvalidDataException("Pomelo protobuf: a " + type + " value must be a JsonObject");
                        }
                        MemoryStream sub = new MemoryStream();
                        EncodeMessage(sub, subProto, scope, subMsg);
                        WriteVarint(buffer, (ulong)sub.Length);
                        sub.WriteTo(buffer);
                    }
                    break;
            }
        }

        private static JsonObject DecodeMessage(byte[] data, ref int position, int end, JsonObject proto, List<JsonObject> scope)
        {
            scope.Add(proto);
            JsonObject msg = new JsonObject();
            JsonObject tags;
            proto.TryGetValue<JsonObject>("__tags", out tags);
            while (position < end)
            {
                ulong head = ReadVarint(data, ref position, end);
                int tag = (int)(head >> 3);
                int wire = (int)(head & 7);
                object nameObj = null;
                JsonObject field = null;
                if (tags == null || !tags.TryGetValue(tag.ToString(), out nameObj) || !proto.TryGetValue<JsonObject>(Convert.ToString(nameObj), out field))
                {
                    SkipValue(data, ref position, end, wire);
                    continue;
                }
                string name = Convert.ToString(nameObj);
                string option = Convert.ToString(field["option"]);
                string type = Convert.ToString(field["type"]);
                if (option == "repeated")
                {
                    JsonArray list;
                    if (!msg.TryGetValue<JsonArray>(name, out list))
                    {
                        list = new JsonArray();
                        msg[name] = list;
                    }
                    if (IsSimpleType(type))
                    {
                        ulong count = ReadVarint(data, ref position, end);
                        for (ulong i = 0; i < count; i++)
                        {
                            list.Add(DecodeValue(data, ref position, end, type, scope));
                        }
                    }
                    else
                    {
                        list.Add(DecodeValue(data, ref position, end, type, scope));
                    }
                }
                else
                {
                    msg[name] = DecodeValue(data, ref position, end, type, scope);
                }
            }
            scope.RemoveAt(scope.Count - 1);
            return msg;
        }

        private static object DecodeValue(byte[] data, ref int position, int end, string type, List<JsonObject> scope)
        {
            switch (type)
            {
                case "uInt32":
                    return (uint)ReadVarint(data, ref position, end);
                case "int32":
                case "sInt32":
                    {
                        uint n = (uint)ReadVarint(data, ref position, end);
                        return (int)(n >> 1) ^ -(int)(n & 1);
                    }
                case "float":
                    {
                        Need(position, 4, end);
                        float f = BinaryPrimitives.ReadSingleLittleEndian(new ReadOnlySpan<byte>(data, position, 4));
                        position += 4;
                        return f;
                    }
                case "double":
                    {
                        Need(position, 8, end);
                        double d = BinaryPrimitives.ReadDoubleLittleEndian(new ReadOnlySpan<byte>(data, position, 8));
                        position += 8;
                        return d;
                    }
                case "string":
                    {
                        int length = (int)ReadVarint(data, ref position, end);
                        Need(position, length, end);
                        string s = Encoding.UTF8.GetString(data, position, length);
                        position += length;
                        return s;
                    }
                default:
                    {
                        JsonObject subProto = FindMessage(scope, type);
                        int length = (int)ReadVarint(data, ref position, end);
                        Need(position, length, end);
                        int subEnd = position + length;
                        JsonObject sub = DecodeMessage(data, ref position, subEnd, subProto, scope);
                        position = subEnd;
                        return sub;
                    }
            }
        }

        private static void SkipValue(byte[] data, ref int position, int end, int wire)
        {
            switch (wire)
            {
                case 0:
                    ReadVarint(data, ref position, end);
                    break;
                case 1:
                    Need(position, 8, end);
                    position += 8;
                    break;
                case 5:
                    Need(position, 4, end);
                    position += 4;
                    break;
                default:
                    int length = (int)ReadVarint(data, ref position, end);
                    Need(position, length, end);
                    position += length;
                    break;
            }
        }

        private static void Need(int position, int count, int end)
        {
            if (count < 0 || position + count > end)
            {
                throw new InvalidDataException("Pomelo protobuf: message is cut short");
            }
        }

        internal static void WriteVarint(Stream buffer, ulong value)
        {
            do
            {
                byte b = (byte)(value & 0x7F);
                value >>= 7;
                if (value != 0)
                {
                    b |= 0x80;
                }
                buffer.WriteByte(b);
            }
            while (value != 0);
        }

        internal static ulong ReadVarint(byte[] data, ref int position, int end)
        {
            ulong result = 0;
            int shift = 0;
            while (true)
            {
                if (position >= end || shift > 63)
                {
                    throw new InvalidDataException("Pomelo protobuf: bad varint");
                }
                byte b = data[position++];
                result |= (ulong)(b & 0x7F) << shift;
                if ((b & 0x80) == 0)
                {
                    return result;
                }
                shift += 7;
            }
        }
    }
}
