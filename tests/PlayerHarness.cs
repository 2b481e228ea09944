using System;
using System.IO;

namespace Tests
{
    /// <summary>Starts the player in-process on a fresh data folder and gives it typed commands.</summary>
    public static class PlayerHarness
    {
        public static Player.Player Player { get; private set; }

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
    }
}
