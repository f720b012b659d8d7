/*
 * Holds four unsigned 32-bit values, A to D, as one serializable value.
 */
using System;

[Serializable()]
internal struct ABCDStruct
{
public uint A;
public uint B;
public uint C;
public uint D;
}
