// Stand-in of the SyraTix program: SyraTix is another program that can't be had here. It prints the
// arguments it was started with; the add-in's export passes "<revit>" and the project's UniqueId.
using System;

internal static class Program
{
    private static void Main(string[] args)
    {
        Console.WriteLine("SyraTix started with: " + string.Join(" ", args));
    }
}
