/*
 * Talks to the highscore web service. Send builds a query of name, points, date, difficulty and a
 * signature, then reports success or failure through a bool callback. GetAsync downloads the list
 * as JSON and turns each readable entry into a synced ScoreLine, passing null to the callback when
 * the request fails.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    public static class ServerHighscores
    {
        /// <summary>
        /// An environment variable overrides the default server address.
        /// </summary>
        static string Server = Environment.GetEnvironmentVariable("SHMUPFEST_SERVER") ?? "http://scores.example";
        static string ServiceAdd = "/highscores/add?";
        static string ServiceGet = "/highscores/get";

        /// <summary>
        /// Shared value appended to the signed fields before hashing.
        /// </summary>
        static string Magic_key = "YOUR_MAGIC_KEY";

        public static void Send(ScoreLine score, Action<bool> callback)
        {
            // A fixed date format is used both in the query and in the signed text, so both carry
            // the same characters.
            string date = score.Date.ToString("yyyy-MM-ddTHH:mm:ss");
            string difficulty = Configuration.Parameters.name;
            // Name, points, date, difficulty name and key are joined with no separators before
            // hashing.
            string magic = GetMd5Hash(score.Name + score.Points + date + Configuration.Parameters.name + Magic_key);

            string parameters = string.Format("name={0}&score={1}&date={2}&difficulty={3}&magic={4}", WWW.EscapeURL(score.Name), score.Points, WWW.EscapeURL(date), WWW.EscapeURL(difficulty), WWW.EscapeURL(magic));

            WWW www = new WWW(Server + ServiceAdd + parameters);


            Debug.Log("Sending score to the server... " + score);

            // The request reports true on success and false on error, which Highscores stores in
            // Synced.
            HttpRequest.Create(www, (ok) =>
            {
                Debug.Log("SERVER - Score sent!");
                if (callback != null)
                    callback(true);
            }, (error) =>
            {
                Debug.LogWarning("SERVER - Score was NOT sent! " + error);
                if (callback != null)
                    callback(false);
            });
        }

        public static void GetAsync(Action<ScoreLine[]> callback)
        {
            WWW www = new WWW(string.Format(Server + ServiceGet));

            HttpRequest.Create(www, (ok) =>
            {
                var scoreLines = new List<ScoreLine>();
                var root = JSON.Parse(ok);

                // Entries are parsed one by one; a bad entry is logged and skipped while the rest
                // are still returned.
                foreach (var child in root.Childs)
                {
                    try
                    {
                        var name = (string)child["name"];
                        var points = int.Parse((string)child["points"]);
                        // DateTime.Parse reads the text with the current culture settings.
                        var date = DateTime.Parse((string)child["date"]);

                        var newScoreLine = new ScoreLine(name, points);
                        newScoreLine.Date = date;
                        newScoreLine.IsFromServer = true;
                        newScoreLine.Synced = true; //If it comes from the server, it's already synced

                        scoreLines.Add(newScoreLine);

                    }
                    catch (Exception ee)
                    {
                        Debug.LogException(ee);
                    }

                }

                Debug.Log("SERVER - Retrieved " + scoreLines.Count + " scores from the server");

                if (callback != null)
                    callback(scoreLines.ToArray());

            }, (error) =>
            {
                Debug.LogWarning("Score couldn't be retrieved. " + error);
                if (callback != null)
                    callback(null);

            });
        }


        static string GetMd5Hash(string input)
        {
            using (MD5 md5Hash = MD5.Create())
            {
                byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
                StringBuilder sBuilder = new StringBuilder();

                for (int i = 0; i < data.Length; i++)
                {
                    // Two lowercase hex digits per byte, so the 16-byte MD5 gives 32 characters.
                    sBuilder.Append(data[i].ToString("x2"));
                }

                return sBuilder.ToString();
            }
        }
    }
}
