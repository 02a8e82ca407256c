/// <summary>
/// Holds a map's id together with its name.
/// </summary>
public class MapInformation
{
    public string mapId;
    public string mapName;

    public MapInformation(string mapId, string mapName)
    {
        this.mapId = mapId;
        this.mapName = mapName;
    }
}
