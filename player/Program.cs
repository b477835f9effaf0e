using System;
using System.IO;

// dotnet run --project player -- commands.txt   (or the commands on standard input)
public static class Program
{
	public static void Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		Scene.Load();
		string line;
		while ((line = input.ReadLine()) != null && Scene.Run(line)) { }
	}
}
