using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using mshtml;

namespace ContentWindow
{
    public partial class ExerciseForm : Form, IStudyContentWindow
    {
        public event StudyContentWindowdelegateSaveRequest m_SaveRequest;
        public event StudyContentWindowdelegateSavingStarted m_SavingStarted;
        public event StudyContentWindowdelegateSavingInProgress m_SavingInProgress;
        public event StudyContentWindowdelegateSavingFinished m_SavingFinished;
        public event StudyContentWindowdelegateGotoBookmark eGotoBookmark;
        public event StudyContentWindowdelegateSetBookmarkLimits eSetBookmarkLimits;
        public event StudyContentWindowdelegateResetLimits eResetLimits;
        public event StudyContentWindowdelegateSetVoiceInsert eSetVoiceInsert;
        public event StudyContentWindowdelegatePlayerPlay ePlayerPlay;
        public event StudyContentWindowdelegatePlayerStop ePlayerStop;
        public event StudyContentWindowdelegatePlayerSpeak ePlayerSpeak;
        public event StudyContentWindowdelegatePlayerPause ePlayerPause;

        private string xmlStored;
        private IHTMLDocument2 htmlDocument;
        private bool designMode;
        private bool bClosed;
        private string contentText;
        private Rectangle rectContentSize;
        private bool parentAnchor = true;
        private bool bOffsetMode = true;

        /// <summary>
        /// The XML does not have any file associated for the html. So Need to
        /// have seperate placeholder in webbrowser.
        /// DocumentComplete event  will be raised only when the webbrowser
        /// is not busy and its readyState is complete. We need to use this
        /// event as it makes sense only after the navigation is completed.
        /// But when we have LoadHTML mode, no navigation takes place, So 
        /// we fire this event when we do our LoadHtml.
        /// </summary>
        public event EventHandler WebBrowserContentChanged;
        private void OnWebBrowserContentChanged(EventArgs e)
        {
            EventHandler handler = this.WebBrowserContentChanged;
            if (handler != null)
                handler(this, e);
        }


        /// <summary>
        /// We will incercept the DocumentComplete Event raised from the
        /// Webbrowser control, do additional processing if any, and
        /// re-raise it 
        /// </summary>
        public event EventHandler DocumentCompleted;
        private void OnDocumentCompleted(EventArgs e)
        {
            EventHandler handler = this.DocumentCompleted;
            if (handler != null)
                handler(this, e);
        }

        private readonly Dictionary<string, string> imageMimeTypes = new Dictionary<string, string>
        {
            {".gif" , "image/gif"},
            {".jpg" , "image/jpg"},
            {".jpeg" , "image/jpg"},
            {".bmp" , "image/bmp"},
            {".png" , "image/png"}
        };

        #region HTML Template
        private const string stylesheetPlaceHolder = "##STYLESHEET##";
        private const string stylesheetTemplate = @"<link rel=""stylesheet"" href=""{0}"">";
        private string htmlTemplatePage = @"<!doctype html><!--[if lt IE 7]> <html class=""ie6 oldie""> <![endif]--><!--[if IE 7]>    <html class=""ie7 oldie""> <![endif]--><!--[if IE 8]>    <html class=""ie8 oldie""> <![endif]--><!--[if gt IE 8]><!--> <html> <!--<![endif]--><head><meta charset=""utf-8""><meta http-equiv=""X-UA-Compatible"" content=""IE=edge,chrome=1""><title></title>##STYLESHEET##</head><body></body></html>";
        private const string emptyPage = "<body></body>";
        #endregion

        public ExerciseForm(bool bDesignMode)
        {
            InitializeComponent();
            htmlEditor.ScriptErrorsSuppressed = true;
            designMode = bDesignMode;
            prepareHtmlTemplatePage();
            this.BackColor = Color.FromArgb(229, 240, 250);
        }

        /// <summary>
        /// This function changes the default html template page and adds
        /// the default stylesheets to it
        /// </summary>
        private void prepareHtmlTemplatePage()
        {
            FileInfo appFile = new FileInfo(Application.ExecutablePath);

            string sheetName = string.Format(stylesheetTemplate, appFile.Directory.FullName + "\\Exercise_normalize.css");
            string sheetName2 = string.Format(stylesheetTemplate, appFile.Directory.FullName + "\\Exercise_pridelio.css");
            string sheetName3 = string.Format(stylesheetTemplate, appFile.Directory.FullName + "\\HTML\\css\\bootstrap.css");
            string sheetName4 = string.Format(stylesheetTemplate, appFile.Directory.FullName + "\\HTML\\css\\bootstrap.min.css");
            string sheetName5 = string.Format(stylesheetTemplate, appFile.Directory.FullName + "\\HTML\\css\\responsive.min.css");
            string sheetName6 = string.Format(stylesheetTemplate, appFile.Directory.FullName + "\\HTML\\css\\responsive.min.css");
            htmlTemplatePage = htmlTemplatePage.Replace(stylesheetPlaceHolder, sheetName + sheetName2 + sheetName3 + sheetName4 + sheetName5 + sheetName6);
        }

        /// <summary>
        /// This function add's the default stylesheets to the content files
        /// </summary>
        /// <param name="html"></param>
        private void prepareHtmlContentPage(ref string html)
        {
            if (html == null || html == "") return;

            FileInfo appFile = new FileInfo(Application.ExecutablePath);

            string sheetName = string.Format(stylesheetTemplate, appFile.Directory.FullName + "\\Exercise_normalize.css");
            sheetName += string.Format(stylesheetTemplate, appFile.Directory.FullName + "\\Exercise_pridelio.css");
            sheetName += string.Format(stylesheetTemplate, appFile.Directory.FullName + "\\HTML\\css\\bootstrap.css");
            sheetName += string.Format(stylesheetTemplate, appFile.Directory.FullName + "\\HTML\\css\\bootstrap.min.css");
            sheetName += string.Format(stylesheetTemplate, appFile.Directory.FullName + "\\HTML\\css\\responsive.min.css");
            sheetName += string.Format(stylesheetTemplate, appFile.Directory.FullName + "\\HTML\\css\\responsive.min.css");
            if (!html.Contains(sheetName))
                html = html.Replace("</HEAD>", sheetName + "</HEAD>");

            htmlTemplatePage = htmlTemplatePage.Replace(stylesheetPlaceHolder, sheetName);
        }

        /// <summary>
        /// This function save the html to the temp directory and return the path
        /// </summary>
        /// <param name="htmlContent"></param>
        /// <returns></returns>
        private string SavetoHtmlFile(string htmlContent)
        {
            string filePath = System.IO.Path.GetTempPath() + "StudyExercise_" + System.IO.Path.GetRandomFileName() + ".html";
            Logger.LoggerClient.Log.LogInformation("Exerciseform", "SavetoHtmlFile() Saving to " + filePath);
            // save the content to a file
            FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
            byte[] cbyteList = System.Text.Encoding.UTF8.GetBytes(htmlContent);
            // Write the data to the file, byte by byte.
            fs.Write(cbyteList, 0, cbyteList.Length);
            fs.Flush();
            fs.Close();
            fs.Dispose();
            Logger.LoggerClient.Log.LogInformation("Exerciseform", "SavetoHtmlFile() Saved.");
            return filePath;
        }

        private System.Net.WebClient webClient;
        /// <summary>
        /// This function fetches the image resource from the internet or intranet
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private byte[] getImageFromInternet(string url)
        {
            if (webClient == null)
            {
                webClient = new System.Net.WebClient();
                webClient.Proxy = System.Net.WebRequest.GetSystemWebProxy();
                webClient.UseDefaultCredentials = true;
                webClient.Proxy.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                webClient.Headers.Add(System.Net.HttpRequestHeader.UserAgent, "PRIDELIO Content Downloader");
            }
            return webClient.DownloadData(url);
        }

        /// <summary>
        /// This function fetches the image resource from the local source
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private byte[] getImageLocal(string url)
        {
            System.IO.FileInfo fi = new System.IO.FileInfo(new Uri(url).LocalPath);
            FileStream fs = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read);
            byte[] _bytes = new byte[fi.Length];
            fs.Read(_bytes, 0, (int)fi.Length);
            fs.Flush();
            fs.Close();
            fs.Dispose();
            return _bytes;
        }

        /// <summary>
        /// This function validates if the given image name is valid
        /// </summary>
        /// <param name="imgName"></param>
        /// <returns></returns>
        private bool IsValidImage(string imgName)
        {
            foreach (KeyValuePair<string, string> entry in imageMimeTypes)
            {
                if (imgName.ToLowerInvariant().EndsWith(entry.Key.ToLowerInvariant()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This function calculates the suffix of the given image name
        /// </summary>
        /// <param name="imgName"></param>
        /// <returns></returns>
        private string GetImageSuffix(string imgName)
        {
            string[] parts = imgName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 1) return null;
            string suffix = "." + parts[parts.Length - 1];
            if (imageMimeTypes.ContainsKey(suffix.ToLowerInvariant()))
                return suffix;
            return null;
        }

        /// <summary>
        /// This function finds the image and calculates its resource
        /// </summary>
        /// <param name="url"></param>
        /// <param name="base64Images"></param>
        /// <param name="imageMime"></param>
        private void getImageDetails(string url, out byte[] base64Images, out string imageMime)
        {
            if (!IsValidImage(url))
            {
                base64Images = null;
                imageMime = null;
                return;
            }
            if (url.ToLowerInvariant().StartsWith("file://"))
            {
                base64Images = getImageLocal(url);
            }
            else if (url.ToLowerInvariant().StartsWith("http://") || url.ToLowerInvariant().StartsWith("https://"))
            {
                base64Images = getImageFromInternet(url);
            }
            else
            {
                base64Images = null;
                imageMime = null;
                return;
            }

            imageMime = GetImageSuffix(url);
        }

        /// <summary>
        /// This function checks if the given content file is a valid pridelio content file
        /// </summary>
        /// <param name="file">provide the xml file location</param>
        /// <returns></returns>
        private bool IsValidPridelioContent(string file)
        {
            Logger.LoggerClient.Log.LogInformation("Exerciseform", "IsValidPridelioContent() Starting to read from file: " + file);
            XmlTextReader xmlReader = new XmlTextReader(file);
            xmlReader.XmlResolver = null;
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name.ToLowerInvariant().Equals("prideliocontent"))
                {
                    xmlReader.Close();
                    Logger.LoggerClient.Log.LogInformation("Exerciseform", "IsValidPridelioContent() File read completed file: " + file);
                    return true;
                }
            }
            xmlReader.Close();
            Logger.LoggerClient.Log.LogInformation("Exerciseform", "IsValidPridelioContent() File read completed file: " + file);
            return false;
        }

        /// <summary>
        /// This function load the xml file and returns the HTML contents
        /// </summary>
        /// <param name="file">provide the xml file location</param>
        /// <returns></returns>
        private string GetHtmlContent(string file)
        {
            Logger.LoggerClient.Log.LogInformation("Exerciseform", "GetHtmlContent() Starting to read from file: " + file);
            XmlTextReader xmlReader = new XmlTextReader(file);
            xmlReader.XmlResolver = null;
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name.ToLowerInvariant().Equals("html"))
                {
                    byte[] _bytes = System.Convert.FromBase64String(xmlReader.ReadElementContentAsString());
                    xmlReader.Close();
                    Logger.LoggerClient.Log.LogInformation("Exerciseform", "GetHtmlContent() Starting to read from file: " + file);
                    return System.Text.Encoding.UTF8.GetString(_bytes, 0, _bytes.Length);
                }
            }
            xmlReader.Close();
            return null;
        }

        /// <summary>
        /// This function load the xml file and switches the mapped images to their local images
        /// </summary>
        /// <param name="index">Index of the image</param>
        /// <returns></returns>
        private string GetLocalImage(int index)
        {
            XmlTextReader xmlReader = new XmlTextReader(xmlStored);
            xmlReader.XmlResolver = null;
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name.ToLowerInvariant().Equals("image"))
                {
                    int ndx = int.Parse(xmlReader.GetAttribute("Index"));
                    if (ndx == index)
                    {
                        string mime = xmlReader.GetAttribute("Mime");
                        mime = mime == null ? null : GetImageSuffix(mime);
                        byte[] _bytes = System.Convert.FromBase64String(xmlReader.ReadElementContentAsString());
                        // save the data to a file
                        string filePath = System.IO.Path.GetTempPath() + "StudyExercise_" + System.IO.Path.GetRandomFileName() + mime;
                        FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                        // Write the data to the file, byte by byte.
                        fs.Write(_bytes, 0, _bytes.Length);
                        fs.Flush();
                        fs.Close();
                        fs.Dispose();
                        xmlReader.Close();
                        System.Uri uri = new System.Uri(filePath);
                        return uri.AbsoluteUri;
                    }
                }
            }
            xmlReader.Close();
            return null;
        }
        private string GetLocalBackgroundImage(int index)
        {
            XmlTextReader xmlReader = new XmlTextReader(xmlStored);
            xmlReader.XmlResolver = null;
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name.ToLowerInvariant().Equals("background-image"))
                {
                    int ndx = int.Parse(xmlReader.GetAttribute("Index"));
                    if (ndx == index)
                    {
                        string mime = xmlReader.GetAttribute("Mime");
                        mime = mime == null ? null : GetImageSuffix(mime);
                        byte[] _bytes = System.Convert.FromBase64String(xmlReader.ReadElementContentAsString());
                        // save the data to a file
                        string filePath = System.IO.Path.GetTempPath() + "StudyExercise_" + System.IO.Path.GetRandomFileName() + mime;
                        FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                        // Write the data to the file, byte by byte.
                        fs.Write(_bytes, 0, _bytes.Length);
                        fs.Flush();
                        fs.Close();
                        fs.Dispose();
                        xmlReader.Close();
                        System.Uri uri = new System.Uri(filePath);
                        return uri.AbsoluteUri;
                    }
                }
            }
            xmlReader.Close();
            return null;
        }

        /// <summary>
        /// This function combines the above 2 functions and calculates the HTML
        /// contents of the xml content file
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private string GetXmlContent(string file)
        {
            if (!IsValidPridelioContent(file))
                return null;
            return GetHtmlContent(file);
        }

        /// <summary>
        /// This function saves the current editor content and image to
        /// an xml file and updates the dataset
        /// </summary>
        private void SaveXmlToFile()
        {
            if (m_SavingStarted != null)
                m_SavingStarted();
            if (m_SavingInProgress != null)
                m_SavingInProgress(0);

            Logger.LoggerClient.Log.LogInformation("Exerciseform", "SaveXmlToFile() Starting to write to file: " + xmlStored);
            XmlTextWriter xmlWriter = new XmlTextWriter( xmlStored, System.Text.Encoding.Unicode);
            if (xmlWriter == null)
            {
                if (m_SavingFinished != null)
                    m_SavingFinished();
                return;
            }
            xmlWriter.WriteStartElement("PridelioContent");
            saveHtmlToFile(xmlWriter);
            saveImagesToFile(xmlWriter);
            xmlWriter.WriteEndElement();
            xmlWriter.Flush();
            xmlWriter.Close();
            Logger.LoggerClient.Log.LogInformation("Exerciseform", "SaveXmlToFile() File write completed: " + xmlStored);

            if (m_SavingFinished != null)
                m_SavingFinished();
        }

        private void saveImagesToFile(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("Images");
            // save all the images first
            for (int i = 0; i < htmlEditor.Document.Images.Count; i++)
            {
                try
                {
                    if (m_SavingInProgress != null)
                        m_SavingInProgress(((i + 1) * 100) / (htmlEditor.Document.Images.Count));
                    byte[] _bytes = null;
                    string mime = "";
                    getImageDetails(((IHTMLImgElement)htmlEditor.Document.Images[i].DomElement).src, out _bytes, out mime);
                    if (_bytes == null || mime == null)
                        continue;
                    xmlWriter.WriteStartElement("Image");
                    xmlWriter.WriteAttributeString("Index", (i + 1).ToString());
                    xmlWriter.WriteAttributeString("Mime", mime);
                    xmlWriter.WriteBase64(_bytes, 0, _bytes.Length);
                    xmlWriter.WriteEndElement();
                }
                catch (Exception e)
                {
                    Logger.LoggerClient.Log.LogError("Exerciseform", "SaveHtmlToFile() exception " + e.ToString());
                }
            }

            int c = 0;
            // now save the Background-Images together with style tags
            foreach (HtmlElement element in htmlEditor.Document.All)
            {
                if (element.Style == null)
                    continue;
                string url = getStyleSource(element.Style);
                if (url == null)
                    continue;
                byte[] _bytes = null;
                string mime = "";
                try
                {
                    getImageDetails(url, out _bytes, out mime);
                }
                catch (Exception e)
                {
                    Logger.LoggerClient.Log.LogError("Exerciseform", "SaveHtmlToFile() exception " + e.ToString());
                }
                if (_bytes == null || mime == null)
                {
                    c++;
                    continue;
                }

                xmlWriter.WriteStartElement("Background-Image");
                xmlWriter.WriteAttributeString("Index", (c + 1).ToString());
                xmlWriter.WriteAttributeString("Mime", mime);
                xmlWriter.WriteBase64(_bytes, 0, _bytes.Length);
                xmlWriter.WriteEndElement();
                c++;
            }

            xmlWriter.WriteEndElement();
        }

        private string getStyleSource(string styles)
        {
            if (styles.Length > 0)
            {
                string[] allStyles = styles.Split(new char[] { ';' });
                foreach (string style in allStyles)
                {
                    string[] singleStyle = style.Split(new char[] { ':' });
                    if (singleStyle[0].Trim().ToLowerInvariant() != "background-image")
                        continue;
                    string definition = "";
                    for (int i = 1; i < singleStyle.Length; i++)
                        definition = definition + singleStyle[i] + ":";
                    definition = definition.Replace(" ", "");
                    if (definition.Contains("url("))
                    {
                        int start = definition.IndexOf("url(") + 4;
                        int length = definition.IndexOf(")", start) - start;
                        definition = definition.Substring(start, length);
                        return definition;
                    }
                    return null;
                }
            }
            return null;
        }

        private void saveHtmlToFile(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("Html");
            try
            {
                byte[] _bytes = System.Text.Encoding.UTF8.GetBytes(htmlEditor.DocumentText.ToCharArray());
                xmlWriter.WriteBase64(_bytes, 0, _bytes.Length);
            }
            catch (Exception e)
            {
                Logger.LoggerClient.Log.LogError("Exerciseform", "SaveXmlToFile() exception " + e.ToString());
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Handles the DocumentCompleted event of the htmlEditor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.WebBrowserDocumentCompletedEventArgs"/> instance containing the event data.</param>
        private void htmlEditor_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (designMode)
                PrepareEditorDocument();
            if (htmlEditor.Document != null && htmlEditor.Document.Body != null)
                rectContentSize = htmlEditor.Document.Body.ScrollRectangle;
            SwitchBase64EmbeddedImagesToLocalImages();
            OnDocumentCompleted(e);
        }

        /// <summary>
        /// This function takes the browser's document and opens it for editing in design mode
        /// </summary>
        private void PrepareEditorDocument()
        {
            htmlDocument = (IHTMLDocument2)htmlEditor.Document.DomDocument;
            htmlDocument.designMode = designMode ? "On" : "Off";
        }

        /// <summary>
        /// This function switches the mapped base64 images to it local resources
        /// </summary>
        private void SwitchBase64EmbeddedImagesToLocalImages()
        {
            for (int i = 0; i < htmlEditor.Document.Images.Count; i++)
            {
                try
                {
                    IHTMLImgElement thisImage = (IHTMLImgElement)htmlEditor.Document.Images[i].DomElement;
                    string localImage = GetLocalImage(i + 1);
                    if (localImage != null)
                        thisImage.src = localImage;
                }
                catch (Exception e)
                {
                    Logger.LoggerClient.Log.LogError("Exerciseform", "SwitchBase64EmbeddedImagesToLocalImages() exception " + e.ToString());
                }
            }
            int c = 1;
            foreach (HtmlElement element in htmlEditor.Document.All)
            {
                if (element.Style == null)
                    continue;
                string url = getStyleSource(element.Style);
                if (url == null)
                    continue;
                string backgroundImage = GetLocalBackgroundImage(c);
                if (backgroundImage != null)
                    setStyleSource(element, backgroundImage);
                c++;
            }
        }

        /// <summary>
        /// This function replaces the "background-image" url definition 
        /// with the new given url
        /// </summary>
        /// <param name="element"></param>
        /// <param name="url"></param>
        private void setStyleSource(HtmlElement element, string url)
        {
            if (element.Style.Length > 0)
            {
                string[] allStyles = element.Style.Split(new char[] { ';' });
                element.Style = "";
                foreach (string style in allStyles)
                {
                    string[] singleStyle = style.Split(new char[] { ':' });
                    string definition = "";
                    for (int i = 1; i < singleStyle.Length; i++)
                        definition = definition + ":" + singleStyle[i];
                    if (singleStyle[0].Trim().ToLowerInvariant() != "background-image")
                        element.Style = element.Style + ";" + singleStyle[0] + " " + definition;
                    else
                        element.Style = element.Style + ";" + singleStyle[0] + ": url(" + url+")";
                }
            }
        }

        /// <summary>
        /// Handles the FormClosing event of the ExerciseForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.FormClosingEventArgs"/> instance containing the event data.</param>
        private void ExerciseForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            timer1.Stop();
            try
            {
                if (!bClosed)
                {
                    bClosed = true;
                    e.Cancel = true;
                    Save();
                    Close();
                }
                else
                {
                    // dispose all other resources; we don't need them anymore
                    if (webClient != null)
                    {
                        webClient.Dispose();
                        webClient = null;
                    }
                }
            }
            catch (ObjectDisposedException obExp)
            {
                Logger.LoggerClient.Log.LogError("Exerciseform", "ExerciseForm_FormClosing Exception occured: " + obExp.ToString());
            }
        }

        /// <summary>
        /// Handles the Tick event of the timer1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (contentText != null && !contentText.Equals(htmlEditor.DocumentText))
            {
                OnWebBrowserContentChanged(e);
            }

            contentText = (htmlEditor.DocumentText.Clone() as string);
        }

        /// <summary>
        /// Handles the LocationChanged event of the ExerciseForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ExerciseForm_LocationChanged(object sender, EventArgs e)
        {
            if (bOffsetMode)
            {
                bOffsetMode = false;
                return;
            }
            parentAnchor = false;
        }

        /// <summary>
        /// This function has to be implemented as a part of the IStudyContentWindow
        /// </summary>
        public void UnLock()
        {
        }

        /// <summary>
        /// This function opens/creates the content file and loads in the browser
        /// </summary>
        /// <param name="fileXml">content file path </param>
        public void OpenContent(string fileXml)
        {
            if (fileXml == null || fileXml == "" || fileXml == "about:blank")
            {
                htmlEditor.Navigate(SavetoHtmlFile(htmlTemplatePage));
                return;
            }

            // store the content xml file
            xmlStored = fileXml;

            string fileContent = "";
            // first check if its a content xml file
            if (fileXml.ToLowerInvariant().EndsWith(".xml"))
            {
                fileContent = GetXmlContent(fileXml) ?? "";
            }

            // now edit the html to include the default stylesheets
            prepareHtmlContentPage(ref fileContent);
            htmlEditor.Navigate(new System.Uri(SavetoHtmlFile(fileContent)));
        }

        /// <summary>
        /// this function is used to check if the editor contains any meaningfull content
        /// </summary>
        /// <returns></returns>
        public bool ContainsNonEmptyDocument()
        {
            try
            {
                if (htmlEditor.DocumentText == "")
                    return false;
                if (htmlEditor.DocumentText.ToUpperInvariant().Contains(htmlTemplatePage.ToUpperInvariant()))
                    return false;
                if (htmlEditor.DocumentText.ToUpperInvariant().Contains(emptyPage.ToUpperInvariant()))
                    return false;
            }
            catch (Exception e)
            {
                    Logger.LoggerClient.Log.LogError("Exerciseform", "ContainsNonEmptyDocument() exception " + e.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// This function is used to saver the editor contents to the
        /// local content xml file
        /// </summary>
        public void Save()
        {
            if (xmlStored == null)
            {
                xmlStored = System.IO.Path.GetTempPath() + "StudyExercise_" + System.IO.Path.GetRandomFileName() + ".xml";
            }
            if (ContainsNonEmptyDocument())
            {
                PrepareEditorDocument();
                SaveXmlToFile();
                if (m_SaveRequest != null)
                    m_SaveRequest(xmlStored);
            }
        }

        /// <summary>
        /// This function returns the current contents size
        /// </summary>
        public Rectangle ContentSize
        {
            get
            {
                return rectContentSize;
            }
        }

        /// <summary>
        /// This function is used to check if the form is anchored
        /// to the mainform or handled by the Window Manager
        /// </summary>
        public bool ParentAnchor
        {
            get
            {
                return parentAnchor;
            }
        }

        /// <summary>
        /// This function is used to set the Closing flag.
        /// </summary>
        public bool bClosing
        {
            set
            {
                bClosed = value;
            }
        }

        /// <summary>
        /// This function updates the offset value programatically
        /// </summary>
        public Point UpdateAnchorLocation
        {
            set
            {
                if (parentAnchor)
                {
                    bOffsetMode = true;
                    this.Location = value;
                }
            }
        }
        #region IStudyContentWindow Members

        bool IStudyContentWindow.IsDisposed
        {
            get
            {
                return this.IsDisposed;
            }
        }

        Point IStudyContentWindow.Location
        {
            get
            {
                return this.Location;
            }
        }

        Size IStudyContentWindow.Size
        {
            get
            {
                return this.Size;
            }
        }

        Size IStudyContentWindow.ClientSize
        {
            get
            {
                return this.ClientSize;
            }
        }

        int IStudyContentWindow.Width
        {
            get
            {
                return this.Width;
            }
            set
            {
                this.Width = value;;
            }
        }

        int IStudyContentWindow.Height
        {
            get
            {
                return this.Height;
            }
            set
            {
                this.Height = value;
            }
        }

        void IStudyContentWindow.Show()
        {
            this.Show();
        }

        void IStudyContentWindow.BringToFront()
        {
            this.BringToFront();
        }

        #endregion

        void IStudyContentWindow.Close()
        {
            this.Close();
        }

        event FormClosedEventHandler IStudyContentWindow.FormClosed
        {
            add 
            {  
               this.FormClosed += value;
            }
            remove 
            {
                this.FormClosed -= value;
            }
        }
    }
}
