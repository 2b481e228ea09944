using System;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("player: no scenes yet");
            return 0;
        }
    }
}
