using System;
using System.IO;
using System.Reflection;
using System.Threading;
using CryptoTools;
using Pridelio.Licensing;
using Pridelio.Licensing.ServerClientCommon;
using Roundabout;
using Xunit;

namespace System.Runtime.CompilerServices { [AttributeUsage(AttributeTargets.Method)] sealed class ModuleInitializerAttribute : Attribute { } }

public class LicenceServerTests
{
    // Mono keeps the machine registry in files, and reads their folder once, on the first registry use in the process:
    // each run gets its own folder before any test of this assembly runs, so no trial date is there before.
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void UseARegistryOfThisRun()
    {
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "licensing-registry-" + Guid.NewGuid().ToString("N")));
    }

    static void ActivationMain(params string[] args)
    {
        typeof(Activation.ActivationForm).Assembly.GetType("Activation.Program")
            .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
    }

    [Fact]
    public void MakeTrialStoresTodayForTheServerToReadBack()
    {
        ActivationMain("MAKE_TRIAL");
        Assert.Equal(DateTime.Now.ToShortDateString(), Crypto.DecryptTrialLicenseFromRegistry().Trim());
    }

    [Fact]
    public void LicenceServerCountsTheTrialSeatsAndRefusesAProductWithoutLicence()
    {
        ActivationMain("MAKE_TRIAL");
        string trialSwid = "S12" + Assembly.GetEntryAssembly().GetName().Version.Major.ToString("00");

        ConnectivityServer server = new ConnectivityServer();
        server.ClientListenPort = 27410;
        server.BroadcastListenPort = 27411;
        ServerExtension licences = new ServerExtension(server.GetExtensionInterface("License"));
        server.Start();
        ConnectivityClient client = new ConnectivityClient();
        try
        {
            ManualResetEvent connected = new ManualResetEvent(false), counted = new ManualResetEvent(false), answered = new ManualResetEvent(false);
            client.Connected += again => connected.Set();
            client.Port = 27410;
            client.Connect("127.0.0.1");
            Assert.True(connected.WaitOne(10000), "client did not connect");

            ClientExtension seats = new ClientExtension(client.GetExtensionInterface("License"));
            SwidResult count = null;
            Result aquired = Result.Success;
            seats.LicenseSWIDCount += (swid, tag) => { count = swid; counted.Set(); };
            seats.LicenseResult += (command, swid, license, result, tag) => { aquired = result; answered.Set(); };

            seats.QueryLicenseCount(null, trialSwid);
            Assert.True(counted.WaitOne(15000), "no licence count");
            Assert.Equal(trialSwid, count.SWID);
            Assert.Equal(30, count.TotalLicenseCount);
            Assert.Equal(30, count.AvailableLicenseCount);

            seats.AquireLicense(EvbeVel.ProductCodes.STUDY_1200, null);
            Assert.True(answered.WaitOne(15000), "no answer to the request");
            Assert.Equal(Result.NoSuchLicense, aquired);
        }
        finally
        {
            client.Dispose();
            licences.Dispose();
            server.Dispose();
        }
    }
}
