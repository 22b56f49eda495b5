/*
 * Clothing catalogue read from XML, with lookups by numeric index for hair and outfit
 * descriptions, hint location and creature name.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class ClothingInfoList
{
    public List<ClothingInfo> Infos = new List<ClothingInfo>();

    public ClothingInfoList LoadClothingData(TextAsset ta)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(ClothingInfoList));
        StringReader reader = new StringReader(ta.text);
        ClothingInfoList data = (ClothingInfoList)serializer.Deserialize(reader);
        reader.Close();
        return data;
    }

    /// <summary>
    /// Linear search by Index, not list position; the first match wins, and the literal "Error"
    /// comes back when no entry matches.
    /// </summary>
    public string GetHairDescription(int x)
    {
        foreach (ClothingInfo H in Infos)
        {
            if (H.Index == x)
            {
                return H.HairDescription;
            }
        }
        return ("Error");
    }

    public string GetOutfitDescription(int x)
    {
        foreach (ClothingInfo H in Infos)
        {
            if (H.Index == x)
            {
                return H.OutfitDescription;
            }
        }
        return ("Error");
    }

    /// <summary>
    /// Returns the HintLocation field of the entry.
    /// </summary>
    public string GetOutfitLocation(int x)
    {
        foreach (ClothingInfo H in Infos)
        {
            if (H.Index == x)
            {
                return H.HintLocation;
            }
        }
        return ("Error");
    }

    public string GetMonstermonName(int x)
    {
        foreach (ClothingInfo H in Infos)
        {
            if (H.Index == x)
            {
                return H.MonstermonName;
            }
        }
        return ("Error");
    }
}
/// <summary>
/// One catalogue row; Index is the lookup key used by every getter above.
/// </summary>
[System.Serializable]
public class ClothingInfo
{
    public int Index;
    public string HairDescription;
    public string OutfitDescription;
    public string MonstermonName;
    public string HintLocation;
}
