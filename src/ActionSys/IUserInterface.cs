namespace HQ.ActionSys
{
    public interface IUserInterface
    {
        IUserInterface GetThreadUI(string inName);

        void Close();
        void ShowMessage(string inMessage);
        void ClearMessage();
        /// <summary>
        /// inIndefinte marks a task with no known length, so percent updates may not apply; callers
        /// that leave it out start a task of known length.
        /// </summary>
        void StartTask(string inMessage, bool inIndefinte = false);
        void UpdateTask(double inPercentComplete);
        void UpdateTask(double inPercentComplete, string inMessage);
        void StopTask();
    }
}
