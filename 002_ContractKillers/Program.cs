// The program's start: the phone ran the Game subclass named in its manifest; here Main does.
internal static class Program
{
    private static void Main()
    {
    }
}
