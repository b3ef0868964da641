// Stand-in for the game servers: the parts of the client's config tables that its answers must agree with.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
    /// <summary>
    /// Reads ConfigFile tables the way DataManager does (tab-separated, header row skipped, short rows
    /// skipped, CRLF-row tables split on '\r'); a table stops at its first bad row.
    /// </summary>
    public class Tables
    {
        // Main roles (id below 2000) by id: { id, fragmentUnlockNum, adUnlockNum, adKey }.
        public readonly SortedDictionary<int, int[]> roles = new SortedDictionary<int, int[]>();
        // "roleId_level" -> items used up by that level-up.
        public readonly Dictionary<string, Dictionary<int, int>> levelUp = new Dictionary<string, Dictionary<int, int>>();
        // Activity id -> reward items.
        public readonly Dictionary<int, Dictionary<int, int>> activity = new Dictionary<int, Dictionary<int, int>>();
        // Mission id -> { targetCount, rewardBoxId, eventType, eventCount }.
        public readonly SortedDictionary<int, int[]> missions = new SortedDictionary<int, int[]>();
        // { targetCup, unlockRole } in file order.
        public readonly List<int[]> unlocks = new List<int[]>();

        public Tables(string dir)
        {
            Read(dir, "Player", false, c => {
                int id = int.Parse(c[0]);
                if (id < 2000)
                    roles[id] = new int[] { id, int.Parse(c[16]), int.Parse(c[17]), int.Parse(c[18]) };
            });
            Read(dir, "LevelUp", true, c => levelUp[int.Parse(c[1]) + "_" + int.Parse(c[2])] = Pairs(c[3], c[4]));
            Read(dir, "Activity", true, c => activity[int.Parse(c[0])] = Pairs(c[4], c[5]));
            Read(dir, "Mission", true, c => missions[int.Parse(c[0])] = new int[] { int.Parse(c[5]), int.Parse(c[6]), int.Parse(c[3]), int.Parse(c[4]) });
            Read(dir, "Unlock", true, c => unlocks.Add(new int[] { int.Parse(c[1]), int.Parse(c[2]) }));
        }

        private static void Read(string dir, string name, bool crlf, Action<string[]> row)
        {
            string path = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault(f =>
                f.EndsWith(".txt") || f.EndsWith(".json") || f.EndsWith(".bytes")) : null;
            if (path == null)
                return;

            string text = File.ReadAllText(path);
            string[] lines = crlf ? text.Replace('\n', ',').Replace("\r,", "\r").Split('\r') : text.Split('\n');
            try
            {
                for (int i = 1; i < lines.Length; i++)
                {
                    if (lines[i].Length > 3)
                        row(lines[i].Split('\t').Select(c => c.Trim()).ToArray());
                }
            }
            catch (Exception)
            {
                // Rows read so far are kept, as in DataManager.
            }
        }

        // "1#1001,2#1002" with "1#5,2#3" gives {1001:5, 1002:3}; item id 0 is dropped.
        private static Dictionary<int, int> Pairs(string ids, string counts)
        {
            string[] idList = ids.Split(',');
            string[] countList = counts.Split(',');
            Dictionary<int, int> pairs = new Dictionary<int, int>();
            for (int j = 1; j <= idList.Length; j++)
            {
                int id = int.Parse(idList[j - 1].Replace(j + "#", string.Empty));
                if (id != 0)
                    pairs[id] = int.Parse(countList[j - 1].Replace(j + "#", string.Empty));
            }
            return pairs;
        }
    }
}
