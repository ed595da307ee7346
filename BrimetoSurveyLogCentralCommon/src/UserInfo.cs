/*
 * Models the data in a user's info file in two forms: an internal user with name and location, and
 * a customer with self-entered company, city and country plus IP-based lookup fields. Each type
 * saves and loads a plain-text form through InfoFile, a '#' header line followed by 'name: value'
 * lines, and an XML form with the header string as root element. The base class picks the concrete
 * type by searching the text file for a header string, but returns an empty instance, so
 * FromPlainText must still be called to fill it.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.IO;

namespace Brimeto.Survey.LogCentral.Common
{
    public abstract class UserInfo
    {
        #region headers
        static public readonly string customerInfoHeaderString = "LogCentralCustomer";
        static public readonly string brimetoUserInfoHeaderString = "LogCentralBrimetoUser";
        #endregion

        #region abstracts
        /// <summary>
        /// ToXml() returns the XML text and ToXml(filePath) saves it; FromXml and FromPlainText
        /// return false when the expected header is absent.
        /// </summary>
        public abstract string ToXml();
        public abstract void ToXml(string filePath);
        public abstract bool FromXml(string filePath);

        public abstract void ToPlainText(string filePath);
        public abstract bool FromPlainText(string filePath);
        #endregion

        #region static methods

        /// <summary>
        /// Checks the internal-user header before the customer header, and since StringExists
        /// matches text anywhere in a line, a file containing both is treated as internal. Returns
        /// null when neither is found or the file does not exist.
        /// </summary>
        public static UserInfo GetUserInfoInstance(string filePath)
        {
            UserInfo userInfo = null;
            InfoFile infoFile = new InfoFile(filePath, FileAccess.Read);
            if (infoFile.StringExists(brimetoUserInfoHeaderString))
            {
                userInfo = new BrimetoUserInfo();
            }
            else if (infoFile.StringExists(customerInfoHeaderString))
            {
                userInfo = new CustomerInfo();
            }
            infoFile.Close();
            return userInfo;
        }

        /// <summary>
        /// Writes a default record: for an internal user the current account name and an empty
        /// location; for a customer empty entered fields and country code "??", with lookup fields
        /// left out because no IP is set yet.
        /// </summary>
        public static UserInfo CreateUserInfoFile(string filePath, bool isBrimetoInternalUser)
        {
            UserInfo userInfo;
            if (isBrimetoInternalUser)
            {
                userInfo = new BrimetoUserInfo();
                userInfo.ToPlainText(filePath);
            }
            else
            {
                userInfo = new CustomerInfo();
                userInfo.ToPlainText(filePath);
            }
            return userInfo;
        }

        public static void CorrectUserName(ref string userName)
        {
            // all system generated data on server is done with SYSTEM-user account
            if (userName.ToUpper() == "SYSTEM")
            {
                // A stored name of SYSTEM in any case is replaced by the upper-cased name of the
                // account running this process, not the account that wrote the file.
                userName = Environment.UserName.ToUpper();
            }
        }

        public static bool isInBrimetoDomain
        {
            get
            {
                string domainName = Environment.GetEnvironmentVariable("USERDNSDOMAIN");
                // True when the DNS domain of the current logon, upper-cased, contains the fixed
                // domain text; false when USERDNSDOMAIN is unset or empty.
                return !String.IsNullOrEmpty(domainName) && domainName.ToUpper().Contains("BRIMETOCORP");
            }
        }
        #endregion
    }

    public class CustomerInfo : UserInfo
    {
        #region headers
        static private readonly string userEnteredCompanyNameString = "UserEnteredCompanyName";
        static private readonly string userEnteredCountryString     = "UserEnteredCountry";
        static private readonly string userEnteredCityString        = "UserEnteredCity";

        static private readonly string ipAddressString              = "IP";
        static private readonly string lookupCountryString          = "LookupCountry";
        static private readonly string lookupCityString             = "LookupCity";
        static private readonly string lookupLongitudeString        = "LookupLongitude";
        static private readonly string lookupLatitudeString         = "LookupLatitude";
        #endregion

        #region public members
        public string       userEnteredCompanyName = "";
        public string       userEnteredCity = "";
        /// <summary>
        /// Defaults to the "??" placeholder, so an unset country is saved as ?? and reads back with
        /// isDefined false.
        /// </summary>
        public CountryInfo  userEnteredCountry = new CountryInfo();

        /// <summary>
        /// Set only by FromPlainText or FromXml; while it is null or empty, ToPlainText omits all
        /// lookup fields.
        /// </summary>
        public string       ipAddress              { get; private set; }
        public CountryInfo  lookupCountry          { get; private set; } = new CountryInfo();
        public string       lookupCity             { get; private set; }
        public string       lookupLatitude          { get; private set; }
        public string       lookupLongitude          { get; private set; }
        #endregion

        #region static methods
        /// <summary>
        /// Returns null only for a missing file; otherwise the instance keeps its defaults if the
        /// customer header is absent, since the FromPlainText result is ignored.
        /// </summary>
        static public CustomerInfo ReadInfo(string filePath)
        {
            CustomerInfo t = null;
            if (File.Exists(filePath))
            {
                t = new CustomerInfo();
                t.FromPlainText(filePath);
            }
            return t;
        }
        #endregion

        override public bool FromXml(string filePath)
        {
            bool okay = false;
            
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(filePath);
            XPathNavigator navigator = xmlDocument.CreateNavigator();

            // Fields are read in the order ToXml writes them: after the country child, each
            // MoveToNext searches only later siblings. If the country element is absent, the
            // navigator stays on the header, no other field is read, and the result is still true.
            if (navigator.MoveToChild(customerInfoHeaderString, ""))
            {
                if (navigator.MoveToChild(userEnteredCountryString, ""))
                {
                    userEnteredCountry = CountryInfo.Parse(navigator.Value);
                }
                if (navigator.MoveToNext(userEnteredCityString, ""))
                {
                    userEnteredCity = navigator.Value;
                }
                if (navigator.MoveToNext(userEnteredCompanyNameString, ""))
                {
                    userEnteredCompanyName = navigator.Value;
                }
                if (navigator.MoveToNext(ipAddressString, ""))
                {
                    ipAddress = navigator.Value;
                }
                if (navigator.MoveToNext(lookupCountryString, ""))
                {
                    lookupCountry = CountryInfo.Parse(navigator.Value);
                }
                if (navigator.MoveToNext(lookupCityString, ""))
                {
                    lookupCity = navigator.Value;
                    // Done to fix the spurious "Unknown(13)" entries in the data.
                    if (lookupCity.Contains("Unknown"))
                        lookupCity = "??";
                }
                if (navigator.MoveToNext(lookupLatitudeString, ""))
                {
                    lookupLatitude = navigator.Value;
                }
                if (navigator.MoveToNext(lookupLongitudeString, ""))
                {
                    lookupLongitude = navigator.Value;
                }

                okay = true;
            }

            return okay;
        }

        /// <summary>
        /// The element order here must match the order FromXml reads them in, or later fields are
        /// skipped on reading.
        /// </summary>
        override public string ToXml()
        {
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement infoNode = xmlDocument.CreateElement(customerInfoHeaderString);
            
            XmlElement element = xmlDocument.CreateElement(userEnteredCountryString);
            // Only the code is stored; CountryInfo.Parse later turns it back into a CountryInfo
            // with the name taken from the country list.
            element.InnerText = userEnteredCountry.Code;
            infoNode.AppendChild(element);

            element = xmlDocument.CreateElement(userEnteredCityString);
            element.InnerText   = userEnteredCity;
            infoNode.AppendChild(element);

            element = xmlDocument.CreateElement(userEnteredCompanyNameString);
            element.InnerText = userEnteredCompanyName;
            infoNode.AppendChild(element);

            element = xmlDocument.CreateElement(ipAddressString);
            element.InnerText = ipAddress;
            infoNode.AppendChild(element);

            element = xmlDocument.CreateElement(lookupCountryString);
            element.InnerText = lookupCountry.Code;
            infoNode.AppendChild(element);

            element = xmlDocument.CreateElement(lookupCityString);
            element.InnerText = lookupCity;
            infoNode.AppendChild(element);

            element = xmlDocument.CreateElement(lookupLatitudeString);
            element.InnerText = lookupLatitude;
            infoNode.AppendChild(element);

            element = xmlDocument.CreateElement(lookupLongitudeString);
            element.InnerText = lookupLongitude;
            infoNode.AppendChild(element);

            xmlDocument.AppendChild(infoNode);

            return xmlDocument.InnerXml;
        }

        override public void ToXml(string filePath)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.InnerXml = this.ToXml();
            xmlDocument.Save(filePath);
        }

        override public bool FromPlainText(string filePath)
        {
            bool okay = false;
           
            InfoFile infoFile = new InfoFile(filePath, FileAccess.Read);

            if (infoFile.StringExists(customerInfoHeaderString))
            {
                // A missing element gives "", for which Parse returns the placeholder; a stored
                // two-letter code gets its name from the country list.
                userEnteredCountry  = CountryInfo.Parse(infoFile.ReadElement(userEnteredCountryString));
                userEnteredCity     = infoFile.ReadElement(userEnteredCityString);
                userEnteredCompanyName = infoFile.ReadElement(userEnteredCompanyNameString);
                ipAddress           = infoFile.ReadElement(ipAddressString);
                lookupCountry       = CountryInfo.Parse(infoFile.ReadElement(lookupCountryString));
                lookupCity = infoFile.ReadElement(lookupCityString);
                // ReadElement returns "" rather than null for a missing element here, because the
                // reader exists once the header was found, so Contains is always given a string.
                if (lookupCity.Contains("Unknown"))
                {
                    lookupCity = "??";
                }
                lookupLongitude = infoFile.ReadElement(lookupLongitudeString);
                lookupLatitude = infoFile.ReadElement(lookupLatitudeString);

                okay = true;
            }
            infoFile.Close();

            return okay;
        }

        override public void ToPlainText(string filePath)
        {
            InfoFile infoFile = new InfoFile(filePath, FileAccess.Write);

            infoFile.WriteComment(customerInfoHeaderString);
            infoFile.WriteElement(userEnteredCountryString, userEnteredCountry.Code);
            infoFile.WriteElement(userEnteredCityString, userEnteredCity);
            infoFile.WriteElement(userEnteredCompanyNameString, userEnteredCompanyName);
            // Lookup fields are written only once an IP address is known; FromPlainText then reads
            // the absent ones back as empty strings.
            if (!String.IsNullOrEmpty(ipAddress))
            {
                infoFile.WriteElement(ipAddressString, ipAddress);
                infoFile.WriteElement(lookupCountryString, lookupCountry.Code);
                infoFile.WriteElement(lookupCityString, lookupCity);
                infoFile.WriteElement(lookupLongitudeString, lookupLongitude);
                infoFile.WriteElement(lookupLatitudeString, lookupLatitude);
            }

            infoFile.Close();
        }
    }

    public class BrimetoUserInfo : UserInfo
    {
        #region headers
        static private readonly string userNameString = "UserName";
        static private readonly string locationString = "Location";
        #endregion

        #region public members
        /// <summary>
        /// Defaults to the account running the process.
        /// </summary>
        public string userName = Environment.UserName;
        public string location;
        #endregion

        #region static methods
        /// <summary>
        /// As with CustomerInfo.ReadInfo, null is returned only for a missing file.
        /// </summary>
        static public BrimetoUserInfo ReadInfo(string filePath)
        {
            BrimetoUserInfo t = null;
            if (File.Exists(filePath))
            {
                t = new BrimetoUserInfo();
                t.FromPlainText(filePath);
            }
            return t;
        }
        #endregion

        override public void ToPlainText(string filePath)
        {
            InfoFile infoFile = new InfoFile(filePath, FileAccess.Write);

            // The header goes in as a '#' comment line, which ReadElement skips but StringExists
            // and GetUserInfoInstance still find.
            infoFile.WriteComment(brimetoUserInfoHeaderString);
            infoFile.WriteElement(userNameString, userName);
            infoFile.WriteElement(locationString, location);

            infoFile.Close(); 
        }

        override public bool FromPlainText(string filePath)
        {
            bool okay = false;

            InfoFile infoFile = new InfoFile(filePath, FileAccess.Read);

            if (infoFile.StringExists(brimetoUserInfoHeaderString))
            {
                // A missing UserName element gives "", which CorrectUserName leaves unchanged.
                userName = infoFile.ReadElement(userNameString);
                UserInfo.CorrectUserName(ref userName);
                // when running as SYSTEM, all userNames are set to SYSTEM
                location = infoFile.ReadElement(locationString);

                okay = true;
            }
            infoFile.Close();

            return okay;
        }

        override public bool FromXml(string filePath)
        {
            bool okay = false;

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(filePath);
            XPathNavigator navigator = xmlDocument.CreateNavigator();

            if (navigator.MoveToChild(brimetoUserInfoHeaderString, ""))
            {
                // Expects UserName as the first child; if it has another name, the current-account
                // default stays and Location is still searched among later siblings.
                if (navigator.MoveToFirstChild())
                {
                    if (navigator.Name == userNameString)
                    { 
                        userName = navigator.Value;
                        UserInfo.CorrectUserName(ref userName);
                    }
                    
                    if (navigator.MoveToNext(locationString, ""))
                    {
                        location = navigator.Value;
                    }
                }

                // Success is reported once the header exists, even if no child was read.
                okay = true;
            }

            return okay;
        }

        override public void ToXml(string filePath)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.InnerXml = this.ToXml();
            xmlDocument.Save(filePath);
        }

        override public string ToXml()
        {
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement infoNode = xmlDocument.CreateElement(brimetoUserInfoHeaderString);
            
            XmlElement element = xmlDocument.CreateElement(userNameString);
            element.InnerText = userName;
            infoNode.AppendChild(element);
            
            element = xmlDocument.CreateElement(locationString);
            element.InnerText = location;
            infoNode.AppendChild(element);

            xmlDocument.AppendChild(infoNode);

            return xmlDocument.InnerXml;
        }

        public bool isComplete
        {
            get
            {
                // Both fields must be non-empty; a default record from CreateUserInfoFile has no
                // location, so it reads back as incomplete.
                return !String.IsNullOrEmpty(location) && !String.IsNullOrEmpty(userName);
            }
        }
    }
}
