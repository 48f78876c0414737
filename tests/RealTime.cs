using System;
using System.Threading;
using UnityEngine;

namespace Game.Tests
{
    // For jobs that wait on servers or threads: frames take no real time in the stand-in, so these
    // frames leave a little between them.
    static class RealTime
    {
        // Frames until done; false after 10 s.
        internal static bool RunUntil(Func<bool> done)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (!done())
            {
                if (DateTime.UtcNow > end)
                    return false;
                StandInDriver.Frame();
                Thread.Sleep(1);
            }
            return true;
        }
    }
}
