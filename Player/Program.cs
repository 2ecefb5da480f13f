// The start: loads the first scene and runs the engine stand-in's frames (written with the engine stand-in).
class Program
{
    static void Main(string[] args)
    {
    }
}
