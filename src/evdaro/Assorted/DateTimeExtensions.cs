using System;

namespace evdaro.Assorted;

public static class DateTimeExtensions
{
    /// <summary>Calculates the age on a specific date considering years, months and days.</summary>
    /// <param name = "birthday">The birthday.</param>
    /// <param name="comparison">The (optional) date to compare to (defaults to today, DateTime.Today).</param>   
    /// <returns> Age in years.</returns>   
    public static int GetAge(this DateTime birthday, DateTime? comparison = null) 
    {
        // A missing comparison means today's date at midnight.
        comparison ??= DateTime.Today;

        // Sentinel dates and birthdays after the comparison give 0 instead of an exception. This
        // check includes the time of day.
        if (birthday == DateTime.MinValue || birthday == DateTime.MaxValue || birthday > comparison) return 0;
        int years = 0;
        if (comparison.Value.Year - birthday.Year > 0 || 
            (comparison.Value.Year - birthday.Year == 0 && 
             (birthday.Month < comparison.Value.Month || 
              (birthday.Month == comparison.Value.Month && 
               birthday.Day <= comparison.Value.Day)))) 
        {
            int daysInBirthMonth = DateTime.DaysInMonth(birthday.Year, birthday.Month);
            int days = comparison.Value.Day + (daysInBirthMonth - birthday.Day);

            // Only month and day decide whether this year's birthday has passed, and the year
            // count drops by one when it hasn't. For someone born 2000-03-15, the result is 23 on
            // 2024-03-14 and 24 on 2024-03-15.
            if (comparison.Value.Month > birthday.Month) 
            {
                years = comparison.Value.Year - birthday.Year;
                // ReSharper disable once CanSimplifyArithmeticExpression
                // ReSharper disable once UnusedVariable
                int months = comparison.Value.Month - birthday.Month;
                // ReSharper disable once UnusedVariable
                int remainderDays = Math.Abs(days / daysInBirthMonth);
                // ReSharper disable once UnusedVariable
                int correctDays = (days % daysInBirthMonth + daysInBirthMonth) % daysInBirthMonth;
            }
            else if (comparison.Value.Month == birthday.Month) 
            {
                if (comparison.Value.Day >= birthday.Day) 
                {
                    years = comparison.Value.Year - birthday.Year;
                    // ReSharper disable once UnusedVariable
                    int days1 = comparison.Value.Day - birthday.Day;
                    // ReSharper disable once UnusedVariable
                    int months = 0;
                } 
                else 
                {
                    // A 29 February birthday counts as not yet reached on 28 February of a common
                    // year. For someone born 2000-02-29, the age is 22 on 2023-02-28 and 23 on
                    // 2023-03-01.
                    years = comparison.Value.Year - 1 - birthday.Year;
                    int daysInBirthMonth1 = DateTime.DaysInMonth(birthday.Year, birthday.Month);
                    // ReSharper disable once RedundantAssignment
                    // ReSharper disable once ArrangeRedundantParentheses
                    // ReSharper disable once UnusedVariable
                    var test = (daysInBirthMonth1 - birthday.Day) + comparison.Value.Day;
                    // ReSharper disable once UnusedVariable
                    int months = 11;
                }
            } 
            else 
            {
                years = comparison.Value.Year - 1 - birthday.Year;
                // ReSharper disable once UnusedVariable
                int months = comparison.Value.Month - birthday.Month + 11;
                // ReSharper disable once UnusedVariable
                // ReSharper disable once ArrangeRedundantParentheses
                int test = birthday.Month;
                // ReSharper disable once UnusedVariable
                int remainderDays = Math.Abs(days / daysInBirthMonth);
                // ReSharper disable once UnusedVariable
                int correctDays = (days % daysInBirthMonth + daysInBirthMonth) % daysInBirthMonth;
            }
        }
        else 
        {
            throw new ArgumentException("birthday date is not valid or is after comparison date");
        }

        return years;
    }
}
