// Stand-in for the game's leaderboard server (the server is not rebuilt). It answers the queries the game posts
// (fields table, request, arg0, arg1, …) from rows that a test gives (LeaderboardServer.Rows) or that the setting
// GAME_LEADERBOARD_ROWS names (the path of a JSON file: [{"id":"…","nickname":"…","rank":3,"elo":1700,"season":12}]).
// With neither there is no server, and every request fails as unreachable.
//   seasons / GET_ELO_LEADERBOARD_FOR_SEASON (limit, season): the season's rows by Elo, highest first, as
//     [{"idMD5","nickname","rank","elo"}] (idMD5: lowercase hex MD5 of the row's id)
//   seasons / GET_POSITION_IN_ELO_LEADERBOARD_FOR_SEASON (player id, season): {"position": n}, 0 when not listed
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace WebDatabaseStandIn
{
    public class LeaderboardRow
    {
        public string id { get; set; }
        public string nickname { get; set; }
        public int rank { get; set; }
        public int elo { get; set; }
        public int season { get; set; }
    }

    public static class LeaderboardServer
    {
        static List<LeaderboardRow> s_rows;
        static bool s_fromSetting;

        /// <summary>The server's rows; null while there is no server. Setting them replaces the setting's.</summary>
        public static List<LeaderboardRow> Rows
        {
            get
            {
                if (s_rows == null && !s_fromSetting)
                {
                    s_fromSetting = true;
                    var path = Environment.GetEnvironmentVariable("GAME_LEADERBOARD_ROWS");
                    if (!string.IsNullOrEmpty(path) && File.Exists(path))
                        s_rows = JsonSerializer.Deserialize<List<LeaderboardRow>>(File.ReadAllText(path));
                }
                return s_rows;
            }
            set { s_rows = value; s_fromSetting = true; }
        }

        /// <summary>Forgets the rows; the next request reads the setting again.</summary>
        public static void Reset()
        {
            s_rows = null;
            s_fromSetting = false;
        }

        /// <summary>The answer's HTTP status and body; status 0 when no server is reached (body: the error).</summary>
        internal static (long code, string text) Answer(string url, Dictionary<string, string> fields)
        {
            var rows = Rows;
            if (string.IsNullOrEmpty(url) || rows == null) return (0, "Cannot connect to destination host");
            fields.TryGetValue("table", out var table);
            fields.TryGetValue("request", out var request);
            string Arg(int i) => fields.TryGetValue("arg" + i, out var v) ? v : "";
            if (table != "seasons" || !int.TryParse(Arg(1), out var season)) return (400, "Bad Request");

            var ranked = rows.Where(r => r.season == season).OrderByDescending(r => r.elo).ToList();
            switch (request)
            {
                case "GET_ELO_LEADERBOARD_FOR_SEASON":
                    if (!int.TryParse(Arg(0), out var limit)) return (400, "Bad Request");
                    return (200, JsonSerializer.Serialize(ranked.Take(limit).Select(r => new { idMD5 = Md5(r.id), r.nickname, r.rank, r.elo })));
                case "GET_POSITION_IN_ELO_LEADERBOARD_FOR_SEASON":
                    return (200, JsonSerializer.Serialize(new { position = ranked.FindIndex(r => r.id == Arg(0)) + 1 }));
                default:
                    return (400, "Bad Request");
            }
        }

        static string Md5(string s) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(s ?? "")).Select(b => b.ToString("x2")));
    }
}
