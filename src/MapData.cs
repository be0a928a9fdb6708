using System;
using System.Xml;

/// <summary>
/// One record of the world map: a build stored at a cell, as the web backend keeps it.
/// </summary>
[Serializable]
public class MapData
{
    public string item_name;
    public string item_category;
    public string item_owner;
    public string user_uid;
    public string email;
    public int pay;
    public string preitem_url;
    public int coordinate_x;
    public int coordinate_y;
    public int coordinate_z;
    public string img_url;
    public string item_url;

    [NonSerialized]
    public XmlDocument xml;
}
