using System;

/// <summary>
/// A float that game data keeps in this wrapper; it holds the plain value and converts both ways.
/// </summary>
[Serializable]
public struct EncryptedFloat : IEquatable<EncryptedFloat>
{
    private float value;

    public EncryptedFloat(float value)
    {
        this.value = value;
    }

    public static implicit operator EncryptedFloat(float value)
    {
        return new EncryptedFloat(value);
    }

    public static implicit operator float(EncryptedFloat encrypted)
    {
        return encrypted.value;
    }

    public bool Equals(EncryptedFloat other)
    {
        return value.Equals(other.value);
    }

    public override bool Equals(object obj)
    {
        return obj is EncryptedFloat && Equals((EncryptedFloat)obj);
    }

    public override int GetHashCode()
    {
        return value.GetHashCode();
    }

    public override string ToString()
    {
        return value.ToString();
    }
}

/// <summary>
/// An int that game data keeps in this wrapper; it holds the plain value and converts both ways.
/// </summary>
[Serializable]
public struct EncryptedInt : IEquatable<EncryptedInt>
{
    private int value;

    public EncryptedInt(int value)
    {
        this.value = value;
    }

    public static implicit operator EncryptedInt(int value)
    {
        return new EncryptedInt(value);
    }

    public static implicit operator int(EncryptedInt encrypted)
    {
        return encrypted.value;
    }

    public bool Equals(EncryptedInt other)
    {
        return value == other.value;
    }

    public override bool Equals(object obj)
    {
        return obj is EncryptedInt && Equals((EncryptedInt)obj);
    }

    public override int GetHashCode()
    {
        return value;
    }

    public override string ToString()
    {
        return value.ToString();
    }
}
