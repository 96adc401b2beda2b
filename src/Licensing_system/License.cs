/*
 * Holds a decoded license's expiry, enabled features and type, and derives from the expiry date
 * the reminder text for the user and whether the license has lapsed. GetDateAlert and IsOutOfDate
 * both read the local clock at call time, so their results change as time passes without any state
 * being updated.
 */
using DorvaTra.Common;
using System;
using System.Net.Http;

namespace DorvaTra.Licensing_system
{
    public class License
    {
        public string Name { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Expiration date of the license
        /// </summary>
        public DateTime DateOfExpiration { get; set; }
        /// <summary>
        /// Features that the license activates
        /// </summary>
        public Features Features { get; set; }
        /// <summary>
        /// License type
        /// </summary>
        public TypeOfLicense Type { get; set; }

        public License()
        {

        }

        public License(DateTime dateOfExpiration, Features features, TypeOfLicense type)
        {
            DateOfExpiration = dateOfExpiration;
            Features = features;
            Type = type;
        }

        public string GetDateAlert(bool isFirstTime)
        {
            string alertMessage = string.Empty; ;
            // Whole days left, rounded to the nearest integer, with halves going to the even
            // neighbor: 14.6 days left gives 15, and an expired license gives zero or a negative
            // count.
            double numDays = Math.Round(DateOfExpiration.Subtract(DateTime.Now).TotalDays);
            // Singular only when the rounded count is 1; the tolerance avoids an exact
            // floating-point equality test.
            string dayUnit = (Math.Abs(numDays - 1.0) < 0.1 ? "day" : "days");

            int countofMonths = GetCountOfMonths(DateTime.Now, DateOfExpiration);

            if (isFirstTime)
            {
                alertMessage =
                    $"Thank you for choosing Torrivio! You may continue using Torrivio for {numDays} {dayUnit}. Once the evaluation period ends, you must register your Torrivio software license to continue using all features.";
            }
            else if (Type == TypeOfLicense.Trial)
            {
                alertMessage = 
                    $"Your Torrivio software evaluation period will expire in {numDays} {dayUnit}.";
            }
            else if (countofMonths <= 1)
            {
                // Reached only for non-trial licenses on later calls, when expiry is at most one
                // calendar month away; in every other case the method returns an empty string.
                alertMessage = 
                    $"Your Torrivio software evaluation period will expire in {numDays} {dayUnit}.";
            }
            return alertMessage;
        }

        public bool IsOutOfDate()
        {
            // Strictly later, so at the exact expiry moment the license still counts as valid.
            if (DateTime.Now > DateOfExpiration)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts calendar-month boundaries and ignores days: December to the following January
        /// gives (1 - 12) + 12 * 1 = 1, even one day apart, and a past end date gives a negative
        /// count.
        /// </summary>
        private int GetCountOfMonths(DateTime stratDate, DateTime endDate)
        {
            int months = (endDate.Month - stratDate.Month) + 12 * (endDate.Year - stratDate.Year);
            return months;
        }
    }
}
