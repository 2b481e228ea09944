using System;
using System.IO;
using System.Linq;
using UI;

namespace Tests
{
    /// <summary>Starts the player in-process on a fresh data folder and gives it typed commands.</summary>
    public static class PlayerHarness
    {
        public static Player.Player Player { get; set; }

        /// <summary>A new run of the Short mode with tutorials off (their panels hold the day's end).</summary>
        public static readonly string[] NewRun =
        {
            "click Settings", "set Tutorial off", "click Back", "click Play", "click ButtonsParent/ModeButton(Clone)#2",
            "type TextField Town", "click PlayButton", "wait 3"
        };

        public static string Play(params string[] commands)
        {
            TestSetup.FreshDataFolder();
            Player = new Player.Player();
            return Continue(commands, true);
        }

        /// <summary>Goes on with the same player, or starts it again on the same data folder.</summary>
        public static string Continue(string[] commands, bool restart = false)
        {
            var output = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(output);
            try
            {
                if (restart)
                {
                    Player.Start();
                }

                foreach (var command in commands)
                {
                    if (!Player.Execute(command))
                    {
                        break;
                    }
                }
            }
            finally
            {
                Console.SetOut(previous);
            }

            return output.ToString();
        }

        /// <summary>Commands that type each line into the developer console, after its "str__".</summary>
        public static string[] TypeInConsole(params string[] lines)
        {
            return new[] { "key UIControls.Quote" }.Concat(Enter(lines.Prepend("str__").ToArray()))
                .Append("key UIControls.Quote").ToArray();
        }

        /// <summary>Commands that type and enter each line in the open developer console.</summary>
        public static string[] Enter(params string[] lines)
        {
            return lines.SelectMany(l => new[] { "type InputField " + l, "key DevConsole.Enter" }).ToArray();
        }

        /// <summary>A click on the card slot that holds the card.</summary>
        public static string Click(CardSystem.Cards.Card card)
        {
            return "click " + global::Player.Player.PathOf(card.transform.parent);
        }

        /// <summary>
        /// Takes waiting picks by their first choice and settles waiting coin flips, so the hand is
        /// free again.
        /// </summary>
        public static string Settle()
        {
            var output = "";
            for (var i = 0; i < 10 && !CardSystem.HandManager.Instance.Active; i++)
            {
                if (!CoinFlipPanel.Instance.ActionEnabled)
                {
                    output += PlayerHarness.Continue(new[] { "click CoinButton", "wait 3" });
                    continue;
                }

                var screen = PlayerHarness.Continue(new[] { "screen" });
                var choice = screen.Replace("\r", "").Split('\n')
                    .FirstOrDefault(l => l.StartsWith("[") && l.Contains("CardPickPanel/") && !l.EndsWith(" x]"));
                output += choice == null ? PlayerHarness.Continue(new[] { "wait 1" })
                    : PlayerHarness.Continue(new[] { "click " + choice.Trim('[', ']'), "wait 1" });
            }

            return output;
        }

        public static string EndDay()
        {
            return PlayerHarness.Continue(new[] { "key UIControls.Enter", "wait 3" }) + Settle();
        }
    }
}
