/*
 * Keeps the list of installations in one file whose path comes from the configuration helper. The
 * file holds a Base64 string of a BinaryFormatter-serialized List<Installation>. Queries and
 * changes load the whole list with GetAll, work on it in memory and write it back whole with
 * SaveAll. Installations are matched by InstallationId, except in GetAllForProduct, which opens
 * the file at each installation's Path and compares its first swid element with the requested
 * SWIDs. A failed read of the installation file yields an empty list, while failed writes and
 * deletes raise ErrorCodeException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using Pridelio.ActivationTool.Exceptions;

namespace Pridelio.ActivationTool.Core
{
	/// <summary>
	/// Installation helper
	/// </summary>
	internal class InstallationHelper
	{
		private const string installationWasRemovedMessageTemplate = "Installation {0} was removed.";

		private readonly ConfigurationHelper configurationHelper;

		private readonly InstallationStorage installationStorage;

		#region Constructors

		internal InstallationHelper(ConfigurationHelper configurationHelper, InstallationStorage installationStorage)
		{
			this.configurationHelper = configurationHelper;
			this.installationStorage = installationStorage;
		}

		#endregion

		/// <summary>
		/// Gets all installations from storage
		/// </summary>
		/// <returns>all installations</returns>
		internal virtual List<Installation> GetAll()
		{
			List<Installation> installations = new List<Installation>();
			try
			{
				string serializedInstallations = this.installationStorage.ReadAllText(this.configurationHelper.InstallationsFilePath);
				// Any failure in this block is logged and leaves the list empty, so a caller
				// cannot tell an absent file from an unreadable one. Such failures include a
				// missing file, text that is not Base64 or a type the binder rejects.
				using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(serializedInstallations)))
				{
					BinaryFormatter binaryFormatter = new BinaryFormatter();
					// The binder decides which serialized type names may load; any other name
					// throws SerializationException, which the catch below handles.
					binaryFormatter.Binder = new InstallationsSerializationBinder();
					installations.AddRange((List<Installation>)binaryFormatter.Deserialize(ms));
				}
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError("Can not read installation file.", ex);
			}

			return installations;
		}

		/// <summary>
		/// Gets all installations related to passed swids
		/// </summary>
		/// <param name="swids">Swids</param>
		/// <returns>List of installations</returns>
		internal virtual List<Installation> GetAllForProduct(IEnumerable<string> swids)
		{
			List<string> swidList = new List<string>(swids);
			List<Installation> source = this.GetAll();
			List<Installation> productInstallations = new List<Installation>();

			foreach (Installation installation in source)
			{
				// GetSWID throws ErrorCodeException when an installation's file can't be read or
				// has no swid element, and nothing here catches it, so one such installation ends
				// the whole call. Example: swids {"A"} with installations 1 (swid A) and 2 (swid
				// B) gives [1].
				if (swidList.Contains(this.GetSWID(installation)))
				{
					productInstallations.Add(installation);
				}
			}

			return productInstallations;
		}

		/// <summary>
		/// Returns one entry per requested id, in the order given, with null where no stored
		/// installation has that id. For example, ids [5, 9] with only 9 stored give [null,
		/// installation 9].
		/// </summary>
		internal virtual List<Installation> GetAllByIds(IEnumerable<int> ids)
		{
			List<Installation> result = new List<Installation>();
			List<Installation> source = this.GetAll();
			foreach (int id in ids)
			{
				result.Add(this.GetOneById(source, id));
			}

			return result;
		}

		internal virtual Installation GetOneById(List<Installation> installations, int installationId)
		{
			Installation installationToFind = null;

			foreach (Installation installation in installations)
			{
				if (installation.InstallationId == installationId)
				{
					installationToFind = installation;
					break;
				}
			}

			return installationToFind;
		}

		internal virtual List<int> GetAllIds(List<Installation> installations)
		{
			List<int> ids = new List<int>();

			foreach (Installation installation in installations)
			{
				ids.Add(installation.InstallationId);
			}

			return ids;
		}

		/// <summary>
		/// Replaces the stored installations of the given products. Every stored installation whose
		/// id matches one of those SWIDs' installations is dropped, the rest keep their order, and
		/// the passed installations are appended before one save. Example: with stored 1 (swid A)
		/// and 2 (swid B), SaveAllForProducts([3], {"A"}) stores [2, 3].
		/// </summary>
		internal virtual void SaveAllForProducts(IEnumerable<Installation> installations, IEnumerable<string> swids)
		{
			List<Installation> allInstallations = this.GetAllFromListExcept(this.GetAll(), this.GetAllForProduct(swids));
			allInstallations.AddRange(installations);

			this.SaveAll(allInstallations);
		}

		private string GetSWID(Installation installation)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml(this.installationStorage.ReadAllText(installation.Path));
				// GetElementsByTagName matches swid at any depth and is case-sensitive. With no
				// match the indexer yields null, so the InnerText access throws and the catch
				// turns that into ErrorCodeException.
				return doc.GetElementsByTagName("swid")[0].InnerText;
			}
			catch (Exception ex)
			{
				throw new ErrorCodeException(EServerResponseType.ValidationResult, EProcessesValidationResult.Misc,
					"Can not read swid from installation file.", ex);
			}
		}

		/// <summary>
		/// Saves all installations in storage
		/// </summary>
		/// <param name="installations"></param>
		internal virtual void SaveAll(IEnumerable<Installation> installations)
		{
			try
			{
				MemoryStream installationMemoryStream = new MemoryStream();
				BinaryFormatter binaryFormatter = new BinaryFormatter();
				// The runtime type of the object is what gets stored, and GetAll casts it back to
				// List<Installation>; the callers in this class and in LicenseHelper pass lists.
				binaryFormatter.Serialize(installationMemoryStream, installations);
				this.installationStorage.WriteAllText(this.configurationHelper.InstallationsFilePath, Convert.ToBase64String(installationMemoryStream.GetBuffer()));
			}
			catch (ErrorCodeException)
			{
				throw;
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError("Can not save installation file.", ex);
				throw new ErrorCodeException(EServerResponseType.ValidationResult, EProcessesValidationResult.CantSaveInstallationFile,
					"Can not save installation file.", ex);
			}
		}

		/// <summary>
		/// Adds or updates installation
		/// </summary>
		/// <param name="installation">installation to add or update</param>
		internal virtual void AddOrUpdate(Installation installation)
		{
			// An existing installation with the same id keeps its place and only its Path is
			// overwritten; a new id is appended at the end. The list is saved in both cases.
			List<Installation> installations = this.GetAll();
			Installation installationToFind = this.GetOneById(installations, installation.InstallationId);

			if (installationToFind != null)
			{
				installationToFind.Path = installation.Path;
			}
			else
			{
				installations.Add(installation);
			}

			this.SaveAll(installations);
		}

		/// <summary>
		/// Deletes installations file if it does not contains any installations
		/// </summary>
		internal virtual void ClearIfEmpty()
		{
			// GetAll also returns an empty list when the file can't be read, so an unreadable file
			// is deleted here as well.
			if (this.GetAll().Count == 0)
			{
				try
				{
					this.installationStorage.Delete(this.configurationHelper.InstallationsFilePath);
				}
				catch (Exception ex)
				{
					LoggerHelper.LogError(ex.Message, ex);
					throw new ErrorCodeException(EServerResponseType.ValidationResult, EProcessesValidationResult.CantDeleteInstallationFile,
						"Can not delete installation file.", ex);
				}
			}
		}

		/// <summary>
		/// Checks if installations contains installation with specified identifier
		/// </summary>
		/// <param name="installations">Installations collection</param>
		/// <param name="installationId">Installation identifier</param>
		/// <returns>True if collection contains installation with specified identifier, otherwise - false</returns>
		internal virtual bool Contains(List<Installation> installations, int installationId)
		{
			return this.GetOneById(installations, installationId) != null;
		}

		/// <summary>
		/// Removes installation installation from list by identifier
		/// </summary>
		/// <param name="installationId">Identifier of installation that should be removed</param>
		internal virtual void RemoveIfContains(List<Installation> installations, int installationId)
		{
			// Changes only the passed list and saves nothing; to store the change, pass the list
			// to SaveAll.
			Installation installation = this.GetOneById(installations, installationId);
			if (installation != null)
			{
				installations.Remove(installation);
			}
		}

		/// <summary>
		/// Gets installation pathes
		/// </summary>
		/// <param name="installations">Installations</param>
		/// <returns>Returns installation pathes</returns>
		internal virtual List<string> GetPathes(IEnumerable<Installation> installations)
		{
			List<string> pathes = new List<string>();

			foreach (Installation installation in installations)
			{
				pathes.Add(installation.Path);
			}

			return pathes;
		}

		/// <summary>
		/// Keeps each source installation whose InstallationId matches no exception installation,
		/// in source order. Example: source ids [1, 2, 3] except [2] gives [1, 3], and an empty
		/// exception list returns a copy of source.
		/// </summary>
		internal virtual List<Installation> GetAllFromListExcept(IEnumerable<Installation> source, IEnumerable<Installation> exceptionInstallations)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			else if (exceptionInstallations == null)
			{
				throw new ArgumentNullException("exceptionInstallations");
			}

			List<Installation> result = new List<Installation>();

			bool isInvalidInstallationItem;
			foreach (Installation sourceInstallationItem in source)
			{
				isInvalidInstallationItem = false;
				foreach (Installation invalidInstallationIdItem in exceptionInstallations)
				{
					if (sourceInstallationItem.InstallationId.Equals(invalidInstallationIdItem.InstallationId))
					{
						isInvalidInstallationItem = true;
						break;
					}
				}

				if (!isInvalidInstallationItem)
				{
					result.Add(sourceInstallationItem);
				}
			}

			return result;
		}

		internal virtual void RemoveAll(IEnumerable<Installation> installations)
		{
			foreach (Installation installation in installations)
			{
				LoggerHelper.LogInfo(string.Format(InstallationHelper.installationWasRemovedMessageTemplate, installation.InstallationId));
			}

			// Reads the file again and saves the stored installations that share no id with the
			// passed ones; the save happens even when nothing matched.
			this.SaveAll(this.GetAllFromListExcept(this.GetAll(), installations));
		}

		internal virtual void CreateDirectoryAndCheckAccessRights()
		{
			if (!this.installationStorage.CreateDirectoryForFileAndCheckDirectoryAccessRights(this.configurationHelper.InstallationsFilePath))
			{
				throw new ErrorCodeException(EServerResponseType.ValidationResult, EProcessesValidationResult.InstallationFolderAccessDenied);
			}
		}

		/// <summary>
		/// Lets two kinds of type names load. The first is any type found by full name in the
		/// assembly that holds Installation. The second is a name starting with
		/// System.Collections.Generic.List`1[[ followed by Installation's full name and a comma,
		/// which binds to List&lt;Installation&gt;. A name from Installation's assembly that
		/// GetType can't find, or any other name, throws SerializationException.
		/// </summary>
		private sealed class InstallationsSerializationBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				Assembly ownAssembly = typeof(Installation).Assembly;
				if (new AssemblyName(assemblyName).Name == ownAssembly.GetName().Name)
				{
					Type ownType = ownAssembly.GetType(typeName);
					if (ownType != null)
					{
						return ownType;
					}
				}
				else if (typeName.StartsWith("System.Collections.Generic.List`1[[" + typeof(Installation).FullName + ",", StringComparison.Ordinal))
				{
					return typeof(List<Installation>);
				}

				throw new SerializationException("Unexpected type in installation file: " + typeName);
			}
		}
	}
}
