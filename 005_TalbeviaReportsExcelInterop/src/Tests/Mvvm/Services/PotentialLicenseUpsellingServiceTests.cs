/*
 * Unit tests for PotentialLicenseUpsellingService, built on an auto-mocking base. The constructor
 * fetches mocks of both dependencies before creating the service. The tests then verify calls on
 * those mocks, so they rely on Create injecting the same instances.
 */
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Talbevia.Reports.Core.Licensing;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.View;


namespace Talbevia.Reports.ExcelInterop.Tests.Mvvm.Services
{
    [TestClass]
    public class PotentialLicenseUpsellingServiceTests : AutoMockingTestsBase
    {
        private readonly Moq.Mock<IOpenUri> _openUriMock;
        private readonly Moq.Mock<IMessageDialogService> _messageDialogServiceMock;

        private readonly PotentialLicenseUpsellingService _service;
        
        public PotentialLicenseUpsellingServiceTests()
        {
            _openUriMock = Mocker.Mock<IOpenUri>();
            _messageDialogServiceMock = Mocker.Mock<IMessageDialogService>();

            _service = Mocker.Create<PotentialLicenseUpsellingService>();
        }
        
        [TestMethod]
        public void Returns_False_When_Exception_Is_Not_Module_Not_Licensed_Exception()
        {
            // Any exception type other than ModuleNotLicensedException should be declined.
            var exception = new GenericExceptionForTests("Irrelevant");
            
            _service.HandleIfNeeded(exception).Should().BeFalse();
        }
        
        [TestMethod]
        public void Returns_True_When_Exception_Is_Module_Not_Licensed_Exception()
        {
            // A null connection URL is enough here, because the service only copies it into the
            // query string.
            var exception = new ModuleNotLicensedException(connectionUrl: null, moduleName: "GW");
            
            _service.HandleIfNeeded(exception).Should().BeTrue();
        }
        
        [TestMethod]
        public void Shows_Message_Dialog_When_Exception_Is_Module_Not_Licensed_Exception()
        {
            var exception = new ModuleNotLicensedException(connectionUrl: null, moduleName: "GW");

            _service.HandleIfNeeded(exception);
            
            // Checks that, without a feature name, the title is the plain resource text and the
            // dialog is shown exactly once. The trailing null spells out ShowModal's fifth
            // parameter, which the service omits, because an expression tree cannot rely on
            // optional arguments.
            _messageDialogServiceMock.VerifyOnce(x => x.ShowModal(
                Resources.FeatureNotLicensed,
                Resources.UnlockThisFeatureByUpgradingYourLicense,
                Moq.It.IsAny<System.IntPtr?>(),
                Resources.Upgrade,
                null));
        }

        [TestMethod]
        public void Prepends_Feature_Name_To_Message_Dialog_Title_When_It_Is_Specified()
        {
            var featureName = "Boo!";
            var exception = new ModuleNotLicensedException(connectionUrl: null, moduleName: "GW");
            
            _service.HandleIfNeeded(exception, featureName);
            
            // Expects the feature name joined to the resource text by a space, hyphen and space,
            // which matches HandleInternal's title format.
            _messageDialogServiceMock.VerifyOnce(x => x.ShowModal(
                $"{featureName} - {Resources.FeatureNotLicensed}",
                Resources.UnlockThisFeatureByUpgradingYourLicense,
                Moq.It.IsAny<System.IntPtr?>(),
                Resources.Upgrade,
                null));
        }
    }
}
