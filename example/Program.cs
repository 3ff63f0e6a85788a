using System;
using System.Globalization;

namespace Example
{
    /// <summary>
    /// Reads commands, one a line: play, tap, wait SECONDS, continue, quit. End of input quits.
    /// After each command it prints what the screen and the speaker show.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Session session = new Session();
            Console.WriteLine(session.Status());

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;

                float seconds;
                switch (words[0])
                {
                    case "play":
                        if (!session.Play())
                            Console.WriteLine("play: a round is already running");
                        break;
                    case "tap":
                        session.Tap();
                        break;
                    case "wait":
                        if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
                        {
                            Console.WriteLine("wait: give the seconds to wait, e.g. wait 2.5");
                            continue;
                        }
                        session.Wait(seconds);
                        break;
                    case "continue":
                        if (!session.Continue())
                            Console.WriteLine("continue: only once a round is over");
                        break;
                    case "quit":
                        session.Quit();
                        Console.WriteLine("quit");
                        return;
                    default:
                        Console.WriteLine("unknown command: " + words[0] + " (play, tap, wait SECONDS, continue, quit)");
                        continue;
                }
                Console.WriteLine(session.Status());
            }
            session.Quit();
            Console.WriteLine("quit");
        }
    }
}
