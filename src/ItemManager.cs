using System;
using System.Collections.Generic;

/// <summary>
/// The table of the game's items: jigs, baits, lures, drills and rods.
/// </summary>
public class ItemManager
{
    public const int DRILL = 5, ROD = 6;

    /// <summary>
    /// An item of a type (0 mormushka, 1 balanced jig, 2 spoon, 5 drill, 6 rod, 7 bait, 8 hook,
    /// 9 lure). Power multiplies the catch of the fish it suits, or the speed of a drill or rod.
    /// </summary>
    public class Item
    {
        public readonly int id, type;
        public readonly string name;
        public readonly float power;
        public readonly Fishes fishes;

        public Item(int id, int type, string name, float power, Fishes fishes = 0)
        {
            this.id = id;
            this.type = type;
            this.name = name;
            this.power = power;
            this.fishes = fishes;
        }
    }

    const Fishes Small = Fishes.Ruffe | Fishes.Rudd | Fishes.Roach | Fishes.Smelt;
    const Fishes Big = Fishes.Pike | Fishes.Rainbow_Trout | Fishes.Salmon | Fishes.Sturgeon;
    const Fishes Bass = Fishes.Largemouth_Bass | Fishes.Smallmouth_Bass;
    const Fishes Trout = Fishes.Brown_Trout | Fishes.Brook_Trout | Fishes.Rainbow_Trout | Fishes.Salmon;

    readonly Item[] items =
    {
        new Item(1, 0, "Mormushka", 1.5f, Small | Fishes.Perch),
        new Item(2, 0, "Tungsten mormushka", 1.3f, Bass | Fishes.Perch | Fishes.Brook_Trout),
        new Item(3, 1, "Balanced jig", 1.4f, Bass | Fishes.Perch),
        new Item(4, 1, "Large balanced jig", 1.6f, Big | Fishes.Brown_Trout),
        new Item(5, 2, "Spoon", 1.4f, Trout | Fishes.Perch),
        new Item(6, 2, "Large spoon", 1.5f, Fishes.Pike | Fishes.Sturgeon),
        new Item(7, DRILL, "Hand drill", 1f),
        new Item(8, DRILL, "Power drill", 2f),
        new Item(9, ROD, "Short rod", 1f),
        new Item(10, ROD, "Long rod", 1.5f),
        new Item(11, 7, "Maggots", 1.5f, Small | Fishes.Perch | Fishes.Brook_Trout),
        new Item(12, 7, "Minnow", 1.8f, Big | Bass | Fishes.Brown_Trout),
        new Item(13, 8, "Hook", 1.2f, Small),
        new Item(14, 8, "Large hook", 1.4f, Big),
        new Item(15, 9, "Rattle lure", 1.5f, Bass | Fishes.Pike | Fishes.Perch),
        new Item(16, 9, "Jerk bait", 1.3f, Trout | Fishes.Sturgeon),
    };

    static ItemManager instance;

    public static ItemManager Instance => instance ?? (instance = new ItemManager());

    public int AmountOfDrills => GetItemList(DRILL).Count;

    public int AmountOfRods => GetItemList(ROD).Count;

    public Item GetItem(int id) => Array.Find(items, item => item.id == id);

    /// <summary>
    /// The id of the index-th item of a type, counting from 1.
    /// </summary>
    public int GetItemID(int itemType, int index) => GetItemList(itemType)[index - 1].id;

    public List<Item> GetItemList(int itemType) => new List<Item>(Array.FindAll(items, item => item.type == itemType));

    /// <summary>
    /// How much the item helps to catch the fish: its power for the fish it suits, else 1.
    /// </summary>
    public float GetItemMultiplier(Item item, Fishes fish) => (item.fishes & fish) != 0 ? item.power : 1f;
}
