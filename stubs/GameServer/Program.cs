// Stand-in for the game's servers (load balancer and area server), 127.0.0.1 only: written with the networking issue.
class Program
{
    static void Main(string[] args)
    {
    }
}
