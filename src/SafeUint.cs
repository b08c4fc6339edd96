/*
 * Wraps a uint together with a one-byte checksum of its bytes, checked on every read and write of
 * Val, with a mismatch quitting the application. It offers only addition and subtraction with an
 * int and an implicit conversion from uint; with no conversion back, callers read Val to get the
 * number.
 */
using System;
using UnityEngine;

public class SafeUint
{
    private byte MyCRC;
    private uint _MyValue;

    public SafeUint() : this(0) { }

    public SafeUint(uint initialValue)
    {
        _MyValue = initialValue;
        MyCRC = MakeCRC(initialValue);
    }

    public uint Val
    {
        get
        {
            if (MyCRC != MakeCRC(_MyValue))
            {
                Application.Quit();
                return 0;
            }
            else
                return _MyValue;
        }

        set
        {
            if (MyCRC != MakeCRC(_MyValue))
            {
                Application.Quit();
            }
            else
            {
                _MyValue = value;
                MyCRC = MakeCRC(_MyValue);
            }
        }
    }

    byte MakeCRC(uint myUint)
    {
        byte[] M = BitConverter.GetBytes(myUint);
        // Same weighting as SafeInt: the second byte counts twice before the mod 255.
        return (byte)((M[0] + 2 * M[1] + M[2] + M[3]) % 255);
    }

    /// <summary>
    /// A uint plus an int is computed as long and then cast to int; e.g. Val 5 and b -7 give -2.
    /// </summary>
    public static int operator +(SafeUint a, int b) { return (int)(a.Val + b); }

    public static int operator -(SafeUint a, int b) { return (int)(a.Val - b); }

    public static implicit operator SafeUint(uint b) { return new SafeUint(b); }

    public override string ToString()
    {
        return this.Val.ToString();
    }
}
