using System;

/// <summary>  
/// Sunrise/Sunset calculator  
/// </summary>  
internal class SunHelper
{
    #region nested types
    public enum CalcMode
    {
        Sunset = 0,
        Sunrise = 1
    };
    #endregion 

    #region fields
    private double Latitude;
    private double Longitude;
    #endregion

    #region ctor
    /// <summary>  
    /// Constructor  
    /// </summary>  
    /// <param name="latitude">Latitude of desired location</param>  
    /// <param name="longitude">Longitude of desired location</param>  
    public SunHelper(double latitude, double longitude)
    {
        Latitude = latitude;
        Longitude = longitude;
    }
    #endregion

    #region public methods
    /// <summary>  
    /// Calculates Suntimes  
    /// </summary>  
    /// <param name="date"> Date and time of calculation</param>  
    /// <param name="mode"> Calculation mode</param>  
    /// <returns>String with calculated time in format HH:MM</returns>  
    public String Calculate(DateTime date, CalcMode mode)
    {
        // Add 12 hours to prevent rounding error  
        date = date.AddHours(12);
        // Fractional year in radians: day 1 gives about 0.0172 and day 365 gives 2π.
        double A = (double)date.DayOfYear * 2 * Math.PI / 365;
        double TimeEq = 229.18 * (0.000075 + 0.001868 * Math.Cos(A) - 0.032077 *
                        Math.Sin(A) - 0.014615 * Math.Cos(2 * A) - 0.040849 * Math.Sin(2 * A));
        double Declination = 0.006918 - 0.399912 * Math.Cos(A) + 0.070257 * Math.Sin(A) - 0.006758 *
                             Math.Cos(2 * A) + 0.000907 * Math.Sin(2 * A) - 0.002697 * Math.Cos(3 * A)
                             + 0.00148 * Math.Sin(3 * A);
        Declination = Declination * 180 / Math.PI;
        A = Math.PI / 180;
        // 90.833 degrees covers atmospheric refraction and the sun's disc radius.
        double Zenith = 90.833;
        double HourAngle = Math.Cos(A * Zenith) / (Math.Cos(A * Latitude) * Math.Cos(A * Declination));
        HourAngle = HourAngle - Math.Tan(A * Latitude) * Math.Tan(A * Declination);
        // For polar day or night the cosine falls outside -1..1 and Acos returns NaN, which
        // HoursMinutes turns into "--:--".
        HourAngle = Math.Acos(HourAngle) / A;
        TimeZone zone = TimeZone.CurrentTimeZone;
        System.Globalization.DaylightTime daylight = zone.GetDaylightChanges(date.Year);
        // Only whole hours of the daylight delta are used.
        double DLSTime = zone.IsDaylightSavingTime(date) ? daylight.Delta.Hours : 0;
        double StdOffset = zone.GetUtcOffset(date).TotalHours - (zone.IsDaylightSavingTime(date) ? daylight.Delta.TotalHours : 0);
        if (mode == CalcMode.Sunset)
        {
            // 720 is solar noon in minutes, and each degree of longitude adds 4 minutes.
            A = 720 + 4 * (Longitude + HourAngle) - TimeEq;
        }
        else
        {
            A = 720 + 4 * (Longitude - HourAngle) - TimeEq;
        }
        // Minutes become hours plus the standard zone offset and DST, so in UTC 390 minutes with
        // one hour of DST gives 7.5, formatted as 7:30.
        A = (A / 60) + StdOffset + DLSTime;
        return HoursMinutes(A);
    }
    #endregion

    #region helper methods
    private String HoursMinutes(double time)
    {
        double hours = Math.Floor(time);
        double minutes = Math.Round(60 * Frac(time));
        // Rounding can give 60 minutes, which carries into the hour, so 6.9999 shows as 7:00.
        if (minutes == 60)
        {
            minutes = 0;
            hours++;
        }
        String result = hours + ":";
        if (minutes >= 10)
        {
            result += minutes;
        }
        else
        {
            result = result + "0" + minutes;
        }
        // never rises/sets
        if (result.LastIndexOf('N')>0)
        {
            result = "--:--";
        }
        return result;
    }

    private double Frac(double X)
    {
        X -= Math.Floor(X);
        if (X < 0) X++;
        return X;
    }
    #endregion  
}
