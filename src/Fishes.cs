using System;

/// <summary>
/// The fish species, one bit each, so that a set of species fits in one value.
/// </summary>
[Flags]
public enum Fishes
{
    Perch = 1 << 0,
    Ruffe = 1 << 1,
    Pike = 1 << 2,
    Brown_Trout = 1 << 3,
    Brook_Trout = 1 << 4,
    Rainbow_Trout = 1 << 5,
    Salmon = 1 << 6,
    Smelt = 1 << 7,
    Largemouth_Bass = 1 << 8,
    Smallmouth_Bass = 1 << 9,
    Sturgeon = 1 << 10,
    Rudd = 1 << 11,
    Roach = 1 << 12,
}
