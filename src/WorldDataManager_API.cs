using UnityEngine;

/// <summary>
/// The block-map API's record. Its members are properties, as System.Text.Json writes them.
/// </summary>
public class WorldDataManager_API : MonoBehaviour
{
    public class MetaBlock
    {
        public int data_id { get; set; }
        public int item_category { get; set; }
        public string item_uid { get; set; }
        public string item_owner { get; set; }
        public string email { get; set; }
        public string item_name { get; set; }
        public string item_url { get; set; }
        public int pay { get; set; }
        public int wx { get; set; }
        public int wy { get; set; }
        public int wz { get; set; }
        public int coordinate { get; set; }
        public string img_url { get; set; }

        public ItemCoordinate item_coordinate { get; set; }
        public ItemBuyUrl item_buy_url { get; set; }
        public ItemSecret item_secret { get; set; }
    }

    public class ItemCoordinate
    {
    }

    /// <summary>
    /// The links that the link service hands back for the item.
    /// </summary>
    public class ItemBuyUrl
    {
        public string buy_url { get; set; }
        public int pre_id { get; set; }
        public string pre_url { get; set; }
    }

    public class ItemSecret
    {
    }
}
