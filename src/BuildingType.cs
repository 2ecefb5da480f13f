using UnityEngine;

/// <summary>
/// Building type.
/// </summary>
public enum BuildingType
{
    /// <summary>
    /// All is the 0 default. Values are sparse: 9 is skipped, and Shipyard, Field, Bear, Penguin,
    /// Chef and Explorer sit at 1008, 2000, 2002, 2006, 4005 and 14000. The enum therefore can't
    /// index an array. Chef is declared after Explorer but has the smaller value.
    /// </summary>
    All = 0,
    /// <summary>
    /// The factory.
    /// </summary>
    Factory = 1,

    /// <summary>
    /// The animal.
    /// </summary>
    Animal = 2,

    /// <summary>
    /// The decoration.
    /// </summary>
    Decoration = 3,

    /// <summary>
    /// The role.
    /// </summary>
    Role = 4,

    /// <summary>
    /// The road.
    /// </summary>
    Road = 5,

    /// <summary>
    /// The tree.
    /// </summary>
    Tree = 6,

    /// <summary>
    /// The festival.
    /// </summary>
    Festival = 7,

    /// <summary>
    /// The warehouse.
    /// </summary>
    Warehouse = 8,

    /// <summary>
    /// The trade port.
    /// </summary>
    TradePort = 10,

    /// <summary>
    /// The winehouse.
    /// </summary>
    Winehouse = 11,

    /// <summary>
    /// The exchange.
    /// </summary>
    Exchange = 12,

    /// <summary>
    /// The air ship.
    /// </summary>
    AirShip = 13,

    /// <summary>
    /// The centre.
    /// </summary>
    Centre = 14,

    /// <summary>
    /// The rank.
    /// </summary>
    Rank = 15,

    /// <summary>
    /// The active.
    /// </summary>
    Active = 16,

    /// <summary>
    /// The task.
    /// </summary>
    Task = 17,

    /// <summary>
    /// The recover.
    /// </summary>
    Recover = 18,

    /// <summary>
    /// The shipyard.
    /// </summary>
    Shipyard = 1008,

    /// <summary>
    /// The field.
    /// </summary>
    Field = 2000,

    /// <summary>
    /// The bear.
    /// </summary>
    Bear = 2002,

    /// <summary>
    /// The penguin.
    /// </summary>
    Penguin = 2006,

    /// <summary>
    /// The explorer.
    /// </summary>
    Explorer = 14000,

    /// <summary>
    /// The chef.
    /// </summary>
    Chef = 4005
}
