using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Diagnostics;

namespace StudentLocalization
{
    public class Localization
    {
        /// <summary>
        /// Gets and sets the Culture for the localized resource manager
        /// </summary>
        public string Culture
        {
            get { return m_cultureString; }
            set
            {
                if (m_resourceMgr == null)
                {
                    Trace.WriteLine("Localization.Culture: Resource Manager not Initialized");
                    return;
                }

                Trace.WriteLine("Localization.Culture: Changing culture to " + value);
                m_cultureString = value;
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(m_cultureString);
                Trace.WriteLine("Localization.Culture: UI Culture " + Thread.CurrentThread.CurrentUICulture.ToString());
            }
        }


        #region Public Methods
        /// <summary>
        /// Initialize the localization class
        /// </summary>
        /// <param name="a_strBaseName">The base "namespace" for the resource file</param>
        /// <param name="a_strResourceDir">The directory where resource file can be found</param>
        /// <returns>True if initialization was successfull, false otherwise</returns>
        public bool Init(string a_strBaseName, string a_strResourceDir)
        {
            Trace.WriteLine("Localization.Init: Base="+a_strBaseName+" ResourceDir="+a_strResourceDir);
            if (m_resourceMgr != null)
            {
                m_resourceMgr.ReleaseAllResources();
            }

            if (a_strBaseName == null || a_strResourceDir == null ||
                a_strBaseName == "" || a_strResourceDir == "")
            {
                if (m_resourceMgr != null)
                {
                    m_resourceMgr.ReleaseAllResources();
                }
                m_resourceMgr = null;
                return false;
            }

            try
            {
                m_resourceMgr = ResourceManager.CreateFileBasedResourceManager(a_strBaseName, a_strResourceDir, null);
                this.m_resourceDir = a_strResourceDir;
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Localization.Init: exception occured " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Retrieves a value from the localized resources
        /// </summary>
        /// <param name="a_LocalName">THe key name of the localized string</param>
        /// <param name="a_DefaultString">The default string in case the key doesn't exist</param>
        /// <returns>The value corresponding to the key in the localized string, or the default
        /// value if the key wasn't found of a resource manager error ocurred</returns>
        public string GetString(string a_LocalName, string a_DefaultString)
        {
            if (m_resourceMgr == null)
            {
                Trace.WriteLine("Localization.GetString: Resource Manager not Initialized");
                return a_DefaultString;
            }

            string localString;
            try
            {
                localString = m_resourceMgr.GetString(a_LocalName, new CultureInfo(m_cultureString));
            
                if (localString == null || localString == "")
                {
                    return a_DefaultString;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Localization.GetString: Exception occured " + ex.ToString());
                return a_DefaultString;
            }

            return localString;
        }

        /// <summary>
        /// Provides a list of all of the cultures installed for the resource
        /// </summary>
        /// <returns>A list of the available cultures</returns>
        public List<CultureInfo> GetAvailableCultures()
        {
            if (m_resourceDir == null || m_resourceMgr == null)
            {
                return null;
            }

            FileInfo[] resourceFiles = null;
            List<CultureInfo> availableCultures = new List<CultureInfo>();
            CultureInfo resourceCulture = null;


            try
            {
                //1) Get all the resources files for the specified resource
                DirectoryInfo dir = new DirectoryInfo(m_resourceDir);
                resourceFiles = dir.GetFiles(m_resourceMgr.BaseName + "*.resources");

                //2) for each file get the culture and append it to the list
                foreach (FileInfo resourceFile in resourceFiles)
                {
                    string s = resourceFile.Name;
                    s = s.Replace(resourceFile.Extension, "");
                    s = s.Replace(m_resourceMgr.BaseName, "");
                    s = s.Replace(".", "");
                    if (s.Length > 0)
                    {
                        resourceCulture = new CultureInfo(s);
                        availableCultures.Add(resourceCulture);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Localization.GetAvailableCultures: Exception occured " + ex.ToString());
                return null;
            }

            return availableCultures;
        }

        #endregion Public Methods
        #region Private Methods

        #endregion Private Methods
        #region Private Members
        private string m_cultureString = "en";
        private ResourceManager m_resourceMgr = null;
        private string m_resourceDir = null;
        #endregion Private Members
    }
}
