/*
 * Checks character customization against a game that has three colours, skins, hats and charms,
 * where the first two of each kind are free and the third costs 30. Each test boots afresh through
 * Boot, which registers the CharacterSetup prefab between NewEngine and StartGame. The tests then
 * buy, equip, own, save and load items, draw random free items and show the fishing screen's
 * charm, and read the results back through CharacterSetup.Instance and the user's inventory.
 */
using System.IO;
using IceEngine;
using UnityEngine;
using Xunit;

public class CustomizationTests
{
    /// <summary>
    /// Builds a bare customization asset of the given kind with only its id and price set; a price
    /// of 0 makes it one of the free items in these tests.
    /// </summary>
    static T Item<T>(string id, int price) where T : CustomizationObject
    {
        var item = ScriptableObject.CreateInstance<T>();
        item.id = id;
        item.price = price;
        return item;
    }

    /// <summary>
    /// A game booted with two free and one priced item of each kind.
    /// </summary>
    static CharacterSetup Boot()
    {
        // NewEngine re-registers the game's assets, so the prefab below is registered after it and
        // before StartGame boots the game.
        Host.NewEngine();
        Program.Prefab("CharacterSetup", go =>
        {
            var setup = go.AddComponent<CharacterSetup>();
            setup.colors = new[] { Item<CustomizationColor>("FF0000", 0), Item<CustomizationColor>("00FF00", 0), Item<CustomizationColor>("0000FF", 30) };
            setup.skins = new[] { Item<CustomizationSkin>("Skin1", 0), Item<CustomizationSkin>("Skin2", 0), Item<CustomizationSkin>("Skin3", 30) };
            setup.hats = new[] { Item<CustomizationHat>("Hat1", 0), Item<CustomizationHat>("Hat2", 0), Item<CustomizationHat>("Hat3", 30) };
            setup.charms = new[] { Item<CustomizationCharm>("Charm1", 0), Item<CustomizationCharm>("Charm2", 0), Item<CustomizationCharm>("Charm3", 30) };
        });
        Host.StartGame();
        return CharacterSetup.Instance;
    }

    [Fact]
    public void BuyingTakesThePriceAndEquipsEachKind()
    {
        CharacterSetup setup = Boot();
        int money = UserPlayerConfigure.Instance.UserInventory.Money;
        int used = AchievementManager.Instance.MoneyUsed;

        setup.colors[2].Buy();
        setup.skins[2].Buy();
        setup.hats[2].Buy();
        setup.charms[2].Buy();

        // Four priced items at 30 each make 120, which is taken from the money and added to the
        // money used.
        Assert.Equal(money - 120, UserPlayerConfigure.Instance.UserInventory.Money);
        Assert.Equal(used + 120, AchievementManager.Instance.MoneyUsed);
        Assert.Same(setup.colors[2], setup.GetCurrentColor());
        Assert.Same(setup.skins[2], setup.GetCurrentSkin());
        Assert.Same(setup.hats[2], setup.GetCurrentHat());
        Assert.Same(setup.charms[2], setup.GetCurrentCharm());
        Assert.True(setup.hats[2].IsOwned());
    }

    [Fact]
    public void SaveThenLoadRoundTripsEquippedAndOwnedItems()
    {
        CharacterSetup setup = Boot();
        setup.AcquireHat("Hat3");
        setup.EquipHat("Hat3");
        setup.AcquireSkin("Skin3");
        setup.EquipColor("00FF00");
        setup.Save(new BinaryStorage(Path.Combine(Application.persistentDataPath, DataManager.SAVE_FILE)));

        // Destroy takes effect at the end of the frame, so a frame runs before Load has to build a
        // new CharacterSetup.
        Object.Destroy(setup.gameObject);
        Host.Frames(1);
        DataManager.Instance.Load();
        CharacterSetup loaded = CharacterSetup.Instance;

        Assert.NotSame(setup, loaded);
        Assert.Equal("Hat3", loaded.GetCurrentHat().id);
        Assert.Equal("00FF00", loaded.GetCurrentColor().id);
        Assert.True(loaded.OwnSkin("Skin3"));
        // Charm3 was never acquired, so the load must not mark it owned.
        Assert.False(loaded.OwnCharm("Charm3"));
    }

    [Fact]
    public void FreeItemsAreOwnedWithoutBuyingAndOnlyPricedOnesCanBeRefused()
    {
        CharacterSetup setup = Boot();

        Assert.True(setup.OwnHat("Hat2"));
        Assert.False(setup.OwnHat("Hat3"));
        // Hat3 is priced and not owned, so equipping it must leave the current hat unchanged.
        setup.EquipHat("Hat3");
        Assert.NotEqual("Hat3", setup.GetCurrentHat().id);
        setup.EquipHat("Hat2");
        Assert.Equal("Hat2", setup.GetCurrentHat().id);
    }

    [Fact]
    public void RandomChoicesAndColourFallbackUseFreeItemsOnly()
    {
        CharacterSetup setup = Boot();

        for (int i = 0; i < 30; i++)
        {
            Assert.NotEqual("0000FF", setup.GetRandomFreeColor());
            Assert.NotEqual("Skin3", setup.GetRandomFreeSkin());
            Assert.NotEqual("Hat3", setup.GetRandomFreeHat());
            Assert.NotEqual("Charm3", setup.GetRandomFreeCharm());
            // Index 7 is past the three colours, and the fallback must have no blue, with red plus
            // green equal to 1.
            Color fallback = setup.GetColor(7);
            Assert.Equal(0f, fallback.b);
            Assert.Equal(1f, fallback.r + fallback.g);
        }
        Assert.Equal(setup.colors[2].color, setup.GetColor(2));
    }

    [Fact]
    public void FishingSceneCharmShowsTheEquippedCharm()
    {
        CharacterSetup setup = Boot();
        setup.charms[1].charmObject = new GameObject("charm model");
        setup.charms[1].rotation = new Vector3(0, 90, 0);
        setup.EquipCharm("Charm2");
        var holder = new GameObject("charm holder");
        var renderer = holder.AddComponent<MeshRenderer>();
        holder.AddComponent<FishingSceneCharm>();

        // One frame lets the new FishingSceneCharm put a clone of the equipped charm's model under
        // its holder, switch off the holder's own renderer and apply the charm's rotation.
        Host.Frames(1);

        Transform shown = holder.transform.GetChild(0);
        Assert.Equal("charm model(Clone)", shown.name);
        Assert.False(renderer.enabled);
        Assert.Equal(90f, shown.localRotation.eulerAngles.y, 3);

        setup.EquipCharm("Charm1");
        var empty = new GameObject().AddComponent<FishingSceneCharm>();
        Host.Frames(1);
        // Charm1 has no model, so a FishingSceneCharm added while it is equipped is expected to
        // destroy itself; Unity's == reports a destroyed object as null.
        Assert.True(empty == null);
    }
}
