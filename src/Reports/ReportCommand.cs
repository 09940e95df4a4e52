using Newtonsoft.Json;

namespace HQ.Reports
{
	class ReportCommand : Command
	{
		[JsonProperty] public ReportProxy Report { get; private set; }

		public ReportCommand()
		{
		}

		public ReportCommand(ReportProxy inReport)
		{
			Report = inReport;
		}

		public override bool Process(TCPWriter inWriter, TCPReader inReader)		/* called in RS thread */
		{
			// Returns true so the watcher does nothing more; listeners of CommandReceived act on
			// it.
			return true;    /* will be handled elsewhere */
		}
	}
}
