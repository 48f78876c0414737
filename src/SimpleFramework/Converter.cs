using UnityEngine;
using System;

namespace SimpleFramework
{
/// <summary>
/// Big-endian getters swap on little-endian hosts, and little-endian getters swap on big-endian
/// hosts. Otherwise the value passes through unchanged.
/// </summary>
public class Converter
{
    /// <summary>
    /// Converts the given int32 to a big-endian representation appropriate
    /// for the platform on which this code is running. That is, on a big-endian
    /// platform, the value is returned unchanged; on a little-endian platform
    /// (such as Intel), the bytes are swapped and the result returned.
    /// </summary>
    public static int GetBigEndian(int value)
    {
        if (BitConverter.IsLittleEndian)
        {
            return swapByteOrder(value);
        }
        else
        {
            return value;
        }
    }

    /// <summary>
    /// Converts the given uint16 to a big-endian representation appropriate
    /// for the platform on which this code is running. That is, on a big-endian
    /// platform, the value is returned unchanged; on a little-endian platform
    /// (such as Intel), the bytes are swapped and the result returned.
    /// </summary>
    public static ushort GetBigEndian(ushort value)
    {
        if (BitConverter.IsLittleEndian)
        {
            return swapByteOrder(value);
        }
        else
        {
            return value;
        }
    }

    /// <summary>
    /// Converts the given uint32 to a big-endian representation appropriate
    /// for the platform on which this code is running. That is, on a big-endian
    /// platform, the value is returned unchanged; on a little-endian platform
    /// (such as Intel), the bytes are swapped and the result returned.
    /// </summary>
    public static uint GetBigEndian(uint value)
    {
        if (BitConverter.IsLittleEndian)
        {
            return swapByteOrder(value);
        }
        else
        {
            return value;
        }
    }

    /// <summary>
    /// Converts the given int64 to a big-endian representation appropriate
    /// for the platform on which this code is running. That is, on a big-endian
    /// platform, the value is returned unchanged; on a little-endian platform
    /// (such as Intel), the bytes are swapped and the result returned.
    /// </summary>
    public static long GetBigEndian(long value)
    {
        if (BitConverter.IsLittleEndian)
        {
            return swapByteOrder(value);
        }
        else
        {
            return value;
        }
    }

    /// <summary>
    /// Converts the given double to a big-endian representation appropriate
    /// for the platform on which this code is running. That is, on a big-endian
    /// platform, the value is returned unchanged; on a little-endian platform
    /// (such as Intel), the bytes are swapped and the result returned.
    /// </summary>
    public static double GetBigEndian(double value)
    {
        if (BitConverter.IsLittleEndian)
        {
            return swapByteOrder(value);
        }
        else
        {
            return value;
        }
    }

    /// <summary>
    /// Float has no integer swap, so its four bytes are reversed directly. Example on a
    /// little-endian host: 1.0f has bytes 00 00 80 3F, and the result has bytes 3F 80 00 00. Like
    /// the double swap, the result is meant as raw bytes, not as a number.
    /// </summary>
    public static float GetBigEndian(float value)
    {
        if (BitConverter.IsLittleEndian)
        {
            byte[] dataBuffer = BitConverter.GetBytes(value);
            Array.Reverse(dataBuffer, 0, dataBuffer.Length);
            return BitConverter.ToSingle(dataBuffer, 0);
        }
        else
        {
            return value;
        }
    }

    /// <summary>
    /// Converts the given int32 to a little-endian representation appropriate
    /// for the platform on which this code is running. That is, on a little-endian
    /// platform (such as Intel), the value is returned unchanged; on a big-endian
    /// platform, the bytes are swapped and the result returned.
    /// </summary>
    public static int GetLittleEndian(int value)
    {
        if (BitConverter.IsLittleEndian)
        {
            return value;
        }
        else
        {
            return swapByteOrder(value);
        }
    }



    /// <summary>
    /// Converts the given uint32 to a little-endian representation appropriate
    /// for the platform on which this code is running. That is, on a little-endian
    /// platform (such as Intel), the value is returned unchanged; on a big-endian
    /// platform, the bytes are swapped and the result returned.
    /// </summary>
    public static uint GetLittleEndian(uint value)
    {
        if (BitConverter.IsLittleEndian)
        {
            return value;
        }
        else
        {
            return swapByteOrder(value);
        }
    }

    /// <summary>
    /// Converts the given uint16 to a little-endian representation appropriate
    /// for the platform on which this code is running. That is, on a little-endian
    /// platform (such as Intel), the value is returned unchanged; on a big-endian
    /// platform, the bytes are swapped and the result returned.
    /// </summary>
    public static ushort GetLittleEndian(ushort value)
    {
        if (BitConverter.IsLittleEndian)
        {
            return value;
        }
        else
        {
            return swapByteOrder(value);
        }
    }

    /// <summary>
    /// Converts the given double to a little-endian representation appropriate
    /// for the platform on which this code is running. That is, on a little-endian
    /// platform (such as Intel), the value is returned unchanged; on a big-endian
    /// platform, the bytes are swapped and the result returned.
    /// </summary>
    public static double GetLittleEndian(double value)
    {
        if (BitConverter.IsLittleEndian)
        {
            return value;
        }
        else
        {
            return swapByteOrder(value);
        }
    }

    private static int swapByteOrder(int value)
    {
        // Each term moves one byte into place, and the masks strip sign bits brought in by the
        // arithmetic shift. The top mask is a long so the constant fits, and the cast keeps the
        // low 32 bits. Example: 0x12345678 becomes 0x78563412.
        int result = (int)(0xff & (value >> 24) |
                   0xff00 & (value >> 8) |
                   0xff0000 & (value << 8) |
                   0xff000000L & (value << 24));
        return result;
    }

    private static long swapByteOrder(long value)
    {
        // Shifting as ulong brings in zeros instead of copies of the sign bit. Example:
        // 0x0102030405060708 becomes 0x0807060504030201.
        ulong uvalue = (ulong)value;
        ulong result = (0xff & (uvalue >> 56)) |
               (0xff00 & (uvalue >> 40)) |
               (0xff0000 & (uvalue >> 24)) |
               (0xff000000 & (uvalue >> 8)) |
               (0xff00000000 & (uvalue << 8)) |
               (0xff0000000000 & (uvalue << 24)) |
               (0xff000000000000 & (uvalue << 40)) |
               (0xff00000000000000 & (uvalue << 56));
        return (long)result;
    }

    private static ushort swapByteOrder(ushort value)
    {
        // The operands are promoted to int, and the mask and cast keep the result in 16 bits.
        // Example: 0x1234 becomes 0x3412.
        return (ushort)((0xff & (value >> 8)) |
                        (0xff00 & (value << 8)));
    }

    private static uint swapByteOrder(uint value)
    {
        // Example: 0xAABBCCDD becomes 0xDDCCBBAA.
        uint result = (0xff & (value >> 24)) |
                      (0xff00 & (value >> 8)) |
                      (0xff0000 & (value << 8)) |
                      (0xff000000 & (value << 24));
        return result;
    }


    private static double swapByteOrder(double value)
    {
        // The result is meant to be written out as raw bytes. As a number it bears no useful
        // relation to the input.
        byte[] dataBuffer = BitConverter.GetBytes(value);
        Array.Reverse(dataBuffer, 0, dataBuffer.Length);
        return BitConverter.ToDouble(dataBuffer, 0);
    }
}
}
