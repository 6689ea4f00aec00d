using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Resources;

namespace App.Localization
{
    class LocalizationManager
    {
      private bool m_fInitialized;
      private string m_sCurrentCulture;
      private string m_sPath;
      private ResourceManager m_oResourcesString;

      public LocalizationManager()
      {
      }

      public bool Initialize(string sCulture, string sResourcePath)
      {
        //Initializes the class
        //Culture, should be a string like "en-GB" or "fr-FR"
        //Path, path to the folder containing the resources
        m_sCurrentCulture = sCulture;
        if ((m_sCurrentCulture == null))
        {
          m_sCurrentCulture = "en";
        }
        else if ((m_sCurrentCulture.Length == 0))
        {
          m_sCurrentCulture = "en";
        }
        m_sPath = sResourcePath;
        if ((m_sPath.Length == 0))
        {
          return false;
        }
        try
        {
          //  Set the culture
          System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(m_sCurrentCulture);
          //  Try to load the resource file

          m_oResourcesString = ResourceManager.CreateFileBasedResourceManager(PollQuery.Constants.ResourceBaseName, m_sPath, null);
          String tester = m_oResourcesString.GetString("language");
          if (string.IsNullOrEmpty(tester))
          {
            return false;
          }
        }
        catch (ArgumentException argex)
        {
          ArgumentException ex = argex;
          return false;
        }
        catch (InvalidOperationException invopex)
        {
          InvalidOperationException ex = invopex;
          return false;
        }
        catch (MissingManifestResourceException misrex)
        {
          MissingManifestResourceException ex = misrex;
          return false;
        }
        m_fInitialized = true;
        return true;
      }

      public string GetText(string sID, string sDefaultText)
      {
        //Returns the requested string from the resource file,
        //or uses the default text if not found
        //sID, the ID number of the requested resource string
        string sValue;
        
    
        sValue = "";
        if ((sDefaultText == null))
        {
          sDefaultText = "";
        }
        //Check we have a valid SID
        if ((sID == null))
        {
          return sDefaultText;
        }

        //Make sure the class has been initialized properly first
        if (!m_fInitialized)
        {
          return sDefaultText;
        }

        //Get the string from the .resource.dll
        try
        {
          sValue = m_oResourcesString.GetString(sID);
        }
        catch (ArgumentException argex)
        {
          ArgumentException ex = argex;
          sValue = sDefaultText;
        }
        catch (InvalidOperationException invopex)
        {
          InvalidOperationException ex = invopex;
          sValue = sDefaultText;
        }
        catch (MissingManifestResourceException misrex)
        {
          MissingManifestResourceException ex = misrex;
          sValue = sDefaultText;
        }
        if ((sValue == null))
        {
          return sDefaultText;
        }
        return sValue;
      }

      public bool SetCulture(string sValue)
      {
        //Changes the display language
        //sValue, new culture id to use: eg "en" (for English), or "fr" (for French)
        if (sValue == null)
        {
          return false;
        }
        try
        {
          System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(sValue, true);
        }
        catch (System.Globalization.CultureNotFoundException)
        {
          return false;
        }
        m_sCurrentCulture = sValue;
        return true;
      }
    }
}
