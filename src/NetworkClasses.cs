/*
 * Serializes the game's network messages for Unity's UNET layer and converts a host record to and
 * from colon-delimited text. The array extension methods frame each array as a ushort count
 * followed by its elements. The message classes call these helpers or the writer directly, and
 * each Deserialize must read the same fields, in the same order and encoding, as its Serialize
 * wrote them. HostData stands apart from the messages: ToString builds a positional text record
 * that FromString parses back, field by field.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Networking;

/************************************************
 * Array Helpers
 ************************************************/
public static class NetworkArrayExtensions
{
    /// <summary>
    /// Writes a ushort count, then each element. A null array is written as count 0, so the
    /// matching reader returns an empty array rather than null. The float, int and string helpers
    /// below use the same framing.
    /// </summary>
    public static void WriteVector3Array(this NetworkWriter writer, Vector3[] values) {
        if (values == null) {
            writer.Write((ushort)0);
            return;
        }
        writer.Write((ushort)values.Length);
        for (int i = 0; i < values.Length; i++)
            writer.Write(values[i]);
    }

    /// <summary>
    /// Reads the count and then exactly that many elements, so it must run at the stream position
    /// where the matching writer ran. A count of 0 gives an empty array.
    /// </summary>
    public static Vector3[] ReadVector3Array(this NetworkReader reader) {
        int count = reader.ReadUInt16();
        Vector3[] values = new Vector3[count];
        for (int i = 0; i < count; i++)
            values[i] = reader.ReadVector3();
        return values;
    }

    public static void WriteFloatArray(this NetworkWriter writer, float[] values) {
        if (values == null) {
            writer.Write((ushort)0);
            return;
        }
        writer.Write((ushort)values.Length);
        for (int i = 0; i < values.Length; i++)
            writer.Write(values[i]);
    }

    public static float[] ReadFloatArray(this NetworkReader reader) {
        int count = reader.ReadUInt16();
        float[] values = new float[count];
        for (int i = 0; i < count; i++)
            values[i] = reader.ReadSingle();
        return values;
    }

    /// <summary>
    /// Uses the packed variable-length encoding, where small non-negative values take fewer bytes.
    /// A negative int is reinterpreted as uint: -1 becomes 0xFFFFFFFF and takes the longest form.
    /// The unchecked cast in ReadIntArray turns it back into -1.
    /// </summary>
    public static void WriteIntArray(this NetworkWriter writer, int[] values) {
        if (values == null) {
            writer.Write((ushort)0);
            return;
        }
        writer.Write((ushort)values.Length);
        for (int i = 0; i < values.Length; i++)
            writer.WritePackedUInt32((uint)values[i]);
    }

    public static int[] ReadIntArray(this NetworkReader reader) {
        int count = reader.ReadUInt16();
        int[] values = new int[count];
        for (int i = 0; i < count; i++)
            values[i] = (int)reader.ReadPackedUInt32();
        return values;
    }

    public static void WriteStringArray(this NetworkWriter writer, string[] values) {
        if (values == null) {
            writer.Write((ushort)0);
            return;
        }
        writer.Write((ushort)values.Length);
        for (int i = 0; i < values.Length; i++)
            writer.Write(values[i]);
    }

    public static string[] ReadStringArray(this NetworkReader reader) {
        int count = reader.ReadUInt16();
        string[] values = new string[count];
        for (int i = 0; i < count; i++)
            values[i] = reader.ReadString();
        return values;
    }
}

/************************************************
 * Battle Mode Sync Message
 ************************************************/
public class BattleModeSyncMessage : MessageBase
{
    public byte currentState;
    public int currentAreaIndex;
    public float currentTime;

    /// <summary>
    /// The state byte is widened and sent packed. The order state, area index, time must match
    /// Deserialize exactly.
    /// </summary>
    public override void Serialize(NetworkWriter writer) {
        writer.WritePackedUInt32(currentState);
        writer.WritePackedUInt32((uint)currentAreaIndex);
        writer.Write(currentTime);
    }

    public override void Deserialize(NetworkReader reader) {
        // Narrowing back to byte loses nothing when the sender wrote a byte value.
        currentState = (byte)reader.ReadPackedUInt32();
        // A negative index such as -1 survives the round trip, because both casts reinterpret the
        // same 32 bits.
        currentAreaIndex = (int)reader.ReadPackedUInt32();
        currentTime = reader.ReadSingle();
    }
}

/************************************************
 * Battle Area Message
 ************************************************/
public class BattleAreaMessage : MessageBase
{
    public Vector3[] areas_center;
    public float[] areas_radius;
    public byte currentState;
    public int currentAreaIndex;
    public float currentMoveTime;

    /// <summary>
    /// Centers and radii each carry their own length prefix, so nothing in this format ties their
    /// two counts together.
    /// </summary>
    public override void Serialize(NetworkWriter writer) {
        writer.WriteVector3Array(areas_center);
        writer.WriteFloatArray(areas_radius);
        writer.WritePackedUInt32(currentState);
        writer.WritePackedUInt32((uint)currentAreaIndex);
        writer.Write(currentMoveTime);
    }

    public override void Deserialize(NetworkReader reader) {
        areas_center = reader.ReadVector3Array();
        areas_radius = reader.ReadFloatArray();
        currentState = (byte)reader.ReadPackedUInt32();
        currentAreaIndex = (int)reader.ReadPackedUInt32();
        currentMoveTime = reader.ReadSingle();
    }
}

/************************************************
 * Chat Message
 ************************************************/
public class ChatMessage : MessageBase
{
    public string sender;
    public string message;
    public ChatMessageType type;

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(sender);
        writer.Write(message);
        // The enum goes out as a fixed 4-byte int. On reading, any int value casts to
        // ChatMessageType without error, even one the enum does not name.
        writer.Write((int)type);
    }

    public override void Deserialize(NetworkReader reader)
    {
        sender = reader.ReadString();
        message = reader.ReadString();
        type = (ChatMessageType)reader.ReadInt32();
    }
}

/************************************************
 * Sync Fishing State Message
 ************************************************/
public class SyncFishingStateMessage : MessageBase
{
    public string[] playerNames;
    public int playerFishingFlag;

    public override void Serialize(NetworkWriter writer)
    {
        // The names array is length-prefixed, and the flag follows as a packed value.
        writer.WriteStringArray(playerNames);
        writer.WritePackedUInt32((uint)playerFishingFlag);
    }

    public override void Deserialize(NetworkReader reader)
    {
        playerNames = reader.ReadStringArray();
        playerFishingFlag = (int)reader.ReadPackedUInt32();
    }
}

/************************************************
 * Sync Caught Fishes Message
 ************************************************/
public class SyncCaughtFishesMessage : MessageBase
{
    public int[] types;
    public float[] sizes;
    public string[] playerNames;

    public override void Serialize(NetworkWriter writer)
    {
        // The three arrays are written one after another, each with its own count. Equal lengths
        // are not enforced here.
        writer.WriteIntArray(types);
        writer.WriteFloatArray(sizes);
        writer.WriteStringArray(playerNames);
    }

    public override void Deserialize(NetworkReader reader)
    {
        types = reader.ReadIntArray();
        sizes = reader.ReadFloatArray();
        playerNames = reader.ReadStringArray();
    }
}

/************************************************
 * Player Prefab Message
 ************************************************/
public class PlayerPrefabMessage : MessageBase
{
    public string playerPrefab;
    public Vector3 startPos;
    public string name;
    public string colorHex;
    public string hatID;

    public override void Serialize(NetworkWriter writer)
    {
        // Five fields in fixed order. Deserialize reads string, vector, string, string, string in
        // the same sequence.
        writer.Write(playerPrefab);
        writer.Write(startPos);
        writer.Write(name);
        writer.Write(colorHex);
        writer.Write(hatID);
    }

    public override void Deserialize(NetworkReader reader)
    {
        playerPrefab = reader.ReadString();
        startPos = reader.ReadVector3();
        name = reader.ReadString();
        colorHex = reader.ReadString();
        hatID = reader.ReadString();
    }
}

/************************************************
 * Competition Setup Message
 ************************************************/
public class CompetitionSetupMessage : MessageBase
{
    public string level;
    public TimeOfDay timeOfDay;
    public CompetitionType competitionType;
    public Season season;
    public int competitionTime;
    public bool hasStarted;
    public int maxPlayers;
    public bool fishFights;
    public bool battleMode;

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(level);
        // The three enums are sent as fixed 4-byte ints, while the time and player counts use the
        // packed encoding.
        writer.Write((int)timeOfDay);
        writer.Write((int)competitionType);
        writer.Write((int)season);
        writer.WritePackedUInt32((uint)competitionTime);
        writer.Write(hasStarted);
        writer.WritePackedUInt32((uint)maxPlayers);
        writer.Write(fishFights);
        writer.Write(battleMode);
    }

    public override void Deserialize(NetworkReader reader)
    {
        level = reader.ReadString();
        timeOfDay = (TimeOfDay)reader.ReadInt32();
        competitionType = (CompetitionType)reader.ReadInt32();
        season = (Season)reader.ReadInt32();
        competitionTime = (int)reader.ReadPackedUInt32();
        hasStarted = reader.ReadBoolean();
        maxPlayers = (int)reader.ReadPackedUInt32();
        fishFights = reader.ReadBoolean();
        battleMode = reader.ReadBoolean();
    }
}

/************************************************
 * Lobby Ready Message
 ************************************************/
public class LobbyReadyMessage : MessageBase
{
    public uint playerNetID;
    public bool ready;

    public override void Serialize(NetworkWriter writer)
    {
        // The net ID is packed, so small IDs cost fewer bytes.
        writer.WritePackedUInt32(playerNetID);
        writer.Write(ready);
    }

    public override void Deserialize(NetworkReader reader)
    {
        playerNetID = reader.ReadPackedUInt32();
        ready = reader.ReadBoolean();
    }
}

/************************************************
 * Host Data
 ************************************************/
[System.Serializable]
public struct HostData
{
    public string ip;
    public string name;
    public string map;
    public int gameMode;
    public string season;
    public string dayTime;
    public int players;
    public int maxPlayers;
    public string time;
    public string password;
    public int port;
    public int ping;
    public int version;
    public ulong id;

    /// <summary>
    /// A struct constructor has to assign every field. Strings start empty here rather than null,
    /// unlike the default(HostData) that FromString starts from.
    /// </summary>
    public HostData(string ip, int port)
    {
        this.port = port;
        this.ip = ip;
        name = map = season = dayTime = time = password = string.Empty;
        gameMode = players = maxPlayers = ping = version = 0;
        id = 0;
    }

    /// <summary>
    /// Builds the record that FromString reads back. The password field carries the ToHash result,
    /// not the password itself, and is empty when the password is null or empty.
    /// </summary>
    public override string ToString() {
        string passwordHash = string.IsNullOrEmpty(password) ? string.Empty : password.ToHash();
        string timeText = time;

        // gameMode 1 shows "-" for time. Otherwise, once LevelScene.HasStarted is true, the field
        // shows whole minutes left, then "/", then time. Example: timeLeft 125.7 casts to 125,
        // integer division by 60 gives 2, and with time "10" the field reads "2/10".
        if (gameMode == 1) {
            timeText = "-";
        } else if (LevelScene.HasStarted) {
            timeText = ((int)Game.CurrentCompetition.timeLeft / 60).ToString() + "/" + time;
        }

        // Thirteen fields at indices 0 to 12, each followed by a colon. Splitting therefore yields
        // fourteen pieces, and FromString ignores the last one, which is empty.
        return string.Format("{0}:{1}:{2}:{3}:{4}:{5}:{6}:{7}:{8}:{9}:{10}:{11}:{12}:", ip, name, map, gameMode, season, dayTime, players, maxPlayers, timeText, port, id, passwordHash, version);
    }

    /// <summary>
    /// A multi-line listing of the fields for display. It leaves out password and ping.
    /// </summary>
    public string ToStringExtended() {
        return string.Format("ip:{0}\nname:{1}\nmap:{2}\ngameMode:{3}\nseason:{4}\ndayTime:{5}\nplayers:{6}\nmaxPlayers:{7}\ntime:{8}\nport:{9}\nid:{10}\nversion{11}", ip, name, map, gameMode, season, dayTime, players, maxPlayers, time, port, id, version);
    }

    /// <summary>
    /// Parses purely by position. Missing trailing fields keep their defaults: null strings and
    /// zero numbers. A present but empty or non-numeric field in a Convert.ToInt32 or ToInt64 slot
    /// throws FormatException.
    /// </summary>
    public static HostData FromString(string host) {
        HostData result = new HostData();
        string[] hostDatas = host.Split(':');
        if (hostDatas.Length > 0)
            result.ip = hostDatas[0];
        if (hostDatas.Length > 1)
            result.name = hostDatas[1];
        if (hostDatas.Length > 2)
            result.map = hostDatas[2];
        if (hostDatas.Length > 3)
            result.gameMode = System.Convert.ToInt32(hostDatas[3]);
        if (hostDatas.Length > 4)
            result.season = hostDatas[4];
        if (hostDatas.Length > 5)
            result.dayTime = hostDatas[5];
        if (hostDatas.Length > 6)
            result.players = System.Convert.ToInt32(hostDatas[6]);
        if (hostDatas.Length > 7)
            result.maxPlayers = System.Convert.ToInt32(hostDatas[7]);
        if (hostDatas.Length > 8)
            result.time = hostDatas[8];
        if (hostDatas.Length > 9)
            result.port = System.Convert.ToInt32(hostDatas[9]);
        // Parsed as a signed 64-bit value, then reinterpreted as ulong.
        if (hostDatas.Length > 10)
            result.id = (ulong)System.Convert.ToInt64(hostDatas[10]);
        // Stores the text as received, which is the hash when the record came from ToString.
        // Carriage returns and line feeds are stripped from both ends.
        if (hostDatas.Length > 11)
            result.password = hostDatas[11].Trim(new char[] { '\n', '\r' });
        if (hostDatas.Length > 12)
        {
            // TryParse does not throw. A bad version field leaves version at 0 from the default,
            // unlike the numeric fields above, which throw.
            int ver = -1;
            if (int.TryParse(hostDatas[12], out ver))
            {
                result.version = ver;
            }
        }
        return result;
    }
}
