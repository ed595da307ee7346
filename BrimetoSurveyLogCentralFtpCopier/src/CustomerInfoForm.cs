/*
 * Lets the user enter a company name, city and country, prefilling them on load from the file at
 * Program.userInfoFilePath and writing them back to that file when SaveUserInfo is called. The
 * country drop-down is bound to the shared CountryList.Instance. SaveUserInfo depends on OnLoad
 * having run first, because OnLoad is where _customerInfo is created.
 */
using System.Windows.Forms;
using System.Resources;
using System.Reflection;

using Brimeto.Survey.LogCentral.Common;

namespace Brimeto.Survey.LogCentral.FtpCopier
{
    public partial class CustomerInfoForm : UserControl
    {
        public CustomerInfoForm()
        {
            InitializeComponent();

            PopulateCountryDropDown();
        }
        CustomerInfo _customerInfo;
        private void PopulateCountryDropDown()
        {
            var countryList = CountryList.Instance;

            // update the [Select Country] with the localized version
            if (countryList.Count > 1)
            {
                ResourceManager resourceManager = new ResourceManager("Brimeto.Survey.LogCentral.FtpCopier.CustomerInfoForm", Assembly.GetCallingAssembly());
                countryList[0].Name = resourceManager.GetString("countryListTopItem.Text");
            }

            countryField.DataSource = countryList;
            countryField.DisplayMember = @"Name";
        }

        protected override void OnLoad(System.EventArgs e)
        {
            // load the user info, if available
            _customerInfo = CustomerInfo.ReadInfo(Program.userInfoFilePath);
            if (null == _customerInfo)
            {
                _customerInfo = new CustomerInfo();
            }
            else
            {
                companyNameField.Text = _customerInfo.userEnteredCompanyName;
                cityField.Text = _customerInfo.userEnteredCity;
                // Looked up by code in the same list the drop-down is bound to, so the selection
                // matches one of its bound items.
                countryField.SelectedItem = CountryList.Instance.FromCode(_customerInfo.userEnteredCountry.Code);
            }

            base.OnLoad(e);
        }
        
        public void SaveUserInfo()
        {
            _customerInfo.userEnteredCompanyName = companyNameField.Text;
            _customerInfo.userEnteredCity = cityField.Text;

            _customerInfo.userEnteredCountry = countryField.SelectedItem as CountryInfo;
            // A missing selection is stored as an empty CountryInfo rather than null.
            if (null == _customerInfo.userEnteredCountry)
            {
                _customerInfo.userEnteredCountry = new CountryInfo();
            }

            _customerInfo.ToPlainText(Program.userInfoFilePath);
        }

    }
}
