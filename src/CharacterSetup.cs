/*
 * Holds the catalogs of customization assets and the player's owned and equipped item ids, reached
 * through a lazily created singleton. An item counts as owned when its id is in an owned list or
 * its catalog price is 0. Equip methods accept only owned ids, and the lookups fall back to the
 * first catalog entry. Save and Load move the equipped ids and owned lists through one
 * BinaryStorage section in a fixed order.
 */
using IceEngine;
using System.Collections.Generic;
using UnityEngine;

public class CharacterSetup : MonoBehaviour
{
    /// <summary>
    /// Only ids added through the Acquire methods are stored here, without duplicates. Free items
    /// are never added but still pass the Own checks through their price.
    /// </summary>
    private List<string> ownedHats = new List<string>();
    private List<string> ownedSkins = new List<string>();
    private List<string> ownedColors = new List<string>();
    private List<string> ownedCharms = new List<string>();
    /// <summary>
    /// Several lookups and fallbacks index element 0 of these arrays, so an empty catalog makes
    /// them throw.
    /// </summary>
    public CustomizationColor[] colors;
    public CustomizationSkin[] skins;
    public CustomizationHat[] hats;
    public CustomizationCharm[] charms;
    /// <summary>
    /// Each of these changes only through Load or an Equip method, and Equip methods require the id
    /// to be owned.
    /// </summary>
    private string equippedSkin;
    private string equippedHat;
    private string equippedColor;
    private string equippedCharm;
    public Sprite colorSprite;
    public Sprite missingSprite;
    private static CharacterSetup instance;

    public int HatCount { get { return hats.Length; } }
    public int ColorCount { get { return colors.Length; } }
    public static Vector3 HatPosition
    {
        get
        {
            return new Vector3(-0.1336f, 0.007f, 0.0043f);
        }
    }
    public static Quaternion HatRotation
    {
        get
        {
            return Quaternion.Euler(359.412f, 250.6015f, 270.0767f);
        }
    }
    /// <summary>
    /// On first access it instantiates the "CharacterSetup" prefab from Resources and parents it
    /// under the ScreenManager's transform. Unity's overloaded null check also treats a destroyed
    /// instance as null, so that case creates a fresh copy.
    /// </summary>
    public static CharacterSetup Instance
    {
        get
        {
            if (instance == null)
            {
                var go = Instantiate(Resources.Load("CharacterSetup")) as GameObject;
                go.transform.SetParent(ScreenManager.Instance.transform);
                instance = go.GetComponent<CharacterSetup>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Writes the four equipped ids, then each owned list as a count followed by its ids: skins,
    /// hats, colors, charms. Load reads in exactly this order, so any change here must be mirrored
    /// there.
    /// </summary>
    public void Save(BinaryStorage storage)
    {
        storage.Seek("CharacterCustomization", true);
        storage.Write(equippedSkin);
        storage.Write(equippedHat);
        storage.Write(equippedColor);
        storage.Write(equippedCharm);

        storage.Write(ownedSkins.Count);
        for (int i = 0; i < ownedSkins.Count; i++)
        {
            storage.Write(ownedSkins[i]);
        }
        storage.Write(ownedHats.Count);
        for (int i = 0; i < ownedHats.Count; i++)
        {
            storage.Write(ownedHats[i]);
        }
        storage.Write(ownedColors.Count);
        for (int i = 0; i < ownedColors.Count; i++)
        {
            storage.Write(ownedColors[i]);
        }
        storage.Write(ownedCharms.Count);
        for (int i = 0; i < ownedCharms.Count; i++)
        {
            storage.Write(ownedCharms[i]);
        }

        storage.Flush();
    }

    /// <summary>
    /// Each equipped id is read with a value passed to ReadString: a random free item for skin, hat
    /// and color, and an empty string for the charm. These random picks run on every Load, since
    /// the arguments are evaluated before the read.
    /// </summary>
    public void Load(BinaryStorage storage)
    {
        storage.Seek("CharacterCustomization");
        equippedSkin = storage.ReadString(GetRandomFreeSkin());
        equippedHat = storage.ReadString(GetRandomFreeHat());
        equippedColor = storage.ReadString(GetRandomFreeColor());
        equippedCharm = storage.ReadString(string.Empty);

        // Owned ids are appended to the existing lists, which are not cleared first.
        int amount = 0;
        amount = storage.ReadInt();
        for (int i = 0; i < amount; i++)
        {
            ownedSkins.Add(storage.ReadString());
        }
        amount = storage.ReadInt();
        for (int i = 0; i < amount; i++)
        {
            ownedHats.Add(storage.ReadString());
        }
        amount = storage.ReadInt();
        for (int i = 0; i < amount; i++)
        {
            ownedColors.Add(storage.ReadString());
        }
        amount = storage.ReadInt();
        for (int i = 0; i < amount; i++)
        {
            ownedCharms.Add(storage.ReadString());
        }
    }

    /// <summary>
    /// Collects the indices of non-null skins priced 0 and picks one uniformly, since Random.Range
    /// with ints excludes the upper bound. For prices [0, 50, 0] the candidates are {0, 2}, and
    /// Range(0, 2) selects one of them. Null entries are logged and skipped. With no free skin,
    /// skins[0].id is returned whatever its price.
    /// </summary>
    public string GetRandomFreeSkin()
    {
        List<int> freeSkinIndex = new List<int>();
        for (int i = 0; i < skins.Length; i++)
        {
            if (skins[i] == null)
            {
                Debug.LogWarning("Missing skin object");
                continue;
            }
            if (skins[i].price == 0)
            {
                freeSkinIndex.Add(i);
            }
        }
        if (freeSkinIndex.Count == 0)
        {
            return skins[0].id;
        }
        int index = freeSkinIndex[Random.Range(0, freeSkinIndex.Count)];
        return skins[index].id;
    }

    /// <summary>
    /// Same selection as GetRandomFreeSkin, over the hat catalog.
    /// </summary>
    public string GetRandomFreeHat()
    {
        List<int> freeHatIndex = new List<int>();
        for (int i = 0; i < hats.Length; i++)
        {
            if (hats[i] == null)
            {
                Debug.LogWarning("Missing hat object");
                continue;
            }
            if (hats[i].price == 0)
            {
                freeHatIndex.Add(i);
            }
        }
        if (freeHatIndex.Count == 0)
        {
            return hats[0].id;
        }
        int index = freeHatIndex[Random.Range(0, freeHatIndex.Count)];
        return hats[index].id;
    }

    /// <summary>
    /// Same selection as GetRandomFreeSkin, over the color catalog.
    /// </summary>
    public string GetRandomFreeColor()
    {
        List<int> freeColorIndex = new List<int>();
        for (int i = 0; i < colors.Length; i++)
        {
            if (colors[i] == null)
            {
                Debug.LogWarning("Missing color object");
                continue;
            }
            if (colors[i].price == 0)
            {
                freeColorIndex.Add(i);
            }
        }
        if (freeColorIndex.Count == 0)
        {
            return colors[0].id;
        }
        int index = freeColorIndex[Random.Range(0, freeColorIndex.Count)];
        return colors[index].id;
    }

    /// <summary>
    /// Same selection as GetRandomFreeSkin, over the charm catalog.
    /// </summary>
    public string GetRandomFreeCharm()
    {
        List<int> freeCharmIndex = new List<int>();
        for (int i = 0; i < charms.Length; i++)
        {
            if (charms[i] == null)
            {
                Debug.LogWarning("Missing color object");
                continue;
            }
            if (charms[i].price == 0)
            {
                freeCharmIndex.Add(i);
            }
        }
        if (freeCharmIndex.Count == 0)
        {
            return charms[0].id;
        }
        int index = freeCharmIndex[Random.Range(0, freeCharmIndex.Count)];
        return charms[index].id;
    }

    /// <summary>
    /// An out-of-range index returns a random free color whose id is converted with HexToColor, so
    /// that path treats color ids as hex strings.
    /// </summary>
    public Color GetColor(int index)
    {
        if (index < 0 || index >= colors.Length)
        {
            return GetRandomFreeColor().HexToColor();
        }
        return colors[index].color;
    }

    /// <summary>
    /// Clamps the index into the catalog: with 4 hats, 10 becomes 3 and -2 becomes 0. It returns a
    /// new instance of that hat's prefab, or null when the hat has none.
    /// </summary>
    public GameObject GetHat(int index)
    {
        index = Mathf.Clamp(index, 0, hats.Length - 1);
        if (hats[index].hatObject == null)
        {
            return null;
        }
        return Instantiate(hats[Mathf.Clamp(index, 0, hats.Length - 1)].hatObject) as GameObject;
    }

    public Material GetMaterial(bool isMale, int index = -1)
    {
        return null;
    }

    /// <summary>
    /// True when the id is in ownedCharms or matches a catalog charm priced 0. The catalog loop,
    /// like the other Own methods, reads every entry without a null check.
    /// </summary>
    public bool OwnCharm(string charmID)
    {
        for (int i = 0; i < ownedCharms.Count; i++)
        {
            if (ownedCharms[i].Equals(charmID))
            {
                return true;
            }
        }
        for (int i = 0; i < charms.Length; i++)
        {
            if (charms[i].price == 0 && charms[i].id.Equals(charmID))
            {
                return true;
            }
        }
        return false;
    }

    public bool OwnHat(string hatID)
    {
        for (int i = 0; i < ownedHats.Count; i++)
        {
            if (ownedHats[i].Equals(hatID))
            {
                return true;
            }
        }
        for (int i = 0; i < hats.Length; i++)
        {
            if (hats[i].price == 0 && hats[i].id.Equals(hatID))
            {
                return true;
            }
        }
        return false;
    }

    public bool OwnSkin(string skinID)
    {
        for (int i = 0; i < ownedSkins.Count; i++)
        {
            if (ownedSkins[i].Equals(skinID))
            {
                return true;
            }
        }
        for (int i = 0; i < skins.Length; i++)
        {
            if (skins[i].price == 0 && skins[i].id.Equals(skinID))
            {
                return true;
            }
        }
        return false;
    }

    public bool OwnColor(string colorID)
    {
        for (int i = 0; i < ownedColors.Count; i++)
        {
            if (ownedColors[i].Equals(colorID))
            {
                return true;
            }
        }
        for (int i = 0; i < colors.Length; i++)
        {
            if (colors[i].price == 0 && colors[i].id.Equals(colorID))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// An unknown or null equipped id fails every Equals test in GetSkin, so the first skin is
    /// returned.
    /// </summary>
    public CustomizationSkin GetCurrentSkin()
    {
        return GetSkin(equippedSkin);
    }

    public CustomizationSkin GetSkin(string skinID)
    {
        for (int i = 0; i < skins.Length; i++)
        {
            if (skins[i].id.Equals(skinID))
            {
                return skins[i];
            }
        }
        return skins[0];
    }

    public CustomizationHat GetCurrentHat()
    {
        return GetHat(equippedHat);
    }

    public CustomizationHat GetHat(string hatID)
    {
        for (int i = 0; i < hats.Length; i++)
        {
            if (hats[i].id.Equals(hatID))
            {
                return hats[i];
            }
        }
        return hats[0];
    }

    public CustomizationColor GetCurrentColor()
    {
        return GetColor(equippedColor);
    }

    public CustomizationColor GetColor(string colorID)
    {
        for (int i = 0; i < colors.Length; i++)
        {
            if (colors[i].id.Equals(colorID))
            {
                return colors[i];
            }
        }
        return colors[0];
    }

    public CustomizationCharm GetCurrentCharm()
    {
        return GetCharm(equippedCharm);
    }

    public CustomizationCharm GetCharm(string charm)
    {
        for (int i = 0; i < charms.Length; i++)
        {
            if (charms[i].id.Equals(charm))
            {
                return charms[i];
            }
        }
        return charms[0];
    }

    public string GetRandomMaleSkin(bool mustBeFree = true)
    {
        return GetRandomSkinOfGender(true, mustBeFree);
    }

    public string GetRandomFemaleSkin(bool mustBeFree = true)
    {
        return GetRandomSkinOfGender(false, mustBeFree);
    }

    /// <summary>
    /// Keeps skins of the requested gender, and only price-0 ones when mustBeFree is set. It picks
    /// one uniformly. If none match, the list is empty and ids[0] throws.
    /// </summary>
    private string GetRandomSkinOfGender(bool isMale, bool mustBeFree)
    {
        List<string> ids = new List<string>();
        for (int i = 0; i < skins.Length; i++)
        {
            if (skins[i].isMale == isMale)
            {
                if (mustBeFree)
                {
                    if (skins[i].price == 0)
                    {
                        ids.Add(skins[i].id);
                    }
                }
                else
                {
                    ids.Add(skins[i].id);
                }
            }
        }
        return ids[Random.Range(0, ids.Count)];
    }

    /// <summary>
    /// An id that OwnHat rejects is ignored and the equipped hat stays as it was; free hats pass
    /// without being acquired.
    /// </summary>
    public void EquipHat(string hatID)
    {
        if (OwnHat(hatID))
        {
            equippedHat = hatID;
        }
    }

    public void EquipSkin(string skinID)
    {
        if (OwnSkin(skinID))
        {
            equippedSkin = skinID;
        }
    }

    public void EquipColor(string colorID)
    {
        if (OwnColor(colorID))
        {
            equippedColor = colorID;
        }
    }

    public void EquipCharm(string charmID)
    {
        if (OwnCharm(charmID))
        {
            equippedCharm = charmID;
        }
    }

    /// <summary>
    /// The linear search keeps ownedHats free of duplicates. The list reaches storage through Save.
    /// </summary>
    public void AcquireHat(string hatID)
    {
        for (int i = 0; i < ownedHats.Count; i++)
        {
            if (ownedHats[i].Equals(hatID))
            {
                return;
            }
        }
        ownedHats.Add(hatID);
    }

    public void AcquireSkin(string skinID)
    {
        for (int i = 0; i < ownedSkins.Count; i++)
        {
            if (ownedSkins[i].Equals(skinID))
            {
                return;
            }
        }
        ownedSkins.Add(skinID);
    }

    public void AcquireColor(string colorID)
    {
        for (int i = 0; i < ownedColors.Count; i++)
        {
            if (ownedColors[i].Equals(colorID))
            {
                return;
            }
        }
        ownedColors.Add(colorID);
    }

    public void AcquireCharm(string charmID)
    {
        for (int i = 0; i < ownedCharms.Count; i++)
        {
            if (ownedCharms[i].Equals(charmID))
            {
                return;
            }
        }
        ownedCharms.Add(charmID);
    }
}
