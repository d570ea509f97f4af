// Stand-in for Rewired, the controller input library. Its input configuration (kept in the scene in
// Unity) is given by ReInput.Configure; the start program feeds presses with Player.Press. A press is
// down for the next frame only, and GetButtonDown reports it only while the action's map category is
// enabled for that player.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static bool isReady => players != null;
        public static PlayerHelper players { get; private set; }
        internal static Dictionary<string, string> actionCategories;

        /// <summary>The input configuration: how many players, and the map category of each action.</summary>
        public static void Configure(int playerCount, Dictionary<string, string> actionCategories)
        {
            ReInput.actionCategories = actionCategories;
            players = new PlayerHelper(Enumerable.Range(0, playerCount).Select(i => new Player(i)).ToList());
        }

        public class PlayerHelper
        {
            public IList<Player> Players { get; }
            public int playerCount => Players.Count;
            internal PlayerHelper(IList<Player> players) { Players = players; }
            public Player GetPlayer(int playerId) => playerId >= 0 && playerId < Players.Count ? Players[playerId] : null;
        }
    }

    public class Player
    {
        public int id;
        public string name;
        public readonly ControllerHelper controllers = new ControllerHelper();
        readonly Dictionary<string, int> pressedFrame = new Dictionary<string, int>();

        public Player(int id)
        {
            this.id = id;
            name = "Player" + id;
        }

        /// <summary>The player's controller presses the action's button; it is down in the next frame.</summary>
        public void Press(string action) => pressedFrame[action] = PlayerLoop.frameCount + 1;

        public bool GetButtonDown(string action) =>
            pressedFrame.TryGetValue(action, out int frame) && frame == PlayerLoop.frameCount
            && ReInput.actionCategories.TryGetValue(action, out string category) && controllers.maps.enabled.Contains(category);

        public class ControllerHelper
        {
            public readonly MapHelper maps = new MapHelper();
        }

        public class MapHelper
        {
            internal readonly HashSet<string> enabled = new HashSet<string>();

            public void SetMapsEnabled(bool state, string categoryName)
            {
                if (state) enabled.Add(categoryName);
                else enabled.Remove(categoryName);
            }
        }
    }
}
