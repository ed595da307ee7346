/*
 * Loads country codes and names from an embedded XML resource into one shared list, and maps
 * between codes, names and free-text country strings. FromCode, FromName and Parse never return
 * null: a miss yields a new CountryInfo with code "??" and name "Unknown", which isDefined reports
 * as false. Parse accepts either a bare two-letter code or text carrying the code in parentheses.
 */
using System;
using System.Collections.Generic;

namespace Brimeto.Survey.LogCentral.Common
{
    public class CountryList : List<CountryInfo>
    {
        /// <summary>
        /// Built once when the class is first used; the private constructor makes this the only
        /// instance, so the resource XML is parsed only once.
        /// </summary>
        static public CountryList Instance = new CountryList();

        private CountryList()
        {
            ReadFromXML();
        }

        /// <summary>
        /// Reads all Country names and 2-letter codes from XML-section of Resources.resx; 
        /// Name is implicitly added in ToString()
        /// </summary>
        private void ReadFromXML()
        {
            System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
            xDoc.LoadXml(Resources.Countries);
            System.Xml.XPath.XPathNavigator navigator = xDoc.CreateNavigator();

            // Expects a root CountryList element whose children hold the code in a Code attribute
            // and the name as text; if the root or its first child is missing, the list stays
            // empty.
            if (navigator.MoveToChild("CountryList", "")
                && navigator.MoveToFirstChild())
            {
                CountryInfo country = new CountryInfo();
                country.Code = navigator.GetAttribute("Code", "");
                country.Name = navigator.Value;
                this.Add(country);
                
                // MoveToNext() seems to actually move from one child (=same level) to the NEXT child
                while (navigator.MoveToNext())
                {
                    country = new CountryInfo();
                    country.Code = navigator.GetAttribute("Code", "");
                    country.Name = navigator.Value;
                    this.Add(country);
                }
            }
        }

        /// <summary>
        /// Linear scan with a case-sensitive exact match; with duplicate codes the first entry
        /// wins.
        /// </summary>
        public CountryInfo FromCode(string code)
        {
            CountryInfo country = new CountryInfo();
            foreach (CountryInfo ci in this)
            { 
                if(ci.Code==code)
                {
                    country = ci;
                    break;
                }
            }
            return country;
        }

        public CountryInfo FromName(string name)
        {
            CountryInfo country = new CountryInfo();
            foreach (CountryInfo ci in this)
            {
                if (ci.Name == name)
                {
                    country = ci;
                    break;
                }
            }
            return country;
        }

    }

    public class CountryInfo
    {
        static public CountryInfo Unknown = new CountryInfo();

        public string       Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public string       Code
        {
            get
            {
                return  _code;
            }
            set
            {
                _code = value;
            }
        }
        /// <summary>
        /// True only when the code differs from the "??" placeholder.
        /// </summary>
        public bool       isDefined
        {
            get
            {
                return _code != "??";
            }
        }

        public override string ToString()
        {
            return _code + " - " + _name;
        }

        //  2-letter code '??' indicates the country is not supported.
        private string      _name = "Unknown";
        private string      _code = "??";

        public static CountryInfo Parse(string countryString)
        {
            CountryInfo country = new CountryInfo();
            
            // Any two-character string is treated as a code; an unknown one such as "XX" yields
            // the "??" placeholder.
            if (countryString.Length == 2)
            {
                // "US"
                // A two-letter ISO country code
                country = CountryList.Instance.FromCode(countryString);
            }
            else
            {
                // "United States (US)"
                // Or
                // Actinia Daycruiser_1.0.30.0_US_0_20070312-120511_0
                // To satisfy both cases, do not break when finding ')'
                int openPos = countryString.IndexOf('(');
                int closePos = countryString.IndexOf(')');
                // Needs exactly two characters between the first '(' and the first ')'. For
                // "United States (US)", openPos is 14 and closePos 17, so the code is "US" and the
                // name is the 13 characters before index 13's space.
                if (openPos != -1
                    && closePos != -1
                    && closePos - openPos == 3)
                {
                    // The code is not checked against the loaded list, and the name comes from the
                    // text itself, dropping the one character just before '('.
                    country.Code = countryString.Substring(openPos + 1, 2);
                    country.Name = countryString.Substring(0, openPos - 1);
                }
            }
            return country;
        }
    }
}
