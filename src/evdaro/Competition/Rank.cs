using System;

namespace evdaro.Competition
{
    /// <summary>
    /// Rank is an object that represent rank value, ex-aequo, first when tied,
    /// and is ToString and Sortable.
    /// </summary>
    [Serializable]
    public class Rank
    {
        /// <summary>
        /// ctor default
        /// </summary>
        public Rank()
        {
            Value = 0;
            Equal = false;
            FirstWhenTied = false;
        }
        /// <summary>
        /// normal ctor
        /// </summary>
        /// <param name="rank">rank value</param>
        public Rank(int rank)
        {
            // Equal and FirstWhenTied keep their default false.
            Value = rank;
        }
        /// <summary>
        /// normal ctor with equal
        /// </summary>
        /// <param name="rank">rank value</param>
        /// <param name="equal">Ex-Aequo</param>
        public Rank(int rank, bool equal)
        {
            Value = rank;
            Equal = equal;
        }
        /// <summary>
        /// normal ctor with equal and first when tied
        /// </summary>
        /// <param name="rank">rank value</param>
        /// <param name="equal">Ex-Aequo</param>
        /// <param name="firstWhenTied">First when tied</param>
        public Rank(int rank, bool equal, bool firstWhenTied)
        {
            Value = rank;
            Equal = equal;
            FirstWhenTied = firstWhenTied;
        }

        /// <summary>
        /// Calls with one to three arguments bind to the shorter constructors. This one is reached
        /// only when isPhotofinish is passed.
        /// </summary>
        public Rank(int rank, bool equal = false, bool firstWhenTied = false, bool isPhotofinish = false)
        {
            Value = rank;
            Equal = equal;
            FirstWhenTied = firstWhenTied;
            IsPhotofinish = isPhotofinish;
        }

        /// <summary>
        /// ctor with other Rank object
        /// </summary>
        /// <param name="rank">rank value</param>
        public Rank(Rank rank)
        {
            // Copies all four fields. A null rank throws.
            Value = rank.Value;
            Equal = rank.Equal;
            FirstWhenTied = rank.FirstWhenTied;
            IsPhotofinish = rank.IsPhotofinish;
        }
        public int Value
        {
            get; set;
        }
        public bool Equal
        {
            get; set;
        }
        public bool FirstWhenTied
        {
            get; set;
        }
        public bool IsPhotofinish
        {
            get; set;
        }
        /// <summary>
        /// Value 0 means unranked and prints as empty. A tie at 3 prints "=3", and ToString(true)
        /// prints "=3.".
        /// </summary>
        public override string ToString()
        {
            if (Value == 0)
                return "";
            else if (!Equal)
                return Value.ToString();
            else
                return ExAequoSign + Value.ToString();
        }
        public string ToString(bool withPoint)
        {
            if (Value == 0)
                return "";
            else if (!Equal)
                return Value.ToString() + (withPoint ? "." : "");
            else
                return ExAequoSign + Value.ToString() + (withPoint ? "." : "");
        }

        /// <summary>
        /// Static and writable: a change affects the text of every Rank.
        /// </summary>
        public static string ExAequoSign = "=";
    }



}
