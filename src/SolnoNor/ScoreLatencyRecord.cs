// ScoreLatencyRecord: how late (ms) each player's move scores reach the TV in a CASUAL game,
// measured against the move's due time. Init starts the record of a new game; each player's
// average is logged as samples come in.
using System.Collections.Generic;
using UnityEngine;

namespace SolnoNor
{
    public class ScoreLatencyRecord : Singleton<ScoreLatencyRecord>
    {
        private Dictionary<string, List<long>> latencies = new Dictionary<string, List<long>>();

        private ScoreLatencyRecord()
        {
        }

        public void Init()
        {
            latencies.Clear();
        }

        public void Add(string playerID, long latencyMs)
        {
            List<long> list;
            if (!latencies.TryGetValue(playerID, out list))
            {
                list = new List<long>();
                latencies[playerID] = list;
            }
            list.Add(latencyMs);

            long sum = 0;
            for (int i = 0; i < list.Count; i++)
            {
                sum += list[i];
            }
            Debug.Log("player [" + playerID + "] score latency average " + (sum / list.Count) + " ms over " + list.Count + " moves");
        }
    }
}
