/*
 * Holds a device's daylight saving setting as a support flag plus a start and an end moment, and
 * converts it to and from the device's text protocol. ToString writes support, start_time and
 * end_time attributes with each time as "month-day hour", and FromResponseString reads the same
 * form back from a command response. A failed response whose reason equals
 * DLSTimeNotSupportedReason yields an unsupported setting, and any other failure throws
 * DeviceException.
 */
using System;

namespace Workforce.Alvoto.FaceID
{
    /// <summary>
    /// 表示装置的虫抟貅r持O定^橐患量可用O定P可用rg
    /// </summary>
    public class DayLightSavingTimeSetting
    {
        /// <summary>
        /// Compared with a case-sensitive Equals against the parsed failure reason. Only this
        /// reason turns a failed response into Supported = false; every other reason throws.
        /// </summary>
        public static string DLSTimeNotSupportedReason = "Daylight Save Time Close";

        private bool supported;
        private DateTime startTime;
        private DateTime endTime;

        /// <summary>
        /// The defaults mean supported, with both times at DateTime.MinValue, which ToString
        /// renders as "1-1 0".
        /// </summary>
        public DayLightSavingTimeSetting()
        {
            Supported = true;
            StartTime = DateTime.MinValue;
            EndTime = DateTime.MinValue;
        }

        /// <summary>
        /// 是否支持虫抟r持O定
        /// </summary>
        public bool Supported
        {
            get { return this.supported; }
            set { this.supported = value; }
        }
        /// <summary>
        /// 虫拌_始rg
        /// </summary>
        public DateTime StartTime
        {
            get { return this.startTime; }
            set { this.startTime = value; }
        }
        /// <summary>
        /// 虫拌Yrg
        /// </summary>
        public DateTime EndTime
        {
            get { return this.endTime; }
            set { this.endTime = value; }
        }

        /// <summary>
        /// Only month, day and hour are kept, without zero padding, and year, minutes and seconds
        /// are dropped. Example: Supported true, start 25 March 02:00 and end 28 October 03:00 give
        /// support="1" start_time="3-25 2" end_time="10-28 3".
        /// </summary>
        public override string ToString()
        {
            int enableDLSTime = 0;

            if (Supported)
                enableDLSTime = 1;

            string startTime = StartTime.Month.ToString() + "-" + StartTime.Day.ToString() + " " + StartTime.Hour.ToString();
            string endTime = EndTime.Month.ToString() + "-" + EndTime.Day.ToString() + " " + EndTime.Hour.ToString();

            return string.Format("support=\"{0}\" start_time=\"{1}\" end_time=\"{2}\"",
                                 enableDLSTime, startTime, endTime);
        }

        /// <summary>
        /// A missing start_time or end_time attribute leaves that time at DateTime.MinValue. A
        /// value that is not in "month-day hour" form throws from Substring or Convert.ToInt32.
        /// </summary>
        public static DayLightSavingTimeSetting FromResponseString(string response)
        {
            DayLightSavingTimeSetting setting = new DayLightSavingTimeSetting();
            string startTag;
            int index;

            if (CommonFunctions.IsCmdExecSuccess(response))
            {
                setting.Supported = true;

                startTag = "start_time=\"";
                if ((index = response.IndexOf(startTag)) != -1)
                {
                    int tempIndex;
                    int nextSearchIndex = index + startTag.Length;
                    // The value runs up to the next double quote after the tag, so it cannot
                    // itself contain a quote.
                    int searchLength = response.IndexOf('"', nextSearchIndex) - nextSearchIndex;
                    string dlsStartTime = response.Substring(nextSearchIndex, searchLength);

                    tempIndex = 0;
                    searchLength = dlsStartTime.IndexOf('-');
                    int sMonth = Convert.ToInt32(dlsStartTime.Substring(tempIndex, searchLength));

                    // Steps past the '-' separator, and the day runs up to the first space. Trace
                    // for "3-25 2": month "3" is taken from 0 with length 1, tempIndex becomes 2,
                    // searchLength 4 - 2 = 2 gives day "25", and tempIndex 5 gives hour "2".
                    tempIndex = searchLength + 1;
                    searchLength = dlsStartTime.IndexOf(' ') - tempIndex;
                    int sDay = Convert.ToInt32(dlsStartTime.Substring(tempIndex, searchLength));

                    tempIndex = tempIndex + searchLength + 1;
                    int sHour = Convert.ToInt32(dlsStartTime.Substring(tempIndex));

                    // The year comes from the local clock at parse time, because the response
                    // carries none. A month, day and hour that are invalid for that year make the
                    // DateTime constructor throw.
                    setting.StartTime = new DateTime(DateTime.Now.Year, sMonth, sDay, sHour, 0, 0);
                }

                startTag = "end_time=\"";
                if ((index = response.IndexOf(startTag)) != -1)
                {
                    int tempIndex;
                    int nextSearchIndex = index + startTag.Length;
                    int searchLength = response.IndexOf('"', nextSearchIndex) - nextSearchIndex;
                    string dlsEndTime = response.Substring(nextSearchIndex, searchLength);

                    tempIndex = 0;
                    searchLength = dlsEndTime.IndexOf('-');
                    int eMonth = Convert.ToInt32(dlsEndTime.Substring(tempIndex, searchLength));

                    tempIndex = searchLength + 1;
                    searchLength = dlsEndTime.IndexOf(' ') - tempIndex;
                    int eDay = Convert.ToInt32(dlsEndTime.Substring(tempIndex, searchLength));

                    tempIndex = tempIndex + searchLength + 1;
                    int eHour = Convert.ToInt32(dlsEndTime.Substring(tempIndex));

                    setting.EndTime = new DateTime(DateTime.Now.Year, eMonth, eDay, eHour, 0, 0);
                }
            }
            else
            {
                string failureReason = ResponseParser.FailureReason(response);
                if (failureReason.Equals(DLSTimeNotSupportedReason))
                {
                    setting.Supported = false;
                }
                else
                {
                    throw new Core.DeviceException(string.Format("Error occurred during static conversion from response string.\r\nDevice said: {0}", failureReason));
                }
            }
            return setting;
        }
    }
}
