/*
 * Starts a Player and passes it console lines until it has Ended, input runs out, or Execute
 * returns false; always exits with 0.
 */
using System;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var player = new Player();
            player.Start();
            string line;
            while (!player.Ended && (line = Console.ReadLine()) != null)
            {
                if (!player.Execute(line))
                {
                    break;
                }
            }

            return 0;
        }
    }
}
