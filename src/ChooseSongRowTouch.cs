/*
 * Sets up the header of a touch catalog row: after the base row setup, it turns on one title
 * object chosen by the catalog name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseSongRowTouch : ChooseSongRowMobile
{
    [SerializeField]
    private Text styleText;
    [SerializeField]
    private GameObject titleHot;
    [SerializeField]
    private GameObject titleCold;
    [SerializeField]
    private GameObject titleEnergetic;
    [SerializeField]
    private GameObject titleClassic;
    public override void Init(string catalog, int catalogIndex)
    {
        base.Init(catalog,catalogIndex);
        // The first name is tested by itself, and the other three names form one else-if chain;
        // any other catalog name turns on no title.
        if (catalog== "经典")
        {
            titleClassic.SetActive(true);
        }
        if (catalog == "潮流")
        {
            titleCold.SetActive(true);
        }
        else if (catalog == "活力")
        {
            titleEnergetic.SetActive(true);
        }
        else if (catalog == "热情")
        {
            titleHot.SetActive(true);
        }
    }

    Color getColorFromRGB(int r,int g,int b)
    {
        return new Color(r / 255.0f, g / 255.0f, b / 255.0f);
    }
}
