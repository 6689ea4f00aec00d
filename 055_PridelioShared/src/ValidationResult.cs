/*
 * Carries the outcome of a license process: a success flag, a category and detail code from
 * ErrorCodes, a message, an installation ID, license strings, the process type, and whether that
 * process is still running. Each property only reads or writes its backing field without checks,
 * so nothing keeps Result consistent with the codes.
 */
using System;
using System.Collections.Generic;

namespace Pridelio.Shared
{
    [Serializable()]
    public class ValidationResult
    {
        private bool _result;
        private int _errorCode;
        private int _errorSubCode;
        private string _errorMessage;
        private int _installationId;
        private List<string> _licenses;
        private ProcessStatus _processStatus;
        private LicenseProcessType _type;

        /// <summary>
        /// A new result means success: Result is true, and category CommonCode and detail NoError
        /// are both 0. The message and Licenses stay null, InstallationID is 0, and ProcessType and
        /// ProcessStatus hold their enum defaults, Activation and Finished.
        /// </summary>
        public ValidationResult()
        {
            this._result = true;
            this._errorCode = ErrorCodes.CommonCode;
            this._errorSubCode = ErrorCodes.Common.NoError;
        }

        public bool Result
        {
            set { this._result = value; }
            get { return this._result; }
        }

        public int ErrorCode
        {
            set { this._errorCode = value; }
            get { return this._errorCode; }
        }

        public int ErrorSubCode
        {
            set { this._errorSubCode = value; }
            get { return this._errorSubCode; }
        }

        public string ErrorMessage
        {
            set { this._errorMessage = value; }
            get { return this._errorMessage; }
        }

        public int InstallationID
        {
            set { this._installationId = value; }
            get { return this._installationId; }
        }

        /// <summary>
        /// Returns the stored list itself, so a caller that adds to it changes this result; it is
        /// null until set.
        /// </summary>
        public List<string> Licenses
        {
            set { this._licenses = value; }
            get { return this._licenses; }
        }

        public LicenseProcessType ProcessType
        {
            set { this._type = value; }
            get { return this._type; }
        }

        public ProcessStatus ProcessStatus
        {
            set { this._processStatus = value; }
            get { return this._processStatus; }
        }
    }
}
