/*
 * A ping that echoes itself back when received without a pending match.
 */
namespace HQ.Reports
{
	internal class PingCommand : Command
	{
		public PingCommand()
		{
		}

		public override bool Process(TCPWriter inWriter, TCPReader inReader)
		{
			Send(inWriter);
			return true;
		}
	}
}
