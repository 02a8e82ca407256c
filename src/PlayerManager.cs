using System;

/// <summary>
/// Rules of the online match that every player follows.
/// </summary>
[Serializable]
public class PlayerManager
{
    public bool fishFights;
    public bool battleMode;
}
