/*
 * Describes one highscore entry with name, points, time of creation and server flags, and defines
 * how entries are ordered and matched.
 */
using System;
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    [Serializable]
    public class ScoreLine : IComparable<ScoreLine>
    {
        /// <summary>
        /// A default entry has a placeholder name and zero points.
        /// </summary>
        public ScoreLine() : this("-----", 0)
        {
        }

        public ScoreLine(string name, int points)
        {
            this.Name = name;
            this.Points = points;
            // The creation time is used for ordering ties and for equality, and ServerHighscores
            // sends and signs it.
            this.Date = DateTime.Now;
        }

        public string Name
        {
            get;
            set;
        }

        public int Points
        {
            get;
            set;
        }

        public DateTime Date
        {
            get;
            set;
        }

        public bool IsFromServer
        {
            get;
            set;
        }

        public bool Synced { get; set; }

        public override string ToString()
        {
            // A name ACE with 1234 points renders as ACE - 000001234 followed by the date in
            // parentheses.
            return string.Format("{0} - {1} ({2})", Name, Points.ToString("000000000"), Date.ToString("dd/MM/yyyy"));
        }

        public int CompareTo(ScoreLine scoreLine)
        {
            // More points rank higher; on equal points the later date ranks higher, and equal
            // points and date compare as 0.
            if (this.Points > scoreLine.Points)
                return 1;
            if (this.Points == scoreLine.Points)
            {
                if (this.Date > scoreLine.Date)
                    return 1;
                else if (this.Date < scoreLine.Date)
                    return -1;
                else
                    return 0;
            }
            return -1;
        }

        public override bool Equals(object obj)
        {
            var sl = obj as ScoreLine;
            if (sl == null)
                return false;

            // Compares the date only down to the second and ignores IsFromServer and Synced, so a
            // server copy with the same name, points and second matches the local line.
            return sl.Name == this.Name && sl.Points == this.Points && sl.Date.Year == this.Date.Year && sl.Date.Month == this.Date.Month && sl.Date.Day == this.Date.Day && sl.Date.Hour == this.Date.Hour && sl.Date.Minute == this.Date.Minute && sl.Date.Second == this.Date.Second;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

    }
}
