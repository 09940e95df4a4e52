using HQ.ActionSys;
namespace HQ.RalleVia
{
    /// <summary>
    /// A UserInterface that doesn't do anything.
    /// </summary>
    public class NullUserInterface : IUserInterface
    {
        public IUserInterface GetThreadUI(string inName)
        {
            return new NullUserInterface();
        }

        public void Close()
        {

        }

        /// <summary>
        /// Brief message to show user like "Saving..."
        /// Immediately overwrites existing message
        /// </summary>
        /// <param name="inMessage"></param>
        public void ShowMessage(string inMessage)
        {
  
        }

        /// <summary>
        /// Clears brief message to show user like "Saving..."
        /// Immediately overwrites existing message
        /// </summary>
        public void ClearMessage()
        {

        }

        /// <summary>
        /// Updates status accordingly
        /// </summary>
        /// <param name="inMessage"></param>
        /// <param name="inIndefinte"></param>
        public void StartTask(string inMessage, bool inIndefinte)
        {

        }

        public void UpdateTask(double inPercentComplete)
        {

        }

        public void UpdateTask(double inPercentComplete, string inMessage)
        {
        }

        public void StopTask()
        {
        }
    }
}
