/*
 * Defines the card data: a monster with an action and a reaction, a match pairing two decks with
 * an opponent name, a card paired with its sprite, and a list that saves itself as XML. The
 * Serializable classes keep public fields and parameterless constructors, which XmlSerializer
 * needs in order to write and read them.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class Monstermon {
    public int id;
    public string name;
    public string type;
    public string color;
    public CardAction action;
    public CardReaction reaction;

    /// <summary>
    /// The parameters take color before type, unlike the field order, so positional calls have to
    /// follow this signature.
    /// </summary>
    public Monstermon(int id, string name, string color, string type, CardAction action, CardReaction reaction) {
        this.id = id;
        this.name = name;
        this.type = type;
        this.color = color;
        this.action = action;
        this.reaction = reaction;
    }

    public Monstermon() {}
}

[Serializable]
public class CardAction {
    public int id;
    public int cost;
    public string description;
    public int damage;
    public int bonusDamage;
    public string[] condition;

    /// <summary>
    /// This shorter constructor leaves bonusDamage at 0 and condition null.
    /// </summary>
    public CardAction(int id, int cost, string description, int damage) {
        this.id = id;
        this.cost = cost;
        this.description = description;
        this.damage = damage;

    }

    public CardAction(int id, int cost, string description, int damage, int bonusDamage, string[] condition) {
        this.id = id;
        this.cost = cost;
        this.description = description;
        this.damage = damage;
        this.bonusDamage = bonusDamage;
        this.condition = condition;
    }

    public CardAction() {}
    
}

[Serializable]
public class CardReaction {
    public int cost;
    public string description;
    public int blockValue;
    public string[] blockColor;

    public CardReaction(int cost, string description, int blockValue, string[] blockColor) {
        this.cost = cost;
        this.description = description;
        this.blockValue = blockValue;
        this.blockColor = blockColor;
    }

    public CardReaction() {}
}

public class MonstermonGame {
    public string opponentName;
    public List<Monstermon> playerDeck = new List<Monstermon> { };
    public List<Monstermon> opponentDeck = new List<Monstermon> { };

    /// <summary>
    /// The field initializers are replaced by the lists passed in, so the game shares those list
    /// objects with the caller.
    /// </summary>
    public MonstermonGame(List<Monstermon> playerDeck, List<Monstermon> opponentDeck, string opponentName) {
        this.playerDeck = playerDeck;
        this.opponentDeck = opponentDeck;
        this.opponentName = opponentName;
    }

}

public class MonstermonInfo {
    public Monstermon monstermon;
    public Sprite sprite;

    public MonstermonInfo(Monstermon monstermon, Sprite sprite) {
        this.monstermon = monstermon;
        this.sprite = sprite;
    }
}

[Serializable]
public class MonstermonList {
    /// <summary>
    /// The array starts with 50 null slots, which the caller fills.
    /// </summary>
    public Monstermon[] MonstermonCards = new Monstermon[50];
    public MonstermonList() {}
    /// <summary>
    /// FileMode.Create overwrites any existing file at path, and the using block closes the stream
    /// even if serialization throws.
    /// </summary>
    public void Save(string path) {
        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(MonstermonList));
        using (var stream = new System.IO.FileStream(path, System.IO.FileMode.Create)) {
            serializer.Serialize(stream, this);
        }
    }
}
