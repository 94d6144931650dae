// Stand-in for Unity's UnityEngine.Ping (engine not rebuilt): it never dials anything; it is done at once and its
// time is the milliseconds measured in-process from creation to the first read.
using System.Diagnostics;

namespace UnityEngine
{
    public sealed partial class Ping
    {
        readonly Stopwatch m_Watch = Stopwatch.StartNew();
        int m_Time = -1;

        public Ping(string address) { ip = address; }

        public string ip { get; }
        public bool isDone => true;

        public int time
        {
            get
            {
                if (m_Time < 0) { m_Watch.Stop(); m_Time = (int)m_Watch.ElapsedMilliseconds; }
                return m_Time;
            }
        }
    }
}
