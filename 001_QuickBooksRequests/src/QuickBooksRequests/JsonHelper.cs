#region

using System;

#endregion

namespace QuickBooksRequests
{
    /// <summary>
    ///     A class that converts strings to be compliant with the JSON format.
    /// </summary>
    internal sealed class JsonHelper
    {
        #region Fields

        /// <summary>
        ///     The content type for JSON.
        /// </summary>
        public static string ContentType = "application/json";

        /// <summary>
        ///     The difference between the DateTime.MinValue and the UNIX epoch in ticks.
        /// </summary>
        private static long EpochTicks = 621355968000000000;
        #endregion

        #region Methods

        /// <summary>
        ///     Method to create the date string in JSON format from a C# datetime string.
        /// </summary>
        /// <param name="value">The Date to transform.</param>
        /// <returns>A string in JSON Date format.</returns>
        public static string ToJsonDate(string value)
        {
            // Convert to the JSON date format.
            long milliseconds = 0;

            try
            {
                // Parse the date from the string.
                var date = DateFormatHelper.R(value);

                // Convert the date to milliseconds since the epoch.
                milliseconds = (date.O() - EpochTicks)/10000;
            }
            catch (Exception)
            {
                // Nothing to do just return the default one above.
            }

            var result = @"\/Date(" + milliseconds + @")\/";
            return result;
        }

        /// <summary>
        ///     Method to convert a C# boolean string to a JSON bool string.
        /// </summary>
        /// <param name="value">String to convert to a JSON string.</param>
        /// <returns>JSON string. Value that can be populated on a JSON structure.</returns>
        public static string ToJsonBool(string value)
        {
            try
            {
                var result = StringUtil.kO(value, false) ? "true" : "false";

                return result;
            }
            catch (Exception)
            {
                return "false";
            }
        }

        /// <summary>
        ///     Method to strip out JSON special characters.
        /// </summary>
        /// <param name="value">The value to transform.</param>
        /// <returns>The special character transformed to be in compliance.</returns>
        public static string EscapeJson(string value)
        {
            // Initiate the return string.
            string result = "";

            // Transform any special characters to be C# string appropriate.
            for (var index = 0; index < value.Length; index++)
            {
                // Get the character as an int.
                var character = value[index];

                if (character == 34)
                {
                    result = result + @"\""";
                }
                else if (character == 10)
                {
                    result = result + @"\n";
                }
                else if (character == 13)
                {
                    result = result + @"\r";
                }
                else if (character == 9)
                {
                    result = result + @"\t";
                }
                else if (character == 8)
                {
                    result = result + @"\b";
                }
                else if (character == 12)
                {
                    result = result + @"\f";
                }
                else if (character == 47)
                {
                    result = result + @"\/";
                }
                else if (character == 92)
                {
                    result = result + @"\\";
                }
                else
                {
                    result = result + character;
                }
            }

            // Return the transformed value.
            var escaped = result;

            return escaped;
        }

        #endregion
    }
}
