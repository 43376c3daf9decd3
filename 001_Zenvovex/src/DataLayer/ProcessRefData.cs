/*
 * Loads reference lists of cabin classes and SSRCodes items, either from a web service that
 * returns JSON or from a local SQL Server Compact database file. Each database loader first calls
 * GetReferenceDataFile to find the file, then opens a connection, reads every row of one table and
 * appends one model object per row. Results go into static lists that live as long as the process.
 * Both cabin-class loaders append to the same list, and nothing here clears it, so each call adds
 * its rows after whatever earlier calls left. Read errors in the database loaders are shown in a
 * popup instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using Zenvovex.Common;
using Newtonsoft.Json.Linq;
using Zenvovex.Models;
using Zenvovex.ViewModels;

namespace Zenvovex.DataLayer
{
    internal static class ProcessRefData
    {
        static string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        static string localAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// Set by GetReferenceDataFile. It stays null until a database file is found, and after
        /// that it keeps the last path found.
        /// </summary>
        static string referenceDataFile = null;
        static List<SSRCodes> sSRCodesRefList = new List<SSRCodes>();
        static List<CabinClass> cabinClassRefList = new List<CabinClass>();
        /// <summary>
        /// Read once by the static initializer, so a change to AppUrl after this class is first
        /// used does not reach FetchRefData.
        /// </summary>
        static string appsurl = AppSettingsVM.Instance.AppUrl;
        static Common.ProcessHTTPRequest processHttpRequest = new Common.ProcessHTTPRequest();
        static Utils util = new Utils();

        public static List<CabinClass> PopulateWebClassmapperList()
        {
            // "rcls" becomes the table query value, so the request goes to the app URL plus
            // /iata/service?tag=iata&table=rcls.
            var response = FetchRefData("rcls");
            if (response != null)
            {

                var data = response["data"];
                var result = new JArray();

                // If the response has no data key, result stays an empty JArray, HasValues is
                // false, and the list is returned unchanged.
                if (data != null)
                {
                    result = response["data"].Value<JArray>();
                }

                if (result.HasValues)
                {
                    for (int i = 0; i < result.Count; i++)
                    {
                        CabinClass classItem = new CabinClass();
                        // Each element must carry airline_code, class_code and description. If a
                        // field is missing, the lookup gives null, and calling .Value on it
                        // throws; this method has no catch, so the exception reaches the caller
                        // and items added before it stay in the list.
                        classItem.AirlineCode = ((JValue)result[i]["airline_code"]).Value.ToString();
                        classItem.ClassCode = ((JValue)result[i]["class_code"]).Value.ToString();
                        classItem.Description = ((JValue)result[i]["description"]).Value.ToString();
                        cabinClassRefList.Add(classItem);
                    }
                }
            }

            return cabinClassRefList;
        }

        public static JObject FetchRefData(string dataType)
        {
            var response = new JObject();
            // An empty string is passed as the second argument of HttpRequestMessage, and its
            // JObject result is returned as it is, with no check on it.
            var webResult = processHttpRequest.HttpRequestMessage(appsurl + $"/iata/service?tag=iata&table={dataType}", string.Empty);

            return webResult;
        }

        public static List<SSRCodes> PopulateSSRCodesRefList()
        {
            GetReferenceDataFile();
            SqlCeConnection cnn = null;
            SqlCeDataReader rdr = null;
            SqlCeCommand sqlComm = null;

            // When no database file was found, the query is skipped and the static list is
            // returned as it stands.
            if (!string.IsNullOrEmpty(referenceDataFile) && File.Exists(referenceDataFile))
            {
                string connString = string.Format("Data Source = {0}", referenceDataFile);
                try
                {
                    cnn = new SqlCeConnection();
                    cnn.ConnectionString = connString;
                    cnn.Open();

                    sqlComm = cnn.CreateCommand();

                    // Only rows whose CoreSystem is 'G' are loaded.
                    sqlComm.CommandText = "SELECT * FROM SpecialServiceRequests where CoreSystem = 'G'";

                    using (rdr = sqlComm.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            SSRCodes item = new SSRCodes();
                            // These are direct string casts, so a DBNull in Code, Type or
                            // Description throws InvalidCastException. The catch below turns it
                            // into a popup, and rows read before it stay in the list.
                            string code = (string)rdr["Code"];
                            string type = (string)rdr["Type"];
                            string description = (string)rdr["Description"];
                            item.Code = code;
                            item.Description = description;
                            // Maps the one-letter Type with case-sensitive Equals: "M" gives Meal,
                            // "W" gives Wheelchair, "O" gives Miscellaneous, and any other value,
                            // such as "m", gives an empty Category.
                            if (type.Equals("O"))
                            {
                                item.Category = "Miscellaneous";
                            }
                            else if (type.Equals("M"))
                            {
                                item.Category = "Meal";
                            }
                            else if (type.Equals("W"))
                            {
                                item.Category = "Wheelchair";
                            }
                            else
                            {
                                item.Category = String.Empty;
                            }
                            sSRCodesRefList.Add(item);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is not rethrown, so the caller still gets the list and cannot
                    // tell that loading stopped early.
                    Helper.DispShowPopup(ex.Message, 10);
                }
                finally
                {
                    // Disposing and closing in finally runs even when the query fails partway.
                    if (sqlComm != null)
                    {
                        sqlComm.Dispose();
                    }
                    if (cnn != null)
                    {
                        cnn.Close();
                    }
                }
            }
            return sSRCodesRefList;
        }

        public static List<CabinClass> PopulateClassmapperList()
        {
            GetReferenceDataFile();
            SqlCeConnection cnn = null;
            SqlCeDataReader rdr = null;
            SqlCeCommand sqlComm = null;

            if (!string.IsNullOrEmpty(referenceDataFile) && File.Exists(referenceDataFile))
            {
                string connString = string.Format("Data Source = {0}", referenceDataFile);
                try
                {
                    cnn = new SqlCeConnection();
                    cnn.ConnectionString = connString;
                    cnn.Open();

                    sqlComm = cnn.CreateCommand();

                    // Reads every CabinClass row with no filter and appends each one to the same
                    // list that PopulateWebClassmapperList fills.
                    sqlComm.CommandText = "SELECT * FROM CabinClass";

                    using (rdr = sqlComm.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            CabinClass item = new CabinClass();
                            string airlineCode = (string)rdr["AirlineCode"];
                            string code = (string)rdr["Code"];
                            string description = (string)rdr["Description"];
                            item.ClassCode = code;
                            item.Description = description;
                            item.AirlineCode = airlineCode;
                            cabinClassRefList.Add(item);
                        }
                    }

                    if (sqlComm != null)
                    {
                        sqlComm.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    Helper.DispShowPopup(ex.Message, 10);
                }
                finally
                {
                    if (cnn != null)
                    {
                        cnn.Close();
                    }
                }
            }
            return cabinClassRefList;
        }

        private static string GetReferenceDataFile()
        {
            // Checks the roaming application-data folder before the local one, using the same
            // relative cache path, and the first file that exists wins. If neither exists,
            // referenceDataFile keeps its earlier value.
            if (File.Exists(String.Format(@"{0}\Travelport\TravelData\cache\Traveldata.sdf", appDataFolder)))
            {
                referenceDataFile = String.Format(@"{0}\Travelport\TravelData\cache\Traveldata.sdf", appDataFolder);
            }
            else if (File.Exists(String.Format(@"{0}\Travelport\TravelData\cache\Traveldata.sdf", localAppDataFolder)))
            {
                referenceDataFile = String.Format(@"{0}\Travelport\TravelData\cache\Traveldata.sdf", localAppDataFolder);
            }
            // Callers in this class ignore the return value and read referenceDataFile directly.
            return referenceDataFile;
        }
    }
}
