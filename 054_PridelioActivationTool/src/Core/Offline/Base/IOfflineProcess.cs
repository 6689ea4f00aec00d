namespace Pridelio.ActivationTool.Core.Offline.Base
{
	/// <summary>
	/// One step of the offline flow; a step hands the flow data on to the next one when it completes.
	/// </summary>
	internal interface IOfflineProcess
	{
		void SetNext(IOfflineProcess next);

		void Execute(OfflineFlowData context);
	}
}
