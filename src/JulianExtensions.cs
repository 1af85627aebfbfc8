/*
 * Converts between DateTime and an int holding 1000 × (year − 1900) + day of year, so 123045 is
 * day 45 of the 123rd year after 1900; zero or less means no date.
 */
using System;

public static class JulianExtensions
{
    public static DateTime? ToJulianDate(this int julian)
    {
        return (julian <= 0) ? null : new DateTime(1900 + (julian / 1000), 1, 1).AddDays((julian % 1000) - 1);
    }

    public static int ToJulian(this DateTime? date)
    {
        return (date == null) ? 0 : ToJulian((DateTime)date);
    }

    public static int ToJulian(this DateTime date)
    {
        return 1000 * (date.Year - 1900) + date.DayOfYear;
    }
}
