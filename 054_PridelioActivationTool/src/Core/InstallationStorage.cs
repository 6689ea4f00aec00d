/*
 * Wraps the base storage's directory creation so that any failure is logged and replaced by
 * CantCreateFolderOrAccessDenied, without the original as inner exception.
 */
using System;
using Pridelio.ActivationTool.Exceptions;

namespace Pridelio.ActivationTool.Core
{
	/// <summary>
	/// Installation storage
	/// </summary>
	public class InstallationStorage : AccessibleFileStorage
	{
		protected override void EnsureDirectoryExistence(string path, bool isFile)
		{
			try
			{
				base.EnsureDirectoryExistence(path, isFile);
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(ex.Message, ex);
				throw new ErrorCodeException(EServerResponseType.ValidationResult, EProcessesValidationResult.CantCreateFolderOrAccessDenied);
			}
		}
	}
}
