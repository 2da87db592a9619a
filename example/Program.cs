using System;

/// <summary>
/// The start: loads the main menu, then runs each command of standard input until it ends.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Session session = new Session(Console.Out);
        session.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            session.Run(line);
        }
    }
}
