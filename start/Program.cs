// The start program: does the engine's part. It builds the scene that Unity would load, runs the
// frames in real time, feeds pointer and controller input from typed commands (one a line on standard
// input) and prints the screen. `server` starts the match server in the same scene; `--address` and
// `--port` set where the server is (localhost and 7777 by default).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Mirror;
using Rewired;
using UnityEngine;
using UnityEngine.UIElements;

public static class Program
{
    public static void Main(string[] args)
    {
        string Setting(string name, string value) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault() ?? value;
        VisualElement root = BuildScene(Setting("--address", "localhost"), int.Parse(Setting("--port", "7777")));
        bool server = args.Contains("server");
        if (server) MatchNetworkManager.instance.StartServer();

        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) commands.Add(line);
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        // At most one command a frame; the end of input ends a game, not a server
        float waitUntil = 0;
        var clock = Stopwatch.StartNew();
        while (!Application.quitting)
        {
            if (PlayerLoop.time >= waitUntil)
            {
                if (commands.TryTake(out string command)) waitUntil = Execute(root, command.Trim().Split(' ', 3));
                else if (commands.IsCompleted && !server) break;
            }
            PlayerLoop.Tick(1f / Application.targetFrameRate);
            int ahead = (int)(PlayerLoop.time * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) Thread.Sleep(ahead);
        }
    }

    /// <summary>The scene: the UI, players' input, and the network manager with its player prefabs.</summary>
    static VisualElement BuildScene(string address, int port)
    {
        ReInput.Configure(8, new Dictionary<string, string>
        {
            ["JoinGame"] = "Assignment", ["Option1"] = "Default", ["Option2"] = "Default", ["Option3"] = "Default", ["Option4"] = "Default"
        });

        var ui = new GameObject("UI");
        ui.SetActive(false);
        ui.AddComponent<UIDocument>().visualTreeAsset = "UI/Main.uxml";
        ui.AddComponent<AudioSource>();
        UI script = ui.AddComponent<UI>();
        script.hoverSound = new AudioClip { name = "hover" };
        script.clickSound = new AudioClip { name = "click" };
        ui.SetActive(true);

        new GameObject("PlayersAssignment").AddComponent<PlayersAssignment>();
        for (int i = 0; i < 8; i++)
        {
            var controller = new GameObject("PlayerController" + i);
            controller.SetActive(false);
            controller.AddComponent<PlayerController>().playerId = i;
            controller.SetActive(true);
        }

        var playerData = new GameObject("PlayerData");
        playerData.SetActive(false);
        playerData.AddComponent<PlayerData>();
        playerData.AddComponent<NetworkMatch>();
        var playerManager = new GameObject("PlayerManager");
        playerManager.SetActive(false);
        playerManager.AddComponent<PlayerManager>().playerPrefab = playerData;

        var network = new GameObject("NetworkManager");
        network.SetActive(false);
        MatchNetworkManager manager = network.AddComponent<MatchNetworkManager>();
        manager.networkAddress = address;
        manager.port = port;
        manager.playerPrefab = playerManager;
        network.AddComponent<NetworkController>();
        network.SetActive(true);

        return ui.GetComponent<UIDocument>().rootVisualElement;
    }

    /// <summary>Runs one typed command; returns the game time until which the next one waits.</summary>
    static float Execute(VisualElement root, string[] command)
    {
        switch (command[0])
        {
            case "click":
                Button button = root.Descendants().OfType<Button>().FirstOrDefault(b => b.name == command[1] && b.shown);
                if (button == null) Console.WriteLine("No shown button: " + command[1]);
                button?.SendEvent(new PointerEnterEvent());
                button?.SendEvent(new ClickEvent());
                break;
            case "select":
                var list = root.Q<MultiColumnListView>("MatchesListView");
                list.selectedIndex = int.Parse(command[1]);
                list.SendEvent(new ClickEvent());
                break;
            case "press":
                ReInput.players.GetPlayer(int.Parse(command[1]))?.Press(command[2]);
                break;
            case "wait":
                return PlayerLoop.time + float.Parse(command[1], CultureInfo.InvariantCulture);
            case "show":
                Console.WriteLine(Show(root));
                break;
            default:
                Console.WriteLine("Unknown command: " + command[0]);
                break;
        }
        return PlayerLoop.time;
    }

    /// <summary>Each shown label and button with its text, whether it is disabled, and its colour.</summary>
    static string Show(VisualElement root)
    {
        var screen = new StringBuilder("== screen ==\n");
        foreach (VisualElement element in root.Descendants().Where(e => e.shown))
        {
            if (element.parent is MultiColumnListView)
                screen.AppendLine(element.name + ": " + string.Join(" | ", element.children.OfType<Label>().Select(cell => cell.text)));
            else if (element is TextElement text && !(element.parent?.parent is MultiColumnListView))
                screen.AppendLine($"{element.GetType().Name} {element.name}: {text.text}" + (element.enabledInHierarchy ? "" : " [disabled]") + ColourName(element.style.color.value));
        }
        return screen.Append("== end ==").ToString();
    }

    static string ColourName(Color c) => c.a == 0 ? "" : c.r == 1 && c.g == 1 ? " [white]" : c.g == 1 ? " [green]" : " [red]";
}
