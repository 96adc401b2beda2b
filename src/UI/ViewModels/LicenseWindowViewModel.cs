/*
 * Backs the license window: it reads the stored full license key, shows a message built from it,
 * and lets the user validate a new serial against a web service. A successful reply stores the
 * serial as the full key, removes the trial key and last check date, and unlocks the ribbon
 * features. Any other reply shows an error. HasSerialKey and IsFirstTimeLicense are set as
 * opposites wherever this class sets them.
 */
using Newtonsoft.Json;
using DorvaTra.AppLog;
using DorvaTra.Common;
using DorvaTra.Licensing_system;
using DorvaTra.Properties;
using DorvaTra.UI.Commands;
using DorvaTra.UI.Models;
using DorvaTra.Utility;
using System;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Input;

namespace DorvaTra.UI.ViewModels
{
    internal class LicenseWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// One client per view model, reused for every validation request.
        /// </summary>
        private HttpClient client;
        private string licenceKey = string.Empty;
        private string serialCode;
        private string licenseKeyMessage;
        private bool hasError;
        private string errorMessage;
        private bool isLoading;
        private bool isFirstTimeLicense;
        private bool hasSerialKey;

        public LicenseWindowViewModel()
        {
            client = new HttpClient();
            licenceKey = LicenseLoader.GetLicenseKeyValue("FullLicenseKey");
            HasSerialKey = !string.IsNullOrEmpty(licenceKey);
            IsFirstTimeLicense = string.IsNullOrEmpty(licenceKey);
            SetLicenseKeyMessage(licenceKey);
        }

        public string SerialCode { get { return serialCode; } set { serialCode = value; HasError = false; OnPropertyChanged("SerialCode"); } }
        public string LicenseKeyMessage
        {
            get { return licenseKeyMessage; }
            set
            {
                licenseKeyMessage = value;
                OnPropertyChanged("LicenseKeyMessage");
            }
        }

        public bool HasError { get { return hasError; } set { hasError = value; OnPropertyChanged("HasError"); } }
        public string ErrorMessage { get { return errorMessage; } set { errorMessage = value; OnPropertyChanged("ErrorMessage"); } }
        public bool Isloading { get { return isLoading; } set { isLoading = value; OnPropertyChanged("Isloading"); } }

        public bool IsFirstTimeLicense { get { return isFirstTimeLicense; } set { isFirstTimeLicense = value; OnPropertyChanged("IsFirstTimeLicense"); } }
        public bool HasSerialKey { get { return hasSerialKey; } set { hasSerialKey = value; OnPropertyChanged("HasSerialKey"); } }

        private ICommand validateLicenseCommand;
        public ICommand ValidateLicenseCommand
        {
            get
            {
                // Created on first access and cached; the second lambda enables the command only
                // while SerialCode is non-empty.
                return validateLicenseCommand ?? (validateLicenseCommand = new RelayCommand(async x =>
                    {
                        Isloading = true;

                        try
                        {
                            // Sets the application-wide protocol to TLS 1.2 before the request is
                            // sent.
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                            // The serial is escaped before it is appended to the configured URL,
                            // so spaces or & cannot break the query.
                            var response = await client.GetAsync(Settings.Default.SerialValidationUrl + Uri.EscapeDataString(SerialCode));
                            var responseString = await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync();

                            // An empty body leaves flags and messages unchanged and only ends
                            // loading.
                            if (!string.IsNullOrEmpty(responseString))
                            {
                                var licenseStatus = JsonConvert.DeserializeObject<LicenseStatus>(responseString);
                                // Both fields must match: status 1 with any message other than
                                // "success" counts as a failure.
                                if (licenseStatus.Status == 1 && licenseStatus.Message == "success")
                                {
                                    LicenseGenerator.SaveSerialCode(SerialCode, "FullLicenseKey");
                                    LicenseGenerator.DeletelLicenseKey("TrialLicenseKey");
                                    LicenseGenerator.DeletelLicenseKey("LastCheckDate");
                                    IsFirstTimeLicense = false;
                                    HasSerialKey = !IsFirstTimeLicense;
                                    SetLicenseKeyMessage(SerialCode);
                                    // Enables the five features at once by OR-ing the flags, then
                                    // invalidates the ribbon so its controls are queried again.
                                    Globals.ThisAddIn.ribbon.Features = Features.DysLex | Features.MedXpand | Features.VoiceReader | Features.Report | Features.ZoomRuler;
                                    Globals.ThisAddIn.ribbon.Ribbon.Invalidate();
                                }
                                else
                                {
                                    ErrorMessage = Resources.SerialCodeValidationError;
                                    HasError = true;
                                }
                            }
                        }
                        catch (LicenseException exception)
                        {
                            Logger.Error("Activate-> " + exception.Message, exception);
                            TorrivioUtility.ShowMessage(exception.Message, MessageBoxIcon.Error);
                        }

                        Isloading = false;
                    }, y => !string.IsNullOrEmpty(SerialCode)));
            }
        }


        private void SetLicenseKeyMessage(string serialCode)
        {
            // Fills the serial into the resource's format string, both at construction and after a
            // successful validation.
            LicenseKeyMessage = String.Format(Resources.LicenseKeyMessage, serialCode);
        }
    }
}
