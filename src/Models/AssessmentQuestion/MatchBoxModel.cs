/*
 * Models a match-the-box question. Each MatchBox pairs a left part with the right part that
 * belongs to it. GenerateRandomPartB builds a shuffled list of the right parts for display. Two
 * parts are equal when their MatchId strings are equal, so a right part picked from the shuffled
 * list can be compared with a pair's PartB.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace RallaTec.Models.AssessmentQuestion
{
    public class MatchBoxModel
    {
        /// <summary>
        /// A single static generator shared by every instance, so shuffles made in quick succession
        /// do not reuse the same seed.
        /// </summary>
        public static Random _random = new Random();
        public List<MatchBox> Answers { get; set; } = new List<MatchBox>();
        public List<MatchBoxPart> RandomPartB { get; set; } = new List<MatchBoxPart>();
        public void GenerateRandomPartB()
        {
            // Shuffles by giving each right part a random key and sorting on it. The result has
            // the same count as Answers and Answers is left unchanged; an empty Answers gives an
            // empty list.
            RandomPartB = Answers.Select(x => new { PartB = x.PartB, Seq = _random.Next() }).OrderBy(x => x.Seq).Select(x => x.PartB).ToList();
        }
    }

    public class MatchBox
    {
        public MatchBoxPart PartA { get; set; }
        public MatchBoxPart PartB { get; set; }
        public Thickness Margin { get; set; }
    }

    public class MatchBoxPart
    {
        public MatchBoxPart()
        {
            // A Guid string is 36 characters, so Substring(30) keeps its last six characters as a
            // short id.
            MatchId = System.Guid.NewGuid().ToString().Substring(30);
        }

        public string Text { get; set; }

        public string MatchId { get; set; }

        public override string ToString()
        {
            return this.Text;
        }

        public override bool Equals(object obj)
        {
            // A null or non-MatchBoxPart argument yields null here, and comparing null with a
            // non-null MatchId is not zero, so the result is false.
            return string.Compare((obj as MatchBoxPart)?.MatchId, this.MatchId) == 0;
        }

        public override int GetHashCode()
        {
            return this.MatchId.GetHashCode();
        }
    }
}
