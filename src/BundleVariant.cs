using UnityEngine;
using LitJson;

/// <summary>
/// 资源类型
/// </summary>
public class BDCatalog
{
    //载入素材
    public const string catalog_songdata = "songdata/";
    //图片素材
    public const string catalog_artworks = "artworks/";
}

/// <summary>
/// 包变体
/// </summary>
public class BDVariants
{
}
