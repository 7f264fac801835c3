/*
 * Plain data shapes that Json.NET fills from the role and product tables; DataManager reads these
 * public fields to build Role and Product objects.
 */
using System.Collections.Generic;

public class RoleData
{
    public RoleItem[] list;
}

public class RoleItem
{
    public string id;
    public string name;
    public bool isFeMale;
    public string image;
    public int quality;

    public int hp;
    public int ap;
    // 装备传Id
    public string weapon;
    public string armor;
    // 缘组
    public Dictionary<string, string> relates;
    public int realm;
    public string talent;
}

public class ProductData
{
    public ProductItem[] list;
}
