using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using Pridelio.ActivationTool;
using Pridelio.ActivationTool.Core;
using Pridelio.ActivationTool.Core.Offline.Base;
using Pridelio.Shared;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ActivationToolTests
{
    internal class Owner : IApplicationSharedAction
    {
        public readonly List<ValidationResult> Results = new List<ValidationResult>();
        public void LicenseValidationResult(ValidationResult result) { Results.Add(result); }
        public string[] GetSWIDs() { return new[] { "6.0.0.0" }; }
    }

    internal static NameValueCollection Settings(bool serviceHere)
    {
        string dir = Path.Combine(Path.GetTempPath(), "licensing-tests-" + Guid.NewGuid().ToString("N"));
        NameValueCollection settings = new NameValueCollection();
        settings["InstallationsFilePath"] = Path.Combine(dir, "installations.bin");
        settings["LicensesFolder"] = Path.Combine(dir, "Licenses");
        if (serviceHere)
            settings["DataExchangeServiceUrl"] = "http://127.0.0.1/DataExchangeService.svc";
        return settings;
    }

    static ValidationResult WaitFor(Owner owner, LicenseProcessType type)
    {
        for (DateTime end = DateTime.Now.AddSeconds(15); DateTime.Now < end; )
        {
            ValidationResult found = owner.Results.Find(r => r.ProcessType == type);
            if (found != null) return found;
            Application.DoEvents();
            System.Threading.Thread.Sleep(20);
        }
        throw new TimeoutException("no " + type + " result");
    }

    [Fact]
    public void OnlineActivationOfATypedTokenIsRefusedByTheService()
    {
        Owner owner = new Owner();
        using (ActivationToolForm tool = ActivationToolForm.CreateActivationToolInstance(owner, Settings(true)))
        {
            tool.Show();
            Assert.True(WaitFor(owner, LicenseProcessType.GenericValidation).Result);

            tool.StartActivationProcess(new[] { "6.0.0.0" }, "en-US");
            Assert.True(tool.Visible, "the token form is not shown");
            tool.Controls.Find("tbToken", true)[0].Text = "ABCDE-12345";
            ((Button)tool.Controls.Find("btnActivate", true)[0]).PerformClick();

            ValidationResult result = WaitFor(owner, LicenseProcessType.Activation);
            Assert.False(result.Result);
            Assert.Equal(ErrorCodes.TokenCode, result.ErrorCode);
            Assert.Equal(ErrorCodes.Token.DoesNotExist, result.ErrorSubCode);
        }
    }

    [Fact]
    public void LicenceUpdateFailsToConnectWithoutTheService()
    {
        Owner owner = new Owner();
        using (ActivationToolForm tool = ActivationToolForm.CreateActivationToolInstance(owner, Settings(false)))
        {
            tool.StartUpdateLicensesProcess();
        }
        Assert.False(owner.Results[0].Result);
        Assert.Equal(new[] { ErrorCodes.ActivationToolCode, ErrorCodes.ActivationTool.CannotConnectToWS }, new[] { owner.Results[0].ErrorCode, owner.Results[0].ErrorSubCode });
    }

    [Fact]
    public void GenericValidationDropsAStoredLicenceWhoseSignatureCannotBeVerified()
    {
        ConfigurationHelper configuration = new ConfigurationHelper(Settings(true));
        ClientMachineIdHelper machine = new ClientMachineIdHelper();
        InstallationHelper installations = new InstallationHelper(configuration, new InstallationStorage());
        LicenseHelper licences = new LicenseHelper(new LicenseStorage(), configuration, new XmlRsaManager(), machine, installations);
        ProcessesHelper processes = new ProcessesHelper(new ServiceHelper(configuration), machine, installations, licences, configuration);
        Assert.True(processes.HandleGenericValidation().Result);

        string licence = "<license><swid>6.0.0.0</swid><cmid>" + machine.GetCMID() + "</cmid><installationid>7</installationid></license>";
        System.Xml.XmlDocument document = new System.Xml.XmlDocument();
        document.LoadXml(licence);
        processes.SaveOrUpdateLicenseAndRegisterInstallation(document, 7);
        Assert.Single(installations.GetAllForProduct(new[] { "6.0.0.0" }));

        ValidationResult result = processes.HandleGenericValidation();
        Assert.True(result.Result);
        Assert.Empty(result.Licenses);
        Assert.Empty(installations.GetAll());

        var refused = Assert.Throws<Pridelio.ActivationTool.Exceptions.ErrorCodeException>(() => licences.ParseToValidXmlLicense(licence));
        Assert.Equal(ErrorCodes.ActivationTool.XmlSignatureVerificationFailed, refused.ErrorSubCode);
    }

    class Request : RequestProcess
    {
        public bool Save(string file)
        {
            return SaveRequest(new XmlRsaManager(), file, new RequestFileData { ProcessType = LicenseProcessType.Activation, Token = "ABCDE-12345", SWIDs = new[] { "6.0.0.0" } });
        }
    }

    [Fact]
    public void OfflineRequestIsNotSavedWithoutTheIssuersKey()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".req");
        Assert.False(new Request().Save(file));
        File.Delete(file);
    }
}
