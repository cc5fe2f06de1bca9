/*
 * Holds one competitor's identity, grouping and result data as public fields with no behaviour of
 * its own. The empty constructor sets nothing, so the strings and both Rank fields start as null
 * and the numbers start as zero.
 */
namespace evdaro.Competition
{
    /// <summary>
    /// Competitors Data, shared by the photocell startclock and the chronometrage
    /// </summary>
    public class Competitor
    {
        public string Lastname;
        public string Firstname;
        public string Nation;
        public string Code; // example FFA swiss licence
        public string Club;
        public string Team;
        public string Sex;
        public int Bib;
        public int Year;

        public int ClassID;
        public int ClubID;
        public int TeamID;

        public string GroupBy1;
        public string GroupBy2;
        public string Info1;
        public string Info2;
        public string Points;

        public Rank TotalRank;
        public int TotalTime;
        public int TotalDiff;
        public enum enumState
        {
            OK,
            NotOK,
            DNS,
            DNF,
            DSQ,
            MIS
        };
        /// <summary>
        /// Defaults to OK, the first enum member, until a result state is assigned.
        /// </summary>
        public enumState TotalState;

        public Rank FinishRank;
        public int FinishTime;
        public float Speed; // calculated speed after startclock

        public Competitor()
        {

        }
    }
}
