using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DialogueTree;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The shipped dialogue files against the code that reads them, and the principal's morning bell
/// played through his shipped data up to the next time of day.
/// </summary>
public partial class NpcDataTests : EngineTest
{
    static readonly string XmlRoot = Path.Combine(AppContext.BaseDirectory, "Resources", "XML");

    /// <summary>
    /// The class of the GameObject a folder is named after: the NPC class of that name
    /// (Creature1 is a CreatureBehavior), else the plain NPCBehavior.
    /// </summary>
    static Type NpcClass(string name)
    {
        Assembly game = typeof(NPCBehavior).Assembly;
        Type t = game.GetType(name) ?? game.GetType(name.TrimEnd("0123456789".ToCharArray()) + "Behavior");
        return t != null && t.IsSubclassOf(typeof(NPCBehavior)) ? t : typeof(NPCBehavior);
    }

    /// <summary>
    /// A parameterless method of that name on the class or a base, as Invoke finds it.
    /// </summary>
    static bool HasMethod(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
            if (t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Any(m => m.Name == name && m.GetParameters().Length == 0))
                return true;
        return false;
    }

    [Fact]
    public void EveryFunctionCallAndNodeLinkOfTheShippedFilesResolves()
    {
        var files = Directory.GetFiles(Path.Combine(XmlRoot, "Objects"), "*.xml").Select(f => (f, typeof(ObjectInteractable)))
            .Concat(Directory.GetDirectories(Path.Combine(XmlRoot, "NPCs"))
                .SelectMany(d => Directory.GetFiles(d, "*.xml").Select(f => (f, NpcClass(Path.GetFileName(d))))));
        var faults = new List<string>();
        foreach ((string file, Type type) in files)
        {
            List<DialogueNode> nodes = Dialogue.GetNodeList(new TextAsset(File.ReadAllText(file)));
            var ids = new HashSet<int>(nodes.Select(n => n.NodeID));
            string where = Path.GetRelativePath(XmlRoot, file) + " node ";
            if (ids.Count < nodes.Count)
                faults.Add(where + "IDs held twice (the loader keeps the first)");
            void Check(int node, string fc, params int[] links)
            {
                if (!string.IsNullOrEmpty(fc) && !HasMethod(type, fc))
                    faults.Add(where + node + ": no " + type.Name + "." + fc);
                foreach (int l in links.Where(l => l > 0 && !ids.Contains(l)))
                    faults.Add(where + node + ": no node " + l);
            }
            foreach (DialogueNode n in nodes)
            {
                Check(n.NodeID, n.FunctionCall, n.JumpNode, n.ResolutionID);
                foreach (DialogueOption o in n.Options)
                    Check(n.NodeID, o.FunctionCall, o.DestinationID, o.ResolutionID);
            }
            // A talk can start at one action left, so what goes on after a spend (its DestinationID,
            // then JumpNodes and options) offers no other spend.
            var byId = nodes.GroupBy(n => n.NodeID).ToDictionary(g => g.Key, g => g.First());
            foreach (DialogueNode n in nodes)
                foreach (DialogueOption spend in n.Options.Where(o => o.UsesAction))
                {
                    var seen = new HashSet<int>();
                    var next = new Stack<int>(new[] { spend.DestinationID });
                    while (next.Count > 0)
                        if (byId.TryGetValue(next.Pop(), out DialogueNode m) && seen.Add(m.NodeID))
                        {
                            if (m.Options.Any(o => o.UsesAction))
                                faults.Add(where + n.NodeID + ": '" + spend.OptionText + "' leads to another spend at " + m.NodeID);
                            next.Push(m.JumpNode);
                            foreach (DialogueOption o in m.Options)
                                next.Push(o.DestinationID);
                        }
                }
            // A card battle's end has the opponent talk at 445 (lost) or 450 (won); both lead back.
            if (nodes.Any(n => n.Options.Any(o => o.FunctionCall == "StartMonstermonBattle")))
                foreach (int r in new[] { 445, 450 }.Where(r => !nodes.Any(n => n.NodeID == r && n.ResolutionID > -1)))
                    faults.Add(where + r + ": does not lead back after a card battle");
        }
        Assert.Empty(faults);
    }

    [Fact]
    public void PrincipalsBellAtTheLastYardActionSendsEveryoneToMorningTime()
    {
        PlayerController player = World.Build(TimeOfDay.SchoolYardTime, Room.SchoolYard);
        Principal principal = World.AddNpc<Principal>("Principal", Room.SchoolYard);
        // As the game holds them: the managers stay in the master scene, the World is its own
        // scene, and the next time's scene brings a World with the yard and the player.
        var loaded = new List<string>();
        World.KeepManagers();
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            loaded.Add(scene.name);
            if (scene.name != "MasterScene")
                World.BuildWorld(TimeOfDay.MorningTime, Room.SchoolYard);
        };
        World.Restart();
        EnvironmentController env = EnvironmentController.Instance;
        env.currentActions = 1;
        env.DecreaseActions();
        player.SetPlayerState(PlayerState.NullState);
        World.Run(1.5f);
        Assert.Contains("Bell", AudioSource.playLog);
        Assert.Equal(100, principal.GetCurrentConversation().NodeID);
        Assert.Equal("Everyone to class.", World.Line);

        World.Confirm(1f);
        World.Confirm(3f);
        Assert.Equal(new[] { "MasterScene", "MorningTime" }, loaded);
        Assert.Equal(5, env.currentActions);
        Assert.Equal(TimeOfDay.MorningTime, env.saves.Keys.Last());
    }
}
