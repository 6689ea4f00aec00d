/*
 * Entry point of a license activation tool. With no arguments or with /BIND it reads a
 * comma-separated id list from the SWIDS app setting, builds a LicenseHelper, opens ActivationForm
 * and starts a validation or binding process. MAKE_TRIAL writes a trial license, and
 * DEACTIVATE_ALL runs an uninstallation with no window. The helper reports each outcome through
 * eOnLicensesAvailable to OnLicensesAvailable, which refreshes the form, shows a result box,
 * restarts generic validation or ends the message loop, based on process type and status. The two
 * static fields are shared between Main and the handler, and a null activationForm marks the
 * windowless uninstallation run.
 */
namespace Activation {
internal static class Program {
/// <summary>
/// Assigned in each branch before the handler is subscribed, so OnLicensesAvailable can restart
/// validation on it or dispose it.
/// </summary>
private static Pridelio.Licensing.LicenseHelper licenseHelper;
[System.STAThread]
private static void Main(System.String[] args) {
if (args.Length == 0)
{
 System.Windows.Forms.Application.EnableVisualStyles();
 System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
 // The SWIDS setting must exist, since Trim is called directly on the lookup result. Split keeps
 // empty entries here, so "a,b," yields three ids with the last one empty.
 System.String g=System.Configuration.ConfigurationManager.AppSettings["SWIDS"].Trim();
 licenseHelper=new Pridelio.Licensing.LicenseHelper(g.Split(new System.Char[]{','}));
 // Subscribing and creating the form both come before the process starts, so the handler already
 // sees activationForm set when it is called.
 licenseHelper.eOnLicensesAvailable+=OnLicensesAvailable;
 activationForm=new ActivationForm(licenseHelper);
 licenseHelper.StartGUIGenericValidationProcess();
 // Run blocks until the form closes. The helper is disposed only after that.
 System.Windows.Forms.Application.Run(activationForm);
 licenseHelper.Dispose();
}
 else
 {
  // The command is trimmed and upper-cased, so " make_trial" matches MAKE_TRIAL. "/BIND" must keep
  // its slash.
  switch(args[0].Trim().ToUpperInvariant())
  {
   case "MAKE_TRIAL":
   CryptoTools.Crypto.EncryptTrialLicenseAndSaveToRegistry();
   break;
   // Windowless uninstallation. args[1] must hold the id list, and RemoveEmptyEntries drops
   // blanks, so "a,,b" gives two ids. activationForm stays null, which routes the completion to
   // the dispose-and-exit path in the handler.
   case "DEACTIVATE_ALL":
   {
    try
    {
     Logger.LoggerClient.Log.LogInformation("LicenseActivation.exe","Creating LicenseHelper");
     licenseHelper=new Pridelio.Licensing.LicenseHelper(args[1].Trim().Split(new System.Char[]{','},System.StringSplitOptions.RemoveEmptyEntries));
     licenseHelper.eOnLicensesAvailable+=OnLicensesAvailable;
     Logger.LoggerClient.Log.LogInformation("LicenseActivation.exe","Starting token Uninstallation process");
     licenseHelper.StartUninstallationProcess();
    }
     catch(System.Exception ex)
     {
      // After a failure, break skips the Run call below, so Main returns and the process ends
      // without entering a message loop.
      Logger.LoggerClient.Log.LogInformation("LicenseActivation.exe","Exception occured during token uninstallation: "+ex.ToString());
      System.Windows.Forms.Application.Exit();
      break;
     }
     // A message loop with no form keeps the process alive until the handler's Uninstallation
     // branch calls Application.Exit.
     System.Windows.Forms.Application.Run();
     break;
    }
    // Same setup as the no-argument path, but it starts the binding process instead of GUI generic
    // validation.
    case "/BIND":
     System.Windows.Forms.Application.EnableVisualStyles();
     System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
     System.String s=System.Configuration.ConfigurationManager.AppSettings["SWIDS"].Trim();
     licenseHelper=new Pridelio.Licensing.LicenseHelper(s.Split(new System.Char[]{','}));
     licenseHelper.eOnLicensesAvailable+=OnLicensesAvailable;
     activationForm=new ActivationForm(licenseHelper);
     licenseHelper.StartBindingProcess();
     System.Windows.Forms.Application.Run(activationForm);
     licenseHelper.Dispose();
     break;
     default:
      System.Windows.Forms.Application.Run();
      break;
     }
    }
}
/// <summary>
/// Called by the helper when a process changes state. It acts on ProcessStatus.Finished for most
/// types and passes the helper's license list to the form.
/// </summary>
private static void OnLicensesAvailable(Pridelio.Shared.ValidationResult result,System.Collections.Generic.List<Pridelio.Licensing.License> availableLicenses) {
switch(result.ProcessType)
{
 case Pridelio.Shared.LicenseProcessType.Activation:
 case Pridelio.Shared.LicenseProcessType.ReActivation:
 case Pridelio.Shared.LicenseProcessType.Binding:
 case Pridelio.Shared.LicenseProcessType.Cancellation:
  // Only a finished process is handled for these four types. Any other status is ignored.
  if(result.ProcessStatus==Pridelio.Shared.ProcessStatus.Finished)
   {
    if(result.Result==true)
    {
     {
      if (activationForm != null)
      {
       activationForm.ShowLicenses(availableLicenses);
      }; ShowResultMessage(result);
     }
    }
   else
    {
     // After a failure, generic validation is restarted so the form's license list is refilled
     // when that process finishes.
     licenseHelper.StartGenericValidationProcess();
        ShowResultMessage(result);
    }
   // The form is re-enabled after every finished process of these four types, whether it succeeded
   // or failed.
   if(activationForm != null)
   {
    activationForm.Enabled=true;
   }
  }
 break;
 case Pridelio.Shared.LicenseProcessType.Uninstallation:
  // Finished with no form means the DEACTIVATE_ALL run. The finally block calls Exit even if
  // Dispose throws, which ends the loop started in Main.
  if((result.ProcessStatus==Pridelio.Shared.ProcessStatus.Finished) && activationForm==null)
  {
   {
    try
     {
      Logger.LoggerClient.Log.LogInformation("LicenseActivation.exe","Uninstallation process succeeded.");
      Logger.LoggerClient.Log.LogInformation("LicenseActivation.exe","Disposing LicenseHelper.");
      licenseHelper.Dispose();
     }
     catch(System.Exception ex)
     {
      Logger.LoggerClient.Log.LogInformation("LicenseActivation.exe","Problem occured while disposing the LicenseHelper: "+ex.ToString());
     }
     finally
     {
      Logger.LoggerClient.Log.LogInformation("LicenseActivation.exe","Exiting token tool.");
      System.Windows.Forms.Application.Exit();
     }
   }
   
  }
   else
   {
    // This branch also runs with a form present or for an unfinished status, and Result is checked
    // either way. On success only the list is refreshed, with no message box.
    if(result.Result==true)
     {{
      if (activationForm != null)
      {
       activationForm.ShowLicenses(availableLicenses);
      }}
    }
     else
     {
      ShowResultMessage(result);
      licenseHelper.StartGenericValidationProcess();
     }
   if(activationForm != null)
   {
    activationForm.Enabled=true;
   }
  }
 break;
 case Pridelio.Shared.LicenseProcessType.UpdateLicenses:
  // The else further down pairs with the Result check, so both outcomes need a finished process
  // and an open form.
  if(result.ProcessStatus==Pridelio.Shared.ProcessStatus.Finished && activationForm!=null)
   if(result.Result==true)
    {{
     if (activationForm != null)
     {
      activationForm.ShowLicenses(availableLicenses);
     }; ShowResultMessage(result);
    }
   }
    else
     {
      ShowResultMessage(result);
      licenseHelper.StartGenericValidationProcess();
     }
 break;
 case Pridelio.Shared.LicenseProcessType.GenericValidation:
  // Generic validation gives no message. It refreshes the list, re-enables the form and raises it.
  if(result.ProcessStatus==Pridelio.Shared.ProcessStatus.Finished && activationForm != null)
  {
   activationForm.ShowLicenses(availableLicenses);
   activationForm.Enabled=true;
   activationForm.BringToFront();
  }
 break;
}
}
/// <summary>
/// The variable named title becomes the box's body text and message becomes its caption, following
/// MessageBox.Show(owner, text, caption, ...). No box appears without a form.
/// </summary>
private static void ShowResultMessage(Pridelio.Shared.ValidationResult result) {
System.String message=result.ProcessType.ToString();
System.String title=result.ProcessType.ToString();
if(result.Result==true)
{
message+=" Complete";
switch(result.ProcessType)
{
 case Pridelio.Shared.LicenseProcessType.Activation:
 case Pridelio.Shared.LicenseProcessType.Binding:
  // Example: a successful Binding shows the caption "Binding Complete" and a body that starts with
  // "Binding was successful." followed by the InstallationID line.
  title+=" was successful.\nYour InstallationID is "+result.InstallationID+". Please store this ID. You may need it later.";
 break;
 case Pridelio.Shared.LicenseProcessType.ReActivation:
  title+=" was successful.\nYour InstallationID was "+result.InstallationID+".";
 break;
 case Pridelio.Shared.LicenseProcessType.Uninstallation:
 case Pridelio.Shared.LicenseProcessType.Cancellation:
  title+=" was successful.";
 break;
 case Pridelio.Shared.LicenseProcessType.UpdateLicenses:
  // This replaces the body entirely. With three licenses it reads "Retrieve token details
  // completed succesfully. 3 license(s) retrieved."
  title="Retrieve token details completed succesfully.";
  if(result.Licenses != null){title+=" "+result.Licenses.Count+" license(s) retrieved.";};
 break;
}
}
  else
   {
    message+=" Failed";
    // Example: a Binding that fails with codes (1,106) shows the body "Binding failed.", a blank
    // line, then "Token Error" and "Token already bound to user".
    title+=" failed.\n\n"+GetErrorDescription(result.ErrorCode,result.ErrorSubCode);
   }
 if(activationForm!=null)
  {
   System.Windows.Forms.MessageBox.Show(activationForm, title, message,System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Information);
  }
}
/// <summary>
/// Two-level lookup from error code to category and from subcode to detail. Pairs not listed leave
/// an empty string, and codes 5 and 6 set no category, so (5,500) returns a newline followed by
/// "Connection to webservice cannot be established".
/// </summary>
private static System.String GetErrorDescription(System.Int32 errorCode,System.Int32 errorSubCode) {
System.String errorProcess="";
System.String errorDescription="";
switch(errorCode)
{
case 0:
errorProcess="Common Error";
  switch (errorSubCode)
   {
    case 0:
     errorDescription="No error occured";
     break;
    case 1:
     errorDescription="Unspecified error occured.";
     break;
    case 2:
     errorDescription="Invalid credentials";
     break;
   }
 break;
case 1:
errorProcess="Token Error";
  switch (errorSubCode)
   {
    case 103:
     errorDescription="Token activitation limit has been exceeded";
    break;
    case 106:
     errorDescription="Token already bound to user";
    break;
    case 101:
     errorDescription="Token doesn't exist";
     break;
    case 107:
     errorDescription="Token is blocked";
     break;
    case 102:
     errorDescription="Token is empty";
    break;
    case 100:
     errorDescription="Token isn't valid";
    break;
    case 105:
     errorDescription="Token is already in use for another user";
    break;
    case 104:
     errorDescription="Token is not valid for the product";
    break;
   }
 break;
case 2:
errorProcess="Installation Code Error";
  switch (errorSubCode)
   {
    case 205:
     errorDescription="Installation is already cancelled";
    break;
    case 200:
     errorDescription="This token is already activated";
    break;
    case 203:
     errorDescription="Installation is already signed to another machine";
    break;
    case 202:
     errorDescription="More than one installations exists";
    break;
    case 201:
     errorDescription="Installation doesn't exist";
    break;
    case 204:
     errorDescription="Installation signing failed";
    break;
   }
 break;
case 3:
errorProcess="Resigning License Error";
  switch (errorSubCode)
   {
    case 301:
     errorDescription="Installation license xml is empty";
    break;
    case 300:
     errorDescription="Installation license xml isn't valid";
    break;
   }
 break;
case 4:
errorProcess="User Code Error";
  switch (errorSubCode)
   {
    case 403:
     errorDescription="Invalid user name or account is deleted";
     break;
    case 402:
     errorDescription="User authentication failed";
    break;
    case 400:
     errorDescription="User name is empty";
    break;
    case 404:
     errorDescription="User name is invalid";
    break;
    case 401:
     errorDescription="Password is empty";
    break;
   }
 break;
case 5:
  switch (errorSubCode)
   {
    case 500:
     errorDescription="Connection to webservice cannot be established";
    break;
    case 516:
     // The path comes from configuration at the moment the message is built, and only its
     // directory part is shown.
     errorDescription="Cannot create installations file folder at "+System.IO.Path.GetDirectoryName(System.Configuration.ConfigurationManager.AppSettings["InstallationsFilePath"]);
    break;
    case 507:
     errorDescription="Cannot create license folder file folder at "+System.IO.Path.GetDirectoryName(System.Configuration.ConfigurationManager.AppSettings["LicensesFolder"]);
    break;
    case 504:
     errorDescription="Installation file cannot be deleted";
    break;
    case 502:
     errorDescription="License file cannot be deleted";
    break;
    case 513:
     errorDescription="Cannot parse installation id";
    break;
    case 506:
     errorDescription="Cannot read CMID";
    break;
    case 501:
     errorDescription="There's a problem accessing the license file";
    break;
    case 517:
     errorDescription="There's a problem writing the license file";
    break;
    case 508:
     errorDescription="There's a problem updating the installations file";
    break;
    case 512:
     errorDescription="CMID verification failed";
    break;
    case 503:
     errorDescription="There's a problem verifying the license";
    break;
    case 505:
     errorDescription="Installation file is missing";
    break;
    case 511:
     errorDescription="Invalid response from Web Service";
    break;
    case 514:
     errorDescription="Invalid XML in license";
    break;
    case 519:
     errorDescription="Access to installation file folder was denied";
    break;
    case 518:
     errorDescription="Access to licenses folder was denied";
    break;
    case 510:
     errorDescription="Offline mode flow was cancelled";
    break;
    case 509:
     errorDescription="Request file generated";
    break;
    case 515:
     errorDescription="XML signature verification failed";
    break;
   }
 break;
case 6:
errorDescription="Undefined Offline error";
break;
}
return errorProcess+"\n"+errorDescription;
}
/// <summary>
/// If the study server service is running, it is stopped and given up to 20 seconds. If it is still
/// Running or StopPending after that, every process named StudyServer is killed. Errors, such as
/// the service not existing, are only traced.
/// </summary>
public static void StopStudyServer() {
try
{
 using(System.ServiceProcess.ServiceController controller=new System.ServiceProcess.ServiceController("Pridelio Study Server"))
 if(controller.Status==System.ServiceProcess.ServiceControllerStatus.Running)
 {
  controller.Stop();
  try
  {
   // The timeout is caught so that the kill fallback below still runs.
   controller.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped,new System.TimeSpan(0,0,20));
  }
  catch(System.ServiceProcess.TimeoutException)
  {
  }
  if(controller.Status==System.ServiceProcess.ServiceControllerStatus.Running || controller.Status==System.ServiceProcess.ServiceControllerStatus.StopPending)
   {
    System.Diagnostics.Process[] processes=System.Diagnostics.Process.GetProcessesByName("StudyServer");
    foreach(System.Diagnostics.Process process in processes)
    {
     process.Kill();
    }
   }
 }
}
 catch(System.Exception ex)
 {
  System.Diagnostics.Trace.WriteLine(ex.ToString());
 }
}
/// <summary>
/// Requests a start whenever the service is not Running and does not wait for it. Errors are
/// written to Trace.
/// </summary>
public static void StartStudyServer() {
try
{
 using(System.ServiceProcess.ServiceController controller=new System.ServiceProcess.ServiceController("Pridelio Study Server"))
 if(controller.Status!=System.ServiceProcess.ServiceControllerStatus.Running)
 {
  controller.Start();
}
}
 catch(System.Exception ex)
 {
  System.Diagnostics.Trace.WriteLine(ex.ToString());
 }
}
/// <summary>
/// Stays null unless the no-argument or /BIND path runs. The handler uses that null to tell the
/// windowless uninstallation apart from the other runs.
/// </summary>
private static ActivationForm activationForm=null;
}
}
