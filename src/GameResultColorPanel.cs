using UnityEngine;
using UnityEngine.UI;


public class GameResultColorPanel : MonoBehaviour {

	public Color colorWhite = new Color(1, 1, 1, 1);
    public Color colorGray = new Color(0,0,0,0.2f);

    /// <summary>
    /// Every color list uses the same index order, so an index picks the matching category in each
    /// list.
    /// </summary>
    public Color[] colorBGList;//背景色, 蓝色(技巧), 橙色(方块), 紫色(全队), 粉色(总评分), 青色(敬请期待), 红色(完美)
    public Color[] colorBGLightList;// 背景色浅色模式, 蓝色(技巧), 橙色(方块), 紫色(全队), 粉色(总评分), 青色(敬请期待), 红色(完美)
    public Color[] colorNameBarList;//分数条的颜色, 蓝色(技巧), 橙色(方块), 紫色(全队), 粉色(总评分), 青色(敬请期待), 红色(完美)
    public Color[] colorNameBarLightList;//分数条的颜色, 浅色模式, 蓝色(技巧), 橙色(方块), 紫色(全队), 粉色(总评分), 青色(敬请期待), 红色(完美)
    public Color[] colorLineList;// 名字边框分割线颜色

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
