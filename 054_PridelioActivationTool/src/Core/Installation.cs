using System;

namespace Pridelio.ActivationTool.Core
{
    /// <summary>
    /// Serializable pair of an installation number and a path. The parameterless constructor and
    /// public setters allow creating an empty instance and filling it afterwards.
    /// </summary>
    [Serializable]
    class Installation
    {
        public Installation(int installationId, string path)
        {
            this.installationId = installationId;
            this.path = path;
        }

        public Installation()
        {
        }

        private int installationId;
        public int InstallationId
        {
            get { return installationId; }
            set { installationId = value; }
        }

        private string path;
        public string Path
        {
            get { return path; }
            set { path = value; }
        }
    }
}
