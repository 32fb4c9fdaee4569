using System;
using System.IO;
using System.Reflection;

namespace ReputationLib
{
    /// <summary>
    /// all global values / strings used
    /// for this application
    /// </summary>
    /// 
    public static class Globals
    {
        /// <summary>
        /// The special folder that CreateAppDataFolder roots under. It is public and writable, so
        /// setting it before that call changes the root.
        /// </summary>
        public static Environment.SpecialFolder m_specialFolder;

        public static string AppDataFolder { get; set; }

        public static string ConnectionString { get; set; }

        /// <summary>
        /// ADO.NET invariant name of the provider that ConnectionString is written for.
        /// </summary>
        public static string ProviderName { get; set; }

        /// <summary>
        /// Base address of the website that the scrapers build their page addresses from.
        /// </summary>
        public static string SiteUrl { get; set; }

        public static int UserID { get; set; }

        public static TimeSpan TimeToScrape { get; set; }

        public static int Interval { get; set; }

        public static bool AdjustExistingDbTotals { get; set; }

        /// <summary>
        /// Built once in the static constructor; RepItem.CategoryColor reads from it.
        /// </summary>
        public static ColorDictionary CategoryColors { get; private set; }

        static Globals()
        {
            m_specialFolder = Environment.SpecialFolder.CommonApplicationData;

            AdjustExistingDbTotals = false;

            AppDataFolder = "";
            ConnectionString = "";
            ProviderName = "System.Data.SqlClient";
            SiteUrl = "http://www.codeproject.com/";
            UserID = 0;
            TimeToScrape = new TimeSpan( 0 );
            Interval = 0;
            CategoryColors = new ColorDictionary();
        }

        /// <summary>
        /// Return the folder where the application is running
        /// </summary>
        /// <returns></returns>
        public static string AppPath()
        {
            // This is the folder of the assembly holding this code, which need not be the startup
            // executable's folder.
            return Path.GetDirectoryName(
                            Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Create the root application path in app data
        /// </summary>
        /// <param name="folderName"></param>
        /// <returns></returns>
        public static string CreateAppDataFolder ( string folderName )
        {
            // Takes a single folder name. Separators are tolerated only if exactly one non-empty
            // segment remains, e.g. "\MyApp\" becomes "MyApp" while "A\B" throws. A null name
            // throws at Trim. On success AppDataFolder is also set.
            string dataPath = "";
            string appData = "";

            // remove leading and trailing spaces
            folderName = folderName.Trim();

            if ( folderName != "" )
            {
                try
                {
                    appData = Environment.GetFolderPath(m_specialFolder);
                }
                catch ( Exception ex )
                {
                    throw ex;
                }

                // ensure only the root folder name was passed in (it is used to make a root folder 
                // inside the app data folder)
                if ( folderName.Contains("\\") )
                {
                    // Only backslash counts as a separator here.
                    string[] folderSplit = folderName.Split('\\');

                    int count = 0;
                    int pos = -1;

                    for ( int i=0; i<folderSplit.Length; i++ )
                    {
                        if ( folderSplit[i] != "" )
                        {
                            if ( pos == -1 )
                                pos = i;

                            count++;
                        }
                    }

                    if ( count != 1 )
                        throw new Exception("Invalid folder name specified (this function only creates the root app data folder for the application).");

                    folderName = folderSplit[pos];
                }
            }

            // Only blank or whitespace-only input gets here empty, because the split path always
            // picks a non-empty segment.
            if ( folderName == "" )
                throw new Exception("Processed folder name resulted in an empty string.");

            try
            {
                dataPath = Path.Combine(appData,folderName);

                // CreateDirectory does nothing for an existing folder; the check just skips the
                // call.
                if ( Directory.Exists( dataPath ) == false )
                    Directory.CreateDirectory(dataPath);
            }
            catch ( Exception ex )
            {
                throw ex;
            }

            AppDataFolder = dataPath;

            return dataPath;

        } // End CreateAppDataFolder

        /// <summary>
        /// generic converstion from int to enum value. if you pass an int value in that does not exist
        /// under the specified enum, the defaultValue is passed back
        /// </summary>
        /// <typeparam name="T">any enum value</typeparam>
        /// <param name="value">value to convert</param>
        /// <param name="defaultValue">value if cannot convert in T</param>
        /// <returns></returns>
        public static T IntToEnum<T>( int value, T defaultValue )
        {
            // (T)(object)value unboxes an int, so this only works for enums whose underlying type
            // is int. Enum.IsDefined throws if T is not an enum or its underlying type differs.
            // Combined flag values are not defined names and return defaultValue.
            return Enum.IsDefined(typeof(T), value) ? (T)(object)value : defaultValue;
        }

        /// <summary>
        /// generic converstion from string to enum value. if you pass an string value in that does not exist
        /// under the specified enum, the defaultValue is passed back. Conversion is performed in a case sensitive
        /// manner.
        /// </summary>
        /// <typeparam name="T">any enum value</typeparam>
        /// <param name="value">value to convert</param>
        /// <param name="defaultValue">value if cannot convert in T</param>
        /// <returns></returns>
        public static T StringToEnum<T> ( string value, T defaultValue )
        {
            // Only an exact, case-sensitive member name matches. Numeric strings such as "2" and
            // comma-separated names return defaultValue, and a null value throws from IsDefined.
            return Enum.IsDefined(typeof(T), value) ? (T)Enum.Parse(typeof(T), value) : defaultValue;
        }

        #region -- regression results (single plot)
        /// <summary>
        /// X values are the array indices 0..n-1 and y values are the array elements. An empty
        /// array gives NaN results through 0/0 rather than an exception.
        /// </summary>
        public static RegressionProcessInfo Regress(double[] yAxis)
        {
            double sumX = 0.0;
            double sumSqdXVal = 0.0;
            double sumY = 0.0;
            double sumSqdYVal = 0.0;
            double sumXY = 0.0;
            double yCalc;
            double yError;
            double xVal;
            double yVal;
            double sampleSize = 0.0;

            RegressionProcessInfo rpi = new RegressionProcessInfo();

            for (int x = 0; x < yAxis.Length; x++)
            {
                xVal = x;
                yVal = yAxis[x];

                // look for range of values (high/low)
                if (xVal > rpi.XRangeH ) rpi.XRangeH = xVal;
                if (xVal < rpi.XRangeL ) rpi.XRangeL = xVal;
                if (yVal > rpi.YRangeH ) rpi.YRangeH = yVal;
                if (yVal < rpi.YRangeL ) rpi.YRangeL = yVal;

                sumX += xVal;
                sumSqdXVal += (xVal * xVal);

                sumY += yVal;
                sumSqdYVal += (yVal * yVal);

                sumXY += xVal * yVal;
                sampleSize += 1;
            }

            rpi.b = (sampleSize * sumXY - sumX * sumY) / (sampleSize * sumSqdXVal - sumX * sumX);
            // The intercept uses b, so b must be computed first.
            rpi.a = (sumY - (rpi.b * sumX)) / sampleSize;

            rpi.SampleSize = (int)sampleSize;

            // calculate the standard error of the least squares estimate
            for (int x = 0; x < yAxis.Length; x++)
            {
                xVal = x;
                yVal = yAxis[x];

                yCalc = rpi.a + (rpi.b * xVal);
                yError = yVal - yCalc;
                rpi.SigmaError = rpi.SigmaError + (yError * yError);
            }

            rpi.XMean = sumX / sampleSize;
            rpi.YMean = sumY / sampleSize;

            rpi.XStdDev = Math.Sqrt((sampleSize * sumSqdXVal - sumX * sumX) / (sampleSize * (sampleSize - 1)));
            rpi.YStdDev = Math.Sqrt((sampleSize * sumSqdYVal - sumY * sumY) / (sampleSize * (sampleSize - 1)));

            // Square root of the mean squared residual over n samples.
            rpi.StandardError = Math.Sqrt(rpi.SigmaError / rpi.SampleSize);

            // calculate the Pearson's R
            double Exx = (sumSqdXVal - ((sumX * sumX) / sampleSize));
            double Eyy = (sumSqdYVal - ((sumY * sumY) / sampleSize));
            double Exy = (sumXY - ((sumX * sumY) / sampleSize));

            rpi.PearsonsR = Exy / Math.Sqrt(Exx * Eyy);
            // With fewer than three samples, sampleSize - 2 is zero or negative, and with R of
            // exactly ±1 the root is zero, so t comes out infinite or NaN.
            rpi.t = rpi.PearsonsR / (Math.Sqrt((1.0 - Math.Pow(rpi.PearsonsR, 2)) / (sampleSize - 2.0)));

            return rpi;
        } // End Regress

        /// <summary>
        /// Computes the same a and b as the single-plot overload without the statistics; the two
        /// formulas must stay in step. The incoming values of a and b are ignored and overwritten.
        /// </summary>
        public static void Regress(double[] yAxis, ref double a, ref double b)
        {
            double sumX = 0.0;
            double sumSqdX = 0.0;
            double sumY = 0.0;
            double sumSqdY = 0.0;
            double sumXY = 0.0;
            double xVal;
            double yVal;
            double sample = 0.0;

            for (int x = 0; x < yAxis.Length; x++)
            {
                xVal = x;
                yVal = yAxis[x];

                sumX += xVal;
                sumSqdX += (xVal * xVal);

                sumY += yVal;
                sumSqdY += (yVal * yVal);

                sumXY += xVal * yVal;
                sample += 1;
            }

            b = (sample * sumXY - sumX * sumY) / (sample * sumSqdX - sumX * sumX);
            a = (sumY - (b * sumX)) / sample;
        }
        #endregion
    }
}
