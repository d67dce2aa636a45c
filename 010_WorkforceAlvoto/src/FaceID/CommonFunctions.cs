namespace Workforce.Alvoto.FaceID
{
	using System;
	using System.Collections.Generic;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Contains helper methods to implement with the device SDK.
    /// </summary>
    public static class CommonFunctions
    {
        /// <summary>
        /// Determines whether or not the last command was successful.
        /// </summary>
        /// <param name="resultStr">Result from last command</param>
        public static Boolean IsCmdExecSuccess(string resultStr)
        {
            int findPos = resultStr.IndexOf("success");
            if (findPos > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }   
	    
	    public static String getHWDeviceTime(string resultStr)
        { 
		    int beginIndex = resultStr.IndexOf("time=\"");
		    string rest = resultStr.Substring(beginIndex+6);
		    int endIndex = rest.IndexOf("\"");
		    return rest.Substring(0, endIndex);
	    }
	    
	    public static String getDayLightStartTime(string resultStr)
        { 
		    int beginIndex = resultStr.IndexOf("start_time=");
            int endIndex = resultStr.IndexOf("end_time=");//第一个end_time的位置
		    string startTime = resultStr.Substring(beginIndex, endIndex-beginIndex);
		    return startTime;
	    }
	    
		public static String getDayLightEndTime(string resultStr)
        {
            int beginIndex = resultStr.IndexOf("end_time=");//第一个end_time的位置
            int endIndex = resultStr.IndexOf(" )");
            string endTime = resultStr.Substring(beginIndex, endIndex - beginIndex);
            return endTime;
        }
	    
		public static String getWorkStatus(string resultStr)
        {
            int beginIndex = resultStr.IndexOf("success") + 9;
            int endIndex = resultStr.IndexOf(")");
            string workStatus = resultStr.Substring(beginIndex, endIndex - beginIndex);
            return workStatus;
        }
	
        /// <summary>
        /// Gets all the employee Ids 
        /// </summary>
        /// <param name="resultStr">Result of the GetEmployeeID SDK call</param>
        public static List<String> getAllEmployeeID(string resultStr)
        {
            string idPattern = "id=\"([0-9]+)\"";
            MatchCollection matches = Regex.Matches(resultStr, idPattern);
            List<String> ids = new List<String>();

            if (matches != null)
            {
                foreach (Match match in matches)
                {
                    int n = match.Value.Length;
                    String id = match.Value.Substring(4, n - 5);
                    ids.Add(id);
                }
            }

            return ids;
        }

        /// <summary>
        /// Gets all the employee names from given GetEmployee result
        /// </summary>
        /// <param name="strResult">Result of GetEmployee command</param>
        public static List<String> getAllPicName(string strResult)
        {
            List<String> namesList = new List<String>();

            while (strResult.IndexOf("name=\"") != -1)
            {
                int posNamePrefix = strResult.IndexOf("name=\"") + "name=\"".Length;
                strResult = strResult.Substring(posNamePrefix);
                int namePos = strResult.IndexOf("\"");
                String name = strResult.Substring(0, namePos);

                namesList.Add(name);
                strResult = strResult.Substring(namePos);
            }
            return namesList;
        }

        /// <summary>
        /// Retrieves the employee's name from a given file path
        /// </summary>
        /// <param name="strPicPathName">the path to the file containing the employee picture and name</param>
        public static String getPicNameFromPath(String strPicPathName)
        {
            int pos = strPicPathName.LastIndexOf('\\')+1;
            string picName = strPicPathName.Substring(pos, strPicPathName.Length - pos);

            return picName;
        }
    }
}
