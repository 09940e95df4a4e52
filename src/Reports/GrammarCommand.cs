/*
 * Sends text with a Checked flag; the text constructor makes the command wait for an ID-matched
 * reply.
 */
using Newtonsoft.Json;

namespace HQ.Reports
{
	internal class GrammarCommand : Command
	{
		[JsonProperty] public bool Checked { get; set; }
		[JsonProperty] public string Text { get; set; }

		public GrammarCommand()
		{
		}

		public GrammarCommand(string inText)
		{
			Text = inText;
			AwaitResponse = true;
		}
	}
}
