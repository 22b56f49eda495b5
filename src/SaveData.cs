/*
 * Holds one player's progress for a numbered save slot and stores it as JSON in PlayerPrefs, under
 * a key made from "SaveFile" plus the slot number. LoadSave reads that key and either deserializes
 * the stored object or, if the key is missing, builds fresh defaults through SaveData(int).
 * Methods such as UnlockOutfit, UnlockMonstermon and UnlockHint change a field and then call
 * SaveGame straight away, so each unlock is written immediately. Query methods count or combine
 * the flags to work out totals and character unlock conditions.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
[SerializeField]
public class SaveData
{
    public int Day;
    public int SaveSlot;
    /// <summary>
    /// Indexed by monster id 0 to 49. The constructor loop, TotalMonstermon and the battle and cat
    /// checks all assume this length of 50.
    /// </summary>
    public bool[] Monstermon = new bool[50];
    public bool newFile;
    

    public bool UnlockedToolBelt;
    public bool UnlockedPin;
    public bool UnlockedAPlus;
    public bool UnlockedPlushie;
    public bool UnlockedLaser;
    public bool UnlockedChemical;
    public bool UnlockedRemote;
    public bool UnlockedBomb;

    public bool itemTutorial;
    public bool TellAboutGuides;
    public bool toldAboutDeck;

    public bool BeatTheGame;

    public bool EndedTheWorld;

    public bool[] newMonstermon = new bool[50];
    public bool playedMonstermonTutorial;

    public int CurrentHairStyle;
    public int CurrentOutfit;

    public bool[] Outfits = new bool[30];

    /// <summary>
    /// Ten card slots holding ids, where -1 marks an empty slot. HasFullDeck relies on that marker.
    /// </summary>
    public int[] deck = new int[10]; 

    public List<string> unlockedHints;


    
    /// <summary>
    /// Leaves every field at its default, so deck holds zeros rather than -1 and unlockedHints
    /// stays null. LoadSaveSwitch returns an object in this state.
    /// </summary>
    public SaveData()
    {

    }
    public SaveData(int x)
    {

        Day = 1;
        newFile = true;
        SaveSlot = x;
        UnlockedAPlus = false;
        UnlockedBomb = false;
        UnlockedChemical = false;
        UnlockedLaser = false;
        UnlockedPin = false;
        UnlockedPlushie = false;
        UnlockedRemote = false;
        UnlockedToolBelt = false;
        toldAboutDeck = false;
        BeatTheGame = false;
        EndedTheWorld = false;
        // A single 50-step loop fills all four arrays, and the length guards stop deck at 10 and
        // Outfits at 30. For example, at z = 12 only Monstermon and newMonstermon are written.
        for (int z = 0; z < Monstermon.Length; z++)
        {
            Monstermon[z] = false;
            newMonstermon[z] = true;
            if (z < deck.Length)
                deck[z] = -1;

            if (z < Outfits.Length)
            {
                Outfits[z] = false;
            }
        }

        CurrentHairStyle = 0;
        CurrentOutfit = 0;
        // Outfit 0 is owned from the start, so CurrentOutfit = 0 points at an unlocked outfit.
        Outfits[0] = true;
        unlockedHints = new List<string>();
    }


    public void SaveGame()
    {
        string json = JsonUtility.ToJson(this);

        // The key depends on the slot, so slot 2 writes "SaveFile2". SaveSlot must already be set
        // when this is called.
        PlayerPrefs.SetString("SaveFile" + SaveSlot.ToString(), json);

    }

    public SaveData LoadSave(int i )
    {

        // "Empty" is returned when the key is absent, and that sends the call to a default new
        // save for slot i.
        string json = PlayerPrefs.GetString("SaveFile" + i.ToString(), "Empty");

        if (json != "Empty")
        {
            SaveData save = JsonUtility.FromJson<SaveData>(json);
            return save;
        }
        //Return empty save data
        return new SaveData(i);
    }

    public void SaveGameSwitch()
    {
        
    }

    public SaveData LoadSaveSwitch(int i)
    {
        //return empty data
        return new SaveData();
    }

    public bool HasFullDeck()
    {

        // Checks exactly 10 slots, matching the length of deck, and returns false at the first -1.
        for (int i = 0; i < 10; i++)
        {
            if (deck[i] == -1)
            {
                return false;
            }
        }

        return true;
    }

    public int TotalMonstermon()
    {
        int unlockedAmount = 0;
        for (int i = 0; i < 50; i++)
        {
            if (Monstermon[i])
            {
                unlockedAmount++;
            }
        }

        return unlockedAmount;
    }


    public int TotalOutfits()
    {
        int unlockedAmount = 0;
        for (int i = 0; i < 30; i++)
        {
            if (Outfits[i])
            {
                unlockedAmount++;
            }
        }

        return unlockedAmount;
    }
    
    public void UnlockOutfit(int x)
    {
        Outfits[x] = true;
        SaveGame();
    }

    public void UnlockMonstermon(int x)
    {
        Monstermon[x] = true;
        SaveGame();
    }

    public void SetCurrentHairAndOutfit(int hair, int outfit)
    {
        CurrentHairStyle = hair;
        CurrentOutfit = outfit;
        SaveGame();
    }

    public bool[] GetUnlockedItemsArray()
    {
        // Callers that index this array must follow this order, which puts Chemical before Laser,
        // unlike the order the fields are declared in.
        return new bool[8] {
        UnlockedToolBelt,
           (UnlockedPin),
           (UnlockedAPlus),
        UnlockedPlushie,
        UnlockedChemical,
       UnlockedLaser,
        UnlockedBomb,
        UnlockedRemote };
    }

    public void UnlockHint(string x)
    {
        unlockedHints.Add(x);
        SaveGame();
    }

    /// <summary>
    /// Adds every hint first and then saves once. Duplicates are added again, because
    /// IsHintUnlocked only checks whether a hint is present.
    /// </summary>
    public void UnlockHint(string[] x)
    {
        for (int i = 0 ; i < x.Length; i++)
        {
            unlockedHints.Add(x[i]);
        }
        SaveGame();
    }

    public bool IsHintUnlocked(string x)
    {
        return unlockedHints.Contains(x);

    }

    public void SetPlayedMonstermonTutorial()
    {
        playedMonstermonTutorial = true;
        SaveGame();
    }

    /// <summary>
    /// Each character check needs a specific pair or trio of item unlocks. Buggs, for example,
    /// needs both ToolBelt and APlus.
    /// </summary>
    public bool BuggsUnlocked()
    {
        return (UnlockedToolBelt && UnlockedAPlus);
    }

    public bool NuggetUnlocked()
    {
        return (UnlockedToolBelt && UnlockedPin);
    }

    public bool FelixUnlocked()
    {
        return (UnlockedAPlus && UnlockedPin);
    }


    public bool CarlaUnlocked()
    {
        return (UnlockedAPlus && UnlockedLaser && UnlockedPlushie);
    }

    public bool BillyUnlocked()
    {
        return (UnlockedPlushie && UnlockedLaser && UnlockedRemote);
    }

    public bool TeacherUnlocked()
    {
        return (UnlockedChemical && UnlockedPlushie);
    }


    public bool BeatAllBattles()
    {

        // True only when all nine listed Monstermon entries are set.
        return (Monstermon[7] && Monstermon[16] && Monstermon[18] && 
            Monstermon[28] && Monstermon[30] && Monstermon[33] && 
            Monstermon[39] && Monstermon[43] && Monstermon[46]);

    }

    public bool GotAllCats()
    {

        return (Monstermon[3] && Monstermon[17] && Monstermon[34]);

    }



}
