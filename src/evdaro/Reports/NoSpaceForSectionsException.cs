/*
 * An exception that carries one integer, SectionsNeeded, which is set only by its constructor.
 */
using System;

namespace evdaro.Reports
{
    public class NoSpaceForSectionsException : Exception 
    {
        public int SectionsNeeded;

        public NoSpaceForSectionsException(int sectionsNeeded)
        {
            SectionsNeeded = sectionsNeeded;
        }
    }
}
