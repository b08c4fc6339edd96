/*
 * Wraps a float together with a one-byte checksum of its bytes; every read or write through Val
 * recomputes the checksum and quits the application when it no longer matches the stored one. The
 * operators and implicit conversions all go through Val, so each arithmetic use runs the check.
 */
using System;
using UnityEngine;

public class SafeFloat
{
    private byte MyCRC;
    private float _MyValue;

    public SafeFloat() : this(0) { }

    public SafeFloat(float initialValue)
    {
        _MyValue = initialValue;
        MyCRC = MakeCRC(initialValue);
    }

    public float Val
    {
        get
        {
            if (MyCRC != MakeCRC(_MyValue))
            {
                // Application.Quit does not stop the running code, so the getter still returns 0
                // to its caller.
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
                // On a mismatch the new value is discarded and the old one stays.
                Application.Quit();
            }
            else
            {
                _MyValue = value;
                MyCRC = MakeCRC(_MyValue);
            }
        }
    }

    byte MakeCRC(float myFloat)
    {
        byte[] M = BitConverter.GetBytes(myFloat);
        // Weighted sum of the four bytes mod 255; for 1.0f the bytes on a little-endian platform
        // are 00 00 80 3F, giving (0 + 0 + 128 + 63) % 255 = 191.
        return (byte)((2 * M[0] + 2 * M[1] + M[2] + M[3]) % 255);
    }


    public static bool operator <(SafeFloat a, float b) { return (a.Val < b); }

    public static bool operator >(SafeFloat a, float b) { return (a.Val > b); }

    public static float operator +(SafeFloat a, float b) { return a.Val + b; }

    public static float operator -(SafeFloat a, float b) { return a.Val - b; }

    public static float operator /(SafeFloat a, float b) { return a.Val / b; }

    /// <summary>
    /// Each conversion from float allocates a new SafeFloat, so assigning a float to a SafeFloat
    /// variable replaces the object instead of setting Val.
    /// </summary>
    public static implicit operator SafeFloat(float a) { return new SafeFloat(a); }

    public static implicit operator float(SafeFloat a) { return a.Val; }

    public override string ToString()
    {
        return this.Val.ToString();
    }
}
