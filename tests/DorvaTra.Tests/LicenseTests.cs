/*
 * Tests licensing. A refused serial must leave no stored key and the ribbon's features unchanged.
 * A trial must be stored and load back with the same expiry. Expired, malformed, truncated and
 * empty keys must raise LicenseException with fixed messages. The date alert's text depends on the
 * license type, days left and first use.
 */
using System;
using DorvaTra.Common;
using DorvaTra.Licensing_system;
using DorvaTra.UI.ViewModels;
using Xunit;

namespace DorvaTra.Tests
{
    [Collection("services")]
    public class LicenseTests
    {
        /// <summary>
        /// The five features together; a trial is expected to carry all of them.
        /// </summary>
        const Features All = Features.DysLex | Features.MedXpand | Features.VoiceReader | Features.Report | Features.ZoomRuler;

        [Fact]
        public void RefusedSerialShowsTheErrorAndStoresNothing()
        {
            TestHost.Load("Text.");
            var features = TestHost.AddIn.ribbon.Features;
            var license = new LicenseWindowViewModel();
            Assert.True(license.IsFirstTimeLicense);
            // With no serial entered, validation cannot run.
            Assert.False(license.ValidateLicenseCommand.CanExecute(null));

            license.SerialCode = "ABCD-1234-EFGH";
            Assert.True(license.ValidateLicenseCommand.CanExecute(null));
            license.ValidateLicenseCommand.Execute(null);
            // Validation runs asynchronously, so Until pumps messages until the error is shown and
            // loading has ended; reading HasError alone could pass mid-load.
            Assert.True(TestHost.Until(() => license.HasError && !license.Isloading));
            Assert.Equal(Properties.Resources.SerialCodeValidationError, license.ErrorMessage);
            // An empty value means no full key was written.
            Assert.Equal("", LicenseLoader.GetLicenseKeyValue("FullLicenseKey"));
            Assert.True(license.IsFirstTimeLicense);
            Assert.Equal(features, TestHost.AddIn.ribbon.Features);
        }

        [Fact]
        public void TrialIsStoredAndLoadsBack()
        {
            // Removes any earlier trial key first, so the key read back below is the one this
            // trial stored.
            LicenseGenerator.DeletelLicenseKey("TrialLicenseKey");
            License trial = LicenseGenerator.CreateTrialLicense();
            Assert.Equal(TypeOfLicense.Trial, trial.Type);
            Assert.Equal(All, trial.Features);
            // Rounding absorbs the moments between creation and this check, so about 15 days must
            // remain.
            Assert.Equal(15, Math.Round((trial.DateOfExpiration - DateTime.Now).TotalDays));

            // The stored key is passed in lower case and must still load to the same license.
            License loaded = LicenseLoader.LoadLicense(LicenseLoader.GetLicenseKeyValue("TrialLicenseKey").ToLower());
            Assert.Equal(trial.DateOfExpiration, loaded.DateOfExpiration);
            Assert.Equal(All, loaded.Features);
            Assert.False(loaded.IsOutOfDate());
        }

        [Fact]
        public void OutOfDateInvalidAndEmptyKeysAreRefused()
        {
            string expired = LicenseEncryption.EncryptLicense(new License(DateTime.Now.AddDays(-1), All, TypeOfLicense.Trial));
            Assert.Equal("This license is out of date", Assert.Throws<LicenseException>(() => LicenseGenerator.CreateLicense(expired, "TestLicenseKey")).Message);
            Assert.Equal("", LicenseLoader.GetLicenseKeyValue("TestLicenseKey"));
            Assert.Equal("Invalid license key", Assert.Throws<LicenseException>(() => LicenseGenerator.CreateLicense("NOT-A-KEY", "TestLicenseKey")).Message);
            // The first 40 characters of a real key are refused as invalid, not read as a partial
            // license.
            Assert.Equal("Invalid license key", Assert.Throws<LicenseException>(() => LicenseGenerator.CreateLicense(expired.Substring(0, 40), "TestLicenseKey")).Message);
            Assert.Equal("Please activate your license or start your trial period.", Assert.Throws<LicenseException>(() => LicenseLoader.LoadLicense("")).Message);
        }

        [Theory]
        [InlineData(true, TypeOfLicense.Trial, 15, "Thank you for choosing Torrivio! You may continue using Torrivio for 15 days.")]
        [InlineData(false, TypeOfLicense.Trial, 1, "Your Torrivio software evaluation period will expire in 1 day.")]
        [InlineData(false, TypeOfLicense.Trial, 40, "Your Torrivio software evaluation period will expire in 40 days.")]
        [InlineData(false, TypeOfLicense.Full, 5, "Your Torrivio software evaluation period will expire in 5 days.")]
        [InlineData(false, TypeOfLicense.Full, 100, "")]
        public void DateAlertFollowsTheLicenseTypeAndDaysLeft(bool firstTime, TypeOfLicense type, int days, string start)
        {
            // The extra minute keeps the time left just above the whole number of days, so the
            // moments before GetDateAlert runs cannot leave less than that count.
            string alert = new License(DateTime.Now.AddDays(days).AddMinutes(1), All, type).GetDateAlert(firstTime);
            Assert.StartsWith(start, alert);
            // StartsWith with an empty start always holds, so this also requires that an empty
            // start means no alert at all, e.g. a full license with 100 days left.
            Assert.Equal(start == "", alert == "");
        }
    }
}
