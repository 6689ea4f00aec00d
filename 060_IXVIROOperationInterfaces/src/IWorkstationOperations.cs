/*
 * Declares remote workstation control addressed to a classroom destination. It covers running and
 * ending programs, opening and closing documents and files, handing out files, and locking the
 * screen, keyboard and mouse. It also covers shutdown, log-off, reboot and listing open
 * applications. Every operation returns a bool, and most come in open and close or lock and unlock
 * pairs. The lock and unlock methods exist twice: once with a classroom and destination, and once
 * with no arguments.
 */
namespace IXVIRO.OperationInterfaces
{
	public interface IWorkstationOperations
	{
		IXVIRO.Events.IWorkstationEvents Events { get; }

		bool	ExecuteProgram(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination, 
                    string a_strName, IXVIRO.Objects.IPropertyBag a_pProperties);
		
		bool	EndProgram	(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination,
							string a_strName, IXVIRO.Objects.IPropertyBag a_pProperties);
		
		bool	OpenDocument	(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination,
							 string a_strName, IXVIRO.Objects.IPropertyBag a_pProperties);
		
		bool	CloseDocument	(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination,
							string a_strName, IXVIRO.Objects.IPropertyBag a_pProperties);

		/// <summary>
		/// OpenFile and CloseFile take a FileOpenType instead of the property bag used by the
		/// program and document methods.
		/// </summary>
		bool	OpenFile	(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination,
							string a_strName, IXVIRO.Enums.FileOpenType a_OpenType);

		bool	CloseFile	(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination,
							string a_strName, IXVIRO.Enums.FileOpenType a_OpenType);
		
		bool	Handout		(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination,
							string a_strName);

		bool	RemoveHandout(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination,
							string a_strName);

		bool	LockScreen	(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination);

		bool	UnlockScreen(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination);

		bool	LockKeyboard(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination);

		bool	UnlockKeyboard(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination);

		bool	LockMouse	(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination);

		bool	UnlockMouse	(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination);
		
		
		/// <summary>
		/// These parameterless overloads name no classroom or destination, unlike the lock methods
		/// above; ExecuteLockCommand likewise takes only a property bag.
		/// </summary>
		bool	LockKeyboard();

		bool	UnlockKeyboard();

		bool	LockMouse	();

		bool	UnlockMouse	();

		bool	LockScreen	();

		bool	UnlockScreen();

		/// <summary>
		/// Shutdown, LogOff and Reboot share one shape with an a_bAllowSave flag, while
		/// ExecuteShutdownCommand takes a property bag instead.
		/// </summary>
		bool	Shutdown	(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination, bool a_bAllowSave);
		bool	LogOff		(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination, bool a_bAllowSave);
		
		bool	Reboot		(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination, bool a_bAllowSave);

        bool    ExecuteShutdownCommand(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination, IXVIRO.Objects.IPropertyBag a_pProperties);

        bool    ExecuteLockCommand(IXVIRO.Objects.IPropertyBag a_pProperties);

		/// <summary>
		/// GetOpenApplications returns only a bool, not the list of applications.
		/// </summary>
		bool	GetOpenApplications(IXVIRO.Objects.IClassRoom a_pClassroom,
									IXVIRO.Objects.IItem		a_pDestination);
	}
}
