// Part of the Unity engine stand-in (the Unity engine is not part of this project): while an HTTP request
// of the process is in flight, the player loop runs its frames in real time, as a device's would, so the
// game's waits on the server are not raced through in game time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine.StandIn
{
    internal static class NetworkPacing
    {
        static int s_inFlight;
        static long s_lastDoneTicks;
        static bool s_watching;

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> _next;
            public Observer(Action<T> next) { _next = next; }
            public void OnNext(T value) { _next(value); }
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        public static void Watch()
        {
            if (s_watching) return;
            s_watching = true;
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name != "HttpHandlerDiagnosticListener") return;
                listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                {
                    if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref s_inFlight);
                    else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                    {
                        Interlocked.Decrement(ref s_inFlight);
                        Interlocked.Exchange(ref s_lastDoneTicks, DateTime.UtcNow.Ticks);
                    }
                }));
            }));
        }

        /// <summary>A request is in flight, or one ended in the last tenth of a second (its answer is still being handed on).</summary>
        public static bool Busy
        {
            get { return s_inFlight > 0 || DateTime.UtcNow.Ticks - Interlocked.Read(ref s_lastDoneTicks) < TimeSpan.TicksPerMillisecond * 100; }
        }

        /// <summary>Holds the frame for its length in real time while the network is busy.</summary>
        public static void Pace(float frameSeconds)
        {
            if (Busy) Thread.Sleep((int)(frameSeconds * 1000f));
        }
    }
}
