// Stand-in for the key machine's main program (CodeMASTER2.exe), which the upgrade ends at its
// start and relaunches at its end: it starts and stays open until it is ended.
using System.Threading;

namespace CodeMASTER2
{
    public class Program
    {
        static void Main()
        {
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
