// The start: commands come from the file named on the command line, else from standard input.
using System;
using System.IO;

public static class Program
{
    public static void Main(string[] args)
    {
        using TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        new HostSession(Console.Out).Run(input);
    }
}
